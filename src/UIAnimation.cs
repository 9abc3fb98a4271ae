/*
 * Offset animation for a UIControl: Start binds the control, Tick advances a 0..1 factor and
 * writes rect and alpha as the control's rect shifted by the interpolated offset, and Finish jumps
 * straight to the end values. Completion fires OnAnimationEnd, which UIControl wires to its show
 * and hide handlers.
 */
using UnityEngine;

/**
 * Animates a control from (srcX,srcY)-srcAlpha to (dstX,dstY)-dstAlpha.
 */
public class UIAnimation {
    public delegate void callbackFn();

    public bool bCompleted;
	
	private float srcX, srcY, dstX, dstY;
	private float srcAlpha, dstAlpha;
	private float factor;
    public UIAnimation.callbackFn OnAnimationEnd;
	private UIControl control;

	public Rect rect = new Rect();
	public float alpha;
	
	public UIAnimation(float srcX, float dstX, float srcY, float dstY,
					   float sA, float dA)
	{
		Vector2 scaleFactorBasedOnDPI = LayoutManager.ScaleFactorBasedOnDPI;

		bCompleted = false;
		this.srcX = srcX * scaleFactorBasedOnDPI.x;
		// Offsets are scaled like LayoutManager sizes and Y is negated, so a positive Y offset
		// lowers the control in the bottom-up Y used there.
		this.srcY = -1*srcY * scaleFactorBasedOnDPI.y;
		this.dstX = dstX * scaleFactorBasedOnDPI.x;
		this.dstY = -1*dstY * scaleFactorBasedOnDPI.y;
		this.srcAlpha = sA;
		this.dstAlpha = dA;
		
		this.factor = 0.0f;		// [0, 1]
	}
	
	public void Start(UIControl control)
	{
		this.control = control;
		this.factor = 0.0f;
		this.bCompleted = false;
	}
	
	public void Tick()
	{
		if(bCompleted == false) 
		{
			// Factor grows 5 per second, so the animation lasts about 0.2 s, or 4 ticks at 0.05 s
			// frames. Mathf.Lerp clamps the factor, so overshooting 1 still yields the end values.
			factor += Time.deltaTime*5;
			
			rect.x = control.rect.x + Mathf.Lerp(srcX, dstX, factor);
			rect.y = control.rect.y + Mathf.Lerp(srcY, dstY, factor);
			rect.width = control.rect.width;
			rect.height = control.rect.height;
			
			alpha = Mathf.Lerp(srcAlpha, dstAlpha, factor);
		} 
		if(factor >= 1.0f) // finished
		{
			bCompleted = true;
			if(OnAnimationEnd != null) {
				OnAnimationEnd();
			}
		}
	}
	
	public void Finish()
	{
		factor = 1.0f;
		rect.x = control.rect.x + dstX;
		rect.y = control.rect.y + dstY;
		rect.width = control.rect.width;
		rect.height = control.rect.height;
		alpha = dstAlpha;
		this.bCompleted = true;
		OnAnimationEnd();
	}
	
	public bool isCompleted()
	{
		return bCompleted;
	}
	
	public void Reset()
	{
		bCompleted = false;
		factor = 0.0f;
	}
}
