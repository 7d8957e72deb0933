using System;
using System.Collections.Generic;

namespace Torvalio.Deluxe.Domain.Users
{
    /// <summary>
    /// A customer's membership of one subscription level between StartDate and EndDate.
    /// </summary>
    public class CustomerSubscription
    {
        private string _customerID = "0";
        private string _subscriptionLevelID = "0";
        private DateTime _startDate = DateTime.Now;
        private DateTime _endDate = DateTime.Now;
        private bool _isActive = false;
        private IList<CustomerSubscription> _customerSubscriptions = new List<CustomerSubscription>();

        public string CustomerID
        {
            get { return _customerID; }
            set { _customerID = value; }
        }

        public string SubscriptionLevelID
        {
            get { return _subscriptionLevelID; }
            set { _subscriptionLevelID = value; }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }

        /// <summary>
        /// The customer's subscriptions as SetCustomerSubscription leaves them, to be saved as a
        /// whole.
        /// </summary>
        public IList<CustomerSubscription> CustomerSubscriptions
        {
            get { return _customerSubscriptions; }
        }

        /// <summary>
        /// True when one of the active subscriptions is of a higher level than the given one, so
        /// buying that level would step the customer down.
        /// </summary>
        public static bool IsContainsProductSubscriptionHigherLevel( string subscriptionLevelID, IList<CustomerSubscription> customerSubscriptions )
        {
            int level = DataAccessContextDeluxe.SubscriptionLevelRepository.GetOne( subscriptionLevelID ).Level;
            foreach ( CustomerSubscription subscription in customerSubscriptions )
            {
                if ( subscription.IsActive &&
                    DataAccessContextDeluxe.SubscriptionLevelRepository.GetOne( subscription.SubscriptionLevelID ).Level > level )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The customer's stored subscription to the level, or null when there is none.
        /// </summary>
        public CustomerSubscription GetCustomerSubscriptionByLevelID( string subscriptionLevelID, string customerID )
        {
            foreach ( CustomerSubscription subscription in
                DataAccessContextDeluxe.CustomerSubscriptionRepository.GetCustomerSubscriptionsByCustomerID( customerID ) )
            {
                if ( subscription.SubscriptionLevelID == subscriptionLevelID )
                    return subscription;
            }
            return null;
        }

        /// <summary>
        /// Fills CustomerSubscriptions with subscription's customer's stored subscriptions, with
        /// subscription added (a new record) or put in place of the one of its level.
        /// </summary>
        public void SetCustomerSubscription( CustomerSubscription subscription, bool isNewRecord )
        {
            _customerSubscriptions = new List<CustomerSubscription>(
                DataAccessContextDeluxe.CustomerSubscriptionRepository.GetCustomerSubscriptionsByCustomerID( subscription.CustomerID ) );

            if ( !isNewRecord )
            {
                for ( int i = 0; i < _customerSubscriptions.Count; i++ )
                {
                    if ( _customerSubscriptions[i].SubscriptionLevelID == subscription.SubscriptionLevelID )
                    {
                        _customerSubscriptions[i] = subscription;
                        return;
                    }
                }
            }
            _customerSubscriptions.Add( subscription );
        }
    }
}
