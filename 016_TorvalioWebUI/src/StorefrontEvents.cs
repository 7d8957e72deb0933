/*
 * Lets storefront code announce that the shopper's culture or currency has changed. The two
 * EventArgs classes carry the new culture ID or currency code. StorefrontEvents exposes one event
 * for each, raised through its On methods. NullInstance returns one shared object, created on
 * first access and reused afterwards, on which publishers and subscribers can meet.
 */
using System;

namespace Torvalio.WebUI
{
    public class CultureEventArgs : EventArgs
    {
        private string _cultureID;

        public string CultureID
        {
            get
            {
                return _cultureID;
            }
        }

        public CultureEventArgs( string cultureID )
        {
            _cultureID = cultureID;
        }
    }

    public class CurrencyEventArgs : EventArgs
    {
        private string _currencyCode;

        public string CurrencyCode
        {
            get
            {
                return _currencyCode;
            }
        }

        public CurrencyEventArgs( string currencyCode )
        {
            _currencyCode = currencyCode;
        }
    }

    public class StorefrontEvents
    {
        public delegate void CultureEventHandler( object sender, CultureEventArgs e );
        public delegate void CurrencyEventHandler( object sender, CurrencyEventArgs e );

        private static StorefrontEvents _nullInstance;

        public event CultureEventHandler StoreCultureChanged;
        public event CurrencyEventHandler StoreCurrencyChanged;

        public static StorefrontEvents NullInstance
        {
            get
            {
                if ( _nullInstance == null )
                    _nullInstance = new StorefrontEvents();

                return _nullInstance;
            }
        }

        /// <summary>
        /// Raising with no subscribers does nothing; attached handlers run synchronously on the
        /// caller's thread in the order they were added.
        /// </summary>
        public void OnStoreCultureChanged( object sender, CultureEventArgs e )
        {
            if ( StoreCultureChanged != null )
                StoreCultureChanged( sender, e );
        }

        public void OnStoreCurrencyChanged( object sender, CurrencyEventArgs e )
        {
            if ( StoreCurrencyChanged != null )
                StoreCurrencyChanged( sender, e );
        }
    }
}
