/*
 * Writes key=value pairs into one connection string, putting ';' between pairs, doubling each '='
 * in a key and quoting each value only as far as its characters require.
 */
using System;
using System.Text.RegularExpressions;

namespace QueryEngine
{
	internal class ConnectionStringBuilder
	{
		private SqlBuilder builder;

		public ConnectionStringBuilder()
		{
			builder = new SqlBuilder();
		}

		public void AppendPair(string key, string value)
		{
			AppendPair(builder, key, value);
		}

		public string ToConnectionString()
		{
			return builder.ToString();
		}

		private static void AppendPair(SqlBuilder target, string key, string value)
		{
			// A null key adds nothing, and a null value leaves the pair as a bare key= with
			// nothing after it.
			if (key == null)
			{
				return;
			}
			if (target.B() > 0 && target.T(target.B() - 1) != ';')
			{
				target.eW(";");
			}
			target.eW(key.Replace("=", "=="));
			target.eW("=");
			if (value == null)
			{
				return;
			}
			// Values free of quotes, '=', ';', whitespace and control characters go out bare,
			// except an empty one, which is written as ''; a"b becomes 'a"b', while a'b becomes
			// "a'b".
			if (PlainValuePattern.IsMatch(value))
			{
				target.eW(value.Equals("") ? "''" : value);
			}
			else if (value.IndexOf('"') > -1 && value.IndexOf('\'') == -1)
			{
				target.eW('\'');
				target.eW(value);
				target.eW('\'');
			}
			else
			{
				target.eW('"');
				target.eW(value.Replace("\"", "\"\""));
				target.eW('"');
			}
		}

		private static Regex PlainValuePattern = new Regex("^[^\"'=;\\s\\p{Cc}]*$", RegexOptions.Compiled);
	}
}
