/*
 * Declares a source of shipping choices for an address and cart. Besides the list, it returns an
 * error message and a restriction text as out strings, which must be assigned on normal return.
 */
using System.Collections.Generic;

using Torvalio.Domain.Products;
using Torvalio.Domain.Orders;
using Torvalio.Base.Domain;
using Torvalio.Domain.Tax;
using Torvalio.Domain.Discounts;

namespace Torvalio.Domain.Shipping
{
    public interface IShippingGateway
    {
        IList<ShippingChoice> RequestShippingChoices( ShippingAddress shippingAddress,
            Cart shoppingCart, decimal subtotal, bool isContainFreeShippingItem, Coupon coupon, out string errorMessage, out string restriction );
    }
}
