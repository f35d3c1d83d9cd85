// Stand-in for UnityEngine.Networking.DownloadHandler: the body that a UnityWebRequest received.
using System.Text;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		readonly UnityWebRequest m_Request;
		internal byte[] m_Data;

		internal DownloadHandler(UnityWebRequest request) { m_Request = request; }

		/// <summary>The body's bytes; null until the request is done.</summary>
		public byte[] data
		{
			get
			{
				m_Request.Settle();
				return m_Data;
			}
		}

		/// <summary>The body as UTF-8 text; empty until the request is done.</summary>
		public string text
		{
			get
			{
				var bytes = data;
				return bytes == null ? "" : Encoding.UTF8.GetString(bytes);
			}
		}
	}
}
