/*
 * Builds the shipping method usage table from Orders. It gives one row per ShippingMethod, with
 * its order count and a percentage taken against all matching orders in the date range.
 * GetShippingMethodReport assembles and runs the SQL; the paged overload keys the result on
 * ShippingMethod and copies a slice. Caller sort text must match a strict pattern before it is
 * placed in ORDER BY. The export path passes an empty sort, which leaves the query without ORDER
 * BY.
 */
using System;
using System.Data;
using System.Collections;
using System.Text.RegularExpressions;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.DataAccess.Implementation;

namespace Torvalio.Reports
{
    public class ShippingReportBuilder
    {
        /// <summary>
        /// Accepts a single identifier of letters, digits, underscores, dots or brackets,
        /// optionally followed by one space and ASC or DESC in any case. Commas, quotes and extra
        /// words make the whole sort be dropped.
        /// </summary>
        private static bool IsValidSortExpression( string sortBy )
        {
            return Regex.IsMatch( sortBy, @"^[A-Za-z0-9_\.\[\]]+( (ASC|DESC))?$", RegexOptions.IgnoreCase );
        }

        private DataTable GetShippingMethodReport(
            string sortBy,
            DateTime startOrderDate,
            DateTime endOrderDate,
            PeriodType period )
        {
            // Parameters follow placeholder order: three flags and the date bounds for the
            // subquery, then three flags and bounds for the outer query. The date helpers take
            // this list, so each block's flags must be added before its from and to calls.
            ArrayList parameters = new ArrayList();
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( false ) );

            string from1;
            string to1;

            // Last24Hours switches both bounds to the 24-hour helpers; every other period uses the
            // plain date helpers.
            if( period == PeriodType.Last24Hours )
            {
                from1 = DateFilterHelper.CreateFromDateFor24HoursWithAnd( startOrderDate, parameters, "from1", "OrderDate" );
                to1 = DateFilterHelper.CreateToDateFor24HoursWithAnd( endOrderDate, parameters, "to1", "OrderDate" );
            }
            else
            {
                from1 = DateFilterHelper.CreateFromDateWithAnd( startOrderDate, parameters, "from1", "OrderDate" );
                to1 = DateFilterHelper.CreateToDateWithAnd( endOrderDate, parameters, "to1", "OrderDate" );
            }

            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( false ) );

            string from2;
            string to2;

            if( period == PeriodType.Last24Hours )
            {
                from2 = DateFilterHelper.CreateFromDateFor24HoursWithAnd( startOrderDate, parameters, "from2", "OrderDate" );
                to2 = DateFilterHelper.CreateToDateFor24HoursWithAnd( endOrderDate, parameters, "to2", "OrderDate" );
            }
            else
            {
                from2 = DateFilterHelper.CreateFromDateWithAnd( startOrderDate, parameters, "from2", "OrderDate" );
                to2 = DateFilterHelper.CreateToDateWithAnd( endOrderDate, parameters, "to2", "OrderDate" );
            }

            string orderBy;
            if( String.IsNullOrEmpty( sortBy ) || !IsValidSortExpression( sortBy ) )
                orderBy = "";
            else
            {
                // A sort with no ASC or DESC passes validation; the appended space keeps tokens[1] present, empty.
                string[] tokens = ( sortBy + " " ).Split( ' ' );
                // "SumShippingMethod DESC" becomes ORDER BY COUNT(ShippingMethod) DESC.
                // "ShippingMethod ASC" matches neither test and is used as given in the last
                // branch.
                if( sortBy.Contains( "SumShippingMethod" ) )
                    orderBy = "ORDER BY COUNT(ShippingMethod) " + tokens[ 1 ];
                else if( sortBy.Contains( "Percentage" ) )
                    orderBy = "ORDER BY " +
                        DbImplementation.Sql.CreateDivideFucntion( "(COUNT(ShippingMethod)*100)", "TotalShippingMethod" ) +
                        tokens[ 1 ];
                else
                    orderBy = "ORDER BY " + sortBy;
            }
            // Subquery O counts all orders that pass the same flags and dates, giving one row that
            // is joined to each order and grouped on. With 5 of 20 matching orders for a method,
            // the divide helper receives 500 and 20.
            string query =
                "SELECT COUNT(ShippingMethod) as SumShippingMethod, Orders.ShippingMethod, " +
                DbImplementation.Sql.CreateDivideFucntion( "(COUNT(ShippingMethod)*100)", "TotalShippingMethod" ) +
                " as Percentage FROM Orders, (SELECT COUNT(ShippingMethod) as TotalShippingMethod FROM Orders WHERE PaymentComplete = @PaymentComplete AND Processed = @Processed And Cancelled = @Cancelled" +
                from1
                + to1 +
                ") as O WHERE PaymentComplete = @PaymentComplete1 AND Processed = @Processed1 And Cancelled = @Cancelled1 "
                + from2 + to2 +
                "GROUP BY ShippingMethod, TotalShippingMethod " + orderBy;

            return DataAccess.ExecuteSelect( query, DataAccess.ConvertArrayListToDbParameters( parameters ) );
        }

        private DataTable GetShippingMethodReport(
            string sortBy,
            DateTime startOrderDate,
            DateTime endOrderDate,
            int startIndex,
            int endIndex,
            PeriodType period,
            out int howManyItems )
        {
            // howManyItems is the full number of methods, taken before CopyTableRows narrows the
            // table to startIndex and endIndex. GROUP BY gives each ShippingMethod a single row,
            // which the primary key requires.
            DataTable table = GetShippingMethodReport( sortBy, startOrderDate, endOrderDate, period );
            howManyItems = table.Rows.Count;
            DataColumn[] dc = { table.Columns[ "ShippingMethod" ] };
            table.PrimaryKey = dc;
            return DataAccess.CopyTableRows( table, startIndex, endIndex );
        }
        
        public DataTable GetShippingReportData(
            PeriodType period,
            DateTime startOrderDate,
            DateTime endOrderDate )
        {
            DataTable table = GetShippingMethodReport(
                "",
                startOrderDate,
                endOrderDate,
                period );
            return table;
        }

        public DataTable GetShippingReportData(
            string sortBy,
            PeriodType period,
            DateTime startOrderDate,
            DateTime endOrderDate,
            int startIndex,
            int endIndex,
            out int totalItems )
        {
            DataTable table = GetShippingMethodReport(
                sortBy,
                startOrderDate,
                endOrderDate,
                startIndex,
                endIndex,
                period,
                out totalItems );
            return table;
        }

    }
}
