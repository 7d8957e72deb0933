/*
 * Small conversions used by repositories: a BoolFilter mapped to the FlagFilter member of the same
 * name, a DataTable column read as strings, a table's columns turned into name and type schema
 * items, and a culture's ID.
 */
using System.Collections.Generic;
using System.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Shared.Utilities;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Base.Data
{
    public static class RepositoryUtilities
    {
        public static FlagFilter ConvertToFlagFilter( this BoolFilter boolFilter )
        {
            string value = boolFilter.ToString();
            // The mapping goes by member name, so it relies on each BoolFilter member having a
            // FlagFilter member spelled the same way.
            return EnumUtilities<FlagFilter>.Parse( value );
        }

        public static IList<string> ConvertTableToStringList( DataTable table, string columnName )
        {
            IList<string> result = new List<string>();
            foreach(DataRow row in table.Rows)
            {
                // A DBNull cell becomes an empty string, since DBNull.ToString returns empty.
                result.Add( row[columnName].ToString() );
            }
            return result;
        }

        public static IList<TableSchemaItem> ConvertTableToSchemaItemList( DataTable table )
        {
            IList<TableSchemaItem> result = new List<TableSchemaItem>();
            foreach(DataColumn column in table.Columns)
            {
                result.Add( new TableSchemaItem( column.ColumnName, column.DataType ) );
            }
            return result;
        }

        public static string GetCultureID( Culture culture )
        {
            return culture.CultureID;
        }
    }
}
