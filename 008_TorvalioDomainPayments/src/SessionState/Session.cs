/*
 * Holds a session as a dictionary with string keys, identified by a random lowercase GUID ticket
 * and tracking idle time. The DictionaryBase hooks throw ArgumentException for any key that is not
 * a string, on insert, set, remove and validate. IsExpired measures the time since construction or
 * the last RenewTimeout against a limit in seconds; SessionPool renews the session on each lookup.
 */
using System;
using System.Collections;

namespace Torvalio.Domain.Payments.SessionState
{
    public class Session : DictionaryBase
    {
        string _ticket;
        DateTime _lastAccessTime;

        public Session()
        {
            // Lowercase, so the ticket matches the lowercased lookup keys that SessionPool uses.
            _ticket = Guid.NewGuid().ToString().ToLower();
            _lastAccessTime = DateTime.Now;
        }

        protected override void OnInsert( object key, object value )
        {
            if (key.GetType() != typeof( string ))
                throw new ArgumentException( "key must be of type String.", "key" );
        }

        protected override void OnRemove( object key, object value )
        {
            if (key.GetType() != typeof( string ))
                throw new ArgumentException( "key must be of type String.", "key" );
        }

        protected override void OnSet( object key, object oldValue, object newValue )
        {
            if (key.GetType() != typeof( string ))
                throw new ArgumentException( "key must be of type String.", "key" );
        }

        protected override void OnValidate( object key, object value )
        {
            if (key.GetType() != typeof( string ))
                throw new ArgumentException( "key must be of type String.", "key" );
        }

        public string Ticket
        {
            get
            {
                return _ticket;
            }
            set
            {
                _ticket = value;
            }

        }

        public object this[string key]
        {
            get
            {
                return Dictionary[key];
            }
            set
            {
                Dictionary[key] = value;
            }
        }

        public ICollection Keys
        {
            get
            {
                return Dictionary.Keys;
            }

        }

        public ICollection Values
        {
            get
            {
                return Dictionary.Values;
            }
        }

        public void Add( string key, object value )
        {
            Dictionary.Add( key, value );
        }

        public bool Contains( string key )
        {
            return Dictionary.Contains( key );
        }

        public void Remove( string key )
        {
            Dictionary.Remove( key );
        }

        /// <summary>
        /// Inclusive at the limit; with 1800 seconds, a session last touched exactly 30 minutes ago
        /// is expired, and with 0 every session is expired.
        /// </summary>
        public bool IsExpired( int idleTimeoutSeconds )
        {
            TimeSpan idleTimeout = DateTime.Now.Subtract( _lastAccessTime );
            return ( idleTimeout.CompareTo( new TimeSpan( 0, 0, idleTimeoutSeconds ) ) >= 0 );
        }

        public void RenewTimeout()
        {
            _lastAccessTime = DateTime.Now;
        }
    }
}
