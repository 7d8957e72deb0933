using System;
using System.Configuration;
using Torvalio.Shared.DataAccess;
using Xunit;

// The data layer keeps its state in static storage, as the service does, so tests run one by one.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Torvalio.Tests
{
    /// <summary>
    /// Sets DataAccess up on the test database (db/setup.sh torvalio_test), as the service does
    /// from the StoreConnection connection string.
    /// </summary>
    public static class Database
    {
        private static readonly object _lock = new object();
        private static bool _ready;

        public static void SetUp()
        {
            lock ( _lock )
            {
                if ( _ready )
                    return;
                ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[ "StoreConnection" ];
                DataAccessHelper.SetUp( settings.ConnectionString, settings.ProviderName, true,
                    delegate( Exception ex ) { }, "" );
                _ready = true;
            }
        }
    }
}
