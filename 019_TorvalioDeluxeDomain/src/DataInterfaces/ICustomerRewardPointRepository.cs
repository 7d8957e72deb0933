namespace Torvalio.Deluxe.Domain.DataInterfaces
{
    public interface ICustomerRewardPointRepository
    {
        /// <summary>
        /// Marks the reward point entries of a deleted order as belonging to a deleted order.
        /// </summary>
        void UpdateDeletedCustomerRewardPointDetails( string orderID );
    }
}
