/*
 * On Start, moves this object under mRootTransform, or under its descendant named
 * mAttachPointName, and snaps it to the parent's origin with no local rotation, then deactivates
 * it if mDeactivateGameObject is set. An empty name attaches it straight to the root.
 */
using UnityEngine;

public class GameObjectRelocator : MonoBehaviour
{
    public Transform mRootTransform;
    public string mAttachPointName;
	public bool mDeactivateGameObject;

    void Start()
    {
        if (mAttachPointName != string.Empty)
        {
            Transform attachPoint = FindChild(mRootTransform, mAttachPointName);
            if (attachPoint)
            {
                transform.parent = attachPoint;
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.identity;
            }
            else
            {
                // Placement is left unchanged, but the deactivation below still happens.
                Debug.LogError("Attach point with name " + mAttachPointName + " not found under transform " + mRootTransform);
            }
        }
        else
        {
            transform.parent = mRootTransform;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }
		if( mDeactivateGameObject == true )
		{
			transform.gameObject.SetActive(false);
		}
    }

    private Transform FindChild(Transform root, string pointName)
    {
        // Searches the root itself first, then its descendants in hierarchy order, returning the
        // first exact name match; without the includeInactive argument GetComponentsInChildren
        // skips inactive objects, so an inactive attach point is not found.
        Transform[] transforms = root.GetComponentsInChildren<Transform>();
        foreach (Transform currTransform in transforms )
        {
            if (currTransform.name.CompareTo(pointName) == 0)
            {
                return currTransform;
            }
        }
        return null;
    }
}
