// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through System.Net.Http, every URL passed through EngineHost.MapUrl first.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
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

		sealed class Reply { public int status; public byte[] body; public string error; public Dictionary<string, string> headers; }

		readonly Task<Reply> task;
		bool done;
		string err;
		byte[] data;
		Dictionary<string, string> replyHeaders = new Dictionary<string, string>();

		public string url { get; }

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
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
				var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach (var h in resp.Headers.Concat(resp.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
				int status = (int)resp.StatusCode;
				return new Reply { status = status, body = body, headers = headers, error = resp.IsSuccessStatusCode ? null : status + " " + resp.ReasonPhrase };
			}
			catch (Exception e)
			{
				return new Reply { body = new byte[0], headers = new Dictionary<string, string>(), error = e.InnerException?.Message ?? e.Message };
			}
		}

		void Poll()
		{
			if (done || task == null || !task.IsCompleted) return;
			Reply r = task.Result;
			data = r.body;
			err = r.error;
			replyHeaders = r.headers;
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
		public Dictionary<string, string> responseHeaders { get { Poll(); return replyHeaders; } }
		public void Dispose() { }

		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
		public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);
	}

	public sealed class WWWForm
	{
		readonly List<(string name, string value)> fields = new List<(string, string)>();
		readonly List<(string name, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();
		readonly Hashtable headerTable = new Hashtable();
		readonly string boundary = "StandIn" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) => fields.Add((fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) =>
			files.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));

		// The same table every time, so headers the caller adds to it stay.
		public Hashtable headers
		{
			get
			{
				headerTable["Content-Type"] = files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + boundary;
				return headerTable;
			}
		}

		public byte[] data
		{
			get
			{
				if (files.Count == 0)
					return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.name) + "=" + WWW.EscapeURL(f.value))));
				var ms = new MemoryStream();
				void Text(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
				foreach (var f in fields)
					Text("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"\r\n\r\n" + f.value + "\r\n");
				foreach (var f in files)
				{
					Text("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.file + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n");
					ms.Write(f.data, 0, f.data.Length);
					Text("\r\n");
				}
				Text("--" + boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}
}
