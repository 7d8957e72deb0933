/*
 * Reply of GetInfo; the constructor creates Information so the service can set its fields without
 * a null check.
 */
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Info
{
    [DataContract( Name = "InfoMessage" )]
    public class InfoMessage : ResponseMessage
    {
        [DataMember()]
        public InfoConstraints Information;

        public InfoMessage()
        {
            Information = new InfoConstraints();
        }
    }
}
