/*
 * Base request. The services look up its required Ticket in WcfSessionPool before doing any work.
 */
using System;
using System.Runtime.Serialization;

namespace Torvalio.WebServices.Base
{
    [DataContract(Name = "RequestMessage"), Serializable]
    public class RequestMessage
    {
        [DataMember(IsRequired = true)]
        public string Ticket;
    }
}
