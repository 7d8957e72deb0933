/*
 * Looks up localized replacement text for tokens on one page. The constructor resolves the page
 * path to a page ID and loads two text tables from the caches, one for the current culture and one
 * for the base culture. GetReplacementText searches the current culture first, trying
 * page-specific rows before rows stored under page ID "0". If that yields null or empty and the
 * two cultures differ, it repeats the search in the base culture. When the path resolves to no
 * page ID, no tables are loaded and every lookup returns null.
 */
using System;
using System.Data;
using Torvalio;
using Torvalio.WebUI.DataAccessCache;

namespace Torvalio.WebUI.International
{
    public class LanguageTokenRule
    {
        private string _pagePath;
        private string _pageID;
        private string _currentCultureID;
        private string _baseCultureID;

        private DataTable _languageTable;
        private DataTable _baseLanguageTable;

        string FindTextInPage( DataTable table, string pageID, string cultureID, string token )
        {
            // Rows.Find with three values needs the table's primary key to be exactly these three
            // columns in this order: page, culture, token.
            DataRow row = table.Rows.Find( new object[] { pageID, cultureID, token } );
            if ( row != null )
                return row["TextData"].ToString();
            else
                return null;
        }

        private string FindTextCurrentCulture( string token )
        {
            string result = FindTextInPage( _languageTable, _pageID, _currentCultureID, token );
            // A row under page ID "0" is used only when the page has no row of its own for the
            // token.
            if ( result == null )
                result = FindTextInPage( _languageTable, "0", _currentCultureID, token );
            return result;
        }

        private string FindTextBaseCulture( string token )
        {
            string result = FindTextInPage( _baseLanguageTable, _pageID, _baseCultureID, token );
            if ( result == null )
                result = FindTextInPage( _baseLanguageTable, "0", _baseCultureID, token );
            return result;
        }

        public LanguageTokenRule( string pagePath, string currentCultureID, string baseCultureID )
        {
            _pagePath = pagePath;
            _currentCultureID = currentCultureID;
            _baseCultureID = baseCultureID;

            // Both tables are loaded only for a known page; GetReplacementText checks _pageID
            // before touching them.
            _pageID = PageAccessCache.Instance.GetIDByPath( _pagePath );
            if ( _pageID != null )
            {
                _languageTable = LanguageTextAccessCache.Instance.GetTextByPage( _pageID, currentCultureID );
                _baseLanguageTable = LanguageTextAccessCache.Instance.GetTextByPage( _pageID, baseCultureID );
            }
        }

        public string GetReplacementText( string token )
        {
            if ( _pageID != null )
            {
                string result = FindTextCurrentCulture( token );
                // An empty string also triggers the fallback. When current and base culture are
                // the same ID, an empty result is returned as it is rather than searched again.
                if ( String.IsNullOrEmpty( result ) && _currentCultureID != _baseCultureID )
                    result = FindTextBaseCulture( token );
                return result;
            }
            else
            {
                return null;
            }
        }
    }
}
