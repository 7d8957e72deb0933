using System;
using Torvalio.Deluxe.Domain.EBay;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.eBay;
using Xunit;

namespace Torvalio.Tests
{
    public class EBayTests
    {
        /// <summary>
        /// With no Deluxe licence each call is expected to give back its empty, false or
        /// null-object answer; even the acknowledgement returned through the out parameter is
        /// expected to be empty.
        /// </summary>
        [Fact]
        public void EveryEBayCallAnswersItsRefusedResultWithoutADeluxeLicence()
        {
            EBayAccess access = new EBayAccess();
            EBayTemplate template = new EBayTemplate();
            Product product = new Product( Culture.Null );
            string ack;

            Assert.Equal( "", access.GetOfficialTime( template, out ack ) );
            Assert.Equal( "", ack );
            Assert.Empty( access.VerifyAddItem( product, template, new EBayCategory(), false, DateTime.Now ) );
            Assert.Equal( "", access.AddItem( product, template, new EBayCategory(), false, DateTime.Now ) );
            Assert.False( access.EndListing( "1", EBayList.EBayListEndListingReason.NotAvailable ) );
            Assert.True( access.GetItemDetail( "1", null ).IsNull );
            Assert.True( access.GetListUpdateFromItem( new EBayList() ).IsNull );
            Assert.Empty( access.GetOrders( DateTime.Now.AddDays( -1 ), DateTime.Now ) );
            Assert.Empty( access.GetCategories( "0" ) );
            Assert.Equal( "", access.GetCategoriesDetailsByID( "1", "0" ).PimaryCategoryID );
            Assert.Empty( access.GetCategoryFeatureDetail( "1", 1, "0" ).ProductCondition );
        }
    }
}
