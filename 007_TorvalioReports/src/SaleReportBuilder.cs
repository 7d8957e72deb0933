/*
 * Produces the sales summary table for a date range, with one row per day, month, year or hour
 * depending on PeriodType. GetSellReport picks the query method, re-sorts by Period on request,
 * records the row count and copies a slice through DataAccess.CopyTableRows. Both GetReportData
 * overloads call it with no sort, no empty-day filling and indexes 0 and 0. Each query method runs
 * SQL over completed, processed, uncancelled orders, then reorders and reshapes the result with
 * MathUtilities and ExportReportUtilities.
 */
using System;
using System.Data;
using System.Collections;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.DataAccess.Implementation;
using Torvalio.Shared.Utilities;

namespace Torvalio.Reports
{
    public class SaleReportBuilder
    {
        /// <summary>
        /// storeID is passed to every query method, while getEmpty reaches only the per-day query.
        /// </summary>
        DataTable GetSellReport(
            PeriodType period,
            DateTime startDate,
            DateTime endDate,
            string storeID,
            string sortBy,
            bool getEmpty,
            int startIndex,
            int endIndex,
            out int howManyItems )
        {
            DataTable table;

            // Any PeriodType other than PerMonth, PerYear and Last24Hours falls through to the
            // per-day query.
            if( period == PeriodType.PerMonth )
            {
                table = GetSellReportPerMonth( startDate, endDate, storeID );
            }
            else if( period == PeriodType.PerYear )
            {
                table = GetSellReportPerYear( startDate, endDate, storeID );
            }
            else if( period == PeriodType.Last24Hours )
            {
                table = GetSellReportLast24Hours( startDate, endDate, storeID );
            }
            else
            {
                table = GetSellReportPerDay( startDate, endDate, storeID, getEmpty );
            }

            // Only the exact text "Period ASC" triggers a re-sort, using the hourly sorter for
            // Last24Hours. Any other sortBy, including "Period DESC", keeps the order the query
            // method produced.
            if( sortBy == "Period ASC" )
            {
                if( period == PeriodType.Last24Hours )
                    MathUtilities.SortDataTableByDate24Hours( table, "Period", false );
                else
                    MathUtilities.SortDataTableByDate( table, "Period", false );
            }

            // Counted before CopyTableRows, so howManyItems is the number of periods in the range,
            // not the size of the returned slice.
            howManyItems = table.Rows.Count;
            return DataAccess.CopyTableRows( table, startIndex, endIndex );
        }

        public DataTable GetReportData(
            PeriodType period,
            DateTime startDate,
            DateTime endDate,
            string storeID )
        {
            int totalItems;
            return GetSellReport(
                period,
                startDate,
                endDate,
                storeID,
                "",
                false,
                0,
                0,
                out totalItems );
        }

        public DataTable GetReportData(
            PeriodType period,
            DateTime startDate,
            DateTime endDate )
        {
            int totalItems;
            // Same as the store overload, with storeID fixed to "0".
            return GetSellReport(
                period,
                startDate,
                endDate,
                "0",
                "",
                false,
                0,
                0,
                out totalItems );
        }

        public DataTable GetSellReportPerDay(
            DateTime startOrderDate,
            DateTime endOrderDate,
            string storeID,
            bool getEmpty )
        {
            // Three flags for PaymentComplete, Processed and Cancelled, in placeholder order,
            // followed by the date bounds that the helpers add.
            ArrayList parameters = new ArrayList();
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( false ) );

            string from = DateFilterHelper.CreateFromDateWithAnd( startOrderDate, parameters, "from", "OrderDate" );
            string to = DateFilterHelper.CreateToDateWithAnd( endOrderDate, parameters, "to", "OrderDate" );
            // Quantities are summed per order first, so an order with three item rows adds its
            // Total once, not three times. Unlike the month, year and hourly queries, there is no
            // Product join here, so items without a Product row still count.
            string sql =
                "SELECT SUM(Total) AS Total, " +
                "Format(OrderDate, 'mm/dd/yyyy') AS Period," +
                "SUM(Quantity) AS Quantity " +
                "FROM (Orders INNER JOIN " +
                "(SELECT OrderID, SUM(Quantity) AS Quantity FROM OrderItem GROUP BY OrderID) AS OrderQuantity " +
                "ON Orders.OrderID = OrderQuantity.OrderID) " +
                "WHERE " +
                "PaymentComplete = @PaymentComplete " +
                "and PaymentStatus = 'Completed' " +
                "and Processed = @Processed " +
                "and Cancelled = @Cancelled " +
                from +
                to +
                " GROUP BY Format(OrderDate, 'mm/dd/yyyy') " +
                "ORDER BY Format(OrderDate, 'mm/dd/yyyy')";

