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
    /// Queries the Affiliate table directly on every call. It reads every matching row, then pages
    /// in memory.
    /// </summary>
    public class AffiliateRepositoryNoCache : IAffiliateRepository
    {
        private const string AllAffiliateFields =
            " AffiliateCode, UserName, Email, Website, CommissionRate, IsEnabled, RegisterDate, " +
            "FirstName, LastName, Company, Address1, Address2, City, State, Zip, Country, Phone, Fax ";

        /// <summary>
        /// The contact columns are passed to Address in its parameter order: names, company, two
        /// address lines, city, state, zip, country, phone, fax. Changing that order swaps fields
        /// silently.
        /// </summary>
        private Affiliate CreateOneFromRow( DataRow row )
        {
            Affiliate affiliate = new Affiliate();
            affiliate.AffiliateCode = row["AffiliateCode"].ToString();
            affiliate.UserName = row["UserName"].ToString();
            affiliate.Email = row["Email"].ToString();
            affiliate.Website = row["Website"].ToString();
            affiliate.CommissionRate = ConvertUtilities.ToDecimal( row["CommissionRate"] );
            affiliate.IsEnabled = ConvertUtilities.ToBoolean( row["IsEnabled"] );
            affiliate.RegisterDate = ConvertUtilities.ToDateTime( row["RegisterDate"] );
            affiliate.ContactAddress = new Address(
                row["FirstName"].ToString(), row["LastName"].ToString(), row["Company"].ToString(),
                row["Address1"].ToString(), row["Address2"].ToString(), row["City"].ToString(),
                row["State"].ToString(), row["Zip"].ToString(), row["Country"].ToString(),
                row["Phone"].ToString(), row["Fax"].ToString() );

            return affiliate;
        }

        private IList<Affiliate> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<Affiliate> list = new List<Affiliate>();

            // Both bounds are inclusive; indexes past the last row are ignored.
            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
                list.Add( CreateOneFromRow( table.Rows[i] ) );

            return list;
        }

        /// <summary>
        /// Only comma-separated column names with optional ASC or DESC pass, for example "UserName,
        /// RegisterDate DESC". Null, blank or anything else gives no ORDER BY.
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

        public AffiliateRepositoryNoCache()
        {
        }

        public IList<Affiliate> SearchAffiliate( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            ArrayList dbParameters = new ArrayList();
            SearchFilterHelperNew filterHelper = new SearchFilterHelperNew();

            string whereStatement = filterHelper.CreateCommandWithWhere( searchFilter, searchFilter.FieldName, dbParameters );

            // No affiliate code is added here. The WHERE text and all its parameters come only
            // from the search filter.
            string textCommand =
                "SELECT" + AllAffiliateFields +
                "FROM [Affiliate] " +
                whereStatement + CreateSortByText( sortBy ) + ";";

            // The count is taken before paging, so it can exceed the size of the returned page.
            DataTable table = DataAccess.ExecuteSelect( textCommand, DataAccess.ConvertArrayListToDbParameters( dbParameters ) );
            // The count covers every match before paging.
            howManyItems = table.Rows.Count;

            // For example, startIndex 20 and endIndex 29 on 24 matches return 4 affiliates, with a
            // count of 24.
            return ConvertTableToList( table, startIndex, endIndex );
        }
    }
}
