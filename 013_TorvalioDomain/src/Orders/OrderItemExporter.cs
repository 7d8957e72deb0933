/*
 * Exports order items as comma-separated lines into an in-memory stream. GetOrderItemList first
 * flattens the items of several orders into one list in order, and ExportToStream writes a header
 * and then one detail line per item. The text fields Name, Sku, Model and UploadFile pass through
 * QuoteField.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Orders;
using Torvalio.Shared.Utilities;

namespace Torvalio.Domain.Orders
{
    public class OrderItemExporter
    {
        private string GenerateHeader()
        {
            // Fourteen columns; GenerateDetail quotes Name, Sku, Model and UploadFile when they hold
            // a comma, quote or line break, so such a value stays inside its field.
            return "\"OrderItemID\",\"OrderID\",\"ProductID\",\"Quantity\",\"Name\",\"Sku\",\"Model\",\"UnitPrice\",\"SecondaryUnitPrice\",\"Options\",\"GiftRegistryItemID\",\"UploadFile\",\"RecurringID\",\"DownloadCount\"";
        }

        /// <summary>
        /// Leaves a value untouched unless it contains a comma, a double quote, CR or LF. Then it
        /// doubles each inner quote and wraps the value in quotes: Blue, Large becomes "Blue,
        /// Large", and 5" tile becomes "5"" tile". Null is returned as null and becomes empty text
        /// when concatenated.
        /// </summary>
        private static string QuoteField( string value )
        {
            if ( value == null || value.IndexOfAny( new char[] { ',', '"', '\r', '\n' } ) < 0 )
                return value;
            return "\"" + value.Replace( "\"", "\"\"" ) + "\"";
        }

        private string GenerateDetail( OrderItem orderItem )
        {
            string orderItemID = orderItem.OrderItemID;
            string orderID = orderItem.OrderID;
            string productID = orderItem.ProductID;
            string quantity = ConvertUtilities.ToString( orderItem.Quantity );
            string name = orderItem.Name;
            string sku = orderItem.Sku;
            string model = orderItem.Model;
            string unitPrice = ConvertUtilities.ToString( orderItem.UnitPrice );
            // SecondaryUnitPrice and Options are written as empty columns so the line keeps its
            // fourteen fields.
            string secondUnitPrice = String.Empty;
            string options = String.Empty;
            string giftRegistryItemID = orderItem.GiftRegistryItemID;
            string uploadFile = orderItem.UploadFile;
            string recurringID = orderItem.RecurringID;
            string numDownload = ConvertUtilities.ToString( orderItem.DownloadCount );

            string detail = orderItemID + "," + orderID + "," + productID + "," +
                quantity + "," + QuoteField( name ) + "," + QuoteField( sku ) + "," + QuoteField( model ) + "," + unitPrice + "," + secondUnitPrice + "," + options + "," + giftRegistryItemID + "," + QuoteField( uploadFile ) + "," + recurringID + "," + numDownload;

            return detail;
        }

        /// <summary>
        /// Keeps the order of the orders and of each order's items, and duplicates nothing itself.
        /// </summary>
        public IList<OrderItem> GetOrderItemList( IList<Order> orderList )
        {
            List<OrderItem> returnList = new List<OrderItem>();

            foreach ( Order order in orderList )
            {
                foreach ( OrderItem orderItem in order.OrderItems )
                {
                    returnList.Add( orderItem );
                }
            }

            return returnList;
        }

        public MemoryStream ExportToStream( IList<OrderItem> orderItemList )
        {
            MemoryStream ms = new MemoryStream();
            // This StreamWriter uses the default encoding, UTF-8. An empty list writes no header.
            // The writer is left open because closing it would close the returned stream.
            StreamWriter writer = new StreamWriter( ms );

            if ( orderItemList.Count > 0 )
            {
                writer.WriteLine( GenerateHeader() );

                foreach ( OrderItem orderItem in orderItemList )
                {
                    string detail = GenerateDetail( orderItem );
                    writer.WriteLine( detail );
                }
            }

            writer.Flush();
            return ms;
        }
    }
}
