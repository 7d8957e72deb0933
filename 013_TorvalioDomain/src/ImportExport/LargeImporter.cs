/*
 * Imports products from a CSV file whose columns sit at the fixed positions listed below, creating
 * new products or updating existing ones matched by SKU. The constructors first load lookup lists:
 * stores, tax classes, leaf categories, visible categories and leaf departments.
 * ImportProductPurgeAll or ImportProductOverwrite then set the run state and call ImportProduct.
 * ImportProduct validates each record against those lists and the option, recurring and image
 * rules, then builds the product through SaveProductItem (fields, meta, per-store prices, options
 * and stock, images, recurring) and saves it through the repository. Related-product SKUs are
 * collected during the loop and turned into product IDs only after every row is saved, and all
 * outcomes accumulate in a shared ProductImportStatus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Drawing;
using LumenWorks.Framework.IO.Csv;
using Torvalio.Base.Domain;
using Torvalio.Shared.Utilities;
using Torvalio.Shared.Domain.SystemServices;
using Torvalio.Domain;
using Torvalio.Domain.Exceptions;
using Torvalio.Domain.Products;
using Torvalio.Domain.Products.BackOffice;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Tax;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Domain.ImportExport
{
    #region LargeImporter

    /// <summary>
    /// An instance carries state between calls: _status is replaced on every ImportProduct call,
    /// but _updateRelatedIDList, _importedSkuList and _skuDatabase keep their contents unless an
    /// entry point replaces them, so a second import on the same instance still sees the first
    /// run's entries.
    /// </summary>
    public class LargeImporter
    {
        #region Private

        #region Field Index
        /// <summary>
        /// Zero-based column positions in each data record; the header line is consumed by the
        /// reader, so index 0 is the first column. The CSV must list its columns in exactly this
        /// order.
        /// </summary>
        private const int _categoryIDIndex = 0;
        private const int _departmentIDIndex = 1;
        private const int _nameIndex = 2;
        private const int _shortDescriptionIndex = 3;
        private const int _longDescriptionIndex = 4;
        private const int _skuIndex = 5;
        private const int _manufacturerIndex = 6;
        private const int _modelIndex = 7;
        private const int _manufacturerPartNumber = 8;
        private const int _upc = 9;
        private const int _useInventory = 10;
        private const int _stockIndex = 11;
        private const int _weightIndex = 12;
        private const int _priceIndex = 13;
        private const int _retailPriceIndex = 14;
        private const int _wholesalePrice1Index = 15;
        private const int _wholesalePrice2Index = 16;
        private const int _wholesalePrice3Index = 17;
        private const int _keywordsIndex = 18;
        private const int _other1Index = 19;
        private const int _other2Index = 20;
        private const int _other3Index = 21;
        private const int _other4Index = 22;
        private const int _other5Index = 23;
        private const int _isEnabledIndex = 24;
        private const int _taxClassID = 25;
        private const int _isTodaySpecialIndex = 26;
        private const int _isDownloadableIndex = 27;
        private const int _downloadPathIndex = 28;
        private const int _relatedProducts = 29;
        /// <summary>
        /// Each image takes three adjacent columns (path, zoom flag, enlarge flag). The image loops
        /// step by 3 from 30 to 57, and SaveRegularAndThumbnail reads the flags at +1 and +2, so
        /// the triplets must stay contiguous.
        /// </summary>
        private const int _largeImage1 = 30;
        private const int _isZoom1 = 31;
        private const int _isEnlarge1 = 32;
        private const int _largeImage2 = 33;
        private const int _isZoom2 = 34;
        private const int _isEnlarge2 = 35;
        private const int _largeImage3 = 36;
        private const int _isZoom3 = 37;
        private const int _isEnlarge3 = 38;
        private const int _largeImage4 = 39;
        private const int _isZoom4 = 40;
        private const int _isEnlarge4 = 41;
        private const int _largeImage5 = 42;
        private const int _isZoom5 = 43;
        private const int _isEnlarge5 = 44;
        private const int _largeImage6 = 45;
        private const int _isZoom6 = 46;
        private const int _isEnlarge6 = 47;
        private const int _largeImage7 = 48;
        private const int _isZoom7 = 49;
        private const int _isEnlarge7 = 50;
        private const int _largeImage8 = 51;
        private const int _isZoom8 = 52;
        private const int _isEnlarge8 = 53;
        private const int _largeImage9 = 54;
        private const int _isZoom9 = 55;
        private const int _isEnlarge9 = 56;
        private const int _largeImage10 = 57;
        private const int _isZoom10 = 58;
        private const int _isEnlarge10 = 59;
        private const int _isGiftCertificate = 60;
        private const int _isFreeShippingCost = 61;
        private const int _isFixedPrice = 62;
        private const int _giftAmount = 63;
        private const int _expiredType = 64;
        private const int _fixExpiredDate = 65;
        private const int _numberOfDay = 66;
        private const int _isElectronic = 67;
        private const int _useOptionIndex = 68;
        /// <summary>
        /// Option groups take pairs of columns (group ID, use-stock flag) from 69 to 78, which
        /// CheckOptions walks in steps of 2; the five option item columns follow at 79 to 83.
        /// </summary>
        private const int _optionGroup1IDIndex = 69;
        private const int _useStock1Index = 70;
        private const int _optionGroup2IDIndex = 71;
        private const int _useStock2Index = 72;
        private const int _optionGroup3IDIndex = 73;
        private const int _useStock3Index = 74;
        private const int _optionGroup4IDIndex = 75;
        private const int _useStock4Index = 76;
        private const int _optionGroup5IDIndex = 77;
        private const int _useStock5Index = 78;
        private const int _optionItem1IDIndex = 79;
        private const int _optionItem2IDIndex = 80;
        private const int _optionItem3IDIndex = 81;
        private const int _optionItem4IDIndex = 82;
        private const int _optionItem5IDIndex = 83;
        private const int _isRecurring = 84;
        private const int _recurringInterval = 85;
        private const int _recurringIntervalUnit = 86;
        private const int _recurringNumberOfCycles = 87;
        private const int _recurringNumberOfTrialCycles = 88;
        private const int _recurringTrialAmount = 89;
        private const int _metaKeyword = 90;
        private const int _metaDescription = 91;
        private const int _isAffiliate = 92;
        #endregion

        /// <summary>
        /// Set by the public entry points before any work starts, so the reported duration includes
        /// the purge in ImportProductPurgeAll.
        /// </summary>
        private DateTime _timeStart;
        private DateTime _timeEnd;
        /// <summary>
        /// Maps SKU to ProductID for deciding whether a row updates an existing product. It is
        /// replaced wholesale by ImportProductOverwrite, and products created during the run are
        /// never added to it.
        /// </summary>
        private Dictionary<String, String> _skuDatabase = new Dictionary<string, string>();
        /// <summary>
        /// Receives the SKU of each row that reached OverwriteProduceItem and returned without an
        /// exception, whether or not the save reported success.
        /// </summary>
        private ArrayList _importedSkuList = new ArrayList();
        /// <summary>
        /// Maps a saved ProductID to the raw pipe-separated related SKU text from its row. The IDs
        /// are resolved only after all rows, because a related SKU may belong to a product created
        /// by a later row.
        /// </summary>
        private Dictionary<string, string> _updateRelatedIDList = new Dictionary<string, string>();
        private Culture _culture;
        private IFileManager _fileManager;
        /// <summary>
        /// Created fresh at the start of every ImportProduct call; the validation branches, the
        /// parse error handler and the image helpers all record into it.
        /// </summary>
        private ProductImportStatus _status;
        /// <summary>
        /// Every store ordered by StoreID, loaded by both constructors; used to spread
        /// default-store prices and meta values to each store.
        /// </summary>
        private IList<Store> _storeList;
        /// <summary>
        /// Handed to the repository on create and update; filled with categories whose whole parent
        /// chain is enabled.
        /// </summary>
        private ArrayList _categoryVisibleIDList = new ArrayList();
        /// <summary>
        /// Leaf category IDs (no children, RootID not 0) that a row's category column may
        /// reference.
        /// </summary>
        private ArrayList _categoryIDList;
        private ArrayList _taxClassIDList;
        private ArrayList _departmentIDList;

        /// <summary>
        /// Filled by GetValidCategoryIDList and read by GetCategoryVisibleIDList, so the category
        /// list has to be built first. The second constructor never sets it.
        /// </summary>
        private DataTable _allCategoriesListTable;

        /// <summary>
        /// The lowest TaxClassID, substituted when the CSV tax class column says yes or true.
        /// </summary>
        private string _firstTaxClassID;
        /// <summary>
        /// The store chosen by the entry point; GetProductBySku uses it when looking up option rows
        /// by SKU.
        /// </summary>
        private string _selectedStoreID;
        /// <summary>
        /// Copy of the entry point's processImage flag, passed through to the repository create and
        /// update calls.
        /// </summary>
        private bool _processImage;

        /// <summary>
        /// Every pipe-separated ID must be a leaf category. For example, "12|15" passes only if
        /// both are in the list, while an empty cell yields no IDs and passes.
        /// </summary>
        private bool IsCategoryExist( string categoryIDs )
        {
            String[] categoryIDsArray = ConvertToCategoryIDs( categoryIDs );

            foreach ( String categoryID in categoryIDsArray )
            {
                if ( !_categoryIDList.Contains( categoryID ) )
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Same rule as IsCategoryExist but for leaf departments; an empty cell passes because the
        /// array is empty.
        /// </summary>
        private bool IsDepartmentExist( string departmentIDs )
        {
            String[] departmentIDArray = ConvertToCategoryIDs( departmentIDs );
            if ( departmentIDArray.Count() > 0 )
            {
                foreach ( String departmentID in departmentIDArray )
                {
                    if ( !_departmentIDList.Contains( departmentID ) )
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Accepts an empty value or one of yes, no, true, false, 0 (matched case-insensitively
        /// after trimming; the "" entry catches whitespace-only cells). Anything else must appear
        /// verbatim, untrimmed, in the tax class ID list, so " 3" fails even when "3" exists.
        /// </summary>
        private bool IsTaxClassExist( string taxClassID )
        {
            string[] blankTaxClassIDs;

            if ( String.IsNullOrEmpty( taxClassID ) )
                return true;

            blankTaxClassIDs = new string[]{ "" , "yes", "no", "true", "false", "0"};

            foreach ( string blankTaxClassID in blankTaxClassIDs )
            {
                if ( taxClassID.ToLower().Trim() == blankTaxClassID )
                    return true;
            }

            if ( _taxClassIDList.Contains( taxClassID ) )
                return true;
            else
                return false;
        }

        /// <summary>
        /// Checks the SKU map first. On a miss it queries the Product table directly, which also
        /// finds products created earlier in this run that the map does not hold. The caller treats
        /// a null or empty result as not found.
        /// </summary>
        private string GetRelatedProductIDBySku( String sku )
        {
            String relatedProductID = GetProductIDBySku( sku, false );
            if ( !String.IsNullOrEmpty( relatedProductID ) )
            {
                return relatedProductID;
            }
            else
            {
                const string dbCommand = "SELECT ProductID FROM Product WHERE SKU = @sku; ";
                DbParameter[] sqlParameter = { DataAccess.CreateParameterString( sku ) };
                return DataAccess.ExecuteScalar( dbCommand, sqlParameter );
            }
        }

        /// <summary>
        /// Maps the CSV tax class cell to a stored ID: yes or true become the lowest tax class ID,
        /// no, false or an empty cell become "0", and any other text is passed through unchanged.
        /// The match is case-insensitive but does not trim.
        /// </summary>
        private string ConvertToTaxClassID(string value)
        {
            if ( !String.IsNullOrEmpty( value ) )
            {
                switch ( value.ToLower() )
                {
                    case "yes":
                    case "true":
                        return _firstTaxClassID;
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
        /// Splits on '|' and trims each piece. Empty pieces are dropped before trimming, so " 4 ||
        /// 7" gives ["4","7"], but " | 5" gives ["", "5"], and the "" then fails the category and
        /// department checks.
        /// </summary>
        private string[] ConvertToCategoryIDs( string source )
        {
            string[] categoryIDs = source.Split( new Char[] { '|' }, StringSplitOptions.RemoveEmptyEntries );
            for ( int i = 0; i < categoryIDs.Length; i++ )
            {
                categoryIDs[i] = categoryIDs[i].Trim();
            }
            return categoryIDs;
        }

        /// <summary>
        /// Any integer is true when nonzero ("2" is true, "0" is false). Otherwise only yes or
        /// true, in any case, are true, and empty or other text is false. A null value would throw
        /// at ToLower.
        /// </summary>
        private bool ConvertToBool( string value )
        {
            int booleanFlag;

            if ( int.TryParse( value, out booleanFlag ) )
                return booleanFlag != 0; 

            switch ( value.ToLower() )
            {
                case "yes":
                case "true":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// For a new product (ID "0"), the meta values go to the default store "0" and also to the
        /// chosen store when one is given. For an existing product, a default-store update rewrites
        /// "0" and copies the keyword or description into each store whose meta still marks that
        /// field as using the default. A single-store update touches only that store.
        /// </summary>
        private Product SetProductMetaInformation( Product product, string storeID, string metaKeyword, string metaDescription )
        {
            if ( product.ProductID == "0" )
            {
                product.SetMetaInfo( "0", metaKeyword, metaDescription, true );

                if ( storeID != "0" )
                {
                    product.SetMetaInfo( storeID, metaKeyword, metaDescription, true );
                }
            }
            else
            {
                if ( storeID == "0" )
                {
                    product.SetMetaInfo( "0", metaKeyword, metaDescription );
                    foreach ( Store store in _storeList )
                    {
                        ProductMetaInformation tempUseDefaultMeta = product.GetMetaInformation( store.StoreID );
                        if ( tempUseDefaultMeta != null )
                        {
                            if ( tempUseDefaultMeta.UseDefaultMetaKeyword )
                            {
                                product.SetMetaKeyword( store.StoreID, metaKeyword );
                            }
                            if ( tempUseDefaultMeta.UseDefaultMetaDescription )
                            {
                                product.SetMetaDescription( store.StoreID, metaDescription );
                            }
                        }
                    }
                }
                else
                {
                    product.SetMetaInfo( storeID, metaKeyword, metaDescription, false, false );
                }
            }

            return product;
        }

        /// <summary>
        /// A new product gets the five CSV prices with every use-default flag set; that one
        /// ProductPrice instance is passed for the default store and for each store. An existing
        /// product merges the CSV prices through GetProductPrice. A chosen store updates only that
        /// store. Store "0" updates the default with all flags forced on, then recomputes each
        /// store against the default store view.
        /// </summary>
        private Product SetProductPrice( Product product, string storeID, ProductPrice csvPrice )
        {
            if ( product.ProductID == "0" )
            {
                ProductPrice newProductPrice = new ProductPrice();

                newProductPrice.Price = csvPrice.Price;
                newProductPrice.RetailPrice = csvPrice.RetailPrice;
                newProductPrice.WholesalePrice = csvPrice.WholesalePrice;
                newProductPrice.WholesalePrice2 = csvPrice.WholesalePrice2;
                newProductPrice.WholesalePrice3 = csvPrice.WholesalePrice3;

                newProductPrice = SetUseAllDefaultValue( newProductPrice );

                // The default store entry is written before the per-store loop.
                product.SetPrice( Store.Null.StoreID, newProductPrice ); //Set new price for default store

                foreach ( Store store in _storeList )
                {
                    product.SetPrice( store.StoreID, newProductPrice );
                }
            }
            else
            {
                ProductPrice tempProductPrice = GetProductPrice(product, storeID, storeID, csvPrice, true );

                if ( storeID != "0" ) //Update only selected store
                {
                    product.SetPrice( storeID, tempProductPrice );
                }
                else //Update default store and all store
                {
                    // Forcing the flags on for the default entry, before the loop below recomputes
                    // each store's price from its own stored flags.
                    tempProductPrice = SetUseAllDefaultValue( tempProductPrice );

                    product.SetPrice( storeID, tempProductPrice ); //Set new price for default store

                    foreach ( Store store in _storeList )
                    {
                        product.SetPrice( store.StoreID, GetProductPrice( product, store.StoreID, Store.Null.StoreID, csvPrice, false ) );
                    }
                }
            }

            return product;
        }

        /// <summary>
        /// Mutates and returns the same instance with all five use-default flags set.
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
        /// A single-store update always passes false as the entered use-default value, so that
        /// store ends up with its own values; otherwise the flag currently stored for the field is
        /// passed on.
        /// </summary>
        private bool IsUseDefaultValue( bool isUpdateOneStore, bool enteredUseDefault )
        {
            if ( isUpdateOneStore )
                return false;
            else
                return enteredUseDefault;
        }

        /// <summary>
        /// Starts from the product's stored price for storeID and the default store's price. For
        /// each of the five fields it lets ProductPrice.VerifyPrice choose the resulting value and
        /// return the field's new use-default flag through isUseDefaultValue. Each flag is written
        /// back right after its own call, because the same out variable is reused by the next
        /// field.
        /// </summary>
        private ProductPrice GetProductPrice( Product product, string storeID, string storeViewID, ProductPrice csvPrice, bool isUpdateSelectedStore )
        {
            bool isUseDefaultValue;
            ProductPrice tempProductPrice = product.GetProductPrice(storeID);
            ProductPrice defaultStoreProductPrice = product.GetProductPrice(Store.Null.StoreID);

            tempProductPrice.Price = ProductPrice.VerifyPrice( storeID, storeViewID, csvPrice.Price, defaultStoreProductPrice.Price,
                tempProductPrice.Price, tempProductPrice.UseDefaultPrice, IsUseDefaultValue( isUpdateSelectedStore, tempProductPrice.UseDefaultPrice ), out isUseDefaultValue );
            tempProductPrice.UseDefaultPrice = isUseDefaultValue;
            
            tempProductPrice.RetailPrice = ProductPrice.VerifyPrice( storeID, storeViewID, csvPrice.RetailPrice,
                defaultStoreProductPrice.RetailPrice, tempProductPrice.RetailPrice, tempProductPrice.UseDefaultRetailPrice,
                IsUseDefaultValue( isUpdateSelectedStore, tempProductPrice.UseDefaultRetailPrice ), out isUseDefaultValue );
            tempProductPrice.UseDefaultRetailPrice = isUseDefaultValue;

            tempProductPrice.WholesalePrice = ProductPrice.VerifyPrice( storeID, storeViewID, csvPrice.WholesalePrice, defaultStoreProductPrice.WholesalePrice,
                tempProductPrice.WholesalePrice, tempProductPrice.UseDefaultWholeSalePrice, IsUseDefaultValue( isUpdateSelectedStore, tempProductPrice.UseDefaultWholeSalePrice ), out isUseDefaultValue );
            tempProductPrice.UseDefaultWholeSalePrice = isUseDefaultValue;

            tempProductPrice.WholesalePrice2 = ProductPrice.VerifyPrice( storeID, storeViewID, csvPrice.WholesalePrice2, defaultStoreProductPrice.WholesalePrice2,
                tempProductPrice.WholesalePrice2, tempProductPrice.UseDefaultWholeSalePrice2, IsUseDefaultValue( isUpdateSelectedStore, tempProductPrice.UseDefaultWholeSalePrice2 ), out isUseDefaultValue );
            tempProductPrice.UseDefaultWholeSalePrice2 = isUseDefaultValue;

            tempProductPrice.WholesalePrice3 = ProductPrice.VerifyPrice( storeID, storeViewID, csvPrice.WholesalePrice3, defaultStoreProductPrice.WholesalePrice3,
                tempProductPrice.WholesalePrice3, tempProductPrice.UseDefaultWholeSalePrice3, IsUseDefaultValue( isUpdateSelectedStore, tempProductPrice.UseDefaultWholeSalePrice3 ), out isUseDefaultValue );
            tempProductPrice.UseDefaultWholeSalePrice3 = isUseDefaultValue;

            return tempProductPrice;
        }

        /// <summary>
        /// A missing key yields a new ProductPrice instead of throwing.
        /// </summary>
        private ProductPrice GetProductPriceInDict(string key, Dictionary<string, ProductPrice> priceDict)
        {
            if ( priceDict.ContainsKey( key ) )
                return priceDict[key];
            else
                return new ProductPrice();
        }

        /// <summary>
        /// Same per-field merge as the overload above, but the stored and default-store prices come
        /// from priceDict. A store absent from the dictionary starts from a new ProductPrice.
        /// </summary>
        private ProductPrice GetProductPrice( Product product, string storeID, string storeViewID, ProductPrice csvPrice, bool isUpdateSelectedStore, Dictionary<string, ProductPrice> priceDict )
        {
            bool isUseDefaultValue;
            ProductPrice tempProductPrice = GetProductPriceInDict( storeID, priceDict );
            ProductPrice defaultStoreProductPrice = GetProductPriceInDict( Store.Null.StoreID, priceDict );

            tempProductPrice.Price = ProductPrice.VerifyPrice( storeID, storeViewID, csvPrice.Price, defaultStoreProductPrice.Price,
                tempProductPrice.Price, tempProductPrice.UseDefaultPrice, IsUseDefaultValue( isUpdateSelectedStore, tempProductPrice.UseDefaultPrice ), out isUseDefaultValue );
            tempProductPrice.UseDefaultPrice = isUseDefaultValue;
            
            tempProductPrice.RetailPrice = ProductPrice.VerifyPrice( storeID, storeViewID, csvPrice.RetailPrice,
                defaultStoreProductPrice.RetailPrice, tempProductPrice.RetailPrice, tempProductPrice.UseDefaultRetailPrice,
                IsUseDefaultValue( isUpdateSelectedStore, tempProductPrice.UseDefaultRetailPrice ), out isUseDefaultValue );
            tempProductPrice.UseDefaultRetailPrice = isUseDefaultValue;

            tempProductPrice.WholesalePrice = ProductPrice.VerifyPrice( storeID, storeViewID, csvPrice.WholesalePrice, defaultStoreProductPrice.WholesalePrice,
                tempProductPrice.WholesalePrice, tempProductPrice.UseDefaultWholeSalePrice, IsUseDefaultValue( isUpdateSelectedStore, tempProductPrice.UseDefaultWholeSalePrice ), out isUseDefaultValue );
            tempProductPrice.UseDefaultWholeSalePrice = isUseDefaultValue;

            tempProductPrice.WholesalePrice2 = ProductPrice.VerifyPrice( storeID, storeViewID, csvPrice.WholesalePrice2, defaultStoreProductPrice.WholesalePrice2,
                tempProductPrice.WholesalePrice2, tempProductPrice.UseDefaultWholeSalePrice2, IsUseDefaultValue( isUpdateSelectedStore, tempProductPrice.UseDefaultWholeSalePrice2 ), out isUseDefaultValue );
            tempProductPrice.UseDefaultWholeSalePrice2 = isUseDefaultValue;

            tempProductPrice.WholesalePrice3 = ProductPrice.VerifyPrice( storeID, storeViewID, csvPrice.WholesalePrice3, defaultStoreProductPrice.WholesalePrice3,
                tempProductPrice.WholesalePrice3, tempProductPrice.UseDefaultWholeSalePrice3, IsUseDefaultValue( isUpdateSelectedStore, tempProductPrice.UseDefaultWholeSalePrice3 ), out isUseDefaultValue );
            tempProductPrice.UseDefaultWholeSalePrice3 = isUseDefaultValue;

            return tempProductPrice;
        }

        /// <summary>
        /// Collects the ID of every tax class, ordered by TaxClassID, for IsTaxClassExist.
        /// </summary>
        private ArrayList GetTaxClassIDList()
        {
            ArrayList taxClassArrayList = new ArrayList();
            IList<TaxClass> taxClassList = DataAccessContext.TaxClassRepository.GetAll( "TaxClassID" );
            foreach ( TaxClass taxClass in taxClassList )
            {
                string taxClassID = taxClass.TaxClassID;
                taxClassArrayList.Add( taxClassID );
            }
            return taxClassArrayList;
        }

        /// <summary>
        /// Needs _allCategoriesListTable already loaded. It runs one query per category plus one
        /// per ancestor, through CheckParentCategoryVisibility.
        /// </summary>
        private ArrayList GetCategoryVisibleIDList()
        {
            ArrayList enabledListArrayList = new ArrayList();
            foreach ( DataRow dr in _allCategoriesListTable.Rows )
            {
                string categoryID = dr["CategoryID"].ToString();
                if ( CheckParentCategoryVisibility( categoryID ) )
                    enabledListArrayList.Add( categoryID );
            }
            return enabledListArrayList;
        }

        /// <summary>
        /// Check if category and its parents are visible
        /// </summary>
        private bool CheckParentCategoryVisibility( string categoryID )
        {
            // "0" is the parent value of a top-level category, and treating it as visible ends the
            // recursion.
            if ( categoryID == "0" )
                return true;

            const string dbCommand = "SELECT * FROM Category WHERE Category.CategoryID = @CategoryID; ";
            DbParameter[] sqlParameter = { DataAccess.CreateParameterString( categoryID ) };
            DataTable dt = DataAccess.ExecuteSelect( dbCommand, sqlParameter );

            // A category ID with no row counts as not visible.
            if ( dt.Rows.Count == 0 )
            {
                return false;
            }

            if ( !ConvertUtilities.ToBoolean( dt.Rows[0]["IsEnabled"].ToString() ) )
            {
                return false;
            }

            // The category itself is enabled at this point; with no parent, the chain ends here.
            // Otherwise the parent is checked the same way. For example, enabled category 9 under
            // disabled category 4 gives false.
            if ( dt.Rows[0]["ParentCategoryID"].ToString() == "0" )
            {
                return ConvertUtilities.ToBoolean( dt.Rows[0]["IsEnabled"].ToString() );
            }
            else
            {
                return CheckParentCategoryVisibility( dt.Rows[0]["ParentCategoryID"].ToString() );
            }
        }

        /// <summary>
        /// Walks the ten image slots in column order. With isSkipImage, a file already present by
        /// name in the large folder is reused rather than copied again; otherwise it is always
        /// copied. The first slot that processes successfully also supplies the secondary image.
        /// Any failure returns false at once, leaving later slots unprocessed, so SaveProductItem
        /// returns before saving.
        /// </summary>
        private bool AddProductImage( Product product, CsvReader csv, bool isSkipImage )
        {
            int currentimage;
            bool isFirstImage = false;

            // currentimage takes 30, 33, ..., 57, the path column of each image triplet.
            for ( currentimage = _largeImage1; currentimage <= _largeImage10; currentimage += 3 )
            {
                string largeImagePath;

                if ( !String.IsNullOrEmpty( csv[currentimage] ) )
                {
                    if ( isSkipImage )
                    {
                        if ( !ProductImageFile.IsImageInLargeDirectory( _fileManager, Path.GetFileName( csv[currentimage].ToString() ) ) )
                        {
                            // Image is Found but not in Large directory, copy the file to Large directory
                            largeImagePath = ProductImageFile.CopyToLargeImageFolder( _fileManager, csv[currentimage].ToString() );
                        }
                        else
                        {
                            // Image is Found and in Large directory
                            largeImagePath = "Images/Products/Large/" + Path.GetFileName( csv[currentimage].ToString() );
                        }

                    }
                    else
                    {
                        largeImagePath = ProductImageFile.CopyToLargeImageFolder( _fileManager, csv[currentimage].ToString() );
                    }

                    // For example, if slot 1 is empty and slot 2 is set, slot 2 is the first added
                    // image and also provides the secondary image.
                    if ( SaveRegularAndThumbnail( largeImagePath, product, currentimage, csv, isSkipImage ) )
                    {
                        if ( !isFirstImage )
                        {
                            if ( SaveSecondaryImage( largeImagePath, product ) )
                                isFirstImage = true;
                            else
                                return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Resolves the relative path through GetPathWithTilde and the file manager. Any failure,
        /// such as a missing or non-image file, returns null, which the callers record as an image
        /// process error.
        /// </summary>
        private Image GetImageFromLocal( string imageFilePath )
        {
            try
            {
                // The image is copied, so it does not depend on the stream after it closes.
                string fullPath = _fileManager.GetFullPath( GetPathWithTilde( imageFilePath ) );
                using ( FileStream fileReader = new FileStream( fullPath, FileMode.Open, FileAccess.Read ) )
                using ( Image source = Image.FromStream( fileReader ) )
                {
                    return new Bitmap( source );
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reloads the large image and writes the secondary variant, storing its path on the
        /// product. A null image is recorded and returns false, stopping AddProductImage.
        /// </summary>
        private bool SaveSecondaryImage( string largeFilePath, Product product )
        {
            using ( Image largeImage = GetImageFromLocal( largeFilePath ) )
            {
                if ( largeImage == null )
                {
                    _status.AddImageProcessError( largeFilePath );
                    return false;
                }
                using ( ProductImageFile productImageFile = new ProductImageFile( _fileManager, Path.GetFileName( largeFilePath ), largeImage ) )
                {
                    productImageFile.SaveSecondary();
                    product.ImageSecondary = productImageFile.SecondaryFilePath;
                }
            }
            return true;
        }

        /// <summary>
        /// Trims and ensures a "~/" prefix: "Images/a.jpg" becomes "~/Images/a.jpg", and " ~/b.png
        /// " becomes "~/b.png".
        /// </summary>
        private string GetPathWithTilde( string relativePath )
        {
            if ( relativePath.Trim().StartsWith( "~/" ) )
                return relativePath.Trim();
            else
                return "~/" + relativePath.Trim();
        }

        /// <summary>
        /// Checked before any processing so that a row naming a missing file is rejected as an
        /// upload error before a product is touched. Empty slots are ignored.
        /// </summary>
        private bool IsImageExists( CsvReader csv )
        {
            int i;
            for ( i = _largeImage1; i <= _largeImage10; i += 3 )
            {
                if ( !String.IsNullOrEmpty( csv[i] ) )
                {
                    if ( !_fileManager.Exists( GetPathWithTilde( csv[i] ) ) )
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// With isSkipImage, the regular and thumbnail variants are written only when no file of
        /// that name exists in their folders; otherwise both are regenerated.
        /// </summary>
        private bool SaveRegularAndThumbnail( string largeFilePath, Product product, int currentimage, CsvReader csv, bool isSkipImage )
        {
            using ( Image largeImage = GetImageFromLocal( largeFilePath ) )
            {
                if ( largeImage == null )
                {
                    _status.AddImageProcessError( largeFilePath );
                    return false;
                }
                using ( ProductImageFile productImageFile = new ProductImageFile( _fileManager, Path.GetFileName( largeFilePath ), largeImage ) )
                {
                    if ( isSkipImage )
                    {
                        if ( !ProductImageFile.IsImageInRegularDirectory( _fileManager, Path.GetFileName( largeFilePath ) ) )
                        {
                            productImageFile.SaveRegular();
                        }
                        if ( !ProductImageFile.IsImageInThumbnailDirectory( _fileManager, Path.GetFileName( largeFilePath ) ) )
                        {
                            productImageFile.SaveThumbnail();
                        }
                    }
                    else
                    {
                        productImageFile.SaveRegular();
                        productImageFile.SaveThumbnail();
                    }

                    bool isZoom = false;
                    bool isEnlarge = false;

                    // Zoom and enlarge come from the two columns after the image path; a null cell
                    // leaves the flag false.
                    if ( csv[currentimage + 1] != null )
                    {
                        isZoom = ConvertToBool( csv[currentimage + 1] );
                    }
                    if ( csv[currentimage + 2] != null )
                    {
                        isEnlarge = ConvertToBool( csv[currentimage + 2] );
                    }

                    ProductImage newImage = new ProductImage();
                    newImage.RegularImage = productImageFile.RegularFilePath;
                    newImage.LargeImage = largeFilePath;
                    newImage.ThumbnailImage = productImageFile.ThumbnailFilePath;
                    newImage.IsZoom = isZoom;
                    newImage.IsEnlarge = isEnlarge;
                    // SortOrder is the number of images already added, so the order follows the
                    // slot order from 0. For example, the third image added gets 2.
                    newImage.SortOrder = product.ProductImages.Count;
                    
                    product.ProductImages.Add( newImage );
                }
            }
            return true;
        }

        /// <summary>
        /// Finds or creates the product for the row's SKU, fills and saves it, then records the
        /// SKU. An exception skips the recording and reaches ImportProduct's per-row handler.
        /// </summary>
        private bool OverwriteProduceItem( CsvReader csv, bool processImage, bool isSkipImage, string storeID )
        {
            bool temp = false;
            String sku = csv[_skuIndex].ToString();

            Product product = GetProductBySku( sku, storeID, ConvertToBool( csv[_useOptionIndex] ) );
            temp = SaveProductItem( product, csv, processImage, isSkipImage, storeID );

            _importedSkuList.Add( sku );

            return temp;
        }

        /// <summary>
        /// A SKU in the map loads the full existing product for storeID. Otherwise, for option
        /// rows, the product is looked up by SKU in the selected store, so a later row repeating
        /// the SKU adds its stock combination to the product an earlier row created. Anything else
        /// becomes a new Product.
        /// </summary>
        private Product GetProductBySku( String sku, string storeID, bool isUseOption )
        {
            String productID = GetProductIDBySku( sku, isUseOption );
            if ( !String.IsNullOrEmpty( productID ) )
            {
                return DataAccessContext.ProductRepository.GetOneLargeProduct( _culture, productID, storeID );
            }

            if ( isUseOption )
            {

                Product returnProduct = DataAccessContext.ProductRepository.GetOneBySku( _culture, _selectedStoreID, sku );
                if ( returnProduct != Product.Null )
                {
                    return returnProduct;
                }
            }

            return new Product( _culture );
        }

        /// <summary>
        /// Returns an empty string when the SKU is not in the map, which callers read as no
        /// existing product.
        /// </summary>
        private String GetProductIDBySku( String sku, bool isUseOption )
        {
            if ( _skuDatabase.ContainsKey( sku ) )
            {
                return _skuDatabase[sku];
            }

            return String.Empty;
        }

        /// <summary>
        /// Copies the row onto the product, then applies meta, per-store prices, options or plain
        /// stock, images and recurring terms, in that order, before saving. An image failure
        /// returns false before the save, so nothing from that row is written. The related SKU text
        /// is recorded with the saved ProductID, which for a new product is the ID assigned on
        /// creation.
        /// </summary>
        private bool SaveProductItem( Product product, CsvReader csv, bool processImage,
            bool isSkipImage, string storeID )
        {
            String sku = csv[_skuIndex].ToString();
            // Merchant rating and discount group are not CSV columns, so the loaded product's
            // values are kept; an empty discount group becomes "0".
            double merchantRating = product.MerchantRating;
            string discountGroupID = String.IsNullOrEmpty( product.DiscountGroupID ) ? "0" : product.DiscountGroupID;

            product.Name = csv[_nameIndex];
            product.ShortDescription = csv[_shortDescriptionIndex];
            product.LongDescription = csv[_longDescriptionIndex];
            product.Sku = sku;
            product.Model = csv[_modelIndex];
            product.Weight = csv[_weightIndex].ToString().ToDouble();
            product.Manufacturer = csv[_manufacturerIndex];
            product.Keywords = csv[_keywordsIndex];
            product.Other1 = csv[_other1Index];
            product.Other2 = csv[_other2Index];
            product.Other3 = csv[_other3Index];
            product.Other4 = csv[_other4Index];
            product.Other5 = csv[_other5Index];
            product.IsTodaySpecial = ConvertToBool( csv[_isTodaySpecialIndex] );
            product.IsDownloadable = ConvertToBool( csv[_isDownloadableIndex] );
            product.DownloadPath = csv[_downloadPathIndex];
            product.IsEnabled = ConvertToBool( csv[_isEnabledIndex] );
            product.RelatedProducts = csv[_relatedProducts];
            product.MerchantRating = merchantRating;
            product.DiscountGroupID = discountGroupID;
            product.IsFixedPrice = true;
            product.ManufacturerPartNumber = csv[_manufacturerPartNumber];
            product.Upc = csv[_upc];
            product.TaxClassID = ConvertToTaxClassID( csv[_taxClassID] );
            product.UseInventory = ConvertToBool( csv[_useInventory] );
            product.IsRecurring = ConvertToBool( csv[_isRecurring] );
            product.IsAffiliate = ConvertToBool( csv[_isAffiliate] );
            product.FreeShippingCost = ConvertToBool( csv[_isFreeShippingCost] );
            product.CategoryIDs = ConvertToCategoryIDs( csv[_categoryIDIndex] );
            product.DepartmentIDs = ConvertToCategoryIDs( csv[_departmentIDIndex] );

            // Meta and prices depend on whether the product is new (ProductID "0") and on which
            // store is targeted.
            product = SetProductMetaInformation( product, storeID, csv[_metaKeyword], csv[_metaDescription] );

            ProductPrice csvPrice = new ProductPrice();
            csvPrice.Price = csv[_priceIndex].ToString().ToDecimal();
            csvPrice.RetailPrice = csv[_retailPriceIndex].ToString().ToDecimal();
            csvPrice.WholesalePrice = csv[_wholesalePrice1Index].ToString().ToDecimal();
            csvPrice.WholesalePrice2 = csv[_wholesalePrice2Index].ToString().ToDecimal();
            csvPrice.WholesalePrice3 = csv[_wholesalePrice3Index].ToString().ToDecimal();

            product = SetProductPrice( product, storeID, csvPrice );

            // Option rows add option groups and a stock entry for the row's item combination;
            // other rows set a single stock figure.
            if ( ConvertToBool( csv[_useOptionIndex] ) )
            {
                CreateOptionAndStock( product, csv );
            }
            else
            {
                product.SetStockWithNoOption( ConvertUtilities.ToInt32( csv[_stockIndex].ToString() ) );
            }
            
            if ( processImage )
            {
                try
                {
                    // Cleared first so re-importing an existing product replaces its image list
                    // instead of appending to it.
                    product.ProductImages.Clear();
                    if ( !AddProductImage( product, csv, isSkipImage ) )
                    {
                        return false;
                    }
                }
                catch
                {
                    throw;
                }
            }

            // Convert.ToInt32 throws on an empty or non-numeric cell, which ImportProduct records
            // as an other error for the row; only the interval and cycle count are validated
            // beforehand.
            if ( product.IsRecurring )
            {
                ProductRecurring recurring = new ProductRecurring();

                recurring.RecurringInterval = ConvertUtilities.ToInt32( csv[_recurringInterval] );

                recurring.RecurringIntervalUnit = Convert.ToString( csv[_recurringIntervalUnit] );

                recurring.RecurringNumberOfCycles = Convert.ToInt32( csv[_recurringNumberOfCycles] );

                recurring.RecurringNumberOfTrialCycles = Convert.ToInt32( csv[_recurringNumberOfTrialCycles] );

                recurring.RecurringTrialAmount = ConvertUtilities.ToDecimal( csv[_recurringTrialAmount] );

                product.ProductRecurring = recurring;
            }

            // The repository's returned product replaces the local one, so the ProductID used
            // below reflects the save.
            product = SaveProduct( product, csv );

            // Keyed by ProductID, so a later row for the same product replaces the related text of
            // an earlier one.
            if( !String.IsNullOrEmpty( product.RelatedProducts ) )
                _updateRelatedIDList[product.ProductID] = product.RelatedProducts;
            
            return true;
        }

        /// <summary>
        /// ProductID "0" means create, with a locale built from the row; any other ID means update.
        /// Both receive the visible category list, the run's image flag and the row's use-option
        /// flag.
        /// </summary>
        private Product SaveProduct( Product product, CsvReader csv )
        {
            Product result;
            if ( product.ProductID == "0" )
                result = DataAccessContext.ProductRepository.CreateLargeProductItem( product, GetLocale( csv ), 
                    _categoryVisibleIDList, _processImage, ConvertToBool( csv[_useOptionIndex] ) );
            else
                result = DataAccessContext.ProductRepository.UpdateLargeProductItem( product, 
                    _categoryVisibleIDList, _processImage, ConvertToBool( csv[_useOptionIndex] ) );
            return result;
        }

        /// <summary>
        /// The name and descriptions for the importer's culture, taken from the same columns as the
        /// product fields.
        /// </summary>
        private ProductLocale GetLocale( CsvReader csv )
        {
            ProductLocale tempLocale = new ProductLocale();
            tempLocale.CultureID = _culture.CultureID;
            tempLocale.Name = csv[_nameIndex];
            tempLocale.ShortDescription = csv[_shortDescriptionIndex];
            tempLocale.LongDescription = csv[_longDescriptionIndex];

            return tempLocale;
        }

        private bool IsHasOptionItemInList( IList<OptionItem> optionItemLists, string optionItemID )
        {
            foreach ( OptionItem optionItem in optionItemLists )
            {
                if ( optionItem.OptionItemID == optionItemID )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only option rows are checked. For each of the five group slots with an ID, the group
        /// must have at least one option item. If its use-stock flag is set, the row must use
        /// inventory and the slot's option item column must name an item of that group; if not,
        /// that column must be empty.
        /// </summary>
        private bool CheckOptions( CsvReader csv )
        {
            if ( ConvertToBool( csv[_useOptionIndex] ) )
            {
                int optionItemCsvIndex = 1;
                int i;

                for ( i = _optionGroup1IDIndex; i <= _optionGroup5IDIndex; i += 2 )
                {
                    if ( !String.IsNullOrEmpty( csv[i] ) )
                    {
                        IList<OptionItem> optionItemLists = DataAccessContext.OptionItemRepository.GetByOptionGroupID( _culture, csv[i] );

                        if ( optionItemLists.Count > 0 )
                        {
                            if ( ConvertToBool( csv[i + 1] ) )
                            {
                                if ( !ConvertToBool( csv[_useInventory] ) )
                                    return false;
                                // The option item column is i + (11 - n) for slot n: slot 1 gives
                                // 69 + 10 = 79, slot 2 gives 71 + 9 = 80, and slot 5 gives 77 + 6
                                // = 83.
                                if ( !IsHasOptionItemInList( optionItemLists, String.Format( "{0}", csv[i + ( _stockIndex - optionItemCsvIndex )] ) ) )
                                    return false;
                            }
                            else
                            {
                                if ( !String.IsNullOrEmpty( csv[i + ( _stockIndex - optionItemCsvIndex )] ) )
                                    return false;
                            }
                        }
                        else
                            return false;
                    }

                    // Incremented for empty slots as well, so the column mapping stays aligned
                    // with the slot position.
                    optionItemCsvIndex++;
                }
            }

            return true;
        }

        /// <summary>
        /// A recurring product may not also be a gift certificate or downloadable.
        /// </summary>
        private bool CheckRecurringGiftDownload( CsvReader csv )
        {
            if ( ConvertToBool( csv[_isRecurring] ) )
            {
                if ( ConvertToBool( csv[_isGiftCertificate] ) || ConvertToBool( csv[_isDownloadableIndex] ) )
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A recurring row needs a positive interval and a positive number of cycles; an unparsable
        /// value counts as not positive only if ConvertUtilities yields zero or less for it.
        /// </summary>
        private bool CheckRecurringIntervalCycles( CsvReader csv )
        {
            if ( ConvertToBool( csv[_isRecurring] ) )
            {
                if ( ConvertUtilities.ToInt32( csv[_recurringInterval] ) <= 0 )
                    return false;

                if ( ConvertUtilities.ToInt32( csv[_recurringNumberOfCycles] ) <= 0 )
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The match is exact and case-sensitive, so "day" or "Days" is rejected.
        /// </summary>
        private bool CheckRecurringIntervalUnit( CsvReader csv )
        {
            if ( ConvertToBool( csv[_isRecurring] ) )
            {
                string recurringIntervalUnit = csv[_recurringIntervalUnit];

                switch ( recurringIntervalUnit )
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

            return true;
        }

        /// <summary>
        /// An empty group ID is skipped, so only the filled slots become groups on the product.
        /// </summary>
        private void CreateOptionGroup( Product product,
            string optionGroupID, string useStock )
        {
            if ( !String.IsNullOrEmpty( optionGroupID ) )
            {
                OptionGroup optionGroup = DataAccessContext.OptionGroupRepository.GetOne( _culture, optionGroupID );
                product.AddOptionGroup( optionGroup, ConvertToBool( useStock ) );
            }
        }

        /// <summary>
        /// Space-separated option item IDs become the stock key, so "5 9" gives ["5","9"]. When
        /// either the IDs or the stock cell is empty, the stock is set with an empty key.
        /// </summary>
        private void CreateStock( Product product, string optionItemID, string stockItem, bool stockEnabled )
        {
            if ( !String.IsNullOrEmpty( optionItemID ) && !String.IsNullOrEmpty( stockItem ) )
            {
                string[] optionItemIDs = optionItemID.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );

                product.SetStock( ConvertUtilities.ToInt32( stockItem ), optionItemIDs );
            }
            else
            {
                product.SetStock( ConvertUtilities.ToInt32( stockItem ), new string[] { } );
            }
        }

        /// <summary>
        /// Joins the five option item cells with spaces and trims the ends. For example, "5", "",
        /// "9", "", "" gives "5  9", and the split in CreateStock drops the empty piece.
        /// </summary>
        private string GetFormatOptionItemID( CsvReader csv )
        {
            return String.Format( "{0} {1} {2} {3} {4}", csv[_optionItem1IDIndex], csv[_optionItem2IDIndex], csv[_optionItem3IDIndex], csv[_optionItem4IDIndex], csv[_optionItem5IDIndex] ).Trim();
        }

        /// <summary>
        /// An empty slot is always valid; otherwise the product must already have a group with the
        /// same ID and the same use-stock flag.
        /// </summary>
        private bool IsOptionGroupValid( string optionGroupID, string useStock, Product product )
        {
            if ( String.IsNullOrEmpty( optionGroupID ) )
                return true;

            foreach ( ProductOptionGroup productOptionGroup in product.ProductOptionGroups )
            {
                if ( productOptionGroup.OptionGroupID == optionGroupID &&
                    productOptionGroup.UseStock == ConvertToBool( useStock ) )
                {
                    return true;
                }
            }
            return false;
        }

        private void AssertOptionGroupsAreSame( Product product, CsvReader csv )
        {
            if ( !( IsOptionGroupValid( csv[_optionGroup1IDIndex], csv[_useStock1Index], product ) &&
                IsOptionGroupValid( csv[_optionGroup2IDIndex], csv[_useStock2Index], product ) &&
                IsOptionGroupValid( csv[_optionGroup3IDIndex], csv[_useStock3Index], product ) &&
                IsOptionGroupValid( csv[_optionGroup4IDIndex], csv[_useStock4Index], product ) &&
                IsOptionGroupValid( csv[_optionGroup5IDIndex], csv[_useStock5Index], product ) )
                )
            {
                // Thrown rather than returned, so ImportProduct's per-row handler reports it as an
                // other error and moves to the next row.
                throw new DomainException( "OptionGroup[X]ID or UseStock[X]Index does not match with values of the same product on another row" );
            }
        }

        /// <summary>
        /// The first row for a product defines its option groups; later rows for the same product
        /// must repeat the same groups and flags, and each row then adds the stock for its own
        /// option item combination.
        /// </summary>
        private void CreateOptionAndStock( Product product, CsvReader csv )
        {
            if ( product.ProductOptionGroups.Count == 0 )
            {
                CreateOptionGroup( product, csv[_optionGroup1IDIndex], csv[_useStock1Index] );
                CreateOptionGroup( product, csv[_optionGroup2IDIndex], csv[_useStock2Index] );
                CreateOptionGroup( product, csv[_optionGroup3IDIndex], csv[_useStock3Index] );
                CreateOptionGroup( product, csv[_optionGroup4IDIndex], csv[_useStock4Index] );
                CreateOptionGroup( product, csv[_optionGroup5IDIndex], csv[_useStock5Index] );
            }
            else
            {
                AssertOptionGroupsAreSame( product, csv );
            }

            CreateStock( product, GetFormatOptionItemID( csv ), csv[_stockIndex].ToString(), true );
        }

        /// <summary>
        /// Counts malformed CSV content as one general error; no row number is recorded.
        /// </summary>
        private void ParseErrorHandler( object sender, ParseErrorEventArgs e )
        {
            _status.AddError();
        }

        /// <summary>
        /// A Unicode byte order mark selects UTF-16 little-endian, and otherwise the system default
        /// encoding is used. The first line is read as the header, and missing trailing fields
        /// become empty strings, so column access on short records does not fail. The reader is
        /// returned through the out parameter so the caller can dispose it.
        /// </summary>
        private CsvReader CreateCsvReader( string relativePath, out TextReader reader )
        {
            Encoding encoding;
            if ( _fileManager.ContainsUnicodeBom( relativePath ) )
                encoding = Encoding.Unicode;
            else
                encoding = Encoding.Default;

            reader = _fileManager.CreateTextReader( relativePath, encoding );

            CsvReader csv = new CsvReader( reader, true );
            csv.MissingFieldAction = MissingFieldAction.ReplaceByEmpty;
            csv.ParseError += new EventHandler<ParseErrorEventArgs>( ParseErrorHandler );
            return csv;
        }

        /// <summary>
        /// Keeps departments with a nonzero RootID and no child departments; this issues one count
        /// query per candidate department.
        /// </summary>
        private ArrayList GetValidDepartmentIDList()
        {
            ArrayList result = new ArrayList();
            const string dBCommand = "SELECT DepartmentID, RootID FROM Department WHERE RootID != 0 ; ";

            DataTable productTable = DataAccess.ExecuteSelect( dBCommand );

            if ( productTable.Rows.Count > 0 )
            {
                foreach ( DataRow dr in productTable.Rows )
                {
                    string departmentID = dr["DepartmentID"].ToString();

                    if ( IsLeafDepartment( departmentID ) )
                        result.Add( departmentID );
                }
            }

            return result;
        }

        /// <summary>
        /// A department with no children counts as a leaf; int.Parse relies on COUNT(*) always
        /// returning a number.
        /// </summary>
        private bool IsLeafDepartment( string departmentID )
        {
            const string dbCommand = "SELECT COUNT(*) FROM Department WHERE ParentDepartmentID = @ParentDepartmentID; ";
            string result;

            DbParameter[] sqlParameter = { DataAccess.CreateParameterString( departmentID ) };
            result = DataAccess.ExecuteScalar( dbCommand, sqlParameter );

            return int.Parse( result ) == 0;
        }

        /// <summary>
        /// Also stores the queried category table in _allCategoriesListTable for the later
        /// visibility pass.
        /// </summary>
        private ArrayList GetValidCategoryIDList()
        {
            ArrayList result = new ArrayList();
            
            _allCategoriesListTable = DataAccess.ExecuteSelect( "SELECT CategoryID, RootID FROM Category WHERE RootID != 0 ; " );
            if ( _allCategoriesListTable.Rows.Count > 0 )
            {
                foreach ( DataRow dr in _allCategoriesListTable.Rows )
                {
                    string categoryID = dr["CategoryID"].ToString();

                    if ( IsLeafCategory( categoryID ) )
                        result.Add( categoryID );
                }
            }
            return result;
        }

        /// <summary>
        /// A category with no children counts as a leaf.
        /// </summary>
        private bool IsLeafCategory( string categoryID )
        {
            const string dbCommand = "SELECT COUNT(*) FROM Category WHERE ParentCategoryID = @ParentCategoryID; ";
            string result;

            DbParameter[] sqlParameter = { DataAccess.CreateParameterString( categoryID ) };
            result = DataAccess.ExecuteScalar( dbCommand, sqlParameter );

            return int.Parse( result ) == 0;
        }

        /// <summary>
        /// Builds a SKU to ProductID map from every product; when several products share a SKU, the
        /// first row returned wins.
        /// </summary>
        private Dictionary<String, String> GetProductIDAndSku()
        {
            Dictionary<String, String> result = new Dictionary<string, string>();

            DataTable dataTable = DataAccess.ExecuteSelect( "Select ProductID, Sku from Product" );

            foreach ( DataRow dr in dataTable.Rows )
            {
                if ( !result.ContainsKey( dr["Sku"].ToString() ) )
                {
                    result.Add( dr["Sku"].ToString(), dr["ProductID"].ToString() );
                }
            }

            return result;
        }

        /// <summary>
        /// Empty pieces are kept, and the caller trims each piece.
        /// </summary>
        private string[] GetArrayOfRelatedProducts( string relatedProducts )
        {
            return relatedProducts.Split('|');
        }

        /// <summary>
        /// Joins the IDs with ", ", so [12, 40] gives "12, 40"; null or an empty list gives an
        /// empty string.
        /// </summary>
        public string GetRelatedProductsID( ArrayList relatedArray )
        {
            int i = 0;
            int countItem = ( relatedArray == null ) ? 0 : relatedArray.Count;
            string result = string.Empty;

            if( relatedArray == null )
                return result;

            foreach ( object id in relatedArray )
            {
                if ( i != ( countItem - 1 ) )
                    result += id.ToString() + ", ";
                else
                    result += id.ToString();

                i++;
            }

            return result;
        }

        /// <summary>
        /// Each update runs in its own transaction scope, committed by Complete.
        /// </summary>
        private void UpdateRelatedProduct( String productID, string relatedID )
        {
            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                const string dbCommand = "UPDATE Product SET RelatedProducts = @RelatedProducts WHERE ProductID = @ProductID ; ";

                DbParameter[] sqlParameters = {DataAccess.CreateParameterString( relatedID ),
                                               DataAccess.CreateParameterString( productID ) };

                DataAccess.ExecuteNonQuery( dbCommand, sqlParameters );

                scope.Complete();
            }
        }

        /// <summary>
        /// For each saved product, resolves the related SKUs to IDs, dropping duplicates and
        /// unknown SKUs, and writes the joined IDs. For example, "A|B|A" with A at ID 12 and B
        /// unknown gives "12". When nothing resolves, no update is issued, so the column keeps
        /// whatever the product save stored.
        /// </summary>
        private void UpdateRelatedProductsFromSkuToID()
        {
            foreach ( KeyValuePair<string, string> pair in _updateRelatedIDList )
            {
                ArrayList relatedArray = new ArrayList();
                if ( !String.IsNullOrEmpty( pair.Value ) )
                {
                    string[] thisProductRelatedSkus = GetArrayOfRelatedProducts( pair.Value );

                    for ( int i = 0; i < thisProductRelatedSkus.Length; i++ )
                    {
                        String relatedID = this.GetRelatedProductIDBySku( thisProductRelatedSkus[i].Trim() );

                        if ( !string.IsNullOrEmpty( relatedID ) && !relatedArray.Contains( relatedID ) )
                            relatedArray.Add( relatedID );
                    }

                    if ( relatedArray.Count > 0 )
                        this.UpdateRelatedProduct( pair.Key, this.GetRelatedProductsID( relatedArray ) );
                }
            }

        }

        /// <summary>
        /// Rows are checked in a fixed order and only the first failed check is reported for a row.
        /// An exception in one row is recorded and the loop continues. A failure while opening or
        /// reading the file sets a fatal error, but the URL refresh and timing still run
        /// afterwards.
        /// </summary>
        private ProductImportStatus ImportProduct( String filePath, bool processImage, bool isSkipImage,
            out TimeSpan timeDiff, string storeID )
        {
            TextReader reader = null;
            CsvReader csv = null;
            _status = new ProductImportStatus();

            try
            {
                csv = CreateCsvReader( filePath, out reader );

                // Starts at 2 so reported row numbers count the header line as row 1.
                int currentRow = 2;
                while ( csv.ReadNextRecord() )
                {
                    try
                    {
                        if ( !IsCategoryExist(csv[_categoryIDIndex] ) )
                        {
                            _status.AddCategoryError( currentRow.ToString() );
                        }
                        else if ( !IsDepartmentExist(csv[_departmentIDIndex] ) )
                        {
                            _status.AddDepartmentError( currentRow.ToString() );
                        }
                        else if ( processImage && !IsImageExists( csv ) )
                        {
                            _status.AddImageUploadError( currentRow.ToString() );
                        }
                        else if (!CheckOptions(csv))
                        {
                            _status.AddUseOptionError( currentRow.ToString() );
                        }
                        else if ( !CheckRecurringGiftDownload( csv ) )
                        {
                            _status.AddRecurringGiftDownloadError( currentRow.ToString() );
                        }
                        else if ( !CheckRecurringIntervalCycles( csv ) )
                        {
                            _status.AddRecurringIntervalCyclesError( currentRow.ToString() );
                        }
                        else if ( !CheckRecurringIntervalUnit( csv ) )
                        {
                            _status.AddRecurringIntervalUnitError( currentRow.ToString() );
                        }
                        else if ( !IsTaxClassExist( csv[_taxClassID] ) )
                        {
                            _status.AddTaxClassError( currentRow.ToString() );
                        }
                        else
                        {
                            // A false result, from an image failure, is not counted as success;
                            // the image helpers have already recorded its error.
                            if ( OverwriteProduceItem( csv, processImage, isSkipImage, storeID ) )
                                _status.AddSuccess();
                        }
                    }
                    catch ( Exception err )
                    {
                        _status.AddOtherError( currentRow.ToString(), err );
                    }
                    currentRow++;
                }

                // A failure while resolving related products is reported as fatal, yet the
                // per-category error summaries below are still built.
                try
                {
                    this.UpdateRelatedProductsFromSkuToID();
                }
                catch ( Exception err )
                {
                    _status.SetFatalError( "Related Product - " + err.Message );
                }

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
            }
            catch ( Exception err )
            {
                _status.SetFatalError( err.Message );
            }
            finally
            {
                if ( csv != null )
                    csv.Dispose();

                if ( reader != null )
                    reader.Dispose();
            }

            // Runs after every import, including one that ended in a fatal error.
            DataAccessContext.ProductRepository.RefreshProductUrlNameAll();
            _timeEnd = DateTime.Now;
            timeDiff = _timeEnd.Subtract( _timeStart );

            return _status;
        }
        #endregion

        #region Public

        /// <summary>
        /// Loads all lookup data from the database. The category list must come before the
        /// visibility list because it fills the category table the visibility pass reads.
        /// </summary>
        public LargeImporter( Culture culture, IFileManager fileManager )
        {
            _culture = culture;
            _fileManager = fileManager;
            _storeList = DataAccessContext.StoreRepository.GetAll( "StoreID" );
            _taxClassIDList = this.GetTaxClassIDList();
            _categoryIDList = GetValidCategoryIDList();
            _firstTaxClassID = DataAccess.ExecuteScalar( "SELECT TOP 1 TaxClassID FROM TaxClass ORDER BY TaxClassID ASC; " ).ToString();
            _categoryVisibleIDList = GetCategoryVisibleIDList();
            _departmentIDList = GetValidDepartmentIDList();
        }

        /// <summary>
        /// Takes the category, visible category and department lists and the first tax class ID
        /// from the caller instead of querying them; stores and tax classes are still loaded here.
        /// </summary>
        public LargeImporter(
            Culture culture,
            IFileManager fileManager,
            ArrayList validCategoryIDList,
            ArrayList categoryVisibleIDList,
            ArrayList validDepartmentIDList,
            String firstTaxClassID
            )
        {
            _culture = culture;
            _fileManager = fileManager;
            _storeList = DataAccessContext.StoreRepository.GetAll( "StoreID" );
            _taxClassIDList = this.GetTaxClassIDList();
            _categoryIDList = validCategoryIDList;
            _categoryVisibleIDList = categoryVisibleIDList;
            _firstTaxClassID = firstTaxClassID;
            _departmentIDList = validDepartmentIDList;
        }

        /// <summary>
        /// Deletes every product before importing. The SKU map is not replaced, so on a new
        /// instance it is empty and each row creates a product, apart from option rows found by SKU
        /// in the selected store.
        /// </summary>
        public ProductImportStatus ImportProductPurgeAll( string filePath, bool processImage, bool isSkipImage,
            out TimeSpan timeDiff, string storeID )
        {
            _processImage = processImage;
            _timeStart = DateTime.Now;
            DataAccessContext.ProductRepository.DeleteAll();
            _selectedStoreID = storeID;
            return ImportProduct( filePath, processImage, isSkipImage, out timeDiff, storeID );
        }

        /// <summary>
        /// The caller's SKU to ProductID map decides which rows update existing products; the
        /// dictionary is kept by reference for the whole run.
        /// </summary>
        public ProductImportStatus ImportProductOverwrite(string filePath, bool processImage, bool isSkipImage, 
            out TimeSpan timeDiff, string storeID, Dictionary<string, string> productIDAndSku)
        {
            _processImage = processImage;
            _timeStart = DateTime.Now;
            _skuDatabase = productIDAndSku;
            _selectedStoreID = storeID;
            return ImportProduct( filePath, processImage, isSkipImage, out timeDiff, storeID );
        }
        #endregion
    }
    #endregion
}
