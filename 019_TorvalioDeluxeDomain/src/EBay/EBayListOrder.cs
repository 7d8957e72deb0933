using System;

namespace Torvalio.Deluxe.Domain.EBay
{
    /// <summary>
    /// Links a listing to a store order made from an eBay order, so the eBay order is
    /// imported once.
    /// </summary>
    public class EBayListOrder
    {
        private string _listID = "0";
        private string _orderID = "0";
        private string _eBayOrderID = string.Empty;

        public string ListID
        {
            get { return _listID; }
            set { _listID = value; }
        }

        public string OrderID
        {
            get { return _orderID; }
            set { _orderID = value; }
        }

        public string EBayOrderID
        {
            get { return _eBayOrderID; }
            set { _eBayOrderID = value; }
        }
    }
}
