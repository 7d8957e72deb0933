/*
 * Declares what a product category exposes: localized text, store availability, layout and sort
 * data. It extends ILocaleLoader and ICloneable, so implementations must provide both contracts.
 * The meta and page-title getters take a culture and a defaultValue argument. The same file
 * defines the enum of control types for specification items.
 */
using System;
using System.Collections.Generic;

using Torvalio.Domain.Base;
using Torvalio.Domain.Stores;


namespace Torvalio.Domain.Products
{
    public interface IBaseCategory : ILocaleLoader, ICloneable
    {
        string GetMetaDescription( Culture culture, string defaultValue );
        string GetMetaKeyword( Culture culture, string defaultValue );
        string GetPageTitle( Culture culture, string defaultValue );
        /// <summary>
        /// Availability is checked per store ID; GetAvailableStoreIDList returns the whole set as
        /// strings.
        /// </summary>
        bool IsCategoryAvailableStore( string storeID );
        bool IsParentsEnable();
        IList<string> GetAvailableStoreIDList();

        bool IsNull { get; }
        string ImageFile { get; set; }
        string UrlName { get; set; }
        bool IsEnabled { get; set; }
        int SortOrder { get; set; }
        int DiscountGroupID { get; set; }
        string Other1 { get; set; }
        string Other2 { get; set; }
        string Other3 { get; set; }
        string Other4 { get; set; }
        string Other5 { get; set; }
        string ProductListLayoutPath { get; set; }

        string RootID { get; set; }
        Culture DefaultCulture { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        string MetaKeyword { get; set; }
        string MetaDescription { get; set; }
    }

    /// <summary>
    /// Members have explicit numeric values, so stored or serialized numbers stay tied to each
    /// control type even if members are reordered.
    /// </summary>
    public enum SpecificationItemControlType
    {
        Textbox = 0,
        DropDownList = 1,
        MultiSelect = 2
    }
}
