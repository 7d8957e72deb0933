/*
 * Holds every live session in a static dictionary keyed by ticket, shared across all service
 * instances and guarded by one lock. CreateSession adds a session, and DeleteSession removes one.
 * GetSession first purges idle sessions, at most once per 300 seconds, then returns the session
 * and renews its idle timer. Expiry is therefore lazy: idle sessions are only swept during a
 * GetSession call.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Collections;

namespace Torvalio.WebServices.Security
{
    public static class WcfSessionPool
    {
        private const int VerifyExpiredSessionIntervalSeconds = 300;

        /// <summary>
        /// One hour without a lookup before a session counts as expired.
        /// </summary>
        public const int DefaultIdleTimeoutSeconds = 60 * 60;

        private static Dictionary<string, WcfSession> _sessions;
        private static readonly object _syncRoot = new object();
        private static int _idleTimeoutSeconds;
        private static DateTime _lastVerifyExpiredSessionTime;

        static WcfSessionPool()
        {
            _sessions = new Dictionary<string, WcfSession>();
            _idleTimeoutSeconds = DefaultIdleTimeoutSeconds;
            ResetVerifyExpiredSessionTime();
        }

        private static void ResetVerifyExpiredSessionTime()
        {
            // MinValue makes IsTimeToClear true on the next check, which forces an immediate
            // sweep.
            _lastVerifyExpiredSessionTime = DateTime.MinValue;
        }

        private static void UpdateVerifyExpiredSessionTime()
        {
            _lastVerifyExpiredSessionTime = DateTime.Now;
        }

        private static bool IsTimeToClear()
        {
            TimeSpan span = DateTime.Now.Subtract( _lastVerifyExpiredSessionTime );
            return span >= new TimeSpan( 0, 0, VerifyExpiredSessionIntervalSeconds );
        }

        /// <summary>
        /// Must be called while holding _syncRoot, because it reads and edits the dictionary
        /// without locking itself.
        /// </summary>
        private static void ClearExpiredSession()
        {
            if ( !IsTimeToClear() )
                return;

            UpdateVerifyExpiredSessionTime();

            // Expired tickets are collected first and removed afterwards, because removing from a
            // Dictionary while enumerating it throws InvalidOperationException.
            List<string> keys = new List<string>();
            IDictionaryEnumerator enumerator = (IDictionaryEnumerator)_sessions.GetEnumerator();
            while ( enumerator.MoveNext() )
            {
                WcfSession session = (WcfSession)enumerator.Value;
                if ( session.IsExpired( IdleTimeoutSeconds ) )
                    keys.Add( session.Ticket );
            }

            foreach ( string key in keys )
            {
                _sessions.Remove( key );
            }
        }

        public static int IdleTimeoutSeconds
        {
            get { return _idleTimeoutSeconds; }
            set
            {
                // Forces the next GetSession to sweep at once using the new timeout, instead of
                // waiting out the remaining 300-second interval.
                ResetVerifyExpiredSessionTime();
                _idleTimeoutSeconds = value;
            }
        }

        public static string CreateSession()
        {
            WcfSession session = new WcfSession();
            lock ( _syncRoot )
            {
                _sessions.Add( session.Ticket, session );
            }

            return session.Ticket;
        }

        public static WcfSession GetSession( string ticket )
        {
            lock ( _syncRoot )
            {
                ClearExpiredSession();

                // Tickets are created lowercase, so lowercasing here lets a caller send the ticket
                // in any case.
                string key = ticket.ToLower();
                if ( !_sessions.ContainsKey( key ) )
                    return null;

                // Each successful lookup restarts the idle timer, so a client that keeps calling
                // never has its session expire.
                _sessions[key].RenewTimeout();
                return _sessions[key];
            }
        }

        public static void DeleteSession( string ticket )
        {
            lock ( _syncRoot )
            {
                if ( _sessions.ContainsKey( ticket ) )
                    _sessions.Remove( ticket );
            }
        }
    }
}
