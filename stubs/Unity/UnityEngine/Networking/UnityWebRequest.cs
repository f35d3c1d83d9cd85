// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP through one HttpClient, only to this machine (STANDIN_HOSTS sends named hosts there); done from the frame after it was sent.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UnityStandIn;

namespace UnityEngine.Networking
{
	/// <summary>
	/// A request runs on a task from SendWebRequest(). It is settled (its task waited for, at most 30 s) when it is first looked at
	/// in a frame after the one it was sent in, or at the latest on that frame's clock, so every run sees the same frames.
	/// A URL reaches only 127.0.0.1/localhost, or the address that STANDIN_HOSTS gives for its host; any other fails as a network error.
	/// </summary>
	public class UnityWebRequest : IDisposable
	{
		const int SettleSeconds = 30;

		static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };
		static readonly List<UnityWebRequest> s_Pending = new List<UnityWebRequest>();

		/// <summary>What came back: a status and body, or a network error.</summary>
		sealed class Result
		{
			public long code;
			public string reason;
			public byte[] data;
			public string networkError;
		}

		readonly byte[] m_Body;
		readonly Dictionary<string, string> m_Headers;
		readonly DownloadHandler m_DownloadHandler;
		Task<Result> m_Task;
		CancellationTokenSource m_Cancel;
		UnityWebRequestAsyncOperation m_Operation;
		int m_SentFrame;
		bool m_IsDone;
		long m_ResponseCode;
		string m_Error;
		bool m_IsNetworkError;

		static UnityWebRequest()
		{
			Engine.Updating += SettlePending;
			Engine.Resetting += AbortPending;
		}

		UnityWebRequest(string url, string method, byte[] body, Dictionary<string, string> headers)
		{
			this.url = url;
			this.method = method;
			m_Body = body;
			m_Headers = headers;
			m_DownloadHandler = new DownloadHandler(this);
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", null, new Dictionary<string, string>()); }

		/// <summary>A POST of the form's fields, with the form's Content-Type.</summary>
		public static UnityWebRequest Post(string uri, WWWForm formData) { return new UnityWebRequest(uri, "POST", formData.data, formData.headers); }

		public string url { get; set; }

		public string method { get; set; }

		public DownloadHandler downloadHandler { get { return m_DownloadHandler; } }

		public bool isNetworkError { get { Settle(); return m_IsNetworkError; } }

		public bool isHttpError { get { Settle(); return !m_IsNetworkError && m_ResponseCode >= 400; } }

		public string error { get { Settle(); return m_Error; } }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_Operation != null) { throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request"); }
			m_Operation = new UnityWebRequestAsyncOperation(this);
			m_SentFrame = Engine.Frame;
			m_Cancel = new CancellationTokenSource();
			var address = Route(url);
			var token = m_Cancel.Token;
			m_Task = address == null ? Task.FromResult(new Result { networkError = "Cannot resolve destination host" }) : Task.Run(() => Run(address, token));
			s_Pending.Add(this);
			return m_Operation;
		}

		/// <summary>Stops a request in progress: it is done at once, as a network error.</summary>
		public void Abort()
		{
			if (m_Task == null || m_IsDone) { return; }
			m_Cancel.Cancel();
			Finish(new Result { networkError = "Request aborted" });
		}

		public void Dispose()
		{
			Abort();
			m_Cancel?.Dispose();
		}

		/// <summary>The address to call: the URL itself on this machine, the STANDIN_HOSTS address for its host, else null (it must not leave).</summary>
		static string Route(string url)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https")) { return null; }
			foreach (var pair in (Environment.GetEnvironmentVariable("STANDIN_HOSTS") ?? "").Split(';', ','))
			{
				var equals = pair.IndexOf('=');
				if (equals <= 0) { continue; }
				var host = pair.Substring(0, equals).Trim();
				if (!string.Equals(host, uri.Host, StringComparison.OrdinalIgnoreCase) && !string.Equals(host, uri.Authority, StringComparison.OrdinalIgnoreCase)) { continue; }
				Uri target;
				if (!Uri.TryCreate(pair.Substring(equals + 1).Trim(), UriKind.Absolute, out target) || !target.IsLoopback) { return null; }
				return target.GetLeftPart(UriPartial.Authority) + uri.PathAndQuery;
			}
			return uri.IsLoopback ? url : null;
		}

		async Task<Result> Run(string address, CancellationToken token)
		{
			try
			{
				using (var message = new HttpRequestMessage(new HttpMethod(method), address))
				{
					if (m_Body != null)
					{
						message.Content = new ByteArrayContent(m_Body);
					}
					foreach (var header in m_Headers)
					{
						if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
						{
							if (message.Content != null) { message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value); }
						}
						else
						{
							message.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
					}
					using (var response = await s_Client.SendAsync(message, token).ConfigureAwait(false))
					{
						var data = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
						return new Result { code = (long)response.StatusCode, reason = response.ReasonPhrase, data = data };
					}
				}
			}
			catch (OperationCanceledException)
			{
				return new Result { networkError = "Request timeout" };
			}
			catch (HttpRequestException)
			{
				return new Result { networkError = "Cannot connect to destination host" };
			}
			catch (Exception e)
			{
				return new Result { networkError = e.Message };
			}
		}

		/// <summary>Waits for the request's task once a frame has passed since it was sent, and takes its result.</summary>
		internal void Settle()
		{
			if (m_Task == null || m_IsDone || Engine.Frame <= m_SentFrame) { return; }
			if (!m_Task.Wait(TimeSpan.FromSeconds(SettleSeconds)))
			{
				m_Cancel.Cancel();
				Finish(new Result { networkError = "Request timeout" });
				return;
			}
			Finish(m_Task.Result);
		}

		void Finish(Result result)
		{
			m_IsDone = true;
			s_Pending.Remove(this);
			m_IsNetworkError = result.networkError != null;
			m_ResponseCode = result.code;
			m_Error = result.networkError ?? (result.code >= 400 ? "HTTP/1.1 " + result.code + " " + result.reason : null);
			m_DownloadHandler.m_Data = result.data ?? new byte[0];
			m_Operation.Complete();
		}

		static void SettlePending()
		{
			foreach (var request in s_Pending.ToArray())
			{
				try
				{
					request.Settle();
				}
				catch (Exception e)
				{
					Engine.LogException(e);
				}
			}
		}

		/// <summary>At a new start, the last run's requests are cancelled and left undone: nothing of that run looks at them.</summary>
		static void AbortPending()
		{
			foreach (var request in s_Pending) { request.m_Cancel.Cancel(); }
			s_Pending.Clear();
		}
	}
}
