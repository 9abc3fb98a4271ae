using UnityEngine;

/// <summary>
/// Collects the checkPoint components under this object, checks their names, sorts them by the
/// number in the name, and tracks which one is active.
/// </summary>
public class checkPointManager : MonoBehaviour
{

    ////////////////////////////////////////////////////////////////////////////////////////////////////
    // Set in the code
    ////////////////////////////////////////////////////////////////////////////////////////////////////

    // List of check points
    private checkPoint[] mCheckPoints;
    private bool mInitialized;
    private checkPoint mActiveCheckPoint;
	#region Public Properties
	public checkPoint ActiveCheckPoint
    {
        get
        {
            return mActiveCheckPoint;
        }
        set
        {
            // The value must not be null, because IsSavePoint is read from it right away without a
            // check.
            mActiveCheckPoint = value;

            // If this is checkpoint and not a save point,
            // tell the popup manager that we're here
            if (!mActiveCheckPoint.IsSavePoint)
            {
                // Only plain checkpoints raise the popup. Reaching a save point shows nothing.
                Onslaught.Instance.PopUpManager.TriggerCheckPointReached();
            }
        }
    }
    #endregion

    #region Initialization
    ////////////////////////////////////////////////////////////////////////////////
    // Awake, called on script construction
    protected void Awake()
    {
        // Registers in Awake so the chapter can reach this manager before any Start runs.
        // ActiveChapter must already exist at this point.
        Onslaught.Instance.ActiveChapter.CheckPointManager = this;
    }
    // Use this for initialization
    protected void Start()
    {
        // Stays false when any name fails validation. GetLastActiveCheckPoint then returns null
        // for the rest of the level.
        mInitialized = Initialize();
    }
    ////////////////////////////////////////////////////////////////////////////////
    // Initialize, highly geared towards validating the check point names
    // Checkpoint names must conform to the following convention:
    // CheckPoint<Number>, where Number can be any positive integers starting with 1.
    ////////////////////////////////////////////////////////////////////////////////
    private bool Initialize()
    {
        // The default overload skips inactive children, so disabled checkpoints are neither
        // validated nor sorted.
        mCheckPoints = GetComponentsInChildren<checkPoint>();
        if (mCheckPoints == null)
        {
            Debug.LogError("check point children not found on this check point manager!");
            return false;
        }

        // Validate names of all children
        for (int i = 0; i < mCheckPoints.Length; ++i)
        {
            // The first bad name aborts, so the array is left assigned but unsorted. Later lazy
            // checks on mCheckPoints == null will not retry.
            if (IsNameValid(mCheckPoints[i].name) == false)
            {
                Debug.LogError("Invalid check point name: " + mCheckPoints[i].name + "! " +
                    "Check points must conform to the following convention: CheckPoint<Number>");
                return false;
            }
        }

        // Sort check points based on their number parts
        SortCheckPoints();
        return true;
    }
    ////////////////////////////////////////////////////////////////////////////////
    // IsNameValid, validates check point names on level load
    ////////////////////////////////////////////////////////////////////////////////
    private bool IsNameValid(string name)
    {
        const string cCheckPointKeyword = "CheckPoint";
        // The match ignores case and may appear anywhere in the name. Only the first occurrence is
        // removed before parsing.
        int keywordIndex = name.ToLower().IndexOf(cCheckPointKeyword.ToLower());
        int keywordLength = cCheckPointKeyword.Length;

        // Return false if keyword not contained in the name
        if (keywordIndex == -1)
            return false;

        // Check if we can parse the rest of the name as an integer
        string numberString = name.ToLower().Remove(keywordIndex, keywordLength);
        int number;
        // "CheckPoint12" leaves "12" and passes. "CheckPoint" alone leaves "" and fails.
        // "CheckPoint-2" leaves "-2", which int.TryParse also accepts.
        if (int.TryParse(numberString, out number))
        {
            // we can parse, do nothing
        }
        else
        {
            // we can't parse, string is invalid
            return false;
        }

        return true;
    }
    ////////////////////////////////////////////////////////////////////////////////
    // GetCheckPointNumber, returns the number part of a check point name
    ////////////////////////////////////////////////////////////////////////////////
    private int GetCheckPointNumber(string name)
    {
        const string cCheckPointKeyword = "checkpoint";
        // Spaces are stripped as well, so "Check Point 7" yields 7. Any name that cannot be parsed
        // yields 0, which sorts first.
        string lowerName = name.ToLower().Replace(" ", string.Empty);
        int keywordIndex = lowerName.IndexOf(cCheckPointKeyword);
        int number;
        if (keywordIndex == -1 || !int.TryParse(lowerName.Remove(keywordIndex, cCheckPointKeyword.Length), out number))
            return 0;

        return number;
    }
    ////////////////////////////////////////////////////////////////////////////////
    // SortCheckPoints, sorts check points based on their names
    // Needed if the designers do not place them correctly, are not allowed to re-order
    // check points, or instantiate the check points in non-sequential order.
    ////////////////////////////////////////////////////////////////////////////////
    private void SortCheckPoints()
    {
        // Sort them using bubble sort
        for (int i = 0; i < mCheckPoints.Length - 1; ++i)
        {
            // Exchange sort into ascending number order. Each pass fixes the smallest remaining
            // number at index i.
            for (int j = i + 1; j < mCheckPoints.Length; ++j)
            {
                // Get the number part of each name
                int i_Name = GetCheckPointNumber(mCheckPoints[i].name);
                // Both numbers are re-read on every comparison because a swap replaces
                // mCheckPoints[i].
                int j_Name = GetCheckPointNumber(mCheckPoints[j].name);

                if (i_Name > j_Name)
                {
                    // Swap
                    checkPoint temp = mCheckPoints[i];
                    mCheckPoints[i] = mCheckPoints[j];
                    mCheckPoints[j] = temp;
                }
                else if (i_Name == j_Name) {
                    // Duplicate numbers are only logged. Both checkpoints stay in the array, and
                    // their relative order is not defined.
                    Debug.LogError("CheckPoints with same ID found!");
                }
            }
        }
    }
    #endregion


