/*
 * Reads QuickBooks' answers to the customer modify batch. Each accepted customer's full name and
 * list ID go into the session name list, and each failure is logged, followed by a summary.
 * Control then passes to CustomerAddRequestState.
 */
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Users;
using Torvalio.Domain.DataInterfaces;

namespace Torvalio.QuickBooks.States
{
    public class CustomerModifyResponseState : QBWCState
    {
        #region Private

        private void MoveToNextState()
        {
            QBWCSession.CurrentState = new CustomerAddRequestState( QBWCSession );
        }

        private void ProcessRecieve( string response )
        {
            Torvalio.QuickBooks.Qbxml70.QBXMLMsgsRs msg = CreateResponse( response );

            int successCount = 0;
            int failureCount = 0;

            for ( int i = 0; i < msg.Items.Length; i++ )
            {
                Torvalio.QuickBooks.Qbxml70.CustomerModRsType respondResult =
                    ( Torvalio.QuickBooks.Qbxml70.CustomerModRsType )msg.Items[i];

                if ( respondResult.statusCode.ToString() == "0" )
                {
                    // Registering the possibly changed name keeps the following add step from
                    // giving that name to another customer.
                    QBWCSession.AddQBFullNameList( respondResult.CustomerRet.FullName, respondResult.CustomerRet.ListID );
                    successCount++;
                }
                else
                {
                    CreateQBLogItem( respondResult.statusCode, respondResult.statusSeverity, respondResult.statusMessage, QBExportType.CustomerModify );

                    failureCount++;
                }
            }

            CreateQBLogSummary( QBExportType.CustomerModify, successCount, failureCount );
        }

        #endregion

        public CustomerModifyResponseState( QBWCSession session )
            : base( session )
        {

        }

        /// <summary>
        /// Unlike the add response, the session lists are kept here because the add request step
        /// still needs the name list.
        /// </summary>
        public override int OnReceiveResponseXml( string responseXml )
        {
            ProcessRecieve( responseXml );
            MoveToNextState();

            return 24;
        }
    }
}
