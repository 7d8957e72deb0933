// Stand-in for the eBay SDK (eBay.Service.*), which talks to eBay's servers and can't be had here.
// The SDK's data types, with the members the shop reads and writes; the stand-in's calls keep and
// return them as given.
using System;

namespace eBay.Service.Core.Soap
{
    public class AmountType
    {
        public CurrencyCodeType currencyID { get; set; }
        public double Value { get; set; }
    }

    public class MeasureType
    {
        public bool measurementSystemSpecified { get; set; }
        public decimal Value { get; set; }
    }

    public class CategoryType
    {
        public string CategoryID { get; set; }
        public int CategoryLevel { get; set; }
        public string CategoryName { get; set; }
        /// <summary>
        /// The parent's ID; eBay gives a top-level category its own ID here.
        /// </summary>
        public StringCollection CategoryParentID { get; set; } = new StringCollection();
        public bool Expired { get; set; }
        public bool LeafCategory { get; set; }
        public bool LSD { get; set; }
        public bool Virtual { get; set; }
    }

    public class ShippingServiceOptionsType
    {
        public int ShippingServicePriority { get; set; }
        public string ShippingService { get; set; }
        public AmountType ShippingServiceCost { get; set; }
        public AmountType ShippingServiceAdditionalCost { get; set; }
        public bool FreeShipping { get; set; }
    }

    public class InternationalShippingServiceOptionsType
    {
        public int ShippingServicePriority { get; set; }
        public string ShippingService { get; set; }
        public AmountType ShippingServiceCost { get; set; }
        public AmountType ShippingServiceAdditionalCost { get; set; }
        public StringCollection ShipToLocation { get; set; }
    }

    public class CalculatedShippingRateType
    {
        public ShippingPackageCodeType ShippingPackage { get; set; }
        public AmountType PackagingHandlingCosts { get; set; }
        public AmountType InternationalPackagingHandlingCosts { get; set; }
        public MeasurementSystemCodeType MeasurementUnit { get; set; }
        public MeasureType WeightMajor { get; set; }
        public MeasureType WeightMinor { get; set; }
    }

    public class SalesTaxType
    {
        public float SalesTaxPercent { get; set; }
        public string SalesTaxState { get; set; }
        public bool ShippingIncludedInTax { get; set; }
    }

    public class ShippingDetailsType
    {
        public bool GetItFast { get; set; }
        public string PaymentInstructions { get; set; }
        public ShippingTypeCodeType ShippingType { get; set; }
        public ShippingServiceOptionsTypeCollection ShippingServiceOptions { get; set; }
        public InternationalShippingServiceOptionsTypeCollection InternationalShippingServiceOption { get; set; }
        public CalculatedShippingRateType CalculatedShippingRate { get; set; }
        public SalesTaxType SalesTax { get; set; }
    }

    public class PictureDetailsType
    {
        public string GalleryURL { get; set; }
        public GalleryTypeCodeType GalleryType { get; set; }
        public string GalleryDuration { get; set; }
        public StringCollection ExternalPictureURL { get; set; }
        public PhotoDisplayCodeType PhotoDisplay { get; set; }
    }

    public class ReturnPolicyType
    {
        public string ReturnsAcceptedOption { get; set; }
        public string RefundOption { get; set; }
        public string ReturnsWithinOption { get; set; }
        public string ShippingCostPaidByOption { get; set; }
        public string Description { get; set; }
    }

    public class ListingDetailsType
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string ViewItemURL { get; set; }
        public bool BuyItNowAvailable { get; set; }

