/*
 * Builds one batch of non-inventory item add requests for the configured store's products that are
 * not yet exported. GetAddData selects those products using the default website language and the
 * store's root category. CreateOneRequest turns each into a named item with a tax code, price,
 * income account and a description that starts with the product ID. OnSendRequestXml moves to
 * ProductAddResponseState first. When there are no products, CreateProductAdd replaces that with
 * OrderAddRequestState so the run goes on to orders.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Torvalio.Domain.Products;
using Torvalio.Domain;
using Torvalio.QuickBooks.Qbxml70;
using Torvalio.Shared.Utilities;

namespace Torvalio.QuickBooks.States
{
    public class ProductAddRequestState : QBWCState
    {
        private void MoveToNextState()
        {
            QBWCSession.CurrentState = new ProductAddResponseState( QBWCSession );
        }

        private void MoveToOrderAddRqState()
        {
            QBWCSession.CurrentState = new OrderAddRequestState( QBWCSession );
        }

        private IList<Product> GetAddData()
        {
            string cultureID = DataAccessContext.CultureRepository.GetIDByName(
                                    DataAccessContext.Configurations.GetValue( "DefaultWebsiteLanguage" ) );
            Culture cultureItem = DataAccessContext.CultureRepository.GetOne( cultureID );
            string qbStoreID = getStoreID();

            // Reads the store's RootCategory setting, with "0" as the first argument, and passes
            // it to the product query.
            string rootAlias = DataAccessContext.Configurations.GetValue( "0", "RootCategory", qbStoreID );


            IList<Product> productList = DataAccessContext.ProductRepository.GetByIsQBExported( cultureItem,
                                                false, rootAlias, qbStoreID, string.Empty );
            return productList;
        }

        private string getStoreID()
        {
            string qbStoreID = DataAccessContext.Configurations.GetValue( "QBSelectStoreExport" );

            return qbStoreID;
        }

        private ItemNonInventoryAddRqType CreateOneRequest( Product product )
        {
            // The name is cut to 28 characters before CreateUniqueName runs, and the result is
            // recorded in the session list.
            string productNameModify = CreateUniqueName( QBUtilities.LimitLength( product.Name, 28 ) );
            ItemNonInventoryAddRqType request = new ItemNonInventoryAddRqType();

            request.ItemNonInventoryAdd = new ItemNonInventoryAdd();
            request.ItemNonInventoryAdd.Name = productNameModify;

            SalesTaxCodeRef salesTaxCodeRef = new SalesTaxCodeRef();
            // Tax class "0" maps to "Non" and any other class to "Tax", matching the order lines.
            if ( product.TaxClassID.Equals( "0" ) )
                salesTaxCodeRef.FullName = "Non";
            else
                salesTaxCodeRef.FullName = "Tax";

            request.ItemNonInventoryAdd.SalesTaxCodeRef = salesTaxCodeRef;
            request.ItemNonInventoryAdd.ManufacturerPartNumber = product.ManufacturerPartNumber;

            
            SalesOrPurchase salesOrPurchase = new SalesOrPurchase();
            // ProductAddResponseState reads the product ID back from this text as the second
            // space-separated word, so keep the "ProductID: " prefix, and the ID must contain no
            // spaces.
            salesOrPurchase.Desc = QBUtilities.LimitLength( "ProductID: " + product.ProductID + " " +
                                                    product.ShortDescription, 4095 );
            // The price for the configured store is written with the invariant culture, so the
            // decimal separator is always a dot.
            salesOrPurchase.Item = product.GetProductPrice( getStoreID() ).Price.ToString( CultureInfo.InvariantCulture );
            salesOrPurchase.ItemElementName = ItemChoiceType2.Price;

            AccountRef accountRef = new AccountRef();
            accountRef.FullName = DataAccessContext.Configurations.GetValue( "QBIncomeAccountName" );
            salesOrPurchase.AccountRef = accountRef;

            request.ItemNonInventoryAdd.Item = salesOrPurchase;

            QBWCSession.AddQBFullNameList( productNameModify, string.Empty );

            return request;
        }

        private string CreateProductAdd( out bool xmlReady )
        {
            IList<Product> productList = GetAddData();
            
            // No XML is sent, and the switch to the order step overrides the response state set by
            // OnSendRequestXml.
            if ( productList.Count == 0 ) {
                xmlReady = false;
                MoveToOrderAddRqState();
                return string.Empty;
            }

            QBXML qbxml = CreateRequestQbxml();
            object[] requestContent = new object[productList.Count];
            int i = 0;

            foreach (Product product in productList) {
                
                requestContent[i] = CreateOneRequest( product );
                i++;
            }

            ((QBXMLMsgsRq)qbxml.Items[0]).Items = requestContent;
            xmlReady = true;

            string responseXml =  CreateRequestXml( qbxml );

            return responseXml;
        } 

        public ProductAddRequestState( QBWCSession session ) : base(session)
        {
        }

        public override string OnSendRequestXml( out bool xmlReady )
        {
            MoveToNextState();

            return CreateProductAdd( out xmlReady );
        }
    }
}
