using UnityEngine;

public class JavaUtil 
{
	/// <summary>
	/// Calls a static Java bridge method with the current activity as its only argument. Any
	/// failure, including running off Android, is logged and swallowed, so callers get no error.
	/// </summary>
	public static void invoke(string funcName)
	{
		try
		{
			AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	  		AndroidJavaObject activityObj = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaClass UnityJavaActivity = new AndroidJavaClass("com.talvavan.unityplayer.UnityScriptBridge");
			UnityJavaActivity.CallStatic(funcName, activityObj);
		}
		catch(System.Exception e)
		{
			Debug.LogError(e.ToString());
		}
	}
	
	/// <summary>
	/// Invokes a method of the same name in Java of this class (UnityScriptBridge)
	/// And expects to return a string upon return of execution. If a null value is
	/// reported (i.e. default value not set and the Bridge throws the exception), then
	/// an error is logged and the defaultValue parameter is returned.
	/// </summary>
	/// <returns>
	/// typically in the form of "version|google_id|facebook_id|body_type|voice_pack|god_power".
	/// </returns>
	/// <param name='funcName'>
	/// Method name in Java/Android Activity to be called.
	/// </param>
	/// <param name='defaultValue'>
	/// Default value to be returned if Java/Android Activity encounters a null value (typically when an exception occurs in the Java code).
	/// </param>
	public static string getString(string funcName, string defaultValue)
	{
		// The default also stands when an exception is thrown before the call returns.
		string rv = defaultValue;
		try
		{
			AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	  		AndroidJavaObject activityObj = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaClass UnityJavaActivity = new AndroidJavaClass("com.talvavan.unityplayer.UnityScriptBridge");
			rv = UnityJavaActivity.CallStatic<string>(funcName, activityObj);
		}
		catch (System.Exception e)
		{
			Debug.LogError(e.ToString());
		}
		// A null Java string comes back as null, so it is replaced too; the result is only null if
		// defaultValue is null.
		if (rv == null)
			rv = defaultValue;
		return rv;
	}
}
