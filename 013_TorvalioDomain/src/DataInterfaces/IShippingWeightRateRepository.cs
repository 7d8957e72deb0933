/*
 * Declares storage for weight-based shipping rates, grouped under a shipping option by shippingID.
 * Members cover single-rate save, fetch and delete, deleting or listing every rate of one shipping
 * ID, a filtered index-range search, and a schema list.
 */
using System.Collections.Generic;
using System.Collections;
using Torvalio;
using Torvalio.Domain.Shipping;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IShippingWeightRateRepository
    {
        ShippingWeightRate Save( ShippingWeightRate shippingWeightRate );
        ShippingWeightRate GetOne( string shippingWeightRateID );
        void Delete( string shippingWeightRateID );
        void DeleteByShippingID( string shippingID );
        IList<ShippingWeightRate> GetAllByShippingID( string shippingID, string sortBy );
        IList<ShippingWeightRate> SearchShippingWeightRateItem( string shippingID, string sortBy,
            SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
        IList<TableSchemaItem> GetTableSchema();
    }
}
