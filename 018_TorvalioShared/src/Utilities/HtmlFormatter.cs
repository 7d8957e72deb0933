namespace Torvalio.Shared.Utilities
{
    public static class HtmlFormatter
    {
        /// <summary>
        /// Each line break becomes a "&lt;br /&gt;", so multi-line text keeps its lines in HTML.
        /// </summary>
        public static string ConvertNewLines( string text )
        {
            return ( text ?? "" ).Replace( "\r\n", "\n" ).Replace( "\r", "\n" ).Replace( "\n", "<br />" );
        }
    }
}
