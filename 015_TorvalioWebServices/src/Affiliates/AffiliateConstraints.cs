/*
 * Serializable data contract that carries one affiliate's account details and contact address
 * across the service boundary. AffiliateService fills every field from a domain Affiliate.
 */
using System;
using System.Runtime.Serialization;

namespace Torvalio.WebServices.Affiliates
{
    [DataContract(Name = "AffiliateConstraints"), Serializable]
    public class AffiliateConstraints
    {
        /// <summary>
        /// This is the only required member, so a message without the code fails deserialization.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string AffiliateCode;

        [DataMember]
        public DateTime RegisterDate;
        [DataMember]
        public string UserName;
        [DataMember]
        public string Email;
        [DataMember]
        public string Website;
        [DataMember]
        public decimal CommissionRate;
        [DataMember]
        public bool IsEnabled;
        [DataMember]
        public ContactAddressConstraints ContactAddress;
    }
}
