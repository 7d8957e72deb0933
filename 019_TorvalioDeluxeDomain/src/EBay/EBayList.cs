using System;
using System.Collections.Generic;

namespace Torvalio.Deluxe.Domain.EBay
{
    /// <summary>
    /// A listing the shop put on eBay, as last read from eBay, with the store orders made from it.
    /// </summary>
    public class EBayList : ICloneable
    {
        /// <summary>
        /// Named as eBay's listing status codes, so an item's status parses into it.
        /// </summary>
        public enum EBayListStatus
        {
            Active,
            Ended,
            Completed
        }

        /// <summary>
        /// Named as eBay's listing type codes: auction ("Chinese") or fixed price.
        /// </summary>
        public enum EBayListType
        {
            Chinese,
            FixedPriceItem
        }

        /// <summary>
        /// Named as eBay's reasons for ending a listing early, so each parses into eBay's code.
        /// </summary>
        public enum EBayListEndListingReason
        {
            Incorrect,
            LostOrBroken,
            NotAvailable,
            OtherListingError,
            SellToHighBidder
        }

        private string _listID = "0";
        private string _itemNumber = string.Empty;
        private string _itemName = string.Empty;
        private EBayListType _listType = EBayListType.FixedPriceItem;
        private EBayListStatus _lastStatus = EBayListStatus.Active;
        private DateTime _listDate = DateTime.Now;
        private DateTime _lastUpdate = DateTime.Now;
        private int _qtyLeft = 0;
        private int _bidAmount = 0;
        private decimal _bidPrice = 0;
        private decimal _buyItNowPrice = 0;
        private string _viewUrl = string.Empty;
        private IList<EBayListOrder> _eBayListOrders = new List<EBayListOrder>();

        public EBayList()
        {
        }

        public static EBayList Null
        {
            get { return NullEBayList.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        /// <summary>
        /// "0" until the listing is first saved.
        /// </summary>
        public string ListID
        {
            get { return _listID; }
            set { _listID = value; }
        }

        /// <summary>
        /// eBay's item number of the listing.
        /// </summary>
        public string ItemNumber
        {
            get { return _itemNumber; }
            set { _itemNumber = value; }
        }

        public string ItemName
        {
            get { return _itemName; }
            set { _itemName = value; }
        }

        public EBayListType ListType
        {
            get { return _listType; }
            set { _listType = value; }
        }

        public EBayListStatus LastStatus
        {
            get { return _lastStatus; }
            set { _lastStatus = value; }
        }

        public DateTime ListDate
        {
            get { return _listDate; }
            set { _listDate = value; }
        }

        public DateTime LastUpdate
        {
            get { return _lastUpdate; }
            set { _lastUpdate = value; }
        }

        public int QtyLeft
        {
            get { return _qtyLeft; }
            set { _qtyLeft = value; }
        }

        /// <summary>
        /// Number of bids on an auction listing.
        /// </summary>
        public int BidAmount
        {
            get { return _bidAmount; }
            set { _bidAmount = value; }
        }

        public decimal BidPrice
        {
            get { return _bidPrice; }
            set { _bidPrice = value; }
        }

        public decimal BuyItNowPrice
        {
            get { return _buyItNowPrice; }
            set { _buyItNowPrice = value; }
        }

        public string ViewUrl
        {
            get { return _viewUrl; }
            set { _viewUrl = value; }
        }

        /// <summary>
        /// Saved with the listing: saving writes exactly these links.
        /// </summary>
        public IList<EBayListOrder> EBayListOrders
        {
            get { return _eBayListOrders; }
            set { _eBayListOrders = value; }
        }

        /// <summary>
        /// The copy has its own order list (holding the same link objects), so adding a link to
        /// the copy leaves the original as it was.
        /// </summary>
        public object Clone()
        {
            EBayList clone = (EBayList) MemberwiseClone();
            clone._eBayListOrders = new List<EBayListOrder>( _eBayListOrders );
            return clone;
        }
    }

    public class NullEBayList : EBayList
    {
        private static EBayList _instance = new NullEBayList();

        private NullEBayList()
        {
        }

        public static EBayList Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
