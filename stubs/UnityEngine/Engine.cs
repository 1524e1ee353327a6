// Stand-in for Unity's engine (not Unity's code): the loaded scene, the frame loop and the
// host's side of it (scene builders, prefabs, frames), on a fixed frame clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Builds scene n; the host registers it.</summary>
		public static Action<int> sceneBuilder;
		/// <summary>Every line that Debug.Log and print wrote.</summary>
		public static List<string> log = new List<string>();
		public static bool quit;
		/// <summary>
		/// Each frame hands this fixed length to Time.BeginFrame and the fixed-step accumulator,
		/// where Unity measures the real time between frames.
		/// </summary>
		public static float frameTime = 1f / 60f;

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<KeyValuePair<float, Object>> destroyTimers = new List<KeyValuePair<float, Object>>();
		internal static int nextOrder;
		internal static bool loading;
		internal static int pendingLevel = -1;
		static float fixedAccumulator;

		/// <summary>Forgets the whole world: a fresh start, as the program's launch.</summary>
		public static void Reset()
		{
			objects.Clear(); destroyQueue.Clear(); destroyTimers.Clear(); log.Clear();
			Coroutines.running.Clear(); Coroutines.invokes.Clear();
			Physics.Reset();
			Time.Reset(); Input.Reset(); Random.Reset(); Application.loadedLevel = 0; AudioListener.volume = 1;
			pendingLevel = -1; quit = false; fixedAccumulator = 0;
		}

		/// <summary>Loads scene n at once, as the player does at launch.</summary>
		public static void Start(int level)
		{
			pendingLevel = level;
			LoadPending();
		}

		/// <summary>Takes the object out of the scene: a prefab that only Instantiate copies.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			go.prefab = true;
			foreach (Transform t in go.transform.AllBelow()) objects.Remove(t.gameObject);
			return go;
		}

		internal static void Register(GameObject go) { go.order = nextOrder++; objects.Add(go); }

		internal static void Added(Component c)
		{
			if (!loading && c is MonoBehaviour b && c.gameObject.activeInHierarchy && objects.Contains(c.gameObject)) Wake(b);
		}

		static void Wake(MonoBehaviour b)
		{
			if (b.awoken || b.destroyed) return;
			b.awoken = true;
			Call(b, "Awake");
			if (b.isEnabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
		}

		static object Call(MonoBehaviour b, string name)
		{
			MethodInfo m = Messages.Find(b.GetType(), name);
			if (m == null || m.GetParameters().Length > 0) return null;
			return Messages.Call(b, m, null, false);
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now == wasActive || !objects.Contains(go)) return;
			foreach (Transform t in go.transform.AllBelow())
			{
				if (t.gameObject != go && !t.gameObject.selfActive) continue;
				foreach (Component c in t.gameObject.components.ToArray())
				{
					if (!(c is MonoBehaviour b) || b.destroyed) continue;
					if (now)
					{
						if (loading) continue;
						if (!b.awoken) Wake(b);
						else if (b.isEnabled) Call(b, "OnEnable");
					}
					else
					{
						Coroutines.Stop(b, x => true);
						if (b.awoken && b.isEnabled) Call(b, "OnDisable");
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour c)
		{
			if (c is MonoBehaviour b && b.awoken && b.gameObject.activeInHierarchy)
				Call(b, b.isEnabled ? "OnEnable" : "OnDisable");
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> l = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is MonoBehaviour b && !b.destroyed) l.Add(b);
			l.Sort((a, b) => a.order.CompareTo(b.order));
			return l;
		}

		static void Each(string name)
		{
			foreach (MonoBehaviour b in Behaviours())
				if (!b.destroyed && b.started && b.isEnabled && b.gameObject.activeInHierarchy) Call(b, name);
		}

		static void StartPending()
		{
			for (bool again = true; again; )
			{
				again = false;
				foreach (MonoBehaviour b in Behaviours())
				{
					if (b.started || !b.awoken || !b.isEnabled || b.destroyed || !b.gameObject.activeInHierarchy) continue;
					b.started = true; again = true;
					object r = Call(b, "Start");
					if (r is IEnumerator e) Coroutines.Start(b, e, "Start");
				}
			}
		}

		/// <summary>Runs one frame of the game.</summary>
		public static void Frame()
		{
			Time.BeginFrame(frameTime);
			StartPending();
			fixedAccumulator += frameTime * Time.timeScale;
			while (Time.timeScale > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.inFixed = true;
				Time.fixedTime += Time.fixedDeltaTime;
				Each("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.inFixed = false;
				Coroutines.Resume(1);
			}
			Each("Update");
			Coroutines.RunInvokes();
			Coroutines.Resume(0);
			Each("LateUpdate");
			// OnGUI runs once a frame here, where Unity calls it once per GUI event, so at least
			// for layout and repaint in every frame.
			Each("OnGUI");
			Coroutines.Resume(2);
			// Queued and timed destroys take effect only after the end-of-frame coroutines above,
			// where Unity finishes destroys before rendering, so before those coroutines resume.
			EndOfFrame();
			Input.EndFrame();
		}

		public static void Frames(int n) { for (int i = 0; i < n && !quit; i++) Frame(); }
		public static void Seconds(float s) { Frames(Mathf.CeilToInt(s / frameTime - 1e-3f)); }

		static void EndOfFrame()
		{
			foreach (var kv in destroyTimers.ToArray())
				if (Time.time >= kv.Key) { destroyTimers.Remove(kv); destroyQueue.Add(kv.Value); }
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			LoadPending();
		}

		static void LoadPending()
		{
			if (pendingLevel < 0) return;
			int level = pendingLevel;
			pendingLevel = -1;
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.keep) DestroyNow(go);
			Application.loadedLevel = level;
			loading = true;
			try { sceneBuilder?.Invoke(level); }
			finally { loading = false; }
			foreach (MonoBehaviour b in Behaviours()) Wake(b);
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy) Messages.Deliver(go, "OnLevelWasLoaded", level, true);
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			if (o is GameObject go)
			{
				List<Transform> all = go.transform.AllBelow();
				foreach (Transform t in all)
					foreach (Component c in t.gameObject.components.ToArray()) DestroyComponent(c, false);
				foreach (Transform t in all) { t.gameObject.destroyed = true; objects.Remove(t.gameObject); }
				go.transform.Detach();
			}
			else if (o is Component c)
			{
				// Destroying a Transform is ignored without a word here, where Unity logs an error
				// and keeps it.
				if (c is Transform) return;
				DestroyComponent(c, true);
			}
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c, bool remove)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour b)
			{
				Coroutines.Stop(b, x => true);
				Coroutines.invokes.RemoveAll(i => i.owner == (object)b);
				if (b.awoken && b.isEnabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
				if (b.awoken) Call(b, "OnDestroy");
			}
			c.destroyed = true;
			if (remove) c.gameObject.components.Remove(c);
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			// Anything other than a game object or component comes back as itself unless it
			// implements ICloneable, where Unity's Instantiate makes a new copy of such objects
			// too.
			if (source == null) return original is ICloneable cl ? (Object)cl.Clone() : original;
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = CopyTree(source.transform, null, map).gameObject;
			foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
				if (kv.Key is Component from) CopyFields(from, (Component)kv.Value, map);
			copy.prefab = false;
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			copy.name = source.name + "(Clone)";
			// The copies keep the originals' creation order, and wake in it.
			List<Component> sources = new List<Component>();
			foreach (object k in map.Keys) if (k is Component sc && !(sc is Transform)) sources.Add(sc);
			sources.Sort((a, b) => a.order.CompareTo(b.order));
			foreach (Component sc in sources) ((Component)map[sc]).order = nextOrder++;
			if (!loading)
				foreach (Component sc in sources)
					if (map[sc] is MonoBehaviour b && b.gameObject.activeInHierarchy) Wake(b);
			return original is Component oc ? (Object)map[oc] : copy;
		}

		static Transform CopyTree(Transform src, Transform parent, Dictionary<object, object> map)
		{
			GameObject s = src.gameObject;
			GameObject d = new GameObject(s.name);
			map[s] = d;
			d.tag = s.tag; d.layer = s.layer; d.selfActive = s.selfActive; d.prefab = s.prefab;
			map[src] = d.transform;
			d.transform.CopyLocal(src);
			if (parent != null) d.transform.AttachTo(parent);
			foreach (Component c in s.components)
				if (!(c is Transform) && !c.destroyed) map[c] = d.Attach(c.GetType());
			foreach (Transform child in src.ChildList()) CopyTree(child, d.transform, map);
			return d.transform;
		}

		static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			if (from is Transform) return;
			bool engine = from.GetType().Assembly == typeof(Engine).Assembly;
			for (Type t = from.GetType(); Array.IndexOf(engineBases, t) < 0; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!engine && ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || !Serialized(f.FieldType))) continue;
					f.SetValue(to, Remap(f.GetValue(from), map, engine));
				}
			if (from is Behaviour fb) ((Behaviour)to).isEnabled = fb.isEnabled;
		}

		static bool Serialized(Type t)
		{
			if (t.IsArray) return Serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
			// Any non-generic struct passes, with or without [Serializable], and so does any
			// [Serializable] class, Dictionary among them; Unity's serializer needs the attribute
			// on a custom struct and skips Dictionary fields.
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && !t.IsGenericType) || (t.IsClass && t.IsSerializable && !t.IsSubclassOf(typeof(Delegate)));
		}

		static object Remap(object v, Dictionary<object, object> map, bool engine)
		{
			if (v == null) return null;
			if (v is Object) return map.TryGetValue(v, out object m) ? m : v;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (v is Array a)
			{
				Array r = (Array)a.Clone();
				for (int i = 0; i < r.Length; i++) r.SetValue(Remap(a.GetValue(i), map, engine), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object o in (IList)v) l.Add(Remap(o, map, engine));
				return l;
			}
			if (engine || !Serialized(t)) return v;
			if (map.TryGetValue(v, out object done)) return done;
			object copy = Activator.CreateInstance(t, true);
			map[v] = copy;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsNotSerialized) f.SetValue(copy, Remap(f.GetValue(v), map, engine));
			return copy;
		}
	}
}
