using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Region loader is a base class that performs common tasks for loading a
/// region, including loading the persistent data in the correct order.
/// </summary>
[RequireComponent(typeof(region))]
public class regionLoader : MonoBehaviour
{
    region mRegion;
    AssetBundleLoaderController mAssetBundleLoaderController;
    List<GameObject> mActiveChildrenList = new List<GameObject>();

    /// <summary>
    /// initialize components and disable the region until it's loaded
    /// </summary>
    protected void Awake()
    {
        // mAssetBundleLoaderController may be absent; then the region is released on the first
        // Update.
        mRegion = GetComponent<region>();
        mAssetBundleLoaderController = GetComponent<AssetBundleLoaderController>();

        // A disabled region does not get Start, so lighting and checkpoint setup wait until
        // loading is done.
        mRegion.enabled = false;

        // Only children active now are remembered, so children that start inactive stay inactive
        // after loading.
        for(int i = 0; i < transform.childCount; i++)
        {
            if(transform.GetChild(i).gameObject.activeInHierarchy == true)
            {
                mActiveChildrenList.Add(transform.GetChild(i).gameObject);
            }
        }

        for(int i = 0; i < mActiveChildrenList.Count; i++)
        {
            mActiveChildrenList[i].SetActive(false);
        }
    }

    /// <summary>
    /// check load status and load the data if done
    /// </summary>
    protected void Update()
    {
        if ((null == mAssetBundleLoaderController) || mAssetBundleLoaderController.IsDone)
        {
            // Disabling itself makes this release step run once.
            this.enabled = false;
            mRegion.enabled = true;

            // update the chapter loader
            chapterBaseLoader chapterLoader = Onslaught.Instance.ActiveChapter.gameObject.GetComponent<chapterBaseLoader>();
            chapterLoader.RegionLoaded = true;

            for(int i = 0; i < mActiveChildrenList.Count; i++)
            {
                mActiveChildrenList[i].SetActive(true);
            }           
        }
    }
}
