// Stand-in for the middleware's HTTP connection manager (MCNetManager / MCNetConnection): queued real HTTP GET/POST over System.Net.Http, answers handed back on the engine's frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

// Connections wait in a queue (lower priority value first, then first come) and start from the kept object's Update,
// at most MaxRunning at a time. An answer is handed over in the next frame's Update: that Update waits for the
// request to finish (up to the timeout), so a connection always ends one frame after it started, however fast
// the host runs frames. URLs go through EngineHost.MapUrl; a refused URL ends as an error without sending.
public class MCNetManager
{
	const int MaxRunning = 4;
	static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };
	static MCNetManager instance;

	readonly List<MCNetConnection> queued = new List<MCNetConnection>();
	readonly List<MCNetConnection> running = new List<MCNetConnection>();
	int order;

	public static MCNetManager SharedInstance
	{
		get { return instance ?? (instance = new MCNetManager()); }
	}

	// Sent with every request (the code sets User-Agent).
	public Dictionary<string, string> HttpHeaders { get; } = new Dictionary<string, string>();

	public void StartConnectGet(string tag, int priority, string url, string dataType, Action<MCNetConnection> didLoad, Action<MCNetConnection> didStart)
	{
		Enqueue(new MCNetConnection(tag, priority, url, null, dataType, didLoad, didStart));
	}

	public void StartConnect(string tag, int priority, string url, byte[] postData, string dataType, Action<MCNetConnection> didLoad)
	{
		Enqueue(new MCNetConnection(tag, priority, url, postData ?? new byte[0], dataType, didLoad, null));
	}

	// Stopped connections are dropped: their callbacks are not called.
	public void StopAll()
	{
		Stop(c => true);
	}

	public void StopForTag(string tag)
	{
		Stop(c => c.Tag == tag);
	}

	void Stop(Func<MCNetConnection, bool> match)
	{
		foreach (var c in queued.Concat(running).Where(match).ToList()) c.Cancel();
		queued.RemoveAll(c => c.Stopped);
		running.RemoveAll(c => c.Stopped);
	}

	void Enqueue(MCNetConnection con)
	{
		con.Order = order++;
		queued.Add(con);
		_ = MCKeptObject.Instance;
	}

	internal void Poll()
	{
		var done = running.ToList();
		running.Clear();
		foreach (var c in done)
		{
			if (c.Stopped) continue;
			c.Finish();
			if (c.DidLoad != null) c.DidLoad(c);
		}
		while (running.Count < MaxRunning && queued.Count > 0)
		{
			var c = queued.OrderBy(q => q.Priority).ThenBy(q => q.Order).First();
			queued.Remove(c);
			running.Add(c);
			c.Begin(client, new Dictionary<string, string>(HttpHeaders));
			if (c.DidStart != null) c.DidStart(c);
		}
	}
}

public class MCNetConnection
{
	internal readonly string Tag, Url, DataType;
	internal readonly int Priority;
	internal readonly byte[] PostData;
	internal readonly Action<MCNetConnection> DidLoad, DidStart;
	internal int Order;
	internal bool Stopped;
	CancellationTokenSource cancel;
	Task task;

	internal MCNetConnection(string tag, int priority, string url, byte[] postData, string dataType, Action<MCNetConnection> didLoad, Action<MCNetConnection> didStart)
	{
		Tag = tag; Priority = priority; Url = url; PostData = postData; DataType = dataType; DidLoad = didLoad; DidStart = didStart;
	}

	public byte[] ResponseData { get; private set; }
	public bool IsError { get; private set; }
	internal int StatusCode { get; private set; }
	public WWW WWW { get; private set; }

	internal void Begin(HttpClient client, Dictionary<string, string> headers)
	{
		WWW = WWW.Holder(Url);
		string url = EngineHost.MapUrl(Url);
		if (url == null)
		{
			IsError = true;
			EngineHost.Note("HTTP refused " + Url);
			task = Task.CompletedTask;
			return;
		}
		cancel = new CancellationTokenSource();
		var request = new HttpRequestMessage(PostData == null ? HttpMethod.Get : HttpMethod.Post, url);
		foreach (var h in headers) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
		if (PostData != null)
		{
			request.Content = new ByteArrayContent(PostData);
			request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
		}
		EngineHost.Note("HTTP " + request.Method + " " + url + " (" + DataType + ")");
		task = Send(client, request, cancel.Token);
	}

	async Task Send(HttpClient client, HttpRequestMessage request, CancellationToken token)
	{
		try
		{
			using (var response = await client.SendAsync(request, token).ConfigureAwait(false))
			{
				StatusCode = (int)response.StatusCode;
				ResponseData = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
				IsError = !response.IsSuccessStatusCode;
			}
		}
		catch (Exception)
		{
			IsError = true;
			ResponseData = null;
		}
	}

	internal void Finish()
	{
		task.Wait();
		WWW.Answer(ResponseData, IsError ? "HTTP error " + StatusCode : null);
		EngineHost.Note("HTTP answer " + StatusCode + (IsError ? " error " : " ") + Url + " (" + (ResponseData == null ? 0 : ResponseData.Length) + " bytes)");
	}

	internal void Cancel()
	{
		Stopped = true;
		if (cancel != null) cancel.Cancel();
	}
}
