// Stand-in engine (not the real engine): audio clips and sources (shell, to be filled).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
		internal AudioClip(string name, float length) { this.name = name; this.length = length; }
	}
}
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour { }
}
