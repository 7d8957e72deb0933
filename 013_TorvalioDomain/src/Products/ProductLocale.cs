/*
 * Holds one culture's text for a product: its name, short description, long description and URL
 * name, keyed by CultureID as an ILocale entry. Clone returns a memberwise copy. Because every
 * field is an immutable string, changing the copy's properties never alters the original.
 */
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    public class ProductLocale : ILocale
    {
        #region ILocale Members

        public string CultureID
        {
            get { return _cultureID; }
            set { _cultureID = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public string ShortDescription
        {
            get { return _shortDescription; }
            set { _shortDescription = value; }
        }
        public string LongDescription
        {
            get { return _longDescription; }
            set { _longDescription = value; }
        }
        public string UrlName
        {
            get { return _urlName; }
            set { _urlName = value; }
        }

        #endregion

        #region Public

        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion

        #region Private

        private string _cultureID = "0";
        private string _name = string.Empty;
        private string _shortDescription = string.Empty;
        private string _longDescription = string.Empty;
        /// <summary>
        /// Text fields start as empty strings rather than null, so a locale that has not been
        /// filled returns empty text. The culture ID starts as "0".
        /// </summary>
        private string _urlName = string.Empty;
        #endregion
    }
}
