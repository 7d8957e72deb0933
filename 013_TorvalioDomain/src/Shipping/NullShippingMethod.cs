/*
 * Supplies a do-nothing shipping method built on the null shipping option. It reports IsNull, an
 * ID of "0" and an empty name, and prices every cart at zero shipping and zero handling.
 */
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.Shipping
{
    public class NullShippingMethod : ShippingMethod
    {
        static NullShippingMethod _instance;

        private NullShippingMethod()
            : base( ShippingOption.Null )
        {

        }

        /// <summary>
        /// The private constructor leaves this getter as the only way to obtain the object. It is
        /// created on first access and the same object is returned afterwards.
        /// </summary>
        public static NullShippingMethod Instance
        {
            get
            {
                if ( _instance == null )
                    _instance = new NullShippingMethod();

                return _instance;
            }
        }

        public override bool IsNull
        {
            get { return true; }
        }

        public override string ShippingID
        {
            get { return "0"; }
        }

        public override string Name
        {
            get { return string.Empty; }
            // Assignments are discarded, so Name always reads as empty.
            set { }
        }

        public override decimal GetShippingCost( CartItemGroup cartItemGroup, WholesaleStatus wholesaleStatus, decimal discount )
        {
            return 0;
        }

        public override decimal GetHandlingFee( CartItemGroup cartItemGroup, WholesaleStatus wholesaleStatus )
        {
            return 0;
        }
    }
}
