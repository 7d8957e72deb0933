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
            // ContentLength counts characters, and the body is written as ASCII, one byte per
            // character, so the two only agree for ASCII data; non-ASCII characters are written as
            // '?'.
            httpRequest.ContentLength = data.Length;
            httpRequest.ContentType = contentType;

            // The writer must be disposed before GetResponse so the body is flushed and the
            // request stream closed.
            using( StreamWriter requestStream = new StreamWriter( httpRequest.GetRequestStream(), Encoding.ASCII ) )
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
