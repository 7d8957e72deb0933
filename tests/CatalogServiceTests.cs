using System;
using System.Collections.Generic;
using System.Linq;
using Torvalio.Data;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.Domain.Stores;
using Torvalio.WebServices;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.Categories;
using Torvalio.WebServices.Cultures;
using Torvalio.WebServices.Departments;
using Torvalio.WebServices.Products;
using Torvalio.WebServices.SearchFilters;
using Torvalio.WebServices.Security;
using Xunit;

namespace Torvalio.Tests
{
    /// <summary>
    /// Runs the catalog web service operations against the database. Each test makes its own store,
    /// category and names, so its listings hold only what it created.
    /// </summary>
    public class CatalogServiceTests
    {
        /// <summary>
        /// Compared by equality for every operation in AWrongTicketGetsTheAuthenticationError, so
        /// any change to the service's wording fails that test.
        /// </summary>
        private const string AuthenticationFailed = "Error: Authentication is failed.";

        private readonly TorvalioCartWebServices _service;
        private readonly string _ticket;
        private readonly Culture _culture;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own session ticket.
        /// Culture "1" matches the CultureID sent in every request below.
        /// </summary>
        public CatalogServiceTests()
        {
            _service = new TorvalioCartWebServices();
            _ticket = WcfSessionPool.CreateSession();
            _culture = DataAccessContext.CultureRepository.GetOne( "1" );
        }

        /// <summary>
        /// The "N" format is 32 hex digits with no hyphens; the first 10 are kept. For example,
        /// "Cat" gives a 13-character name, so names don't clash across runs on a shared database.
        /// </summary>
        private static string Unique( string prefix )
        {
            return prefix + Guid.NewGuid().ToString( "N" ).Substring( 0, 10 );
        }

        /// <summary>
        /// No filtering, with the window set from index 0 to 99. The tests list only a handful of
        /// items, well inside it.
        /// </summary>
        private static SearchFilterConstraints NoFilter()
        {
            SearchFilterConstraints filter = new SearchFilterConstraints();
            filter.SearchType = SearchFilterConstraints.FilterType.None;
            filter.FieldName = "";
            filter.Value1 = "";
            filter.Value2 = "";
            filter.StartIndex = 0;
            filter.EndIndex = 99;
            return filter;
        }

        /// <summary>
        /// RootID and ParentCategoryID both take rootID, so the category sits directly under it.
        /// The tests pass "0" for the category they then use as a root.
        /// </summary>
        private Category SaveCategory( string rootID )
        {
            Category category = new Category( _culture );
            category.Name = Unique( "Cat" );
            category.RootID = rootID;
            category.ParentCategoryID = rootID;
            return DataAccessContext.CategoryRepository.Save( category );
        }

        /// <summary>
        /// The SKU is the name, so a unique name also gives a unique SKU.
        /// </summary>
        private static ProductConstraints NewProduct( string name, string categoryID, decimal price, int stock )
        {
            ProductConstraints product = new ProductConstraints();
            product.Name = name;
            product.SKU = name;
            product.CategoryIDs = new List<string> { categoryID };
            product.ProductPrices = new ProductPriceConstraints();
            product.ProductPrices.Price = price;
            product.ProductStocks = new ProductStockConstraints();
            product.ProductStocks.Stock = stock;
            product.CreateDate = DateTime.Now;
            return product;
        }

        /// <summary>
        /// Several products can go in one request; their order is the order the listing assertions
        /// expect.
        /// </summary>
        private ProductSaveRequestMessage SaveMessage( string storeID, params ProductConstraints[] products )
        {
            ProductSaveRequestMessage message = new ProductSaveRequestMessage();
            message.Ticket = _ticket;
            message.StoreID = storeID;
            message.CultureID = "1";
            message.Products = products.ToList();
            return message;
        }

        private ProductListResponseMessage ListProducts( string storeID, string categoryID )
        {
            ProductListRequestMessage message = new ProductListRequestMessage();
            message.Ticket = _ticket;
            message.StoreID = storeID;
            message.CultureID = "1";
            message.CategoryID = categoryID;
            message.SearchFilter = NoFilter();
            return _service.ListProducts( message );
        }

        /// <summary>
        /// A fresh store per test keeps other tests' products out of its listings.
        /// </summary>
        private string SaveStore()
        {
            Store store = new Store();
            store.StoreName = Unique( "Store" );
            return DataAccessContext.StoreRepository.Save( store ).StoreID;
        }

        /// <summary>
        /// The price is set for "0" and for the given store. The tests read it back through the
        /// store ID.
        /// </summary>
        private Product SaveProduct( string storeID, string categoryID, decimal price )
        {
            Product product = new Product( _culture );
            product.Name = Unique( "Prod" );
            product.CategoryIDs = new List<string> { categoryID };
            product.SetPrice( "0", price, 0, 0, 0, 0 );
            product.SetPrice( storeID, price, 0, 0, 0, 0 );
            product.SetStockWithNoOption( 1 );
            return DataAccessContext.ProductRepository.Save( product );
        }

