using System;

namespace Torvalio.Deluxe.Domain.EBay
{
    /// <summary>
    /// One fee eBay quotes for a listing, in the currency named by Currency.
    /// </summary>
    public class EBayFee
    {
        private string _name = string.Empty;
        private double _value = 0;
        private string _currency = string.Empty;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public double Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public string Currency
        {
            get { return _currency; }
            set { _currency = value; }
        }
    }
}
