/*
 * Fills a Google Checkout shopping-cart request from the store's cart. PopulateRequest is the
 * entry point: it sets the callback URL and adds the items, the tax rule, merchant-calculated tax
 * data, one merchant-calculated method per shipping option, and finally a session ticket. Figures
 * and the ticket travel to Google as merchant private data nodes, created from one lazily built
 * XmlDocument, so that the callback rules can read them back by element name. Shipping names
 * become element names through EncodeFormatXml, which DecodeFormatXml reverses.
 */
using System;
using System.Collections.Generic;
using GCheckout.Util;
using GCheckout.AutoGen;
using GCheckout.Checkout;

using GCheckout.MerchantCalculation;
using System.Xml;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.Payments.SessionState;
using System.Text.RegularExpressions;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Contents;
using Torvalio.WebAppLib;

namespace Torvalio.Domain.Payments.Google
{
    public class GoogleCheckoutRequestHelper
    {
        #region Private Constants

        /// <summary>
        /// EncodeFormatXml prepends this prefix and DecodeFormatXml strips exactly its length, so
        /// the two must stay in step.
        /// </summary>
        private const string PrefixShippingName = "torvalio";

        #endregion

        private XmlDocument  _tempXmlDocument;
        /// <summary>
        /// Built on first use and then reused only as a factory for the private data elements made
        /// by CreateMerchantPrivateDataNode.
        /// </summary>
        private XmlDocument TempXmlDocument
        {
            get
            {
                if( _tempXmlDocument == null )
                    _tempXmlDocument = new XmlDocument ();
                return _tempXmlDocument;
            }
        }

        /// <summary>
        /// tagName must be a valid XML name, which is why shipping names pass through
        /// EncodeFormatXml before reaching here; val is set as text content, not as markup.
        /// </summary>
        private XmlNode CreateMerchantPrivateDataNode( string tagName, string val )
        {
            XmlNode node = TempXmlDocument.CreateElement( tagName );
            node.InnerText = val;

            return node;
        }

        /// <summary>
        /// Plain concatenation, so webAppUrl must end with "/" to yield
        /// ".../Gateway/GoogleCallback.aspx".
        /// </summary>
        private string CreateCallbackUrl( string webAppUrl )
        {
            string callbackUrl = webAppUrl + "Gateway/GoogleCallback.aspx";

            if( WebConfiguration.GoogleEnvironment.ToLower() != "sandbox" && callbackUrl.ToLower().StartsWith( "http://" ) )
            {
                System.Text.RegularExpressions.Regex regexSearch = new Regex( "http://", RegexOptions.IgnoreCase );
                callbackUrl = regexSearch.Replace( callbackUrl, "https://" );
            }

            return callbackUrl;
        }

        /// <summary>
        /// Sums each cart item's checkout-included tax, e.g. 1.20 + 0.35 stored as "1.55". It also
        /// stores the rounded subtotal; both are private data that GetTaxResult in the callback
        /// rules can find by name.
        /// </summary>
        private void AddMerchantCalculatedTax(
            CheckoutShoppingCartRequest request,
            Orders.Cart cart,
            Users.WholesaleStatus wholesaleStatus )
        {
            decimal taxAmount = 0m;
            Orders.ICartItem cartItem;

            foreach( Orders.ICartItem cartTemp in cart.GetCartItems() )
            {
                cartItem = cartTemp;
                taxAmount += cartItem.GetCheckoutIncludedTaxAmount( wholesaleStatus );
            }

            request.AddMerchantPrivateDataNode( CreateMerchantPrivateDataNode( "totalLineItemTaxes", taxAmount.ToString( "f2" ) ) );

            decimal amount = cart.GetSubtotal( wholesaleStatus );
            request.AddMerchantPrivateDataNode( CreateMerchantPrivateDataNode( "subtotal", Currency.RoundAmount( amount ).ToString() ) );
        }

