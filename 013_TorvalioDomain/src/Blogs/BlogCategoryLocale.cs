/*
 * Holds one culture's text for a blog category: name, description, meta keyword and meta
 * description, each starting as an empty string. Instances are created and keyed by
 * LocaleCollection through CultureID.
 */
using System;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Blogs
{
    public class BlogCategoryLocale : ILocale, ICloneable
    {
        #region Protected Fields

        /// <summary>
        /// Starts as "0". When LocaleCollection.GetNoLoad creates an instance, it overwrites this
        /// with the requested culture.
        /// </summary>
        protected string _cultureID = "0";
        protected string _name = string.Empty;
        protected string _description = string.Empty;
        protected string _metaKeyword = string.Empty;
        protected string _metaDescription = string.Empty;
        #endregion

        #region Constructor

        /// <summary>
        /// Parameterless, as required by LocaleCollection's new() constraint.
        /// </summary>
        public BlogCategoryLocale()
        {
        }
        #endregion

        #region ILocale Members

        public string CultureID
        {
            get { return _cultureID; }
            set { _cultureID = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string MetaKeyword
        {
            get { return _metaKeyword; }
            set { _metaKeyword = value; }
        }

        public string MetaDescription
        {
            get { return _metaDescription; }
            set { _metaDescription = value; }
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// A shallow copy is enough because every field is a string, so the copy can be edited
        /// without affecting the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
        #endregion
    }
}
