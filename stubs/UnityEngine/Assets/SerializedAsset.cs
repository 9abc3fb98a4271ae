// Stand-in engine (not the real engine): data assets (.asset files) read into ScriptableObjects.
// A .asset file is one JSON object: "$type" names the ScriptableObject class (needed when Load asks for a base type),
// every other member sets the public or [SerializeField] field of that name (else a settable property):
// numbers, strings, true/false; enums by name or number; arrays and List<T> as JSON arrays; a serializable class
// or struct (Vector3, Quaternion, Color, Rect ...) as a JSON object of its fields; an engine object (Texture2D,
// AudioClip, another asset ...) as the path of an asset in the same folder; null leaves the field at null.
// Example: { "$type": "GameReplayHolder", "Replay": { "Inputs": [ { "Buttons": 3 } ], "Seed": 7 } }
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace UnityEngine
{
	internal static class SerializedAsset
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static ScriptableObject Read(string json, Type asked, AssetFolder folder)
		{
			var data = new JsonReader(json).ReadDocument() as Dictionary<string, object>;
			if (data == null) throw new FormatException("the file is not a JSON object");
			Type type = asked;
			object typeName;
			if (data.TryGetValue("$type", out typeName))
			{
				type = FindType(typeName as string);
				if (type == null) throw new FormatException("unknown $type " + typeName);
			}
			if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract || !asked.IsAssignableFrom(type)) return null;
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Fill(so, data, folder);
			Messages.CallAsset(so, "OnEnable");
			return so;
		}

		static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				Type found = types.FirstOrDefault(t => t.FullName == name) ?? types.FirstOrDefault(t => t.Name == name);
				if (found != null) return found;
			}
			return null;
		}

		static void Fill(object target, Dictionary<string, object> data, AssetFolder folder)
		{
			foreach (var pair in data)
			{
				if (pair.Key == "$type") continue;
				FieldInfo field = FindField(target.GetType(), pair.Key);
				if (field != null) { field.SetValue(target, Convert(pair.Value, field.FieldType, folder)); continue; }
				// Unlike Unity's serializer, which only ever writes fields, this stub falls back
				// to a public settable property when no serialized field has the member's name.
				PropertyInfo prop = target.GetType().GetProperty(pair.Key, BindingFlags.Instance | BindingFlags.Public);
				if (prop != null && prop.CanWrite && prop.GetIndexParameters().Length == 0) prop.SetValue(target, Convert(pair.Value, prop.PropertyType, folder), null);
				else Debug.LogWarning("Asset data: " + target.GetType().Name + " has no field " + pair.Key);
			}
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
				if (f != null && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) return f;
			}
			return null;
		}

		static object Convert(object value, Type type, AssetFolder folder)
		{
			// A JSON null leaves a class-typed field null here, whereas Unity's serializer fills a
			// field of a serializable class with a new, default instance rather than null.
			if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == typeof(string)) return value is string ? value : System.Convert.ToString(value, CultureInfo.InvariantCulture);
			if (type.IsEnum) return value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, System.Convert.ToInt64(value));
			if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			if (typeof(Object).IsAssignableFrom(type)) return folder.Load((string)value, type);
			var list = value as List<object>;
			bool isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
			if ((type.IsArray || isList) && list == null) throw new FormatException("a JSON array is needed for " + type.Name);
			if (type.IsArray)
			{
				Array array = Array.CreateInstance(type.GetElementType(), list.Count);
				for (int i = 0; i < list.Count; i++) array.SetValue(Convert(list[i], type.GetElementType(), folder), i);
				return array;
			}
			if (isList)
			{
				var result = (IList)Activator.CreateInstance(type);
				foreach (object item in list) result.Add(Convert(item, type.GetGenericArguments()[0], folder));
				return result;
			}
			var fields = value as Dictionary<string, object>;
			if (fields == null) throw new FormatException("a JSON object is needed for " + type.Name);
			object instance = New(type);
			Fill(instance, fields, folder);
			return instance;
		}

		// Serializable classes without a parameterless constructor are made without one (their fields start empty).
		static object New(Type type)
		{
			if (type.IsValueType) return Activator.CreateInstance(type);
			ConstructorInfo ctor = type.GetConstructor(Members, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : FormatterServices.GetUninitializedObject(type);
		}

		// A small JSON reader: objects become dictionaries, arrays lists, numbers doubles.
		sealed class JsonReader
		{
			readonly string mText;
			int mAt;
			internal JsonReader(string text) { mText = text; }

			internal object ReadDocument()
			{
				object value = ReadValue();
				SkipSpace();
				if (mAt < mText.Length) throw Error("text after the end");
				return value;
			}

			object ReadValue()
			{
				SkipSpace();
				if (mAt >= mText.Length) throw Error("unexpected end");
				char c = mText[mAt];
				if (c == '{') return ReadObject();
				if (c == '[') return ReadArray();
				if (c == '"') return ReadString();
				if (Word("true")) return true;
				if (Word("false")) return false;
				if (Word("null")) return null;
				int start = mAt;
				while (mAt < mText.Length && "+-.eE0123456789".IndexOf(mText[mAt]) >= 0) mAt++;
				double number;
				if (mAt == start || !double.TryParse(mText.Substring(start, mAt - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
					throw Error("a value is expected");
				return number;
			}

			Dictionary<string, object> ReadObject()
			{
				var result = new Dictionary<string, object>();
				mAt++;
				if (Next('}')) return result;
				do
				{
					SkipSpace();
					if (mAt >= mText.Length || mText[mAt] != '"') throw Error("a member name is expected");
					string key = ReadString();
					if (!Next(':')) throw Error("':' is expected");
					result[key] = ReadValue();
				} while (Next(','));
				if (!Next('}')) throw Error("'}' is expected");
				return result;
			}

			List<object> ReadArray()
			{
				var result = new List<object>();
				mAt++;
				if (Next(']')) return result;
				do result.Add(ReadValue()); while (Next(','));
				if (!Next(']')) throw Error("']' is expected");
				return result;
			}

			string ReadString()
			{
				var sb = new StringBuilder();
				for (mAt++; mAt < mText.Length; mAt++)
				{
					char c = mText[mAt];
					if (c == '"') { mAt++; return sb.ToString(); }
					if (c != '\\') { sb.Append(c); continue; }
					char e = mText[++mAt];
					switch (e)
					{
						case 'n': sb.Append('\n'); break;
						case 't': sb.Append('\t'); break;
						case 'r': sb.Append('\r'); break;
						case 'b': sb.Append('\b'); break;
						case 'f': sb.Append('\f'); break;
						case 'u': sb.Append((char)int.Parse(mText.Substring(mAt + 1, 4), NumberStyles.HexNumber)); mAt += 4; break;
						default: sb.Append(e); break;
					}
				}
				throw Error("unterminated string");
			}

			bool Word(string word)
			{
				if (string.CompareOrdinal(mText, mAt, word, 0, word.Length) != 0) return false;
				mAt += word.Length;
				return true;
			}
			bool Next(char c)
			{
				SkipSpace();
				if (mAt >= mText.Length || mText[mAt] != c) return false;
				mAt++;
				return true;
			}
			void SkipSpace() { while (mAt < mText.Length && char.IsWhiteSpace(mText[mAt])) mAt++; }
			FormatException Error(string what)
			{
				int line = mText.Take(Math.Min(mAt, mText.Length)).Count(ch => ch == '\n') + 1;
				return new FormatException("JSON line " + line + ": " + what);
			}
		}
	}
}