        /// <summary>
        /// Setting MerchantCalculatedTax makes Google ask the callback URL for tax. The configured
        /// percentage is turned into a fraction, e.g. 8.25 becomes 0.0825.
        /// </summary>
        private void AddDefaultTaxRule( CheckoutShoppingCartRequest request )
        {
            request.MerchantCalculatedTax = true;
            double taxRate = DataAccessContext.Configurations.GetDoubleValue( "TaxPercentage" ) / 100;

            string taxRule = DataAccessContext.Configurations.GetValue( "TaxRule" );

            // TaxRule "3" gives a state rule for the configured TaxLocation. "2", a null value or
            // any other value falls through to the countrywide US rule, and every path applies the
            // same taxable-shipping flag.
            if( taxRule != null )
                switch( taxRule )
                {
                    case "2":
                        request.AddCountryTaxRule( USAreas.ALL, taxRate, DataAccessContext.Configurations.GetBoolValue( "IsTaxableShippingCost" ) );
                        return;
                    case "3":
                        request.AddStateTaxRule( DataAccessContext.Configurations.GetValue( "TaxLocation" ), taxRate, DataAccessContext.Configurations.GetBoolValue( "IsTaxableShippingCost" ) );
                        return;
                }
            request.AddCountryTaxRule( USAreas.ALL, taxRate, DataAccessContext.Configurations.GetBoolValue( "IsTaxableShippingCost" ) );

        }

        /// <summary>
        /// Each item is sent with "&lt;br&gt;" removed from its display name, an empty description,
        /// its product ID, checkout unit price and quantity. Two private data nodes go with it: the
        /// unaltered name, and OptionItemID.
        /// </summary>
        private void AddCartItems(
            CheckoutShoppingCartRequest request,
            Orders.Cart cart,
            Culture culture,
            Currency currency,
            Users.WholesaleStatus wholesaleStatus )
        {
            Orders.ICartItem cartItem;

            foreach( Orders.ICartItem cartTemp in cart.GetCartItems() )
            {
                cartItem = cartTemp;

                // The two branches differ only in OptionItemID: empty when the item has no
                // options, otherwise the text of Options.ToString().
                if( cartItem.Options == null )
                {
                    request.AddItem(
                        cartItem.GetName( culture, currency ).Replace( "<br>", "" ),
                        string.Empty,
                        cartItem.ProductID,
                        cartItem.GetCheckoutUnitPrice( wholesaleStatus ),
                        cartItem.Quantity,
                        CreateMerchantPrivateDataNode( "NameOriginal", cartItem.GetName( culture, currency ) ),
                        CreateMerchantPrivateDataNode( "OptionItemID", string.Empty )
                        );
                }
                else
                {
                    request.AddItem(
                        cartItem.GetName( culture, currency ).Replace( "<br>", "" ),
                        string.Empty,
                        cartItem.ProductID,
                        cartItem.GetCheckoutUnitPrice( wholesaleStatus ),
                        cartItem.Quantity,
                        CreateMerchantPrivateDataNode( "NameOriginal", cartItem.GetName( culture, currency ) ),
                        CreateMerchantPrivateDataNode( "OptionItemID", cartItem.Options.ToString() )
                        );
                }
            }
        }

