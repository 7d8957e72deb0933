/*
 * Reads and writes content menu items and their per-culture text in the ContentMenuItem and
 * ContentMenuItemLocale tables, and each call goes straight to the database. Reads LEFT JOIN each
 * item to its locale row for one culture, so an item without text in that culture still comes
 * back, with empty Name, Description and UrlName, and CreateOneFromRow turns each row into a
 * ContentMenuItem. Save runs Create or Update inside a DataTransactionScope, and both finish by
 * writing the item's locale rows through InsertLocales, with Update deleting the old ones first.
 * Any caller's sort text must pass IsValidSortBy before CreateSortByText places it in an ORDER BY
 * clause. The rearrange methods read a menu's items in SortOrder order and renumber them from 1
 * through UpdateSortOrder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.DataAccessLib;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Contents;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Stores;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
	public class ContentMenuItemRepositoryNoCache : IContentMenuItemRepository
	{
		/// <summary>
		/// Set up with the locale table and its ID column; InsertLocales uses it to rebuild every
		/// locale's UrlName from its Name, so a UrlName the caller set is replaced on each save.
		/// </summary>
		private UrlNameAccessHelper _urlNameHelper = new UrlNameAccessHelper( "ContentMenuItemLocale", "ContentMenuItemID" );

		/// <summary>
		/// Shared column list for the joined item/locale queries and the columns CreateOneFromRow
		/// reads. ContentMenuItemID is qualified because both joined tables have it. Name,
		/// Description, UrlName and CultureID come from the locale alias L. The leading and
		/// trailing spaces let it sit between "SELECT " and "FROM".
		/// </summary>
		private const string AllFields = " Name, IsEnabled, ContentMenuItem.ContentMenuItemID, ContentMenuItem.ContentMenuID, ContentID, ReferringMenuID, SortOrder, Other1, Other2, Other3, UrlName, MenuPosition, CultureID, " +
			" Description " +
			", StoreID ";
		/// <summary>
		/// Columns read back by CreateOneLocaleFromRow; ContentMenuItemID is selected but not
		/// copied into the locale.
		/// </summary>
		private const string AllContentMenuItemLocaleFields = "ContentMenuItemID, CultureID, Name, Description, UrlName ";

		/// <summary>
		/// Blank, null or invalid sort text gives "", so the query has no ORDER BY. Known column
		/// prefixes get a table qualifier, which is taken from the start of the whole string, so
		/// only the first term is qualified. For example, "SortOrder DESC" becomes "ORDER BY
		/// ContentMenuItem.SortOrder DESC " and "Name" becomes "ORDER BY L.Name ".
		/// </summary>
		private string CreateSortByText( string sortBy )
		{
			if (sortBy == null || sortBy.Trim() == "") return "";
			else if (!IsValidSortBy( sortBy )) return "";
			else if (sortBy.Trim().ToLower().StartsWith( "contentmenuitemid" )) return "ORDER BY ContentMenuItem." + sortBy.Trim() + " ";
			else if (sortBy.Trim().ToLower().StartsWith( "name" )) return "ORDER BY L." + sortBy.Trim() + " ";
			else if (sortBy.Trim().ToLower().StartsWith( "sortorder" )) return "ORDER BY ContentMenuItem." + sortBy.Trim() + " ";
			else return "ORDER BY " + sortBy + " ";
		}

		/// <summary>
		/// Each comma-separated term must be a column name made only of letters, digits, '_' or
		/// '.', optionally followed by ASC or DESC in any case. "SortOrder desc, Name" passes.
		/// "Name," fails on its empty second term, "Name ASC X" fails on having three words, and
		/// "Name;" fails on the ';'.
		/// </summary>
		private static bool IsValidSortBy( string sortBy )
		{
			foreach (string term in sortBy.Split( ',' ))
			{
				string[] parts = term.Trim().Split( new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries );
				if (parts.Length == 0 || parts.Length > 2) return false;
				foreach (char c in parts[0])
					if (!char.IsLetterOrDigit( c ) && c != '_' && c != '.') return false;
				if (parts.Length == 2 &&
					!parts[1].Equals( "ASC", StringComparison.OrdinalIgnoreCase ) &&
					!parts[1].Equals( "DESC", StringComparison.OrdinalIgnoreCase )) return false;
			}
			return true;
		}

		/// <summary>
		/// Maps the ID field name, in any case, to its qualified column, because the bare name
		/// would be ambiguous across the joined tables; any other name is returned unchanged. A
		/// null name throws at ToLower.
		/// </summary>
		private string ConvertFieldName( String fieldName )
		{
			switch (fieldName.ToLower())
			{
				case "contentmenuitemid":
					return "ContentMenuItem.ContentMenuItemID";
				default:
					return fieldName;
			}
		}

		/// <summary>
		/// A DBNull column becomes "" through ToString, so a missing text comes back as an empty
		/// string, not null.
		/// </summary>
		private ContentMenuItemLocale CreateOneLocaleFromRow( DataRow row )
		{
			ContentMenuItemLocale locale = new ContentMenuItemLocale();

			locale.CultureID = row["CultureID"].ToString();
			locale.Name = row["Name"].ToString();
			locale.Description = row["Description"].ToString();
			locale.UrlName = row["UrlName"].ToString();

			return locale;
		}

		private IList<ILocale> ConvertLocaleTableToList( DataTable localeTable )
		{
			IList<ILocale> list = new List<ILocale>();

			foreach (DataRow row in localeTable.Rows)
				list.Add( CreateOneLocaleFromRow( row ) );

			return list;
		}

		/// <summary>
		/// Converts every row in table order, with the same result as the two-argument
		/// ConvertTableToList.
		/// </summary>
		private IList<ContentMenuItem> ConvertContentMenuItemTableToList( Culture culture, DataTable table )
		{
			IList<ContentMenuItem> list = new List<ContentMenuItem>();

			foreach (DataRow row in table.Rows)
				list.Add( CreateOneFromRow( culture, row ) );

			return list;
		}

		/// <summary>
		/// Removes the item's locale rows for every culture, not just one.
		/// </summary>
		private void DeleteLocales( string contentmenuitemID )
		{
			string sql =
				"DELETE FROM ContentMenuItemLocale " +
				"WHERE ContentMenuItemID = @ContentMenuItemID; ";

			DbParameter[] dbParams = new DbParameter[1];
			dbParams[0] = DataAccess.CreateParameterString( contentmenuitemID );
			DataAccess.ExecuteNonQuery( sql, dbParams );
		}

		private void InsertLocales( ContentMenuItem contentmenuitem )
		{
			foreach (ContentMenuItemLocale locale in contentmenuitem.Locales)
			{
				locale.UrlName = _urlNameHelper.CreateLocaleUrlName( locale.Name );

				string sql =
				   "INSERT INTO ContentMenuItemLocale ( " +
				   "ContentMenuItemID, CultureID, Name, Description, UrlName ) " +
					"VALUES ( " +
				   "@ContentMenuItemID, @CultureID, @Name, @Description, @UrlName ); " +
				   "SELECT @@Identity; ";

				DbParameter[] dbParams = new DbParameter[5];
				dbParams[0] = DataAccess.CreateParameterString( contentmenuitem.ContentMenuItemID );
				dbParams[1] = DataAccess.CreateParameterString( locale.CultureID );
				dbParams[2] = DataAccess.CreateParameterString( locale.Name );
				dbParams[3] = DataAccess.CreateParameterString( locale.Description );
				dbParams[4] = DataAccess.CreateParameterString( locale.UrlName );
				DataAccess.ExecuteNonQuery( sql, dbParams );
			}
		}

		/// <summary>
		/// The new item's SortOrder is the menu's current item count plus one; a menu holding 3
		/// items gives it 4. The count is read before the insert, inside the caller's transaction
		/// scope.
		/// </summary>
		private ContentMenuItem Create( ContentMenuItem contentmenuitem )
		{
            String sql = "SELECT COUNT(*) FROM ContentMenuItem WHERE ContentMenuID = @ContentMenuID;";
            DbParameter[] dbParams = new DbParameter[1];
            dbParams[0] = DataAccess.CreateParameterString(contentmenuitem.ContentMenuID.ToString());
            int sortOrder = int.Parse(DataAccess.ExecuteScalar(sql, dbParams));
            sortOrder++;

			sql =
				"INSERT INTO ContentMenuItem ( " +
				"ContentMenuID, ContentID, ReferringMenuID, SortOrder, IsEnabled, Other1, Other2, Other3, MenuPosition, StoreID ) " +
				"VALUES ( " +
				"@ContentMenuID, @ContentID, @ReferringMenuID, @SortOrder, @IsEnabled, @Other1, @Other2, @Other3, @MenuPosition, @StoreID ); " +
				"SELECT @@Identity; ";

			dbParams = new DbParameter[10];
			dbParams[0] = DataAccess.CreateParameterString( contentmenuitem.ContentMenuID );
			dbParams[1] = DataAccess.CreateParameterString( contentmenuitem.ContentID );
			dbParams[2] = DataAccess.CreateParameterString( contentmenuitem.ReferringMenuID );
			dbParams[3] = DataAccess.CreateParameterInt32( sortOrder );
			dbParams[4] = DataAccess.CreateParameterBool( contentmenuitem.IsEnabled );
			dbParams[5] = DataAccess.CreateParameterString( contentmenuitem.Other1 );
			dbParams[6] = DataAccess.CreateParameterString( contentmenuitem.Other2 );
			dbParams[7] = DataAccess.CreateParameterString( contentmenuitem.Other3 );
			dbParams[8] = DataAccess.CreateParameterString( contentmenuitem.MenuPosition.ToString() );
			dbParams[9] = DataAccess.CreateParameterString( contentmenuitem.StoreID );

			// The identity value comes back as a string and must be stored on the item before
			// InsertLocales, whose rows are keyed by it.
			string ID = DataAccess.ExecuteScalar( sql, dbParams );

			contentmenuitem.ContentMenuItemID = ID;
			InsertLocales( contentmenuitem );

			return contentmenuitem;
		}

		/// <summary>
		/// SortOrder and MenuPosition are not in the SET list, so they keep their stored values;
		/// sort order changes go through UpdateSortOrder.
		/// </summary>
		private ContentMenuItem Update( ContentMenuItem contentmenuitem )
		{
			string sql =
				"UPDATE " +
				" ContentMenuItem " +
				"SET " +
				"ContentMenuID = @ContentMenuID," +
				"ContentID = @ContentID, ReferringMenuID = @ReferringMenuID, " +
				"IsEnabled = @IsEnabled, Other1 = @Other1, Other2 = @Other2, Other3 = @Other3, " +
				" StoreID = @StoreID " +
				"WHERE ContentMenuItemID = @ContentMenuItemID; ";

			// Parameters are built from values alone and listed in the order their placeholders
			// appear in the SQL, so keep the two in step when editing the statement.
			DbParameter[] dbParams = new DbParameter[9];
			dbParams[0] = DataAccess.CreateParameterString( contentmenuitem.ContentMenuID );
			dbParams[1] = DataAccess.CreateParameterString( contentmenuitem.ContentID );
			dbParams[2] = DataAccess.CreateParameterString( contentmenuitem.ReferringMenuID );
			dbParams[3] = DataAccess.CreateParameterBool( contentmenuitem.IsEnabled );
			dbParams[4] = DataAccess.CreateParameterString( contentmenuitem.Other1 );
			dbParams[5] = DataAccess.CreateParameterString( contentmenuitem.Other2 );
			dbParams[6] = DataAccess.CreateParameterString( contentmenuitem.Other3 );
			dbParams[7] = DataAccess.CreateParameterString( contentmenuitem.StoreID );
			dbParams[8] = DataAccess.CreateParameterString( contentmenuitem.ContentMenuItemID );
			DataAccess.ExecuteNonQuery( sql, dbParams );

			// The locale rows are rewritten from the item's Locales, so any culture missing from
			// that collection loses its stored text.
			DeleteLocales( contentmenuitem.ContentMenuItemID );
			InsertLocales( contentmenuitem );

			return contentmenuitem;
		}

		/// <summary>
		/// Expects the AllFields columns. Name, Description and UrlName come from the requested
		/// culture's locale row and are "" when the LEFT JOIN found none. MenuPosition is parsed
		/// from its stored text back into the enum.
		/// </summary>
		private ContentMenuItem CreateOneFromRow( Culture culture, DataRow row )
		{
			ContentMenuItem item = new ContentMenuItem( culture );

			item.ContentMenuItemID = row["ContentMenuItemID"].ToString();
			item.ContentMenuID = row["ContentMenuID"].ToString();
			item.ContentID = row["ContentID"].ToString();
			item.ReferringMenuID = row["ReferringMenuID"].ToString();
			item.SortOrder = ConvertUtilities.ToInt32( row["SortOrder"] );
			item.IsEnabled = ConvertUtilities.ToBoolean( row["IsEnabled"] );
			item.Other1 = row["Other1"].ToString();
			item.Other2 = row["Other2"].ToString();
			item.Other3 = row["Other3"].ToString();
			item.Name = row["Name"].ToString();
			item.Description = row["Description"].ToString();
			item.UrlName = row["UrlName"].ToString();
			item.MenuPosition = EnumUtilities<ContentMenuItem.MenuPositionType>.Parse( row["MenuPosition"].ToString() );
			item.StoreID = row["StoreID"].ToString();

			return item;
		}

		private IList<ContentMenuItem> ConvertTableToList( Culture culture, DataTable table )
		{
			return ConvertTableToList( culture, table, 0, table.Rows.Count );
		}

		/// <summary>
		/// endIndex is inclusive and is clamped to the row count. With 5 rows, start 1 and end 3
		/// yield rows 1, 2 and 3. The shorter overload passes Rows.Count as the end, which the
		/// second check cuts back to the last row.
		/// </summary>
		private IList<ContentMenuItem> ConvertTableToList( Culture culture, DataTable table, int startIndex,
			int endIndex )
		{
			IList<ContentMenuItem> list = new List<ContentMenuItem>();

			for (int i = startIndex; i <= endIndex && i < table.Rows.Count; i++)
				list.Add( CreateOneFromRow( culture, table.Rows[i] ) );

			return list;
		}

		private string GetCultureID( Culture culture )
		{
			return culture.CultureID;
		}

		/// <summary>
		/// Appends to whatever Locales already holds; it does not clear the collection first.
		/// </summary>
		private void CopyContentMenuItemLocales( ContentMenuItem contentmenuitem, IList<ILocale> locales )
		{
			foreach (ContentMenuItemLocale locale in locales)
			{
				contentmenuitem.Locales.Add( locale );
			}
		}

		//===========================================================================
		// ContentMenuItem methods
		//===========================================================================

		public ContentMenuItem Save( ContentMenuItem contentmenuitem )
		{
			ContentMenuItem result;

            // Create or Update runs in one scope together with its locale deletes and inserts. If
            // any step throws, Complete is never reached before the scope is disposed.
            using (Torvalio.Shared.DataAccess.DataTransactionScope complex = new Torvalio.Shared.DataAccess.DataTransactionScope()) 
            { 
            // An ID of exactly "0" marks a new item, and any other value is taken as an existing
            // row to update.
            if (contentmenuitem.ContentMenuItemID == "0")
				result = Create( contentmenuitem );
			else
				result = Update( contentmenuitem );
            complex.Complete();
            }

			return result;
		}

		/// <summary>
		/// Returns ContentMenuItem.Null when no row matches. Otherwise it returns the item with the
		/// requested culture's text and, from a second query, its locales for all cultures.
		/// </summary>
		public ContentMenuItem GetOne( Culture culture, string contentmenuitemID )
		{
			string sql =
				"SELECT " + AllFields + "FROM ContentMenuItem " +
				"LEFT JOIN (SELECT * FROM ContentMenuItemLocale WHERE CultureID = @CultureID) L " +
				"ON ContentMenuItem.ContentMenuItemID = L.ContentMenuItemID " +
				"WHERE " +
				" ContentMenuItem.ContentMenuItemID = @ContentMenuItemID ; ";

			DbParameter[] dbParams = new DbParameter[2];
			dbParams[0] = DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) );
			dbParams[1] = DataAccess.CreateParameterString( contentmenuitemID );

			DataTable table = DataAccess.ExecuteSelect( sql, dbParams );

			if (table.Rows.Count > 0)
			{
				ContentMenuItem contentmenuitem = CreateOneFromRow( culture, table.Rows[0] );
				CopyContentMenuItemLocales( contentmenuitem, GetLocales( contentmenuitemID ) );

				return contentmenuitem;
			}
			else
				return ContentMenuItem.Null;
		}

		/// <summary>
		/// The enabled filter is appended as an AND clause after the menu condition, and the sort
		/// text comes last. Unlike GetOne, the returned items do not have their Locales filled.
		/// </summary>
		public IList<ContentMenuItem> GetByContentMenuID( Culture culture, string contentMenuID, string sortBy, BoolFilter isEnabled )
		{
			string sql =
				"SELECT " + AllFields + "FROM ContentMenuItem " +
				"LEFT JOIN     (SELECT * FROM ContentMenuItemLocale WHERE CultureID = @CultureID) AS L " +
				"ON ContentMenuItem.ContentMenuItemID = L.ContentMenuItemID " +
				"WHERE ContentMenuID = @ContentMenuID " +
				FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
				CreateSortByText( sortBy ) + "; ";

			DbParameter[] dbParams = new DbParameter[2];
			dbParams[0] = DataAccess.CreateParameterString( culture.CultureID );
			dbParams[1] = DataAccess.CreateParameterString( contentMenuID );

			DataTable table = DataAccess.ExecuteSelect( sql, dbParams );

			return ConvertContentMenuItemTableToList( culture, table );
		}

		/// <summary>
		/// Also LEFT JOINs Content as C so rows can be filtered on the content's own IsEnabled
		/// flag. Columns both tables may share, such as IsEnabled, ContentID and Other1 to Other3,
		/// are qualified with ContentMenuItem, so the result keeps the column names
		/// CreateOneFromRow reads.
		/// </summary>
		public IList<ContentMenuItem> GetByContentMenuID( Culture culture, string contentMenuID, string sortBy, BoolFilter isEnabled, BoolFilter contentIsEnabled )
		{
			DataTable table;

			string sql =
				"SELECT Name, ContentMenuItem.IsEnabled, ContentMenuItem.ContentMenuItemID," +
				" ContentMenuItem.ContentMenuID, ContentMenuItem.ContentID, ReferringMenuID," +
				" SortOrder, ContentMenuItem.Other1, ContentMenuItem.Other2, ContentMenuItem.Other3, " +
				"UrlName, MenuPosition, CultureID, " +
				" Description " +
				", StoreID " +
				"FROM ContentMenuItem LEFT JOIN     (SELECT * FROM ContentMenuItemLocale WHERE CultureID = @CultureID)" +
				" AS L ON ContentMenuItem.ContentMenuItemID = L.ContentMenuItemID LEFT JOIN " +
				"(SELECT * FROM Content) AS C " +
				"ON ContentMenuItem.ContentID = C.ContentID " +
				"WHERE ContentMenuID = @ContentMenuID " +
				FlagFilterHelper.CreateFlagFilterWithAnd( "ContentMenuItem.IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
				FlagFilterHelper.CreateFlagFilterWithAnd( "C.IsEnabled", RepositoryUtilities.ConvertToFlagFilter( contentIsEnabled ) ) +
				CreateSortByText( sortBy ) + "; ";

			DbParameter[] dbParams = new DbParameter[2];
			dbParams[0] = DataAccess.CreateParameterString( culture.CultureID );
			dbParams[1] = DataAccess.CreateParameterString( contentMenuID );

			table = DataAccess.ExecuteSelect( sql, dbParams );

			return ConvertContentMenuItemTableToList( culture, table );
		}

		/// <summary>
		/// menuPosition is compared as text, the same form Create stores through
		/// MenuPosition.ToString().
		/// </summary>
		public IList<ContentMenuItem> GetByPosition( Culture culture, string menuPosition, string sortBy, BoolFilter isEnabled )
		{
			string sql =
				"SELECT " + AllFields + "FROM ContentMenuItem " +
				"LEFT JOIN     (SELECT * FROM ContentMenuItemLocale WHERE CultureID = @CultureID) AS L " +
				"ON ContentMenuItem.ContentMenuItemID = L.ContentMenuItemID " +
				"WHERE MenuPosition = @MenuPosition " +
				FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
				CreateSortByText( sortBy ) + "; ";

			DbParameter[] dbParams = new DbParameter[2];
			dbParams[0] = DataAccess.CreateParameterString( culture.CultureID );
			dbParams[1] = DataAccess.CreateParameterString( menuPosition );

			DataTable table = DataAccess.ExecuteSelect( sql, dbParams );

			return ConvertContentMenuItemTableToList( culture, table );
		}

		/// <summary>
		/// Searches locale rows of every culture, so a UrlName from any language finds its item's
		/// ID.
		/// </summary>
		public string GetContentMenuItemIDFromUrlName( string urlName )
		{
			string sql =
				"SELECT ContentMenuItemID " +
				"FROM ContentMenuItemLocale " +
				"WHERE UrlName = @urlName; ";

			DbParameter[] dbParams = new DbParameter[1];
			dbParams[0] = DataAccess.CreateParameterString( urlName );
			string contentMenuItemID = DataAccess.ExecuteScalar( sql, dbParams );

			return contentMenuItemID;
		}

		public void Delete( string contentmenuitemID )
		{
			// The item row and then all its locale rows are deleted in one scope, so a failure
			// between them leaves the scope uncompleted.
			using (DataTransactionScope scope = new DataTransactionScope())
			{
				string sql =
					"DELETE FROM ContentMenuItem " +
					"WHERE ContentMenuItemID = @ContentMenuItemID; ";

				DbParameter[] dbParams = new DbParameter[1];
				dbParams[0] = DataAccess.CreateParameterString( contentmenuitemID );
				DataAccess.ExecuteNonQuery( sql, dbParams );

				DeleteLocales( contentmenuitemID );
				
				scope.Complete();
			}
		}

		//===========================================================================
		// ContentMenuItemLocale methods
		//===========================================================================
		public void DeleteLocalesByCultureID( string cultureID )
		{
			// Removes this culture's text from every item, and runs outside any transaction scope
			// of its own.
			string sql =
				"DELETE FROM ContentMenuItemLocale " +
				"WHERE CultureID = @CultureID ;";

			DbParameter[] dbParams = new DbParameter[1];
			dbParams[0] = DataAccess.CreateParameterString( cultureID );

			DataAccess.ExecuteNonQuery( sql, dbParams );
		}

		/// <summary>
		/// Returns the item's locale rows for all cultures, in the order the database gives them.
		/// </summary>
		public IList<ILocale> GetLocales( string contentmenuitemID )
		{
			string sql =
				"SELECT " + AllContentMenuItemLocaleFields + "FROM ContentMenuItemLocale " +
				"WHERE ContentMenuItemID = @ContentMenuItemID; ";

			DbParameter[] dbParams = new DbParameter[1];
			dbParams[0] = DataAccess.CreateParameterString( contentmenuitemID );

			DataTable table = DataAccess.ExecuteSelect( sql, dbParams );

			return ConvertLocaleTableToList( table );
		}

		//=============================================================================
		// SEARCH METHODS
		//=============================================================================
		public IList<ContentMenuItem> SearchContentMenuItem( Culture culture, string menuPosition, string sortBy, SearchFilter searchFilter )
		{
			// Get database fieldname if the fieldname in the filter is a Business Rule name
			string fieldName = ConvertFieldName( searchFilter.FieldName );

			// Parameters are gathered in the order their placeholders appear in the final SQL: the
			// culture ID first, then whatever the search helper adds for its WHERE clause, then
			// the menu position.
			ArrayList parameters = new ArrayList();
			parameters.Add( DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ) );

			SearchFilterHelperNew searchHelper = new SearchFilterHelperNew();
			// The helper supplies the WHERE clause, and the menu position condition is joined to
			// it with AND, so the search filter and the position both restrict the rows.
			string searchCommand = searchHelper.CreateCommandWithWhere( searchFilter, fieldName, parameters );

			parameters.Add( DataAccess.CreateParameterString( menuPosition ) );

			DataTable searchResult = DataAccess.ExecuteSelect(
				"SELECT " + AllFields + " , 0 AS [Level]" +
				"FROM ContentMenuItem LEFT JOIN (SELECT * FROM ContentMenuItemLocale WHERE CultureID = @CultureID) AS L " +
				"ON ContentMenuItem.ContentMenuItemID = L.ContentMenuItemID " +
				searchCommand +
				"AND MenuPosition = @MenuPosition " +
				CreateSortByText( sortBy ) + "; ", DataAccess.ConvertArrayListToDbParameters( parameters ) );

			searchResult.PrimaryKey = new DataColumn[1] { searchResult.Columns["ContentMenuItem.ContentMenuItemID"] };

			return ConvertTableToList( culture, searchResult );
		}

		//=============================================================================
		// Other methods
		//=============================================================================
		public IList<ContentMenuItem> GetAll( Culture culture, BoolFilter enabled )
		{
			// Uses the WHERE form of the flag filter because there is no other condition, and
			// results are ordered by item ID.
			string sql =
				"SELECT " + AllFields + "FROM ContentMenuItem " +
				"LEFT JOIN (SELECT * FROM ContentMenuItemLocale WHERE CultureID = @CultureID) AS L " +
				"ON ContentMenuItem.ContentMenuItemID = L.ContentMenuItemID " +
				FlagFilterHelper.CreateFlagFilterWithWhere( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( enabled ) ) +
				"ORDER BY ContentMenuItem.ContentMenuItemID";

			DbParameter[] dbParams = new DbParameter[1];
			dbParams[0] = DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) );

			DataTable contentMenuItemTable = DataAccess.ExecuteSelect( sql, dbParams );

			return ConvertTableToList( culture, contentMenuItemTable );
		}

		public IList<TableSchemaItem> GetTableSchema()
		{
			// The always-false condition returns no rows, only the column metadata, which is
			// turned into schema items.
			string sql =
				"SELECT  Name, IsEnabled, ContentMenuItem.ContentMenuItemID, ContentMenuItem.ContentMenuID, ContentID, ReferringMenuID, SortOrder, " +
				"Other1, Other2, Other3, UrlName, MenuPosition, CultureID, " +
				" Description " +
				", StoreID " +
				"FROM ContentMenuItem INNER JOIN ContentMenuItemLocale L ON ContentMenuItem.ContentMenuItemID = L.ContentMenuItemID " +
				"WHERE  1 = 0; ";

			DataTable schemaTable = DataAccess.ExecuteSelect( sql );

			return RepositoryUtilities.ConvertTableToSchemaItemList( schemaTable );
		}

		/// <summary>
		/// MAX over a menu with no items returns nothing, so a "" result is mapped to "0".
		/// </summary>
		public string GetMaxSortOrder( string contentMenuID )
		{
			string sql =
				"SELECT MAX(SortOrder) FROM ContentMenuItem " +
				"WHERE ContentMenuID = @ContentMenuID;";

			DbParameter[] dbParams = new DbParameter[1];
			dbParams[0] = DataAccess.CreateParameterString( contentMenuID );

			string result = DataAccess.ExecuteScalar( sql, dbParams );
			if (result == "") return "0";
			else return result;
		}


		//===========================================================================
		// ContentMenuItem methods
		//===========================================================================
        public void ReArrangeSortOrderByContentMenuID( Culture culture, string parentContentMenuID, BoolFilter enabled )
        {
            // Items are read in SortOrder order under the given enabled filter and renumbered 1..n
            // in that order, which closes gaps. Stored orders 2, 5 and 9 become 1, 2 and 3. Items
            // excluded by the filter keep their old values.
            IList<ContentMenuItem> childItems = GetByContentMenuID( culture, parentContentMenuID, "SortOrder", enabled );

            string[] contentMenuItemIDs = new string[childItems.Count];
            int i = 0;

            foreach (ContentMenuItem item in childItems)
            {
                contentMenuItemIDs[i] = item.ContentMenuItemID;
                i++;
            }

            UpdateSortOrder( contentMenuItemIDs );
        }

        /// <summary>
        /// Works like ReArrangeSortOrderByContentMenuID, but puts contentMenuItemID last. With
        /// three items already in the menu, they get 1 to 3 and the given item gets 4.
        /// </summary>
        public void ReArrangeSortOrder( Culture culture, string parentContentMenuID, string contentMenuItemID, BoolFilter enabled )
		{
            IList<ContentMenuItem> childItems = GetByContentMenuID( culture, parentContentMenuID, "SortOrder", enabled );

            int i = 0;

            string[] contentMenuItemIDs = new string[childItems.Count + 1];

            foreach (ContentMenuItem item in childItems)
            {
                contentMenuItemIDs[i] = item.ContentMenuItemID;
                i++;
            }

            // If the given ID is already among the children, it is updated twice and ends with the
            // last number.
            contentMenuItemIDs[i] = contentMenuItemID;

            UpdateSortOrder( contentMenuItemIDs );
		}

		/// <summary>
		/// Writes each ID's 1-based position in the array as its SortOrder, one UPDATE per ID, so
		/// an empty array changes nothing. It opens no transaction scope itself.
		/// </summary>
		public void UpdateSortOrder( string[] sortList )
		{
            int i = 0;

			foreach (string ID in sortList)
			{
				i++;
				string sql =
					"UPDATE ContentMenuItem " +
					"SET SortOrder = @SortOrder " +
					"WHERE ContentMenuItemID = @ContentMenuItemID;";

				DbParameter[] dbParams = new DbParameter[2];
				dbParams[0] = DataAccess.CreateParameterString( i.ToString() );
				dbParams[1] = DataAccess.CreateParameterString( ID );

				DataAccess.ExecuteNonQuery( sql, dbParams );
			}
		}

		/// <summary>
		/// Uses the same join, enabled filter and sort handling as GetByContentMenuID, but selects
		/// items by StoreID.
		/// </summary>
		public IList<ContentMenuItem> GetByStoreID( Culture culture, string storeID, string sortBy, BoolFilter isEnabled )
		{
			string sql =
				 "SELECT " + AllFields + "FROM ContentMenuItem " +
				 "LEFT JOIN     (SELECT * FROM ContentMenuItemLocale WHERE CultureID = @CultureID) AS L " +
				 "ON ContentMenuItem.ContentMenuItemID = L.ContentMenuItemID " +
				 "WHERE StoreID = @StoreID " +
				 FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
				 CreateSortByText( sortBy ) + "; ";

			DbParameter[] dbParams = new DbParameter[2];
			dbParams[0] = DataAccess.CreateParameterString( culture.CultureID );
			dbParams[1] = DataAccess.CreateParameterString( storeID );

			DataTable table = DataAccess.ExecuteSelect( sql, dbParams );

			return ConvertContentMenuItemTableToList( culture, table );
		}
	}
}
