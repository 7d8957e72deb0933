/*
 * Puts a read-through cache in front of DiscountGroupRepositoryNoCache, which does the database
 * work. Each read asks a DataCache named for this repository for an entry keyed by a method
 * signature plus the call's arguments. A null answer counts as a miss: the uncached repository is
 * queried and its result is stored under the same key. Save and Delete pass straight through and
 * then empty the whole repository cache, so every cached group, list, schema and search page is
 * reloaded on its next request.
 */
using System.Collections.Generic;
using System.Web.UI;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Discounts;

namespace Torvalio.Data
{
    public class DiscountGroupRepository : IDiscountGroupRepository
    {
        private const string RepositoryName = "DiscountGroupRepository";
        /// <summary>
        /// Each signature constant is the first part of a cache key. It keeps entries of different
        /// methods apart even when their arguments match, such as GetOne and
        /// GetDiscountRulesByDiscountGroupID called with the same ID.
        /// </summary>
        private const string GetOneSignature = "GetOne";
        private const string GetDiscountRulesByDiscountGroupIDSignature =
            "GetDiscountRulesByDiscountGroupID";
        private const string GetAllSignature = "GetAll";
        private const string GetTableSchemaSignature = "GetTableSchema";        
        private const string SearchDiscountGroupSignature = "SearchDiscountGroup";

        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency =
            new CacheDependencyUtility( "DiscountGroup", "DiscountRule" );

        private DiscountGroupRepositoryNoCache _repository =
            new DiscountGroupRepositoryNoCache();

        // Constructors ----------------------------------

        public DiscountGroupRepository()
        {
        }

        public DiscountGroupRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        // Public methods -----------------------------------

        public IList<DiscountRule> GetDiscountRulesByDiscountGroupID( string discountGroupID )
        {
            IList<DiscountRule> discountRules = (IList<DiscountRule>)_dataCache.GetValue(
                GetDiscountRulesByDiscountGroupIDSignature,
                _cacheDependency,
                discountGroupID );

            // Null means there is no cached entry for this group ID. The rules are then loaded
            // from the database and cached under the same signature and ID.
            if ( discountRules == null )
            {
                discountRules = _repository.GetDiscountRulesByDiscountGroupID( discountGroupID );
                _dataCache.SetValue(
                    GetDiscountRulesByDiscountGroupIDSignature,
                    discountRules,
                    discountGroupID );
            }

            return discountRules;
        }

        public DiscountGroup Save( DiscountGroup discountGroup )
        {
            DiscountGroup returnObject = _repository.Save( discountGroup );            
            // The cache is cleared only after the write returns, so if the uncached Save throws,
            // existing entries stay as they were.
            _dataCache.ClearRepositoryCache();

            return returnObject;
        }

        public DiscountGroup GetOne( string discountGroupID )
        {
            DiscountGroup discountGroup =
                (DiscountGroup)_dataCache.GetValue( GetOneSignature, _cacheDependency, discountGroupID );

            // The uncached GetOne returns DiscountGroup.Null rather than null for an unknown ID,
            // so that result is stored like any other.
            if ( discountGroup == null )
            {
                discountGroup = _repository.GetOne( discountGroupID );
                _dataCache.SetValue( GetOneSignature, discountGroup, discountGroupID );
            }
            return discountGroup;
        }

        public void Delete( string discountGroupID )
        {
            _repository.Delete( discountGroupID );  
            _dataCache.ClearRepositoryCache();            
        }

        public IList<DiscountGroup> GetAll()
        {

            IList<DiscountGroup> discountGroups =
               (IList<DiscountGroup>)_dataCache.GetValue( GetAllSignature,
               _cacheDependency );

            if ( discountGroups == null )
            {
                discountGroups = _repository.GetAll();
                _dataCache.SetValue( GetAllSignature, discountGroups );
            }

            return discountGroups;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            IList<TableSchemaItem> schema =
                (IList<TableSchemaItem>)_dataCache.GetValue(
                GetTableSchemaSignature,
                _cacheDependency );

            if ( schema == null )
            {
                schema = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, schema );
            }

            return schema;
        }

        public IList<DiscountGroup> SearchDiscountGroup(
            string sortBy,
            SearchFilter searchFilter,
            int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;

            // The key holds the sort text, the filter's string form and both page bounds, so each
            // page of each sort and filter is cached separately. Filters whose ToString output
            // matches share an entry.
            Pair discountGroup =
                (Pair)_dataCache.GetValue( SearchDiscountGroupSignature, _cacheDependency, sortBy, searchFilter.ToString(), startIndex, endIndex );

            if ( discountGroup == null )
            {
                // The page and the total match count are cached together in one Pair, so a cache
                // hit can still report the total.
                discountGroup = new Pair();
                discountGroup.First = _repository.SearchDiscountGroup( sortBy, searchFilter, startIndex,
                    endIndex, out howManyItems );
                discountGroup.Second = howManyItems;
                
                _dataCache.SetValue( SearchDiscountGroupSignature, discountGroup, sortBy, searchFilter.ToString(),
                    startIndex, endIndex );
            }

            // On both paths the count comes from the Pair, so a hit returns the same total the
            // original query found.
            howManyItems = Shared.Utilities.ConvertUtilities.ToInt32( discountGroup.Second );
            return (IList<DiscountGroup>)discountGroup.First;
        }

    }
}
