/*
 * Holds one culture's name and display text for an option group as an ILocale entry. Clone returns
 * a memberwise copy, which is independent of the original because every field is an immutable
 * string.
 */
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    public class OptionGroupLocale : ILocale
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

        public string DisplayText
        {
            get { return _displayText; }
            set { _displayText = value; }
        }

        #endregion

        #region Public

        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion

        #region Private

        /// <summary>
        /// The culture ID starts as the string "0" until it is assigned, the same default that the
        /// option item and product locales use.
        /// </summary>
        private string _cultureID = "0";
        private string _name = string.Empty;
        private string _displayText = string.Empty;
        #endregion
    }
}
