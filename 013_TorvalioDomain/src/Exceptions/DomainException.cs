/*
 * Base of the domain exceptions, derived from ApplicationException, with constructors for a
 * message alone or for a message and an inner exception.
 */
using System;

namespace Torvalio.Domain.Exceptions
{
    public class DomainException : ApplicationException
    {
        public DomainException( string message )
            : base( message )
        { }

        public DomainException( string message, Exception innerException )
            : base( message, innerException )
        { }
    }
}
