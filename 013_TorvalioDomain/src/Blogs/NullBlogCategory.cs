/*
 * A single shared BlogCategory whose IsNull is true, returned by BlogCategory.Null.
 */
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Blogs
{
    public class NullBlogCategory : BlogCategory
    {
        #region Private Fields

        private static BlogCategory _instance = new NullBlogCategory();
        #endregion

        #region Constructor

        /// <summary>
        /// Passes Culture.Null as the default culture. Like any category, it still owns its own
        /// locale collection.
        /// </summary>
        private NullBlogCategory() : base( Culture.Null )
        {
        }
        #endregion

        #region Public Methods

        public static BlogCategory Instance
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
