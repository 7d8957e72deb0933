/*
 * Describes a storefront theme as read from its XML file and works out which master page a given
 * page should use. The serializable fields mirror the XML: a default master plus a list of master
 * pages, each listing the pages that use it. GetMasterPagePath copies those pairs into a DataTable
 * and looks up the requested page with its query string removed. It then turns the master file
 * name found, or the default one, into an application path whose folder depends on whether the
 * request is mobile, Facebook, blog or standard.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Xml.Serialization;

namespace Torvalio.WebUI.Themes
{
    public class StoreDefaultMaster
    {
        [XmlAttribute( AttributeName = "FileName" )]
        public string FileName;
    }

    [Serializable]
    [XmlRoot( ElementName = "Theme" )]
    public class StoreTheme
    {
        private const string DefaultMasterPageName = "Front.master";

        public string Name;
        public string Author;
        public string AuthorUrl;
        public string Description;
        public string Version;
        public string VersionUrl;
        public StoreDefaultMaster DefaultMaster;

        [XmlArray( ElementName = "MasterPages" )]
        [XmlArrayItem( ElementName = "MasterPage" )]
        public StoreMasterPage[] MasterPages;

        private DataTable CreateThemeListTable()
        {
            DataTable table = new DataTable( "ThemePageSource" );
            DataColumn column = new DataColumn();

            column.DataType = System.Type.GetType( "System.String" );
            column.ColumnName = "MasterPage";
            table.Columns.Add( column );

            column = new DataColumn();
            column.DataType = System.Type.GetType( "System.String" );
            column.ColumnName = "Page";
            // Page is unique, so a page listed under two master pages makes Rows.Add throw, and
            // GetThemeListTable then fails with that message.
            column.Unique = true;
            table.Columns.Add( column );

            return table;
        }

        private void AddMasterPageRow( DataTable table, string masterPage, string page )
        {
            // A row is skipped only when both names are empty; a single empty name still produces
            // a row.
            if ( !(string.IsNullOrEmpty( masterPage ) && string.IsNullOrEmpty( page )) )
            {
                DataRow row = table.NewRow();

                row["MasterPage"] = masterPage;
                row["Page"] = page;

                table.Rows.Add( row );
            }
        }

        private DataTable GetThemeListTable()
        {
            DataTable table = CreateThemeListTable();

            try
            {
                if ( MasterPages != null )
                {
                    foreach ( StoreMasterPage sourceMaster in MasterPages )
                    {
                        if ( sourceMaster.Pages != null )
                        {
                            foreach ( string fileName in sourceMaster.Pages )
                            {
                                this.AddMasterPageRow( table, sourceMaster.FileName, fileName );
                            }
                        }
                    }
                }
            }
            catch ( Exception e )
            {
                throw new Exception( e.Message );
            }
            finally
            {
            }
            return table;
        }

        private bool IsAbsolutePath( string path )
        {
            // Virtual and absolute path 
            string tmp = path.Trim();
            // Paths that start with "~", "/" or "\" after trimming are used as given instead of
            // being placed under the theme folder.
            return tmp.StartsWith( "~" ) || tmp.StartsWith( "/" ) || tmp.StartsWith( "\\" );
        }

        /// <summary>
        /// Example: a theme Name of "Classic" and "Shop.master" on a standard request give
        /// "~/Themes/Classic/Shop.master". An empty name gives "~/Front.master" for any request
        /// type. Mobile is tested before Facebook, then blog.
        /// </summary>
        private string CheckPatternMasterPageName( string masterPage )
        {
            if ( string.IsNullOrEmpty( masterPage ) )
                return string.Format( "~/{0}", DefaultMasterPageName );
            else if ( IsAbsolutePath( masterPage ) )
                return string.Format( "{0}", masterPage );
            else if ( UrlManager.IsMobile() )
            {
                return string.Format( "~/Mobile/Themes/{0}/{1}", Name, masterPage );
            }
            else if ( UrlManager.IsFacebook() )
            {
                return string.Format( "~/Facebook/Themes/{0}/{1}", Name, masterPage );
            }
            else if ( UrlManager.IsBlog() )
            {
                return string.Format( "~/Blog/Themes/{0}/{1}", Name, masterPage );
            }
            
            return string.Format( "~/Themes/{0}/{1}", Name, masterPage );
        }

        private string RemoveQueryString( string url )
        {
            // Only the part before the first '?' is kept, so "Product.aspx?id=5" matches a Page
            // entry of "Product.aspx".
            int index = url.IndexOf( '?' );

            if ( index == -1 )
                return url;
            return url.Substring( 0, index );
        }

        /// <summary>
        /// Picks the theme description file, testing request types in the same order as master page
        /// paths.
        /// </summary>
        public static string GetXmlPath( string themeName )
        {
            if ( UrlManager.IsMobile() )
            {
                return string.Format( "~/Mobile/Themes/{0}/ThemeInfo.xml", themeName );
            }
            else if ( UrlManager.IsFacebook() )
            {
                return string.Format( "~/Facebook/Themes/{0}/ThemeInfo.xml", themeName );
            }
            else if ( UrlManager.IsBlog() )
            {
                return string.Format( "~/Blog/Themes/{0}/ThemeInfo.xml", themeName );
            }
            return string.Format( "~/Themes/{0}/ThemeInfo.xml", themeName );
        }

        public string GetMasterPagePath( string pagePath )
        {
            DataTable table = this.GetThemeListTable();
            string path = this.RemoveQueryString( pagePath );
            // Single quotes are doubled so that a page name containing one still forms a valid
            // DataTable filter string. The table is rebuilt from the deserialized fields on every
            // call.
            DataRow[] rows = table.Select( string.Format( "Page = '{0}'", path.Replace( "'", "''" ) ) );

            if ( rows.Length > 0 )
            {
                // A page listed under no master page falls back to the DefaultMaster file name.
                return CheckPatternMasterPageName( rows[0]["MasterPage"].ToString() );
            }
            else
            {
                StoreDefaultMaster defautMaster = this.DefaultMaster;
                
                return CheckPatternMasterPageName( defautMaster.FileName );
            }
        }
    }
}
