/*
 * Queues API requests and sends them to the server one at a time from Unity's Update loop.
 * reqQueue holds requests to send now, ordered by priority and then insertion order. reqQueueAsync
 * holds non-sync requests that failed or were deferred, and it is flushed back into reqQueue after
 * asyncInterval or whenever a sync request is enqueued. Pending non-sync requests are written to
 * an encrypted cache file on pause or quit when IsAsyncQueueSavable is set. LoadAsyncQueue
 * rebuilds them through ToRequest and Unpack. The same object also corrects the server time offset
 * and shows a delayed mini loading indicator.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using MsgPack;
using Talrora.Net;

public class TalroraRequestManager : MonoBehaviour
{
	static readonly string NET_TAG = "TalroraRequestManager";
	
	public static TalroraRequestManager SharedInstance { get; private set; }
	
	List<ReqInfo> reqQueue = new List<ReqInfo>();
	List<ReqInfo> reqQueueAsync = new List<ReqInfo>();
	
	/// <summary>
	/// Measured in the units MCSystem.GetUnixTimeNow returns; asyncInterval is compared against
	/// differences of those values.
	/// </summary>
	ulong asyncLastTime;
	public ulong asyncInterval = 300;
	
	/// <summary>
	/// Increases by one for each queued or restored request and serves as its identity:
	/// de-duplication compares addOrder, not object references.
	/// </summary>
	int addOrder;
	/// <summary>
	/// True while a request is in flight; cleared only in DidLoad's completion callback, so at most
	/// one request is outstanding.
	/// </summary>
	bool bRequesting;
	
	private class ReqInfo
	{
		/// <summary>
		/// Lower priority values are sent first; 1000 is the default used by EnqueueConnect and by
		/// requests restored from file.
		/// </summary>
		public ReqInfo(Talrora.Net.ReqApiBase _req, int order, int _priority = 1000)
		{
			req = _req;
			addOrder = order;
			priority = _priority;
		}
		
		public Talrora.Net.ReqApiBase req { get; private set; }
		public int addOrder { get; private set; }
		public int priority { get; private set; }
	}
	
	void Awake()
	{
		// Starting the timer here makes the first deferred flush wait a full interval after
		// startup.
		asyncLastTime = MeldavelMC.Unity.MCSystem.GetUnixTimeNow();
		
		IsAsyncQueueSavable = false;
		
		addOrder = 0;
		bRequesting = false;
		
		SharedInstance = this;
	}
	
	void Start()
	{
		MCNetManager.SharedInstance.HttpHeaders["User-Agent"] = "talrora/" + Talrora.ClientVersion.CurrentVersion + " " + SystemInfo.operatingSystem + " unity";
	}
	
	void OnDestroy()
	{
		SharedInstance = null;
	}
	
	void Update()
	{
		UpdateRequest();
		UpdateAsync();
		
		MiniLoadingMng.Update();
	}
	
	void OnApplicationPause(bool pause)
	{
		// Pausing saves the deferred requests to disk. Resuming deletes the file while the queues
		// are still in memory, so a quit after resume does not reload stale entries.
		if (pause)
		{
			asyncLastTime = MeldavelMC.Unity.MCSystem.GetUnixTimeNow();
			
			SaveAsyncQueue();
		}
		else
		{
			DeleteAsyncFile();
		}
	}
	
	void OnApplicationQuit()
	{
		// In-flight requests are cancelled before saving so their non-sync entries are written
		// from the queues instead of completing.
		StopAll();
		SaveAsyncQueue();
	}
	
	/// <summary>
	/// APIリクエストを積みます.
	/// </summary>
	public void EnqueueConnect(Talrora.Net.ReqApiBase req, int priority = 1000)
	{
		// A sync request first pulls all deferred requests back into the send queue. A non-sync
		// request joins the deferred queue while it is non-empty, so it cannot overtake earlier
		// deferred ones.
		List<ReqInfo> queue = reqQueue;
		
		if (req.IsSync)
			LoadReqFromAsync();
		else if (reqQueueAsync.Count > 0)
			queue = reqQueueAsync;
		
		var info = new ReqInfo(req, addOrder++, priority);
		queue.Add(info);
	}
	
	/// <summary>
	/// APIリクエスト停止
	/// </summary>
	public void StopRequest()
	{
		// Copies pending non-sync requests into the deferred queue without duplicates, restores
		// addOrder order and drops everything else, including pending sync requests.
		RestoreAsync();
		SortAsyncOrder();
		reqQueue.Clear();
		
		asyncLastTime = MeldavelMC.Unity.MCSystem.GetUnixTimeNow();
	}
	
	/// <summary>
	/// すべて強制に停止.
	/// </summary>
	void StopAll()
	{
		MCNetManager.SharedInstance.StopForTag(NetTag(true));
		MCNetManager.SharedInstance.StopForTag(NetTag(false));
	}
	
	//--------------------------------------------------
	// プロパティ
	//--------------------------------------------------
	public string NetTag(bool bSync)
	{
		if (bSync)
		{
			return NET_TAG + "Sync";
		}
		else
		{
			return NET_TAG;
		}
	}
	
	public bool IsRequest
	{
		// Stays true while a request is in flight, because the head entry is removed only when its
		// response arrives.
		get { return reqQueue.Count > 0; }
	}
	
	public bool IsAsyncQueueSavable { get; set; }
	public bool IsForceIgnoreServerError { get; set; }
	
	//--------------------------------------------------
	// 便利メソッド
	//--------------------------------------------------
	/// <summary>
	/// 非同期通信の間隔を待たず強制に行います.
	/// </summary>
	public void ForceRequestAsync()
	{
		// Zero makes the elapsed-time check in UpdateAsync pass on the next frame.
		asyncLastTime = 0;
	}
	
	//--------------------------------------------------
	// 内部
	//--------------------------------------------------
	void UpdateRequest()
	{
		if (bRequesting)
			return;
		
		if (reqQueue.Count <= 0)
			return;
		
		if (string.IsNullOrEmpty(TalroraApp.SharedInstance.VersionManager.GetApiServer()))
			return;
		
		bRequesting = true;
		
		// Example: priority 500 sorts before priority 1000. Two entries with priority 1000 and
		// addOrder 5 and 7 keep that order.
		reqQueue.Sort((a, b) =>
		{
			if (a.priority == b.priority)
				return a.addOrder - b.addOrder;
			else
				return a.priority - b.priority;
		});
		
		var info = reqQueue[0];
		info.req.ConnectToServer(TalroraApp.SharedInstance.VersionManager.GetApiServer(), (con) =>
		{
			// When a non-sync request fails, it is copied to the deferred queue. The loop then
			// looks for any sync request behind it. With [A failed, B, C] all non-sync, the search
			// reaches the end, so A is removed, B and C are deferred and the send queue is
			// emptied. With [A failed, B sync], the search stops at B and the queue is kept, so B
			// is sent next.
			if (con == null || con.IsError || con.ResponseData == null || con.ResponseData.Length <= 0)
			{
				if (!info.req.IsSync)
				{
					AddAsyncQueue(info);
					
					int cnt = 1;
					for (cnt = 1; cnt < reqQueue.Count; cnt++)
					{
						if (reqQueue[cnt].req.IsSync)
						{
							break;
						}
					}
					
					if (cnt == reqQueue.Count)
					{
						MeldavelMC.Unity.ListHelper.Dequeue(reqQueue);
						RestoreAsync();
						reqQueue.Clear();
					}
				}
			}
			
			MeldavelMC.Unity.ListHelper.Dequeue(reqQueue);
			
			// DidLoad receives the connection even on failure, and may receive null. The next
			// request can start only after it calls back.
			info.req.DidLoad(con, () =>
			{
				bRequesting = false;
			});
		});
	}
	
	void UpdateAsync()
	{
		if (bRequesting)
			return;

		// The timer resets even when nothing is queued or the network is unreachable, so the next
		// attempt waits another full interval.
		if (MeldavelMC.Unity.MCSystem.GetUnixTimeNow() - asyncLastTime < asyncInterval)
			return;
		asyncLastTime = MeldavelMC.Unity.MCSystem.GetUnixTimeNow();
		
		if (reqQueueAsync.Count <= 0)
			return;
		
		if (!Reachability.IsReachable())
			return;

		LoadReqFromAsync();
	}
	
	void LoadReqFromAsync()
	{
		reqQueue.AddRange(reqQueueAsync);
		reqQueueAsync.Clear();
	}
	
	/// <summary>
	/// Only copies entries; callers clear reqQueue themselves afterwards.
	/// </summary>
	void RestoreAsync()
	{
		foreach (var info in reqQueue)
		{
			if (info.req.IsSync)
				continue;
			
			AddAsyncQueue(info);
		}
	}
	
	void AddAsyncQueue(ReqInfo info)
	{
		foreach (var a in reqQueueAsync)
		{
			if (a.addOrder == info.addOrder)
				return;
		}
		
		reqQueueAsync.Add(info);
	}
	
	void SortAsyncOrder()
	{
		reqQueueAsync = reqQueueAsync.OrderBy(p => p.addOrder).ToList();
	}
	
	/// <summary>
	/// 非同期リクエスト保存
	/// </summary>
	public void SaveAsyncQueue()
	{
		// Merges the deferred queue with non-sync requests still waiting to send, skipping any
		// addOrder already present, and sorts by addOrder. The result is written as a flat array
		// of command and packed-value pairs, so two requests give four slots. The array is
		// MessagePack-encoded, DES-encrypted and written under a hashed file name in the caches
		// directory.
		if (!IsAsyncQueueSavable)
			return;
		
		var newList = new List<ReqInfo>(reqQueueAsync);
		foreach (var info in reqQueue)
		{
			if (info.req.IsSync)
				continue;
			
			int i = 0;
			for (i = 0; i < newList.Count; i++)
			{
				if (newList[i].addOrder == info.addOrder)
					break;
			}
			
			if (i != newList.Count)
				continue;
			
			newList.Add(info);
		}
		newList = newList.OrderBy(p => p.addOrder).ToList();
		
		var dataList = new object[newList.Count * 2];
		for (int i = 0, max = newList.Count; i < max; i++)
		{
			dataList[i * 2] = (int)newList[i].req.Command;
			dataList[i * 2 + 1] = newList[i].req.Pack();
		}
		
		var packer = new BoxingPacker();
		var bin = packer.Pack(dataList);
		bin = DesCrypt.Encrypt(System.Text.Encoding.UTF8.GetBytes(Talrora.ClientDefine.AsyncReqKey), bin);
		
		System.IO.File.WriteAllBytes(MeldavelMC.Unity.MCSystem.CachesDirectoryPath + "/" + MD5Hash.ComputeHash("async.dat"), bin);
	}
	
	public void ClearAsyncQueue()
	{
		reqQueueAsync.Clear();
	}
	
	public void DeleteAsyncFile(bool bForce = false)
	{
		if (!bForce && !IsAsyncQueueSavable)
			return;
		System.IO.File.Delete(MeldavelMC.Unity.MCSystem.CachesDirectoryPath + "/" + MD5Hash.ComputeHash("async.dat"));
	}
	
	/// <summary>
	/// 非同期リクエスト復帰
	/// </summary>
	public bool LoadAsyncQueue()
	{
		// Must match the path built in SaveAsyncQueue and DeleteAsyncFile.
		string loadPath = MeldavelMC.Unity.MCSystem.CachesDirectoryPath + "/" + MD5Hash.ComputeHash("async.dat");
		if (!System.IO.File.Exists(loadPath))
			return false;
		
		// Loading replaces the deferred queue instead of merging with it.
		reqQueueAsync.Clear();
		var bin = System.IO.File.ReadAllBytes(loadPath);
		bin = DesCrypt.Decrypt(System.Text.Encoding.UTF8.GetBytes(Talrora.ClientDefine.AsyncReqKey), bin);
		
		var packer = new BoxingPacker();
		object[] dataList = (object[])packer.Unpack(bin);
		// Each pair is read as command then packed values; an odd trailing element would be
		// ignored.
		for (int i = 0; i < dataList.Length / 2; i++)
		{
			Talrora.Net.TalroraNetCommand cmd = (Talrora.Net.TalroraNetCommand)System.Convert.ToInt32(dataList[i * 2]);
			Talrora.Net.ReqApiBase req = cmd.ToRequest();
			int count = 0;
			req.Unpack((object[])dataList[i * 2 + 1], ref count);
			
			// Priority is not stored in the file, so restored requests get fresh addOrder values
			// and the default priority.
			var info = new ReqInfo(req, addOrder++);
			AddAsyncQueue(info);
		}
		
		System.IO.File.Delete(loadPath);
		return true;
	}
	
	/// <summary>
	/// 指定したプレイヤーId以外のリクエストが非同期キューに来てる場合、それを削除します.
	/// </summary>
	public void CheckPlayerIdAsyncReq(uint player_id)
	{
		// Matches are collected first because removing from a list while enumerating it with
		// foreach throws.
		var tmpList = new List<ReqInfo>();
		foreach (var info in reqQueueAsync)
		{
			if (info.req.player_id != player_id)
				tmpList.Add(info);
		}
		
		foreach (var info in tmpList)
		{
			reqQueueAsync.Remove(info);
		}
	}
	
	/// <summary>
	/// サーバータイム取得取得補正.
	/// </summary>
	public void FixServerTime(System.Action callback = null)
	{
		if (Talrora.Net.ReqLoginHelper.LastLoginType == Talrora.Net.TalroraLoginType.None)
		{
			if (callback != null)
				callback();
			return;
		}
		
		// Overlapping calls return at once and run their callback without waiting for the pending
		// request.
		if (bReqServerTime)
		{
			if (callback != null)
				callback();
			return;
		}
		
		bReqServerTime = true;
		
		Talrora.SystematicLoading.Create();
		Talrora.Net.TalroraNetCommand.REQ_GET_SERVER_TIME.ToRequest().Connect((IsError, res) =>
		{
			Talrora.SystematicLoading.Destroy();
			bReqServerTime = false;
			
			if (IsError)
			{
				if (callback != null)
					callback();
				return;
			}
			else
			{
				var info = res.Result[Talrora.Net.ServerClassCode.roc_server_time] as Talrora.Net.roc_server_time;
				if (info == null)
				{
					if (callback != null)
						callback();
					return;
				}
				
				// The offset is the server time minus local time: server 1000 against local 990
				// stores 10.
				MeldavelMC.Unity.MCSystem.ServerTimeGap = info.server_time - (long)MeldavelMC.Unity.MCSystem.GetUnixTimeNow();
				
				if (callback != null)
					callback();
			}
		});
	}
	public bool bReqServerTime;
	
	//--------------------------------------------------
	// ミニローディング表示管理
	//--------------------------------------------------
	static class MiniLoadingMng
	{
		static int count;

		static readonly int AppearWaitFrame;
		static readonly int DisppearWaitFrame;

		static MiniLoadingMng()
		{
			AppearWaitFrame = 150;
			DisppearWaitFrame = 30;
			count = 0;
		}
		
		/// <summary>
		/// Shows the indicator only after more than 150 consecutive frames with a pending request.
		/// It hides it only after more than 30 consecutive idle frames. The counter resets whenever
		/// the state it is timing is interrupted.
		/// </summary>
		public static void Update()
		{
			if (Talrora.SystematicLoading.goMini == null)
			{
				if (TalroraRequestManager.SharedInstance.IsRequest)
				{
					if (++count > AppearWaitFrame)
						Talrora.SystematicLoading.CreateMini();
				}
				else
				{
					count = 0;
				}
			}
			else
			{
				if (TalroraRequestManager.SharedInstance.IsRequest)
				{
					count = 0;
				}
				else
				{
					if (++count > DisppearWaitFrame)
						Talrora.SystematicLoading.DestroyMini();
				}
			}
		}
	}
}
