using Torvalio.Base.Data.Caching;
using Torvalio.Deluxe.Domain.DataInterfaces;

namespace Torvalio.Deluxe.Data
{
    /// <summary>
    /// Writes go straight through, then clear this repository's whole cache.
    /// </summary>
    public class CustomerRewardPointRepository : ICustomerRewardPointRepository
    {
        private const string RepositoryName = "CustomerRewardPointRepository";

        private DataCache _dataCache = new DataCache( RepositoryName );
        private CustomerRewardPointRepositoryNoCache _repository = new CustomerRewardPointRepositoryNoCache();

        public CustomerRewardPointRepository()
        {
        }

        /// <summary>
        /// The clear follows the write, so a read after this call goes back to the database.
        /// </summary>
        public void UpdateDeletedCustomerRewardPointDetails( string orderID )
        {
            _repository.UpdateDeletedCustomerRewardPointDetails( orderID );
            _dataCache.ClearRepositoryCache();
        }

        public void AddPoint( string customerID, string orderID, int point, string details )
        {
            _repository.AddPoint( customerID, orderID, point, details );
            _dataCache.ClearRepositoryCache();
        }
    }
}
