/*
 * Produces XML request strings for an external payment application, posts them over HTTP and turns
 * the XML reply into a PaymentAppResult. The checkout details given to the constructor drive every
 * request builder. Their payment method name selects the authentication settings and which notify,
 * return and cancel addresses are filled in, and their addresses, email and token fill the
 * request. Hosted requests carry the cart and both addresses; on-website charge requests carry the
 * token and may carry a recurring block. Names, addresses, email and site name pass through
 * EncodeSpecialXmlCharacters because the XML is built by string concatenation. GetPaymentAppUrl
 * derives the endpoint from configuration.
 */
using System;
using System.Data;
using System.Web;
using System.Xml;
using Torvalio;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Users;
using Torvalio.Domain;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Domain.SystemServices;
using Torvalio.Shared.Utilities;
using Torvalio.PaymentSignatureLib;

namespace Torvalio.Domain.Payments
{
    /// <summary>
    /// Each request builder reads _checkoutDetails.PaymentMethod.Name, so the payment method must
    /// be set before any request is built.
    /// </summary>
    public class PaymentAppGateway
    {
        private CheckoutDetails _checkoutDetails;

        private string XMLAuthenticationBuilder()
        {
            // Looks up the payment option by method name with Culture.Null, then treats its
            // AuthenticationConfigs as a comma-separated list of configuration keys. Example:
            // "LoginID, TransactionKey" yields two Item elements named LoginID and TransactionKey,
            // each holding the encoded configuration value for that key.
            PaymentOption paymentOption = DataAccessContext.PaymentOptionRepository.GetOne(
                Culture.Null, _checkoutDetails.PaymentMethod.Name );
            string[] append = paymentOption.AuthenticationConfigs.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );

            string text = "   <Authentication>";

            for ( int i = 0; i < append.Length; i++ )
            {
                string name = append[i].Trim();

                // RemoveEmptyEntries drops gaps like "a,,b", but a whitespace-only entry survives
                // the split and becomes empty only after Trim, so this check skips it.
                if ( name != String.Empty )
                {
                    text += @"
       <Item>
          <Name>" + name + @"</Name>
          <Value>" + EncodeSpecialXmlCharacters( DataAccessContext.Configurations.GetValue( name ) ) + @"</Value>
       </Item>";
                }
            }

            text += "   </Authentication>";

            return text;
        }

        private string XMLShoppingCartBuilder( Culture culture, Currency currency, Cart shoppingCart, WholesaleStatus wholesaleStatus )
        {
            string text = "  <ShoppingCart>";

            foreach ( ICartItem item in shoppingCart.CartItems )
            {
                // Quantity, Name, Price and Tangible get a leading space inside their elements.
                // Tangible is the negated IsDownloadable, written as True or False. The "<br>"
                // replacement runs before encoding; in the other order the tag would already read
                // "&lt;br&gt;" and would not match.
                text += @"
    <CartItem>
               <ProductID>" + item.ProductID + @"</ProductID>
               <Quantity> " + item.Quantity + @"</Quantity>
               <Name> " + EncodeSpecialXmlCharacters( item.GetName( culture, currency ).Replace( "<br>", "," ) ) + @"</Name>
               <Price> " + item.GetCheckoutUnitPrice( wholesaleStatus ) + @"</Price>
               <Tangible> " + ( !item.IsDownloadable ) + @"</Tangible>
           </CartItem>";
            }

            text += @"
    </ShoppingCart>";

            return text;
        }

        #region AppResult Methods

