/*
 * Builds a keyword report from SearchLog: for each keyword searched in the date range it gives the
 * found and not-found counts, the total and the found percentage. The inner query counts per
 * keyword and, unless "All" is asked, keeps only the most searched keywords. The outer query joins
 * these back to SearchLog and regroups them to one row per keyword. Results are trimmed to the
 * requested count in memory, then sorted by the caller's sortBy; the paged form also counts the
 * rows and slices out one page.
 */
using System;
using System.Data;
using System.Collections;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.DataAccess.Implementation;
using System.Data.SqlClient;

namespace Torvalio.Reports
{
    public class SearchReportBuilder
    {
        /// <summary>
        /// Returns "TOP n" for a numeric string and nothing for "All"; a non-numeric value makes
        /// Convert.ToInt32 throw FormatException.
        /// </summary>
        private string GetTopNumber( string numberOfResult )
        {
            if ( numberOfResult == "All" )
            {
                return "";
            }
            else
            {
                return "TOP " + Convert.ToInt32( numberOfResult );
            }
        }

        private DataTable GetSearchReport( string numberOfResult, string sortBy,
            DateTime startSearchDate, DateTime endSearchDate, PeriodType period )
        {
            ArrayList list = new ArrayList();
            string startDate;
            string endDate;

            // The From fragment follows WHERE directly, so it uses the NoAnd helper, and the To
            // fragment uses the WithAnd helper to join onto it; Last24Hours switches both to the
            // 24-hour variants.
            if ( period == PeriodType.Last24Hours )
            {
                startDate = DateFilterHelper.CreateFromDateFor24HoursNoAnd(
                    startSearchDate, list, "from", "SearchDate" );
                endDate = DateFilterHelper.CreateToDateFor24HoursWithAnd(
                    endSearchDate, list, "to", "SearchDate" );
            }
            else
            {
                startDate = DateFilterHelper.CreateFromDateNoAnd(
                    startSearchDate, list, "from", "SearchDate" );
                endDate = DateFilterHelper.CreateToDateWithAnd(
                    endSearchDate, list, "to", "SearchDate" );
            }
            string orderSql = "";

            // TOP n only picks the most searched keywords when the inner rows are ordered by
            // count, highest first.
            if ( numberOfResult != "All" )
            {
                orderSql = "ORDER BY COUNT(Keyword) DESC";
            }
            string sql =  @"SELECT SearchLog.Keyword, [Found], NotFound, Total, (" + DbImplementation.Sql.CreateDivideFucntion("[Found]","Total") +"*100) as Percentage " +
                                     "FROM SearchLog " +
                                     "INNER JOIN( " +
                                        "SELECT " + GetTopNumber( numberOfResult ) + " (COUNT(Keyword)) as Total, Keyword, " +
                                        DbImplementation.Sql.CreateConvertBoolToSumInt("IsFound") +" as [Found], (COUNT(Keyword) - "+ DbImplementation.Sql.CreateConvertBoolToSumInt("IsFound") + ") as NotFound " +
                                        "FROM SearchLog " +
                                        "WHERE " + startDate + endDate +
                                        "GROUP BY Keyword " + orderSql +
                                        ") S1 on SearchLog.Keyword = S1.Keyword " +
                                     "GROUP BY SearchLog.Keyword, [Found], NotFound, Total ";
            DataTable dt = DataAccess.ExecuteSelect( sql, DataAccess.ConvertArrayListToDbParameters( list ) );
            // Each RemoveAt(number) drops the row now at position number, so 12 rows with number
            // 10 means two removals, and the first 10 rows remain.
            if ( numberOfResult != "All" )
            {
                int number = Convert.ToInt32( numberOfResult );
                if ( dt.Rows.Count > number )
                {
                    int removeTime = dt.Rows.Count - number;
                    for ( int i = 0; i < removeTime; i++ )
                    {
                        dt.Rows.RemoveAt( number );
                    }
                }
            }
            
            // Only the default view is sorted; the rows of dt keep their order.
            dt.DefaultView.Sort = sortBy;


            return dt;
        }

        private DataTable GetSearchReport( string numberOfResult, string sortBy,
            DateTime startOrderDate, DateTime endOrderDate, int startIndex, int endIndex, PeriodType period,
            out int howManyItems )
        {
            DataTable data = GetSearchReport( numberOfResult, sortBy,
            startOrderDate, endOrderDate, period );
            // howManyItems counts all rows after the trim. DataView.ToTable then copies the rows
            // in sortBy order before CopyTableRows keeps the page from startIndex to endIndex.
            howManyItems = data.Rows.Count;
            data.PrimaryKey = new DataColumn[] { data.Columns[ "Product.ProductID" ] };
            DataView dv = new DataView( data );
            dv.Sort = sortBy;
            DataTable dt = dv.ToTable();


            return DataAccess.CopyTableRows( dt, startIndex, endIndex );
        }

        /// <summary>
        /// Unpaged form: the caller gets the table with its default view already sorted.
        /// </summary>
        public DataTable GetSearchReportData( string sortBy, string numDisplay, PeriodType period,
            DateTime startSearchDate, DateTime endSearchDate )
        {
            DataTable data =  GetSearchReport( numDisplay, sortBy,
                startSearchDate, endSearchDate, period );
            return data;
        }

        public DataTable GetSearchReportData( string sortBy, string numDisplay, PeriodType period,
            DateTime startSearchDate, DateTime endSearchDate, int startIndex, int endIndex, out int totalItems )
        {
            DataTable data = GetSearchReport( numDisplay, sortBy,
                startSearchDate, endSearchDate, startIndex, endIndex, period,
                out totalItems );
            return data;
        }
    }
}
