/*
 * Records the stock count for one combination of option items, with a flag for whether stock is
 * tracked for it. The list constructor copies the given IDs into a private array, so later changes
 * to the caller's list do not show here. OptionItemIDs returns that array.
 */
using System;
using System.Collections.Generic;

namespace Torvalio.Domain.Products
{
    public class ProductStock
    {
        #region Public

        public ProductStock()
        {
            // Uses an empty array rather than null, so OptionItemIDs can be enumerated even when
            // no IDs were given.
            _optionItemIDs = new string[0];
        }

        public ProductStock( IList<String> optionItemIDs )
        {
            // Reading Count throws on a null list before anything is copied. A list of two IDs
            // gives a two-element array in the same order.
            _optionItemIDs = new string[optionItemIDs.Count];
            optionItemIDs.CopyTo( _optionItemIDs, 0 );
        }

        public string OptionCombinationID
        {
            get { return _optionCombinationID; }
            set { _optionCombinationID = value; }
        }

        public int Stock
        {
            get { return _stock; }
            set { _stock = value; }
        }

        public bool StockEnabled
        {
            get { return _stockEnabled; }
            set { _stockEnabled = value; }
        }

        public String[] OptionItemIDs
        {
            get { return _optionItemIDs; }
        }

        #endregion

        #region Private

        private int _stock;
        private String[] _optionItemIDs;
        private string _optionCombinationID = "0";
        /// <summary>
        /// Stock tracking is on unless it is switched off.
        /// </summary>
        private bool _stockEnabled = true;
        #endregion
    }
}
