/*
 * Runs the PayPal Express Checkout NVP calls for a checkout. ProcessPostLoginDetails runs first
 * with the token PayPal returns. It calls GetExpressCheckoutDetails, saves the token and payer ID
 * into the checkout's CustomParameters, and fills the billing address, shipping address and email
 * from the reply. ProcessPayment later reads those two parameters to send DoExpressCheckoutPayment
 * for the amount. GetErrorMessage formats errors from the last details reply kept by this
 * instance.
 */
using System;
using com.paypal.sdk.services;
using com.paypal.sdk.util;
using Torvalio.Base.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Configurations;

namespace Torvalio.Domain.Payments.PayPalProExpress
{
    public class PayPalProExpressPaymentMethod : AnonymousPaymentMethod
    {
        /// <summary>
        /// The last decoded GetExpressCheckoutDetails reply; it stays null until
        /// ProcessPostLoginDetails has run on this instance.
        /// </summary>
        private NVPCodec _decoder;

        public PayPalProExpressPaymentMethod()
        {
        }

        public override string Name
        {
            get { return PaymentOption.PayPalProExpress; }
        }

        public override bool ProcessPayment( decimal amount, string currency, CheckoutDetails checkout, out ProcessPaymentResult result )
        {
            NVPCallerServices caller = PayPalProExpressUtilities.Instance.PayPalAPIInitialize();
            NVPCodec encoder = new NVPCodec();
            encoder["METHOD"] = "DoExpressCheckoutPayment";
            // Both custom parameters must already have been set by ProcessPostLoginDetails on the
            // same CheckoutDetails.
            encoder["TOKEN"] = checkout.CustomParameters["PayPalProExpressTokenID"].ToString();
            encoder["PAYERID"] = checkout.CustomParameters["PayPalProExpressPayerID"].ToString();
            encoder["VERSION"] = "65.0";
            encoder["PAYMENTACTION"] = PayPalProExpressUtilities.PaymentType;
            encoder["CURRENCYCODE"] = currency;
            // Sent with two decimals, e.g. 12.5 becomes "12.50".
            encoder["AMT"] = amount.ToString( "f2" );

            string requestString = encoder.Encode();
            string response = caller.Call( requestString );

            NVPCodec decoder = new NVPCodec();
            decoder.Decode( response );
            string ack;

            ack = decoder["ACK"];

            // Only "Success" and "SuccessWithWarning" count as paid. A missing or other ACK
            // returns false with the formatted error and empty transaction and response fields.
            if( ack != null && ( ack == "Success" || ack == "SuccessWithWarning" ) )
            {
                // The transaction ID and the raw response text are kept on success.
                result = new ProcessPaymentResult( decoder["TRANSACTIONID"], String.Empty, response );
                return true;
            }
            else
            {
                result = new ProcessPaymentResult( String.Empty, PayPalProExpressUtilities.GetErrorMessage( decoder ), String.Empty );
                return false;
            }
        }

        public bool ProcessPostLoginDetails( string token, CheckoutDetails checkoutDetails )
        {
            NVPCallerServices caller = PayPalProExpressUtilities.Instance.PayPalAPIInitialize();
            NVPCodec encoder = new NVPCodec();
            encoder["METHOD"] = "GetExpressCheckoutDetails";
            encoder["TOKEN"] = token;

            // The token is saved before the call, so it stays on the checkout details even when
            // the call fails.
            checkoutDetails.CustomParameters["PayPalProExpressTokenID"] = token;

            string requestString = encoder.Encode();
            string response = caller.Call( requestString );

            NVPCodec decoder = new NVPCodec();
            decoder.Decode( response );
            // Kept so that GetErrorMessage can report a failure of this call afterwards.
            _decoder = decoder;

            string ack;
            ack = decoder["ACK"];

            // On failure, CustomParameters keeps the earlier payer ID and none of the address
            // fields are changed.
            if( ack != null && ( ack == "Success" || ack == "SuccessWithWarning" ) )
            {
                checkoutDetails.CustomParameters["PayPalProExpressPayerID"] = decoder["PAYERID"];

                // Billing and shipping addresses are both built from the same payer name and
                // ship-to fields of the reply.
                Address address = new Address(
                     decoder["FIRSTNAME"],
                     decoder["LASTNAME"],
                    String.Empty,
                     decoder["SHIPTOSTREET"],
                     String.Empty,
                     decoder["SHIPTOCITY"],
                     decoder["SHIPTOSTATE"],
                     decoder["SHIPTOZIP"],
                     decoder["SHIPTOCOUNTRYCODE"],
                     String.Empty,
                     String.Empty
                    );


                checkoutDetails.BillingAddress = address;
                checkoutDetails.Email = decoder["EMAIL"];

                Address shippingAddress = new Address(
                         decoder["FIRSTNAME"],
                         decoder["LASTNAME"],
                         String.Empty,
                         decoder["SHIPTOSTREET"],
                         String.Empty,
                         decoder["SHIPTOCITY"],
                         decoder["SHIPTOSTATE"],
                         decoder["SHIPTOZIP"],
                         decoder["SHIPTOCOUNTRYCODE"],
                         String.Empty,
                         String.Empty
                        );

                checkoutDetails.ShippingAddress = new ShippingAddress( shippingAddress, false );

                return true;
            }
            else
            {
                return false;
            }
        }

        public string GetErrorMessage()
        {
            return PayPalProExpressUtilities.GetErrorMessage( _decoder );
        }
    }
}
