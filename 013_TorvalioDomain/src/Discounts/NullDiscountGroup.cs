/*
 * Shared null-object discount group that reports IsNull and returns a zero discount for any
 * quantity and subtotal, without selecting or loading rules.
 */
using System.Xml.Serialization;

using Torvalio.Base.Domain;

namespace Torvalio.Domain.Discounts
{
    public class NullDiscountGroup : DiscountGroup
    {
        /// <summary>
        /// Created once and shared by every caller through Instance.
        /// </summary>
        private static DiscountGroup _instance = new NullDiscountGroup();

        public static DiscountGroup Instance
        {
            get
            {
                return _instance;
            }
        }

        public override bool IsNull
        {
            get
            {
                return true;
            }
        }

        #region DiscountGroup Members

        public override decimal GetDiscount( int quantity, decimal subtotal )
        {
            return 0;
        }

        #endregion
    }
}
