/*
 * Selects the URL rewrite rules for the current host and application path and caches them.
 * GetConfig looks in the application cache and, on a miss, builds a fresh instance whose Load
 * reads the incoming rules file, then the outgoing one. From each file it keeps the first element
 * whose URL attribute matches the host and path, or failing that the first Default element.
 * SetIncomingRule turns that element's children into UrlRule objects, and SetOutgoingRule copies
 * named elements into a UrlOutgoingRules. The parameterless constructor and the property setters
 * let XmlSerializer build an instance from a config section instead.
 */
using System;
using System.Configuration;
using System.Xml;
using System.Xml.Serialization;
using System.Web;

namespace Torvalio.UrlModuleLib.Configuration
{
    [Serializable]
    [XmlRoot( "UrlConfiguration" )]
    public class UrlConfiguration
    {
        #region Private

        /// <summary>
        /// App-relative file paths for Load. Only the path constructor sets them, and XmlSerializer
        /// skips private fields, so a deserialized instance has none.
        /// </summary>
        private string _incomingRulesPath;
        private string _outgoingRulesPath;
        /// <summary>
        /// Null until Load finds a matching or Default element, or a setter assigns them.
        /// </summary>
        private UrlRuleCollection _incomingRules;
        private UrlOutgoingRules _outgoingRules;

        #endregion

        #region Private Method

        /// <summary>
        /// Treats every child node of the chosen element as one rule, and each needs LookFor,
        /// OutData, SendTo, MobileLookFor, MobileOutData and MobileSendTo children. Braces in both
        /// LookFor texts become angle brackets, so {id} is stored as &lt;id&gt;; the other texts
        /// are kept as written. Each call starts a new collection.
        /// </summary>
        private void SetIncomingRule( XmlNode node )
        {
            _incomingRules = new UrlRuleCollection();
            foreach ( XmlNode rule in node.ChildNodes )
            {
                UrlRule urlRule = new UrlRule();

                urlRule.LookFor = rule["LookFor"].InnerText.Replace( "{", "<" ).Replace( "}", ">" );
                urlRule.OutData = rule["OutData"].InnerText;
                urlRule.SendTo = rule["SendTo"].InnerText;

                urlRule.MobileLookFor = rule["MobileLookFor"].InnerText.Replace( "{", "<" ).Replace( "}", ">" );
                urlRule.MobileOutData = rule["MobileOutData"].InnerText;
                urlRule.MobileSendTo = rule["MobileSendTo"].InnerText;

                _incomingRules.Add( urlRule );
            }
        }

        /// <summary>
        /// Reads thirteen required child elements; the XML name PromoRule feeds PromotionRule, and
        /// the setters trim each value.
        /// </summary>
        private void SetOutgoingRule( XmlNode node )
        {
            _outgoingRules = new UrlOutgoingRules();
            _outgoingRules.CategoryRule = node["CategoryRule"].InnerText;
            _outgoingRules.DepartmentRule = node["DepartmentRule"].InnerText;
            _outgoingRules.ProductRule = node["ProductRule"].InnerText;
            _outgoingRules.TellFriendRule = node["TellFriendRule"].InnerText;
            _outgoingRules.CustomerReviewRule = node["CustomerReviewRule"].InnerText;
            _outgoingRules.ContentRule = node["ContentRule"].InnerText;
            _outgoingRules.ContentMenuRule = node["ContentMenuRule"].InnerText;
            _outgoingRules.NewsRule = node["NewsRule"].InnerText;
            _outgoingRules.BlogRule = node["BlogRule"].InnerText;
            _outgoingRules.BlogListRule = node["BlogListRule"].InnerText;
            _outgoingRules.BlogCategoryListRule = node["BlogCategoryListRule"].InnerText;
            _outgoingRules.PromotionRule = node["PromoRule"].InnerText;
            _outgoingRules.ManufacturerRule = node["ManufacturerRule"].InnerText;
        }