    /// <summary>
    /// Returns the index of the highest-numbered active save point. It also returns 0 when none is
    /// active, so "none" and "first" look the same. Returns -1 only when lazy initialization fails.
    /// </summary>
    public int GetLastActiveCheckPointIndex()
    {
		if (mCheckPoints == null && Initialize() == false)
        {
            Debug.LogError("Check points not initialized!");
            return -1;
        }

        int index = 0;

        for (int i = 0; i < mCheckPoints.Length; ++i)
        {
            if (mCheckPoints[i].Active && mCheckPoints[i].IsSavePoint)
            {
                index = i;
            }
        }
        
        return index;
    }

    /// <summary>
    /// Unlike the index version, this does not initialize lazily. It needs Start to have succeeded,
    /// and it returns null when no save point is active.
    /// </summary>
    public checkPoint GetLastActiveCheckPoint()
    {
        if (mInitialized == false)
        {
            Debug.LogError("Check points not initialized!");
            return null;
        }

        checkPoint ret = null;

        for (int i = 0; i < mCheckPoints.Length; ++i)
        {
            if (mCheckPoints[i].Active && mCheckPoints[i].IsSavePoint)
            {
                ret = mCheckPoints[i];
            }
        }

        return ret;
    }

    /// <summary>
    /// Restores progress by marking every checkpoint from 0 through the given index active. Later
    /// checkpoints and ActiveCheckPoint are left untouched.
    /// </summary>
    public void ActivateToLastActiveCheckPointIndex(int LastActiveIndex)
    {
        if (mCheckPoints == null && Initialize() == false)
        {
            Debug.LogError("Check points not initialized!");
            return;
        }
        
        // An out-of-range index, including the -1 error result from GetLastActiveCheckPointIndex,
        // changes nothing.
        if (LastActiveIndex < 0 || LastActiveIndex >= mCheckPoints.Length)
            return;
            
        for (int i = 0; i <= LastActiveIndex; ++i)
        {
            mCheckPoints[i].Active = true;
        }
    }

}
