using System;
using System.Data.Common;

namespace Torvalio.Shared.DataAccess.Tester
{
    /// <summary>
    /// Tells whether a database can be reached with a connection string, through the provider the
    /// providerName names in DbProviderFactories.
    /// </summary>
    public class DatabaseTester
    {
        private readonly string _connectionString;
        private readonly string _providerName;

        public DatabaseTester( string connectionString, string providerName )
        {
            _connectionString = connectionString;
            _providerName = providerName;
        }

        /// <summary>
        /// Opens and closes one connection. On failure errorMessage holds the exception's message;
        /// on success it is empty.
        /// </summary>
        public bool TestConnection( out string errorMessage )
        {
            try
            {
                DbProviderFactory factory = DbProviderFactories.GetFactory( _providerName );
                using ( DbConnection connection = factory.CreateConnection() )
                {
                    connection.ConnectionString = _connectionString;
                    connection.Open();
                }
                errorMessage = String.Empty;
                return true;
            }
            catch ( Exception ex )
            {
                errorMessage = ex.Message;
                return false;
            }
        }
    }
}
