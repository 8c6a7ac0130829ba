/*
 * Fetches all game data as a fixed sequence of server requests run in a coroutine, then
 * initializes GameDataManager. Callers start it with RequestGameDataAll and poll IsBlocking. When
 * IsBlocking turns false, a null FailedReq means every request succeeded.
 */
using Talrora.Net;
using System.Collections;
using UnityEngine;

/// <summary>
/// ゲームデータをリクエストするコンポーネントアタッチ用クラス(コルーチンしか使えないため)
/// </summary>
public class RequestHelper : MonoBehaviour
{
	/// <summary>
	/// リクエストで全てのゲームデータを取得する。
	/// </summary>
	public void RequestGameDataAll()
	{
		this.IsBlocking = true;
		// Cleared so a result from an earlier run is not mistaken for this one.
		this.FailedReq = null;
		this.StartCoroutine(ReqAll());
	}

	/// <summary>
	/// 全てのゲームデータをリクエストする。
	/// </summary>
	/// <returns></returns>
	IEnumerator ReqAll()
	{
		// 失敗しても再試行しないのでWebAPIを叩くリクエストの順番が決まっていたらフリーズになる
		// 優先順にソートしている
		var commands = new TalroraNetCommand[]
		{
			TalroraNetCommand.REQ_GET_PLAYER_INFO,
			TalroraNetCommand.REQ_GET_TOWN_INFO,
			TalroraNetCommand.REQ_GET_DECORATION_LIST,
			TalroraNetCommand.REQ_GET_HOUSE_LIST,
			TalroraNetCommand.REQ_GET_OBJECT_LIST,
			TalroraNetCommand.REQ_GET_PLANTER_LIST,
			TalroraNetCommand.REQ_GET_PUZZLE_LIST,
			TalroraNetCommand.REQ_GET_SHOP_LIST,
			TalroraNetCommand.REQ_GET_QUEST_LIST,
			TalroraNetCommand.REQ_GET_TOTAL_INFO,
			TalroraNetCommand.REQ_GET_HARVEST_LIST,
			TalroraNetCommand.REQ_GET_FRIEND_TAP_PLAYER_LIST,
			TalroraNetCommand.REQ_GET_BACK_OBJECT_LIST,
			TalroraNetCommand.REQ_GET_GACHA_LIST,
			TalroraNetCommand.REQ_GET_GACHA_PLAY_LIST
		};

		// Progress counters: if the third request fails, ReqFinishCount stays 2 of 15.
		this.ReqMaxCount = commands.Length;
		this.ReqFinishCount = 0;

		foreach (var cmd in commands)
		{
			var req = cmd.ToRequest();
			yield return this.StartCoroutine(Req(req));

			// The first error stops the sequence, and later commands are not sent.
			if (req.IsError)
			{
				this.FailedReq = req;
				this.IsBlocking = false;
				yield break;
			}

			this.ReqFinishCount++;
		}
		
		// 今は作りっぱなしでOK
		Talrora.GameDataManager.Init();

		this.IsBlocking = false;
	}

	IEnumerator Req(ReqApiBase req)
	{
		// Polls IsConnecting each frame until the request ends, whether it succeeded or failed.
		req.Connect(null, 1000);

		while (req.IsConnecting)
		{
			yield return null;
		}
	}

	/// <summary>
	/// True from RequestGameDataAll until the sequence finishes or fails.
	/// </summary>
	public bool IsBlocking
	{
		get;
		private set;
	}

	/// <summary>
	/// The request that failed; null after full success or while requests are still running.
	/// </summary>
	public ReqApiBase FailedReq
	{
		get;
		private set;
	}

	public int ReqMaxCount
	{
		get;
		private set;
	}

	public int ReqFinishCount
	{
		get;
		private set;
	}
}
