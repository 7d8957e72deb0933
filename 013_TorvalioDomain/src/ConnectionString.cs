/*
 * Builds connection strings and manages the application's connectionStrings configuration. The SQL
 * Server strings come from SqlConnectionStringBuilder, using SQL credentials when a user name and
 * password are both given and integrated security otherwise. EncryptConnectionString protects the
 * connectionStrings section of the web application's configuration with the DPAPI provider. The
 * WriteConnectionStringWithoutEncrypt overloads write a connectionStrings XML fragment through an
 * IFileManager. The public methods that can fail catch exceptions, log them and report them
 * through an out errMessage with a bool result rather than throwing.
 */
using System;
using System.Text;
using Torvalio.Base.Domain;
using Torvalio.Shared.Utilities;
using Torvalio.Shared.Domain.SystemServices;
using Torvalio.Shared.WebUI;

namespace Torvalio.Domain
{
    public class ConnectionString
    {
        #region Private

        /// <summary>
        /// Credentials are used only when both user name and password are non-empty. Example: a
        /// user name with an empty password falls back to integrated security, and the user name is
        /// dropped. The tagname parameter does not affect the result.
        /// </summary>
        private string CreateConnectionString( string serverName, string databaseName, string userName, string password, string tagname )
        {
            System.Data.SqlClient.SqlConnectionStringBuilder conn = new System.Data.SqlClient.SqlConnectionStringBuilder();
            conn.DataSource = serverName;
            conn.InitialCatalog = databaseName;
            if ( userName != "" && password != "" )
            {
                conn.UserID = userName;
                conn.Password = password;
            }
            else
            {
                conn.IntegratedSecurity = true;
            }

            // The builder escapes values and emits standard keywords such as Data Source and
            // Initial Catalog.
            return conn.ConnectionString;
        }

        /// <summary>
        /// Sets only the data source, here a file path.
        /// </summary>
        private string CreateConnectionString( string fileName )
        {
            System.Data.SqlClient.SqlConnectionStringBuilder conn = new System.Data.SqlClient.SqlConnectionStringBuilder();
            conn.DataSource = fileName;
            return conn.ConnectionString;
        }

        #endregion

        #region Public

        public string CreateConnectionStringAccess( string fileName )
        {
            // The builder output for a path looks like "Data Source=path". Appending gives "Data
            // Source=path;Provider=Microsoft.Jet.OLEDB.4.0;", an OLE DB-style string rather than a
            // SqlClient one.
            return CreateConnectionString( fileName ) + ";Provider=Microsoft.Jet.OLEDB.4.0;";
        }

        public string CreateConnectionStringSQLServerAuthenticationText( string serverName, string databaseName, string userName, string password, string tagname )
        {
            return CreateConnectionString( serverName, databaseName, userName, password, tagname );
        }

        /// <summary>
        /// Empty credentials force the integrated-security branch.
        /// </summary>
        public string CreateConnectionStringWindowsAuthenticationText( string serverName, string databaseName, string tagname )
        {
            return CreateConnectionString( serverName, databaseName, "", "", tagname );
        }

        /// <summary>
        /// Needs a current HttpContext, because the configuration is opened for the current
        /// request's application path. The section is protected and saved only when it exists and
        /// is not already protected, so repeated calls are harmless. A missing section still
        /// returns true.
        /// </summary>
        public bool EncryptConnectionString( out string errMessage )
        {
            try
            {
                System.Configuration.Configuration config = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration(System.Web.HttpContext.Current.Request.ApplicationPath);
                System.Configuration.ConnectionStringsSection connectionSection = config.GetSection( "connectionStrings" ) as System.Configuration.ConnectionStringsSection;
                if ( connectionSection != null && !connectionSection.SectionInformation.IsProtected )
                {
                    connectionSection.SectionInformation.ProtectSection( "DataProtectionConfigurationProvider" );
                    config.Save( System.Configuration.ConfigurationSaveMode.Modified );
                }
                // errMessage must be assigned on every path because it is an out parameter.
                errMessage = "";
                return true;
            }
            catch ( Exception ex )
            {
                SaveLogFile.SaveLog( ex );
                errMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads the named entry from the running application's configuration. An unknown name
        /// makes the indexer return null, so the property access throws here, outside the try of
        /// the overload it calls.
        /// </summary>
        public bool WriteConnectionStringWithoutEncrypt( IFileManager fileManager, string connectionFilePath, string tagName, out string errMessage )
        {
            string connectionString = System.Configuration.ConfigurationManager.ConnectionStrings[tagName].ConnectionString;
            string providerName = System.Configuration.ConfigurationManager.ConnectionStrings[tagName].ProviderName;
            return WriteConnectionStringWithoutEncrypt( fileManager, connectionFilePath, connectionString, providerName, tagName, out errMessage );
        }

        /// <summary>
        /// Escapes each value with SecurityElement.Escape, turning for example &amp; into &amp;amp;
        /// and " into &amp;quot;, so quotes inside a connection string cannot break the attributes.
        /// The remove element before add clears any entry of the same name inherited from a parent
        /// configuration. The whole fragment replaces the file contents through SaveAll.
        /// </summary>
        public bool WriteConnectionStringWithoutEncrypt( IFileManager fileManager, string connectionFilePath, string connectionString, string providerName, string tagName, out string errMessage )
        {
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            strBuilder.AppendLine( "<connectionStrings>" );
            strBuilder.AppendLine( "  <remove name=\"" + System.Security.SecurityElement.Escape( tagName ) + "\"/>" );
            strBuilder.AppendLine( "  <add name=\"" + System.Security.SecurityElement.Escape( tagName ) +
                "\" connectionString=\"" + System.Security.SecurityElement.Escape( connectionString ) +
                "\" providerName=\"" + System.Security.SecurityElement.Escape( providerName ) + "\"/>" );
            strBuilder.AppendLine( "</connectionStrings>" );
            try
            {
                fileManager.SaveAll( connectionFilePath, strBuilder.ToString() );
                errMessage = "";
                return true;
            }
            catch ( Exception ex )
            {
                SaveLogFile.SaveLog( ex );
                errMessage = ex.Message;
                return false;
            }
        }
        #endregion
    }
}
