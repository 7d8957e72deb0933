/*
 * Caches reads of PayPal IPN records in front of PayPalIpnRepositoryNoCache, which runs the SQL. A
 * read first asks DataCache for an entry keyed by a signature string plus its arguments, and on a
 * null result falls back to the uncached repository. Save and Delete pass straight through and
 * then empty this repository's whole cache, so later reads reload from the database.
 */
using System.Data;
using System.Web.UI;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Payments;

namespace Torvalio.Data
{
    public class PayPalIpnRepository : IPayPalIpnRepository
    {
        #region Private

        private const string RepositoryName = "PayPalIpnRepository";
        private const string GetOneSignature = "GetOne";

        private const string GetIpnIDByReferenceIDSignature = "GetIpnIDByReferenceID";
        private const string TableName = "PayPalIPN";

        /// <summary>
        /// Does the database work; this class only adds caching around it.
        /// </summary>
        private PayPalIpnRepositoryNoCache _repository = new PayPalIpnRepositoryNoCache();

        #endregion

        public PayPalIpnRepository()
        {
        
        }

        /// <summary>
        /// Field initializers run before this body, so the passed utility replaces the default one
        /// built for the "PayPalIPN" table.
        /// </summary>
        public PayPalIpnRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        private DataCache _dataCache = new DataCache( "PayPalIpnRepository" );
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( "PayPalIPN" );

        public PayPalIpn Save( PayPalIpn payPalIpn )
        {
            PayPalIpn payPalIpn2 = _repository.Save( payPalIpn );
            // The whole cache is cleared rather than one key, so no stale GetOne entry for the
            // saved ID can survive.
            _dataCache.ClearRepositoryCache();

            return payPalIpn2;
        }

        public PayPalIpn GetOne( string ipnID )
        {
            PayPalIpn payPalIpn = (PayPalIpn)_dataCache.GetValue( GetOneSignature, _cacheDependency, ipnID );
            // A null from the cache means a miss; the uncached result is then stored under the
            // same ipnID key.
            if (payPalIpn == null)
            {
                payPalIpn = _repository.GetOne( ipnID );
                _dataCache.SetValue( GetOneSignature, payPalIpn, ipnID );
            }

            return payPalIpn;
        }

        public string GetIpnIDByReferenceID( string referenceID )
        {
            object obj = _dataCache.GetValue( GetIpnIDByReferenceIDSignature, _cacheDependency, referenceID );

            if (obj == null)
            {
                obj = _repository.GetIpnIDByReferenceID( referenceID );
            }

            // No row for referenceID (no IPN yet) gives an empty ID.
            return System.Convert.ToString( obj );
        }

        public void Delete( string ipnID )
        {
            _repository.Delete( ipnID );
            _dataCache.ClearRepositoryCache();
        }
    }
}
