/*
 * Wraps TaxClassRepositoryNoCache with a read-through cache. Each read first asks the DataCache
 * under a method signature plus the call's arguments; on a miss, shown by a null result, it calls
 * the uncached repository and stores what that returns. Save and Delete go straight to the
 * uncached repository and then clear this repository's cache, so later reads go back to the
 * database. Search results and the all-rules list are cached inside a Pair, which lets a search
 * hit also restore the total row count.
 */
#region

using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Web.UI;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Data.Implementation;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Tax;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.DataAccess.Implementation.DbImplementation;
using Torvalio.Shared.Utilities;

#endregion

namespace Torvalio.Data
{
    public class TaxClassRepository : ITaxClassRepository
    {
        #region Private

        private const string RepositoryName = "TaxClassGroupRepository";

        /// <summary>
        /// Each signature is passed with the call's arguments to GetValue and SetValue, so every
        /// cached method has its own name for its entries.
        /// </summary>
        private const string GetOneSignature = "GetOne";
        private const string GetTaxClassRuleByTaxClassIDSignature = "GetTaxClassRuleByTaxClassID";
        private const string GetOneTaxClassRuleSignature = "GetOneTaxClassRule";
        private const string GetAllTaxClassRuleSignature = "GetAllTaxClassRule";
        private const string SearchTaxClassRuleSignature = "SearchTaxClassRule";
        private const string GetTaxClassRuleTableSchemaSignature = "GetTaxClassRuleTableSchema";

        private const string GetAllSignature = "GetAll";
        private const string SearchTaxClassSignature = "SearchTaxClass";
        private const string GetTableSchemaSignature = "GetTableSchema";
        #endregion

        DataCache _dataCache = new DataCache( RepositoryName );
        /// <summary>
        /// This dependency object is passed to every GetValue call. The second constructor lets a
        /// caller supply a different one.
        /// </summary>
        ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( "TaxClass", "TaxClassRule" );

        /// <summary>
        /// Every cache miss and every write is sent to this uncached instance.
        /// </summary>
        TaxClassRepositoryNoCache _repository = new TaxClassRepositoryNoCache();
        //--------
        #region Constructor

        public TaxClassRepository()
        {
        }

