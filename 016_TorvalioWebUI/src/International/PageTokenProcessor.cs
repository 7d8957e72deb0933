/*
 * Copies a string to a new builder, replacing each language token written as "[$name]" or
 * URL-encoded as "%5B$name%5D" with text from the LanguageTokenRule. Process alternates between
 * copying plain text up to the next token start and handling the token found there.
 * IsTokenStartMarker records which marker pair matched in _currentStartMarker and
 * _currentEndMarker, and ExtractToken and ReplaceToken read that pair afterwards. A token whose
 * text the rule cannot supply keeps its characters in the output.
 */
using System;
using System.Text;
using Torvalio;

namespace Torvalio.WebUI.International
{
    public class PageTokenProcessor
    {
        private const string TokenStartMarker = "[";
        private const string TokenEndMarker = "]";
        private const string TokenStartMarkerLong = "%5B";
        private const string TokenEndMarkerLong = "%5D";
        /// <summary>
        /// The '$' must directly follow the start marker, so "[name]" is plain text and not a
        /// token.
        /// </summary>
        private const char TokenLiteralMarker = '$';

        private LanguageTokenRule _rule;

        private string _source;
        /// <summary>
        /// _source and _output are reset by each Process call, so they hold only the state of the
        /// current run.
        /// </summary>
        private StringBuilder _output;

        private string _currentStartMarker;
        private string _currentEndMarker;

        public PageTokenProcessor( LanguageTokenRule rule )
        {
            _rule = rule;
        }

        private bool IsTokenStartMarker( int index )
        {
            // The strict "<" ensures a character exists after the marker for the '$' test. For
            // example, a lone "[" at the end is not a start.
            if ( ( index + TokenStartMarker.Length < _source.Length && _source.Substring( index, TokenStartMarker.Length ) == TokenStartMarker ) ||
                 ( index + TokenStartMarkerLong.Length < _source.Length && _source.Substring( index, TokenStartMarkerLong.Length ) == TokenStartMarkerLong ) )
            {
                // This sets the marker pair even when no '$' follows. The pair stays in effect for
                // the ExtractToken call that handles this index.
                if ( _source.Substring( index, TokenStartMarker.Length ) == TokenStartMarker )
                {
                    _currentStartMarker = TokenStartMarker;
                    _currentEndMarker = TokenEndMarker;
                }
                else
                {
                    _currentStartMarker = TokenStartMarkerLong;
                    _currentEndMarker = TokenEndMarkerLong;
                }

                if ( _source[ index + _currentStartMarker.Length ] == TokenLiteralMarker )
                    return true;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }

        private int GetNonTokenTextLength( int index )
        {
            int result = index;
            while ( result < _source.Length && !IsTokenStartMarker( result ) )
            {
                result++;
            }
            return result - index;
        }

        private string ExtractToken( int index, out int length )
        {
            length = 0;

            // The shortest possible token is start marker, '$' and end marker, for example "[$]"
            // with 3 characters. Anything shorter from this index cannot be a token.
            if ( index + _currentStartMarker.Length + _currentEndMarker.Length + 1 > _source.Length )
                return null;

            if ( ( _source.Substring( index, TokenStartMarker.Length ) == TokenStartMarker &&
                   _source[index + 1] == TokenLiteralMarker ) ||
                 ( _source.Substring( index, TokenStartMarkerLong.Length ) == TokenStartMarkerLong &&
                   _source[index + TokenStartMarkerLong.Length] == TokenLiteralMarker ) )
            {
                // The search starts after the '$', so the first end marker after it closes the
                // token, and tokens do not nest.
                int tokenEnd = _source.IndexOf( _currentEndMarker, index + _currentStartMarker.Length + 1 );
                if ( tokenEnd == -1 )
                    return null;

                // length spans the whole token including both markers. For "[$Hello]" at index 0,
                // tokenEnd is 7, length is 8 and the name is Substring(2, 5), "Hello". Trim turns
                // "[$ Hello ]" into the same name.
                length = tokenEnd - index + _currentEndMarker.Length;

                return _source.Substring( index + _currentStartMarker.Length + 1, tokenEnd - index - _currentStartMarker.Length - 1 ).Trim();
            }
            else
            {
                return null;
            }
        }

        private string GetReplacementText( string token )
        {
            return _rule.GetReplacementText( token );
        }

        private int EatNonTokenText( int index )
        {
            int count = GetNonTokenTextLength( index );
            _output.Append( _source, index, count );

            return index + count;
        }

        private int ReplaceToken( int index )
        {
            int nonTokenLength;
            string replacement = null;

            string token = ExtractToken( index, out nonTokenLength );
            if ( token != null )
                replacement = GetReplacementText( token );

            if ( token == null || replacement == null )
            {
                // Only the start marker and '$' are copied here (2 or 4 characters). The name and
                // end marker then pass through as plain text on the next EatNonTokenText call. An
                // empty replacement is not null, so it removes the token.
                nonTokenLength = _currentStartMarker.Length + 1;
                _output.Append( _source, index, nonTokenLength );
            }
            else
            {
                _output.Append( replacement );
            }

            // Every path advances by at least 2 characters, so the loop in Process always moves
            // forward.
            return index + nonTokenLength;
        }

        /// <summary>
        /// Go through source string, replace language token with localized value
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public StringBuilder Process( string source )
        {
            _source = source;
            _output = new StringBuilder();
            int i = 0;

            while ( i < _source.Length )
            {
                i = EatNonTokenText( i );
                // EatNonTokenText may consume the rest of the string, and ReplaceToken must not
                // run past the end.
                if ( i < _source.Length )
                    i = ReplaceToken( i );
            }

            return _output;
        }
    }
}
