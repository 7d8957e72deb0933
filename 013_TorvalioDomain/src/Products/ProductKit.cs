/*
 * A product kit entry that ties a kit to a ProductKitGroupID with a sort order and a default
 * culture. Unlike the other IDs here, the group ID starts as an empty string, not "0".
 */
using System;

namespace Torvalio.Domain.Products
{
    public class ProductKit : ICloneable
    {
        private Culture _defaultCulture;

        private string _productKitGroupID = String.Empty;
        private int _sortOrder = 0;

        // Static

        public static ProductKit Null
        {
            get { return NullProductKit.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        // Properties
        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        public string ProductKitGroupID
        {
            get { return _productKitGroupID; }
            set { _productKitGroupID = value; }
        }

        public int SortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; }
        }

        // Constructors

        public ProductKit( Culture defaultCulture )
        {
            _defaultCulture = defaultCulture;
        }

        public object Clone()
        {
            // The copy shares the same Culture reference, and its other fields are a string and an
            // int.
            ProductKit result = (ProductKit) MemberwiseClone();

            return result;
        }
    }
}
