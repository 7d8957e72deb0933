/*
 * Builds customer report tables from SQL assembled out of fragments: registration counts grouped
 * by hour, day or month, and a ranking of customers by order count or spending.
 * GetCustomerReportData first resolves a Custom period to a concrete one, then picks the grouping.
 * Today and Yesterday group by hour, Last24Hours by hour within the 24-hour window, ThisYear and
 * Last3Years by month, and every other period by day. Each grouping has an unpaged public method,
 * which passes an empty sortBy and so issues no ORDER BY, and a private paged wrapper that keys
 * the table, records the unpaged count and copies one page. GetTopCustomerReportData ranks
 * customers with the same TOP-plus-ORDER BY pattern as the best-selling report.
 */
using System;
using System.Data;
using System.Collections;
using System.Text.RegularExpressions;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.DataAccess.Implementation.DbImplementation;

namespace Torvalio.Reports
{
    public class CustomerReportBuilder
    {
        const int DayMonthConversionXAxisThreshold = 60;
        
        /// <summary>
        /// Aggregates for the per-customer subquery. "Quantity" lists the order count first, and
        /// any other keyword lists the summed order total first. Both produce the NumberOfOrder and
        /// Total aliases that the outer SELECT divides to get Average.
        /// </summary>
        private string GetTopKeyword( string keyword )
        {
            if ( keyword == "Quantity" )
                return "Count(OrderID) as NumberOfOrder, SUM" + CreateTotalSqlNoAs() + " AS Total";
            else
                return "SUM" + CreateTotalSqlNoAs() + " AS Total, Count(OrderID) as NumberOfOrder";
        }

        /// <summary>
        /// Order total as SQL text: subtotal plus tax, shipping and handling, less coupon discount
        /// and gift certificate. For 100 + 8 + 10 + 2 - 5 - 15, an order counts 100. The leading
        /// space and parentheses let callers prefix it with SUM.
        /// </summary>
        private string CreateTotalSqlNoAs()
        {
            return " (Subtotal + Tax + ShippingCost + HandlingFee - CouponDiscount - GiftCertificate) ";
        }

        /// <summary>
        /// Ranking used with TOP: "Quantity" ranks customers by number of orders, and anything else
        /// ranks them by the summed total from CreateTotalSqlNoAs.
        /// </summary>
        private string GetKeyword( string keyword )
        {
            if ( keyword == "Quantity" )
                return "Count(OrderID) DESC";
            else
                return "SUM" + CreateTotalSqlNoAs() + " DESC";
        }

        /// <summary>
        /// "All" adds no TOP. Otherwise the value is parsed as an integer before it is
        /// concatenated, so "5" gives "TOP 5" and non-numeric text throws FormatException.
        /// </summary>
        private string GetTopNumber( string numberOfResult )
        {
            if ( numberOfResult == "All" )
                return "";

            return "TOP " + Convert.ToInt32( numberOfResult );
        }

        /// <summary>
        /// Only a case-insensitive "DESC" becomes DESC. Null, empty, "asc" or any other word
        /// becomes ASC, so the direction written into the SQL is always one of the two keywords.
        /// </summary>
        private string GetSafeSortDirection( string direction )
        {
            if ( String.Equals( direction, "DESC", StringComparison.OrdinalIgnoreCase ) )
                return "DESC";
            return "ASC";
        }

        /// <summary>
        /// Accepts one token of letters, digits, underscores and dots, optionally followed by a
        /// single space and ASC or DESC. "Total DESC" passes, while "Total DESC, Email" or anything
        /// containing quotes fails.
        /// </summary>
        private bool IsSafeSortExpression( string sortBy )
        {
            return Regex.IsMatch( sortBy, @"^[A-Za-z0-9_\.]+( (ASC|DESC))?$", RegexOptions.IgnoreCase );
        }

