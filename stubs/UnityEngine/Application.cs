// Stand-in for the Unity engine's Application, Time, Screen, SystemInfo, Debug and Input: values follow the EngineHost frames and data folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback logCallback;

		public static void RegisterLogCallback(LogCallback handler) => logCallback = handler;
		public static string loadedLevelName => Engine.levelName;
		// Both take effect at the end of the frame (see Engine.RunFrame).
		public static void LoadLevel(string name) => Engine.loads.Add((name, false));
		public static void LoadLevelAdditive(string name) => Engine.loads.Add((name, true));

		/// <summary>
		/// Only a trace note is written; Unity would open the URL in the system browser.
		/// </summary>
		public static void OpenURL(string url) => EngineHost.Note("OpenURL " + url);
		public static void Quit() => EngineHost.Note("Quit");

		// As on a device, a bare file name is written under persistentDataPath; the picture is a blank PNG.
		public static void CaptureScreenshot(string filename)
		{
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
			File.WriteAllBytes(path, Texture2D.BlankPng);
			EngineHost.Note("CaptureScreenshot " + path);
		}

		public static string persistentDataPath => Folder("persistent");
		static string Folder(string name)
		{
			string path = Path.Combine(EngineHost.DataFolder, name);
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// Always Android and Japanese, where Unity reports the real platform and the device
		/// language.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static SystemLanguage systemLanguage => SystemLanguage.Japanese;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }
	public enum SystemLanguage { Chinese, English, French, German, Italian, Japanese, Korean, Spanish, Unknown }
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public sealed class Time
	{
		public static float time => (float)Engine.time;
		public static float deltaTime => Engine.deltaTime;
		public static int frameCount => Engine.frame;
	}

	public sealed class Screen
	{
		/// <summary>
		/// Settable, with a 960x640 default; in Unity both are read-only and report the real screen
		/// size.
		/// </summary>
		public static int width { get; set; } = 960;
		public static int height { get; set; } = 640;
	}

	public sealed class SystemInfo
	{
		const string IdKey = "SystemInfo.deviceUniqueIdentifier";

		// Generated once and kept in PlayerPrefs, like a device id that survives restarts.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string id = PlayerPrefs.GetString(IdKey, "");
				// Unity derives this id from the device, whereas here deleting this PlayerPrefs
				// key makes the next read generate a new one.
				if (id.Length == 0)
				{
					id = Guid.NewGuid().ToString("N");
					PlayerPrefs.SetString(IdKey, id);
					PlayerPrefs.Save();
				}
				return id;
			}
		}
		public static string deviceModel => "Stand-in Device";
		public static string operatingSystem => "Android OS (stand-in)";
	}

	public sealed class Debug
	{
		public static void Log(object message) => Write(LogType.Log, message, Console.Out, "");
		public static void LogWarning(object message) => Write(LogType.Warning, message, Console.Error, "Warning: ");
		public static void LogError(object message) => Write(LogType.Error, message, Console.Error, "Error: ");
		public static void LogException(Exception e)
		{
			Write(LogType.Exception, e, Console.Error, "Exception: ");
			EngineHost.Note("exception: " + e.GetType().Name + ": " + e.Message);
		}

		static void Write(LogType type, object message, TextWriter to, string prefix)
		{
			string text = message?.ToString() ?? "Null";
			to.WriteLine(prefix + text);
			try { Application.logCallback?.Invoke(text, "", type); }
			catch (Exception e) { Console.Error.WriteLine("Log callback failed: " + e.Message); }
		}
	}

	public sealed class Input
	{
		// The host puts touches here; none by default.
		public static readonly List<Touch> HostTouches = new List<Touch>();
		public static int touchCount => HostTouches.Count;
		public static Touch[] touches => HostTouches.ToArray();
		public static Touch GetTouch(int index) => HostTouches[index];
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
