/*
 * Builds a best-selling products DataTable from one composed SQL query. An inner subquery groups
 * paid, processed, non-cancelled order items per product, can be limited with TOP, and is ranked
 * by units or by revenue. That subquery is joined to product names for a culture and to the
 * store's price. The public GetBestSellingReportData overloads map the report type to a ranking
 * keyword and call the private GetBestSellingReport. The paged overload wraps the unpaged one,
 * re-sorts a copy and cuts out one page.
 */
using System;
using System.Data;
using System.Collections;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.DataAccess.Implementation.DbImplementation;

namespace Torvalio.Reports
{
    public class BestSellingReportBuilder
    {
        /// <summary>
        /// Returns the aggregate column list for the subquery. "Quantity" puts the unit sum first,
        /// and any other value, including "Total" or empty, puts the revenue sum first. Both
        /// branches produce the ProductQuantity and ProductPrice aliases that the outer SELECT
        /// reads.
        /// </summary>
        private string GetTopKeyword( string keyword )
        {
            if ( keyword == "Quantity" )
                return "SUM(Quantity) as ProductQuantity, SUM(Quantity*UnitPrice) as ProductPrice";
            else
                return "SUM(Quantity*UnitPrice) as ProductPrice, SUM(Quantity) as ProductQuantity";
        }
        
        /// <summary>
        /// This ORDER BY decides which products the TOP clause keeps, so it must match
        /// GetTopKeyword: "Quantity" ranks by units sold and every other value ranks by
        /// Quantity*UnitPrice revenue.
        /// </summary>
        private string GetKeyword( string keyword )
        {
            if ( keyword == "Quantity" )
                return "SUM(Quantity) DESC";
            else
                return "SUM(Quantity*UnitPrice) DESC";
        }

        /// <summary>
        /// "All" gives no TOP clause. Any other value is parsed as an integer before it enters the
        /// SQL text, so "10" yields "TOP 10" and a non-numeric string throws FormatException.
        /// </summary>
        private string GetTopNumber( string numberOfResult )
        {
            if ( numberOfResult == "All" )
                return "";
            else
                return "TOP " + Convert.ToInt32( numberOfResult );
        }

        private DataTable GetBestSellingReport( string topKeyword, string cultureID, string numberOfResult, string sortBy, string storeID, DateTime startOrderDate, DateTime endOrderDate, PeriodType period )
        {
            string strFromDate;
            string strToDate;
            string strSelectAction = "";
            ArrayList paramList = new ArrayList();
            // Parameters are added without names, in the order their placeholders occur in the
            // command: CultureID, StoreID1, the three order-state flags, the date values, then
            // StoreID2. Moving a placeholder in the SQL means moving its add here.
            paramList.Add( DataAccess.CreateParameterString( cultureID ) );
            paramList.Add( DataAccess.CreateParameterString( storeID ) );
            // Values for PaymentComplete, Processed and Cancelled, so only paid, processed and
            // not-cancelled orders are counted.
            paramList.Add( DataAccess.CreateParameterBool( true ) );
            paramList.Add( DataAccess.CreateParameterBool( true ) );
            paramList.Add( DataAccess.CreateParameterBool( false ) );

            // Last24Hours uses the 24-hour helpers, and every other period, including Custom, uses
            // the plain range helpers. The fragments are pasted directly after the Cancelled test,
            // so each must bring its own leading AND.
            if ( period != PeriodType.Last24Hours )
            {
                strFromDate = DateFilterHelper.CreateFromDateWithAnd( startOrderDate, paramList, "from", "OrderDate" );
                strToDate = DateFilterHelper.CreateToDateWithAnd( endOrderDate, paramList, "to", "OrderDate" );
            }
            else
            {
                strFromDate = DateFilterHelper.CreateFromDateFor24HoursWithAnd( startOrderDate, paramList, "from", "OrderDate" );
                strToDate = DateFilterHelper.CreateToDateFor24HoursWithAnd( endOrderDate, paramList, "to", "OrderDate" );
            }
            paramList.Add( DataAccess.CreateParameterString( storeID ) );

            // Without a TOP limit the subquery needs no ordering, so "All" leaves it out. With a
            // limit, this ORDER BY is what makes TOP keep the top sellers instead of arbitrary
            // products.
            string orderByTopKeyword = "";
            if ( numberOfResult != "All" )
                orderByTopKeyword = "ORDER BY " + GetKeyword( topKeyword );

            // "0" means all stores: the order-side store test is dropped, but the price join above
            // still filters on @StoreID1.
            if ( storeID != "0" )
            {
                strSelectAction = "AND Orders.StoreID = @StoreID2 ";
                paramList.Add( DataAccess.CreateParameterString( storeID ) );
            }

            string strSQLCmd =
                "SELECT ProductPrice, ProductQuantity,  Product.ProductID, PP.Price, L.Name, Product.Sku " +
                "FROM ((Product LEFT JOIN (SELECT [Name], ProductID FROM ProductLocale WHERE CultureID = @CultureID ) as L " +
                "on Product.ProductID = L.ProductID ) " +
                "    INNER JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP " +
                "ON Product.ProductID = PP.ProductID) " +
                "INNER JOIN (SELECT " + GetTopNumber( numberOfResult ) + " " + GetTopKeyword( topKeyword ) +
                " , ProductID FROM Orders, OrderItem WHERE PaymentComplete = @PaymentComplete AND Processed = @Processed And Cancelled = @Cancelled " + strFromDate + strToDate +
                "AND Orders.OrderID = OrderItem.OrderID " + strSelectAction + "GROUP BY ProductID " + orderByTopKeyword + ") AS OI " +
                "ON Product.ProductID = OI.ProductID ";

            DataTable table = DataAccess.ExecuteSelect( strSQLCmd, DataAccess.ConvertArrayListToDbParameters( paramList ) );
            // If the joined result has more rows than the requested count, rows are removed at
            // index num until num remain. With num 10 and 13 rows, index 10 is removed three
            // times, leaving rows 0 to 9.
            if ( numberOfResult != "All" )
            {
                int num = Convert.ToInt32( numberOfResult );
                if ( table.Rows.Count > num )
                {
                    int itemsNeedToDelete = table.Rows.Count - num;
                    for ( int i = 0; i < itemsNeedToDelete; i++ )
                    {
                        table.Rows.RemoveAt( num );
                    }
                }
            }
            // Sorting the default view does not reorder table.Rows, so code that iterates Rows
            // sees query order unless it reads DefaultView.
            table.DefaultView.Sort = sortBy;
            return table;
        }

