using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talrora.Tests
{
	/// <summary>
	/// Runs the program as the example does: the example's host code, a fresh data folder (so a new
	/// device and player) and the game-server stand-in in-process on a free loopback port.
	/// </summary>
	public static class Game
	{
		static GameServer.Server server;
		static string dataFolder;

		public static GameServer.Server Server
		{
			get
			{
				if (server == null)
				{
					server = new GameServer.Server();
					server.Start(0);
				}
				return server;
			}
		}

		/// <summary>
		/// Starts the program on a new device and runs it to Scene_Title. A new account made from it
		/// starts at that tutorial count (7: past the tutorial, so the other jobs' buttons are open).
		/// </summary>
		public static void Boot(string until = "Scene_Title", int tutorial = 7)
		{
			Server.NewPlayerTutorial = tutorial;
			Host.Server = Server.BaseAddress;
			string previous = dataFolder;
			Host.DataFolder = dataFolder = Path.Combine(Path.GetTempPath(), "talrora-tests", Guid.NewGuid().ToString("N"));
			Host.Print = s => { };
			Start();
			if (Directory.Exists(previous)) Directory.Delete(previous, true);   // the last boot's device
			Assert.True(Host.RunUntilScene(until), "did not reach " + until + ", stopped in " + Application.loadedLevelName);
		}

		/// <summary>Starts the app anew, with the billing receiver that IABReceiver's static constructor makes once in each new process.</summary>
		public static void Start()
		{
			Host.Start();
			if (GameObject.Find("IABReceiver") == null) new GameObject("IABReceiver").AddComponent<IABReceiver>();
		}

		/// <summary>A new player, from the title through name entry to the town map.</summary>
		public static void NewPlayer(string name = "Alice", int tutorial = 7)
		{
			Boot(tutorial: tutorial);
			Tap("Scene_Title", "Title", "OnClickStart");
			Tap("Scene_NickName", "NickNameController", "OnClickOK", name);
			Tap("Scene_NickName", "PopUpWindowYesNo", "DidTapYes");
			ToTownMap();
		}

		/// <summary>Runs on to the town map, closing the day's news if it comes first (past the tutorial it does).</summary>
		public static void ToTownMap()
		{
			Host.Run(() => Application.loadedLevelName is "Scene_News" or "Scene_GameMain", 3000);
			if (Application.loadedLevelName == "Scene_News") Tap("Scene_News", "Scene_News", "OnClickCancel");
			Assert.True(Host.RunUntilScene("Scene_GameMain"), "stopped in " + Application.loadedLevelName);
			Game.Frames(60);
		}

		public static void Tap(string scene, string target, string handler, string value = null)
		{
			Assert.True(Host.Tap(scene, target, handler, value), target + "." + handler + " not reached; in " + Application.loadedLevelName);
		}

		/// <summary>The form of the last request the server got for that API.</summary>
		public static System.Collections.Generic.Dictionary<string, string> LastRequest(string api)
		{
			lock (Server.Requests) return Server.Requests.LastOrDefault(r => r.Key == api).Value;
		}

		public static void Frames(int n = 30) => Host.Run(() => false, n);

		/// <summary>A downloaded bundle's file goes missing (its version mark stays, so it is not fetched again).</summary>
		public static void LoseBundle(Talrora.Net.AssetBundleManager manager, string name)
		{
			manager.ClearCache(name + ClientDefine.AssetBundleExtension);
			File.Delete(manager.LocalDataDirectory + "/" + MD5Hash.ComputeHash(name + ClientDefine.AssetBundleExtension));
		}

		public static T Find<T>() where T : Component => (T)UnityEngine.Object.FindObjectOfType(typeof(T));

		public static GameServer.Player Player => Server.Players[Talrora.Net.ReqApiBase.CurrentPlayerID];
	}
}
