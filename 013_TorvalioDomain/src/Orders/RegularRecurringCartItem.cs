/*
 * Prices a copy of a cart item at the product's regular recurring price, unless the item has a
 * custom or entered price.
 */
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.Orders
{
    public class RegularRecurringCartItem : CartItem
    {
        public RegularRecurringCartItem(CartItem cartItem)
            : base( cartItem )
        { }

        public override decimal GetShoppingCartUnitPrice(
            WholesaleStatus wholesaleStatus )
        {
            decimal unitPrice = 0;

            // A custom price wins over an entered price, and either one wins over the regular
            // recurring price.
            if ( IsCustomPrice )
                unitPrice += ProductCustomPrice;
            else if ( IsEnterPrice )
                unitPrice += EnteredPrice;
            else
                unitPrice += Product.GetRecurringRegularPrice( wholesaleStatus );

            // The option price is worked out from the base unit price chosen above and then added
            // to it.
            unitPrice += Options.GetOptionPrice( unitPrice );

            return unitPrice;
        }

        public override decimal GetUnitPriceWithoutProductOption(
           WholesaleStatus wholesaleStatus )
        {
            // Returns the regular recurring price even when the item has a custom or entered
            // price.
            return Product.GetRecurringRegularPrice( wholesaleStatus );
        }
    }
}
