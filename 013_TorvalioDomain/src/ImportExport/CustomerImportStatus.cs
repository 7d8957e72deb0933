using System;
using System.Collections;
using System.Net;
using System.Text;
using Torvalio.Shared.Utilities;

namespace Torvalio.Domain.ImportExport
{
    /// <summary>
    /// Collects import counts and per-category problem lists; the Build methods turn each non-empty
    /// list into an HTML message for the administrator.
    /// </summary>
    public class CustomerImportStatus
    {
        public enum ErrorStatus { Success, DoneWithErrors, Error, Fatal };

        public int ImportedCount;
        public int UpdatedCount;
        public int ErrorCount;
        public int SkippedCount;
        public string SkippedCustomerMessage;
        public ArrayList SkippedList;
        public ArrayList OtherErrorList;
        public ArrayList OtherErrorExceptionList;
        public string OtherError;
        public string CustomerNotFoundError;
        public ArrayList CustomerNotFoundErrorList;
        public string HeaderError;
        public ArrayList HeaderErrorList;
        public string FieldError;
        public ArrayList FieldErrorList;
        public string ShippingFieldError;
        public ArrayList ShippingFieldErrorList;

        public ErrorStatus Status
        {
            get
            {
                return _status;
            }
        }

        public string ErrorMessage
        {
            get
            {
                // Text from SetFatalError is returned even when ErrorCount is zero; otherwise
                // nothing is shown until at least one error has been counted.
                if (ErrorCount > 0 || _status == ErrorStatus.Fatal)
                    return _errorBuilder.ToString();
                else
                    return String.Empty;
            }
        }

        public CustomerImportStatus()
        {
            ImportedCount = 0;
            UpdatedCount = 0;
            ErrorCount = 0;
            SkippedCount = 0;
            SkippedCustomerMessage = String.Empty;
            SkippedList = new ArrayList();
            OtherErrorList = new ArrayList();
            OtherErrorExceptionList = new ArrayList();
            OtherError = String.Empty;
            CustomerNotFoundError = String.Empty;
            CustomerNotFoundErrorList = new ArrayList();
            HeaderError = String.Empty;
            HeaderErrorList = new ArrayList();
            FieldError = String.Empty;
            FieldErrorList = new ArrayList();
            ShippingFieldError = String.Empty;
            ShippingFieldErrorList = new ArrayList();
        }

        public void AddSuccess()
        {
            ImportedCount++;
        }
        public void UpdateSuccess()
        {
            UpdatedCount++;
        }
        public void Skip()
        {
            SkippedCount++;
        }
        public void AddError()
        {
            ErrorCount++;
        }

