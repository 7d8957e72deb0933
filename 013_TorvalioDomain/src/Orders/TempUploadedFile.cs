/*
 * Tracks an uploaded file that is first written to a temporary folder under a unique name and
 * later moved into its final folder. Both folders are app-relative and are turned into "~/"-rooted
 * paths, which the injected file manager resolves and moves.
 */
using System;
using System.IO;
using Torvalio.Domain;
using Torvalio.Shared.Domain.SystemServices;
using Torvalio.Shared.Utilities;

namespace Torvalio.Domain.Orders
{
    [Serializable]
    public class TempUploadedFile
    {
        private IFileManager _fileManager;
        private string _tempRelativePath;
        private string _actualRelativePath;
        private string _tempFileName;

        public TempUploadedFile( IFileManager fileManager, string tempRelativePath, string actualRelativePath, string uploadedFileName )
        {
            _fileManager = fileManager;
            _tempRelativePath = tempRelativePath;
            _actualRelativePath = actualRelativePath;
            // The new GUID prefix keeps two uploads with the same original name from colliding in
            // the temp folder, e.g. "<guid>_photo.jpg".
            _tempFileName = Guid.NewGuid().ToString() + "_" + uploadedFileName;
        }

        public string GetTempFileName()
        {
            return _tempFileName;
        }

        public string GetTempFileLocalPath()
        {
            string fileName = Path.Combine( _tempRelativePath, _tempFileName );
            fileName = Path.Combine( "~/", fileName );
            return _fileManager.GetFullPath( fileName );
        }

        public void MoveToActualFolder( string destinationFileName )
        {
            string sourcePath = Path.Combine( "~/", Path.Combine( _tempRelativePath, _tempFileName ) );
            // The destination uses the caller's file name, so the GUID prefix survives only if the
            // caller passes it back.
            string destinationPath = Path.Combine( "~/", Path.Combine( _actualRelativePath, destinationFileName ) );
            _fileManager.Move( sourcePath, destinationPath );
        }
    }
}
