// Stand-in for the eBay SDK (eBay.Service.*), which talks to eBay's servers and can't be had here.
// The SDK's context, credential, call base, exception and time filter. Nothing here opens a
// connection: the calls work on the stand-in's in-process store (EBayStandInStore).
using System;
using eBay.Service.Core.Soap;
using eBay.Service.StandIn;

namespace eBay.Service.Core.Sdk
{
    public class ApiCredential
    {
        public string eBayToken { get; set; }
    }

    /// <summary>
    /// Where and as whom calls are made. The stand-in only checks that a token is given; the
    /// server URL and site are kept as set.
    /// </summary>
    public class ApiContext
    {
        public string SoapApiServerUrl { get; set; }
        public ApiCredential ApiCredential { get; set; }
        public SiteCodeType Site { get; set; } = SiteCodeType.US;
    }

    public class TimeFilter
    {
        public DateTime TimeFrom { get; set; }
        public DateTime TimeTo { get; set; }

        public TimeFilter()
        {
        }

        public TimeFilter( DateTime timeFrom, DateTime timeTo )
        {
            TimeFrom = timeFrom;
            TimeTo = timeTo;
        }
    }

    /// <summary>
    /// Thrown by a call whose response is a failure; Errors holds the response's errors.
    /// </summary>
    public class ApiException : Exception
    {
        private ErrorTypeCollection _errors;

        public ApiException( string message, ErrorTypeCollection errors )
            : base( message )
        {
            _errors = errors;
        }

        public ErrorTypeCollection Errors
        {
            get { return _errors; }
        }
    }

    /// <summary>
    /// Base of every call. Each request starts by clearing what the previous one left; a request
    /// that fails leaves HasError, ApiException and a Failure AbstractResponse behind, and throws.
    /// </summary>
    public abstract class ApiCall
    {
        private ApiContext _apiContext;
        private AbstractResponseType _abstractResponse;
        private ApiException _apiException;
        private bool _hasError;

        protected ApiCall()
        {
        }

        protected ApiCall( ApiContext apiContext )
        {
            _apiContext = apiContext;
        }

        public ApiContext ApiContext
        {
            get { return _apiContext; }
            set { _apiContext = value; }
        }

        public DetailLevelCodeTypeCollection DetailLevelList { get; set; }

        public AbstractResponseType AbstractResponse
        {
            get { return _abstractResponse; }
        }

        public ApiException ApiException
        {
            get { return _apiException; }
        }

        public bool HasError
        {
            get { return _hasError; }
        }

        /// <summary>
        /// The stand-in answers with errors or success, never with warnings.
        /// </summary>
        public bool HasWarning
        {
            get { return false; }
        }

        /// <summary>
        /// Clears the previous request's outcome and returns the request's error list, holding the
        /// error eBay gives when no token is given.
        /// </summary>
        protected ErrorTypeCollection BeginRequest()
        {
            _abstractResponse = null;
            _apiException = null;
            _hasError = false;

            ErrorTypeCollection errors = new ErrorTypeCollection();
            if ( _apiContext == null || _apiContext.ApiCredential == null ||
                 string.IsNullOrEmpty( _apiContext.ApiCredential.eBayToken ) )
            {
                EBayStandInStore.AddError( errors, "InvalidToken", "Auth token is invalid.",
                    "Validation of the authentication token in API request failed." );
            }
            return errors;
        }

        /// <summary>
        /// Completes the response: Success when there are no errors; otherwise Failure with the
        /// errors and their short messages as Message, recorded as ApiException and thrown.
        /// </summary>
        protected void EndRequest( AbstractResponseType response, ErrorTypeCollection errors )
        {
            response.Timestamp = DateTime.Now;
            _abstractResponse = response;

            if ( errors.Count == 0 )
            {
                response.Ack = AckCodeType.Success;
                return;
            }

            string message = string.Empty;
            foreach ( ErrorType error in errors )
            {
                if ( message.Length > 0 )
                    message += " ";
                message += error.ShortMessage;
            }

            response.Ack = AckCodeType.Failure;
            response.Errors = errors;
            response.Message = message;
            _hasError = true;
            _apiException = new ApiException( message, errors );
            throw _apiException;
        }
    }
}
