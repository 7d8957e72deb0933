/*
 * Declares storage for the allowed values of specification items, with per-culture locales. Values
 * can be fetched by ID, by value text alone, or by item ID plus value, listed or searched per
 * item, and deleted singly, per item or by culture's locales.
 */
using System.Collections.Generic;
using System.Collections;
using System.Data;

using Torvalio.Base.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Products;

namespace Torvalio.Domain.DataInterfaces
{
    public interface ISpecificationItemValueRepository
    {
        IList<ILocale> GetLocales( string specificationItemValueID );

        IList<TableSchemaItem> GetTableSchema();
        SpecificationItemValue Save( SpecificationItemValue specificationItemValue );
        void Delete( string specificationItemValueID );
        void DeleteLocalesByCultureID( string cultureID );
        void DeleteBySpecificationItemID( string specificationItemID );

        /// <summary>
        /// Returns an untyped DataTable rather than a typed list, so callers read columns by name.
        /// </summary>
        DataTable GetAll( Culture culture );

        SpecificationItemValue GetOne( Culture culture, string specificationItemValueID );
        SpecificationItemValue GetOneBySpecItemIDAndValue( Culture culsture, string specificationItemID, string value );
        SpecificationItemValue GetOneByValue( Culture culture, string value );
        IList<SpecificationItemValue> GetBySpecificationItemID( Culture culture, string specificationItemID );
        IList<SpecificationItemValue> SearchSpecificationItemValue( Culture culture, string specificationItemID, string sortBy, SearchFilter searchfilter, int startIndex, int endIndex, out int howManyItems );

        /// <summary>
        /// The existence check takes an item ID too, so it tests the value together with that item.
        /// </summary>
        bool IsSpecificationItemValueExist( string value, string specificationItemID );
    }
}
