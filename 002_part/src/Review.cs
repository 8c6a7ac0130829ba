/*
 * Shows a yes/no review prompt at most once per two-day window and, if the player accepts, runs a
 * maintenance request and then opens an external page. Create checks and records the window
 * through CanReview, then spawns a GameObject that carries this component. Start blocks UI input
 * and opens the popup. DidTapYes and DidTapNo run the caller's delegate first. Yes then starts the
 * request coroutine and No goes straight to DidEndDialog, which restores input and destroys the
 * object.
 */
using System;
using System.Collections;
using UnityEngine;

using Talrora;
using Talrora.Net;
using Talrora.Net.Cache;
using MeldavelMC;
using MeldavelMC.Unity;

public class Review : MonoBehaviour
{
  const string reviewTextKey = "TUTORIAL_000";
	/// <summary>
	/// Two days in seconds: 2 * 24 * 3600 = 172800.
	/// </summary>
	const ulong reviewPopupViewedTerm = 2 * 24 * 3600UL;

  bool bError;
  Action didTapYesDelegate;
  Action didTapNoDelegate;

  public static void Create(Action _didTapYesDelegate = null, Action _didTapNoDelegate = null)
  {
		//レビュー表示条件を満たさない場合は何もしない
		if (CanReview() == false)
			return;
		
    var gameObject = new GameObject("Review");
    var instance = gameObject.AddComponent<Review>();
    instance.didTapYesDelegate = _didTapYesDelegate;
    instance.didTapNoDelegate = _didTapNoDelegate;
  }

  void Start()
  {
    UICamera.allowInput = false;
    CreatePopupReview();
  }

	static bool CanReview()
	{
		//プレイヤー情報を取得して、最後にレビューしてから48時間経っていなければfalse
		roc_player_info playerInfo = (roc_player_info)TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_player_info);
		ulong lastReviewDateTime = SaveDataManager.SaveData.lastReviewPopupViewedTime;
		ulong currentTime = MCSystem.GetUnixTimeNow();
		// The subtraction is unsigned. If the last view was 100000 seconds ago, then 172800 >
		// 100000 and the prompt is skipped.
		if (reviewPopupViewedTerm > (currentTime - lastReviewDateTime))
			return false;
		
		//レビュー開始時刻の更新
		SaveDataManager.SaveData.lastReviewPopupViewedTime = currentTime;
		
		//ローカルに保存
		if (SaveDataManager.Save() == false)
			return false;

		return true;
  }

  IEnumerator Req()
  {
    UICamera.allowInput = false;

    var req = (ReqGetMaintenance)TalroraNetCommandExtension.ToRequest(TalroraNetCommand.REQ_GET_MAINTENANCE);
    req.player_id = 1;
    req.language_id = 1;

    // The inner coroutine runs to completion and sets bError if the request reports an error.
    yield return StartCoroutine(Req(req));

    if (bError)
    {
      DidEndDialog();
      yield break;
    }

    // キャッシュからメンテナンス情報を取得
    roc_maintenance_info review_info = (roc_maintenance_info)TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_maintenance_info);

		//レビューサイトに飛ばす
		Application.OpenURL("http://www.google.co.jp");

    // 終了
    DidEndDialog();
  }

  IEnumerator Req(ReqApiBase req)
  {
    req.Connect(null, 1000);

    while (req.IsConnecting)
    {
      yield return null;
    }

    if (req.IsError)
    {
      bError = true;
      yield break;

    }
  }

	void CreatePopupReview()
	{
		PopUpWindowFactory.CreateYesNoLocalize(reviewTextKey, DidTapYes, DidTapNo, false);
	}

  void DidEndDialog()
  {
    UICamera.allowInput = true;
    GameObject.Destroy(gameObject);
  }

  void DidTapYes()
  {
    didTapYesDelegate?.Invoke();
    StartCoroutine(Req());
  }

  void DidTapNo()
  {
    didTapNoDelegate?.Invoke();
    DidEndDialog();
  }
}
