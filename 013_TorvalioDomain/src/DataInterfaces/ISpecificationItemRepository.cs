/*
 * Declares storage for specification items inside specification groups, with per-culture locales.
 * Items can be fetched by ID or name, listed per group, searched by index range, or deleted one by
 * one, by group or by culture's locales. Product specification values can be looked up by item ID,
 * alone or with a value.
 */
using System.Collections.Generic;
using System.Collections;
using System.Data;

using Torvalio.Base.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Products;

namespace Torvalio.Domain.DataInterfaces
{
    public interface ISpecificationItemRepository
    {
        IList<ILocale> GetLocales( string specificationItemID );

        IList<TableSchemaItem> GetTableSchema();
        SpecificationItem Save( SpecificationItem specificationItem );
        void Delete( string specificationItemID );
        void DeleteLocalesByCultureID( string cultureID );
        void DeleteBySpecificationGroupID( string specificationGroupID );

        /// <summary>
        /// Returns an untyped DataTable rather than a typed list, so callers read columns by name.
        /// </summary>
        DataTable GetAll( Culture culture );

        IList<ProductSpecification> GetAllProductSpecificationValueByItemID( string specificationItemID );
        IList<ProductSpecification> GetAllProductSpecificationValueByItemIDAndValue( string specificationItemID, string specificationItemValue );

        SpecificationItem GetOne( Culture culture, string specificationItemID );
        SpecificationItem GetOneByName( Culture culsture, string name );
        IList<SpecificationItem> GetBySpecificationGroupID( Culture culture, string specificationGroupID );
        IList<SpecificationItem> SearchSpecificationItem( Culture culture, string specificationGroupID, string sortBy, SearchFilter searchfilter, int startIndex, int endIndex, out int howManyItems );

        /// <summary>
        /// The name check takes a group ID as well, so it tests the name together with that group.
        /// </summary>
        bool IsSpecificationItemNameExist( string name, string specificationGroupID );
    }
}
