/*
 * Request for the coupon list. Besides the inherited ticket, it must carry a SearchFilter, whose
 * criteria and StartIndex/EndIndex drive the repository search.
 */
using System.Runtime.Serialization;
using System.Web;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.SearchFilters;

namespace Torvalio.WebServices.Coupons
{
    [DataContract(Name = "CouponListRequestMessage")]
    public class CouponListRequestMessage : RequestMessage
    {
        #region Public properties with Copy Methods

        [DataMember(IsRequired = true)]
        public SearchFilterConstraints SearchFilter;
        #endregion
    }
}
