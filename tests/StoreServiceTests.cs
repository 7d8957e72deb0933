using System;
using System.Linq;
using Torvalio.Domain;
using Torvalio.Domain.Configurations;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Users;
using Torvalio.WebServices;
using Torvalio.WebServices.Affiliates;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.CommissionPayments;
using Torvalio.WebServices.CommissionPendings;
using Torvalio.WebServices.Configurations;
using Torvalio.WebServices.Countries;
using Torvalio.WebServices.Currencies;
using Torvalio.WebServices.Info;
using Torvalio.WebServices.SearchFilters;
using Torvalio.WebServices.Security;
using Torvalio.WebServices.States;
using Torvalio.WebServices.Stores;
using Xunit;

namespace Torvalio.Tests
{
    /// <summary>
    /// Each test drives the web service through a ticket of its own and checks what the service
    /// answers, both data and error text.
    /// </summary>
    public class StoreServiceTests
    {
        /// <summary>
        /// The list calls put "Error: " before the text, while GetInfo answers "Authentication is
        /// failed." without it, so both forms are asserted.
        /// </summary>
        private const string AuthenticationError = "Error: Authentication is failed.";

        private readonly TorvalioCartWebServices _service;
        private readonly string _ticket;

        public StoreServiceTests()
        {
            _service = new TorvalioCartWebServices();
            // xUnit builds a new instance for every test, so each test gets a fresh ticket from
            // the session pool.
            _ticket = WcfSessionPool.CreateSession();
        }

        /// <summary>
        /// A text filter on one field, asking for rows from index 0 to 9.
        /// </summary>
        private static SearchFilterConstraints TextFilter( string fieldName, string value )
        {
            SearchFilterConstraints filter = new SearchFilterConstraints();
            filter.SearchType = SearchFilterConstraints.FilterType.Text;
            filter.FieldName = fieldName;
            filter.Value1 = value;
            filter.Value2 = "";
            filter.StartIndex = 0;
            filter.EndIndex = 9;
            return filter;
        }

        /// <summary>
        /// With the type set to None, the empty field and value take no part in the search.
        /// </summary>
        private static SearchFilterConstraints NoFilter()
        {
            SearchFilterConstraints filter = TextFilter( "", "" );
            filter.SearchType = SearchFilterConstraints.FilterType.None;
            return filter;
        }

        private static Country SaveCountry( string code, bool enabled )
        {
            Country country = new Country();
            country.CountryCode = code;
            // The common name is derived from the code, so the countries test can check it for a
            // given code.
            country.CommonName = "Land " + code;
            country.Enabled = enabled;
            return DataAccessContext.CountryRepository.Create( country );
        }

        private static void SaveState( string countryCode, string stateCode, bool enabled )
        {
            State state = new State();
            state.CountryCode = countryCode;
            state.StateCode = stateCode;
            state.StateName = "Name " + stateCode;
            state.Enabled = enabled;
            DataAccessContext.StateRepository.Create( state );
        }

        [Fact]
        public void GetInfoAnswersTheVersionForATicket()
        {
            // A ticket from the pool is enough for GetInfo; no login is needed.
            InfoMessage info = _service.GetInfo( new RequestMessage { Ticket = _ticket } );

            Assert.Equal( "", info.ErrorMessage );
            Assert.Equal( "Community", info.Information.CurrentVersion );
            Assert.Equal( "6.1.0", info.Information.CurrentVersionNumber );
            Assert.Equal( "TorvalioCart Community Ver. 6.1.0", info.Information.FullDetailVersion );
            Assert.Equal( "en-US", info.Information.AdminDefaultCultureName );
        }

        [Fact]
        public void LoginAnswersAnEmptyTicketUnderTheRefusingLicence()
        {
            // An empty string is the answer of a refused login, even with these credentials.
            Assert.Equal( "", _service.Login( "admin", "admin" ) );
        }

        [Fact]
        public void LogoutEndsTheTicket()
        {
            // The ticket works before logout, so the later failure can only come from the logout.
            Assert.Equal( "", _service.GetInfo( new RequestMessage { Ticket = _ticket } ).ErrorMessage );

            _service.Logout( _ticket );

            Assert.Equal( "Authentication is failed.", _service.GetInfo( new RequestMessage { Ticket = _ticket } ).ErrorMessage );
            // The logout also takes the session out of the pool, not just out of the service's
            // answers.
            Assert.Null( WcfSessionPool.GetSession( _ticket ) );
        }

        [Fact]
        public void ListStoresListsTheMatchingStores()
        {
            // The stamp keeps rows from other tests out of the filtered result.
            string stamp = StoreRepositoryTests.Unique( "SvcStore" );
            foreach ( string suffix in new[] { "A", "B" } )
            {
                Store store = new Store();
                store.StoreName = stamp + suffix;
                store.UrlName = ( stamp + suffix ).ToLower();
                DataAccessContext.StoreRepository.Save( store );
            }

            StoreListResponseMessage reply = _service.ListStores(
                new StoreListRequestMessage { Ticket = _ticket, SearchFilter = TextFilter( "StoreName", stamp ) } );

            Assert.Equal( "", reply.ErrorMessage );
            // The two stores come back in the order A then B, and no other store matches the
            // stamp.
            Assert.Equal( new[] { stamp + "A", stamp + "B" }, reply.Stores.Select( s => s.StoreName ) );
            Assert.Equal( ( stamp + "B" ).ToLower(), reply.Stores[ 1 ].UrlName );
        }

