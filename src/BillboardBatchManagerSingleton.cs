/*
 * Lazily creates one BillboardBatchManager on the Region-tagged object and returns it. When no
 * such object exists, it logs and returns null, and tries again on the next access. The setter
 * lets the manager clear the reference when it is destroyed.
 */
using UnityEngine;

internal static class BillboardBatchManagerSingleton
{
    private static BillboardBatchManager mBillboardBatchManager = null;
    public static BillboardBatchManager Instance
    {
        get
        {
            if( mBillboardBatchManager == null )
            {
                GameObject salaryvilleGO = GameObject.FindGameObjectWithTag( "Region" );
                if( salaryvilleGO != null )
                {
                    mBillboardBatchManager = salaryvilleGO.AddComponent<BillboardBatchManager>();
                }
                else
                {
                    UnityEngine.Debug.LogError( "Region gameobject not found! BillboardBatchManager failed to instantiate!" );
                }
            }
            return mBillboardBatchManager;
        }

        set
        {
            mBillboardBatchManager = value;
        }
    }
}
