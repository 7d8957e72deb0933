/*
 * Declares basic storage for ContentMenu objects: save, fetch by ID, delete by ID, and read table
 * schema items.
 */
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Contents;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IContentMenuRepository
    {
        ContentMenu Save( ContentMenu contentmenu );
        ContentMenu GetOne( string contentMenuID );
        void Delete( string contentMenuID );
        IList<TableSchemaItem> GetTableSchema();
    }
}
