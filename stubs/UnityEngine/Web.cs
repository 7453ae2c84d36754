// Stand-in for Unity 4's WWW and WWWForm: real HTTP. When the setting GAME_WEB_STANDIN is set
// (e.g. http://127.0.0.1:8765), every request goes to that server instead, keeping the original
// path, query and form, with the original host in the header X-Original-Host. A request is answered
// before the next frame. Ping answers 1 ms at
// once: the only hosts pinged are the Photon cloud's, which the PUN stand-in puts on this machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> campos = new List<KeyValuePair<string, string>> ();
		public void AddField (string k, string v) { campos.Add (new KeyValuePair<string, string> (k, v)); }
		public void AddField (string k, int v) { AddField (k, v.ToString ()); }
		public byte[] data {
			get { return Encoding.UTF8.GetBytes (string.Join ("&", campos.Select (c => WWW.EscapeURL (c.Key) + "=" + WWW.EscapeURL (c.Value)))); }
		}
		public Dictionary<string, string> headers {
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient cliente = new HttpClient { Timeout = TimeSpan.FromSeconds (30) };
		/// <summary>The stand-in server that receives every request; from GAME_WEB_STANDIN, a host may set it.</summary>
		public static string standIn = Environment.GetEnvironmentVariable ("GAME_WEB_STANDIN");
		readonly Task tarea;
		byte[] cuerpo;
		string fallo;
		public readonly string url;
		readonly int frame = Time.frameCount;

		public WWW (string url) : this (url, (byte[])null) { }
		public WWW (string url, WWWForm form) : this (url, form.data) { }
		public WWW (string url, byte[] post)
		{
			this.url = url;
			tarea = Pedir (url, post);
			lock (pendientes) pendientes.Add (tarea);
		}

		// The loopback stand-in answers within a frame: Host waits for the requests before each frame.
		static readonly List<Task> pendientes = new List<Task> ();
		internal static void Esperar ()
		{
			Task[] t;
			lock (pendientes) { t = pendientes.ToArray (); pendientes.Clear (); }
			Task.WaitAll (t, TimeSpan.FromSeconds (35));
		}

		async Task Pedir (string url, byte[] post)
		{
			try {
				Uri u = new Uri (url);
				HttpRequestMessage m = new HttpRequestMessage (post == null ? HttpMethod.Get : HttpMethod.Post,
					string.IsNullOrEmpty (standIn) ? u : new Uri (standIn.TrimEnd ('/') + u.PathAndQuery));
				if (!string.IsNullOrEmpty (standIn)) m.Headers.Add ("X-Original-Host", u.Host);
				if (post != null) m.Content = new ByteArrayContent (post) { Headers = { { "Content-Type", "application/x-www-form-urlencoded" } } };
				HttpResponseMessage r = await cliente.SendAsync (m).ConfigureAwait (false);
				byte[] b = await r.Content.ReadAsByteArrayAsync ().ConfigureAwait (false);
				if (!r.IsSuccessStatusCode) fallo = (int)r.StatusCode + " " + r.ReasonPhrase;
				cuerpo = b;
			} catch (Exception e) {
				fallo = e.GetBaseException ().Message;
				cuerpo = new byte[0];
			}
		}

		// As in Unity, never done in the frame that made it.
		public bool isDone { get { return tarea.IsCompleted && Time.frameCount > frame; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? fallo : null; } }
		public byte[] bytes { get { return isDone ? cuerpo : new byte[0]; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString (cuerpo) : ""; } }
		public Texture2D texture { get { return new Texture2D (1, 1) { name = url }; } }
		public void LoadImageIntoTexture (Texture2D t) { t.LoadImage (bytes); }
		public void Dispose () { }

		public static string EscapeURL (string s) { return WebUtility.UrlEncode (s); }
		public static string UnEscapeURL (string s) { return WebUtility.UrlDecode (s); }
	}

	public sealed class Ping
	{
		public readonly string ip;
		public readonly bool isDone = true;
		public readonly int time = 1;
		public Ping (string address) { ip = address; }
	}
}
