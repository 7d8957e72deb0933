/*
 * Applies the results of the sales receipt batch. Each accepted receipt marks its order as
 * exported and stores the QuickBooks transaction ID; each rejected one is logged. Success and
 * failure counts are logged at the end, and the session state is not changed here.
 */
using System;
using Torvalio.Domain.Orders;
using Torvalio.Domain;
using Torvalio.QuickBooks.Qbxml70;

namespace Torvalio.QuickBooks.States
{
    public class OrderAddResponseState : QBWCState
    {
        private void ProcessRecieve( string response )
        {
            QBXMLMsgsRs qbxmlResp = CreateResponse( response );
            int numSuccess = 0;
            int numFail = 0;

            for ( int respIndex = 0; respIndex < qbxmlResp.Items.Length; respIndex++ ) {
                // Every response item is cast to a sales receipt add response, so any other type
                // throws here.
                SalesReceiptAddRsType orderResp =
                    ( SalesReceiptAddRsType ) qbxmlResp.Items[ respIndex ];
                string orderID = string.Empty;
                if ( orderResp.statusCode.ToString() == "0" ) {
                    // The order ID is the receipt's RefNumber with the text "OnlineID" removed;
                    // that order is then loaded, updated and saved.
                    orderID = orderResp.SalesReceiptRet.RefNumber.Replace("OnlineID", "");
                    Order order = DataAccessContext.OrderRepository.GetOne( orderID );
                    order.QBTxnID = orderResp.SalesReceiptRet.TxnID;
                    order.IsQBExported = true;

                    DataAccessContext.OrderRepository.Save( order );

                    numSuccess++;
                }
                else {
                    // A rejection logs the status code, severity and message from QuickBooks, and
                    // the order stays unexported.
                    CreateQBLogItem( orderResp.statusCode, orderResp.statusSeverity, orderResp.statusMessage,
                                        QBExportType.OrderAdd );
                    numFail++;
                }
            }

            CreateQBLogSummary( QBExportType.OrderAdd, numSuccess, numFail );
        }

        public OrderAddResponseState( QBWCSession session )
            : base( session )
        {
        }

        public override int OnReceiveResponseXml( string responseXml )
        {
            ProcessRecieve( responseXml );

            return 100;
        }
    }
}
