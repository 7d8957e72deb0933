/*
 * An offline payment method whose name is always "Bank Transfer".
 */
using Torvalio;

namespace Torvalio.Domain.Payments.BankTransfer
{
    public class BankTransferPaymentMethod : OfflinePaymentMethod
    {
		public override string Name
		{
			get {
				return "Bank Transfer";
			}
		}
    }

}
