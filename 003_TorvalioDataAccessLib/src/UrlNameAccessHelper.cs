/*
 * Derives URL names from display names and stores them in the UrlName column of a table whose name
 * and key column are given to the constructor and inserted into the SQL text. A name is reduced to
 * letters and digits, with underscores for everything else, then made unique by appending "-" and
 * a letter suffix. Single-row methods check uniqueness against the database, excluding the row's
 * own key, before writing the result. The UpdateUrlNameAll overloads read names from the matching
 * Locale table for DataAccessHelper.UrlCultureID and check only against names assigned earlier in
 * the same pass.
 */
using System;
using System.Collections;
using System.Data;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using System.Text;
using System.Collections.Generic;

namespace Torvalio.DataAccessLib
{
    public class UrlNameAccessHelper
    {
        /// <summary>
        /// Column positions in rows from GetHostDataAll, matching its SELECT list: key first, then
        /// Name.
        /// </summary>
        private const int PrimaryKeyIndex = 0;
        private const int NameIndex = 1;
        /// <summary>
        /// Digit count requested from RandomUtilities for cultures other than the URL culture.
        /// </summary>
        private const int RandomUrlDigitsCount = 7;

        private string _tableName;
        private string _primaryKey;

        public UrlNameAccessHelper( string tableName, string primaryKey )
        {
            _tableName = tableName;
            _primaryKey = primaryKey;
        }

        private bool IsUrlNameEmpty( string primaryKeyID )
        {
            string commandText =
                "SELECT UrlName FROM " + _tableName +
                " WHERE " + _primaryKey + " = @PrimaryKeyID; ";

            string result = DataAccess.ExecuteScalar(
                commandText,
                DataAccess.CreateParameterString( primaryKeyID ) );

            return ( String.IsNullOrEmpty( result ) );
        }

