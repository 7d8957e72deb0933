// Stand-in for the eBay SDK (eBay.Service.*), which talks to eBay's servers and can't be had here.
// This is the stand-in's "eBay": an in-process store, one per process, of what it is given.
// Items listed through AddItemCall are kept here; orders, categories and category features are
// whatever a caller (a test) puts in, and none are there until then.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using eBay.Service.Core.Soap;

namespace eBay.Service.StandIn
{
    /// <summary>
    /// Static store behind the stand-in calls. Every access holds one lock, so calls from several
    /// threads see a consistent store.
    /// </summary>
    public static class EBayStandInStore
    {
        private const long FirstItemNumber = 110000000000;
        private const string ViewItemUrlFormat = "http://cgi.ebay.com/ws/eBayISAPI.dll?ViewItem&item={0}";

        private static readonly object _lock = new object();
        private static readonly Dictionary<string, ItemType> _items = new Dictionary<string, ItemType>();
        private static readonly List<OrderType> _orders = new List<OrderType>();
        private static readonly List<CategoryType> _categories = new List<CategoryType>();
        private static readonly List<CategoryFeatureType> _categoryFeatures = new List<CategoryFeatureType>();
        private static long _lastItemNumber = FirstItemNumber;

        #region What a caller puts in

        /// <summary>
        /// Adds an order in which this account is the seller; GetOrdersCall lists it by its
        /// CreatedTime and OrderStatus.
        /// </summary>
        public static void AddOrder( OrderType order )
        {
            lock ( _lock )
                _orders.Add( order );
        }

        /// <summary>
        /// Adds a category to the tree that GetCategoriesCall reads. Once any category is held,
        /// listed items must name held categories.
        /// </summary>
        public static void AddCategory( CategoryType category )
        {
            lock ( _lock )
                _categories.Add( category );
        }

        /// <summary>
        /// Adds the features of the category named by feature.CategoryID.
        /// </summary>
        public static void AddCategoryFeature( CategoryFeatureType feature )
        {
            lock ( _lock )
                _categoryFeatures.Add( feature );
        }

        /// <summary>
        /// Empties the store: items, orders, categories and features.
        /// </summary>
        public static void Clear()
        {
            lock ( _lock )
            {
                _items.Clear();
                _orders.Clear();
                _categories.Clear();
                _categoryFeatures.Clear();
                _lastItemNumber = FirstItemNumber;
            }
        }

        #endregion

        #region Used by the calls

        internal static void AddError( ErrorTypeCollection errors, string code, string shortMessage, string longMessage )
        {
            ErrorType error = new ErrorType();
            error.ErrorCode = code;
            error.ShortMessage = shortMessage;
            error.LongMessage = longMessage;
            errors.Add( error );
        }

        /// <summary>
        /// Adds an error for each thing the item lacks to be listed: title, a primary category
        /// (held in the store when the store holds categories), a start price above zero, a
        /// quantity of at least one and a duration code "Days_n" or "GTC".
        /// </summary>
        internal static void CheckItem( ItemType item, ErrorTypeCollection errors )
        {
            if ( item == null )
            {
                AddError( errors, "MissingItem", "No item.", "The request holds no item." );
                return;
            }

            if ( string.IsNullOrEmpty( item.Title ) )
                AddError( errors, "MissingTitle", "Title is missing.", "The item has no title." );

            if ( item.PrimaryCategory == null || string.IsNullOrEmpty( item.PrimaryCategory.CategoryID ) )
            {
                AddError( errors, "MissingCategory", "Primary category is missing.", "The item names no primary category." );
            }
            else
            {
                lock ( _lock )
                {
                    if ( _categories.Count > 0 && FindCategory( item.PrimaryCategory.CategoryID ) == null )
                        AddError( errors, "InvalidCategory", "Primary category is not valid.",
                            "Category " + item.PrimaryCategory.CategoryID + " does not exist." );

                    if ( item.SecondaryCategory != null && _categories.Count > 0 &&
                         FindCategory( item.SecondaryCategory.CategoryID ) == null )
                        AddError( errors, "InvalidCategory", "Secondary category is not valid.",
                            "Category " + item.SecondaryCategory.CategoryID + " does not exist." );
                }
            }

            if ( item.StartPrice == null || item.StartPrice.Value <= 0 )
                AddError( errors, "InvalidStartPrice", "Start price is not valid.", "The item's start price must be above zero." );

            if ( item.Quantity < 1 )
                AddError( errors, "InvalidQuantity", "Quantity is not valid.", "The item's quantity must be at least 1." );

            if ( GetDurationDays( item.ListingDuration ) < 0 )
                AddError( errors, "InvalidDuration", "Listing duration is not valid.",
                    "The listing duration \"" + item.ListingDuration + "\" is not Days_n or GTC." );
        }

