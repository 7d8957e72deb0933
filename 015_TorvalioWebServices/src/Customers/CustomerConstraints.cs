/*
 * Defines the wire shapes for a customer and its billing address. CustomerConstraints nests one
 * AddressConstraints for billing plus lists of shipping addresses and subscriptions, and marks the
 * identity, contact and billing members as required. The field initializers give defaults only to
 * objects created with new. DataContractSerializer does not run them when reading a message, so
 * absent optional members arrive as null, false, 0 or DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;
using System.Web.UI;
using Torvalio.Domain.Users;

namespace Torvalio.WebServices.Customers
{
    /// <summary>
    /// Postal address. The names, first address line, city, zip and country are required on the
    /// wire, while company, second line, state, phone and fax may be omitted.
    /// </summary>
    [DataContract(Name = "AddressConstraints")]
    public class AddressConstraints
    {
        [DataMember(IsRequired = true)]
        public string FirstName = string.Empty;
        [DataMember(IsRequired = true)]
        public string LastName = string.Empty;
        [DataMember]
        public string Company = string.Empty;
        [DataMember(IsRequired = true)]
        public string Address1 = string.Empty;
        [DataMember]
        public string Address2 = string.Empty;
        [DataMember(IsRequired = true)]
        public string City = string.Empty;
        [DataMember]
        public string State = string.Empty;
        [DataMember(IsRequired = true)]
        public string Zip = string.Empty;
        [DataMember(IsRequired = true)]
        public string Country = string.Empty;
        [DataMember]
        public string Phone = string.Empty;
        [DataMember]
        public string Fax = string.Empty;
    }

    [DataContract(Name = "CustomerConstraints")]
    public class CustomerConstraints
    {
        [DataMember(IsRequired = true)]
        public string CustomerID = "0";
        /// <summary>
        /// DateTime.Now is read when the object is constructed, so each new instance is stamped
        /// with its own creation time until the value is overwritten.
        /// </summary>
        [DataMember]
        public DateTime RegisterDate = DateTime.Now;
        [DataMember(IsRequired = true)]
        public string UserName = string.Empty;
        [DataMember(IsRequired = true)]
        public string Email = string.Empty;
        /// <summary>
        /// BillingAddress is required but has no initializer, so a newly built customer holds null
        /// here until one is assigned.
        /// </summary>
        [DataMember(IsRequired = true)]
        public AddressConstraints BillingAddress;
        [DataMember]
        public IList<ShippingAddressConstraints> ShippingAddress;
        [DataMember]
        public bool UseBillingAsShipping = true;
        [DataMember]
        public string MerchantNotes = string.Empty;
        [DataMember]
        public bool IsWholesale = false;
        [DataMember]
        public int WholesaleLevel = 0;
        [DataMember]
        public string AffiliateCode = string.Empty;
        [DataMember]
        public DateTime AffiliateExpireDate = DateTime.Now;
        [DataMember]
        public bool IsTaxExempt = false;
        [DataMember]
        public bool IsEnabled = true;
        [DataMember]
        public string QBListID = string.Empty;
        [DataMember]
        public bool IsQBExported = false;
        [DataMember]
        public string TaxExemptID = string.Empty;
        [DataMember]
        public string TaxExemptCountry = string.Empty;
        [DataMember]
        public string TaxExemptState = string.Empty;
        [DataMember]
        public IList<CustomerSubscriptionConstraints> CustomerSubscriptions;
    }
}
