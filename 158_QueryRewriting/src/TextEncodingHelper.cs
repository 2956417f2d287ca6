/*
 * Resolves an Encoding from a name or a code page, falling back to UTF-8 when the lookup fails,
 * and keeps ready-made helpers for a few encodings.
 */
using System;
using System.Text;
namespace QueryRewriting
{
	internal class TextEncodingHelper
	{
		private Encoding encoding;
		public static TextEncodingHelper Utf8 = new TextEncodingHelper("UTF-8");
		/// <summary>
		/// Utf8, Utf8Alt and Utf8Value are separate instances resolved from the same name.
		/// </summary>
		public static TextEncodingHelper Utf8Alt = new TextEncodingHelper("UTF-8");
		public static TextEncodingHelper Utf8Value = new TextEncodingHelper("UTF-8");
		public static TextEncodingHelper Ascii = new TextEncodingHelper("ASCII");
		public static TextEncodingHelper ShiftJis = new TextEncodingHelper("932");
		public TextEncodingHelper(string name)
		{
			encoding = ResolveEncoding(name);
		}
		public static Encoding ResolveEncoding(string name)
		{
			Encoding encoding = null;
			try
			{
				try
				{
					// When StringUtil.uu is false and StringUtil.GD holds, the StringUtil.nJ
					// result is used as a code page. Otherwise, or if that lookup fails, the
					// StringUtil.na result with a UTF-8 default is used as a name.
					if (!StringUtil.uu(name) && StringUtil.GD(name))
					{
						encoding = Encoding.GetEncoding(StringUtil.nJ(name, -1));
					}
					else
					{
						encoding = Encoding.GetEncoding(StringUtil.na(name, "UTF-8"));
					}
				}
				catch (Exception)
				{
					encoding = Encoding.GetEncoding(StringUtil.na(name, "UTF-8"));
				}
			}
			catch (Exception)
			{
				// If both lookups throw, Encoding.UTF8 is returned instead of an exception.
				encoding = Encoding.UTF8;
			}
			return encoding;
		}
		public override string ToString()
		{
			string encodingName = encoding.EncodingName;
			return encodingName;
		}
	}
}