        /// <summary>
        /// Lists a checked item: gives it the next item number, starts it now or at its schedule
        /// time, and keeps a copy. Returns the item number.
        /// </summary>
        internal static string AddItem( ItemType item )
        {
            DateTime startTime = item.ScheduleTimeSpecified ? item.ScheduleTime : DateTime.Now;
            int days = GetDurationDays( item.ListingDuration );

            ItemType stored = item.Copy();

            ListingDetailsType details = new ListingDetailsType();
            details.StartTime = startTime;
            // 0 stands for GTC: the listing runs until it is ended.
            details.EndTime = days == 0 ? DateTime.MaxValue : startTime.AddDays( days );
            details.BuyItNowAvailable = item.ListingType == ListingTypeCodeType.FixedPriceItem ||
                                        ( item.BuyItNowPrice != null && item.BuyItNowPrice.Value > 0 );
            stored.ListingDetails = details;

            SellingStatusType status = new SellingStatusType();
            status.BidCount = 0;
            status.CurrentPrice = new AmountType();
            status.CurrentPrice.currencyID = item.StartPrice.currencyID;
            status.CurrentPrice.Value = item.StartPrice.Value;
            status.ListingStatus = ListingStatusCodeType.Active;
            stored.SellingStatus = status;

            lock ( _lock )
            {
                _lastItemNumber++;
                stored.ItemID = _lastItemNumber.ToString( CultureInfo.InvariantCulture );
                details.ViewItemURL = string.Format( ViewItemUrlFormat, stored.ItemID );
                _items[ stored.ItemID ] = stored;
            }

            return stored.ItemID;
        }

        /// <summary>
        /// A copy of the listed item, with status Ended once its end time has passed; null with an
        /// error when no item has the number.
        /// </summary>
        internal static ItemType GetItem( string itemID, ErrorTypeCollection errors )
        {
            lock ( _lock )
            {
                ItemType stored;
                if ( itemID == null || !_items.TryGetValue( itemID, out stored ) )
                {
                    AddError( errors, "InvalidItemID", "Item not found.", "No listed item has the number " + itemID + "." );
                    return null;
                }

                ItemType copy = stored.Copy();
                if ( copy.SellingStatus.ListingStatus == ListingStatusCodeType.Active &&
                     DateTime.Now >= copy.ListingDetails.EndTime )
                {
                    copy.SellingStatus.ListingStatus = ListingStatusCodeType.Ended;
                }
                return copy;
            }
        }

        /// <summary>
        /// Ends an active listing now and returns the end time; adds an error when the item is not
        /// listed or has already ended.
        /// </summary>
        internal static DateTime EndItem( string itemID, ErrorTypeCollection errors )
        {
            DateTime now = DateTime.Now;
            lock ( _lock )
            {
                ItemType stored;
                if ( itemID == null || !_items.TryGetValue( itemID, out stored ) )
                {
                    AddError( errors, "InvalidItemID", "Item not found.", "No listed item has the number " + itemID + "." );
                    return now;
                }

                if ( stored.SellingStatus.ListingStatus != ListingStatusCodeType.Active ||
                     now >= stored.ListingDetails.EndTime )
                {
                    AddError( errors, "ItemEnded", "The listing has already ended.",
                        "The listing " + itemID + " has already ended." );
                    return stored.ListingDetails.EndTime;
                }

                stored.ListingDetails.EndTime = now;
                stored.SellingStatus.ListingStatus = ListingStatusCodeType.Ended;
                return now;
            }
        }

