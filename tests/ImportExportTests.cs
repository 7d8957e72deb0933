using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web.Security;
using LumenWorks.Framework.IO.Csv;
using Torvalio.Domain;
using Torvalio.Domain.ImportExport;
using Torvalio.Domain.Products;
using Torvalio.Domain.Tax;
using Torvalio.Domain.Users;
using Torvalio.WebServices;
using Torvalio.Shared.SystemServices;
using Xunit;

namespace Torvalio.Tests
{
    /// <summary>
    /// Each import job reads a file written here into MariaDB; each exporter writes the stored
    /// rows back. Row numbers in a status count the header as line 1.
    /// </summary>
    public class ImportExportTests : IDisposable
    {
        private readonly Culture _culture;
        private readonly TestSite _site = new TestSite();
        private readonly FileManager _files = new FileManager();
        private TimeSpan _time;

        public ImportExportTests()
        {
            new TorvalioCartWebServices();
            _culture = DataAccessContext.CultureRepository.GetOne( "1" );
        }

        public void Dispose()
        {
            _site.Dispose();
        }

        /// <summary>
        /// The product file's columns, in the order ProductExporter writes and LargeImporter reads.
        /// </summary>
        private static readonly string[] ProductColumns = ProductColumnNames();

        private static string[] ProductColumnNames()
        {
            List<string> names = new List<string>( ( "CategoryID DepartmentID Name ShortDescription LongDescription Sku " +
                "Manufacturer Model ManufacturerPartNumber Upc UseInventory Stock Weight Price RetailPrice WholesalePrice " +
                "WholesalePrice2 WholesalePrice3 Keywords Other1 Other2 Other3 Other4 Other5 IsEnabled IsTaxable " +
                "IsTodaySpecial IsDownloadable DownloadPath RelatedProducts" ).Split( ' ' ) );
            for ( int i = 1; i <= 10; i++ )
                names.AddRange( new[] { "LargeImage" + i, "IsZoom" + i, "IsEnlarge" + i } );
            names.AddRange( "IsGiftCertificate IsFreeShippingCost IsFixedPrice GiftAmount ExpireType FixedExpireDate NumberOfDays IsElectronic UseOption".Split( ' ' ) );
            for ( int i = 1; i <= 5; i++ )
                names.AddRange( new[] { "OptionGroupID" + i, "UseStockOption" + i } );
            for ( int i = 1; i <= 5; i++ )
                names.Add( "OptionItemID" + i );
            names.AddRange( ( "IsRecurring RecurringInterval RecurringIntervalUnit RecurringNumberOfCycles " +
                "RecurringNumberOfTrialCycles RecurringTrialAmount MetaKeyword MetaDescription IsAffiliate MinQuantity " +
                "MaxQuantity IsCustomPrice DefaultPrice MinimumPrice IsCallForPrice Brand ReturnTime IsProductKit " +
                "IsDynamicProductKitPrice IsDynamicProductKitWeight ProductKitGroupID CreateDate ViewCount Length Width Height" ).Split( ' ' ) );
            return names.ToArray();
        }

        /// <summary>
        /// One record with every field quoted (quotes doubled); columns not named are empty.
        /// </summary>
        private static string Line( string[] columns, char delimiter, params string[] nameValuePairs )
        {
            string[] fields = columns.Select( column => "" ).ToArray();
            for ( int i = 0; i < nameValuePairs.Length; i += 2 )
                fields[ Array.IndexOf( columns, nameValuePairs[ i ] ) ] = nameValuePairs[ i + 1 ];
            return String.Join( delimiter.ToString(), fields.Select( field => "\"" + field.Replace( "\"", "\"\"" ) + "\"" ) );
        }

        private static string Header( string[] columns, char delimiter )
        {
            return String.Join( delimiter.ToString(), columns.Select( column => "\"" + column + "\"" ) );
        }

        private static string ProductLine( string categoryID, string sku, string name, string shortDescription, string price, string stock )
        {
            return Line( ProductColumns, ',', "CategoryID", categoryID, "Sku", sku, "Name", name,
                "ShortDescription", shortDescription, "Price", price, "UseInventory", "Yes", "Stock", stock, "IsEnabled", "Yes" );
        }

