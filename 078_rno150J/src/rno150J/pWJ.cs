/*
 * Keeps a table of server variables keyed by lowercase name. A static default table is built once,
 * on the first construction, and each new instance starts from a copy of it; the second
 * constructor clones another instance's values and binds a session. Setting a value maps NULL and
 * DEFAULT, stores it lowercased and, unless silent, reports the change to the listener.
 */
using System;

namespace rno150J
{
	internal sealed class pWJ
	{
		private static XFA defaults;

		private XFA values;

		private XSp listener;

		private XMM session;

		public static string j = "version_comment";

		public static string C = "max_allowed_packet";

		public static string F = "character_set_client";

		public static string S = "character_set_connection";

		public static string A = "character_set_results";

		public static string G = "sql_mode";

		public static string O = "auto_increment_increment";

		public static string P = "auto_increment_offset";

		public static string T = "autocommit";

		public static string K = "lower_case_table_names";

		public static string D = "sql_safe_updates";

		public static string W = "sql_quote_show_create";

		public static string V = "wait_timeout";

		public static string B = "interactive_timeout";

		public static string m = "sql_select_limit";

		public static string x = "sql_auto_is_null";

		public static string e = "version";

		public static string U = "general_log";

		public static string Q = "general_log_file";

		public pWJ(XSp listener)
		{
			// Default keys are stored as written while lookups lowercase the name, which matches
			// only because every key here is already lowercase.
			if (pWJ.defaults == null)
			{
				pWJ.defaults = new XFA();
				pWJ.defaults.v(pWJ.F, XSA.A);
				pWJ.defaults.v(pWJ.S, XSA.A);
				pWJ.defaults.v(pWJ.A, XSA.A);
				pWJ.defaults.v(pWJ.O, "1");
				pWJ.defaults.v(pWJ.P, "1");
				pWJ.defaults.v(pWJ.T, "1");
				pWJ.defaults.v(pWJ.C, string.Concat(8388608));
				pWJ.defaults.v(pWJ.j, XSA.b);
				pWJ.defaults.v(pWJ.G, "NO_AUTO_VALUE_ON_ZERO,NO_KEY_OPTIONS,NO_TABLE_OPTIONS,STRICT_TRANS_TABLES,NO_AUTO_CREATE_USER,NO_ENGINE_SUBSTITUTION");
				pWJ.defaults.v(pWJ.K, "1");
				pWJ.defaults.v(pWJ.D, "0");
				pWJ.defaults.v(pWJ.W, "1");
				pWJ.defaults.v(pWJ.V, "28800");
				pWJ.defaults.v(pWJ.B, "28800");
				pWJ.defaults.v(pWJ.m, "18446744073709551615");
				pWJ.defaults.v(pWJ.x, "OFF");
				pWJ.defaults.v(pWJ.e, "5.5.29");
				pWJ.defaults.v(pWJ.U, "0");
				pWJ.defaults.v(pWJ.Q, "");
			}
			this.listener = listener;
			this.values = this.Copy(pWJ.defaults);
		}

		/// <summary>
		/// Values come over one by one through p; the listener reference is taken from source and
		/// the session is bound here.
		/// </summary>
		public pWJ(pWJ source, XMM session)
		{
			this.listener = source.listener;
			this.session = session;
			this.values = new XFA();
			string[] names = source.E();
			int index = 0;
			while (index < names.Length)
			{
				string name = names[index];
				this.values.v(name, source.p(name));
				index++;
			}
		}

		private XFA Copy(XFA source)
		{
			XFA copy = new XFA();
			XFG keys = source.i();
			while (keys.Ld())
			{
				string name = (string)keys.LY();
				copy.v(name, source.j(name));
			}
			XFA result = copy;
			return result;
		}

		/// <summary>
		/// Returns null for an unknown name; a null name throws from ToLower.
		/// </summary>
		public string p(string name)
		{
			name = name.ToLower();
			string result;
			if (this.values.ContainsKey(name))
			{
				result = (string)this.values.j(name);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public long X(string name, int fallback)
		{
			long result = XSv.xE(this.p(name), fallback);
			return result;
		}

		public bool u(string name)
		{
			name = name.ToLower();
			bool result = this.values.ContainsKey(name);
			return result;
		}

		public void i(string name, string value)
		{
			this.r(name, value, false);
		}

		/// <summary>
		/// When XFY.i matches the value to NULL it becomes empty; when it matches DEFAULT it
		/// becomes that name's default or empty if none, e.g. sql_mode gets the
		/// NO_AUTO_VALUE_ON_ZERO list. Storage and notification both use the lowercased name.
		/// </summary>
		public void r(string name, string value, bool silent)
		{
			if (XFY.i(value, "NULL"))
			{
				value = "";
			}
			else
			{
				if (XFY.i(value, "DEFAULT"))
				{
					name = name.ToLower();
					if (pWJ.defaults.ContainsKey(name))
					{
						value = (string)pWJ.defaults.j(name);
					}
					else
					{
						value = "";
					}
				}
			}
			this.values.v(name.ToLower(), value);
			if (!silent)
			{
				this.Notify(name.ToLower(), value);
			}
		}

		public string[] E()
		{
			// The array is sized from the current count before enumeration fills it, so the table
			// must not change between the two steps.
			string[] names = new string[this.values.c()];
			XFG keys = this.values.i();
			int index = 0;
			while (keys.Ld())
			{
				names[index++] = (string)keys.LY();
			}
			string[] result = names;
			return result;
		}

		private void Notify(string name, string value)
		{
			if (this.listener != null)
			{
				// The listener gets null as the first argument when no session is bound, as after
				// the first constructor.
				string current = (this.session == null) ? null : this.session.j();
				this.listener.m(current, name, value);
			}
		}
	}
}
