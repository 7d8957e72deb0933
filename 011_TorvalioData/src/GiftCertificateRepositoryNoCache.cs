/*
 * Reads and writes gift-certificate rows with parameterized SQL through DataAccess, without
 * caching. Single-row reads map columns into a GiftCertificate in CreateOneFromRow, which also
 * works out an expiration status from the row. Lookups by URL parameter or by order item return
 * only the code. The search joins Orders, OrderItem and GiftCertificate, builds its WHERE clause
 * from a SearchFilter and its ORDER BY from checked sort text, counts every matching row, and then
 * returns only the requested slice. Deleting by order goes through OrderItem to find the
 * certificates that belong to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Payments;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class GiftCertificateRepositoryNoCache : IGiftCertificateRepository
    {
        #region Private

        /// <summary>
        /// Column list shared by the INSERT and the single-table SELECTs. Its order must match the
        /// VALUES list in CreateGiftCertificate. It ends with a space, so text appended right after
        /// it, such as FROM, stays a separate word.
        /// </summary>
        private const string AllFields = @" 
             GiftCertificateCode, 
             ProductID, 
             OrderItemID, 
             GiftValue, 
             RemainValue,
             UrlParameter, 
             Recipient,
             PersonalNote,
             IsExpirable, 
             ExpireDate, 
             NeedPhysical,
             IsActive ";

        /// <summary>
        /// Parameters are built from values only, with no names, so the array has to follow the
        /// placeholder order. Adding a column means adding it at the same position in AllFields, in
        /// the VALUES list and in this array.
        /// </summary>
        private GiftCertificate CreateGiftCertificate( GiftCertificate giftCertificate )
        {
            string sqlCmd = @"INSERT INTO GiftCertificate ( " + AllFields + ") " +
                @"VALUES (@GiftCertificateCode, @ProductID, @OrderItemID, @GiftValue, @RemainValue, " +
                "@UrlParameter, @Recipient, @PersonalNote, " +
                "@IsExpirable, @ExpireDate, @NeedPhysical, @IsActive); ";

            DbParameter[] cmd = {
                DataAccess.CreateParameterString( giftCertificate.GiftCertificateCode ),
	            DataAccess.CreateParameterString( giftCertificate.ProductID ),
                DataAccess.CreateParameterString( giftCertificate.OrderItemID ),
	            DataAccess.CreateParameterDecimal( giftCertificate.GiftValue ),
                DataAccess.CreateParameterDecimal( giftCertificate.RemainValue ),
                DataAccess.CreateParameterString( giftCertificate.UrlParameter ),
                DataAccess.CreateParameterString( giftCertificate.Recipient ),
                DataAccess.CreateParameterString( giftCertificate.PersonalNote ),
                DataAccess.CreateParameterBool( giftCertificate.IsExpirable ),
                DataAccess.CreateParameterDateTime( giftCertificate.ExpireDate ),
                DataAccess.CreateParameterBool( giftCertificate.NeedPhysical ),
                DataAccess.CreateParameterBool( giftCertificate.IsActive ) 
            };

            DataAccess.ExecuteNonQuery( sqlCmd, cmd );

            // Returns the object it was given; nothing is read back from the database after the
            // insert.
            return giftCertificate;
        }

        /// <summary>
        /// The key GiftCertificateCode comes last to match the WHERE placeholder. ProductID,
        /// OrderItemID and UrlParameter are not in the SET list, so an update never changes them.
        /// </summary>
        private GiftCertificate UpdateGiftCertificate( GiftCertificate giftCertificate )
        {
            string sqlCmd = @"UPDATE GiftCertificate SET " +
                "GiftValue = @GiftValue, " +
                "RemainValue = @RemainValue, " +
                "Recipient = @Recipient, " +
                "PersonalNote = @PersonalNote, " +
                "IsExpirable = @IsExpirable, " +
                "ExpireDate = @ExpireDate, " +
                "NeedPhysical = @NeedPhysical, " +
                "IsActive = @IsActive " +
                "WHERE GiftCertificateCode = @GiftCertificateCode";

            DbParameter[] cmd = {
                DataAccess.CreateParameterDecimal( giftCertificate.GiftValue ),
                DataAccess.CreateParameterDecimal( giftCertificate.RemainValue ),
                DataAccess.CreateParameterString( giftCertificate.Recipient ),
                DataAccess.CreateParameterString( giftCertificate.PersonalNote ),
                DataAccess.CreateParameterBool( giftCertificate.IsExpirable ),
                DataAccess.CreateParameterDateTime( giftCertificate.ExpireDate ),
                DataAccess.CreateParameterBool( giftCertificate.NeedPhysical ),
                DataAccess.CreateParameterBool( giftCertificate.IsActive ),
                DataAccess.CreateParameterString( giftCertificate.GiftCertificateCode )
            };

            DataAccess.ExecuteNonQuery( sqlCmd, cmd );

            return giftCertificate;
        }

        /// <summary>
        /// An expirable certificate is only ever NotExpired or Expired; NoValue and NotActive are
        /// checked only for non-expirable ones. NoValue wins over NotActive when both apply.
        /// </summary>
        private GiftCertificate.ExpirationStatus GetExpirationStatus( DataRow row )
        {
            GiftCertificate.ExpirationStatus status = GiftCertificate.ExpirationStatus.NotExpired;

            if ( ConvertUtilities.ToBoolean( row["IsExpirable"] ) )
            {
                // Compares against midnight today. An ExpireDate of today at 10:00 is still
                // NotExpired, and it becomes Expired from tomorrow, when Today is later than it.
                if ( DateTime.Today > ConvertUtilities.ToDateTime( row["ExpireDate"] ) )
                {
                    status = GiftCertificate.ExpirationStatus.Expired;
                }
            }
            else
            {
                // Only an exact zero counts as NoValue; any other remainder falls through to the
                // IsActive check.
                if ( ConvertUtilities.ToDecimal( row["RemainValue"] ) == 0 )
                {
                    status = GiftCertificate.ExpirationStatus.NoValue;
                }
                else if ( !ConvertUtilities.ToBoolean( row["IsActive"] ) )
                {
                    status = GiftCertificate.ExpirationStatus.NotActive;
                }
            }

            return status;
        }

        /// <summary>
        /// The direct casts need non-null columns, because casting DBNull to decimal, bool or
        /// DateTime throws InvalidCastException. The string columns turn DBNull into an empty
        /// string through ToString.
        /// </summary>
        private GiftCertificate CreateOneFromRow( DataRow row )
        {
            GiftCertificate giftCertificate = new GiftCertificate();

            giftCertificate.GiftCertificateCode = row["GiftCertificateCode"].ToString();
            giftCertificate.ProductID = row["ProductID"].ToString();
            giftCertificate.OrderItemID = row["OrderItemID"].ToString();
            giftCertificate.GiftValue = (decimal)row["GiftValue"];
            giftCertificate.RemainValue = (decimal)row["RemainValue"];
            giftCertificate.UrlParameter = row["UrlParameter"].ToString();
            giftCertificate.Recipient = row["Recipient"].ToString();
            giftCertificate.PersonalNote = row["PersonalNote"].ToString();
            giftCertificate.IsExpirable = (bool)row["IsExpirable"];
            giftCertificate.ExpireDate = (DateTime)row["ExpireDate"];
            giftCertificate.NeedPhysical = (bool)row["NeedPhysical"];
            giftCertificate.IsActive = (bool)row["IsActive"];

            // The status is worked out from the raw row rather than the mapped properties, so it
            // follows the same columns just read.
            giftCertificate.ExpireStatus = GetExpirationStatus( row );

            return giftCertificate;
        }

        /// <summary>
        /// Both bounds are inclusive and clipped to the table. With startIndex 2 and endIndex 10 on
        /// a 5-row table, you get rows 2, 3 and 4.
        /// </summary>
        private IList<GiftCertificate> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<GiftCertificate> retValue = new List<GiftCertificate>();

            for ( int i = startIndex; ( i <= endIndex ) && ( i < table.Rows.Count ); ++i )
                retValue.Add( CreateOneFromRow( table.Rows[i] ) );

            return retValue;
        }

        /// <summary>
        /// Maps a filter field name, in any letter case, to a table-qualified column. This is
        /// needed because the search joins tables that share column names such as OrderItemID and
        /// OrderID. Unknown names pass through unchanged.
        /// </summary>
        private string ConvertFieldName( string fieldName )
        {
            switch ( fieldName.ToLower() )
            {
                case "productid":
                    return "GiftCertificate.ProductID";
                case "orderitemid":
                    return "GiftCertificate.OrderItemID";
                case "giftcertificatecode":
                    return "GiftCertificate.GiftcertificateCode";
                case "orderid":
                    return "Orders.OrderID";
                default:
                    return fieldName;
            }
        }

        /// <summary>
        /// Allows only letters, digits, underscore, dot, comma and whitespace. Text like "Name
        /// DESC, ExpireDate" passes, while any quote, semicolon or parenthesis makes it fail.
        /// </summary>
        private static bool IsValidSortText( string sortBy )
        {
            foreach ( char ch in sortBy )
            {
                if ( !char.IsLetterOrDigit( ch ) && ch != '_' && ch != '.' && ch != ',' && !char.IsWhiteSpace( ch ) )
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Null, blank or failing text gives no ORDER BY at all. A known leading column gets a
        /// table prefix: " productid desc" becomes "ORDER BY GiftCertificate.productid desc ".
        /// Anything else is appended as given.
        /// </summary>
        private static string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" || !IsValidSortText( sortBy ) )
                return "";
            else if ( sortBy.Trim().ToLower().StartsWith( "giftcertificatecode" ) )
                return "ORDER BY GiftCertificate." + sortBy.Trim() + " ";
            else if ( sortBy.Trim().ToLower().StartsWith( "productid" ) )
                return "ORDER BY GiftCertificate." + sortBy.Trim() + " ";
            else if ( sortBy.Trim().ToLower().StartsWith( "orderitemid" ) )
                return "ORDER BY GiftCertificate." + sortBy.Trim() + " ";
            else if ( sortBy.Trim().ToLower().StartsWith( "orderid" ) )
                return "ORDER BY OrderItem." + sortBy.Trim() + " ";
            else
                return "ORDER BY " + sortBy;
        }

        #endregion

        #region IGiftCertificateRepository Members

        public GiftCertificate Create( GiftCertificate giftCertificate )
        {
            return CreateGiftCertificate( giftCertificate );
        }

        public GiftCertificate Update( GiftCertificate giftCertificate )
        {
            return UpdateGiftCertificate( giftCertificate );
        }

        /// <summary>
        /// Only the first matching row is used. When none matches, GiftCertificate.Null is returned
        /// instead of a mapped object.
        /// </summary>
        public GiftCertificate GetOne( string giftCertificateCode )
        {
            string sqlCmd = @"SELECT " + AllFields + "FROM GiftCertificate " +
                "WHERE GiftCertificateCode = @GiftCertificateCode;";

            DbParameter[] cmd = {
                DataAccess.CreateParameterString( giftCertificateCode )
            };

            DataTable table = DataAccess.ExecuteSelect( sqlCmd, cmd );

            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else return GiftCertificate.Null;
        }

        /// <summary>
        /// Selects every column but uses only the code from the first row; returns an empty string
        /// when no certificate has this URL parameter.
        /// </summary>
        public string GetCodeFromUrlParameter( string urlParameter )
        {
            string sqlCmd = @"SELECT " + AllFields + "FROM GiftCertificate " +
                "WHERE UrlParameter = @UrlParameter;";

            DbParameter[] cmd = {
                DataAccess.CreateParameterString( urlParameter )
            };

            DataTable table = DataAccess.ExecuteSelect( sqlCmd, cmd );

            if ( table.Rows.Count > 0 )
                return table.Rows[0]["GiftCertificateCode"].ToString();
            else return string.Empty;
        }

        /// <summary>
        /// The join links each certificate to its order item, and the OrderID filter keeps only
        /// certificates on this order's items, ordered by order item. Passing 0 and Rows.Count - 1
        /// converts every row.
        /// </summary>
        public IList<GiftCertificate> GetAllByOrderID( string orderID )
        {
            string sqlCmd = @"SELECT GiftCertificateCode, " +
                "GiftCertificate.ProductID, " +
                "GiftCertificate.OrderItemID, " +
                "GiftValue, RemainValue, " +
                "UrlParameter, Recipient, PersonalNote, " +
                "IsExpirable, ExpireDate, NeedPhysical, Name, IsActive " +
                "FROM GiftCertificate " +
                "LEFT JOIN OrderItem " +
                "ON OrderItem.OrderItemID = GiftCertificate.OrderItemID " +
                "WHERE OrderID = @OrderID " +
                "ORDER BY GiftCertificate.OrderItemID;";

            DbParameter[] cmd = {
                DataAccess.CreateParameterString( orderID )
            };

            DataTable table = DataAccess.ExecuteSelect( sqlCmd, cmd );

            if ( table.Rows.Count > 0 )
                return ConvertTableToList( table, 0, table.Rows.Count - 1 );
            else return new List<GiftCertificate>();
        }


        /// <summary>
        /// Returns the first matching code, or an empty string when the order item has no
        /// certificate.
        /// </summary>
        public string GetCodeFromOrderItemID( string orderItemID )
        {
            string sqlCmd = @"SELECT GiftCertificateCode FROM GiftCertificate " +
                "WHERE OrderItemID = @OrderItemID;";

            DbParameter[] cmd = {
                DataAccess.CreateParameterString( orderItemID )
            };

            DataTable table = DataAccess.ExecuteSelect( sqlCmd, cmd );

            if ( table.Rows.Count > 0 )
                return table.Rows[0]["GiftCertificateCode"].ToString();
            else return string.Empty;
        }

        /// <summary>
        /// WHERE 0 = 1 returns no rows but still gives the columns and types of the joined search
        /// query. These are turned into schema items after GiftCertificateCode is set as the
        /// primary key.
        /// </summary>
        public IList<TableSchemaItem> GetTableSchema()
        {
            string sqlCmd = @"SELECT GiftCertificate.GiftCertificateCode, " +
                "GiftCertificate.ProductID, " +
                "GiftCertificate.OrderItemID, " +
                "GiftValue, RemainValue, " +
                "Recipient, PersonalNote, " +
                "IsExpirable, ExpireDate, NeedPhysical, Name, IsActive, " +
                "UserName, OrderItem.OrderID, CustomerID " +
                "FROM (Orders INNER JOIN OrderItem " +
                "ON Orders.OrderID = OrderItem.OrderID) " +
                "INNER JOIN GiftCertificate " +
                "ON OrderItem.OrderItemID = GiftCertificate.OrderItemID WHERE 0 = 1; ";

            DataTable table = DataAccess.ExecuteSelect( sqlCmd );

            table.PrimaryKey = new DataColumn[] { table.Columns["GiftCertificateCode"] };

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }


        /// <summary>
        /// Deletes by code alone, so at most the rows carrying that code are removed.
        /// </summary>
        public void Delete( string giftCertificateCode )
        {
            string sqlCmd = @"DELETE FROM GiftCertificate WHERE GiftCertificateCode = @GiftCertificateCode ;";

            DbParameter[] cmd = {
                DataAccess.CreateParameterString( giftCertificateCode )
            };

            DataAccess.ExecuteNonQuery( sqlCmd, cmd );
        }

        /// <summary>
        /// Certificates hold no order ID, so the subquery first collects the order's item IDs.
        /// Certificates on other orders' items are left alone.
        /// </summary>
        public void DeleteByOrderID( string orderID )
        {
            string sqlCmd = "DELETE FROM GiftCertificate " +
                "WHERE OrderItemID in (SELECT OrderItemID " +
                "from OrderItem WHERE OrderID = @OrderID);";

            DbParameter[] cmd = {
                DataAccess.CreateParameterString( orderID )
            };

            DataAccess.ExecuteNonQuery( sqlCmd, cmd );
        }

        public void DeleteByOrderItemID( string orderItemID )
        {
            string sqlCmd = @"DELETE FROM GiftCertificate " +
                "WHERE OrderItemID = @OrderItemID;";

            DbParameter[] cmd = {
                DataAccess.CreateParameterString( orderItemID )
            };

            DataAccess.ExecuteNonQuery( sqlCmd, cmd );
        }

        /// <summary>
        /// All matching rows are fetched and counted before paging. howManyItems is therefore the
        /// total across every page, not the size of the returned slice.
        /// </summary>
        public DataTable SearchGiftCertificate( string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, out int howManyItems )
        {
            // The filter's field name is qualified first, so the WHERE text never names a column
            // that more than one joined table has.
            string fieldName = ConvertFieldName( searchFilter.FieldName );

            ArrayList cmd = new ArrayList();
            SearchFilterHelperNew filterHelper = new SearchFilterHelperNew();

            // The helper fills cmd with the filter's parameters while it builds the WHERE text.
            // cmd must therefore be converted to DbParameters only after this call, as done below.
            string whereText = filterHelper.CreateCommandWithWhere( searchFilter, fieldName, cmd );

            string sqlCmd =
            "SELECT GiftCertificate.GiftCertificateCode, " +
                "GiftCertificate.ProductID, " +
                "GiftCertificate.OrderItemID, " +
                "GiftValue, RemainValue, " +
                "UrlParameter, Recipient, PersonalNote, " +
                "IsExpirable, ExpireDate, NeedPhysical, Name, IsActive, " +
                "UserName, OrderItem.OrderID, CustomerID " +
                "FROM (Orders " +
                "INNER JOIN OrderItem " +
                "ON Orders.OrderID = OrderItem.OrderID) " +
                "INNER JOIN GiftCertificate " +
                "ON OrderItem.OrderItemID = GiftCertificate.OrderItemID "
                + whereText + CreateSortByText( sortBy ) + "; ";

            DataTable table = DataAccess.ExecuteSelect( sqlCmd,
                DataAccess.ConvertArrayListToDbParameters( cmd ) );

            howManyItems = table.Rows.Count;

            table.PrimaryKey = new DataColumn[] { table.Columns["GiftCertificateCode"] };

            // startIndex and endIndex pick the page out of the full sorted result, after the count
            // and the primary key have been taken from the whole table.
            return DataAccess.CopyTableRows( table, startIndex, endIndex );
        }

        #endregion
    }
}
