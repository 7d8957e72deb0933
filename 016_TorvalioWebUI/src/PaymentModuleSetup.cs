/*
 * Forwards the ISystemSetup calls to a payment application initializer found by its
 * assembly-qualified type name through reflection. If the type cannot be loaded, each call does
 * nothing and IsPaymentModuleIntegrated is false.
 */
using System;
using Torvalio.Shared.Utilities;

namespace Torvalio.WebUI
{
    public class PaymentModuleSetup : ISystemSetup
    {
        ISystemSetup _paymentAppInitializer;

        private ISystemSetup PaymentAppInitializer
        {
            get
            {
                // Resolved lazily on first use. A failed lookup leaves the field null, so the type
                // is looked up again on the next access.
                if ( _paymentAppInitializer == null )
                {
                    Type initializerType = Type.GetType( "Torvalio.PaymentApp.WebUI.PaymentAppInitializer, Torvalio.PaymentApp.WebUI" );

                    if ( initializerType != null )
                    {
                        object obj = Activator.CreateInstance( initializerType );
                        // The cast throws InvalidCastException if the loaded type does not
                        // implement ISystemSetup.
                        _paymentAppInitializer = (ISystemSetup)obj;
                    }
                }
                return _paymentAppInitializer;
            }
        }

        public bool IsPaymentModuleIntegrated
        {
            get
            {
                return PaymentAppInitializer != null;
            }
        }

        public void ProcessApplicationStarted()
        {
            if ( PaymentAppInitializer != null )
                PaymentAppInitializer.ProcessApplicationStarted();
        }

        public void ProcessDatabaseConnected()
        {
            if ( PaymentAppInitializer != null )
                PaymentAppInitializer.ProcessDatabaseConnected();
        }

        public bool EncryptionKeyExists()
        {
            if ( PaymentAppInitializer != null )
                return PaymentAppInitializer.EncryptionKeyExists();
            // Without a payment module, this reports that the key exists, so the missing module is
            // not treated as a missing key.
            return true;
        }
    }
}