        [Fact]
        public void ProductsAreAddedAndListed()
        {
            string storeID = SaveStore();
            string categoryID = SaveCategory( "0" ).CategoryID;
            string first = Unique( "Prod" );
            string second = Unique( "Prod" );

            ResponseMessage added = _service.AddProducts( SaveMessage( storeID,
                NewProduct( first, categoryID, 10, 3 ), NewProduct( second, categoryID, 20, 4 ) ) );
            ProductListResponseMessage listed = ListProducts( storeID, categoryID );

            Assert.Equal( "", added.ErrorMessage );
            Assert.Equal( "", listed.ErrorMessage );
            // The names are expected in the order they were sent in the single AddProducts call.
            Assert.Equal( new[] { first, second }, listed.Products.Select( p => p.Name ).ToArray() );
            Assert.Equal( new[] { 10m, 20m }, listed.Products.Select( p => p.ProductPrices.Price ).ToArray() );
            Assert.Equal( new[] { 3, 4 }, listed.Products.Select( p => p.ProductStocks.Stock ).ToArray() );
        }

        [Fact]
        public void ProductsAreUpdated()
        {
            string storeID = SaveStore();
            string categoryID = SaveCategory( "0" ).CategoryID;
            Product[] products = { SaveProduct( storeID, categoryID, 10 ), SaveProduct( storeID, categoryID, 20 ) };
            OptionGroup sizes = new OptionGroup( _culture );
            sizes.Name = Unique( "Size" );
            sizes = DataAccessContext.OptionGroupRepository.Save( sizes );
            // Each change renames with "X", raises the price by 1, sets stock 5 and discount group
            // "7", and attaches one option group.
            ProductConstraints[] changes = products.Select( p =>
            {
                // For example, 10 becomes 11 and 20 becomes 21, which the price assertion checks.
                ProductConstraints change = NewProduct( p.Name + "X", categoryID, p.GetProductPrice( storeID ).Price + 1, 5 );
                change.ProductID = p.ProductID;
                change.DiscountGroupID = "7";
                ProductOptionGroupConstraints group = new ProductOptionGroupConstraints();
                group.OptionGroupID = sizes.OptionGroupID;
                group.DefaultCulture = new CultureConstraints();
                group.DefaultCulture.CultureID = "1";
                change.ProductOptionGroups = new List<ProductOptionGroupConstraints> { group };
                return change;
            } ).ToArray();

            // Sent twice, the option groups replace the product's own instead of adding to them.
            _service.UpdateProducts( SaveMessage( storeID, changes ) );
            ResponseMessage updated = _service.UpdateProducts( SaveMessage( storeID, changes ) );
            Product[] read = products
                .Select( p => DataAccessContext.ProductRepository.GetOne( _culture, p.ProductID, storeID ) ).ToArray();

            Assert.Equal( "", updated.ErrorMessage );
            Assert.Equal( products.Select( p => p.Name + "X" ), read.Select( p => p.Name ) );
            Assert.Equal( new[] { 11m, 21m }, read.Select( p => p.GetProductPrice( storeID ).Price ) );
            Assert.Equal( new[] { 5, 5 }, read.Select( p => p.GetStock() ) );
            Assert.Equal( new[] { "7", "7" }, read.Select( p => p.DiscountGroupID ) );
            Assert.Equal( new[] { 1, 1 }, read.Select( p => p.ProductOptionGroups.Count ) );
        }

        [Fact]
        public void ProductsAreDeleted()
        {
            string storeID = SaveStore();
            string categoryID = SaveCategory( "0" ).CategoryID;
            Product[] products = { SaveProduct( storeID, categoryID, 10 ), SaveProduct( storeID, categoryID, 20 ) };

            ProductDeleteRequestMessage delete = new ProductDeleteRequestMessage();
            delete.Ticket = _ticket;
            delete.ProductID = products.Select( p => p.ProductID ).ToList();
            ResponseMessage deleted = _service.DeleteProducts( delete );

            Assert.Equal( "", deleted.ErrorMessage );
            // For a deleted product, GetOne is checked through IsNull on what it returns, not by
            // comparing with null.
            Assert.All( products, p => Assert.True(
                DataAccessContext.ProductRepository.GetOne( _culture, p.ProductID, storeID ).IsNull ) );
        }

        /// <summary>
        /// The cached repository is primed first, and the renames go through
        /// CategoryRepositoryNoCache. The cached reads therefore stay stale until ClearCache.
        /// </summary>
        [Fact]
        public void ClearCacheMakesTheCachedRepositoriesReadTheDatabaseAgain()
        {
            Category[] categories = { SaveCategory( "0" ), SaveCategory( "0" ) };
            CategoryRepositoryNoCache noCache = new CategoryRepositoryNoCache();
            foreach ( Category category in categories )
            {
                // This read puts the category into the cache before its name changes.
                DataAccessContext.CategoryRepository.GetOne( _culture, category.CategoryID );
                // This changes the same objects that the last assertion reads the expected names
                // from.
                category.Name = category.Name + "New";
                noCache.Save( category );
            }
            Func<string[]> names = () => categories
                .Select( c => DataAccessContext.CategoryRepository.GetOne( _culture, c.CategoryID ).Name ).ToArray();
            // Taken before ClearCache, so this must still hold the old names.
            string[] cached = names();

            RequestMessage message = new RequestMessage();
            message.Ticket = _ticket;
            ResponseMessage response = _service.ClearCache( message );

            Assert.Equal( "", response.ErrorMessage );
            Assert.DoesNotContain( cached, name => name.EndsWith( "New" ) );
            Assert.Equal( categories.Select( c => c.Name ).ToArray(), names() );
        }

