/*
 * Describes one discount rule within a group: its ID, the owning DiscountGroupID, a decimal
 * Amount, a double Percentage and the ToItems count, copied field by field from a DiscountRule.
 */
using System.Runtime.Serialization;
using Torvalio.Domain.Discounts;

namespace Torvalio.WebServices.QuantityDiscounts
{
    [DataContract( Name = "QuantityDiscountRuleConstraints" )]
    public class QuantityDiscountRuleConstraints
    {
        [DataMember( IsRequired = true )]
        public string DiscountRuleID;

        [DataMember]
        public string DiscountGroupID;

        [DataMember]
        public decimal Amount;

        [DataMember]
        public double Percentage;

        [DataMember]
        public int ToItems;       
    }
}
