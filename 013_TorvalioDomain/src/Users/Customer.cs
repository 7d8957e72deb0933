using System;
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain.Configurations;
using Torvalio.Shared.Utilities;

namespace Torvalio.Domain.Users
{
    /// <summary>
    /// A storefront customer account: login name, billing address, wholesale and tax-exempt
    /// settings, QuickBooks export state, the stores it belongs to and its shipping addresses.
    /// CustomerID "0" marks a customer not saved yet; Customer.Null stands for "no customer".
    /// </summary>
    public class Customer : ICloneable
    {
        private string _customerID = "0";
        /// <summary>
        /// Both dates default to the local date at construction, with the time part zero.
        /// </summary>
        private DateTime _registerDate = DateTime.Today;
        private string _userName = string.Empty;
        private Address _billingAddress = new Address();
        private string _email = string.Empty;
        private bool _useBillingAsShipping = false;
        private string _merchantNotes = string.Empty;
        private bool _isWholesale = false;
        private int _wholesaleLevel = 1;
        private string _affiliateCode = string.Empty;
        private DateTime _affiliateExpireDate = DateTime.Today;
        private bool _isTaxExempt = false;
        private bool _isEnabled = true;
        private string _qbListID = string.Empty;
        private bool _isQBExported = false;
        private string _productIDsCompareList = string.Empty;
        private string _taxExemptID = string.Empty;
        private string _taxExemptCountry = string.Empty;
        private string _taxExemptState = string.Empty;
        private string _fbUserID = string.Empty;
        private IList<string> _storeIDs = new List<string>();
        /// <summary>
        /// Null until first read; then loaded from the customer repository by CustomerID.
        /// </summary>
        private IEntityList<ShippingAddress> _shippingAddresses;

        public Customer()
        {
        }

        /// <summary>
        /// Copies the store ID list. Shipping addresses are not copied: the clone loads them again
        /// from storage on first use, so its changes are tracked apart from the original's (a
        /// cloned EntityList would report every address as new and save it twice). The billing
        /// address is immutable and stays shared.
        /// </summary>
        public object Clone()
        {
            Customer customer = ( Customer ) MemberwiseClone();
            customer._storeIDs = new List<string>( _storeIDs );
            customer._shippingAddresses = null;
            return customer;
        }

        public static Customer Null
        {
            get { return NullCustomer.Instance; }
        }

        /// <summary>
        /// Customer.Null returns NullCustomer.Instance, so check IsNull rather than comparing to
        /// null.
        /// </summary>
        public virtual bool IsNull
        {
            get { return false; }
        }

        /// <summary>
        /// The price rule under the current settings; see GetWholesaleStatus( configurations ).
        /// </summary>
        public WholesaleStatus GetWholesaleStatus()
        {
            return GetWholesaleStatus( DataAccessContext.Configurations );
        }

        /// <summary>
        /// A wholesale customer, while the "WholesaleMode" setting is on ("0" is off), buys at its
        /// WholesaleLevel with that level's "DiscountLevel1" to "DiscountLevel3" percentage.
        /// Everyone else gets WholesaleStatus.Null, the retail prices.
        /// </summary>
        public WholesaleStatus GetWholesaleStatus( ConfigurationCollection configurations )
        {
            if ( IsWholesale && ConvertUtilities.ToBoolean( configurations.GetValueNoThrow( "WholesaleMode" ) ) )
            {
                return new WholesaleStatus( WholesaleLevel,
                    configurations.GetDecimalValueNoThrow( "DiscountLevel" + WholesaleLevel.ToString() ) );
            }

            return WholesaleStatus.Null;
        }

        public string CustomerID
        {
            get { return _customerID; }
            set { _customerID = value; }
        }

        public DateTime RegisterDate
        {
            get { return _registerDate; }
            set { _registerDate = value; }
        }

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        /// <summary>
        /// Address is immutable; replace the whole value to change any field.
        /// </summary>
        public Address BillingAddress
        {
            get { return _billingAddress; }
            set { _billingAddress = value; }
        }

        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        public bool UseBillingAsShipping
        {
            get { return _useBillingAsShipping; }
            set { _useBillingAsShipping = value; }
        }

        public string MerchantNotes
        {
            get { return _merchantNotes; }
            set { _merchantNotes = value; }
        }

        public bool IsWholesale
        {
            get { return _isWholesale; }
            set { _isWholesale = value; }
        }

        /// <summary>
        /// 1 to 3; picks which of a product's three wholesale prices applies.
        /// </summary>
        public int WholesaleLevel
        {
            get { return _wholesaleLevel; }
            set { _wholesaleLevel = value; }
        }

        public string AffiliateCode
        {
            get { return _affiliateCode; }
            set { _affiliateCode = value; }
        }

        public DateTime AffiliateExpireDate
        {
            get { return _affiliateExpireDate; }
            set { _affiliateExpireDate = value; }
        }

        public bool IsTaxExempt
        {
            get { return _isTaxExempt; }
            set { _isTaxExempt = value; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        /// <summary>
        /// The customer's list ID in QuickBooks; empty until exported.
        /// </summary>
        public string QBListID
        {
            get { return _qbListID; }
            set { _qbListID = value; }
        }

        public bool IsQBExported
        {
            get { return _isQBExported; }
            set { _isQBExported = value; }
        }

        /// <summary>
        /// The product IDs the customer put on the compare list, kept as one string.
        /// </summary>
        public string ProductIDsCompareList
        {
            get { return _productIDsCompareList; }
            set { _productIDsCompareList = value; }
        }

        public string TaxExemptID
        {
            get { return _taxExemptID; }
            set { _taxExemptID = value; }
        }

        public string TaxExemptCountry
        {
            get { return _taxExemptCountry; }
            set { _taxExemptCountry = value; }
        }

        public string TaxExemptState
        {
            get { return _taxExemptState; }
            set { _taxExemptState = value; }
        }

        /// <summary>
        /// The Facebook user ID of a customer who signs in through Facebook; empty otherwise.
        /// </summary>
        public string FBUserID
        {
            get { return _fbUserID; }
            set { _fbUserID = value; }
        }

        /// <summary>
        /// IDs of the stores this customer belongs to.
        /// </summary>
        public IList<string> StoreIDs
        {
            get { return _storeIDs; }
            set { _storeIDs = value; }
        }

        /// <summary>
        /// Loaded once on first access from the customer repository, into a list of this
        /// customer's own (the repository's cached list is copied, not wrapped). Adds and removes
        /// are tracked and written by the repository's Save.
        /// </summary>
        public IEntityList<ShippingAddress> ShippingAddresses
        {
            get
            {
                if ( _shippingAddresses == null )
                    _shippingAddresses = new EntityList<ShippingAddress>( new List<ShippingAddress>(
                        DataAccessContext.CustomerRepository.GetShippingAddressByCustomerID( CustomerID ) ) );
                return _shippingAddresses;
            }
        }

        /// <summary>
        /// The address the customer's goods go to: the billing address when UseBillingAsShipping
        /// is set or no shipping address is stored, otherwise the first stored shipping address.
        /// </summary>
        public Address ShippingAddress
        {
            get
            {
                if ( UseBillingAsShipping || ShippingAddresses.Count == 0 )
                    return BillingAddress;
                return ShippingAddresses[0];
            }
        }
    }
}
