/*
 * Wraps an OptionItem for display and passes through its ID and its DefaultCulture Name. PriceUp
 * is separate text that the caller sets, and nothing here computes it from the item.
 */
namespace Torvalio.Domain.Products
{
    public class OptionItemDisplay
    {
        public OptionItemDisplay( OptionItem optionItem )
        {
            _optionItem = optionItem;
        }

        public string PriceUp
        {
            get { return _priceUp; }
            set { _priceUp = value; }
        }

        #region Private

        private string _priceUp;
        private OptionItem _optionItem;
        #endregion


        public string OptionItemID
        {
            get { return _optionItem.OptionItemID; }
        }

        public string Name
        {
            get { return _optionItem.Name; }
        }
    }
}
