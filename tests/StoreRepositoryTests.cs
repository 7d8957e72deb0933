using System;
using System.Collections.Generic;
using System.Linq;
using Torvalio.Base.Domain;
using Torvalio.Deluxe.Domain;
using Torvalio.Deluxe.Domain.Marketing;
using Torvalio.Domain;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Users;
using Torvalio.Shared.DataAccess;
using Torvalio.WebServices;
using Xunit;

namespace Torvalio.Tests
{
    public class StoreRepositoryTests
    {
        public StoreRepositoryTests()
        {
            // Only the constructor's effects are needed; the instance is discarded.
            new TorvalioCartWebServices();
        }

        /// <summary>
        /// A short unique code; country, state and currency codes hold at most ten characters.
        /// </summary>
        internal static string Unique( string prefix )
        {
            // Six upper-cased hex digits of a fresh GUID follow the prefix: "AFF" gives 9
            // characters and "C" gives 7.
            return prefix + Guid.NewGuid().ToString( "N" ).Substring( 0, 6 ).ToUpper();
        }

        internal static SearchFilter TextFilter( string fieldName, string value )
        {
            // A text filter on one field; the fourth value is left empty.
            return new SearchFilter( SearchFilter.SearchFilterType.Text, fieldName, value, "" );
        }

        // The project has no code that writes the affiliate tables, so the rows go in as SQL.
        internal static void InsertAffiliate( string code, string userName, string city )
        {
            // The commission rate 7.5 and the first name "Ann" are fixed so tests can check them;
            // the email is built from the user name.
            DataAccess.ExecuteNonQuery(
                "INSERT INTO [Affiliate] ( AffiliateCode, UserName, Email, CommissionRate, IsEnabled, FirstName, City ) " +
                "VALUES ( @AffiliateCode, @UserName, @Email, @CommissionRate, @IsEnabled, @FirstName, @City ); ",
                DataAccess.CreateParameterString( code ),
                DataAccess.CreateParameterString( userName ),
                DataAccess.CreateParameterString( userName + "@example.com" ),
                DataAccess.CreateParameterDecimal( 7.5m ),
                DataAccess.CreateParameterBool( true ),
                DataAccess.CreateParameterString( "Ann" ),
                DataAccess.CreateParameterString( city ) );
        }

        /// <summary>
        /// No payment column is written, so the order reads back with AffiliatePaymentID "0".
        /// </summary>
        internal static void InsertAffiliateOrder( string code, int orderID, decimal commission, bool pending )
        {
            DataAccess.ExecuteNonQuery(
                "INSERT INTO [AffiliateOrders] ( AffiliateCode, OrderID, Commission, Pending ) " +
                "VALUES ( @AffiliateCode, @OrderID, @Commission, @Pending ); ",
                DataAccess.CreateParameterString( code ),
                DataAccess.CreateParameterInt32( orderID ),
                DataAccess.CreateParameterDecimal( commission ),
                DataAccess.CreateParameterBool( pending ) );
        }

        internal static void InsertAffiliatePayment( string code, decimal amount, DateTime paidDate, string note )
        {
            DataAccess.ExecuteNonQuery(
                "INSERT INTO [AffiliatePayment] ( AffiliateCode, Amount, PaidDate, PaymentNote ) " +
                "VALUES ( @AffiliateCode, @Amount, @PaidDate, @PaymentNote ); ",
                DataAccess.CreateParameterString( code ),
                DataAccess.CreateParameterDecimal( amount ),
                DataAccess.CreateParameterDateTime( paidDate ),
                DataAccess.CreateParameterString( note ) );
        }

        [Fact]
        public void CultureIsSavedAndReadBack()
        {
            string name = Unique( "xx-" );
            Culture culture = new Culture();
            culture.Name = name;
            culture.DisplayName = "Test language";
            culture.Enabled = false;
            // The returned culture carries the assigned CultureID, which the test expects to
            // differ from "0".
            culture = DataAccessContext.CultureRepository.Save( culture );

            Culture read = DataAccessContext.CultureRepository.GetOne( culture.CultureID );

            Assert.NotEqual( "0", culture.CultureID );
            Assert.Equal( culture.CultureID, DataAccessContext.CultureRepository.GetIDByName( name ) );
            Assert.Equal( "Test language", read.DisplayName );
            Assert.False( read.Enabled );
            Assert.Contains( DataAccessContext.CultureRepository.GetByEnabled( false ), c => c.Name == name );
        }

        [Fact]
        public void StoreIsSavedAndReadBack()
        {
            string name = Unique( "Store" );
            Store store = new Store();
            store.StoreName = name;
            store.UrlName = name.ToLower();
            store.IsEnabled = false;
            store = DataAccessContext.StoreRepository.Save( store );

            Store read = DataAccessContext.StoreRepository.GetOne( store.StoreID );

            Assert.Equal( name, read.StoreName );
            Assert.Equal( name.ToLower(), read.UrlName );
            Assert.False( read.IsEnabled );
            Assert.Equal( store.StoreID, DataAccessContext.StoreRepository.GetStoreIDByUrlName( name.ToLower() ) );

            // Deleting the store takes its customers' links to it too.
            Customer customer = new Customer();
            customer.UserName = Unique( "user" );
            customer.StoreIDs = new List<string> { store.StoreID };
            customer = DataAccessContext.CustomerRepository.Save( customer );
            DataAccessContext.StoreRepository.Delete( store.StoreID );
            Assert.Empty( DataAccessContext.CustomerRepository.GetOne( customer.CustomerID ).StoreIDs );
        }

