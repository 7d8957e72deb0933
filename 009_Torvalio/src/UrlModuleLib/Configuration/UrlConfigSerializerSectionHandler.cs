/*
 * Turns a configuration section element into a UrlConfiguration with XmlSerializer, so the element
 * must carry the type's UrlConfiguration root name.
 */
using System;
using System.Configuration;
using System.Xml;
using System.Xml.Serialization;

namespace Torvalio.UrlModuleLib.Configuration
{
    public class UrlConfigSerializerSectionHandler : IConfigurationSectionHandler
    {
        #region IConfigurationSectionHandler Members

        /// <summary>
        /// parent and configContext are unused; the result comes from this section alone.
        /// </summary>
        public Object Create( Object parent, Object configContext, XmlNode section )
        {
            XmlSerializer config = new XmlSerializer( typeof( UrlConfiguration ) );

            // The parameter is of XmlNode type, so convert it to XmlNodeReader
            return config.Deserialize( new XmlNodeReader( section ) );
        }

        #endregion
    }

}
