using System;
using System.Collections.Generic;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.QuickBooks.Qbxml70;

namespace Torvalio.QuickBooks.States
{
    /// <summary>
    /// Builds one batch that asks QuickBooks, by ListID, whether each exported product of the
    /// export store still exists as a non-inventory item.
    /// </summary>
    public class ProductVerifyRequestState : QBWCState
    {
        private void MoveToNextState()
        {
            QBWCSession.CurrentState = new ProductVerifyResponseState( QBWCSession );
        }

        private void MoveToQueryState()
        {
            QBWCSession.CurrentState = new ProductQueryRequestState( QBWCSession );
        }

        private IList<Product> GetAllData()
        {
            string cultureID = DataAccessContext.CultureRepository.GetIDByName(
                                    DataAccessContext.Configurations.GetValue( "DefaultWebsiteLanguage" ) );
            Culture cultureItem = DataAccessContext.CultureRepository.GetOne( cultureID );
            string qbStoreID = DataAccessContext.Configurations.GetValue( "QBSelectStoreExport" );
            string rootAlias = DataAccessContext.Configurations.GetValue( "0", "RootCategory", qbStoreID );

            return DataAccessContext.ProductRepository.GetByIsQBExported( cultureItem, true, rootAlias,
                                                qbStoreID, string.Empty );
        }

        private ItemNonInventoryQueryRqType CreateOneRequest( Product product )
        {
            ItemNonInventoryQueryRqType request = new ItemNonInventoryQueryRqType();
            request.Items = new object[] { product.QBListID };
            request.ItemsElementName = new ItemsChoiceType25[] { ItemsChoiceType25.ListID };

            return request;
        }

        private string CreateProductVerify( out bool xmlReady )
        {
            IList<Product> productList = GetAllData();

            // With no exported products there is nothing to verify, so the query step follows
            // and no request is sent.
            if ( productList.Count == 0 )
            {
                xmlReady = false;
                MoveToQueryState();
                return string.Empty;
            }

            QBXML qbxml = CreateRequestQbxml();
            object[] requestContent = new object[productList.Count];
            int i = 0;
            foreach ( Product product in productList )
            {
                requestContent[i] = CreateOneRequest( product );
                i++;
            }

            ( (QBXMLMsgsRq)qbxml.Items[0] ).Items = requestContent;
            xmlReady = true;

            return CreateRequestXml( qbxml );
        }

        public ProductVerifyRequestState( QBWCSession session )
            : base( session )
        {
        }

        public override string OnSendRequestXml( out bool xmlReady )
        {
            // The state moves first; the empty case replaces it with the query state.
            MoveToNextState();

            return CreateProductVerify( out xmlReady );
        }
    }
}
