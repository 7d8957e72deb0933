namespace Torvalio.Domain.Payments
{
    /// <summary>
    /// Summary description for OfflinePaymentMethod.
    /// </summary>
    
    public abstract class OfflinePaymentMethod : PaymentMethod
    {
        #region Constructor

        /// <summary>
        /// Base for payment methods settled outside checkout. It adds nothing to PaymentMethod.
        /// </summary>
        public OfflinePaymentMethod()
        {
        }

        #endregion
    }
}
