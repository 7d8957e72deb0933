/*
 * Loads and stores configuration settings through DataAccess SQL calls. Each Configuration's
 * values, keyed by culture and store, and its per-culture descriptions live in separate tables.
 * Reads fetch configuration rows and child rows, then attach children to each configuration in
 * memory by filtering on ConfigID. Save inserts or updates the main row inside a
 * DataTransactionScope, then hands Values and Descriptions to the two access objects under that
 * ConfigID. The UpdateValue overloads check the configuration's culture mode before writing one
 * value and mirroring it on the in-memory object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Base.Data;
using Torvalio.Data.Implementation;
using Torvalio.Domain;
using Torvalio.Domain.Configurations;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Stores;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
	public class ConfigurationRepositoryNoCache : IConfigurationRepository
	{
		/// <summary>
		/// Column list for the search query. ConfigID is qualified with Configuration because the
		/// joined description subquery also has a ConfigID column. The description columns come
		/// from the joined side.
		/// </summary>
		private const string AllConfigFieldsWithConfigDescription =
			" Configuration.ConfigID, Name, Searchable, CultureID, MainGroup, SubGroup, Description, Keyword, " +
			" DisplayName, ConfigType, SelectionValues, SelectionNames, SelectionImages, ParentConfigName, " +
			" DisplayUserControl, EnablerConfigName, FieldValidation " +
			"";

		/// <summary>
		/// Columns of the Configuration table alone, used by the parent and enabler lookups.
		/// </summary>
		private const string AllConfigFields =
			" ConfigID, Name, Searchable, ConfigType, SelectionValues, SelectionNames, " +
			" SelectionImages, ParentConfigName, DisplayUserControl, EnablerConfigName, FieldValidation " +
			"";

		/// <summary>
		/// A null or empty stored type maps to NoControl; any other text is parsed by name through
		/// EnumUtilities.
		/// </summary>
		private Configuration.ConfigurationType ConfigurationType( string type )
		{
			if ( String.IsNullOrEmpty( type ) )
				return Configuration.ConfigurationType.NoControl;
			return EnumUtilities<Configuration.ConfigurationType>.Parse( type );
		}

		/// <summary>
		/// Every column is read with ToString, so a database NULL becomes an empty string rather
		/// than null. Values and Descriptions are not filled here.
		/// </summary>
		private Configuration CreateOneConfigurationFromRow( DataRow row )
		{
			Configuration config = new Configuration( row [ "Name" ].ToString() );
			config.ConfigID = row [ "ConfigID" ].ToString();
			config.Searchable = ConvertUtilities.ToBoolean( row [ "Searchable" ] );
			config.ConfigType = ConfigurationType( row [ "ConfigType" ].ToString() );
			config.SelectionValues = row [ "SelectionValues" ].ToString();
			config.SelectionNames = row [ "SelectionNames" ].ToString();
			config.SelectionImages = row [ "SelectionImages" ].ToString();
			config.ParentConfigName = row [ "ParentConfigName" ].ToString();
			config.DisplayUserControl = row [ "DisplayUserControl" ].ToString();
			config.EnablerConfigName = row [ "EnablerConfigName" ].ToString();
			config.FieldValidation = row [ "FieldValidation" ].ToString();

			return config;
		}

		private ConfigurationValue CreateOneValueFromRow( DataRow row )
		{
			ConfigurationValue configValue = new ConfigurationValue(
				row [ "CultureID" ].ToString(),
				row [ "StoreID" ].ToString() );
			configValue.ItemValue = row [ "ItemValue" ].ToString();

			return configValue;
		}

		private void AddValues( Configuration config, DataTable configValueTable )
		{
			// The filter expression is built from the ID text: ConfigID 12 gives "ConfigID = 12".
			// The whole value table is filtered once per configuration.
			DataRow[] rows = configValueTable.Select( "ConfigID = " + config.ConfigID );
			foreach ( DataRow row in rows )
				config.Values.Add( CreateOneValueFromRow( row ) );
			config.Values.AcceptChanges();
		}

		private ConfigurationDescription CreateOneDescriptionFromRow( DataRow row )
		{
			ConfigurationDescription configDescription = new ConfigurationDescription( row [ "CultureID" ].ToString() );
			configDescription.MainGroup = row [ "MainGroup" ].ToString();
			configDescription.SubGroup = row [ "SubGroup" ].ToString();
			configDescription.Description = row [ "Description" ].ToString();
			configDescription.Keyword = row [ "Keyword" ].ToString();
			configDescription.DisplayName = row [ "DisplayName" ].ToString();

			return configDescription;
		}

		private void AddDescriptions( Configuration config, DataTable configDescriptionTable )
		{
			// Same ConfigID filter as AddValues. It is applied to whichever table is passed: the
			// full description table, or the joined search result.
			DataRow[] rows = configDescriptionTable.Select( "ConfigID = " + config.ConfigID );
			foreach ( DataRow row in rows )
				config.Descriptions.Add( CreateOneDescriptionFromRow( row ) );
			config.Descriptions.AcceptChanges();
		}

		/// <summary>
		/// Turns three separate table loads into objects. Each configuration row gets the value and
		/// description rows with its ConfigID; rows with no matching children get nothing added.
		/// </summary>
		private IList<Configuration> ConvertConfigurationTableToList( DataTable configTable,
			DataTable configValueTable, DataTable configDescriptionTable )
		{
			IList<Configuration> result = new List<Configuration>();
			foreach ( DataRow row in configTable.Rows )
			{
				Configuration configuration = CreateOneConfigurationFromRow( row );
				AddValues( configuration, configValueTable );
				AddDescriptions( configuration, configDescriptionTable );
				result.Add( configuration );
			}
			return result;
		}

		/// <summary>
		/// Used by search. Values are reloaded from the full value table, while descriptions come
		/// from the joined search rows themselves. A configuration with no description in the
		/// requested culture still appears through the LEFT JOIN, and its description fields read
		/// as empty strings. The culture argument is not read here.
		/// </summary>
		private IList<Configuration> ConvertConfigurationTableToList( Culture culture, DataTable table )
		{
			DataTable configValueTable = DataAccess.ExecuteSelect( "SELECT ConfigID, CultureID, ItemValue, StoreID FROM " + ConfigurationValueAccess.tableName + "; " );

			IList<Configuration> result = new List<Configuration>();
			foreach ( DataRow row in table.Rows )
			{
				Configuration configuration = CreateOneConfigurationFromRow( row );
				AddValues( configuration, configValueTable );
				AddDescriptions( configuration, table );
				result.Add( configuration );
			}
			return result;
		}

		private void CreateConfig( Configuration configuration )
		{

			string sql;

			// SELECT @@Identity in the same batch returns the new key. ExecuteScalar hands it back
			// as text, and it becomes ConfigID, which Create needs before saving child rows.
			sql =
				"INSERT INTO Configuration (Name, Searchable, ConfigType, SelectionValues, SelectionNames, SelectionImages, ParentConfigName, DisplayUserControl, EnablerConfigName, FieldValidation ) VALUES (@Name, @Searchable, @ConfigType, @SelectionValues, @SelectionNames, @SelectionImages, @ParentConfigName, @DisplayUserControl, @EnablerConfigName, @FieldValidation ); SELECT @@Identity; ";

			string result = DataAccess.ExecuteScalar( sql,
				DataAccess.CreateParameterString( configuration.Name ),
				DataAccess.CreateParameterBool( configuration.Searchable ),
				DataAccess.CreateParameterString( configuration.ConfigType.ToString() ),
				DataAccess.CreateParameterString( configuration.SelectionValues ),
				DataAccess.CreateParameterString( configuration.SelectionNames ),
				DataAccess.CreateParameterString( configuration.SelectionImages ),
				DataAccess.CreateParameterString( configuration.ParentConfigName ),
				DataAccess.CreateParameterString( configuration.DisplayUserControl ),
				DataAccess.CreateParameterString( configuration.EnablerConfigName ),
				DataAccess.CreateParameterString( configuration.FieldValidation ) );

			configuration.ConfigID = result;
		}

		private void UpdateConfig( Configuration configuration )
		{
			string sql;

			// Rows are matched by Name, not ConfigID, and Name is not in the SET list, so it
			// cannot change here. Child rows are then saved under whatever ConfigID the caller's
			// object holds.
			sql =
				"UPDATE Configuration SET Searchable = @Searchable, ConfigType = @ConfigType, SelectionValues = @SelectionValues, SelectionNames = @SelectionNames, " +
				" SelectionImages = @SelectionImages, ParentConfigName = @ParentConfigName, DisplayUserControl = @DisplayUserControl, EnablerConfigName = @EnablerConfigName, FieldValidation = @FieldValidation WHERE Name = @Name; ";

			DataAccess.ExecuteNonQuery( sql,
				DataAccess.CreateParameterBool( configuration.Searchable ),
				DataAccess.CreateParameterString( configuration.ConfigType.ToString() ),
				DataAccess.CreateParameterString( configuration.SelectionValues ),
				DataAccess.CreateParameterString( configuration.SelectionNames ),
				DataAccess.CreateParameterString( configuration.SelectionImages ),
				DataAccess.CreateParameterString( configuration.ParentConfigName ),
				DataAccess.CreateParameterString( configuration.DisplayUserControl ),
				DataAccess.CreateParameterString( configuration.EnablerConfigName ),
				DataAccess.CreateParameterString( configuration.FieldValidation ),
				DataAccess.CreateParameterString( configuration.Name ) );
		}

		private Configuration Create( Configuration configuration )
		{
			// Order matters: CreateConfig must run first so ConfigID holds the new key before
			// either SaveAll uses it.
			CreateConfig( configuration );

			_configurationValueAccess.SaveAll( configuration.ConfigID, configuration.Values );
			_configurationDescriptionAccess.SaveAll( configuration.ConfigID, configuration.Descriptions );

			return configuration;
		}

		private Configuration Update( Configuration configuration )
		{
			UpdateConfig( configuration );

			_configurationValueAccess.SaveAll( configuration.ConfigID, configuration.Values );
			_configurationDescriptionAccess.SaveAll( configuration.ConfigID, configuration.Descriptions );

			return configuration;
		}

		/// <summary>
		/// Allows only letters, digits, underscore, dot, space and comma. "Name DESC, Keyword"
		/// passes, while "Name;" fails on the semicolon. An empty string passes.
		/// </summary>
		private bool IsSafeSortByText( string sortBy )
		{
			foreach ( char c in sortBy )
			{
				if ( !Char.IsLetterOrDigit( c ) && c != '_' && c != '.' && c != ' ' && c != ',' )
					return false;
			}
			return true;
		}

		/// <summary>
		/// Null, blank or rejected text yields no ORDER BY at all. Text starting with configid in
		/// any case gets the Configuration prefix, so "ConfigID DESC" becomes "ORDER BY
		/// Configuration.ConfigID DESC". Other text passes through: "Name" gives "ORDER BY Name".
		/// </summary>
		private string CreateSortByText( string sortBy )
		{
			if ( sortBy == null || sortBy.Trim() == "" )
				return "";

			if ( !IsSafeSortByText( sortBy ) )
				return "";

			if ( sortBy.ToLower().StartsWith( "configid" ) )
				return "ORDER BY Configuration." + sortBy;

			return "ORDER BY " + sortBy;
		}

		private string ConditionSearchField( string searchTerm, string [] searchFieldList, System.Collections.ArrayList parameters )
		{
			if ( !String.IsNullOrEmpty( searchTerm ) )
			{
				// Split the search term into an array of words
				string[] words = StringUtilities.SplitString( searchTerm, new char [] { ' ', '@', ';', '\'' } );
				string result = "";
				int count;

				// Convert the search term using the appropriate format

				for ( count = 0; count < words.Length; count++ )
				{
					if ( count == 0 )
					{
						result += " AND (";
					}

					for ( int j = 0; j < searchFieldList.Length; j++ )
					{
						string columnName = searchFieldList [ j ];

						if ( j == 0 && count == 0 )
							result += " ";
						else
							result += " OR ";

						result += columnName;

						parameters.Add( DataAccess.CreateParameterString( "%" + words [ count ] + "%" ) );

						result += " LIKE @"+ columnName + count;
					}

					// Closing only after the last word keeps all words in one parenthesised group.
					// If the split yields no words, the loop never runs and the result is empty.
					if ( count == ( words.Length - 1 ) )
						result += " ) ";
				}

				return result;
			}
			else
				return "";
		}

		/// <summary>
		/// A ConfigID of "0" marks an unsaved configuration and takes the insert path; any other ID
		/// updates by Name. scope.Complete is reached only when Create or Update returns without
		/// throwing.
		/// </summary>
		public Configuration Save( Configuration configuration )
		{
			Configuration result;
			using ( DataTransactionScope scope = new DataTransactionScope() )
			{
				if ( configuration.ConfigID == "0" )
					result = Create( configuration );
				else
					result = Update( configuration );

				scope.Complete();
			}
			return result;
		}

		public Configuration UpdateValue( Configuration configuration, string newValue )
		{
			// Delegates with Store.Null, so the value is saved under the StoreID that Store.Null
			// carries.
			return UpdateValue( configuration, newValue, Store.Null );
		}

		public Configuration UpdateValue( Configuration configuration, string newValue, Store store )
		{
			// Throws before any write when CanUseSingleCulture is false; such configurations must
			// use an overload that takes a Culture.
			if ( !configuration.CanUseSingleCulture() )
				throw new DataException( "The configuration '" + configuration.Name +
					"' supports multi-culture and requires culture parameter." );

			_configurationValueAccess.Save( configuration.ConfigID, newValue, store.StoreID );
			configuration.SetValue( newValue, store );
			return configuration;
		}

		public Configuration UpdateValue( Culture culture, Configuration configuration, string newValue )
		{
			return UpdateValue( culture, configuration, newValue, Store.Null );
		}

		public Configuration UpdateValue( Culture culture, Configuration configuration, string newValue, Store store )
		{
			// Culture.Null always passes; any other culture needs CanUseMultiCulture. The check
			// runs before the database write, so a rejected call changes nothing.
			if ( culture.CultureID != Culture.Null.CultureID && !configuration.CanUseMultiCulture() )
				throw new DataException( "The configuration " +
					"'" + configuration.Name +
					"' does not support multi-culture and does not accept culture parameter. " );

			// Database first, then the in-memory object, so the object reflects a value only after
			// its save returned without an exception.
			_configurationValueAccess.Save( culture.CultureID, configuration.ConfigID, newValue, store.StoreID );
			configuration.SetValue( culture.CultureID, newValue, store.StoreID );

			return configuration;
		}

		public IList<Configuration> GetAll()
		{
			// Three full-table selects are joined in memory by ConvertConfigurationTableToList, so
			// the work grows with all three tables.
			DataTable configTable = DataAccess.ExecuteSelect(
				"SELECT ConfigID, Name, Searchable, ConfigType, SelectionValues, SelectionNames, SelectionImages, ParentConfigName, DisplayUserControl, EnablerConfigName, FieldValidation FROM Configuration; " );

			DataTable configValueTable = DataAccess.ExecuteSelect(
				"SELECT ConfigID, CultureID, ItemValue, StoreID FROM " + ConfigurationValueAccess.tableName + "; " );

			DataTable configDescriptionTable = DataAccess.ExecuteSelect(
				"SELECT ConfigID, CultureID, MainGroup, SubGroup, Description, Keyword, DisplayName FROM " + ConfigurationDescriptionAccess.tableName + "; " );

			return ConvertConfigurationTableToList( configTable, configValueTable, configDescriptionTable );
		}

		public IList<Configuration> SearchConfiguration( Culture culture, string sortBy, string searchTerm, string[] searchFieldList )
		{
			// Parameters are added in the order their placeholders appear in the SQL: @CultureID,
			// then @Searchable, then those added by ConditionSearchField.
			ArrayList parameters = new ArrayList();

			parameters.Add( DataAccess.CreateParameterString(RepositoryUtilities.GetCultureID(culture)) );
			parameters.Add( DataAccess.CreateParameterBool( true ) );

			// Only rows with Searchable true are returned. The description subquery is limited to
			// the requested culture before the LEFT JOIN, so only that culture's descriptions are
			// joined.
			string sql =
				"SELECT " + AllConfigFieldsWithConfigDescription +
				"FROM Configuration" +
				" LEFT JOIN " +
				"     (SELECT * FROM " + ConfigurationDescriptionAccess.tableName + " WHERE CultureID = @CultureID) AS L " +
				"     ON Configuration.ConfigID = L.ConfigID " +
				"     WHERE " +
				" Searchable = @Searchable " +
				ConditionSearchField(searchTerm, searchFieldList, parameters) +
				CreateSortByText( sortBy ) + "; ";

			DataTable configTable = DataAccess.ExecuteSelect(sql, DataAccess.ConvertArrayListToDbParameters(parameters) );

			return ConvertConfigurationTableToList( culture, configTable );
		}

		/// <summary>
		/// Filters configuration rows by parent name but still loads the whole value and
		/// description tables. Only children whose ConfigID is among the results get attached.
		/// </summary>
		public IList<Configuration> GetByParentConfigName( string configName )
		{
			string sql =
				"SELECT " + AllConfigFields +
				"FROM Configuration WHERE " +
				" ParentConfigName = @ParentConfigName ;";

			DataTable configTable = DataAccess.ExecuteSelect( sql, DataAccess.CreateParameterString( configName ) );

			DataTable configValueTable = DataAccess.ExecuteSelect(
				"SELECT ConfigID, CultureID, ItemValue, StoreID FROM " + ConfigurationValueAccess.tableName + "; " );

			DataTable configDescriptionTable = DataAccess.ExecuteSelect(
				"SELECT ConfigID, CultureID, MainGroup, SubGroup, Description, Keyword, DisplayName FROM " + ConfigurationDescriptionAccess.tableName + "; " );

			return ConvertConfigurationTableToList( configTable, configValueTable, configDescriptionTable );
		}

		/// <summary>
		/// Same loading pattern as GetByParentConfigName, filtered on EnablerConfigName.
		/// </summary>
		public IList<Configuration> GetByEnablerConfigName( string configName )
		{
			string sql =
				"SELECT " + AllConfigFields +
				"FROM Configuration WHERE " +
				" EnablerConfigName = @EnablerConfigName ;";

			DataTable configTable = DataAccess.ExecuteSelect( sql, DataAccess.CreateParameterString( configName ) );

			DataTable configValueTable = DataAccess.ExecuteSelect(
				"SELECT ConfigID, CultureID, ItemValue, StoreID FROM " + ConfigurationValueAccess.tableName + "; " );

			DataTable configDescriptionTable = DataAccess.ExecuteSelect(
				"SELECT ConfigID, CultureID, MainGroup, SubGroup, Description, Keyword, DisplayName FROM " + ConfigurationDescriptionAccess.tableName + "; " );

			return ConvertConfigurationTableToList( configTable, configValueTable, configDescriptionTable );
		}

		public void DeleteAll()
		{
			// Clears the main table and both child tables with three separate statements; no
			// transaction scope is opened here.
			DataAccess.ExecuteNonQuery( "DELETE FROM Configuration; " );
			DataAccess.ExecuteNonQuery( "DELETE FROM " + ConfigurationValueAccess.tableName + "; " );
			DataAccess.ExecuteNonQuery( "DELETE FROM " + ConfigurationDescriptionAccess.tableName + "; " );
		}

		public void DeleteConfigValueByStoreID( string storeID )
		{
			// Removes only the value rows for one store; configuration rows and descriptions stay.
			DataAccess.ExecuteNonQuery( "DELETE FROM " + ConfigurationValueAccess.tableName + " WHERE StoreID = @StoreID ; ",
				DataAccess.CreateParameterString( storeID )
			);
		}

		/// <summary>
		/// Shared by Create, Update and the UpdateValue overloads to write child rows under a
		/// ConfigID.
		/// </summary>
		private ConfigurationValueAccess _configurationValueAccess = new ConfigurationValueAccess();
		private ConfigurationDescriptionAccess _configurationDescriptionAccess = new ConfigurationDescriptionAccess();
	}


}
