/*
 * Holds one product's price set for one store: five decimal amounts, each paired with a flag
 * saying whether the default is used. The static VerifyPrice decides which amount and flag to keep
 * when a price is edited from a given store view. VerifyPrice uses only its arguments and
 * Store.Null.StoreID, not any instance state. Callers pass in both the stored values and the
 * entered ones, then write back the returned amount and the out flag.
 */
using Torvalio.Domain.Stores;

namespace Torvalio.Domain.Products
{
    public class ProductPrice
    {

        public ProductPrice()
        {
        }

        /// <summary>
        /// Sets only the store. The product ID stays null, every amount is zero and every
        /// use-default flag is true.
        /// </summary>
        public ProductPrice( string storeID )
        {
            _storeID = storeID;
        }

        /// <summary>
        /// Unlike the store ID, the product ID has no initializer, so it is null until assigned.
        /// </summary>
        private string _productID;
        private decimal _price;
        private decimal _retailPrice;
        private decimal _wholeSalePrice;
        private decimal _wholeSalePrice2;
        private decimal _wholeSalePrice3;

        private string _storeID = "0";
        /// <summary>
        /// All five use-default flags start true, one for each of the five amounts.
        /// </summary>
        private bool _useDefaultPrice = true;
        private bool _useDefaultRetailPrice = true;
        private bool _useDefaultWholeSalePrice = true;
        private bool _useDefaultWholeSalePrice2 = true;
        private bool _useDefaultWholeSalePrice3 = true;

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

        public decimal Price
        {
            get
            {
                return _price;
            }
            set
            {
                _price = value;
            }
        }

        public decimal RetailPrice
        {
            get
            {
                return _retailPrice;
            }
            set
            {
                _retailPrice = value;
            }
        }

        public decimal WholesalePrice
        {
            get
            {
                return _wholeSalePrice;
            }
            set
            {
                _wholeSalePrice = value;
            }
        }

        public decimal WholesalePrice2
        {
            get
            {
                return _wholeSalePrice2;
            }
            set
            {
                _wholeSalePrice2 = value;
            }
        }

        public decimal WholesalePrice3
        {
            get
            {
                return _wholeSalePrice3;
            }
            set
            {
                _wholeSalePrice3 = value;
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

        public bool UseDefaultPrice
        {
            get
            {
                return _useDefaultPrice;
            }
            set
            {
                _useDefaultPrice = value;
            }
        }

        public bool UseDefaultRetailPrice
        {
            get
            {
                return _useDefaultRetailPrice;
            }
            set
            {
                _useDefaultRetailPrice = value;
            }
        }

        public bool UseDefaultWholeSalePrice
        {
            get
            {
                return _useDefaultWholeSalePrice;
            }
            set
            {
                _useDefaultWholeSalePrice = value;
            }
        }

        public bool UseDefaultWholeSalePrice2
        {
            get
            {
                return _useDefaultWholeSalePrice2;
            }
            set
            {
                _useDefaultWholeSalePrice2 = value;
            }
        }

        public bool UseDefaultWholeSalePrice3
        {
            get
            {
                return _useDefaultWholeSalePrice3;
            }
            set
            {
                _useDefaultWholeSalePrice3 = value;
            }
        }

        /// <summary>
        /// Returns the price to keep and reports through isUseDefaultPrice whether the default flag
        /// stays set. When the record's storeID differs from storeViewID, the stored flag
        /// useDefaultPrice decides. When they match, the entered flag enteredUseDefaultPrice
        /// decides. A set flag yields defaultPrice if the view is Store.Null's store, and
        /// enteredPrice otherwise. Example: storeID "2", storeViewID "1" and useDefaultPrice false
        /// return the stored price, with isUseDefaultPrice false.
        /// </summary>
        public static decimal VerifyPrice( string storeID, string storeViewID, decimal enteredPrice, decimal defaultPrice, decimal price, bool useDefaultPrice, bool enteredUseDefaultPrice, out bool isUseDefaultPrice )
        {
            // Starts true and is cleared only on the two branches where the deciding flag is
            // false.
            isUseDefaultPrice = true;
            // When this record belongs to another store than the viewed one, the stored flag and
            // stored price decide. Otherwise the entered flag decides.
            if ( storeID != storeViewID )
            {
                if ( useDefaultPrice )
                {
                    if ( storeViewID == Store.Null.StoreID )
                    {
                        return defaultPrice;
                    }
                    else
                    {
                        // The view is a specific store, so the entered price comes back while the
                        // flag stays true.
                        return enteredPrice;
                    }
                }
                else
                {
                    // The other store's own override is returned as stored, and the entered price
                    // is ignored.
                    isUseDefaultPrice = false;
                    return price;
                }
            }
            else
            {
                // Example: storeID "1", storeViewID "1", enteredUseDefaultPrice false gives
                // enteredPrice, with isUseDefaultPrice false.
                if ( enteredUseDefaultPrice )
                {
                    if ( storeViewID == Store.Null.StoreID )
                    {
                        return defaultPrice;
                    }
                    else
                    {
                        return enteredPrice;
                    }
                }
                else
                {
                    isUseDefaultPrice = false;
                    return enteredPrice;
                }
            }
        }
    }
}
