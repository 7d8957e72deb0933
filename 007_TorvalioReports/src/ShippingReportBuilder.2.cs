/*
 * Builds a shipping-method breakdown of paid, processed, uncancelled orders within a date range.
 * Each method's row holds its order count and its share of all matching orders as a percentage.
 * One SQL statement does the work. Its ORDER BY comes only from a whitelisted sort expression, and
 * every filter value goes in as a parameter collected in a single list. The public methods either
 * return the whole unsorted table or a sorted slice along with the full row count.
 */
using System;
using System.Data;
using Torvalio;
using System.Collections;
using System.Data.Common;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.DataAccess.Implementation;
using Torvalio.Shared.Utilities;

namespace Torvalio.Reports
{
    public class ShippingReportBuilder
    {
        /// <summary>
        /// Only these exact, case-sensitive words are accepted as the first word of a sort
        /// expression, so "percentage DESC" is rejected.
        /// </summary>
        private static readonly string[] AllowedSortColumns = { "SumShippingMethod", "ShippingMethod", "Percentage" };

        /// <summary>
        /// Splits on single spaces and accepts one or two words. "Percentage desc" passes because
        /// the direction is compared case-insensitively. "Percentage  DESC" with two spaces splits
        /// into three parts and fails. Callers must not pass null, because Split would throw; the
        /// caller checks for empty first.
        /// </summary>
        private bool IsValidSortExpression( string sortBy )
        {
            string[] parts = sortBy.Split( ' ' );
            if ( parts.Length > 2 || Array.IndexOf( AllowedSortColumns, parts[0] ) < 0 )
                return false;

            return parts.Length == 1
                || parts[1].Equals( "ASC", StringComparison.OrdinalIgnoreCase )
                || parts[1].Equals( "DESC", StringComparison.OrdinalIgnoreCase );
        }

