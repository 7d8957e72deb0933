using System;
using System.Collections.Generic;
using System.Linq;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Products;
using Torvalio.WebServices;
using Xunit;

namespace Torvalio.Tests
{
    public class CatalogRepositoryTests
    {
        private readonly Culture _culture;

        public CatalogRepositoryTests()
        {
            new TorvalioCartWebServices();
            _culture = DataAccessContext.CultureRepository.GetOne( "1" );
        }

        private static string Unique( string prefix )
        {
            return prefix + Guid.NewGuid().ToString( "N" ).Substring( 0, 10 );
        }

        private Category SaveCategory( string name, string rootID, string parentID, bool enabled )
        {
            Category category = new Category( _culture );
            category.Name = name;
            category.RootID = rootID;
            category.ParentCategoryID = parentID;
            category.IsEnabled = enabled;
            return DataAccessContext.CategoryRepository.Save( category );
        }

        private Product SaveProduct( string name, string categoryID, decimal price, int stock )
        {
            Product product = new Product( _culture );
            product.Name = name;
            product.Sku = name;
            product.CategoryIDs = new List<string> { categoryID };
            product.SetPrice( "0", price, price + 10, 0, 0, 0 );
            product.SetStockWithNoOption( stock );
            return DataAccessContext.ProductRepository.Save( product );
        }

        [Fact]
        public void CategoryIsSavedAndReadBack()
        {
            string name = Unique( "Cat" );
            Category category = new Category( _culture );
            category.Name = name;
            category.Description = "Shoes and boots";
            category.Other1 = "x1";
            category.IsEnabled = false;
            category = DataAccessContext.CategoryRepository.Save( category );

            Category read = DataAccessContext.CategoryRepository.GetOne( _culture, category.CategoryID );

            Assert.Equal( name, read.Name );
            Assert.Equal( "Shoes and boots", read.Description );
            Assert.Equal( "x1", read.Other1 );
            Assert.False( read.IsEnabled );
        }

        [Fact]
        public void DepartmentIsSavedAndReadBack()
        {
            string name = Unique( "Dep" );
            Department department = new Department( _culture );
            department.Name = name;
            department.Description = "Outdoor";
            department = DataAccessContext.DepartmentRepository.Save( department );

            Department read = DataAccessContext.DepartmentRepository.GetOne( _culture, department.DepartmentID );

            Assert.Equal( name, read.Name );
            Assert.Equal( "Outdoor", read.Description );
            Assert.True( read.IsEnabled );
        }

        [Fact]
        public void ProductIsSavedWithPriceAndStockAndReadBack()
        {
            Category category = SaveCategory( Unique( "Cat" ), "0", "0", true );
            string name = Unique( "Prod" );
            Product product = new Product( _culture );
            product.Name = name;
            product.Sku = name;
            product.CategoryIDs = new List<string> { category.CategoryID };
            product.SetPrice( "0", 12.5m, 22.5m, 0, 0, 0 );
            product.SetStockWithNoOption( 7 );
            ProductImage image = new ProductImage();
            image.RegularImage = "front.jpg";
            image.Locales[ _culture ].AltTag = "Front view";
            product.ProductImages.Add( image );
            product = DataAccessContext.ProductRepository.Save( product );

            Product read = DataAccessContext.ProductRepository.GetOne( _culture, product.ProductID, "0" );

            Assert.Equal( name, read.Name );
            Assert.Equal( name, read.Sku );
            Assert.Equal( 12.5m, read.GetProductPrice( "0" ).Price );
            Assert.Equal( 22.5m, read.GetProductPrice( "0" ).RetailPrice );
            Assert.Equal( 7, read.GetStock() );
            Assert.Equal( new[] { category.CategoryID }, read.CategoryIDs.ToArray() );
            Assert.Equal( "Front view", read.ProductImages.Single().Locales[ _culture ].AltTag );
        }

        [Fact]
        public void MetaInformationOfEachStoreIsLoadedOnFirstNeed()
        {
            Product product = SaveProduct( Unique( "Prod" ), SaveCategory( Unique( "Cat" ), "0", "0", true ).CategoryID, 5, 1 );
            product.SetMetaKeyword( "0", "shop" );
            product.SetMetaKeyword( "1", "store one" );
            DataAccessContext.ProductRepository.Save( product );

            // A product that has not read its meta information yet loads it on first need; Count
            // and a loop reach the collection through its base type, as the bulk insert does.
            Product read = new Product( _culture );
            read.ProductID = product.ProductID;
            LocaleCollection<ProductMetaInformation> metaInformations = read.MetaInformations;
            List<string> texts = new List<string>();
            foreach ( ProductMetaInformation meta in metaInformations )
                texts.Add( meta.StoreID + " " + meta.MetaKeyword );
            Assert.Equal( 2, metaInformations.Count );
            Assert.Equal( new[] { "0 shop", "1 store one" }, texts.OrderBy( text => text ) );
        }

