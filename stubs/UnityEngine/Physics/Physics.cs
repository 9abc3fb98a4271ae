// Stand-in engine (not the real engine): shape tests and trigger messages (shell, to be filled).
namespace UnityEngine
{
	public static class Physics { internal static void Simulate() { } }
	public class Collider : Component { }
	public sealed class Rigidbody : Component { }
}
