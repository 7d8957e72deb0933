/*
 * Reads and writes manufacturers stored in two tables: a Manufacturer row with flags and sort
 * order, and one ManufacturerLocale row per culture with the name, descriptions and image text.
 * Save runs Create or Update inside a DataTransactionScope; each writes the base row, sets the URL
 * name through the shared static helper, then inserts locale rows. Reads join Manufacturer to the
 * locale rows of a single culture and turn each result row into a Manufacturer through
 * CreateOneManufacturerFromRow. Each call runs its own SQL through DataAccess, and caller-supplied
 * sort text is checked against a pattern before being concatenated into the query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.DataAccessLib;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Products;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class ManufacturerRepositoryNoCache : IManufacturerRepository
    {
        public ManufacturerRepositoryNoCache() { }

        private const string AllManufacturerFields =
            "Manufacturer.ManufacturerID, UrlName, SortOrder, IsEnabled, IsShowNewArrival, NewArrivalAmount ";
        private const string AllManufacturerLocaleFields =
            "ManufacturerID, CultureID, Name, ShortDescription, LongDescription, MetaKeyword, " +
            "MetaDescription, ImageAlt, ImageTitle, ImageFile ";
        private const string AllManufacturerFieldsWithLocale =
            "Manufacturer.ManufacturerID, Name, ShortDescription, LongDescription, ImageFile, UrlName, IsEnabled, IsShowNewArrival " +
            ", NewArrivalAmount, SortOrder, MetaKeyword, MetaDescription, ImageAlt, ImageTitle ";
        /// <summary>
        /// Built with the table name and its key column; Create and Update pass it the
        /// manufacturer's ID and Name and store the URL name it returns.
        /// </summary>
        private static UrlNameAccessHelper _urlNameHelper = new UrlNameAccessHelper( "Manufacturer", "ManufacturerID" );

        #region Private

        /// <summary>
        /// Inserts the base row, then the URL name and locale rows. The new ID must come back from
        /// the insert before UpdateUrlName and InsertManufacturerLocales run, because both key
        /// their writes on it.
        /// </summary>
        private Manufacturer Create( Manufacturer manufacturer )
        {
            // Get next number first if it does not use identity column
            int nextNumber = int.Parse( DataAccess.ExecuteScalar( "SELECT COUNT(*) FROM Manufacturer;" ) );

            // Note: ManufacturerID uses identity column

            string query =
    "INSERT INTO Manufacturer " +
    "( " +
    " SortOrder, " +
    " IsEnabled, " +
    " IsShowNewArrival," +
    " NewArrivalAmount " +
    ") VALUES ( " +
    " @SortOrder, " +
    " @IsEnabled, " +
    " @IsShowNewArrival," +
    " @NewArrivalAmount " +
    "); " +
    "SELECT @@Identity; ";

            // The parameters are listed in the same order as the placeholders: the row count taken
            // before the insert comes first, in the position of @SortOrder. For example, with 5
            // existing rows the first value is 5. The post-increment changes only the local
            // variable. The scalar result of the trailing SELECT @@Identity becomes the new ID.
            string newManufacturerID = DataAccess.ExecuteScalar( query,
                DataAccess.CreateParameterInt32( nextNumber++ ),
                DataAccess.CreateParameterBool( manufacturer.IsEnabled ),
                DataAccess.CreateParameterBool( manufacturer.IsShowNewArrival ),
                DataAccess.CreateParameterInt32( manufacturer.NewArrivalAmount ) );

            // The ID is set on the passed object itself, so the caller's instance and the returned
            // one are the same.
            manufacturer.ManufacturerID = newManufacturerID;
            manufacturer.UrlName = _urlNameHelper.UpdateUrlName( manufacturer.ManufacturerID.ToString(), manufacturer.Name );

            InsertManufacturerLocales( manufacturer );
            return manufacturer;
        }

        /// <summary>
        /// Writes one ManufacturerLocale row per entry in the Locales collection, each keyed by the
        /// manufacturer's ID. An empty collection writes nothing. The scalar produced by the
        /// trailing SELECT is discarded because ExecuteNonQuery is used.
        /// </summary>
        private void InsertManufacturerLocales( Manufacturer manufacturer )
        {
            foreach (ManufacturerLocale locale in manufacturer.Locales)
            {
                string query =
                    "INSERT INTO ManufacturerLocale " +
                    "( " +
                    " ManufacturerID, " +
                    " CultureID, " +
                    " Name, " +
                    " ShortDescription, " +
                    " LongDescription, " +
                    " MetaKeyword, " +
                    " MetaDescription, " +
                    " ImageAlt, " +
                    " ImageTitle, " +
                    " ImageFile " +
                    ") VALUES ( " +
                    " @ManufacturerID, " +
                    " @CultureID, " +
                    " @Name, " +
                    " @Description, " +
                    " @LongDescription, " +
                    " @MetaKeyword, " +
                    " @MetaDescription, " +
                    " @ImageAlt, " +
                    " @ImageTitle, " +
                    " @ImageFile " +
                    "); " +
                    "SELECT @@Identity; ";

                // Values follow the placeholder order; locale.Description fills @Description,
                // which is stored in the ShortDescription column.
                DataAccess.ExecuteNonQuery( query,
                    DataAccess.CreateParameterString( manufacturer.ManufacturerID ),
                    DataAccess.CreateParameterString( locale.CultureID ),
                    DataAccess.CreateParameterString( locale.Name ),
                    DataAccess.CreateParameterString( locale.Description ),
                    DataAccess.CreateParameterString( locale.LongDescription ),
                    DataAccess.CreateParameterString( locale.MetaKeyword ),
                    DataAccess.CreateParameterString( locale.MetaDescription ),
                    DataAccess.CreateParameterString( locale.ImageAlt ),
                    DataAccess.CreateParameterString( locale.ImageTitle ),
                    DataAccess.CreateParameterString( locale.ImageFile ) );
            }
        }

        /// <summary>
        /// Updates only the flag and amount columns; SortOrder is left to UpdateSortOrder and is
        /// not touched here.
        /// </summary>
        private Manufacturer Update( Manufacturer manufacturer )
        {
            string query =
                "UPDATE Manufacturer SET " +
                "IsEnabled = @IsEnabled, " +
                "IsShowNewArrival = @IsShowNewArrival, " +
                "NewArrivalAmount = @NewArrivalAmount " +
                "WHERE ManufacturerID = @ManufacturerID; ";

            int rows = DataAccess.ExecuteNonQuery( query,
                DataAccess.CreateParameterBool( manufacturer.IsEnabled ),
                DataAccess.CreateParameterBool( manufacturer.IsShowNewArrival ),
                DataAccess.CreateParameterInt32( manufacturer.NewArrivalAmount ),
                DataAccess.CreateParameterString( manufacturer.ManufacturerID ) );

            // Zero affected rows means no Manufacturer row has this ID; throwing here prevents
            // Save from reaching scope.Complete.
            if (rows == 0)
                throw new DataAccessException( "Manufacturer Update Failed. Not Found manufacturer with ID: " +
                    manufacturer.ManufacturerID + ", Name: " + manufacturer.Name );

            // Locales are replaced rather than updated in place: Load is called on the collection,
            // every stored locale row for this ID is deleted, and the collection's entries are
            // inserted again below.
            manufacturer.Locales.Load();
            DeleteLocales( manufacturer.ManufacturerID );
            manufacturer.UrlName = _urlNameHelper.UpdateUrlName( manufacturer.ManufacturerID.ToString(), manufacturer.Name );

            InsertManufacturerLocales( manufacturer );
            return manufacturer;
        }

        private string GetCultureID( Culture culture )
        {
            return culture.CultureID;
        }

        #region Convert Methods

        private List<ILocale> ConvertManufacturerLocaleTableToList( DataTable localeTable )
        {
            List<ILocale> localeList = new List<ILocale>();

            foreach (DataRow row in localeTable.Rows)
                localeList.Add( CreateOneManufacturerLocaleFromRow( row ) );

            return localeList;
        }

        /// <summary>
        /// Maps locale columns by name; the ShortDescription column goes to the Description
        /// property. DBNull values become empty strings through ToString.
        /// </summary>
        private ManufacturerLocale CreateOneManufacturerLocaleFromRow( DataRow row )
        {
            ManufacturerLocale manufacturerLocale = new ManufacturerLocale();
            manufacturerLocale.CultureID = row["CultureID"].ToString();
            manufacturerLocale.Name = row["Name"].ToString();
            manufacturerLocale.Description = row["ShortDescription"].ToString();
            manufacturerLocale.LongDescription = row["LongDescription"].ToString();
            manufacturerLocale.MetaKeyword = row["MetaKeyword"].ToString();
            manufacturerLocale.MetaDescription = row["MetaDescription"].ToString();
            manufacturerLocale.ImageAlt = row["ImageAlt"].ToString();
            manufacturerLocale.ImageTitle = row["ImageTitle"].ToString();
            manufacturerLocale.ImageFile = row["ImageFile"].ToString();

            return manufacturerLocale;
        }

        private IList<Manufacturer> ConvertManufacturerTableToList( Culture defaultCulture, DataTable table )
        {
            IList<Manufacturer> manufacturerList = new List<Manufacturer>();

            foreach (DataRow row in table.Rows)
                manufacturerList.Add( CreateOneManufacturerFromRow( defaultCulture, row ) );

            return manufacturerList;
        }

        /// <summary>
        /// The locale columns can be DBNull when the LEFT JOIN finds no locale for the culture;
        /// ToString turns them into empty strings. IsEnabled and SortOrder are cast directly and
        /// throw if the value is DBNull or of another type. The flag and amount go through
        /// ConvertUtilities instead.
        /// </summary>
        private Manufacturer CreateOneManufacturerFromRow( Culture defaultCulture, DataRow row )
        {
            Manufacturer manufacturer = new Manufacturer( defaultCulture );
            manufacturer.ManufacturerID = row["ManufacturerID"].ToString();
            manufacturer.UrlName = row["UrlName"].ToString();
            manufacturer.IsEnabled = (bool)row["IsEnabled"];
            manufacturer.IsShowNewArrival = ConvertUtilities.ToBoolean( row["IsShowNewArrival"] );
            manufacturer.NewArrivalAmount = ConvertUtilities.ToInt32( row["NewArrivalAmount"].ToString() );
            manufacturer.SortOrder = (int)row["SortOrder"];
            manufacturer.Name = row["Name"].ToString();
            manufacturer.Description = row["ShortDescription"].ToString();
            manufacturer.LongDescription = row["LongDescription"].ToString();
            manufacturer.MetaKeyword = row["MetaKeyword"].ToString();
            manufacturer.MetaDescription = row["MetaDescription"].ToString();
            manufacturer.ImageAlt = row["ImageAlt"].ToString();
            manufacturer.ImageTitle = row["ImageTitle"].ToString();
            manufacturer.ImageFile = row["ImageFile"].ToString();

            return manufacturer;
        }

        #endregion

        /// <summary>
        /// Returns either an empty string or an ORDER BY clause with a trailing space, so callers
        /// can append it directly. The pattern accepts only comma-separated identifiers, which may
        /// contain dots, each optionally followed by ASC or DESC. For example, "Name DESC,
        /// SortOrder" passes, while anything containing a semicolon or parentheses yields "",
        /// meaning no ordering.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if (sortBy == null || sortBy.Trim() == "")
                return "";
            else if (!Regex.IsMatch( sortBy, @"^\s*[\w\.]+(\s+(ASC|DESC))?\s*(,\s*[\w\.]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ))
                return "";
            else if (sortBy.Trim().ToLower().StartsWith( "manufaturerid" ))
                return "ORDER BY " + "Manufacturer." + sortBy.Trim() + " ";
            else
                return "ORDER BY " + sortBy + " ";
        }

        /// <summary>
        /// Only "manufacturerid", in any letter case, is qualified, because both Manufacturer and
        /// the locale alias L have that column. Other field names pass through unchanged.
        /// </summary>
        private string ConvertFieldName( string fieldName )
        {
            string manufacturerIDField = "manufacturerid";

            if (fieldName.ToLower() == manufacturerIDField)
            {
                return "Manufacturer.ManufacturerID";
            }
            else
            {
                return fieldName;
            }
        }
        #endregion

        #region Public

        /// <summary>
        /// An ID of "0" marks a manufacturer not yet stored. scope.Complete is reached only when
        /// Create or Update returns without throwing.
        /// </summary>
        public Manufacturer Save( Manufacturer manufacturer )
        {
            Manufacturer result;
            using (DataTransactionScope scope = new DataTransactionScope())
            {
                if (manufacturer.ManufacturerID == "0")
                    result = Create( manufacturer );
                else
                    result = Update( manufacturer );

                scope.Complete();
            }
            return result;
        }

        /// <summary>
        /// Removes the base row and all of its locale rows inside one scope. Deleting an ID that
        /// does not exist affects no rows and raises no error here.
        /// </summary>
        public void Delete( string manufacturerID )
        {
            using (DataTransactionScope scope = new DataTransactionScope())
            {
                string query =
                    "DELETE FROM Manufacturer " +
                    "WHERE ManufacturerID = @ManufacturerID; ";

                DataAccess.ExecuteNonQuery( query,
                    DataAccess.CreateParameterString( manufacturerID ) );

                DeleteLocales( manufacturerID );

                scope.Complete();
            }
        }

        public void DeleteLocales( string manufacturerID )
        {
            string query =
                "DELETE FROM ManufacturerLocale " +
                "WHERE ManufacturerID = @ManufacturerID; ";

            DataAccess.ExecuteNonQuery( query,
                DataAccess.CreateParameterString( manufacturerID ) );
        }

        /// <summary>
        /// Returns one entry per stored culture for the ID, or an empty list when there are none.
        /// </summary>
        public IList<ILocale> GetLocales( string manufacturerID )
        {
            string query =
                "SELECT ManufacturerID, CultureID, Name, ShortDescription, LongDescription, MetaKeyword, " +
                "MetaDescription, ImageAlt, ImageTitle, ImageFile " +
                "FROM ManufacturerLocale ";

            query += "WHERE ManufacturerID = @ManufacturerID; ";

            DataTable table = DataAccess.ExecuteSelect( query,
                DataAccess.CreateParameterString( manufacturerID ) );

            return ConvertManufacturerLocaleTableToList( table );
        }

        public void DeleteAll()
        {
            using (DataTransactionScope scope = new DataTransactionScope())
            {
                DataAccess.ExecuteNonQuery( "DELETE FROM Manufacturer;" );
                DataAccess.ExecuteNonQuery( "DELETE FROM ManufacturerLocale;" );

                scope.Complete();
            }
        }

        /// <summary>
        /// The culture filter sits inside the joined subquery rather than in the WHERE clause, so a
        /// manufacturer with no locale for this culture is still found, with empty text fields.
        /// NullManufacturer.Instance is returned instead of null when the ID has no row.
        /// </summary>
        public Manufacturer GetOne( Culture culture, string manufacturerID )
        {
            string query =
           "SELECT Manufacturer.ManufacturerID, Name, ShortDescription, LongDescription, ImageFile, UrlName, IsEnabled, IsShowNewArrival " +
           ", NewArrivalAmount, SortOrder, MetaKeyword, MetaDescription, ImageAlt, ImageTitle " +
           "FROM Manufacturer " +
           " LEFT JOIN (SELECT * FROM ManufacturerLocale WHERE CultureID = @CultureID) AS L " +
           "   ON Manufacturer.ManufacturerID = L.ManufacturerID " +
           "WHERE Manufacturer.ManufacturerID = @ID; ";

            DataTable table = DataAccess.ExecuteSelect( query,
                DataAccess.CreateParameterString( culture.CultureID ),
                DataAccess.CreateParameterString( manufacturerID ) );

            if (table.Rows.Count > 0)
                return CreateOneManufacturerFromRow( culture, table.Rows[0] );
            else
                return NullManufacturer.Instance;
        }

        /// <summary>
        /// Matches the name in any culture and takes the first row returned. An empty string means
        /// no match.
        /// </summary>
        public string GetManufacturerIDFromManufacturerName( string manufacturerName )
        {
            string query =
            "SELECT ManufacturerID " +
            "FROM ManufacturerLocale " +
            "WHERE Name = @Name ;";

            DataTable table = DataAccess.ExecuteSelect( query,
               DataAccess.CreateParameterString( manufacturerName ) );

            if (table.Rows.Count > 0)
                return table.Rows[0]["ManufacturerID"].ToString();
            else
                return String.Empty;
        }

        /// <summary>
        /// Returns every manufacturer, including those without a locale in this culture, because of
        /// the LEFT JOIN. When the flag filter helper adds nothing, no WHERE clause appears; an
        /// empty sort text leaves the order to the database.
        /// </summary>
        public IList<Manufacturer> GetAll( Culture culture, BoolFilter isEnabled, string sortBy )
        {
            string query =
                "SELECT Manufacturer.ManufacturerID, Name, ShortDescription, LongDescription, ImageFile, UrlName, IsEnabled, IsShowNewArrival " +
                ", NewArrivalAmount, SortOrder, MetaKeyword, MetaDescription, ImageAlt, ImageTitle " +
                "FROM Manufacturer " +
                "LEFT JOIN " +
                "     (SELECT * FROM ManufacturerLocale WHERE CultureID = @CultureID) AS L " +
                "ON Manufacturer.ManufacturerID = L.ManufacturerID " +
                FlagFilterHelper.CreateFlagFilterWithWhere( "Manufacturer.IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                CreateSortByText( sortBy ) + "; ";

            DataTable table = DataAccess.ExecuteSelect( query,
                 DataAccess.CreateParameterString( culture.CultureID ) );

            return ConvertManufacturerTableToList( culture, table );
        }

        /// <summary>
        /// Counts the rows of the same inner query that GetAll builds for paging, without a row
        /// range, so the total matches what paging covers. The ROW_NUMBER ordering has no effect on
        /// the count.
        /// </summary>
        private int GetAllCount( Culture culture,
            String sortBy, BoolFilter isEnabled )
        {
            string sortByText = CreateSortByText( sortBy );
            if (sortByText == "")
                sortByText = "ORDER BY Manufacturer.ManufacturerID ";

            // The derived table is aliased Manufacturer, so the default "ORDER BY
            // Manufacturer.ManufacturerID" and caller sort columns resolve against it. The filter
            // is appended right after the ON condition, which is why the And form is used here.
            string query1 =
                "SELECT ROW_NUMBER() over (" +
                sortByText +
                ") as rownum, * FROM ( " +
                "SELECT " +
                "Manufacturer.ManufacturerID, Name, ShortDescription, LongDescription, ImageFile, UrlName, IsEnabled, IsShowNewArrival " +
                ", NewArrivalAmount, SortOrder, MetaKeyword, MetaDescription, ImageAlt, ImageTitle " +
                "FROM Manufacturer " +
                "INNER JOIN " +
                "     (SELECT * FROM ManufacturerLocale WHERE CultureID = @CultureID) AS L " +
                "ON Manufacturer.ManufacturerID = L.ManufacturerID " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "Manufacturer.IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                ") AS Manufacturer";

            string query = "with SearchResult as (" + query1 + ")  select COUNT(rownum) from SearchResult;";

            string value = DataAccess.ExecuteScalar(
                 query,
                 DataAccess.CreateParameterString( culture.CultureID ) );

            return ConvertUtilities.ToInt32( value );
        }

        /// <summary>
        /// startIndex and endIndex are zero-based and inclusive, while ROW_NUMBER starts at 1. For
        /// example, startIndex 0 and endIndex 9 select rows 1 to 10. The INNER JOIN leaves out
        /// manufacturers with no locale in this culture, unlike the non-paged GetAll. howManyItems
        /// is filled by a second, separate query.
        /// </summary>
        public IList<Manufacturer> GetAll(
            Culture culture, String sortBy, BoolFilter isEnabled,
            int startIndex, int endIndex,
            out int howManyItems )
        {
            string sortByText = CreateSortByText( sortBy );
            if (sortByText == "")
                sortByText = "ORDER BY Manufacturer.ManufacturerID ";

            string query1 =
                "SELECT ROW_NUMBER() over (" +
                sortByText +
                ") as rownum, * FROM ( " +
                "SELECT " +
                "Manufacturer.ManufacturerID, Name, ShortDescription, LongDescription, ImageFile, UrlName, IsEnabled, IsShowNewArrival " +
                ", NewArrivalAmount, SortOrder, MetaKeyword, MetaDescription, ImageAlt, ImageTitle " +
                "FROM Manufacturer " +
                "INNER JOIN " +
                "     (SELECT * FROM ManufacturerLocale WHERE CultureID = @CultureID) AS L " +
                "ON Manufacturer.ManufacturerID = L.ManufacturerID " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "Manufacturer.IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                ") AS Manufacturer";


            // The bounds are integers formatted into the text rather than passed as parameters;
            // only @CultureID is bound.
            string query = "with SearchResult as (" + query1 + ")  select * from SearchResult where rownum between " + (startIndex + 1).ToString() + " and " + (endIndex + 1).ToString() + ";";

            DataTable table = DataAccess.ExecuteSelect(
                 query,
                 DataAccess.CreateParameterString( culture.CultureID ) );

            howManyItems = GetAllCount( culture, sortBy, isEnabled );

            return ConvertManufacturerTableToList( culture, table );
        }

        /// <summary>
        /// "WHERE 0 = 1" returns no rows, only the column metadata, which is turned into schema
        /// items with ManufacturerID as the key.
        /// </summary>
        public IList<TableSchemaItem> GetTableSchema()
        {
            DataTable table = DataAccess.ExecuteSelect(
                "SELECT " +
                "Manufacturer.ManufacturerID, Name, ShortDescription, LongDescription, ImageFile, UrlName, IsEnabled, " +
                " MetaKeyword, MetaDescription, ImageAlt, ImageTitle " +
                "FROM Manufacturer " +
                "LEFT JOIN ManufacturerLocale L " +
                "    ON Manufacturer.ManufacturerID = L.ManufacturerID " +
                "WHERE 0 = 1; " );

            table.PrimaryKey = new DataColumn[] { table.Columns["ManufacturerID"] };

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        public IList<Manufacturer> SearchManufacturer(
            Culture culture,
             string sortBy, SearchFilter searchFilter, BoolFilter isActive,
             out int howManyItems )
        {
            // The filter field is qualified first so that a ManufacturerID search does not clash
            // with the locale table's column of the same name.
            string fieldName = ConvertFieldName( searchFilter.FieldName );

            // This is the parameter for the culture. The culture is set up first.
            ArrayList queryParams = new ArrayList();

            SearchFilterHelperNew filterHelper = new SearchFilterHelperNew();

            queryParams.Add( DataAccess.CreateParameterString( culture.CultureID ) );

            string query1 = filterHelper.CreateCommandWithWhere(
                searchFilter,
                fieldName,
                queryParams );

            string query =
                "SELECT Manufacturer.ManufacturerID, Name, ShortDescription, LongDescription, ImageFile, UrlName, IsEnabled, IsShowNewArrival " +
                ", NewArrivalAmount, SortOrder, MetaKeyword, MetaDescription, ImageAlt, ImageTitle " +
                "FROM Manufacturer " +
                "LEFT JOIN " +
                "     (SELECT * FROM ManufacturerLocale WHERE CultureID = @CultureID) AS L " +
                "     ON Manufacturer.ManufacturerID = L.ManufacturerID " +
                query1 +
                CreateSortByText( sortBy ) +
                "; ";


            DataTable table = DataAccess.ExecuteSelect(
                query,
                DataAccess.ConvertArrayListToDbParameters( queryParams ) );

            // Setting the key column gives the DataTable a primary key on ManufacturerID before
            // the rows are converted.
            table.PrimaryKey = new DataColumn[] { table.Columns["ManufacturerID"] };

            howManyItems = table.Rows.Count;

            return ConvertManufacturerTableToList( culture, table );
        }

        /// <summary>
        /// Each ID's position in the array becomes its sort order, starting at 1. For example,
        /// ["7", "3"] gives ID 7 order 1 and ID 3 order 2. IDs not in the array keep their old
        /// values. The number is passed as a string parameter.
        /// </summary>
        public void UpdateSortOrder( string[] sortedManufacturerIDs )
        {
            int counter = 0;

            foreach (string ManufacturerID in sortedManufacturerIDs)
            {
                counter++;

                string query =
                    "UPDATE Manufacturer SET SortOrder = @SortOrder " +
                    "WHERE ManufacturerID = @ManufacturerID;";

                DataAccess.ExecuteNonQuery( query,
                    DataAccess.CreateParameterString( counter.ToString() ),
                    DataAccess.CreateParameterString( ManufacturerID ) );
            }
        }

        #region Support for SEO URL

        /// <summary>
        /// Looks up a manufacturer by the UrlName column of the base row, using the same join as
        /// GetOne. It returns the first match, or NullManufacturer.Instance when there is none.
        /// </summary>
        public Manufacturer GetOneByUrlName( Culture culture, string urlName )
        {
            string query =
                "SELECT Manufacturer.ManufacturerID, Name, ShortDescription, LongDescription, ImageFile, UrlName, IsEnabled, IsShowNewArrival " +
                ", NewArrivalAmount, SortOrder, MetaKeyword, MetaDescription, ImageAlt, ImageTitle " +
                " FROM Manufacturer " +
                " LEFT JOIN " +
                "       (SELECT * FROM ManufacturerLocale WHERE CultureID = @CultureID) AS L " +
                "         ON Manufacturer.ManufacturerID = L.ManufacturerID " +
                "WHERE UrlName = @UrlName; ";

            DataTable table = DataAccess.ExecuteSelect( query,
                DataAccess.CreateParameterString( culture.CultureID ),
                DataAccess.CreateParameterString( urlName ) );

            if (table.Rows.Count > 0)
                return CreateOneManufacturerFromRow( culture, table.Rows[0] );
            else
                return NullManufacturer.Instance;
        }

        #endregion

        #endregion

    }
}
