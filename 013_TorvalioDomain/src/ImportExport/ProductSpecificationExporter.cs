/*
 * Writes product specifications as CSV rows of SKU, specification item ID and value into a new
 * MemoryStream. A header row is written only when the list has entries, so an empty list yields an
 * empty stream. The stream is left positioned at its end, so a caller must rewind it before
 * reading.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Torvalio.Domain.Products;

namespace Torvalio.Domain.ImportExport
{
    public class ProductSpecificationExporter
    {
        private string GenerateHeader()
        {
            string result =
                "\"Sku\",\"SpecificationItemID\",\"Value\"";

            return result;
        }

        /// <summary>
        /// Fields are joined with plain commas; the value is quoted. Each row costs one product lookup
        /// to find its SKU.
        /// </summary>
        private string GenerateDetail( ProductSpecification spec, Culture culture, string storeID)
        {
            string sku = DataAccessContext.ProductRepository.GetOne( culture, spec.ProductID, storeID ).Sku;
            string specificationItemID = spec.SpecificationItemID;
            string value = spec.Value;

            string result =
                sku + "," +
                specificationItemID + "," +
                QuoteField( value );

            return result;
        }

        private string QuoteField( string field )
        {
            // Doubles embedded quotes and wraps the value in quotes, so a"b becomes "a""b" and
            // null becomes "".
            return "\"" + (field ?? string.Empty).Replace( "\"", "\"\"" ) + "\"";
        }

        public MemoryStream ExportToStream( IList<ProductSpecification> specList, Culture culture, string storeID)
        {
            MemoryStream ms = new MemoryStream();
            StreamWriter streamWriter = new StreamWriter( ms );

            if (specList.Count > 0)
            {
                streamWriter.WriteLine( GenerateHeader() );

                foreach (ProductSpecification spec in specList)
                {
                    string result = GenerateDetail(spec, culture, storeID);
                    streamWriter.WriteLine(result);
                }
            }
            // The writer is flushed but not disposed, because disposing it would also close the
            // returned stream.
            streamWriter.Flush();

            return ms;
        }
    }
}
