/*
 * A single comment on a blog post: the text, the blog it belongs to, the user name, when it was
 * created and whether it is shown. BlogComment.Null returns a shared NullBlogComment for use in
 * place of null.
 */
using System;

namespace Torvalio.Domain.Blogs
{
    public class BlogComment : ICloneable
    {
        #region Private Fields

        /// <summary>
        /// Both IDs start as the string "0".
        /// </summary>
        private string _blogCommentID = "0";
        private string _blogID = "0";
        /// <summary>
        /// The user name also starts as "0", not an empty string.
        /// </summary>
        private string _userName = "0";
        private string _comment = string.Empty;
        /// <summary>
        /// Local time at construction.
        /// </summary>
        private DateTime _createDate = DateTime.Now;
        /// <summary>
        /// Starts false, unlike Blog and BlogCategory, whose enabled flags start true. Exposed as
        /// Enabled.
        /// </summary>
        private bool _isEnabled = false;
        #endregion

        #region Constructor

        public BlogComment()
        {
        }
        #endregion

        #region Public Properties

        public string BlogCommentID
        {
            get { return _blogCommentID; }
            set { _blogCommentID = value; }
        }

        public string BlogID
        {
            get { return _blogID; }
            set { _blogID = value; }
        }

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        /// <summary>
        /// Named CreatedDate, while the backing field is _createDate.
        /// </summary>
        public DateTime CreatedDate
        {
            get { return _createDate; }
            set { _createDate = value; }
        }

        public bool Enabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public static BlogComment Null
        {
            get { return NullBlogComment.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Every field is a string, DateTime or bool, so this shallow copy shares nothing mutable
        /// with the original.
        /// </summary>
        public object Clone()
        {
            BlogComment clone = ( BlogComment )MemberwiseClone();
            return clone;
        }
        #endregion
    }
}