        /// <summary>
        /// Reads the first element of each of eight tag names anywhere in the reply. XmlNodeList
        /// returns null for an index past its end, so a reply lacking any of these tags throws
        /// NullReferenceException here. The Status text is mapped onto PaymentStatus by
        /// EnumUtilities.
        /// </summary>
        private PaymentAppResult GeneratePaymentResult( XmlDocument xml )
        {
            PaymentAppResult result = new PaymentAppResult(
                
                EnumUtilities<PaymentAppResult.PaymentStatus>.Parse( xml.GetElementsByTagName( "Status" )[ 0 ].InnerText ),
                xml.GetElementsByTagName( "GatewayOrderID" )[ 0 ].InnerText,
                xml.GetElementsByTagName( "ErrorMessage" )[ 0 ].InnerText,
                xml.GetElementsByTagName( "PaymentLog" )[ 0 ].InnerText,
                xml.GetElementsByTagName( "ReferenceID" )[ 0 ].InnerText,
                xml.GetElementsByTagName( "AvsAddrStatus" )[ 0 ].InnerText,
                xml.GetElementsByTagName( "AvsZipStatus" )[ 0 ].InnerText, 
                xml.GetElementsByTagName( "CvvStatus" )[ 0 ].InnerText );

            return result;
        }

        #endregion

        /// <summary>
        /// Shared by the plain and recurring on-website requests. It emits the authentication
        /// block, then ChargeInformation, then the optional recurring block, all inside
        /// ChargeRequest. recurringXml is inserted as is, so it must already be well-formed and
        /// encoded.
        /// </summary>
        private string CreateOnWebsitePaymentXml( Culture culture, decimal orderTotal, string orderID, string ipAddress, string storefrontUrl, string recurringXml, bool isLastProduct )
        {
            string notifyUrl = string.Empty;
            string siteName = EncodeSpecialXmlCharacters( DataAccessContext.Configurations.GetValue( culture.CultureID, "SiteName" ) );

            string text = "<?xml version=\"1.0\"?><ChargeRequest>";
            text += XMLAuthenticationBuilder();

            // Only the method named exactly "PayPal Pro" gets a notify address; for any other name
            // NotifyUrl is written empty.
            if ( _checkoutDetails.PaymentMethod.Name == "PayPal Pro" )
            {
                notifyUrl = storefrontUrl + "Gateway/PayPalNotification.aspx";
            }

            PaymentSignatureServices paymentSignatureService = new PaymentSignatureServices();

            // Amount is written with decimal's current-culture ToString. CreateKey receives that
            // same total text along with the token and order ID.
            text += @"
   <ChargeInformation>
            <PaymentName>" + _checkoutDetails.PaymentMethod.Name + @"</PaymentName>
            <Token>" + _checkoutDetails.PaymentToken + @"</Token>
            <IPAddress>" + ipAddress + @"</IPAddress>
            <Amount>" + orderTotal + @"</Amount>
            <CurrencyCode>" + DataAccessContext.Configurations.GetValue( "PaymentCurrency" ) + @"</CurrencyCode>
            <SiteName>" + siteName + @"</SiteName>
            <OrderID>" + orderID + @"</OrderID>
            <NotifyUrl>" + notifyUrl + @"</NotifyUrl>
            <IsLastProduct>" + ConvertUtilities.ToString( isLastProduct ) + @"</IsLastProduct>
            <TorvalioPaymentSignature>" + paymentSignatureService.CreateKey( _checkoutDetails.PaymentToken, orderTotal.ToString(), orderID ) + @"
            </TorvalioPaymentSignature>
        </ChargeInformation>";

            text += recurringXml;
            text += "</ChargeRequest>";

            return text;
        }

        #region Public Methods

        public PaymentAppGateway( CheckoutDetails checkoutDetails )
        {
            _checkoutDetails = checkoutDetails;
        }

