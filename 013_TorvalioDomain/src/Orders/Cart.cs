/*
 * Models a shopping cart whose lines are loaded lazily from the cart item repository by cart ID
 * and then edited in memory. Add and update calls follow one path: a FindItemInCart overload looks
 * for a line matching product, options and either gift details and prices or kit contents. The new
 * total quantity is then computed, and an UpdateQuantity overload sets that quantity, removes the
 * line when the total is not positive, or appends a new CartItem or CartItemProductKit when
 * nothing matched. Query methods sum quantities, subtotals and weight, test line flags for
 * shipping and recurring rules, and compute recurring billing dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvalio.Base.Domain;
using Torvalio.Domain.Products;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.Orders
{
    /// <summary>
    /// A new cart starts with a fresh GUID as its ID and the current time as create and update
    /// dates. Its lines are not loaded until CartItems is first read.
    /// </summary>
    public class Cart
    {
        /// <summary>
        /// Returns the shared NullCart instance, so code can hold a cart reference and test IsNull
        /// instead of comparing with null.
        /// </summary>
        public static Cart Null
        {
            get { return NullCart.Instance; }
        }

        /// <summary>
        /// A regular cart reports false; the property is virtual so a subclass can report
        /// otherwise.
        /// </summary>
        public virtual bool IsNull
        {
            get { return false; }
        }

        #region Private Methods

        /// <summary>
        /// Match rule for ordinary lines: product ID, options, gift details, custom price and
        /// entered price must all be equal. The same product with another option set or price
        /// therefore becomes a separate line. Equals is called on the item's own option and
        /// gift-detail values, so those must not be null.
        /// </summary>
        private bool CompareCartItem( ICartItem item, string productID, OptionItemValueCollection options,
             CartItemGiftDetails giftDetails, decimal productCustomPrice, decimal EnteredPrice )
        {
            if (item.ProductID == productID &&
                item.Options.Equals( options ) &&
                item.GiftDetails.Equals( giftDetails ) &&
                item.ProductCustomPrice.Equals( productCustomPrice ) &&
                item.EnteredPrice.Equals( EnteredPrice )
                )
                return true;

            return false;
        }

        /// <summary>
        /// Kit match that also requires an equal custom price; gift details and entered price are
        /// not compared.
        /// </summary>
        private bool CompareCartItem( ICartItem item, string productID, OptionItemValueCollection options,
             ProductKitItemValueCollection productKits, decimal productCustomPrice )
        {
            if (item.ProductID == productID &&
                item.ProductKits.Equals( productKits ) && item.Options.Equals( options )
                && item.ProductCustomPrice.Equals( productCustomPrice )
                )
                return true;

            return false;
        }

        /// <summary>
        /// Kit match on product, options and kit contents only, so kit lines that differ only in
        /// custom price all match here.
        /// </summary>
        private bool CompareCartItem( ICartItem item, string productID, OptionItemValueCollection options,
             ProductKitItemValueCollection productKits )
        {
            if (item.ProductID == productID &&
                item.Options.Equals( options )
                && item.ProductKits.Equals( productKits )
                )
                return true;

            return false;
        }

        /// <summary>
        /// Removes the line from the in-memory list and reports Deleted; a null item changes
        /// nothing and reports None.
        /// </summary>
        private UpdateResult DeleteItem( ICartItem item )
        {
            if (item != null)
            {
                CartItems.Remove( item );

                return UpdateResult.Deleted;
            }
            else
                return UpdateResult.None;
        }

        /// <summary>
        /// Used by the update-by-ID path: a found line, or a zero quantity, goes to
        /// UpdateQuantity(item, quantity). Otherwise a new CartItem with the given options and gift
        /// details is appended.
        /// </summary>
        private UpdateResult UpdateQuantity( ICartItem item, Product product,
            int quantity, OptionItemValueCollection optionItemCollection,
            CartItemGiftDetails giftDetails, string giftRegistryItemID )
        {
            if (quantity == 0 || item != null)
            {
                return UpdateQuantity( item, quantity );
            }
            else
            {

                ICartItem newItem = new CartItem( CartID, product, quantity, optionItemCollection, giftDetails );
                CartItems.Add( newItem );
                return UpdateResult.Created;
            }
        }

        /// <summary>
        /// Supplies a custom price of 0 and no subscription flag.
        /// </summary>
        private UpdateResult UpdateQuantity( ICartItem item, Product product,
            int quantity, OptionItemValueCollection optionItemCollection, CartItemGiftDetails giftDetails )
        {
            return UpdateQuantity( item, product, quantity, optionItemCollection, giftDetails, 0, false );
        }

        /// <summary>
        /// Supplies an entered price of 0, which the full overload treats as no entered price.
        /// </summary>
        private UpdateResult UpdateQuantity( ICartItem item, Product product,
            int quantity, OptionItemValueCollection optionItemCollection, CartItemGiftDetails giftDetails,
            decimal productCustomPrice, bool isSubscriptionable )
        {
            return UpdateQuantity( item, product, quantity, optionItemCollection,
                giftDetails, productCustomPrice, 0, isSubscriptionable );
        }
        /// <summary>
        /// Core create-or-update path for ordinary lines. An existing line, or a zero quantity, is
        /// handed to UpdateQuantity(item, quantity); otherwise a new line is built and appended.
        /// </summary>
        private UpdateResult UpdateQuantity( ICartItem item, Product product, int quantity, OptionItemValueCollection optionItemCollection,
            CartItemGiftDetails giftDetails, decimal productCustomPrice, decimal EnteredPrice, bool isSubscriptionable )
        {

            CartItem newItem;
            if (quantity == 0 || item != null)
            {
                return UpdateQuantity( item, quantity );
            }
            else
            {
                // Custom-price products get a line built from the custom price and no gift
                // details; other products get the gift details instead.
                if (product.IsCustomPrice == true)
                {
                    newItem = new CartItem( CartID, product, quantity, optionItemCollection, productCustomPrice );
                }
                else
                {
                    newItem = new CartItem( CartID, product, quantity, optionItemCollection, giftDetails );
                    // Zero means no entered price, so only a nonzero amount is stored and flagged
                    // through IsEnterPrice.
                    if (EnteredPrice != 0)
                    {
                        newItem.EnteredPrice = EnteredPrice;
                        newItem.IsEnterPrice = true;
                    }
                }
                // The subscription flag is set only on newly created lines; an existing line keeps
                // its flag when its quantity changes.
                newItem.IsSubscriptionable = isSubscriptionable;
                CartItems.Add( newItem as ICartItem );
                return UpdateResult.Created;
            }
        }

        /// <summary>
        /// Counts units of a product held inside kits: each kit line adds component quantity times
        /// the kit line's quantity. A kit line of quantity 3 holding 2 of the product contributes
        /// 6.
        /// </summary>
        private int FindSubProductAmountInProductKit( string productID )
        {
            int prdAmount = 0;
            foreach (ICartItem item in CartItems)
            {
                if (item.IsProductKit)
                {
                    foreach(ProductKitItemValue productKit in item.ProductKits)
                    {
                        if (productID == productKit.ProductID)
                            prdAmount += productKit.Quantity * item.Quantity;
                    }
                }
            }
            return prdAmount;
        }

        /// <summary>
        /// Maps a unit name to a plural label by exact, case-sensitive comparison; any other value,
        /// such as "Week" or "day", yields an empty string.
        /// </summary>
        private string RecurringUnitConvert( String recurringUnit )
        {
            if( recurringUnit == "Day" )
                return "day(s)";
            else if( recurringUnit == "Month" )
                return "month(s)";
            else if( recurringUnit == "Year" )
                return "year(s)";
            else
                return "";
        }

        /// <summary>
        /// Returns the date of the last billing cycle counted from today. Paid and trial cycles are
        /// added together, and the first cycle falls on today, so interval times (cycles minus 1)
        /// units are added. With interval 2, unit "Month", 3 cycles and 1 trial cycle, the result
        /// is today plus 6 months.
        /// </summary>
        protected DateTime CalcuateEndDate(
            int recurringInterval, string recurringIntervalUnit, int recurringIntervalNumberOfCycle, int recurringIntervalNumberOfTrialCycle )
        {
            DateTime result = DateTime.Today;

            int cycle = recurringIntervalNumberOfCycle + recurringIntervalNumberOfTrialCycle;
            // The unit is lowercased, so "Month" and "month" both match; any unit other than day,
            // week, month or year reaches the throw below.
            switch( recurringIntervalUnit.ToLower() )
            {
                case "day":
                    return result.AddDays( recurringInterval * ( cycle - 1 ) );
                case "week":
                    return result.AddDays( recurringInterval * 7 * ( cycle - 1 ) );
                case "month":
                    return result.AddMonths( recurringInterval * ( cycle - 1 ) );
                case "year":
                    return result.AddYears( recurringInterval * ( cycle - 1 ) );
            }
            throw new Exception( "Unknow period unit: " + recurringIntervalUnit );
        }

        #endregion

        /// <summary>
        /// Outcome of a quantity change, returned by the UpdateQuantity and DeleteItem overloads.
        /// </summary>
        public enum UpdateResult
        {
            None,
            Created,
            Updated,
            Deleted,
        }

        /// <summary>
        /// Each new cart gets a fresh GUID string as its ID until CartID is assigned.
        /// </summary>
        private String _cartID = Guid.NewGuid().ToString();
        private DateTime _createDate = DateTime.Now;
        private DateTime _updateDate = DateTime.Now;

        /// <summary>
        /// Null until CartItems is first read; after that it caches the list, so a later change to
        /// CartID does not reload lines.
        /// </summary>
        private IEntityList<ICartItem> _cartItems;

        #region Public Properties

        public String CartID
        {
            get { return _cartID.ToString(); }
            set { _cartID = value; }
        }

        public DateTime CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; }
        }

        public DateTime UpdateDate
        {
            get { return _updateDate; }
            set { _updateDate = value; }
        }

        /// <summary>
        /// Loads lines for the current CartID on first access and then returns the same list, which
        /// every add, update and delete in this class edits in place. CartID must be set before
        /// this property is first read.
        /// </summary>
        public IEntityList<ICartItem> CartItems
        {
            get
            {
                if (_cartItems == null)
                    _cartItems = new EntityList<ICartItem>( DataAccessContext.CartItemRepository.GetAllByCartID( CartID ) );

                return _cartItems;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Matches only lines whose entered price equals zero.
        /// </summary>
        public ICartItem FindItemInCart( string productID, OptionItemValueCollection options,
            CartItemGiftDetails giftDetails, decimal productCustomPrice )
        {
            return FindItemInCart( productID, options, giftDetails, productCustomPrice, 0.0M );
        }

        /// <summary>
        /// Linear scan returning the first line that matches on all five fields, or null.
        /// </summary>
        public ICartItem FindItemInCart( string productID, OptionItemValueCollection options,
            CartItemGiftDetails giftDetails, decimal productCustomPrice, decimal EnteredPrice )
        {
            foreach (ICartItem item in CartItems)
            {
                if (CompareCartItem( item, productID, options, giftDetails, productCustomPrice, EnteredPrice ))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Kit lookup that ignores price; first match or null.
        /// </summary>
        public ICartItem FindItemInCart( string productID, OptionItemValueCollection options,
            ProductKitItemValueCollection productKits )
        {
            foreach (ICartItem item in CartItems)
            {
                if (CompareCartItem( item, productID, options, productKits ))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Kit lookup that also requires an equal custom price.
        /// </summary>
        public ICartItem FindItemInCart( string productID, OptionItemValueCollection options, 
            ProductKitItemValueCollection productKits, decimal productCustomPrice )
        {
            foreach (ICartItem item in CartItems)
            {
                if (CompareCartItem( item, productID, options, productKits, productCustomPrice ))
                {
                    return item;
                }
            }
            return null;
        }


        /// <summary>
        /// Lookup by the line's own ID; null when absent.
        /// </summary>
        public ICartItem FindItemInCart( string cartItemID )
        {
            foreach (ICartItem item in CartItems)
            {
                if (item.CartItemID == cartItemID)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Quantity of the matching line, or 0 when none matches; AddItem builds its new total from
        /// this.
        /// </summary>
        public int GetCurrentQuantity( string productID, OptionItemValueCollection optionItemIDs,
            CartItemGiftDetails giftDetails, decimal productCustomPrice )
        {
            ICartItem item = FindItemInCart(
                productID, optionItemIDs,
                giftDetails, productCustomPrice );

            if (item != null)
                return item.Quantity;
            else
                return 0;
        }

        /// <summary>
        /// Same as above, but the entered price is part of the match; AddItemByAdmin relies on
        /// this.
        /// </summary>
        public int GetCurrentQuantity( string productID, OptionItemValueCollection optionItemIDs,
            CartItemGiftDetails giftDetails, decimal productCustomPrice, decimal EnteredPrice )
        {
            ICartItem item = FindItemInCart(
                productID, optionItemIDs,
                giftDetails, productCustomPrice, EnteredPrice);

            if (item != null)
                return item.Quantity;
            else
                return 0;
        }

        
        /// <summary>
        /// Kit variant that ignores price.
        /// </summary>
        public int GetCurrentQuantity( string productID, OptionItemValueCollection optionItemIDs,
            ProductKitItemValueCollection valueCollection )
        {
            ICartItem item = FindItemInCart(
                productID, optionItemIDs,
                valueCollection );

            if (item != null)
                return item.Quantity;
            else
                return 0;
        }

        public int GetCurrentQuantity( string productID, OptionItemValueCollection optionItemIDs,
            ProductKitItemValueCollection valueCollection, decimal productCustomPrice )
        {
            ICartItem item = FindItemInCart(
                productID, optionItemIDs,
                valueCollection, productCustomPrice );

            if (item != null)
                return item.Quantity;
            else
                return 0;
        }

        /// <summary>
        /// Finds the line by product, options, gift details and custom price, with entered price
        /// zero. It then sets the line's quantity to the given total rather than adding to it,
        /// creating or removing the line as needed.
        /// </summary>
        public UpdateResult UpdateQuantity( Product product,
            int quantity, OptionItemValueCollection optionItemCollection,
            CartItemGiftDetails giftDetails, decimal productCustomPrice, bool isSubscriptionable )
        {
            ICartItem item = FindItemInCart(
                product.ProductID, optionItemCollection,
                giftDetails, productCustomPrice );

            return UpdateQuantity( item, product, quantity, optionItemCollection,
                giftDetails, productCustomPrice, isSubscriptionable );
        }

        /// <summary>
        /// Variant whose match and whose newly created line both carry the entered price.
        /// </summary>
        public UpdateResult UpdateQuantity( Product product,
            int quantity, OptionItemValueCollection optionItemCollection,
            CartItemGiftDetails giftDetails, decimal productCustomPrice, decimal EnteredPrice, bool isSubscriptionable )
        {
            ICartItem item = FindItemInCart(
                product.ProductID, optionItemCollection,
                giftDetails, productCustomPrice, EnteredPrice );

            return UpdateQuantity( item, product, quantity, optionItemCollection,
                giftDetails, productCustomPrice, EnteredPrice, isSubscriptionable);
        }

        /// <summary>
        /// Kit path with custom price. An existing kit line's quantity is set, and the line is
        /// removed when the quantity is zero or less. When no line matches, a new
        /// CartItemProductKit is appended.
        /// </summary>
        public UpdateResult UpdateQuantity( Product product,
            int quantity, OptionItemValueCollection optionItemCollection,
            ProductKitItemValueCollection valueCollection, decimal productCustomPrice )
        {
            ICartItem item = FindItemInCart(
                product.ProductID, optionItemCollection,
                valueCollection, productCustomPrice );

            // A zero quantity with no matching line still goes to the item-level overload, which
            // reports Deleted without removing anything.
            if (quantity == 0 || item != null)
            {
                return UpdateQuantity( item, quantity );
            }
            else
            {

                CartItemProductKit newItem = new CartItemProductKit(CartID, product, optionItemCollection, valueCollection, quantity, productCustomPrice );
                CartItems.Add( newItem as ICartItem );
                return UpdateResult.Created;
            }
        }

        /// <summary>
        /// Kit path without custom price; the match ignores price.
        /// </summary>
        public UpdateResult UpdateQuantity( Product product,
            int quantity, OptionItemValueCollection optionItemCollection,
            ProductKitItemValueCollection valueCollection )
        {
            ICartItem item = FindItemInCart(
                product.ProductID, optionItemCollection,
                valueCollection );

            if (quantity == 0 || item != null)
            {
                return UpdateQuantity( item, quantity );
            }
            else
            {
                CartItemProductKit newItem = new CartItemProductKit(CartID, product, optionItemCollection, valueCollection, quantity );
                CartItems.Add( newItem as ICartItem );
                return UpdateResult.Created;
            }
        }

      

        /// <summary>
        /// Finds the next billing date after today by stepping k from 1 to the cycle count and
        /// testing startDate plus interval times k units. Each candidate is computed from
        /// startDate, not from the previous candidate, so month and year steps keep the start's day
        /// of month where the target month allows it.
        /// </summary>
        public DateTime CalcuateRecurringNextPayment( DateTime startDate, int recurringInterval, string recurringIntervalUnit,
            int recurringIntervalNumberOfCycle )
        {
            DateTime result = DateTime.Today;
            int addInterval = 1;
            // Example: a start 10 days before today with a 3-day interval gives candidates 7, 4
            // and 1 days ago, then 2 days ahead. That last one is returned on the fourth step if
            // the cycle count is at least 4.
            for (int i = 1; i <= recurringIntervalNumberOfCycle; ++i )
            {
                int days = 0;
                // The unit is lowercased. An unknown unit matches no case, so result stays today,
                // and today is returned after the loop.
                switch (recurringIntervalUnit.ToLower())
                {
                    case "day":
                        days = recurringInterval * addInterval;
                        result = startDate.AddDays( days );

                        if (result > DateTime.Today)
                        {
                            return result;
                        }
                        break;
          
                    case "week":
                        days = recurringInterval * 7 * addInterval;
                        result = startDate.AddDays( days );
                        if (result > DateTime.Today)
                            return result;
                        break;
                    case "month":
                        days = recurringInterval * addInterval;
                        result = startDate.AddMonths(days);
                        if (result > DateTime.Today)
                            return result;
                        break;
                    case "year":
                        days = recurringInterval * addInterval;
                        result = startDate.AddYears( days );
                        if (result > DateTime.Today)
                            return result;
                        break;
                }

                addInterval++;
            }
            // Reached when no candidate is later than today: returns the last candidate tried, or
            // today when the cycle count is zero or less.
            return  result;
        }

        /// <summary>
        /// Appends the given line as is, without merging it into a matching line.
        /// </summary>
        public void AddItem( ICartItem cartItem )
        {
            CartItems.Add( cartItem );
        }

        /// <summary>
        /// The overloads below fill missing arguments with the Null option and gift-detail objects,
        /// a custom price of 0 and no subscription flag. They then call the full AddItem.
        /// </summary>
        public void AddItem( Product product, int quantity )
        {
            AddItem( product, quantity, OptionItemValueCollection.Null, CartItemGiftDetails.Null, 0, false );
        }

        public void AddItem( Product product, int quantity, bool isSubscriptionable )
        {
            AddItem( product, quantity, OptionItemValueCollection.Null, CartItemGiftDetails.Null, 0, isSubscriptionable );
        }

        public void AddItem( Product product, int quantity, OptionItemValueCollection optionItemCollection )
        {
            AddItem( product, quantity, optionItemCollection, CartItemGiftDetails.Null, 0, false );
        }

        public void AddItem( Product product, int quantity, CartItemGiftDetails giftDetails, bool isSubscriptionable )
        {
            AddItem( product, quantity, OptionItemValueCollection.Null, giftDetails, 0, isSubscriptionable );
        }

        public void AddItem( Product product, int quantity, decimal productCustomPrice, bool isSubscriptionable )
        {
            AddItem( product, quantity, OptionItemValueCollection.Null, CartItemGiftDetails.Null, productCustomPrice, isSubscriptionable );
        }

        public void AddItem( Product product, int quantity, OptionItemValueCollection optionItemCollection, decimal productCustomPrice )
        {
            AddItem( product, quantity, optionItemCollection, CartItemGiftDetails.Null, productCustomPrice, false );
        }

        public void AddItem( Product product, int quantity, OptionItemValueCollection optionItemCollection, CartItemGiftDetails giftDetails )
        {
            AddItem( product, quantity, optionItemCollection, giftDetails, 0, false );
        }

        /// <summary>
        /// Adds to a matching line rather than creating a duplicate. The current quantity of the
        /// line matching product, options, gift details and custom price is read and the new amount
        /// added; 2 already in the cart plus 3 gives a total of 5, set through UpdateQuantity. A
        /// total of zero or less removes the existing line.
        /// </summary>
        public virtual void AddItem( Product product, int quantity, OptionItemValueCollection optionItemCollection, 
            CartItemGiftDetails giftDetails, decimal productCustomPrice, bool isSubscriptionable )
        {
            int curQuantity = GetCurrentQuantity(product.ProductID, optionItemCollection, giftDetails, productCustomPrice ) + quantity;

            UpdateQuantity( product, curQuantity, optionItemCollection, giftDetails, productCustomPrice, isSubscriptionable );

        }
        /// <summary>
        /// Same merge logic, but the entered price is part of the match and is stored on a new
        /// line, so lines with different entered prices stay separate.
        /// </summary>
        public virtual void AddItemByAdmin( Product product, int quantity, OptionItemValueCollection optionItemCollection,
            CartItemGiftDetails giftDetails, decimal productCustomPrice, decimal EnteredPrice, bool isSubscriptionable)
        {
            int curQuantity = GetCurrentQuantity( product.ProductID, optionItemCollection, giftDetails, productCustomPrice, EnteredPrice ) + quantity;

            UpdateQuantity( product, curQuantity, optionItemCollection, giftDetails, productCustomPrice, EnteredPrice, isSubscriptionable );
        }

        /// <summary>
        /// Merges into a kit line matching product, options, kit contents and custom price, or
        /// creates one.
        /// </summary>
        public virtual void AddProductKitItem( Product product, int quantity, OptionItemValueCollection optionItemCollection,
            ProductKitItemValueCollection productKitItemCollection, decimal productCustomPrice )
        {
            int curQuantity = GetCurrentQuantity( product.ProductID, optionItemCollection, productKitItemCollection, productCustomPrice ) + quantity;

            UpdateQuantity( product, curQuantity, optionItemCollection, productKitItemCollection, productCustomPrice );
        }

        /// <summary>
        /// Merges by product, options and kit contents only, regardless of price.
        /// </summary>
        public virtual void AddProductKitItem( Product product, int quantity, OptionItemValueCollection optionItemCollection, ProductKitItemValueCollection productKitItemCollection )
        {
            int curQuantity = GetCurrentQuantity( product.ProductID, optionItemCollection, productKitItemCollection ) + quantity;

            UpdateQuantity( product, curQuantity, optionItemCollection, productKitItemCollection );
        }

        /// <summary>
        /// Updates the line with the given ID. If the ID is not found and the quantity is nonzero,
        /// a new line is created from the other arguments instead.
        /// </summary>
        public UpdateResult UpdateQuantity( String cartItemID, Product product,
            int quantity, OptionItemValueCollection optionItemCollection,
            CartItemGiftDetails giftDetails, String giftRegistryItemID )
        {
            ICartItem item = FindItemInCart( cartItemID );

            return UpdateQuantity( item, product, quantity, optionItemCollection,
                giftDetails, giftRegistryItemID );
        }

        /// <summary>
        /// Goes through the core path with the given custom price and no subscription flag, so a
        /// custom-price product gets a custom-price line if one is created.
        /// </summary>
        public UpdateResult UpdateQuantity( String cartItemID, Product product,
            int quantity, OptionItemValueCollection optionItemCollection,
            CartItemGiftDetails giftDetails, decimal productCustomPrice )
        {
            ICartItem item = FindItemInCart( cartItemID );

            return UpdateQuantity( item, product, quantity,
                optionItemCollection,
                giftDetails, productCustomPrice, false );
        }

        /// <summary>
        /// Sets a positive quantity directly, in which case cartItem must not be null. Zero or a
        /// negative quantity removes the line and reports Deleted.
        /// </summary>
        public UpdateResult UpdateQuantity( ICartItem cartItem, int quantity )
        {
            if (quantity > 0)
            {
                cartItem.Quantity = quantity;
                return UpdateResult.Updated;
            }
            else
            {
                DeleteItem( cartItem );
                return UpdateResult.Deleted;
            }
        }

        /// <summary>
        /// Update by line ID; an unknown ID is passed on as null to the overload above.
        /// </summary>
        public UpdateResult UpdateQuantity( String cartItemID, int quantity )
        {
            ICartItem item = FindItemInCart( cartItemID );

            return UpdateQuantity( item, quantity );
        }

        /// <summary>
        /// Returns None when the ID is not in the cart.
        /// </summary>
        public UpdateResult DeleteItem( String cartItemID )
        {
            ICartItem item = FindItemInCart( cartItemID );

            return DeleteItem( item );
        }

        public ICartItem FindCartItemByID( String cartItemID )
        {
            return FindItemInCart( cartItemID );
        }

        /// <summary>
        /// Wraps a snapshot array of all lines in a CartItemGroup.
        /// </summary>
        public CartItemGroup GetAllCartItems()
        {
            return new CartItemGroup( GetCartItems() );
        }

        /// <summary>
        /// Copies the lines into a new array, so callers iterating the result are not affected by
        /// later adds or removals on CartItems.
        /// </summary>
        public ICartItem[] GetCartItems()
        {
            ICartItem[] items = new ICartItem[CartItems.Count];

            for (int i = 0; i < CartItems.Count; ++i)
            {
                items[i] = CartItems[i];
            }

            return items;
        }

        /// <summary>
        /// Snapshot, in cart order, of the lines whose IsRecurring flag is false.
        /// </summary>
        public ICartItem[] GetCartItemsWithoutRecurring()
        {
            int count = 0;
            System.Collections.ArrayList result = new System.Collections.ArrayList();
            foreach (ICartItem item in CartItems)
            {
                if (item.IsRecurring)
                {
                    count++;
                    continue;
                }
                result.Add( item );
            }

            ICartItem[] items = new ICartItem[result.Count];

            for (int i = 0; i < result.Count; ++i)
            {
                items[i] = (ICartItem)result[i];
            }

            return items;
        }

        /// <summary>
        /// Total units across all lines, not the number of lines.
        /// </summary>
        public int GetCurrentQuantity()
        {
            int result = 0;
            foreach (ICartItem item in CartItems)
            {
                result += item.Quantity;
            }
            return result;
        }

        /// <summary>
        /// True if any line is flagged subscriptionable; false for an empty cart.
        /// </summary>
        public bool ContainsSubscriptionProduct()
        {
            foreach (ICartItem item in CartItems)
            {
                if (item.IsSubscriptionable)
                    return true;
            }
            return false;
        }
        public bool ContainsRecurringProduct()
        {
            foreach (ICartItem item in CartItems)
            {
                if (item.IsRecurring)
                    return true;
            }
            return false;
        }

        public bool ContainsNonRecurringProduct()
        {
            foreach (ICartItem item in CartItems)
            {
                if (!item.IsRecurring)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Decides from the first non-promotion line only: returns that line's product
        /// free-shipping flag. It returns false when the cart is empty or holds only promotion
        /// lines.
        /// </summary>
        public bool ContainsFreeShippingCostProduct()
        {
            foreach (ICartItem item in CartItems)
            {
                if (!item.IsPromotion)
                    return item.Product.FreeShippingCost;
            }
            return false;
        }

        /// <summary>
        /// Keeps free-shipping and normal products apart. An empty cart accepts any product;
        /// otherwise the product's FreeShippingCost must equal the cart's, as reported by
        /// ContainsFreeShippingCostProduct.
        /// </summary>
        public bool CheckCanAddItemToCart( Product item )
        {
            if (CartItems.Count <= 0)
                return true;

            //     free shipping, free shipping - add, 
            if (ContainsFreeShippingCostProduct() && item.FreeShippingCost)
                return true;

            //     normal, normal - add,
            if (!ContainsFreeShippingCostProduct() && !item.FreeShippingCost)
                return true;

            //     normal, free shipping - not add
            //     free shipping normal - not add,
            return false;
        }

        /// <summary>
        /// Each line whose product is recurring becomes its own one-item group, in cart order, and
        /// all other lines go into one shared group appended last. An empty cart yields an empty
        /// list, and a cart with no recurring lines yields a single group.
        /// </summary>
        public IList<CartItemGroup> SeparateCartItemGroups()
        {
            IList<CartItemGroup> itemsCollection = new List<CartItemGroup>();
            IList<ICartItem> generalProduct = new List<ICartItem>(); // create a set to contain each group

            foreach (ICartItem item in GetCartItems())
            {
                if (item.Product.IsRecurring == false)
                {
                    // if the cart item is not recurring, put it in the general set
                    generalProduct.Add( item );
                }
                else
                {
                    // otherwise make new set for just each cart item
                    ICartItem[] items = new ICartItem[] { item };
                    CartItemGroup itemGroup = new CartItemGroup(items);
                    itemsCollection.Add( itemGroup );
                }
            }

            // put the general set last
            if (generalProduct.Count > 0)
                itemsCollection.Add( new CartItemGroup( generalProduct ) );

            return itemsCollection;
        }

        /// <summary>
        /// Counts lines, not units, whose product is recurring; this reads Product.IsRecurring,
        /// while GetCartItemsWithoutRecurring reads the line's own IsRecurring.
        /// </summary>
        public int NumberOfRecurringProduct()
        {
            int result = 0;
            foreach (ICartItem item in GetCartItems())
            {
                if (item.Product.IsRecurring == true)
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Sums each line's subtotal for the given wholesale status; the per-line pricing rule
        /// lives in the item.
        /// </summary>
        public decimal GetSubtotal(WholesaleStatus wholesaleStatus)
        {
            decimal amount = 0M;

            foreach (ICartItem item in CartItems)
                amount += item.GetSubtotal(wholesaleStatus);

            return amount;
        }

        public decimal GetSubtotalIncludedTax( WholesaleStatus wholesaleStatus )
        {
            decimal amount = 0M;
            foreach (ICartItem item in CartItems)
                amount += item.GetSubtotalIncludedTax( wholesaleStatus );

            return amount;
        }

        /// <summary>
        /// Unit weight times quantity, summed over lines; an empty cart gives 0.
        /// </summary>
        public double GetTotalWeight()
        {
            double weight = 0.0;

            foreach (ICartItem item in CartItems)
                weight += item.UnitWeight * item.Quantity;

            return weight;
        }

        /// <summary>
        /// Uses option combination "0", which also counts units held inside kits.
        /// </summary>
        public int GetNumberOfItems(string productID)
        {
            return GetNumberOfItems(productID, "0");
        }

        /// <summary>
        /// Counts units of a product across lines with exactly this option combination. Units
        /// inside kit lines are added only for combination "0": a plain line of 2 plus a kit line
        /// of quantity 3 holding 1 each gives 5.
        /// </summary>
        public int GetNumberOfItems(string productID, string optionCombinationID)
        {
            int numberOfItems = 0;

            foreach (ICartItem item in GetCartItems())
            {
                if (item.ProductID == productID && item.OptionCombinationID == optionCombinationID)
                {
                    numberOfItems = numberOfItems + item.Quantity;
                }
            }

            if( optionCombinationID == "0" )
            {
                numberOfItems += FindSubProductAmountInProductKit( productID );
            }

            return numberOfItems;
        }

        public bool ContainPromotion()
        {
            foreach (ICartItem item in GetCartItems())
            {
                if (item.IsPromotion)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A line needs shipping if it is a gift certificate whose details need a physical item, an
        /// ordinary non-downloadable product, or any subscriptionable line, even a downloadable
        /// one. The first such line ends the scan.
        /// </summary>
        public bool ContainsShippableItem()
        {
            foreach (ICartItem item in GetCartItems())
            {
                if (item.IsGiftCertificate && item.GiftDetails.NeedPhysical)
                    return true;

                if ((!item.IsGiftCertificate && !item.IsDownloadable) || item.IsSubscriptionable)
                    return true;
            }
            return false;
        }

        #endregion

    }
}
