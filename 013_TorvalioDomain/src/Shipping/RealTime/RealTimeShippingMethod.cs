/*
 * Represents a carrier-quoted shipping method whose name and cost come from a ShippingChoice
 * picked earlier, not from the option's own rate fields. The cost ignores the cart, the wholesale
 * status and the discount, and simply returns the choice's quoted amount. The tracking name is the
 * option type's name.
 */
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.Shipping.RealTime
{
    public class RealTimeShippingMethod : ShippingMethod
    {
        ShippingChoice _selectedShippingChoice;

        private bool IsEnabled( string shippingID )
        {
            //never use GetOne use GetOne(Cuture, ShippingID)
            ShippingOption shippingOption = DataAccessContext.ShippingOptionRepository.GetOne( Culture.Null, shippingID );
            return shippingOption.IsEnabled;
        }

        private decimal GetHandlingFee( string shippingID )
        {
            //never use GetOne use GetOne(Cuture, ShippingID)
            ShippingOption shippingOption = DataAccessContext.ShippingOptionRepository.GetOne( Culture.Null, shippingID );
            return shippingOption.HandlingFee;
        }

        public RealTimeShippingMethod( ShippingOption shippingOption, ShippingChoice selectedShippingChoice )
            : base( shippingOption )
        {
            // Name and GetShippingCost both read this choice, so they need an instance that was
            // built with a non-null choice.
            _selectedShippingChoice = selectedShippingChoice;
        }

        public override string Name
        {
            get { return _selectedShippingChoice.Name; }
        }

        public override decimal GetShippingCost( CartItemGroup cartItemGroup, WholesaleStatus wholesaleStatus, decimal discount )
        {
            return _selectedShippingChoice.ShippingCost;
        }

        public override string GetOnlineTrackingName()
        {
            // Returns the option type's TypeName, not the name of the chosen service.
            return ShippingOption.ShippingOptionType.TypeName;
        }
    }
}
