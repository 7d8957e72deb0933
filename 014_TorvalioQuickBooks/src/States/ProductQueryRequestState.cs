using System;
using System.Collections.Generic;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.QuickBooks.Qbxml70;

namespace Torvalio.QuickBooks.States
{
    /// <summary>
    /// Queries QuickBooks items by the name of each product of the export store. The results
    /// fill the session's name and edit sequence lists before the modify and add steps.
    /// </summary>
    public class ProductQueryRequestState : QBWCState
    {
        private void MoveToNextState()
        {
            QBWCSession.CurrentState = new ProductQueryResponseState( QBWCSession );
        }

        private void MoveToProductModifyRqState()
        {
            QBWCSession.CurrentState = new ProductModifyRequestState( QBWCSession );
        }

        private IList<Product> GetExportData()
        {
            string cultureID = DataAccessContext.CultureRepository.GetIDByName(
                                    DataAccessContext.Configurations.GetValue( "DefaultWebsiteLanguage" ) );
            Culture cultureItem = DataAccessContext.CultureRepository.GetOne( cultureID );
            string qbStoreID = DataAccessContext.Configurations.GetValue( "QBSelectStoreExport" );
            string rootAlias = DataAccessContext.Configurations.GetValue( "0", "RootCategory", qbStoreID );

            // Every product, exported or not, so the name list covers both modify and add.
            return DataAccessContext.ProductRepository.GetAllQBProduct( cultureItem, rootAlias, qbStoreID );
        }

        private ItemNonInventoryQueryRqType CreateOneRequest( Product product )
        {
            ItemNonInventoryQueryRqType request = new ItemNonInventoryQueryRqType();
            NameRangeFilter nameRangeFilter = new NameRangeFilter();
            // The same 28-character limit as the add and modify steps; the range up to the name
            // plus "z" also returns the suffixed copies CreateUniqueName makes.
            string productName = QBUtilities.LimitLength( product.Name, 28 );

            nameRangeFilter.FromName = productName;
            nameRangeFilter.ToName = productName + "z";
            request.Items = new object[] { nameRangeFilter };
            request.ItemsElementName = new ItemsChoiceType25[] { ItemsChoiceType25.NameRangeFilter };

            return request;
        }

        private string CreateProductQuery( out bool xmlReady )
        {
            IList<Product> productList = GetExportData();

            if ( productList.Count == 0 )
            {
                xmlReady = false;
                MoveToProductModifyRqState();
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

        public ProductQueryRequestState( QBWCSession session )
            : base( session )
        {
        }

        public override string OnSendRequestXml( out bool xmlReady )
        {
            // The state moves first; the empty case replaces it with ProductModifyRequestState.
            MoveToNextState();

            return CreateProductQuery( out xmlReady );
        }
    }
}
