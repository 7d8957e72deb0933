/*
 * Wraps System.IO file operations so callers pass virtual or application-relative paths, which
 * GetFullPath maps to physical paths through the current HTTP request's server before each call.
 * Because mapping goes through HttpContext.Current, every member needs to run while a request is
 * being handled. SearchFiles maps the folder in, lists physical file paths, then turns those under
 * the application root back into "~/" form through the private helpers. ContainsUnicodeBom opens
 * the file through CreateStream and inspects its first bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Web;
using Torvalio.Shared.Domain.SystemServices;


namespace Torvalio.Shared.SystemServices
{
    [Serializable]
    public class FileManager : IFileManager
    {
        #region Private

        /// <summary>
        /// Maps the application root once and converts each path against it; the result keeps the
        /// order of the input array.
        /// </summary>
        private string[] ConvertToTildeRelativePaths( string[] fullPaths )
        {
            string appLocalPath = HttpContext.Current.Server.MapPath("~/");
            System.Collections.Specialized.StringCollection relativePath = new System.Collections.Specialized.StringCollection();

            foreach( string fullPath in fullPaths )
                relativePath.Add( ConvertToTildeRelativePath( appLocalPath, fullPath ) );

            string[] result = new string[relativePath.Count];
            relativePath.CopyTo( result, 0 );
            return result;
        }

        /// <summary>
        /// The prefix test ignores case: for example, a root of C:\Site\ and a full path of
        /// C:\site\img\a.png give ~/img/a.png, with backslashes turned into forward slashes. Paths
        /// outside the root come back unchanged.
        /// </summary>
        private string ConvertToTildeRelativePath( string appLocalPath, string fullPath )
        {
            if( fullPath.ToLower().StartsWith( appLocalPath.ToLower() ) )
                return "~/" + fullPath.Substring( appLocalPath.Length ).Replace( '\\', '/' );
            else
                return fullPath;
        }

        #endregion
        #region IFileManager

        /// <summary>
        /// Moves a file to a new location, replacing an existing file at the destination.
        /// </summary>
        public void Move( string sourceFileName, string destFileName )
        {
            // Deleting first lets the move replace an existing destination, since File.Move throws
            // when the destination already exists.
            if( File.Exists( GetFullPath( destFileName ) ) )
                File.Delete( GetFullPath( destFileName ) );

            System.IO.File.Move( GetFullPath( sourceFileName ), GetFullPath( destFileName ) );
        }

        /// <summary>
        /// Copies an existing file to a new file.
        /// </summary>
        public void Copy( string sourceFileName, string destFileName )
        {
            // Unlike Move, an existing destination is not replaced, so File.Copy throws
            // IOException in that case.
            File.Copy( GetFullPath( sourceFileName ), GetFullPath( destFileName ) );
        }

        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        public void Delete( string filePath )
        {
            File.Delete( GetFullPath( filePath ) );
        }

        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        public bool Exists( string filePath )
        {
            return File.Exists( GetFullPath( filePath ) );
        }

        /// <summary>
        /// Returns true when the file starts with a UTF-8, UTF-16 or big-endian UTF-32 byte order
        /// mark. Returns false for any other start or when the stream cannot seek.
        /// </summary>
        public bool ContainsUnicodeBom( string filePath )
        {
            bool result = false;
            Stream stream = null;
            try
            {
                stream = this.CreateStream( filePath, FileMode.Open, FileAccess.Read, FileShare.Read );
                if( stream.CanSeek )
                {
                    byte[] header = new byte[4];
                    // A file shorter than four bytes leaves the unread bytes at zero, so an empty
                    // file gives false.
                    stream.Read( header, 0, 4 );

                    // A little-endian UTF-32 mark also begins FF FE, so it is matched by the
                    // second test.
                    if( header[0] == 0xef && header[1] == 0xbb && header[2] == 0xbf )
                        result = true;
                    else if( header[0] == 0xff && header[1] == 0xfe )
                        result = true;
                    else if( header[0] == 0xfe && header[1] == 0xff )
                        result = true;
                    else if( header[0] == 0 && header[1] == 0 && header[2] == 0xfe && header[3] == 0xff )
                        result = true;
                }
            }
            finally
            {
                // The stream is closed even when the read throws; if opening fails, stream stays
                // null and the exception reaches the caller.
                if( stream != null )
                    stream.Close();
            }
            return result;
        }

        public long GetFileSize( string path )
        {
            FileInfo file = new FileInfo( this.GetFullPath( path ) );

            return file.Length;
        }

        public DateTime GetFileModifiedDate( string path )
        {
            FileInfo file = new FileInfo( this.GetFullPath( path ) );

            return file.LastWriteTime;
        }

        public string GetFullPath( string path )
        {
            // Trimming first means " ~/a.txt " maps the same as "~/a.txt"; MapPath also resolves
            // paths relative to the current request.
            return HttpContext.Current.Server.MapPath( path.Trim() );
        }

        public string ReadToEnd( string filePath )
        {
            // Maps the path without the trim that GetFullPath applies; StreamReader picks the
            // encoding from a byte order mark and otherwise reads UTF-8.
            using( StreamReader reader = new StreamReader( HttpContext.Current.Server.MapPath( filePath ) ) )
            {
                return reader.ReadToEnd();
            }
        }

        public void SaveAll( string sourceFileName, string content )
        {
            // Overwrites an existing file or creates a new one, writing UTF-8 without a byte order
            // mark.
            File.WriteAllText( GetFullPath( sourceFileName ), content );
        }

        public Stream CreateStream( string filePath, FileMode mode )
        {
            return new FileStream( GetFullPath( filePath ), mode );
        }

        public Stream CreateStream( string filePath, FileMode mode, FileAccess access )
        {
            return new FileStream( GetFullPath( filePath ), mode, access );
        }

        public Stream CreateStream( string filePath, FileMode mode, FileAccess access, FileShare share )
        {
            return new FileStream( GetFullPath( filePath ), mode, access, share );
        }

        public TextReader CreateTextReader( string filePath )
        {
            return new StreamReader( GetFullPath( filePath ) );
        }

        public TextReader CreateTextReader( string filePath, Encoding encoding )
        {
            return new StreamReader( GetFullPath( filePath ), encoding );
        }

        public TextWriter CreateTextWriter( string filePath, bool append )
        {
            // With append false, an existing file is overwritten; in either case a missing file is
            // created.
            return new StreamWriter( GetFullPath( filePath ), append );
        }

        public TextWriter CreateTextWriter( string filePath, bool append, Encoding encoding )
        {
            return new StreamWriter( GetFullPath( filePath ), append, encoding );
        }

        public string[] SearchFiles( string path )
        {
            return this.SearchFiles( path, "*" );
        }

        public string[] SearchFiles( string path, string searchPattern )
        {
            return this.SearchFiles( path, searchPattern, false );
        }

        public string[] SearchFiles( string path, string searchPattern, bool includeSubDirectories )
        {
            SearchOption option;

            if( includeSubDirectories )
                option = SearchOption.AllDirectories;
            else
                option = SearchOption.TopDirectoryOnly;

            // Returns full physical paths, including files in nested folders only when
            // includeSubDirectories is true, before they are converted to "~/" form.
            string[] fullPaths = Directory.GetFiles( GetFullPath( path ), searchPattern, option );

            return ConvertToTildeRelativePaths( fullPaths );

        }

        #endregion
    }
}
