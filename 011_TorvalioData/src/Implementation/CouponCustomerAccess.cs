/*
 * Stores a quantity per coupon and user name in CouponCustomer, with rows keyed by CouponID and
 * UserName. Both read methods select the columns in AllCouponCustomerFields and map each row
 * through CreateOneFromRow. Each write runs one parameterized statement and ignores the
 * affected-row count, so writes that match nothing pass silently.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Domain.Discounts;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data.Implementation
{
    internal class CouponCustomerAccess
    {
        /// <summary>
        /// Column list for the SELECTs. The leading and trailing spaces keep it apart from "SELECT
        /// " and "FROM" when the strings are joined.
        /// </summary>
        private const string AllCouponCustomerFields =
            " CouponID, UserName, Quantity ";

        /// <summary>
        /// Maps UserName to CustomerUserName and Quantity to CurrentQuantity, converting Quantity
        /// with ConvertUtilities.ToInt32.
        /// </summary>
        private CouponCustomer CreateOneFromRow( DataRow row )
        {
            CouponCustomer couponCustomer = new CouponCustomer();
            couponCustomer.CouponID = row["CouponID"].ToString();
            couponCustomer.CustomerUserName = row["UserName"].ToString();
            couponCustomer.CurrentQuantity = ConvertUtilities.ToInt32( row["Quantity"] );

            return couponCustomer;
        }

        /// <summary>
        /// Inserts the row and returns the same object it received, unchanged. The integer quantity
        /// is sent through the decimal parameter factory.
        /// </summary>
        public CouponCustomer Create( CouponCustomer couponCustomer )
        {
            string sql =
                "INSERT INTO CouponCustomer " +
                " ( CouponID, UserName, Quantity ) VALUES " +
                "(@CouponID, @UserName, @Quantity);";

            DbParameter[] parameters = new DbParameter[3];
            parameters[0] = DataAccess.CreateParameterString( couponCustomer.CouponID );
            parameters[1] = DataAccess.CreateParameterString( couponCustomer.CustomerUserName );
            parameters[2] = DataAccess.CreateParameterDecimal( couponCustomer.CurrentQuantity );

            DataAccess.ExecuteNonQuery( sql, parameters );

            return couponCustomer;
        }

        /// <summary>
        /// Only Quantity changes. CouponID and UserName locate the row, so a pair with no row
        /// updates nothing and raises no error.
        /// </summary>
        public CouponCustomer Update( CouponCustomer couponCustomer )
        {
            string sql =
                "UPDATE CouponCustomer SET " +
                "Quantity = @Quantity " +
                "WHERE CouponID = @CouponID AND UserName = @UserName ;";

            DbParameter[] parameters = new DbParameter[3];
            parameters[0] = DataAccess.CreateParameterDecimal( couponCustomer.CurrentQuantity );
            parameters[1] = DataAccess.CreateParameterString( couponCustomer.CouponID );
            parameters[2] = DataAccess.CreateParameterString( couponCustomer.CustomerUserName );

            DataAccess.ExecuteNonQuery( sql, parameters );

            return couponCustomer;
        }

        /// <summary>
        /// Removes the one row for this coupon and user name, if there is one.
        /// </summary>
        public void Delete( string couponID, string userName )
        {
            string sql =
                "DELETE FROM CouponCustomer " +
                "WHERE CouponID = @CouponID AND UserName = @UserName ;";

            DbParameter[] parameters = new DbParameter[2];
            parameters[0] = DataAccess.CreateParameterString( couponID );
            parameters[1] = DataAccess.CreateParameterString( userName );

            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        /// <summary>
        /// Clears the row of every user for one coupon.
        /// </summary>
        public void DeleteByCouponID( string couponID )
        {
            string sql =
                "DELETE FROM CouponCustomer " +
                "WHERE CouponID = @CouponID ;";

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( couponID );

            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        /// <summary>
        /// Removes every row of CouponCustomer, for all coupons.
        /// </summary>
        public void DeleteAll()
        {
            string sql =
                "DELETE FROM CouponCustomer;";

            DataAccess.ExecuteNonQuery( sql );
        }

        /// <summary>
        /// The customerID argument is bound to the CouponID placeholder. Returns the first matching
        /// row as an object, or null when none matches.
        /// </summary>
        public CouponCustomer GetOne( string customerID, string userName )
        {
            string sql =
                "SELECT " + CouponCustomerAccess.AllCouponCustomerFields +
                "FROM CouponCustomer " +
                "WHERE CouponID = @CouponID AND UserName = @UserName ;";

            DataTable table;
            DbParameter[] parameters = new DbParameter[2];
            parameters[0] = DataAccess.CreateParameterString( customerID );
            parameters[1] = DataAccess.CreateParameterString( userName );

            table = DataAccess.ExecuteSelect( sql, parameters );

            if( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return null;
        }

        /// <summary>
        /// Returns null rather than an empty list when the coupon has no rows, so callers must
        /// check for null before iterating.
        /// </summary>
        public IList<CouponCustomer> GetAllByCouponID( string couponID )
        {
            string sql =
                "SELECT " + CouponCustomerAccess.AllCouponCustomerFields +
                "FROM CouponCustomer " +
                "WHERE CouponID = @CouponID ;";

            DataTable table;
            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( couponID );

            table = DataAccess.ExecuteSelect( sql, parameters );

            if( table.Rows.Count > 0 )
            {
                List<CouponCustomer> couponCustomers = new List<CouponCustomer>();

                foreach( DataRow row in table.Rows )
                {
                    couponCustomers.Add( CreateOneFromRow( row ) );
                }

                return couponCustomers;
            }
            else
                return null;
        }
    }
}
