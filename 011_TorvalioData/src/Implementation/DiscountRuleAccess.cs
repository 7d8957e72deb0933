/*
 * Reads and writes the discount rules of a discount group; each rule carries ToItems, Percentage
 * and Amount. BaseListedDataAccess calls the protected hooks with the group ID as the parent.
 * Create asks the database for the new identity value and writes it back into the rule object.
 * GetByDiscountGroupID maps rows through CreateOneDiscountRuleFromRow, which rounds Percentage and
 * Amount to two decimals.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Base.Data.Implementation;
using Torvalio.Domain.Discounts;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data.Implementation
{
    internal class DiscountRuleAccess : BaseListedDataAccess<string, DiscountRule>
    {
        /// <summary>
        /// Percentage and Amount pass through an "f2" string before parsing, which rounds them to
        /// two places: a stored 12.3456 becomes 12.35. Convert.ToInt32 and Convert.ToDecimal throw
        /// on DBNull, so these columns must hold values.
        /// </summary>
        private DiscountRule CreateOneDiscountRuleFromRow( DataRow row )
        {
            DiscountRule discountRule = new DiscountRule();
            discountRule.DiscountRuleID = row["DiscountRuleID"].ToString();
            discountRule.DiscountGroupID = row["DiscountGroupID"].ToString();
            discountRule.ToItems = Convert.ToInt32( row["ToItems"] );
            discountRule.Percentage = ConvertUtilities.ToDouble(
                Convert.ToDecimal( row["Percentage"] ).ToString( "f2" ) );
            discountRule.Amount = decimal.Parse( Convert.ToDecimal( row["Amount"] ).ToString( "f2" ) );

            return discountRule;
        }

        /// <summary>
        /// Maps every row in table order. An empty table gives an empty list.
        /// </summary>
        private IList<DiscountRule> ConvertDiscountRuleTableToList( DataTable table )
        {
            IList<DiscountRule> discountRules = new List<DiscountRule>();

            foreach( DataRow row in table.Rows )
            {
                discountRules.Add( CreateOneDiscountRuleFromRow( row ) );
            }

            return discountRules;
        }

        protected override void Create( string discountGroupID, DiscountRule discountRule )
        {
            DiscountRule resultDiscountRule = discountRule;

            string insertDiscountRuleSQL =
                "INSERT INTO DiscountRule" +
                "( DiscountGroupID, ToItems, Percentage, Amount ) VALUES " +
                "( @DiscountGroupID, @ToItems, @Percentage, @Amount );" +
                "SELECT @@Identity;";

            DbParameter[] paramCollection = new DbParameter[4];
            paramCollection[0] = DataAccess.CreateParameterString( discountGroupID );
            paramCollection[1] = DataAccess.CreateParameterInt32( discountRule.ToItems );
            paramCollection[2] = DataAccess.CreateParameterDouble( discountRule.Percentage );
            paramCollection[3] = DataAccess.CreateParameterDecimalMoney( discountRule.Amount );

            resultDiscountRule.DiscountRuleID = DataAccess.ExecuteScalar( insertDiscountRuleSQL, paramCollection );
            discountRule.DiscountGroupID = discountGroupID;
        }

        /// <summary>
        /// Rewrites every data column of the row found by DiscountRuleID. The group written is the
        /// rule object's own DiscountGroupID.
        /// </summary>
        protected override void Update( string discountGroupID, DiscountRule discountRule )
        {
            string updateDiscountRuleSQL =
                "UPDATE DiscountRule " +
                "SET DiscountGroupID = @DiscountGroupID," +
                "     ToItems = @ToItems," +
                "     Percentage = @Percentage," +
                "     Amount = @Amount " +
                "WHERE DiscountRuleID = @DiscountRuleID;";

            DbParameter[] paramCollection = new DbParameter[5];
            paramCollection[0] = DataAccess.CreateParameterString( discountRule.DiscountGroupID );
            paramCollection[1] = DataAccess.CreateParameterInt32( discountRule.ToItems );
            paramCollection[2] = DataAccess.CreateParameterDouble( discountRule.Percentage );
            paramCollection[3] = DataAccess.CreateParameterDecimalMoney( discountRule.Amount );
            // The ID comes last, matching the single WHERE placeholder at the end of the
            // statement.
            paramCollection[4] = DataAccess.CreateParameterString( discountRule.DiscountRuleID );

            DataAccess.ExecuteNonQuery( updateDiscountRuleSQL, paramCollection );
        }

        /// <summary>
        /// Deletes by DiscountRuleID alone, whatever group the rule is in.
        /// </summary>
        protected override void Delete( string discountGroupID, DiscountRule discountRule )
        {
            string deleteDiscountRuleSQL =
                "DELETE FROM DiscountRule WHERE DiscountRuleID = @DiscountRuleID;";

            DbParameter[] paramCollection = new DbParameter[1];
            paramCollection[0] = DataAccess.CreateParameterString( discountRule.DiscountRuleID );

            DataAccess.ExecuteNonQuery( deleteDiscountRuleSQL, paramCollection );
        }

        /// <summary>
        /// ORDER BY ToItems returns the rules with the lowest ToItems first, so callers receive
        /// them in ascending order.
        /// </summary>
        public IList<DiscountRule> GetByDiscountGroupID( string discountGroupID )
        {
            string sql =
                "SELECT * FROM DiscountRule " +
                "WHERE DiscountRule.DiscountGroupID = @DiscountGroupID " +
                "ORDER BY ToItems; ";

            DataTable table;

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( discountGroupID );
            table = DataAccess.ExecuteSelect( sql, parameters );

            return ConvertDiscountRuleTableToList( table );
        }
    }
}
