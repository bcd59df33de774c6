// A stand-in for the Unity engine: its objects and components, as the game's scripts call them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class Object {
		public virtual string name { get; set; }

		internal virtual bool Dead => false;

		// As in Unity, an object that has left the scene counts as null.
		public static bool operator ==(Object a, Object b) {
			bool aNull = a is null || a.Dead, bNull = b is null || b.Dead;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object o) => !(o is null) && !o.Dead;

		public static T FindObjectOfType<T>() => Host.Live<T>().FirstOrDefault();

		// It leaves the scene, with its children, at the end of the frame.
		public static void Destroy(GameObject obj) => obj.destroying = true;

		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
			GameObject copy = Copy(original, null);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		static GameObject Copy(GameObject original, Transform parent) {
			GameObject copy = new GameObject(parent is null ? original.name + "(Clone)" : original.name) { tag = original.tag };
			copy.transform.parent = parent;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			foreach(Component c in original.components.Where(c => !(c is Transform)))
				copy.Add((Component)c.MemberwiseClone());
			foreach(Transform child in original.transform.children)
				Copy(child.gameObject, copy.transform);
			return copy;
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool destroying, dead;
		public string tag = "Untagged";
		public readonly Transform transform;

		// The host's part: a template (a prefab) is outside the scene, with its children, and only copied.
		public bool template;

		public GameObject(string name) {
			this.name = name;
			transform = Add(new Transform());
			Host.objects.Add(this);
		}

		internal override bool Dead => dead;
		internal bool InScene => !dead && !Root.template;
		GameObject Root => transform.parent is null ? this : transform.parent.gameObject.Root;
		internal bool Doomed => destroying || transform.parent?.gameObject.Doomed == true;

		internal T Add<T>(T c) where T : Component {
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component, new() => Add(new T());
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public bool CompareTag(string t) => tag == t;
		public static GameObject FindGameObjectWithTag(string t) => Host.objects.FirstOrDefault(o => o.InScene && o.tag == t);
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		internal override bool Dead => gameObject.dead;

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public bool CompareTag(string t) => gameObject.CompareTag(t);

		// Both look at the object itself first, then down its children.
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => Tree(transform).SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
		static IEnumerable<Transform> Tree(Transform t) => t.children.SelectMany(Tree).Prepend(t);
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		// It runs at once up to its first yield.
		public void StartCoroutine(IEnumerator routine) => Host.Resume(new Host.Routine { owner = this, steps = routine });
	}

	public class Transform : Component {
		Transform p;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		// As in Unity, a new parent keeps the world position and rotation.
		public Transform parent {
			get => p;
			set {
				Vector3 wp = position;
				Quaternion wr = rotation;
				p?.children.Remove(this);
				p = value;
				p?.children.Add(this);
				position = wp;
				rotation = wr;
			}
		}

		public Vector3 position {
			get => p is null ? localPosition : p.TransformPoint(localPosition);
			set => localPosition = p is null ? value : Quaternion.Inverse(p.rotation) * (value - p.position);
		}

		public Quaternion rotation {
			get => p is null ? localRotation : p.rotation * localRotation;
			set => localRotation = p is null ? value : Quaternion.Inverse(p.rotation) * value;
		}

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 TransformPoint(Vector3 v) => position + rotation * v;
		public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position, Vector3.up);
	}

	public class Rigidbody : Component {
		public RigidbodyConstraints constraints;
		public Vector3 velocity, angularVelocity;
		internal Vector3? movePosition;
		internal Quaternion? moveRotation;

		// Both are applied in the next physics step; the last call before it wins.
		public void MovePosition(Vector3 position) => movePosition = position;
		public void MoveRotation(Quaternion rotation) => moveRotation = rotation;
		public void ResetInertiaTensor() { }
	}

	public class Collider : Behaviour { }

	// An axis-aligned box about its object's position.
	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one, center;
	}

	// Art is a blank placeholder: a renderer is only its flag.
	public class Renderer : Behaviour { }

	public class ParticleSystem : Component {
		public bool isPlaying;
		public void Play() => isPlaying = true;
	}

	// Sound is a blank placeholder: a source keeps the clips it played, for the host to print.
	public class AudioSource : Component {
		public List<AudioClip> played = new List<AudioClip>();
		public void PlayOneShot(AudioClip clip) => played.Add(clip);
	}

	public class AudioClip : Object { }

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}
}

namespace UnityEngine.UI {
	public class Image : Behaviour {
		public float fillAmount = 1;
	}
}
