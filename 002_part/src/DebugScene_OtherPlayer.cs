/*
 * Debug screen that takes another player's id and requests that player's info. On success it fades
 * out to Scene_LoadingFriendGameData with the id; Return pops back to the previous scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Talrora.Net;

public class DebugScene_OtherPlayer : MonoBehaviour
{
	public UISysFontInput input;

	void Start()
	{
		//---No Fade Debug.
		Fade.SharedInstance.In( 0.5f, null );
	}

	void OnClickOK()
	{
		if( string.IsNullOrEmpty( input.text ) ) {
			Talrora.PopUpWindowFactory.CreateOk(
				"誰かのplayer_id入力してください。",
				null,
				false
			);
		} else {
			// Input stays off while the request runs, and each failure path below turns it back
			// on.
			UICamera.allowInput = false;
			StartCoroutine( TestReq() );
		}
	}

	void OnClickReturn()
	{
		TalroraApp.SharedInstance.SceneManager.PopScene( null );
	}

	IEnumerator TestReq()
	{
		uint player_id;

		try {
			// Fails for non-digit, negative or above-4294967295 text, which switches input back on
			// and stops.
			player_id = uint.Parse( input.text );
		} catch {
			UICamera.allowInput = true;
			yield break;
		}

		Talrora.Net.ReqGetFriendPlayerInfo req = Talrora.Net.TalroraNetCommand.REQ_GET_FRIEND_PLAYER_INFO.ToRequest() as Talrora.Net.ReqGetFriendPlayerInfo;
		req.target_player_id = player_id;
		req.Connect( null, 1000 );

		while (req.IsConnecting)
		{
			yield return null;
		}

		if (req.IsError)
		{
			UICamera.allowInput = true;
			yield break;
		}

		Fade.SharedInstance.Out( 0.5f, () => {
			Hashtable hash = new Hashtable();
			// Passed on as the parsed uint, not the input text.
			hash[ "target_player_id" ] = player_id;
			TalroraApp.SharedInstance.SceneManager.GoToScene( "Scene_LoadingFriendGameData", hash );
		});
	}
}
