/*
 * Builds the QBXML batch that updates customers already exported to QuickBooks, but only when the
 * QBEnableCustomerModify setting is true. Each update needs the customer's current edit sequence,
 * which CustomerQueryResponseState stored in the session by list ID. OnSendRequestXml sets the
 * next state to CustomerModifyResponseState before building. CreateCustomerModify replaces that
 * with CustomerAddRequestState when no request ends up in the batch, so the add step runs either
 * way.
 */
using System;
using System.Collections.Generic;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Users;

namespace Torvalio.QuickBooks.States
{
    public class CustomerModifyRequestState : QBWCState
    {
        #region Private

        private void MoveToNextState()
        {
            QBWCSession.CurrentState = new CustomerModifyResponseState( QBWCSession );
        }

        private void MoveAddRqState()
        {
            QBWCSession.CurrentState = new CustomerAddRequestState( QBWCSession );
        }

        /// <summary>
        /// Returns an empty list rather than null when modification is disabled, so the caller's
        /// Count check sends the flow straight to the add step.
        /// </summary>
        private IList<Customer> GetModifyData()
        {
            IList<Customer> customerCol = new List<Customer>();
            if ( DataAccessContext.Configurations.GetBoolValue( "QBEnableCustomerModify" ) )
            {
                customerCol = DataAccessContext.CustomerRepository.GetByIsQBExported( true, String.Empty );
            }

            return customerCol;
        }

        /// <summary>
        /// Unlike the add step, this passes the customer's own list ID to CreateUniqueName. If the
        /// session already maps the name to that same list ID, the name is kept without a suffix.
        /// If another customer holds it, " 0", " 1" and so on are tried.
        /// </summary>
        private String GetCustomerName( Customer customer )
        {
            String customerName;

            if ( DataAccessContext.Configurations.GetValue( "QBCustomerNameFormat" ).Equals( "lastfirst" ) )
                customerName = customer.BillingAddress.LastName + ", " + customer.BillingAddress.FirstName;
            else
                customerName = customer.BillingAddress.FirstName + " " + customer.BillingAddress.LastName;

            customerName = QBUtilities.LimitLength( customerName, 38 );

            return CreateUniqueName( customerName, customer.QBListID );
        }

