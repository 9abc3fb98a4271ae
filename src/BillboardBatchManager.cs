/*
 * Merges registered billboard objects into one mesh per group. AddBillboard files each object in a
 * BillboardCollection keyed by material name, lightmap index and layer name. On the manager's
 * first Update, CreateBatches turns every collection into a CombinedBillboard under a shared
 * BillboardBatches object, and the manager then destroys itself. The parent object of each source
 * billboard is destroyed after its data is copied. After that, a new registration goes to a fresh
 * manager through the singleton.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

class BillboardCollection
{
    /// <summary>
    /// 500 is only the list's initial capacity.
    /// </summary>
    private List<GameObject> mBillboardList = new List<GameObject>( 500 );
    public List<GameObject> BillboardList
    {
        get { return mBillboardList; }
    }

    public void Add( GameObject billboard )
    {
        mBillboardList.Add( billboard );
    }
}

class CombinedBillboard
{
    private const string kShaderName = "Custom/OnslaughtBillboardWind";

    private GameObject mBillboard;
    private Mesh mMesh;
    private MeshFilter mMeshFilter;
    private MeshRenderer mMeshRenderer;

    private Vector3[] mVertices;
    private Color[] mColors;
    private Vector2[] mTexcoords;
    private Vector2[] mTexcoords2;
    private Vector3[] mNormals;
    private int[] mFaces;

    public void Create( BillboardCollection collection )
    {
        // Expects a non-empty collection whose objects share material, lightmap index and layer,
        // as AddBillboard's key ensures; the first object supplies those for the whole batch. Each
        // source mesh needs at least four vertices and four uv2 entries.
        int billboardCount = collection.BillboardList.Count;
        int vertCount = billboardCount * 4;
        mVertices = new Vector3[vertCount];
        mColors = new Color[vertCount];
        mTexcoords = new Vector2[vertCount];
        mTexcoords2 = new Vector2[vertCount];
        mNormals = new Vector3[vertCount];
        int triCount = billboardCount * 6;
        mFaces = new int[triCount];

        int i = 0;
        foreach( GameObject billboard in collection.BillboardList )
        {
            MeshFilter meshFilter = billboard.GetComponent<MeshFilter>();
            Vector3 billboardMeshScale = billboard.transform.lossyScale * 1.2f;

            // Mesh abs width = (abs(mesh.vertices[0].x) + abs(mesh.vertices[1].x))
            // Mesh abs height = (abs(mesh.vertices[2].y) + abs(mesh.vertices[0].y))
            // Mesh must be set up as follows:
            // 0---1
            // |   |
            // |   |
            // |   |
            // 3---2
            //
            float mw = Mathf.Abs(meshFilter.mesh.vertices[0].x - meshFilter.mesh.vertices[1].x) * billboardMeshScale.x;
            float mh = Mathf.Abs(meshFilter.mesh.vertices[2].y - meshFilter.mesh.vertices[0].y) * billboardMeshScale.y;
            if (mw == 0)
            {
                Debug.LogError("Billboard batch manager requires the mesh's " + meshFilter.mesh.name + " vertex 0 assigned as bottom left and vertex 1 assigned as bottom right.");
            }
            if (mh == 0)
            {
                Debug.LogError("Billboard batch manager requires the mesh's" + meshFilter.mesh.name + "vertex 0assigned as bottom left and vertex 2 assigned as top left.");
            }

            Vector3 centrePos = billboard.transform.position;
            // All four vertices sit at the billboard's world centre, and the corner extents live
            // only in uv. The triangles are therefore flat in position and depend on the shader to
            // open them into a quad.
            mVertices[( i * 4 )] = centrePos;
            mVertices[( i * 4 ) + 1] = centrePos;
            mVertices[( i * 4 ) + 2] = centrePos;
            mVertices[( i * 4 ) + 3] = centrePos;

            // Red and green mark each corner as 0 or 1, matching the signs of its uv x and y.
            mColors[i * 4] = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            mColors[i * 4 + 1] = new Color(0.0f, 1.0f, 0.0f, 0.0f);
            mColors[i * 4 + 2] = new Color(1.0f, 1.0f, 0.0f, 0.0f);
            mColors[i * 4 + 3] = new Color(1.0f, 0.0f, 0.0f, 0.0f);

            mTexcoords[ ( i * 4 ) ] = new Vector2( -mw * 0.5f, -mh * 0.5f );
            mTexcoords[( i * 4 ) + 1] = new Vector2( -mw * 0.5f, mh * 0.5f );
            mTexcoords[( i * 4 ) + 2] = new Vector2(  mw * 0.5f, mh * 0.5f );
            mTexcoords[( i * 4 ) + 3] = new Vector2(  mw * 0.5f, -mh * 0.5f );

            // Example: vertices with 0.x=-0.5, 1.x=0.5, 0.y=0 and 2.y=1 at unit scale give a
            // factor of 1.2, so mw=mh=1.2 and the corners sit at ±0.6. The offset is (0, 0.6), so
            // uv spans (-0.6,0) to (0.6,1.2) and the quad's base sits at the pivot.
            float offsetX = ( meshFilter.mesh.vertices[0].x + meshFilter.mesh.vertices[1].x ) * billboardMeshScale.x * 0.5f;
            float offsetY = ( meshFilter.mesh.vertices[2].y + meshFilter.mesh.vertices[0].y ) * billboardMeshScale.y * 0.5f;
            Vector2 meshOffsetVec = new Vector2( offsetX, offsetY );
            mTexcoords[( i * 4 ) + 0] = mTexcoords[( i * 4 ) + 0] + meshOffsetVec;
            mTexcoords[( i * 4 ) + 1] = mTexcoords[( i * 4 ) + 1] + meshOffsetVec;
            mTexcoords[( i * 4 ) + 2] = mTexcoords[( i * 4 ) + 2] + meshOffsetVec;
            mTexcoords[( i * 4 ) + 3] = mTexcoords[( i * 4 ) + 3] + meshOffsetVec;

            Vector2[] texCoords2 = meshFilter.mesh.uv2;

            MeshRenderer billboardMeshRenderer = billboard.GetComponent<MeshRenderer>();
            // The source renderer's lightmap scale (x,y) and offset (z,w) are baked into these uv2
            // values, which is why the batch gets identity tiling below.
            Vector4 lightmapOffsetScale4 = billboardMeshRenderer.lightmapTilingOffset;
            Vector2 lightmapScaleVec = new Vector2(lightmapOffsetScale4.x, lightmapOffsetScale4.y);
            Vector2 lightmapOffsetVec = new Vector2(lightmapOffsetScale4.z, lightmapOffsetScale4.w);
            mTexcoords2[( i * 4 ) + 0] = lightmapOffsetVec + new Vector2((lightmapScaleVec.x * texCoords2[0].x), (lightmapScaleVec.y * texCoords2[0].y));
            mTexcoords2[( i * 4 ) + 1] = lightmapOffsetVec + new Vector2((lightmapScaleVec.x * texCoords2[1].x), (lightmapScaleVec.y * texCoords2[1].y));
            mTexcoords2[( i * 4 ) + 2] = lightmapOffsetVec + new Vector2((lightmapScaleVec.x * texCoords2[2].x), (lightmapScaleVec.y * texCoords2[2].y));
            mTexcoords2[( i * 4 ) + 3] = lightmapOffsetVec + new Vector2((lightmapScaleVec.x * texCoords2[3].x), (lightmapScaleVec.y * texCoords2[3].y));

            // Each billboard gets two triangles, (0,1,3) and (3,1,2), over its four vertices; the
            // normals are left as zero.
            mFaces[( i * 6 ) + 0] = ( i * 4 ) + 0;
            mFaces[( i * 6 ) + 1] = ( i * 4 ) + 1;
            mFaces[( i * 6 ) + 2] = ( i * 4 ) + 3;

            mFaces[( i * 6 ) + 3] = ( i * 4 ) + 3;
            mFaces[( i * 6 ) + 4] = ( i * 4 ) + 1;
            mFaces[( i * 6 ) + 5] = ( i * 4 ) + 2;

            ++i;
        }

        mMesh = new Mesh();
        mMesh.vertices = mVertices;
        mMesh.colors = mColors;
        mMesh.uv = mTexcoords;
        mMesh.uv2 = mTexcoords2;
        mMesh.normals = mNormals;
        mMesh.triangles = mFaces;

        // This is a hack to find the salaryville region...
        GameObject salaryvilleGO = GameObject.FindWithTag( "Region" );

        // One BillboardBatches object is reused for all batches and is parented under the
        // Region-tagged object.
        GameObject billboardBatchesGO = GameObject.Find("BillboardBatches");
        if (billboardBatchesGO == null)
        {
            billboardBatchesGO = new GameObject("BillboardBatches");
        }
        billboardBatchesGO.transform.parent = salaryvilleGO.transform;

        mBillboard = new GameObject("Batch");
        mBillboard.transform.parent = billboardBatchesGO.transform;
        mBillboard.layer = collection.BillboardList[0].layer;
        mMeshFilter = mBillboard.AddComponent<MeshFilter>();
        mMeshRenderer = mBillboard.AddComponent<MeshRenderer>();
        mMeshFilter.mesh = mMesh;
        mMeshRenderer.material = collection.BillboardList[0].renderer.sharedMaterial;
        // Reading material returns a per-renderer copy, so the shader and wind values set here do
        // not change the source shared material.
        mMeshRenderer.material.shader = Shader.Find(kShaderName);

        Texture tex = (Texture)Resources.Load("Wind_Mild_1D", typeof(Texture2D));
        mMeshRenderer.material.SetTexture("_WindMap", tex);
        mMeshRenderer.material.SetFloat("_fAmplitude", 0.20f);
        mMeshRenderer.material.SetFloat("_fSpeed", 7.0f);
        mMeshRenderer.material.SetFloat("_AlphaCutoff", 0.5f);

        mMeshRenderer.lightmapIndex = collection.BillboardList[0].renderer.lightmapIndex;
        mMeshRenderer.lightmapTilingOffset = new Vector4(1.0f, 1.0f, 0.0f, 0.0f);

        // Destroy the game objects now to save memory usage
        foreach( GameObject billboard in collection.BillboardList )
        {
            // Destroys each billboard's parent, and with it the billboard. Unity defers Destroy
            // until after the current update, when the mesh is already built.
            UnityEngine.Object.Destroy( billboard.transform.parent.gameObject );
        }
    }
}

public class BillboardBatchManager : MonoBehaviour
{
    private const float kClusterSize = 40.0f;
    private bool mInitialized = false;
    private Dictionary< string, BillboardCollection > mCollections = new Dictionary< string, BillboardCollection >();
    private Dictionary< string, CombinedBillboard > mCombined = new Dictionary< string, CombinedBillboard >();

    public void AddBillboard( string materialName, int lightmapIndex, GameObject billboard )
    {
        // Example: material "Leaf", lightmap 2 and layer "Default" give the key "Leaf2_Default".
        string key = materialName + lightmapIndex + "_" + LayerMask.LayerToName( billboard.layer );

        BillboardCollection collection;
        if (mCollections.TryGetValue(key, out collection))
        {
            collection.Add(billboard);
        }
        else
        {
            // A new key gets an empty collection, and the recursive call then finds it and adds
            // the object, so a collection is never empty.
            mCollections.Add(key, new BillboardCollection());
            AddBillboard(materialName, lightmapIndex, billboard);
        }
    }

    private void CreateBatches()
    {
        // Not sure if this actually helps, but we never take a GC hit after the combine stage due to the Clear() calls
        System.GC.Collect();
        foreach( KeyValuePair< string, BillboardCollection > collection in mCollections )
        {
            CombinedBillboard combinedBillboard = new CombinedBillboard();
            combinedBillboard.Create( collection.Value );
            // mCombined keeps each batch under the same key after its source list is cleared.
            mCombined.Add( collection.Key, combinedBillboard );
            collection.Value.BillboardList.Clear();
        }

        mCollections.Clear();
        System.GC.Collect();    // Again, not sure if this call is necessary
    }

    void Update()
    {
        if( !mInitialized )
        {
            // Destroy(this) removes the component after this frame, so batching happens on a
            // single Update.
            CreateBatches();
            Destroy( this );
        }
    }

    void OnDestroy()
    {
        // Clearing the singleton lets a later access create a fresh manager.
        BillboardBatchManagerSingleton.Instance = null;
    }
}