        [Fact]
        public void FacetListsTakeTheManufacturerAndEachSpecificationValue()
        {
            Category category = SaveCategory( Unique( "Cat" ), "0", "0", true );
            Category other = SaveCategory( Unique( "Cat" ), "0", "0", true );
            string maker = Unique( "M" );
            Func<string, string, string, Product> save = ( categoryID, manufacturer, colour ) =>
            {
                Product product = SaveProduct( Unique( "Prod" ), categoryID, 5, 1 );
                product.Manufacturer = manufacturer;
                ProductSpecification specification = new ProductSpecification();
                specification.ProductID = product.ProductID;
                specification.SpecificationItemID = "31";
                specification.Value = colour;
                product.ProductSpecifications.Add( specification );
                return DataAccessContext.ProductRepository.Save( product );
            };
            Product red = save( category.CategoryID, maker, "Red" );
            Product blue = save( category.CategoryID, Unique( "M" ), "Blue" );
            save( other.CategoryID, maker, "Red" );
            Func<string, string[]> facet = colour =>
            {
                SpecificationItemValue value = new SpecificationItemValue( _culture );
                value.SpecificationItemID = "31";
                value.Value = colour;
                int total;
                return DataAccessContext.ProductRepository.GetFacetResultByCategoryID( _culture, new[] { category.CategoryID },
                    new string[ 0 ], "", "", "", new List<SpecificationItemValue> { value }, "", 0, 9, BoolFilter.ShowAll, out total, "0" )
                    .Select( p => p.ProductID ).ToArray();
            };

            Assert.Equal( new[] { red.ProductID }, DataAccessContext.ProductRepository.GetProductIDListByCategoryDepartment(
                new[] { category.CategoryID }, new string[ 0 ], maker, BoolFilter.ShowAll, "0" ) );
            Assert.Equal( new[] { red.ProductID }, facet( "Red" ) );
            Assert.Equal( new[] { blue.ProductID }, facet( "Blue" ) );
        }

        [Fact]
        public void CategoryIsSavedWithItsLocalesAndKeepsThemOnUpdate()
        {
            Culture second = new Culture();
            second.Name = Unique( "x-" );
            second.DisplayName = "Second";
            second = DataAccessContext.CultureRepository.Save( second );

            Category category = new Category( _culture );
            category.Name = Unique( "Cat" );
            category.Locales.GetNoLoad( second ).Name = "Zweite";
            category = DataAccessContext.CategoryRepository.Save( category );

            Category read = DataAccessContext.CategoryRepository.GetOne( _culture, category.CategoryID );
            read.Name = "Renamed";
            DataAccessContext.CategoryRepository.Save( read );

            Assert.Equal( 2, DataAccessContext.CategoryRepository.GetLocales( category.CategoryID ).Count );
            Assert.Equal( "Renamed", DataAccessContext.CategoryRepository.GetOne( _culture, category.CategoryID ).Name );
            Assert.Equal( "Zweite", DataAccessContext.CategoryRepository.GetOne( second, category.CategoryID ).Name );
        }

        [Fact]
        public void CategoriesAreListedByTheEnabledFlag()
        {
            Category parent = SaveCategory( Unique( "Cat" ), "0", "0", true );
            Category on = SaveCategory( Unique( "On" ), parent.CategoryID, parent.CategoryID, true );
            Category off = SaveCategory( Unique( "Off" ), parent.CategoryID, parent.CategoryID, false );

            Func<BoolFilter, string[]> list = filter => DataAccessContext.CategoryRepository
                .GetByParentID( _culture, parent.CategoryID, "CategoryID", filter )
                .Select( c => c.CategoryID ).ToArray();

            Assert.Equal( new[] { on.CategoryID }, list( BoolFilter.ShowTrue ) );
            Assert.Equal( new[] { off.CategoryID }, list( BoolFilter.ShowFalse ) );
            Assert.Equal( new[] { on.CategoryID, off.CategoryID }, list( BoolFilter.ShowAll ) );
        }

