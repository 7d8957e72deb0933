/*
 * Coupon list response. Coupons is null after a failed session check and may be partial when
 * ErrorMessage reports a later failure.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Coupons
{
    [DataContract(Name = "CouponListResponseMessage")]
    public class CouponListResponseMessage : ResponseMessage
    {
        #region Public properties with Copy Methods

        [DataMember(IsRequired = true)]
        public IList<CouponConstraints> Coupons;
        #endregion
    }
}
