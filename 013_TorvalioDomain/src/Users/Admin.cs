/*
 * Holds an administrator account's ID, registration date, user name and email. It provides a
 * null-object accessor and shallow cloning.
 */
using System;

namespace Torvalio.Domain.Users
{
    public class Admin : ICloneable
    {
        string _adminID = "0";
        /// <summary>
        /// Defaults to the local date on which the instance is created, with no time of day.
        /// </summary>
        DateTime _registerDate = DateTime.Today;
        string _userName = string.Empty;
        string _email = string.Empty;

        /// <summary>
        /// Callers can check IsNull on the returned object instead of comparing with null.
        /// </summary>
        public static Admin Null
        {
            get { return NullAdmin.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }
        public string AdminID
        {
            get { return _adminID; }
            set { _adminID = value; }
        }

        public DateTime RegisterDate
        {
            get { return _registerDate; }
            set { _registerDate = value; }
        }

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        /// <summary>
        /// Every field is a string or a DateTime, so the shallow copy shares nothing mutable with
        /// the original.
        /// </summary>
        public object Clone()
        {
            Admin newAdmin = ( Admin ) MemberwiseClone();
            return newAdmin;
        }
    }
}
