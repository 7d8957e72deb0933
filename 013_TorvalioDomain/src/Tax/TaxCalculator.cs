/*
 * Computes the tax on a cart group at checkout. GetTax returns zero for tax-exempt checkouts, and
 * for wholesale customers unless wholesalers are configured as taxable. Otherwise it sums each
 * taxable item's subtotal times its tax-class rate for the shipping address. It then adds tax on
 * shipping plus handling when shipping is configured as taxable, and subtracts tax on the line
 * discounts when tax is applied after discount. Rates are fetched from tax classes by ID, and
 * class "0" means a zero rate.
 */
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;
using Torvalio.Domain;
using Torvalio.Domain.Configurations;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Users;
using Torvalio.Domain.Shipping;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.Tax
{
    public class TaxCalculator
    {
        #region Private

        private decimal GetShippingCostAmountWithTax( decimal shippingHandling, Address shippingAddress )
        {
            // Needs both the flag and a shipping tax class other than "0". For example, shipping
            // of 8 plus handling of 2 at 5 percent gives 10 × 5 / 100 = 0.50.
            if ( DataAccessContext.Configurations.GetBoolValue( "IsTaxableShippingCost" ) &&
                 DataAccessContext.Configurations.GetValue( "ShippingTaxClass" ) != "0" )
                return shippingHandling * ( decimal ) GetTaxRate( shippingAddress, DataAccessContext.Configurations.GetValue( "ShippingTaxClass" ) ) / 100;
            else
                return 0;
        }

        /// <summary>
        /// discountLines is read by cart index, so entry i must be the discount for item i, and
        /// every taxable item needs an entry. A null or empty list contributes nothing.
        /// </summary>
        private decimal GetDiscountableTaxAmount( CartItemGroup cartItemGroup, IList<decimal> discountLines, Address shippingAddress )
        {
            decimal discountableTaxAmount = 0;

            if ( DataAccessContext.Configurations.GetBoolValue( "TaxPriceAfterDiscount" ) )
            {
                for ( int i = 0;i < cartItemGroup.CartItems.Count;i++ )
                {
                    ICartItem cartItem = cartItemGroup.CartItems[i];
                    if ( cartItem.IsTaxable )
                    {
                        if ( discountLines != null && discountLines.Count > 0 )
                        {
                            // A discount of 4.00 on an item taxed at 10 percent lowers the tax by
                            // 0.40.
                            discountableTaxAmount += discountLines[i] * ( ( decimal ) GetTaxRate( shippingAddress, cartItem.TaxClassID ) / 100 );
                        }
                    }
                }
            }

            return discountableTaxAmount;
        }

        private decimal GetDiscountableAmount( decimal discount )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "TaxPriceAfterDiscount" ) )
                return discount;
            else
                return 0;
        }

        private decimal GetSubTotalTaxAmount( CartItemGroup cartItemGroup, Address shippingAddress, Customer customer )
        {
            WholesaleStatus wholesaleStatus = customer.GetWholesaleStatus();
            decimal amount = 0;

            foreach ( ICartItem cartItem in cartItemGroup.CartItems )
            {
                if ( cartItem.IsTaxable )
                {
                    // Rates are percentages divided by 100, so a subtotal of 50.00 at 8 percent
                    // adds 4.00.
                    amount += cartItem.GetSubtotal( wholesaleStatus ) * ( ( decimal ) GetTaxRate( shippingAddress, cartItem.TaxClassID ) / 100 );
                }
            }

            return amount;
        }

        private decimal GetTaxableSubtotal( decimal subtotal )
        {
            if ( !DataAccessContext.Configurations.GetBoolValue( "TaxIncludedInPrice" ) )
                return subtotal;
            else
                return 0;
        }

        /* Get total of line item taxable amount which the taxClass does not equal to 0
         * discountLines can be null, if the discount type is not Line Item
         */
        private decimal GetNonLineItemTaxableAmount( CartItemGroup cartItemGroup, IList<decimal> discountLines, decimal shippingCost, decimal handlingFee, Address shippingAddress, Customer customer )
        {
            // The result is item tax plus shipping tax minus discount tax, and no rounding happens
            // here.
            return GetSubTotalTaxAmount( cartItemGroup, shippingAddress, customer ) + GetShippingCostAmountWithTax( shippingCost + handlingFee, shippingAddress ) - GetDiscountableTaxAmount( cartItemGroup, discountLines, shippingAddress );
        }

        /* Get total line item taxable which the taxClass does not equal to 0.
         */
        private decimal GetTaxableSubtotal( CartItemGroup cartItemGroup, Customer customer )
        {
            WholesaleStatus wholesaleStatus = customer.GetWholesaleStatus( DataAccessContext.Configurations );

            decimal amount = 0;

            foreach ( ICartItem cartItem in cartItemGroup.CartItems )
            {
                if ( cartItem.TaxClassID != "0" )
                    amount += cartItem.GetSubtotal( wholesaleStatus );
            }

            return amount;
        }

        /* Get total of only line item that included tax in checkout
         */
        private decimal GetTotalLineItemTax( Customer customer, CartItemGroup cartItemGroup )
        {
            decimal total = 0;
            foreach ( ICartItem cartItem in cartItemGroup.CartItems )
            {
                if ( cartItem.TaxClassID != "0" )
                {
                    total += cartItem.GetCheckoutIncludedTaxAmount( customer.GetWholesaleStatus( DataAccessContext.Configurations ) );
                }
            }

            return total;
        }
        #endregion

        public TaxCalculator()
        {

        }

        public decimal GetTax( CartItemGroup cartItemGroup, CheckoutDetails checkoutDetails, Customer customer, IList<decimal> discountLines, decimal shippingCost, decimal handlingFee )
        {
            // Exemption is checked first, so an exempt checkout never touches tax classes.
            if ( checkoutDetails.IsTaxExempt )
                return 0;

            if ( customer.IsWholesale && !DataAccessContext.Configurations.GetBoolValue( "IsTaxableWholesaler" ) )
                return 0;

            return GetNonLineItemTaxableAmount( cartItemGroup, discountLines, shippingCost, handlingFee, checkoutDetails.ShippingAddress, customer );
        }

        public double GetTaxRate( Torvalio.Base.Domain.Address shippingAddress, string taxClassID )
        {
            // Class "0" short-circuits to a zero rate without a repository lookup.
            if ( taxClassID == "0" )
                return 0;

            TaxClass taxClass = DataAccessContext.TaxClassRepository.GetOne( taxClassID );
            // The tax class chooses the rate for the address, and callers treat it as a
            // percentage.
            return taxClass.GetTaxRate( shippingAddress );
        }
    }
}
