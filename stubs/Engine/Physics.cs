// Stand-in for the engine's physics (UnityEngine): no solver. A rigidbody falls under gravity and
// moves by its velocity each step unless frozen or asleep; contacts and trigger overlaps come from
// the host (Stubs.Engine.Contact / Overlap); raycasts hit nothing.
using System;
using Stubs;

namespace UnityEngine
{
	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	// A behaviour here only so that the loop can step it with the others.
	public class Rigidbody : Behaviour
	{
		public Vector3 velocity;
		public RigidbodyConstraints constraints;
		internal bool bSleeping;

		public bool IsSleeping() => bSleeping;
		public void Sleep() { bSleeping = true; velocity = Vector3.zero; }
		public void WakeUp() => bSleeping = false;

		internal void Step(float dt)
		{
			if (bSleeping) return;
			velocity += Physics.gravity * dt;
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
			transform.position += velocity * dt;
		}
	}

	public class PhysicMaterial : Object
	{
		public float bounciness;
		public float staticFriction = 0.6f;
		public float dynamicFriction = 0.6f;
		public PhysicMaterial(string name) { this.name = name; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public PhysicMaterial sharedMaterial;
		PhysicMaterial oInstance;

		// As in the engine, reading material gives this collider its own copy of the shared one.
		public PhysicMaterial material
		{
			get
			{
				if (oInstance == null)
				{
					PhysicMaterial s = sharedMaterial ?? new PhysicMaterial("Default");
					oInstance = new PhysicMaterial(s.name + " (Instance)") { bounciness = s.bounciness, staticFriction = s.staticFriction, dynamicFriction = s.dynamicFriction };
					sharedMaterial = oInstance;
				}
				return oInstance;
			}
			set { oInstance = value; sharedMaterial = value; }
		}

		internal override void OnCloned() => oInstance = null;
	}

	public class MeshCollider : Collider { }
	public class BoxCollider : Collider { }
	public class SphereCollider : Collider { }

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public Collision(GameObject other, Vector3 point)
		{
			gameObject = other;
			contacts = new[] { new ContactPoint { point = point } };
		}
		public GameObject gameObject { get; }
		public ContactPoint[] contacts { get; }
	}
}
