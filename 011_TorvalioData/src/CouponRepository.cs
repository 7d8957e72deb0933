/*
 * Puts a cache in front of CouponRepositoryNoCache, which does the actual database work. Each
 * write calls the inner repository first and then clears this repository's whole cache, so no read
 * can return an entry from before the change. Each read looks up an entry keyed by a method
 * signature plus its arguments and goes to the inner repository only on a miss. After a miss it
 * stores the result for later calls. A null from the cache is treated as a miss.
 */
using System.Data.Common;
using System.Data;
using System.Web.UI;
using System.Collections.Generic;
using Torvalio;
using Torvalio.DataAccessLib;
using Torvalio.Shared.DataAccess;
using Torvalio.Domain;
using Torvalio.Base.Domain;
using Torvalio.Domain.Discounts;



using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
	public class CouponRepository : Domain.DataInterfaces.ICouponRepository
	{
        #region Private

        /// <summary>
        /// RepositoryName names the DataCache partition that ClearRepositoryCache empties, and each
        /// Signature constant prefixes the cache key of one read method.
        /// </summary>
        private const string RepositoryName = "CouponRepository";
        private const string GetOneSignature = "GetOne";
        private const string SearchCouponSignature = "SearchCoupon";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string TableName = "Coupon";

        /// <summary>
        /// TableName ties the default cache dependency to the Coupon table; the second constructor
        /// replaces it.
        /// </summary>
        private Torvalio.Base.Data.Caching.DataCache _dataCache = new Torvalio.Base.Data.Caching.DataCache(RepositoryName);
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility(TableName);

        private CouponRepositoryNoCache _repository = new CouponRepositoryNoCache();

        #endregion

        #region Constructors

        public CouponRepository()
        {
        }

        /// <summary>
        /// Replaces only the dependency passed to cache lookups; the DataCache and inner repository
        /// are still created by the field initializers.
        /// </summary>
        public CouponRepository(ICacheDependencyUtility cacheDependency)
        {
            _cacheDependency = cacheDependency;
        }

        #endregion
        #region ICouponRepository Members

        public Coupon Create(Torvalio.Domain.Discounts.Coupon coupon)
        {
            Coupon result = _repository.Create(coupon);
            // The whole repository cache is cleared, not just this coupon's entry, because search
            // and schema results may also include the changed row.
            _dataCache.ClearRepositoryCache();
            return result;
        }

        public Coupon Update(Torvalio.Domain.Discounts.Coupon coupon)
        {
            Coupon result = _repository.Update(coupon);
            _dataCache.ClearRepositoryCache();
            return result;
        }

        public Coupon Update(Coupon coupon, string newCouponID)
        {
            Coupon result = _repository.Update(coupon, newCouponID);
            _dataCache.ClearRepositoryCache();
            return result;
        }

        public Coupon GetOne(string couponID)
        {
            // The lookup key combines GetOneSignature with couponID, so each coupon has its own
            // entry.
            Coupon result = (Coupon)_dataCache.GetValue(GetOneSignature, _cacheDependency, couponID);
            if (result == null)
            {
                result = _repository.GetOne(couponID);
                _dataCache.SetValue(GetOneSignature, result, couponID);
            }

            return result;
        }

        public void Delete(string couponID)
        {
            _repository.Delete(couponID);
            _dataCache.ClearRepositoryCache();
        }

        public void DeleteAll()
        {
            _repository.DeleteAll();
            _dataCache.ClearRepositoryCache();
        }

        public IList<Coupon> SearchCoupon(string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems)
        {
            howManyItems = 0;
            // The list and its total count are cached together in one Pair so a hit returns both.
            // The key uses searchFilter.ToString(), so filters with equal text share an entry, and
            // a null searchFilter throws before the cache is checked.
            Pair pairResult = (Pair)_dataCache.GetValue(SearchCouponSignature, _cacheDependency, sortBy, searchFilter.ToString(), startIndex, endIndex);
            if (pairResult == null)
            {
                pairResult = new Pair();
                pairResult.First = _repository.SearchCoupon(sortBy, searchFilter, startIndex, endIndex, out howManyItems);
                pairResult.Second = howManyItems;
                _dataCache.SetValue(SearchCouponSignature, pairResult, sortBy, searchFilter.ToString(), startIndex, endIndex);
            }
            // Reading the count back from the pair gives callers the same value on a hit and on a
            // miss.
            howManyItems = ConvertUtilities.ToInt32(pairResult.Second);
            return (IList<Coupon>)pairResult.First;

        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            IList<TableSchemaItem> result = (IList<TableSchemaItem>)_dataCache.GetValue(GetTableSchemaSignature, _cacheDependency);
            if (result == null)
            {
                result = _repository.GetTableSchema();
                _dataCache.SetValue(GetTableSchemaSignature, result);
            }

            return result;
        }

        #endregion
    }
}
