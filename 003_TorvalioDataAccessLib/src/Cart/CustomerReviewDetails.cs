/*
 * Plain data holder for one customer review of a product. It pairs review, product and customer
 * IDs with a numeric rating, enabled flag, subject, body, review date, user name and culture ID.
 * Every property simply reads or writes its backing field with no checks.
 */
using System;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.DataAccessLib.Cart
{
    public class CustomerReviewDetails
    {
        private string _reviewID;
        private string _productID;
        private string _customerID;
        /// <summary>
        /// A double, so fractional values are kept; no range is enforced.
        /// </summary>
        private double _reviewRating;
        private bool _isEnabled;
        private string _subject;
        private string _body;
        /// <summary>
        /// A new object holds DateTime.MinValue until a date is assigned.
        /// </summary>
        private DateTime _reviewDate;
        private string _userName;
        /// <summary>
        /// Kept as a string, like the culture IDs passed to the access classes.
        /// </summary>
        private string _cultureID;

        public string ReviewID
        {
            get { return _reviewID; }
            set { _reviewID = value; }
        }

        public string ProductID
        {
            get { return _productID; }
            set { _productID = value; }
        }

        public string CustomerID
        {
            get { return _customerID; }
            set { _customerID = value; }
        }

        public double ReviewRating
        {
            get { return _reviewRating; }
            set { _reviewRating = value; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public string Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }

        public string Body
        {
            get { return _body; }
            set { _body = value; }
        }

        public DateTime ReviewDate
        {
            get { return _reviewDate; }
            set { _reviewDate = value; }
        }

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public string CultureID
        {
            get { return _cultureID; }
            set { _cultureID = value; }
        }
    }
}
