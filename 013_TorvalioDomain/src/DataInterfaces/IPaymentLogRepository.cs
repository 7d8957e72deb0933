/*
 * Defines only saving a PaymentLog and fetching one by string ID.
 */
using Torvalio.Domain.Payments;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IPaymentLogRepository
    {
        PaymentLog Save( PaymentLog paymentLog );
        PaymentLog GetOne( string paymentLogID );
    }
}
