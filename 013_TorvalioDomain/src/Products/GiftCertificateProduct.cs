/*
 * Models a product that issues gift certificates when sold. It prices the checkout item, decides
 * whether the buyer must enter details, and builds a new GiftCertificate from an order item and
 * the buyer's gift details. GenerateGiftCertificate uses the private helpers to do this. It draws
 * a code and a URL parameter that the gift certificate repository does not already hold. It takes
 * the value from the fixed GiftAmount or from the entered amount. It works out the expiry from
 * ExpireType together with FixedExpireDate or NumberOfDays.
 */
using System;
using Torvalio.Domain.Payments;
using Torvalio.Domain.Orders;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.Products
{
    public class GiftCertificateProduct : Product
    {
        /// <summary>
        /// Selects how GetExpireDate computes a certificate's expiry: None means it does not
        /// expire, FixedDate uses FixedExpireDate, and RollingDate counts NumberOfDays from the day
        /// of issue.
        /// </summary>
        public enum ExpireTypeEnum
        {
            None,
            FixedDate,
            RollingDate,
        }

        private decimal _giftAmount;
        private ExpireTypeEnum _expireType;
        private DateTime _fixedExpireDate;
        private int _numberOfDays;
        private bool _isElectronic;
        

        // Private Methods ------------

        private bool IsGiftCertificateCodeExisting( string giftCertificateCode )
        {
            GiftCertificate giftCertificate = DataAccessContext.GiftCertificateRepository.GetOne( giftCertificateCode );

            return !giftCertificate.IsNull;
        }

        /// <summary>
        /// Draws a 10-character random code and calls itself again whenever the repository already
        /// holds a certificate with that code, so the returned code was unused at the time of the
        /// check.
        /// </summary>
        private string GenerateGiftCertificateCode()
        {            
            string giftCertificateCode = RandomUtilities.RandomLettersOrDigits( 10 );

            if ( IsGiftCertificateCodeExisting( giftCertificateCode ) )
                giftCertificateCode = GenerateGiftCertificateCode();

            return giftCertificateCode;
        }

        private bool IsUrlParameterExisting( string urlParameter )
        {
            return !string.IsNullOrEmpty( DataAccessContext.GiftCertificateRepository.
                GetCodeFromUrlParameter( urlParameter ) );
        }

        /// <summary>
        /// Works the same way as GenerateGiftCertificateCode, but with 16 characters, and it checks
        /// the repository's URL-parameter lookup for an existing match.
        /// </summary>
        private string GenerateUrlParameter()
        {
            string urlParameter = RandomUtilities.RandomLettersOrDigits( 16 );

            if ( IsUrlParameterExisting( urlParameter ) )
                urlParameter = GenerateUrlParameter();

            return urlParameter;
        }

        private bool GetIsExpirable()
        {
            return ExpireType != ExpireTypeEnum.None;
        }

        /// <summary>
        /// Expiry is computed at issue time: with RollingDate and NumberOfDays 30, a certificate
        /// issued today expires 30 days from today. With None, today is returned, but IsExpirable
        /// is false, so the date does not take effect.
        /// </summary>
        private DateTime GetExpireDate()
        {
            switch ( ExpireType )
            {
                case ExpireTypeEnum.FixedDate:
                    return FixedExpireDate;
                case ExpireTypeEnum.RollingDate:
                    return DateTime.Today.AddDays( NumberOfDays );
                default: // ExpireTypeEnum.None
                    return DateTime.Today;
            }
        }

        /// <summary>
        /// Fixed-price products ignore what the buyer typed and use GiftAmount; otherwise the
        /// buyer's amount becomes the certificate's value.
        /// </summary>
        private decimal GetGiftValue( decimal userEnteredAmount )
        {
            if ( IsFixedPrice )
                return GiftAmount;
            else
                return userEnteredAmount;
        }

        public GiftCertificateProduct( Culture defaultCulture )
            : base( defaultCulture )
        {
            IsGiftCertificate = true;
            // Defaults the fixed date to the day of construction, so a FixedDate product saved
            // without an explicit date expires on the day it was created.
            FixedExpireDate = DateTime.Today;
        }

        // Public Methods -----------

        public decimal GiftAmount
        {
            get { return _giftAmount; }
            set { _giftAmount = value; }
        }

        public ExpireTypeEnum ExpireType
        {
            get { return _expireType; }
            set { _expireType = value; }
        }

        public DateTime FixedExpireDate
        {
            get { return _fixedExpireDate; }
            set { _fixedExpireDate = value; }
        }

        public int NumberOfDays
        {
            get { return _numberOfDays; }
            set { _numberOfDays = value; }
        }

        public bool IsElectronic
        {
            get { return _isElectronic; }
            set { _isElectronic = value; }
        }
        
        /// <summary>
        /// For fixed-price products, the charge comes from the store's ProductPrice, while the
        /// certificate value comes from GiftAmount in GetGiftValue, so the two amounts are set
        /// independently.
        /// </summary>
        public override decimal  GetCheckoutPrice( WholesaleStatus wholesaleStatus, decimal userEnteredAmount, string storeID )
        {
            ProductPrice productPrice = GetProductPrice( storeID );

            if ( IsFixedPrice )
                return productPrice.Price;
            else
                return userEnteredAmount;
        }
        
        /// <summary>
        /// Only an electronic, fixed-price certificate can skip user input, and even then the base
        /// product rule decides. A physical certificate or an open amount always needs input from
        /// the buyer.
        /// </summary>
        public override bool RequiresUserInput()
        {
            if ( !(IsElectronic && IsFixedPrice) )
                return true;
            else
                return base.RequiresUserInput();
        }

        /// <summary>
        /// Builds a new, active certificate whose remaining value starts equal to its full value.
        /// The certificate is returned to the caller without being stored here.
        /// </summary>
        public GiftCertificate GenerateGiftCertificate( string orderItemID, CartItemGiftDetails giftDetails )
        {
            GiftCertificate giftCertificate = new GiftCertificate();

            giftCertificate.GiftCertificateCode = GenerateGiftCertificateCode();
            giftCertificate.ProductID = ProductID;
            giftCertificate.OrderItemID = orderItemID;
            giftCertificate.GiftValue = GetGiftValue( giftDetails.GiftValue );
            giftCertificate.RemainValue = GetGiftValue( giftDetails.GiftValue );
            giftCertificate.UrlParameter = GenerateUrlParameter();
            giftCertificate.Recipient = giftDetails.Recipient;
            giftCertificate.PersonalNote = giftDetails.PersonalNote;
            giftCertificate.IsExpirable = GetIsExpirable();
            giftCertificate.ExpireDate = GetExpireDate();
            giftCertificate.NeedPhysical = giftDetails.NeedPhysical;
            giftCertificate.IsActive = true;

            return giftCertificate;
        }
    }
}
