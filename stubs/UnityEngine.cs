// Stand-in for the Unity engine (UnityEngine): objects and components, the messages Unity sends by name,
// a game clock for Invoke and coroutines, PlayerPrefs, Random, touch input, a camera and ray casts against
// colliders, and the rendering, sound and device parts the scripts set, kept as plain state.
// Engine is the host's side: it wakes the scene, runs frames and sends the app's messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {

		internal class Timer {
			public MonoBehaviour owner;
			public string name;
			public double at;
			public IEnumerator routine;
			public bool stopped;
		}

		public static bool loaded;
		public static double clock;
		public static double realtime;
		internal static List<Timer> timers = new List<Timer>();
		internal static List<Timer> running = new List<Timer>();

		public static void Load() {
			loaded = true;
			foreach (GameObject go in GameObject.all.ToList()) {
				if (go.activeInHierarchy) {
					go.Behaviours().ForEach(Wake);
				}
			}
		}

		public static void Frame(float deltaTime) {
			realtime += deltaTime;
			clock += deltaTime * Time.timeScale;
			Timer due;
			// Due Invoke calls and coroutine steps run before Start and Update, whereas Unity
			// resumes coroutines after Update.
			while ((due = timers.Where(t => t.at <= clock).OrderBy(t => t.at).FirstOrDefault()) != null) {
				timers.Remove(due);
				if (due.routine == null) {
					Send(due.owner, due.name);
				} else {
					Step(due);
				}
			}
			List<MonoBehaviour> active = ActiveBehaviours();
			// Start and Update reach every behaviour on an active object, even one whose enabled
			// is false, which Unity would skip.
			foreach (MonoBehaviour mb in active.Where(mb => !mb.started)) {
				mb.started = true;
				Send(mb, "Start");
			}
			foreach (MonoBehaviour mb in active.Where(mb => mb.gameObject.activeInHierarchy)) {
				Send(mb, "Update");
			}
		}

		public static void Broadcast(string message, params object[] args) {
			foreach (MonoBehaviour mb in ActiveBehaviours()) {
				Send(mb, message, args);
			}
		}

		static List<MonoBehaviour> ActiveBehaviours() {
			return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.Behaviours()).ToList();
		}

		/// <summary>
		/// Unloads the scene as the app's end does: OnDisable to every enabled behaviour, then nothing is left.
		/// </summary>
		public static void Clear() {
			Broadcast("OnDisable");
			GameObject.all.Clear();
			timers.Clear();
			loaded = false;
			Time.timeScale = 1;
			Physics.gravity = new Vector3(0, -9.81f, 0);
			Input.touches = new Touch[0];
		}

		internal static void Wake(MonoBehaviour mb) {
			if (!mb.awoken) {
				mb.awoken = true;
				Send(mb, "Awake");
			}
			Send(mb, "OnEnable");
		}

		internal static object Send(MonoBehaviour mb, string name, params object[] args) {
			MethodInfo method = mb.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (method == null || method.GetParameters().Length != args.Length) {
				return null;
			}
			// An exception from a script leaves Frame or Broadcast at once, where Unity logs it
			// and goes on with the other scripts.
			return method.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		internal static void Step(Timer routine) {
			running.Add(routine);
			bool more = routine.routine.MoveNext();
			running.Remove(routine);
			if (more && !routine.stopped) {
				WaitForSeconds wait = routine.routine.Current as WaitForSeconds;
				// A yield of anything but WaitForSeconds is due again at the current clock, so
				// Frame's loop resumes it within the same frame, where Unity waits for the next
				// one.
				routine.at = clock + (wait == null ? 0 : wait.seconds);
				timers.Add(routine);
			}
		}
	}

	public class GameObject {

		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public string name;
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf = true;
		public Transform transform;

		public GameObject(string name) {
			this.name = name;
			AddComponent(typeof(Transform));
			all.Add(this);
		}

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			if (component is Transform) {
				components.Remove(transform);
				transform = (Transform)component;
			}
			components.Add(component);
			if (Engine.loaded && activeInHierarchy && component is MonoBehaviour) {
				Engine.Wake((MonoBehaviour)component);
			}
			return component;
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}

		public Component GetComponent(Type type) {
			return components.FirstOrDefault(type.IsInstanceOfType);
		}

		internal List<MonoBehaviour> Behaviours() {
			return components.OfType<MonoBehaviour>().ToList();
		}

		IEnumerable<GameObject> Tree() {
			return new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));
		}

		public void SetActive(bool value) {
			if (activeSelf == value) {
				return;
			}
			List<GameObject> wasActive = Tree().Where(g => g.activeInHierarchy).ToList();
			activeSelf = value;
			if (!Engine.loaded) {
				return;
			}
			foreach (GameObject go in Tree().ToList()) {
				if (go.activeInHierarchy == wasActive.Contains(go)) {
					continue;
				}
				foreach (MonoBehaviour mb in go.Behaviours()) {
					if (go.activeInHierarchy) {
						Engine.Wake(mb);
					} else if (mb.awoken) {
						Engine.Send(mb, "OnDisable");
					}
				}
			}
		}

		public void SendMessage(string methodName, params object[] args) {
			foreach (MonoBehaviour mb in Behaviours()) {
				Engine.Send(mb, methodName, args);
			}
		}
	}

	public class Component {
		public GameObject gameObject;

		public Transform transform {
			get { return gameObject.transform; }
		}

		public string tag {
			get { return gameObject.tag; }
		}

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public void SendMessage(string methodName) {
			gameObject.SendMessage(methodName);
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;

		public void Invoke(string methodName, float time) {
			Engine.timers.Add(new Engine.Timer { owner = this, name = methodName, at = Engine.clock + time });
		}

		public void CancelInvoke(string methodName) {
			Engine.timers.RemoveAll(t => t.owner == this && t.routine == null && t.name == methodName);
		}

		public void StartCoroutine(string methodName) {
			Engine.Step(new Engine.Timer { owner = this, name = methodName, routine = (IEnumerator)Engine.Send(this, methodName) });
		}

		/// <summary>
		/// Ends every coroutine of this behaviour started under that name, the one calling it included.
		/// </summary>
		public void StopCoroutine(string methodName) {
			Predicate<Engine.Timer> match = t => t.owner == this && t.routine != null && t.name == methodName;
			Engine.running.FindAll(match).ForEach(t => t.stopped = true);
			Engine.timers.RemoveAll(match);
		}

		public static void print(object message) {
			Console.WriteLine(message);
		}
	}

	public class Transform : Component {
		internal List<Transform> children = new List<Transform>();
		/// <summary>
		/// Positions are kept per object; moving a parent does not move its children, unlike Unity.
		/// </summary>
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Transform parent;

		public void SetParent(Transform newParent) {
			if (parent != null) {
				parent.children.Remove(this);
			}
			parent = newParent;
			// A null parent throws here, where Unity detaches the transform.
			newParent.children.Add(this);
		}

		public Transform Find(string childName) {
			return children.FirstOrDefault(c => c.gameObject.name == childName);
		}
	}

	public class RectTransform : Transform {
	}

	public class WaitForSeconds {
		public float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public static class Time {
		public static float timeScale = 1;

		public static float realtimeSinceStartup {
			get { return (float)Engine.realtime; }
		}
	}

	/// <summary>
	/// Kept in memory for the whole process, so a relaunch in the host finds them again.
	/// </summary>
	public static class PlayerPrefs {
		static Dictionary<string, object> saved = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue) {
			return saved.TryGetValue(key, out object value) ? (int)value : defaultValue;
		}

		public static void SetInt(string key, int value) {
			saved[key] = value;
		}

		public static string GetString(string key, string defaultValue) {
			return saved.TryGetValue(key, out object value) ? (string)value : defaultValue;
		}

		public static void SetString(string key, string value) {
			saved[key] = value;
		}

		public static void DeleteKey(string key) {
			saved.Remove(key);
		}

		public static void DeleteAll() {
			saved.Clear();
		}
	}

	public static class Random {
		static System.Random random = new System.Random();

		public static void InitState(int seed) {
			random = new System.Random(seed);
		}

		public static int Range(int min, int max) {
			return random.Next(min, max);
		}

		public static float Range(float min, float max) {
			return min + (float)random.NextDouble() * (max - min);
		}
	}

	public enum TouchPhase { Began, Moved }

	public struct Touch {
		public Vector3 position;
		public TouchPhase phase;
		public int fingerId;
	}

	public static class Input {
		public static Touch[] touches = new Touch[0];

		public static int touchCount {
			get { return touches.Length; }
		}

		public static Touch GetTouch(int index) {
			return touches[index];
		}

		public static bool GetButton(string buttonName) {
			return buttonName == "Fire1" && touches.Length > 0;
		}
	}

	/// <summary>
	/// Sees an 800 x 600 screen, 50 pixels to a world unit, centred on the camera's position.
	/// </summary>
	public class Camera : Behaviour {
		public Color backgroundColor;

		public static Camera main {
			get { return GameObject.all.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(); }
		}

		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 eye = transform.position;
			return new Ray(new Vector3(eye.x + (position.x - 400) / 50, eye.y + (position.y - 300) / 50, eye.z), new Vector3(0, 0, 1));
		}
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		/// <summary>
		/// Each active collider on a layer of the mask is a plane at its transform's z; the nearest one is hit.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit();
			float nearest = float.MaxValue;
			foreach (GameObject go in GameObject.all) {
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0 || go.GetComponent<Collider>() == null) {
					continue;
				}
				float distance = (go.transform.position.z - ray.origin.z) / ray.direction.z;
				if (distance >= 0 && distance <= maxDistance && distance < nearest) {
					nearest = distance;
					hitInfo.point = ray.origin + ray.direction * distance;
				}
			}
			return nearest <= maxDistance;
		}
	}

	public struct Ray {
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit {
		public Vector3 point;
	}

	public class Collider : Component {
	}

	public class Collision {
		public GameObject gameObject;
	}

	public enum RigidbodyConstraints { None, FreezePositionZ }

	/// <summary>
	/// Keeps what is set and the last force and torque added; no flight is simulated.
	/// </summary>
	public class Rigidbody : Component {
		public Vector3 velocity;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		public Vector3 addedForce;
		public Vector3 addedTorque;

		public void AddForce(float x, float y, float z) {
			addedForce = new Vector3(x, y, z);
		}

		public void AddTorque(Vector3 torque) {
			addedTorque = torque;
		}
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero {
			get { return new Vector3(0, 0, 0); }
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator *(Vector3 a, float d) {
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator *(float d, Vector3 a) {
			return a * d;
		}

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
		}
	}

	public struct Quaternion {
		public float x;
		public float y;
		public float z;
		public float w;

		public static Quaternion identity {
			get { return new Quaternion { w = 1 }; }
		}
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white {
			get { return new Color(1, 1, 1, 1); }
		}

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.00}, {1:0.00}, {2:0.00}, {3:0.00})", r, g, b, a);
		}
	}

	public class Texture {
	}

	public class Material {
		public Color color;
		public Texture mainTexture;
	}

	public class MeshRenderer : Component {
		public Material material;
	}

	public class TrailRenderer : Component {
		public bool enabled = true;
		public float startWidth;
	}

	public class ParticleSystem : Component {
		public bool isPlaying;

		public void Play() {
			isPlaying = true;
		}

		public void Stop() {
			isPlaying = false;
		}

		/// <summary>
		/// Emits nothing, where Unity spawns the given number of particles.
		/// </summary>
		public void Emit(int count) {
		}
	}

	public class AudioSource : Behaviour {
		/// <summary>
		/// Does nothing, where Unity starts the clip.
		/// </summary>
		public void Play() {
		}
	}

	/// <summary>
	/// Remembers the state last played; nothing is animated.
	/// </summary>
	public class Animator : Behaviour {
		public string state;

		public void Play(string stateName) {
			state = stateName;
		}

		public void Play(string stateName, int layer, float normalizedTime) {
			state = stateName;
		}
	}

	public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, French }

	public enum RuntimePlatform { OSXPlayer, IPhonePlayer, LinuxPlayer }

	public static class Application {
		public static int targetFrameRate;

		public static RuntimePlatform platform {
			// Fixed at LinuxPlayer whatever machine runs it.
			get { return RuntimePlatform.LinuxPlayer; }
		}

		/// <summary>
		/// Read from LC_ALL, or LANG where it is not set.
		/// </summary>
		public static SystemLanguage systemLanguage {
			get {
				string locale = Environment.GetEnvironmentVariable("LC_ALL");
				if (string.IsNullOrEmpty(locale)) {
					locale = Environment.GetEnvironmentVariable("LANG") ?? "";
				}
				if (locale.StartsWith("fr")) {
					return SystemLanguage.French;
				} else if (locale.StartsWith("zh_CN") || locale.StartsWith("zh_SG")) {
					return SystemLanguage.ChineseSimplified;
				} else if (locale.StartsWith("zh_TW") || locale.StartsWith("zh_HK")) {
					return SystemLanguage.ChineseTraditional;
				} else if (locale.StartsWith("zh")) {
					return SystemLanguage.Chinese;
				}
				return SystemLanguage.English;
			}
		}

		public static void OpenURL(string url) {
			Console.WriteLine("opens " + url);
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	public static class Handheld {
		public static void Vibrate() {
			Console.WriteLine("the device vibrates");
		}
	}

	public static class SystemInfo {
		public static string deviceModel {
			// The host machine's name, not a device model as Unity reports.
			get { return Environment.MachineName; }
		}
	}

	/// <summary>
	/// Prints the request it would send; there is no network.
	/// </summary>
	public class WWW {
		public string url;

		public WWW(string url) {
			this.url = url;
			Console.WriteLine("requests " + url);
		}
	}
}

namespace UnityEngine.EventSystems {

	public class EventSystem {
		public static EventSystem current = new EventSystem();
		public bool pointerOverButton;

		public bool IsPointerOverGameObject(int pointerId) {
			// Ignores the pointer id and returns the flag the host sets, with no hit test against
			// UI objects.
			return pointerOverButton;
		}
	}
}

namespace UnityEngine.UI {

	public class Text : Behaviour {
		public string text = "";
	}

	public class Image : Behaviour {
		public Color color = Color.white;
		public float fillAmount = 1;
	}

	public class Slider : Behaviour {
		public float value;
		public float maxValue = 1;
	}

	public class Button : Behaviour {
	}
}