        /// <summary>
        /// Turns a shipping option's zone groups into allowed or excluded areas. A zip code wins
        /// over a state, and state codes are used only for US entries; other countries are added
        /// by country.
        /// </summary>
        private ShippingRestrictions GetShippingRestriction( ShippingOption shippingOption )
        {
            ShippingRestrictions shippingRestrictions = new ShippingRestrictions();

            // Every zone item of every zone group on the option adds one restriction, so an option
            // with no zones returns an empty ShippingRestrictions.
            foreach( ShippingZone shippingZone in shippingOption.ShippingZone )
                foreach( ShippingZoneItem zoneItem in DataAccessContext.ShippingZoneGroupRepository.GetShippingZoneItemByZoneGroupID( shippingZone.ZoneGroupID ) )
                {
                    string countryCode = zoneItem.CountryCode;
                    string stateCode = zoneItem.StateCode;
                    string zipCode = zoneItem.ZipCode;

                    // An AllowedType that is neither Allow nor Deny adds an allowed world area
                    // once for each zone item. For example, under Allow a US item with state "CA"
                    // and no zip adds state CA, while the same item with a zip adds that country
                    // and zip.
                    switch( shippingOption.AllowedType )
                    {
                        case ShippingOption.ShippingZoneAllowedType.Allow:

                            if( !String.IsNullOrEmpty( zipCode ) )
                                shippingRestrictions.AddAllowedPostalArea( countryCode, zipCode );
                            else
                                if( countryCode.ToLower() != "us" )
                                    shippingRestrictions.AddAllowedPostalArea( countryCode );
                                else
                                    if( !String.IsNullOrEmpty( stateCode ) )
                                        shippingRestrictions.AddAllowedStateCode( stateCode );
                                    else
                                        shippingRestrictions.AddAllowedPostalArea( countryCode );

                            break;
                        case ShippingOption.ShippingZoneAllowedType.Deny:

                            if( !String.IsNullOrEmpty( zipCode ) )
                                shippingRestrictions.AddExcludedPostalArea( countryCode, zipCode );
                            else
                                if( countryCode.ToLower() != "us" )
                                    shippingRestrictions.AddExcludedPostalArea( countryCode );
                                else
                                    if( !String.IsNullOrEmpty( stateCode ) )
                                        shippingRestrictions.AddExcludedStateCode( stateCode );
                                    else
                                        shippingRestrictions.AddExcludedPostalArea( countryCode );
                            break;
                        default:
                            shippingRestrictions.AddAllowedWorldArea();
                            break;
                    }
                }
            return shippingRestrictions;
        }

        /// <summary>
        /// Adds one merchant-calculated method per custom (not real-time) shipping option, priced as base shipping
        /// plus promotion shipping plus handling fee, e.g. 5.00 + 0 + 1.50 = 6.50.
        /// </summary>
        private void AddMerchantCalculatedShipping(
            CheckoutShoppingCartRequest request,
            Orders.Cart cart,
            Culture culture,
            Users.WholesaleStatus wholesaleStatus )
        {
            // Each listed option is loaded again by ID for the culture and priced against the
            // cart's separated item groups with a zero last argument.
            IList<ShippingOption> shippingOptionCollection = DataAccessContext.ShippingOptionRepository.GetShipping( culture, BoolFilter.ShowFalse );

            for( int i = 0; i < shippingOptionCollection.Count; i++ )
            {
                decimal shippingRate, shipping , handlingFee;

                string merchantCountry = DataAccessContext.Configurations.GetValue( "ShippingMerchantCountry" );

                // Get the merchant address
                Torvalio.Base.Domain.Address merchant = new Torvalio.Base.Domain.Address(
                    "",
                    "",
                    "",
                    "",
                    "",
                    "",
                    "",
                    "",
                    merchantCountry,
                    "",
                    ""
                );

                ShippingOption shippingOption = DataAccessContext.ShippingOptionRepository.GetOne(
                    culture,
                    shippingOptionCollection[i].ShippingID );

                ShippingMethod shippingMethod = shippingOption.CreateNonRealTimeShippingMethod();

                // Calculate order amount
                Orders.OrderCalculator orderCalculator = new Orders.OrderCalculator();
                shipping = orderCalculator.GetShippingCost(
                    shippingMethod,
                    cart.SeparateCartItemGroups(),
                    wholesaleStatus, decimal.Zero )
                    + Torvalio.Deluxe.Domain.Orders.CartItemPromotion.GetShippingCostFromPromotion( 
                    shippingMethod,
                    cart.SeparateCartItemGroups(),
                    wholesaleStatus, decimal.Zero );
                handlingFee = orderCalculator.GetHandlingFee( shippingMethod, cart.SeparateCartItemGroups(), wholesaleStatus );

                shippingRate = shipping + handlingFee;
                // The same restrictions object is passed for both restriction parameters of the
                // merchant-calculated method.
                ShippingRestrictions shippingRestrictions = this.GetShippingRestriction( shippingOptionCollection[i] );

                request.AddMerchantCalculatedShippingMethod( shippingOptionCollection[i].ShippingName, shippingRate, shippingRestrictions, shippingRestrictions );
                // The rate is also stored under the encoded shipping name, written to two decimals
                // (6.5 becomes "6.50").
                request.AddMerchantPrivateDataNode( CreateMerchantPrivateDataNode(
                    EncodeFormatXml( shippingOptionCollection[i].ShippingName ), shippingRate.ToString( "f2" ) ) );
            }
        }

