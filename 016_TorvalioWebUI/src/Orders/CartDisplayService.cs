/*
 * Builds the recurring-order tooltip shown at checkout. GetCheckoutTooltipBody computes two
 * amounts with OrderCalculator: one over the whole item group, passed on as the trial amount, and
 * one over the group's regular recurring form. The text builders then write a fixed header and one
 * labelled line for each positive charge. The bracketed [$...] tokens are written as they stand;
 * no text is put in their place here.
 */
using System.Text;
using Torvalio.Deluxe.Domain.Orders;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Users;

namespace Torvalio.WebUI.Orders
{
    public class CartDisplayService
    {
        /// <summary>
        /// Returns an empty string when the item has no trial cycles, so the text holds only
        /// regular charges; otherwise a blank line ends the trial block.
        /// </summary>
        private string GenerateTrialOrderAmountText( Currency currency, OrderAmount trialOrderAmount, int recurringNumberOfTrialCycles )
        {
            var trialOrderAmountText = new StringBuilder();

            if (recurringNumberOfTrialCycles > 0)
            {
                // Each charge appears only when it is positive, so a trial with no discount,
                // shipping, handling or tax still gives just the blank line.
                if (trialOrderAmount.Discount > 0)
                    trialOrderAmountText.AppendFormat(
                        "[$TrialDiscountLabel] {0}\n", currency.FormatPrice( trialOrderAmount.Discount ) );
                if (trialOrderAmount.ShippingCost > 0)
                    trialOrderAmountText.AppendFormat(
                        "[$TrialShippingCostLabel] {0}\n", currency.FormatPrice( trialOrderAmount.ShippingCost ) );
                if (trialOrderAmount.HandlingFee > 0)
                    trialOrderAmountText.AppendFormat(
                        "[$TrialHandlingFeeLabel] {0}\n", currency.FormatPrice( trialOrderAmount.HandlingFee ) );
                if (trialOrderAmount.Tax > 0)
                    trialOrderAmountText.AppendFormat(
                        "[$TrialTaxLabel] {0}\n", currency.FormatPrice( trialOrderAmount.Tax ) );

                trialOrderAmountText.AppendLine();
            }

            return trialOrderAmountText.ToString();
        }

        /// <summary>
        /// Same layout as the trial block but with no cycle check and no closing blank line; when
        /// every amount is zero the result is an empty string.
        /// </summary>
        private string GenerateRegularOrderAmountText( Currency currency, OrderAmount regularOrderAmount )
        {
            var regularOrderAmountText = new StringBuilder();

            if (regularOrderAmount.Discount > 0)
                regularOrderAmountText.AppendFormat(
                    "[$RegularDiscountLabel] {0}\n", currency.FormatPrice( regularOrderAmount.Discount ) );
            if (regularOrderAmount.ShippingCost > 0)
                regularOrderAmountText.AppendFormat(
                    "[$RegularShippingCostLabel] {0}\n", currency.FormatPrice( regularOrderAmount.ShippingCost ) );
            if (regularOrderAmount.HandlingFee > 0)
                regularOrderAmountText.AppendFormat(
                    "[$RegularHandlingFeeLabel] {0}\n", currency.FormatPrice( regularOrderAmount.HandlingFee ) );
            if (regularOrderAmount.Tax > 0)
                regularOrderAmountText.AppendFormat(
                    "[$RegularTaxLabel] {0}\n", currency.FormatPrice( regularOrderAmount.Tax ) );

            return regularOrderAmountText.ToString();
        }

        /// <summary>
        /// Writes the two header tokens and a blank line first, then the trial charges, then the
        /// regular charges.
        /// </summary>
        private string GenerateRecurringOrderDescriptionString(
            ICartItem item,
            OrderAmount regularOrderAmount,
            OrderAmount trialOrderAmount,
            Currency currency )
        {
            var sb = new StringBuilder();

            sb.AppendLine( "[$RecurringProductDescription]" );
            sb.AppendLine( "[$RecurringOrderPriceDescription]" );
            sb.AppendLine();

            sb.Append( GenerateTrialOrderAmountText(
                currency, trialOrderAmount, item.RecurringNumberOfTrialCycles ) );
            sb.Append( GenerateRegularOrderAmountText(
                currency, regularOrderAmount ) );

            return sb.ToString();
        }

        public string GetCheckoutTooltipMainText()
        {
            // Fixed token; unlike the body, it does not depend on the cart.
            return "[$RecurringTooltipMainText]";
        }

        public string GetCheckoutTooltipBody(
                            CheckoutDetails checkout,
                            CartItemGroup cartItemGroup,
                            Customer customer,
                            Currency currency )
        {
            var calculator = new OrderCalculator();
            // The full group's amount, with promotion shipping and tax added, is what becomes the
            // trial amount below.
            OrderAmount orderAmount = calculator
                .Calculate( checkout, cartItemGroup, customer, 0 )
                    .Add( CartItemPromotion.CalculatePromotionShippingAndTax(
                        checkout, cartItemGroup, customer ) );

            // The regular amount also adds promotion shipping and tax calculated on the full
            // group, not on the regular recurring group.
            OrderAmount regularOrderAmount = calculator
                .Calculate( checkout, cartItemGroup.CreateRegularRecurringGroup(), customer, 0 )
                    .Add( CartItemPromotion.CalculatePromotionShippingAndTax(
                        checkout, cartItemGroup, customer ) );

            // Only this first item's trial-cycle count decides whether trial charges appear in the
            // text.
            ICartItem item = cartItemGroup.CartItems[0];

            return GenerateRecurringOrderDescriptionString(
                item,
                regularOrderAmount,
                orderAmount,
                currency );
        }
    }
}
