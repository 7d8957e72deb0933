// Stand-in for the eBay SDK (eBay.Service.*), which talks to eBay's servers and can't be had here.
// The code lists of the SDK that the shop reads, writes or parses from its listing templates; the
// value names are eBay's, so a template value that names one of them parses as it would with the SDK.
namespace eBay.Service.Core.Soap
{
    public enum AckCodeType
    {
        Success, Failure, Warning, PartialFailure, CustomCode
    }

    public enum SiteCodeType
    {
        US, Canada, UK, Australia, Austria, Belgium_French, France, Germany, Italy, Belgium_Dutch,
        Netherlands, Spain, Switzerland, HongKong, India, Ireland, Malaysia, CanadaFrench, Philippines,
        Poland, Singapore, eBayMotors, CustomCode
    }

    public enum CurrencyCodeType
    {
        USD, CAD, GBP, AUD, EUR, CHF, CNY, HKD, INR, MYR, PHP, PLN, SEK, SGD, TWD, CustomCode
    }

    public enum CountryCodeType
    {
        AT, AU, BE, BR, CA, CH, CN, CZ, DE, DK, ES, FI, FR, GB, GR, HK, HU, IE, IL, IN, IT, JP, KR, MX,
        MY, NL, NO, NZ, PH, PL, PT, RU, SE, SG, TH, TR, TW, US, ZA, CustomCode
    }

    public enum ListingTypeCodeType
    {
        Unknown, Chinese, Dutch, Live, Auction, AdType, StoresFixedPrice, PersonalOffer, FixedPriceItem,
        Half, LeadGeneration, Express, Shopping, CustomCode
    }

    public enum ListingStatusCodeType
    {
        Active, Ended, Completed, CustomCode, Custom
    }

    public enum EndReasonCodeType
    {
        LostOrBroken, NotAvailable, Incorrect, OtherListingError, CustomCode, SellToHighBidder, Sold
    }

    public enum ShippingTypeCodeType
    {
        Flat, Calculated, Freight, Free, NotSpecified, FlatDomesticCalculatedInternational,
        CalculatedDomesticFlatInternational, FreightFlat, CustomCode
    }

    public enum ShippingServiceCodeType
    {
        // United States
        UPSGround, UPS3rdDay, UPS2ndDay, UPSNextDay, UPSNextDayAir, UPS2DayAirAM, UPSNextDayAirSaver,
        USPSPriority, USPSParcel, USPSMedia, USPSFirstClass, USPSExpressMail, USPSPriorityFlatRateEnvelope,
        USPSPriorityFlatRateBox, ShippingMethodStandard, ShippingMethodExpress, ShippingMethodOvernight,
        FedExHomeDelivery, FedExGround, FedEx2Day, FedExExpressSaver, FedExPriorityOvernight,
        FedExStandardOvernight, LocalDelivery, LocalPickup, Other, Freight, Pickup,
        // United States, international
        USPSGlobalExpress, USPSGlobalPriority, USPSEconomyParcel, USPSEconomyLetter, USPSAirmailLetter,
        USPSAirmailParcel, USPSExpressMailInternational, USPSPriorityMailInternational,
        USPSFirstClassMailInternational, UPSWorldWideExpressPlus, UPSWorldWideExpress,
        UPSWorldWideExpedited, UPSWorldwideSaver, UPSStandardToCanada, FedExInternationalPriority,
        FedExInternationalEconomy, StandardInternational, ExpeditedInternational, OtherInternational,
        // United Kingdom
        UK_RoyalMailFirstClassStandard, UK_RoyalMailSecondClassStandard, UK_RoyalMailFirstClassRecorded,
        UK_RoyalMailSecondClassRecorded, UK_RoyalMailSpecialDelivery, UK_RoyalMailStandardParcel,
        UK_Parcelforce24, UK_Parcelforce48, UK_OtherCourier, UK_SellersStandardRate, UK_CollectInPerson,
        UK_RoyalMailAirmailInternational, UK_RoyalMailAirsureInternational, UK_RoyalMailSurfaceMailInternational,
        UK_ParcelForceInternationalDatapost, UK_SellersStandardInternationalRate, UK_OtherCourierOrDeliveryInternational,
        UK_CollectInPersonInternational,
        // Germany
        DE_DHLPackchen, DE_DHLPaket, DE_DeutschePostBrief, DE_HermesPaket, DE_GLSBusinessPaket,
        DE_UPSStandard, DE_SonstigeDomestic, DE_Einschreiben, DE_Nachnahme, DE_Selbstabholung,
        DE_DHLPaketInternational, DE_DeutschePostBriefInternational, DE_UPSInternational,
        DE_SonstigeInternational,
        CustomCode
    }

