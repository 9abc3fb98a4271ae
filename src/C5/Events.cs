/*
 * Declares bit-flag event kinds and the handler delegate signatures through which collections
 * report changes, clears, additions, removals and indexed insertions or removals.
 */
namespace C5
{
    [System.Flags]
    public enum EventTypeEnum
    {
        None = 0,
        Changed = 1,
        Cleared = 2,
        Added = 4,
        Removed = 8,
        /// <summary>
        /// Basic is the union of the first four flags: 1 | 2 | 4 | 8 = 15.
        /// </summary>
        Basic = 15,
        Inserted = 16,
        RemovedAt = 32,
        /// <summary>
        /// All adds Inserted and RemovedAt to Basic: 15 | 16 | 32 = 63.
        /// </summary>
        All = 63,
    }

    public delegate void CollectionChangedHandler<T>(object sender);

    public delegate void CollectionClearedHandler<T>(object sender, ClearedEventArgs eventArgs);

    public delegate void ItemInsertedHandler<T>(object sender, ItemAtEventArgs<T> eventArgs);

    public delegate void ItemRemovedAtHandler<T>(object sender, ItemAtEventArgs<T> eventArgs);

    public delegate void ItemsAddedHandler<T>(object sender, ItemCountEventArgs<T> eventArgs);

    public delegate void ItemsRemovedHandler<T>(object sender, ItemCountEventArgs<T> eventArgs);
}
