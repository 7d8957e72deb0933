/*
 * Checks and rewrites the three settings that can hold a culture name: the default website
 * language, the URL culture name and the keyword base culture. This lets a culture be found in
 * use, or renamed everywhere it is set.
 */
using System;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Configurations;
using Torvalio.WebAppLib;

namespace Torvalio.WebUI.International
{
    public class CultureConfigs
    {
        private static string[] _configurationNames = new string[] { "DefaultWebsiteLanguage", "UrlCultureName", "LanguageKeywordBaseCulture" };

        /// <summary>
        /// Case-insensitive match against each setting that returns true on the first hit, so
        /// "EN-us" matches a stored "en-US".
        /// </summary>
        public bool UseCultureName( string cultureName )
        {
            for ( int i = 0; i < _configurationNames.Length; i++ )
            {
                if ( String.Compare(
                          cultureName,
                          DataAccessContext.Configurations.GetValue( _configurationNames[i] ),
                          true ) == 0 )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Updates every setting that equals oldName, ignoring case, then reloads SystemConfig once
        /// afterwards, even if nothing matched.
        /// </summary>
        public void RenameCultureName( string oldName, string newName )
        {
            for ( int i = 0; i < _configurationNames.Length; i++ )
            {
                if ( String.Compare( oldName,
                            DataAccessContext.Configurations.GetValue( _configurationNames[i] ),
                            true ) == 0 )
                {
                    DataAccessContext.ConfigurationRepository.UpdateValue( DataAccessContext.Configurations[_configurationNames[i]] as Configuration, newName );
                }
            }

            SystemConfig.Load();
        }
    }
}
