// Stand-in for the LumenWorks CSV reader (LumenWorks.Framework.IO.Csv), which is not served here.
// Only the members the import code calls are present.
using System;

namespace LumenWorks.Framework.IO.Csv
{
    /// <summary>
    /// Passed to CsvReader.ParseError when a record is malformed. The record is skipped and
    /// reading goes on with the next one.
    /// </summary>
    public class ParseErrorEventArgs : EventArgs
    {
    }
}
