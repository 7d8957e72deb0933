/*
 * Exposes store settings as static read-only properties. Each read goes to the configuration
 * repository with no local caching. The site name, description and keyword are read for the store
 * culture given by CultureUtilities.StoreCultureID, while the SSL flag and the e-mail addresses
 * are read without a culture.
 */
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Torvalio.WebAppLib;
using Torvalio.Domain;

namespace Torvalio.WebUI
{
    public static class NamedConfig
    {
        public static string SiteName
        {
            get
            {
                return DataAccessContext.Configurations.GetValue( CultureUtilities.StoreCultureID, "SiteName" );
            }
        }

        public static string SiteDescription
        {
            get
            {
                return DataAccessContext.Configurations.GetValue( CultureUtilities.StoreCultureID, "SiteDescription" );
            }
        }

        public static string SiteKeyword
        {
            get
            {
                return DataAccessContext.Configurations.GetValue( CultureUtilities.StoreCultureID, "SiteKeyword" );
            }
        }

        public static bool EnableSSL
        {
            get
            {
                return DataAccessContext.Configurations.GetBoolValue( "EnableSSL" );
            }
        }

        public static string CompanyEmail
        {
            get
            {
                return DataAccessContext.Configurations.GetValue( "CompanyEmail" );
            }
        }

        public static string AutoSenderEmail
        {
            get
            {
                return DataAccessContext.Configurations.GetValue( "AutoSenderEmail" );
            }
        }

        public static string DomainRegistrationKey
        {
            get
            {
                // Joins the key from web configuration and the key from the configuration table
                // with a "|" between them. Unlike the other properties, it reads the stored value
                // through GetValueNoThrow.
                return WebConfiguration.DomainRegistrationKey + "|" + DataAccessContext.Configurations.GetValueNoThrow("DomainRegistrationKey");
            }
        }
    }
}
