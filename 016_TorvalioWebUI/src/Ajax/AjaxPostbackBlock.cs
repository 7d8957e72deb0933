/*
 * Parses and rebuilds one Ajax postback block of the form "length|type|id|body|" found at a given
 * offset in a larger string. The constructor records the offset and runs ParseText, which reads
 * the three pipe-ended headers in turn and then takes the body by its declared length, so a body
 * may itself contain pipes. TextBlockLength then tells the caller how far to jump to the next
 * block. AppendTo and ToString write the same layout back out.
 */
using System;
using System.Text;

namespace Torvalio.WebUI.Ajax
{
    public class AjaxPostbackBlock
    {
        private string _originalText;
        private int _startIndex;
        private int _currentIndex;

        private int _bodyLength;
        private string _type;
        private string _id;
        private string _body;

        private int GetNextPipeIndex( int startIndex )
        {
            int index = _originalText.IndexOf( '|', startIndex );
            if ( index == -1 )
                throw new ApplicationException( "Invalid data format. Cannot find '|' symbol." );
            return index;
        }

        private string ExtractHeader()
        {
            return _originalText.Substring( _currentIndex, GetNextPipeIndex( _currentIndex ) - _currentIndex );
        }

        /// <summary>
        /// Moves past the next pipe to the start of the following header; the header it reads is
        /// not used by ParseText.
        /// </summary>
        private string EatHeader()
        {
            _currentIndex = GetNextPipeIndex( _currentIndex ) + 1;
            return ExtractHeader();
        }

        private string ExtractBody()
        {
            return _originalText.Substring( _currentIndex, _bodyLength );
        }

        private void EatBody()
        {
            // Jumps by the declared length, not by searching for a pipe, so pipes inside the body
            // are not mistaken for separators.
            _currentIndex = _currentIndex + _bodyLength + 1; // 1 character for the '|'
        }

        private Exception CreateInvalidBodyLengthException()
        {
            string text = String.Format( "Invalid body lenghth for Ajax postback data. Expected = {0}, Actual = {1}",
                _bodyLength, _body.Length );
            return new ApplicationException( text );
        }

        public int BodyLength
        {
            get
            {
                return _bodyLength;
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }

        }

        public string Body
        {
            get
            {
                return _body;
            }
            set
            {
                _body = value;
                _bodyLength = _body.Length;
            }
        }

        /// <summary>
        /// Example: for "5|upd|p1|hello|" at offset 0, parsing ends at index 15, so this returns
        /// 15.
        /// </summary>
        public int TextBlockLength
        {
            get
            {
                return _currentIndex - _startIndex;
            }
        }

        public AjaxPostbackBlock()
        {
        }

        public AjaxPostbackBlock( string text, int startIndex )
        {
            _originalText = text;
            _startIndex = startIndex;
            _currentIndex = startIndex;
            ParseText();
        }

        public void ParseText()
        {
            // Convert.ToInt32 throws if the first header is not a number.
            _bodyLength = Convert.ToInt32( ExtractHeader() );
            EatHeader();
            _type = ExtractHeader();
            EatHeader();
            _id = ExtractHeader();
            EatHeader();
            // Substring throws if fewer than _bodyLength characters remain after the id header.
            _body = ExtractBody();
            EatBody();

            if (_bodyLength != _body.Length)
                throw CreateInvalidBodyLengthException();

        }

        /// <summary>
        /// Writes BodyLength rather than a stored value, and the Body setter keeps that length in
        /// step, so the output can be parsed again.
        /// </summary>
        public void AppendTo( StringBuilder sb )
        {
            sb.Append( BodyLength );
            sb.Append( '|' );
            sb.Append( Type );
            sb.Append( '|' );
            sb.Append( ID );
            sb.Append( '|' );
            sb.Append( Body );
            sb.Append( '|' );
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            AppendTo( sb );
            return sb.ToString();
        }
    }
}
