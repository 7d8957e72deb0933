// Stand-in for the non-generic sets of Iesi.Collections: the package NuGet serves here (4.x) no
// longer holds Set and SortedSet. Only the members the project calls; the work is done by the
// framework's SortedSet<T>.
using System.Collections;
using System.Collections.Generic;

namespace Iesi.Collections
{
    public abstract class Set : IEnumerable
    {
        protected readonly SortedSet<object> Items = new SortedSet<object>();

        public int Count
        {
            get { return Items.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        /// <summary>
        /// The elements both sets hold.
        /// </summary>
        public static Set operator &( Set a, Set b )
        {
            SortedSet result = new SortedSet( a.Items );
            result.Items.IntersectWith( b.Items );
            return result;
        }
    }

    public class SortedSet : Set
    {
        public SortedSet()
        {
        }

        public SortedSet( ICollection initialValues )
        {
            foreach ( object value in initialValues )
                Items.Add( value );
        }
    }
}
