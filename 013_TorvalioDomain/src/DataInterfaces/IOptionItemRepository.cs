/*
 * Defines storage for OptionItem records that belong to an OptionGroup by ID. Items can be listed,
 * searched or bulk-deleted by group, and they carry per-culture locales in the same way as the
 * group.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain.Products;
using Torvalio.Domain.Base;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IOptionItemRepository
    {
        OptionItem Save( OptionItem optionItem );
        void Delete( string optionItemID );
        void DeleteLocalesByCultureID( string cultureID );
        void DeleteByOptionGroupID( string OptionGroupID );
        OptionItem GetOne( Culture culture, string optionItemID );
        IList<ILocale> GetLocales( string optionItemID );

        IList<OptionItem> GetByOptionGroupID( Culture culture, string optionGroupID );
        /// <summary>
        /// Here the group ID comes before sortBy, and the paging window and out total count follow
        /// the search filter.
        /// </summary>
        IList<OptionItem> SearchOptionItem( Culture culture, String optionGroupID, string sortBy, SearchFilter searchfilter,
            int startIndex, int endIndex, out int howManyItems );
        IList<TableSchemaItem> GetTableSchema();
    }
}
