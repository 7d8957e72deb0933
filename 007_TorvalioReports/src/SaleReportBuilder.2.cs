/*
 * Builds sales report tables from the Orders and OrderItem tables, grouped by hour of day, by day
 * or by month depending on the requested period. GetReportData resolves the period into one of
 * four report shapes. It then calls either the unsorted, unpaged public method or a private
 * counterpart that sorts, counts every row and then cuts out one page. Each shape is a single SQL
 * statement with two derived tables, one of order totals and one of item quantities, which are
 * filtered the same way and joined on the grouping columns. Parameters are collected in an
 * ArrayList and passed with the SQL to DataAccess.ExecuteSelect.
 */
using System;
using System.Data;
using System.Collections;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.DataAccess.Implementation;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace Torvalio.Reports
{
    public class SaleReportBuilder
    {
        private const int DayMonthConversionXAxisThreshold = 60;

        /// <summary>
        /// Accepts one column name, optionally in brackets and optionally preceded by one table
        /// name and a dot, then optionally a single space and ASC or DESC in any case; for example
        /// "O.Total DESC" and "[AvgQuantity]" match, while a second space, a comma or any other
        /// character makes the match fail.
        /// </summary>
        private static readonly Regex SortExpressionPattern = new Regex(
            @"^\[?\w+\]?(\.\[?\w+\]?)?( (?i:ASC|DESC))?$" );

        /// <summary>
        /// Net total of one order: subtotal, tax, shipping and handling, minus coupon discount and
        /// gift certificate; for 100 + 8 + 10 + 2 - 5 - 20 the order counts as 95. It has no alias
        /// and is padded with spaces and parentheses so that "SUM" or "AVG" can be placed directly
        /// in front of it.
        /// </summary>
        private string CreateTotalSqlNoAs()
        {
            return " (Subtotal + Tax + ShippingCost + HandlingFee - CouponDiscount - GiftCertificate) ";
        }

        /// <summary>
        /// Turns a sort expression into an ORDER BY clause for the query that joins the O and OI
        /// derived tables.
        /// </summary>
        private string CreateSortString( string sortBy )
        {
            // Validation comes first, so a rejected expression throws ArgumentException before any
            // SQL is built; callers only pass non-empty strings, since IsMatch throws on null.
            if ( !SortExpressionPattern.IsMatch( sortBy ) )
            {
                throw new ArgumentException( "Invalid sort expression.", "sortBy" );
            }

            // The AvgQuantity test must come before the Quantity test, because "AvgQuantity" also
            // contains "Quantity"; the checks are case-sensitive, so a lowercase name falls
            // through to the last branch.
            if ( sortBy.Contains( "AvgQuantity" ) )
            {
                string[] sort = ( sortBy + " " ).Split( ' ' );
                // AvgQuantity is not a real column, so the sort repeats the division expression;
                // sort[1] is the direction, empty for a bare "AvgQuantity".
                return "Order BY " + DbImplementation.Sql.CreateDivideFucntion( "Quantity", "NumberOfOrder" ) + sort[ 1 ];
            }
            else if ( sortBy.Contains( "Quantity" ) )
            {
                // Quantity exists only in the OI derived table, so OI is the prefix offered here.
                return "ORDER BY " + DbImplementation.Sql.AddTablePrefixIfNecessary( sortBy, "OI" );
            }
            else
            {
                // Every other column, such as Total, Period or SortDate, comes from the O derived
                // table.
                return "ORDER BY " + DbImplementation.Sql.AddTablePrefixIfNecessary( sortBy, "O" );
            }
        }

        /// <summary>
        /// Hourly report for the one-day and 24-hour periods. A reportType of "24Hours" picks the
        /// 24-hour date filter helpers, and any other value picks the plain ones. Rows are keyed by
        /// calendar date plus hour.
        /// </summary>
        private DataTable GetOneDayTable( string sortBy,
            DateTime? startOrderDate, DateTime? endOrderDate, string reportType, string storeID )
        {
            //reportType = "24Hours", "OneDay"
            string sortString, fromDate1, fromDate2, toDate1, toDate2, storeSQL1, storeSQL2;

            // The three booleans fill PaymentComplete, Processed and Cancelled, so only paid,
            // processed and not cancelled orders are counted. Each helper call below receives this
            // list and a parameter name. The list is built in the same order as the placeholders
            // appear in the SQL text, so keep the two in step when adding a filter.
            ArrayList list = new ArrayList();
            list.Add( DataAccess.CreateParameterBool( true ) );
            list.Add( DataAccess.CreateParameterBool( true ) );
            list.Add( DataAccess.CreateParameterBool( false ) );
            if ( reportType == "24Hours" )
            {
                fromDate1 = DateFilterHelper.CreateFromDateFor24HoursWithAnd(
                    startOrderDate, list, "From1", "OrderDate" );
                toDate1 = DateFilterHelper.CreateToDateFor24HoursWithAnd(
                    endOrderDate, list, "To1", "OrderDate" );
            }
            else
            {
                fromDate1 = DateFilterHelper.CreateFromDateWithAnd(
                    startOrderDate, list, "From1", "OrderDate" );
                toDate1 = DateFilterHelper.CreateToDateWithAnd(
                    endOrderDate, list, "To1", "OrderDate" );
            }
            storeSQL1 = "";
            // A storeID of "0" adds no store condition, so all stores are counted; any other
            // value, null included, adds the condition and its parameter.
            if ( storeID != "0" )
            {
                storeSQL1 = "AND StoreID = @StoreID1 ";
                list.Add( DataAccess.CreateParameterString( storeID ) );
            }

            // The second subquery has its own placeholders (suffix 1 or 2), so the same flags,
            // date bounds and store value are added again for it. Both halves must filter
            // identically, or a period's totals and its quantity would be drawn from different
            // sets of orders.
            list.Add( DataAccess.CreateParameterBool( true ) );
            list.Add( DataAccess.CreateParameterBool( true ) );
            list.Add( DataAccess.CreateParameterBool( false ) );
            // The 24-hour choice is made again for the second half and has to match the first.
            if ( reportType == "24Hours" )
            {
                fromDate2 = DateFilterHelper.CreateFromDateFor24HoursWithAnd(
                    startOrderDate, list, "From2", "OrderDate" );
                toDate2 = DateFilterHelper.CreateToDateFor24HoursWithAnd(
                    endOrderDate, list, "To2", "OrderDate" );
            }
            else
            {
                fromDate2 = DateFilterHelper.CreateFromDateWithAnd(
                    startOrderDate, list, "From2", "OrderDate" );
                toDate2 = DateFilterHelper.CreateToDateWithAnd(
                    endOrderDate, list, "To2", "OrderDate" );
            }
            storeSQL2 = "";
            if ( storeID != "0" )
            {
                storeSQL2 = "AND StoreID = @StoreID2 ";
                list.Add( DataAccess.CreateParameterString( storeID ) );
            }
            // An empty or null sortBy adds no ORDER BY, leaving the rows in whatever order the
            // database returns.
            if ( !string.IsNullOrEmpty( sortBy ) )
            {
                sortString = CreateSortString( sortBy );
            }
            else
            {
                sortString = "";
            }
            // O sums order totals from Orders alone, and OI sums item quantities from Orders
            // joined with OrderItem. Summing totals after joining OrderItem would repeat each
            // order once per item. The inner join keeps only date-hour pairs that appear in both
            // halves, and AvgQuantity divides the summed quantity by the order count.
            string sql = @"SELECT O.OrderDate, O.Period, Total, NumberOfOrder, Average, Quantity, TotalTax, TotalShippingCost, " +
                DbImplementation.Sql.CreateDivideFucntion( "Quantity", "NumberOfOrder" ) + 
                @" as AvgQuantity " +
                @"FROM( SELECT " +
                DbImplementation.Sql.CreateDateFormat( "OrderDate" ) +
                " as OrderDate, " + 
                DbImplementation.Sql.CreateHourFormat( "OrderDate" ) +
                " as Period, " +
                @"SUM" + CreateTotalSqlNoAs() + @" AS Total, Count(Orders.OrderID) as NumberOfOrder, AVG" +
                CreateTotalSqlNoAs() + @" AS Average, " +
                @"Sum (Tax) as TotalTax, Sum (ShippingCost) as TotalShippingCost " +
                @"FROM Orders WHERE PaymentComplete = @PaymentComplete "
                +"AND Processed = @Processed And Cancelled = @Cancelled " + 
                fromDate1 + toDate1 + storeSQL1 + @"Group By " +
                DbImplementation.Sql.CreateDateFormat( "OrderDate" ) +
                " , " +
                DbImplementation.Sql.CreateHourFormat( "OrderDate" ) +
                @" ) O " +
                @"INNER JOIN (SELECT " +
                DbImplementation.Sql.CreateDateFormat( "OrderDate" ) +
                @" as OrderDate, " + 
                DbImplementation.Sql.CreateHourFormat( "OrderDate" ) +
                @" as Period, " + 
                "SUM(Quantity) as Quantity FROM Orders, OrderItem WHERE PaymentComplete = @PaymentComplete1 " +
                "AND Processed = @Processed1 And Cancelled = @Cancelled1 " + fromDate2 + toDate2 + 
                storeSQL2 + @"AND Orders.OrderID = OrderItem.OrderID Group By " +
                DbImplementation.Sql.CreateDateFormat( "OrderDate" ) +
                 " , " +
                DbImplementation.Sql.CreateHourFormat( "OrderDate" ) +
                @") OI On O.Period = OI.Period and O.OrderDate = OI.OrderDate " + sortString;
            return DataAccess.ExecuteSelect( sql, DataAccess.ConvertArrayListToDbParameters( list ) );
        }

        /// <summary>
        /// Only the 24-hour path takes non-nullable dates; they convert to DateTime? when passed
        /// on.
        /// </summary>
        private DataTable Get24HoursSaleReportTable( string sortBy,
            DateTime startOrderDate, DateTime endOrderDate, string storeID )
        {
            DataTable data = GetOneDayTable( sortBy,
             startOrderDate, endOrderDate, "24Hours", storeID );
            return data;
        }

        private DataTable GetOneDaySaleReportTable( string sortBy,
            DateTime? startOrderDate, DateTime? endOrderDate, string storeID )
        {
            DataTable data = GetOneDayTable( sortBy,
             startOrderDate, endOrderDate, "OneDay", storeID );
            return data;
        }

        /// <summary>
        /// Monthly report. Both halves group by month number, month name, year, month-year text
        /// (Period) and year-month text (SortDate), and the join matches all five, so each calendar
        /// month gives at most one row.
        /// </summary>
        private DataTable GetYearSaleReportTable( string sortBy,
            DateTime? startOrderDate, DateTime? endOrderDate, string storeID )
        {
            ArrayList list = new ArrayList();
            list.Add( DataAccess.CreateParameterBool( true ) );
            list.Add( DataAccess.CreateParameterBool( true ) );
            list.Add( DataAccess.CreateParameterBool( false ) );
            string fromDate1 = DateFilterHelper.CreateFromDateWithAnd(
                startOrderDate, list, "From1", "OrderDate" );
            string toDate1 = DateFilterHelper.CreateToDateWithAnd(
                endOrderDate, list, "To1", "OrderDate" );
            string storeSQL1 = "";
            if ( storeID != "0" )
            {
                storeSQL1 = "AND StoreID = @StoreID1 ";
                list.Add( DataAccess.CreateParameterString( storeID ) );
            }

            list.Add( DataAccess.CreateParameterBool( true ) );
            list.Add( DataAccess.CreateParameterBool( true ) );
            list.Add( DataAccess.CreateParameterBool( false ) );
            string fromDate2 = DateFilterHelper.CreateFromDateWithAnd(
                startOrderDate, list, "From2", "OrderDate" );
            string toDate2 = DateFilterHelper.CreateToDateWithAnd(
                endOrderDate, list, "To2", "OrderDate" );
            string storeSQL2 = "";
            if ( storeID != "0" )
            {
                storeSQL2 = "AND StoreID = @StoreID2 ";
                list.Add( DataAccess.CreateParameterString( storeID ) );
            }
            string sortString;
            if ( !string.IsNullOrEmpty( sortBy ) )
            {
                // Period holds month-year text, which sorts alphabetically; sorting by SortDate
                // (year-month) gives chronological order instead, in the direction given, if any.
                if ( sortBy.Contains( "Period" ) )
                {
                    // For example, "O.Period DESC" splits into "O.Period" and "DESC" and becomes
                    // "SortDate DESC", dropping the table prefix; the rewritten string is then
                    // validated by CreateSortString as usual.
                    string[] sort = sortBy.Split( ' ' );
                    sortBy = ( sort.Length > 1 ) ? "SortDate " + sort[ 1 ] : "SortDate";
                }
                sortString = CreateSortString( sortBy );
            }
            else
            {
                sortString = "";
            }

            // O.SortDate is in the select list, so the chronological sort key is returned with
            // each row.
            string sql = @"SELECT O.[MonthNumber], O.[MonthName], O.[Year], O.Period, Total, NumberOfOrder, Average, Quantity, O.SortDate, TotalTax, TotalShippingCost, " +
                DbImplementation.Sql.CreateDivideFucntion( "Quantity", "NumberOfOrder" ) + 
                @" as AvgQuantity " +
                @"FROM ( SELECT " +
                DbImplementation.Sql.CreateMonthNumberFormat( "OrderDate" ) +
                @" as [MonthNumber], " +
                DbImplementation.Sql.CreateMonthNameFormat( "OrderDate" ) +
                @" as [MonthName], " +
                DbImplementation.Sql.CreateYearFormat( "OrderDate" ) +
                @" as [Year], " +
                DbImplementation.Sql.CreateMonthYearFormat( "OrderDate" ) +
                @" as Period, " +
                DbImplementation.Sql.CreateYearMonthFormat( "OrderDate" ) +
                @" as SortDate, " +
                "SUM" +
                CreateTotalSqlNoAs() +
                @" AS Total, " +
                "Count(Orders.OrderID) as NumberOfOrder, " +
                "AVG" +
                CreateTotalSqlNoAs() +
                @" AS Average, " +
                "Sum (Tax) as TotalTax, Sum (ShippingCost) as TotalShippingCost " +
                "FROM Orders WHERE PaymentComplete = @PaymentComplete AND Processed = @Processed And Cancelled = @Cancelled " + 
                fromDate1 + toDate1 + storeSQL1 + @" GROUP BY " + 
                DbImplementation.Sql.CreateMonthNumberFormat( "OrderDate" ) +
                @" , " +
                DbImplementation.Sql.CreateMonthNameFormat( "OrderDate" ) +
                @" , " +
                DbImplementation.Sql.CreateYearFormat( "OrderDate" ) +
                @" , " +
                DbImplementation.Sql.CreateMonthYearFormat( "OrderDate" ) +
                @" , " +
                DbImplementation.Sql.CreateYearMonthFormat( "OrderDate" ) +
                @" ) O " +
                @"INNER JOIN " +
                "  (SELECT " +
                DbImplementation.Sql.CreateMonthNumberFormat( "OrderDate" ) +
                @" as [MonthNumber], " +
                DbImplementation.Sql.CreateMonthNameFormat( "OrderDate" ) +
                @" as [MonthName], " +
                DbImplementation.Sql.CreateYearFormat( "OrderDate" ) +
                @" as [Year], " +
                DbImplementation.Sql.CreateMonthYearFormat( "OrderDate" ) +
                @" as Period, " +
                DbImplementation.Sql.CreateYearMonthFormat( "OrderDate" ) +
                @" as SortDate, " +
                "SUM(Quantity) as Quantity " +
                "FROM Orders, OrderItem " +
                "WHERE PaymentComplete = @PaymentComplete1 " +
                "AND Processed = @Processed1 And Cancelled = @Cancelled1 " +
                fromDate2 + toDate2 + storeSQL2 + "AND Orders.OrderID = OrderItem.OrderID " +
                "GROUP BY " +
                DbImplementation.Sql.CreateMonthNumberFormat( "OrderDate" ) +
                @" , " +
                DbImplementation.Sql.CreateMonthNameFormat( "OrderDate" ) +
                @" , " +
                DbImplementation.Sql.CreateYearFormat( "OrderDate" ) +
                @" , " +
                DbImplementation.Sql.CreateMonthYearFormat( "OrderDate" ) +
                @" , " +
                DbImplementation.Sql.CreateYearMonthFormat( "OrderDate" ) +
                @" ) OI " +
                @" On O.[MonthNumber] = OI.[MonthNumber] and O.[MonthName] = OI.[MonthName] and " +
                @" O.[Year] = OI.[Year] and O.Period = OI.Period and O.SortDate = OI.SortDate " + sortString;
            return DataAccess.ExecuteSelect( sql, DataAccess.ConvertArrayListToDbParameters( list ) );
        }

        /// <summary>
        /// Daily report. Period is the formatted order date, used for grouping in each half and as
        /// the only join column.
        /// </summary>
        private DataTable GetSaleReportTable( string sortBy,
          DateTime? startOrderDate, DateTime? endOrderDate, string storeID )
        {
            ArrayList list = new ArrayList();
            list.Add( DataAccess.CreateParameterBool( true ) );
            list.Add( DataAccess.CreateParameterBool( true ) );
            list.Add( DataAccess.CreateParameterBool( false ) );
            string fromDate1 = DateFilterHelper.CreateFromDateWithAnd(
                startOrderDate, list, "From1", "OrderDate" );
            string toDate1 = DateFilterHelper.CreateToDateWithAnd(
                endOrderDate, list, "To1", "OrderDate" );
            string storeSQL1 = "";
            if ( storeID != "0" )
            {
                storeSQL1 = "AND StoreID = @StoreID1 ";
                list.Add( DataAccess.CreateParameterString( storeID ) );
            }

            list.Add( DataAccess.CreateParameterBool( true ) );
            list.Add( DataAccess.CreateParameterBool( true ) );
            list.Add( DataAccess.CreateParameterBool( false ) );
            string fromDate2 = DateFilterHelper.CreateFromDateWithAnd(
                startOrderDate, list, "From2", "OrderDate" );
            string toDate2 = DateFilterHelper.CreateToDateWithAnd(
                endOrderDate, list, "To2", "OrderDate" );
            string storeSQL2 = "";
            if ( storeID != "0" )
            {
                storeSQL2 = "AND StoreID = @StoreID2 ";
                list.Add( DataAccess.CreateParameterString( storeID ) );
            }
            
            string sortString;

            
            if ( !string.IsNullOrEmpty( sortBy ) )
            {
                sortString = CreateSortString( sortBy );
            }
            else
            {
                sortString = "";
            }

            // Same two-half layout as the hourly query, with one row per day that has both order
            // totals and item quantities.
            string sql = @"SELECT O.Period, Total, NumberOfOrder, Average, Quantity, TotalTax, TotalShippingCost, " +
                DbImplementation.Sql.CreateDivideFucntion( "Quantity", "NumberOfOrder" ) + @" as AvgQuantity " +
                @"FROM ( SELECT " +
                DbImplementation.Sql.CreateDateFormat( "OrderDate" ) +
                @" as Period, " +

                "       SUM" + 
                 CreateTotalSqlNoAs() + 
                @" AS Total, " +
                "COUNT(Orders.OrderID) as NumberOfOrder, " +
                "       AVG" +
                CreateTotalSqlNoAs() + 
                @" AS Average, " +
                "       Sum (Tax) as TotalTax, Sum (ShippingCost) as TotalShippingCost " +
                "       FROM Orders " +
                "       WHERE PaymentComplete = @PaymentComplete " +
                "       AND Processed = @Processed And Cancelled = @Cancelled " +
                fromDate1 + toDate1 + storeSQL1 +
                "       GROUP BY " +
                DbImplementation.Sql.CreateDateFormat( "OrderDate" ) +
                " ) O " +
                "INNER JOIN (" +
                "           SELECT " +
                DbImplementation.Sql.CreateDateFormat( "OrderDate" ) +
                " as Period," +
                "           SUM(Quantity) as Quantity " +
                "           FROM Orders, OrderItem " +
                "           WHERE PaymentComplete = @PaymentComplete1 " +
                "           AND Processed = @Processed1 And Cancelled = @Cancelled1 " +
                fromDate2 + toDate2 + storeSQL2 +
                "           and Orders.OrderID = OrderItem.OrderID " +
                "           GROUP BY " +
                DbImplementation.Sql.CreateDateFormat( "OrderDate" ) +
                "           ) OI ON O.Period = OI.Period  " + sortString;
            return DataAccess.ExecuteSelect( sql, DataAccess.ConvertArrayListToDbParameters( list ) );
        }

        /// <summary>
        /// Unsorted, unpaged daily report; the empty sortBy produces no ORDER BY.
        /// </summary>
        public DataTable GetSaleReport( DateTime? startOrderDate, DateTime? endOrderDate, string storeID )
        {
            return GetSaleReportTable(
                "", startOrderDate, endOrderDate, storeID );
        }

        /// <summary>
        /// Paged form. howManyItems is read from the full result before CopyTableRows keeps only
        /// the rows from startIndex to endIndex, so a caller can show the total count alongside one
        /// page.
        /// </summary>
        private DataTable GetSaleReport( string sortBy,
            DateTime? startOrderDate, DateTime? endOrderDate, int startIndex, int endIndex,
            string storeID, out int howManyItems )
        {
            DataTable data = GetSaleReportTable(
               sortBy, startOrderDate, endOrderDate, storeID );
            howManyItems = data.Rows.Count;
            data.PrimaryKey = new DataColumn[] { data.Columns[ "Period" ] };
            return DataAccess.CopyTableRows( data, startIndex, endIndex );
        }

        public DataTable GetOneDaySaleReport( DateTime? startOrderDate, DateTime? endOrderDate, string storeID )
        {
            return GetOneDaySaleReportTable(
                "", startOrderDate, endOrderDate, storeID );
        }

        private DataTable GetOneDaySaleReport( string sortBy,
            DateTime? startOrderDate, DateTime? endOrderDate, int startIndex, int endIndex, string storeID, out int howManyItems )
        {
            DataTable data = GetOneDaySaleReportTable(
               sortBy, startOrderDate, endOrderDate, storeID );
            howManyItems = data.Rows.Count;
            data.PrimaryKey = new DataColumn[] { data.Columns[ "Period" ] };
            return DataAccess.CopyTableRows( data, startIndex, endIndex );
        }

        public DataTable Get24HoursSaleReport( DateTime startOrderDate, DateTime endOrderDate, string storeID )
        {
            return Get24HoursSaleReportTable(
                "", startOrderDate, endOrderDate, storeID );
        }

        private DataTable Get24HoursSaleReport( string sortBy,
            DateTime startOrderDate, DateTime endOrderDate, int startIndex, int endIndex, string storeID, out int howManyItems )
        {
            DataTable data = Get24HoursSaleReportTable(
               sortBy, startOrderDate, endOrderDate, storeID );
            howManyItems = data.Rows.Count;
            // A 24-hour window can cross midnight, so the same hour may appear on two dates; the
            // key therefore combines OrderDate and Period.
            data.PrimaryKey = new DataColumn[] { data.Columns[ "OrderDate" ], data.Columns[ "Period" ] };
            return DataAccess.CopyTableRows( data, startIndex, endIndex );
        }

        public DataTable GetYearSaleReport( DateTime? startOrderDate, DateTime? endOrderDate, string storeID )
        {
            return GetYearSaleReportTable(
                "", startOrderDate, endOrderDate, storeID );
        }

        private DataTable GetYearSaleReport( string sortBy,
            DateTime? startOrderDate, DateTime? endOrderDate, int startIndex, int endIndex, string storeID, out int howManyItems )
        {
            DataTable data = GetYearSaleReportTable( 
                sortBy, startOrderDate, endOrderDate, storeID );
            howManyItems = data.Rows.Count;
            // Period, the month-year text, identifies a monthly row.
            data.PrimaryKey = new DataColumn[] { data.Columns[ "Period" ] };
            return DataAccess.CopyTableRows( data, startIndex, endIndex );
        }

        /// <summary>
        /// Main paged entry point. It picks the report shape from the period and fills totalItems
        /// with the row count before paging.
        /// </summary>
        public DataTable GetReportData(
            string sortBy,
            PeriodType period,
            DateTime startOrderDate,
            DateTime endOrderDate,
            int startIndex,
            int endIndex,
            string storeID,
            out int totalItems )
        {
            DataTable data;

            // Custom is first replaced by the type that
            // ReportFilterUtilities.ResolveCustomPeriodType returns for the two dates, so the
            // branches below treat it like a named period.
            if ( period == PeriodType.Custom )
            {
                period = ReportFilterUtilities.ResolveCustomPeriodType( startOrderDate, endOrderDate );
            }

            // Yesterday and Today give one row per date and hour, and Last24Hours does the same
            // with the 24-hour filters. ThisYear and Last3Years give one row per month, and every
            // other period gives one row per day.
            if ( period == PeriodType.Yesterday ||
                 period == PeriodType.Today )
            {
                data = GetOneDaySaleReport(
                sortBy, startOrderDate, endOrderDate, startIndex, endIndex, storeID, out totalItems );
            }
            else if ( period == PeriodType.Last24Hours )
            {
                data = Get24HoursSaleReport(
                sortBy, startOrderDate, endOrderDate, startIndex, endIndex, storeID, out totalItems );
            }
            else if ( period == PeriodType.ThisYear ||
                      period == PeriodType.Last3Years )
            {
                data = GetYearSaleReport(
                sortBy, startOrderDate, endOrderDate, startIndex, endIndex, storeID, out totalItems );
            }
            else
            {
                // This branch also receives any period not listed above.
                data = GetSaleReport(
                sortBy, startOrderDate, endOrderDate, startIndex, endIndex, storeID, out totalItems );
            }

            return data;
        }

        /// <summary>
        /// Unpaged form with the same period dispatch; it returns every row, with no ORDER BY.
        /// </summary>
        public DataTable GetReportData(
            PeriodType period,
            DateTime startOrderDate,
            DateTime endOrderDate,
            string storeID )
        {
            DataTable data;

            if ( period == PeriodType.Custom )
            {
                period = ReportFilterUtilities.ResolveCustomPeriodType( startOrderDate, endOrderDate );
            }

            if ( period == PeriodType.Yesterday ||
                 period == PeriodType.Today )
            {
                data = GetOneDaySaleReport(
                startOrderDate, endOrderDate, storeID );
            }
            else if ( period == PeriodType.Last24Hours )
            {
                data = Get24HoursSaleReport(
                startOrderDate, endOrderDate, storeID );
            }
            else if ( period == PeriodType.ThisYear ||
                      period == PeriodType.Last3Years )
            {
                data = GetYearSaleReport(
                startOrderDate, endOrderDate, storeID );
            }
            else
            {
                data = GetSaleReport(
                startOrderDate, endOrderDate, storeID );
            }

            return data;
        }
    }
}
