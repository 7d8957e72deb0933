/*
 * Holds two boolean application flags stored in an XML file under App_Data, read and written
 * through an injected IFileManager. The constructor reads the file straight away. The properties
 * change only the in-memory values, and nothing reaches the file until Save rewrites it whole.
 */
using System;
using System.Xml;
using Torvalio.Shared.Domain.SystemServices;
using Torvalio.Shared.Utilities;

namespace Torvalio.Domain.Configurations
{
    public class ApplicationSettings
    {
        private const string ApplicationSettingsPath = "~/App_Data/ApplicationSettings.config";

        private IFileManager _fileManager;
        private bool _installCompleted;
        private bool _clearShoppingCartWhenLogout;

        /// <summary>
        /// Reads the first element with this tag anywhere in the document and converts its trimmed
        /// text. A missing element gives false, not an error.
        /// </summary>
        private bool GetBoolValue( XmlDocument xmlDocument, string settingName )
        {
            XmlNodeList nodeList = xmlDocument.GetElementsByTagName( settingName );
            if ( nodeList.Count > 0 )
                return ConvertUtilities.ToBoolean( nodeList[0].InnerText.Trim() );
            else
                return false;
        }

        private void LoadSettings()
        {
            string xml = _fileManager.ReadToEnd( ApplicationSettingsPath );
            XmlDocument doc = new XmlDocument();
            doc.LoadXml( xml );
            _installCompleted = GetBoolValue( doc, "InstallCompleted" );
            _clearShoppingCartWhenLogout = GetBoolValue( doc, "ClearShoppingCartWhenLogout" );
        }

        public ApplicationSettings( IFileManager fileManager )
        {
            _fileManager = fileManager;
            LoadSettings();
        }

        public bool InstallCompleted
        {
            get { return _installCompleted; }
            set { _installCompleted = value; }
        }

        public bool ClearShoppingCartWhenLogout
        {
            get { return _clearShoppingCartWhenLogout; }
            set { _clearShoppingCartWhenLogout = value; }
        }

        public void Save()
        {
            // string.Format writes each bool as True or False, and the file is replaced by a
            // document that holds only these two settings.
            string xml =
                string.Format( @"<?xml version=""1.0""?>
                <Settings>
                    <InstallCompleted>{0}</InstallCompleted>
                    <ClearShoppingCartWhenLogout>{1}</ClearShoppingCartWhenLogout>
                </Settings>", _installCompleted, _clearShoppingCartWhenLogout );
            _fileManager.SaveAll( ApplicationSettingsPath, xml );
        }
    }
}
