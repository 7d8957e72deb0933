/*
 * Builds the payment method usage table from Orders. It gives one row per PaymentMethod, with its
 * order count and a percentage taken against all matching orders in the date range.
 * GetPaymentMethodReport assembles and runs the SQL; its paged overload adds a primary key and
 * copies a slice of rows. Caller sort text is checked against a pattern before it reaches ORDER
 * BY. The export path passes an empty sort, which leaves the query without ORDER BY.
 */
using System;
using System.Data;
using System.Collections;
using System.Text.RegularExpressions;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.DataAccess.Implementation;

namespace Torvalio.Reports
{
    public class PaymentReportBuilder
    {
        /// <summary>
        /// Accepts one identifier made of letters, digits, underscores, dots or brackets,
        /// optionally followed by a single space and ASC or DESC in any case. "Percentage desc"
        /// passes; "Percentage, PaymentMethod" and text with quotes or semicolons do not.
        /// </summary>
        private static bool IsValidSortExpression( string sortBy )
        {
            return Regex.IsMatch( sortBy, @"^[A-Za-z0-9_\.\[\]]+( (ASC|DESC))?$", RegexOptions.IgnoreCase );
        }

        private DataTable GetPaymentMethodReport(
            string sortBy,
            DateTime startOrderDate,
            DateTime endOrderDate,
            PeriodType period )
        {
            // Parameters are added in the order their placeholders appear: three flags and the
            // date bounds for the subquery, then three flags and the bounds for the outer query.
            // The date helpers receive this list, so each block's flags must be added before that
            // block's from and to calls.
            ArrayList parameters = new ArrayList();
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( false ) );

            string from1;
            string from2;

            string to1;
            string to2;

            // Last24Hours uses the 24-hour helpers for both bounds; every other period uses the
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
            // Empty or non-matching sort text drops ORDER BY entirely instead of failing the
            // query.
            if( String.IsNullOrEmpty( sortBy ) || !IsValidSortExpression( sortBy ) )
                orderBy = "";
            else
            {
                // tokens[1] exists only if a direction was given. A sort such as
                // "SumPaymentMethod" alone passes the regex and uses the default direction.
                string[] tokens = sortBy.Split( ' ' );
                string direction = tokens.Length > 1 ? tokens[1] : "";
                // Aliases are replaced by their expressions: "SumPaymentMethod ASC" becomes ORDER
                // BY COUNT(PaymentMethod) ASC. "PaymentMethod DESC" matches neither test and
                // reaches the last branch as ORDER BY PaymentMethod DESC.
                if( sortBy.Contains( "SumPaymentMethod" ) )
                    orderBy = "ORDER BY COUNT(PaymentMethod) " + direction;
                else if( sortBy.Contains( "Percentage" ) )
                    orderBy = "ORDER BY " +
                        DbImplementation.Sql.CreateDivideFucntion( "(COUNT(PaymentMethod)*100)", "TotalPaymentMethod" )  + 
                        direction;
                else
                    orderBy = "ORDER BY " + sortBy;
            }
            // Subquery O counts all orders that pass the same flags and dates, giving one row.
            // Joining it to Orders makes TotalPaymentMethod available to each group, and it is
            // grouped on so that it can be selected. For a method with 3 of 12 matching orders,
            // the divide helper receives 300 and 12.
            string query =
                "SELECT COUNT(PaymentMethod) as SumPaymentMethod, Orders.PaymentMethod, " +
                DbImplementation.Sql.CreateDivideFucntion( "(COUNT(PaymentMethod)*100)", "TotalPaymentMethod" ) +
                " as Percentage FROM Orders, (SELECT COUNT(PaymentMethod) as TotalPaymentMethod FROM Orders WHERE PaymentComplete = @PaymentComplete AND Processed = @Processed And Cancelled = @Cancelled" +
                from1      
                + to1 +
                ") as O WHERE PaymentComplete = @PaymentComplete1 AND Processed = @Processed1 And Cancelled = @Cancelled1 "
                + from2 + to2 + 
                "GROUP BY PaymentMethod, TotalPaymentMethod " + orderBy;

            return DataAccess.ExecuteSelect( query, DataAccess.ConvertArrayListToDbParameters( parameters ) );
        }

        private DataTable GetPaymentMethodReport(
            string sortBy,
            DateTime startOrderDate,
            DateTime endOrderDate,
            int startIndex,
            int endIndex,
            PeriodType period,
            out int howManyItems )
        {
            // howManyItems is the full group count, taken before CopyTableRows narrows the table
            // to startIndex and endIndex. GROUP BY gives each PaymentMethod a single row, which
            // the primary key requires.
            DataTable table = GetPaymentMethodReport( sortBy, startOrderDate, endOrderDate, period );
            howManyItems = table.Rows.Count;
            DataColumn[] dc = { table.Columns[ "PaymentMethod" ] };
            table.PrimaryKey = dc;
            return DataAccess.CopyTableRows( table, startIndex, endIndex );
        }

        public DataTable GetPaymentReportData(
            PeriodType period,
            DateTime startOrderDate,
            DateTime endOrderDate )
        {
            DataTable table = GetPaymentMethodReport(
                "",
                startOrderDate,
                endOrderDate,
                period );
            return table;
        }

        public DataTable GetPaymentReportData(
            string sortBy,
            PeriodType period,
            DateTime startOrderDate,
            DateTime endOrderDate,
            int startIndex,
            int endIndex,
            out int totalItems )
        {
            DataTable table = GetPaymentMethodReport(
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
