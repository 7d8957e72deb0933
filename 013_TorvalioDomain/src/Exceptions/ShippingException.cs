/*
 * Domain exception for shipping errors, built from a message only.
 */
namespace Torvalio.Domain.Exceptions
{
    public class ShippingException : DomainException
    {
        public ShippingException( string message )
            : base( message )
        { }
    }
}
