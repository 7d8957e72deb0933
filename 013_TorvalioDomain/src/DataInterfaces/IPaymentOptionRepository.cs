/*
 * Declares data access for payment options: fetching and listing them per culture with an enabled
 * filter, updating them, reading locales by name, and creating, listing and deleting their store
 * records.
 */
using System.Collections.Generic;
using Torvalio.Domain.Base;
using Torvalio.Domain.Payments;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IPaymentOptionRepository
    {
        PaymentOption Update( PaymentOption paymentMethod );
        PaymentOption GetOne( Culture culture, string name );
        IList<ILocale> GetLocales( string name );
        IList<PaymentOption> GetAll( Culture culture, BoolFilter isEnabled );
        IList<PaymentOption> GetShownPaymentList( Culture culture, BoolFilter isEnabled );
        IList<PaymentOption> GetButtonList( Culture culture, BoolFilter isEnabled );
        PaymentOptionStore CreatePaymentOptionStore( PaymentOptionStore poStore );
        /// <summary>
        /// Store records can be removed one at a time by store ID, or by name with the next member.
        /// </summary>
        void DeletePaymentOptionStore( string storeID );
        void DeletePaymentOptionStoreByName( string name );
        IList<PaymentOptionStore> GetAllPaymentOptionStore();
        IList<PaymentOptionStore> GetAllPaymentOptionStoreByName( string name );
    }
}
