/*
 * Seeds, refreshes and resets the store's configuration entries through the data-access layer, and
 * answers whether a named entry exists. SetUpTestValues deletes every entry and reseeds.
 * UpdateNewConfigValue reseeds without deleting, then writes each value stored before the pass
 * back over the reseeded one. ResetToDefaultValues overwrites a fixed set of values. Seeding runs
 * the Create* groups in a fixed order inside one DataTransactionScope, and each seed call goes
 * through one of two CreateConfigConditionally overloads, which insert a missing entry or refresh
 * the descriptive fields of an existing one while leaving its value alone. Shared state is the
 * _configurations snapshot plus HttpRuntime.Cache entries under the ConfigurationCache_ prefix,
 * and Load refreshes both after every bulk change.
 */
using System;
using System.Collections.Generic;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Configurations;
using System.Data;
using Torvalio.Shared.DataAccess;
using System.Collections;
using Torvalio.Domain.Stores;
using System.Web;
using System.Web.UI;
using Torvalio.WebAppLib;
using System.Web.UI.WebControls;

namespace Torvalio.WebAppLib
{
    /// <summary>
    /// Every member is static, so all callers in the app domain share one _configurations snapshot
    /// and one set of prefixed cache entries. The public entry points are ContainsKey, Load,
    /// SetUpTestValues, ResetToDefaultValues and UpdateNewConfigValue; everything else is private
    /// seeding or resetting.
    /// </summary>
    public static class SystemConfig
    {

        /// <summary>
        /// Chooses how CreateConfigConditionally keys the single value of a new entry. Single
        /// passes NeutralCultureID for both ConfigurationValue constructor arguments and ignores
        /// the storeID parameter. MultiCulture passes the caller's culture and store, so other
        /// cultures can get their own values later, as UpdateValueConditionally does for Thai.
        /// </summary>
        private enum ValueType
        {
            /// <summary>
            /// The value is keyed by "0". UpdateNewConfigValue recognises such rows by that literal
            /// and restores them through the UpdateValue overload that takes no culture, and
            /// ResetCompanyDetails resets the Single company entries the same way.
            /// </summary>
            Single,
            /// <summary>
            /// The value is keyed by the culture passed in, which is English in every seed call of
            /// this class. A later culture-specific value, such as a Thai one, is written through
            /// UpdateValueConditionally, not through the create overloads.
            /// </summary>
            MultiCulture
        }
        /// <summary>
        /// A plain bundle of strings for one entry's name, value, main group, sub group and
        /// description. Each field corresponds to a parameter of the short
        /// CreateConfigConditionally overload, and nothing in the struct ties the fields together.
        /// </summary>
        public struct ConfigurationDetails
        {
            public string Name;
            /// <summary>
            /// Values in this class are always text: flags are the strings "True" and "False",
            /// counts are digit strings, and lists are comma- or pipe-separated strings.
            /// </summary>
            public string ItemValue;
            public string MainGroup;
            public string SubGroup;
            public string Description;
        }

        /// <summary>
        /// Every cached configuration table is stored under this prefix plus a culture ID, so Load
        /// can drop all of them with one ClearCacheWithPrefix call. A table cached under a key
        /// without this prefix would survive Load.
        /// </summary>
        private const string CachePrefix = "ConfigurationCache_";
        /// <summary>
        /// Culture ID "0" marks values that do not vary by culture. UpdateValueConditionally skips
        /// it, ContainsKey reads the cache under it, and UpdateNewConfigValue tests the literal
        /// "0", which has to stay equal to this constant for that restore step to treat Single
        /// values correctly.
        /// </summary>
        private const string NeutralCultureID = "0";

        /// <summary>
        /// Snapshot of DataAccessContext.Configurations taken by Load. Only the short
        /// CreateConfigConditionally overload reads it, to fetch an existing entry by name, so Load
        /// has to run after bulk deletes or inserts to keep the snapshot in step with the stored
        /// rows.
        /// </summary>
        private static ConfigurationCollection _configurations;

        /// <summary>
        /// Runs once, before the first member of this class is used. It takes the snapshot and then
        /// calls Load, which clears every prefixed cache entry and takes the snapshot again, so the
        /// first caller starts with no cached table left in HttpRuntime.Cache under this prefix.
        /// </summary>
        static SystemConfig()
        {
            _configurations = DataAccessContext.Configurations;
            Load();
        }

        /// <summary>
        /// Builds the cache key by concatenation. For the neutral culture "0" the key is
        /// "ConfigurationCache_0", which is the only key ContainsKey ever asks for.
        /// </summary>
        private static string GenerateCacheName( string cultureID )
        {
            return CachePrefix + cultureID;
        }

        /// <summary>
        /// Returns the configuration list from HttpRuntime.Cache and loads it from the repository
        /// on a miss. The cultureID only selects the cache key: the repository call takes no
        /// culture, so a list cached under any key holds the same GetAll result. The list is stored
        /// through the cache indexer, which sets no expiration, so it stays until Load clears the
        /// prefix or the cache evicts it under memory pressure.
        /// </summary>
        private static IList<Configuration> GetConfigTable( string cultureID )
        {
            string cacheName = GenerateCacheName( cultureID );
            // A missing key yields null, which sends control to the load below. A cached object of
            // another type would make this cast throw InvalidCastException.
            IList<Configuration> configurations =
                (IList<Configuration>) HttpRuntime.Cache[cacheName];

            if ( configurations == null )
            {
                // GetAll's result is cast to IList<Configuration>. A result that does not
                // implement that interface throws InvalidCastException here, before anything is
                // cached.
                configurations = (IList<Configuration>)
                    DataAccessContext.ConfigurationRepository.GetAll();

                // Later calls with the same culture ID reuse this list instead of querying the
                // repository, until Load removes every key under the prefix.
                HttpRuntime.Cache[cacheName] = configurations;
            }

            return configurations;
        }

        /// <summary>
        /// Finds the position of the description for cultureID by a linear scan and returns the
        /// first match. For example, descriptions stored in the order English, Thai give 1 when
        /// asked for Thai. An entry with no description for that culture makes it throw; both
        /// CreateConfigConditionally overloads call it on existing entries, so such an entry stops
        /// the whole seeding pass at that call.
        /// </summary>
        private static int GetDescriptionIndex( string cultureID,
            Configuration config )
        {
            for ( int i = 0; i < config.Descriptions.Count; i++ )
            {
                // Plain string equality, so case and any leading zeros in the culture ID both
                // matter.
                if ( config.Descriptions[i].CultureID == cultureID )
                    return i;
            }
            // The message names the missing culture but not the entry, so a failure during seeding
            // has to be traced from the call stack to the seed call that caused it.
            throw new Exception( "Unknown cultureID " + cultureID +
                " for ConfigurationDescription" );
        }

        /// <summary>
        /// Seeds an entry that has only a value, main and sub groups and description text. A new
        /// entry gets exactly one value and one description and is saved. An existing entry keeps
        /// its value and groups and has only its description text replaced, and only when that text
        /// differs, so rerunning seeding never resets a merchant's setting. The configuration cache
        /// is cleared on every call, whichever branch runs.
        /// </summary>
        private static void CreateConfigConditionally(
            ValueType valueType,
            string cultureID,
            string name,
            string itemValue,
            string mainGroup,
            string subGroup,
            string description,
            string storeID )
        {
            // Existence is checked against the cached configuration table, which goes through
            // ContainsKey and GetConfigTable. The rich overload below checks
            // DataAccessContext.Configurations instead.
            if ( !ContainsKey( name ) )
            {
                // The new entry is built in memory and reaches storage only through the Save call
                // below, together with its value and description.
                Configuration config = new Configuration( name );

                ConfigurationValue cv;
                // Single uses the neutral ID for both constructor arguments and so ignores
                // storeID. MultiCulture uses the caller's culture and store, which in every seed
                // call here is English with Store.Null.StoreID.
                if ( valueType == ValueType.Single )
                    cv = new ConfigurationValue( NeutralCultureID, NeutralCultureID );
                else
                    cv = new ConfigurationValue( cultureID, storeID );

                // The default is written only at creation. The existing-entry branch below never
                // touches ItemValue, so editing a default in a seed call changes new installations
                // only, not existing ones.
                cv.ItemValue = itemValue;
                config.Values.Add( cv );

                // The description is registered under cultureID. GetDescriptionIndex must find it
                // there on later runs, or the existing branch throws.
                ConfigurationDescription cd = new ConfigurationDescription( cultureID );
                cd.Description = description;
                // Groups are set only on creation. Changing MainGroup or SubGroup in a seed call
                // leaves existing entries in their old groups, because the branch below never
                // writes them.
                cd.MainGroup = mainGroup;
                cd.SubGroup = subGroup;
                config.Descriptions.Add( cd );

                // Saves the entry together with its one value and one description.
                DataAccessContext.ConfigurationRepository.Save( config );
            }
            else
            {
                //Search for configName in the configurations collection.
                Configuration config = _configurations[name];
                // Only the description for cultureID takes part in the comparison. Groups, the
                // value and descriptions in other cultures are left as stored.
                int index = GetDescriptionIndex( cultureID, config );

                // String inequality compares values ordinally, so any change of wording or HTML in
                // the seed text triggers one save on the next pass, while identical text saves
                // nothing.
                if ( config.Descriptions[index].Description != description )
                {
                    config.Descriptions[index].Description = description;

                    DataAccessContext.ConfigurationRepository.Save( config );
                }
            }
            // Runs even when nothing was saved, so every seed call clears the configuration cache
            // once.
            DataAccessContext.ClearConfigurationCache();
        }

        /// <summary>
        /// Seeds an entry together with its editor metadata: control type, option lists, parent and
        /// enabler names, user control, validation and the searchable flag. A missing entry is
        /// created with all of them. For an existing entry, every metadata field plus the keyword,
        /// display name and description is compared, and if any one differs they are all
        /// overwritten and saved once. The stored value and the main and sub groups of an existing
        /// entry are never changed here.
        /// </summary>
        private static void CreateConfigConditionally(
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
            // Existence is checked against DataAccessContext.Configurations, so an entry created
            // earlier in the same pass is found.
            if ( !DataAccessContext.Configurations.ContainsKey( name ) )
            {
                // The new entry is built in memory first. Metadata set below lives on the entry
                // itself, while keyword, display name and groups live on the per-culture
                // description.
                Configuration config = new Configuration( name );

                ConfigurationValue cv;
                // Single uses the neutral ID for both constructor arguments and ignores storeID.
                // MultiCulture keys the value by the caller's culture and store, as the SEO
                // templates do.
                if ( valueType == ValueType.Single )
                    cv = new ConfigurationValue( NeutralCultureID, NeutralCultureID );
                else
                    cv = new ConfigurationValue( cultureID, storeID );

                // The default value is applied only here, on creation. The existing-entry branch
                // has no ItemValue assignment, so stored values survive every rerun.
                cv.ItemValue = itemValue;
                config.Values.Add( cv );

                // Keyword and DisplayName are per-description fields. Every seed call passes an
                // empty keyword and puts the label in DisplayName.
                ConfigurationDescription cd = new ConfigurationDescription( cultureID );
                cd.Description = description;
                cd.Keyword = keyword;
                cd.DisplayName = displayName;
                cd.MainGroup = mainGroup;
                cd.SubGroup = subGroup;
                config.Descriptions.Add( cd );

                // These fields belong to the entry, not to a culture, so all of its descriptions
                // and values share one control type, one option list and one validation string.
                config.Searchable = searchable;
                config.ConfigType = configType;
                // Seed calls pass SelectionValues and SelectionNames as pipe-separated lists of
                // equal length, for example "True|False" with "Yes|No". The pair is stored exactly
                // as given; nothing here checks that the counts match.
                config.SelectionValues = selectionValues;
                config.SelectionNames = selectionNames;
                config.SelectionImages = selectionImages;
                // ParentConfigName and EnablerConfigName hold other entries' names as plain text.
                // Nothing here checks that those entries exist, so seed order does not affect
                // creation.
                config.ParentConfigName = parentConfigName;
                config.DisplayUserControl = displayUserControl;
                config.EnablerConfigName = enablerConfigName;
                // The validation string, such as "Required|Integer", is stored verbatim. This
                // class neither parses nor applies it.
                config.FieldValidation = fieldValidation;

                DataAccessContext.ConfigurationRepository.Save( config );
            }
            else
            {
                //Search for configName in the configurations collection.
                Configuration config = DataAccessContext.Configurations[name];
                // Throws if the stored entry lacks a description for cultureID, which stops the
                // pass before any comparison happens.
                int index = GetDescriptionIndex( cultureID, config );
                // Compares every field this overload owns. Because != on strings treats null and
                // "" as different, a stored null in any text field compared with a seeded ""
                // counts as a difference and triggers a rewrite.
                bool isInconsistent = config.ConfigType != configType ||
                    config.Searchable != searchable ||
                    config.SelectionValues != selectionValues ||
                    config.SelectionNames != selectionNames ||
                    config.SelectionImages != selectionImages ||
                    config.ParentConfigName != parentConfigName ||
                    config.DisplayUserControl != displayUserControl ||
                    config.EnablerConfigName != enablerConfigName ||
                    config.FieldValidation != fieldValidation ||
                    config.Descriptions[index].Keyword != keyword ||
                    config.Descriptions[index].DisplayName != displayName ||
                    config.Descriptions[index].Description != description;

                if ( isInconsistent )
                {
                    // All fields are rewritten together, not only the differing ones, so a changed
                    // option label also reasserts the type, parent, enabler and validation from
                    // the seed call.
                    config.ConfigType = configType;
                    config.Searchable = searchable;
                    config.SelectionValues = selectionValues;
                    config.SelectionNames = selectionNames;
                    config.SelectionImages = selectionImages;
                    config.ParentConfigName = parentConfigName;
                    config.DisplayUserControl = displayUserControl;
                    config.EnablerConfigName = enablerConfigName;
                    config.FieldValidation = fieldValidation;

                    // Only the description for cultureID is touched. Descriptions in other
                    // cultures keep their own keyword, display name and text.
                    config.Descriptions[index].Keyword = keyword;
                    config.Descriptions[index].DisplayName = displayName;
                    config.Descriptions[index].Description = description;

                    // One Save per changed entry. Entries that already match cost a comparison but
                    // no write.
                    DataAccessContext.ConfigurationRepository.Save( config );
                }
            }
            // As in the short overload, the cache is cleared on every call, even when no save
            // happened.
            DataAccessContext.ClearConfigurationCache();
        }

        /// <summary>
        /// Writes itemValue as one entry's value for one culture and store. The only condition is
        /// the culture: null, empty or the neutral "0" makes it do nothing. It never compares with
        /// the stored value, so every seeding pass writes the given text again, and
        /// UpdateNewConfigValue afterwards puts back the value stored before the pass. The entry is
        /// looked up in DataAccessContext.Configurations, so the create call for that name has to
        /// come first, which is why each call directly follows one.
        /// </summary>
        private static void UpdateValueConditionally(
            string cultureID,
            string name,
            string itemValue,
            string storeID )
        {
            if ( !String.IsNullOrEmpty( cultureID ) &&
                cultureID != NeutralCultureID )
            {
                // Culture and store are loaded by ID on every call. The store ID passed by every
                // caller here is Store.Null.StoreID.
                Culture culture = DataAccessContext.CultureRepository.GetOne( cultureID );
                Store store = DataAccessContext.StoreRepository.GetOne( storeID );
                // The repository receives the culture, the entry, the text and the store together,
                // so the value written is the one for that culture and store.
                DataAccessContext.ConfigurationRepository.UpdateValue( culture,
                    DataAccessContext.Configurations[name], itemValue, store );
            }
        }

        /// <summary>
        /// Seeds the outgoing-mail settings, all with main group "System" and sub group "Mail".
        /// Every call uses the short overload with ValueType.Single, so on a rerun only description
        /// text can change, while host, port, flags and credentials keep whatever is stored.
        /// </summary>
        private static void CreateMailServerConfiguration()
        {
            // The host default is stored as text under the neutral culture. Changing it here
            // affects only installations where the entry does not exist yet.
            CreateConfigConditionally(
                    ValueType.Single,
                    CultureIDs.English,
                    "SmtpServer",
                    "127.0.0.1",
                    "System",
                    "Mail",
                    "Enter your name or IP of your outgoing mail server",
                    Store.Null.StoreID );

            // The flag is the text "False", the form that every boolean entry in this class uses.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "SmtpSslRequired",
                "False",
                "System",
                "Mail",
                "Select &ldquo;Yes&rdquo; to enable secure connection to your SMTP. If this option is selected,<br />data encryption will be used for accessing SMTP. Please check with your email<br />provider whether they support secure log on.",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "SmtpPort",
                "25",
                "System",
                "Mail",
                "Enter the port for this SMTP server. The default value is 21.",
                Store.Null.StoreID );

            // Credentials start empty, and since the short overload never overwrites a value,
            // entries filled in by the merchant survive reseeding.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "SmtpUserName",
                "",
                "System",
                "Mail",
                "Email User Name",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "SmtpPassword",
                "",
                "System",
                "Mail",
                "Email Password",
                Store.Null.StoreID );

