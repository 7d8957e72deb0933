/*
 * Wire contract carrying the version strings and default culture names that InfoService reports to
 * an authenticated caller.
 */
using System.Runtime.Serialization;

namespace Torvalio.WebServices.Info
{
    [DataContract( Name = "InfoConstraints" )]
    public class InfoConstraints
    {
        [DataMember()]
        public string CurrentVersion;
        [DataMember()]
        public string CurrentVersionNumber;
        [DataMember()]
        public string FullDetailVersion;
        [DataMember()]
        public string AdminDefaultCultureName;
        [DataMember()]
        public string DefaultUrlCultureName;
    }
}
