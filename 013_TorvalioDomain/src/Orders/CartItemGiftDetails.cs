/*
 * Holds gift data for a cart item: recipient, personal note, whether a physical item is needed,
 * and the gift value. None of these can be changed after construction. The default constructor
 * gives empty strings, false and 0, and Null returns one shared default instance. CartItem uses
 * GiftValue as its price basis and NeedPhysical to decide shipping. Equality compares all four
 * values.
 */
using System;


namespace Torvalio.Domain.Orders
{
    [Serializable]
    public class CartItemGiftDetails
    {
        /// <summary>
        /// A single shared default instance. Sharing it is harmless because the class exposes no
        /// setters.
        /// </summary>
        private static CartItemGiftDetails _nullInstance = new CartItemGiftDetails();
        private string _recipient;
        private string _personalNote;
        private bool _needPhysical;
        private decimal _giftValue;

        public CartItemGiftDetails()
        {
            _recipient = String.Empty;
            _personalNote = String.Empty;
            _needPhysical = false;
            _giftValue = 0;
        }

        public CartItemGiftDetails( string recipient, string personalNote,
            bool needPhysical, decimal giftValue )
        {
            _recipient = recipient;
            _personalNote = personalNote;
            _needPhysical = needPhysical;
            _giftValue = giftValue;
        }

        public static CartItemGiftDetails Null
        {
            get { return _nullInstance; }
        }

        public string Recipient
        {
            get { return _recipient; }
        }

        public string PersonalNote
        {
            get { return _personalNote; }
        }

        public bool NeedPhysical
        {
            get { return _needPhysical; }
        }

        public decimal GiftValue
        {
            get { return _giftValue; }
        }

        public override bool Equals( object obj )
        {
            CartItemGiftDetails cartItem = obj as CartItemGiftDetails;
            // Null, or an object of another type, is never equal.
            if ( cartItem == null )
                return false;
            return Recipient == cartItem.Recipient && PersonalNote == cartItem.PersonalNote
                && NeedPhysical == cartItem.NeedPhysical && GiftValue == cartItem.GiftValue;
        }

        public override int GetHashCode()
        {
            // Combines the field hashes with XOR. Convert.ToInt32 rounds the gift value to the
            // nearest integer, so 12.5 contributes 12. A gift value outside the Int32 range makes
            // this call throw OverflowException.
            return _recipient.GetHashCode() ^ _personalNote.GetHashCode() ^
                Convert.ToInt32( _needPhysical ) ^ Convert.ToInt32( _giftValue );
        }
    }
}
