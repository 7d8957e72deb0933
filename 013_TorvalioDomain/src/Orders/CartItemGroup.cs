/*
 * Wraps a list of cart items and computes totals across them. Total weight is the sum of quantity
 * times unit weight, and the subtotal is the sum of the items' own subtotals. IsRecurring and
 * HasTrialPeriod are read from the first item's product only. CreateRegularRecurringGroup builds a
 * new group that holds only the recurring items, each wrapped in a RegularRecurringCartItem.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.Orders
{
    public class CartItemGroup
    {
        private IList<ICartItem> _cartItems;

        public CartItemGroup( params ICartItem[] cartItems )
        {
            // The params array is stored directly as the list. Because arrays are fixed size,
            // calling Add on CartItems then throws NotSupportedException.
            _cartItems = cartItems;
        }

        public CartItemGroup( IList<ICartItem> cartItems )
        {
            _cartItems = cartItems;
        }

        public IList<ICartItem> CartItems
        {
            get
            {
                return _cartItems;
            }
        }

        public bool IsRecurring
        {
            get
            {
                // Only the first item is checked. An empty group reports false.
                if ( CartItems.Count > 0 )
                    return CartItems[0].Product.IsRecurring;
                else
                    return false;
            }
        }

        public bool HasTrialPeriod
        {
            get
            {
                if ( CartItems.Count > 0 )
                    return CartItems[0].Product.HasTrialPeriod;
                else
                    return false;
            }
        }

        public ICartItem[] GetCartItemArray()
        {
            // Copies the items into a new array, so changes to that array do not affect the
            // group's list.
            ICartItem[] cartItemArray = new ICartItem[_cartItems.Count];
            _cartItems.CopyTo( cartItemArray, 0 );
            return cartItemArray;
        }

        public double GetTotalWeight()
        {
            double totalWeight = 0;
            foreach ( ICartItem cartItem in _cartItems )
            {
                // For example, 3 units at 1.5 each add 4.5.
                totalWeight += ( cartItem.Quantity * cartItem.UnitWeight );
            }
            return totalWeight;
        }

        public decimal GetSubtotal( WholesaleStatus wholesaleStatus )
        {
            decimal subTotal = 0;
            foreach ( ICartItem cartItem in _cartItems )
            {
                // For CartItem this is the tax-excluded subtotal.
                subTotal += cartItem.GetSubtotal( wholesaleStatus );
            }
            return subTotal;
        }

        public CartItemGroup CreateRegularRecurringGroup()
        {
            List<ICartItem> regularRecurringCartItemList = new List<ICartItem>();

            foreach ( ICartItem cartItem in CartItems )
            {
                if ( cartItem.IsRecurring )
                    regularRecurringCartItemList.Add( new RegularRecurringCartItem( (CartItem)cartItem ) );
            }

            return new CartItemGroup( regularRecurringCartItemList );
        }
    }
}
