/*
 * Reads web application settings from the application's configuration and exposes them as
 * read-only static properties. The domain values, the database flag and the connection details are
 * read once, when the type is first used. The other properties read AppSettings again on each
 * access. When the database flag is on, the settings require a connection string entry.
 */
using System;
using System.Web;
using System.Configuration;
using Torvalio;
using Torvalio.Shared.Utilities;

namespace Torvalio.WebAppLib
{
	public static class WebConfiguration
	{
		private static readonly string _domainRegistrationKey;
		/// <summary>
		/// Stays false when the DatabaseAvailable setting is absent, and the database fields then
		/// stay null.
		/// </summary>
		private static readonly bool _databaseAvailable = false;
		private static readonly string _dbConnectionString;
		private static readonly string _dbProviderName;
		private static readonly string _domainName;

		static WebConfiguration()
		{
			_domainRegistrationKey = ConfigurationManager.AppSettings.Get( "DomainRegistrationKey" );
			_domainName = ConfigurationManager.AppSettings.Get( "DomainName" );
			string _dbAvailable = ConfigurationManager.AppSettings.Get( "DatabaseAvailable" );
			// Boolean.Parse accepts "true" or "false" in any case and throws FormatException on
			// other text. An exception in a static constructor surfaces as a
			// TypeInitializationException on first use of the class.
			if( _dbAvailable != null )
				_databaseAvailable = Boolean.Parse( _dbAvailable );

			if( _databaseAvailable )
			{
				ConnectionStringSettingsCollection connectionSettings = ConfigurationManager.ConnectionStrings;
				// StoreConnection takes priority, so MainConnection is used only when no
				// StoreConnection entry exists.
				ConnectionStringSettings mainConnection = connectionSettings["StoreConnection"] ?? connectionSettings["MainConnection"];

				if( mainConnection == null )
				{
					// Throwing here makes the whole class unusable for the life of the application
					// domain, not just the database properties.
					throw new Exception( "Please specify a database connection string called 'StoreConnection' (for PCI version) or 'MainConnection' (for non-PCI version) inside the <connectionStrings> section of Web.Config." );
				}

				_dbConnectionString =
					ConfigurationManager.ConnectionStrings[mainConnection.Name].ConnectionString;
				_dbProviderName = ConfigurationManager.ConnectionStrings[mainConnection.Name].ProviderName;

			}
		}

		public static string DomainRegistrationKey { get { return _domainRegistrationKey; } }
		public static string DomainName { get { return _domainName; } }
		public static bool DatabaseAvailable { get { return _databaseAvailable; } }
		public static string DbConnectionString { get { return _dbConnectionString; } }
		public static string DbProviderName { get { return _dbProviderName; } }

		public static string DBConnectionStringPrefix
		{
			get { return ConfigurationManager.AppSettings["DBConnectionStringPrefix"]; }
		}

		public static string GoogleEnvironment { get { return ConfigurationManager.AppSettings["GoogleEnvironment"]; } }
		public static string GoogleMerchantID { get { return ConfigurationManager.AppSettings["GoogleMerchantID"]; } }
		public static string GoogleMerchantKey { get { return ConfigurationManager.AppSettings["GoogleMerchantKey"]; } }

		public static bool AdminSSLDisabled
		{
			get
			{
				// Unlike the cached fields above, this is evaluated on every read, so a
				// configuration change is seen without reinitializing the type.
				return ConvertUtilities.ToBoolean( ConfigurationManager.AppSettings["AdminSSLDisabled"] );
			}
		}

		public static string SecretKey
		{
			get
			{
				return ConfigurationManager.AppSettings["SecretKey"];
			}
		}

		public static string ProductDownloadPath
		{
			get
			{
				return ConfigurationManager.AppSettings["ProductDownloadPath"];
			}
		}
	}
}
