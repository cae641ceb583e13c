/*
 * Writes objects to XML files and reads them back from XML strings with XmlSerializer.
 * Serialization errors reach the caller, while deserialization errors are traced and turned into
 * null.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace FendaTec.Utils
{
	/// <summary>
	/// XML序列化工具
	/// </summary>
	public static class XMLSerializeHelper
	{
		/// <summary>
		/// 序列化对象到文件
		/// </summary>
		/// <param name="objectToSerialize"></param>
		/// <param name="fileName"></param>
		public static void XmlSerilizeToFile(object objectToSerialize, string fileName)
		{
			// Path.GetDirectoryName of a bare file name is empty, and CreateDirectory rejects an
			// empty path, so fileName needs a directory part.
			Directory.CreateDirectory(Path.GetDirectoryName(fileName));
			// FileMode.Create overwrites any existing file at that path.
			using(var file = new FileStream(fileName, FileMode.Create))
			{
				// Uses the runtime type, so a subclass passed as object is written with its own
				// members.
				var xmlSerializer = new XmlSerializer(objectToSerialize.GetType());
				xmlSerializer.Serialize(file, objectToSerialize);
				file.Close();
			}
		}

		/// <summary>
		/// 字符串反序列
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="content"></param>
		/// <returns></returns>
		public static T XmlDeserializeFromString<T>(string content) where T : class
		{
			// A null or empty string returns null without touching the serializer.
			if (string.IsNullOrEmpty(content)) return null;
			using(var stream = new MemoryStream(Encoding.UTF8.GetBytes(content)))
			{
				try
				{
					var xmlSerializer = new XmlSerializer(typeof(T));
					return (T)xmlSerializer.Deserialize(stream);
				}
				catch (Exception ex)
				{
					Trace.TraceInformation("执行反序列化时发生错误 ----> \r\n" + ex.ToString());
					return null;
				}
			}
		}
	}
}