        /// <summary>
        /// howManyItems is the row count before paging. DataView.ToTable materializes the rows in
        /// sortBy order, so the page passed to CopyTableRows follows the requested sort rather than
        /// the table's own row order.
        /// </summary>
        private DataTable GetBestSellingReport( string topKeyword, string cultureID, string numberOfResult, string sortBy, string storeID, DateTime startOrderDate, DateTime endOrderDate, int startIndex, int endIndex, PeriodType period, out int howManyItems )
        {
            DataTable table = GetBestSellingReport( topKeyword, cultureID, numberOfResult, sortBy, storeID, startOrderDate, endOrderDate, period );
            howManyItems = table.Rows.Count;
            DataColumn[] keys = new DataColumn[1];
            keys[0] = table.Columns["Product.ProductID"];
            table.PrimaryKey = keys;
            DataView dataView = new DataView( table );
            dataView.Sort = sortBy;
            DataTable sortedTable = dataView.ToTable();
            return DataAccess.CopyTableRows( sortedTable, startIndex, endIndex );
        }

        /// <summary>
        /// NumberOfProduct maps to "Quantity" and ProductTotalPrice to "Total". Any other type
        /// yields an empty string, which the keyword helpers treat the same as "Total".
        /// </summary>
        private string ConvertToTopKeyword( BestSellReportType bestSellReportType )
        {
            string newTopKeyword = String.Empty;
            if ( bestSellReportType == BestSellReportType.NumberOfProduct )
                newTopKeyword = "Quantity";
            else if ( bestSellReportType == BestSellReportType.ProductTotalPrice )
                newTopKeyword = "Total";
            return newTopKeyword;
        }

        /// <summary>
        /// totalItems is the number of ranked rows before the range from startIndex to endIndex is
        /// cut out.
        /// </summary>
        public DataTable GetBestSellingReportData( string sortBy, string cultureID, PeriodType period, BestSellReportType bestSellReportType, string numDisplay, string storeID, DateTime startOrderDate, DateTime endOrderDate, int startIndex, int endIndex, out int totalItems )
        {
            string newTopKeyword = ConvertToTopKeyword( bestSellReportType );
            DataTable table = GetBestSellingReport( newTopKeyword, cultureID, numDisplay, sortBy, storeID, startOrderDate, endOrderDate, startIndex, endIndex, period, out totalItems );
            return table;
        }

        /// <summary>
        /// Unpaged form, called by the exporter. The table comes back in query order with only its
        /// DefaultView sorted.
        /// </summary>
        public DataTable GetBestSellingReportData( string sortBy, string cultureID, PeriodType period, BestSellReportType bestSellReportType, string numDisplay, string storeID, DateTime startOrderDate, DateTime endOrderDate )
        {
            string newTopKeyword = ConvertToTopKeyword( bestSellReportType );
            DataTable table = GetBestSellingReport( newTopKeyword, cultureID, numDisplay, sortBy, storeID, startOrderDate, endOrderDate, period );
            return table;
        }
    }
}
