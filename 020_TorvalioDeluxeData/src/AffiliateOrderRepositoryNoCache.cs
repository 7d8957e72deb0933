using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Deluxe.Domain.DataInterfaces;
using Torvalio.Deluxe.Domain.Marketing;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Deluxe.Data
{
    /// <summary>
    /// Queries AffiliateOrders directly on every call. It reads all matching rows, counts them,
    /// then keeps only the requested page in memory.
    /// </summary>
    public class AffiliateOrderRepositoryNoCache : IAffiliateOrderRepository
    {
        private const string AllAffiliateOrderFields =
            " AffiliateOrderID, AffiliateCode, OrderID, Commission, AffiliatePaymentID, Pending, PaymentStatus ";

        /// <summary>
        /// Commission and the two flags go through ConvertUtilities. The IDs and the code are kept
        /// as the text of the column.
        /// </summary>
        private AffiliateOrder CreateOneFromRow( DataRow row )
        {
            AffiliateOrder affiliateOrder = new AffiliateOrder();
            affiliateOrder.AffiliateOrderID = row["AffiliateOrderID"].ToString();
            affiliateOrder.AffiliateCode = row["AffiliateCode"].ToString();
            affiliateOrder.OrderID = row["OrderID"].ToString();
            affiliateOrder.Commission = ConvertUtilities.ToDecimal( row["Commission"] );
            affiliateOrder.AffiliatePaymentID = row["AffiliatePaymentID"].ToString();
            affiliateOrder.Pending = ConvertUtilities.ToBoolean( row["Pending"] );
            affiliateOrder.PaymentStatus = ConvertUtilities.ToBoolean( row["PaymentStatus"] );

            return affiliateOrder;
        }

        private IList<AffiliateOrder> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<AffiliateOrder> list = new List<AffiliateOrder>();

            // Both bounds are inclusive; indexes past the last row are ignored.
            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
                list.Add( CreateOneFromRow( table.Rows[i] ) );

            return list;
        }

        /// <summary>
        /// Accepts only comma-separated column names (letters, digits, underscore, brackets, dots),
        /// each with optional ASC or DESC in any case. For example, "Commission DESC, OrderID"
        /// passes. Null, blank or anything else gives no ORDER BY, and rows come back in no set
        /// order.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";
            else if ( !Regex.IsMatch( sortBy, @"^\s*[A-Za-z0-9_\[\]\.]+(\s+(ASC|DESC))?\s*(,\s*[A-Za-z0-9_\[\]\.]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ) )
                return "";
            else
                return "ORDER BY " + sortBy + " ";
        }

        public AffiliateOrderRepositoryNoCache()
        {
        }

        public IList<AffiliateOrder> SearchAffiliateOrder( string affiliateCode, string sortBy, SearchFilter searchFilter, string extraFilter,
            int startIndex, int endIndex, out int howManyItems )
        {
            ArrayList dbParameters = new ArrayList();
            SearchFilterHelperNew filterHelper = new SearchFilterHelperNew();

            // The filter's values come first in the text, so they are added to the list first;
            // the affiliate code follows at the end of the WHERE clause.
            string whereStatement = filterHelper.CreateCommandWithWhere( searchFilter, searchFilter.FieldName, extraFilter, dbParameters );

            // " AND" joins onto whereStatement, so the helper must return a WHERE clause ending in
            // a condition.
            string textCommand =
                "SELECT" + AllAffiliateOrderFields +
                "FROM [AffiliateOrders] " +
                whereStatement + " AND AffiliateCode = @AffiliateCode " +
                CreateSortByText( sortBy ) + ";";

            // This must stay after the helper call, because parameters are matched to placeholders
            // in list order.
            dbParameters.Add( DataAccess.CreateParameterString( affiliateCode ) );

            DataTable table = DataAccess.ExecuteSelect( textCommand, DataAccess.ConvertArrayListToDbParameters( dbParameters ) );
            // The count covers every match before paging.
            howManyItems = table.Rows.Count;

            // For example, startIndex 10 and endIndex 19 on 25 rows gives rows 10 to 19. On 15
            // rows it gives rows 10 to 14, and on 8 rows an empty list.
            return ConvertTableToList( table, startIndex, endIndex );
        }
    }
}
