using System;

namespace Torvalio.UrlModuleLib.Configuration
{
    /// <summary>
    /// One incoming rewrite rule: the pattern a friendly address matches (LookFor, "~" standing for
    /// the application path), the page it is sent to (SendTo, with the pattern's groups as
    /// ${name}) and the data handed on (OutData), for desktop and for mobile addresses.
    /// </summary>
    [Serializable]
    public class UrlRule
    {
        public string LookFor { get; set; }

        public string OutData { get; set; }

        public string SendTo { get; set; }

        public string MobileLookFor { get; set; }

        public string MobileOutData { get; set; }

        public string MobileSendTo { get; set; }
    }
}
