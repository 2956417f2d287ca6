/*
 * Static helpers for the file operations: raising SFC errors with a null code, wrapping
 * exceptions, producing a timestamp, and round-tripping text through a named encoding.
 */
namespace rvp220H
{
	using System;
	using System.Text;

	internal sealed class Int
	{
		public static string H(Exception error)
		{
			string message = error.Message;
			string result = message;
			return result;
		}

		public static string o()
		{
			string now = SFP.o().cf("s");
			return now;
		}

		public static void e(string message)
		{
			throw new SFC(null, message);
		}

		/// <summary>
		/// An SFC is rethrown unchanged, so its code survives. Any other exception is replaced by
		/// an SFC that carries only the message, without the original as inner exception.
		/// </summary>
		public static void H(Exception error, string message)
		{
			if (error is SFC) {
				throw (SFC)error;
			}

			throw new SFC(null, message);
		}

		/// <summary>
		/// Encodes and decodes with the same encoding, so the string comes back unchanged except
		/// where the encoding's fallback replaced characters it cannot represent.
		/// Encoding.GetEncoding throws for an unknown name.
		/// </summary>
		public static string g(string text, string encodingName)
		{
			Encoding encoding = Encoding.GetEncoding(encodingName);
			byte[] bytes = encoding.GetBytes(text);
			string result = Int.m(bytes, encodingName);
			return result;
		}

		public static string m(byte[] bytes, string encodingName)
		{
			Encoding encoding = Encoding.GetEncoding(encodingName);
			string result = encoding.GetString(bytes);
			return result;
		}
	}
}
