// Stand-in for the Unity engine's Animation, AudioSource, ParticleSystem, Camera and AndroidJavaObject: they hold the values set; nothing is drawn, played or run on a JVM.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public sealed class AnimationState
	{
		internal bool playing;
		double startTime;
		float baseTime;
		public string name { get; internal set; }
		public float length { get; internal set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float time
		{
			get => playing ? baseTime + (float)(Engine.time - startTime) * speed : baseTime;
			set { baseTime = value; startTime = Engine.time; }
		}
		internal void Start() { playing = true; time = 0; }
		// A clip without length (every placeholder) is never reported as playing, so waits on it end.
		internal bool IsPlaying => playing && length > 0 && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || (speed >= 0 ? time < length : time > 0));
		internal AnimationState Copy() => (AnimationState)MemberwiseClone();
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> states = new List<AnimationState>();
		public WrapMode wrapMode { get; set; }
		public AnimationClip clip { get; set; }

		AnimationState State(string name)
		{
			AnimationState s = states.Find(x => x.name == name);
			if (s == null) states.Add(s = new AnimationState { name = name, wrapMode = wrapMode });
			return s;
		}
		public AnimationState this[string name] => states.Find(x => x.name == name);

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = State(newName);
			s.length = clip ? clip.length : 0;
			if (clip && clip.wrapMode != WrapMode.Default) s.wrapMode = clip.wrapMode;
		}
		public bool Play() => Play(clip ? clip.name : states.Count > 0 ? states[0].name : "");
		public bool Play(string animation)
		{
			foreach (AnimationState x in states) x.playing = false;
			return Blend(animation);
		}
		public bool Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
		{
			AnimationState s = State(animation);
			if (wrapMode != WrapMode.Default) s.wrapMode = wrapMode;
			s.Start();
			return true;
		}
		public void Stop() { foreach (AnimationState x in states) x.playing = false; }
		public bool IsPlaying(string name) => states.Exists(x => x.name == name && x.IsPlaying);
		public bool isPlaying => states.Exists(x => x.IsPlaying);
		public IEnumerator GetEnumerator() => states.ToArray().GetEnumerator();
		internal override void OnCloned() => states = states.ConvertAll(x => x.Copy());
	}

	public sealed class AudioSource : Behaviour
	{
		bool playing;
		double startTime;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public void Play() { playing = true; startTime = Engine.time; }
		public void Stop() => playing = false;
		public bool isPlaying => playing && clip && clip.length > 0 && (loop || Engine.time - startTime < clip.length);
	}

	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	// An orthographic camera looking down -z at its own position, mapping orthographicSize to half the screen height.
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 1f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;

		float PixelsPerUnit => Screen.height / (2f * (orthographicSize > 0 ? orthographicSize : 1f));

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 d = position - transform.position;
			float k = PixelsPerUnit;
			return new Vector3(Screen.width / 2f + d.x * k, Screen.height / 2f + d.y * k, d.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float k = PixelsPerUnit;
			return new Vector3(c.x + (position.x - Screen.width / 2f) / k, c.y + (position.y - Screen.height / 2f) / k, c.z + position.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 s = WorldToScreenPoint(position);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position) => ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
	}

	// No Java VM: constructors succeed and calls do nothing but are recorded in PluginCalls ("Java <class>.<method>(args)");
	// results are default values, except that an AndroidJavaObject result is an empty object (so chained calls reach the
	// same answer instead of failing) and a static getInstance gives the class's own. The billing plugin's calls are answered
	// by its stand-in (stubs/Plugins/Billing.cs).
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		public void Call(string methodName, params object[] args)
		{
			PluginCalls.Record("Java " + className + "." + methodName, args);
			if (className == InAppBilling.JavaClass) InAppBilling.Call(methodName, args);
			if (methodName == "setAction" && !Equals(args[0], "android.intent.action.VIEW")) EngineHost.LaunchUrl = null;
		}
		public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return Intent(methodName) is object o ? (T)o : Result<T>(); }
		// The launch intent answers EngineHost.LaunchUrl as a VIEW action and its data; setting another action drops it.
		object Intent(string methodName) => EngineHost.LaunchUrl == null ? null : methodName == "getAction" ? "android.intent.action.VIEW"
			: methodName == "getData" ? new AndroidJavaObject("android.net.Uri") : methodName == "toString" && className == "android.net.Uri" ? EngineHost.LaunchUrl : null;
		public void CallStatic(string methodName, params object[] args) => Call(methodName, args);
		public T CallStatic<T>(string methodName, params object[] args) { Call(methodName, args); return methodName == "getInstance" ? (T)(object)new AndroidJavaObject(className) : Result<T>(); }
		public T GetStatic<T>(string fieldName) => Result<T>();
		public void Dispose() { }
		static T Result<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("") : default;
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
