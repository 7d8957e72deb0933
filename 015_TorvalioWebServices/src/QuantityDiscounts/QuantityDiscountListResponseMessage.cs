/*
 * Response holding the discount groups that were found. The service leaves QuantityDiscounts null
 * when authentication fails, and may leave it partly filled after an error.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.QuantityDiscounts
{
    [DataContract( Name = "QuantityDiscountListResponseMessage" )]
    public class QuantityDiscountListResponseMessage : ResponseMessage
    {
        [DataMember( IsRequired = true )]
        public IList<QuantityDiscountConstraints> QuantityDiscounts;
    }
}
