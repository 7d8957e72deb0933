/*
 * Wraps PaymentOptionRepositoryNoCache with a cache keyed by a method signature plus the call's
 * arguments, with dependencies on the PaymentOption and PaymentOptionLocale tables. Every read
 * follows the same steps: try the cache, treat null as a miss, call the uncached method, and store
 * its result under the identical key. Every write (Update and the PaymentOptionStore create and
 * delete calls) goes to the uncached repository first and then clears this repository's cache. The
 * three option lists share one signature and are told apart only by their filter arguments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Data.Implementation;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Payments;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Data
{
    public class PaymentOptionRepository : IPaymentOptionRepository
    {
        /// <summary>
        /// This is passed to DataCache as the repository name. Every read and clear in this class
        /// goes through that one instance.
        /// </summary>
        private const string RepositoryName = "PatymentMethodRepository";
        private const string GetOneSignature = "GetOne";
        private const string GetLocalesSignature = "GetLocales";
        private const string GetPaymentOptionListSignature = "GetPaymentOptionList";
        private const string GetAllPaymentOptionStoreSignature = "GetAllPaymentOptionStore";
        private const string GetAllPaymentOptionStoreByNameSignature = "GetAllPaymentOptionStoreByName";

        private DataCache _dataCache = new DataCache( RepositoryName );
        /// <summary>
        /// Lists both tables that the uncached reads query, because GetOne and the option lists
        /// join PaymentOption with PaymentOptionLocale.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency =
            new CacheDependencyUtility( new String[] { "PaymentOptionLocale", "PaymentOption" } );
        private PaymentOptionRepositoryNoCache _repository = new PaymentOptionRepositoryNoCache();

        public PaymentOptionRepository()
        { }
        /// <summary>
        /// Lets a caller replace the default table dependency. The DataCache and the uncached
        /// repository keep their defaults.
        /// </summary>
        public PaymentOptionRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        #region IPaymentOptionRepository Members

        public PaymentOption Update( PaymentOption paymentOption )
        {
            PaymentOption returnPaymentOption = _repository.Update( paymentOption );
            // Runs only when Update returns without throwing. ClearRepositoryCache takes no key,
            // so the clear is not limited to this option's entries.
            _dataCache.ClearRepositoryCache();
            return returnPaymentOption;
        }

        public PaymentOption GetOne( Culture culture, string name )
        {
            PaymentOption returnPaymentOption;

            // The key is the culture ID plus the name, so each culture caches its own copy.
            // Culture must not be null, because its CultureID is read before any lookup.
            returnPaymentOption = (PaymentOption) _dataCache.GetValue( GetOneSignature,
                _cacheDependency, culture.CultureID, name );

            if (returnPaymentOption == null)
            {
                returnPaymentOption = _repository.GetOne( culture, name );

                _dataCache.SetValue( GetOneSignature, returnPaymentOption, culture.CultureID, name );
            }

            return returnPaymentOption;
        }

        public IList<ILocale> GetLocales( string name )
        {
            IList<ILocale> returnLocaleList;

            // Keyed by name alone, because the uncached GetLocales returns the locales of every
            // culture.
            returnLocaleList = (IList<ILocale>) _dataCache.GetValue( GetLocalesSignature,
                _cacheDependency, name );

            if (returnLocaleList == null)
            {
                // The list is empty when the name has no locale rows, and it is cached the same
                // way.
                returnLocaleList = _repository.GetLocales( name );

                _dataCache.SetValue( GetLocalesSignature, returnLocaleList, name );
            }

            return returnLocaleList;
        }

        /// <summary>
        /// The ToString text of isEnabled is part of the key, so ShowTrue and ShowAll calls are
        /// cached separately.
        /// </summary>
        public IList<PaymentOption> GetAll( Culture culture, BoolFilter isEnabled )
        {
            IList<PaymentOption> returnPaymentOptionList;

            // GetAll, GetShownPaymentList and GetButtonList share one signature and are told apart
            // by the last two key parts: ShowAll/ShowAll, ShowTrue/ShowAll and ShowAll/ShowTrue. Those parts must match the
            // filters the NoCache method passes, or one list will be served for another.
            returnPaymentOptionList = (IList<PaymentOption>) _dataCache.GetValue( GetPaymentOptionListSignature,
                _cacheDependency, culture.CultureID, isEnabled.ToString(),
                BoolFilter.ShowAll.ToString(), BoolFilter.ShowAll.ToString() );

            if (returnPaymentOptionList == null)
            {
                returnPaymentOptionList = _repository.GetAll( culture, isEnabled );

                // The SetValue key must repeat the GetValue key exactly, part for part; otherwise
                // every call misses and reloads from the database.
                _dataCache.SetValue( GetPaymentOptionListSignature, returnPaymentOptionList,
                culture.CultureID, isEnabled.ToString(), BoolFilter.ShowAll.ToString(),
                        BoolFilter.ShowAll.ToString() );
            }

            return returnPaymentOptionList;
        }

        public IList<PaymentOption> GetShownPaymentList( Culture culture, BoolFilter isEnabled )
        {
            IList<PaymentOption> returnPaymentOptionList;

            returnPaymentOptionList = (IList<PaymentOption>) _dataCache.GetValue( GetPaymentOptionListSignature,
                _cacheDependency, culture.CultureID, isEnabled.ToString(),
                BoolFilter.ShowTrue.ToString(), BoolFilter.ShowAll.ToString() );

            if (returnPaymentOptionList == null)
            {
                returnPaymentOptionList = _repository.GetShownPaymentList( culture, isEnabled );

                _dataCache.SetValue( GetPaymentOptionListSignature, returnPaymentOptionList,
                culture.CultureID, isEnabled.ToString(), BoolFilter.ShowTrue.ToString(),
                        BoolFilter.ShowAll.ToString() );
            }

            return returnPaymentOptionList;
        }

        public IList<PaymentOption> GetButtonList( Culture culture, BoolFilter isEnabled )
        {
            IList<PaymentOption> returnPaymentOptionList;

            returnPaymentOptionList = (IList<PaymentOption>) _dataCache.GetValue( GetPaymentOptionListSignature,
                _cacheDependency, culture.CultureID, isEnabled.ToString(),
                BoolFilter.ShowAll.ToString(), BoolFilter.ShowTrue.ToString() );

            if (returnPaymentOptionList == null)
            {
                returnPaymentOptionList = _repository.GetButtonList( culture, isEnabled );

                _dataCache.SetValue( GetPaymentOptionListSignature, returnPaymentOptionList,
                culture.CultureID, isEnabled.ToString(), BoolFilter.ShowAll.ToString(),
                        BoolFilter.ShowTrue.ToString() );
            }

            return returnPaymentOptionList;
        }

        public PaymentOptionStore CreatePaymentOptionStore( PaymentOptionStore poStore )
        {
            // The returned store replaces the parameter, so the caller gets whatever the uncached
            // create returns.
            poStore = _repository.CreatePaymentOptionStore( poStore );
            _dataCache.ClearRepositoryCache();
            return poStore;
        }

        public void DeletePaymentOptionStore( string storeID )
        {
            // Both delete paths clear the cache only after the uncached call returns, because
            // deletes change the PaymentOptionStore lists.
            _repository.DeletePaymentOptionStore( storeID );
            _dataCache.ClearRepositoryCache();
        }

        public void DeletePaymentOptionStoreByName( string name )
        {
            _repository.DeletePaymentOptionStoreByName( name );
            _dataCache.ClearRepositoryCache();
        }
        public IList<PaymentOptionStore> GetAllPaymentOptionStore()
        {
            IList<PaymentOptionStore> returnStoreList;

            // No argument besides the signature is used, so there is a single cached entry for the
            // full store list.
            returnStoreList = (IList<PaymentOptionStore>) _dataCache.GetValue( GetAllPaymentOptionStoreSignature,
                _cacheDependency );

            if (returnStoreList == null)
            {
                returnStoreList = _repository.GetAllPaymentOptionStore();

                _dataCache.SetValue( GetAllPaymentOptionStoreSignature, returnStoreList );
            }

            return returnStoreList;
        }

        public IList<PaymentOptionStore> GetAllPaymentOptionStoreByName( string name )
        {
            IList<PaymentOptionStore> returnStoreList;

            // Each name gets its own entry, kept alongside the unfiltered list from
            // GetAllPaymentOptionStore.
            returnStoreList = (IList<PaymentOptionStore>) _dataCache.GetValue( GetAllPaymentOptionStoreByNameSignature,
                _cacheDependency, name );

            if (returnStoreList == null)
            {
                returnStoreList = _repository.GetAllPaymentOptionStoreByName( name );

                _dataCache.SetValue( GetAllPaymentOptionStoreByNameSignature, returnStoreList, name );
            }

            return returnStoreList;
        }
        #endregion
    }
}