        /// <summary>
        /// The records of an exported stream, each keyed by header name.
        /// </summary>
        private static List<Dictionary<string, string>> ReadExport( MemoryStream exported, char delimiter )
        {
            List<Dictionary<string, string>> records = new List<Dictionary<string, string>>();
            exported.Position = 0;
            using ( CsvReader csv = new CsvReader( new StreamReader( exported ), true, delimiter ) )
            {
                string[] headers = csv.GetFieldHeaders();
                while ( csv.ReadNextRecord() )
                    records.Add( headers.ToDictionary( header => header, header => csv[ header ] ) );
            }
            return records;
        }

        private static string Unique( string prefix )
        {
            return prefix + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 );
        }

        /// <summary>
        /// A root category and a leaf under it; products go into leaves. Returns the leaf's ID.
        /// </summary>
        private string SaveLeafCategory()
        {
            Category root = new Category( _culture );
            root.Name = Unique( "Root" );
            root = DataAccessContext.CategoryRepository.Save( root );
            Category leaf = new Category( _culture );
            leaf.Name = Unique( "Leaf" );
            leaf.RootID = root.CategoryID;
            leaf.ParentCategoryID = root.CategoryID;
            leaf.IsEnabled = true;
            return DataAccessContext.CategoryRepository.Save( leaf ).CategoryID;
        }

        private Product SaveProduct( string categoryID )
        {
            Product product = new Product( _culture );
            product.Name = Unique( "Part" );
            product.Sku = product.Name;
            product.CategoryIDs = new List<string> { categoryID };
            product.SetPrice( "0", 5, 5, 0, 0, 0 );
            return DataAccessContext.ProductRepository.Save( product );
        }

        [Fact]
        public void ProductsImportByHeaderPurgingThenOverwritingAndExportBack()
        {
            string leaf = SaveLeafCategory();
            string scarf = Unique( "SCARF" );
            string hat = Unique( "HAT" );
            string header = Header( ProductColumns, ',' );

            ProductImportStatus status = new ProductImporter( _culture, _files ).ImportProductPurgeAll(
                _site.Write( "products.csv", header,
                    ProductLine( leaf, scarf, "Scarf", "Soft, \"warm\" wool", "12.50", "5" ),
                    ProductLine( leaf, hat, "Hat", "Felt", "twelve", "3" ) ),
                false, false, out _time, "0" );

            Assert.Equal( 1, status.ImportedCount );
            Assert.Equal( new[] { "3" }, status.OtherErrorList.Cast<string>() );

            // Overwrite updates the scarf and adds the hat, beside two products of the shop that
            // share a Sku; the image column is not read when images are not processed, so a file
            // that is not there fails nothing.
            string pair = Unique( "PAIR" );
            foreach ( Product twin in new[] { SaveProduct( leaf ), SaveProduct( leaf ) } )
            {
                twin.Sku = pair;
                DataAccessContext.ProductRepository.Save( twin );
            }
            status = new ProductImporter( _culture, _files ).ImportProductOverwrite(
                _site.Write( "products2.csv", header,
                    ProductLine( leaf, scarf, "Scarf", "Soft, \"warm\" wool", "14", "6" ),
                    Line( ProductColumns, ',', "CategoryID", leaf, "Sku", hat, "Name", "Hat", "Price", "20",
                        "UseInventory", "No", "Stock", "0", "LargeImage1", "missing.jpg" ) ),
                false, true, out _time, "0" );

            Assert.Equal( 2, status.ImportedCount );
            Assert.Equal( ProductImportStatus.ErrorStatus.Success, status.Status );

            List<Product> products = new[] { scarf, hat }.Select(
                sku => DataAccessContext.ProductRepository.GetOneBySku( _culture, "0", sku ) ).ToList();
            List<Dictionary<string, string>> exported = ReadExport( new ProductExporter().ExportToStream( products, _culture, "0" ), ',' );

            Assert.Equal( new[] { scarf, hat }, exported.Select( record => record[ "Sku" ] ) );
            Assert.Equal( "Soft, \"warm\" wool", exported[ 0 ][ "ShortDescription" ] );
            Assert.Equal( 14m, Decimal.Parse( exported[ 0 ][ "Price" ], CultureInfo.InvariantCulture ) );
            Assert.Equal( "6", exported[ 0 ][ "Stock" ] );
            Assert.Equal( leaf, exported[ 0 ][ "CategoryID" ] );
            Assert.Equal( 20m, Decimal.Parse( exported[ 1 ][ "Price" ], CultureInfo.InvariantCulture ) );
            Assert.Equal( "", exported[ 1 ][ "LargeImage1" ] );
        }

