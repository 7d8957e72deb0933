/*
 * Computes quantity-based discounts for a cart group, returning a total and one discount per cart
 * item in cart order. A configuration flag picks the mode: each cart line is discounted on its
 * own, or all lines of one product are pooled so their combined quantity selects the tier. In both
 * modes, a line's subtotal includes product-option prices only when its discount group allows
 * option discounts. The amount comes from DiscountGroup.GetDiscount, and lines with no group or
 * group "0" get 0.
 */
using System.Collections.Generic;
using System.Collections;

using Torvalio.Domain.Orders;
using Torvalio.Shared.Utilities;
using Torvalio.Domain.Products;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.Discounts
{
    public class QuantityDiscountCalculator
    {
        /// <summary>
        /// Calculates discount using the rules of this discount group.
        /// Subtotal is the total amount of this particular product.
        /// </summary>
        private decimal CalculateDiscount( string discountGroupID, int qty, decimal subtotal )
        {
            // Returns 0 without a repository lookup when the ID converts to 0.
            if ( ConvertUtilities.ToInt32( discountGroupID ) == 0 )
                return 0;

            DiscountGroup discountGroup = DataAccessContext.DiscountGroupRepository.GetOne( discountGroupID );

            return discountGroup.GetDiscount( qty, subtotal );
        }

        /// <summary>
        /// Calculate quantity discount based on items that are different product options.
        /// </summary>
        private decimal CalculateSeparatedOption( CartItemGroup cartItemGroup, WholesaleStatus wholesaleStatus, out IList<decimal> discountLines )
        {
            decimal totalDiscount = 0;
            decimal subtotalAmount = 0;
            discountLines = new List<decimal>();

            foreach( ICartItem cartItem in cartItemGroup.CartItems )
            {
                decimal thisDiscount = 0;

                // Lines without a discount group still add a 0 entry below, which keeps
                // discountLines aligned with CartItems.
                if ( !string.IsNullOrEmpty( cartItem.DiscountGroupID )
                    && cartItem.DiscountGroupID != "0" )
                {
                    if( IsProductOptionDiscountable( cartItem.DiscountGroupID ) )
                        subtotalAmount = cartItem.GetSubtotal( wholesaleStatus );
                    else
                    {
                            // When option discounts are off, only the base unit price counts: a
                            // unit price of 20 without options and a quantity of 3 give a subtotal
                            // of 60, whatever the options add to the line.
                            subtotalAmount = cartItem.GetUnitPriceWithoutProductOption( wholesaleStatus ) 
                                * cartItem.Quantity;
                    }

                    thisDiscount = CalculateDiscount( cartItem.DiscountGroupID, cartItem.Quantity, subtotalAmount );
                    totalDiscount += thisDiscount;
                }
                discountLines.Add( thisDiscount );
            }

            return totalDiscount;
        }

        /// <summary>
        /// For use if option quantity doesn't count
        /// </summary>
        private decimal CalculateUsingProductID( CartItemGroup cartItemGroup, WholesaleStatus wholesaleStatus, out IList<decimal> discountLines )
        {
            decimal totalDiscount = 0;
            // Holds the product IDs already discounted, so later lines of the same product are
            // skipped and get 0.
            ArrayList productIDList = new ArrayList();

            bool dupFound = false;

            discountLines = new List<decimal>();

            foreach ( ICartItem cartItem in cartItemGroup.CartItems )
            {
                decimal thisDiscount = 0;

                if ( !string.IsNullOrEmpty( cartItem.DiscountGroupID )
                    && cartItem.DiscountGroupID != "0" )
                {
                    if ( !SearchItemAlreadyCalculate( productIDList, cartItem.ProductID ) )
                    {
                        // The whole pooled discount goes on the first line of that product.
                        // Example: two lines of one product with quantities 3 and 4 are discounted
                        // as a quantity of 7, all on the first line, and the second line gets 0.
                        thisDiscount = CalculatePerProductID( cartItemGroup.CartItems, cartItem.ProductID, 
                            cartItem.DiscountGroupID, wholesaleStatus, out dupFound );
                        totalDiscount += thisDiscount;
                        // The current item is itself in CartItems, so dupFound is true whenever
                        // the search reaches it.
                        if ( dupFound )
                            productIDList.Add( cartItem.ProductID );
                    }                       
                }
                discountLines.Add( thisDiscount );
            }

            return totalDiscount;
        }

        private decimal CalculateFromRule( CartItemGroup cartItemGroup, WholesaleStatus wholesaleStatus, out IList<decimal> discountLines )
        {
            // A true value discounts each cart line separately; otherwise lines sharing a
            // ProductID are pooled.
            if( DataAccessContext.Configurations.GetBoolValue( "QuantityDiscountSeparateOption" ) )
                return CalculateSeparatedOption( cartItemGroup, wholesaleStatus, out discountLines );
            else
                return CalculateUsingProductID( cartItemGroup, wholesaleStatus, out discountLines );
        }

        private bool SearchItemAlreadyCalculate( System.Collections.ArrayList productIDlist, string productID )
        {
            // Linear search using ordinal string equality.
            foreach ( string productIDList in productIDlist )
            {
                if ( productID == productIDList )
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Calculate discount if quantity is combined from the same product.
        /// </summary>
        private decimal CalculatePerProductID( IList<ICartItem> cart, string productID, string discountGroupID, WholesaleStatus wholesaleStatus, out bool productIDDuplicated )
        {
            decimal total = 0;
            decimal subTotal = 0;
            int quantity = 0;
            productIDDuplicated = false;

            foreach ( ICartItem cartItem in cart )
            {             
                // Every line with this ProductID counts, whatever its own DiscountGroupID, but the
                // final discount uses the group passed in.
                if ( cartItem.ProductID == productID )
                {                   
                    // Each line checks its own group to decide whether option prices count toward
                    // the pooled subtotal.
                    if ( IsProductOptionDiscountable( cartItem.DiscountGroupID ) )
                        subTotal = cartItem.GetSubtotal( wholesaleStatus );
                    else
                        subTotal = cartItem.GetUnitPriceWithoutProductOption( wholesaleStatus ) * cartItem.Quantity;

                    productIDDuplicated = true;
                    quantity += cartItem.Quantity;
                    total += subTotal;
                }
            }
            return CalculateDiscount( discountGroupID, quantity, total );            
        }

        private bool IsProductOptionDiscountable( string discountGroupID )
        {
            DiscountGroup discountGroup = DataAccessContext.DiscountGroupRepository.GetOne( discountGroupID );
            // A null result makes option prices count; a NullDiscountGroup is not null and returns
            // its unset flag, which is false.
            if ( discountGroup != null )
                return discountGroup.ProductOptionDiscount;            
            
            return true;
        }

        public QuantityDiscountCalculator()
        {
        }

        /// <summary>
        /// The result depends only on the "IsDiscountAllCustomer" setting; customerID is not read.
        /// </summary>
        public bool IsDiscount( string customerID )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "IsDiscountAllCustomer" ) )
                return true;
            else
                return false;
        }

        public decimal GetDiscount( CartItemGroup cartItemGroup, WholesaleStatus wholesaleStatus, out IList<decimal> discountLine )
        {
            return CalculateFromRule( cartItemGroup, wholesaleStatus, out discountLine );
        }
    }
}
