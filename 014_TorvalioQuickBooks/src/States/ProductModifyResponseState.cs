using System;
using Torvalio.QuickBooks.Qbxml70;

namespace Torvalio.QuickBooks.States
{
    /// <summary>
    /// Reads the results of the modify batch and logs failures. Saved names are recorded for the
    /// uniqueness checks in the add step.
    /// </summary>
    public class ProductModifyResponseState : QBWCState
    {
        private void MoveToNextState()
        {
            QBWCSession.CurrentState = new ProductAddRequestState( QBWCSession );
        }

        private void ProcessRecieve( string response )
        {
            QBXMLMsgsRs qbxmlResp = CreateResponse( response );
            int numSuccess = 0;
            int numFail = 0;

            for ( int respIndex = 0; respIndex < qbxmlResp.Items.Length; respIndex++ )
            {
                ItemNonInventoryModRsType productResp = (ItemNonInventoryModRsType)qbxmlResp.Items[respIndex];

                if ( productResp.statusCode.ToString() == "0" )
                {
                    QBWCSession.AddQBFullNameList( productResp.ItemNonInventoryRet.FullName,
                        productResp.ItemNonInventoryRet.ListID );
                    numSuccess++;
                }
                else
                {
                    CreateQBLogItem( productResp.statusCode, productResp.statusSeverity, productResp.statusMessage,
                                    QBExportType.ProductModify );
                    numFail++;
                }
            }

            CreateQBLogSummary( QBExportType.ProductModify, numSuccess, numFail );
        }

        public ProductModifyResponseState( QBWCSession session )
            : base( session )
        {
        }

        public override int OnReceiveResponseXml( string responseXml )
        {
            ProcessRecieve( responseXml );
            // Moves on to adds whether or not any modify failed.
            MoveToNextState();

            return 56;
        }
    }
}
