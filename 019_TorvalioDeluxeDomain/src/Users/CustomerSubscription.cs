using System;

namespace Torvalio.Deluxe.Domain.Users
{
    /// <summary>
    /// A customer's membership of one subscription level between StartDate and EndDate.
    /// </summary>
    public class CustomerSubscription
    {
        private string _subscriptionLevelID = "0";
        private DateTime _startDate = DateTime.Now;
        private DateTime _endDate = DateTime.Now;
        private bool _isActive = false;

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
    }
}
