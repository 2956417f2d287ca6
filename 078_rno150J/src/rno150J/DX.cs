/*
 * Implements a connection object that keeps a property bag of settings, resolves the script folder
 * and cache paths from it, runs table, view, procedure and system scripts through a script engine,
 * and turns their results into column, table, key and parameter metadata. Opening with jQ reads
 * nested and runtime settings, builds the engine, logging, cache database, catalog, schema, query
 * cache and functions in a fixed order; closing with jg runs the disconnect script and then
 * releases everything through jS. Table and column metadata is kept in static caches keyed by the
 * connection key, shared by every instance with the same key and guarded by one static lock, with
 * an extra per-table lock around column queries. Paging state, the last result set and an optional
 * replication log writer live in instance fields between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Reflection;
using Microsoft.VisualBasic;
using System.Data.OleDb;

namespace rno150J
{
	internal partial class DX : HZ, DW
	{
		/// <summary>
		/// Non-null only between ae and aP while a replication log folder is set; it writes to the
		/// ".log.tmp" file named by changeSetName.
		/// </summary>
		System.IO.TextWriter changeSetWriter;
		internal SR awl;
		internal SR s;
		internal SR awm;
		internal SR C;
		internal Rv J;
		internal DO awn;
		/// <summary>
		/// File name appended to a folder when nc and nl build the path of the cache database.
		/// </summary>
		private string cacheFileName = "cache.db";
		/// <summary>
		/// One lock shared by all instances; it guards the static table-cache map, the table-lock
		/// map, the connection counter and the whole table listing in x.
		/// </summary>
		private static object syncRoot = new object();
		/// <summary>
		/// Holds one lock object per upper-cased table name, shared across instances, so column
		/// queries for the same table run one at a time; entries are never removed.
		/// </summary>
		private static XFF<string, object> tableLocks = new XFF<string, object>();
		/// <summary>
		/// Next number handed out by NextConnectionId; it starts at 1 and is only read and
		/// incremented under syncRoot.
		/// </summary>
		private static long connectionCounter = 1;
		/// <summary>
		/// Static map from lower-cased connection key to a metadata cache, so instances whose
		/// properties give the same key share cached tables and columns.
		/// </summary>
		internal static XFF<string, HS> h = new XFF<string, HS>();
		internal RZ awr;
		RD queryPlanner;
		internal XDJ aws;
		bool isOpen;
		int reservedCount;
		bool statusFlag;
		/// <summary>
		/// Set by nc when neither cacheconnection nor cachelocation was given and the path had to
		/// be computed by nl.
		/// </summary>
		bool usesDefaultCacheLocation;
		XCW lastResultInfo;
		/// <summary>
		/// Sorted property string built by QE(true); it stays empty until jQ computes it, and from
		/// then on every v call rebuilds it so cache keys follow property changes.
		/// </summary>
		string connectionKey = "";
		He activeResult;
		/// <summary>
		/// Keys are stored lower-cased with whitespace removed by v, but l only lower-cases its
		/// argument, so callers of l pass names without spaces.
		/// </summary>
		private XFF<string, string> properties = new XFF<string, string>();
		/// <summary>
		/// Set together with axb by Ir and handed back by QG and ja.
		/// </summary>
		XFU<XCW> lastResults;
		/// <summary>
		/// Per-instance metadata cache used instead of the shared one when the schema cache
		/// duration aye is 0; lookups on it always pass 7200.
		/// </summary>
		internal HS axa = new HS();

		public string axb;
		public DA axc;
		public DJ axd;
		public DC axe;

		/// <summary>
		/// Property name left out of the string built by u, so it never becomes part of the
		/// connection key.
		/// </summary>
		public static string axf = "connectionobject";
		public static string axg = "connectionuid";

		/// <summary>
		/// Row threshold checked at the end of G: when not -1 and a mode-2 run returns more rows
		/// than this, axi is set to true.
		/// </summary>
		public int axh = -1;
		public bool axi = false;
		/// <summary>
		/// Start time subtracted in the final summary line of Iv.
		/// </summary>
		public long axj = 0;
		/// <summary>
		/// Set from XAY.p() at the start of each G run and used by Iv to time a single page.
		/// </summary>
		public long axk = 0;
		/// <summary>
		/// Running total of rows across pages, increased by Iv; the final summary reports it.
		/// </summary>
		public long axl = 0;
		public int axm = 2;

		/// <summary>
		/// Timestamp down to milliseconds set by ae; it names both the temporary and the final
		/// change-set file.
		/// </summary>
		private string changeSetName = "";
		private string reservedText = null;
		/// <summary>
		/// Null until the first MapIgnoredType call, which fills it once from the ignoretypes
		/// property with lower-cased names.
		/// </summary>
		private XFU<string> ignoredTypes;
		/// <summary>
		/// -1 means maxprecision has not been read yet; after the first read 0 means no override.
		/// </summary>
		private int maxPrecision = -1;
		private string reservedName;
		private string userConnectionId;

		private string edition;
		/// <summary>
		/// Filled by G(MD) and keyed by upper-cased item name, so f looks names up without regard
		/// to case.
		/// </summary>
		private XFF<string, RW> columnBindings = new XFF<string, RW>();
		/// <summary>
		/// Filled by G(MD) with the values of non-column items, keyed the same way and read by Qs.
		/// </summary>
		private XFF<string, MS> parameterValues = new XFF<string, MS>();
		private vY scriptStore;
		internal Rp axw = null;
		internal Dl axx = Dl.n;
		internal Dl axy = Dl.a;
		internal string axz = DF.o();
		internal YW aya = null;
		/// <summary>
		/// Id of the file logger made by InitializeLogging; null means ag writes nothing to a file.
		/// </summary>
		private string logId = null;
		private bool hasQueryCondition = false;
		/// <summary>
		/// Stays -1 unless the querycache property is set; jQ then parses it and opens a query
		/// cache only for values above 0.
		/// </summary>
		internal int ayd = -1;
		/// <summary>
		/// Schema cache duration passed to every cache lookup; 3600 unless schemacacheduration
		/// overrides it, and 0 routes lookups to the per-instance axa cache.
		/// </summary>
		internal int aye = 3600;
		internal bool ayf = false;
		private DN logSink = null;
		private Xbv logListener = null;

		private static XFF<string, System.Type> typeMap = null;
		/// <summary>
		/// Upper-case hex digits 0 to F, indexed by a 4-bit value in ToHexLiteral.
		/// </summary>
		private static char[] hexDigits = new char[]{
	'0',
	'1',
	'2',
	'3',
	'4',
	'5',
	'6',
	'7',
	'8',
	'9',
	'A',
	'B',
	'C',
	'D',
	'E',
	'F'
};

		/// <summary>
		/// Parses the "timeout" property as an integer; when it is missing or does not parse, any
		/// exception is swallowed and 15 is returned.
		/// </summary>
		public int Q()
		{
			int timeout = 15;

			try
			{
				timeout = XMi.w(this.l("timeout"));
			}
			catch (Exception)
			{
			}

			int result = timeout;
			return result;
		}

		/// <summary>
		/// The "_userconnection" value is kept after the first non-null read, so a later change to
		/// that property is not seen here; a null value is read again on every call.
		/// </summary>
		private string GetUserConnectionId()
		{
			string id;
			if ((this.userConnectionId == null))
			{
				this.userConnectionId = this.l("_userconnection");
			}

			id = this.userConnectionId;
			return id;
		}

		/// <summary>
		/// Many methods upper-case table, column, catalog and schema names when this returns true;
		/// an unset or unparsable UpperCaseIdentifiers property gives false.
		/// </summary>
		public bool S()
		{
			bool upperCase = this.w("UpperCaseIdentifiers", false);
			return upperCase;
		}

		/// <summary>
		/// Decides whether a property goes into the connection key built by u when internal
		/// properties are excluded.
		/// </summary>
		private bool IsCacheKeyProperty(string name)
		{
			bool included = false;

			string keyProperties = XRC.v.S("CacheKeyProperties");
			bool result;
			// With a non-blank global CacheKeyProperties list the test is a plain substring
			// search, so "user" is included whenever the list text contains "username".
			if ((!XUG.DB(keyProperties)))
			{
				if ((keyProperties.IndexOf(name.ToLower()) != -1))
				{
					included = true;
				}
			}

			else
			{
				// Without a CacheKeyProperties list every property counts except
				// schemacacheduration and other, so changing the cache duration does not split the
				// shared cache.
				if ((!name.ToLower().Equals("schemacacheduration") && !name.ToLower().Equals("other")))
				{
					included = true;
				}
			}

			result = included;
			return result;
		}

		/// <summary>
		/// Returns null unless both scale and size are non-empty and the type is decimal, double or
		/// float; for those it keeps the scale no larger than the size.
		/// </summary>
		private string AdjustScale(string size, string scale, string dataType)
		{
			string result;
			if (((scale != null) && !scale.Equals("")) && ((size != null) && !size.Equals("")))
			{
				dataType = dataType.ToLower();
				if ((dataType.Equals("decimal") || dataType.Equals("double") || dataType.Equals("float")))
				{
					try
					{
						int scaleValue = XMi.w(scale);
						int sizeValue = XMi.w(size);
						// A scale above the size becomes size minus one, e.g. scale "12" with size
						// "10" gives "9", while scale "2" with size "10" stays "2".
						if ((scaleValue > sizeValue))
						{
							result = ("" + (sizeValue - 1));
						}
						else
						{
							result = ((scale) == null) ? "" : scale;
						}

						return result;
					}
					catch (Exception)
					{
						// Either value failing to parse as an integer turns into an
						// InvalidConnectionProperty error rather than passing through.
						throw DY.j("InvalidConnectionProperty", "Invalid schema configuration: The scale and size (precision) must be numeric.");
					}
				}
			}

			result = null;
			return result;
		}

		/// <summary>
		/// Fills in a size for string columns without one and applies the maxprecision override to
		/// decimal, double and float columns.
		/// </summary>
		private string AdjustColumnSize(string size, string dataType)
		{
			string result = size;

			try
			{
				int sizeValue = 0;
				if (((size != null) && (size.Length > 0)))
				{
					sizeValue = int.Parse(result);
				}

				// An empty, zero or negative size on a string type is replaced by di(), e.g. size
				// "" for type "string" becomes "2000" when defaultcolumnsize is unset; parse
				// failures keep the size as given.
				if (((sizeValue <= 0) && XFY.i(dataType, "string")))
				{
					result = ("" + this.di());
				}
			}
			catch (Exception)
			{
			}

			// maxprecision is read only on the first call; the result is remembered in
			// maxPrecision.
			if ((this.maxPrecision == -1))
			{
				string precision = this.l("maxprecision");
				// Set to 0 before parsing, so a blank property means no override and is not looked
				// up again.
				this.maxPrecision = 0;
				if (((precision != null) && !precision.Equals("")))
				{
					try
					{
						this.maxPrecision = XMi.w(precision);
					}
					catch (Exception)
					{
						string code = "InvalidConnectionProperty";
						string message = "Incorrect value for the connection property Max Precision. It requires an integer. The following value was provided: {0}.";
						throw DY.j(code, message, new object[] { precision });
					}
				}
			}

			// A positive maxprecision replaces the size of every decimal, double or float column,
			// e.g. maxprecision 18 turns a decimal of size "38" into "18".
			if ((this.maxPrecision > 0))
			{
				dataType = dataType.ToLower();
				if ((dataType.Equals("decimal") || dataType.Equals("double") || dataType.Equals("float")))
				{
					result = ("" + this.maxPrecision);
				}
			}

			string adjusted = result;
			return adjusted;
		}

		/// <summary>
		/// Reports data types listed in ignoretypes as "string" so such columns are exposed as
		/// text.
		/// </summary>
		private string MapIgnoredType(string dataType)
		{
			string mapped = dataType;
			// The comma-separated list is read and lower-cased once; a parse failure raises
			// InvalidConnectionProperty with the value given.
			if ((this.ignoredTypes == null))
			{
				this.ignoredTypes = new XFU<string>();
				string setting = this.l("ignoretypes");
				if (((setting != null) && !setting.Equals("")))
				{
					setting = setting.ToLower();
					try
					{
						string[] types = XUG.Cb(setting, ',');
						for (int index = 0; (index < types.Length); index++)
						{
							this.ignoredTypes.Add(types[index]);
						}
					}
					catch (Exception)
					{
						string code = "InvalidConnectionProperty";
						string message = "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].";
						throw DY.j(code, message, new object[] { setting });
					}
				}
			}

			// The match is exact on the lower-cased type, e.g. ignoretypes "Date,Time" maps "date"
			// to "string" but leaves "datetime" unchanged.
			if ((this.ignoredTypes.X() > 0))
			{
				if ((this.ignoredTypes.Contains(dataType.ToLower())))
				{
					mapped = "string";
				}
			}

			string result = mapped;
			return result;
		}

		/// <summary>
		/// Returns the shared metadata cache for a connection key, creating it under syncRoot on
		/// first request; keys differing only in case share one cache.
		/// </summary>
		private static HS GetTableCache(string key)
		{
			string normalizedKey = key.ToLower();
			HS cache;
			object lockObject;
			System.Threading.Monitor.Enter(lockObject = DX.syncRoot);
			try
			{
				cache = DX.h.c(normalizedKey);
				if ((cache == null))
				{
					cache = new HS();
					DX.h.c(normalizedKey, cache);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}

			return cache;
		}

		/// <summary>
		/// Runs under syncRoot so no cache is created or looked up while this passes over the map.
		/// </summary>
		private void ExpireTableCaches(int duration)
		{
			string key;
			object lockObject;
			System.Threading.Monitor.Enter(lockObject = DX.syncRoot);
			try
			{
				// Every shared cache gets X called with the duration only for a positive duration;
				// the per-instance cache below gets X(7200) in every case.
				if ((duration > 0))
				{
					IEnumerator<string> keys = DX.h.b().GetEnumerator();
					try
					{
						while (keys.MoveNext())
						{
							key = keys.Current;
							DX.h.c(key).X(duration);
						}
					}
					finally
					{
						if ((keys != null))
						{
							keys.Dispose();
						}
					}
				}

				this.axa.X(7200);
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}

		/// <summary>
		/// Reads cached column rows of a table: a non-zero duration uses the shared cache for the
		/// key, zero uses the instance cache; table names are upper-cased in both.
		/// </summary>
		private XFU<XCW> GetCachedColumns(string key, string tableName, int duration)
		{
			XFU<XCW> columns = null;
			if ((duration != 0))
			{
				columns = DX.GetTableCache(key).Q(tableName.ToUpper(), duration);
			}

			else
			{
				columns = this.axa.Q(tableName.ToUpper(), 7200);
			}


			// A hit is passed through RR.UQ before it is returned, and the count is logged at
			// level 5.
			if ((columns != null))
			{
				columns = RR.UQ(columns);
				ag(("Retrieved " + columns.X() + " cached columns of the table " + tableName + "."), 5);
			}

			XFU<XCW> result = columns;
			return result;
		}

		/// <summary>
		/// Looks up one cached table row by name; a null or empty name, or a kind other than 1 or
		/// 2, gives null.
		/// </summary>
		private XCW GetCachedTable(string key, string tableName, HD kind, int duration)
		{
			if (((tableName != null) && (tableName.Length > 0)))
			{
				XCW table = null;
				// Kind 1 and kind 2 entries use separate lookups, X and i, matching the p and y
				// calls used when CacheTable stores them.
				if ((kind == (HD) 1))
				{
					if ((duration != 0))
					{
						table = DX.GetTableCache(key).X(tableName.ToUpper(), duration);
					}

					else
					{
						table = this.axa.X(tableName.ToUpper(), 7200);
					}
				}

				else
				{
					if ((kind == (HD) 2))
					{
						if ((duration != 0))
						{
							table = DX.GetTableCache(key).i(tableName, duration);
						}

						else
						{
							table = this.axa.i(tableName.ToUpper(), 7200);
						}
					}
				}


				// A hit is wrapped in a new XCX built from XeC.j over its K() value before it is
				// returned.
				if ((table != null))
				{
					XCW copy = new XCX(XeC.j(((XCX) table).K(), false));
					table = copy;
				}

				return table;

			}

			return null;
		}

		/// <summary>
		/// Stores column rows only when the list and table name are both non-empty; they always go
		/// to the shared cache for the key.
		/// </summary>
		private void CacheColumns(string key, string tableName, XFU<XCW> columns, int duration)
		{
			if (((columns != null) && (columns.X() != 0) && (tableName != null) && (tableName.Length != 0)))
			{
				HS cache = DX.GetTableCache(key);
				cache.G(tableName.ToUpper(), columns);
				// With duration 0 the rows also go to the instance cache, the one GetCachedColumns
				// reads in that case.
				if ((duration == 0))
				{
					this.axa.G(tableName.ToUpper(), columns);
				}

				ag(("Caching " + columns.X() + " columns of the table " + tableName + "."), 5);
			}
		}

		/// <summary>
		/// Stores a table row of kind 1 or 2 under its upper-cased name; other kinds are not
		/// cached.
		/// </summary>
		private void CacheTable(string key, string tableName, XCW table, HD kind, int duration)
		{
			if (((table != null) && (tableName.Length != 0)))
			{
				HS cache = DX.GetTableCache(key);
				if ((kind == (HD) 1))
				{
					cache.p(tableName.ToUpper(), table);
					if ((duration == 0))
					{
						this.axa.p(tableName.ToUpper(), table);
					}
				}

				else
				{
					if ((kind == (HD) 2))
					{
						cache.y(tableName.ToUpper(), table);
						if ((duration == 0))
						{
							this.axa.y(tableName.ToUpper(), table);
						}
					}
				}
			}
		}

		/// <summary>
		/// Backtick quoting is chosen only when both the global open and close quote settings match
		/// "`" by XUG.CX; every other combination gives YD.Y.
		/// </summary>
		public YD i()
		{
			string openQuote = XRC.v.S("IdentifierOpenQuote");
			string closeQuote = XRC.v.S("IdentifierCloseQuote");
			YD quoting;
			if ((XUG.CX("`", openQuote) && XUG.CX("`", closeQuote)))
			{
				quoting = YD.bbq;
			}

			else
			{
				quoting = YD.Y;
			}

			return quoting;
		}

		/// <summary>
		/// Returns the location property after ExpandPath, and "" rather than null when it is
		/// unset.
		/// </summary>
		public string o()
		{
			string location = this.l("location");
			location = this.ExpandPath(location);
			string result = ((location == null) ? "" : location);
			return result;
		}

		/// <summary>
		/// Gives the script folder: the location itself for the built-in default schema name,
		/// otherwise the location joined by XUG.b with the current schema, e.g. location "C:\db"
		/// and schema "Sales" gives XUG.b("C:\db", "Sales").
		/// </summary>
		public string K()
		{
			string schema = this.dF();

			if ((XFY.i(schema, "QuickBooksOnline")))
			{
				return this.o();
			}

			return XUG.b(this.o(), schema);
		}

		/// <summary>
		/// Returns the logfile property after ExpandPath, or "" when it is unset.
		/// </summary>
		public string c()
		{
			string logFile = this.l("logfile");
			logFile = this.ExpandPath(logFile);
			if ((logFile == null))
			{
				return "";
			}

			return logFile;
		}

		/// <summary>
		/// normalizeschema is parsed only when it is not blank by XUG.DB, so an unset property
		/// means false.
		/// </summary>
		public bool m()
		{
			bool normalize = false;
			bool result;
			if ((!XUG.DB(this.l("normalizeschema"))))
			{
				normalize = XUG.Ce(this.l("normalizeschema"), false);
			}

			result = normalize;
			return result;
		}

		public string l()
		{
			string pseudoColumns = this.l("PseudoColumns");
			return pseudoColumns;
		}

		private string ResolveSpecialPath(string path)
		{
			string resolved = null;
			return resolved;
		}

		/// <summary>
		/// Only paths that start with '~' go to ResolveSpecialPath; a null answer keeps the path as
		/// given, and null or empty input comes back unchanged.
		/// </summary>
		private string ExpandPath(string path)
		{
			if (((path != null) && path.Length > 0))
			{
				if ((path[0] == '~'))
				{
					string resolved = this.ResolveSpecialPath(path);
					if ((resolved != null))
					{
						path = resolved;
					}
				}

				return path;

			}

			return path;
		}

		internal string p()
		{
			string location = this.o();
			if ((location != null))
			{
				return location;
			}

			return System.IO.Directory.GetCurrentDirectory();
		}

		/// <summary>
		/// Tries candidates in order and returns the first one accepted; any exception along the
		/// way gives null.
		/// </summary>
		internal string Q(string path, bool mustExist)
		{
			try
			{
				// A blank path and a path accepted by XUG.DI are returned as given without being
				// combined with any folder.
				if (XUG.DB(path))
				{
					return path;
				}

				if (XUG.DI(path))
				{
					return path;
				}

				string resolved = this.ResolveSpecialPath(path);
				if ((resolved != null))
				{
					return resolved;
				}

				// The path under the current directory is taken when mustExist is set and XUG.DP
				// accepts it, or when XUG.DT accepts it.
				string currentPath = XUG.b(System.IO.Directory.GetCurrentDirectory(), path);
				if ((mustExist && XUG.DP(currentPath)))
				{
					return currentPath;
				}

				if (XUG.DT(currentPath))
				{
					return currentPath;
				}

				// The last candidate is the path combined with the folder of the executing
				// assembly, returned without any existence check.
				return System.IO.Path.Combine(System.IO.Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location).ToString(), path);

			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Builds cache options fresh on each call: the explicit properties are applied first, then
		/// each name in the cacheoptions list switches one more option on.
		/// </summary>
		private Se CreateCacheOptions()
		{
			Se options = new Se();
			string setting = this.dj();
			if (((setting != null) && (setting.Length > 0)))
			{
				options.v(this.ParseBool(setting));
			}

			setting = this.dR();
			if (((setting != null) && (setting.Length > 0)))
			{
				options.r(this.ParseBool(setting));
			}

			setting = this.dS();
			if (((setting != null) && (setting.Length > 0)))
			{
				options.Dh(this.ParseInt(setting, 0));
			}

			setting = this.dg();
			if (((setting != null) && (setting.Length > 0)))
			{
				options.Dv(this.ParseInt(setting, 0));
			}

			setting = this.dt();
			if (((setting != null) && (setting.Length > 0)))
			{
				options.DD(this.ParseBool(setting));
			}

			else
			{
				// EnforcePrimaryKeys falls back to the global setting only when the connection
				// property is empty.
				setting = XRC.v.S("EnforcePrimaryKeys");
				if (((setting != null) && (setting.Length > 0)))
				{
					options.DD(this.ParseBool(setting));
				}
			}


			// cacheoptions entries can only turn options on, never off, and unknown names are
			// skipped; e.g. "AutoCommit, DropExisting" has its whitespace removed, is split on
			// commas and calls f(true) and u(true).
			string cacheOptions = this.properties.c("cacheoptions");
			if (((cacheOptions != null) && (cacheOptions.Length > 0)))
			{
				// Whitespace is removed before splitting, so "Auto Commit" would be read as
				// "AutoCommit".
				cacheOptions = XUG.S(cacheOptions, "\\s+", "");
				string[] optionNames = XFY.u(cacheOptions, ",");
				for (int index = 0; (index < optionNames.Length); index++)
				{
					string option = optionNames[index];
					if (XFY.i(option, "AutoCommit"))
					{
						options.f(true);
					}

					else if (XFY.i(option, "AutoTruncateStrings"))
					{
						options.K(true);
					}

					else if (XFY.i(option, "AlterSchema"))
					{
						options.T(true);
					}

					else if (XFY.i(option, "WithTruncate"))
					{
						options.Q(true);
					}

					else if (XFY.i(option, "DropExisting"))
					{
						options.u(true);
					}

					else if (XFY.i(option, "EnforcePrimaryKeys"))
					{
						options.DD(true);
					}

					else if (XFY.i(option, "ReplaceInvalidDatesWithNull"))
					{
						options.DY(true);
					}

					else if (XFY.i(option, "StoresUppercaseIdentifiers"))
					{
						options.v(true);
					}

					else if (XFY.i(option, "StoresLowercaseIdentifiers"))
					{
						options.r(true);
					}

					else if (XFY.i(option, "ContinueOnError"))
					{
						options.DW(true);
					}

					else if ((XFY.i(option, "TEMP") || XFY.i(option, "TEMPORARY")))
					{
						options.DP(true);
					}
				}

			}


			return options;
		}

		public void E(string name, string value)
		{
			this.v(name, value);
		}

		/// <summary>
		/// Stores a property under a normalized key; every path through the program that sets a
		/// property ends here.
		/// </summary>
		public void v(string name, string value)
		{
			// The key is lower-cased and all whitespace removed, e.g. "Max Precision" becomes
			// "maxprecision".
			string key = name.ToLower();
			key = XUG.S(key, "\\s+", "");
			if ((this.properties == null))
			{
				this.properties = new XFF<string, string>();
			}

			// A null value stores nothing, but the connection key is still refreshed below.
			if ((value != null))
			{
				string catalogProperty = XRC.v.S("CatalogProperty");
				string schemaProperty = XRC.v.S("SchemaProperty");
				// A name that equals the global CatalogProperty or SchemaProperty name is also
				// stored under "catalog" or "schema", so da and dF find it under either key.
				if ((!XUG.DB(catalogProperty) && XUG.CX(key, catalogProperty)))
				{
					this.properties.c("catalog", value);
				}

				else if ((!XUG.DB(schemaProperty) && XUG.CX(key, schemaProperty)))
				{
					this.properties.c("schema", value);
				}


				this.properties.c(key, value);
				// uid and pwd are compared on the name as passed, before lower-casing, so only the
				// exact lower-case names are copied to user and password.
				if (name.Equals("uid"))
				{
					this.properties.c("user", value);
				}

				if (name.Equals("pwd"))
				{
					this.properties.c("password", value);
				}
			}


			// The connection key is rebuilt only once it is non-empty, i.e. after jQ has computed
			// it, so settings applied during opening do not rebuild it one by one.
			if ((!XUG.DB(this.connectionKey)))
			{
				this.connectionKey = this.QE(true);
			}
		}

		/// <summary>
		/// Lower-cases the name but, unlike v, does not strip whitespace, and returns null for a
		/// missing key.
		/// </summary>
		public string l(string name)
		{
			string value = this.properties.c(name.ToLower());
			return value;
		}

		/// <summary>
		/// Expands the nested setting strings held in other, applicationsettings and
		/// profilesettings in that order; each goes through v, so a later string overwrites keys
		/// set by an earlier one.
		/// </summary>
		public void nj()
		{
			if ((this.properties.ContainsKey("other")))
			{
				this.D(this.properties.c("other"));
			}

			if ((this.properties.ContainsKey("applicationsettings")))
			{
				this.D(this.properties.c("applicationsettings"));
			}

			if ((this.properties.ContainsKey("profilesettings")))
			{
				this.D(this.properties.c("profilesettings"));
			}
		}

		/// <summary>
		/// Parses the settings string with HN.j and stores each key through v, so nested keys are
		/// normalized like top-level ones.
		/// </summary>
		public void D(string settings)
		{
			XFA parsed = HN.j(settings);
			XFG keys = parsed.i();
			while ((keys.Ld()))
			{
				string key = ((string) keys.LY());
				this.v(key, ((string) parsed.j(key)));
			}
		}

		/// <summary>
		/// Loads settings from the file named by runtimesettings; a missing file raises
		/// ConnectionException with the path.
		/// </summary>
		public void nS()
		{
			string settingsFile = this.properties.c("runtimesettings");
			if (((settingsFile != null) && (settingsFile.Length > 0)))
			{
				XAS file = new XAS(settingsFile);
				if ((!file.G()))
				{
					string code = "ConnectionException";
					string message = "Loading runtime settings failed. The file specified does not exist. File: {0}.";
					throw DY.j(code, message, new object[] { settingsFile });
				}

				// The slice from the first to the last non-whitespace character is kept and each
				// line break becomes ';', e.g. "a=1\r\nb=2\n" turns into "a=1;b=2" before parsing.
				string content = XUG.DD(settingsFile);
				int start = 0;
				while ((start < content.Length))
				{
					char current = content[start];
					if ((!Char.IsWhiteSpace(current)))
					{
						break;
					}

					start++;
				}

				int end = (content.Length - 1);
				while ((end > start))
				{
					char current = content[end];
					if ((!Char.IsWhiteSpace(current)))
					{
						break;
					}

					end--;
				}

				content = XFY.E(content, start, (end + 1)).Replace("\r\n", "\n").Replace("\n", ";");
				XFA settings = HN.j(content);
				XFG keys = settings.i();
				while ((keys.Ld()))
				{
					string key = ((string) keys.LY());
					this.E(key, ((string) settings.j(key)));
				}
			}
		}

		/// <summary>
		/// Gives each dynamic input declared by sys_connect a value, only when the global
		/// HasDynamicProperty is set.
		/// </summary>
		public void ni()
		{
			if ((!XRC.v.j("HasDynamicProperty")))
			{
				return;
			}

			XFU<XCW> inputs = this.no();
			foreach (XCW input in inputs)
			{
				string name = input.LP("info:name");
				if ((name != null))
				{
					name = XUG.S(name.ToLower(), "\\s+", "");
					// A property already present is never overwritten; a missing one gets
					// info:default, or "" when that is absent.
					if ((!this.properties.ContainsKey(name)))
					{
						string defaultValue = input.LP("info:default");
						this.properties.c(name, ((defaultValue == null) ? "" : defaultValue));
					}
				}
			}
		}

		/// <summary>
		/// Returns the items of sys_connect.rsd whose info:type matches "input"; it runs the script
		/// in info mode only when it exists in the script folder or the script store.
		/// </summary>
		public XFU<XCW> no()
		{
			XFU<XCW> inputs = new XFU<XCW>();
			string scriptName = "sys_connect.rsd";
			if ((XUG.DP(XUG.b(this.K(), scriptName)) || this.@do().p(scriptName)))
			{
				XFU<XCW> items = this.f("sys_connect", true);
				foreach (XCW item in items)
				{
					string type = item.LP("info:type");
					if (((type != null) && XFY.i(type, "input")))
					{
						inputs.Add(item);
					}
				}
			}


			return inputs;
		}

		/// <summary>
		/// Returns cacheprovider, or the SQLite provider name when it is unset or empty.
		/// </summary>
		public string nK()
		{
			string provider = null;
			provider = this.l("cacheprovider");
			if (((provider != null) && provider.Length > 0))
			{
				return provider;
			}

			return "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
		}

		/// <summary>
		/// Builds the cache connection string when none was given and the SQLite provider is in
		/// use; for any other provider the cacheconnection value comes back as set.
		/// </summary>
		public string nc()
		{
			string connection = this.l("cacheconnection");
			if ((XUG.DB(connection) && nK().ToLower().Equals("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToLower())))
			{
				// cachelocation is used first; when it is blank nl computes a path and it is saved
				// back as cachelocation so later calls reuse it.
				connection = this.np();
				if ((XUG.DB(connection)))
				{
					this.usesDefaultCacheLocation = true;
					connection = this.nl();
					this.v("cachelocation", connection);
				}


				// A folder gets the cache file name appended, e.g. "C:\tmp" that exists as a
				// directory becomes "data source=file:C:\tmp\cache.db".
				if ((System.IO.Directory.Exists(connection)))
				{
					connection = (connection + ("\\" + this.cacheFileName));
				}

				connection = ("data source=file:" + connection);
			}


			return connection;
		}

		/// <summary>
		/// A non-blank location whose folder from XUG.DC is not accepted by XUG.DP raises
		/// ConnectionException naming the location.
		/// </summary>
		private void ValidateLocation()
		{
			string location = this.o();
			if ((!XUG.DB(location)))
			{
				string folder = XUG.DC(location);
				if ((!XUG.DP(folder)))
				{
					string code = "ConnectionException";
					string message = "The file or the folder provided in the connection string does not exist. Location: {0}";
					throw DY.j(code, message, new object[] { location });
				}
			}
		}

		/// <summary>
		/// Picks a cache file path in order: the location's folder plus cache.db, then the home
		/// path from Q plus cache.db, then a file named after the assembly next to the executable
		/// if it can be opened for writing, else the same name in an application-data subfolder.
		/// </summary>
		internal string nl()
		{
			this.ValidateLocation();
			string cachePath = "";
			string location = this.o();
			string folder = XUG.DC(location);
			string homePath = this.Q(this.o(), false);
			// A null or blank location from o() gives "" here and from Q, so both early returns
			// are skipped and the probing below runs.
			if ((!XUG.DB(folder)))
			{
				return XUG.b(folder, cacheFileName);
			}

			if ((!XUG.DB(homePath)))
			{
				return XUG.b(homePath, cacheFileName);
			}

			// This name is replaced by the assembly name plus ".db" unless the assembly name
			// lookup throws.
			string fileName = "cache.db";
			bool writable = false;
			System.IO.FileStream probe = null;
			bool fileCreated = false;

			try
			{
				System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
				fileName = (assembly.GetName().Name + ".db");
				// Assemblies loaded from the global assembly cache skip the probe, so writable
				// stays false and the application-data folder is used.
				if ((!assembly.GlobalAssemblyCache))
				{
					cachePath = this.Q(fileName, true);
					fileCreated = !System.IO.File.Exists(cachePath);
					probe = System.IO.File.Open(cachePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
					writable = true;
				}

			}
			catch (Exception)
			{
			}
			finally
			{
				if ((probe != null))
				{
					probe.Close();
					try
					{
						// The probe file is deleted only when this call created it, so probing
						// leaves no new file behind.
						if (fileCreated)
							System.IO.File.Delete(cachePath);
					}
					catch 
					{
					}

				}

			}


			// The fixed application-data subfolder is created when missing; if that fails the path
			// becomes "" and nc builds its string from that.
			if ((!writable))
			{
				try
				{
					string appDataFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "EvdeFen");
					cachePath = System.IO.Path.Combine(appDataFolder, fileName);
					if ((!System.IO.Directory.Exists(appDataFolder)))
					{
						System.IO.Directory.CreateDirectory(appDataFolder);
					}

				}
				catch (Exception)
				{
					cachePath = "";
				}
			}

			return cachePath;
		}

		public string np()
		{
			string location = this.l("cachelocation");
			location = this.ExpandPath(location);
			string result = location;
			return result;
		}

		/// <summary>
		/// Any exception from parsing, including one raised for a null value, gives false.
		/// </summary>
		private bool ParseBool(string value)
		{
			bool parsed = false;
			try
			{
				parsed = XMi.Q(value);
			}
			catch (Exception)
			{
			}

			bool result = parsed;
			return result;
		}

		/// <summary>
		/// A value that int.Parse rejects gives the default instead of an error.
		/// </summary>
		private int ParseInt(string value, int defaultValue)
		{
			int parsed = defaultValue;

			try
			{
				parsed = int.Parse(value);
			}
			catch (Exception)
			{
			}

			int result = parsed;
			return result;
		}

		public bool dQ()
		{
			bool cacheMetadata = this.w("cachemetadata", false);
			return cacheMetadata;
		}


		public bool dn()
		{
			try
			{
				this.w("replaceinvaliddateswithnull", false);
			}
			catch (Exception)
			{
			}

			bool result = false;
			return result;
		}

		/// <summary>
		/// An unset or empty enablemultiplesyncs means true; a value that fails to parse means
		/// false.
		/// </summary>
		public bool dd()
		{
			string setting = this.l("enablemultiplesyncs");
			bool enabled = true;
			if ((setting != null && setting.Length > 0))
			{
				enabled = this.ParseBool(setting);
			}

			bool result = enabled;
			return result;
		}

		public string dj()
		{
			string value = this.properties.c("storesuppercaseidentifiers");
			return value;
		}

		public string dR()
		{
			string value = this.properties.c("storeslowercaseidentifiers");
			return value;
		}

		public string dt()
		{
			string value = this.properties.c("enforceprimarykeys");
			return value;
		}

		public string dS()
		{
			string value = this.properties.c("cachetransactionsize");
			return value;
		}

		public string dg()
		{
			string value = this.properties.c("cachecommandtimeout");
			return value;
		}

		/// <summary>
		/// Returns defaultcolumnsize parsed by HN.H, with "2000" used when the property is unset or
		/// empty.
		/// </summary>
		public int di()
		{
			string value = this.properties.c("defaultcolumnsize");
			if ((value == null || value.Length <= 0))
			{
				value = "2000";
			}

			int size = HN.H(value);
			return size;
		}

		/// <summary>
		/// offline is parsed by ParseBool, so an unset or unparsable value means online.
		/// </summary>
		public bool dW()
		{
			bool offline = this.ParseBool(this.l("offline"));
			return offline;
		}

		internal XFU<XCW> u(string tableName)
		{
			XFU<XCW> columns = this.QX(tableName);
			return columns;
		}

		/// <summary>
		/// Reads the catalog from the property named by the global CatalogProperty, or from
		/// "catalog" when that setting is blank; a blank result becomes "" and is upper-cased under
		/// S().
		/// </summary>
		public string da()
		{
			string catalog;
			string catalogProperty = XRC.v.S("CatalogProperty");
			if ((XUG.DB(catalogProperty)))
			{
				catalog = this.l("catalog");
			}

			else
			{
				catalog = this.l(catalogProperty);
			}

			if ((XUG.DB(catalog)))
			{
				catalog = "";
			}

			if ((this.S()))
			{
				catalog = catalog.ToUpper();
			}

			string result = catalog;
			return result;
		}

		/// <summary>
		/// The profile schema wins when multiple schemas are allowed; otherwise the property named
		/// by SchemaProperty, or "schema", is used, with the same blank and upper-case rules as da.
		/// </summary>
		public string dF()
		{
			string schema = this.GetProfileSchema();
			if ((schema == null || schema.Length <= 0))
			{
				string schemaProperty = XRC.v.S("SchemaProperty");
				if ((XUG.DB(schemaProperty)))
				{
					schema = this.l("schema");
				}

				else
				{
					schema = this.l(schemaProperty);
				}
			}

			if ((XUG.DB(schema)))
			{
				schema = "";
			}

			if ((this.S()))
			{
				schema = schema.ToUpper();
			}

			return schema;
		}

		/// <summary>
		/// Returns "" unless the global AllowMultipleSchemas is set; then schema is used, falling
		/// back to profile when schema is empty.
		/// </summary>
		private string GetProfileSchema()
		{
			if ((!XRC.v.j("AllowMultipleSchemas")))
			{
				return "";
			}

			string schema = this.l("schema");
			if ((schema == null || schema.Length <= 0))
			{
				schema = this.l("profile");
			}

			return schema;
		}

		/// <summary>
		/// The store is made once from dF(), with the built-in default schema name when that is
		/// blank, and reused until jS sets it to null.
		/// </summary>
		public vY @do()
		{
			if ((this.scriptStore == null))
			{
				string schema = this.dF();
				if ((XUG.DB(schema)))
				{
					schema = "QuickBooksOnline";
				}

				this.scriptStore = vY.j(schema);
			}

			return this.scriptStore;
		}

		/// <summary>
		/// Verbosity defaults to 1; a value that XUG.p rejects with XeW also gives 1.
		/// </summary>
		public int dB()
		{
			int verbosity = 1;

			try
			{
				string setting = this.l("verbosity");
				if ((setting != null && !setting.Equals("")))
				{
					verbosity = XUG.p(this.l("verbosity"), 1);
				}
			}
			catch (XeW)
			{
				verbosity = 1;
			}

			return verbosity;
		}

		public string dY()
		{
			string maxSize = this.l("maxlogfilesize");
			return maxSize;
		}

		public DX()
			: this((string) null)
		{
		}

		/// <summary>
		/// Every instance gets a fresh "_userconnection" id before anything else; jQ assigns a new
		/// one only if ji has since cleared the properties.
		/// </summary>
		public DX(string edition)
		{
			E("_userconnection", NextConnectionId());
			this.edition = edition;
		}

		/// <summary>
		/// Hands out "1", "2", ... in order across all instances, under syncRoot so two instances
		/// never get the same number.
		/// </summary>
		private string NextConnectionId()
		{
			string id = "";
			string result;
			object lockObject;
			System.Threading.Monitor.Enter(lockObject = DX.syncRoot);
			try
			{
				id = ("" + DX.connectionCounter++);
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}

			result = id;
			return result;
		}

		/// <summary>
		/// Returns the lock for an upper-cased table name under syncRoot, so "Orders" and "ORDERS"
		/// share one lock across instances.
		/// </summary>
		private object GetTableLock(string tableName)
		{
			string key = tableName.ToUpper();
			object tableLock;
			object lockObject;
			System.Threading.Monitor.Enter(lockObject = DX.syncRoot);
			try
			{
				if ((DX.tableLocks.ContainsKey(key)))
				{
					tableLock = DX.tableLocks.c(key);
				}

				else
				{
					tableLock = new object();
					DX.tableLocks.c(key, tableLock);
				}

			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}

			return tableLock;
		}

		/// <summary>
		/// Returns the script-defined columns of a table, applying the PseudoColumns property.
		/// </summary>
		public XFU<XCW> w(string tableName)
		{
			XFU<XCW> columns = this.j(tableName, this.l());
			return columns;
		}

		/// <summary>
		/// Runs the table's script in info mode and turns the returned items into column rows.
		/// </summary>
		public XFU<XCW> j(string tableName, string pseudoColumns)
		{
			XFU<XCW> items = this.f(tableName, true);
			XFU<XCW> columns = this.r(tableName, items, pseudoColumns);
			return columns;
		}

		/// <summary>
		/// Turns script info items into column rows; ordinal only counts kept items, so the numbers
		/// stay contiguous after hidden or skipped items.
		/// </summary>
		public XFU<XCW> r(string tableName, XFU<XCW> items, string pseudoColumns)
		{
			XFU<RY> pseudoList = RR.X(pseudoColumns, tableName);
			XFU<XCW> columns = new XFU<XCW>();
			XFU<XCW> keys = new XFU<XCW>();
			int ordinal = 0;
			bool normalize = m();
			for (int index = 0; (index < items.X()); index++)
			{
				string isList = "false";
				XCW item = items.v(index);
				string type = item.LP("info:type").ToUpper();
				// Only OUTPUT and DATA items become columns, plus INPUT items that RR.l finds in
				// the pseudo-column list; a missing info:type would fail on ToUpper.
				if ((!(type.Equals("OUTPUT") || type.Equals("DATA")) && !(type.Equals("INPUT") && RR.l(pseudoList, item))))
				{
					continue;
				}

				string name = item.LP("info:name");
				// Wildcard names are skipped unless pseudoColumns is exactly "*=*", the value Qo
				// passes to see every input.
				if ((name.Contains("*") && !"*=*".Equals(pseudoColumns)))
				{
					continue;
				}

				// A trailing '#' marks a list column and is removed, e.g. "Lines#" becomes column
				// "Lines" with islist "true".
				if ((name.EndsWith("#")))
				{
					name = XFY.E(name, 0, (name.Length - 1));
					isList = "true";
				}

				string dataType = item.LP("info:datatype");
				if (((dataType == null) || dataType.Equals("")))
				{
					dataType = "string";
				}

				// A missing data type counts as "string" before the ignore-types mapping and size
				// and scale adjustments run.
				dataType = this.MapIgnoredType(dataType);
				bool isKey = XUG.Ce(item.LP("info:iskey"), false);
				bool isReadOnly = XUG.Ce(item.LP("info:isreadonly"), false);
				string nullable = item.LP("info:isnullable");
				string description = item.LP("info:description");
				if (((description == null) || (description.Length <= 0)))
				{
					description = name;
				}

				string columnProperties = item.LP("info:properties");
				string size = item.LP("info:columnsize");
				size = this.AdjustColumnSize(size, dataType);
				string scale = item.LP("info:scale");
				scale = this.AdjustScale(size, scale, dataType);
				string ownedByDb = item.LP("IsOwnedByDB");
				bool hidden = XUG.Ce(item.LP("IsHidden"), false);
				// With normalizeschema, a present info:normalized value that does not parse as
				// true hides the column, and hidden columns are left out here.
				if ((!hidden && normalize))
				{
					string normalized = item.LP("info:normalized");
					if ((!XUG.DB(normalized) && !XUG.Ce(normalized, true)))
					{
						hidden = true;
					}
				}

				if ((hidden))
				{
					continue;
				}

				// The upper-cased table name stays in place for the later items too, which are
				// upper-cased again under the same rule.
				if ((this.S()))
				{
					tableName = tableName.ToUpper();
					name = name.ToUpper();
				}

				// Catalog and schema come from da and dF, so they follow the same blank and
				// upper-case rules as the names here.
				XCW column = RR.r(this.da(), this.dF(), tableName, name, size, ordinal++, dataType, isKey, isReadOnly, nullable, description, columnProperties, scale, false, ownedByDb, hidden);
				column.en("islist", isList);
				column.en("info:type", type);
				if ((isKey))
				{
					keys.Add(column);
				}

				string other = item.LP("info:other");
				if ((other != null))
				{
					column.en("other", other);
				}

				string alias = item.LP("info:alias");
				if ((alias != null))
				{
					column.en("alias", alias);
				}

				string required = item.LP("info:required");
				if ((required != null))
				{
					column.en("required", required);
				}

				string references = item.LP("info:references");
				if ((references != null))
				{
					column.en("references", references);
				}

				// Every "other:*" entry on the item is copied onto the column under the same name.
				string[] otherNames = item.Ld("other:*");
				for (int otherIndex = 0; (otherIndex < otherNames.Length); otherIndex++)
				{
					column.en(otherNames[otherIndex], item.LP(otherNames[otherIndex]));
				}

				columns.Add(column);
			}

			// With more than one key column the key is composite, so each key column gets IsUnique
			// "false".
			if ((keys.X() > 1))
			{
				foreach (XCW key in keys)
				{
					key.en("IsUnique", "false");
				}
			}

			XFU<XCW> result = columns;
			return result;
		}

		public XFU<XCW> dU()
		{
			XFU<XCW> procedures = this.QY((HD) 0);
			return procedures;
		}

		public XFU<XCW> f(string tableName, bool isTable)
		{
			XFA parameters = new XFA();
			parameters.v("@info", "1");
			string scriptPath = this.l(tableName, isTable);
			XFU<XCW> items = this.S(scriptPath, parameters, 1, (HY) 5);
			return items;
		}

		/// <summary>
		/// Same info run as f but on a script path taken as given, without adding a folder or
		/// extension.
		/// </summary>
		public XFU<XCW> X(string scriptPath)
		{
			XFA parameters = new XFA();
			parameters.v("@info", "1");
			XFU<XCW> items = this.S(scriptPath, parameters, 1, (HY) 5);
			return items;
		}

		/// <summary>
		/// The caller passes a one-element array that receives whether the generic data script is
		/// used.
		/// </summary>
		public string N(string tableName, bool isTable, bool[] usesDataScript)
		{
			string scriptName = tableName + ".rsd";
			string scriptPath = XUG.b(this.K(), scriptName);
			bool exists = (new XAS(scriptPath).G() || this.@do().p(scriptName));
			// Tables without their own .rsd in the folder or the script store fall back to
			// sys_data.rsd when RR.o accepts the folder and store.
			if ((!exists && isTable && RR.o(this.K(), this.@do())))
			{
				usesDataScript[0] = true;
				string dataScript = XUG.b(this.K(), "sys_data.rsd");
				return dataScript;

			}

			usesDataScript[0] = false;
			return this.l(tableName, isTable);
		}

		/// <summary>
		/// Reparses a query: when bcn is null and XUG.Dh accepts u(), the query is rebuilt from
		/// u().
		/// </summary>
		public MD o(MD query)
		{
			if ((query.bcn == null && XUG.Dh(query.u())))
			{
				query = MD.b(query.u());
			}

			bool hasSelect = !(query.K() == null);
			// A select with bcp set is rebuilt from jt(); if bcn is still null, the query's own
			// X() error is thrown, or a generic SQLParser error when it has none.
			if ((hasSelect && query.K().bcp != null))
			{
				query = MD.b(query.jt());
				if ((query.bcn == null))
				{
					if ((query.X() != null))
					{
						throw query.X();
					}
					throw new XeW("SQLParser", "The query could not be processed.");

				}
			}


			MD result = query;
			return result;
		}

		/// <summary>
		/// Rebuilds the column bindings and parameter values from a query's item list, taken from
		/// K() when present, otherwise from Q().J.
		/// </summary>
		public void G(MD query)
		{
			// Both maps are cleared first, so bindings from a previous query never leak into this
			// one.
			this.columnBindings.Clear();
			this.parameterValues.Clear();
			XFU<YZ> items = null;
			string tableName = "";
			if ((query.K() != null))
			{
				items = ((YY) query.K()).u;
				tableName = query.K().O;
			}

			else
			{
				if ((query.Q() != null) && query.Q().J != null)
				{
					items = query.Q().J.u;
					tableName = query.Q().J.O;
				}
			}


			if ((items != null))
			{
				XFU<XCW> columns = null;
				foreach (YZ item in items)
				{
					// MO items become column bindings through RW.v; every other item is stored as
					// a parameter value only when its o equals 1.
					if ((item is MO))
					{
						// Column metadata is fetched at most once per call, at detail level 1, and
						// only when a table name is known.
						if ((columns == null && !XUG.DB(tableName)))
						{
							columns = this.II(tableName, (RD.cI) 1);
						}

						this.columnBindings.c(item.i.ToUpper(), RW.v((MO) item, this.axw, tableName, columns));

					}

					else
					{
						if ((item.o == (MX) 1))
						{
							this.parameterValues.c(item.i.ToUpper(), item.K);
						}
					}

				}
			}


			// The select's condition is handed the function table axw after the bindings are in
			// place.
			if ((query.K() != null) && ((YY) query.K()).o != null)
			{
				((YY) query.K()).o.hU(this.axw);
			}
		}

		/// <summary>
		/// Looks up a column binding without regard to case; null when the name was not bound by
		/// the last G(MD).
		/// </summary>
		public RW f(string name)
		{
			string key = name.ToUpper();
			if ((this.columnBindings.ContainsKey(key)))
			{
				return this.columnBindings.c(key);
			}


			return null;
		}

		public MS Qs(string name)
		{
			string key = name.ToUpper();
			if ((this.parameterValues.ContainsKey(key)))
			{
				return this.parameterValues.c(key);
			}


			return null;
		}

		/// <summary>
		/// Names that contain a dot are treated as already carrying an extension; otherwise ".rsd"
		/// is added for tables and ".rsb" for everything else, e.g. "Customers" with isTable gives
		/// c(K(), "Customers") + ".rsd".
		/// </summary>
		public string l(string name, bool isTable)
		{
			if ((name.IndexOf('.') >= 0))
			{
				return c(this.K(), name);
			}

			return (c(this.K(), name) + (isTable ? ".rsd" : ".rsb"));
		}

		/// <summary>
		/// Joins a folder and a name with '/': one trailing '/' is dropped first, then a trailing
		/// "db.rsc", e.g. ("/x/", "/y") gives "/x/y" and ("", "c.rsd") gives "c.rsd".
		/// </summary>
		public static string c(string folder, string name)
		{
			if ((folder.EndsWith("/")))
			{
				folder = XFY.E(folder, 0, (folder.Length - 1));
			}

			if ((folder.EndsWith("db.rsc")))
			{
				folder = XFY.E(folder, 0, (folder.Length - "db.rsc".Length));
			}

			if ((name.StartsWith("/")))
			{
				return folder + name;

			}

			if ((!XUG.DB(folder)))
			{
				return folder + "/" + name;

			}

			return name;
		}

		/// <summary>
		/// Creates the script engine; its library path is the location's folder when it holds any
		/// *.dll, else its bin subfolder when that exists and holds any; failures leave the path
		/// null.
		/// </summary>
		internal void dc()
		{
			string libraryPath = null;
			try
			{
				string folder = XUG.DC(this.o());
				if ((!XUG.DB(folder)))
				{
					string binFolder = XUG.b(folder, "bin");
					if ((XUG.m(folder, "*.dll").Length != 0))
					{
						libraryPath = folder;

					}

					else
					{
						if ((XUG.DT(binFolder) && XUG.m(binFolder, "*.dll").Length != 0))
						{
							libraryPath = binFolder;
						}
					}
				}
			}
			catch (Exception)
			{
			}

			// G calls jQ when aws is null, and jQ reaches this through dc, so the engine is ready
			// before any script runs.
			this.aws = new XDJ((string) null, libraryPath, CreateResolver());
		}

		/// <summary>
		/// Starts a change set when a replication log folder is set: the folder is prepared through
		/// XAS.lc and a timestamped ".log.tmp" file is opened for appending; open failures are
		/// wrapped in XeW.
		/// </summary>
		public void ae(string name, YJ context, bool flag)
		{
			if ((!this.IsReplicationLogEnabled()))
			{
				return;
			}

			this.changeSetName = System.DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff");
			string folder = this.m("replicationlogfolder", "");
			new XAS(folder).lc();
			string tempPath = (XUG.b(folder, (this.changeSetName + ".log.tmp")));

			try
			{
				this.changeSetWriter = new System.IO.StreamWriter(tempPath, true);
			}
			catch (Exception ex)
			{
				throw new XeW("fireBeginChangeSet", XUG.Wx(ex));
			}
		}

		/// <summary>
		/// Closes the change set: on commit the temporary file is renamed to ".log", otherwise it
		/// is deleted by XUG.De.
		/// </summary>
		public void aP(string name, bool committed)
		{
			if ((!this.IsReplicationLogEnabled()))
			{
				return;
			}

			if ((this.changeSetWriter != null))
			{
				try
				{
					this.changeSetWriter.Close();
					string tempPath = XUG.b(this.m("replicationlogfolder", ""), (this.changeSetName + ".log.tmp"));
					string finalPath = XUG.b(this.m("replicationlogfolder", ""), (this.changeSetName + ".log"));
					if ((committed))
					{
						System.IO.File.Move(tempPath, finalPath);
					}

					else
					{
						XUG.De(tempPath);
					}
				}
				catch (Exception ex)
				{
					// Failures here are only logged at level 0, so ending a change set never
					// throws.
					ag("FireEndChangeSet: " + XUG.Wx(ex), 0);
				}
				finally
				{
					// The writer is always cleared, so later row events write nothing until the
					// next ae.
					this.changeSetWriter = null;
				}
			}
		}

		/// <summary>
		/// Inserts and updates both go through WriteInsertOrUpdate, so both are logged as one
		/// INSERT OR REPLACE statement.
		/// </summary>
		public void ad(string tableName, Hq row)
		{
			this.WriteInsertOrUpdate(tableName, row);
		}

		public void aY(string tableName, Hq row)
		{
			this.WriteInsertOrUpdate(tableName, row);
		}

		/// <summary>
		/// Writes one INSERT OR REPLACE line per row, naming the columns from the row's schema
		/// table in order, e.g. "INSERT OR REPLACE INTO [T] (Id,Name) VALUES (5,'Ann');" followed
		/// by XUG.cbg.
		/// </summary>
		private void WriteInsertOrUpdate(string tableName, Hq row)
		{
			if ((!this.IsReplicationLogEnabled()))
			{
				return;
			}

			if ((this.changeSetWriter != null))
			{
				XOW columns = new XOW();
				XOW values = new XOW();
				DataTable schema = row.en();
				for (int index = 0; (index < schema.Rows.Count); index++)
				{
					// Commas go before every column after the first, keeping the names and values
					// lists aligned.
					if ((index > 0))
					{
						values.CB(",");
						columns.CB(",");
					}

					DataRow column = schema.Rows[index];
					columns.CB((column["ColumnName"] as string));
					values.CB(this.NormalizeValue(row.hn(index), HN.b(column["SystemDataType"] as Type)));
				}

				try
				{
					// A write failure is wrapped in XeW and thrown to the caller, unlike the
					// failures in aP.
					this.changeSetWriter.Write(("INSERT OR REPLACE INTO [" + tableName + "] (" + columns.ToString() + ") VALUES (" + values.ToString() + ");" + XUG.cbg));
				}
				catch (Exception ex)
				{
					throw new XeW("fireInsertOrUpdate", XUG.Wx(ex));
				}
			}
		}

		/// <summary>
		/// Writes a DELETE line keyed only on the first column of the row's schema, e.g. "DELETE
		/// FROM [T] WHERE Id=5;".
		/// </summary>
		public void aO(string tableName, Hq row)
		{
			if ((!this.IsReplicationLogEnabled()))
			{
				return;
			}

			if ((this.changeSetWriter != null))
			{
				string columnName = null;
				string value = null;
				DataRow column = row.en().Rows[0];
				columnName = (column["ColumnName"] as string);
				value = this.NormalizeValue(row.hn(0), HN.b(column["SystemDataType"] as Type));
				try
				{
					this.changeSetWriter.Write(("DELETE FROM [" + tableName + "] WHERE " + columnName + "=" + value + ";" + XUG.cbg));
				}
				catch (Exception ex)
				{
					throw new XeW("fireDelete", XUG.Wx(ex));
				}
			}
		}

		/// <summary>
		/// Only level-3 messages are written, raw and followed by ';', and only while a change set
		/// is open.
		/// </summary>
		public void aZ(int level, string message)
		{
			if ((level == 3 && this.changeSetWriter != null && this.IsReplicationLogEnabled()))
			{
				try
				{
					this.changeSetWriter.Write(message + ";" + XUG.cbg);
				}
				catch (Exception ex)
				{
					throw new XeW("fireInfo", XUG.Wx(ex));
				}
			}
		}

		/// <summary>
		/// Renders a value as SQL text for the change-set log: null becomes NULL, and text that is
		/// blank or matches "NULL" is written as it is.
		/// </summary>
		private string NormalizeValue(object value, string dataType)
		{
			string text = "";
			if ((value == null))
			{
				text = "NULL";
			}

			else
			{
				text = value.ToString();
			}

			// Values of other types, such as numbers, are written with ToString and no quotes.
			if ((!XUG.DB(text) && !XFY.i(text, "NULL")))
			{
				if ((XUG.DB(dataType)))
				{
					dataType = "string";

				}

				else
				{
					dataType = dataType.ToLower();
				}

				// Booleans become 1 or 0, e.g. "True" with type "Boolean" gives "1"; any other
				// text is left as it is.
				if ((dataType.Equals("boolean")))
				{
					if ((text.ToLower().Equals("true")))
					{
						text = "1";

					}

					else if ((text.ToLower().Equals("false")))
					{
						text = "0";
					}

				}

				else if ((dataType.Equals("datetime")))
				{
					// A trailing 'Z' marks the text as UTC for XbS.G; the reformatted date is then
					// quoted like a string, and a failure is wrapped in XeW.
					try
					{
						bool isUtc = false;
						if ((text.EndsWith("Z")))
						{
							isUtc = true;
						}

						text = this.QuoteSqlText(XbS.G(text, isUtc, true).X(""));
					}
					catch (Exception ex)
					{
						throw new XeW("normalizeValue", XUG.Wx(ex));
					}
				}

				else if ((dataType.Equals("string")))
				{
					text = this.QuoteSqlText(text);
				}
			}


			string result = text;
			return result;
		}

		/// <summary>
		/// Quotes text as SQL string parts joined with "||", writing tab, line feed, carriage
		/// return, single quote and semicolon as hex literals, e.g. "O'Neil" gives "'O' || x'27' ||
		/// 'Neil'"; a ';' or line break thus never appears literally in a logged statement.
		/// </summary>
		private string QuoteSqlText(string text)
		{
			string concat = "||";
			string result = "";
			bool inQuote = false;
			for (int index = 0; (index < text.Length); index++)
			{
				char current = text[index];
				switch (current)
				{
					// Each special character closes an open quoted run, adds "||" when something
					// came before it, then adds its hex literal.
					case '\t':
					case '\n':
					case '\r':
					case '\'':
					case ';':
						{
							if ((inQuote))
							{
								result += "' ";
								inQuote = false;
							}

							if ((result.Length > 0))
							{
								result = (result + concat + " ");
							}

							result = (result + this.ToHexLiteral(current) + " ");
							break;

						}

					// An ordinary character opens a new quoted run, with "||" in front, when none
					// is open.
					default:
						{
							if ((!inQuote))
							{
								if ((result.Length > 0))
								{
									result = (result + concat + " ");
								}

								result += "'";
								inQuote = true;
							}

							result = ("" + result + current);
							break;
						}

				}
			}


			// A quoted run still open at the end is closed here.
			if ((inQuote))
			{
				result += "'";
			}

			string quoted = result;
			return quoted;
		}

		/// <summary>
		/// Writes a character as a two-digit hex literal from its low byte, e.g. '\n' gives
		/// "x'0A'"; callers only pass the five characters listed in QuoteSqlText.
		/// </summary>
		private string ToHexLiteral(char value)
		{
			byte code = (byte) value;
			string literal = ("x\'" + DX.hexDigits[(code >> 4) & 15] + DX.hexDigits[(code & 15)] + "\'");
			return literal;
		}

		/// <summary>
		/// A file counts as a table script when its extension, in lower case, is ".rsd".
		/// </summary>
		protected internal bool QN(string fileName)
		{
			bool isTableScript = this.GetLowerExtension(fileName).Equals(".rsd");
			return isTableScript;
		}

		public XFU<XCW> Qp(string tableName)
		{
			XFU<XCW> views = this.P((HD) 2, tableName, false, false);
			return views;
		}

		public XFU<XCW> Qc(string tableName)
		{
			XFU<XCW> tables = this.P((HD) 1, tableName, false, false);
			return tables;
		}

		/// <summary>
		/// Tests the connection by running sys_connect in mode 4 and returns at once when L is
		/// non-null.
		/// </summary>
		public void dm()
		{
			if ((this.L != null))
			{
				return;
			}

			string scriptName = "sys_connect.rsd";
			if ((XUG.DP(XUG.b(this.K(), scriptName)) || this.@do().p(scriptName)))
			{
				string scriptPath = XUG.b(this.K(), scriptName);
				vb compiled = null;
				// A precompiled script registered under the same path in XRC.V is used instead of
				// reading the file.
				if ((XRC.V != null && XRC.V.ContainsKey(scriptPath)))
				{
					compiled = ((vb) XTH.H(XRC.V.c(scriptPath)));
				}

				if ((compiled == null))
				{
					this.S(scriptPath, (XFA) null, 0, (HY) 4);
				}

				else
				{
					this.A(compiled, (XFA) null, 0, (HY) 4);
				}


			}

			else
			{
				// Without a sys_connect script anywhere, testing is reported as unsupported rather
				// than treated as success.
				throw DY.j("ConnectionException", "This provider does not support testing connections.");
			}
		}

		private string GetLowerExtension(string fileName)
		{
			string extension = null;
			extension = this.GetExtension(fileName);
			string result = (extension != null) ? extension.ToLower() : extension;
			return result;
		}

		/// <summary>
		/// Returns null for null, "" when there is no dot, else the slice from the last dot to the
		/// end, e.g. "a.b.RSD" gives ".RSD".
		/// </summary>
		private string GetExtension(string fileName)
		{
			if ((fileName == null))
			{
				return null;
			}

			int dotIndex = fileName.LastIndexOf('.');
			if ((dotIndex == -1))
			{
				return "";
			}

			return XFY.E(fileName, dotIndex, fileName.Length);
		}

		/// <summary>
		/// Replication logging is on exactly when the replicationlogfolder property is not blank by
		/// XUG.DB; errors count as off.
		/// </summary>
		private bool IsReplicationLogEnabled()
		{
			bool enabled = false;

			try
			{
				enabled = !XUG.DB(this.m("replicationlogfolder", ""));
			}
			catch (Exception)
			{
			}

			bool result = enabled;
			return result;
		}

		/// <summary>
		/// Reads a property as a bool: missing or empty gives the default, and a value that fails
		/// to parse also gives the default.
		/// </summary>
		public bool w(string name, bool defaultValue)
		{
			try
			{
				string value = this.properties.c(name.ToLower());
				if ((value == null))
				{
					value = "";
				}

				if ((value.Length > 0))
				{
					return XMi.Q(value);
				}

				return defaultValue;
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Returns the property, or the default only when it is absent; a stored "" is returned as
		/// "".
		/// </summary>
		public string m(string name, string defaultValue)
		{
			string value = this.properties.c(name.ToLower());
			string result = ((value == null) ? defaultValue : value);
			return result;
		}

		public string Qa(string name)
		{
			string value = XRC.v.S(name);
			return value;
		}

		/// <summary>
		/// Lists the stored property keys, already normalized by v.
		/// </summary>
		public XFU<string> dV()
		{
			XFU<string> names = new XFU<string>();
			XFG keys = this.properties.T();
			while ((keys.Ld()))
			{
				string name = ((string) keys.LY());
				names.Add(name);
			}

			return names;
		}

		/// <summary>
		/// Runs a script by path: OAuth is refreshed first, then axc.N may adjust the parameters
		/// before G runs the script.
		/// </summary>
		public XFU<XCW> S(string script, XFA parameters, int method, HY mode)
		{
			this.RefreshOAuthTokenIfNeeded(mode);
			if ((this.axc != null))
			{
				this.axc.N(parameters);
			}

			XFU<XCW> results = this.G(script, parameters, method, mode);
			return results;
		}

		public XFU<XCW> A(vb script, XFA parameters, int method, HY mode)
		{
			this.RefreshOAuthTokenIfNeeded(mode);
			if ((this.axc != null))
			{
				this.axc.N(parameters);
			}

			XFU<XCW> results = this.G(script, parameters, method, mode);
			return results;
		}

		/// <summary>
		/// Refreshes the OAuth token before a script run, except for info runs (mode 5),
		/// disconnects (mode 3), and schema queries (mode 1) unless UseOAuthForSchemaQuery is set.
		/// </summary>
		private void RefreshOAuthTokenIfNeeded(HY mode)
		{
			bool useOAuthForSchema = XRC.v.j("UseOAuthForSchemaQuery");
			bool isSchemaQuery = (mode == (HY) 1);
			bool isInfoQuery = (mode == (HY) 5);
			bool isDisconnect = (mode == (HY) 3);
			// Reads as (info or (schema and not UseOAuthForSchemaQuery)) ? true : disconnect.
			bool skip = (isInfoQuery || isSchemaQuery && !useOAuthForSchema) ? true : isDisconnect;
			if ((skip || this.aya == null || !this.aya.f()))
			{
				return;
			}

			// Token secrets are logged as [*****]; only the timestamp and expiry values appear in
			// clear.
			aya.D();
			ag(("_persist_oauthaccesstoken: [*****], _persist_oauthaccesstokensecret: [*****], _persist_token_timestamp: [" + l("_persist_token_timestamp") + "], _persist_oauthexpiresin: [" + l("_persist_oauthexpiresin") + "], _persist_oauthrefreshtoken: [*****]"), 5);
		}

		/// <summary>
		/// Runs one script through the engine and collects its rows; S and A both end here.
		/// </summary>
		internal XFU<XCW> G(object script, XFA parameters, int method, HY mode)
		{
			if ((parameters == null))
			{
				parameters = new XFA();
			}

			// The engine is created on first use by opening the connection.
			if ((this.aws == null))
			{
				this.jQ();
			}

			// The engine is reset before and after every run, so parameters and output from one
			// script do not carry into the next.
			this.aws.r();
			((XqM) this.aws.o()).p().bik.e = true;
			((XqM) this.aws.o()).p().bik.W = true;
			bool infoOnly = false;
			this.axk = XAY.p();
			// The presence of "@info", as set by f and X, makes the collector gather info items
			// instead of data rows.
			if ((parameters.Contains("@info")))
			{
				infoOnly = true;
			}

			DG collector = new DG(this.aws.o(), infoOnly);
			this.aws.G(collector);
			if ((this.properties != null))
			{
				// In mode 4, used for connect scripts, every connection property is copied into
				// the script parameters.
				if ((mode == (HY) 4))
				{
					XCW output = this.aws.p();
					output.LZ(this.aws.y());
					XFG keys = this.properties.T();
					while ((keys.Ld()))
					{
						string key = ((string) keys.LY());
						parameters.v(key, this.properties.c(key));
					}
				}

				// The handler array is counted first and then filled, with the connection's own De
				// handler always first, followed by axc, axd and axe when each is set.
				Dq[] handlers = null;
				int handlerCount = 1;
				if ((this.axc != null))
				{
					MD query = this.axc.y();
					if ((query.z() != null))
					{
						this.hasQueryCondition = true;
					}

					handlerCount++;
				}

				if ((this.axd != null))
				{
					handlerCount++;
				}

				if ((this.axe != null))
				{
					handlerCount++;
				}

				handlers = new Dq[handlerCount];
				handlerCount = 0;
				handlers[handlerCount++] = new De(this);
				if ((this.axc != null))
				{
					handlers[handlerCount++] = this.axc;
				}

				if ((this.axd != null))
				{
					handlers[handlerCount++] = this.axd;
				}

				if ((this.axe != null))
				{
					handlers[handlerCount++] = this.axe;
				}

				this.aws.A(handlers);

			}

			// The method number becomes "@x-http-method": 0 GET, 1 POST, 2 MERGE, 3 DELETE, 4
			// GETDELETED; any other number sets nothing.
			switch (method)
			{
				case 0:
					{
						parameters.v("@x-http-method", "GET");
						break;
					}

				case 1:
					{
						parameters.v("@x-http-method", "POST");
						break;
					}

				case 2:
					{
						parameters.v("@x-http-method", "MERGE");
						break;
					}

				case 3:
					{
						parameters.v("@x-http-method", "DELETE");
						break;
					}

				case 4:
					{
						parameters.v("@x-http-method", "GETDELETED");
						break;
					}
			}


			this.aws.p((System.Collections.Hashtable) parameters);
			// Properties named "pseudo:x" become output values named x on the engine, e.g.
			// "pseudo:region" sets "region".
			XFG pseudoKeys = this.properties.T();
			((XCX) this.aws.y()).G(true);
			while ((pseudoKeys.Ld()))
			{
				string key = ((string) pseudoKeys.LY());
				if ((key.ToLower().StartsWith("pseudo:")))
				{
					string columnName = XFY.A(key, "pseudo:".Length);
					this.aws.y().en(columnName, this.properties.c(key));

				}

			}

			// For data queries (mode 2) the condition is evaluated through hJ first, so constant
			// conditions are settled before the script runs.
			if ((mode == (HY) 2 && this.axc != null))
			{
				MD query = this.axc.y();
				if ((query.K() != null && ((YY) query.K()).o != null))
				{
					object condition = ((YY) query.K()).o.hJ(this.axw);
					if ((condition != null))
					{
						// A condition that is false calls axc.w(2) and returns an empty list
						// without running the script, unless the global ResultsIncludeSchema
						// setting is present.
						if ((condition.Equals(false)))
						{
							this.axc.w(2);
							if ((XRC.v.D("ResultsIncludeSchema", null) == null))
							{
								XFU<XCW> empty = new XFU<XCW>();
								return empty;
							}

						}

						else
						{
							// A condition that is true is removed from the query so the script
							// does not apply it again.
							if ((condition.Equals(true)))
							{
								((YY) query.K()).o = null;
							}
						}
					}
				}

				// Each column of query.N() adds "#"-suffixed entries such as "columnname#" and
				// "datatype#" to the engine output, one set per column.
				if ((query.N() != null))
				{
					XCW resultInfo = this.aws.y();
					((XCX) resultInfo).G(true);
					foreach (MW column in query.N().c)
					{
						resultInfo.en("columnname#", column.R);
						resultInfo.en("datatype#", column.o);
						resultInfo.en("rsbdatatype#", (object) column.T());
						resultInfo.en("iskey#", ("" + column.C));
						resultInfo.en("columnsize#", column.a ?? "");
						resultInfo.en("isnullable#", ("" + column.e));
						resultInfo.en("columndefault#", column.K ?? "");
						resultInfo.en("autoincrement#", column.B ?? "");
					}
				}
			}

			string scriptPath;
			// A precompiled script runs directly; a path runs as a file when the mode is 0 or XAS
			// accepts the path.
			if (((script is vb)))
			{
				this.aws.T((vb) script);
			}

			else
			{
				scriptPath = ((string) script);
				if (((int) mode == 0 || new XAS(scriptPath).G()))
				{
					this.RunScriptFile(scriptPath);

				}

				else
				{
					// Otherwise the path is taken relative to the home folder, and the script
					// store is tried when no file is there.
					string homePath = this.Q(this.K(), false);
					string relativePath = XUG.v(this.aws.o(), scriptPath);
					string objectName = XUG.u(this.aws.o(), scriptPath);
					string fullPath = XUG.b(homePath, relativePath);
					if ((XUG.DP(fullPath)))
					{
						this.RunScriptFile(fullPath);

					}

					else
					{
						string embedded = this.@do().G(relativePath);
						if ((XUG.DB(embedded)))
						{
							// The error names the object with the profile schema in front when one
							// is set, e.g. "Sales.Orders".
							string displayName = objectName;
							string profileSchema = GetProfileSchema();
							if (((profileSchema != null) && (profileSchema.Length > 0)))
							{
								displayName = profileSchema + "." + displayName;
							}

							string code = "ConnectionException";
							string message = "Invalid object name '{0}'.";
							throw DY.j(code, message, new object[] { displayName });
						}


						this.RunScriptText(embedded, relativePath, homePath);
					}
				}
			}


			// Results are read from the collector only after the script ran, and the result info
			// is kept in lastResultInfo.
			this.lastResultInfo = collector.H();
			XFU<XCW> results = collector.T();
			// Client-side filtering runs only for GET runs of script paths whose last row carries
			// filter@client while axc names a table; a failure in it keeps the unfiltered rows.
			if ((method == 0 && results.X() > 0 && !XUG.DB(results.v(results.X() - 1).LP("filter@client")) && !XUG.DB(this.axc.hh("Table")) && (script is string)))
			{
				try
				{
					results = this.ApplyClientFilter(results, parameters, (string) script);
				}
				catch (Exception)
				{
				}
			}

			// The collector is finished and the engine reset before the row limit check, which
			// only sets axi for mode-2 runs above axh.
			collector.f();
			this.aws.r();
			this.axi = false;
			if ((this.axh != -1 && results.X() > this.axh && mode == (HY) 2))
			{
				this.axi = true;
			}

			return results;
		}

		/// <summary>
		/// Applies the client filter using a second connection opened just for this call and closed
		/// by jS in the finally block.
		/// </summary>
		private XFU<XCW> ApplyClientFilter(XFU<XCW> rows, XFA parameters, string script)
		{
			// The helper has its own engine with a single De handler on the helper connection, so
			// filtering does not touch this connection's engine.
			DX filterConnection = new DX();

			try
			{
				filterConnection.jQ();
				if ((parameters == null))
				{
					parameters = new XFA();
				}

				XDJ engine = new XDJ((string) null, (string) null, CreateResolver());
				De[] handlers = new De[1];
				handlers[0] = new De(filterConnection);
				engine.A(handlers);
				Yl filter = new Yl(engine.o());
				RZ nextPage = new RZ();
				// The last row's rows@next, or "" when absent, is kept as the next page and
				// written back into the shared parameters.
				nextPage.n = rows.v(rows.X() - 1).LP("rows@next");
				if ((nextPage.n == null))
				{
					nextPage.n = "";
				}

				parameters.v("rows@next", nextPage.n);
				nextPage.v = parameters;
				nextPage.d = script;
				nextPage.G = this.axc;
				XFU<XCW> filtered = this.FilterRows(rows, filter, this.axc.hh("Table"));
				// When filtering leaves no rows but another page exists, that page is fetched
				// through Qk, which also makes it the current page of this connection.
				if (((filtered == null || filtered.X() == 0) && !XUG.DB(nextPage.n)))
				{
					filtered = this.Qk(nextPage);
				}

				XFU<XCW> result = filtered;
				return result;

			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				filterConnection.jS();
			}
		}

		/// <summary>
		/// Filters rows with the table's column metadata, the filter@client text from the last row
		/// and awl.G(), then calls filter.N with the table name.
		/// </summary>
		private XFU<XCW> FilterRows(XFU<XCW> rows, Yl filter, string tableName)
		{
			rows = filter.H(rows, this.QX(tableName), tableName, rows.v(rows.X() - 1).LP("filter@client"), this.awl.G());
			filter.N(tableName);
			XFU<XCW> result = rows;
			return result;
		}

		/// <summary>
		/// Runs script text from the script store: the context is flagged and given the location
		/// before parsing with the home folder and script name.
		/// </summary>
		private void RunScriptText(string scriptText, string scriptName, string homePath)
		{
			XqY engine = this.aws.o();
			XJY context = ((XqM) engine).p();
			XJp parser = new XJp((string) null);
			context.mi().n = true;
			context.mi().Q = this.o();
			parser.X(homePath, scriptName, scriptText, null, null);
			parser.p(context);
		}

		/// <summary>
		/// Runs a script file by handing its path to the engine.
		/// </summary>
		private void RunScriptFile(string scriptPath)
		{
			XqY engine = this.aws.o();
			((XqM) engine).l(scriptPath);
		}

		public void dh()
		{
			this.awr = null;
		}

		/// <summary>
		/// The connection key is the property string built by u with values unmasked.
		/// </summary>
		internal string QE(bool excludeInternal)
		{
			string key = this.u(excludeInternal, false);
			return key;
		}

		/// <summary>
		/// Builds a "name=\"value\"" list joined by ';' over the property names sorted by XAZ.Sort,
		/// skipping empty values and the axf key; values are masked through XUG.Cn when asked.
		/// </summary>
		internal string u(bool excludeInternal, bool maskValues)
		{
			XOW builder = new XOW();
			XAZ keys = new XAZ();
			XFG iterator = this.properties.T();
			while ((iterator.Ld()))
			{
				string key = ((string) iterator.LY());
				keys.Add(key);
			}

			keys.Sort();
			for (int index = 0; (index < keys.c()); index++)
			{
				string name = ((string) keys.D(index));
				string value = this.properties.c(name);
				if ((value.Equals("") || name.Equals(axf)))
				{
					continue;
				}

				// With excludeInternal, names starting with '_' and names IsCacheKeyProperty
				// rejects are left out, e.g. {timeout: 30, user: bob, _userconnection: 3} gives
				// timeout="30";user="bob" when CacheKeyProperties is blank.
				if (((excludeInternal && name.StartsWith("_") || (excludeInternal && !this.IsCacheKeyProperty(name)))))
				{
					continue;
				}

				if (((maskValues)))
				{
					value = XUG.Cn(name, value);
				}

				// Double quotes inside a value are doubled, so a value can hold ';' or '"' without
				// breaking the list.
				value = ("\"" + value.Replace("\"", "\"\"") + "\"");
				if ((builder.j() > 0))
				{
					builder.CB(";");
				}

				builder.CB(XUG.CL("{0}={1}", new string[]{
	name,
	value
}));

			}

			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Records the next page after a page of rows; the parameters object is updated in place
		/// with the new rows@next.
		/// </summary>
		public void O(XCW lastRow, XFA parameters, string script, DA command)
		{
			string nextPage = lastRow.LP("rows@next");
			// Paging stops when rows@next is empty or equals the token of the current page, so a
			// source that returns the same token again cannot page forever.
			bool finished = (nextPage == null || nextPage.Equals("") || this.awr != null && nextPage.Equals(this.awr.n));
			if ((!finished))
			{
				parameters.v("rows@next", nextPage);
				RZ page = new RZ();
				page.n = nextPage;
				page.v = parameters;
				page.G = command;
				page.d = script;
				this.awr = page;

			}

			else
			{
				this.awr = null;
			}
		}

		public XFU<XCW> o(HD kind, string tableName)
		{
			XFU<XCW> tables = this.P(kind, tableName, false, false);
			return tables;
		}

		/// <summary>
		/// Lists tables or views with logging turned on.
		/// </summary>
		public XFU<XCW> P(HD kind, string tableName, bool raw, bool includeHidden)
		{
			XFU<XCW> tables = this.x(kind, tableName, raw, true, includeHidden);
			return tables;
		}

		/// <summary>
		/// Lists tables or views, consulting in order the single-table cache, the scripts found by
		/// T, and sys_tables.rsd or sys_views.rsd, then builds sorted, de-duplicated output rows.
		/// </summary>
		public XFU<XCW> x(HD kind, string tableName, bool raw, bool logResult, bool includeHidden)
		{
			object lockObject;
			// The whole listing holds the static syncRoot, so table listings from all instances
			// run one at a time.
			System.Threading.Monitor.Enter(lockObject = DX.syncRoot);
			try
			{
				XOW log = new XOW();
				log.CB("Executed table schema query: Table Pattern: [" + tableName + "], ");
				long started = XAY.p();
				bool hasPattern = !XUG.DB(tableName);
				XFU<XCW> tables = new XFU<XCW>();
				try
				{
					XFA scriptParameters = new XFA();
					XFU<XCW> found = new XFU<XCW>();
					List<string> names = new List<string>();
					// Only a non-empty table name can hit this cache; a hidden cached table counts
					// only when includeHidden is set.
					XCW cached = this.GetCachedTable(this.connectionKey, tableName, kind, this.aye);
					if ((cached != null))
					{
						bool hidden = XMi.Q(cached.LP("IsHidden"));
						if ((!hidden || includeHidden))
						{
							found.Add(cached);
							names.Add(tableName.ToUpper());
						}
					}

					// Local and embedded scripts are only consulted on a cache miss, and each
					// table they return is cached for next time.
					if ((found.X() <= 0))
					{
						string sysScript = "";
						string cacheTable = "";
						switch (kind)
						{
							case (HD) 2:
								{
									sysScript = "sys_views.rsd";
									cacheTable = "sys_views";
									break;
								}

							default:
								{
									sysScript = "sys_tables.rsd";
									cacheTable = "sys_tables";
									break;
								}

						}

						bool matched = false;
						XFU<XCW> scripted = this.T(kind, tableName);
						foreach (XCW table in scripted)
						{
							string name = table.LP("TableName");
							bool hidden = XMi.Q(table.LP("IsHidden"));
							this.CacheTable(this.connectionKey, name, table, kind, this.aye);
							if ((!hidden || includeHidden))
							{
								if ((name != null && name.Length > 0))
								{
									found.Add(table);
									names.Add(name.ToUpper());
								}

							}

						}
						// With a pattern, a match among the scripts skips the system listing
						// script.
						if ((hasPattern))
						{
							matched = names.Count > 0;
						}

						// The system listing runs when no pattern match was found and the script
						// exists in the folder or the store; a pattern is passed to it as
						// TableName.
						if ((!matched && (XUG.DP(XUG.b(this.K(), sysScript)) || this.@do().p(sysScript))))
						{
							string scriptPath = XUG.b(this.K(), sysScript);
							if ((hasPattern))
							{
								scriptParameters.v("TableName", tableName);
							}

							XFU<XCW> listed = null;
							Sv cache = null;
							try
							{
								// With cachemetadata set, rows come from the cache database first,
								// and a failed read counts as a miss.
								if ((this.dQ()))
								{
									cache = this.OpenCacheConnection(this.nK(), this.nc());

									try
									{
										listed = this.LoadCachedRows(cache, cacheTable, tableName);
									}
									catch (Exception)
									{
										listed = null;
									}
								}

								// The listing script runs only when the cache gave no rows, and
								// its rows are then stored back in the cache when cachemetadata is
								// set, ignoring store failures.
								if ((listed == null || listed.X() < 1))
								{
									vb compiled = null;
									if ((XRC.V != null && XRC.V.ContainsKey(scriptPath)))
									{
										compiled = ((vb) XTH.H(XRC.V.c(scriptPath)));
									}

									if ((compiled == null))
									{
										listed = this.S(scriptPath, scriptParameters, 0, (HY) 1);
									}

									else
									{
										listed = this.A(compiled, scriptParameters, 0, (HY) 1);
									}

									if ((this.dQ()))
									{
										try
										{
											this.StoreRows(cache, cacheTable, listed);
										}
										catch (Exception)
										{
										}
									}
								}

							}
							finally
							{
								this.CloseCacheConnection(cache);
							}
							// Names already found from scripts are not added again; names from
							// this listing are kept in their original case while script names were
							// upper-cased.
							foreach (XCW table in listed)
							{
								string name = table.LP("TableName");
								if (((name != null && name.Length > 0) && !names.Contains(name.ToUpper())))
								{
									string originalName = table.LP("TableName");
									bool hidden = XMi.Q(table.LP("IsHidden"));
									this.CacheTable(this.connectionKey, name, table, kind, this.aye);
									if ((!hidden || includeHidden))
									{
										names.Add(originalName);
										found.Add(table);
									}

								}

							}
						}
					}

					// Names are sorted unless the global SortTables setting is false.
					if ((XRC.v.w("SortTables", true)))
					{
						if ((names.Count > 1))
						{
							names.Sort();
						}
					}

					string nameColumn = "TableName";
					// For each name the first row whose TableName matches by XUG.CX is used, so
					// duplicates collapse to one output row.
					foreach (string listedName in names)
					{
						foreach (XCW table in found)
						{
							string name = table.LP(nameColumn);
							if ((XUG.CX(name, listedName)))
							{
								// With a pattern, only rows whose name matches it by XUG.CX are
								// returned, and the outer loop stops after the first output row.
								if ((hasPattern && !XUG.CX(name, tableName)))
								{
									continue;
								}

								// raw returns the script row itself; otherwise RR.W builds a row
								// with catalog, schema, name, kind and the row's Properties.
								if ((raw))
								{
									tables.Add(table);

								}

								else
								{
									string schema = this.dF();
									if ((this.S()))
									{
										if ((name != null))
										{
											name = name.ToUpper();
										}

										if ((schema != null))
										{
											schema = schema.ToUpper();
										}
									}

									XCW row = RR.W(this.da(), schema, name, kind, table.LP("Properties"));
									tables.Add(row);
								}

								break;
							}
						}

						if ((hasPattern && tables.X() > 0))
						{
							break;
						}
					}
				}
				catch (Exception ex)
				{
					// Failures are logged at level 0 when logResult is set and thrown again.
					log.CB("Error: " + XUG.Wx(ex));
					if ((logResult))
					{
						this.ag(log.ToString(), 0);
					}

					throw ex;
				}

				long finished = XAY.p();
				XOW summary = log;
				{
					// The success line reports the number of rows returned and the elapsed
					// milliseconds.
					summary.CB("Success: " + tables.X() + " results (" + (finished - started) + " ms)");
					if ((logResult))
					{
						this.ag(log.ToString(), 1);
					}

					XFU<XCW> result = tables;
					return result;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}

		public XFU<XCW> QY(HD kind)
		{
			XFU<XCW> tables = this.T(kind, null);
			return tables;
		}

		/// <summary>
		/// Lists scripts of one kind: kind 0 returns procedure scripts (non-.rsd), other kinds
		/// return .rsd scripts whose methods give that kind; files in the folder come first, then
		/// embedded scripts.
		/// </summary>
		public XFU<XCW> T(HD kind, string tableName)
		{
			bool isTableKind = !(kind == (HD) 0);
			XFU<string> names = new XFU<string>();
			XFU<XCW> results = new XFU<XCW>();
			XFU<XCW> files = new XFU<XCW>();
			// Files are listed only when a location is set.
			if ((this.o() != null && this.o() != ""))
			{
				files = this.ListScriptFiles();
			}

			bool done = false;
			bool hasPattern = !XUG.DB(tableName);
			for (int index = 0; (index < files.X()); index++)
			{
				XCW file = files.v(index);
				string name = this.GetBaseName(file.LP("rsb:filename"));
				// A pattern compares base names in lower case, e.g. "orders" matches "Orders.rsd".
				if ((hasPattern && !name.ToLower().Equals(tableName.ToLower())))
				{
					continue;
				}

				if ((name != null && this.S()))
				{
					name = name.ToUpper();
				}

				bool isTableScript = this.QN(file.LP("rsb:filename"));
				if ((isTableKind && isTableScript))
				{
					// The script's declared methods decide between table and view, so a script
					// offering only GET is listed as a view.
					HD scriptKind = this.ParseMethods(file.LP("rsb:methods"));
					XCW row = YA.f();
					if ((kind == scriptKind))
					{
						names.Add(name.ToUpper());
						row.en("TableName", name);
						row.en("Properties", file.LP("rsb:properties"));
						results.Add(row);
					}

				}

				else
				{
					if ((!isTableKind && !isTableScript))
					{
						XCW row = YA.f();
						names.Add(name.ToUpper());
						row.en("TableName", name);
						row.en("Properties", file.LP("rsb:properties"));
						results.Add(row);
					}
				}

				// The first file whose name matches the pattern ends the search, even when its
				// kind did not match.
				if ((hasPattern))
				{
					done = true;
					break;
				}

			}
			// Embedded scripts are searched only when no file matched the pattern.
			if ((!done))
			{
				XFU<XCW> embedded = this.GetEmbeddedScripts(tableName);
				for (int index = 0; (index < embedded.X()); index++)
				{
					string embeddedName = embedded.v(index).LP("embeddedname");
					string name = this.GetBaseName(embeddedName);
					if ((name != null && this.S()))
					{
						name = name.ToUpper();
					}

					// Embedded scripts whose names were already found in the folder, and system
					// scripts starting with "SYS_", are skipped, so folder files take precedence.
					if ((names.Contains(this.GetBaseName(embeddedName.ToUpper()))))
					{
						continue;
					}

					if ((embeddedName.ToUpper().StartsWith("SYS_")))
					{
						continue;
					}

					// The ".RSD" check is case-sensitive and relies on the upper-case suffix that
					// GetEmbeddedScripts appends.
					if ((isTableKind && embeddedName.EndsWith(".RSD")))
					{
						XCW row = YA.f();
						HD scriptKind = this.ParseMethods(embedded.v(index).LP("info:methods"));
						if ((kind == scriptKind))
						{
							names.Add(this.GetBaseName(embeddedName).ToUpper());
							row.en("TableName", name);
							row.en("Properties", embedded.v(index).LP("info:properties"));
							results.Add(row);
						}

					}

					else
					{
						if ((!isTableKind && !embeddedName.EndsWith(".RSD")))
						{
							XCW row = YA.f();
							names.Add(this.GetBaseName(embeddedName).ToUpper());
							row.en("TableName", name);
							row.en("Properties", embedded.v(index).LP("info:properties"));
							results.Add(row);
						}
					}

				}
			}


			XFU<XCW> result = results;
			return result;
		}

		/// <summary>
		/// Runs each embedded script in info mode and tags its first info row with "embeddedname":
		/// info:name with spaces removed plus ".RSD" or ".RSB".
		/// </summary>
		private XFU<XCW> GetEmbeddedScripts(string tableName)
		{
			XFA parameters = new XFA();
			string[] scripts;
			vY store = this.@do();
			XFU<XCW> results = new XFU<XCW>();
			scripts = store.E();
			parameters.v("@info", "1");
			bool hasPattern = !XUG.DB(tableName);
			foreach (string script in scripts)
			{
				string name = this.GetBaseName(script);
				if (hasPattern && !name.ToLower().Equals(tableName.ToLower()))
				{
					continue;
				}

				XCW info = null;
				// Every script is executed to read its info, so listing embedded scripts costs one
				// engine run each.
				XFU<XCW> infoRows = this.S(script, parameters, 1, (HY) 5);
				if (infoRows.X() > 0)
				{
					info = infoRows.v(0);
				}

				else
				{
					// A script that returns no info row stops the whole listing with an error.
					throw (DY.j("ConnectionException", "Unable to get the info item."));
				}

				string embeddedName = info.LP("info:name");
				// The suffix depends on a case-sensitive match of ".RSD" at the end of the stored
				// script name.
				embeddedName = embeddedName.Replace(" ", "");
				if (script.EndsWith(".RSD"))
				{
					embeddedName += ".RSD";

				}

				else
				{
					embeddedName += ".RSB";
				}

				info.en("embeddedname", embeddedName);
				results.Add(info);
				if (hasPattern)
				{
					break;
				}

			}
			XFU<XCW> result = results;
			return result;
		}

		private string GetBaseName(string path)
		{
			string name = System.IO.Path.GetFileNameWithoutExtension(path);
			return name;
		}

		/// <summary>
		/// Maps a script's methods list to a kind: empty or a lone GET gives 2, a list holding GET
		/// plus any other entry gives 1, and any list without GET is an error.
		/// </summary>
		private HD ParseMethods(string methods)
		{
			if (methods == null || methods == "")
			{
				return (HD) 2;
			}

			// A single method other than GET, e.g. "POST", raises ConnectionException naming it.
			if ((!methods.Contains(",")))
			{
				if ((XFY.i(methods, "GET")))
				{
					return (HD) 2;
				}
				throw (DY.j("ConnectionException", "Invalid method {0} found in the script.", new object[] { methods }));
			}

			XAZ methodList = new XAZ();
			// The list is split by XUG.N on ", " and upper-cased, e.g. "GET, POST, MERGE" gives
			// three entries and kind 1.
			string[] parts = XUG.N(methods, true, ", ");
			for (int index = 0; (index < parts.Length); index++)
			{
				string part = parts[index];
				methodList.Add(part.ToUpper());
			}
			if ((methodList.Contains("GET")))
			{
				if ((methodList.c() > 1))
				{
					return (HD) 1;
				}

				return (HD) 2;

			}
			throw (DY.j("ConnectionException", "Invalid method {0} found in the script.", new object[] { methods }));
		}

		/// <summary>
		/// Lists .rsb and .rsd files in the script folder, skipping names starting with "sys_", and
		/// reads each file's header for methods and properties.
		/// </summary>
		private XFU<XCW> ListScriptFiles()
		{
			string profileSchema = this.GetProfileSchema();
			string folder = "";
			// With a profile schema the schema subfolder from K() is used, otherwise the
			// location's folder.
			if ((!XUG.DB(profileSchema)))
			{
				folder = XUG.DC(this.K());
			}

			else
			{
				folder = XUG.DC(this.o());
			}

			XFU<XCW> files = new XFU<XCW>();
			if ((folder != null && !folder.Equals("")))
			{
				System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(folder);
				System.IO.FileInfo[] entries = directory.GetFiles("*.*");
				for (int index = 0; (index < entries.Length); index++)
				{
					System.IO.FileInfo entry = entries[index];
					string fileName = entry.Name.ToLower();
					// The checks use the lower-cased name, so "SYS_x.RSD" is skipped and
					// "Orders.RSD" is kept.
					if (((!fileName.EndsWith(".rsb") && !fileName.EndsWith(".rsd")) || fileName.StartsWith("sys_")))
					{
						continue;
					}

					XCW file = YA.f();
					file.en("rsb:fullpath", entry.FullName);
					file.en("rsb:filename", entry.Name);
					files.Add(file);
				}

				// A file without a header keeps no rsb:methods, which ParseMethods then treats as
				// a view.
				foreach (XCW file in files)
				{
					string fullPath = file.LP("rsb:fullpath");
					XJp parser = new XJp(fullPath);
					parser.o();
					XJH header = parser.P.j();
					if ((header != null))
					{
						file.en("rsb:methods", header.bie);
						file.en("rsb:properties", header.t);
					}

				}
			}


			return files;
		}

		/// <summary>
		/// Returns formatted column rows (detail 0) for a table.
		/// </summary>
		public XFU<XCW> QX(string tableName)
		{
			XFU<XCW> columns = this.II(tableName, (RD.cI) 0);
			return columns;
		}

		/// <summary>
		/// Lists a table's input parameters: for script tables (kind 2) the INPUT items, including
		/// wildcard names because "*=*" is passed; for kind 1 one string column per entry of the
		/// global PseudoColumns list; other kinds give none.
		/// </summary>
		public XFU<XCW> Qo(string tableName)
		{
			RS scriptType = RR.Q(this.K(), this.@do(), tableName);
			XFU<XCW> inputs = new XFU<XCW>();
			if ((scriptType == (RS) 2))
			{
				XFU<XCW> columns = this.j(tableName, "*=*");
				foreach (XCW column in columns)
				{
					string type = column.LP("info:type");
					if ((!"INPUT".Equals(type.ToUpper())))
					{
						continue;
					}

					inputs.Add(column);
				}

			}

			else
			{
				if ((scriptType == (RS) 1))
				{
					if ((tableName != null && this.S()))
					{
						tableName = tableName.ToUpper();
					}

					string pseudoColumns = XRC.v.S("PseudoColumns");
					string[] names = XUG.T(pseudoColumns, true, ',');
					for (int index = 0; (index < names.Length); index++)
					{
						string name = names[index];
						if ((name != null && this.S()))
						{
							name = name.ToUpper();
						}

						inputs.Add(RR.h(this.da(), this.dF(), tableName, name, 0, "string", false, false));
					}
				}
			}


			XFU<XCW> result = inputs;
			return result;
		}

		/// <summary>
		/// Maps 0 to detail 0 and 1 to detail 1; every other level gives detail 0.
		/// </summary>
		public XFU<XCW> IP(string tableName, int detailLevel)
		{
			RD.cI detail = (RD.cI) 0;
			if ((detailLevel == 0))
			{
				detail = (RD.cI) 0;
			}

			else
			{
				if ((detailLevel == 1))
				{
					detail = (RD.cI) 1;
				}
			}


			XFU<XCW> columns = this.II(tableName, detail);
			return columns;
		}

		public XFU<XCW> II(string tableName, RD.cI detail)
		{
			XFU<XCW> columns = this.T(tableName, detail, false, true);
			return columns;
		}

		/// <summary>
		/// Returns a table's columns, from the cache when possible, otherwise from sys_tablecolumns
		/// (kind 1) or the table's own script (kind 2), and caches what it fetched.
		/// </summary>
		public XFU<XCW> T(string tableName, RD.cI detail, bool includeHidden, bool logResult)
		{
			// The per-table lock serializes column queries for the same table across instances, so
			// two instances do not fetch and cache it twice at once.
			object tableLock = this.GetTableLock(tableName);
			object lockObject;
			System.Threading.Monitor.Enter(lockObject = tableLock);
			try
			{
				XOW log = new XOW();
				log.CB("Executed column schema query: [" + tableName + "]. ");
				long started = XAY.p();
				XFU<XCW> result = null;
				XFU<XCW> formatted = new XFU<XCW>();
				XFU<XCW> rawColumns = new XFU<XCW>();
				try
				{
					RS scriptType = RR.Q(this.K(), this.@do(), tableName);
					// Caches are passed through ExpireTableCaches on every call, before the
					// lookup.
					this.ExpireTableCaches(7200);
					rawColumns = this.GetCachedColumns(this.connectionKey, tableName, this.aye);
					if ((rawColumns != null))
					{
						formatted = rawColumns;

					}

					else
					{
						if ((scriptType == (RS) 1))
						{
							rawColumns = this.Qt(tableName);

						}

						else if ((scriptType == (RS) 2))
						{
							rawColumns = this.w(tableName);

						}


						// Raw rows are cached, not the formatted ones, so detail 1 and detail 0
						// callers share one cache entry.
						this.CacheColumns(this.connectionKey, tableName, rawColumns, this.aye);
					}


					// Detail 1 returns raw rows; detail 0 formats kind-1 rows with K and returns
					// kind-2 rows unchanged, cached or not.
					if ((detail == (RD.cI) 1))
					{
						result = rawColumns;

					}

					else
					{
						if ((scriptType == (RS) 1))
						{
							formatted = this.K(tableName, rawColumns, includeHidden);

						}

						else if ((scriptType == (RS) 2))
						{
							formatted = rawColumns;
						}


						result = formatted;
					}


					// The raw rows are also recorded on axc under the lower-cased table name.
					if ((this.axc != null))
					{
						this.axc.Y.c(tableName.ToLower(), rawColumns);
					}

					// An empty result is an error, so callers never get an empty column list back.
					if ((result.X() <= 0))
					{
						string code = "ConnectionException";
						string message = "Unable to retrieve columns for table [{0}].";
						throw DY.j(code, message, new object[] { tableName });
					}

				}
				catch (Exception ex)
				{
					log.CB("Error: " + XUG.Wx(ex));
					if ((logResult))
					{
						this.ag(log.ToString(), 0);
					}

					// The failure is logged at level 0 when logResult is set and thrown again
					// after the log line is written.
					throw ex;
				}

				long finished = XAY.p();
				XOW summary = log;
				{
					summary.CB("Success: " + result.X() + " results (" + (finished - started) + " ms)");
					if ((logResult))
					{
						this.ag(log.ToString(), 1);
					}

					XFU<XCW> columns = result;
					return columns;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}

		/// <summary>
		/// Returns one row per primary-key or foreign-key column; a foreign key is any column with
		/// non-blank References.
		/// </summary>
		public XFU<XCW> Ia(string tableName, RD.cI detail)
		{
			XFU<XCW> columns = this.II(tableName, detail);
			XFU<XCW> keys = new XFU<XCW>();
			for (int index = 0; (index < columns.X()); index++)
			{
				XCW column = columns.v(index);
				bool isKey = XUG.Ce(column.LP("IsKey"), false);
				string references = column.LP("References");
				bool isForeignKey = !XUG.DB(references);
				// References must hold "table.column"; a value without a dot raises
				// ConnectionException.
				if ((isForeignKey))
				{
					if ((references.IndexOf('.') == -1))
					{
						string code = "ConnectionException";
						string message = "Reference [{0}] does not contain table name and column name.";
						throw DY.j(code, message, new object[] { references });

					}

				}

				if ((isKey || isForeignKey))
				{
					XCW key = YA.f();
					key.en("BaseCatalogName", column.LP("BaseCatalogName"));
					key.en("BaseSchemaName", column.LP("BaseSchemaName"));
					key.en("TableName", column.LP("TableName"));
					key.en("ColumnName", column.LP("ColumnName"));
					key.en("IsKey", column.LP("IsKey"));
					if ((isForeignKey))
					{
						key.en("IsForeignKey", "True");
						key.en("References", references);
						// The parts before and after the dot become ReferencedTableName and
						// ReferencedColumnName, e.g. "Invoices.Id" gives "Invoices" and "Id".
						key.en("ReferencedTableName", XUG.Cb(references, '.')[0]);
						key.en("ReferencedColumnName", XUG.Cb(references, '.')[1]);
					}

					keys.Add(key);
				}

			}

			XFU<XCW> result = keys;
			return result;
		}

		/// <summary>
		/// Formats raw column rows from the system column script into column rows, applying ignored
		/// types, size and scale rules, hiding and upper-casing.
		/// </summary>
		public XFU<XCW> K(string tableName, XFU<XCW> columns, bool includeHidden)
		{
			XFU<XCW> results = new XFU<XCW>();
			int ordinal = 0;
			bool multipleSchemas = XRC.v.j("SupportsMultipleSchemas");
			bool normalize = this.m();
			for (int index = 0; (index < columns.X()); index++)
			{
				XCW column = columns.v(index);
				string dataType = column.LP("SystemDataType");
				dataType = this.MapIgnoredType(dataType);
				// Scale is taken from DECIMAL_DIGITS, then NumericScale, then scale, whichever is
				// found first; nullability likewise from IsNullable, then IS_NULLABLE.
				string scale = column.LP("DECIMAL_DIGITS");
				if ((scale == null))
				{
					scale = column.LP("NumericScale");
				}

				if ((scale == null))
				{
					scale = column.LP("scale");
				}

				string size = column.LP("ColumnSize");
				size = this.AdjustColumnSize(size, dataType);
				scale = this.AdjustScale(size, scale, dataType);
				string nullable = column.LP("IsNullable");
				if ((nullable == null))
				{
					nullable = column.LP("IS_NULLABLE");
				}

				string columnTable;
				// With SupportsMultipleSchemas each row may carry its own TableName; a blank one
				// falls back to the requested table.
				if ((multipleSchemas))
				{
					columnTable = column.LP("TableName");
					if ((XUG.DB(columnTable)))
					{
						columnTable = tableName;
					}

				}

				else
				{
					columnTable = tableName;
				}


				string ownedByDb = column.LP("IsOwnedByDB");
				bool hidden = XUG.Ce(column.LP("IsHidden"), false);
				// Hidden columns, including ones normalizeschema hides, are kept only when
				// includeHidden is set.
				if ((!hidden && normalize))
				{
					string normalized = column.LP("Normalized");
					if ((!XUG.DB(normalized) && !XUG.Ce(normalized, true)))
					{
						hidden = true;
					}
				}

				if ((!includeHidden && hidden))
				{
					continue;
				}

				string columnName = column.LP("ColumnName");
				if ((this.S()))
				{
					if ((columnName != null))
					{
						columnName = columnName.ToUpper();
					}

					if ((columnTable != null))
					{
						columnTable = columnTable.ToUpper();
					}
				}

				// ordinal only counts kept columns, and IsDBGenerated is passed through here
				// unlike in r.
				XCW row = RR.r(this.da(), this.dF(), columnTable, columnName, size, ordinal++, dataType, XUG.Ce(column.LP("IsKey"), false), XUG.Ce(column.LP("IsReadOnly"), false), nullable, column.LP("Description"), column.LP("Properties"), scale, XUG.Ce(column.LP("IsDBGenerated"), false), ownedByDb, hidden);
				if ((multipleSchemas))
				{
					CopyValue(column, row, "TableName");
					CopyValue(column, row, "BaseColumnName");
					CopyValue(column, row, "BaseCatalogName");
					CopyValue(column, row, "BaseSchemaName");
					CopyValue(column, row, "BaseTableName");
				}

				row.en("References", column.LP("References"));
				results.Add(row);
			}

			XFU<XCW> result = results;
			return result;
		}

		/// <summary>
		/// Copies a value only when it is present, so the target keeps what RR.r set otherwise.
		/// </summary>
		private static void CopyValue(XCW source, XCW target, string key)
		{
			string value = source.LP(key);
			if ((value != null))
			{
				target.en(key, value);
			}
		}

		/// <summary>
		/// Reads a table's columns from sys_tablecolumns, trying the cache database first when
		/// cachemetadata is set.
		/// </summary>
		public XFU<XCW> Qt(string tableName)
		{
			XFU<XCW> columns = new XFU<XCW>();
			string scriptName = "sys_tablecolumns.rsd";
			string scriptPath = XUG.b(this.K(), scriptName);
			XFA parameters = new XFA();
			parameters.v("TableName", tableName);
			Sv cache = null;
			try
			{
				if ((this.dQ()))
				{
					cache = this.OpenCacheConnection(this.nK(), this.nc());

					try
					{
						columns = this.LoadCachedRows(cache, "sys_tablecolumns", tableName);
					}
					catch (Exception)
					{
					}
				}

				// The script runs only when the cache gave nothing and the connection is not
				// offline; offline with an empty cache returns an empty list, which T reports as
				// an error.
				if ((columns.X() == 0 && !this.dW()))
				{
					vb compiled = null;
					if ((XRC.V != null && XRC.V.ContainsKey(scriptPath)))
					{
						compiled = ((vb) XTH.H(XRC.V.c(scriptPath)));
					}

					if ((compiled == null))
					{
						columns = this.S(scriptPath, parameters, 0, (HY) 1);

					}

					else
					{
						columns = this.A(compiled, parameters, 0, (HY) 1);
					}

					// Each fetched row is tagged with tablename before storing, since K(cache,
					// ...) deletes and LoadCachedRows filters cached rows by that column.
					if ((this.dQ()))
					{
						foreach (XCW column in columns)
						{
							column.en("tablename", tableName);
						}

						try
						{
							this.K(cache, "sys_tablecolumns", columns, tableName);
						}
						catch (Exception)
						{
						}
					}

				}
			}
			finally
			{
				this.CloseCacheConnection(cache);
			}

			XFU<XCW> result = columns;
			return result;
		}

		/// <summary>
		/// Runs sys_disconnect.rsd in mode 3 when it exists; a failure is logged at level 0 and
		/// returned from, never thrown.
		/// </summary>
		private void RunDisconnectScript()
		{
			XOW log = new XOW();
			log.CB("Executed sys_disconnect: ");
			long started = XAY.p();
			string scriptName = "sys_disconnect.rsd";
			vY store = this.@do();
			if ((XUG.DP(XUG.b(this.K(), scriptName)) || store.p(scriptName)))
			{
				string scriptPath = XUG.b(this.K(), scriptName);
				XFA parameters = new XFA();
				vb compiled = null;
				if ((XRC.V != null && XRC.V.ContainsKey(scriptPath)))
				{
					compiled = ((vb) XTH.H(XRC.V.c(scriptPath)));
				}

				try
				{
					if ((compiled == null))
					{
						this.S(scriptPath, parameters, 0, (HY) 3);

					}

					else
					{
						this.A(compiled, parameters, 0, (HY) 3);
					}

				}
				catch (Exception ex)
				{
					log.CB(" Error: " + XUG.Wx(ex));
					this.ag(log.ToString(), 0);
					return;
				}
			}

			// The success line is written at level 4 even when no disconnect script exists.
			long finished = XAY.p();
			log.CB("Success: (" + (finished - started) + " ms)");
			this.ag(log.ToString(), 4);
		}

		private void CloseCacheConnection(Sv cache)
		{
			if ((cache != null))
			{
				cache.G();
			}
		}

		/// <summary>
		/// Replaces a table's rows in a cache table: existing rows for the table are deleted and
		/// the new rows stored; any failure returns false.
		/// </summary>
		protected internal bool K(Sv cache, string cacheTable, XFU<XCW> rows, string tableName)
		{
			bool stored = false;
			if ((cache != null && rows != null && rows.X() != 0 && cacheTable != null && !cacheTable.Equals("")))
			{
				// With both identifier settings on, the lower-case rule runs last and wins.
				if ((this.w("storesuppercaseidentifiers", false)))
				{
					tableName = tableName.ToUpper();
				}

				if ((this.w("storeslowercaseidentifiers", false)))
				{
					tableName = tableName.ToLower();
				}


				try
				{
					if ((SD.u(cache, cacheTable)))
					{
						if ((tableName != null && (tableName.Length > 0)))
						{
							// Single quotes in the name are doubled for the WHERE text, e.g.
							// "O'Brien" gives tablename = 'O''Brien'.
							tableName = "tablename = \'" + tableName.Replace("'", "''") + "\'";
						}

						string template = "DELETE FROM {0} WHERE ({1})";
						string[] values = new string[]{
	cache.H(cacheTable),
	tableName
};
						string statement = XUG.CL(template, values);
						SD.A(cache, statement);
					}

					// Rows are stored even when the cache table did not exist yet, since StoreRows
					// creates it.
					stored = this.StoreRows(cache, cacheTable, rows);
				}
				catch (Exception)
				{
					stored = false;
				}
			}


			bool result = stored;
			return result;
		}

		/// <summary>
		/// Writes rows into a cache table, creating it with one string column of size 2000 per name
		/// of the first row; returns true only when every insert succeeded.
		/// </summary>
		private bool StoreRows(Sv cache, string cacheTable, XFU<XCW> rows)
		{
			if ((this.w("storesuppercaseidentifiers", false)))
			{
				cacheTable = cacheTable.ToUpper();

			}

			else
			{
				if ((this.w("storeslowercaseidentifiers", false)))
				{
					cacheTable = cacheTable.ToLower();
				}
			}

			bool stored = false;
			string parameterPrefix = cache.fT();
			// Parameters are named with the cache's prefix plus p1, p2, ..., e.g. with prefix "@"
			// and names TableName, Properties the insert ends "VALUES (@p1,@p2)".
			int parameterIndex = 1;
			if ((cache != null && rows != null && rows.X() != 0 && cacheTable != null && !cacheTable.Equals("")))
			{
				try
				{
					string columnDefinitions = "";
					string columnList = "";
					string parameterList = "";
					XAZ columnNames = new XAZ();
					// Only the first row's names define the columns; values of later rows are read
					// by those names.
					string[] names = rows.v(0).Ls();
					for (int index = 0; (index < names.Length); index++)
					{
						string name = names[index];
						if ((!columnList.Equals("")))
						{
							columnDefinitions += ",";
							columnList += ",";
							parameterList += ",";
						}

						columnNames.Add(name);
						columnDefinitions = ("" + columnDefinitions + cache.H(name) + " " + cache.D("string", 2000));
						columnList = (columnList + cache.H(name));
						parameterList = ("" + parameterList + parameterPrefix + "p" + (parameterIndex++));
					}

					string insert = "INSERT INTO " + cache.H(cacheTable) + " (" + columnList + ") VALUES (" + parameterList + ")";
					string create = "CREATE TABLE " + cache.H(cacheTable) + " (" + columnDefinitions + ")";
					// The table is created only when SD.u does not find it, so an existing table
					// keeps its column set.
					if ((!SD.u(cache, cacheTable)))
					{
						SD.A(cache, create);
					}

					foreach (XCW row in rows)
					{
						XAZ values = new XAZ();
						for (int column = 0; (column < columnNames.c()); column++)
						{
							string columnName = ((string) columnNames.K(column));
							object value = row.LP(columnName);
							values.Add(value);
						}

						SD.D(cache, insert, values);
					}


					stored = true;
				}
				catch (Exception)
				{
					// On any failure SD.f is called on the table and the method returns false.
					if ((cache != null))
					{
						SD.f(cache, cacheTable);
					}
				}
			}


			bool result = stored;
			return result;
		}

		/// <summary>
		/// Reads cached rows as string values; null is returned when the cache or table name is
		/// missing, an empty list when nothing matched or the read failed.
		/// </summary>
		private XFU<XCW> LoadCachedRows(Sv cache, string cacheTable, string tableName)
		{
			XFU<XCW> rows = new XFU<XCW>();
			if ((cacheTable == null || cacheTable.Length == 0 || cache == null))
			{
				return null;
			}

			if ((tableName == null))
			{
				tableName = "";
			}

			// Table and cache-table names follow the same case rule StoreRows used, so lookups
			// find the stored rows.
			if ((this.w("storesuppercaseidentifiers", false)))
			{
				cacheTable = cacheTable.ToUpper();
				tableName = tableName.ToUpper();

			}

			else
			{
				if ((this.w("storeslowercaseidentifiers", false)))
				{
					cacheTable = cacheTable.ToLower();
					tableName = tableName.ToLower();
				}
			}


			try
			{
				if ((SD.u(cache, cacheTable)))
				{
					// A non-empty table name filters on the tablename column with quotes doubled;
					// an empty one reads the whole table.
					if ((tableName != null && (tableName.Length > 0)))
					{
						tableName = cache.H("tablename") + "= \'" + tableName.Replace("'", "''") + "\'";
					}

					string query = null;
					query = SD.T(cache, cacheTable, tableName);
					cache.f(query, false);
					cache.u();
					while (cache.fJ())
					{
						XeC values = new XeC();
						XCX item = new XCX(values);
						item.G(true);
						XCW row = item;
						int fieldCount = cache.E();
						for (int field = 0; (field < fieldCount); field++)
						{
							object value = cache.i(field);
							// Null and DBNull fields become "", so callers cannot tell a stored
							// empty string from a missing value.
							if ((value == null || value == (object) (System.DBNull.Value)))
							{
								value = "";
							}

							row.en(cache.Q(field), value.ToString());
						}

						rows.Add(row);
					}
				}
			}
			catch (Exception)
			{
				// A read failure clears any partial rows and calls SD.f on the cache table,
				// ignoring errors from that.
				rows.Clear();
				try
				{
					SD.f(cache, cacheTable);
				}
				catch (Exception)
				{
				}
			}

			XFU<XCW> result = rows;
			return result;
		}

		/// <summary>
		/// A failure to open the cache gives null; callers then fall back to running the scripts.
		/// </summary>
		private Sv OpenCacheConnection(string provider, string connection)
		{
			Sv cache = null;
			try
			{
				cache = SD.v(provider, connection, this.CreateCacheOptions());
			}
			catch (Exception)
			{
				cache = null;
			}

			Sv result = cache;
			return result;
		}

		/// <summary>
		/// Connects to QuickBooksOnline and logs the outcome.
		/// </summary>
		public void dZ()
		{
			// Opens the connection and logs the result, with the connection string masked through
			// u(false, true).
			XOW message = new XOW();
			try
			{
				this.jQ();

			}
			catch (Exception ex)
			{
				// On failure the message and masked connection string are logged at level 0 and
				// the original exception is thrown again.
				message.CB("Failed to open QuickBooksOnline connection. Version: [15.0.5816.0].");
				if ((!XUG.DB(this.edition)))
				{
					message.CB(" Edition: [" + this.edition + "].");
				}

				this.ag(message.ToString(), 0);
				this.ag("Connection String: " + this.u(false, true), 0);
				throw ex;
			}

			// On success the same lines are logged at level 1.
			message.CB("Opened QuickBooksOnline connection. Version: [15.0.5816.0].");
			if ((!XUG.DB(this.edition)))
			{
				message.CB(" Edition: [" + this.edition + "].");
			}

			this.ag(message.ToString(), 1);
			this.ag("Connection String: " + this.u(false, true), 1);
		}

		/// <summary>
		/// Opens the connection; the order below matters because each step reads settings or
		/// objects prepared by an earlier one.
		/// </summary>
		public void jQ()
		{
			this.ValidateLocation();
			this.queryPlanner = new RD(this);
			this.aya = new YW(this);
			// Nested settings are expanded before culture and logging are set up, so values given
			// in other or profile settings apply to both.
			this.nj();
			XUG.D(this.m("ClientCulture", ""));
			this.InitializeLogging();
			this.nS();
			// The engine is built before ni, because ni runs sys_connect in info mode through G.
			this.dc();
			this.ni();
			string provider = this.nK();
			string cacheConnection = this.nc();
			// Any provider other than the SQLite default needs an explicit Cache Connection.
			if ((!XFY.i(provider, "Community.CsharpSqlite.SQLiteClient.SqliteConnection") && XUG.DB(cacheConnection)))
			{
				throw DY.j("ConnectionException", "The Cache Connection property was not set.");
			}

			// The cache object awl is made only when a cache connection string is available.
			if ((!XUG.DB(cacheConnection)))
			{
				this.awl = this.jp();
			}

			// The key is computed once all settings are in; from now on every v call rebuilds it.
			this.connectionKey = this.QE(true);
			this.J = new Rv(this);
			string queryProcessor = XRC.v.S("QueryProcessor");
			// A query processor is set up only when the global QueryProcessor setting is
			// non-empty.
			if ((!queryProcessor.Equals("")))
			{
				this.L = SS.b().c(this.properties);
				this.L.D(this);
				this.L.bdm = this;
				this.L.Q();
			}

			if ((XRC.v.j("UseConnectionPooling")))
			{
				try
				{
					this.je();
				}
				catch (Exception ex)
				{
					// With pooling, a failed connect script stops opening unless
					// OpenConnectionInQuiet is set.
					if ((!this.w("OpenConnectionInQuiet", false)))
					{
						throw ex;
					}
				}
			}


			// Catalog and schema defaults are filled in after connecting, since they may come from
			// system scripts.
			this.InitializeCatalog();
			this.InitializeSchema();
			string setting = this.l("querycache");
			if ((setting != null && (setting.Length > 0)))
			{
				this.ayd = 0;
				try
				{
					this.ayd = int.Parse(setting);
				}
				catch (Exception)
				{
					throw DY.j("ConnectionException", "The QueryCache property requires a numeric value.");
				}

				// A positive querycache attaches the query cache for the connection key, creating
				// it when DO.X finds none.
				if ((this.ayd > 0))
				{
					this.awn = DO.X(this.connectionKey);
					if ((this.awn == null))
					{
						this.awn = DO.m(this.connectionKey);
					}
				}
			}


			setting = this.l("schemacacheduration");
			if ((setting != null && (setting.Length > 0)))
			{
				// A non-numeric schemacacheduration raises ConnectionException; 0 makes metadata
				// use only the per-instance cache.
				this.aye = 0;
				try
				{
					this.aye = int.Parse(setting);
				}
				catch (Exception)
				{
					throw DY.j("ConnectionException", "The SchemaCacheDuration property requires an integer value.");
				}
			}


			if ((this.properties.ContainsKey("emptyvaluemode")))
			{
				this.axx = Dl.o(this.properties.c("emptyvaluemode"));
			}

			if ((this.properties.ContainsKey("nullvaluemode")))
			{
				this.axy = Dl.K(this.properties.c("nullvaluemode"));
			}

			// maxconnections must be an integer and is passed to DK.p.
			string maxConnections = this.properties.c("maxconnections");
			if ((maxConnections != null && (maxConnections.Length > 0)))
			{
				try
				{
					int limit = int.Parse(maxConnections);
					DK.p(limit);
				}
				catch (Exception)
				{
					throw DY.j("ConnectionException", "The MaxConnections property requires an integer value.");
				}
			}


			// Functions are registered before the OAuth refresh and before the connection is
			// registered with DK.
			this.InitializeFunctions();
			bool useOAuthForSchema = XRC.v.j("UseOAuthForSchemaQuery");
			// When schema queries use OAuth, the token is refreshed now, with the same masked log
			// line as RefreshOAuthTokenIfNeeded.
			if ((this.aya.f() && useOAuthForSchema))
			{
				this.aya.D();
				ag(("_persist_oauthaccesstoken: [*****], _persist_oauthaccesstokensecret: [*****], _persist_token_timestamp: [" + l("_persist_token_timestamp") + "], _persist_oauthexpiresin: [" + l("_persist_oauthexpiresin") + "], _persist_oauthrefreshtoken: [*****]"), 5);
			}

			// The connection is registered under axz; jS removes it again in its finally block.
			DK.u().ta(this.axz, this);
			this.isOpen = true;
			// A missing connection id, as after ji reset the properties, is replaced by a new one.
			if ((this.l("_userconnection") == null))
			{
				this.E("_userconnection", this.NextConnectionId());
			}

		}

		/// <summary>
		/// Fills in a catalog only when none is set: the "name" of the first sys_catalogs.rsd row,
		/// or the literal "EvdeFen" when the script gives nothing or fails.
		/// </summary>
		private void InitializeCatalog()
		{
			string catalog = null;
			if ((XUG.DB(this.da())))
			{
				XFU<XCW> rows = null;
				try
				{
					rows = this.RunSysScript("sys_catalogs.rsd", null);
				}
				catch (Exception)
				{
				}

				if ((rows != null && rows.X() > 0))
				{
					catalog = rows.v(0).LP("name");

				}

				else
				{
					catalog = "EvdeFen";
				}
			}


			// The catalog is stored under the property named by CatalogProperty when set, else
			// "catalog".
			if ((catalog != null))
			{
				string property = "catalog";
				string catalogProperty = XRC.v.S("CatalogProperty");
				if ((!XUG.DB(catalogProperty)))
				{
					property = catalogProperty;
				}

				this.E(property.ToLower(), catalog);
			}

		}

		/// <summary>
		/// Fills in a schema only when none is set: the first sys_schemas.rsd row's name, or the
		/// built-in default schema name; it is stored under SchemaProperty or "schema".
		/// </summary>
		private void InitializeSchema()
		{
			string schema = null;
			if ((XUG.DB(this.dF())))
			{
				XFU<XCW> rows = null;
				try
				{
					rows = this.RunSysScript("sys_schemas.rsd", null);
				}
				catch (Exception)
				{
				}

				if ((rows != null && rows.X() > 0))
				{
					schema = rows.v(0).LP("name");

				}

				else
				{
					schema = "QuickBooksOnline";
				}
			}


			if ((schema != null))
			{
				string property = "schema";
				string schemaProperty = XRC.v.S("SchemaProperty");
				if ((!XUG.DB(schemaProperty)))
				{
					property = schemaProperty;
				}

				this.E(property.ToLower(), schema);
			}

		}

		/// <summary>
		/// Maps cachedbtype to a cache database type; unset means 5, the same as "Generic", and an
		/// unrecognized value raises ConnectionException.
		/// </summary>
		private SJ GetCacheDbType()
		{
			string setting = this.properties.c("cachedbtype");
			SJ defaultType = (SJ) 5;
			if ((setting == null || setting.Length <= 0))
			{
				return defaultType;
			}

			if ((XFY.i(setting, "MySQL")))
			{
				return (SJ) 0;

			}

			if ((XFY.i(setting, "SQLServer")))
			{
				return (SJ) 1;

			}

			if ((XFY.i(setting, "Oracle")))
			{
				return (SJ) 3;

			}

			if ((XFY.i(setting, "PostgreSQL")))
			{
				return (SJ) 4;

			}

			if ((XFY.i(setting, "Generic")))
			{
				return (SJ) 5;
			}


			string code = "ConnectionException";
			string message = "The value for Cache DB Type was not recognized: [{0}]. Possible values are \'MySQL\', \'SQLServer\', \'Oracle\' and \'Generic\'.";
			throw DY.j(code, message, new object[] { setting });
		}

		/// <summary>
		/// Creates a temporary SQLite database, in memory when the location looked up here is
		/// blank, with primary-key enforcement off.
		/// </summary>
		internal SR jR()
		{
			string location = this.l("");
			try
			{
				if ((location == null || location.Length <= 0))
				{
					location = ":memory:";
				}

				this.C = new SR("Community.CsharpSqlite.SQLiteClient.SqliteConnection", ("data source=file:" + location));
				Se options = new Se();
				// Failures are logged at level 3 and raised as ConnectionException with the error
				// text.
				options.DD(false);
				this.C.K(options);
				this.C.Q();
			}
			catch (Exception ex)
			{
				string message = ("Temp database creation failed. Error: " + XUG.Wx(ex));
				this.ag(message, 3);
				string code = "ConnectionException";
				string template = "Temp database creation failed. Error: {0}";
				throw DY.j(code, template, new object[] { XUG.Wx(ex) });
			}

			this.ag("Temp database created successfully.", 3);
			SR result = this.C;
			return result;
		}

		/// <summary>
		/// Builds the function table with SCOPE_IDENTITY and calls c() on it when
		/// supportenhancedsql is true.
		/// </summary>
		private void InitializeFunctions()
		{
			this.axw = new Rp(this);
			this.axw.f("SCOPE_IDENTITY", new RJ(this));
			if ((this.jc()))
			{
				this.axw.c();
			}
		}

		/// <summary>
		/// Disconnects from QuickBooksOnline and releases all resources.
		/// </summary>
		public void jS()
		{
			// Drops the script store, releases resources through ji and marks the connection
			// closed.
			try
			{
				this.scriptStore = null;
				this.ji();
				this.isOpen = false;
			}
			finally
			{
				// Unregistering from DK sits in finally, so it happens even when releasing
				// resources throws.
				DK.u().w(this.axz);
			}
		}

		/// <summary>
		/// Closes the connection to QuickBooksOnline.
		/// </summary>
		public void jg()
		{
			// The disconnect script and jS run only when the connection is open; any failure is
			// logged at level 0 and thrown again.
			try
			{
				if ((this.isOpen))
				{
					this.RunDisconnectScript();
					this.jS();
				}
			}
			catch (Exception ex)
			{
				this.ag("Failed to close QuickBooksOnline connection. " + XUG.Wx(ex), 0);
				throw ex;
			}

			this.ag("Closed QuickBooksOnline connection.", 1);
			// The file logger is released and its id cleared, so later ag calls write only to the
			// log sink.
			XbA.Q(this.logId);
			this.logId = null;
		}

		/// <summary>
		/// Releases held resources and then replaces the property bag with an empty one, dropping
		/// every setting including the connection id.
		/// </summary>
		protected internal virtual void ji()
		{
			this.jW();
			if ((this.L != null))
			{
				this.L.T();
			}

			this.properties = new XFF<string, string>();
		}

		/// <summary>
		/// Releases in order the active result, s, the cache object, J and the temporary database;
		/// only a temporary-database failure is logged at level 3 and thrown.
		/// </summary>
		protected internal void jW()
		{
			if ((this.activeResult != null))
			{
				this.activeResult.eB();
				this.activeResult = null;
			}

			if ((this.s != null))
			{
				this.s.T();
			}

			if ((this.awl != null))
			{
				this.awl.c();
			}

			if ((this.J != null))
			{
				this.J.j();
			}

			if ((this.C != null))
			{
				try
				{
					this.C.T();
				}
				catch (Exception ex)
				{
					string message = "Temp database failed to close. Error: " + XUG.Wx(ex);
					ag(message, 3);
					string template = "Temp database creation failed. Error: {0}";
					throw new Exception(DY.E(template, new object[] { XUG.Wx(ex) }));
				}

				ag("Temp database closed successfully.", 3);
			}

		}

		/// <summary>
		/// Records the active result that jW closes on release.
		/// </summary>
		public void QR(He result)
		{
			this.activeResult = result;
		}

		/// <summary>
		/// Returns the last stored results when a table name was stored and the results are
		/// non-empty; otherwise an empty list.
		/// </summary>
		public XFU<XCW> QG(string tableName)
		{
			if ((!XUG.DB(this.axb) && (this.lastResults != null && this.lastResults.X() > 0)))
			{
				// The table name only gates the level-5 summary of the last row, written when
				// verbosity is at least 5 and a log file is set; the results are returned either
				// way.
				if ((tableName == null || tableName.Equals("") || XFY.i(tableName, this.axb)))
				{
					if ((this.dB() >= 5 && !XUG.DB(this.c())))
					{
						try
						{
							string summary = "";
							XCW lastRow = this.lastResults.v(this.lastResults.X() - 1);
							string[] names = lastRow.Ls();
							for (int index = 0; (index < names.Length); index++)
							{
								if ((summary.Length > 0))
								{
									summary += " ; ";
								}

								summary = summary + names[index] + " : " + lastRow.et(names[index], 0);
							}

							this.ag(("[LastResults] " + summary + "\u000d\u000a"), 5);
						}
						catch (XeW)
						{
						}
					}
				}

				XFU<XCW> results = this.lastResults;
				return results;
			}


			return new XFU<XCW>();
		}

		public XFU<XCW> ja()
		{
			XFU<XCW> results = this.lastResults;
			return results;
		}

		/// <summary>
		/// Stores results and their table name for later QG and ja calls.
		/// </summary>
		public void Ir(string tableName, XFU<XCW> results)
		{
			this.axb = tableName;
			this.lastResults = results;
		}

		/// <summary>
		/// Fetches the next page of a result and moves the result on to the page after it, or null
		/// when paging ended.
		/// </summary>
		public XFU<XCW> Qf(He result)
		{
			XFU<XCW> rows = new XFU<XCW>();
			if ((result.t == null))
			{
				return rows;
			}

			rows = this.Qk(result.t);
			result.t = this.awr;

			return rows;
		}

		/// <summary>
		/// Fetches one page: the page becomes current and its command becomes axc before the script
		/// runs in mode 2.
		/// </summary>
		public XFU<XCW> Qk(RZ page)
		{
			XFU<XCW> empty = new XFU<XCW>();
			if ((page == null))
			{
				return empty;
			}

			this.awr = page;
			this.axc = this.awr.G;
			XOW log = new XOW();
			XFU<XCW> rows = null;
			try
			{
				int method = 0;
				// Method 4, GETDELETED, is used when the command's query reports b().
				if (((this.awr.G != null) && (this.awr.G.y() != null) && this.awr.G.y().b() != null))
				{
					method = 4;
				}

				rows = this.S(this.awr.d, this.awr.v, method, (HY) 2);
				// A non-empty page records the next page from its last row; an empty page clears
				// paging through dh.
				if ((rows.X() > 0))
				{
					XCW lastRow = rows.v(rows.X() - 1);
					this.O(lastRow, this.awr.v, this.awr.d, this.awr.G);
				}

				else
				{
					this.dh();
				}
			}
			catch (Exception ex)
			{
				log.CB("Error: " + XUG.Wx(ex));
				this.ag(log.ToString(), 0);
				throw ex;
			}

			// Iv requires axc, which was set from the page above.
			this.Iv(0, rows.X());
			return rows;
		}

		internal He IQ(MD query, XFU<HK> parameters)
		{
			He result = this.queryPlanner.j(query, parameters);
			return result;
		}

		/// <summary>
		/// Prepares the design-time metadata cache file cache.db in the folder from HN.c, creating
		/// the folder when missing.
		/// </summary>
		internal void jF()
		{
			string folder = HN.c();
			System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(folder);
			if ((!directory.Exists))
			{
				try
				{
					directory.Create();
				}
				catch (Exception ex)
				{
					string code = "CacheException";
					string message = "The metadata used for additional design-time integration could not be loaded.";
					throw DY.j(code, message, new object[] { ex.Message });
				}
			}

			string cachePath = System.IO.Path.Combine(folder, "cache.db");
			System.IO.FileInfo cacheFile = new System.IO.FileInfo(cachePath);
			// A file last accessed more than 30 minutes ago is deleted after the open cache object
			// is closed, so stale metadata is rebuilt.
			if ((cacheFile.Exists && System.DateTime.Now.Subtract(cacheFile.LastAccessTime).TotalMinutes > 30))
			{
				if ((this.awm != null))
				{
					this.awm.T();
					this.awm = null;
				}

				try
				{
					cacheFile.Delete();
				}
				catch (Exception ex)
				{
					string code = "CacheException";
					string message = "The metadata used for additional design-time integration could not be loaded.";
					throw DY.j(code, message, new object[] { ex.Message });
				}
			}


			if ((this.awm == null))
			{
				// A cache object is created only when none is held, and the file's access time is
				// reset so it counts as fresh for the next 30 minutes.
				this.awm = new SR(SC.T.o(), ("data source=file:" + cachePath));
			}

			cacheFile = new System.IO.FileInfo(cachePath);
			if ((cacheFile.Exists))
			{
				cacheFile.LastAccessTime = System.DateTime.Now;
			}

		}

		/// <summary>
		/// Fills the design-time cache with every table's and view's columns and every procedure's
		/// parameters, only when the cache exists and l() is false.
		/// </summary>
		internal void jx()
		{
			// Names are collected first and columns fetched afterwards, so each table or view gets
			// one column query.
			if ((this.awm != null && !this.awm.l()))
			{
				this.awm.N();
				XFU<string> tableNames = new XFU<string>();
				XFU<XCW> tables = this.Qc(null);
				foreach (XCW table in tables)
				{
					tableNames.Add(RR.Q(table));
				}

				foreach (string tableName in tableNames)
				{
					XFU<XCW> columns = this.u(tableName);
					this.awm.N(tableName, false, columns);
				}

				XFU<string> viewNames = new XFU<string>();
				XFU<XCW> views = this.Qp(null);
				foreach (XCW view in views)
				{
					viewNames.Add(RR.Q(view));
				}

				foreach (string viewName in viewNames)
				{
					XFU<XCW> columns = this.u(viewName);
					this.awm.N(viewName, true, columns);
				}

				XFU<XCW> procedures = this.dU();
				foreach (XCW procedure in procedures)
				{
					string procedureName = procedure.LP("TableName");
					XFU<XCW> parameters = this.QZ(procedureName);
					this.awm.E(procedureName, parameters);
				}

			}

		}

		public bool jo()
		{
			bool flag = this.statusFlag;
			return flag;
		}

		/// <summary>
		/// Lists procedures from the procedure scripts plus the rows of sys_spss.rsd, filtered by
		/// name; a blank name returns all.
		/// </summary>
		public XFU<XCW> Qh(string procedureName)
		{
			XFU<XCW> procedures = new XFU<XCW>();
			// Script-based procedures come first and the system script's rows are appended to
			// them.
			XFU<XCW> scripts = this.QY((HD) 0);
			XFA parameters = new XFA();
			string scriptName = "sys_sps.rsd";
			string cacheTable = "sys_views";
			if ((XUG.DP(XUG.b(this.K(), scriptName)) || this.@do().p(scriptName)))
			{
				string scriptPath = XUG.b(this.K(), scriptName);
				XFU<XCW> listed = null;
				Sv cache = null;
				try
				{
					if ((this.dQ()))
					{
						cache = this.OpenCacheConnection(this.nK(), this.nc());

						try
						{
							// Cached rows are read and stored under the cache table name
							// sys_views.
							listed = this.LoadCachedRows(cache, cacheTable, procedureName);
						}
						catch (Exception)
						{
							listed = null;
						}
					}

					if ((listed == null || listed.X() < 1))
					{
						vb compiled = null;
						if ((XRC.V != null && XRC.V.ContainsKey(scriptPath)))
						{
							compiled = ((vb) XTH.H(XRC.V.c(scriptPath)));
						}

						if ((compiled == null))
						{
							listed = this.S(scriptPath, parameters, 0, (HY) 1);

						}

						else
						{
							listed = this.A(compiled, parameters, 0, (HY) 1);
						}

						if ((this.dQ()))
						{
							try
							{
								this.StoreRows(cache, cacheTable, listed);
							}
							catch (Exception)
							{
							}
						}
					}
					if ((listed != null))
					{
						scripts.j(listed);
					}
				}
				finally
				{
					this.CloseCacheConnection(cache);
				}
			}


			for (int index = 0; (index < scripts.X()); index++)
			{
				XCW item = scripts.v(index);
				string name = item.LP("TableName");
				if ((name == null))
				{
					name = item.LP("ProcedureName");
				}

				if ((this.S()))
				{
					if ((name != null))
					{
						name = name.ToUpper();
					}
				}

				// The name comes from TableName, or ProcedureName when that is absent, and is
				// compared with XFY.i.
				if ((XUG.DB(procedureName) || XFY.i(procedureName, name)))
				{
					XCW row = RR.m(this.da(), this.dF(), name);
					procedures.Add(row);
				}

			}

			XFU<XCW> result = procedures;
			return result;
		}

		/// <summary>
		/// Builds parameter rows from a procedure's INPUT items, skipping wildcard names; ordinal
		/// only counts kept parameters.
		/// </summary>
		public XFU<XCW> QZ(string procedureName)
		{
			XFU<XCW> parameters = new XFU<XCW>();
			XFU<XCW> items = null;
			items = this.ms(procedureName);
			int ordinal = 0;
			for (int index = 0; (index < items.X()); index++)
			{
				XCW item = items.v(index);
				string type = item.LP("info:type");
				if ((type == null))
				{
					continue;
				}

				if (!(XFY.i(type, "INPUT")))
				{
					continue;
				}

				string name = item.LP("info:name");
				if ((name != null && name.Contains("*")))
				{
					continue;
				}

				// Items without info:name fall back to ParameterName, which ms copies from the
				// system script rows.
				if ((name == null))
				{
					name = item.LP("ParameterName");
				}

				string dataType = item.LP("xs:type");
				if ((name != null))
				{
					if ((this.S()))
					{
						name = name.ToUpper();

						if ((procedureName != null))
						{
							procedureName = procedureName.ToUpper();
						}
					}

					XCW parameter = YA.f();
					// Ids take the form "[Proc][@Name]", e.g. procedure "GetInvoice" with input
					// "Id" gives Id "[GetInvoice][@Id]" and ParameterName "@Id"; a missing type
					// becomes "string".
					parameter.en("Id", "[" + procedureName + "][@" + name + "]");
					parameter.en("ProcedureName", procedureName);
					parameter.en("ParameterName", "@" + name);
					parameter.en("DataType", ((dataType == null || dataType.Equals("")) ? "string" : dataType));
					parameter.en("SystemDataType", ((dataType == null || dataType.Equals("")) ? "string" : dataType));
					parameter.en("Description", item.LP("info:description"));
					parameter.en("Direction", "IN");
					parameter.en("Ordinal", "" + (ordinal++));
					parameter.en("Scale", "" + RR.Un(parameter));
					parameters.Add(parameter);
				}

			}

			XFU<XCW> result = parameters;
			return result;
		}

		/// <summary>
		/// Returns raw parameter items of a procedure, from sys_spss.rsd when it exists, otherwise
		/// from the procedure's own script.
		/// </summary>
		public XFU<XCW> ms(string procedureName)
		{
			XFU<XCW> parameters;
			string scriptName = "sys_sps.rsd";
			if ((XUG.DP(XUG.b(this.K(), scriptName)) || this.@do().p(scriptName)))
			{
				XFA input = new XFA();
				// The header row comes from the engine's current output and is put first in the
				// list.
				XCW header = this.aws.p();
				header.en("description", "Stored procedure listing from sys script.");
				string scriptPath = XUG.b(this.K(), scriptName);
				input.v("sp", procedureName);
				vb compiled = null;
				if ((XRC.V != null && XRC.V.ContainsKey(scriptPath)))
				{
					compiled = ((vb) XTH.H(XRC.V.c(scriptPath)));
				}

				if ((compiled == null))
				{
					parameters = this.S(scriptPath, input, 0, (HY) 2);

				}

				else
				{
					parameters = this.A(compiled, input, 0, (HY) 2);
				}

				// The header is inserted before the loop, so it is remapped too; each row's
				// ParameterName, Direction and SystemDataType are copied to info:name, info:type
				// and xs:type for QZ.
				parameters.o(0, header);
				foreach (XCW parameter in parameters)
				{
					parameter.en("info:name", parameter.LP("ParameterName"));
					parameter.en("info:type", parameter.LP("Direction"));
					parameter.en("xs:type", parameter.LP("SystemDataType"));
				}

				XFU<XCW> listed = parameters;
				return listed;

			}

			// Without the system script, a name matching a listed procedure script is run as an
			// .rsb in the script folder, and any other name is treated as a script path.
			XFU<XCW> scripts = this.QY((HD) 0);
			XFU<string> names = new XFU<string>();
			for (int index = 0; (index < scripts.X()); index++)
			{
				XCW script = scripts.v(index);
				string name = script.LP("ParameterName");
				if ((name == null))
				{
					name = script.LP("TableName");
				}

				names.Add(name.ToUpper());
			}

			if ((names.Contains(procedureName.ToUpper())))
			{
				parameters = this.f(procedureName, false);

			}

			else
			{
				parameters = this.X(procedureName);
			}

			XFU<XCW> found = parameters;
			return found;
		}

		/// <summary>
		/// Returns true when the setting read here parses as true, otherwise only when the global
		/// ParseSql setting is false.
		/// </summary>
		public bool jB()
		{
			bool enabled = this.ParseBool(this.l(""));
			bool result;
			bool current = enabled;
			if ((!current))
			{
				enabled = !XRC.v.w("ParseSql", true);
			}

			result = enabled;
			return result;
		}

		public bool jY()
		{
			string setting = this.l("NormalizeQuery");
			if ((setting == null || setting.Length <= 0))
			{
				return false;
			}

			return this.ParseBool(setting);
		}

		/// <summary>
		/// A blank culture or "invariant" in any case gives the invariant culture; other names go
		/// to CultureInfo.GetCultureInfo, which throws CultureNotFoundException for unknown names.
		/// </summary>
		public CultureInfo jK()
		{
			string culture = this.l("culture");
			CultureInfo invariant = CultureInfo.InvariantCulture;
			if ((string.IsNullOrEmpty(culture) || culture.ToLowerInvariant().Equals("invariant")))
			{
				return invariant;
			}

			return CultureInfo.GetCultureInfo(culture);
		}

		public bool jU()
		{
			bool autoCache = this.ParseBool(this.l("AutoCache"));
			return autoCache;
		}

		public bool jc()
		{
			try
			{
				return this.w("supportenhancedsql", false);
			}
			catch (Exception)
			{
				return false;
			}
		}

		public string jm()
		{
			string location = this.l("preloaddatalocation");
			return location;
		}

		public bool jl()
		{
			bool open = this.isOpen;
			return open;
		}

		/// <summary>
		/// Writes a message to the file logger and the log sink; any exception is swallowed so
		/// logging never breaks the caller.
		/// </summary>
		public void ag(string message, int level)
		{
			try
			{
				// The file logger gets every level with a "[Connection: id]" prefix; its own
				// verbosity was set when InitializeLogging created it.
				if ((this.logId != null))
				{
					XbA logger = XbA.f(this.logId);
					int logLevel = level;
					string format = "[Connection: {0}]\t{1}";
					string[] values = new string[2];
					values[0] = this.GetUserConnectionId();
					values[1] = message;
					logger.c(logLevel, format, values);
				}

				if ((this.logSink != null))
				{
					// The sink drops messages above the current verbosity; level -1 always passes.
					if ((level != -1 && level > this.dB()))
					{
						return;
					}

					this.logSink.O(message);
				}

			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Creates the file logger from the logfile setting; with no file but a listener,
		/// "&lt;catalog&gt;.&lt;schema&gt;.LogSink.log" is used.
		/// </summary>
		private void InitializeLogging()
		{
			try
			{
				string logFile = this.GetLogFilePath();
				// This runs in jQ before InitializeCatalog and InitializeSchema, so the catalog
				// and schema in the fallback name may still be blank.
				if ((XUG.DB(logFile) && this.logListener != null))
				{
					logFile = this.da() + "." + this.dF() + ".LogSink.log";
				}

				if ((logFile != null && (logFile.Length > 0)))
				{
					XbA logger = XbA.m(logFile, this.dB(), this.dY());
					if ((this.logListener != null))
					{
						logger.o(this.logListener);
					}

					this.logId = logger.G();
				}

			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// A relative logfile path is placed under the folder from p().
		/// </summary>
		private string GetLogFilePath()
		{
			string logFile = this.c();
			if ((logFile != null && (logFile.Length > 0)))
			{
				string home = this.p();
				if ((!System.IO.Path.IsPathRooted(logFile)))
				{
					logFile = XUG.b(home, logFile);
				}

			}


			return logFile;
		}

		/// <summary>
		/// Builds the cache object from the provider, the connection string, the database type and
		/// fresh options, with a back-reference to this connection.
		/// </summary>
		internal SR jp()
		{
			SR cache = new SR(this.nK(), this.nc(), this.GetCacheDbType(), this.CreateCacheOptions());
			cache.bdm = this;
			SR result = cache;
			return result;
		}

		/// <summary>
		/// Runs sys_connect in mode 4, so G passes every connection property to it; nothing runs
		/// when the script is absent.
		/// </summary>
		internal void je()
		{
			string scriptName = "sys_connect.rsd";
			if ((XUG.DP(XUG.b(this.K(), scriptName)) || this.@do().p(scriptName)))
			{
				string scriptPath = XUG.b(this.K(), scriptName);
				vb compiled = null;
				if ((XRC.V != null && XRC.V.ContainsKey(scriptPath)))
				{
					compiled = ((vb) XTH.H(XRC.V.c(scriptPath)));
				}

				if ((compiled == null))
				{
					this.S(scriptPath, (XFA) null, 0, (HY) 4);

				}

				else
				{
					this.A(compiled, (XFA) null, 0, (HY) 4);
				}


			}
		}

		private static RN CreateResolver()
		{
			RN resolver = RK.c();
			return resolver;
		}

		/// <summary>
		/// Runs a system script in schema mode (1), preferring a precompiled copy from XRC.V;
		/// returns null when the script exists neither in the folder nor in the store.
		/// </summary>
		private XFU<XCW> RunSysScript(string scriptName, XFA parameters)
		{
			if ((XUG.DP(XUG.b(this.K(), scriptName)) || this.@do().p(scriptName)))
			{
				string scriptPath = XUG.b(this.K(), scriptName);
				vb compiled = null;
				if ((XRC.V != null && XRC.V.ContainsKey(scriptPath)))
				{
					compiled = ((vb) XTH.H(XRC.V.c(scriptPath)));
				}

				if ((compiled == null))
				{
					return this.S(scriptPath, parameters, 0, (HY) 1);
				}


				return this.A(compiled, parameters, 0, (HY) 1);
			}


			return null;
		}

		/// <summary>
		/// Logs a finished page and, once no next page remains, a summary of the whole query.
		/// </summary>
		public void Iv(int mode, int count)
		{
			XOW message = new XOW();
			MD query = this.axc.y();
			// The running total makes the per-page test below work, e.g. pages of 100 and 40 rows
			// give totals 100 and 140.
			this.axl += count;
			// A page line is written when more pages follow or when earlier pages came before,
			// e.g. the 40-row page above since 40 is below 140, but not for a single-page result.
			if ((this.awr != null || count < this.axl))
			{
				message.CB("Page successful: " + count + " results (" + (XAY.p() - this.axk) + " ms) ");
				if ((this.awr != null))
				{
					message.CB("NextPage: [" + this.awr.n + "]. ");
				}

				this.ag(message.ToString(), 2);
				// The builder is emptied so the summary starts fresh.
				message.m(0);
			}

			// The summary reports the total rows only for select queries and times from axj.
			if ((this.awr == null))
			{
				message.CB("Executed query: [" + query.u() + "].");
				if ((mode == 2))
				{
					message.CB(" Mode: [Schema Only].");
				}

				message.CB(" Success: ");
				bool hasSelect = (query.K() != null);
				if ((hasSelect))
				{
					message.CB(this.axl + " results ");
				}

				message.CB("(").CB((XAY.p() - this.axj)).CB(" ms)");
				this.ag(message.ToString(), 1);
			}

		}
	}

}
