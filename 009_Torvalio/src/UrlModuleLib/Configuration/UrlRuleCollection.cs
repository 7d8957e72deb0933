using System;
using System.Collections.ObjectModel;

namespace Torvalio.UrlModuleLib.Configuration
{
    /// <summary>
    /// The incoming rules in the order of the rule file; the first that matches wins.
    /// </summary>
    [Serializable]
    public class UrlRuleCollection : Collection<UrlRule>
    {
    }
}
