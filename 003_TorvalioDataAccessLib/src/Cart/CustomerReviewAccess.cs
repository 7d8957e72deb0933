/*
 * Reads and writes product reviews in the CustomerReview table, joining Customer to pick up the
 * reviewer's name fields. Each query is built as SQL text and run through the shared DataAccess
 * helpers. The parameter helpers take only values, and every call passes them in the order its
 * placeholders appear in the SQL. Detail lookups copy the first returned row into a
 * CustomerReviewDetails object. List and search methods return DataTables; the searches filter
 * first, count every match, then cut out one page. Tables keyed on both ReviewID and CultureID
 * reflect that one review ID can hold one row per culture.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.DataAccessLib.Cart
{
    public static class CustomerReviewAccess
    {
        // Private - Internal Methods
        //---------------------------------------------------------------------
        const string AllFields = " ReviewID, ProductID, CustomerReview.CustomerID, ReviewRating, Enabled, ReviewDate, Subject, Body, UserName, FirstName, LastName, CultureID ";

        // SetPrimaryKey
        //---------------------------------------------------------------------
        private static void SetPrimaryKey( DataTable table )
        {
            // Composite key, because the same ReviewID can appear once per CultureID. Assigning
            // the key throws if the table already holds two rows with the same pair, and it lets
            // callers locate a row with Rows.Find on both values.
            table.PrimaryKey = new DataColumn[2] { table.Columns["ReviewID"], table.Columns["CultureID"] };
        }

        // CopyCustomerReviewDetails
        //---------------------------------------------------------------------
        private static CustomerReviewDetails CopyCustomerReviewDetails( DataRow row )
        {
            // Maps one joined row onto a details object by column name; every column read here
            // must be in the SELECT, or the indexer throws.
            CustomerReviewDetails details = new CustomerReviewDetails();
            details.ReviewID = row["ReviewID"].ToString();
            details.ProductID = row["ProductID"].ToString();
            details.CustomerID = row["CustomerID"].ToString();
            details.ReviewRating = Convert.ToDouble( row["ReviewRating"] );
            details.Subject = row["Subject"].ToString();
            details.Body = row["Body"].ToString();
            // Enabled goes through its text form. bool.Parse accepts "True" or "False" in any
            // letter case, while a DBNull becomes an empty string, which bool.Parse rejects with a
            // FormatException.
            details.IsEnabled = bool.Parse( row["Enabled"].ToString() );
            details.ReviewDate = Convert.ToDateTime( row["ReviewDate"] );
            // UserName comes from the left-joined Customer table; with no matching customer the
            // value is DBNull, and ToString yields an empty string.
            details.UserName = row["UserName"].ToString();
            details.CultureID = row["CultureID"].ToString();

            return details;
        }

        // Public - External Methods ------------------------------------------
        //---------------------------------------------------------------------
        public static CustomerReviewDetails GetDetails( string reviewID )
        {
            // Matches on ReviewID alone, so a review stored in several cultures returns several
            // rows and only the first is copied; the composite key set below lets those rows
            // coexist in one table.
            string sql = "SELECT " +
                  AllFields +
                  "FROM CustomerReview " +
                  "LEFT JOIN Customer AS C ON CustomerReview.CustomerID = C.CustomerID " +
                  "WHERE ReviewID = @ReviewID " +
                  " ";


            DataTable result = DataAccess.ExecuteSelect( sql, DataAccess.CreateParameterString( reviewID ) );
            SetPrimaryKey( result );

            // When nothing matches, a details object from the parameterless constructor comes back
            // rather than null.
            if ( result.Rows.Count > 0 )
                return CopyCustomerReviewDetails( result.Rows[0] );
            else
                return new CustomerReviewDetails();
        }

        public static CustomerReviewDetails GetDetails( string reviewID, string cultureID )
        {
            // Culture-specific lookup: both ReviewID and CultureID must match, so at most one row
            // returns when the pair is unique in the table.
            string sql = "SELECT " +
                  AllFields +
                  "FROM CustomerReview " +
                  "LEFT JOIN Customer AS C ON CustomerReview.CustomerID = C.CustomerID " +
                  "WHERE ReviewID = @ReviewID" +
                  " AND CultureID = @CultureID";


            DataTable result = DataAccess.ExecuteSelect( sql, DataAccess.CreateParameterString( reviewID ), 
                                                         DataAccess.CreateParameterString( cultureID ) );
            SetPrimaryKey( result );

            if ( result.Rows.Count > 0 )
                return CopyCustomerReviewDetails( result.Rows[0] );
            else
                return new CustomerReviewDetails();
        }

        /// <summary>
        /// Averages only ratings other than zero, treating 0 as "no rating given", in line with
        /// GetNumberOfRating, which counts ReviewRating &gt; 0. Example: ratings 4, 0 and 5 give (4
        /// + 5) / 2 = 4.5. No rows, or only zero ratings, return 0.
        /// </summary>
        public static double GetAverageRating( string productID )
        {
            string sql =
                "SELECT ReviewRating From CustomerReview " +
                "WHERE ProductID = @ProductID " +
                "";
            int count = 0;

            DataTable result = DataAccess.ExecuteSelect( sql, DataAccess.CreateParameterString( productID ) );

            if ( result.Rows.Count > 0 )
            {
                double averageRating = 0;
                foreach ( DataRow row in result.Rows )
                {
                    if ( row["ReviewRating"].ToString() != "0" )
                    {
                        averageRating += Convert.ToDouble( row["ReviewRating"] );
                        count++;
                    }
                }
                // count guards the division; when every rating was zero it stays 0 and the method
                // returns 0 instead of the NaN that 0 / 0 would give.
                if ( count > 0 )
                    return averageRating / count;
                else
                    return 0;
            }
            else
                return 0;
        }

        /// <summary>
        /// Counts only positive ratings, the same rows GetAverageRating includes; the count arrives
        /// as text from ExecuteScalar.
        /// </summary>
        public static string GetNumberOfRating( string productID )
        {
            string sql = "SELECT COUNT(*) FROM CustomerReview WHERE ProductID = @ProductID AND     ReviewRating > 0; ";
            string result;

            result = DataAccess.ExecuteScalar( sql, DataAccess.CreateParameterString( productID ) );
            return result;
        }

        /// <summary>
        /// Returns, as text, whatever ExecuteScalar yields for this review's ProductID.
        /// </summary>
        public static string GetProductIDByReviewID( string reviewID )
        {
            string sql =
                "SELECT ProductID From CustomerReview " +
                "WHERE ReviewID = @ReviewID " +
                "";
            string result;

            result = DataAccess.ExecuteScalar( sql, DataAccess.CreateParameterString( reviewID ) );
            return result;
        }

        public static DataTable GetTableSchema()
        {
            // WHERE 1=0 matches no rows, so the caller gets only the column structure, with names
            // and types, and no data.
            string sql = "SELECT ReviewID, ProductID, UserName, " +
                         " ReviewRating, Enabled, ReviewDate, Subject, Body " +
                         " FROM CustomerReview " +
                         " Left join ( Select * from Customer ) As C on CustomerReview.CustomerID = C.CustomerID " +
                         " Where 1=0; ";


            DataTable result = DataAccess.ExecuteSelect( sql );
            // Unlike the other keyed tables here, the key is ReviewID alone, which fits because
            // CultureID is not among the selected columns.
            result.PrimaryKey = new DataColumn[] { result.Columns["ReviewID"] };

            return result;
        }

        // public DataTable GetByEnabled( bool enabled, string productID )
        // Get data from DataTable where Enabled = enabled and ProductID = productID.
        //---------------------------------------------------------------------
        public static DataTable GetByEnabled( bool enabled, string productID )
        {
            // FullName is built in SQL from FirstName, a space and LastName; for a review with no
            // matching customer, the joined name columns are null. Rows come ordered by ReviewID,
            // and no primary key is set on the result.
            string sql =
                "SELECT " +
                "ReviewID, ProductID, UserName, FirstName, " +
                "FirstName + ' ' + LastName As FullName, LastName, ReviewRating, Enabled, ReviewDate, Subject, Body, CultureID " +
                "FROM  CustomerReview " +
                "LEFT JOIN  ( Select * from Customer ) As C on CustomerReview.CustomerID = C.CustomerID  " +
                "WHERE Enabled = @Enabled AND ProductID = @ProductID " +
                "ORDER BY ReviewID " +
                "";

            // The bool parameter goes first because @Enabled precedes @ProductID in the WHERE
            // clause.
            DataTable result = DataAccess.ExecuteSelect( sql,
                DataAccess.CreateParameterBool( enabled ),
                DataAccess.CreateParameterString( productID ) );

            return result;
        }

        public static DataTable GetByEnabled( bool enabled, string productID, string cultureID )
        {
            // Same query as the two-argument overload plus a CultureID filter; the culture
            // parameter is passed last to follow its placeholder.
            string sql =
                "SELECT " +
                "ReviewID, ProductID, UserName, FirstName, " +
                "FirstName + ' ' + LastName As FullName, LastName, ReviewRating, Enabled, ReviewDate, Subject, Body, CultureID " +
                "FROM  CustomerReview " +
                "LEFT JOIN  ( Select * from Customer ) As C on CustomerReview.CustomerID = C.CustomerID  " +
                "WHERE Enabled = @Enabled AND ProductID = @ProductID AND CultureID = @CultureID " +
                "ORDER BY ReviewID " +
                "";

            DataTable result = DataAccess.ExecuteSelect( sql,
                DataAccess.CreateParameterBool( enabled ),
                DataAccess.CreateParameterString( productID ),
                DataAccess.CreateParameterString( cultureID ) );

            return result;
        }

        // public DataTable GetAll()
        // Get all data from DataTable
        //---------------------------------------------------------------------
        public static DataTable GetAll()
        {
            // Returns every review in every culture, with no filter or ordering.
            DataTable result = DataAccess.ExecuteSelect( "SELECT " +
                                AllFields + 
                                "FROM CustomerReview " +
                                "LEFT JOIN " +
                                " Customer As C ON CustomerReview.CustomerID = C.CustomerID; " );

            // Duplicate ReviewID and CultureID pairs in the data would make this key assignment
            // throw.
            SetPrimaryKey( result );

            return result;
        }

        // public static DataTable SearchReview( .... );
        //---------------------------------------------------------------------
        public static DataTable SearchReview(
            string productID, string sortBy,
            SearchFilterType filterType,
            string fieldName,
            string value1, string value2,
            Int32 startIndex, Int32 endIndex, out Int32 howManyItems )
        {
            string field = fieldName;
            ArrayList parameters = new ArrayList();

            // CreateCommandWithWhere returns the filter clause text and appends its own parameters
            // to the list. Those parameters are added before productID, so the list order matches
            // the placeholders: filter values first, then @ProductID.
            String filterText = SearchFilterHelper.CreateCommandWithWhere(
                filterType, field, value1, value2, parameters );

            parameters.Add( DataAccess.CreateParameterString( productID ) );


            DataTable filteredTable = DataAccess.ExecuteSelect( "SELECT ReviewID, ProductID, UserName, " +
                                    "ReviewRating, Enabled, ReviewDate, Subject, Body, CultureID " +
                                    "FROM CustomerReview " +
                                    " LEFT JOIN ( Select * from Customer ) As C on CustomerReview.CustomerID = C.CustomerID " +
                                    " " + filterText +
                                    " And ProductID = @ProductID " +
                                    CreateSortByText( sortBy ) +
                                    "; ", DataAccess.ConvertArrayListToDbParameters( parameters ) );

            // howManyItems counts every match before paging, so a caller can show the total while
            // receiving only one page.
            howManyItems = filteredTable.Rows.Count;

            filteredTable.PrimaryKey = new DataColumn[2] { filteredTable.Columns["ReviewID"], filteredTable.Columns["CultureID"] };
            // CopyTableRows takes the rows between startIndex and endIndex of the sorted, filtered
            // result.
            return DataAccess.CopyTableRows( filteredTable, startIndex, endIndex );
        }

        public static DataTable SearchReview(
            string productID, string cultureID, string sortBy,
            SearchFilterType filterType,
            string fieldName,
            string value1, string value2,
            Int32 startIndex, Int32 endIndex, out Int32 howManyItems )
        {
            string field = fieldName;
            ArrayList parameters = new ArrayList();

            String filterText = SearchFilterHelper.CreateCommandWithWhere(
                filterType, field, value1, value2, parameters );

            parameters.Add( DataAccess.CreateParameterString( productID ) );
            // Culture follows product because @CultureID comes after @ProductID in the appended
            // condition.
            parameters.Add( DataAccess.CreateParameterString( cultureID ) );

            DataTable filteredTable = DataAccess.ExecuteSelect( "SELECT ReviewID, ProductID, UserName, " +
                                    "ReviewRating, Enabled, ReviewDate, Subject, Body, CultureID " +
                                    "FROM CustomerReview " +
                                    " LEFT JOIN ( Select * from Customer ) As C on CustomerReview.CustomerID = C.CustomerID " +
                                    " " + filterText +
                                    " And ProductID = @ProductID AND CultureID = @CultureID " +
                                    CreateSortByText( sortBy ) +
                                    "; ", DataAccess.ConvertArrayListToDbParameters( parameters ) );

            howManyItems = filteredTable.Rows.Count;

            filteredTable.PrimaryKey = new DataColumn[2] { filteredTable.Columns["ReviewID"], filteredTable.Columns["CultureID"] };
            return DataAccess.CopyTableRows( filteredTable, startIndex, endIndex );
        }

        /// <summary>
        /// Builds the ORDER BY clause from caller text. Null, blank, or text not shaped as a
        /// comma-separated list of names gives an empty string, and the query then runs unsorted.
        /// Each name may use word characters, dots and brackets and may carry ASC or DESC. Example:
        /// "Subject desc, ReviewDate" passes and becomes "ORDER BY Subject desc, ReviewDate ",
        /// while "ReviewDate NEWEST" fails and yields "".
        /// </summary>
        private static string CreateSortByText( string sortBy )
        {
            if ( null == sortBy || ( sortBy.Trim() == "" ) )
                return "";
            else if ( !Regex.IsMatch( sortBy, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ) )
                return "";
            else
                if ( sortBy.Trim().ToLower().StartsWith( "reviewid" ) )
                    return "ORDER BY " + "CustomerReview." + sortBy.Trim() + " ";
                else
                    return "ORDER BY " + sortBy + " ";
        }

        // public static string Create( ..... );
        // Create row, returns the new ReviewID
        //---------------------------------------------------------------------
        public static string Create( string productID, string cultureID, string customerID, double reviewRating,
                                     bool enabled, string subject, string body )
        {
            // The insert leaves out ReviewDate, so its value comes from whatever the table
            // supplies. SELECT @@Identity in the same batch returns the identity value just
            // generated in this session, which the method hands back as text as the new ReviewID.
            string sql =
                "INSERT INTO CustomerReview " +
                "(ProductID, CustomerID, ReviewRating, Enabled, Subject, Body, CultureID ) " +
                "VALUES " +
                "( @productID, @customerID, @reviewRating, @enabled, @subject, @body, @cultureID ); " +
                "SELECT @@Identity; " +
                "";
            string result;

            // Arguments follow the VALUES order, so cultureID goes last even though it is the
            // method's second parameter.
            result = DataAccess.ExecuteScalar( sql,
                DataAccess.CreateParameterString( productID ),
                DataAccess.CreateParameterString( customerID ),
                DataAccess.CreateParameterDouble( reviewRating ),
                DataAccess.CreateParameterBool( enabled ),
                DataAccess.CreateParameterString( subject ),
                DataAccess.CreateParameterString( body ),
                DataAccess.CreateParameterString( cultureID ) );

            return result;
        }

        // public static void Update( .... );
        // Update
        //---------------------------------------------------------------------
        public static void Update(
            string reviewID, string productID, string cultureID, string customerID, double reviewRating,
            DateTime reviewDate, bool enabled, string subject, string body )
        {
            // Rows are matched on ReviewID and CultureID, so only one culture's row changes and
            // CultureID itself is never rewritten; a pair with no row changes nothing.
            string sql =
                "UPDATE CustomerReview " +
                "SET " +
                    "ProductID = @ProductID, " +
                    "CustomerID = @CustomerID, " +
                    "ReviewRating = @ReviewRating, " +
                    "Enabled = @Enabled, " +
                    "ReviewDate = @ReviewDate, " +
                    "Subject = @Subject, " +
                    "Body = @Body " +
                "WHERE ReviewID = @ReviewID AND CultureID = @CultureID" + 
                "";

            // reviewID and cultureID go last because their placeholders sit in the WHERE clause,
            // after the SET list.
            DataAccess.ExecuteNonQuery( sql,
                DataAccess.CreateParameterString( productID ),
                DataAccess.CreateParameterString( customerID ),
                DataAccess.CreateParameterDouble( reviewRating ),
                DataAccess.CreateParameterBool( enabled ),
                DataAccess.CreateParameterDateTime( reviewDate ),
                DataAccess.CreateParameterString( subject ),
                DataAccess.CreateParameterString( body ),
                DataAccess.CreateParameterString( reviewID ),
                DataAccess.CreateParameterString( cultureID ) );
        }

        // public static void Delete( string reviewID );
        // Delete row where ReviewID = reviewID
        //---------------------------------------------------------------------
        public static void Delete( string reviewID )
        {
            // Deletes by ReviewID only, removing the rows of every culture that share this ID.
            string sql =
                "DELETE FROM CustomerReview WHERE " +
                "ReviewID = @ReviewID; " +
                "";

            DataAccess.ExecuteNonQuery( sql,
                DataAccess.CreateParameterString( reviewID ) );
        }
        public static void DeleteAll()
        {
            // Removes every review row in the table, with no filter.
            DataAccess.ExecuteNonQuery( "DELETE FROM CustomerReview " );
        }
    }
}
