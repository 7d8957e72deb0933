/*
 * Wire contract for one customer shipping address: the shared address fields come from
 * AddressConstraints, and this class adds the residential flag, IDs, alias and billing-match flag.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Customers
{
    [DataContract( Name="ShippingAddressConstraints" )]
    public class ShippingAddressConstraints : AddressConstraints
    {
        [DataMember()]
        public bool IsResidential;
        public string ShippingAddressID;
        public string AliasName;
        public string CustomerID;
        public bool IsSameAsBillingAddress;
    }
}
