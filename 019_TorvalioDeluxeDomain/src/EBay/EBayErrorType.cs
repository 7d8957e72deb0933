using System;

namespace Torvalio.Deluxe.Domain.EBay
{
    /// <summary>
    /// One error eBay answered a call with.
    /// </summary>
    public class EBayErrorType
    {
        /// <summary>
        /// All three texts start empty rather than null, so a partly filled error never yields null
        /// text.
        /// </summary>
        private string _errorCode = string.Empty;
        private string _errorShortMessage = string.Empty;
        private string _errorLongMessage = string.Empty;

        public string ErrorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }

        public string ErrorShortMessage
        {
            get { return _errorShortMessage; }
            set { _errorShortMessage = value; }
        }

        public string ErrorLongMessage
        {
            get { return _errorLongMessage; }
            set { _errorLongMessage = value; }
        }
    }
}
