/*
 * Builds one QBXML batch asking QuickBooks for existing customers whose names match those of every
 * stored customer. It also asks for the "Online Anonymous" customer while QBAnonymousListID is
 * empty. CustomerQueryResponseState handles the answers and fills the session's name and
 * edit-sequence lists, which the modify and add steps rely on. OnSendRequestXml sets the response
 * state first. When there are no customers and the anonymous ID is known, CreateCustomerQuery
 * replaces that with CustomerModifyRequestState.
 */
using System;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Users;
using System.Collections.Generic;
using Torvalio.Domain.DataInterfaces;

namespace Torvalio.QuickBooks.States
{
    public class CustomerQueryRequestState : QBWCState
    {
        #region Private

        private void MoveToNextState()
        {
            QBWCSession.CurrentState = new CustomerQueryResponseState( QBWCSession );
        }

        private void MoveToCustomerModifyRqState()
        {
            QBWCSession.CurrentState = new CustomerModifyRequestState( QBWCSession );
        }

        /// <summary>
        /// All customers, exported or not, so both the modify and the add steps have existing names
        /// to check against.
        /// </summary>
        private IList<Customer> GetExportData()
        {
            return DataAccessContext.CustomerRepository.GetAll( String.Empty );
        }

        /// <summary>
        /// Uses the same name format as the other steps but skips CreateUniqueName, since the query
        /// looks up the base name.
        /// </summary>
        private String GetCustomerName( Customer customer )
        {
            String customerName = String.Empty;

            if ( DataAccessContext.Configurations.GetValue( "QBCustomerNameFormat" ).Equals( "lastfirst" ) )
                customerName = customer.BillingAddress.LastName + ", " + customer.BillingAddress.FirstName;
            else
                customerName = customer.BillingAddress.FirstName + " " + customer.BillingAddress.LastName;

            return QBUtilities.LimitLength( customerName, 38 );
        }

        private Qbxml70.CustomerQueryRqType CreateOneRequest( Customer customer )
        {
            Qbxml70.CustomerQueryRqType customerQueryRq = new Qbxml70.CustomerQueryRqType();
            Qbxml70.NameRangeFilter nameRangeFilter = new Qbxml70.NameRangeFilter();
            String customerName = GetCustomerName( customer );

            nameRangeFilter.FromName = customerName;
            // The range runs from the name to the name followed by "z". In ordinal order it
            // therefore also covers suffixed forms such as "Doe, Jane 0" that CreateUniqueName
            // produces.
            nameRangeFilter.ToName = customerName + "z";
            customerQueryRq.Items = new object[] { nameRangeFilter };
            // ItemsElementName tells the serializer which choice element the filter object in
            // Items stands for, so the two arrays must match by position.
            customerQueryRq.ItemsElementName = new Qbxml70.ItemsChoiceType25[] { Qbxml70.ItemsChoiceType25.NameRangeFilter };

            return customerQueryRq;
        }

        private Qbxml70.CustomerQueryRqType CreateAnonymousRequest()
        {
            Qbxml70.CustomerQueryRqType customerQueryRq = new Qbxml70.CustomerQueryRqType();
            Qbxml70.NameRangeFilter nameRangeFilter = new Qbxml70.NameRangeFilter();

            nameRangeFilter.FromName = "Online Anonymous";
            nameRangeFilter.ToName = "Online Anonymousz";
            customerQueryRq.Items = new object[] { nameRangeFilter };
            customerQueryRq.ItemsElementName = new Qbxml70.ItemsChoiceType25[] { Qbxml70.ItemsChoiceType25.NameRangeFilter };

            return customerQueryRq;
        }

        private String CreateCustomerQuery( out Boolean xmlReady )
        {
            IList<Customer> customerCol = GetExportData();
            int count = customerCol.Count;
            // An empty QBAnonymousListID reserves one extra slot, which is filled after the loop
            // at index customerCol.Count.
            if ( DataAccessContext.Configurations.GetValue( "QBAnonymousListID" ).Equals( "" ) )
                count++;
            if ( count == 0 )
            {
                xmlReady = false;
                MoveToCustomerModifyRqState();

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
            if ( DataAccessContext.Configurations.GetValue( "QBAnonymousListID" ).Equals( "" ) )
                items[i] = CreateAnonymousRequest();

            ( ( Torvalio.QuickBooks.Qbxml70.QBXMLMsgsRq )qbxml.Items[0] ).Items = items;
            xmlReady = true;

            return CreateRequestXml( qbxml );
        }

        #endregion

        public CustomerQueryRequestState( QBWCSession session )
            : base( session )
        {

        }

        public override string OnSendRequestXml( out bool xmlReady )
        {
            MoveToNextState();

            return CreateCustomerQuery( out xmlReady );
        }
    }
}
