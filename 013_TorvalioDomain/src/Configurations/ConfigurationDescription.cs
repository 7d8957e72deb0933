/*
 * Holds the descriptive text for a configuration in one culture: its main group and subgroup,
 * description, keyword and display name. These start as empty strings and can be edited, while the
 * culture ID is fixed at construction.
 */
using Torvalio.Shared.SystemServices;

namespace Torvalio.Domain.Configurations
{
    public class ConfigurationDescription
    {
        /// <summary>
        /// A comma-separated list naming this class's DisplayName and Keyword properties.
        /// </summary>
        public const string ConfigurationSearchBy = "DisplayName,Keyword";
        /// <summary>
        /// The "0" default is always replaced, because the only constructor assigns the culture ID.
        /// </summary>
        private string _cultureID = "0";
        private string _mainGroup = string.Empty;
        private string _subGroup = string.Empty;
        private string _description = string.Empty;
        private string _keyword = string.Empty;
        private string _displayName = string.Empty;

        public ConfigurationDescription( string cultureID )
        {
            _cultureID = cultureID;
        }

        public string CultureID
        {
            get { return _cultureID; }
        }

        public string MainGroup
        {
            get { return _mainGroup; }
            set { _mainGroup = value; }
        }

        public string SubGroup
        {
            get { return _subGroup; }
            set { _subGroup = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Keyword
        {
            get { return _keyword; }
            set { _keyword = value; }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

    }
}
