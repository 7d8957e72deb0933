/*
 * Storage contract for admin users: save, fetch and delete by ID, resolve a user name to an ID,
 * and sorted, filtered paged search.
 */
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IAdminRepository
    {
        Admin Save( Admin admin );

        Admin GetOne( string adminID );

        string GetIDFromUserName( string userName );

        void Delete( string adminID );

        /// <summary>
        /// The startIndex and endIndex bounds select a page, while howManyItems comes back through
        /// the out parameter.
        /// </summary>
        IList<Admin> SearchAdmin( string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, out int howManyItems );

        IList<TableSchemaItem> GetTableSchema();
    }
}
