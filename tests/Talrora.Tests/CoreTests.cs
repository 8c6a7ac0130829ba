/*
 * Xunit facts for rules under the game: the MD5 helper's hex output, how MsgPackHelper.Uncompress
 * unwraps a data file, how raw server codes map to result codes, categories and text keys, the
 * scene stack, save data kept per player, fade timing, background music and failed bundle loads.
 * The facts that need the engine start it with Game.Boot or Game.NewPlayer. They then step it with
 * Host.Run or Host.RunUntilScene and assert the true result these give when the condition or scene
 * is reached within the stated limit.
 */
using System.Linq;
using System.Text;
using Example;
using Talrora.Net;
using UnityEngine;
using Xunit;

namespace Talrora.Tests
{
	/// <summary>Core rules: hashing, data-file decoding, result codes, scene stack, save data, fade.</summary>
	public class CoreTests
	{
		[Fact]
		public void MD5HashGivesLowerHexOfBytesAndOfUtf16Text()
		{
			// "abc" in ASCII is the usual MD5 test input, and the digest must come back as 32
			// lowercase hex digits.
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Hash.ComputeHash(Encoding.ASCII.GetBytes("abc")));
			// The string overload hashes the text as UTF-16, two bytes a letter, so the same three
			// letters must give a digest other than the ASCII one above.
			Assert.Equal("ce1473cf80c6b3fda8e3dfc006adc315", MD5Hash.ComputeHash("abc"));
		}

		[Fact]
		public void UncompressReadsTheFlagByteThenStoredOrZlibData()
		{
			byte[] payload = Encoding.UTF8.GetBytes("talrora data");
			// Wrap builds a data file: one flag byte, then the body, with every byte, the flag
			// included, XORed with 154. Uncompress must undo the XOR before it reads the flag.
			// Flag 0 means the body is stored as is; flag 1 means it is zlib data.
			byte[] Wrap(int flag, byte[] body) => new[] { (byte)(flag ^ 154) }.Concat(body.Select(b => (byte)(b ^ 154))).ToArray();
			Assert.Equal(payload, MsgPackHelper.Uncompress(Wrap(0, payload)));
			Assert.Equal(payload, MsgPackHelper.Uncompress(Wrap(1, Ionic.Zlib.ZlibStream.CompressBuffer(payload))));
		}

		[Fact]
		public void ResultCodesMapFromHexAndToTheCategoryDidLoadActsOn()
		{
			// ToResult turns a raw int into a ServerResultCode: 0x1000 is success and 0x8203 the
			// session-id error. The third line pins that a value such as 0x7abc is taken as
			// ERR_FATAL.
			Assert.Equal(ServerResultCode.SUCCESS, 0x1000.ToResult());
			Assert.Equal(ServerResultCode.ERROR_MEM_SESSION_ID, 0x8203.ToResult());
			Assert.Equal(ServerResultCode.ERR_FATAL, 0x7abc.ToResult());
			// store + quit / Scene_Boot / Scene_Title / pop-up and go on / silent
			Assert.Equal(ServerDefine.PLAYER_INVALID_ID, ServerResultCode.ERROR_VER_APP.ToType());
			Assert.Equal(ServerDefine.OBJECT_STATUS_BUILDING, ServerResultCode.ERROR_VER_API.ToType());
			Assert.Equal(ServerDefine.UNLOCK_TYPE_PRETTY_2, ServerResultCode.ERROR_VER_GACHA.ToType());
			Assert.Equal(ServerDefine.OBJECT_STATUS_GROW, ServerResultCode.ERROR_MEM_SESSION_ID.ToType());
			Assert.Equal(ServerDefine.OBJECT_STATUS_SET, ServerResultCode.ERR_MONEY_00.ToType());
			Assert.Equal(ServerDefine.UNLOCK_TYPE_PRETTY_5, ServerResultCode.ERROR_ANDROID_TICKET_END.ToType());
			// ERR_MONEY_00 and ERR_GET_PRESENT_CODE_00 give the same category, so codes far apart
			// in the table can be handled alike by DidLoad.
			Assert.Equal(ServerDefine.OBJECT_STATUS_SET, ServerResultCode.ERR_GET_PRESENT_CODE_00.ToType());
			// the pop-up text's key, for a code late in the table
			Assert.Equal("CONNECTION_ERROR_00D", ServerResultCode.ERR_NG_WORD.ToDescriptionKey());
		}

		[Fact]
		public void PushSceneThenPopSceneReturnsToTheSceneLeft()
		{
			Game.Boot();
			// Game.Boot leaves the game on Scene_Title, which is the scene the pop below must come
			// back to.
			var sm = TalroraApp.SharedInstance.SceneManager;
			sm.PushScene("Scene_Option");
			Assert.True(Host.RunUntilScene("Scene_Option", 10));
			// PopScene answers true when there was a pushed scene to return to.
			Assert.True(sm.PopScene());
			Assert.True(Host.RunUntilScene("Scene_Title", 10));
			// The one pushed scene is gone now, so a second pop has nothing to return to and must
			// answer false.
			Assert.False(sm.PopScene());
		}

