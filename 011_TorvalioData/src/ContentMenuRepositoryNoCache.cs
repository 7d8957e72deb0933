/*
 * Reads and writes ContentMenu rows directly through DataAccess, with no caching, passing supplied
 * values as parameters. Save picks an insert or an update by the entity's ID. GetOne maps a
 * matching row into a ContentMenu, and GetTableSchema describes the table's columns.
 * CreateOneFromRow turns one DataRow into an entity, and the ConvertTableToList overloads apply it
 * across a range of rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Contents;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;


namespace Torvalio.Data
{
    public class ContentMenuRepositoryNoCache : IContentMenuRepository
    {
        #region Private

        private const string AllContentMenuFields = "ContentMenuID, IsEnabled ";

        private ContentMenu Create( ContentMenu contentmenu )
        {
            string sql =
                 @"INSERT INTO ContentMenu
                  (
                    IsEnabled
                  )
                  VALUES
                  (
                    @IsEnabled
                  )
                  ;SELECT @@Identity; ";
            string newID;

            DbParameter[] paramList =
            {
                DataAccess.CreateParameterBool("IsEnabled", contentmenu.IsEnabled),
            };

            newID = DataAccess.ExecuteScalar( sql, paramList );
            contentmenu.ContentMenuID = newID;

            return contentmenu;
        }

        /// <summary>
        /// Updates IsEnabled on the row whose ContentMenuID matches and returns the object passed
        /// in unchanged.
        /// </summary>
        private ContentMenu Update( ContentMenu contentmenu )
        {
            string sql =
               @"UPDATE ContentMenu
                SET IsEnabled = @IsEnabled
                WHERE ContentMenuID = @ContentMenuID; ";

            DbParameter[] paramList =
            {
                DataAccess.CreateParameterBool("IsEnabled", contentmenu.IsEnabled),
                DataAccess.CreateParameterString("ContentMenuID", contentmenu.ContentMenuID ),
            };

            DataAccess.ExecuteNonQuery( sql, paramList );

            return contentmenu;
        }

        private ContentMenu CreateOneFromRow( DataRow row )
        {
            ContentMenu contentmenu = new ContentMenu();

            contentmenu.ContentMenuID = row["ContentMenuID"].ToString();
            contentmenu.IsEnabled = ConvertUtilities.ToBoolean( row["IsEnabled"] );    
            return contentmenu;
        }

        private IList<ContentMenu> ConvertTableToList( DataTable table )
        {
            // Passes Rows.Count as the end index; the range overload's bounds check caps it, so
            // every row is converted.
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        private IList<ContentMenu> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            var list = new List<ContentMenu>();

            // endIndex is inclusive and capped by the row count: with 5 rows, start 1 and end 3
            // give rows 1, 2 and 3, while end 9 stops after row 4.
            for (int i = startIndex; i <= endIndex && i < table.Rows.Count; i++)
                list.Add( CreateOneFromRow( table.Rows[i] ) );

            return list;
        }

        #endregion

        #region Public
        public ContentMenu Save( ContentMenu contentmenu )
        {
            ContentMenu newContentMenu;

            // An ID of "0" marks an entity not yet stored, so it is inserted; any other ID is
            // treated as an existing row to update.
            if (contentmenu.ContentMenuID == "0")
                newContentMenu = Create( contentmenu );
            else
                newContentMenu = Update( contentmenu );

            return newContentMenu;
        }

        public ContentMenu GetOne( string contentmenuID )
        {
            string sql =
             @"SELECT ContentMenuID, IsEnabled
                FROM ContentMenu
              WHERE ContentMenuID = @ContentMenuID; ";

            DataTable table;

            DbParameter[] paramList =
            {
                DataAccess.CreateParameterString("ContentMenuID", contentmenuID )
            };

            table = DataAccess.ExecuteSelect( sql, paramList );

            // If no row matches, ContentMenu.Null is returned; if several match, only the first is
            // used.
            if (table.Rows.Count > 0)
                return CreateOneFromRow( table.Rows[0] );
            else
                return ContentMenu.Null;
        }

        public void Delete( string contentmenuID )
        {
            string sqlContent =
                @"DELETE FROM ContentMenu
                  WHERE ContentMenuID = @ContentMenuID; ";

            DbParameter[] paramList =
            {
                DataAccess.CreateParameterString("ContentMenuID", contentmenuID )
            };

            DataAccess.ExecuteNonQuery( sqlContent, paramList );
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            DataTable schemaTable = DataAccess.ExecuteSelect(
                @"SELECT ContentMenuID, IsEnabled FROM ContentMenu WHERE 0 = 1; " );
            return RepositoryUtilities.ConvertTableToSchemaItemList( schemaTable );
        }

        #endregion
    }
}
