/*
 * Persists the pending changes of a child list that belongs to a parent ID, with subclasses
 * supplying the per-item Create, Update and Delete. SaveAll handles the removed items, then the
 * added ones, then the updated ones inside one DataTransactionScope. It then calls AcceptChanges
 * on the list and completes the scope.
 */
using Torvalio.Base.Domain;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Base.Data.Implementation
{
    public abstract class BaseListedDataAccess<IDType,DataType>
    {
        protected abstract void Create( IDType parentID, DataType item );
        protected abstract void Update( IDType parentID, DataType item );
        protected abstract void Delete( IDType parentID, DataType item );

        private void CreateItems( IDType parentID, IEntityList<DataType> list )
        {
            foreach( DataType item in list.GetAddedList() )
            {
                Create( parentID, item );
            }
        }

        private void UpdateItems( IDType parentID, IEntityList<DataType> list )
        {
            foreach( DataType item in list.GetUpdatedList() )
            {
                Update( parentID, item );
            }
        }

        private void DeleteItems( IDType parentID, IEntityList<DataType> list )
        {
            foreach( DataType item in list.GetRemovedList() )
            {
                Delete( parentID, item );
            }
        }

        private void DeleteAllItems( IDType parentID )
        {
            DeleteAllItems( parentID );
        }

        public virtual void SaveAll( IDType parentID, IEntityList<DataType> list )
        {
            using(DataTransactionScope dataTransaction = new DataTransactionScope())
            {
                // Deletes run before creates, and AcceptChanges runs before Complete. If any step
                // throws, the scope is disposed without Complete, and the list keeps its pending
                // changes because AcceptChanges was never reached.
                DeleteItems( parentID, list );
                CreateItems( parentID, list );
                UpdateItems( parentID, list );
                list.AcceptChanges();
                dataTransaction.Complete();
            }
        }
    }
}
