/*
 * Builds a CSV export of products into an in-memory stream. ExportToStream writes a quoted header
 * line, then asks GenerateDetail for each product's rows. GenerateDetail fills a fixed string
 * array whose slots are addressed by the column constants. It reads prices, images, option groups,
 * gift certificate, recurring, meta and kit data from the product, and looks up related SKUs and
 * stock option lines through DataAccessContext.ProductRepository. formatCSVLine quotes every
 * filled slot before the slots are joined with commas. A product with stock option rows yields one
 * line per row, while any other product yields one line carrying its summed stock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Torvalio.Domain.Products;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using System.Data;

namespace Torvalio.Domain.ImportExport
{
    /// <summary>
    /// Holds no instance state besides constants, so each export call works only from its arguments
    /// and the repository.
    /// </summary>
    public class ProductExporter
    {
        /// <summary>
        /// Returns the header names, each wrapped in double quotes and separated by commas with no
        /// trailing comma; ExportToStream's WriteLine supplies the line break.
        /// </summary>
        private string GenerateHeader()
        {
            return
            "\"CategoryID\"," +
            "\"DepartmentID\"," +
            "\"Name\"," +
            "\"ShortDescription\"," +
            "\"LongDescription\"," +
            "\"Sku\"," +
            "\"Manufacturer\"," +
            "\"Model\"," +
            "\"ManufacturerPartNumber\"," +
            "\"Upc\"," +
            "\"UseInventory\"," +
            "\"Stock\"," +
            "\"Weight\"," +
            "\"Price\"," +
            "\"RetailPrice\"," +
            "\"WholesalePrice\"," +
            "\"WholesalePrice2\"," +
            "\"WholesalePrice3\"," +
            "\"Keywords\"," +
            "\"Other1\"," +
            "\"Other2\"," +
            "\"Other3\"," +
            "\"Other4\"," +
            "\"Other5\"," +
            "\"IsEnabled\"," +
            "\"IsTaxable\"," +
            "\"IsTodaySpecial\"," +
            "\"IsDownloadable\"," +
            "\"DownloadPath\"," +
            "\"RelatedProducts\"," +
            "\"LargeImage1\"," +
            "\"IsZoom1\"," +
            "\"IsEnlarge1\"," +
            "\"LargeImage2\"," +
            "\"IsZoom2\"," +
            "\"IsEnlarge2\"," +
            "\"LargeImage3\"," +
            "\"IsZoom3\"," +
            "\"IsEnlarge3\"," +
            "\"LargeImage4\"," +
            "\"IsZoom4\"," +
            "\"IsEnlarge4\"," +
            "\"LargeImage5\"," +
            "\"IsZoom5\"," +
            "\"IsEnlarge5\"," +
            "\"LargeImage6\"," +
            "\"IsZoom6\"," +
            "\"IsEnlarge6\"," +
            "\"LargeImage7\"," +
            "\"IsZoom7\"," +
            "\"IsEnlarge7\"," +
            "\"LargeImage8\"," +
            "\"IsZoom8\"," +
            "\"IsEnlarge8\"," +
            "\"LargeImage9\"," +
            "\"IsZoom9\"," +
            "\"IsEnlarge9\"," +
            "\"LargeImage10\"," +
            "\"IsZoom10\"," +
            "\"IsEnlarge10\"," +
            "\"IsGiftCertificate\"," +
            "\"IsFreeShippingCost\"," +
            "\"IsFixedPrice\"," +
            "\"GiftAmount\"," +
            "\"ExpireType\"," +
            "\"FixedExpireDate\"," +
            "\"NumberOfDays\"," +
            "\"IsElectronic\"," +
            "\"UseOption\"," +
            "\"OptionGroupID1\"," +
            "\"UseStockOption1\"," +
            "\"OptionGroupID2\"," +
            "\"UseStockOption2\"," +
            "\"OptionGroupID3\"," +
            "\"UseStockOption3\"," +
            "\"OptionGroupID4\"," +
            "\"UseStockOption4\"," +
            "\"OptionGroupID5\"," +
            "\"UseStockOption5\"," +
            "\"OptionItemID1\"," +
            "\"OptionItemID2\"," +
            "\"OptionItemID3\"," +
            "\"OptionItemID4\"," +
            "\"OptionItemID5\"," +
            "\"IsRecurring\"," +
            "\"RecurringInterval\"," +
            "\"RecurringIntervalUnit\"," +
            "\"RecurringNumberOfCycles\"," +
            "\"RecurringNumberOfTrialCycles\"," +
            "\"RecurringTrialAmount\"," +
            "\"MetaKeyword\"," +
            "\"MetaDescription\"," +
            "\"IsAffiliate\"," +
            "\"MinQuantity\"," +
            "\"MaxQuantity\"," +
            "\"IsCustomPrice\"," +
            "\"DefaultPrice\"," +
            "\"MinimumPrice\"," +
            "\"IsCallForPrice\"," +
            "\"Brand\"," +
            "\"ReturnTime\"," +
            "\"IsProductKit\"," +
            "\"IsDynamicProductKitPrice\"," +
            "\"IsDynamicProductKitWeight\"," +
            "\"ProductKitGroupID\"," +
            "\"CreateDate\"," +
            "\"ViewCount\"," +
            "\"Length\"," +
            "\"Width\"," +
            "\"Height\"";
        }


        /// <summary>
        /// Zero-based slot positions within each row array; GenerateDetail writes by these numbers,
        /// so shifting one moves data into a different column of every row.
        /// </summary>
        private const int column_categoryIDIndex = 0;
        private const int column_departmentIDIndex = 1;
        private const int column_nameIndex = 2;
        private const int column_shortDescriptionIndex = 3;
        private const int column_longDescriptionIndex = 4;
        private const int column_skuIndex = 5;
        private const int column_manufacturerIndex = 6;
        private const int column_modelIndex = 7;
        private const int column_manufacturerPartNumber = 8;
        private const int column_upc = 9;
        private const int column_useInventory = 10;
        private const int column_stockIndex = 11;
        private const int column_weightIndex = 12;
        private const int column_priceIndex = 13;
        private const int column_retailPriceIndex = 14;
        private const int column_wholesalePrice1Index = 15;
        private const int column_wholesalePrice2Index = 16;
        private const int column_wholesalePrice3Index = 17;
        private const int column_keywordsIndex = 18;
        private const int column_other1Index = 19;
        private const int column_other2Index = 20;
        private const int column_other3Index = 21;
        private const int column_other4Index = 22;
        private const int column_other5Index = 23;
        private const int column_isEnabledIndex = 24;

        private const int column_taxClassID = 25;
        private const int column_isTodaySpecialIndex = 26;
        private const int column_isDownloadableIndex = 27;
        private const int column_downloadPathIndex = 28;
        private const int column_relatedProducts = 29;

        /// <summary>
        /// Each image uses three adjacent slots (image, zoom, enlarge); GenerateDetail writes them
        /// at offsets +0, +1 and +2 from the image slot, so this order must be kept.
        /// </summary>
        private const int column_largeImage1 = 30;
        private const int column_isZoom1 = 31;
        private const int column_isEnlarge1 = 32;

        private const int column_largeImage2 = 33;
        private const int column_isZoom2 = 34;
        private const int column_isEnlarge2 = 35;

        private const int column_largeImage3 = 36;
        private const int column_isZoom3 = 37;
        private const int column_isEnlarge3 = 38;

        private const int column_largeImage4 = 39;
        private const int column_isZoom4 = 40;
        private const int column_isEnlarge4 = 41;

        private const int column_largeImage5 = 42;
        private const int column_isZoom5 = 43;
        private const int column_isEnlarge5 = 44;

        private const int column_largeImage6 = 45;
        private const int column_isZoom6 = 46;
        private const int column_isEnlarge6 = 47;

        private const int column_largeImage7 = 48;
        private const int column_isZoom7 = 49;
        private const int column_isEnlarge7 = 50;

        private const int column_largeImage8 = 51;
        private const int column_isZoom8 = 52;
        private const int column_isEnlarge8 = 53;

        private const int column_largeImage9 = 54;
        private const int column_isZoom9 = 55;
        private const int column_isEnlarge9 = 56;

        private const int column_largeImage10 = 57;
        private const int column_isZoom10 = 58;
        private const int column_isEnlarge10 = 59;

        private const int column_isGiftCertificate = 60;
        private const int column_isFreeShippingCost = 61;
        private const int column_isFixedPrice = 62;
        private const int column_giftAmount = 63;
        private const int column_expiredType = 64;
        private const int column_fixExpiredDate = 65;
        private const int column_numberOfDay = 66;
        private const int column_isElectronic = 67;

        /// <summary>
        /// Option groups use pairs of slots (group ID, then its stock flag) written at offsets +0
        /// and +1 from a running index.
        /// </summary>
        private const int column_useOptionIndex = 68;
        private const int column_optionGroup1IDIndex = 69;
        private const int column_useStock1Index = 70;
        private const int column_optionGroup2IDIndex = 71;
        private const int column_useStock2Index = 72;
        private const int column_optionGroup3IDIndex = 73;
        private const int column_useStock3Index = 74;
        private const int column_optionGroup4IDIndex = 75;
        private const int column_useStock4Index = 76;
        private const int column_optionGroup5IDIndex = 77;
        private const int column_useStock5Index = 78;
        /// <summary>
        /// The five option item slots match the five option groups by position and are refilled for
        /// each stock option row.
        /// </summary>
        private const int column_optionItem1IDIndex = 79;
        private const int column_optionItem2IDIndex = 80;
        private const int column_optionItem3IDIndex = 81;
        private const int column_optionItem4IDIndex = 82;
        private const int column_optionItem5IDIndex = 83;

        private const int column_isRecurring = 84;
        private const int column_recurringInterval = 85;
        private const int column_recurringIntervalUnit = 86;
        private const int column_recurringNumberOfCycles = 87;
        private const int column_recurringNumberOfTrialCycles = 88;
        private const int column_recurringTrialAmount = 89;

        private const int column_metaKeyword = 90;
        private const int column_metaDescription = 91;

        private const int column_isAffiliate = 92;
        private const int column_minQuantity = 93;
        private const int column_maxQuantity = 94;

        private const int column_isCustomPrice = 95;
        private const int column_defaultPrice = 96;
        private const int column_minimumPrice = 97;

        private const int column_isCallForPrice = 98;

        private const int column_brand = 99;
        private const int column_returnTime = 100;

        private const int column_isProductKit = 101;
        private const int column_isDynamicProductKitPrice = 102;
        private const int column_isDynamicProductKitWeight = 103;
        private const int column_productKitGroupID = 104;

        private const int column_createDate = 105;
        private const int column_viewCount = 106;

        private const int column_length = 107;
        private const int column_width = 108;
        private const int column_height = 109;

        /// <summary>
        /// Size of every row array; formatCSVLine walks exactly this many slots.
        /// </summary>
        private const int max_columns = 110;

        /// <summary>
        /// Booleans are written as "Yes" or "No"; GenerateDetail later compares entries against the
        /// literal "Yes", so changing this text changes which option items get filled.
        /// </summary>
        private string convertBoolToCSV( bool value )
        {
            if ( value ) return "Yes";
            else return "No";
        }

        private string convertRelatedToSKU( string productIDList, Culture culture, string storeID )
        {
            // Related products arrive as a comma-separated ID list; each ID is trimmed and fetched
            // with one repository call, and the SKUs are joined by "|", so "12, 15" becomes the
            // two products' SKUs as "skuA|skuB".
            string[] productIDArray = productIDList.Split( ",".ToCharArray() );
            string[] skuArray = new string[productIDArray.Length];

            for ( int i = 0; i < productIDArray.Length; i++ )
            {
                Product tempProduct = DataAccessContext.ProductRepository.GetOne( culture, productIDArray[i].Trim(), storeID );
                skuArray[i] = tempProduct.Sku;
            }

            return string.Join( "|", skuArray );
        }

        private string[] formatCSVLine( string[] csvLines )
        {
            // Loops over max_columns slots, so the input array must have at least that many
            // entries; null slots stay null and string.Join writes them as empty, unquoted fields.
            string[] newCsvLines = new string[max_columns];
            for ( int i = 0; i < newCsvLines.Length; i++ )
                if ( csvLines[i] != null )
                {
                    // Embedded quotes are doubled before wrapping, so He said "hi" becomes "He
                    // said ""hi""" and the value stays a single field.
                    string value = csvLines[i].Replace( "\"", "\"\"" );
                    newCsvLines[i] = "\"" + value + "\"";
                }
            return newCsvLines;
        }

        private string GetPathWithTilde( string relativePath )
        {
            // Trims the path and adds the "~/" prefix only when it is missing, so "images/a.jpg"
            // becomes "~/images/a.jpg" and "~/images/a.jpg" is returned as is.
            if ( relativePath.Trim().StartsWith( "~/" ) )
                return relativePath.Trim();
            else
                return "~/" + relativePath.Trim();
        }


        /// <summary>
        /// Copies the content of a source file to a destination file.
        /// </summary>
        /// <param name="sSource">Specifies the path and name of the source file</param>
        /// <param name="sDestn">Specifies the path and name of the destination file</param>
        /// <returns>True if the file was copied; otherwise false</returns>
        private static bool CopyFiles( string sSource, string sDestn )
        {
            try
            {
                // The destination is overwritten if it exists; a missing source or any exception
                // leads to a console message and false rather than a thrown error.
                if ( File.Exists( sSource ) )
                {
                    File.Copy( sSource, sDestn, true );
                    return true;
                }
                else
                {
                    System.Console.WriteLine( "Specifed file does not exist" );
                    return false;
                }
            }
            catch ( FileNotFoundException e )
            {
                //We are just going to print a message to the console if this exception occurs
                System.Console.WriteLine( "File Not Found " + e.Message );
                return false;
            }
            catch ( DirectoryNotFoundException d )
            {
                //We are just going to print a message to the console if this exception occurs
                System.Console.WriteLine( "Directory Not Found " + d.Message );
                return false;
            }
            catch ( System.Exception e )
            {
                //We are just going to print a message to the console if this exception occurs
                System.Console.WriteLine( e.Message );
                return false;
            }
        }


        private string GetFolderImageToExport( string filename )
        {
            // Keeps only the file name, so "~/images/big/a.jpg" maps to "Export/Images/a.jpg"; two
            // images with the same name in different folders map to the same path.
            string strFilename = Path.GetFileName( filename );

            return "Export/Images/" + strFilename;
        }

        private string GenerateDetail( Product product, Culture culture, string storeID )
        {
            // Collects the IDs of option groups that track stock, in group order, to request their
            // stock option lines.
            ArrayList stockgroupid = new ArrayList();


            ArrayList stockOptionList = new ArrayList();
            // With no option groups, stockOptionList stays empty and the method falls through to
            // the single-line branch with summed stock.
            if ( product.ProductOptionGroups.Count > 0 )
            {
                foreach ( ProductOptionGroup productOptionGroup in product.ProductOptionGroups )
                {
                    if ( productOptionGroup.UseStock == true )
                    {
                        stockgroupid.Add( productOptionGroup.OptionGroupID );

                    }
                }
                // The repository returns a table with one row per stock option line for the given
                // groups.
                DataTable stockTable = DataAccessContext.ProductRepository.GetStockOptionLine( culture, (string[])
                stockgroupid.ToArray( typeof( string ) ) );
                if ( stockTable != null )
                {
                    foreach ( DataRow drow in stockTable.Rows )
                    {
                        ArrayList stockOption = new ArrayList();
                        // Takes every other column starting at column 0 and stops before the last
                        // column; with five columns i takes 0 and 2, giving two values per row.
                        for ( int i = 0; i < stockTable.Columns.Count - 1; i += 2 )
                            stockOption.Add( drow[i].ToString() );

                        // Each entry is an ArrayList of strings, read back later as option item
                        // values and as the key for product.GetStock.
                        stockOptionList.Add( stockOption );
                    }
                }
            }

            string csvLines = string.Empty;
            string[] csvLineArray = new string[max_columns];

            // Records "Yes" or "No" per option group position, up to five, so stock row values can
            // later be placed under the right option item columns.
            string[] useOptionArray = new string[5];
            int useOption_index = 0;

            // UseOption reflects only whether any option group exists, not whether any group
            // tracks stock.
            if ( product.ProductOptionGroups.Count > 0 )
                csvLineArray[column_useOptionIndex] = convertBoolToCSV( true );
            else
                csvLineArray[column_useOptionIndex] = convertBoolToCSV( false );

            // Starts at the first group slot and moves two slots per group; after the fifth group
            // the index is 79, which exceeds column_optionGroup5IDIndex (77), so extra groups are
            // skipped.
            int column_useStockIndex = column_optionGroup1IDIndex;
            foreach ( ProductOptionGroup productOptionGroup in product.ProductOptionGroups )
            {
                if ( column_useStockIndex > column_optionGroup5IDIndex )
                    break;

                csvLineArray[column_useStockIndex] = productOptionGroup.OptionGroupID;
                csvLineArray[column_useStockIndex + 1] = convertBoolToCSV( productOptionGroup.UseStock );
                useOptionArray[useOption_index] = convertBoolToCSV( productOptionGroup.UseStock );

                column_useStockIndex += 2;
                useOption_index++;
            }

            // Categories are always written; an empty list joins to an empty string, which
            // formatCSVLine turns into a quoted "" field.
            string[] categoryIDArray = new string[product.CategoryIDs.Count];
            product.CategoryIDs.CopyTo( categoryIDArray, 0 );
            csvLineArray[column_categoryIDIndex] = string.Join( "|", categoryIDArray );

            // Departments are written only when present; otherwise the slot stays null and exports
            // as an empty unquoted field.
            if ( product.DepartmentIDs.Count > 0 )
            {
                string[] departmentIDArray = new string[product.DepartmentIDs.Count];
                product.DepartmentIDs.CopyTo( departmentIDArray, 0 );
                csvLineArray[column_departmentIDIndex] = string.Join( "|", departmentIDArray );
            }
            csvLineArray[column_nameIndex] = product.Name;
            csvLineArray[column_shortDescriptionIndex] = product.ShortDescription;
            // Line breaks in the long description become "<BR>" so the field does not contain
            // newline characters.
            csvLineArray[column_longDescriptionIndex] = product.LongDescription.Replace( "\n", "<BR>" );
            csvLineArray[column_skuIndex] = product.Sku;
            csvLineArray[column_manufacturerIndex] = product.Manufacturer;
            csvLineArray[column_modelIndex] = product.Model;
            csvLineArray[column_manufacturerPartNumber] = product.ManufacturerPartNumber;
            csvLineArray[column_upc] = product.Upc;
            csvLineArray[column_useInventory] = convertBoolToCSV( product.UseInventory );
            csvLineArray[column_weightIndex] = product.Weight.ToString();

            // Prices are taken for the given store, so the same product can export different
            // prices per store.
            ProductPrice productPrice = product.GetProductPrice( storeID );
            csvLineArray[column_priceIndex] = productPrice.Price.ToString();
            csvLineArray[column_retailPriceIndex] = productPrice.RetailPrice.ToString();
            csvLineArray[column_wholesalePrice1Index] = productPrice.WholesalePrice.ToString();
            csvLineArray[column_wholesalePrice2Index] = productPrice.WholesalePrice2.ToString();
            csvLineArray[column_wholesalePrice3Index] = productPrice.WholesalePrice3.ToString();
            csvLineArray[column_keywordsIndex] = product.Keywords;
            csvLineArray[column_other1Index] = product.Other1;
            csvLineArray[column_other2Index] = product.Other2;
            csvLineArray[column_other3Index] = product.Other3;
            csvLineArray[column_other4Index] = product.Other4;
            csvLineArray[column_other5Index] = product.Other5;
            csvLineArray[column_isEnabledIndex] = convertBoolToCSV( product.IsEnabled );
            csvLineArray[column_taxClassID] = product.TaxClassID;
            csvLineArray[column_isTodaySpecialIndex] = convertBoolToCSV( product.IsTodaySpecial );
            csvLineArray[column_isDownloadableIndex] = convertBoolToCSV( product.IsDownloadable );
            csvLineArray[column_downloadPathIndex] = product.DownloadPath;
            csvLineArray[column_relatedProducts] = convertRelatedToSKU( product.RelatedProducts, culture, storeID );

            // Up to ten images, three slots each; after the tenth image the index reaches 60,
            // which exceeds column_largeImage10 (57), and the loop stops.
            int column_largeImageIndex = column_largeImage1;
            foreach ( ProductImage productImage in product.ProductImages )
            {
                if ( column_largeImageIndex > column_largeImage10 )
                    break;

                csvLineArray[column_largeImageIndex] = productImage.LargeImage;
                csvLineArray[column_largeImageIndex + 1] = convertBoolToCSV( productImage.IsZoom );
                csvLineArray[column_largeImageIndex + 2] = convertBoolToCSV( productImage.IsEnlarge );
                column_largeImageIndex += 3;
            }

            csvLineArray[column_isGiftCertificate] = convertBoolToCSV( product.IsGiftCertificate );
            csvLineArray[column_isFreeShippingCost] = convertBoolToCSV( product.FreeShippingCost );
            csvLineArray[column_isFixedPrice] = convertBoolToCSV( product.IsFixedPrice );
            // The gift columns are filled only for a gift certificate product.
            GiftCertificateProduct giftCertificateProduct = product as GiftCertificateProduct;
            if ( giftCertificateProduct != null )
            {
                // These five columns stay null, and so empty, for products that are not gift
                // certificates.
                csvLineArray[column_giftAmount] = giftCertificateProduct.GiftAmount.ToString();
                csvLineArray[column_expiredType] = giftCertificateProduct.ExpireType.ToString();
                csvLineArray[column_fixExpiredDate] = ConvertUtilities.ToString( giftCertificateProduct.FixedExpireDate );
                csvLineArray[column_numberOfDay] = giftCertificateProduct.NumberOfDays.ToString();
                csvLineArray[column_isElectronic] = convertBoolToCSV( giftCertificateProduct.IsElectronic );
            }

            csvLineArray[column_isRecurring] = convertBoolToCSV( product.IsRecurring );
            // Recurring details depend on whether ProductRecurring is set, not on the IsRecurring
            // flag written just above.
            if ( product.ProductRecurring != null )
            {
                csvLineArray[column_recurringInterval] = product.ProductRecurring.RecurringInterval.ToString();
                csvLineArray[column_recurringIntervalUnit] = product.ProductRecurring.RecurringIntervalUnit.ToString();
                csvLineArray[column_recurringNumberOfCycles] = product.ProductRecurring.RecurringNumberOfCycles.ToString();
                csvLineArray[column_recurringNumberOfTrialCycles] = product.ProductRecurring.RecurringNumberOfTrialCycles.ToString();
                csvLineArray[column_recurringTrialAmount] = product.ProductRecurring.RecurringTrialAmount.ToString();
            }

            // Meta keyword and description are per culture and store; when no meta information
            // exists both columns stay empty.
            if ( product.GetMetaInformation( culture, storeID ) != null )
            {
                csvLineArray[column_metaKeyword] = product.GetMetaInformation( culture, storeID ).MetaKeyword;
                csvLineArray[column_metaDescription] = product.GetMetaInformation( culture, storeID ).MetaDescription;
            }
            csvLineArray[column_isAffiliate] = convertBoolToCSV( product.IsAffiliate );
            csvLineArray[column_minQuantity] = product.MinQuantity.ToString();
            csvLineArray[column_maxQuantity] = product.MaxQuantity.ToString();
            csvLineArray[column_isCustomPrice] = convertBoolToCSV( product.IsCustomPrice );
            // Default and minimum price are read only for custom-price products, so
            // ProductCustomPrice is not touched otherwise.
            if ( product.IsCustomPrice )
            {
                csvLineArray[column_defaultPrice] = product.ProductCustomPrice.DefaultPrice.ToString();
                csvLineArray[column_minimumPrice] = product.ProductCustomPrice.MinimumPrice.ToString();
            }

            csvLineArray[column_isCallForPrice] = convertBoolToCSV( product.IsCallForPrice );

            csvLineArray[column_brand] = product.Brand;
            csvLineArray[column_returnTime] = product.ReturnTime.ToString();

            csvLineArray[column_isProductKit] = convertBoolToCSV( product.IsProductKit );
            csvLineArray[column_isDynamicProductKitPrice] = convertBoolToCSV( product.IsDynamicProductKitPrice );
            csvLineArray[column_isDynamicProductKitWeight] = convertBoolToCSV( product.IsDynamicProductKitWeight );
            csvLineArray[column_createDate] = ConvertUtilities.ToString( product.CreateDate );
            csvLineArray[column_viewCount] = product.ViewCount.ToString();

            csvLineArray[column_length] = product.Length.ToString();
            csvLineArray[column_width] = product.Width.ToString();
            csvLineArray[column_height] = product.Height.ToString();

            // At most five kit group IDs are copied, and the kit group IDs are joined by "|" into
            // one column.
            if ( product.ProductKits.Count > 0 )
            {
                string[] kitGroups = new string[product.ProductKits.Count];
                for ( int i = 0; i < product.ProductKits.Count; i++ )
                {
                    if ( i == 5 ) break;

                    kitGroups[i] = product.ProductKits[i].ProductKitGroupID;
                }

                csvLineArray[column_productKitGroupID] = string.Join( "|", kitGroups );
            }

            // Every stock option row reuses the same array, so all other columns repeat on each
            // line and only the option item and stock columns change.
            if ( stockOptionList.Count > 0 )
            {
                foreach ( ArrayList list in stockOptionList )
                {
                    // tempIndex walks the row's values in order while i walks the five group
                    // positions; with flags No, Yes, Yes and values a, b, item 2 gets a and item 3
                    // gets b.
                    int stock_id = column_optionItem1IDIndex;
                    int tempIndex = 0;
                    for ( int i = 0; i < 5; i++ )
                    {
                        if ( useOptionArray[i] == "Yes" )
                        {
                            csvLineArray[stock_id + i] = list[tempIndex].ToString();
                            tempIndex++;
                        }
                    }
                    // Stock for this line comes from the product for this exact combination of
                    // option values.
                    csvLineArray[column_stockIndex] = product.GetStock( (string[])
                   list.ToArray( typeof( string ) ) ).ToString();

                    // Each line is appended with a line break, so a product with three stock rows
                    // yields three CSV lines.
                    csvLines += string.Join( ",", formatCSVLine( csvLineArray ) ) + Environment.NewLine;



                }
                // Removes the trailing line break characters so ExportToStream's WriteLine does
                // not leave a blank line after the product.
                csvLines = csvLines.TrimEnd( Environment.NewLine.ToCharArray() );


            }
            else
            {
                // Without stock option rows, the product's summed stock is used and exactly one
                // line is produced.
                csvLineArray[column_stockIndex] = product.SumStock.ToString();
                csvLines += string.Join( ",", formatCSVLine( csvLineArray ) );
            }
            return csvLines;
        }

        /// <summary>
        /// Writes the header plus each product's lines into a new MemoryStream using the platform's
        /// default encoding.
        /// </summary>
        public MemoryStream ExportToStream( IList<Product> productsList, Culture culture, string storeID )
        {
            MemoryStream memoryStream = new MemoryStream();
            // The writer is not disposed here; disposing a StreamWriter closes the underlying
            // stream, which the caller still needs.
            StreamWriter streamWriter = new
            StreamWriter( memoryStream, Encoding.Default );

            // An empty product list produces no header and no rows.
            if ( productsList.Count > 0 )
            {
                streamWriter.WriteLine( GenerateHeader() );
                foreach ( Product product in productsList )
                {
                    // GenerateDetail may return several lines joined by line breaks; WriteLine
                    // adds the final break after the last one.
                    string csvLines = GenerateDetail( product, culture, storeID );
                    streamWriter.WriteLine( csvLines );
                }
            }
            // Flush pushes the writer's buffered text into the memory stream; without it the
            // stream could be missing the tail of the output.
            streamWriter.Flush();

            // The stream's position is left at the end of the written data, so a caller must seek
            // to the start before reading it.
            return memoryStream;
        }
    }
}
