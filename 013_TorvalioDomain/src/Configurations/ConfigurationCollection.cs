/*
 * Holds named configuration entries in a list sorted by name. Name matching uses the current
 * culture and ignores case, and each entry carries values per culture and store. Entries are added
 * through the AddNewConfig overloads and read back through the GetValue family. When the caller
 * gives no culture, the readers use the null culture. When the caller gives no store, they use
 * either the current store from the store retriever or the null store, depending on whether the
 * name may vary by store. Every read goes through one private lookup: the throwing readers turn an
 * unknown name into a ConfigurationException, while the NoThrow readers return empty text, zero or
 * false.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Torvalio;
using Torvalio.Domain.Exceptions;
using Torvalio.Domain.Stores;
using Torvalio.Shared.Utilities;

namespace Torvalio.Domain.Configurations
{
    /// <summary>
    /// Keys compare with StringComparer.CurrentCultureIgnoreCase, so "SiteName" and "sitename"
    /// address the same entry.
    /// </summary>
    public class ConfigurationCollection : SortedList<String, Configuration>
    {
        //===========================================
        //      Public Methods
        //===========================================

        public ConfigurationCollection()
            : base( StringComparer.CurrentCultureIgnoreCase )
        {
        }

        /// <summary>
        /// Replaces the StoreRetriever created by the field initializer; the retriever is asked
        /// only when a read omits the store and the name may vary by store.
        /// </summary>
        public ConfigurationCollection( IStoreRetriever storeRetriever )
            : base( StringComparer.CurrentCultureIgnoreCase )
        {
            _storeRetriever = storeRetriever;
        }

        public ConfigurationCollection( IList<Configuration> configurations )
            : base( StringComparer.CurrentCultureIgnoreCase )
        {
            // When names repeat (ignoring case), the first configuration in the list is kept and
            // later ones are skipped instead of making Add throw.
            foreach ( Configuration configuration in configurations )
            {
                if ( !ContainsKey( configuration.Name ) )
                    Add( configuration.Name, configuration );
            }
        }

        public ConfigurationCollection( IList<Configuration> configurations, IStoreRetriever storeRetriever )
            : base( StringComparer.CurrentCultureIgnoreCase )
        {
            _storeRetriever = storeRetriever;
            foreach ( Configuration configuration in configurations )
            {
                if ( !ContainsKey( configuration.Name ) )
                    Add( configuration.Name, configuration );
            }
        }

        /// <summary>
        /// SortedList.Add throws ArgumentException when the name already exists, so this overload
        /// and the two-argument one suit only names not yet present.
        /// </summary>
        public Configuration AddNewConfig( string configName )
        {
            Configuration config = new Configuration( configName );
            Add( configName, config );
            return config;
        }

        public Configuration AddNewConfig( string configName, string value )
        {
            Configuration config = AddNewConfig( configName );
            config.SetValue( value );
            return config;
        }

        /// <summary>
        /// Unlike the simpler overloads, this reuses an existing entry of the same name and only
        /// sets its value for the given store.
        /// </summary>
        public Configuration AddNewConfig( string configName, string value, Store store )
        {
            Configuration config;

            // If the config doesn't exist yet, create a new one for it
            if ( !ContainsKey( configName ) )
                config = AddNewConfig( configName );
            else
                config = this[configName];

            config.SetValue( value, store );

            return config;
        }

        public Configuration AddNewConfig( string configName, string cultureID, string value, Store store )
        {
            Configuration config;

            // If the config doesn't exist yet, create a new one for it
            if ( !ContainsKey( configName ) )
                config = AddNewConfig( configName );
            else
                config = this[configName];

            // Passes the store's ID rather than the store object, so the value is set by culture
            // ID and store ID.
            config.SetValue( cultureID, value, store.StoreID );

            return config;
        }

        /// <summary>
        /// Reads with the null culture ID; the store is then chosen as in the culture-and-name
        /// overload.
        /// </summary>
        public String GetValue( string configName )
        {
            return GetValue( Culture.Null.CultureID, configName );
        }

        /// <summary>
        /// The given store is used as is, with no multi-store check on the name.
        /// </summary>
        public String GetValue( string configName, Store store )
        {
            return GetValue( Culture.Null.CultureID, configName, store );
        }

        public String GetValue( string cultureID, string configName )
        {
            // For a name that may vary by store, the current store ID is fetched from the
            // retriever on every call; otherwise the null store's ID is used, so one value serves
            // all stores.
            if( Store.CanUseMultiStoreConfig( configName ) )
                return GetValue( cultureID, configName, _storeRetriever.GetCurrentStoreID() );
            else
                return GetValue( cultureID, configName, Store.Null.StoreID );
        }

        public String GetValue( string cultureID, string configName, Store store )
        {
            return GetValue( cultureID, configName, store.StoreID );
        }

        /// <summary>
        /// A known name with no value for this culture and store yields an empty string; only an
        /// unknown name throws.
        /// </summary>
        public String GetValue( string cultureID, string configName, string storeID )
        {
            bool found;
            string retVal = GetValueNoThrowPrivate( cultureID, configName, storeID, out found );
            if ( found )
                return retVal;
            else
                throw new Exceptions.ConfigurationException( "Unknown configuration name: " + configName );
        }

        public bool GetBoolValue( string configName )
        {
            // Empty text, including a known name with no matching value, reads as false; any other
            // text must be "True" or "False" in any letter case, or Boolean.Parse throws
            // FormatException.
            String value = GetValue( configName );

            if ( !String.IsNullOrEmpty( value ) )
                return Boolean.Parse( value );
            return false;
        }

        public bool GetBoolValue( string configName, Store store )
        {
            String value = GetValue( configName, store );

            if ( !String.IsNullOrEmpty( value ) )
                return Boolean.Parse( value );

            return false;
        }

        public bool GetBoolValueNoThrow( string configName )
        {
            bool found;
            // found is ignored: an unknown name, an empty value and unparsable text all give
            // false.
            String value = GetValueNoThrowPrivate( configName, out found );

            bool parsed;
            if ( !String.IsNullOrEmpty( value ) && Boolean.TryParse( value, out parsed ) )
                return parsed;

            return false;
        }

        public bool GetBoolValueNoThrow( string configName, Store store )
        {
            bool found;
            String value = GetValueNoThrowPrivate( configName, store, out found );

            bool parsed;
            if ( !String.IsNullOrEmpty( value ) && Boolean.TryParse( value, out parsed ) )
                return parsed;

            return false;
        }

        public double GetDoubleValue( string configName )
        {
            // Empty text reads as 0.0; non-empty text is converted by
            // ConvertUtilities.EnglishStringToDouble.
            String value = GetValue( configName );

            if ( !String.IsNullOrEmpty( value ) )
                return ConvertUtilities.EnglishStringToDouble( value );
            return 0.0;
        }

        public double GetDoubleValueNoThrow( string configName )
        {
            bool found;
            String value = GetValueNoThrowPrivate( configName, out found );
            double parsed;
            // Parses with the invariant culture and allows thousands separators, so "1,234.5"
            // gives 1234.5 and "abc" gives 0.0.
            if ( !String.IsNullOrEmpty( value ) && double.TryParse( value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out parsed ) )
                return parsed;
            return 0.0;
        }

        public int GetIntValue( string configName )
        {
            String value = GetValue( configName );

            // Int32.Parse uses the current thread culture and throws on text such as "12.5" or
            // numbers outside the Int32 range.
            if ( !String.IsNullOrEmpty( value ) )
                return Int32.Parse( value );
            return 0;
        }

        public int GetIntValue( string configName, Store store )
        {
            String value = GetValue( configName, store );

            if ( !String.IsNullOrEmpty( value ) )
                return Int32.Parse( value );
            return 0;
        }

        public int GetIntValueNoThrow( string configName )
        {
            bool found;
            String value = GetValueNoThrowPrivate( configName, out found );

            int parsed;
            // Text that is not an integer, or that overflows Int32, fails TryParse and is returned
            // as 0.
            if ( !String.IsNullOrEmpty( value ) && Int32.TryParse( value, out parsed ) )
                return parsed;

            return 0;
        }

        public decimal GetDecimalValue( string configName )
        {
            String value = GetValue( configName );

            if ( !String.IsNullOrEmpty( value ) )
                return ConvertUtilities.EnglishStringToDecimal( value );
            return 0;
        }

        public decimal GetDecimalValueNoThrow( string configName )
        {
            bool found;
            String value = GetValueNoThrowPrivate( configName, out found );

            Decimal parsed;
            // NumberStyles.Number with the invariant culture accepts a sign, a "." decimal point
            // and "," group separators, e.g. "-1,000.25" gives -1000.25.
            if ( !String.IsNullOrEmpty( value ) && Decimal.TryParse( value, NumberStyles.Number, CultureInfo.InvariantCulture, out parsed ) )
                return parsed;

            return 0;
        }

        public String[] GetValueList( string configName )
        {
            // Throws like GetValue for an unknown name; empty text gives an empty array rather
            // than null.
            String value = GetValue( configName );
            String[] retVal;
            char[] delimiter;

            if ( !String.IsNullOrEmpty( value ) )
            {
                delimiter = new char[1] { ',' };
                // Splitting on ',' is left to StringUtilities.SplitString, which decides whether
                // pieces are trimmed or empty ones dropped.
                retVal = StringUtilities.SplitString( value, delimiter );
            }
            else
            {
                retVal = new String[0];
            }

            return retVal;
        }

        public String[] GetValueListNoThrow( string configName )
        {
            bool found;
            // Same as GetValueList, except an unknown name gives an empty array instead of
            // throwing.
            String value = GetValueNoThrowPrivate( configName, out found );
            String[] retVal;

            if ( !String.IsNullOrEmpty( value ) )
            {
                char[] delimiter = new char[1] { ',' };
                retVal = StringUtilities.SplitString( value, delimiter );
            }
            else
            {
                retVal = new String[0];
            }

            return retVal;
        }

        public String GetValueNoThrow( string configName )
        {
            return GetValueNoThrow( Culture.Null.CultureID, configName );
        }

        /// <summary>
        /// Uses the given store directly, with the null culture.
        /// </summary>
        public String GetValueNoThrow( string configName, Store store )
        {
            bool found;
            return GetValueNoThrowPrivate( configName, store, out found );
        }

        public String GetValueNoThrow( string cultureID, string configName )
        {
            bool found;
            return GetValueNoThrowPrivate( cultureID, configName, out found );
        }

        public String GetValueNoThrow( string cultureID, string configName, Store store )
        {
            bool found;
            return GetValueNoThrowPrivate( cultureID, configName, store, out found );
        }

        /// <summary>
        /// Only configurations whose CanUseSingleCulture is true are included, and each contributes
        /// its first stored value, Values[0], with no culture or store filtering.
        /// </summary>
        public NameValueCollection GetNameValueCollectionSingleCulture()
        {
            NameValueCollection retVal = new NameValueCollection();

            foreach ( Configuration config in Values )
            {
                if( config.CanUseSingleCulture() )
                    retVal.Add( config.Name, config.Values[0].ItemValue );
            }

            return retVal;
        }

        public NameValueCollection GetNameValueCollectionSingleCultureByStore( Store store )
        {
            NameValueCollection retVal = new NameValueCollection();

            foreach ( Configuration config in Values )
            {
                if( config.CanUseSingleCulture() )
                {
                    // Loop through all stores since config can be multistore
                    foreach ( ConfigurationValue configValue in config.Values )
                    {
                        // Names that may vary by store contribute only the values whose StoreID
                        // equals the given store's ID; on the other branch Values[0] is added.
                        if( Store.CanUseMultiStoreConfig( config.Name ) )
                        {
                            // Only add config values with matching storeID with the storeID given
                            if( configValue.StoreID == store.StoreID )
                                retVal.Add( config.Name, configValue.ItemValue );
                        }
                        else
                        {
                            retVal.Add( config.Name, config.Values[0].ItemValue );
                        }
                    }
                }
            }

            return retVal;
        }

        //===========================================
        //      Private Methods
        //===========================================

        private String GetValueNoThrowPrivate( string name, out bool found )
        {
            // Both two-parameter overloads set the culture to the null culture ID before the store
            // is chosen.
            return GetValueNoThrowPrivate( Culture.Null.CultureID, name, out found );
        }

        private string GetValueNoThrowPrivate( string name, Store store, out bool found )
        {
            return GetValueNoThrowPrivate( Culture.Null.CultureID, name, store, out found );
        }

        private String GetValueNoThrowPrivate( String cultureID, String name, out bool found )
        {
            // Chooses the store the same way as the public GetValue(cultureID, configName): the
            // current store for per-store names, the null store otherwise.
            if( Store.CanUseMultiStoreConfig( name ) )
                return GetValueNoThrowPrivate( cultureID, name, _storeRetriever.GetCurrentStoreID(), out found );
            else
                return GetValueNoThrowPrivate( cultureID, name, Store.Null.StoreID, out found );
        }

        private String GetValueNoThrowPrivate( String cultureID, String name, Store store, out bool found )
        {
            return GetValueNoThrowPrivate( cultureID, name, store.StoreID, out found );
        }

        private String GetValueNoThrowPrivate( String cultureID, String name, String storeID, out bool found )
        {
            // ContainsKey and the indexer both use the case-insensitive comparer, so the name
            // lookup ignores case.
            if ( ContainsKey( name ) )
            {
                // found reports only that the name exists; it stays true when no value matches the
                // culture and store, and an empty string is then returned.
                found = true;
                Configuration config = this[name];

                // Matching by culture ID and store ID, including any fallback, is handled by
                // Configuration.FindValueByCultureIDAndStoreID.
                ConfigurationValue configValue = config.FindValueByCultureIDAndStoreID( cultureID, storeID );

                if ( configValue != null )
                    return configValue.ItemValue;
                return string.Empty;
            }

            found = false;
            return string.Empty;
        }

        //===========================================
        //      Private Fields
        //===========================================
        private IStoreRetriever _storeRetriever = new StoreRetriever();
    }
}
