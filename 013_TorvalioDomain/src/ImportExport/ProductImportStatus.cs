/*
 * Collects the outcome of a product CSV import: a count of imported rows, a count of errors, an
 * overall status, and, for each kind of problem, a list of the row identifiers where it happened.
 * The importer calls AddSuccess for each good row and one of the Add...Error methods for each
 * problem. Each of those appends to its own list, sets the status to DoneWithErrors and raises
 * ErrorCount through AddError. SetFatalError sets the status to Fatal and replaces the text that
 * ErrorMessage returns. After the rows are processed, each Build...Error method turns its list
 * into an HTML-formatted message in the paired string field, so a Build call only includes the Add
 * calls made before it.
 */
using System.Collections;
using System.Text;
using Torvalio.Shared.Utilities;

namespace Torvalio.Domain.ImportExport
{
    /// <summary>
    /// Holds mutable state with no locking, so all Add, Set and Build calls for one import are
    /// expected on one instance in sequence.
    /// </summary>
    public class ProductImportStatus
    {
        /// <summary>
        /// Success holds until the first recorded row error; every Add...Error method and
        /// AddOtherError set DoneWithErrors, and only SetFatalError sets Fatal.
        /// </summary>
        public enum ErrorStatus { Success, DoneWithErrors, Fatal };

        /// <summary>
        /// Each kind of problem has a list of row identifiers and a message string; its Add method
        /// fills the list, and only its Build method writes the string, which stays unchanged while
        /// the list is empty.
        /// </summary>
        public string ProductNameError;
        public ArrayList ProductNameErrorList;
        public string RelatedProductError;
        /// <summary>
        /// Raised only by AddSuccess and never checked against ErrorCount, so a row the caller
        /// reports as both imported and failed counts in both totals.
        /// </summary>
        public int ImportedCount;
        /// <summary>
        /// Raised once per Add...Error call through AddError, so a single row with two problems
        /// adds two, and ErrorMessage is non-empty as soon as this is above zero.
        /// </summary>
        public int ErrorCount;
        public ArrayList RelatedErrorList;
        public string CategoryError;
        public ArrayList CategoryErrorList;
        public string DepartmentError;
        public ArrayList DepartmentErrorList;
        public ArrayList ImageUploadErrorList;
        /// <summary>
        /// Not assigned in the constructor, so it stays null rather than empty unless
        /// BuildImageUploadError finds entries.
        /// </summary>
        public string ImageUploadError;
        public ArrayList OtherErrorList;
        /// <summary>
        /// Parallel to OtherErrorList: AddOtherError adds to both in the same call, so index i of
        /// each describes the same failure.
        /// </summary>
        public ArrayList OtherErrorExceptionList;
        /// <summary>
        /// Not assigned in the constructor, so it stays null rather than empty unless
        /// BuildOtherError finds entries.
        /// </summary>
        public string OtherError;
        public string UseOptionError;
        public ArrayList UseOptionErrorList;
        public string ImageProcessError;
        /// <summary>
        /// Holds image file names rather than line numbers, as AddImageProcessError passes them.
        /// </summary>
        public ArrayList ImageProcessErrorList;
        public ArrayList RecurringGiftDownloadErrorList;
        public string RecurringGiftDownloadError;
        public ArrayList RecurringIntervalCyclesErrorList;
        public string RecurringIntervalCyclesError;
        public ArrayList RecurringIntervalUnitErrorList;
        public string RecurringIntervalUnitError;
        public ArrayList TaxClassErrorList;
        public string TaxClassError;
        public ArrayList SKUImportedErrorList;
        public string SKUImportedError;
        public ArrayList MinMaxQuantityErrorList;
        public string MinMaxQuantityError;
        public ArrayList SpecificationItemErrorList;
        public string SpecificationItemError;
        public ArrayList ProductSKUErrorList;
        public string ProductSKUError;
        public string ProductKitGroupError;
        public ArrayList ProductKitGroupErrorList;
        public string InventoryAndStockError;
        public ArrayList InventoryAndStockErrorList;
        public string ProductKitQuantityError;
        public ArrayList ProductKitQuantityErrorList;

        /// <summary>
        /// Read back only through ErrorMessage; only this initializer and SetFatalError assign it,
        /// so its text is either this header or the fatal message.
        /// </summary>
        private StringBuilder _errorBuilder = new StringBuilder( "Error(s) sku in the following row(s) of the CSV file:\n" );

