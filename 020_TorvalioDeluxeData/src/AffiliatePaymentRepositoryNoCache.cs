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
    /// Queries AffiliatePayment directly on every call. It reads all matching rows and pages them
    /// in memory.
    /// </summary>
    public class AffiliatePaymentRepositoryNoCache : IAffiliatePaymentRepository
    {
        private const string AllAffiliatePaymentFields =
            " AffiliatePaymentID, AffiliateCode, Amount, PaidDate, PaymentNote ";

        /// <summary>
        /// Amount and PaidDate go through ConvertUtilities. The ID, code and note are kept as the
        /// column's text.
        /// </summary>
        private AffiliatePayment CreateOneFromRow( DataRow row )
        {
            AffiliatePayment affiliatePayment = new AffiliatePayment();
            affiliatePayment.AffiliatePaymentID = row["AffiliatePaymentID"].ToString();
            affiliatePayment.AffiliateCode = row["AffiliateCode"].ToString();
            affiliatePayment.Amount = ConvertUtilities.ToDecimal( row["Amount"] );
            affiliatePayment.PaidDate = ConvertUtilities.ToDateTime( row["PaidDate"] );
            affiliatePayment.PaymentNote = row["PaymentNote"].ToString();

            return affiliatePayment;
        }

        private IList<AffiliatePayment> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<AffiliatePayment> list = new List<AffiliatePayment>();

            // Both bounds are inclusive; indexes past the last row are ignored.
            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
                list.Add( CreateOneFromRow( table.Rows[i] ) );

            return list;
        }

        /// <summary>
        /// Only comma-separated column names with optional ASC or DESC pass, for example "PaidDate
        /// DESC". Null, blank or anything else leaves the rows unsorted.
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

        public AffiliatePaymentRepositoryNoCache()
        {
        }

        public IList<AffiliatePayment> SearchAffiliatePayment( string affiliateCode, string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, out int howManyItems )
        {
            ArrayList dbParameters = new ArrayList();
            SearchFilterHelperNew filterHelper = new SearchFilterHelperNew();

            // The filter's values come first in the text; the affiliate code follows them.
            string whereStatement = filterHelper.CreateCommandWithWhere( searchFilter, searchFilter.FieldName, dbParameters );

            // " AND" joins onto whereStatement, so the helper must return a WHERE clause ending in
            // a condition.
            string textCommand =
                "SELECT" + AllAffiliatePaymentFields +
                "FROM [AffiliatePayment] " +
                whereStatement + " AND AffiliateCode = @AffiliateCode " +
                CreateSortByText( sortBy ) + ";";

            // This must stay after the helper call, because the parameter list order has to follow
            // placeholder order.
            dbParameters.Add( DataAccess.CreateParameterString( affiliateCode ) );

            DataTable table = DataAccess.ExecuteSelect( textCommand, DataAccess.ConvertArrayListToDbParameters( dbParameters ) );
            // The count covers every match before paging.
            howManyItems = table.Rows.Count;

            // For example, bounds 0 and 9 on 4 rows return all 4. The out count is still 4, not
            // 10.
            return ConvertTableToList( table, startIndex, endIndex );
        }
    }
}
