/*
 * Fills stored e-mail templates with order, customer, product and store data. Most public methods
 * load one named template for the current culture through GetEmailTemplateDetail, run a matching
 * private replacer over its subject and its body separately, and hand both back through out
 * parameters. Simple placeholders such as [SiteName] are swapped with plain string replacement.
 * Tags that carry label attributes, such as [OrderItems ...] or [ShippingAddress ...], are first
 * taken apart with Regex.Split so their labels can be repeated around generated rows, and are then
 * replaced with Regex.Replace. The class holds no state beyond two constants, and every value is
 * read from repositories, configuration or the store context at call time.
 */
using System;
using System.Text;
using System.IO;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using Torvalio;
using Torvalio.Domain.EmailTemplates;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Payments;
using Torvalio.Domain.Products;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Returns;
using Torvalio.Shared.Utilities;
using Torvalio.Shared.WebUI;
using Torvalio.WebUI;
using Torvalio.WebUI.Users;
using Torvalio.Deluxe.Domain.GiftRegistry;
using Torvalio.Deluxe.Domain.BundlePromotion;
using Torvalio.Deluxe.Domain;

namespace Torvalio.WebUI
{
    /// <summary>
    /// Static helper whose results depend on the store context and configuration at the moment of
    /// each call, so the same template can render differently for different stores or cultures.
    /// </summary>
    public static class EmailTemplateTextVariable
    {
        /// <summary>
        /// Folder under the application root that holds the variable list file. GetVariableList
        /// prefixes it with "~/" and appends the file name directly, so the trailing slash must
        /// stay.
        /// </summary>
        public const string TemplateFolder = "ContentTemplates/";
        /// <summary>
        /// Name of the XML file listing which placeholders each template supports; GetVariableList
        /// joins it to TemplateFolder.
        /// </summary>
        public const string EmailTempalteVariableList = "EmailTemplateVariableList.xml";

        #region private

