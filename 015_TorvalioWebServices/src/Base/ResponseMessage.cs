/*
 * Base response. ErrorMessage starts empty, and the services set it only when authentication or
 * processing fails.
 */
using System;
using System.Runtime.Serialization;

namespace Torvalio.WebServices.Base
{
    [DataContract(Name = "ResponseMessage"), Serializable]
    public class ResponseMessage
    {
        [DataMember]
        public string ErrorMessage = string.Empty;
    }
}