        private UrlConfiguration Load()
        {
            // The match key is host plus application path: host localhost with application /Store
            // gives localhost/Store, and at the root it gives localhost/. The comparison with the
            // URL attribute is exact and case-sensitive.
            string absoluteUri = HttpContext.Current.Request.Url.Host + HttpContext.Current.Request.ApplicationPath;
            XmlDocument document = new XmlDocument();
            // A null resolver leaves external references in the file unresolved.
            document.XmlResolver = null;
            document.Load( HttpContext.Current.Server.MapPath( _incomingRulesPath ) );
            XmlNode rootNode = document.DocumentElement;
            bool matchRuleFound = false;
            // Only element nodes are checked, each needs a URL attribute, and the first exact
            // match wins.
            foreach ( XmlNode node in rootNode.ChildNodes )
            {
                if ( !matchRuleFound )
                {
                    if ( node.NodeType == XmlNodeType.Element )
                    {
                        if ( node.Attributes[ "URL" ].Value.Equals( absoluteUri ) )
                        {
                            matchRuleFound = true;
                            SetIncomingRule( node );
                            break;
                        }
                    }
                }
            }
            // Falls back to the first element whose URL is Default; if there is none, the incoming
            // rules stay null.
            if ( !matchRuleFound )
            {
                foreach ( XmlNode node in rootNode.ChildNodes )
                {
                    if ( node.NodeType == XmlNodeType.Element )
                    {
                        if ( node.Attributes[ "URL" ].Value.Equals( "Default" ) )
                        {
                            SetIncomingRule( node );
                            break;
                        }
                    }
                }
            }

            // The outgoing file is matched on its own, so it may fall back to Default even when
            // the incoming file had a host match.
            document = new XmlDocument();
            document.XmlResolver = null;
            document.Load( HttpContext.Current.Server.MapPath( _outgoingRulesPath ) );
            rootNode = document.DocumentElement;
            matchRuleFound = false;
            foreach ( XmlNode node in rootNode.ChildNodes )
            {
                if ( !matchRuleFound )
                {
                    if ( node.NodeType == XmlNodeType.Element )
                    {
                        if ( node.Attributes[ "URL" ].Value.Equals( absoluteUri ) )
                        {
                            matchRuleFound = true;
                            SetOutgoingRule( node );
                            break;
                        }
                    }
                }
            }
            if ( !matchRuleFound )
            {
                foreach ( XmlNode node in rootNode.ChildNodes )
                {
                    if ( node.NodeType == XmlNodeType.Element )
                    {
                        if ( node.Attributes[ "URL" ].Value.Equals( "Default" ) )
                        {
                            SetOutgoingRule( node );
                            break;
                        }
                    }
                }
            }
            // Returning this lets GetConfig build and load in one expression.
            return this;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// For the XmlSerializer of UrlConfigSerializerSectionHandler, which fills the rules from the
        /// section's elements.
        /// </summary>
        public UrlConfiguration()
        {
        }

        /// <summary>
        /// Only stores the paths; nothing is read until GetConfig.
        /// </summary>
        public UrlConfiguration( string incomingRulesPath, string outgoingRulesPath )
        {
            _incomingRulesPath = incomingRulesPath;
            _outgoingRulesPath = outgoingRulesPath;
        }

        /// <summary>
        /// Uses one cache key per host and application path, shared by every instance, so a cached
        /// object is returned even if this instance was built with different paths. No file
        /// dependency is set, so edits to the rule
        /// files take effect only after the cache entry is evicted.
        /// </summary>
        public UrlConfiguration GetConfig()
        {
            string cacheKey = "UrlConfiguration" + HttpContext.Current.Request.Url.Host + HttpContext.Current.Request.ApplicationPath;
            UrlConfiguration _config = HttpRuntime.Cache[ cacheKey ] as UrlConfiguration;
            if ( _config == null )
            {
                // The rules load into a new instance, not into this one, so only the returned
                // object holds them.
                _config = new UrlConfiguration( _incomingRulesPath, _outgoingRulesPath ).Load();
                // HttpRuntime.Cache and HttpContext.Cache are the same application cache, so the
                // lookup above finds this entry next time.
                HttpContext.Current.Cache.Insert( cacheKey, _config );
            }
            return _config;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Public get and set let XmlSerializer fill these; other callers read the chosen rules
        /// here after GetConfig.
        /// </summary>
        public UrlRuleCollection IncomingRules
        {
            set
            {
                _incomingRules = value;
            }
            get
            {
                return _incomingRules;
            }
        }

        public UrlOutgoingRules OutgoingRules
        {
            set
            {
                _outgoingRules = value;
            }
            get
            {
                return _outgoingRules;
            }
        }

        #endregion
    }

}
