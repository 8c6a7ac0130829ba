// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through System.Net.Http, every URL passed through EngineHost.MapUrl first.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };

		sealed class Reply { public int status; public byte[] body; public string error; }

		readonly Task<Reply> task;
		bool done;
		string err;
		byte[] data;

		public string url { get; }

		// A request with post data is a POST, else a GET; a refused URL fails at once with error "refused".
		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			string target = EngineHost.MapUrl(url);
			if (target == null)
			{
				done = true;
				err = "refused";
				data = new byte[0];
				EngineHost.Note("HTTP refused " + url);
				return;
			}
			var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
			string contentType = "application/x-www-form-urlencoded";
			if (headers != null)
				foreach (DictionaryEntry h in headers)
				{
					string key = h.Key.ToString(), value = h.Value?.ToString() ?? "";
					if (key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = value;
					else if (!key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) req.Headers.TryAddWithoutValidation(key, value);
				}
			if (postData != null)
			{
				req.Content = new ByteArrayContent(postData);
				req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
			}
			EngineHost.Note("HTTP " + req.Method + " " + target);
			task = Send(req);
			Engine.requests.Add(this);
		}

		// For other stand-ins in this assembly that send on their own: a WWW that only holds the answer they give it.
		WWW(string url, bool holder) { this.url = url; }
		internal static WWW Holder(string url) => new WWW(url, true);
		internal void Answer(byte[] bytes, string error)
		{
			data = bytes ?? new byte[0];
			err = error;
			done = true;
		}

		static async Task<Reply> Send(HttpRequestMessage req)
		{
			try
			{
				using HttpResponseMessage resp = await client.SendAsync(req).ConfigureAwait(false);
				byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				int status = (int)resp.StatusCode;
				return new Reply { status = status, body = body, error = resp.IsSuccessStatusCode ? null : status + " " + resp.ReasonPhrase };
			}
			catch (Exception e)
			{
				return new Reply { body = new byte[0], error = e.InnerException?.Message ?? e.Message };
			}
		}

		void Poll()
		{
			if (done || task == null || !task.IsCompleted) return;
			Reply r = task.Result;
			data = r.body;
			err = r.error;
			done = true;
			EngineHost.Note("HTTP answered " + url + ": " + (err ?? r.status.ToString()) + " (" + data.Length + " bytes)");
		}

		// Lets the frame loop wait a little for the network, so frames don't race past a pending answer.
		internal static void WaitForAny(List<WWW> list, int milliseconds)
		{
			Task[] pending = list.Where(w => !w.done && !w.task.IsCompleted).Select(w => (Task)w.task).ToArray();
			if (pending.Length > 0) Task.WaitAny(pending, milliseconds);
		}

		public bool isDone { get { Poll(); return done; } }
		public string error { get { Poll(); return err; } }
		public byte[] bytes { get { Poll(); return data ?? new byte[0]; } }
		public string text => Encoding.UTF8.GetString(bytes);
		public float progress => isDone ? 1f : 0f;
		public void Dispose() { }

		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
		public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);
	}

	public sealed class WWWForm
	{
		readonly Hashtable headerTable = new Hashtable();

		// Nothing sends the form's own data, so its fields go nowhere.
		public void AddField(string fieldName, string value) { }

		// The same table every time, so headers the caller adds to it stay.
		public Hashtable headers
		{
			get
			{
				headerTable["Content-Type"] = "application/x-www-form-urlencoded";
				return headerTable;
			}
		}
	}
}
