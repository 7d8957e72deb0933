/*
 * Reads and writes RMA rows in the Rma table through DataAccess, building SQL as text with
 * parameter lists. Save chooses insert or update by RmaID, and GetOne and Delete act on one row by
 * id. Each SearchRma overload delegates to a private twin. That method builds conditions from the
 * SearchFilter helper plus optional customer, store and status filters, runs the query, counts all
 * matching rows, and then copies a row range into Rma objects. Sort text is checked against the
 * known column names before it is added. The schema methods run a query that matches no rows, so
 * only the column layout comes back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Returns;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
	public class RmaRepositoryNoCache : IRmaRepository
	{
		/// <summary>
		/// Each field list ends with a space because the SQL builders append FROM directly after
		/// it. CheckSortBy also splits these lists to get the allowed sort columns.
		/// </summary>
		private const string _allField = @"RmaID, StoreID, CustomerID, RequestDate, OrderID, ProductName, Quantity, ReturnReason, RmaActionID, RequestStatus, RmaNote ";
		/// <summary>
		/// Used for the join with Customer. CustomerID is qualified as Rma.CustomerID because both
		/// tables have that column, as the join condition shows.
		/// </summary>
		private const string _allRmaCustomerField = @"RmaID, StoreID, Rma.CustomerID, RequestDate, OrderID, ProductName, Quantity, ReturnReason, RmaActionID, RequestStatus, RmaNote, UserName ";
        private const string _rmaHistoryField = @"RmaID, OrderID, ProductName, RequestStatus ";

		//*************************************
		// Save and Delete Methods
		//*************************************

		private Rma Create( Rma rma )
		{
			// The insert leaves out RmaID, so the database assigns it, and SELECT @@Identity
			// returns the new id as the scalar result.
			string createText = @"
INSERT INTO Rma(
	StoreID,
	CustomerID,
	RequestDate,
	OrderID,
	ProductName,
	Quantity,
	ReturnReason,
	RmaActionID,
	RequestStatus,
	RmaNote
)
VALUES
(
	@StoreID,
	@CustomerID,
	@RequestDate,
	@OrderID,
	@ProductName,
	@Quantity,
	@ReturnReason,
	@RmaActionID,
	@RequestStatus,
	@RmaNote
);

SELECT @@Identity;
";
			// Parameters are built from values only, with no names, so their order follows the
			// placeholders in the text.
			string rmaId = DataAccess.ExecuteScalar( createText,
				DataAccess.CreateParameterString( rma.StoreID ),
				DataAccess.CreateParameterString( rma.CustomerID ),
				DataAccess.CreateParameterDateTime( rma.RequestDate ),
				DataAccess.CreateParameterString( rma.OrderID ),
				DataAccess.CreateParameterString( rma.ProductName ),
				DataAccess.CreateParameterInt32( rma.Quantity ),
				DataAccess.CreateParameterString( rma.ReturnReason ),
				DataAccess.CreateParameterString( rma.RmaActionID ),
				DataAccess.CreateParameterString( rma.RequestStatus ),
				DataAccess.CreateParameterString( rma.RmaNote ) );

			// The caller's object is changed in place and returned, so the argument and the return
			// value are the same instance.
			rma.RmaID = rmaId;

			return rma;
		}

		private Rma Update( Rma rma )
		{
			string updateText = @"
UPDATE Rma SET
	StoreID = @StoreID,
	CustomerID = @CustomerID,
	RequestDate = @RequestDate,
	OrderID = @OrderID,
	ProductName = @ProductName,
	Quantity = @Quantity,
	ReturnReason = @ReturnReason,RmaActionID = @RmaActionID,
	RequestStatus = @RequestStatus,
	RmaNote = @RmaNote
WHERE RmaID = @RmaID;
";
			// RmaID is passed last to match its place in the WHERE clause after the SET list.
			DataAccess.ExecuteNonQuery( updateText,
				DataAccess.CreateParameterString( rma.StoreID ),
				DataAccess.CreateParameterString( rma.CustomerID ),
				DataAccess.CreateParameterDateTime( rma.RequestDate ),
				DataAccess.CreateParameterString( rma.OrderID ),
				DataAccess.CreateParameterString( rma.ProductName ),
				DataAccess.CreateParameterInt32( rma.Quantity ),
				DataAccess.CreateParameterString( rma.ReturnReason ),
				DataAccess.CreateParameterString( rma.RmaActionID ),
				DataAccess.CreateParameterString( rma.RequestStatus ),
				DataAccess.CreateParameterString( rma.RmaNote ),
				DataAccess.CreateParameterString( rma.RmaID ) );

			return rma;
		}

		private string CreateSortByText( string sortBy )
		{
			// A null or empty sortBy adds no ORDER BY. Row order, and so which rows fall into a
			// requested range, is then left to the database.
			if (String.IsNullOrEmpty( sortBy ))
				return String.Empty;
			else
				return "ORDER BY " + CheckSortBy( sortBy );
		}

		private string CheckSortBy( string sortBy )
		{
			List<string> fields = new List<string>();
			// The allowed names come from both field lists, so Rma.CustomerID and UserName are
			// accepted alongside the plain columns. Trimming drops the trailing space of each
			// list's last entry.
			foreach (string field in (_allField + "," + _allRmaCustomerField).Split( ',' ))
				fields.Add( field.Trim() );

			// Each comma-separated item must be one allowed column, optionally followed by ASC or
			// DESC, compared case-insensitively. Example: "requestdate desc, RmaID" passes.
			// "RequestDate DESC, " fails because its empty second item has no parts, and "Quantity
			// DOWN" fails on the direction word.
			foreach (string item in sortBy.Split( ',' ))
			{
				string[] parts = item.Trim().Split( new char[] { ' ', '\t', '\r', '\n' },
					StringSplitOptions.RemoveEmptyEntries );
				bool valid = parts.Length >= 1 && parts.Length <= 2
					&& fields.Exists( f => String.Equals( f, parts[0], StringComparison.OrdinalIgnoreCase ) )
					&& (parts.Length == 1
						|| String.Equals( parts[1], "ASC", StringComparison.OrdinalIgnoreCase )
						|| String.Equals( parts[1], "DESC", StringComparison.OrdinalIgnoreCase ));
				if (!valid)
					throw new ArgumentException( "Invalid sort expression.", "sortBy" );
			}

			// The caller's text is returned unchanged rather than rebuilt, so its spacing and
			// casing go into the SQL as given.
			return sortBy;
		}

		private Rma CreateOneFromRow( DataRow row )
		{
			Rma rma = new Rma();

			// Columns are read by name, so every query feeding this method must select each of
			// them. ToString turns DBNull into an empty string.
			rma.RmaID = row["RmaID"].ToString();
			rma.StoreID = row["StoreID"].ToString();
			rma.CustomerID = row["CustomerID"].ToString();
			rma.RequestDate = ConvertUtilities.ToDateTime( row["RequestDate"] );
			rma.OrderID = row["OrderID"].ToString();
			rma.ProductName = row["ProductName"].ToString();
			rma.Quantity = ConvertUtilities.ToInt32( row["Quantity"] );
			rma.ReturnReason = row["ReturnReason"].ToString();
			rma.RmaActionID = row["RmaActionID"].ToString();
			rma.RequestStatus = row["RequestStatus"].ToString();
			rma.RmaNote = row["RmaNote"].ToString();
			// UserName is filled through the Rma's GetCustomer property, not from a row column,
			// even when the query selected UserName.
			rma.UserName = rma.GetCustomer.UserName;
			return rma;
		}

		private string CreateStoreFilter( string storeID )
		{
			// This clause and the parameter added in CreateParameters hinge on the same non-empty
			// test, which keeps the @StoreID placeholder and its value in step.
			if (!String.IsNullOrEmpty( storeID ))
				return "AND StoreID = @StoreID ";
			else
				return " ";
		}

		/// <summary>
		/// Parameters go in this order: first parameter, then the filter's parameters, then
		/// storeID. That matches the order of placeholders in the queries: CustomerID in WHERE, the
		/// filter's AND text, then the store clause. A null firstParameter is skipped for queries
		/// with no customer condition.
		/// </summary>
		private DbParameter[] CreateParameters( DbParameter firstParameter, ArrayList parameterArray, string storeID )
		{
			List<DbParameter> parameters = new List<DbParameter>();
			if (firstParameter != null)
				parameters.Add( firstParameter );
			parameters.AddRange( DataAccess.ConvertArrayListToDbParameters( parameterArray ) );
			if (!String.IsNullOrEmpty( storeID ))
				parameters.Add( DataAccess.CreateParameterString( storeID ) );
			return parameters.ToArray();
		}

		private string CreateStatusFilter( Rma.RmaStatus status )
		{
			// All means no status filter; any other value is written into the SQL as its enum
			// name.
			if (status != Rma.RmaStatus.All)
				return "AND RequestStatus = '" + status.ToString() + "' ";
			else
				return " ";
		}

		private IList<Rma> ConvertTableToList( DataTable table )
		{
			// endIndex is passed as Rows.Count, and the loop also stops at Rows.Count, so every
			// row is converted.
			return ConvertTableToList( table, 0, table.Rows.Count );
		}

		private IList<Rma> ConvertTableToList( DataTable table,
			int startIndex, int endIndex )
		{
			IList<Rma> retList = new List<Rma>();

			// endIndex is inclusive and capped by the row count. Example: startIndex 10 and
			// endIndex 19 on 25 rows give rows 10 to 19, ten items; on 15 rows they give rows 10
			// to 14. A startIndex past the last row gives an empty list.
			for (int i = startIndex; i <= endIndex && i < table.Rows.Count; i++)
			{
				retList.Add( CreateOneFromRow( table.Rows[i] ) );
			}

			return retList;
		}

		private IList<Rma> SearchRmaPrivate( string sortBy, SearchFilter searchFilter,
			int startIndex, int endIndex, out int howManyItems )
		{
			ArrayList parameterArray = new ArrayList();
			SearchFilterHelperNew searchHelper = new SearchFilterHelperNew();
			// This text sits straight after FROM Rma, so it must supply the WHERE keyword itself.
			// The other overloads use CreateCommandWithAnd because their queries already have a
			// WHERE.
			string whereText = searchHelper.CreateCommandWithWhere( searchFilter,
				searchFilter.FieldName, parameterArray );

			DataTable rawTable = DataAccess.ExecuteSelect( @"SELECT
    " + _allField + @"FROM Rma
" + whereText + CreateSortByText( sortBy ) + "; ",
DataAccess.ConvertArrayListToDbParameters( parameterArray ) );

			// The count is taken before paging, so it is the total number of matching rows, while
			// the returned list holds only the requested range.
			howManyItems = rawTable.Rows.Count;

			// Setting RmaID as the primary key makes the DataTable enforce unique RmaID values in
			// the result.
			DataColumn[] keys = new DataColumn[ 1 ];
			keys[ 0 ] = rawTable.Columns[ "RmaID" ];
			rawTable.PrimaryKey = keys;
			return ConvertTableToList( rawTable, startIndex, endIndex );
		}

		private IList<Rma> SearchRmaPrivate( string sortBy, SearchFilter searchFilter, string storeID,
			string customerID, out int howManyItems )
		{
			ArrayList parameterArray = new ArrayList();
			SearchFilterHelperNew searchHelper = new SearchFilterHelperNew();
			string whereAndText = searchHelper.CreateCommandWithAnd( searchFilter,
				searchFilter.FieldName, parameterArray );

			// Unlike the other overloads, this one has no row range and converts all matching
			// rows.
			DataTable rawTable = DataAccess.ExecuteSelect( @"SELECT
	" + _allField + @"FROM Rma
WHERE CustomerID = @CustomerID " +
	whereAndText + CreateStoreFilter( storeID ) + CreateSortByText( sortBy ) + "; ",
	CreateParameters( DataAccess.CreateParameterString( customerID ), parameterArray, storeID ) );

			howManyItems = rawTable.Rows.Count;

			DataColumn[] keys = new DataColumn[ 1 ];
			keys[ 0 ] = rawTable.Columns[ "RmaID" ];
			rawTable.PrimaryKey = keys;
			return ConvertTableToList( rawTable );
		}

		private IList<Rma> SearchRmaPrivate( string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, string storeID, Rma.RmaStatus status, out int howManyItems )
		{
			ArrayList parameterArray = new ArrayList();
			SearchFilterHelperNew searchHelper = new SearchFilterHelperNew();
			string whereAndText = searchHelper.CreateCommandWithAnd( searchFilter,
				searchFilter.FieldName, parameterArray );

			// An implicit join with its condition in WHERE. There is no customer parameter here,
			// so CreateParameters gets null as its first argument.
			DataTable rawTable = DataAccess.ExecuteSelect( @"SELECT
    " + _allRmaCustomerField + @"FROM Rma, Customer
WHERE Rma.CustomerID = Customer.CustomerID " + whereAndText +
CreateStoreFilter( storeID ) + CreateStatusFilter( status ) + CreateSortByText( sortBy ) + "; ",
				CreateParameters( null, parameterArray, storeID ) );

			howManyItems = rawTable.Rows.Count;

            DataColumn[] keys = new DataColumn[1];
            keys[0] = rawTable.Columns["RmaID"];
            rawTable.PrimaryKey = keys;
            return ConvertTableToList( rawTable, startIndex, endIndex );
        }

        private IList<Rma> SearchRmaPrivate( string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, string storeID, string customerID, out int howManyItems )
        {
            ArrayList parameterArray = new ArrayList();
            SearchFilterHelperNew searchHelper = new SearchFilterHelperNew();
            string whereAndText = searchHelper.CreateCommandWithAnd( searchFilter,
                searchFilter.FieldName, parameterArray );

            // Same query as the unpaged customer overload, but only the rows from startIndex to
            // endIndex are converted.
            DataTable rawTable = DataAccess.ExecuteSelect( @"SELECT
	" + _allField + @"FROM Rma
WHERE CustomerID = @CustomerID " +
    whereAndText + CreateStoreFilter( storeID ) + CreateSortByText( sortBy ) + "; ",
    CreateParameters( DataAccess.CreateParameterString( customerID ), parameterArray, storeID ) );

            howManyItems = rawTable.Rows.Count;

            DataColumn[] keys = new DataColumn[1];
            keys[0] = rawTable.Columns["RmaID"];
            rawTable.PrimaryKey = keys;
            return ConvertTableToList( rawTable, startIndex, endIndex );
        }		
		//=====================================
		// Public interface
		//-------------------------------------

		public Rma Save( Rma rma )
		{
            // The string "0" marks an RMA not yet stored; any other id, including null or empty,
            // goes to Update.
            if (rma.RmaID == "0")
                return Create( rma );
            else
                return Update( rma );
        }

		public Rma GetOne( string rmaID )
		{
			DataTable rawTable = DataAccess.ExecuteSelect( @"SELECT
    " + _allField + @"FROM Rma
WHERE
	RmaID = @RmaID; ",
	DataAccess.CreateParameterString( rmaID ) );

			// No matching row yields Rma.Null; with several matches, only the first row is used.
			if (rawTable.Rows.Count > 0)
				return CreateOneFromRow( rawTable.Rows[0] );
			else
				return Rma.Null;
		}

		public void Delete( string rmaID )
		{
			// The scope is completed only after ExecuteNonQuery returns. If the delete throws,
			// Complete is skipped and disposal ends the scope uncompleted.
			using (DataTransactionScope dataTransaction = new DataTransactionScope())
			{
				DataAccess.ExecuteNonQuery( @"DELETE FROM Rma WHERE RmaID = @RmaID; ",
				DataAccess.CreateParameterString( rmaID ) );

				dataTransaction.Complete();
			}
		}

		public IList<Rma> SearchRma( string sortBy, SearchFilter searchFilter,
			int startIndex, int endIndex, out int howManyItems )
		{
			// Each public search overload forwards to the private method with the same parameter
			// list.
			return SearchRmaPrivate( sortBy, searchFilter, startIndex, endIndex, out howManyItems );
		}

		public IList<Rma> SearchRma( string sortBy, SearchFilter searchFilter, string storeID,
			string customerID, out int howManyItems )
		{
			return SearchRmaPrivate( sortBy, searchFilter, storeID, customerID, out howManyItems );
		}

		public IList<Rma> SearchRma( string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, string storeID, Rma.RmaStatus status, out int howManyItems )
		{
            return SearchRmaPrivate( sortBy, searchFilter, startIndex, endIndex, storeID, status, out howManyItems );
		}

        public IList<Rma> SearchRma( string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, string storeID, string customerID, out int howManyItems )
        {
            return SearchRmaPrivate( sortBy, searchFilter, startIndex, endIndex, storeID, customerID, out howManyItems );
        }		

        public IList<TableSchemaItem> GetTableSchema()
        {
            // WHERE 0 = 1 matches no rows, so the result carries only column definitions, which
            // become the schema items.
            DataTable table = DataAccess.ExecuteSelect( @"SELECT " + _allField
                + @"FROM Rma WHERE 0 = 1; " );

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        public IList<TableSchemaItem> GetRmaHistoryTableSchema()
        {
            // Same technique, applied to the four history columns.
            DataTable table = DataAccess.ExecuteSelect( @"SELECT " + _rmaHistoryField
                + @"FROM Rma WHERE 0 = 1; " );

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }
	}
}
