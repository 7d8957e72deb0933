/*
 * Extends Address with a residential flag fixed at construction, plus settable values for an ID,
 * an alias, a customer ID and a same-as-billing flag. Equality and hashing are inherited, so these
 * extra values never affect Equals or GetHashCode.
 */
namespace Torvalio.Base.Domain
{
    public class ShippingAddress : Address
    {
        #region Public Properties

        public bool Residential
        {
            get
            {
                return _residential;
            }
        }
        public string ShippingAddressID
        {
            get
            {
                return _shippingAddressID;
            }
            set
            {
                _shippingAddressID = value;
            }
        }
        public string AliasName
        {
            get
            {
                return _aliasName;
            }
            set
            {
                _aliasName = value;
            }
        }
        public string CustomerID
        {
            get
            {
                return _customerID;
            }
            set
            {
                _customerID = value;
            }
        }
        public bool IsSameAsBillingAddress
        {
            get
            {
                return _isSameAsBillingAddress;
            }
            set
            {
                _isSameAsBillingAddress = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Leaves every address field empty and Residential false.
        /// </summary>
        public ShippingAddress()
        {
        }

        /// <summary>
        /// Copies the given address's fields through the base copy constructor, where a null
        /// address throws.
        /// </summary>
        public ShippingAddress( Address address, bool residential )
            : base( address )
        {
            _residential = residential;
        }

        #endregion

        #region Private Variables

        private bool _residential;
        /// <summary>
        /// The IDs are strings that default to "0" rather than empty.
        /// </summary>
        private string _shippingAddressID = "0";
        private string _aliasName = string.Empty;
        private string _customerID = "0";
        private bool _isSameAsBillingAddress = false;

        #endregion
    }
}
