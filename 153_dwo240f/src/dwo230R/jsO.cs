using System;
using MelmeTro;

namespace dwo230R
{
	internal class jsO
	{
		private static object lockObject = new object();

		public static string b(string s)
		{
			jNx stringBuilder = new jNx();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c >= ' ' && c <= '~' && c != '"' && c != '\\')
				{
					stringBuilder.Kw(c);
				}
				else
				{
					stringBuilder.Kw("\\u");
					stringBuilder.Kw(String.Format("{0:x4}", (int)c));
				}
			}
			string ret = stringBuilder.ToString();
			return ret;
		}
	}
}
