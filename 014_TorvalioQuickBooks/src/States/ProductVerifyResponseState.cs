using System;
using System.Collections.Generic;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.QuickBooks.Qbxml70;

namespace Torvalio.QuickBooks.States
{
    /// <summary>
    /// Reads the verify batch's replies and resets the QuickBooks data of exported products that
    /// QuickBooks no longer reports, so they are added again.
    /// </summary>
    public class ProductVerifyResponseState : QBWCState
    {
        private void MoveToNextState()
        {
            QBWCSession.CurrentState = new ProductQueryRequestState( QBWCSession );
        }

        /// <summary>
        /// The exported products of the export store whose ListID is not in existList.
        /// </summary>
        private IList<Product> GetAllData( string existList )
        {
            string cultureID = DataAccessContext.CultureRepository.GetIDByName(
                                    DataAccessContext.Configurations.GetValue( "DefaultWebsiteLanguage" ) );
            Culture cultureItem = DataAccessContext.CultureRepository.GetOne( cultureID );
            string qbStoreID = DataAccessContext.Configurations.GetValue( "QBSelectStoreExport" );
            string rootAlias = DataAccessContext.Configurations.GetValue( "0", "RootCategory", qbStoreID );

            return DataAccessContext.ProductRepository.GetByIsQBExported( cultureItem, true, rootAlias,
                                                qbStoreID, existList );
        }

        private void ProcessResponse( string response )
        {
            QBXMLMsgsRs qbxmlResp = CreateResponse( response );

            // A quoted, comma-separated list of the ListIDs QuickBooks found, such as 'A','B'.
            string existListID = string.Empty;

            for ( int respIndex = 0; respIndex < qbxmlResp.Items.Length; respIndex++ )
            {
                ItemNonInventoryQueryRsType productResp = (ItemNonInventoryQueryRsType)qbxmlResp.Items[respIndex];

                // Other statuses leave the ID out of the list, so it counts as missing.
                if ( productResp.statusCode.ToString() == "0" )
                {
                    if ( string.IsNullOrEmpty( existListID ) )
                        existListID = "'" + productResp.ItemNonInventoryRet[0].ListID + "'";
                    else
                        existListID = existListID + ",'" + productResp.ItemNonInventoryRet[0].ListID + "'";
                }
            }

            foreach ( Product product in GetAllData( existListID ) )
                DataAccessContext.ProductRepository.SetDefaultQBData( product.QBListID );
        }

        public ProductVerifyResponseState( QBWCSession session )
            : base( session )
        {
        }

        public override int OnReceiveResponseXml( string responseXml )
        {
            ProcessResponse( responseXml );

            MoveToNextState();

            return 40;
        }
    }
}
