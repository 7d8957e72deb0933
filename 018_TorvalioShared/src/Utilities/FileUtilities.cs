using System.IO;

namespace Torvalio.Shared.Utilities
{
    public static class FileUtilities
    {
        /// <summary>
        /// Deletes the file when it is there; a missing file is no error.
        /// </summary>
        public static void Delete( string path )
        {
            if ( File.Exists( path ) )
                File.Delete( path );
        }
    }
}
