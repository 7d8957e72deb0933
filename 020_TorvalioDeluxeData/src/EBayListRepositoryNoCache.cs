using System.Collections.Generic;
using System.Data;
using Torvalio.Deluxe.Domain.DataInterfaces;
using Torvalio.Deluxe.Domain.EBay;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Deluxe.Data
{
    /// <summary>
    /// Runs SQL against the EBayList and EBayListOrder tables directly, with no caching.
    /// EBayListRepository wraps it and clears its cache on writes.
    /// </summary>
    public class EBayListRepositoryNoCache : IEBayListRepository
    {
        private const string AllEBayListFields =
            " ListID, ItemNumber, ItemName, ListType, LastStatus, ListDate, LastUpdate, QtyLeft, BidAmount, BidPrice, BuyItNowPrice, ViewUrl ";
        private const string AllEBayListOrderFields = " ListID, OrderID, EBayOrderID ";

        public EBayListRepositoryNoCache()
        {
        }

        #region Private Methods

        /// <summary>
        /// Inserts every column except ListID, which the database assigns. The new key is written
        /// back into the object passed in.
        /// </summary>
        private EBayList Create( EBayList eBayList )
        {
            // SELECT @@Identity in the same batch returns the new key.
            string commandText =
                "INSERT INTO EBayList ( ItemNumber, ItemName, ListType, LastStatus, ListDate, LastUpdate, " +
                "QtyLeft, BidAmount, BidPrice, BuyItNowPrice, ViewUrl ) " +
                "VALUES ( @ItemNumber, @ItemName, @ListType, @LastStatus, @ListDate, @LastUpdate, " +
                "@QtyLeft, @BidAmount, @BidPrice, @BuyItNowPrice, @ViewUrl ); " +
                "SELECT @@Identity; ";

            // The parameters follow placeholder order. Enums are stored by name through ToString.
            string result = DataAccess.ExecuteScalar( commandText,
                DataAccess.CreateParameterString( eBayList.ItemNumber ),
                DataAccess.CreateParameterString( eBayList.ItemName ),
                DataAccess.CreateParameterString( eBayList.ListType.ToString() ),
                DataAccess.CreateParameterString( eBayList.LastStatus.ToString() ),
                DataAccess.CreateParameterDateTime( eBayList.ListDate ),
                DataAccess.CreateParameterDateTime( eBayList.LastUpdate ),
                DataAccess.CreateParameterInt32( eBayList.QtyLeft ),
                DataAccess.CreateParameterInt32( eBayList.BidAmount ),
                DataAccess.CreateParameterDecimal( eBayList.BidPrice ),
                DataAccess.CreateParameterDecimal( eBayList.BuyItNowPrice ),
                DataAccess.CreateParameterString( eBayList.ViewUrl ) );

            // The same instance is changed and returned, not a copy.
            eBayList.ListID = result;
            return eBayList;
        }

        /// <summary>
        /// Writes every column of the row whose ListID matches. An ID with no row changes nothing.
        /// </summary>
        private EBayList Update( EBayList eBayList )
        {
            string commandText =
                "UPDATE EBayList " +
                "SET ItemNumber = @ItemNumber, " +
                "    ItemName = @ItemName, " +
                "    ListType = @ListType, " +
                "    LastStatus = @LastStatus, " +
                "    ListDate = @ListDate, " +
                "    LastUpdate = @LastUpdate, " +
                "    QtyLeft = @QtyLeft, " +
                "    BidAmount = @BidAmount, " +
                "    BidPrice = @BidPrice, " +
                "    BuyItNowPrice = @BuyItNowPrice, " +
                "    ViewUrl = @ViewUrl " +
                "WHERE ListID = @ListID; ";

            // ListID is last, matching its place in the WHERE clause.
            DataAccess.ExecuteNonQuery( commandText,
                DataAccess.CreateParameterString( eBayList.ItemNumber ),
                DataAccess.CreateParameterString( eBayList.ItemName ),
                DataAccess.CreateParameterString( eBayList.ListType.ToString() ),
                DataAccess.CreateParameterString( eBayList.LastStatus.ToString() ),
                DataAccess.CreateParameterDateTime( eBayList.ListDate ),
                DataAccess.CreateParameterDateTime( eBayList.LastUpdate ),
                DataAccess.CreateParameterInt32( eBayList.QtyLeft ),
                DataAccess.CreateParameterInt32( eBayList.BidAmount ),
                DataAccess.CreateParameterDecimal( eBayList.BidPrice ),
                DataAccess.CreateParameterDecimal( eBayList.BuyItNowPrice ),
                DataAccess.CreateParameterString( eBayList.ViewUrl ),
                DataAccess.CreateParameterString( eBayList.ListID ) );

            return eBayList;
        }

        /// <summary>
        /// Replaces the listing's stored order links with the ones it holds, each taking the
        /// listing's ID.
        /// </summary>
        private void SaveListOrders( EBayList eBayList )
        {
            // Clearing first removes links that are no longer in the list. After this, the stored
            // links are exactly eBayList.EBayListOrders.
            DataAccess.ExecuteNonQuery(
                "DELETE FROM EBayListOrder WHERE ListID = @ListID; ",
                DataAccess.CreateParameterString( eBayList.ListID ) );

            string commandText =
                "INSERT INTO EBayListOrder ( ListID, OrderID, EBayOrderID ) " +
                "VALUES ( @ListID, @OrderID, @EBayOrderID ); ";

            // An empty EBayListOrders leaves the listing with no stored links.
            foreach ( EBayListOrder listOrder in eBayList.EBayListOrders )
            {
                // This is needed after Create, because the links held no ID until the insert
                // returned one.
                listOrder.ListID = eBayList.ListID;
                DataAccess.ExecuteNonQuery( commandText,
                    DataAccess.CreateParameterString( listOrder.ListID ),
                    DataAccess.CreateParameterString( listOrder.OrderID ),
                    DataAccess.CreateParameterString( listOrder.EBayOrderID ) );
            }
        }

        /// <summary>
        /// Links come back sorted by OrderID.
        /// </summary>
        private IList<EBayListOrder> GetEBayListOrdersByListID( string listID )
        {
            DataTable table = DataAccess.ExecuteSelect(
                "SELECT" + AllEBayListOrderFields + "FROM EBayListOrder WHERE ListID = @ListID ORDER BY OrderID; ",
                DataAccess.CreateParameterString( listID ) );

            return ConvertTableToListOrders( table );
        }

        private EBayListOrder CreateListOrderFromRow( DataRow row )
        {
            EBayListOrder listOrder = new EBayListOrder();
            listOrder.ListID = row["ListID"].ToString();
            listOrder.OrderID = row["OrderID"].ToString();
            listOrder.EBayOrderID = row["EBayOrderID"].ToString();
            return listOrder;
        }

        private IList<EBayListOrder> ConvertTableToListOrders( DataTable table )
        {
            IList<EBayListOrder> list = new List<EBayListOrder>();
            foreach ( DataRow row in table.Rows )
                list.Add( CreateListOrderFromRow( row ) );
            return list;
        }

        /// <summary>
        /// Status and type are stored by name; a name that is not a member throws.
        /// </summary>
        private EBayList CreateOneFromRow( DataRow row )
        {
            EBayList eBayList = new EBayList();
            eBayList.ListID = row["ListID"].ToString();
            eBayList.ItemNumber = row["ItemNumber"].ToString();
            eBayList.ItemName = row["ItemName"].ToString();
            // A column holding a name that is not a member makes Parse throw, and the whole lookup
            // fails.
            eBayList.ListType = EnumUtilities<EBayList.EBayListType>.Parse( row["ListType"].ToString() );
            eBayList.LastStatus = EnumUtilities<EBayList.EBayListStatus>.Parse( row["LastStatus"].ToString() );
            eBayList.ListDate = ConvertUtilities.ToDateTime( row["ListDate"] );
            eBayList.LastUpdate = ConvertUtilities.ToDateTime( row["LastUpdate"] );
            eBayList.QtyLeft = ConvertUtilities.ToInt32( row["QtyLeft"] );
            eBayList.BidAmount = ConvertUtilities.ToInt32( row["BidAmount"] );
            eBayList.BidPrice = ConvertUtilities.ToDecimal( row["BidPrice"] );
            eBayList.BuyItNowPrice = ConvertUtilities.ToDecimal( row["BuyItNowPrice"] );
            eBayList.ViewUrl = row["ViewUrl"].ToString();
            // Each listing runs one more query for its links. For example, 5 listings cost 6
            // queries.
            eBayList.EBayListOrders = GetEBayListOrdersByListID( eBayList.ListID );
            return eBayList;
        }

        #endregion

        #region IEBayListRepository

        /// <summary>
        /// The listing row and its order links are written in one transaction.
        /// </summary>
        public EBayList Save( EBayList eBayList )
        {
            EBayList result;

            using ( DataTransactionScope data = new DataTransactionScope() )
            {
                // "0" marks a listing not yet stored. Any other ID updates that row in place.
                if ( eBayList.ListID == "0" )
                    result = Create( eBayList );
                else
                    result = Update( eBayList );

                // This must run after Create, so the links of a new listing get its fresh ID.
                SaveListOrders( result );

                // Complete is reached only if every write above succeeded. An exception skips it.
                data.Complete();
            }

            return result;
        }

        /// <summary>
        /// Several listings can share an item number. Each comes back with its order links, sorted
        /// by ListID.
        /// </summary>
        public IList<EBayList> GetEBayListByItemNumber( string itemNumber )
        {
            DataTable table = DataAccess.ExecuteSelect(
                "SELECT" + AllEBayListFields + "FROM EBayList WHERE ItemNumber = @ItemNumber ORDER BY ListID; ",
                DataAccess.CreateParameterString( itemNumber ) );

            IList<EBayList> list = new List<EBayList>();
            foreach ( DataRow row in table.Rows )
                list.Add( CreateOneFromRow( row ) );
            return list;
        }

        /// <summary>
        /// Returns links only, not listings. One eBay order can link to several listings.
        /// </summary>
        public IList<EBayListOrder> GetEBayListOrderByID( string eBayOrderID )
        {
            DataTable table = DataAccess.ExecuteSelect(
                "SELECT" + AllEBayListOrderFields + "FROM EBayListOrder WHERE EBayOrderID = @EBayOrderID ORDER BY ListID; ",
                DataAccess.CreateParameterString( eBayOrderID ) );

            return ConvertTableToListOrders( table );
        }

        #endregion
    }
}
