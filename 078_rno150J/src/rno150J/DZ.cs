/*
 * Runs one parsed query against whichever store it targets and returns a result object. p screens
 * the query and routes it to sync-block handling, an empty HJ, a ZX runner or ExecuteQuery.
 * ExecuteQuery stores the query in Y, builds three context objects on ayu and calls Execute.
 * Execute chooses among metadata, cached-query, cache-reset, system-table, offline or linked,
 * cache-table, temp-table, cache-statement, query-cache and direct paths. The parameters list set
 * through K is shared by every path, and ExecuteSyncBlocks and BindValues change it. Open
 * transactions are kept in one static map shared by all instances, keyed by upper-cased id.
 */
using System;
using System.Data;
using System.Xml.XPath;

namespace rno150J
{
	// Runs the command in the DS
	#region DZ class

	internal class DZ 
	{
		#region DZ data members

		/// <summary>
		/// Query being run. ExecuteQuery assigns it before calling Execute, and ExecuteInMemory
		/// replaces it with a re-parsed copy.
		/// </summary>
		public MD Y;
		/// <summary>
		/// Receives each query through G and runs it through p. This covers direct reads and the
		/// reads that fill the cache in i and v.
		/// </summary>
		public HH ayt;
		/// <summary>
		/// Provider given to the constructor. Nearly every path reads settings, connections,
		/// contexts and logging from it, so the parameterless constructor leaves an object that
		/// fails until this is set.
		/// </summary>
		public DX ayu;
		/// <summary>
		/// Behavior flags passed into Execute by ExecuteQuery. A set bit of value 2 skips the query
		/// cache, and a value of exactly 2 makes ExecuteInMemory return no rows.
		/// </summary>
		public int ayw;
		/// <summary>
		/// Only while this equals 1, and Y.o() is null, does Execute take its full routing branch.
		/// Any other value goes straight to the linked connection or direct execution.
		/// </summary>
		public int t = 1;
		/// <summary>
		/// One-element array used as an out counter for affected rows. Execute zeroes it, and
		/// ExecuteQuery reports it in the cache log line and in the replacement HJ.
		/// </summary>
		public int[] O = new int[]{-1};

		/// <summary>
		/// Parameter list shared by all paths. K replaces it, ExecuteSyncBlocks clears and refills
		/// it per statement, and BindValues can append to it.
		/// </summary>
		private XFU<HK> parameters = new XFU<HK>();
		/// <summary>
		/// Refreshed on every ExecuteQuery from whether ayu.L is non-null. Execute then sends SQL
		/// to ayu.L instead of the offline connection ayu.awl.
		/// </summary>
		private bool useLinkedConnection = false;
		
		#endregion

		#region DZ constructors

		public DZ() {

		}

		public DZ(DX provider) {
			this.ayu = provider;
		}

		#endregion

		/// ********************************************************************************
		/// This method assigns the parameters for this DS manually.
		/// params: 
		/// 	XFU<HK> newParameters  -  parameters being assigned by caller
		/// ********************************************************************************
		public void K(XFU<HK> newParameters) {
			// Rewrites the list in place before storing it. For a parameter whose a starts with
			// "date" and whose j holds a DateTime, the value becomes its culture-formatted text. A
			// UTC value is shifted to local time first, so UTC 12:00 in a UTC+2 zone is written as
			// local 14:00.
			lock (this){
				if (newParameters != null){
					foreach (HK parameter in newParameters){
						// Only values that are still DateTime are rewritten, so passing the same
						// list again leaves the converted strings unchanged.
						if (parameter.a.StartsWith("date") && parameter.j is DateTime){
							try{
								DateTime dt = (DateTime)parameter.j;
								string sql_date = "";
								if (dt.Kind == DateTimeKind.Utc)
									sql_date = dt.ToLocalTime().ToString();
								else
									sql_date = dt.ToString();
						
								// The caller's list object is changed too, because the element is
								// updated in place rather than copied.
								parameter.j = sql_date;
							}
							catch(Exception){
								// Any conversion failure becomes one XeW naming parameter.I. The
								// inner exception is not attached.
								throw new XeW("Error", "Failed parsing date value for parameter " + parameter.I);
							}
						}
					}
				}
					
				// A null argument is stored as is, and ExecuteQuery then skips parameter logging.
				this.parameters = newParameters;
			}
		}
		
		/// ********************************************************************************
		/// This method returns the command parameters in this DS.
		/// Classes can use this method to get the parameters.
		/// params: 
		/// 	none
		/// ********************************************************************************
		public XFU<HK> o() {
			// Returns the stored list instance itself, so changes made by the caller reach the
			// next execution.
			return this.parameters;
		}

		public He p(MD query) {
			// The error held in query.X() is rethrown unless ayu.dW() or ayu.jB() is true, or
			// query.j() equals MD.cq.qJ.
			if (!this.ayu.dW() && !this.ayu.jB() && query.X() != null && query.j() != MD.cq.qJ)
				throw query.X();
		
			// Checks run in a fixed order, so a query with both jd() and S() set is handled as
			// sync blocks.
			if (query.jd() != null)
				return ExecuteSyncBlocks(query.jd());
			else if (query.r() != null)
				return new HJ();
			else if (query.S() != null) 
			{
				ZX runner = new ZX(this.ayu, query);
				return runner.A();
			}
			else 
				return ExecuteQuery(query);
		}

		#region DZ internal methods

