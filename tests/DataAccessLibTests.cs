using System;
using System.Data;
using Torvalio.DataAccessLib;
using Torvalio.DataAccessLib.Cart;
using Xunit;

namespace Torvalio.Tests
{
    public class DataAccessLibTests
    {
        public DataAccessLibTests()
        {
            Database.SetUp();
        }

        [Fact]
        public void OrderNotesAreCreatedAndReadBackByOrder()
        {
            string orderID = new Random().Next( 100000, 999999 ).ToString();
            string first = OrderNoteAccess.Create( orderID, "alice", "Packed" );
            string second = OrderNoteAccess.Create( orderID, "bob", "Shipped" );

            DataTable notes = OrderNoteAccess.GetByOrderID( orderID, "NoteID" );

            Assert.Equal( Int32.Parse( first ) + 1, Int32.Parse( second ) );
            Assert.Equal( 2, notes.Rows.Count );
            Assert.Equal( "Packed", notes.Rows.Find( Int32.Parse( first ) )[ "OrderNote" ] );
            Assert.Equal( "bob", notes.Rows[ 1 ][ "Author" ] );
        }

        [Fact]
        public void PagesAreCreatedListedRenamedAndDeleted()
        {
            string id = "P" + new Random().Next( 100000, 999999 );
            PageAccess.Create( id, "/" + id + ".aspx" );
            Assert.Throws<Torvalio.Shared.DataAccess.DuplicatedPrimaryKeyException>(
                () => PageAccess.Create( id, "/other.aspx" ) );
            Assert.Contains( PageAccess.GetAll( "PageID" ).Select( "PageID = '" + id + "'" ), r => true );

            PageAccess.Update( id, id + "X", "/renamed.aspx" );
            Assert.Equal( id + "X", PageAccess.GetIDByPath( "/renamed.aspx" ) );
            Assert.Null( PageAccess.GetPathByID( id ) );

            PageAccess.Delete( id + "X" );
            Assert.Equal( "0", PageAccess.GetIDByPath( "/renamed.aspx" ) );
        }
    }
}
