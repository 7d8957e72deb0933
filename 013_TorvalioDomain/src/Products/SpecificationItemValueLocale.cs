/*
 * Holds the display text of one specification item value for one culture. Clone makes an
 * independent copy, and the culture ID defaults to "0".
 */
using System;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    [Serializable]
    public class SpecificationItemValueLocale : ILocale
    {
        private string _cultureID = "0";
        private string _displayValue = string.Empty;

        public string CultureID
        {
            get
            {
                return _cultureID;
            }
            set
            {
                _cultureID = value;
            }
        }

        public string DisplayValue
        {
            get
            {
                return _displayValue;
            }
            set
            {
                _displayValue = value;
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Copies both string fields. Setting either property on the copy leaves the source
        /// untouched.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
}
