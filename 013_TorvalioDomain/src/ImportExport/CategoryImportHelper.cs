/*
 * Imports categories or departments from a tab-delimited file with a header row, inserting new
 * records and updating existing ones through the DataAccessContext repositories. A public
 * OverWrite method stores the store ID and start time, then the matching private import opens a
 * CsvReader, checks each record's required fields and looks its ID up. A decision tree on root and
 * parent IDs then either saves the row through ImportCategoryValue or ImportDepartmentValue, or
 * records an error tagged with the row number. Outcomes collect in a fresh
 * CategoryImportHelperStatus, whose error summaries are built after the loop, and the elapsed time
 * is returned even when the import fails.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using LumenWorks.Framework.IO.Csv;
using Torvalio.Domain.Products;
using Torvalio.Shared.Utilities;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Domain.SystemServices;
using Torvalio.Shared.SystemServices;

namespace Torvalio.Domain.ImportExport
{
    public class CategoryImportHelper
    {
        /// <summary>
        /// Column names read from every record. Fields are fetched by header name, so column order
        /// in the file does not matter. These names match the header CategoryExportHelper writes
        /// when its table name is "category" or "department".
        /// </summary>
        private const string _rootID = "rootid";
        private const string _categoryID = "categoryid";
        private const string _departmentID = "departmentid";
        private const string _parentID = "parentid";
        private const string _name = "name";
        private const string _description = "description";
        private const string _image = "image";
        private const string _imageAlt = "imagealt";
        private const string _imageTitle = "imagetitle";
        private const string _isEnable = "isenabled";
        private const string _metaKeyword = "metakeyword";
        private const string _metaDescription = "metadescription";
        private const string _other1 = "other1";
        private const string _other2 = "other2";
        private const string _other3 = "other3";
        private const string _other4 = "other4";
        private const string _other5 = "other5";
        private const string _isAnchor = "isanchor";
        private const string _isShowNewArrival = "isshownewarrival";
        private const string _newArrivalAmount = "newarrivalamount";

        private IFileManager _fileManager;
        /// <summary>
        /// Created anew by each import and returned to the caller. The parse-error handler and
        /// every row branch write their counts and errors into it.
        /// </summary>
        private CategoryImportHelperStatus _status;
        private DateTime _timeStart;
        private DateTime _timeEnd;
        private Culture _culture;
        /// <summary>
        /// Set by the public entry points before an import starts, and passed to the product
        /// lookups that decide whether an existing parent may take a child.
        /// </summary>
        private string _storeID;
        private string _tableName;

        /// <summary>
        /// Picks UTF-16 when the file starts with a Unicode byte order mark, as
        /// CategoryExportHelper's output does, and the platform default encoding otherwise. The
        /// TextReader comes back through the out parameter so the caller can dispose it along with
        /// the CsvReader. The second constructor argument makes the first line the header used for
        /// lookups by name, and the delimiter is a tab.
        /// </summary>
        private CsvReader CreateCsvReader( string relativePath, out TextReader reader )
        {
            Encoding encoding;
            if (_fileManager.ContainsUnicodeBom( relativePath ))
                encoding = Encoding.Unicode;
            else
                encoding = Encoding.Default;
            reader = _fileManager.CreateTextReader( relativePath, encoding );
            CsvReader csv = new CsvReader( reader, true, '\t' );
            // A short record yields empty strings for its missing fields instead of failing, so a
            // truncated row is caught by the required-field check and reported as a field error.
            csv.MissingFieldAction = MissingFieldAction.ReplaceByEmpty;
            csv.ParseError += new EventHandler<ParseErrorEventArgs>( ParseErrorHandler );
            return csv;
        }

        /// <summary>
        /// Counts each parse error the CsvReader reports, which relies on _status having been
        /// created before reading starts.
        /// </summary>
        private void ParseErrorHandler( object sender, ParseErrorEventArgs e )
        {
            _status.AddError();
        }

        /// <summary>
        /// Copies every column into the given object and returns it. With isParent false, parentid
        /// becomes ParentCategoryID. With isParent true, it is overwritten by the rootid value, so
        /// a row with parentid 7 and rootid 3 is saved under parent 3, and a row with rootid "0" is
        /// saved with parent "0".
        /// </summary>
        private Category SetupCategory( CsvReader csv, Category category, bool isParent )
        {
            category.Description = csv[_description];
            category.ImageAlt = csv[_imageAlt];
            category.ImageFile = csv[_image];
            category.ImageTitle = csv[_imageTitle];
            category.IsAnchor = ConvertUtilities.ToBoolean( csv[_isAnchor] );
            category.IsEnabled = ConvertUtilities.ToBoolean( csv[_isEnable] );
            category.IsShowNewArrival = ConvertUtilities.ToBoolean( csv[_isShowNewArrival] );
            category.MetaDescription = csv[_metaDescription];
            category.MetaKeyword = csv[_metaKeyword];
            category.Name = csv[_name];
            category.NewArrivalAmount = ConvertUtilities.ToInt32( csv[_newArrivalAmount] );
            category.Other1 = csv[_other1];
            category.Other2 = csv[_other2];
            category.Other3 = csv[_other3];
            category.Other4 = csv[_other4];
            category.Other5 = csv[_other5];
            category.CategoryID = csv[_categoryID];
            category.ParentCategoryID = csv[_parentID];
            category.RootID = csv[_rootID];
            if (isParent)
                category.ParentCategoryID = csv[_rootID];

            return category;
        }

        /// <summary>
        /// Department counterpart of SetupCategory: it reads the departmentid column and makes the
        /// same root-for-parent substitution when isParent is true.
        /// </summary>
        private Department SetupDepartment( CsvReader csv, Department department, bool isParent )
        {
            department.Description = csv[_description];
            department.ImageAlt = csv[_imageAlt];
            department.ImageFile = csv[_image];
            department.ImageTitle = csv[_imageTitle];
            department.IsAnchor = ConvertUtilities.ToBoolean( csv[_isAnchor] );
            department.IsEnabled = ConvertUtilities.ToBoolean( csv[_isEnable] );
            department.IsShowNewArrival = ConvertUtilities.ToBoolean( csv[_isShowNewArrival] );
            department.MetaDescription = csv[_metaDescription];
            department.MetaKeyword = csv[_metaKeyword];
            department.Name = csv[_name];
            department.NewArrivalAmount = ConvertUtilities.ToInt32( csv[_newArrivalAmount] );
            department.Other1 = csv[_other1];
            department.Other2 = csv[_other2];
            department.Other3 = csv[_other3];
            department.Other4 = csv[_other4];
            department.Other5 = csv[_other5];
            department.DepartmentID = csv[_departmentID];
            department.ParentDepartmentID = csv[_parentID];
            department.RootID = csv[_rootID];
            if (isParent)
                department.ParentDepartmentID = csv[_rootID];

            return department;
        }

        /// <summary>
        /// A record passes only when categoryid, parentid, rootid and name are all non-empty; the
        /// other columns may be blank. A failing record is reported as a field error and nothing is
        /// saved for it.
        /// </summary>
        private bool IsCategoryFieldsValid( CsvReader csv )
        {
            bool isValid = false;
            if (!String.IsNullOrEmpty( csv[_categoryID] ) && !String.IsNullOrEmpty( csv[_parentID] ) &&
                !String.IsNullOrEmpty( csv[_rootID] ) && !String.IsNullOrEmpty( csv[_name] ))
            {
                isValid = true;
            }
            return isValid;
        }

        /// <summary>
        /// Same four-field rule as IsCategoryFieldsValid, with departmentid in place of categoryid.
        /// </summary>
        private bool IsDepartmentFieldsValid( CsvReader csv )
        {
            bool isValid = false;
            if (!String.IsNullOrEmpty( csv[_departmentID] ) && !String.IsNullOrEmpty( csv[_parentID] ) &&
                !String.IsNullOrEmpty( csv[_rootID] ) && !String.IsNullOrEmpty( csv[_name] ))
            {
                isValid = true;
            }
            return isValid;
        }

        /// <summary>
        /// Builds a Category in the helper's culture from the current record. It saves with Save
        /// when updating an existing ID and with SaveWithIdentity when inserting. It returns true
        /// whenever the save returns. Any exception from building or saving propagates to the
        /// per-row catch in ImportCategory, which records it as an other error for that row.
        /// </summary>
        private bool ImportCategoryValue( CsvReader csv, bool isUpdate, bool isParent )
        {
            bool isImported = false;
            Category category = new Category( _culture );

            category = SetupCategory( csv, category, isParent );

            Category resultCategory;
            if (isUpdate)
            {
                resultCategory = DataAccessContext.CategoryRepository.Save( category );
            }
            else
            {
                resultCategory = DataAccessContext.CategoryRepository.SaveWithIdentity( category );
            }
            isImported = true;

            return isImported;
        }

        /// <summary>
        /// Same flow as ImportCategoryValue, except that exceptions are caught here: the error is
        /// logged, its message goes to SetFatalError, and false is returned. The caller's per-row
        /// catch therefore never sees a failing department row, and that row adds neither a success
        /// nor an other error.
        /// </summary>
        private bool ImportDepartmentValue( CsvReader csv, bool isUpdate, bool isParent )
        {
            bool isImported = false;
            try
            {
                Department department = new Department( _culture );

                department = SetupDepartment( csv, department, isParent );

                Department resultDepartment;
                if (isUpdate)
                {
                    resultDepartment = DataAccessContext.DepartmentRepository.Save( department );
                }
                else
                {
                    resultDepartment = DataAccessContext.DepartmentRepository.SaveWithIdentity( department );
                }
                isImported = true;
            }
            catch (Exception ex)
            {
                SaveLogFile.SaveLog( ex );
                _status.SetFatalError( ex.Message );
            }

            return isImported;
        }

        /// <summary>
        /// Repository lookups mark absence with an IsNull flag on the returned object rather than a
        /// null reference, so existence is the negated flag.
        /// </summary>
        private bool IsCategoryExist( string categoryID )
        {
            return !DataAccessContext.CategoryRepository.GetOne( _culture, categoryID ).IsNull;
        }

        /// <summary>
        /// Loads every root category with the ShowAll filter and scans for an exact, case-sensitive
        /// ID match. This runs for every row with a new ID, so each such row costs one full root
        /// query.
        /// </summary>
        private bool IsRootCategoryExist( string rootID )
        {
            bool isRootExist = false;
            IList<Category> categoryList = DataAccessContext.CategoryRepository.GetRootCategory( _culture, "",
                                                                                                BoolFilter.ShowAll );
            foreach (Category category in categoryList)
            {
                if (category.CategoryID.Equals( rootID ))
                {
                    isRootExist = true;
                    break;
                }
            }
            return isRootExist;
        }

        private bool IsDepartmentExist( string departmentID )
        {
            return !DataAccessContext.DepartmentRepository.GetOne( _culture, departmentID ).IsNull;
        }

        /// <summary>
        /// Department counterpart of IsRootCategoryExist, with the same query of all roots on every
        /// call.
        /// </summary>
        private bool IsRootDepartmentExist( string rootID )
        {
            bool isRootExist = false;
            IList<Department> departmentList = DataAccessContext.DepartmentRepository.GetRootDepartment( _culture, "",
                                                                                                BoolFilter.ShowAll );
            foreach (Department department in departmentList)
            {
                if (department.DepartmentID.Equals( rootID ))
                {
                    isRootExist = true;
                    break;
                }
            }
            return isRootExist;
        }

        /// <summary>
        /// Reads records in file order. Each record ends as a success, an update, or an error added
        /// with its row number. An exception outside the per-row try blocks becomes a fatal error
        /// and stops the loop.
        /// </summary>
        private CategoryImportHelperStatus ImportCategory( string filePath, out TimeSpan timeDiff )
        {
            TextReader reader = null;
            CsvReader csv = null;

            _status = new CategoryImportHelperStatus( _tableName );

            try
            {
                csv = CreateCsvReader( filePath, out reader );

                int row = 2;

                while (csv.ReadNextRecord())
                {
                    if (IsCategoryFieldsValid( csv ))
                    {
                        // The record's ID picks the branch: an absent ID takes the insert path
                        // below, an existing one the update path.
                        Category result = DataAccessContext.CategoryRepository.GetOne( _culture, csv[_categoryID] );
                        if (result.IsNull)
                        {
                            // New ID whose rootid is not an existing root: the row is accepted
                            // only as a new root itself, which is marked by rootid "0".
                            if (!IsRootCategoryExist( csv[_rootID] ))
                            {
                                if (csv[_rootID].Equals( "0" ))
                                {
                                    try
                                    {
                                        // Inserted with isParent true, so ParentCategoryID becomes
                                        // "0" whatever parentid holds.
                                        if (ImportCategoryValue( csv, false, true ))
                                        {
                                            _status.AddSuccess();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        _status.AddOtherError( row.ToString(), ex );
                                    }
                                }
                                else
                                {
                                    // A nonzero rootid that names no existing root cannot be
                                    // placed, so the row is rejected.
                                    _status.AddRootError( row.ToString() );
                                }
                            }
                            else if (!IsCategoryExist( csv[_parentID] ))
                            {
                                // The root exists but parentid names no category, so the row is
                                // inserted with isParent true, which puts the root ID in place of
                                // the parent.
                                try
                                {
                                    if (ImportCategoryValue( csv, false, true ))
                                    {
                                        _status.AddSuccess();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _status.AddOtherError( row.ToString(), ex );
                                }
                            }
                            else
                            {
                                // The parent exists, and it may take a child only when the ShowAll
                                // product lookup for this store finds no products under it.
                                IList<Product> products =
                                    DataAccessContext.ProductRepository.GetByCategoryID( _culture, csv[_parentID],
                                                                                         "ProductID",
                                                                                         BoolFilter.ShowAll,
                                                                                         _storeID );
                                if (products.Count > 0)
                                {
                                    _status.AddParentContainProductError( row.ToString() );
                                }
                                else
                                {
                                    try
                                    {
                                        // Inserted with the parent given in the file, since that
                                        // parent exists and holds no products.
                                        if (ImportCategoryValue( csv, false, false ))
                                        {
                                            _status.AddSuccess();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        _status.AddOtherError( row.ToString(), ex );
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Existing ID: its root may not change, so a rootid that differs from
                            // the stored RootID is rejected as a root-changed error.
                            if (csv[_rootID] == result.RootID)
                            {
                                // Same parent as stored: updated directly, with no product check.
                                if (csv[_parentID] == result.ParentCategoryID)
                                {
                                    try
                                    {
                                        if (ImportCategoryValue( csv, true, false ))
                                        {
                                            _status.UpdateSuccess();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        _status.AddOtherError( row.ToString(), ex );
                                    }
                                }
                                else if (!IsCategoryExist( csv[_parentID] ))
                                {
                                    try
                                    {
                                        // The parentid in the file names no category, so the
                                        // update moves the record under its root, as the insert
                                        // path does.
                                        if (ImportCategoryValue( csv, true, true ))
                                        {
                                            _status.UpdateSuccess();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        _status.AddOtherError( row.ToString(), ex );
                                    }
                                }
                                else
                                {
                                    // Moving to a different existing parent follows the same
                                    // no-products rule as inserting under it.
                                    IList<Product> products =
                                        DataAccessContext.ProductRepository.GetByCategoryID( _culture, csv[_parentID],
                                                                                             "ProductID",
                                                                                             BoolFilter.ShowAll, _storeID );
                                    if (products.Count > 0)
                                    {
                                        _status.AddParentContainProductError( row.ToString() );
                                    }
                                    else
                                    {
                                        try
                                        {
                                            if (ImportCategoryValue( csv, true, false ))
                                            {
                                                _status.UpdateSuccess();
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            _status.AddOtherError( row.ToString(), ex );
                                        }
                                    }
                                }
                            }
                            else
                            {
                                _status.AddRootChangedError( row.ToString() );
                            }
                        }
                    }
                    else
                    {
                        // At least one of the four required fields was empty.
                        _status.AddFieldError( row.ToString() );
                    }
                    row++;
                }
                // Error summaries are built only after the last record. If an exception reaches
                // the outer catch, these calls are skipped and the status carries the fatal
                // message instead.
                _status.BuildOtherError();
                _status.BuildFieldError();
                _status.BuildRootError();
                _status.BuildParentContainProductError();
                _status.BuildRootChangedError();
            }
            catch (Exception ex)
            {
                // Exceptions from opening the file, reading records, or lookups outside the
                // per-row try blocks end the whole import. The exception is logged and recorded as
                // fatal.
                SaveLogFile.SaveLog( ex );
                _status.SetFatalError( ex.Message );
            }
            finally
            {
                // Disposes both objects in finally so the file is released on success and failure
                // alike. Either may still be null if CreateCsvReader failed.
                if (csv != null)
                    csv.Dispose();
                if (reader != null)
                    reader.Dispose();
            }
            // Measured after cleanup, so timeDiff spans the whole run, failed runs included,
            // starting from the _timeStart set by the public entry point.
            _timeEnd = DateTime.Now;
            timeDiff = _timeEnd.Subtract( _timeStart );

            return _status;
        }

        /// <summary>
        /// Mirrors ImportCategory step for step, with department repositories and field names. The
        /// one difference in outcome is that a failing save is handled inside ImportDepartmentValue
        /// rather than by the per-row catches here.
        /// </summary>
        private CategoryImportHelperStatus ImportDepartment( string filePath, out TimeSpan timeDiff )
        {
            TextReader reader = null;
            CsvReader csv = null;

            _status = new CategoryImportHelperStatus( _tableName );

            try
            {
                csv = CreateCsvReader( filePath, out reader );

                int row = 2;

                while (csv.ReadNextRecord())
                {
                    if (IsDepartmentFieldsValid( csv ))
                    {
                        Department result = DataAccessContext.DepartmentRepository.GetOne( _culture, csv[_departmentID] );
                        if (result.IsNull)
                        {
                            if (!IsRootDepartmentExist( csv[_rootID] ))
                            {
                                if (csv[_rootID].Equals( "0" ))
                                {
                                    try
                                    {
                                        if (ImportDepartmentValue( csv, false, true ))
                                        {
                                            _status.AddSuccess();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        _status.AddOtherError( row.ToString(), ex );
                                    }
                                }
                                else
                                {
                                    _status.AddRootError( row.ToString() );
                                }
                            }
                            else if (!IsDepartmentExist( csv[_parentID] ))
                            {
                                try
                                {
                                    if (ImportDepartmentValue( csv, false, true ))
                                    {
                                        _status.AddSuccess();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _status.AddOtherError( row.ToString(), ex );
                                }
                            }
                            else
                            {
                                // Product check against the parent department, the same gate
                                // ImportCategory applies to parent categories.
                                IList<Product> products =
                                    DataAccessContext.ProductRepository.GetByDepartmentID( _culture, csv[_parentID],
                                                                                         "ProductID",
                                                                                         BoolFilter.ShowAll,
                                                                                         _storeID );
                                if (products.Count > 0)
                                {
                                    _status.AddParentContainProductError( row.ToString() );
                                }
                                else
                                {
                                    try
                                    {
                                        if (ImportDepartmentValue( csv, false, false ))
                                        {
                                            _status.AddSuccess();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        _status.AddOtherError( row.ToString(), ex );
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (csv[_rootID] == result.RootID)
                            {
                                if (csv[_parentID] == result.ParentDepartmentID)
                                {
                                    try
                                    {
                                        if (ImportDepartmentValue( csv, true, false ))
                                        {
                                            _status.UpdateSuccess();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        _status.AddOtherError( row.ToString(), ex );
                                    }
                                }
                                else if (!IsDepartmentExist( csv[_parentID] ))
                                {
                                    try
                                    {
                                        if (ImportDepartmentValue( csv, true, true ))
                                        {
                                            _status.UpdateSuccess();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        _status.AddOtherError( row.ToString(), ex );
                                    }
                                }
                                else
                                {
                                    IList<Product> products =
                                        DataAccessContext.ProductRepository.GetByDepartmentID( _culture, csv[_parentID],
                                                                                             "ProductID",
                                                                                             BoolFilter.ShowAll, _storeID );
                                    if (products.Count > 0)
                                    {
                                        _status.AddParentContainProductError( row.ToString() );
                                    }
                                    else
                                    {
                                        try
                                        {
                                            if (ImportDepartmentValue( csv, true, false ))
                                            {
                                                _status.UpdateSuccess();
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            _status.AddOtherError( row.ToString(), ex );
                                        }
                                    }
                                }
                            }
                            else
                            {
                                _status.AddRootChangedError( row.ToString() );
                            }
                        }
                    }
                    else
                    {
                        _status.AddFieldError( row.ToString() );
                    }
                    row++;
                }
                _status.BuildOtherError();
                _status.BuildFieldError();
                _status.BuildRootError();
                _status.BuildParentContainProductError();
                _status.BuildRootChangedError();
            }
            catch (Exception ex)
            {
                SaveLogFile.SaveLog( ex );
                _status.SetFatalError( ex.Message );
            }
            finally
            {
                if (csv != null)
                    csv.Dispose();
                if (reader != null)
                    reader.Dispose();
            }
            _timeEnd = DateTime.Now;
            timeDiff = _timeEnd.Subtract( _timeStart );

            return _status;
        }

        //--------------------------------------------------Public Method------------------------------------

        public CategoryImportHelper( Culture culture, IFileManager fileManager, string tableName )
        {
            // The table name is passed to each new CategoryImportHelperStatus.
            _tableName = tableName;
            _culture = culture;
            _fileManager = fileManager;
        }

        /// <summary>
        /// Convenience overload that supplies a new FileManager for opening the file and checking
        /// its byte order mark.
        /// </summary>
        public CategoryImportHelper( Culture culture, string tableName ) : this( culture, new FileManager(), tableName )
        {
        }

        /// <summary>
        /// Stores the store ID used by the parent product checks and starts the timer, both of
        /// which ImportCategory needs before it runs. The returned status and timeDiff describe
        /// only this call.
        /// </summary>
        public CategoryImportHelperStatus ImportCategoryOverWrite( string filePath, string storeID, out TimeSpan timeDiff )
        {
            _storeID = storeID;
            _timeStart = DateTime.Now;
            return ImportCategory( filePath, out timeDiff );
        }

        /// <summary>
        /// Department entry point, with the same setup order as ImportCategoryOverWrite.
        /// </summary>
        public CategoryImportHelperStatus ImportDepartmentOverWrite( string filePath, string storeID, out TimeSpan timeDiff )
        {
            _storeID = storeID;
            _timeStart = DateTime.Now;
            return ImportDepartment( filePath, out timeDiff );
        }
    }
}