        /// <summary>
        /// Builds a HostedRequest: authentication, the shopping cart, then HostedInformation with
        /// billing and shipping addresses, email, amount, order ID as InvoiceNumber, and the
        /// redirect addresses.
        /// </summary>
        public string CreateHostedPaymentXml( Culture culture, Currency currency, Cart shoppingCart, string storefrontUrl,
                                                    string orderID, decimal orderTotal, WholesaleStatus wholesaleStatus, string ipAddress )
        {
            string returnUrl = string.Empty;
            string cancelUrl = string.Empty;
            string notifyUrl = string.Empty;

            string text = "<?xml version=\"1.0\"?><HostedRequest>";
            text += XMLAuthenticationBuilder();
            text += XMLShoppingCartBuilder( culture, currency, shoppingCart, wholesaleStatus );

            // Method names are matched exactly. "PayPal" gets return, cancel and notify addresses,
            // "RBSWorldPay" gets only a notify address, and any other method sends all three
            // empty. storefrontUrl must end with a slash, since the gateway paths are appended
            // directly.
            if ( _checkoutDetails.PaymentMethod.Name == "PayPal" )
            {
                returnUrl = storefrontUrl + "Gateway/PayPalReturn.aspx?OrderID=" + orderID;
                cancelUrl = storefrontUrl;
                notifyUrl = storefrontUrl + "Gateway/PayPalNotification.aspx";
            }
            else if ( _checkoutDetails.PaymentMethod.Name == "RBSWorldPay" )
            {
                notifyUrl = storefrontUrl + "Gateway/RBSWorldPayNotification.aspx";
            }

            // The hosted signature is built with an empty token, matching the absence of a Token
            // element in this request.
            PaymentSignatureServices paymentSignatureService = new PaymentSignatureServices();

            text += @"
   <HostedInformation>
       <BillingAddress>
           <FirstName>" + EncodeSpecialXmlCharacters( _checkoutDetails.BillingAddress.FirstName ) + @"</FirstName>
           <LastName>" + EncodeSpecialXmlCharacters( _checkoutDetails.BillingAddress.LastName ) + @"</LastName>
           <Company>" + EncodeSpecialXmlCharacters( _checkoutDetails.BillingAddress.Company ) + @"</Company>
           <Address1>" + EncodeSpecialXmlCharacters( _checkoutDetails.BillingAddress.Address1 ) + @"</Address1>
           <Address2>" + EncodeSpecialXmlCharacters( _checkoutDetails.BillingAddress.Address2 ) + @"</Address2>
           <City>" + EncodeSpecialXmlCharacters( _checkoutDetails.BillingAddress.City ) + @"</City>
           <State>" + EncodeSpecialXmlCharacters( _checkoutDetails.BillingAddress.State ) + @"</State>
           <Zip>" + EncodeSpecialXmlCharacters( _checkoutDetails.BillingAddress.Zip ) + @"</Zip>
           <Country>" + EncodeSpecialXmlCharacters( _checkoutDetails.BillingAddress.Country ) + @"</Country>
           <Phone>" + EncodeSpecialXmlCharacters( _checkoutDetails.BillingAddress.Phone ) + @"</Phone>
           <Fax>" + EncodeSpecialXmlCharacters( _checkoutDetails.BillingAddress.Fax ) + @"</Fax>
       </BillingAddress>
       <ShippingAddress>
           <FirstName>" + EncodeSpecialXmlCharacters( _checkoutDetails.ShippingAddress.FirstName ) + @"</FirstName>
           <LastName>" + EncodeSpecialXmlCharacters( _checkoutDetails.ShippingAddress.LastName ) + @"</LastName>
           <Company>" + EncodeSpecialXmlCharacters( _checkoutDetails.ShippingAddress.Company ) + @"</Company>
           <Address1>" + EncodeSpecialXmlCharacters( _checkoutDetails.ShippingAddress.Address1 ) + @"</Address1>
           <Address2>" + EncodeSpecialXmlCharacters( _checkoutDetails.ShippingAddress.Address2 ) + @"</Address2>
           <City>" + EncodeSpecialXmlCharacters( _checkoutDetails.ShippingAddress.City ) + @"</City>
           <State>" + EncodeSpecialXmlCharacters( _checkoutDetails.ShippingAddress.State ) + @"</State>
           <Zip>" + EncodeSpecialXmlCharacters( _checkoutDetails.ShippingAddress.Zip ) + @"</Zip>
           <Country>" + EncodeSpecialXmlCharacters( _checkoutDetails.ShippingAddress.Country ) + @"</Country>
           <Phone>" + EncodeSpecialXmlCharacters( _checkoutDetails.ShippingAddress.Phone ) + @"</Phone>
           <Fax>" + EncodeSpecialXmlCharacters( _checkoutDetails.ShippingAddress.Fax ) + @"</Fax>
       </ShippingAddress>
       <Email>" + EncodeSpecialXmlCharacters( _checkoutDetails.Email ) + @"</Email>
       <PaymentName>" + _checkoutDetails.PaymentMethod.Name + @"</PaymentName>
       <Amount>" + orderTotal + @"</Amount>
       <InvoiceNumber>" + orderID + @"</InvoiceNumber>
       <CurrencyCode>" + DataAccessContext.Configurations.GetValue( "PaymentCurrency" ) + @"</CurrencyCode>
       <ItemName>Payment for " + EncodeSpecialXmlCharacters( DataAccessContext.Configurations.GetValue( culture.CultureID, "SiteName" ) ) + @"
       </ItemName>
       <IPAddress>" + ipAddress + @"</IPAddress>
       <VerifyCode></VerifyCode>
       <ReturnUrl>" + returnUrl + @"</ReturnUrl>
       <CancelUrl>" + cancelUrl + @"</CancelUrl>
       <NotifyUrl>" + notifyUrl + @"</NotifyUrl>
       <TorvalioPaymentSignature>" + paymentSignatureService.CreateKey( "", orderTotal.ToString(), orderID ) + @"
       </TorvalioPaymentSignature>
   </HostedInformation></HostedRequest>";

            return text;
        }

