
/*
 * A single shared BlogComment whose IsNull is true, returned by BlogComment.Null in place of null.
 */
namespace Torvalio.Domain.Blogs
{
    public class NullBlogComment : BlogComment
    {
        #region Private Fields

        /// <summary>
        /// The only instance, because the constructor is private.
        /// </summary>
        private static BlogComment _instance = new NullBlogComment();
        #endregion

        #region Constructor

        private NullBlogComment()
            : base()
        {
        }
        #endregion

        #region Public Methods

        public static BlogComment Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
        #endregion
    }
}
