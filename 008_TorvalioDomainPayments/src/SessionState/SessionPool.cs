/*
 * Keeps sessions in memory by ticket, creating new ones, returning existing ones and dropping idle
 * ones. CreateSession stores a new Session under its ticket. GetSession first sweeps, then looks
 * up the lowercased ticket and renews the session it finds. A sweep checks each session against
 * the current idle timeout. Setting a new timeout resets the sweep clock, so the next lookup
 * sweeps straight away.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Torvalio.Domain.Payments.SessionState
{
    /// <summary>
    /// A process-wide static pool guarded by one lock. Expired sessions are swept at most once
    /// every 300 seconds, and only when GetSession is called.
    /// </summary>
    public class SessionPool
    {
        const int VerifyExpiredSessionIntervalSeconds = 300;
        public const int DefaultIdleTimeoutSeconds = 1800;

        static Dictionary<string, Session> _sessions = new Dictionary<string, Session>();
        static readonly object _syncRoot = new object();
        static int _idleTimeoutSeconds = DefaultIdleTimeoutSeconds;
        static DateTime _lastVerifyExpiredSessionTime;

        /// <summary>
        /// Starting at DateTime.MinValue makes the first GetSession sweep at once.
        /// </summary>
        static SessionPool()
        {
            ResetVerifyExpiredSessionTime();
        }

        public static int IdleTimeoutSeconds
        {
            get
            {
                return _idleTimeoutSeconds;
            }
            set
            {
                ResetVerifyExpiredSessionTime();
                _idleTimeoutSeconds = value;
            }
        }

        static void ResetVerifyExpiredSessionTime()
        {
            _lastVerifyExpiredSessionTime = DateTime.MinValue;
        }

        static void UpdateVerifyExpiredSessionTime()
        {
            _lastVerifyExpiredSessionTime = DateTime.Now;
        }

        static bool IsTimeToClear()
        {
            TimeSpan idleTimeout = DateTime.Now.Subtract( _lastVerifyExpiredSessionTime );
            return ( idleTimeout >= new TimeSpan( 0, 0, VerifyExpiredSessionIntervalSeconds ) );
        }

        static void ClearExpiredSession()
        {
            // Runs only from GetSession, under the lock, so the scan and removals do not
            // interleave with CreateSession adding entries.
            if (!IsTimeToClear())
                return;
            UpdateVerifyExpiredSessionTime();

            // Tickets are collected first and removed afterwards, because a Dictionary cannot be
            // changed while it is being enumerated.
            List<string> expiredSessionTickets = new List<string>();
            IDictionaryEnumerator enumer = _sessions.GetEnumerator();
            while (enumer.MoveNext())
            {
                Session currentSession = (Session)enumer.Value;
                if (currentSession.IsExpired( IdleTimeoutSeconds ))
                    expiredSessionTickets.Add( currentSession.Ticket );
            }

            foreach (string ticket in expiredSessionTickets)
            {
                _sessions.Remove( ticket );
            }

        }

        public static string CreateSession()
        {
            Session newSession = new Session();
            lock (_syncRoot)
            {
                _sessions.Add( newSession.Ticket, newSession );
            }
            return newSession.Ticket;
        }

        public static Session GetSession( string ticket )
        {
            lock (_syncRoot)
            {
                ClearExpiredSession();
                // Lowercased to match the GUID keys; an unknown ticket returns null, and a null
                // ticket throws NullReferenceException.
                string key = ticket.ToLower();
                if (!_sessions.ContainsKey( key ))
                    return null;

                Session result = _sessions[key];
                // Each successful lookup restarts the idle timer, so a session that keeps being
                // looked up does not expire.
                result.RenewTimeout();
                return result;
            }
        }
    }
}
