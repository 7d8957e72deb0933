/*
 * Checks and stores a file that a shopper attaches to an upload-type product option, then wraps it
 * as an option item value. One constructor reads a live FileUpload control. The other takes the
 * name of an already uploaded file, so there is no posted file to check or save. Callers run
 * ValidateInput first, then CreateOptionItemValue; its first overload writes the posted file to
 * the temporary upload folder through UploadFile.
 */
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;
using Torvalio.Shared.SystemServices;

namespace Torvalio.WebUI.Products
{
    public class OptionUploadWebControlService
    {
        private bool _uploadRequired;
        private string _webAppLocalPath;

        /// <summary>
        /// Captured once in the constructor; every later method reads these copies rather than the
        /// control.
        /// </summary>
        private bool _hasFile;
        private string _fileName;
        private HttpPostedFile _postedFile;

        private bool IsFileExtensionUploadable( string fileName )
        {
            string fileExtension = Path.GetExtension( fileName );
            string[] uploadableExtension = DataAccessContext.Configurations.GetValueList( "UploadExtension" );

            // Configured entries carry no leading dot, while Path.GetExtension returns one, so a
            // dot is prepended; the comparison ignores case. Example: "photo.JPG" against the list
            // {"jpg", "png"} gives ".JPG", which matches ".jpg".
            for ( int indexExtension = 0; indexExtension < uploadableExtension.Length; ++indexExtension )
            {
                if ( string.Compare( fileExtension, ("." + uploadableExtension[indexExtension]), true ) == 0 )
                    return true;
            }

            return false;
        }

        private TempUploadedFile UploadFile()
        {
            if ( !_hasFile )
                return null;

            // When built from a file name only there is no posted file, so the returned object
            // just describes the temporary and final locations and nothing is saved.
            TempUploadedFile tempUploadFile = new TempUploadedFile( new FileManager(),
                "Images/UploadFileTemp/", "Images/UploadFile/", _fileName );

            // Upload
            if ( _postedFile != null )
                _postedFile.SaveAs( tempUploadFile.GetTempFileLocalPath() );

            return tempUploadFile;
        }

        public OptionUploadWebControlService( bool uploadRequired, FileUpload fileUpload,
            string webAppLocalPath )
        {
            _uploadRequired = uploadRequired;

            _hasFile = fileUpload.HasFile;
            _fileName = fileUpload.FileName;
            _postedFile = fileUpload.PostedFile;

            _webAppLocalPath = webAppLocalPath;
        }

        public OptionUploadWebControlService( bool uploadReqired, string fileNameUploaded,
            string webAppLocalPath )
        {
            _uploadRequired = uploadReqired;

            // A file name passed here counts as present, and _postedFile stays null, so
            // ValidateInput returns true for this constructor without size or extension checks.
            _hasFile = true;
            _fileName = fileNameUploaded;

            _webAppLocalPath = webAppLocalPath;
        }

        public bool ValidateInput( out string errorMessage )
        {
            errorMessage = string.Empty;

            if ( !_hasFile )
            {
                if ( _uploadRequired )
                {
                    errorMessage = "[$OptionUploadRequired]";
                    return false;
                }
                else
                    return true;
            }

            // Any exception raised during the checks, for example from reading configuration, is
            // reported as an invalid file rather than thrown.
            try
            {
                // UploadSize is read in kilobytes. Example: a setting of 500 allows up to 512000
                // bytes, and a file of exactly that size still passes.
                if ( _postedFile != null )
                {
                    // Check the size of uploaded file
                    if ( _postedFile.ContentLength <= DataAccessContext.Configurations.GetIntValue( "UploadSize" ) * 1024 )
                    {
                        // Check the extension of uploaded file
                        if ( IsFileExtensionUploadable( _fileName ) )
                        {
                            return true;
                        }

                        errorMessage = "[$OptionUploadExtension]"; // File type is NOT allowed
                    }
                    else
                        errorMessage = "[$OptionUploadMaxLimit]";
                }
                else
                    return true;
            }
            catch
            {
                errorMessage = "[$OptionUploadInvalid]"; // Invalid file
            }
            return false;
        }

        /// <summary>
        /// Returns null when there is no file. Calling this overload saves the posted file to the
        /// temporary folder as a side effect.
        /// </summary>
        public OptionItemValue CreateOptionItemValue( string optionItemID, bool useStock )
        {
            if ( !_hasFile )
                return null;

            OptionItem optionItem = DataAccessContext.OptionItemRepository.GetOne( Culture.Null, optionItemID );

            return new OptionItemValue( optionItem, OptionGroup.OptionGroupType.Upload, _fileName,
                useStock, UploadFile() );
        }

        /// <summary>
        /// Uses a TempUploadedFile the caller already holds, so nothing is saved here.
        /// </summary>
        public OptionItemValue CreateOptionItemValue( string optionItemID, bool useStock,
            TempUploadedFile uploadedFile )
        {
            if ( !_hasFile )
                return null;

            OptionItem optionItem = DataAccessContext.OptionItemRepository.GetOne( Culture.Null, optionItemID );

            return new OptionItemValue( optionItem, OptionGroup.OptionGroupType.Upload, _fileName,
                useStock, uploadedFile );
        }
    }
}