    public enum ShippingPackageCodeType
    {
        None, Letter, LargeEnvelope, USPSLargePack, VeryLargePack, ExtraLargePack, UPSLetter,
        USPSFlatRateEnvelope, PackageThickEnvelope, Roll, Europallet, OneWayPallet, BulkyGoods, Furniture,
        Cars, Motorbikes, Caravan, IndustryVehicles, ParcelOrPaddedEnvelope, SmallCanadaPostBox,
        MediumCanadaPostBox, LargeCanadaPostBox, SmallCanadaPostBubbleMailer, MediumCanadaPostBubbleMailer,
        LargeCanadaPostBubbleMailer, PaddedBags, ToughBags, ExpandableToughBags, MailingBoxes, Winepak,
        CustomCode
    }

    public enum MeasurementSystemCodeType
    {
        English, Metric
    }

    public enum BuyerPaymentMethodCodeType
    {
        None, MOCC, AmEx, PaymentSeeDescription, CCAccepted, PersonalCheck, COD, VisaMC, PaisaPayAccepted,
        Other, PayPal, Discover, CashOnPickup, MoneyXferAccepted, MoneyXferAcceptedInCheckout,
        OtherOnlinePayments, Escrow, PrePayDelivery, CODPrePayDelivery, PostalTransfer, CustomCode,
        LoanCheck, CashInPerson, ELV, PaisaPayEscrow, PaisaPayEscrowEMI, IntegratedMerchantCreditCard,
        Moneybookers, Paymate, ProPay, PayOnPickup, Diners, StandardPayment, DirectDebit, CreditCard
    }

    public enum GalleryTypeCodeType
    {
        None, Featured, Gallery, Plus, CustomCode
    }

    public enum PhotoDisplayCodeType
    {
        None, SlideShow, SuperSize, PicturePack, SiteHostedPictureShow, VendorHostedPictureShow,
        SuperSizePictureShow, CustomCode
    }

    public enum HitCounterCodeType
    {
        NoHitCounter, HonestyStyle, GreenLED, Hidden, BasicStyle, RetroStyle, HiddenStyle, CustomCode
    }

    public enum ListingEnhancementsCodeType
    {
        Border, BoldTitle, Featured, Highlight, HomePageFeatured, ProPackBundle, BasicUpgradePackBundle,
        ValuePackBundle, ProPackPlusBundle, CustomCode
    }

    public enum TradingRoleCodeType
    {
        Buyer, Seller, CustomCode
    }

    public enum OrderStatusCodeType
    {
        Active, Inactive, Completed, Cancelled, Shipped, Default, Authenticated, InProcess, Invalid,
        CustomCode, All, CancelPending
    }

    public enum CompleteStatusCodeType
    {
        Incomplete, Complete, Pending, CustomCode
    }

    public enum DetailLevelCodeType
    {
        ReturnAll, ItemReturnDescription, ItemReturnAttributes, ItemReturnCategories, ReturnSummary,
        ReturnHeaders, ReturnMessages
    }

    public enum ConditionEnabledCodeType
    {
        Disabled, Enabled, Required, CustomCode
    }
}
