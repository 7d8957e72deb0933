/*
 * Turns the unexported orders of the configured store into QuickBooks sales receipt add requests
 * and sends them as one batch. CreateOrderAdd loads the orders and calls CreateOneRequest for
 * each. CreateOneRequest fills the header, customer, tax and address fields and asks
 * GenerateOrderItems for the lines: one per order item, then a discount line and a shipping line.
 * Each receipt's reference number is recorded in the session. The session moves to
 * OrderAddResponseState only when XML was produced; with no orders it stays in this state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Torvalio.Domain.Orders;
using Torvalio.Domain;
using Torvalio.Domain.Users;
using Torvalio.Domain.Products;
using Torvalio.QuickBooks.Qbxml70;

namespace Torvalio.QuickBooks.States
{
    public class OrderAddRequestState : QBWCState
    {
        private void MoveToNextState()
        {
            QBWCSession.CurrentState = new OrderAddResponseState( QBWCSession );
        }

        private IList<Order> GetAddData()
        {
            string storeID = getStoreID();

            IList<Order> orderList = DataAccessContext.OrderRepository.
                                                GetByIsQBExported( false, storeID,
                                                string.Empty );
            return orderList;
        }

        private string getStoreID()
        {
            string qbStoreID = DataAccessContext.Configurations.GetValue( "QBSelectStoreExport" );

            return qbStoreID;
        }

        private string GetCustomerListID( string customerID )
        {
            // Customer ID "0" marks an order without an account; such orders use the configured
            // anonymous ListID instead of a customer record.
            if ( customerID.ToString() == "0" ) {
                return DataAccessContext.Configurations.GetValue( "QBAnonymousListID" );
            }
            else {
                Customer customer = DataAccessContext.CustomerRepository.GetOne( customerID );

                return customer.QBListID;
            }
        }

        private string GetCustomerTax( string customerID )
        {
            // Tax-exempt customers get the "Non" code, and all others get "Tax".
            Customer customer = DataAccessContext.CustomerRepository.GetOne( customerID );

            if ( customer.IsTaxExempt )
                return "Non";
            else
                return "Tax";
        }

        private Product GetProduct( string productID )
        {
            // Each call resolves the default website language to a culture and reads the store
            // setting again, so an order with five items repeats these lookups five times.
            string cultureID = DataAccessContext.CultureRepository.GetIDByName(
                                    DataAccessContext.Configurations.GetValue( "DefaultWebsiteLanguage" ) );
            Culture cultureItem = DataAccessContext.CultureRepository.GetOne( cultureID );

            string qbStoreID = DataAccessContext.Configurations.GetValue( "QBSelectStoreExport" );

            Product product = DataAccessContext.ProductRepository.GetOne( cultureItem, 
                                        productID, qbStoreID );
            return product;
        }

        private string GetOrderDate( DateTime orderDate )
        {
            // Formats the date as a four-digit year, month and day joined by dashes, with no time
            // part.
            return orderDate.ToString( "yyyy-MM-dd" );
        }

        private string GetTaxCode( string TaxClassID )
        {
            // Tax class "0" gives "Non", and any other class gives "Tax".
            if ( TaxClassID.Equals( "0" ) ) {
                return "Non";
            }
            else {
                return "Tax";
            }
        }

        private SalesReceiptLineAdd AddDiscountItem( decimal discount )
        {
            // The discount line names the configured discount item by full name and carries the
            // coupon amount, so 5 becomes "5.00".
            SalesReceiptLineAdd discountItem = new SalesReceiptLineAdd();
            ItemRef item = new ItemRef();
            item.FullName = DataAccessContext.Configurations.GetValue( "QBDiscountItem" );
            discountItem.ItemRef = item;
            discountItem.Amount = discount.ToString( "F", CultureInfo.InvariantCulture );

            return discountItem;
        }

        private SalesReceiptLineAdd AddShippingItem( decimal shipping )
        {
            // Built like the discount line, but with the configured shipping item and the shipping
            // cost.
            SalesReceiptLineAdd shippingItem = new SalesReceiptLineAdd();
            ItemRef item = new ItemRef();
            item.FullName = DataAccessContext.Configurations.GetValue( "QBShippingItem" );
            shippingItem.ItemRef = item;
            shippingItem.Amount = shipping.ToString( "F", CultureInfo.InvariantCulture );

            return shippingItem;
        }

        private string GetProductOption( string orderName )
        {
            // split Drum, Goodys , $+55<br>Size, Medium<br>Quantity, 1
            string[] orderItems = { "<br>" };
            string productOptions = string.Empty;
            // Drops the first "<br>" segment and appends each remaining one followed by ", ". The
            // sample above gives "Size, Medium, Quantity, 1, ", and a name with no "<br>" gives an
            // empty string.
            string[] orderItemArray = orderName.Split( orderItems, StringSplitOptions.RemoveEmptyEntries );

            for ( int i = 1; i < orderItemArray.Length; i++ )
            {
                productOptions += orderItemArray[i];
                productOptions += ", ";
            }

            return productOptions;  
        }

        public SalesReceiptAddRqType CreateOneRequest( Order order )
        {
            // The unique name serves as the receipt's RefNumber and is recorded in the session
            // list at the end of this method.
            string orderIDModify = CreateUniqueName( order.OrderID );
            SalesReceiptAddRqType request = new SalesReceiptAddRqType();

            request.SalesReceiptAdd = new SalesReceiptAdd();
            request.SalesReceiptAdd.Memo = order.InvoiceNotes;
            request.SalesReceiptAdd.TxnDate = GetOrderDate( order.OrderDate );
            request.SalesReceiptAdd.RefNumber = orderIDModify;

            CustomerRef customerRef = new CustomerRef();

            customerRef.ListID = GetCustomerListID( order.CustomerID );
            request.SalesReceiptAdd.CustomerRef = customerRef;

            // A customer message reference is set only when the order has comments, and the
            // comment text becomes the message's full name.
            if ( !string.IsNullOrEmpty( order.CustomerComments ) ) {
                CustomerMsgRef customerMsgRef = new CustomerMsgRef();
                customerMsgRef.FullName = order.CustomerComments;

                request.SalesReceiptAdd.CustomerMsgRef = customerMsgRef;
            }

            CustomerSalesTaxCodeRef customerSaleTaxCodeRef = new CustomerSalesTaxCodeRef();
            // Tax exemption comes from the customer record, while the sales tax item is one
            // configured item shared by every receipt.
            customerSaleTaxCodeRef.FullName = GetCustomerTax( order.CustomerID );
            request.SalesReceiptAdd.CustomerSalesTaxCodeRef = customerSaleTaxCodeRef;

            ItemSalesTaxRef itemSalesTaxRef = new ItemSalesTaxRef();
            itemSalesTaxRef.FullName = DataAccessContext.Configurations.GetValue( "QBTaxItem" );
            request.SalesReceiptAdd.ItemSalesTaxRef = itemSalesTaxRef;

            BillAddress billAddr = new BillAddress();
            // Each field passes through LimitLength with its own cap: 41 for address lines, 31 for
            // city and country, 21 for state and 13 for postal code.
            billAddr.Addr1 = QBUtilities.LimitLength( order.Billing.Address1, 41 );
            billAddr.Addr2 = QBUtilities.LimitLength( order.Billing.Address2, 41 );
            billAddr.City = QBUtilities.LimitLength( order.Billing.City, 31 );
            billAddr.State = QBUtilities.LimitLength( order.Billing.State, 21 );
            billAddr.PostalCode = QBUtilities.LimitLength( order.Billing.Zip, 13 );
            billAddr.Country = QBUtilities.LimitLength( order.Billing.Country, 31 );

            request.SalesReceiptAdd.BillAddress = billAddr;

            ShipAddress shipAddr = new ShipAddress();
            // The shipping address uses the same caps as the billing address.
            shipAddr.Addr1 = QBUtilities.LimitLength( order.Shipping.Address1, 41 );
            shipAddr.Addr2 = QBUtilities.LimitLength( order.Shipping.Address2, 41 );
            shipAddr.City = QBUtilities.LimitLength( order.Shipping.City, 31 );
            shipAddr.State = QBUtilities.LimitLength( order.Shipping.State.ToString(), 21 );
            shipAddr.PostalCode = QBUtilities.LimitLength( order.Shipping.Zip.ToString(), 13 );
            shipAddr.Country = QBUtilities.LimitLength( order.Shipping.Country.ToString(), 31 );

            request.SalesReceiptAdd.ShipAddress = shipAddr;

            // The coupon discount and the shipping cost become their own lines after the product
            // lines.
            object[] items = GenerateOrderItems( order.OrderItems, order.CouponDiscount,
                                        order.ShippingCost );
            request.SalesReceiptAdd.Items = items;

            // Records the reference number in the session list with an empty value.
            QBWCSession.AddQBFullNameList( orderIDModify, string.Empty );

            return request;
        }

        private object[] GenerateOrderItems( IList<OrderItem> orderItems, decimal discount,
                                        decimal shipping )
        {
            // Two extra slots hold the discount and shipping lines, which are added even when
            // their amounts are zero. For example, three order items give five lines, with
            // discount at index 3 and shipping at index 4.
            object[] objects = new object[orderItems.Count + 2];
            int i = 0;
            foreach ( OrderItem orderItem in orderItems ) {
                Product product = GetProduct( orderItem.ProductID );

                SalesReceiptLineAdd request = new SalesReceiptLineAdd();
                ItemRef itemRef = new ItemRef();
                // The line refers to the product by the QuickBooks ListID stored on the product
                // record.
                itemRef.ListID = product.QBListID;

                request.ItemRef = itemRef;

                // The description is the order item's options followed by the product's short
                // description, cut to 4095 characters.
                request.Desc = QBUtilities.LimitLength( GetProductOption( orderItem.Name ) +
                                product.ShortDescription, 4095 );

                request.Quantity = orderItem.Quantity.ToString();
                // Amounts use the "F" format, which gives two decimals under the invariant culture.
                request.Amount = orderItem.ItemSubtotal.ToString( "F", CultureInfo.InvariantCulture );
                request.SalesTaxCodeRef = new SalesTaxCodeRef();
                // The line's tax code follows the product's tax class, not the customer.
                request.SalesTaxCodeRef.FullName = GetTaxCode( product.TaxClassID );

                objects[i] = request;
                i++;
            }

            objects[i] = AddDiscountItem( discount );
            i++;
            objects[i] = AddShippingItem( shipping );
            i++;

            return objects;
        }

        private string CreateOrderAdd( out bool xmlReady )
        {
            IList<Order> orderList = GetAddData();
            int requestLength = orderList.Count;

            // With no orders, no XML is produced and OnSendRequestXml leaves the session in this
            // state.
            if ( orderList.Count == 0 ) {
                xmlReady = false;
                return string.Empty;
            }

            QBXML qbxml = CreateRequestQbxml();
            object[] requestContent = new object[orderList.Count];
            int i = 0;

            foreach ( Order order in orderList ) {
                
                requestContent[i] = CreateOneRequest( order );
                i++;
            }

            ((QBXMLMsgsRq)qbxml.Items[0]).Items = requestContent;
            xmlReady = true;

            string responseXml =  CreateRequestXml( qbxml );

            return responseXml;
        } 

        public OrderAddRequestState( QBWCSession session )
            : base( session )
        {
        }

        public override string OnSendRequestXml( out bool xmlReady )
        {
            // Unlike the product and customer request states, this one moves only after building,
            // and only when XML is ready.
            string responseXml = CreateOrderAdd( out xmlReady );

            if ( xmlReady )
                MoveToNextState();
            
            return responseXml;
        }
    }
}
