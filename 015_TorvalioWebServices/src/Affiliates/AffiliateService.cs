/*
 * Serves the affiliate list operation. ListAffiliates checks the request ticket against
 * WcfSessionPool and converts the wire search filter into a domain SearchFilter. It then queries
 * the affiliate repository for the requested index range and maps each domain Affiliate into an
 * AffiliateConstraints through ConvertAffiliateToConstraints. Failures never propagate to the
 * caller; they are logged and reported through ErrorMessage on the response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvalio.WebAppLib;
using Torvalio.WebServices.Affiliates;
using Torvalio.WebServices.SearchFilters;
using Torvalio.WebServices.Security;
using Torvalio.WebServices.Base;
using Torvalio.Deluxe.Domain.Marketing;
using Torvalio.Base.Domain;

namespace Torvalio.WebServices.Affiliates
{
    public class AffiliateService : IAffiliateService
    {
        /// <summary>
        /// Copies the scalar fields one by one and builds a new ContactAddressConstraints from the
        /// domain address, so the result holds only contract types. A null ContactAddress on the
        /// affiliate throws here, and ListAffiliates catches it.
        /// </summary>
        private AffiliateConstraints ConvertAffiliateToConstraints( Affiliate affiliate )
        {
            AffiliateConstraints result = new AffiliateConstraints();
            result.AffiliateCode = affiliate.AffiliateCode;
            result.CommissionRate = affiliate.CommissionRate;
            result.Email = affiliate.Email;
            result.IsEnabled = affiliate.IsEnabled;
            result.RegisterDate = affiliate.RegisterDate;
            result.UserName = affiliate.UserName;
            result.Website = affiliate.Website;

            result.ContactAddress = new ContactAddressConstraints();

            result.ContactAddress.Address1 = affiliate.ContactAddress.Address1;
            result.ContactAddress.Address2 = affiliate.ContactAddress.Address2;
            result.ContactAddress.City = affiliate.ContactAddress.City;
            result.ContactAddress.Company = affiliate.ContactAddress.Company;
            result.ContactAddress.Country = affiliate.ContactAddress.Country;
            result.ContactAddress.Fax = affiliate.ContactAddress.Fax;
            result.ContactAddress.FirstName = affiliate.ContactAddress.FirstName;
            result.ContactAddress.LastName = affiliate.ContactAddress.LastName;
            result.ContactAddress.Phone = affiliate.ContactAddress.Phone;
            result.ContactAddress.State = affiliate.ContactAddress.State;
            result.ContactAddress.Zip = affiliate.ContactAddress.Zip;

            return result;
        }
        public AffiliateListResponseMessage ListAffiliates( AffiliateListRequestMessage ListMessage )
        {
            AffiliateListResponseMessage result = new AffiliateListResponseMessage();
            // A null session means the ticket is unknown, so the method returns at once, with
            // Affiliates left null and no repository access.
            if ( WcfSessionPool.GetSession( ListMessage.Ticket ) == null )
            {
                result.ErrorMessage = "Error: Authentication is failed.";
                return result;
            }

            try
            {
                SearchFilter filter = SearchFilterUtilities.ConvertConstraintToSearchFilter( ListMessage.SearchFilter );
                int index = 0;
                // StartIndex and EndIndex bound the page. Reading them from a null SearchFilter
                // throws inside the try and is reported as a repository error.
                IList<Affiliate> affiliates =
                    Deluxe.Domain.DataAccessContextDeluxe.AffiliateRepository.SearchAffiliate( "AffiliateCode", filter, ListMessage.SearchFilter.StartIndex,
                                                                           ListMessage.SearchFilter.EndIndex, out index );
                // The list is created before conversion, so an exception part-way through the loop
                // leaves the affiliates converted so far in the response, next to the error
                // message.
                result.Affiliates = new List<AffiliateConstraints>();

                foreach ( Affiliate affiliate in affiliates )
                {
                    result.Affiliates.Add( ConvertAffiliateToConstraints( affiliate ) );
                }
            }
            catch ( Exception ex )
            {
                // Any exception, including a failed conversion, is logged and replaced by a
                // generic message; the caller never receives the exception.
                WebUtilities.LogError( ex );

                result.ErrorMessage = "Error: Cannot get affiliates from repository";
            }
            return result;
        }
    }
}
