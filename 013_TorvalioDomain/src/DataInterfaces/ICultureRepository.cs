/*
 * Declares storage for Culture records: save, fetch by ID, resolve an ID from a name, delete,
 * list, paged search and table schema.
 */
using System.Collections.Generic;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.DataInterfaces
{
    public interface ICultureRepository
    {
        Culture Save( Culture culture );
        Culture GetOne( string cultureID );
        string GetIDByName( string name );
        void Delete( string cultureID );
        IList<Culture> GetAll();
        /// <summary>
        /// Takes a plain bool, unlike most filters in these interfaces, which take BoolFilter.
        /// </summary>
        IList<Culture> GetByEnabled( bool enabled );
        IList<Culture> SearchCulture( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
        IList<TableSchemaItem> GetTableSchema();
    }
}
