namespace Torvalio.Deluxe.Domain.DataInterfaces
{
    public interface ICustomerRewardPointRepository
    {
        /// <summary>
        /// Marks the reward point entries of a deleted order as belonging to a deleted order.
        /// </summary>
        void UpdateDeletedCustomerRewardPointDetails( string orderID );

        /// <summary>
        /// Adds a point entry (points earned, or taken when negative) to the customer's balance.
        /// </summary>
        void AddPoint( string customerID, string orderID, int point, string details );
    }
}
