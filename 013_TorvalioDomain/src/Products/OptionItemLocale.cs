/*
 * Stores one culture's name for an option item as a serializable ILocale entry. Clone returns a
 * memberwise copy, which is independent of the original because both fields are strings.
 */
using System;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    [Serializable]
    public class OptionItemLocale : ILocale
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

        #endregion

        #region Public

        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion

        #region Private

        /// <summary>
        /// Stays at the string "0" until a culture ID is set. The name starts as empty text rather
        /// than null.
        /// </summary>
        private string _cultureID = "0";
        private string _name = string.Empty;
        #endregion
    }
}
