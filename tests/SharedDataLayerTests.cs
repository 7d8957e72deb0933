using System;
using System.Data;
using Torvalio.DataAccessLib;
using Torvalio.Shared.DataAccess;
using Xunit;

namespace Torvalio.Tests
{
    public class SharedDataLayerTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the database is set up before each one.
        /// </summary>
        public SharedDataLayerTests()
        {
            Database.SetUp();
        }

        private static string NewID( string prefix )
        {
            // Ten hex digits of a fresh GUID keep rows apart from those of earlier runs; "K" gives
            // an 11-character ID.
            return prefix + Guid.NewGuid().ToString( "N" ).Substring( 0, 10 );
        }

        [Fact]
        public void ValuesBindToPlaceholdersInTextOrder()
        {
            // Values bind by the order in which placeholders appear in the text, not by name. The
            // first @A gets "one", the quoted '@B' is a literal, the second @A gets "two",
            // @@Identity is no placeholder, and "surplus" is left over.
            DataTable table = DataAccess.ExecuteSelect(
                "SELECT @A AS First, '@B' AS Quoted, @A AS Again, @@Identity AS LastID",
                DataAccess.CreateParameterString( "one" ),
                DataAccess.CreateParameterString( "two" ),
                DataAccess.CreateParameterString( "surplus" ) );

            Assert.Equal( "one", table.Rows[ 0 ][ "First" ] );
            Assert.Equal( "@B", table.Rows[ 0 ][ "Quoted" ] );
            Assert.Equal( "two", table.Rows[ 0 ][ "Again" ] );
            // A query that matches no row gives null.
            Assert.Null( DataAccess.ExecuteScalar( "SELECT Path FROM Page WHERE PageID = @PageID",
                DataAccess.CreateParameterString( NewID( "none" ) ) ) );
        }

        [Fact]
        public void NestedScopesCommitTogetherAndRollBackTogether()
        {
            string kept = NewID( "K" ), dropped = NewID( "D" ), cleared = NewID( "C" );

            using ( DataTransactionScope outer = new DataTransactionScope() )
            {
                using ( DataTransactionScope inner = new DataTransactionScope() )
                {
                    PageAccess.Create( kept, "/" + kept );
                    inner.Complete();
                }
                outer.Complete();
            }

            // Here the inner scope is disposed without Complete, which undoes the outer write even
            // though the outer completes.
            using ( DataTransactionScope outer = new DataTransactionScope() )
            {
                PageAccess.Create( dropped, "/" + dropped );
                using ( new DataTransactionScope() )
                {
                }
                outer.Complete();
            }

            // This scope is never disposed; ClearAll discards it together with the write made
            // inside it.
            new DataTransactionScope();
            PageAccess.Create( cleared, "/" + cleared );
            DataTransactionScope.ClearAll();

            Assert.Equal( "/" + kept, PageAccess.GetPathByID( kept ) );
            Assert.Null( PageAccess.GetPathByID( dropped ) );
            Assert.Null( PageAccess.GetPathByID( cleared ) );
        }

        [Fact]
        public void LikeSearchFiltersAndPagesInMemory()
        {
            string page = NewID( "S" ), key = NewID( "key" );
            PageAccess.Create( page, "/" + page );
            for ( int i = 0; i < 3; i++ )
                LanguageTextAccess.Create( page, "1", key + i, "text " + i );
            LanguageTextAccess.Create( page, "1", NewID( "other" ), "x" );

            int total;
            // The two numbers are zero-based first and last row positions. Rows 1 to 5 of key0,
            // key1, key2 leave key1 and key2, while total counts all 3.
            DataTable rows = LanguageTextAccess.Search( "1", "KeyName", "KeyName", key, 1, 5, out total );

            Assert.Equal( 3, total );
            Assert.Equal( 2, rows.Rows.Count );
            Assert.Equal( key + "1", rows.Rows[ 0 ][ "KeyName" ] );
        }
    }
}
