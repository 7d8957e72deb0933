// Stand-in for the eBay SDK (eBay.Service.*), which talks to eBay's servers and can't be had here.
// The trading calls the shop makes. Each one checks its request as eBay would (a token, a
// listable item, an existing item number) and then works on the in-process EBayStandInStore
// instead of eBay's servers; a failed request throws ApiException as the SDK does.
using System;
using eBay.Service.Core.Sdk;
using eBay.Service.Core.Soap;
using eBay.Service.StandIn;

namespace eBay.Service.Call
{
    public class GeteBayOfficialTimeCall : ApiCall
    {
        private GeteBayOfficialTimeResponseType _apiResponse;

        public GeteBayOfficialTimeCall( ApiContext apiContext )
            : base( apiContext )
        {
        }

        public GeteBayOfficialTimeResponseType ApiResponse
        {
            get { return _apiResponse; }
        }

        /// <summary>
        /// The stand-in's clock is this machine's, so the official time is the local time now.
        /// </summary>
        public DateTime GeteBayOfficialTime()
        {
            ErrorTypeCollection errors = BeginRequest();
            _apiResponse = new GeteBayOfficialTimeResponseType();
            EndRequest( _apiResponse, errors );
            return _apiResponse.Timestamp;
        }
    }

    public class VerifyAddItemCall : ApiCall
    {
        public VerifyAddItemCall( ApiContext apiContext )
            : base( apiContext )
        {
        }

        /// <summary>
        /// Checks the item as AddItem does without listing it. The stand-in holds no fee
        /// schedule, so a listable item is quoted no fees.
        /// </summary>
        public FeeTypeCollection VerifyAddItem( ItemType item )
        {
            ErrorTypeCollection errors = BeginRequest();
            if ( errors.Count == 0 )
                EBayStandInStore.CheckItem( item, errors );
            EndRequest( new AbstractResponseType(), errors );
            return new FeeTypeCollection();
        }
    }

    public class AddItemCall : ApiCall
    {
        public AddItemCall( ApiContext apiContext )
            : base( apiContext )
        {
        }

        /// <summary>
        /// Lists the item in the store and sets its ItemID, as the SDK does on the item passed in.
        /// No fees are charged (see VerifyAddItem).
        /// </summary>
        public FeeTypeCollection AddItem( ItemType item )
        {
            ErrorTypeCollection errors = BeginRequest();
            if ( errors.Count == 0 )
                EBayStandInStore.CheckItem( item, errors );
            EndRequest( new AbstractResponseType(), errors );

            item.ItemID = EBayStandInStore.AddItem( item );
            return new FeeTypeCollection();
        }
    }

    public class EndItemCall : ApiCall
    {
        public EndItemCall( ApiContext apiContext )
            : base( apiContext )
        {
        }

        /// <summary>
        /// Ends the active listing and returns its end time. The stand-in does not keep the reason.
        /// </summary>
        public DateTime EndItem( string itemID, EndReasonCodeType endingReason )
        {
            ErrorTypeCollection errors = BeginRequest();
            DateTime endTime = DateTime.Now;
            if ( errors.Count == 0 )
                endTime = EBayStandInStore.EndItem( itemID, errors );
            EndRequest( new AbstractResponseType(), errors );
            return endTime;
        }
    }

    public class GetItemCall : ApiCall
    {
        public GetItemCall( ApiContext apiContext )
            : base( apiContext )
        {
        }

        public ItemType GetItem( string itemID )
        {
            ErrorTypeCollection errors = BeginRequest();
            ItemType item = null;
            if ( errors.Count == 0 )
                item = EBayStandInStore.GetItem( itemID, errors );
            EndRequest( new AbstractResponseType(), errors );
            return item;
        }
    }

    public class GetOrdersCall : ApiCall
    {
        public GetOrdersCall( ApiContext apiContext )
            : base( apiContext )
        {
        }

        /// <summary>
        /// The store's orders created within the filter's times, for the given role and status.
        /// </summary>
        public OrderTypeCollection GetOrders( TimeFilter createTimeFilter, TradingRoleCodeType orderRole,
                                              OrderStatusCodeType orderStatus )
        {
            ErrorTypeCollection errors = BeginRequest();
            if ( createTimeFilter == null )
                EBayStandInStore.AddError( errors, "MissingTimeFilter", "No time range.", "The request gives no creation time range." );
            EndRequest( new AbstractResponseType(), errors );

            return EBayStandInStore.GetOrders( createTimeFilter.TimeFrom, createTimeFilter.TimeTo, orderRole, orderStatus );
        }
    }

    public class GetCategoriesCall : ApiCall
    {
        public GetCategoriesCall( ApiContext apiContext )
            : base( apiContext )
        {
        }

        /// <summary>
        /// Kept as given; the store holds one category tree.
        /// </summary>
        public string CategorySiteID { get; set; }
        public StringCollection CategoryParent { get; set; }
        public int LevelLimit { get; set; }
        public bool ViewAllNodes { get; set; }

        public CategoryTypeCollection GetCategories()
        {
            ErrorTypeCollection errors = BeginRequest();
            EndRequest( new AbstractResponseType(), errors );
            return EBayStandInStore.GetCategories( CategoryParent, LevelLimit, ViewAllNodes );
        }
    }

    public class GetCategoryFeaturesCall : ApiCall
    {
        public GetCategoryFeaturesCall( ApiContext apiContext )
            : base( apiContext )
        {
        }

        public string CategoryID { get; set; }
        public int LevelLimit { get; set; }
        public bool ViewAllNodes { get; set; }
        /// <summary>
        /// Kept as given; every feature held for a category is returned.
        /// </summary>
        public bool AllFeaturesForCategory { get; set; }

        public CategoryFeatureTypeCollection GetCategoryFeatures()
        {
            ErrorTypeCollection errors = BeginRequest();
            EndRequest( new AbstractResponseType(), errors );
            return EBayStandInStore.GetCategoryFeatures( CategoryID, LevelLimit, ViewAllNodes );
        }
    }
}
