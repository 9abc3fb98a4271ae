/*
 * Holds a color grid covering the terrain's horizontal extent and looks up the color under any
 * world position. Initialize stores the bounds and the grid and hands itself to every
 * dynamicShadowController in the active chapter; GetColorAtPosition maps x and z into the grid.
 */
using UnityEngine;

public class dynamicShadowManager : MonoBehaviour {

	private Vector3 mMin;
	private Vector3 mSize;
	private Vector3 mInvSize;

	private int mShadowWidth;
	private int mShadowHeight;
	private Color32[] mShadowData;

	public void Initialize(Vector3 terrainMin, Vector3 terrainSize, int shadowWidth, int shadowHeight, Color32[] shadowData) {

		mMin = terrainMin;
		mSize = terrainSize;
		mInvSize = new Vector3(1f / mSize.x, 1f / mSize.y, 1f / mSize.z);

		mShadowWidth = shadowWidth;
		mShadowHeight = shadowHeight;
		mShadowData = shadowData;

		dynamicShadowController[] shadowObjs = Onslaught.Instance.ActiveChapter.GetComponentsInChildren<dynamicShadowController>();
		foreach (dynamicShadowController shadow in shadowObjs) {
			shadow.ShadowManager = this;
		}
	}

	public Color GetColorAtPosition(Vector3 position) {

		Vector3 coloc = Vector3.Scale(position - mMin, mInvSize);

		float x = coloc.x * mShadowWidth;
		float y = coloc.z * mShadowHeight;

		// Row-major index: in a 256-wide grid, x 128 and y 64 give 64 * 256 + 128 = 16512; an
		// index outside the data, or a missing grid, yields white.
		int i = ((int)y) * mShadowWidth + ((int)x);

		Color color = Color.white;

		if (mShadowData != null && i >= 0 && i < mShadowData.Length) {
			color = mShadowData[i];
		}

		return color;
	}
}
