/*
 * Serves payment log reads through a cache and sends all database work to
 * PaymentLogRepositoryNoCache. GetOne looks the entry up under its signature and ID and, on a
 * miss, loads it from the uncached repository and stores it under the same key. Save writes
 * through and then clears the repository's cache.
 */
using System;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Payments;
using Torvalio.Base.Domain;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;

namespace Torvalio.Data
{
    public class PaymentLogRepository : IPaymentLogRepository
    {
        private const string RepositoryName = "PaymentLogRepository";
        private const string GetOneSignature = "GetOne";

        private const string TableName = "PaymentLog";

        private DataCache _dataCache = new DataCache( RepositoryName );
        /// <summary>
        /// The second constructor replaces this default with a dependency supplied by the caller.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );

        private PaymentLogRepositoryNoCache _repository = new PaymentLogRepositoryNoCache();

        public PaymentLogRepository()
        { }
        public PaymentLogRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        #region IPaymentLogRepository Members

        public PaymentLog Save( PaymentLog paymentLog )
        {
            PaymentLog returnPaymentLog;

            returnPaymentLog = _repository.Save( paymentLog );
            // Runs only after the insert returns, so an exception from Save skips the clear.
            _dataCache.ClearRepositoryCache();
            return returnPaymentLog;
        }

        public PaymentLog GetOne( String paymentLogID )
        {
            PaymentLog returnPaymentLog;

            returnPaymentLog = (PaymentLog) _dataCache.GetValue( GetOneSignature,
                _cacheDependency, paymentLogID );

            // A null from the cache counts as a miss. Whatever the uncached GetOne returns is then
            // stored under the same key, including PaymentLog.Null for an unknown ID.
            if (returnPaymentLog == null)
            {
                returnPaymentLog = _repository.GetOne( paymentLogID );

                _dataCache.SetValue( GetOneSignature, returnPaymentLog, paymentLogID );
            }

            return returnPaymentLog;

        }

        #endregion
    }
}
