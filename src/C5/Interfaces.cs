/*
 * Layers the collection contracts. Directed enumeration adds a Backwards view and a direction, and
 * sequenced collections add order-sensitive equality and hashing. Indexed ones add positional
 * access and removal, and the sorted variants add range counting, range views and snapshots. Each
 * interface restates its full base list, so an implementation of IIndexedSorted also satisfies
 * every narrower contract.
 */
namespace C5
{
    public interface IShowable : System.IFormattable
    {
        /// <summary>
        /// rest is passed by reference, so the implementation can change it and the caller sees the
        /// new value.
        /// </summary>
        bool Show(System.Text.StringBuilder stringbuilder, ref int rest, System.IFormatProvider formatProvider);
    }

    public interface IDirectedEnumerable<T> : System.Collections.Generic.IEnumerable<T>
    {
        IDirectedEnumerable<T> Backwards();

        EnumerationDirection Direction
        {
            get;
        }
    }

    public interface IDirectedCollectionValue<T> : ICollectionValue<T>, IDirectedEnumerable<T>, IShowable
    {
        /// <summary>
        /// Hides the base Backwards with new, so callers holding this interface get a directed
        /// collection value instead of a plain directed enumerable.
        /// </summary>
        new IDirectedCollectionValue<T> Backwards();

        bool FindLast(System.Func<T, bool> predicate, out T item);
    }

    public interface ISequenced<T> : ICollection<T>, IExtensible<T>, ICollectionValue<T>, System.Collections.Generic.IEnumerable<T>, System.Collections.Generic.ICollection<T>, IDirectedCollectionValue<T>, IDirectedEnumerable<T>, IShowable
    {
        int GetSequencedHashCode();

        bool SequencedEquals(ISequenced<T> otherCollection);
    }

    public interface IIndexed<T> : ISequenced<T>, ICollection<T>, IExtensible<T>, ICollectionValue<T>, System.Collections.Generic.IEnumerable<T>, System.Collections.Generic.ICollection<T>, IDirectedCollectionValue<T>, IDirectedEnumerable<T>, IShowable
    {
        T this[int index]
        {
            get;
        }

        /// <summary>
        /// Reports the cost class of the integer indexer as one of the Speed values.
        /// </summary>
        Speed IndexingSpeed
        {
            get;
        }

        /// <summary>
        /// Returns a slice given by a start position and an item count, not a single item.
        /// </summary>
        IDirectedCollectionValue<T> this[int start, int count]
        {
            get;
        }

        int IndexOf(T item);

        int LastIndexOf(T item);

        int FindIndex(System.Func<T, bool> predicate);

        int FindLastIndex(System.Func<T, bool> predicate);

        T RemoveAt(int index);

        void RemoveInterval(int start, int count);
    }

    public interface IIndexedSorted<T> : ISorted<T>, ISequenced<T>, ICollection<T>, IExtensible<T>, ICollectionValue<T>, System.Collections.Generic.IEnumerable<T>, System.Collections.Generic.ICollection<T>, IDirectedCollectionValue<T>, IDirectedEnumerable<T>, IIndexed<T>, IShowable
    {
        int CountFrom(T bot);

        int CountFromTo(T bot, T top);

        int CountTo(T top);

        IDirectedCollectionValue<T> RangeFrom(T bot);

        IDirectedCollectionValue<T> RangeFromTo(T bot, T top);

        IDirectedCollectionValue<T> RangeTo(T top);

        IIndexedSorted<T> FindAll(System.Func<T, bool> predicate);

        IIndexedSorted<V> Map<V>(System.Func<T, V> mapper, System.Collections.Generic.IComparer<V> comparer);
    }

    public interface IPersistentSorted<T> : System.IDisposable, ISorted<T>, ISequenced<T>, ICollection<T>, IExtensible<T>, ICollectionValue<T>, System.Collections.Generic.IEnumerable<T>, System.Collections.Generic.ICollection<T>, IDirectedCollectionValue<T>, IDirectedEnumerable<T>, IShowable
    {
        /// <summary>
        /// Snapshot returns a sorted collection, and IDisposable also makes implementers provide
        /// Dispose.
        /// </summary>
        ISorted<T> Snapshot();
    }
}
