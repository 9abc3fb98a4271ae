using System.Collections.Generic;

/// <summary>
/// Dual Ended Scheduler.
/// </summary>
/// <typeparam name="T">Resource type that this scheduler manages.</typeparam>
public class Scheduler<T>
{
    #region Members
    /// <summary>
    /// The end of mFront is the front of the queue, so AddFront and RemoveFront act as a stack.
    /// </summary>
    List<T> mFront;  //< List for front stack items.
    Stack<T> mBack;  //< Stack for back stack items.
    #endregion
    #region Constructor
    /// <summary>
    /// Constructor lets you configure how deep the queues need to be. For example, how many nodes
    /// in a Behavior Tree will need to be stored / scheduled?
    /// </summary>
    /// <param name="capacity"></param>
    public Scheduler(int capacity)
    {
        // Odd capacity leaves the extra slot to the back, so 9 gives 4 and 5. A negative capacity
        // throws from the collection constructors.
        int size = capacity / 2;

        mFront = new List<T>(size);
        mBack = new Stack<T>(capacity - size);
    }
    #endregion

    #region Properties
    /// <summary>
    /// Returns the number of queued items.
    /// </summary>
    public int Count
    {
        get
        {
            return mFront.Count + mBack.Count;
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Adds an item to the front of the queue.
    /// </summary>
    /// <param name="item"></param>
    public void AddFront(T item)
    {
        mFront.Add(item);
    }

    /// <summary>
    /// Removes an item from the front of the queue.
    /// </summary>
    /// <returns>Item that is being removed</returns>
    public T RemoveFront()
    {
        if (mFront.Count == 0)
        {
            // With the front empty, all but the oldest AddBack item move into mFront, and the
            // oldest is returned. After AddBack a, b, c, RemoveFront returns a, then b, then c.
            for (int i = 0, end = mBack.Count; i < end; ++i)
            {
                if (i < end - 1)
                    mFront.Add(mBack.Pop());
                else
                    return mBack.Pop();
            }
        }
        else
        {
            int index = mFront.Count - 1;
            T item = mFront[index];
            mFront.RemoveAt(index);
            return item;
        }

        // Reached only when both ends are empty.
        return default(T);
    }

    /// <summary>
    /// Adds an item to the back of the queue.
    /// </summary>
    /// <param name="item"></param>
    public void AddBack(T item)
    {
        mBack.Push(item);
    }
    /// <summary>
    /// Resets the queue erasing all data.
    /// </summary>
    public void Reset()
    {
        mFront.Clear();
        mBack.Clear();
    }
    #endregion
}
