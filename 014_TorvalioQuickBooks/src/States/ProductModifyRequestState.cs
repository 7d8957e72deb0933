/*
 * Builds one batch of non-inventory item change requests for products already exported, when
 * product updates are switched on in configuration. Each change needs the item's current edit
 * sequence from the session, so products lacking one are dropped and the request array is shrunk
 * to those kept. OnSendRequestXml moves to ProductModifyResponseState first. When modifying is
 * off, there are no exported products, or none has an edit sequence, CreateProductModify switches
 * to ProductAddRequestState instead and reports no XML.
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
    public class ProductModifyRequestState : QBWCState
    {
        private void MoveToNextState()
        {
            QBWCSession.CurrentState = new ProductModifyResponseState( QBWCSession );
        }

        private void MoveAddRqState()
        {
            QBWCSession.CurrentState = new ProductAddRequestState( QBWCSession );
        }

        private IList<Product> GetModifyData()
        {
            IList<Product> productList = new List<Product>();

            // With the QBEnableProductModify setting off, the empty list is returned, which sends
            // the session straight to the add step.
            if ( DataAccessContext.Configurations.GetBoolValue( "QBEnableProductModify" ) ) {
                string cultureID = DataAccessContext.CultureRepository.GetIDByName(
                                        DataAccessContext.Configurations.GetValue( "DefaultWebsiteLanguage" ) );
                Culture cultureItem = DataAccessContext.CultureRepository.GetOne( cultureID );
                string qbStoreID = getStoreID();

                string rootAlias = DataAccessContext.Configurations.GetValue( "0", "RootCategory", qbStoreID );

                // This is the same query as in the add step, but with true, so it selects products
                // that are already exported.
                productList = DataAccessContext.ProductRepository.GetByIsQBExported( cultureItem,
                                                    true, rootAlias, qbStoreID, string.Empty );
            }

            return productList;
        }

        private string getStoreID()
        {
            string qbStoreID = DataAccessContext.Configurations.GetValue( "QBSelectStoreExport" );

            return qbStoreID;
        }

        private ItemNonInventoryModRqType CreateOneRequest( Product product, Dictionary<string, string> editSequenceList )
        {
            // Unlike the add request, CreateUniqueName also receives the product's ListID here,
            // and the name is not recorded in the session list.
            string productNameModify = CreateUniqueName( QBUtilities.LimitLength( product.Name, 28 ),
                                                product.QBListID );
            ItemNonInventoryModRqType request = new ItemNonInventoryModRqType();

            request.ItemNonInventoryMod = new ItemNonInventoryMod();
            // The ListID selects which QuickBooks item is changed.
            request.ItemNonInventoryMod.ListID = product.QBListID;
            // QuickBooks rejects a change without the item's current EditSequence;
            // CreateProductModify leaves out products without one.
            request.ItemNonInventoryMod.EditSequence = editSequenceList[ product.QBListID ];
            request.ItemNonInventoryMod.Name = productNameModify;

            SalesTaxCodeRef salesTaxCodeRef = new SalesTaxCodeRef();
            if ( product.TaxClassID.Equals( "0" ) )
                salesTaxCodeRef.FullName = "Non";
            else
                salesTaxCodeRef.FullName = "Tax";

            request.ItemNonInventoryMod.SalesTaxCodeRef = salesTaxCodeRef;
            request.ItemNonInventoryMod.ManufacturerPartNumber = product.ManufacturerPartNumber;


            SalesOrPurchaseMod salesOrPurchase = new SalesOrPurchaseMod();
            // Uses the same description layout as ProductAddRequestState, starting with the
            // product ID.
            salesOrPurchase.Desc = QBUtilities.LimitLength( "ProductID: " + product.ProductID + " " +
                                                    product.ShortDescription, 4095 );

            salesOrPurchase.Item = product.GetProductPrice( getStoreID() ).Price.ToString( CultureInfo.InvariantCulture );
            salesOrPurchase.ItemElementName = ItemChoiceType3.Price;

            AccountRef accountRef = new AccountRef();
            accountRef.FullName = DataAccessContext.Configurations.GetValue( "QBIncomeAccountName" );
            salesOrPurchase.AccountRef = accountRef;

            request.ItemNonInventoryMod.Item = salesOrPurchase;

            return request;
        }

        private string CreateProductModify( out bool xmlReady )
        {
            IList<Product> productList = GetModifyData();

            if ( productList.Count == 0 ) {
                xmlReady = false;
                MoveAddRqState();
                return string.Empty;
            }

            QBXML qbxml = CreateRequestQbxml();
            // Sized for all products, but only those with edit sequences fill slots, starting from
            // index 0.
            object[] requestContent = new object[productList.Count];
            int i = 0;
            Dictionary<string, string> editSequenceList = QBWCSession.GetEditSequenceList();

            foreach ( Product product in productList ) {
                // A product with no edit sequence from the query step is left out of the batch.
                if ( !editSequenceList.ContainsKey( product.QBListID ) )
                    continue;
                requestContent[i] = CreateOneRequest( product, editSequenceList );
                i++;
            }

            // Every product lacked an edit sequence, so nothing is sent and the run goes on to the
            // add step.
            if ( i == 0 ) {
                xmlReady = false;
                MoveAddRqState();
                return string.Empty;
            }

            // Trims the unused trailing slots so no null entries reach the request: five products
            // with three edit sequences shrink the array from 5 to 3.
            Array.Resize( ref requestContent, i );

            ( (QBXMLMsgsRq) qbxml.Items[ 0 ] ).Items = requestContent;
            xmlReady = true;

            string responseXml = CreateRequestXml( qbxml );

            return responseXml;
        } 

        public ProductModifyRequestState( QBWCSession session ) : base(session)
        {
        }

        public override string OnSendRequestXml( out bool xmlReady )
        {
            // Set before building; CreateProductModify replaces it with the add state when there
            // is nothing to send.
            MoveToNextState();

            return CreateProductModify( out xmlReady );
        }
    }
}
