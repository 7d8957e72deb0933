/*
 * Wraps SpecificationGroupRepositoryNoCache with a read-through cache held in a DataCache. Each
 * read first asks the cache under a signature constant plus its arguments. A null result counts as
 * a miss, so the method calls the uncached repository and stores what it returns under the same
 * key. Every write goes straight to the uncached repository and then calls ClearRepositoryCache.
 */
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Web.UI;
using Torvalio.Base.Domain;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Data;
using Torvalio.Shared.DataAccess;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Contents;
using Torvalio.Domain.Products;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class SpecificationGroupRepository : ISpecificationGroupRepository
    {
        private const string RepositoryName = "SpecificationGroupRepository";

        /// <summary>
        /// Names the three tables whose changes the cache lookups are tied to; it is passed to
        /// every GetValue call, while the SetValue calls do not receive it.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency =
            new CacheDependencyUtility( "SpecificationGroup", "SpecificationGroupLocale", "ProductSpecification" );

        private DataCache _dataCache = new DataCache( "SpecificationGroupRepository" );
        private SpecificationGroupRepositoryNoCache _repository = new SpecificationGroupRepositoryNoCache();

        /// <summary>
        /// These strings form the first part of each cache key and the method's arguments form the
        /// rest, so each signature must differ from the others to keep their entries apart.
        /// </summary>
        private const string GetOneSignature = "GetOne";
        private const string GetLocalesSignature = "GetLocales";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string SearchSpecificationGroupSignature = "SearchSpecificationGroup";
        private const string GetAllSignature = "GetAll";

        public SpecificationGroupRepository() { }

        /// <summary>
        /// Lets the caller supply the dependency utility in place of the default one built on the
        /// three table names.
        /// </summary>
        public SpecificationGroupRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public IList<ILocale> GetLocales( string specificationGroupID )
        {
            // A null from the cache is treated as a miss. The loaded list is stored under the
            // group ID alone, because it holds the group's locales for every culture.
            IList<ILocale> result = (IList<ILocale>) _dataCache.GetValue( GetLocalesSignature, _cacheDependency, specificationGroupID );

            if ( result == null )
            {
                result = _repository.GetLocales( specificationGroupID );
                _dataCache.SetValue( GetLocalesSignature, result, specificationGroupID );
            }
            return result;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            IList<TableSchemaItem> result = (IList<TableSchemaItem>) _dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );

            if ( result == null )
            {
                result = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, result );
            }
            return result;
        }

        public SpecificationGroup Save( SpecificationGroup specificationGroup )
        {
            SpecificationGroup result = _repository.Save( specificationGroup );
            // The cache is cleared only after the save returns; if the save throws, the cache is
            // left as it was.
            _dataCache.ClearRepositoryCache();

            return result;
        }

        public void Delete( string specificationGroupID )
        {
            _repository.Delete( specificationGroupID );
            _dataCache.ClearRepositoryCache();
        }

        public void DeleteLocalesByCultureID( string cultureID )
        {
            _repository.DeleteLocalesByCultureID( cultureID );
            _dataCache.ClearRepositoryCache();
        }

        public SpecificationGroup GetOne( Culture culture, string specificationGroupID )
        {
            // Keyed by culture ID and group ID, so the same group is cached separately for each
            // culture; culture must not be null, since its CultureID is read.
            SpecificationGroup result = (SpecificationGroup)_dataCache.GetValue(
                GetOneSignature, _cacheDependency, culture.CultureID, specificationGroupID );

            if ( result == null )
            {
                result = _repository.GetOne( culture, specificationGroupID );
                _dataCache.SetValue( GetOneSignature, result, culture.CultureID, specificationGroupID );
            }
            return result;
        }

        public IList<SpecificationGroup> GetAll( Culture culture )
        {
            IList<SpecificationGroup> result = (IList<SpecificationGroup>) _dataCache.GetValue(
                GetAllSignature, _cacheDependency, culture.CultureID );

            if ( result == null )
            {
                result = new List<SpecificationGroup>();
                result = _repository.GetAll( culture );

                _dataCache.SetValue( GetAllSignature, result, culture.CultureID );
            }
            return result;
        }

        public IList<SpecificationGroup> SearchSpecificationGroup( Culture culture, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;
            // Search results are cached as a Pair, with First holding the page of groups and
            // Second the total match count, so a cache hit can still report howManyItems. The key
            // combines culture, sort text, the filter's ToString output and both indexes.
            Pair result = (Pair)_dataCache.GetValue(
                SearchSpecificationGroupSignature, _cacheDependency,
                culture.CultureID, sortBy, searchFilter.ToString(), startIndex, endIndex );

            if ( result == null )
            {
                result = new Pair();
                result.First = _repository.SearchSpecificationGroup( culture, sortBy, searchFilter, startIndex, endIndex, out howManyItems );
                result.Second = howManyItems;

                _dataCache.SetValue( SearchSpecificationGroupSignature, result,
                    culture.CultureID, sortBy, searchFilter.ToString(), startIndex, endIndex );
            }

            // Read from the Pair on both the hit and the miss path, so both return the count the
            // same way.
            howManyItems = ConvertUtilities.ToInt32( result.Second );

            return (IList<SpecificationGroup>)result.First;
        }
    }
}