        [Fact]
        public void ListConfigurationsListsTheMatchingSearchableConfigurations()
        {
            string stamp = StoreRepositoryTests.Unique( "SvcConfig" );
            foreach ( string suffix in new[] { "A", "B" } )
            {
                Configuration configuration = new Configuration( stamp + suffix );
                // Only searchable configurations are listed, so this flag has to be set.
                configuration.Searchable = true;
                configuration.ConfigType = Configuration.ConfigurationType.TextBox;
                configuration.SetValue( "value" + suffix );
                configuration.Descriptions.Add( new ConfigurationDescription( "1" ) { DisplayName = "Shown " + suffix } );
                DataAccessContext.ConfigurationRepository.Save( configuration );
            }
            SearchFilterConstraints filter = TextFilter( "Name", stamp );

            ConfigurationListResponseMessage reply = _service.ListConfigurations(
                new ConfigurationListRequestMessage { Ticket = _ticket, CultureID = "1", SearchFilter = filter } );

            Assert.Equal( "", reply.ErrorMessage );
            Assert.Equal( new[] { stamp + "A", stamp + "B" }, reply.Configurations.Select( c => c.Name ) );
            // The domain's TextBox type comes back as the TextBox of ConfigurationConstraints.
            Assert.Equal( ConfigurationConstraints.ConfigurationType.TextBox, reply.Configurations[ 0 ].ConfigType );
            // Each configuration holds one value and one description, so Single must not throw.
            Assert.Equal( "valueB", reply.Configurations[ 1 ].ConfigurationValues.Single().ItemValue );
            Assert.Equal( "Shown B", reply.Configurations[ 1 ].ConfigurationDescriptions.Single().DisplayName );
        }

        [Fact]
        public void ListCountriesListsEnabledAndDisabledCountries()
        {
            string first = StoreRepositoryTests.Unique( "L" );
            string second = StoreRepositoryTests.Unique( "M" );
            SaveCountry( first, true );
            SaveCountry( second, false );

            CountryListResponseMessage reply = _service.ListCountries( new RequestMessage { Ticket = _ticket } );

            Assert.Equal( "", reply.ErrorMessage );
            // Disabled countries are listed too, each with its own Enabled flag.
            Assert.True( reply.Countries.Single( c => c.CountryCode == first ).Enabled );
            Assert.False( reply.Countries.Single( c => c.CountryCode == second ).Enabled );
            Assert.Equal( "Land " + second, reply.Countries.Single( c => c.CountryCode == second ).CommonName );
        }

        [Fact]
        public void ListStatesListsTheEnabledStatesOfTheCountry()
        {
            string code = StoreRepositoryTests.Unique( "R" );
            SaveCountry( code, true );
            SaveState( code, "ZZ", true );
            SaveState( code, "YY", true );
            SaveState( code, "XX", false );

            // The states are asked for by country code, so only the three states saved above can
            // match.
            StateListResponseMessage reply = _service.ListStates( new StateListRequestMessage { Ticket = _ticket, CountryCode = code } );

            Assert.Equal( "", reply.ErrorMessage );
            // XX is disabled and left out. YY comes before ZZ although ZZ was saved first, so the
            // list is sorted and not in insertion order.
            Assert.Equal( new[] { "YY", "ZZ" }, reply.States.Select( s => s.StateCode ) );
            Assert.Equal( "Name YY", reply.States[ 0 ].StateName );
        }

        [Fact]
        public void ListAffiliatesListsTheMatchingAffiliates()
        {
            string stamp = StoreRepositoryTests.Unique( "SVA" );
            StoreRepositoryTests.InsertAffiliate( stamp + "1", "one" + stamp, "Oslo" );
            StoreRepositoryTests.InsertAffiliate( stamp + "2", "two" + stamp, "Bergen" );

            AffiliateListResponseMessage reply = _service.ListAffiliates(
                new AffiliateListRequestMessage { Ticket = _ticket, SearchFilter = TextFilter( "AffiliateCode", stamp ) } );

            Assert.Equal( "", reply.ErrorMessage );
            // Affiliates are ordered by code, "1" before "2".
            Assert.Equal( new[] { stamp + "1", stamp + "2" }, reply.Affiliates.Select( a => a.AffiliateCode ) );
            Assert.Equal( "Bergen", reply.Affiliates[ 1 ].ContactAddress.City );
            Assert.Equal( 7.5m, reply.Affiliates[ 1 ].CommissionRate );
        }

