/*
 * Holds the shared logic that the Sqlite operation classes build on. One group of helpers
 * assembles text fragments for an operation's info description: inputs, outputs and namespace.
 * Another group reads settings from an item by attribute name and turns them into longs, ints,
 * string arrays, keyed tables or type codes. Most getters are thin wrappers over a few workers:
 * GetLong and GetInt apply a default for null or empty text, GetPrefixedValues gathers every
 * prefix:* attribute, GetIndexedValues collects numbered values, and GetCsvList trims comma-list
 * pieces. Subclasses supply ResolveParamType, which GetTypes and GetParamTypes call to turn type
 * names into integer codes.
 */
using System;
using System.Data.Common;
using MelmeTro;

namespace deo150k
{
	/// <summary>
	/// A base class containing common logic for SqliteOps.
	/// </summary>
	internal abstract class DbOpsBase
	{
		/// <summary>
		/// Turns a type name into an integer type code for the given database kind; the subclass
		/// decides which names it accepts and what happens to the rest.
		/// </summary>
		protected internal abstract int ResolveParamType(int dbKind, string typeName);

		/// <summary>
		/// Builds the input declaration for the newtype:* family. The values and defaultValue
		/// arguments are inserted as-is between single quotes, so they must not contain a single
		/// quote if they are to stay inside their attribute.
		/// </summary>
		protected internal string NewTypeInput(string values, string defaultValue)
		{
			string _retVal_ = "<input name=newtype:* desc='The data type of a specified attribute of the record.' values='" + values + "' default='" + defaultValue + "' />";
			return _retVal_;
		}

		/// <summary>
		/// Same text as NewTypeInput but under the rectype:* name; SqliteInsert passes the four
		/// type names that ResolveParamType accepts, with String as the default.
		/// </summary>
		protected internal string RecTypeInput(string values, string defaultValue)
		{
			string _retVal_ = "<input name=rectype:* desc='The data type of a specified attribute of the record.' values='" + values + "' default='" + defaultValue + "' />";
			return _retVal_;
		}

		/// <summary>
		/// Uses the numbered name paramtype# rather than a prefix:* wildcard, matching the numbered
		/// paramtype values that GetParamTypes reads by index.
		/// </summary>
		protected internal string ParamTypeInput(string values, string defaultValue)
		{
			string _retVal_ = "<input name=paramtype# desc='The data type of a specified input or output parameter.' values='" + values + "' default='" + defaultValue + "' />";
			return _retVal_;
		}

		/// <summary>
		/// The namespace name is opsName, a slash, version and a fixed suffix; the Sqlite classes
		/// pass an empty version, so that part adds nothing.
		/// </summary>
		protected internal string NamespaceDecl(string prefix, string opsName, string version)
		{
			string _retVal_ = "<ns prefix=" + prefix + " name=http://www.melmetro.com/ns?" + opsName + "/" + version + "v1/>";
			return _retVal_;
		}

		/// <summary>
		/// Output names are prefix:name; for example, prefix sqlite and name rowsdeleted give
		/// sqlite:rowsdeleted.
		/// </summary>
		protected internal string OutputDecl(string prefix, string name, string desc)
		{
			string _retVal_ = "<output name='" + prefix + ":" + name + "' desc='" + desc + "' />";
			return _retVal_;
		}

		/// <summary>
		/// Declares every output under prefix by using * as the name; it is used where the columns
		/// a query returns are not known in advance.
		/// </summary>
		protected internal string WildcardOutput(string prefix, string desc)
		{
			string _retVal_ = OutputDecl(prefix, "*", desc);
			return _retVal_;
		}

		/// <summary>
		/// Overload that always includes the driver input.
		/// </summary>
		protected internal string ConnectionInputs(string prefix, string defaultDriver, bool connRequired, bool userRequired)
		{
			string _retVal_ = ConnectionInputs(prefix, defaultDriver, connRequired, userRequired, true);
			return _retVal_;
		}

		/// <summary>
		/// Begins with the optional driver input, then always adds conn, whose source is
		/// prefix_conn (sqlite_conn for prefix sqlite); conn is marked required only when
		/// connRequired is true.
		/// </summary>
		protected internal string ConnectionInputs(string prefix, string defaultDriver, bool connRequired, bool userRequired, bool includeDriver)
		{
			string config = includeDriver ? "<input name='driver' source='sql_driver' desc='The JDBC driver class name. By default the Microsoft driver class name is used.' default='" + defaultDriver + "' required='false'/>" : "";
			if (connRequired)
			{
				config = config + "<input name='conn' source='" + prefix + "_conn' desc='The connection string or database URL.' required='true'/>";
			}
			else
			{
				config = config + "<input name='conn' source='" + prefix + "_conn' desc='The connection string or database URL.' />";
			}

			// When userRequired is false, the user and password inputs are left out entirely
			// rather than declared optional.
			if (userRequired)
			{
				config = config + "<input name='user' source='" + prefix + "_user' desc='The database username.' required='true' default=''/>";
				config = config + "<input name='password' source='" + prefix + "_password' desc='The database password.' required='true' default=''/>";
			}

			return config;
		}

