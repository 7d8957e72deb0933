/*
 * Links one product to one specification item by their string IDs and holds the product's value
 * for that item.
 */
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    public class ProductSpecification
    {
        /// <summary>
        /// Both IDs default to "0" and the value to an empty string, so no property reads null
        /// before it is set.
        /// </summary>
        private string _productID = "0";
        private string _specificationItemID = "0";
        private string _value = string.Empty;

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

        public string SpecificationItemID
        {
            get
            {
                return _specificationItemID;
            }
            set
            {
                _specificationItemID = value;
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

    }
}
