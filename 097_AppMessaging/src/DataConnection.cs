/*
 * Provides a connection object that keeps its settings in a lower-cased property map, runs .rsd
 * and .rsb scripts through a CommandRunner, and derives table, view, column and procedure schema
 * from those scripts. InitializeConnection has to run before requests: it validates the location,
 * loads settings, and sets up logging, the runner, the cache store, the connection key and the
 * default catalog and schema. ExecuteRequest and ExecuteCommand both hand off to SendRequest,
 * which builds the handler chain and parameters for each execution. Schema results are cached in
 * process-wide TableCache objects keyed by connectionKey, in a per-instance cache, and optionally
 * in a metadata cache database. Replication methods append SQL text to a per-change-set log
 * between BeginChangeSet and EndChangeSet.
 */
namespace App.Messaging
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Globalization;
	using System.IO;
	using System.Reflection;
	using System.Threading;

	/// <summary>
	/// Static members (syncRoot, syncLocks, connectionCounter, TableCaches) are shared by every
	/// instance in the process, while properties, CommandRunnerInstance, the paging state and the
	/// caches named without static belong to one connection. ReleaseResources replaces the property
	/// map, so an instance that is reset loses its settings until they are stored again.
	/// </summary>
	internal class DataConnection : ConnectionBase, IConnectionHost
	{
		/// <summary>
		/// Starts from 15 and keeps it whenever ValueConverter.n throws on the 'timeout' property,
		/// so an unreadable value silently becomes the default instead of failing the connection.
		/// Whatever the conversion returns is used unchanged, including zero or negative numbers.
		/// </summary>
		public int GetTimeout()
		{
			int num = 15;
			try
			{
				num = ValueConverter.n(this.GetProperty("timeout"));
			}
			catch (Exception)
			{
			}
			return num;
		}

		/// <summary>
		/// Reads '_userconnection' once and keeps the result in userConnectionId, so every log line
		/// from LogMessage carries the same id even if the property is written again later. The
		/// constructor stores this property, so the first call normally finds a value.
		/// </summary>
		private string GetUserConnectionId()
		{
			bool flag = this.userConnectionId == null;
			if (flag)
			{
				this.userConnectionId = this.GetProperty("_userconnection");
			}
			return this.userConnectionId;
		}

		/// <summary>
		/// Goes through GetBoolProperty, so a missing, empty or unreadable value gives false. When
		/// this returns true, most schema methods below upper-case catalog, schema, table, column
		/// and procedure names before returning them.
		/// </summary>
		public bool IsUpperCaseIdentifiers()
		{
			bool result = this.GetBoolProperty("UpperCaseIdentifiers", false);
			return result;
		}

		/// <summary>
		/// Decides whether a property key takes part in connectionKey when FormatConnectionString
		/// runs with includeOauthProps. Without a CacheKeyProperties setting (when FormatHelpers.jY
		/// holds for it), every key counts except those found inside the fixed text; with the
		/// setting, a key counts only when it occurs in that text. Both tests are substring
		/// searches on the lower-cased key.
		/// </summary>
		private bool IsCacheKeyProperty(string name)
		{
			bool flag = false;
			string text = GlobalConfig.DefaultSettings.V("CacheKeyProperties");
			bool flag2;
			if (FormatHelpers.jY(text))
			{
				// Example: 'other' and 'schemacacheduration' are left out, and so is a key such as
				// 'cache', because IndexOf finds it inside 'schemacacheduration'.
				bool flag3 = "schemacacheduration;other".IndexOf(name.ToLower()) == -1;
				if (flag3)
				{
					flag = true;
				}
			}
			else
			{
				bool flag4 = text.IndexOf(name.ToLower()) != -1;
				if (flag4)
				{
					flag = true;
				}
			}
			flag2 = flag;
			return flag2;
		}

		/// <summary>
		/// Returns null when scale or precision is null or empty, or when the type, lower-cased, is
		/// not decimal, double or float; only those three types carry a scale. Callers pass the
		/// precision already adjusted by AdjustPrecision, so a forced MaxPrecision also bounds the
		/// scale here.
		/// </summary>
		private string AdjustScale(string precision, string scale, string dataType)
		{
			bool flag = scale == null || scale.Equals("") || precision == null || precision.Equals("");
			string result;
			if (flag)
			{
				result = null;
			}
			else
			{
				dataType = dataType.ToLower();
				bool flag2 = !dataType.Equals("decimal") && !dataType.Equals("double") && !dataType.Equals("float");
				if (flag2)
				{
					result = null;
				}
				else
				{
					try
					{
						int num = ValueConverter.n(scale);
						int num2 = ValueConverter.n(precision);
						// A scale larger than the precision is clamped to precision minus one:
						// scale '10' with precision '8' gives '7', while scale '2' with precision
						// '8' comes back as '2'.
						bool flag3 = num > num2;
						if (flag3)
						{
							result = string.Concat(num2 - 1);
						}
						else
						{
							result = scale == null ? "" : scale;
						}
					}
					catch (Exception)
					{
						// A failure converting either value is reported as an
						// InvalidConnectionProperty error rather than being tied to the column
						// that caused it.
						throw ConnectionErrors.V("InvalidConnectionProperty", "Invalid schema configuration: The scale and size (precision) must be numeric.", new object[0]);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Produces the column size reported for one column. A missing or non-positive size on a
		/// type that passes StringHelper.m against 'string' becomes GetDefaultColumnSize; then,
		/// when the MaxPrecision property holds a positive integer, decimal, double and float
		/// columns receive that value whatever their own size was.
		/// </summary>
		private string AdjustPrecision(string precision, string dataType)
		{
			string text = precision;
			try
			{
				int num = 0;
				bool flag = precision != null && precision.Length > 0;
				if (flag)
				{
					// int.Parse throws on text that is not an integer; the empty catch below keeps
					// the text as given, and the default-size substitution is then skipped because
					// the check after this line is never reached.
					num = int.Parse(text);
				}
				bool flag2 = num <= 0 && StringHelper.m(dataType, "string");
				if (flag2)
				{
					text = string.Concat(this.GetDefaultColumnSize());
				}
			}
			catch (Exception)
			{
			}
			// maxPrecision is -1 from the constructor until this block has run once; it is then 0
			// for 'no limit' or the parsed value, so the property is read only on the first call
			// per instance.
			bool flag3 = this.maxPrecision == -1;
			if (flag3)
			{
				string text2 = this.GetProperty("maxprecision");
				this.maxPrecision = 0;
				bool flag4 = text2 != null && !text2.Equals("");
				if (flag4)
				{
					try
					{
						this.maxPrecision = ValueConverter.n(text2);
					}
					catch (Exception)
					{
						throw ConnectionErrors.V("InvalidConnectionProperty", "Incorrect value for the connection property Max Precision. It requires an integer. The following value was provided: {0}.", new object[]
						{
							text2
						});
					}
				}
			}
			// Example: maxprecision '38' turns a decimal column of size '10' into '38', while a
			// string column keeps its own size because only the three numeric types are
			// overridden.
			bool flag5 = this.maxPrecision > 0;
			if (flag5)
			{
				dataType = dataType.ToLower();
				bool flag6 = !dataType.Equals("decimal") && !dataType.Equals("double") && !dataType.Equals("float");
				if (!flag6)
				{
					text = string.Concat(this.maxPrecision);
				}
			}
			return text;
		}

		/// <summary>
		/// Builds the ignored-types list once from the IgnoreTypes property after lower-casing it,
		/// then reports any listed type as 'string'. The incoming type is lower-cased only for the
		/// lookup, so 'Decimal' matches an entry 'decimal', and unlisted types come back unchanged
		/// in their given case.
		/// </summary>
		private string MapIgnoredType(string dataType)
		{
			string text = dataType;
			bool flag = this.ignoredTypes == null;
			if (flag)
			{
				// The list is created before the property is read, so on later calls the null
				// check is false and the property is never parsed again for this instance.
				this.ignoredTypes = new ResultList<string>();
				string text2 = this.GetProperty("ignoretypes");
				bool flag2 = text2 != null && !text2.Equals("");
				if (flag2)
				{
					text2 = text2.ToLower();
					try
					{
						string[] array = FormatHelpers.lj(text2, ',');
						for (int i = 0; i < array.Length; i++)
						{
							this.ignoredTypes.Add(array[i]);
						}
					}
					catch (Exception)
					{
						throw ConnectionErrors.V("InvalidConnectionProperty", "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].", new object[]
						{
							text2
						});
					}
				}
			}
			bool flag3 = this.ignoredTypes.F() > 0;
			if (flag3)
			{
				bool flag4 = this.ignoredTypes.Contains(dataType.ToLower());
				if (flag4)
				{
					text = "string";
				}
			}
			return text;
		}

		/// <summary>
		/// Returns the process-wide TableCache for a key, creating and registering one on first
		/// request. Keys are lower-cased, so keys differing only in case share one cache. The
		/// Monitor.Enter overload with a ref flag lets the finally block release syncRoot only when
		/// the lock was actually taken.
		/// </summary>
		private static TableCache GetTableCache(string key)
		{
			string key2 = key.ToLower();
			TableCache result;
			bool flag = false;
			try
			{
				Monitor.Enter(DataConnection.syncRoot, ref flag);
				TableCache cache = DataConnection.TableCaches.Y(key2);
				bool flag2 = cache == null;
				if (flag2)
				{
					cache = new TableCache();
					DataConnection.TableCaches.n(key2, cache);
				}
				result = cache;
			}
			finally
			{
				bool flag3 = flag;
				if (flag3)
				{
					Monitor.Exit(DataConnection.syncRoot);
				}
			}
			return result;
		}

		/// <summary>
		/// Under syncRoot, calls n(seconds) on every shared TableCache when seconds is positive,
		/// and always calls n with a fixed 7200 on this instance's TableCaches2. QueryColumns calls
		/// it before each column lookup, so the caches are aged on every column request.
		/// </summary>
		private void ExpireTableCaches(int seconds)
		{
			object lockObject = DataConnection.syncRoot;
			lock (lockObject)
			{
				bool flag2 = seconds > 0;
				if (flag2)
				{
					foreach (string current in DataConnection.TableCaches.u())
					{
						DataConnection.TableCaches.Y(current).n(seconds);
					}
				}
				this.TableCaches2.n(7200);
			}
		}

		/// <summary>
		/// Chooses the cache by type: a nonzero value (QueryColumns passes SchemaCacheSeconds) goes
		/// to the shared TableCache for ckey, and zero uses this instance's TableCaches2 with 7200.
		/// Table keys are upper-cased, matching CacheColumns. A result is passed through
		/// Capabilities.bd and logged at level 5; null tells QueryColumns to load the columns.
		/// </summary>
		private ResultList<AttributeBag> GetCachedColumns(string ckey, string key, int type)
		{
			ResultList<AttributeBag> columns = null;
			bool flag = type != 0;
			if (flag)
			{
				columns = DataConnection.GetTableCache(ckey).Y(key.ToUpper(), type);
			}
			else
			{
				columns = this.TableCaches2.Y(key.ToUpper(), 7200);
			}
			bool flag2 = columns != null;
			if (flag2)
			{
				columns = Capabilities.bd(columns);
				this.LogMessage(string.Concat(new object[]
				{
					"Retrieved ",
					columns.F(),
					" cached columns of the table ",
					key,
					" from the key [",
					ckey,
					"]"
				}), 5);
			}
			return columns;
		}

		/// <summary>
		/// Only JSON_COLLECTION (tables) and JSON_DOCUMENT (views) are looked up; a null or empty
		/// name or any other request type gives null. As in GetCachedColumns, a nonzero type reads
		/// the shared cache for ckey and zero reads TableCaches2 with 7200.
		/// </summary>
		private AttributeBag GetCachedTable(string ckey, string tablename, RequestType service, int type)
		{
			bool flag = tablename == null || tablename.Length == 0;
			AttributeBag result;
			if (flag)
			{
				result = null;
			}
			else
			{
				AttributeBag table = null;
				bool flag2 = service == RequestType.JSON_COLLECTION;
				if (flag2)
				{
					bool flag3 = type != 0;
					if (flag3)
					{
						table = DataConnection.GetTableCache(ckey).W(tablename.ToUpper(), type);
					}
					else
					{
						table = this.TableCaches2.W(tablename.ToUpper(), 7200);
					}
				}
				else
				{
					bool flag4 = service == RequestType.JSON_DOCUMENT;
					if (flag4)
					{
						bool flag5 = type != 0;
						if (flag5)
						{
							table = DataConnection.GetTableCache(ckey).F(tablename, type);
						}
						else
						{
							table = this.TableCaches2.F(tablename.ToUpper(), 7200);
						}
					}
				}
				bool flag6 = table != null;
				if (flag6)
				{
					// A found entry is returned as a new nUq built by ResultElement.c over its l()
					// value, not as the cached object itself.
					table = new nUq(ResultElement.c(((nUq)table).l(), false));
				}
				result = table;
			}
			return result;
		}

		/// <summary>
		/// Null lists, lists whose F() is zero, and null or empty keys are skipped. Columns always
		/// go into the shared cache for ckey under the upper-cased key, and also into TableCaches2
		/// when type is 0, the same condition under which GetCachedColumns reads from TableCaches2.
		/// </summary>
		private void CacheColumns(string ckey, string key, ResultList<AttributeBag> cache, int type)
		{
			bool flag = cache == null || cache.F() == 0 || key == null || key.Length == 0;
			if (!flag)
			{
				TableCache tableCache = DataConnection.GetTableCache(ckey);
				tableCache.E(key.ToUpper(), cache);
				bool flag2 = type == 0;
				if (flag2)
				{
					this.TableCaches2.E(key.ToUpper(), cache);
				}
				this.LogMessage(string.Concat(new object[]
				{
					"Caching ",
					cache.F(),
					" columns of the table ",
					key,
					" with the key [",
					ckey,
					"]"
				}), 5);
			}
		}

		/// <summary>
		/// Tables and views go to different methods of the shared cache (D for JSON_COLLECTION, p
		/// for JSON_DOCUMENT) under the upper-cased name, and into TableCaches2 too when type is 0;
		/// other request types are not stored.
		/// </summary>
		private void CacheTable(string ckey, string key, AttributeBag cache, RequestType service, int type)
		{
			bool flag = cache == null || key.Length == 0;
			if (!flag)
			{
				TableCache tableCache = DataConnection.GetTableCache(ckey);
				bool flag2 = service == RequestType.JSON_COLLECTION;
				if (flag2)
				{
					tableCache.D(key.ToUpper(), cache);
					bool flag3 = type == 0;
					if (flag3)
					{
						this.TableCaches2.D(key.ToUpper(), cache);
					}
				}
				else
				{
					bool flag4 = service == RequestType.JSON_DOCUMENT;
					if (flag4)
					{
						tableCache.p(key.ToUpper(), cache);
						bool flag5 = type == 0;
						if (flag5)
						{
							this.TableCaches2.p(key.ToUpper(), cache);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns of.u only when both the IdentifierOpenQuote and IdentifierCloseQuote settings
		/// pass FormatHelpers.lN against a backtick; one side failing is enough to return of.B.
		/// </summary>
		public of GetIdentifierQuoteStyle()
		{
			string text = GlobalConfig.DefaultSettings.V("IdentifierOpenQuote");
			string text2 = GlobalConfig.DefaultSettings.V("IdentifierCloseQuote");
			of result;
			bool flag = !FormatHelpers.lN("`", text) || !FormatHelpers.lN("`", text2);
			if (!flag)
			{
				result = of.u;
			}
			else
			{
				result = of.B;
			}
			return result;
		}

		/// <summary>
		/// Stored through StoreProperty, so the key is normalized the same way as other settings
		/// and connectionKey may be rebuilt; the next GetTimeout reads this value.
		/// </summary>
		public void SetTimeout(int value)
		{
			this.StoreProperty("timeout", string.Concat(value));
		}

		/// <summary>
		/// Never returns null: ExpandLocation passes null through, and the null is mapped to an
		/// empty string here, so callers can compare against "".
		/// </summary>
		public string GetLocation()
		{
			string text = this.GetProperty("location");
			text = this.ExpandLocation(text);
			string result = (text == null) ? "" : text;
			return result;
		}

		/// <summary>
		/// When the schema name passes StringHelper.m against the fixed default schema name that
		/// GetSchemaProvider and InitializeSchema also use, scripts live directly in the location;
		/// any other schema name is combined with the location through FormatHelpers.E to give the
		/// folder where GetSchemaFilePath and the sys_ script checks look.
		/// </summary>
		public string GetDataFolder()
		{
			string text = this.GetSchemaName();
			bool flag = StringHelper.m(text, "GoogleSheets");
			string result;
			if (flag)
			{
				result = this.GetLocation();
			}
			else
			{
				result = FormatHelpers.E(this.GetLocation(), text);
			}
			return result;
		}

		/// <summary>
		/// Like GetLocation, expands a leading '~' and maps null to an empty string; a relative
		/// name is resolved later by GetLogFilePath against the location.
		/// </summary>
		public string GetLogFile()
		{
			string text = this.GetProperty("logfile");
			text = this.ExpandLocation(text);
			bool flag = text == null;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				result = text;
			}
			return result;
		}

		/// <summary>
		/// Only a normalizeschema value for which FormatHelpers.jY does not hold is read, through
		/// FormatHelpers.O with false as the fallback; otherwise the schema counts as not
		/// normalized. When true, FilterColumns and BuildColumns hide columns whose normalized flag
		/// reads as false.
		/// </summary>
		public bool IsSchemaNormalized()
		{
			bool flag = false;
			bool flag2 = FormatHelpers.jY(this.GetProperty("normalizeschema"));
			if (!flag2)
			{
				flag = FormatHelpers.O(this.GetProperty("normalizeschema"), false);
			}
			return flag;
		}

		public string GetPseudoColumns()
		{
			string text = this.GetProperty("PseudoColumns");
			return text;
		}

		private string ResolveVirtualPath(string path)
		{
			return null;
		}

		/// <summary>
		/// Null or empty input is returned as is. Only a value starting with '~' is offered to
		/// ResolveVirtualPath, and its result replaces the location only when it is not null, so
		/// every other value passes through unchanged.
		/// </summary>
		private string ExpandLocation(string location)
		{
			bool flag = location == null || location.Length <= 0;
			string result;
			if (flag)
			{
				result = location;
			}
			else
			{
				bool flag2 = location[0] == '~';
				if (flag2)
				{
					string text = this.ResolveVirtualPath(location);
					bool flag3 = text != null;
					if (flag3)
					{
						location = text;
					}
				}
				result = location;
			}
			return result;
		}

		/// <summary>
		/// Used by GetLogFilePath as the base folder for a relative log file name.
		/// </summary>
		internal string GetLocationOrCurrentDirectory()
		{
			string text = this.GetLocation();
			bool flag = text != null;
			string result;
			if (flag)
			{
				result = text;
			}
			else
			{
				result = Directory.GetCurrentDirectory();
			}
			return result;
		}

		/// <summary>
		/// Tries candidates in order: a path for which FormatHelpers.jY holds or that
		/// FormatHelpers.wp accepts is returned as is; then ResolveVirtualPath; then the path under
		/// the current working directory, taken when verifyBinDirectory is set and FormatHelpers.wj
		/// accepts it, or when FormatHelpers.wH accepts it; finally the path beside the executing
		/// assembly. Any exception gives null.
		/// </summary>
		internal string ResolveFilePath(string path, bool verifyBinDirectory)
		{
			string result;
			try
			{
				bool flag = FormatHelpers.jY(path);
				if (flag)
				{
					result = path;
				}
				else
				{
					bool flag2 = FormatHelpers.wp(path);
					if (flag2)
					{
						result = path;
					}
					else
					{
						string text = this.ResolveVirtualPath(path);
						bool flag3 = text != null;
						if (flag3)
						{
							result = text;
						}
						else
						{
							string text2 = FormatHelpers.E(Directory.GetCurrentDirectory(), path);
							bool flag4 = verifyBinDirectory && FormatHelpers.wj(text2);
							if (flag4)
							{
								result = text2;
							}
							else
							{
								bool flag5 = FormatHelpers.wH(text2);
								if (flag5)
								{
									result = text2;
								}
								else
								{
									// The last resort places the file in the folder that contains
									// the executing assembly, as returned by Directory.GetParent
									// on its location.
									result = Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), path);
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Builds cache options in two passes. First the individual properties are applied: the
		/// identifier-case flags, transaction size and command timeout through ParseBool and
		/// ParseInt (0 when unreadable), and enforceprimarykeys with the EnforcePrimaryKeys setting
		/// as fallback. Then every name listed in the cacheoptions property switches its option on.
		/// </summary>
		private CacheOptions CreateCacheOptions()
		{
			CacheOptions options = new CacheOptions();
			string text = this.GetUpperCaseSetting();
			bool flag = text != null && text.Length > 0;
			if (flag)
			{
				options.l(this.ParseBool(text));
			}
			text = this.GetLowerCaseSetting();
			bool flag2 = text != null && text.Length > 0;
			if (flag2)
			{
				options.Y(this.ParseBool(text));
			}
			text = this.GetCacheTransactionSize();
			bool flag3 = text != null && text.Length > 0;
			if (flag3)
			{
				options.ww(this.ParseInt(text, 0));
			}
			text = this.GetCacheCommandTimeout();
			bool flag4 = text != null && text.Length > 0;
			if (flag4)
			{
				options.wj(this.ParseInt(text, 0));
			}
			text = this.GetEnforcePrimaryKeys();
			bool flag5 = text != null && text.Length > 0;
			if (flag5)
			{
				options.F(this.ParseBool(text));
			}
			else
			{
				text = GlobalConfig.DefaultSettings.V("EnforcePrimaryKeys");
				bool flag6 = text != null && text.Length > 0;
				if (flag6)
				{
					options.F(this.ParseBool(text));
				}
			}
			// The second pass only ever passes true, so a name listed here cannot be switched off
			// by its individual property; for example enforceprimarykeys=false together with
			// cacheoptions 'EnforcePrimaryKeys' still turns the option on.
			string text2 = this.properties.Y("cacheoptions");
			bool flag7 = text2 != null && text2.Length > 0;
			if (flag7)
			{
				text2 = FormatHelpers.F(text2, "\\s+", "");
				string[] array = StringHelper.V(text2, ",");
				string[] array2 = array;
				int num = 0;
				while (num < array2.Length)
				{
					// Each entry is compared with StringHelper.m against the known option names in
					// turn; an entry that matches none of them is ignored without error.
					string text3 = array2[num];
					bool flag8 = StringHelper.m(text3, "AutoCommit");
					if (flag8)
					{
						options.r(true);
					}
					else
					{
						bool flag9 = StringHelper.m(text3, "AutoTruncateStrings");
						if (flag9)
						{
							options.H(true);
						}
						else
						{
							bool flag10 = StringHelper.m(text3, "AlterSchema");
							if (flag10)
							{
								options.m(true);
							}
							else
							{
								bool flag11 = StringHelper.m(text3, "WithTruncate");
								if (flag11)
								{
									options.A(true);
								}
								else
								{
									bool flag12 = StringHelper.m(text3, "DropExisting");
									if (flag12)
									{
										options.G(true);
									}
									else
									{
										bool flag13 = StringHelper.m(text3, "EnforcePrimaryKeys");
										if (flag13)
										{
											options.F(true);
										}
										else
										{
											bool flag14 = StringHelper.m(text3, "ReplaceInvalidDatesWithNull");
											if (flag14)
											{
												options.p(true);
											}
											else
											{
												bool flag15 = StringHelper.m(text3, "StoresUppercaseIdentifiers");
												if (flag15)
												{
													options.l(true);
												}
												else
												{
													bool flag16 = StringHelper.m(text3, "StoresLowercaseIdentifiers");
													if (flag16)
													{
														options.Y(true);
													}
													else
													{
														bool flag17 = StringHelper.m(text3, "ContinueOnError");
														if (flag17)
														{
															options.wB(true);
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					num++;
				}
			}
			return options;
		}

		/// <summary>
		/// Delegates to StoreProperty, so the key normalization, aliases and connectionKey rebuild
		/// below apply to every write made through it.
		/// </summary>
		public void SetProperty(string key, string value)
		{
			this.StoreProperty(key, value);
		}

		/// <summary>
		/// Keys are lower-cased and passed through FormatHelpers.F with the \\s+ pattern before
		/// storage, while GetProperty only lower-cases, so readers must pass keys in the stored
		/// form. A null value writes nothing but still reaches the connectionKey rebuild at the
		/// end.
		/// </summary>
		public void StoreProperty(string key, string value)
		{
			string text = key.ToLower();
			text = FormatHelpers.F(text, "\\s+", "");
			bool flag = this.properties == null;
			if (flag)
			{
				this.properties = new LookupMap<string, string>();
			}
			bool flag2 = value != null;
			if (flag2)
			{
				// A key that matches the CatalogProperty or SchemaProperty setting (via
				// FormatHelpers.lN) is also stored under 'catalog' or 'schema', which lets
				// GetCatalogName, GetSchemaName and GetMultiSchemaName find the value under either
				// name.
				string text2 = GlobalConfig.DefaultSettings.V("CatalogProperty");
				string text3 = GlobalConfig.DefaultSettings.V("SchemaProperty");
				bool flag3 = !FormatHelpers.jY(text2) && FormatHelpers.lN(text, text2);
				if (flag3)
				{
					this.properties.n("catalog", value);
				}
				else
				{
					bool flag4 = !FormatHelpers.jY(text3) && FormatHelpers.lN(text, text3);
					if (flag4)
					{
						this.properties.n("schema", value);
					}
				}
				this.properties.n(text, value);
				// These tests use the key as passed, not the lower-cased one, so only exactly
				// 'uid' and 'pwd' are also stored as 'user' and 'password'; 'UID' is stored only
				// under 'uid'.
				bool flag5 = key.Equals("uid");
				if (flag5)
				{
					this.properties.n("user", value);
				}
				bool flag6 = key.Equals("pwd");
				if (flag6)
				{
					this.properties.n("password", value);
				}
			}
			// connectionKey is an empty string from the constructor and is first built by
			// InitializeConnection. Once FormatHelpers.jY no longer holds for it, every property
			// write rebuilds it, so cache entries keyed by it follow the current settings.
			bool flag7 = FormatHelpers.jY(this.connectionKey);
			if (!flag7)
			{
				this.connectionKey = this.BuildConnectionString(true);
			}
		}

		/// <summary>
		/// Lower-cases the key before the lookup; callers in this class test the result for null or
		/// empty themselves.
		/// </summary>
		public string GetProperty(string key)
		{
			string result = this.properties.Y(key.ToLower());
			return result;
		}

		/// <summary>
		/// Expands three nested setting strings in a fixed order (other, applicationsettings,
		/// profilesettings), storing each entry through StoreProperty, so when two sections set the
		/// same key the later section wins.
		/// </summary>
		public void LoadSettingSections()
		{
			bool flag = this.properties.ContainsKey("other");
			if (flag)
			{
				this.ParseSettings(this.properties.Y("other"));
			}
			flag = this.properties.ContainsKey("applicationsettings");
			if (flag)
			{
				this.ParseSettings(this.properties.Y("applicationsettings"));
			}
			flag = this.properties.ContainsKey("profilesettings");
			if (flag)
			{
				this.ParseSettings(this.properties.Y("profilesettings"));
			}
		}

		/// <summary>
		/// The list is handed to DataTypes.j, and each resulting key and value is stored through
		/// StoreProperty, which normalizes the key and may rebuild connectionKey once per entry.
		/// </summary>
		public void ParseSettings(string list)
		{
			QueryParameters settings = DataTypes.j(list);
			KeyEnumerator keys = settings.A();
			while (keys.wC())
			{
				string text = (string)keys.wq();
				this.StoreProperty(text, (string)settings.l(text));
			}
		}

		/// <summary>
		/// Reads the settings file named by runtimesettings and stores its entries through
		/// SetProperty. It throws when SettingsFile.E() is false for the name. InitializeConnection
		/// calls it after LoadSettingSections and InitializeLogging, so file values override the
		/// sections but do not affect the log file already opened.
		/// </summary>
		public void LoadRuntimeSettings()
		{
			string text = this.properties.Y("runtimesettings");
			bool flag = text == null || text.Length <= 0;
			if (!flag)
			{
				SettingsFile settingsFile = new SettingsFile(text);
				bool flag2 = !settingsFile.E();
				if (flag2)
				{
					throw ConnectionErrors.V("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[]
					{
						text
					});
				}
				string text2 = FormatHelpers.F(text);
				// i ends at the first non-whitespace character and num at the last; for '
				// a=1\r\nb=2\n ' that is i=2 and num=9, and StringHelper.Y receives 2 and 10.
				int i = 0;
				while (i < text2.Length)
				{
					char c = text2[i];
					bool flag3 = !char.IsWhiteSpace(c);
					if (flag3)
					{
						break;
					}
					i++;
				}
				int num = text2.Length - 1;
				while (num > i)
				{
					char c = text2[num];
					bool flag4 = !char.IsWhiteSpace(c);
					if (flag4)
					{
						break;
					}
					num--;
				}
				// Replacing "\r\n" before "\n" makes Windows and Unix line breaks each become a
				// single ';', so every line becomes a separate key=value entry for DataTypes.j.
				text2 = StringHelper.Y(text2, i, num + 1).Replace("\r\n", "\n").Replace("\n", ";");
				QueryParameters settings = DataTypes.j(text2);
				KeyEnumerator keys = settings.A();
				while (keys.wC())
				{
					string text3 = (string)keys.wq();
					this.SetProperty(text3, (string)settings.l(text3));
				}
			}
		}

		/// <summary>
		/// Runs only when the HasDynamicProperty setting is on. Each sys_connect input with an
		/// info:name adds that normalized name with its info:default, or an empty string, but only
		/// when the property is not already set. It writes the map directly rather than through
		/// StoreProperty, so no aliases are added and connectionKey is not rebuilt.
		/// </summary>
		public void LoadDynamicProperties()
		{
			bool flag = !GlobalConfig.DefaultSettings.T("HasDynamicProperty");
			if (!flag)
			{
				ResultList<AttributeBag> inputs = this.GetInputParameters();
				Enumerator<AttributeBag> enumerator = inputs.k();
				try
				{
					while (enumerator.MoveNext())
					{
						AttributeBag current = enumerator.Current;
						string attr = current.GetAttr("info:name");
						bool flag2 = attr != null;
						if (flag2)
						{
							attr = FormatHelpers.F(attr.ToLower(), "\\s+", "");
							bool flag3 = !this.properties.ContainsKey(attr);
							if (flag3)
							{
								string attr2 = current.GetAttr("info:default");
								this.properties.n(attr, (attr2 == null) ? "" : attr2);
							}
						}
					}
				}
				finally
				{
					bool flag4 = enumerator != null;
					if (flag4)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Returns the sys_connect info rows whose info:type passes StringHelper.m against 'input'.
		/// When FormatHelpers.wj rejects the script path in the data folder and the schema provider
		/// has no such script, nothing is run and the list stays empty.
		/// </summary>
		public ResultList<AttributeBag> GetInputParameters()
		{
			ResultList<AttributeBag> inputs = new ResultList<AttributeBag>();
			string text = "sys_connect.rsd";
			bool flag = !FormatHelpers.wj(FormatHelpers.E(this.GetDataFolder(), text)) && !this.GetSchemaProvider().HasScript(text);
			if (!flag)
			{
				ResultList<AttributeBag> info = this.QueryTableInfo("sys_connect", true);
				Enumerator<AttributeBag> enumerator = info.k();
				try
				{
					while (enumerator.MoveNext())
					{
						AttributeBag item = enumerator.Current;
						string text2 = null;
						string attr = item.GetAttr("info:type");
						text2 = attr;
						bool flag2 = attr != null && StringHelper.m(text2, "input");
						if (flag2)
						{
							inputs.Add(item);
						}
					}
				}
				finally
				{
					bool flag3 = enumerator != null;
					if (flag3)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			return inputs;
		}

		/// <summary>
		/// The SQLite provider type name is the default when cacheprovider is null or empty;
		/// GetCacheConnection and InitializeConnection compare against the same name.
		/// </summary>
		public string GetCacheProvider()
		{
			string text = null;
			text = this.GetProperty("cacheprovider");
			bool flag = text == null || text.Length <= 0;
			string result;
			if (flag)
			{
				result = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
			}
			else
			{
				result = text;
			}
			return result;
		}

		/// <summary>
		/// For the default SQLite provider without a cacheconnection, the connection string is
		/// derived from cachelocation, or from GetCacheFilePath when FormatHelpers.jY holds for it;
		/// that path is stored back as cachelocation, so this getter can write a property and
		/// rebuild connectionKey. Other providers get the property unchanged, possibly null.
		/// </summary>
		public string GetCacheConnection()
		{
			string text = this.GetProperty("cacheconnection");
			bool flag = FormatHelpers.jY(text) && this.GetCacheProvider().ToLower().Equals("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToLower());
			if (flag)
			{
				text = this.GetCacheLocation();
				bool flag2 = FormatHelpers.jY(text);
				if (flag2)
				{
					this.usesDefaultCacheLocation = true;
					text = this.GetCacheFilePath();
					this.StoreProperty("cachelocation", text);
				}
				// An existing directory gets cacheFileName appended with a backslash; for example
				// an existing folder C:\data gives 'data source=file:C:\data\cache.db', while a
				// file path is used as given.
				bool flag3 = !Directory.Exists(text);
				if (!flag3)
				{
					text = text + "\\" + this.cacheFileName;
				}
				text = "data source=file:" + text;
			}
			return text;
		}

		/// <summary>
		/// Throws only when a location is set and FormatHelpers.wj rejects the value
		/// FormatHelpers.wA derives from it; an empty location passes. InitializeConnection and
		/// GetCacheFilePath call it before anything else.
		/// </summary>
		private void ValidateLocation()
		{
			string text = this.GetLocation();
			bool flag = !FormatHelpers.jY(text);
			if (flag)
			{
				string text2 = FormatHelpers.wA(text);
				bool flag2 = !FormatHelpers.wj(text2);
				if (flag2)
				{
					throw ConnectionErrors.V("ConnectionException", "The file or the folder provided in the connection string does not exist. Location: {0}", new object[]
					{
						text
					});
				}
			}
		}

		/// <summary>
		/// Chooses where the default cache database lives. When FormatHelpers.wA yields a value
		/// from the location, cacheFileName is combined with it. Otherwise a file named after the
		/// executing assembly plus '.db' is probed for write access at the path ResolveFilePath
		/// gives; if that fails or the assembly is in the global assembly cache, a fixed folder
		/// under ApplicationData is used instead.
		/// </summary>
		internal string GetCacheFilePath()
		{
			this.ValidateLocation();
			string result = "";
			string text = this.GetLocation();
			string text2 = FormatHelpers.wA(text);
			string result2;
			bool flag5 = !FormatHelpers.jY(text2);
			if (flag5)
			{
				result2 = FormatHelpers.E(text2, this.cacheFileName);
			}
			else
			{
				string text4 = "cache.db";
				bool flag = false;
				FileStream fileStream = null;
				bool fileCreated = false;
				// flag becomes true only after File.Open succeeds, so any exception before that,
				// including a null path from ResolveFilePath, selects the ApplicationData
				// fallback.
				try
				{
					Assembly executingAssembly = Assembly.GetExecutingAssembly();
					text4 = executingAssembly.GetName().Name + ".db";
					bool globalAssemblyCache = executingAssembly.GlobalAssemblyCache;
					if (!globalAssemblyCache)
					{
						result = this.ResolveFilePath(text4, true);
						fileCreated = !File.Exists(result);
						fileStream = File.Open(result, FileMode.OpenOrCreate, FileAccess.ReadWrite);
						flag = true;
					}
				}
				catch (Exception)
				{
				}
				finally
				{
					bool flag2 = fileStream != null;
					if (flag2)
					{
						fileStream.Close();
						try
						{
							// The probe file is deleted only when this method created it, so an
							// existing cache file at that path is left in place.
							if (fileCreated)
							{
								File.Delete(result);
							}
						}
						catch
						{
						}
					}
				}
				bool flag3 = !flag;
				if (flag3)
				{
					try
					{
						string text5 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvdeFen");
						result = Path.Combine(text5, text4);
						// The fallback folder is created on demand; if creating it or reading
						// ApplicationData fails, an empty string is returned and
						// GetCacheConnection builds a connection string from it.
						bool flag4 = !Directory.Exists(text5);
						if (flag4)
						{
							Directory.CreateDirectory(text5);
						}
					}
					catch (Exception)
					{
						result = "";
					}
				}
				result2 = result;
			}
			return result2;
		}

		public string GetCacheLocation()
		{
			string text = this.GetProperty("cachelocation");
			text = this.ExpandLocation(text);
			string result = text;
			return result;
		}

		/// <summary>
		/// Any exception from ValueConverter.l yields false, so callers cannot tell a false value
		/// from an unreadable one.
		/// </summary>
		private bool ParseBool(string value)
		{
			bool result = false;
			try
			{
				result = ValueConverter.l(value);
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// int.Parse throws on null, empty, non-integer or out-of-range text, and each of those
		/// returns dflt; for example '500' gives 500 and '5e2' gives dflt.
		/// </summary>
		private int ParseInt(string value, int dflt)
		{
			int result = dflt;
			try
			{
				result = int.Parse(value);
			}
			catch (Exception)
			{
			}
			return result;
		}

		public bool IsCacheMetadataEnabled()
		{
			bool result = this.GetBoolProperty("cachemetadata", false);
			return result;
		}

		public bool ShouldReplaceInvalidDates()
		{
			try
			{
				this.GetBoolProperty("replaceinvaliddateswithnull", false);
			}
			catch (Exception)
			{
			}
			bool flag = false;
			return flag;
		}

		/// <summary>
		/// Defaults to true only when enablemultiplesyncs is null or empty; a value ParseBool
		/// cannot read becomes false, not the default.
		/// </summary>
		public bool AllowMultipleSyncs()
		{
			string value = this.GetProperty("enablemultiplesyncs");
			bool flag = true;
			bool flag2 = value != null && value.Length > 0;
			if (flag2)
			{
				flag = this.ParseBool(value);
			}
			return flag;
		}

		/// <summary>
		/// These getters read the map directly with literal lower-case keys; CreateCacheOptions
		/// uses their results.
		/// </summary>
		public string GetUpperCaseSetting()
		{
			string result = this.properties.Y("storesuppercaseidentifiers");
			return result;
		}

		public string GetLowerCaseSetting()
		{
			string result = this.properties.Y("storeslowercaseidentifiers");
			return result;
		}

		public string GetEnforcePrimaryKeys()
		{
			string result = this.properties.Y("enforceprimarykeys");
			return result;
		}

		public string GetCacheTransactionSize()
		{
			string result = this.properties.Y("cachetransactionsize");
			return result;
		}

		public string GetCacheCommandTimeout()
		{
			string result = this.properties.Y("cachecommandtimeout");
			return result;
		}

		/// <summary>
		/// '2000' is used when defaultcolumnsize is null or empty, and the text is then converted
		/// by DataTypes.k. AdjustPrecision substitutes this for string columns that have no
		/// positive size.
		/// </summary>
		public int GetDefaultColumnSize()
		{
			string text = this.properties.Y("defaultcolumnsize");
			bool flag = text == null || text.Length <= 0;
			if (flag)
			{
				text = "2000";
			}
			int result = DataTypes.k(text);
			return result;
		}

		/// <summary>
		/// GetTableColumnsFromCache skips the remote sys_tablecolumns query when this is true; a
		/// conversion failure reads as false.
		/// </summary>
		public bool IsOffline()
		{
			bool result = this.ParseBool(this.GetProperty("offline"));
			return result;
		}

		internal ResultList<AttributeBag> GetTableColumns(string ckey)
		{
			ResultList<AttributeBag> columns = this.GetColumns(ckey);
			return columns;
		}

		/// <summary>
		/// Reads the property named by the CatalogProperty setting, or 'catalog' when
		/// FormatHelpers.jY holds for that setting. A result for which jY holds becomes empty, and
		/// the name is upper-cased when UpperCaseIdentifiers is on. StoreProperty also stores the
		/// custom property under 'catalog', so both keys normally agree.
		/// </summary>
		public string GetCatalogName()
		{
			string text = GlobalConfig.DefaultSettings.V("CatalogProperty");
			string text2;
			bool flag = FormatHelpers.jY(text);
			if (flag)
			{
				text2 = this.GetProperty("catalog");
			}
			else
			{
				text2 = this.GetProperty(text);
			}
			bool flag2 = FormatHelpers.jY(text2);
			if (flag2)
			{
				text2 = "";
			}
			bool flag3 = this.IsUpperCaseIdentifiers();
			if (flag3)
			{
				text2 = text2.ToUpper();
			}
			string result = text2;
			return result;
		}

		/// <summary>
		/// GetMultiSchemaName is tried first, so with AllowMultipleSchemas the 'schema' property,
		/// or else 'profile', wins over the SchemaProperty setting. The rest mirrors
		/// GetCatalogName. GetDataFolder, GetSchemaProvider and the column builders all depend on
		/// this value, so changing it moves where scripts are looked up.
		/// </summary>
		public string GetSchemaName()
		{
			string text = this.GetMultiSchemaName();
			bool flag = text == null || text.Length <= 0;
			if (flag)
			{
				string text2 = GlobalConfig.DefaultSettings.V("SchemaProperty");
				bool flag2 = FormatHelpers.jY(text2);
				if (flag2)
				{
					text = this.GetProperty("schema");
				}
				else
				{
					text = this.GetProperty(text2);
				}
			}
			bool flag3 = FormatHelpers.jY(text);
			if (flag3)
			{
				text = "";
			}
			bool flag4 = this.IsUpperCaseIdentifiers();
			if (flag4)
			{
				text = text.ToUpper();
			}
			string result = text;
			return result;
		}

		/// <summary>
		/// Returns an empty string unless the AllowMultipleSchemas setting is on; then 'schema', or
		/// 'profile' when schema is null or empty, and null when neither is set.
		/// </summary>
		private string GetMultiSchemaName()
		{
			bool flag = !GlobalConfig.DefaultSettings.T("AllowMultipleSchemas");
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				string text = this.GetProperty("schema");
				bool flag2 = text == null || text.Length <= 0;
				if (flag2)
				{
					text = this.GetProperty("profile");
				}
				result = text;
			}
			return result;
		}

		/// <summary>
		/// Created on first use from the schema name and reused until ResetConnection clears it; an
		/// empty schema falls back to the fixed default name also used by InitializeSchema. The
		/// catalog is fixed at first use, so a later schema change on the same open connection does
		/// not switch it.
		/// </summary>
		public ScriptCatalog GetSchemaProvider()
		{
			bool flag = this.scriptCatalog == null;
			if (flag)
			{
				string text = this.GetSchemaName();
				bool flag2 = FormatHelpers.jY(text);
				if (flag2)
				{
					text = "GoogleSheets";
				}
				this.scriptCatalog = ScriptCatalog.ForProvider(text);
			}
			return this.scriptCatalog;
		}

		/// <summary>
		/// Defaults to 1. FormatHelpers.H receives 1 as its fallback, and a ConnectorException2
		/// also gives 1. LogMessage compares message levels against this, so a level-5 message
		/// reaches the logger only when verbosity is 5 or more.
		/// </summary>
		public int GetVerbosity()
		{
			int result = 1;
			try
			{
				string text = this.GetProperty("verbosity");
				bool flag = text != null && !text.Equals("");
				if (flag)
				{
					result = FormatHelpers.H(this.GetProperty("verbosity"), 1);
				}
			}
			catch (ConnectorException2)
			{
				result = 1;
			}
			return result;
		}

		public string GetMaxLogFileSize()
		{
			string result = this.GetProperty("maxlogfilesize");
			return result;
		}

		/// <summary>
		/// Puts every field into a known state before any property is read: maxPrecision -1 means
		/// not yet read, SchemaCacheSeconds is 3600, QueryCacheSize and MaxResultRows are -1, and
		/// connectionKey is empty until InitializeConnection builds it. The last step assigns a
		/// '_userconnection' id from the shared counter for log lines.
		/// </summary>
		public DataConnection()
		{
			this.Store = null;
			this.MetadataStore = null;
			this.DesignTimeStore = null;
			this.TempStore = null;
			this.replicationWriter = null;
			f = null;
			this.QueryCache = null;
			this.cacheFileName = "cache.db";
			this.PendingPage = null;
			this.schemaLoader = null;
			this.isOpen = false;
			this.connectionState = 0;
			this.legacyMode = false;
			this.usesDefaultCacheLocation = false;
			this.lastResultInfo = null;
			this.connectionKey = "";
			this.owner = null;
			this.properties = new LookupMap<string, string>();
			this.lastResults = null;
			this.TableCaches2 = new TableCache();
			this.LastResultName = null;
			this.MaxResultRows = -1;
			this.IsPartialResult = false;
			this.RowsReturned = 0L;
			this.defaultMode = 2;
			this.changeSetId = "";
			this.extraInfo = null;
			this.ignoredTypes = null;
			this.maxPrecision = -1;
			this.auxText = null;
			this.userConnectionId = null;
			this.columnInfos = new LookupMap<string, ColumnInfo>();
			this.keyInfos = new LookupMap<string, KeyInfo>();
			this.Identity = null;
			this.EmptyValueMode = ValueMode.bau;
			this.NullValueMode = ValueMode.K;
			this.SessionId = sr.j();
			this.OAuth = null;
			this.logFileHandle = null;
			this.hasQueryHint = false;
			this.QueryCacheSize = -1;
			this.SchemaCacheSeconds = 3600;
			this.IsPooled = false;
			this.logger = null;
			this.logSink = null;
			// InitializeConnection assigns a new id only if the property is gone, which happens
			// after ReleaseResources has replaced the property map.
			this.SetProperty("_userconnection", this.NextConnectionId());
		}

		/// <summary>
		/// Reads the counter and increments it under syncRoot, so instances built concurrently get
		/// distinct ids; the first id issued in a process is '1' because the counter starts at 1.
		/// </summary>
		private string NextConnectionId()
		{
			string text = "";
			string result;
			object lockObject = DataConnection.syncRoot;
			lock (lockObject)
			{
				long num = DataConnection.connectionCounter;
				DataConnection.connectionCounter = num + 1L;
				text = string.Concat(num);
			}
			result = text;
			return result;
		}

		/// <summary>
		/// Hands out one lock object per upper-cased string, created on first request and kept for
		/// the life of the process. QueryColumns passes the table name, so column loads for the
		/// same table in any case are serialized across all instances while different tables can
		/// load in parallel.
		/// </summary>
		private object GetSyncLock(string connectionString)
		{
			object lockObject = DataConnection.syncRoot;
			object result;
			lock (lockObject)
			{
				string text = connectionString.ToUpper();
				bool flag2 = DataConnection.syncLocks.ContainsKey(text);
				if (flag2)
				{
					result = DataConnection.syncLocks.Y(text);
				}
				else
				{
					object obj = new object();
					DataConnection.syncLocks.n(text, obj);
					result = obj;
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the PseudoColumns property as the expression FilterColumns evaluates against INPUT
		/// rows.
		/// </summary>
		public ResultList<AttributeBag> QueryColumnsByName(string name)
		{
			ResultList<AttributeBag> columns = this.QueryColumnsWithPattern(name, this.GetPseudoColumns());
			return columns;
		}

		/// <summary>
		/// Loads the script's info rows with details (the .rsd path from GetSchemaFilePath) and
		/// turns them into column descriptions.
		/// </summary>
		public ResultList<AttributeBag> QueryColumnsWithPattern(string name, string expression)
		{
			ResultList<AttributeBag> info = this.QueryTableInfo(name, true);
			ResultList<AttributeBag> result = this.FilterColumns(name, info, expression);
			return result;
		}

		/// <summary>
		/// Turns script info rows into column descriptions. OUTPUT and DATA rows are always kept,
		/// INPUT rows only when Capabilities.r accepts them against the conditions parsed from
		/// truesql, and rows of other types are dropped. Ordinals count only columns that are
		/// added, so skipped rows leave no gaps.
		/// </summary>
		public ResultList<AttributeBag> FilterColumns(string tablename, ResultList<AttributeBag> tblcols, string truesql)
		{
			ResultList<YC> conditions = Capabilities.k(truesql, tablename);
			ResultList<AttributeBag> columns = new ResultList<AttributeBag>();
			ResultList<AttributeBag> keyColumns = new ResultList<AttributeBag>();
			int num = 0;
			bool flag = this.IsSchemaNormalized();
			for (int i = 0; i < tblcols.F(); i++)
			{
				string arg = "false";
				AttributeBag source = tblcols.V(i);
				// Every row must carry info:type; ToUpper on a missing value throws before any
				// filtering happens.
				string text = source.GetAttr("info:type").ToUpper();
				bool flag2 = text.Equals("OUTPUT") || text.Equals("DATA");
				if (!flag2)
				{
					bool flag3 = text.Equals("INPUT") && Capabilities.r(conditions, source);
					if (!flag3)
					{
						continue;
					}
				}
				string attr = source.GetAttr("info:name");
				bool flag4 = attr.Contains("*");
				if (flag4)
				{
					// Example: an input named 'tags*' is listed for the expression '*=*', which
					// GetProcedureColumns passes, and skipped for any other expression.
					bool flag5 = "*=*".Equals(truesql);
					if (!flag5)
					{
						continue;
					}
				}
				// Example: 'Tags#' becomes column 'Tags' with islist 'true'; names without the
				// trailing '#' get islist 'false'.
				bool flag6 = attr.EndsWith("#");
				if (flag6)
				{
					attr = StringHelper.Y(attr, 0, attr.Length - 1);
					arg = "true";
				}
				string attr2 = source.GetAttr("info:datatype");
				bool flag7 = attr2 == null || attr2.Equals("");
				if (flag7)
				{
					attr2 = "string";
				}
				attr2 = this.MapIgnoredType(attr2);
				bool isKey = FormatHelpers.O(source.GetAttr("info:iskey"), false);
				bool isReadOnly = FormatHelpers.O(source.GetAttr("info:isreadonly"), false);
				string attr3 = source.GetAttr("info:isnullable");
				string text2 = source.GetAttr("info:description");
				bool flag8 = text2 == null || text2.Length <= 0;
				if (flag8)
				{
					text2 = attr;
				}
				string attr4 = source.GetAttr("info:properties");
				string text3 = source.GetAttr("info:columnsize");
				// Size and scale are adjusted in this order because AdjustScale clamps against the
				// already adjusted precision.
				text3 = this.AdjustPrecision(text3, attr2);
				string text4 = source.GetAttr("info:scale");
				text4 = this.AdjustScale(text3, text4, attr2);
				string attr5 = source.GetAttr("IsOwnedByDB");
				bool isHidden = FormatHelpers.O(source.GetAttr("IsHidden"), false);
				// Normalization hides a column only when the schema is normalized, the row is not
				// already hidden, and info:normalized is given and FormatHelpers.O reads it as
				// false; a missing flag keeps the column visible.
				bool flag9 = isHidden || !flag;
				if (!flag9)
				{
					string attr6 = source.GetAttr("info:normalized");
					bool flag10 = FormatHelpers.jY(attr6) || FormatHelpers.O(attr6, true);
					if (!flag10)
					{
						isHidden = true;
					}
				}
				// Hidden columns are dropped entirely here, unlike BuildColumns, which keeps them
				// when includeHidden is set.
				bool flag11 = !isHidden;
				if (flag11)
				{
					bool flag12 = this.IsUpperCaseIdentifiers();
					if (flag12)
					{
						// tablename is reassigned in upper case, so this and every later column,
						// including key columns, carry the upper-cased table name.
						tablename = tablename.ToUpper();
						attr = attr.ToUpper();
					}
					// num++ gives the columns actually added consecutive ordinals 0, 1, 2 and so
					// on.
					AttributeBag column = Capabilities.v(this.GetCatalogName(), this.GetSchemaName(), tablename, attr, text3, num++, attr2, isKey, isReadOnly, attr3, text2, attr4, text4, false, attr5, isHidden);
					column.SetAttr("islist", arg);
					column.SetAttr("info:type", text);
					if (isKey)
					{
						keyColumns.Add(column);
					}
					string attr7 = source.GetAttr("info:other");
					if (attr7 != null)
					{
						column.SetAttr("other", attr7);
					}
					string attr8 = source.GetAttr("info:alias");
					if (attr8 != null)
					{
						column.SetAttr("alias", attr8);
					}
					string attr9 = source.GetAttr("info:required");
					if (attr9 != null)
					{
						column.SetAttr("required", attr9);
					}
					string attr10 = source.GetAttr("info:references");
					if (attr10 != null)
					{
						column.SetAttr("references", attr10);
					}
					// Every attribute matching other:* on the source row is copied onto the column
					// under the same name.
					string[] array = source.ListAttrs("other:*");
					for (int j = 0; j < array.Length; j++)
					{
						column.SetAttr(array[j], source.GetAttr(array[j]));
					}
					columns.Add(column);
				}
			}
			// When keyColumns.F() is above one, every collected key column gets IsUnique 'false';
			// a single key column keeps whatever Capabilities.v set.
			bool flag13 = keyColumns.F() > 1;
			if (flag13)
			{
				Enumerator<AttributeBag> enumerator = keyColumns.k();
				try
				{
					while (enumerator.MoveNext())
					{
						AttributeBag keyColumn = enumerator.Current;
						keyColumn.SetAttr("IsUnique", "false");
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			return columns;
		}

		/// <summary>
		/// With RequestType.Root, GetSchemaTablesFiltered lists only scripts whose names do not end
		/// in .rsd, from the folder and from the schema provider.
		/// </summary>
		public ResultList<AttributeBag> GetAllTables()
		{
			ResultList<AttributeBag> result = this.GetSchemaTablesByType(RequestType.Root);
			return result;
		}

		public ResultList<AttributeBag> QueryTableInfo(string tablename, bool includedetails)
		{
			QueryParameters parameters = new QueryParameters();
			parameters.D("@info", "1");
			string sqlPath = this.GetSchemaFilePath(tablename, includedetails);
			ResultList<AttributeBag> result = this.ExecuteRequest(sqlPath, parameters, 1, CommandKind.Info);
			return result;
		}

		public ResultList<AttributeBag> QueryInfoItems(string sqlPath)
		{
			QueryParameters parameters = new QueryParameters();
			parameters.D("@info", "1");
			ResultList<AttributeBag> result = this.ExecuteRequest(sqlPath, parameters, 1, CommandKind.Info);
			return result;
		}

		/// <summary>
		/// Returns the table's own script path and sets isStaticPath[0] false when an .rsd exists
		/// in the folder or the provider, when details are not wanted, or when Capabilities.Q
		/// rejects the folder and provider; otherwise it returns sys_data.rsd and sets
		/// isStaticPath[0] true. The array must have at least one element.
		/// </summary>
		public string ResolveSchemaFile(string tablename, bool includedetails, bool[] isStaticPath)
		{
			string text = tablename + ".rsd";
			string text2 = FormatHelpers.E(this.GetDataFolder(), text);
			bool flag = new SettingsFile(text2).E() || this.GetSchemaProvider().HasScript(text);
			string result;
			bool flag2 = flag || !includedetails || !Capabilities.Q(this.GetDataFolder(), this.GetSchemaProvider());
			if (flag2)
			{
				isStaticPath[0] = false;
				result = this.GetSchemaFilePath(tablename, includedetails);
			}
			else
			{
				isStaticPath[0] = true;
				result = FormatHelpers.E(this.GetDataFolder(), "sys_data.rsd");
			}
			return result;
		}

		/// <summary>
		/// Rebuilds the definition through CommandDefinition.l in two cases: when beg is null and
		/// FormatHelpers.wl accepts n(), from n(); and when c() has a non-null bei, from qi(). Both
		/// can apply one after the other, the second acting on the result of the first.
		/// </summary>
		public CommandDefinition NormalizeRequest(CommandDefinition server)
		{
			bool flag = server.beg != null || !FormatHelpers.wl(server.n());
			if (!flag)
			{
				server = CommandDefinition.l(server.n());
			}
			bool flag2 = server.c() != null && server.c().bei != null;
			if (flag2)
			{
				server = CommandDefinition.l(server.qi());
			}
			return server;
		}

		/// <summary>
		/// Clears and refills the per-request columnInfos and keyInfos maps from the column specs
		/// of c(), or of Y().C when c() is null. Dv specs become ColumnInfo entries built against
		/// the table's columns, which are loaded at most once with FIELDS_AND_PROPERTIES; other
		/// specs marked INCLUDE store their M. Keys are upper-cased to match the two getters below.
		/// </summary>
		public void CacheRequestMetadata(CommandDefinition currentPart)
		{
			this.columnInfos.Clear();
			this.keyInfos.Clear();
			ResultList<ColumnSpec> specs = null;
			string text = "";
			bool flag = currentPart.c() != null;
			if (flag)
			{
				specs = currentPart.c().D;
				text = currentPart.c().B;
			}
			else
			{
				bool flag2 = currentPart.Y() != null && currentPart.Y().C != null;
				if (flag2)
				{
					specs = currentPart.Y().C.D;
					text = currentPart.Y().C.B;
				}
			}
			bool flag3 = specs != null;
			if (flag3)
			{
				ResultList<AttributeBag> tableColumns = null;
				Enumerator<ColumnSpec> enumerator = specs.k();
				try
				{
					while (enumerator.MoveNext())
					{
						ColumnSpec current = enumerator.Current;
						bool flag4 = current is Dv;
						if (flag4)
						{
							bool flag5 = tableColumns == null && !FormatHelpers.jY(text);
							if (flag5)
							{
								tableColumns = this.GetColumnsByType(text, SchemaLoader.ir.FIELDS_AND_PROPERTIES);
							}
							ColumnInfo val = ColumnInfo.n((Dv)current, this.Identity, text, tableColumns);
							this.columnInfos.n(current.bdy.ToUpper(), val);
						}
						else
						{
							bool flag6 = current.K == Dj.INCLUDE;
							if (flag6)
							{
								this.keyInfos.n(current.bdy.ToUpper(), current.M);
							}
						}
					}
				}
				finally
				{
					bool flag7 = enumerator != null;
					if (flag7)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			// After the maps are filled, c().bdp receives Identity through Ct, which
			// InitializeIdentity must already have set.
			bool flag8 = currentPart.c() != null && currentPart.c().bdp != null;
			if (flag8)
			{
				currentPart.c().bdp.Ct(this.Identity);
			}
		}

		/// <summary>
		/// Both storing and reading upper-case the name, so lookups ignore case; null means the
		/// current request did not mention the table.
		/// </summary>
		public ColumnInfo GetCachedColumnInfo(string tablename)
		{
			string key = tablename.ToUpper();
			ColumnInfo result;
			bool flag = this.columnInfos.ContainsKey(key);
			if (flag)
			{
				result = this.columnInfos.Y(key);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Same upper-case rule as GetCachedColumnInfo; null means no INCLUDE spec named this key
		/// in the current request.
		/// </summary>
		public KeyInfo GetCachedKeyInfo(string ckey)
		{
			string key = ckey.ToUpper();
			KeyInfo result;
			bool flag = this.keyInfos.ContainsKey(key);
			if (flag)
			{
				result = this.keyInfos.Y(key);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// A name that already contains a dot is taken as a file name and only combined with the
		/// data folder; otherwise '.rsd' is appended when details are wanted and '.rsb' when not.
		/// Example: ('Orders', true) gives '&lt;folder&gt;/Orders.rsd' and ('Orders', false)
		/// '&lt;folder&gt;/Orders.rsb'.
		/// </summary>
		public string GetSchemaFilePath(string st, bool includeDetails)
		{
			bool flag = st.IndexOf('.') >= 0;
			string result;
			if (flag)
			{
				result = DataConnection.CombinePath(this.GetDataFolder(), st);
			}
			else
			{
				result = DataConnection.CombinePath(this.GetDataFolder(), st) + (includeDetails ? ".rsd" : ".rsb");
			}
			return result;
		}

		/// <summary>
		/// Joins with '/', first dropping one trailing '/' and then a trailing 'db.rsc' from the
		/// directory. A name starting with '/' is appended without a separator, and a directory for
		/// which FormatHelpers.jY holds gives the name alone. Examples: ('data/', 'x.rsd') and
		/// ('data', '/x.rsd') both give 'data/x.rsd'.
		/// </summary>
		public static string CombinePath(string directory, string st)
		{
			bool flag = directory.EndsWith("/");
			if (flag)
			{
				directory = directory.Substring(0, directory.Length - 1);
			}
			flag = directory.EndsWith("db.rsc");
			if (flag)
			{
				directory = directory.Substring(0, directory.Length - "db.rsc".Length);
			}
			flag = st.StartsWith("/");
			string result;
			if (flag)
			{
				result = directory + st;
			}
			else
			{
				flag = !FormatHelpers.jY(directory);
				if (flag)
				{
					result = directory + "/" + st;
				}
				else
				{
					result = st;
				}
			}
			return result;
		}

		/// <summary>
		/// Picks a folder to load assemblies from: the value FormatHelpers.wA derives from the
		/// location when FormatHelpers.D finds '*.dll' there, else its 'bin' subfolder when
		/// FormatHelpers.wH accepts it and D finds '*.dll' in it. Lookup errors are swallowed, so
		/// the runner is always created, with a null folder when none qualifies.
		/// </summary>
		internal void InitializeCommandRunner()
		{
			string parentDir = null;
			try
			{
				string text = FormatHelpers.wA(this.GetLocation());
				bool flag = !FormatHelpers.jY(text);
				if (flag)
				{
					string text2 = FormatHelpers.E(text, "bin");
					bool flag2 = FormatHelpers.D(text, "*.dll").Length != 0;
					if (flag2)
					{
						parentDir = text;
					}
					else
					{
						bool flag3 = FormatHelpers.wH(text2) && FormatHelpers.D(text2, "*.dll").Length != 0;
						if (flag3)
						{
							parentDir = text2;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			this.CommandRunnerInstance = new CommandRunner((string)null, parentDir, DataConnection.GetLogLevel());
		}

		/// <summary>
		/// Does anything only when replicationlogfolder is set. The change-set id is the local time
		/// down to milliseconds and names the log file; writes go to '&lt;id&gt;.log.tmp', opened
		/// in append mode, until EndChangeSet. A failure to open is raised as a
		/// ConnectorException2.
		/// </summary>
		public void BeginChangeSet(string timestamp, oI type, bool complete)
		{
			bool flag = this.IsReplicationEnabled();
			if (flag)
			{
				this.changeSetId = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff");
				string text = this.GetStringProperty("replicationlogfolder", "");
				new SettingsFile(text).T();
				string path = FormatHelpers.E(text, this.changeSetId + ".log.tmp");
				try
				{
					this.replicationWriter = new StreamWriter(path, true);
				}
				catch (Exception ex)
				{
					throw new ConnectorException2("fireBeginChangeSet", FormatHelpers.oC(ex));
				}
			}
		}

		/// <summary>
		/// Closes the writer, then renames the .tmp file to '&lt;id&gt;.log' on commit or passes it
		/// to FormatHelpers.wr otherwise. Errors are logged at level 0 instead of thrown, and the
		/// finally clears the writer, so the Replicate methods write nothing until the next
		/// BeginChangeSet.
		/// </summary>
		public void EndChangeSet(string timestamp, bool commit)
		{
			bool flag = this.IsReplicationEnabled();
			if (flag)
			{
				bool flag2 = this.replicationWriter != null;
				if (flag2)
				{
					try
					{
						this.replicationWriter.Close();
						string sourceFileName = FormatHelpers.E(this.GetStringProperty("replicationlogfolder", ""), this.changeSetId + ".log.tmp");
						string destFileName = FormatHelpers.E(this.GetStringProperty("replicationlogfolder", ""), this.changeSetId + ".log");
						bool flag3 = commit;
						if (flag3)
						{
							File.Move(sourceFileName, destFileName);
						}
						else
						{
							FormatHelpers.wr(sourceFileName);
						}
					}
					catch (Exception ex2)
					{
						this.LogMessage("FireEndChangeSet: " + FormatHelpers.oC(ex2), 0);
					}
					finally
					{
						this.replicationWriter = null;
					}
				}
			}
		}

		/// <summary>
		/// Inserts and updates are logged the same way, as INSERT OR REPLACE, so replaying the log
		/// does not need to know whether the row already existed.
		/// </summary>
		public void ReplicateInsert(string table, Cm record)
		{
			this.WriteInsertOrReplace(table, record);
		}

		public void ReplicateUpdate(string table, Cm record)
		{
			this.WriteInsertOrReplace(table, record);
		}

		/// <summary>
		/// Builds one statement from the record's script schema: names from ColumnName and values
		/// from FormatSqlValue, using the type DataTypes.Y derives from SystemDataType, both
		/// comma-separated in schema order. Example: columns Id and Name, with 5 typed neither
		/// boolean, datetime nor string and 'Bo' typed string, give INSERT OR REPLACE INTO [T]
		/// (Id,Name) VALUES (5,'Bo');
		/// </summary>
		private void WriteInsertOrReplace(string table, Cm record)
		{
			bool flag = this.IsReplicationEnabled();
			if (flag)
			{
				bool flag2 = this.replicationWriter != null;
				if (flag2)
				{
					XmlBuilder names = new XmlBuilder();
					XmlBuilder values = new XmlBuilder();
					DataTable scriptSchema = record.GetScriptSchema();
					for (int i = 0; i < scriptSchema.Rows.Count; i++)
					{
						bool flag3 = i > 0;
						if (flag3)
						{
							values.wN(",");
							names.wN(",");
						}
						DataRow dataRow = scriptSchema.Rows[i];
						names.wN(dataRow["ColumnName"] as string);
						values.wN(this.FormatSqlValue(record.GetValue(i), DataTypes.Y(dataRow["SystemDataType"] as Type)));
					}
					try
					{
						this.replicationWriter.Write(string.Concat(new string[]
						{
							"INSERT OR REPLACE INTO [",
							table,
							"] (",
							names.ToString(),
							") VALUES (",
							values.ToString(),
							");",
							FormatHelpers.d
						}));
					}
					catch (Exception ex)
					{
						throw new ConnectorException2("fireInsertOrUpdate", FormatHelpers.oC(ex));
					}
				}
			}
		}

		/// <summary>
		/// Uses only the first column of whereRecord as the condition, writing DELETE FROM [table]
		/// WHERE column=value; any further columns in the record are not written.
		/// </summary>
		public void ReplicateDelete(string table, Cm whereRecord)
		{
			bool flag = this.IsReplicationEnabled();
			if (flag)
			{
				bool flag2 = this.replicationWriter != null;
				if (flag2)
				{
					string text = null;
					string text2 = null;
					DataRow dataRow = whereRecord.GetScriptSchema().Rows[0];
					text = (dataRow["ColumnName"] as string);
					text2 = this.FormatSqlValue(whereRecord.GetValue(0), DataTypes.Y(dataRow["SystemDataType"] as Type));
					try
					{
						this.replicationWriter.Write(string.Concat(new string[]
						{
							"DELETE FROM [",
							table,
							"] WHERE ",
							text,
							"=",
							text2,
							";",
							FormatHelpers.d
						}));
					}
					catch (Exception ex)
					{
						throw new ConnectorException2("fireDelete", FormatHelpers.oC(ex));
					}
				}
			}
		}

		/// <summary>
		/// Only type-3 messages are written, as given followed by ';', and only while a change set
		/// is open and replication is on.
		/// </summary>
		public void ReplicateInfo(int type, string message)
		{
			bool flag = type != 3 || this.replicationWriter == null || !this.IsReplicationEnabled();
			if (!flag)
			{
				try
				{
					this.replicationWriter.Write(message + ";" + FormatHelpers.d);
				}
				catch (Exception ex)
				{
					throw new ConnectorException2("fireInfo", FormatHelpers.oC(ex));
				}
			}
		}

		/// <summary>
		/// Renders a value as SQL text for the replication log. null becomes NULL, and text for
		/// which FormatHelpers.jY holds or that passes StringHelper.m against 'NULL' is written
		/// unchanged. Booleans map 'true'/'false' in any case to 1/0, datetimes are converted
		/// through DateValue.H and then quoted, strings go through EncodeSqlString, and any other
		/// type is written as its ToString text.
		/// </summary>
		private string FormatSqlValue(object obj, string dataType)
		{
			string text = "";
			bool flag = obj == null;
			if (flag)
			{
				text = "NULL";
			}
			else
			{
				text = obj.ToString();
			}
			bool flag2 = FormatHelpers.jY(text) || StringHelper.m(text, "NULL");
			if (!flag2)
			{
				bool flag3 = FormatHelpers.jY(dataType);
				if (flag3)
				{
					dataType = "string";
				}
				else
				{
					dataType = dataType.ToLower();
				}
				bool flag4 = dataType.Equals("boolean");
				if (flag4)
				{
					flag2 = text.ToLower().Equals("true");
					if (flag2)
					{
						text = "1";
					}
					else
					{
						flag2 = text.ToLower().Equals("false");
						if (flag2)
						{
							text = "0";
						}
					}
				}
				else
				{
					bool flag5 = dataType.Equals("datetime");
					if (flag5)
					{
						try
						{
							bool flag6 = false;
							// The flag passed to DateValue.H is set only when the text ends with
							// 'Z'.
							if (text.EndsWith("Z"))
							{
								flag6 = true;
							}
							text = this.EncodeSqlString(DateValue.H(text, flag6, true).F(""));
						}
						catch (Exception ex)
						{
							throw new ConnectorException2("normalizeValue", FormatHelpers.oC(ex));
						}
					}
					else
					{
						bool flag7 = dataType.Equals("string");
						if (flag7)
						{
							text = this.EncodeSqlString(text);
						}
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Produces a SQL string expression in which tab, line feed, carriage return, apostrophe
		/// and semicolon never appear literally: runs of other characters are quoted, each special
		/// character becomes an x'..' literal, and the pieces are joined with ||. Example: a'b
		/// gives 'a' || x'27' || 'b'. Empty input gives an empty string, not ''.
		/// </summary>
		private string EncodeSqlString(string sval)
		{
			string text = "||";
			string text2 = "";
			// flag records whether a quoted run is open, so the run is closed before a special
			// character and reopened before the next ordinary one.
			bool flag = false;
			for (int i = 0; i < sval.Length; i++)
			{
				char c = sval[i];
				switch (c)
				{
				case '\t':
				case '\n':
				case '\r':
				case '\'':
				case ';':
				{
					bool flag4 = flag;
					if (flag4)
					{
						text2 += "' ";
						flag = false;
					}
					bool flag5 = text2.Length > 0;
					if (flag5)
					{
						text2 = text2 + text + " ";
					}
					text2 = text2 + this.EncodeHexChar(c) + " ";
					break;
				}
				default:
				{
					bool flag2 = flag;
					if (!flag2)
					{
						bool flag3 = text2.Length > 0;
						if (flag3)
						{
							text2 = text2 + text + " ";
						}
						text2 += "'";
						flag = true;
					}
					text2 += c;
					break;
				}
				}
			}
			bool flag6 = flag;
			if (flag6)
			{
				text2 += "'";
			}
			return text2;
		}

		/// <summary>
		/// Casting to byte keeps the low 8 bits; the characters EncodeSqlString passes here are all
		/// below 0x80, so the two digits, high nibble then low nibble from hexDigits, describe them
		/// exactly, e.g. ';' gives x'3B'.
		/// </summary>
		private string EncodeHexChar(char c)
		{
			byte b = (byte)c;
			return string.Concat(new object[]
			{
				"x'",
				DataConnection.hexDigits[(b >> 4) & 15],
				DataConnection.hexDigits[b & 15],
				"'"
			});
		}

		/// <summary>
		/// Compared through GetLowerExtension, so 'a.RSD' counts as an .rsd file while 'a.rsb' and
		/// names without a dot do not.
		/// </summary>
		protected internal bool IsRsdFile(string fileName)
		{
			bool result = this.GetLowerExtension(fileName).Equals(".rsd");
			return result;
		}

		/// <summary>
		/// Views are JSON_DOCUMENT and tables JSON_COLLECTION throughout this class; ckey is the
		/// table pattern handed to QuerySchema, with null listing everything.
		/// </summary>
		public ResultList<AttributeBag> GetViews(string ckey)
		{
			ResultList<AttributeBag> views = this.GetSchemaWithOptions(RequestType.JSON_DOCUMENT, ckey, false, false);
			return views;
		}

		public ResultList<AttributeBag> GetTables(string ckey)
		{
			ResultList<AttributeBag> tables = this.GetSchemaWithOptions(RequestType.JSON_COLLECTION, ckey, false, false);
			return tables;
		}

		/// <summary>
		/// Returns at once when f is non-null. Otherwise sys_connect runs in Connect mode,
		/// preferring an operation registered under its path in GlobalConfig.ProviderRegistry;
		/// Connect mode makes SendRequest copy every connection property into the request
		/// parameters. A provider without sys_connect throws.
		/// </summary>
		public void TestConnection()
		{
			bool flag = f != null;
			if (!flag)
			{
				string text = "sys_connect.rsd";
				bool flag2 = !FormatHelpers.wj(FormatHelpers.E(this.GetDataFolder(), text)) && !this.GetSchemaProvider().HasScript(text);
				if (!flag2)
				{
					string key = FormatHelpers.E(this.GetDataFolder(), text);
					IOperation operation = null;
					bool flag3 = GlobalConfig.ProviderRegistry != null && GlobalConfig.ProviderRegistry.ContainsKey(key);
					if (flag3)
					{
						operation = (IOperation)ProviderFactory.G(GlobalConfig.ProviderRegistry.Y(key));
					}
					bool flag4 = operation == null;
					if (flag4)
					{
						this.ExecuteRequest(key, null, 0, CommandKind.Connect);
					}
					else
					{
						this.ExecuteCommand(operation, null, 0, CommandKind.Connect);
					}
				}
				else
				{
					throw ConnectionErrors.V("ConnectionException", "This provider does not support testing connections.", new object[0]);
				}
			}
		}

		private string GetLowerExtension(string fullPath)
		{
			string result = null;
			result = this.GetExtension(fullPath);
			return (result != null) ? result.ToLower() : result;
		}

		/// <summary>
		/// Returns null for null, an empty string when there is no dot, and otherwise
		/// StringHelper.Y from the last dot, which GetLowerExtension lower-cases.
		/// </summary>
		private string GetExtension(string fullPath)
		{
			bool flag = fullPath == null;
			string result;
			if (flag)
			{
				result = null;
			}
			else
			{
				int num = fullPath.LastIndexOf('.');
				bool flag2 = num == -1;
				if (flag2)
				{
					result = "";
				}
				else
				{
					result = StringHelper.Y(fullPath, num, fullPath.Length);
				}
			}
			return result;
		}

		/// <summary>
		/// Replication counts as on whenever FormatHelpers.jY does not hold for
		/// replicationlogfolder; any exception reads as off.
		/// </summary>
		private bool IsReplicationEnabled()
		{
			bool result = false;
			try
			{
				result = !FormatHelpers.jY(this.GetStringProperty("replicationlogfolder", ""));
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Returns dflt for a missing or empty value and whenever ValueConverter.l throws, so
		/// callers always get a usable bool.
		/// </summary>
		public bool GetBoolProperty(string key, bool dflt)
		{
			bool result;
			try
			{
				string text = this.properties.Y(key.ToLower());
				result = ((text == null || text.Length <= 0) ? dflt : ValueConverter.l(text));
			}
			catch (Exception)
			{
				result = dflt;
			}
			return result;
		}

		/// <summary>
		/// Only a null lookup gets dflt; an empty stored value comes back as an empty string.
		/// </summary>
		public string GetStringProperty(string key, string dflt)
		{
			string text = this.properties.Y(key.ToLower());
			string result = (text == null) ? dflt : text;
			return result;
		}

		public string GetDefaultSetting(string key)
		{
			string result = GlobalConfig.DefaultSettings.V(key);
			return result;
		}

		/// <summary>
		/// Names come back as stored, already normalized by StoreProperty or LoadDynamicProperties.
		/// </summary>
		public ResultList<string> GetPropertyNames()
		{
			ResultList<string> names = new ResultList<string>();
			KeyEnumerator keys = this.properties.V();
			while (keys.wC())
			{
				string text = (string)keys.wq();
				names.Add(text);
			}
			return names;
		}

		/// <summary>
		/// Order matters: OAuth is refreshed first, then the request context receives the
		/// parameters, and only then does SendRequest run the script path.
		/// </summary>
		public ResultList<AttributeBag> ExecuteRequest(string sqlPath, QueryParameters props, int type, CommandKind reqState)
		{
			this.EnsureOAuth(reqState);
			bool flag = this.RequestContextInstance != null;
			if (flag)
			{
				this.RequestContextInstance.i(props);
			}
			ResultList<AttributeBag> result = this.SendRequest(sqlPath, props, type, reqState);
			return result;
		}

		/// <summary>
		/// Same sequence as ExecuteRequest, for an operation object instead of a script path.
		/// </summary>
		public ResultList<AttributeBag> ExecuteCommand(IOperation queryTable, QueryParameters props, int type, CommandKind reqState)
		{
			this.EnsureOAuth(reqState);
			bool flag = this.RequestContextInstance != null;
			if (flag)
			{
				this.RequestContextInstance.i(props);
			}
			ResultList<AttributeBag> result = this.SendRequest(queryTable, props, type, reqState);
			return result;
		}

		/// <summary>
		/// Null and empty stay as they are, so logs still show whether a token exists; any other
		/// value becomes eight asterisks regardless of its length.
		/// </summary>
		private static string MaskSecret(string value)
		{
			return string.IsNullOrEmpty(value) ? value : "********";
		}

		/// <summary>
		/// Skips authentication for Info and Disconnect requests, and for Schema requests unless
		/// UseOAuthForSchemaQuery is set. Otherwise it authenticates when an OAuth manager exists
		/// and ShouldUseOAuth is true, then logs the persisted token properties at level 5 with
		/// tokens and secrets masked; timestamp and expiry are logged as they are.
		/// </summary>
		private void EnsureOAuth(CommandKind reqState)
		{
			bool flag = GlobalConfig.DefaultSettings.T("UseOAuthForSchemaQuery");
			bool flag2 = reqState == CommandKind.Schema;
			bool flag3 = reqState == CommandKind.Info;
			bool flag4 = reqState == CommandKind.Disconnect;
			bool flag5 = flag3 || (flag2 && !flag) || flag4;
			bool flag6 = flag5 || this.OAuth == null || !this.OAuth.ShouldUseOAuth();
			if (!flag6)
			{
				this.OAuth.Authenticate();
				this.LogMessage(string.Concat(new string[]
				{
					"_persist_oauthaccesstoken: [",
					DataConnection.MaskSecret(this.GetProperty("_persist_oauthaccesstoken")),
					"], _persist_oauthaccesstokensecret: [",
					DataConnection.MaskSecret(this.GetProperty("_persist_oauthaccesstokensecret")),
					"], _persist_token_timestamp: [",
					this.GetProperty("_persist_token_timestamp"),
					"], _persist_oauthexpiresin: [",
					this.GetProperty("_persist_oauthexpiresin"),
					"], _persist_oauthrefreshtoken: [",
					DataConnection.MaskSecret(this.GetProperty("_persist_oauthrefreshtoken")),
					"]"
				}), 5);
			}
		}

		/// <summary>
		/// Every execution through ExecuteRequest or ExecuteCommand passes here. It makes sure a
		/// CommandRunner exists, creates a fresh request state, installs the handler chain, sets
		/// the method from type, copies pseudo: properties onto the input, checks an optional query
		/// condition, runs an operation or a script, may apply a client-side filter, and marks
		/// IsPartialResult when MaxResultRows is exceeded.
		/// </summary>
		internal ResultList<AttributeBag> SendRequest(object request, QueryParameters props, int type, CommandKind reqState)
		{
			bool flag = props == null;
			if (flag)
			{
				props = new QueryParameters();
			}
			bool flag2 = this.CommandRunnerInstance == null;
			if (flag2)
			{
				// A connection used before InitializeConnection initializes itself here on its
				// first request.
				this.InitializeConnection();
			}
			this.CommandRunnerInstance.F();
			((nmP)this.CommandRunnerInstance.r()).k().g.bgp = true;
			((nmP)this.CommandRunnerInstance.r()).k().g.q = true;
			bool flag3 = false;
			// pageStartTicks is reset per request so LogPageProgress times each page on its own.
			this.pageStartTicks = TimeProvider.n();
			// flag3 carries whether '@info' is among the parameters into the new request state.
			bool flag4 = props.Contains("@info");
			if (flag4)
			{
				flag3 = true;
			}
			sI requestState = new sI(this.CommandRunnerInstance.r(), flag3);
			this.CommandRunnerInstance.l(requestState);
			bool flag5 = this.properties != null;
			if (flag5)
			{
				// Only Connect requests get every connection property as a parameter, so
				// sys_connect sees the full configuration while other scripts see only explicit
				// parameters.
				bool flag6 = reqState == CommandKind.Connect;
				if (flag6)
				{
					AttributeBag info = this.CommandRunnerInstance.S();
					info.CopyFrom(this.CommandRunnerInstance.i());
					KeyEnumerator keys = this.properties.V();
					while (keys.wC())
					{
						string text = (string)keys.wq();
						props.D(text, this.properties.Y(text));
					}
				}
				// The handler array is sized in a first pass and filled in a second, in a fixed
				// order: the sX wrapper around this connection, then the request context, the auth
				// handler and the logging handler when each is present.
				int num = 1;
				flag5 = (this.RequestContextInstance != null);
				if (flag5)
				{
					CommandDefinition definition = this.RequestContextInstance.k();
					bool flag7 = definition.qh() != null;
					if (flag7)
					{
						this.hasQueryHint = true;
					}
					num++;
				}
				flag5 = (this.authHandler != null);
				if (flag5)
				{
					num++;
				}
				flag5 = (this.loggingHandler != null);
				if (flag5)
				{
					num++;
				}
				sm[] array = new sm[num];
				num = 0;
				array[num++] = new sX(this);
				flag5 = (this.RequestContextInstance != null);
				if (flag5)
				{
					array[num++] = this.RequestContextInstance;
				}
				flag5 = (this.authHandler != null);
				if (flag5)
				{
					array[num++] = this.authHandler;
				}
				flag5 = (this.loggingHandler != null);
				if (flag5)
				{
					array[num++] = this.loggingHandler;
				}
				this.CommandRunnerInstance.r(array);
			}
			// type maps to @x-http-method: 0 GET, 1 POST, 2 MERGE, 3 DELETE, 4 GETDELETED; any
			// other value sets no method.
			int i = type;
			switch (i)
			{
			case 0:
				props.D("@x-http-method", "GET");
				break;
			case 1:
				props.D("@x-http-method", "POST");
				break;
			case 2:
				props.D("@x-http-method", "MERGE");
				break;
			case 3:
				props.D("@x-http-method", "DELETE");
				break;
			case 4:
				props.D("@x-http-method", "GETDELETED");
				break;
			}
			this.CommandRunnerInstance.W(props);
			KeyEnumerator pseudoKeys = this.properties.V();
			((nUq)this.CommandRunnerInstance.i()).V(true);
			// Example: a property 'pseudo:region' set to 'EU' puts attribute 'region' with value
			// 'EU' on the runner's input.
			while (pseudoKeys.wC())
			{
				string key = (string)pseudoKeys.wq();
				bool flag8 = key.ToLower().StartsWith("pseudo:");
				if (flag8)
				{
					string tableColumn = StringHelper.W(key, "pseudo:".Length);
					this.CommandRunnerInstance.i().SetAttr(tableColumn, this.properties.Y(key));
				}
			}
			// For queries, a condition on c().bdp evaluated with Identity can end the request
			// early: false returns an empty list without running the script, and true removes the
			// condition so it is not applied again.
			bool flag9 = reqState == CommandKind.Query && this.RequestContextInstance != null;
			if (flag9)
			{
				CommandDefinition definition2 = this.RequestContextInstance.k();
				bool flag10 = definition2.c() != null && definition2.c().bdp != null;
				if (flag10)
				{
					object obj = definition2.c().bdp.qZ(this.Identity);
					bool flag11 = obj != null;
					if (flag11)
					{
						bool flag12 = obj.Equals(false);
						if (flag12)
						{
							return new ResultList<AttributeBag>();
						}
						bool flag13 = obj.Equals(true);
						if (flag13)
						{
							definition2.c().bdp = null;
						}
					}
				}
				// Each column definition of b() writes its name, types, key flag, size,
				// nullability, default and autoincrement onto the '#'-suffixed input attributes;
				// null size, default and autoincrement become empty strings.
				bool flag14 = definition2.b() != null;
				if (flag14)
				{
					AttributeBag input = this.CommandRunnerInstance.i();
					((nUq)input).V(true);
					Enumerator<oZ> enumerator = definition2.b().y.k();
					try
					{
						while (enumerator.MoveNext())
						{
							oZ current = enumerator.Current;
							input.SetAttr("columnname#", current.k);
							input.SetAttr("datatype#", current.S);
							input.SetAttr("rsbdatatype#", current.r());
							input.SetAttr("iskey#", current.H + "");
							input.SetAttr("columnsize#", (current.X == null) ? "" : current.X);
							input.SetAttr("isnullable#", current.d + "");
							input.SetAttr("columndefault#", (current.P == null) ? "" : current.P);
							input.SetAttr("autoincrement#", (current.F == null) ? "" : current.F);
						}
					}
					finally
					{
						bool flag15 = enumerator != null;
						if (flag15)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
			}
			flag9 = (request is IOperation);
			if (flag9)
			{
				this.CommandRunnerInstance.n((IOperation)request);
			}
			else
			{
				string text2 = (string)request;
				// A script path runs as given when reqState is None or SettingsFile.E() is true
				// for it. Otherwise the name is resolved against the data folder and run from disk
				// if FormatHelpers.wj accepts it, or its text is taken from the schema provider.
				flag9 = (reqState != CommandKind.None && !new SettingsFile(text2).E());
				if (!flag9)
				{
					this.RunScript(text2);
				}
				else
				{
					string cacheFilePath = this.ResolveFilePath(this.GetDataFolder(), false);
					string text3 = FormatHelpers.c(this.CommandRunnerInstance.r(), text2);
					string text4 = FormatHelpers.Y(this.CommandRunnerInstance.r(), text2);
					string text5 = FormatHelpers.E(cacheFilePath, text3);
					flag9 = FormatHelpers.wj(text5);
					if (flag9)
					{
						this.RunScript(text5);
					}
					else
					{
						string text6 = this.GetSchemaProvider().GetScript(text3);
						flag9 = FormatHelpers.jY(text6);
						// When the provider has no script either, the request fails with 'Invalid
						// object name', prefixed with the multi-schema name when one is set, e.g.
						// 'sales.Orders'.
						if (flag9)
						{
							string text7 = text4;
							string text8 = this.GetMultiSchemaName();
							flag9 = (text8 != null && text8.Length > 0);
							if (flag9)
							{
								text7 = text8 + "." + text7;
							}
							throw ConnectionErrors.V("ConnectionException", "Invalid object name '{0}'.", new object[]
							{
								text7
							});
						}
						this.RunTableDefinition(text6, text3, cacheFilePath);
					}
				}
			}
			this.lastResultInfo = requestState.Q();
			ResultList<AttributeBag> results = requestState.c();
			// The client filter applies only to GET requests on a script path whose last row
			// carries filter@client and whose request context names a Table; errors while
			// filtering are swallowed and the unfiltered rows are returned.
			flag9 = (i == 0 && results.F() > 0 && !FormatHelpers.jY(results.V(results.F() - 1).GetAttr("filter@client")) && !FormatHelpers.jY(this.RequestContextInstance.qI("Table")) && request is string);
			if (flag9)
			{
				try
				{
					results = this.ApplyClientFilter(results, props, (string)request);
				}
				catch (Exception)
				{
				}
			}
			requestState.j();
			this.CommandRunnerInstance.F();
			// IsPartialResult is reset on every call, so it always describes the latest request.
			this.IsPartialResult = false;
			// Only Query requests can be partial; with MaxResultRows 100, results.F() of 101 sets
			// the flag, and -1 turns the check off.
			flag9 = (this.MaxResultRows != -1 && results.F() > this.MaxResultRows && reqState == CommandKind.Query);
			if (flag9)
			{
				this.IsPartialResult = true;
			}
			return results;
		}

		/// <summary>
		/// Runs the filter through a separate, freshly initialized DataConnection wired into a new
		/// CommandRunner, which the finally block always resets. rows@next from the last row seeds
		/// a PageState, and when filtering leaves nothing while a next-page token exists, the next
		/// page is fetched at once through ExecutePage, which also replaces PendingPage and
		/// RequestContextInstance.
		/// </summary>
		private ResultList<AttributeBag> ApplyClientFilter(ResultList<AttributeBag> sarr, QueryParameters props, string sourceTable)
		{
			DataConnection filterConnection = new DataConnection();
			CommandRunner commandRunner;
			PageState paginationInfo;
			try
			{
				filterConnection.InitializeConnection();
				bool flag = props == null;
				if (flag)
				{
					props = new QueryParameters();
				}
				commandRunner = new CommandRunner((string)null, (string)null, DataConnection.GetLogLevel());
				sm[] array = new sX[1];
				array[0] = new sX(filterConnection);
				commandRunner.r(array);
				oW service = new oW(commandRunner.r());
				paginationInfo = new PageState();
				paginationInfo.n = sarr.V(sarr.F() - 1).GetAttr("rows@next");
				bool flag2 = paginationInfo.n == null;
				if (flag2)
				{
					paginationInfo.n = "";
				}
				props.D("rows@next", paginationInfo.n);
				paginationInfo.Y = props;
				paginationInfo.v = sourceTable;
				paginationInfo.B = this.RequestContextInstance;
				ResultList<AttributeBag> filtered = this.FilterWithService(sarr, service, this.RequestContextInstance.qI("Table"));
				bool flag3 = (filtered != null && filtered.F() != 0) || FormatHelpers.jY(paginationInfo.n);
				if (!flag3)
				{
					filtered = this.ExecutePage(paginationInfo);
				}
				ResultList<AttributeBag> result = filtered;
				return result;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				filterConnection.ResetConnection();
			}
		}

		/// <summary>
		/// Hands the rows, the table's columns, the filter@client text of the last row and
		/// Store.W() to service.u, so Store must be set, which InitializeConnection does only when
		/// a cache connection resolves.
		/// </summary>
		private ResultList<AttributeBag> FilterWithService(ResultList<AttributeBag> sarr, oW service, string tablename)
		{
			sarr = service.u(sarr, this.GetColumns(tablename), tablename, sarr.V(sarr.F() - 1).GetAttr("filter@client"), this.Store.W());
			service.Y(tablename);
			return sarr;
		}

		/// <summary>
		/// Runs script text obtained from the schema provider rather than a file; the request
		/// context receives the location before the definition executes.
		/// </summary>
		private void RunTableDefinition(string tableDefinitionPath, string tableName, string cacheFilePathName)
		{
			OperationContext context = this.CommandRunnerInstance.r();
			RequestContext requestContext = ((nmP)context).k();
			nXe definition = new nXe((string)null);
			requestContext.EC().bgo = true;
			requestContext.EC().I = this.GetLocation();
			definition.B(cacheFilePathName, tableName, tableDefinitionPath, null, null);
			definition.T(requestContext);
		}

		private void RunScript(string sqlPath)
		{
			OperationContext context = this.CommandRunnerInstance.r();
			((nmP)context).H(sqlPath);
		}

		public void ClearPendingPage()
		{
			this.PendingPage = null;
		}

		/// <summary>
		/// With includeOauthProps true this is the form used for connectionKey.
		/// </summary>
		internal string BuildConnectionString(bool includeOauthProps)
		{
			string result = this.FormatConnectionString(includeOauthProps, false);
			return result;
		}

		/// <summary>
		/// Builds key="value" pairs joined by ';' in sorted key order, so the same settings give
		/// the same string. Empty values and the connectionobject key are skipped. With
		/// includeOauthProps, keys starting with '_' and keys IsCacheKeyProperty rejects are left
		/// out, so token refreshes and '_userconnection' do not change connectionKey.
		/// </summary>
		internal string FormatConnectionString(bool includeOauthProps, bool masked)
		{
			XmlBuilder builder = new XmlBuilder();
			CellCollection names = new CellCollection();
			KeyEnumerator keys = this.properties.V();
			while (keys.wC())
			{
				string text = (string)keys.wq();
				names.Add(text);
			}
			names.Sort();
			int i = 0;
			while (i < names.j())
			{
				string text = (string)names.x(i);
				string text2 = this.properties.Y(text);
				bool flag = text2.Equals("") || text.Equals(DataConnection.ConnectionObjectKey);
				if (!flag)
				{
					bool flag2 = includeOauthProps && text.StartsWith("_");
					bool flag3 = includeOauthProps && !this.IsCacheKeyProperty(text);
					if (!flag2 && !flag3)
					{
						string lowerKey = text.ToLower();
						// When masked, values of keys containing password, secret or token are
						// passed through FormatHelpers.F with '.' and '*' before quoting;
						// OpenConnection logs this masked form.
						bool flag4 = masked && (lowerKey.Contains("password") || lowerKey.Contains("secret") || lowerKey.Contains("token"));
						if (flag4)
						{
							text2 = FormatHelpers.F(text2, ".", "*");
						}
						// Embedded quotes are doubled inside the quotes, so a"b is written as
						// "a""b".
						text2 = "\"" + text2.Replace("\"", "\"\"") + "\"";
						bool flag5 = builder.D() > 0;
						if (flag5)
						{
							builder.wN(";");
						}
						builder.wN(FormatHelpers.lY("{0}={1}", new string[]
						{
							text,
							text2
						}));
					}
				}
				i++;
			}
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Clears PendingPage when the last row has no rows@next, or when it repeats the token of
		/// the page just fetched, so a source that keeps returning the same token ends paging
		/// instead of repeating it. Otherwise the token goes into props and a new PageState holding
		/// props, language and the request context.
		/// </summary>
		public void SetNextPage(AttributeBag lastResult, QueryParameters props, string language, RequestContext2 shouldExecuteAsCacheQueryForPaging)
		{
			string attr = lastResult.GetAttr("rows@next");
			bool flag = attr == null || attr.Equals("");
			if (flag)
			{
				this.PendingPage = null;
			}
			else
			{
				bool flag2 = this.PendingPage != null && attr.Equals(this.PendingPage.n);
				if (flag2)
				{
					this.PendingPage = null;
				}
				else
				{
					props.D("rows@next", attr);
					this.PendingPage = new PageState
					{
						n = attr,
						Y = props,
						B = shouldExecuteAsCacheQueryForPaging,
						v = language,
					};
				}
			}
		}

		public ResultList<AttributeBag> GetSchema(RequestType serviceResource, string st)
		{
			ResultList<AttributeBag> tables = this.GetSchemaWithOptions(serviceResource, st, false, false);
			return tables;
		}

		/// <summary>
		/// Always logs; QuerySchema is called with logQuery true.
		/// </summary>
		public ResultList<AttributeBag> GetSchemaWithOptions(RequestType serviceResource, string st, bool useSimpleColumns, bool includeHidden)
		{
			ResultList<AttributeBag> tables = this.QuerySchema(serviceResource, st, useSimpleColumns, true, includeHidden);
			return tables;
		}

		/// <summary>
		/// Lists tables or views matching st while holding the global syncRoot, so schema queries
		/// of all connections in the process run one at a time. Sources are tried in order: the
		/// cached entry for st, script files and embedded scripts, then the sys_tables or sys_views
		/// script, read from the metadata cache database when CacheMetadata is on and otherwise run
		/// and written back.
		/// </summary>
		public ResultList<AttributeBag> QuerySchema(RequestType serviceResource, string st, bool useSimpleColumns, bool logQuery, bool includeHidden)
		{
			ResultList<AttributeBag> result;
			lock (DataConnection.syncRoot)
			{
				XmlBuilder log = new XmlBuilder();
				log.wN(string.Concat(new string[]
				{
					"Executed table schema query: Table Pattern: [",
					st,
					"], "
				}));
				long num = TimeProvider.n();
				// flag marks a specific pattern; with one, the sys script is skipped once the
				// scripts found the name, and at most one table is returned.
				bool flag = !FormatHelpers.jY(st);
				ResultList<AttributeBag> tables = new ResultList<AttributeBag>();
				try
				{
					QueryParameters parameters = new QueryParameters();
					ResultList<AttributeBag> candidates = new ResultList<AttributeBag>();
					List<string> list = new List<string>();
					AttributeBag cachedTable = this.GetCachedTable(this.connectionKey, st, serviceResource, this.SchemaCacheSeconds);
					bool flag2 = cachedTable != null;
					if (flag2)
					{
						bool flag3 = ValueConverter.l(cachedTable.GetAttr("IsHidden"));
						// A hidden cached table is not used when includeHidden is false, so the
						// lookup falls through to the script scan, which finds and drops it again.
						bool flag4 = flag3 && !includeHidden;
						if (!flag4)
						{
							candidates.Add(cachedTable);
							list.Add(st.ToUpper());
						}
					}
					bool flag5 = candidates.F() <= 0;
					if (flag5)
					{
						string text = "";
						string text2 = "";
						// JSON_DOCUMENT reads sys_views; JSON_COLLECTION and any other request
						// type read sys_tables.
						switch (serviceResource)
						{
						case RequestType.JSON_DOCUMENT:
							text = "sys_views.rsd";
							text2 = "sys_views";
							break;
						case RequestType.JSON_COLLECTION:
						default:
							text = "sys_tables.rsd";
							text2 = "sys_tables";
							break;
						}
						bool flag7 = false;
						ResultList<AttributeBag> scriptTables = this.GetSchemaTablesFiltered(serviceResource, st);
						Enumerator<AttributeBag> enumerator = scriptTables.k();
						try
						{
							while (enumerator.MoveNext())
							{
								AttributeBag table = enumerator.Current;
								string text3 = table.GetAttr("TableName");
								bool flag8 = ValueConverter.l(table.GetAttr("IsHidden"));
								// Each scanned table is cached before the hidden check, so cached
								// lookups later still find hidden tables for callers that include
								// them.
								this.CacheTable(this.connectionKey, text3, table, serviceResource, this.SchemaCacheSeconds);
								bool flag9 = flag8 && !includeHidden;
								if (!flag9)
								{
									bool flag6 = text3 != null && text3.Length > 0;
									if (flag6)
									{
										candidates.Add(table);
										list.Add(text3.ToUpper());
									}
								}
							}
						}
						finally
						{
							bool flag10 = enumerator != null;
							if (flag10)
							{
								((IDisposable)enumerator).Dispose();
							}
						}
						bool flag11 = flag && list.Count > 0;
						if (flag11)
						{
							flag7 = true;
						}
						bool flag12 = !flag7 && (FormatHelpers.wj(FormatHelpers.E(this.GetDataFolder(), text)) || this.GetSchemaProvider().HasScript(text));
						if (flag12)
						{
							string key = FormatHelpers.E(this.GetDataFolder(), text);
							if (flag)
							{
								// The pattern is passed as the TableName parameter only when
								// given; otherwise the sys script is asked for all tables.
								parameters.D("TableName", st);
							}
							ResultList<AttributeBag> sysTables = null;
							CacheDb cacheDb = null;
							try
							{
								bool flag13 = this.IsCacheMetadataEnabled();
								if (flag13)
								{
									cacheDb = this.OpenCacheDb(this.GetCacheProvider(), this.GetCacheConnection());
									try
									{
										sysTables = this.ReadCachedRows(cacheDb, text2, st);
									}
									catch (Exception)
									{
										sysTables = null;
									}
								}
								// An empty or failed cache read falls back to running the script,
								// and the fresh rows are written back; write failures are ignored.
								bool flag14 = sysTables == null || sysTables.F() < 1;
								if (flag14)
								{
									IOperation operation = null;
									bool flag15 = GlobalConfig.ProviderRegistry != null && GlobalConfig.ProviderRegistry.ContainsKey(key);
									if (flag15)
									{
										operation = (IOperation)ProviderFactory.G(GlobalConfig.ProviderRegistry.Y(key));
									}
									bool flag16 = operation == null;
									if (flag16)
									{
										sysTables = this.ExecuteRequest(key, parameters, 0, CommandKind.Schema);
									}
									else
									{
										sysTables = this.ExecuteCommand(operation, parameters, 0, CommandKind.Schema);
									}
									bool flag17 = this.IsCacheMetadataEnabled();
									if (flag17)
									{
										try
										{
											this.WriteCachedRows(cacheDb, text2, sysTables);
										}
										catch (Exception)
										{
										}
									}
								}
							}
							finally
							{
								this.CloseCacheDb(cacheDb);
							}
							enumerator = sysTables.k();
							try
							{
								while (enumerator.MoveNext())
								{
									AttributeBag table2 = enumerator.Current;
									string text4 = table2.GetAttr("TableName");
									// Names already found through scripts take precedence: a sys
									// row is added only when its upper-cased name is not in list
									// yet.
									bool flag18 = text4 != null && text4.Length > 0 && !list.Contains(text4.ToUpper());
									if (flag18)
									{
										string value = table2.GetAttr("TableName");
										bool flag19 = ValueConverter.l(table2.GetAttr("IsHidden"));
										this.CacheTable(this.connectionKey, text4, table2, serviceResource, this.SchemaCacheSeconds);
										bool flag20 = flag19 && !includeHidden;
										if (!flag20)
										{
											list.Add(value);
											candidates.Add(table2);
										}
									}
								}
							}
							finally
							{
								bool flag21 = enumerator != null;
								if (flag21)
								{
									((IDisposable)enumerator).Dispose();
								}
							}
						}
					}
					// SortTables defaults to true; output order follows the sorted names in list,
					// not the order of candidates.
					bool flag22 = GlobalConfig.DefaultSettings.l("SortTables", true);
					if (flag22)
					{
						bool flag23 = list.Count > 1;
						if (flag23)
						{
							list.Sort();
						}
					}
					string name = "TableName";
					using (List<string>.Enumerator enumerator2 = list.GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							string text5 = enumerator2.Current;
							Enumerator<AttributeBag> enumerator3 = candidates.k();
							try
							{
								while (enumerator3.MoveNext())
								{
									AttributeBag responseTable = enumerator3.Current;
									string attr = responseTable.GetAttr(name);
									bool flag24 = FormatHelpers.lN(attr, text5);
									if (flag24)
									{
										// With a pattern, only a row whose name passes
										// FormatHelpers.lN against st is emitted, and the inner
										// break stops at the first candidate matching each name,
										// so a name listed twice in candidates yields one entry.
										bool flag25 = flag && !FormatHelpers.lN(attr, st);
										if (!flag25)
										{
											bool flag26 = !useSimpleColumns;
											if (flag26)
											{
												tables.Add(responseTable);
											}
											else
											{
												string text6 = this.GetSchemaName();
												bool flag27 = this.IsUpperCaseIdentifiers();
												if (flag27)
												{
													bool flag28 = attr != null;
													if (flag28)
													{
														attr = attr.ToUpper();
													}
													bool flag29 = text6 != null;
													if (flag29)
													{
														text6 = text6.ToUpper();
													}
												}
												// Simple rows are rebuilt with Capabilities.W from
												// catalog, schema, name, request type and the
												// Properties attribute instead of returning the
												// scanned row.
												AttributeBag responseTable2 = Capabilities.W(this.GetCatalogName(), text6, attr, serviceResource, responseTable.GetAttr("Properties"));
												tables.Add(responseTable2);
											}
											break;
										}
									}
								}
							}
							finally
							{
								bool flag30 = enumerator3 != null;
								if (flag30)
								{
									((IDisposable)enumerator3).Dispose();
								}
							}
							bool flag31 = flag && tables.F() > 0;
							if (flag31)
							{
								break;
							}
						}
					}
				}
				catch (Exception ex3)
				{
					// On failure the accumulated log text is written at level 0 when logQuery is
					// set, and the exception is rethrown.
					log.wN("Error: " + FormatHelpers.oC(ex3));
					if (logQuery)
					{
						this.LogMessage(log.ToString(), 0);
					}
					throw ex3;
				}
				long num2 = TimeProvider.n();
				// The elapsed time is the difference of two TimeProvider.n() readings and is
				// labelled ms in the log.
				log.wN(string.Concat(new object[]
				{
					"Success: ",
					tables.F(),
					" results (",
					num2 - num,
					" ms)"
				}));
				if (logQuery)
				{
					this.LogMessage(log.ToString(), 1);
				}
				result = tables;
			}
			return result;
		}

		public ResultList<AttributeBag> GetSchemaTablesByType(RequestType sr)
		{
			ResultList<AttributeBag> tables = this.GetSchemaTablesFiltered(sr, null);
			return tables;
		}

		/// <summary>
		/// Collects script names as table rows. For a request type other than Root, only .rsd
		/// scripts whose methods map to that type are taken; for Root, only scripts not ending in
		/// .rsd. Folder files come first and their names go into added, so an embedded script of
		/// the same name is skipped, and embedded names starting with SYS_ are always skipped.
		/// </summary>
		public ResultList<AttributeBag> GetSchemaTablesFiltered(RequestType sr, string sourceTable)
		{
			bool flag = sr != RequestType.Root;
			ResultList<string> added = new ResultList<string>();
			ResultList<AttributeBag> tables = new ResultList<AttributeBag>();
			ResultList<AttributeBag> files = new ResultList<AttributeBag>();
			bool flag2 = this.GetLocation() != null && this.GetLocation() != "";
			if (flag2)
			{
				files = this.GetScriptFiles();
			}
			bool flag3 = false;
			flag2 = !FormatHelpers.jY(sourceTable);
			for (int i = 0; i < files.F(); i++)
			{
				AttributeBag file = files.V(i);
				string text = this.GetFileNameWithoutExtension(file.GetAttr("rsb:filename"));
				bool flag4 = flag2 && !text.ToLower().Equals(sourceTable.ToLower());
				if (!flag4)
				{
					flag4 = (text != null && this.IsUpperCaseIdentifiers());
					if (flag4)
					{
						text = text.ToUpper();
					}
					bool flag5 = this.IsRsdFile(file.GetAttr("rsb:filename"));
					flag4 = (flag && flag5);
					if (flag4)
					{
						RequestType cs = this.GetRequestType(file.GetAttr("rsb:methods"));
						AttributeBag table = oX.n();
						flag4 = (sr == cs);
						if (flag4)
						{
							added.Add(text.ToUpper());
							table.SetAttr("TableName", text);
							table.SetAttr("Properties", file.GetAttr("rsb:properties"));
							tables.Add(table);
						}
					}
					else
					{
						bool flag6 = flag || flag5;
						if (!flag6)
						{
							AttributeBag table2 = oX.n();
							added.Add(text.ToUpper());
							table2.SetAttr("TableName", text);
							table2.SetAttr("Properties", file.GetAttr("rsb:properties"));
							tables.Add(table2);
						}
					}
					// With sourceTable set, the first file whose name matches ends the scan, even
					// when its type did not match, and embedded scripts are then not consulted.
					flag4 = flag2;
					if (flag4)
					{
						flag3 = true;
						break;
					}
				}
			}
			flag2 = !flag3;
			if (flag2)
			{
				ResultList<AttributeBag> scripts = this.GetEmbeddedScripts(sourceTable);
				for (int j = 0; j < scripts.F(); j++)
				{
					string text2 = scripts.V(j).GetAttr("embeddedname");
					string text3 = this.GetFileNameWithoutExtension(text2);
					bool flag7 = text3 != null && this.IsUpperCaseIdentifiers();
					if (flag7)
					{
						text3 = text3.ToUpper();
					}
					// added holds upper-cased names, so the embedded name is upper-cased before
					// the comparison.
					bool flag8 = added.Contains(this.GetFileNameWithoutExtension(text2.ToUpper()));
					if (!flag8)
					{
						bool flag9 = text2.ToUpper().StartsWith("SYS_");
						if (!flag9)
						{
							// EndsWith is case-sensitive here; GetEmbeddedScripts builds
							// embeddedname with an upper-case '.RSD' or '.RSB' suffix, so the test
							// matches.
							bool flag10 = flag && text2.EndsWith(".RSD");
							if (flag10)
							{
								AttributeBag table3 = oX.n();
								RequestType cs = this.GetRequestType(scripts.V(j).GetAttr("info:methods"));
								flag10 = (sr == cs);
								if (flag10)
								{
									added.Add(this.GetFileNameWithoutExtension(text2).ToUpper());
									table3.SetAttr("TableName", text3);
									table3.SetAttr("Properties", scripts.V(j).GetAttr("info:properties"));
									tables.Add(table3);
								}
							}
							else
							{
								flag10 = (flag || text2.EndsWith(".RSD"));
								if (!flag10)
								{
									AttributeBag table4 = oX.n();
									added.Add(this.GetFileNameWithoutExtension(text2).ToUpper());
									table4.SetAttr("TableName", text3);
									table4.SetAttr("Properties", scripts.V(j).GetAttr("info:properties"));
									tables.Add(table4);
								}
							}
						}
					}
				}
			}
			return tables;
		}

		/// <summary>
		/// Runs every script the schema provider lists in info mode and keeps the first info row of
		/// each, tagged with embeddedname: info:name with spaces removed plus '.RSD' when the
		/// script name ends with '.RSD', else '.RSB'. With sourceTable only the script with that
		/// base name (compared lower-case) runs, and the loop stops after it. A script returning no
		/// rows throws.
		/// </summary>
		private ResultList<AttributeBag> GetEmbeddedScripts(string sourceTable)
		{
			QueryParameters parameters = new QueryParameters();
			ScriptCatalog catalog = this.GetSchemaProvider();
			string[] array = catalog.GetScriptNames();
			ResultList<AttributeBag> scripts = new ResultList<AttributeBag>();
			parameters.D("@info", "1");
			bool flag = !FormatHelpers.jY(sourceTable);
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i];
				string text2 = this.GetFileNameWithoutExtension(text);
				bool flag2 = flag && !text2.ToLower().Equals(sourceTable.ToLower());
				if (!flag2)
				{
					AttributeBag responseTable = null;
					ResultList<AttributeBag> info = this.ExecuteRequest(text, parameters, 1, CommandKind.Info);
					bool flag3 = info.F() > 0;
					if (flag3)
					{
						responseTable = info.V(0);
					}
					else
					{
						throw ConnectionErrors.V("ConnectionException", "Unable to get the info item.", new object[0]);
					}
					string text3 = responseTable.GetAttr("info:name");
					text3 = text3.Replace(" ", "");
					bool flag4 = text.EndsWith(".RSD");
					if (flag4)
					{
						text3 += ".RSD";
					}
					else
					{
						text3 += ".RSB";
					}
					responseTable.SetAttr("embeddedname", text3);
					scripts.Add(responseTable);
					if (flag)
					{
						break;
					}
				}
			}
			return scripts;
		}

		private string GetFileNameWithoutExtension(string path)
		{
			return Path.GetFileNameWithoutExtension(path);
		}

		/// <summary>
		/// Maps a script's method list to a request type: an empty list gives JSON_DOCUMENT. A
		/// comma list must contain 'GET' after upper-casing, giving JSON_COLLECTION when
		/// methods.j() is above one and JSON_DOCUMENT otherwise. A single method must pass
		/// StringHelper.m against 'GET' and gives JSON_DOCUMENT. Example: 'GET' alone is
		/// JSON_DOCUMENT, 'POST' alone throws.
		/// </summary>
		private RequestType GetRequestType(string method)
		{
			CellCollection methods = new CellCollection();
			bool flag = method == null || method == "";
			RequestType result;
			if (flag)
			{
				result = RequestType.JSON_DOCUMENT;
			}
			else
			{
				bool flag2 = method.Contains(",");
				if (flag2)
				{
					string[] array = FormatHelpers.p(method, true, ", ");
					for (int i = 0; i < array.Length; i++)
					{
						string text = array[i];
						methods.Add(text.ToUpper());
					}
					bool flag3 = methods.Contains("GET");
					if (flag3)
					{
						bool flag4 = methods.j() > 1;
						if (flag4)
						{
							result = RequestType.JSON_COLLECTION;
						}
						else
						{
							result = RequestType.JSON_DOCUMENT;
						}
					}
					else
					{
						throw ConnectionErrors.V("ConnectionException", "Invalid method {0} found in the script.", new object[]
						{
							method
						});
					}
				}
				else
				{
					bool flag6 = StringHelper.m(method, "GET");
					if (flag6)
					{
						result = RequestType.JSON_DOCUMENT;
					}
					else
					{
						throw ConnectionErrors.V("ConnectionException", "Invalid method {0} found in the script.", new object[]
						{
							method
						});
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Lists .rsb and .rsd files, compared lower-case with sys_ files skipped, from the folder
		/// FormatHelpers.wA derives from the data folder when a multi-schema name is set, otherwise
		/// from the location. Each file is parsed with nXe to attach rsb:methods and
		/// rsb:properties; a file without operation info gets no methods, which GetRequestType
		/// reads as JSON_DOCUMENT.
		/// </summary>
		private ResultList<AttributeBag> GetScriptFiles()
		{
			string text = this.GetMultiSchemaName();
			string text2 = "";
			ResultList<AttributeBag> files = new ResultList<AttributeBag>();
			bool flag = FormatHelpers.jY(text);
			if (!flag)
			{
				text2 = FormatHelpers.wA(this.GetDataFolder());
			}
			else
			{
				text2 = FormatHelpers.wA(this.GetLocation());
			}
			bool flag2 = text2 != null && !text2.Equals("");
			if (flag2)
			{
				DirectoryInfo directoryInfo = new DirectoryInfo(text2);
				FileInfo[] fileInfos = directoryInfo.GetFiles("*.*");
				for (int i = 0; i < fileInfos.Length; i++)
				{
					FileInfo fileInfo = fileInfos[i];
					string text3 = fileInfo.Name.ToLower();
					bool flag3 = text3.EndsWith(".rsb") || text3.EndsWith(".rsd");
					if (flag3)
					{
						bool flag4 = !text3.StartsWith("sys_");
						if (flag4)
						{
							AttributeBag file = oX.n();
							file.SetAttr("rsb:fullpath", fileInfo.FullName);
							file.SetAttr("rsb:filename", fileInfo.Name);
							files.Add(file);
						}
					}
				}
				Enumerator<AttributeBag> enumerator = files.k();
				try
				{
					while (enumerator.MoveNext())
					{
						AttributeBag current = enumerator.Current;
						string attr = current.GetAttr("rsb:fullpath");
						nXe definition = new nXe(attr);
						definition.l();
						OperationInfo operationInfo = definition.C.F();
						bool flag5 = operationInfo != null;
						if (flag5)
						{
							current.SetAttr("rsb:methods", operationInfo.Methods);
							current.SetAttr("rsb:properties", operationInfo.Properties);
						}
					}
				}
				finally
				{
					bool flag6 = enumerator != null;
					if (flag6)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			return files;
		}

		/// <summary>
		/// FIELDS_EXCLUDING returns the built column list rather than the raw rows.
		/// </summary>
		public ResultList<AttributeBag> GetColumns(string ckey)
		{
			ResultList<AttributeBag> columns = this.GetColumnsByType(ckey, SchemaLoader.ir.FIELDS_EXCLUDING);
			return columns;
		}

		/// <summary>
		/// JSON_COLLECTION scripts yield their INPUT columns, using '*=*' so wildcard-named inputs
		/// are included; STATIC_SQLSERVER tables yield one string column per name in the
		/// PseudoColumns setting; any other kind gives an empty list.
		/// </summary>
		public ResultList<AttributeBag> GetProcedureColumns(string tablename)
		{
			ProcedureKind kind = Capabilities.G(this.GetDataFolder(), this.GetSchemaProvider(), tablename);
			ResultList<AttributeBag> columns = new ResultList<AttributeBag>();
			bool flag = kind == ProcedureKind.JSON_COLLECTION;
			if (flag)
			{
				ResultList<AttributeBag> info = this.QueryColumnsWithPattern(tablename, "*=*");
				Enumerator<AttributeBag> enumerator = info.k();
				try
				{
					while (enumerator.MoveNext())
					{
						AttributeBag current = enumerator.Current;
						string attr = current.GetAttr("info:type");
						bool flag2 = "INPUT".Equals(attr.ToUpper());
						if (flag2)
						{
							columns.Add(current);
						}
					}
				}
				finally
				{
					bool flag3 = enumerator != null;
					if (flag3)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			else
			{
				bool flag4 = kind == ProcedureKind.STATIC_SQLSERVER;
				if (flag4)
				{
					bool flag5 = tablename != null && this.IsUpperCaseIdentifiers();
					if (flag5)
					{
						tablename = tablename.ToUpper();
					}
					string text = GlobalConfig.DefaultSettings.V("PseudoColumns");
					string[] array = FormatHelpers.c(text, true, ',');
					for (int i = 0; i < array.Length; i++)
					{
						string text2 = array[i];
						string text3 = text2;
						bool flag6 = text3 != null && this.IsUpperCaseIdentifiers();
						if (flag6)
						{
							text3 = text3.ToUpper();
						}
						columns.Add(Capabilities.v(this.GetCatalogName(), this.GetSchemaName(), tablename, text3, 0, "string", false, false));
					}
				}
			}
			return columns;
		}

		/// <summary>
		/// 0 maps to FIELDS_EXCLUDING and 1 to FIELDS_AND_PROPERTIES; any other value falls back to
		/// FIELDS_EXCLUDING.
		/// </summary>
		public ResultList<AttributeBag> GetColumnsByMode(string ckey, int type)
		{
			SchemaLoader.ir type2 = SchemaLoader.ir.FIELDS_EXCLUDING;
			bool flag = type == 0;
			if (flag)
			{
				type2 = SchemaLoader.ir.FIELDS_EXCLUDING;
			}
			else
			{
				bool flag2 = type == 1;
				if (flag2)
				{
					type2 = SchemaLoader.ir.FIELDS_AND_PROPERTIES;
				}
			}
			ResultList<AttributeBag> result = this.GetColumnsByType(ckey, type2);
			return result;
		}

		public ResultList<AttributeBag> GetColumnsByType(string tablename, SchemaLoader.ir type)
		{
			ResultList<AttributeBag> columns = this.QueryColumns(tablename, type, false, true);
			return columns;
		}

		/// <summary>
		/// Serialized per table name through GetSyncLock. Caches are aged, then the column cache is
		/// checked; on a miss, STATIC_SQLSERVER tables read sys_tablecolumns and JSON_COLLECTION
		/// scripts read their own info, and the raw rows are cached. FIELDS_AND_PROPERTIES returns
		/// the raw rows; otherwise sys rows go through BuildColumns while script rows are already
		/// built. An empty result throws.
		/// </summary>
		public ResultList<AttributeBag> QueryColumns(string tablename, SchemaLoader.ir type, bool includeHidden, bool logQuery)
		{
			object lockObject = this.GetSyncLock(tablename);
			ResultList<AttributeBag> result;
			lock (lockObject)
			{
				XmlBuilder log = new XmlBuilder();
				log.wN("Executed column schema query: [" + tablename + "]. ");
				long num = TimeProvider.n();
				long num2 = 0L;
				ResultList<AttributeBag> columns = null;
				ResultList<AttributeBag> builtColumns = new ResultList<AttributeBag>();
				ResultList<AttributeBag> rawColumns = new ResultList<AttributeBag>();
				try
				{
					ProcedureKind kind = Capabilities.G(this.GetDataFolder(), this.GetSchemaProvider(), tablename);
					this.ExpireTableCaches(7200);
					rawColumns = this.GetCachedColumns(this.connectionKey, tablename, this.SchemaCacheSeconds);
					bool flag = rawColumns != null;
					if (flag)
					{
						// On a cache hit builtColumns also starts as the raw rows, but
						// STATIC_SQLSERVER rows are still passed through BuildColumns below.
						builtColumns = rawColumns;
					}
					else
					{
						bool flag2 = kind == ProcedureKind.STATIC_SQLSERVER;
						if (flag2)
						{
							rawColumns = this.GetTableColumnsFromCache(tablename);
						}
						else
						{
							bool flag3 = kind == ProcedureKind.JSON_COLLECTION;
							if (flag3)
							{
								rawColumns = this.QueryColumnsByName(tablename);
							}
						}
						// SchemaCacheSeconds is passed as the type, so with the default 3600 only
						// the shared per-key cache is filled, while a duration of 0 also fills
						// TableCaches2.
						this.CacheColumns(this.connectionKey, tablename, rawColumns, this.SchemaCacheSeconds);
					}
					bool flag5 = type == SchemaLoader.ir.FIELDS_AND_PROPERTIES;
					if (flag5)
					{
						columns = rawColumns;
					}
					else
					{
						flag5 = (kind == ProcedureKind.STATIC_SQLSERVER);
						if (flag5)
						{
							builtColumns = this.BuildColumns(tablename, rawColumns, includeHidden);
						}
						else
						{
							flag5 = (kind == ProcedureKind.JSON_COLLECTION);
							if (flag5)
							{
								builtColumns = rawColumns;
							}
						}
						columns = builtColumns;
					}
					bool flag6 = this.RequestContextInstance != null;
					if (flag6)
					{
						// The request context stores the raw rows under the lower-cased table
						// name, unlike the upper-cased keys of the table caches.
						this.RequestContextInstance.t.n(tablename.ToLower(), rawColumns);
					}
					bool flag7 = columns.F() <= 0;
					if (flag7)
					{
						throw ConnectionErrors.V("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[]
						{
							tablename
						});
					}
				}
				catch (Exception ex)
				{
					log.wN("Error: " + FormatHelpers.oC(ex));
					if (logQuery)
					{
						this.LogMessage(log.ToString(), 0);
					}
					throw ex;
				}
				num2 = TimeProvider.n();
				log.wN(string.Concat(new object[]
				{
					"Success: ",
					columns.F(),
					" results (",
					num2 - num,
					" ms)"
				}));
				if (logQuery)
				{
					this.LogMessage(log.ToString(), 1);
				}
				result = columns;
			}
			return result;
		}

		/// <summary>
		/// Returns one row per column that is a key or has a References value. References must
		/// contain a '.', and elements 0 and 1 of FormatHelpers.lj(text, '.') become
		/// ReferencedTableName and ReferencedColumnName; a value without a dot throws.
		/// </summary>
		public ResultList<AttributeBag> GetColumnsWithReferences(string ckey, SchemaLoader.ir type)
		{
			ResultList<AttributeBag> columns = this.GetColumnsByType(ckey, type);
			ResultList<AttributeBag> keys = new ResultList<AttributeBag>();
			for (int i = 0; i < columns.F(); i++)
			{
				AttributeBag column = columns.V(i);
				bool flag = FormatHelpers.O(column.GetAttr("IsKey"), false);
				string text = column.GetAttr("References");
				bool flag2 = !FormatHelpers.jY(text);
				if (flag2)
				{
					bool flag3 = text.IndexOf('.') == -1;
					if (flag3)
					{
						throw ConnectionErrors.V("ConnectionException", "Reference [{0}] does not contain table name and column name.", new object[]
						{
							text
						});
					}
				}
				bool flag4 = flag || flag2;
				if (flag4)
				{
					AttributeBag key = oX.n();
					key.SetAttr("BaseCatalogName", column.GetAttr("BaseCatalogName"));
					key.SetAttr("BaseSchemaName", column.GetAttr("BaseSchemaName"));
					key.SetAttr("TableName", column.GetAttr("TableName"));
					key.SetAttr("ColumnName", column.GetAttr("ColumnName"));
					key.SetAttr("IsKey", column.GetAttr("IsKey"));
					flag4 = flag2;
					if (flag4)
					{
						key.SetAttr("IsForeignKey", "True");
						key.SetAttr("References", text);
						key.SetAttr("ReferencedTableName", FormatHelpers.lj(text, '.')[0]);
						key.SetAttr("ReferencedColumnName", FormatHelpers.lj(text, '.')[1]);
					}
					keys.Add(key);
				}
			}
			ResultList<AttributeBag> result = keys;
			return result;
		}

		/// <summary>
		/// Turns sys_tablecolumns rows into column descriptions. Scale comes from DECIMAL_DIGITS,
		/// then NumericScale, then scale; nullability from IsNullable, then IS_NULLABLE. With
		/// SupportsMultipleSchemas the row's own TableName, or tablename when FormatHelpers.jY
		/// holds for it, is used and the base names are copied. Hidden columns stay only with
		/// includeHidden, and ordinals count kept columns.
		/// </summary>
		public ResultList<AttributeBag> BuildColumns(string tablename, ResultList<AttributeBag> columns, bool includeHidden)
		{
			ResultList<AttributeBag> built = new ResultList<AttributeBag>();
			int num = 0;
			bool flag = GlobalConfig.DefaultSettings.T("SupportsMultipleSchemas");
			bool flag2 = this.IsSchemaNormalized();
			for (int i = 0; i < columns.F(); i++)
			{
				AttributeBag source = columns.V(i);
				string attr = source.GetAttr("SystemDataType");
				attr = this.MapIgnoredType(attr);
				string attr2 = source.GetAttr("DECIMAL_DIGITS");
				bool flag3 = attr2 == null;
				if (flag3)
				{
					attr2 = source.GetAttr("NumericScale");
				}
				bool flag4 = attr2 == null;
				if (flag4)
				{
					attr2 = source.GetAttr("scale");
				}
				string attr3 = source.GetAttr("ColumnSize");
				attr3 = this.AdjustPrecision(attr3, attr);
				attr2 = this.AdjustScale(attr3, attr2, attr);
				string attr4 = source.GetAttr("IsNullable");
				bool flag5 = attr4 == null;
				if (flag5)
				{
					attr4 = source.GetAttr("IS_NULLABLE");
				}
				string text;
				if (flag)
				{
					text = source.GetAttr("TableName");
					bool flag6 = FormatHelpers.jY(text);
					if (flag6)
					{
						text = tablename;
					}
				}
				else
				{
					text = tablename;
				}
				string attr5 = source.GetAttr("IsOwnedByDB");
				bool flag7 = FormatHelpers.O(source.GetAttr("IsHidden"), false);
				// Normalization hides a column only when the schema is normalized, the row is not
				// already hidden, and Normalized is given and FormatHelpers.O reads it as false.
				bool flag8 = flag7 || !flag2;
				if (!flag8)
				{
					string attr6 = source.GetAttr("Normalized");
					flag8 = (FormatHelpers.jY(attr6) || FormatHelpers.O(attr6, true));
					if (!flag8)
					{
						flag7 = true;
					}
				}
				bool flag9 = !includeHidden && flag7;
				if (!flag9)
				{
					string text2 = source.GetAttr("ColumnName");
					bool flag10 = this.IsUpperCaseIdentifiers();
					if (flag10)
					{
						bool flag11 = text2 != null;
						if (flag11)
						{
							text2 = text2.ToUpper();
						}
						bool flag12 = text != null;
						if (flag12)
						{
							text = text.ToUpper();
						}
					}
					AttributeBag column = Capabilities.v(this.GetCatalogName(), this.GetSchemaName(), text, text2, attr3, num++, attr, FormatHelpers.O(source.GetAttr("IsKey"), false), FormatHelpers.O(source.GetAttr("IsReadOnly"), false), attr4, source.GetAttr("Description"), source.GetAttr("Properties"), attr2, FormatHelpers.O(source.GetAttr("IsDBGenerated"), false), attr5, flag7);
					bool flag13 = flag;
					if (flag13)
					{
						DataConnection.CopyAttribute(source, column, "TableName");
						DataConnection.CopyAttribute(source, column, "BaseColumnName");
						DataConnection.CopyAttribute(source, column, "BaseCatalogName");
						DataConnection.CopyAttribute(source, column, "BaseSchemaName");
						DataConnection.CopyAttribute(source, column, "BaseTableName");
					}
					column.SetAttr("References", source.GetAttr("References"));
					built.Add(column);
				}
			}
			return built;
		}

		/// <summary>
		/// A null attribute is not copied, so the value Capabilities.v already put on the column
		/// stays.
		/// </summary>
		private static void CopyAttribute(AttributeBag sourceColumn, AttributeBag column, string name)
		{
			string attr = sourceColumn.GetAttr(name);
			bool flag = attr != null;
			if (flag)
			{
				column.SetAttr(name, attr);
			}
		}

		/// <summary>
		/// Reads a table's columns from sys_tablecolumns, preferring the metadata cache database
		/// when CacheMetadata is on. If that yields nothing and the connection is not offline, the
		/// script runs with TableName set, and with CacheMetadata the rows replace any cached rows
		/// for that table. Cache errors are ignored; offline with an empty cache returns an empty
		/// list.
		/// </summary>
		public ResultList<AttributeBag> GetTableColumnsFromCache(string tablename)
		{
			ResultList<AttributeBag> columns = new ResultList<AttributeBag>();
			string text = "sys_tablecolumns.rsd";
			string text2 = FormatHelpers.E(this.GetDataFolder(), text);
			QueryParameters parameters = new QueryParameters();
			parameters.D("TableName", tablename);
			CacheDb cacheDb = null;
			try
			{
				bool flag = this.IsCacheMetadataEnabled();
				if (flag)
				{
					cacheDb = this.OpenCacheDb(this.GetCacheProvider(), this.GetCacheConnection());
					try
					{
						columns = this.ReadCachedRows(cacheDb, "sys_tablecolumns", tablename) ?? new ResultList<AttributeBag>();
					}
					catch (Exception)
					{
					}
				}
				bool flag2 = columns.F() == 0 && !this.IsOffline();
				if (flag2)
				{
					IOperation operation = null;
					bool flag3 = GlobalConfig.ProviderRegistry != null && GlobalConfig.ProviderRegistry.ContainsKey(text2);
					if (flag3)
					{
						operation = (IOperation)ProviderFactory.G(GlobalConfig.ProviderRegistry.Y(text2));
					}
					bool flag4 = operation == null;
					if (flag4)
					{
						columns = this.ExecuteRequest(text2, parameters, 0, CommandKind.Schema);
					}
					else
					{
						columns = this.ExecuteCommand(operation, parameters, 0, CommandKind.Schema);
					}
					flag4 = this.IsCacheMetadataEnabled();
					if (flag4)
					{
						Enumerator<AttributeBag> enumerator = columns.k();
						try
						{
							while (enumerator.MoveNext())
							{
								AttributeBag column = enumerator.Current;
								// The tablename attribute is the column that ReadCachedRows and
								// ReplaceCachedRows filter on when reading or replacing one
								// table's rows.
								column.SetAttr("tablename", tablename);
							}
						}
						finally
						{
							bool flag5 = enumerator != null;
							if (flag5)
							{
								((IDisposable)enumerator).Dispose();
							}
						}
						try
						{
							this.ReplaceCachedRows(cacheDb, "sys_tablecolumns", columns, tablename);
						}
						catch (Exception)
						{
						}
					}
				}
			}
			finally
			{
				this.CloseCacheDb(cacheDb);
			}
			return columns;
		}

		/// <summary>
		/// Runs sys_disconnect when the folder or provider has it. A failure is logged at level 0
		/// and swallowed so closing can continue; success, or the script being absent, logs the
		/// elapsed time at level 4.
		/// </summary>
		private void RunSysDisconnect()
		{
			XmlBuilder log = new XmlBuilder();
			log.wN("Executed sys_disconnect: ");
			long num = TimeProvider.n();
			string text = "sys_disconnect.rsd";
			ScriptCatalog catalog = this.GetSchemaProvider();
			bool flag = !FormatHelpers.wj(FormatHelpers.E(this.GetDataFolder(), text)) && !catalog.HasScript(text);
			if (!flag)
			{
				string key = FormatHelpers.E(this.GetDataFolder(), text);
				QueryParameters parameters = new QueryParameters();
				IOperation operation = null;
				bool flag2 = GlobalConfig.ProviderRegistry != null && GlobalConfig.ProviderRegistry.ContainsKey(key);
				if (flag2)
				{
					operation = (IOperation)ProviderFactory.G(GlobalConfig.ProviderRegistry.Y(key));
				}
				try
				{
					bool flag3 = operation == null;
					if (flag3)
					{
						this.ExecuteRequest(key, parameters, 0, CommandKind.Disconnect);
					}
					else
					{
						this.ExecuteCommand(operation, parameters, 0, CommandKind.Disconnect);
					}
				}
				catch (Exception ex)
				{
					log.wN(" Error: " + FormatHelpers.oC(ex));
					this.LogMessage(log.ToString(), 0);
					return;
				}
			}
			long num2 = TimeProvider.n();
			log.wN("Success: (" + (num2 - num) + " ms)");
			this.LogMessage(log.ToString(), 4);
		}

		private void CloseCacheDb(CacheDb zdb)
		{
			bool flag = zdb == null;
			if (!flag)
			{
				zdb.V();
			}
		}

		/// <summary>
		/// Deletes the table's earlier rows, matching tablename with quotes doubled, when the cache
		/// table exists, then appends the new rows through WriteCachedRows. The name is upper-cased
		/// under storesuppercaseidentifiers and then lower-cased under storeslowercaseidentifiers.
		/// Returns false for invalid input or any error.
		/// </summary>
		protected internal bool ReplaceCachedRows(CacheDb zdb, string table, ResultList<AttributeBag> columns, string tablename)
		{
			bool flag = false;
			bool flag2 = zdb != null && columns != null && columns.F() != 0 && table != null && !table.Equals("");
			bool result;
			if (flag2)
			{
				bool flag3 = this.GetBoolProperty("storesuppercaseidentifiers", false);
				if (flag3)
				{
					tablename = tablename.ToUpper();
				}
				bool flag4 = this.GetBoolProperty("storeslowercaseidentifiers", false);
				if (flag4)
				{
					tablename = tablename.ToLower();
				}
				try
				{
					bool flag5 = CacheDbHelper.m(zdb, table);
					if (flag5)
					{
						bool flag6 = tablename != null && tablename.Length > 0;
						if (flag6)
						{
							tablename = "tablename = '" + tablename.Replace("'", "''") + "'";
						}
						string text = FormatHelpers.lY("DELETE FROM {0} WHERE ({1})", new string[]
						{
							zdb.H(table),
							tablename
						});
						CacheDbHelper.b(zdb, text);
					}
					flag = this.WriteCachedRows(zdb, table, columns);
				}
				catch (Exception)
				{
					flag = false;
				}
				result = flag;
			}
			else
			{
				result = flag;
			}
			return result;
		}

		/// <summary>
		/// Creates the cache table when it does not exist, with one column per attribute of the
		/// first row typed through zdb.S("string", 2000), then inserts every row with parameters
		/// named zdb.be() plus p1, p2 and so on. The first row fixes the column set, and other rows
		/// supply whatever GetAttr returns for those names. On any error the table goes to
		/// CacheDbHelper.E and false is returned.
		/// </summary>
		private bool WriteCachedRows(CacheDb zdb, string table, ResultList<AttributeBag> columns)
		{
			bool result = false;
			// The table name takes upper case when storesuppercaseidentifiers is set, and
			// otherwise lower case when storeslowercaseidentifiers is set, matching
			// ReadCachedRows.
			bool flag = this.GetBoolProperty("storesuppercaseidentifiers", false);
			if (flag)
			{
				table = table.ToUpper();
			}
			else
			{
				bool flag2 = this.GetBoolProperty("storeslowercaseidentifiers", false);
				if (flag2)
				{
					table = table.ToLower();
				}
			}
			result = false;
			string text = zdb.be();
			int num = 1;
			bool flag3 = zdb != null && columns != null && columns.F() != 0 && table != null && !table.Equals("");
			bool result2;
			if (flag3)
			{
				try
				{
					string text2 = "";
					string text3 = "";
					string text4 = "";
					CellCollection names = new CellCollection();
					string[] array = columns.V(0).ListAttrs();
					for (int i = 0; i < array.Length; i++)
					{
						string text5 = array[i];
						bool flag4 = !text3.Equals("");
						if (flag4)
						{
							text2 += ",";
							text3 += ",";
							text4 += ",";
						}
						names.Add(text5);
						text2 = string.Concat(new string[]
						{
							text2,
							zdb.H(text5),
							" ",
							zdb.S("string", 2000)
						});
						text3 += zdb.H(text5);
						text4 = string.Concat(new object[]
						{
							text4,
							text,
							"p",
							num++
						});
					}
					string text9 = "INSERT INTO " + zdb.H(table) + " (" + text3 + ") VALUES (" + text4 + ")";
					string text10 = "CREATE TABLE " + zdb.H(table) + " (" + text2 + ")";
					bool flag5 = !CacheDbHelper.m(zdb, table);
					if (flag5)
					{
						CacheDbHelper.b(zdb, text10);
					}
					Enumerator<AttributeBag> enumerator = columns.k();
					try
					{
						while (enumerator.MoveNext())
						{
							AttributeBag row = enumerator.Current;
							CellCollection values = new CellCollection();
							for (int j = 0; j < names.j(); j++)
							{
								string text11 = (string)names.H(j);
								string attr = row.GetAttr(text11);
								values.Add(attr);
							}
							CacheDbHelper.G(zdb, text9, values);
						}
					}
					finally
					{
						bool flag6 = enumerator != null;
						if (flag6)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
					result = true;
				}
				catch (Exception)
				{
					bool flag7 = zdb != null;
					if (flag7)
					{
						CacheDbHelper.E(zdb, table);
					}
				}
				result2 = result;
			}
			else
			{
				result2 = result;
			}
			return result2;
		}

		/// <summary>
		/// Returns null only for an empty table name or a null database; otherwise a list, empty
		/// when the cache table does not exist or reading fails, in which case the table also goes
		/// to CacheDbHelper.E. With a tablename, only rows whose tablename column equals it are
		/// read. Null and DBNull become empty strings.
		/// </summary>
		private ResultList<AttributeBag> ReadCachedRows(CacheDb zdb, string table, string tablename)
		{
			ResultList<AttributeBag> rows = new ResultList<AttributeBag>();
			bool flag = table != null && table.Length != 0 && zdb != null;
			ResultList<AttributeBag> result;
			if (flag)
			{
				bool flag2 = tablename == null;
				if (flag2)
				{
					tablename = "";
				}
				bool flag3 = this.GetBoolProperty("storesuppercaseidentifiers", false);
				if (flag3)
				{
					table = table.ToUpper();
					tablename = tablename.ToUpper();
				}
				else
				{
					bool flag4 = this.GetBoolProperty("storeslowercaseidentifiers", false);
					if (flag4)
					{
						table = table.ToLower();
						tablename = tablename.ToLower();
					}
				}
				try
				{
					bool flag5 = CacheDbHelper.m(zdb, table);
					if (flag5)
					{
						bool flag6 = tablename != null && tablename.Length > 0;
						if (flag6)
						{
							tablename = zdb.H("tablename") + "= '" + tablename.Replace("'", "''") + "'";
						}
						string sql = null;
						sql = CacheDbHelper.b(zdb, table, tablename);
						zdb.F(sql, false);
						zdb.n();
						while (zdb.Q())
						{
							ResultElement element = new ResultElement();
							nUq row = new nUq(element);
							row.V(true);
							AttributeBag bag = row;
							int num = zdb.l();
							for (int i = 0; i < num; i++)
							{
								object obj = zdb.S(i);
								bool flag7 = obj == null || obj == DBNull.Value;
								if (flag7)
								{
									obj = "";
								}
								bag.SetAttr(zdb.b(i), obj.ToString());
							}
							rows.Add(bag);
						}
					}
				}
				catch (Exception)
				{
					rows.Clear();
					try
					{
						CacheDbHelper.E(zdb, table);
					}
					catch (Exception)
					{
					}
				}
				result = rows;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Any failure yields null; ReadCachedRows then returns null and the schema methods fall
		/// back to running their scripts.
		/// </summary>
		private CacheDb OpenCacheDb(string provider, string connection)
		{
			CacheDb result = null;
			try
			{
				result = CacheDbHelper.Y(provider, connection, this.CreateCacheOptions());
			}
			catch (Exception)
			{
				result = null;
			}
			CacheDb result2 = result;
			return result2;
		}

		/// <summary>
		/// Wraps InitializeConnection with logging; both outcomes log the connection string with
		/// masked secrets, and a failure is rethrown after logging at level 0.
		/// </summary>
		public void OpenConnection()
		{
			try
			{
				this.InitializeConnection();
			}
			catch (Exception ex)
			{
				this.LogMessage("Failed to open GoogleSheets connection. Version: [15.0.5731.0].", 0);
				this.LogMessage("Connection String: " + this.FormatConnectionString(false, true), 0);
				throw ex;
			}
			this.LogMessage("Opened GoogleSheets connection. Version: [15.0.5731.0].", 1);
			this.LogMessage("Connection String: " + this.FormatConnectionString(false, true), 1);
		}

		/// <summary>
		/// The order is significant. The location is validated before scripts are touched; logging
		/// starts after the setting sections but before runtime settings, so a log file named only
		/// in the runtime file is not used. connectionKey is first built after the cache settings,
		/// and InitializeCatalog and InitializeSchema write through SetProperty, rebuilding it
		/// before the query cache is keyed on it.
		/// </summary>
		public void InitializeConnection()
		{
			this.ValidateLocation();
			this.schemaLoader = new SchemaLoader(this);
			this.OAuth = new OAuthManager(this);
			this.LoadSettingSections();
			FormatHelpers.j(this.GetStringProperty("ClientCulture", ""));
			this.InitializeLogging();
			this.LoadRuntimeSettings();
			this.InitializeCommandRunner();
			this.LoadDynamicProperties();
			int i = this.GetVerbosity();
			string text = this.GetCacheProvider();
			string text2 = this.GetCacheConnection();
			// A provider other than the default SQLite one requires an explicit cache connection.
			bool flag = StringHelper.m(text, "Community.CsharpSqlite.SQLiteClient.SqliteConnection") || !FormatHelpers.jY(text2);
			if (!flag)
			{
				throw ConnectionErrors.V("ConnectionException", "The Cache Connection property was not set.", new object[0]);
			}
			flag = FormatHelpers.jY(text2);
			if (!flag)
			{
				this.Store = this.CreateCacheStore();
			}
			this.connectionKey = this.BuildConnectionString(true);
			string text3 = GlobalConfig.DefaultSettings.V("QueryProcessor");
			flag = text3.Equals("");
			if (!flag)
			{
				f = ZD.n().E(this.properties);
				f.k(this);
				f.bfp = this;
				f.m();
			}
			// sys_connect runs during initialization only with UseConnectionPooling; otherwise
			// TestConnection runs it on demand.
			flag = GlobalConfig.DefaultSettings.T("UseConnectionPooling");
			if (flag)
			{
				this.RunSysConnect();
			}
			this.InitializeCatalog();
			this.InitializeSchema();
			string text4 = this.GetProperty("querycache");
			flag = (text4 != null && text4.Length > 0);
			if (flag)
			{
				// QueryCacheSize is set to 0 before parsing, so an unreadable value leaves 0 when
				// the error is raised; a positive size takes the query cache QueryCacheManager.l
				// returns for connectionKey, or QueryCacheManager.u when that is null.
				this.QueryCacheSize = 0;
				try
				{
					this.QueryCacheSize = int.Parse(text4);
				}
				catch (Exception)
				{
					throw ConnectionErrors.V("ConnectionException", "The QueryCache property requires a numeric value.", new object[0]);
				}
				flag = (this.QueryCacheSize > 0);
				if (flag)
				{
					this.QueryCache = QueryCacheManager.l(this.connectionKey);
					bool flag2 = this.QueryCache == null;
					if (flag2)
					{
						this.QueryCache = QueryCacheManager.u(this.connectionKey);
					}
				}
			}
			text4 = this.GetProperty("schemacacheduration");
			flag = (text4 != null && text4.Length > 0);
			if (flag)
			{
				// SchemaCacheSeconds keeps 3600 unless schemacacheduration is set; the value
				// becomes the type argument of the table caches, so 0 also routes through
				// TableCaches2.
				this.SchemaCacheSeconds = 0;
				try
				{
					this.SchemaCacheSeconds = int.Parse(text4);
				}
				catch (Exception)
				{
					throw ConnectionErrors.V("ConnectionException", "The SchemaCacheDuration property requires an integer value.", new object[0]);
				}
			}
			flag = this.properties.ContainsKey("emptyvaluemode");
			if (flag)
			{
				this.EmptyValueMode = ValueMode.n(this.properties.Y("emptyvaluemode"));
			}
			flag = this.properties.ContainsKey("nullvaluemode");
			if (flag)
			{
				this.NullValueMode = ValueMode.V(this.properties.Y("nullvaluemode"));
			}
			string text5 = this.properties.Y("maxconnections");
			flag = (text5 != null && text5.Length > 0);
			if (flag)
			{
				try
				{
					int maxConnections = int.Parse(text5);
					ConnectionPool.O(maxConnections);
				}
				catch (Exception)
				{
					throw ConnectionErrors.V("ConnectionException", "The MaxConnections property requires an integer value.", new object[0]);
				}
			}
			this.InitializeIdentity();
			bool flag3 = GlobalConfig.DefaultSettings.T("UseOAuthForSchemaQuery");
			bool flag4 = this.OAuth.ShouldUseOAuth() && flag3;
			if (flag4)
			{
				this.OAuth.Authenticate();
				this.LogMessage(string.Concat(new string[]
				{
					"_persist_oauthaccesstoken: [",
					DataConnection.MaskSecret(this.GetProperty("_persist_oauthaccesstoken")),
					"], _persist_oauthaccesstokensecret: [",
					DataConnection.MaskSecret(this.GetProperty("_persist_oauthaccesstokensecret")),
					"], _persist_token_timestamp: [",
					this.GetProperty("_persist_token_timestamp"),
					"], _persist_oauthexpiresin: [",
					this.GetProperty("_persist_oauthexpiresin"),
					"], _persist_oauthrefreshtoken: [",
					DataConnection.MaskSecret(this.GetProperty("_persist_oauthrefreshtoken")),
					"]"
				}), 5);
			}
			// The session is registered under SessionId; ResetConnection passes the same id to the
			// pool in its finally block.
			ConnectionPool.n().x(this.SessionId, this);
			this.isOpen = true;
			// The property can be gone here only when ReleaseResources replaced the map and the
			// instance is being initialized again.
			bool flag5 = this.GetProperty("_userconnection") == null;
			if (flag5)
			{
				this.SetProperty("_userconnection", this.NextConnectionId());
			}
		}

		/// <summary>
		/// Only when no catalog name is set: the name of the first sys_catalogs row, or a fixed
		/// default when the script is absent, fails or returns nothing. The value is stored under
		/// the lower-cased CatalogProperty setting, or 'catalog' when FormatHelpers.jY holds for
		/// that setting.
		/// </summary>
		private void InitializeCatalog()
		{
			string text = null;
			bool flag = FormatHelpers.jY(this.GetCatalogName());
			if (flag)
			{
				ResultList<AttributeBag> catalogs = null;
				try
				{
					catalogs = this.RunSysScript("sys_catalogs.rsd", null);
				}
				catch (Exception)
				{
				}
				bool flag2 = catalogs != null && catalogs.F() > 0;
				if (flag2)
				{
					text = catalogs.V(0).GetAttr("name");
				}
				else
				{
					text = "EvdeFen";
				}
			}
			flag = (text != null);
			if (flag)
			{
				string text2 = "catalog";
				string text3 = GlobalConfig.DefaultSettings.V("CatalogProperty");
				flag = !FormatHelpers.jY(text3);
				if (flag)
				{
					text2 = text3;
				}
				this.SetProperty(text2.ToLower(), text);
			}
		}

		/// <summary>
		/// Same steps as InitializeCatalog, using sys_schemas, the SchemaProperty setting and the
		/// fixed default schema name that GetSchemaProvider and GetDataFolder also use.
		/// </summary>
		private void InitializeSchema()
		{
			string text = null;
			bool flag = FormatHelpers.jY(this.GetSchemaName());
			if (flag)
			{
				ResultList<AttributeBag> schemas = null;
				try
				{
					schemas = this.RunSysScript("sys_schemas.rsd", null);
				}
				catch (Exception)
				{
				}
				bool flag2 = schemas != null && schemas.F() > 0;
				if (flag2)
				{
					text = schemas.V(0).GetAttr("name");
				}
				else
				{
					text = "GoogleSheets";
				}
			}
			flag = (text != null);
			if (flag)
			{
				string text2 = "schema";
				string text3 = GlobalConfig.DefaultSettings.V("SchemaProperty");
				flag = !FormatHelpers.jY(text3);
				if (flag)
				{
					text2 = text3;
				}
				this.SetProperty(text2.ToLower(), text);
			}
		}

		/// <summary>
		/// Generic when cachedbtype is null or empty; names are checked with StringHelper.m in the
		/// order MySQL, SQLServer, Oracle, PostgreSQL, Generic, and any other value throws, which
		/// makes CreateCacheStore fail.
		/// </summary>
		private CacheDbType GetCacheDbType()
		{
			string text = this.properties.Y("cachedbtype");
			CacheDbType dbType = CacheDbType.Generic;
			bool flag = text != null && text.Length > 0;
			CacheDbType result;
			if (flag)
			{
				bool flag2 = StringHelper.m(text, "MySQL");
				if (flag2)
				{
					result = CacheDbType.MySQL;
				}
				else
				{
					bool flag3 = StringHelper.m(text, "SQLServer");
					if (flag3)
					{
						result = CacheDbType.SQLServer;
					}
					else
					{
						bool flag4 = StringHelper.m(text, "Oracle");
						if (flag4)
						{
							result = CacheDbType.Oracle;
						}
						else
						{
							bool flag5 = StringHelper.m(text, "PostgreSQL");
							if (flag5)
							{
								result = CacheDbType.PostgreSQL;
							}
							else
							{
								bool flag6 = StringHelper.m(text, "Generic");
								if (flag6)
								{
									result = CacheDbType.Generic;
								}
								else
								{
									throw ConnectionErrors.V("ConnectionException", "The value for Cache DB Type was not recognized: [{0}]. Possible values are 'MySQL', 'SQLServer', 'Oracle' and 'Generic'.", new object[]
									{
										text
									});
								}
							}
						}
					}
				}
			}
			else
			{
				result = dbType;
			}
			return result;
		}

		/// <summary>
		/// Opens a SQLite store at tempdblocation, or ':memory:' when the property is null or
		/// empty, with a CacheOptions on which F(false) is called. Failures are logged at level 3
		/// and raised as a ConnectionException. The store is kept in TempStore, which
		/// CloseCacheStores closes.
		/// </summary>
		internal CacheStore CreateTempDatabase()
		{
			string location = this.GetProperty("tempdblocation");
			try
			{
				bool flag = location != null && location.Length > 0;
				if (!flag)
				{
					location = ":memory:";
				}
				this.TempStore = new CacheStore("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + location);
				CacheOptions options = new CacheOptions();
				options.F(false);
				this.TempStore.j(options);
				this.TempStore.m();
			}
			catch (Exception ex)
			{
				string text = "Temp database creation failed. Error: " + FormatHelpers.oC(ex);
				this.LogMessage(text, 3);
				throw ConnectionErrors.V("ConnectionException", "Temp database creation failed. Error: {0}", new object[]
				{
					FormatHelpers.oC(ex)
				});
			}
			this.LogMessage("Temp database created successfully.", 3);
			return this.TempStore;
		}

		/// <summary>
		/// Registers a SCOPE_IDENTITY handler, a YX bound to this connection, on a new
		/// IdentityHelper, and calls Identity.Y() only when supportenhancedsql is true.
		/// CacheRequestMetadata and SendRequest pass Identity along, so they rely on this having
		/// run.
		/// </summary>
		private void InitializeIdentity()
		{
			this.Identity = new IdentityHelper(this);
			this.Identity.V("SCOPE_IDENTITY", new YX(this));
			bool flag = this.SupportsEnhancedSql();
			if (flag)
			{
				this.Identity.Y();
			}
		}

		/// <summary>
		/// Drops the cached schema provider, releases stores and clears the property map; the
		/// finally removes the session from the pool even when releasing throws.
		/// </summary>
		public void ResetConnection()
		{
			try
			{
				this.scriptCatalog = null;
				this.ReleaseResources();
				this.isOpen = false;
			}
			finally
			{
				ConnectionPool.n().W(this.SessionId);
			}
		}

		/// <summary>
		/// Runs sys_disconnect and resets only when the connection is open. A failure is logged at
		/// level 0 and rethrown, which skips the closed message and the log handle release; on
		/// success the handle is passed to nPf.F and cleared, so the closed message is the last
		/// line written.
		/// </summary>
		public void CloseConnection()
		{
			try
			{
				bool flag = this.isOpen;
				if (flag)
				{
					this.RunSysDisconnect();
					this.ResetConnection();
				}
			}
			catch (Exception ex)
			{
				this.LogMessage("Failed to close GoogleSheets connection. " + FormatHelpers.oC(ex), 0);
				throw ex;
			}
			this.LogMessage("Closed GoogleSheets connection.", 1);
			nPf.F(this.logFileHandle);
			this.logFileHandle = null;
		}

		/// <summary>
		/// Virtual, so derived classes can add their own cleanup. properties becomes an empty map,
		/// so getters afterwards see no settings until they are stored again.
		/// </summary>
		protected internal virtual void ReleaseResources()
		{
			this.CloseCacheStores();
			bool flag = f != null;
			if (flag)
			{
				f.r();
			}
			this.properties = new LookupMap<string, string>();
		}

		/// <summary>
		/// Closes the owner first and clears it; MetadataStore and Store are closed but their
		/// fields keep the objects. A failure closing TempStore is logged at level 3 and rethrown
		/// as a plain Exception.
		/// </summary>
		protected internal void CloseCacheStores()
		{
			bool flag = this.owner != null;
			if (flag)
			{
				this.owner.Close();
				this.owner = null;
			}
			flag = (this.MetadataStore != null);
			if (flag)
			{
				this.MetadataStore.r();
			}
			flag = (this.Store != null);
			if (flag)
			{
				this.Store.l();
			}
			flag = (this.TempStore != null);
			if (flag)
			{
				try
				{
					this.TempStore.r();
				}
				catch (Exception ex)
				{
					string text = "Temp database failed to close. Error: " + FormatHelpers.oC(ex);
					this.LogMessage(text, 3);
					throw new Exception(ConnectionErrors.b("Temp database creation failed. Error: {0}", new object[]
					{
						FormatHelpers.oC(ex)
					}));
				}
				this.LogMessage("Temp database closed successfully.", 3);
			}
		}

		public void SetOwner(ConnectionOwner service)
		{
			this.owner = service;
		}

		/// <summary>
		/// Returns an empty list when FormatHelpers.jY holds for LastResultName; otherwise
		/// lastResults. When status is empty or passes StringHelper.m against LastResultName, and
		/// verbosity is at least 5 with a log file, the last row's attributes are logged as 'name :
		/// value' pairs joined by ' ; '.
		/// </summary>
		public ResultList<AttributeBag> LogLastResults(string status)
		{
			bool flag = FormatHelpers.jY(this.LastResultName);
			ResultList<AttributeBag> results;
			if (flag)
			{
				results = new ResultList<AttributeBag>();
			}
			else
			{
				bool flag2 = status != null && !status.Equals("") && !StringHelper.m(status, this.LastResultName);
				if (!flag2)
				{
					bool flag3 = this.GetVerbosity() >= 5 && !FormatHelpers.jY(this.GetLogFile());
					if (flag3)
					{
						try
						{
							string text = "";
							AttributeBag element = this.lastResults.V(this.lastResults.F() - 1);
							string[] array = element.ListAttrs();
							for (int i = 0; i < array.Length; i++)
							{
								bool flag4 = text.Length > 0;
								if (flag4)
								{
									text += " ; ";
								}
								text = text + array[i] + " : " + element.GetAttr(array[i], 0);
							}
							this.LogMessage("[LastResults] " + text + "\r\n", 5);
						}
						catch (ConnectorException2)
						{
						}
					}
				}
				results = this.lastResults;
			}
			return results;
		}

		public ResultList<AttributeBag> GetLastResultRows()
		{
			ResultList<AttributeBag> result = this.lastResults;
			return result;
		}

		/// <summary>
		/// Pairs the result name with its rows for LogLastResults.
		/// </summary>
		public void SetLastResults(string status, ResultList<AttributeBag> results)
		{
			this.LastResultName = status;
			this.lastResults = results;
		}

		/// <summary>
		/// service.N holds the page to fetch; afterwards it takes the PendingPage that ExecutePage
		/// and SetNextPage left behind, null once paging has ended, so repeated calls walk the
		/// pages until an empty list comes back.
		/// </summary>
		public ResultList<AttributeBag> FetchNextPage(ConnectionOwner service)
		{
			ResultList<AttributeBag> rows = new ResultList<AttributeBag>();
			bool flag = service.N == null;
			ResultList<AttributeBag> result;
			if (flag)
			{
				result = rows;
			}
			else
			{
				rows = this.ExecutePage(service.N);
				service.N = this.PendingPage;
				result = rows;
			}
			return result;
		}

		/// <summary>
		/// Makes the given state current (PendingPage and RequestContextInstance) and runs its
		/// script as a Query, with type 4 (GETDELETED) when PendingPage.B.k().qn() is non-null and
		/// 0 (GET) otherwise. SetNextPage then reads rows@next from the last row, an empty page
		/// clears paging, and errors are logged at level 0 and rethrown.
		/// </summary>
		public ResultList<AttributeBag> ExecutePage(PageState genericResultSetPagingInfo)
		{
			ResultList<AttributeBag> rows = new ResultList<AttributeBag>();
			bool flag = genericResultSetPagingInfo == null;
			ResultList<AttributeBag> result;
			if (flag)
			{
				result = rows;
			}
			else
			{
				this.PendingPage = genericResultSetPagingInfo;
				this.RequestContextInstance = this.PendingPage.B;
				XmlBuilder log = new XmlBuilder();
				ResultList<AttributeBag> page = null;
				try
				{
					int num = 0;
					bool flag2 = this.PendingPage.B != null && this.PendingPage.B.k() != null && this.PendingPage.B.k().qn() != null;
					if (flag2)
					{
						num = 4;
					}
					page = this.ExecuteRequest(this.PendingPage.v, this.PendingPage.Y, num, CommandKind.Query);
					flag2 = (page.F() > 0);
					if (flag2)
					{
						AttributeBag lastResult = page.V(page.F() - 1);
						this.SetNextPage(lastResult, this.PendingPage.Y, this.PendingPage.v, this.PendingPage.B);
					}
					else
					{
						this.ClearPendingPage();
					}
				}
				catch (Exception ex)
				{
					log.wN("Error: " + FormatHelpers.oC(ex));
					this.LogMessage(log.ToString(), 0);
					throw ex;
				}
				// count1 0 means LogPageProgress never adds the schema-only label for pages
				// fetched here.
				this.LogPageProgress(0, page.F());
				result = page;
			}
			return result;
		}

		internal ConnectionOwner CreateConnectionHandler(CommandDefinition collections, ResultList<QueryParam> joins)
		{
			ConnectionOwner result = this.schemaLoader.Y(collections, joins);
			return result;
		}

		/// <summary>
		/// Makes sure the design-time metadata folder from DataTypes.j() exists and that
		/// DesignTimeStore points at its cache.db. A file not accessed for more than 30 minutes is
		/// deleted, closing any open store first, so it gets rebuilt; the last-access time is then
		/// set to now, which keeps an actively used file from expiring.
		/// </summary>
		internal void EnsureMetadataFolder()
		{
			string path = DataTypes.j();
			DirectoryInfo directoryInfo = new DirectoryInfo(path);
			bool flag = !directoryInfo.Exists;
			if (flag)
			{
				try
				{
					directoryInfo.Create();
				}
				catch (Exception ex)
				{
					throw ConnectionErrors.V("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[]
					{
						ex.Message
					});
				}
			}
			string databaseFile = Path.Combine(path, "cache.db");
			FileInfo fileInfo = new FileInfo(databaseFile);
			bool flag2 = fileInfo.Exists && DateTime.Now.Subtract(fileInfo.LastAccessTime).TotalMinutes > 30.0;
			if (flag2)
			{
				bool flag3 = this.DesignTimeStore != null;
				if (flag3)
				{
					this.DesignTimeStore.r();
					this.DesignTimeStore = null;
				}
				try
				{
					fileInfo.Delete();
				}
				catch (Exception ex2)
				{
					throw ConnectionErrors.V("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[]
					{
						ex2.Message
					});
				}
			}
			flag2 = (this.DesignTimeStore == null);
			if (flag2)
			{
				this.DesignTimeStore = new CacheStore(ZU.t.l(), "data source=file:" + databaseFile);
			}
			fileInfo = new FileInfo(databaseFile);
			bool exists = fileInfo.Exists;
			if (exists)
			{
				fileInfo.LastAccessTime = DateTime.Now;
			}
		}

		/// <summary>
		/// Runs only when DesignTimeStore exists and its nj() is false. After nn(), it stores
		/// columns for every table with flag false, for every view with flag true, and procedure
		/// parameters for every Root script; names come from Capabilities.j on the listing rows.
		/// </summary>
		internal void RebuildDesignCache()
		{
			bool flag = this.DesignTimeStore != null && !this.DesignTimeStore.nj();
			if (flag)
			{
				this.DesignTimeStore.nn();
				ResultList<string> tableNames = new ResultList<string>();
				ResultList<AttributeBag> tables = this.GetTables(null);
				Enumerator<AttributeBag> enumerator = tables.k();
				try
				{
					while (enumerator.MoveNext())
					{
						AttributeBag current = enumerator.Current;
						tableNames.Add(Capabilities.j(current));
					}
				}
				finally
				{
					bool flag2 = enumerator != null;
					if (flag2)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				Enumerator<string> enumerator2 = tableNames.k();
				try
				{
					while (enumerator2.MoveNext())
					{
						string tablename = enumerator2.Current;
						ResultList<AttributeBag> columns = this.GetTableColumns(tablename);
						this.DesignTimeStore.Y(tablename, false, columns);
					}
				}
				finally
				{
					bool flag3 = enumerator2 != null;
					if (flag3)
					{
						((IDisposable)enumerator2).Dispose();
					}
				}
				ResultList<string> viewNames = new ResultList<string>();
				ResultList<AttributeBag> views = this.GetViews(null);
				enumerator = views.k();
				try
				{
					while (enumerator.MoveNext())
					{
						AttributeBag current2 = enumerator.Current;
						viewNames.Add(Capabilities.j(current2));
					}
				}
				finally
				{
					bool flag4 = enumerator != null;
					if (flag4)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				enumerator2 = viewNames.k();
				try
				{
					while (enumerator2.MoveNext())
					{
						string tablename2 = enumerator2.Current;
						ResultList<AttributeBag> columns2 = this.GetTableColumns(tablename2);
						this.DesignTimeStore.Y(tablename2, true, columns2);
					}
				}
				finally
				{
					bool flag5 = enumerator2 != null;
					if (flag5)
					{
						((IDisposable)enumerator2).Dispose();
					}
				}
				ResultList<AttributeBag> procedures = this.GetAllTables();
				enumerator = procedures.k();
				try
				{
					while (enumerator.MoveNext())
					{
						AttributeBag current3 = enumerator.Current;
						string attr = current3.GetAttr("TableName");
						ResultList<AttributeBag> schemadetails = this.GetProcedureParameters(attr);
						this.DesignTimeStore.u(attr, schemadetails);
					}
				}
				finally
				{
					bool flag6 = enumerator != null;
					if (flag6)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
		}

		public bool IsLegacyMode()
		{
			bool result = this.legacyMode;
			return result;
		}

		/// <summary>
		/// Combines Root scripts with rows of sys_sps, taken from the metadata cache database when
		/// CacheMetadata is on and otherwise run and written back. Then each candidate's TableName,
		/// or ProcedureName when that is null, becomes one Capabilities.b row when FormatHelpers.jY
		/// holds for procedure or the name passes StringHelper.m against it.
		/// </summary>
		public ResultList<AttributeBag> GetProcedures(string procedure)
		{
			ResultList<AttributeBag> procedures = new ResultList<AttributeBag>();
			ResultList<AttributeBag> candidates = this.GetSchemaTablesByType(RequestType.Root);
			QueryParameters parameters = new QueryParameters();
			string text = "sys_sps.rsd";
			string text2 = "sys_views";
			bool flag = !FormatHelpers.wj(FormatHelpers.E(this.GetDataFolder(), text)) && !this.GetSchemaProvider().HasScript(text);
			if (!flag)
			{
				string text3 = FormatHelpers.E(this.GetDataFolder(), text);
				ResultList<AttributeBag> sysProcedures = null;
				CacheDb cacheDb = null;
				try
				{
					bool flag2 = this.IsCacheMetadataEnabled();
					if (flag2)
					{
						cacheDb = this.OpenCacheDb(this.GetCacheProvider(), this.GetCacheConnection());
						try
						{
							sysProcedures = this.ReadCachedRows(cacheDb, text2, procedure);
						}
						catch (Exception)
						{
							sysProcedures = null;
						}
					}
					bool flag3 = sysProcedures == null || sysProcedures.F() < 1;
					if (flag3)
					{
						IOperation operation = null;
						bool flag4 = GlobalConfig.ProviderRegistry != null && GlobalConfig.ProviderRegistry.ContainsKey(text3);
						if (flag4)
						{
							operation = (IOperation)ProviderFactory.G(GlobalConfig.ProviderRegistry.Y(text3));
						}
						bool flag5 = operation == null;
						if (flag5)
						{
							sysProcedures = this.ExecuteRequest(text3, parameters, 0, CommandKind.Schema);
						}
						else
						{
							sysProcedures = this.ExecuteCommand(operation, parameters, 0, CommandKind.Schema);
						}
						flag5 = this.IsCacheMetadataEnabled();
						if (flag5)
						{
							try
							{
								this.WriteCachedRows(cacheDb, text2, sysProcedures);
							}
							catch (Exception)
							{
							}
						}
					}
					bool flag6 = sysProcedures != null;
					if (flag6)
					{
						candidates.n(sysProcedures);
					}
				}
				finally
				{
					this.CloseCacheDb(cacheDb);
				}
			}
			int j = 0;
			while (j < candidates.F())
			{
				AttributeBag candidate = candidates.V(j);
				string text4 = candidate.GetAttr("TableName");
				bool flag7 = text4 == null;
				if (flag7)
				{
					text4 = candidate.GetAttr("ProcedureName");
				}
				bool flag8 = this.IsUpperCaseIdentifiers();
				if (flag8)
				{
					bool flag9 = text4 != null;
					if (flag9)
					{
						text4 = text4.ToUpper();
					}
				}
				bool flag10 = FormatHelpers.jY(procedure) || StringHelper.m(procedure, text4);
				if (flag10)
				{
					AttributeBag item = Capabilities.b(this.GetCatalogName(), this.GetSchemaName(), text4);
					procedures.Add(item);
				}
				j++;
			}
			return procedures;
		}

		public ResultList<AttributeBag> GetProcedureParameters(string tablename)
		{
			ResultList<AttributeBag> parameters = new ResultList<AttributeBag>();
			ResultList<AttributeBag> items = null;
			items = this.GetStoredProcedures(tablename);
			int num = 0;
			for (int i = 0; i < items.F(); i++)
			{
				AttributeBag item = items.V(i);
				string attr = item.GetAttr("info:type");
				bool flag = attr == null;
				if (!flag)
				{
					bool flag2 = !StringHelper.m(attr, "INPUT");
					if (!flag2)
					{
						string text = item.GetAttr("info:name");
						bool flag3 = text != null && text.Contains("*");
						if (!flag3)
						{
							bool flag4 = text == null;
							if (flag4)
							{
								text = item.GetAttr("ParameterName");
							}
							string attr2 = item.GetAttr("xs:type");
							bool flag5 = text != null;
							if (flag5)
							{
								flag5 = this.IsUpperCaseIdentifiers();
								if (flag5)
								{
									text = text.ToUpper();
									bool flag6 = tablename != null;
									if (flag6)
									{
										tablename = tablename.ToUpper();
									}
								}
								AttributeBag parameter = oX.n();
								parameter.SetAttr("Id", string.Concat(new string[]
								{
									"[",
									tablename,
									"][@",
									text,
									"]"
								}));
								parameter.SetAttr("ProcedureName", tablename);
								parameter.SetAttr("ParameterName", "@" + text);
								parameter.SetAttr("DataType", (attr2 == null || attr2.Equals("")) ? "string" : attr2);
								parameter.SetAttr("SystemDataType", (attr2 == null || attr2.Equals("")) ? "string" : attr2);
								parameter.SetAttr("Description", item.GetAttr("info:description"));
								parameter.SetAttr("Direction", "IN");
								parameter.SetAttr("Ordinal", num++ + "");
								parameter.SetAttr("Scale", Capabilities.eH(parameter) + "");
								parameters.Add(parameter);
							}
						}
					}
				}
			}
			return parameters;
		}

		/// <summary>
		/// With sys_sps available, runs it with sp set to procedure, passes a header row to items.H
		/// with 0, and copies ParameterName, Direction and SystemDataType onto info:name, info:type
		/// and xs:type so GetProcedureParameters reads both sources alike. Otherwise a name among
		/// the Root scripts is read through QueryTableInfo without details, and any other name is
		/// passed to QueryInfoItems as a script path.
		/// </summary>
		public ResultList<AttributeBag> GetStoredProcedures(string procedure)
		{
			bool flag = !FormatHelpers.wj(FormatHelpers.E(this.GetDataFolder(), "sys_sps.rsd")) && !this.GetSchemaProvider().HasScript("sys_sps.rsd");
			ResultList<AttributeBag> result;
			if (!flag)
			{
				QueryParameters parameters = new QueryParameters();
				AttributeBag header = this.CommandRunnerInstance.S();
				header.SetAttr("description", "Stored procedure listing from sys script.");
				string text = FormatHelpers.E(this.GetDataFolder(), "sys_sps.rsd");
				parameters.D("sp", procedure);
				IOperation operation = null;
				bool flag2 = GlobalConfig.ProviderRegistry != null && GlobalConfig.ProviderRegistry.ContainsKey(text);
				if (flag2)
				{
					operation = (IOperation)ProviderFactory.G(GlobalConfig.ProviderRegistry.Y(text));
				}
				bool flag3 = operation == null;
				ResultList<AttributeBag> items;
				if (flag3)
				{
					items = this.ExecuteRequest(text, parameters, 0, CommandKind.Query);
				}
				else
				{
					items = this.ExecuteCommand(operation, parameters, 0, CommandKind.Query);
				}
				items.H(0, header);
				Enumerator<AttributeBag> enumerator = items.k();
				try
				{
					while (enumerator.MoveNext())
					{
						AttributeBag current = enumerator.Current;
						current.SetAttr("info:name", current.GetAttr("ParameterName"));
						current.SetAttr("info:type", current.GetAttr("Direction"));
						current.SetAttr("xs:type", current.GetAttr("SystemDataType"));
					}
				}
				finally
				{
					bool flag4 = enumerator != null;
					if (flag4)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				result = items;
			}
			else
			{
				ResultList<AttributeBag> tables = this.GetSchemaTablesByType(RequestType.Root);
				ResultList<string> names = new ResultList<string>();
				for (int i = 0; i < tables.F(); i++)
				{
					AttributeBag table = tables.V(i);
					string text2 = table.GetAttr("ParameterName");
					bool flag5 = text2 == null;
					if (flag5)
					{
						text2 = table.GetAttr("TableName");
					}
					names.Add(text2.ToUpper());
				}
				bool flag6 = names.Contains(procedure.ToUpper());
				ResultList<AttributeBag> info;
				if (flag6)
				{
					info = this.QueryTableInfo(procedure, false);
				}
				else
				{
					info = this.QueryInfoItems(procedure);
				}
				result = info;
			}
			return result;
		}

		/// <summary>
		/// True when QueryPassthrough reads as true, and otherwise when the ParseSql setting,
		/// defaulting to true, is off.
		/// </summary>
		public bool IsQueryPassthrough()
		{
			bool flag = this.ParseBool(this.GetProperty("QueryPassthrough"));
			bool result;
			if (flag)
			{
				result = true;
			}
			else
			{
				result = !GlobalConfig.DefaultSettings.l("ParseSql", true);
			}
			return result;
		}

		/// <summary>
		/// A missing or empty NormalizeQuery gives false without consulting any global setting.
		/// </summary>
		public bool IsNormalizeQuery()
		{
			string value = this.GetProperty("NormalizeQuery");
			bool flag = value == null || value.Length <= 0;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				result = this.ParseBool(value);
			}
			return result;
		}

		/// <summary>
		/// An empty culture, or 'invariant' in any case, gives the invariant culture; any other
		/// name goes to CultureInfo.GetCultureInfo, which throws CultureNotFoundException for an
		/// unknown name.
		/// </summary>
		public CultureInfo GetCulture()
		{
			string name = this.GetProperty("culture");
			CultureInfo invariantCulture = CultureInfo.InvariantCulture;
			bool flag = string.IsNullOrEmpty(name) || name.ToLowerInvariant().Equals("invariant");
			CultureInfo result;
			if (flag)
			{
				result = invariantCulture;
			}
			else
			{
				result = CultureInfo.GetCultureInfo(name);
			}
			return result;
		}

		public bool IsAutoCache()
		{
			bool result = this.ParseBool(this.GetProperty("AutoCache"));
			return result;
		}

		/// <summary>
		/// GetBoolProperty already returns false on errors; the catch here also yields false.
		/// </summary>
		public bool SupportsEnhancedSql()
		{
			bool result;
			try
			{
				result = this.GetBoolProperty("supportenhancedsql", false);
			}
			catch (Exception)
			{
				return false;
			}
			return result;
		}

		public string GetPreloadDataLocation()
		{
			string result = this.GetProperty("preloaddatalocation");
			return result;
		}

		public bool IsOpen()
		{
			bool result = this.isOpen;
			return result;
		}

		/// <summary>
		/// Writes to two sinks: the log file, which receives each message with the connection id
		/// prefix and its level passed to nPf's r, and the logger, which gets only messages at
		/// level -1 or at or below GetVerbosity(). All exceptions are swallowed, so a logging
		/// failure never reaches the caller.
		/// </summary>
		public void LogMessage(string message, int verbosity)
		{
			try
			{
				bool flag = this.logFileHandle != null;
				if (flag)
				{
					nPf logFile = nPf.S(this.logFileHandle);
					string format = "[Connection: {0}]\t{1}";
					string[] array = new string[2];
					array[0] = this.GetUserConnectionId();
					array[1] = message;
					logFile.r(verbosity, format, array);
				}
				flag = (this.logger != null);
				if (flag)
				{
					flag = (verbosity == -1 || verbosity <= this.GetVerbosity());
					if (flag)
					{
						this.logger.W(message);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// With no log file but a logSink set, a '&lt;catalog&gt;.&lt;schema&gt;.LogSink.log' name
		/// is used, built from whatever catalog and schema are set at this point, since
		/// InitializeCatalog and InitializeSchema run later. The handle from logFile.k() is kept
		/// for LogMessage; any failure leaves file logging off.
		/// </summary>
		private void InitializeLogging()
		{
			try
			{
				string text = this.GetLogFilePath();
				bool flag = FormatHelpers.jY(text) && this.logSink != null;
				if (flag)
				{
					text = this.GetCatalogName() + "." + this.GetSchemaName() + ".LogSink.log";
				}
				flag = (text != null && text.Length > 0);
				if (flag)
				{
					nPf logFile = nPf.H(text, this.GetVerbosity(), this.GetMaxLogFileSize());
					flag = (this.logSink != null);
					if (flag)
					{
						logFile.k(this.logSink);
					}
					this.logFileHandle = logFile.k();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// A relative log file name is combined with the location, or the current directory,
		/// through FormatHelpers.E; rooted paths are kept as they are.
		/// </summary>
		private string GetLogFilePath()
		{
			string text = this.GetLogFile();
			bool flag = text == null || text.Length <= 0;
			if (!flag)
			{
				string path = this.GetLocationOrCurrentDirectory();
				flag = !Path.IsPathRooted(text);
				if (flag)
				{
					text = FormatHelpers.E(path, text);
				}
			}
			return text;
		}

		/// <summary>
		/// Builds the main store from provider, connection, db type and options; GetCacheDbType
		/// throws for an unknown cachedbtype, so InitializeConnection fails here in that case.
		/// </summary>
		internal CacheStore CreateCacheStore()
		{
			CacheStore store = new CacheStore(this.GetCacheProvider(), this.GetCacheConnection(), this.GetCacheDbType(), this.CreateCacheOptions());
			store.bfp = this;
			CacheStore result = store;
			return result;
		}

		/// <summary>
		/// Same lookup as TestConnection: a registered operation for the sys_connect path is
		/// preferred, else the script path runs in Connect mode.
		/// </summary>
		internal void RunSysConnect()
		{
			string text = "sys_connect.rsd";
			bool flag = !FormatHelpers.wj(FormatHelpers.E(this.GetDataFolder(), text)) && !this.GetSchemaProvider().HasScript(text);
			if (!flag)
			{
				string key = FormatHelpers.E(this.GetDataFolder(), text);
				IOperation operation = null;
				bool flag2 = GlobalConfig.ProviderRegistry != null && GlobalConfig.ProviderRegistry.ContainsKey(key);
				if (flag2)
				{
					operation = (IOperation)ProviderFactory.G(GlobalConfig.ProviderRegistry.Y(key));
				}
				bool flag3 = operation == null;
				if (flag3)
				{
					this.ExecuteRequest(key, null, 0, CommandKind.Connect);
				}
				else
				{
					this.ExecuteCommand(operation, null, 0, CommandKind.Connect);
				}
			}
		}

		private static YK GetLogLevel()
		{
			YK result = Yq.n();
			return result;
		}

		/// <summary>
		/// Returns null when the script is neither in the folder nor in the provider, which
		/// InitializeCatalog and InitializeSchema treat as 'use the default'; otherwise it runs in
		/// Schema mode, preferring a registered operation.
		/// </summary>
		private ResultList<AttributeBag> RunSysScript(string table, QueryParameters parm)
		{
			bool flag = !FormatHelpers.wj(FormatHelpers.E(this.GetDataFolder(), table)) && !this.GetSchemaProvider().HasScript(table);
			ResultList<AttributeBag> result;
			if (!flag)
			{
				string key = FormatHelpers.E(this.GetDataFolder(), table);
				IOperation operation = null;
				bool flag2 = GlobalConfig.ProviderRegistry != null && GlobalConfig.ProviderRegistry.ContainsKey(key);
				if (flag2)
				{
					operation = (IOperation)ProviderFactory.G(GlobalConfig.ProviderRegistry.Y(key));
				}
				bool flag3 = operation == null;
				if (flag3)
				{
					result = this.ExecuteRequest(key, parm, 0, CommandKind.Schema);
				}
				else
				{
					result = this.ExecuteCommand(operation, parm, 0, CommandKind.Schema);
				}
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// RowsReturned accumulates over all pages of a query. A per-page line at level 2 is
		/// written unless there is no next page and this page holds every row counted so far, as in
		/// a single-page result. Once PendingPage is null, a summary with the query text, the
		/// running total and the time since queryStartTicks is logged at level 1.
		/// </summary>
		public void LogPageProgress(int count1, int count2)
		{
			XmlBuilder log = new XmlBuilder();
			CommandDefinition parts = this.RequestContextInstance.k();
			this.RowsReturned += (long)count2;
			bool flag = this.PendingPage == null && count2 >= this.RowsReturned;
			if (!flag)
			{
				log.wN(string.Concat(new object[]
				{
					"Page successful: ",
					count2,
					" results (",
					TimeProvider.n() - this.pageStartTicks,
					" ms) "
				}));
				bool flag2 = this.PendingPage != null;
				if (flag2)
				{
					log.wN("NextPage: [" + this.PendingPage.n + "]. ");
				}
				this.LogMessage(log.ToString(), 2);
				log.A(0);
			}
			bool flag3 = this.PendingPage == null;
			if (flag3)
			{
				log.wN("Executed query: [" + parts.n() + "].");
				// count1 2 adds the schema-only marker to the summary line.
				bool flag4 = count1 == 2;
				if (flag4)
				{
					log.wN(" Mode: [Schema Only].");
				}
				log.wN(" Success: ");
				bool flag5 = parts.c() != null;
				if (flag5)
				{
					log.wN(this.RowsReturned + " results ");
				}
				log.wN("(").wN(TimeProvider.n() - this.queryStartTicks).wN(" ms)");
				this.LogMessage(log.ToString(), 1);
			}
		}

		/// <summary>
		/// Main cache store, created by InitializeConnection only when a cache connection resolves;
		/// FilterWithService reads from it.
		/// </summary>
		internal CacheStore Store;

		internal CacheStore MetadataStore;

		/// <summary>
		/// Set by EnsureMetadataFolder and filled by RebuildDesignCache.
		/// </summary>
		internal CacheStore DesignTimeStore;

		/// <summary>
		/// Set by CreateTempDatabase and closed by CloseCacheStores.
		/// </summary>
		internal CacheStore TempStore;

		/// <summary>
		/// Open only between BeginChangeSet and EndChangeSet; the Replicate methods write nothing
		/// while it is null.
		/// </summary>
		private TextWriter replicationWriter;

		internal QueryCacheManager QueryCache;

		/// <summary>
		/// 'cache.db' from the constructor, appended to a cache directory by GetCacheConnection and
		/// GetCacheFilePath.
		/// </summary>
		private string cacheFileName;

		/// <summary>
		/// Next page to fetch; null means no more pages. SetNextPage and ExecutePage set it, and
		/// ClearPendingPage resets it.
		/// </summary>
		internal PageState PendingPage;

		private SchemaLoader schemaLoader;

		/// <summary>
		/// Created by InitializeCommandRunner; SendRequest initializes the connection when it is
		/// still null.
		/// </summary>
		internal CommandRunner CommandRunnerInstance;

		private bool isOpen;

		private int connectionState;

		private bool legacyMode;

		private bool usesDefaultCacheLocation;

		private AttributeBag lastResultInfo;

		/// <summary>
		/// Key of the shared table caches and the query cache: the sorted connection string without
		/// '_' properties and non-cache-key properties, rebuilt on each property write once built.
		/// </summary>
		private string connectionKey;

		private ConnectionOwner owner;

		/// <summary>
		/// Keys are stored lower-cased and normalized by StoreProperty; ReleaseResources replaces
		/// the whole map.
		/// </summary>
		private LookupMap<string, string> properties;

		private ResultList<AttributeBag> lastResults;

		/// <summary>
		/// Per-instance cache used when the cache type argument is 0, aged with a fixed 7200 by
		/// ExpireTableCaches.
		/// </summary>
		internal TableCache TableCaches2;

		public string LastResultName;

		public RequestContext2 RequestContextInstance;

		public AuthHandler authHandler;

		public LoggingHandler loggingHandler;

		/// <summary>
		/// -1 disables the IsPartialResult check in SendRequest.
		/// </summary>
		public int MaxResultRows;

		public bool IsPartialResult;

		/// <summary>
		/// LogPageProgress measures the query summary time from queryStartTicks, and each page from
		/// pageStartTicks, which SendRequest sets at the start of every request.
		/// </summary>
		public long queryStartTicks;

		public long pageStartTicks;

		/// <summary>
		/// Summed over pages by LogPageProgress and reported in the query summary.
		/// </summary>
		public long RowsReturned;

		public int defaultMode;

		private string changeSetId;

		private string extraInfo;

		/// <summary>
		/// null until MapIgnoredType first runs; afterwards the parsed IgnoreTypes entries,
		/// possibly none.
		/// </summary>
		private ResultList<string> ignoredTypes;

		/// <summary>
		/// -1 not read yet, 0 no limit, above zero the size forced on decimal, double and float
		/// columns.
		/// </summary>
		private int maxPrecision;

		private string auxText;

		private string userConnectionId;

		/// <summary>
		/// columnInfos and keyInfos are per-request maps keyed by upper-cased name, cleared and
		/// refilled by CacheRequestMetadata.
		/// </summary>
		private LookupMap<string, ColumnInfo> columnInfos;

		private LookupMap<string, KeyInfo> keyInfos;

		/// <summary>
		/// Built on first use by GetSchemaProvider and cleared by ResetConnection.
		/// </summary>
		private ScriptCatalog scriptCatalog;

		internal IdentityHelper Identity;

		internal ValueMode EmptyValueMode;

		internal ValueMode NullValueMode;

		internal string SessionId;

		internal OAuthManager OAuth;

		private string logFileHandle;

		private bool hasQueryHint;

		/// <summary>
		/// -1 until InitializeConnection reads querycache; a query cache is used only when it ends
		/// above zero.
		/// </summary>
		internal int QueryCacheSize;

		/// <summary>
		/// Passed as the type argument of the table caches; 3600 unless schemacacheduration is set.
		/// </summary>
		internal int SchemaCacheSeconds;

		internal bool IsPooled;

		private Logger logger;

		private LogSink logSink;

		/// <summary>
		/// Guards connectionCounter, syncLocks, TableCaches and the whole of QuerySchema across all
		/// instances.
		/// </summary>
		private static object syncRoot = new object();

		/// <summary>
		/// One lock per upper-cased table name; entries are never removed, so the map grows with
		/// each distinct name.
		/// </summary>
		private static LookupMap<string, object> syncLocks = new LookupMap<string, object>();

		private static long connectionCounter = 1L;

		/// <summary>
		/// Shared caches keyed by lower-cased connectionKey, so connections with the same
		/// cache-relevant settings share schema entries.
		/// </summary>
		internal static LookupMap<string, TableCache> TableCaches = new LookupMap<string, TableCache>();

		/// <summary>
		/// Excluded from the text FormatConnectionString builds.
		/// </summary>
		public static string ConnectionObjectKey = "connectionobject";

		public static string ConnectionUidKey = "connectionuid";

		private static LookupMap<string, Type> dataTypeMethods = null;

		/// <summary>
		/// Digit table indexed by the high and low nibble in EncodeHexChar.
		/// </summary>
		private static char[] hexDigits = new char[]
		{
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
	}
}
