/*
 * Builds the keyword search report from SearchReport. It gives one row per non-null keyword, with
 * total searches, found and not-found counts, and a percentage of all searches in the date range.
 * GetSearchKeywords assembles and runs the SQL. GetSearchReport keys the table on Keyword and
 * copies a slice capped by numDisplay. The two public overloads differ in whether the cap and the
 * indexes come from the caller.
 */
using System;
using System.Data;
using System.Collections;
using System.Text.RegularExpressions;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.DataAccess.Implementation;

namespace Torvalio.Reports
{
    public class SearchReportBuilder
    {
        /// <summary>
        /// Accepts one identifier with an optional single space and ASC or DESC, ignoring case.
        /// "Total DESC" passes; "Total DESC, Keyword" does not.
        /// </summary>
        private static bool IsValidSortExpression( string sortBy )
        {
            return Regex.IsMatch( sortBy, @"^[A-Za-z0-9_\.\[\]]+( (ASC|DESC))?$", RegexOptions.IgnoreCase );
        }

        private DataTable GetSearchReport(
            string sortBy,
            string numDisplay,
            PeriodType period,
            DateTime startSearchDate,
            DateTime endSearchDate,
            int startIndex,
            int endIndex,
            out int howManyItems )
        {
            // howManyItems counts every keyword before the cap, so callers can report the full
            // total alongside a shortened list.
            DataTable table = GetSearchKeywords( sortBy, startSearchDate, endSearchDate, period );
            howManyItems = table.Rows.Count;

            // GROUP BY Keyword together with Keyword IS NOT NULL yields unique, non-null keys,
            // which the primary key requires.
            DataColumn[] dc = { table.Columns[ "Keyword" ] };
            table.PrimaryKey = dc;

            // numDisplay must be "All" or integer text, since Int32.Parse throws FormatException
            // otherwise. The smaller bound wins: numDisplay "10" with endIndex 10000 passes 10 as
            // the end index.
            if ( numDisplay != "All" )
                return DataAccess.CopyTableRows( table, startIndex, Int32.Parse( numDisplay ) < endIndex ? Int32.Parse( numDisplay ) : endIndex );
            else
                return DataAccess.CopyTableRows( table, startIndex, endIndex );
        }

        private DataTable GetSearchKeywords(
            string sortBy,
            DateTime startSearchDate,
            DateTime endSearchDate,
            PeriodType period )
        {
            // These are added in placeholder order: the two Found flags and then the date bounds
            // for the subquery, and the same again for the outer query.
            ArrayList parameters = new ArrayList();
            // The true and false pair lets both values of [Found] pass, so every search row with a
            // keyword is counted. The same pair repeats for the outer query.
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( false ) );

            string from1, to1;
            if ( period == PeriodType.Last24Hours )
            {
                from1 = DateFilterHelper.CreateFromDateFor24HoursWithAnd( startSearchDate, parameters, "from1",
                "SearchDate" );
                to1 = DateFilterHelper.CreateToDateFor24HoursWithAnd( endSearchDate, parameters, "to1", "SearchDate" );
            }
            else
            {
                from1 = DateFilterHelper.CreateFromDateWithAnd( startSearchDate, parameters, "from1",
                "SearchDate" );
                to1 = DateFilterHelper.CreateToDateWithAnd( endSearchDate, parameters, "to1", "SearchDate" );
            }

            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( false ) );

            string from2, to2;
            if ( period == PeriodType.Last24Hours )
            {
                from2 = DateFilterHelper.CreateFromDateFor24HoursWithAnd( startSearchDate, parameters, "from2",
                "SearchDate" );
                to2 = DateFilterHelper.CreateToDateFor24HoursWithAnd( endSearchDate, parameters, "to2", "SearchDate" );
            }
            else
            {
                from2 = DateFilterHelper.CreateFromDateWithAnd( startSearchDate, parameters, "from2",
                "SearchDate" );
                to2 = DateFilterHelper.CreateToDateWithAnd( endSearchDate, parameters, "to2", "SearchDate" );
            }

            string orderBy;
            if ( String.IsNullOrEmpty( sortBy ) || !IsValidSortExpression( sortBy ) )
                orderBy = "";
            else
            {
                // A trailing space keeps tokens[1] present, empty when no direction follows the column name.
                string[] tokens = ( sortBy + " " ).Split( ' ' );
                // Branch order matters: "Total" is tested first, and since "NotFound" also
                // contains "Found", the Found test excludes it. "NotFound DESC" therefore reaches
                // the third branch. Contains is case-sensitive while the pattern ignores case, so
                // "total desc" passes validation and falls to the last branch.
                if ( sortBy.Contains( "Total" ) )
                    orderBy = "ORDER BY COUNT(Keyword) " + tokens[ 1 ];
                else if ( sortBy.Contains( "Found" ) && !sortBy.Contains( "NotFound" ) )
                    orderBy = "ORDER BY SUM([Found]) " + tokens[ 1 ];
                else if ( sortBy.Contains( "NotFound" ) )
                    orderBy = "ORDER BY (COUNT(Keyword) - SUM([Found])) " + tokens[ 1 ];
                else if ( sortBy.Contains( "Percentage" ) )
                    orderBy = "ORDER BY " +
                                    DbImplementation.Sql.CreateDivideFucntion( "(COUNT(Keyword) * 100)", "KeywordAmount" ) + 
                                    " " + tokens[ 1 ];
                else
                    orderBy = "ORDER BY " + sortBy;
            }

            // KS is a one-row count of all matching searches. It is joined to SearchReport and
            // grouped on, so every keyword row can divide by it. With Total 10 and SUM([Found]) 7,
            // NotFound is 10 - 7 = 3.
            string query =
                "SELECT Keyword, COUNT(Keyword) as Total, " +
                "SUM([Found]) as [Found], " +
                "(COUNT(Keyword) - SUM([Found])) as NotFound, " +
                DbImplementation.Sql.CreateDivideFucntion( "(COUNT(Keyword) * 100)", "KeywordAmount" )
                + " as Percentage From SearchReport, " +
                "(SELECT COUNT(Keyword) as KeywordAmount FROM SearchReport WHERE ([Found] = @Found or [Found] = @Found1) and Keyword IS NOT NULL" +
                from1 + to1 +
                ") AS KS WHERE ([Found] = @Found2 or [Found] = @Found3) and Keyword IS NOT NULL" + from2 + to2 +
                "GROUP BY Keyword, KeywordAmount " + orderBy;

            return DataAccess.ExecuteSelect( query, DataAccess.ConvertArrayListToDbParameters( parameters ) );
        }

        public DataTable GetSearchReportData(
            string sortBy,
            PeriodType period,
            DateTime startSearchDate,
            DateTime endSearchDate,
            int startIndex,
            int endIndex,
            out int totalItems )
        {
            DataTable table = GetSearchReport( sortBy, "All", period, startSearchDate, endSearchDate, startIndex, endIndex, out totalItems );
            return table;
        }

        public DataTable GetSearchReportData(
            string sortBy,
            string numDisplay,
            PeriodType period,
            DateTime startDate,
            DateTime endDate )
        {
            int total;

            // Fixed window from index 0 to 10000. With numDisplay "All", that bound alone limits
            // the copy.
            DataTable table = GetSearchReport(
                sortBy,
                numDisplay,
                period,
                startDate,
                endDate,
                0,
                10000,
                out total );
            return table;
        }
    }
}