        public string CreateOnWebsitePaymentXml( Culture culture, decimal orderTotal, string orderID, string ipAddress, string storefrontUrl, bool isLastProduct )
        {
            // Delegates with an empty recurring block, so the request has only authentication and
            // ChargeInformation.
            return CreateOnWebsitePaymentXml( culture, orderTotal, orderID, ipAddress, storefrontUrl, "", isLastProduct );
        }

        public string CreateOnWebsiteRecurringPaymentXml( Culture culture, Currency currency, OrderAmountPackage orderAmountPackage, ICartItem cartItem, string ipAddress, string storefrontUrl , bool isLastProduct)
        {
            // Describes one recurring cart item: its encoded name, interval and unit, trial and
            // regular cycle counts, and the regular and trial totals from the amount package.
            string recurringXml = @"<RecurringInformation>
  <ProductName>" + EncodeSpecialXmlCharacters( cartItem.GetName( culture, currency ) ) + @"</ProductName>
  <RecurringInterval>" + cartItem.RecurringInterval + @"</RecurringInterval>
  <RecurringIntervalUnit>" + cartItem.RecurringIntervalUnit + @"</RecurringIntervalUnit>
  <RecurringNumberOfTrialCycles>" + cartItem.RecurringNumberOfTrialCycles + @"</RecurringNumberOfTrialCycles>
  <RecurringNumberOfRegularCycles>" + cartItem.RecurringNumberOfCycles + @"</RecurringNumberOfRegularCycles>
  <RecurringRegularTotal>" + orderAmountPackage.RecurringRegularAmount.Total + @"</RecurringRegularTotal>
  <RecurringTrialTotal>" + orderAmountPackage.RecurringTrialAmount.Total + @"</RecurringTrialTotal></RecurringInformation>";

            // The charge is sent with amount 0 and an empty order ID, so the signature is also
            // computed over "0" and an empty ID; the recurring totals carry the amounts.
            return CreateOnWebsitePaymentXml( culture, 0, string.Empty, ipAddress, storefrontUrl, recurringXml , isLastProduct);
        }

        public PaymentAppResult PostCommand( IHttpService httpService, string xmlData, string storefrontUrl )
        {
            // Posts to the Charge.aspx page of the configured payment application.
            string url = GetPaymentAppUrl( "/Charge.aspx", storefrontUrl );

            string result = httpService.PostData( url, xmlData, "text/xml" );
            XmlDocument xml = new XmlDocument();
            // The reply must be a well-formed XML document; otherwise LoadXml throws XmlException.
            // GeneratePaymentResult then needs all eight result tags.
            xml.LoadXml( result );
            return GeneratePaymentResult( xml );
        }

