/*
 * Converts sizes and offsets laid out against a 1366x768 reference into screen rectangles. Both
 * scale properties compute one uniform factor on first use and cache it in static fields, using a
 * zero vector as the not-yet-computed marker, so later screen size changes are not picked up.
 * Measure scales size and offsets by the DPI-adjusted factor, adds an overscan margin, then places
 * the rectangle by the alignment bits.
 */
using UnityEngine;

public class LayoutManager {
	public const int ALIGN_LEFT 	= 0x01;
	public const int ALIGN_RIGHT  	= 0x02;
	public const int ALIGN_TOP   	= 0x04;
	public const int ALIGN_BOTTOM 	= 0x08;
	private const float mTargetDPI = 159f;
	private const float DPIPercentageMod = 0.025f;
	private static float mDPIFactor = 0;
	private static Vector2 mScaleFactor = Vector2.zero;
	private static Vector2 mScaleFactorBasedOnDPI = Vector2.zero;

    public static Vector2 ScaleFactorBasedOnDPI
    { 
		get {
			if(mDPIFactor == 0) {
				// Example: at 318 dpi the factor is 1 + (318 / 159) * 0.025 = 1.05; when Unity
				// reports 0 dpi it is 1. The result is never below 1, so it is computed only once.
				mDPIFactor = Screen.dpi != 0 ? 1 + (Screen.dpi / mTargetDPI) * DPIPercentageMod : 1;
				}
		
                if (mScaleFactorBasedOnDPI == Vector2.zero)
                {
                    float scaleX = Screen.width / 1366f;
                    float scaleY = Screen.height / 768f;
                    float scale = 1f;
                    // The smaller ratio wins so content fits both axes: at 2732x768, scaleX is 2
                    // and scaleY is 1, giving 1.
                    if (scaleX > scaleY)
                    {
                        scale = scaleY;
                    }
                    else
                    {
                        scale = scaleX;
                    }
                    mScaleFactorBasedOnDPI = new Vector2(scale * mDPIFactor, scale * mDPIFactor);
                }
                return mScaleFactorBasedOnDPI;
        }
    }

    public static Vector2 ScaleFactor
    { 
        get {

            // Same fit rule as ScaleFactorBasedOnDPI without the DPI factor, cached separately.
            if (mScaleFactor == Vector2.zero)
            {
                float scaleX = Screen.width / 1366f;
                float scaleY = Screen.height / 768f;
                float scale = 1.0f;
                if (scaleX > scaleY)
                {
                    scale = scaleY;
                }
                else
                {
                    scale = scaleX;
                }
                mScaleFactor = new Vector2(scale, scale);
            }
            return mScaleFactor;
        }
    }
	
    /*!Return a Rect based on an offset and an alignment in screen
	 *width	: Width of the element
	 *height: height of the element
	 *xOffset	: offset in X
	 *yOffset	: offset in Y
	 *align: Alignment (LEFT, TOP) (LEFT, BOTTOM) (RIGHT, TOP) (RIGHT, BOTTOM)
	 *Return: Rectangle element
	 */
    public static Rect Measure(int width, int height, float xOffset, float yOffset, int alignment)
    {		
        Rect r = new Rect();		
        r.width = width * ScaleFactorBasedOnDPI.x;		
        r.height = height * ScaleFactorBasedOnDPI.y;

		float outX = 0f;
		float outY = 0f;
		
		// Offsets are scaled like the size; the overscan margin added next is a fraction of the
		// screen size and is not scaled.
		xOffset *= ScaleFactorBasedOnDPI.x;
		yOffset *= ScaleFactorBasedOnDPI.y;

		// overscan compenstation
		xOffset += Onslaught.overscanCompenstation * Screen.width;
		yOffset += Onslaught.overscanCompenstation * Screen.height;

        // Left wins if both horizontal bits are set, and with no bit for an axis that coordinate
        // stays 0. Example: width 100 at scale 1, xOffset 10, no overscan, RIGHT on a 1366-wide
        // screen gives x = 1366 - 10 - 100 = 1256.
        if ((alignment & ALIGN_LEFT) != 0)
        { 
            outX = xOffset;
        }
        else if ((alignment & ALIGN_RIGHT) != 0)
        { 
            outX = Screen.width - xOffset - r.width;
        }
        // Y counts up from the bottom edge, so top alignment subtracts offset and height from the
        // screen height.
        if ((alignment & ALIGN_TOP) != 0)
        {
            outY = Screen.height - yOffset - r.height;
        }
        else if ((alignment & ALIGN_BOTTOM) != 0)
        {
            outY = yOffset;
        }		
        r.x = outX;
        r.y = outY;
        return r;				
    }
	
    public static Rect Measure(Texture texture, float xOffset, float yOffset, int alignment)
    {
        return Measure(texture.width, texture.height, xOffset, yOffset, alignment);
    }
}
