/*
 * Declares storage for shipping zone groups and the zone items inside them, with two parallel
 * member sets. Item members are keyed by zoneGroupID and have their own schema call. Group members
 * cover save, fetch, delete, sorted listing, filtered search and schema.
 */
using System.Collections.Generic;
using System.Collections;
using Torvalio;
using Torvalio.Base.Domain;
using Torvalio.Domain.Shipping;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IShippingZoneGroupRepository
    {
        IList<ShippingZoneItem> GetShippingZoneItemByZoneGroupID( string zoneGroupID );
        IList<ShippingZoneItem> SearchShippingZoneItems( string zoneGroupID, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
        IList<TableSchemaItem> GetShippingZoneItemTableSchemas();

        /// <summary>
        /// The group members start here; the three members above deal only with items within one
        /// group.
        /// </summary>
        ShippingZoneGroup Save( ShippingZoneGroup zoneGroup );
        ShippingZoneGroup GetOne( string zoneGroupID );
        void Delete( string zoneGroupID );
        IList<ShippingZoneGroup> GetAll( string sortBy );
        IList<ShippingZoneGroup> SearchShippingZoneGroups( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
        IList<TableSchemaItem> GetTableSchemas();
    }
}
