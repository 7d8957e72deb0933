using System;
using Torvalio.Base.Domain;

namespace Torvalio.Deluxe.Domain.Marketing
{
    /// <summary>
    /// A site that sends customers to the store for a commission. CommissionRate is a percentage
    /// of the order amount.
    /// </summary>
    public class Affiliate
    {
        private string _affiliateCode = string.Empty;
        private string _userName = string.Empty;
        private string _email = string.Empty;
        private string _website = string.Empty;
        /// <summary>
        /// A percentage, not a fraction. A rate of 5 on a 200.00 order gives 200.00 × 5 / 100 =
        /// 10.00. Zero until set.
        /// </summary>
        private decimal _commissionRate = 0;
        /// <summary>
        /// A new affiliate starts disabled and stays so until IsEnabled is set.
        /// </summary>
        private bool _isEnabled = false;
        private DateTime _registerDate = DateTime.Now;
        /// <summary>
        /// Starts as a new Address, never null.
        /// </summary>
        private Address _contactAddress = new Address();

        public string AffiliateCode
        {
            get { return _affiliateCode; }
            set { _affiliateCode = value; }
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

        public string Website
        {
            get { return _website; }
            set { _website = value; }
        }

        public decimal CommissionRate
        {
            get { return _commissionRate; }
            set { _commissionRate = value; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public DateTime RegisterDate
        {
            get { return _registerDate; }
            set { _registerDate = value; }
        }

        public Address ContactAddress
        {
            get { return _contactAddress; }
            set { _contactAddress = value; }
        }
    }
}
