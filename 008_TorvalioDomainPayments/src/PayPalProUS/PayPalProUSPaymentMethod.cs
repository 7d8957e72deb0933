/*
 * Manages PayPal Pro recurring payment profiles for stored orders: it changes a profile's status
 * at PayPal and turns each recurring payment into a child order. ManageRecurring sends a
 * status-change request through the caller from PayPalProUSUtilities. After a successful Cancel it
 * emails the customer and the company from a text template. CreateChildOrderByPayPalRefenceID maps
 * a PayPal reference ID to its parent order item. It clones the parent order and item into new
 * records using that period's tax, shipping and discount, then advances the profile's sequence
 * counter.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain;
using com.paypal.sdk.services;
using System.IO;
using Torvalio.Domain.Orders;
using com.paypal.sdk.util;
using Torvalio;
using System.Web;
using Torvalio.Shared.Utilities;
using Torvalio.WebAppLib;
using Torvalio.Deluxe.Domain.CustomerReward;

namespace Torvalio.Domain.Payments.PayPalProUS
{
    public class PayPalProUSPaymentMethod : OnPayPalProUSPaymentMethod
    {
        /// <summary>
        /// ToString sends each member name verbatim as the ACTION field, so renaming a member
        /// changes the request that goes to PayPal.
        /// </summary>
        public enum RecurringStatus { Cancel = 0, Suspend = 1, Reactivate = 2 }

        /// <summary>
        /// Builds an HTML fragment from the first error entry of a decoded reply; any later error
        /// entries are left out.
        /// </summary>
        private static string CreateErrorMessage( NVPCodec decoder )
        {
            return "<b>ErrorCode</b><br /> " + 
                decoder["L_ERRORCODE0"] + "<br /><b>Description</b><br />" +
                decoder["L_SHORTMESSAGE0"] + " - " + decoder["L_LONGMESSAGE0"];
        }

        private static string CreateErrorMessage( string productName, NVPCodec decoder )
        {
            return "Productname : " + productName + "<br/>" + CreateErrorMessage( decoder );
        }

        /// <summary>
        /// Produces a starred banner with the username and customer email, which is put in front of
        /// the company's copy of the cancellation email.
        /// </summary>
        private static string CreateInformationMerchant( string emailCustomer, string username )
        {
            string result = string.Empty;

            result = "*******************************************\r\n";
            result += "Username: " + username + "\r\n";
            result += "Email Customer: " + emailCustomer + "\r\n";
            result += "*******************************************\r\n";

            return result;
        }

        private static void SendEmailCancelRecurring( string emailCustomer, string username, string orderID, string companyEmail )
        {
            string strData;

            // The template path is resolved through the current HTTP context, so this needs a live
            // request; [OrderID], [ProductName] and [CancelDate] are replaced below.
            using (StreamReader sr = File.OpenText( HttpContext.Current.Server.MapPath( "~/ContentTemplates/" ) + "RecurringCanceledConfirmation.txt" ))
            {
                strData = sr.ReadToEnd();
            }

            IList<OrderItem> orderItemList = DataAccessContext.OrderItemRepository.GetByOrderID( orderID );
            string productName = string.Empty;

            // Only the first item's name is used, with <br> turned into line breaks; an order with
            // no items leaves the product name empty.
            if (orderItemList.Count > 0)
                productName = orderItemList[0].Name.Replace( "<br>", "\r\n" );

            strData = strData.Replace( "[OrderID]", orderID );
            strData = strData.Replace( "[ProductName]", productName );
            strData = strData.Replace( "[CancelDate]", DateTime.Today.ToShortDateString() );

            // The customer gets the plain template text; only the company's copy, sent second,
            // gets the merchant banner in front.
            WebUtilities.SendMail( companyEmail, emailCustomer, "Recurring Canceled Confirmation", strData );

            strData = CreateInformationMerchant( emailCustomer, username ) + strData;
            WebUtilities.SendMail( companyEmail, companyEmail, "Recurring Canceled Confirmation", strData );
        }

        /// <summary>
        /// Sends the status change to the gateway. On success it sends the cancel email only when
        /// the action is Cancel.
        /// </summary>
        public static bool ManageRecurring( string profileID, string emailCustomer, string username, string orderID, RecurringStatus action, string companyEmail, string note, out string errorMessage )
        {
            errorMessage = string.Empty;

            NVPCallerServices caller = PayPalProUSUtilities.CreatePayPalAPI();

            NVPCodec encoder = new NVPCodec();
            encoder["METHOD"] = "ManageRecurringPaymentsProfileStatus";
            encoder["ACTION"] = action.ToString();
            encoder["NOTE"] = note;
            encoder["PROFILEID"] = profileID;
            string results = encoder.Encode();
            string retValue = caller.Call( results );

            NVPCodec decoder = new NVPCodec();
            decoder.Decode( retValue );

            string ack = decoder["ACK"];
            // Success and SuccessWithWarning both count as success; a missing ACK or any other
            // value returns false with an HTML message built from the first error.
            if (ack != null && ( ack == "Success" || ack == "SuccessWithWarning" ))
            {
                if (action == RecurringStatus.Cancel)
                    SendEmailCancelRecurring( emailCustomer, username, orderID, companyEmail );
                return true;
            }
            else
            {
                errorMessage = CreateErrorMessage( decoder );
                return false;
            }
        }

        private static OrderItem GetParentOrderItem( string recurringID )
        {
            // Two lookups: the recurring reference ID resolves to an order item ID, and that ID
            // then resolves to the item itself.
            string orderItemID = DataAccessContext.RecurringProfileRepository.GetOrderItemIDByReferenceID( recurringID );

            return DataAccessContext.OrderItemRepository.GetOne( orderItemID );
        }

        private static void UpdateRecurringProfile( RecurringProfile recurringProfile, DateTime updateTime )
        {
            // Each processed notification adds one to the sequence, whether or not a child order
            // was created for it.
            recurringProfile.RecurringSequence += 1;
            recurringProfile.UpdateTime = updateTime;
            DataAccessContext.RecurringProfileRepository.Save( recurringProfile );
        }

        private static Order CreateChildOrder( RecurringProfile recurringProfile, decimal itemPrice, Order parentOrder, string gatewayPaymentStatus, string recurringPeriod )
        {
            decimal tempTax = 0;
            decimal tempShipping = 0;
            decimal tempDiscount = 0;

            // Any period other than exactly "Regular" or "Trial" leaves tax, shipping and discount
            // at zero.
            if (recurringPeriod == "Regular")
            {
                tempTax = recurringProfile.RegularTax;
                tempShipping = recurringProfile.RegularShipping;
                tempDiscount = recurringProfile.RegularDiscount;
            }
            else if (recurringPeriod == "Trial")
            {
                tempTax = recurringProfile.TrialTax;
                tempShipping = recurringProfile.TrialShipping;
                tempDiscount = recurringProfile.TrialDiscount;
            }
            // Turns the notified gross amount into the subtotal by adding back the discount and
            // removing shipping and tax; for example, 50 with discount 5, shipping 8 and tax 2
            // gives 45.
            itemPrice = itemPrice + tempDiscount - tempShipping - tempTax;
            Order childOrder = ( Order ) parentOrder.Clone();

            string orderStatus = "New";
            // The clone keeps the parent's other details; OrderID is reset to "0" before Save, and
            // the caller checks the ID that Save returns.
            childOrder.OrderID = "0";
            childOrder.Status = orderStatus;
            childOrder.Subtotal = itemPrice;
            childOrder.Tax = tempTax;
            childOrder.ShippingCost = tempShipping;
            childOrder.CouponID = "";
            childOrder.CouponDiscount = tempDiscount;
            childOrder.GiftCertificateCode = "";
            childOrder.GiftCertificate = 0;
            childOrder.GiftRegistryID = "";
            childOrder.HandlingFee = 0;
            childOrder.ParentID = parentOrder.OrderID;
            childOrder.GatewayOrderID = childOrder.OrderID;
            childOrder.GatewayPaymentStatus = gatewayPaymentStatus;
            // The comparison ignores case; only a completed status marks the payment complete and
            // updates reward points, and this happens before the order is saved.
            if (gatewayPaymentStatus.ToLower() == "completed")
            {
                childOrder.PaymentComplete = true;
                CustomerRewardPoint.UpdateRewardPoint( childOrder );
            }
            else
                childOrder.PaymentComplete = false;

            return DataAccessContext.OrderRepository.Save( childOrder );
        }

        private static void CreateChildOrderItem( RecurringProfile recurringProfile, Order newOrder, OrderItem parentOrderItem, string recurringStatus, string recurringPeriod, string recurringReceiptID, DateTime updateTime )
        {
            // The item is saved first so that its new OrderItemID exists before the recurring
            // record that points to it is written.
            OrderItem childOrderItem = ( OrderItem ) parentOrderItem.Clone();
            OrderItemRecurring childOrderItemRecurring = new OrderItemRecurring();

            childOrderItem.OrderItemID = "0";
            childOrderItem.OrderID = newOrder.OrderID;
            childOrderItem.RecurringID = recurringProfile.RecurringID;
            childOrderItem = DataAccessContext.OrderItemRepository.Save( childOrderItem );

            string orderItemID = childOrderItem.OrderItemID;
            childOrderItemRecurring.OrderItemID = orderItemID;
            childOrderItemRecurring.RecurringStatus = recurringStatus;
            childOrderItemRecurring.RecurringPeriod = recurringPeriod;
            childOrderItemRecurring.UpdateTime = updateTime;
            childOrderItemRecurring.RecurringReceiptID = recurringReceiptID;

            DataAccessContext.OrderItemRepository.UpdateRecurringItem( childOrderItemRecurring );
        }

        public override string Name
        {
            get { return "PayPal Pro"; }
        }

        public override bool ProcessPayment( decimal amount, Currency currency, Culture culture, CheckoutDetails checkout, out ProcessPaymentResult result )
        {
            throw new Exception();
        }

        /// <summary>
        /// Returns "0" when the reference maps to no item or the item's order ID is not positive.
        /// On the first notification (sequence 0) it only advances the sequence and returns the
        /// parent order's ID. Later notifications create a child order, plus its item only when the
        /// saved order ID is positive. allSequence reports the new sequence; for example, 0 becomes
        /// 1 on the first call.
        /// </summary>
        public static string CreateChildOrderByPayPalRefenceID( string referenceID, decimal itemPrice, string recurringStatus, string gatewayPaymentstatus, string recurringReceiptID, string recurringPeriod, DateTime updateTime, out int allSequence )
        {
            allSequence = 0;
            OrderItem orderItem = GetParentOrderItem( referenceID );

            if (orderItem == null)
                return "0";

            if (ConvertUtilities.ToInt32( orderItem.OrderID ) <= 0)
                return "0";

            RecurringProfile recurringProfile = DataAccessContext.RecurringProfileRepository.GetOne( orderItem.RecurringID );
            Order newOrder = DataAccessContext.OrderRepository.GetOne( orderItem.OrderID );

            if (recurringProfile.RecurringSequence > 0)
            {
                newOrder = CreateChildOrder( recurringProfile, itemPrice, newOrder, gatewayPaymentstatus, recurringPeriod );

                string newTempOrderID = newOrder.OrderID;

                if (ConvertUtilities.ToInt32( newTempOrderID ) > 0)
                {
                    CreateChildOrderItem( recurringProfile, newOrder, orderItem, recurringStatus, recurringPeriod, recurringReceiptID, updateTime );
                }
            }

            UpdateRecurringProfile( recurringProfile, updateTime );
            allSequence = recurringProfile.RecurringSequence;

            return newOrder.OrderID;
        }
    }
}