            DataTable table = DataAccess.ExecuteSelect( sql, DataAccess.ConvertArrayListToDbParameters( parameters ) );
            // The period text is in month/day/year form, so text order places "01/05" of a later
            // year before "12/31" of an earlier one. The date sort restores time order before any
            // filling.
            MathUtilities.SortDataTableByDate( table, "Period", false );
            DataTable dataWithEmptyDay = new DataTable();

            // Recorded before any filling, so FormatStringPerDay learns whether the query itself
            // found orders even when GetERPPerDay adds rows.
            bool isEmptyData = true;
            if ( table.Rows.Count != 0 )
                isEmptyData = false;

            // With getEmpty false, the sorted query rows go to formatting unchanged.
            if ( getEmpty == true )
                dataWithEmptyDay = ExportReportUtilities.GetERPPerDay( table, startOrderDate, endOrderDate );
            else
                dataWithEmptyDay = table;

            return ExportReportUtilities.FormatStringPerDay( dataWithEmptyDay, isEmptyData );
        }

        public DataTable GetSellReportPerMonth( DateTime startOrderDate, DateTime endOrderDate, string storeID )
        {
            ArrayList parameters = new ArrayList();
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( false ) );

            string from = DateFilterHelper.CreateFromDateWithAnd( startOrderDate, parameters, "from", "Orders.OrderDate" );
            string to = DateFilterHelper.CreateToDateWithAnd( endOrderDate, parameters, "to", "Orders.OrderDate" );

            // OrderItem quantities are summed per order before the join, so each order appears
            // once in COUNT(Orders.OrderID) and SUM(Orders.Total).
            string sql =
                "SELECT SUM(Orders.Total) AS Total, " +
                "COUNT(Orders.OrderID) AS NumberOfOrder, " +
                "Format(Orders.OrderDate, 'mm/yyyy') AS Period," +
                "SUM(OrderQuantity.Quantity) AS Quantity " +
                "FROM (Orders INNER JOIN " +
                "(SELECT OrderItem.OrderID, SUM(OrderItem.Quantity) AS Quantity " +
                "FROM OrderItem INNER JOIN Product ON OrderItem.ProductID = Product.ProductID " +
                "GROUP BY OrderItem.OrderID) AS OrderQuantity " +
                "ON Orders.OrderID = OrderQuantity.OrderID) " +
                "WHERE " +
                "Orders.PaymentComplete = @PaymentComplete " +
                "AND Orders.PaymentStatus = 'Completed' " +
                "AND Orders.Processed = @Processed " +
                "AND Orders.Cancelled = @Cancelled " +
                from +
                to +
                "GROUP BY Format(Orders.OrderDate, 'mm/yyyy') " +
                "ORDER BY Format(Orders.OrderDate, 'mm/yyyy')";
            // Month text in mm/yyyy form also sorts month first, so "02/2023" lands after
            // "01/2024". The date sort runs before GetERPPerMonth fills the range.
            DataTable table = DataAccess.ExecuteSelect( sql, DataAccess.ConvertArrayListToDbParameters( parameters ) );
            MathUtilities.SortDataTableByDate( table, "Period", false );
            // Unlike the daily path, months are always filled across the range, and
            // FormatStringPerMonth is always told the data is not empty.
            DataTable dataWithEmptyMonth = ExportReportUtilities.GetERPPerMonth( table, startOrderDate, endOrderDate );

