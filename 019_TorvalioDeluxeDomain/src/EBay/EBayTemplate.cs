using System;

namespace Torvalio.Deluxe.Domain.EBay
{
    /// <summary>
    /// The listing settings a product is put on eBay with: site, selling method and prices,
    /// payment, picture, return policy, and domestic and international shipping. Text values name eBay
    /// codes (site, package, shipping service, country, payment method, gallery, counter); amounts are in
    /// the store currency. "None" marks an unused choice (no gallery, no counter, no second or third
    /// shipping method or ship-to location), so a new template ships by method 1 only.
    /// </summary>
    public class EBayTemplate
    {
        private string _eBayListSite = string.Empty;
        private string _sellingMethod = string.Empty;
        /// <summary>
        /// Each price is kept as a type text plus a number. The number means nothing without its
        /// type. The Use flags switch a price on but do not clear its type or value when switched
        /// off.
        /// </summary>
        private bool _useBuyItNowPrice = false;
        private string _buyItNowPriceType = string.Empty;
        private double _buyItNowPriceValue = 0;
        private bool _useReservePrice = false;
        private string _reservePriceType = string.Empty;
        private double _reservePriceValue = 0;
        private string _startingPriceType = string.Empty;
        private double _startingPriceValue = 0;
        /// <summary>
        /// The only count that defaults to more than zero. A new template lists one unit.
        /// </summary>
        private int _quantity = 1;
        private string _listingDuration = string.Empty;
        private bool _isPrivateListing = false;
        private string _productState = string.Empty;
        private string _productCountry = string.Empty;
        private string _productZip = string.Empty;
        private string _paymentMethod = string.Empty;
        private string _payPalEmailAddress = string.Empty;
        private string _checkoutInstruction = string.Empty;
        /// <summary>
        /// ID and name form one condition and are set separately. Fill both from the same
        /// condition, or they can disagree.
        /// </summary>
        private string _productConditionID = string.Empty;
        private string _productConditionName = string.Empty;
        private bool _isShowImage = false;
        /// <summary>
        /// "None" means no gallery. GalleryDuration still starts empty and is kept whatever the
        /// type.
        /// </summary>
        private string _galleryType = "None";
        private string _galleryDuration = string.Empty;
        private string _handlingTime = string.Empty;
        /// <summary>
        /// IsAcceptReturn does not clear the return fields below it. They keep their values when
        /// returns are off.
        /// </summary>
        private bool _isAcceptReturn = false;
        private string _returnOffered = string.Empty;
        private string _returnPeriod = string.Empty;
        private string _returnShippingPaidBy = string.Empty;
        private string _returnPolicyAdditionInfo = string.Empty;
        private string _counterStyle = "None";
        private bool _isBoldListingTitle = false;
        private string _domesticShippingType = string.Empty;
        private string _domesticShippingPackage = string.Empty;
        /// <summary>
        /// Handling costs are separate from the per-item costs of each method. All amounts are
        /// double, while EBayOrder uses decimal.
        /// </summary>
        private double _domesticShippingHandlingCost = 0;
        private bool _domesticShippingShowGetItFast = false;
        /// <summary>
        /// Setting this flag leaves the method 1 costs unchanged. They keep whatever values they
        /// held.
        /// </summary>
        private bool _isFreeDomesticShippingCost = false;
        private string _domesticShippingMethod1 = string.Empty;
        /// <summary>
        /// Each method carries a first-item cost and a next-item cost. The number in the name ties
        /// a cost to its method.
        /// </summary>
        private double _domesticShippingFirstItem1 = 0;
        private double _domesticShippingNextItem1 = 0;
        /// <summary>
        /// Domestic methods 2 and 3 start as "None", while method 1 starts empty.
        /// </summary>
        private string _domesticShippingMethod2 = "None";
        private double _domesticShippingFirstItem2 = 0;
        private double _domesticShippingNextItem2 = 0;
        private string _domesticShippingMethod3 = "None";
        private double _domesticShippingFirstItem3 = 0;
        private double _domesticShippingNextItem3 = 0;
        /// <summary>
        /// The international values below are kept while this flag is false. The flag alone turns
        /// them on or off.
        /// </summary>
        private bool _isInternationalShippingEnabled = false;
        private string _internationalShippingType = string.Empty;
        private string _internationalShippingPackage = string.Empty;
        private double _internationalShippingHandlingCost = 0;
        private string _internationalShippingMethod1 = string.Empty;
        private double _internationalShippingFirstItem1 = 0;
        private double _internationalShippingNextItem1 = 0;
        /// <summary>
        /// Starts empty, not "None", so the first international method has no ship-to location
        /// until one is set.
        /// </summary>
        private string _internationalShippingShipTo1 = string.Empty;
        /// <summary>
        /// Unlike domestic methods 2 and 3, international methods 2 and 3 start empty. Their unused
        /// state is carried by ShipTo2 and ShipTo3, which start as "None".
        /// </summary>
        private string _internationalShippingMethod2 = string.Empty;
        private double _internationalShippingFirstItem2 = 0;
        private double _internationalShippingNextItem2 = 0;
        private string _internationalShippingShipTo2 = "None";
        private string _internationalShippingMethod3 = string.Empty;
        private double _internationalShippingFirstItem3 = 0;
        private double _internationalShippingNextItem3 = 0;
        private string _internationalShippingShipTo3 = "None";
        /// <summary>
        /// Sales tax is a type, a value and a state. IsTaxableShippingCost is set apart from them,
        /// and none of them is checked against the others.
        /// </summary>
        private string _salesTaxType = string.Empty;
        private double _salesTaxValue = 0;
        private string _salesTaxState = string.Empty;
        private bool _isTaxableShippingCost = false;

