// Stand-in for the Unity engine's Object: names, null semantics of destroyed objects, Destroy, Instantiate, DontDestroyOnLoad, FindObjectOfType.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool isDestroyed, dying;
		string objectName = "";

		public virtual string name { get => objectName; set => objectName = value; }

		public static implicit operator bool(Object o) => o is not null && !o.isDestroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		/// <summary>
		/// This is reference identity only, so a destroyed object is not Equals(null) here. In
		/// Unity, Equals follows the same destroyed-equals-null rule as ==.
		/// </summary>
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";

		// Game objects and components go at the end of the frame; plain assets at once.
		public static void Destroy(Object obj)
		{
			if (!obj) return;
			// Only game objects and components are queued. In Unity an asset passed to Destroy is
			// also removed only after the current frame's updates, not marked at once.
			if (obj is GameObject || obj is Component) { if (!Engine.toDestroy.Contains(obj)) Engine.toDestroy.Add(obj); }
			else obj.isDestroyed = true;
		}
		public static void DestroyObject(Object obj) => Destroy(obj);
		public static void DestroyImmediate(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject || obj is Component) Engine.DestroyNow(obj);
			else obj.isDestroyed = true;
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go) go.keep = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (!go || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) return go;
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && c) return c;
			}
			return null;
		}

		public static Object Instantiate(Object original)
		{
			if (!original) return null;
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src is null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var pairs = new List<(Component from, Component to)>();
			GameObject clone = CloneTree(src, null, map, pairs);
			clone.name = src.name + "(Clone)";
			foreach (var (from, to) in pairs) CopyFields(from, to, map);
			if (clone.activeInHierarchy)
				foreach (GameObject g in clone.Subtree())
					if (g.activeInHierarchy) Engine.Activated(g);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(src.name, true)
			{
				activeSelf = src.activeSelf, layer = src.layer,
				isPlaceholder = src.isPlaceholder, placeholderDepth = src.placeholderDepth,
			};
			map[src] = g;
			map[src.transform] = g.transform;
			Transform t = g.transform, s = src.transform;
			t.localPosition = s.localPosition; t.localRotation = s.localRotation; t.localScale = s.localScale;
			if (parent != null) t.Attach(parent);
			foreach (Component c in src.components)
			{
				if (c is Transform || !c) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.components.Add(n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform child in s.children.ToArray()) CloneTree(child.gameObject, t, map, pairs);
			return g;
		}

		// Copies every instance field below the engine's own base classes, re-pointing references into the cloned hierarchy.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour fb) ((Behaviour)to).enabledState = fb.enabledState;
			// Unity copies only serialised fields into a clone. This loop also copies private and
			// NonSerialized fields, and it hands the clone the same lists and arrays of non-Object
			// types that the source holds.
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(from);
					if (v is Object o && map.TryGetValue(o, out Object m)) v = m;
					else if (v is Object[] arr)
					{
						var a = (Object[])arr.Clone();
						for (int i = 0; i < a.Length; i++) if (a[i] is not null && map.TryGetValue(a[i], out Object e)) a[i] = e;
						v = a;
					}
					f.SetValue(to, v);
				}
			to.OnCloned();
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
