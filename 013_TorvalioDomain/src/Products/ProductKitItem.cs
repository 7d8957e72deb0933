/*
 * Defines one product inside a kit group, linked by ProductKitGroupID and ProductID. It carries a
 * fixed quantity, whether the shopper may change that quantity, a sort position, and whether it is
 * preselected. Null returns the shared NullProductKitItem, so callers can test IsNull instead of
 * null.
 */
using System;
using System.Data.SqlClient;

namespace Torvalio.Domain.Products
{
    // This class does not have locales right now
    public class ProductKitItem : ICloneable
    {
        private string _productKitGroupID = "0";
        private string _productID = "0";
        /// <summary>
        /// A new item defaults to a quantity of 1, a fixed quantity, sort order 0, and not
        /// preselected.
        /// </summary>
        private int _quantity = 1;
        private bool _isUserDefinedQuantity = false;
        private int _sortOrder = 0;
        private bool _isDefault = false;

        /// <summary>
        /// The explicit parameterless constructor is the one the private NullProductKitItem
        /// constructor chains to.
        /// </summary>
        public ProductKitItem()
        {
        }

        // Static

        public static ProductKitItem Null
        {
            get { return NullProductKitItem.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        // Properties
        public string ProductKitGroupID
        {
            get { return _productKitGroupID; }
            set { _productKitGroupID = value; }
        }

        public string ProductID
        {
            get { return _productID; }
            set { _productID = value; }
        }

        public int Quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }

        public bool IsUserDefinedQuantity
        {
            get { return _isUserDefinedQuantity; }
            set { _isUserDefinedQuantity = value; }
        }

        public int SortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; }
        }
        
        public bool IsDefault
        {
            get { return _isDefault; }
            set { _isDefault = value; }
        }


        public object Clone()
        {
            // Every field is a string, int or bool, so the copy shares nothing with the original.
            ProductKitItem result = (ProductKitItem) MemberwiseClone();

            return result;
        }
    }
}
