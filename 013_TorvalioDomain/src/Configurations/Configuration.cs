/*
 * A named configuration entry with display metadata and a list of values keyed by culture and
 * store. Values are written in one of two modes: single-culture, stored under Culture.Null, or
 * multi-culture, with explicit culture IDs. Each public SetValue overload first asserts that the
 * existing values allow its mode, then SetValuePrivate updates or appends the matching entry.
 * Child configurations are fetched from the repository by this entry's name.
 */
using System;
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain.Exceptions;
using Torvalio.Domain.Stores;

namespace Torvalio.Domain.Configurations
{
    public class Configuration
    {
        /// <summary>
        /// Dropdown is an alias of DropDown with the same value 0, so the two names compare equal.
        /// </summary>
        public enum ConfigurationType
        {
            DropDown = 0,
            TextBox = 1,
            RadioButton = 2,
            Upload = 3,
            UserControl = 4,
            Unknow = 5,
            Custom = 6,
            Image = 7,
            YesNo = 8,
            SelectOne = 9,
            NoControl = 10,
            Dropdown = DropDown,
        }

        #region Attributes

        private string _configID = "0";
        private string _name = String.Empty;
        private bool _searchable = false;
        /// <summary>
        /// Stays Unknow until a caller assigns a type.
        /// </summary>
        private ConfigurationType _configType = ConfigurationType.Unknow;
        private string _selectionValues = String.Empty;
        private string _selectionNames = String.Empty;
        private string _selectionImages = String.Empty;
        private string _parentConfigName = String.Empty;
        private string _displayUserControl = String.Empty;
        private string _enablerConfigName = String.Empty;
        private string _fieldValidation = String.Empty;
        /// <summary>
        /// SetValuePrivate searches before it adds, so it creates at most one entry for each
        /// culture and store pair.
        /// </summary>
        private IEntityList<ConfigurationValue> _values = new EntityList<ConfigurationValue>();
        private IEntityList<ConfigurationDescription> _descriptions = new EntityList<ConfigurationDescription>();

        #endregion

        #region Constructor

