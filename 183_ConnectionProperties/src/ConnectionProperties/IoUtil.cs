using System;

namespace ConnectionProperties
{
	internal sealed class IoUtil
	{
		/// <summary>
		/// milliseconds since 00:00:00 January 1, 1970 UTC
		/// </summary>
		internal static long GetUnixMillis()
		{
			// 621355968000000000 is the tick count at 1970-01-01. Dividing by 10000 turns 100 ns
			// ticks into milliseconds.
			return (System.DateTime.UtcNow.Ticks - 621355968000000000L) / 10000;
		}
		
		/// @~english 
		/// <summary> Copies a range of elements from an Array starting at the specified source index and pastes them to another Array starting at the specified destination index. 
		///  Nothing is copied if length is not positive.
		/// 
		/// @param source
		/// @param sourceIndex
		/// @param destination
		/// @param destinationIndex
		/// @param length
		/// </summary>
		internal static void CopyArray(System.Array source, int sourceIndex, System.Array destination, int destinationIndex, int length)
		{
			// Zero or negative lengths are no-ops instead of an Array.Copy error.
			if (length <= 0)
			{
				return;
			}
			System.Array.Copy(source, sourceIndex, destination, destinationIndex, length);
		}

		/// @~english 
		/// <summary> Initializes a new instance of the System.IO.StreamWriter class for the specified stream.
		/// @param stream
		/// @param charsetName
		/// @return a Stream
		/// </summary>
		public static System.IO.StreamWriter CreateWriter(System.IO.Stream stream, string charsetName)
		{
			if (string.IsNullOrEmpty(charsetName))
			{
				return new System.IO.StreamWriter(stream);
			}
			System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(charsetName);
			// The standard UTF8 and Unicode instances emit a byte order mark. These replacements
			// write none.
			if (encoding == System.Text.Encoding.UTF8)
			{
				encoding = new System.Text.UTF8Encoding(false);
			}
			else if (encoding == System.Text.Encoding.Unicode)
			{
				encoding = new System.Text.UnicodeEncoding(false, false);
			}
			else if (encoding == System.Text.Encoding.BigEndianUnicode)
			{
				encoding = new System.Text.UnicodeEncoding(true, false);
			}
			return new System.IO.StreamWriter(stream, encoding);
		}

		/// @~english 
		/// <summary> Initializes a new instance of the System.IO.StreamReader class for the specified stream.
		/// @param stream
		/// @param charsetName
		/// @return StreamReader
		/// </summary>
		public static System.IO.StreamReader CreateReader(System.IO.Stream stream, string charsetName)
		{
			if (string.IsNullOrEmpty(charsetName))
			{
				return new System.IO.StreamReader(stream);
			}
			return new System.IO.StreamReader(stream, System.Text.Encoding.GetEncoding(charsetName));
		}

		/// @~english 
		/// <summary> Initializes a new instance of the System.IO.StreamReader class for the specified stream.
		/// @param stream
		/// @param encoding
		/// @return StreamReader
		/// </summary>
		public static System.IO.StreamReader CreateReader(System.IO.Stream stream, System.Text.Encoding encoding)
		{
			return new System.IO.StreamReader(stream, encoding);
		}
	}
}
