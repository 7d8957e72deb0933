using System;
using System.Runtime.Serialization;
using System.Web;

namespace Torvalio.WebServices.Customers
{
    /// <summary>
    /// Subscription of a customer; with DataContract only fields marked DataMember are serialized,
    /// so every field is marked DataMember.
    /// </summary>
    [DataContract(Name = "CustomerSubscriptionConstraints")]
    public class CustomerSubscriptionConstraints
    {
        [DataMember]
        public string CustomerID;
        [DataMember]
        public string SubscriptionLevelID;
        [DataMember]
        public DateTime StartDate;
        [DataMember]
        public DateTime EndDate;
        [DataMember]
        public bool IsActive;
    }
}
