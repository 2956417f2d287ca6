/*
 * Puts a cache in front of a source metadata context for catalogs, schemas, tables, columns,
 * indexes, procedures and procedure parameters. Each getter first checks its own switch, which the
 * constructor computes once; when the switch is off, the getter returns the source context's
 * answer directly. When the switch is on, the getter reads the cache under a Monitor lock on the
 * Qn object for its key, then reads it again under the shared ROOT Qn object. Only if both reads
 * come up empty does it query the source, then store the answer under the QS object while ROOT is
 * still held. When the facade's flags include RUO.R, a first unlocked read is tried, and a
 * Load...Locked helper or LoadProcedureParameters takes over if that read throws RUk. Qr must run
 * before any cached lookup because it creates the facade all getters share; uy calls DJ on it.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Threading;
using rno220N;
using RRW;
using ruo220N;
using rtx220N;
using ryo220N;
using rOO220N;
namespace ruo220N
{
	/// <summary>
	/// Every public getter keeps one order: switch check, optional RUO.R attempt, read under the
	/// key's Qn lock, re-read under the ROOT Qn lock, then source fetch and insert under the QS
	/// lock. Because every fill holds ROOT, two threads that miss at the same time do not both
	/// fill: the second waits on ROOT and then re-reads the cache after the first has inserted.
	/// </summary>
	internal class RUw : kt
	{
		/// <summary>
		/// Keeps its own references to the logger and source context besides passing them to the
		/// base.
		/// </summary>
		public RUw(Fl log, lt contextObject) : base(log, contextObject)
		{
			this.log = log;
			this.sourceContext = contextObject;
			// The switches are computed once, here; settings changed through the logger later do
			// not affect this instance.
			this.cacheSettings = RUw.R(log);
		}

		/// <summary>
		/// Returns catalogs, gated by the p switch. A null from the source is still inserted and
		/// returned, and the log lines then report 0 results.
		/// </summary>
		public override RaQ[] Qy()
		{
			object lockObject = null;
			DR cache = this.cacheFacade;
			RaQ[] catalogs = null;
			object writeLock = null;
			// With p off there is no cache use at all: the source answers directly and nothing is
			// stored.
			bool condition = !this.cacheSettings.p;
			RaQ[] result;
			if (condition)
			{
				result = this.sourceContext.Qy();
			}
			else
			{
				// When the facade's flags include RUO.R, the first read is done without any lock.
				// If it throws RUk, the work passes to LoadCatalogsLocked, which can fill the
				// cache itself.
				condition = RUw.HasCacheFlag(cache, RUO.R);
				if (condition)
				{
					try
					{
						catalogs = cache.Wz();
					}
					catch (RUk)
					{
						// Fetched before the helper runs. If the helper returns null and execution
						// falls through, the insert further down reuses this object instead of
						// calling QS again.
						writeLock = cache.QS("CATALOG", null, null, null);
						catalogs = this.LoadCatalogsLocked();
					}
					// A null here, from a null cache read or a null helper result, is not final;
					// the locked path below tries again.
					condition = catalogs != null;
					if (condition)
					{
						Fl logger = this.log;
						string format = "Retrieved catalog from MetaCache Success: {0} results";
						object[] args = new object[1];
						args[0] = catalogs.Length;
						logger.X(aD.L(format, args), 2, "META", "Schema");
						result = catalogs;
						return result;
					}
				}
				// The object Qn returns for the CATALOG key with no names is used here only as a
				// Monitor lock object around the cache read.
				object readLock = cache.Qn("CATALOG", null, null, null);
				bool lockTaken = false;
				try
				{
					// The Enter overload with lockTaken lets the finally release the lock only if
					// it was actually taken.
					Monitor.Enter(lockObject = readLock, ref lockTaken);
					try
					{
						// An RUk from this read is swallowed and leaves catalogs null, which sends
						// the call on to the ROOT-locked path.
						catalogs = cache.Wz();
					}
					catch (RUk)
					{
					}
				}
				finally
				{
					condition = lockTaken;
					if (condition)
					{
						Monitor.Exit(lockObject);
					}
				}
				condition = catalogs != null;
				if (condition)
				{
					Fl logger = this.log;
					string format = "Retrieved catalog from MetaCache Success: {0} results";
					object[] args = new object[1];
					args[0] = catalogs.Length;
					logger.X(aD.L(format, args), 2, "META", "Schema");
					result = catalogs;
				}
				else
				{
					// Every fill of every kind enters the ROOT Qn object first, so fills run one
					// at a time. A thread that waited here re-reads the cache below and uses what
					// the previous holder inserted.
					object rootLock = cache.Qn("ROOT", null, null, null);
					bool lockTaken2 = false;
					try
					{
						Monitor.Enter(lockObject = rootLock, ref lockTaken2);
						// needsParent is set only when the read under ROOT throws RUk rather than
						// returning null. Only in that case does the insert below first call b
						// with the parent and child level names.
						bool needsParent = false;
						try
						{
							catalogs = cache.Wz();
						}
						catch (RUk)
						{
							needsParent = true;
						}
						condition = catalogs != null;
						if (condition)
						{
							Fl logger = this.log;
							string format = "Retrieved catalog from MetaCache Success: {0} results";
							object[] args = new object[1];
							args[0] = catalogs.Length;
							logger.X(aD.L(format, args), 2, "META", "Schema");
							result = catalogs;
						}
						else
						{
							// Reached only when both cache reads came back empty; the source is
							// queried while ROOT is still held.
							catalogs = this.sourceContext.Qy();
							Fl logger = this.log;
							string format = "Retrieved catalog from LiveServer Success: {0} results";
							object[] args = new object[1];
							args[0] = ((catalogs == null) ? 0 : catalogs.Length);
							logger.X(aD.L(format, args), 2, "META", "Schema");
							// writeLock is still null here unless the RUO.R branch already fetched
							// it.
							condition = (writeLock == null);
							if (condition)
							{
								writeLock = cache.QS("CATALOG", null, null, null);
							}
							bool lockTaken3 = false;
							try
							{
								// The QS object is entered inside the ROOT lock. Every fill path
								// in this class takes ROOT first and the QS object second, and
								// keeping that order keeps two fills from each holding one lock
								// while waiting for the other.
								Monitor.Enter(writeLock, ref lockTaken3);
								condition = needsParent;
								if (condition)
								{
									// For catalogs, b is given ROOT as parent and CATALOG as
									// child, with no names.
									cache.b(null, null, null, "ROOT", "CATALOG");
								}
								// The source answer is stored even when it is null or empty, so
								// the next read finds an entry for this key.
								cache.AV(catalogs);
								Fl logger2 = this.log;
								string format2 = "Inserted catalog into MetaCache Success: {0} results";
								object[] args2 = new object[1];
								args2[0] = ((catalogs == null) ? 0 : catalogs.Length);
								logger2.X(aD.L(format2, args2), 2, "META", "Schema");
							}
							finally
							{
								condition = lockTaken3;
								if (condition)
								{
									Monitor.Exit(writeLock);
								}
							}
							result = catalogs;
						}
					}
					finally
					{
						condition = lockTaken2;
						if (condition)
						{
							Monitor.Exit(lockObject);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Follows the same steps as Qy, gated by q and keyed by schemaName. A null schemaName is
		/// passed through unchanged and is logged as &lt;NULL&gt;.
		/// </summary>
		public override RbS[] QM(string schemaName)
		{
			object lockObject = null;
			DR cache = this.cacheFacade;
			RbS[] schemas = null;
			object writeLock = null;
			bool condition = !this.cacheSettings.q;
			RbS[] result;
			if (condition)
			{
				result = this.sourceContext.QM(schemaName);
			}
			else
			{
				// Same RUO.R attempt as in Qy, handing over to LoadSchemasLocked when the unlocked
				// read throws RUk.
				condition = RUw.HasCacheFlag(cache, RUO.R);
				if (condition)
				{
					try
					{
						schemas = cache.Ae(schemaName);
					}
					catch (RUk)
					{
						writeLock = cache.QS("SCHEMA", schemaName, null, null);
						schemas = this.LoadSchemasLocked(schemaName);
					}
					condition = schemas != null;
					if (condition)
					{
						Fl logger = this.log;
						string format = "Retrieved schema from MetaCache: [{0}] Success: {1} results";
						object[] args = new object[2];
						args[0] = ((schemaName == null) ? "<NULL>" : schemaName);
						args[1] = schemas.Length;
						logger.X(aD.L(format, args), 2, "META", "Schema");
						result = schemas;
						return result;
					}
				}
				// The lock object is keyed by SCHEMA and the schema name only.
				object readLock = cache.Qn("SCHEMA", schemaName, null, null);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(lockObject = readLock, ref lockTaken);
					try
					{
						schemas = cache.Ae(schemaName);
					}
					catch (RUk)
					{
					}
				}
				finally
				{
					condition = lockTaken;
					if (condition)
					{
						Monitor.Exit(lockObject);
					}
				}
				condition = schemas != null;
				if (condition)
				{
					Fl logger = this.log;
					string format = "Retrieved schema from MetaCache: [{0}] Success: {1} results";
					object[] args = new object[2];
					args[0] = ((schemaName == null) ? "<NULL>" : schemaName);
					args[1] = schemas.Length;
					logger.X(aD.L(format, args), 2, "META", "Schema");
					result = schemas;
				}
				else
				{
					object rootLock = cache.Qn("ROOT", null, null, null);
					bool lockTaken2 = false;
					try
					{
						Monitor.Enter(lockObject = rootLock, ref lockTaken2);
						bool needsParent = false;
						try
						{
							schemas = cache.Ae(schemaName);
						}
						catch (RUk)
						{
							// Marks that b must link CATALOG to SCHEMA for this name before the
							// insert.
							needsParent = true;
						}
						condition = schemas != null;
						if (condition)
						{
							Fl logger = this.log;
							string format = "Retrieved schema from MetaCache: [{0}] Success: {1} results";
							object[] args = new object[2];
							args[0] = ((schemaName == null) ? "<NULL>" : schemaName);
							args[1] = schemas.Length;
							logger.X(aD.L(format, args), 2, "META", "Schema");
							result = schemas;
						}
						else
						{
							// The source is asked for the same schemaName the caller gave; nothing
							// is widened for schemas.
							schemas = this.sourceContext.QM(schemaName);
							Fl logger = this.log;
							string format = "Retrieved schema from LiveServer: [{0}] Success: {1} results";
							object[] args = new object[2];
							args[0] = ((schemaName == null) ? "<NULL>" : schemaName);
							args[1] = ((schemas == null) ? 0 : schemas.Length);
							logger.X(aD.L(format, args), 2, "META", "Schema");
							condition = (writeLock == null);
							if (condition)
							{
								writeLock = cache.QS("SCHEMA", schemaName, null, null);
							}
							bool lockTaken3 = false;
							try
							{
								Monitor.Enter(writeLock, ref lockTaken3);
								condition = needsParent;
								if (condition)
								{
									cache.b(schemaName, null, null, "CATALOG", "SCHEMA");
								}
								cache.JD(schemaName, schemas);
								Fl logger2 = this.log;
								string format2 = "Inserted schema into MetaCache: [{0}] Success: {1} results";
								object[] args2 = new object[2];
								args2[0] = ((schemaName == null) ? "<NULL>" : schemaName);
								args2[1] = ((schemas == null) ? 0 : schemas.Length);
								logger2.X(aD.L(format2, args2), 2, "META", "Schema");
							}
							finally
							{
								condition = lockTaken3;
								if (condition)
								{
									Monitor.Exit(writeLock);
								}
							}
							result = schemas;
						}
					}
					finally
					{
						condition = lockTaken2;
						if (condition)
						{
							Monitor.Exit(lockObject);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns table entries, gated by the Y switch. The cache and source are queried with
		/// queryTypes, and the answer is narrowed to tableTypes afterwards when the two differ.
		/// </summary>
		public override RbY[] A(string catalogName, string schemaName, string tableName, string[] tableTypes)
		{
			object lockObject = null;
			string[] queryTypes = null;
			DR cache = this.cacheFacade;
			RbY[] tables = null;
			object writeLock = null;
			bool condition = !this.cacheSettings.Y;
			RbY[] result;
			if (condition)
			{
				result = this.sourceContext.A(catalogName, schemaName, tableName, tableTypes);
			}
			else
			{
				// queryTypes is the type filter actually sent to the cache and the source. It is
				// null unless tableTypes is given and MetadataDatasetTypes lacks "Tables" or
				// "Views", and even then it is set only when exactly one type is requested.
				// Example: tableTypes {"TABLE","VIEW"} with only "Tables" listed has Length 2, so
				// queryTypes stays null and the filtering happens afterwards.
				condition = (tableTypes != null && (!this.s("Tables") || !this.s("Views")));
				if (!condition)
				{
					queryTypes = null;
				}
				else
				{
					condition = (tableTypes.Length == 1);
					if (condition)
					{
						queryTypes = tableTypes;
					}
					else
					{
						queryTypes = null;
					}
				}
				condition = RUw.HasCacheFlag(cache, RUO.R);
				if (condition)
				{
					try
					{
						tables = cache.Qp(catalogName, schemaName, tableName, queryTypes);
					}
					catch (RUk)
					{
						writeLock = cache.QS("TABLE", catalogName, schemaName, tableName);
						// The helper gets queryTypes, not tableTypes, so it reads and stores under
						// the same types argument that the locked lookups below use.
						tables = this.LoadTablesLocked(catalogName, schemaName, tableName, queryTypes);
					}
					condition = tables != null;
					if (condition)
					{
						Fl logger = this.log;
						string format = "Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results";
						object[] args = new object[3];
						args[0] = ((tableName == null) ? "<NULL>" : tableName);
						args[1] = ((queryTypes == null) ? "<NULL>" : queryTypes[0]);
						args[2] = tables.Length;
						logger.X(aD.L(format, args), 2, "META", "Schema");
						// This is a reference comparison. Filtering runs exactly when queryTypes
						// was not set to the tableTypes array itself, as in the {"TABLE","VIEW"}
						// case where queryTypes is null. When tableTypes is null, queryTypes is
						// null too, and nothing is filtered.
						condition = (queryTypes != tableTypes);
						if (condition)
						{
							tables = this.FilterByTableType(tables, tableTypes);
						}
						result = tables;
						return result;
					}
				}
				// The lock object is keyed by catalog, schema and table name; the type filter is
				// not part of the key.
				object readLock = cache.Qn("TABLE", catalogName, schemaName, tableName);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(lockObject = readLock, ref lockTaken);
					try
					{
						tables = cache.Qp(catalogName, schemaName, tableName, queryTypes);
					}
					catch (RUk)
					{
					}
				}
				finally
				{
					condition = lockTaken;
					if (condition)
					{
						Monitor.Exit(lockObject);
					}
				}
				condition = tables != null;
				if (condition)
				{
					Fl logger = this.log;
					string format = "Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results";
					object[] args = new object[3];
					args[0] = ((tableName == null) ? "<NULL>" : tableName);
					args[1] = ((queryTypes == null) ? "<NULL>" : queryTypes[0]);
					args[2] = tables.Length;
					logger.X(aD.L(format, args), 2, "META", "Schema");
					condition = (queryTypes != tableTypes);
					if (condition)
					{
						tables = this.FilterByTableType(tables, tableTypes);
					}
					result = tables;
				}
				else
				{
					// Re-reads under ROOT so that a table fill completed by another thread while
					// this one waited is used instead of querying the source again.
					object rootLock = cache.Qn("ROOT", null, null, null);
					bool lockTaken2 = false;
					try
					{
						Monitor.Enter(lockObject = rootLock, ref lockTaken2);
						bool needsParent = false;
						try
						{
							tables = cache.Qp(catalogName, schemaName, tableName, queryTypes);
						}
						catch (RUk)
						{
							needsParent = true;
						}
						condition = tables != null;
						if (condition)
						{
							Fl logger = this.log;
							string format = "Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results";
							object[] args = new object[3];
							args[0] = ((tableName == null) ? "<NULL>" : tableName);
							args[1] = ((queryTypes == null) ? "<NULL>" : queryTypes[0]);
							args[2] = tables.Length;
							logger.X(aD.L(format, args), 2, "META", "Schema");
							condition = (queryTypes != tableTypes);
							if (condition)
							{
								tables = this.FilterByTableType(tables, tableTypes);
							}
							result = tables;
						}
						else
						{
							// The live query keeps the requested catalog and schema but starts
							// with no table name, so by default the source returns every table in
							// that scope rather than only tableName.
							string queryCatalog = catalogName;
							string querySchema = schemaName;
							string queryTable = null;
							// The table name is kept only when SchemaDiscoveryAllTables is true or
							// ExhaustiveSchemaDiscovery has any non-null value.
							bool discoverAllTables = UlO.r.s(Raw.SchemaDiscoveryAllTables, false);
							bool exhaustiveDiscovery = UlO.r.Y(Raw.ExhaustiveSchemaDiscovery) != null;
							condition = (discoverAllTables || exhaustiveDiscovery);
							if (condition)
							{
								queryTable = tableName;
							}
							// When CanCacheAllTables holds, every name is dropped. The source then
							// returns everything matching queryTypes, and the cache is filled once
							// for later table requests in any scope.
							condition = this.CanCacheAllTables(tableTypes);
							if (condition)
							{
								queryCatalog = null;
								querySchema = null;
								queryTable = null;
							}
							tables = this.sourceContext.A(queryCatalog, querySchema, queryTable, queryTypes);
							condition = (writeLock == null);
							if (condition)
							{
								// The QS object is keyed by the caller's names, while the link and
								// insert below use the query names, which may be all null.
								writeLock = cache.QS("TABLE", catalogName, schemaName, tableName);
							}
							bool lockTaken3 = false;
							try
							{
								Monitor.Enter(writeLock, ref lockTaken3);
								Fl logger2 = this.log;
								string format2 = "Retrieved table schema from LiveServer: Table: [{0}] TableType: [{1}] Success: {2} results";
								object[] args = new object[3];
								args[0] = ((tableName == null) ? "<NULL>" : tableName);
								args[1] = ((queryTypes == null) ? "<NULL>" : queryTypes[0]);
								args[2] = ((tables == null) ? 0 : tables.Length);
								logger2.X(aD.L(format2, args), 2, "META", "Schema");
								condition = needsParent;
								if (condition)
								{
									// b links SCHEMA to TABLE under the query names, so after a
									// whole-scope fetch the link is recorded with nulls.
									cache.b(queryCatalog, querySchema, queryTable, "SCHEMA", "TABLE");
								}
								// The entry is stored with queryTypes as its types argument,
								// matching what the lookups above pass.
								cache.n(queryCatalog, querySchema, queryTable, queryTypes, tables);
								Fl logger3 = this.log;
								string format3 = "Inserted table schema into MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results";
								object[] args2 = new object[3];
								args2[0] = ((tableName == null) ? "<NULL>" : tableName);
								args2[1] = ((queryTypes == null) ? "<NULL>" : queryTypes[0]);
								args2[2] = ((tables == null) ? 0 : tables.Length);
								logger3.X(aD.L(format3, args2), 2, "META", "Schema");
							}
							finally
							{
								condition = lockTaken3;
								if (condition)
								{
									Monitor.Exit(writeLock);
								}
							}
							// After a whole-scope fill, tables holds more than was asked for, so
							// the requested catalog, schema and table are read back from the cache
							// instead.
							condition = this.CanCacheAllTables(tableTypes);
							if (condition)
							{
								tables = cache.Qp(catalogName, schemaName, tableName, queryTypes);
							}
							// tables can be null here, either from the source or from the
							// read-back, so filtering is skipped for null.
							condition = (queryTypes != tableTypes && tables != null);
							if (condition)
							{
								tables = this.FilterByTableType(tables, tableTypes);
							}
							result = tables;
						}
					}
					finally
					{
						condition = lockTaken2;
						if (condition)
						{
							Monitor.Exit(lockObject);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns column entries, gated by the W switch. When "Columns" is in
		/// MetadataDatasetTypes, a fill fetches and stores columns for every table under null names
		/// and then reads the requested table back.
		/// </summary>
		public override RaS[] M(string catalogName, string schemaName, string tableName)
		{
			object lockObject = null;
			DR cache = this.cacheFacade;
			RaS[] columns = null;
			object writeLock = null;
			bool condition = !this.cacheSettings.W;
			RaS[] result;
			if (condition)
			{
				result = this.sourceContext.M(catalogName, schemaName, tableName);
			}
			else
			{
				condition = RUw.HasCacheFlag(cache, RUO.R);
				if (condition)
				{
					try
					{
						columns = cache.py(catalogName, schemaName, tableName);
					}
					catch (RUk)
					{
						writeLock = cache.QS("COLUMNS", catalogName, schemaName, tableName);
						columns = this.LoadColumnsLocked(catalogName, schemaName, tableName);
						// The helper may have stored every column under null names, so the
						// requested table is read back from the cache with the caller's names.
						condition = this.s("Columns");
						if (condition)
						{
							columns = cache.py(catalogName, schemaName, tableName);
						}
					}
					condition = columns != null;
					if (condition)
					{
						Fl logger = this.log;
						string format = "Retrieved column schema from MetaCache: [{0}] Success: {1} results";
						object[] args = new object[2];
						args[0] = ((tableName == null) ? "<NULL>" : tableName);
						args[1] = columns.Length;
						logger.X(aD.L(format, args), 2, "META", "Schema");
						result = columns;
						return result;
					}
				}
				object readLock = cache.Qn("COLUMNS", catalogName, schemaName, tableName);
				// Read once, before locking, and used both for the shape of the live query and for
				// the read-back at the end, so both follow the same answer within one call.
				bool cacheAllColumns = this.s("Columns");
				bool lockTaken = false;
				try
				{
					Monitor.Enter(lockObject = readLock, ref lockTaken);
					try
					{
						// An RUk here is swallowed and leaves columns null, sending the call on to
						// the ROOT path.
						columns = cache.py(catalogName, schemaName, tableName);
					}
					catch (RUk)
					{
					}
				}
				finally
				{
					condition = lockTaken;
					if (condition)
					{
						Monitor.Exit(lockObject);
					}
				}
				condition = columns != null;
				if (condition)
				{
					Fl logger = this.log;
					string format = "Retrieved column schema from MetaCache: [{0}] Success: {1} results";
					object[] args = new object[2];
					args[0] = ((tableName == null) ? "<NULL>" : tableName);
					args[1] = columns.Length;
					logger.X(aD.L(format, args), 2, "META", "Schema");
					result = columns;
				}
				else
				{
					object rootLock = cache.Qn("ROOT", null, null, null);
					bool lockTaken2 = false;
					try
					{
						Monitor.Enter(lockObject = rootLock, ref lockTaken2);
						bool needsParent = false;
						try
						{
							columns = cache.py(catalogName, schemaName, tableName);
						}
						catch (RUk)
						{
							needsParent = true;
						}
						condition = columns != null;
						if (condition)
						{
							Fl logger = this.log;
							string format = "Retrieved column schema from MetaCache: [{0}] Success: {1} results";
							object[] args = new object[2];
							args[0] = ((tableName == null) ? "<NULL>" : tableName);
							args[1] = columns.Length;
							logger.X(aD.L(format, args), 2, "META", "Schema");
							result = columns;
							// Unlike the other getters, this one returns from inside the ROOT lock
							// when the re-read finds columns; the finally still releases ROOT.
							return result;
						}
						else
						{
							string queryCatalog = catalogName;
							string querySchema = schemaName;
							string queryTable = tableName;
							// With all-column caching, the source is asked with null catalog,
							// schema and table, and the result is stored under those nulls.
							condition = cacheAllColumns;
							if (condition)
							{
								queryCatalog = null;
								querySchema = null;
								queryTable = null;
							}
							columns = this.sourceContext.M(queryCatalog, querySchema, queryTable);
							Fl logger2 = this.log;
							string format2 = "Retrieved column schema from LiveServer: [{0}] Success: {1} results";
							object[] args = new object[2];
							args[0] = ((tableName == null) ? "<NULL>" : tableName);
							args[1] = ((columns == null) ? 0 : columns.Length);
							logger2.X(aD.L(format2, args), 2, "META", "Schema");
							condition = (writeLock == null);
							if (condition)
							{
								writeLock = cache.QS("COLUMNS", catalogName, schemaName, tableName);
							}
							bool lockTaken3 = false;
							try
							{
								Monitor.Enter(writeLock, ref lockTaken3);
								condition = needsParent;
								if (condition)
								{
									// b links TABLE to COLUMNS under the query names, which are
									// null in the all-columns case.
									cache.b(queryCatalog, querySchema, queryTable, "TABLE", "COLUMNS");
								}
								cache.Qu(queryCatalog, querySchema, queryTable, columns);
								Fl logger3 = this.log;
								string format3 = "Inserted column schema into MetaCache: [{0}] Success: {1} results";
								object[] args2 = new object[2];
								args2[0] = ((queryCatalog == null) ? "<NULL>" : queryCatalog);
								args2[1] = ((columns == null) ? 0 : columns.Length);
								logger3.X(aD.L(format3, args2), 2, "META", "Schema");
							}
							finally
							{
								condition = lockTaken3;
								if (condition)
								{
									Monitor.Exit(writeLock);
								}
							}
						}
					}
					finally
					{
						condition = lockTaken2;
						if (condition)
						{
							Monitor.Exit(lockObject);
						}
					}
					// For an all-columns fill, the requested table is taken from the cache;
					// otherwise the source answer is returned as fetched.
					condition = cacheAllColumns;
					if (condition)
					{
						columns = cache.py(catalogName, schemaName, tableName);
					}
					result = columns;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns index entries, gated by the X switch. The steps are the same as Qy, with the key
		/// built from catalog, schema and table name.
		/// </summary>
		public override Rap[] Ql(string catalogName, string schemaName, string tableName)
		{
			object lockObject = null;
			DR cache = this.cacheFacade;
			Rap[] indexes = null;
			object writeLock = null;
			bool condition = !this.cacheSettings.X;
			Rap[] result;
			if (condition)
			{
				result = this.sourceContext.Ql(catalogName, schemaName, tableName);
			}
			else
			{
				// The RUO.R attempt hands over to LoadIndexesLocked when the unlocked read throws
				// RUk.
				condition = RUw.HasCacheFlag(cache, RUO.R);
				if (condition)
				{
					try
					{
						indexes = cache.pr(catalogName, schemaName, tableName);
					}
					catch (RUk)
					{
						writeLock = cache.QS("INDEXES", catalogName, schemaName, tableName);
						indexes = this.LoadIndexesLocked(catalogName, schemaName, tableName);
					}
					condition = indexes != null;
					if (condition)
					{
						Fl logger = this.log;
						string format = "Retrieved indexes schema from MetaCache: [{0}] Success: {1} results";
						object[] args = new object[2];
						args[0] = ((tableName == null) ? "<NULL>" : tableName);
						args[1] = indexes.Length;
						logger.X(aD.L(format, args), 2, "META", "Schema");
						result = indexes;
						return result;
					}
				}
				object readLock = cache.Qn("INDEXES", catalogName, schemaName, tableName);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(lockObject = readLock, ref lockTaken);
					try
					{
						indexes = cache.pr(catalogName, schemaName, tableName);
					}
					catch (RUk)
					{
					}
				}
				finally
				{
					condition = lockTaken;
					if (condition)
					{
						Monitor.Exit(lockObject);
					}
				}
				condition = indexes != null;
				if (condition)
				{
					Fl logger = this.log;
					string format = "Retrieved indexes schema from MetaCache: [{0}] Success: {1} results";
					object[] args = new object[2];
					args[0] = ((tableName == null) ? "<NULL>" : tableName);
					args[1] = indexes.Length;
					logger.X(aD.L(format, args), 2, "META", "Schema");
					result = indexes;
				}
				else
				{
					object rootLock = cache.Qn("ROOT", null, null, null);
					bool lockTaken2 = false;
					try
					{
						Monitor.Enter(lockObject = rootLock, ref lockTaken2);
						bool needsParent = false;
						try
						{
							indexes = cache.pr(catalogName, schemaName, tableName);
						}
						catch (RUk)
						{
							needsParent = true;
						}
						condition = indexes != null;
						if (condition)
						{
							Fl logger = this.log;
							string format = "Retrieved indexes schema from MetaCache: [{0}] Success: {1} results";
							object[] args = new object[2];
							args[0] = ((tableName == null) ? "<NULL>" : tableName);
							args[1] = indexes.Length;
							logger.X(aD.L(format, args), 2, "META", "Schema");
							result = indexes;
						}
						else
						{
							// Indexes are fetched, linked and stored under exactly the caller's
							// names; nothing is widened.
							indexes = this.sourceContext.Ql(catalogName, schemaName, tableName);
							Fl logger = this.log;
							string format = "Retrieved indexes schema from LiveServer: [{0}] Success: {1} results";
							object[] args = new object[2];
							args[0] = ((tableName == null) ? "<NULL>" : tableName);
							args[1] = ((indexes == null) ? 0 : indexes.Length);
							logger.X(aD.L(format, args), 2, "META", "Schema");
							condition = (writeLock == null);
							if (condition)
							{
								writeLock = cache.QS("INDEXES", catalogName, schemaName, tableName);
							}
							bool lockTaken3 = false;
							try
							{
								Monitor.Enter(writeLock, ref lockTaken3);
								condition = needsParent;
								if (condition)
								{
									// The link for indexes is TABLE to INDEXES.
									cache.b(catalogName, schemaName, tableName, "TABLE", "INDEXES");
								}
								cache.QW(catalogName, schemaName, tableName, indexes);
								Fl logger2 = this.log;
								string format2 = "Inserted indexes schema into MetaCache: [{0}] Success: {1} results";
								object[] args2 = new object[2];
								args2[0] = ((tableName == null) ? "<NULL>" : tableName);
								args2[1] = ((indexes == null) ? 0 : indexes.Length);
								logger2.X(aD.L(format2, args2), 2, "META", "Schema");
							}
							finally
							{
								condition = lockTaken3;
								if (condition)
								{
									Monitor.Exit(writeLock);
								}
							}
							result = indexes;
						}
					}
					finally
					{
						condition = lockTaken2;
						if (condition)
						{
							Monitor.Exit(lockObject);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns procedure entries, gated by the A switch and keyed by catalog, schema and
		/// procedure name, with the same steps as Qy.
		/// </summary>
		public override RbH[] QQ(string catalogName, string schemaName, string procedureName)
		{
			object lockObject = null;
			DR cache = this.cacheFacade;
			RbH[] procedures = null;
			object writeLock = null;
			bool condition = !this.cacheSettings.A;
			RbH[] result;
			if (condition)
			{
				result = this.sourceContext.QQ(catalogName, schemaName, procedureName);
			}
			else
			{
				// The RUO.R attempt hands over to LoadProceduresLocked when the unlocked read
				// throws RUk.
				condition = RUw.HasCacheFlag(cache, RUO.R);
				if (condition)
				{
					try
					{
						procedures = cache.pT(catalogName, schemaName, procedureName);
					}
					catch (RUk)
					{
						writeLock = cache.QS("PROCEDURE", catalogName, schemaName, procedureName);
						procedures = this.LoadProceduresLocked(catalogName, schemaName, procedureName);
					}
					condition = procedures != null;
					if (condition)
					{
						Fl logger = this.log;
						string format = "Retrieved procedure schema from MetaCache: [{0}] Success: {1} results";
						object[] args = new object[2];
						args[0] = ((procedureName == null) ? "<NULL>" : procedureName);
						args[1] = procedures.Length;
						logger.X(aD.L(format, args), 2, "META", "Schema");
						result = procedures;
						return result;
					}
				}
				object readLock = cache.Qn("PROCEDURE", catalogName, schemaName, procedureName);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(lockObject = readLock, ref lockTaken);
					try
					{
						procedures = cache.pT(catalogName, schemaName, procedureName);
					}
					catch (RUk)
					{
					}
				}
				finally
				{
					condition = lockTaken;
					if (condition)
					{
						Monitor.Exit(lockObject);
					}
				}
				condition = procedures != null;
				if (condition)
				{
					Fl logger = this.log;
					string format = "Retrieved procedure schema from MetaCache: [{0}] Success: {1} results";
					object[] args = new object[2];
					args[0] = ((procedureName == null) ? "<NULL>" : procedureName);
					args[1] = procedures.Length;
					logger.X(aD.L(format, args), 2, "META", "Schema");
					result = procedures;
				}
				else
				{
					object rootLock = cache.Qn("ROOT", null, null, null);
					bool lockTaken2 = false;
					try
					{
						Monitor.Enter(lockObject = rootLock, ref lockTaken2);
						bool needsParent = false;
						try
						{
							procedures = cache.pT(catalogName, schemaName, procedureName);
						}
						catch (RUk)
						{
							needsParent = true;
						}
						condition = procedures != null;
						if (condition)
						{
							Fl logger = this.log;
							string format = "Retrieved procedure schema from MetaCache: [{0}] Success: {1} results";
							object[] args = new object[2];
							args[0] = ((procedureName == null) ? "<NULL>" : procedureName);
							args[1] = procedures.Length;
							logger.X(aD.L(format, args), 2, "META", "Schema");
							result = procedures;
						}
						else
						{
							procedures = this.sourceContext.QQ(catalogName, schemaName, procedureName);
							Fl logger = this.log;
							string format = "Retrieved procedure schema from LiveServer: [{0}] Success: {1} results";
							object[] args = new object[2];
							args[0] = ((procedureName == null) ? "<NULL>" : procedureName);
							args[1] = ((procedures == null) ? 0 : procedures.Length);
							logger.X(aD.L(format, args), 2, "META", "Schema");
							condition = (writeLock == null);
							if (condition)
							{
								writeLock = cache.QS("PROCEDURE", catalogName, schemaName, procedureName);
							}
							bool lockTaken3 = false;
							try
							{
								Monitor.Enter(writeLock, ref lockTaken3);
								condition = needsParent;
								if (condition)
								{
									// The link for procedures is SCHEMA to PROCEDURE.
									cache.b(catalogName, schemaName, procedureName, "SCHEMA", "PROCEDURE");
								}
								cache.Qg(catalogName, schemaName, procedureName, procedures);
								Fl logger2 = this.log;
								string format2 = "Inserted procedure schema into MetaCache: [{0}] Success: {1} results";
								object[] args2 = new object[2];
								args2[0] = ((procedureName == null) ? "<NULL>" : procedureName);
								args2[1] = ((procedures == null) ? 0 : procedures.Length);
								logger2.X(aD.L(format2, args2), 2, "META", "Schema");
							}
							finally
							{
								condition = lockTaken3;
								if (condition)
								{
									Monitor.Exit(writeLock);
								}
							}
							result = procedures;
						}
					}
					finally
					{
						condition = lockTaken2;
						if (condition)
						{
							Monitor.Exit(lockObject);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns procedure parameter entries, gated by the k switch and keyed by catalog, schema
		/// and procedure name, with the same steps as Qy.
		/// </summary>
		public override RbM[] Qp(string catalogName, string schemaName, string procedureName)
		{
			object lockObject = null;
			object writeLock = null;
			DR cache = this.cacheFacade;
			RbM[] parameters = null;
			bool condition = !this.cacheSettings.k;
			RbM[] result;
			if (condition)
			{
				result = this.sourceContext.Qp(catalogName, schemaName, procedureName);
			}
			else
			{
				// The RUO.R attempt hands over to LoadProcedureParameters when the unlocked read
				// throws RUk.
				condition = RUw.HasCacheFlag(cache, RUO.R);
				if (condition)
				{
					try
					{
						parameters = cache.pF(catalogName, schemaName, procedureName);
					}
					catch (RUk)
					{
						writeLock = cache.QS("PARAMETERS", catalogName, schemaName, procedureName);
						parameters = this.LoadProcedureParameters(catalogName, schemaName, procedureName);
					}
					condition = parameters != null;
					if (condition)
					{
						Fl logger = this.log;
						string format = "Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results";
						object[] args = new object[2];
						args[0] = ((procedureName == null) ? "<NULL>" : procedureName);
						args[1] = parameters.Length;
						logger.X(aD.L(format, args), 2, "META", "Schema");
						result = parameters;
						return result;
					}
				}
				object readLock = cache.Qn("PARAMETERS", catalogName, schemaName, procedureName);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(lockObject = readLock, ref lockTaken);
					try
					{
						parameters = cache.pF(catalogName, schemaName, procedureName);
					}
					catch (RUk)
					{
					}
				}
				finally
				{
					condition = lockTaken;
					if (condition)
					{
						Monitor.Exit(lockObject);
					}
				}
				condition = parameters != null;
				if (condition)
				{
					Fl logger = this.log;
					string format = "Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results";
					object[] args = new object[2];
					args[0] = ((procedureName == null) ? "<NULL>" : procedureName);
					args[1] = parameters.Length;
					logger.X(aD.L(format, args), 2, "META", "Schema");
					result = parameters;
				}
				else
				{
					object rootLock = cache.Qn("ROOT", null, null, null);
					bool lockTaken2 = false;
					try
					{
						Monitor.Enter(lockObject = rootLock, ref lockTaken2);
						bool needsParent = false;
						try
						{
							parameters = cache.pF(catalogName, schemaName, procedureName);
						}
						catch (RUk)
						{
							needsParent = true;
						}
						condition = parameters != null;
						if (condition)
						{
							Fl logger = this.log;
							string format = "Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results";
							object[] args = new object[2];
							args[0] = ((procedureName == null) ? "<NULL>" : procedureName);
							args[1] = parameters.Length;
							logger.X(aD.L(format, args), 2, "META", "Schema");
							result = parameters;
						}
						else
						{
							// Parameters are fetched for exactly the requested procedure.
							parameters = this.sourceContext.Qp(catalogName, schemaName, procedureName);
							Fl logger = this.log;
							string format = "Retrieved procedure parameters schema from LiveServer: [{0}] Success: {1} results";
							object[] args = new object[2];
							args[0] = ((procedureName == null) ? "<NULL>" : procedureName);
							args[1] = ((parameters == null) ? 0 : parameters.Length);
							logger.X(aD.L(format, args), 2, "META", "Schema");
							condition = (writeLock == null);
							if (condition)
							{
								writeLock = cache.QS("PARAMETERS", catalogName, schemaName, procedureName);
							}
							bool lockTaken3 = false;
							try
							{
								Monitor.Enter(writeLock, ref lockTaken3);
								condition = needsParent;
								if (condition)
								{
									// The link for parameters is PROCEDURE to PARAMETERS.
									cache.b(catalogName, schemaName, procedureName, "PROCEDURE", "PARAMETERS");
								}
								cache.QA(catalogName, schemaName, procedureName, parameters);
								Fl logger2 = this.log;
								string format2 = "Inserted procedure parameters schema into MetaCache: [{0}] Success: {1} results";
								object[] args2 = new object[2];
								args2[0] = ((procedureName == null) ? "<NULL>" : procedureName);
								args2[1] = ((parameters == null) ? 0 : parameters.Length);
								// This insert log line is written at level 1, while every other
								// log line in this class uses 2.
								logger2.X(aD.L(format2, args2), 1, "META", "Schema");
							}
							finally
							{
								condition = lockTaken3;
								if (condition)
								{
									Monitor.Exit(writeLock);
								}
							}
							result = parameters;
						}
					}
					finally
					{
						condition = lockTaken2;
						if (condition)
						{
							Monitor.Exit(lockObject);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Must run before any cached lookup. It creates the facade that every getter reads, and
		/// the getters use cacheFacade without checking it for null.
		/// </summary>
		public override void Qr()
		{
			// A missing source context stops here with tg, before any facade is created.
			bool condition = this.sourceContext == null;
			if (condition)
			{
				throw new tg("MetadataCacheContext", "There is no source DataContext!");
			}
			try
			{
				// tableTypeInfo is null if JM returns null; N then falls back to comparing each
				// type name with TABLE.
				this.tableTypeInfo = (RMY)this.log.JM(typeof(RMY));
				// The facade is created and Dp is called on it at once. An exception from any step
				// in this try is logged and rethrown below.
				this.cacheFacade = new RRU().m(this.log);
				this.cacheFacade.Dp();
			}
			catch (Exception ex)
			{
				// The error log is optional; when gu returns null, the failure is only rethrown.
				aa errorLog = this.log.gu();
				condition = (errorLog != null);
				if (condition)
				{
					errorLog.pS(1, "MetadataCacheContext", Sc.jH(ex));
				}
				// The new Exception carries Sc.jH's text as its message and the caught exception
				// as InnerException, so callers get the same wrapper type for every failure inside
				// the try.
				throw new Exception(Sc.jH(ex), ex);
			}
		}

		/// <summary>
		/// Does nothing when Qr never got as far as creating the facade.
		/// </summary>
		public override void uy()
		{
			bool condition = this.cacheFacade != null;
			if (condition)
			{
				this.cacheFacade.DJ();
			}
		}

		/// <summary>
		/// Builds the per-kind switches the getters read. p gates Qy and q gates QM, both from the
		/// Schema setting. D and Y both take the Tables setting, with Y gating A. W gates M, A
		/// gates QQ, k gates Qp and X gates Ql.
		/// </summary>
		public static RUg R(Fl log)
		{
			return new RUg
			{
				p = RUw.IsCacheEnabled(Rnz.Schema, log),
				q = RUw.IsCacheEnabled(Rnz.Schema, log),
				D = RUw.IsCacheEnabled(Rnz.Tables, log),
				Y = RUw.IsCacheEnabled(Rnz.Tables, log),
				W = RUw.IsCacheEnabled(Rnz.TableColumns, log),
				A = RUw.IsCacheEnabled(Rnz.Procedures, log),
				k = RUw.IsCacheEnabled(Rnz.ProcedureParams, log),
				X = RUw.IsCacheEnabled(Rnz.Indexes, log)
			};
		}

		/// <summary>
		/// Returns the same facade instance the getters use, or null until Qr has run.
		/// </summary>
		internal DR m()
		{
			return this.cacheFacade;
		}

		/// <summary>
		/// Reads MetadataDatasetTypes from the logger on every call. Tables and columns use the
		/// result to decide whether a fill may cover a whole scope.
		/// </summary>
		protected internal bool s(string datasetType)
		{
			string[] datasetTypes = (string[])this.log.Jr(Raw.MetadataDatasetTypes);
			bool result;
			// A missing or empty setting gives false, so whole-scope caching is off unless the
			// setting names the dataset type.
			bool condition = datasetTypes != null && datasetTypes.Length > 0;
			if (condition)
			{
				// True only when Sc.Ct on the list and datasetType returns a value above -1.
				result = (Sc.Ct(datasetTypes, datasetType) > -1);
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Classifies a table type name as "T" or "V" for CanCacheAllTables. Any type not classed
		/// "T" is returned as "V"; there is no third answer.
		/// </summary>
		protected internal string N(string faoaType)
		{
			bool condition = this.tableTypeInfo != null;
			string result;
			if (condition)
			{
				// With tableTypeInfo available, the result is "T" when Sc.Ct finds faoaType among
				// the names SF returns.
				string[] tableTypeNames = this.tableTypeInfo.SF();
				result = ((Sc.Ct(tableTypeNames, faoaType) > -1) ? "T" : "V");
			}
			else
			{
				// Without tableTypeInfo, Sc.Cf against "TABLE" alone decides between "T" and "V".
				result = (Sc.Cf("TABLE", faoaType) ? "T" : "V");
			}
			return result;
		}

		/// <summary>
		/// Decides one cache switch from connection settings. The default for each kind comes from
		/// the matching Raw setting, which itself defaults to true.
		/// </summary>
		private static bool IsCacheEnabled(Rnz type, Fl log)
		{
			Rnz kind = type;
			bool result;
			// Catalog and Schema share one pair of keys. Tables and Indexes below have their own
			// pairs.
			if (kind == Rnz.Catalog || kind == Rnz.Schema)
			{
				string schemaSetting = log.Jy("cachemetadataschema");
				string schemasSetting = log.Jy("cachemetadataschemas");
				// The singular key is used when Sc.Cu reports it as set. Otherwise the plural key
				// is used, and if neither is set, the default applies.
				bool defaultValue = log.pu(Raw.CacheMetadataSchema, true);
				try
				{
					bool hasSetting = !Sc.Cu(schemaSetting);
					if (hasSetting)
					{
						result = Sc.Ck(schemaSetting, defaultValue);
					}
					else
					{
						bool hasSetting2 = !Sc.Cu(schemasSetting);
						if (hasSetting2)
						{
							result = Sc.Ck(schemasSetting, defaultValue);
						}
						else
						{
							result = defaultValue;
						}
					}
				}
				catch (Exception)
				{
					// If reading either string throws, the default is used, so a bad value never
					// fails the constructor.
					result = defaultValue;
				}
			}
			else if (kind == Rnz.Tables)
			{
				string tableSetting = log.Jy("cachemetadatatable");
				string tablesSetting = log.Jy("cachemetadatatables");
				bool defaultValue = log.pu(Raw.CacheMetadataTables, true);
				try
				{
					bool hasSetting = !Sc.Cu(tableSetting);
					if (hasSetting)
					{
						result = Sc.Ck(tableSetting, defaultValue);
					}
					else
					{
						bool hasSetting2 = !Sc.Cu(tablesSetting);
						if (hasSetting2)
						{
							result = Sc.Ck(tablesSetting, defaultValue);
						}
						else
						{
							result = defaultValue;
						}
					}
				}
				catch (Exception)
				{
					result = defaultValue;
				}
			}
			else if (kind == Rnz.TableColumns)
			{
				// Columns, procedures and parameters each read a single key through pQ, with the
				// Raw setting as the fallback.
				result = log.pQ("cachemetadatatablecolumns", log.pu(Raw.CacheMetadataTableColumns, true));
			}
			else if (kind == Rnz.Procedures)
			{
				result = log.pQ("cachemetadataprocedures", log.pu(Raw.CacheMetadataProcedures, true));
			}
			else if (kind == Rnz.ProcedureParams)
			{
				result = log.pQ("cachemetadataprocedureparameters", log.pu(Raw.CacheMetadataProcedureParameters, true));
			}
			else if (kind == Rnz.Indexes)
			{
				string indexSetting = log.Jy("cachemetadataindex");
				string indexesSetting = log.Jy("cachemetadataindexes");
				bool defaultValue = log.pu(Raw.CacheMetadataIndexes, true);
				try
				{
					bool hasSetting = !Sc.Cu(indexSetting);
					if (hasSetting)
					{
						result = Sc.Ck(indexSetting, defaultValue);
					}
					else
					{
						bool hasSetting2 = !Sc.Cu(indexesSetting);
						if (hasSetting2)
						{
							result = Sc.Ck(indexesSetting, defaultValue);
						}
						else
						{
							result = defaultValue;
						}
					}
				}
				catch (Exception)
				{
					result = defaultValue;
				}
			}
			else
			{
				// Any other kind is off.
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Tests the facade's Dg value against a flag mask.
		/// </summary>
		private static bool HasCacheFlag(DR cacheFacade, long flags)
		{
			bool result;
			// Any shared bit counts. For example, Dg() returning 6 (binary 110) with flags 2 gives
			// 6 & 2 = 2, so true; with flags 1 it gives 0, so false.
			bool condition = (cacheFacade.Dg() & flags) != 0L;
			if (condition)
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
		/// Runs only on the RUO.R path after an unlocked catalog read threw RUk. It retries the
		/// read under the CATALOG Qn lock. A cached array is returned; a null read falls through to
		/// return null, so the caller continues on its own locked path; a second RUk triggers a
		/// fetch and insert.
		/// </summary>
		private RaQ[] LoadCatalogsLocked()
		{
			object lockObject = null;
			object writeLockObject = null;
			DR cache = this.cacheFacade;
			bool condition = false;
			RaQ[] result;
			try
			{
				object readLock = cache.Qn("CATALOG", null, null, null);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(lockObject = readLock, ref lockTaken);
					RaQ[] cached = cache.Wz();
					condition = (cached != null);
					if (condition)
					{
						result = cached;
						return result;
					}
				}
				finally
				{
					condition = lockTaken;
					if (condition)
					{
						Monitor.Exit(lockObject);
					}
				}
			}
			catch (RUk)
			{
				// The read lock has already been released by its finally when this catch runs, so
				// ROOT is entered without holding it.
				object rootLock = cache.Qn("ROOT", null, null, null);
				bool lockTaken2 = false;
				try
				{
					Monitor.Enter(lockObject = rootLock, ref lockTaken2);
					// The source is queried while ROOT is held, before the QS object is entered.
					RaQ[] loaded = this.sourceContext.Qy();
					object writeLock = cache.QS("CATALOG", null, null, null);
					bool lockTaken3 = false;
					try
					{
						Monitor.Enter(writeLockObject = writeLock, ref lockTaken3);
						// b is called unconditionally here, unlike the caller's path where
						// needsParent decides, because reaching this catch already means the read
						// threw RUk.
						cache.b(null, null, null, "ROOT", "CATALOG");
						cache.AV(loaded);
					}
					finally
					{
						condition = lockTaken3;
						if (condition)
						{
							Monitor.Exit(writeLockObject);
						}
					}
					result = loaded;
					return result;
				}
				finally
				{
					condition = lockTaken2;
					if (condition)
					{
						Monitor.Exit(lockObject);
					}
				}
			}
			// Reached only when the locked read returned null without throwing.
			result = null;
			return result;
		}

		/// <summary>
		/// Gives the same three outcomes as LoadCatalogsLocked, for one schema name: the cached
		/// array, a fetched and stored array after RUk, or null.
		/// </summary>
		private RbS[] LoadSchemasLocked(string schemaName)
		{
			object lockObject = null;
			object writeLockObject = null;
			DR cache = this.cacheFacade;
			bool condition = false;
			RbS[] result;
			try
			{
				object readLock = cache.Qn("SCHEMA", schemaName, null, null);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(lockObject = readLock, ref lockTaken);
					RbS[] cached = cache.Ae(schemaName);
					condition = (cached != null);
					if (condition)
					{
						result = cached;
						return result;
					}
				}
				finally
				{
					condition = lockTaken;
					if (condition)
					{
						Monitor.Exit(lockObject);
					}
				}
			}
			catch (RUk)
			{
				// As in LoadCatalogsLocked, ROOT is entered after the read lock has been released.
				object rootLock = cache.Qn("ROOT", null, null, null);
				bool lockTaken2 = false;
				try
				{
					Monitor.Enter(lockObject = rootLock, ref lockTaken2);
					RbS[] loaded = this.sourceContext.QM(schemaName);
					object writeLock = cache.QS("SCHEMA", null, null, null);
					bool lockTaken3 = false;
					try
					{
						Monitor.Enter(writeLockObject = writeLock, ref lockTaken3);
						// The link for the fetched schemas is CATALOG to SCHEMA under schemaName.
						cache.b(schemaName, null, null, "CATALOG", "SCHEMA");
						cache.JD(schemaName, loaded);
					}
					finally
					{
						condition = lockTaken3;
						if (condition)
						{
							Monitor.Exit(writeLockObject);
						}
					}
					result = loaded;
					return result;
				}
				finally
				{
					condition = lockTaken2;
					if (condition)
					{
						Monitor.Exit(lockObject);
					}
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Gives the same three outcomes as LoadCatalogsLocked for columns, except that a fill can
		/// be widened to every table.
		/// </summary>
		private RaS[] LoadColumnsLocked(string catalogName, string schemaName, string tableName)
		{
			object lockObject = null;
			object writeLockObject = null;
			DR cache = this.cacheFacade;
			bool condition = false;
			RaS[] result;
			try
			{
				object readLock = cache.Qn("COLUMNS", catalogName, schemaName, tableName);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(lockObject = readLock, ref lockTaken);
					RaS[] cached = cache.py(catalogName, schemaName, tableName);
					condition = (cached != null);
					if (condition)
					{
						result = cached;
						return result;
					}
				}
				finally
				{
					condition = lockTaken;
					if (condition)
					{
						Monitor.Exit(lockObject);
					}
				}
			}
			catch (RUk)
			{
				// With "Columns" in MetadataDatasetTypes, the parameters are cleared, so the
				// fetch, link and insert below all use null names and the returned array covers
				// every table; M then reads its table back from the cache.
				bool cacheAllColumns = this.s("Columns");
				condition = cacheAllColumns;
				if (condition)
				{
					catalogName = null;
					schemaName = null;
					tableName = null;
				}
				object rootLock = cache.Qn("ROOT", null, null, null);
				bool lockTaken2 = false;
				try
				{
					Monitor.Enter(lockObject = rootLock, ref lockTaken2);
					RaS[] loaded = this.sourceContext.M(catalogName, schemaName, tableName);
					object writeLock = cache.QS("TABLE", null, null, null);
					bool lockTaken3 = false;
					try
					{
						Monitor.Enter(writeLockObject = writeLock, ref lockTaken3);
						// The link for columns is TABLE to COLUMNS under the possibly cleared
						// names.
						cache.b(catalogName, schemaName, tableName, "TABLE", "COLUMNS");
						cache.Qu(catalogName, schemaName, tableName, loaded);
					}
					finally
					{
						condition = lockTaken3;
						if (condition)
						{
							Monitor.Exit(writeLockObject);
						}
					}
					result = loaded;
					return result;
				}
				finally
				{
					condition = lockTaken2;
					if (condition)
					{
						Monitor.Exit(lockObject);
					}
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Gives the same three outcomes as LoadCatalogsLocked for indexes, using the caller's
		/// names throughout.
		/// </summary>
		private Rap[] LoadIndexesLocked(string catalogName, string schemaName, string tableName)
		{
			object lockObject = null;
			object writeLockObject = null;
			DR cache = this.cacheFacade;
			bool condition = false;
			Rap[] result;
			try
			{
				object readLock = cache.Qn("INDEXES", catalogName, schemaName, tableName);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(lockObject = readLock, ref lockTaken);
					Rap[] cached = cache.pr(catalogName, schemaName, tableName);
					condition = (cached != null);
					if (condition)
					{
						result = cached;
						return result;
					}
				}
				finally
				{
					condition = lockTaken;
					if (condition)
					{
						Monitor.Exit(lockObject);
					}
				}
			}
			catch (RUk)
			{
				object rootLock = cache.Qn("ROOT", null, null, null);
				bool lockTaken2 = false;
				try
				{
					Monitor.Enter(lockObject = rootLock, ref lockTaken2);
					Rap[] loaded = this.sourceContext.Ql(catalogName, schemaName, tableName);
					object writeLock = cache.QS("TABLE", null, null, null);
					bool lockTaken3 = false;
					try
					{
						Monitor.Enter(writeLockObject = writeLock, ref lockTaken3);
						// The link for indexes is TABLE to INDEXES.
						cache.b(catalogName, schemaName, tableName, "TABLE", "INDEXES");
						cache.QW(catalogName, schemaName, tableName, loaded);
					}
					finally
					{
						condition = lockTaken3;
						if (condition)
						{
							Monitor.Exit(writeLockObject);
						}
					}
					result = loaded;
					return result;
				}
				finally
				{
					condition = lockTaken2;
					if (condition)
					{
						Monitor.Exit(lockObject);
					}
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Gives the same three outcomes as LoadCatalogsLocked for tables, but the live query is
		/// shaped as in A: the table name is kept only with the discovery settings, and all names
		/// are dropped when CanCacheAllTables holds.
		/// </summary>
		private RbY[] LoadTablesLocked(string catalogName, string schemaName, string tableName, string[] tableTypes)
		{
			object lockObject = null;
			object writeLockObject = null;
			DR cache = this.cacheFacade;
			RbY[] result;
			try
			{
				object readLock = cache.Qn("TABLE", catalogName, schemaName, tableName);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(lockObject = readLock, ref lockTaken);
					RbY[] cached = cache.Qp(catalogName, schemaName, tableName, tableTypes);
					bool found = cached != null;
					if (found)
					{
						result = cached;
						return result;
					}
				}
				finally
				{
					bool notTaken = !lockTaken;
					if (!notTaken)
					{
						Monitor.Exit(lockObject);
					}
				}
			}
			catch (RUk)
			{
				// The query names start from the caller's catalog and schema with no table name,
				// so the default fetch covers the whole schema.
				string queryCatalog = catalogName;
				string querySchema = schemaName;
				string queryTable = null;
				bool discoverAllTables = UlO.r.s(Raw.SchemaDiscoveryAllTables, false);
				bool exhaustiveDiscovery = UlO.r.Y(Raw.ExhaustiveSchemaDiscovery) != null;
				bool useTableName = discoverAllTables || exhaustiveDiscovery;
				if (useTableName)
				{
					queryTable = tableName;
				}
				bool cacheAll = this.CanCacheAllTables(tableTypes);
				if (cacheAll)
				{
					queryCatalog = null;
					querySchema = null;
					queryTable = null;
				}
				RbY[] loaded = null;
				object rootLock = cache.Qn("ROOT", null, null, null);
				bool lockTaken2 = false;
				try
				{
					Monitor.Enter(lockObject = rootLock, ref lockTaken2);
					object writeLock = cache.QS("TABLE", null, null, null);
					bool lockTaken3 = false;
					try
					{
						// Here the source is queried with both ROOT and the QS object held, so the
						// QS object stays locked for the whole fetch.
						Monitor.Enter(writeLockObject = writeLock, ref lockTaken3);
						// tableTypes here is the queryTypes value A passed in, so the stored entry
						// matches A's lookups.
						loaded = this.sourceContext.A(queryCatalog, querySchema, queryTable, tableTypes);
						cache.b(queryCatalog, querySchema, queryTable, "SCHEMA", "TABLE");
						cache.n(queryCatalog, querySchema, queryTable, tableTypes, loaded);
					}
					finally
					{
						bool notTaken = !lockTaken3;
						if (!notTaken)
						{
							Monitor.Exit(writeLockObject);
						}
					}
					result = loaded;
					return result;
				}
				finally
				{
					bool notTaken = !lockTaken2;
					if (!notTaken)
					{
						Monitor.Exit(lockObject);
					}
				}
			}
			// Reached only when the locked read returned null without throwing.
			result = null;
			return result;
		}

		/// <summary>
		/// Gives the same three outcomes as LoadCatalogsLocked for procedures, keyed by catalog,
		/// schema and procedure name.
		/// </summary>
		private RbH[] LoadProceduresLocked(string catalogName, string schemaName, string procedureName)
		{
			object lockObject = null;
			object writeLockObject = null;
			DR cache = this.cacheFacade;
			bool condition = false;
			RbH[] result;
			try
			{
				object readLock = cache.Qn("PROCEDURE", catalogName, schemaName, procedureName);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(lockObject = readLock, ref lockTaken);
					RbH[] cached = cache.pT(catalogName, schemaName, procedureName);
					condition = (cached != null);
					if (condition)
					{
						result = cached;
						return result;
					}
				}
				finally
				{
					condition = lockTaken;
					if (condition)
					{
						Monitor.Exit(lockObject);
					}
				}
			}
			catch (RUk)
			{
				object rootLock = cache.Qn("ROOT", null, null, null);
				bool lockTaken2 = false;
				try
				{
					Monitor.Enter(lockObject = rootLock, ref lockTaken2);
					RbH[] loaded = this.sourceContext.QQ(catalogName, schemaName, procedureName);
					object writeLock = cache.QS("PROCEDURE", null, null, null);
					bool lockTaken3 = false;
					try
					{
						Monitor.Enter(writeLockObject = writeLock, ref lockTaken3);
						// The link for procedures is SCHEMA to PROCEDURE.
						cache.b(catalogName, schemaName, procedureName, "SCHEMA", "PROCEDURE");
						cache.Qg(catalogName, schemaName, procedureName, loaded);
					}
					finally
					{
						condition = lockTaken3;
						if (condition)
						{
							Monitor.Exit(writeLockObject);
						}
					}
					result = loaded;
					return result;
				}
				finally
				{
					condition = lockTaken2;
					if (condition)
					{
						Monitor.Exit(lockObject);
					}
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Loads parameters for the RUO.R path. The cache is read under the read lock, and on RUk
		/// the parameters are fetched under ROOT, then linked under PROCEDURE and inserted under the
		/// write lock.
		/// </summary>
		private RbM[] LoadProcedureParameters(string catalogName, string schemaName, string procedureName)
		{
			DR cache = this.cacheFacade;
			RbM[] result;
			try
			{
				// The lock statement takes and releases the same kind of Monitor lock as the
				// explicit Enter and Exit pairs in the other helpers.
				lock (cache.Qn("PARAMETERS", catalogName, schemaName, procedureName))
				{
					RbM[] cached = cache.pF(catalogName, schemaName, procedureName);
					bool found = cached != null;
					if (found)
					{
						result = cached;
						return result;
					}
				}
			}
			catch (RUk)
			{
				// By the time this catch runs, the lock on the PARAMETERS object has ended, so
				// only ROOT and then the QS object are held during the fill.
				lock (cache.Qn("ROOT", null, null, null))
				{
					RbM[] loaded = this.sourceContext.Qp(catalogName, schemaName, procedureName);
					lock (cache.QS("PARAMETERS", catalogName, schemaName, procedureName))
					{
						cache.b(catalogName, schemaName, procedureName, "PROCEDURE", "PARAMETERS");
						cache.QA(catalogName, schemaName, procedureName, loaded);
					}
					result = loaded;
					return result;
				}
			}
			// Reached only when the locked read returned null without throwing.
			result = null;
			return result;
		}

		/// <summary>
		/// Narrows a table list to the requested types. An entry is kept when Sc.Cp on tableTypes
		/// and the entry's N() value is true, and the kept entries come back from RMF's U call.
		/// Every caller passes a non-null tables array.
		/// </summary>
		private RbY[] FilterByTableType(RbY[] tables, string[] tableTypes)
		{
			RMF filtered = new RMF();
			for (int i = 0; i < tables.Length; i++)
			{
				RbY table = tables[i];
				bool matches = Sc.Cp(tableTypes, table.N());
				if (matches)
				{
					filtered.R(table);
				}
			}
			return filtered.U();
		}

		/// <summary>
		/// Decides whether a table fill may fetch and store every table in one go. It returns true
		/// when MetadataDatasetTypes names both "Tables" and "Views"; when only one is named, it
		/// returns true if types is null or every entry's N class matches it; when neither is
		/// named, it returns false.
		/// </summary>
		private bool CanCacheAllTables(string[] types)
		{
			bool cacheTables = this.s("Tables");
			bool cacheViews = this.s("Views");
			bool result;
			bool cacheBoth = cacheTables && cacheViews;
			if (cacheBoth)
			{
				result = true;
			}
			else
			{
				bool condition = cacheTables;
				if (condition)
				{
					bool noTypes = types == null;
					if (noTypes)
					{
						result = true;
					}
					else
					{
						// With only "Tables" named and types {"TABLE","VIEW"}, the loop returns
						// false at the first entry N does not class as "T", so a single non-table
						// type blocks the whole-scope fill.
						for (int i = 0; i < types.Length; i++)
						{
							bool isTable = Sc.Cf("T", this.N(types[i]));
							if (!isTable)
							{
								result = false;
								return result;
							}
						}
						result = true;
					}
				}
				else
				{
					condition = cacheViews;
					if (condition)
					{
						bool noTypes = types == null;
						if (noTypes)
						{
							result = true;
						}
						else
						{
							// The same check for "Views": one entry not classed "V" gives false.
							for (int i = 0; i < types.Length; i++)
							{
								bool isView = Sc.Cf("V", this.N(types[i]));
								if (!isView)
								{
									result = false;
									return result;
								}
							}
							result = true;
						}
					}
					else
					{
						// Neither dataset type named, so every fill stays limited to the requested
						// scope.
						result = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Logger, also used for all settings reads in this class.
		/// </summary>
		private Fl log;

		/// <summary>
		/// Cache facade created by Qr and shared by every getter and helper; null before Qr runs.
		/// </summary>
		private DR cacheFacade;

		/// <summary>
		/// Context that answers every cache miss, and every request whose switch is off.
		/// </summary>
		private lt sourceContext;

		/// <summary>
		/// Supplies the type names N treats as tables; set in Qr and possibly null.
		/// </summary>
		private RMY tableTypeInfo;

		/// <summary>
		/// Per-kind switches computed once in the constructor by R.
		/// </summary>
		private RUg cacheSettings;
	}
}
