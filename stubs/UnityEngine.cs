// Stand-in for the Unity engine, which can't run here: only the members that the project and its
// example call, 2-D only (every rotation is about z). Engine, at the end, is the stand-in's own host
// part and no Unity name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;
		internal bool destroyed;

		static bool dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return dead(a) ? dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Clones a GameObject with its children and components; a field that points into the
		/// original's hierarchy points to the clone's counterpart.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			var map = new Dictionary<Object, Object>();
			GameObject g = clone((GameObject)original, null, map);
			foreach (Object c in map.Values)
				for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (f.GetValue(c) is Object o && map.ContainsKey(o))
							f.SetValue(c, map[o]);
			g.transform.position = position;
			g.transform.eulerAngles = rotation.eulerAngles;
			// In this stub, Awake runs on every cloned behaviour even when the clone is inactive.
			// Unity waits until the object is first active.
			foreach (MonoBehaviour b in map.Values.OfType<MonoBehaviour>())
				Engine.Call(b, "Awake");
			return g;
		}

		static GameObject clone(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			GameObject g = new GameObject(src.name) { tag = src.tag, active = src.active };
			map[src] = g;
			g.comps.Clear();
			foreach (Component c in src.comps) {
				Component copy = (Component)c.MemberwiseClone();
				copy.gameObject = g;
				g.comps.Add(copy);
				map[c] = copy;
			}
			g.transform.children = new List<Transform>();
			g.transform.setParent(parent);
			foreach (Transform child in src.transform.children)
				clone(child.gameObject, g.transform, map);
			return g;
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> comps = new List<Component>();
		internal bool active = true;
		public string tag = "Untagged";

		public GameObject(string name) {
			this.name = name;
			// In this stub every object gets a RectTransform. In Unity, a new GameObject gets a
			// plain Transform.
			comps.Add(new RectTransform { gameObject = this });
			all.Add(this);
		}

		public RectTransform transform { get { return (RectTransform)comps[0]; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		/// <summary>
		/// This stub only flips the flag. Unity also runs OnEnable or OnDisable.
		/// </summary>
		public void SetActive(bool value) { active = value; }

		public T AddComponent<T>() where T : Component, new() {
			T c = new T { gameObject = this };
			comps.Add(c);
			// In this stub, Awake runs at once even on an inactive object, and OnEnable never
			// runs. Unity does both when the object is active.
			Engine.Call(c, "Awake");
			return c;
		}

		public T GetComponent<T>() { return comps.OfType<T>().FirstOrDefault(); }

		/// <summary>
		/// In this stub, a tag that is not defined gives an empty array. Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return all.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public RectTransform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.Run(routine); }
	}

	public class Transform : Component {
		Transform up;
		internal List<Transform> children = new List<Transform>();
		float angle;
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent { get { return up; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		internal void setParent(Transform p) {
			up?.children.Remove(this);
			up = p;
			p?.children.Add(this);
		}

		/// <summary>Keeps the world position and angle, as Unity does by default.</summary>
		public void SetParent(Transform p) {
			Vector3 pos = position, euler = eulerAngles;
			setParent(p);
			position = pos;
			eulerAngles = euler;
		}

		static Vector3 turn(Vector3 v, float deg) {
			float c = Mathf.Cos(deg * Mathf.Deg2Rad), s = Mathf.Sin(deg * Mathf.Deg2Rad);
			return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
		}

		static float norm(float a) {
			a %= 360f;
			return a < 0 ? (a + 360f) % 360f : a;
		}

		float upAngle { get { return up == null ? 0 : up.eulerAngles.z; } }

		public Vector3 position {
			// This stub ignores the parent's localScale. Unity scales the local offset by it.
			get { return up == null ? localPosition : up.position + turn(localPosition, upAngle); }
			set { localPosition = up == null ? value : turn(value - up.position, -upAngle); }
		}

		public Vector3 localEulerAngles {
			get { return new Vector3(0, 0, angle); }
			set { angle = norm(value.z); }
		}

		public Vector3 eulerAngles {
			get { return new Vector3(0, 0, norm(angle + upAngle)); }
			set { angle = norm(value.z - upAngle); }
		}

		public Quaternion localRotation {
			get { return Quaternion.Euler(localEulerAngles); }
			set { localEulerAngles = value.eulerAngles; }
		}

		/// <summary>Turns by angle degrees about point; the sign of axis.z gives the direction.</summary>
		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			// In this stub only the sign of axis.z counts, and z = 0 gives no turn. Unity turns
			// about the whole axis.
			float a = angle * Math.Sign(axis.z);
			position = point + turn(position - point, a);
			this.angle = norm(this.angle + a);
		}
	}

	/// <summary>
	/// anchoredPosition is the offset from one anchor point of the parent's rect (pivot centred).
	/// </summary>
	public class RectTransform : Transform {
		public Vector2 sizeDelta;
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

		public Rect rect { get { return new Rect { width = sizeDelta.x, height = sizeDelta.y }; } }

		Vector2 anchor {
			get {
				Vector2 size = parent is RectTransform p ? p.sizeDelta : Vector2.zero;
				return new Vector2((anchorMin.x - 0.5f) * size.x, (anchorMin.y - 0.5f) * size.y);
			}
		}

		public Vector2 anchoredPosition {
			get { return (Vector2)localPosition - anchor; }
			set { localPosition = value + anchor; }
		}
	}

	public struct Rect {
		public float width, height;
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static float Distance(Vector2 a, Vector2 b) { return Vector3.Distance(a, b); }
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return Vector3.Lerp(a, b, t); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		static float dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static float Distance(Vector3 a, Vector3 b) { return (float)Math.Sqrt(dot(a - b, a - b)); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }

		/// <summary>The angle between two directions, in degrees.</summary>
		public static float Angle(Vector3 a, Vector3 b) {
			double d = Math.Sqrt(dot(a, a) * dot(b, b));
			return d == 0 ? 0 : (float)(Math.Acos(Math.Clamp(dot(a, b) / d, -1, 1)) * Mathf.Rad2Deg);
		}
	}

	public struct Quaternion {
		public Vector3 eulerAngles;
		public static Quaternion identity { get { return new Quaternion(); } }
		public static Quaternion Euler(Vector3 euler) { return new Quaternion { eulerAngles = euler }; }
	}

	public static class Mathf {
		public const float Deg2Rad = (float)(Math.PI / 180), Rad2Deg = (float)(180 / Math.PI);
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }

		/// <summary>The shortest turn from current to target, in (-180, 180].</summary>
		public static float DeltaAngle(float current, float target) {
			float d = (target - current) % 360f;
			if (d < 0)
				d += 360f;
			return d > 180f ? d - 360f : d;
		}
	}

	public static class Random {
		static System.Random random = new System.Random();
		public static void InitState(int seed) { random = new System.Random(seed); }
		/// <summary>max is exclusive.</summary>
		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public static class Time {
		public static float deltaTime;
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

	public static class Application {
		/// <summary>
		/// A settable field in this stub; in Unity, platform is read-only.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		/// <summary>
		/// This stub fixes the path to the working folder. Unity gives a folder per platform.
		/// </summary>
		public static string persistentDataPath = ".";
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// In this stub a routine that yields this resumes on the next frame, after that frame's
	/// Update. Unity resumes it at the end of the current frame.
	/// </summary>
	public class WaitForEndOfFrame { }

	public class Coroutine { }

	public class HideInInspectorAttribute : Attribute { }

	public class ParticleSystem : Component {
		public int emitted;
		public void Emit(int count) { emitted += count; }
	}

	public class Animator : Behaviour {
		public string state;
		public void Play(string stateName) { state = stateName; }
		/// <summary>
		/// This stub ignores layer and normalizedTime and keeps only the state name.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
	}

	public class Sprite : Object { }

	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public void Play() { Debug.Log("plays " + clip.name); }
	}

	public class Collider2D : Behaviour { }

	public class CircleCollider2D : Collider2D {
		public float radius;
	}

	/// <summary>
	/// The stand-in's host part (not a Unity name): runs the frames as the engine would.
	/// </summary>
	public static class Engine {
		class Routine {
			public IEnumerator it;
			public float wait;
			public int frame;
		}

		static List<Routine> routines = new List<Routine>();
		static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		static int frame;

		internal static void Call(object o, string method, params object[] args) {
			o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(o, args);
		}

		static List<T> active<T>() {
			return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<Behaviour>().Where(b => b.enabled).OfType<T>().ToList();
		}

		internal static Coroutine Run(IEnumerator it) {
			Routine r = new Routine { it = it };
			routines.Add(r);
			step(r);
			return new Coroutine();
		}

		static void step(Routine r) {
			r.frame = frame;
			if (r.it.MoveNext())
				r.wait = r.it.Current is WaitForSeconds w ? w.seconds : 0;
			else
				routines.Remove(r);
		}

		public static void Frame(float deltaTime) {
			Time.deltaTime = deltaTime;
			frame++;
			foreach (MonoBehaviour b in active<MonoBehaviour>())
				if (started.Add(b))
					Call(b, "Start");
			foreach (MonoBehaviour b in active<MonoBehaviour>())
				if (started.Contains(b))
					Call(b, "Update");

			var now = new HashSet<(Collider2D, Collider2D)>();
			List<CircleCollider2D> cs = active<CircleCollider2D>();
			for (int i = 0; i < cs.Count; i++)
				for (int j = i + 1; j < cs.Count; j++)
					if (Vector3.Distance(cs[i].transform.position, cs[j].transform.position) < cs[i].radius + cs[j].radius) {
						now.Add((cs[i], cs[j]));
						if (!touching.Contains((cs[i], cs[j]))) {
							trigger(cs[i], cs[j]);
							trigger(cs[j], cs[i]);
						}
					}
			touching = now;

			foreach (Routine r in routines.ToList())
				if (r.frame != frame && (r.wait -= deltaTime) <= 1e-4f)
					step(r);
		}

		static void trigger(Collider2D c, Collider2D other) {
			foreach (MonoBehaviour b in c.gameObject.comps.OfType<MonoBehaviour>().ToList())
				Call(b, "OnTriggerEnter2D", other);
		}

		/// <summary>Unloads the scene: every object is destroyed, every coroutine forgotten.</summary>
		public static void Clear() {
			foreach (GameObject g in GameObject.all) {
				foreach (Component c in g.comps) {
					if (c is MonoBehaviour)
						Call(c, "OnDisable");
					c.destroyed = true;
				}
				g.destroyed = true;
			}
			GameObject.all.Clear();
			routines.Clear();
			started.Clear();
			touching.Clear();
			frame = 0;
		}
	}
}
