// Stand-in for a carrier's real-time rate service (UPS, FedEx, USPS): their rate servers can't be
// reached here. A shipping option type names this class as its RealTimeGatewayClassName
// ("ShippingGatewayStandIn.StandInShippingGateway, ShippingGatewayStandIn"); it quotes one
// choice from the cart's weight and the address given, and refuses an address it can't quote.
using System;
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Shipping;

namespace ShippingGatewayStandIn
{
    public class StandInShippingGateway : IShippingGateway
    {
        /// <summary>
        /// The home country of the rates; other countries cost the international base.
        /// </summary>
        public const string DomesticCountry = "US";
        public const decimal DomesticBase = 5.00m;
        public const decimal InternationalBase = 15.00m;
        /// <summary>
        /// Charged for each started unit of weight, e.g. 2.5 units are charged as 3.
        /// </summary>
        public const decimal PerWeightUnit = 1.50m;

        private ShippingOption _shippingOption;

        public StandInShippingGateway( ShippingOption shippingOption )
        {
            _shippingOption = shippingOption;
        }

        public IList<ShippingChoice> RequestShippingChoices( ShippingAddress shippingAddress,
            Cart shoppingCart, decimal subtotal, bool isContainFreeShippingItem, Coupon coupon,
            out string errorMessage, out string restriction )
        {
            IList<ShippingChoice> choices = new List<ShippingChoice>();
            restriction = String.Empty;

            if ( String.IsNullOrEmpty( shippingAddress.Country ) || String.IsNullOrEmpty( shippingAddress.Zip ) )
            {
                errorMessage = "No rate can be quoted without the country and postal code of the address.";
                return choices;
            }

            decimal baseCost = ( shippingAddress.Country == DomesticCountry ) ? DomesticBase : InternationalBase;
            decimal weightUnits = (decimal) Math.Ceiling( shoppingCart.GetTotalWeight() );

            errorMessage = String.Empty;
            choices.Add( new ShippingChoice( _shippingOption.ShippingName + " Ground",
                baseCost + weightUnits * PerWeightUnit, _shippingOption.HandlingFee ) );
            return choices;
        }
    }
}
