// Stand-in for the LumenWorks CSV reader (LumenWorks.Framework.IO.Csv), which is not served here.
// Only the members the import code calls are present.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
    /// <summary>
    /// Reads delimited records (RFC 4180 style) from a TextReader: fields are split on the
    /// delimiter, a field may be quoted, a quote inside a quoted field is written twice, and a
    /// quoted field may hold delimiters and line breaks. Records end with CR, LF or CRLF; blank
    /// lines are skipped. Values are not trimmed.
    /// </summary>
    public class CsvReader : IDisposable
    {
        private const char Quote = '"';
        private const int BufferSize = 4096;

        private TextReader _reader;
        private readonly bool _hasHeaders;
        private readonly char _delimiter;
        private readonly char[] _buffer = new char[BufferSize];
        private int _bufferPosition;
        private int _bufferLength;

        private bool _initialized;
        private string[] _headers = new string[0];
        private Dictionary<string, int> _headerIndexes = new Dictionary<string, int>( StringComparer.Ordinal );
        private int _fieldCount = -1;
        private string[] _fields;

        private MissingFieldAction _missingFieldAction = MissingFieldAction.ParseError;

        /// <summary>
        /// Raised for a malformed record (an unclosed quote, text after a closing quote, more
        /// fields than the header, or fewer when MissingFieldAction is ParseError). The record is
        /// skipped. Without a handler the reader throws a FormatException instead.
        /// </summary>
        public event EventHandler<ParseErrorEventArgs> ParseError;

        public CsvReader( TextReader reader, bool hasHeaders )
            : this( reader, hasHeaders, ',' )
        {
        }

        public CsvReader( TextReader reader, bool hasHeaders, char delimiter )
        {
            if ( reader == null )
                throw new ArgumentNullException( "reader" );

            _reader = reader;
            _hasHeaders = hasHeaders;
            _delimiter = delimiter;
        }

        public MissingFieldAction MissingFieldAction
        {
            get { return _missingFieldAction; }
            set { _missingFieldAction = value; }
        }

        /// <summary>
        /// The field at the given position of the current record.
        /// </summary>
        public string this[int field]
        {
            get
            {
                EnsureCurrentRecord();
                if ( field < 0 || field >= _fields.Length )
                    throw new ArgumentOutOfRangeException( "field", field,
                        "The record has " + _fields.Length + " fields." );
                return _fields[field];
            }
        }

        /// <summary>
        /// The field under the given header name (exact, case-sensitive match) in the current
        /// record.
        /// </summary>
        public string this[string field]
        {
            get
            {
                EnsureCurrentRecord();
                int index;
                if ( field == null || !_headerIndexes.TryGetValue( field, out index ) )
                    throw new ArgumentException( "No column named '" + field + "'.", "field" );
                return this[index];
            }
        }

        /// <summary>
        /// The header names in file order; empty when the reader was created without headers.
        /// </summary>
        public string[] GetFieldHeaders()
        {
            EnsureInitialized();
            return (string[]) _headers.Clone();
        }

        /// <summary>
        /// Moves to the next record. Returns false at the end of the data.
        /// </summary>
        public bool ReadNextRecord()
        {
            EnsureInitialized();

            while ( true )
            {
                bool malformed;
                List<string> fields = ReadRecord( out malformed );

                if ( fields == null )
                {
                    _fields = null;
                    return false;
                }

                if ( _fieldCount < 0 )
                    _fieldCount = fields.Count;

                if ( !malformed )
                {
                    if ( fields.Count > _fieldCount )
                    {
                        malformed = true;
                    }
                    else if ( fields.Count < _fieldCount )
                    {
                        if ( _missingFieldAction == MissingFieldAction.ReplaceByEmpty )
                        {
                            while ( fields.Count < _fieldCount )
                                fields.Add( String.Empty );
                        }
                        else
                        {
                            malformed = true;
                        }
                    }
                }

                if ( malformed )
                {
                    OnParseError( fields.Count );
                    continue;
                }

                _fields = fields.ToArray();
                return true;
            }
        }

        public void Dispose()
        {
            if ( _reader != null )
            {
                _reader.Dispose();
                _reader = null;
            }
            _fields = null;
        }

        private void OnParseError( int fieldsRead )
        {
            EventHandler<ParseErrorEventArgs> handler = ParseError;
            if ( handler == null )
                throw new FormatException( "Malformed CSV record (" + fieldsRead + " fields read, "
                    + _fieldCount + " expected, or a quoted field is not closed properly)." );
            handler( this, new ParseErrorEventArgs() );
        }

        private void EnsureCurrentRecord()
        {
            if ( _fields == null )
                throw new InvalidOperationException( "There is no current record; call ReadNextRecord first." );
        }

        /// <summary>
        /// Reads the header record on first use. Without headers the field count is taken from the
        /// first record instead.
        /// </summary>
        private void EnsureInitialized()
        {
            if ( _initialized )
                return;
            if ( _reader == null )
                throw new ObjectDisposedException( GetType().Name );
            _initialized = true;

            if ( !_hasHeaders )
                return;

            bool malformed;
            List<string> headers = ReadRecord( out malformed );
            if ( malformed )
                throw new FormatException( "The CSV header record is malformed." );
            if ( headers == null )
            {
                _fieldCount = 0;
                return;
            }

            _headers = headers.ToArray();
            _fieldCount = _headers.Length;
            for ( int i = 0; i < _headers.Length; i++ )
            {
                if ( !_headerIndexes.ContainsKey( _headers[i] ) )
                    _headerIndexes.Add( _headers[i], i );
            }
        }

        /// <summary>
        /// Parses one record. Returns null at the end of the data. A malformed record sets
        /// malformed and is consumed up to its end so that reading can go on.
        /// </summary>
        private List<string> ReadRecord( out bool malformed )
        {
            if ( _reader == null )
                throw new ObjectDisposedException( GetType().Name );

            malformed = false;

            int c = Peek();
            while ( c == '\r' || c == '\n' )
            {
                Read();
                c = Peek();
            }
            if ( c == -1 )
                return null;

            List<string> fields = new List<string>();
            StringBuilder value = new StringBuilder();

            while ( true )
            {
                value.Length = 0;

                if ( Peek() == Quote )
                {
                    Read();
                    while ( true )
                    {
                        c = Read();
                        if ( c == -1 )
                        {
                            // The quoted field is never closed.
                            fields.Add( value.ToString() );
                            malformed = true;
                            return fields;
                        }
                        if ( c == Quote )
                        {
                            if ( Peek() == Quote )
                            {
                                Read();
                                value.Append( Quote );
                                continue;
                            }
                            break;
                        }
                        value.Append( (char) c );
                    }
                    fields.Add( value.ToString() );

                    c = Read();
                    if ( c == _delimiter )
                        continue;
                    if ( c == -1 || c == '\n' )
                        return fields;
                    if ( c == '\r' )
                    {
                        if ( Peek() == '\n' )
                            Read();
                        return fields;
                    }

                    // Text after the closing quote: drop the rest of the line.
                    malformed = true;
                    SkipToEndOfLine();
                    return fields;
                }

                while ( true )
                {
                    c = Read();
                    if ( c == -1 || c == '\r' || c == '\n' || c == _delimiter )
                        break;
                    value.Append( (char) c );
                }
                fields.Add( value.ToString() );

                if ( c == _delimiter )
                    continue;
                if ( c == '\r' && Peek() == '\n' )
                    Read();
                return fields;
            }
        }

        private void SkipToEndOfLine()
        {
            while ( true )
            {
                int c = Read();
                if ( c == -1 || c == '\n' )
                    return;
                if ( c == '\r' )
                {
                    if ( Peek() == '\n' )
                        Read();
                    return;
                }
            }
        }

        private int Peek()
        {
            if ( _bufferPosition >= _bufferLength && !FillBuffer() )
                return -1;
            return _buffer[_bufferPosition];
        }

        private int Read()
        {
            if ( _bufferPosition >= _bufferLength && !FillBuffer() )
                return -1;
            return _buffer[_bufferPosition++];
        }

        private bool FillBuffer()
        {
            _bufferLength = _reader.Read( _buffer, 0, _buffer.Length );
            _bufferPosition = 0;
            return _bufferLength > 0;
        }
    }
}
