/*
 * Request for configuration settings: the inherited Ticket, a required CultureID naming the
 * culture, and a required SearchFilter.
 */
using System;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.SearchFilters;
using System.Runtime.Serialization;

namespace Torvalio.WebServices.Configurations
{
    [Serializable]
    public class ConfigurationListRequestMessage : RequestMessage
    {
        [DataMember( IsRequired = true )]
        public string CultureID;

        [DataMember( IsRequired = true )]
        public SearchFilterConstraints SearchFilter;
    }
}
