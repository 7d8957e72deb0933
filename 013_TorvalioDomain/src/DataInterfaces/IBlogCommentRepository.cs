/*
 * Declares the storage contract for blog comments: save, fetch or delete one comment by string ID,
 * list a blog's comments with a sort key, read table schema items, and run paged searches.
 */
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain.Blogs;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IBlogCommentRepository
    {
        BlogComment Save( BlogComment blog );
        BlogComment GetOne( string blogCommentID );
        void Delete( string blogCommentID );
        IList<BlogComment> GetAllByBlogID( string blogID, string sortBy );
        IList<TableSchemaItem> GetTableSchema();
        IList<BlogComment> SearchBlogComment( string blogID, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems, BoolFilter isEnabled );
        /// <summary>
        /// Same paged search as the overload above, minus the SearchFilter argument; both return a
        /// second value through the out parameter howManyItems.
        /// </summary>
        IList<BlogComment> SearchBlogComment( string blogID, string sortBy, int startIndex, int endIndex, out int howManyItems, BoolFilter isEnabled );
    }
}
