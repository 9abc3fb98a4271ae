// Stand-in engine (not the real engine): cameras, renderers, particles (shell, to be filled).
namespace UnityEngine
{
	public sealed class Camera : Behaviour { }
	public sealed class Light : Behaviour { }
	public class Renderer : Component { }
	public sealed class ParticleSystem : Component { }
	public class ParticleEmitter : Component { }
}
