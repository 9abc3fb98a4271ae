using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gathers the mesh objects lying wholly behind the plane of this object and deactivates them once
/// the player crosses to its front side.
/// </summary>
public class RenderFence : MonoBehaviour, IMustReset
{
    List<GameObject> mRenderedObjects = new List<GameObject>();

    /// <summary>
    /// The distance from the fence at which objects will be inactive.
    /// </summary>
    public float mInactiveDist = 10;

    /// <summary>
    /// Must be a world-space [0, 0, 0]-centered plane.
    /// </summary>
    Vector3 mPosition;
    Vector3 mNormal;
    float mFenceDist;

    GameObject mPlayer;

    void Start()
    {
        mPosition = gameObject.transform.position;

        // get the normal of the plane.
        MeshFilter mf = gameObject.GetComponent<MeshFilter>();
        Mesh m = mf.mesh;
        
        // Takes the normal from the first triangle; its winding order decides which side counts as
        // the front.
        Vector3 v1 = m.vertices[m.triangles[0]];
        Vector3 v2 = m.vertices[m.triangles[1]];
        Vector3 v3 = m.vertices[m.triangles[2]];

        Vector3 a = v2 - v1;
        Vector3 b = v3 - v2;

        Vector3 n = Vector3.Cross(a, b).normalized;

        // transform the normal to world space
        mNormal = transform.TransformDirection(n);

        // Record the distance between the fence and the [0, 0, 0]; the distance 
        // from the fence of any point becomes:
        // Dot(pointPos, normal) - fenceDist
        mFenceDist = Vector3.Dot(mPosition, mNormal);

        // Only objects present at Start are gathered; anything spawned later is never hidden by
        // this fence.
        GameObject[] sceneObjects = (GameObject[])FindObjectsOfType(typeof(GameObject));

        foreach (GameObject go in sceneObjects)
        {
            MeshRenderer mr = go.GetComponent<MeshRenderer>();
            if (mr != null)
            {
                float dist = Vector3.Dot(mr.bounds.center, mNormal);
                float boundRadius = mr.bounds.extents.magnitude;

                // Kept only when the whole bounding sphere, widened by mInactiveDist, lies on the
                // back side of the plane.
                if ((dist + boundRadius + mInactiveDist - mFenceDist) < 0)
                {
                    mRenderedObjects.Add(go);
                }
            }
        }
    }

    private void DisableAll()
    {
        foreach (GameObject go in mRenderedObjects)
        {
            if (go != null)
            {
                go.SetActiveRecursively(false);
            }
        }
    }

    void Update()
    {
        if (mPlayer == null)
        {
            mPlayer = GameObject.FindGameObjectWithTag("Player");

            if (mPlayer == null) return;
        }

        float dot = Vector3.Dot(mPlayer.transform.position, mNormal);

        // Runs every frame while the player stays in front.
        if ((dot - mFenceDist) > 0)
        {
            DisableAll();
        }
    }

    /// <summary>
    /// Restores everything gathered at Start, including objects that were already inactive before.
    /// </summary>
    public void Reset()
    {
        foreach (GameObject go in mRenderedObjects)
        {
            if (go != null)
            {
                go.SetActiveRecursively(true);
            }
        }
    }
}
