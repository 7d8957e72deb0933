using System;
using System.Collections.Generic;
using System.Text;

namespace Torvalio.WebUI.Ajax
{
    /// <summary>
    /// Holds the raw text of an ASP.NET AJAX partial-page update response and the blocks parsed
    /// from it; parsing happens in the constructor, so a malformed response throws there.
    /// </summary>
    public class AjaxPostbackData
    {
        private string _originalText;

        private List<AjaxPostbackBlock> _blocks;

        private void SplitAjaxUpdateContent( string text, out string header,
            out string body, out string other )
        {
            header = string.Empty;
            body = string.Empty;
            other = string.Empty;           

            int headerEndIndex = FindHeaderEndIndex( text );

            header = text.Substring( 0, headerEndIndex );
            
            // The first header field is the body length, so a header "5|updatePanel|uxPanel|"
            // gives a body of 5 characters; a non-numeric field throws FormatException.
            int bodyLength = Convert.ToInt32( header.Split( '|' )[0] );
            body = text.Substring( headerEndIndex, bodyLength );
            other = text.Substring( headerEndIndex + bodyLength );
        }

        /// <summary>
        /// Returns the index just past the third '|', or -1 when fewer than three are present, so
        /// the header is the first three pipe-delimited fields.
        /// </summary>
        private static int FindHeaderEndIndex( string text )
        {          
            int headerEndIndex = 0;
            int idx = 0;
            while( idx < 3 )
            {
                headerEndIndex = text.IndexOf( '|', headerEndIndex );

                if( headerEndIndex == -1 )
                    return -1;

                ++headerEndIndex;
                ++idx;    
            }
            return headerEndIndex;
        }
 
        private void ParseTextData()
        {
            _blocks = new List<AjaxPostbackBlock>();
            int idx = 0;
            // Each block reports how much text it consumed, and the loop continues until the text
            // is used up; empty text yields an empty block list.
            while( idx < _originalText.Length )
            {
                AjaxPostbackBlock block = new AjaxPostbackBlock( _originalText, idx );
                _blocks.Add( block );
                idx += block.TextBlockLength;
            }
        }

        public List<AjaxPostbackBlock> Blocks
        {
            get { return _blocks; }
        }

        public AjaxPostbackData( string ajaxPostback )
        {
            _originalText = ajaxPostback;
            ParseTextData();
        }

        /// <summary>
        /// Any exception during parsing is swallowed here, leaving ajaxData null and returning
        /// false.
        /// </summary>
        public static bool TryParse( string text, out AjaxPostbackData ajaxData )
        {
            try
            {
                ajaxData = new AjaxPostbackData( text );
                return true;
            }
            catch
            {
                ajaxData = null;
                return false;
            }
        }

        /// <summary>
        /// Only checks that three separators exist; it does not check that the lengths are
        /// consistent.
        /// </summary>
        public static bool IsValidData( string text )
        {
            return FindHeaderEndIndex( text ) >= 0;
        }

        public override string ToString()
        {            
            StringBuilder sb = new StringBuilder();
            foreach( AjaxPostbackBlock block in Blocks )
                block.AppendTo( sb );

            return sb.ToString();            
        }
    }
}
