
/*
 * A single shared Blog whose IsNull is true, returned by Blog.Null in place of null.
 */
namespace Torvalio.Domain.Blogs
{
    public class NullBlog : Blog
    {
        #region Private Fields

        /// <summary>
        /// Created once during static initialisation, and the only instance because the constructor
        /// is private.
        /// </summary>
        private static Blog _instance = new NullBlog();
        #endregion

        #region Constructor

        private NullBlog()
            : base()
        {
        }
        #endregion

        #region Public Methods

        public static Blog Instance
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
