/*
 * WCF contract exposing one operation that answers a coupon list request with a coupon list
 * response.
 */
using System.ServiceModel;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Coupons
{
    [ServiceContract( Name = "ICouponService" )]
    public interface ICouponService
    {
        [OperationContract]
        CouponListResponseMessage ListCoupons( CouponListRequestMessage ListMessage );
    }
}