        [Fact]
        public void CategoriesAreListedUnderTheirRoot()
        {
            // The root sits under "0"; the two children are then listed by the root's ID, in the
            // order they were saved.
            string rootID = SaveCategory( "0" ).CategoryID;
            Category first = SaveCategory( rootID );
            Category second = SaveCategory( rootID );

            CategoryListRequestMessage message = new CategoryListRequestMessage();
            message.Ticket = _ticket;
            message.CultureID = "1";
            message.RootID = rootID;
            message.SearchFilter = NoFilter();
            CategoryListResponseMessage response = _service.ListCategories( message );

            Assert.Equal( "", response.ErrorMessage );
            Assert.Equal( new[] { first.Name, second.Name }, response.Categories.Select( c => c.Name ).ToArray() );
            Assert.Equal( new[] { rootID, rootID }, response.Categories.Select( c => c.ParentCategoryID ).ToArray() );
        }

        [Fact]
        public void DepartmentsAreListedUnderTheirRoot()
        {
            // Same shape as SaveCategory: parent and root are both the given ID.
            Func<string, Department> save = rootID =>
            {
                Department department = new Department( _culture );
                department.Name = Unique( "Dep" );
                department.RootID = rootID;
                department.ParentDepartmentID = rootID;
                return DataAccessContext.DepartmentRepository.Save( department );
            };
            string root = save( "0" ).DepartmentID;
            Department first = save( root );
            Department second = save( root );

            DepartmentListRequestMessage message = new DepartmentListRequestMessage();
            message.Ticket = _ticket;
            message.CultureID = "1";
            message.RootID = root;
            message.SearchFilter = NoFilter();
            DepartmentListResponseMessage response = _service.ListDepartments( message );

            Assert.Equal( "", response.ErrorMessage );
            Assert.Equal( new[] { first.Name, second.Name }, response.Departments.Select( d => d.Name ).ToArray() );
        }

        [Fact]
        public void AllCulturesAreListed()
        {
            // Both cultures are saved disabled, to show that disabled cultures are listed too.
            string[] names = { Unique( "a-" ), Unique( "b-" ) };
            foreach ( string name in names )
            {
                Culture culture = new Culture();
                culture.Name = name;
                culture.DisplayName = name + " display";
                culture.Enabled = false;
                DataAccessContext.CultureRepository.Save( culture );
            }

            RequestMessage message = new RequestMessage();
            message.Ticket = _ticket;
            var response = _service.ListAllCultures( message );

            Assert.Equal( "", response.ErrorMessage );
            // The database can hold other cultures, so only the ones made here are checked.
            var listed = response.Cultures.Where( c => names.Contains( c.Name ) ).ToList();
            Assert.Equal( names.Select( n => n + " display" ), listed.Select( c => c.Display ) );
            Assert.All( listed, c => Assert.False( c.Enabled ) );
        }

        [Fact]
        public void AWrongTicketGetsTheAuthenticationError()
        {
            // A fresh GUID, not one handed out by WcfSessionPool.CreateSession.
            string wrong = Guid.NewGuid().ToString();
            RequestMessage plain = new RequestMessage { Ticket = wrong };
            ProductListRequestMessage list = new ProductListRequestMessage { Ticket = wrong, SearchFilter = NoFilter() };
            // SaveMessage puts in the test's own ticket, so it is overwritten on the next line.
            ProductSaveRequestMessage save = SaveMessage( "0", NewProduct( Unique( "Prod" ), "1", 1, 1 ) );
            save.Ticket = wrong;
            ProductDeleteRequestMessage delete = new ProductDeleteRequestMessage { Ticket = wrong, ProductID = new List<string> { "1" } };

            string[] errors =
            {
                _service.ListProducts( list ).ErrorMessage,
                _service.AddProducts( save ).ErrorMessage,
                _service.UpdateProducts( save ).ErrorMessage,
                _service.DeleteProducts( delete ).ErrorMessage,
                _service.ClearCache( plain ).ErrorMessage,
                _service.ListCategories( new CategoryListRequestMessage { Ticket = wrong, SearchFilter = NoFilter() } ).ErrorMessage,
                _service.ListDepartments( new DepartmentListRequestMessage { Ticket = wrong, SearchFilter = NoFilter() } ).ErrorMessage,
                _service.ListAllCultures( plain ).ErrorMessage,
            };

            Assert.All( errors, error => Assert.Equal( AuthenticationFailed, error ) );
        }
    }
}
