using System;
using System.Security.Cryptography;
using System.Text;
using Torvalio.Shared.DataAccess;

namespace Torvalio.PaymentSignatureLib
{
    /// <summary>
    /// Signs a payment request so that the payment application can tell it came from this store:
    /// an HMAC-SHA256 of the token, amount and order ID under the store's secret key.
    /// </summary>
    public class PaymentSignatureServices
    {
        public string CreateKey( string paymentToken, string amount, string orderID )
        {
            byte[] key = Encoding.UTF8.GetBytes( DataAccessHelper.SecretKey ?? "" );
            using ( HMACSHA256 hmac = new HMACSHA256( key ) )
            {
                byte[] data = Encoding.UTF8.GetBytes( paymentToken + "|" + amount + "|" + orderID );
                return Convert.ToBase64String( hmac.ComputeHash( data ) );
            }
        }
    }
}
