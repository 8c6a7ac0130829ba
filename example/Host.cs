// The engine host's part: builds each scene's root objects on placeholders, creates Scene_Boot's
// resident objects, runs frames and delivers taps. The tests drive the program through it too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example
{
	public static class Host
	{
		public static Action<string> Print = Console.WriteLine;

		/// <summary>The version-file host that the code names (VersionManager.VersionUrl); its requests go to <see cref="Server"/>.</summary>
		public const string VersionHost = "app.game.example";
		/// <summary>Settings: the game-server stand-in's base address (TALRORA_SERVER) and the data folder (TALRORA_DATA).</summary>
		public static string Server = Env("TALRORA_SERVER") ?? "http://127.0.0.1:8765", DataFolder = Env("TALRORA_DATA") ?? Path.Combine(Path.GetTempPath(), "talrora-data");
		static string Env(string name) { string v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? null : v; }

		/// <summary>Each scene name, its root objects (named as the code finds them) and their scripts.</summary>
		static readonly Dictionary<string, string[][]> Scenes = new Dictionary<string, string[][]> {
			{ "Scene_Boot", new[] { new[] { "Boot", "Boot" } } },
			{ "Scene_Loading", new[] { new[] { "Loading", "Loading" } } },
			{ "Scene_Title", new[] { new[] { "Title", "Title" } } },
			{ "Scene_Option", new[] { new[] { "Option", "Option" } } },
			{ "Scene_NickName", new[] { new[] { "Scene_NickName", "Scene_NickName", "nickNamePrefab=NickNameController", "nickNameCodePrefab=NickNameController" } } },
			{ "Scene_LoadingGameData", new[] { new[] { "Loading_GameData", "RequestHelper", "Loading_GameData" } } },
			{ "Scene_News", new[] { new[] { "Scene_News", "Scene_News" } } },
			{ "Scene_GameMain", new[] {
				new[] { "Camera (Default)", "Camera", "UICamera" },
				new[] { "Camera (Game)", "Camera", "UICamera", "CameraController", "TouchWorld" },
				new[] { "SimpleWorldSelect", "SimpleWorldSelect" },
				new[] { "Scene_GameMain", "Map", "CharaManager", "BallonManager", "GameMainManager", "worldSelectPrefab=WorldSelect" },
				new[] { "Menus", "MainMenuController", "Cockpit", "PlayerInfoController",
					"marketPrefab=Market", "putPrefab=PutMenuController", "SubWindowBuildingPrefab=SubWindowBuilding", "SubWindowStorePrefab=SubWindowStore",
					"SubWindowHousePrefab=SubWindowHouse", "SubWindowSowingPrefab=SubWindowSowing", "SubWindowGrowFlowerPrefab=SubWindowGrowFlower",
					"SubWindowCharacterPrefab=SubWindowCharacter", "storageBoxPrefab=StorageBox", "storageBoxMultiSelectPrefab=StorageBoxMultiBox",
					"BuildingScenePrefab=BuildingScene", "friendHistoryPrefab=FriendHistory", "screenShotPrefab=ScreenShotController",
					"PresentReceivePrefab=PresentGet", "LoginBonusPrefab=LoginBonus", "tutorialPrefab=TutorialCompletion" },
				new[] { "Effect", "Effect" } } },
			{ "Scene_Levelup", new[] { new[] { "Levelup", "Levelup" } } },
			{ "Scene_Gacha", new[] { new[] { "Gacha", "Gacha", "ChangeInput", "ChangeInput.EnableInput@0.5" } } },
			{ "Scene_Quest", new[] { new[] { "Quest", "Quest" } } },
			{ "Scene_MainQuest", new[] { new[] { "Camera (Default)", "Camera", "UICamera" }, new[] { "MainQuest", "MainQuest" } } },
			{ "Scene_FriendList", new[] { new[] { "FriendList_ScrollView", "ScrollViewController" }, new[] { "FriendList", "FriendList", "friendHistoryPrefab=FriendHistory" } } },
			{ "Scene_FriendInvitation", new[] { new[] { "FriendInvitation", "FriendInvitation" } } },
			{ "Scene_LoadingFriendGameData", new[] { new[] { "Loading_FriendGameData", "Loading_FriendGameData" } } },
			{ "Scene_FriendTown", new[] {
				new[] { "Camera (Game)", "Camera", "UICamera", "CameraController", "TouchWorld" },
				new[] { "SimpleWorldSelect", "SimpleWorldSelect" },
				new[] { "Map", "Map", "FriendWatering", "BallonManager" },
				new[] { "Scene_FriendTown", "FriendTown", "friendPresentPrefab=FriendSendPresent" } } },
			{ "Scene_Airship", new[] { new[] { "Camera (Game)", "Camera", "UICamera" }, new[] { "Airship", "Airship", "AirshipUI", "AirshipChara" } } },
			{ "Scene_ReLogin", new[] { new[] { "ReLogin", "ReLogin" } } },
		};

		/// <summary>The scene's layer of root objects not on the default layer (0).</summary>
		static readonly Dictionary<string, int> Layers = new Dictionary<string, int> { { "Camera (Game)", 9 } };

		static readonly Assembly Game = typeof(TalroraApp).Assembly, Stubs = typeof(Camera).Assembly;

		/// <summary>Resets the engine, creates the resident objects and loads Scene_Boot.</summary>
		public static void Start()
		{
			EngineHost.DataFolder = DataFolder;
			EngineHost.Addresses[VersionHost] = Server;
			EngineHost.Reset();
			EngineHost.SceneLoader = LoadScene;
			EngineHost.Trace = s => Print(s);
			Build("TalroraApp", "TalroraApp", "TalroraRequestManager", "SoundPlayer", "ApplicatinEventsBridge", "StoreKitEventListener");
			Build("Localization", "Localization");
			Build("Fade", "Fade");
			foreach (var go in new[] { "TalroraApp", "Localization", "Fade" }) UnityEngine.Object.DontDestroyOnLoad(GameObject.Find(go));
			Application.LoadLevel("Scene_Boot");
		}

		static void LoadScene(string scene)
		{
			if (!Scenes.TryGetValue(scene, out var roots)) { Print("no such scene: " + scene); return; }
			foreach (var root in roots) Build(root);
		}

		/// <summary>
		/// A root object: its name, then its scripts; "field=Script" gives a script's prefab field a
		/// prefab that carries that script, as the scene file would; "Script.Method@seconds" is an event of the
		/// scene's animation that calls that script's method at that time.
		/// </summary>
		static GameObject Build(params string[] root)
		{
			var go = GameObject.CreatePlaceholder(root[0]);
			go.layer = Layers.GetValueOrDefault(root[0]);
			go.SetActive(false);
			var scripts = root.Skip(1).Where(s => !s.Contains('=') && !s.Contains('@')).Select(s => go.AddComponent(TypeOf(s))).ToList();
			foreach (var prefabField in root.Where(s => s.Contains('=')))
			{
				string[] part = prefabField.Split('=');
				var prefab = (GameObject)Resources.Load(part[0]);
				prefab.GetComponent(TypeOf(part[1])); // adds the script once: the prefab is cached, the scene may load again
				var script = scripts.First(c => c.GetType().GetField(part[0]) != null);
				script.GetType().GetField(part[0]).SetValue(script, prefab);
			}
			go.SetActive(true);
			foreach (string[] ev in root.Where(s => s.Contains('@')).Select(s => s.Split('.', '@')))
				((MonoBehaviour)scripts.First(c => c.GetType().Name == ev[0])).StartCoroutine(AnimationEvent(go, ev[1], float.Parse(ev[2], CultureInfo.InvariantCulture)));
			return go;
		}

		static IEnumerator AnimationEvent(GameObject go, string method, float seconds)
		{
			yield return new WaitForSeconds(seconds);
			go.SendMessage(method);
		}

		static Type TypeOf(string script) => Game.GetType(script) ?? Stubs.GetType(script) ?? Stubs.GetType("UnityEngine." + script);

		/// <summary>
		/// Runs frames until <paramref name="target"/> (an object name or a script type) is there in
		/// <paramref name="scene"/>, then calls its handler as a button would. A value goes into the
		/// script's first text input field first. A tap waits for the program to allow input; it is not
		/// delivered (false) when the target never comes, input stays locked or the script has no text input.
		/// </summary>
		public static bool Tap(string scene, string target, string handler, string value = null, int maxFrames = 3000)
		{
			Component found = null;
			if (!Run(() => Application.loadedLevelName == scene && (found = Find(target)) != null, maxFrames))
			{
				Print("tap: " + target + " not found in " + scene);
				return false;
			}
			Run(() => false, 30);
			if (!Run(() => UICamera.allowInput, maxFrames))
			{
				Print("tap: input stays locked in " + scene + ", " + target + "." + handler + " not delivered");
				return false;
			}
			if (value != null)
			{
				var input = found.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
					.FirstOrDefault(f => f.FieldType == typeof(UISysFontInput));
				if (input == null)
				{
					Print("tap: " + target + " has no text input for \"" + value + "\"");
					return false;
				}
				((UISysFontInput)input.GetValue(found)).text = value;
			}
			Print("tap: " + scene + " " + target + "." + handler + (value != null ? " \"" + value + "\"" : ""));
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
			return Run(() => Application.loadedLevelName == scene, maxFrames);
		}

		/// <summary>Runs frames until done, printing each pop-up's message as it opens.</summary>
		public static bool Run(Func<bool> done, int maxFrames)
		{
			return EngineHost.RunUntil(() => { ReportPopUps(); return done(); }, maxFrames);
		}

		static readonly HashSet<UnityEngine.Object> shown = new HashSet<UnityEngine.Object>();
		public static string LastPopUp;

		static void ReportPopUps()
		{
			foreach (var type in new[] { typeof(PopUpWindowOk), typeof(PopUpWindowYesNo), typeof(PopUpWindow2Buttons) })
			{
				var popUp = UnityEngine.Object.FindObjectOfType(type) as Component;
				var message = popUp == null ? null : (UISysFontLabel)type.GetField("Message").GetValue(popUp);
				if (message == null || !shown.Add(popUp)) continue;
				LastPopUp = message.Text;
				Print("pop-up: " + message.Text);
			}
		}
	}
}
