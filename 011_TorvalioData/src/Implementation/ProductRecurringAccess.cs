/*
 * Writes the recurring-billing settings held in a product's ProductRecurring part to the
 * ProductRecurring table, one row per ProductID. Create inserts that row. Update rewrites it, and
 * when no row matched it inserts one instead, so Update also works for a product that never had a
 * row. Both methods return the same product instance they were given and read nothing back from
 * the database.
 */
using System.Data.Common;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Data;
using Torvalio.Domain;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Products;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Base.Domain;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Implementation;

namespace Torvalio.Data.Implementation
{
	internal class ProductRecurringAccess
	{		
		public Product Create( Product product )
		{
			string query =
				"INSERT INTO ProductRecurring " +
				"(ProductID, RecurringInterval, RecurringIntervalUnit, " +
				"RecurringNumberOfCycles, RecurringNumberOfTrialCycles, RecurringTrialAmount ) " +
				"VALUES (@ProductID, @Interval, @IntervalUnit, @IntervalNumberOfCycle, " +
				"@TrialIntervalNumberOfCycle, @TrialAmount );";

			// The parameters are made without names, and the array is filled in the same order as
			// the placeholders in the VALUES list, with ProductID first. Reordering either the SQL
			// or the array means reordering the other to match.
			DbParameter[] parameters = new DbParameter[6];
			parameters[0] = DataAccess.CreateParameterString( product.ProductID );
			parameters[1] = DataAccess.CreateParameterInt32( product.ProductRecurring.RecurringInterval );
			parameters[2] = DataAccess.CreateParameterString( product.ProductRecurring.RecurringIntervalUnit );
			parameters[3] = DataAccess.CreateParameterInt32( product.ProductRecurring.RecurringNumberOfCycles );
			parameters[4] = DataAccess.CreateParameterInt32( product.ProductRecurring.RecurringNumberOfTrialCycles );
			parameters[5] = DataAccess.CreateParameterDecimalMoney( product.ProductRecurring.RecurringTrialAmount );

			DataAccess.ExecuteNonQuery( query, parameters );

			return product;
		}
		public Product Update( Product product )
		{
			string query =
				"UPDATE ProductRecurring SET RecurringInterval = @RecurringInterval, " +
					"RecurringIntervalUnit = @RecurringIntervalUnit, " +
					"RecurringNumberOfCycles = @RecurringNumberOfCycles, " +
					"RecurringNumberOfTrialCycles = @RecurringIntervalNumberOfTrialCycle, " +
					"RecurringTrialAmount = @RecurringTrialAmount " +
				"WHERE ProductID = @ProductID;";

			// Here ProductID comes last because its placeholder sits in the WHERE clause after the
			// five SET values, so this order differs from the one in Create.
			DbParameter[] parameters = new DbParameter[6];
			parameters[0] = DataAccess.CreateParameterInt32( product.ProductRecurring.RecurringInterval );
			parameters[1] = DataAccess.CreateParameterString( product.ProductRecurring.RecurringIntervalUnit );
			parameters[2] = DataAccess.CreateParameterInt32( product.ProductRecurring.RecurringNumberOfCycles );
			parameters[3] = DataAccess.CreateParameterInt32( product.ProductRecurring.RecurringNumberOfTrialCycles );
			parameters[4] = DataAccess.CreateParameterDecimalMoney( product.ProductRecurring.RecurringTrialAmount );
			parameters[5] = DataAccess.CreateParameterString( product.ProductID );

			int rows = DataAccess.ExecuteNonQuery( query, parameters );

			// The affected-row count from ExecuteNonQuery is the only test for an existing row. A
			// count of 0 means no row had this ProductID, so the same insert as Create runs with
			// the same values; with a row present, for example rows == 1, nothing more happens.
			if ( rows == 0 )
			{
				query =
					"INSERT INTO ProductRecurring " +
					"(ProductID, RecurringInterval, RecurringIntervalUnit, " +
					"RecurringNumberOfCycles, RecurringNumberOfTrialCycles, RecurringTrialAmount ) " +
					"VALUES (@ProductID, @Interval, @IntervalUnit, @IntervalNumberOfCycle, " +
					"@TrialIntervalNumberOfCycle, @TrialAmount);";

				// A fresh array is built because the insert needs ProductID first, not last as in
				// the update array.
				parameters = new DbParameter[6];
				parameters[0] = DataAccess.CreateParameterString( product.ProductID );
				parameters[1] = DataAccess.CreateParameterInt32( product.ProductRecurring.RecurringInterval );
				parameters[2] = DataAccess.CreateParameterString( product.ProductRecurring.RecurringIntervalUnit );
				parameters[3] = DataAccess.CreateParameterInt32( product.ProductRecurring.RecurringNumberOfCycles );
				parameters[4] = DataAccess.CreateParameterInt32( product.ProductRecurring.RecurringNumberOfTrialCycles );
				parameters[5] = DataAccess.CreateParameterDecimalMoney( product.ProductRecurring.RecurringTrialAmount );

				DataAccess.ExecuteNonQuery( query, parameters );
			}

			return product;
		}
	}
}