		/// <summary>
		/// Returns defaultValue when the attribute is null or empty text; otherwise it returns
		/// whatever gFA.V gives for the raw text, so handling of bad text comes from there.
		/// </summary>
		protected internal long GetLong(gBB item, string name, long defaultValue)
		{
			string val = item.yg(name);
			long retVal = defaultValue;
			if (val != null && !val.Equals(""))
			{
				retVal = gFA.V(val);
			}

			return retVal;
		}

		/// <summary>
		/// Int counterpart of GetLong, with the same default rule; it uses gFA.h for non-empty
		/// text.
		/// </summary>
		protected internal int GetInt(gBB item, string name, int defaultValue)
		{
			string val = item.yg(name);
			int retVal = defaultValue;
			if (val != null && !val.Equals(""))
			{
				retVal = gFA.h(val);
			}

			return retVal;
		}

		protected internal string GetDatabase(gBB item)
		{
			string _retVal_ = gos.hc(item.yg("database"));
			return _retVal_;
		}

		/// <summary>
		/// Takes the provider attribute unless gos.ha returns true for its value, in which case the
		/// driver attribute is used instead; either one goes through gos.hc.
		/// </summary>
		protected internal string GetProvider(gBB item)
		{
			string _retVal_;
			if (!gos.ha(item.yg("provider"))) {
				_retVal_ = gos.hc(item.yg("provider"));
			}
			else {
				_retVal_ = gos.hc(item.yg("driver"));
			}

			return _retVal_;
		}

		protected internal string GetConn(gBB item)
		{
			string _retVal_ = gos.hc(item.yg("conn"));
			return _retVal_;
		}

		/// <summary>
		/// The user and password values are returned as read, unlike database, conn, query and
		/// table, which go through gos.hc.
		/// </summary>
		protected internal string GetUser(gBB item)
		{
			string _retVal_ = item.yg("user");
			return _retVal_;
		}

		protected internal string GetPassword(gBB item)
		{
			string _retVal_ = item.yg("password");
			return _retVal_;
		}

		protected internal string GetQuery(gBB item)
		{
			string _retVal_ = gos.hc(item.yg("query"));
			return _retVal_;
		}

		protected internal string GetFeed(gBB item)
		{
			string _retVal_ = item.yg("feed");
			return _retVal_;
		}

		protected internal string GetBlobOutPath(gBB item)
		{
			string _retVal_ = item.yg("bloboutpath");
			return _retVal_;
		}

		/// <summary>
		/// The sort and cols lists both come from GetCsvList, so each is a zero-length array when
		/// its attribute is absent or empty.
		/// </summary>
		protected internal string[] GetSortColumns(gBB item)
		{
			string[] _retVal_ = GetCsvList(item, "sort");
			return _retVal_;
		}

		protected internal string[] GetColumns(gBB item)
		{
			string[] _retVal_ = GetCsvList(item, "cols");
			return _retVal_;
		}

		/// <summary>
		/// Defaults to -1, which the maxrows input describes as returning all results.
		/// </summary>
		protected internal long GetMaxRows(gBB item)
		{
			long _retVal_ = GetLong(item, "maxrows", -1);
			return _retVal_;
		}

		/// <summary>
		/// Defaults to 0, so no rows are skipped unless fromrow is given.
		/// </summary>
		protected internal long GetFromRow(gBB item)
		{
			long _retVal_ = GetLong(item, "fromrow", 0);
			return _retVal_;
		}

		protected internal string GetTable(gBB item)
		{
			string _retVal_ = gos.hc(item.yg("table"));
			return _retVal_;
		}

		/// <summary>
		/// Maps returnrows case-insensitively: yes gives 0, no gives 1, auto gives 2, and a missing
		/// value or any other text gives -1. For example, AUTO lowercases to auto and yields 2.
		/// </summary>
		protected internal int GetReturnRows(gBB item)
		{
			string strVal = item.yg("returnrows");
			int returnRowsType;
			if (strVal != null)
			{
				if (strVal.ToLower().Equals("yes"))
				{
					returnRowsType = 0;
				}
				else if (strVal.ToLower().Equals("no"))
				{
					returnRowsType = 1;
				}
				else if (strVal.ToLower().Equals("auto"))
				{
					returnRowsType = 2;
				}
				else
				{
					returnRowsType = -1;
				}
			}
			else
			{
				returnRowsType = -1;
			}

			return returnRowsType;
		}

		/// <summary>
		/// Gives the type codes for the rectype:* attributes, keyed by lowercased attribute name,
		/// so they line up with the keys from GetRecValues.
		/// </summary>
		protected internal gsU GetRecTypes(int dbKind, gBB item)
		{
			gsU _retVal_ = GetTypes(dbKind, "rectype", item);
			return _retVal_;
		}

