// Stand-in for the Unity engine's GameObject: name, active flag, layer, components, Find, messages; and the placeholder rules for missing art and prefabs.
// Placeholder rules (a placeholder has isPlaceholder = true; the host makes one with GameObject.CreatePlaceholder(name) or by setting the flag):
// - GetComponent<T>() / GetComponent(Type|string) / GetComponentInChildren<T>() on a placeholder add a T when none is found.
// - Transform.Find/FindChild on a placeholder creates the missing children of the path as placeholders.
// - When a component is added to a placeholder (depth < 2), its null public, serialisable fields of Object-derived types that the
//   project declares (not the stand-ins' own fields) are filled: GameObject -> placeholder child named after the field; Component type ->
//   an active scene instance of the project's own script type if one exists, else a placeholder child with that component; other assets
//   (Texture2D, AudioClip, TextAsset ...) -> a new blank one; arrays -> 16 elements (64 for plain assets). Children made this way are one level deeper.
// - At any depth, a component added to a placeholder gets what the engine gives its other null public serialisable fields:
//   strings "", arrays of other element types empty.
// - Resources.Load / AssetBundle give placeholder assets: objects outside the scene (no Awake/Update) until instantiated.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true, inScene, keep;
		public bool isPlaceholder;
		internal int placeholderDepth;
		public int layer;
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool scene)
		{
			this.name = name;
			inScene = scene;
			transform = new Transform { go = this };
			components.Add(transform);
			if (scene) Engine.objects.Add(this);
		}

		public static GameObject CreatePlaceholder(string name) => new GameObject(name) { isPlaceholder = true };

		public bool active { get => activeSelf; set => SetActive(value); }
		public bool activeInHierarchy => activeSelf && !isDestroyed && (transform.parentT is null || transform.parentT.go.activeInHierarchy);
		public void SetActive(bool value) => Engine.ChangeActivation(this, () => activeSelf = value);
		public void SetActiveRecursively(bool state) => Engine.ChangeActivation(this, () => { foreach (GameObject g in Subtree()) g.activeSelf = state; });

		internal List<GameObject> Subtree()
		{
			var list = new List<GameObject> { this };
			for (int i = 0; i < list.Count; i++)
				foreach (Transform c in list[i].transform.children) list.Add(c.go);
			return list;
		}

		public static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split('/', 2);
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (!go || go.name != path[0] || !go.activeInHierarchy) continue;
				if (path.Length == 1) return go;
				if (go.transform.parentT is not null) continue;
				Transform t = go.transform.Find(path[1]);
				if (t && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public Animation animation => GetComponent<Animation>();
		public Collider collider => GetComponent<Collider>();

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(string className) => AddComponent(Engine.FindComponentType(className));
		public Component AddComponent(Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
			if (type == typeof(Transform)) return transform;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.m_Type0 != null && Own(r.m_Type0) == null) AddComponent(r.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (isPlaceholder) Placeholders.Fill(c);
			if (c is MonoBehaviour b && inScene && activeInHierarchy) Engine.Wake(b);
			return c;
		}

		internal Component Own(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.isDestroyed) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public Component GetComponent(string type) => GetComponent(Engine.FindComponentType(type));
		public Component GetComponent(Type type)
		{
			if (type == null) return null;
			Component c = Own(type);
			if (c is null && isPlaceholder && !isDestroyed) c = AddComponent(type);
			return c;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			foreach (GameObject g in Subtree())
				if (g.activeInHierarchy && g.Own(typeof(T)) is T found) return found;
			return isPlaceholder ? GetComponent<T>() : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			var list = new List<T>();
			foreach (GameObject g in Subtree())
				if (includeInactive || g.activeInHierarchy)
					foreach (Component c in g.components) if (c is T t && !c.isDestroyed) list.Add(t);
			return list.ToArray();
		}

		// Calls methodName (0 or 1 parameter, any visibility) on every script of this active object.
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool found = false;
			if (activeInHierarchy)
				foreach (Component c in components.ToArray())
					if (c is MonoBehaviour b && c && Engine.FindMethod(b.GetType(), methodName) is MethodInfo m)
					{
						found = true;
						Engine.Call(b, m, value);
					}
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogWarning("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	internal static class Placeholders
	{
		const int ObjectArrayLength = 16, AssetArrayLength = 64;

		internal static GameObject Child(GameObject parent, string name, int depth)
		{
			var child = new GameObject(name, parent.inScene) { isPlaceholder = true, placeholderDepth = depth };
			child.transform.Attach(parent.transform);
			return child;
		}

		internal static GameObject Asset(string name) => new GameObject(name, false) { isPlaceholder = true };

		internal static Object Make(Type type, string name, GameObject owner, bool array)
		{
			if (type == typeof(GameObject) || type == typeof(Object)) return Child(owner, name, owner.placeholderDepth + 1);
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract) return null;
				if (!array && type.Assembly != typeof(Object).Assembly && Object.FindObjectOfType(type) is Object found) return found;
				return Child(owner, name, owner.placeholderDepth + 1).GetComponent(type);
			}
			return NewAsset(type, name);
		}

		internal static Object NewAsset(Type type, string name)
		{
			if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		internal static void Fill(Component c)
		{
			GameObject go = c.gameObject;
			for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(c) != null) continue;
					Type ft = f.FieldType, et = ft.IsArray ? ft.GetElementType() : null;
					if (ft == typeof(string)) f.SetValue(c, "");
					else if (et != null && !typeof(Object).IsAssignableFrom(et)) f.SetValue(c, Array.CreateInstance(et, 0));
					else if (go.placeholderDepth >= 2) continue;
					else if (et != null)
					{
						bool plain = et != typeof(GameObject) && et != typeof(Object) && !typeof(Component).IsAssignableFrom(et);
						var a = Array.CreateInstance(et, plain ? AssetArrayLength : ObjectArrayLength);
						for (int i = 0; i < a.Length; i++) a.SetValue(Make(et, f.Name + i, go, true), i);
						f.SetValue(c, a);
					}
					else if (typeof(Object).IsAssignableFrom(ft)) f.SetValue(c, Make(ft, f.Name, go, false));
				}
		}
	}
}
