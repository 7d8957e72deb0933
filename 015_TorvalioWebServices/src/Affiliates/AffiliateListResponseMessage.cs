/*
 * Response for ListAffiliates. Affiliates stays null when authentication fails, and ErrorMessage
 * is empty only on success.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Affiliates
{
    [DataContract(Name = "AffiliateListResponseMessage"), Serializable]
    public class AffiliateListResponseMessage : ResponseMessage
    {
        [DataMember( IsRequired = true )]
        public IList<AffiliateConstraints> Affiliates;
    }
}
