/*
 * Test handlers for debug buttons: social login, logout and friend lookups, invitations and
 * posting, popup windows, maintenance and review dialogs, save data, and scene changes. Start
 * destroys the GameObject on its first frame.
 */
using Talrora.Net;
using UnityEngine;

/// <summary>
/// デバッグメニューKino
/// 機能テスト用ボタン
/// </summary>
public class DebugMenuKino : MonoBehaviour
{
	public ScrollViewController scrollViewController;
	public GameObject listItemPrefab;

	public static ScrollViewController ScrollViewController;
	public static GameObject ListItemPrefab;

	private GameObject go_m;

	// Use this for initialization
	void Start()
	{
		Destroy(this.gameObject);
	}

	/// <summary>
	/// "MyLog" ボタンを押されたら呼ばれるメソッド
	/// </summary>
	public void OnPressMyLog()
	{
	}

	/// <summary>
	/// 「TwitterUpadte」ボタンが押された時に呼ばれます
	/// </summary>
	public void OnPressTwitterUpdate() { TALRORATwitter.Create( TALRORATwitter.RequestType.Update, (twitter) => {}); }



	/// <summary>
	/// Each invitation handler sends fixed test text. The image versions attach upload_sample0.png
	/// through FriendInvitation.getImageFilePath, the plain Facebook and Twitter versions pass an
	/// empty string, and all pass a null callback.
	/// </summary>
	public void OnPressMailInvitation() { TALRORAMailClient.Create( TALRORAMailClient.RequestType.Invitation, "mail body.", "mail subject.", FriendInvitation.getImageFilePath( "upload_sample0.png" ), null ); }
	/// <summary>
	/// The GameCenter invitation takes only a message and no image.
	/// </summary>
	public void OnPressGameCenterInvitation() { TALRORAGameCenter.Create( TALRORAGameCenter.RequestType.Invitation, "GameCenter Invitation.", null ); }
	public void OnPressFacebookInvitationWithImage() { TALRORAFacebook.Create( TALRORAFacebook.RequestType.InvitationWithImage, "hello facebook100.", FriendInvitation.getImageFilePath( "upload_sample0.png" ), null ); }
	public void OnPressFacebookInvitation() { TALRORAFacebook.Create( TALRORAFacebook.RequestType.Invitation, "hello facebook200.", string.Empty, null ); }
	public void OnPressTwitterInvitationWithImage() { TALRORATwitter.Create( TALRORATwitter.RequestType.InvitationWithImage, "hello twitter100.", FriendInvitation.getImageFilePath( "upload_sample0.png" ), null ); }
	public void OnPressTwitterInvitation() { TALRORATwitter.Create( TALRORATwitter.RequestType.Invitation, "hello twitter200.", string.Empty, null ); }


	/// <summary>
	/// 「TweetOK」ボタンが押された時に呼ばれます
	/// ポップアップの「OK」テスト
	/// </summary>
	public void OnPressOk()
	{
		// The callback is empty; the trailing false is the same flag every popup test here passes.
		Talrora.PopUpWindowFactory.CreateOk(
			"popup ok window test.",
			() => { },
			false
		);

	}

	/// <summary>
	/// 「Nandemonai?」ボタンが押された時に呼ばれます
	/// ポップアップの「YesNo」テスト
	/// </summary>
	public void OnPressYesNo()
	{
		// Both the yes and no callbacks are empty.
		Talrora.PopUpWindowFactory.CreateYesNo(
			"popup yes/no window test.",
			() => { },
			() => { },
			false
		);
	}

	/// <summary>
	/// 「2button」ボタンが押された時に呼ばれます
	/// ポップアップの「2ボタン」テスト
	/// </summary>
	public void OnPress2Buttons()
	{
		// Two labelled buttons, each with an empty callback.
		Talrora.PopUpWindowFactory.Create2Buttons(
			"popup 2 buttons window test.",
			"hoge0", () => { }, 
			"hoge1", () => { } ,
			false
		);
	}

	public void OnPressMaintenace()
	{
		// Passes a null callback, unlike OnPressMaintenance further down, which switches input
		// back on when it is called back.
		Maintenance.Create( null );
	}

