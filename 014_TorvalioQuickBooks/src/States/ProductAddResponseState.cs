/*
 * Applies the results of the product add batch: stores each new item's QuickBooks ListID against
 * its product and logs failures plus a summary. It then clears the session list and hands over to
 * OrderAddRequestState.
 */
using System;
using Torvalio.QuickBooks.Qbxml70;
using Torvalio.Domain;

namespace Torvalio.QuickBooks.States
{
    public class ProductAddResponseState : QBWCState
    {
        private void MoveToNextState()
        {
            QBWCSession.CurrentState = new OrderAddRequestState( QBWCSession );
        }

        private void ProcessRecieve( string response )
        {
            QBXMLMsgsRs qbxmlResp = CreateResponse( response );
            int numSuccess = 0;
            int numFail = 0;

            for ( int respIndex = 0; respIndex < qbxmlResp.Items.Length; respIndex++ ) {
                ItemNonInventoryAddRsType productResp = ( ItemNonInventoryAddRsType ) qbxmlResp.Items[ respIndex ];
                string productID = string.Empty;

                if ( productResp.statusCode.ToString() == "0" ) {
                    SalesOrPurchase item = ( SalesOrPurchase ) productResp.ItemNonInventoryRet.Item;

                    // The description was built as "ProductID: {id} {description}", so "ProductID:
                    // 42 Red mug" splits into "ProductID:", "42", "Red" and "mug", and index 1
                    // gives "42".
                    string[] productDesc = item.Desc.Split( ' ' );
                    productID = productDesc[1];

                    // Saves the new ListID with the flag true for that product.
                    DataAccessContext.ProductRepository.UpdateQBData( productID,
                        productResp.ItemNonInventoryRet.ListID, true );

                    numSuccess++;
                }
                else {
                    CreateQBLogItem( productResp.statusCode, productResp.statusSeverity, productResp.statusMessage,
                                    QBExportType.ProductAdd );
                    numFail++;
                }
            }

            CreateQBLogSummary( QBExportType.ProductAdd, numSuccess, numFail );
        }
        
        public ProductAddResponseState( QBWCSession session ) : base(session)
        {
        }

        public override int OnReceiveResponseXml( string responseXml )
        {
            ProcessRecieve( responseXml );

            // The session list is cleared only after every response has been processed and before
            // the order step starts.
            QBWCSession.ClearList();

            MoveToNextState();

            return 64;
        }
    }
}
