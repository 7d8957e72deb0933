/*
 * Defines storage for OptionGroup records with per-culture locales, plus two product checks.
 * Writes and deletes take IDs, reads take a Culture, and the search is paged with an out total
 * count.
 */
using System.Collections.Generic;
using Torvalio.Domain.Products;
using Torvalio.Domain.Base;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IOptionGroupRepository
    {
        OptionGroup Save( OptionGroup optionGroup );
        void Delete( string optionGroupID );
        void DeleteLocalesByCultureID( string cultureID );
        OptionGroup GetOne( Culture culture, string optionGroupID );
        IList<ILocale> GetLocales( string optionGroupID );

        IList<OptionGroup> GetAll( Culture culture );
        IList<OptionGroup> SearchOptionGroup( Culture culture, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex,
            out int howManyItems );
        IList<TableSchemaItem> GetTableSchema();

        /// <summary>
        /// ProductIsOptionGroup needs a Culture, while IsUseStock takes a product ID and option
        /// group ID pair instead; both return only a bool.
        /// </summary>
        bool ProductIsOptionGroup( Culture culture, string productID );
        bool IsUseStock( string productID, string optionGroupID );
    }
}
