using System;
using System.Runtime.Serialization;
using System.Web;

namespace Torvalio.WebServices.Customers
{
    /// <summary>
    /// Subscription of a customer; with DataContract only fields marked DataMember are serialized,
    /// so only CustomerID is sent.
    /// </summary>
    [DataContract(Name = "CustomerSubscriptionConstraints")]
    public class CustomerSubscriptionConstraints
    {
        [DataMember]
        public string CustomerID;
        public string SubscriptionLevelID;
        public DateTime StartDate;
        public DateTime EndDate;
        public bool IsActive;
    }
}
