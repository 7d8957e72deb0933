/*
 * Checks a cart subtotal against store maximum and minimum order amounts, reading flags and limits
 * from DataAccessContext.Configurations on every call. On the first limit that fails it returns
 * false with a header and a body made of bracketed text keys plus the limit formatted in the given
 * currency.
 */
using Torvalio;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.Orders
{
    public class OrderValidator
    {
        public bool ValidateSubtotal( Currency currency, WholesaleStatus wholesaleStatus,  Cart cart, out string errorHeader, out string errorBody )
        {
            errorHeader = string.Empty;
            errorBody = string.Empty;

            // The subtotal and limits are only read when at least one check is enabled; with both
            // disabled the method returns true with empty messages.
            if ( DataAccessContext.Configurations.GetBoolValue( "OrderMaximumEnabled" ) || DataAccessContext.Configurations.GetBoolValue( "OrderMinimumEnabled" ) )
            {
                decimal subtotal = cart.GetSubtotal( wholesaleStatus );
                decimal orderMaximumAmount = DataAccessContext.Configurations.GetDecimalValue( "OrderMaximumAmount" );
                decimal orderMinimumAmount = DataAccessContext.Configurations.GetDecimalValue( "OrderMinimumAmount" );

                // Limits are exclusive: with a maximum of 500 a subtotal of 500 passes and 500.01
                // fails. The maximum is checked first, so when both limits fail only the maximum
                // message is returned.
                if ( DataAccessContext.Configurations.GetBoolValue( "OrderMaximumEnabled" ) )
                    if ( subtotal > orderMaximumAmount )
                    {
                        errorHeader = "[$ErrorOrderAmountHeader]";
                        errorBody = string.Format(
                            "[$ErrorOrderAmountLimitMax] {0}",
                            currency.FormatPrice( orderMaximumAmount ) );

                        return false;
                    }
                
                if ( DataAccessContext.Configurations.GetBoolValue( "OrderMinimumEnabled" ) )
                    if ( subtotal < orderMinimumAmount )
                    {
                        errorHeader = "[$ErrorOrderAmountHeader]";
                        errorBody = string.Format(
                            "[$ErrorOrderAmountLimitMin] {0}",
                            currency.FormatPrice( orderMinimumAmount ) );

                        return false;
                    }
            }

            return true;
        }
    }
}
