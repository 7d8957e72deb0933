/*
 * Declares storage for order-total shipping rates, each tied to a shipping option through
 * shippingID. Rates can be saved, fetched or deleted one at a time, deleted or listed for a whole
 * shipping ID, or searched by index range.
 */
using System.Collections.Generic;
using System.Collections;
using Torvalio;
using Torvalio.Domain.Shipping;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IShippingOrderTotalRateRepository
    {
        ShippingOrderTotalRate Save( ShippingOrderTotalRate shippinOrderTotalRate );
        ShippingOrderTotalRate GetOne( string shippingOrderTotalRateID );
        void Delete( string shippingOrderTotalRateID );
        void DeleteByShippingID( string shippingID );
        IList<ShippingOrderTotalRate> GetAllByShippingID( string shippingID, string sortBy );
        /// <summary>
        /// howManyItems is an out parameter, so every implementation must assign it before
        /// returning normally; it carries a count alongside the list.
        /// </summary>
        IList<ShippingOrderTotalRate> SearchShippingOrderTotalRateItem( string shippingID, string sortBy,
            SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
        IList<TableSchemaItem> GetTableSchema();
    }
}
