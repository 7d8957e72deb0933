/*
 * Carries one quoted shipping alternative: a display name, a shipping cost and a handling fee. All
 * three are set in the constructor and can be changed through setters.
 */
namespace Torvalio.Domain.Shipping
{
    public class ShippingChoice
    {
        string _name = string.Empty;
        decimal _shippingCost;
        decimal _handlingFee;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public decimal ShippingCost
        {
            get { return _shippingCost; }
            set { _shippingCost = value; }
        }

        public decimal HandlingFee
        {
            get { return _handlingFee; }
            set { _handlingFee = value; }
        }

        /// <summary>
        /// The constructor stores the name exactly as given, so it replaces the empty-string
        /// default even when the argument is null.
        /// </summary>
        public ShippingChoice( string name, decimal shippingCost, decimal handlingFee )
        {
            _name = name;
            _shippingCost = shippingCost;
            _handlingFee = handlingFee;
        }
    }
}
