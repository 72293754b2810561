// Stand-in for the game engine's player loop: the scene's objects, their lifecycle in the engine's
// order (Awake/OnEnable, Start, FixedUpdate with physics, Update, coroutines, Invoke, LateUpdate,
// end of frame, Destroy, level loads), Instantiate as a deep copy, and simulated time (1/60 s a frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;
		/// <summary>The builders of the levels, by level index (set by the game's src/Scenes).</summary>
		public static Action[] Levels = new Action[0];
		/// <summary>While true, new game objects are prefabs: assets outside any level.</summary>
		public static bool BuildingPrefabs;
		/// <summary>Set when Application.Quit was called.</summary>
		public static bool QuitRequested;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Object> toDestroy = new List<Object>();
		static List<MonoBehaviour> deferredAwake;
		static readonly List<Coroutine> endOfFrame = new List<Coroutine>();
		static int pendingLevel = -1;
		internal static int loadedLevel;
		static float fixedTime;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed).ToList(); }
		internal static IEnumerable<Component> ActiveComponents()
		{
			return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.Where(c => !c.destroyed).ToList());
		}
		static IEnumerable<MonoBehaviour> Running()
		{
			return ActiveComponents().OfType<MonoBehaviour>().Where(m => m.enabled && m.awoken && !m.dying).ToList();
		}

		public static string PathOf(GameObject go)
		{
			return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
		}

		/// <summary>How many times the program was started in this process (each start begins afresh).</summary>
		public static int Starts { get; private set; }

		/// <summary>Starts the program afresh with the given level, as the engine's player does.</summary>
		public static void Start(int level)
		{
			Starts++;
			foreach (var go in objects) MarkDestroyed(go);
			Reset();
			LoadLevelNow(level, false);
		}

		/// <summary>The active scene components of a type, in the order their objects were made.</summary>
		public static List<T> Active<T>() { return ActiveComponents().OfType<T>().ToList(); }

		static void LoadLevelNow(int level, bool sendLoaded)
		{
			foreach (var go in SceneObjects().Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) DestroyNow(go);
			objects.RemoveAll(g => g.destroyed);
			loadedLevel = level;
			deferredAwake = new List<MonoBehaviour>();
			Levels[level]();
			var awake = deferredAwake;
			deferredAwake = null;
			foreach (var mb in awake) Awaken(mb);
			if (sendLoaded) foreach (var mb in Running()) CallMessage(mb, "OnLevelWasLoaded", level);
		}

		static void Reset()
		{
			objects.Clear(); toDestroy.Clear(); endOfFrame.Clear();
			pendingLevel = -1; fixedTime = 0; QuitRequested = false;
			Time.Reset();
			Random.Reset();
			Input.Reset();
		}

		internal static void RequestLevel(int level) { pendingLevel = level; }

		/// <summary>Runs one frame of the player loop.</summary>
		public static void Frame()
		{
			Time.BeginFrame();
			Input.BeginFrame();
			foreach (var mb in Running().Where(m => !m.started))
			{
				mb.started = true;
				CallMessage(mb, "Start", null);
			}
			while (Time.timeScale > 0 && fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				fixedTime += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				foreach (var mb in Running()) CallMessage(mb, "FixedUpdate", null);
				Physics2D.Step(Time.fixedDeltaTime);
				Time.inFixedStep = false;
			}
			foreach (var mb in Running()) CallMessage(mb, "Update", null);
			foreach (var mb in ActiveComponents().OfType<MonoBehaviour>().ToList())
			{
				foreach (var c in mb.coroutines.ToList()) if (!endOfFrame.Contains(c)) Resume(c);
				foreach (var inv in mb.invokes.Where(i => i.Key <= Time.time).ToList())
				{
					mb.invokes.Remove(inv);
					CallMessage(mb, inv.Value, null);
				}
			}
			foreach (var mb in Running()) CallMessage(mb, "LateUpdate", null);
			foreach (var c in endOfFrame.ToList()) { endOfFrame.Remove(c); Step(c); }
			foreach (var o in toDestroy.ToList()) DestroyNow(o);
			toDestroy.Clear();
			objects.RemoveAll(g => g.destroyed);
			Input.EndFrame();
			if (pendingLevel >= 0)
			{
				int level = pendingLevel;
				pendingLevel = -1;
				LoadLevelNow(level, true);
			}
		}

		internal static void Awaken(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null || mb.awoken) return;
			if (deferredAwake != null) { deferredAwake.Add(mb); return; }
			if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			mb.awoken = true;
			CallMessage(mb, "Awake", null);
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) CallMessage(mb, "OnEnable", null);
		}

		internal static void HierarchyActivated(GameObject go, bool active)
		{
			foreach (var c in go.components.ToList())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				if (active) { if (!mb.awoken) Awaken(mb); else if (mb.enabled) CallMessage(mb, "OnEnable", null); }
				else if (mb.awoken)
				{
					if (mb.enabled) CallMessage(mb, "OnDisable", null);
					mb.StopAllCoroutines();
				}
			}
			foreach (Transform child in go.transform)
				if (child.gameObject.activeSelf) HierarchyActivated(child.gameObject, active);
		}

		/// <summary>Calls a message method (public or private) by name; true when the object has it.</summary>
		internal static bool CallMessage(Component target, string name, object value)
		{
			var key = (target.GetType(), name);
			if (!methods.TryGetValue(key, out var m))
			{
				for (var t = target.GetType(); t != null && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				methods[key] = m;
			}
			if (m == null) return false;
			try
			{
				var args = m.GetParameters().Length == 0 ? null : new[] { value };
				if (m.Invoke(target, args) is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			return true;
		}

		/// <summary>An exception in a script is logged, as the engine does, and the game goes on.</summary>
		static void LogException(Exception e)
		{
			Debug.LogError(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			owner.coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Resume(Coroutine c)
		{
			if (c.done || c.steppedFrame == Time.frameCount) return;
			switch (c.waitingFor)
			{
				case WaitForSeconds w: if (Time.time < c.resumeAt) return; break;
				case Coroutine inner: if (!inner.done) return; break;
			}
			Step(c);
		}

		static void Step(Coroutine c)
		{
			c.steppedFrame = Time.frameCount;
			while (c.stack.Count > 0)
			{
				if (c.owner.destroyed) break;
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { LogException(e); break; }
				if (!more) { c.stack.Pop(); continue; }
				object y = top.Current;
				c.waitingFor = y;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
				if (y is WaitForEndOfFrame) endOfFrame.Add(c);
				return;
			}
			c.done = true;
			c.owner.coroutines.Remove(c);
		}

		internal static void Destroy(Object obj)
		{
			// A prefab or one of its components is left alone with no message, while Unity refuses
			// to destroy an asset and logs an error.
			if (obj is GameObject go && go.isAsset || obj is Component comp && comp.owner.isAsset) return;
			if (obj is GameObject || obj is Component) { if (!toDestroy.Contains(obj)) toDestroy.Add(obj); MarkDying(obj); }
			else if (obj != null) obj.destroyed = true;
		}

		static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is Component c && !(c is Transform))
			{
				// Only OnDisable is sent; OnDestroy is never called here, though Unity calls it on
				// each destroyed script.
				if (c is MonoBehaviour mb && mb.awoken && mb.enabled && c.gameObject.activeInHierarchy) CallMessage(mb, "OnDisable", null);
				c.destroyed = true;
				c.owner.components.Remove(c);
				return;
			}
			// Destroying a Transform destroys its whole object here; Unity refuses to destroy a
			// Transform and logs an error.
			var go = obj as GameObject ?? ((Component)obj).gameObject;
			if (go.activeInHierarchy) HierarchyActivated(go, false);
			MarkDestroyed(go);
			go.transform.SetParent(null);
		}

		/// <summary>An object destroyed this frame gets no further Start, Update or message calls.</summary>
		static void MarkDying(Object obj)
		{
			obj.dying = true;
			if (!(obj is GameObject go)) return;
			foreach (var c in go.components) c.dying = true;
			foreach (Transform child in go.transform) MarkDying(child.gameObject);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (var c in go.components) c.destroyed = true;
			foreach (Transform child in go.transform) MarkDestroyed(child.gameObject);
		}

		// ---- Instantiate: a deep copy of the object tree, its components and their serialized fields ----

		internal static Object Instantiate(Object original)
		{
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			// Anything other than a game object or component is returned as it is, not copied as
			// Unity copies assets such as materials.
			if (srcGo == null) return original;
			var map = new Dictionary<Object, Object>();
			var created = new List<GameObject>();
			var root = CloneTree(srcGo, null, map, created);
			root.name = srcGo.name + "(Clone)";
			root.transform.localPosition = srcGo.transform.position;
			root.transform.localRotation = srcGo.transform.rotation;
			foreach (var pair in map.ToList())
				if (pair.Key is Component src && !(src is Transform))
				{
					CopyFields(src, pair.Value, map);
					if (src is Behaviour b) ((Behaviour)pair.Value).enabledFlag = b.enabledFlag;
				}
			if (!root.isAsset)
				foreach (var go in created)
					if (go.activeInHierarchy) foreach (var c in go.components.ToList()) Awaken(c);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> created)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			go.activeSelfFlag = src.activeSelfFlag;
			created.Add(go);
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			if (parent != null) go.transform.SetParent(parent);
			foreach (var c in src.components.Where(c => !(c is Transform) && !c.destroyed))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType());
				copy.owner = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform) CloneTree(child.gameObject, go.transform, map, created);
			return go;
		}

		static readonly Assembly stubs = typeof(Engine).Assembly;

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					bool own = t.Assembly == stubs;
					// Unlike Unity's serializer, this copies readonly fields and public fields
					// marked NonSerialized as well.
					if (!own && !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !own && !Serializable(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType && t.Assembly == stubs
				|| t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Assembly != typeof(object).Assembly;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
				case string _: return v;
				case Array a:
					var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
					return arr;
				case IList list when v.GetType().IsGenericType:
					var copy = (IList)Activator.CreateInstance(v.GetType());
					foreach (var item in list) copy.Add(CopyValue(item, map));
					return copy;
			}
			var type = v.GetType();
			if (type.IsValueType || type.Assembly == stubs || !Serializable(type)) return v;
			var obj = Activator.CreateInstance(type);
			CopyFields(v, obj, map);
			return obj;
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class WaitForEndOfFrame { }
}
