/*
 * Writes a list of product kit items as CSV text into an in-memory stream: one header row, then
 * one row per item whose SKU is looked up from the product repository by the item's ProductID.
 */
using System.Collections.Generic;
using System.IO;
using System.Collections;
using Torvalio.Domain.Products;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Domain.ImportExport
{
    public class ProductKitGroupItemExporter
    {
        private string convertBoolToCSV( bool value )
        {
            if (value)
                return "Yes";
            else
                return "No";
        }

        private string GenerateHeader()
        {
            return "\"ProductKitGroupID\",\"Sku\",\"Quantity\",\"IsUserDefinedQuantity\",\"IsDefault\"";
        }

        private string GenerateDetail( ProductKitItem item, Culture culture, string storeID )
        {
            string productKitGroupID =
                item.ProductKitGroupID;
            // One repository lookup per item, and its Sku is read directly from the returned
            // product.
            string productSKU =
                DataAccessContext.ProductRepository.GetOne( culture, item.ProductID, storeID ).Sku;
            string quantity =
                item.Quantity.ToString();
            string isUserDefinedQuantity =
                convertBoolToCSV( item.IsUserDefinedQuantity );
            string isDefault =
                convertBoolToCSV( item.IsDefault );
            
            // Header names are quoted but detail values are joined as written, in the same column
            // order as the header.
            return  productKitGroupID + "," +
                    productSKU + "," +
                    quantity + "," +
                    isUserDefinedQuantity + "," +
                    isDefault;
        }

        public MemoryStream ExportToStream( IList<ProductKitItem> kitItemList, Culture culture, string storeID )
        {
            MemoryStream memStream = new MemoryStream();
            StreamWriter streamWriter = new StreamWriter( memStream );

            // An empty list yields an empty stream with no header row.
            if (kitItemList.Count > 0)
            {
                streamWriter.WriteLine( GenerateHeader() );
                foreach (ProductKitItem item in kitItemList)
                {
                    string kitItemLine = GenerateDetail( item, culture, storeID );
                    streamWriter.WriteLine( kitItemLine );
                }
            }
            // Flush pushes buffered text into memStream; the writer is not disposed, so the stream
            // stays open, and its Position is left at the end, so a reader must rewind first.
            streamWriter.Flush();
            
            return memStream;
        }
    }
}
