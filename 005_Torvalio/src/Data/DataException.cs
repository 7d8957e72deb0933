/*
 * Defines the data layer's exception type, with constructors that pass a message, and optionally
 * an inner exception, to ApplicationException.
 */
using System;

namespace Torvalio.Data
{
    public class DataException : ApplicationException
    {
        public DataException(String message)
            : base(message)
        {
            // Nothing extra
        }

        public DataException(String message, Exception innerException)
            : base(message, innerException)
        {
            // Nothing extra
        }
    }
}
