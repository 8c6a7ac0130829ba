/*
 * Moves the player to a friend's town: a single MapManager stays alive, later copies destroy
 * themselves, and GoFriendTown stores the friend's id in FriendTown.playerID before starting the
 * sequence. The sequence starts a half-second fade-out, then sends seven friend-data requests one
 * after another, each waiting until its request stops connecting. Once the fade has also finished,
 * it loads the friend town scene.
 */
using UnityEngine;
using System.Collections;
using Talrora;
using Talrora.Net;

public class MapManager : MonoBehaviour {

	/// <summary>
	/// Stays true from the start of the fade-out until the fade callback clears it; GoFriendTownEX
	/// waits on it before switching scenes.
	/// </summary>
	public static bool bFade = false;

	public static MapManager instance = null;
	void Awake()
	{
		if ( instance == null ) {

			instance = this;
		} else {

			Destroy( gameObject );
		}
	}

	public void GoFriendTown( uint pID )
	{
		FriendTown.playerID = pID;
		// Every request below reads FriendTown.playerID, so it has to be set before the coroutine
		// starts.
		StartCoroutine( instance.GoFriendTownEX() );
	}

	IEnumerator GoFriendTownEX()
	{
		bFade = true;
		Fade.SharedInstance.Out( 0.5f, () => { bFade = false; } );

		// Each request starts only after the previous one has finished, so the seven calls never
		// overlap.
		yield return StartCoroutine( GetFriendPlayerInfo() );
		yield return StartCoroutine( GetFriendTownInfo() );
		yield return StartCoroutine( GetFriendHouseList() );
		yield return StartCoroutine( GetFriendShopList() );
		yield return StartCoroutine( GetFriendObjectList() );
		yield return StartCoroutine( GetFriendPuzzleList() );
		yield return StartCoroutine( GetFriendPlanterList() );

		// The requests can finish before the fade does, so the scene change waits until the screen
		// is fully faded.
		while ( bFade ) {
			yield return null;
		}

		TalroraApp.SharedInstance.SceneManager.GoToScene( "Scene_FriendTown", null );

	}

	IEnumerator GetFriendPlayerInfo()
	{
		var req = (Talrora.Net.ReqGetFriendPlayerInfo)Talrora.Net.TalroraNetCommand.REQ_GET_FRIEND_PLAYER_INFO.ToRequest();
		req.target_player_id = FriendTown.playerID;
		req.Connect( null, 1000 );

		// Polls once a frame until the request is no longer connecting, and only then lets the
		// next request start.
		while ( req.IsConnecting ) {
			yield return null;
		}

		if ( req.IsError ) {

		}
	}

	IEnumerator GetFriendTownInfo()
	{
		var req = (Talrora.Net.ReqGetFriendTownInfo)Talrora.Net.TalroraNetCommand.REQ_GET_FRIEND_TOWN_INFO.ToRequest();
		req.target_player_id = FriendTown.playerID;
		req.Connect( null, 1000 );
		
		while ( req.IsConnecting ) {
			yield return null;
		}
		
		if ( req.IsError ) {
			
		}
	}

	IEnumerator GetFriendHouseList()
	{
		var req = (Talrora.Net.ReqGetFriendHouseList)Talrora.Net.TalroraNetCommand.REQ_GET_FRIEND_HOUSE_LIST.ToRequest();
		req.target_player_id = FriendTown.playerID;
		req.Connect( null, 1000 );
		
		while ( req.IsConnecting ) {
			yield return null;
		}
		
		if ( req.IsError ) {
			
		}
	}

	IEnumerator GetFriendShopList()
	{
		var req = (Talrora.Net.ReqGetFriendShopList)Talrora.Net.TalroraNetCommand.REQ_GET_FRIEND_SHOP_LIST.ToRequest();
		req.target_player_id = FriendTown.playerID;
		req.Connect( null, 1000 );
		
		while ( req.IsConnecting ) {
			yield return null;
		}
		
		if ( req.IsError ) {
			
		}
	}

	IEnumerator GetFriendObjectList()
	{
		var req = (Talrora.Net.ReqGetFriendObjectList)Talrora.Net.TalroraNetCommand.REQ_GET_FRIEND_OBJECT_LIST.ToRequest();
		req.target_player_id = FriendTown.playerID;
		req.Connect( null, 1000 );
		
		while ( req.IsConnecting ) {
			yield return null;
		}
		
		if ( req.IsError ) {
			
		}
	}

	IEnumerator GetFriendPuzzleList()
	{
		var req = (Talrora.Net.ReqGetFriendPuzzleList)Talrora.Net.TalroraNetCommand.REQ_GET_FRIEND_PUZZLE_LIST.ToRequest();
		req.target_player_id = FriendTown.playerID;
		req.Connect( null, 1000 );
		
		while ( req.IsConnecting ) {
			yield return null;
		}
		
		if ( req.IsError ) {
			
		}
	}

	IEnumerator GetFriendPlanterList()
	{
		var req = (Talrora.Net.ReqGetFriendPlanterList)Talrora.Net.TalroraNetCommand.REQ_GET_FRIEND_PLANTER_LIST.ToRequest();
		req.target_player_id = FriendTown.playerID;
		req.Connect( null, 1000 );
		
		while ( req.IsConnecting ) {
			yield return null;
		}
		
		if ( req.IsError ) {
			
		}
	}
}
