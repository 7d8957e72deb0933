/*
 * Declares an empty class with only a default constructor.
 */
namespace Torvalio.Domain.Payments.PayPalProUS
{
    public class PayPalEncodingItem
    {
        public PayPalEncodingItem()
        {
            
        }
    }
}
