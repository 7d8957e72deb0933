using System;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;
using Torvalio.Domain.Returns;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Users;
using Torvalio.WebUI;
using Xunit;

namespace Torvalio.Tests
{
    public class WishListAndReturnTests
    {
        public WishListAndReturnTests()
        {
            // These tests use HttpContext.Current, which needs a request set up first.
            Storefront.BeginRequest();
        }

        [Fact]
        public void SignedInCustomersWishListIsSavedAndReadBack()
        {
            Customer customer = Storefront.SaveCustomer();
            Roles.AddUserToRole( customer.UserName, "Customers" );
            // Signing the customer in makes StoreContext.WishList resolve to that customer's list.
            HttpContext.Current.User = new GenericPrincipal( new GenericIdentity( customer.UserName, "Forms" ), new string[ 0 ] );
            Product pen = Storefront.SaveProduct( Storefront.Unique( "Pen" ), 4, 10, 0, "0" );

            WishList wishList = StoreContext.WishList;
            Cart cart = wishList.Cart;
            cart.AddItem( Storefront.Reload( pen ), 3 );
            // Without this save, the second read would not find the item.
            DataAccessContext.CartRepository.UpdateWhole( cart );

            // Matching IDs show the same list is returned, not a new one.
            WishList read = StoreContext.WishList;
            Assert.Equal( wishList.WishListID, read.WishListID );
            Assert.Equal( customer.CustomerID, read.CustomerID );
            Assert.Equal( new[] { pen.ProductID }, read.Cart.CartItems.Select( i => i.ProductID ) );
            Assert.Equal( 3, read.Cart.CartItems[ 0 ].Quantity );
        }

        [Fact]
        public void ReturnRequestIsSavedWithItsActionAndReadBack()
        {
            Customer customer = Storefront.SaveCustomer();
            RmaAction refund = new RmaAction();
            refund.Name = Storefront.Unique( "Refund" );
            refund.IsEnabled = true;
            // Save returns the stored action, whose ID the return request needs.
            refund = DataAccessContext.RmaActionRepository.Save( refund );
            Rma rma = new Rma();
            rma.CustomerID = customer.CustomerID;
            rma.StoreID = Store.RegularStoreID;
            rma.OrderID = "7";
            rma.ProductName = "Pen";
            rma.Quantity = 2;
            rma.ReturnReason = "Broken";
            rma.RmaActionID = refund.RmaActionID;
            // The status is stored as the enum's name, so it reads back as "New".
            rma.RequestStatus = Rma.RmaStatus.New.ToString();
            rma.RmaNote = "Cracked cap";
            rma = DataAccessContext.RmaRepository.Save( rma );

            Rma read = DataAccessContext.RmaRepository.GetOne( rma.RmaID );
            int count;
            Assert.Equal( new[] { "7", "Pen", "Broken", "Cracked cap", "New" },
                new[] { read.OrderID, read.ProductName, read.ReturnReason, read.RmaNote, read.RequestStatus } );
            Assert.Equal( 2, read.Quantity );
            Assert.Equal( refund.Name, read.GetRmaAction.Name );
            Assert.Equal( customer.UserName, read.GetCustomer.UserName );
            // The customer is new, so a search by store and customer should find only this
            // request.
            Assert.Equal( new[] { rma.RmaID }, DataAccessContext.RmaRepository.SearchRma( "RmaID", new SearchFilter(),
                Store.RegularStoreID, customer.CustomerID, out count ).Select( r => r.RmaID ) );
            // The action was saved enabled, so the ShowTrue filter must include it.
            Assert.Contains( refund.RmaActionID, DataAccessContext.RmaActionRepository.GetAll( BoolFilter.ShowTrue ).Select( a => a.RmaActionID ) );
        }
    }
}
