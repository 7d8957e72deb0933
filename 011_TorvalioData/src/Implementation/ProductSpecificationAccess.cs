/*
 * Reads and writes product specification values, one ProductSpecification row per product and
 * specification item. Lookups run a SELECT and turn the rows into ProductSpecification objects, or
 * into a list of item IDs for GetSpecificationsIDListByProductIDList. SaveAll replaces a product's
 * whole set by deleting its rows and inserting the given list, so any value left out of that list
 * is lost. The multi-product query builds its WHERE clause from one OR term per ID, each bound to
 * its own parameter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Shared.DataAccess;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain;
using Torvalio.Domain.Products;

namespace Torvalio.Data.Implementation
{
	internal class ProductSpecificationAccess
	{
		/// <summary>
		/// Every column is read through ToString, so Value is kept as text.
		/// </summary>
		private ProductSpecification CreateOneFromRow( DataRow row )
		{
			ProductSpecification productSpecification = new ProductSpecification();

			productSpecification.ProductID = row["ProductID"].ToString();
			productSpecification.SpecificationItemID = row["SpecificationItemID"].ToString();
			productSpecification.Value = row["Value"].ToString();

			return productSpecification;
		}

		private IList<ProductSpecification> ConvertTableToList( DataTable table )
		{
			IList<ProductSpecification> productSpecifications = new List<ProductSpecification>();

			foreach ( DataRow row in table.Rows )
			{
				productSpecifications.Add( CreateOneFromRow( row ) );
			}

			return productSpecifications;
		}
		/// <summary>
		/// Keeps only the SpecificationItemID column of each row; the DISTINCT query in
		/// GetSpecificationsIDListByProductIDList feeds it.
		/// </summary>
		private IList<string> ConvertTableToIDList( DataTable table )
		{
			IList<string> productSpecifications = new List<string>();

			foreach ( DataRow row in table.Rows )
			{
				productSpecifications.Add( row["SpecificationItemID"].ToString() );
			}

			return productSpecifications;
		}

		/// <summary>
		/// Runs one INSERT per item, each with its own parameter array; an empty list inserts
		/// nothing.
		/// </summary>
		private void InsertProductSpecifications
			( 
			string productID,
			IList<ProductSpecification> productSpecifications 
			)
		{
			int rows;
			foreach( ProductSpecification productSpecification in productSpecifications )
			{
				string cmdText =
					"INSERT INTO ProductSpecification " +
					"(ProductID ," +
					"SpecificationItemID, " +
					"Value ) " +
					"VALUES ( @ProductID, @OptionGroupID, @UseStock );";

				// The placeholder names differ from the column names, but the array order matches
				// the VALUES order: product ID, item ID, value. The productID argument is used,
				// not each item's own ProductID.
				DbParameter[] parameters = new DbParameter[3];
				parameters[0] = DataAccess.CreateParameterString( productID );
				parameters[1] = DataAccess.CreateParameterString( productSpecification.SpecificationItemID );
				parameters[2] = DataAccess.CreateParameterString( productSpecification.Value );

				rows = DataAccess.ExecuteNonQuery( cmdText, parameters );
			}
		}

		public IList<ProductSpecification> GetByProductID( string productID )
		{
			string cmdText =
				"SELECT ProductID, SpecificationItemID , Value " +
				"FROM ProductSpecification WHERE ProductID = @ProductID;";

			DataTable table;
			DbParameter[] parameters = new DbParameter[1];
			parameters[0] = DataAccess.CreateParameterString( productID );
			table = DataAccess.ExecuteSelect( cmdText, parameters );

			return ConvertTableToList( table );
		}

		private string CreateProductIDsQuery( IList<string> productIDs )
		{
			string output = string.Empty;

			for( int i = 0; i <= productIDs.Count - 1; i++ )
			{
				output += "ProductID = @ID"+i.ToString();
				if ( i < productIDs.Count - 1 )
				{
					output += " or ";
				}
			}
			return output;
		}

		private string CreateSpecificationIDsQuery( IList<string> specIDs )
		{
			string output = string.Empty;

			for ( int i = 0; i <= specIDs.Count - 1; i++ )
			{
				output += "SpecificationItemID = @ID" + i.ToString();
				if ( i < specIDs.Count - 1 )
				{
					output += " or ";
				}
			}
			return output;
		}

		public IList<string> GetSpecificationsIDListByProductIDList( IList<string> productIDs )
		{
			// Parameters are added in list order, so the i-th parameter lines up with the @IDi
			// term that CreateProductIDsQuery builds.
			ArrayList arrayParameter = new ArrayList();

			for ( int i = 0; i <= productIDs.Count - 1; i++ )
			{
				arrayParameter.Add( DataAccess.CreateParameterString( productIDs[i] ) );
			}

			// An empty productIDs list would leave nothing after WHERE, so it returns an empty list.
			if ( productIDs.Count == 0 )
			{
				return new List<string>();
			}

			// DISTINCT returns each specification item once, even when several of the given
			// products carry it.
			DataTable table = DataAccess.ExecuteSelect( 
				"SELECT Distinct SpecificationItemID " +
				"FROM ProductSpecification WHERE " + CreateProductIDsQuery( productIDs ),
				DataAccess.ConvertArrayListToDbParameters( arrayParameter ) );

			return ConvertTableToIDList( table );
		}

		/// <summary>
		/// Removes every row of ProductSpecification, for all products.
		/// </summary>
		public void Delete()
		{
			DataAccess.ExecuteNonQuery(
				"DELETE FROM ProductSpecification ");
		}

		public void DeleteByProductID( string productID )
		{
			string cmdText = "DELETE FROM ProductSpecification WHERE ProductID = @ProductID";

			DbParameter[] parameters = new DbParameter[1];
			parameters[0] = DataAccess.CreateParameterString( productID );

			DataAccess.ExecuteNonQuery( cmdText, parameters );
		}
		/// <summary>
		/// Order matters here: the delete runs first so the inserts do not sit beside the product's
		/// old rows, and the stored set ends up exactly as the given list.
		/// </summary>
		public void SaveAll( string productID, IList<ProductSpecification> productSpecifications )
		{
			DeleteByProductID( productID );
			InsertProductSpecifications( productID, productSpecifications );
		}

		public IList<ProductSpecification> GetAll()
		{
			DataTable table = DataAccess.ExecuteSelect( 
				"SELECT ProductID, SpecificationItemID , Value " +
					"FROM ProductSpecification " );

			return ConvertTableToList( table );
		}

		/// <summary>
		/// The left join keeps every ProductSpecification row for the item and adds no selected
		/// columns; DISTINCT drops identical rows that the join could repeat.
		/// </summary>
		public IList<ProductSpecification> GetAllProductSpecificationValueByItemID( string specificationItemID )
		{
			string cmdText =
				"SELECT DISTINCT ProductSpecification.ProductID, ProductSpecification.SpecificationItemID, Value " +
				"FROM ProductSpecification " +
					"LEFT JOIN (SELECT * FROM SpecificationItem) AS SpecificationItem " +
					"ON ProductSpecification.SpecificationItemID = SpecificationItem.SpecificationItemID " +
				"WHERE ProductSpecification.SpecificationItemID = @SpecificationItemID ;";

			DataTable table;
			DbParameter[] parameters = new DbParameter[1];
			parameters[0] = DataAccess.CreateParameterString( specificationItemID );
			table = DataAccess.ExecuteSelect( cmdText, parameters );

			return ConvertTableToList( table );
		}

		public IList<ProductSpecification> GetAllProductSpecificationValueByItemIDAndValue( string specificationItemID, string specificationItemValue )
		{
			string cmdText =
				"SELECT ProductID, SpecificationItemID, Value " +
				"FROM ProductSpecification " +
				"WHERE SpecificationItemID = @SpecificationItemID AND Value LIKE @Value ;";
			

			DataTable table;
			DbParameter[] parameters = new DbParameter[2];
			parameters[0] = DataAccess.CreateParameterString( specificationItemID );
			// The value is wrapped in % on both sides, so it matches anywhere in the stored text.
			// For example, "red" matches both "Dark red" and "red".
			parameters[1] = DataAccess.CreateParameterString( "%" + specificationItemValue + "%" );
			table = DataAccess.ExecuteSelect( cmdText, parameters );

			return ConvertTableToList( table );
		}
	}
}
