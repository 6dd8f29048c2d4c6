// Stand-in for the engine: plain physics. Rigidbodies fall, slow down and bounce on the ground
// plane y = 0; character controllers stand on it. Trigger enter and contact start are reported
// between a rigidbody's collider and other colliders; there is no contact solving, no rotation
// of colliders and no other shape than boxes, spheres and upright capsules.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// This stub has only None and CollidedBelow, while Unity's CollisionFlags also defines Sides
	/// and Above along with their CollidedSides and CollidedAbove aliases.
	/// </summary>
	[Flags]
	public enum CollisionFlags { None = 0, CollidedBelow = 4 }

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;

		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			Collider c = (Collider)source;
			enabled = c.enabled;
			isTrigger = c.isTrigger;
			center = c.center;
		}

		internal Vector3 worldCenter => transform.position + transform.rotation * center;

		/// <summary>The point of this shape nearest to p.</summary>
		internal virtual Vector3 Closest(Vector3 p) => worldCenter;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			base.CopyFrom(source, remap);
			size = ((BoxCollider)source).size;
		}

		internal override Vector3 Closest(Vector3 p)
		{
			Vector3 c = worldCenter, h = size / 2;
			return new Vector3(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y), Mathf.Clamp(p.z, c.z - h.z, c.z + h.z));
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			base.CopyFrom(source, remap);
			radius = ((SphereCollider)source).radius;
		}

		internal override Vector3 Closest(Vector3 p)
		{
			Vector3 d = p - worldCenter;
			return d.magnitude <= radius ? p : worldCenter + d.normalized * radius;
		}
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;

		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			base.CopyFrom(source, remap);
			radius = ((CapsuleCollider)source).radius;
			height = ((CapsuleCollider)source).height;
		}

		internal override Vector3 Closest(Vector3 p) => Physics.ClosestOnCapsule(p, worldCenter, radius, height);
	}

	/// <summary>Moves only where told; the ground at y = 0 stops it.</summary>
	public class CharacterController : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;
		public bool isGrounded;
		public Vector3 velocity;

		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			base.CopyFrom(source, remap);
			radius = ((CharacterController)source).radius;
			height = ((CharacterController)source).height;
		}

		internal override Vector3 Closest(Vector3 p) => Physics.ClosestOnCapsule(p, worldCenter, radius, height);

		/// <summary>
		/// Unity's CharacterController.Move slides along every collider in the way. This stub moves
		/// straight by the motion and stops only at the ground plane y = 0, so walls and other
		/// colliders never block it.
		/// </summary>
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 p = transform.position + motion;
			CollisionFlags flags = CollisionFlags.None;
			if (p.y <= 0)
			{
				p.y = 0;
				flags = CollisionFlags.CollidedBelow;
			}
			velocity = Time.deltaTime > 0 ? (p - transform.position) / Time.deltaTime : Vector3.zero;
			transform.position = p;
			isGrounded = flags != CollisionFlags.None;
			return flags;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		internal float mass = 1;
		public float drag;
		internal bool useGravity = true;
		/// <summary>Share of the fall speed kept when bouncing on the ground.</summary>
		internal float bounce = 0.5f;

		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			Rigidbody r = (Rigidbody)source;
			mass = r.mass;
			drag = r.drag;
			useGravity = r.useGravity;
			bounce = r.bounce;
		}

		/// <summary>The engine's default force mode: velocity += force / mass over one fixed step.</summary>
		public void AddForce(Vector3 force) => velocity += force / mass * Physics.fixedStep;
	}

	public class Collision
	{
		public GameObject gameObject;
		public Vector3 relativeVelocity;
	}

	public static class Physics
	{
		internal const float fixedStep = 0.02f;
		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		public static void IgnoreCollision(Collider a, Collider b) => IgnoreCollision(a, b, true);

		public static void IgnoreCollision(Collider a, Collider b, bool ignore)
		{
			if (ignore)
				ignored.Add((a, b));
			else
			{
				ignored.Remove((a, b));
				ignored.Remove((b, a));
			}
		}

		internal static Vector3 ClosestOnCapsule(Vector3 p, Vector3 center, float radius, float height)
		{
			float half = Mathf.Max(height / 2 - radius, 0);
			Vector3 axis = new Vector3(center.x, Mathf.Clamp(p.y, center.y - half, center.y + half), center.z);
			Vector3 d = p - axis;
			return d.magnitude <= radius ? p : axis + d.normalized * radius;
		}

		static bool Live(Collider c) => Object.Alive(c) && c.enabled && c.gameObject.activeInHierarchy;

		/// <summary>Moves the rigidbodies, then reports new overlaps of their colliders.</summary>
		internal static void Step(float dt)
		{
			List<Collider> colliders = Engine.scene.SelectMany(g => g.components.OfType<Collider>()).Where(Live).ToList();
			foreach (Rigidbody body in Engine.scene.SelectMany(g => g.components.OfType<Rigidbody>()).Where(b => Object.Alive(b) && b.gameObject.activeInHierarchy).ToList())
			{
				Transform t = body.transform;
				if (body.useGravity)
					body.velocity += Vector3.up * (-9.81f * dt);
				body.velocity *= Mathf.Max(0, 1 - body.drag * dt);
				Vector3 p = t.position + body.velocity * dt;
				Collider own = body.collider;
				float bottom = own is SphereCollider s ? s.radius : 0;
				// Only what comes from above lands on the ground; what is below it keeps falling.
				if (p.y < bottom && t.position.y >= bottom - 0.01f)
				{
					p.y = bottom;
					if (body.velocity.y < 0)
						body.velocity.y = body.velocity.y < -1 ? -body.velocity.y * body.bounce : 0;
				}
				t.position = p;
				if (!Live(own))
					continue;
				float reach = own is SphereCollider sphere ? sphere.radius : 0;
				foreach (Collider other in colliders.Where(c => c.gameObject != body.gameObject))
				{
					bool inside = (other.Closest(own.worldCenter) - own.worldCenter).magnitude <= reach;
					bool skip = ignored.Contains((own, other)) || ignored.Contains((other, own));
					if (!inside || skip)
					{
						touching.Remove((own, other));
						continue;
					}
					if (!touching.Add((own, other)))
						continue;
					if (other.isTrigger)
					{
						// Only the trigger's object gets OnTriggerEnter in this stub, while Unity
						// sends it to both objects of the pair. This stub also never sends
						// OnTriggerStay or OnTriggerExit.
						Engine.Send(other.gameObject, "OnTriggerEnter", new object[] { own }, false);
						continue;
					}
					Rigidbody otherBody = other.rigidbody;
					Vector3 otherVelocity = otherBody ? otherBody.velocity : other is CharacterController cc ? cc.velocity : Vector3.zero;
					// Only the moving body's object gets OnCollisionEnter in this stub. Unity also
					// sends it to the other object and sends OnCollisionStay and OnCollisionExit,
					// which this stub never does.
					Engine.Send(body.gameObject, "OnCollisionEnter", new object[] { new Collision { gameObject = other.gameObject, relativeVelocity = body.velocity - otherVelocity } }, false);
				}
			}
		}

		internal static void Reset()
		{
			ignored.Clear();
			touching.Clear();
		}
	}
}
