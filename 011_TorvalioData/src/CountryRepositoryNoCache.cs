/*
 * Reads and writes rows of the Country table with parameterized SQL sent through DataAccess,
 * without any caching layer. Writes pass each Country property as a positional parameter. Reads
 * turn each returned DataRow into a Country. GetOne and GetOneByName return Country.Null when
 * nothing matches. GetAll builds its WHERE and ORDER BY text from an enabled filter and a
 * caller-supplied sort string, which must pass a whitelist pattern before it is added to the
 * query.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Data.Common;
using System.Data;
using Torvalio.Domain;
using Torvalio.DataAccessLib;
using Torvalio.Domain.Stores;
using Torvalio.Shared.Utilities;
using Torvalio.Base.Data;
using Torvalio.Domain.Users;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Data
{
    /// <summary>
    /// Implements ICountryRepository directly against the database, with CountryCode as the key
    /// used by GetOne, Update and Delete.
    /// </summary>
    public class CountryRepositoryNoCache : Domain.DataInterfaces.ICountryRepository
    {
        /// <summary>
        /// The column list ends with a space so that "SELECT " + allFields + "FROM ..." joins into
        /// valid SQL; its columns must match the names CreateOneFromRow reads.
        /// </summary>
        private const string allFields = "CountryCode, CommonName, FormalName, CountryType, CountrySubType, Sovereignty, Capital, CurrencyCode, CurrencyName, TelephoneCode, CountryCode3, CountryNumber, InternetCountryCode, SortOrder, Enabled ";

        /// <summary>
        /// Accepts one or more comma-separated column names made of letters, digits, underscores,
        /// brackets and dots, each optionally followed by ASC or DESC in any case, e.g. "SortOrder,
        /// CommonName desc"; semicolons, quotes and parentheses cannot match.
        /// </summary>
        private static readonly Regex sortByPattern = new Regex( @"^\s*[A-Za-z0-9_\[\]\.]+(\s+(ASC|DESC))?\s*(,\s*[A-Za-z0-9_\[\]\.]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase );

        /// <summary>
        /// Returns an ORDER BY clause with a trailing space, or an empty string when sortBy is
        /// null, blank or fails the pattern, so a rejected sort leaves the query unsorted instead
        /// of failing. For example, "SortOrder DESC" gives "ORDER BY SortOrder DESC ".
        /// </summary>
        private string CreateSortByText(string sortBy)
        {
            if (sortBy == null || sortBy.Trim() == "")
                return "";
            else if (!sortByPattern.IsMatch( sortBy ))
                return "";
            else
                return "ORDER BY " + sortBy + " ";
        }

        private Country CreateCountry(Country country)
        {
            string sql =
                "INSERT INTO Country" +
                "( CountryCode, CommonName, FormalName, CountryType, CountrySubType, Sovereignty, Capital, CurrencyCode, CurrencyName, TelephoneCode, CountryCode3, CountryNumber, InternetCountryCode, SortOrder, Enabled )" +
                " VALUES " +
                "( @CountryCode, @CommonName, @FormalName, @CountryType, @CountrySubType, @Sovereignty, @Capital, @CurrencyCode, @CurrencyName, @TelephoneCode, @CountryCode3, @CountryNumber, @InternetCountryCode, @SortOrder, @Enabled );SELECT @@Identity; ";

            // Values are listed in the same order as the placeholders in the INSERT, so a new
            // column needs a matching entry at the same position in both.
            DbParameter[] parameters = {
                DataAccess.CreateParameterString(country.CountryCode),
                DataAccess.CreateParameterString(country.CommonName),
                DataAccess.CreateParameterString(country.FormalName),
                DataAccess.CreateParameterString(country.CountryType),
                DataAccess.CreateParameterString(country.CountrySubType),
                DataAccess.CreateParameterString(country.Sovereignty),
                DataAccess.CreateParameterString(country.Capital),
                DataAccess.CreateParameterString(country.CurrencyCode),
                DataAccess.CreateParameterString(country.CurrencyName),
                DataAccess.CreateParameterString(country.TelephoneCode),
                DataAccess.CreateParameterString(country.CountryCode3),
                DataAccess.CreateParameterString(country.CountryNumber),
                DataAccess.CreateParameterString(country.InternetCountryCode),
                DataAccess.CreateParameterInt32(country.SortOrder),
                DataAccess.CreateParameterBool(country.Enabled)
            };
            object obj = DataAccess.ExecuteScalar( sql, parameters );

            // The caller gets back the same instance it passed in, unchanged.
            return country;
        }

        /// <summary>
        /// Renames the key as part of the update: the first parameter is the new code and the last
        /// is the country's current code, used to find the row. Renaming "AA" to "BB" matches the
        /// row with "AA" and writes "BB" into its CountryCode.
        /// </summary>
        private Country UpdateCountry(Country country, string newCountryCode)
        {
            string sql =
                "UPDATE Country " +
                "SET CountryCode = @CountryCodeNew, CommonName = @CommonName, FormalName = @FormalName, CountryType = @CountryType, CountrySubType = @CountrySubType, Sovereignty = @Sovereignty, Capital = @Capital, CurrencyCode = @CurrencyCode, CurrencyName = @CurrencyName, TelephoneCode = @TelephoneCode, CountryCode3 = @CountryCode3, CountryNumber = @CountryNumber, InternetCountryCode = @InternetCountryCode, SortOrder = @SortOrder, Enabled = @Enabled " +
                "WHERE CountryCode = @CountryCodeOld; ";

            DbParameter[] parameters = {
                DataAccess.CreateParameterString(newCountryCode),
                DataAccess.CreateParameterString(country.CommonName),
                DataAccess.CreateParameterString(country.FormalName),
                DataAccess.CreateParameterString(country.CountryType),
                DataAccess.CreateParameterString(country.CountrySubType),
                DataAccess.CreateParameterString(country.Sovereignty),
                DataAccess.CreateParameterString(country.Capital),
                DataAccess.CreateParameterString(country.CurrencyCode),
                DataAccess.CreateParameterString(country.CurrencyName),
                DataAccess.CreateParameterString(country.TelephoneCode),
                DataAccess.CreateParameterString(country.CountryCode3),
                DataAccess.CreateParameterString(country.CountryNumber),
                DataAccess.CreateParameterString(country.InternetCountryCode),
                DataAccess.CreateParameterInt32(country.SortOrder),
                DataAccess.CreateParameterBool(country.Enabled),
                DataAccess.CreateParameterString(country.CountryCode)
            };
            DataAccess.ExecuteNonQuery( sql, parameters );

            // Only after the row is written does the passed object take the new code, so it
            // matches the database row when returned.
            country.CountryCode = newCountryCode;
            return country;
        }

        /// <summary>
        /// Text columns go through ToString, so a DBNull value becomes an empty string rather than
        /// null; SortOrder and Enabled go through ConvertUtilities.
        /// </summary>
        private Country CreateOneFromRow(DataRow row)
        {
            Country country = new Country();
            country.CommonName = row["CommonName"].ToString();
            country.FormalName = row["FormalName"].ToString();
            country.CountryType = row["CountryType"].ToString();
            country.CountrySubType = row["CountrySubType"].ToString();
            country.Sovereignty = row["Sovereignty"].ToString();
            country.Capital = row["Capital"].ToString();
            country.CurrencyCode = row["CurrencyCode"].ToString();
            country.CurrencyName = row["CurrencyName"].ToString();
            country.TelephoneCode = row["TelephoneCode"].ToString();
            country.CountryCode = row["CountryCode"].ToString();
            country.CountryCode3 = row["CountryCode3"].ToString();
            country.CountryNumber = row["CountryNumber"].ToString();
            country.InternetCountryCode = row["InternetCountryCode"].ToString();
            country.SortOrder = ConvertUtilities.ToInt32( row["SortOrder"] );
            country.Enabled = ConvertUtilities.ToBoolean(row["Enabled"]);
            return country;
        }

        private IList<Country> ConvertTableToList(DataTable table)
        {
            IList<Country> countries = new List<Country>();
            for (int i = 0; i < table.Rows.Count; i++)
                countries.Add(CreateOneFromRow(table.Rows[i]));

            return countries;
        }

        #region ICountryRepository Members

        public Country Create(Country country)
        {
            return CreateCountry(country);
        }

        public Country Update(Country country)
        {
            // Passing the country's own code as the new code keeps the key as it is and only
            // updates the other columns.
            return UpdateCountry(country, country.CountryCode);
        }

        public Country Update(Country country, string newCountryCode)
        {
            return UpdateCountry(country, newCountryCode);
        }

        public Country GetOne(string countryCode)
        {
            string sql =
                "SELECT " + allFields +
                "FROM Country " +
                "WHERE CountryCode = @CountryCode;";

            DataTable table;
            DbParameter[] parameters = {
                DataAccess.CreateParameterString(countryCode)};
            table = DataAccess.ExecuteSelect( sql, parameters );

            // If several rows match, only the first is used; with no rows the shared Country.Null
            // value is returned instead of null.
            if (table.Rows.Count > 0)
                return CreateOneFromRow(table.Rows[0]);
            else
                return Country.Null;
        }

        /// <summary>
        /// Matches CommonName exactly, with the same first-row and Country.Null rules as GetOne.
        /// </summary>
        public Country GetOneByName(string countryName)
        {
            string sql =
                "SELECT " + allFields +
                "FROM Country " +
                "WHERE CommonName = @CommonName;";

            DataTable table;
            DbParameter[] parameters = {
                DataAccess.CreateParameterString(countryName)};
            table = DataAccess.ExecuteSelect( sql, parameters );

            if (table.Rows.Count > 0)
                return CreateOneFromRow(table.Rows[0]);
            else
                return Country.Null;
        }

        public void Delete(string countryCode)
        {
            string sql = "DELETE FROM Country WHERE CountryCode = @CountryCode; ";

            DbParameter[] parameters = {
                DataAccess.CreateParameterString(countryCode)
            };
            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        public IList<Country> GetAll(BoolFilter enabled, string sortBy)
        {
            // "WHERE 1 = 1" gives the clause a fixed start so the enabled-flag filter text can
            // follow directly; the sort clause comes last, and when it is empty the database
            // returns rows in no guaranteed order.
            string sql =
            "SELECT " + allFields +
            "FROM Country " +
            "WHERE 1 = 1 " +
            FlagFilterHelper.CreateFlagFilterWithAnd( "Enabled", RepositoryUtilities.ConvertToFlagFilter(enabled) ) +
            CreateSortByText(sortBy);

            DataTable table = DataAccess.ExecuteSelect( sql );
            return ConvertTableToList(table);
        }


        /// <summary>
        /// Removes every row in the Country table with no condition.
        /// </summary>
        public void DeleteAll()
        {
            DataAccess.ExecuteNonQuery("DELETE FROM Country;");
        }
        #endregion
    }
}
