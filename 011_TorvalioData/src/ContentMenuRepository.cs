/*
 * Puts a read-through cache in front of ContentMenuRepositoryNoCache. GetOne and GetTableSchema
 * first ask the DataCache, passing a signature, their arguments and a dependency on the
 * ContentMenu table. Only on a miss do they query the uncached repository and store the result.
 * Save and Delete write straight through and then clear the repository's cache.
 */
using System.Collections.Generic;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Contents;
using Torvalio.Domain.DataInterfaces;


namespace Torvalio.Data
{
    public class ContentMenuRepository : IContentMenuRepository
    {
        /// <summary>
        /// Names this repository's DataCache; the signature constants below, with the call
        /// arguments, tell each method's entries apart.
        /// </summary>
        const string RepositoryName = "ContentMenuRepository";
        const string GetOneSignature = "GetOne";
        const string GetTableSchemaSignature = "GetTableSchema";
        const string TableName = "ContentMenu";

        DataCache _dataCache = new DataCache( RepositoryName );
        ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );
        ContentMenuRepositoryNoCache _repository = new ContentMenuRepositoryNoCache();

        public ContentMenuRepository()
        { }

        /// <summary>
        /// Swaps in another cache dependency; the field initializer still builds the default one
        /// first, and this assignment replaces it.
        /// </summary>
        public ContentMenuRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public ContentMenu Save( ContentMenu contentmenu )
        {
            ContentMenu newContentMenu = _repository.Save( contentmenu );

            // Cleared after the write so that a later GetOne or GetTableSchema does not return the
            // value cached before the save.
            _dataCache.ClearRepositoryCache();

            return newContentMenu;
        }

        public ContentMenu GetOne( string contentmenuID )
        {
            // A miss comes back as null; the stored value is then cached under the same signature
            // and ID, with no dependency passed to SetValue.
            ContentMenu contentmenuItem = (ContentMenu)_dataCache.GetValue( GetOneSignature,
                _cacheDependency, contentmenuID );
            if (contentmenuItem == null)
            {
                contentmenuItem = _repository.GetOne( contentmenuID );
                _dataCache.SetValue( GetOneSignature, contentmenuItem, contentmenuID );
            }
            return contentmenuItem;
        }

        public void Delete( string contentmenuID )
        {
            _repository.Delete( contentmenuID );
            _dataCache.ClearRepositoryCache();
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            IList<TableSchemaItem> schema = (IList<TableSchemaItem>)_dataCache.GetValue(
                GetTableSchemaSignature, _cacheDependency );
            if (schema == null)
            {
                schema = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, schema );
            }
            return schema;
        }
    }
}
