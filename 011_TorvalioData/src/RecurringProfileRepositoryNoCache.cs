/*
 * Stores and loads recurring billing profiles in the RecurringProfile table with parameterized
 * SQL, and maps result rows onto RecurringProfile objects. Save picks insert or update by checking
 * whether RecurringID is the string "0". The insert path writes the generated identity back onto
 * the same object it was given. Reads go through CreateOneFromRow, which matches columns by name,
 * so column order in a SELECT does not affect mapping. Lookups by ReferenceID return a single
 * scalar: either the profile's own ID or the ID of an order item joined to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Torvalio.Base.Data;

using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain;
using Torvalio.Domain.Orders;

namespace Torvalio.Data
{
    /// <summary>
    /// Holds no instance state, only a constant, so every call goes straight to the database and
    /// one instance can serve any number of calls.
    /// </summary>
    public class RecurringProfileRepositoryNoCache : IRecurringProfileRepository
    {
        #region Private
        /// <summary>
        /// Lists all 22 columns of the table, RecurringID included, separated by commas; the
        /// trailing space lets a keyword such as FROM be appended directly without running into the
        /// last column name.
        /// </summary>
        private const string AllRecurringProfileFields =
                "RecurringID, " +
                "ReferenceID, " +
                "RecurringStatus, " +
                "RecurringInterval, " +
                "RecurringIntervalUnit, " +
                "RecurringNumberOfCycles, " +
                "RecurringNumberOfTrialCycles, " +
                "BeginRecurringDate, " +
                "EndRecurringDate, " +
                "BeginTrialDate, " +
                "EndTrialDate, " +
                "RecurringSequence, " +
                "UpdateTime, " +
                "TrialPrice, " +
                "RegularPrice, " +
                "RecurringDescription, " +
                "RegularTax, " +
                "RegularShipping, " +
                "RegularDiscount, " +
                "TrialTax, " +
                "TrialShipping, " +
                "TrialDiscount ";
                
        RecurringProfile Create( RecurringProfile recurringProfile )
        {
            // Inserts every column except RecurringID, which the database generates, and the
            // second statement, SELECT @@Identity, returns that generated value in the same batch
            // so no separate query is needed to learn the new key.
            string sql =
                "INSERT INTO RecurringProfile " +
                "( " +
                    "ReferenceID, " +
                    "RecurringStatus, " +
                    "RecurringInterval, " +
                    "RecurringIntervalUnit, " +
                    "RecurringNumberOfCycles, " +
                    "RecurringNumberOfTrialCycles, " +
                    "BeginRecurringDate, " +
                    "EndRecurringDate, " +
                    "BeginTrialDate, " +
                    "EndTrialDate, " +
                    "UpdateTime, " +
                    "TrialPrice, " +
                    "RegularPrice, " +
                    "RecurringDescription, " +
					"RegularShipping, " +
					"RegularTax, " +
					"RegularDiscount, " +
					"TrialShipping, " +
					"TrialTax, " +
					"TrialDiscount, " +
                    "RecurringSequence " +
                ") VALUES ( " +
                    "@ReferenceID, " +
                    "@RecurringStatus, " +
                    "@RecurringInterval, " +
                    "@RecurringIntervalUnit, " +
                    "@RecurringNumberOfCycles, " +
                    "@RecurringNumberOfTrialCycles, " +
                    "@BeginRecurringDate, " +
                    "@EndRecurringDate, " +
                    "@BeginTrialDate, " +
                    "@EndTrialDate, " +
                    "@UpdateTime, " +
                    "@TrialPrice, " +
                    "@RegularPrice, " +
                    "@RecurringDescription, " +
 					"@RegularShipping, " +
 					"@RegularTax, " +
 					"@RegularDiscount, " +
					"@TrialShipping, " +
					"@TrialTax, " +
					"@TrialDiscount, " +
                    "@RecurringSequence " +
                ");" +
                "SELECT @@Identity;";

            // The parameter helpers take only a value, not a name, so the arguments must follow
            // the placeholder order in the SQL exactly; swapping two money lines, for example
            // RegularShipping and RegularTax, would store each amount in the other column.
            string id = DataAccess.ExecuteScalar( sql,
                DataAccess.CreateParameterString( recurringProfile.ReferenceID ),
                DataAccess.CreateParameterString( recurringProfile.RecurringStatus ),
                DataAccess.CreateParameterInt32( recurringProfile.RecurringInterval ),
                DataAccess.CreateParameterString( recurringProfile.RecurringIntervalUnit ),
                DataAccess.CreateParameterInt32( recurringProfile.RecurringNumberOfCycles ),
                DataAccess.CreateParameterInt32( recurringProfile.RecurringNumberOfTrialCycles ),
                DataAccess.CreateParameterDateTime( recurringProfile.BeginRecurringDate ),
                DataAccess.CreateParameterDateTime( recurringProfile.EndRecurringDate ),
                DataAccess.CreateParameterDateTime( recurringProfile.BeginTrialDate ),
                DataAccess.CreateParameterDateTime( recurringProfile.EndTrialDate ),
                DataAccess.CreateParameterDateTime( recurringProfile.UpdateTime ),
                DataAccess.CreateParameterDecimalMoney( recurringProfile.TrialPrice ),
                DataAccess.CreateParameterDecimalMoney( recurringProfile.RegularPrice ),
                DataAccess.CreateParameterString( recurringProfile.RecurringDescription ),
				DataAccess.CreateParameterDecimalMoney( recurringProfile.RegularShipping ),
				DataAccess.CreateParameterDecimalMoney( recurringProfile.RegularTax ),
				DataAccess.CreateParameterDecimalMoney( recurringProfile.RegularDiscount ),
				DataAccess.CreateParameterDecimalMoney( recurringProfile.TrialShipping ),
				DataAccess.CreateParameterDecimalMoney( recurringProfile.TrialTax ),
				DataAccess.CreateParameterDecimalMoney( recurringProfile.TrialDiscount ),
                DataAccess.CreateParameterInt32( recurringProfile.RecurringSequence ) );

            // The object passed in is changed in place and returned, so the caller's reference now
            // carries the new key; a profile saved with RecurringID "0" comes back holding
            // whatever identity the database assigned, such as "57".
            recurringProfile.RecurringID = id;
            return recurringProfile;
        }

        RecurringProfile Update( RecurringProfile recurringProfile )
        {
            // Overwrites all 21 data columns of the matching row with the object's current values;
            // there is no partial update, so any property left at its default is written as that
            // default.
            string sql =
                "UPDATE RecurringProfile SET " +
                "   ReferenceID = @ReferenceID, " +
                "   RecurringStatus = @RecurringStatus, " +
                "   RecurringInterval = @RecurringInterval, " +
                "   RecurringIntervalUnit = @RecurringIntervalUnit, " +
                "   RecurringNumberOfCycles = @RecurringNumberOfCycles, " +
                "   RecurringNumberOfTrialCycles = @RecurringNumberOfTrialCycles, " +
                "   BeginRecurringDate = @BeginRecurringDate, " +
                "   EndRecurringDate = @EndRecurringDate, " +
                "   BeginTrialDate = @BeginTrialDate, " +
                "   EndTrialDate = @EndTrialDate, " +
                "   UpdateTime = @UpdateTime, " +
                "   TrialPrice = @TrialPrice, " +
                "   RegularPrice = @RegularPrice, " +
                "   RecurringDescription = @RecurringDescription, " +
				"   RegularShipping = @RegularShipping, " +
				"   RegularTax = @RegularTax, " +
				"   RegularDiscount = @RegularDiscount, " +
				"   TrialShipping = @TrialShipping, " +
				"   TrialTax = @TrialTax, " +
				"   TrialDiscount = @TrialDiscount, " +
                "   RecurringSequence = @RecurringSequence " +
                " WHERE RecurringID = @RecurringID; ";

            // Uses the same value-only parameters as the insert, in placeholder order, with
            // RecurringID added last to fill the WHERE placeholder; the affected row count is not
            // read, so an ID matching no row changes nothing and the object is still returned.
            DataAccess.ExecuteNonQuery( sql,
                DataAccess.CreateParameterString( recurringProfile.ReferenceID ),
                DataAccess.CreateParameterString( recurringProfile.RecurringStatus ),
                DataAccess.CreateParameterInt32( recurringProfile.RecurringInterval ),
                DataAccess.CreateParameterString( recurringProfile.RecurringIntervalUnit ),
                DataAccess.CreateParameterInt32( recurringProfile.RecurringNumberOfCycles ),
                DataAccess.CreateParameterInt32( recurringProfile.RecurringNumberOfTrialCycles ),
                DataAccess.CreateParameterDateTime( recurringProfile.BeginRecurringDate ),
                DataAccess.CreateParameterDateTime( recurringProfile.EndRecurringDate ),
                DataAccess.CreateParameterDateTime( recurringProfile.BeginTrialDate ),
                DataAccess.CreateParameterDateTime( recurringProfile.EndTrialDate ),
                DataAccess.CreateParameterDateTime( recurringProfile.UpdateTime ),
                DataAccess.CreateParameterDecimalMoney( recurringProfile.TrialPrice ),
                DataAccess.CreateParameterDecimalMoney( recurringProfile.RegularPrice ),
                DataAccess.CreateParameterString( recurringProfile.RecurringDescription ),
                DataAccess.CreateParameterDecimalMoney( recurringProfile.RegularShipping ),
                DataAccess.CreateParameterDecimalMoney( recurringProfile.RegularTax ),
                DataAccess.CreateParameterDecimalMoney( recurringProfile.RegularDiscount ),
                DataAccess.CreateParameterDecimalMoney( recurringProfile.TrialShipping ),
                DataAccess.CreateParameterDecimalMoney( recurringProfile.TrialTax ),
                DataAccess.CreateParameterDecimalMoney( recurringProfile.TrialDiscount ),
                DataAccess.CreateParameterInt32( recurringProfile.RecurringSequence ),
                DataAccess.CreateParameterString( recurringProfile.RecurringID ) );

            return recurringProfile;
        }

        /// <summary>
        /// Builds a profile from one result row by looking up each column by name, so the row must
        /// contain all 22 columns or the DataRow indexer throws. String columns use ToString, so a
        /// database NULL becomes an empty string; numbers, dates and money go through
        /// ConvertUtilities.
        /// </summary>
        RecurringProfile CreateOneFromRow( DataRow row )
        {
            RecurringProfile recurringProfile = new RecurringProfile();

            recurringProfile.RecurringID = row["RecurringID"].ToString();
            recurringProfile.ReferenceID = row["ReferenceID"].ToString();
            recurringProfile.RecurringStatus = row["RecurringStatus"].ToString();
            recurringProfile.RecurringInterval = ConvertUtilities.ToInt32( row["RecurringInterval"] );
            recurringProfile.RecurringIntervalUnit = row["RecurringIntervalUnit"].ToString();
            recurringProfile.RecurringNumberOfCycles = ConvertUtilities.ToInt32( row["RecurringNumberOfCycles"] );
            recurringProfile.RecurringNumberOfTrialCycles = ConvertUtilities.ToInt32( row["RecurringNumberOfTrialCycles"] );
            recurringProfile.BeginRecurringDate = ConvertUtilities.ToDateTime( row["BeginRecurringDate"] );
            recurringProfile.EndRecurringDate = ConvertUtilities.ToDateTime( row["EndRecurringDate"] );
            recurringProfile.BeginTrialDate = ConvertUtilities.ToDateTime( row["BeginTrialDate"] );
            recurringProfile.EndTrialDate = ConvertUtilities.ToDateTime( row["EndTrialDate"] );
            recurringProfile.RecurringSequence = ConvertUtilities.ToInt32( row["RecurringSequence"] );
            recurringProfile.UpdateTime = ConvertUtilities.ToDateTime( row["UpdateTime"] );
            recurringProfile.TrialPrice = ConvertUtilities.ToDecimal( row["TrialPrice"] );
            recurringProfile.RegularPrice = ConvertUtilities.ToDecimal( row["RegularPrice"] );
            recurringProfile.RecurringDescription = row["RecurringDescription"].ToString();
			recurringProfile.RegularShipping = ConvertUtilities.ToDecimal( row["RegularShipping"] );
			recurringProfile.RegularTax = ConvertUtilities.ToDecimal( row["RegularTax"] );
			recurringProfile.RegularDiscount = ConvertUtilities.ToDecimal( row["RegularDiscount"] );
			recurringProfile.TrialShipping = ConvertUtilities.ToDecimal( row["TrialShipping"] );
			recurringProfile.TrialTax = ConvertUtilities.ToDecimal( row["TrialTax"] );
			recurringProfile.TrialDiscount = ConvertUtilities.ToDecimal( row["TrialDiscount"] );

            return recurringProfile;
        }

        /// <summary>
        /// Passing Rows.Count as the end index points one past the last row; the extra bound check
        /// in the range overload stops the loop before it, so every row is converted exactly once.
        /// </summary>
        IList<RecurringProfile> ConvertTableToList( DataTable table )
        {
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        /// <summary>
        /// Copies rows from startIndex through endIndex inclusive, capped at the last row. With 10
        /// rows, (2, 4) yields rows 2, 3 and 4; with 3 rows, (0, 3) yields rows 0 to 2 because i
        /// &lt; Rows.Count fails at 3. An empty table, or a start past the end, gives an empty
        /// list.
        /// </summary>
        IList<RecurringProfile> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<RecurringProfile> recurringProfileList = new List<RecurringProfile>();
            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
                recurringProfileList.Add( CreateOneFromRow( table.Rows[i] ) );
            return recurringProfileList;
        }

        /// <summary>
        /// Returns nothing for null, empty or whitespace-only text, otherwise prefixes ORDER BY to
        /// the text exactly as given; no leading space is added, so whatever precedes it in the SQL
        /// must end with one.
        /// </summary>
        string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" )
                return ("");
            else
                return ("ORDER BY " + sortBy);
        }
        #endregion

        #region Public
        /// <summary>
        /// The string "0" marks a profile that has never been stored and sends it to Create; any
        /// other value, including null or an empty string, is treated as an existing key and sent
        /// to Update.
        /// </summary>
        public RecurringProfile Save( RecurringProfile recurringProfile )
        {
            if ( recurringProfile.RecurringID == "0" )
                return Create( recurringProfile );
            else
                return Update( recurringProfile );
        }

        /// <summary>
        /// Reads one profile by its key and returns RecurringProfile.Null instead of null when no
        /// row matches, so callers compare against that object rather than testing for null; only
        /// the first row is mapped.
        /// </summary>
        public RecurringProfile GetOne( string recurringID )
        {
            string sql =
                "SELECT RecurringID, " +
                    "ReferenceID, " +
                    "RecurringStatus, " +
                    "RecurringInterval, " +
                    "RecurringIntervalUnit, " +
                    "RecurringNumberOfCycles, " +
                    "RecurringNumberOfTrialCycles, " +
                    "BeginRecurringDate, " +
                    "EndRecurringDate, " +
                    "BeginTrialDate, " +
                    "EndTrialDate, "+
                    "RecurringSequence," +
                    "UpdateTime, " +
                    "TrialPrice, " +
                    "RegularPrice, " +
                    "RecurringDescription, " +
					"RegularTax, " +
					"RegularShipping, " +
					"RegularDiscount, " +
					"TrialTax, " +
					"TrialShipping, " +
					"TrialDiscount " +
                "FROM " +
                    "RecurringProfile " +
                "WHERE " +
                    "RecurringID = @RecurringID; ";

            DataTable table = DataAccess.ExecuteSelect( sql, DataAccess.CreateParameterString( recurringID ) );
            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return RecurringProfile.Null;
        }

        /// <summary>
        /// Finds the order item that points at a profile through OrderItem.RecurringID. The LEFT
        /// JOIN keeps the profile row even when no order item refers to it, and then the selected
        /// OrderItemID is NULL; if several order items match, the scalar call reads only the first
        /// row.
        /// </summary>
        public string GetOrderItemIDByReferenceID( string referenceID )
        {
            string sql =
                "SELECT OrderItem.OrderItemID FROM RecurringProfile " +
                        "LEFT JOIN OrderItem ON RecurringProfile.RecurringID = OrderItem.RecurringID " +
                        "WHERE ReferenceID = @ReferenceID;";
            return DataAccess.ExecuteScalar( sql, DataAccess.CreateParameterString( referenceID ) );
        }
        
        /// <summary>
        /// Returns the key of the profile carrying this reference; as with the other scalar call
        /// here, only the first column of the first row is read.
        /// </summary>
        public string GetRecurringIDFromReferenceID( string referenceID )
        {
            string sql =
                "SELECT RecurringID " +
                "FROM RecurringProfile " +
                "WHERE ReferenceID = @ReferenceID ";

            return DataAccess.ExecuteScalar( sql, DataAccess.CreateParameterString( referenceID ) );
        }

        /// <summary>
        /// Removes the profile row by key; a key that matches no row affects nothing, and this code
        /// raises no error for it.
        /// </summary>
        public void Delete( string recurringID )
        {
            string sql =
                "DELETE FROM RecurringProfile " +
                "WHERE RecurringID = @RecurringID; ";
            DataAccess.ExecuteNonQuery( sql, DataAccess.CreateParameterString( recurringID ) );
        }     
        #endregion
    }
}
