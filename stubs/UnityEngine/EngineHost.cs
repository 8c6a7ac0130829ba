// Stand-in for the Unity engine's player loop: the EngineHost API the host drives, and the frame loop, script messages, destroys and level loads behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static Action<string> SceneLoader;
		public static float FrameTime = 1f / 30f;
		public static Action<string> Trace;

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Engine.RunFrame(); }
		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				Engine.RunFrame();
			}
			return done();
		}
		public static void Reset() { LaunchUrl = null; Engine.Reset(); }
		/// <summary>The URL the app was opened with (the launch intent's VIEW data); null for a plain start.</summary>
		public static string LaunchUrl;
		// What the engine sends every live script on an application event, e.g. ("OnApplicationPause", false) on resume.
		public static void SendToAll(string message, object arg) { foreach (MonoBehaviour b in Engine.LiveBehaviours()) Engine.Send(b, message, arg); }

		/// <summary>The data folder (caches, PlayerPrefs, save data); the host sets it.</summary>
		public static string DataFolder;
		/// <summary>Host name -> base address, set by the host: a URL for such a host goes to that address instead.</summary>
		public static readonly Dictionary<string, string> Addresses = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		// A mapped host goes to its base address; loopback passes; anything else is refused (null).
		public static string MapUrl(string url)
		{
			if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out Uri u) || (u.Scheme != "http" && u.Scheme != "https")) return null;
			if (Addresses.TryGetValue(u.Host, out string to)) return to.TrimEnd('/') + u.PathAndQuery;
			return u.IsLoopback ? url : null;
		}

		internal static void Note(string s) => Trace?.Invoke(s);
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> toDestroy = new List<Object>();
		internal static readonly List<(string name, bool additive)> loads = new List<(string, bool)>();
		internal static readonly List<WWW> requests = new List<WWW>();
		internal static double time;
		internal static float deltaTime;
		internal static int frame;
		internal static string levelName = "";
		internal static int levelIndex;
		static readonly Dictionary<string, int> levels = new Dictionary<string, int>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

		internal static void RunFrame()
		{
			frame++;
			// Time advances by the fixed FrameTime each frame, not by wall-clock time as Unity's
			// deltaTime does, so 30 frames at the 1/30 default add exactly one second.
			deltaTime = EngineHost.FrameTime;
			time += deltaTime;
			WWW.WaitForAny(requests, 50);
			List<MonoBehaviour> live = LiveBehaviours();
			foreach (MonoBehaviour b in live)
				if (!b.started && Live(b))
				{
					b.started = true;
					if (Send(b, "Start") is IEnumerator e) StartCoroutine(b, e, "Start");
				}
			foreach (MonoBehaviour b in live) if (b.started && Live(b)) Send(b, "Update");
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (!c.owner || !c.owner.go.activeInHierarchy) c.Stop();
				else if (c.Ready) c.Step();
			}
			coroutines.RemoveAll(c => c.done);
			foreach (MonoBehaviour b in LiveBehaviours()) if (b.started && Live(b)) Send(b, "LateUpdate");
			foreach (WWW w in requests.ToArray()) if (w.isDone) requests.Remove(w);
			FlushDestroys();
			FlushLoads();
		}

		static bool Live(MonoBehaviour b) => b.awoken && b.enabledState && !b.isDestroyed && b.go.activeInHierarchy;

		internal static List<MonoBehaviour> LiveBehaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.components)
						if (c is MonoBehaviour b && Live(b)) list.Add(b);
			return list;
		}

		// Message methods are looked up by name through the class chain, any visibility, 0 or 1 parameter.
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) { found = m; break; }
			return methods[(type, name)] = found;
		}

		internal static object Call(MonoBehaviour b, MethodInfo m, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try { return m.Invoke(b, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		internal static object Send(MonoBehaviour b, string name, object arg = null) =>
			FindMethod(b.GetType(), name) is MethodInfo m ? Call(b, m, arg) : null;

		internal static Type FindComponentType(string name)
		{
			if (componentTypes.TryGetValue(name, out Type found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t)) found = t;
				if (found != null) break;
			}
			return componentTypes[name] = found;
		}

		// Awake, then OnEnable, the first time a script is on an active scene object.
		internal static void Wake(MonoBehaviour b)
		{
			b.awoken = true;
			Send(b, "Awake");
			if (b.enabledState && !b.enableSent && !b.isDestroyed && b.go.activeInHierarchy) { b.enableSent = true; Send(b, "OnEnable"); }
		}

		internal static void Activated(GameObject g)
		{
			if (!g.inScene) return;
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour b && !b.isDestroyed && g.activeInHierarchy)
				{
					if (!b.awoken) Wake(b);
					else if (b.enabledState && !b.enableSent) { b.enableSent = true; Send(b, "OnEnable"); }
				}
		}

		static void Deactivated(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour b && b.enableSent) { b.enableSent = false; Send(b, "OnDisable"); }
			foreach (Coroutine c in coroutines) if (ReferenceEquals(c.owner.go, g)) c.Stop();
		}

		internal static void ChangeActivation(GameObject root, Action change)
		{
			List<GameObject> sub = root.Subtree();
			List<bool> before = sub.ConvertAll(g => g.activeInHierarchy);
			change();
			for (int i = 0; i < sub.Count; i++)
			{
				bool now = sub[i].activeInHierarchy;
				if (now && !before[i]) Activated(sub[i]);
				else if (!now && before[i]) Deactivated(sub[i]);
			}
		}

		internal static void EnabledChanged(MonoBehaviour b)
		{
			if (!b.awoken || b.isDestroyed || !b.go.inScene || !b.go.activeInHierarchy) return;
			if (b.enabledState && !b.enableSent) { b.enableSent = true; Send(b, "OnEnable"); }
			else if (!b.enabledState && b.enableSent) { b.enableSent = false; Send(b, "OnDisable"); }
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!owner || !owner.go.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner?.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(owner, routine, name);
			coroutines.Add(c);
			c.Step();
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in coroutines)
				if (ReferenceEquals(c.owner, owner) && (name == null || c.methodName == name)) c.Stop();
		}

		internal static void DestroyNow(Object o)
		{
			if (o.isDestroyed || o.dying) return;
			if (o is Component c)
			{
				// Destroying a Transform is ignored silently here, while Unity refuses it with an
				// error.
				if (c is Transform) return;
				c.dying = true;
				if (c is MonoBehaviour b)
				{
					if (b.enableSent) { b.enableSent = false; Send(b, "OnDisable"); }
					if (b.awoken) Send(b, "OnDestroy");
				}
				c.go?.components.Remove(c);
				c.isDestroyed = true;
				return;
			}
			var g = (GameObject)o;
			List<GameObject> sub = g.Subtree();
			foreach (GameObject x in sub) x.dying = true;
			foreach (GameObject x in sub)
				foreach (Component k in x.components.ToArray())
					if (k is MonoBehaviour b && b.enableSent) { b.enableSent = false; Send(b, "OnDisable"); }
			foreach (GameObject x in sub)
				foreach (Component k in x.components.ToArray())
					if (k is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
			g.transform.Attach(null);
			foreach (GameObject x in sub)
			{
				foreach (Component k in x.components) k.isDestroyed = true;
				x.isDestroyed = true;
				objects.Remove(x);
			}
		}

		static void FlushDestroys()
		{
			while (toDestroy.Count > 0)
			{
				Object o = toDestroy[0];
				toDestroy.RemoveAt(0);
				DestroyNow(o);
			}
		}

		static void FlushLoads()
		{
			while (loads.Count > 0)
			{
				var (name, additive) = loads[0];
				loads.RemoveAt(0);
				if (!additive)
				{
					foreach (GameObject g in objects.ToArray())
						if (g.transform.parentT is null && !g.keep) DestroyNow(g);
					levelName = name;
					// Level indices follow the order in which names are first loaded, not Unity's
					// build settings: the first name gets 0 and the next new name gets 1, and a
					// reloaded level keeps its index.
					if (!levels.TryGetValue(name, out levelIndex)) levels[name] = levelIndex = levels.Count;
				}
				EngineHost.Note("scene loaded: " + name + (additive ? " (additive)" : ""));
				try { EngineHost.SceneLoader?.Invoke(name); }
				catch (Exception e) { Debug.LogException(e); }
				// Every script present after the load, kept or new, hears OnLevelWasLoaded (not for additive loads).
				if (!additive) foreach (MonoBehaviour b in LiveBehaviours()) Send(b, "OnLevelWasLoaded", levelIndex);
				FlushDestroys();
			}
		}

		internal static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				if (g.transform.parentT is null) DestroyNow(g);
			objects.Clear(); coroutines.Clear(); toDestroy.Clear(); loads.Clear(); requests.Clear();
			time = 0; deltaTime = 0; frame = 0;
			levelName = ""; levelIndex = 0; levels.Clear();
			Input.HostTouches.Clear();
			Application.logCallback = null;
			Resources.cache.Clear();
			PlayerPrefs.Reload();
		}
	}
}
