/// <summary>
/// blobShadowController:
/// 
/// Handles displaying a blob shadow on the floor.  The shadow's properties 
/// are altered based on its height, scale, and color.
/// 
/// The shadow material must have a "_Color" property for the shadow's color, 
/// and an "_AlphaVal" property for the shadow's alpha.  The alpha cannot be 
/// controlled by the color variable.
/// </summary>

using UnityEngine;

/// <summary>
/// Keeps a blob shadow under an attach point, placed by a downward raycast or by a flat floor at y
/// = 0.
/// </summary>
public class blobShadowController : MonoBehaviour
{
    private const float kMaxShadowDistance = 3.0f;

    
    public GameObject mBlobShadowPrefab;
    public string mAttachPointName;
    public bool mRayCasting;

    private Transform   mAttachPointTransform;     // the transform for the attach point - blob shadow will be created at the world space position of the attach point if it is not null
    private Material    mMaterial = null;          // material for blob shadow that we'll be altering
    private dynamicShadowManager mShadowManager = null;

    // Properties
    public float mScale = 1.0f;                    // scale value for prefab
    public LayerMask mLayerMask = 0;               // layer mask to check against.  this gets set to the floor layer by default
    public Color mColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);                // color of the shadow 
    public Color ShadowColor
    {
	    set
	    {
	        mColor = value;
	        if (mMaterial != null)
	        {
	            mMaterial.SetColor("_Color", mColor);
	        }
	    }
    }

    void Start()
    {
        // instantiate the prefab if it's there
        onslaughtMain main = Onslaught.Instance;
        if (main != null)
        {
            // The prefab field is overwritten with the spawned instance, so a second Start would
            // clone the instance.
            mBlobShadowPrefab = Instantiate(mBlobShadowPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            mBlobShadowPrefab.transform.parent = transform;
            mBlobShadowPrefab.transform.rotation = Quaternion.identity;
            mBlobShadowPrefab.transform.localScale = new Vector3(mScale, mScale, mScale);
            // Without a main instance the shadow is never spawned and Update does nothing.
            mMaterial = mBlobShadowPrefab.GetComponentInChildren<Renderer>().material;
        }

        // try to find the transform named mAttachPointName
        Transform[] transform_list = GetComponentsInChildren<Transform>(); 
        foreach (Transform child_transform in transform_list)
        {
            // Only the first match by name wins, and the search includes this object's own
            // transform.
            if (child_transform.transform.name.CompareTo(mAttachPointName) == 0)
            {
                mAttachPointTransform = child_transform.transform;
                break;
            }
        }

        // error check
        if (mAttachPointTransform == null) 
        {
            Debug.LogError("Transform " + mAttachPointName + " not found!");   
        }

        // set the color value
        if (mMaterial)
        {
            mMaterial.SetColor("_Color", mColor);
        }
        else    // no material on the shadow prefab
        {
            Debug.LogError("blobShadowController could not find a material!");
        }

        // set the layermask
        mLayerMask = 1 << LayerMask.NameToLayer("Floor");
    }

    void Update()
    {
        if (mBlobShadowPrefab != null && mMaterial != null)
        {
            // Falls back to this object's position when the attach point was not found.
            Vector3 position = (mAttachPointTransform != null) ? mAttachPointTransform.position : transform.position;
            Vector3 pos = position;

            // raycast for the shadow position if this controller needs it
            bool can_place_shadow = false;
            if (mRayCasting)
            {
                RaycastHit hit_info;
                if (Physics.Raycast(position, Vector3.down, out hit_info, kMaxShadowDistance, mLayerMask))
                {
                    pos = hit_info.point;
                    // Lifting the shadow 0.1 along the surface normal keeps it from z-fighting
                    // with the floor.
                    pos += hit_info.normal * 0.1f;
                    can_place_shadow = true;
                }
            }
            else    // flat-floor shortcut
            {
                // if we own it and it isn't underwater, the shadow should always cast on the floor
                if (position.y >= 0.0f)
                {
                    can_place_shadow = true;
                    pos.y = 0.1f;
                }
            }

            // adjust properties of the shadow
            if (can_place_shadow)
            {
                // alpha value based on height
                float shadowDelta = position.y - pos.y;
                // Fades over the last metre of range, for example a 2.5 drop gives alpha 0.5 and
                // any drop of 2 or less gives full alpha.
                float alphaval = Mathf.Clamp(kMaxShadowDistance - shadowDelta, 0.0f, 1.0f);
    
                // lookup the color from the dynamic shadows texture
                Color shadow_color = GetColorFromLookUpTable(pos);
                Vector3 shadow_lookup_color = new Vector3(shadow_color.r, shadow_color.g, shadow_color.b);
                // The lookup colour's RGB length scales the alpha, and pure white gives about
                // 1.73, which the clamp below caps at 1.
                alphaval *= shadow_lookup_color.magnitude;
    
                // set the values that we've calculated
                mBlobShadowPrefab.transform.position = pos;
                mMaterial.SetFloat("_AlphaVal", Mathf.Clamp(alphaval, 0.0f, 1.0f));
            }
            else    // cannot cast, so turn off shadow
            {
                 // This assumes a material was found, which Start only logs as an error when it is
                 // missing.
                 mMaterial.SetFloat("_AlphaVal", 0.0f);
            }
        }
    }

    /// <summary>
    /// Returns white when no ShadowManager exists, and the search is repeated every call until one
    /// is found.
    /// </summary>
    Color GetColorFromLookUpTable(Vector3 position)
    {
        // declare color to grab
        Color grabbed_color = Color.white;
        
        // look up the shadow manager if we need to
        if (mShadowManager == null)
        {
            // find the shadow manager
            GameObject shadowManagerGameObject = GameObject.Find("ShadowManager");
            if (shadowManagerGameObject != null)
            {
                mShadowManager = shadowManagerGameObject.GetComponent<dynamicShadowManager>();
            }
        }

        // we (should) have the dynamic shadow manager now
        if (mShadowManager != null)
        {
            grabbed_color = mShadowManager.GetColorAtPosition(position);
        }
        
        return grabbed_color;
    }
    
}
