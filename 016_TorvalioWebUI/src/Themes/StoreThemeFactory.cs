/*
 * Deserializes a theme description from XML text into a StoreTheme, registering the master page
 * types with the serializer. Reading uses prohibited DTD processing and no resolver, so a document
 * containing a DTD fails with an exception and no external resources are loaded.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Torvalio.WebUI.Themes
{
    public class StoreThemeFactory
    {
        public StoreTheme CreateThemeFromXml( TextReader xmlInput )
        {
            XmlSerializer xmlReader = new XmlSerializer( typeof( StoreTheme ), new System.Type[] { typeof( StoreMasterPage ), typeof( StoreDefaultMaster ) } );

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;

            using ( XmlReader reader = XmlReader.Create( xmlInput, settings ) )
            {
                return (StoreTheme) xmlReader.Deserialize( reader );
            }
        }
    }
}
