// Stand-in engine (not the real engine): text and binary data read from Resources/.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] mBytes;
		public TextAsset() { mBytes = new byte[0]; }
		internal TextAsset(string name, byte[] bytes) { this.name = name; mBytes = bytes; }
		public byte[] bytes { get { return mBytes; } }
		public string text { get { return Encoding.UTF8.GetString(mBytes); } }
	}
}
