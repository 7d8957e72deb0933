/*
 * Builds the QBXML batch that adds customers to QuickBooks. Every customer whose exported flag is
 * false becomes one add request, plus one for the "Online Anonymous" customer while the
 * QBAnonymousListID setting is blank. OnSendRequestXml first sets the session's next state to
 * CustomerAddResponseState and only then builds the batch. When there is nothing to send,
 * CreateCustomerAdd overwrites that with ProductVerifyRequestState and clears the session lists.
 * Names are made unique against the session's name list, which the earlier query and modify steps
 * filled, and each new name goes into that list so later customers in the same batch cannot take
 * it.
 */
using System;
using System.Collections.Generic;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Users;

namespace Torvalio.QuickBooks.States
{
    public class CustomerAddRequestState : QBWCState
    {
        #region Private

        private void MoveToNextState()
        {
            QBWCSession.CurrentState = new CustomerAddResponseState( QBWCSession );
        }

        private void MoveToProductVerifyRqState()
        {
            QBWCSession.CurrentState = new ProductVerifyRequestState( QBWCSession );
        }

        /// <summary>
        /// Only customers whose exported flag is false. CustomerAddResponseState sets the flag once
        /// QuickBooks accepts a customer, so that customer is not sent again.
        /// </summary>
        private IList<Customer> GetAddData()
        {
            return DataAccessContext.CustomerRepository.GetByIsQBExported( false, String.Empty );
        }

        /// <summary>
        /// The configuration value "lastfirst" gives "Doe, Jane", and any other value gives "Jane
        /// Doe". The text is cut to 38 characters before CreateUniqueName may append a suffix such
        /// as " 0".
        /// </summary>
        private String GetCustomerName( Customer customer )
        {
            String customerName;

            if ( DataAccessContext.Configurations.GetValue( "QBCustomerNameFormat" ).Equals( "lastfirst" ) )
                customerName = customer.BillingAddress.LastName + ", " + customer.BillingAddress.FirstName;
            else
                customerName = customer.BillingAddress.FirstName + " " + customer.BillingAddress.LastName;

            customerName = QBUtilities.LimitLength( customerName, 38 );

            return CreateUniqueName( customerName );
        }

        /// <summary>
        /// Maps one customer to a CustomerAdd, cutting each field to the length passed to
        /// LimitLength. The chosen name is registered in the session with an empty list ID, so a
        /// second "Jane Doe" in the same batch comes out as "Jane Doe 0".
        /// </summary>
        private Qbxml70.CustomerAddRqType CreateOneRequest( Customer customer )
        {
            String customerName = GetCustomerName( customer );

            Qbxml70.CustomerAddRqType customerAddRq = new Qbxml70.CustomerAddRqType();
            customerAddRq.CustomerAdd = new Qbxml70.CustomerAdd();

            customerAddRq.CustomerAdd.Name = customerName;
            customerAddRq.CustomerAdd.FirstName = QBUtilities.LimitLength( customer.BillingAddress.FirstName, 25 );
            customerAddRq.CustomerAdd.LastName = QBUtilities.LimitLength( customer.BillingAddress.LastName, 25 );
            customerAddRq.CustomerAdd.BillAddress = new Qbxml70.BillAddress();
            customerAddRq.CustomerAdd.BillAddress.Addr1 = QBUtilities.LimitLength( customer.BillingAddress.Address1, 41 );
            customerAddRq.CustomerAdd.BillAddress.Addr2 = QBUtilities.LimitLength( customer.BillingAddress.Address2, 41 );
            customerAddRq.CustomerAdd.BillAddress.City = QBUtilities.LimitLength( customer.BillingAddress.City, 31 );
            customerAddRq.CustomerAdd.BillAddress.State = QBUtilities.LimitLength( customer.BillingAddress.State, 21 );
            customerAddRq.CustomerAdd.BillAddress.PostalCode = QBUtilities.LimitLength( customer.BillingAddress.Zip, 13 );
            customerAddRq.CustomerAdd.BillAddress.Country = QBUtilities.LimitLength( customer.BillingAddress.Country, 31 );
            customerAddRq.CustomerAdd.ShipAddress = new Qbxml70.ShipAddress();
            customerAddRq.CustomerAdd.ShipAddress.Addr1 = QBUtilities.LimitLength( customer.ShippingAddress.Address1, 41 );
            customerAddRq.CustomerAdd.ShipAddress.Addr2 = QBUtilities.LimitLength( customer.ShippingAddress.Address2, 41 );
            customerAddRq.CustomerAdd.ShipAddress.City = QBUtilities.LimitLength( customer.ShippingAddress.City, 31 );
            customerAddRq.CustomerAdd.ShipAddress.State = QBUtilities.LimitLength( customer.ShippingAddress.State, 21 );
            customerAddRq.CustomerAdd.ShipAddress.PostalCode = QBUtilities.LimitLength( customer.ShippingAddress.Zip, 13 );
            customerAddRq.CustomerAdd.ShipAddress.Country = QBUtilities.LimitLength( customer.ShippingAddress.Country, 31 );
            customerAddRq.CustomerAdd.ShipAddress.Note = QBUtilities.LimitLength( "Tel: " + customer.ShippingAddress.Phone + " Fax: " + customer.ShippingAddress.Fax, 41 );
            customerAddRq.CustomerAdd.Phone = QBUtilities.LimitLength( customer.BillingAddress.Phone, 21 );
            customerAddRq.CustomerAdd.Fax = QBUtilities.LimitLength( customer.BillingAddress.Fax, 21 );
            customerAddRq.CustomerAdd.Email = customer.Email;
            // CustomerID comes first so that cutting to 4095 characters keeps it.
            // CustomerAddResponseState splits these notes on spaces and commas and reads the
            // second piece, so "CustomerID: 123, User Name: ..." yields "123".
            customerAddRq.CustomerAdd.Notes = QBUtilities.LimitLength( "CustomerID: " + customer.CustomerID + ", User Name: " + customer.UserName + ", Merchant Notes: " + customer.MerchantNotes, 4095 );

            Qbxml70.SalesTaxCodeRef taxCodeRef = new Qbxml70.SalesTaxCodeRef();
            if ( customer.IsTaxExempt )
                taxCodeRef.FullName = "Non";
            else
                taxCodeRef.FullName = "Tax";
            customerAddRq.CustomerAdd.SalesTaxCodeRef = taxCodeRef;

            QBWCSession.AddQBFullNameList( customerName, String.Empty );

            return customerAddRq;
        }