		[Fact]
		public void SaveDataSurvivesSaveAndLoadPerPlayer()
		{
			Game.NewPlayer();
			int id = (int)ReqApiBase.CurrentPlayerID;
			var data = SaveDataManager.SaveData;
			data.friendList.addFriendInfoByTwitter(42, "Bob", 3, "tw42", "bob_tw");
			data.presentLog.AddPresentLog(42, 1700000000, "Bob", 1, 50, 2, 0x100000, 1);
			data.questList.SetShowProduction(0x300000);
			data.lastWorld = 2;
			Assert.True(SaveDataManager.Save());

			// Loading the next player id must give an empty friend list, so the data is stored per
			// player id and not in one shared slot.
			SaveDataManager.Load(id + 1);
			Assert.Equal(0, SaveDataManager.SaveData.friendList.getFriendCount());
			SaveDataManager.Load(id);
			var back = SaveDataManager.SaveData;
			var friend = back.friendList.getFriendInfo(0);
			Assert.Equal((42u, "Bob", 3, "tw42", "bob_tw"), (friend.playerId, friend.playerName, friend.townLevel, friend.twitterId, friend.twitterDisplayName));
			var log = back.presentLog.GetItem(0);
			// Of AddPresentLog's eight arguments, the fourth and sixth (1 and 2) are not read back
			// here; the other six must come back unchanged after the save and reload.
			Assert.Equal((42u, 1700000000, "Bob", (short)50, 0x100000u, (short)1), (log.target_player_id, log.get_time, log.target_name, log.get_money, log.get_item_template_id, log.get_item_count));
			Assert.True(back.questList.IsShowProduction(0x300000));
			Assert.Equal(2, back.lastWorld);
		}

		[Fact]
		public void FadeOutAndInCallBackOnceTheirTimeHasRun()
		{
			Game.Boot();
			// The fades start only once the booted title accepts input, so a fade left from
			// booting can't be counted in the frames below.
			Host.Run(() => UICamera.allowInput, 100);
			int start = Time.frameCount, outAt = -1, inAt = -1;
			Fade.SharedInstance.Out(0.5f, () => outAt = Time.frameCount);
			Host.Run(() => outAt >= 0, 100);
			Fade.SharedInstance.In(0.25f, () => inAt = Time.frameCount);
			Host.Run(() => inAt >= 0, 100);
			// Frames per second from the frame time: with a frame time of 1/60 this gives 60, so
			// the 0.5 s fade out must call back after 30 or 31 frames. The 0.25 s fade in, with
			// integer division, must call back after 15 or 16 frames. The +1 allows for the frame
			// on which the time runs out.
			int perSecond = (int)System.Math.Round(1 / EngineHost.FrameTime);
			Assert.InRange(outAt - start, perSecond / 2, perSecond / 2 + 1);
			Assert.InRange(inAt - outAt, perSecond / 4, perSecond / 4 + 1);
		}

		[Fact]
		public void MusicStoppedAndStartedInOneFrameKeepsPlaying()
		{
			Game.Boot();
			var player = SoundPlayer.SharedInstance;
			player.PlayBGM(SoundPlayer.BGM.Kitty_Town);
			Game.Frames(2);
			player.StopBGM();
			// The stop and the new play fall in the same frame. The stop must not remove the new
			// music, and the play must not add a second player, so exactly one SoundObject
			// remains.
			player.PlayBGM(SoundPlayer.BGM.Kitty_Town);
			Game.Frames(2);
			Assert.Single(player.GetComponentsInChildren<SoundObject>());
		}

		[Fact]
		public void MissingBundleLoadsAsAnErrorEachTimeAndTheCachesStillClear()
		{
			Game.Boot();
			var answers = new System.Collections.Generic.List<bool>();
			for (int i = 0; i < 2; i++)
				TalroraApp.SharedInstance.MapAssetManager.Load("NoSuchBundle" + ClientDefine.AssetBundleExtension, (bundle, isError) => answers.Add(bundle == null && isError));
			Assert.True(Host.Run(() => answers.Count == 2, 100));
			Assert.All(answers, Assert.True);
			bool cleared = false;
			// Clear yields on the ClearAllCache coroutine and sets the flag only after it has run
			// to its end, which checks that clearing still finishes after the failed loads.
			System.Collections.IEnumerator Clear() { yield return TalroraApp.SharedInstance.StartCoroutine(TalroraApp.SharedInstance.ClearAllCache()); cleared = true; }
			MCCoroutineObject.ExecCoroutine(Clear());
			Assert.True(Host.Run(() => cleared, 100));
		}
	}
}
