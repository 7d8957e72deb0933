/*
 * Holds a fixed shipping cost for one product and shipping method pair, identified by two string
 * IDs that stay "0" until they are set.
 */
namespace Torvalio.Domain.Products
{
    public class ProductShippingCost
    {
        #region Public

        public string ProductID
        {
            get { return _productID; }
            set { _productID = value; }
        }

        public string ShippingID
        {
            get { return _shippingID; }
            set { _shippingID = value; }
        }

        public decimal FixedShippingCost
        {
            get { return _fixedShippingCost; }
            set { _fixedShippingCost = value; }
        }

        #endregion

        #region Private

        private string _productID = "0";
        private string _shippingID = "0";
        /// <summary>
        /// The amount is a decimal so money values stay exact, and it is zero until assigned.
        /// </summary>
        private decimal _fixedShippingCost = 0.0M;

        #endregion
    }
}
