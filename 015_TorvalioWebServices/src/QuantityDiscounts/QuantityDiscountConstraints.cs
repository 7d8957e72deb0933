/*
 * Describes a discount group: its ID, a DiscountGroup.DiscountTypeEnum type, a name, a product
 * option flag and its rules. DiscountRules is null rather than empty when the service converts a
 * group that has no rules.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torvalio.Domain;
using Torvalio.Domain.Discounts;

namespace Torvalio.WebServices.QuantityDiscounts
{
    [DataContract( Name = "QuantityDiscountConstraints" )]
    public class QuantityDiscountConstraints
    {
        [DataMember( IsRequired = true )]
        public string DiscountGroupID;

        [DataMember]
        public DiscountGroup.DiscountTypeEnum DiscountType;

        [DataMember]
        public string GroupName;

        [DataMember]
        public bool ProductOptionDiscount;
        
        [DataMember]
        public IList<QuantityDiscountRuleConstraints> DiscountRules;
    }
}
