// Stand-in for the Unity engine: only the members that the game and its host call; pixels are done on the CPU.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using StbImageSharp;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		internal Object Copy () { return (Object)MemberwiseClone (); }

		public static bool operator == (Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull == bNull : ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return o != null; }
		/// <summary>
		/// Only GameObjects can be cloned here, and a component argument throws
		/// InvalidCastException; Unity clones the component's whole object and returns the copy's
		/// component.
		/// </summary>
		public static T Instantiate<T> (T original) where T : Object { return (T)(Object)((GameObject)(Object)original).Clone (); }
		/// <summary>
		/// Only GameObjects and Textures are ever removed when their time comes, so a destroyed
		/// component stays; Unity removes the component from its object.
		/// </summary>
		public static void Destroy (Object obj, float t = 0) { Host.doomed.Add ((obj, Time.time + t)); }
		/// <summary>
		/// A component argument throws InvalidCastException here, whereas Unity keeps that
		/// component's GameObject.
		/// </summary>
		public static void DontDestroyOnLoad (Object target) { ((GameObject)target).keep = true; }
	}

	public class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject> ();
		internal bool keep, asset;
		public Transform transform;
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy { get { return activeSelf && !asset && (!transform.parent || transform.parent.gameObject.activeInHierarchy); } }

		public GameObject (string name = "GameObject", params Type[] components)
		{
			this.name = name;
			all.Add (this);
			// Only the first listed type is added, and it becomes the transform; Unity adds a
			// Transform plus every listed component.
			transform = (Transform)AddComponent (components.Length > 0 ? components [0] : typeof (Transform));
		}

		public static GameObject Find (string name) { return all.FirstOrDefault (g => g.name == name && g.activeInHierarchy); }
		public void SetActive (bool value) { activeSelf = value; Host.Refresh (); }
		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }

		public Component AddComponent (Type type)
		{
			var c = (Component)Activator.CreateInstance (type);
			c.gameObject = this;
			Component.all.Add (c);
			Host.Refresh ();
			return c;
		}

		internal IEnumerable<T> Components<T> () { return Component.all.Where (c => c.gameObject == this).OfType<T> (); }
		public T GetComponent<T> () { return Components<T> ().FirstOrDefault (); }
		internal IEnumerable<GameObject> Tree () { return new [] { this }.Concat (all.Where (g => g.transform.parent == transform).ToList ().SelectMany (g => g.Tree ())); }

		internal GameObject Clone ()
		{
			var map = new Dictionary<Object, Object> ();
			foreach (var g in Tree ())
				map [g] = g.Copy ();
			foreach (var c in Component.all.Where (c => map.ContainsKey (c.gameObject)).ToList ())
				map [c] = c.Copy ();
			foreach (var o in map.Values) {
				for (var t = o.GetType (); t != typeof (Object); t = t.BaseType)
					foreach (var f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						var v = f.GetValue (o);
						if (v is Object k && map.ContainsKey (k))
							f.SetValue (o, map [k]);
						else if (v is Events.UnityEventBase e)
							f.SetValue (o, e.Copy ());
					}
				if (o is GameObject g) {
					g.keep = g.asset = false;
					all.Add (g);
				} else
					Component.all.Add ((Component)o);
				if (o is MonoBehaviour m)
					m.awoken = m.live = m.started = false;
			}
			var root = (GameObject)map [this];
			root.name += "(Clone)";
			root.transform.parent = null;
			Host.Refresh ();
			return root;
		}
	}

	public class Component : Object
	{
		internal static List<Component> all = new List<Component> ();
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T> () { return gameObject.GetComponent<T> (); }
		public T GetComponentInChildren<T> () { return GetComponentsInChildren<T> ().FirstOrDefault (); }
		public T[] GetComponentsInChildren<T> () { return gameObject.Tree ().Where (g => g.activeInHierarchy).SelectMany (g => g.Components<T> ()).ToArray (); }

		public void SendMessageUpwards (string methodName)
		{
			for (var t = transform; t; t = t.parent)
				foreach (var m in t.gameObject.Components<MonoBehaviour> ().ToList ())
					m.Call (methodName);
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled { get { return _enabled; } set { _enabled = value; Host.Refresh (); } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, live, started;

		internal void Call (string method) { GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, null); }
		public static void print (object message) { Debug.Log (message); }
		public void Invoke (string methodName, float time) { Host.invokes.Add ((this, methodName, Time.time + time)); }
		public void CancelInvoke (string methodName) { Host.invokes.RemoveAll (i => i.owner == this && i.name == methodName); }

		public Coroutine StartCoroutine (IEnumerator routine)
		{
			var c = new Coroutine { routine = routine, owner = this };
			Host.routines.Add (c);
			c.Next ();
			return c;
		}
	}

	public class Transform : Component
	{
		/// <summary>
		/// A plain property: reparenting keeps localPosition, so the world position changes,
		/// whereas Unity's parent setter keeps the world position.
		/// </summary>
		public Transform parent { get; set; }
		public Vector3 localPosition, localScale = Vector3.one, localEulerAngles;
		public Vector3 position { get { return parent ? parent.TransformPoint (localPosition) : localPosition; } set { localPosition = parent ? parent.InverseTransformPoint (value) : value; } }

		public Transform Find (string n) { return GameObject.all.FirstOrDefault (g => g.transform.parent == this && g.name == n)?.transform; }

		/// <summary>
		/// Rotation is ignored here, unlike Unity, which also applies the rotation.
		/// </summary>
		public Vector3 TransformPoint (Vector3 p)
		{
			p = localPosition + new Vector3 (p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
			return parent ? parent.TransformPoint (p) : p;
		}

		public Vector3 InverseTransformPoint (Vector3 p)
		{
			p = (parent ? parent.InverseTransformPoint (p) : p) - localPosition;
			return new Vector3 (p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = value; } }
	}

	// The host's part: scene builders, registered assets, the mouse and the frame loop.
	public static class Host
	{
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		internal static int frame;
		internal static bool pressed;
		internal static List<(string scene, AsyncOperation op)> loads = new List<(string, AsyncOperation)> ();
		internal static List<(Object obj, float time)> doomed = new List<(Object, float)> ();
		internal static List<(MonoBehaviour owner, string name, float time)> invokes = new List<(MonoBehaviour, string, float)> ();
		internal static List<Coroutine> routines = new List<Coroutine> ();
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object> ();

		public static void Asset (string path, GameObject prefab)
		{
			prefab.asset = true;
			assets [path] = prefab;
		}

		public static void Mouse (float x, float y, bool down)
		{
			Input.mousePosition = new Vector3 (x, y);
			pressed = down;
		}

		internal static void Refresh ()
		{
			foreach (var m in Component.all.OfType<MonoBehaviour> ().ToList ()) {
				bool on = !m.destroyed && m.gameObject.activeInHierarchy;
				if (on && !m.awoken) {
					m.awoken = true;
					m.Call ("Awake");
				}
				on &= m.enabled;
				if (on != m.live) {
					m.live = on;
					m.Call (on ? "OnEnable" : "OnDisable");
				}
			}
		}

		internal static void Kill (GameObject root)
		{
			var gs = root.Tree ().ToList ();
			var cs = Component.all.Where (c => gs.Contains (c.gameObject)).ToList ();
			foreach (var o in gs.Concat<Object> (cs))
				o.destroyed = true;
			Refresh ();
			foreach (var m in cs.OfType<MonoBehaviour> ().Where (m => m.awoken))
				m.Call ("OnDestroy");
			GameObject.all.RemoveAll (gs.Contains);
			Component.all.RemoveAll (cs.Contains);
		}

		static void Routines (bool endOfFrame)
		{
			// Coroutines stop only when their owner is destroyed; in Unity, deactivating the
			// owner's GameObject also stops them.
			foreach (var c in routines.ToList ())
				if (!c.done && c.owner && c.Ready (endOfFrame))
					c.Next ();
			routines.RemoveAll (c => c.done || !c.owner);
		}

		public static void Run (int frames)
		{
			for (int n = 0; n < frames; n++) {
				frame++;
				Input.was = Input.held;
				Input.held = pressed;
				foreach (var load in loads.ToList ()) {
					loads.Remove (load);
					foreach (var g in GameObject.all.Where (g => !g.keep && !g.transform.parent).ToList ())
						Kill (g);
					Debug.Log ("scene " + load.scene);
					if (scenes.TryGetValue (load.scene, out var build))
						build ();
					load.op.isDone = true;
					load.op.progress = 1;
				}
				var live = Component.all.OfType<MonoBehaviour> ().Where (m => m.live).ToList ();
				foreach (var m in live.Where (m => m.live && !m.started)) {
					m.started = true;
					m.Call ("Start");
				}
				foreach (var m in live.Where (m => m.live))
					m.Call ("Update");
				foreach (var i in invokes.Where (i => i.time <= Time.time).ToList ()) {
					invokes.Remove (i);
					if (i.owner)
						i.owner.Call (i.name);
				}
				Routines (false);
				DG.Tweening.DOTween.Update (Time.deltaTime);
				Routines (true);
				foreach (var d in doomed.Where (d => d.time <= Time.time).ToList ()) {
					doomed.Remove (d);
					if (d.obj is GameObject g && g)
						Kill (g);
					else if (d.obj is Texture t && Texture.live.Remove (t))
						t.destroyed = true;
				}
			}
		}
	}

	public class YieldInstruction { }
	public class WaitForEndOfFrame : YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone;
		public float progress;
	}

	public class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		object wait;
		int frame;
		float until;

		internal bool Ready (bool endOfFrame)
		{
			if (wait is WaitForEndOfFrame || endOfFrame)
				return wait is WaitForEndOfFrame && endOfFrame;
			switch (wait) {
			case WaitForSeconds _: return Time.time >= until;
			case Coroutine c: return c.done;
			case CustomYieldInstruction c: return !c.keepWaiting;
			case AsyncOperation o: return o.isDone;
			default: return Host.frame > frame;
			}
		}

		internal void Next ()
		{
			if (!routine.MoveNext ()) {
				done = true;
				return;
			}
			wait = routine.Current;
			frame = Host.frame;
			if (wait is WaitForSeconds w)
				until = Time.time + w.seconds;
		}
	}

	public static class Time
	{
		public static float time { get { return Host.frame * deltaTime; } }
		/// <summary>
		/// A fixed 0.02 s step, so Time.time is frames × 0.02 whatever the real time; in Unity,
		/// deltaTime varies from frame to frame.
		/// </summary>
		public static float deltaTime { get { return .02f; } }
		/// <summary>
		/// Game time, not the wall-clock time Unity gives.
		/// </summary>
		public static float realtimeSinceStartup { get { return time; } }
	}

	public static class Input
	{
		internal static bool held, was;
		public static Vector3 mousePosition;
		/// <summary>
		/// The button argument is ignored: every button reads the one pressed state that the host
		/// sets.
		/// </summary>
		public static bool GetMouseButtonDown (int button) { return held && !was; }
		public static bool GetMouseButtonUp (int button) { return was && !held; }
		public static bool GetMouseButton (int button) { return held; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed fields, whereas Unity reports the real screen size.
		/// </summary>
		public static int width = 640, height = 480;
	}

	public static class Debug
	{
		public static void Log (object message) { Console.WriteLine (message); }
	}

	public static class Random
	{
		static System.Random random = new System.Random ();
		public static int Range (int min, int max) { return random.Next (min, max); }
	}

	public static class Mathf
	{
		public static int FloorToInt (float f) { return (int)Math.Floor (f); }
		public static int RoundToInt (float f) { return (int)Math.Round (f); }
		public static float Min (float a, float b) { return Math.Min (a, b); }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public static Vector3 zero = new Vector3 (0, 0), one = new Vector3 (1, 1, 1);
		public Vector3 (float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
		public float magnitude { get { return MathF.Sqrt (x * x + y * y + z * z); } }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public override string ToString () { return $"({x:F2}, {y:F2}, {z:F2})"; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public static Color green = new Color (0, 1, 0), white = new Color (1, 1, 1);
		public Color (float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color Lerp (Color p, Color q, float t) { return new Color (p.r + (q.r - p.r) * t, p.g + (q.g - p.g) * t, p.b + (q.b - p.b) * t, p.a + (q.a - p.a) * t); }
		static byte Byte (float f) { return (byte)MathF.Round (Math.Clamp (f, 0, 1) * 255); }
		public static implicit operator Color32 (Color c) { return new Color32 (Byte (c.r), Byte (c.g), Byte (c.b), Byte (c.a)); }
		public static implicit operator Color (Color32 c) { return new Color (c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32 (byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Transform transform;
	}

	public class RangeAttribute : Attribute { public RangeAttribute (float min, float max) { } }
	public class SerializeField : Attribute { }
	public class RequireComponent : Attribute { public RequireComponent (Type type) { } }

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		/// <summary>
		/// The first active camera, whereas Unity picks the enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return Component.all.OfType<Camera> ().FirstOrDefault (c => c.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Treats every camera as orthographic and unrotated; Unity also handles perspective and
		/// rotation.
		/// </summary>
		public Vector3 ScreenToWorldPoint (Vector3 p)
		{
			float unit = orthographicSize * 2 / Screen.height;
			return transform.position + new Vector3 ((p.x - Screen.width / 2f) * unit, (p.y - Screen.height / 2f) * unit, p.z);
		}

		public Ray ScreenPointToRay (Vector3 p) { return new Ray (ScreenToWorldPoint (p), new Vector3 (0, 0, 1)); }
	}

	public class BoxCollider : Component
	{
		public Vector3 size = Vector3.one;
	}

	public static class Physics
	{
		// The nearest box along the view whose rectangle holds the ray.
		public static bool Raycast (Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit ();
			float best = float.MaxValue;
			foreach (var c in Component.all.OfType<BoxCollider> ().Where (c => c.gameObject.activeInHierarchy)) {
				Vector3 p = c.transform.position, a = c.transform.TransformPoint (c.size * -.5f), b = c.transform.TransformPoint (c.size * .5f), o = ray.origin;
				// Tests only unrotated BoxColliders along a +z ray from the camera; the hit point
				// sits at the box's centre depth, not on its front face as in Unity.
				if (p.z >= o.z && p.z - o.z < best && (o.x - a.x) * (o.x - b.x) <= 0 && (o.y - a.y) * (o.y - b.y) <= 0) {
					best = p.z - o.z;
					hit.point = new Vector3 (o.x, o.y, p.z);
					hit.transform = c.transform;
				}
			}
			return hit.transform;
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, LinuxPlayer = 13 }

	public static class Application
	{
		/// <summary>
		/// Always LinuxPlayer, whatever the machine.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string streamingAssetsPath { get { return Path.Combine (AppContext.BaseDirectory, "StreamingAssets"); } }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs = new Dictionary<string, string> ();
		public static int GetInt (string key, int defaultValue = 0) { return prefs.TryGetValue (key, out var v) && int.TryParse (v, out var i) ? i : defaultValue; }
		public static void SetInt (string key, int value) { prefs [key] = value.ToString (); }
		public static string GetString (string key, string defaultValue = "") { return prefs.TryGetValue (key, out var v) ? v : defaultValue; }
		public static void SetString (string key, string value) { prefs [key] = value; }
		/// <summary>
		/// Does nothing here: preferences live in memory for this run only, whereas Unity writes
		/// them to disk.
		/// </summary>
		public static void Save () { }
		public static void DeleteAll () { prefs.Clear (); }
	}

	public static class Resources
	{
		/// <summary>
		/// Gives registered assets, a fresh empty AudioClip for any Sound/ path, and null
		/// otherwise; Unity loads from Resources folders instead.
		/// </summary>
		public static Object Load (string path) { return Host.assets.TryGetValue (path, out var o) ? o : path.StartsWith ("Sound/") ? new AudioClip { name = path } : null; }
		public static void UnloadUnusedAssets () { }
		public static T[] FindObjectsOfTypeAll<T> () { return GameObject.all.Concat<Object> (Component.all).OfType<T> ().ToArray (); }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		/// <summary>
		/// Only logs the clip's name: nothing is played and volumeScale is ignored, unlike Unity.
		/// </summary>
		public void PlayOneShot (AudioClip clip, float volumeScale = 1) { Debug.Log ("sound " + clip.name); }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class Animator : Behaviour
	{
		/// <summary>
		/// Only logs the trigger; unlike Unity, no animation state changes.
		/// </summary>
		public void SetTrigger (string name) { Debug.Log (gameObject.name + " animator trigger " + name); }
	}

	public class ParticleSystem : Component
	{
		float end;
		public bool isPlaying { get { return Time.time < end; } }
		/// <summary>
		/// Plays for exactly one second of game time, whatever the system's settings.
		/// </summary>
		public void Play () { end = Time.time + 1; }
	}

	public class Canvas : Behaviour { }

	public class CanvasGroup : Component
	{
		public float alpha = 1;
	}

	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
	public enum RenderTextureFormat { ARGB32 }
	public enum TextureWrapMode { Clamp = 1 }

	public class Texture : Object
	{
		internal static HashSet<Texture> live = new HashSet<Texture> ();
		internal Color32[] pixels;
		public int width, height;
		public TextureWrapMode wrapMode;

		internal Texture (int width, int height, byte fill)
		{
			this.width = width;
			this.height = height;
			live.Add (this);
			pixels = Enumerable.Repeat (new Color32 (fill, fill, fill, fill), width * height).ToArray ();
		}

		public Color GetPixel (int x, int y) { return pixels [Math.Clamp (y, 0, height - 1) * width + Math.Clamp (x, 0, width - 1)]; }

		public Color GetPixelBilinear (float u, float v)
		{
			float x = u * width - .5f, y = v * height - .5f;
			int i = (int)MathF.Floor (x), j = (int)MathF.Floor (y);
			return Color.Lerp (Color.Lerp (GetPixel (i, j), GetPixel (i + 1, j), x - i), Color.Lerp (GetPixel (i, j + 1), GetPixel (i + 1, j + 1), x - i), y - j);
		}
	}

	public class Texture2D : Texture
	{
		public TextureFormat format;

		public Texture2D (int width, int height, TextureFormat textureFormat = TextureFormat.RGBA32, bool mipChain = true) : base (width, height, 255) { format = textureFormat; }
		public void SetPixel (int x, int y, Color color) { pixels [y * width + x] = color; }
		public Color32[] GetPixels32 () { return (Color32[])pixels.Clone (); }
		public void Apply (bool updateMipmaps = true) { }

		public void ReadPixels (Rect source, int destX, int destY)
		{
			var s = RenderTexture.active;
			for (int y = 0; y < source.height; y++)
				for (int x = 0; x < source.width; x++)
					pixels [(destY + y) * width + destX + x] = s.pixels [((int)source.y + y) * s.width + (int)source.x + x];
		}

		public bool LoadImage (byte[] data)
		{
			StbImage.stbi_set_flip_vertically_on_load (1);
			var image = ImageResult.FromMemory (data, ColorComponents.RedGreenBlueAlpha);
			width = image.Width;
			height = image.Height;
			pixels = new Color32[width * height];
			LoadRawTextureData (image.Data);
			return true;
		}

		public void LoadRawTextureData (byte[] data)
		{
			for (int i = 0; i < pixels.Length; i++)
				pixels [i] = new Color32 (data [4 * i], data [4 * i + 1], data [4 * i + 2], data [4 * i + 3]);
		}

		public byte[] GetRawTextureData () { return pixels.SelectMany (c => new [] { c.r, c.g, c.b, c.a }).ToArray (); }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public bool useMipMap;
		public RenderTexture (int width, int height, int depth, RenderTextureFormat format) : base (width, height, 0) { }
	}

	public static class GL
	{
		internal static Rect matrix;
		/// <summary>
		/// Push and pop do nothing here, so PopMatrix does not restore a pixel matrix set by
		/// LoadPixelMatrix, as Unity's does.
		/// </summary>
		public static void PushMatrix () { }
		public static void PopMatrix () { }
		public static void LoadPixelMatrix (float left, float right, float bottom, float top) { matrix = new Rect (left, bottom, right - left, top - bottom); }
		/// <summary>
		/// Always fills with the colour and ignores both flags, unlike Unity, which clears colour
		/// only when clearColor is true.
		/// </summary>
		public static void Clear (bool clearDepth, bool clearColor, Color backgroundColor) { Array.Fill (RenderTexture.active.pixels, backgroundColor); }
	}

	public static class Graphics
	{
		public static void SetRenderTarget (RenderTexture rt) { RenderTexture.active = rt; }

		// Samples tex over the rect (in the pixel matrix) and blends it into the active target as the material's blend floats say.
		public static void DrawTexture (Rect r, Texture tex, Material mat)
		{
			var dst = RenderTexture.active;
			var m = GL.matrix;
			float x0 = (r.x - m.x) / m.width * dst.width, x1 = (r.x + r.width - m.x) / m.width * dst.width;
			float y0 = (r.y - m.y) / m.height * dst.height, y1 = (r.y + r.height - m.y) / m.height * dst.height;
			float alpha = mat.GetFloat ("_Alpha"), blendSrc = mat.GetFloat ("_BlendSrc"), blendDst = mat.GetFloat ("_BlendDst");
			for (int y = Math.Max (0, (int)Math.Min (y0, y1)); y < Math.Min (dst.height, Math.Max (y0, y1)); y++)
				for (int x = Math.Max (0, (int)Math.Min (x0, x1)); x < Math.Min (dst.width, Math.Max (x0, x1)); x++) {
					Color s = tex.GetPixelBilinear ((x + .5f - x0) / (x1 - x0), (y + .5f - y0) / (y1 - y0)), d = dst.pixels [y * dst.width + x];
					s.a *= alpha;
					float fs = Factor (blendSrc, s, d), fd = Factor (blendDst, s, d);
					dst.pixels [y * dst.width + x] = new Color (s.r * fs + d.r * fd, s.g * fs + d.g * fd, s.b * fs + d.b * fd, s.a * fs + d.a * fd);
				}
		}

		static float Factor (float mode, Color s, Color d)
		{
			switch ((Rendering.BlendMode)mode) {
			case Rendering.BlendMode.One: return 1;
			case Rendering.BlendMode.SrcAlpha: return s.a;
			case Rendering.BlendMode.OneMinusSrcAlpha: return 1 - s.a;
			case Rendering.BlendMode.DstAlpha: return d.a;
			default: return 0;
			}
		}
	}

	public class Shader : Object { }

	public class Material : Object
	{
		Dictionary<string, object> properties = new Dictionary<string, object> ();
		public Texture mainTexture;
		public Material (Shader shader) { }
		public void SetFloat (string name, float value) { properties [name] = value; }
		public float GetFloat (string name) { return (float)properties [name]; }
		public void SetColor (string name, Color value) { properties [name] = value; }
		public void SetTexture (string name, Texture value) { properties [name] = value; }
	}

	public class MaterialPropertyBlock { }

	public class Mesh : Object
	{
		public Vector3[] vertices;
		public Vector2[] uv;
		public int[] triangles;
		public void RecalculateBounds () { }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Renderer : Component
	{
		public Material material = new Material (null);
		public string sortingLayerName;
		public void SetPropertyBlock (MaterialPropertyBlock properties) { }
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		/// <summary>
		/// rect and pivot are ignored here, unlike Unity, and the sprite takes the texture's name.
		/// </summary>
		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, name = texture.name }; }
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		public Texture2D textureNonReadable = new Texture2D (1, 1);
		public bool isDone = true;
		public override bool keepWaiting { get { return false; } }

		/// <summary>
		/// Reads a local file at once and only as an image, leaving the 1x1 texture when the file
		/// is missing; Unity's WWW downloads asynchronously.
		/// </summary>
		public WWW (string url)
		{
			string path = new Uri (url).LocalPath;
			if (File.Exists (path))
				textureNonReadable.LoadImage (File.ReadAllBytes (path));
		}

		public void Dispose () { }
	}
}

namespace UnityEngine.Rendering
{
	public enum BlendMode { Zero = 0, One = 1, SrcAlpha = 5, DstAlpha = 7, OneMinusSrcAlpha = 10 }
}

namespace UnityEngine.Events
{
	public delegate void UnityAction ();
	public delegate void UnityAction<T0> (T0 arg0);

	public abstract class UnityEventBase
	{
		internal UnityEventBase Copy () { return (UnityEventBase)MemberwiseClone (); }
	}

	public class UnityEvent : UnityEventBase
	{
		UnityAction calls;
		public void AddListener (UnityAction call) { calls += call; }
		public void Invoke () { calls?.Invoke (); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		UnityAction<T0> calls;
		public void AddListener (UnityAction<T0> call) { calls += call; }
		public void Invoke (T0 arg0) { calls?.Invoke (arg0); }
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem
	{
		public static EventSystem current = new EventSystem ();
		public GameObject currentSelectedGameObject;
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single }

	public static class SceneManager
	{
		public static void LoadScene (string sceneName) { LoadSceneAsync (sceneName, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync (string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation ();
			Host.loads.Add ((sceneName, op));
			return op;
		}
	}
}