        public TaxClassRepository(
            ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        #endregion

        /// <summary>
        /// A null from the cache counts as a miss. The fetched list is stored under the class ID
        /// even when it is empty.
        /// </summary>
        public IList<TaxClassRule> GetTaxClassRulesByTaxClassID( string taxClassID )
        {
            IList<TaxClassRule> listTaxClassRule = (IList<TaxClassRule>)_dataCache.GetValue(
                GetTaxClassRuleByTaxClassIDSignature, _cacheDependency, taxClassID );

            if ( listTaxClassRule == null )
            {
                listTaxClassRule = _repository.GetTaxClassRulesByTaxClassID( taxClassID );
                _dataCache.SetValue(
                    GetTaxClassRuleByTaxClassIDSignature, listTaxClassRule, taxClassID );
            }
            return listTaxClassRule;
        }

        public TaxClassRule GetOneTaxClassRule( string taxClassRuleID )
        {
            TaxClassRule taxClassRule = (TaxClassRule)_dataCache.GetValue(
                GetOneTaxClassRuleSignature, _cacheDependency, taxClassRuleID );

            if ( taxClassRule == null )
            {
                taxClassRule = _repository.GetOneTaxClassRule( taxClassRuleID );
                _dataCache.SetValue(
                    GetOneTaxClassRuleSignature, taxClassRule, taxClassRuleID );
            }
            return taxClassRule;
        }

        /// <summary>
        /// Unlike the other list reads, the list is stored in the First slot of a Pair, and only
        /// First is read back.
        /// </summary>
        public IList<TaxClassRule> GetAllTaxClassRules( string sortBy )
        {
            Pair pairResult = (Pair)_dataCache.GetValue( GetAllTaxClassRuleSignature, _cacheDependency, sortBy );

            if ( pairResult == null )
            {
                pairResult = new Pair();

                pairResult.First = _repository.GetAllTaxClassRules( sortBy );

                _dataCache.SetValue( GetAllTaxClassRuleSignature, pairResult, sortBy );
            }

            return (IList<TaxClassRule>)pairResult.First;
        }

        /// <summary>
        /// Each combination of class ID, sort, filter text and page bounds is cached separately, so
        /// moving to another page range is a new miss. searchFilter.ToString() forms part of the
        /// key, so a null searchFilter throws NullReferenceException here.
        /// </summary>
        public IList<TaxClassRule> SearchTaxClassRules( string taxClassID, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;
            Pair pairResult = (Pair)_dataCache.GetValue( SearchTaxClassRuleSignature, _cacheDependency, taxClassID,
                sortBy, searchFilter.ToString(), startIndex, endIndex );

            if ( pairResult == null )
            {
                pairResult = new Pair();
                pairResult.First = _repository.SearchTaxClassRules( taxClassID, sortBy, searchFilter, startIndex, endIndex, out howManyItems );
                pairResult.Second = howManyItems;
                _dataCache.SetValue( SearchTaxClassRuleSignature, pairResult, taxClassID, sortBy, searchFilter.ToString(), startIndex, endIndex );
            }

            // On a hit, howManyItems still holds 0 until this line copies the count saved in
            // Second, so the count is restored on hit and miss alike.
            howManyItems = ConvertUtilities.ToInt32( pairResult.Second );
            return (IList<TaxClassRule>)pairResult.First;
        }

        /// <summary>
        /// Cached without arguments, so one entry serves every call.
        /// </summary>
        public IList<TableSchemaItem> GetTaxClassRuleTableSchemas()
        {
            IList<TableSchemaItem> schema = (IList<TableSchemaItem>)_dataCache.GetValue( GetTaxClassRuleTableSchemaSignature,
                _cacheDependency );

            if ( schema == null )
            {
                schema = _repository.GetTaxClassRuleTableSchemas();
                _dataCache.SetValue( GetTaxClassRuleTableSchemaSignature, schema );
            }

            return schema;
        }

        /// <summary>
        /// The cache is cleared only after the save returns, so a save that throws leaves the cache
        /// as it was.
        /// </summary>
        public TaxClass Save( TaxClass taxClass )
        {
            TaxClass result = _repository.Save( taxClass );
            _dataCache.ClearRepositoryCache();
            return result;
        }

        public TaxClass GetOne( string taxClassID )
        {
            TaxClass taxClassGroup = (TaxClass)_dataCache.GetValue( GetOneSignature, _cacheDependency, taxClassID );

            if ( taxClassGroup == null )
            {
                taxClassGroup = _repository.GetOne( taxClassID );
                _dataCache.SetValue( GetOneSignature, taxClassGroup, taxClassID );
            }

            return taxClassGroup;
        }

        public void Delete( string taxClassID )
        {
            _repository.Delete( taxClassID );
            _dataCache.ClearRepositoryCache();
        }

        public IList<TaxClass> GetAll( string sortBy )
        {
            IList<TaxClass> taxClassGroups;

            taxClassGroups = (IList<TaxClass>)_dataCache.GetValue( GetAllSignature, _cacheDependency, sortBy );

            if ( taxClassGroups == null )
            {
                taxClassGroups = _repository.GetAll( sortBy );
                _dataCache.SetValue( GetAllSignature, taxClassGroups, sortBy );
            }

            return taxClassGroups;
        }

        /// <summary>
        /// Uses the same Pair pattern as SearchTaxClassRules, keyed without a class ID.
        /// </summary>
        public IList<TaxClass> SearchTaxClasses( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;
            Pair pairResult = (Pair)_dataCache.GetValue( SearchTaxClassSignature, _cacheDependency,
                sortBy, searchFilter.ToString(), startIndex, endIndex );

            if ( pairResult == null )
            {
                pairResult = new Pair();
                pairResult.First = _repository.SearchTaxClasses( sortBy, searchFilter, startIndex, endIndex, out howManyItems );
                pairResult.Second = howManyItems;
                _dataCache.SetValue( SearchTaxClassSignature, pairResult, sortBy, searchFilter.ToString(), startIndex, endIndex );
            }

            howManyItems = ConvertUtilities.ToInt32( pairResult.Second );
            return (IList<TaxClass>)pairResult.First;
        }

        public IList<TableSchemaItem> GetTableSchemas()
        {
            IList<TableSchemaItem> schema = (IList<TableSchemaItem>)_dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );

            if ( schema == null )
            {
                schema = _repository.GetTableSchemas();
                _dataCache.SetValue( GetTableSchemaSignature, schema );
            }

            return schema;
        }
    }
}
