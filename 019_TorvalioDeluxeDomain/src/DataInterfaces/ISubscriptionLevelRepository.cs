using Torvalio.Deluxe.Domain.Users;

namespace Torvalio.Deluxe.Domain.DataInterfaces
{
    public interface ISubscriptionLevelRepository
    {
        /// <summary>
        /// A level of 0 when no subscription level has the ID.
        /// </summary>
        SubscriptionLevel GetOne( string subscriptionLevelID );
    }
}
