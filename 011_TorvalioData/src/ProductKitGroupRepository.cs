/*
 * Caches reads of product kit groups, their locales, their kit items and the table schema in front
 * of ProductKitGroupRepositoryNoCache, which runs the queries. Each read builds a key from a
 * signature string plus its arguments, returns what DataCache holds when that is not null, and
 * otherwise loads from the uncached repository and stores the result under the same key. Each
 * write, delete or sort-order change passes straight to the uncached repository and then empties
 * this repository's whole cache, so every later read reloads from the database.
 */
using System.Collections.Generic;
using System.Web.UI;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Products;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class ProductKitGroupRepository : IProductKitGroupRepository
    {
        private const string RepositoryName = "ProductKitGroupRepository";
        private const string GetOneSignature = "GetOne";
        private const string GetOneItemSignature = "GetOneItem";
        private const string GetLocalesSignature = "GetLocales";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string GetAllSignature = "GetAll";
        private const string GetAllExceptBaseProductSingnature = "GetAllExceptBaseProduct";
        private const string GetProductKitItemsSignature = "GetProductKitItems";
        private const string SearchProductKitGroupSignature = "SearchProductKitGroup";
        private const string GetProductKitItemSignature = "GetProductKitItem";
        private const string GetAllProductKitItemsSignature = "GetAllProductKitItems";
        /// <summary>
        /// The default dependency names three tables (ProductKitGroup, ProductKitGroupLocale and
        /// ProductKit), and it is passed to every GetValue call here.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( new string[] { 
        "ProductKitGroup",  "ProductKitGroupLocale", "ProductKit"} );
        private DataCache _dataCache = new DataCache( "ProductKitGroupRepository" );
        private ProductKitGroupRepositoryNoCache _repository = new ProductKitGroupRepositoryNoCache();

        public ProductKitGroupRepository()
        {
        
        }
        /// <summary>
        /// Field initializers run before this body, so the passed utility replaces the three-table
        /// default.
        /// </summary>
        public ProductKitGroupRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public ProductKitGroup Save( ProductKitGroup productKitGroup )
        {
            ProductKitGroup newKitGroup = _repository.Save( productKitGroup );
            // The cache is cleared after the write succeeds; if the write throws, the clear is
            // skipped and cached entries stay as they were.
            _dataCache.ClearRepositoryCache();

            return newKitGroup;
        }
        public void Delete( string productKitGroupID )
        {
            _repository.Delete( productKitGroupID );
            _dataCache.ClearRepositoryCache();
        }
        public void DeleteLocalesByCultureID( string cultureID )
        {
            // Clearing the whole cache also drops entries for other cultures, not only the one
            // whose locales were deleted.
            _repository.DeleteLocalesByCultureID( cultureID );
            _dataCache.ClearRepositoryCache();
        }
        public ProductKitGroup GetOne( Culture culture, string productKitGroupID )
        {
            // The key includes CultureID, so the same group is cached separately for each culture.
            ProductKitGroup productKitGroup = ( ProductKitGroup )
                _dataCache.GetValue( GetOneSignature, _cacheDependency, culture.CultureID, productKitGroupID );
            if (productKitGroup == null)
            {
                productKitGroup = _repository.GetOne( culture, productKitGroupID );
                _dataCache.SetValue( GetOneSignature, productKitGroup, culture.CultureID, productKitGroupID );
            }

            return productKitGroup;
        }
        public IList<ILocale> GetLocales( string productKitGroupID )
        {
            IList<ILocale> locales = ( IList<ILocale> )_dataCache.GetValue
                ( GetLocalesSignature, _cacheDependency, productKitGroupID );
            if (locales == null)
            {
                locales = _repository.GetLocales( productKitGroupID );
                _dataCache.SetValue( GetLocalesSignature, locales, productKitGroupID );
            }

            return locales;
        }
        public IList<ProductKitGroup> GetAll( Culture culture )
        {
            // Keyed by culture alone; the sorted overload below shares this signature and adds
            // sortBy to the key.
            IList<ProductKitGroup> list = ( IList<ProductKitGroup> )_dataCache.GetValue( GetAllSignature,
                _cacheDependency, culture.CultureID );
            if (list == null)
            {
                list = new List<ProductKitGroup>();
                list = _repository.GetAll( culture );
                _dataCache.SetValue( GetAllSignature, list, culture.CultureID );
            }

            return list;
        }        
        public IList<ProductKitGroup> GetAll( Culture culture, string sortBy )
        {
            IList<ProductKitGroup> list = ( IList<ProductKitGroup> )_dataCache.GetValue( GetAllSignature, _cacheDependency,
                culture.CultureID, sortBy );
            if (list == null)
            {
                list = new List<ProductKitGroup>();
                list = _repository.GetAll( culture, sortBy );
                _dataCache.SetValue( GetAllSignature, list, culture.CultureID, sortBy );
            }

            return list;
        }
        public IList<ProductKitGroup> GetAllByProductID( Culture culture, string productID, string sortBy )
        {
            // This also uses GetAllSignature; its entries are told apart from the GetAll overloads
            // by the extra productID argument, e.g. ("en", "12", "Name") against ("en", "Name").
            IList<ProductKitGroup> list = ( IList<ProductKitGroup> )_dataCache.GetValue
                ( GetAllSignature, _cacheDependency, culture.CultureID, productID, sortBy );
            if (list == null)
            {
                list = new List<ProductKitGroup>();
                list = _repository.GetAllByProductID( culture, productID, sortBy );
                _dataCache.SetValue( GetAllSignature, list, culture.CultureID, productID, sortBy );
            }

            return list;
        }
        public IList<ProductKitGroup> GetAllExceptBaseProduct( Culture culture, string productID )
        {
            IList<ProductKitGroup> list = ( IList<ProductKitGroup> )_dataCache.GetValue
                ( GetAllExceptBaseProductSingnature, _cacheDependency, culture.CultureID, productID );
            if (list == null)
            {
                list = new List<ProductKitGroup>();
                list = _repository.GetAllExceptBaseProduct( culture, productID );
                _dataCache.SetValue( GetAllExceptBaseProductSingnature, list, culture.CultureID, productID );
            }

            return list;
        }
        public IList<TableSchemaItem> GetTableSchema()
        {
            // No arguments follow the signature, so a single schema list is cached for the
            // repository.
            IList<TableSchemaItem> list = ( IList<TableSchemaItem> )
                _dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );
            if (list == null)
            {
                list = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, list );
            }

            return list;
        }   
        /// <summary>
        /// The result list and the total count are stored together as a Pair, because a cached
        /// entry alone could not restore the out parameter. The key includes
        /// searchFilter.ToString(), so two filters with the same string form share an entry, and
        /// startIndex and endIndex keep each page separate.
        /// </summary>
        public IList<ProductKitGroup> SearchProductKitGroup( Culture culture,
            string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;
            Pair returnPair = ( Pair )_dataCache.GetValue( SearchProductKitGroupSignature, 
                _cacheDependency, culture.CultureID, sortBy, searchFilter.ToString(), startIndex, endIndex );
            if (returnPair == null)
            {
                returnPair = new Pair();
                // On a miss the uncached search fills howManyItems, which is copied into Second
                // before the pair is cached.
                returnPair.First = _repository.SearchProductKitGroup( culture, 
                    sortBy, searchFilter, startIndex, endIndex, out howManyItems );
                returnPair.Second = howManyItems;

                _dataCache.SetValue( SearchProductKitGroupSignature, returnPair, 
                    culture.CultureID, sortBy, searchFilter.ToString(), startIndex, endIndex );
            }
            // Both the hit and the miss path read the count back from the pair, so a cached page
            // reports the same total as when it was first loaded.
            howManyItems = ConvertUtilities.ToInt32( returnPair.Second );   

            return ( IList<ProductKitGroup> )returnPair.First; 
        }

        public ProductKitItem GetOneItem( string productKitGroupID, string productID )
        {
            // Keyed by both group and product, so one product's item is cached separately for each
            // group it belongs to.
            ProductKitItem productKitItem = ( ProductKitItem )
                _dataCache.GetValue( GetOneItemSignature, _cacheDependency, productKitGroupID, productID );
            if (productKitItem == null)
            {
                productKitItem = _repository.GetOneItem( productKitGroupID, productID );
                _dataCache.SetValue( GetOneItemSignature, productKitItem, productKitGroupID, productID );
            }

            return productKitItem;
        }
        public IList<ProductKitItem> GetProductKitItems( string productKitGroupID, Culture culture )
        {
            // Both GetProductKitItems overloads use one signature; the key parts are the group ID,
            // then sortBy for the sorted overload, then CultureID.
            IList<ProductKitItem> productKitItems = ( IList<ProductKitItem> )
                _dataCache.GetValue( GetProductKitItemsSignature, _cacheDependency, productKitGroupID, culture.CultureID );
            if (productKitItems == null)
            {
                productKitItems = _repository.GetProductKitItems( productKitGroupID, culture );
                _dataCache.SetValue( GetProductKitItemsSignature, productKitItems, productKitGroupID, culture.CultureID );
            }

            return productKitItems;
        }
        public IList<ProductKitItem> GetProductKitItems( string productKitGroupID, string sortBy, Culture culture )
        {
            IList<ProductKitItem> productKitItems = ( IList<ProductKitItem> )
                _dataCache.GetValue( GetProductKitItemsSignature, _cacheDependency, productKitGroupID, sortBy, culture.CultureID );
            if (productKitItems == null)
            {
                productKitItems = _repository.GetProductKitItems( productKitGroupID, sortBy, culture );
                _dataCache.SetValue( GetProductKitItemsSignature, productKitItems, productKitGroupID, sortBy, culture.CultureID );
            }

            return productKitItems;
        }
        public void DeleteProductKitItemByGroupID( string productKitGroupID )
        {
            // Removing a group's items can change any cached group or item list, hence the full
            // clear.
            _repository.DeleteProductKitItemByGroupID( productKitGroupID );
            _dataCache.ClearRepositoryCache();
        }

        public ProductKitItem GetProductKitItem( string productID )
        {
            // Keyed by productID alone, unlike GetOneItem, which also takes the group.
            ProductKitItem productKitItem = ( ProductKitItem )
                _dataCache.GetValue( GetProductKitItemSignature, _cacheDependency, productID );
            if (productKitItem == null)
            {
                productKitItem = _repository.GetProductKitItem( productID );
                _dataCache.SetValue( GetProductKitItemSignature, productKitItem, productID );
            }

            return productKitItem;
        }

        public IList<ProductKitItem> GetAllProductKitItems()
        {
            // Holds every kit item in one entry with no key arguments, so any clear discards it.
            IList<ProductKitItem> list = ( IList<ProductKitItem> )_dataCache.GetValue( GetAllProductKitItemsSignature, _cacheDependency );
            if (list == null)
            {
                list = new List<ProductKitItem>();
                list = _repository.GetAllProductKitItems();
                _dataCache.SetValue( GetAllProductKitItemsSignature, list );
            }

            return list;
        }

        public void DeleteProductKitItem( string productID, string productKitGroupID )
        {
            _repository.DeleteProductKitItem( productID, productKitGroupID );
            _dataCache.ClearRepositoryCache();
        }

        public void DeleteProductKitItemByProductID( string productID )
        {
            _repository.DeleteProductKitItemByProductID( productID );
            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// The sort order is written first and the cache cleared after, so cached sorted lists are
        /// reloaded in the new order.
        /// </summary>
        public void UpdateProductKitSortOrder( string productKit, string[] sortedProductKitGroup )
        {
            _repository.UpdateProductKitSortOrder( productKit, sortedProductKitGroup );
            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// The same as above for the items inside one group: the cache is cleared after the write
        /// so item lists are re-read in their new order.
        /// </summary>
        public void UpdateProductKitItemSortOrder( string productKitGroup, string[] sortedProductKitItems )
        {
            _repository.UpdateProductKitItemSortOrder( productKitGroup, sortedProductKitItems );
            _dataCache.ClearRepositoryCache();
        }
    }
}
