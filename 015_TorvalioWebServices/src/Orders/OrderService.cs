/*
 * Lists, adds, updates and deletes orders through service calls, translating between the domain
 * Order and the OrderConstraints wire type. Each public method rejects a request whose ticket has
 * no session in WcfSessionPool with an authentication error before it reaches its repository
 * calls. ListOrders runs an eBay order import, searches the repository and maps each Order outward
 * through ConvertOrderToConstraints. AddOrders and UpdateOrders map each request inward through
 * SaveOrder, onto a new Order or onto one loaded by ID. The batch methods keep going after a
 * failed entry, log it, and report the failed entries as a comma-separated list in ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvalio.Domain;
using Torvalio.Deluxe.Domain;
using Torvalio.WebServices.Security;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Stores;
using Torvalio.Base.Domain;
using Torvalio.WebServices.Products;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.SearchFilters;
using Torvalio.WebServices.Customers;
using Torvalio.eBay;
using Torvalio.WebAppLib;

namespace Torvalio.WebServices.Orders
{
    /// <summary>
    /// Holds no fields of its own; its state lives behind the static DataAccessContext and
    /// DataAccessContextDeluxe repositories and the WcfSessionPool.
    /// </summary>
    public class OrderService : IOrderService
    {
        /// <summary>
        /// Copies an Order into a new OrderConstraints field by field, building new Billing,
        /// Shipping, item and recurring objects rather than passing domain objects out.
        /// Order.Billing and Order.Shipping are read without a null check, so both must be set.
        /// SaveOrder copies nearly the same fields the other way, but it never takes OrderID from a
        /// request, so a field added to the wire type has to be handled in both places.
        /// </summary>
        private OrderConstraints ConvertOrderToConstraints( Order order )
        {
            OrderConstraints conConstraints = new OrderConstraints();

            conConstraints.AvsAddrStatus = order.AvsAddrStatus;
            conConstraints.AvsZipStatus = order.AvsZipStatus;
            conConstraints.BaseCurrencyCode = order.BaseCurrencyCode;
            conConstraints.Cancelled = order.Cancelled;
            conConstraints.ContainsRecurring = order.ContainsRecurring;
            conConstraints.CouponDiscount = order.CouponDiscount;
            conConstraints.CouponID = order.CouponID;
            conConstraints.CustomerComments = order.CustomerComments;
            conConstraints.CustomerID = order.CustomerID;
            conConstraints.CvvStatus = order.CvvStatus;
            conConstraints.Email = order.Email;
            conConstraints.GatewayOrderID = order.GatewayOrderID;
            conConstraints.GatewayPaymentStatus = order.GatewayPaymentStatus;
            conConstraints.GiftCertificate = order.GiftCertificate;
            conConstraints.GiftCertificateCode = order.GiftCertificateCode;
            conConstraints.GiftRegistryID = order.GiftRegistryID;
            conConstraints.HandlingFee = order.HandlingFee;
            conConstraints.InvoiceNotes = order.InvoiceNotes;
            conConstraints.IPAddress = order.IPAddress;
            conConstraints.IsQBExported = order.IsQBExported;
            conConstraints.OrderDate = order.OrderDate;
            conConstraints.OrderID = order.OrderID;
            conConstraints.ParentID = order.ParentID;
            conConstraints.PaymentComplete = order.PaymentComplete;
            conConstraints.PaymentMethod = order.PaymentMethod;
            conConstraints.PaymentToken = order.PaymentToken;
            conConstraints.Processed = order.Processed;
            conConstraints.QbPostDate = order.QbPostDate;
            conConstraints.QbReferenceCode = order.QbReferenceCode;
            conConstraints.QBTxnID = order.QBTxnID;
            conConstraints.ShippedDate = order.ShippedDate;
            conConstraints.ShippingCost = order.ShippingCost;
            conConstraints.ShippingID = order.ShippingID;
            conConstraints.ShippingMethod = order.ShippingMethod;
            conConstraints.ShowShippingAddress = order.ShowShippingAddress;
            conConstraints.Status = order.Status;
            conConstraints.StoreID = order.StoreID;
            conConstraints.Subtotal = order.Subtotal;
            conConstraints.Tax = order.Tax;
            conConstraints.TrackingMethod = order.TrackingMethod;
            conConstraints.TrackingNumber = order.TrackingNumber;
            conConstraints.UserConversionRate = order.UserConversionRate;
            conConstraints.UserCurrencyCode = order.UserCurrencyCode;
            conConstraints.UserName = order.UserName;
            conConstraints.PONumber = order.PONumber;
            conConstraints.IsTaxExempt = order.IsTaxExempt;
            conConstraints.TaxExemptID = order.TaxExemptID;
            conConstraints.TaxExemptCountry = order.TaxExemptCountry;
            conConstraints.TaxExemptState = order.TaxExemptState;
            conConstraints.RedeemPoint = order.RedeemPoint;
            conConstraints.RedeemPrice = order.RedeemPrice;
            conConstraints.PointEarned = order.PointEarned;
            conConstraints.IsPointApplied = order.IsPointApplied;
            conConstraints.IsSubscriptionApplied = order.IsSubscriptionApplied;

            conConstraints.Billing = new AddressConstraints();
            conConstraints.Billing.Address1 = order.Billing.Address1;
            conConstraints.Billing.Address2 = order.Billing.Address2;
            conConstraints.Billing.City = order.Billing.City;
            conConstraints.Billing.Company = order.Billing.Company;
            conConstraints.Billing.Country = order.Billing.Country;
            conConstraints.Billing.Fax = order.Billing.Fax;
            conConstraints.Billing.FirstName = order.Billing.FirstName;
            conConstraints.Billing.LastName = order.Billing.LastName;
            conConstraints.Billing.Phone = order.Billing.Phone;
            conConstraints.Billing.State = order.Billing.State;
            conConstraints.Billing.Zip = order.Billing.Zip;

            conConstraints.Shipping = new ShippingAddressConstraints();
            conConstraints.Shipping.Address1 = order.Shipping.Address1;
            conConstraints.Shipping.Address2 = order.Shipping.Address2;
            conConstraints.Shipping.City = order.Shipping.City;
            conConstraints.Shipping.Company = order.Shipping.Company;
            conConstraints.Shipping.Country = order.Shipping.Country;
            conConstraints.Shipping.Fax = order.Shipping.Fax;
            conConstraints.Shipping.FirstName = order.Shipping.FirstName;
            conConstraints.Shipping.LastName = order.Shipping.LastName;
            conConstraints.Shipping.Phone = order.Shipping.Phone;
            conConstraints.Shipping.State = order.Shipping.State;
            conConstraints.Shipping.Zip = order.Shipping.Zip;
            // The domain property is Residential and the wire property is IsResidential; SaveOrder
            // maps it back through the ShippingAddress constructor.
            conConstraints.Shipping.IsResidential = order.Shipping.Residential;

            foreach ( OrderItem item in order.OrderItems )
            {
                OrderItemConstraints olItem = new OrderItemConstraints();
                olItem.DownloadCount = item.DownloadCount;
                olItem.GiftRegistryItemID = item.GiftRegistryItemID;
                olItem.Model = item.Model;
                olItem.Name = item.Name;
                olItem.OrderID = item.OrderID;
                olItem.OrderItemID = item.OrderItemID;
                olItem.ProductID = item.ProductID;
                olItem.Quantity = item.Quantity;
                olItem.RecurringID = item.RecurringID;
                olItem.Sku = item.Sku;
                olItem.UnitPrice = item.UnitPrice;
                olItem.UploadFile = item.UploadFile;

                // Recurring details are optional per item; when the domain item has none, the wire
                // item's OrderItemRecurring is left unassigned here.
                if ( item.OrderItemRecurring != null )
                {
                    olItem.OrderItemRecurring = new OrderItemRecurringConstraints();
                    olItem.OrderItemRecurring.OrderItemID = item.OrderItemRecurring.OrderItemID;
                    olItem.OrderItemRecurring.RecurringPeriod = item.OrderItemRecurring.RecurringPeriod;
                    olItem.OrderItemRecurring.RecurringReceiptID = item.OrderItemRecurring.RecurringReceiptID;
                    olItem.OrderItemRecurring.RecurringStatus = item.OrderItemRecurring.RecurringStatus;
                    olItem.OrderItemRecurring.UpdateTime = item.OrderItemRecurring.UpdateTime;
                }
                // The list is created on the first item, so an order with no items yields
                // OrderItems == null rather than an empty list. Sent back unchanged through
                // UpdateOrders, that null makes SaveOrder leave the stored items alone instead of
                // deleting them.
                if ( conConstraints.OrderItems == null )
                    conConstraints.OrderItems = new List<OrderItemConstraints>();
                
                conConstraints.OrderItems.Add( olItem );
            }

            return conConstraints;
        }

        /// <summary>
        /// Applies a request onto order (a new Order for adds, a loaded one for updates), saves it,
        /// reconciles its items and returns what OrderRepository.Save returned. Fields guarded by a
        /// null check keep the order's current value when the request leaves them null. Fields
        /// assigned without a check (flags, amounts, dates and rates) are always replaced, so a
        /// partial update cannot leave them out. Example: an update with only Email set still
        /// overwrites Subtotal, Tax and Cancelled with whatever the request holds. OrderID is never
        /// taken from the request.
        /// </summary>
        private Order SaveOrder( Order order, OrderConstraints constraints )
        {
            if ( constraints.AvsAddrStatus != null )
                order.AvsAddrStatus = constraints.AvsAddrStatus;
            if ( constraints.AvsZipStatus != null )
                order.AvsZipStatus = constraints.AvsZipStatus;
            if ( constraints.BaseCurrencyCode != null )
                order.BaseCurrencyCode = constraints.BaseCurrencyCode;

            order.Cancelled = constraints.Cancelled;
            order.ContainsRecurring = constraints.ContainsRecurring;
            order.CouponDiscount = constraints.CouponDiscount;

            if ( constraints.CouponID != null )
                order.CouponID = constraints.CouponID;
            if ( constraints.CustomerComments != null )
                order.CustomerComments = constraints.CustomerComments;
            if ( constraints.CustomerID != null )
                order.CustomerID = constraints.CustomerID;
            if ( constraints.CvvStatus != null )
                order.CvvStatus = constraints.CvvStatus;
            if ( constraints.Email != null )
                order.Email = constraints.Email;
            if ( constraints.GatewayOrderID != null )
                order.GatewayOrderID = constraints.GatewayOrderID;
            if ( constraints.GatewayPaymentStatus != null )
                order.GatewayPaymentStatus = constraints.GatewayPaymentStatus;

            order.GiftCertificate = constraints.GiftCertificate;
            if ( constraints.GiftCertificateCode != null )
                order.GiftCertificateCode = constraints.GiftCertificateCode;
            if ( constraints.GiftRegistryID != null )
                order.GiftRegistryID = constraints.GiftRegistryID;
            order.HandlingFee = constraints.HandlingFee;
            if ( constraints.InvoiceNotes != null )
                order.InvoiceNotes = constraints.InvoiceNotes;
            if ( constraints.IPAddress != null )
                order.IPAddress = constraints.IPAddress;

            order.IsQBExported = constraints.IsQBExported;
            // Taken as sent, so an update must resend OrderDate: whatever the request holds
            // replaces the stored date.
            order.OrderDate = constraints.OrderDate;
            if ( constraints.ParentID != null )
                order.ParentID = constraints.ParentID;

            order.PaymentComplete = constraints.PaymentComplete;
            if ( constraints.PaymentMethod != null )
                order.PaymentMethod = constraints.PaymentMethod;
            if ( constraints.PaymentToken != null )
                order.PaymentToken = constraints.PaymentToken;

            order.Processed = constraints.Processed;
            order.QbPostDate = constraints.QbPostDate;
            if ( constraints.QbReferenceCode != null )
                order.QbReferenceCode = constraints.QbReferenceCode;
            if ( constraints.QBTxnID != null )
                order.QBTxnID = constraints.QBTxnID;


            order.ShippedDate = constraints.ShippedDate;
            order.ShippingCost = constraints.ShippingCost;
            if ( constraints.ShippingID != null )
                order.ShippingID = constraints.ShippingID;
            if ( constraints.ShippingMethod != null )
                order.ShippingMethod = constraints.ShippingMethod;

            order.ShowShippingAddress = constraints.ShowShippingAddress;
            if ( constraints.Status != null )
                order.Status = constraints.Status;
            if ( constraints.StoreID != null )
                order.StoreID = constraints.StoreID;
            order.Subtotal = constraints.Subtotal;
            order.Tax = constraints.Tax;

            if ( constraints.TrackingMethod != null )
                order.TrackingMethod = constraints.TrackingMethod;
            if ( constraints.TrackingNumber != null )
                order.TrackingNumber = constraints.TrackingNumber;
            order.UserConversionRate = constraints.UserConversionRate;
            if ( constraints.UserCurrencyCode != null )
                order.UserCurrencyCode = constraints.UserCurrencyCode;
            if ( constraints.UserName != null )
                order.UserName = constraints.UserName;

            if ( constraints.PONumber != null )
                order.PONumber = constraints.PONumber;
            // IsTaxExempt is assigned first and the check below reads the updated order. The
            // exemption ID, country and state are therefore applied only when the request itself
            // marks the order exempt; with IsTaxExempt false they are left as stored, not cleared.
            order.IsTaxExempt = constraints.IsTaxExempt;

            if ( order.IsTaxExempt )
            {
                if ( constraints.TaxExemptID != null )
                    order.TaxExemptID = constraints.TaxExemptID;
                if ( constraints.TaxExemptCountry != null )
                    order.TaxExemptCountry = constraints.TaxExemptCountry;
                if ( constraints.TaxExemptState != null )
                    order.TaxExemptState = constraints.TaxExemptState;
            }

            order.RedeemPoint = constraints.RedeemPoint;
            order.RedeemPrice = constraints.RedeemPrice;
            order.PointEarned = constraints.PointEarned;
            order.IsPointApplied = constraints.IsPointApplied;
            order.IsSubscriptionApplied = constraints.IsSubscriptionApplied;

            // Billing is rebuilt as a whole. Any part the request sends as null becomes an empty
            // string rather than keeping the stored value, which differs from the top-level fields
            // above. Example: a Billing with only City set produces an address whose other ten
            // parts are empty. A null Billing leaves the stored address unchanged.
            if ( constraints.Billing != null )
            {
                string firstName = string.Empty;
                string lastName = string.Empty;
                string company = string.Empty;
                string address1 = string.Empty;
                string address2 = string.Empty;
                string city = string.Empty;
                string state = string.Empty;
                string zip = string.Empty;
                string country = string.Empty;
                string phone = string.Empty;
                string fax = string.Empty;

                if ( constraints.Billing.Address1 != null )
                    address1 = constraints.Billing.Address1;
                if ( constraints.Billing.Address2 != null )
                    address2 = constraints.Billing.Address2;
                if ( constraints.Billing.City != null )
                    city = constraints.Billing.City;
                if ( constraints.Billing.Company != null )
                    company = constraints.Billing.Company;
                if ( constraints.Billing.Country != null )
                    country = constraints.Billing.Country;
                if ( constraints.Billing.Fax != null )
                    fax = constraints.Billing.Fax;
                if ( constraints.Billing.Phone != null )
                    phone = constraints.Billing.Phone;
                if ( constraints.Billing.State != null )
                    state = constraints.Billing.State;
                if ( constraints.Billing.Zip != null )
                    zip = constraints.Billing.Zip;
                if ( constraints.Billing.FirstName != null )
                    firstName = constraints.Billing.FirstName;
                if ( constraints.Billing.LastName != null )
                    lastName = constraints.Billing.LastName;
                
                // Arguments are positional, in the constructor's order (first and last name,
                // company, two address lines, city, state, zip, country, phone, fax), not in the
                // order the checks above run.
                Torvalio.Base.Domain.Address address = new Torvalio.Base.Domain.Address( firstName,lastName,company,address1,address2,city,state,zip,country,phone,fax );
                order.Billing = address;
            }

            // Same whole-rebuild rule as Billing; IsResidential is copied as sent, with no null
            // check.
            if ( constraints.Shipping != null )
            {
                string firstName = string.Empty;
                string lastName = string.Empty;
                string company = string.Empty;
                string address1 = string.Empty;
                string address2 = string.Empty;
                string city = string.Empty;
                string state = string.Empty;
                string zip = string.Empty;
                string country = string.Empty;
                string phone = string.Empty;
                string fax = string.Empty;

                if ( constraints.Shipping.Address1 != null )
                    address1 = constraints.Shipping.Address1;
                if ( constraints.Shipping.Address2 != null )
                    address2 = constraints.Shipping.Address2;
                if ( constraints.Shipping.City != null )
                    city = constraints.Shipping.City;
                if ( constraints.Shipping.Company != null )
                    company = constraints.Shipping.Company;
                if ( constraints.Shipping.Country != null )
                    country = constraints.Shipping.Country;
                if ( constraints.Shipping.Fax != null )
                    fax = constraints.Shipping.Fax;
                if ( constraints.Shipping.Phone != null )
                    phone = constraints.Shipping.Phone;
                if ( constraints.Shipping.State != null )
                    state = constraints.Shipping.State;
                if ( constraints.Shipping.Zip != null )
                    zip = constraints.Shipping.Zip;
                if ( constraints.Shipping.FirstName != null )
                    firstName = constraints.Shipping.FirstName;
                if ( constraints.Shipping.LastName != null )
                    lastName = constraints.Shipping.LastName;

                Torvalio.Base.Domain.Address address = new Torvalio.Base.Domain.Address( firstName, lastName, company, address1, address2, city, state, zip, country, phone, fax );

                Torvalio.Base.Domain.ShippingAddress shipping = new Torvalio.Base.Domain.ShippingAddress( address, constraints.Shipping.IsResidential );
                order.Shipping = shipping;
            }

            // items stays null when the request sends no OrderItems, which makes the step after
            // Save leave the stored items untouched. An empty list instead deletes every stored
            // item.
            List<OrderItem> items = null;
            if ( constraints.OrderItems != null )
            {
                items = new List<OrderItem>();
                foreach ( OrderItemConstraints orderitem in constraints.OrderItems )
                {
                    OrderItem item = new OrderItem();
                    item.DownloadCount = orderitem.DownloadCount;
                    item.GiftRegistryItemID = orderitem.GiftRegistryItemID;
                    item.Model = orderitem.Model;
                    item.Name = orderitem.Name;
                    // This OrderID is replaced with the saved order's ID before the item is
                    // stored.
                    item.OrderID = orderitem.OrderID;
                    item.OrderItemID = orderitem.OrderItemID;
                    item.ProductID = orderitem.ProductID;
                    item.Quantity = orderitem.Quantity;
                    item.RecurringID = orderitem.RecurringID;
                    item.Sku = orderitem.Sku;
                    item.UnitPrice = orderitem.UnitPrice;
                    item.UploadFile = orderitem.UploadFile;

                    if ( orderitem.OrderItemRecurring != null )
                    {
                        item.OrderItemRecurring = new OrderItemRecurring();
                        item.OrderItemRecurring.OrderItemID = orderitem.OrderItemRecurring.OrderItemID;
                        item.OrderItemRecurring.RecurringPeriod = orderitem.OrderItemRecurring.RecurringPeriod;
                        item.OrderItemRecurring.RecurringReceiptID = orderitem.OrderItemRecurring.RecurringReceiptID;
                        item.OrderItemRecurring.RecurringStatus = orderitem.OrderItemRecurring.RecurringStatus;
                        item.OrderItemRecurring.UpdateTime = orderitem.OrderItemRecurring.UpdateTime;
                    }
                    items.Add( item );
                }
            }
            // Order.OrderItems is read from the repository, so the items are saved after the order,
            // which gives a new order its ID: items missing from the list go, the rest are saved.
            order = DataAccessContext.OrderRepository.Save( order );
            // Example: the stored items are A and B, and the request holds A plus an item with an
            // ID not yet stored. B is deleted, then A and the other item are both saved under the
            // order's ID.
            if ( items != null )
            {
                foreach ( OrderItem existing in order.OrderItems )
                    if ( !items.Exists( item => item.OrderItemID == existing.OrderItemID ) )
                        DataAccessContext.OrderItemRepository.Delete( existing.OrderItemID );
                foreach ( OrderItem item in items )
                {
                    // Overrides any OrderID the request sent for the item, so every saved item
                    // attaches to the order just saved.
                    item.OrderID = order.OrderID;
                    DataAccessContext.OrderItemRepository.Save( item );
                }
            }
            // Returns Save's result as is; the callers count a null here as a failure of that
            // entry.
            return order;
        }
        /// <summary>
        /// Returns one page of orders for ListMessage.StoreID, taking the criteria and the
        /// StartIndex and EndIndex bounds from the request's SearchFilter. The eBay import runs
        /// before the ticket check and outside the try. It therefore happens on every call, and an
        /// exception from it leaves the method rather than becoming an ErrorMessage.
        /// </summary>
        public OrderListResponseMessage ListOrders( OrderListRequestMessage ListMessage )
        {
            //import from ebay 
            EBayOrderUpdater orderEBayUpdater = new EBayOrderUpdater();
            orderEBayUpdater.CreateUpdateOrdersFromEBayOrder();

            OrderListResponseMessage response = new OrderListResponseMessage();
            // A ticket with no session ends the call with only ErrorMessage set, and Orders stays
            // unset.
            if ( WcfSessionPool.GetSession( ListMessage.Ticket ) == null )
            {
                response.ErrorMessage = "Error: Authentication is failed.";
                return response;
            }
            try
            {  
                // A null SearchFilter throws here and is reported through the catch below as the
                // generic repository error.
                int startIndex = ListMessage.SearchFilter.StartIndex;
                int endIndex = ListMessage.SearchFilter.EndIndex;
                int totalRecords;
                SearchFilter searchFilter = SearchFilterUtilities.ConvertConstraintToSearchFilter( ListMessage.SearchFilter );
                // A new OrderCreateExtraFilter with its defaults; nothing in the request changes
                // it.
                OrderCreateExtraFilter extraFilter = new OrderCreateExtraFilter();
                IList<Order> domainList = DataAccessContext.OrderRepository.SearchOrder( "OrderID", searchFilter, extraFilter, ListMessage.StoreID, startIndex, endIndex, out totalRecords );
                // Orders is assigned only after the search succeeds, so a failed search leaves it
                // unset. A conversion that fails partway leaves the orders converted so far in the
                // response, alongside the error message.
                response.Orders = new List<OrderConstraints>();
                foreach ( Order domain in domainList )
                {
                    response.Orders.Add( ConvertOrderToConstraints( domain ) );
                }
            }
            catch ( Exception ex )
            {
                WebUtilities.LogError( ex );
                response.ErrorMessage = "Error: Cannot get orders from repository";
            }
            return response;
        }

        /// <summary>
        /// Creates one order per entry in AddMessage.Orders by applying it onto a fresh Order
        /// through SaveOrder. Entries are independent: a failure is logged and recorded, and the
        /// later entries are still attempted. A batch can therefore partly succeed, and this method
        /// does no rollback.
        /// </summary>
        public ResponseMessage AddOrders( OrderSaveRequestMessage AddMessage )
        {
            ResponseMessage response = new ResponseMessage();
            // Rejected before any entry is processed, so no order from the batch is saved.
            if ( WcfSessionPool.GetSession( AddMessage.Ticket ) == null )
            {
                response.ErrorMessage = "Error: Authentication is failed.";
                return response;
            }
            string failurelist = string.Empty;
            // obrder is the 1-based position of the current entry in the request, and the failure
            // list reports these positions.
            int obrder = 0;

            // A null Orders list throws from this loop, which sits outside any try.
            foreach ( OrderConstraints constraints in AddMessage.Orders )
            {
                obrder++;
                try
                {
                    Order order = SaveOrder( new Order(), constraints );
                    // A null result is recorded here and an exception in the catch below, so each
                    // failed entry appears once in the list.
                    if ( order == null )
                    {
                        failurelist = failurelist + obrder.ToString() + ",";
                    }
                }
                catch ( Exception ex )
                {
                    WebUtilities.LogError( ex );
                    failurelist = failurelist + obrder.ToString() + ",";
                }
            }

            // Each failure appends its position and a comma, so the last character is a trailing
            // comma that gets dropped. Example: failures at entries 2 and 5 build "2,5," and
            // report "2,5".
            if ( failurelist.Length > 0 )
            {
                failurelist = failurelist.Substring( 0, failurelist.Length - 1 );
                // If ErrorMessage is null, string concatenation treats it as empty, so the result
                // is just the error text.
                response.ErrorMessage = response.ErrorMessage + "Error: Cannot add order(s) at :" + failurelist;
            }
            return response;
        }

        /// <summary>
        /// Follows the same per-entry pattern as AddOrders, but applies each entry onto the order
        /// loaded by its OrderID. If GetOne returns null for an ID, SaveOrder's unconditional
        /// assignments throw on it, and the entry is recorded as failed like any other exception.
        /// </summary>
        public ResponseMessage UpdateOrders( OrderSaveRequestMessage UpdateMessage )
        {
            ResponseMessage response = new ResponseMessage();
            if ( WcfSessionPool.GetSession( UpdateMessage.Ticket ) == null )
            {
                response.ErrorMessage = "Error: Authentication is failed.";
                return response;
            }
            string failurelist = string.Empty;
            int obrder = 0;

            foreach ( OrderConstraints constraints in UpdateMessage.Orders )
            {
                obrder++;
                try
                {
                    Order orgorder = DataAccessContext.OrderRepository.GetOne( constraints.OrderID );
                    Order order = SaveOrder( orgorder, constraints );
                    if ( order == null )
                    {
                        failurelist = failurelist + obrder.ToString() + ",";
                    }
                }
                catch ( Exception ex )
                {
                    WebUtilities.LogError( ex );
                    failurelist = failurelist + obrder.ToString() + ",";
                }
            }
            if ( failurelist.Length > 0 )
            {
                failurelist = failurelist.Substring( 0, failurelist.Length - 1 );
                response.ErrorMessage = response.ErrorMessage + "Error: Cannot update order(s) at :" + failurelist;
            }
            return response;
        }

        /// <summary>
        /// Deletes each listed order and then updates the customer reward point records for that
        /// order ID. Failures are reported by order ID, not by position.
        /// </summary>
        public ResponseMessage DeleteOrders( OrderDeleteRequestMessage DeleteMessage )
        {
            ResponseMessage response = new ResponseMessage();
            if ( WcfSessionPool.GetSession( DeleteMessage.Ticket ) == null )
            {
                response.ErrorMessage = "Error: Authentication is failed.";
                return response;
            }
            string failurelist = string.Empty;

            foreach ( string orderid in DeleteMessage.OrderID )
            {
                try
                {
                    // The two calls are not undone together. If the delete succeeds and the reward
                    // point update throws, the order is gone but its ID still appears in the
                    // failure list.
                    DataAccessContext.OrderRepository.Delete( orderid );
                    DataAccessContextDeluxe.CustomerRewardPointRepository.UpdateDeletedCustomerRewardPointDetails( orderid );
                }
                catch ( Exception ex )
                {
                    WebUtilities.LogError( ex );
                    failurelist = failurelist + orderid + ",";
                }
            }
            if ( failurelist.Length > 0 )
            {
                // Same trailing-comma trim as AddOrders, but here the list holds the order IDs
                // themselves.
                failurelist = failurelist.Substring( 0, failurelist.Length - 1 );
                response.ErrorMessage = response.ErrorMessage + "Error: Cannot delete orderID(s) :" + failurelist;
            }
            return response;
        }


    }
}
