/*
 * Shared line-ending, separator and empty-value constants as strings and byte arrays, plus values
 * read from the runtime environment.
 */
using System;
using System.Windows.Forms;

namespace welleFen
{
	internal class TextConstants
	{
		public static byte[] EmptyBytes = new byte[0];
		public static char[] EmptyChars = new char[0];
		public static string Empty = "";
		public static string CR = string.Concat('\r');
		public static string LF = string.Concat('\n');
		public static string Colon = string.Concat(':');
		public static string CRLF = CR + LF;
		public static byte[] CRBytes = new byte[] { 13 };
		public static byte[] LFBytes = new byte[] { 10 };
		public static byte[] SpaceBytes = new byte[] { 32 };
		public static byte[] TabBytes = new byte[] { 9 };
		public static byte[] CRLFBytes = new byte[] { 13, 10 };
		public static byte[] DoubleCRLFBytes = new byte[] { 13, 10, 13, 10 };
		public static string Backslash = "\\";
		/// <summary>
		/// Static fields initialize in declaration order, so NewLine must stay above NewLineBytes,
		/// which encodes it with the default encoding.
		/// </summary>
		public static string NewLine = TextConstants.GetNewLine();
		public static byte[] NewLineBytes = TextUtil.GetBytes(TextConstants.NewLine);
		/// <summary>
		/// Gives "DN" followed by the runtime's major version, for example "DN4" when that version
		/// is 4.
		/// </summary>
		public static string RuntimeTag = TextConstants.GetRuntimeTag();
		public static string GetNewLine()
		{
			string b = System.Environment.NewLine;
			return b;
		}

		public static string GetRuntimeTag()
		{
			string b = string.Concat("DN", System.Environment.Version.Major);
			return b;
		}

		/// <summary>
		/// Any exception from the configuration lookup is swallowed, so type initialization cannot
		/// fail here.
		/// </summary>
		static TextConstants()
		{
			try
			{
				System.Configuration.ConfigurationSettings.GetConfig("");
			}
			catch (System.Exception)
			{
			}
		}
	}
}
