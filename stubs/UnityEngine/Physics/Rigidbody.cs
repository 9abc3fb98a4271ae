// Stand-in engine (not the real engine): rigidbodies hold their state; nothing moves them (no dynamics).
namespace UnityEngine
{
	public sealed class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		// Forces change the velocity of a body of the default mass (1); nothing integrates it into motion.
		public Vector3 velocity { get; private set; }

		public void AddForce(Vector3 force) { if (!isKinematic) velocity += force * Time.fixedDeltaTime; }
	}

	// What OnCollisionEnter/Stay/Exit receive: the other collider.
	public class Collision
	{
		readonly Collider mCollider;
		internal Collision(Collider other) { mCollider = other; }
		public Collider collider { get { return mCollider; } }
		public GameObject gameObject { get { return mCollider.gameObject; } }
		public Transform transform { get { return mCollider.transform; } }
	}
}
