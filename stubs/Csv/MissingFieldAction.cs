// Stand-in for the LumenWorks CSV reader (LumenWorks.Framework.IO.Csv), which is not served here.
// Only the members the import code calls are present.
namespace LumenWorks.Framework.IO.Csv
{
    /// <summary>
    /// What the reader does with a record that has fewer fields than the header.
    /// </summary>
    public enum MissingFieldAction
    {
        /// <summary>The short record is a parse error.</summary>
        ParseError,

        /// <summary>The missing trailing fields read as empty strings.</summary>
        ReplaceByEmpty
    }
}
