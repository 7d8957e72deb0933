/*
 * Reads QuickBooks' answers to the customer add batch. Accepted customers are marked as exported
 * and given their new list ID, and the anonymous customer's list ID goes into configuration. Each
 * failure is logged, followed by a success/failure summary. Afterwards the session lists are
 * cleared and control passes to ProductVerifyRequestState.
 */
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Users;
using Torvalio.Domain.DataInterfaces;

namespace Torvalio.QuickBooks.States
{
    public class CustomerAddResponseState : QBWCState
    {
        #region Private

        private void MoveToNextState()
        {
            QBWCSession.CurrentState = new ProductVerifyRequestState( QBWCSession );
        }

        private void ProcessRecieve( string response )
        {
            Torvalio.QuickBooks.Qbxml70.QBXMLMsgsRs msg = CreateResponse( response );

            int successCount = 0;
            int failureCount = 0;

            // Every item is cast to CustomerAddRsType, so the response is expected to hold only
            // add results.
            for ( int i = 0; i < msg.Items.Length; i++ )
            {
                Torvalio.QuickBooks.Qbxml70.CustomerAddRsType respondResult =
                    ( Torvalio.QuickBooks.Qbxml70.CustomerAddRsType )msg.Items[i];

                if ( respondResult.statusCode.ToString() == "0" )
                {
                    // The request step wrote notes as "CustomerID: 123, ...". Splitting on ' ' and
                    // ',' gives "CustomerID:", "123", ..., so index 1 is the ID, and "0" marks the
                    // anonymous customer.
                    string[] noteArr = respondResult.CustomerRet.Notes.Split( new char[] { ' ', ',' } );

                    string customerID = noteArr[1].Trim();
                    if ( customerID == "0" )
                    {
                        DataAccessContext.ConfigurationRepository.UpdateValue( DataAccessContext.Configurations["QBAnonymousListID"], respondResult.CustomerRet.ListID );
                    }
                    else
                    {
                        Customer customer = DataAccessContext.CustomerRepository.GetOne( customerID );
                        customer.QBListID = respondResult.CustomerRet.ListID;
                        // Setting IsQBExported keeps the customer out of later add batches and
                        // makes it a candidate for the modify step.
                        customer.IsQBExported = true;
                        DataAccessContext.CustomerRepository.Save( customer );
                    }
                    successCount++;
                }
                else
                {
                    CreateQBLogItem( respondResult.statusCode, respondResult.statusSeverity, respondResult.statusMessage, QBExportType.CustomerAdd );

                    failureCount++;
                }
            }

            CreateQBLogSummary( QBExportType.CustomerAdd, successCount, failureCount );
        }

        #endregion

        public CustomerAddResponseState( QBWCSession session )
            : base( session )
        {

        }

        public override int OnReceiveResponseXml( string responseXml )
        {
            ProcessRecieve( responseXml );
            // The name and edit-sequence lists are dropped only after the add results have been
            // processed.
            QBWCSession.ClearList();
            MoveToNextState();

            return 32;
        }
    }
}
