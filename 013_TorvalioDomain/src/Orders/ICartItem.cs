/*
 * Describes one line in a shopping cart as seen by pricing, shipping, tax and display code. Most
 * members are read-only; only entered price, its flag, quantity and the subscription flag are
 * settable. Each price method takes a WholesaleStatus, so one item yields different amounts per
 * buyer status. Recurring, kit, gift and promotion details sit on the item itself.
 */
using Torvalio.Domain.Products;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.Orders
{
    public interface ICartItem
    {
        bool IsNull{get;}

        string CartItemID { get; }
        string CartID { get; }
        Product Product { get; }
        string ProductID { get; }
        bool IsCustomPrice { get; }
        decimal ProductCustomPrice { get; }
        /// <summary>
        /// Settable, unlike ProductCustomPrice above, so callers can store a buyer-entered price on
        /// the item.
        /// </summary>
        decimal EnteredPrice { get; set; }
        bool IsEnterPrice { get; set; }
        int Quantity { get; set; }
        bool FixedShipping { get; }
        bool IsDownloadable { get; }
        bool IsSubscriptionable { get; set; }
        double UnitWeight { get; }
        string DiscountGroupID { get; }
        string OptionCombinationID { get; }
        bool IsGiftCertificate { get; }
        CartItemGiftDetails GiftDetails { get; }
        decimal GiftPrice { get; }
        OptionItemValueCollection Options { get; }

        bool IsTaxable { get; }
        string TaxClassID { get; }

        /// <summary>
        /// The recurring members together describe a billing schedule: an interval count, its unit
        /// as text, the number of cycles and the number of trial cycles.
        /// </summary>
        bool IsRecurring { get; }
        int RecurringInterval { get; }
        string RecurringIntervalUnit { get; }
        int RecurringNumberOfCycles { get; }
        int RecurringNumberOfTrialCycles { get; }

        bool IsProductKit { get; }

        ProductKitItemValueCollection ProductKits { get; }

        bool IsPromotion { get; }
        /// <summary>
        /// The name methods take a culture and a currency; the order variant also takes an
        /// OrderAmountPackage.
        /// </summary>
        string GetName( Culture culture, Currency currency );
        string GetNameByStoreID( Culture culture, Currency currency, string storeID );
        string GetOrderItemName( Culture culture, Currency currency, OrderAmountPackage orderAmountPackage );

        /// <summary>
        /// Returns one text and hands back a second through mainText, which must be assigned on
        /// normal return.
        /// </summary>
        string GetPreCheckoutTooltip( Currency currency, WholesaleStatus wholesaleStatus, out string mainText );
        /// <summary>
        /// This overload also takes recurring tooltip texts and a store ID.
        /// </summary>
        string GetPreCheckoutTooltip( Currency currency, WholesaleStatus wholesaleStatus, string recurringTooltipMainText,
            string recurringProductDescription, string recurringShoppingCartWarning, string storeID, out string mainText );

        decimal GetShoppingCartUnitPrice( WholesaleStatus wholesaleStatus );
        decimal GetCheckoutUnitPrice( WholesaleStatus wholesaleStatus );
        decimal GetUnitPriceWithoutProductOption( WholesaleStatus wholesaleStatus );
        decimal GetCheckoutIncludedTaxAmount( WholesaleStatus wholesaleStatus );

        /// <summary>
        /// The recurring price is split into regular and trial amounts, matching the trial cycle
        /// count above.
        /// </summary>
        decimal GetRecurringRegularUnitPrice( WholesaleStatus wholesaleStatus );
        decimal GetRecurringRegularUnitPrice( WholesaleStatus wholesaleStatus, string storeID );
        decimal GetRecurringTrialUnitPrice( WholesaleStatus wholesaleStatus );

        /// <summary>
        /// Subtotals come in a plain and an included-tax form, each per WholesaleStatus.
        /// </summary>
        decimal GetSubtotal( WholesaleStatus wholesaleStatus );
        decimal GetSubtotalIncludedTax( WholesaleStatus wholesaleStatus );

        bool IsShippable();

        bool ValidateReferredObjects();
    }
}
