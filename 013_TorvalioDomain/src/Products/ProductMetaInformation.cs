/*
 * Holds a product's meta keyword and meta description for one culture and one store, each paired
 * with a flag saying whether the default text applies. Records are keyed by the product, culture
 * and store IDs. Clone lets a caller edit a copy without touching the original. Every ID starts as
 * "0", both texts start empty, and both flags start true.
 */
using System;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    public class ProductMetaInformation : ILocale
    {
        /// <summary>
        /// The IDs are kept as strings. An unset ID reads "0", never null.
        /// </summary>
        private string _productID = "0";
        private string _cultureID = "0";
        private string _storeID = "0";
        private string _metaKeyword = string.Empty;
        private string _metaDescription = string.Empty;
        /// <summary>
        /// Both use-default flags start true, so a new record reports default text for keyword and
        /// description until a caller clears them.
        /// </summary>
        private bool _useDefaultMetaKeyword = true;
        private bool _useDefaultMetaDescription = true;        

        public string ProductID
        {
            get
            {
                return _productID;
            }
            set
            {
                _productID = value;
            }
        }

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

        public string StoreID
        {
            get
            {
                return _storeID;
            }
            set
            {
                _storeID = value;
            }
        }

        public string MetaKeyword
        {
            get
            {
                return _metaKeyword;
            }
            set
            {
                _metaKeyword = value;
            }
        }

        public string MetaDescription
        {
            get
            {
                return _metaDescription;
            }
            set
            {
                _metaDescription = value;
            }
        }

        public bool UseDefaultMetaKeyword
        {
            get
            {
                return _useDefaultMetaKeyword;
            }
            set
            {
                _useDefaultMetaKeyword = value;
            }
        }

        public bool UseDefaultMetaDescription
        {
            get
            {
                return _useDefaultMetaDescription;
            }
            set
            {
                _useDefaultMetaDescription = value;
            }
        }

        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone copies the strings and flags. Strings are immutable, so setting a
        /// property on the copy leaves the source unchanged.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion

    }
}