        /// <summary>
        /// The notes "CustomerID: 0" make the response step store the returned list ID in the
        /// QBAnonymousListID setting instead of updating a customer record.
        /// </summary>
        private Qbxml70.CustomerAddRqType CreateAnonymousRequest()
        {
            Qbxml70.CustomerAddRqType customerAddRq = new Qbxml70.CustomerAddRqType();
            customerAddRq.CustomerAdd = new Qbxml70.CustomerAdd();

            customerAddRq.CustomerAdd.Name = CreateUniqueName( "Online Anonymous" );
            customerAddRq.CustomerAdd.Notes = "CustomerID: 0";

            return customerAddRq;
        }

        private String CreateCustomerAdd( out Boolean xmlReady )
        {
            IList<Customer> customerCol = GetAddData();
            int count = customerCol.Count;
            // A blank anonymous list ID (after Trim) means the anonymous customer still has to be
            // created. One extra slot is reserved for it and filled after the loop at index
            // customerCol.Count.
            if ( DataAccessContext.Configurations.GetValue( "QBAnonymousListID" ).Trim() == "" )
                count++;

            // Nothing to add, so the response state is skipped and the flow goes straight to
            // product verification. ClearList runs here because CustomerAddResponseState, which
            // would otherwise clear the lists, never runs.
            if ( count == 0 )
            {
                xmlReady = false;
                MoveToProductVerifyRqState();
                QBWCSession.ClearList();

                return String.Empty;
            }

            Torvalio.QuickBooks.Qbxml70.QBXML qbxml = CreateRequestQbxml();

            Object[] items = new Object[count];
            int i = 0;

            foreach ( Customer customer in customerCol )
            {
                items[i] = CreateOneRequest( customer );
                i++;
            }
            if ( DataAccessContext.Configurations.GetValue( "QBAnonymousListID" ).Trim() == "" )
                items[i] = CreateAnonymousRequest();

            ( ( Qbxml70.QBXMLMsgsRq )qbxml.Items[0] ).Items = items;
            xmlReady = true;
            string request = CreateRequestXml( qbxml );

            return request;
        }

        #endregion

        public CustomerAddRequestState( QBWCSession session )
            : base( session )
        {

        }

        public override String OnSendRequestXml( out Boolean xmlReady )
        {
            MoveToNextState();

            return CreateCustomerAdd( out xmlReady );
        }
    }
}
