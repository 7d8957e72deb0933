/*
 * Builds a batch of customer lookup requests that checks, by ListID, whether customers already
 * marked as exported still exist in QuickBooks. The configured anonymous customer is checked as
 * well. OnSendRequestXml first hands the session to CustomerVerifyResponseState.
 * CreateCustomerVerify then either produces the request XML or, when there is nothing to check,
 * switches the session to CustomerQueryRequestState and reports that no XML is ready.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain.Users;
using Torvalio.Domain;
using Torvalio.QuickBooks.Qbxml70;

namespace Torvalio.QuickBooks.States
{
    public class CustomerVerifyRequestState : QBWCState  
    {
        private void MoveToNextState()
        {
            QBWCSession.CurrentState = new CustomerVerifyResponseState( QBWCSession );
        }

        private void MoveToQueryState()
        {
            QBWCSession.CurrentState = new CustomerQueryRequestState( QBWCSession );
        }

        private IList<Customer> GetAllData()
        {
            IList<Customer> customerList = DataAccessContext.CustomerRepository.GetByIsQBExported( true, string.Empty );
            return customerList;
        }

        /// <summary>
        /// Builds a query for one customer, pairing the customer's stored QuickBooks ListID with
        /// the ListID choice so the value is sent as a ListID filter.
        /// </summary>
        private CustomerQueryRqType CreateOneRequest( Customer customer )
        {
            CustomerQueryRqType request = new CustomerQueryRqType();
            request.Items = new object[] { customer.QBListID };
            request.ItemsElementName = new ItemsChoiceType25[] { ItemsChoiceType25.ListID };
            
            return request;
        }

        /// <summary>
        /// Builds the same kind of query for the anonymous ListID read from configuration.
        /// </summary>
        private CustomerQueryRqType CreateAnonymousRequest()
        {
            CustomerQueryRqType request = new CustomerQueryRqType();
            request.Items = new object[] { DataAccessContext.Configurations.GetValue( "QBAnonymousListID" ) };
            request.ItemsElementName = new ItemsChoiceType25[] { ItemsChoiceType25.ListID };

            return request;
        }

        private string CreateCustomerVerify( out bool xmlReady )
        {
            xmlReady = false;

            IList<Customer> customerList = GetAllData();
            // There is one slot per exported customer, plus one when an anonymous ListID is
            // configured: three customers and a set ID give four requests, with the anonymous one
            // last.
            int requestLength = customerList.Count;
            string listID = DataAccessContext.Configurations.GetValue( "QBAnonymousListID" ).Trim();

            if ( listID != "" )
                requestLength++;
            
            // Overrides the response state set by OnSendRequestXml, so the session skips straight
            // to the query step and no XML is sent.
            if ( requestLength == 0 ) {
                MoveToQueryState();
                return string.Empty; 
            }

            // The first item of the QBXML envelope is taken below as the message-set request and
            // receives the request array.
            QBXML qbxml = CreateRequestQbxml();

            object[] requestContent = new object[requestLength];
            int i = 0;
            foreach ( Customer customer in customerList ) {
                requestContent[i] = CreateOneRequest( customer );
                i++;
            }
            
            if ( listID != "" )
                requestContent[i] = CreateAnonymousRequest();

            ((QBXMLMsgsRq)qbxml.Items[0]).Items = requestContent;

            xmlReady = true;
            
            return CreateRequestXml( qbxml );
        } 

        public CustomerVerifyRequestState( QBWCSession session ) : base(session)
        {
        }

        public override string OnSendRequestXml( out bool xmlReady )
        {
            // This must run before CreateCustomerVerify, which may replace this state with the
            // query state when there is nothing to verify; reversing the order would undo that
            // switch.
            MoveToNextState();

            return CreateCustomerVerify( out xmlReady );
        }
    }
}
