/*
 * Serves the commission payment list. ListCommissionPayments checks the ticket and converts the
 * search filter. It then asks the affiliate payment repository for the requested affiliate's
 * payments within the StartIndex to EndIndex range and maps each AffiliatePayment through
 * ConvertCommissionPaymentToConstraints. Exceptions are logged and surface only as ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvalio.WebAppLib;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.CommissionPayments;
using Torvalio.WebServices.SearchFilters;
using Torvalio.WebServices.Security;
using Torvalio.Deluxe.Domain.Marketing;
using Torvalio.Deluxe.Domain;
using Torvalio.Base.Domain;

namespace Torvalio.WebServices.CommissionPayments
{
    public class CommissionPaymentService : ICommissionPaymentService
    {
        /// <summary>
        /// A plain field copy into contract types, so the response holds no domain payment object.
        /// </summary>
        private CommissionPaymentConstraints ConvertCommissionPaymentToConstraints( AffiliatePayment commissionPayment )
        {
            CommissionPaymentConstraints result = new CommissionPaymentConstraints();
            result.AffiliateCode = commissionPayment.AffiliateCode;
            result.AffiliatePaymentID = commissionPayment.AffiliatePaymentID;
            result.Amount = commissionPayment.Amount;
            result.PaidDate = commissionPayment.PaidDate;
            result.PaymentNote = commissionPayment.PaymentNote;

            return result;
        }
        public CommissionPaymentListResponseMessage ListCommissionPayments( CommissionPaymentListRequestMessage ListMessage )
        {
            CommissionPaymentListResponseMessage result = new CommissionPaymentListResponseMessage();
            // An unknown ticket returns at once, before any repository access, with
            // CommissionPayments left null.
            if ( WcfSessionPool.GetSession( ListMessage.Ticket ) == null )
            {
                result.ErrorMessage = "Error: Authentication is failed.";
                return result;
            }

            try
            {
                SearchFilter filter = SearchFilterUtilities.ConvertConstraintToSearchFilter( ListMessage.SearchFilter );
                int index = 0;
                // The affiliate code from the request goes first, followed by the literal
                // "AffiliatePaymentID" and the filter. A null SearchFilter throws when its indexes
                // are read, and the catch below handles it.
                IList<AffiliatePayment> commissionPayments =
                    DataAccessContextDeluxe.AffiliatePaymentRepository.SearchAffiliatePayment( ListMessage.AffiliateCode,
                                                                                "AffiliatePaymentID", filter, ListMessage.SearchFilter.StartIndex,
                                                                               ListMessage.SearchFilter.EndIndex, out index );
                // The list is created before mapping, so an exception in the loop returns the
                // payments converted so far plus the error message.
                result.CommissionPayments = new List<CommissionPaymentConstraints>();

                foreach ( AffiliatePayment commissionPayment in commissionPayments )
                {
                    result.CommissionPayments.Add( ConvertCommissionPaymentToConstraints( commissionPayment ) );
                }
            }
            catch ( Exception ex )
            {
                // The exception is logged, then replaced by a generic message; callers never see
                // the exception.
                WebUtilities.LogError( ex );

                result.ErrorMessage = "Error: Cannot get commission payments from repository";
            }
            return result;
        }
    }
}