        public Configuration( string name )
        {
            _name = name;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Queries the repository on every read, with no caching, for configurations whose parent
        /// name equals this Name.
        /// </summary>
        public IList<Configuration> ChildConfigurations
        {
            get { return DataAccessContext.ConfigurationRepository.GetByParentConfigName( this.Name ); }
        }

        public string ConfigID
        {
            get { return _configID; }
            set { _configID = value; }
        }

        /// <summary>
        /// Fixed by the constructor. It is the key for the child lookup and appears in the
        /// assertion messages.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        public bool Searchable
        {
            get { return _searchable; }
            set { _searchable = value; }
        }

        public ConfigurationType ConfigType
        {
            get { return _configType; }
            set { _configType = value; }
        }

        public string SelectionValues
        {
            get { return _selectionValues; }
            set { _selectionValues = value; }
        }

        public string SelectionNames
        {
            get { return _selectionNames; }
            set { _selectionNames = value; }
        }

        public string SelectionImages
        {
            get { return _selectionImages; }
            set { _selectionImages = value; }
        }

        public string ParentConfigName
        {
            get { return _parentConfigName; }
            set { _parentConfigName = value; }
        }

        public string DisplayUserControl
        {
            get { return _displayUserControl; }
            set { _displayUserControl = value; }
        }

        public String EnablerConfigName
        {
            get { return _enablerConfigName; }
            set { _enablerConfigName = value; }
        }

        public string FieldValidation
        {
            get { return _fieldValidation; }
            set { _fieldValidation = value; }
        }

        public IEntityList<ConfigurationValue> Values
        {
            get { return _values; }
        }

        public IEntityList<ConfigurationDescription> Descriptions
        {
            get { return _descriptions; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Throws ConfigurationException when the existing values are culture-specific, so
        /// single-culture SetValue calls cannot be mixed with per-culture entries.
        /// </summary>
        private void AssertSingleCulture()
        {
            if ( CanUseSingleCulture() )
                return;

            throw new ConfigurationException( "The configuration '" +
                Name + "' supports multi-culture and requires culture parameter." );
        }

        /// <summary>
        /// The mirror check: throws when the values already hold a single Culture.Null entry, so
        /// that no culture-specific value is added beside it.
        /// </summary>
        private void AssertMultiCulture()
        {
            if ( CanUseMultiCulture() )
                return;

            throw new ConfigurationException( "The configuration '" +
                Name + "' does not support multi-culture and does not accept culture parameter. " );
        }

        /// <summary>
        /// Shorthand that targets Store.Null.StoreID.
        /// </summary>
        private void SetValuePrivate( string cultureID, string value )
        {
            SetValuePrivate( cultureID, value, Store.Null.StoreID );
        }
        /// <summary>
        /// Finds the entry for the exact culture and store pair and appends a new one if none
        /// exists, then overwrites its value. Calling twice with the same pair updates one entry
        /// and does not add a duplicate.
        /// </summary>
        private void SetValuePrivate( string cultureID, string value, string storeID )
        {
            ConfigurationValue val = FindValueByCultureIDAndStoreID( cultureID, storeID );
            if ( val == null )
            {
                val = new ConfigurationValue( cultureID, storeID );
                Values.Add( val );
            }

            val.ItemValue = value;
            val.StoreID = storeID;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Allowed when the list is empty or the first entry uses Culture.Null. Example: after
        /// SetValue("x") there is one Null-culture entry, so this returns true, CanUseMultiCulture
        /// returns false, and SetValue("en", "y") throws.
        /// </summary>
        public bool CanUseSingleCulture()
        {
            if ( Values.Count == 0 )
                return true;

            if ( Values.Count == 1 && Values[0].CultureID == Culture.Null.CultureID )
                return true;

            if ( Values[0].CultureID == Culture.Null.CultureID )
                return true;

            return false;
        }

        /// <summary>
        /// Allowed when the list is empty, holds more than one entry, or its only entry has a real
        /// culture ID. An empty list passes both checks, so the first SetValue call decides the
        /// mode.
        /// </summary>
        public bool CanUseMultiCulture()
        {
            if ( Values.Count == 0 )
                return true;

            if ( Values.Count > 1 )
                return true;

            if ( Values[0].CultureID != Culture.Null.CultureID )
                return true;

            return false;
        }

        public void SetValue( string value )
        {
            AssertSingleCulture();

            SetValuePrivate( Culture.Null.CultureID, value, Store.Null.StoreID );
        }

        /// <summary>
        /// store is dereferenced for its StoreID, so it must not be null.
        /// </summary>
        public void SetValue( string value, Store store )
        {
            AssertSingleCulture();

            SetValuePrivate( Culture.Null.CultureID, value, store.StoreID );
        }

        public void SetValue( string cultureID, string value )
        {
            AssertMultiCulture();

            SetValuePrivate( cultureID, value, Store.Null.StoreID );
        }
        public void SetValue( string cultureID, string value, string storeID )
        {
            AssertMultiCulture();

            SetValuePrivate( cultureID, value, storeID );
        }

        /// <summary>
        /// Returns the first entry for the culture whatever its store, so with several stores the
        /// result depends on list order. Returns null when nothing matches.
        /// </summary>
        public ConfigurationValue FindValueByCultureID( string cultureID )
        {
            foreach ( ConfigurationValue val in Values )
            {
                if ( val.CultureID == cultureID )
                    return val;
            }
            return null;
        }

        /// <summary>
        /// Requires both IDs to match. A null result tells SetValuePrivate to create the entry.
        /// </summary>
        public ConfigurationValue FindValueByCultureIDAndStoreID( string cultureID, string storeID )
        {
            foreach ( ConfigurationValue val in Values )
            {
                if ( val.CultureID == cultureID && val.StoreID == storeID )
                    return val;
            }
            return null;
        }

        #endregion
    }
}
