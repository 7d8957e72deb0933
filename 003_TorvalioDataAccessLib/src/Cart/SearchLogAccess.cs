/*
 * Appends search keyword records to the SearchLog table and can empty it. One Create overload
 * takes SearchDate from the caller. The other leaves SearchDate out of the insert, so its value
 * comes from the table.
 */
using System;
using Torvalio.Shared.DataAccess;

namespace Torvalio.DataAccessLib.Cart
{
    public static class SearchLogAccess
    {
        public static void Create( string keyword, DateTime searchDate, Boolean isFound )
        {
            string sql =
                "INSERT INTO SearchLog" +
                "( Keyword, SearchDate, IsFound ) " + 
                "VALUES " +
                "( @Keyword, @SearchDate, @IsFound )";

            DataAccess.ExecuteNonQuery( sql,
                DataAccess.CreateParameterString( keyword ),
                DataAccess.CreateParameterDateTime( searchDate ),
                DataAccess.CreateParameterBool( isFound ) );
        }
        public static void Create( string keyword, Boolean isFound )
        {
            // SearchDate is absent from both the column list and VALUES, so only the keyword and
            // the found flag are written.
            string sql =
                "INSERT INTO SearchLog" +
                "( Keyword, IsFound ) " +
                "VALUES " +
                "( @Keyword, @IsFound );";

            DataAccess.ExecuteNonQuery( sql,
                DataAccess.CreateParameterString( keyword ),
                DataAccess.CreateParameterBool( isFound ) );
        }
        public static void DeleteAll()
        {
            // Deletes every logged search, with no filter.
            DataAccess.ExecuteNonQuery( "DELETE FROM SearchLog" );
        }
    }
}
