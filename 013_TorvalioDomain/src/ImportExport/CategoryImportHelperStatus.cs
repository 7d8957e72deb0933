/*
 * Collects the outcome of a category CSV import: counters for imported, updated, skipped and
 * failed rows, lists of failing line numbers per kind of error, and an overall status. The
 * importer calls the Add, Update and Skip methods row by row, then the Build methods turn each
 * non-empty list into an HTML message that names the line numbers. Status moves from Success to
 * DoneWithErrors when a line-numbered error is recorded, and to Fatal through SetFatalError. Once
 * Fatal, later row errors leave it unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Torvalio;
using Torvalio.Shared.Utilities;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.ImportExport
{
    public class CategoryImportHelperStatus
    {
        /// <summary>
        /// Fatal is set only by SetFatalError, and every Add method that takes a line number keeps
        /// it from being lowered back to DoneWithErrors.
        /// </summary>
        public enum ErrorStatus
        {
            Success,
            DoneWithErrors,
            Error,
            Fatal
        }

        /// <summary>
        /// Only SetFatalError writes text here, so the builder stays empty through any number of
        /// row errors.
        /// </summary>
        private StringBuilder _errorBuilder = new StringBuilder();
        private ErrorStatus _status = ErrorStatus.Success;
        /// <summary>
        /// Spliced into the field, root, parent and root-changed messages; for example, "Category"
        /// yields "Some Category fields are invalid."
        /// </summary>
        private string _tableName;

        public int ImportedCount;
        public int UpdatedCount;
        public int ErrorCount;
        public int SkippedCount;

        /// <summary>
        /// AddOtherError adds to this list and OtherErrorExceptionList together, so index i in both
        /// lists refers to the same row.
        /// </summary>
        public ArrayList OtherErrorList;
        public ArrayList OtherErrorExceptionList;
        public string OtherError;

        /// <summary>
        /// Each message string stays empty until its Build method runs with a non-empty list.
        /// </summary>
        public string FieldError;
        public ArrayList FieldErrorList;

        public string RootError;
        public ArrayList RootErrorList;

        public string ParentContainProductError;
        public ArrayList ParentContainProductErrorList;

        public string RootChangedError;
        public ArrayList RootChangedErrorList;

        public ErrorStatus Status
        {
            get
            {
                return _status;
            }
        }
        /// <summary>
        /// Returns the builder text when any error was counted or the status is Fatal. Because only
        /// SetFatalError fills the builder, a run with only row errors yields an empty string here,
        /// and its detail is in the Build message fields instead.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                if ( ErrorCount > 0 || _status == ErrorStatus.Fatal )
                    return _errorBuilder.ToString();

                return string.Empty;
            }
        }

        /// <summary>
        /// Every list and message starts non-null and empty, so the Build methods can test Count
        /// and callers can read the message fields directly.
        /// </summary>
        public CategoryImportHelperStatus( string tableName )
        {
            _tableName = tableName;
            ImportedCount = 0;
            UpdatedCount = 0;
            ErrorCount = 0;
            SkippedCount = 0;
            OtherErrorList = new ArrayList();
            OtherErrorExceptionList = new ArrayList();
            OtherError = string.Empty;
            FieldError = string.Empty;
            FieldErrorList = new ArrayList();
            RootError = string.Empty;
            RootErrorList = new ArrayList();
            ParentContainProductError = string.Empty;
            ParentContainProductErrorList = new ArrayList();
            RootChangedError = string.Empty;
            RootChangedErrorList = new ArrayList();

        }

        /// <summary>
        /// Formats at most the first five exceptions as HTML, giving the message, type and stack
        /// trace of each, separated by a dashed rule. With seven recorded exceptions only indexes 0
        /// to 4 appear, and with none it returns an empty string.
        /// </summary>
        private string CreateOtherErrorDetails()
        {
            StringBuilder errorBuilder = new StringBuilder();
            for ( int i = 0; i < 5 && i < OtherErrorExceptionList.Count; ++i )
            {
                if ( i > 0 )
                    errorBuilder.Append( "<br/>----------<br/>" );
                Exception ex = (Exception) OtherErrorExceptionList[i];
                errorBuilder.Append( "<br/>Message: " );
                errorBuilder.Append( ex.Message );
                errorBuilder.Append( "<br/>Exception Type: " );
                errorBuilder.Append( ex.GetType().ToString() );
                errorBuilder.Append( "<br/>Stack Trace:<br/>" );
                errorBuilder.Append( HtmlFormatter.ConvertNewLines( ex.StackTrace ) );
            }
            return errorBuilder.ToString();
        }
        public void AddSuccess()
        {
            ++ImportedCount;
        }
        public void UpdateSuccess()
        {
            ++UpdatedCount;
        }
        public void Skip()
        {
            ++SkippedCount;
        }
        public void AddError()
        {
            ++ErrorCount;
        }
        /// <summary>
        /// Stores the row's line number and its exception as a pair, marks the run DoneWithErrors
        /// unless it is already Fatal, and counts one error.
        /// </summary>
        public void AddOtherError( string lineNumber, Exception ex )
        {
            OtherErrorList.Add( lineNumber );
            OtherErrorExceptionList.Add( ex );
            if ( _status != ErrorStatus.Fatal ) _status = ErrorStatus.DoneWithErrors;
            AddError();
        }
        public void AddFieldError( string lineNumber )
        {
            FieldErrorList.Add( lineNumber );
            if ( _status != ErrorStatus.Fatal ) _status = ErrorStatus.DoneWithErrors;
            ErrorCount = 1;
        }
        /// <summary>
        /// Replaces rather than appends any earlier fatal text, so only the last message survives;
        /// counters and lists are left untouched.
        /// </summary>
        public void SetFatalError( string message )
        {
            _errorBuilder = new StringBuilder( message );
            _status = ErrorStatus.Fatal;
        }

        public void AddRootError( string lineNumber )
        {
            RootErrorList.Add( lineNumber );
            if ( _status != ErrorStatus.Fatal ) _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddParentContainProductError( string lineNumber )
        {
            ParentContainProductErrorList.Add( lineNumber );
            if ( _status != ErrorStatus.Fatal ) _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddRootChangedError( string lineNumber )
        {
            RootChangedErrorList.Add( lineNumber );
            if ( _status != ErrorStatus.Fatal ) _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        /// <summary>
        /// Joins the line numbers with commas, so "4" and "9" give "4, 9", then appends the
        /// exception details. CopyTo into a string array works because the Add methods only store
        /// string line numbers. An empty list leaves OtherError as it was.
        /// </summary>
        public void BuildOtherError()
        {
            if ( OtherErrorList.Count != 0 )
            {
                string[] tempArray = new string[OtherErrorList.Count];
                OtherErrorList.CopyTo( tempArray );

                OtherError = string.Format( "Other error(s) in the following line number(s) in your csv file:<br />{0}<br/>" +
                    "Details of the first few error(s):<br/>{1}", string.Join( ", ", tempArray ), CreateOtherErrorDetails() );
            }
        }
        public void BuildFieldError()
        {
            if ( FieldErrorList.Count != 0 )
            {
                string[] tempArray = new string[FieldErrorList.Count];
                FieldErrorList.CopyTo( tempArray );

                // The table name is concatenated into the template first, and the next statement
                // fills the {0} slot with the joined line numbers.
                FieldError = "Some " + _tableName + " fields are invalid.<br/>Please verify " + _tableName + " of the "
                        + "following line number(s) in your csv file:<br />{0}<br/>";

                FieldError = string.Format( FieldError, string.Join( ", ", tempArray ) );
            }
        }
        public void BuildRootError()
        {
            if ( RootErrorList.Count != 0 )
            {
                string[] tempArray = new string[RootErrorList.Count];
                RootErrorList.CopyTo( tempArray );

                // Same join as the other Build methods; only the wording and the list differ.
                RootError = string.Format( "Some RootID are invalid.<br/>"
                    + "Please verify Root " + _tableName + " IDs of the following line number(s) in your csv file:<br />{0}<br/>", string.Join( ", ", tempArray ) );

            }
        }

        public void BuildParentContainProductError()
        {
            if ( ParentContainProductErrorList.Count != 0 )
            {
                string[] tempArray = new string[ParentContainProductErrorList.Count];
                ParentContainProductErrorList.CopyTo( tempArray );

                ParentContainProductError = "Some Parent " + _tableName + " are contain Product.<br/>"
                    + "Please verify Parent " + _tableName + " of the following line number(s) in your csv file:<br />{0}<br/>";

                ParentContainProductError = string.Format( ParentContainProductError, string.Join( ", ", tempArray ) );
            }
        }

        public void BuildRootChangedError()
        {
            if ( RootChangedErrorList.Count != 0 )
            {
                string[] tempArray = new string[RootChangedErrorList.Count];
                RootChangedErrorList.CopyTo( tempArray );

                // Lists rows whose root ID differs from that of an already existing record, as
                // reported through AddRootChangedError.
                RootChangedError = "Cannot change Root " + _tableName + " of the existing Category.<br/>"
                    + "Please verify Root " + _tableName + " IDs of the following line number(s) in your csv file:<br />{0}<br/>";

                RootChangedError = string.Format( RootChangedError, string.Join( ", ", tempArray ) );
            }
        }
    }
}
