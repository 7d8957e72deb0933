/*
 * Base for shipping methods defined by a ShippingOption. The name and shipping ID are read
 * straight from that option.
 */
using Torvalio.Domain.Orders;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Domain.Shipping.Custom
{
    public abstract class CustomShippingMethod : ShippingMethod
    {
        public CustomShippingMethod( ShippingOption shippingOption )
            : base( shippingOption )
        {
        }

        public override string Name
        {
            get
            {
                return ShippingOption.ShippingName;
            }
            // Assignments are discarded, so the name always follows ShippingOption.ShippingName,
            // and the base setter's trimming never runs.
            set
            {
            }
        }

        public override string ShippingID
        {
            get
            {
                return ShippingOption.ShippingID;
            }
        }
    }
}
