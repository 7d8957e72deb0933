/*
 * Builds a sitemaps.org XML sitemap with one url entry for each enabled category, each enabled
 * product and each content page marked for the sitemap. Callers fill the three lists through the
 * Add methods, set StorefrontUrl, Changefreq and Priority, get a writer from CreateXmlWriter, then
 * call GenerateSitemap. GenerateSitemap writes categories, then products, then content pages, and
 * closes the writer when it finishes.
 */
using System.Text;
using System.Xml;
using System.Collections.Generic;
using Torvalio.Domain.Products;
using Torvalio.Domain.Contents;



namespace Torvalio.Domain
{
    public class GoogleXmlSitemaps
    {
        #region Private Fields

        /// <summary>
        /// Prepended to each UrlName with no separator added, so it needs its trailing slash: a
        /// base ending in "/" plus UrlName "shoes" gives base + "shoes-list.aspx".
        /// </summary>
        private string _storefrontUrl = string.Empty;
        /// <summary>
        /// Written verbatim into every url entry; left empty, each entry gets an empty changefreq
        /// element.
        /// </summary>
        private string _changefreq = string.Empty;
        private string _priority = string.Empty;
        /// <summary>
        /// The lists only grow across Add calls and are never de-duplicated, so an item added twice
        /// gets two url entries.
        /// </summary>
        private List<Category> _categories = new List<Category>( );
        private List<Product> _products = new List<Product>( );
        private List<Content> _contentPages = new List<Content> ();

        #endregion

        #region Public Properties

        public string StorefrontUrl
        {
            get { return _storefrontUrl; }
            set { _storefrontUrl = value; }
        }

        public string Changefreq
        {
            get { return _changefreq; }
            set { _changefreq = value; }
        }

        public string Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Emits one url element with its children in the order loc, changefreq, priority, all
        /// entries sharing the same changefreq and priority.
        /// </summary>
        private void GenerateElement( XmlWriter writer, string url )
        {
            writer.WriteStartElement( "url" );
            writer.WriteElementString( "loc", url );
            writer.WriteElementString( "changefreq", Changefreq );
            writer.WriteElementString( "priority", Priority );
            writer.WriteEndElement();
        }

        /// <summary>
        /// Disabled categories are skipped, so a category list with none enabled writes nothing.
        /// </summary>
        private void GenerateCategories( XmlWriter writer, IList<Category> categoryList )
        {
            foreach ( Category category in categoryList ) {
                if ( category.IsEnabled ) {
                    string url = StorefrontUrl + category.UrlName + "-list.aspx";
                    GenerateElement( writer, url );
                }
            }
        }

        private void GenerateProducts( XmlWriter writer, IList<Product> productList )
        {
            foreach ( Product product in productList ) {
                if ( product.IsEnabled ) {
                    string url = StorefrontUrl + product.UrlName + "-details.aspx";
                    GenerateElement( writer, url );
                }
            }
        }

        private void GenerateContentPages( XmlWriter writer, IList<Content> contentList )
        {
            foreach ( Content content in contentList ) {
                // Content pages are filtered by their sitemap flag, not by an enabled flag as
                // categories and products are.
                if ( content.IsShowInSiteMap ) {
                    string url = StorefrontUrl + content.UrlName + "-content.aspx";
                    GenerateElement( writer, url );
                }
            }
        }

        #endregion

        #region  Public Methods

        /// <summary>
        /// XmlWriter.Create creates the file at this path or overwrites an existing one.
        /// </summary>
        public static XmlWriter CreateXmlWriter( string filePhysicalPathName )
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;

            return XmlWriter.Create( filePhysicalPathName, settings );
        }

        public void AddCategories( IList<Category> categories )
        {
            // AddRange throws ArgumentNullException if the list is null.
            _categories.AddRange( categories );
        }

        public void AddProducts( IList<Product> products )
        {
            _products.AddRange( products );
        }

        public void AddContentPages( IList<Content> contents )
        {
            _contentPages.AddRange( contents );
        }

        /// <summary>
        /// Returns true on success; on any exception it logs it, passes its message out and returns
        /// false, possibly leaving a partial file.
        /// </summary>
        public bool GenerateSitemap( XmlWriter xmlWriter, out string errorMessage )
        {
            bool result = true;
            errorMessage = string.Empty;

            try {
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement( "urlset", "http://www.sitemaps.org/schemas/sitemap/0.9" );
                // Declares the xsi prefix that the schemaLocation attribute written next relies
                // on.
                xmlWriter.WriteAttributeString( "xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance" );
                xmlWriter.WriteAttributeString( "xsi", "schemaLocation", null,
                    "http://www.sitemaps.org/schemas/sitemap/0.9 http://www.sitemaps.org/schemas/sitemap/0.9/sitemap.xsd" );

                //Categories
                GenerateCategories( xmlWriter, _categories );

                //Products
                GenerateProducts( xmlWriter, _products );

                //Content pages
                GenerateContentPages( xmlWriter, _contentPages );

                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();
            }
            catch ( System.Exception ex ) {
                SaveLogFile.SaveLog( ex );
                errorMessage = ex.Message;
                result = false;
            }
            finally {
                // Runs on success and failure alike, so the writer is unusable after this call.
                xmlWriter.Close();
            }

            return result;
        }
        #endregion
    }
}