		protected internal gsU GetNewTypes(int dbKind, gBB item)
		{
			gsU _retVal_ = GetTypes(dbKind, "newtype", item);
			return _retVal_;
		}

		/// <summary>
		/// Reads the prefix:* values untrimmed, resolves each one through ResolveParamType and
		/// stores the code under the lowercased key. It returns an empty table, never null, when
		/// nothing matches. An unsupported type name stops here with whatever ResolveParamType
		/// throws.
		/// </summary>
		private gsU GetTypes(int dbKind, string prefix, gBB item)
		{
			gsU tmp = GetPrefixedValues(item, prefix, false);
			gsU newTbl = new gsU();
			if (tmp != null)
			{
				gsI iter = tmp.Y();
				while (iter.yQ())
				{
					string key = (string)iter.yE();
					string val = (string)tmp.F(key);
					int type = ResolveParamType(dbKind, val);
					newTbl.F(key.ToLower(), type);
				}
			}

			return newTbl;
		}

		/// <summary>
		/// The default of 60 matches the default declared in the operations' timeout input.
		/// </summary>
		protected internal int GetTimeout(gBB item)
		{
			int _retVal_ = GetInt(item, "timeout", 60);
			return _retVal_;
		}

		/// <summary>
		/// The new, rec, op and map families are all read with trimming, so both keys and values
		/// pass through gos.hc.
		/// </summary>
		protected internal gsU GetNewValues(gBB item)
		{
			gsU _retVal_ = GetPrefixedValues(item, "new", true);
			return _retVal_;
		}

		protected internal gsU GetRecValues(gBB item)
		{
			gsU _retVal_ = GetPrefixedValues(item, "rec", true);
			return _retVal_;
		}

		protected internal gsU GetOperators(gBB item)
		{
			gsU _retVal_ = GetPrefixedValues(item, "op", true);
			return _retVal_;
		}

		protected internal gsU GetColumnMap(gBB item)
		{
			gsU _retVal_ = GetPrefixedValues(item, "map", true);
			return _retVal_;
		}

		/// <summary>
		/// Finds the attribute names that match prefix:* and keys each value by the part after the
		/// prefix and colon, lowercased; for example, prefix rec and attribute rec:Name give the
		/// key name. Returns null rather than an empty table when no attribute matches, so callers
		/// must handle null.
		/// </summary>
		protected internal gsU GetPrefixedValues(gBB item, string prefix, bool trim)
		{
			gsU values = null;
			string[] keys = item.dz().vL(prefix + ":*");
			if (keys != null && keys.Length > 0)
			{
				values = new gsU();
				for (int i = (0); i < keys.Length; i++)
				{
					// Skips the prefix length plus one character for the colon.
					string name = keys[i].Substring(prefix.Length + (1));
					string value = item.yg(keys[i]);
					if (trim)
					{
						values.F(gos.hc(name).ToLower(), gos.hc(value));
					}
					else
					{
						values.F(name.ToLower(), value);
					}
				}
			}

			return values;
		}

		protected internal string[] GetParamValues(gBB item)
		{
			string[] _retVal_ = GetIndexedValues(item, "paramvalue");
			return _retVal_;
		}

		protected internal string[] GetParamNames(gBB item)
		{
			string[] _retVal_ = GetIndexedValues(item, "paramname");
			return _retVal_;
		}

		/// <summary>
		/// Resolves the paramtype values in order, so index i here matches paramname i and
		/// paramvalue i in the callers.
		/// </summary>
		protected internal int[] GetParamTypes(gBB item, int dbKind)
		{
			string[] types = GetIndexedValues(item, "paramtype");
			int[] typesInt = new int[types.Length];
			for (int i = (0); i < types.Length; i++)
			{
				typesInt[i] = ResolveParamType(dbKind, types[i]);
			}

			return typesInt;
		}

		/// <summary>
		/// Allocates as many entries as item.dz().vx reports for name and fills them by index from
		/// 0 up to that count minus one.
		/// </summary>
		protected internal string[] GetIndexedValues(gBB item, string name)
		{
			int size = item.dz().vx(name);
			String[] vals = new string[size];
			for (int i = (0); i < size; i++)
			{
				vals[i] = item.dz().Ao(name, i);
			}

			return vals;
		}

		/// <summary>
		/// Null and empty text both give a zero-length array. Otherwise each piece that gMg.S
		/// returns for the comma separator is trimmed and kept in order.
		/// </summary>
		protected internal string[] GetCsvList(gBB item, string name)
		{
			string csv = item.yg(name);
			string[] retVal;
			if ((csv == null)) {
				retVal = new string[0];
			}
			else if ("".Equals(csv)) {
				retVal = new string[0];
			}
			else {
				string[] orig = gMg.S(csv, ",");
				string[] clean = new string[orig.Length];
				for (int i = (0); i < orig.Length; i++)
				{
					clean[i] = orig[i].Trim();
				}

				retVal = clean;
			}

			return retVal;
		}
	}

}
