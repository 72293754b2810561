// Stand-in for the game engine's object model (UnityEngine 4.x): objects, game objects, components,
// behaviours and transforms, with the engine's lifecycle driven by Engine.cs. Plain code, no engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed, dying;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object exists) { return exists != null; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// Uses the short type name, so this gives "Player (GameObject)", whereas Unity's ToString
		/// puts the namespace-qualified name in the parentheses, as in "Player
		/// (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return Engine.Instantiate(original); }
		public static void Destroy(Object obj) { Engine.Destroy(obj); }
		public static void DestroyObject(Object obj) { Engine.Destroy(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Any object is accepted: the root of its hierarchy is marked to survive a level load.
			// Unity only does this for root objects and components on root objects, and only warns
			// for anything else.
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}
		public static Object FindObjectOfType(Type type)
		{
			return Engine.ActiveComponents().FirstOrDefault(c => type.IsInstanceOfType(c));
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.ActiveComponents().OfType<T>().ToArray(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool isAsset;
		internal bool keepOnLoad;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			isAsset = Engine.BuildingPrefabs;
			AddComponent<Transform>();
			if (!isAsset) Engine.Register(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy
		{
			get { return !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.owner = this;
			components.Add(c);
			if (!isAsset && activeInHierarchy) Engine.Awaken(c);
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public T[] GetComponents<T>() where T : Component { return components.OfType<T>().Where(c => !c.destroyed).ToArray(); }
		public T GetComponentInChildren<T>() where T : Component { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			var found = new List<T>();
			Collect(this, found, includeInactive, true);
			return found.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> found, bool includeInactive, bool top) where T : Component
		{
			if (!includeInactive && !top && !go.activeInHierarchy) return;
			found.AddRange(go.components.OfType<T>().Where(c => !c.destroyed));
			foreach (Transform child in go.transform) Collect(child.gameObject, found, includeInactive, false);
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			bool before = activeInHierarchy;
			activeSelfFlag = value;
			if (!isAsset && before != activeInHierarchy) Engine.HierarchyActivated(this, !before);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour) received |= Engine.CallMessage(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		public static GameObject Find(string name)
		{
			if (name.Contains('/')) return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && Engine.PathOf(g).EndsWith(name));
			return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Engine.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }

		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return owner.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }

		public AudioSource audio { get { return owner.audio; } }
		public Collider collider { get { return owner.collider; } }
		public ParticleSystem particleSystem { get { return owner.particleSystem; } }
		public Rigidbody2D rigidbody2D { get { return owner.rigidbody2D; } }
		public Renderer renderer { get { return owner.GetComponent<Renderer>(); } }
		public GUIText guiText { get { return owner.guiText; } }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (owner != null && !owner.isAsset && owner.activeInHierarchy && this is MonoBehaviour mb && mb.awoken)
					Engine.CallMessage(this, value ? "OnEnable" : "OnDisable", null);
			}
		}
	}

	public class Coroutine
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal object waitingFor;
		internal float resumeAt;
		internal int steppedFrame;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<KeyValuePair<float, string>> invokes = new List<KeyValuePair<float, string>>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void StopAllCoroutines() { foreach (var c in coroutines) c.done = true; coroutines.Clear(); }
		public void Invoke(string methodName, float time) { invokes.Add(new KeyValuePair<float, string>(Time.time + time, methodName)); }
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				// Keeps the world position and rotation across the reparent, but not the world
				// scale: localScale is left as it was. Unity's parent setter also adjusts the
				// scale so the world scale stays the same.
				Vector3 p = position; Quaternion r = rotation;
				SetParent(value);
				position = p; rotation = r;
			}
		}
		internal void SetParent(Transform value)
		{
			bool wasActive = owner.activeInHierarchy;
			parentTransform?.children.Remove(this);
			parentTransform = value;
			value?.children.Add(this);
			if (!owner.isAsset && wasActive != owner.activeInHierarchy) Engine.HierarchyActivated(owner, !wasActive);
		}
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 lossyScale
		{
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}
		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		/// <summary>
		/// Built from the position, rotation and lossyScale alone. Under a rotated child of a
		/// non-uniformly scaled parent, this drops the skew that Unity's full local-to-world matrix
		/// keeps.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
		}
		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
}