		/// <summary>
		/// Logs, rewrites and validates the query, sets up shared state, runs Execute and
		/// post-processes the result. Any exception is logged at level 0 and rethrown.
		/// </summary>
		private He ExecuteQuery(MD query) {
			
			this.ayu.ag("Executing query: [" + query.u() + "].", 2);
			// Parameters are logged only at ayu.dB() of 2 or more. An unnamed parameter shows its
			// index, so (null, 5) and ("id", null) log as "0 = 5, id = null".
			if (parameters != null && parameters.X() > 0 && ayu.dB() >= 2)
			{
				XOW text = new XOW();

				for (int i = 0; i < parameters.X(); i++)
				{
					HK parameter = parameters.v(i);
				
					if (i > 0)
						text.CB(", ");

					text.CB(parameter.I == null ? "" + i : parameter.I);
					text.CB(" = ");
					text.CB(parameter.j == null ? "null" : parameter.j);
				}

				ayu.ag("Parameters: [" + text + "].", 2);
			}					

			// Computed before ayu.o may swap the query, so the cache log line depends on the
			// caller's query, not the rewritten one.
			bool isCacheQuery = query.Q() != null && (query.Q().J is MM || query.Q().J is MT);
			
			// ayu.o may return a different query object, and every later step uses the returned
			// one.
			query = this.ayu.o(query);
				
			He result = null;
			try 
			{	
				this.ValidateQuery(query);

				this.useLinkedConnection = ayu.L != null;
				this.Y = query;
				this.ayt.G(this.Y);
			
				// The counter is reset and all three context objects are rebuilt for each query.
				// They all receive the current shared parameter list.
				this.O[0] = -1;
				this.ayu.axc = new DA(this.ayw, this.Y, this.parameters, this.ayu);
				this.ayu.axd = new DJ(this.Y, this.parameters);
				this.ayu.axe = new DC(this.Y, this.parameters);
			
				// ayu.G is skipped when the table name contains "#TEMP" after its first character,
				// as in the "Orders#Temp" names built by bulk sync blocks. Otherwise it runs when
				// ayt.X() or ayt.N() is true.
				if (!(query.bcn != null && query.bcn.O.ToUpper().IndexOf("#TEMP") > 0) && (this.ayt.X() || this.ayt.N()))
					this.ayu.G(this.Y);

				result = this.Execute(ayw, this.O);

				// This applies when the query returns no results, t is 1, Y.o() is null, the
				// provider is online and there is no linked connection. The result is then closed
				// with eB and replaced by an HJ carrying O[0].
				if (!this.ReturnsResults(this.Y, this.ayu) && this.t == 1 && this.Y.o() == null && !this.ayu.dW() && this.ayu.L == null)
				{
					result.eB();
					
					result = new HJ(this.O[0]);
				}

				// ayu.QR receives the final result after any replacement.
				ayu.QR(result);
			} 
			catch (Exception ex) 
			{
				ayu.ag("Error: " + XUG.Wx(ex), 0);
				throw ex;
			}

			// Runs only after success. A cache query logs O[0] at level 1, and otherwise an
			// offline run passes ayw and result.eC() to ayu.Iv.
			if (isCacheQuery)
				ayu.ag("Cache: " + this.O[0] + " rows inserted or updated.", 1);
			else if (this.IsOffline())
				this.ayu.Iv(this.ayw, result.eC());

			return result;
		}

		/// <summary>
		/// Splits the updategram from sync.o() into blocks. More than one block is allowed only
		/// when ayu.dd() is true. Each block runs on its own, so a failing block does not stop
		/// later ones; errors are collected and thrown together at the end. The HJ returned carries
		/// the sum of positive affected counts.
		/// </summary>
		private He ExecuteSyncBlocks(SG sync) {
			Yi reader = new Yi(sync.o());
			XOW errors = new XOW();
			int syncIndex = 1;
			Yv[] blocks = reader.c();
			int affected = 0;
			if (blocks.Length > 1 && !ayu.dd())
				throw DY.j("ExecutionException", "Multiple sync blocks were detected but EnableMultipleSyncs was set to false.");

			foreach (Yv block in blocks)
			{
				string tempTable = "";
				try
				{
					// A block with more than one entry is bulk. It needs the "IsBulkModeSupport"
					// capability and block.G() must be true.
					if (block.N() > 1 && !XRC.v.j("IsBulkModeSupport"))
						throw DY.j("ExecutionException", "Bulk operations are not supported.");
					if (block.N() > 1 && !block.G())
						throw DY.j("ExecutionException", "Mixing bulk operation types is not supported.");

					bool bulk = block.N() > 1;
					for (int i = 0; i < block.N(); i++)
					{
						// The statement text depends on bulk mode. The shared parameter list is
						// cleared and refilled from the entry's M map, so parameters set earlier
						// through K are lost.
						string statement = block.c(i).u(bulk);

						XFF<string, string> values = block.c(i).M;
					
						// In bulk mode the temp name is the entry's t plus "#Temp", so "Orders"
						// gives "Orders#Temp". The last entry's name is the one dropped.
						if (bulk)
							tempTable = block.c(i).t + "#Temp";
					
						XFG cursor = values.T();
						this.parameters.Clear();
						while (cursor.Ld())
						{
							string name = (string)cursor.LY();
							this.parameters.Add(new HK(name, values.c(name)));
						}
						He result = this.ExecuteQuery(MD.b(statement));

						// Single-entry blocks add each positive count. Bulk blocks ignore
						// per-entry counts and count only the final statement from entry 0's v();
						// counts of zero or below never add.
						if (!bulk)
						{
							if (result.eV() > 0)
								affected += result.eV();
						}
					}
					if (block.N() > 1) {
						string statement = block.c(0).v();
						He result = this.ExecuteQuery(MD.b(statement));
						if (result.eV() > 0)
							affected += result.eV();
					}
				}
				catch (Exception ex)
				{
					if (errors.j() > 0)
						errors.CB(Environment.NewLine);
					// Messages are joined by newlines with a 1-based block index, such as
					// "Sync[2]: ...".
					errors.CB("Sync[" + syncIndex + "]: " + XUG.Wx(ex));
				}
				finally
				{
					try {
						// A DROP TABLE runs for any temp name that was set. A failing drop is
						// ignored so it cannot replace the block's own error.
						if (!XUG.DB(tempTable))
							this.ExecuteQuery(MD.b("" + "DROP TABLE " + tempTable));
					} catch(Exception) {}
				}

				syncIndex++;
			}

			// All collected block errors are raised as one exception only after every block has
			// been attempted.
			if (errors.j() > 0)
				throw DY.j("ExecutionException", "Updategrams error: {0}", errors.ToString());

			return new HJ(affected);
		}

