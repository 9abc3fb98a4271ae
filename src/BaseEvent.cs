/// <summary>
/// Keeps an ordered list of handlers, and Notify calls each of them with the shared mEventArgs;
/// Notify returns false when the list is empty. Handlers are copied into a queue before any are
/// called. A handler that adds or removes handlers during the call therefore changes only the next
/// Notify.
/// </summary>
public abstract class BaseEvent
{
    public delegate void EventHandler(System.EventArgs eventArgs);
    private System.Collections.Generic.List<EventHandler> mEventHandlerList = new System.Collections.Generic.List<EventHandler>();
    private System.Collections.Generic.Queue<EventHandler> mEventHandlerQueue = new System.Collections.Generic.Queue<EventHandler>();

    protected System.EventArgs mEventArgs = new System.EventArgs();

    protected BaseEvent()
    {
    }

    public int Count
    {
        get { return mEventHandlerList.Count; }
    }

    public void Add(EventHandler handler)
    {
        // Duplicates are allowed; a handler added twice runs twice per Notify.
        mEventHandlerList.Add(handler);
    }

    public void Remove(EventHandler handler)
    {
        mEventHandlerList.Remove(handler);
    }

    public bool Notify()
    {
        if (mEventHandlerList.Count == 0)
        {
            return false;
        }

        for (int i = 0; i < mEventHandlerList.Count; i++)
        {
            mEventHandlerQueue.Enqueue(mEventHandlerList[i]);
        }

        while (mEventHandlerQueue.Count > 0)
        {
            EventHandler temp = mEventHandlerQueue.Dequeue();
            temp(mEventArgs);
        }

        return true;
    }
}