        [Fact]
        public void ListCommissionPendingsListsThePendingOrdersOfTheAffiliate()
        {
            string code = StoreRepositoryTests.Unique( "SVP" );
            StoreRepositoryTests.InsertAffiliateOrder( code, 701, 5m, true );
            StoreRepositoryTests.InsertAffiliateOrder( code, 702, 6m, true );
            StoreRepositoryTests.InsertAffiliateOrder( code, 703, 7m, false );

            CommissionPendingListResponseMessage reply = _service.ListCommissionPendings( new CommissionPendingListRequestMessage
                { Ticket = _ticket, AffiliateCode = code, SearchFilter = NoFilter(), ExtraFilter = "Pending = 1" } );

            Assert.Equal( "", reply.ErrorMessage );
            // Order IDs come back as strings.
            Assert.Equal( new[] { "701", "702" }, reply.CommissionPendings.Select( p => p.OrderID ) );
            Assert.Equal( 6m, reply.CommissionPendings[ 1 ].Commission );
        }

        [Fact]
        public void ListCommissionPaymentsListsThePaymentsOfTheAffiliate()
        {
            string code = StoreRepositoryTests.Unique( "SVM" );
            StoreRepositoryTests.InsertAffiliatePayment( code, 10m, new DateTime( 2024, 1, 31 ), "January" );
            StoreRepositoryTests.InsertAffiliatePayment( code, 20m, new DateTime( 2024, 2, 29 ), "February" );

            CommissionPaymentListResponseMessage reply = _service.ListCommissionPayments( new CommissionPaymentListRequestMessage
                { Ticket = _ticket, AffiliateCode = code, SearchFilter = NoFilter() } );

            Assert.Equal( "", reply.ErrorMessage );
            // Payments come back in the order they were inserted and paid: January, then February.
            Assert.Equal( new[] { "January", "February" }, reply.CommissionPayments.Select( p => p.PaymentNote ) );
            Assert.Equal( 20m, reply.CommissionPayments[ 1 ].Amount );
            Assert.Equal( new DateTime( 2024, 2, 29 ), reply.CommissionPayments[ 1 ].PaidDate );
        }

        [Fact]
        public void ListCurrenciesListsTheMatchingCurrencies()
        {
            string stamp = StoreRepositoryTests.Unique( "V" );
            foreach ( string suffix in new[] { "A", "B" } )
            {
                Currency currency = new Currency();
                currency.Name = "Money " + suffix;
                currency.CurrencySymbol = suffix;
                currency.ConversionRate = suffix == "A" ? 0.5 : 2;
                // The currency code is given apart from the currency, as the second argument of
                // Save.
                DataAccessContext.CurrencyRepository.Save( currency, stamp + suffix );
            }

            CurrencyListResponseMessage reply = _service.ListCurrencies(
                new CurrencyListRequestMessage { Ticket = _ticket, SearchFilter = TextFilter( "CurrencyCode", stamp ) } );

            Assert.Equal( "", reply.ErrorMessage );
            Assert.Equal( new[] { stamp + "A", stamp + "B" }, reply.Currencies.Select( c => c.CurrencyCode ) );
            // B was saved with a conversion rate of 2 and A with 0.5, so this checks that the
            // second entry is B.
            Assert.Equal( 2, reply.Currencies[ 1 ].ConversionRate );
        }

        [Fact]
        public void AWrongTicketGetsTheAuthenticationError()
        {
            // A new GUID matches no ticket in the pool.
            string wrong = Guid.NewGuid().ToString();

            Assert.Equal( "Authentication is failed.", _service.GetInfo( new RequestMessage { Ticket = wrong } ).ErrorMessage );
            Assert.Equal( AuthenticationError, _service.ListStores(
                new StoreListRequestMessage { Ticket = wrong, SearchFilter = NoFilter() } ).ErrorMessage );
            Assert.Equal( AuthenticationError, _service.ListConfigurations(
                new ConfigurationListRequestMessage { Ticket = wrong, CultureID = "1", SearchFilter = NoFilter() } ).ErrorMessage );
            Assert.Equal( AuthenticationError, _service.ListCountries( new RequestMessage { Ticket = wrong } ).ErrorMessage );
            Assert.Equal( AuthenticationError, _service.ListStates(
                new StateListRequestMessage { Ticket = wrong, CountryCode = "US" } ).ErrorMessage );
            Assert.Equal( AuthenticationError, _service.ListAffiliates(
                new AffiliateListRequestMessage { Ticket = wrong, SearchFilter = NoFilter() } ).ErrorMessage );
            Assert.Equal( AuthenticationError, _service.ListCommissionPendings(
                new CommissionPendingListRequestMessage { Ticket = wrong, AffiliateCode = "A", SearchFilter = NoFilter() } ).ErrorMessage );
            Assert.Equal( AuthenticationError, _service.ListCommissionPayments(
                new CommissionPaymentListRequestMessage { Ticket = wrong, AffiliateCode = "A", SearchFilter = NoFilter() } ).ErrorMessage );
            Assert.Equal( AuthenticationError, _service.ListCurrencies(
                new CurrencyListRequestMessage { Ticket = wrong, SearchFilter = NoFilter() } ).ErrorMessage );
            // A refused call leaves the list null, not empty.
            Assert.Null( _service.ListStores( new StoreListRequestMessage { Ticket = wrong, SearchFilter = NoFilter() } ).Stores );
        }
    }
}
