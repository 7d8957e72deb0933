/*
 * Domain exception for configuration problems, carrying only a message.
 */
namespace Torvalio.Domain.Exceptions
{
    public class ConfigurationException : DomainException
    {
        public ConfigurationException( string message )
            : base( message )
        { }
    }
}
