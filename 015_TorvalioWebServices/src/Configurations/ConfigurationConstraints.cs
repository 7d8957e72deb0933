/*
 * Serializable contract describing one configuration setting: its ID, name, input control type,
 * selection data, links to parent and enabler settings, validation, and per-culture descriptions
 * and values. Most fields start with set defaults: ConfigID starts as "0", the strings as empty
 * and ConfigType as Unknow, while both lists start null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Torvalio.WebServices.Configurations
{
    [DataContract(Name = "ConfigurationConstraints"), Serializable]
    public class ConfigurationConstraints
    {
        /// <summary>
        /// The kind of input control for the setting. Unknow is the default given to ConfigType.
        /// </summary>
        public enum ConfigurationType
        {
            DropDown,
            TextBox,
            RadioButton,
            Upload,
            UserControl,
            Unknow
        }

        [DataMember( IsRequired = true )]
        public string ConfigID = "0";

        [DataMember( IsRequired = true )]
        public string Name = string.Empty;

        [DataMember]
        public bool Searchable = false;

        [DataMember]
        public ConfigurationType ConfigType = ConfigurationType.Unknow;

        [DataMember]
        public string SelectionValues = string.Empty;

        [DataMember]
        public string SelectionNames = string.Empty;

        [DataMember]
        public string SelectionImages = string.Empty;

        [DataMember]
        public string ParentConfigName = string.Empty;

        [DataMember]
        public string DisplayUserControl = string.Empty;

        [DataMember]
        public string EnablerConfigName = string.Empty;

        [DataMember]
        public string FieldValidation = string.Empty;

        [DataMember]
        public IList<ConfigurationDescriptionConstraints> ConfigurationDescriptions;

        [DataMember]
        public IList<ConfigurationValueConstraints> ConfigurationValues;
    }
}