        /// <summary>
        /// Changed only by the Add...Error methods, AddOtherError and SetFatalError, and exposed
        /// read-only through Status.
        /// </summary>
        private ErrorStatus _status = ErrorStatus.Success;

        /// <summary>
        /// Creates every list so the Add methods can append without null checks; ImageUploadError
        /// and OtherError are the only message strings left unassigned here.
        /// </summary>
        public ProductImportStatus()
        {
            ImportedCount = 0;
            ErrorCount = 0;
            ProductNameError = string.Empty;
            ProductNameErrorList = new ArrayList();
            RelatedProductError = string.Empty;
            RelatedErrorList = new ArrayList();
            CategoryError = string.Empty;
            CategoryErrorList = new ArrayList();
            DepartmentError = string.Empty;
            DepartmentErrorList = new ArrayList();
            ImageUploadErrorList = new ArrayList();
            OtherErrorList = new ArrayList();
            OtherErrorExceptionList = new ArrayList();
            UseOptionError = string.Empty;
            UseOptionErrorList = new ArrayList();
            ImageProcessError = string.Empty;
            ImageProcessErrorList = new ArrayList();
            RecurringGiftDownloadError = string.Empty;
            RecurringGiftDownloadErrorList = new ArrayList();
            RecurringIntervalCyclesError = string.Empty;
            RecurringIntervalCyclesErrorList = new ArrayList();
            RecurringIntervalUnitError = string.Empty;
            RecurringIntervalUnitErrorList = new ArrayList();
            TaxClassErrorList = new ArrayList();
            TaxClassError = string.Empty;
            SKUImportedErrorList = new ArrayList();
            SKUImportedError = string.Empty;
            MinMaxQuantityErrorList = new ArrayList();
            MinMaxQuantityError = string.Empty;
            SpecificationItemErrorList = new ArrayList();
            SpecificationItemError = string.Empty;
            ProductSKUErrorList = new ArrayList();
            ProductSKUError = string.Empty;
            ProductKitGroupError = string.Empty;
            ProductKitGroupErrorList = new ArrayList();
            InventoryAndStockError = string.Empty;
            InventoryAndStockErrorList = new ArrayList();
            ProductKitQuantityError = string.Empty;
            ProductKitQuantityErrorList = new ArrayList();
        }

        /// <summary>
        /// Read-only; callers change it only by recording errors or by SetFatalError.
        /// </summary>
        public ErrorStatus Status
        {
            get { return _status; }
        }