        /// <summary>
        /// Fills a CustomerMod with the same field mapping and length limits as the add request,
        /// plus ListID and EditSequence to identify the QuickBooks record being changed.
        /// </summary>
        private Qbxml70.CustomerModRqType CreateOneRequest( Customer customer, Dictionary<string, string> editSequenceList )
        {
            Qbxml70.CustomerModRqType customerModifyRq = new Qbxml70.CustomerModRqType();
            customerModifyRq.CustomerMod = new Qbxml70.CustomerMod();

            customerModifyRq.CustomerMod.ListID = customer.QBListID;
            // The edit sequence comes from the query step; CreateCustomerModify leaves out
            // customers without one.
            customerModifyRq.CustomerMod.EditSequence = editSequenceList[customer.QBListID];
            customerModifyRq.CustomerMod.Name = GetCustomerName( customer );
            customerModifyRq.CustomerMod.FirstName = QBUtilities.LimitLength( customer.BillingAddress.FirstName, 25 );
            customerModifyRq.CustomerMod.LastName = QBUtilities.LimitLength( customer.BillingAddress.LastName, 25 );
            customerModifyRq.CustomerMod.BillAddress = new Qbxml70.BillAddress();
            customerModifyRq.CustomerMod.BillAddress.Addr1 = QBUtilities.LimitLength( customer.BillingAddress.Address1, 41 );
            customerModifyRq.CustomerMod.BillAddress.Addr2 = QBUtilities.LimitLength( customer.BillingAddress.Address2, 41 );
            customerModifyRq.CustomerMod.BillAddress.City = QBUtilities.LimitLength( customer.BillingAddress.City, 31 );
            customerModifyRq.CustomerMod.BillAddress.State = QBUtilities.LimitLength( customer.BillingAddress.State, 21 );
            customerModifyRq.CustomerMod.BillAddress.PostalCode = QBUtilities.LimitLength( customer.BillingAddress.Zip, 13 );
            customerModifyRq.CustomerMod.BillAddress.Country = QBUtilities.LimitLength( customer.BillingAddress.Country, 31 );
            customerModifyRq.CustomerMod.ShipAddress = new Qbxml70.ShipAddress();
            customerModifyRq.CustomerMod.ShipAddress.Addr1 = QBUtilities.LimitLength( customer.ShippingAddress.Address1, 41 );
            customerModifyRq.CustomerMod.ShipAddress.Addr2 = QBUtilities.LimitLength( customer.ShippingAddress.Address2, 41 );
            customerModifyRq.CustomerMod.ShipAddress.City = QBUtilities.LimitLength( customer.ShippingAddress.City, 31 );
            customerModifyRq.CustomerMod.ShipAddress.State = QBUtilities.LimitLength( customer.ShippingAddress.State, 21 );
            customerModifyRq.CustomerMod.ShipAddress.PostalCode = QBUtilities.LimitLength( customer.ShippingAddress.Zip, 13 );
            customerModifyRq.CustomerMod.ShipAddress.Country = QBUtilities.LimitLength( customer.ShippingAddress.Country, 31 );
            customerModifyRq.CustomerMod.ShipAddress.Note = QBUtilities.LimitLength( "Tel: " + customer.ShippingAddress.Phone + " Fax: " + customer.ShippingAddress.Fax, 41 );
            customerModifyRq.CustomerMod.Phone = QBUtilities.LimitLength( customer.BillingAddress.Phone, 21 );
            customerModifyRq.CustomerMod.Fax = QBUtilities.LimitLength( customer.BillingAddress.Fax, 21 );
            customerModifyRq.CustomerMod.Email = customer.Email;
            // CustomerID leads the notes so it survives the cut to 4095 characters, matching the
            // layout the add step writes.
            customerModifyRq.CustomerMod.Notes = QBUtilities.LimitLength( "CustomerID: " + customer.CustomerID + ", User Name: " + customer.UserName + ", Merchant Notes: " + customer.MerchantNotes, 4095 );

            Qbxml70.SalesTaxCodeRef taxCodeRef = new Qbxml70.SalesTaxCodeRef();
            if ( customer.IsTaxExempt )
                taxCodeRef.FullName = "Non";
            else
                taxCodeRef.FullName = "Tax";
            customerModifyRq.CustomerMod.SalesTaxCodeRef = taxCodeRef;

            return customerModifyRq;
        }

        private String CreateCustomerModify( out Boolean xmlReady )
        {
            IList<Customer> customerCol = GetModifyData();

            if ( customerCol.Count == 0 )
            {
                xmlReady = false;
                MoveAddRqState();

                return String.Empty;
            }

            Torvalio.QuickBooks.Qbxml70.QBXML qbxml = CreateRequestQbxml();
            // Keyed by QuickBooks list ID and filled from the query results earlier in the same
            // session.
            Dictionary<string, string> editSequenceList = QBWCSession.GetEditSequenceList();

            // Sized for every candidate. Customers that are skipped leave trailing null slots,
            // which are trimmed below.
            Object[] items = new Object[customerCol.Count];
            int i = 0;

            foreach ( Customer customer in customerCol )
            {
                // A customer with no edit sequence from the query step is left out of the batch.
                if ( !editSequenceList.ContainsKey( customer.QBListID ) )
                    continue;
                items[i] = CreateOneRequest( customer, editSequenceList );
                i++;
            }

            // Every candidate was skipped, for example because the query found none of them. This
            // is handled like an empty list, and the flow moves on to the add step.
            if ( i == 0 )
            {
                xmlReady = false;
                MoveAddRqState();

                return String.Empty;
            }

            // Example: 5 candidates, 3 of them with edit sequences, gives i = 3. The array shrinks
            // to 3, so no null item is serialized.
            Array.Resize( ref items, i );

            ( ( Torvalio.QuickBooks.Qbxml70.QBXMLMsgsRq )qbxml.Items[0] ).Items = items;
            xmlReady = true;
            string request = CreateRequestXml( qbxml );

            return request;
        }

        #endregion

        public CustomerModifyRequestState( QBWCSession session )
            : base( session )
        {

        }

        public override String OnSendRequestXml( out Boolean xmlReady )
        {
            MoveToNextState();

            return CreateCustomerModify( out xmlReady );
        }
    }
}
