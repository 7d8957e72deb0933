/*
 * Imports products from a CSV file into the product repository, either after deleting all products
 * or on top of the existing ones. The two public import methods set the start time, the store ID
 * and a SKU-to-product-ID map, then call ImportProduct. ImportProduct reads the file twice: first
 * to collect every SKU, then row by row through a fixed chain of checks, where the first failing
 * check records the row's line number in the shared status and skips the row. A row that passes is
 * mapped onto a new or loaded Product, which is then saved. After the last row, the
 * related-product SKUs of each imported product are rewritten as product IDs. The lookup tables
 * loaded by the constructors are shared by all the checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.WebControls;
using LumenWorks.Framework.IO.Csv;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Exceptions;
using Torvalio.Domain.Products;
using Torvalio.Domain.Products.BackOffice;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Tax;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Domain.SystemServices;
using Torvalio.Shared.SystemServices;
using Torvalio.Shared.Utilities;
using Torvalio.Shared.WebUI;


namespace Torvalio.Domain.ImportExport
{
    /// <summary>
    /// Holds per-run state (_status, _skuCsv, _skuDatabase, _storeID, timings), so an instance
    /// should run one import at a time.
    /// </summary>
    public class ProductImporter
    {
        /// <summary>
        /// SKUs of rows handed to OverwriteProduceItem, each listed once, in file order. A SKU is
        /// added even when its save returned false. The list blocks repeated non-option SKUs and
        /// drives UpdateRelatedProductsFromIDFromSkuToID.
        /// </summary>
        private ArrayList _importedSkuList = new ArrayList();
        /// <summary>
        /// Maps each SKU in the file to the line of its first occurrence, filled by LoadSkuFromCsv.
        /// IsRelatedProductExists reads only the keys.
        /// </summary>
        private Dictionary<string, string> _skuCsv;
        /// <summary>
        /// SKU-to-product-ID map loaded once at the start of an overwrite import, and empty after a
        /// purge. Products saved during the run are not added, so GetProductIDBySku falls back to a
        /// repository query for them.
        /// </summary>
        private Dictionary<string, string> _skuDatabase;
        private DateTime _timeStart;
        private DateTime _timeEnd;
        private Culture _culture;
        private IFileManager _fileManager;
        private IList<Category> _categoryTable;
        private IList<Department> _departmentTable;
        /// <summary>
        /// Replaced by each ImportProduct call. The row checks, the image helpers and
        /// ParseErrorHandler all write into it.
        /// </summary>
        private ProductImportStatus _status;
        private IList<TaxClass> _taxClassList;
        private IList<Store> _storeList;
        /// <summary>
        /// Store used by GetProductIDBySku for its repository fallback. Set by the public entry
        /// points before ImportProduct runs.
        /// </summary>
        private string _storeID;
        private IList<ProductKitGroup> _productKitGroupTable;

        /// <summary>
        /// Any integer text is true when nonzero ("2" and "-1" give true, "0" gives false).
        /// Otherwise only "true" and "yes", in any case, give true, so "Y" or an empty field gives
        /// false.
        /// </summary>
        private bool ConvertToBool( string value )
        {
            int result;

            if( int.TryParse( value, out result ) )
                return result != 0;
            else
            {
                // A null value reaches ToLower here and throws NullReferenceException, because
                // int.TryParse returns false for null.
                switch( value.ToLower() )
                {
                    case "true":
                    case "yes":
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Returns 0 for any text that does not parse as a double in the current culture.
        /// </summary>
        private double ConvertToDouble( object value )
        {
            double result;
            if( double.TryParse( value.ToString(), out result ) )
                return result;
            else
                return 0;
        }
        private int ConvertToInt32( object value )
        {
            int result;
            if( int.TryParse( value.ToString(), out result ) )
                return result;
            else
                return 0;
        }
        /// <summary>
        /// Returns 1 when the value does not parse. MinQuantity uses this, so a blank minimum is
        /// read as 1 and not 0.
        /// </summary>
        private int ConvertToInt32DefaultValueOne( object value )
        {
            int result;
            if( int.TryParse( value.ToString(), out result ) )
                return result;
            else
                return 1;
        }
        private decimal ConvertToDecimal( object value )
        {
            decimal result;
            if( decimal.TryParse( value.ToString(), out result ) )
                return result;
            else
                return 0;
        }
        /// <summary>
        /// Turns blank numeric fields into "0" before they reach ConvertUtilities. A blank Price
        /// column therefore becomes 0.
        /// </summary>
        private string ConvertDataToString( object value )
        {
            if( string.IsNullOrEmpty( value.ToString() ) )
                return "0";
            else
                return value.ToString();
        }

        /// <summary>
        /// Returns true when the value is empty, so every caller treats true as a missing required
        /// field.
        /// </summary>
        private bool IsRequireFieldValid( object value )
        {
            return string.IsNullOrEmpty( value.ToString() );
        }

        private bool IsSkuImported( string sku )
        {
            if( _importedSkuList.Contains( sku ) )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A category ID passes only when it is in the table loaded at construction, has no child
        /// categories, and is not a root (RootID "0").
        /// </summary>
        private bool IsCategoryIDValid( string categoryID )
        {
            foreach( Category eachCategory in _categoryTable )
            {
                if( eachCategory.CategoryID == categoryID )
                {
                    // Runs a repository query for the matching category to see whether it has
                    // children. Only leaf categories pass, so a category that gains a child
                    // between imports starts failing.
                    IList<Category> categeryTable =
                        DataAccessContext.CategoryRepository.GetByParentID( Culture.Null, categoryID, "CategoryID", BoolFilter.ShowAll );

                    if( categeryTable.Count != 0 )
                        return false;

                    if( eachCategory.RootID == "0" )
                        return false;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same rule as for categories: the department must be known, have no sub-departments, and
        /// not be a root (RootID "0").
        /// </summary>
        private bool IsDepartmentIDValid( string departmentID )
        {
            foreach( Department eachDepartment in _departmentTable )
            {
                if( eachDepartment.DepartmentID == departmentID )
                {
                    IList<Department> subDepartmentList =
                        DataAccessContext.DepartmentRepository.GetByParentID( Culture.Null, departmentID, "DepartmentID", BoolFilter.ShowAll );

                    if( subDepartmentList.Count != 0 )
                        return false;

                    if( eachDepartment.RootID == "0" )
                        return false;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks only that the ID exists in the kit group table loaded at construction.
        /// </summary>
        private bool IsProductKitGroupIDValid( string productKitGroupID )
        {
            foreach( ProductKitGroup eachProductKitGroup in _productKitGroupTable )
            {
                if( eachProductKitGroup.ProductKitGroupID == productKitGroupID )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Every pipe-separated ID must pass IsCategoryIDValid, so "12|15" fails if either one is a
        /// parent or a root. An empty string yields no IDs and returns true; ImportProduct rejects
        /// a blank CategoryID before calling this.
        /// </summary>
        private bool IsCategoryExist( string categoryIDs )
        {
            string[] categoryIDList = ConvertToCategoryIDs( categoryIDs );

            foreach( string eachCategoryID in categoryIDList )
            {
                if( !IsCategoryIDValid( eachCategoryID ) )
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Departments are optional: an empty DepartmentID passes. Segments that were whitespace
        /// only come back from ConvertToCategoryIDs as "", and the Trim check skips them.
        /// </summary>
        private bool IsDepartmentExist( string departmentIDs )
        {
            string[] departmentIDList = ConvertToCategoryIDs( departmentIDs );
            foreach( string eachDepartmentID in departmentIDList )
            {
                if( eachDepartmentID.Trim() != string.Empty )
                {
                    if( !IsDepartmentIDValid( eachDepartmentID ) )
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Each related SKU must be known either to the database (through the cache or a repository
        /// query) or somewhere in this file, even on a later line. For example, "A|B" passes when A
        /// is already stored and B appears further down the CSV.
        /// </summary>
        private bool IsRelatedProductExists( string relatedProducts )
        {
            string[] relatedProductList = ConvertToCategoryIDs( relatedProducts );

            if( relatedProductList.Length == 0 )
                return true;

            for( int index = 0; index < relatedProductList.Length; index++ )
            {
                string dbProductID = GetProductIDBySku( relatedProductList[index] );

                if( String.IsNullOrEmpty( dbProductID ) )
                {
                    if( !_skuCsv.ContainsKey( relatedProductList[index] ) )
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Accepts the same forms as ConvertToTaxClassID: blank, yes, no, true, false or "0" (case
        /// and surrounding spaces ignored), or else an exact TaxClassID from the list loaded at
        /// construction.
        /// </summary>
        private bool IsTaxClassExist( string taxClassID )
        {
            string[] taxClassArray = { "", "yes", "no", "true", "false", "0" };
            foreach( string eachTax in taxClassArray )
            {
                if( taxClassID.ToLower().Trim() == eachTax )
                    return true;
            }
            foreach( TaxClass eachTaxClass in _taxClassList )
            {
                if( eachTaxClass.TaxClassID == taxClassID )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A non-kit row with no group IDs passes at once. When IsProductKit is true but the IDs
        /// are blank, the list is empty and the method also returns true. Otherwise every non-blank
        /// ID must exist.
        /// </summary>
        private bool IsProductKitGroupExist( string isProductKit, string productKitGroupIDs )
        {
            if( !ConvertToBool( isProductKit ) && String.IsNullOrEmpty( productKitGroupIDs ) )
                return true;

            string[] productKitGroupIDList = ConvertToCategoryIDs( productKitGroupIDs );
            foreach( string eachProductKitGroupID in productKitGroupIDList )
            {
                if( eachProductKitGroupID.Trim() != string.Empty )
                {
                    if( !IsProductKitGroupIDValid( eachProductKitGroupID ) )
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces the product's kit list as a whole with one ProductKit per pipe-separated group
        /// ID, so kits that are stored but not listed in the row are dropped.
        /// </summary>
        public Product SetProductKit( Product product, string storeID, string productKitGroupIDs )
        {
            string[] productKitGroupIDArray = ConvertToCategoryIDs( productKitGroupIDs );
            IList<ProductKit> productKits = new List<ProductKit>();
            for( int i = 0; i < productKitGroupIDArray.Length; i++ )
            {
                ProductKit productKit = new ProductKit( _culture );
                productKit.ProductKitGroupID = productKitGroupIDArray[i];
                productKits.Add( productKit );
            }

            product.ProductKits = productKits;
            return product;
        }

        /// <summary>
        /// Loads the existing product for the given store when the SKU is known. Otherwise it
        /// returns a fresh Product, which the later save creates.
        /// </summary>
        private Product GetProductBySku( string sku, string storeID )
        {
            string productID = GetProductIDBySku( sku );
            if( !string.IsNullOrEmpty( productID ) )
                return DataAccessContext.ProductRepository.GetOne( _culture, productID, storeID );
            //Create New Product
            else
                return new Product( _culture );
        }

        /// <summary>
        /// Checks the cached map first, then queries the repository for _storeID. Returns an empty
        /// string when neither finds the SKU.
        /// </summary>
        private string GetProductIDBySku( string sku )
        {
            if( _skuDatabase.ContainsKey( sku ) )
            {
                return _skuDatabase[sku];
            }

            Product product = DataAccessContext.ProductRepository.GetOneBySku( _culture, _storeID, sku );
            if( !product.IsNull )
                return product.ProductID;
            else
                return string.Empty;
        }

        /// <summary>
        /// A blank date gives today plus 7 days. The round trip through ToShortDateString keeps the
        /// date at midnight and drops any time part.
        /// </summary>
        private DateTime GetExpiredDate( string date )
        {
            if( string.IsNullOrEmpty( date ) )
            {
                DateTime result = new DateTime( System.DateTime.Today.Ticks );
                result = result.AddDays( 7 );
                return Convert.ToDateTime( result.ToShortDateString() );
            }
            else
                return Convert.ToDateTime( date );
        }

        /// <summary>
        /// Normalises the case of the two known expiry types. Anything else, including null,
        /// becomes "No".
        /// </summary>
        private string GetExpireType( string type )
        {
            if( string.Compare( type, "FixedDate", true ) == 0 )
            {
                return "FixedDate";
            }
            if( string.Compare( type, "RollingDate", true ) == 0 )
            {
                return "RollingDate";
            }
            return "No";
        }

        private int GetNumberOfDay( string number )
        {
            if( number == null )
                return 0;
            else
                return ConvertUtilities.ToInt32( number );
        }

        /// <summary>
        /// "yes" or "true" map to the first tax class in ascending TaxClassID order. "no", "false"
        /// and blank map to "0". Any other text is passed through as a tax class ID, which
        /// IsTaxClassExist has already checked.
        /// </summary>
        private string ConvertToTaxClassID( string value )
        {
            if( !string.IsNullOrEmpty( value ) )
            {
                switch( value.ToLower() )
                {
                    case "true":
                    case "yes":
                        IList<TaxClass> result = DataAccessContext.TaxClassRepository.GetAll(
                            "TaxClassID ASC" );
                        return result[0].TaxClassID;//Default
                    case "no":
                    case "false":
                        return "0";
                    default:
                        return value;
                }
            }
            else
                return "0";
        }

        /// <summary>
        /// A Unicode BOM selects UTF-16 little-endian; otherwise the system default ANSI code page
        /// is used. The caller owns the returned reader and must dispose it.
        /// </summary>
        private CsvReader CreateCsvReader( string relativePath, out TextReader reader )
        {
            Encoding encoding;

            if( _fileManager.ContainsUnicodeBom( relativePath ) )
                encoding = System.Text.Encoding.Unicode;
            else
                encoding = System.Text.Encoding.Default;

            reader = _fileManager.CreateTextReader( relativePath, encoding );
            // The second argument tells the reader the first record is a header, which is why
            // every field is read by column name.
            CsvReader csv = new CsvReader( reader, true );
            // Columns missing from short records read as empty strings. The blank checks
            // throughout the importer depend on this.
            csv.MissingFieldAction = MissingFieldAction.ReplaceByEmpty;
            csv.ParseError += new EventHandler<ParseErrorEventArgs>( ParseErrorHandler );
            return csv;
        }

        /// <summary>
        /// Splits on "|", drops zero-length parts, then trims. For example, " 3 | |5" gives "3", ""
        /// and "5"; the whitespace-only middle part survives as "", which is why some callers test
        /// Trim() != "". Department IDs, kit group IDs and related SKUs are split the same way.
        /// </summary>
        private string[] ConvertToCategoryIDs( string source )
        {
            string[] stringSeparators = new string[] { "|" };
            string[] result = source.Split( stringSeparators, StringSplitOptions.RemoveEmptyEntries );
            for( int index = 0; index < result.Length; index++ )
            {
                result[index] = result[index].Trim();
            }
            return result;
        }

        /// <summary>
        /// Loads or creates the product by SKU and maps the row onto it. The SKU is recorded even
        /// when the save returned false; an exception thrown before that point leaves it
        /// unrecorded.
        /// </summary>
        private bool OverwriteProduceItem( CsvReader csv, bool processImage, string storeID, bool isSkipImage )
        {
            bool returnStatus = false;
            string sku = csv["Sku"].ToString();
            Product product = GetProductBySku( sku, storeID );

            returnStatus = SaveProductItem( product, csv, processImage, storeID, isSkipImage );
            if( !IsSkuImported( sku ) )
            {
                _importedSkuList.Add( sku );
            }
            return returnStatus;
        }

        /// <summary>
        /// Sets all five use-default flags on the given instance and returns that same instance.
        /// </summary>
        private ProductPrice SetUseAllDefaultValue( ProductPrice productPrice )
        {
            productPrice.UseDefaultPrice = true;
            productPrice.UseDefaultRetailPrice = true;
            productPrice.UseDefaultWholeSalePrice = true;
            productPrice.UseDefaultWholeSalePrice2 = true;
            productPrice.UseDefaultWholeSalePrice3 = true;

            return productPrice;
        }

        /// <summary>
        /// Updating one selected store always clears the use-default flag; otherwise the entered
        /// flag is kept.
        /// </summary>
        private bool IsUseDefaultValue( bool isUpdateOneStore, bool enteredUseDefault )
        {
            if( isUpdateOneStore )
                return false;
            else
                return enteredUseDefault;
        }

        /// <summary>
        /// Produces the price record for storeID. Each of the five price fields is passed to
        /// ProductPrice.VerifyPrice with the CSV value, the default-store value, the store's
        /// current value, its current use-default flag and the flag from IsUseDefaultValue. The
        /// returned value and the flag written to updatedUseDefaultFlag are stored back before the
        /// next field is handled.
        /// </summary>
        private ProductPrice GetProductPrice(
            Product product, string storeID, string storeViewID, ProductPrice csvPrice, bool isUpdateSelectedStore )
        {
            bool updatedUseDefaultFlag;
            ProductPrice dbPrice = product.GetProductPrice( storeID );

            dbPrice.Price = ProductPrice.VerifyPrice( storeID, storeViewID, csvPrice.Price,
                product.GetProductPrice( Store.Null.StoreID ).Price, dbPrice.Price, dbPrice.UseDefaultPrice,
                IsUseDefaultValue( isUpdateSelectedStore, dbPrice.UseDefaultPrice ), out updatedUseDefaultFlag );
            dbPrice.UseDefaultPrice = updatedUseDefaultFlag;

            dbPrice.RetailPrice = ProductPrice.VerifyPrice( storeID, storeViewID, csvPrice.RetailPrice,
                product.GetProductPrice( Store.Null.StoreID ).RetailPrice, dbPrice.RetailPrice,
                dbPrice.UseDefaultRetailPrice,
                IsUseDefaultValue( isUpdateSelectedStore, dbPrice.UseDefaultRetailPrice ), out updatedUseDefaultFlag );
            dbPrice.UseDefaultRetailPrice = updatedUseDefaultFlag;

            dbPrice.WholesalePrice = ProductPrice.VerifyPrice( storeID, storeViewID, csvPrice.WholesalePrice,
                product.GetProductPrice( Store.Null.StoreID ).WholesalePrice, dbPrice.WholesalePrice,
                dbPrice.UseDefaultWholeSalePrice,
                IsUseDefaultValue( isUpdateSelectedStore, dbPrice.UseDefaultWholeSalePrice ),
                out updatedUseDefaultFlag );
            dbPrice.UseDefaultWholeSalePrice = updatedUseDefaultFlag;

            dbPrice.WholesalePrice2 = ProductPrice.VerifyPrice( storeID, storeViewID, csvPrice.WholesalePrice2,
                product.GetProductPrice( Store.Null.StoreID ).WholesalePrice2, dbPrice.WholesalePrice2,
                dbPrice.UseDefaultWholeSalePrice2,
                IsUseDefaultValue( isUpdateSelectedStore, dbPrice.UseDefaultWholeSalePrice2 ),
                out updatedUseDefaultFlag );
            dbPrice.UseDefaultWholeSalePrice2 = updatedUseDefaultFlag;

            dbPrice.WholesalePrice3 = ProductPrice.VerifyPrice( storeID, storeViewID, csvPrice.WholesalePrice3,
                product.GetProductPrice( Store.Null.StoreID ).WholesalePrice3, dbPrice.WholesalePrice3,
                dbPrice.UseDefaultWholeSalePrice3,
                IsUseDefaultValue( isUpdateSelectedStore, dbPrice.UseDefaultWholeSalePrice3 ),
                out updatedUseDefaultFlag );
            dbPrice.UseDefaultWholeSalePrice3 = updatedUseDefaultFlag;

            return dbPrice;
        }

        /// <summary>
        /// Copies the row's columns onto the product and saves it. It returns false only when image
        /// processing fails, and that return comes before the save, so nothing is stored for that
        /// row.
        /// </summary>
        private bool SaveProductItem( Product product, CsvReader csv, bool processImage, string storeID, bool isSkipImage )
        {
            string sku = csv["Sku"].ToString();
            // MerchantRating and DiscountGroupID are not CSV columns. They are captured here and
            // written back, so a loaded product keeps its values, and a blank discount group
            // becomes "0".
            double merchantRating = product.MerchantRating;
            string discountGroupID = string.IsNullOrEmpty( product.DiscountGroupID ) ? "0" : product.DiscountGroupID;

            product.Name = csv["Name"];
            product.ShortDescription = csv["ShortDescription"];
            product.LongDescription = csv["LongDescription"];
            product.Sku = sku;
            product.Model = csv["Model"];
            product.Weight = ConvertUtilities.ToDouble( ConvertDataToString( csv["Weight"] ) );
            // Shipping cost is always reset to non-fixed and 0, and the price is always marked
            // fixed, whatever the row contains.
            product.FixedShippingCost = false;
            product.ShippingCost = ConvertUtilities.ToDecimal( "0" );
            product.Manufacturer = csv["Manufacturer"];
            product.Keywords = csv["Keywords"];
            product.Other1 = csv["Other1"];
            product.Other2 = csv["Other2"];
            product.Other3 = csv["Other3"];
            product.Other4 = csv["Other4"];
            product.Other5 = csv["Other5"];
            product.IsTodaySpecial = ConvertToBool( csv["IsTodaySpecial"] );
            product.IsDownloadable = ConvertToBool( csv["IsDownloadable"] );
            product.DownloadPath = csv["DownloadPath"];
            product.IsEnabled = ConvertToBool( csv["IsEnabled"] );
            product.RelatedProducts = csv["RelatedProducts"];
            product.MerchantRating = merchantRating;
            product.DiscountGroupID = discountGroupID;
            product.IsFixedPrice = true;
            product.ManufacturerPartNumber = csv["ManufacturerPartNumber"];
            product.Upc = csv["Upc"];
            // The IsTaxable column holds yes/no-style text or a tax class ID, which
            // ConvertToTaxClassID turns into a TaxClassID.
            product.TaxClassID = ConvertToTaxClassID( csv["IsTaxable"] );
            product.UseInventory = ConvertToBool( csv["UseInventory"] );
            product.IsRecurring = ConvertToBool( csv["IsRecurring"] );
            product.IsAffiliate = ConvertToBool( csv["IsAffiliate"] );
            product.CategoryIDs = ConvertToCategoryIDs( csv["CategoryID"] );
            product.DepartmentIDs = ConvertToCategoryIDs( csv["DepartmentID"] );
            product.FreeShippingCost = ConvertToBool( csv["IsFreeShippingCost"] );
            // A blank minimum becomes 1 and a blank maximum becomes 0, matching
            // CheckMinMaxQuantity, where a maximum of 0 means no upper limit.
            product.MinQuantity = ConvertToInt32DefaultValueOne( csv["MinQuantity"] );
            product.MaxQuantity = ConvertToInt32( csv["MaxQuantity"] );
            product.IsCustomPrice = ConvertToBool( csv["IsCustomPrice"] );
            product.IsCallForPrice = ConvertToBool( csv["IsCallForPrice"] );
            product.Brand = csv["Brand"];
            product.ReturnTime = ConvertToInt32( csv["ReturnTime"] );
            product.IsProductKit = ConvertToBool( csv["IsProductKit"] );
            product.IsDynamicProductKitPrice = ConvertToBool( csv["IsDynamicProductKitPrice"] );
            product.IsDynamicProductKitWeight = ConvertToBool( csv["IsDynamicProductKitWeight"] );
            product.CreateDate = ConvertUtilities.ToDateTime( csv["CreateDate"] );
            product.ViewCount = ConvertToInt32( csv["ViewCount"] );
            product.Length = ConvertUtilities.ToDouble( ConvertDataToString( csv["Length"] ) );
            product.Width = ConvertUtilities.ToDouble( ConvertDataToString( csv["Width"] ) );
            product.Height = ConvertUtilities.ToDouble( ConvertDataToString( csv["Height"] ) );
            product = SetProductKit( product, storeID, csv["ProductKitGroupID"] );
            // Meta keyword and description go through the store-aware rules of
            // SetProductMetaInformation, not a plain assignment.
            product = SetProductMetaInformation( product, storeID, csv["MetaKeyword"], csv["MetaDescription"] );

            // Holds only the CSV values; SetProductPrice merges them into the product's per-store
            // prices.
            ProductPrice productPrice = new ProductPrice();
            productPrice.Price = ConvertUtilities.ToDecimal( ConvertDataToString( csv["Price"] ) );
            productPrice.RetailPrice = ConvertUtilities.ToDecimal( ConvertDataToString( csv["RetailPrice"] ) );
            productPrice.WholesalePrice = ConvertUtilities.ToDecimal( ConvertDataToString( csv["WholesalePrice"] ) );
            productPrice.WholesalePrice2 = ConvertUtilities.ToDecimal( ConvertDataToString( csv["WholesalePrice2"] ) );
            productPrice.WholesalePrice3 = ConvertUtilities.ToDecimal( ConvertDataToString( csv["WholesalePrice3"] ) );

            product = SetProductPrice( product, storeID, productPrice );
            // Shipping cost entries on a loaded product are cleared on every import.
            product.ProductShippingCosts.Clear();

            // Option
            if( ConvertToBool( csv["UseOption"] ) )
            {
                // Option rows add stock for one option-item combination. Several rows with the
                // same SKU build up the stock table, because the duplicate-SKU check lets
                // UseOption rows through.
                CreateOptionAndStock( product, csv );
            }
            else
            {
                product.SetStock( ConvertUtilities.ToInt32( ConvertDataToString( csv["Stock"] ) ) );
            }

            // When images are processed, the product's image list is cleared and rebuilt from this
            // row. Without processImage, a loaded product keeps its existing images.
            if( processImage )
            {
                try
                {
                    product.ProductImages.Clear();

                    // In Image
                    if( !AddProductImage( product, csv, isSkipImage ) )
                    {
                        return false;
                    }
                }
                catch( Exception )
                {
                    throw;
                }
            }
            // Convert.ToInt32 throws on a blank or non-numeric cycle count here. The per-row catch
            // in ImportProduct records that as an other error for the row.
            if( product.IsRecurring )
            {
                ProductRecurring productRecurring = new ProductRecurring();
                productRecurring.RecurringInterval = ConvertUtilities.ToInt32( csv["RecurringInterval"] );
                productRecurring.RecurringIntervalUnit = Convert.ToString( csv["RecurringIntervalUnit"] );
                productRecurring.RecurringNumberOfCycles = Convert.ToInt32( csv["RecurringNumberOfCycles"] );
                productRecurring.RecurringNumberOfTrialCycles = Convert.ToInt32( csv["RecurringNumberOfTrialCycles"] );
                productRecurring.RecurringTrialAmount = ConvertToDecimal( csv["RecurringTrialAmount"] );

                product.ProductRecurring = productRecurring;
            }

            if( product.IsCustomPrice )
            {
                ProductCustomPrice productCustomPrice = new ProductCustomPrice();
                productCustomPrice.DefaultPrice = ConvertUtilities.ToDecimal( csv["DefaultPrice"] );
                productCustomPrice.MinimumPrice = ConvertUtilities.ToDecimal( csv["MinimumPrice"] );
                product.ProductCustomPrice = productCustomPrice;
            }

            Product savedProduct = DataAccessContext.ProductRepository.Save( product );

            return true;
        }

        /// <summary>
        /// Trims the path and makes it app-relative. "Images/a.jpg" becomes "~/Images/a.jpg", and
        /// "~/x.jpg" is returned trimmed but otherwise unchanged.
        /// </summary>
        private string GetPathWithTilde( string relativePath )
        {
            if( relativePath.Trim().StartsWith( "~/" ) )
                return relativePath.Trim();
            else
                return "~/" + relativePath.Trim();
        }

        private bool IsImageExists( CsvReader csv )
        {
            // The loop runs once, so only LargeImage1 is checked here. Columns LargeImage2 to
            // LargeImage10 are first touched in AddProductImage, where a missing file fails inside
            // GetImageFromLocal.
            for( int i = 1; i <= 1; i++ )
            {
                string columnImage = "LargeImage" + i.ToString();
                if( !string.IsNullOrEmpty( csv[columnImage] ) )
                {
                    if( !_fileManager.Exists( GetPathWithTilde( csv[columnImage] ) ) )
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private bool IsHasOptionItemInList( IList<OptionItem> optionItemLists, string optionItemID )
        {
            foreach( OptionItem eachOptionItem in optionItemLists )
            {
                if( eachOptionItem.OptionItemID == optionItemID )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// For each of the five slots that has an OptionGroupID, the group must have at least one
        /// item. If the slot's UseStockOption is set, UseInventory must be true and OptionItemID
        /// must be one of the group's items; otherwise OptionItemID must be blank. For example,
        /// group 7 with UseStockOption2 "1" and OptionItemID2 "31" passes only if inventory is on
        /// and item 31 belongs to group 7.
        /// </summary>
        private bool CheckOptions( CsvReader csv )
        {
            if( ConvertToBool( csv["UseOption"] ) )
            {
                for( int i = 1; i <= 5; i++ )
                {
                    string columnName = "OptionGroupID" + i.ToString();
                    if( !string.IsNullOrEmpty( csv[columnName] ) )
                    {
                        IList<OptionItem> optionItemList = DataAccessContext.OptionItemRepository.
                            GetByOptionGroupID( _culture, csv[columnName] );

                        if( optionItemList.Count > 0 )
                        {
                            if( ConvertToBool( csv["UseStockOption" + i.ToString()] ) )
                            {
                                if( !ConvertToBool( csv["UseInventory"] ) )
                                    return false;
                                if( !IsHasOptionItemInList( optionItemList, string.Format( "{0}", csv["OptionItemID" + i.ToString()] ) ) )
                                    return false;
                            }
                            else
                            {
                                if( !string.IsNullOrEmpty( csv["OptionItemID" + i.ToString()] ) )
                                    return false;
                            }
                        }
                        else
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A recurring product may not also be a gift certificate or downloadable. Rows that are
        /// not recurring always pass.
        /// </summary>
        private bool CheckRecurringGiftDownload( CsvReader csv )
        {
            if( ConvertToBool( csv["IsRecurring"] ) )
            {
                if( ConvertToBool( csv["IsGiftCertificate"] ) || ConvertToBool( csv["IsDownloadable"] ) )
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Blank or non-numeric values convert to 0 and fail, so both the interval and the number
        /// of cycles must be positive integers for recurring rows.
        /// </summary>
        private bool CheckRecurringIntervalCycles( CsvReader csv )
        {
            if( ConvertToBool( csv["IsRecurring"] ) )
            {
                if( ConvertToInt32( csv["RecurringInterval"] ) <= 0 )
                    return false;
                if( ConvertToInt32( csv["RecurringNumberOfCycles"] ) <= 0 )
                    return false;
            }
            return true;
        }

        private bool CheckRecurringIntervalUnit( CsvReader csv )
        {
            if( ConvertToBool( csv["IsRecurring"] ) )
            {
                string intervalUnit = csv["RecurringIntervalUnit"];
                // The match is case-sensitive, so "Month" passes but "month" fails.
                switch( intervalUnit )
                {
                    case "Day":
                        return true;
                    case "Week":
                        return true;
                    case "Month":
                        return true;
                    case "Year":
                        return true;
                    default:
                        return false;
                }
            }
            else
                return true;
        }

        /// <summary>
        /// A blank min becomes 1 and a blank max becomes 0, meaning no limit. Examples: min 2 with
        /// max 0 passes, min 5 with max 3 fails, min 0 fails, and max -1 fails.
        /// </summary>
        private bool CheckMinMaxQuantity( CsvReader csv )
        {
            int minQty = ConvertToInt32DefaultValueOne( csv["MinQuantity"] );
            int maxQty = ConvertToInt32( csv["MaxQuantity"] );

            if( ( maxQty < 0 ) || ( minQty < 1 ) )
            {
                return false;
            }
            else if( !( ( maxQty == 0 ) || ( minQty <= maxQty ) ) )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles LargeImage1 to LargeImage10 in order. Each non-blank entry gets a large path,
        /// then regular and thumbnail files, and the first successful image also produces the
        /// secondary image. Any failure returns false at once; images already added stay on the
        /// in-memory product, but SaveProductItem then returns without saving.
        /// </summary>
        private bool AddProductImage( Product product, CsvReader csv, bool isSkipImage )
        {
            bool hasSecondaryImage = false;

            for( int i = 1; i <= 10; i++ )
            {
                string largeImage = "LargeImage" + i.ToString();
                string savedPath;

                if( !string.IsNullOrEmpty( csv[largeImage] ) )
                {
                    // In skip mode, a file whose name is already in the large-image folder is
                    // reused instead of being copied again.
                    if( isSkipImage )
                    {
                        //Skip upload Image
                        if( !ProductImageFile.IsImageInLargeDirectory( _fileManager, Path.GetFileName( csv[largeImage].ToString() ) ) )
                        {
                            savedPath = ProductImageFile.CopyToLargeImageFolder( _fileManager, csv[largeImage].ToString() );
                        }
                        else
                        {
                            // Only the file name from the column is kept, so two source paths with
                            // the same file name resolve to the same stored large image.
                            savedPath = "Images/Products/Large/" + Path.GetFileName( csv[largeImage].ToString() );
                        }
                    }
                    else
                    {
                        //Copy
                        savedPath = ProductImageFile.CopyToLargeImageFolder( _fileManager, csv[largeImage].ToString() );
                    }

                    // Success is required for every image. After the first secondary image
                    // succeeds, hasSecondaryImage stops any further secondary images from being
                    // made.
                    if( SaveRegularAndThumbnail( savedPath, product, i, csv, isSkipImage ) )
                    {
                        if( !hasSecondaryImage )
                        {
                            if( SaveSecondaryImage( savedPath, product ) )
                                hasSecondaryImage = true;
                            else
                                return false;
                        }
                    }
                    else
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Draws the decoded image into a new Bitmap so the file stream can be closed while the
        /// returned image is still in use. Any failure, such as a missing file or data that is not
        /// an image, gives null. The caller must dispose the result.
        /// </summary>
        private System.Drawing.Image GetImageFromLocal( string imageFilePath )
        {
            try
            {
                string local = _fileManager.GetFullPath( GetPathWithTilde( imageFilePath ) );
                using( FileStream fs = new FileStream( local, FileMode.Open, FileAccess.Read ) )
                {
                    using( System.Drawing.Image source = System.Drawing.Image.FromStream( fs ) )
                    {
                        return new Bitmap( source );
                    }
                }
            }
            catch( Exception )
            {
                return null;
            }

        }

        /// <summary>
        /// A null image records an image-process error under the path and returns false. The image
        /// is disposed in the finally block even if saving throws.
        /// </summary>
        private bool SaveSecondaryImage( string largeFilePath, Product product )
        {
            System.Drawing.Image image = GetImageFromLocal( largeFilePath );

            if( image == null )
            {
                _status.AddImageProcessError( largeFilePath );
                return false;
            }

            try
            {
                using( ProductImageFile productImageFile = new ProductImageFile( _fileManager,
                    Path.GetFileName( largeFilePath ), image ) )
                {
                    productImageFile.SaveSecondary();
                    product.ImageSecondary = productImageFile.SecondaryFilePath;
                }
            }
            finally
            {
                image.Dispose();
            }

            return true;
        }

        /// <summary>
        /// In skip mode, a regular or thumbnail file is written only when its name is not already
        /// in the target folder; otherwise both files are overwritten. The product always gets a
        /// new ProductImage entry either way.
        /// </summary>
        private bool SaveRegularAndThumbnail( string largeFilePath, Product product, int currentindex, CsvReader csv, bool isSkipIfExist )
        {
            System.Drawing.Image image = GetImageFromLocal( largeFilePath );

            if( image == null )
            {
                _status.AddImageProcessError( largeFilePath );
                return false;
            }

            try
            {
                using( ProductImageFile productImageFile =
                    new ProductImageFile( _fileManager, Path.GetFileName( largeFilePath ), image ) )
                {

                    if( isSkipIfExist )
                    {
                        //Only save when not found in directory
                        if( !ProductImageFile.IsImageInRegularDirectory( _fileManager, Path.GetFileName( largeFilePath ) ) )
                        {
                            productImageFile.SaveRegular();
                        }
                        if( !ProductImageFile.IsImageInThumbnailDirectory( _fileManager, Path.GetFileName( largeFilePath ) ) )
                        {
                            productImageFile.SaveThumbnail();
                        }
                    }
                    else
                    {
                        //Overwrite
                        productImageFile.SaveRegular();
                        productImageFile.SaveThumbnail();
                    }
                    bool isZoom = false;
                    bool isEnlarge = false;

                    // IsZoomN and IsEnlargeN use the same index as LargeImageN. A null value
                    // leaves the flag false.
                    if( csv["IsZoom" + currentindex.ToString()] != null )
                    {
                        isZoom = ConvertToBool( csv["IsZoom" + currentindex.ToString()] );
                    }

                    if( csv["IsEnlarge" + currentindex.ToString()] != null )
                    {
                        isEnlarge = ConvertToBool( csv["IsEnlarge" + currentindex.ToString()] );
                    }

                    ProductImage productImage = new ProductImage();
                    productImage.RegularImage = productImageFile.RegularFilePath;
                    productImage.LargeImage = largeFilePath;
                    productImage.ThumbnailImage = productImageFile.ThumbnailFilePath;
                    productImage.IsZoom = isZoom;
                    productImage.IsEnlarge = isEnlarge;
                    // The sort order is the count before the add, so images are numbered 0, 1, 2
                    // in column order after the list was cleared.
                    productImage.SortOrder = product.ProductImages.Count;
                    product.ProductImages.Add( productImage );
                }
            }
            finally
            {
                image.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Blank slots are skipped. Otherwise the group is loaded and attached with its stock flag
        /// taken from UseStockOptionN.
        /// </summary>
        private void CreateOptionGroup( Product product, string optionGroupID, string useStock )
        {
            if( !string.IsNullOrEmpty( optionGroupID ) )
            {
                OptionGroup defaultOptionGroup = DataAccessContext.OptionGroupRepository.GetOne(
                    _culture, optionGroupID );
                product.AddOptionGroup( defaultOptionGroup, ConvertToBool( useStock ) );
            }
        }

        /// <summary>
        /// Option item IDs arrive space-separated from GetFormatOptionItemID, so "3  8" splits into
        /// "3" and "8". Without items, the value is set as the product's plain stock.
        /// </summary>
        private void CreateStock( Product product, string optionItemID, string stockItem, bool stockEnabled )
        {
            if( !string.IsNullOrEmpty( optionItemID ) &&
                !string.IsNullOrEmpty( stockItem ) )
            {
                string[] optionItemIDs = optionItemID.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
                product.SetStock( ConvertUtilities.ToInt32( stockItem ), optionItemIDs );
            }
            else
            {
                product.SetStock( ConvertUtilities.ToInt32( stockItem ) );
            }
        }

        /// <summary>
        /// Sets every bool column of the row to false, including columns that already held a value.
        /// </summary>
        private void MakeBooleanColumnsNonNull( DataRow row )
        {
            foreach( DataColumn column in row.Table.Columns )
            {
                if( column.DataType == typeof( bool ) )
                    row[column] = false;
            }
        }

        /// <summary>
        /// Joins the five item columns with spaces and trims the ends. Items "3", "" and "8" in
        /// slots 1 to 3 give "3  8" with a double space, which CreateStock's split absorbs.
        /// </summary>
        private string GetFormatOptionItemID( CsvReader csv )
        {
            return string.Format( "{0} {1} {2} {3} {4}", csv["OptionItemID1"], csv["OptionItemID2"],
                csv["OptionItemID3"], csv["OptionItemID4"], csv["OptionItemID5"] ).Trim();
        }

        /// <summary>
        /// A blank slot always passes. Otherwise the product must already have that option group
        /// with the same UseStock flag.
        /// </summary>
        private bool IsOptionGroupValid( string optionGroupID, string useStock, Torvalio.Domain.Products.Product product )
        {
            if( String.IsNullOrEmpty( optionGroupID ) )
                return true;

            foreach( ProductOptionGroup productOptionGroup in product.ProductOptionGroups )
            {
                if( productOptionGroup.OptionGroupID == optionGroupID &&
                    productOptionGroup.UseStock == ConvertToBool( useStock ) )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The DomainException is caught by ImportProduct's per-row handler, which records an other
        /// error for the row.
        /// </summary>
        private void AssertOptionGroupsAreSame( Torvalio.Domain.Products.Product product, CsvReader csv )
        {
            if( !( IsOptionGroupValid( csv["OptionGroupID1"], csv["UseStockOption1"], product ) &&
                IsOptionGroupValid( csv["OptionGroupID2"], csv["UseStockOption2"], product ) &&
                IsOptionGroupValid( csv["OptionGroupID3"], csv["UseStockOption3"], product ) &&
                IsOptionGroupValid( csv["OptionGroupID4"], csv["UseStockOption4"], product ) &&
                IsOptionGroupValid( csv["OptionGroupID5"], csv["UseStockOption5"], product ) ) )
            {
                throw new DomainException(
                    "OptionGroup[X]ID or UseStock[X]Index does not match" +
                    " with values of the same product on another row" );
            }
        }

        /// <summary>
        /// A product with no option groups takes its groups from slots 1 to 5 of this row. A
        /// product that already has groups, either from an earlier row or loaded from the database,
        /// must match this row's slots exactly. The stock for this row's option combination is set
        /// in both cases.
        /// </summary>
        private void CreateOptionAndStock( Product product, CsvReader csv )
        {
            if( product.ProductOptionGroups.Count == 0 )
            {
                CreateOptionGroup( product, csv["OptionGroupID1"], csv["UseStockOption1"] );
                CreateOptionGroup( product, csv["OptionGroupID2"], csv["UseStockOption2"] );
                CreateOptionGroup( product, csv["OptionGroupID3"], csv["UseStockOption3"] );
                CreateOptionGroup( product, csv["OptionGroupID4"], csv["UseStockOption4"] );
                CreateOptionGroup( product, csv["OptionGroupID5"], csv["UseStockOption5"] );
            }
            else
            {
                AssertOptionGroupsAreSame( product, csv );
            }

            CreateStock( product, GetFormatOptionItemID( csv ),
                ConvertDataToString( csv["Stock"] ), true );
        }

        /// <summary>
        /// Each parse error the reader reports adds one to the status error count.
        /// </summary>
        private void ParseErrorHandler( object sender, ParseErrorEventArgs e )
        {
            _status.AddError();
        }

        private void LoadSkuFromCsv( string filePath )
        {
            TextReader reader = null;

            try
            {
                CsvReader csv = CreateCsvReader( filePath, out reader );

                _skuCsv = new Dictionary<string, string>();
                int index = 2;
                while( csv.ReadNextRecord() )
                {
                    if( !_skuCsv.ContainsKey( csv["Sku"] ) )
                        _skuCsv.Add( csv["Sku"], index.ToString() );

                    index++;
                }
            }
            finally
            {
                if( reader != null )
                    reader.Dispose();
            }
        }

        /// <summary>
        /// Validates and saves every row, then rewrites related products, then builds the status
        /// messages. Each check that fails records an error under the current line number and
        /// continues with the next row. Those branches increment lineCount themselves because
        /// continue skips the increment at the bottom of the loop. An exception inside a row is
        /// recorded against that row, and the loop goes on.
        /// </summary>
        private ProductImportStatus ImportProduct( string filePath, bool processImage, bool skipImage, out TimeSpan timeDiff, string storeID )
        {
            TextReader reader = null;
            CsvReader csv = null;

            _status = new ProductImportStatus();
            int lineCount;
            int tmp;

            try
            {
                //Load all sku into _skuCsv to find error of Related Product later.
                LoadSkuFromCsv( filePath );
                // Opens a second reader for the real pass, because the SKU pass has already
                // consumed and disposed the first one.
                csv = CreateCsvReader( filePath, out reader );

                lineCount = 2;//begin index only
                tmp = 0;

                while( csv.ReadNextRecord() )
                {
                    try
                    {
                        //Check Properties Product
                        //Name
                        if( IsRequireFieldValid( csv["Name"] ) )
                        {
                            _status.AddProductNameError( lineCount.ToString() );
                            lineCount++;
                            continue;
                        }

                        //Sku
                        if( IsRequireFieldValid( csv["Sku"] ) || ( IsSkuImported( csv["Sku"] ) && !ConvertToBool( csv["UseOption"] ) ) )
                        {
                            _status.AddSKUImportedError( lineCount.ToString() );
                            lineCount++;
                            continue;
                        }

                        //Inventory - UseInventory is required and Stock must be an integer,
                        //            which may not be empty when UseInventory is set
                        if( !( !IsRequireFieldValid( csv["UseInventory"] ) && int.TryParse( csv["Stock"].ToString(), out tmp ) &&
                                    ( !ConvertToBool( csv["UseInventory"] ) || !IsRequireFieldValid( csv["Stock"] ) ) ) )
                        {
                            _status.AddInventoryAndStockError( lineCount.ToString() );
                            lineCount++;
                            continue;
                        }

                        //CategoryID
                        if( IsRequireFieldValid( csv["CategoryID"] ) || !IsCategoryExist( csv["CategoryID"] ) )
                        {
                            _status.AddCategoryError( lineCount.ToString() );
                            lineCount++;
                            continue;
                        }

                        //DepartmentID
                        if( !IsDepartmentExist( csv["DepartmentID"] ) )
                        {
                            _status.AddDepartmentError( lineCount.ToString() );
                            lineCount++;
                            continue;
                        }

                        //Check Related Items if found in CSV or DB
                        if( !IsRelatedProductExists( csv["RelatedProducts"] ) )
                        {
                            _status.AddRelatedProductError( lineCount.ToString() );
                            lineCount++;
                            continue;
                        }

                        //Check Image's file is exist in local
                        if( processImage && !IsImageExists( csv ) )
                        {
                            _status.AddImageUploadError( lineCount.ToString() );
                            lineCount++;
                            continue;
                        }

                        //Check Options
                        if( !CheckOptions( csv ) )
                        {
                            _status.AddUseOptionError( lineCount.ToString() );
                            lineCount++;
                            continue;
                        }

                        //Check Recurring and Downloadable and GiftCertificate
                        if( !CheckRecurringGiftDownload( csv ) )
                        {
                            _status.AddRecurringGiftDownloadError( lineCount.ToString() );
                            lineCount++;
                            continue;
                        }

                        //Check Recurring and RecurringIntervalCycles
                        if( !CheckRecurringIntervalCycles( csv ) )
                        {
                            _status.AddRecurringIntervalCyclesError( lineCount.ToString() );
                            lineCount++;
                            continue;
                        }

                        //Check Recurring and RecurringIntervalUnit
                        if( !CheckRecurringIntervalUnit( csv ) )
                        {
                            _status.AddRecurringIntervalUnitError( lineCount.ToString() );
                            lineCount++;
                            continue;
                        }

                        //Check TaxClass
                        if( !IsTaxClassExist( csv["IsTaxable"] ) )
                        {
                            _status.AddTaxClassError( lineCount.ToString() );
                            lineCount++;
                            continue;
                        }

                        //Check Min Max Quantity
                        if( !CheckMinMaxQuantity( csv ) )
                        {
                            _status.AddMinMaxQuantityError( lineCount.ToString() );
                            lineCount++;
                            continue;
                        }

                        if( !IsProductKitGroupExist( csv["IsProductKit"], csv["ProductKitGroupID"] ) )
                        {
                            _status.AddProductKitGroupError( lineCount.ToString() );
                            lineCount++;
                            continue;
                        }

                        // A false return means image processing failed. The image helpers have
                        // already recorded that failure, so no success is counted for the row.
                        if( OverwriteProduceItem( csv, processImage, storeID, skipImage ) )
                        {
                            _status.AddSuccess();
                        }

                    }
                    catch( Exception ex )
                    {
                        _status.AddOtherError( lineCount.ToString(), ex );
                    }

                    lineCount++;
                }
                // Runs once after all rows, because related SKUs may name products saved later in
                // the file. A failure here is recorded as fatal, but the rows already saved stay
                // saved.
                try
                {
                    UpdateRelatedProductsFromIDFromSkuToID( storeID );
                }
                catch( Exception ex )
                {
                    _status.SetFatalError( "Related Product - " + ex.Message );
                }

                // Turns the line numbers collected for each category of error into final messages;
                // the rows must all be processed before these are called.
                _status.BuildSKUImportedError();
                _status.BuildProductNameError();
                _status.BuildRelatedProductError();
                _status.BuildCategoryError();
                _status.BuildDepartmentError();
                _status.BuildImageUploadError();
                _status.BuildOtherError();
                _status.BuildUseOptionError();
                _status.BuildImageProcessError();
                _status.BuildRecurringGiftDownloadError();
                _status.BuildRecurringIntervalCyclesError();
                _status.BuildRecurringIntervalUnitError();
                _status.BuildTaxClassError();
                _status.BuildMinMaxQuantityError();
                _status.BuildProductKitGroupError();
                _status.BuildInventoryAndStockError();
            }
            catch( Exception ex )
            {
                SaveLogFile.SaveLog( ex );
                _status.SetFatalError( ex.Message );
            }
            finally
            {
                if( csv != null )
                    csv.Dispose();
                if( reader != null )
                    reader.Dispose();
            }
            // _timeStart is set by the public entry methods, so timeDiff includes the purge or
            // SKU-map load done there.
            _timeEnd = System.DateTime.Now;
            timeDiff = _timeEnd.Subtract( _timeStart );
            return _status;
        }

        /// <summary>
        /// For each imported SKU, loads the product and turns its pipe-separated related SKUs into
        /// a list of product IDs separated by a comma and a space. Unknown SKUs, self-references
        /// and duplicates are dropped. For example, product 10 with "A|B|A" where A is 4 and B is 7
        /// ends up with "4, 7" and is saved again.
        /// </summary>
        private void UpdateRelatedProductsFromIDFromSkuToID( string storeID )
        {
            foreach( Object eachSku in _importedSkuList )
            {
                int possibleError = 0;
                string productIDFromSku = string.Empty;
                ArrayList relatedProductToID = new ArrayList();

                productIDFromSku = GetProductIDBySku( eachSku.ToString() );

                // The product ID must be a positive integer string. int.Parse throws otherwise,
                // which ImportProduct reports as a fatal error.
                if( !string.IsNullOrEmpty( productIDFromSku ) && int.Parse( productIDFromSku ) > 0 )
                {
                    Product productImportedFromSku = DataAccessContext.ProductRepository.GetOne(
                        _culture, productIDFromSku, storeID );

                    string[] relatedProductFromSku = GetArrayOfRelatedProducts( productImportedFromSku.RelatedProducts );

                    // An empty RelatedProducts value splits into one empty element, so the product
                    // is left unchanged and is not saved again.
                    if( relatedProductFromSku.Length == 1 && relatedProductFromSku[0] == "" )
                    {/*No Related in this Product does nothing*/}
                    else
                    {
                        for( int eachRelatedProductFromSku = 0;
                            eachRelatedProductFromSku < relatedProductFromSku.Length; eachRelatedProductFromSku++ )
                        {
                            //Get related product ID from Sku
                            string relatedProductID = GetProductIDBySku(
                                relatedProductFromSku[eachRelatedProductFromSku].Trim() );

                            if( !string.IsNullOrEmpty( relatedProductID ) && relatedProductID != productIDFromSku )
                            {
                                if( relatedProductToID.Count == 0 )
                                    relatedProductToID.Add( relatedProductID );
                                else
                                {
                                    bool IsSameRelatedProduct = CheckSameRelatedProductID( relatedProductToID, relatedProductID );

                                    if( !IsSameRelatedProduct )
                                        relatedProductToID.Add( relatedProductID );
                                    else
                                        possibleError++;
                                }
                            }
                            else
                                possibleError++;
                        }
                        productImportedFromSku.RelatedProducts = GetRelatedProductsID( relatedProductToID );
                        DataAccessContext.ProductRepository.Save( productImportedFromSku );
                    }
                }
            }
        }

        private bool CheckSameRelatedProductID( ArrayList relatedArray, string relatedProductID )
        {
            int CounterOfSameID = 0;
            foreach( object eachArray in relatedArray )
            {
                if( eachArray.ToString() == relatedProductID )
                    CounterOfSameID++;
            }

            if( CounterOfSameID > 0 )
                return true;
            else
                return false;
        }

        /// <summary>
        /// Joins the IDs with a comma and a space, with no separator after the last one; ["4","7"]
        /// gives "4, 7". Null or empty input gives an empty string.
        /// </summary>
        public string GetRelatedProductsID( ArrayList relatedArray )
        {
            int index = 0;
            int countArray = relatedArray == null ? 0 : relatedArray.Count;
            string retId = string.Empty;

            if( relatedArray == null )
                return retId;
            else
            {
                foreach( object eachArray in relatedArray )
                {
                    if( index != countArray - 1 )
                        retId += eachArray.ToString() + ", ";
                    else
                        retId += eachArray.ToString();

                    index++;
                }
            }

            return retId;
        }

        /// <summary>
        /// Splits on '|' without trimming or dropping empty parts; the caller trims each entry.
        /// </summary>
        private string[] GetArrayOfRelatedProducts( string relatedProducts )
        { return relatedProducts.Split( '|' ); }

        /// <summary>
        /// Loads categories, departments, tax classes, stores and kit groups once. Changes made to
        /// them during an import are not seen by that instance.
        /// </summary>
        public ProductImporter( Culture culture, IFileManager fileManager )
        {
            _culture = culture;
            _fileManager = fileManager;
            _categoryTable = DataAccessContext.CategoryRepository.GetAll( culture, "CategoryID" );
            _departmentTable = DataAccessContext.DepartmentRepository.GetAll( culture, "DepartmentID" );
            _taxClassList = DataAccessContext.TaxClassRepository.GetAll( "TaxClassID" );
            _storeList = DataAccessContext.StoreRepository.GetAll( "StoreID" );
            _productKitGroupTable = DataAccessContext.ProductKitGroupRepository.GetAll( culture, "ProductKitGroupID" );
        }

        /// <summary>
        /// Same as the constructor above, but uses a new FileManager instead of an injected one.
        /// </summary>
        public ProductImporter( Culture culture )
        {
            _culture = culture;
            _fileManager = new Torvalio.Shared.SystemServices.FileManager();
            _categoryTable = DataAccessContext.CategoryRepository.GetAll( culture, "CategoryID" );
            _departmentTable = DataAccessContext.DepartmentRepository.GetAll( culture, "DepartmentID" );
            _taxClassList = DataAccessContext.TaxClassRepository.GetAll( "TaxClassID" );
            _storeList = DataAccessContext.StoreRepository.GetAll( "StoreID" );
            _productKitGroupTable = DataAccessContext.ProductKitGroupRepository.GetAll( culture, "ProductKitGroupID" );
        }

        /// <summary>
        /// Deletes every product before importing, so the SKU map starts empty and every lookup
        /// goes to the repository.
        /// </summary>
        public ProductImportStatus ImportProductPurgeAll( string filePath, bool processImage, bool skipImage, out TimeSpan timeDiff, string storeID )
        {
            _timeStart = System.DateTime.Now;
            _storeID = storeID;
            //delete all record in DB
            DataAccessContext.ProductRepository.DeleteAll();
            _skuDatabase = new Dictionary<string, string>();
            return ImportProduct( filePath, processImage, skipImage, out timeDiff, storeID );
        }

        /// <summary>
        /// Loads the SKU-to-ID map of existing products before importing, so rows with known SKUs
        /// update those products.
        /// </summary>
        public ProductImportStatus ImportProductOverwrite( string filePath, bool processImage, bool skipImage, out TimeSpan timeDiff, string storeID )
        {
            _timeStart = System.DateTime.Now;
            _storeID = storeID;
            //Update db
            _skuDatabase = DataAccessContext.ProductRepository.GetProductIDAndSku();
            return ImportProduct( filePath, processImage, skipImage, out timeDiff, storeID );
        }

        /// <summary>
        /// When the default record ("0") is missing, as on a new product, the values are written to
        /// "0" and to every store. For storeID "0", the default is updated, and each store is
        /// updated fully if it has no record, or only in the fields flagged to use the default. Any
        /// other storeID updates only that store and clears its use-default flags.
        /// </summary>
        public Product SetProductMetaInformation( Product product, string storeID, string metaKeyword, string metaDescription )
        {
            if( product.GetMetaInformation( "0" ) == null )
            {
                product.SetMetaKeyword( "0", metaKeyword );
                product.SetMetaDescription( "0", metaDescription );

                foreach( Store store in _storeList )
                {
                    product.SetMetaKeyword( store.StoreID, metaKeyword );
                    product.SetMetaDescription( store.StoreID, metaDescription );
                }
            }
            else
            {
                if( storeID == "0" )
                {
                    product.SetMetaKeyword( "0", metaKeyword );
                    product.SetMetaDescription( "0", metaDescription );

                    foreach( Store store in _storeList )
                    {
                        ProductMetaInformation metaInformation = product.GetMetaInformation( store.StoreID );

                        if( metaInformation == null )
                        {
                            product.SetMetaKeyword( store.StoreID, metaKeyword );
                            product.SetMetaDescription( store.StoreID, metaDescription );
                            continue;
                        }
                        if( metaInformation.UseDefaultMetaKeyword )
                        {
                            product.SetMetaKeyword( store.StoreID, metaKeyword );
                        }
                        if( metaInformation.UseDefaultMetaDescription )
                        {
                            product.SetMetaDescription( store.StoreID, metaDescription );
                        }
                    }
                }
                else
                {
                    product.SetUseDefaultValueMetaKeyword( storeID, false );
                    product.SetUseDefaultValueMetaDescription( storeID, false );
                    product.SetMetaKeyword( storeID, metaKeyword );
                    product.SetMetaDescription( storeID, metaDescription );
                }
            }

            return product;
        }

        /// <summary>
        /// A product with no default-store price gets the CSV prices for the default store and for
        /// every store, all flagged as using the default. Otherwise the price is merged through
        /// GetProductPrice. For a single store, only that store is written. For storeID "0", the
        /// default price is written with all flags set, then each store is recalculated against the
        /// default store view while its own flags are kept.
        /// </summary>
        public Product SetProductPrice( Product product, string storeID, ProductPrice csvPrice )
        {
            bool isNewPrice;
            ProductPrice dbPrice = product.GetProductPrice( Store.Null.StoreID, out isNewPrice );

            if( isNewPrice )
            {
                dbPrice.Price = csvPrice.Price;
                dbPrice.RetailPrice = csvPrice.RetailPrice;
                dbPrice.WholesalePrice = csvPrice.WholesalePrice;
                dbPrice.WholesalePrice2 = csvPrice.WholesalePrice2;
                dbPrice.WholesalePrice3 = csvPrice.WholesalePrice3;
                dbPrice = SetUseAllDefaultValue( dbPrice );
                product.SetPrice( Store.Null.StoreID, dbPrice );

                foreach( Store store in _storeList )
                {
                    product.SetPrice( store.StoreID, dbPrice );
                }
            }
            else
            {
                ProductPrice productPrice = GetProductPrice( product, storeID, storeID, csvPrice, true );

                if( storeID != "0" )
                {
                    product.SetPrice( storeID, productPrice );
                }
                else
                {
                    productPrice = SetUseAllDefaultValue( productPrice );
                    product.SetPrice( storeID, productPrice );

                    foreach( Store store in _storeList )
                    {
                        product.SetPrice( store.StoreID, GetProductPrice( product, store.StoreID, Store.Null.StoreID, csvPrice, false ) );
                    }
                }
            }

            return product;
        }
    }
}