        [Fact]
        public void GiftCertificateProductExportsItsGiftColumns()
        {
            GiftCertificateProduct gift = new GiftCertificateProduct( _culture );
            gift.Name = Unique( "Gift" );
            gift.Sku = gift.Name;
            gift.CategoryIDs = new List<string> { SaveLeafCategory() };
            gift.SetPrice( "0", 25, 25, 0, 0, 0 );
            gift.GiftAmount = 25;
            gift.ExpireType = GiftCertificateProduct.ExpireTypeEnum.RollingDate;
            gift.NumberOfDays = 30;
            gift.IsElectronic = true;
            string productID = DataAccessContext.ProductRepository.Save( gift ).ProductID;

            Dictionary<string, string> record = ReadExport( new ProductExporter().ExportToStream(
                new List<Product> { DataAccessContext.ProductRepository.GetOne( _culture, productID, "0" ) }, _culture, "0" ), ',' ).Single();

            Assert.Equal( 25m, Decimal.Parse( record[ "GiftAmount" ], CultureInfo.InvariantCulture ) );
            Assert.Equal( new[] { "Yes", "RollingDate", "30", "Yes" },
                new[] { "IsGiftCertificate", "ExpireType", "NumberOfDays", "IsElectronic" }.Select( name => record[ name ] ) );
        }

        [Fact]
        public void LargeImportReadsColumnsByPosition()
        {
            TaxClass taxClass = new TaxClass();
            taxClass.TaxClassName = Unique( "Tax" );
            DataAccessContext.TaxClassRepository.Save( taxClass );
            string leaf = SaveLeafCategory();
            string boot = Unique( "BOOT" );
            string sock = Unique( "SOCK" );

            ProductImportStatus status = new LargeImporter( _culture, _files ).ImportProductOverwrite(
                _site.Write( "large.csv", Header( ProductColumns, ',' ),
                    ProductLine( leaf, boot, "Boot", "Leather, brown", "80.25", "4" ),
                    ProductLine( leaf, sock, "Sock", "Cotton", "3", "40" ),
                    ProductLine( leaf, Unique( "BELT" ), "Belt", "", "n/a", "1" ) ),
                false, false, out _time, "0", DataAccessContext.ProductRepository.GetProductIDAndSku() );

            Assert.Equal( 2, status.ImportedCount );
            Assert.Equal( new[] { "4" }, status.OtherErrorList.Cast<string>() );
            Product product = DataAccessContext.ProductRepository.GetOneBySku( _culture, "0", boot );
            Assert.Equal( "Boot", product.Name );
            Assert.Equal( "Leather, brown", product.ShortDescription );
            Assert.Equal( 80.25m, product.GetProductPrice( "0" ).Price );
            Assert.Equal( 4, product.SumStock );
            Assert.Equal( new[] { leaf }, product.CategoryIDs );
        }

        [Fact]
        public void SpecificationsExportWithTheirProductsSku()
        {
            Product product = SaveProduct( SaveLeafCategory() );
            foreach ( string[] spec in new[] { new[] { "11", "Red" }, new[] { "12", "Large" } } )
            {
                ProductSpecification specification = new ProductSpecification();
                specification.ProductID = product.ProductID;
                specification.SpecificationItemID = spec[ 0 ];
                specification.Value = spec[ 1 ];
                product.ProductSpecifications.Add( specification );
            }
            DataAccessContext.ProductRepository.Save( product );

            List<Dictionary<string, string>> exported = ReadExport( new ProductSpecificationExporter().ExportToStream(
                DataAccessContext.ProductRepository.GetProductSpecifications( product.ProductID ), _culture, "0" ), ',' );

            Assert.Equal( new[] { product.Sku + " 11 Red", product.Sku + " 12 Large" },
                exported.Select( record => record[ "Sku" ] + " " + record[ "SpecificationItemID" ] + " " + record[ "Value" ] ) );
        }

