/*
 * Keeps per-product stock counts in ProductStock, where each row is tied to an option combination:
 * a set of product option item IDs stored as OptionCombination rows that share one
 * OptionCombinationID. Stock without options goes through combination ID "0" and writes no
 * OptionCombination rows. Stock with options gets a new combination ID equal to the current
 * maximum plus one. SaveAll replaces a product's stock by deleting its combinations and stock rows
 * and then inserting the given list, while GetByProductID reads stock rows back and loads each
 * row's option item IDs with a separate query.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Implementation;

namespace Torvalio.Data.Implementation
{
	internal class ProductStockAccess
	{
		/// <summary>
		/// Collects the ProductOptionItemID of every OptionCombination row that shares the given
		/// combination ID.
		/// </summary>
		private IList<string> GetOptionItemIDs( string optionCombinationID )
		{
			string cmdText =
				"SELECT ProductOptionItemID FROM OptionCombination " +
					"WHERE OptionCombinationID = @OptionCombinationID;";

			DataTable table;
			DbParameter[] parameters = new DbParameter[1];
			parameters[0] = DataAccess.CreateParameterString( optionCombinationID );
			table = DataAccess.ExecuteSelect( cmdText, parameters );

			return RepositoryUtilities.ConvertTableToStringList( table, "ProductOptionItemID" );
		}

		/// <summary>
		/// The option item IDs are loaded separately and passed to the constructor; the row itself
		/// supplies only the combination ID, the count and the enabled flag.
		/// </summary>
		private ProductStock CreateOneFromRow( DataRow row, IList<string> optionItemIDs )
		{
			ProductStock productStock;

			productStock = new ProductStock( optionItemIDs );
			
			productStock.OptionCombinationID = row["OptionCombinationID"].ToString();
			productStock.Stock = ConvertUtilities.ToInt32( row["Stock"] );
			productStock.StockEnabled = ConvertUtilities.ToBoolean( row["StockEnabled"] );
			return productStock;
		}
		
		/// <summary>
		/// Writes one OptionCombination row per option item, all under the same combination ID. For
		/// example, items "4" and "9" under "12" give two rows keyed "12".
		/// </summary>
		public void InsertOptionCombinationIDs( string optionCombinationID, IList<string> optionItemIDs )
		{
			foreach ( string optionItemID in optionItemIDs )
			{
				string cmdText = "INSERT INTO OptionCombination " +
					"( OptionCombinationID, ProductOptionItemID ) " +
					"VALUES ( @OptionCombinationID, @OptionItemID );";

				DbParameter[] parameters = new DbParameter[2];
				parameters[0] = DataAccess.CreateParameterString( optionCombinationID );
				parameters[1] = DataAccess.CreateParameterString( optionItemID );

				DataAccess.ExecuteNonQuery( cmdText, parameters );
			}
		}

		/// <summary>
		/// Sets the combination ID to "0" before updating, so the update targets the product's
		/// no-option row; if no row matched, that row is inserted.
		/// </summary>
		private void SaveStockNoOption(string productID, ProductStock productStock)
		{
			productStock.OptionCombinationID = "0";
			int result = Update( productID, productStock );

			if ( result == 0 )
				InsertProductStock( productID, "0", productStock );
		}

		private void InsertProductStock( string productID, string optionCombinationID, ProductStock productStock )
		{
			string cmdText = "INSERT INTO ProductStock ( ProductID, Stock, OptionCombinationID, StockEnabled ) " +
				"VALUES ( @ProductID, @Stock, @OptionCombinationID, @StockEnabled )";
			DbParameter[] parameters = new DbParameter[4];
			parameters[0] = DataAccess.CreateParameterString( productID );
			parameters[1] = DataAccess.CreateParameterInt32( productStock.Stock );
			parameters[2] = DataAccess.CreateParameterString( optionCombinationID );
			parameters[3] = DataAccess.CreateParameterBool( productStock.StockEnabled );

			DataAccess.ExecuteNonQuery( cmdText, parameters );
		}

		private string Create( string productID, ProductStock productStock )
		{
			// The new ID is read before any insert, so the option rows and the stock row share it.
			// If existing IDs go up to 7, the new ID is "8".
			string optionCombinationID = GetCombinationIDMax();

			InsertOptionCombinationIDs( optionCombinationID, productStock.OptionItemIDs );
			InsertProductStock( productID, optionCombinationID, productStock );

			productStock.OptionCombinationID = optionCombinationID;

			return optionCombinationID;
		}

		private int Update( string productID, ProductStock productStock )
		{
			string cmdText = "UPDATE ProductStock SET " +
				"Stock = @Stock, " +
				"StockEnabled = @StockEnabled " +
				"WHERE ProductID = @ProductID AND OptionCombinationID = @OptionCombinationID";

			DbParameter[] parameters = new DbParameter[4];
			parameters[0] = DataAccess.CreateParameterInt32( productStock.Stock );
			parameters[1] = DataAccess.CreateParameterBool( productStock.StockEnabled );
			parameters[2] = DataAccess.CreateParameterString( productID );
			parameters[3] = DataAccess.CreateParameterString( productStock.OptionCombinationID );

			return DataAccess.ExecuteNonQuery( cmdText, parameters );
		}

		private string GetCombinationIDMax()
		{
			// MAX over an empty table is NULL, and NULL + 1 stays NULL, so a null or empty result
			// starts numbering at "1".
			string result = DataAccess.ExecuteScalar(
				"SELECT MAX( OptionCombinationID ) + 1 FROM OptionCombination; " );

			if ( string.IsNullOrEmpty( result ) )
				return "1";
			else
				return result;
		}

		/// <summary>
		/// Deletion must come first. SaveStockNoOption only updates an existing "0" row, and Create
		/// always makes new combinations, so without the delete the old combinations would remain
		/// beside the new ones.
		/// </summary>
		public void SaveAll( string productID, IList<ProductStock> productStocks )
		{
			using ( DataTransactionScope scope = new DataTransactionScope() )
			{
				DeleteByProductID( productID );

				InsertProductStock( productID, productStocks );

				// Complete is reached only if both steps returned without throwing.
				scope.Complete();
			}
		}

		public void InsertProductStock( string productID, IList<ProductStock> productStocks )
		{
			using ( DataTransactionScope scope = new DataTransactionScope() )
			{
				foreach ( ProductStock productStock in productStocks )
				{
					// An item takes the no-option path only when its combination ID converts to 0
					// and it has no option items. Any other item, even one that already has a
					// combination ID, gets a fresh combination through Create.
					if ( ConvertUtilities.ToInt32( productStock.OptionCombinationID ) == 0 &&
						productStock.OptionItemIDs.Length == 0 )
					{
						SaveStockNoOption( productID, productStock );
					}
					else
					{
						Create( productID, productStock );
					}
				}

				scope.Complete();
			}
		}

		public void DeleteByProductID( string productID )
		{
			// The combination IDs are read before the stock rows are deleted, because they could
			// not be found afterwards. Each one is then removed from OptionCombination, and only
			// after that are the stock rows deleted.
			string cmdText = "SELECT OptionCombinationID FROM ProductStock WHERE ProductID = @ProductID;";

			DataTable table;
			DbParameter[] parameters = new DbParameter[1];
			parameters[0] = DataAccess.CreateParameterString( productID );
			table = DataAccess.ExecuteSelect( cmdText, parameters );

			foreach ( DataRow row in table.Rows )
			{
				string cmdTextTwo = "DELETE FROM OptionCombination WHERE OptionCombinationID = @OptionCombinationID";
				parameters = new DbParameter[1];
				parameters[0] = DataAccess.CreateParameterString( row["OptionCombinationID"].ToString() );
				DataAccess.ExecuteNonQuery( cmdTextTwo, parameters );
			}

			string cmdText3 = "DELETE FROM ProductStock WHERE ProductID = @ProductID";
			parameters = new DbParameter[1];
			parameters[0] = DataAccess.CreateParameterString( productID );
			DataAccess.ExecuteNonQuery( cmdText3, parameters );
		}

		public IList<ProductStock> GetByProductID( string productID )
		{
			string cmdText =
				"SELECT ProductID, Stock, OptionCombinationID, StockEnabled FROM ProductStock WHERE ProductID = @ProductID;";

			DataTable table;

			IList<ProductStock> productStockList;
			IList<string> optionItemIDs;

			DbParameter[] parameters = new DbParameter[1];
			parameters[0] = DataAccess.CreateParameterString( productID );
			table = DataAccess.ExecuteSelect( cmdText, parameters );
			productStockList = new List<ProductStock>();

			foreach ( DataRow row in table.Rows )
			{
				// Each stock row costs one extra query to fetch its option item IDs.
				optionItemIDs = GetOptionItemIDs( row["OptionCombinationID"].ToString() );
				productStockList.Add( CreateOneFromRow( row, optionItemIDs ) );
			}

			return productStockList;
		}
	}
}
