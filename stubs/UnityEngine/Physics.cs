// Stand-in for the Unity engine's physics: box, sphere and character colliders, ray and sphere casts,
// CharacterController.Move against solid colliders, and OnTriggerEnter / OnCollisionEnter when a
// moving body (CharacterController or Rigidbody) starts to overlap another collider. No forces.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Collision without a physics engine: each collider reports its world shape as a box or as a
	/// sphere or capsule, and casts, CharacterController.Move and Physics.Step test those shapes
	/// against the colliders from Physics.All. Overlap samples box corners and centers and five
	/// points along a capsule, so grazing contacts can come out other than in Unity's exact tests.
	/// </summary>
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		internal bool active => enabled && !destroyed && gameObject.activeInHierarchy && !gameObject.isAsset;
		/// <summary>The shape in world space: a box (center, rotation, half size) or a capsule (two points and a radius).</summary>
		internal virtual bool Shape(out Vector3 a, out Vector3 b, out Quaternion rot, out float r) { a = b = transform.position; rot = Quaternion.identity; r = 0; return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		internal override bool Shape(out Vector3 a, out Vector3 b, out Quaternion rot, out float r)
		{
			// Unity's BoxCollider has a center offset; this one has none, so the box always sits
			// on the transform's position.
			a = transform.position;
			b = Vector3.Scale(size, transform.lossyScale) * 0.5f;
			b = new Vector3(Math.Abs(b.x), Math.Abs(b.y), Math.Abs(b.z));
			rot = transform.rotation; r = 0;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override bool Shape(out Vector3 a, out Vector3 b, out Quaternion rot, out float r)
		{
			a = b = transform.TransformPoint(center);
			Vector3 s = transform.lossyScale;
			r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			rot = Quaternion.identity;
			return false;
		}
	}

	/// <summary>A unit box scaled by the transform; a hit reports its mesh's texture coordinate.</summary>
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		internal override bool Shape(out Vector3 a, out Vector3 b, out Quaternion rot, out float r)
		{
			// Unity tests the mesh's own triangles; here sharedMesh only supplies the texture
			// coordinate, never the shape.
			a = transform.position; b = transform.lossyScale * 0.5f; b = new Vector3(Math.Abs(b.x), Math.Abs(b.y), Math.Abs(b.z));
			rot = transform.rotation; r = 0;
			return true;
		}
	}

	[Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float height { get; set; } = 2f;
		public float radius { get; set; } = 0.5f;
		public float slopeLimit { get; set; } = 45f;
		public float stepOffset { get; set; } = 0.3f;
		public bool isGrounded { get; private set; }
		public Vector3 velocity { get; private set; }

		internal override bool Shape(out Vector3 a, out Vector3 b, out Quaternion rot, out float r)
		{
			Vector3 c = transform.position + center;
			float h = Math.Max(0f, height * 0.5f - radius);
			a = c + Vector3.down * h; b = c + Vector3.up * h; r = radius; rot = Quaternion.identity;
			return false;
		}

		/// <summary>Moves along each axis in turn; an axis that would end inside a solid collider is
		/// held back (a step up to stepOffset is tried first for the sideways axes).</summary>
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 start = transform.position;
			CollisionFlags flags = CollisionFlags.None;
			// Unity sweeps the capsule along the whole motion and slides along what it hits; here
			// each axis jumps to its end and is only checked for overlap there, so a long enough
			// step can pass through a thin collider.
			foreach (int axis in new[] { 0, 2, 1 })
			{
				float d = axis == 0 ? motion.x : axis == 1 ? motion.y : motion.z;
				if (d == 0f) continue;
				Vector3 before = transform.position, step = axis == 0 ? new Vector3(d, 0, 0) : axis == 1 ? new Vector3(0, d, 0) : new Vector3(0, 0, d);
				transform.position = before + step;
				if (!Blocked()) continue;
				if (axis != 1)
				{
					transform.position = before + step + Vector3.up * stepOffset;
					if (!Blocked()) { Settle(stepOffset); continue; }
					flags |= CollisionFlags.Sides;
				}
				else flags |= d < 0 ? CollisionFlags.Below : CollisionFlags.Above;
				transform.position = before;
				if (axis == 1 && d < 0) Settle(-d);
			}
			isGrounded = (flags & CollisionFlags.Below) != 0;
			velocity = Time.deltaTime > 0 ? (transform.position - start) / Time.deltaTime : Vector3.zero;
			return flags;
		}

		// Lowers the controller onto what is below it, by at most the given distance.
		void Settle(float most)
		{
			const float step = 0.02f;
			for (float m = 0; m < most; m += step)
			{
				Vector3 p = transform.position;
				transform.position = p + Vector3.down * step;
				if (Blocked()) { transform.position = p; return; }
			}
		}

		bool Blocked() => Physics.All().Any(c => !c.isTrigger && !Physics.Under(c.transform, transform) && Physics.Overlap(this, c));
	}

	/// <summary>
	/// Unlike Unity, nothing here falls or takes forces and WakeUp does nothing; the component only
	/// marks a body for Physics.Step.
	/// </summary>
	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public void WakeUp() { }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
		public Vector3 point { get; set; }
		public Vector2 textureCoord { get; internal set; }
		public Transform transform => collider?.transform;
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Transform transform => collider.transform;
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);
		static readonly HashSet<(GameObject, Collider)> touching = new HashSet<(GameObject, Collider)>();

		internal static IEnumerable<Collider> All() =>
			Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.active).ToList();

		public static bool Raycast(Vector3 origin, Vector3 direction) => Raycast(origin, direction, out _, float.PositiveInfinity, DefaultRaycastLayers);
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) => Raycast(origin, direction, out _, distance, DefaultRaycastLayers);
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) => Raycast(origin, direction, out _, distance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) => Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) => Cast(new Ray(origin, direction), 0, out hitInfo, distance, layerMask);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) => Cast(ray, 0, out hitInfo, distance, DefaultRaycastLayers);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) => Cast(ray, 0, out hitInfo, distance, layerMask);
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance) => Hits(new Ray(origin, direction), 0, distance, DefaultRaycastLayers).ToArray();
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) => Cast(new Ray(origin, direction), radius, out hitInfo, distance, layerMask);
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance) => Cast(ray, radius, out hitInfo, distance, DefaultRaycastLayers);
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance, int layerMask) => Cast(ray, radius, out hitInfo, distance, layerMask);

		static bool Cast(Ray ray, float radius, out RaycastHit hit, float distance, int mask)
		{
			hit = Hits(ray, radius, distance, mask).OrderBy(h => h.distance).FirstOrDefault();
			return hit.collider != null;
		}

		static List<RaycastHit> Hits(Ray ray, float radius, float distance, int mask)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in All())
			{
				if (((1 << c.gameObject.layer) & mask) == 0) continue;
				float t;
				bool box = c.Shape(out Vector3 a, out Vector3 b, out Quaternion rot, out float r);
				if (box) t = RayBox(ray, a, b + Vector3.one * radius, rot);
				else
				{
					Vector3 mid = (a + b) * 0.5f;
					Vector3 half = new Vector3(r, (b - a).magnitude * 0.5f + r, r);
					// Unity casts against the rounded capsule; here its bounding box is used, so a
					// cast can hit beside the rounded ends.
					t = a == b ? RaySphere(ray, a, r + radius) : RayBox(ray, mid, half + Vector3.one * radius, Quaternion.identity);
				}
				// As in Unity, a cast does not hit a collider it starts inside (t == 0).
				if (t > 0 && t <= distance) hits.Add(new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t), textureCoord = (c as MeshCollider)?.sharedMesh?.uv ?? default });
			}
			return hits;
		}

		static float RayBox(Ray ray, Vector3 center, Vector3 half, Quaternion rot)
		{
			Quaternion inv = Quaternion.Inverse(rot);
			Vector3 o = inv.Rotate(ray.origin - center), d = inv.Rotate(ray.direction);
			float tmin = 0f, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z, hi = i == 0 ? half.x : i == 1 ? half.y : half.z;
				if (Math.Abs(di) < 1e-8f) { if (oi < -hi || oi > hi) return -1; continue; }
				float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
				if (tmin > tmax) return -1;
			}
			return tmin;
		}

		static float RaySphere(Ray ray, Vector3 c, float r)
		{
			Vector3 m = ray.origin - c;
			float b = Vector3.Dot(m, ray.direction), q = m.sqrMagnitude - r * r;
			if (q <= 0) return 0;
			float disc = b * b - q;
			if (b > 0 || disc < 0) return -1;
			return -b - (float)Math.Sqrt(disc);
		}

		/// <summary>Whether two colliders' shapes overlap.</summary>
		internal static bool Overlap(Collider x, Collider y)
		{
			bool bx = x.Shape(out Vector3 xa, out Vector3 xb, out Quaternion xr, out float xrad);
			bool by = y.Shape(out Vector3 ya, out Vector3 yb, out Quaternion yr, out float yrad);
			if (bx && by)
			{
				Quaternion inv = Quaternion.Inverse(yr);
				foreach (Vector3 p in Corners(xa, xb, xr).Append(xa))
				{
					Vector3 l = inv.Rotate(p - ya);
					if (Math.Abs(l.x) < yb.x && Math.Abs(l.y) < yb.y && Math.Abs(l.z) < yb.z) return true;
				}
				return Corners(ya, yb, yr).Append(ya).Any(p => { Vector3 l = Quaternion.Inverse(xr).Rotate(p - xa); return Math.Abs(l.x) < xb.x && Math.Abs(l.y) < xb.y && Math.Abs(l.z) < xb.z; });
			}
			if (bx) return Overlap(y, x);
			for (int i = 0; i <= 4; i++)
			{
				Vector3 p = Vector3.Lerp(xa, xb, i / 4f);
				if (by)
				{
					Vector3 l = Quaternion.Inverse(yr).Rotate(p - ya);
					Vector3 q = new Vector3(Mathf.Clamp(l.x, -yb.x, yb.x), Mathf.Clamp(l.y, -yb.y, yb.y), Mathf.Clamp(l.z, -yb.z, yb.z));
					if ((l - q).sqrMagnitude < xrad * xrad) return true;
				}
				else for (int j = 0; j <= 4; j++)
						if (Vector3.Distance(p, Vector3.Lerp(ya, yb, j / 4f)) < xrad + yrad) return true;
			}
			return false;
		}

		static IEnumerable<Vector3> Corners(Vector3 c, Vector3 h, Quaternion r)
		{
			for (int i = 0; i < 8; i++)
				yield return c + r.Rotate(new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)) * 0.999f;
		}

		/// <summary>Sends OnTriggerEnter / OnCollisionEnter for pairs that began to overlap this frame.</summary>
		internal static void Step()
		{
			// Unity also sends Stay and Exit messages and, for a CharacterController,
			// OnControllerColliderHit rather than OnCollisionEnter; here only Enter messages are
			// sent, OnCollisionEnter included for controllers.
			List<Collider> all = All().ToList();
			var now = new HashSet<(GameObject, Collider)>();
			foreach (Collider mover in all)
			{
				GameObject body = Body(mover);
				if (body == null) continue;
				foreach (Collider other in all)
				{
					if (Under(other.transform, body.transform) || !Overlap(mover, other)) continue;
					if (!now.Add((body, other)) || touching.Contains((body, other))) continue;
					bool trigger = mover.isTrigger || other.isTrigger;
					Send(body, other, trigger);
					GameObject otherBody = Body(other) ?? other.gameObject;
					if (!touching.Contains((otherBody, mover)) && now.Add((otherBody, mover))) Send(otherBody, mover, trigger);
				}
			}
			touching.Clear();
			touching.UnionWith(now);
		}

		static void Send(GameObject to, Collider other, bool trigger)
		{
			if (trigger) Engine.Broadcast(to, "OnTriggerEnter", other);
			else Engine.Broadcast(to, "OnCollisionEnter", new Collision { collider = other });
		}

		internal static bool Under(Transform t, Transform p)
		{
			for (; t != null; t = t.parent) if (t == p) return true;
			return false;
		}

		static GameObject Body(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
				if (t.gameObject.GetComponent(typeof(CharacterController)) != null || t.gameObject.GetComponent(typeof(Rigidbody)) != null) return t.gameObject;
			return null;
		}
	}
}
