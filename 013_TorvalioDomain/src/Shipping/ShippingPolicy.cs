/*
 * Reports whether an address must be marked residential. The result is true only when the
 * ShippingAddressMode setting is on and at least one shown shipping option is of type FedEx or
 * UPS; with no options it is false.
 */
using System.Collections.Generic;

namespace Torvalio.Domain.Shipping
{
   public class ShippingPolicy
   {
       public bool RequiresResidentialStatus()
       {
           IList<ShippingOption> shippingOptions =
               DataAccessContext.ShippingOptionRepository.GetShipping( Culture.Null, BoolFilter.ShowTrue );

           foreach ( ShippingOption shippingOption in shippingOptions )
               if ( DataAccessContext.Configurations.GetBoolValue( "ShippingAddressMode" ) &&
                    ( shippingOption.ShippingOptionType.TypeName == "FedEx" ||
                      shippingOption.ShippingOptionType.TypeName == "UPS" ) )
                   return true;

           return false;
       }
   }
}
