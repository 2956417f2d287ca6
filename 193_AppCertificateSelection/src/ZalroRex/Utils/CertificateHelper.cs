using System.Text;

namespace ZalroRex.Utils
{
	/// <summary>
	/// Converts certificate stores and keys between the bytes the certificate classes hold and the
	/// text the settings keep.
	/// </summary>
	internal static class CertificateHelper
	{
		public static string BytesToString(byte[] bytes)
		{
			return bytes == null ? null : Encoding.UTF8.GetString(bytes);
		}

		public static byte[] StringToBytes(string text)
		{
			return text == null ? null : Encoding.UTF8.GetBytes(text);
		}
	}
}
