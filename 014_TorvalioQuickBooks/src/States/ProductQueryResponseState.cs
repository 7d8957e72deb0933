using System;
using Torvalio.QuickBooks.Qbxml70;

namespace Torvalio.QuickBooks.States
{
    /// <summary>
    /// Collects the name, ListID and edit sequence of every item returned by the query batch.
    /// </summary>
    public class ProductQueryResponseState : QBWCState
    {
        private void MoveToNextState()
        {
            QBWCSession.CurrentState = new ProductModifyRequestState( QBWCSession );
        }

        private void ProcessRecieve( string response )
        {
            QBXMLMsgsRs msg = CreateResponse( response );

            for ( int i = 0; i < msg.Items.Length; i++ )
            {
                ItemNonInventoryQueryRsType respondResult = (ItemNonInventoryQueryRsType)msg.Items[i];

                // Failed queries (no item in the range) are skipped without a log item.
                if ( respondResult.statusCode.ToString() == "0" )
                {
                    foreach ( ItemNonInventoryRet item in respondResult.ItemNonInventoryRet )
                    {
                        QBWCSession.AddQBFullNameList( item.FullName, item.ListID );
                        QBWCSession.AddQBEditSequenceList( item.ListID, item.EditSequence );
                    }
                }
            }
        }

        public ProductQueryResponseState( QBWCSession session )
            : base( session )
        {
        }

        public override int OnReceiveResponseXml( string responseXml )
        {
            ProcessRecieve( responseXml );
            MoveToNextState();

            return 48;
        }
    }
}
