/*
 * Builds a ProviderOptions object from request parameters and a connection string, and maps
 * ADO.NET provider names to DatabaseProvider subclasses that supply SQL type names, identifier
 * quoting, paging and merge statements. FromConfig reads the named request values first and then
 * applies comma-separated options from the resolved connection string, so those options override
 * request values. DatabaseProvider keeps one shared prototype per provider name and FromName hands
 * out fresh copies through CreateInstance. Connections are created from the stored provider name,
 * then from any fallback names, and a successful attempt can rewrite providerName. A provider's
 * Quoter is built on first use and cached, so its quote format and paging flags are fixed from
 * then on.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;

namespace QueryEngine
{
	/// <summary>
	/// Mutable bag of import and replication settings; every getter and setter pair reads or writes
	/// one private field whose default is declared at the bottom of the class.
	/// </summary>
	internal class ProviderOptions
	{
		/// <summary>
		/// Tests the bits in flags; bit 1 is set by SetUpperCaseIdentifiers and bit 2 by
		/// SetLowerCaseIdentifiers, so a set bit means the setter was called, not that the value is
		/// true.
		/// </summary>
		public bool HasFlag(int b)
		{
			return (flags & b) != 0;
		}
		public bool GetUpperCaseIdentifiers()
		{
			return upperCaseIdentifiers;
		}
		public void SetUpperCaseIdentifiers(bool b)
		{
			upperCaseIdentifiers = b;
			// Bit 1 is set even when b is false, so HasFlag(1) stays true after
			// SetUpperCaseIdentifiers(false).
			flags |= 1;
		}
		public bool GetLowerCaseIdentifiers()
		{
			return lowerCaseIdentifiers;
		}
		public void SetLowerCaseIdentifiers(bool b)
		{
			lowerCaseIdentifiers = b;
			// Same rule as bit 1: calling the setter with any value marks bit 2.
			flags |= 2;
		}
		public bool GetAlterSchema()
		{
			return alterSchema;
		}
		public void SetAlterSchema(bool b)
		{
			alterSchema = b;
		}
		public bool GetSkipDeleted()
		{
			return skipDeleted;
		}
		public void SetSkipDeleted(bool b)
		{
			skipDeleted = b;
		}
		public bool GetAutoCommit()
		{
			return autoCommit;
		}
		public void SetAutoCommit(bool b)
		{
			autoCommit = b;
		}
		public bool GetAutoTruncateStrings()
		{
			return autoTruncateStrings;
		}
		public void SetAutoTruncateStrings(bool b)
		{
			autoTruncateStrings = b;
		}
		public bool GetWithTruncate()
		{
			return withTruncate;
		}
		public void SetWithTruncate(bool b)
		{
			withTruncate = b;
		}
		public void SetDropExisting(bool b)
		{
			dropExisting = b;
		}
		public bool GetDropExisting()
		{
			return dropExisting;
		}
		public void SetColumnNameIncludeVowels(bool b)
		{
			columnNameIncludeVowels = b;
		}
		public bool GetColumnNameIncludeVowels()
		{
			return columnNameIncludeVowels;
		}
		public void SetColumnNameMaxSize(int b)
		{
			columnNameMaxSize = b;
		}
		public int GetColumnNameMaxSize()
		{
			return columnNameMaxSize;
		}
		public void SetBatchSize(int b)
		{
			batchSize = b;
		}
		public int GetBatchSize()
		{
			return batchSize;
		}
		public void SetTransactionSize(int b)
		{
			transactionSize = b;
		}
		public int GetTransactionSize()
		{
			return transactionSize;
		}
		public bool GetReplaceInvalidDatesWithNull()
		{
			return replaceInvalidDatesWithNull;
		}
		public void SetReplaceInvalidDatesWithNull(bool b)
		{
			replaceInvalidDatesWithNull = b;
		}
		public bool GetEnforcePrimaryKeys()
		{
			return enforcePrimaryKeys;
		}
		public void SetEnforcePrimaryKeys(bool b)
		{
			enforcePrimaryKeys = b;
		}
		public void SetContinueOnError(bool b)
		{
			continueOnError = b;
		}
		public int GetReplicateInterval()
		{
			return replicateInterval;
		}
		public void SetReplicateInterval(int b)
		{
			replicateInterval = b;
		}
		public void SetReplicateIntervalUnit(string b)
		{
			replicateIntervalUnit = b;
		}
		public string GetReplicateIntervalUnit()
		{
			return replicateIntervalUnit;
		}
		public bool GetContinueOnError()
		{
			return continueOnError;
		}
		public void SetUseTempTable(bool b)
		{
			useTempTable = b;
		}
		public bool GetUseTempTable()
		{
			return useTempTable;
		}
		public int GetTransactionRowCount()
		{
			return transactionRowCount;
		}
		public void SetTransactionRowCount(int b)
		{
			transactionRowCount = b;
		}
		public int GetCommandTimeout()
		{
			return commandTimeout;
		}
		public void SetCommandTimeout(int b)
		{
			commandTimeout = b;
		}
		/// <summary>
		/// Precedence is defaults, then request parameters in d, then tokens in the connection
		/// string; later steps overwrite earlier ones, and d may be null, in which case only the
		/// connection string counts.
		/// </summary>
		public static ProviderOptions FromConfig(string b, IRequestParameters d)
		{
			ProviderOptions m = new ProviderOptions();
			// An explicit string b wins; the request's ConnectionString value is used only when b
			// is null.
			if (b == null && d != null)
			{
				b = d.GetText("ConnectionString");
			}
			string r;
			// Runs even when d is null; a null b reaches ResolveConnectionString, which then
			// returns null and the token loop is skipped.
			r = ResolveConnectionString(b);
			if (d != null)
			{
				string t;
				string aa;
				// The newer key name is tried first; the older alias TruncateTableData is read
				// only when WithTruncate is absent, and DropTable is the alias for DropExisting in
				// the next line.
				t = d.GetText("WithTruncate") != null ? d.GetText("WithTruncate") : d.GetText("TruncateTableData");
				aa = d.GetText("DropExisting") != null ? d.GetText("DropExisting") : d.GetText("DropTable");
				// Each call passes the current value (the field default) as the second argument,
				// so a missing key is expected to leave the default in place.
				m.SetContinueOnError(MetadataHelper.B(d.GetText("ContinueOnError"), m.GetContinueOnError()));
				m.SetAutoTruncateStrings(MetadataHelper.B(d.GetText("AutoTruncateStrings"), m.GetAutoTruncateStrings()));
				m.SetAutoCommit(MetadataHelper.B(d.GetText("AutoCommit"), m.GetAutoCommit()));
				m.SetDropExisting(MetadataHelper.B(aa, m.GetDropExisting()));
				m.SetSkipDeleted(MetadataHelper.B(d.GetText("SkipDeleted"), m.GetSkipDeleted()));
				m.SetColumnNameIncludeVowels(MetadataHelper.B(d.GetText("ColumnNameIncludeVowels"), m.GetColumnNameIncludeVowels()));
				m.SetColumnNameMaxSize(MetadataHelper.s(d.GetText("ColumnNameMaxSize"), m.GetColumnNameMaxSize()));
				m.SetWithTruncate(MetadataHelper.B(t, m.GetWithTruncate()));
				m.SetUpperCaseIdentifiers(MetadataHelper.B(d.GetText("StoresUpperCaseIdentifiers"), m.GetUpperCaseIdentifiers()));
				m.SetLowerCaseIdentifiers(MetadataHelper.B(d.GetText("StoresLowerCaseIdentifiers"), m.GetLowerCaseIdentifiers()));
				// Reads the field directly instead of the getter; the default passed is the same
				// value, true.
				m.SetEnforcePrimaryKeys(MetadataHelper.B(d.GetText("EnforcePrimaryKeys"), m.enforcePrimaryKeys));
				m.SetReplaceInvalidDatesWithNull(MetadataHelper.B(d.GetText("ReplaceInvalidDatesWithNull"), m.GetReplaceInvalidDatesWithNull()));
				m.SetCommandTimeout(MetadataHelper.s(d.GetText("CommandTimeout"), m.GetCommandTimeout()));
				// The TransactionSize key feeds both transactionRowCount and transactionSize, so
				// the two stay equal whenever the key is present.
				m.SetTransactionRowCount(MetadataHelper.s(d.GetText("TransactionSize"), m.GetTransactionRowCount()));
				m.SetTransactionSize(MetadataHelper.s(d.GetText("TransactionSize"), m.GetTransactionSize()));
				m.SetBatchSize(MetadataHelper.s(d.GetText("BatchSize"), m.GetBatchSize()));
				m.SetAlterSchema(MetadataHelper.B(d.GetText("AlterSchema"), m.GetAlterSchema()));
				m.SetUseTempTable(MetadataHelper.B(d.GetText("UseTempTable"), m.GetUseTempTable()));
				m.SetReplicateInterval(MetadataHelper.s(d.GetText("ReplicateInterval"), m.GetReplicateInterval()));
				m.SetReplicateIntervalUnit(MetadataHelper.j(d.GetText("ReplicateIntervalUnit"), m.GetReplicateIntervalUnit()));
			}
			// The token loop only runs for a non-null, non-empty resolved string; the Equals and
			// Length checks test the same condition.
			if (r != null && !r.Equals("") && r.Length > 0)
			{
				// Whitespace is handled by MetadataHelper.i with the pattern \s+ and an empty
				// replacement before the string is passed to StringUtil2.T with a comma separator.
				r = MetadataHelper.i(r, "\\s+", "");
				string[] ac = StringUtil2.T(r, ",");
				foreach (string af in ac)
				{
					// The token is lower-cased once, and the StartsWith checks below lower-case
					// their literals to match, so "BatchSize=500" and "batchsize=500" behave the
					// same.
					string ai = af.ToLower();
					if (StringUtil2.n(ai, "AutoCommit"))
					{
						m.SetAutoCommit(true);
					}
					else if (StringUtil2.n(ai, "AutoTruncateStrings"))
					{
						m.SetAutoTruncateStrings(true);
					}
					else if (ai.StartsWith("AlterSchema".ToLower()))
					{
						// AlterSchema takes a value: a bare "alterschema" token means true, while
						// "alterschema=false" goes through ParseBoolOption.
						m.SetAlterSchema(ParseBoolOption(ai));
					}
					else if (StringUtil2.n(ai, "DropTable") || StringUtil2.n(ai, "DropExisting"))
					{
						m.SetDropExisting(true);
					}
					else if (StringUtil2.n(ai, "SkipDeleted"))
					{
						m.SetSkipDeleted(true);
					}
					else if (StringUtil2.n(ai, "WithTruncate") || StringUtil2.n(ai, "TruncateTableData"))
					{
						m.SetWithTruncate(true);
					}
					else if (StringUtil2.n(ai, "DropExisting"))
					{
						m.SetDropExisting(true);
					}
					else if (StringUtil2.n(ai, "EnforcePrimaryKeys"))
					{
						m.SetEnforcePrimaryKeys(true);
					}
					else if (ai.StartsWith("BatchSize".ToLower()))
					{
						// For "batchsize=500" the value after "=" goes through ParseIntOption; a
						// zero or unparsable value becomes -1 rather than keeping the default of
						// 100.
						m.SetBatchSize(ParseIntOption(ai));
					}
					else if (ai.StartsWith("ColumnNameMaxSize".ToLower()))
					{
						m.SetColumnNameMaxSize(ParseIntOption(ai));
					}
					else if (ai.StartsWith("TransactionSize".ToLower()))
					{
						// Unlike the request parameter path, this token sets only transactionSize
						// and leaves transactionRowCount unchanged.
						m.SetTransactionSize(ParseIntOption(ai));
					}
					else if (ai.StartsWith("ColumnNameIncludeVowels".ToLower()))
					{
						m.SetColumnNameIncludeVowels(ParseBoolOption(ai));
					}
					else if (ai.StartsWith("CommandTimeout".ToLower()))
					{
						m.SetCommandTimeout(ParseIntOption(ai));
					}
					else if (StringUtil2.n(ai, "ReplaceInvalidDatesWithNull"))
					{
						m.SetReplaceInvalidDatesWithNull(true);
					}
					else if (StringUtil2.n(ai, "StoresUpperCaseIdentifiers"))
					{
						m.SetUpperCaseIdentifiers(true);
					}
					else if (StringUtil2.n(ai, "StoresLowerCaseIdentifiers"))
					{
						m.SetLowerCaseIdentifiers(true);
					}
					else if (StringUtil2.n(ai, "ContinueOnError"))
					{
						m.SetContinueOnError(true);
					}
					else if (ai.StartsWith("ReplicateInterval=".ToLower()))
					{
						// The literal includes "=", so "replicateintervalunit=weeks" does not
						// match here and falls through to the unit branch below.
						m.SetReplicateInterval(ParseIntOption(ai));
					}
					else if (ai.StartsWith("ReplicateIntervalUnit".ToLower()))
					{
						// A bare "replicateintervalunit" token with no value sets the unit to an
						// empty string.
						m.SetReplicateIntervalUnit(ParseStringOption(ai));
					}
					else if (ai.StartsWith("temp") || ai.StartsWith("temporary") || ai.StartsWith("UseTempTable".ToLower()))
					{
						// Matches any token beginning with "temp", so "temp", "temporary" and
						// "usetemptable=false" all land here and go through ParseBoolOption.
						m.SetUseTempTable(ParseBoolOption(ai));
					}
				}
			}
			return m;
		}
		/// <summary>
		/// Returns -1 as the "not set" marker for a MetadataException and for a parsed zero; the
		/// caller's setter receives that -1 as given.
		/// </summary>
		private static int ParseIntOption(string b)
		{
			string[] d = StringUtil2.T(b, "=");
			int m = -1;
			try
			{
				m = MetadataHelper.HO(d[1]);
			}
			catch (MetadataException)
			{
				m = -1;
			}
			// Zero is folded into -1, so "commandtimeout=0" stores -1, not 0.
			if (m == 0)
			{
				m = -1;
			}
			return m;
		}
		/// <summary>
		/// A flag token without a value counts as true; with a value, a MetadataException yields
		/// false rather than the field default.
		/// </summary>
		private static bool ParseBoolOption(string b)
		{
			string[] d = StringUtil2.T(b, "=");
			// A single element from StringUtil2.T means no value part, as in "temp", which turns
			// the option on.
			if (d.Length == 1)
			{
				return true;
			}
			bool m;
			try
			{
				m = MetadataHelper.B(d[1], false);
			}
			catch (MetadataException)
			{
				m = false;
			}
			return m;
		}
		/// <summary>
		/// Returns the text after the separator, or an empty string when there is none.
		/// </summary>
		private static string ParseStringOption(string b)
		{
			string[] d = StringUtil2.T(b, "=");
			string m = "";
			if (d.Length != 1)
			{
				m = d[1];
			}
			return m;
		}
		/// <summary>
		/// Looks for a "cacheoptions" entry in the parsed connection string and, if the string has
		/// an "other" entry, in that nested string as well; any exception is swallowed and the
		/// input itself is returned when nothing was found.
		/// </summary>
		public static string ResolveConnectionString(string b)
		{
			string d = null;
			try
			{
				if (b != null)
				{
					ColumnOptions m = IntParser.x(b);
					if (m.ContainsKey("cacheoptions"))
					{
						d = (string)m.a("cacheoptions");
					}
					// Checked after the top-level key, so a nested cacheoptions value overrides
					// the outer one when both exist.
					if (m.ContainsKey("other"))
					{
						ColumnOptions r = IntParser.x((string)m.a("other"));
						if (r.ContainsKey("cacheoptions"))
						{
							d = (string)r.a("cacheoptions");
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				// Runs whether or not parsing threw, so a null b gives null and an unparsable b is
				// returned unchanged.
				if (d == null)
				{
					d = b;
				}
			}
		    return d;
		}
		/// <summary>
		/// Defaults used whenever neither the request nor the connection string supplies a value.
		/// </summary>
		private bool upperCaseIdentifiers = false;
		private bool lowerCaseIdentifiers = false;
		private bool enforcePrimaryKeys = true;
		private bool replaceInvalidDatesWithNull = false;
		private bool autoCommit = false;
		private bool skipDeleted = false;
		private bool autoTruncateStrings = false;
		private bool alterSchema = true;
		private bool withTruncate = false;
		private bool dropExisting = false;
		private bool columnNameIncludeVowels = true;
		private bool continueOnError = false;
		private bool useTempTable = true;
		/// <summary>
		/// -1 here means no limit was given; ParseIntOption uses the same marker.
		/// </summary>
		private int columnNameMaxSize = -1;
		private int batchSize = 100;
		private int transactionSize = 50000;
		private int transactionRowCount = 0;
		private int commandTimeout = 300;
		private int replicateInterval = 180;
		private string replicateIntervalUnit = "days";
		/// <summary>
		/// Bit field written only by the two identifier-case setters and read by HasFlag.
		/// </summary>
		private int flags = 0;
	}
	/// <summary>
	/// Base for per-database dialects: subclasses supply type names, paging support and
	/// CreateInstance, and inherit connection creation, decimal sizing, quoting and the cached
	/// Quoter.
	/// </summary>
	internal abstract class DatabaseProvider
	{
		/// <summary>
		/// Keys are provider invariant names in upper case; values are prototypes used only to call
		/// CreateInstance.
		/// </summary>
		private static TypedHashtable<string, DatabaseProvider> providersByName;
		internal static SqlServerProvider sqlServerProvider;
		internal static SqliteCSharpProvider sqliteCSharpProvider;
		internal static SqliteProvider sqliteProvider;
		internal static MySqlProvider mySqlProvider;
		internal static CDataMySqlProvider vendorMySqlProvider;
		internal static OracleDataAccessProvider oracleDataAccessProvider;
		internal static OracleClientProvider oracleClientProvider;
		internal static SqlServerDialect aceProvider;
		internal static MySqlDialect npgsqlProvider;
		internal static Db2Provider db2Provider;
		private static JetProvider jetProvider;
		private Quoter quoter;
		private string providerName;
		public abstract string GetDefaultProviderName();
		public abstract string GetTinyIntTypeName();
		public abstract string GetBitTypeName();
		public abstract string GetIntTypeName();
		public abstract string GetBigIntTypeName();
		public abstract string GetFloatTypeName();
		protected internal abstract int GetMaxPrecision();
		public abstract string GetTimeTypeName();
		public abstract string GetDateTimeTypeName();
		public abstract string GetMaxTextTypeName();
		public abstract string GetVarCharTypeName(int p0);
		public abstract bool SupportsLimit();
		public abstract bool SupportsTop();
		public abstract bool SupportsOffset();
		public abstract string GetRenameSql(string p0, string p1);
		protected internal abstract DatabaseProvider CreateInstance();
		/// <summary>
		/// Registers one prototype per provider name; the names are upper-cased here and FromName
		/// upper-cases its argument, so lookups ignore case.
		/// </summary>
		static DatabaseProvider()
		{
			providersByName = new TypedHashtable<string, DatabaseProvider>();
			sqlServerProvider = new SqlServerProvider();
			sqliteCSharpProvider = new SqliteCSharpProvider();
			sqliteProvider = new SqliteProvider();
			mySqlProvider = new MySqlProvider();
			vendorMySqlProvider = new CDataMySqlProvider();
			oracleDataAccessProvider = new OracleDataAccessProvider();
			oracleClientProvider = new OracleClientProvider();
			aceProvider = new SqlServerDialect();
			npgsqlProvider = new MySqlDialect();
			db2Provider = new Db2Provider();
			jetProvider = new JetProvider();
			providersByName.Set("System.Data.SqlClient".ToUpper(), sqlServerProvider);
			providersByName.Set("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToUpper(), sqliteCSharpProvider);
			providersByName.Set("System.Data.SQLite".ToUpper(), sqliteProvider);
			providersByName.Set("MySql.Data.MySqlClient".ToUpper(), mySqlProvider);
			providersByName.Set("System.Data.CData.MySQL".ToUpper(), vendorMySqlProvider);
			providersByName.Set("Oracle.DataAccess.Client".ToUpper(), oracleDataAccessProvider);
			providersByName.Set("System.Data.OracleClient".ToUpper(), oracleClientProvider);
			providersByName.Set("Microsoft.ACE.OLEDB.12.0".ToUpper(), aceProvider);
			providersByName.Set("Microsoft.Jet.OLEDB.4.0".ToUpper(), jetProvider);
			providersByName.Set("Npgsql".ToUpper(), npgsqlProvider);
			providersByName.Set("IBM.Data.DB2".ToUpper(), db2Provider);
		}
		/// <summary>
		/// Creates a connection for the current provider (or a fallback) and assigns a as its
		/// connection string; when nothing could be created it throws a ConnectionException that
		/// includes the provider name and the last error text.
		/// </summary>
		public virtual DbConnection CreateConnection2(string a)
		{
			string b;
			DbConnection c = CreateConnection(out b);
			if (c == null)
			{
				throw ErrorFactory.w("ConnectionException", "Unable to establish a connection using provider [{0}]. Details: {1}", new object[]
				{
					GetProviderName(),
					b
				});
			}
			// The connection string is set only after a connection object exists, so a bad string
			// surfaces from the driver, not from provider lookup.
			c.ConnectionString = a;
			return c;
		}
		/// <summary>
		/// Falls back to the subclass default when no name was set; with fallback names configured
		/// it also probes a connection, because a successful fallback replaces providerName before
		/// it is returned.
		/// </summary>
		public string GetProviderName()
		{
			if (providerName == null || providerName.Length <= 0)
			{
				providerName = this.GetDefaultProviderName();
			}
			// fallbackProviders starts as an empty array, so this probe is skipped unless that
			// array holds names.
			if (fallbackProviders.Length > 0)
			{
				DbConnection c = this.CreateDefaultConnection();
				if (c != null)
				{
					c.Dispose();
				}
			}
			return providerName;
		}
		public void SetProviderName(string a)
		{
			providerName = a;
		}
		private DbConnection CreateDefaultConnection()
		{
			string a;
			DbConnection b = CreateConnection(out a);
			return b;
		}
		/// <summary>
		/// Tries providerName first and then each fallback name in order, stopping at the first
		/// connection created; the out message comes only from the first attempt.
		/// </summary>
		private DbConnection CreateConnection(out string a)
		{
			a = "";
			if (string.IsNullOrEmpty(providerName))
			{
				providerName = this.GetDefaultProviderName();
			}
			// CreateConnectionFromName may overwrite providerName with the name that worked.
			DbConnection b = this.CreateConnectionFromName(providerName, out a);
			if (b == null && fallbackProviders.Length > 0)
			{
				string[] c = fallbackProviders;
				for (int d = 0; d < c.Length; d++)
				{
					string e = c[d];
					b = CreateConnectionForName(e);
					if (b != null)
					{
						break;
					}
				}
			}
			return b;
		}
		private DbConnection CreateConnectionForName(string a)
		{
			string b;
			DbConnection c = this.CreateConnectionFromName(a, out b);
			return c;
		}
		/// <summary>
		/// Three routes: an empty name fails with a message, a name containing a comma is treated
		/// as "TypeName, AssemblyName", and anything else goes to DbProviderFactories after a
		/// special case.
		/// </summary>
		private DbConnection CreateConnectionFromName(string a, out string b)
		{
			if (string.IsNullOrEmpty(a))
			{
				b = "The cache provider cannot be empty.";
				return null;
			}
			b = "";
			// Any comma sends the name down the assembly route, where b stays empty even on
			// failure.
			if (a.IndexOf(',') > -1)
			{
				return CreateConnectionFromAssembly(a);
			}
			DbConnection dbConnection = null;
			// Case-insensitive match on this one name creates the connection from a fixed
			// assembly-qualified type instead of a registered factory.
			if (string.Compare(a, "Community.CsharpSqlite.SQLiteClient.SqliteConnection", true) == 0)
			{
				dbConnection = (DbConnection)Activator.CreateInstance(System.Type.GetType("QueryEngine.hhM, SelneVio.Bing, Version=16.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf"));
				providerName = a;
			}
			// Reached when the special case did not apply; providerName is updated only on
			// success.
			if (dbConnection == null && ((dbConnection = this.CreateConnectionFromFactory(a, out b)) != null))
			{
				providerName = a;
			}
			return dbConnection;
		}
		/// <summary>
		/// For "Foo.Factory, Foo.Data" the type name is "Foo.Factory" and the assembly name is
		/// "Foo.Data"; the type may be a DbProviderFactory or a DbConnection, and every failure
		/// ends in a null result.
		/// </summary>
		private DbConnection CreateConnectionFromAssembly(string a)
		{
			string b = "";
			string aNetFactory = "";
			if (a.IndexOf(',') > -1)
			{
				string[] array = a.Split(new char[]
				{
					','
				}, StringSplitOptions.RemoveEmptyEntries);
				// Only the first two comma parts are used, so version or culture parts after the
				// assembly name are ignored.
				if (array.Length > 1)
				{
					b = array[0].Trim();
					aNetFactory = array[1].Trim();
				}
			}
			DbConnection dbConnection = null;
			if (dbConnection == null && !string.IsNullOrEmpty(aNetFactory))
			{
				try
				{
					Assembly assembly = null;
					try
					{
						// First looks for "<assembly>.dll" in the directory of the executing
						// assembly, as in Foo.Data.dll next to it.
						string aNetFactoryDLL = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), aNetFactory + ".dll");
						AssemblyName name = AssemblyName.GetAssemblyName(aNetFactoryDLL);
						assembly = Assembly.Load(name);
					}
					catch (Exception)
					{
					}

					if (assembly == (Assembly)null)
					{
						try
						{
							// Second attempt by partial name, used only when the file next to the
							// executing assembly could not be loaded.
							assembly = Assembly.LoadWithPartialName(aNetFactory);
						}
						catch (Exception)
						{
						}
					}

					// Removing before adding keeps at most one copy of this instance's handler on
					// the AppDomain event, however many times this path runs.
					AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(OnAssemblyResolve);
					AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
					
					if (assembly != null)
					{
						Type type = assembly.GetType(b);
						if (type != null)
						{
							// Needs a public parameterless constructor; an exception here is
							// swallowed by the outer catch and null is returned.
							object aFactoryInstance = Activator.CreateInstance(type);
							if (aFactoryInstance is DbProviderFactory)
							{
								dbConnection = ((DbProviderFactory)aFactoryInstance).CreateConnection();
								providerName = a;
							}
							else if (aFactoryInstance is DbConnection)
							{
								dbConnection = (DbConnection)aFactoryInstance;
								providerName = a;
							}
						}
					}
				}
				catch (Exception)
				{
				}
			}
			
			return dbConnection;
		}
		
		/// <summary>
		/// Satisfies a resolve request only with an already loaded assembly whose full name matches
		/// exactly; otherwise returns null so normal resolution reports the failure.
		/// </summary>
		private Assembly OnAssemblyResolve(object a, ResolveEventArgs b)
		{
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			for (int i = 0; i < assemblies.Length; i++)
			{
				Assembly assembly = assemblies[i];
				if (assembly.FullName == b.Name)
				{
					return assembly;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Uses the framework's registered factories; an unregistered name throws there, and its
		/// message becomes b while null is returned.
		/// </summary>
		private DbConnection CreateConnectionFromFactory(string a, out string b)
		{
			b = "";
			try
			{
				DbProviderFactory factory = DbProviderFactories.GetFactory(a);
				if (factory != null)
				{
					return factory.CreateConnection();
				}
			}
			catch (Exception ex)
			{
				b = ex.Message;
			}
			return null;
		}
		public virtual string GetQuoteFormat()
		{
			string a = "\"{0}\"";
			return a;
		}
		public virtual object ConvertValue(object a, DbType b)
		{
			object c = a;
			return c;
		}
		public virtual DbType MapDbType(DbType a)
		{
			DbType b = a;
			return b;
		}
		/// <summary>
		/// Clamps precision to 1..GetMaxPrecision() and scale to 0..GetMaxScale(), then caps scale
		/// at precision; with the SQL Server limit of 38, (50, -2) gives "decimal(38, 0)".
		/// </summary>
		public virtual string GetDecimalTypeName(int a, int b)
		{
			if (a < 1)
			{
				a = 1;
			}
			if (a > this.GetMaxPrecision())
			{
				a = this.GetMaxPrecision();
			}
			if (b < 0)
			{
				b = 0;
			}
			if (b > this.GetMaxScale())
			{
				b = this.GetMaxScale();
			}
			// Applied last, so for MySQL (5, 10) first passes the 30 scale limit and then becomes
			// "decimal(5, 5)".
			if (b > a)
			{
				b = a;
			}
			object[] e = new object[5];
			e[0] = "decimal(";
			e[1] = a;
			e[2] = ", ";
			e[3] = b;
			e[4] = ")";
			string c;
			c = string.Concat(e);
			return c;
		}
		public virtual string GetAutoIncrementClause()
		{
			string a = " INTEGER Primary Key AUTOINCREMENT ";
			return a;
		}
		protected internal virtual int GetMaxScale()
		{
			int a = this.GetMaxPrecision();
			return a;
		}
		public virtual bool SupportsTransactions()
		{
			bool a = true;
			return a;
		}
		public virtual bool SupportsBatchInsert()
		{
			bool a = true;
			return a;
		}
		public virtual bool SupportsAlterTable()
		{
			bool a = true;
			return a;
		}
		public virtual bool SupportsFetchFirst()
		{
			bool a = false;
			return a;
		}
		public virtual bool SupportsSkip()
		{
			bool a = false;
			return a;
		}
		/// <summary>
		/// Built on first call and cached per instance; the quote format, parameter prefix and
		/// paging flags returned by the overrides at that moment are kept.
		/// </summary>
		public virtual Quoter GetMetadataSet()
		{
			if (quoter == null)
			{
				quoter = new Quoter(GetQuoteFormat(), GetParameterPrefix(), this.SupportsLimit(), SupportsTop(), SupportsOffset(), SupportsFetchFirst(), SupportsSkip(), false);
			}
			Quoter a = quoter;
			return a;
		}
		public virtual string GetParameterPrefix()
		{
			string a = "@{0}";
			return a;
		}
		public void SetIsInitialized(bool a)
		{
			isInitialized = a;
		}
		public bool GetIsInitialized()
		{
			bool a = isInitialized;
			return a;
		}
		/// <summary>
		/// Returns a new instance from the registered prototype, or null for an unknown name; a
		/// must not be null because it is upper-cased before lookup.
		/// </summary>
		public static DatabaseProvider FromName(string a)
		{
			DatabaseProvider b = providersByName.Get(a.ToUpper());
			if (b != null)
			{
				b = b.CreateInstance();
			}
			DatabaseProvider c = b;
			return c;
		}
		/// <summary>
		/// Creates a new provider per call without the name table; any kind not listed gets
		/// GenericProvider.
		/// </summary>
		public static DatabaseProvider FromKind(ProviderKind a)
		{
			DatabaseProvider result;
			switch (a)
			{
			case ProviderKind.MySQL:
				result = new MySqlProvider();
				break;
			case ProviderKind.Oracle:
				result = new OracleDataAccessProvider();
				break;
			case ProviderKind.PostgreSQL:
				result = new MySqlDialect();
				break;
			case ProviderKind.SqlServer:
				result = new SqlServerProvider();
				break;
			default:
				result = new GenericProvider();
				break;
			}
			return result;
		}
		/// <summary>
		/// The default passes the query's statement to the dialect obtained for "Sqlite", after
		/// giving it this provider's Quoter.
		/// </summary>
		public virtual string GetPagedSql(CacheQuery a)
		{
			IDialect b = IDialect.y("Sqlite");
			b.WW(this.GetMetadataSet());
			string c = b.Wy(a.T());
			return c;
		}
		public virtual string GetEmptySuffix()
		{
			string a = "";
			return a;
		}
		/// <summary>
		/// For OracleDataAccessProvider the whole escaped result is upper-cased, including the
		/// quote characters around the name.
		/// </summary>
		public string QuoteIdentifier(string a)
		{
			string b = (this is OracleDataAccessProvider) ? EscapeIdentifier(a).ToUpper() : EscapeIdentifier(a);
			return b;
		}
		public virtual string BuildMergeSql(string a, ResultList<string> b, int[] c)
		{
			string d = null;
			return d;
		}
		public virtual string GetMinimumVersion()
		{
			string a = null;
			return a;
		}
		public virtual string EscapeIdentifier(string a)
		{
			string b = string.Format(GetQuoteFormat(), a);
			return b;
		}
		private bool isInitialized = false;
		private string[] fallbackProviders = new string[0];
	}
	
	/// <summary>
	/// SQL Server dialect: bracket quoting, TOP instead of LIMIT, ROW_NUMBER paging, MERGE-based
	/// upserts and a date range check on values.
	/// </summary>
	internal sealed class SqlServerProvider : DatabaseProvider
	{
		
		public SqlServerProvider()
		{
		}
		public override string GetDateTimeTypeName()
		{
			string a = "datetime";
			return a;
		}
		public override string GetFloatTypeName()
		{
			string a = "float";
			return a;
		}
		public override string GetBigIntTypeName()
		{
			string a = "bigint";
			return a;
		}
		protected internal override int GetMaxPrecision()
		{
			int a = 38;
			return a;
		}
		public override string GetTimeTypeName()
		{
			string a = "time";
			return a;
		}
		public override string GetIntTypeName()
		{
			string a = "int";
			return a;
		}
		public override string GetTinyIntTypeName()
		{
			string a = "tinyint";
			return a;
		}
		public override string GetBitTypeName()
		{
			string a = "bit";
			return a;
		}
		public override string GetMaxTextTypeName()
		{
			string a = "nvarchar(max)";
			return a;
		}
		/// <summary>
		/// Lengths up to 4000 get a sized nvarchar; 4001 and above become nvarchar(max).
		/// </summary>
		public override string GetVarCharTypeName(int a)
		{
			string result;
			if (a <= 4000)
			{
				result = "nvarchar(" + a + ")";
				return result;
			}
			result = "nvarchar(max)";
			return result;
		}
		public override string GetAutoIncrementClause()
		{
			string a = " INT IDENTITY(1,1) Primary Key ";
			return a;
		}
		public override string GetDefaultProviderName()
		{
			string a = "System.Data.SqlClient";
			return a;
		}
		public override bool SupportsLimit()
		{
			bool a = false;
			return a;
		}
		public override bool SupportsTop()
		{
			bool a = true;
			return a;
		}
		public override bool SupportsOffset()
		{
			bool a = false;
			return a;
		}
		public override string GetQuoteFormat()
		{
			string a = "[{0}]";
			return a;
		}
		protected internal override DatabaseProvider CreateInstance()
		{
			DatabaseProvider a = new SqlServerProvider();
			return a;
		}
		/// <summary>
		/// Date-typed values holding a DateTime outside MinDateTime..MaxDateTime are rejected;
		/// every other value passes through unchanged.
		/// </summary>
		public override object ConvertValue(object a, DbType b)
		{
			object c = a;
			object result;
			switch (b)
			{
			case DbType.Date:
			case DbType.DateTime:
			case DbType.DateTimeOffset:
				if (a is DateTime)
				{
					DateTime dateTime = (DateTime)a;
					// MaxDateTime has no fractional seconds, so 9999-12-31 23:59:59.5 is already
					// out of range.
					if (dateTime > SqlServerProvider.MaxDateTime || dateTime < MinDateTime)
					{
						// Before SetIsInitialized(true) an out-of-range date throws; afterwards it
						// is converted to null.
						if (!this.GetIsInitialized())
						{
							throw ErrorFactory.w("SqlException", "Value [{0}] does not fall within the expected range,", new object[]
							{
								a.ToString()
							});
						}
						result = null;
						return result;
					}
				}
				break;
			}
			result = c;
			return result;
		}
		/// <summary>
		/// Produces "sp_rename " followed by both names, each passed through the Quoter's l,
		/// separated by a comma.
		/// </summary>
		public override string GetRenameSql(string a, string b)
		{
			SqlBuilder c = new SqlBuilder();
			c.eW("sp_rename ");
			c.eW(this.GetMetadataSet().l(a));
			c.eW(",");
			c.eW(this.GetMetadataSet().l(b));
			string d = c.ToString();
			return d;
		}
		public override string GetPagedSql(CacheQuery a)
		{
			string b = BuildPagedSql(a, this.GetMetadataSet());
			return b;
		}
		/// <summary>
		/// Wraps the query in a ROW_NUMBER subquery when the target reports both h() and E() above
		/// zero; otherwise the dialect renders the query as is.
		/// </summary>
		internal static string BuildPagedSql(CacheQuery a, Quoter b)
		{
			IQueryTarget target = a.B();
			IDialect dialect = IDialect.y("Sqlite");
			dialect.WW(b);
			string result;
			// Both values must be positive; a zero in either skips paging entirely.
			if (target != null && target.E() > 0 && target.h() > 0)
			{
				// ROW_NUMBER needs an ordering, so paging without order items throws error 403.
				if (target.RF().r() == 0)
				{
					throw ErrorMessages.CreateException(403);
				}
				int num = target.h();
				int num2 = target.E();
				// Adds two integer values to the target, E() + h() first and then E().
				target.s(new ColumnDefinition2(ParameterDirection2.Integer, (target.E() + num).ToString()));
				target.s(new ColumnDefinition2(ParameterDirection2.Integer, num2.ToString()));
				string text = "";
				if (!MetadataHelper.Hs(dialect.Wd(target.QV())))
				{
					text = " WHERE " + dialect.Wd(target.QV());
				}
				// With h() = 20 and E() = 10 the outer filter is RowNum >= 21 AND RowNum < 31,
				// keeping rows 21 through 30 ordered by RowNum.
				string text2 = string.Concat(new object[]
				{
					"SELECT * FROM (SELECT ROW_NUMBER() OVER (",
					BuildOrderByClause(target, b),
					") AS RowNum, ",
					dialect.Wi(target.Qg()),
					" FROM ",
					target.Qb().r(),
					text,
					") AS RowConstrainedResult WHERE RowNum >= ",
					num + 1,
					" AND RowNum < ",
					num2 + num + 1,
					" ORDER BY RowNum"
				});
				result = text2;
			}
			else
			{
				result = dialect.Wy(a.T());
			}
			return result;
		}
		/// <summary>
		/// Joins order items with commas after "ORDER BY ", writing ASC for items of kind Asc and
		/// DESC for every other kind.
		/// </summary>
		private static string BuildOrderByClause(IQueryTarget a, Quoter b)
		{
			string text = "ORDER BY ";
			for (int i = 0; i < a.RF().r(); i++)
			{
				string text2 = ",";
				IOrderItem epg = a.RF().E(i);
				string text3 = b.l(epg.s());
				bool flag = epg.v() == ExpressionKind.Asc;
				if (i == 0)
				{
					text2 = "";
				}
				string text4 = text;
				text = string.Concat(new string[]
				{
					text4,
					text2,
					text3,
					flag ? " ASC " : " DESC "
				});
			}
			string text5;
			text5 = text;
			return text5;
		}
		/// <summary>
		/// Builds a MERGE from the temp table a + "_TEMP" into a; c lists the indexes in b of the
		/// key columns, which form the ON condition, while the other columns form the UPDATE SET
		/// list and all columns go into the INSERT.
		/// </summary>
		public override string BuildMergeSql(string a, ResultList<string> b, int[] c)
		{
			string text = a + "_TEMP";
			SqlBuilder hen = new SqlBuilder();
			SqlBuilder hen2 = new SqlBuilder();
			SqlBuilder hen3 = new SqlBuilder();
			SqlBuilder hen4 = new SqlBuilder();
			for (int i = 0; i < b.h(); i++)
			{
				string text2 = b.Ru(i);
				if (hen3.B() > 0)
				{
					hen3.eW(",");
				}
				hen3.eW(this.QuoteIdentifier(text2));
				bool flag = false;
				// With columns Id and Name and c = {0}, Id goes to the ON builder and Name to the
				// SET builder; an index listed twice writes its condition twice, and indexes
				// outside b are ignored.
				for (int j = 0; j < c.Length; j++)
				{
					if (c[j] == i)
					{
						flag = true;
						if (hen.B() > 0)
						{
							hen.eW(" AND ");
						}
						hen.eW("A.").eW(this.QuoteIdentifier(text2)).eW("=B.").eW(this.QuoteIdentifier(text2));
					}
				}
				// Key columns are never updated; only columns absent from c reach the SET builder.
				if (!flag)
				{
					if (hen2.B() > 0)
					{
						hen2.eW(",");
					}
					hen2.eW("A.").eW(this.QuoteIdentifier(text2)).eW("=B.").eW(this.QuoteIdentifier(text2));
				}
				if (hen4.B() > 0)
				{
					hen4.eW(",");
				}
				hen4.eW("B.").eW(this.QuoteIdentifier(text2));
			}
			// The WHEN MATCHED branch is written only when hen2.B() is positive, as in a table
			// whose every column is a key.
			string text3 = string.Concat(new string[]
			{
				"MERGE ",
				this.QuoteIdentifier(a),
				" AS A USING ",
				this.QuoteIdentifier(text),
				" AS B ON (",
				hen.ToString(),
				")",
				(hen2.B() > 0) ? (" WHEN MATCHED THEN UPDATE SET " + hen2.ToString()) : "",
				" WHEN NOT MATCHED THEN INSERT (",
				hen3.ToString(),
				") VALUES (",
				hen4.ToString(),
				");"
			});
			return text3;
		}
		public override string GetMinimumVersion()
		{
			string a = "10.0.0";
			return a;
		}
		/// <summary>
		/// A name containing "]" is passed through MetadataHelper.j with "]" and "]]" before being
		/// wrapped in brackets, so the closing bracket inside the name does not end the identifier.
		/// </summary>
		public override string EscapeIdentifier(string a)
		{
			if (!MetadataHelper.Hs(a) && a.IndexOf(']') != -1)
			{
				a = MetadataHelper.j(a, "]", "]]");
			}
			string b = string.Format(GetQuoteFormat(), a);
			return b;
		}
		private static hEt dateFormat = new hEt("yyyy/MM/dd HH:mm:ss");
		/// <summary>
		/// Bounds checked by ConvertValue; they are public static fields.
		/// </summary>
		public static DateTime MaxDateTime = new DateTime(9999, 12, 31, 23, 59, 59, 0);
		public static DateTime MinDateTime = new DateTime(1753, 1, 1, 0, 0, 0, 0);
	}
	
	/// <summary>
	/// MySQL dialect: backtick quoting, LIMIT and OFFSET paging, precision up to 65 with scale up
	/// to 30, and upserts through ON DUPLICATE KEY UPDATE.
	/// </summary>
	internal class MySqlProvider : DatabaseProvider
	{
		public override string GetDefaultProviderName()
		{
			string a = "MySql.Data.MySqlClient";
			return a;
		}
		public override string GetAutoIncrementClause()
		{
			string a = " INTEGER PRIMARY KEY AUTO_INCREMENT ";
			return a;
		}
		public override string GetDateTimeTypeName()
		{
			string a = "datetime";
			return a;
		}
		public override string GetTimeTypeName()
		{
			string a = "time";
			return a;
		}
		public override string GetFloatTypeName()
		{
			string a = "double";
			return a;
		}
		protected internal override int GetMaxPrecision()
		{
			int a = 65;
			return a;
		}
		protected internal override int GetMaxScale()
		{
			int a = 30;
			return a;
		}
		public override string GetBigIntTypeName()
		{
			string a = "bigint";
			return a;
		}
		public override string GetIntTypeName()
		{
			string a = "int";
			return a;
		}
		public override string GetTinyIntTypeName()
		{
			string a = "tinyint";
			return a;
		}
		public override string GetBitTypeName()
		{
			string a = "bit";
			return a;
		}
		public override string GetMaxTextTypeName()
		{
			string a = "longtext";
			return a;
		}
		/// <summary>
		/// Lengths up to 255 get varchar(n); 256 and above become longtext.
		/// </summary>
		public override string GetVarCharTypeName(int a)
		{
			string result;
			if (a <= 255)
			{
				result = "varchar(" + a + ")";
				return result;
			}
			result = "longtext";
			return result;
		}
		public override string GetQuoteFormat()
		{
			string a = "`{0}`";
			return a;
		}
		public override string GetRenameSql(string a, string b)
		{
			string c = OracleDataAccessProvider.G(a, b, this.GetMetadataSet());
			return c;
		}
		protected internal override DatabaseProvider CreateInstance()
		{
			DatabaseProvider a = new MySqlProvider();
			return a;
		}
		public override bool SupportsLimit()
		{
			bool a = true;
			return a;
		}
		public override bool SupportsTop()
		{
			bool a = false;
			return a;
		}
		public override bool SupportsOffset()
		{
			bool a = true;
			return a;
		}
		/// <summary>
		/// Ignores c: every column, keys included, is set from the temp row, and which rows collide
		/// is decided by the target table's own unique keys.
		/// </summary>
		public override string BuildMergeSql(string a, ResultList<string> b, int[] c)
		{
			string text = a + "_TEMP";
			SqlBuilder hen = new SqlBuilder();
			for (int i = 0; i < b.h(); i++)
			{
				string text2 = b.Ru(i);
				if (hen.B() > 0)
				{
					hen.eW(",");
				}
				hen.eW(this.QuoteIdentifier(text2)).eW("=").eW("B.").eW(this.QuoteIdentifier(text2));
			}
			// SELECT * copies temp columns by position, so the temp table must have the same
			// columns in the same order as the target.
			string text3 = string.Concat(new string[]
			{
				"INSERT INTO ",
				this.QuoteIdentifier(a),
				" SELECT * FROM ",
				this.QuoteIdentifier(text),
				" AS B ON DUPLICATE KEY UPDATE ",
				hen.ToString()
			});
			return text3;
		}
		public override string GetMinimumVersion()
		{
			string a = "4.1.0";
			return a;
		}
		/// <summary>
		/// Backticks inside the name are passed through MetadataHelper.j with "`" and "``" before
		/// being wrapped, matching the SQL Server bracket handling.
		/// </summary>
		public override string EscapeIdentifier(string a)
		{
			if (!MetadataHelper.Hs(a) && a.IndexOf('`') != -1)
			{
				a = MetadataHelper.j(a, "`", "``");
			}
			string b = string.Format(GetQuoteFormat(), a);
			return b;
		}
	}
}
