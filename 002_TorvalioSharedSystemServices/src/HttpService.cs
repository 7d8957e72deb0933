using System.IO;
using System.Net;
using System.Text;
using Torvalio.Shared.Domain.SystemServices;

namespace Torvalio.Shared.SystemServices
{
    public class HttpService : IHttpService
    {
        #region IHttpService

        /// <summary>
        /// Posts a <see cref="string"/> data to the specified url.
        /// </summary>
        /// <param name="url">The url to be posted to.</param>
        /// <param name="data">The data to be posted.</param>
        /// <returns>Response from the specified url.</returns>
        public string PostData( string url, string data, string contentType )
        {
            string returnValue = "";
            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create( url );
            httpRequest.Method = "POST";
            // ContentLength counts the bytes of the body, which is written as UTF-8 without a
            // byte order mark.
            httpRequest.ContentLength = Encoding.UTF8.GetByteCount( data );
            httpRequest.ContentType = contentType;

            // The writer must be disposed before GetResponse so the body is flushed and the
            // request stream closed.
            using( StreamWriter requestStream = new StreamWriter( httpRequest.GetRequestStream(), new UTF8Encoding( false ) ) )
            {
                requestStream.Write( data );
            }
            // Non-success status codes make GetResponse throw WebException. The response object
            // itself is never disposed.
            HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();

            using( StreamReader responseStream = new StreamReader( httpResponse.GetResponseStream() ) )
            {
                returnValue = responseStream.ReadToEnd();
            }
            return returnValue;
        }

        /// <summary>
        /// Posts a <see cref="string"/> data to the specified url.
        /// </summary>
        /// <param name="url">The url to be posted to.</param>
        /// <param name="data">The data to be posted.</param>
        /// <returns>Response from the specified url.</returns>
        public string PostData( string url, string data )
        {

            // Defaults to the HTML form content type.
            return this.PostData( url, data, "application/x-www-form-urlencoded" );

        }

        #endregion

    }
}