        /// <summary>
        /// sortBy is "&lt;column&gt;" or "&lt;column&gt; &lt;direction&gt;" separated by a single
        /// space; a missing direction sorts ascending. "RegisterPeriod" sorts by the same date
        /// expression the query groups on for the given granularity. Any other column sorts by the
        /// registration count.
        /// </summary>
        private string CreateSortString( string sortBy, string function )
        {
            // Appending a space before Split guarantees that index 1 exists. "RegisterPeriod"
            // splits to "RegisterPeriod" and "", giving ASC, while "RegisterPeriod DESC" gives
            // DESC.
            string[] orderby = ( sortBy + " " ).Split( ' ' );
            if ( orderby [0] == "RegisterPeriod" )
            {
                // "year" matches the monthly query, "day" the daily one, and any other value the
                // hourly one, so the ORDER BY uses the same expression the query groups on.
                if ( function == "year" )
                {
                    return "ORDER BY " + Sql.CreateYearMonthFormat( "RegisterDate" ) + GetSafeSortDirection( orderby [1] );
                }
                else if ( function == "day" )
                {
                    return "ORDER BY " + Sql.CreateDateFormat( "RegisterDate" ) + GetSafeSortDirection( orderby [1] );
                }
                else
                {
                    return "ORDER BY " + Sql.CreateHourFormat( "RegisterDate" ) + GetSafeSortDirection( orderby [1] );
                }
            }
            return "ORDER BY COUNT(UserName) " + GetSafeSortDirection( orderby [1] );
        }

        private DataTable GetCustomerReport( string sortBy, DateTime startDate, DateTime endDate )
        {
            string strSortBy;
            // An empty sortBy, as passed by the unpaged public overload, adds no ORDER BY, so rows
            // come back in whatever order the database returns them.
            if ( !String.IsNullOrEmpty( sortBy ) )
            {
                strSortBy = CreateSortString( sortBy, "day" );
            }
            else
            {
                strSortBy = "";
            }

            ArrayList paramList = new ArrayList();

            // Daily grouping uses the same date expression in SELECT and GROUP BY. The from
            // fragment follows WHERE directly, so it is the variant without a leading AND, and the
            // to fragment supplies its own.
            string sqlCmd =
                "SELECT " + Sql.CreateDateFormat( "RegisterDate" ) + " as RegisterPeriod, " +
                "COUNT(UserName) as RegisterCustomer " +
                " FROM Customer WHERE " +
                DateFilterHelper.CreateFromDateNoAnd( startDate, paramList, "from", "RegisterDate" ) +
                DateFilterHelper.CreateToDateWithAnd( endDate, paramList, "to", "RegisterDate" ) +
                "GROUP BY " + Sql.CreateDateFormat( "RegisterDate" ) + " " +
                strSortBy;

            return DataAccess.ExecuteSelect( sqlCmd, DataAccess.ConvertArrayListToDbParameters( paramList ) );
        }

        private DataTable GetYearCustomerReport( string sortBy, DateTime startDate, DateTime endDate )
        {
            string strSortBy;
            if ( !String.IsNullOrEmpty( sortBy ) )
            {
                strSortBy = CreateSortString( sortBy, "year" );
            }
            else
            {
                strSortBy = "";
            }

            ArrayList paramList = new ArrayList();

            // Monthly grouping: every non-aggregated expression in the SELECT list is repeated in
            // GROUP BY, as SQL requires. RegisterPeriod is the month-year label, and RegisterDate
            // is the year-month form that CreateSortString orders by for "year".
            string sqlCmd =
                "SELECT " + Sql.CreateMonthNumberFormat( "RegisterDate" ) + " as [MonthNumber], " +
                Sql.CreateMonthNameFormat( "RegisterDate" ) + " as [MonthName], " +
                Sql.CreateYearFormat( "RegisterDate" ) + " as [Year], " +
                Sql.CreateMonthYearFormat( "RegisterDate" ) + " as RegisterPeriod, " +
                Sql.CreateYearMonthFormat( "RegisterDate" ) + " as RegisterDate, " +

                "      COUNT(UserName) as RegisterCustomer " +
                "FROM Customer WHERE " +
                DateFilterHelper.CreateFromDateNoAnd( startDate, paramList, "from", "RegisterDate" ) +
                DateFilterHelper.CreateToDateWithAnd( endDate, paramList, "to", "RegisterDate" ) +
                "GROUP BY " + Sql.CreateMonthNumberFormat( "RegisterDate" ) + " , " + Sql.CreateMonthNameFormat( "RegisterDate" ) + " , "
                + Sql.CreateYearFormat( "RegisterDate" ) + " , " + Sql.CreateMonthYearFormat( "RegisterDate" ) + " , "
                + Sql.CreateYearMonthFormat( "RegisterDate" ) + " " + strSortBy;

            return DataAccess.ExecuteSelect( sqlCmd, DataAccess.ConvertArrayListToDbParameters( paramList ) );
        }

