// Stand-in engine (not the real engine): animation states and audio sources (shell, to be filled).
namespace UnityEngine
{
	public sealed class Animation : Behaviour { }
	
}
