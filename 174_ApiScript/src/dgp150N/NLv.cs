/*
 * Shared base for the database operations in this namespace. It builds the request item, checks
 * tables, and turns path strings and typed values into plain keys and text. F must run first in
 * each Yb: it stores the context in t, creates R from the context, passes R to NSQ.C, copies the
 * connection settings through NLP.p, and adds the catalog when one can be found. The static
 * helpers turn a path such as $.a[0].b into dot segments and walk nested values key by key.
 */
using System;

namespace dgp150N
{
	internal class NLv
	{
		protected internal void F(dgp134N.NaF context)
		{
			this.t = context;
			this.R = context.gc();
			dgp129N.NSQ.C(context.go(), this.R, false);
			dgp150N.NLP.p(context, this.R);
			string text = this.GetCatalog(context);
			bool flag = dgp129N.NSQ.Pa(text);
			if (!flag)
			{
				this.R.SetAttr("mongodbcatalog", text);
			}
		}

		/// <summary>
		/// The catalog is the text of MONGODB_QUERY_TABLE before its first dot, so db1.orders gives
		/// db1. It is null when there is no language service, connection or query, when the table
		/// is empty, or when the table has no dot.
		/// </summary>
		private string GetCatalog(dgp134N.NaF context)
		{
			dgp140N.NkN languageService = (dgp140N.NkN)context.gT("language.service");
			bool flag = languageService == null;
			string result;
			if (flag)
			{
				result = null;
			}
			else
			{
				dgp140N.NIQ connection = languageService.gw("_connection");
				dgp140N.NIQ query = languageService.gw("_query");
				bool flag2 = connection != null;
				if (flag2)
				{
					flag2 = (query != null);
					if (flag2)
					{
						string attr = query.GetAttr("MONGODB_QUERY_TABLE");
						flag2 = dgp129N.NSQ.Pa(attr);
						if (!flag2)
						{
							int num = attr.IndexOf('.');
							if (num > -1)
							{
								result = dgp129N.NEm.J(attr, 0, num);
								return result;
							}
						}
					}
				}
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Removes one pair of matching outer quotes, single or double. Values shorter than two
		/// characters, or with different end quotes, come back unchanged.
		/// </summary>
		private static string StripQuotes(string value)
		{
			bool flag = value != null && value.Length >= 2;
			string result;
			if (flag)
			{
				char c = value[0];
				char c2 = value[value.Length - 1];
				bool flag2 = c == c2 && (c == '\'' || c == '"');
				if (flag2)
				{
					result = dgp129N.NEm.J(value, 1, value.Length - 1);
					return result;
				}
			}
			result = value;
			return result;
		}

		/// <summary>
		/// The value is trimmed, and prefix and suffix are matched against its upper-cased copy, so
		/// callers pass upper-case markers and the match ignores case. The middle is cut from the
		/// trimmed original.
		/// </summary>
		protected internal static string p(string value, string prefix, string suffix)
		{
			bool flag = value != null;
			string result;
			if (flag)
			{
				value = value.Trim();
				string val = value.ToUpper();
				bool flag2 = val.StartsWith(prefix) && val.EndsWith(suffix);
				if (flag2)
				{
					result = dgp129N.NEm.J(value, prefix.Length, value.Length - suffix.Length);
					return result;
				}
			}
			result = value;
			return result;
		}

		/// <summary>
		/// For ObjectId and Datetime types, the wrapper and then the quotes are removed. For
		/// example, ObjectId('5a1') becomes 5a1. Other types return the value as given.
		/// </summary>
		internal static string k(string value, string type)
		{
			string result;
			bool flag = dgp129N.NEm.m(type, "bson:ObjectId");
			if (flag)
			{
				result = dgp150N.NLv.StripQuotes(dgp150N.NLv.p(value, "OBJECTID(", ")"));
			}
			else
			{
				flag = dgp129N.NEm.m(type, "Datetime");
				if (flag)
				{
					result = dgp150N.NLv.StripQuotes(dgp150N.NLv.p(value, "ISODATE(", ")"));
				}
				else
				{
					result = value;
				}
			}
			return result;
		}

		/// <summary>
		/// Lists the tables known for R through NxF and returns the name that matches exactly, with
		/// case counted. If no name matches, it throws NSF.
		/// </summary>
		protected internal string W(string tableName)
		{
			dgp140N.NIQ[] array = this.t.cI(new dgp140N.NxF(), this.R);
			for (int i = 0; i < array.Length; i++)
			{
				string attr = array[i].GetAttr("tablename");
				bool flag = !attr.Equals(tableName);
				if (!flag)
				{
					return attr;
				}
			}
			throw new dgp140N.NSF("The table " + tableName + " does not exist.");
		}

		/// <summary>
		/// Returns the first segment of the normalised path, so $.a[0].b gives a.
		/// </summary>
		public static string k(string path)
		{
			string text = dgp150N.NLv.x(path);
			int num = text.IndexOf(".");
			string result;
			if (num == -1)
			{
				result = text;
			}
			else
			{
				result = dgp129N.NEm.J(text, 0, num);
			}
			return result;
		}

		public static string x(string path)
		{
			return dgp150N.NLv.A(path, ".");
		}

		/// <summary>
		/// The path must be non-empty and start with $. before anything else is done. Brackets then
		/// become dots and closing brackets vanish, so an index gets its own segment.
		/// </summary>
		public static string A(string path, string separator)
		{
			dgp129N.NEE nee = new dgp129N.NEE("");
			bool flag = !dgp129N.NSQ.Pa(path);
			if (!flag)
			{
				throw new dgp140N.NSF("The bsonpath is null or empty.");
			}
			flag = !path.StartsWith("$.");
			if (flag)
			{
				throw new dgp140N.NSF("The bsonpath [" + path + "] is invalid.");
			}
			path = dgp129N.NEm.Q(path, 2).Replace("[", ".").Replace("]", "");
			string[] array = dgp129N.NSQ.cs(path, ".");
			for (int i = 0; i < array.Length; i++)
			{
				bool flag2 = dgp150N.NLv.Q(array[i]);
				if (flag2)
				{
					// A numeric segment goes through int.Parse and back, so 007 is rewritten as 7.
					// Negative indexes throw NSF.
					int num = int.Parse(array[i]);
					bool flag3 = num < 0;
					if (flag3)
					{
						throw new dgp140N.NSF("Invalid key index to access array, it should be start from 1.");
					}
					array[i] = num + "";
				}
				bool flag4 = nee.C() != 0;
				if (flag4)
				{
					nee.XP(separator);
				}
				nee.XP(array[i]);
			}
			return nee.ToString();
		}

		/// <summary>
		/// Any text that int.TryParse accepts counts as numeric, including -1. Text like 1.5 or an
		/// empty string does not.
		/// </summary>
		public static bool Q(string value)
		{
			int num = 0;
			bool result;
			if (int.TryParse(value, out num))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Walks keys one level at a time. A value that is not NxG yields an empty string. With
		/// several keys, W takes the first step and the rest recurse. With one key, a numeric key
		/// indexes an NxH through N and falls back to an empty string on any exception, while other
		/// keys go to NxC.F.
		/// </summary>
		public static object s(object value, string[] keys)
		{
			bool flag = keys == null || keys.Length == 0;
			if (flag)
			{
				throw new dgp140N.NSF("The keys cannot be null or empty.");
			}
			bool flag2 = !(value is dgp140N.NxG);
			object result;
			if (flag2)
			{
				flag2 = (keys.Length != 0);
				if (flag2)
				{
					result = "";
				}
				else
				{
					result = value;
				}
			}
			else
			{
				flag2 = (keys.Length > 1);
				if (flag2)
				{
					object child = dgp150N.NLv.W(value, keys[0]);
					string[] array = new string[keys.Length - 1];
					for (int i = 0; i < array.Length; i++)
					{
						array[i] = keys[i + 1];
					}
					result = dgp150N.NLv.s(child, array);
				}
				else
				{
					flag2 = dgp150N.NLv.Q(keys[0]);
					if (flag2)
					{
						dgp140N.NxH array2 = (dgp140N.NxH)value;
						int index = dgp129N.NSQ.l(keys[0], -1);
						try
						{
							result = array2.N(index);
						}
						catch (Exception)
						{
							result = "";
						}
					}
					else
					{
						dgp140N.NxC document = (dgp140N.NxC)value;
						result = document.F(keys[0]);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// A numeric key expects an NxH and any other key expects an NxC, so a value of the other
		/// kind fails at the cast.
		/// </summary>
		public static object W(object value, string key)
		{
			bool flag = dgp150N.NLv.Q(key);
			object result;
			if (flag)
			{
				dgp140N.NxH array = (dgp140N.NxH)value;
				int num = dgp129N.NSQ.l(key, -1);
				bool flag2 = num == -1;
				if (flag2)
				{
					throw new dgp140N.NSF("The index key " + key + " is not a valid array index.");
				}
				result = array.F(key);
			}
			else
			{
				dgp140N.NxC document = (dgp140N.NxC)value;
				result = document.F(key);
			}
			return result;
		}

		/// <summary>
		/// i collects callback results in subclasses, t holds the context set by F, and R is the
		/// request item that F builds and that subclasses pass to wM.
		/// </summary>
		protected internal dgp140N.NYU i = new dgp140N.NYU();

		protected internal dgp134N.NaF t = null;

		protected internal dgp140N.NIQ R = null;
	}
}
