/*
 * Holds a specification item's display name and description for one culture and can copy itself
 * through Clone. The culture ID starts as "0" and both texts start empty.
 */
using System;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    /// <summary>
    /// The Serializable attribute lets serializers that honor it persist the three private fields
    /// as they are.
    /// </summary>
    [Serializable]
    public class SpecificationItemLocale : ILocale
    {
        private string _cultureID = "0";
        private string _displayName = string.Empty;
        private string _description = string.Empty;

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

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Returns a shallow copy. All fields are strings, so changing a property on the copy does
        /// not affect the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
}
