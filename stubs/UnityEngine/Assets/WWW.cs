// Stand-in engine (not the real engine): assets by name and the device (shell, to be filled).
namespace UnityEngine
{
	public sealed class WWW { public bool isDone { get { return true; } } }
}