        [Fact]
        public void CurrencyIsSavedAndReadBack()
        {
            string code = Unique( "C" );
            Currency currency = new Currency();
            currency.CurrencySymbol = "¤";
            currency.Name = code + " money";
            currency.ConversionRate = 1.25;
            currency.Enabled = false;
            currency.CurrencyPosition = "After";
            // The code is passed apart from the object, and Save writes it into CurrencyCode of
            // the instance passed in; the test reads that instance without using the return value.
            DataAccessContext.CurrencyRepository.Save( currency, code );

            Currency read = DataAccessContext.CurrencyRepository.GetOne( code );

            Assert.Equal( code, currency.CurrencyCode );
            Assert.Equal( "¤", read.CurrencySymbol );
            // 1.25 and 3.5 are exact in binary floating point, so exact equality on the double
            // holds.
            Assert.Equal( 1.25, read.ConversionRate );
            Assert.False( read.Enabled );
            Assert.Equal( "After", read.CurrencyPosition );
            Assert.Equal( code, DataAccessContext.CurrencyRepository.GetCodeByName( code + " money" ) );
        }

        [Fact]
        public void CurrencyCodeChangesOnSave()
        {
            string oldCode = Unique( "O" );
            string newCode = Unique( "N" );
            Currency currency = new Currency();
            currency.Name = oldCode;
            currency = DataAccessContext.CurrencyRepository.Save( currency, oldCode );
            Assert.False( DataAccessContext.CurrencyRepository.GetOne( oldCode ).IsNull );

            currency.ConversionRate = 3.5;
            // Saving under a new code moves the currency. The old code then reads back as an
            // object with IsNull set, not as null.
            currency = DataAccessContext.CurrencyRepository.Save( currency, newCode );

            Assert.Equal( newCode, currency.CurrencyCode );
            Assert.True( DataAccessContext.CurrencyRepository.GetOne( oldCode ).IsNull );
            Assert.Equal( 3.5, DataAccessContext.CurrencyRepository.GetOne( newCode ).ConversionRate );
        }

        [Fact]
        public void CountryWithStateIsSavedAndReadBack()
        {
            string code = Unique( "K" );
            Country country = new Country();
            country.CountryCode = code;
            country.CommonName = "Land " + code;
            country.CurrencyCode = "EUR";
            country.SortOrder = 7;
            country.Enabled = true;
            // Countries are added with Create, not Save.
            DataAccessContext.CountryRepository.Create( country );

            State state = new State();
            state.CountryCode = code;
            // The fixed "NO" cannot clash because the country code is unique per run.
            state.StateCode = "NO";
            state.StateName = "North";
            state.SortOrder = 2;
            DataAccessContext.StateRepository.Create( state );

            Country readCountry = DataAccessContext.CountryRepository.GetOne( code );
            State readState = DataAccessContext.StateRepository.GetOne( code, "NO" );

            Assert.Equal( "Land " + code, readCountry.CommonName );
            Assert.Equal( "EUR", readCountry.CurrencyCode );
            Assert.Equal( 7, readCountry.SortOrder );
            Assert.True( readCountry.Enabled );
            Assert.Equal( code, DataAccessContext.CountryRepository.GetOneByName( "Land " + code ).CountryCode );
            Assert.Equal( "North", readState.StateName );
            Assert.Equal( 2, readState.SortOrder );
            // Enabled was never set, so a new state is expected to default to enabled.
            Assert.True( readState.Enabled );
        }

        [Fact]
        public void StatesAreListedPerCountryWithTheEnabledFilter()
        {
            string code = Unique( "S" );
            string otherCode = Unique( "T" );
            // BB is inserted before AA to show that the result order comes from the "StateCode"
            // sort. DD belongs to another country and must not appear.
            foreach ( string[] row in new[] {
                new[] { code, "BB", "true" }, new[] { code, "AA", "true" }, new[] { code, "CC", "false" },
                new[] { otherCode, "DD", "true" } } )
            {
                State state = new State();
                state.CountryCode = row[ 0 ];
                state.StateCode = row[ 1 ];
                state.StateName = "Name " + row[ 1 ];
                state.Enabled = bool.Parse( row[ 2 ] );
                DataAccessContext.StateRepository.Create( state );
            }

            IList<State> enabled = DataAccessContext.StateRepository.GetAllByCountryCode( code, "StateCode", BoolFilter.ShowTrue );
            IList<State> disabled = DataAccessContext.StateRepository.GetAllByCountryCode( code, "StateCode", BoolFilter.ShowFalse );
            IList<State> all = DataAccessContext.StateRepository.GetAllByCountryCode( code, "StateCode", BoolFilter.ShowAll );

            Assert.Equal( new[] { "AA", "BB" }, enabled.Select( s => s.StateCode ) );
            Assert.Equal( new[] { "CC" }, disabled.Select( s => s.StateCode ) );
            Assert.Equal( new[] { "AA", "BB", "CC" }, all.Select( s => s.StateCode ) );
        }

