/*
 * Defines storage for product kits in two layers: ProductKitGroup records with per-culture
 * locales, and ProductKitItem entries that pair a product ID with a group ID. The item members
 * read and delete by either side of that pair. The group members cover save, lookups, paged
 * search, and sort order for both layers.
 */
using System.Collections.Generic;
using Torvalio.Domain.Products;
using Torvalio.Domain.Base;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IProductKitGroupRepository
    {
        /// <summary>
        /// An item is addressed by group ID and product ID together, while GetProductKitItem
        /// further down takes only a product ID.
        /// </summary>
        ProductKitItem GetOneItem( string productKitGroupID, string productID );

        IList<ProductKitItem> GetAllProductKitItems();
        IList<ProductKitItem> GetProductKitItems( string productKitGroupID, Culture culture );
        /// <summary>
        /// Here sortBy comes before Culture, the reverse of the Culture-first order used by the
        /// group reads.
        /// </summary>
        IList<ProductKitItem> GetProductKitItems( string productKitGroupID, string sortBy, Culture culture );
        void DeleteProductKitItemByGroupID( string productKitGroupID );
        /// <summary>
        /// The argument order here is product ID then group ID, the reverse of GetOneItem.
        /// </summary>
        void DeleteProductKitItem( string productID, string productKitGroupID );
        void DeleteProductKitItemByProductID( string productID );

        #region For Product Kit Group Repository



        ProductKitGroup Save( ProductKitGroup productKitGroup );
        void Delete( string productKitGroupID );
        void DeleteLocalesByCultureID( string cultureID );
        ProductKitGroup GetOne( Culture culture, string productKitGroupID );
        IList<ILocale> GetLocales( string productKitGroupID );
        IList<ProductKitGroup> GetAll( Culture culture );
        IList<ProductKitGroup> GetAll( Culture culture, string sortBy );
        IList<ProductKitGroup> GetAllByProductID( Culture culture, string productID, string sortBy );
        IList<ProductKitGroup> GetAllExceptBaseProduct( Culture culture, string productID );
        IList<TableSchemaItem> GetTableSchema();
        /// <summary>
        /// Paged search: startIndex and endIndex select the window, and the out howManyItems must
        /// be assigned by every implementation.
        /// </summary>
        IList<ProductKitGroup> SearchProductKitGroup( Culture culture, string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, out int howManyItems );
        ProductKitItem GetProductKitItem( string productID );
        /// <summary>
        /// Each sort update takes the parent ID plus an ID array whose element order is the only
        /// ordering input.
        /// </summary>
        void UpdateProductKitSortOrder( string productKit, string[] sortedProductKitGroup );
        void UpdateProductKitItemSortOrder( string productKitGroup, string[] sortedProductKitItems );

        #endregion
    }
}
