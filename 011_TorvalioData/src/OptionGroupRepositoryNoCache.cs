/*
 * Reads and writes option groups and their per-culture locale rows with raw SQL through
 * DataAccess, and keeps no cache. Save and Delete wrap their statements in a DataTransactionScope
 * and call the private Create, Update, DeleteLocales and InsertLocales helpers, and each save
 * rewrites every locale row of the group. Read methods join OptionGroup to the OptionGroupLocale
 * rows of one culture and map each DataRow through CreateOneFromRow into an OptionGroup; GetOne
 * also attaches the locales of every culture. Any sort text is checked by CreateSortByText before
 * it is appended to a query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Data.Implementation;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Products;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Data
{
    /// <summary>
    /// Implements IOptionGroupRepository; the only state it keeps between calls is the Google
    /// mapping accessor, so every read goes to the database.
    /// </summary>
    public class OptionGroupRepositoryNoCache : IOptionGroupRepository
    {
        /// <summary>
        /// Column list read by GetLocales; CreateOneLocaleFromRow uses every column except
        /// OptionGroupID.
        /// </summary>
        private const string AllOptionGroupLocaleFields =
            " OptionGroupID, CultureID, Name, DisplayText ";

        /// <summary>
        /// Used only by Delete, to remove the Google option mapping of a deleted group inside the
        /// same transaction scope.
        /// </summary>
        GoogleOptionMappingAccess _googleOptionMappingAccess = new GoogleOptionMappingAccess();

        /// <summary>
        /// Removes the locale rows of one group for every culture. Update calls it before
        /// InsertLocales so that locales dropped from the object also disappear from the table
        /// instead of remaining beside the new rows.
        /// </summary>
        private void DeleteLocales( string optionGroupID )
        {
            String commandText = "DELETE FROM OptionGroupLocale WHERE OptionGroupID = @OptionGroupID; ";

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( optionGroupID );

            DataAccess.ExecuteNonQuery( commandText, parameters );
        }

        private void InsertLocales( OptionGroup optionGroup )
        {
            // Issues one INSERT per locale; an empty Locales collection leaves the group with no
            // locale rows, and GetOne then reads empty Name and DisplayText for it.
            foreach ( OptionGroupLocale locale in optionGroup.Locales )
            {
                String commandText =
                    "INSERT INTO OptionGroupLocale (OptionGroupID, CultureID, Name, DisplayText " +
                    ") VALUES (@OptionGroupID, @CultureID, @Name, @DisplayText " +
                    ");";

                DbParameter[] parameters = new DbParameter[4];
                // The group ID comes from the object, so Create must set OptionGroupID before
                // calling this.
                parameters[0] = DataAccess.CreateParameterString( optionGroup.OptionGroupID );
                parameters[1] = DataAccess.CreateParameterString( locale.CultureID );
                parameters[2] = DataAccess.CreateParameterString( locale.Name );
                parameters[3] = DataAccess.CreateParameterString( locale.DisplayText );


                DataAccess.ExecuteNonQuery( commandText, parameters );
            }
        }

        private OptionGroup Create( OptionGroup optionGroup )
        {
            String commandText =
                "INSERT INTO OptionGroup ( Type ) " +
                "VALUES ( @Type );" +
                "SELECT @@Identity; ";

            String value;

            DbParameter[] parameters = new DbParameter[1];
            // Type is stored as its enum name, which GetOptionGroupType parses back on read.
            parameters[0] = DataAccess.CreateParameterString( optionGroup.Type.ToString() );

            value = DataAccess.ExecuteScalar( commandText, parameters );
            optionGroup.OptionGroupID = value;

            InsertLocales( optionGroup );

            return optionGroup;
        }

        /// <summary>
        /// Updates only the Type column, then replaces the locales wholesale: all existing rows for
        /// the group are deleted and the object's current set is inserted.
        /// </summary>
        private OptionGroup Update( OptionGroup optionGroup )
        {
            String commandText =
                "UPDATE OptionGroup SET Type = @Type " +
                "WHERE OptionGroupID = @OptionGroupID; ";

            int rows;

            DbParameter[] parameters = new DbParameter[2];
            parameters[0] = DataAccess.CreateParameterString( optionGroup.Type.ToString() );
            parameters[1] = DataAccess.CreateParameterString( optionGroup.OptionGroupID );

            rows = DataAccess.ExecuteNonQuery( commandText, parameters );

            DeleteLocales( optionGroup.OptionGroupID );
            InsertLocales( optionGroup );

            return optionGroup;
        }

        /// <summary>
        /// A null or empty stored type falls back to Text. Any other text that does not
        /// match an enum name makes Enum.Parse throw.
        /// </summary>
        private OptionGroup.OptionGroupType GetOptionGroupType( string optionGroupType )
        {
            if ( String.IsNullOrEmpty( optionGroupType ) )
                return OptionGroup.OptionGroupType.Text;
            else
                return (OptionGroup.OptionGroupType) Enum.Parse( typeof( OptionGroup.OptionGroupType ), optionGroupType );
        }

        /// <summary>
        /// Builds a group for one culture from a joined row; a locale column that is DBNull because
        /// the LEFT JOIN found no match becomes an empty string through ToString.
        /// </summary>
        private OptionGroup CreateOneFromRow( Culture culture, DataRow row )
        {
            OptionGroup optionGroup = new OptionGroup( culture );
            optionGroup.OptionGroupID = row["OptionGroupID"].ToString();
            optionGroup.Name = row["Name"].ToString();
            optionGroup.Type = GetOptionGroupType( row["Type"].ToString() );
            optionGroup.DisplayText = row["DisplayText"].ToString();

            return optionGroup;
        }

        private OptionGroupLocale CreateOneLocaleFromRow( DataRow row )
        {
            OptionGroupLocale optionGroupLocale = new OptionGroupLocale();
            optionGroupLocale.CultureID = row["CultureID"].ToString();
            optionGroupLocale.Name = row["Name"].ToString();
            optionGroupLocale.DisplayText = row["DisplayText"].ToString();

            return optionGroupLocale;
        }

        private IList<OptionGroup> ConvertTableToList( Culture defaultCulture, DataTable table )
        {
            IList<OptionGroup> list = new List<OptionGroup>();
            foreach (DataRow row in table.Rows)
                list.Add( CreateOneFromRow( defaultCulture, row ) );

            return list;
        }

        private List<ILocale> ConvertLocaleTableToList( DataTable localeTable )
        {
            List<ILocale> list = new List<ILocale>();
            foreach (DataRow row in localeTable.Rows)
                list.Add( CreateOneLocaleFromRow( row ) );

            return list;
        }

        /// <summary>
        /// Qualifies optiongroupid, in any letter case, with its table, because the search query
        /// also selects from L, which has its own OptionGroupID column; other names pass through
        /// unchanged.
        /// </summary>
        private string ConvertFieldName( string fieldName )
        {
            switch (fieldName.ToLower())
            {
                case "optiongroupid": return "OptionGroup.OptionGroupID";
                default: return fieldName;
            }
        }

        /// <summary>
        /// Returns rows startIndex through endIndex inclusive, clamped to the table: with 25 rows,
        /// 20 and 29 give rows 20 to 24, and a startIndex past the last row gives an empty list.
        /// </summary>
        private IList<OptionGroup> ConvertTableToList( Culture culture, DataTable table, int startIndex, int endIndex )
        {
            IList<OptionGroup> list = new List<OptionGroup>();
            for (int i = startIndex; i <= endIndex && i < table.Rows.Count; i++)
                list.Add( CreateOneFromRow( culture, table.Rows[i] ) );

            return list;
        }

        /// <summary>
        /// Returns an ORDER BY clause or an empty string. Text passes only if it is a
        /// comma-separated list of names made of word characters, dots or brackets, each with an
        /// optional ASC or DESC; anything else, such as text holding a semicolon or quote, is
        /// dropped and the query stays unsorted. Example: "optiongroupid desc" becomes "ORDER BY
        /// OptionGroup.optiongroupid desc ", which keeps the column from clashing with
        /// L.OptionGroupID, while "Name, Type DESC" becomes "ORDER BY Name, Type DESC ".
        /// </summary>
        private String CreateSortByText( string sortBy )
        {
            if (sortBy == null || sortBy.Trim() == "")
                return "";
            else if (!Regex.IsMatch( sortBy, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ))
                return "";
            else if (sortBy.Trim().ToLower().StartsWith( "optiongroupid" ))
                return "ORDER BY OptionGroup." + sortBy.Trim() + " ";
            else
                return "ORDER BY " + sortBy + " ";
        }

        /// <summary>
        /// Appends to the existing Locales instead of replacing them; the foreach casts each
        /// element to OptionGroupLocale, so any other ILocale type throws InvalidCastException.
        /// </summary>
        private void CopyOptionGroupLocales( OptionGroup optionGroup, IList<ILocale> locales )
        {
            foreach ( OptionGroupLocale locale in locales )
            {
                optionGroup.Locales.Add( locale );
            }
        }

        /// <summary>
        /// An OptionGroupID of "0" marks a new group and goes to Create, which assigns the
        /// identity; any other ID is updated in place. Complete is reached only when the chosen
        /// path does not throw.
        /// </summary>
        public OptionGroup Save( OptionGroup optionGroup )
        {
            OptionGroup newOptionGroup;

            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                if (optionGroup.OptionGroupID == "0")
                    newOptionGroup = Create( optionGroup );
                else
                    newOptionGroup = Update( optionGroup );

                scope.Complete();
            }

            return newOptionGroup;
        }

        /// <summary>
        /// Removes the group row, its product links, its locale rows and its Google option mapping
        /// within one DataTransactionScope.
        /// </summary>
        public void Delete( string optionGroupID )
        {
            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                String commandText =
                    "DELETE FROM OptionGroup WHERE OptionGroupID = @OptionGroupID;" +
                    "DELETE FROM ProductOptionGroup WHERE OptionGroupID = @OptionGroupID;";

                DbParameter[] parameters = new DbParameter[2];
                parameters[0] = DataAccess.CreateParameterString( optionGroupID );
                parameters[1] = DataAccess.CreateParameterString( optionGroupID );

                DataAccess.ExecuteNonQuery( commandText, parameters );

                DeleteLocales( optionGroupID );
                _googleOptionMappingAccess.Delete( optionGroupID );
                scope.Complete();
            }
        }

        /// <summary>
        /// Deletes one culture's locale rows across all groups, with no transaction scope opened
        /// here.
        /// </summary>
        public void DeleteLocalesByCultureID( string cultureID )
        {
            string comandText = "DELETE FROM OptionGroupLocale WHERE CultureID = @CultureID; ";

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( cultureID );

            DataAccess.ExecuteNonQuery( comandText, parameters );
        }

        /// <summary>
        /// The LEFT JOIN keeps the group even when it has no locale in the requested culture, in
        /// which case Name and DisplayText come back empty. The returned object also receives the
        /// locales of every culture from GetLocales, and OptionGroup.Null is returned when no group
        /// row matches.
        /// </summary>
        public OptionGroup GetOne( Culture culture, string optionGroupID )
        {
            String commandText =
                "SELECT OptionGroup.OptionGroupID, Type, Name, DisplayText " +
                "FROM OptionGroup " +
                "LEFT JOIN " +
                "    (SELECT * FROM OptionGroupLocale WHERE CultureID = @CultureID) AS L " +
                "    ON OptionGroup.OptionGroupID = L.OptionGroupID " +
                "WHERE OptionGroup.OptionGroupID = @OptionGroupID;";

            DataTable table;
            OptionGroup optionGroup;

            DbParameter[] parameters = new DbParameter[2];
            parameters[0] = DataAccess.CreateParameterString( culture.CultureID );
            parameters[1] = DataAccess.CreateParameterString( optionGroupID );

            table = DataAccess.ExecuteSelect( commandText, parameters );

            if (table.Rows.Count > 0)
            {
                optionGroup = CreateOneFromRow( culture, table.Rows[0] );
                CopyOptionGroupLocales( optionGroup, GetLocales( optionGroupID ) );

                return optionGroup;
            }
            else
                return OptionGroup.Null;
        }

        /// <summary>
        /// Unlike GetOne, this uses an INNER JOIN on OptionGroupLocale, so a group linked to the
        /// product but lacking a locale for this culture is left out of the list.
        /// </summary>
        public IList<OptionGroup> GetByProductID( Culture culture, String productID )
        {
            String commandText =
                "SELECT ProductOptionGroup.OptionGroupID, Type, Name, DisplayText, UseStock " +
                "FROM (ProductOptionGroup INNER JOIN OptionGroup " +
                "ON ProductOptionGroup.OptionGroupID = OptionGroup.OptionGroupID) " +
                "INNER JOIN OptionGroupLocale ON OptionGroup.OptionGroupID = OptionGroupLocale.OptionGroupID " +
                "WHERE ProductID = @ProductID AND OptionGroupLocale.CultureID = @CultureID;";

            DataTable table;

            DbParameter[] parameters = new DbParameter[2];
            parameters[0] = DataAccess.CreateParameterString( productID );
            parameters[1] = DataAccess.CreateParameterString( culture.CultureID );

            table = DataAccess.ExecuteSelect( commandText, parameters );

            return ConvertTableToList( culture, table );
        }

        /// <summary>
        /// Returns the locales of all cultures for the group, or an empty list when it has none.
        /// </summary>
        public IList<ILocale> GetLocales( string optionGroupID )
        {
            String commandText =
                "SELECT " + AllOptionGroupLocaleFields +
                "FROM OptionGroupLocale " +
                "WHERE OptionGroupID = @OptionGroupID; ";

            DataTable table;

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( optionGroupID );

            table = DataAccess.ExecuteSelect( commandText, parameters );

            return ConvertLocaleTableToList( table );
        }

        /// <summary>
        /// Passes an empty sort, which CreateSortByText turns into no ORDER BY clause.
        /// </summary>
        public IList<OptionGroup> GetAll( Culture culture )
        {
            return GetAll( culture, string.Empty );
        }

        /// <summary>
        /// Lists only groups that have at least one row in OptionItem. The endIndex of Rows.Count
        /// is one past the last row, but the range helper stops at the row count, so every row is
        /// returned.
        /// </summary>
        public IList<OptionGroup> GetAll( Culture culture, string sortBy )
        {
            String commandText =
                "SELECT OptionGroup.OptionGroupID, Type, Name, DisplayText " +
                "FROM OptionGroup " +
                "LEFT JOIN " +
                "    (SELECT * FROM OptionGroupLocale WHERE CultureID = @CultureID) AS L " +
                "    ON OptionGroup.OptionGroupID = L.OptionGroupID " +
                "WHERE OptionGroup.OptionGroupID in (SELECT DISTINCT OptionGroupID FROM OptionItem) " + CreateSortByText( sortBy ) +
                "; ";

            DataTable table;

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) );

            table = DataAccess.ExecuteSelect( commandText, parameters );

            return ConvertTableToList( culture, table, 0, table.Rows.Count );
        }

        public IList<OptionGroup> SearchOptionGroup( Culture culture, string sortBy,
            SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            ArrayList parameters = new ArrayList();
            parameters.Add( DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ) );

            SearchFilterHelperNew searchHelper = new SearchFilterHelperNew();

            String fieldName = ConvertFieldName( searchFilter.FieldName );
            string searchText = searchHelper.CreateCommandWithWhere( searchFilter, fieldName, parameters );

            String commandText =
                "SELECT OptionGroup.OptionGroupID, Type, " +
                "Name, DisplayText " +
                "FROM OptionGroup " +
                "LEFT JOIN " +
                "    (SELECT * FROM OptionGroupLocale WHERE CultureID = @CultureID) AS L " +
                "    ON OptionGroup.OptionGroupID = L.OptionGroupID " +
                searchText + CreateSortByText( sortBy ) +
                "; ";

            DataTable table = DataAccess.ExecuteSelect( commandText, DataAccess.ConvertArrayListToDbParameters( parameters ) );

            howManyItems = table.Rows.Count;

            table.PrimaryKey = new DataColumn[] { table.Columns["OptionGroup.OptionGroupID"] };

            return ConvertTableToList( culture, table, startIndex, endIndex );
        }

        /// <summary>
        /// WHERE 1 = 0 returns no rows, so only the column layout of the joined query is read and
        /// turned into schema items.
        /// </summary>
        public IList<TableSchemaItem> GetTableSchema()
        {
            string commandText =
                "SELECT OptionGroup.OptionGroupID, Type, " +
                "Name, DisplayText " +
                "FROM OptionGroup " +
                "LEFT JOIN " +
                "    (SELECT * FROM OptionGroupLocale) AS L " +
                "    ON OptionGroup.OptionGroupID = L.OptionGroupID WHERE 1 = 0 ";

            DataTable table = DataAccess.ExecuteSelect( commandText );

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        /// <summary>
        /// True when GetByProductID finds at least one group; because that query uses an INNER
        /// JOIN, groups lacking a locale in this culture do not count.
        /// </summary>
        public bool ProductIsOptionGroup( Culture culture, string productID )
        {
            IList<OptionGroup> optionGroupList = GetByProductID( culture, productID );

            if (optionGroupList.Count == 0)
            {
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Returns the UseStock flag of one product-to-group link. bool.TryParse accepts only
        /// "True" or "False" in any letter case, so a null result or any other text yields false.
        /// </summary>
        public bool IsUseStock( string productID, string optionGroupID )
        {
            String commandText =
                "SELECT UseStock FROM ProductOptionGroup " +
                "WHERE ProductID = @ProductID AND OptionGroupID = @OptionGroupID";

            string countResult;
            bool result;

            DbParameter[] parameters = new DbParameter[2];
            parameters[0] = DataAccess.CreateParameterString( productID );
            parameters[1] = DataAccess.CreateParameterString( optionGroupID );

            countResult = DataAccess.ExecuteScalar( commandText, parameters );

            if (bool.TryParse( countResult, out result ))
                return result;
            else
                return false;
        }
    }
}