        public static string GetPaymentAppUrl( string path, string storefrontUrl )
        {
            string result = string.Empty;
            // Example: PaymentAppUrl "~/PaymentApp" and path "/Charge.aspx" give
            // "~/PaymentApp/Charge.aspx". The leading "~/" makes it relative to the storefront, so
            // for a storefront whose text after the scheme is "host/store/" it becomes
            // "host/store/PaymentApp/Charge.aspx".
            string url = AppendPath( DataAccessContext.Configurations.GetValue( "PaymentAppUrl" ), path );

            if ( url.StartsWith( "~/" ) )
            {
                url = url.Substring( "~/".Length );
                url = AppendPath( RemoveHttp( storefrontUrl ), url );
            }

            // The scheme always comes from PaymentSSLEnabled, never from the storefront or the
            // configured URL, so PaymentAppUrl must be stored without a scheme. Continuing the
            // example, SSL enabled gives the https form of that path.
            if ( DataAccessContext.Configurations.GetBoolValue( "PaymentSSLEnabled" ) )
            {
                result = "https://" + url;
            }
            else
            {
                result = "http://" + url;
            }

            return result;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Joins two path parts with one slash at the seam: "a/"+"/b" and "a"+"b" both give "a/b",
        /// and "a/"+"b" is joined as is.
        /// </summary>
        private static string AppendPath( string path1, string path2 )
        {
            if ( path1.EndsWith( "/" ) && path2.StartsWith( "/" ) )
                return path1 + path2.Substring( 1 );
            if ( !path1.EndsWith( "/" ) && !path2.StartsWith( "/" ) )
                return path1 + "/" + path2;
            return path1 + path2;
        }

        private static string RemoveHttp( string url )
        {
            string lowerUrl = url.ToLower();

            if ( lowerUrl.StartsWith( "http://" ) )
                return url.Substring( 7 );
            else if ( lowerUrl.StartsWith( "https://" ) )
                return url.Substring( 8 );
            else
                return url;
        }

        /// <summary>
        /// Uses the same five-character entity encoding as the PayPal redirect method, with &amp;
        /// replaced first to avoid double-encoding the new entities. A null argument throws.
        /// </summary>
        private string EncodeSpecialXmlCharacters( string text )
        {
            text = text.Replace( "&", "&amp;" );
            text = text.Replace( "<", "&lt;" );
            text = text.Replace( ">", "&gt;" );
            text = text.Replace( "\"", "&quot;" );
            text = text.Replace( "'", "&apos;" );

            return text;
        }

        private string ChangeSpecialCharacterToUnderScore( string text )
        {
            text = text.Replace( "&", "_" );
            text = text.Replace( "<", "_" );
            text = text.Replace( ">", "_" );
            text = text.Replace( "\"", "_" );
            text = text.Replace( "'", "_" );

            return text;
        }
        #endregion
    }

    /// <summary>
    /// Summary description for PaymentAppResult.
    /// </summary>
    
    public class PaymentAppResult
    {
        /// <summary>
        /// Unknown is -1 and is the default for a new result. The later members count up from OK at
        /// 0, so Error is 1 and Fail is 2.
        /// </summary>
        public enum PaymentStatus
        {
            Unknown = -1,
            OK = 0,
            Error,
            Fail
        }

        #region Private Fields

        private PaymentStatus _status = PaymentStatus.Unknown;
        private string _gatewayOrderID = String.Empty;
        private string _errorMessage = String.Empty;
        private string _paymentLog = String.Empty;
        private string _referenceID = String.Empty;
        private string _cvvStatus = String.Empty;
        private string _avsAddrStatus = String.Empty;
        private string _avsZipStatus = String.Empty;

