using System;

namespace Torvalio.Domain.Marketing
{
    /// <summary>
    /// One newsletter subscription: an email address in one store. EmailHash identifies the
    /// subscriber in unsubscribe requests; UserName is filled only by searches that join the
    /// customer table.
    /// </summary>
    public class NewsLetter
    {
        private string _email = string.Empty;
        private string _emailHash = string.Empty;
        private DateTime _joinDate = DateTime.Now;
        private string _storeID = "0";
        private string _userName = string.Empty;

        public NewsLetter()
        {
        }

        /// <summary>
        /// Shared null object. Test IsNull rather than comparing with null.
        /// </summary>
        public static NewsLetter Null
        {
            get { return NullNewsLetter.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        public string EmailHash
        {
            get { return _emailHash; }
            set { _emailHash = value; }
        }

        public DateTime JoinDate
        {
            get { return _joinDate; }
            set { _joinDate = value; }
        }

        public string StoreID
        {
            get { return _storeID; }
            set { _storeID = value; }
        }

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }
    }

    /// <summary>
    /// Single instance with a private constructor; GetOne returns it when no subscription matches.
    /// </summary>
    public class NullNewsLetter : NewsLetter
    {
        private static NewsLetter _instance = new NullNewsLetter();

        private NullNewsLetter()
        {
        }

        public static NewsLetter Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
