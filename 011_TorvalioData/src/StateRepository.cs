/*
 * Wraps StateRepositoryNoCache with a DataCache named for this repository. Reads look up a key
 * built from a method signature plus its arguments. On a miss they query the database and store
 * the result under the same key. Every write or delete goes to the database first and then clears
 * this repository's whole cache, so later reads rebuild entries from fresh data. The lookup is
 * passed the table's cache dependency utility, which a caller can replace through the second
 * constructor.
 */
using System.Collections.Generic;
using System.Web;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Users;

namespace Torvalio.Data
{
    public class StateRepository : IStateRepository
    {
        private const string RepositoryName = "StateRepository";
        private const string GetOneSignature = "GetOne";
        private const string GetAllByCountryCodeSignature = "GetAllByCountryCode";
        private const string TableName = "State";
        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );
        private StateRepositoryNoCache _repository = new StateRepositoryNoCache();

        public StateRepository()
        {
        }

        /// <summary>
        /// Field initializers run before this body, so the default dependency utility is built
        /// first and then replaced by the one given.
        /// </summary>
        public StateRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public State Create( State state )
        {
            State returnState = _repository.Create( state );
            _dataCache.ClearRepositoryCache();

            return returnState;
        }

        public State Update( State state )
        {
            State returnState = _repository.Update( state );
            _dataCache.ClearRepositoryCache();

            return returnState;
        }

        public State Update( State state, string newStateCode )
        {
            State returnState = _repository.Update( state, newStateCode );
            _dataCache.ClearRepositoryCache();

            return returnState;
        }

        public State GetOne( string countryCode, string stateCode )
        {
            // A null from the cache counts as a miss. The key is the signature plus both codes, so
            // each country and state pair has its own entry.
            State returnState = (State)_dataCache.GetValue( GetOneSignature, _cacheDependency, countryCode, stateCode );
            if (returnState == null)
            {
                returnState = _repository.GetOne( countryCode, stateCode );
                _dataCache.SetValue( GetOneSignature, returnState, countryCode, stateCode );
            }

            return returnState;
        }

        public void Delete( string countryCode, string stateCode )
        {
            _repository.Delete( countryCode, stateCode );
            _dataCache.ClearRepositoryCache();
        }

        public void DeleteByCountry( string countryCode )
        {
            _repository.DeleteByCountry( countryCode );
            _dataCache.ClearRepositoryCache();
        }

        public void DeleteAll()
        {
            _repository.DeleteAll();
            _dataCache.ClearRepositoryCache();
        }

        public IList<State> GetAllByCountryCode( string countryCode, string sortBy, BoolFilter enabled )
        {
            // The filter is turned into text with ToString so it can form part of the key
            // alongside country code and sort text. A different sort string gives a separate
            // entry.
            IList<State> returnList = (IList<State>)_dataCache.GetValue( GetAllByCountryCodeSignature, _cacheDependency, countryCode, sortBy, enabled.ToString() );
            if (returnList == null)
            {
                returnList = _repository.GetAllByCountryCode( countryCode, sortBy, enabled );
                _dataCache.SetValue( GetAllByCountryCodeSignature, returnList, countryCode, sortBy, enabled.ToString() );
            }

            return returnList;
        }
    }
}
