/*
 * Holds a master page's file name and its page names in a form XmlSerializer can map, with the
 * name read from an attribute and the pages read from repeated child elements.
 */
using System;
using System.Xml.Serialization;

namespace Torvalio.WebUI.Themes
{
    public class StoreMasterPage
    {
        private string _fileName;
        private string[] _pages;

        [XmlAttribute (AttributeName = "FileName" )]
        public String FileName
        {
            get 
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
            }
        }

        /// <summary>
        /// An array marked XmlElement serializes as sibling Page elements with no wrapping
        /// container element.
        /// </summary>
        [XmlElement (ElementName = "Page" )]
        public String[] Pages
        {
            get
            {
                return _pages;
            }
            set
            {
                _pages = value;
            }
        }



    }


}
