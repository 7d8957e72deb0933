/*
 * Resolves culture IDs for the web UI. The default culture follows the DefaultWebsiteLanguage
 * setting. The base culture for language keywords and the culture named in UrlCultureName are
 * cached in the session, while the store culture is delegated to StoreContext. Static fields are
 * shared across all requests and remember which setting value each result came from, so a changed
 * setting is noticed and the value recomputed. The culture list is cached in a static field and
 * cleared when the default language changes.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Collections.Generic;
using System.IO;
using Torvalio.Domain;
using Torvalio.WebAppLib;
using Torvalio.WebUI;

namespace Torvalio
{
    /// <summary>
    /// Helper class for retrieving Culture information.
    /// </summary>
    public static class CultureUtilities
    {
        /// <summary>
        /// Holds the DefaultWebsiteLanguage value the cached _defaultID was computed from. It is
        /// compared with the current setting on each read.
        /// </summary>
        private static string _defaultWebsiteLanguage;
        private static string _defaultID;

        private static string _languageKeywordBaseCulture;

        private static string _urlCultureName;

        private static System.Globalization.CultureInfo _usCultureInfo;

        private static HttpSessionState Session
        {
            get
            {
                return HttpContext.Current.Session;
            }
        }

        private static IList<Culture> _cultureList;
        /// <summary>
        /// Loaded from the repository on first use and shared by all requests until
        /// LoadCultureTable clears it.
        /// </summary>
        private static IList<Culture> CultureList
        {
            get
            {
                if ( _cultureList == null )
                {
                    _cultureList = DataAccessContext.CultureRepository.GetAll();
                }
                return _cultureList;
            }
        }

        private static void LoadCultureTable()
        {
            // Clearing the field makes the next CultureList access reload from the repository.
            _cultureList = null;
        }

        private static bool IsDefaultWebsiteLanguageChanged()
        {
            return _defaultWebsiteLanguage != DataAccessContext.Configurations.GetValueNoThrow( "DefaultWebsiteLanguage" );
        }

        private static bool IsLanguageKeywordBaseCultureChanged()
        {
            return _languageKeywordBaseCulture != DataAccessContext.Configurations.GetValueNoThrow( "LanguageKeywordBaseCulture" );
        }

        private static bool IsUrlCultureNameChanged()
        {
            return _urlCultureName != DataAccessContext.Configurations.GetValueNoThrow( "UrlCultureName" );
        }

        private static bool IsCultureNameExisted( string name )
        {
            bool result = false;
            for ( int i = 0; i < CultureList.Count; i++ )
            {
                if ( CultureList[i].Name == name )
                    result = true;
            }
            return result;
        }

        /// <summary>
        /// Returns "0" when no culture has the name. The loop does not stop early, so with
        /// duplicate names the last match wins.
        /// </summary>
        private static string GetCultureIDByName( string name )
        {
            string result = "0";
            for ( int i = 0; i < CultureList.Count; i++ )
            {
                if ( CultureList[i].Name == name )
                    result = CultureList[i].CultureID;
            }
            return result;
        }
        /// <summary>
        /// The id of the default culture.
        /// </summary>
        public static string DefaultCultureID
        {
            get
            {
                // Everything is recomputed only when the setting differs from the cached name.
                if ( IsDefaultWebsiteLanguageChanged() )
                {
                    LoadCultureTable();

                    if ( IsCultureNameExisted( DataAccessContext.Configurations.GetValueNoThrow( "DefaultWebsiteLanguage" ) ) )
                    {
                        _defaultWebsiteLanguage = DataAccessContext.Configurations.GetValueNoThrow( "DefaultWebsiteLanguage" );
                        _defaultID = GetCultureIDByName( DataAccessContext.Configurations.GetValueNoThrow( "DefaultWebsiteLanguage" ) );
                    }
                    else
                    {
                        // If the configured name is not a known culture, the first culture in the
                        // list is used. For example, with "fr-FR" configured and a list of en-US
                        // (ID 1) and de-DE (ID 2), the result is "1".
                        if ( CultureList.Count > 0 )
                        {
                            _defaultWebsiteLanguage = CultureList[0].Name;
                            _defaultID = CultureList[0].CultureID;
                        }
                        else
                        {
                            _defaultWebsiteLanguage = String.Empty;
                            // "0" matches what GetCultureIDByName returns for an unknown name.
                            _defaultID = "0";
                        }
                    }
                }

                return _defaultID;
            }
        }

        /// <summary>
        /// Gets or set the culture id of the current store.
        /// </summary>
        public static string StoreCultureID
        {
            get
            {
                return StoreContext.StoreCultureID.ToString();
            }
            set
            {
                StoreContext.StoreCultureID = value;
            }
        }

        /// <summary>
        /// Gets or set the culture id of the base culture for language keywords.
        /// </summary>
        public static string BaseCultureID
        {
            get
            {
                // Recomputes when this session has no value yet, when the setting changed, or when
                // the session's value came from a different setting value than the static field
                // now holds. The last case covers another session having already updated the
                // static field.
                if ( Session["BaseCultureID"] == null || IsLanguageKeywordBaseCultureChanged()
                    || (string) Session["BaseCultureIDSource"] != _languageKeywordBaseCulture )
                {
                    _languageKeywordBaseCulture = DataAccessContext.Configurations.GetValueNoThrow( "LanguageKeywordBaseCulture" );
                    Session["BaseCultureIDSource"] = _languageKeywordBaseCulture;
                    Session["BaseCultureID"] = DataAccessContext.CultureRepository.GetIDByName( DataAccessContext.Configurations.GetValueNoThrow("LanguageKeywordBaseCulture"));
                }
                return Session["BaseCultureID"].ToString();
            }
        }

        /// <summary>
        /// Gets or set the culture id of the culture which id is in url.
        /// </summary>
        public static string UrlCultureID
        {
            get
            {
                // Without a UrlCultureName key in the system config, the default culture is used.
                if ( WebAppLib.SystemConfig.ContainsKey( "UrlCultureName" ) )
                {
                    // Without a session, the ID is looked up on every call and not cached.
                    if ( Session == null )
                        return DataAccessContext.CultureRepository.GetIDByName( DataAccessContext.Configurations.GetValue( "UrlCultureName" ) );

                    if ( Session["UrlCultureID"] == null || IsUrlCultureNameChanged()
                        || (string) Session["UrlCultureIDSource"] != _urlCultureName )
                    {
                        // The session value and its source are both updated here, so the next call
                        // finds them matching _urlCultureName.
                        Session["UrlCultureID"] = DataAccessContext.CultureRepository.GetIDByName( DataAccessContext.Configurations.GetValue( "UrlCultureName" ) );
                        _urlCultureName = DataAccessContext.Configurations.GetValue( "UrlCultureName" );
                        Session["UrlCultureIDSource"] = _urlCultureName;
                    }
                    return Session["UrlCultureID"].ToString();
                }
                else
                {
                    return DefaultCultureID;
                }
            }
        }

        /// <summary>
        /// Gets the en-US culture information.
        /// </summary>
        public static System.Globalization.CultureInfo USCultureInfo
        {
            get
            {
                // Created lazily and shared by all callers afterwards.
                if ( _usCultureInfo == null )
                    _usCultureInfo = new System.Globalization.CultureInfo( "en-US" );
                return _usCultureInfo;
            }
        }

        public static DataView GetCultureList()
        {
            // The list is read from ~/CultureList.xml on a cache miss, sorted by the CultureName
            // column and stored in the application cache. A missing file throws instead of
            // returning an empty view.
            DataView CultureList = (DataView)HttpContext.Current.Cache["CultureListCache"];

            if ( CultureList == null )
            {
                DataSet CultureTable = new DataSet();
                string langFile = HttpContext.Current.Server.MapPath( "~/CultureList.xml" );
                if ( File.Exists( langFile ) )
                    CultureTable.ReadXml( langFile );
                else
                    throw new Exception( "File Not Found : " + langFile );

                // Only the first table read from the XML file is used.
                CultureList = new DataView( CultureTable.Tables[0] );
                CultureList.Sort = "CultureName";
                HttpContext.Current.Cache["CultureListCache"] = CultureList;
            }
            return CultureList;
        }
    }
}
