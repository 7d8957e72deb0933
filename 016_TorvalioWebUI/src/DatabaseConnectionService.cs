/*
 * Checks and prepares the database connection once per application domain. TryConnect sets up the
 * data layer from the configured connection string and tests the connection. It then loads the
 * stored configurations when the test passes, or on the error and unit-test pages even after a
 * failure, enabling them only if they can be read. A static flag records a passed test, so later
 * calls return at once.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using Torvalio;
using Torvalio.Shared.DataAccess;
using static Torvalio.Shared.DataAccess.DataAccess;
using Torvalio.Domain;
using Torvalio.Shared.DataAccess.Tester;
using Torvalio.WebAppLib;


namespace Torvalio.WebUI
{
    public class DatabaseConnectionService
    {
        /// <summary>
        /// Static, so one passed test covers every instance and request in the application domain.
        /// </summary>
        private static bool _isConnectionOK = false;

        /// <summary>
        /// Passed to the data layer as its error log callback, so logged errors are dropped.
        /// </summary>
        public static void BlankLogError( Exception ex )
        {// do nothing
        }

        private string GetConnectionString()
        {
            return DataAccessHelper.CreateConnectionStringFromPrefix(
                WebConfiguration.DBConnectionStringPrefix,
                System.Configuration.ConfigurationManager.ConnectionStrings[StoreContext.ConnectionStringsTagName].ConnectionString,
                System.Configuration.ConfigurationManager.ConnectionStrings[StoreContext.ConnectionStringsTagName].ProviderName,
                HttpRuntime.AppDomainAppPath );
        }

        private bool TestConnection(out string errorMessage)
        {
            DatabaseTester databaseTester = new DatabaseTester(
                GetConnectionString(),
                System.Configuration.ConfigurationManager.ConnectionStrings[StoreContext.ConnectionStringsTagName].ProviderName );

            return databaseTester.TestConnection( out errorMessage );
        }

        private bool IsRequestingUnitTestPath( HttpRequest request )
        {
            // Matches, ignoring case, when unittest follows a slash or backslash and at most one
            // more segment follows it: paths ending in /unittest, /unittest/ or /unittest/run.aspx
            // match, while /unittest/a/b does not.
            System.Text.RegularExpressions.Regex regEx = new System.Text.RegularExpressions.Regex(
                @"[/\\]unittest[/\\]?([^/\\]*)$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
            );

            return regEx.IsMatch( request.Url.AbsolutePath );
        }

        private bool IsAtPage( HttpApplication app, string pageName )
        {
            // A case-insensitive substring test on the path, not an exact page match.
            return ( app.Request.Url.AbsolutePath.ToLower().Contains( pageName.ToLower() ) );
        }

        private bool TestConfiguration()
        {
            try
            {
                // The result is unused; only whether reading all configurations throws matters.
                var configs = DataAccessContext.ConfigurationRepository.GetAll();
                return true;
            }
            catch
            {
                return false;
            }
        }

        #region Public

        public bool TryConnect()
        {
            if ( !_isConnectionOK )
            {
                string connectionString = GetConnectionString();

                // Runs on every call until a test passes, setting up the data layer again each
                // time.
                DataAccessHelper.SetUp( connectionString,
                System.Configuration.ConfigurationManager.ConnectionStrings[StoreContext.ConnectionStringsTagName].ProviderName
                    ,true, new LogErrorCallback( BlankLogError ), WebConfiguration.SecretKey );

                string errorMessage;
                HttpApplication app = HttpContext.Current.ApplicationInstance;

                // On the error pages and the unittest path a failed test is ignored. The
                // connection is marked OK only when the test passes, so later requests retest it.
                bool connected = TestConnection( out errorMessage );
                if ( !connected && !IsAtPage( app, "SystemError.aspx" ) && !IsAtPage( app, "GenericError.aspx" ) &&
                    !IsRequestingUnitTestPath( app.Request ) )
                {
                    return false;
                }
                else
                {
                    // On the exempt pages configurations are still loaded after a failed test,
                    // provided they can be read.
                    _isConnectionOK = connected;

                    if ( TestConfiguration() )
                    {
                        Torvalio.Domain.DataAccessContext.EnableConfigurations( true );
                        ConfigurationHelper.ApplyConfigurations();
                    }
                    else
                    {
                        Torvalio.Domain.DataAccessContext.EnableConfigurations( false );
                    }
                }
            }
            // Also returns true when an earlier call has already passed, without testing again.
            return true;
        }
        #endregion
    }
}
