/*
 * Produces the Google Analytics script snippets a storefront page writes out: a page-tracking
 * snippet for each page and a transaction snippet that reports an order and its items. Both return
 * an empty string when tracking is off or not set up, or when the request came from a loopback
 * address, so pages can write the result without checking. The transaction snippet reads the
 * order, its items and each item's category path from the repositories, then builds the classic
 * ga.js pageTracker calls.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Text.RegularExpressions;
using System.Data;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.Domain.Users;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Stores;
using Torvalio.WebUI;
using Torvalio.WebUI.Users;

namespace Torvalio
{
    public static class GoogleAnalyticUtilities
    {
        /// <summary>
        /// Zero becomes "0"; other values use the current culture's n2 format, e.g. 1234.5 gives
        /// "1,234.50" under en-US.
        /// </summary>
        private static string FormatNumber( decimal num )
        {
            if (num == 0)
                return "0";
            else
                return string.Format( "{0:n2}", num ).ToString();
        }

        /// <summary>
        /// Takes the product's first category ID and returns that category's full path in the
        /// store-context culture; the product is read with the null store's ID, not the current
        /// store's.
        /// </summary>
        private static string GetCategoryName( string productID )
        {
            Product product = DataAccessContext.ProductRepository.GetOne(
                StoreContext.Culture, productID, Store.Null.StoreID );

            string categoryID = product.CategoryIDs[0];
            Category category = DataAccessContext.CategoryRepository.GetOne(
                StoreContext.Culture, categoryID );

            return category.CreateFullCategoryPath();
        }

        /// <summary>
        /// Register script to track your Website
        /// </summary>
        public static string RegisterTrackingScript()
        {
            // The tracking settings are read for the current store, so each store can have its own
            // account or custom code.
            Store store = StoreContext.CurrentStore;
            string script = string.Empty;

            if ( DataAccessContext.Configurations.GetBoolValue( "GoogleAnalyticsEnabled", store )
                && !HttpContext.Current.Request.Url.IsLoopback )
            {
                // With custom code off, the standard asynchronous snippet is built around the
                // account ID; with it on, the stored code is returned exactly as stored.
                if ( !DataAccessContext.Configurations.GetBoolValue( "GoogleAnalyticsCustomCodeEnabled", store ) )
                {
                    string account = DataAccessContext.Configurations.GetValueNoThrow( "GoogleAnalyticsAccount", store );

                    if ( !String.IsNullOrEmpty( account ) )
                    {
                        script = @"<script type=""text/javascript"">var _gaq = _gaq || [];" +
                            "_gaq.push(['_setAccount', '" + account + "']);" +
                            "_gaq.push(['_trackPageview']);" +
                            "(function() {var ga = document.createElement('script'); ga.type = 'text/javascript'; ga.async = true;" +
                            "ga.src = ('https:' == document.location.protocol ? 'https://ssl' : 'http://www') + '.google-analytics.com/ga.js';" +
                            "var s = document.getElementsByTagName('script')[0]; s.parentNode.insertBefore(ga, s);})();</script>";
                    }
                }
                else
                {
                    string trackCode = DataAccessContext.Configurations.GetValueNoThrow( "GoogleAnalyticsCustomCode", store );

                    if ( !String.IsNullOrEmpty( trackCode ) )
                    {
                        script = trackCode;
                    }
                }
            }

            return script;

        }

        /// <summary>
        /// Matches only the literal &lt;br&gt; in any letter case, so &lt;br/&gt; and &lt;br /&gt;
        /// are left as they are.
        /// </summary>
        private static string RepalceBRTag( string str )
        {
            Regex regex = new Regex( "<br>", RegexOptions.IgnoreCase );
            return regex.Replace( str, "\n" );
        }

        /// <summary>
        /// Register script to track conversions for your online shopping cart.
        /// </summary>
        public static string RegisterTransactionScript( string orderID )
        {
            // Unlike the page snippet, these settings are read without a store argument.
            string account = DataAccessContext.Configurations.GetValue( "GoogleAnalyticsAccount" );

            string script = string.Empty;

            // An order ID of "0" produces no script, like a missing account or disabled tracking.
            if ( !String.IsNullOrEmpty( account ) &&
                DataAccessContext.Configurations.GetBoolValue( "GoogleAnalyticsEnabled" ) &&
                !HttpContext.Current.Request.Url.IsLoopback &&
                orderID != "0" )
            {
                Order order = DataAccessContext.OrderRepository.GetOne( orderID );
                IList<OrderItem> items = DataAccessContext.OrderItemRepository.GetByOrderID( orderID );

                string addItemScript = string.Empty;
                // One _addItem call per order line, in repository order, each tied to the order
                // ID; unit price and quantity are written with ToString, so they follow the
                // current culture.
                for ( int i = 0; i < items.Count; i++ )
                {
                    OrderItem item = items[i];

                    addItemScript = addItemScript +
                        "pageTracker._addItem(\"" +
                        HttpUtility.JavaScriptStringEncode( orderID ) + "\", \"" +
                        HttpUtility.JavaScriptStringEncode( item.Sku ) + "\", \"" +
                        HttpUtility.JavaScriptStringEncode( RepalceBRTag( item.Name ) ) + "\", \"" +
                        HttpUtility.JavaScriptStringEncode( GetCategoryName( item.ProductID ) ) + "\", \"" +
                        item.UnitPrice.ToString() + "\", \"" +
                        item.Quantity.ToString() + "\" );";
                }

                // The first block loads ga.js with document.write so that _gat exists when the
                // second block runs. Within that block, _addTrans declares the transaction before
                // the _addItem lines, and _trackTrans sends everything last.
                script =
                    @"<script type=""text/javascript"">var gaJsHost = ((""https:"" == document.location.protocol) ? ""https://ssl."" : ""http://www."");" +
                    "document.write(unescape(\"%3Cscript src='\" + gaJsHost + \"google-analytics.com/ga.js'" +
                    "type='text/javascript'%3E%3C/script%3E\"));</script>" +
                    "<script type=\"text/javascript\">" +
                    "var pageTracker = _gat._getTracker(\"" + HttpUtility.JavaScriptStringEncode( account ) + "\");" +
                    "pageTracker._initData();" +
                    "pageTracker._trackPageview();" +
                    "pageTracker._addTrans( " +
                    "\"" + HttpUtility.JavaScriptStringEncode( orderID ) + "\", " +
                    "\"" + HttpUtility.JavaScriptStringEncode( order.Billing.FirstName + " " + order.Billing.LastName ) + "\", " +
                    "\"" + FormatNumber( order.Total ) + "\", " +
                    "\"" + FormatNumber( order.Tax ) + "\", " +
                    "\"" + FormatNumber( order.ShippingCost ) + "\", " +
                    "\"" + HttpUtility.JavaScriptStringEncode( order.Shipping.City ) + "\", " +
                    "\"" + HttpUtility.JavaScriptStringEncode( order.Shipping.State ) + "\", " +
                    "\"" + HttpUtility.JavaScriptStringEncode( AddressUtilities.GetOnlyCountryNameByCountryCode( order.Shipping.Country ) ) + "\");" +
                    addItemScript +
                    "pageTracker._trackTrans();</script>";
            }

            return script;
        }
    }
}
