// A stand-in for the Unity engine: the frame loop that Unity runs, and its box physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	// The host's part: it runs the frames and empties the scene.
	public static class Host {
		internal class Routine {
			public MonoBehaviour owner;
			public IEnumerator steps;
			public int frame;
			public float wake;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		static List<Routine> routines = new List<Routine>();
		public static int frame;

		public static void Clear() {
			objects.Clear();
			routines.Clear();
			Physics.touching.Clear();
			Physics.ignored.Clear();
			Input.axes.Clear();
			// The seed is fixed at 1 for every run, so the same random numbers repeat; Unity seeds
			// its generator differently each time.
			Random.r = new System.Random(1);
			frame = 0;
		}

		internal static IEnumerable<T> Live<T>() => objects.Where(o => o.InScene).SelectMany(o => o.components).OfType<T>();

		static List<MonoBehaviour> Scripts() => Live<MonoBehaviour>().Where(s => s.enabled).ToList();

		// One frame, in Unity's order.
		public static void Frame() {
			for(List<MonoBehaviour> fresh; (fresh = Scripts().Where(s => !s.started).ToList()).Count > 0; ) {
				foreach(MonoBehaviour s in fresh) {
					s.started = true;
					Send(s, "Start");
				}
			}
			foreach(MonoBehaviour s in Scripts())
				Send(s, "FixedUpdate");
			// Each frame here runs exactly one FixedUpdate and one physics step, whereas Unity may
			// run none or several per frame, depending on its fixed timestep.
			Physics.Step();
			foreach(MonoBehaviour s in Scripts())
				Send(s, "Update");
			foreach(Routine r in routines.ToList()) {
				if(r.owner == null)
					routines.Remove(r);
				else if(frame > r.frame && Time.time >= r.wake - 1e-4f) {
					routines.Remove(r);
					Resume(r);
				}
			}
			foreach(GameObject o in objects.Where(o => o.Doomed).ToList()) {
				o.dead = true;
				objects.Remove(o);
			}
			frame++;
		}

		internal static void Resume(Routine r) {
			if(Try(r.owner, "a coroutine", () => r.steps.MoveNext())) {
				r.frame = frame;
				r.wake = r.steps.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
				routines.Add(r);
			}
		}

		// Messages are found by name, public or private, as Unity finds them.
		internal static void Send(MonoBehaviour s, string message, params object[] args) {
			MethodInfo m = s.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(m != null)
				Try(s, message, () => m.Invoke(s, args) == null);
		}

		// An exception is printed with its object's name, and the frame goes on.
		static bool Try(Component c, string where, Func<bool> f) {
			try {
				return f();
			} catch(Exception e) {
				if(e is TargetInvocationException t)
					e = t.InnerException;
				Console.WriteLine($"{c.name}: {e.GetType().Name} in {where}: {e.Message}");
				return false;
			}
		}
	}

	public struct ContactPoint {
		public Vector3 normal;
	}

	public class Collision {
		public Collider collider;
		public ContactPoint[] contacts;
	}

	public struct RaycastHit {
		public Collider collider;
		public float distance;
		public Transform transform => collider.transform;
	}

	public static class Physics {
		internal static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();
		internal static HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

		public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) {
			if(ignore) {
				ignored.Add((a, b));
				ignored.Add((b, a));
			} else {
				ignored.Remove((a, b));
				ignored.Remove((b, a));
			}
		}

		/// <summary>
		/// A box here ignores its object's rotation and scale and stays axis-aligned about position
		/// plus center, unlike Unity's BoxCollider, which turns and scales with its transform.
		/// </summary>
		static Vector3 Center(BoxCollider c) => c.transform.position + c.center;
		static Vector3 Half(BoxCollider c) => c.size / 2;

		static Rigidbody Body(Transform t) => t is null ? null : t.GetComponent<Rigidbody>() ?? Body(t.parent);

		static Vector3 Overlap(BoxCollider a, BoxCollider b) {
			Vector3 d = Center(a) - Center(b), h = Half(a) + Half(b);
			return new Vector3(h.x - Math.Abs(d.x), h.y - Math.Abs(d.y), h.z - Math.Abs(d.z));
		}

		// The normal points from the other box into this one, along the axis of least overlap.
		static Collision Hit(BoxCollider self, BoxCollider other) {
			Vector3 o = Overlap(self, other), d = Center(self) - Center(other);
			Vector3 n = o.x <= o.y && o.x <= o.z ? new Vector3(Mathf.Sign(d.x), 0, 0)
				: o.z <= o.y ? new Vector3(0, 0, Mathf.Sign(d.z)) : new Vector3(0, Mathf.Sign(d.y), 0);
			return new Collision { collider = other, contacts = new[] { new ContactPoint { normal = n } } };
		}

		static void Tell(BoxCollider c, string message, Collision collision) {
			foreach(MonoBehaviour s in c.gameObject.components.OfType<MonoBehaviour>())
				Host.Send(s, message, collision);
		}

		// The moves asked for, then the contacts that began and ended.
		internal static void Step() {
			// Only MovePosition and MoveRotation move a body here; velocity, gravity and pushing
			// overlapping boxes apart are not simulated, unlike Unity's non-kinematic Rigidbody.
			foreach(Rigidbody rb in Host.Live<Rigidbody>().ToList()) {
				if(rb.movePosition.HasValue)
					rb.transform.position = rb.movePosition.Value;
				if(rb.moveRotation.HasValue)
					rb.transform.rotation = rb.moveRotation.Value;
				rb.movePosition = null;
				rb.moveRotation = null;
			}
			List<BoxCollider> boxes = Host.Live<BoxCollider>().Where(c => c.enabled).ToList();
			HashSet<(BoxCollider, BoxCollider)> now = new HashSet<(BoxCollider, BoxCollider)>();
			for(int i = 0; i < boxes.Count; i++) {
				for(int j = i + 1; j < boxes.Count; j++) {
					(BoxCollider, BoxCollider) pair = (boxes[i], boxes[j]);
					Rigidbody a = Body(boxes[i].transform), b = Body(boxes[j].transform);
					if((a is null && b is null) || ReferenceEquals(a, b))
						continue;
					Vector3 o = Overlap(boxes[i], boxes[j]);
					// An ignored pair keeps the contact state it had.
					if(ignored.Contains(pair) ? touching.Contains(pair) : o.x > 0 && o.y > 0 && o.z > 0)
						now.Add(pair);
				}
			}
			foreach((BoxCollider a, BoxCollider b) in now.Where(p => !touching.Contains(p)).ToList()) {
				Tell(a, "OnCollisionEnter", Hit(a, b));
				Tell(b, "OnCollisionEnter", Hit(b, a));
			}
			foreach((BoxCollider a, BoxCollider b) in touching.Where(p => !now.Contains(p)).ToList()) {
				if(a && a.enabled)
					Tell(a, "OnCollisionExit", new Collision { collider = b });
				if(b && b.enabled)
					Tell(b, "OnCollisionExit", new Collision { collider = a });
			}
			touching = now;
		}

		// The nearest box along the ray that does not hold its origin.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) {
			hit = default;
			foreach(BoxCollider c in Host.Live<BoxCollider>().Where(c => c.enabled)) {
				Vector3 lo = Center(c) - Half(c), hi = Center(c) + Half(c);
				float near = 0, far = float.PositiveInfinity;
				for(int i = 0; i < 3; i++) {
					float t1 = (lo[i] - origin[i]) / direction[i], t2 = (hi[i] - origin[i]) / direction[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				bool inside = Enumerable.Range(0, 3).All(i => lo[i] < origin[i] && origin[i] < hi[i]);
				if(!inside && near <= far && (hit.collider is null || near < hit.distance))
					hit = new RaycastHit { collider = c, distance = near };
			}
			return !(hit.collider is null);
		}
	}
}