        public string ErrorMessage
        {
            get
            {
                // Example: two row errors give ErrorCount 2 and return the header text; a fatal
                // import with no row errors still returns the fatal message; a run with no errors
                // returns an empty string.
                if (ErrorCount > 0 || _status == ErrorStatus.Fatal)
                    return _errorBuilder.ToString();
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Pattern shared by every Add...Error method: record the identifier, set DoneWithErrors,
        /// then count it. Duplicates are kept, so a line reported twice appears twice in the built
        /// message. The status is assigned rather than raised, so calling this after SetFatalError
        /// turns Fatal back into DoneWithErrors.
        /// </summary>
        public void AddProductNameError( string lineNumber )
        {
            ProductNameErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddSKUImportedError( string lineNumber )
        {
            SKUImportedErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddImageUploadError( string lineNumber )
        {
            ImageUploadErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddRelatedProductError( string lineNumber )
        {
            RelatedErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddCategoryError( string lineNumber )
        {
            CategoryErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddDepartmentError( string lineNumber )
        {
            DepartmentErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddUseOptionError( string lineNumber )
        {
            UseOptionErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        /// <summary>
        /// Takes a file name, not a line number; the list is joined as is by
        /// BuildImageProcessError.
        /// </summary>
        public void AddImageProcessError( string fileName )
        {
            ImageProcessErrorList.Add( fileName );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddRecurringGiftDownloadError( string lineNumber )
        {
            RecurringGiftDownloadErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddRecurringIntervalCyclesError( string lineNumber )
        {
            RecurringIntervalCyclesErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddRecurringIntervalUnitError( string lineNumber )
        {
            RecurringIntervalUnitErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddTaxClassError( string lineNumber )
        {
            TaxClassErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddMinMaxQuantityError( string lineNumber )
        {
            MinMaxQuantityErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddSpecificationItemError( string lineNumber )
        {
            SpecificationItemErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddProductSKUError( string lineNumber )
        {
            ProductSKUErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddProductKitGroupError( string lineNumber )
        {
            ProductKitGroupErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddInventoryAndStockError( string lineNumber )
        {
            InventoryAndStockErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        public void AddProductKitQuantityError( string lineNumber )
        {
            ProductKitQuantityErrorList.Add( lineNumber );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        /// <summary>
        /// Only counts; no identifier is stored for successful rows.
        /// </summary>
        public void AddSuccess()
        {
            ImportedCount++;
        }

        /// <summary>
        /// Public and only increments the count: called directly it records no identifier and
        /// leaves the status alone, so ErrorMessage can return text while Status is still Success.
        /// </summary>
        public void AddError()
        {
            ErrorCount++;
        }

        /// <summary>
        /// The line number goes to OtherErrorList for the summary, and the exception goes to
        /// OtherErrorExceptionList, which CreateOtherErrorDetails reads for message, type and stack
        /// trace.
        /// </summary>
        public void AddOtherError( string lineNumber, System.Exception ex )
        {
            OtherErrorList.Add( lineNumber );
            OtherErrorExceptionList.Add( ex );
            _status = ErrorStatus.DoneWithErrors;
            AddError();
        }

        /// <summary>
        /// Replaces the builder rather than appending to it and leaves ErrorCount alone, so
        /// ErrorMessage returns exactly the given message.
        /// </summary>
        public void SetFatalError( string message )
        {
            _errorBuilder = new StringBuilder( message );
            _status = ErrorStatus.Fatal;
        }

        /// <summary>
        /// Builds the HTML details block for BuildOtherError from the stored exceptions, not from
        /// the line numbers.
        /// </summary>
        private string CreateOtherErrorDetails()
        {
            StringBuilder sB = new StringBuilder();
            // Stops at five exceptions or the list length, whichever is smaller; with seven
            // recorded, indices 0 to 4 are written and the other two appear only as line numbers
            // in the summary.
            for (int i = 0; i < 5 && i < OtherErrorExceptionList.Count; i++)
            {
                // A separator is written before every entry but the first, so five entries get
                // four separators.
                if (i > 0)
                    sB.Append( "<br/>----------<br/>" );
                // The cast expects every entry to be an Exception, as AddOtherError stores.
                System.Exception ex = (System.Exception)OtherErrorExceptionList[i];

                sB.Append( "<br/>Message: " );
                sB.Append( ex.Message );
                sB.Append( "<br/>Exception Type: " );
                sB.Append( ex.GetType().ToString() );
                sB.Append( "<br/>Stack Trace:<br/>" );
                // The stack trace passes through HtmlFormatter.ConvertNewLines because the result
                // is shown as HTML, where the other parts use br tags.
                sB.Append( HtmlFormatter.ConvertNewLines( ex.StackTrace ) );
            }
            return sB.ToString();
        }

        /// <summary>
        /// Leaves OtherError as it was when no other errors were recorded, which after construction
        /// is null.
        /// </summary>
        public void BuildOtherError()
        {
            if (OtherErrorList.Count != 0)
            {
                // Copying into a string array lets string.Join produce, for entries 3, 8 and 15,
                // the text "3, 8, 15"; every entry must be a string, as the Add methods supply.
                string[] stringArray = new string[OtherErrorList.Count];
                OtherErrorList.CopyTo( stringArray );

                // Argument {0} is the joined line numbers and {1} is the exception details for at
                // most the first five failures.
                OtherError = string.Format(
                    "Other error(s) in the following line number(s) in your csv file:<br />{0}<br/><br/>Details of the first few error(s):<br/>{1}",
                    string.Join( ", ", stringArray ),
                    CreateOtherErrorDetails() );
            }
        }

        /// <summary>
        /// Same pattern for every Build...Error below: an empty list leaves the message as it was;
        /// otherwise the message is rebuilt from the whole list, so calling it twice gives the same
        /// text and later Add calls appear only after another Build.
        /// </summary>
        public void BuildProductNameError()
        {
            if (ProductNameErrorList.Count != 0)
            {
                string[] stringArray = new string[ProductNameErrorList.Count];
                ProductNameErrorList.CopyTo( stringArray );
                ProductNameError =
                "Error(s) in product name field:<br/>" +
                "Invalid Product Name for the following line number(s) in your csv file:<br/>" +
                string.Join( ", ", stringArray );
            }
        }

        public void BuildRelatedProductError()
        {
            if (RelatedErrorList.Count != 0)
            {
                string[] stringArray = new string[RelatedErrorList.Count];
                RelatedErrorList.CopyTo( stringArray );
                RelatedProductError =
                "Error(s) in related products field:<br/>" +
                "Invalid RelatedProducts for the following line number(s) in your csv file:<br/>" +
                string.Join( ", ", stringArray );
            }
        }

        /// <summary>
        /// Reports rows whose SKU was already imported, as recorded through AddSKUImportedError.
        /// </summary>
        public void BuildSKUImportedError()
        {
            if (SKUImportedErrorList.Count != 0)
            {
                string[] stringArray = new string[SKUImportedErrorList.Count];
                SKUImportedErrorList.CopyTo( stringArray );
                SKUImportedError =
                "Error(s) in SKU field:<br />" +
                "Same SKU Product imported for the following line number(s) in your csv file:<br />" +
                string.Join( ", ", stringArray );
            }
        }

        public void BuildCategoryError()
        {
            if (CategoryErrorList.Count != 0)
            {
                string[] stringArray = new string[CategoryErrorList.Count];
                CategoryErrorList.CopyTo( stringArray );
                CategoryError =
                "Error(s) in category field:<br />" +
                "Invalid category not exists for the following line number(s) in your csv file:<br />" +
                string.Join( ", ", stringArray );
            }
        }

        public void BuildDepartmentError()
        {
            if (DepartmentErrorList.Count != 0)
            {
                string[] stringArray = new string[DepartmentErrorList.Count];
                DepartmentErrorList.CopyTo( stringArray );
                DepartmentError =
                "Error(s) in department field:<br />" +
                "Invalid department not exists for the following line number(s) in your csv file:<br />" +
                string.Join( ", ", stringArray );
            }
        }

        /// <summary>
        /// ImageUploadError stays null when this list is empty, unlike most messages, which start
        /// empty.
        /// </summary>
        public void BuildImageUploadError()
        {
            if (ImageUploadErrorList.Count != 0)
            {
                string[] stringArray = new string[ImageUploadErrorList.Count];
                ImageUploadErrorList.CopyTo( stringArray );
                ImageUploadError =
                "Error(s) in image field:<br />" +
                "Images files specified in csv do not exist for the following line number(s)<br />" +
                string.Join( ", ", stringArray );
            }
        }

        public void BuildUseOptionError()
        {
            if (UseOptionErrorList.Count != 0)
            {
                string[] stringArray = new string[UseOptionErrorList.Count];
                UseOptionErrorList.CopyTo( stringArray );
                UseOptionError =
                "Error(s) in UseOption, OptionGroupIDx, UseStockOptionx, OptionItemIDx field:<br/>" +
                "Please verify values of one or more fields in your csv file:<br/>" +
                "Invalid use option setting for the following line number(s).<br/>" +
                string.Join( ", ", stringArray );
            }
        }

        /// <summary>
        /// The joined values are file names, so the message names files rather than CSV line
        /// numbers.
        /// </summary>
        public void BuildImageProcessError()
        {
            if (ImageProcessErrorList.Count != 0)
            {
                string[] errorArray = new string[ImageProcessErrorList.Count];
                ImageProcessErrorList.CopyTo( errorArray );
                ImageProcessError =
                "Error reading the following image file(s):<br/>" +
                string.Join( ", ", errorArray );
            }
        }

        public void BuildRecurringGiftDownloadError()
        {
            if (RecurringGiftDownloadErrorList.Count != 0)
            {
                string[] stringArray = new string[RecurringGiftDownloadErrorList.Count];
                RecurringGiftDownloadErrorList.CopyTo( stringArray );
                RecurringGiftDownloadError =
                "Error(s) in IsRecurring, IsDownloadable, IsGiftCertificate fields:<br/>" +
                "Recurring products cannot be downloadable products or gift certificates.<br/>" +
                "Please verify values of the following line number(s) in your csv file.<br/>" +
                string.Join( ", ", stringArray );
            }
        }

        public void BuildRecurringIntervalCyclesError()
        {
            // The test is > 0 here but != 0 in most Build methods; the two are equivalent because
            // Count is never negative.
            if (RecurringIntervalCyclesErrorList.Count > 0)
            {
                string[] stringArray = new string[RecurringIntervalCyclesErrorList.Count];
                RecurringIntervalCyclesErrorList.CopyTo( stringArray );
                RecurringIntervalCyclesError =
                "Error(s) in RecurringInterval, RecurringNumberOfCycles fields:<br/>" +
                "Recurring interval and number of cycles must be greater than zero.<br/>" +
                "Please verify values of the following line number(s) in your csv file.<br/>" +
                string.Join( ", ", stringArray );
            }
        }

        public void BuildRecurringIntervalUnitError()
        {
            if (RecurringIntervalUnitErrorList.Count > 0)
            {
                string[] stringArray = new string[RecurringIntervalUnitErrorList.Count];
                RecurringIntervalUnitErrorList.CopyTo( stringArray );
                RecurringIntervalUnitError =
                "Error(s) in RecurringIntervalUnit fields:<br/>" +
                "IntervalUnit must be 'Day', 'Week', 'Month', or 'Year'.<br/>" +
                "Please verify values of the following line number(s) in your csv file.<br/>" +
                string.Join( ", ", stringArray );
            }
        }

        public void BuildTaxClassError()
        {
            if (TaxClassErrorList.Count != 0)
            {
                string[] stringArray = new string[TaxClassErrorList.Count];
                TaxClassErrorList.CopyTo( stringArray );
                TaxClassError =
                "Error(s) in TaxClass field:<br />" +
                "Invalid TaxClass not exists for the following line number(s) in your csv file:<br />" +
                string.Join( ", ", stringArray );
            }
        }

        public void BuildMinMaxQuantityError()
        {
            if (MinMaxQuantityErrorList.Count > 0)
            {
                string[] stringArray = new string[MinMaxQuantityErrorList.Count];
                MinMaxQuantityErrorList.CopyTo( stringArray );
                MinMaxQuantityError =
                "Error(s) in Minimum Quantity and Maximum Quantity fields:<br/>" +
                "Minimum and Maximum quantity must grater than zero except maximum quantity can set to zero for unlimited.<br/>" +
                "Please verify values of the following line number(s) in your csv file.<br/>" +
                string.Join( ", ", stringArray );
            }
        }

        public void BuildSpecificationItemError()
        {
            if (SpecificationItemErrorList.Count != 0)
            {
                string[] stringArray = new string[SpecificationItemErrorList.Count];
                SpecificationItemErrorList.CopyTo( stringArray );
                SpecificationItemError =
                "Error(s) in SpecificationItemID field:<br />" +
                "Invalid Specification Item ID not exists for the following line number(s) in your csv file:<br />" +
                string.Join( ", ", stringArray );
            }
        }

        /// <summary>
        /// Reports SKUs that did not match a product, as recorded through AddProductSKUError.
        /// </summary>
        public void BuildProductSKUError()
        {
            if (ProductSKUErrorList.Count != 0)
            {
                string[] stringArray = new string[ProductSKUErrorList.Count];
                ProductSKUErrorList.CopyTo( stringArray );
                ProductSKUError =
                "Error(s) in SKU field:<br />" +
                "Invalid product SKU not exists for the following line number(s) in your csv file:<br />" +
                string.Join( ", ", stringArray );
            }
        }

        public void BuildProductKitGroupError()
        {
            if (ProductKitGroupErrorList.Count != 0)
            {
                string[] stringArray = new string[ProductKitGroupErrorList.Count];
                ProductKitGroupErrorList.CopyTo( stringArray );
                ProductKitGroupError =
                "Error(s) in ProductKitGroup field:<br />" +
                "Invalid Product Kit Group not exists for the following line number(s) in your csv file:<br />" +
                string.Join( ", ", stringArray );
            }
        }

        public void BuildInventoryAndStockError()
        {
            if (InventoryAndStockErrorList.Count != 0)
            {
                string[] stringArray = new string[InventoryAndStockErrorList.Count];
                InventoryAndStockErrorList.CopyTo( stringArray );
                InventoryAndStockError =
                "Error(s) in Product Inventory field:<br />" +
                "Invalid UseInventory or Stock not exists for the following line number(s) in your csv file:<br />" +
                string.Join( ", ", stringArray );
            }
        }

        /// <summary>
        /// Like every Build method, this is only run when a caller invokes it; nothing in this
        /// class calls the Build methods itself.
        /// </summary>
        public void BuildProductKitQuantityError()
        {
            if (ProductKitQuantityErrorList.Count != 0)
            {
                string[] stringArray = new string[ProductKitQuantityErrorList.Count];
                ProductKitQuantityErrorList.CopyTo( stringArray );
                ProductKitQuantityError =
                "Error(s) in Quantity field:<br />" +
                "Invalid Quantity. This field cannot be character, negative value or emptied for the following line number(s) in your csv file:<br />" +
                string.Join( ", ", stringArray );
            }
        }
    }
}