	public void OnPressLocalize()
	{
		// Passes TUTORIAL_000 where the other popup tests pass literal text.
		Talrora.PopUpWindowFactory.CreateYesNoLocalize(
			"TUTORIAL_000",
			() => { },
			() => { },
			false
		);
	}

	public void OnPressReview()
	{
		// Both arguments are null.
		Review.Create( null, null );
	}

	/// <summary>
	/// 「Twitterログインメソッド実行」ボタンが押された時に呼ばれます
	/// </summary>
	public void OnPressTwitterLogin() { TALRORATwitter.Create( TALRORATwitter.RequestType.Login, null); }

	/// <summary>
	/// 「Twitterログアウトメソッド実行」ボタンが押された時に呼ばれます
	/// </summary>
	public void OnPressTwitterLogout() { TALRORATwitter.Create( TALRORATwitter.RequestType.Logout, null); }

	/// <summary>
	/// 「Twitterフォロワー取得メソッド実行」ボタンが押された時に呼ばれます
	/// </summary>
	public void OnPressTwitterGetFollowers() { TALRORATwitter.Create( TALRORATwitter.RequestType.GetFollowers, null); }

	/// <summary>
	/// 「Facebookログインメソッド実行」ボタンが押された時に呼ばれます
	/// </summary>
	public void OnPressFacebookLogin() { TALRORAFacebook.Create( TALRORAFacebook.RequestType.Login, null ); }

	/// <summary>
	/// 「Facebookログアウトメソッド実行」ボタンが押された時に呼ばれます
	/// </summary>
	public void OnPressFacebookLogout() { TALRORAFacebook.Create( TALRORAFacebook.RequestType.Logout, null ); }

	/// <summary>
	/// 「Facebook友達取得メソッド実行」ボタンが押された時に呼ばれます
	/// </summary>
	public void OnPressFacebookGetFriends() { TALRORAFacebook.Create( TALRORAFacebook.RequestType.GetFriends, null ); }

	/// <summary>
	/// 「GameCenter友達取得」ボタンが押された時に呼ばれます
	/// </summary>
	public void OnPressGameCenterGetFriends() { TALRORAGameCenter.Create( TALRORAGameCenter.RequestType.GetFriends, null ); }

	/// <summary>
	/// 「メンテナンスシーン呼び出し」ボタンが押された時に呼ばれます
	/// </summary>
	public void OnPressMaintenance()
	{
		// NGUI input is switched back on when the maintenance callback runs.
		Maintenance.Create( () => {
			UICamera.allowInput = true;
		});
	}

	/// <summary>
	/// 「SaveDataManager.Saveメソッド実行」ボタンが押された時に呼ばれます
	/// </summary>
	public void OnPressSaveData()
	{
		// テスト用
		SaveDataManager.SaveData.friendList.addFriendInfoByTwitter( (uint)1, "hoge", 1, "tw1", "disp1" );
		// Three test friends, one per service, with ids 1 to 3.
		SaveDataManager.SaveData.friendList.addFriendInfoByFacebook( (uint)2, "fooo", 2, "fb2", "disp2" );
		SaveDataManager.SaveData.friendList.addFriendInfoByGameCenter( (uint)3, "yahoo", 3, "gc3", "disp3" );

		// Walks the entries by index from 0 until getFriendInfo returns null, then saves.
		int i = 0;
		while ( true )
		{
			var fInfo = SaveDataManager.SaveData.friendList.getFriendInfo( i++ );
			if (fInfo == null)
			{
				break;
			}
		}

		SaveDataManager.Save();
	}

	/// <summary>
	/// 「SaveDataManager.Loadメソッド実行」ボタンが押された時に呼ばれます
	/// </summary>
	public void OnPressLoadData()
	{
		// Loads with argument 0, then walks the entries the same way.
		SaveDataManager.Load( 0 );

		int i = 0;
		while ( true )
		{
			var fInfo = SaveDataManager.SaveData.friendList.getFriendInfo( i++ );
			if (fInfo == null)
			{
				break;
			}
		}
	}

	public void OnPressFriendList()
	{
		// Both scene changes pass no options.
		TalroraApp.SharedInstance.SceneManager.GoToScene( "Scene_FriendList", null );
	}

	public void OnPressFriendInvitation()
	{
		TalroraApp.SharedInstance.SceneManager.GoToScene( "Scene_FriendInvitation", null );
	}
}
