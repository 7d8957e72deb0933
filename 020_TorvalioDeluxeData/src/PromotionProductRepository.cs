using System;
using System.Data.Common;
using Torvalio.Deluxe.Domain.DataInterfaces;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Deluxe.Data
{
    /// <summary>
    /// Registered as both the cached and the no-cache repository, so it keeps no cache and runs
    /// its SQL directly.
    /// </summary>
    public class PromotionProductRepository : IPromotionProductRepository
    {
        public PromotionProductRepository()
        {
        }

        public void DeleteByProductID( string productID )
        {
            string textCommand =
                "DELETE FROM [PromotionProduct] " +
                "WHERE ProductID = @ProductID;";

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( productID );

            DataAccess.ExecuteNonQuery( textCommand, parameters );
        }
    }
}
