using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds in code what the engine's scene and prefab files held: named objects, text meshes,
/// buttons whose tk2dUIItem sends a message, and components whose object fields are filled with
/// child objects of the field's type. All art is a blank placeholder.
/// </summary>
public static class SceneBuilder {

	public static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f) {
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.parent = parent;
		}
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	public static tk2dTextMesh Text(string name, Transform parent, string text = "") {
		GameObject go = Obj(name, parent);
		go.AddComponent<MeshRenderer>();
		tk2dTextMesh mesh = go.AddComponent<tk2dTextMesh>();
		mesh.text = text;
		return mesh;
	}

	/// <summary>A button: a tk2dUIItem with a sphere collider that sends message to target when tapped.</summary>
	public static tk2dUIItem Button(string name, Transform parent, GameObject target = null, string message = "") {
		GameObject go = Obj(name, parent);
		go.AddComponent<SphereCollider>();
		tk2dUIItem item = go.AddComponent<tk2dUIItem>();
		item.sendMessageTarget = target;
		item.SendMessageOnClickMethodName = message;
		return item;
	}

	/// <summary>A window prefab with a handler button for each message; a button goes under the
	/// window's field object named after it (loginButton for Login) or under each field named in
	/// "field,field:Handler".</summary>
	public static T Window<T>(string name, params string[] handlers) where T : WindowController {
		T window = Build<T>(name, null);
		window.inactivatedTargetPosition = new Vector3(0f, -30f, 0f);
		window.activatedTargetPosition = Vector3.zero;
		foreach (string spec in handlers) {
			string handler = spec.Substring(spec.IndexOf(':') + 1);
			string fields = spec.Contains(":") ? spec.Substring(0, spec.IndexOf(':')) : char.ToLower(handler[0]) + handler.Substring(1) + "Button";
			foreach (string field in fields.Split(',')) {
				Button(handler, Part(window, field) ?? window.transform, window.gameObject, handler);
			}
		}
		return window;
	}

	/// <summary>Puts the objects of the named fields under the object of field parent, as the
	/// prefab nested them; "*" stands for every other field object still at the owner's root,
	/// pages (...Content) aside.</summary>
	public static void Nest(Component owner, string parent, params string[] fields) {
		Transform to = Part(owner, parent);
		bool all = fields.Contains("*");
		foreach (string field in all ? owner.GetType().GetFields().Select(f => f.Name).ToArray() : fields) {
			Transform part = Part(owner, field);
			if (part != null && part.parent == owner.transform && !(all && field.EndsWith("Content"))) {
				part.parent = to;
			}
		}
	}

	/// <summary>The transform of the owner's object field, or null.</summary>
	public static Transform Part(Component owner, string field) {
		object value = owner.GetType().GetField(field)?.GetValue(owner);
		return (value as GameObject)?.transform ?? (value as Component)?.transform;
	}

	/// <summary>Makes the text mesh show the text of key in the chosen language.</summary>
	public static void Translate(tk2dTextMesh mesh, string key) {
		TranslateTK2DTextMesh translation = mesh.gameObject.AddComponent<TranslateTK2DTextMesh>();
		translation.textMesh = mesh;
		translation.translationKey = key;
	}

	public static T Build<T>(string name, Transform parent, params string[] skip) where T : Component {
		GameObject go = Obj(name, parent);
		T component = go.AddComponent<T>();
		if (component is MonoBehaviour behaviour) {
			Fill(behaviour, 0, skip);
		}
		return component;
	}

	/// <summary>Fills each unset object field of the component, as the prefab's inspector did: a
	/// child object of the field's type (a separate prefab for a field named ...Prefab), a blank
	/// sound clip, an empty array.</summary>
	public static void Fill(MonoBehaviour component, int depth = 0, params string[] skip) {
		for (Type type = component.GetType(); type.Assembly == typeof(SceneBuilder).Assembly; type = type.BaseType) {
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || skip.Contains(field.Name) || field.GetValue(component) != null) {
					continue;
				}
				object value = Make(field.FieldType, field.Name, component.transform, depth);
				if (value != null) {
					field.SetValue(component, value);
				}
			}
		}
	}

	static object Make(Type type, string name, Transform parent, int depth) {
		bool prefab = name.EndsWith("Prefab");
		if (type == typeof(AudioClip)) {
			return new AudioClip { name = name };
		}
		if (type == typeof(AudioClip[])) {
			return new AudioClip[] { new AudioClip { name = name } };
		}
		if (type.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(type.GetElementType())) {
			return Array.CreateInstance(type.GetElementType(), 0);
		}
		if (type == typeof(GameObject)) {
			return Obj(name, prefab ? null : parent);
		}
		if (!typeof(Component).IsAssignableFrom(type) || typeof(WindowController).IsAssignableFrom(type) || depth > 3) {
			return null;
		}
		GameObject go = Obj(name, prefab ? null : parent);
		if (type == typeof(Transform)) {
			return go.transform;
		}
		if (typeof(tk2dTextMesh).IsAssignableFrom(type) || type == typeof(TextMesh)) {
			go.AddComponent<MeshRenderer>();
		}
		Component component = go.AddComponent(type == typeof(Collider) ? typeof(BoxCollider) : type);
		if (component is MonoBehaviour && type.Assembly == typeof(SceneBuilder).Assembly) {
			Fill((MonoBehaviour)component, depth + 1);
		}
		return component;
	}
}
