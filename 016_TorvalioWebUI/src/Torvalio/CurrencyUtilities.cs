/*
 * Provides store and base currency details. The store currency code lives in StoreContext. The
 * base currency code is kept in the application-wide HttpRuntime cache and, on a miss, taken from
 * the BaseWebsiteCurrency setting or else from the currency named "Dollars". Symbols, positions
 * and rates are read from the currency repository on each access. Setting either code clears the
 * cached base currency entries.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using Torvalio.WebAppLib;
using Torvalio.Domain;
using Torvalio.WebUI;

namespace Torvalio
{
    /// <summary>
    /// Helper class for Currency and conversion information.
    /// </summary>
    public static class CurrencyUtilities
    {
        private const string CurrencyName = "Dollars";

        /// <summary>
        /// Computed once and kept for the life of the application domain. Nothing here resets it,
        /// so ClearCache does not change it.
        /// </summary>
        private static string _defaultCode;

        private static HttpSessionState Session
        {
            get
            {
                return HttpContext.Current.Session;
            }
        }

        private static bool IsDisplayCodeExist( string currencyCode )
        {
            Currency item = DataAccessContext.CurrencyRepository.GetOne( currencyCode );
            // An unknown code is detected by comparing with the Currency.Null object.
            if ( item == Currency.Null )
                return false;
            else
                return true;
        }

        private static string DefaultCurrencyCode
        {
            get
            {
                if ( _defaultCode == null )
                {
                    if ( WebAppLib.SystemConfig.ContainsKey( "BaseWebsiteCurrency" ) )
                        _defaultCode = DataAccessContext.Configurations.GetValue( "BaseWebsiteCurrency" );
                    else
                        _defaultCode = DataAccessContext.CurrencyRepository.GetCodeByName( CurrencyName );
                }

                return _defaultCode;
            }
        }

        private static void RefreshBaseCurrency()
        {
            HttpRuntime.Cache.Remove( "BaseCurrencyCode" );
            HttpRuntime.Cache.Remove( "BaseCurrencySymbol" );
        }

        /// <summary>
        /// Gets or sets the culture of the current store.
        /// </summary>
        public static string StoreCurrencyCode
        {
            get
            {
                return StoreContext.StoreCurrencyCode;
            }
            set
            {
                // Changing the store currency also clears the cached base code. The next
                // BaseCurrencyCode read then falls back to DefaultCurrencyCode, even if a
                // different base code was set earlier.
                StoreContext.StoreCurrencyCode = value;
                ClearCache();
            }
        }

        public static string StoreCurrencySymbol
        {
            get
            {
                Currency curr = DataAccessContext.CurrencyRepository.GetOne( StoreCurrencyCode );
                return curr.CurrencySymbol;
            }
        }

        public static double StoreConversionRate
        {
            get
            {
                Currency curr = DataAccessContext.CurrencyRepository.GetOne( StoreCurrencyCode );
                return curr.ConversionRate;
            }
        }

        public static string BaseCurrencyCode
        {
            get
            {
                object result = HttpRuntime.Cache["BaseCurrencyCode"];
                if ( result == null )
                {
                    result = DefaultCurrencyCode;
                    HttpRuntime.Cache["BaseCurrencyCode"] = result;
                }
                return result.ToString();
            }
            set
            {
                // The cache is cleared before the new value is stored, so the value just set
                // survives.
                ClearCache();
                HttpRuntime.Cache["BaseCurrencyCode"] = value;
            }
        }

        public static string BaseCurrencySymbol
        {
            get
            {
                Currency curr = DataAccessContext.CurrencyRepository.GetOne( BaseCurrencyCode );
                return curr.CurrencySymbol;
            }
        }

        public static string BaseCurrencyPosition
        {
            get
            {
                Currency curr = DataAccessContext.CurrencyRepository.GetOne( BaseCurrencyCode );
                return curr.CurrencyPosition;
            }
        }

        public static void ClearCache()
        {
            RefreshBaseCurrency();
        }

        public static bool IsWarningPaymentCurrency( string paymentGatewayCurrency )
        {
            Currency item;

            // A missing gateway currency never triggers a warning, and no lookup is made.
            if ( String.IsNullOrEmpty( paymentGatewayCurrency ) )
            {
                return false;
            }
            else
            {
                item = DataAccessContext.CurrencyRepository.GetOne( paymentGatewayCurrency );
                // Any conversion rate other than exactly 1.0 returns true. For example, a rate of
                // 0.92 returns true and 1.0 returns false.
                if ( item.ConversionRate != 1.0D )
                    return true;
                else
                    return false;
            }
        }
    }
}
