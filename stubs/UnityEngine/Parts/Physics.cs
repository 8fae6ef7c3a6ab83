// Stand-in for UnityEngine's Collider, BoxCollider, MeshCollider, Rigidbody and Collision: values only, no physics (the host delivers contacts).
namespace UnityEngine {
	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider {
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class MeshCollider : Collider {}

	public class Rigidbody : Component {
		Vector3 mForce = Vector3.zero;   // forces added so far; nothing integrates them

		public Vector3 velocity { get; set; } = Vector3.zero;
		public Vector3 angularVelocity { get; set; } = Vector3.zero;
		public bool useGravity { get; set; } = true;

		public void AddForce(Vector3 force) { mForce = mForce + force; }
	}

	// A contact as the host reports it to OnCollisionEnter/Exit.
	public class Collision {
		public Collision(GameObject other, Vector3 impulse = default(Vector3)) {
			gameObject = other;
			this.impulse = impulse;
		}

		public GameObject gameObject { get; private set; }
		public Vector3 impulse { get; private set; }
	}
}
