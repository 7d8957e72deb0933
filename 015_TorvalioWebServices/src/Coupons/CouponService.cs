/*
 * Lists coupons for a caller with a valid session ticket, using the caller's search filter and
 * index range. ListCoupons converts the request's filter constraints into a domain SearchFilter
 * and asks the repository for matching coupons between StartIndex and EndIndex. It then turns each
 * result into a CouponConstraints through ConvertCouponToConstraints. Errors after authentication
 * are logged and reported as a fixed error message; the exception text is not returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Web;
using System.Web.UI;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Discounts;
using Torvalio.WebAppLib;
using Torvalio.WebServices.SearchFilters;
using Torvalio.WebServices.Security;
using Torvalio.WebUI;


namespace Torvalio.WebServices.Coupons
{
    public class CouponService : ICouponService
    {
        #region Private methods

        /// <summary>
        /// Copies all twenty fields of CouponConstraints. Enum fields are assigned directly because
        /// both sides use the same Coupon enum types.
        /// </summary>
        private CouponConstraints ConvertCouponToConstraints(Coupon coupon)
        {
            CouponConstraints couponconstraint = new CouponConstraints();

            couponconstraint.CategoryIDs = coupon.CategoryIDs;
            couponconstraint.CouponID = coupon.CouponID;
            couponconstraint.CurrentQuantity = coupon.CurrentQuantity;
            couponconstraint.CustomerFilter = coupon.CustomerFilter;
            couponconstraint.CustomerUserName = coupon.CustomerUserName;
            couponconstraint.DiscountAmount = coupon.DiscountAmount;
            couponconstraint.DiscountType = coupon.DiscountType;
            couponconstraint.ExpirationDate = coupon.ExpirationDate;
            couponconstraint.ExpirationQuantity = coupon.ExpirationQuantity;
            couponconstraint.ExpirationType = coupon.ExpirationType;
            couponconstraint.FreeShippingType = coupon.FreeShippingType;
            couponconstraint.MerchantNotes = coupon.MerchantNotes;
            couponconstraint.MinimumQuantity = coupon.MinimumQuantity;
            couponconstraint.MinimumSubtotal = coupon.MinimumSubtotal;
            couponconstraint.Percentage = coupon.Percentage;
            couponconstraint.ProductCostType = coupon.ProductCostType;
            couponconstraint.ProductFilter = coupon.ProductFilter;
            couponconstraint.ProductIDs = coupon.ProductIDs;
            couponconstraint.PromotionQuantity = coupon.PromotionQuantity;
            couponconstraint.RepeatDiscount = coupon.RepeatDiscount;
            
            
            return couponconstraint;
        }

        #endregion

        public CouponListResponseMessage ListCoupons(CouponListRequestMessage ListMessage)
        {
            CouponListResponseMessage responseMessage = new CouponListResponseMessage();

            // Authentication is checked outside the try, so a bad ticket returns only the error
            // text, with Coupons null and nothing logged.
            if (WcfSessionPool.GetSession(ListMessage.Ticket) == null)
            {
                responseMessage.ErrorMessage = "Error: Authentication is failed.";
                return responseMessage;
            }
                        
            try
            {
                // The wire filter is translated first. A null SearchFilter or a conversion failure
                // throws inside the try and ends in the coupon error message.
                Torvalio.Base.Domain.SearchFilter searchFilter
                    = SearchFilterUtilities.ConvertConstraintToSearchFilter(ListMessage.SearchFilter);

                // SearchCoupon receives "CouponID", the translated filter, and the raw StartIndex
                // and EndIndex from the request.
                int totalCount = 0;
                // Search with the default filter of Coupons
                IList<Coupon> coupons = DataAccessContext.CouponRepository.SearchCoupon(
                    "CouponID",
                    searchFilter, ListMessage.SearchFilter.StartIndex,
                    ListMessage.SearchFilter.EndIndex, out totalCount);

                // Add Coupons to responseMessage
                responseMessage.Coupons = new List<CouponConstraints>();
                // Coupons is set before this loop, so an exception during conversion leaves the
                // coupons converted so far alongside the error message.
                foreach (Coupon coupon in coupons)
                {
                    responseMessage.Coupons.Add(ConvertCouponToConstraints(coupon));
                }

            }
            catch (Exception ex)
            {
                // Log the error
                WebUtilities.LogError(ex);
                responseMessage.ErrorMessage = "Error: Cannot get coupons from repository";
            }
            
            return responseMessage;
        }

    }
}
