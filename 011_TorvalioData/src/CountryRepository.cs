/*
 * Wraps CountryRepositoryNoCache with a DataCache scoped to this repository. Reads look up an
 * entry keyed by a method signature plus the call's arguments; on a miss they query the database
 * and store the result. Each write delegates to the database and then clears the whole repository
 * cache, so later reads load fresh data. The cache dependency tied to the Country table is passed
 * to every lookup and can be replaced through the second constructor.
 */
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Users;

namespace Torvalio.Data
{
    public class CountryRepository : ICountryRepository
    {
        private const string RepositoryName = "CountryRepository";
        private const string GetOneSignature = "GetOne";
        private const string GetOneByNameSignature = "GetOneByName";
        private const string GetAllSignature = "GetAll";
        private const string TableName = "Country";

        /// <summary>
        /// ClearRepositoryCache empties every entry of this cache after each write.
        /// </summary>
        private DataCache _dataCache = new DataCache( RepositoryName );

        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );

        private CountryRepositoryNoCache _repository = new CountryRepositoryNoCache();

        public CountryRepository()
        { }

        /// <summary>
        /// Lets a caller replace the default dependency, bound to the Country table, that every
        /// cached read passes to GetValue.
        /// </summary>
        public CountryRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public Country Create( Country country )
        {
            Country result = _repository.Create( country );

            _dataCache.ClearRepositoryCache();

            return result;
        }

        public Country Update( Country country )
        {
            Country result = _repository.Update( country );

            _dataCache.ClearRepositoryCache();

            return result;
        }

        public Country Update( Country country, string newCountryCode )
        {
            Country result = _repository.Update( country, newCountryCode );

            _dataCache.ClearRepositoryCache();

            return result;
        }

        public Country GetOne( string countryCode )
        {
            Country result = ( Country ) _dataCache.GetValue( GetOneSignature, _cacheDependency, countryCode );

            // A null from the cache counts as a miss: the database is queried and the result is
            // stored under the same signature and argument.
            if (result == null)
            {
                result = _repository.GetOne( countryCode );
                _dataCache.SetValue( GetOneSignature, result, countryCode );
            }

            return result;
        }

        public Country GetOneByName( string countryName )
        {
            Country result = ( Country ) _dataCache.GetValue( GetOneByNameSignature, _cacheDependency, countryName );

            if (result == null)
            {
                result = _repository.GetOneByName( countryName );
                _dataCache.SetValue( GetOneByNameSignature, result, countryName );
            }

            return result;
        }

        public void Delete( string countryCode )
        {
            _repository.Delete( countryCode );

            _dataCache.ClearRepositoryCache();
        }

        public System.Collections.Generic.IList<Country> GetAll( BoolFilter enabled, string sortBy )
        {
            // The key includes both the filter's ToString value and sortBy, so each combination of
            // filter and sort is cached separately.
            System.Collections.Generic.IList<Country> result = 
                ( System.Collections.Generic.IList<Country> ) 
                _dataCache.GetValue( GetAllSignature, _cacheDependency, enabled.ToString(), sortBy );

            if (result == null)
            {
                result = _repository.GetAll( enabled, sortBy );
                _dataCache.SetValue( GetAllSignature, result, enabled.ToString(), sortBy );
            }

            return result;
        }

        public void DeleteAll()
        {
            _repository.DeleteAll();

            _dataCache.ClearRepositoryCache();
        }
    }
}
