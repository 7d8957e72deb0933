using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Deluxe.Domain.DataInterfaces;
using Torvalio.Deluxe.Domain.Products;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Deluxe.Data
{
    public class ProductSubscriptionRepositoryNoCache : IProductSubscriptionRepository
    {
        /// <summary>
        /// Only the two selected columns are read. The result carries no product ID.
        /// </summary>
        private ProductSubscription CreateOneFromRow( DataRow row )
        {
            ProductSubscription productSubscription = new ProductSubscription();
            productSubscription.SubscriptionLevelID = row["SubscriptionLevelID"].ToString();
            productSubscription.Range = ConvertUtilities.ToInt32( row["Range"] );

            return productSubscription;
        }

        public ProductSubscriptionRepositoryNoCache()
        {
        }

        /// <summary>
        /// Always returns a list, empty when the product has no subscriptions, ordered by
        /// SubscriptionLevelID.
        /// </summary>
        public IList<ProductSubscription> GetProductSubscriptions( string productID )
        {
            // Range is a reserved word, hence the brackets.
            string textCommand =
                "SELECT SubscriptionLevelID, [Range] " +
                "FROM [ProductSubscription] " +
                "WHERE ProductID = @ProductID " +
                "ORDER BY SubscriptionLevelID;";

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( productID );

            DataTable table = DataAccess.ExecuteSelect( textCommand, parameters );

            IList<ProductSubscription> list = new List<ProductSubscription>();
            foreach ( DataRow row in table.Rows )
                list.Add( CreateOneFromRow( row ) );

            return list;
        }

        /// <summary>
        /// Removes every subscription row of the product. A product with none is not an error.
        /// </summary>
        public void DeleteByProductID( string productID )
        {
            string textCommand =
                "DELETE FROM [ProductSubscription] " +
                "WHERE ProductID = @ProductID;";

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( productID );

            DataAccess.ExecuteNonQuery( textCommand, parameters );
        }
    }
}
