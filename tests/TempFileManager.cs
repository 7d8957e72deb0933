using System;
using System.IO;
using System.Text;
using Torvalio.Shared.Domain.SystemServices;

namespace Torvalio.Tests
{
    /// <summary>
    /// The file manager the importers are handed, over a fresh temporary folder that stands for the
    /// web application's root ("~/"). The project's FileManager maps paths through a live ASP.NET
    /// request, which a test has not.
    /// </summary>
    public class TempFileManager : IFileManager, IDisposable
    {
        private readonly string _root = Path.Combine( Path.GetTempPath(), "torvalio-" + Guid.NewGuid().ToString( "N" ) );

        public TempFileManager()
        {
            Directory.CreateDirectory( _root );
        }

        /// <summary>
        /// Writes the lines as a file in the default code page, as a spreadsheet saves CSV, and
        /// returns its application-relative path.
        /// </summary>
        public string Write( string name, params string[] lines )
        {
            File.WriteAllText( GetFullPath( name ), String.Join( "\r\n", lines ) + "\r\n", Encoding.Default );
            return "~/" + name;
        }

        public void Dispose()
        {
            Directory.Delete( _root, true );
        }

        public string GetFullPath( string path )
        {
            return Path.Combine( _root, path.Trim().TrimStart( '~', '/' ) );
        }

        public bool Exists( string filePath ) { return File.Exists( GetFullPath( filePath ) ); }
        public void Move( string sourceFilePath, string destFilePath ) { File.Move( GetFullPath( sourceFilePath ), GetFullPath( destFilePath ) ); }
        public void Copy( string sourceFilePath, string destFilePath ) { File.Copy( GetFullPath( sourceFilePath ), GetFullPath( destFilePath ) ); }
        public void Delete( string filePath ) { File.Delete( GetFullPath( filePath ) ); }
        public DateTime GetFileModifiedDate( string path ) { return File.GetLastWriteTime( GetFullPath( path ) ); }
        public long GetFileSize( string path ) { return new FileInfo( GetFullPath( path ) ).Length; }
        public string ReadToEnd( string filePath ) { return File.ReadAllText( GetFullPath( filePath ) ); }
        public void SaveAll( string sourceFilePath, string content ) { File.WriteAllText( GetFullPath( sourceFilePath ), content ); }
        public Stream CreateStream( string filePath, FileMode mode ) { return new FileStream( GetFullPath( filePath ), mode ); }
        public Stream CreateStream( string filePath, FileMode mode, FileAccess access ) { return new FileStream( GetFullPath( filePath ), mode, access ); }
        public Stream CreateStream( string filePath, FileMode mode, FileAccess access, FileShare share ) { return new FileStream( GetFullPath( filePath ), mode, access, share ); }
        public TextReader CreateTextReader( string filePath ) { return new StreamReader( GetFullPath( filePath ) ); }
        public TextReader CreateTextReader( string filePath, Encoding encoding ) { return new StreamReader( GetFullPath( filePath ), encoding ); }
        public TextWriter CreateTextWriter( string filePath, bool append ) { return new StreamWriter( GetFullPath( filePath ), append ); }
        public TextWriter CreateTextWriter( string filePath, bool append, Encoding encoding ) { return new StreamWriter( GetFullPath( filePath ), append, encoding ); }
        public string[] SearchFiles( string path ) { return Directory.GetFiles( GetFullPath( path ) ); }
        public string[] SearchFiles( string path, string searchPattern ) { return Directory.GetFiles( GetFullPath( path ), searchPattern ); }
        public string[] SearchFiles( string path, string searchPattern, bool includeSubDirectories )
        {
            return Directory.GetFiles( GetFullPath( path ), searchPattern,
                includeSubDirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly );
        }

        public bool ContainsUnicodeBom( string filePath )
        {
            byte[] head = new byte[ 2 ];
            using ( Stream stream = CreateStream( filePath, FileMode.Open, FileAccess.Read ) )
                stream.Read( head, 0, 2 );
            return ( head[ 0 ] == 0xff && head[ 1 ] == 0xfe ) || ( head[ 0 ] == 0xfe && head[ 1 ] == 0xff );
        }
    }
}