        [Fact]
        public void ProductSearchReturnsThePageAskedForAndCountsAllMatches()
        {
            Category category = SaveCategory( Unique( "Cat" ), "0", "0", true );
            string[] ids = Enumerable.Range( 0, 4 )
                .Select( i => SaveProduct( Unique( "Prod" ), category.CategoryID, 5, 1 ).ProductID ).ToArray();
            int total;

            IList<Product> page = DataAccessContext.ProductRepository.SearchProduct( _culture, category.CategoryID,
                "ProductID", new SearchFilter(), 1, 2, out total, "0", "0" );

            Assert.Equal( new[] { ids[ 1 ], ids[ 2 ] }, page.Select( p => p.ProductID ).ToArray() );
            Assert.Equal( 4, total );
        }

        [Fact]
        public void AdvancedSearchTakesSeveralCategories()
        {
            Category root = SaveCategory( Unique( "Root" ), "0", "0", true );
            string[] categoryIDs = Enumerable.Range( 0, 3 )
                .Select( i => SaveCategory( Unique( "Cat" ), root.CategoryID, root.CategoryID, true ).CategoryID ).ToArray();
            string[] ids = categoryIDs.Select( id => SaveProduct( Unique( "Prod" ), id, 5, 1 ).ProductID ).ToArray();
            int total;

            IList<Product> found = DataAccessContext.ProductRepository.AdvancedSearch( _culture,
                categoryIDs[ 0 ] + " " + categoryIDs[ 2 ], "", "", "Product.ProductID", "", "", "", new string[ 0 ],
                0, 9, out total, "0", root.CategoryID, "0", "all" );

            Assert.Equal( new[] { ids[ 0 ], ids[ 2 ] }, found.Select( p => p.ProductID ).ToArray() );
            Assert.Equal( 2, total );
        }

        [Fact]
        public void NewArrivalsAreTheNewestProductsUnderTheRootCategory()
        {
            Category root = SaveCategory( Unique( "Root" ), "0", "0", true );
            Category category = SaveCategory( Unique( "Cat" ), root.CategoryID, root.CategoryID, true );
            string[] ids = Enumerable.Range( 1, 3 ).Select( year =>
            {
                Product product = new Product( _culture );
                product.Name = Unique( "Prod" );
                product.Sku = product.Name;
                product.CategoryIDs = new List<string> { category.CategoryID };
                product.CreateDate = new DateTime( 2000 + year, 1, 1 );
                product.SetPrice( "0", 5, 0, 0, 0, 0 );
                product.SetStockWithNoOption( 1 );
                return DataAccessContext.ProductRepository.Save( product ).ProductID;
            } ).ToArray();
            int total;

            IList<Product> newest = DataAccessContext.ProductRepository.GetProductNewArrival( _culture, "0", 2,
                "CreateDate", BoolFilter.ShowAll, 0, 9, root.CategoryID, out total );

            Assert.Equal( new[] { ids[ 2 ], ids[ 1 ] }, newest.Select( p => p.ProductID ).ToArray() );
            Assert.Equal( 2, total );
        }

        [Fact]
        public void ProductSearchAppliesTextRangeAndDateFilters()
        {
            Category category = SaveCategory( Unique( "Cat" ), "0", "0", true );
            string name = Unique( "Blue" );
            Product cheap = SaveProduct( name + "Shirt", category.CategoryID, 5, 1 );
            Product dear = SaveProduct( Unique( "Red" ), category.CategoryID, 50, 1 );
            Product old = new Product( _culture );
            old.Name = Unique( "Old" );
            old.CategoryIDs = new List<string> { category.CategoryID };
            old.CreateDate = new DateTime( 2001, 2, 3 );
            old.SetPrice( "0", 20, 0, 0, 0, 0 );
            old.SetStockWithNoOption( 1 );
            old = DataAccessContext.ProductRepository.Save( old );

            Func<SearchFilter.SearchFilterType, string, string, string, string[]> search = ( type, field, v1, v2 ) =>
            {
                int total;
                return DataAccessContext.ProductRepository.SearchProduct( _culture, category.CategoryID, "ProductID",
                    new SearchFilter( type, field, v1, v2 ), 0, 99, out total, "0", "0" )
                    .Select( p => p.ProductID ).ToArray();
            };

            Assert.Equal( new[] { cheap.ProductID }, search( SearchFilter.SearchFilterType.Text, "Name", name, "" ) );
            Assert.Equal( new[] { dear.ProductID, old.ProductID },
                search( SearchFilter.SearchFilterType.ValueRange, "Price", "10", "" ) );
            Assert.Equal( new[] { cheap.ProductID, old.ProductID },
                search( SearchFilter.SearchFilterType.ValueRange, "Price", "", "20" ) );
            Assert.Equal( new[] { old.ProductID },
                search( SearchFilter.SearchFilterType.Date, "CreateDate", "02/01/2001", "02/28/2001" ) );
        }
    }
}
