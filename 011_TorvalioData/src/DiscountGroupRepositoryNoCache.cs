/*
 * Reads and writes discount groups in the DiscountGroup table with parameterized SQL through
 * DataAccess and turns result rows into DiscountGroup objects. A group's discount rules are loaded
 * and saved through DiscountRuleAccess. Save and Delete run the group statement and the rule save
 * inside one DataTransactionScope, which is completed only after both finish, so a failure in
 * either leaves the scope uncompleted. Listing and search load the whole result table and then
 * copy a row range into a list; search also reports the total row count before paging.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Data.Implementation;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Discounts;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class DiscountGroupRepositoryNoCache : IDiscountGroupRepository
    {
        private DiscountRuleAccess _discountRuleAccess = new DiscountRuleAccess();

        /// <summary>
        /// Returns an ORDER BY clause only when sortBy is a comma-separated list of names made of
        /// word characters, dots and square brackets, each optionally followed by ASC or DESC in
        /// any case. For example, "GroupName desc, DiscountGroupID" gives "ORDER BY GroupName desc,
        /// DiscountGroupID ". Null, blank text, or text with quotes, semicolons or parentheses
        /// gives an empty string, and the query runs unsorted.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == String.Empty )
                return String.Empty;
            else if ( !Regex.IsMatch( sortBy, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ) )
                return String.Empty;
            else
                return "ORDER BY " + sortBy + " ";
        }

        private DiscountGroup Create( DiscountGroup discountGroup )
        {
            DiscountGroup returnObject = discountGroup;

            // Inserts the row and, in the same batch, reads back the identity value the insert
            // generated.
            const string sqlCommand =
                "INSERT INTO DiscountGroup " +
                    "( GroupName, DiscountType, ProductOptionDiscount ) " +
                "VALUES " +
                    "( @GroupName, @DiscountType, @ProductOptionDiscount );" +
                "SELECT @@Identity;";

            DbParameter[] parameters = new DbParameter[3];
            parameters[0] = DataAccess.CreateParameterString( discountGroup.GroupName );
            parameters[1] = DataAccess.CreateParameterString( discountGroup.DiscountType.ToString() );
            parameters[2] = DataAccess.CreateParameterString( discountGroup.ProductOptionDiscount.ToString() );

            // The identity is written into the passed object itself, since returnObject and
            // discountGroup are the same instance, so the caller's object carries the new ID.
            returnObject.DiscountGroupID = DataAccess.ExecuteScalar( sqlCommand, parameters );

            return discountGroup;
        }

        private DiscountGroup Update( DiscountGroup discountGroup )
        {
            const string sqlCommand =
                "UPDATE DiscountGroup SET " +
                    "GroupName = @GroupName, " +
                    "DiscountType = @DiscountType, " +
                    "ProductOptionDiscount = @ProductOptionDiscount " +
                "WHERE DiscountGroupID = @DiscountGroupID;";

            DbParameter[] parameters = new DbParameter[4];
            parameters[0] = DataAccess.CreateParameterString( discountGroup.GroupName );
            parameters[1] = DataAccess.CreateParameterString( discountGroup.DiscountType.ToString() );
            parameters[2] = DataAccess.CreateParameterString( discountGroup.ProductOptionDiscount.ToString() );
            parameters[3] = DataAccess.CreateParameterString( discountGroup.DiscountGroupID );

            DataAccess.ExecuteNonQuery( sqlCommand, parameters );

            return discountGroup;
        }

        private DiscountGroup CreateOneDiscountGroupFromRow( DataRow row )
        {
            DiscountGroup returnObj = new DiscountGroup();
            returnObj.DiscountGroupID = row["DiscountGroupID"].ToString();
            returnObj.GroupName = row["GroupName"].ToString();
            // DiscountType is written by Create and Update as its ToString text and parsed back
            // here. ProductOptionDiscount is likewise written as the bool's ToString text.
            returnObj.DiscountType = EnumUtilities<DiscountGroup.DiscountTypeEnum>.Parse( row["DiscountType"].ToString() );
            returnObj.ProductOptionDiscount = ConvertUtilities.ToBoolean( row["ProductOptionDiscount"] );

            return returnObj;

        }

        private IList<DiscountGroup> ConvertTableToList( DataTable table )
        {
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        /// <summary>
        /// endIndex is inclusive, and the loop also stops at the last row. startIndex 0 and
        /// endIndex 9 give 10 groups from a 25-row table but 4 from a 4-row table. The one-argument
        /// overload passes Rows.Count, which the row check reduces to all rows.
        /// </summary>
        private IList<DiscountGroup> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<DiscountGroup> discountGroups = new List<DiscountGroup>();

            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
            {
                discountGroups.Add( CreateOneDiscountGroupFromRow( table.Rows[i] ) );
            }

            return discountGroups;
        }

        // Public methods -----------------------------------

        public IList<DiscountRule> GetDiscountRulesByDiscountGroupID( string discountGroupID )
        {
            return _discountRuleAccess.GetByDiscountGroupID( discountGroupID );
        }

        public DiscountGroup Save( DiscountGroup discountGroup )
        {
            DiscountGroup returnObject;

            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                // An ID that converts to 0 marks a new group. Create must run before the rule save
                // because it sets DiscountGroupID to the new identity, which SaveAll then
                // receives.
                if ( ConvertUtilities.ToInt32( discountGroup.DiscountGroupID ) == 0 )
                    returnObject = Create( discountGroup );
                else
                    returnObject = Update( discountGroup );

                _discountRuleAccess.SaveAll( discountGroup.DiscountGroupID, discountGroup.DiscountRules );

                scope.Complete();
            }
            return returnObject;
        }

        public DiscountGroup GetOne( string discountGroupID )
        {
            const string sqlCommand =
                "SELECT * FROM DiscountGroup WHERE DiscountGroupID = @DiscountGroupID;";

            DataTable table = DataAccess.ExecuteSelect(
                sqlCommand,
                DataAccess.CreateParameterString( discountGroupID ) );

            if ( table.Rows.Count > 0 )
                return CreateOneDiscountGroupFromRow( table.Rows[0] );
            else
                return DiscountGroup.Null;
        }

        public void Delete( string discountGroupID )
        {
            // The group is read first to get an object whose rule list can be emptied. SaveAll
            // then receives that empty list with the group's ID, inside the same transaction as
            // the row delete.
            DiscountGroup discountGroup = GetOne( discountGroupID );
            discountGroup.DiscountRules.Clear();

            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                string sqlCommand =
                  "DELETE FROM DiscountGroup WHERE DiscountGroupID = @DiscountGroupID;";

                DataAccess.ExecuteNonQuery(
                    sqlCommand,
                    DataAccess.CreateParameterString( discountGroupID ) );

                _discountRuleAccess.SaveAll( discountGroup.DiscountGroupID, discountGroup.DiscountRules );

                scope.Complete();
            }
        }

        public IList<DiscountGroup> GetAll()
        {
            DataTable discountGroup =
                DataAccess.ExecuteSelect( "SELECT * FROM DiscountGroup" );

            return ConvertTableToList( discountGroup );
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // WHERE 1 = 0 returns no rows, but the table still carries the column definitions that
            // become the schema items.
            DataTable table = DataAccess.ExecuteSelect( "SELECT * FROM  DiscountGroup WHERE 1 = 0 " );

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        public IList<DiscountGroup> SearchDiscountGroup(
            string sortBy,
            SearchFilter searchFilter,
            int startIndex, int endIndex, out int howManyItems )
        {
            ArrayList parameters = new ArrayList();
            SearchFilterHelperNew searchFilterHelper = new SearchFilterHelperNew();

            // The helper builds the WHERE text from the filter and adds its values to parameters,
            // which are converted to DbParameters for the select.
            string searchFilterText = searchFilterHelper.CreateCommandWithWhere( searchFilter,
                searchFilter.FieldName, parameters );

            DataTable table = DataAccess.ExecuteSelect( "SELECT * FROM DiscountGroup  " +
                searchFilterText + CreateSortByText( sortBy ) + "; ",
                DataAccess.ConvertArrayListToDbParameters( parameters ) );

            // The count is taken from the full result before paging, so callers get the total
            // number of matches, not the page size.
            howManyItems = table.Rows.Count;

            table.PrimaryKey = new DataColumn[] { table.Columns["DiscountGroup.DiscountGroupID"] };

            return ConvertTableToList( table, startIndex, endIndex );
        }
    }
}
