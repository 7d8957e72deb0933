/*
 * Defines storage for Manufacturer records that carry per-culture locale data. Reads take a
 * Culture, while saves and deletes work by ID alone, and locales can be listed or removed on their
 * own. Lookups exist by ID, by URL name, and by manufacturer name, which returns only the ID.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain.Products;
using Torvalio.Domain.Base;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IManufacturerRepository
    {
        Manufacturer Save( Manufacturer manufacturer );
        void Delete( string manufacturerID );
        void DeleteLocales( string manufacturerID );
        IList<ILocale> GetLocales( string manufacturerID );
        void DeleteAll();
        Manufacturer GetOne( Culture culture, string manufacturerID );
        String GetManufacturerIDFromManufacturerName( string manufacturerName );
        IList<Manufacturer> GetAll( Culture culture, BoolFilter isEnabled, string sortBy );
        /// <summary>
        /// In this paged overload sortBy comes before isEnabled, but the unpaged overload takes it
        /// after, so positional arguments do not carry over between the two.
        /// </summary>
        IList<Manufacturer> GetAll( Culture culture, string sortBy, BoolFilter isEnabled, int startIndex, int endIndex, out int howManyItems );
        IList<TableSchemaItem> GetTableSchema();
        IList<Manufacturer> SearchManufacturer( Culture culture, string sortBy, SearchFilter searchFilter, BoolFilter isActive, out int howManyItems );
        /// <summary>
        /// The element order of the ID array is the only ordering input this signature takes.
        /// </summary>
        void UpdateSortOrder( String[] sortedManufacturerIDs );
        Manufacturer GetOneByUrlName(Culture culture, string urlName);
    }
}
