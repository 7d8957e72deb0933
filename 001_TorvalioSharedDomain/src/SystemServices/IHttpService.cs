/*
 * Posts string data to a URL, optionally with a content type, returning text.
 */
namespace Torvalio.Shared.Domain.SystemServices
{
    public interface IHttpService
    {
        string PostData( string url, string data, string contentType );

        string PostData( string url, string data );
    }
}