        /// <summary>
        /// Collects parameters in the same order their placeholders appear in the SQL text. That
        /// order is: subquery flags, subquery dates, outer flags, outer dates.
        /// </summary>
        private DataTable GetShippingMethodReport( string sortBy, PeriodType period, DateTime startOrderDate, DateTime endOrderDate )
        {
            ArrayList arraylist = new ArrayList();

            // The three flags, true, true and false, fill the subquery's PaymentComplete,
            // Processed and Cancelled placeholders, so only paid, processed, uncancelled orders
            // are counted.
            arraylist.Add( DataAccess.CreateParameterBool( true ) );
            arraylist.Add( DataAccess.CreateParameterBool( true ) );
            arraylist.Add( DataAccess.CreateParameterBool( false ) );

            string fromDate;
            string fromDate2;
            string toDate;
            string toDate2;
            string orderByClause;
            
            // Each date helper receives arraylist and returns a fragment that is spliced into the
            // SQL. The from1/to1 names tie these bounds to the subquery.
            if ( period == PeriodType.Last24Hours )
            {
                fromDate = DateFilterHelper.CreateFromDateFor24HoursWithAnd( startOrderDate, arraylist, "from1", "OrderDate" );
                toDate = DateFilterHelper.CreateToDateFor24HoursWithAnd( endOrderDate, arraylist, "to1", "OrderDate" );
            }
            else
            {
                fromDate = DateFilterHelper.CreateFromDateWithAnd( startOrderDate, arraylist, "from1", "OrderDate" );
                toDate = DateFilterHelper.CreateToDateWithAnd( endOrderDate, arraylist, "to1", "OrderDate" );
            }

            // The same three flag values are added again for the outer query's @PaymentComplete1,
            // @Processed1 and @Cancelled1 placeholders.
            arraylist.Add( DataAccess.CreateParameterBool( true ) );
            arraylist.Add( DataAccess.CreateParameterBool( true ) );
            arraylist.Add( DataAccess.CreateParameterBool( false ) );

            // The outer bounds reuse the same dates, so the per-method counts and the total come
            // from the same set of orders.
            if (period == PeriodType.Last24Hours)
            {
                fromDate2 = DateFilterHelper.CreateFromDateFor24HoursWithAnd(startOrderDate, arraylist,"from2", "OrderDate");
                toDate2 = DateFilterHelper.CreateToDateFor24HoursWithAnd(endOrderDate, arraylist, "to2", "OrderDate");
            }
            else
            {
                fromDate2 = DateFilterHelper.CreateFromDateWithAnd(startOrderDate, arraylist, "from2", "OrderDate");
                toDate2 = DateFilterHelper.CreateToDateWithAnd(endOrderDate, arraylist, "to2", "OrderDate");
            }

            // An empty or rejected sort expression yields no ORDER BY at all, and the sort text
            // never reaches the SQL.
            if ( String.IsNullOrEmpty( sortBy ) || !IsValidSortExpression( sortBy ) )
                orderByClause = "";
            else
            {
                string[] arrayTemp = sortBy.Split( ' ' );
                string direction = arrayTemp.Length > 1 ? arrayTemp[1] : "";

                // Sort keys that are aliases are rewritten as aggregate expressions, and
                // arrayTemp[1] supplies the direction; a bare "SumShippingMethod" or "Percentage"
                // without a direction sorts in the default (ascending) direction.
                if ( sortBy.Contains( "SumShippingMethod" ) )
                    orderByClause = "ORDER BY COUNT(ShippingMethod) " + direction;
                else if ( sortBy.Contains( "Percentage" ) )
                    orderByClause = "ORDER BY " + DbImplementation.Sql.CreateDivideFucntion("(COUNT(ShippingMethod)*100)", "TotalShippingMethod") + direction;
                else
                    orderByClause = "ORDER BY " + sortBy;
            }            

            // Orders is cross-joined with the one-row derived table O that holds the overall
            // count. Each group's count times 100 is then divided by that total; for example, 30
            // of 120 orders gives 25. TotalShippingMethod appears in GROUP BY because the divide
            // expression uses it outside any aggregate.
            string sql =
                "SELECT COUNT(ShippingMethod) as SumShippingMethod, Orders.ShippingMethod, " +          
                   DbImplementation.Sql.CreateDivideFucntion("(COUNT(ShippingMethod)*100)","TotalShippingMethod") +
                   " as Percentage FROM Orders, (SELECT COUNT(ShippingMethod) as TotalShippingMethod FROM Orders WHERE PaymentComplete = @PaymentComplete AND " +
                   "Processed = @Processed And Cancelled = @Cancelled" + fromDate + toDate + 
                   ") as O WHERE PaymentComplete = @PaymentComplete1 AND Processed = @Processed1 " +
                   "And Cancelled = @Cancelled1 " + fromDate2 + toDate2 + "GROUP BY ShippingMethod, " +
                   "TotalShippingMethod " + orderByClause;

            return Torvalio.Shared.DataAccess.DataAccess.ExecuteSelect( sql,
                Torvalio.Shared.DataAccess.DataAccess.ConvertArrayListToDbParameters( arraylist ) );
        }

        /// <summary>
        /// howManyItems is the row count before slicing. The key on ShippingMethod is set on the
        /// full table before the startIndex to endIndex rows are copied out.
        /// </summary>
        private DataTable GetShippingMethodReport( string sortBy, DateTime startOrderDate, DateTime endOrderDate, int startIndex, int endIndex, PeriodType period, out int howManyItems )
        {
            DataTable table = GetShippingMethodReport( sortBy, period, startOrderDate, endOrderDate );
            howManyItems = table.Rows.Count;
            DataColumn[] keys = { table.Columns[ "ShippingMethod" ] };
            table.PrimaryKey = keys;
            return DataAccess.CopyTableRows( table, startIndex, endIndex );
        }


        /// <summary>
        /// Passes an empty sort, so the rows come back in database order, unpaged.
        /// </summary>
        public DataTable GetShippingReportData(PeriodType period, DateTime startOrderDate, DateTime endOrderDate)
        {

            DataTable table = GetShippingMethodReport( "", period, startOrderDate, endOrderDate);
            return table;
        }

        /// <summary>
        /// totalItems reports every matching shipping method, not just the rows in the returned
        /// page.
        /// </summary>
        public DataTable GetShippingReportData( string sortBy, PeriodType period, DateTime startOrderDate, DateTime endOrderDate, int startIndex, int endIndex, out int totalItems)
        {

            DataTable table = GetShippingMethodReport(sortBy, startOrderDate, endOrderDate, startIndex, endIndex, period, out totalItems );
            return table;
        }
    }
}