        /// <summary>
        /// Orders created from timeFrom to timeTo, both included, with the given status (All takes
        /// every status). The store's orders are all sales, so a buyer's view finds none.
        /// </summary>
        internal static OrderTypeCollection GetOrders( DateTime timeFrom, DateTime timeTo,
                                                       TradingRoleCodeType role, OrderStatusCodeType status )
        {
            OrderTypeCollection result = new OrderTypeCollection();
            if ( role != TradingRoleCodeType.Seller )
                return result;

            lock ( _lock )
            {
                foreach ( OrderType order in _orders )
                {
                    if ( order.CreatedTime < timeFrom || order.CreatedTime > timeTo )
                        continue;
                    if ( status != OrderStatusCodeType.All && order.OrderStatus != status )
                        continue;
                    result.Add( order );
                }
            }
            return result;
        }

        /// <summary>
        /// Categories at or below any of the parent IDs ("-1", or no parents, stands for the root),
        /// down to levelLimit when it is above zero, leaves only unless viewAllNodes; ordered by
        /// level, so a parent comes before its children.
        /// </summary>
        internal static CategoryTypeCollection GetCategories( StringCollection parentIDs, int levelLimit, bool viewAllNodes )
        {
            CategoryTypeCollection result = new CategoryTypeCollection();
            lock ( _lock )
            {
                IEnumerable<CategoryType> found = _categories
                    .Where( c => levelLimit <= 0 || c.CategoryLevel <= levelLimit )
                    .Where( c => viewAllNodes || c.LeafCategory )
                    .Where( c => parentIDs == null || parentIDs.Count == 0 ||
                                 parentIDs.Any( p => p == "-1" || IsAtOrBelow( c, p ) ) )
                    .OrderBy( c => c.CategoryLevel );
                result.AddRange( found );
            }
            return result;
        }

        /// <summary>
        /// The features held for the category and, when viewAllNodes, for the categories below it
        /// down to levelLimit (when above zero).
        /// </summary>
        internal static CategoryFeatureTypeCollection GetCategoryFeatures( string categoryID, int levelLimit, bool viewAllNodes )
        {
            CategoryFeatureTypeCollection result = new CategoryFeatureTypeCollection();
            lock ( _lock )
            {
                foreach ( CategoryFeatureType feature in _categoryFeatures )
                {
                    if ( feature.CategoryID == categoryID )
                    {
                        result.Add( feature );
                        continue;
                    }

                    if ( !viewAllNodes )
                        continue;

                    CategoryType category = FindCategory( feature.CategoryID );
                    if ( category != null && IsAtOrBelow( category, categoryID ) &&
                         ( levelLimit <= 0 || category.CategoryLevel <= levelLimit ) )
                        result.Add( feature );
                }
            }
            return result;
        }

        #endregion

        #region Private

        /// <summary>
        /// Days of a "Days_n" code, 0 for "GTC", -1 for anything else.
        /// </summary>
        private static int GetDurationDays( string listingDuration )
        {
            if ( listingDuration == "GTC" )
                return 0;

            int days;
            if ( listingDuration != null && listingDuration.StartsWith( "Days_" ) &&
                 int.TryParse( listingDuration.Substring( 5 ), NumberStyles.None, CultureInfo.InvariantCulture, out days ) &&
                 days > 0 )
                return days;

            return -1;
        }

        private static CategoryType FindCategory( string categoryID )
        {
            foreach ( CategoryType category in _categories )
            {
                if ( category.CategoryID == categoryID )
                    return category;
            }
            return null;
        }

        /// <summary>
        /// Whether the category is the given one or lies below it, walking up through the parent
        /// IDs; a top-level category is its own parent.
        /// </summary>
        private static bool IsAtOrBelow( CategoryType category, string ancestorID )
        {
            CategoryType current = category;
            // The walk is bounded by the number of categories, so a parent loop cannot hang it.
            for ( int step = 0; current != null && step <= _categories.Count; step++ )
            {
                if ( current.CategoryID == ancestorID )
                    return true;

                if ( current.CategoryParentID == null || current.CategoryParentID.Count == 0 ||
                     current.CategoryParentID[ 0 ] == current.CategoryID )
                    return false;

                current = FindCategory( current.CategoryParentID[ 0 ] );
            }
            return false;
        }

        #endregion
    }
}
