/*
 * On Start, registers this object with the billboard batch manager, keyed by its material name and
 * lightmap index; without a manager it only logs.
 */
using UnityEngine;

public class Billboard : MonoBehaviour 
{
    void Start ()
    {
        BillboardBatchManager bbm = BillboardBatchManagerSingleton.Instance;
        if (bbm == null)
        {
            Debug.Log("Billboard batch manager script not found!");
            return;
        }

        string materialName = renderer.sharedMaterial.name;
        bbm.AddBillboard( materialName, renderer.lightmapIndex, gameObject );
    }
}
