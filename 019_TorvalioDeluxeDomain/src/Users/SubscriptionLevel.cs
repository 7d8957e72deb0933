using System;

namespace Torvalio.Deluxe.Domain.Users
{
    /// <summary>
    /// A subscription level; a higher Level opens more subscription content.
    /// </summary>
    public class SubscriptionLevel
    {
        private int _level = 0;

        public int Level
        {
            get { return _level; }
            set { _level = value; }
        }
    }
}
