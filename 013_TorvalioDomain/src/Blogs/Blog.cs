/*
 * A mutable data holder for a blog post: title, URL name, content, meta fields, publisher, owning
 * store IDs, category IDs and creation time. Every string starts empty and both lists start empty,
 * so none of them is null on a new instance. Blog.Null returns a shared NullBlog whose IsNull is
 * true, so callers can test for "no blog" without null checks. Clone is shallow.
 */
using System;
using System.Collections.Generic;

namespace Torvalio.Domain.Blogs
{
    /// <summary>
    /// Unlike BlogCategory and Content, the default culture is a plain settable field here and
    /// locale text is not held per culture.
    /// </summary>
    public class Blog : ICloneable
    {
        #region Private Fields

        /// <summary>
        /// Stays null until assigned, because neither constructor sets it.
        /// </summary>
        private Culture _defaultCulture;

        /// <summary>
        /// Starts as the string "0", not empty.
        /// </summary>
        private string _blogID = "0";
        private string _blogTitle = string.Empty;
        private string _urlName = string.Empty;
        private string _imageFile = string.Empty;
        private bool _isEnabled = true;
        private string _shortContent = string.Empty;
        private string _blogContent = string.Empty;
        private string _tags = string.Empty;
        private string _metaTitle = string.Empty;
        private string _metaKeyword = string.Empty;
        private string _metaDescription = string.Empty;
        private string _publisher = string.Empty;
        /// <summary>
        /// Both lists start empty. Their getters return the live lists, so adding to them changes
        /// this blog directly.
        /// </summary>
        private IList<string> _storeIDs = new List<string>();
        private IList<string> _blogCategoryIDs = new List<string>();
        /// <summary>
        /// Set to local time when the object is constructed, not when it is saved.
        /// </summary>
        private DateTime _createDate = DateTime.Now;
        #endregion

        #region Constructor

        public Blog()
        {
        }
        #endregion

        #region Public Properties

        public string BlogID
        {
            get { return _blogID; }
            set { _blogID = value; }
        }

        public string BlogTitle
        {
            get { return _blogTitle; }
            set { _blogTitle = value; }
        }

        public string UrlName
        {
            get { return _urlName; }
            set { _urlName = value; }
        }

        public string ImageFile
        {
            get { return _imageFile; }
            set { _imageFile = value; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public string ShortContent
        {
            get { return _shortContent; }
            set { _shortContent = value; }
        }

        public string BlogContent
        {
            get { return _blogContent; }
            set { _blogContent = value; }
        }

        public string Tags
        {
            get { return _tags; }
            set { _tags = value; }
        }

        public string MetaTitle
        {
            get { return _metaTitle; }
            set { _metaTitle = value; }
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

        public string Publisher
        {
            get { return _publisher; }
            set { _publisher = value; }
        }

        public IList<string> StoreIDs
        {
            get { return _storeIDs; }
            set { _storeIDs = value; }
        }

        public IList<string> BlogCategoryIDs
        {
            get { return _blogCategoryIDs; }
            set { _blogCategoryIDs = value; }
        }

        public DateTime CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; }
        }

        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Every call returns the same NullBlog instance.
        /// </summary>
        public static Blog Null
        {
            get { return NullBlog.Instance; }
        }

        /// <summary>
        /// Overridden to true only by NullBlog.
        /// </summary>
        public virtual bool IsNull
        {
            get { return false; }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone copies fields by reference, so the clone shares the StoreIDs and
        /// BlogCategoryIDs lists and the DefaultCulture object with the original. Adding a store ID
        /// to the clone also adds it to the original.
        /// </summary>
        public object Clone()
        {
            Blog blog = ( Blog ) MemberwiseClone();
            return blog;
        }
        #endregion
    }
}
