/*
 * A serializable reference to one scene object, resolved by hierarchy path, by tag, or from a
 * directly assigned object. Each access to GameObject, Disable or Enable re-resolves through
 * UpdateGameObject. That method reuses the cached object until the name or tag changes or the
 * object is destroyed. Searches fall back to CinemaManager's registry of disabled objects, because
 * Unity's scene searches miss inactive objects; Disable adds to that registry and Enable removes
 * from it.
 */
using UnityEngine;

[System.Serializable]
public class CinemaObject
{
    public enum ObjectType
    {
        ByName,
        ByTag,
        Picked
    }

    static private char[]mPathSeparators = { '/', '\\' };

    public ObjectType Type = ObjectType.Picked;
    public GameObject PickedObject = null;
    public string ObjectName = null;
    public string ObjectTag = null;

    private GameObject mGameObject = null;
    /// <summary>
    /// The name or tag that produced the cached object, compared with the current setting to detect
    /// edits.
    /// </summary>
    private string mFindObjectParam = null;

    private bool mDisabled = false;

    public GameObject GameObject
    {
        get
        {
            UpdateGameObject();

            return mGameObject;
        }
    }

    public void Disable()
    {
        UpdateGameObject();

        if (mGameObject != null)
        {
            mGameObject.SetActive(false);
            CinemaManager.AddDisabledObject(mGameObject);
            mDisabled = true;
        }
        else
        {
            Debug.LogWarning("CinemaObject.Disable: Object not found!");
        }
    }

    public void Reset()
    {
        // Only reactivates an object that this instance disabled. Unlike Enable, it leaves
        // mDisabled and the manager's registry unchanged.
        if (mDisabled && mGameObject != null)
        {
            mGameObject.SetActive(true);
        }
    }

    public void Enable()
    {
        UpdateGameObject();

        if (mGameObject != null)
        {
            mGameObject.SetActive(true);
            CinemaManager.RemoveDisabledObject(mGameObject);
            mDisabled = false;
        }
        else
        {
            Debug.LogWarning("CinemaObject.Enable: Object not found!");
        }
    }

    private void UpdateGameObject()
    {
        if (Type == ObjectType.ByName)
        {
            if (mFindObjectParam != ObjectName || mGameObject == null)
            {
                mGameObject = FindGameObjectByName(ObjectName);

                if (mGameObject != null)
                {
                    mFindObjectParam = ObjectName;

                }
                else
                {
                    // On failure the cache key is not updated, so every later access searches
                    // again and logs again.
                    Debug.LogError("Object with Name: " + ObjectName + " not found!");
                }
            }
        }

        else if (Type == ObjectType.ByTag)
        {
            if (mFindObjectParam != ObjectTag || mGameObject == null)
            {
                mGameObject = FindGameObjectByTag(ObjectTag);

                if (mGameObject != null)
                {
                    mFindObjectParam = ObjectTag;
                }

                else
                {
                    Debug.LogError("Object with Tag: " + ObjectTag + " not found!");
                }
            }
        }

        else if (Type == ObjectType.Picked)
        {
            // Picked objects are never cached, so a new PickedObject takes effect on the next
            // access.
            mGameObject = PickedObject;
        }
    }

    private GameObject FindGameObjectByName(string namePath)
    {
        GameObject result = null;

        // Either slash separates levels, and empty pieces are dropped: "Root//Arm/" gives Root and
        // Arm.
        var names = namePath.Split(mPathSeparators, System.StringSplitOptions.RemoveEmptyEntries);

        if (names != null && names.Length > 0)
        {
            string rootName = names[0];

            // Only the first piece is searched across the whole scene; the rest must be found
            // along the path below it.
            result = GameObject.Find(rootName);

            if (result == null)
            {
                // Maybe the root is in the list of disabled objects?
                result = CinemaManager.FindDisabledObjectByName(rootName);
            }

            if (result != null && names.Length > 1)
            {
                result = FindChildObject(result, names, 1);
            }
        }

        return result;
    }

    private GameObject FindChildObject(GameObject rootObject, string[] hierarchyNames, int depthIndex)
    {
        GameObject result = null;

        if (hierarchyNames.Length > depthIndex)
        {
            string name = hierarchyNames[depthIndex];

            // Transform.Find looks only at direct children, one level per recursion. Any missing
            // level makes the whole lookup return null.
            Transform child = rootObject.transform.Find(name);

            if (child != null)
            {
                result = child.gameObject;

                int nextDepthIndex = depthIndex + 1;

                // Is there more to this search than the current child?
                if (hierarchyNames.Length > nextDepthIndex)
                {
                    result = FindChildObject(result, hierarchyNames, nextDepthIndex);
                }
            }
        }

        return result;
    }

    private GameObject FindGameObjectByTag(string tag)
    {
        GameObject gameObject = GameObject.FindGameObjectWithTag(tag);

        if (gameObject == null)
        {
            // Maybe the root is in the list of disabled objects?
            gameObject = CinemaManager.FindDisabledObjectByTag(tag);
        }

        return gameObject;
    }
}