        #endregion

        #region Constructors
        
        public PaymentAppResult()
        {
        }
        
        /// <summary>
        /// Leaves the AVS and CVV statuses as empty strings.
        /// </summary>
        public PaymentAppResult( PaymentStatus status, string gatewayOrderID, string errorMessage, string paymentLog, string referenceID )
        {
            _status = status;
            _gatewayOrderID = gatewayOrderID;
            _errorMessage = errorMessage;
            _paymentLog = paymentLog;
            _referenceID = referenceID;
        }

        /// <summary>
        /// Parameter order is address AVS, zip AVS, then CVV, and GeneratePaymentResult passes them
        /// in that order.
        /// </summary>
        public PaymentAppResult(PaymentStatus status, string gatewayOrderID, string errorMessage, 
                                string paymentLog, string referenceID,
                                string avsAddrStatus, string avsZipStatus, string cvvStatus)
        {
            _status = status;
            _gatewayOrderID = gatewayOrderID;
            _errorMessage = errorMessage;
            _paymentLog = paymentLog;
            _referenceID = referenceID;
            _avsAddrStatus = avsAddrStatus;
            _avsZipStatus = avsZipStatus;
            _cvvStatus = cvvStatus;
        }
        #endregion

        #region Properties
        public PaymentStatus Status
        {
            get { return _status; }
        }

        public string GatewayOrderID
        {
            get { return _gatewayOrderID; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }

        public string PaymentLog
        {
            get { return _paymentLog; }
        }

        public string ReferenceID
        {
            get { return _referenceID; }
        }

        public string CvvStatus
        {
            get { return _cvvStatus; }
        }

        public string AvsAddrStatus
        {
            get { return _avsAddrStatus; }
        }

        public string AvsZipStatus
        {
            get { return _avsZipStatus; }
        }
        #endregion
    }

    /// <summary>
    /// Summary description for ProcessPaymentResult.
    /// </summary>
    
    public class ProcessPaymentResult
    {
        #region Private Fields

        /// <summary>
        /// Unlike PaymentAppResult, it has no status or reference ID; every text defaults to empty
        /// rather than null.
        /// </summary>
        private string _gatewayOrderID = String.Empty;
        private string _errorMessage = String.Empty;
        private string _paymentLog = String.Empty;
        private string _cvvStatus = String.Empty;
        private string _avsAddrStatus = String.Empty;
        private string _avsZipStatus = String.Empty;

        #endregion

        #region Constructors
        
        public ProcessPaymentResult()
        {
        }

        /// <summary>
        /// AVS and CVV statuses stay empty with this constructor.
        /// </summary>
        public ProcessPaymentResult( string gatewayOrderID, 
                                    string errorMessage, 
                                    string paymentLog )
        {
            _gatewayOrderID = gatewayOrderID;
            _errorMessage   = errorMessage;
            _paymentLog     = paymentLog;            
        }

        public ProcessPaymentResult( string gatewayOrderID,
                                    string errorMessage,
                                    string paymentLog,
                                    string avsAddrStatus,
                                    string avsZipStatus,
                                    string cvvStatus )
        {
            _gatewayOrderID = gatewayOrderID;
            _errorMessage = errorMessage;
            _paymentLog = paymentLog;
            _avsAddrStatus = avsAddrStatus;
            _avsZipStatus = avsZipStatus;
            _cvvStatus = cvvStatus;
        }
        #endregion

        #region Properties   
     
        public string GatewayOrderID
        {
            get {  return _gatewayOrderID;  }
        }

        public string ErrorMessage
        {
            get {  return _errorMessage;  }
        }

        public string PaymentLog
        {
            get { return _paymentLog; }            
        }

        public string CvvStatus
        {
            get { return _cvvStatus; }
        }

        public string AvsAddrStatus
        {
            get { return _avsAddrStatus; }
        }

        public string AvsZipStatus
        {
            get { return _avsZipStatus; }
        }
        #endregion
    }
}
