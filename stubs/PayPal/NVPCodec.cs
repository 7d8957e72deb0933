// Stand-in for the PayPal SDK's name-value codec (com.paypal.sdk.util.NVPCodec); the SDK is not
// served here. It writes and reads the text of PayPal's NVP API: URL-encoded name=value pairs
// joined by '&'. A name that is not there reads as null.
using System;
using System.Collections.Specialized;
using System.Text;
using System.Web;

namespace com.paypal.sdk.util
{
    public class NVPCodec : NameValueCollection
    {
        public string Encode()
        {
            StringBuilder text = new StringBuilder();
            foreach ( string name in AllKeys )
            {
                if ( text.Length > 0 )
                    text.Append( '&' );
                text.Append( HttpUtility.UrlEncode( name ) ).Append( '=' ).Append( HttpUtility.UrlEncode( this[ name ] ?? "" ) );
            }
            return text.ToString();
        }

        public void Decode( string text )
        {
            foreach ( string pair in ( text ?? "" ).Split( new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                int equals = pair.IndexOf( '=' );
                string name = equals < 0 ? pair : pair.Substring( 0, equals );
                string value = equals < 0 ? "" : pair.Substring( equals + 1 );
                this[ HttpUtility.UrlDecode( name ) ] = HttpUtility.UrlDecode( value );
            }
        }
    }
}
