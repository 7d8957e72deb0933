/*
 * Reads and writes rows of the PayPalIpn table through parameterized SQL run by the shared
 * DataAccess helper, with no caching. Save picks between an INSERT and an UPDATE from the record's
 * ID, and CreateOneFromRow turns a selected row back into a PayPalIpn. GetOne,
 * GetIpnIDByReferenceID and Delete each run a single statement keyed by one ID.
 */
using System.Data;
using System.Data.Common;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Payments;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class PayPalIpnRepositoryNoCache : IPayPalIpnRepository
    {
        #region Private
        /// <summary>
        /// Padded with a space at each end because it is joined directly between "SELECT " and
        /// "FROM" in GetOne.
        /// </summary>
        private const string AllPayPalIpnFields = " PayPalIpnID, ReferenceID, IsRecurringProfileCreated, IpnResponse, ReceiveDate ";
        
        private PayPalIpn Create( PayPalIpn payPalIpn )
        {
            const string query =
                     "INSERT INTO PayPalIpn ( ReferenceID, IsRecurringProfileCreated, IpnResponse, ReceiveDate ) " +
                     "VALUES ( @ReferenceID, @IsRecurringProfileCreated, @IpnResponse, @ReceiveDate ); SELECT @@Identity; ";

            // Values are given without names, in the same order as the placeholders in the
            // statement; keep both in step when adding a column.
            DbParameter[] parameters = new DbParameter[] {
                DataAccess.CreateParameterString(payPalIpn.ReferenceID),
                DataAccess.CreateParameterBool(payPalIpn.IsRecurringProfileCreated),
                DataAccess.CreateParameterString(payPalIpn.IpnResponse),
                DataAccess.CreateParameterDateTime(payPalIpn.ReceiveDate)
               };

            string id = DataAccess.ExecuteScalar( query, parameters );
            payPalIpn.PayPalIpnID = id;

            return payPalIpn;
        }

        /// <summary>
        /// Overwrites all four data columns of the row whose PayPalIpnID matches; the ID goes last
        /// in the parameters because it appears last, in the WHERE clause.
        /// </summary>
        private PayPalIpn Update( PayPalIpn payPalIpn )
        {
            const string query =
                "UPDATE PayPalIpn SET " +
                "ReferenceID = @ReferenceID, " +
                "IsRecurringProfileCreated = @IsRecurringProfileCreated, " +
                "    IpnResponse = @IpnResponse, " +                
                "ReceiveDate = @ReceiveDate " +                
                "WHERE PayPalIpnID = @PayPalIpnID; ";

            DbParameter[] parameters = new DbParameter[] {
                DataAccess.CreateParameterString(payPalIpn.ReferenceID),
                DataAccess.CreateParameterBool(payPalIpn.IsRecurringProfileCreated),
                DataAccess.CreateParameterString(payPalIpn.IpnResponse),
                DataAccess.CreateParameterDateTime(payPalIpn.ReceiveDate),
               DataAccess.CreateParameterString( payPalIpn.PayPalIpnID )
            };

            // The affected-row count is not checked, so an ID with no matching row changes nothing
            // and still returns the object.
            DataAccess.ExecuteNonQuery( query, parameters );

            return payPalIpn;
        }

        /// <summary>
        /// Column names here must match those in AllPayPalIpnFields; text columns use ToString,
        /// while the flag and date go through ConvertUtilities.
        /// </summary>
        private PayPalIpn CreateOneFromRow( DataRow row )
        {
            PayPalIpn payPalIpn = new PayPalIpn();

            payPalIpn.PayPalIpnID = row[ "PayPalIpnID" ].ToString();
            payPalIpn.ReferenceID = row["ReferenceID"].ToString();
            payPalIpn.IpnResponse = row["IpnResponse"].ToString();
            payPalIpn.IsRecurringProfileCreated = ConvertUtilities.ToBoolean( row["IsRecurringProfileCreated"] );
            payPalIpn.ReceiveDate = ConvertUtilities.ToDateTime( row["ReceiveDate"] );

            return payPalIpn;
        }
        #endregion

        public PayPalIpn Save( PayPalIpn payPalIpn )
        {
            PayPalIpn savePayPalIpn;

            // A plain string comparison: only the exact ID "0" creates a row. For example, a new
            // record with ID "0" is inserted and gets back an ID such as "57", and saving it again
            // then takes the Update path.
            if ( payPalIpn.PayPalIpnID == "0" )
                savePayPalIpn = Create( payPalIpn );
            else
                savePayPalIpn = Update( payPalIpn );

            return savePayPalIpn;
        }

        public PayPalIpn GetOne( string payPalIpnID )
        {
            const string query =
                    "SELECT " +
                    AllPayPalIpnFields +
                    "FROM PayPalIpn " +
                    "WHERE PayPalIpnID = @PayPalIpnID; ";

            DataTable dt;

            DbParameter[] parameters = new DbParameter[] {
               DataAccess.CreateParameterString( payPalIpnID ) };

            dt = DataAccess.ExecuteSelect( query, parameters );

            // Only the first row is used; with no rows the PayPalIpn.Null object is returned
            // instead of null.
            if ( dt.Rows.Count > 0 )
                return CreateOneFromRow( dt.Rows[ 0 ] );
            else
                return PayPalIpn.Null;
        }

        public string GetIpnIDByReferenceID( string referenceID )
        {
            const string query =
                "SELECT PayPalIpnID FROM PayPalIpn " +
                "WHERE ReferenceID = @ReferenceID;";

            DbParameter[] parameters = new DbParameter[] {
               DataAccess.CreateParameterString( referenceID ) };

            // ExecuteScalar gives the first column of the first row; the query has no ORDER BY, so
            // if several IPNs share a reference ID, which one is returned is not defined here.
            return DataAccess.ExecuteScalar( query, parameters );            
        }

        public void Delete( string payPalIpnID )
        {
            const string query =
                "DELETE FROM PayPalIpn WHERE PayPalIpnID = @PayPalIpnID; ";

            DbParameter[] parameters = new DbParameter[] {
               DataAccess.CreateParameterString( payPalIpnID ) };

            DataAccess.ExecuteNonQuery( query, parameters );
        }
    }
}
