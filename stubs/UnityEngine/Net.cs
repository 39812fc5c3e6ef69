// Stands in for the Unity engine's web access (WWW, UnityWebRequest): a plain stand-in that never touches
// the network. A file://... URL or a plain path reads that file from this machine; any other URL answers
// at once with error "no network".
using System;
using System.IO;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		public readonly string url;
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

		public WWW(string url)
		{
			this.url = url;
			string err;
			bytes = Fetch(url, out err) ?? new byte[0];
			error = err;
		}

		internal static byte[] Fetch(string url, out string error)
		{
			error = null;
			string path = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = Uri.UnescapeDataString(url.Substring(7));
			else if (url.Contains("://")) { error = "no network"; return null; }
			if (!File.Exists(path)) { error = "404 Not Found"; return null; }
			return File.ReadAllBytes(path);
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
		public void Dispose() { }
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		public byte[] data;
		public string text { get { return data == null ? null : System.Text.Encoding.UTF8.GetString(data); } }
	}

	public class UnityWebRequest : IDisposable
	{
		public string url;
		public string error;
		public bool isDone;
		public DownloadHandler downloadHandler = new DownloadHandler();

		public static UnityWebRequest Get(string url) { UnityWebRequest r = new UnityWebRequest(); r.url = url; return r; }
		public AsyncOperation SendWebRequest()
		{
			downloadHandler.data = WWW.Fetch(url, out error);
			isDone = true;
			return new AsyncOperation();
		}
		public void Dispose() { }
	}
}
