/*
 * Reads and writes specification item values and their per-culture display texts with
 * parameterized SQL. The main table holds the item ID and the value; the locale table holds one
 * DisplayValue per culture. Reads left-join the locale rows of the requested culture, map each row
 * to an object, and, for single-item lookups, load the locale rows of every culture into Locales.
 * Save picks insert or update from the ID and rewrites all of the value's locale rows inside a
 * transaction scope. Search builds a ROW_NUMBER query that pages on the server and returns the
 * total match count through an out parameter.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Products;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.DataAccess;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Data;

namespace Torvalio.Data
{
    public class SpecificationItemValueRepositoryNoCache : ISpecificationItemValueRepository
    {
        /// <summary>
        /// Leading and trailing spaces let these lists sit directly between SELECT and FROM.
        /// DisplayValue is unqualified because only the joined locale subquery has that column.
        /// </summary>
        private const string AllSpecificationItemValueLocaleFields = " SpecificationItemValueID , CultureID, DisplayValue ";
        private const string AllSpecificationItemValueFields = " SpecificationItemValue.SpecificationItemValueID, SpecificationItemValue.SpecificationItemID, Value, DisplayValue ";

        /// <summary>
        /// Accepts comma-separated column names made of word characters, dots and square brackets,
        /// each optionally followed by ASC or DESC, ignoring case. For example, "Value DESC,
        /// [DisplayValue]" matches, while "Value; x" fails on the semicolon and produces no ORDER
        /// BY.
        /// </summary>
        private static readonly Regex SortByPattern = new Regex(
            @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*)*$",
            RegexOptions.IgnoreCase );

        /// <summary>
        /// Reads four columns by name, so a query lacking any of them throws here. Because of the
        /// left join, DisplayValue is DBNull when the culture has no locale row, and ToString turns
        /// that into an empty string.
        /// </summary>
        private SpecificationItemValue CreateOneFromRow( Culture culture, DataRow row )
        {
            SpecificationItemValue specificationItem = new SpecificationItemValue(culture);

            specificationItem.SpecificationItemValueID = row["SpecificationItemValueID"].ToString();
            specificationItem.SpecificationItemID = row["SpecificationItemID"].ToString();
            specificationItem.Value = row["Value"].ToString();
            specificationItem.DisplayValue = row["DisplayValue"].ToString();

            return specificationItem;
        }

        /// <summary>
        /// Copies only the culture and the display text; the value ID in the row is not kept on the
        /// locale.
        /// </summary>
        private SpecificationItemValueLocale CreateOneLocaleFromRow( DataRow row )
        {
            SpecificationItemValueLocale specificationItemLocale = new SpecificationItemValueLocale();

            specificationItemLocale.CultureID = row["CultureID"].ToString();
            specificationItemLocale.DisplayValue = row["DisplayValue"].ToString();

            return specificationItemLocale;
        }

        /// <summary>
        /// The loop variable's type casts each element, so every locale in the list must be a
        /// SpecificationItemValueLocale. Items are appended to whatever Locales already holds.
        /// </summary>
        private void CopySpecificationItemLocales( SpecificationItemValue specificationItemValue, IList<ILocale> locales )
        {
            foreach ( SpecificationItemValueLocale specificationItemLocale in locales)
            {
                specificationItemValue.Locales.Add( specificationItemLocale );
            }
        }


        /// <summary>
        /// it use to convert DataTable into List
        /// DataTable >> List 
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        private IList<SpecificationItemValue> ConvertSpecificationItemTableToList( Culture culture, DataTable table )
        {
            // Maps every row of the table, unlike ConvertTableToList, which takes an index range.
            IList<SpecificationItemValue> specValueList = new List<SpecificationItemValue>();

            foreach (DataRow row in table.Rows)
            {
                specValueList.Add( CreateOneFromRow(culture, row) );
            }
            return specValueList;
        }

        /// <summary>
        /// Only the ID is qualified, because both the main table and the locale subquery expose
        /// SpecificationItemValueID and a bare name would be ambiguous in the join. The match
        /// ignores case, and any other field name passes through unchanged.
        /// </summary>
        private string ConvertFieldName( string fieldName )
        {
            switch (fieldName.ToLower())
            {
                case "specificationitemvalueid":
                    return "SpecificationItemValue.SpecificationItemValueID"; 
            }
            return fieldName;
        }

        /// <summary>
        /// Returns either an empty string or an ORDER BY clause with a trailing space. The result,
        /// or a fallback when it is empty, is placed inside ROW_NUMBER() OVER ( ).
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            // A null, blank or non-matching input gives "", and the caller supplies its own
            // fallback. For example, "specificationItemValueID desc" becomes "ORDER BY
            // SpecificationItemValue.specificationItemValueID desc ".
            if (sortBy == null || sortBy.Trim() == "" || !SortByPattern.IsMatch( sortBy ))
            {
                return "";
            }
            else if (sortBy.Trim().ToLower().StartsWith("specificationitemvalueid"))
            {
                return "ORDER BY SpecificationItemValue." + sortBy.Trim() + " ";
            }
            else
            {
                // Any other accepted text is used as given, including its surrounding whitespace.
                return "ORDER BY " + sortBy + " ";
            }
        }

        /// <summary>
        /// it use to convert DataTable into List
        /// DataTable >> List 
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        private List<ILocale> ConvertLocaleTableToList( DataTable localeTable )
        {
            // Same row-by-row mapping as the value list, but into locale objects.
            List<ILocale> localeList = new List<ILocale>();

            foreach (DataRow row in localeTable.Rows)
            {
                localeList.Add( CreateOneLocaleFromRow( row ) );
            }
            return localeList;
        }

        /// <summary>
        /// ConvertDataTableToList
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        private IList<SpecificationItemValue> ConvertTableToList( Culture culture, DataTable table, int startIndex, int endIndex )
        {
            IList<SpecificationItemValue> specValueList = new List<SpecificationItemValue>();

            // Takes rows startIndex through endIndex inclusive and stops early at the end of the
            // table. For example, a table of 3 rows read with 0..9 yields 3 items.
            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++)
            {
                specValueList.Add( CreateOneFromRow( culture, table.Rows[i] ) );
            }

            return specValueList;
        }

        private void DeleteLocales( string specificationItemValueID )
        {
            // Removes the locale rows of this value in every culture. Update uses it to clear the
            // old set before inserting the new one, and Delete uses it after removing the main
            // row.
            string query =
                "DELETE FROM SpecificationItemValueLocale " +
                "WHERE SpecificationItemValueID = @SpecificationItemValueID; ";

            // Parameters are created without names, in the same order their placeholders appear in
            // the SQL text, as in every query in this class.
            DbParameter[] param =
            {
                DataAccess.CreateParameterString( specificationItemValueID )
            };

            DataAccess.ExecuteNonQuery( query, param );
        }

        private void InsertLocales( SpecificationItemValue specificationItemValue )
        {
            // One INSERT per locale, so an empty Locales list inserts nothing. The value's ID must
            // already be set, because each row references it.
            foreach ( SpecificationItemValueLocale locale in specificationItemValue.Locales )
            {
                string query =
                "INSERT INTO SpecificationItemValueLocale " +
                "( SpecificationItemValueID, CultureID, DisplayValue ) VALUES " +
                "( @SpecificationItemValueID, @CultureID, @DisplayValue )";

                DbParameter[] param =
                {
                    DataAccess.CreateParameterString( specificationItemValue.SpecificationItemValueID ),
                    DataAccess.CreateParameterString( locale.CultureID ),
                    DataAccess.CreateParameterString( locale.DisplayValue )
                };

                DataAccess.ExecuteNonQuery( query, param );
            }
        }

        private SpecificationItemValue Create( SpecificationItemValue specificationItemValue )
        {
            // The insert and SELECT @@Identity run as one batch, so ExecuteScalar returns the new
            // row's identity. DisplayValue is not stored here; it lives only in the locale rows.
            string query =
                "INSERT INTO SpecificationItemValue " +
                "( SpecificationItemID, Value ) " +
                "VALUES ( @SpecificationItemID, @Value );" +
                "SELECT @@Identity;";

            DbParameter[] param =
            {
                DataAccess.CreateParameterString( specificationItemValue.SpecificationItemID ),
                DataAccess.CreateParameterString( specificationItemValue.Value )
            };
            
            string newID = DataAccess.ExecuteScalar( query, param );
            // The ID is written onto the passed object before InsertLocales runs, because the
            // locale rows need it. The same object is returned.
            specificationItemValue.SpecificationItemValueID = newID; 

            InsertLocales( specificationItemValue );

            return specificationItemValue;
        }

        private SpecificationItemValue Update( SpecificationItemValue specificationItem )
        {
            // Updates the main row and then replaces all of its locales, so after saving, the
            // object's Locales list is the complete set and any culture left out of it loses its
            // row.
            string query =
                "UPDATE SpecificationItemValue SET " +
                "SpecificationItemID = @SpecificationItemID, Value = @Value " +
                "WHERE SpecificationItemValueID = @SpecificationItemValueID ;";

            DbParameter[] param =
            {
                DataAccess.CreateParameterString(specificationItem.SpecificationItemID),
                DataAccess.CreateParameterString(specificationItem.Value),
                DataAccess.CreateParameterString(specificationItem.SpecificationItemValueID)
            };

            DataAccess.ExecuteNonQuery( query, param );

            DeleteLocales( specificationItem.SpecificationItemValueID );
            InsertLocales( specificationItem );

            return specificationItem;
        }

        /// <summary>
        /// Save specification item value
        /// </summary>
        /// <param name="specificationItemValue"></param>
        /// <returns>SpecificationItemValue.</returns>
        public SpecificationItemValue Save( SpecificationItemValue specificationItemValue )
        {
            SpecificationItemValue result;

            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                // An ID of "0" marks a new value and goes to Create; any other ID updates the
                // existing row.
                if (specificationItemValue.SpecificationItemValueID == "0")
                {
                    result = Create( specificationItemValue );
                }
                else
                {
                    result = Update( specificationItemValue );
                }
                // Complete is reached only when Create or Update returns without throwing, so the
                // main row and its locale rows are committed together.
                scope.Complete();
            }

            return result;
        }

        public IList<ILocale> GetLocales( string specificationItemValueID )
        {
            // Returns locale rows for all cultures; there is no culture filter here.
            string query = "SELECT " + AllSpecificationItemValueLocaleFields +
                "FROM SpecificationItemValueLocale " +
                "WHERE SpecificationItemValueID  = @SpecificationItemValueID ; ";

            DbParameter[] param =
            {
                DataAccess.CreateParameterString( specificationItemValueID )
            };

            DataTable table = DataAccess.ExecuteSelect( query, param );

            return ConvertLocaleTableToList( table );
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // WHERE 1 = 0 returns no rows but keeps the joined column set, so only the schema is
            // read.
            DataTable dataTable = DataAccess.ExecuteSelect(
                "SELECT SpecificationItemValue.SpecificationItemValueID, SpecificationItemID, Value, DisplayValue " +
                "FROM SpecificationItemValue" +
                " LEFT JOIN (SELECT * FROM SpecificationItemValueLocale) AS L ON " +
                "SpecificationItemValue.SpecificationItemValueID = L.SpecificationItemValueID " +
                "WHERE 1 = 0 ;" );

            return RepositoryUtilities.ConvertTableToSchemaItemList( dataTable );
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="specificationItemValueID"></param>
        public void Delete( string specificationItemValueID )
        {
            // The main row and its locale rows are removed in one scope and committed together by
            // Complete.
            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                string query =
                "DELETE FROM SpecificationItemValue WHERE SpecificationItemValueID = @SpecificationItemValueID;";

                DbParameter[] param =
                {
                    DataAccess.CreateParameterString( specificationItemValueID )
                };
                DataAccess.ExecuteNonQuery(query, param);

                DeleteLocales( specificationItemValueID );

                scope.Complete();
            }
        }

        /// <summary>
        /// DeleteBySpecificationItemID
        /// </summary>
        /// <param name="specificationItemID"></param>
        public void DeleteBySpecificationItemID( string specificationItemID )
        {
            // Reads the matching IDs and then calls Delete for each one, so every value and its
            // locales are removed in a separate scope. Nothing happens when no row matches.
            string query =
                "SELECT * FROM SpecificationItemValue WHERE SpecificationItemID = @SpecificationItemID;";

            DbParameter[] param =
            {
                DataAccess.CreateParameterString( specificationItemID )
            };

            DataTable table = DataAccess.ExecuteSelect( query, param );

            foreach (DataRow row in table.Rows)
            {
                Delete( row[ "SpecificationItemValueID" ].ToString() );
            }
        }

        /// <summary>
        /// DeleteLocalesByCultureID
        /// </summary>
        /// <param name="cultureID"></param>
        public void DeleteLocalesByCultureID( string cultureID )
        {
            // Removes one culture's display text across all values. The main rows stay, so later
            // reads in that culture return an empty DisplayValue for them.
            string query =
                "DELETE FROM SpecificationItemValueLocale " +
                "WHERE CultureID = @CultureID ;";

            DbParameter[] param =
            {
                DataAccess.CreateParameterString( cultureID )
            };

            DataAccess.ExecuteNonQuery(query, param);
        }

        /// <summary>
        /// GetAll
        /// </summary>
        /// <returns></returns>
        public DataTable GetAll( Culture culture )
        {
            // The locale subquery is filtered to one culture before the left join, so each value
            // appears even when the culture has no text for it. The raw four-column table is
            // returned without building objects.
            string query =
                "SELECT " + AllSpecificationItemValueFields +
                "FROM SpecificationItemValue " +
                "  LEFT JOIN (SELECT * FROM SpecificationItemValueLocale WHERE CultureID = @CultureID) AS ValueLocale " +
                "  ON SpecificationItemValue.SpecificationItemValueID = ValueLocale.SpecificationItemValueID ";

            DbParameter[] param =
            {
                DataAccess.CreateParameterString( culture.CultureID )
            };

            DataTable dataTable = DataAccess.ExecuteSelect( query, param );
            return dataTable;

        }

        /// <summary>
        /// GetOne
        /// </summary>
        /// <param name="specificationItemValueID"></param>
        /// <returns>SpecificationItemValue</returns>
        public SpecificationItemValue GetOne( Culture culture, string specificationItemValueID )
        {
            // Only the first row is used. The locales of every culture are then loaded by a second
            // query into Locales. No row gives SpecificationItemValue.Null.
            string query =
                 "SELECT " + AllSpecificationItemValueFields +
                 "FROM SpecificationItemValue " +
                 "  LEFT JOIN (SELECT * FROM SpecificationItemValueLocale WHERE CultureID = @CultureID) AS ValueLocale " +
                 "  ON SpecificationItemValue.SpecificationItemValueID = ValueLocale.SpecificationItemValueID " +
                 "WHERE SpecificationItemValue.SpecificationItemValueID = @SpecificationItemValueID; ";

            DbParameter[] param =
            {
                    DataAccess.CreateParameterString( culture.CultureID ),
                    DataAccess.CreateParameterString( specificationItemValueID )
            };

            DataTable dataTable = DataAccess.ExecuteSelect( query, param );

            if (dataTable.Rows.Count > 0)
            {
                SpecificationItemValue specificationItem = CreateOneFromRow(culture, dataTable.Rows[0]);
                CopySpecificationItemLocales( specificationItem, GetLocales( specificationItemValueID ) );

                return specificationItem;
            }
            else
                return SpecificationItemValue.Null;
        }

        /// <summary>
        /// GetOneBySpecificationItem
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="specificationItemID"></param>
        /// <param name="value"></param>
        /// <returns>SpecificationItemValue</returns>
        public SpecificationItemValue GetOneBySpecItemIDAndValue( Culture culture, string specificationItemID, string value )
        {
            // When several rows match, only the first is mapped, and its locales are loaded using
            // the ID read from that row.
            string query =
                "SELECT " + AllSpecificationItemValueFields +
                "FROM SpecificationItemValue " +
                "  LEFT JOIN (SELECT * FROM SpecificationItemValueLocale WHERE CultureID = @CultureID) AS ValueLocale " +
                "  ON SpecificationItemValue.SpecificationItemValueID = ValueLocale.SpecificationItemValueID " +
                "WHERE SpecificationItemValue.SpecificationItemID = @SpecificationItemID and Value = @Value; ";

            DbParameter[] param =
            {
                    DataAccess.CreateParameterString( culture.CultureID ),
                    DataAccess.CreateParameterString( specificationItemID ),
                    DataAccess.CreateParameterString( value )
            };

            DataTable dataTable = DataAccess.ExecuteSelect( query, param );

            if (dataTable.Rows.Count > 0)
            {
                SpecificationItemValue specificationItem = CreateOneFromRow(culture, dataTable.Rows[0]);
                CopySpecificationItemLocales( specificationItem, GetLocales( specificationItem.SpecificationItemValueID ) );

                return specificationItem;
            }
            else
                return SpecificationItemValue.Null;
        }

        /// <summary>
        /// GetOneByValue
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns>SpecificationItemValue</returns>
        public SpecificationItemValue GetOneByValue( Culture culture, string value )
        {
            // The value is matched across all specification items, so the first of possibly
            // several rows is returned.
            string query =
                "SELECT " + AllSpecificationItemValueFields +
                "FROM SpecificationItemValue " +
                "  LEFT JOIN (SELECT * FROM SpecificationItemValueLocale WHERE CultureID = @CultureID) AS ValueLocale " +
                "  ON SpecificationItemValue.SpecificationItemValueID = ValueLocale.SpecificationItemValueID " +
                "WHERE SpecificationItemValue.Value = @Value; ";

            DbParameter[] param =
            {
                    DataAccess.CreateParameterString( culture.CultureID ),
                    DataAccess.CreateParameterString( value )
            };

            DataTable dataTable = DataAccess.ExecuteSelect( query, param );

            if (dataTable.Rows.Count > 0)
            {
                SpecificationItemValue specificationItem = CreateOneFromRow(culture, dataTable.Rows[0]);
                CopySpecificationItemLocales( specificationItem, GetLocales( specificationItem.SpecificationItemValueID ) );

                return specificationItem;
            }
            else
                return SpecificationItemValue.Null;
        }

        /// <summary>
        /// Gets the by specification item ID.
        /// </summary>
        /// <param name="culture">The culture.</param>
        /// <param name="specificationItemID">The specification item ID.</param>
        /// <returns>IList.</returns>
        public IList<SpecificationItemValue> GetBySpecificationItemID( Culture culture, string specificationItemID )
        {
            // Unlike the single-item reads, these objects get no Locales; each carries only the
            // requested culture's DisplayValue.
            string query =
                "SELECT " + AllSpecificationItemValueFields +
                "FROM SpecificationItemValue " +
                "  LEFT JOIN (SELECT * FROM SpecificationItemValueLocale WHERE CultureID = @CultureID) AS ValueLocale " +
                "  ON SpecificationItemValue.SpecificationItemValueID = ValueLocale.SpecificationItemValueID " +
                "WHERE SpecificationItemValue.SpecificationItemID = @SpecificationItemID; ";

            DbParameter[] param =
            {
                    DataAccess.CreateParameterString( culture.CultureID ),
                    DataAccess.CreateParameterString( specificationItemID )
            };

            DataTable dataTable = DataAccess.ExecuteSelect( query, param );

            return ConvertSpecificationItemTableToList( culture, dataTable );
        }

        /// <summary>
        /// Get list of SpecValues by Specification Item ID
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="specificationItemID"></param>
        /// <param name="sortBy"></param>
        /// <param name="searchfilter"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="howManyItems"></param>
        /// <returns>IList<SpecificationItemValue></returns>
        public IList<SpecificationItemValue> SearchSpecificationItemValue( Culture culture, 
            string specificationItemID, string sortBy, SearchFilter searchfilter,
            int startIndex, int endIndex, out int howManyItems )
        {
            // Goes through ConvertFieldName so that filtering on the ID uses the qualified,
            // unambiguous column.
            string filterFieldName = ConvertFieldName( searchfilter.FieldName );

            ArrayList paramsArrayList = new ArrayList();
            
            // Parameters are collected in the order their placeholders appear in the final SQL:
            // @CultureID first, then the filter's placeholders in the where clause, then
            // @SpecificationItemID.
            paramsArrayList.Add( 
                DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID(culture) ) );

            SearchFilterHelperNew searchFilterHelper = new SearchFilterHelperNew ();
            // The helper appends its own parameters to the same list. The SQL that follows its
            // text starts with AND, so the query depends on the clause being a WHERE condition
            // that ends in whitespace.
            string whereClause = searchFilterHelper.CreateCommandWithWhere ( searchfilter, filterFieldName, paramsArrayList);
            
            paramsArrayList.Add(
                DataAccess.CreateParameterString( specificationItemID) );

            string sortByText = CreateSortByText(sortBy);
            // ROW_NUMBER needs an ORDER BY inside OVER, and ordering by ID keeps page boundaries
            // stable when no usable sort is given.
            if (sortByText == "")
                sortByText = "ORDER BY SpecificationItemValue.SpecificationItemValueID ";

            // The derived table is aliased SpecificationItemValue, so sort text such as
            // SpecificationItemValue.SpecificationItemValueID resolves against it. COUNT(*) OVER
            // () puts the full match count on every row before paging trims them.
            string innerQuery =
                "SELECT ROW_NUMBER() over ( " + sortByText + ") as rownum, COUNT(*) over () as TotalCount, " +
                " * FROM (" +
                "SELECT " + AllSpecificationItemValueFields + 
                "FROM SpecificationItemValue " +
                "  LEFT JOIN (SELECT * FROM SpecificationItemValueLocale WHERE CultureID = @CultureID) AS ValueLocale " +
                "  ON SpecificationItemValue.SpecificationItemValueID = ValueLocale.SpecificationItemValueID " +
                whereClause +
                "AND SpecificationItemID = @SpecificationItemID " +
                ") AS SpecificationItemValue ";

            // Zero-based indexes become one-based row numbers, and BETWEEN is inclusive. For
            // example, startIndex 10 and endIndex 19 select rows 11 through 20.
            string query =
                    " with SearchResult as (" + innerQuery +
                    ") " +
                    " select * from SearchResult where rownum between " + (startIndex + 1).ToString() + " and " + (endIndex + 1).ToString() +
                    ";";

            DataTable dataTable = DataAccess.ExecuteSelect( query, DataAccess.ConvertArrayListToDbParameters(paramsArrayList) );
            // This is the total number of matches, not only the rows in the returned page.
            howManyItems = dataTable.Rows.Count > 0 ? Convert.ToInt32( dataTable.Rows[0]["TotalCount"] ) : 0;

            // The table already holds only the requested page, so indexes 0 through endIndex -
            // startIndex take all of it; for 10..19 that is 0..9.
            return ConvertTableToList( culture, dataTable, 0, endIndex - startIndex );
        }

        public bool IsSpecificationItemValueExist( string value, string specificationItemID )
        {
            // Only the presence of a row is checked; one or more matches give true.
            string query = "SELECT SpecificationItemValueID " + "FROM SpecificationItemValue " +
            "WHERE SpecificationItemID = @ID AND Value = @Value; ";

            DbParameter[] param =
            {
                DataAccess.CreateParameterString( specificationItemID ),
                DataAccess.CreateParameterString( value )
            };

            DataTable dataTable = DataAccess.ExecuteSelect( query, param );

            if (dataTable.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }
    }
}
