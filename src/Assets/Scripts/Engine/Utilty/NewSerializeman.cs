/*
 * Saves and loads objects as indented UTF-8 XML with DataContractSerializer, to and from either a
 * file or a byte array. Exceptions caught inside the try blocks come back as false, or as null
 * from MemorySave. The load methods build the serializer from the runtime type of the object
 * already in retdata, so the caller passes an instance of the expected type, which the
 * deserialized object then replaces.
 */
using System.IO;
using System.Xml;
using System;
using System.Runtime.Serialization;

namespace CaldeLin
{
	public static class NewSerializeman
	{
		//データセーブ置き場。指定場所がなければfalseで返す。それ以外は全部trueで返す
		public static bool XMLSave(string filename, object savedata)
		{
			// A null object returns false before any file is touched. FileMode.Create overwrites
			// an existing file.
			bool ret = false;
			    
			if(savedata == null)
			{
				return ret;
			}
			DataContractSerializer serializer = new DataContractSerializer(savedata.GetType());

			XmlWriterSettings settings = new XmlWriterSettings
			{
				Encoding = System.Text.Encoding.UTF8,		//文字コード
				Indent = true,								//改行とインデント
			};

			try
			{
				using(System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Create))
				{
					// Closing the writer flushes its buffered XML into the file stream before the
					// stream is closed.
					XmlWriter writer = XmlWriter.Create(fs, settings);
					serializer.WriteObject(writer, savedata);
					writer.Close();
					fs.Close();
				}
				ret = true;
			}
			catch(System.Exception)
			{
				ret = false;
			}
			return ret;
		}
		
		public static byte[]  MemorySave(object data)
		{
			byte[] ret = null;

			try
			{	
				DataContractSerializer serializer = new DataContractSerializer(data.GetType());
				
				XmlWriterSettings settings = new XmlWriterSettings
				{
					Encoding = System.Text.Encoding.UTF8,       //文字コード
					Indent = true,                              //改行とインデント
				};
				using (MemoryStream ms = new MemoryStream())
				{
					XmlWriter writer = XmlWriter.Create(ms, settings);
					serializer.WriteObject(writer, data);
					// The flush comes before ToArray so that output still buffered in the writer
					// is included in the bytes.
					writer.Flush();
					
					ret = ms.ToArray();

					writer.Close();
					ms.Close();
				}
			}
			catch (System.Exception)
			{

			}
			return ret;
		}


		// データに参照されるもの、メンバ変数とクラス構成はクラス変数と完全に一致していなければならない。
		public static bool XMLLoad(string filename, ref object retdata)
		{
			try
			{
				// retdata must be non-null and of the stored type. A null retdata, a missing file
				// or a type mismatch throws here or in ReadObject, and false is returned with
				// retdata unchanged.
				DataContractSerializer serializer = new DataContractSerializer(retdata.GetType());       
				
				using(System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Open))
				{
					XmlReaderSettings settings = new XmlReaderSettings
					{
						IgnoreWhitespace = true,//ホワイトスペースを無視して改行してもちゃんと読み込めるようにする
						IgnoreComments = true,  //コメント部分は無視して読み込む
					};
					XmlReader reader = XmlReader.Create(fs, settings);
					
					retdata = serializer.ReadObject(reader);
					
					reader.Close();
					fs.Close();
				}
			}
			catch(System.Exception)
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Reads from a byte array, such as one made by MemorySave. A null array throws inside the
		/// try and gives false.
		/// </summary>
		public static bool MemoryLoad(byte[] data, ref object retdata)
		{
			try
			{
				DataContractSerializer serializer = new DataContractSerializer(retdata.GetType());

				XmlReaderSettings settings = new XmlReaderSettings
				{
					IgnoreWhitespace = true,//ホワイトスペースを無視して改行してもちゃんと読み込めるようにする
					IgnoreComments = true,  //コメント部分は無視して読み込む
				};
				using (MemoryStream ms = new MemoryStream(data))
				{
					XmlReader reader = XmlReader.Create(ms, settings);

					retdata = serializer.ReadObject(reader);

					reader.Close();
					ms.Close();
				}
			}
			catch
			{
				return false;
			}

			return true;
		}
    }
}
