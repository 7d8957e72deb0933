/*
 * Deletes every CustomerReview row for a product ID with one parameterized DELETE. The
 * affected-row count is discarded, so a product with no reviews is not an error.
 */
using Torvalio.Shared.DataAccess;

namespace Torvalio.Data.Implementation
{
    internal class CustomerReviewAccess
    {

        #region Public Methods

        public void DeleteByProductID( string productID )
        {
            string deleteCustomerReview =
                "DELETE FROM CustomerReview " +
                "WHERE ProductID = @ProductID; ";

            System.Data.Common.DbParameter[] parameters = new System.Data.Common.DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( productID );

            DataAccess.ExecuteNonQuery( deleteCustomerReview, parameters );
        }

        #endregion

    }
}
