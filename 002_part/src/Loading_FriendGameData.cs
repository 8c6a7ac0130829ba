/*
 * Fetches a friend's data for the friend-town scene. Start reads the target player id from the
 * scene options and starts Req and BarScale together. Req runs seven server requests one after
 * another, each one a Get method that waits on its request and sets bError on failure. Each
 * success raises currentFinishCount, and BarScale eases the bar toward that count over reqCount.
 * After all seven succeed, cached character data and camera state are reset and the scene fades
 * out to Scene_FriendTown.
 */
using UnityEngine;
using Talrora;
using Talrora.Net;
using Talrora.Net.Cache;

public class Loading_FriendGameData : MonoBehaviour
{
	public UnityEngine.Transform loadBar;
	private bool	bError;

	/// <summary>
	/// Parsed with uint.Parse from the scene option's string form, which throws if that text is not
	/// a valid number.
	/// </summary>
	private uint target_player_id;

	private int		currentFinishCount;
	/// <summary>
	/// Fixed at 7 in Req, one for each request. BarScale divides by it.
	/// </summary>
	private int		reqCount;
	
	// Use this for initialization
	private void Start () 
	{
		Fade.SharedInstance.In(0.5f, () => {
			UICamera.allowInput = true;
		});
		bError = false;
		target_player_id = uint.Parse(TalroraApp.SharedInstance.SceneManager.sceneOptions["target_player_id"].ToString());
		StartCoroutine(Req());
		StartCoroutine(BarScale());
	}

	private System.Collections.IEnumerator Req()
	{
		reqCount = 7;
		
		yield return StartCoroutine(GetFriendPlayerInfo());
		// On any failure Req simply stops. No popup or scene change follows here, and the bar
		// stays at its last value.
		if(bError){
			yield break;
		}
		currentFinishCount++;
		
		yield return StartCoroutine(GetFriendTownInfo());
		if(bError){
			yield break;
		}
		currentFinishCount++;
		
		yield return StartCoroutine(GetFriendHouseList());
		if(bError){
			yield break;
		}
		currentFinishCount++;

		yield return StartCoroutine(GetFriendShopList());
		if(bError){
			yield break;
		}
		currentFinishCount++;
		
		yield return StartCoroutine(GetFriendObjectList());
		if(bError){
			yield break;
		}
		currentFinishCount++;
		
		yield return StartCoroutine(GetFriendPuzzleList());
		if(bError){
			yield break;
		}
		currentFinishCount++;
		
		yield return StartCoroutine(GetFriendPlanterList());
		if(bError){
			yield break;
		}
		currentFinishCount++;

		// These resets run only after all seven requests succeeded, just before the fade to the
		// friend town.
		CharaDataCacheManager.Clear();
		FriendWatering.ResetWateringGrid();
		Map.world = SaveDataManager.SaveData.lastWorld;
		CameraController.ResetCamInfo();

		Fade.SharedInstance.Out(0.5f, () => { 
			TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_FriendTown");
			Resources.UnloadUnusedAssets();
		});
	}

	private System.Collections.IEnumerator BarScale()
	{
		loadBar.localScale = new Vector3(0, 1, 1);
		while(true){
			// Req sets reqCount to 7 before its first yield, and it is started first, so this
			// guard only protects against dividing by zero.
			if(reqCount > 0){
				// For example, after three finished requests the target is 3/7, about 0.43.
				float v = (float)currentFinishCount / (float)reqCount;
				Vector3 scale = loadBar.localScale;
				if(scale.x != v){
					// This eases the bar by 20% of the gap each frame, the same way as in
					// Loading.BarScale.
					scale.x += (v - scale.x) * 0.2f;
					if(v - scale.x < 0.0017793594f){
						scale.x = v;
					}
					loadBar.localScale = scale;
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Each Get method follows one pattern: build the request, set the target id, connect, poll
	/// until it stops connecting, then flag an error.
	/// </summary>
	private System.Collections.IEnumerator GetFriendPlayerInfo() {
		ReqGetFriendPlayerInfo req = TalroraNetCommand.REQ_GET_FRIEND_PLAYER_INFO.ToRequest() as ReqGetFriendPlayerInfo;
		req.target_player_id = target_player_id;
		req.Connect();
		while (req.IsConnecting) {
			yield return null;
		}
		if (req.IsError){
			bError = true;
		}
	}

	private System.Collections.IEnumerator GetFriendTownInfo() {
		ReqGetFriendTownInfo req = TalroraNetCommand.REQ_GET_FRIEND_TOWN_INFO.ToRequest() as ReqGetFriendTownInfo;
		req.target_player_id = target_player_id;
		req.Connect();
		while (req.IsConnecting) {
			yield return null;
		}
		if (req.IsError){
			bError = true;
		}
	}

	private System.Collections.IEnumerator GetFriendHouseList() {
		ReqGetFriendHouseList req = TalroraNetCommand.REQ_GET_FRIEND_HOUSE_LIST.ToRequest() as ReqGetFriendHouseList;
		req.target_player_id = target_player_id;
		req.Connect();
		while (req.IsConnecting) {
			yield return null;
		}
		if (req.IsError){
			bError = true;
		}
	}

	private System.Collections.IEnumerator GetFriendShopList() {
		ReqGetFriendShopList req = TalroraNetCommand.REQ_GET_FRIEND_SHOP_LIST.ToRequest() as ReqGetFriendShopList;
		req.target_player_id = target_player_id;
		req.Connect();
		while (req.IsConnecting) {
			yield return null;
		}
		if (req.IsError){
			bError = true;
		}
	}

	private System.Collections.IEnumerator GetFriendObjectList() {
		ReqGetFriendObjectList req = TalroraNetCommand.REQ_GET_FRIEND_OBJECT_LIST.ToRequest() as ReqGetFriendObjectList;
		req.target_player_id = target_player_id;
		req.Connect();
		while (req.IsConnecting) {
			yield return null;
		}
		if (req.IsError){
			bError = true;
		}
	}

	private System.Collections.IEnumerator GetFriendPuzzleList() {
		ReqGetFriendPuzzleList req = TalroraNetCommand.REQ_GET_FRIEND_PUZZLE_LIST.ToRequest() as ReqGetFriendPuzzleList;
		req.target_player_id = target_player_id;
		req.Connect();
		while (req.IsConnecting) {
			yield return null;
		}
		if (req.IsError){
			bError = true;
		}
	}

	private System.Collections.IEnumerator GetFriendPlanterList() {
		ReqGetFriendPlanterList req = TalroraNetCommand.REQ_GET_FRIEND_PLANTER_LIST.ToRequest() as ReqGetFriendPlanterList;
		req.target_player_id = target_player_id;
		req.Connect();
		while (req.IsConnecting) {
			yield return null;
		}
		if (req.IsError){
			bError = true;
		}
	}
}
