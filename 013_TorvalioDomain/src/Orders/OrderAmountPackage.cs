/*
 * Represents order money as immutable values: OrderAmount carries seven components, readable only
 * through getters. Its nested Factory gathers components through chained calls, and Create
 * produces the value, leaving any component that was not set at zero. Add combines two amounts
 * component by component, and Total derives the payable sum. OrderAmountPackage groups the amount
 * charged at checkout with the regular and trial amounts for recurring billing.
 */
using Torvalio;
using Torvalio.Domain.Payments;
using Torvalio.Domain.Orders;

namespace Torvalio.Domain.Orders
{
    public class OrderAmount
    {
        private decimal _subtotal;
        private decimal _discount;
        private decimal _pointDiscount;
        private decimal _shippingCost;
        private decimal _handlingFee;
        private decimal _tax;
        private decimal _giftCertificate;

        /// <summary>
        /// Each With method stores one component and returns the same factory, so calls chain. A
        /// factory keeps its values, so a later Create on the same instance reuses everything set
        /// before.
        /// </summary>
        public class Factory
        {
            private decimal _subtotal;
            private decimal _discount;
            private decimal _pointDiscount;
            private decimal _shippingCost;
            private decimal _handlingFee;
            private decimal _tax;
            private decimal _giftCertificate;

            public Factory WithSubtotal( decimal value )
            {
                _subtotal = value;
                return this;
            }

            public Factory WithDiscount( decimal value )
            {
                _discount = value;
                return this;
            }

            public Factory WithPointDiscount( decimal value )
            {
                _pointDiscount = value;
                return this;
            }

            public Factory WithShippingCost( decimal value )
            {
                _shippingCost = value;
                return this;
            }

            public Factory WithHandlingFee( decimal value )
            {
                _handlingFee = value;
                return this;
            }

            public Factory WithTax( decimal value )
            {
                _tax = value;
                return this;
            }

            public Factory WithGiftCertificate( decimal value )
            {
                _giftCertificate = value;
                return this;
            }

            public OrderAmount Create()
            {
                return new OrderAmount( _subtotal, _discount, _pointDiscount, _shippingCost, _handlingFee, _tax, _giftCertificate );
            }
        }

        public static Factory GetFactory()
        {
            return new Factory();
        }

        /// <summary>
        /// Leaves every component at zero, so Total is 0.
        /// </summary>
        public OrderAmount()
        {
        }

        public OrderAmount(
            decimal subtotal,
            decimal discount,
            decimal pointDiscount,
            decimal shippingCost, 
            decimal handlingFee,
            decimal tax,
            decimal giftCertificate)
	    {
            _subtotal = subtotal;
            _discount = discount;
            _pointDiscount = pointDiscount;
            _shippingCost = shippingCost;
            _handlingFee = handlingFee;
            _tax = tax;
            _giftCertificate = giftCertificate;
	    }

        public decimal Subtotal
        {
            get { return _subtotal; }
        }

        public decimal Discount
        {
            get { return _discount; }
        }

        public decimal PointDiscount
        {
            get { return _pointDiscount; }
        }

        public decimal ShippingCost
        {
            get { return _shippingCost; }
        }

        public decimal HandlingFee
        {
            get { return _handlingFee; }
        }

        public decimal Tax
        {
            get { return _tax; }
        }

        public decimal GiftCertificate
        {
            get { return _giftCertificate; }
        }

        public decimal Total
        {
            get
            {
                // Adds shipping, handling and tax, subtracts the coupon, point and gift
                // certificate reductions, and clamps at zero. For example, 80 − 10 − 5 + 12 + 3 +
                // 6 − 20 = 66; with a gift certificate of 100 instead of 20 the result is −14,
                // returned as 0.
                decimal total = _subtotal - _discount - _pointDiscount + _shippingCost + _handlingFee + _tax - _giftCertificate;
                if (total < 0)
                    total = 0;
                return total;
            }
        }

        /// <summary>
        /// Returns a new amount and leaves both inputs unchanged. Components are summed before any
        /// clamping, so the Total of the sum can differ from the sum of the Totals when one side
        /// was clamped. For example, subtotals 10 and 5 give 15, and discounts 2 and 1 give 3. A
        /// null rhs throws when its first property is read.
        /// </summary>
        public OrderAmount Add( OrderAmount rhs )
        {
            return GetFactory().WithSubtotal( Subtotal + rhs.Subtotal ).
                WithDiscount( Discount + rhs.Discount ).
                WithPointDiscount( PointDiscount + rhs.PointDiscount ).
                WithShippingCost( ShippingCost + rhs.ShippingCost ).
                WithHandlingFee( HandlingFee + rhs.HandlingFee ).
                WithTax( Tax + rhs.Tax ).
                WithGiftCertificate( GiftCertificate + rhs.GiftCertificate ).
                Create();
        }
    }

    /// <summary>
    /// Stores the three references exactly as given, including null, and exposes them read-only.
    /// </summary>
    public class OrderAmountPackage
    {
        private OrderAmount _checkoutAmount;
        private OrderAmount _recurringRegularAmount;
        private OrderAmount _recurringTrialAmount;

        public OrderAmountPackage(
            OrderAmount checkoutAmount,
            OrderAmount recurringRegularAmount,
            OrderAmount recurringTrialAmount
            )
        {
            _checkoutAmount = checkoutAmount;
            _recurringRegularAmount = recurringRegularAmount;
            _recurringTrialAmount = recurringTrialAmount;
        }

        public OrderAmount CheckoutAmount
        {
            get { return _checkoutAmount; }
        }

        public OrderAmount RecurringRegularAmount
        {
            get { return _recurringRegularAmount; }
        }

        public OrderAmount RecurringTrialAmount
        {
            get { return _recurringTrialAmount; }
        }
    }
}