		private void ValidateQuery(MD query) {
			// A query whose K() has join entries in bby is refused with code 402 when the
			// "IsJoinSupport" capability is off.
			if (query.K() != null && query.K().bby.X() > 0 && !XRC.v.j("IsJoinSupport"))
				throw HU.N(402);

			// When any of E, f, G or i is set, a script named after the target table plus ".rsd"
			// is looked up in ayu.K() or through ayu.@do(). Its "info:methods" value is read, and
			// lookup failures are swallowed.
			if (query.E() != null || query.f() != null || query.G() != null || query.i() != null)
			{
				string methods = "";
				try
				{
					string table = query.bcn.O;
					string scriptName = table + ".rsd";
					string scriptPath = XUG.b(this.ayu.K(), scriptName);
					if (XUG.DP(scriptPath) || this.ayu.@do().p(scriptName)) {
						XCW script = this.ayu.f(scriptName, true).v(0);
						methods = script.LP("info:methods");
					}
				}
				catch(Exception) {}
				// Only a value equal to "get", ignoring case, blocks the write. A value like
				// "get,post" passes.
				if (methods != null && methods.Length > 0 && "get".Equals(methods.ToLower()))
					throw DY.j("ExecutionException", "Views cannot be updated.");
			}
		}

		private void ResetCache(MY statement) {
			// A false O with an id of zero or below does nothing. Execute calls this for any query
			// whose H() is set and reports zero affected rows.
			if (statement.O) {
				// Make a new table and clear the cache table mappings.
				DX.h.Clear();
				this.ayu.axa = new HS();
			} 
			else if (statement.I > 0) 
			{
				// Just clear the cache entries for the provided cache table id.
				DK.p(statement.I);
			}
		}

		/// <summary>
		/// With t equal to 1 and no Y.o(), the query type is tested in this order: metadata z(),
		/// cached ju(), cache-table jj(), reset H(), then system tables. Otherwise only the linked,
		/// offline-error and direct paths apply.
		/// </summary>
		private He Execute(int behavior, int[] affected) {
		
			affected[0] = 0;
			XFU<HK> queryParameters = this.parameters;

			if (this.t == 1 && this.Y.o() == null)
			{
				if (this.Y.z() != null) 
				{
					return this.ExecuteMetadataQuery();
				} 
				else if (this.Y.ju() != null) 
				{
					return this.ExecuteCachedQuery(behavior, queryParameters, affected);
				}
				else if (this.Y.jj() != null) 
				{
					if (this.IsOffline())
						return new HJ();
					else
						return this.CacheTable();
				}
				else if (this.Y.H() != null) 
				{
					ResetCache(this.Y.H());
					affected[0] = 0;
					return new HJ();
				}
				else if (DZ.A(this.ayu, this.Y))
				{
					return this.ExecuteSystemQuery();
				}

				SR connection;
				// Offline mode uses ayu.awl, and a linked connection overrides it with ayu.L. When
				// ayu.jY() is true the SQL is re-parsed and translated by connection.LJ; if that
				// fails, the original text is kept and update stays null.
				if (this.IsOffline() || this.useLinkedConnection)
				{
					connection = this.ayu.awl;
					if (this.useLinkedConnection)
						connection = this.ayu.L;
				
					connection.Q();
					
					string sql = this.Y.u();
					MD update = null;
					if (this.ayu.jY())
					{
						try {
							update = MD.c(sql, true);
							sql = connection.LJ(update);
						} catch(Exception) {}
					}
					
					// MD.G on the untranslated text decides between reader and non-query. A linked
					// reader with a parsed update also gets the result of ayu.L.r.
					if (MD.G(this.Y.u()))
					{
						CommandBehavior commandBehavior = HN.c(behavior)|CommandBehavior.KeyInfo;
						IDataReader reader = connection.K(sql, commandBehavior, queryParameters);
						if (this.useLinkedConnection && update != null)
							return new HC(connection, reader, this.ayu.L.r(update, reader, queryParameters));
						else 
							return new HC(connection, reader);
					}
					else 
					{
						affected[0] = connection.G(sql, queryParameters);
						return new HJ(affected[0]);
					}
				}
				else if (this.IsCacheTable(this.Y))
				{
					return this.ExecuteOnCache(this.Y, behavior, queryParameters, affected);
				}
				else if (this.IsTempTable(this.Y))
				{
					return this.ExecuteOnTemp(this.Y, behavior, queryParameters, affected);
				}
				else if (this.Y.Q() != null)
				{
					return this.ExecuteCacheStatement(this.Y, queryParameters, affected);
				}
				
				He result = null;
				DO queryCache = this.ayu.awn;
				bool cacheTried = false;
				// The query cache is tried only when it exists, the provider is online, bit 2 of
				// behavior is clear and K() has no join entries. A failure is logged and treated
				// as a miss.
				if (queryCache != null && !this.ayu.dW() && (behavior & 2) == 0 && 
					this.Y.K() != null && this.Y.K().bby.X() <= 0)
				{
					try
					{
						result = queryCache.c(this);
					} 
					catch (Exception ex)
					{
						this.ayu.ag("Cache failed: " + XUG.Wx(ex), 0);
						result = null;
					}

					cacheTried = true;
				}
				
				if (result == null) 
				{
					DA context = this.ayu.axc;
					// After a cache miss, T() is called on the current context before the direct
					// run.
					if (cacheTried && context != null)
						context.T();
					result = this.ExecuteDirect(behavior, queryParameters, affected);
				}
				
				// The AutoCache wrapper is applied first and the AutoIndex wrapper around it.
				// AutoIndex must equal "true", ignoring case.
				if (this.IsAutoCache())
					result = this.S(this.ayu.awl, result);
						
				if (this.ayu.l("AutoIndex") != null && this.ayu.l("AutoIndex").ToLower().Equals("true"))
					result = WrapWithIndex(result);

				return result;
			}
			else 
			{
				bool linked = this.ayu.L != null;
				if (linked)
				{
					CommandBehavior commandBehavior = HN.c(behavior) | CommandBehavior.KeyInfo;
					IDataReader reader =  this.ayu.L.p(this.Y.u(), commandBehavior, queryParameters);
					return new HC(this.ayu.L, reader);
				}

				// Without a linked connection, the non-routing branch refuses offline mode with
				// code 450.
				if (this.IsOffline())
					throw HU.N(450);

				return this.ExecuteDirect(behavior, queryParameters, affected);
			}
		}