        [Fact]
        public void StoreSearchPagesTheMatchesAndCountsThemAll()
        {
            // The unique stamp makes these three the only stores the text filter matches.
            string stamp = Unique( "Page" );
            foreach ( string suffix in new[] { "1", "2", "3" } )
            {
                Store store = new Store();
                store.StoreName = stamp + suffix;
                DataAccessContext.StoreRepository.Save( store );
            }

            int howMany;
            // The two numbers are zero-based first and last row positions, inclusive. Sorted
            // descending, the matches are 3, 2, 1; rows 1 to 2 give 2 and 1, while howMany counts
            // all 3.
            IList<Store> page = DataAccessContext.StoreRepository.SearchStore( "StoreName DESC",
                TextFilter( "StoreName", stamp ), 1, 2, out howMany );

            Assert.Equal( 3, howMany );
            Assert.Equal( new[] { stamp + "2", stamp + "1" }, page.Select( s => s.StoreName ) );
        }

        [Fact]
        public void AffiliateWithOrderAndPaymentIsReadBack()
        {
            string code = Unique( "AFF" );
            InsertAffiliate( code, "user" + code, "Lyon" );
            InsertAffiliateOrder( code, 501, 12.5m, true );
            InsertAffiliatePayment( code, 40m, new DateTime( 2024, 3, 9 ), "March" );

            int howMany;
            // Rows 0 to 9 leave room for the single match.
            Affiliate affiliate = DataAccessContextDeluxe.AffiliateRepository.SearchAffiliate( "AffiliateCode",
                TextFilter( "AffiliateCode", code ), 0, 9, out howMany ).Single();
            // An empty SearchFilter and an empty extra condition match every order of the
            // affiliate.
            AffiliateOrder order = DataAccessContextDeluxe.AffiliateOrderRepository.SearchAffiliateOrder( code, "AffiliateOrderID",
                new SearchFilter(), "", 0, 9, out howMany ).Single();
            AffiliatePayment payment = DataAccessContextDeluxe.AffiliatePaymentRepository.SearchAffiliatePayment( code, "AffiliatePaymentID",
                new SearchFilter(), 0, 9, out howMany ).Single();

            Assert.Equal( "user" + code, affiliate.UserName );
            Assert.Equal( 7.5m, affiliate.CommissionRate );
            Assert.True( affiliate.IsEnabled );
            // The first name and the city come back on ContactAddress.
            Assert.Equal( "Ann", affiliate.ContactAddress.FirstName );
            Assert.Equal( "Lyon", affiliate.ContactAddress.City );
            // OrderID reads back as a string.
            Assert.Equal( "501", order.OrderID );
            Assert.Equal( 12.5m, order.Commission );
            Assert.True( order.Pending );
            Assert.Equal( "0", order.AffiliatePaymentID );
            Assert.Equal( 40m, payment.Amount );
            Assert.Equal( new DateTime( 2024, 3, 9 ), payment.PaidDate );
            Assert.Equal( "March", payment.PaymentNote );
        }

        [Fact]
        public void AffiliateOrdersAreSearchedPerAffiliateWithTheExtraFilter()
        {
            string code = Unique( "AFO" );
            string otherCode = Unique( "AFP" );
            InsertAffiliateOrder( code, 601, 1m, true );
            InsertAffiliateOrder( code, 602, 2m, false );
            InsertAffiliateOrder( code, 603, 3m, true );
            // This order belongs to another affiliate and must not show up.
            InsertAffiliateOrder( otherCode, 604, 4m, true );

            int howMany;
            // The extra condition is SQL text on the order's columns; it keeps 601 and 603.
            IList<AffiliateOrder> pending = DataAccessContextDeluxe.AffiliateOrderRepository.SearchAffiliateOrder( code,
                "AffiliateOrderID", new SearchFilter(), "Pending = 1", 0, 9, out howMany );
            // A low bound of "2" with an empty high bound matches commissions 2 and 3 (orders 602
            // and 603). Rows 0 to 0 keep only 602, while howMany still counts both.
            IList<AffiliateOrder> ranged = DataAccessContextDeluxe.AffiliateOrderRepository.SearchAffiliateOrder( code,
                "AffiliateOrderID", new SearchFilter( SearchFilter.SearchFilterType.ValueRange, "Commission", "2", "" ), "", 0, 0, out howMany );

            Assert.Equal( new[] { "601", "603" }, pending.Select( o => o.OrderID ) );
            Assert.Equal( 2, howMany );
            Assert.Equal( new[] { "602" }, ranged.Select( o => o.OrderID ) );
        }
    }
}
