/*
 * Wraps a ProductKitItem for display, with the culture, store ID and dynamic-price flag fixed at
 * construction. ProductID, IsUserDefinedQuantity, IsDefault and Quantity pass through from the
 * item. DisplayName loads the product from the repository on every read, and when the flag is set
 * it adds the rounded store price.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    public class ProductKitItemDisplay
    {
        private ProductKitItem _productKitItem;
        private Culture _culture;
        private string _storeID;
        private bool _isDynamicPrice;

        public string ProductID
        {
            get { return _productKitItem.ProductID; }
        }

        public string DisplayName
        {
            get
            {
                // The product is fetched again on every read and is not cached, so binding many
                // rows repeats the lookup.
                Product product = DataAccessContext.ProductRepository.GetOne( _culture, ProductID, _storeID );
                if ( !_isDynamicPrice )
                    return product.Name;
                else
                {
                    // With dynamic pricing on, a product named "Cable" is shown as "Cable (+"
                    // followed by the store price rounded by Currency.RoundAmount and then ")".
                    return product.Name + " (+" +
                    Currency.RoundAmount( product.GetProductPrice( _storeID ).Price ) + ")";
                }
            }
        }

        public bool IsUserDefinedQuantity
        {
            get { return _productKitItem.IsUserDefinedQuantity; }
        }

        public string Quantity
        {
            // The quantity is turned into text for binding. For example, a quantity of 1 becomes
            // "1".
            get { return _productKitItem.Quantity.ToString(); }
        }


		public bool IsDefault
		{
			get { return _productKitItem.IsDefault; }
		}

        public ProductKitItemDisplay(ProductKitItem item, Culture culture, string storeID, bool isDynamicPrice)
        {
            _productKitItem = item;
            _culture = culture;
            _storeID = storeID;
            _isDynamicPrice = isDynamicPrice;
        }

    }
}
