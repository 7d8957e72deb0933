/*
 * Declares a gateway class with only an empty constructor.
 */
using com.paypal.sdk.services;
using Torvalio.Domain.Orders;

namespace Torvalio.Domain.Payments.PayPalProUS
{
    public class PayPalProUSGateway
    {
        public PayPalProUSGateway()
        {
        }
    }

}
