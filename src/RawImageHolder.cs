using UnityEngine;
using System;

/// <summary>
/// An asset holding an image as raw pixels: a region's lighting lookup, which the shadow manager
/// samples to tint characters by where they stand.
/// </summary>
public class RawImageHolder : ScriptableObject
{
	[Serializable]
	public class RawImage
	{
		public int mWidth;
		public int mHeight;
		public Color32[] mData;
	}

	public RawImage image;
}
