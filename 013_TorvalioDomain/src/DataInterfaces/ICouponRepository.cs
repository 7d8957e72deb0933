/*
 * Declares storage for coupons keyed by coupon ID: create, update, fetch, delete one or all, paged
 * search and table schema.
 */
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain.Discounts;

namespace Torvalio.Domain.DataInterfaces
{
    public interface ICouponRepository
    {
        Coupon Create( Coupon coupon );
        Coupon Update( Coupon coupon );
        /// <summary>
        /// Overload that also receives a new coupon ID, for updates where the key changes.
        /// </summary>
        Coupon Update( Coupon coupon, string newCouponID );
        Coupon GetOne( string couponID );
        void Delete( string couponID );
        void DeleteAll();
        IList<Coupon> SearchCoupon( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
        IList<TableSchemaItem> GetTableSchema();
    }
}