        [Fact]
        public void KitItemsImportAndExportBack()
        {
            string leaf = SaveLeafCategory();
            Product first = SaveProduct( leaf );
            Product second = SaveProduct( leaf );
            ProductKitGroup group = new ProductKitGroup( _culture );
            group.Name = Unique( "Group" );
            group = DataAccessContext.ProductKitGroupRepository.Save( group );
            string[] columns = { "ProductKitGroupID", "Sku", "Quantity", "IsUserDefinedQuantity", "IsDefault" };

            ProductImportStatus status = new ProductKitGroupItemImporter( _culture, _files ).ImportProductKitItemOverwrite(
                _site.Write( "kits.csv", Header( columns, ',' ),
                    Line( columns, ',', "ProductKitGroupID", group.ProductKitGroupID, "Sku", first.Sku, "Quantity", "2", "IsUserDefinedQuantity", "Yes", "IsDefault", "No" ),
                    Line( columns, ',', "ProductKitGroupID", group.ProductKitGroupID, "Sku", second.Sku, "Quantity", "1", "IsUserDefinedQuantity", "No", "IsDefault", "Yes" ),
                    Line( columns, ',', "ProductKitGroupID", group.ProductKitGroupID, "Sku", second.Sku, "Quantity", "many" ) ),
                out _time, "0" );

            Assert.Equal( 2, status.ImportedCount );
            Assert.Equal( new[] { "4" }, status.ProductKitQuantityErrorList.Cast<string>() );
            List<Dictionary<string, string>> exported = ReadExport( new ProductKitGroupItemExporter().ExportToStream(
                DataAccessContext.ProductKitGroupRepository.GetProductKitItems( group.ProductKitGroupID, _culture ), _culture, "0" ), ',' );
            Assert.Equal( new[] { first.Sku + " 2 Yes No", second.Sku + " 1 No Yes" },
                exported.Select( record => String.Join( " ", record[ "Sku" ], record[ "Quantity" ],
                    record[ "IsUserDefinedQuantity" ], record[ "IsDefault" ] ) ) );
        }

        private static readonly string[] CategoryColumns = ( "parentid rootid name description image imagealt imagetitle " +
            "isenabled metakeyword metadescription other1 other2 other3 other4 other5 isanchor isshownewarrival newarrivalamount" ).Split( ' ' );

        [Theory]
        [InlineData( "category" )]
        [InlineData( "department" )]
        public void CategoriesAndDepartmentsImportAndExportBack( string tableName )
        {
            string[] columns = new[] { tableName + "id" }.Concat( CategoryColumns ).ToArray();
            int root = new Random().Next( 100000, 900000 );
            string rootID = root.ToString();
            string childID = ( root + 1 ).ToString();

            CategoryImportHelper importer = new CategoryImportHelper( _culture, _files, tableName );
            string path = _site.Write( tableName + ".txt", Header( columns, '\t' ),
                Line( columns, '\t', tableName + "id", rootID, "parentid", "0", "rootid", "0", "name", "Clothing", "isenabled", "True" ),
                Line( columns, '\t', tableName + "id", childID, "parentid", rootID, "rootid", rootID, "name", "Coats",
                    "description", "Warm, \"dry\"", "isenabled", "True", "newarrivalamount", "6" ),
                Line( columns, '\t', tableName + "id", ( root + 2 ).ToString(), "parentid", rootID, "rootid", rootID ) );
            CategoryImportHelperStatus status = tableName == "category" ?
                importer.ImportCategoryOverWrite( path, "0", out _time ) : importer.ImportDepartmentOverWrite( path, "0", out _time );

            Assert.Equal( 2, status.ImportedCount );
            Assert.Equal( new[] { "4" }, status.FieldErrorList.Cast<string>() );
            CategoryExportHelper exporter = new CategoryExportHelper( tableName );
            string[] ids = { rootID, childID };
            MemoryStream exported = tableName == "category" ?
                exporter.ExportToStream( ids.Select( id => DataAccessContext.CategoryRepository.GetOne( _culture, id ) ).ToList() ) :
                exporter.ExportToStream( ids.Select( id => DataAccessContext.DepartmentRepository.GetOne( _culture, id ) ).ToList() );
            List<Dictionary<string, string>> records = ReadExport( exported, '\t' );
            Assert.Equal( new[] { rootID + " 0 0 Clothing", childID + " " + rootID + " " + rootID + " Coats" },
                records.Select( record => String.Join( " ", record[ tableName + "id" ], record[ "parentid" ], record[ "rootid" ], record[ "name" ] ) ) );
            Assert.Equal( "Warm, \"dry\"", records[ 1 ][ "description" ] );
            Assert.Equal( "6", records[ 1 ][ "newarrivalamount" ] );
        }

