/*
 * Base control for blog detail views that keeps the blog to show in a plain get/set property,
 * which is null until something sets it.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Blogs;
using Torvalio.WebUI.International;

namespace Torvalio.WebUI.Blog
{
    public class BaseBlogDetailsControl : BaseLanguageUserControl
    {
        private Domain.Blogs.Blog Blog;

        public Domain.Blogs.Blog CurrentBlog
        {
            get { return Blog; }
            set { Blog = value; }
        }
    }
}
