/*
 * Copies configuration into DataAccessHelper's static settings: the URL culture ID and error
 * logger in one call, and the domain registration key and domain name in the other.
 */
using System;
using System.Web;
using Torvalio.Domain;
using Torvalio.Shared.DataAccess;
using Torvalio.WebAppLib;

namespace Torvalio.WebUI
{
    public static class ConfigurationHelper
    {
        private static void SetUrlCultureID()
        {
            // A failure in either the name or the ID lookup is logged and leaves the ID at "0".
            string id = "0";
            try
            {
                string name = DataAccessContext.Configurations.GetValue( "UrlCultureName" );
                id = DataAccessContext.CultureRepository.GetIDByName( name );
            }
            catch ( Exception ex )
            {
                SaveLogFile.SaveLog( ex );
            }
            DataAccessHelper.UrlCultureID = id;
        }

        public static void ApplyConfigurations()
        {
            SetUrlCultureID();
            DataAccessHelper.LogError = WebUtilities.LogError;
        }

        public static void SetDomainRegistrationKey()
        {
            DataAccessHelper.DomainRegistrationkey = NamedConfig.DomainRegistrationKey;
            DataAccessHelper.DomainName = WebConfiguration.DomainName;
        }
    }
}
