/*
 * Pairs a product with a subscription level and an integer Range. All members are optional, and
 * Range defaults to 0.
 */
using System;
using System.Runtime.Serialization;
using System.Web;

namespace Torvalio.WebServices.Products
{
    [DataContract(Name = "ProductSubscriptionConstraints")]
    public class ProductSubscriptionConstraints
    {
        [DataMember]
        public int Range;
        [DataMember]
        public string ProductID = "0";
        [DataMember]
        public string SubscriptionLevelID = "0";

    }
}
