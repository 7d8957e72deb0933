/*
 * Declares the data-access contract for blogs: save, fetch, look up IDs, delete and list them,
 * plus paged queries by search filter, date, category and quick-search term, and archive lists
 * returned as untyped DataTables.
 */
using System.Collections.Generic;
using System.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Blogs;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IBlogRepository
    {
        /// <summary>
        /// Save returns a Blog, so callers should use the returned instance rather than assume the
        /// argument was updated.
        /// </summary>
        Blog Save(Blog blog);
        Blog GetOne(string blogID);
        string GetBlogIDFromUrlName(string urlName);
        string GetIDByTitle(string blogTitle);
        void Delete(string blogID);
        IList<Blog> GetAll(string sortBy);
        IList<TableSchemaItem> GetTableSchema();
        /// <summary>
        /// Paged methods take a startIndex/endIndex window and report an item count separately
        /// through howManyItems.
        /// </summary>
        IList<Blog> SearchBlog(string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems,
            string storeID, bool allDate, BoolFilter isEnabled);
        DataTable GetArchiveList(string storeID);
        /// <summary>
        /// Same as the overload above, plus a row limit that is passed as a string.
        /// </summary>
        DataTable GetArchiveList(string storeID, string limitRow);
        IList<Blog> GetRecentPost(string storeID, string limitRow);
        IList<Blog> GetBlogListByDate(string month, string year, int startIndex, int endIndex, out int howManyItems, string storeID);
        IList<Blog> GetBlogListByCategoryID(string sortBy, string categoryID, int startIndex, int endIndex, out int howManyItems, string storeID, BoolFilter isEnabled);
        int GetBlogCountByCategoryID(string categoryID, string storeID, BoolFilter isEnabled);
        IList<Blog> QuickSearch( string searchTerm, string[] searchFieldList, int startIndex, int endIndex, out int howManyItems, string storeID );
    }
}