        public string EBayListSite
        {
            get { return _eBayListSite; }
            set { _eBayListSite = value; }
        }

        public string SellingMethod
        {
            get { return _sellingMethod; }
            set { _sellingMethod = value; }
        }

        public bool UseBuyItNowPrice
        {
            get { return _useBuyItNowPrice; }
            set { _useBuyItNowPrice = value; }
        }

        public string BuyItNowPriceType
        {
            get { return _buyItNowPriceType; }
            set { _buyItNowPriceType = value; }
        }

        public double BuyItNowPriceValue
        {
            get { return _buyItNowPriceValue; }
            set { _buyItNowPriceValue = value; }
        }

        public bool UseReservePrice
        {
            get { return _useReservePrice; }
            set { _useReservePrice = value; }
        }

        public string ReservePriceType
        {
            get { return _reservePriceType; }
            set { _reservePriceType = value; }
        }

        public double ReservePriceValue
        {
            get { return _reservePriceValue; }
            set { _reservePriceValue = value; }
        }

        public string StartingPriceType
        {
            get { return _startingPriceType; }
            set { _startingPriceType = value; }
        }

        public double StartingPriceValue
        {
            get { return _startingPriceValue; }
            set { _startingPriceValue = value; }
        }

        public int Quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }

        public string ListingDuration
        {
            get { return _listingDuration; }
            set { _listingDuration = value; }
        }

        public bool IsPrivateListing
        {
            get { return _isPrivateListing; }
            set { _isPrivateListing = value; }
        }

        public string ProductState
        {
            get { return _productState; }
            set { _productState = value; }
        }

        public string ProductCountry
        {
            get { return _productCountry; }
            set { _productCountry = value; }
        }

        public string ProductZip
        {
            get { return _productZip; }
            set { _productZip = value; }
        }

        public string PaymentMethod
        {
            get { return _paymentMethod; }
            set { _paymentMethod = value; }
        }

        public string PayPalEmailAddress
        {
            get { return _payPalEmailAddress; }
            set { _payPalEmailAddress = value; }
        }

        public string CheckoutInstruction
        {
            get { return _checkoutInstruction; }
            set { _checkoutInstruction = value; }
        }

        public string ProductConditionID
        {
            get { return _productConditionID; }
            set { _productConditionID = value; }
        }

        public string ProductConditionName
        {
            get { return _productConditionName; }
            set { _productConditionName = value; }
        }

        public bool IsShowImage
        {
            get { return _isShowImage; }
            set { _isShowImage = value; }
        }

        public string GalleryType
        {
            get { return _galleryType; }
            set { _galleryType = value; }
        }

        public string GalleryDuration
        {
            get { return _galleryDuration; }
            set { _galleryDuration = value; }
        }

        public string HandlingTime
        {
            get { return _handlingTime; }
            set { _handlingTime = value; }
        }

        public bool IsAcceptReturn
        {
            get { return _isAcceptReturn; }
            set { _isAcceptReturn = value; }
        }

        public string ReturnOffered
        {
            get { return _returnOffered; }
            set { _returnOffered = value; }
        }

        public string ReturnPeriod
        {
            get { return _returnPeriod; }
            set { _returnPeriod = value; }
        }

        public string ReturnShippingPaidBy
        {
            get { return _returnShippingPaidBy; }
            set { _returnShippingPaidBy = value; }
        }

        public string ReturnPolicyAdditionInfo
        {
            get { return _returnPolicyAdditionInfo; }
            set { _returnPolicyAdditionInfo = value; }
        }

        public string CounterStyle
        {
            get { return _counterStyle; }
            set { _counterStyle = value; }
        }

        public bool IsBoldListingTitle
        {
            get { return _isBoldListingTitle; }
            set { _isBoldListingTitle = value; }
        }

        public string DomesticShippingType
        {
            get { return _domesticShippingType; }
            set { _domesticShippingType = value; }
        }

        public string DomesticShippingPackage
        {
            get { return _domesticShippingPackage; }
            set { _domesticShippingPackage = value; }
        }

