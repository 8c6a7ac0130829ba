// The engine host's part: builds each scene's root objects on placeholders, creates Scene_Boot's
// resident objects, runs frames and delivers taps. The tests drive the program through it too.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example
{
	public static class Host
	{
		public static Action<string> Print = Console.WriteLine;

		/// <summary>Each scene name, its root objects (named as the code finds them) and their scripts.</summary>
		static readonly Dictionary<string, string[][]> Scenes = new Dictionary<string, string[][]> {
			{ "Scene_Boot", new[] { new[] { "Boot", "Boot" } } },
			{ "Scene_Loading", new[] { new[] { "Loading", "Loading" } } },
			{ "Scene_Title", new[] { new[] { "Title", "Title" } } },
			{ "Scene_Option", new[] { new[] { "Option", "Option" } } },
			{ "Scene_NickName", new[] { new[] { "Scene_NickName", "Scene_NickName" } } },
			{ "Scene_LoadingGameData", new[] { new[] { "Loading_GameData", "RequestHelper", "Loading_GameData" } } },
			{ "Scene_News", new[] { new[] { "Scene_News", "Scene_News" } } },
			{ "Scene_GameMain", new[] {
				new[] { "Camera (Default)", "Camera" },
				new[] { "Camera (Game)", "Camera", "CameraController", "TouchWorld" },
				new[] { "Menus", "MainMenuController", "Cockpit", "PlayerInfoController" },
				new[] { "Scene_GameMain", "Map", "CharaManager", "BallonManager", "SimpleWorldSelect", "GameMainManager" } } },
			{ "Scene_Levelup", new[] { new[] { "Levelup", "Levelup" } } },
			{ "Scene_Gacha", new[] { new[] { "Gacha", "Gacha" } } },
			{ "Scene_Quest", new[] { new[] { "Quest", "Quest" } } },
			{ "Scene_MainQuest", new[] { new[] { "Camera (Default)", "Camera" }, new[] { "MainQuest", "MainQuest" } } },
			{ "Scene_FriendList", new[] { new[] { "FriendList", "FriendList" } } },
			{ "Scene_FriendInvitation", new[] { new[] { "FriendInvitation", "FriendInvitation" } } },
			{ "Scene_LoadingFriendGameData", new[] { new[] { "Loading_FriendGameData", "Loading_FriendGameData" } } },
			{ "Scene_FriendTown", new[] {
				new[] { "Camera (Game)", "Camera", "CameraController", "TouchWorld" },
				new[] { "Scene_FriendTown", "Map", "FriendTown", "FriendWatering", "SimpleWorldSelect" } } },
			{ "Scene_Airship", new[] { new[] { "Camera (Game)", "Camera" }, new[] { "Airship", "Airship", "AirshipUI", "AirshipChara" } } },
			{ "Scene_ReLogin", new[] { new[] { "ReLogin", "ReLogin" } } },
		};

		static readonly Assembly Game = typeof(TalroraApp).Assembly;

		/// <summary>Resets the engine, creates the resident objects and loads Scene_Boot.</summary>
		public static void Start()
		{
			EngineHost.Reset();
			EngineHost.SceneLoader = LoadScene;
			EngineHost.Trace = s => Print(s);
			Build("TalroraApp", "TalroraApp", "TalroraRequestManager", "SoundPlayer", "ApplicatinEventsBridge");
			Build("Localization", "Localization");
			Build("Fade", "Fade");
			foreach (var go in new[] { "TalroraApp", "Localization", "Fade" }) UnityEngine.Object.DontDestroyOnLoad(GameObject.Find(go));
			Application.LoadLevel("Scene_Boot");
		}

		static void LoadScene(string scene)
		{
			Print("scene: " + scene);
			if (!Scenes.TryGetValue(scene, out var roots)) { Print("no such scene: " + scene); return; }
			foreach (var root in roots) Build(root);
		}

		static GameObject Build(params string[] root)
		{
			var go = GameObject.CreatePlaceholder(root[0]);
			foreach (var script in root.Skip(1))
				go.AddComponent(Game.GetType(script) ?? typeof(Camera).Assembly.GetType("UnityEngine." + script));
			return go;
		}

		/// <summary>
		/// Runs frames until <paramref name="target"/> (an object name or a script type) is there in
		/// <paramref name="scene"/>, then calls its handler as a button would. A value goes into the
		/// script's first text input field first.
		/// </summary>
		public static bool Tap(string scene, string target, string handler, string value = null, int maxFrames = 3000)
		{
			Component found = null;
			if (!EngineHost.RunUntil(() => Application.loadedLevelName == scene && (found = Find(target)) != null, maxFrames))
			{
				Print("tap: " + target + " not found in " + scene);
				return false;
			}
			EngineHost.RunFrames(30);
			if (value != null)
			{
				var input = found.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
					.FirstOrDefault(f => f.FieldType == typeof(UISysFontInput));
				((UISysFontInput)input.GetValue(found)).text = value;
			}
			Print("tap: " + scene + " " + target + "." + handler + (value != null ? " \"" + value + "\"" : ""));
			UICamera.allowInput = true;
			found.gameObject.SendMessage(handler, found.gameObject, SendMessageOptions.DontRequireReceiver);
			return true;
		}

		static Component Find(string target)
		{
			var type = Game.GetType(target);
			if (type != null) return UnityEngine.Object.FindObjectOfType(type) as Component;
			var go = GameObject.Find(target);
			return go != null ? go.transform : null;
		}

		/// <summary>Runs frames until the named scene is loaded.</summary>
		public static bool RunUntilScene(string scene, int maxFrames = 3000)
		{
			return EngineHost.RunUntil(() => Application.loadedLevelName == scene, maxFrames);
		}
	}
}
