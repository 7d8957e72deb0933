/*
 * Represents one authenticated web-service session: a lowercase GUID ticket plus the time it was
 * last used. WcfSessionPool compares that time against its idle timeout and refreshes it on each
 * lookup.
 */
using System;

namespace Torvalio.WebServices.Security
{
    public class WcfSession
    {
        private const int MaximumSendRequestLoop = 100;

        private string _ticket;
        private string _lastErrorMessage;
        private DateTime _lastAccessTime;

        public WcfSession()
        {
            _ticket = Guid.NewGuid().ToString().ToLower();
            _lastErrorMessage = string.Empty;
            _lastAccessTime = DateTime.Now;
        }

        public string Ticket
        {
            get { return _ticket; }
        }

        public string LastErrorMessage
        {
            get { return _lastErrorMessage; }
            set { _lastErrorMessage = value; }
        }

        public bool IsExpired( int idleTimeoutSeconds )
        {
            TimeSpan span = DateTime.Now.Subtract( _lastAccessTime );
            // A session expires once idle time reaches the limit. With a 3600-second limit, a
            // session last used exactly 3600 seconds ago is already expired.
            return span.CompareTo( new TimeSpan( 0, 0, idleTimeoutSeconds ) ) >= 0;
        }

        public void RenewTimeout()
        {
            _lastAccessTime = DateTime.Now;
        }
    }
}
