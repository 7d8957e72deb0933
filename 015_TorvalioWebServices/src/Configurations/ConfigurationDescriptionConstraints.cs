/*
 * Serializable contract holding one culture's text for a configuration setting, keyed by
 * CultureID, with its groups, description, keyword and display name. None of its members is
 * required.
 */
using System;
using System.Runtime.Serialization;

namespace Torvalio.WebServices.Configurations
{
    [DataContract(Name = "ConfigurationDescriptionConstraints"), Serializable]
    public class ConfigurationDescriptionConstraints
    {
        [DataMember]
        public string CultureID;
        [DataMember]
        public string MainGroup;
        [DataMember]
        public string SubGroup;
        [DataMember]
        public string Description;
        [DataMember]
        public string Keyword;
        [DataMember]
        public string DisplayName;
    }
}
