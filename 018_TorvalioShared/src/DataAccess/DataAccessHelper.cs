using System;
using System.Data.Common;

namespace Torvalio.Shared.DataAccess
{
    /// <summary>
    /// Holds the connection settings that DataAccess runs on, and the values the application
    /// shares with the data layer (domain, registration key, secret key, URL culture).
    /// </summary>
    public static class DataAccessHelper
    {
        private static string _connectionString;
        private static string _dbProviderName;
        private static DbProviderFactory _factory;
        private static bool _logErrors;

        public static string DomainName { get; set; }

        public static string DomainRegistrationkey { get; set; }

        public static string SecretKey { get; set; }

        public static string UrlCultureID { get; set; }

        public static DataAccess.LogErrorCallback LogError { get; set; }

        public static string DbProviderName
        {
            get { return _dbProviderName; }
        }

        /// <summary>
        /// The provider comes from providerName through DbProviderFactories, so the configuration
        /// decides which database the SQL text runs on. With logErrors set, every failed command
        /// is passed to logError before it is thrown on.
        /// </summary>
        public static void SetUp( string connectionString, string providerName, bool logErrors,
            DataAccess.LogErrorCallback logError, string secretKey )
        {
            _factory = DbProviderFactories.GetFactory( providerName );
            _connectionString = connectionString;
            _dbProviderName = providerName;
            _logErrors = logErrors;
            LogError = logError;
            SecretKey = secretKey;
        }

        /// <summary>
        /// The connection string to use with the DBConnectionStringPrefix setting. With no prefix
        /// the configured connection string is used as it is; otherwise the prefix's settings come
        /// first and the configured ones follow. providerName and appPath are not needed to build
        /// the string for the SQL Server provider.
        /// </summary>
        public static string CreateConnectionStringFromPrefix( string prefix, string connectionString,
            string providerName, string appPath )
        {
            if ( String.IsNullOrEmpty( prefix ) )
                return connectionString;

            if ( prefix.EndsWith( ";" ) )
                return prefix + connectionString;
            return prefix + ";" + connectionString;
        }

        internal static DbProviderFactory Factory
        {
            get
            {
                if ( _factory == null )
                    throw new DataAccessException( "DataAccessHelper.SetUp has not been called." );
                return _factory;
            }
        }

        internal static DbConnection CreateConnection()
        {
            DbConnection connection = Factory.CreateConnection();
            connection.ConnectionString = _connectionString;
            return connection;
        }

        internal static void ReportError( Exception ex )
        {
            if ( _logErrors && LogError != null )
                LogError( ex );
        }
    }
}