        private bool IsUrlNameExisting( DataTable table, string urlName )
        {
            foreach (DataRow row in table.Rows)
            {
                if (String.Equals( row["UrlName"].ToString(), urlName, StringComparison.OrdinalIgnoreCase ))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsUrlNameExisting( IDictionary existingUrlNames, string urlName )
        {
            // Keys are stored lowercased, so the lookup is case-insensitive like the DataTable
            // overload.
            return existingUrlNames.Contains( urlName.ToLower() );
        }

        private void AddNewUrlName( IDictionary existingUrlNames, string newName )
        {
            existingUrlNames[newName.ToLower()] = "";
        }

        // Append-with-a/b/...
        private string ConvertToUrlName( string primaryKeyID, string name, bool isLocale )
        {
            string baseUrlName = CreateBaseUrlName( name );

            // The LIKE prefix fetches only names that could clash; underscores in the base act as
            // single-character wildcards, which can only add rows, and the exact comparison below
            // decides.
            string commandText =
                "SELECT UrlName FROM " + _tableName + " WHERE UrlName LIKE @UrlName AND " +
                    _primaryKey + " <> @PrimaryKeyID; ";

            DataTable table = DataAccess.ExecuteSelect(
                commandText,
                DataAccess.CreateParameterString( baseUrlName + "%" ),
                DataAccess.CreateParameterString( primaryKeyID ) );

            string urlName = baseUrlName;
            // With "Paris" taken, index 1 yields "Paris-b", then "Paris-c" and so on until a free
            // name is found.
            if (IsUrlNameExisting( table, urlName ))
            {
                int index = 1;
                do
                {
                    urlName = baseUrlName + '-' + ConvertToCharacterIndex( index++ );
                }
                while (IsUrlNameExisting( table, urlName ));
            }

            return urlName;
        }

        private string CreateBaseUrlName( string name )
        {
            // Composing to form C lets a letter and its combining accent be tested as a single
            // character.
            string normalizedName = name.Normalize( NormalizationForm.FormC );

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < normalizedName.Length; i++)
            {
                if ( StringUtilities.IsUnicodeLetterOrDigit( normalizedName[i] ) )
                    sb.Append( normalizedName[i] );
                else                                      
                    sb.Append( '_' );                       // append underscore
            }

            // For example, "Café Paris!" becomes "Café_Paris_" and then "Café_Paris"; leading and
            // trailing underscores are trimmed while inner ones stay.
            return sb.ToString().Trim( new char[] { ' ', '_' } );
        }

        private string ConvertToUrlName( IDictionary existingUrlNames, string name )
        {
            string baseUrlName = CreateBaseUrlName( name );

            string urlName = baseUrlName;
            if (IsUrlNameExisting( existingUrlNames, urlName ))
            {
                int index = 1;
                do
                {
                    urlName = baseUrlName + '-' + ConvertToCharacterIndex( index++ );
                }
                while (IsUrlNameExisting( existingUrlNames, urlName ));
            }

            return urlName;
        }

        /// <summary>
        /// Writes index in base 26 with 'a' as zero, most significant digit first: 1 gives "b", 25
        /// gives "z", 26 gives "ba", 27 gives "bb", and 0 would give an empty string.
        /// </summary>
        private static string ConvertToCharacterIndex( int index )
        {
            string result = string.Empty;

            int num = index;

            while (num != 0)
            {
                int remainder;
                num = Math.DivRem( num, 26, out remainder );
                result = Convert.ToChar( 'a' + remainder ) + result;
            }

            return result;
        }

        private void UpdateDatabase( string urlName, string primaryKeyID )
        {
            string commandText =
                "UPDATE " + _tableName + " SET UrlName = @UrlName WHERE " + _primaryKey + " = @PrimaryKeyID; ";

            DataAccess.ExecuteNonQuery(
                commandText,
                DataAccess.CreateParameterString( urlName ),
                DataAccess.CreateParameterString( primaryKeyID ) );
        }

        /// <summary>
        /// Reads from the table named _tableName plus "Locale", limited to the URL culture and one
        /// exact Name.
        /// </summary>
        private DataTable GetHostDataAll( string name )
        {
            string commandText =
            "SELECT " + _primaryKey + ", Name FROM " + _tableName + "Locale " +
            "WHERE CultureID = @CultureID AND Name = @Name; ";

            DataTable table = DataAccess.ExecuteSelect(
                commandText,
                DataAccess.CreateParameterString( DataAccessHelper.UrlCultureID ),
                DataAccess.CreateParameterString( name ) );

            return table;
        }

        private DataTable GetHostDataAll()
        {
            string commandText =
            "SELECT " + _primaryKey + ", Name FROM " + _tableName + "Locale " +
            "WHERE CultureID = @CultureID; ";

            DataTable table = DataAccess.ExecuteSelect(
                commandText,
                DataAccess.CreateParameterString( DataAccessHelper.UrlCultureID ) );

            return table;
        }
 
        /// <summary>
        /// Returns a candidate without writing it; the empty key keeps every row whose key is not
        /// empty in the clash check.
        /// </summary>
        public string CreateLocaleUrlName( string name )
        {
            return ConvertToUrlName( string.Empty, name, true );
        }
        
        public string UpdateUrlName( string primaryKeyID, string name )
        {
            // Excluding the row's own key lets a row keep its current URL name when its name is
            // unchanged.
            string urlName = ConvertToUrlName( primaryKeyID, name, false );
            UpdateDatabase( urlName, primaryKeyID );

            return urlName;
        }

        public string CreateUrlName( string cultureID, string primaryKeyID, string name )
        {
            // Only the URL culture derives the name from the text; other cultures get a random
            // value of RandomUrlDigitsCount digits, run through the same uniqueness path and
            // written.
            if (cultureID == DataAccessHelper.UrlCultureID)
            {
                return UpdateUrlName( primaryKeyID, name );
            }
            else
            {
                return UpdateUrlName( primaryKeyID,
                    RandomUtilities.RandomNumberNDigits( UrlNameAccessHelper.RandomUrlDigitsCount ) );
            }
        }

        /// <summary>
        /// Returns null and writes nothing for any other culture.
        /// </summary>
        public string UpdateUrlNameConditionally( string cultureID, string primaryKeyID, string name )
        {
            if (cultureID == DataAccessHelper.UrlCultureID)
            {
                return UpdateUrlName( primaryKeyID, name );
            }
            else
                return null;
        }

        /// <summary>
        /// Both no-culture variants always derive and store the name, whatever the row's culture.
        /// </summary>
        public string CreateNoCultureUrlName( string primaryKeyID, string name )
        {
            return UpdateUrlName( primaryKeyID, name );
        }

        public string UpdateNoCultureUrlNameConditionally( string primaryKeyID, string name )
        {
            return UpdateUrlName( primaryKeyID, name );
        }

        public void UpdateUrlNameAll( string name )
        {
            Hashtable existingUrlNames = new Hashtable();
            DataTable hostDataTable = GetHostDataAll( name );
            foreach (DataRow row in hostDataTable.Rows)
            {
                // Each row's name is made unique against names given earlier in this pass, then
                // written; three rows named "Rome" get "Rome", "Rome-b" and "Rome-c".
                string urlName = ConvertToUrlName( existingUrlNames, row[NameIndex].ToString() );
                UpdateDatabase( urlName, row[PrimaryKeyIndex].ToString() );
                // Recording after the write makes the next row with the same base see this name as
                // taken.
                AddNewUrlName( existingUrlNames, urlName );
            }
        }

        /// <summary>
        /// Same pass over every URL-culture row of the Locale table, whatever its name.
        /// </summary>
        public void UpdateUrlNameAll()
        {
            Hashtable existingUrlNames = new Hashtable();
            DataTable hostDataTable = GetHostDataAll();
            foreach (DataRow row in hostDataTable.Rows)
            {
                string urlName = ConvertToUrlName( existingUrlNames, row[NameIndex].ToString() );
                UpdateDatabase( urlName, row[PrimaryKeyIndex].ToString() );
                AddNewUrlName( existingUrlNames, urlName );
            }
        }
    }
}
