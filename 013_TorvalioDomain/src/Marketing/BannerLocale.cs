using System;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Marketing
{
    /// <summary>
    /// Image, link and description of a banner in one culture. CultureID is "0" until set, and the
    /// string-only fields make the shallow clone independent.
    /// </summary>
    public class BannerLocale : ILocale, ICloneable
    {
        private string _cultureID = "0";
        private string _imageURL = string.Empty;
        private string _linkURL = string.Empty;
        private string _description = string.Empty;

        public BannerLocale()
        {
        }

        public string CultureID
        {
            get { return _cultureID; }
            set { _cultureID = value; }
        }

        public string ImageURL
        {
            get { return _imageURL; }
            set { _imageURL = value; }
        }

        public string LinkURL
        {
            get { return _linkURL; }
            set { _linkURL = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
