/*
 * Serializable locale record holding a product image's alt and title text for one culture.
 * CultureID defaults to "0" and both texts start empty.
 */
using System;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Products
{
    [Serializable]
    public class ProductImageLocale : ILocale, ICloneable
    {
        private string _cultureID = "0";
        private string _alttag = string.Empty;
        private string _titletag = string.Empty;

        public string CultureID
        {
            get { return _cultureID; }
            set { _cultureID = value; }
        }

        public string AltTag
        {
            get { return _alttag; }

            set { _alttag = value; }
        }

        public string TitleTag
        {
            get { return _titletag; }
            set { _titletag = value; }
        }

        public object Clone()
        {
            // Every field is an immutable string, so the shallow copy is fully independent of the
            // source.
            return MemberwiseClone();
        }
    }
}
