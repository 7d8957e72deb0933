/*
 * Imports product kit items from a CSV file into kit groups, either after deleting every existing
 * item (purge) or on top of what is there (overwrite). Both public entry points record the start
 * time and load a SKU dictionary before ImportProductKitItem runs, so those fields must be set
 * first. Each row is checked for an existing SKU, an existing kit group and a valid quantity, in
 * that order. Only the first failed check is recorded for a row. Rows that pass are saved through
 * ImportProductKitGroupItem, and all results build up in one shared ProductImportStatus.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using LumenWorks.Framework.IO.Csv;
using Torvalio.Domain.Products;
using Torvalio;

namespace Torvalio.Domain.ImportExport
{
    public class ProductKitGroupItemImporter
    {
        /// <summary>
        /// SKUs loaded once per import, so the per-row existence check needs no database query.
        /// </summary>
        private Dictionary<string, string> _skuDatabase;
        private Culture _culture;
        private Shared.Domain.SystemServices.IFileManager _fileManager;
        private ProductImportStatus _status;
        private DateTime _timeStart;
        private DateTime _timeEnd;
        private string _storeID;

        private CsvReader CreateCsvReader( string relativePath, out TextReader reader )
        {
            Encoding encoding;

            // A Unicode byte order mark selects UTF-16 little-endian; any other file is read with
            // the system default code page.
            if ( _fileManager.ContainsUnicodeBom( relativePath ) )
                encoding = Encoding.Unicode;
            else
                encoding = Encoding.Default;

            reader = _fileManager.CreateTextReader( relativePath, encoding );
            CsvReader reader2 = new CsvReader( reader, true );
            // Short rows yield empty strings for missing fields, which the validators then reject
            // or ConvertToBool treats as false.
            reader2.MissingFieldAction = MissingFieldAction.ReplaceByEmpty;
            reader2.ParseError += new EventHandler<ParseErrorEventArgs>( ParseErrorHandler );
            return reader2;
        }

        private void ParseErrorHandler( object sender, ParseErrorEventArgs e )
        {
            // Counts each parse error the reader reports as a general error in the status.
            _status.AddError();
        }

        /// <summary>
        /// A numeric value is true when non-zero, so "-1" gives true and "0" gives false. Otherwise
        /// only "true" or "yes", in any case, give true, and any other text, including empty, gives
        /// false.
        /// </summary>
        private bool ConvertToBool( string value )
        {
            int number;

            if ( int.TryParse( value, out number ) )
                return !( number == 0 );

            switch ( value.ToLower() )
            {
                case "true":
                case "yes":
                    return true;

                default:
                    return false;
            }
        }

        private bool IsProductKitGroupValid( string productKitGroupID )
        {
            if ( DataAccessContext.ProductKitGroupRepository.GetOne( _culture, productKitGroupID ).IsNull )
                return false;
            else
                return true;
        }

        private bool IsProductExist( string sku )
        {
            if ( _skuDatabase.ContainsKey( sku ) )
                return true;
            else
                return false;
        }

        /// <summary>
        /// Fails for empty input or anything that does not parse as an unsigned integer, so "-3"
        /// and "2.5" are both rejected.
        /// </summary>
        private bool IsQuantityValid( string quantity )
        {
            bool result = true;
            uint number;

            bool isValueNull = !String.IsNullOrEmpty( quantity );
            if ( !isValueNull )
                result = false;

            number = 0;
            isValueNull = uint.TryParse( quantity, out number );
            if ( !isValueNull )
                result = false;

            return result;
        }

        /// <summary>
        /// Clears the items of every group in the culture. This runs before the file is opened, so
        /// the items are gone even if the file later fails to read.
        /// </summary>
        private void DeleteAllProductKitGroupItem()
        {
            IList<ProductKitGroup> productKitGroup = DataAccessContext.ProductKitGroupRepository.GetAll( _culture );

            foreach (ProductKitGroup productKitGroupItem in productKitGroup)
                DataAccessContext.ProductKitGroupRepository.DeleteProductKitItemByGroupID( productKitGroupItem.ProductKitGroupID );
        }

        private ProductImportStatus ImportProductKitItem( string filePath, out TimeSpan timeDiff, string storeID )
        {
            TextReader reader = null;
            CsvReader csv = null;

            _status = new ProductImportStatus();

            try
            {
                csv = CreateCsvReader( filePath, out reader );
                // Starts at 2 because the first line is the header, so reported numbers match
                // spreadsheet rows.
                int index = 2;

                while ( csv.ReadNextRecord() )
                {
                    try
                    {
                        if ( !IsProductExist( csv["Sku"] ) )
                            _status.AddProductSKUError( index.ToString() );

                        else if ( !IsProductKitGroupValid( csv["ProductKitGroupID"] ) )
                            _status.AddProductKitGroupError( index.ToString() );

                        else if ( !IsQuantityValid( csv["Quantity"]) )
                            _status.AddProductKitQuantityError( index.ToString() );

                        else
                        {
                            // A quantity above int.MaxValue passes IsQuantityValid but makes
                            // Convert.ToInt32 throw. The catch below then records that row as an
                            // other error.
                            if ( ImportProductKitGroupItem( csv, storeID ) )
                                _status.AddSuccess();
                        }
                    }
                    catch ( Exception ex )
                    {
                        SaveLogFile.SaveLog( ex );
                        _status.AddOtherError( index.ToString(), ex );
                    }
                    index++;
                }

                // Turns the per-row numbers collected above into the status messages once all rows
                // are read.
                _status.BuildOtherError();
                _status.BuildProductKitGroupError();
                _status.BuildProductSKUError();
                _status.BuildProductKitQuantityError();
            }
            catch ( Exception ex )
            {
                SaveLogFile.SaveLog( ex );
                // Reached when the file cannot be opened or read. Rows already saved stay saved.
                _status.SetFatalError( ex.Message );
            }
            finally
            {
                if ( csv != null )
                    csv.Dispose();

                if ( reader != null )
                    reader.Dispose();
            }
            _timeEnd = DateTime.Now;
            // Measured from _timeStart, so the duration includes loading SKUs and any purge, not
            // just reading the file.
            timeDiff = _timeEnd.Subtract( _timeStart );
            return _status;
        }

        private bool ImportProductKitGroupItem( CsvReader csv, string storeID)
        {
            string productKitGroupID = csv["ProductKitGroupID"];
            bool result = false;

            string productID = DataAccessContext.ProductRepository.GetOneBySku( _culture, storeID, csv["Sku"].ToString() ).ProductID;

            ProductKitItem item = new ProductKitItem();

            item.IsDefault = ConvertToBool( csv["IsDefault"] );
            item.IsUserDefinedQuantity = ConvertToBool( csv["IsUserDefinedQuantity"] );
            item.Quantity = Convert.ToInt32( csv["Quantity"] );
            item.ProductID = productID;
            item.ProductKitGroupID = productKitGroupID;

            ProductKitGroup group = DataAccessContext.ProductKitGroupRepository.GetOne( _culture, productKitGroupID );

            // Removes an existing item for the same product in this group before adding the new
            // one. Importing the same row twice therefore replaces the item instead of duplicating
            // it.
            if ( !DataAccessContext.ProductKitGroupRepository.GetOneItem( group.ProductKitGroupID, productID ).IsNull )
            {
                DataAccessContext.ProductKitGroupRepository.DeleteProductKitItem( productID, productKitGroupID );
            }

            group.ProductKitItems.Add( item );
            DataAccessContext.ProductKitGroupRepository.Save( group );

            result = true;
            return result;
        }

        public ProductKitGroupItemImporter( Culture culture, Shared.Domain.SystemServices.IFileManager fileManager )
        {
            _culture = culture;
            _fileManager = fileManager;
        }

        public ProductKitGroupItemImporter( Culture culture )
        {
            _culture = culture;
            // Falls back to a concrete file manager when none is injected.
            _fileManager = new Torvalio.Shared.SystemServices.FileManager();
        }

        public ProductImportStatus ImportProductKitItemPurgeAll( string filePath, out TimeSpan timeDiff, string storeID )
        {
            _timeStart = DateTime.Now;
            _storeID = storeID;
            _skuDatabase = DataAccessContext.ProductRepository.GetProductIDAndSku();
            DeleteAllProductKitGroupItem();
            return ImportProductKitItem( filePath, out timeDiff, storeID );
        }

        public ProductImportStatus ImportProductKitItemOverwrite( string filePath, out TimeSpan timeDiff, string storeID )
        {
            _timeStart = DateTime.Now;
            _storeID = storeID;
            _skuDatabase = DataAccessContext.ProductRepository.GetProductIDAndSku();
            return ImportProductKitItem( filePath, out timeDiff, storeID );
        }

    }
}
