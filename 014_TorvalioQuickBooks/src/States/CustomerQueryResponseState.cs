/*
 * Reads the customer query results. For every customer QuickBooks returned, it records the full
 * name against the list ID and the list ID against the edit sequence in the session, for use by
 * the modify and add steps. Results with a non-zero status are skipped without logging or
 * counting, and control then passes to CustomerModifyRequestState.
 */
using System;
using Torvalio;
using Torvalio.Domain.Users;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;

namespace Torvalio.QuickBooks.States
{
    public class CustomerQueryResponseState : QBWCState
    {
        #region Private

        private void MoveToNextState()
        {
            QBWCSession.CurrentState = new CustomerModifyRequestState( QBWCSession );
        }

        private void ProcessRecieve( String response )
        {
            Torvalio.QuickBooks.Qbxml70.QBXMLMsgsRs msg = CreateResponse( response );

            for ( int i = 0; i < msg.Items.Length; i++ )
            {
                Torvalio.QuickBooks.Qbxml70.CustomerQueryRsType respondResult = ( Torvalio.QuickBooks.Qbxml70.CustomerQueryRsType )msg.Items[i];

                if ( respondResult.statusCode.ToString() == "0" )
                {
                    // One query can return several customers, for example both "Doe, Jane" and
                    // "Doe, Jane 0", and each one is recorded.
                    for ( int j = 0; j < respondResult.CustomerRet.Length; j++ )
                    {
                        QBWCSession.AddQBFullNameList( respondResult.CustomerRet[j].FullName, respondResult.CustomerRet[j].ListID );
                        QBWCSession.AddQBEditSequenceList( respondResult.CustomerRet[j].ListID, respondResult.CustomerRet[j].EditSequence );
                    }
                }
            }
        }

        #endregion

        public CustomerQueryResponseState( QBWCSession session )
            : base( session )
        {

        }

        public override int OnReceiveResponseXml( string responseXml )
        {
            ProcessRecieve( responseXml );
            MoveToNextState();

            return 16;
        }
    }
}
