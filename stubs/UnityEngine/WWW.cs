// Stand-in for Unity's WWW: a real HTTP GET on another thread, polled by the frames that follow
// (DESIGN). error holds the failure text, or the status line for a status of 400 or more.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task<Tuple<byte[], string>> task;

		public WWW(string url)
		{
			this.url = url;
			task = Get(url);
		}

		static async Task<Tuple<byte[], string>> Get(string url)
		{
			try
			{
				using (HttpResponseMessage res = await client.GetAsync(url).ConfigureAwait(false))
				{
					if ((int)res.StatusCode >= 400) return Tuple.Create<byte[], string>(null, (int)res.StatusCode + " " + res.ReasonPhrase);
					return Tuple.Create<byte[], string>(await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false), null);
				}
			}
			catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is InvalidOperationException)
			{
				return Tuple.Create<byte[], string>(null, ex.Message);
			}
		}

		public string url { get; }
		public bool isDone { get { return task.IsCompleted; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { return isDone ? task.Result.Item2 : null; } }
		public byte[] bytes { get { return isDone ? task.Result.Item1 ?? new byte[0] : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public void Dispose() { }
	}
}
