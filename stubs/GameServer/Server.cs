// Stand-in for the game's server: answers each API path with the JSON file of that path under a data folder.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace GameServer
{
	/// <summary>
	/// A plain HTTP server on 127.0.0.1 that answers any GET or POST with the JSON file found under the
	/// data folder for the request path (or for the path and one of its form fields), or 404. It keeps no game rules and no state.
	/// </summary>
	public sealed class Server : IDisposable
	{
		private readonly string m_dataFolder;
		private HttpListener m_listener;

		/// <summary>The port it listens on (0 before Start).</summary>
		public int Port { get; private set; }

		/// <summary>The base URL it answers on, e.g. "http://127.0.0.1:53123".</summary>
		public string Url { get { return "http://127.0.0.1:" + Port; } }

		/// <summary>Makes a server that answers from the JSON files under dataFolder.</summary>
		public Server(string dataFolder)
		{
			m_dataFolder = Path.GetFullPath(dataFolder);
		}

		/// <summary>Starts listening on 127.0.0.1:port; port 0 picks a free port.</summary>
		public void Start(int port = 0)
		{
			if (m_listener != null)
			{
				throw new InvalidOperationException("The server is already started.");
			}
			for (int attempt = 0; ; attempt++)
			{
				int tryPort = port != 0 ? port : FindFreePort();
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + tryPort + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException) when (port == 0 && attempt < 4)
				{
					listener.Close();
					continue;
				}
				m_listener = listener;
				Port = tryPort;
				break;
			}
			Task.Run(() => AcceptLoop(m_listener));
		}

		/// <summary>Stops the server.</summary>
		public void Dispose()
		{
			HttpListener listener = m_listener;
			m_listener = null;
			listener?.Close();
		}

		private static int FindFreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private async Task AcceptLoop(HttpListener listener)
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync().ConfigureAwait(false);
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Answer(context));
			}
		}

		private void Answer(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			try
			{
				string form = new StreamReader(context.Request.InputStream).ReadToEnd();
				string file = FindFile(context.Request.RawUrl, form);
				if (file == null)
				{
					response.StatusCode = 404;
					response.ContentLength64 = 0;
				}
				else
				{
					byte[] body = File.ReadAllBytes(file);
					response.StatusCode = 200;
					response.ContentType = "application/json; charset=utf-8";
					response.ContentLength64 = body.Length;
					response.OutputStream.Write(body, 0, body.Length);
				}
			}
			catch (Exception)
			{
				// The client went away or the server is stopping: nothing to answer.
			}
			try { response.Close(); } catch (Exception) { }
		}

		/// <summary>
		/// The file for a request path: the path under the data folder, then without its first segment, and so on. A file
		/// named after the path and one of the request's form fields ("friend/getfriendlist.page=2.json" for page=2) answers
		/// before the path's own file, so that one API can answer each page or each id with its own file.
		/// </summary>
		private string FindFile(string rawUrl, string form)
		{
			string path = rawUrl ?? "";
			int query = path.IndexOfAny(new[] { '?', '#' });
			if (query >= 0)
			{
				path = path.Substring(0, query);
			}
			string[] segments = Uri.UnescapeDataString(path).Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
			if (Array.Exists(segments, segment => segment == "." || segment == ".."))
			{
				return null;
			}
			for (int first = 0; first < segments.Length; first++)
			{
				string file = Path.Combine(m_dataFolder, string.Join(Path.DirectorySeparatorChar, segments, first, segments.Length - first));
				foreach (string field in form.Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					string pair = Uri.UnescapeDataString(field.Replace('+', ' '));
					string variant = Path.ChangeExtension(file, null) + "." + pair + Path.GetExtension(file);
					if (pair.IndexOfAny(new[] { '/', '\\' }) < 0 && File.Exists(variant))
					{
						return variant;
					}
				}
				if (File.Exists(file))
				{
					return file;
				}
			}
			return null;
		}
	}
}
