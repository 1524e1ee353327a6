// Stand-in for Unity's engine (not Unity's code): plain physics on axis-aligned boxes.
// Casts, overlaps, rigidbody motion (gravity, forces, drag, push-out, friction on what it rests on) and trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}
		public Bounds bounds { get { return WorldBounds(); } }
		internal virtual Bounds WorldBounds() { return Physics.WorldBox(transform, Vector3.zero, Vector3.zero); }
		internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);
		internal override Bounds WorldBounds() { return Physics.WorldBox(transform, center, size); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		/// <summary>A sphere's box does not grow as it turns: the scaled radius round its centre.</summary>
		internal override Bounds WorldBounds()
		{
			Vector3 s = transform.lossyScale;
			float r = 2 * radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r));
		}
	}

	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float drag;
		public float angularDrag = 0.05f;
		public float mass = 1;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		public float maxAngularVelocity = 7;
		/// <summary>
		/// This is stored but never read by the step below, so the body is not interpolated; in
		/// Unity this setting smooths the drawn position between physics steps.
		/// </summary>
		public RigidbodyInterpolation interpolation;
		[NonSerialized] internal Vector3 force, torque;

		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		/// <summary>
		/// Impulse and VelocityChange change velocity at once, so velocity already shows them right
		/// after the call; Unity applies every mode at the next physics step.
		/// </summary>
		public void AddForce(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: force += f / mass; break;
				case ForceMode.Acceleration: force += f; break;
				case ForceMode.Impulse: velocity += f / mass; break;
				default: velocity += f; break;
			}
		}
		public void AddTorque(Vector3 t) { AddTorque(t, ForceMode.Force); }
		/// <summary>
		/// Force mode adds the torque unscaled, with no mass or inertia, so it acts like
		/// Acceleration; in Unity, Force mode takes the body's inertia into account.
		/// </summary>
		public void AddTorque(Vector3 t, ForceMode mode)
		{
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) torque += t; else angularVelocity += t;
		}
		/// <summary>
		/// The body does nothing here, because the step below never lets a body sleep.
		/// </summary>
		public void WakeUp() { }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
		public Transform transform { get { Rigidbody r = rigidbody; return r != null ? r.transform : collider?.transform; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~4;
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Reset() { touching.Clear(); gravity = new Vector3(0, -9.81f, 0); }

		internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
		{
			Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 c = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
				b.Encapsulate(t.TransformPoint(center + new Vector3(c.x * size.x, c.y * size.y, c.z * size.z)));
			}
			return b;
		}

		static List<Collider> All(int mask)
		{
			List<Collider> l = new List<Collider>();
			foreach (GameObject go in Engine.objects)
				if (!go.destroyed && ((1 << go.layer) & mask) != 0 && go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Collider col && col.Live) l.Add(col);
			return l;
		}

		static bool Inside(Bounds b, Vector3 p)
		{
			Vector3 min = b.min, max = b.max;
			return p.x > min.x && p.x < max.x && p.y > min.y && p.y < max.y && p.z > min.z && p.z < max.z;
		}

		/// <summary>Slab test: the distance along dir (normalised) at which the ray enters the box.</summary>
		static bool Enter(Bounds b, Vector3 o, Vector3 d, out float dist, out Vector3 normal)
		{
			float tmin = 0, tmax = float.PositiveInfinity;
			normal = Vector3.zero;
			Vector3 min = b.min, max = b.max;
			for (int a = 0; a < 3; a++)
			{
				float oa = a == 0 ? o.x : a == 1 ? o.y : o.z, da = a == 0 ? d.x : a == 1 ? d.y : d.z;
				float lo = a == 0 ? min.x : a == 1 ? min.y : min.z, hi = a == 0 ? max.x : a == 1 ? max.y : max.z;
				if (Math.Abs(da) < 1e-9f)
				{
					if (oa < lo || oa > hi) { dist = 0; return false; }
					continue;
				}
				float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
				float sign = -1;
				if (t1 > t2) { float tt = t1; t1 = t2; t2 = tt; sign = 1; }
				if (t1 > tmin)
				{
					tmin = t1;
					normal = new Vector3(a == 0 ? sign : 0, a == 1 ? sign : 0, a == 2 ? sign : 0);
				}
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) { dist = 0; return false; }
			}
			dist = tmin;
			return true;
		}

		static bool Cast(Vector3 origin, Vector3 dir, float radius, out RaycastHit hit, float distance, int mask)
		{
			hit = new RaycastHit();
			if (dir.sqrMagnitude == 0) return false;
			Vector3 d = dir.normalized;
			float best = float.PositiveInfinity;
			// Each collider is tested as its world axis-aligned box, grown by the radius for a
			// sphere cast, so spheres and turned boxes are hit where their box is; Unity tests the
			// real shape.
			foreach (Collider c in All(mask))
			{
				Bounds b = c.bounds;
				if (radius > 0) b.Expand(2 * radius);
				if (Inside(b, origin)) continue;
				if (!Enter(b, origin, d, out float dist, out Vector3 n) || dist > distance || dist >= best) continue;
				best = dist;
				hit.collider = c; hit.distance = dist; hit.normal = n; hit.point = origin + d * dist - n * radius;
			}
			return hit.collider != null;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction) { return Raycast(origin, direction, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { return Cast(origin, direction, 0, out RaycastHit h, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) { return Cast(origin, direction, 0, out hit, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) { return Cast(origin, direction, 0, out hit, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) { return Cast(origin, direction, 0, out hit, distance, layerMask); }
		public static bool Raycast(Ray ray) { return Raycast(ray.origin, ray.direction); }
		public static bool Raycast(Ray ray, float distance) { return Raycast(ray.origin, ray.direction, distance); }
		public static bool Raycast(Ray ray, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, distance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray.origin, ray.direction, out hit); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray.origin, ray.direction, out hit, distance); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hit, distance, layerMask); }

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			return Cast(origin, direction, radius, out hit, distance, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, DefaultRaycastLayers); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> l = new List<Collider>();
			// Distance is measured to each collider's world box rather than its true shape, unlike
			// Unity.
			foreach (Collider c in All(layerMask))
			{
				Bounds b = c.bounds;
				Vector3 min = b.min, max = b.max;
				Vector3 p = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
				if ((p - position).sqrMagnitude <= radius * radius) l.Add(c);
			}
			return l.ToArray();
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x < bmax.x && amax.x > bmin.x && amin.y < bmax.y && amax.y > bmin.y && amin.z < bmax.z && amax.z > bmin.z;
		}

		/// <summary>One fixed step: move the bodies, push them out of solid boxes, then send trigger messages.</summary>
		internal static void Step(float dt)
		{
			List<Collider> all = All(-1);
			foreach (Rigidbody r in (Rigidbody[])Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				if (r.isKinematic) { r.force = r.torque = Vector3.zero; continue; }
				Vector3 v = r.velocity + (r.force + (r.useGravity ? gravity : Vector3.zero)) * dt;
				v *= Math.Max(0, 1 - r.drag * dt);
				r.velocity = v;
				r.force = Vector3.zero;
				Vector3 w = (r.angularVelocity + r.torque * dt) * Math.Max(0, 1 - r.angularDrag * dt);
				r.torque = Vector3.zero;
				if (w.magnitude > r.maxAngularVelocity) w = w.normalized * r.maxAngularVelocity;
				r.angularVelocity = r.freezeRotation ? Vector3.zero : w;
				r.transform.position += v * dt;
				// Only the z part of the angular velocity turns the body; Unity rotates it about
				// all three axes.
				if (w.z != 0) r.transform.rotation = Quaternion.AngleAxis(w.z * dt * Mathf.Rad2Deg, new Vector3(0, 0, 1)) * r.transform.rotation;
				PushOut(r, all, dt);
			}
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<Bounds> boxes = all.ConvertAll(c => c.bounds);
			List<Rigidbody> bodies = all.ConvertAll(c => c.attachedRigidbody);
			for (int i = 0; i < all.Count; i++)
			{
				if (!all[i].isTrigger) continue;
				for (int j = 0; j < all.Count; j++)
				{
					if (j == i || (all[j].isTrigger && j < i)) continue;
					Rigidbody ra = bodies[i], rb = bodies[j];
					if ((ra == null && rb == null) || (ra != null && ra == rb)) continue;
					Collider a = all[i], b = all[j];
					if (Overlap(boxes[i], boxes[j])) now.Add(a.order < b.order ? (a, b) : (b, a));
				}
			}
			foreach (var p in now) Trigger(p, touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var p in touching)
				if (!now.Contains(p) && p.Item1.Live && p.Item2.Live) Trigger(p, "OnTriggerExit");
			touching = now;
		}

		static void Trigger((Collider, Collider) p, string message)
		{
			Tell(p.Item1, p.Item2, message);
			Tell(p.Item2, p.Item1, message);
		}
		static void Tell(Collider to, Collider other, string message)
		{
			if (!to.Live || !other.Live) return;
			Messages.Send(to.gameObject, message, other, true, SendMessageOptions.DontRequireReceiver);
			Rigidbody r = to.attachedRigidbody;
			if (r != null && r.gameObject != to.gameObject) Messages.Send(r.gameObject, message, other, true, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Pushes the body out along the shallower axis; resting on top of something, the default
		/// friction (0.6) slows its slide along it.</summary>
		static void PushOut(Rigidbody r, List<Collider> all, float dt)
		{
			bool resting = false;
			foreach (Collider own in r.GetComponentsInChildren<Collider>())
			{
				if (own.isTrigger || !own.Live || own.attachedRigidbody != r) continue;
				foreach (Collider other in all)
				{
					if (other.isTrigger || !other.Live || other.attachedRigidbody == r) continue;
					Bounds a = own.bounds, b = other.bounds;
					if (!Overlap(a, b)) continue;
					float right = b.max.x - a.min.x, left = a.max.x - b.min.x, up = b.max.y - a.min.y, down = a.max.y - b.min.y;
					float mx = Math.Min(right, left), my = Math.Min(up, down);
					Vector3 v = r.velocity;
					// Overlap is resolved only along x or y, and only this body moves, whatever
					// the masses; Unity separates along any direction and moves both bodies when
					// both are dynamic.
					if (my <= mx)
					{
						float dy = up < down ? up : -down;
						r.transform.position += new Vector3(0, dy, 0);
						if (v.y * dy < 0) v.y = 0;
						resting |= dy > 0;
					}
					else
					{
						float dx = right < left ? right : -left;
						r.transform.position += new Vector3(dx, 0, 0);
						if (v.x * dx < 0) v.x = 0;
					}
					r.velocity = v;
				}
			}
			// Only x is slowed and no physic material is read; Unity applies friction across the
			// whole contact surface.
			if (resting) r.velocity = new Vector3(Mathf.MoveTowards(r.velocity.x, 0, 0.6f * -gravity.y * dt), r.velocity.y, r.velocity.z);
		}
	}

	public sealed class Camera : Behaviour
	{
		/// <summary>
		/// This defaults to true and is ignored by the conversions below, which always project
		/// orthographically; a new Unity camera is perspective.
		/// </summary>
		public bool orthographic = true;
		public float orthographicSize = 5;
		public float nearClipPlane = 0.3f;
		public float depth;
		public int cullingMask = -1;
		public Rect rect = new Rect(0, 0, 1, 1);

		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}
		public static Camera[] allCameras { get { return (Camera[])FindObjectsOfType(typeof(Camera)); } }

		public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
		public float aspect { get { return pixelHeight == 0 ? 1 : (float)pixelWidth / pixelHeight; } }

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			float lx = (s.x / pixelWidth * 2 - 1) * orthographicSize * aspect;
			float ly = (s.y / pixelHeight * 2 - 1) * orthographicSize;
			Transform t = transform;
			return t.position + t.right * lx + t.up * ly + t.forward * s.z;
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Transform t = transform;
			Vector3 d = w - t.position;
			float lx = Vector3.Dot(d, t.right), ly = Vector3.Dot(d, t.up), lz = Vector3.Dot(d, t.forward);
			return new Vector3((lx / (orthographicSize * aspect) + 1) / 2 * pixelWidth, (ly / orthographicSize + 1) / 2 * pixelHeight, lz);
		}
		public Ray ScreenPointToRay(Vector3 s)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), transform.forward);
		}
	}
}
