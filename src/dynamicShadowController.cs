/*
 * Tints a character's materials with the shadow color found under its pelvis bone. Start collects
 * every material of the object's child renderers and locates the bone named by mPelvisAttachPoint.
 * Each Update asks the shadow manager for the color at that bone and writes it to _ShadowColor on
 * all of them, using white when no manager is known.
 */
using UnityEngine;
using System.Collections.Generic;

public class dynamicShadowController : MonoBehaviour {

	private dynamicShadowManager mShadowManager;
	private Material[] mMaterials;
	private Transform mPelvisTransform;
	public string mPelvisAttachPoint;

	public dynamicShadowManager ShadowManager {
		// Set by dynamicShadowManager.Initialize for every controller under the active chapter.
		set { mShadowManager = value; }
	}

	// Use this for initialization
	void Start () {

		GameObject shadowMgr = GameObject.Find("ShadowManager");
		if (shadowMgr != null) {
			mShadowManager = shadowMgr.GetComponent<dynamicShadowManager>();
		}

		List<Material> matList = new List<Material>();

		Renderer[] renderers = this.gameObject.GetComponentsInChildren<Renderer>();
		foreach (Renderer render in renderers) {
			matList.AddRange(render.materials);
		}

		mMaterials = matList.ToArray();
		matList.Clear();

		mPelvisTransform = FindChild(this.transform, mPelvisAttachPoint);
		if (mPelvisTransform == null) {
			Debug.LogError("Pelvis transform with name " + mPelvisAttachPoint + " not found!");
		}
	}
	
	// Update is called once per frame
	void Update () {

		Color color = Color.white;

		if (mShadowManager != null) {
			color = mShadowManager.GetColorAtPosition(mPelvisTransform.position);
		}

		for (int i = 0; i < mMaterials.Length; i++) {
			mMaterials[i].SetColor("_ShadowColor", color);
		}

	}

	private Transform FindChild(Transform root, string pointName) {

		Transform[] childTransforms = root.GetComponentsInChildren<Transform>();

		foreach (Transform item in childTransforms) {
			// Exact, case-sensitive name match; the first match in search order wins, and the root
			// itself is included.
			if (item.name.CompareTo(pointName) == 0) {
				return item.transform;
			}
		}
		return null;
	}
}
