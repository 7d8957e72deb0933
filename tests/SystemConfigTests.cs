using System;
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Configurations;
using Torvalio.Domain.Stores;
using Torvalio.Shared.DataAccess;
using Torvalio.WebAppLib;
using Torvalio.WebServices;
using Xunit;

namespace Torvalio.Tests
{
    public class SystemConfigTests
    {
        /// <summary>
        /// Each table is copied to a table of the same name plus "Saved" and back again.
        /// </summary>
        private static readonly string[] Tables = { "Configuration", "ConfigurationDescription", "ConfigurationValue" };

        public SystemConfigTests()
        {
            // The instance is discarded; only its construction is needed before the tests run.
            new TorvalioCartWebServices();
        }

        // The seeding empties the configuration tables; they get their rows back afterwards.
        private static void CopyTables( string from, string to )
        {
            // The target is emptied first, so the copy replaces its rows rather than adding to
            // them.
            foreach ( string table in Tables )
                DataAccess.ExecuteNonQuery( "DELETE FROM " + table + to + "; INSERT INTO " + table + to + " SELECT * FROM " + table + from );
        }

        [Fact]
        public void ConfigurationIsSeededResetAndKeptOnUpdate()
        {
            // LIKE gives the saved table the same columns, so the SELECT * copies fit both ways.
            foreach ( string table in Tables )
                DataAccess.ExecuteNonQuery( "CREATE TABLE " + table + "Saved LIKE " + table );
            CopyTables( "", "Saved" );
            try
            {
                // The culture is added only when missing, so the test runs whether or not the
                // database already has it.
                if ( DataAccessContext.CultureRepository.GetIDByName( "th-TH" ) == "0" )
                {
                    Culture thai = new Culture();
                    thai.Name = "th-TH";
                    thai.DisplayName = "Thai";
                    DataAccessContext.CultureRepository.Save( thai );
                }
                Configuration custom = new Configuration( "CustomGreeting" );
                custom.Values.Add( new ConfigurationValue( "0", "0" ) );
                custom.Values[ 0 ].ItemValue = "Hello";
                custom.Descriptions.Add( new ConfigurationDescription( "1" ) );
                custom.ConfigType = Configuration.ConfigurationType.TextBox;

                // An upgrade of the rows the database starts with keeps their values and adds the
                // entries that are missing.
                DataAccessContext.ConfigurationRepository.UpdateValue( DataAccessContext.Configurations[ "QBTaxItem" ], "Sales Tax" );
                // Without clearing, the upgrade and the reads after it could see cached values
                // instead of the updated row.
                DataAccessContext.ClearConfigurationCache();
                SystemConfig.UpdateNewConfigValue( null );
                Assert.Equal( "Sales Tax", DataAccessContext.Configurations.GetValue( "QBTaxItem" ) );
                Assert.Equal( "E-Commerce Solution", DataAccessContext.Configurations.GetValue( "1", "SiteDescription", Store.Null ) );
                Assert.Equal( "Check,Cash", DataAccessContext.Configurations.GetValue( "PaymentByCustomList" ) );

                // A fresh database: no configuration rows, and none cached from before.
                DataAccessContext.ConfigurationRepository.DeleteAll();
                DataAccessContext.ClearConfigurationCache();
                // The custom entry is seeded alongside the defaults and read back as "Hello".
                SystemConfig.SetUpTestValues( new ConfigurationCollection( new List<Configuration> { custom } ) );

                // Names a store may override are read here for the store-neutral seed (Store.Null).
                Assert.Equal( "127.0.0.1", DataAccessContext.Configurations.GetValue( "SmtpServer", Store.Null ) );
                Assert.Equal( "Hello", DataAccessContext.Configurations.GetValue( "CustomGreeting" ) );
                Assert.True( SystemConfig.ContainsKey( "CompanyName" ) );
                // An entry the seeding names twice is stored once.
                Assert.Equal( "1", DataAccess.ExecuteScalar( "SELECT COUNT(*) FROM Configuration WHERE Name = @Name",
                    DataAccess.CreateParameterString( "ProductBestSellingShow" ) ) );

                // The defaults overwrite values set earlier, so "Check,Cash" from the upgrade
                // becomes "Check,COD".
                SystemConfig.ResetToDefaultValues();
                Assert.Equal( "Check,COD", DataAccessContext.Configurations.GetValue( "PaymentByCustomList" ) );
                Assert.Equal( "TorvalioCart", DataAccessContext.Configurations.GetValue( "1", "CompanyName", Store.Null ) );
            }
            finally
            {
                // The restore runs in finally, so a failed assertion still leaves the original
                // configuration in place.
                CopyTables( "Saved", "" );
                foreach ( string table in Tables )
                    DataAccess.ExecuteNonQuery( "DROP TABLE " + table + "Saved" );
                // The cache is cleared and reloaded so later code sees the restored rows, not the
                // test's values.
                DataAccessContext.ClearConfigurationCache();
                SystemConfig.Load();
            }
        }
    }
}
