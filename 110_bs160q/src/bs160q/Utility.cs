/*
 * Holds plain field containers with defaults, a name/value pair type (LQU), and shared key-name
 * strings. LQU.H splits text such as `a=1; b="x;y"` into an LSw list of pairs in one pass over the
 * characters. Each key and value is trimmed, and values are unquoted, through Extract before the
 * pair is added.
 */
using System;

namespace bs160q
{
	internal class LQp
	{
		public int Y = -1;
		public string bem = null;
		public string O = null;
		public string r = null;
		public string C = null;
		public string V = null;
		public string U = null;
		public int ben = 60;
		public string a = null;
		public string E = null;
		public string T = null;
		public string X = null;
		public string m = null;
		public string h = null;
		public string Q = null;
		public string beo = null;
		public static int d = 0;
		public static int p = 1;
		public static int s = 2;
	}

	internal sealed class LQB
	{
		public bool d, Y;
		public string o = null;
		public string y = "";
		public string D = "";
		public string v = "*";
		public string X = "";
		public bool O = false;
		public string Q = "";
		public string m = "";
		public string G = "";
		public string a = "";
		public string B = "";
		public string S = "";
		public string i = "";
		public string w = "";
		public string j = "";
		public LSw F = new LSw();
		public bool C = true, bep = true;
		public LjO beq = new LjO();
	}

	/// <summary>
	/// An immutable name/value pair. t compares a given name against this pair's name through
	/// Lja.w, and S returns the value.
	/// </summary>
	internal sealed class LQU
	{
		readonly string name = "", value = "";

		public LQU(string name, string value)
		{
			this.name = name;
			this.value = value;
		}

		public string S()
		{
			return this.value;
		}

		public bool t(string other)
		{
			return Lja.w(other, name);
		}

		/// <summary>
		/// Renders the pair as name="value"; H reads that form back, since Extract strips the
		/// surrounding quotes.
		/// </summary>
		public override string ToString()
		{
			return name + "=\"" + value + "\"";
		}

		/// <summary>
		/// Trims whitespace from both ends if asked, then drops at most one leading and one
		/// trailing '"', each checked on its own. So `  "abc"  ` gives abc and `"abc` gives abc.
		/// The start&lt;end checks make an empty or all-blank range return "".
		/// </summary>
		private static string Extract(char[] chars, int start, int end, bool trim, bool unquote)
		{
			if (trim)
			{
				while (start < end && LQU.IsWhite(chars[start]))
				{
					start++;
				}

				while (end > start && LQU.IsWhite(chars[end - 1]))
				{
					end--;
				}
			}

			if (unquote)
			{
				if (start < end && chars[start] == '"')
				{
					start++;
				}

				if (start < end && chars[end - 1] == '"')
				{
					end--;
				}
			}

			string result = new string(chars, start, end - start);
			return result;
		}

		private static bool IsWhite(char ch)
		{
			bool isWhite = char.IsWhiteSpace(ch);
			return isWhite;
		}

		/// <summary>
		/// Same parse as the overload below, into a new list.
		/// </summary>
		public static LSw H(string text, char separator)
		{
			LSw list = new LSw();
			H(list, text, separator);
			LSw result = list;
			return result;
		}

		/// <summary>
		/// State 0 reads a key up to '=' or the separator; a separator with no '=' adds the key
		/// with an empty value. State 1 reads a value, where '"' toggles quoting so a quoted
		/// separator does not split and a further '=' is kept. With ';', `a=1; b="x;y"; c` yields
		/// (a,1), (b,x;y), (c,"").
		/// </summary>
		public static LSw H(LSw list, string text, char separator)
		{
			int state = 0, start = 0, pos = 0;
			string key = "", val = "";
			bool inQuotes = false;
			char[] chars = text.ToCharArray();
			start = pos = 0;
			while (pos < chars.Length)
			{
				char ch = chars[pos];
				switch (state)
				{
					case 0:
						if (ch == '=')
						{
							key = Extract(chars, start, pos, true, false);
							start = pos + 1;
							state = 1;
						}
						else if (ch == separator)
						{
							key = Extract(chars, start, pos, true, false);
							list.X(new LQU(key, ""));
							start = pos + 1;
						}

						break;
					case 1:
						if (ch == '"')
						{
							inQuotes = !inQuotes;
						}
						else if (ch == separator && !inQuotes)
						{
							val = Extract(chars, start, pos, true, true);
							list.X(new LQU(key, val));
							start = pos + 1;
							state = 0;
						}

						break;
				}

				pos++;
			}

			// The last piece has no trailing separator, so it is flushed here.
			if (state == 1)
			{
				val = Extract(chars, start, pos, true, true);
				list.X(new LQU(key, val));
			}
			else if (pos > start)
			{
				key = Extract(chars, start, pos, true, false);
				list.X(new LQU(key, ""));
			}

			LSw result = list;
			return result;
		}
	}

	internal sealed class LQF
	{
		/// <summary>
		/// Fixed key names shared as static fields.
		/// </summary>
		public static string n = "user", p = "password", u = "authmethod", e = "roles", T = "authtoken", o = "x-melmetro-authtoken";
		public static string M = "script", H = "method", r = "allow", v = "errormessage", f = "errorcode";
	}
}
