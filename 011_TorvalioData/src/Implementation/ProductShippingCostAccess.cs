/*
 * Stores a product's fixed shipping costs, one ProductShippingCost row per ProductID and
 * ShippingID pair. Table rows become ProductShippingCost objects through ConvertTableToList and
 * CreateOneFromRow. The protected Create, Update and Delete overrides each act on one cost item,
 * and Update falls back to an insert when no row matched. DeleteByProductID and GetByProductID
 * work on all of a product's costs at once.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Implementation;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain;
using Torvalio.Domain.Products;

namespace Torvalio.Data.Implementation
{
	internal class ProductShippingCostAccess : BaseListedDataAccess<string, ProductShippingCost>
	{
		/// <summary>
		/// Maps one row to an object; the cost column goes through its string form and
		/// ConvertUtilities.ToDecimal rather than a direct cast.
		/// </summary>
		private ProductShippingCost CreateOneFromRow( DataRow row )
		{
			ProductShippingCost productShippingCost = new ProductShippingCost();

			productShippingCost.ProductID = row["ProductID"].ToString();
			productShippingCost.ShippingID = row["ShippingID"].ToString();
			productShippingCost.FixedShippingCost =
				ConvertUtilities.ToDecimal( row["FixedShippingCost"].ToString() );

			return productShippingCost;
		}

		private IList<ProductShippingCost> ConvertTableToList( DataTable table )
		{
			IList<ProductShippingCost> productShippingCosts = new List<ProductShippingCost>();

			foreach ( DataRow row in table.Rows )
			{
				productShippingCosts.Add( CreateOneFromRow( row ) );
			}

			return productShippingCosts;
		}

		protected override void Create( string productID, ProductShippingCost productShippingCost )
		{
			string cmdText =
				"INSERT INTO ProductShippingCost " +
					"(ProductID, ShippingID, FixedShippingCost)" +
				"VALUES (@ProductID, @ShippingID, @FixedShippingCost);";

			DbParameter[] parameters = new DbParameter[3];
			parameters[0] = DataAccess.CreateParameterString( productID );
			parameters[1] = DataAccess.CreateParameterString( productShippingCost.ShippingID );
			parameters[2] = DataAccess.CreateParameterDecimal( productShippingCost.FixedShippingCost );

			DataAccess.ExecuteNonQuery( cmdText, parameters );
			// The product ID passed in is copied onto the item after the insert, so the caller's
			// object carries the key it was stored under.
			productShippingCost.ProductID = productID;
		}

		protected override void Update( string productID, ProductShippingCost productShippingCost )
		{
			string cmdText =
				"UPDATE ProductShippingCost SET FixedShippingCost = @FixedShippingCost " +
				"WHERE ProductID = @ProductID AND ShippingID = @ShippingID;";

			// The array order follows the placeholders: the SET value first, then the two key
			// columns of the WHERE clause. Both keys are read from the item itself.
			DbParameter[] parameters = new DbParameter[3];
			parameters[0] = DataAccess.CreateParameterDecimal( productShippingCost.FixedShippingCost );
			parameters[1] = DataAccess.CreateParameterString( productShippingCost.ProductID );
			parameters[2] = DataAccess.CreateParameterString( productShippingCost.ShippingID );

			int rows = DataAccess.ExecuteNonQuery( cmdText, parameters );

			// Zero affected rows means no row had this ProductID and ShippingID pair, so the item
			// is inserted and Update also adds new shipping options. For example, an item for
			// shipping ID "3" on a product that only has "1" and "2" gets a new row.
			if ( rows == 0 )
			{
				cmdText =
					"INSERT INTO ProductShippingCost " +
						"(ProductID, ShippingID, FixedShippingCost)" +
					"VALUES (@ProductID, @ShippingID, @FixedShippingCost);";

				parameters = new DbParameter[3];
				parameters[0] = DataAccess.CreateParameterString( productShippingCost.ProductID );
				parameters[1] = DataAccess.CreateParameterString( productShippingCost.ShippingID );
				parameters[2] = DataAccess.CreateParameterDecimal( productShippingCost.FixedShippingCost );

				DataAccess.ExecuteNonQuery( cmdText, parameters );
			}
		}

		/// <summary>
		/// Removes the single row keyed by the item's own ProductID and ShippingID.
		/// </summary>
		protected override void Delete( string productID, ProductShippingCost productShippingCost )
		{
			string query =
				"DELETE FROM ProductShippingCost WHERE ProductID = @ProductID " +
					"AND ShippingID = @ShippingID; ";

			DbParameter[] parameters = new DbParameter[2];
			parameters[0] = DataAccess.CreateParameterString( productShippingCost.ProductID );
			parameters[1] = DataAccess.CreateParameterString( productShippingCost.ShippingID );

			DataAccess.ExecuteNonQuery( query, parameters );
		}

		/// <summary>
		/// Removes every shipping cost row of the product in one statement.
		/// </summary>
		public void DeleteByProductID( string productID )
		{
			string cmdText = "DELETE FROM ProductShippingCost WHERE ProductID = @ProductID;";

			DbParameter[] parameters = new DbParameter[1];
			parameters[0] = DataAccess.CreateParameterString( productID );

			DataAccess.ExecuteNonQuery( cmdText, parameters );
		}

		/// <summary>
		/// Each returned row becomes one item through ConvertTableToList. The query has no ORDER
		/// BY, so item order is whatever the database returns.
		/// </summary>
		public IList<ProductShippingCost> GetByProductID( string productID )
		{
			string cmdText =
				"SELECT ProductID, ShippingID, FixedShippingCost " +
				"FROM ProductShippingCost WHERE ProductID = @ProductID;";

			DataTable table;
			DbParameter[] parameters = new DbParameter[1];
			parameters[0] = DataAccess.CreateParameterString( productID );
			table = DataAccess.ExecuteSelect( cmdText, parameters );

			return ConvertTableToList( table );
		}
	}
}
