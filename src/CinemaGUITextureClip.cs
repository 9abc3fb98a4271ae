/*
 * Draws a texture at a fixed GUI position and its native pixel size. OnStartClip builds the
 * rectangle, and OnGUI draws it after setting GUI.matrix to Onslaught.mGUIMatrix.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CinemaGUITextureClip : CinemaClipBase
{
    public Texture2D texture = null;
    public Vector2 position = new Vector2();

    // Run-time
    private Rect mRect = new Rect();
    private float scaleFactor = 1;

    static CinemaGUITextureClip()
    {
        CinemaClipDescriptor descriptor = CreateDescriptor<CinemaGUITextureClip>();
        descriptor.UiName = "GUI Texture";
        descriptor.Tooltip = "Places a GUI Texture";
        CinemaClipRegistry.RegisterClipType(descriptor);
    }

    public override void OnGUI(CinemaMode mode)
    {
        if (texture != null)
        {
			GUI.matrix = Onslaught.mGUIMatrix;
            GUI.DrawTexture(mRect, texture);
        }
    }

    protected override void OnStartClip(CinemaMode mode)
    {
        if (texture != null)
        {
            int width = texture.width;
            int height = texture.height;

            // Uses the texture's pixel width and height, so the image is unscaled before the GUI
            // matrix applies.
            mRect = new Rect(position.x, position.y, width, height);
        }
    }
}