        /// <summary>
        /// Tells whether a row of the variable list applies to emailName. The row's name column may
        /// hold one template name or several joined by "|".
        /// </summary>
        private static bool IsNameExist( string emailName, string emailTemplateName )
        {
            // A pipe-joined column such as "Order Confirmation|Tell A Friend" is split and each
            // piece is compared exactly and case-sensitively, so either name matches but "order
            // confirmation" does not.
            if ( emailTemplateName.Contains( "|" ) )
            {
                string[] emailTemplateNameArray = emailTemplateName.Split( '|' );
                foreach ( string item in emailTemplateNameArray )
                {
                    if ( emailName == item )
                    {
                        return true;
                    }
                }
            }
            else
            {
                // A single name needs an exact match. Because a pipe-joined column is split before
                // comparing, an argument that itself contains "|" never matches it.
                if ( emailName == emailTemplateName )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Prepares a formatted price for use inside a Regex.Replace replacement string, where "$"
        /// starts a group substitution. For "$12.50" it returns "$$12.50", which Regex.Replace
        /// writes out as "$12.50" because "$$" stands for one literal dollar sign.
        /// </summary>
        private static string GetRegExCurrencyValue( string value )
        {
            if ( value.Contains( "$" ) )
                return "$" + value;
            else
                return value;
        }

        /// <summary>
        /// Two-step lookup: first the template ID is found by culture, name and store, then the
        /// full detail with Subject and Body is loaded by that ID in the same culture.
        /// </summary>
        private static EmailTemplateDetail GetEmailTemplateDetail( string emailTemplateName, string storeID )
        {
            string ID = DataAccessContext.EmailTemplateDetailRepository.GetIDByNameAndStoreID( StoreContext.Culture, emailTemplateName, storeID );
            return DataAccessContext.EmailTemplateDetailRepository.GetOne( StoreContext.Culture, ID );
        }

        /// <summary>
        /// Overload that uses the store reported by StoreRetriever, for mails not tied to a
        /// particular order's store.
        /// </summary>
        private static EmailTemplateDetail GetEmailTemplateDetail( string emailTemplateName )
        {
            return GetEmailTemplateDetail( emailTemplateName, new StoreRetriever().GetCurrentStoreID() );
        }

        /// <summary>
        /// Returns the agreement body as given; no placeholders are substituted for this template.
        /// </summary>
        private static string ReplaceAffiliateAgreementTextVariable( string content )
        {
            return content;
        }

        private static string ReplaceAffiliateApproveTextVariable( string content, string username, string email )
        {
            // Parsing the storefront URL into a Uri lets the link below reuse only its path; the
            // Uri constructor throws UriFormatException if StorefrontUrl is not an absolute URL.
            Uri storeFrontUri = new Uri( UrlPath.StorefrontUrl );

            content = content.Replace( "[SiteName]", NamedConfig.SiteName );
            // The return address is the storefront path plus "AffiliateDashboard.aspx",
            // URL-encoded so it survives as one query value. For a storefront whose path is
            // "/shop/", ReturnUrl becomes "%2fshop%2fAffiliateDashboard.aspx".
            content = content.Replace( "[AffiliateLink]", UrlPath.StorefrontUrl + "AffiliateLogin.aspx?ReturnUrl=" + HttpUtility.UrlEncode( storeFrontUri.PathAndQuery + "AffiliateDashboard.aspx" ) );
            content = content.Replace( "[UserName]", username );
            content = content.Replace( "[Email]", email );

            return content;
        }

        /// <summary>
        /// Fills the commission payment mail; date, amount and order ID arrive already formatted
        /// from the caller and are inserted as given.
        /// </summary>
        private static string ReplaceAffiliatePaymentTextVariable( string content, string paidDate, string amount, string orderID )
        {
            content = content.Replace( "[PaidDate]", paidDate );
            content = content.Replace( "[Amount]", amount );
            content = content.Replace( "[OrderID]", orderID );

            return content;
        }

        /// <summary>
        /// Fills the notice about a new affiliate sign-up; [AffiliateViewUrl] takes the caller's
        /// link unchanged.
        /// </summary>
        private static string ReplaceAffiliateSubscribeTextVariable( string content, string affiliateViewUrl, string username, string email )
        {
            content = content.Replace( "[SiteName]", NamedConfig.SiteName );
            content = content.Replace( "[AffiliateViewUrl]", affiliateViewUrl );
            content = content.Replace( "[UserName]", username );
            content = content.Replace( "[Email]", email );

            return content;
        }

        /// <summary>
        /// Fills the reset request mail; [ResetPasswordLink] receives the caller's link with no
        /// encoding applied here.
        /// </summary>
        private static string ReplaceConfirmPasswordTextVariable( string content, string username, string passwordLink )
        {
            content = content.Replace( "[SiteName]", NamedConfig.SiteName );
            content = content.Replace( "[UserName]", username );
            content = content.Replace( "[ResetPasswordLink]", passwordLink );

            return content;
        }

        /// <summary>
        /// Fills the mail that carries the new password; [Password] receives the caller's string
        /// verbatim.
        /// </summary>
        private static string ReplaceResetPasswordTextVariable( string content, string username, string password )
        {
            content = content.Replace( "[SiteName]", NamedConfig.SiteName );
            content = content.Replace( "[UserName]", username );
            content = content.Replace( "[Password]", password );

            return content;
        }

        private static string ReplaceNewCustomerRegistrationTextVariable( string content, string username, string email )
        {
            content = content.Replace( "[SiteName]", NamedConfig.SiteName );
            content = content.Replace( "[UserName]", username );
            content = content.Replace( "[Email]", email );

            return content;
        }

        /// <summary>
        /// Fills the notice asking for a new customer to be approved; [CustomerViewUrl] is the
        /// caller's link.
        /// </summary>
        private static string ReplaceCustomerApprovalTextVariable( string content, string customerViewUrl, string username, string email )
        {
            content = content.Replace( "[SiteName]", NamedConfig.SiteName );
            content = content.Replace( "[CustomerViewUrl]", customerViewUrl );
            content = content.Replace( "[UserName]", username );
            content = content.Replace( "[Email]", email );

            return content;
        }

        /// <summary>
        /// Fills the mail sent once a customer is approved; [LoginLink] is the storefront URL with
        /// "UserLogin.aspx" appended, so StorefrontUrl is expected to end with a slash.
        /// </summary>
        private static string ReplaceCustomerApproveTextVariable( string content, string username, string email )
        {
            content = content.Replace( "[SiteName]", NamedConfig.SiteName );
            content = content.Replace( "[LoginLink]", UrlPath.StorefrontUrl + "UserLogin.aspx" );
            content = content.Replace( "[UserName]", username );
            content = content.Replace( "[Email]", email );

            return content;
        }

        /// <summary>
        /// Puts the caller's download link text into [DownloadLinks]; ReplaceDownloadFileLinkText
        /// calls this only when the template contains that placeholder.
        /// </summary>
        private static string ReplaceDownloadFileLinkTextVariable( string content, string downloadLink )
        {
            content = content.Replace( "[DownloadLinks]", downloadLink );

            return content;
        }

        /// <summary>
        /// The four tracking replacers share one placeholder set: [SiteName], [OrderNo],
        /// [TrackingNumber] and [TrackUrl]. The site name comes from the caller rather than
        /// NamedConfig.
        /// </summary>
        private static string ReplaceFedExTrackingTextVariable( string content, string siteName, string orderID, string trackingNumber, string trackingUrl )
        {
            content = content.Replace( "[SiteName]", siteName );
            content = content.Replace( "[OrderNo]", orderID );
            content = content.Replace( "[TrackingNumber]", trackingNumber );
            content = content.Replace( "[TrackUrl]", trackingUrl );

            return content;
        }

        private static string ReplaceUpsTrackingTextVariable( string content, string siteName, string orderID, string trackingNumber, string trackingUrl )
        {
            content = content.Replace( "[SiteName]", siteName );
            content = content.Replace( "[OrderNo]", orderID );
            content = content.Replace( "[TrackingNumber]", trackingNumber );
            content = content.Replace( "[TrackUrl]", trackingUrl );

            return content;
        }

        private static string ReplaceUspsTrackingTextVariable( string content, string siteName, string orderID, string trackingNumber, string trackingUrl )
        {
            content = content.Replace( "[SiteName]", siteName );
            content = content.Replace( "[OrderNo]", orderID );
            content = content.Replace( "[TrackingNumber]", trackingNumber );
            content = content.Replace( "[TrackUrl]", trackingUrl );

            return content;
        }

        private static string ReplaceOtherTrackingTextVariable( string content, string siteName, string orderID, string trackingNumber, string trackingUrl )
        {
            content = content.Replace( "[SiteName]", siteName );
            content = content.Replace( "[OrderNo]", orderID );
            content = content.Replace( "[TrackingNumber]", trackingNumber );
            content = content.Replace( "[TrackUrl]", trackingUrl );

            return content;
        }

        /// <summary>
        /// The certificate URL is built by the caller in a StringBuilder and converted to a string
        /// once per call.
        /// </summary>
        private static string ReplaceGiftCertificateCodeTextVariable( string content, string siteName, string orderID, StringBuilder url )
        {
            content = content.Replace( "[SiteName]", siteName );
            content = content.Replace( "[OrderNo]", orderID );
            content = content.Replace( "[Url]", url.ToString() );

            return content;
        }

        /// <summary>
        /// Fills the printable certificate. Company header fields come from configuration for the
        /// store culture and the order's store, so one call makes six configuration reads and the
        /// public wrapper repeats them for the subject.
        /// </summary>
        private static string ReplaceGiftCertificateLayoutTextVariable( string content, GiftCertificate giftCertificate, Order orders, string fromuser, string amount, string expireDate )
        {
            content = content.Replace( "[HeadCompany]", DataAccessContext.Configurations.GetValue( CultureUtilities.StoreCultureID, "CompanyName", orders.StoreID ) );
            content = content.Replace( "[HeadAddress]", DataAccessContext.Configurations.GetValue( CultureUtilities.StoreCultureID, "CompanyAddress", orders.StoreID ) );
            content = content.Replace( "[HeadCity]", DataAccessContext.Configurations.GetValue( CultureUtilities.StoreCultureID, "CompanyCity", orders.StoreID ) );
            content = content.Replace( "[HeadState]", DataAccessContext.Configurations.GetValue( CultureUtilities.StoreCultureID, "CompanyState", orders.StoreID ) );
            content = content.Replace( "[HeadCountry]", DataAccessContext.Configurations.GetValue( CultureUtilities.StoreCultureID, "CompanyCountry", orders.StoreID ) );
            content = content.Replace( "[HeadZipCode]", DataAccessContext.Configurations.GetValue( CultureUtilities.StoreCultureID, "CompanyZip", orders.StoreID ) );

            content = content.Replace( "[FROM]", fromuser);
            content = content.Replace( "[TO]", giftCertificate.Recipient );
            content = content.Replace( "[NOTE]", giftCertificate.PersonalNote );
            // The code is upper-cased before insertion, so a stored "ab12" prints as "AB12"; a
            // null code would throw here.
            content = content.Replace( "[CODE]", giftCertificate.GiftCertificateCode.ToUpper());
            content = content.Replace( "[AMOUNT]", amount );
            content = content.Replace( "[EXPIREDATE]", expireDate );

            return content;
        }

        /// <summary>
        /// Fills the registry invitation; [Name] joins the registry's shipping first and last names
        /// with one space.
        /// </summary>
        private static string ReplaceGiftRegistryInvitationTextVariable( string content, GiftRegistry giftRegistry, string giftRegistryLink )
        {
            content = content.Replace( "[Name]", giftRegistry.ShippingAddress.FirstName + " " + giftRegistry.ShippingAddress.LastName );
            content = content.Replace( "[EventName]", giftRegistry.EventName );
            // "D" is the long date pattern of the current thread culture, so the same event date
            // prints differently under different cultures.
            content = content.Replace( "[EventDate]", giftRegistry.EventDate.ToString( "D" ) );
            content = content.Replace( "[GiftRegistryLink]", giftRegistryLink );
            content = content.Replace( "[StoreName]", NamedConfig.SiteName );

            return content;
        }

        /// <summary>
        /// Fills the notice sent to a registry owner when an order is placed. It builds an optional
        /// [OrderDetails] block, replaces the order number and shipping names, and expands an
        /// [OrderItems ...] tag into one labelled block per item.
        /// </summary>
        private static string ReplaceGiftRegistryNewOrderTextVariable( string content, Order order )
        {
            StringBuilder variables;
            IList<OrderItem> orderItemList;
            int i;

            // Replace [OrderDetails]
            if ( content.Contains( "[OrderDetails]" ) )
            {
                // The summary block is built only when the template asks for it, which avoids
                // loading the order items otherwise.
                variables = new StringBuilder();

                variables.Append( "Order Number: " );
                variables.Append( order.OrderID );
                // In an HTML body these two newline characters render as whitespace, while the
                // other lines in the block are separated by <br/> tags.
                variables.Append( "\n\n" );
                // The buyer is named from the billing address, HTML-encoded so characters such as
                // "<" show as text.
                variables.Append( "Buyer Name: " + HttpUtility.HtmlEncode( order.Billing.FirstName ) + " " + HttpUtility.HtmlEncode( order.Billing.LastName ) );
                variables.Append( "<br/><br/>" );
                variables.Append( "*****  Items in this order  *****" );
                variables.Append( "<br/><br/>" );

                // Items are read fresh for each call, so the subject and body passes each query
                // the repository when both contain the tag.
                orderItemList = DataAccessContext.OrderItemRepository.GetByOrderID( order.OrderID );
                for ( i = 0; i < orderItemList.Count; i++ )
                {
                    variables.Append( "No: " );
                    // Items are numbered from one, e.g. a three-item order prints "No: 1", "No:
                    // 2", "No: 3".
                    variables.Append( i + 1 );
                    variables.Append( "<br/>" );
                    variables.Append( "Name: " );
                    variables.Append( orderItemList[i].GetPlainTextName() );
                    variables.Append( "<br/>" );
                    variables.Append( "Quantity: " );
                    variables.Append( orderItemList[i].Quantity );
                    variables.Append( "<br/><br/>" );
                }

                variables.Append( "***************************" );
                variables.Append( "<br/>" );

                content = content.Replace( "[OrderDetails]", variables.ToString() );
            }

            content = content.Replace( "[OrderNo]", order.OrderID );
            content = content.Replace( "[OrderFirstName]", order.Shipping.FirstName );
            content = content.Replace( "[OrderLastName]", order.Shipping.LastName );

            // Only the prefix is checked here because the tag's attributes follow the name; a
            // malformed tag passes this test but is left unchanged, since neither Split nor
            // Replace below matches it.
            if ( content.Contains( "[OrderItems" ) )
            {
                variables = new StringBuilder();
                // Regex.Split also returns each captured group, so the array holds the text before
                // the tag, the three labels, then the text after. For [OrderItems
                // ItemNumberText="No: ", NameText="Item: ", QuantityText="Qty: "] the labels land
                // in words[1], words[2] and words[3].
                string[] words = Regex.Split( content, "\\[OrderItems\\s+ItemNumberText=\"([^\\[]+)\",\\s+NameText=\"([^\\[]+)\",\\s+QuantityText=\"([^\\[]+)\"\\]" );

                orderItemList = DataAccessContext.OrderItemRepository.GetByOrderID( order.OrderID );

                // More than three entries means the tag matched and its labels exist; otherwise no
                // rows are built and the tag is later replaced by an empty block.
                for ( i = 0; words.Length > 3 && i < orderItemList.Count; i++ )
                {
                    variables.Append( words[1] );
                    variables.Append( i + 1 );
                    variables.Append( "<br/>" );
                    variables.Append( words[2] );
                    variables.Append( orderItemList[i].GetPlainTextName() );
                    variables.Append( "<br/>" );
                    variables.Append( words[3] );
                    variables.Append( orderItemList[i].Quantity );
                    variables.Append( "<br/><br/>" );
                }

                // Every occurrence of the tag is replaced by the same block, which was built with
                // the labels of the first occurrence.
                content = Regex.Replace( content, "\\[OrderItems\\s+ItemNumberText=\"([^\\[]+)\",\\s+NameText=\"([^\\[]+)\",\\s+QuantityText=\"([^\\[]+)\"\\]", variables.ToString() );
            }
            else
            {
                content = Regex.Replace( content, "\\[OrderItems\\s+ItemNumberText=\"([^\\[]+)\",\\s+NameText=\"([^\\[]+)\",\\s+QuantityText=\"([^\\[]+)\"\\]", String.Empty );
            }

            return content;
        }

        /// <summary>
        /// Builds the HTML address block for the invoice header. Address, city, state and country
        /// are read for the given culture and the order's store; zip, phone, fax and e-mail are
        /// read through the store object loaded by the order's StoreID.
        /// </summary>
        private static String PopulateInvoiceAddress( Order order, Culture culture )
        {
            Store defaultStore = DataAccessContext.StoreRepository.GetOne( order.StoreID );

            String localStatic = "{0}<br />" +
                                  "{1}&nbsp;{2}&nbsp;{3}&nbsp;{4}<br />" +
                                  "Phone&nbsp;:&nbsp;{5}&nbsp;<br />" +
                                  "Fax&nbsp;:&nbsp;{6}<br />" +
                                  "Email&nbsp;:&nbsp;{7}";

            // City, state, country and zip share one line separated by non-breaking spaces,
            // followed by lines for phone, fax and e-mail.
            return String.Format( localStatic,
                DataAccessContext.Configurations.GetValue( culture.CultureID, "CompanyAddress", order.StoreID ),
                DataAccessContext.Configurations.GetValue( culture.CultureID, "CompanyCity", order.StoreID ),
                DataAccessContext.Configurations.GetValue( culture.CultureID, "CompanyState", order.StoreID ),
                DataAccessContext.Configurations.GetValue( culture.CultureID, "CompanyCountry", order.StoreID ),
                DataAccessContext.Configurations.GetValue( "CompanyZip", defaultStore ),
                DataAccessContext.Configurations.GetValue( "CompanyPhone", defaultStore ),
                DataAccessContext.Configurations.GetValue( "CompanyFax", defaultStore ),
                DataAccessContext.Configurations.GetValue( "CompanyEmail", defaultStore ) );
        }

        /// <summary>
        /// Builds one HTML table row per order item with product ID, name, quantity, unit price and
        /// line subtotal, all prices formatted in the given currency.
        /// </summary>
        private static String PopulateOrderItemList( Order order, Currency currency )
        {
            IList<OrderItem> orderItemList = DataAccessContext.OrderItemRepository.GetByOrderID( order.OrderID );
            String itemsHtml = string.Empty;

            for ( int idx = 0; idx < orderItemList.Count; idx++ )
            {
                OrderItem item = orderItemList[idx];
                // Line subtotal is unit price times quantity, e.g. 4 × 2.50 gives 10.00.
                decimal subtotal = ConvertUtilities.ToDecimal( item.UnitPrice * item.Quantity );

                String localStatic = "{5}" +
                    "<tr >" +
                    "<td align=\"center\">{0}</td>" +
                    "<td align=\"left\">{1}</td>" +
                    "<td align=\"right\">{2}</td>" +
                    "<td align=\"right\">{3}</td>" +
                    "<td align=\"right\">{4}</td>" +
                    "</tr>";

                // Placeholder {5} takes the rows built so far, so each new row is appended after
                // them: after items A and B the result is row A followed by row B. Passing earlier
                // rows as an argument keeps any braces in them from being read as format items.
                itemsHtml = String.Format( localStatic, item.ProductID, item.Name, item.Quantity, currency.FormatPrice( item.UnitPrice ), currency.FormatPrice( subtotal ), itemsHtml );
            }

            // An order without items yields an empty string, so [OrderItem] is replaced by
            // nothing.
            return itemsHtml;
        }

        /// <summary>
        /// Fills the invoice layout from the order, with the header from configuration, billing and
        /// shipping details HTML-encoded, prices formatted in the given currency and the item rows
        /// from PopulateOrderItemList.
        /// </summary>
        private static String ReplaceInvoiceTextVariable( String content, Order order, Culture culture, Currency currency )
        {
            String headAddress = PopulateInvoiceAddress( order, culture );

            String orderItemList = PopulateOrderItemList( order, currency );

            content = content.Replace( "[HeadCompany]", DataAccessContext.Configurations.GetValue( culture.CultureID, "CompanyName", order.StoreID ) );
            content = content.Replace( "[HeadAddress]", headAddress );
            content = content.Replace( "[OrderID]", order.OrderID );
            // [Date] is the day the invoice is generated, not the order date.
            content = content.Replace( "[Date]", System.DateTime.Today.ToShortDateString() );
            content = content.Replace( "[UserName]", HttpUtility.HtmlEncode( order.UserName ) );
            // Placeholders are bracketed, so replacing [FirstName] leaves [ShippingFirstName]
            // intact; the shipping fields are filled later without interference.
            content = content.Replace( "[FirstName]", HttpUtility.HtmlEncode( order.Billing.FirstName ) );
            content = content.Replace( "[LastName]", HttpUtility.HtmlEncode( order.Billing.LastName ) );
            content = content.Replace( "[Company]", HttpUtility.HtmlEncode( order.Billing.Company ) );
            content = content.Replace( "[Address1]", HttpUtility.HtmlEncode( order.Billing.Address1 ) );
            content = content.Replace( "[Address2]", HttpUtility.HtmlEncode( order.Billing.Address2 ) );
            content = content.Replace( "[City]", HttpUtility.HtmlEncode( order.Billing.City ) );
            content = content.Replace( "[State]", HttpUtility.HtmlEncode( order.Billing.State ) );
            content = content.Replace( "[Country]", HttpUtility.HtmlEncode( order.Billing.Country ) );
            content = content.Replace( "[Zip]", HttpUtility.HtmlEncode( order.Billing.Zip ) );
            content = content.Replace( "[Phone]", HttpUtility.HtmlEncode( order.Billing.Phone ) );
            content = content.Replace( "[Fax]", HttpUtility.HtmlEncode( order.Billing.Fax ) );
            content = content.Replace( "[Email]", HttpUtility.HtmlEncode( order.Email ) );
            content = content.Replace( "[ShippingFirstName]", HttpUtility.HtmlEncode( order.Shipping.FirstName ) );
            content = content.Replace( "[ShippingLastName]", HttpUtility.HtmlEncode( order.Shipping.LastName ) );
            content = content.Replace( "[ShippingCompany]", HttpUtility.HtmlEncode( order.Shipping.Company ) );
            content = content.Replace( "[ShippingAddress1]", HttpUtility.HtmlEncode( order.Shipping.Address1 ) );
            content = content.Replace( "[ShippingAddress2]", HttpUtility.HtmlEncode( order.Shipping.Address2 ) );
            content = content.Replace( "[ShippingCity]", HttpUtility.HtmlEncode( order.Shipping.City ) );
            content = content.Replace( "[ShippingState]", HttpUtility.HtmlEncode( order.Shipping.State ) );
            content = content.Replace( "[ShippingCountry]", HttpUtility.HtmlEncode( order.Shipping.Country ) );
            content = content.Replace( "[ShippingZip]", HttpUtility.HtmlEncode( order.Shipping.Zip ) );
            content = content.Replace( "[ShippingPhone]", HttpUtility.HtmlEncode( order.Shipping.Phone ) );
            content = content.Replace( "[ShippingFax]", HttpUtility.HtmlEncode( order.Shipping.Fax ) );
            content = content.Replace( "[CustomerNote]", HttpUtility.HtmlEncode( order.CustomerComments ) );
            // Invoice notes are inserted as stored, without HTML encoding, so any markup they
            // contain is rendered as markup.
            content = content.Replace( "[InvoiceNotes]", order.InvoiceNotes );
            content = content.Replace( "[SubTotal]", currency.FormatPrice( order.Subtotal ) );
            content = content.Replace( "[Tax]", currency.FormatPrice( order.Tax ) );
            content = content.Replace( "[Discount]", currency.FormatPrice( order.CouponDiscount ) );
            content = content.Replace( "[ShippingCost]", currency.FormatPrice( order.ShippingCost ) );
            // The printed total is computed here as subtotal plus tax plus shipping minus coupon
            // discount, e.g. 100 + 7 + 10 − 5 = 112; handling fee, points and gift certificates
            // are not part of it.
            content = content.Replace( "[Total]", currency.FormatPrice( order.Subtotal + order.Tax + order.ShippingCost - order.CouponDiscount ) );
            content = content.Replace( "[OrderItem]", orderItemList );

            return content;
        }

        private static string ReplaceNewAffiliateRegistrationTextVariable( string content, string username, string email )
        {
            content = content.Replace( "[SiteName]", NamedConfig.SiteName );
            content = content.Replace( "[UserName]", username );
            content = content.Replace( "[Email]", email );

            return content;
        }

        /// <summary>
        /// Adds unsubscribe links to a newsletter body for one recipient, using the storefront URL
        /// of the given store.
        /// </summary>
        private static string ReplaceNewsLetterTextVariable( string content, string email, string emailHash, string storeID )
        {
            StoreRetriever storeRetriever = new StoreRetriever();

            String storefrontUrl = storeRetriever.GetStorefrontUrlByStoreID( storeID );
            // The link carries the action, the recipient's address and the caller's hash as query
            // values; the storefront URL is followed by "/Newsletter.aspx".
            String unSubUrl = storefrontUrl + "/Newsletter.aspx?Act=Unsubscribe&Email=" + email + "&Key=" + emailHash;

            // [UnsubscribeLink Text="..."] becomes an anchor whose text is the captured Text
            // value, inserted through $1.
            content = Regex.Replace( content, "\\[UnsubscribeLink\\s+Text=\"([^\\[]+)\"\\]", "<a href=" + unSubUrl + " target=_blank >$1</a>" );
            // The same tag is also matched with &quot; in place of quotes, the form it takes when
            // the template's quotes have been HTML-encoded.
            content = Regex.Replace( content, "\\[UnsubscribeLink\\s+Text=&quot;([^\\[]+)&quot;\\]", "<a href=" + unSubUrl + " target=_blank >$1</a>" );
            // [UnsubscribeUrl] is replaced by the bare URL for templates that build their own
            // anchor.
            content = Regex.Replace( content, "\\[UnsubscribeUrl\\]", unSubUrl );

            return content;
        }

        /// <summary>
        /// Fills the newsletter subscription confirmation; [ConfirmationLink] receives the caller's
        /// link unchanged.
        /// </summary>
        private static string ReplaceConfirmationSubscribeVariable( string content, string email, string comfirmLink )
        {
            content = content.Replace( "[SiteName]", NamedConfig.SiteName );

            content = content.Replace( "[Email]", email );
            content = content.Replace( "[ConfirmationLink]", comfirmLink );

            return content;
        }

        /// <summary>
        /// Turns "&lt;br&gt;" line breaks in a product name into comma separators, e.g.
        /// "Shirt&lt;br&gt;Size: M" becomes "Shirt, Size: M".
        /// </summary>
        private static string FormatProductName( string name )
        {
            return name.Replace( "<br>", ", " );
        }

        /// <summary>
        /// Read without a store argument, unlike PointSystemEnabled, which is read for the current
        /// store.
        /// </summary>
        private static bool IsGiftCertificateEnabled()
        {
            return DataAccessContext.Configurations.GetBoolValue( "GiftCertificateEnabled" );
        }

        private static bool IsHandlingFeeEnabled()
        {
            return DataAccessContext.Configurations.GetBoolValue( "HandlingFeeEnabled" );
        }

        /// <summary>
        /// Chooses the payment label for the confirmation: options flagged ShownAsCreditCard print
        /// "Credit Card", and any other option prints the method name stored on the order.
        /// </summary>
        private static string GetPaymentTypeText( string paymentMethodName )
        {
            // The order stores the full method name; GetSimpleName reduces it to the key used to
            // load the payment option in the current culture.
            PaymentOption option = DataAccessContext.PaymentOptionRepository.GetOne( StoreContext.Culture, PaymentOption.GetSimpleName( paymentMethodName ) );
            PaymentMethod method = option.CreatePaymentMethod();

            if ( option.ShownAsCreditCard )
                return "Credit Card";
            else
                return paymentMethodName;
        }

        /// <summary>
        /// Fills the order confirmation in stages: an optional plain [OrderDetails] summary, an
        /// [OrderItems ...] tag with per-item labels, single values such as [OrderTotal], then the
        /// optional labelled tags for points, handling fee, gift certificate and shipping address.
        /// Each optional tag is expanded only when its feature is on, and otherwise removed.
        /// </summary>
        private static string ReplaceOrderConfirmationTextVariable( string content, Order order )
        {
            StringBuilder variables;
            IList<OrderItem> orderItemList;
            int no;
            int i;
            string email;

            // Site name is read for the order's store and the store culture, so [SiteName]
            // reflects that store even when the mail is sent from another context.
            string siteName = DataAccessContext.Configurations.GetValue( CultureUtilities.StoreCultureID, "SiteName", DataAccessContext.StoreRepository.GetOne( order.StoreID ) );

            // Replace [OrderDetails]
            if ( content.Contains( "[OrderDetails]" ) )
            {
                // The summary block lists items, a cost breakdown, payment details and optionally
                // the ship-to address, as one HTML fragment.
                variables = new StringBuilder();
                variables.Append( "Order Number: " );
                variables.Append( order.OrderID );
                variables.Append( "<br/><br/>" );
                // Unlike the registry notice, the name here comes from the shipping address.
                variables.Append( "Name: " + HttpUtility.HtmlEncode( order.Shipping.FirstName ) + " " + HttpUtility.HtmlEncode( order.Shipping.LastName ) );
                variables.Append( "<br/><br/>" );
                variables.Append( "*****  Items in this order  *****" );
                variables.Append( "<br/><br/>" );

                orderItemList = DataAccessContext.OrderItemRepository.GetByOrderID( order.OrderID );
                // Counter for the printed item number, starting at one and incremented after each
                // use.
                no = 1;
                for ( i = 0; i < orderItemList.Count; i++ )
                {
                    variables.Append( "No: " );
                    variables.Append( no++ );
                    variables.Append( "<br/>" );
                    variables.Append( "Name: " );
                    // "<br/>" in an item name becomes a newline first; any "<br>" left is then
                    // turned into ", " by FormatProductName. So "Shirt<br/>Size: M" keeps its
                    // break as a newline and "Shirt<br>Size: M" becomes "Shirt, Size: M".
                    variables.Append( FormatProductName( orderItemList[ i ].Name.Replace( "<br/>", Environment.NewLine ) ) );
                    variables.Append( "<br/>" );
                    variables.Append( "Sku: " );
                    variables.Append( orderItemList[ i ].Sku );
                    variables.Append( "<br/>" );
                    variables.Append( "Quantity: " );
                    variables.Append( orderItemList[ i ].Quantity.ToString() );
                    variables.Append( "<br/>" );
                    variables.Append( "Unit Price: " );
                    variables.Append( StoreContext.Currency.FormatPrice(orderItemList[i].UnitPrice ));
                    variables.Append( "<br/>" );
                    variables.Append( "Total: " );
                    // Per-line total is quantity times unit price, e.g. 3 × 4.50 = 13.50,
                    // formatted in the current store currency.
                    decimal total = ConvertUtilities.ToDecimal( orderItemList[ i ].Quantity * orderItemList[ i ].UnitPrice );
                    variables.Append( StoreContext.Currency.FormatPrice(total ));
                    variables.Append( "<br/><br/>" );
                }

                variables.Append( "***************************" );
                variables.Append( "<br/>" );
                // Captured for the ship-to section below, which prints the order's e-mail because
                // the shipping address has none of its own.
                email = order.Email;

                // Calculation
                variables.Append( "Product Cost: " );
                variables.Append( StoreContext.Currency.FormatPrice(order.Subtotal ));
                variables.Append( "<br/>" );

                variables.Append( "Discount: " );
                variables.Append( StoreContext.Currency.FormatPrice( order.CouponDiscount ) );
                variables.Append( "<br/>" );

                // Points redeemed are shown as a discount line only when the point system is on
                // for the current store.
                if ( DataAccessContext.Configurations.GetBoolValue( "PointSystemEnabled", StoreContext.CurrentStore ) )
                {
                    variables.Append( "Point Discount: " );
                    variables.Append( StoreContext.Currency.FormatPrice( order.RedeemPrice ) );
                    variables.Append( "<br/>" );
                }

                variables.Append( "Tax: " );
                variables.Append( StoreContext.Currency.FormatPrice( order.Tax ) );
                variables.Append( "<br/>" );

                variables.Append( "Shipping Cost: " );
                variables.Append( StoreContext.Currency.FormatPrice( order.ShippingCost ) );
                variables.Append( "<br/>" );

                // The handling fee and gift certificate lines follow their global switches, so a
                // store with a feature off never shows a zero line for it.
                if ( IsHandlingFeeEnabled() )
                {
                    variables.Append( "Handling Fee: " );
                    variables.Append( StoreContext.Currency.FormatPrice( order.HandlingFee ) );
                    variables.Append( "<br/>" );
                }

                if ( IsGiftCertificateEnabled() )
                {
                    variables.Append( "Gift Certificate: " );
                    variables.Append( StoreContext.Currency.FormatPrice( order.GiftCertificate ) );
                    variables.Append( "<br/>" );
                }

                variables.Append( "--------------------------------------" );
                variables.Append( "<br/>" );
                variables.Append( "Total: " );
                // This block prints the total stored on the order, whereas the invoice computes
                // its own total from the parts.
                variables.Append( StoreContext.Currency.FormatPrice( order.Total ) );
                variables.Append( "<br/>" );
                variables.Append( "--------------------------------------" );
                variables.Append( "<br/>" );

                variables.Append( "<br/>" );
                variables.Append( "Payment Type: " );
                variables.Append( GetPaymentTypeText( order.PaymentMethod ) );
                variables.Append( "<br/>" );

                variables.Append( "Order Date: " );
                variables.Append( order.OrderDate );
                variables.Append( "<br/>" );
                // Earned points are listed only when no points were redeemed on this order, e.g.
                // an order with RedeemPoint 0 and PointEarned 25 prints 25.
                if ( DataAccessContext.Configurations.GetBoolValue( "PointSystemEnabled", StoreContext.CurrentStore ) &&
                    order.RedeemPoint == 0 )
                {
                    variables.Append( "Reward Point Earned: " );
                    variables.Append( order.PointEarned );
                    variables.Append( "<br/>" );
                }
                variables.Append( "Special Request: " );
                variables.Append( HttpUtility.HtmlEncode( order.CustomerComments ) );
                variables.Append( "<br/><br/>" );

                // The ship-to section needs both the global shipping-address mode and the order's
                // own flag.
                if ( DataAccessContext.Configurations.GetBoolValue( "ShippingAddressMode" ) && order.ShowShippingAddress )
                {
                    variables.Append( "*****  This order will ship to  *****" );
                    variables.Append( "<br/>" );
                    variables.Append( "FirstName: " );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.FirstName ) );
                    variables.Append( "<br/>" );
                    variables.Append( "LastName: " );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.LastName ) );
                    variables.Append( "<br/>" );
                    variables.Append( "Company: " );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.Company ) );
                    variables.Append( "<br/>" );
                    variables.Append( "Address: " );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.Address1 ) );
                    variables.Append( "<br/>" );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.Address2 ) );
                    variables.Append( "<br/>" );
                    variables.Append( "City: " );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.City ) );
                    variables.Append( "<br/>" );
                    variables.Append( "State: " );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.State ) );
                    variables.Append( "<br/>" );
                    variables.Append( "Zip: " );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.Zip ) );
                    variables.Append( "<br/>" );
                    variables.Append( "Country: " );
                    // The stored country code is turned into a country name before encoding.
                    variables.Append( HttpUtility.HtmlEncode( AddressUtilities.GetCountryNameByCountryCode(order.Shipping.Country) ) );
                    variables.Append( "<br/>" );
                    variables.Append( "Email: " );
                    variables.Append( HttpUtility.HtmlEncode( email ) );
                    variables.Append( "<br/>" );
                    variables.Append( "Phone: " );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.Phone ) );
                    variables.Append( "<br/>" );
                    variables.Append( "Fax: " );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.Fax ) );
                    variables.Append( "<br/>" );
                }

                content = content.Replace( "[OrderDetails]", variables.ToString() );
            }

            content = content.Replace( "[OrderNo]", order.OrderID );
            content = content.Replace( "[OrderFirstName]", order.Shipping.FirstName );
            content = content.Replace( "[OrderLastName]", order.Shipping.LastName );

            // Replace [OrderItems]
            if ( content.Contains( "[OrderItems" ) )
            {
                variables = new StringBuilder();
                // Split returns the text before the tag, the six captured labels in words[1] to
                // words[6], then the text after. The last attribute is named Total, not TotalText,
                // and attributes must be separated by a comma and whitespace for the tag to match.
                string[] words = Regex.Split( content, "\\[OrderItems\\s+NoText=\"([^\\[]+)\",\\s+NameText=\"([^\\[]+)\",\\s+SkuText=\"([^\\[]+)\",\\s+QuantityText=\"([^\\[]+)\",\\s+UnitPriceText=\"([^\\[]+)\",\\s+Total=\"([^\\[]+)\"\\]" );
                orderItemList = DataAccessContext.OrderItemRepository.GetByOrderID( order.OrderID );
                no = 1;
                // More than six entries means the tag matched; with no match the loop is skipped
                // and the tag is later replaced with an empty string.
                for ( i = 0; words.Length > 6 && i < orderItemList.Count; i++ )
                {
                    variables.Append( words[ 1 ] );
                    variables.Append( no++ );
                    variables.Append( "<br/>" );
                    variables.Append( words[ 2 ] );
                    variables.Append( FormatProductName( orderItemList[ i ].Name.Replace( "<br/>", Environment.NewLine ) ) );
                    variables.Append( "<br/>" );
                    variables.Append( words[ 3 ] );
                    variables.Append( orderItemList[ i ].Sku );
                    variables.Append( "<br/>" );
                    variables.Append( words[ 4 ] );
                    variables.Append( orderItemList[ i ].Quantity.ToString() );
                    variables.Append( "<br/>" );
                    variables.Append( words[ 5 ] );
                    // Prices pass through GetRegExCurrencyValue because the whole block becomes a
                    // Regex.Replace replacement string, where a bare dollar sign would start a
                    // group reference.
                    variables.Append( GetRegExCurrencyValue( StoreContext.Currency.FormatPrice( orderItemList[ i ].UnitPrice ) ) );
                    variables.Append( "<br/>" );
                    variables.Append( words[ 6 ] );
                    decimal total = ConvertUtilities.ToDecimal( orderItemList[ i ].Quantity * orderItemList[ i ].UnitPrice );
                    variables.Append( GetRegExCurrencyValue( StoreContext.Currency.FormatPrice( total ) ) );
                    variables.Append( "<br/><br/>" );
                }

                // Every occurrence of the tag receives the same block, built with the labels of
                // the first occurrence.
                content = Regex.Replace( content, "\\[OrderItems\\s+NoText=\"([^\\[]+)\",\\s+NameText=\"([^\\[]+)\",\\s+SkuText=\"([^\\[]+)\",\\s+QuantityText=\"([^\\[]+)\",\\s+UnitPriceText=\"([^\\[]+)\",\\s+Total=\"([^\\[]+)\"\\]", variables.ToString() );
            }
            else
            {
                content = Regex.Replace( content, "\\[OrderItems\\s+NoText=\"([^\\[]+)\",\\s+NameText=\"([^\\[]+)\",\\s+SkuText=\"([^\\[]+)\",\\s+QuantityText=\"([^\\[]+)\",\\s+UnitPriceText=\"([^\\[]+)\",\\s+Total=\"([^\\[]+)\"\\]", String.Empty );
            }

            // Simple placeholders are replaced after the item tag, so they work in the subject as
            // well as the body.
            content = content.Replace( "[SiteName]", siteName );
            content = content.Replace( "[OrderNo]", order.OrderID );
            content = content.Replace( "[OrderFirstName]", order.Shipping.FirstName );
            content = content.Replace( "[OrderLastName]", order.Shipping.LastName );
            content = content.Replace( "[OrderProductCost]", StoreContext.Currency.FormatPrice( order.Subtotal ) );
            content = content.Replace( "[OrderDiscount]", StoreContext.Currency.FormatPrice( order.CouponDiscount ) );
            content = content.Replace( "[OrderTax]", StoreContext.Currency.FormatPrice( order.Tax ) );
            content = content.Replace( "[OrderShippingCost]", StoreContext.Currency.FormatPrice( order.ShippingCost ) );
            content = content.Replace( "[OrderTotal]", StoreContext.Currency.FormatPrice( order.Total ) );
            // Uses the same payment label logic as the [OrderDetails] summary.
            content = content.Replace( "[OrderPaymentType]", GetPaymentTypeText( order.PaymentMethod ) );
            content = content.Replace( "[OrderDate]", order.OrderDate.ToString() );
            content = content.Replace( "[OrderSpecialRequest]", HttpUtility.HtmlEncode( order.CustomerComments ) );

            // With the point system off, both point tags are removed outright so no unfilled tag
            // reaches the customer.
            if ( DataAccessContext.Configurations.GetBoolValue( "PointSystemEnabled", StoreContext.CurrentStore ) )
            {
                if ( content.Contains( "[PointDiscount" ) )
                {
                    variables = new StringBuilder();
                    // words[1] holds the label text from the tag; a matched tag gives at least
                    // three entries.
                    string[] words = Regex.Split( content, "\\[PointDiscount\\s+Text=\"([^\\[]+)\"\\]" );

                    if ( words.Length > 1 )
                    {
                        variables.Append( words[ 1 ] );
                        // The label is followed by the formatted redeem amount, e.g. Text="Points
                        // used: " with RedeemPrice 5 prints "Points used: " and the formatted 5.
                        variables.Append( GetRegExCurrencyValue( StoreContext.Currency.FormatPrice( order.RedeemPrice ) ) );
                        content = Regex.Replace( content, "\\[PointDiscount\\s+Text=\"([^\\[]+)\"\\]", variables.ToString() );
                    }
                    else
                    {
                        content = Regex.Replace( content, "\\[PointDiscount\\s+Text=\"([^\\[]+)\"\\]", String.Empty );
                    }
                }
                else
                {
                    content = Regex.Replace( content, "\\[PointDiscount\\s+Text=\"([^\\[]+)\"\\]", String.Empty );
                }

                if ( content.Contains( "[OrderRewardPointEarned" ) )
                {
                    variables = new StringBuilder();
                    string[] words = Regex.Split( content, "\\[OrderRewardPointEarned\\s+Text=\"([^\\[]+)\"\\]" );

                    if ( words.Length > 1 )
                    {
                        variables.Append( words[ 1 ] );
                        // PointEarned is appended as a number, so it needs no dollar-sign
                        // handling.
                        variables.Append( order.PointEarned );
                        content = Regex.Replace( content, "\\[OrderRewardPointEarned\\s+Text=\"([^\\[]+)\"\\]", variables.ToString() );
                    }
                    else
                    {
                        content = Regex.Replace( content, "\\[OrderRewardPointEarned\\s+Text=\"([^\\[]+)\"\\]", String.Empty );
                    }
                }
                else
                {
                    content = Regex.Replace( content, "\\[OrderRewardPointEarned\\s+Text=\"([^\\[]+)\"\\]", String.Empty );
                }
            }
            else
            {
                content = Regex.Replace( content, "\\[PointDiscount\\s+Text=\"([^\\[]+)\"\\]", String.Empty );
                content = Regex.Replace( content, "\\[OrderRewardPointEarned\\s+Text=\"([^\\[]+)\"\\]", String.Empty );
            }

            // The tag is expanded only when the handling fee is enabled and present in the
            // template; in every other case any such tag is removed.
            if ( IsHandlingFeeEnabled() && content.Contains( "[OrderHandlingFee" ) )
            {
                variables = new StringBuilder();
                string[] words = Regex.Split( content, "\\[OrderHandlingFee\\s+Text=\"([^\\[]+)\"\\]" );

                if ( words.Length > 1 )
                {
                    variables.Append( words[ 1 ] );
                    variables.Append( GetRegExCurrencyValue( StoreContext.Currency.FormatPrice( order.HandlingFee ) ) );
                    content = Regex.Replace( content, "\\[OrderHandlingFee\\s+Text=\"([^\\[]+)\"\\]", variables.ToString() );
                }
                else
                {
                    content = Regex.Replace( content, "\\[OrderHandlingFee\\s+Text=\"([^\\[]+)\"\\]", String.Empty );
                }
            }
            else
            {
                content = Regex.Replace( content, "\\[OrderHandlingFee\\s+Text=\"([^\\[]+)\"\\]", String.Empty );
            }

            // Same pattern as the handling fee, keyed on the gift certificate switch and the
            // order's gift certificate amount.
            if ( IsGiftCertificateEnabled() && content.Contains( "[OrderGiftCertificate" ) )
            {
                variables = new StringBuilder();
                string[] words = Regex.Split( content, "\\[OrderGiftCertificate\\s+Text=\"([^\\[]+)\"\\]" );

                if ( words.Length > 1 )
                {
                    variables.Append( words[ 1 ] );
                    variables.Append( GetRegExCurrencyValue( StoreContext.Currency.FormatPrice( order.GiftCertificate ) ) );
                    content = Regex.Replace( content, "\\[OrderGiftCertificate\\s+Text=\"([^\\[]+)\"\\]", variables.ToString() );
                }
                else
                {
                    content = Regex.Replace( content, "\\[OrderGiftCertificate\\s+Text=\"([^\\[]+)\"\\]", String.Empty );
                }
            }
            else
            {
                content = Regex.Replace( content, "\\[OrderGiftCertificate\\s+Text=\"([^\\[]+)\"\\]", String.Empty );
            }

            // Replace [ShippingAddress]
            if ( DataAccessContext.Configurations.GetBoolValue( "ShippingAddressMode" ) && order.ShowShippingAddress && content.Contains( "[ShippingAddress" ) )
            {
                // Ship-to block built from labels in the tag, shown only under the same two
                // conditions as the ship-to section of [OrderDetails].
                variables = new StringBuilder();
                // Twelve captured labels land in words[1] to words[12], in the order HeadText,
                // FirstNameText, LastNameText, CompanyText, AddressText, CityText, StateText,
                // ZipText, CountryText, EmailText, PhoneText, FaxText; all twelve must be present
                // for the tag to match.
                string[] words = Regex.Split( content, "\\[ShippingAddress\\s+HeadText=\"([^\\[]+)\",\\s+FirstNameText=\"([^\\[]+)\",\\s+LastNameText=\"([^\\[]+)\",\\s+CompanyText=\"([^\\[]+)\",\\s+AddressText=\"([^\\[]+)\",\\s+CityText=\"([^\\[]+)\",\\s+StateText=\"([^\\[]+)\",\\s+ZipText=\"([^\\[]+)\",\\s+CountryText=\"([^\\[]+)\",\\s+EmailText=\"([^\\[]+)\",\\s+PhoneText=\"([^\\[]+)\",\\s+FaxText=\"([^\\[]+)\"\\]" );

                // A match gives fourteen entries: text before, twelve labels, text after. An
                // unmatched split has one entry, so this test keeps words[12] in range.
                if ( words.Length > 1 )
                {
                    variables.Append( words[ 1 ] );
                    variables.Append( "<br/>" );
                    variables.Append( words[ 2 ] );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.FirstName ) );
                    variables.Append( "<br/>" );
                    variables.Append( words[ 3 ] );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.LastName ) );
                    variables.Append( "<br/>" );
                    variables.Append( words[ 4 ] );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.Company ) );
                    variables.Append( "<br/>" );
                    variables.Append( words[ 5 ] );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.Address1 ) );
                    variables.Append( "<br/>" );
                    // Address2 follows Address1 on its own line with no label of its own.
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.Address2 ) );
                    variables.Append( "<br/>" );
                    variables.Append( words[ 6 ] );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.City ) );
                    variables.Append( "<br/>" );
                    variables.Append( words[ 7 ] );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.State ) );
                    variables.Append( "<br/>" );
                    variables.Append( words[ 8 ] );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.Zip ) );
                    variables.Append( "<br/>" );
                    variables.Append( words[ 9 ] );
                    variables.Append( HttpUtility.HtmlEncode( AddressUtilities.GetCountryNameByCountryCode( order.Shipping.Country ) ) );
                    variables.Append( "<br/>" );
                    variables.Append( words[ 10 ] );
                    variables.Append( HttpUtility.HtmlEncode( order.Email ) );
                    variables.Append( "<br/>" );
                    variables.Append( words[ 11 ] );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.Phone ) );
                    variables.Append( "<br/>" );
                    variables.Append( words[ 12 ] );
                    variables.Append( HttpUtility.HtmlEncode( order.Shipping.Fax ) );
                    variables.Append( "<br/>" );

                    content = Regex.Replace( content, "\\[ShippingAddress\\s+HeadText=\"([^\\[]+)\",\\s+FirstNameText=\"([^\\[]+)\",\\s+LastNameText=\"([^\\[]+)\",\\s+CompanyText=\"([^\\[]+)\",\\s+AddressText=\"([^\\[]+)\",\\s+CityText=\"([^\\[]+)\",\\s+StateText=\"([^\\[]+)\",\\s+ZipText=\"([^\\[]+)\",\\s+CountryText=\"([^\\[]+)\",\\s+EmailText=\"([^\\[]+)\",\\s+PhoneText=\"([^\\[]+)\",\\s+FaxText=\"([^\\[]+)\"\\]", variables.ToString() );
                }
                else
                {
                    content = Regex.Replace( content, "\\[ShippingAddress\\s+HeadText=\"([^\\[]+)\",\\s+FirstNameText=\"([^\\[]+)\",\\s+LastNameText=\"([^\\[]+)\",\\s+CompanyText=\"([^\\[]+)\",\\s+AddressText=\"([^\\[]+)\",\\s+CityText=\"([^\\[]+)\",\\s+StateText=\"([^\\[]+)\",\\s+ZipText=\"([^\\[]+)\",\\s+CountryText=\"([^\\[]+)\",\\s+EmailText=\"([^\\[]+)\",\\s+PhoneText=\"([^\\[]+)\",\\s+FaxText=\"([^\\[]+)\"\\]", String.Empty );
                }
            }
            else
            {
                // Removing the tag here covers a disabled address mode, an order that hides its
                // address, and templates without the tag.
                content = Regex.Replace( content, "\\[ShippingAddress\\s+HeadText=\"([^\\[]+)\",\\s+FirstNameText=\"([^\\[]+)\",\\s+LastNameText=\"([^\\[]+)\",\\s+CompanyText=\"([^\\[]+)\",\\s+AddressText=\"([^\\[]+)\",\\s+CityText=\"([^\\[]+)\",\\s+StateText=\"([^\\[]+)\",\\s+ZipText=\"([^\\[]+)\",\\s+CountryText=\"([^\\[]+)\",\\s+EmailText=\"([^\\[]+)\",\\s+PhoneText=\"([^\\[]+)\",\\s+FaxText=\"([^\\[]+)\"\\]", String.Empty );
            }

            return content;
        }

        /// <summary>
        /// Builds an HTML image tag for a product or promotion image. An empty path uses the
        /// default thumbnail under the storefront; otherwise the path is appended straight to
        /// StorefrontUrl, so it must not begin with a slash if StorefrontUrl ends with one.
        /// </summary>
        private static string GetImage( string imagePath )
        {
            if ( string.IsNullOrEmpty( imagePath ) )
            {
                return "<Img src=\"" + UrlPath.StorefrontUrl + "/Images/Products/Thumbnail/DefaultNoImage.gif\">";
            }
            else
            {
                return string.Format( "<Img src=\"{0}{1}\">", UrlPath.StorefrontUrl, imagePath );
            }
        }

        /// <summary>
        /// Fills the tell-a-friend mail for a product: name, prices, short description, image and a
        /// link to the product page.
        /// </summary>
        private static string ReplaceTellFriendTextVariable( string content, Product product )
        {
            // Prices are taken for the current store.
            ProductPrice price = product.GetProductPrice( new StoreRetriever().GetCurrentStoreID() );
           

            string imageUrl = GetImage( product.ImageSecondary );
            // Product page address is the storefront URL, the product's URL name and
            // "-details.aspx".
            string url = UrlPath.StorefrontUrl + product.UrlName + "-details.aspx";

            string xRetailPrice;
            string xPrice;

            // Custom-price, call-for-price and zero or negative retail price products show "-" for
            // both prices.
            if ( product.IsCustomPrice || product.IsCallForPrice || price.RetailPrice <= 0 )
            {
                xPrice = "-";
                xRetailPrice = "-";

                // The strike-through wrapper around [RetailPrice] is removed so the dash is not
                // crossed out; it only matches this exact markup, including the single quotes.
                content = content.Replace( "<span style='text-decoration: line-through;'>[RetailPrice]</span>", "[RetailPrice]" );
            }
            else
            {
                // xPrice holds the retail price and fills [RetailPrice], while xRetailPrice holds
                // the selling price and fills [Price], so each placeholder gets the matching
                // figure.
                xPrice       = StoreContext.Currency.FormatPrice( price.RetailPrice );
                xRetailPrice = StoreContext.Currency.FormatPrice( price.Price );
            }

            content = content.Replace( "[Name]", product.Name );


            // When prices require login, both price placeholders are emptied even if dashes were
            // chosen above.
            if ( DataAccessContext.Configurations.GetBoolValue( "PriceRequireLogin" ) )
            {
                content = content.Replace( "[RetailPrice]", "" );
                content = content.Replace( "[Price]", "" );
            }
            else
            {
                content = content.Replace( "[RetailPrice]", xPrice );
                content = content.Replace( "[Price]", xRetailPrice );
            }

            content = content.Replace( "[ShortDescription]", product.ShortDescription );            
            content = content.Replace( "[ImageSecondary]", imageUrl );

            // The link tag becomes an anchor to the product page with the Text value as its
            // caption; the second line handles the &quot;-encoded form of the same tag.
            content = Regex.Replace( content, "\\[TellFriendTextLink\\s+Text=\"([^\\[]+)\"\\]", "<a href=" + url + " target=_blank >$1</a>" );
            content = Regex.Replace( content, "\\[TellFriendTextLink\\s+Text=&quot;([^\\[]+)&quot;\\]", "<a href=" + url + " target=_blank >$1</a>" );


            return content;
        }

        /// <summary>
        /// Promotion version of tell-a-friend, filling name, price, description, image and a link
        /// to the promotion page.
        /// </summary>
        private static string ReplaceTellFriendPromotionTextVariable( string content, PromotionGroup group )
        {
            IList<PromotionGroupSubGroup> subGroupList =
                DataAccessContextDeluxe.PromotionGroupRepository.GetPromotionGroupSubGroup( group.PromotionGroupID );
            string imageUrl = GetImage( group.ImageFile );
            string url = UrlPath.StorefrontUrl + group.UrlName + "-promo.aspx";

            // The group price is always formatted here, with no dash substitution and no
            // price-login check, unlike the product version.
            string xPrice = StoreContext.Currency.FormatPrice( group.Price );

            content = content.Replace( "[Name]", group.Name );
            content = content.Replace( "[Price]", xPrice );

            content = content.Replace( "[ShortDescription]", group.Description );
            content = content.Replace( "[ImageSecondary]", imageUrl );

            content = Regex.Replace( content, "\\[TellFriendTextLink\\s+Text=\"([^\\[]+)\"\\]", "<a href=" + url + " target=_blank >$1</a>" );
            content = Regex.Replace( content, "\\[TellFriendTextLink\\s+Text=&quot;([^\\[]+)&quot;\\]", "<a href=" + url + " target=_blank >$1</a>" );

            return content;
        }

        /// <summary>
        /// Fills the notice of a new return request with the requesting customer's name and e-mail.
        /// </summary>
        private static string ReplaceRMARequisitionTextVariable( string content, Rma rma )
        {
            content = content.Replace( "[SiteName]", NamedConfig.SiteName );

            // The view link is the storefront URL, the admin folder from configuration and a
            // fragment that names the edit view and the RMA ID.
            content = content.Replace( "[RmaViewUrl]",
                UrlPath.StorefrontUrl +
                DataAccessContext.Configurations.GetValue( "AdminAdvancedFolder" ) +
                "/Default.aspx#RmaEdit,RmaID=" + rma.RmaID );

            content = content.Replace( "[UserName]", rma.GetCustomer.UserName );
            content = content.Replace( "[Email]", rma.GetCustomer.Email );

            return content;
        }

        /// <summary>
        /// Fills the RMA approval mail with a detail table and the single RMA placeholders.
        /// </summary>
        private static string ReplaceRMAApprovalTextVariable( string content, Rma rma )
        {
            content = content.Replace( "[SiteName]", NamedConfig.SiteName );

            string localStatic =
                "<table><tr >" +
                "   <td align=\"center\">RMA ID</td>" +
                "   <td align=\"left\">{0}</td>" +
                "</tr><tr >" +
                "   <td align=\"center\">Product</td>" +
                "   <td align=\"left\">{1}</td>" +
                "</tr><tr >" +
                "   <td align=\"center\">Quantity</td>" +
                "   <td align=\"left\">{2}</td>" +
                "</tr><tr >" +
                "   <td align=\"center\">Date</td>" +
                "   <td align=\"left\">{3}</td>" +
                "</tr><tr >" +
                "   <td align=\"center\">Note</td>" +
                "   <td align=\"left\">{4}</td>" +
                "</tr></table>";

            // The table shows ID, product, quantity, request date in its default string form and
            // the HTML-encoded note.
            string productDetails = String.Format( localStatic, rma.RmaID, rma.ProductName, rma.Quantity, rma.RequestDate, HttpUtility.HtmlEncode( rma.RmaNote ) );

            content = content.Replace( "[RmaDetails]", productDetails );

            // The single RMA placeholders let a template lay out the same values itself; quantity
            // and date pass through ConvertUtilities.ToString here.
            content = content.Replace( "[RMAID]", rma.RmaID );
            content = content.Replace( "[RMAProduct]", rma.ProductName );
            content = content.Replace( "[RMAQuantity]", ConvertUtilities.ToString( rma.Quantity ) );
            content = content.Replace( "[RMADate]", ConvertUtilities.ToString( rma.RequestDate ) );
            content = content.Replace( "[RMANote]", HttpUtility.HtmlEncode( rma.RmaNote ) );

            return content;
        }

        /// <summary>
        /// Fills the RMA rejection mail with the same table and placeholders as the approval mail.
        /// </summary>
        private static string ReplaceRMARejectedTextVariable( string content, Rma rma )
        {
            content = content.Replace( "[SiteName]", NamedConfig.SiteName );

            string localStatic =
                "<table><tr >" +
                "   <td align=\"center\">RMA ID</td>" +
                "   <td align=\"left\">{0}</td>" +
                "</tr><tr >" +
                "   <td align=\"center\">Product</td>" +
                "   <td align=\"left\">{1}</td>" +
                "</tr><tr >" +
                "   <td align=\"center\">Quantity</td>" +
                "   <td align=\"left\">{2}</td>" +
                "</tr><tr >" +
                "   <td align=\"center\">Date</td>" +
                "   <td align=\"left\">{3}</td>" +
                "</tr><tr >" +
                "   <td align=\"center\">Note</td>" +
                "   <td align=\"left\">{4}</td>" +
                "</tr></table>";

            string productDetails = String.Format( localStatic, rma.RmaID, rma.ProductName, rma.Quantity, rma.RequestDate, HttpUtility.HtmlEncode( rma.RmaNote ) );

            content = content.Replace( "[RmaDetails]", productDetails );

            content = content.Replace( "[RMAID]", rma.RmaID );
            content = content.Replace( "[RMAProduct]", rma.ProductName );
            content = content.Replace( "[RMAQuantity]", ConvertUtilities.ToString( rma.Quantity ) );
            content = content.Replace( "[RMADate]", ConvertUtilities.ToString( rma.RequestDate ) );
            content = content.Replace( "[RMANote]", HttpUtility.HtmlEncode( rma.RmaNote ) );

            return content;
        }

        /// <summary>
        /// Fills the subscription content notice; store name and URL come from the store that owns
        /// the order.
        /// </summary>
        private static string ReplaceSubscriptionContentTextVariable( string content, string orderID, string subscriptionLevel )
        {
            // Loads the order only to find its store; an unknown order ID fails here.
            Store store = DataAccessContext.StoreRepository.GetOne( DataAccessContext.OrderRepository.GetOne( orderID ).StoreID );

            content = content.Replace( "[OrderNo]", orderID );
            content = content.Replace( "[SubscriptionLevel]", subscriptionLevel );
            content = content.Replace( "[SiteName]", store.StoreName );
            // [SiteUrl] receives the store's UrlName as stored.
            content = content.Replace( "[SiteUrl]", store.UrlName );

            return content;
        }
        #endregion

        /// <summary>
        /// Returns the rows of the variable list that apply to one template name, for showing which
        /// placeholders that template supports.
        /// </summary>
        public static DataTable GetVariableList( string emailName )
        {
            DataSet ds = new DataSet();
            // Maps the list file to a disk path through the current request, so this needs an
            // HttpContext.
            string templateFilePath = HttpContext.Current.Server.MapPath( "~/" + TemplateFolder + EmailTempalteVariableList );

            // A missing file raises an exception naming the mapped path instead of returning an
            // empty table.
            if ( File.Exists( templateFilePath ) )
            {
                ds.ReadXml( templateFilePath );
                // Rows to drop are collected first and removed after the loop, because removing
                // from the Rows collection while enumerating it throws InvalidOperationException.
                ArrayList removeRowList = new ArrayList();

                foreach ( DataRow dr in ds.Tables[ 0 ].Rows )
                {
                    string emailTemplateName = dr[ "EmailName" ].ToString();
                    if ( !IsNameExist( emailName, emailTemplateName ) )
                    {
                        removeRowList.Add( dr );
                    }
                }

                for ( int i = 0; i < removeRowList.Count; i++ )
                {
                    ds.Tables[ 0 ].Rows.Remove( ( DataRow )removeRowList[ i ] );
                }
            }
            else
                throw new Exception( "File Not Found : " + templateFilePath );

            // Only the first table of the read DataSet is used; with every row removed it is
            // returned empty.
            return ds.Tables[ 0 ];
        }

        /// <summary>
        /// Returns the affiliate agreement text for the current store and culture; only a body is
        /// produced.
        /// </summary>
        public static void ReplaceAffiliateAgreementText( out string bodyText )
        {
            string agreementTextID = DataAccessContext.EmailTemplateDetailRepository.GetIDByNameAndStoreID( StoreContext.Culture, "Affiliate Agreement", StoreContext.CurrentStore.StoreID );
            EmailTemplateDetail agreementText = DataAccessContext.EmailTemplateDetailRepository.GetOne( StoreContext.Culture, agreementTextID );

            bodyText = ReplaceAffiliateAgreementTextVariable( agreementText.Body );
        }

        /// <summary>
        /// The approval mail uses the template of the store from StoreRetriever.
        /// </summary>
        public static void ReplaceAffiliateApproveText( string username, string email,
            out string subjectText, out string bodyText )
        {
            EmailTemplateDetail approveTemplate = GetEmailTemplateDetail( "Affiliate Approve" );

            subjectText = ReplaceAffiliateApproveTextVariable( approveTemplate.Subject, username, email );
            bodyText = ReplaceAffiliateApproveTextVariable( approveTemplate.Body, username, email );
        }

        /// <summary>
        /// The commission template is chosen by the store of the paid order, so the order must
        /// exist.
        /// </summary>
        public static void ReplaceAffiliatePaymentText( string paidDate, string amount, string orderID,
            out string subjectText, out string bodyText )
        {
            Order order = DataAccessContext.OrderRepository.GetOne( orderID );
            EmailTemplateDetail approveTemplate = GetEmailTemplateDetail( "Affiliate Payment Commission", order.StoreID );

            subjectText = ReplaceAffiliatePaymentTextVariable( approveTemplate.Subject, paidDate, amount, orderID );
            bodyText = ReplaceAffiliatePaymentTextVariable( approveTemplate.Body, paidDate, amount, orderID );
        }

        public static void ReplaceAffiliateSubscribeText(
            string affiliateViewUrl, string username, string email, out string subjectText, out string bodyText )
        {
            EmailTemplateDetail affiliateSubscribeTemplate = GetEmailTemplateDetail( "Affiliate Subscribe" );

            subjectText = ReplaceAffiliateSubscribeTextVariable( affiliateSubscribeTemplate.Subject, affiliateViewUrl, username, email );
            bodyText = ReplaceAffiliateSubscribeTextVariable( affiliateSubscribeTemplate.Body, affiliateViewUrl, username, email );
        }

        public static void ReplaceConfirmationPasswordText(
            string username, string passwordLink, out string subjectText, out string bodyText )
        {
            EmailTemplateDetail emailTemplate = GetEmailTemplateDetail( "Reset Password Confirmation" );

            subjectText = ReplaceConfirmPasswordTextVariable( emailTemplate.Subject, username, passwordLink );
            bodyText = ReplaceConfirmPasswordTextVariable( emailTemplate.Body, username, passwordLink );
        }

        public static void ReplaceResetPasswordText(
            string username, string password, out string subjectText, out string bodyText )
        {
            EmailTemplateDetail resetPasswordTemplate = GetEmailTemplateDetail( "Reset Password" );

            subjectText = ReplaceResetPasswordTextVariable( resetPasswordTemplate.Subject, username, password );
            bodyText = ReplaceResetPasswordTextVariable( resetPasswordTemplate.Body, username, password );
        }

        /// <summary>
        /// Returns false with empty subject and body when neither part contains [DownloadLinks], so
        /// the caller can tell that no link would be shown.
        /// </summary>
        public static bool ReplaceDownloadFileLinkText( string downloadLink, string storeID,
            out string subjectText, out string bodyText )
        {
            EmailTemplateDetail downloadFileLinkTemplate = GetEmailTemplateDetail( "e-Good Download Link", storeID );

            subjectText = "";
            bodyText = "";

            if ( downloadFileLinkTemplate.Subject.Contains( "[DownloadLinks]" ) || downloadFileLinkTemplate.Body.Contains( "[DownloadLinks]" ) )
            {
                subjectText = ReplaceDownloadFileLinkTextVariable( downloadFileLinkTemplate.Subject, downloadLink );
                bodyText = ReplaceDownloadFileLinkTextVariable( downloadFileLinkTemplate.Body, downloadLink );

                return true;
            }
            else
                return false;
        }

        public static void ReplaceNewCustomerRegistrationText( string username, string email,
            out string subjectText, out string bodyText )
        {
            EmailTemplateDetail newCustemorRegistrationTemplate = GetEmailTemplateDetail( "New Customer Registration" );

            subjectText = ReplaceNewCustomerRegistrationTextVariable( newCustemorRegistrationTemplate.Subject, username, email );
            bodyText = ReplaceNewCustomerRegistrationTextVariable( newCustemorRegistrationTemplate.Body, username, email );
        }

        /// <summary>
        /// Despite its name, this fills the "Customer Approval" request sent when a new customer
        /// awaits approval.
        /// </summary>
        public static void NewCustomerApproveRegistrationText( string customerViewUrl, string username, string email,
            out string subjectText, out string bodyText )
        {
            EmailTemplateDetail affiliateSubscribeTemplate = GetEmailTemplateDetail( "Customer Approval" );

            subjectText = ReplaceCustomerApprovalTextVariable( affiliateSubscribeTemplate.Subject, customerViewUrl, username, email );
            bodyText = ReplaceCustomerApprovalTextVariable( affiliateSubscribeTemplate.Body, customerViewUrl, username, email );
        }

        public static void ReplaceCustomerApproveText( string username, string email,
            out string subjectText, out string bodyText )
        {
            EmailTemplateDetail newCustomerApproveTemplate = GetEmailTemplateDetail( "Customer Approval Confirmation" );

            subjectText = ReplaceCustomerApproveTextVariable( newCustomerApproveTemplate.Subject, username, email );
            bodyText = ReplaceCustomerApproveTextVariable( newCustomerApproveTemplate.Body, username, email );
        }

        /// <summary>
        /// Picks a tracking template by carrier and fills the same four placeholders in subject and
        /// body.
        /// </summary>
        public static void ReplaceTrackingText( string siteName, Order order, string trackingUrl,
            out string subjectText, out string bodyText )
        {
            EmailTemplateDetail templateDetail;

            // TrackingMethod is lower-cased before comparing, so "UPS", "Ups" and "ups" all select
            // this branch; a null TrackingMethod throws here.
            if ( order.TrackingMethod.ToLower() == "ups" )
            {
                templateDetail = GetEmailTemplateDetail( "Ups Tracking", order.StoreID );

                subjectText = ReplaceUpsTrackingTextVariable( templateDetail.Subject, siteName, order.OrderID, order.TrackingNumber, trackingUrl );
                bodyText = ReplaceUpsTrackingTextVariable( templateDetail.Body, siteName, order.OrderID, order.TrackingNumber, trackingUrl );
            }
            else if ( order.TrackingMethod.ToLower() == "fedex" )
            {
                templateDetail = GetEmailTemplateDetail( "FedEx Tracking", order.StoreID );

                subjectText = ReplaceFedExTrackingTextVariable( templateDetail.Subject, siteName, order.OrderID, order.TrackingNumber, trackingUrl );
                bodyText = ReplaceFedExTrackingTextVariable( templateDetail.Body, siteName, order.OrderID, order.TrackingNumber, trackingUrl );
            }
            else if ( order.TrackingMethod.ToLower() == "usps" )
            {
                templateDetail = GetEmailTemplateDetail( "Ups Tracking", order.StoreID );

                subjectText = ReplaceUspsTrackingTextVariable( templateDetail.Subject, siteName, order.OrderID, order.TrackingNumber, trackingUrl );
                bodyText = ReplaceUspsTrackingTextVariable( templateDetail.Body, siteName, order.OrderID, order.TrackingNumber, trackingUrl );

            }
            else
            {
                // Any carrier other than the three known ones uses the "Other Tracking" template
                // of the current store rather than the order's store.
                templateDetail = GetEmailTemplateDetail( "Other Tracking" );

                subjectText = ReplaceOtherTrackingTextVariable( templateDetail.Subject, siteName, order.OrderID, order.TrackingNumber, trackingUrl );
                bodyText = ReplaceOtherTrackingTextVariable( templateDetail.Body, siteName, order.OrderID, order.TrackingNumber, trackingUrl );
            }
        }

        /// <summary>
        /// The certificate code mail and the layout below both use templates from the order's
        /// store.
        /// </summary>
        public static void ReplaceGiftCertificateCodeText( string siteName, Order order, StringBuilder url,
            out string subjectText, out string bodyText )
        {
            EmailTemplateDetail giftCertificateCodeTemplate = GetEmailTemplateDetail( "Gift Certificate Code", order.StoreID );

            subjectText = ReplaceGiftCertificateCodeTextVariable( giftCertificateCodeTemplate.Subject, siteName, order.OrderID, url );
            bodyText = ReplaceGiftCertificateCodeTextVariable( giftCertificateCodeTemplate.Body, siteName, order.OrderID, url );
        }

        public static void ReplaceGiftCertificateLayoutText( GiftCertificate giftCertificate, Order orders,
            string fromuser, string amount, string expireDate, out string subjectText, out string bodyText )
        {
            EmailTemplateDetail giftCertificateCodeTemplate = GetEmailTemplateDetail( "Gift Certificate Layout", orders.StoreID );

            subjectText = ReplaceGiftCertificateLayoutTextVariable( giftCertificateCodeTemplate.Subject, giftCertificate, orders, fromuser, amount, expireDate );
            bodyText = ReplaceGiftCertificateLayoutTextVariable( giftCertificateCodeTemplate.Body, giftCertificate, orders, fromuser, amount, expireDate );
        }

        public static void ReplaceGiftRegistryInvitationText( GiftRegistry giftRegistry, string giftRegistryLink,
            out string subjectText, out string bodyText )
        {
            EmailTemplateDetail giftRegistryInvitationTemplate = GetEmailTemplateDetail( "Gift Registry Invitation" );

            subjectText = ReplaceGiftRegistryInvitationTextVariable( giftRegistryInvitationTemplate.Subject, giftRegistry, giftRegistryLink );
            bodyText = ReplaceGiftRegistryInvitationTextVariable( giftRegistryInvitationTemplate.Body, giftRegistry, giftRegistryLink );
        }

        /// <summary>
        /// The registry purchase notice uses the current store's template, while item data comes
        /// from the order.
        /// </summary>
        public static void ReplaceGiftRegistryNewOrderText( Order order, out string subjectText, out string bodyText )
        {
            EmailTemplateDetail giftRegistryNewOrderTemplate = GetEmailTemplateDetail( "Gift Registry Purchase Notification" );

            subjectText = ReplaceGiftRegistryNewOrderTextVariable( giftRegistryNewOrderTemplate.Subject, order );
            bodyText = ReplaceGiftRegistryNewOrderTextVariable( giftRegistryNewOrderTemplate.Body, order );
        }

        /// <summary>
        /// Only a body is produced from the invoice layout of the order's store; the template's
        /// subject is not read.
        /// </summary>
        public static void ReplaceInvoiceText( Order order, Culture culture, Currency currency, out string bodyText )
        {
            EmailTemplateDetail invoiceTemplate = GetEmailTemplateDetail( "Advanced Invoice Layout", order.StoreID );

            bodyText = ReplaceInvoiceTextVariable( invoiceTemplate.Body, order, culture, currency );
        }

        public static void ReplaceNewAffiliateRegistrationText( string username, string email,
            out string subjectText, out string bodyText )
        {
            EmailTemplateDetail newAffiliateRegistrationTemplate = GetEmailTemplateDetail( "New Affiliate Registration" );

            subjectText = ReplaceNewAffiliateRegistrationTextVariable( newAffiliateRegistrationTemplate.Subject, username, email );
            bodyText = ReplaceNewAffiliateRegistrationTextVariable( newAffiliateRegistrationTemplate.Body, username, email );
        }

        /// <summary>
        /// Adds unsubscribe links to a body the caller already has, with no template lookup.
        /// </summary>
        public static string ReplaceNewsLetterText( string emailBody, string email, string emailHash, string storeID )
        {
            return ReplaceNewsLetterTextVariable( emailBody, email, emailHash, storeID );
        }

        /// <summary>
        /// Loads the newsletter layout of the given store and adds the recipient's unsubscribe
        /// links.
        /// </summary>
        public static string ReplaceNewsLetterText( string email, string emailHash, string storeID )
        {
            EmailTemplateDetail newsletterLayoutTemplate = GetEmailTemplateDetail( "Newsletter Layout", storeID );

            return ReplaceNewsLetterTextVariable( newsletterLayoutTemplate.Body, email, emailHash, storeID );
        }

        public static void ReplaceConfirmationSubscribeText( string email, string comfirmLink,
            out string subjectText, out string bodyText )
        {
            EmailTemplateDetail confirmationSubscribeTemplate = GetEmailTemplateDetail( "Subscribe Newsletter Confirmation" );

            subjectText = ReplaceConfirmationSubscribeVariable( confirmationSubscribeTemplate.Subject, email, comfirmLink );
            bodyText = ReplaceConfirmationSubscribeVariable( confirmationSubscribeTemplate.Body, email, comfirmLink );
        }

        /// <summary>
        /// Subject and body go through the full confirmation replacer separately, so repository and
        /// configuration reads are repeated for each.
        /// </summary>
        public static void ReplaceOrderConfirmationText( Order order, out string subjectText, out string bodyText )
        {
            EmailTemplateDetail orderConfirmationTemplate = GetEmailTemplateDetail( "Order Confirmation" );

            subjectText = ReplaceOrderConfirmationTextVariable( orderConfirmationTemplate.Subject, order );
            bodyText = ReplaceOrderConfirmationTextVariable( orderConfirmationTemplate.Body, order );
        }

        /// <summary>
        /// Fills the product tell-a-friend template of the current store.
        /// </summary>
        public static void ReplaceTellFriendText( Product product, out string subjectText, out string bodyText )
        {
            EmailTemplateDetail tellFriendTemplate = GetEmailTemplateDetail( "Tell A Friend" );

            subjectText = ReplaceTellFriendTextVariable( tellFriendTemplate.Subject, product );
            bodyText = ReplaceTellFriendTextVariable( tellFriendTemplate.Body, product );
        }

        public static void ReplaceTellFriendPromotionText(
            PromotionGroup group, out string subjectText, out string bodyText )
        {
            EmailTemplateDetail tellFriendTemplate = GetEmailTemplateDetail( "Promotion Tell A Friend" );

            subjectText = ReplaceTellFriendPromotionTextVariable( tellFriendTemplate.Subject, group );
            bodyText = ReplaceTellFriendPromotionTextVariable( tellFriendTemplate.Body, group );
        }

        public static void ReplaceRMARequisitionText( Rma rma, out string subjectText, out string bodyText )
        {
            EmailTemplateDetail rmaRequisitionTemplate = GetEmailTemplateDetail( "RMA Requisition" );

            subjectText = ReplaceRMARequisitionTextVariable( rmaRequisitionTemplate.Subject, rma );
            bodyText = ReplaceRMARequisitionTextVariable( rmaRequisitionTemplate.Body, rma );
        }

        public static void ReplaceRMAApprovalText( Rma rma, out string subjectText, out string bodyText )
        {
            EmailTemplateDetail rmaRequisitionTemplate = GetEmailTemplateDetail( "RMA Approval" );

            subjectText = ReplaceRMAApprovalTextVariable( rmaRequisitionTemplate.Subject, rma );
            bodyText = ReplaceRMAApprovalTextVariable( rmaRequisitionTemplate.Body, rma );
        }

        public static void ReplaceRMARejectedText( Rma rma, out string subjectText, out string bodyText )
        {
            EmailTemplateDetail rmaRequisitionTemplate = GetEmailTemplateDetail( "RMA Rejected" );

            subjectText = ReplaceRMARejectedTextVariable( rmaRequisitionTemplate.Subject, rma );
            bodyText = ReplaceRMARejectedTextVariable( rmaRequisitionTemplate.Body, rma );
        }

        /// <summary>
        /// Works like ReplaceDownloadFileLinkText: it returns false with empty outputs when neither
        /// part contains [SubscriptionLevel], and true once both are filled.
        /// </summary>
        public static bool ReplaceSubscriptionContentLinkText( string orderID, string subscriptionLevel, string storeID,
            out string subjectText, out string bodyText )
        {
            EmailTemplateDetail subscriptionContentLinkTemplate = GetEmailTemplateDetail( "Subscription Content Link", storeID );

            subjectText = "";
            bodyText = "";

            // The order lookup inside the replacer runs only on this path, once for the subject
            // and once for the body.
            if ( subscriptionContentLinkTemplate.Subject.Contains( "[SubscriptionLevel]" ) || subscriptionContentLinkTemplate.Body.Contains( "[SubscriptionLevel]" ) )
            {
                subjectText = ReplaceSubscriptionContentTextVariable( subscriptionContentLinkTemplate.Subject, orderID, subscriptionLevel );
                bodyText = ReplaceSubscriptionContentTextVariable( subscriptionContentLinkTemplate.Body, orderID, subscriptionLevel );

                return true;
            }
            else
                return false;
        }
    }
}
