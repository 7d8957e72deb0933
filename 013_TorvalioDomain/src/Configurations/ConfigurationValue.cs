/*
 * Stores one configuration text for a single pair of culture ID and store ID;
 * ConfigurationCollection reads its ItemValue, and reads its StoreID when building per-store
 * name/value lists.
 */
using Torvalio.Shared.SystemServices;

namespace Torvalio.Domain.Configurations
{
    public class ConfigurationValue
    {
        //===========================================
        //      Public Methods
        //===========================================
        public ConfigurationValue()
        {
        }

        /// <summary>
        /// The culture ID can be set only here, while the store ID can also be changed later
        /// through StoreID.
        /// </summary>
        public ConfigurationValue( string cultureID, string storeID )
        {
            _cultureID = cultureID;
            _storeID = storeID;
        }

        //===========================================
        //      Public Properties
        //===========================================

        private string _cultureID = "0";
        /// <summary>
        /// With the parameterless constructor, both IDs stay "0" and the value stays empty.
        /// </summary>
        private string _itemValue = string.Empty;
        private string _storeID = "0";

        public string CultureID
        {
            get { return _cultureID; }
        }

        public string ItemValue
        {
            get { return _itemValue; }
            set
            {
                _itemValue = value;
            }
        }

        public string StoreID
        {
            get { return _storeID; }
            set
            {
                _storeID = value;
            }
        }
    }
}
