/*
 * Holds the fixed set of widget builders (AddThis, LivePerson, LikeBox) and builds the
 * configuration entries that the site needs for each widget. For every builder it produces four
 * settings: enabled flag, code type, custom code and parameter values. These are listed either by
 * name or as a ConfigurationCollection keyed by name. Both lists are rebuilt on every read from
 * each builder's Widget. Construct only forwards to a builder's BuildCode.
 */
using System;
using System.Collections;

using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Configurations;
using Torvalio.WebAppLib;

namespace Torvalio.WebUI.Widget
{
	public class WidgetDirector
	{
		#region Constructor

		/// <summary>
		/// The order of this array sets the order of the names and configurations that the
		/// properties below return.
		/// </summary>
		public WidgetDirector()
		{
			widgetBuilderSupport = new WidgetBuilder[] { 
				new AddThisBuilder(),
				new LivePersonBuilder(),
				new LikeBoxBuilder()
			};
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// This only runs the builder's BuildCode. Nothing is returned, and the result is read from
		/// the builder's Widget.
		/// </summary>
		public void Construct( WidgetBuilder WidgetBuilder )
		{
			WidgetBuilder.BuildCode();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Builds one configuration with a single value and one English description. A Single value
		/// is stored under culture "0" and store "0", so cultureID and storeID are used for the
		/// value only in the MultiCulture case. cultureID still sets the description's culture.
		/// </summary>
		private Configuration CreateConfigConditionally(
			ValueType valueType,
			string cultureID,
			string name,
			string itemValue,
			string mainGroup,
			string subGroup,
			string description,
			string keyword,
			string displayName,
			bool searchable,
			Configuration.ConfigurationType configType,
			string selectionValues,
			string selectionNames,
			string selectionImages,
			string parentConfigName,
			string displayUserControl,
			string enablerConfigName,
			string fieldValidation,
			string storeID )
		{
			Configuration configuration = new Configuration( name );
			ConfigurationValue value;
			if ( valueType == ValueType.Single )
				value = new ConfigurationValue( "0", "0" );
			else
				value = new ConfigurationValue( cultureID, storeID );
			value.ItemValue = itemValue;
			configuration.Values.Add( value );

			ConfigurationDescription description1 = new ConfigurationDescription( cultureID );
			description1.Description = description;
			description1.Keyword = keyword;
			description1.DisplayName = displayName;
			description1.MainGroup = mainGroup;
			description1.SubGroup = subGroup;
			configuration.Descriptions.Add( description1 );
			configuration.Searchable = searchable;
			configuration.ConfigType = configType;
			configuration.SelectionValues = selectionValues;
			configuration.SelectionNames = selectionNames;
			configuration.SelectionImages = selectionImages;
			configuration.ParentConfigName = parentConfigName;
			configuration.DisplayUserControl = displayUserControl;
			configuration.EnablerConfigName = enablerConfigName;
			configuration.FieldValidation = fieldValidation;

			return configuration;
		}

		/// <summary>
		/// Shorter form for plain text settings. It sets only the value, the description and its
		/// groups, and leaves keyword, display name, type, selections and the other properties as
		/// Configuration gives them.
		/// </summary>
		private Configuration CreateConfigConditionally(
		   ValueType valueType,
		   string cultureID,
		    string name,
		    string itemValue,
		    string mainGroup,
		   string subGroup,
		    string description,
		    string storeID )
		{
			Configuration configuration = new Configuration( name );
			ConfigurationValue value;
			if ( valueType == ValueType.Single )
				value = new ConfigurationValue( "0", "0" );
			else
				value = new ConfigurationValue( cultureID, storeID );
			value.ItemValue = itemValue;
			configuration.Values.Add( value );

			ConfigurationDescription description1 = new ConfigurationDescription( cultureID );
			description1.Description = description;
			description1.MainGroup = mainGroup;
			description1.SubGroup = subGroup;
			configuration.Descriptions.Add( description1 );

			return configuration;
		}

		#endregion

		#region Public Properties

		public WidgetBuilder[] WidgetBuilderSupport
		{
			get { return widgetBuilderSupport; }
		}

		/// <summary>
		/// Gives four names per builder, in the order IsEnabled, Code, ParameterValue, Type. With
		/// three builders, that is twelve names.
		/// </summary>
		public string[] WidgetConfigurationNameAll
		{
			get
			{
				ArrayList list = new ArrayList();

				for ( int i = 0; i < widgetBuilderSupport.Length; i++ )
				{
					list.Add( widgetBuilderSupport[ i ].Widget.ConfigNameIsEnabled );
					list.Add( widgetBuilderSupport[ i ].Widget.ConfigNameCode );
					list.Add( widgetBuilderSupport[ i ].Widget.ConfigNameParameterValue );
					list.Add( widgetBuilderSupport[ i ].Widget.ConfigNameType );
				}

				return (string[])list.ToArray( typeof( string ) );
			}
		}

		/// <summary>
		/// Builds a new collection on each read with four entries per builder, each keyed by its
		/// own configuration name.
		/// </summary>
		public ConfigurationCollection WidgetConfigurationCollection
		{
			get
			{
				ConfigurationCollection configs = new ConfigurationCollection();

				for ( int i = 0; i < widgetBuilderSupport.Length; i++ )
				{
					WidgetBuilder builder = widgetBuilderSupport[ i ];
					// Starts as "False", is edited as YesNo, is searchable and is shown through
					// the WidgetDetails control.
					Configuration configIsEnabled = CreateConfigConditionally(
						ValueType.Single,
						CultureIDs.English,
						builder.Widget.ConfigNameIsEnabled,
						"False",
						"System",
						"Display",
						"This option enables or disables " + builder.Widget.Name,
						"",
						"Enable " + builder.Widget.Name,
						true,
						Configuration.ConfigurationType.YesNo,
						"",
						"",
						"",
						"",
                        "Components/SiteConfig/WidgetDetails.ascx",
						"",
						"",
                        Torvalio.Domain.Stores.Store.Null.StoreID );

					// Defaults to "Default". The choices are "Default|Custom", with matching
					// values and names.
					Configuration configType = CreateConfigConditionally(
						ValueType.Single,
						CultureIDs.English,
						builder.Widget.ConfigNameType,
						"Default",
						"System",
						"System",
						"This option is set for code type selection.",
						"",
						"Select code type",
						false,
						Configuration.ConfigurationType.SelectOne,
						"Default|Custom",
						"Default|Custom",
						"",
						"",
						"",
						"",
						"",
                        Torvalio.Domain.Stores.Store.Null.StoreID );

					// Custom code and parameters both start empty and use the shorter overload.
					Configuration configCode = CreateConfigConditionally(
						ValueType.Single,
						CultureIDs.English,
						builder.Widget.ConfigNameCode,
						"",
						"System",
						"Display",
						"This is custom code for widget.",
                        Torvalio.Domain.Stores.Store.Null.StoreID );

					Configuration configParameter = CreateConfigConditionally(
						ValueType.Single,
						CultureIDs.English,
						builder.Widget.ConfigNameParameterValue,
						"",
						"System",
						"Display",
						"This are parameter values.",
                        Torvalio.Domain.Stores.Store.Null.StoreID );

					// Each entry is added under the same name that WidgetConfigurationNameAll
					// lists, so the two properties agree on the keys.
					configs.Add( builder.Widget.ConfigNameIsEnabled, configIsEnabled );
					configs.Add( builder.Widget.ConfigNameType, configType );
					configs.Add( builder.Widget.ConfigNameCode, configCode );
					configs.Add( builder.Widget.ConfigNameParameterValue, configParameter );
				}

				return configs;
			}
		}

		/// <summary>
		/// Chooses whether CreateConfigConditionally stores the value under culture and store "0"
		/// or under the given culture and store.
		/// </summary>
		private enum ValueType
		{
			Single,
			MultiCulture
		}

		private WidgetBuilder[] widgetBuilderSupport;

		#endregion
	}
}
