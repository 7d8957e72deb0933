/*
 * Declares storage for product specification groups and their locale rows. Reads take a Culture
 * for the language of returned text. Locales can be listed per group or deleted for a whole
 * culture, and groups can be searched by filter, sort and index range.
 */
using System.Collections.Generic;
using System.Collections;

using Torvalio.Base.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Products;

namespace Torvalio.Domain.DataInterfaces
{
    public interface ISpecificationGroupRepository
    {
        IList<ILocale> GetLocales( string specificationGroupID );

        IList<TableSchemaItem> GetTableSchema();
        SpecificationGroup Save( SpecificationGroup specificationGroup );
        void Delete( string specificationGroupID );
        void DeleteLocalesByCultureID( string cultureID );

        SpecificationGroup GetOne( Culture culture, string specificationGroupID );
        IList<SpecificationGroup> GetAll( Culture culture );
        IList<SpecificationGroup> SearchSpecificationGroup( Culture culture, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
    }
}
