// Stand-in for the eBay SDK (eBay.Service.*), which talks to eBay's servers and can't be had here.
// The SDK's typed collections that the shop fills and reads.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace eBay.Service.Core.Soap
{
    /// <summary>
    /// Common base of the stand-in collections: an ordered list with AddRange, as the SDK's
    /// collections have.
    /// </summary>
    public class StandInCollection<T> : Collection<T>
    {
        public void AddRange( IEnumerable<T> items )
        {
            foreach ( T item in items )
                Add( item );
        }
    }

    public class StringCollection : StandInCollection<string> { }

    public class ShippingServiceOptionsTypeCollection : StandInCollection<ShippingServiceOptionsType> { }

    public class InternationalShippingServiceOptionsTypeCollection : StandInCollection<InternationalShippingServiceOptionsType> { }

    public class BuyerPaymentMethodCodeTypeCollection : StandInCollection<BuyerPaymentMethodCodeType> { }

    public class ListingEnhancementsCodeTypeCollection : StandInCollection<ListingEnhancementsCodeType> { }

    public class DetailLevelCodeTypeCollection : StandInCollection<DetailLevelCodeType> { }

    public class FeeTypeCollection : StandInCollection<FeeType> { }

    public class ErrorTypeCollection : StandInCollection<ErrorType> { }

    public class CategoryTypeCollection : StandInCollection<CategoryType> { }

    public class CategoryFeatureTypeCollection : StandInCollection<CategoryFeatureType> { }

    public class ConditionTypeCollection : StandInCollection<ConditionType> { }

    public class OrderTypeCollection : StandInCollection<OrderType> { }

    public class TransactionTypeCollection : StandInCollection<TransactionType> { }
}
