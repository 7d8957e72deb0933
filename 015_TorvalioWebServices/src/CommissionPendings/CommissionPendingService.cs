/*
 * Serves the list of an affiliate's orders with their commissions. ListCommissionPendings
 * validates the ticket and converts the search filter. It then queries the affiliate order
 * repository with the affiliate code, the filter, the raw ExtraFilter and the index range, and
 * maps each AffiliateOrder through ConvertCommissionPendingToConstraints. Failures are logged and
 * returned as ErrorMessage instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvalio.WebAppLib;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.CommissionPendings;
using Torvalio.WebServices.SearchFilters;
using Torvalio.WebServices.Security;
using Torvalio.Deluxe.Domain.Marketing;
using Torvalio.Deluxe.Domain;
using Torvalio.Base.Domain;

namespace Torvalio.WebServices.CommissionPendings
{
    public class CommissionPendingService : ICommissionPendingService
    {
        /// <summary>
        /// Copies the seven fields one to one, so no domain object is kept in the response.
        /// </summary>
        private CommissionPendingConstraints ConvertCommissionPendingToConstraints( AffiliateOrder commissionPending )
        {
            CommissionPendingConstraints result = new CommissionPendingConstraints();
            result.AffiliateCode = commissionPending.AffiliateCode;
            result.AffiliateOrderID = commissionPending.AffiliateOrderID;
            result.AffiliatePaymentID = commissionPending.AffiliatePaymentID;
            result.Commission = commissionPending.Commission;
            result.OrderID = commissionPending.OrderID;
            result.PaymentStatus = commissionPending.PaymentStatus;
            result.Pending = commissionPending.Pending;

            return result;
        }
        public CommissionPendingListResponseMessage ListCommissionPendings( CommissionPendingListRequestMessage ListMessage )
        {
            CommissionPendingListResponseMessage result = new CommissionPendingListResponseMessage();
            // No session for the ticket means the method returns before touching the repository,
            // leaving CommissionPendings null.
            if ( WcfSessionPool.GetSession( ListMessage.Ticket ) == null )
            {
                result.ErrorMessage = "Error: Authentication is failed.";
                return result;
            }

            try
            {
                SearchFilter filter = SearchFilterUtilities.ConvertConstraintToSearchFilter( ListMessage.SearchFilter );
                int index = 0;
                // ExtraFilter is forwarded as received and can be null, since the contract does
                // not require it. Reading StartIndex on a null SearchFilter throws, and the catch
                // handles it.
                IList<AffiliateOrder> commissionPendings =
                    DataAccessContextDeluxe.AffiliateOrderRepository.SearchAffiliateOrder( ListMessage.AffiliateCode,
                                                                                "AffiliateOrderID", filter, ListMessage.ExtraFilter, 
                                                                                ListMessage.SearchFilter.StartIndex,
                                                                               ListMessage.SearchFilter.EndIndex, out index );
                // The list exists before the loop, so a mapping exception returns the orders
                // converted so far together with the error message.
                result.CommissionPendings = new List<CommissionPendingConstraints>();

                foreach ( AffiliateOrder commissionPending in commissionPendings )
                {
                    result.CommissionPendings.Add( ConvertCommissionPendingToConstraints( commissionPending ) );
                }
            }
            catch ( Exception ex )
            {
                // The exception is logged and replaced with a generic message; the caller receives
                // a response, never the exception.
                WebUtilities.LogError( ex );

                result.ErrorMessage = "Error: Cannot get commission pendings from repository";
            }
            return result;
        }
    }
}
