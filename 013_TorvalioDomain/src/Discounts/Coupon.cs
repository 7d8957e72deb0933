/*
 * Models a store coupon, computes its per-line discounts for a cart and checks whether a cart may
 * use it. The coupon holds a discount type, product and customer filters, expiration rules and a
 * minimum order amount. Validate runs its checks in a fixed order and returns the first failing
 * status. The two public GetDiscount methods pass different eligibility callbacks to one private
 * calculation; only one of those callbacks also requires the coupon to be unexpired.
 * GetDiscountPerOrder turns that callback and the line subtotals into one discount entry per cart
 * line. For once-only customer lists, CouponCustomers holds one usage record per user name, built
 * from a comma-separated string and incremented on each use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;
using Torvalio.Domain.Users;
using Torvalio.Shared.Utilities;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Stores;

namespace Torvalio.Domain.Discounts
{
    /// <summary>
    /// Implements ICloneable through a member-wise copy; IsNull is virtual and false here, so a
    /// subtype can report a null coupon.
    /// </summary>
    public class Coupon : ICloneable
    {
        /// <summary>
        /// Selects how IsCustomerDiscountable checks a customer: everyone, names listed in
        /// CustomerUserName, or names in CouponCustomers that have not yet used the coupon.
        /// </summary>
        public enum CustomerFilterEnum
        {
            All,
            ByUserNames,
            ByUserNamesOnceOnly
        }

        /// <summary>
        /// Chooses the formula in GetDiscountAmount; FreeShipping has no case there, so its
        /// per-line amount is zero, and it only changes how IsAnyProductDiscountable matches cart
        /// lines.
        /// </summary>
        public enum DiscountTypeEnum
        {
            Price,
            Percentage,
            BuyXDiscountYPrice,
            BuyXDiscountYPercentage,
            FreeShipping
        }

        /// <summary>
        /// Value of ExpirationStatus; UnknownType is not produced by that property.
        /// </summary>
        public enum ExpirationStatusEnum
        {
            NotExpired,
            ExpiredByDate,
            ExpiredByQuantity,
            UnknownType
        }

        /// <summary>
        /// With Both, a date expiry is reported before a quantity expiry.
        /// </summary>
        public enum ExpirationTypeEnum
        {
            Date,
            Quantity,
            Both
        }

        /// <summary>
        /// Used by IsAnyProductDiscountable for FreeShipping coupons: MatchingItemsOnly requires
        /// every cart line to pass the product filter, ShipmentWithMatchingItem requires at least
        /// one.
        /// </summary>
        public enum FreeShippingTypeEnum
        {
            MatchingItemsOnly,
            ShipmentWithMatchingItem
        }

        /// <summary>
        /// Decides which lines OrderAmountQualified sums against MinimumSubtotal: every line, or
        /// only lines that pass the product and customer checks.
        /// </summary>
        public enum ProductCostTypeEnum
        {
            AnyProduct,
            CouponEligibleProducts
        }

        /// <summary>
        /// ByProductIDs matches against the comma-separated ProductIDs; ByCategoryIDs matches
        /// CategoryIDs against the product's categories and all of their ancestors.
        /// </summary>
        public enum ProductFilterEnum
        {
            All,
            ByProductIDs,
            ByCategoryIDs
        }

        /// <summary>
        /// InvalidCode is not returned by Validate.
        /// </summary>
        public enum ValidationStatus
        {
            OK,
            InvalidCode,
            Expired,
            BelowMinimumOrderAmount,
            InvalidCustomer,
            InvalidProduct,
            BelowMinimumQuantity
        }

        /// <summary>
        /// An empty ID makes GetDiscount return zero for every line.
        /// </summary>
        string _couponID = string.Empty;
        DiscountTypeEnum _discountType = DiscountTypeEnum.Price;
        decimal _discountAmount = 0;
        double _percentage = 0;
        bool _repeatDiscount = false;
        /// <summary>
        /// Together with _promotionQuantity it sets the group size for the buy-X discount types: a
        /// line needs at least MinimumQuantity + PromotionQuantity items to pass QualifyQuantity.
        /// </summary>
        int _minimumQuantity = 0;
        int _promotionQuantity = 0;
        /// <summary>
        /// With the defaults (Quantity type, 0 used of 0 allowed) ExpirationStatus reports
        /// ExpiredByQuantity until ExpirationQuantity is raised above CurrentQuantity.
        /// </summary>
        ExpirationTypeEnum _expirationType = ExpirationTypeEnum.Quantity;
        DateTime _expirationDate = DateTime.Today;
        int _expirationQuantity = 0;
        /// <summary>
        /// Compared against _expirationQuantity; nothing in this class increments it.
        /// </summary>
        int _currentQuantity = 0;
        string _merchantNotes = string.Empty;
        ProductFilterEnum _productFilter = ProductFilterEnum.All;
        /// <summary>
        /// _productIDs, _categoryIDs and _customerUserName are comma-separated lists, matched
        /// case-insensitively after trimming each entry.
        /// </summary>
        string _productIDs = string.Empty;
        string _categoryIDs = string.Empty;
        CustomerFilterEnum _customerFilter = CustomerFilterEnum.All;
        string _customerUserName = string.Empty;
        decimal _minimumSubtotal = 0;
        ProductCostTypeEnum _productCostType = ProductCostTypeEnum.AnyProduct;
        FreeShippingTypeEnum _freeShippingType = FreeShippingTypeEnum.MatchingItemsOnly;
        /// <summary>
        /// Per-customer usage records for ByUserNamesOnceOnly; a customer stays eligible while
        /// their record's CurrentQuantity is below 1.
        /// </summary>
        IList<CouponCustomer> _couponCustomers = new List<CouponCustomer>();

        /// <summary>
        /// Any status other than NotExpired counts as expired.
        /// </summary>
        private bool IsCouponExpired()
        {
            if (ExpirationStatus != ExpirationStatusEnum.NotExpired)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Eligibility check passed through the discount calculation, so the same code runs with or
        /// without the expiration test.
        /// </summary>
        private delegate bool VerifyCouponCallback( Product product, Customer customer );

        /// <summary>
        /// A line is eligible only when its product's DiscountGroupID converts to 0, the product
        /// passes the product filter and the customer passes the customer filter; expiration is
        /// ignored.
        /// </summary>
        private bool VerifyCouponNoExpiration( Product product, Customer customer )
        {
            if (ConvertUtilities.ToInt32( product.DiscountGroupID ) == 0 && IsProductDiscountable( product ) && IsCustomerDiscountable( customer ))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds the expiration check after the product and customer checks.
        /// </summary>
        private bool VerifyCoupon( Product product, Customer customer )
        {
            if (VerifyCouponNoExpiration( product, customer ) && !IsCouponExpired())
                return true;
            else
                return false;
        }

        /// <summary>
        /// For a repeating discount, returns how many whole groups of MinimumQuantity +
        /// PromotionQuantity fit in the line; Minimum 2, Promotion 1 and quantity 7 give 7 / 3 = 2.
        /// Without repeat the result is 1.
        /// </summary>
        private int GetRepeatDiscountTimes( int itemQuantity )
        {
            if (RepeatDiscount)
            {
                return (itemQuantity / (PromotionQuantity + MinimumQuantity));
            }
            else
                return 1;
        }

        /// <summary>
        /// Computes one line's discount from that line's subtotal, passed in as itemPrice, and the
        /// eligible subtotal.
        /// </summary>
        private decimal GetDiscountAmount( decimal itemPrice, decimal subtotal, ICartItem item )
        {
            decimal result = 0;
            // Percentage is held as a double in whole percent, so 15 becomes 0.15.
            decimal percent = Convert.ToDecimal( Percentage ) / 100;

            switch (DiscountType)
            {
                case DiscountTypeEnum.Price:
                    result = (DiscountAmount * itemPrice) / subtotal;
                    break;

                case DiscountTypeEnum.Percentage:
                    result = itemPrice * percent;
                    break;

                // A fixed amount per completed group, not scaled by the line's price.
                case DiscountTypeEnum.BuyXDiscountYPrice:
                    result = GetRepeatDiscountTimes( item.Quantity ) * DiscountAmount;
                    break;

                // Unit price times percent times the discounted items per group, times the group
                // count: a line of 60 for 6 items (unit 10), 50 percent, PromotionQuantity 1 and 2
                // groups give 2 * 10 * 0.5 * 1 = 10.
                case DiscountTypeEnum.BuyXDiscountYPercentage:
                    result = GetRepeatDiscountTimes( item.Quantity ) * (itemPrice / item.Quantity) * 
                        percent * PromotionQuantity;
                    break;
            }

            // A line's discount is capped at that line's own subtotal, so the line is not
            // discounted below zero.
            if (result > itemPrice)
                result = itemPrice;

            return result;
        }

        /// <summary>
        /// Sums promotion lines plus eligible non-recurring lines, at the customer's wholesale
        /// status.
        /// </summary>
        private decimal GetSubTotal( ICartItem[] cart, Customer customer, VerifyCouponCallback verifyCouponCallback )
        {
            decimal result = 0;

            foreach (ICartItem item in cart)
            {
                if (item.IsPromotion)
                {
                    result += item.GetSubtotal( customer.GetWholesaleStatus() );
                }
                else if (verifyCouponCallback( item.Product, customer ) && !item.IsRecurring)
                {
                    result += item.GetSubtotal( customer.GetWholesaleStatus() );
                }
            }

            return result;
        }

        /// <summary>
        /// Sums the eligible, non-promotion, non-recurring lines; this sum is the denominator that
        /// splits a fixed Price discount across lines.
        /// </summary>
        private decimal GetSubTotalWithoutPromotion( ICartItem[] cart, Customer customer, VerifyCouponCallback verifyCouponCallback )
        {
            decimal result = 0;

            foreach (ICartItem item in cart)
            {
                if (!item.IsPromotion && verifyCouponCallback( item.Product, customer ) && !item.IsRecurring)
                {
                    result += item.GetSubtotal( customer.GetWholesaleStatus() );
                }
            }

            return result;
        }

        /// <summary>
        /// Price and Percentage apply at any quantity; every other type, FreeShipping included,
        /// needs strictly more than MinimumQuantity items on the line, so Minimum 2 needs at least
        /// 3.
        /// </summary>
        private bool IsDiscount( int itemQty )
        {
            bool result;

            if (DiscountType == DiscountTypeEnum.Percentage || DiscountType == DiscountTypeEnum.Price)
                return true;

            result = false;
            if (itemQty > MinimumQuantity)
                result = true;

            return result;
        }

        /// <summary>
        /// Builds one discount entry per cart line, in cart order, so discountLines lines up index
        /// by index with the cart array. Promotion, recurring and ineligible lines get 0. The
        /// return value is the sum of the entries.
        /// </summary>
        private decimal GetDiscountPerOrder( ICartItem[] cart, Customer customer,
            VerifyCouponCallback verifyCouponCallback, out IList<decimal> discountLines )
        {
            decimal result = 0;
            decimal subTotal = 0;
            decimal subTotalWithoutPromotion = 0;
            decimal tempLine;

            discountLines = new List<decimal>();

            subTotal = GetSubTotal( cart, customer, verifyCouponCallback );
            subTotalWithoutPromotion = GetSubTotalWithoutPromotion( cart, customer, verifyCouponCallback );

            foreach (ICartItem item in cart)
            {
                tempLine = 0;

                if (item.IsPromotion)
                {
                    tempLine = 0;
                    result += tempLine;
                }
                else if (verifyCouponCallback( item.Product, customer ) && !item.IsRecurring &&
                    IsDiscount( item.Quantity ))
                {
                    tempLine = GetDiscountAmount( item.GetSubtotal( customer.GetWholesaleStatus() ), subTotalWithoutPromotion, item );

                    result += tempLine;
                }

                // Added for every line, skipped ones included, to keep that index alignment.
                discountLines.Add( tempLine );
            }

            return result;
        }

        /// <summary>
        /// True when the user name has a record in CouponCustomers with CurrentQuantity below 1; a
        /// name with no record is not eligible. The match is exact and case-sensitive, unlike
        /// CheckExistInList.
        /// </summary>
        private bool CheckDiscountableInOnceList( string userName )
        {
            foreach (CouponCustomer customer in _couponCustomers)
            {
                if (userName == customer.CustomerUserName && customer.CurrentQuantity < 1)
                    return true;
            }
                
            return false;
        }

        /// <summary>
        /// Splits a comma-separated list and matches one value case-insensitively, ignoring
        /// surrounding spaces; "a, B" contains "b".
        /// </summary>
        private bool CheckExistInList( string stringList, string stringSearch )
        {
            string[] stringList1 = stringList.Split( ',' );

            foreach (string temp in stringList1)
                if (temp.ToLower().Trim() == stringSearch.ToLower().Trim())
                    return true;

            return false;
        }

        /// <summary>
        /// True if any entry of the list equals any of the search values under the same trimming
        /// and case rules.
        /// </summary>
        private bool CheckExistInList( string stringList, string[] stringSearch )
        {
            string[] stringList1 = stringList.Split( ',' );

            foreach (string temp in stringList1)
                foreach (string temp2 in stringSearch)
                    if (temp.ToLower().Trim() == temp2.ToLower().Trim())
                        return true;

            return false;
        }

        /// <summary>
        /// Only the buy-X types have a quantity rule. At least one line whose product passes the
        /// product filter must hold MinimumQuantity + PromotionQuantity items, for example 3 items
        /// for Minimum 2 and Promotion 1. The customer and discount-group checks are not applied
        /// here.
        /// </summary>
        private bool QualifyQuantity( CartItemGroup cartItems )
        {
            if (DiscountType != DiscountTypeEnum.BuyXDiscountYPrice &&
                DiscountType != DiscountTypeEnum.BuyXDiscountYPercentage)
                return true;
            else 
            {
                foreach (ICartItem temp in cartItems.GetCartItemArray())
                {
                    if (IsProductDiscountable( temp.Product ) && temp.Quantity >= (MinimumQuantity + PromotionQuantity))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Recursively appends each ancestor of the category, stopping when the parent ID is "0".
        /// </summary>
        private void AddParentsOfCategoryToList( string categoryID, ArrayList categoryIDs )
        {
            Category category = DataAccessContext.CategoryRepository.GetOne( Culture.Null, categoryID );

            if (category.ParentCategoryID != "0")
            {
                categoryIDs.Add( category.ParentCategoryID );
                // Recurses on the ID just added, which is the parent, to walk one more level up.
                AddParentsOfCategoryToList( categoryIDs[categoryIDs.Count - 1].ToString(), categoryIDs );
            }
        }

        private string[] ConvertToArray( IList<string> list )
        {
            string[] result = new string[list.Count];
            list.CopyTo( result, 0 );

            return result;
        }

        /// <summary>
        /// Returns the product's own category IDs followed by all of their ancestors; duplicates
        /// are kept, and the list match tolerates them.
        /// </summary>
        private string[] AddParentCategoriesToList( IList<string> originalCategoryIDs )
        {
            ArrayList parentCategoryIDs = new ArrayList();

            for (int i = 0; i < originalCategoryIDs.Count; i++)
            {
                AddParentsOfCategoryToList( originalCategoryIDs[i], parentCategoryIDs );
            }

            ArrayList allCategoryIDs = new ArrayList( ConvertToArray( originalCategoryIDs ) );
            allCategoryIDs.AddRange( parentCategoryIDs );

            string[] result = new string[allCategoryIDs.Count];
            allCategoryIDs.CopyTo( result );

            return result;
        }

        /// <summary>
        /// Expired only once today is later than ExpirationDate, so a date stored without a time
        /// stays valid through that day.
        /// </summary>
        private ExpirationStatusEnum GetExpirationStatusByDate()
        {
            if (DateTime.Today > ExpirationDate)
                return ExpirationStatusEnum.ExpiredByDate;

            return ExpirationStatusEnum.NotExpired;
        }

        /// <summary>
        /// Expired once usage reaches the allowed count; with ExpirationQuantity 5, a
        /// CurrentQuantity of 5 expires it.
        /// </summary>
        private ExpirationStatusEnum GetExpirationStatusByQuantity()
        {
            if (CurrentQuantity >= ExpirationQuantity)
                return ExpirationStatusEnum.ExpiredByQuantity;

            return ExpirationStatusEnum.NotExpired;
        }

        /// <summary>
        /// Returns NullCoupon.Instance; callers can test IsNull on it instead of comparing to null.
        /// </summary>
        public static Coupon Null
        {
            get { return NullCoupon.Instance; }
        }
        public virtual bool IsNull
        {
            get { return false; }
        }

        public string CouponID
        {
            get { return _couponID; }
            set { _couponID = value; }
        }
        public DiscountTypeEnum DiscountType
        {
            get { return _discountType; }
            set { _discountType = value; }
        }
        public decimal DiscountAmount
        {
            get { return _discountAmount; }
            set { _discountAmount = value; }
        }


        public bool RepeatDiscount
        {
            get { return _repeatDiscount; }
            set { _repeatDiscount = value; }
        }
        public int MinimumQuantity
        {
            get { return _minimumQuantity; }
            set { _minimumQuantity = value; }
        }
        public int PromotionQuantity
        {
            get { return _promotionQuantity; }
            set { _promotionQuantity = value; }
        }
        public double Percentage
        {
            get { return _percentage; }
            set { _percentage = value; }
        }
        public ExpirationTypeEnum ExpirationType
        {
            get { return _expirationType; }
            set { _expirationType = value; }
        }
        public DateTime ExpirationDate
        {
            get { return _expirationDate; }
            set { _expirationDate = value; }
        }
        public int ExpirationQuantity
        {
            get { return _expirationQuantity; }
            set { _expirationQuantity = value; }
        }
        public int CurrentQuantity
        {
            get { return _currentQuantity; }
            set { _currentQuantity = value; }
        }
        public string MerchantNotes
        {
            get { return _merchantNotes; }
            set { _merchantNotes = value; }
        }
        public ProductFilterEnum ProductFilter
        {
            get { return _productFilter; }
            set { _productFilter = value; }
        }
        public string ProductIDs
        {
            get { return _productIDs; }
            set { _productIDs = value; }
        }
        public string CategoryIDs
        {
            get { return _categoryIDs; }
            set { _categoryIDs = value; }
        }
        public CustomerFilterEnum CustomerFilter
        {
            get { return _customerFilter; }
            set { _customerFilter = value; }
        }
        public string CustomerUserName
        {
            get { return _customerUserName; }
            set { _customerUserName = value; }
        }
        public decimal MinimumSubtotal
        {
            get { return _minimumSubtotal; }
            set { _minimumSubtotal = value; }
        }
        public ProductCostTypeEnum ProductCostType
        {
            get { return _productCostType; }
            set { _productCostType = value; }
        }
        public FreeShippingTypeEnum FreeShippingType
        {
            get { return _freeShippingType; }
            set { _freeShippingType = value; }
        }

        /// <summary>
        /// The setter replaces the list that the once-only checks and updates read.
        /// </summary>
        public IList<CouponCustomer> CouponCustomers
        {
            get
            {
                return _couponCustomers;
            }
            set
            {
                _couponCustomers = value;
            }
        }

        /// <summary>
        /// Picks the check from ExpirationType. For Both, the date check runs first and its result
        /// wins, otherwise the quantity check decides. A value outside the enum reads as
        /// NotExpired.
        /// </summary>
        public ExpirationStatusEnum ExpirationStatus
        {
            get
            {
                switch (ExpirationType)
                {
                    case ExpirationTypeEnum.Date:
                        return GetExpirationStatusByDate();

                    case ExpirationTypeEnum.Quantity:
                        return GetExpirationStatusByQuantity();

                    case ExpirationTypeEnum.Both:
                        ExpirationStatusEnum expirationDate = GetExpirationStatusByDate();
                        if (expirationDate != ExpirationStatusEnum.NotExpired)
                            return expirationDate;

                        return GetExpirationStatusByQuantity();
                }

                return ExpirationStatusEnum.NotExpired;
            }
        }

        /// <summary>
        /// Reports whether any line in the group is a promotion line.
        /// </summary>
        private bool IsContainPromotion( CartItemGroup cart )
        {
            foreach (ICartItem item in cart.CartItems)
            {
                if (item.IsPromotion)
                {
                    return true;
                }

            }

            return false;
        }

        /// <summary>
        /// For FreeShipping, MatchingItemsOnly needs every line to pass the product filter while
        /// ShipmentWithMatchingItem needs one; every other type needs one. An empty cart passes
        /// MatchingItemsOnly but fails the other cases.
        /// </summary>
        private bool IsAnyProductDiscountable( CartItemGroup cart )
        {
            if (DiscountType == DiscountTypeEnum.FreeShipping)
            {
                if (FreeShippingType == FreeShippingTypeEnum.MatchingItemsOnly)
                {
                    foreach (ICartItem item in cart.CartItems)
                    {
                        if (!IsProductDiscountable( item.Product ))
                        {
                            return false;
                        }

                    }
                    return true;
                }
                else
                {
                    foreach (ICartItem item in cart.CartItems)
                    {
                        if (IsProductDiscountable( item.Product ))
                        {
                            return true;
                        }
                    }
                    return false;
                }

            }

            foreach (ICartItem item in cart.CartItems)
            {
                if (IsProductDiscountable( item.Product ))
                {
                    return true;
                }

            }

            return false;
        }

        /// <summary>
        /// Compares the cart subtotal, at the customer's wholesale status, with MinimumSubtotal; an
        /// equal amount qualifies.
        /// </summary>
        private bool OrderAmountQualified( CartItemGroup cartItems, Customer customer )
        {
            decimal subTotal = 0;

            foreach (ICartItem item in cartItems.GetCartItemArray())
            {
                // With CouponEligibleProducts, only lines whose product passes the coupon's
                // product and customer checks count towards the minimum. Recurring and promotion
                // lines are not excluded here.
                if (ProductCostType == ProductCostTypeEnum.CouponEligibleProducts)
                {
                    if (VerifyCouponNoExpiration( item.Product, customer ))
                    {
                        subTotal += item.GetSubtotal( customer.GetWholesaleStatus() );
                    }
                }
                else
                {
                    subTotal += item.GetSubtotal( customer.GetWholesaleStatus() );
                }
            }

            if (subTotal >= MinimumSubtotal)
                return true;
            else
                return false;
        }

        /// <summary>
        /// When the coupon has no ID or the order is below the minimum subtotal, returns zero with
        /// an all-zero line list as long as the cart, so callers still get one entry per line.
        /// Expiration is left to the callback.
        /// </summary>
        private decimal GetDiscount( CartItemGroup cartItems, Customer customer, VerifyCouponCallback verifyCouponCallback,
            out IList<decimal> discountLines )
        {
            if (string.IsNullOrEmpty( _couponID ) || !OrderAmountQualified( cartItems, customer ))
            {
                discountLines = new List<decimal>();

                for (int i = 0; i < cartItems.CartItems.Count; i++)
                {
                    discountLines.Add( 0 );
                }
                return 0;
            }
            else
                return GetDiscountPerOrder( cartItems.GetCartItemArray(), customer, verifyCouponCallback, out discountLines );
        }

        /// <summary>
        /// True when the product belongs to a discount group, that is, when DiscountGroupID is
        /// anything but "0".
        /// </summary>
        private bool IsDiscountableProduct( Product product )
        {
            return product.DiscountGroupID != "0";
        }

        /// <summary>
        /// Only for ByProductIDs: loads each product listed in ProductIDs and keeps those that
        /// exist and have DiscountGroupID "0". Other filters give an empty list.
        /// </summary>
        public IList<Product> GetApplicableProducts( Culture culture )
        {
            IList<Product> result = new List<Product>();

            if (ProductFilter == ProductFilterEnum.ByProductIDs)
            {
                string[] arrayID = ProductIDs.Split( ',' );

                for (int i = 0; i < arrayID.Length; i++)
                {
                    Product temp = 
                        DataAccessContext.ProductRepository.GetOne( culture, arrayID[i],
                        Store.Null.StoreID );

                    if (!temp.IsNull && !IsDiscountableProduct( temp ))
                    {
                        result.Add( temp );                        
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Only for ByCategoryIDs: loads each listed category and skips IDs that resolve to a null
        /// category. Other filters give an empty list.
        /// </summary>
        public IList<Category> GetApplicableCategories( Culture culture )
        {
            IList<Category> result = new List<Category>();

            if (ProductFilter == ProductFilterEnum.ByCategoryIDs)
            {
                string[] arrayID = CategoryIDs.Split( ',' );

                for (int i = 0; i < arrayID.Length; i++)
                {
                    Category temp = DataAccessContext.CategoryRepository.GetOne( culture, arrayID[i] );

                    if (!temp.IsNull)
                        result.Add( temp );
                }
            }

            return result;
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure wins, so a coupon that is expired and
        /// also below the minimum reports Expired. The discount-group and recurring-line rules are
        /// not part of this check.
        /// </summary>
        public virtual ValidationStatus Validate( CartItemGroup cartItemGroup, Customer customer )
        {
            if (ExpirationStatus != ExpirationStatusEnum.NotExpired)
                return ValidationStatus.Expired;

            if (!IsCustomerDiscountable( customer ))
                return ValidationStatus.InvalidCustomer;

            if (!IsAnyProductDiscountable( cartItemGroup ))
                return ValidationStatus.InvalidProduct;

            if (!OrderAmountQualified( cartItemGroup, customer ))
                return ValidationStatus.BelowMinimumOrderAmount;

            if (!(QualifyQuantity( cartItemGroup )))
                return ValidationStatus.BelowMinimumQuantity;

            return ValidationStatus.OK;
        }

        /// <summary>
        /// A product ID of "0" never matches the ID or category filters, and any unrecognized
        /// filter value gives false.
        /// </summary>
        public bool IsProductDiscountable( Product product )
        {
            string[] allCategoryIDs;

            // Discounted if ALL
            if (ProductFilter == ProductFilterEnum.All)
            {
                return true;
            }

            if (ProductFilter == ProductFilterEnum.ByProductIDs)
            {
                if (product.ProductID == "0")
                {
                    return false;
                }
                else
                    return CheckExistInList( ProductIDs, product.ProductID );
            }

            // Discounted if any of these categories is one of the product's
            // categories or one of their parents
            if (ProductFilter == ProductFilterEnum.ByCategoryIDs)
            {
                if (product.ProductID == "0")
                {
                    return false;
                }
                else
                {
                    // Each call looks up every category and its ancestors through
                    // CategoryRepository.
                    allCategoryIDs = AddParentCategoriesToList( product.CategoryIDs );

                    return CheckExistInList( CategoryIDs, allCategoryIDs );
                }
            }

            return false;
        }

        /// <summary>
        /// Under ByUserNames, CustomerUserName is a comma-separated list matched
        /// case-insensitively; an unrecognized filter value returns false.
        /// </summary>
        public bool IsCustomerDiscountable( Customer customer )
        {
            // Discounted if ALL
            if (CustomerFilter == CustomerFilterEnum.All)
                return true;

            if (CustomerFilter == CustomerFilterEnum.ByUserNames)
                return CheckExistInList( CustomerUserName, customer.UserName );

            if (CustomerFilter == CustomerFilterEnum.ByUserNamesOnceOnly)
                return CheckDiscountableInOnceList( customer.UserName );

            return false;
        }

        /// <summary>
        /// Applies expiration together with the product, discount-group and customer checks for
        /// each line.
        /// </summary>
        public virtual decimal GetDiscount( CartItemGroup cartItems, Customer customer, 
            out IList<decimal> discountLines )
        {
            return GetDiscount( cartItems, customer, new VerifyCouponCallback( VerifyCoupon ),
                out discountLines );
        }
        /// <summary>
        /// Same calculation, but lines stay eligible after the coupon has expired by date or by
        /// quantity.
        /// </summary>
        public virtual decimal GetDiscountNoExpiration( CartItemGroup cartItems, Customer customer,
            out IList<decimal> discountLines )
        {
            return GetDiscount( cartItems, customer, new VerifyCouponCallback( VerifyCouponNoExpiration ),
                out discountLines );
        }


        /// <summary>
        /// MemberwiseClone is a shallow copy, so the clone shares this coupon's CouponCustomers
        /// list and its records.
        /// </summary>
        public object Clone()
        {
            Coupon result = (Coupon)MemberwiseClone();

            return result;
        }

        /// <summary>
        /// Rebuilds CouponCustomers from a comma-separated name list. Names that already have a
        /// record keep it, usage count included, and new names get a record at zero. Names left out
        /// of the string are dropped, and names are used as split, without trimming.
        /// </summary>
        public void GenerateCouponCustomerByUserNamesOnceOnly( string userNames )
        {
            string[] customerUserNamesArray = userNames.Split(',');
            IList<CouponCustomer> couponCustomerList = new List<CouponCustomer>();

            foreach (string s in customerUserNamesArray)
            {
                bool containsInList = false;
                foreach (CouponCustomer coupon in _couponCustomers)
                {
                    if (coupon.CustomerUserName == s)
                    {
                        couponCustomerList.Add( coupon );
                        containsInList = true;
                        break;
                    }
                }

                if (!containsInList)
                {
                    CouponCustomer cc = new CouponCustomer();
                    cc.CouponID = CouponID;
                    cc.CustomerUserName = s;
                    cc.CurrentQuantity = 0;

                    couponCustomerList.Add( cc );

                }
            }

            // Assigned as a new list built from the working list.
            _couponCustomers = new List<CouponCustomer>( couponCustomerList );
        }

        /// <summary>
        /// Counts one use on every record with exactly this user name, after which
        /// CheckDiscountableInOnceList rejects that user. Under other customer filters the records
        /// are left unchanged.
        /// </summary>
        public void UpdateOnceUsageQuantityCustomer( string userName )
        {
            if (CustomerFilter != CustomerFilterEnum.ByUserNamesOnceOnly)
                return;

            foreach (CouponCustomer cust in _couponCustomers)
            {
                if (userName == cust.CustomerUserName)
                    cust.CurrentQuantity += 1;
            }
        }

        /// <summary>
        /// Joins the record names back into the comma-separated form that
        /// GenerateCouponCustomerByUserNamesOnceOnly accepts. The trailing comma is removed, and an
        /// empty list gives an empty string.
        /// </summary>
        public string GetUserNamesOnlyOnce()
        {
            string result = string.Empty;

            foreach (CouponCustomer cust in _couponCustomers)
            {
                result += cust.CustomerUserName + ",";
            }

            if( result != string.Empty)
                result = result.Remove( result.Length - 1 );

            return result;
        }
    }
}