            return ExportReportUtilities.FormatStringPerMonth( dataWithEmptyMonth, false );
        }

        public DataTable GetSellReportPerYear( DateTime startOrderDate, DateTime endOrderDate, string storeID )
        {
            ArrayList parameters = new ArrayList();
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( false ) );

            string from = DateFilterHelper.CreateFromDateWithAnd( startOrderDate, parameters, "from", "Orders.OrderDate" );
            string to = DateFilterHelper.CreateToDateWithAnd( endOrderDate, parameters, "to", "Orders.OrderDate" );
            string sql =
                "SELECT SUM(Orders.Total) AS Total, " +
                "COUNT(Orders.OrderID) AS NumberOfOrder, " +
                "Format(Orders.OrderDate, 'yyyy') AS Period," +
                "SUM(OrderQuantity.Quantity) AS Quantity " +
                "FROM (Orders INNER JOIN " +
                "(SELECT OrderItem.OrderID, SUM(OrderItem.Quantity) AS Quantity " +
                "FROM OrderItem INNER JOIN Product ON OrderItem.ProductID = Product.ProductID " +
                "GROUP BY OrderItem.OrderID) AS OrderQuantity " +
                "ON Orders.OrderID = OrderQuantity.OrderID) " +
                "WHERE " +
                "Orders.PaymentComplete = @PaymentComplete " +
                "AND Orders.PaymentStatus = 'Completed' " +
                "AND Orders.Processed = @Processed " +
                "AND Orders.Cancelled = @Cancelled " +
                from +
                to +
                "GROUP BY Format(Orders.OrderDate, 'yyyy') " +
                "ORDER BY Format(Orders.OrderDate, 'yyyy')";
            // Four-digit year text already sorts in time order, e.g. "2023" before "2024", so this
            // path goes to GetERPPerYear without a date sort.
            DataTable table = DataAccess.ExecuteSelect( sql, DataAccess.ConvertArrayListToDbParameters( parameters ) );
            DataTable dataWithEmptyDay = ExportReportUtilities.GetERPPerYear( table, startOrderDate, endOrderDate );
            return ExportReportUtilities.FormatStringPerYear( dataWithEmptyDay, false );
        }

        public DataTable GetSellReportLast24Hours( DateTime startOrderDate, DateTime endOrderDate, string storeID )
        {
            ArrayList parameters = new ArrayList();
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( false ) );

            // Both bounds use the 24-hour helpers, the same choice the payment and shipping
            // builders make for Last24Hours.
            string from = DateFilterHelper.CreateFromDateFor24HoursWithAnd( startOrderDate, parameters, "from", "Orders.OrderDate" );
            string to = DateFilterHelper.CreateToDateFor24HoursWithAnd( endOrderDate, parameters, "to", "Orders.OrderDate" );
            // Grouping is by hour: the format keeps the hour and writes 00 for minutes, so orders
            // at 10:05 and 10:40 on the same morning share one row.
            string sql =
                "SELECT SUM(Orders.Total) AS Total, " +
                "COUNT(Orders.OrderID) AS NumberOfOrder, " +
                "Format(Orders.OrderDate, 'mm/dd/yyyy hh:00 AMPM') AS Period," +
                "SUM(OrderQuantity.Quantity) AS Quantity " +
                "FROM (Orders INNER JOIN " +
                "(SELECT OrderItem.OrderID, SUM(OrderItem.Quantity) AS Quantity " +
                "FROM OrderItem INNER JOIN Product ON OrderItem.ProductID = Product.ProductID " +
                "GROUP BY OrderItem.OrderID) AS OrderQuantity " +
                "ON Orders.OrderID = OrderQuantity.OrderID) " +
                "WHERE " +
                "Orders.PaymentComplete = @PaymentComplete " +
                "AND Orders.PaymentStatus = 'Completed' " +
                "AND Orders.Processed = @Processed " +
                "AND Orders.Cancelled = @Cancelled " +
                from +
                to +
                "GROUP BY Format(Orders.OrderDate, 'mm/dd/yyyy hh:00 AMPM') " +
                "ORDER BY Format(Orders.OrderDate, 'mm/dd/yyyy hh:00 AMPM')";
            DataTable table = DataAccess.ExecuteSelect( sql, DataAccess.ConvertArrayListToDbParameters( parameters ) );
            // Text order of the hour labels puts "01:00 PM" before "11:00 AM" on the same day, so
            // the hourly sorter restores time order. No filling is done here, and
            // FormatStringPerDay receives false.
            MathUtilities.SortDataTableByDate24Hours( table, "Period", false );
            return ExportReportUtilities.FormatStringPerDay( table, false );
        }
    }
}
