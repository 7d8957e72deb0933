/*
 * Serializable contract for an affiliate's postal and phone contact details. Every field starts as
 * an empty string, so a new instance carries no null text until a caller assigns null.
 * ConvertAffiliateToConstraints overwrites every field from the domain address.
 */
using System;
using System.Runtime.Serialization;

namespace Torvalio.WebServices.Affiliates
{
    [DataContract(Name = "ContactAddressConstraints"), Serializable]
    public class ContactAddressConstraints
    {
        [DataMember]
        public string FirstName = string.Empty;
        [DataMember]
        public string LastName = string.Empty;
        [DataMember]
        public string Company = string.Empty;
        [DataMember]
        public string Address1 = string.Empty;
        [DataMember]
        public string Address2 = string.Empty;
        [DataMember]
        public string City = string.Empty;
        [DataMember]
        public string State = string.Empty;
        [DataMember]
        public string Country = string.Empty;
        [DataMember]
        public string Zip = string.Empty;
        [DataMember]
        public string Phone = string.Empty;
        [DataMember]
        public string Fax = string.Empty;
    }
}
