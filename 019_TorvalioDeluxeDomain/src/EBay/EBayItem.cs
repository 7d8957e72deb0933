using System;

namespace Torvalio.Deluxe.Domain.EBay
{
    /// <summary>
    /// An item as eBay lists it. The Bidding_ values are filled for auction ("Chinese")
    /// listings only.
    /// </summary>
    public class EBayItem
    {
        private string _id = string.Empty;
        private string _title = string.Empty;
        private string _primaryCategoryID = string.Empty;
        private string _secondaryCategoryID = string.Empty;
        private string _viewUrl = string.Empty;
        private int _quantityLeft = 0;
        private string _type = string.Empty;
        private string _listingStatus = string.Empty;
        /// <summary>
        /// Defaults to the local time the object was built, not DateTime.MinValue. An item whose
        /// start time was never set therefore looks like one that has a real start time.
        /// </summary>
        private DateTime _startTime = DateTime.Now;
        private string _currency = string.Empty;
        private int _lotSize = 0;
        private bool _isBuyItNowAvailable = false;
        private double _buyItNowPrice = 0;
        private int _bidding_Count = 0;
        private double _bidding_CurrentPrice = 0;
        private double _bidding_ReservePrice = 0;
        private double _bidding_BuyItNowPrice = 0;
        private double _bidding_StartingPrice = 0;

        public static EBayItem Null
        {
            get { return NullEBayItem.Instance; }
        }

        /// <summary>
        /// Only NullEBayItem overrides this to return true. Test IsNull rather than comparing with
        /// null, because EBayItem.Null is a real object.
        /// </summary>
        public virtual bool IsNull
        {
            get { return false; }
        }

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public string PrimaryCategoryID
        {
            get { return _primaryCategoryID; }
            set { _primaryCategoryID = value; }
        }

        public string SecondaryCategoryID
        {
            get { return _secondaryCategoryID; }
            set { _secondaryCategoryID = value; }
        }

        public string ViewUrl
        {
            get { return _viewUrl; }
            set { _viewUrl = value; }
        }

        public int QuantityLeft
        {
            get { return _quantityLeft; }
            set { _quantityLeft = value; }
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string ListingStatus
        {
            get { return _listingStatus; }
            set { _listingStatus = value; }
        }

        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        public string Currency
        {
            get { return _currency; }
            set { _currency = value; }
        }

        public int LotSize
        {
            get { return _lotSize; }
            set { _lotSize = value; }
        }

        public bool IsBuyItNowAvailable
        {
            get { return _isBuyItNowAvailable; }
            set { _isBuyItNowAvailable = value; }
        }

        public double BuyItNowPrice
        {
            get { return _buyItNowPrice; }
            set { _buyItNowPrice = value; }
        }

        public int Bidding_Count
        {
            get { return _bidding_Count; }
            set { _bidding_Count = value; }
        }

        public double Bidding_CurrentPrice
        {
            get { return _bidding_CurrentPrice; }
            set { _bidding_CurrentPrice = value; }
        }

        public double Bidding_ReservePrice
        {
            get { return _bidding_ReservePrice; }
            set { _bidding_ReservePrice = value; }
        }

        public double Bidding_BuyItNowPrice
        {
            get { return _bidding_BuyItNowPrice; }
            set { _bidding_BuyItNowPrice = value; }
        }

        public double Bidding_StartingPrice
        {
            get { return _bidding_StartingPrice; }
            set { _bidding_StartingPrice = value; }
        }
    }

    /// <summary>
    /// One shared instance, and the private constructor means no other can be made, so every "no
    /// item" result is the same object. Its inherited properties can still be set, and a value
    /// written to it shows up for every holder of EBayItem.Null.
    /// </summary>
    public class NullEBayItem : EBayItem
    {
        /// <summary>
        /// Built once, before the first use of Instance.
        /// </summary>
        private static EBayItem _instance = new NullEBayItem();

        private NullEBayItem()
        {
        }

        public static EBayItem Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
