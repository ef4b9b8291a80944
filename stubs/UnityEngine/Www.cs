// Stand-in for the Unity engine (UnityEngine.dll): WWW and WWWForm. The request is real HTTP on a
// background thread; every http(s) URL goes to the server named by the environment variable
// SYLARIA_SERVER (default http://127.0.0.1:8765) with its path and query kept.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	/// <summary>AddField だけのフォーム。application/x-www-form-urlencoded で送る。</summary>
	public class WWWForm
	{
		internal readonly StringBuilder body = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (body.Length > 0)
				body.Append('&');
			body.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value ?? string.Empty));
		}
	}

	public class WWW : IDisposable
	{
		internal static int pending;	// 通信中の数（Engine.RunUntil が実時間を待つ）

		readonly string requestUrl;
		volatile bool done;
		byte[] data;
		string err;

		public WWW(string url) : this(url, null) { }

		/// <summary>form があれば POST、無ければ GET。</summary>
		public WWW(string url, WWWForm form)
		{
			requestUrl = url;
			byte[] post = form == null ? null : Encoding.UTF8.GetBytes(form.body.ToString());
			Interlocked.Increment(ref pending);
			new Thread(() => Fetch(post)) { IsBackground = true }.Start();
		}

		public string url { get { return requestUrl; } }
		public bool isDone { get { return done; } }
		/// <summary>
		/// Only 0 or 1 in this stub; Unity reports fractional download progress.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }

		/// <summary>終わるまでは null。失敗か 2xx 以外の時に、その説明（"404 Not Found" など）。</summary>
		public string error { get { return done ? err : null; } }

		public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }

		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }

		public Texture2D texture {
			get {
				Texture2D tex = new Texture2D(8, 8);
				tex.LoadImage(bytes);
				return tex;
			}
		}

		/// <summary>
		/// This stub does nothing here, so the request keeps running; Unity's Dispose aborts an
		/// unfinished request.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }

		void Fetch(byte[] post)
		{
			try {
				Uri uri = new Uri(requestUrl);
				if (uri.Scheme != "http" && uri.Scheme != "https")
					throw new NotSupportedException("unsupported URL " + requestUrl);
				string server = Environment.GetEnvironmentVariable("SYLARIA_SERVER");
				if (string.IsNullOrEmpty(server))
					server = "http://127.0.0.1:8765";
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create(server.TrimEnd('/') + uri.PathAndQuery);
				req.Proxy = null;
				if (post != null) {
					req.Method = "POST";
					req.ContentType = "application/x-www-form-urlencoded";
					req.ContentLength = post.Length;
					using (Stream s = req.GetRequestStream())
						s.Write(post, 0, post.Length);
				}
				try {
					using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
						data = Read(res);
				} catch (WebException e) when (e.Response is HttpWebResponse) {
					using (HttpWebResponse res = (HttpWebResponse)e.Response) {
						data = Read(res);
						err = (int)res.StatusCode + " " + res.StatusDescription;
					}
				}
			} catch (Exception e) {
				err = e.Message;
			} finally {
				done = true;
				Interlocked.Decrement(ref pending);
			}
		}

		static byte[] Read(HttpWebResponse res)
		{
			using (Stream s = res.GetResponseStream())
			using (MemoryStream m = new MemoryStream()) {
				s.CopyTo(m);
				return m.ToArray();
			}
		}
	}
}
