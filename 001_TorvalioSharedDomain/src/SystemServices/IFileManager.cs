/*
 * Groups file-system operations behind one interface: move, copy, delete, inspect, read, write,
 * open streams and search. In this document, email templates are read, exception logs appended,
 * and old logs searched and deleted through it.
 */
using System;
using System.Text;
using System.IO;

namespace Torvalio.Shared.Domain.SystemServices
{
    public interface IFileManager
    {
        void Move( string sourceFilePath, string destFilePath );
        void Copy( string sourceFilePath, string destFilePath );
        void Delete( string filePath );

        bool Exists( string filePath );
        DateTime GetFileModifiedDate( string path );
        long GetFileSize( string path );
        string GetFullPath( string path );

        string ReadToEnd( string filePath );

        void SaveAll( string sourceFilePath, string content );

        Stream CreateStream( string filePath, FileMode mode );
        Stream CreateStream( string filePath, FileMode mode, FileAccess access );
        Stream CreateStream( string filePath, FileMode mode, FileAccess access, FileShare share );

        TextReader CreateTextReader( string filePath );
        TextReader CreateTextReader( string filePath, Encoding encoding );

        /// <summary>
        /// ExceptionLog passes true so that each new entry is added to the existing daily file.
        /// </summary>
        TextWriter CreateTextWriter( string filePath, bool append );
        TextWriter CreateTextWriter( string filePath, bool append, Encoding encoding );

        string[] SearchFiles( string path );
        /// <summary>
        /// ExceptionLogPurger uses this overload with the pattern "log_*.txt".
        /// </summary>
        string[] SearchFiles( string path, string searchPattern );
        string[] SearchFiles( string path, string searchPattern, bool includeSubDirectories );
        bool ContainsUnicodeBom( string filePath );
    }
}
