// Stand-in for UnityEngine.WWWForm: the fields of a POST, in order, encoded as Unity does (url-encoded, or multipart when it holds binary data).
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		/// <summary>The boundary of a multipart body; fixed, so runs repeat.</summary>
		const string Boundary = "StandInFormBoundary0123456789abcdefghijk";

		sealed class Field
		{
			public string name;
			public byte[] value;
			public string fileName;
			public string mimeType;
		}

		readonly List<Field> m_Fields = new List<Field>();
		bool m_ContainsFiles;

		public void AddField(string fieldName, string value)
		{
			m_Fields.Add(new Field { name = fieldName, value = Encoding.UTF8.GetBytes(value) });
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		/// <summary>A file field; as in Unity, the file name defaults to the field name with ".dat".</summary>
		public void AddBinaryData(string fieldName, byte[] contents)
		{
			m_Fields.Add(new Field { name = fieldName, value = contents, fileName = fieldName + ".dat", mimeType = "application/octet-stream" });
			m_ContainsFiles = true;
		}

		public Dictionary<string, string> headers
		{
			get
			{
				var result = new Dictionary<string, string>();
				result["Content-Type"] = m_ContainsFiles ? "multipart/form-data; boundary=\"" + Boundary + "\"" : "application/x-www-form-urlencoded";
				return result;
			}
		}

		/// <summary>The body: name=value pairs joined by '&' (spaces as '+'), or a multipart body when a file was added.</summary>
		public byte[] data
		{
			get
			{
				var body = new MemoryStream();
				foreach (var entry in m_Fields)
				{
					if (m_ContainsFiles)
					{
						Write(body, "--" + Boundary + "\r\n");
						Write(body, "Content-Type: " + (entry.mimeType ?? "text/plain; charset=\"utf-8\"") + "\r\n");
						Write(body, "Content-disposition: form-data; name=\"" + entry.name + "\"" + (entry.fileName != null ? "; filename=\"" + entry.fileName + "\"" : "") + "\r\n\r\n");
						body.Write(entry.value, 0, entry.value.Length);
						Write(body, "\r\n");
					}
					else
					{
						if (body.Length > 0) { Write(body, "&"); }
						Write(body, WebUtility.UrlEncode(entry.name) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(entry.value)));
					}
				}
				if (m_ContainsFiles) { Write(body, "--" + Boundary + "--\r\n"); }
				return body.ToArray();
			}
		}

		static void Write(MemoryStream stream, string text)
		{
			var bytes = Encoding.UTF8.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}
