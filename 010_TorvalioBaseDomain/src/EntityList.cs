/*
 * Wraps an IList and tracks which items were added and removed since the last AcceptChanges, so
 * callers can tell new, existing and deleted entities apart. Add, Insert and the indexer setter
 * record new items. Removal records an item as removed only if it was not itself added since the
 * last accept. Items present when the list was wrapped count as existing. AcceptChanges clears
 * both tracking lists and leaves the contents unchanged. Membership tests use the items' Equals,
 * and duplicate values are handled one occurrence at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace Torvalio.Base.Domain
{
    public class EntityList<T> : IEntityList<T>
    {
        public EntityList()
        {
        }

        /// <summary>
        /// Wraps the given list itself, not a copy. Its current items count as existing, and edits
        /// made directly to it bypass tracking.
        /// </summary>
        public EntityList( IList<T> list )
        {
            _list = list;
        }

        public IList<T> GetAddedList()
        {
            return _addedList;
        }

        /// <summary>
        /// Builds a new list each call holding every current item not in the added list, whether or
        /// not that item was modified.
        /// </summary>
        public IList<T> GetUpdatedList()
        {
            IList<T> updatedList = new List<T>();

            foreach (T item in _list)
            {
                if (!_addedList.Contains( item ))
                    updatedList.Add( item );
            }

            return updatedList;
        }

        public IList<T> GetRemovedList()
        {
            return _removedList;
        }

        public void AcceptChanges()
        {
            _addedList.Clear();
            _removedList.Clear();
        }

        /// <summary>
        /// Items go in through Add, so every item in the clone is recorded as added, and its
        /// removed list starts empty.
        /// </summary>
        public IEntityList<T> Clone()
        {
            EntityList<T> list = new EntityList<T>();

            foreach (T item in this)
            {
                list.Add( item );
            }
            return list;
        }

        /// <summary>
        /// Undoes an add made since the last AcceptChanges instead of recording a removal: adding X
        /// and then removing X leaves X in neither list.
        /// </summary>
        private void UpdateRemove( T item )
        {
            if (_addedList.Contains( item ))
                _addedList.Remove( item );
            else
                _removedList.Add( item );
        }

        #region IList<T> Members

        public int IndexOf( T item )
        {
            return _list.IndexOf( item );
        }

        public void Insert( int index, T item )
        {
            _list.Insert( index, item );
            _addedList.Add( item );
        }

        public void RemoveAt( int index )
        {
            UpdateRemove( _list[index] );
            _list.RemoveAt( index );
        }

        public T this[int index]
        {
            get
            {
                return _list[index];
            }
            // Replacing an element counts as removing the old item and adding the new one.
            set
            {
                UpdateRemove( _list[index] );
                _list[index] = value;
                _addedList.Add( value );
            }
        }

        #endregion

        #region ICollection<T> Members

        public void Add( T item )
        {
            _list.Add( item );
            _addedList.Add( item );
        }

        /// <summary>
        /// Removing from the end through RemoveAt records each existing item as removed, while
        /// items added since the last accept just drop out.
        /// </summary>
        public void Clear()
        {
            for (int i = _list.Count - 1; i >= 0; i--)
                RemoveAt( i );
            _addedList.Clear();
        }

        public bool Contains( T item )
        {
            return _list.Contains( item );
        }

        public void CopyTo( T[] array, int arrayIndex )
        {
            _list.CopyTo( array, arrayIndex );
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public bool IsReadOnly
        {
            get { return _list.IsReadOnly; }
        }

        public bool Remove( T item )
        {
            if (!_list.Remove( item ))
                return false;
            UpdateRemove( item );
            return true;
        }

        #endregion

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable) _list).GetEnumerator();
        }

        #endregion

        private IList<T> _list = new List<T>();
        private IList<T> _addedList = new List<T>();
        private IList<T> _removedList = new List<T>();
    }
}
