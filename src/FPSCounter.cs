/*
 * Measures frame rate and reports it on screen, in the console, or both. The component stays
 * disabled until one of the Enable methods turns it on. Every updateInterval seconds, Update
 * averages the per-frame rates it gathered and starts over.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour {
	
	public float updateInterval = 1.0F;
	
	private float accum = 0;
	private int numberOfFrames = 0;
	
	private float timeLeft = 0;
	
	bool bLogConsole = false;
	
	public void Awake()
	{
		enabled = false;
	}
	
	public void EnableOnConsoleLogging(bool onConsole)
	{
		enabled = onConsole;
		bLogConsole = onConsole;
	}
	
	public void EnableOnScreenLogging(bool onScreen)
	{
		enabled = onScreen;
		guiText.enabled = onScreen;
	}
	
	public void Start()
	{
		timeLeft = updateInterval;
	}
	
	void Update()
	{
		timeLeft -= Time.deltaTime;
	   
		// Each frame adds its own rate scaled by timeScale; at timeScale 1 with 0.02 s frames,
		// each adds 50 and the average is 50.
		accum += Time.timeScale/Time.deltaTime;
		++numberOfFrames;
	   
		if( timeLeft <= 0.0 )
		{
			// display two fractional digits (f2 format)
			var fps = accum/numberOfFrames;
			string format = System.String.Format("{0:F2} FPS",fps);
			
			if (guiText.enabled)
				UpdateGUI(fps, format);
			
			if (bLogConsole)
				Debug.Log(format);
			
			timeLeft = updateInterval;
			accum = 0;
			numberOfFrames = 0;
		}
	}
	
	public void UpdateGUI(float fps, string format)
	{
		// Update GUI
		guiText.text = format;
		
		// Above 30 shows green, above 10 up to 30 shows yellow, and 10 or less shows red.
		if(fps > 10)
		{
			if(fps > 30)
				guiText.material.color = Color.green;
			else
				guiText.material.color = Color.yellow;
		}
		else
			guiText.material.color = Color.red;
	}
}