        public double DomesticShippingHandlingCost
        {
            get { return _domesticShippingHandlingCost; }
            set { _domesticShippingHandlingCost = value; }
        }

        public bool DomesticShippingShowGetItFast
        {
            get { return _domesticShippingShowGetItFast; }
            set { _domesticShippingShowGetItFast = value; }
        }

        public bool IsFreeDomesticShippingCost
        {
            get { return _isFreeDomesticShippingCost; }
            set { _isFreeDomesticShippingCost = value; }
        }

        public string DomesticShippingMethod1
        {
            get { return _domesticShippingMethod1; }
            set { _domesticShippingMethod1 = value; }
        }

        public double DomesticShippingFirstItem1
        {
            get { return _domesticShippingFirstItem1; }
            set { _domesticShippingFirstItem1 = value; }
        }

        public double DomesticShippingNextItem1
        {
            get { return _domesticShippingNextItem1; }
            set { _domesticShippingNextItem1 = value; }
        }

        public string DomesticShippingMethod2
        {
            get { return _domesticShippingMethod2; }
            set { _domesticShippingMethod2 = value; }
        }

        public double DomesticShippingFirstItem2
        {
            get { return _domesticShippingFirstItem2; }
            set { _domesticShippingFirstItem2 = value; }
        }

        public double DomesticShippingNextItem2
        {
            get { return _domesticShippingNextItem2; }
            set { _domesticShippingNextItem2 = value; }
        }

        public string DomesticShippingMethod3
        {
            get { return _domesticShippingMethod3; }
            set { _domesticShippingMethod3 = value; }
        }

        public double DomesticShippingFirstItem3
        {
            get { return _domesticShippingFirstItem3; }
            set { _domesticShippingFirstItem3 = value; }
        }

        public double DomesticShippingNextItem3
        {
            get { return _domesticShippingNextItem3; }
            set { _domesticShippingNextItem3 = value; }
        }

        public bool IsInternationalShippingEnabled
        {
            get { return _isInternationalShippingEnabled; }
            set { _isInternationalShippingEnabled = value; }
        }

        public string InternationalShippingType
        {
            get { return _internationalShippingType; }
            set { _internationalShippingType = value; }
        }

        public string InternationalShippingPackage
        {
            get { return _internationalShippingPackage; }
            set { _internationalShippingPackage = value; }
        }

        public double InternationalShippingHandlingCost
        {
            get { return _internationalShippingHandlingCost; }
            set { _internationalShippingHandlingCost = value; }
        }

        public string InternationalShippingMethod1
        {
            get { return _internationalShippingMethod1; }
            set { _internationalShippingMethod1 = value; }
        }

        public double InternationalShippingFirstItem1
        {
            get { return _internationalShippingFirstItem1; }
            set { _internationalShippingFirstItem1 = value; }
        }

        public double InternationalShippingNextItem1
        {
            get { return _internationalShippingNextItem1; }
            set { _internationalShippingNextItem1 = value; }
        }

        public string InternationalShippingShipTo1
        {
            get { return _internationalShippingShipTo1; }
            set { _internationalShippingShipTo1 = value; }
        }

        public string InternationalShippingMethod2
        {
            get { return _internationalShippingMethod2; }
            set { _internationalShippingMethod2 = value; }
        }

        public double InternationalShippingFirstItem2
        {
            get { return _internationalShippingFirstItem2; }
            set { _internationalShippingFirstItem2 = value; }
        }

        public double InternationalShippingNextItem2
        {
            get { return _internationalShippingNextItem2; }
            set { _internationalShippingNextItem2 = value; }
        }

        public string InternationalShippingShipTo2
        {
            get { return _internationalShippingShipTo2; }
            set { _internationalShippingShipTo2 = value; }
        }

        public string InternationalShippingMethod3
        {
            get { return _internationalShippingMethod3; }
            set { _internationalShippingMethod3 = value; }
        }

        public double InternationalShippingFirstItem3
        {
            get { return _internationalShippingFirstItem3; }
            set { _internationalShippingFirstItem3 = value; }
        }

        public double InternationalShippingNextItem3
        {
            get { return _internationalShippingNextItem3; }
            set { _internationalShippingNextItem3 = value; }
        }

        public string InternationalShippingShipTo3
        {
            get { return _internationalShippingShipTo3; }
            set { _internationalShippingShipTo3 = value; }
        }

        public string SalesTaxType
        {
            get { return _salesTaxType; }
            set { _salesTaxType = value; }
        }

        public double SalesTaxValue
        {
            get { return _salesTaxValue; }
            set { _salesTaxValue = value; }
        }

        public string SalesTaxState
        {
            get { return _salesTaxState; }
            set { _salesTaxState = value; }
        }

        public bool IsTaxableShippingCost
        {
            get { return _isTaxableShippingCost; }
            set { _isTaxableShippingCost = value; }
        }
    }
}
