/*
 * Puts a read cache in front of RmaRepositoryNoCache. Each read first asks DataCache for a value
 * stored under a signature constant plus the call's arguments. Only on a miss does it call the
 * uncached repository and store what came back. Save and Delete pass straight through and then
 * clear the repository cache, so later reads reload from the database. Search results are cached
 * as a Pair holding the list and its total count, so a cache hit can still fill the out count.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Returns;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class RmaRepository : IRmaRepository
    {
        private const string RepositoryName = "RmaRepository";
        /// <summary>
        /// Each signature string is the first part of a cache lookup. All four SearchRma overloads
        /// share SearchRmaSignature and are told apart only by the arguments that follow it.
        /// </summary>
        private const string GetOneSignature = "GetOne";
        private const string SearchRmaSignature = "SearchRma";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string GetRmaHistoryTableSchemaSignature = "RmaHistoryTableSchema";
        private DataCache _dataCache = new DataCache( RepositoryName );
        /// <summary>
        /// This default dependency is handed to every GetValue call; the second constructor
        /// replaces it with the caller's own.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency =
            new CacheDependencyUtility( "Rma" );
        private RmaRepositoryNoCache _repository = new RmaRepositoryNoCache();

        public RmaRepository()
        { }
        public RmaRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        // Public Methods ////////////////////////////////////

        public Rma Save( Rma rma )
        {
            // The write runs first and the cache is cleared only after it returns, so if Save
            // throws, the cached reads stay as they were.
            Rma retVal = _repository.Save( rma );
            _dataCache.ClearRepositoryCache();
            return retVal;
        }

        public Rma GetOne( string rmaID )
        {
            // A null result counts as a miss; the lookup key is GetOneSignature plus rmaID.
            Rma retVal = (Rma) _dataCache.GetValue( GetOneSignature, _cacheDependency, rmaID );
            if (retVal == null)
            {
                retVal = _repository.GetOne( rmaID );
                // Whatever the uncached GetOne returned is stored under the same signature and
                // rmaID used for the lookup.
                _dataCache.SetValue( GetOneSignature, retVal, rmaID );
            }
            return retVal;
        }

        public void Delete( string rmaID )
        {
            _repository.Delete( rmaID );
            // Same order as Save: the cache is cleared only once the delete has returned.
            _dataCache.ClearRepositoryCache();
        }

        public IList<Rma> SearchRma( string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;

            // The filter enters the key only as its ToString() text. startIndex and endIndex are
            // part of the key too, so each page is cached as a separate entry.
            Pair retPair = (Pair)_dataCache.GetValue( SearchRmaSignature,
                _cacheDependency, sortBy, searchFilter.ToString(), startIndex, endIndex );

            if (retPair == null)
            {
                retPair = new Pair();
                retPair.First = _repository.SearchRma( sortBy, searchFilter, startIndex,
                    endIndex, out howManyItems );

                // The count is stored beside the list because a later hit returns only the Pair,
                // and howManyItems must then be read from it.
                retPair.Second = howManyItems;

                _dataCache.SetValue( SearchRmaSignature, retPair,
                    sortBy, searchFilter.ToString(),startIndex, endIndex );
            }

            // Runs on both hit and miss. Second holds a boxed int, so it is converted back; on a
            // miss this repeats the value the out argument already set.
            howManyItems = ConvertUtilities.ToInt32( retPair.Second );

            return (IList<Rma>) retPair.First;
        }

        public IList<Rma> SearchRma( string sortBy, SearchFilter searchFilter,
            string storeID, string customerID, out int howManyItems )
        {
            howManyItems = 0;

            // Same pattern as the paged overload, but keyed by storeID and customerID instead of a
            // row range, so the whole matching list is cached as one entry.
            Pair retPair = (Pair)_dataCache.GetValue( SearchRmaSignature ,
                _cacheDependency, sortBy, searchFilter.ToString(), storeID, customerID );

            if (retPair == null)
            {
                retPair = new Pair();
                retPair.First = _repository.SearchRma( sortBy, searchFilter,
                    storeID, customerID, out howManyItems );

                retPair.Second = howManyItems;

                _dataCache.SetValue( SearchRmaSignature, retPair,
                    sortBy, searchFilter.ToString(), storeID, customerID );
            }

            howManyItems = ConvertUtilities.ToInt32( retPair.Second );

            return (IList<Rma>) retPair.First;
        }

        public IList<Rma> SearchRma( string sortBy, SearchFilter searchFilter, int startIndex,
            int endIndex, string storeID, Rma.RmaStatus status, out int howManyItems )
        {
            howManyItems = 0;

            // The status enum is part of the key as well, so each status, including All, gets its
            // own entry.
            Pair retPair = (Pair)_dataCache.GetValue( SearchRmaSignature ,
                _cacheDependency, sortBy, searchFilter.ToString(), startIndex, endIndex, storeID, status );

            if (retPair == null)
            {
                retPair = new Pair();
                retPair.First = _repository.SearchRma( sortBy, searchFilter,
                    startIndex, endIndex, storeID, status, out howManyItems );

                retPair.Second = howManyItems;

                _dataCache.SetValue( SearchRmaSignature, retPair,
                    sortBy, searchFilter.ToString(), startIndex, endIndex, storeID, status );
            }

            howManyItems = ConvertUtilities.ToInt32( retPair.Second );

            return (IList<Rma>) retPair.First;
        }

        public IList<Rma> SearchRma( string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, string storeID, string customerID, out int howManyItems )
        {
            howManyItems = 0;

            // The key arguments here and in SetValue below must list the same values in the same
            // order, or the stored entry is never found on lookup.
            Pair retPair = (Pair) _dataCache.GetValue(
                SearchRmaSignature, _cacheDependency, sortBy, searchFilter.ToString(),
                startIndex, endIndex, storeID, customerID );

            if (retPair == null)
            {
                retPair = new Pair();
                retPair.First = _repository.SearchRma( sortBy, searchFilter, startIndex,
                    endIndex, storeID, customerID, out howManyItems );

                retPair.Second = howManyItems;

                _dataCache.SetValue( SearchRmaSignature, retPair,
                    sortBy, searchFilter.ToString(), startIndex, endIndex, storeID, customerID );
            }

            howManyItems = ConvertUtilities.ToInt32( retPair.Second );

            return (IList<Rma>) retPair.First;
        }        

        public IList<TableSchemaItem> GetTableSchema()
        {
            // Schema lookups carry no arguments, so a single entry per signature serves every
            // caller.
            IList<TableSchemaItem> retList = (IList<TableSchemaItem>) _dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );

            if (retList == null)
            {
                retList = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, retList );
            }
            return retList;
        }

        public IList<TableSchemaItem> GetRmaHistoryTableSchema()
        {
            // Same as GetTableSchema, but for the narrower history column list.
            IList<TableSchemaItem> retList = (IList<TableSchemaItem>) _dataCache.GetValue( GetRmaHistoryTableSchemaSignature, _cacheDependency );

            if (retList == null)
            {
                retList = _repository.GetRmaHistoryTableSchema();
                _dataCache.SetValue( GetRmaHistoryTableSchemaSignature, retList );
            }
            return retList;
        }
    }
}
