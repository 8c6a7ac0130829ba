// The game-server stand-in's HTTP side: version file, downloads and the game API on 127.0.0.1.
// A plain stand-in that lets the client run; it is not the real game's rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Talrora.Net;

namespace GameServer
{
	public partial class Server
	{
		HttpListener listener;
		public string BaseAddress { get; private set; }
		public Action<string> Log;
		/// <summary>Every API request served, in order: api name and its form.</summary>
		public List<KeyValuePair<string, Dictionary<string, string>>> Requests = new List<KeyValuePair<string, Dictionary<string, string>>>();
		/// <summary>The version row's app / android numbers; a raised android asks for an update (the client reads only the row whose app is its own).</summary>
		public int AppVersion = (int)Talrora.ClientVersion.CurrentVersion, AndroidVersion = (int)Talrora.ClientVersion.AndroidVersion;

		public void Start(int port = 0)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			BaseAddress = "http://127.0.0.1:" + port;
			listener = new HttpListener();
			listener.Prefixes.Add(BaseAddress + "/");
			listener.Start();
			new Thread(Loop) { IsBackground = true }.Start();
		}

		void Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); } catch (Exception) { return; }
				try { Serve(ctx); }
				catch (Exception e) { Log?.Invoke("server error: " + e); ctx.Response.StatusCode = 500; }
				try { ctx.Response.Close(); } catch (Exception) { }
			}
		}

		void Serve(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath;
			byte[] body;
			if (path == "/data/common/version.dat") body = VersionFile();
			else if (path.StartsWith("/data/file/")) body = DownloadFile(path.Substring("/data/file/".Length));
			else if (path.StartsWith("/game/api/") && path.EndsWith(".php"))
			{
				string api = path.Substring(10, path.Length - 14);
				string raw = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
				body = Api(api, raw);
			}
			else body = null;
			Log?.Invoke(ctx.Request.HttpMethod + " " + path + (body == null ? " -> 404" : ""));
			if (body == null) { ctx.Response.StatusCode = 404; return; }
			ctx.Response.ContentLength64 = body.Length;
			ctx.Response.OutputStream.Write(body, 0, body.Length);
		}

		/// <summary>The version file: MsgPack rows, zlib, then the same TDES as the client's MCEncryptHelper.</summary>
		byte[] VersionFile()
		{
			object[] row = { AppVersion, 1, BaseAddress, BaseAddress, BaseAddress + "/store/ios", BaseAddress + "/store/android",
				1, 1, 1, 1, 1, 1, 1, 1, AndroidVersion };
			byte[] packed = new MsgPack.BoxingPacker().Pack(new object[] { row });
			return MeldavelMC.Unity.IO.MCEncryptHelper.EncryptData(Talrora.ClientDefine.TDesKey, Ionic.Zlib.ZlibStream.CompressBuffer(packed));
		}

		/// <summary>Parses "k=v&amp;k=v" as ReqApiBase writes it.</summary>
		public static Dictionary<string, string> ParseForm(string raw)
		{
			var form = new Dictionary<string, string>();
			foreach (string pair in raw.Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq < 0) continue;
				form[pair.Substring(0, eq)] = WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			return form;
		}

		/// <summary>The secret_key the client computes: MD5 of the lower-cased post data, the session id and the secret.</summary>
		public static string SecretKey(string postData, string sessionId)
		{
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(postData.ToLower() + "&session_id=" + sessionId + "YOUR_SECRET_KEY"));
			return Convert.ToHexString(hash).ToLower();
		}

		/// <summary>A response as the client reads it: XOR 154 over zlib(MsgPack([result, entries...])).</summary>
		public static byte[] Encode(object[] message)
		{
			byte[] data = Ionic.Zlib.ZlibStream.CompressBuffer(new MsgPack.BoxingPacker().Pack(message));
			for (int i = 0; i < data.Length; i++) data[i] = (byte)(data[i] ^ 154);
			return data;
		}
	}
}
