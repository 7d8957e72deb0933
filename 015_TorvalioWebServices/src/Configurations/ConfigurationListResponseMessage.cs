/*
 * Response carrying a list of ConfigurationConstraints alongside the inherited ErrorMessage. The
 * list member is marked required.
 */
using System;
using System.Collections.Generic;
using Torvalio.WebServices.Base;
using System.Runtime.Serialization;

namespace Torvalio.WebServices.Configurations
{
    [Serializable]
    public class ConfigurationListResponseMessage : ResponseMessage
    {
        [DataMember( IsRequired=true )]
        public IList<ConfigurationConstraints> Configurations;
    }
}
