using System;

namespace Torvalio.Deluxe.Domain.EBay
{
    /// <summary>
    /// One item bought in an eBay order.
    /// </summary>
    public class EBayOrderTransaction
    {
        /// <summary>
        /// Ties back to the owning order only by its ID. There is no reference to the EBayOrder
        /// object.
        /// </summary>
        private string _eBayOrderID = string.Empty;
        private string _itemName = string.Empty;
        private string _itemNumber = string.Empty;

        public string EBayOrderID
        {
            get { return _eBayOrderID; }
            set { _eBayOrderID = value; }
        }

        public string ItemName
        {
            get { return _itemName; }
            set { _itemName = value; }
        }

        public string ItemNumber
        {
            get { return _itemNumber; }
            set { _itemNumber = value; }
        }
    }
}