        internal ListingDetailsType Copy()
        {
            return (ListingDetailsType) MemberwiseClone();
        }
    }

    public class SellingStatusType
    {
        public int BidCount { get; set; }
        public AmountType CurrentPrice { get; set; }
        public ListingStatusCodeType ListingStatus { get; set; }

        internal SellingStatusType Copy()
        {
            return (SellingStatusType) MemberwiseClone();
        }
    }

    public class ItemType
    {
        public string ItemID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public CurrencyCodeType Currency { get; set; }
        public ListingTypeCodeType ListingType { get; set; }
        public AmountType StartPrice { get; set; }
        public AmountType BuyItNowPrice { get; set; }
        public AmountType ReservePrice { get; set; }
        public int Quantity { get; set; }
        public int LotSize { get; set; }
        /// <summary>
        /// A duration code such as "Days_7".
        /// </summary>
        public string ListingDuration { get; set; }
        public bool ScheduleTimeSpecified { get; set; }
        public DateTime ScheduleTime { get; set; }
        public bool PrivateListing { get; set; }
        public string Location { get; set; }
        public CountryCodeType Country { get; set; }
        public string PostalCode { get; set; }
        public CategoryType PrimaryCategory { get; set; }
        public CategoryType SecondaryCategory { get; set; }
        public BuyerPaymentMethodCodeTypeCollection PaymentMethods { get; set; }
        public string PayPalEmailAddress { get; set; }
        public int ConditionID { get; set; }
        public string ConditionDisplayName { get; set; }
        public PictureDetailsType PictureDetails { get; set; }
        public bool GetItFast { get; set; }
        public int DispatchTimeMax { get; set; }
        public ShippingDetailsType ShippingDetails { get; set; }
        public ReturnPolicyType ReturnPolicy { get; set; }
        public HitCounterCodeType HitCounter { get; set; }
        public ListingEnhancementsCodeTypeCollection ListingEnhancement { get; set; }
        /// <summary>
        /// Filled by eBay (here the stand-in's store) once the item is listed.
        /// </summary>
        public ListingDetailsType ListingDetails { get; set; }
        public SellingStatusType SellingStatus { get; set; }

        /// <summary>
        /// Copy of the item whose listing details and selling status are copies too, so what a
        /// caller does with it does not change the stand-in's stored listing.
        /// </summary>
        internal ItemType Copy()
        {
            ItemType copy = (ItemType) MemberwiseClone();
            if ( ListingDetails != null )
                copy.ListingDetails = ListingDetails.Copy();
            if ( SellingStatus != null )
                copy.SellingStatus = SellingStatus.Copy();
            return copy;
        }
    }

    public class FeeType
    {
        public string Name { get; set; }
        public AmountType Fee { get; set; }
    }

    public class ErrorType
    {
        public string ErrorCode { get; set; }
        public string ShortMessage { get; set; }
        public string LongMessage { get; set; }
    }

    public class ConditionType
    {
        public int ID { get; set; }
        public string DisplayName { get; set; }
    }

    public class ConditionValuesType
    {
        public ConditionTypeCollection Condition { get; set; } = new ConditionTypeCollection();
    }

    public class CategoryFeatureType
    {
        public string CategoryID { get; set; }
        public bool PayPalRequired { get; set; }
        public bool VariationsEnabled { get; set; }
        public bool ReturnPolicyEnabled { get; set; }
        public double MinimumReservePrice { get; set; }
        public ConditionEnabledCodeType ConditionEnabled { get; set; }
        public ConditionValuesType ConditionValues { get; set; }
    }

    public class AddressType
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string CityName { get; set; }
        public string StateOrProvince { get; set; }
        public string PostalCode { get; set; }
        public string CountryName { get; set; }
        public string Phone { get; set; }
        public string Phone2 { get; set; }
    }

    public class CheckoutStatusType
    {
        public CompleteStatusCodeType Status { get; set; }
    }

    public class TransactionType
    {
        public ItemType Item { get; set; }
    }

    public class OrderType
    {
        public string OrderID { get; set; }
        public OrderStatusCodeType OrderStatus { get; set; }
        public string BuyerUserID { get; set; }
        public string BuyerCheckoutMessage { get; set; }
        public AmountType AdjustmentAmount { get; set; }
        public AmountType AmountPaid { get; set; }
        public AmountType AmountSaved { get; set; }
        public AmountType Subtotal { get; set; }
        public AmountType Total { get; set; }
        public DateTime CreatedTime { get; set; }
        public CheckoutStatusType CheckoutStatus { get; set; }
        public AddressType ShippingAddress { get; set; }
        public TransactionTypeCollection TransactionArray { get; set; } = new TransactionTypeCollection();
    }

    /// <summary>
    /// What every call answers: when, whether it worked, and the errors when it did not.
    /// </summary>
    public class AbstractResponseType
    {
        public DateTime Timestamp { get; set; }
        public AckCodeType Ack { get; set; }
        public ErrorTypeCollection Errors { get; set; } = new ErrorTypeCollection();
        public string Message { get; set; }
    }

    public class GeteBayOfficialTimeResponseType : AbstractResponseType
    {
    }
}
