// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient. The setting GAME_SERVER_URL,
// when set, replaces the scheme and host of every http(s) address, so runs and tests reach the
// loopback server stand-in and never the address named in the code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public partial class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();
		readonly Task m_task;

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			HttpRequestMessage request = null;
			if (url.StartsWith("http://") || url.StartsWith("https://"))
				request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, Redirect(url)) { Content = form == null ? null : form.Content() };
			m_task = request == null ? Task.Run(() => ReadFile(url)) : Task.Run(() => Send(request));
		}

		internal static string Redirect(string url)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(server))
				return url;
			Uri uri = new Uri(url);
			return server.TrimEnd('/') + uri.PathAndQuery;
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await s_client.SendAsync(request))
				{
					bytes = await response.Content.ReadAsByteArrayAsync();
					Dictionary<string, string> headers = new Dictionary<string, string>();
					headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers.Concat(response.Content.Headers))
						headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					responseHeaders = headers;
					if (!response.IsSuccessStatusCode)
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.Message;
				bytes = new byte[0];
			}
		}

		void ReadFile(string path)
		{
			string file = path.StartsWith("file://") ? path.Substring(7) : path;
			if (File.Exists(file))
				bytes = File.ReadAllBytes(file);
			else if (Directory.Exists(file))
				bytes = new byte[0]; // an asset bundle (AssetBundle.cs)
			else
			{
				error = "Couldn't open file " + file;
				bytes = new byte[0];
			}
		}

		public string url { get; private set; }
		public bool isDone { get { return m_task.IsCompleted; } }
		/// <summary>
		/// Progress jumps from 0 to 1 when the task finishes in this stub, while Unity reports
		/// fractional download progress.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
		public override bool keepWaiting { get { return !isDone; } }
		public MovieTexture movie { get { return new MovieTexture(this); } }
		/// <summary>
		/// Always null in this stub, where Unity builds an AudioClip from the downloaded data.
		/// </summary>
		public AudioClip audioClip { get { return null; } }
		/// <summary>
		/// Does nothing in this stub, while Unity's Dispose releases the request; the task here
		/// keeps running.
		/// </summary>
		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
		readonly List<Tuple<string, byte[], string, string>> m_files = new List<Tuple<string, byte[], string, string>>();
		public void AddField(string name, string value) { m_fields.Add(new KeyValuePair<string, string>(name, value)); }
		public void AddField(string name, int value) { AddField(name, value.ToString()); }
		public void AddBinaryData(string name, byte[] data, string fileName, string mimeType) { m_files.Add(Tuple.Create(name, data, fileName, mimeType)); }
		internal HttpContent Content()
		{
			MultipartFormDataContent content = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> f in m_fields)
				content.Add(new StringContent(f.Value), f.Key);
			foreach (Tuple<string, byte[], string, string> f in m_files)
			{
				ByteArrayContent file = new ByteArrayContent(f.Item2);
				file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.Item4 ?? "application/octet-stream");
				content.Add(file, f.Item1, f.Item3);
			}
			return content;
		}
	}
}