		private He ExecuteDirect(int behavior, XFU<HK> queryParameters, int[] affected) {
			// Returns an in-memory result when RequiresLocalProcessing is true; otherwise ayt runs
			// the query directly.
			if (this.RequiresLocalProcessing())
			{
				return this.ExecuteInMemory(behavior, queryParameters, affected);
			}
			else
			{
				return this.ayt.p(behavior, queryParameters, affected);
			}
		}

		/// <summary>
		/// Copies the query's tables into an SQLite database through the Community.CsharpSqlite
		/// client, then runs the query there. The database file comes from ayu.jm(), or ":memory:"
		/// when that is null or empty. memoryDb.T() is called in finally whether loading succeeds
		/// or not.
		/// </summary>
		private He ExecuteInMemory(int behavior, XFU<HK> queryParameters, int[] affected) {
			SR memoryDb = null;
			MM table = this.Y.K();
			
			XFF<string, XFU<XCW>> schemas = new XFF<string, XFU<XCW>>();

			try {
				String dbPath = ayu.jm();
				if (dbPath == null || dbPath.Length == 0)
					dbPath = ":memory:";

				memoryDb = (SR) new SR("Community.CsharpSqlite.SQLiteClient.SqliteConnection",
					"data source=file:" + dbPath);
				memoryDb.bdm = ayu;
				memoryDb.Q();

				LoadTables(memoryDb, table, schemas);

				String sql = null;
				try {
					// Y is rebuilt from jt() after LoadTables has renamed the tables in place. The
					// new Y.K() is the one passed to HO, and if conversion through SC.T.j fails,
					// the raw jt() text is run instead.
					this.Y = MD.b(this.Y.jt());
					sql = SC.T.j(this.Y, true);
				} catch (Exception) {
					sql = this.Y.jt();
				}

				XFU<XCW> rows = new XFU<XCW>();
				// A behavior of exactly 2 skips reading, so HO gets an empty row list but still
				// the loaded schemas.
				if (behavior != 2)
				{
					IDataReader reader = memoryDb.K(sql, HN.c(behavior), queryParameters);
					rows = RR.A(reader, ayu);
				}

				return new HO(
					rows,
					schemas,
					this.Y.K(),
					ayu,
					true);
			} finally {
				if (memoryDb != null)
					memoryDb.T();
			}
		}
		
		private bool RequiresLocalProcessing() {
			// Returns false when ayu.jc() is false or there is no K() table.
			bool required = false;
			if (!ayu.jc())
				return false;
			
			if (this.Y.K() == null)
				return false;

			bool canProcess = XRC.v.w("CanProcessQuery", true);
			MM table = this.Y.K();
			// When the "CanProcessQuery" capability is off, local processing is forced if the
			// table has a filter in o, entries in Y or any joins.
			if (!(canProcess || table.o == null && table.Y.X() <= 0 && table.bby.X() <= 0)) 
				return true;

			string[] supported = XRC.cce;
			if (supported == null)
				supported = new String[0];
			
			// Otherwise it is needed when bbx has entries, or any aggregate column is absent from
			// XRC.cce. For example, a COUNT column with cce holding only "SUM" returns true.
			required = this.Y.K().bbx.X() > 0;
			if (!required)
			{
				foreach (YZ column in this.Y.K().u) { 
					if (this.IsAggregate(column) && !this.IsSupportedFunction(column, supported)) { 
						required = true;
						break;
					}
				}
			}

			return required;
		}

		private bool IsSupportedFunction(YZ column, string[] functions) {
			// Compares names ignoring case, and an empty list always gives false.
			foreach (string function in functions)
			{ 
				if (column.C.ToUpper().Equals(function.ToUpper()))
					return true;
			}

			return false;
		}

		private bool IsAggregate(YZ column) {
			// Only MO columns named SUM, AVG, MIN, MAX, COUNT or TOTAL count as aggregates, in any
			// letter case.
			if (column is MO) 
			{
				string function = ((MO)column).C.ToUpper();
				return function.Equals("SUM") || function.Equals("AVG") || function.Equals("MIN") || function.Equals("MAX") 
					|| function.Equals("COUNT") || function.Equals("TOTAL");
			}
			return false;
		}
		
		/// <summary>
		/// Fills the in-memory database with "CACHE [name] WITH TRUNCATE SELECT * FROM [table]"
		/// statements run through v without registering. Each table name, main and joined, is then
		/// swapped for its cache name so the later SQL reads the copies. Any failure is rethrown as
		/// a load error.
		/// </summary>
		private void LoadTables(SR memoryDb, YY table, XFF<string, XFU<XCW>> schemas) {
			XOW sql = new XOW();
			DX provider = this.ayu;

			try {
				XFU<HK> noParameters = new XFU<HK>();
				
				string cacheName = this.CacheTableName(table.O);
				schemas.c(cacheName.ToLower(), provider.QX(table.O));
				sql.CB("CACHE [").CB(cacheName)
					.CB("] WITH TRUNCATE SELECT * FROM [")
					.CB(table.O).CB("] ");
				// The WHERE filter is pushed into the copy only when there are no joins. With
				// joins the whole table is copied, and only the shared parameters go with the main
				// table's statement.
				if (table.bby.X() <= 0 && table.o != null)
				{
					sql.CB(" WHERE ");
					table.o.tL(sql, SC.T.H());
				}
				this.v(memoryDb, MD.b(sql.ToString()), this.parameters, new int[1], false);
				table.O = cacheName;

				if (table.bby.X() > 0)
					foreach (Ml joined in table.bby)
					{
						cacheName = this.CacheTableName(joined.i);
						schemas.c(cacheName.ToLower(), provider.QX(joined.i));
						sql.N(0);
						sql.CB("CACHE [").CB(cacheName).CB("] WITH TRUNCATE SELECT * FROM [")
							.CB(joined.i).CB("]");
						this.v(memoryDb, MD.b(sql.ToString()), noParameters, new int[1], 
							false);
						joined.i = cacheName;
					}
			} catch (Exception ex) {
				throw DY.j("ExecutionException", "Unable to load the requested data. " + "Detail: {0}",
					XUG.Wx(ex));
			}
		}
		
