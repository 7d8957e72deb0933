using System.Collections;
using System.Data;

namespace Torvalio.Shared.DataAccess
{
    public static class DataAccessConverter
    {
        /// <summary>
        /// One entry per column, keyed by column name.
        /// </summary>
        public static Hashtable ConvertDataRowToHashtable( DataRow row )
        {
            Hashtable result = new Hashtable();
            foreach ( DataColumn column in row.Table.Columns )
            {
                result[ column.ColumnName ] = row[ column ];
            }
            return result;
        }
    }
}
