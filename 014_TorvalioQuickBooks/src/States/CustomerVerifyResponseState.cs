/*
 * Reads the answers to the customer verify batch and resets the QuickBooks link data for exported
 * customers, including the anonymous customer used by orders without an account. ProcessResponse
 * gathers the ListIDs that QuickBooks reported as found into a quoted, comma-separated string.
 * GetAllData passes that string to the exported-customer query and may add an in-memory anonymous
 * customer. UpdateData then resets the data of each customer returned. After processing, the
 * session moves on to CustomerQueryRequestState.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain.Users;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.QuickBooks.Qbxml70;
using Torvalio.Domain.Configurations;

namespace Torvalio.QuickBooks.States
{
    public class CustomerVerifyResponseState : QBWCState
    {
        private void MoveToNextState()
        {
            QBWCSession.CurrentState = new CustomerQueryRequestState( QBWCSession );
        }

        private IList<Customer> GetAllData( string existList )
        {
            // The second argument is the quoted, comma-separated ListID string built in
            // ProcessResponse.
            IList<Customer> customerList = DataAccessContext.CustomerRepository.GetByIsQBExported(
                                                                    true, existList );

            string anonymousListID = DataAccessContext.Configurations.GetValue( "QBAnonymousListID" ).Trim();
            string storeID = getStoreID();
            IList<Order> anonymousOrderList = DataAccessContext.OrderRepository.
                                                GetByIsQBExported( false, storeID,
                                                string.Empty );
            // Set when any unexported order in the selected store belongs to customer ID "0", the
            // ID the order code uses for the anonymous customer.
            bool haveAnonymous = false;

            foreach ( Order order in anonymousOrderList ) {
                if ( order.CustomerID.Equals( "0" ) ) {
                    haveAnonymous = true;
                }
            }

            // The anonymous customer is built in memory only, with ID "0", so UpdateData can clear
            // the anonymous ListID setting; it is added only when a ListID is configured and such
            // an order exists.
            if ( !string.IsNullOrEmpty( anonymousListID ) && haveAnonymous ) {
                Customer anonymousCustomer = new Customer();
                anonymousCustomer.CustomerID = "0";
                anonymousCustomer.QBListID = anonymousListID;
                anonymousCustomer.UseBillingAsShipping = true;
                anonymousCustomer.IsWholesale = false;                
                
                customerList.Add( anonymousCustomer );
            }
            
            return customerList;
        }

        private string getStoreID()
        {
            string qbStoreID = DataAccessContext.Configurations.GetValue( "QBSelectStoreExport" );

            return qbStoreID;
        }

        private void UpdateData( string existList )
        {
            // get order anonymous and customer not anonymous
            IList<Customer> customerList = GetAllData( existList );
            Configuration configuration;

            foreach ( Customer customer in customerList ) {
                if ( customer.CustomerID.Equals( "0" ) ) {
                    // Relies on Configurations being a SortedList keyed by setting name; any other
                    // type makes this cast throw InvalidCastException. Once the value is emptied,
                    // CustomerVerifyRequestState no longer adds the anonymous request.
                    configuration = ( ( SortedList<string, Configuration> ) DataAccessContext.Configurations )[ "QBAnonymousListID" ];

                    DataAccessContext.ConfigurationRepository.UpdateValue( configuration, string.Empty );
                }
                else {
                    // Every other customer has its QuickBooks data reset through the repository,
                    // keyed by its ListID.
                    DataAccessContext.CustomerRepository.SetDefaultQBData( customer.QBListID );
                }
            }          
        }

        private void ProcessResponse( string response )
        {
            QBXMLMsgsRs qbxmlResp = CreateResponse( response );

            string existListID = string.Empty;

            for ( int respIndex = 0; respIndex < qbxmlResp.Items.Length; respIndex++ ) {
                // Every response item is cast to a customer query response, so any other response
                // type throws here.
                CustomerQueryRsType customerResp = ( CustomerQueryRsType ) qbxmlResp.Items[ respIndex ];

                // Status code 0 marks a found customer, and its first returned record supplies the
                // ListID; two found IDs A and B yield 'A','B'.
                if ( customerResp.statusCode.ToString() == "0" ) {
                    if ( string.IsNullOrEmpty( existListID ) )
                        existListID = "'" + customerResp.CustomerRet[ 0 ].ListID + "'";
                    else
                        existListID = existListID + ",'" + customerResp.CustomerRet[ 0 ].ListID + "'";
                }
            }

            UpdateData( existListID );
        }

        public CustomerVerifyResponseState( QBWCSession session )
            : base( session )
        {
        }

        public override int OnReceiveResponseXml( string responseXml )
        {
            ProcessResponse( responseXml );
            
            // Called after processing, so an exception in ProcessResponse leaves the session in
            // this state.
            MoveToNextState();

            return 8;
        }
    }
}
