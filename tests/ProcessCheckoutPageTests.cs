using System.Collections.Generic;
using Torvalio.Deluxe.Domain.CustomerReward;
using Torvalio.Deluxe.Domain.GiftRegistry;
using Torvalio.Deluxe.Domain.Users;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Users;
using Torvalio.Shared.DataAccess;
using Torvalio.WebUI;
using Xunit;

namespace Torvalio.Tests
{
    /// <summary>
    /// What the checkout page (016 BaseProcessCheckoutPage) and the product list items call around an
    /// order: the gift registry's bought quantities, the redeemed points and the subscription level check.
    /// </summary>
    public class ProcessCheckoutPageTests
    {
        private static string Scalar( string sql, params string[] values )
        {
            // Each value goes in as a parameter, in order, rather than being spliced into the SQL
            // text.
            return DataAccess.ExecuteScalar( sql, System.Array.ConvertAll( values, v => DataAccess.CreateParameterString( v ) ) );
        }

        [Fact]
        public void OrderForAGiftRegistryAddsToItsItemsAndTakesTheRedeemedPoints()
        {
            Storefront.BeginRequest();
            // The registry ID 5 matches the "5" given to SetGiftRegistryID, and HasQuantity starts
            // at 1.
            DataAccess.ExecuteNonQuery( "INSERT INTO GiftRegistryItem ( GiftRegistryID, HasQuantity ) VALUES ( 5, 1 );" );
            // The highest ID is taken to be the row just inserted.
            string itemID = Scalar( "SELECT MAX( GiftRegistryItemID ) FROM GiftRegistryItem" );
            Cart cart = StoreContext.ShoppingCart;
            cart.AddItem( Storefront.Reload( Storefront.SaveProduct( Storefront.Unique( "Gift" ), 5, 10, 0, "0" ) ), 3 );
            CheckoutDetails checkout = StoreContext.CheckoutDetails;
            checkout.SetGiftRegistryID( "5" );
            // Without this mapping the cart item is not tied to the registry item, and HasQuantity
            // stays at 1.
            checkout.CartItemIDToGiftRegistryIDMap[ cart.CartItems[ 0 ].CartItemID ] = itemID;
            // The redeemed points are recorded against the customer and order passed to
            // UpdateRedeemPoint.
            checkout.RedeemPoint = 30;
            Customer customer = Storefront.SaveCustomer();
            Order order = new Order();
            // The order is never saved; its ID only has to match the OrderID in the points query
            // below.
            order.OrderID = "77";

            GiftRegistry.UpdateGiftRegistryQuantity( cart, checkout );
            CustomerRewardPoint.UpdateRedeemPoint( checkout, customer, order );

            // 1 held plus 3 bought in the cart gives 4.
            Assert.Equal( "4", Scalar( "SELECT HasQuantity FROM GiftRegistryItem WHERE GiftRegistryItemID = @ID", itemID ) );
            // 30 redeemed points are stored as one negative entry of -30.
            Assert.Equal( "-30", Scalar( "SELECT SUM( Point ) FROM CustomerRewardPoint WHERE CustomerID = @ID AND OrderID = '77'", customer.CustomerID ) );
        }

        [Fact]
        public void SubscriptionOfAHigherActiveLevelIsFound()
        {
            Storefront.BeginRequest();
            // Level is quoted as an identifier. Both rows come from one insert, so their IDs are
            // taken to be consecutive.
            DataAccess.ExecuteNonQuery( "INSERT INTO SubscriptionLevel ( `Level` ) VALUES ( 1 ), ( 2 );" );
            string high = Scalar( "SELECT MAX( SubscriptionLevelID ) FROM SubscriptionLevel" );
            // The lower level's ID is the higher one's minus 1.
            string low = ( int.Parse( high ) - 1 ).ToString();
            CustomerSubscription held = new CustomerSubscription();
            held.SubscriptionLevelID = high;
            held.IsActive = true;
            List<CustomerSubscription> subscriptions = new List<CustomerSubscription> { held };

            Assert.True( CustomerSubscription.IsContainsProductSubscriptionHigherLevel( low, subscriptions ) );
            // Holding the same level does not count as higher.
            Assert.False( CustomerSubscription.IsContainsProductSubscriptionHigherLevel( high, subscriptions ) );
            held.IsActive = false;
            // An inactive subscription is not counted, whatever its level.
            Assert.False( CustomerSubscription.IsContainsProductSubscriptionHigherLevel( low, subscriptions ) );
        }
    }
}
