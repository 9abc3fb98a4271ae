// Stand-in engine (not the real engine): the device's Java side, answering the bridge calls the game makes.
// Its settings come from environment variables: DEVICE_GPU_RENDERER, DEVICE_SAVE_PATH, DEVICE_VERSION_NAME,
// DEVICE_LANGUAGE, DEVICE_AssetBundlePath, and DEVICE_<X> for any other getString_<X>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Device
	{
		// Every Java method called, in order, as "method(args)".
		public static readonly IList<string> Calls = new List<string>();

		internal const string PlayerClass = "com.unity3d.player.UnityPlayer";
		internal const string ActivityClass = "com.unity3d.player.UnityPlayerActivity";
		internal const string BridgeClass = "com.talvavan.unityplayer.UnityScriptBridge";
		internal const string LocaleClass = "java.util.Locale";
		static readonly string[] sClasses = { PlayerClass, ActivityClass, BridgeClass, LocaleClass };

		static string Setting(string variable, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(variable);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}
		static string Language { get { return Setting("DEVICE_LANGUAGE", "English"); } }

		internal static string CheckClass(string className)
		{
			string name = className.Replace('/', '.');
			if (!sClasses.Contains(name)) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + name);
			return name;
		}

		internal static object GetStatic(string className, string field)
		{
			if (className == PlayerClass && field == "currentActivity") return new AndroidJavaObject(ActivityClass, null);
			if (className == LocaleClass && field == "US") return new AndroidJavaObject(LocaleClass, "English");
			throw new AndroidJavaException("java.lang.NoSuchFieldError: no static field with name='" + field + "' in class " + className);
		}

		internal static object Call(string className, AndroidJavaObject self, string method, object[] args)
		{
			args = args ?? new object[0];
			Calls.Add(method + "(" + string.Join(", ", args.Select(Describe)) + ")");
			if (className == BridgeClass && self == null && args.Length == 1 && args[0] is AndroidJavaObject)
			{
				if (method.StartsWith("getString_", StringComparison.Ordinal)) return BridgeString(method.Substring(10));
				if (method.StartsWith("show", StringComparison.Ordinal)) { Debug.Log("Device: " + method); return null; }
			}
			if (className == LocaleClass && self == null && method == "getDefault" && args.Length == 0) return new AndroidJavaObject(LocaleClass, Language);
			if (className == LocaleClass && self != null && method == "getDisplayLanguage" && args.Length <= 1) return self.mValue;
			throw new AndroidJavaException("java.lang.NoSuchMethodError: no " + (self == null ? "static " : "") + "method with name='" + method + "' in class " + className);
		}

		static string BridgeString(string setting)
		{
			switch (setting)
			{
				case "OpenGLRenderer": return Setting("DEVICE_GPU_RENDERER", "Adreno (TM) 320");
				case "SaveFilePath": return Setting("DEVICE_SAVE_PATH", Application.persistentDataPath + "/save");
				case "VersionName": return Setting("DEVICE_VERSION_NAME", "1.0");
				// The archive the bundles are read from stands as a folder: AssetBundles beside the data folder.
				case "AssetBundlePath": return Setting("DEVICE_AssetBundlePath", Path.GetFullPath(Path.Combine(Application.dataPath, "../AssetBundles")));
				default: return Setting("DEVICE_" + setting, "");
			}
		}

		static string Describe(object arg)
		{
			var obj = arg as AndroidJavaObject;
			if (obj != null) return obj.mClass.Substring(obj.mClass.LastIndexOf('.') + 1);
			return arg is string ? "\"" + arg + "\"" : Convert.ToString(arg, System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	public sealed class AndroidJavaException : Exception
	{
		internal AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		internal readonly string mClass;
		internal readonly string mValue;

		internal AndroidJavaObject(string className, string value) { mClass = Device.CheckClass(className); mValue = value; }

		public T Call<T>(string methodName, params object[] args) { return Result<T>(Device.Call(mClass, this, methodName, args)); }
		public void CallStatic(string methodName, params object[] args) { Device.Call(mClass, null, methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(Device.Call(mClass, null, methodName, args)); }
		public T GetStatic<T>(string fieldName) { return Result<T>(Device.GetStatic(mClass, fieldName)); }

		static T Result<T>(object value)
		{
			if (value == null) return default(T);
			if (value is T) return (T)value;
			throw new AndroidJavaException("java.lang.ClassCastException: " + value.GetType().Name + " is not " + typeof(T).Name);
		}

		/// <summary>
		/// Dispose does nothing in this stub, while Unity's AndroidJavaObject.Dispose releases the
		/// reference it holds to the Java object.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		/// <summary>
		/// Only the four class names Device lists resolve in this stub, and any other name throws
		/// ClassNotFoundException, while on a device any class the app can load is found.
		/// </summary>
		public AndroidJavaClass(string className) : base(className, null) { }
	}
}
