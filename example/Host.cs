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
			{ "Scene_NickName", new[] { new[] { "Scene_NickName", "Scene_NickName", "nickNamePrefab=NickNameController", "nickNameCodePrefab=NickNameController" } } },
			{ "Scene_LoadingGameData", new[] { new[] { "Loading_GameData", "RequestHelper", "Loading_GameData" } } },
			{ "Scene_News", new[] { new[] { "Scene_News", "Scene_News" } } },
			{ "Scene_GameMain", new[] {
				new[] { "Camera (Default)", "Camera" },
				new[] { "Camera (Game)", "Camera", "CameraController", "TouchWorld" },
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
			{ "Scene_Gacha", new[] { new[] { "Gacha", "Gacha" } } },
			{ "Scene_Quest", new[] { new[] { "Quest", "Quest" } } },
			{ "Scene_MainQuest", new[] { new[] { "Camera (Default)", "Camera" }, new[] { "MainQuest", "MainQuest" } } },
			{ "Scene_FriendList", new[] { new[] { "FriendList_ScrollView", "ScrollViewController" }, new[] { "FriendList", "FriendList" } } },
			{ "Scene_FriendInvitation", new[] { new[] { "FriendInvitation", "FriendInvitation" } } },
			{ "Scene_LoadingFriendGameData", new[] { new[] { "Loading_FriendGameData", "Loading_FriendGameData" } } },
			{ "Scene_FriendTown", new[] {
				new[] { "Camera (Game)", "Camera", "CameraController", "TouchWorld" },
				new[] { "SimpleWorldSelect", "SimpleWorldSelect" },
				new[] { "Map", "Map", "FriendWatering", "BallonManager" },
				new[] { "Scene_FriendTown", "FriendTown", "friendPresentPrefab=FriendSendPresent" } } },
			{ "Scene_Airship", new[] { new[] { "Camera (Game)", "Camera" }, new[] { "Airship", "Airship", "AirshipUI", "AirshipChara" } } },
			{ "Scene_ReLogin", new[] { new[] { "ReLogin", "ReLogin" } } },
		};

		static readonly Assembly Game = typeof(TalroraApp).Assembly, Stubs = typeof(Camera).Assembly;

		/// <summary>Resets the engine, creates the resident objects and loads Scene_Boot.</summary>
		public static void Start()
		{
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
		/// prefab that carries that script, as the scene file would.
		/// </summary>
		static GameObject Build(params string[] root)
		{
			var go = GameObject.CreatePlaceholder(root[0]);
			go.SetActive(false);
			var scripts = root.Skip(1).Where(s => !s.Contains('=')).Select(s => go.AddComponent(TypeOf(s))).ToList();
			foreach (var prefabField in root.Where(s => s.Contains('=')))
			{
				string[] part = prefabField.Split('=');
				var prefab = (GameObject)Resources.Load(part[0]);
				prefab.GetComponent(TypeOf(part[1])); // adds the script once: the prefab is cached, the scene may load again
				var script = scripts.First(c => c.GetType().GetField(part[0]) != null);
				script.GetType().GetField(part[0]).SetValue(script, prefab);
			}
			go.SetActive(true);
			return go;
		}

		static Type TypeOf(string script) => Game.GetType(script) ?? Stubs.GetType(script) ?? Stubs.GetType("UnityEngine." + script);

		/// <summary>
		/// Runs frames until <paramref name="target"/> (an object name or a script type) is there in
		/// <paramref name="scene"/>, then calls its handler as a button would. A value goes into the
		/// script's first text input field first.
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