        private DataTable GetOneDayReport( string sortBy, DateTime startDate, DateTime endDate, string reportType )
        {
            string strSortBy;
            string strFromDate;
            string strToDate;

            if ( !String.IsNullOrEmpty( sortBy ) )
            {
                strSortBy = CreateSortString( sortBy, "hour" );
            }
            else
            {
                strSortBy = "";
            }
            ArrayList paramList = new ArrayList();

            // "24Hours" selects the 24-hour filter helpers. Any other value, such as "OneDay",
            // uses the plain range helpers.
            if ( reportType == "24Hours" )
            {
                strFromDate = DateFilterHelper.CreateFromDateFor24HoursNoAnd( startDate, paramList, "from", "RegisterDate" );
                strToDate = DateFilterHelper.CreateToDateFor24HoursWithAnd( endDate, paramList, "to", "RegisterDate" );
            }
            else
            {
                strFromDate = DateFilterHelper.CreateFromDateNoAnd( startDate, paramList, "from", "RegisterDate" );
                strToDate = DateFilterHelper.CreateToDateWithAnd( endDate, paramList, "to", "RegisterDate" );
            }


            // Grouping by date as well as hour keeps the same hour on two different days apart,
            // which matters when a 24-hour window crosses midnight. That is why the 24-hour paging
            // wrapper keys on both columns.
            string strSQLCmd =
                "SELECT " + Sql.CreateDateFormat( "RegisterDate" ) + " as RegisterDate" + ", " + Sql.CreateHourFormat( "RegisterDate" )
                + " as RegisterPeriod " + ", Count(UserName) as RegisterCustomer " +
                "FROM Customer WHERE " +
                strFromDate +
                strToDate +
                "GROUP BY " + Sql.CreateDateFormat( "RegisterDate" ) + " , " + Sql.CreateHourFormat( "RegisterDate" ) + " " + strSortBy;

            return DataAccess.ExecuteSelect( strSQLCmd, DataAccess.ConvertArrayListToDbParameters( paramList ) );
        }

        private DataTable Get24HoursCustomerReport( string sortBy, DateTime startDate, DateTime endDate )
        {
            DataTable table = GetOneDayReport( sortBy, startDate, endDate, "24Hours" );
            return table;
        }

        private DataTable GetOneDayCustomerReport( string sortBy, DateTime startDate, DateTime endDate )
        {
            DataTable table = GetOneDayReport( sortBy, startDate, endDate, "OneDay" );
            return table;
        }

        public DataTable GetCustomerReport( DateTime startDate, DateTime endDate )
        {
            return GetCustomerReport( "", startDate, endDate );
        }

        /// <summary>
        /// The paging wrappers set RegisterPeriod as the primary key (the 24-hour one RegisterDate
        /// and RegisterPeriod). This relies on each key occurring once in the grouped result.
        /// howManyItems is the count before paging.
        /// </summary>
        private DataTable GetCustomerReport( string sortBy, DateTime startDate, DateTime endDate, int startIndex, int endIndex, out int howManyItems )
        {
            // There is no in-memory re-sort here: any ordering comes from the ORDER BY built into
            // the query.
            DataTable table = GetCustomerReport( sortBy, startDate, endDate );
            howManyItems = table.Rows.Count;
            DataColumn[] keys = new DataColumn[1];
            keys[0] = table.Columns["RegisterPeriod"];
            table.PrimaryKey = keys;
            return DataAccess.CopyTableRows( table, startIndex, endIndex );
        }