        /// <summary>
        /// The cart and checkout details are stored in a new pooled session, and only its ticket is
        /// sent to Google. GetSession in the callback rules reads the ticket back under the same
        /// name to reach these same objects.
        /// </summary>
        private void AddShoppingCartSession(
            CheckoutShoppingCartRequest request,
            Orders.CheckoutDetails checkoutDetails,
            Orders.Cart cart )
        {
            // Create session
            string sessionTicket = SessionState.SessionPool.CreateSession();
            SessionState.Session session = SessionState.SessionPool.GetSession( sessionTicket );

            session[GoogleCheckoutPaymentMethod.CheckoutDetailsSessionName] = checkoutDetails;
            session[GoogleCheckoutPaymentMethod.CartSessionName] = cart;

            // Create node private data
            request.AddMerchantPrivateDataNode( CreateMerchantPrivateDataNode( PaymentOption.GoogleCheckoutSessionTicketName, sessionTicket ) );
        }

        /// <summary>
        /// For example, "Ground Mail" becomes the prefix followed by "Ground_x0020_Mail", since the
        /// space is not legal in an XML name.
        /// </summary>
        public static string EncodeFormatXml( string source )
        {
            return XmlConvert.EncodeName( PrefixShippingName + source );
        }

        /// <summary>
        /// The input must start with the prefix: its length in characters is cut off without a
        /// check before decoding, so a shorter string throws.
        /// </summary>
        public static string DecodeFormatXml( string source )
        {
            return XmlConvert.DecodeName( source.Substring( PrefixShippingName.Length ) );
        }

        /// <summary>
        /// Runs the builders in a fixed order. The session ticket, continue-shopping URL and store
        /// ID are added after the items, tax and shipping data, so all private data ends up on the
        /// same request.
        /// </summary>
        public void PopulateRequest(
            string webAppUrl,
            CheckoutShoppingCartRequest request,
            Orders.Cart cart,
            Culture culture,
            Currency currency,
            Users.WholesaleStatus wholesaleStatus,
            Orders.CheckoutDetails checkoutDetails )
        {
            // Accepting coupons and gift certificates makes entered codes go to the
            // merchant-calculation URL set next, where GetMerchantCodeResult answers them.
            request.AcceptMerchantCoupons = true;
            request.AcceptMerchantGiftCertificates = true;
            request.MerchantCalculationsUrl = CreateCallbackUrl( webAppUrl );
            AddCartItems( request, cart, culture, currency, wholesaleStatus );

            AddDefaultTaxRule( request );
            AddMerchantCalculatedTax( request, cart, wholesaleStatus );
            AddMerchantCalculatedShipping( request, cart, culture, wholesaleStatus );
            AddShoppingCartSession( request, checkoutDetails, cart );
            request.ContinueShoppingUrl = webAppUrl;
            // Records the current store's ID as private data under "StoreID".
            request.AddMerchantPrivateDataNode( CreateMerchantPrivateDataNode( "StoreID", new Torvalio.Domain.Stores.StoreRetriever().GetCurrentStoreID() ) );

            GoogleCheckoutPaymentMethod paymentMethod = new GoogleCheckoutPaymentMethod();
        }
    }
}
