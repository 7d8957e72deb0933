/*
 * Pairs one product kit item with the group type, free-text details and quantity chosen for it,
 * and reads most other values through the wrapped item. Quantity is resolved on each read: the
 * stored quantity counts only when the kit item allows a user-defined quantity; otherwise the kit
 * item's own quantity is used. Product and group names are looked up in the repositories on every
 * call rather than stored.
 */
using System;
using Torvalio;
using Torvalio.Domain.Products;
using Torvalio.Domain;

namespace Torvalio.Domain.Orders
{
    [Serializable]
    public class ProductKitItemValue
    {
        private ProductKitItem _kitItem;
        private ProductKitGroup.ProductKitGroupType _groupType;
        private string _details;
        private int _quantity;

        private void Initialize(ProductKitItem item, ProductKitGroup.ProductKitGroupType groupType, string details, int qty )
        {
            _kitItem = item;
            _groupType = groupType;
            _details = details;
            _quantity = qty;
        }

        public ProductKitItemValue( ProductKitItem item, ProductKitGroup.ProductKitGroupType groupType, string details, int qty )
        {
            Initialize( item, groupType, details, qty );
        }

        public ProductKitItem ProductKitItem 
        {
            get { return _kitItem; }
        }

        public ProductKitGroup.ProductKitGroupType GroupType
        {
            get { return _groupType; }
        }

        public string ProductKitGroupID
        {
            get { return _kitItem.ProductKitGroupID; }
        }

        public string ProductID 
        {
            get { return _kitItem.ProductID; }
        }

        public bool IsDefinedQuantity
        {
            get { return _kitItem.IsUserDefinedQuantity; }
        }

        public int Quantity
        {
            get 
            { 
                // Example: a kit item with Quantity 2 and IsUserDefinedQuantity false returns 2,
                // even if 5 was passed to the constructor; with IsUserDefinedQuantity true it
                // returns 5.
                if( !IsDefinedQuantity )
                    return _kitItem.Quantity;
                else
                    return _quantity;
            }
        }

        public string Details
        {
            get { return _details; }
        }

        public string GetDisplayedName( Culture culture, string storeID )
        {
            Product product = DataAccessContext.ProductRepository.GetOne( culture, _kitItem.ProductID, storeID );
            // Yields the product name followed by " x" and the resolved quantity, e.g. "Widget
            // x3".
            return product.Name + " x" + Quantity.ToString(); 
        }

        public string GetGroupName( Culture culture, string storeID )
        {
            ProductKitGroup kitGroup = DataAccessContext.ProductKitGroupRepository.GetOne( culture, ProductKitGroupID );
            return kitGroup.Name; 
        }
    }
}