		/// <summary>
		/// Wraps the result only when IndexLocation is set, the query has a K() table, and the
		/// schema is full-row or cachepartial is set. index.l is called per row and index.o gets
		/// the final success flag; if building the wrapper throws, index.o(false) is called and the
		/// unwrapped result is returned.
		/// </summary>
		private He WrapWithIndex(He result) {
			Hp index = null;
			if (!XUG.DB(ayu.l("IndexLocation")))
				index = new Hp(ayu.l("IndexLocation"), ayu.l("Location"));
				
			MM table = this.Y.K();
			if (index != null && table != null)
			{
				string cacheName = RR.m(table.O);
				YJ schema = new YJ(this.Y, ayu);
				bool fullRow = RR.X(schema);
				bool cachePartial = XMi.Q(ayu.l("cachepartial"));
				
				if (fullRow || cachePartial)
				{
					index.G(cacheName, schema);
					try {
						result = new HA(result,
							delegate(Hq row){
								index.l(row, ayu);
							},
							delegate(bool success) {
								index.o(success);
							}
						);
					} catch(Exception) {
						index.o(false);
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Wraps a result so each row read is also written to the cache table. At the end, ayu.aP
		/// and cache.p both receive the success flag. Options from cache.o() decide batch mode,
		/// dropping the table first, schema changes and timestamp tracking. With no cache or no K()
		/// table the result is returned unchanged; a projection without CachePartial is refused
		/// with code 500.
		/// </summary>
		internal He S(SR cache, He result) {
			MM table = this.Y.K();
			
			if (cache != null && table != null)
			{
				string cacheName = RR.m(table.O);
				
				YJ schema = new YJ(this.Y, ayu);

				bool fullRow = RR.X(schema);
				
				bool cachePartial = XMi.Q(ayu.l("cachepartial"));
				bool batchInsert = cache.o().Q();
				bool recreateTable = cache.o().i();
				bool alterSchema = cache.o().D();
				bool trackTimestamps = cache.o().H();
				
				if (fullRow || cachePartial) 
				{
					ayu.ae(cacheName, schema, batchInsert);
					if (recreateTable)
						cache.N(cacheName);
					
					cache.i(cacheName, schema, trackTimestamps, alterSchema, (DW)ayu);
					
					try {
						result = new HA(result,
							delegate(Hq row){
								cache.LL(row);
							},
							delegate(bool success) {
								ayu.aP(cacheName, success);
								cache.p(success);
							}
						);
					} catch(Exception) {
						ayu.aP(cacheName, false);
						cache.p(false);
					}
				}
				else
					throw HU.w(500, DY.E("The AutoCache property can only be used for queries " +
						"that cache all columns (not a projection). To cache partially, set " +
						"CachePartial=True in addition to AutoCache."));
			}
			return result;
		}

		private bool IsAutoCache() {
			return ayu.jU();
		}

		/// <summary>
		/// Needs ayu.awl. A target that is not YM returns an empty HJ, and a missing J is allowed
		/// only when A() or u() is true. A null or MM source goes to v, an MT source to i, and any
		/// other is refused.
		/// </summary>
		private He ExecuteCacheStatement(MD query, XFU<HK> queryParameters, int[] affected) {
			SR cache = ayu.awl;
			if (cache == null)
				throw DY.j("ExecutionException",
					"Cannot execute command: Cache has not been configured.");

			if (query.bcn is YM == false)
				return new HJ();
			
			YM statement = (YM)query.bcn;
			if (statement.J == null) 
			{
				if (!statement.A() && !statement.u())
					throw DY.j("ExecutionException", "Invalid query [{0}].", query.u()); 
			}

			if (statement.J == null || statement.J is MM)
			{
				return v(cache, query, queryParameters, affected, true);
			} 
			else if (statement.J is MT) 
			{
				return this.i(cache, query, queryParameters, affected, true);
			}
			else 
				throw DY.j("ExecutionException",
					"Unsupported cache query: {0}", statement.J.b());
		}

		/// <summary>
		/// Runs the select from statement.J through ayt with behavior 0 under a temporary context,
		/// restored in finally. It writes rows into an existing cache table, counting a row only
		/// when cache.w() is positive afterwards. When cache.G(name) is false it returns before
		/// writing and never calls cache.p.
		/// </summary>
		public He i(SR cache, MD query, XFU<HK> queryParameters, int[] affected, bool register) {
			affected[0] = 0;
			YM statement = (YM)query.bcn;
			MD select = MD.l(statement.J);
			string cacheName = statement.O;
			
			this.ayt.G(select);
			
			DA previousContext = this.ayu.axc;
			int behavior = 0;
			this.ayu.axc = new DA(behavior, select, queryParameters, this.ayu);
			
			He rows = null;
			try {
				rows = this.ayt.p(behavior, queryParameters, affected);

				if (!cache.G(cacheName))
					return new HJ();
				
				YJ schema = new YJ(select, ayu);
				
				bool trackTimestamps = statement.bcg || cache.o().H();
				bool alterSchema = statement.B || cache.o().D();
				
				cache.i(cacheName, schema, trackTimestamps, alterSchema, (DW)(register ? ayu : null));
				
				if (register)
					this.ayu.ae(cacheName, schema, false);
					
				int count = 0;
				while (rows.eh())
				{
					cache.w((Hq)rows);
					if (cache.w() > 0)
						count++;
				}
				
				cache.p(true);
				if (register)
					this.ayu.aP(cacheName, true);
					
				affected[0] = count;
				
				return new HJ();
			} 
			catch (Exception) 
			{
				// On failure the cache, and the provider when registering, are told false before
				// the exception is rethrown unchanged.
				cache.p(false);
				if (register)
					this.ayu.aP(cacheName, false);
					
				throw;
			}
			finally 
			{
				this.ayu.axc = previousContext;
				if (rows != null)
					rows.eB();
			}
		}

		/// <summary>
		/// Handles CACHE statements, transaction control first. bch opens a transaction under id U,
		/// and d or l finish it with G().o() or G().i(), then T(), then removal from the map. Each
		/// of these three needs a non-empty U.
		/// </summary>
		public He v(SR cache, MD query, XFU<HK> queryParameters, int[] affected, bool register) {
			affected[0] = 0;
			YM statement = (YM)query.bcn;
		
			if (statement.bch || statement.d || statement.l)
			{
				if (statement.U == null || statement.U.Length <= 0)
					throw DY.j("ExecutionException", "Transaction Id was missing.");
			}
		
			if (statement.U != null && statement.U.Length > 0)
			{
				if (statement.bch)
				{
					SR connection;
					// The lock makes the duplicate check and the insert one step. Ids are compared
					// upper-cased, so "t1" and "T1" collide.
					lock (DZ.transactions)
					{
						if (DZ.transactions.ContainsKey(statement.U.ToUpper()))
							throw DY.j("ExecutionException", "Transaction [{0}] is already open.", statement.U);
				
						connection = ayu.jp();
						DZ.transactions.c(statement.U.ToUpper(), connection);
					}
					connection.bdr = true;
					connection.Q();
					connection.G().S(false);
				
					return new HJ();
				}
				else 
				{
					// If U is set but neither d nor l is, execution falls through and caches on
					// the transaction's connection instead of the one passed in.
					cache = DZ.transactions.c(statement.U.ToUpper());
					if (cache == null)
						throw DY.j("ExecutionException", "The transaction [{0}] does not exist.", statement.U);
				
					if (statement.d)
					{
						cache.G().o();
					
						cache.T();
						lock (DZ.transactions)
						{
							DZ.transactions.i(statement.U.ToUpper());
						}
				
						return new HJ();
					}
					else if (statement.l)
					{
						cache.G().i();

						cache.T();
						lock (DZ.transactions)
						{
							DZ.transactions.i(statement.U.ToUpper());
						}

						return new HJ();
					}
				}
			}

			// When a is set, the cache table is renamed through cache.y, and that new name is used
			// from here on.
			if (statement.a != null && statement.a.Length > 0)
			{
				cache.y(statement.O, statement.a);
				statement.O = statement.a;
			}
		
			if (statement.J == null) 
			{
				return new HJ();
			}

			MD select = MD.r(statement.J, this.ayu.i());
			string cacheName = statement.O;
			
			this.ayt.G(select);
			
			DA previousContext = this.ayu.axc;
			int behavior = 0;

			// The bcf flag sets behavior 2 for the read.
			if (statement.bcf)
				behavior = 2;
				
			this.ayu.axc = new DA(behavior, select, queryParameters, this.ayu);

			He rows = this.ayt.p(behavior, queryParameters, affected);
			YJ schema = new YJ(select, ayu);
			
			Se options = cache.o();
			
			// Each option is on when either the statement flag or the cache option is set.
			bool batchInsert = statement.bce || options.Q();
			bool recreateTable = statement.V || options.i();
			bool alterSchema = statement.B || options.D();
			bool trackTimestamps = statement.bcg || options.H();
			bool continueOnError = statement.i || options.G();
				
			bool failed = false;
			int count = 0;
			try 
			{
				if (register)
					this.ayu.ae(cacheName, schema, batchInsert);

				if (recreateTable)
					cache.N(cacheName);
				
				cache.i(cacheName, schema, trackTimestamps, alterSchema, (DW)(register ? ayu : null));
				if (batchInsert)
					cache.p();
				
				XOW rowErrors = new XOW();
				while (rows.eh())
				{
					try 
					{
						if (batchInsert)
							cache.f((Hq)rows);
						else
							cache.LL(rows);
					}
					catch (Exception rowError)
					{
						// With continueOnError, row errors are collected with 1-based row numbers
						// and thrown together after the loop. The count still includes the failed
						// rows.
						if (continueOnError)
							rowErrors.CB("Failed to cache row [")
							   .CB(count+1).CB("] ")
							   .CB(XUG.Wx(rowError))
							   .CB(Environment.NewLine);
						else 
							throw rowError;
					}

					count++;
				}
				if (rowErrors.j() > 0)
					throw new Exception(rowErrors.ToString());

				failed = false;
				affected[0] = count;
			}
			catch (Exception ex) 
			{
				Exception error = ex;
				// When rows were processed and statement.B is set, the rethrown message gets "
				// Cache update affected: N." appended.
				if (count > 0 && statement.B)
					error = new Exception(XUG.Wx(ex) + " Cache update affected: " + 
						count + ".");

				this.ayu.ag("Cache failed: " + XUG.Wx(error), 0);
				
				failed = true;
				throw error;
			}
			finally 
			{
				// Runs on both outcomes. It reports the flag to the provider when registering and
				// to the cache, restores the previous context and closes the rows.
				if (register)
					this.ayu.aP(cacheName, !failed);
					
				cache.p(!failed);

				this.ayu.axc = previousContext;
				rows.eB();
			}
		
			return new HJ();
		}
		
		private bool IsCacheTable(MD query) {
			// Both checks return false when the query has no target, and otherwise defer to RR on
			// the target name.
			if (query.bcn == null)
				return false;

			string tableName = query.bcn.O;
			return RR.w(tableName);
		}

		private bool IsTempTable(MD query) {
			if (query.bcn == null)
				return false;

			string tableName = query.bcn.O;
			return RR.G(tableName);
		}
		
		private He ExecuteOnCache(MD query, int behavior, XFU<HK> queryParameters, int[] affected) {
			// Needs ayu.awl and runs through m without the temp-table handling.
			SR cache = ayu.awl;
			if (cache == null)
				throw DY.j("ExecutionException", "Cannot execute command: Cache has not been configured.");
	
			return m(cache, query, behavior, queryParameters, affected, false);
		}
		
		private He ExecuteOnTemp(MD query, int behavior, XFU<HK> queryParameters, int[] affected) {
			// With the "MemoryTempDB" capability off, the SQL temp database ayu.C is used, created
			// through ayu.jR() when null. With it on, the store ayu.J is used.
			bool memoryTempDb = XRC.v.w("MemoryTempDB", false);
			if (!memoryTempDb)
			{
				SR tempDb = ayu.C;
				if (tempDb == null)
					tempDb = this.ayu.jR();
				
				return m(tempDb, query, behavior, queryParameters, affected, true);
			} 
			else 
			{
				Rv tempStore = ayu.J;
				return ExecuteOnTempStore(tempStore, query, behavior, queryParameters, affected);
			}
		}

		private He ExecuteOnTempStore(Rv tempStore, MD query, int behavior, XFU<HK> queryParameters, int[] affected) {
			// Renames the query's target to its cache name in place. affected is set only when the
			// result is an HJ.
			affected[0] = 0;
			string cacheName = this.CacheTableName(query.bcn.O);
			query.bcn.O = cacheName;
			
			He result = tempStore.r(query, queryParameters);
			if (result is HJ)
				affected[0] = result.eV();

			return result;
		}
		
		/// <summary>
		/// Renames the target to its cache name and turns literal values into parameters. The SQL
		/// is translated through cache.LJ before the connection is opened with Q. A
		/// result-returning query gives a reader with KeyInfo, and others run as a non-query
		/// followed by cache.c(). Any failure logs the SQL, calls cache.c() and is rethrown through
		/// HU.m.
		/// </summary>
		public He m(SR cache, MD query, int behavior, XFU<HK> queryParameters, int[] affected, bool temp) {
			affected[0] = 0;
			string cacheName = this.CacheTableName(query.bcn.O);
			query.bcn.O = cacheName;

			BindValues(query, queryParameters);
			String sql = cache.LJ(MD.b(query.jt()));

			cache.Q();
		
			try 
			{
				if (temp) 
				{
					// A missing table matching "LastResultInfo" is an error unless the query has
					// N().
					if (XFY.i(cacheName, "LastResultInfo") && !cache.G(cacheName))
						if (query.N() == null)
							throw DY.j("ExecutionException", "There are no results to retrieve " + 
								"from the last results table.");
					
					// A missing table with no m() or N() is created first. Without the
					// "flexibleschema" capability it uses CACHE SCHEMA ONLY; with it, and only for
					// an E() query, a CREATE TABLE is built.
					if (!cache.G(cacheName) && query.m() == null && query.N() == null) 
					{
						bool flexibleSchema = XRC.v.j("flexibleschema");
						if (!flexibleSchema) 
						{
							string schemaSql = "CACHE SCHEMA ONLY SELECT * FROM [" + cacheName + "]";
							try
							{
								this.v(cache, MD.b(schemaSql), new XFU<HK>(), new int[1], false);
							}
							catch (Exception schemaError)
							{
								this.ayu.ag("Executed query: " + schemaSql + ". ", 0);
								this.ayu.ag("Temp database failed: " + XUG.Wx(schemaError) + ".", 0);

								throw DY.j("ExecutionException", "Unable to create the table in the temp database. "
									+ "Detail: {0}", XUG.Wx(schemaError));
							}
						}
						else 
						{
							if (query.E() != null) 
							{
								XOW createSql = new XOW();
								Sv dialect = cache.G();

								createSql.CB("CREATE TABLE ").CB(dialect.H(cacheName))
									.CB(" (");

								bool first = true;
								foreach (YZ column in query.E().u)
								{ 
									if (!first)
										createSql.CB(", ");

									string columnName = column.C;
									// A column whose value kind is Sq.Ie becomes "double", and
									// every other column becomes "text".
									string columnType = column.K.S == Sq.Ie ? "double" : "text";
									createSql.CB(dialect.H(columnName)).CB(" ").CB(columnType);
								
									first = false;
								}
							
								createSql.CB(")");

								cache.G(createSql.ToString(), new XFU<HK>());
							}
						}
					}
				}
				
				
				if (this.ReturnsResults(query, this.ayu))
				{
					CommandBehavior commandBehavior = HN.c(behavior)|CommandBehavior.KeyInfo;
					IDataReader reader = cache.K(sql, commandBehavior, queryParameters);
					return new HC(cache, reader);
				}
				else 
				{
					affected[0] = cache.G(sql, queryParameters);
					cache.c();
					return new HJ();
				}
			} 
			catch (Exception ex) 
			{
				this.ayu.ag("Executed query: " + sql + ". ", 0);
				this.ayu.ag((temp ? "Temp database failed: " : "Cache failed: ") + XUG.Wx(ex) + ".", 0);
				cache.c();

				throw HU.m(ex);
			}
		}
		
		private string UniqueName(string prefix, XFU<string> existing, int index) {
			// Counts up from index until the name is free. With "param2" and "param3" taken and
			// index 2, it returns "param4".
			while (existing.Contains(prefix + index))
				index++;

			return prefix + index;
		}
		
		private void BindValues(MD query, XFU<HK> queryParameters) {
			// Picks the target from E, G or f in that order. It acts only when the target has more
			// columns in u than entries in D(). Each column whose K.o() is false and whose kind is
			// not Sq.Rb has its literal replaced by an "@paramN" reference of kind Sq.E6.
			YY target = null;
			XFU<string> names = new XFU<string>();
			if (query.E() != null)
				target = query.E();
			else if (query.G() != null)
				target = query.G();
			else if(query.f() != null)
				target = query.f();
				
			if (target != null)
			{
				for (int n = 0; n < queryParameters.X(); n++)
					names.Add(queryParameters.v(n).I);
				
				if (target.u.X() > target.D().X())
				{
					// The column's DataType comes from ayu.QX metadata, matched by name through
					// XFY.i, and defaults to "string". Only the exact values "datetime" and "date"
					// trigger conversion.
					XFU<XCW> columns = this.ayu.QX(target.O);
					for (int n = 0; n < target.u.X(); n++)
					{
						if (!target.u.v(n).K.o()) 
						{
							string dataType = "string";
							string columnName = target.u.v(n).C;

							foreach (XCW column in columns) 
							{
								if (XFY.i(columnName, column.LP("ColumnName")))
								{
									if (!XUG.DB(column.LP("DataType")))
										dataType = column.LP("DataType");

									break;
								}
							}

							object value = target.u.v(n).K.F;
							if (target.u.v(n).K.S == Sq.Rb)
								continue;

							if (!XUG.DB(target.u.v(n).K.F) && (dataType.Equals("datetime") || dataType.Equals("date")))
								value = XbS.Q(target.u.v(n).K.F).SS();
								
							string name = this.UniqueName("param", names, n);
							HK parameter = new HK(name, value);
							if (!XUG.DB(target.u.v(n).K.F) && (dataType.Equals("datetime") || dataType.Equals("date")))
								parameter.a = "datetime";
							
							// New parameters are appended to the list passed in. From Execute this
							// is the shared parameters field, so they stay for later queries on
							// this object.
							queryParameters.Add(parameter);
							names.Add(name);
							
							target.u.v(n).K.F = "@" + name;
							target.u.v(n).K.S = Sq.E6;
						}
					}
				}
			}
		}
		
		private He CacheTable() {
			// Without AutoCache a new connection is built from ayu.nK() and ayu.nc(); with it,
			// ayu.awl is reused. The connection is stored in ayu.s, where ExecuteCachedQuery later
			// finds it, and "CACHE WITH TRUNCATE" on the jj() table is run through v without
			// registering.
			SR cache = null;
			if (!this.IsAutoCache())
			{
				cache = new SR(this.ayu.nK(), this.ayu.nc());
			}
			else 
			{
				cache = this.ayu.awl;
			}
			
			cache.bdm = this.ayu;
			// bdl is turned off when ayu.dB() is above 10.
			if (this.ayu.dB() > 10)
				cache.bdl = false;
			
			this.ayu.s = cache;
			
			MD query = MD.b("CACHE WITH TRUNCATE " + this.Y.jj().O);			
			int[] affected = new int[1];

			return v(cache, query, this.parameters != null ? this.parameters : new XFU<HK>(), affected, false);
		}

		private He ExecuteCachedQuery(int behavior, XFU<HK> queryParameters, int[] affected) {
			// Online without AutoCache reads from ayu.s, which CacheTable sets; otherwise it reads
			// from ayu.awl. The command text is ju().c with KeyInfo and the shared parameters, and
			// on failure cache.c() runs before the rethrow.
			SR cache = null;
			if (!this.IsOffline() && !this.IsAutoCache())
			{
				cache = this.ayu.s;
			}
			else
			{
				cache = this.ayu.awl;
			}

			try
			{
				cache.Q();
				string tableName = this.Y.ju().O;
				IDataReader reader = cache.K(this.Y.ju().c, CommandBehavior.KeyInfo, this.parameters);

				XFU<XCW> schema = new XFU<XCW>();
				try {
					schema = this.ayu.u(tableName);
				} catch (Exception) {}
			
				return new HC(cache, reader);
			}
			catch (Exception ex) 
			{
				cache.c();
				throw HU.m(ex);
			}
		}

		private bool IsOffline() {
			return this.ayu.dW();
		}

		private He ExecuteMetadataQuery() {
			// Calls ayu.jF() and ayu.jx() around opening ayu.awm, then runs the table name as the
			// command text. E(false) is set on the result, and with no metadata connection an
			// empty HJ is returned.
			this.ayu.jF();
			SR metadata = this.ayu.awm;
			string tableName = this.Y.z().O;
			try {
				if (metadata != null)
				{
					metadata.Q();
				}
				this.ayu.jx();
				if (metadata != null) 
				{
					IDataReader reader = metadata.K(tableName, CommandBehavior.Default, parameters);
					HC result = new HC(metadata, reader);
					result.E(false);
					return result;
				}
			}
			catch (Exception ex) 
			{
				// On failure, N is tried on each of these six tables with its errors ignored, then
				// c() runs and the exception is rethrown through HU.m.
				string[] systemTables = new string[] { 
				"asys_tables", 
				"asys_tablecolumns", 
				"asys_procedures", 
				"asys_procedureparameters", 
				"asys_constraints", 
				"asys_constraintcolumns" };
				for (int n = 0; n < systemTables.Length; n++)
				{
					try { metadata.N(systemTables[n]);	} catch(Exception) {}
				}
				
				if (metadata != null)
				{
					metadata.c();
				}

				throw HU.m(ex);
			}

			return new HJ();
		}

		private bool ReturnsResults(MD query, DX provider) {
			// ayu.jB() makes every query count as returning results. Otherwise any of K, b, z or
			// ju being set decides it.
			if (provider.jB())
				return true;
		
			return (query.K() != null || query.b() != null
				|| query.z() != null || query.ju() != null);
		}
		
		private string CacheTableName(string tableName) {
			string cacheName = RR.m(tableName);
			return cacheName;
		}

		private He ExecuteSystemQuery() {
			return this.ayu.IQ(this.Y, this.parameters);
		}

		public static bool A(DX provider, MD query) {
			// "dual" is a system table only when IncludeDualTable is on. Any table name starting
			// with "sys_", in any case such as "SYS_Tables", is one too.
			if (provider.w("IncludeDualTable", false) && query.K() != null &&
				query.K().O.ToLower().Equals("dual"))
				return true;
				
			if (query.K() != null) {
				string tableName = query.K().O.ToLower();
				return tableName.StartsWith("sys_");
			}
			
			return false;
		}
		#endregion

		/// <summary>
		/// Static map shared by every instance, holding open transaction connections by upper-cased
		/// id. Adds and removes in v take its lock.
		/// </summary>
		static XFF<string, SR> transactions = new XFF<string, SR>();
	}

	#endregion
}
