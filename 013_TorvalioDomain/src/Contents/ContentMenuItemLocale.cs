/*
 * Per-culture text for a content menu item: name, description and URL name, keyed by CultureID.
 * Clone is a memberwise copy. Because every field is an immutable string, the copy shares nothing
 * that can change.
 */
using System;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Contents
{
    public class ContentMenuItemLocale : ILocale, ICloneable
    {
        /// <summary>
        /// Starts as "0" until a caller or loader sets the culture.
        /// </summary>
        private String _cultureID = "0";
        private String _name = String.Empty;
        private String _description = String.Empty;
        private String _urlName = String.Empty;

        #region Public Properties

        public string CultureID
        {
            get { return _cultureID; }
            set { _cultureID = value; }
        }

        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string UrlName
        {
            get { return _urlName; }
            set { _urlName = value; }
        }
        #endregion

        public Object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