        public DataTable GetYearCustomerReport( DateTime startDate, DateTime endDate )
        {
            return GetYearCustomerReport( "", startDate, endDate );
        }

        /// <summary>
        /// Same pattern as the daily wrapper, keyed on the month-year label, which appears once per
        /// grouped month.
        /// </summary>
        private DataTable GetYearCustomerReport( string sortBy, DateTime startDate, DateTime endDate, int startIndex, int endIndex, out int howManyItems )
        {
            DataTable table = GetYearCustomerReport( sortBy, startDate, endDate );
            howManyItems = table.Rows.Count;
            DataColumn[] keys = new DataColumn[1];
            keys[0] = table.Columns["RegisterPeriod"];
            table.PrimaryKey = keys;
            return DataAccess.CopyTableRows( table, startIndex, endIndex );
        }

        /// <summary>
        /// Ranks customers. The subquery groups qualifying orders per CustomerID, can be limited
        /// with TOP and ordered by the ranking, and is inner-joined to Customer, so customers
        /// without matching orders never appear.
        /// </summary>
        private DataTable GetTopCustomerReport( string topKeyword, string numberOfResult, string sortBy, DateTime startDate, DateTime endDate, PeriodType period )
        {
            string strFromDate;
            string strToDate;

            ArrayList paramList = new ArrayList();
            // Values for PaymentComplete, Processed and Cancelled, added in placeholder order
            // ahead of the date parameters the helpers receive.
            paramList.Add( DataAccess.CreateParameterBool( true ) );
            paramList.Add( DataAccess.CreateParameterBool( true ) );
            paramList.Add( DataAccess.CreateParameterBool( false ) );

            // Last24Hours uses the 24-hour filter helpers and every other period the plain range
            // helpers. The fragments follow the Cancelled test and must bring their own AND.
            if ( period != PeriodType.Last24Hours )
            {
                strFromDate = DateFilterHelper.CreateFromDateWithAnd( startDate, paramList, "from", "OrderDate" );
                strToDate = DateFilterHelper.CreateToDateWithAnd( endDate, paramList, "to", "OrderDate" );
            }
            else
            {
                strFromDate = DateFilterHelper.CreateFromDateFor24HoursWithAnd( startDate, paramList, "from", "OrderDate" );
                strToDate = DateFilterHelper.CreateToDateFor24HoursWithAnd( endDate, paramList, "to", "OrderDate" );
            }

            // The subquery gets an ORDER BY only when TOP is used, so that TOP keeps the
            // highest-ranked customers.
            string orderByTopKeyword = "";
            if ( numberOfResult != "All" )
                orderByTopKeyword = "ORDER BY " + GetKeyword( topKeyword );

            string orderByUser = "";
            // sortBy must not be null, because Contains is called on it directly. Average is a
            // computed alias, so it is ordered by its expression: "Average DESC" gives ORDER BY
            // (Total/NumberOfOrder) DESC. Other values are used verbatim only when
            // IsSafeSortExpression accepts them; otherwise the outer query has no ORDER BY.
            if ( sortBy.Contains( "Average" ) )
            {
                string[] orderby = ( sortBy + " " ).Split( ' ' );
                orderByUser = "ORDER BY (Total/NumberOfOrder) " + GetSafeSortDirection( orderby [1] );
            }
            else if ( IsSafeSortExpression( sortBy ) )
                orderByUser = "ORDER BY " + sortBy;

            string sqlCmd =
                "SELECT Total, NumberOfOrder, (Total/NumberOfOrder) as Average, Customer.UserName, Customer.FirstName, Customer.LastName, Customer.RegisterDate, Customer.Email, Customer.WholeSaleLevel, Customer.Phone, Customer.CustomerID " +
                "FROM Customer " +
                "INNER JOIN (SELECT " + GetTopNumber( numberOfResult ) + " " + GetTopKeyword( topKeyword ) +
                " , CustomerID FROM Orders WHERE PaymentComplete = @PaymentComplete AND Processed = @Processed And Cancelled = @Cancelled  "
                + strFromDate + strToDate +
                "GROUP BY CustomerID " + orderByTopKeyword + ") AS O " +
                "ON Customer.CustomerID = O.CustomerID " + orderByUser;

            DataTable table = DataAccess.ExecuteSelect( sqlCmd, DataAccess.ConvertArrayListToDbParameters( paramList ) );
            if ( numberOfResult != "All" )
            {
                int num = Convert.ToInt32( numberOfResult );
                if ( sortBy.Contains( "ASC" ) )
                {
                    if ( table.Rows.Count > num )
                    {
                        int itemsNeedToDlete = table.Rows.Count - num;
                        for ( int i = 0; i < itemsNeedToDlete; i++ )
                        {
                            table.Rows.RemoveAt( i );
                        }
                    }
                }
                else
                {
                    // Rows are removed at index num until num remain; with num 5 and 7 rows, index
                    // 5 is removed twice.
                    if ( table.Rows.Count > num )
                    {
                        int itemsNeedToDlete = table.Rows.Count - num;
                        for ( int i = 0; i < itemsNeedToDlete; i++ )
                        {
                            table.Rows.RemoveAt( num );
                        }
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// Unlike the registration wrappers, this one re-sorts in memory. DataView.ToTable returns
        /// the rows in sortBy order, where Average is an ordinary result column, before
        /// CopyTableRows takes the page. howManyItems is the count before paging.
        /// </summary>
        private DataTable GetTopCustomerReport( string topKeyword, string numberOfResult, string sortBy, DateTime startDate, DateTime endDate, int startIndex, int endIndex, PeriodType period, out int howManyItems )
        {
            DataTable table = GetTopCustomerReport( topKeyword, numberOfResult, sortBy, startDate, endDate, period );
            howManyItems = table.Rows.Count;
            DataColumn[] keys = new DataColumn[1];
            keys[0] = table.Columns["Customer.CustomerID"];
            table.PrimaryKey = keys;
            DataView dataView = new DataView( table );
            dataView.Sort = sortBy;
            DataTable sortedTable = dataView.ToTable();
            return DataAccess.CopyTableRows( sortedTable, startIndex, endIndex );
        }

        public DataTable GetOneDayCustomerReport( DateTime startDate, DateTime endDate )
        {
            return GetOneDayCustomerReport( "", startDate, endDate );
        }

        private DataTable GetOneDayCustomerReport( string sortBy, DateTime startDate, DateTime endDate, int startIndex, int endIndex, out int howManyItems )
        {
            DataTable table = GetOneDayCustomerReport( sortBy, startDate, endDate );
            howManyItems = table.Rows.Count;
            DataColumn[] keys = new DataColumn[1];
            keys[0] = table.Columns["RegisterPeriod"];
            table.PrimaryKey = keys;
            return DataAccess.CopyTableRows( table, startIndex, endIndex );
        }

        public DataTable Get24HoursCustomerReport( DateTime startDate, DateTime endDate )
        {
            return Get24HoursCustomerReport( "", startDate, endDate );
        }

        private DataTable Get24HoursCustomerReport( string sortBy, DateTime startDate, DateTime endDate, int startIndex, int endIndex, out int howManyItems )
        {
            DataTable table = Get24HoursCustomerReport( sortBy, startDate, endDate );
            howManyItems = table.Rows.Count;
            DataColumn[] keys = new DataColumn[2];
            keys[0] = table.Columns["RegisterDate"];
            keys[1] = table.Columns["RegisterPeriod"];
            table.PrimaryKey = keys;
            return DataAccess.CopyTableRows( table, startIndex, endIndex );
        }

        /// <summary>
        /// TopNumberOfProductBuyer ranks by number of orders. TopProductTotalPriceBuyer and
        /// UserRegistration rank by spending, and any other type yields an empty keyword that the
        /// helpers also treat as spending.
        /// </summary>
        public DataTable GetTopCustomerReportData( string sortBy, PeriodType period, CustomerReportType customerReportType, string numDisplay, DateTime startDate, DateTime endDate, int startIndex, int endIndex, out int totalItems )
        {
            string newTopKeyword = String.Empty;
            if ( customerReportType == CustomerReportType.TopNumberOfProductBuyer )
                newTopKeyword = "Quantity";
            else if ( customerReportType == CustomerReportType.TopProductTotalPriceBuyer ||
                customerReportType == CustomerReportType.UserRegistration )
                newTopKeyword = "Total";
            DataTable table = GetTopCustomerReport( newTopKeyword, numDisplay, sortBy, startDate, endDate, startIndex, endIndex, period, out totalItems );
            return table;
        }

        public DataTable GetCustomerReportData( string sortBy, PeriodType period, DateTime startDate, DateTime endDate, int startIndex, int endIndex, out int totlaItems )
        {
            DataTable table;
            // Custom is first turned into a concrete period by
            // ReportFilterUtilities.ResolveCustomPeriodType from the two dates, then dispatched
            // like the preset periods.
            if ( period == PeriodType.Custom )
                period = ReportFilterUtilities.ResolveCustomPeriodType( startDate, endDate );

            if ( period == PeriodType.Yesterday ||
                period == PeriodType.Today )
            {
                table = GetOneDayCustomerReport( sortBy, startDate, endDate, startIndex, endIndex, out totlaItems );
            }
            else if ( period == PeriodType.Last24Hours )
            {
                table = Get24HoursCustomerReport( sortBy, startDate, endDate, startIndex, endIndex, out totlaItems );
            }
            else if ( period == PeriodType.ThisYear ||
                period == PeriodType.Last3Years )
            {
                table = GetYearCustomerReport( sortBy, startDate, endDate, startIndex, endIndex, out totlaItems );
            }
            else
            {
                table = GetCustomerReport( sortBy, startDate, endDate, startIndex, endIndex, out totlaItems );
            }

            return table;
        }

        /// <summary>
        /// Same dispatch as the paged overload, but it returns whole tables with no total count and
        /// no page cut.
        /// </summary>
        public DataTable GetCustomerReportData( PeriodType period, DateTime startDate, DateTime endDate )
        {
            DataTable table;
            if ( period == PeriodType.Custom )
                period = ReportFilterUtilities.ResolveCustomPeriodType( startDate, endDate );

            if ( period == PeriodType.Yesterday ||
                period == PeriodType.Today )
            {
                table = GetOneDayCustomerReport( startDate, endDate );
            }
            else if ( period == PeriodType.Last24Hours )
            {
                table = Get24HoursCustomerReport( startDate, endDate );
            }
            else if ( period == PeriodType.ThisYear ||
                period == PeriodType.Last3Years )
            {
                table = GetYearCustomerReport( startDate, endDate );
            }
            else
            {
                table = GetCustomerReport( startDate, endDate );
            }

            return table;
        }

        /// <summary>
        /// Unpaged ranking: the table keeps the outer query's order, and no in-memory sort or
        /// primary key is applied.
        /// </summary>
        public DataTable GetTopCustomerReportData( string sortBy, PeriodType period, CustomerReportType customerReportType, string numDisplay, DateTime startDate, DateTime endDate )
        {
            string newTopKeyword = String.Empty;
            if ( customerReportType == CustomerReportType.TopNumberOfProductBuyer )
                newTopKeyword = "Quantity";
            else if ( customerReportType == CustomerReportType.TopProductTotalPriceBuyer ||
                customerReportType == CustomerReportType.UserRegistration )
                newTopKeyword = "Total";

            DataTable table = GetTopCustomerReport( newTopKeyword, numDisplay, sortBy, startDate, endDate, period );
            return table;
        }
    }
}
