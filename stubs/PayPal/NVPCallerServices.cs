// Stand-in for the PayPal SDK's NVP caller (com.paypal.sdk.services.NVPCallerServices), which posts
// to PayPal's API servers; the SDK is not served here and the stand-in reaches no network. It reads
// each request as PayPal's NVP API does (the credentials of its profile, the METHOD and the fields
// that method needs) and answers as a payment service that declines: ACK=Failure with the error in
// L_ERRORCODE0, L_SHORTMESSAGE0 and L_LONGMESSAGE0. Only a test's own call, setting ApprovingBuyer,
// makes it approve; no setting or key does.
using System;
using com.paypal.sdk.profiles;
using com.paypal.sdk.util;

namespace com.paypal.sdk.services
{
    public class NVPCallerServices
    {
        public IAPIProfile APIProfile { get; set; }

        /// <summary>
        /// The buyer who logs in at PayPal and approves every payment (FIRSTNAME, LASTNAME, EMAIL,
        /// PAYERID and the SHIPTO... fields). Null, as every process starts, declines every call.
        /// Only tests set it.
        /// </summary>
        public static NVPCodec ApprovingBuyer { get; set; }

        private static string[] RequiredFields( string method )
        {
            switch ( method )
            {
                case "GetExpressCheckoutDetails":
                    return new string[] { "TOKEN" };
                case "DoExpressCheckoutPayment":
                    return new string[] { "TOKEN", "PAYERID", "AMT" };
                case "ManageRecurringPaymentsProfileStatus":
                    return new string[] { "PROFILEID", "ACTION" };
                default:
                    return null;
            }
        }

        private static string Failure( string code, string shortMessage, string longMessage )
        {
            NVPCodec response = new NVPCodec();
            response[ "ACK" ] = "Failure";
            response[ "L_ERRORCODE0" ] = code;
            response[ "L_SHORTMESSAGE0" ] = shortMessage;
            response[ "L_LONGMESSAGE0" ] = longMessage;
            return response.Encode();
        }

        public string Call( string requestText )
        {
            NVPCodec request = new NVPCodec();
            request.Decode( requestText );
            string method = request[ "METHOD" ];

            if ( APIProfile == null || String.IsNullOrEmpty( APIProfile.APIUsername ) ||
                String.IsNullOrEmpty( APIProfile.APIPassword ) || String.IsNullOrEmpty( APIProfile.APISignature ) )
                return Failure( "10002", "Security error", "Security header is not valid" );
            string[] required = RequiredFields( method );
            if ( required == null )
                return Failure( "81002", "Unspecified Method", "Method " + method + " is not supported" );
            foreach ( string name in required )
            {
                if ( String.IsNullOrEmpty( request[ name ] ) )
                    return Failure( "81000", "Missing Parameter", "Required parameter missing: " + name );
            }
            NVPCodec buyer = ApprovingBuyer;
            if ( buyer == null )
                return Failure( "10417", "Transaction cannot complete.", "The buyer did not approve the payment." );

            NVPCodec response = new NVPCodec();
            response[ "ACK" ] = "Success";
            if ( method == "GetExpressCheckoutDetails" )
            {
                response[ "TOKEN" ] = request[ "TOKEN" ];
                response.Add( buyer );
            }
            else if ( method == "DoExpressCheckoutPayment" )
            {
                if ( request[ "PAYERID" ] != buyer[ "PAYERID" ] )
                    return Failure( "10406", "Transaction refused", "The PayerID value is invalid." );
                response[ "TOKEN" ] = request[ "TOKEN" ];
                response[ "TRANSACTIONID" ] = "TX" + Guid.NewGuid().ToString( "N" ).Substring( 0, 12 ).ToUpperInvariant();
                response[ "AMT" ] = request[ "AMT" ];
                response[ "CURRENCYCODE" ] = request[ "CURRENCYCODE" ];
                response[ "PAYMENTSTATUS" ] = "Completed";
            }
            else
            {
                response[ "PROFILEID" ] = request[ "PROFILEID" ];
            }
            return response.Encode();
        }
    }
}