        private static readonly string[] CustomerColumns = ( "RegisterDate UserName FirstName LastName Company Address1 " +
            "Address2 City State Zip Country Phone Fax Email UseBillingAsShipping ShippingFirstName ShippingLastName " +
            "ShippingCompany ShippingAddress1 ShippingAddress2 ShippingCity ShippingState ShippingZip ShippingCountry " +
            "ShippingPhone ShippingFax ShippingResidential MerchantNotes IsWholesale WholesaleLevel AffiliateCode " +
            "AffiliateExpireDate IsEnabled IsTaxExempt QBListID IsQBExported ProductIDsCompareList TaxExemptID " +
            "TaxExemptCountry TaxExemptState FBUserID" ).Split( ' ' );

        private static readonly string[] ShippingColumns = ( "UserName AliasName ShippingFirstName ShippingLastName " +
            "ShippingCompany ShippingAddress1 ShippingAddress2 ShippingCity ShippingState ShippingZip ShippingCountry " +
            "ShippingPhone ShippingFax ShippingResidential IsSameAsBillingAddress" ).Split( ' ' );

        private static string CustomerLine( string userName, string firstName )
        {
            return Line( CustomerColumns, '\t', "UserName", userName, "FirstName", firstName, "LastName", "Lee",
                "Address1", "1 Main St", "City", "Springfield", "Zip", "12345", "Country", "US", "Email", userName + "@example.com",
                "ShippingFirstName", firstName, "ShippingLastName", "Lee", "ShippingAddress1", "1 Main St",
                "ShippingCity", "Springfield", "ShippingZip", "12345", "ShippingCountry", "US", "IsEnabled", "True" );
        }

        private static string ShippingLine( string userName )
        {
            return Line( ShippingColumns, '\t', "UserName", userName, "AliasName", "Office", "ShippingFirstName", "Ann",
                "ShippingLastName", "Lee", "ShippingAddress1", "9 Work Rd", "ShippingCity", "Shelbyville",
                "ShippingZip", "54321", "ShippingCountry", "US", "ShippingResidential", "False", "IsSameAsBillingAddress", "False" );
        }

        [Fact]
        public void CustomersImportWithLoginsThenShippingAddresses()
        {
            string ann = Unique( "ann" );
            string bob = Unique( "bob" );

            CustomerImportStatus status = new CustomerImporter( _files ).ImportCustomerOverWrite(
                _site.Write( "customers.txt", Header( CustomerColumns, '\t' ), CustomerLine( ann, "Ann" ), CustomerLine( bob, "Bob" ),
                    Line( CustomerColumns, '\t', "UserName", Unique( "cy" ), "FirstName", "Cy" ) ),
                out _time );

            Assert.Equal( 2, status.ImportedCount );
            Assert.Equal( new[] { "4" }, status.FieldErrorList.Cast<string>() );
            Customer customer = DataAccessContext.CustomerRepository.GetOne( DataAccessContext.CustomerRepository.GetIDFromUserName( ann ) );
            Assert.Equal( "Ann", customer.BillingAddress.FirstName );
            Assert.Equal( ann + "@example.com", Membership.GetUser( ann ).Email );
            Assert.True( Roles.IsUserInRole( bob, "Customers" ) );

            status = new CustomerImporter( _files ).ImportShippingAddressOverWrite(
                _site.Write( "addresses.txt", Header( ShippingColumns, '\t' ), ShippingLine( ann ), ShippingLine( Unique( "nobody" ) ) ),
                out _time );

            Assert.Equal( 1, status.ImportedCount );
            Assert.Equal( new[] { "3" }, status.CustomerNotFoundErrorList.Cast<string>() );
            customer = DataAccessContext.CustomerRepository.GetOne( customer.CustomerID );
            Assert.Equal( new[] { "Ann Lee 1 Main St", "Office" }, customer.ShippingAddresses.Select( address => address.AliasName ) );
            Assert.Equal( "9 Work Rd", customer.ShippingAddresses[ 1 ].Address1 );
        }
    }
}
