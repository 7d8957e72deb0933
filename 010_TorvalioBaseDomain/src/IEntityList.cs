/*
 * Extends IList with tracking of added, updated and removed items, plus resetting that tracking
 * and cloning.
 */
using System.Collections.Generic;
using System.Collections;

namespace Torvalio.Base.Domain
{
    public interface IEntityList<T> : IList<T>
    {
        IList<T> GetAddedList();
        IList<T> GetUpdatedList();
        IList<T> GetRemovedList();
        void AcceptChanges();
        IEntityList<T> Clone();
    }
}