        public void AddOtherError( string lineNumber, Exception ex )
        {
            // OtherErrorList and OtherErrorExceptionList are appended together, so index i in one
            // matches index i in the other.
            OtherErrorList.Add( lineNumber );
            OtherErrorExceptionList.Add( ex );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddSkippedCustomer( string lineNumber )
        {
            SkippedList.Add( lineNumber );
            // Marks the run DoneWithErrors without touching ErrorCount, so a skip alone leaves
            // ErrorMessage empty.
            _status = ErrorStatus.DoneWithErrors;
        }

        public void AddCustomerNotFoundError( string lineNumber )
        {
            CustomerNotFoundErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void SetFatalError( string message )
        {
            // Replaces any previous builder contents; only the latest fatal message is kept.
            _errorBuilder = new StringBuilder( message );
            // Later calls that set DoneWithErrors or Error overwrite Fatal, because each Add
            // method assigns _status directly.
            _status = ErrorStatus.Fatal;
        }

        public void AddHeaderError( string headerName )
        {
            HeaderErrorList.Add( headerName );
            _status = ErrorStatus.Error;
            // Assigned rather than incremented, so any number of header errors leaves ErrorCount
            // at 1 and wipes out counts added earlier.
            ErrorCount = 1;
        }

        public void AddFieldError( string lineNumber )
        {
            FieldErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            // Sets ErrorCount to 1 instead of adding to it, so after this call the count no longer
            // reflects other errors already recorded.
            ErrorCount = 1;
        }

        public void AddShippingFieldError( string lineNumber )
        {
            ShippingFieldErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            ErrorCount = 1;
        }

        private string CreateOtherErrorDetails()
        {
            StringBuilder html = new StringBuilder();
            // Details are limited to the first five exceptions; with eight other errors, all eight
            // line numbers are listed but only five stack traces.
            for( int i = 0; ( i < 5 ) && ( i < OtherErrorExceptionList.Count ); i++ )
            {
                if( i > 0 )
                    html.Append( "<br/>----------<br/>" );
                Exception ex = (Exception) OtherErrorExceptionList[i];
                html.Append( "<br/>Message: " );
                // Exception text is HTML-encoded because the result is inserted into HTML markup.
                html.Append( WebUtility.HtmlEncode( ex.Message ) );
                html.Append( "<br/>Exception Type: " );
                html.Append( WebUtility.HtmlEncode( ex.GetType().ToString() ) );
                html.Append( "<br/>Stack Trace:<br/>" );
                // Encoding comes before newline conversion so that the inserted line breaks are
                // not themselves encoded.
                html.Append( HtmlFormatter.ConvertNewLines( WebUtility.HtmlEncode( ex.StackTrace ) ) );
            }
            return html.ToString();
        }

        public void BuildOtherError()
        {
            // An empty list leaves OtherError unchanged, which is String.Empty unless set
            // elsewhere.
            if( OtherErrorList.Count != 0 )
            {
                string[] messageArray = new string[OtherErrorList.Count];
                // CopyTo into a string array throws if any element is not a string; all Add
                // methods store strings.
                OtherErrorList.CopyTo( messageArray );
                OtherError = String.Format( "Other error(s) in the following line number(s) in your csv file:<br />{0}<br/>Details of the first few error(s):<br/>{1}", String.Join( ", ", messageArray ), CreateOtherErrorDetails() );
            }
        }

        public void BuildCustomerNotFoundError()
        {
            if( CustomerNotFoundErrorList.Count != 0 )
            {
                string[] messageArray = new string[CustomerNotFoundErrorList.Count];
                CustomerNotFoundErrorList.CopyTo( messageArray );
                CustomerNotFoundError = String.Format( "Customers do not exist.<br/>Please verify Customers of the following line number(s) in your csv file:<br />{0}<br/>", String.Join( ", ", messageArray ) );
            }
        }

        public void BuildHeaderError()
        {
            if( HeaderErrorList.Count != 0 )
            {
                string[] messageArray = new string[HeaderErrorList.Count];
                HeaderErrorList.CopyTo( messageArray );
                // Header names come from the CSV file and are encoded before going into HTML; line
                // numbers in the other messages are not encoded.
                for( int i = 0; i < messageArray.Length; i++ )
                    messageArray[i] = WebUtility.HtmlEncode( messageArray[i] );
                HeaderError = String.Format( "CSV header(s) are invalid.<br/>Please verify the following header(s) in your csv file:<br />{0}<br/>", String.Join( ", ", messageArray ) );
            }
        }

        public void BuildFieldError()
        {
            if( FieldErrorList.Count != 0 )
            {
                string[] messageArray = new string[FieldErrorList.Count];
                FieldErrorList.CopyTo( messageArray );
                FieldError = String.Format( "Some Customer fields are invalid.<br/>Please verify Customers of the following line number(s) in your csv file:<br />{0}<br/>", String.Join( ", ", messageArray ) );
            }
        }

        public void BuildShippingFieldError()
        {
            if( ShippingFieldErrorList.Count != 0 )
            {
                string[] messageArray = new string[ShippingFieldErrorList.Count];
                ShippingFieldErrorList.CopyTo( messageArray );
                ShippingFieldError = String.Format( "Some Shipping Address fields are invalid.<br/>Please verify Shipping Address of the following line number(s) in your csv file:<br />{0}<br/>", String.Join( ", ", messageArray ) );
            }
        }

        private ErrorStatus _status = ErrorStatus.Success;
        private StringBuilder _errorBuilder = new StringBuilder();
    }
}