            // None of the mail entries names another entry, so their order within this method is
            // free.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "SmtpAuthenRequired",
                "False",
                "System",
                "Mail",
                "Select this option to connect to your SMTP server with user name and password.",
                Store.Null.StoreID );
        }
        /// <summary>
        /// Seeds the merchant identity, contact addresses, greeting texts and map settings. It is
        /// the first group run by SetUpTestValuesNoDelete, so after a DeleteAll these entries are
        /// created before any other. SiteName and SiteDescription are MultiCulture: the English
        /// value is created first and the Thai value is written straight after by
        /// UpdateValueConditionally, which needs the entry to exist. The greeting toggles and the
        /// map toggle use the rich overload, and the remaining entries use the short one.
        /// </summary>
        private static void CreateMerchantDetails()
        {
            // MultiCulture, so the English value is keyed by the English culture ID and
            // Store.Null.StoreID rather than by "0", which leaves room for the Thai value written
            // next.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "SiteName",
                "TorvalioCart",
                "Merchant",
                "Merchant",
                "This is your website name. This is not the value that will appear on the title bar <br />of the first page of your website. For that you should modify the value of &ldquo;Title&rdquo;<br />keyword of &ldquo;Default.aspx&rdquo; page in Langauges menu.",
                Store.Null.StoreID );

            // Writes the Thai value for the entry created just above. This runs on every pass, so
            // the Thai value is rewritten each time; UpdateNewConfigValue is what restores a Thai
            // value edited before the pass.
            UpdateValueConditionally( CultureIDs.Thai, "SiteName", "ร้านค้าออนไลน์",
                Store.Null.StoreID );

            // A second MultiCulture pair: English value now, Thai value on the following call.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "SiteDescription",
                "E-Commerce Solution",
                "Merchant",
                "Merchant",
                "This description will be put in HTML &lt;meta&gt; tag, which will be used <br />by search engines such as Google to describe your page",
                Store.Null.StoreID );

            // Same pattern as SiteName; it must stay after the create call for SiteDescription or
            // the entry lookup has nothing to find.
            UpdateValueConditionally( CultureIDs.Thai, "SiteDescription", "ระบบอีคอมเมิร์ซ",
                Store.Null.StoreID );
            // From here the merchant entries are Single: one value under "0" that every culture
            // shares.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CustomerServiceEmail",
                "service@localhost",
                "Merchant",
                "Merchant",
                "Email address for customer service account",
                Store.Null.StoreID );

            // The flag and the address below it are independent short-overload entries, so no
            // parent or enabler link ties them together in storage.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "EnableErrorLogEmail",
                "False",
                "Merchant",
                "Merchant",
                "Email notification when an error occurs",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ErrorLogEmail",
                "error@localhost",
                "Merchant",
                "Merchant",
                "Email address for error notification",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ContactUsEmail",
                "contactus@localhost",
                "Merchant",
                "Merchant",
                "Contact email address",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "AutoSenderEmail",
                "autosender@localhost",
                "Merchant",
                "Merchant",
                "Email address to be shown in 'From' field when an automated email has been generated",
                Store.Null.StoreID );

            // Starts empty and, like every short-overload value, keeps any text stored later.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DomainRegistrationKey",
                "",
                "Merchant",
                "Merchant",
                "DomainRegistrationKey Store Value",
                Store.Null.StoreID );

            // MultiCulture with no Thai follow-up call, so only an English value is created.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "SiteKeyword",
                "",
                "Merchant",
                "Merchant",
                "This keyword will be put in HTML &lt;meta&gt; tag, which will be used <br />by search engines such as Google to describe your page.<br/>The keyword can be separated by commas (,)",
                Store.Null.StoreID );
               
            // The first rich-overload call here: a Dropdown whose SelectionValues "True|False"
            // line up with the SelectionNames "Yes|No", so the default "True" is the first option,
            // labelled "Yes". On a rerun the display name and description take part in the
            // comparison, and the value does not.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "EnableSiteGreetingText",
                "True",
                "Merchant",
                "Merchant",
                "Enable or disable greeting text at storefront.",
                "",
                "Enable Store Greeting Text",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // MultiCulture with an empty English default and no Thai call, so only one value row
            // exists, and a rerun touches only its description.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "SiteGreetingText",
                "",
                "Merchant",
                "Merchant",
                "This keyword will be put in HTML &lt;meta&gt; tag, which will be used <br />by search engines such as Google to describe your page.<br/>The keyword can be separated by commas (,)",
                 Store.Null.StoreID );
            
            // The same toggle shape as EnableSiteGreetingText, with default "True" at the "Yes"
            // position; the text entry it pairs with follows.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "EnableAccountGreetingText",
                "True",
                "Merchant",
                "Merchant",
                "Enable or disable greeting text in MyAccount section.",
                "",
                "Enable MyAccount Greeting Text",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // MultiCulture text entry with an empty default. Its toggle is seeded just above, but
            // no parent or enabler name links the two.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "AccountGreetingText",
                "",
                "Merchant",
                "Merchant",
                "This keyword will be put in HTML &lt;meta&gt; tag, which will be used <br />by search engines such as Google to describe your page.<br/>The keyword can be separated by commas (,)",
                 Store.Null.StoreID );

            // Dropdown default "False", the second value, which lines up with "No".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "EnableMap",
                "False",
                "Merchant",
                "Merchant",
                "Enable or disable map for store location",
                "",
                "Enable Map",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Latitude and Longitude default to "0" and use the short overload, so coordinates
            // entered by the merchant are kept by every later pass.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "Latitude",
                "0",
                "Merchant",
                "Merchant",
                "Latitude of your store location",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "Longitude",
                "0",
                "Merchant",
                "Merchant",
                "Longitude of your store location",
                Store.Null.StoreID );
        }

        /// <summary>
        /// Seeds catalog, stock, review, theme, layout and feature-toggle settings, mostly with the
        /// rich overload so the admin editor gets a control type, option lists and validation.
        /// Several entries point at others by name: the wholesale levels at WholesaleMode as
        /// parent, SiteMapDisplayType at SiteMapEnabled, CanonicalizationStore at
        /// CanonicalizationLayout, and the faceted-search settings at FacetedSearchEnabled, each
        /// seeded earlier in this method. CouponEnabled is also seeded here, and
        /// CreateLayoutConfiguration, which runs next, names it as an enabler.
        /// </summary>
        private static void CreateDisplayConfiguration()
        {
            // Short overload, so a rerun can change the description text but never the stored
            // image path.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "LogoInvoiceImage",
                "Images/logo.gif",
                "Display",
                "Display",
                "Path of image will display at invoice page.",
                Store.Null.StoreID );

            // TextBox whose value is a comma-separated list of counts. According to the
            // description seeded with it, the first number is the default, so "6" alone offers a
            // single choice. FieldValidation "Required|Expression" is stored verbatim.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CategoryItemsPerPage",
                "6",
                "Display",
                "Catalog",
                "This is the number of categories to show in category list page. <br />This is the list of numbers separating by comma (ex. 1, 3, 5, 7).<br />The first value will be the default value. <br />These values are selectable in the drop down list in the category list page.",
                "",
                "Number of displayed category",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                 "",
                "",
                "",
                "",
                "Required|Expression",
                Store.Null.StoreID );

            // Same shape as CategoryItemsPerPage. ResetStoreDisplay later writes "4,2,6,8", whose
            // first number, 4, becomes the default under the rule in this description.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DepartmentItemsPerPage",
                "6",
                "Display",
                "Catalog",
                "This is the number of departments to show in department list page. <br />This is the list of numbers separating by comma (ex. 1, 3, 5, 7).<br />The first value will be the default value. <br />These values are selectable in the drop down list in the department list page.",
                "",
                "Number of displayed department",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                 "",
                "",
                "",
                "",
                "Required|Expression",
                Store.Null.StoreID );

            // ResetStoreDisplay sets this one to "3,1,5,7", which makes 3 the default under the
            // first-number rule in its description.
            CreateConfigConditionally(
                  ValueType.Single,
                  CultureIDs.English,
                  "ProductItemsPerPage",
                  "6",
                  "Display",
                  "Catalog",
                  "This is the number of products to show in product list page.<br />This is the list of numbers separating by comma (ex. 1, 3, 5, 7). <br />The first value will be the default value.<br />These values are selectable in the drop down list in the product list page.",
                  "",
                  "Number of displayed products",
                  true,
                  Configuration.ConfigurationType.TextBox,
                  "",
                  "",
                  "",
                  "",
                  "",
                  "",
                  "Required|Expression",
                  Store.Null.StoreID );

            // Main group "System" with sub group "Display", unlike its "Display"/"Catalog"
            // neighbours. Groups of an existing entry are never rewritten, so regrouping here
            // would affect new installations only.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "TellAFriendEnabled",
                "True",
                "System",
                "Display",
                "This option enables or disables tell-a-friend for your website.<br/> If set to “No”, this feature will be disabled. <br/>This is a global setting that affects all products.",
                "",
                "Enable Tell-A-Friend",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // FieldValidation "Required|Integer1,999" is stored exactly as written; this class
            // does not parse it.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "NumberOfSubCategoryMenuColumn",
                "6",
                "Display",
                "Catalog",
                "Determine the number of category columns per row to show in category list at top category menu.",
                "",
                "Number of Displayed Sub Category Menu Column",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Required|Integer1,999",
                Store.Null.StoreID );

            // Shares the validation string of the column count above. The value "6" is written
            // only when the entry is created.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "NumberOfSubCategoryMenuItem",
               "6",
               "Display",
               "Catalog",
               "Determine the number of category items per column to show in category list at top category menu.",
               "",
               "Number of Displayed Sub Category Menu Item",
               true,
               Configuration.ConfigurationType.TextBox,
               "",
               "",
                "",
                "",
               "",
               "",
               "Required|Integer1,999",
                Store.Null.StoreID );


            // Default "2". As with every value, a later seed pass does not replace what is stored.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "NumberOfCategoryColumn",
                "2",
                "Display",
                "Catalog",
                "Determine the number of columns to show on catalog listing page.",
                "",
                "Number of Category Column",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Required|Integer1,999",
                Store.Null.StoreID );

            // Department counterpart of NumberOfCategoryColumn, with the same default and
            // validation.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "NumberOfDepartmentColumn",
                "2",
                "Display",
                "Catalog",
                "Determine the number of columns to show on catalog listing page.",
                "",
                "Number of Department Column",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Required|Integer1,999",
                Store.Null.StoreID );

            // Default "1". The rich overload compares the validation string on rerun, so changing
            // it here rewrites the metadata of existing entries.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "NumberOfProductColumn",
                "1",
                "Display",
                "Catalog",
                "Determine the number of columns to show on product listing page.",
                "",
                "Number of Product Column",
                true,
                 Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Required|Integer1,999",
                Store.Null.StoreID );

            // Dropdown default "True", which lines up with "Yes". ShowQuantity and OutOfStockValue
            // follow in the same "Stock" sub group, and neither names this entry as a parent.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "UseStockControl",
                "True",
                "Display",
                "Stock",
                "This option enables or disables inventory control for your website.<br/> If set to “No”, there will be no out-of-stock. <br/>This is a global setting that affects all products.",
                "",
                "Use Inventory Control",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // Another "True|False"/"Yes|No" toggle. Its long HTML description is compared exactly,
            // so any edit to it causes one save on the next pass.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ShowQuantity",
                "True",
                "Display",
                "Stock",
                "If you set this option to “Yes”, the number of remaining product quantity in stocks will be<br/>displayed in the storefront product details page.<br/>Note: The system will not display quantity numbers for products that use options to keep track of stocks.",
                "",
                "Display Quantity On Hand",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // "Required|Integer" carries no suffix, unlike the column counts above, and it is
            // stored exactly as written.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "OutOfStockValue",
                "2",
                "Display",
                "Stock",
                "Minimal number of items required in stock.<br/>If the items are not greater than this value,<br/>the store front will show the customers that this item is out of stock.",
                "",
                "Out of stock quantity",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Required|Integer",
                Store.Null.StoreID );

            // ResetStoreDisplay later changes this value from the seeded "6" to "4".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RandomProductShow",
                "6",
                "Display",
                "Stock",
                "Determine the number of random products to show on your home page.<br/>The Random Product section is also called Featured Products.",
                "",
                "Number of Random Products",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                 "",
                "",
                "",
                "",
                "Required|Integer1,999",
                Store.Null.StoreID );

            // Searchable true with a blank keyword, as in the neighbouring calls, so on rerun the
            // keyword comparison passes unless a keyword was stored since.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ProductBestSellingShow",
                "2",
                "System",
                "Display",
                "Determine the number of best selling products displayed in the first page.",
                "",
                "Number of Best Selling",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                 "",
                "",
                "",
                "",
                "Required|Integer1,999",
                Store.Null.StoreID );


            // Short overload: a relative image path stored as text, never overwritten after
            // creation.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DefaultImageUrl",
                "Images/Design/DefaultNoImage.gif",
                "Display",
                "Image",
                "Default image to show if product does not have image",
                Store.Null.StoreID );

            // The value list "True|False" pairs with the names "Catalog|Shopping Cart", so the
            // stored "False" sits at the position named "Shopping Cart". The labels here are not
            // Yes/No, so the two lists have to be read together to know what a value means.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "IsCatalogMode",
                "False",
                "Display",
                "Display",
                "This option can be &ldquo;Shopping Cart&rdquo; for a normal online store<br /> or &ldquo;Catalog&rdquo; for a catalog-only website.<br />Please see User Manual for more details.",
                "",
                "Website Mode",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Catalog|Shopping Cart",
                 "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // Custom type: DisplayUserControl names the .ascx path and the option lists stay
            // empty. The same control path appears on all five wholesale entries, this one and the
            // four that name it as parent below.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "WholesaleMode",
                "0",
                "Display",
                "Display",
                "This option can enable the wholesale mode, which allows users flagged<br />with &ldquo;Wholesale&rdquo; to shop with special prices.<br />Please see TorvalioCart User Manual for more details.",
                "",
                "Wholesale Mode",
                true,
                Configuration.ConfigurationType.Custom,
                "",
                "",
                "",
                "",
                "Components/SiteConfig/Wholesale.ascx",
                 "",
                "",
                 Store.Null.StoreID );

            // Searchable false, with ParentConfigName "WholesaleMode". The parent is seeded
            // directly above, although only its name is stored here.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "WholesaleLevel",
                "0",
                "Display",
                "Display",
                "Set wholesale level for wholesale customer.",
                "",
                "Number of Wholesale Levels",
                false,
                Configuration.ConfigurationType.Custom,
                "",
                "",
                "",
                "WholesaleMode",
                "Components/SiteConfig/Wholesale.ascx",
                "",
                "",
                Store.Null.StoreID );

            // Default "0". Discount levels 1 to 3 share the parent and control of WholesaleLevel
            // and differ only in name, description and display name.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DiscountLevel1",
                "0",
                "Display",
                "Display",
                "Set Discount percentage of wholesale price for wholesale customer level 1.",
                "",
                "Discount Level 1",
                false,
                Configuration.ConfigurationType.Custom,
                "",
                "",
                "",
                "WholesaleMode",
                "Components/SiteConfig/Wholesale.ascx",
                "",
                "",
                Store.Null.StoreID );

            // Second of the three discount levels. Its structure matches DiscountLevel1 field for
            // field.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DiscountLevel2",
                "0",
                "Display",
                "Display",
                "Set Discount percentage of wholesale price for wholesale customer level 2.",
                "",
                "Discount Level 2",
                false,
                Configuration.ConfigurationType.Custom,
                "",
                "",
                "",
                "WholesaleMode",
                "Components/SiteConfig/Wholesale.ascx",
                "",
                "",
                Store.Null.StoreID );

            // Third discount level. Adding a fourth would take another call of this shape; nothing
            // else in this class counts the levels.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DiscountLevel3",
                "0",
                "Display",
                "Display",
                "Set Discount percentage of wholesale price for wholesale customer level 3.",
                "",
                "Discount Level 3",
                false,
                Configuration.ConfigurationType.Custom,
                "",
                "",
                "",
                "WholesaleMode",
                "Components/SiteConfig/Wholesale.ascx",
                "",
                "",
                Store.Null.StoreID );

            // Default "True", the "Yes" position. ResetStoreDisplay writes "True" back here, so a
            // reset leaves the seeded value.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RetailPriceMode",
                "True",
                "Display",
                "Display",
                "If this option is disabled, the retail price will not be shown in the storefront<br/>as well as the Product menu in Admin website.",
                "",
                "Show Retail Price",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // ResetStoreDisplay also writes "False" here, matching the seed.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ShowSkuMode",
                "False",
                "Display",
                "Display",
                "If this option is enabled, the product SKU will display in product details page.",
                "",
                "Show Product SKU",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                 "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // Grouped under "System"/"Display" like the review and rating entries that follow.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "MerchantRating",
                "True",
                "System",
                "Display",
                "Enable or disable merchant rating. If disabled, customers cannot see the merchant rating.",
                "",
                "Merchant Rating",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // The same toggle shape as MerchantRating, defaulting to "True".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CustomerRating",
                "True",
                "System",
                "Display",
                "Enable or disable customer rating. If disabled, customers cannot edit or view the customer rating.",
                "",
                "Customer Rating",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Third of the review and rating toggles, with the same option lists.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CustomerReview",
                "True",
                "System",
                "Display",
                "Enable or disable customer review. If disabled, customers cannot see the customer review.",
                "",
                "Customer Review",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Login requirement for reviews, default "True" at the "Yes" position.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "ReviewRequireLogin",
               "True",
               "System",
               "Display",
               "If enabled, customers must login before giving the review.",
               "",
               "Review Require Login",
               true,
               Configuration.ConfigurationType.Dropdown,
               "True|False",
               "Yes|No",
               "",
               "",
               "",
               "",
               "",
                Store.Null.StoreID );

            // Login requirement for ratings, independent of the review one above, since neither
            // names the other.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "RatingRequireLogin",
               "True",
               "System",
               "Display",
               "If enabled, customers must login before giving the rating.",
               "",
               "Rating Require Login",
               true,
               Configuration.ConfigurationType.Dropdown,
               "True|False",
               "Yes|No",
               "",
               "",
               "",
               "",
               "",
                Store.Null.StoreID );

            // A TextBox with an empty FieldValidation, so no rule string is stored, unlike the
            // other numeric boxes. The empty string still takes part in rerun comparisons.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "StarRatingAmount",
                "5",
                "System",
                "Display",
                "This is the global setting for maximum number of stars for rating.",
                "",
                "Number of Stars",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Four-option Dropdown: "UserName" is first in SelectionValues and lines up with "User
            // Name" in SelectionNames.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ReviewDisplayNameBy",
                "UserName",
                "System",
                "Display",
                "The option to display customer name by: Username, Full Name, First Name, or Last Name.",
                "",
                "Display Customer By",
                true,
                Configuration.ConfigurationType.Dropdown,
                "UserName|FullName|FirstName|LastName",
                "User Name|Full Name|First Name|Last Name",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );


            // Default "False", the second option, labelled "No".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "IsDisplayOptionInProductList",
                "False",
                "Display",
                "Display",
                "This configuration determines whether Product Options should be shown<br/>in product list page when customers browse the store.",
                "",
                "Display Option in product list page",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // LogoImage starts empty. ResetStoreDisplay later fills it with an image path through
            // the UpdateValue overload that takes no culture, which matches this Single entry.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "LogoImage",
               "",
               "Display",
               "Display",
               "Merchants can upload the website logo here.",
                Store.Null.StoreID );

            // "70" is text. Width and height are separate entries with the same default.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ThumbnailImageWidth",
                "70",
                "Display",
                "Display",
                "Width of thumbnail Image.",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ThumbnailImageHeight",
                "70",
                "Display",
                "Display",
                "Height of thumbnail Image.",
                Store.Null.StoreID );

            // Parent of SiteMapDisplayType, which is seeded next.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "SiteMapEnabled",
                "True",
                "Display",
                "Display",
                "If this option is disabled, the site map will not show in the store front.",
                "",
                "Display Site Map",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // Child Dropdown of SiteMapEnabled. The default "showall" is the first value, lined up
            // with "Show All", and Searchable is false.
            CreateConfigConditionally(
                    ValueType.Single,
                    CultureIDs.English,
                    "SiteMapDisplayType",
                    "showall",
                    "Display",
                    "Display",
                    "Set sitemap display mode for lager product catalog.",
                    "",
                    "Site Map Display Type",
                    false,
                    Configuration.ConfigurationType.Dropdown,
                    "showall|showcategoriesonly",
                    "Show All|Show Categories Only",
                    "",
                    "SiteMapEnabled",
                    "",
                    "",
                    "",
                    Store.Null.StoreID );
                

            // Three-way Dropdown: "default" is the first value, labelled "Default".
            // DepartmentMenuType repeats the same option lists.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "CategoryMenuType",
               "default",
               "Display",
               "Display",
               "Determine type of sidebar category menu consists of: Default style, Cascade style, and Tree style.",
               "",
               "Sidebar Category Menu Type",
               true,
               Configuration.ConfigurationType.Dropdown,
               "default|cascade|treeview",
               "Default|Cascade|Tree View",
               "",
               "",
               "",
               "",
               "",
               Store.Null.StoreID );

            // Department counterpart of CategoryMenuType, with the same values and labels.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "DepartmentMenuType",
               "default",
               "Display",
               "Display",
               "Determine type of sidebar department menu consists of: Default style, Cascade style, and Tree style.",
               "",
               "Sidebar Department Menu Type",
               true,
               Configuration.ConfigurationType.Dropdown,
               "default|cascade|treeview",
               "Default|Cascade|Tree View",
               "",
               "",
               "",
               "",
               "",
                Store.Null.StoreID );

            // Default "False". The department entry below mirrors it.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CategoryShowProductList",
                "False",
                "Display",
                "Display",
                "Show product list in category list page.",
                "",
                "Show product in category list",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Mirrors CategoryShowProductList for department pages.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DepartmentShowProductList",
                "False",
                "Display",
                "Display",
                "Show product list in department list page.",
                "",
                "Show product in department list",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // Numeric TextBox with "Required|Integer" and default "5".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CategoryMenuLevel",
                "5",
                "Display",
                "Display",
                "Determine maximum number of level of subcategories that can be displayed in Sidebar Category Menu.",
                "",
                "Sidebar Category Menu Level",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Required|Integer",
                Store.Null.StoreID );

            // Department counterpart with the same default and validation.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "DepartmentMenuLevel",
               "5",
               "Display",
               "Display",
               "Determine maximum number of level of subcategories that can be displayed in Sidebar Department Menu.",
               "",
               "Sidebar Department Menu Level",
               true,
               Configuration.ConfigurationType.TextBox,
               "",
               "",
               "",
               "",
               "",
               "",
               "Required|Integer",
                Store.Null.StoreID );

            // Default "False". The description's HTML break tags are part of the compared text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "QuantityDiscountSeparateOption",
                "False",
                "System",
                "Display",
                "If enabled, the quantity discount will be calculated based on product options.<br/>Please see more information in the User Manual.",
                "",
                "Calculate quantity discount separately for product options",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Default "True", at the "Yes" position.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "WishListEnabled",
               "True",
               "System",
               "Display",
               "Enable or disable Wish List. If it’s disable the wish list will not shown in storefront.",
               "",
               "Wishlist",
               true,
               Configuration.ConfigurationType.Dropdown,
               "True|False",
               "Yes|No",
                "",
               "",
               "",
               "",
               "",
               Store.Null.StoreID );

            // Default "False"; CompareProductShow, seeded next, stands alone without a parent link
            // to this toggle.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "CompareListEnabled",
               "False",
               "System",
               "Display",
               "Enable or disable Compare List. If it’s disable the compare list will not shown in storefront.",
               "",
               "Compare List",
               true,
               Configuration.ConfigurationType.Dropdown,
               "True|False",
               "Yes|No",
                "",
               "",
               "",
               "",
               "",
               Store.Null.StoreID );

            // Count stored as "3" with the column-count validation string.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CompareProductShow",
                "3",
                "System",
                "Display",
                "Determine the number of compare products to show on your home page.",
                "",
                "Number of Compare Product",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                 "",
                "",
                "",
                "",
                "Required|Integer1,999",
            Store.Null.StoreID );

            // Named as EnablerConfigName by CouponModuleDisplay in CreateLayoutConfiguration,
            // which SetUpTestValuesNoDelete runs right after this method.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CouponEnabled",
                "True",
                "System",
                "System",
                "This option enables or disables coupon.<br/>If disabled, the coupon box will not be shown in the storefront and check out page.",
                "",
                "Enable Coupon",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // Custom entry: the value "Default" is plain text, and editing goes through the
            // control path in DisplayUserControl.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "StoreTheme",
                "Default",
                "System",
                "Display",
                "This is website theme setting.",
                "",
                "Theme",
                true,
                Configuration.ConfigurationType.Custom,
                "",
                "",
                "",
                "",
                "Components/SiteConfig/LayoutThemeSelect.ascx",
                "",
                "",
                 Store.Null.StoreID );

            // The default value "MobileTheme" equals the entry's own name. Both are plain strings
            // that happen to match.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "MobileTheme",
                "MobileTheme",
                "System",
                "Display",
                "This is website mobile theme setting.",
                "",
                "Mobile Theme",
                true,
                Configuration.ConfigurationType.Custom,
                "",
                "",
                "",
                "",
                "Components/SiteConfig/LayoutMobileThemeSelect.ascx",
                    "",
                "",
                 Store.Null.StoreID );

            // Main group "Mobile" and sub group "MobileView" give this entry a group of its own.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "MobileView",
                "True",
                "Mobile",
                "MobileView",
                "Store allows merchant to enabled or disabled mobile view. If this option is enabled, the store will redirect to mobile when customer browse your website via mobile",
                "",
                "Enabled Mobile View",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Default value is a control file name. DefaultDepartmentListLayout,
            // DefaultProductListLayout and DefaultProductDetailsLayout follow the same pattern,
            // each with its own select control.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DefaultCategoryListLayout",
                "CategoryListDefault.ascx",
                "System",
                "Display",
                "This is default layout of category list display.",
                "",
                "Category List Default layouts",
                true,
                Configuration.ConfigurationType.Custom,
                "",
                "",
                 "",
                "",
                "Components/SiteConfig/LayoutCategoryListSelect.ascx",
                "",
                "",
               Store.Null.StoreID );

            // Department list layout; "DepartmentListDefault.ascx" is stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DefaultDepartmentListLayout",
                "DepartmentListDefault.ascx",
                "System",
                "Display",
                "This is default layout of department list display.",
                "",
                "Department List Default layouts",
                true,
                Configuration.ConfigurationType.Custom,
                "",
                "",
                "",
                "",
                "Components/SiteConfig/LayoutDepartmentListSelect.ascx",
                "",
                "",
               Store.Null.StoreID );

            // Product list layout, defaulting to the row-style control file name.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DefaultProductListLayout",
                "ProductListRowStyle.ascx",
                "System",
                "Display",
                "This is default layout of product list display.",
                "",
                "Product List Default layouts",
                true,
                Configuration.ConfigurationType.Custom,
                "",
                "",
                "",
                "",
                "Components/SiteConfig/LayoutProductListSelect.ascx",
                "",
                "",
               Store.Null.StoreID );

            // Product details layout, edited through its own select control.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DefaultProductDetailsLayout",
                "ProductDetailsDefault.ascx",
                "System",
                "Display",
                "This is default layout of product detail display.",
                "",
                "Product Details Default layouts",
                true,
                Configuration.ConfigurationType.Custom,
                "",
                "",
                "",
                "",
                "Components/SiteConfig/LayoutProductDetailsSelect.ascx",
                "",
                "",
               Store.Null.StoreID );

            // Custom rather than Dropdown, so the "False" default is edited through the
            // PolicyAgreement control instead of option lists.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "IsPolicyAgreementEnabled",
                "False",
                "System",
                "Display",
                "This option enables or disables policy agreement.<br/>If enabled, Customer must agree the policy before order.",
                "",
                "Enable Policy agreement",
                true,
                Configuration.ConfigurationType.Custom,
                "",
                "",
                "",
                "",
                "Components/SiteConfig/PolicyAgreement.ascx",
                 "",
                "",
               Store.Null.StoreID );

            // Parent of CanonicalizationStore, seeded next.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CanonicalizationLayout",
                "False",
                "System",
                "Display",
                "This option enables or disables Canonicalization.<br/>The canonicalization deals with web content that has more than one possible URL.",
                "",
                "Enable Canonicalization",
                true,
                Configuration.ConfigurationType.Custom,
                "",
                "",
                "",
                "",
                "Components/SiteConfig/Canonicalization.ascx",
                "",
                "",
               Store.Null.StoreID );

            // Dropdown with empty option lists: no choices are seeded, only the parent link to
            // CanonicalizationLayout and a blank value.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CanonicalizationStore",
                "",
                "System",
                "Display",
                "Tells search engine that product, category, and department pages<br />are refer to the canonical page of selected store.",
                "",
                "Preferred Store",
                false,
                Configuration.ConfigurationType.Dropdown,
                "",
                "",
                "",
                "CanonicalizationLayout",
                "",
                "",
                "",
               Store.Null.StoreID );

            // Default "True", the "Yes" position.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CustomerAutoApprove",
                "True",
                "System",
                "Display",
                "Customers will be approved automatically registered when the customer register successfully<br/>If set to No, Customer account must be approved by merchant before they visit the website.",
                "",
                "Customer Auto Approve",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
               Store.Null.StoreID );

            // Default "False", the "No" position.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FBLikeButton",
                "False",
                "System",
                "Display",
                "This option enables or disables Facebook like button in product details page",
                "",
                "Facebook like button",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
               Store.Null.StoreID );

            // Count "6" with the same validation string as the other display counts.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "RecentlyViewedProductShow",
               "6",
               "System",
               "Display",
               "Determine the number of recently viewed products to show on your home page.",
               "",
               "Number of Recently Viewed Products",
               true,
               Configuration.ConfigurationType.TextBox,
               "",
               "",
                "",
                "",
               "",
               "",
               "Required|Integer1,999",
               Store.Null.StoreID );

            // Main group "Display", sub group "Layout", default "True".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RecentlyViewedProductDisplay",
                "True",
                "Display",
                "Layout",
                "Enable or disable recently view product box.<br/>If disabled, the recently view product box will not be shown in the storefront.",
                "",
                "Recently Viewed Product",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // Default "False". PriceRequireLogin below is a separate entry with no link to this
            // one.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RestrictAccessToShop",
                "False",
                "Display",
                "Layout",
                "Enable or disable restrict access to shop.<br/>If enabled, Stores will force all users to login before viewing content in the shop.",
                "",
                "Restrict Access To Shop",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                 "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // Default "False", independent of RestrictAccessToShop.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PriceRequireLogin",
                "False",
                "Display",
                "Layout",
                "Enable or disable price require login.<br/>If enabled, Users will not be able to see all product price in store until the user login already.",
                "",
                "View Price Require Login",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                 "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // Custom entry edited through Components/CountryList.ascx, outside the SiteConfig
            // folder that holds the other custom controls; the default is "US".
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "StoreDefaultCountry",
               "US",
               "System",
               "Display",
               "Set default country to use in store<br/>Country drop down in the storefront is set to automatically select the country",
               "",
               "Store Default Country Dropdown",
               true,
               Configuration.ConfigurationType.Custom,
               "",
               "",
               "",
               "",
               "Components/CountryList.ascx",
               "",
               "",
               Store.Null.StoreID );

            // Default "False", in the "Layout" sub group.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "SaleTaxExempt",
                "False",
                "Display",
                "Layout",
                "Store allows customers to enter tax exemption information on purchases in the store. <br/>If this option is enabled, the store will display tax exempt for enter tax exempt ID and shipping state",
                "",
                "Sale Tax Exempt",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // SelectionValues and SelectionNames are identical here, so the stored text equals the
            // label; the default "Normal" is the first option.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CheckoutMode",
                "Normal",
                "Display",
                "Layout",
                "Set checkout mode to be used in your store. <br/>Normal mode will be separated to multiple steps. One page mode will be merged to one page.",
                "",
                "Checkout Mode",
                true,
                Configuration.ConfigurationType.Dropdown,
                "Normal|One Page",
                "Normal|One Page",
                 "",
                 "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // Default "False". BundlePromotionShow, BundlePromotionColumn and
            // BundlePromotionDisplay follow without parent links.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "EnableBundlePromo",
                "False",
                "Display",
                "Display",
                 "If this option is enabled, the store will display bunble promotion box for show your promotion.<br/>You can create bundle promotion in the marketing menu.",
                "",
                "Enable Bundle Promotion",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ProductBestSellingShow",
                "2",
                "System",
                "Display",
                "Determine the number of best selling products displayed in the first page.",
                "",
                "Number of Best Selling",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Required|Integer1,999",
                Store.Null.StoreID );

            // Count "1", stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "BundlePromotionShow",
                "1",
                "System",
                "Display",
                "Determine the number of promotion to show on your home page.",
                "",
                "Number of Bundle Promotion",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Required|Integer1,999",
                Store.Null.StoreID );

            // Column count "1".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "BundlePromotionColumn",
                "1",
                "System",
                "Display",
                "Determine the number of columns to show on promotion listing page.",
                "",
                "Number of Bundle Promotion Column",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Required|Integer1,999",
                Store.Null.StoreID );

            // TextBox with "Required|Integer1,999" and default "6".
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "BundlePromotionDisplay",
               "6",
               "System",
               "Display",
               "This is the number of promotion to show in promotion list page.<br/>This is the list of numbers separating by comma (ex. 1, 3, 5, 7).<br/>The first value will be the default value.<br/>These values are selectable in the drop down list in the promotion list page.",
               "",
               "Number of Displayed Bundle Promotion",
               true,
               Configuration.ConfigurationType.TextBox,
               "",
               "",
                "",
                "",
               "",
               "",
               "Required|Integer1,999",
               Store.Null.StoreID );

            // Default "False", the "No" position.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "EnableRMA",
               "False",
               "System",
               "Display",
               "Return Merchandise Authorization (RMA)<br/>If this option is enabled, the store will allows customers to send a RMA request to merchant",
               "",
               "Enable RMA",
               true,
               Configuration.ConfigurationType.Dropdown,
               "True|False",
               "Yes|No",
               "",
               "",
               "",
               "",
               "",
               Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "SearchMode",
                "any",
                "System",
                "Display",
                "Set the default search mode for using in quick search.",
                "",
                "Default Search Mode",
                true,
                Configuration.ConfigurationType.Dropdown,
                "All words|Any words|Exact phase",
                "All words|Any words|Exact phase",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Parent of PriceNavigationStep and MaximunInterval, which are seeded next.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FacetedSearchEnabled",
                "True",
                "System",
                "Display",
                "Faceted Search<br/>If this option is enabled, faceted search is display in store front",
                "",
                "Faceted Search",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // TextBox child of FacetedSearchEnabled with validation "Required" only; "500" is text
            // like every other value.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PriceNavigationStep",
                "500",
                "System",
                "Display",
                "Set this value for price range increment in each step.",
                "",
                "Price Navigation Step",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                 "",
                "FacetedSearchEnabled",
                 "",
                 "",
                "Required",
                Store.Null.StoreID );

            // The name is kept as spelled. ContainsKey matches names with exact, case-sensitive
            // equality, so any lookup has to use this spelling.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "MaximunInterval",
                "3",
                "System",
                "Display",
                "Setup maximum interval that display on faceted search.",
                "",
                "Maximum Interval",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "FacetedSearchEnabled",
                 "",
                "",
                "Required",
                Store.Null.StoreID );

            // Default "False", at the "No" position.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "EnableReviewPerCulture",
                "False",
                "System",
                "Display",
                "If this option is enabled, the store will display product review and allows customers to post the review in selected language only.",
                "",
                "Enable Customer Review Per Culture",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

             // Main group "Manufacturer". Groups of an existing entry are not updated by reruns.
             CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "EnableManufacturer",
                "True",
                "Manufacturer",
                "EnableManufacturer",
                "Store allows merchant to enabled or disabled Manufacturer. If this option is enabled, the store will display Manufacturer at Store front",
                "",
                "Enable Manufacturer",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // Two-way Dropdown: "default" is first, labelled "Default".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ManufacturerMenuType",
                "default",
                "Manufacturer",
                "ManufacturerMenuType",
                "Determine type of manufacturer menu consists of: Default style, Drop Down style.",
                "",
                "Sidebar Manufacturer Menu Type",
                true,
                Configuration.ConfigurationType.Dropdown,
                "default|dropdown",
                "Default|Drop Down",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

             // Default "False". The description text spells out both behaviours of the flag.
             CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "EnableAddToCartNotification",
               "False",
               "System",
               "Display",
               "If this option is enabled, the store will display the Add To Cart notification popup when customer click Add To Cart Button. If this option is disalbed, the store will redirect to shopping cart page when customer click Add To Cart Button.",
               "",
               "Enable Add To Cart Notification",
               true,
               Configuration.ConfigurationType.Dropdown,
               "True|False",
               "Yes|No",
               "",
               "",
               "",
               "",
               "",
               Store.Null.StoreID );

            // Default "False", the "No" position.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "EnableQuickView",
                "False",
                "System",
                "Display",
                "If this option is enabled, the store will display the QuickView Button.",
                "",
                "Enable QuickView",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Comma-list TextBox with "Required|Expression", like the other items-per-page
            // entries. ResetStoreDisplay later writes "4,2,6,8".
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "ManufacturerItemsPerPage",
               "6",
               "Display",
               "Catalog",
               "This is the number of manufacturer to show in manufacturer list page. <br />This is the list of numbers separating by comma (ex. 1, 3, 5, 7).<br />The first value will be the default value. <br />These values are selectable in the drop down list in the manufacturer list page.",
               "",
               "Number of Displayed Manufacturer",
               true,
               Configuration.ConfigurationType.TextBox,
               "",
               "",
                "",
               "",
               "",
               "",
               "Required|Expression",
               Store.Null.StoreID );

            // Default "True". The two numeric entries below hold its page size and maximum.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "EnableNewArrivalProduct",
                "True",
                "System",
                "Display",
                "If this option is enabled, the store will display new arrival product in default page.<br />The new arrival products are sorted by create date of product attribute.",
                "",
                "Enable Display New Arrival Product",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // "Required|Integer" with default "3".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ProductNewArrivalNumber",
                "3",
                "System",
                "Display",
                "Determine the number of new arrival products per page displayed in default page.",
                "",
                "Number of New Arrival Product Per Page",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Required|Integer",
                Store.Null.StoreID );

            // Default "15", the last entry of the display group.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "MaximumDisplayProductNewArrival",
                "15",
                "System",
                "Display",
                "Determine the maximum number of new arrival products displayed in default page.",
                "",
                "Maximum Number of New Arrival Product",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Required|Integer",
                 Store.Null.StoreID );

        }
        /// <summary>
        /// Seeds entries supplied by the caller through the rich overload. Each one is forced to
        /// ValueType.Single and English, and only its first value and first description are read,
        /// so an entry with an empty Values or Descriptions collection fails at index 0. A null
        /// collection returns at once. A custom entry whose name matches a built-in entry seeded
        /// earlier rewrites that entry's metadata and description but not its value.
        /// </summary>
        private static void CreateSingleCustomConfiguration( ConfigurationCollection ConfigurationCollection )
        {
            // A null argument is allowed and seeds nothing, so callers without custom entries can
            // pass null.
            if ( ConfigurationCollection == null )
                return;

            for ( int i = 0; i < ConfigurationCollection.Count; i++ )
            {
                // Values is read by position from 0 to Count - 1.
                Configuration singleConfig = ConfigurationCollection.Values[i];
                // The first value's text becomes the default only if the name is new. For an
                // existing name it is ignored, like every seeded value, and only metadata and
                // description are compared and rewritten.
                CreateConfigConditionally(
                    ValueType.Single,
                    CultureIDs.English,
                    singleConfig.Name,
                    singleConfig.Values[0].ItemValue,
                    singleConfig.Descriptions[0].MainGroup,
                    singleConfig.Descriptions[0].SubGroup,
                    singleConfig.Descriptions[0].Description,
                    singleConfig.Descriptions[0].Keyword,
                    singleConfig.Descriptions[0].DisplayName,
                    singleConfig.Searchable,
                    singleConfig.ConfigType,
                    singleConfig.SelectionValues,
                    singleConfig.SelectionNames,
                    singleConfig.SelectionImages,
                    singleConfig.ParentConfigName,
                    singleConfig.DisplayUserControl,
                    singleConfig.EnablerConfigName,
                    singleConfig.FieldValidation,
                     Store.Null.StoreID );
            }
        }
        /// <summary>
        /// Seeds the storefront module toggles, banner and featured-merchant images, slider
        /// effects, dynamic menus and root settings. Image entries store a relative path and leave
        /// the option lists empty. It runs after CreateDisplayConfiguration, whose CouponEnabled
        /// entry is named here as the enabler of CouponModuleDisplay.
        /// </summary>
        private static void CreateLayoutConfiguration()
        {
            // Default "True", the "Yes" position.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CategoryListModuleDisplay",
                "True",
                "Display",
                "Layout",
                "Enable or disable category list menu.<br/>If disabled, the category list menu will not be shown in the storefront.",
                "",
                "Category List",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                    Store.Null.StoreID );

            // Default "False", so the department list starts off while the category list above
            // starts on.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DepartmentListModuleDisplay",
                "False",
                "Display",
                "Layout",
                 "Enable or disable department list menu.<br/>If disabled, the department list menu will not be shown in the storefront.",
                "",
                "Department List",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Default "False", in the "Layout" sub group.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DepartmentHeaderMenuDisplay",
                "False",
                "Display",
                "Layout",
                "Enable or disable department header menu.<br/>If disabled, the department header menu will not be shown in the storefront.",
                "",
                "Display Department Header Menu",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // Manufacturer counterpart of the department header toggle.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ManufacturerHeaderMenuDisplay",
                "False",
                "Display",
                "Layout",
                "Enable or disable manufacturer header menu.<br/>If disabled, the manufacturer header menu will not be shown in the storefront.",
                "",
                "Display Manufacturer Header Menu",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // Three-way Dropdown: "default", "cascade", "group" line up with "Default", "Cascade",
            // "Group".
            CreateConfigConditionally(
                 ValueType.Single,
                 CultureIDs.English,
                 "HeaderMenuStyle",
                 "default",
                 "Display",
                 "Display",
                 "Determine type of header menu.<br/>consists of: Default style, Group dropdown style, Cascade dropdown style.",
                 "",
                 "Header Menu Style",
                 true,
                 Configuration.ConfigurationType.Dropdown,
                 "default|cascade|group",
                 "Default|Cascade|Group",
                 "",
                 "",
                 "",
                 "",
                 "",
                  Store.Null.StoreID );

            // Default "True". The description text contains a typographic apostrophe, which is
            // compared like any other character on rerun.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "TodaySpecialModuleDisplay",
                "True",
                "Display",
                "Layout",
                "Enable or disable display Today’s Special.",
                "",
                "Today's Special",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Currency toggle, default "True".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CurrencyModuleDisplay",
                "True",
                "Display",
                "Layout",
                "Enable or disable currency drop down list.<br/>If disabled, the currency drop down list will not be shown in the storefront.",
                "",
                "Currency",
                true,
                Configuration.ConfigurationType.Dropdown,
                 "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Newsletter toggle, default "True".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "NewsletterModuleDisplay",
                "True",
                "Display",
                "Layout",
                "Enable or disable newsletter box.<br/>If disabled, the newsletter box will not be shown in the storefront.",
                "",
                "Newsletter",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Searchable false, unlike the other module toggles around it.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "InformationModuleDisplay",
                "True",
                "Display",
                "Layout",
                "Enable or disable information box.<br/>If disabled, the information box and associated links will not be shown in the storefront.",
                "",
                "Information",
                false,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Toggle for the special offer. Its image follows as a separate Image entry.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "SpecialOfferModuleDisplay",
                "True",
                "Display",
                "Layout",
                "Enable or disable Special Offer.<br/>If disabled, the special offer will not be shown in the storefront.",
                "",
                "Special Offer",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Image type: the value is a relative path and the option lists stay empty.
            CreateConfigConditionally(
                 ValueType.Single,
                 CultureIDs.English,
                 "SpecialOfferImage",
                 "Images/Configuration/specialoffer.png",
                 "Display",
                 "Layout",
                "Upload the special offer image here. ",
                 "",
                 "Special Offer Ad Image",
                 true,
                 Configuration.ConfigurationType.Image,
                 "",
                 "",
                 "",
                 "",
                 "",
                 "",
                 "",
                 Store.Null.StoreID );

            // Payment logo toggle. Its image entry is seeded next.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PaymentLogoModuleDisplay",
                "True",
                "Display",
                "Layout",
                "Enable or disable Payment Logo.<br/>If disabled, the payment logo will not be shown in the storefront.",
                "",
                "Payment Logo",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Image entry with a default relative path, never replaced by later passes.
            CreateConfigConditionally(
                 ValueType.Single,
                 CultureIDs.English,
                 "PaymentLogoImage",
                 "Images/Configuration/visa.gif",
                 "Display",
                 "Layout",
                "Merchants can upload the payment logo image here.",
                 "",
                 "Payment Logo Image",
                 true,
                 Configuration.ConfigurationType.Image,
                 "",
                 "",
                 "",
                 "",
                 "",
                 "",
                 "",
                Store.Null.StoreID );

            // Quick search toggle, default "True".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "SearchModuleDisplay",
                "True",
                "Display",
                "Layout",
                "Enable or disable Quick Search text box.",
                "",
                "Quick Search",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Default "True". It stands alone in storage, with no parent link to
            // SearchModuleDisplay.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DisplayCategoryInQuickSearch",
                "True",
                "Display",
                "Layout",
                "If this option is enabled, the store will display category dropdown in quick search box.",
                "",
                "Display Category in Quick Search",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Mini cart toggle, default "True".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "MiniCartModuleDisplay",
                "True",
                "Display",
                "Layout",
                "Enable or disable Mini Cart.",
                "",
                "Mini Cart",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // The EnablerConfigName "CouponEnabled" links this toggle to the entry seeded in
            // CreateDisplayConfiguration. It sits in the enabler argument, not the parent one, so
            // it is stored in EnablerConfigName.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CouponModuleDisplay",
                "True",
                "Display",
                "Layout",
                "Enable or disable Coupon box.<br/>If disable the coupon textbox will not be shown in the storefront.",
                "",
                "Coupon",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "CouponEnabled",
                "",
                Store.Null.StoreID );

            // Toggle for featured merchant banners. The count, images and URLs follow.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FeaturedMerchantModuleDisplay",
                "True",
                "Display",
                "Layout",
                "Enable or disable Featured Merchant banners.",
                "",
                "Featured Merchant",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Dropdown over "1|2|3" with identical labels. The default "3" matches the three image
            // entries and three URL entries seeded below.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FeaturedMerchantCount",
                "3",
                "Display",
                "Layout",
                "Number of Featured Merchants",
                "",
                "Number of Featured Merchants",
                true,
                Configuration.ConfigurationType.Dropdown,
                "1|2|3",
                "1|2|3",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // First banner image, a relative path.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FeaturedMerchantImage1",
                "Images/Configuration/merchant01.jpg",
                "Display",
                "Layout",
                "Merchants can also upload banners here.",
                "",
                "Featured Merchant Image 1",
                true,
                Configuration.ConfigurationType.Image,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Second banner image.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FeaturedMerchantImage2",
                "Images/Configuration/merchant02.jpg",
                "Display",
                "Layout",
                "Merchants can also upload banners here.",
                "",
                "Featured Merchant Image 2",
                true,
                Configuration.ConfigurationType.Image,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Third banner image.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FeaturedMerchantImage3",
                "Images/Configuration/merchant03.jpg",
                "Display",
                "Layout",
                "Merchants can also upload banners here.",
                "",
                "Featured Merchant Image 3",
                true,
                Configuration.ConfigurationType.Image,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // URL entries start blank. As with every value, a stored URL is never overwritten by a
            // rerun.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FeaturedMerchantUrl1",
                "",
                "Display",
                "Layout",
                 "URL of Featured Merchant 1",
                "",
                "Featured Merchant URL 1",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Second banner URL, blank by default.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FeaturedMerchantUrl2",
                "",
                "Display",
                "Layout",
               "URL of Featured Merchant 2",
                "",
                "Featured Merchant URL 2",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Third banner URL, blank by default.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FeaturedMerchantUrl3",
                "",
                "Display",
                "Layout",
                 "URL of Featured Merchant 3",
                "",
                "Featured Merchant URL 3",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Free shipping ad toggle. Its image follows.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FreeShippingModuleDisplay",
                "True",
                "Display",
                "Layout",
                "Enable or disable Free Shipping Ad.",
                "",
                "Free Shipping Ad",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
               "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Image for the free shipping ad.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FreeShippingImage",
                "Images/Configuration/freeshipping.png",
                "Display",
                "Layout",
                "Merchants can also upload banners here.",
                "",
                "Free Shipping Ad Image",
                true,
                Configuration.ConfigurationType.Image,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Secure shopping ad toggle. Its image follows.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "SecureModuleDisplay",
                "True",
                "Display",
                "Layout",
                "Enable or disable Secure Shopping Ad.",
                "",
                "Secure Shopping Ad",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Image for the secure shopping ad.
            CreateConfigConditionally(
                 ValueType.Single,
                 CultureIDs.English,
                 "SecureImage",
                 "Images/Configuration/secure.png",
                 "Display",
                 "Layout",
                 "Merchants can also upload banners here.",
                 "",
                 "Secure Shopping Ad Image",
                 true,
                 Configuration.ConfigurationType.Image,
                 "",
                 "",
                 "",
                 "",
                 "",
                 "",
                 "",
                Store.Null.StoreID );

            // Store banner toggle. The effect, slide speed and effect period follow.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "StoreBannerModuleDisplay",
                "True",
                "Display",
                "Layout",
                 "Enable or disable display store banner.",
                "",
                "Store Banner",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Long option list in which the default "scrollLeft" is the 26th value and lines up
            // with "Scroll Left", the 26th label.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "StoreBannerEffectMode",
               "scrollLeft",
               "Display",
               "Layout",
               "Banner Sliding Effects (e.g. Random, Simple Fade, etc.).",
               "",
               "Sliding Effects",
               true,
                Configuration.ConfigurationType.Dropdown,
                "none|random|simpleFade|curtainTopLeft|curtainTopRight|curtainBottomLeft|curtainBottomRight|curtainSliceLeft|curtainSliceRight|blindCurtainTopLeft|blindCurtainTopRight|blindCurtainBottomLeft|blindCurtainBottomRight|blindCurtainSliceBottom|blindCurtainSliceTop|stampede|mosaic|mosaicReverse|mosaicRandom|mosaicSpiral|mosaicSpiralReverse|topLeftBottomRight|bottomRightTopLeft|bottomLeftTopRight|bottomLeftTopRight|scrollLeft|scrollRight|scrollHorz|scrollBottom|scrollTop",
                "None|Random|Simple Fade|Curtain Top Left|Curtain Top Right|Curtain Bottom Left|Curtain Bottom Right|Curtain Slice Left|CurtainSlice Right|Blind Curtain Top Left|Blind Curtain Top Right|Blind Curtain Bottom Left|Blind Curtain Bottom Right|Blind Curtain Slice Bottom|Blind Curtain Slice Top|Stampede|Mosaic|Mosaic Reverse|Mosaic Random|Mosaic Spiral|Mosaic Spiral Reverse|Top Left Bottom Right|Bottom Right Top Left|Bottom Left Top Right|Bottom Left Top Right|Scroll Left|Scroll Right|Scroll Horz|Scroll Bottom|Scroll Top",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Per its description, the gap in milliseconds between slides. Stored as the text
            // "5000" with "Required|Integer".
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "StoreBannerSlideSpeed",
               "5000",
               "Display",
               "Display",
               "Set milliseconds between the end of the sliding effect and the start of the nex one",
               "",
               "Length Of Banner Display (ms)",
               true,
               Configuration.ConfigurationType.TextBox,
               "",
               "",
               "",
               "",
               "",
               "",
               "Required|Integer",
               Store.Null.StoreID );


            // Length of the effect itself. Taken with the slide speed above, the two descriptions
            // give each slide 5000 ms of display plus a 1000 ms transition under these defaults.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "StoreBannerEffectPeriod",
               "1000",
               "Display",
               "Display",
               "Set length of the sliding effect in milliseconds",
               "",
               "Length Of Sliding Effect (ms)",
               true,
               Configuration.ConfigurationType.TextBox,
               "",
               "",
               "",
               "",
               "",
               "",
               "Required|Integer",
               Store.Null.StoreID );

            // Best sellers toggle, default "True".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "BestsellersModuleDisplay",
                "True",
                "Display",
                "Layout",
                "Enable or disable Best Sellers.",
                "",
                "Bestsellers",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                   "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Featured product toggle. Its display name carries the alternate name in parentheses.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FeaturedProductModuleDisplay",
                "True",
                "Display",
                "Layout",
                "Enable or disable Feature Product.",
                "",
                "Featured Product ( Random Product )",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                   "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // News and announcement toggle.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "NewsModuleDisplay",
                "True",
                "Display",
                "Layout",
                "Enable or disable News and Announcement.",
                "",
                "News And Announcement",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
               "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Default "False". The gift registry starts hidden.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "GiftRegistryModuleDisplay",
                "False",
                "Display",
                "Layout",
                "If this option is disabled, the gift registry will not be shown in the store front.",
                "",
                " Gift Registry",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // "fade" is the second value, lined up with "Fade"; "none" comes first.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ProductSpecialEffectMode",
                "fade",
                "Display",
                "Layout",
                "Today’s Special Effects (e.g. Fade, Scroll Up, Scroll Left, etc.).",
                "",
                "Today's Special Effects",
                true,
                Configuration.ConfigurationType.Dropdown,
                "none|fade|fadeZoom|blindX|blindY|blindZ|cover|uncover|curtainX|curtainY|growX|growY|scrollUp|scrollDown|scrollLeft|scrollRight|scrollHorz|scrollVert|shuffle|slideX|slideY|toss|turnUp|turnDown|turnLeft|turnRight|wipe|zoom",
                "None|Fade|Fade Zoom|Horizontal Blind|Vertical Blind|Z-Axis Blind|cover|Uncover|Horizontal Curtain|Verical Curtain|Horizontal Grow|Verical Grow|Scroll Up|Scroll Down|Scroll Left|Scroll Right|Scroll Horizontally|Scroll Vertically|Shuffle|Horizontal Slide|Vertical Slide|Toss|Turn Up|Turn Down|Turn Left|Turn Right|Wipe|Zoom",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Transition speed "800", stored as text with "Required|Integer".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ProductSpecialTransitionSpeed",
                "800",
                "Display",
                "Display",
                "Set image shuffling effect speed in milliseconds.",
                "",
                "Today's Special Transition speed (ms)",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Required|Integer",
                Store.Null.StoreID );

            // Searchable false, unlike the other Today's Special entries.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ProductSpecialEffectTimeout",
                "3000",
                "Display",
                "Display",
                "Set image displaying duration (in seconds).",
                "",
                "Today's Special Effect timeout",
                false,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Required|Integer",
                Store.Null.StoreID );

            // Wait time "1", stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ProductSpecialEffectWaitTime",
                "1",
                "Display",
                "Display",
                "Today’s special setting.",
                "",
                "Today's Special Effect Wait time (s)",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Required|Integer",
                Store.Null.StoreID );

            // Default "False". The department and manufacturer toggles below mirror it.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "CategoryDynamicDropDownDisplay",
               "False",
               "Display",
               "Display",
               "Enable or disable Top Category Dynamic Drop-Down Menu",
               "",
               "Top Category Dynamic Drop-Down",
               true,
               Configuration.ConfigurationType.Dropdown,
               "True|False",
               "Yes|No",
               "",
               "",
               "",
               "",
               "",
               Store.Null.StoreID );

            // Department counterpart, default "False".
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "DepartmentDynamicDropDownDisplay",
               "False",
               "Display",
               "Display",
               "Enable or disable Top Department Dynamic Drop-Down Menu",
               "",
               "Top Department Dynamic Drop-Down",
               true,
               Configuration.ConfigurationType.Dropdown,
               "True|False",
               "Yes|No",
               "",
               "",
               "",
               "",
               "",
               Store.Null.StoreID );

            // Manufacturer counterpart, default "False".
            CreateConfigConditionally(
              ValueType.Single,
              CultureIDs.English,
              "ManufacturerDynamicDropDownDisplay",
              "False",
              "Display",
              "Display",
              "Enable or disable Top Manufacturer Dynamic Drop-Down Menu",
              "",
              "Top Manufacturer Dynamic Drop-Down",
              true,
              Configuration.ConfigurationType.Dropdown,
              "True|False",
              "Yes|No",
              "",
              "",
              "",
              "",
              "",
              Store.Null.StoreID );

            // Level "5" for the category drop-down, validated with "Required|Integer".
            CreateConfigConditionally(
            ValueType.Single,
            CultureIDs.English,
            "CategoryDynamicDropDownLevel",
            "5",
            "Display",
            "Display",
            "Determine maximum number of level of subcategories that can be displayed in Top Category Dynamic Drop-Down Menu.",
            "",
            "Top Category Dynamic Drop-Down Menu Level",
            true,
            Configuration.ConfigurationType.TextBox,
            "",
            "",
            "",
            "",
            "",
            "",
            "Required|Integer",
            Store.Null.StoreID );

            // Department counterpart, with the same default and validation.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "DepartmentDynamicDropDownLevel",
               "5",
               "Display",
               "Display",
               "Determine maximum number of level of subcategories that can be displayed in Top Department Dynamic Drop-Down Menu.",
               "",
               "Top Department Dynamic Drop-Down Menu Level",
               true,
               Configuration.ConfigurationType.TextBox,
               "",
               "",
                "",
               "",
               "",
               "",
               "Required|Integer",
               Store.Null.StoreID );

            // Dropdown with no seeded options and Searchable false. The value "1" is stored as
            // text.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "RootCategory",
               "1",
               "System",
               "Display",
               "Set Root Category for selected store.",
               "",
               "Root Category",
               false,
               Configuration.ConfigurationType.Dropdown,
               "",
               "",
               "",
               "",
               "",
               "",
               "",
               Store.Null.StoreID );

            // Department counterpart of RootCategory, with the same empty option lists.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "RootDepartment",
               "1",
               "System",
               "Display",
               "Set Root Department for selected store.",
               "",
               "Root Department",
               false,
               Configuration.ConfigurationType.Dropdown,
               "",
               "",
                "",
               "",
               "",
               "",
               "",
               Store.Null.StoreID );

            // Default "Enhance" is the second option; the values and labels are identical.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "AdvancedSearchMode",
                "Enhance",
                "System",
                "Display",
                "Set Advanced Search Mode",
                "",
                "Advanced Search Mode",
                true,
                Configuration.ConfigurationType.Dropdown,
                "Classic|Enhance",
                "Classic|Enhance",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );
        }

        /// <summary>
        /// Seeds five cache toggles, all Single short-overload entries in group "System", sub group
        /// "Cache", defaulting to "True". Reruns can change only their description text.
        /// </summary>
        private static void CreateCacheConfiguration()
        {
            // The first of the five cache flags. Each is an independent entry with no links to the
            // others.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CatalogCachingEnabled",
                "True",
                "System",
                "Cache",
                "Enable cache for catalog items.",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "LanguageCachingEnabled",
                "True",
                "System",
                "Cache",
                "Enable cache for language text.",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DiscountCachingEnabled",
                "True",
                "System",
                "Cache",
                "Enable cache for discount codes and quantity discount.",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "AdminCachingEnabled",
                "True",
                "System",
                "Cache",
                "Enable cache for Admin users and permissions.",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CountryCachingEnabled",
                "True",
                "System",
                "Cache",
                "Enable cache for countries and states.",
                Store.Null.StoreID );
        }

        /// <summary>
        /// Seeds payment gateway settings. Apart from UseCustomTimeZone and CustomTimeZone, every
        /// entry uses the short overload, so credentials and modes keep their stored values on
        /// rerun and only description text can change. ResetPaymentDetails later rewrites a subset
        /// of these values and looks each one up by name, and every name it uses is seeded in this
        /// method.
        /// </summary>
        private static void CreatePaymentConfiguration()
        {
            // ResetPaymentDetails writes "USD" back here, the same text as this seed.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PaymentCurrency",
                "USD",
                "Payment",
                "Payment",
                "Base currency for this store to be used with payment gateway",
                Store.Null.StoreID );

            // ResetPaymentDetails writes an empty string to this entry, so a reset differs from a
            // fresh seed.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PaymentByPayPalEmail",
                "paypal@shop.example",
                "Payment",
                "Payment",
                "Email account of PayPal.",
                Store.Null.StoreID );

            // The reset writes "" here rather than the seeded "False", so a reset and a fresh seed
            // leave different values.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PaymentByPayPalEnvironment",
                "False",
                "Payment",
                "Payment",
                "Environment of PayPal.",
                Store.Null.StoreID );

            // ResetPaymentDetails blanks this value as well.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "PaymentByPaySbuyEmail",
               "youremail@mail.com",
               "Payment",
               "Payment",
               "Email account of PaySbuy.",
                Store.Null.StoreID );

            // The three API credentials start empty and are blanked again by ResetPaymentDetails.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PayPalAPIUserName",
                "",
                "Payment",
                "Payment",
                "PayPal API UserName for using PayPal Pro payment gateway",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PayPalAPIPassword",
                "",
                "Payment",
                "Payment",
                "PayPal API Password for using PayPal Pro payment gateway",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PayPalAPISignature",
                "",
                "Payment",
                "Payment",
                "PayPal API Signature for using PayPal Pro payment gateway",
                Store.Null.StoreID );

            // Short overload, default "sandbox". No reset step touches it.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PayPalEnvironment",
                "sandbox",
                "Payment",
                "Payment",
                "PayPal Environment for using PayPal Pro payment gateway",
                Store.Null.StoreID );

            // Parent of CustomTimeZone, seeded next. ResetPaymentDetails puts "False" back.
            CreateConfigConditionally(
                 ValueType.Single,
                 CultureIDs.English,
                 "UseCustomTimeZone",
                 "False",
                 "Payment",
                 "Payment",
                "Use TimeZone for startdate.",
                 "",
                 "Recurring Use Custom Time Zone",
                 true,
                 Configuration.ConfigurationType.Dropdown,
                 "True|False",
                 "Yes|No",
                 "",
                 "",
                 "",
                 "",
                 "",
                 Store.Null.StoreID );

            // Child Dropdown of UseCustomTimeZone with Searchable false. ResetPaymentDetails
            // restores "0.0".
            CreateConfigConditionally(
                 ValueType.Single,
                 CultureIDs.English,
                 "CustomTimeZone",
                 "0.0",
                 "Payment",
                 "Payment",
                "Use TimeZone for startdate.",
                 "",
                 "Time Zone",
                 false,
                 Configuration.ConfigurationType.Dropdown,
                 "-12.00|-11.00|-10.00|-9.00|-8.00|-7.00|-6.00|-5.00|-4.00|-3.30|-3.00|-2.00|-1.00|0.00|1.00|2.00|3.00|3:30|4.00|4:30|5.00|5:30|5:45|6.00|7.00|8.00|9.00|9.30|10.00|11.00|12.00",
                 "(GMT -12:00) Eniwetok, Kwajalein|(GMT -11:00) Midway Island, Samoa|(GMT -10:00) Hawaii|(GMT -9:00) Alaska|(GMT -8:00) Pacific Time (US &amp; Canada)|(GMT -7:00) Mountain Time (US &amp; Canada)|(GMT -6:00) Central Time (US &amp; Canada), Mexico City|(GMT -5:00) Eastern Time (US &amp; Canada), Bogota, Lima|(GMT -4:00) Atlantic Time (Canada), Caracas, La Paz|(GMT -3:30) Newfoundland|(GMT -3:00) Brazil, Buenos Aires, Georgetown|(GMT -2:00) Mid-Atlantic|(GMT -1:00 hour) Azores, Cape Verde Islands|(GMT) Western Europe Time, London, Lisbon, Casablanca|(GMT +1:00 hour) Brussels, Copenhagen, Madrid, Paris|(GMT +2:00) Kaliningrad, South Africa|(GMT +3:00) Baghdad, Riyadh, Moscow, St. Petersburg|(GMT +3:30) Tehran|(GMT +4:00) Abu Dhabi, Muscat, Baku, Tbilisi|(GMT +4:30) Kabul|(GMT +5:00) Ekaterinburg, Islamabad, Karachi, Tashkent|(GMT +5:30) Bombay, Calcutta, Madras, New Delhi|(GMT +5:45) Kathmandu|(GMT +6:00) Almaty, Dhaka, Colombo|(GMT +7:00) Bangkok, Hanoi, Jakarta|(GMT +8:00) Beijing, Perth, Singapore, Hong Kong|(GMT +9:00) Tokyo, Seoul, Osaka, Sapporo, Yakutsk|(GMT +9:30) Adelaide, Darwin|(GMT +10:00) Eastern Australia, Guam, Vladivostok|(GMT +11:00) Magadan, Solomon Islands, New Caledonia|(GMT +12:00) Auckland, Wellington, Fiji, Kamchatka",
                 "",
                 "UseCustomTimeZone",
                 "",
                 "",
                 "",
                   Store.Null.StoreID );

            // Main group "Gateway" with its own sub group. Reset writes "True", the seeded value.
            CreateConfigConditionally(
                 ValueType.Single,
                 CultureIDs.English,
                 "GCheckoutChargeAuto",
                 "True",
                 "Gateway",
                 "Google Checkout",
                 "Enable charge at google checkout automate.",
                   Store.Null.StoreID );

            // A comma-separated list. ResetPaymentDetails replaces it with "Check,COD", whose
            // second item differs from this seed.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PaymentByCustomList",
                "Check,Cash",
                "Payment",
                "Payment",
                "List payment by custom",
                Store.Null.StoreID );

            // KPayment URL, merchant ID and term all start empty and are blanked again by the
            // reset.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "KPaymentUrl",
                "",
                "Payment",
                "Payment",
                "Url for KPayment.",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "KPaymentMerchantID",
                "",
                "Payment",
                "Payment",
                "Merchant for KPayment.",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "KPaymentTerm",
                "",
                "Payment",
                "Payment",
                "TERM2 for KPayment",
                Store.Null.StoreID );

            // Default "True", which the reset also writes back.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "KPaymentRequestCardType",
                "True",
                "Payment",
                "Payment",
                "Request Cardtype of customer for KPayment.",
                Store.Null.StoreID );

            // Seeded as a run of x characters; ResetPaymentDetails writes an empty string instead.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "2COMerchantAccount",
                "xxxxxxx",
                "Payment",
                "Payment",
                "Merchant account of 2checkout",
                Store.Null.StoreID );

            // Test flag "True", which no reset step touches.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "2COTestMode",
                "True",
                "Payment",
                "Payment",
                "Test payment for 2Checkout.",
                Store.Null.StoreID );

            // Default "False". The two Authorize entries below are seeded with x characters.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "AuthorizeTestMode",
                "False",
                "Payment",
                "Payment",
                "Test Payment for Authorize.Net",
                Store.Null.StoreID );

            // Seeded as "xxx", kept on rerun and not touched by any reset step.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "AuthorizeLoginID",
                "xxx",
                "Payment",
                "Payment",
                "Login for Authorize.Net",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "AuthorizeTransectionKey",
                "xxx",
                "Payment",
                "Payment",
                "TransectionKey for Authorize.Net",
                Store.Null.StoreID );

            // A digit string stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "eWayCustomerID",
                "87654321",
                "Payment",
                "Payment",
                "CustomerID for eWayPayment",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "eWayUseCVN",
                "False",
                "Payment",
                "Payment",
                "Use number CVN with eWayPayment",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "eWayTest",
                "True",
                "Payment",
                "Payment",
                "Test for eWayPayment",
                Store.Null.StoreID );

            // "00" is stored as text, so the leading zero survives.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "eWayErrorCode",
                "00",
                "Payment",
                "Payment",
                "Error Response of eWay Payment for Test.",
                Store.Null.StoreID );

            // The QBMS settings start empty, including the test-mode entry below.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "QbmsAppID",
                "",
                "Payment",
                "Payment",
                "AppID For QBMS merchant.",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "QbmsAppLogin",
                "",
                "Payment",
                "Payment",
                "AppLogin For QBMS merchant.",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "QbmsConnectionTicket",
                "",
                "Payment",
                "Payment",
                "Connection Ticket For QBMS merchant.",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "QbmsTest",
                "",
                "Payment",
                "Payment",
                "QBMS merchant test mode.",
                Store.Null.StoreID );

            // The LinkPoint store number, host and port are seeded as "xxx".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "LinkPointStoreNumber",
                "xxx",
                "Payment",
                "Payment",
                "Store Number for LinkPoint",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "LinkPointHost",
                "xxx",
                "Payment",
                "Payment",
                "Host for LinkPoint",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "LinkPointPort",
                "xxx",
                "Payment",
                "Payment",
                "Port for LinkPoint",
                Store.Null.StoreID );

            // Mode text "Good", stored as given.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "LinkPointMode",
                "Good",
                "Payment",
                "Payment",
                "Mode for LinkPoint",
                Store.Null.StoreID );

            // Default "False". The Moneris settings below are separate entries without a parent
            // link.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PaymentByMoneris",
                "False",
                "Payment",
                "Payment",
                "Payment By Moneris",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "MonerisTestMode",
                "True",
                "Payment",
                "Payment",
                "Mode of Moneris.",
                Store.Null.StoreID );

            // Starts empty, as does the API token below.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "MonerisStoreID",
                "",
                "Payment",
                "Payment",
                "Store_id kof Moneris",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "MonerisAPI_Token",
                "",
                "Payment",
                "Payment",
                "API_Token of Moneris",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "MonerisUseCVD",
                "False",
                "Payment",
                "Payment",
                "Use CVD with Moneris",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "MonerisCrypt",
                "7",
                "Payment",
                "Payment",
                "Crypt of Moneris",
                Store.Null.StoreID );

            // Default "True". The three credentials below start empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PayPalProExpressEnvironment",
                "True",
                "Payment",
                "Payment",
                "PayPal Environment",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PayPalProExpressUser",
                "",
                "Payment",
                "Payment",
                "PayPal User",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PayPalProExpressPassword",
                "",
                "Payment",
                "Payment",
                "PayPal Password",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PayPalProExpressSignature",
                "",
                "Payment",
                "Payment",
                "PayPal Signature",
                Store.Null.StoreID );

            // Sub group "PayPalProUK" groups this entry with the four below it.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PayPalProUKTest",
                "",
                "Payment",
                "PayPalProUK",
                "Test mode",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PayPalProUKUser",
                "",
                "Payment",
                "PayPalProUK",
                "User for paypal",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PayPalProUKVender",
                "",
                "Payment",
                "PayPalProUK",
                "Vendor for paypal",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PayPalProUKPartner",
                "",
                "Payment",
                "PayPalProUK",
                "Partner for paypal",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PayPalProUKPassword",
                "",
                "Payment",
                "PayPalProUK",
                "Password for paypal",
                Store.Null.StoreID );

            // Sub group "ProtX", with default "TEST".
            CreateConfigConditionally(
                 ValueType.Single,
                 CultureIDs.English,
                 "ProtXMode",
                 "TEST",
                 "Payment",
                 "ProtX",
                 "Mode of ProtX",
                 Store.Null.StoreID );

            CreateConfigConditionally(
                 ValueType.Single,
                 CultureIDs.English,
                 "ProtXVendorName",
                 "",
                 "Payment",
                 "ProtX",
                 "Vendor Name of ProtX",
                 Store.Null.StoreID );

            // Sub group "RBSWorldpay". Both entries start empty.
            CreateConfigConditionally(
                 ValueType.Single,
                 CultureIDs.English,
                 "PaymentByRBSWorldPayInstId",
                 "",
                 "Payment",
                 "RBSWorldpay",
                 "Installation Id of RBSWorldpay.",
                 Store.Null.StoreID );

            CreateConfigConditionally(
                 ValueType.Single,
                 CultureIDs.English,
                 "PaymentByRBSWorldPayMode",
                 "",
                 "Payment",
                 "RBSWorldpay",
                 "Test result value of RBSWorldpay.",
                 Store.Null.StoreID );

            // Sub group "PayFlow Pro". ResetPaymentDetails blanks the user, vendor, partner and
            // password entries.
            CreateConfigConditionally(
                 ValueType.Single,
                 CultureIDs.English,
                 "PayflowProUser",
                 "",
                 "Payment",
                 "PayFlow Pro",
                 "User",
                 Store.Null.StoreID );

            CreateConfigConditionally(
                 ValueType.Single,
                 CultureIDs.English,
                 "PayflowProVendor",
                 "",
                 "Payment",
                 "PayFlow Pro",
                 "Vender",
                 Store.Null.StoreID );

            CreateConfigConditionally(
                 ValueType.Single,
                 CultureIDs.English,
                 "PayflowProPartner",
                 "",
                 "Payment",
                 "PayFlow Pro",
                 "Partner",
                 Store.Null.StoreID );

            CreateConfigConditionally(
                 ValueType.Single,
                 CultureIDs.English,
                 "PayflowProPassword",
                 "",
                 "Payment",
                 "PayFlow Pro",
                 "Password",
                 Store.Null.StoreID );

            // ResetPaymentDetails writes "True" back, the same value as this seed.
            CreateConfigConditionally(
                 ValueType.Single,
                 CultureIDs.English,
                 "PayflowProTest",
                 "True",
                 "Payment",
                 "PayFlow Pro",
                 "Test",
                 Store.Null.StoreID );
        }

        /// <summary>
        /// Seeds the merchant country, discount and handling settings with the rich overload, then
        /// three sets of real-time carrier settings with the short overload, each set in its own
        /// sub group. Carrier credentials start blank and code lists start at fixed strings, and
        /// neither is overwritten on rerun. Code strings such as "01,02" are stored exactly as
        /// given; this class does not interpret them.
        /// </summary>
        private static void CreateShippingConfiguration()
        {
            // Custom entry with its own control; default "US".
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "ShippingMerchantCountry",
               "US",
               "Shipping",
               "Shipping",
               "Set merchant country to be used by your shipping option.<br/>This is the shipping origin country.",
               "",
               "Set Merchant Country",
               true,
               Configuration.ConfigurationType.Custom,
               "",
               "",
               "",
               "",
               "Components/SiteConfig/ShippingMerchantCountry.ascx",
               "",
               "",
               Store.Null.StoreID );

            // Default "True", the "Yes" position.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "ShippingIncludeDiscount",
               "True",
               "Shipping",
               "Shipping",
               "Discount will be included with sub total before calculate shipping cost<br/> This option is only used for shipping by order total method.",
               "",
               "Include discount for calculate shipping by order total",
               true,
               Configuration.ConfigurationType.Dropdown,
               "True|False",
               "Yes|No",
               "",

                "",
                "",
                "",
                "",
               Store.Null.StoreID );

            // Default "False", the "No" position.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "HandlingFeeEnabled",
               "False",
               "Shipping",
               "Shipping",
               "This option enables or disables handling fee.<br/>If disabled, the handling fee will not be included in the transaction.",
               "",
               "Handling Fee Enabled",
               true,
               Configuration.ConfigurationType.Dropdown,
               "True|False",
               "Yes|No",
               "",
               "",
               "",
               "",
               "",
               Store.Null.StoreID );

            //#################### UPS ####################
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingIgnoreFixedShippingCost",
                "False",
                "Shipping",
                "Shipping",
                "Ignore product fixed shipping cost for real-time shipping rates.",
                Store.Null.StoreID );

            // From here on, short-overload entries carry only a value, groups and description;
            // credentials start empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUpsUserID",
                "",
                "Shipping",
                "Ups",
                "User ID of Ups.",
                Store.Null.StoreID );

            // Starts empty and is kept on rerun.
            CreateConfigConditionally(
                 ValueType.Single,
                 CultureIDs.English,
                 "RTShippingUpsPassword",
                 "",
                 "Shipping",
                 "Ups",
                 "Password of Ups.",
                 Store.Null.StoreID );

            // Starts empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUpsAccessLicenseNumber",
                "",
                "Shipping",
                "Ups",
                "AccessLicenseNumber of Ups.",
                Store.Null.StoreID );

            // A comma-separated code list stored verbatim.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUpsService",
                "01,02",
                "Shipping",
                "Ups",
                "Use service of ups.",
                Store.Null.StoreID );

            // A code string with a leading zero, kept intact because values are text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUpsPickupType",
                "01",
                "Shipping",
                "Ups",
                "Set default Pickup Type",
                Store.Null.StoreID );

            // Default "False". The weight value below is a separate entry.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUpsUseMinOrderWeight",
                "False",
                "Shipping",
                "Ups",
                "Use minimum order weight if total order weight is less",
                Store.Null.StoreID );

            // "0.00" keeps its two decimals because values are stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUpsMinOrderWeight",
                "0.00",
                "Shipping",
                "Ups",
                "Use minimum order weight if total order weight is less",
                Store.Null.StoreID );

            // Default "False".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUpsTestMode",
                "False",
                "Shipping",
                "Ups",
                "Use test shipping ups.",
                Store.Null.StoreID );

            // Zip and country start empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUpsMerchantZip",
                "",
                "Shipping",
                "Ups",
                "Use merchant zip",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUpsMerchantCountry",
                "",
                "Shipping",
                "Ups",
                "Use merchant country",
                Store.Null.StoreID );

            // Default "False". Cost and service follow as separate entries.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUpsFreeShippingEnabled",
                "False",
                "Shipping",
                "Ups",
                "Use free shipping enable",
                Store.Null.StoreID );

            // "0.00" stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUpsFreeShippingCost",
                "0.00",
                "Shipping",
                "Ups",
                "Free shipping when buy product over limit.",
                Store.Null.StoreID );

            // The same code list text as RTShippingUpsService.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUpsFreeShippingService",
                "01,02",
                "Shipping",
                "Ups",
                "Service at free shipping when subtotal over limit.",
                Store.Null.StoreID );

            // Markup "0".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUpsMarkup",
                "0",
                "Shipping",
                "Ups",
                "Additional markup for UPS.",
                Store.Null.StoreID );

            // "0", stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUpsServiceAllowedSetFree",
                "0",
                "Shipping",
                "Ups",
                "Service that allowed set as free shipping cost per product",
                Store.Null.StoreID );

            // "0", stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUpsServiceAllowedUseCouponFree",
                "0",
                "Shipping",
                "Ups",
                "Service that allowed use with coupon free shipping cost",
                Store.Null.StoreID );

            // Default "False".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUpsServiceNegotiatedRatesIndicator",
                "False",
                "Shipping",
                "Ups",
                "Request for Negotiated Rates",
                Store.Null.StoreID );

            // Starts empty. Only the description text can change on rerun.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUpsServiceShipperNumber",
                "",
                "Shipping",
                "Ups",
                "A UPS Account Number or Shipper Number is a unique six-digit reference number assigned by UPS to a shipper for billing purposes.",
                Store.Null.StoreID );

            // ############## FedEx ##########
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExMerchantZip",
                "",
                "Shipping",
                "FedEx",
                "Use zip merchant",
                Store.Null.StoreID );

            // State starts empty, like the zip above it.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExMerchantState",
                "",
                "Shipping",
                "FedEx",
                "Use state merchant",
                Store.Null.StoreID );

            // Country starts empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExMerchantCountry",
                "",
                "Shipping",
                "FedEx",
                "Use country merchant",
                Store.Null.StoreID );

            // Key, password, account and meter number all start empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExKey",
                "",
                "Shipping",
                "FedEx",
                "Web Service Key",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExPassword",
                "",
                "Shipping",
                "FedEx",
                "Web Service Password (Security Code)",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExAccountNumber",
                "",
                "Shipping",
                "FedEx",
                "Account Number",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExMeterNumber",
                "",
                "Shipping",
                "FedEx",
                "Meter Number",
                Store.Null.StoreID );

            // The endpoint address is a Single value. Later passes keep whatever is stored, so
            // changing the seeded address affects only new entries.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExUrl",
                "https://gatewaybeta.fedex.com/web-services",
                "Shipping",
                "FedEx",
                "URL post for FedEx",
                Store.Null.StoreID );

            // Starts empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExServiceEnabled",
                "",
                "Shipping",
                "FedEx",
                "Use Filter Service",
                Store.Null.StoreID );

            // Default "False". Cost and service follow.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExFreeShipping",
                "False",
                "Shipping",
                "FedEx",
                "Enable Free Shipping",
                Store.Null.StoreID );

            // Cost "0", stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExFreeShippingCost",
                "0",
                "Shipping",
                "FedEx",
                "Use Free Shipping Cost",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExFreeShippingCostService",
                "",
                "Shipping",
                "FedEx",
                "Use Free Shipping Cost Service",
                Store.Null.StoreID );

            // An upper-case code string stored verbatim.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExDropoffType",
                "REGULAR_PICKUP",
                "Shipping",
                "FedEx",
                "Use Drop Of Type",
                Store.Null.StoreID );

            // Another code string stored verbatim.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExPackingType",
                "YOUR_PACKAGING",
                "Shipping",
                "FedEx",
                "Use Packing Type",
                Store.Null.StoreID );

            // Default "False". The weight value follows as its own entry.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExUseMinOrderWeight",
                "False",
                "Shipping",
                "FedEx",
                "Flag whether to set minimum weight to post to FedEx",
                Store.Null.StoreID );

            // Weight "0".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExMinOrderWeight",
                "0",
                "Shipping",
                "FedEx",
                "Minimum weight to post to FedEx",
                Store.Null.StoreID );

            // Markup "0".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExMarkup",
                "0",
                "Shipping",
                "FedEx",
                "Additional markup for FedEx",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExServiceAllowedSetFree",
                "0",
                "Shipping",
                "FedEx",
                "Service that allowed set as free shipping cost per product",
                Store.Null.StoreID );

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExServiceAllowedUseCouponFree",
                "0",
                "Shipping",
                "FedEx",
                "Service that allowed use with coupon free shipping cost",
                Store.Null.StoreID );
            
            // A mode string stored as given.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExRateRequest",
                "account",
                "Shipping",
                "FedEx",
                "Select how to display shipping rate for FedEx",
                 Store.Null.StoreID );

            // Default "False".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExIncludeInsurance",
                "False",
                "Shipping",
                "FedEx",
                "Add Insurance Value/Declare Value to FedEx",
                Store.Null.StoreID );



            // Default "False". This is the last entry of the second carrier set.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingFedExCustoms",
                "False",
                "Shipping",
                "FedEx",
                "Include Customs Value to FedEx",
                Store.Null.StoreID );

            // ############## USPS ##########

            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUspsUserID",
                "",
                "Shipping",
                "Usps",
                "UserID for Usps",
                Store.Null.StoreID );

            // Zip starts empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUspsMerchantZip",
                "",
                "Shipping",
                "Usps",
                "Merchant Zip for Usps",
                Store.Null.StoreID );

            // Country code "US".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUspsMerchantCountryCode",
                "US",
                "Shipping",
                "Usps",
                "Merchant Country Code for Usps",
                Store.Null.StoreID );

            // Endpoint address stored as text and kept on rerun.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUspsUrl",
                "http://production.shippingapis.com/ShippingAPI.dll",
                "Shipping",
                "Usps",
                "URL post for Usps",
                Store.Null.StoreID );

            // Mail type "Package".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUspsMailType",
                "Package",
                "Shipping",
                "Usps",
                "MailType for Usps",
                Store.Null.StoreID );

            // Starts empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUspsServiceEnabledList",
                "",
                "Shipping",
                "Usps",
                "Service enabled for Usps",
                Store.Null.StoreID );

            // Default "False".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUspsIsFreeShipping",
                "False",
                "Shipping",
                "Usps",
                "Use free shipping for Usps",
                Store.Null.StoreID );

            // Cost "0".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUspsFreeShippingCost",
                "0",
                "Shipping",
                "Usps",
                "Free shipping cost for Usps",
                Store.Null.StoreID );

            // Default "False".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUspsServiceFreeShipping",
                "False",
                "Shipping",
                "Usps",
                "Service free shipping for Usps",
                Store.Null.StoreID );

            // Default "False". The minimum weight is the next entry.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUspsIsMinWeight",
                "False",
                "Shipping",
                "Usps",
                "Use minimum weight per order if weight total for each order lower than user define for Usps",
                Store.Null.StoreID );

            // Starts empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUspsMinWeightOrder",
                "",
                "Shipping",
                "Usps",
                "Minimum weight per order for Usps",
                Store.Null.StoreID );

            // Markup "0".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUspsMarkUpPrice",
                "0",
                "Shipping",
                "Usps",
                "Markup Price for Usps",
                Store.Null.StoreID );

            // "0", stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUspsServiceAllowedSetFree",
                "0",
                "Shipping",
                "Usps",
                "Service that allowed set as free shipping cost per product",
                Store.Null.StoreID );

            // "0", stored as text, closing the shipping group.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RTShippingUspsServiceAllowedUseCouponFree",
                "0",
                "Shipping",
                "Usps",
                "Service that allowed use with coupon free shipping cost",
                Store.Null.StoreID );

        }
        /// <summary>
        /// Seeds tax settings: three short-overload entries, then Dropdown and TextBox entries with
        /// links between them. ShippingTaxClass names IsTaxableShippingCost as parent, and
        /// TaxPercentageIncludedInPrice names TaxIncludedInPrice, each parent seeded before its
        /// child.
        /// </summary>
        private static void CreateTaxConfiguration()
        {
            // Main group "Main", sub group "Tax"; the percentage is stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "TaxPercentage",
                "0",
                "Main",
                "Tax",
                "Percentage of tax to be added to the product price.",
                Store.Null.StoreID );

            // The code "1" picks one of the rules listed in the description text. It is stored as
            // text and not checked against that list here.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "TaxRule",
                "1",
                "Configuration",
                "Payment",
                "1 : Apply tax everywhere in the world. (Default), 2 : Apply tax only in the specific country., 3 : Apply tax only in the specific state (US only)",
                Store.Null.StoreID );

            // Starts empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "TaxLocation",
                "",
                "Configuration",
                "Payment",
                "Value country or state of taxrate.",
                Store.Null.StoreID );

            // Default "True", the "Yes" position.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "IsTaxableWholesaler",
               "True",
               "System",
               "Tax",
               "If this option is enabled, tax will be calculated to users flagged as “Wholesaler”.",
               "",
               "Wholesalers are Taxable",
               true,
               Configuration.ConfigurationType.Dropdown,
               "True|False",
               "Yes|No",
               "",
               "",
               "",
               "",
               "",
               Store.Null.StoreID );

            // Parent of ShippingTaxClass, seeded next.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "IsTaxableShippingCost",
               "False",
               "System",
               "Tax",
               "If this option is enabled, tax will be applied to shipping costs and handling fees.",
               "",
               "Shipping Cost is Taxable.",
               true,
               Configuration.ConfigurationType.Dropdown,
               "True|False",
               "Yes|No",
               "",
               "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Dropdown with no seeded options, Searchable false, default "0".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ShippingTaxClass",
                "0",
                "System",
                "Tax",
                "Set the tax class to calculate tax rate of the shipping cost.",
                "",
                "Shipping Tax Class",
                false,
                Configuration.ConfigurationType.Dropdown,
                "",
                "",
                "",
                "IsTaxableShippingCost",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Parent of TaxPercentageIncludedInPrice, seeded two calls later.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "TaxIncludedInPrice",
                "False",
                "System",
                "Tax",
                "If this option is enabled, the product price that the merchant has entered<br />in the Admin website will be treated as tax included. This is useful for<br />some countries that use VAT system.",
                "",
                "Price already includes tax",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Default "False". It has no parent link.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "TaxPriceAfterDiscount",
                "False",
                "System",
                "Tax",
                "If this option is enables, tax will be calculated after the discount has been<br />applied to the product cost. In general, this means that tax will reduced<br/>with the discount if this option is enabled.",
                "",
                "Calculate tax after applying discount",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // FieldValidation "Required|Double1,100" is stored as given; the default is "0".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "TaxPercentageIncludedInPrice",
                "0",
                "System",
                "Tax",
                "Set the percentage of tax rate that including in display price.",
                "",
                "Tax Percentage Include in price (%)",
                false,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "TaxIncludedInPrice",
                "",
                "",
                "Required|Double1,100",
                 Store.Null.StoreID );

        }

        /// <summary>
        /// Seeds company identity and address. Text that varies by language (title, name, address,
        /// city, state, country) is MultiCulture, with an English value and a Thai value written
        /// right after. Zip, phone, fax and email are Single. ResetCompanyDetails follows the same
        /// split: it updates the MultiCulture entries per culture and the Single ones without a
        /// culture.
        /// </summary>
        private static void CreateCompanyConfiguration()
        {
            // The English title is created first. The Thai call that follows needs the entry to
            // exist.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "Title",
                "ABC Store Online",
                "Company",
                "Company",
                "Website title.",
                Store.Null.StoreID );

            // Rewrites the Thai value on every pass; UpdateNewConfigValue restores an earlier
            // value afterwards.
            UpdateValueConditionally( CultureIDs.Thai, "Title", "ร้าน เอบีซี ออนไลน์",
                Store.Null.StoreID );

            // MultiCulture name with an English default.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "CompanyName",
                "ABC Inc.",
                "Company",
                "Company",
                "Name of your business.",
                Store.Null.StoreID );

            // Thai value for CompanyName, written after the create call.
            UpdateValueConditionally( CultureIDs.Thai, "CompanyName", "บริษัท เอบีซี จำกัด", Store.Null.StoreID );

            // MultiCulture street address.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "CompanyAddress",
                "1234 First Street",
                "Company",
                "Company",
                "Street address of your business.",
                Store.Null.StoreID );

            // Thai value for the address.
            UpdateValueConditionally( CultureIDs.Thai, "CompanyAddress", "1234 ถนน เฟริสท์", Store.Null.StoreID );

            // MultiCulture city.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "CompanyCity",
                "Los Angeles",
                "Company",
                "Company",
                "City of your business.",
                Store.Null.StoreID );

            // Thai value for the city.
            UpdateValueConditionally( CultureIDs.Thai, "CompanyCity", "ลอสแองเจลิส",
                Store.Null.StoreID );

            // MultiCulture state.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "CompanyState",
                "CA",
                "Company",
                "Company",
                "State (address) of your business.",
                Store.Null.StoreID );

            // Thai value for the state.
            UpdateValueConditionally( CultureIDs.Thai, "CompanyState", "แคลิฟอร์เนีย",
                Store.Null.StoreID );

            // Single, so ResetCompanyDetails updates it through the overload without a culture.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CompanyZip",
                "90300",
                "Company",
                "Company",
                "Zip code of your business.",
                Store.Null.StoreID );

            // MultiCulture country.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "CompanyCountry",
                "USA",
                "Company",
                "Company",
                "Country of your business.",
                Store.Null.StoreID );

            // Thai value for the country, the last Thai write in this group.
            UpdateValueConditionally( CultureIDs.Thai, "CompanyCountry", "สหรัฐอเมริกา",
                Store.Null.StoreID );

            // Single phone number, stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CompanyPhone",
                "555-555-0100",
                "Company",
                "Company",
                "Phone number of your business.",
                Store.Null.StoreID );

            // Single fax number.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "CompanyFax",
                "555-555-0101",
                "Company",
                "Company",
                "Fax number of your business.",
                Store.Null.StoreID );

            // Single contact email. ResetCompanyDetails writes a different value.
            CreateConfigConditionally(
                    ValueType.Single,
                    CultureIDs.English,
                    "CompanyEmail",
                    "contactabc@127.0.0.1",
                    "Company",
                    "Company",
                    "Contact email of your business.",
                    Store.Null.StoreID );
            }

        /// <summary>
        /// Seeds the two gift certificate toggles, both Dropdowns defaulting to "True".
        /// </summary>
        private static void CreateGiftCertificateConfiguration()
        {
            // Default "True", the "Yes" position.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "GiftRedeemProductOnly",
               "True",
               "GiftCertificate",
               "GiftCertificate",
               "If this option is set to “Yes”, gift certificate can only redeem product cost,not tax and shipping cost.",
               "",
               "Redeem product cost only (no tax and shipping)",
               true,
               Configuration.ConfigurationType.Dropdown,
               "True|False",
               "Yes|No",
               "",
               "",
                "",
                "",
                "",
               Store.Null.StoreID );

            // Default "True". No other entry names it as parent or enabler.
            CreateConfigConditionally(
                ValueType.Single,
               CultureIDs.English,
               "GiftCertificateEnabled",
               "True",
               "GiftCertificate",
               "GiftCertificate",
               "his option enables or disables gift certificate.<br />If disabled, this gift certificate boxes and links will not be shown to customers.<br />So, they will not be able to use gift certificates for this store.",
               "",
               "Gift Certificate Enabled",
               true,
               Configuration.ConfigurationType.Dropdown,
               "True|False",
               "Yes|No",
               "",
               "",
                "",
                "",
                "",
                Store.Null.StoreID );
        }

        /// <summary>
        /// Seeds the two product image widths as TextBox entries validated with "Integer" alone,
        /// without "Required".
        /// </summary>
        private static void CreateProductImageConfiguration()
        {
            // Width "350", stored as text.
            CreateConfigConditionally(
                  ValueType.Single,
                  CultureIDs.English,
                  "RegularImageWidth",
                  "350",
                  "ProductImage",
                  "ProductImage",
                  "This option sets the regular image width. The website default is 350.<br/>This is the width that shows in the product detail page.",
                  "",
                  "Regular Image Width",
                  true,
                  Configuration.ConfigurationType.TextBox,
                  "",
                  "",
                  "",
                  "",
                  "",
                  "",
                  "Integer",
                  Store.Null.StoreID );


            // Width "100", stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "SecondaryImageWidth",
                "100",
                "ProductImage",
                "ProductImage",
                "This option sets the secondary image width. The website default is 100.<br/>This is the width that shows in product listing, category listing, and department listing page.",
                "",
                "Secondary Image Width",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Integer",
                Store.Null.StoreID );
        }



        /// <summary>
        /// Seeds tracking URL templates as TextBox entries. Each template holds the placeholder
        /// [TrackNum]; this class stores it as plain text and substitutes nothing.
        /// </summary>
        private static void CreateTrackingUrl()
        {
            // The template is stored once and kept on rerun.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "UpsTrackingUrl",
                "http://wwwapps.ups.com/WebTracking/processInputRequest?tracknum=[TrackNum]",
                "TrackingUrl",
                "TrackingUrl",
                "Set UPS tracking URL to view package tracking information.",
                "",
                "UPS",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Second template, with the same placeholder.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FedExTrackingUrl",
                "http://www.fedex.com/Tracking?tracknumbers=[TrackNum]",
                "TrackingUrl",
                "TrackingUrl",
                "Set FedEx tracking URL to view package tracking information.",
                "",
                "FedEx",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Third template, with the same placeholder.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "UspsTrackingUrl",
                "http://trkcnfrm1.smi.usps.com/PTSInternetWeb/InterLabelInquiry.do?origTrackNum=[TrackNum]",
                "TrackingUrl",
                "TrackingUrl",
                "Set USPS tracking URL to view package tracking information.",
                "",
                "USPS",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Starts empty for a merchant-defined template.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "OtherTrackingUrl",
                "",
                "TrackingUrl",
                "TrackingUrl",
                "Set other tracking URL to view package tracking information.<br/>This field is for your own use for the shipping gateway that we do not support.",
                "",
                "Other",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );
        }

        /// <summary>
        /// Seeds the analytics toggle, tracking ID, custom-code toggle and custom code, with no
        /// parent links between them.
        /// </summary>
        private static void CreateGoogleAnalytics()
        {
            // Default "False", the "No" position.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "GoogleAnalyticsEnabled",
                "False",
                "Display",
                "Display",
                "Enable or disable Google analytics.",
                "",
                "Google Analytics Enabled",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Tracking ID starts empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "GoogleAnalyticsAccount",
                "",
                "Display",
                "Display",
                "This is the Google analytics Tracking ID. It should be in the number format, such as UA-XXXXXXXX-X.",
                "",
                "Google Analytics Tracking ID",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Default "False".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "GoogleAnalyticsCustomCodeEnabled",
                "False",
                "Display",
                "Display",
                "Enable or disable custom javacript code of Google analytics.",
                "",
                "Google Analytics Custom Code Enabled",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Custom code starts empty. A TextBox with no validation string.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "GoogleAnalyticsCustomCode",
                "",
                "Display",
                "Display",
                "This is the Google analytics javascript custom code.<br/>It should be code which generared from Google.",
                "",
                "Google Analytics Custom Code",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );
        }

        /// <summary>
        /// Seeds the new-registration notification toggle and the admin folder name.
        /// </summary>
        private static void CreateEmailNotification()
        {
            // Default "False".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "NotifyNewRegistration",
                "False",
                "System",
                "System",
                "Enable or disable send email notification to new customers after registration finishes.<br/>If disabled, the email notification will not be sent to new customers.",
                "",
                "New Customer Registration",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Short overload; the folder name "AdminAdvanced" is kept on rerun.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "AdminAdvancedFolder",
                "AdminAdvanced",
                "System",
                "System",
                "Admin advance folder.",
                 Store.Null.StoreID );
        }

        /// <summary>
        /// Seeds the storefront and admin SSL toggles, both defaulting to "False".
        /// </summary>
        private static void CreateSecurityConfiguration()
        {
            // The long HTML description is compared exactly on rerun.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "EnableSSL",
                "False",
                "System",
                "Security",
                "Select &ldquo;Yes&rdquo; to enable SSL for your store. Your web server is required to subscribe to<br />SSL service provider such as Verisign.com. If this option is selected, data encryption<br />will be used during the checkout process. Specifically, the following pages will<br />automatically use SSL to transfer data:Payment.aspx , OrderSummary.aspx<br />CheckoutComplete.aspx , DirectPaymentSale.aspx and Shipping.aspx",
                "",
                "Enable SSL during login & checkout",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Default "False", independent of EnableSSL.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "EnableAdminSSL",
                "False",
                "System",
                "Security",
                "Select “Yes” to enable SSL for your store. Your web server is required to<br/>subscribe to SSL service provider such as Verisign.com. If this option is<br/>selected, data encryption will be used to the entire admin page.",
                "",
                "Enable SSL for Admin Panel",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );
        }

        /// <summary>
        /// Seeds unit, search, order, language, currency, upload, payment application, download,
        /// anonymous checkout, content menu and sitemap settings. UrlCultureName names
        /// UseSimpleCatalogUrl, which is seeded further down, as its parent. Because parent and
        /// enabler names are stored only as text, order within this method does not affect the
        /// seeding itself.
        /// </summary>
        private static void CreateMiscConfiguration()
        {
            // "LB|KG" used for both values and labels; default "LB".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "WeightUnit",
                "LB",
                "Shipping",
                "Shipping",
                "Unit of weight can be either in pound (LB) or kilogram (KG).",
                "",
                "Unit of Weight",
                true,
                Configuration.ConfigurationType.Dropdown,
                "LB|KG",
                "LB|KG",
                "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // A comma-separated field list stored verbatim.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ProductSearchBy",
                "Name,ShortDescription,LongDescription,Keywords",
                "ProductSearch",
                "Enable",
                "Display Search Product",
                Store.Null.StoreID );

            // A comma-and-space separated status list, stored as given.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "OrderStatusList",
                "New, Waiting Payment, Shipped",
                "Order",
                "Order",
                "List of order status",
                Store.Null.StoreID );

            // "en-US" is a culture name, not one of the culture IDs passed as cultureID.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "DefaultWebsiteLanguage",
               "en-US",
               "System",
               "Language",
               "Choose your language for your website.<br />To see the effect of this setting,<br />please close and re-open the browser to start a new browsing session.",
                Store.Null.StoreID );

            // The same culture name as DefaultWebsiteLanguage, in a separate entry.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "LanguageKeywordBaseCulture",
               "en-US",
               "System",
               "Language",
               "This is the fallback language for the keyword that is undefined.<br /> For example, suppose that a customer views a page in Chinese and<br />the language keyword [$Date] was not defined in Chinese.<br />Instead of displaying &ldquo;[$Date]&rdquo;, the system will try searching for [$Date] keyword<br />in the base language.",
                Store.Null.StoreID );

            // Three options; the default "DropDown" is the third value, lined up with "DropDown".
            CreateConfigConditionally(
                ValueType.Single,
               CultureIDs.English,
               "LanguageMenuDisplayMode",
               "DropDown",
               "System",
               "Language",
               "The value can be either Horizontal or Drop-Down.<br/> The horizontal menu will display names of supported languages horizontally.<br/> The drop-down option will cause the languages to be displayed in a drop-down menu.",
               "",
               "Language Menu Display Mode",
               true,
               Configuration.ConfigurationType.Dropdown,
               "None|Horizontal|DropDown",
               "(None)|Horizontal|DropDown",
               "",
               "",
               "",
               "",
               "",
                Store.Null.StoreID );

            // ParentConfigName "UseSimpleCatalogUrl" refers to an entry created further down. The
            // name is stored as text, so seeding does not need the parent to exist yet.
            CreateConfigConditionally(
                ValueType.Single,
               CultureIDs.English,
               "UrlCultureName",
               "en-US",
               "System",
               "Language",
               "This option is used in conjunction with the previous option.<br />This option will set the language to use in URL for product, category and department names.<br />This option will affect only the products that has been added or updated<br />after setting this configuration.",
               "",
               "URL Language",
               false,
               Configuration.ConfigurationType.Dropdown,
               "",
               "",
               "",
               "UseSimpleCatalogUrl",
               "",
               "",
               "",
                Store.Null.StoreID );

            // Dropdown with no seeded options; default "USD".
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "BaseWebsiteCurrency",
               "USD",
               "System",
               "Currency",
               "Set default base currency on your website.",
               "",
               "Set Default Currency",
               true,
               Configuration.ConfigurationType.Dropdown,
               "",
               "",
                 "",
                 "",
               "",
               "",
               "",
               Store.Null.StoreID );

            // Another Dropdown without options; default "USD".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DefaultDisplayCurrencyCode",
                "USD",
                "System",
                "Currency",
                "Set default currency to be displayed on your store.",
                "",
                "Default Display Currency Code",
                true,
                Configuration.ConfigurationType.Dropdown,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // "$" stored as text.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "BaseWebsiteCurrencySymbol",
               "$",
               "System",
               "Currency",
               "Default Currency symbol for displaying in front page",
                Store.Null.StoreID );

            // Parent of UrlCultureName, seeded above.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "UseSimpleCatalogUrl",
                "True",
                "Main",
                "Main",
                "If enabled, the names of products and categories will be used<br />in the URL to help SEO. If disabled, URL will show product/category/department ID.",
                "",
                "SEO-Friendly Product URL",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                   Store.Null.StoreID );

            // Default "True", the "Yes" position.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ShippingAddressMode",
                "True",
                "System",
                "Display",
                "If this option is set to &ldquo;No&rdquo;, your store will not ask customers<br />for shipping addresses during checkout. <br />You should set to &ldquo;No&rdquo; only if your products do not require<br />physical shipment, e.g. e-Goods.",
                "",
                "Required Shipping Address",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // Default "True".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "IsDiscountAllCustomer",
                "True",
                "System",
                "Discount",
                "This setting must be set to “Yes” if you would like to use Quantity Discount feature.",
                "",
                "Use discount rule with all customers",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                  Store.Null.StoreID );

            // Short overload, default "False".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "QuantityDiscountHistory",
                "False",
                "System",
                "Discount",
                "Quantity-based Discount Uses Order History.",
                 Store.Null.StoreID );


            // Like the minimum pair below, these are short-overload entries, so no parent link
            // ties the amount to its flag.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "OrderMaximumEnabled",
                "False",
                "System",
                "Merchant",
                "Enable and Disable Maximum Amount",
                 Store.Null.StoreID );

            // Amount "0", stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "OrderMaximumAmount",
                "0",
                "System",
                "Merchant",
                "Effective if “Limit maximum order amount” is set to “Yes”. This is the maximum<br/> order amount that customer is allowed to purchase in one transaction.",
                 Store.Null.StoreID );

            // Default "False".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "OrderMinimumEnabled",
                "False",
                "System",
                "Merchant",
                "Enable and Disable Minimum Amount",
                 Store.Null.StoreID );

            // Amount "0".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "OrderMinimumAmount",
                "0",
                "System",
                "Merchant",
                "Effective if “Limit minimum order amount” is set to “Yes”. This is the minimum<br/>order amount that customer is allowed to purchase in one transaction.",
                 Store.Null.StoreID );


            // Comma-separated extension list with validation "Required".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "UploadExtension",
                "jpg,gif,zip,rar",
                "Configuration",
                "Upload",
                "This is the list of file extensions that could be uploaded for Upload Product Option.<br/>The extensions can be separated by commas (,).",
                "",
                "Extension allow",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Required",
                Store.Null.StoreID );

            // "4000", validated with "Required|Integer".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "UploadSize",
                "4000",
                "Configuration",
                "Upload",
                "The maximum size of the files that can be uploaded. This is for Upload Product Option.",
                "",
                "Max size (kb).",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Required|Integer",
                Store.Null.StoreID );


            // Names TorvalioPayPADSSMode as its enabler entry. That entry is seeded a few calls
            // later in this method.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PaymentAppUrl",
                "~/PaymentModule",
                "Payment",
                "Payment",
                "The URL of Payment Application.",
                "",
                "Payment Application URL",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "TorvalioPayPADSSMode",
                "Required",
                Store.Null.StoreID );


            // Default "False", the "No" position.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PaymentSSLEnabled",
                "False",
                "Payment",
                "Payment",
                "Select “Yes” to use secure connection (SSL) for communication with payment application.",
                "",
                "Payment SSL Enabled",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "TorvalioPayPADSSMode",
                Store.Null.StoreID );


            // Referenced by PaymentAppUrl above and seeded here, after it.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "TorvalioPayPADSSMode",
                "False",
                "Payment",
                "Payment",
                "Select “Yes” to use payment with PA-DSS Certified",
                "",
                "Use TorvalioPay PA-DSS Mode",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Description with embedded HTML. Any edit to this text makes the next rerun save the
            // entry once, since the short overload compares descriptions exactly.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "HtmlEditor",
                "Html",
                "System",
                "Display",
                "<div>This setting is to choose whether to use HTML text editor. It will affect a few places where HTML<br />editor can be used in both storefront and back office, e.g. Tell-A-Friend and Admin Product Edit.<br /></div><div>Set &ldquo;HTML&rdquo; to use HTML editor. Some of the browsers may not support &ldquo;FreeTextBox&rdquo;, which is<br />the editor that we use for HTML text editing. In that case, you should set to &ldquo;PlainText&rdquo;. <br />Currently, Internet Explorer 8 and Google Chrome do not support FreeTextBox.</div>",
                Store.Null.StoreID );

            // Default "False".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ShowDetailAjaxErrorMessage",
                "False",
                "System",
                "Display",
                "By default, error message from Ajax-enabled page will be shown as a brief<br/> summary. To troubleshoot a problem, you may enable this option to show<br/>detailed error message.",
                "",
                "Show detailed error messages for Ajax",
                true,
                 Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

           


            // Default "False".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "ThubLogEnabled",
                "False",
                "System",
                "System",
                "Enabled or disable to save log file when export data with T-Hub",
                "",
                "Enable T-Hub Log",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );


            // "30" with validation "Integer".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DownloadExpirePeriod",
                "30",
                "System",
                "System",
                "This option is used for e-Goods.It indicates how many days that<br />the download link for e-Goods will be expired after being purchased.",
                "",
                "Download Link Expiration (day)",
                true,
                 Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Integer",
                Store.Null.StoreID );

            // Custom entry. NumberOfDownloadCount below names it as parent and uses the same
            // control path.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "IsUnlimitDownload",
                "True",
                "System",
                "System",
                "Download Count",
                "",
                "Download Count",
                true,
                Configuration.ConfigurationType.Custom,                
                "",
                "",
                "",
                "",
               "Components/SiteConfig/DownloadCountConfig.ascx",
                "",
                "",
                Store.Null.StoreID );

            // Custom child of IsUnlimitDownload with Searchable false; it starts empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "NumberOfDownloadCount",
                "",
                "System",
                "System",
                "Number of Download Count",
                "",
                "Number of Download Count",
                false,
                Configuration.ConfigurationType.Custom,
                "",
                "",
                "",
                 "IsUnlimitDownload",
                "Components/SiteConfig/DownloadCountConfig.ascx",
                "",
                "",
                Store.Null.StoreID );

            // Default "False".
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "AnonymousCheckoutAllowed",
               "False",
               "System",
               "System",
              "Enable or disable anonymous checkout.<br/>Please see “Anonymous Checkout” section in the User Manual for more details.",
               "",
               "Allow Anonymous Checkout",
               true,
               Configuration.ConfigurationType.Dropdown,
               "True|False",
               "Yes|No",
               "",
               "",
               "",
               "",
               "",
               Store.Null.StoreID );

            // A comma-separated field list stored verbatim.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "ContentSearchBy",
               "ContentName,Title,Body,MetaTitle,MetaKeyword,MetaDescription",
               "ContentSearch",
               "Enable",
               "Display Search Content",
                Store.Null.StoreID );

            // Numeric IDs kept as text; the three content menu roots are seeded with consecutive
            // values.
            CreateConfigConditionally(
             ValueType.Single,
             CultureIDs.English,
             "TopContentMenu",
             "2",
             "ContentMenu",
             "ContentMenu",
             "TopContentMenu Root ID.",
              Store.Null.StoreID );

            // Left menu root ID, stored as text.
            CreateConfigConditionally(
             ValueType.Single,
             CultureIDs.English,
             "LeftContentMenu",
             "3",
             "ContentMenu",
             "ContentMenu",
             "LeftContentMenu Root ID.",
              Store.Null.StoreID );

            // Right menu root ID, stored as text.
            CreateConfigConditionally(
             ValueType.Single,
             CultureIDs.English,
             "RightContentMenu",
             "4",
             "ContentMenu",
             "ContentMenu",
             "RightContentMenu Root ID.",
              Store.Null.StoreID );

            // Menu type "default", a plain string.
            CreateConfigConditionally(
             ValueType.Single,
             CultureIDs.English,
             "TopContentMenuType",
             "default",
             "ContentMenu",
             "ContentMenu",
             "TopContentMenu Type",
              Store.Null.StoreID );

            // Left menu type "default".
            CreateConfigConditionally(
             ValueType.Single,
             CultureIDs.English,
             "LeftContentMenuType",
             "default",
             "ContentMenu",
             "ContentMenu",
             "LeftContentMenu Type",
              Store.Null.StoreID );

            // Right menu type "default".
            CreateConfigConditionally(
             ValueType.Single,
             CultureIDs.English,
             "RightContentMenuType",
             "default",
             "ContentMenu",
             "ContentMenu",
             "RightContentMenu Type",
              Store.Null.StoreID );

            // Default "True", stored as text.
            CreateConfigConditionally(
            ValueType.Single,
            CultureIDs.English,
            "GoogleSitemapsIsIncludesCategories",
            "True",
            "Google xml sitemaps",
            "Google xml sitemap",
            "include categories in xml sitemap",
             Store.Null.StoreID );

            // Default "True".
            CreateConfigConditionally(
            ValueType.Single,
            CultureIDs.English,
            "GoogleSitemapsIsIncludesProducts",
            "True",
            "Google xml sitemaps",
            "Google xml sitemaps",
            "include products in xml sitemaps",
             Store.Null.StoreID );

            // Default "True".
            CreateConfigConditionally(
            ValueType.Single,
            CultureIDs.English,
            "GoogleSitemapsIsIncludesContents",
            "True",
            "Google xml sitemap",
            "Google xml sitemaps",
            "include content pages in xml sitemaps",
             Store.Null.StoreID );

            // Default "weekly", stored as text.
            CreateConfigConditionally(
            ValueType.Single,
            CultureIDs.English,
            "GoogleSitemapsChangeFrequency",
            "weekly",
            "Google xml sitemaps",
            "Google xml sitemaps",
            "set default ChangeFrequency parameter",
             Store.Null.StoreID );

             

            // "0.5" is text, so its format is kept exactly.
            CreateConfigConditionally(
            ValueType.Single,
            CultureIDs.English,
            "GoogleSitemapsURLPriority",
            "0.5",
            "Google xml sitemaps",
            "Google xml sitemaps",
            "set default url priority parameter",
             Store.Null.StoreID );
        }

        /// <summary>
        /// Seeds the affiliate toggles, reference rule, commission rate, cookie period and
        /// paid-balance threshold. None of them names another entry.
        /// </summary>
        private static void CreateAffiliateConfiguration()
        {
            // Default "False".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "AffiliateEnabled",
                "False",
                "System",
                "Affiliate",
                "Enable or disable affiliate system.",
                "",
                "Affiliate Enabled",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Default "False".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "AffiliateAutoApprove",
                "False",
                "System",
                "Affiliate",
                "If this setting is &ldquo;Yes&rdquo;, when a user applies for the affiliate program,<br />he/she will be approved as an affiliate automatically.<br />If this setting is &ldquo;No&rdquo;, the merchant will receive an notification email <br />when a user has applied and need to approve the user manually in the back office.",
                "",
                "Affiliate Auto Approve",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // "First|Last" pairs with "Always use first affiliate|use latest affiliate"; the
            // default "First" takes the first label.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "AffiliateReference",
                "First",
                "System",
                "Affiliate",
                "A customer may follow more than affiliate links to your website (e.g. from affiliate banner<br />of one website and a directory link from another website). This option determines <br />which affiliate will get credit and commission for this customer.<br />&middot;&nbsp;&nbsp;&nbsp;&nbsp; Always use first affiliate &ndash; this option will credit the first referring affiliate <br />for any purchase for this customer.<br />&middot;&nbsp;&nbsp;&nbsp;&nbsp; Use latest affiliate &ndash; this option will credit the most recent affiliate.",
                "",
                "In case of multiple affiliate references",
                true,
                Configuration.ConfigurationType.Dropdown,
                "First|Last",
                "Always use first affiliate|use latest affiliate",
                "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // "10", validated with "Double".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "AffiliateCommissionRate",
                "10",
                "System",
                "Affiliate",
                "The default commission rate when a new affiliate has registered on your website. <br />The commission rate for each affiliate can be edited in Affiliate List menu<br />in the Admin website.",
                "",
                "Default Commission Rate (%)",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Double",
                 Store.Null.StoreID );

            // "60", validated with "Integer".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "AffiliateExpirePeriod",
                "60",
                "System",
                "Affiliate",
                "Set how many days that affiliate cookie will be expired.After the cookie is expired for that customer,<br />the affiliate will no longer receive any commission for that customer&rsquo;s purchases.",
                "",
                "Cookie Expire Period (days)",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Integer",
                Store.Null.StoreID );

            // "100", validated with "Double".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "AffiliateDefaultPaidBalance",
                "100",
                "System",
                "Affiliate",
                "Some merchants will redeem commissions to an affiliate only<br />if the accumulated commissionsbalance for that affiliate has reached certain threshold.<br />The &ldquo; Affiliate Payment&rdquo; menu in the Admin website will only display the list of affiliates<br />that have balances equal to or above this setting. This &ldquo;Default Paid Balance&rdquo; value <br />must be greater than zero.",
                "",
                "Default Paid Balance",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "Double",
                Store.Null.StoreID );
        }

        /// <summary>
        /// Seeds the accounting-sync settings. Every rich-overload entry here has Searchable false,
        /// and the last entry uses the short overload.
        /// </summary>
        private static void CreateQuickBooksConfiguration()
        {
            // "Sales", stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "QBIncomeAccountName",
                "Sales",
                "System",
                "System",
                "The income account for gross receipts to the QuickBook",
                "",
                "Account Name",
                false,                
                 Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // "Online Tax", stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "QBTaxItem",
                "Online Tax",
                "System",
                "System",
                "The tax item use to calculate sales tax",
                "",
                "Tax Item",
                false,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );


            // "Discounts", stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "QBDiscountItem",
                "Discounts",
                "System",
                "System",
                "The discount item for subtract from total or subtotal",
                "",
                "Discount Item",
                false,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "QBShippingItem",
               "Shipping Charges",
               "System",
               "System",
               "The discount item for subtract from total or subtotal",
               "",
               "Shipping Item",
               false,
               Configuration.ConfigurationType.TextBox,
               "",
               "",
               "",
               "",
               "",
               "",
               "",
                Store.Null.StoreID );

            // "firstlast" is the first value and lines up with "Firstname Lastname".
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "QBCustomerNameFormat",
               "firstlast",
               "System",
               "System",
               "Select customer name format for display in order",
               "",
               "Customer Name Format",
               false,
               Configuration.ConfigurationType.Dropdown,
               "firstlast|lastfirst",
               "Firstname Lastname|Lastname, Firstname",
               "",
               "",
               "",
               "",
               "",
               Store.Null.StoreID );

            // "admin", stored as text.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "QBTorvalioAdminUser",
               "admin",
               "System",
               "System",
               "TorvalioCart account with administrator privileges to sync data",
               "",
               "Admin Account",
               false,
               Configuration.ConfigurationType.TextBox,
               "",
               "",
                "",
                "",
               "",
               "",
               "",
               Store.Null.StoreID );

            // Dropdown with no seeded options and an empty value.
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "QBSelectStoreExport",
               "",
               "System",
               "System",
               "Select store name for sync data with QuickBook",
               "",
               "Store Name",
               false,
               Configuration.ConfigurationType.Dropdown,
               "",
               "",
               "",
               "",
               "",
               "",
               "",
                Store.Null.StoreID );

            // Default "False".
            CreateConfigConditionally(
               ValueType.Single,
               CultureIDs.English,
               "QBEnableCustomerModify",
               "False",
               "System",
               "System",
               "Enable TorvalioCart sent update customer information to Quickbook",
               "",
               "Enable update customer",
               false,
               Configuration.ConfigurationType.Dropdown,
               "True|False",
               "Yes|No",
               "",
               "",
                "",
                "",
               "",
                Store.Null.StoreID );

            // Default "False".
            CreateConfigConditionally(
             ValueType.Single,
             CultureIDs.English,
             "QBEnableProductModify",
             "False",
             "System",
             "System",
             "Enable TorvalioCart sent update product information to Quickbook",
             "",
             "Enable update product",
             false,
             Configuration.ConfigurationType.Dropdown,
             "True|False",
             "Yes|No",
             "",
             "",
              "",
              "",
             "",
              Store.Null.StoreID );

            // Short overload; starts empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "QBAnonymousListID",
                "",
                "System",
                "System",
                "QuickBooks: Set ListID for Anonymous user",
                 Store.Null.StoreID );
        }

        /// <summary>
        /// Seeds the admin account used by the web service.
        /// </summary>
        private static void CreateWebServiceConfiguration()
        {
            // "admin", Searchable false.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "WebServiceAdminUser",
                "admin",
                "System",
                "System",
                "TorvalioCart account with administrator privileges to use web service",
                "",
                "Web Service Admin Account",
                false,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );
        }

        /// <summary>
        /// Seeds the marketplace developer credentials, the listing mode and the last order update
        /// time.
        /// </summary>
        private static void CreateeBayConfiguration()
        {
            // Starts empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "eBayConfigDevID",
                "",
                "System",
                "eBay",
                "eBay unique identifier for the developer (or company) account.<br/>Get this ID in \"My Account\" section on eBay site.",
                "",
                "eBay DevID",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Starts empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "eBayConfigAppID",
                "",
                "System",
                "eBay",
                "eBay unique identifier for the application.<br/>Get this ID in \"My Account\" section on eBay site.",
                "",
                "eBay AppID",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Starts empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "eBayConfigCertID",
                "",
                "System",
                "eBay",
                "eBay certificate that authenticates the application when making API calls.<br/>Get this ID in \"My Account\" section on eBay site.",
                "",
                "eBay CertID",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Starts empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "eBayConfigToken",
                "",
                "System",
                "eBay",
                "An authorization for your application to access eBay data on behalf of an eBay user.<br/>Get this token by using generate tool \"Get a User Token\" in eBay developer site.",
                "",
                "eBay Token",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // The value equals the first item of SelectionValues, which pairs with the first
            // label.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "eBayConfigListingMode",
                "https://api.sandbox.ebay.com/wsapi",
                "System",
                "eBay",
                "eBay listing site. Sandbox mode is a testing site. Production mode is a live site",
                "",
                "eBay Listing Mode",
                true,
                Configuration.ConfigurationType.Dropdown,
                "https://api.sandbox.ebay.com/wsapi|https://api.ebay.com/wsapi",
                "Sandbox|Production",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Starts empty, Searchable false.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "eBayOrderLastestUpdateTime",
                "",
                "System",
                "eBay",
                "Latest eBay order update time",
                "",
                "Lastest eBay order update time",
                false,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );
        }

        /// <summary>
        /// Seeds the social login toggle and the three application credentials.
        /// </summary>
        private static void CreareFacebookConfiguration()
        {
            // Default "False".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FacebookLoginEnabled",
                "False",
                "System",
                "Facebook",
                "Enable or disable Facebook login button",
                "",
                "Enabled Facebook Login Button",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Starts empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FacebookAPIKey",
                "",
                "System",
                "Facebook",
                "Facebook unique identifier for the application.<br/>Get this key in \"Setting\" section on Facebook developers page.",
                "",
                "App ID/API key",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Starts empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FacebookAppSecret",
                "",
                "System",
                "Facebook",
                "Facebook secret key for the application.<br/>Get this code in \"Setting\" section on Facebook developers page.",
                "",
                "App Secret",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Starts empty.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FacebookAccessToken",
                "",
                "System",
                "Facebook",
                "Facebook token for access to the application.<br/>Get this token in \"Setting\" section on Facebook developers page.",
                 "",
                "Access Token",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );
        }

        /// <summary>
        /// Seeds the point system toggle and the two rate entries.
        /// </summary>
        private static void CreatePointSystemConfiguration()
        {
            // Default "False".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PointSystemEnabled",
                "False",
                "System",
                "Point System",
                "Enable or disable Point System",
                "",
                "Enabled Point System",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // "0", stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "RewardPoints",
                "0",
                "System",
                "Point System",
                "These the reward points awarded to customer per money spent.",
                "",
                "Reward Points",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // "0", stored as text.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "PointValue",
                "0",
                "System",
                "Point System",
                "These is the number that each point is worth",
                "",
                "Point Value",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

           
        }
        /// <summary>
        /// Seeds blog toggles, layouts and comment settings. FacebookCommentAPIKey and
        /// FacebookCommentNumberOfPosts name FacebookCommentEnabled as parent, and
        /// BlogCommentsPerPage and BlogCommentsSortOrder name BlogCommentEnabled; each parent is
        /// seeded before its children. BlogPageTitle is MultiCulture and gets a Thai value right
        /// after creation.
        /// </summary>
        private static void CreateBlogConfiguration()
        {
            // Default "False".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "BlogEnabled",
                "False",
                "System",
                "Blog",
                "Enable or disable blog",
                "",
                "Enabled Blog",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Comma-list TextBox with no validation string.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "BlogListItemsPerPage",
                "6",
                "System",
                "Blog",
                "This is the number of blog to show in blog list page.<br />This is the list of numbers separating by comma (ex. 1, 3, 5, 7). <br />The first value will be the default value.<br />These values are selectable in the drop down list in the product list page.",
                "",
                "Number of displayed blogs",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // MultiCulture with an English default.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "BlogPageTitle",
                "Blog Title",
                "System",
                "Blog",
                "This setting will be shown on title bar.",
                Store.Null.StoreID );

            // Thai value, written again on every pass.
            UpdateValueConditionally( CultureIDs.Thai, "BlogPageTitle", "ร้านค้าออนไลน์ บล็อค",
                Store.Null.StoreID );

            // Custom entry, edited through its own select control.
            CreateConfigConditionally(
                    ValueType.Single,
                    CultureIDs.English,
                    "BlogTheme",
                    "BlogTheme",
                    "Display",
                    "Blog",
                    "This is blog theme setting.",
                    "",
                    "Blog Theme",
                    true,
                    Configuration.ConfigurationType.Custom,
                    "",
                    "",
                    "",
                    "",
                    "Components/SiteConfig/LayoutBlogThemeSelect.ascx",
                    "",
                    "",
                    Store.Null.StoreID );

            // Default control file name, edited through its own select control.
            CreateConfigConditionally(
                    ValueType.Single,
                    CultureIDs.English,
                    "DefaultBlogListLayout",
                    "BlogListRowStyle.ascx",
                    "Display",
                    "Blog",
                    "This is default layout of blog list display.",
                    "",
                    "Blog List Default layouts",
                    true,
                    Configuration.ConfigurationType.Custom,
                    "",
                    "",
                    "",
                    "",
                    "Components/SiteConfig/LayoutBlogListSelect.ascx",
                    "",
                    "",
                    Store.Null.StoreID );

            // Default control file name for blog details.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DefaultBlogDetailsLayout",
                "BlogDetailsDefault.ascx",
                "Display",
                "Blog",
                "This is default layout of blog details display.",
                "",
                "Blog Details Default layouts",
                true,
                Configuration.ConfigurationType.Custom,
                "",
                "",
                "",
                "",
                "Components/SiteConfig/LayoutBlogDetailsSelect.ascx",
                "",
                "",
                Store.Null.StoreID );

            // Parent of the two comment settings below.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FacebookCommentEnabled",
                "False",
                "System",
                "Facebook",
                "Enable or disable Facebook comment box",
                "",
                "Enabled Facebook Comment Box",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Child of FacebookCommentEnabled with "Required". It shares its display name with
            // FacebookAPIKey but is a separate entry.
            CreateConfigConditionally(
                 ValueType.Single,
                 CultureIDs.English,
                 "FacebookCommentAPIKey",
                 "",
                 "System",
                 "Facebook",
                 "Facebook unique identifier for the application.<br/>Get this key in \"Setting\" section on Facebook developers page.",
                 "",
                 "App ID/API key",
                 true,
                 Configuration.ConfigurationType.TextBox,
                 "",
                 "",
                 "",
                 "FacebookCommentEnabled",
                 "",
                 "",
                 "Required",
                 Store.Null.StoreID );

            // Child of FacebookCommentEnabled, "10", validated with "Required|Integer".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "FacebookCommentNumberOfPosts",
                "10",
                "System",
                "Facebook",
                "The number of posts to display by default.",
                "",
                "Number of posts",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                 "FacebookCommentEnabled",
                "",
                "",
                "Required|Integer",
                Store.Null.StoreID );

            // Parent of the two blog comment settings below.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "BlogCommentEnabled",
                "False",
                "System",
                "Blog",
                "Enable or disable blog comment box",
                "",
                "Enabled Blog Comment Box",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Child of BlogCommentEnabled, "10", validated with "Required|Integer".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "BlogCommentsPerPage",
                "10",
                "System",
                "Blog",
                "The number of blog comment per page to display.",
                "",
                "Number of blog comment per page",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "BlogCommentEnabled",
                "",
                "",
                "Required|Integer",
                Store.Null.StoreID );

            // Child of BlogCommentEnabled; values and labels are identical, and the default "Last
            // to First" is first.
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "BlogCommentsSortOrder",
                "Last to First",
                "System",
                "Blog",
                "The display order type of blog comment.",
                 "",
                "Blog comment display order",
                true,
                Configuration.ConfigurationType.Dropdown,
                "Last to First|First to Last",
                "Last to First|First to Last",
                "",
                "BlogCommentEnabled",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Default "False".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "DisplayArchivesEnabled",
                "False",
                "System",
                "Blog",
                "Display or hide archive box",
                "",
                "Enabled Archive box",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );

            // Default "False".
            CreateConfigConditionally(
                ValueType.Single,
                CultureIDs.English,
                "BlogCountInCategoryBox",
                "False",
                "System",
                "Blog",
                "Display or hide number of blog count in Blog Category box",
                "",
                "Display Blog Count in Blog Category box",
                true,
                Configuration.ConfigurationType.Dropdown,
                "True|False",
                "Yes|No",
                 "",
                "",
                "",
                "",
                "",
                Store.Null.StoreID );
        }

        /// <summary>
        /// Seeds page title and meta templates for product, category and department pages, all
        /// MultiCulture rich-overload entries with an English value only. Square-bracket tokens
        /// such as [ProductName] are stored as text; this class does not expand them. It is the
        /// last group in the seeding order.
        /// </summary>
        private static void CreateSeoConfiguration()
        {
            // The value is a template string combining two tokens, stored as given.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "DefaultProductPageTitle",
                "[ProductName] - [SiteName]",
                "System",
                "Product",
                "This setting will be shown on product page title bar.",
                "",
                "Default Product Page Title",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // A single-token template.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "DefaultProductMetaKeyword",
                "[ProductName]",
                "System",
                "Product",
                "This setting will be put in HTML &lt;meta&gt; tag, which will be used <br /> by search engines such as Google to describe your page",
                "",
                "Default Product Meta Keyword",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // A single-token template.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "DefaultProductMetaDescription",
                "[ProductShortDescription]",
                "System",
                "Product",
                "This setting will be put in HTML &lt;meta&gt; tag, which will be used <br /> by search engines such as Google to describe your page",
                "",
                "Default Product Meta Description",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // Category title template, stored as given.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "DefaultCategoryPageTitle",
                "[CatgoryParentList] [CategoryName] - [SiteName]",
                "System",
                "Category",
                "This setting will be shown on category page title bar.",
                "",
                "Default Category Page Title",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // A single-token template.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "DefaultCategoryMetaKeyword",
                "[CategoryName]",
                "System",
                "Category",
                "This setting will be put in HTML &lt;meta&gt; tag, which will be used <br /> by search engines such as Google to describe your page",
                "",
                "Default Category Meta Keyword",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // A single-token template.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "DefaultCategoryMetaDescription",
                "[CategoryDescription]",
                "System",
                "Category",
                "This setting will be put in HTML &lt;meta&gt; tag, which will be used <br /> by search engines such as Google to describe your page",
                "",
                "Default Category Meta Description",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );


            // Department title template with two tokens and a separator.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "DefaultDepartmentPageTitle",
                "[DepartmentParentList] [DepartmentName] - [SiteName]",
                "System",
                "Department",
                "This setting will be shown on department page title bar.",
                "",
                "Default Department Page Title",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // A single-token template.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "DefaultDepartmentMetaKeyword",
                "[DepartmentName]",
                "System",
                "Department",
                "This setting will be put in HTML &lt;meta&gt; tag, which will be used <br /> by search engines such as Google to describe your page",
                "",
                "Default Department Meta Keyword",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

            // A single-token template, the last seed call of the pass.
            CreateConfigConditionally(
                ValueType.MultiCulture,
                CultureIDs.English,
                "DefaultDepartmentMetaDescription",
                "[DepartmentDescription]",
                "System",
                "Department",
                "This setting will be put in HTML &lt;meta&gt; tag, which will be used <br /> by search engines such as Google to describe your page",
                "",
                "Default Department Meta Description",
                true,
                Configuration.ConfigurationType.TextBox,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                 Store.Null.StoreID );

        }

        /// <summary>
        /// Overwrites company entries with generic text. It loads the English and Thai cultures
        /// once and passes them to the per-culture UpdateValue overload for the MultiCulture
        /// entries, while the Single entries (email, zip, phone, fax) use the overload without a
        /// culture, matching how they were seeded. Every name must already exist, and it does not
        /// call Load itself; ResetToDefaultValues does that after all resets.
        /// </summary>
        private static void ResetCompanyDetails()
        {
            // Looked up once and reused for every English write below.
            Culture cultureEn = DataAccessContext.CultureRepository.GetOne(
                CultureIDs.English );
            // Looked up once and reused for every Thai write below.
            Culture cultureTh = DataAccessContext.CultureRepository.GetOne(
                CultureIDs.Thai );

            // The reset text differs from the seeded "ABC Store Online", so a reset and a fresh
            // seed leave different titles.
            DataAccessContext.ConfigurationRepository.UpdateValue( cultureEn,
                DataAccessContext.Configurations["Title"], "Website title" );
            DataAccessContext.ConfigurationRepository.UpdateValue( cultureTh,
                DataAccessContext.Configurations["Title"], "ชื่อเว็บไซต์" );
            DataAccessContext.ConfigurationRepository.UpdateValue( cultureEn,
                DataAccessContext.Configurations["CompanyName"], "TorvalioCart" );
            DataAccessContext.ConfigurationRepository.UpdateValue( cultureTh,
                DataAccessContext.Configurations["CompanyName"], "ร้านค้าออนไลน์" );
            // Single entry, so no culture is passed.
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["CompanyEmail"],
                "companyemail@127.0.0.1" );
            DataAccessContext.ConfigurationRepository.UpdateValue( cultureEn,
                DataAccessContext.Configurations["CompanyAddress"], "Company address..." );
            DataAccessContext.ConfigurationRepository.UpdateValue( cultureTh,
                DataAccessContext.Configurations["CompanyAddress"], "ที่อยู่บริษัท..." );
            DataAccessContext.ConfigurationRepository.UpdateValue( cultureEn,
                DataAccessContext.Configurations["CompanyCity"], "City..." );
            DataAccessContext.ConfigurationRepository.UpdateValue( cultureTh,
                DataAccessContext.Configurations["CompanyCity"], "จังหวัด..." );
            DataAccessContext.ConfigurationRepository.UpdateValue( cultureEn,
                DataAccessContext.Configurations["CompanyState"], "State..." );
            DataAccessContext.ConfigurationRepository.UpdateValue( cultureTh,
                DataAccessContext.Configurations["CompanyState"], "รํฐ..." );
            // "00001" keeps its leading zeros because values are text.
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["CompanyZip"], "00001" );
            DataAccessContext.ConfigurationRepository.UpdateValue( cultureEn,
                DataAccessContext.Configurations["CompanyCountry"], "Country..." );
            DataAccessContext.ConfigurationRepository.UpdateValue( cultureTh,
                DataAccessContext.Configurations["CompanyCountry"], "ประเทศ..." );
            // Single entries; phone and fax both get the same masked text.
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["CompanyPhone"], "xxx-xxx-xxxx" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["CompanyFax"], "xxx-xxx-xxxx" );
        }

        /// <summary>
        /// Writes a fixed value to each payment entry without creating or deleting anything. Most
        /// values are blanks, and a few differ from the seeds: PaymentByPayPalEnvironment becomes
        /// "" instead of "False", and PaymentByCustomList becomes "Check,COD" instead of
        /// "Check,Cash". All of these entries are Single, so the overload without a culture is used
        /// throughout.
        /// </summary>
        private static void ResetPaymentDetails()
        {
            // The same text as the seed.
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["PaymentCurrency"], "USD" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["UseCustomTimeZone"], "False" );
            // The same "0.0" as the seed.
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["CustomTimeZone"], "0.0" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["PayPalAPIUserName"], "" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["PayPalAPIPassword"], "" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["PayPalAPISignature"], "" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["KPaymentMerchantID"], "" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["KPaymentTerm"], "" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["KPaymentUrl"], "" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["KPaymentRequestCardType"], "True" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["PaymentByPayPalEmail"], "" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["PaymentByPayPalEnvironment"], "" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["PaymentByPaySbuyEmail"], "" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["GCheckoutChargeAuto"], "True" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["2COMerchantAccount"], "" );
            // Replaces the seeded list with one whose second item differs.
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["PaymentByCustomList"], "Check,COD" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["PayflowProUser"], "" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["PayflowProVendor"], "" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["PayflowProPartner"], "" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["PayflowProPassword"], "" );
            // The same "True" as the seed.
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["PayflowProTest"], "True" );
        }

        /// <summary>
        /// Writes fixed display values. The items-per-page lists get several numbers each, and the
        /// first one becomes the default according to the descriptions seeded with them.
        /// </summary>
        private static void ResetStoreDisplay()
        {
            // "4" replaces the seeded "6".
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["RandomProductShow"], "4" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["IsCatalogMode"], "False" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["WholesaleMode"], "0" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["RetailPriceMode"], "True" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["ShowSkuMode"], "False" );
            // Fills the empty seeded logo path.
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["LogoImage"], "Images/Configuration/logo.gif" );
            // "3,1,5,7": under the first-number rule in the seeded description, a reset store
            // lists 3 products per page by default.
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["ProductItemsPerPage"], "3,1,5,7" );
            // "4,2,6,8" gives a default of 4.
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["CategoryItemsPerPage"], "4,2,6,8" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["DepartmentItemsPerPage"], "4,2,6,8" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["TellAFriendEnabled"], "True" );
            // The manufacturer list gets the same "4,2,6,8".
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations["ManufacturerItemsPerPage"], "4,2,6,8" );

        }

        /// <summary>
        /// Reports whether any entry in the cached neutral-culture table has exactly this name, by
        /// a linear, case-sensitive scan. The first GetConfigTable call may load and cache the
        /// table, and the second, for the foreach, then reads it from the cache.
        /// UpdateNewConfigValue matches names ignoring case, so two names that differ only in case
        /// are distinct here but equal there.
        /// </summary>
        public static bool ContainsKey( string configName )
        {
            // After the first call fills the cache, the second call returns the same cached list.
            if ( GetConfigTable( NeutralCultureID ) != null )
                foreach ( Configuration configuration in GetConfigTable( NeutralCultureID ) )
                {
                    // Exact string equality: "smtpserver" does not match "SmtpServer".
                    if ( configuration.Name == configName )
                        return true;
                }
            // A null table or no match both give false. For example, after DeleteAll and Load the
            // reloaded table has no rows, so every name counts as new.
            return false;
        }

        /// <summary>
        /// Drops every cached table under the prefix and takes a fresh snapshot from
        /// DataAccessContext.Configurations. Every bulk operation ends with it, so later
        /// ContainsKey calls and the short overload see the current rows.
        /// </summary>
        public static void Load()
        {
            // Clearing comes first so the next GetConfigTable repopulates from the repository.
            WebUtilities.ClearCacheWithPrefix( CachePrefix );

            _configurations = DataAccessContext.Configurations;
        }

        /// <summary>
        /// Deletes every configuration entry and then seeds all of them afresh, so every value
        /// returns to its seeded default. DeleteAll runs outside the transaction scope used for
        /// seeding.
        /// </summary>
        public static void SetUpTestValues( ConfigurationCollection CustomConfigurations )
        {
            DataAccessContext.ConfigurationRepository.DeleteAll();
            // Drops the table cached before the delete. Without this, ContainsKey would still find
            // the deleted names and the short overload would look them up in a stale snapshot
            // instead of creating them.
            Load();

            // Seeds into an empty store, so every create call takes its new-entry branch.
            SetUpTestValuesNoDelete( CustomConfigurations );
        }

        /// <summary>
        /// Overwrites selected company, payment and display values without creating or deleting
        /// entries, then reloads. Every name it uses must exist, so seeding has to have run first.
        /// </summary>
        public static void ResetToDefaultValues()
        {
            ResetCompanyDetails();
            ResetPaymentDetails();
            ResetStoreDisplay();
            // Refreshes the cached table and the snapshot after the writes.
            Load();
        }

        /// <summary>
        /// Runs every seeding group in order inside one DataTransactionScope and reloads
        /// afterwards. Order matters where one group refers to another: CreateDisplayConfiguration
        /// seeds CouponEnabled before CreateLayoutConfiguration names it. Caller-supplied entries
        /// are seeded after every built-in group except point system and SEO, so they can rewrite
        /// the metadata of built-ins seeded earlier, while a same-named point system or SEO entry
        /// would rewrite them back.
        /// </summary>
        private static void SetUpTestValuesNoDelete( ConfigurationCollection CustomConfigurations )
        {
            // All the seed calls below run inside this scope.
            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                // Merchant details go first. SiteName and SiteDescription also get their Thai
                // values here.
                CreateMerchantDetails();
                CreateMailServerConfiguration();
                CreateDisplayConfiguration();
                // Must follow CreateDisplayConfiguration, which seeds CouponEnabled.
                CreateLayoutConfiguration();
                CreateCacheConfiguration();
                CreatePaymentConfiguration();
                CreateShippingConfiguration();
                CreateTaxConfiguration();
                // Company entries and their Thai values are seeded after payment, shipping and
                // tax; none of those groups refers to them.
                CreateCompanyConfiguration();
                CreateGiftCertificateConfiguration();
                CreateProductImageConfiguration();
                CreateTrackingUrl();
                CreateGoogleAnalytics();
                CreateEmailNotification();
                CreateMiscConfiguration();
                CreateAffiliateConfiguration();
                CreateQuickBooksConfiguration();
                CreateWebServiceConfiguration();
                CreateeBayConfiguration();
                CreareFacebookConfiguration();
                CreateBlogConfiguration();
                // Custom entries come in here, after blog and before point system and SEO.
                CreateSingleCustomConfiguration( CustomConfigurations );
                CreatePointSystemConfiguration();
                CreateSeoConfiguration();
                // Reached only when every group has returned. An exception skips it and leaves the
                // scope through Dispose.
                scope.Complete();
            }
            // Reloads after the scope ends so the cache and snapshot reflect the seeded rows.
            Load();
        }

        /// <summary>
        /// Reseeds without deleting and then writes every value that existed before back over the
        /// reseeded rows. It takes snapshots of the Configuration and ConfigurationValue tables,
        /// runs the seeding, reads Configuration again, matches rows by name ignoring case, and
        /// replays each matched entry's earlier values culture by culture. Entries that are new in
        /// this pass keep their seeded defaults. Older entries end with their earlier values, which
        /// undoes rewrites such as the Thai values from UpdateValueConditionally.
        /// </summary>
        public static void UpdateNewConfigValue( ConfigurationCollection CustomConfigurations )
        {
            // Load first, so ContainsKey and the snapshot used during seeding start from the
            // current rows.
            Load();
            // Raw table reads through the shared data access, capturing the rows before seeding
            // can change them.
            DataTable tableBefore = Torvalio.Shared.DataAccess.DataAccess.ExecuteSelect( "SELECT * FROM Configuration" );
            // Value rows from before the pass. Restores are always taken from this snapshot, not
            // from the rows as they stand after seeding.
            DataTable tableValueBefore = Torvalio.Shared.DataAccess.DataAccess.ExecuteSelect( "SELECT * FROM ConfigurationValue" );
            // Creates missing entries and refreshes metadata. Thai values may be rewritten here
            // and are restored below.
            SetUpTestValuesNoDelete( CustomConfigurations );
            // Only Configuration is read again, to list every entry that exists after seeding,
            // including the new ones.
            DataTable tableAfter = Torvalio.Shared.DataAccess.DataAccess.ExecuteSelect( "SELECT * FROM Configuration" );

            // The nested scan costs rows-after times rows-before comparisons: 300 entries each way
            // means up to 90,000 name checks.
            foreach ( DataRow rowA in tableAfter.Rows )
            {
                foreach ( DataRow rowB in tableBefore.Rows )
                {
                    // Names compare case-insensitively here, while ContainsKey compares them
                    // exactly.
                    if ( string.Compare( rowA["Name"].ToString(), rowB["Name"].ToString(), true ) == 0 )
                    {
                        // The ConfigID comes from the before row; the entry to update is found by
                        // the after row's name.
                        string constID = rowB["ConfigID"].ToString();
                        // The ID is concatenated into a DataTable filter expression as an unquoted
                        // literal.
                        DataRow[] dr = tableValueBefore.Select( "ConfigID = " + constID );

                        foreach ( DataRow value in dr )
                        {
                            // "0" is the neutral culture, equal to NeutralCultureID, so Single
                            // values are restored through the overload without a culture.
                            if ( value["CultureID"].ToString() == "0" )
                                DataAccessContext.ConfigurationRepository.UpdateValue(
                                    DataAccessContext.Configurations[rowA["Name"].ToString()],
                                    value["ItemValue"].ToString() );
                            else
                            {
                                // Each culture-specific value loads its Culture by ID. The old
                                // value's store is not passed on.
                                Culture culture = DataAccessContext.CultureRepository.GetOne( value["CultureID"].ToString() );
                                // Writes the earlier text for that culture, overriding whatever
                                // the seeding pass wrote for it.
                                DataAccessContext.ConfigurationRepository.UpdateValue( culture,
                                    DataAccessContext.Configurations[rowA["Name"].ToString()],
                                    value["ItemValue"].ToString() );
                            }
                        }

                        // Stops scanning once a name matches.
                        break;
                    }
                }
            }
            // Refreshes the cache and snapshot after the restored values are written.
            Load();
        }
    }
}
