/*
 * Builds the shipping method for a shipping ID by loading its option and branching on the option's
 * type. Real-time options get a RealTimeShippingMethod, the four named custom types get their
 * matching classes, and any other type name yields ShippingMethod.Null. Every method is built
 * without a selected choice.
 */
using Torvalio.Domain.Shipping.Custom;
using Torvalio.Domain.Shipping.RealTime;

namespace Torvalio.Domain.Shipping.Custom
{
    public class ShippingFactory
    {
        public static ShippingMethod CreateShipping( string shippingID )
        {
            //never use GetOne use GetOne(Cuture, ShippingID)
            ShippingOption shippingOption = DataAccessContext.ShippingOptionRepository.GetOne( Culture.Null, shippingID );

            if ( shippingOption.ShippingOptionType.IsRealTime )
            {
                return new RealTimeShippingMethod( shippingOption, null );
            }
            else
            {
                // Names are matched as exact, case-sensitive strings. The Fixed, PerItem and
                // ByWeight cases equal the ShippingOptionTypeName constants of those classes.
                switch ( shippingOption.ShippingOptionType.TypeName )
                {
                    case "Fixed":
                        return new FixedShippingMethod( shippingOption, null );

                    case "PerItem":
                        return new PerItemShippingMethod( shippingOption, null );

                    case "ByWeight":
                        return new ByWeightShippingMethod( shippingOption, null );

                    case "ByOrderTotal":
                        return new ByOrderTotalShippingMethod( shippingOption, null );

                    default:
                        // An unrecognised type name does not throw; the caller receives
                        // ShippingMethod.Null instead.
                        return ShippingMethod.Null;
                }
            }
        }
    }
}
