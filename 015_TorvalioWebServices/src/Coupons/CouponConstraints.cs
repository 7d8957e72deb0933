/*
 * Serializable copy of a discount coupon as returned by the coupon list operation. The enum
 * members reuse the domain Coupon's nested enums directly, so no translation step is needed,
 * unlike the configuration type. Only CouponID is required in an incoming message, and
 * CouponService fills every field from the domain coupon.
 */
using System;
using System.Runtime.Serialization;
using System.Web;
using Torvalio.Domain.Discounts;

namespace Torvalio.WebServices.Coupons
{
    [DataContract(Name = "CouponConstraints")]
    public class CouponConstraints
    {
        # region Public Copy Properties

        [DataMember(IsRequired = true)]
        public string CouponID;
        [DataMember]
        public Coupon.DiscountTypeEnum DiscountType;
        [DataMember]
        public decimal DiscountAmount;
        [DataMember]
        public double Percentage;
        [DataMember]
        public Coupon.ExpirationTypeEnum ExpirationType;
        /// <summary>
        /// ExpirationDate is a value type, so an absent member deserializes as DateTime.MinValue
        /// rather than null.
        /// </summary>
        [DataMember]
        public DateTime ExpirationDate;
        [DataMember]
        public int ExpirationQuantity;
        [DataMember]
        public int CurrentQuantity;
        [DataMember]
        public string MerchantNotes;
        [DataMember]
        public Coupon.ProductFilterEnum ProductFilter;
        [DataMember]
        public string ProductIDs;
        [DataMember]
        public string CategoryIDs;

        [DataMember]
        public Coupon.CustomerFilterEnum CustomerFilter;
        [DataMember]
        public string CustomerUserName;

        [DataMember]
        public decimal MinimumSubtotal;
        
        [DataMember]
        public Coupon.ProductCostTypeEnum ProductCostType;
        [DataMember]
        public bool RepeatDiscount;

        [DataMember]
        public int MinimumQuantity;

        [DataMember]
        public int PromotionQuantity;
        
        [DataMember]
        public Coupon.FreeShippingTypeEnum FreeShippingType;
        

        # endregion
    }
}
