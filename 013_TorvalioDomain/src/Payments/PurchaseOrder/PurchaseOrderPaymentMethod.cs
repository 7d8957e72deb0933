/*
 * An offline payment method whose Name is always the fixed text "Purchase Order"; everything else
 * comes from the base classes.
 */
namespace Torvalio.Domain.Payments.PurchaseOrder
{
    /// <summary>
    /// Summary description for PurchaseOrderPaymentMethod.
    /// </summary>
    
    public class PurchaseOrderPaymentMethod : OfflinePaymentMethod
    {
        #region Constructor

        public PurchaseOrderPaymentMethod()
        {
        }

        #endregion

        #region Public Properties

        public override string Name
        {
            get { return "Purchase Order"; }
        }

        #endregion
    }
}
