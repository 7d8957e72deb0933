/*
 * Writes orders as tab-separated text into an in-memory stream, one header line and then one line
 * per order. GenerateHeader and GenerateDetail must list the same fields in the same order; each
 * has 64 columns. Under a multistore license both add StoreID as a 65th column.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Orders;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Domain.Products;
using Torvalio.Deluxe.Domain;

namespace Torvalio.Domain.Orders
{
    public class OrderExporter
    {
        /// <summary>
        /// Header names are wrapped in double quotes, while GenerateDetail writes its values
        /// unquoted.
        /// </summary>
        private string GenerateHeader()
        {
            // The three parts hold 16 billing, 14 shipping and 34 payment and status columns. A
            // column added here must be added at the same place in GenerateDetail.
            string header1 = "\"OrderID\"\t\"CustomerID\"\t\"OrderDate\"\t\"UserName\"\t\"FirstName\"\t\"LastName\"\t\"Company\"\t\"Address1\"\t\"Address2\"\t\"City\"\t\"State\"\t\"Zip\"\t\"Country\"\t\"Phone\"\t\"Fax\"\t\"Email\"";
            string header2 = "\t\"ShippingFirstName\"\t\"ShippingLastName\"\t\"ShippingCompany\"\t\"ShippingAddress1\"\t\"ShippingAddress2\"\t\"ShippingCity\"\t\"ShippingState\"\t\"ShippingZip\"\t\"ShippingCountry\"\t\"ShippingPhone\"\t\"ShippingFax\"\t\"ShippingResidential\"\t\"CustomerComments\"\t\"ShippedDate\"";
            string header3 = "\t\"ShippingMethod\"\t\"PaymentMethod\"\t\"GatewayPaymentStatus\"\t\"GatewayOrderID\"\t\"PaymentComplete\"\t\"Processed\"\t\"Status\"\t\"Cancelled\"\t\"IPAddress\"\t\"CouponID\"\t\"Subtotal\"\t\"Tax\"\t\"ShippingCost\"\t\"CouponDiscount\"\t\"BaseCurrencyCode\"\t\"UserCurrencyCode\"\t\"UserConversionRate\"\t\"InvoiceNotes\"\t\"ShippingID\"\t\"GiftCertificateCode\"\t\"GiftCertificate\"\t\"TrackingNumber\"\t\"TrackingMethod\"\t\"GiftRegistryID\"\t\"ShowShippingAddress\"\t\"HandlingFee\"\t\"QbPostDate\"\t\"QbReferenceCode\"\t\"ContainsRecurring\"\t\"ParentID\"\t\"PaymentToken\"\t\"AvsAddrStatus\"\t\"AvsZipStatus\"\t\"CvvStatus\"";

            // Checked separately from the same check in GenerateDetail, so both lines gain or lack
            // StoreID together as long as the license result does not change mid-export.
            if ( KeyUtilities.IsMultistoreLicense() )
                return header1 + header2 + header3 + "\t\"StoreID\"";
            else
                return header1 + header2 + header3;
        }

        /// <summary>
        /// Reads each order field into a string, with dates, flags and amounts formatted through
        /// ConvertUtilities, and joins them with tabs in header order.
        /// </summary>
        private string GenerateDetail( Order order )
        {
            string orderID = order.OrderID;
            string customerID = order.CustomerID;
            string orderDate = ConvertUtilities.ToString( order.OrderDate );
            string username = order.UserName;
            string firstName = order.Billing.FirstName;
            string lastName = order.Billing.LastName;
            string company = order.Billing.Company;
            string address1 = order.Billing.Address1;
            string address2 = order.Billing.Address2;
            string city = order.Billing.City;
            string state = order.Billing.State;
            string zip = order.Billing.Zip;
            string country = order.Billing.Country;
            string phone = order.Billing.Phone;
            string fax = order.Billing.Fax;
            string email = order.Email;
            string shippingFirstName = order.Shipping.FirstName;
            string shippingLastName = order.Shipping.LastName;
            string shippingCompany = order.Shipping.Company;
            string shippingAddress1 = order.Shipping.Address1;
            string shippingAddress2 = order.Shipping.Address2;
            string shippingCity = order.Shipping.City;
            string shippingState = order.Shipping.State;
            string shippingZip = order.Shipping.Zip;
            string shippingCountry = order.Shipping.Country;
            string shippingPhone = order.Shipping.Phone;
            string shippingFax = order.Shipping.Fax;
            string residential = ConvertUtilities.ToString( order.Shipping.Residential );
            // Line feeds are removed from the free-text comments so one order stays on one line.
            // Invoice notes get the same treatment below.
            string customerComments = order.CustomerComments.Replace( "\n", "" );
            string shippedDate = ConvertUtilities.ToString( order.ShippedDate );
            string shippingMethod = order.ShippingMethod;
            string paymentMethod = order.PaymentMethod;
            string gatewayPaymentStatus = order.GatewayPaymentStatus;
            string gatewayOrderID = order.GatewayOrderID;
            string paymentComplete = ConvertUtilities.ToString( order.PaymentComplete );
            string processed = ConvertUtilities.ToString( order.Processed );
            string status = order.Status;
            string cancelled = ConvertUtilities.ToString( order.Cancelled );
            string ipAddress = order.IPAddress;
            string couponID = order.CouponID;
            string subtotal = ConvertUtilities.ToString( order.Subtotal );
            string tax = ConvertUtilities.ToString( order.Tax );
            string shippingCost = ConvertUtilities.ToString( order.ShippingCost );
            string couponDiscount = ConvertUtilities.ToString( order.CouponDiscount );
            string baseCurrencyCode = order.BaseCurrencyCode;
            string userCurrencyCode = order.UserCurrencyCode;
            string userConversionRate = ConvertUtilities.ToString( order.UserConversionRate );
            string invoiceNotes = order.InvoiceNotes.Replace( "\n", "" );
            string shippingID = order.ShippingID;
            string giftCertificateCode = order.GiftCertificateCode;
            string giftCertificate = ConvertUtilities.ToString( order.GiftCertificate );
            string trackingNumber = order.TrackingNumber;
            string trackingMethod = order.TrackingMethod;
            string giftRegistryID = order.GiftRegistryID;
            string showShippingAddress = ConvertUtilities.ToString( order.ShowShippingAddress );
            string handlingFee = ConvertUtilities.ToString( order.HandlingFee );
            string qbPostDate = ConvertUtilities.ToString( order.QbPostDate );
            string qbReferenceCode = order.QbReferenceCode;
            string containsRecurring = ConvertUtilities.ToString( order.ContainsRecurring );
            string parentID = order.ParentID;
            string paymentToken = order.PaymentToken;
            string avsAddrStatus = order.AvsAddrStatus;
            string avsZipStatus = order.AvsZipStatus;
            string cvvStatus = order.CvvStatus;
            string storeID = order.StoreID;

            // Field order here matches header1, header2 and header3 one for one, so the values
            // line up with their column names.
            string detail = orderID + "\t" + customerID + "\t" + orderDate + "\t" + username + "\t" + firstName + "\t" + lastName + "\t" + company + "\t" + address1 + "\t" + address2 + "\t" + city + "\t" + state + "\t" + zip +
                "\t" + country + "\t" + phone + "\t" + fax + "\t" + email + "\t" + shippingFirstName + "\t" + shippingLastName + "\t" + shippingCompany + "\t" + shippingAddress1 + "\t" + shippingAddress2 +
                "\t" + shippingCity + "\t" + shippingState + "\t" + shippingZip + "\t" + shippingCountry + "\t" + shippingPhone + "\t" + shippingFax + "\t" + residential + "\t" + customerComments + "\t" + shippedDate +
                "\t" + shippingMethod + "\t" + paymentMethod + "\t" + gatewayPaymentStatus + "\t" + gatewayOrderID + "\t" + paymentComplete + "\t" + processed + "\t" + status + "\t" + cancelled + "\t" + ipAddress + "\t" + couponID +
                "\t" + subtotal + "\t" + tax + "\t" + shippingCost + "\t" + couponDiscount + "\t" + baseCurrencyCode + "\t" + userCurrencyCode + "\t" + userConversionRate + "\t" + invoiceNotes + "\t" + shippingID + "\t" + giftCertificateCode
                + "\t" + giftCertificate + "\t" + trackingNumber + "\t" + trackingMethod + "\t" + giftRegistryID + "\t" + showShippingAddress + "\t" + handlingFee + "\t" + qbPostDate + "\t" + qbReferenceCode + "\t" + containsRecurring + "\t" + parentID
                + "\t" + paymentToken + "\t" + avsAddrStatus + "\t" + avsZipStatus + "\t" + cvvStatus;
            if ( KeyUtilities.IsMultistoreLicense() )
                return detail + "\t" + storeID;
            else
                return detail;

        }

        /// <summary>
        /// An empty list yields no header and no rows. The returned stream's position is at the end
        /// of the written data, so a reader must seek to the start or use ToArray.
        /// </summary>
        public MemoryStream ExportToStream( IList<Order> ordersList )
        {
            MemoryStream ms = new MemoryStream();
            // Encoding.Unicode writes UTF-16 little-endian, so every character takes at least two
            // bytes.
            StreamWriter writer = new StreamWriter( ms, Encoding.Unicode );

            if ( ordersList.Count > 0 )
            {
                writer.WriteLine( GenerateHeader() );

                foreach ( Order order in ordersList )
                {
                    string detail = GenerateDetail( order );
                    writer.WriteLine( detail );
                }
            }

            // The writer is flushed but not disposed, because disposing a StreamWriter also closes
            // the MemoryStream being returned.
            writer.Flush();
            return ms;
        }
    }
}
