/*
 * Implements a data context for a remote SQL server reached over a request/response session
 * protocol. Connection settings are read from the context Y into an LUT, a transport is built
 * (HTTP, SSH tunnel, SSL or plain socket, wrapped according to the auth scheme), and a session is
 * opened on it; metadata lookups and query execution then run through that session. Every remote
 * call goes through the LZL held in n: a whole operation holds lock(n) and each single request
 * holds the lock from n.up(). F checks every response status and raises EZ for a lost session,
 * which ng uses to reopen it. Oe must run before anything else, and Oc closes the session and
 * transport. Batched INSERT and DELETE rows collected by Sf are grouped into BatchWriter objects,
 * and Ob sends them either as chunked SQL or as an uploaded file that is loaded into the table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.Threading;

namespace esp230y {
		/// <summary>
		/// The fields n and m are set by Oe, and the helpers below expect both to be non-null. OI
		/// builds its own temporary connection when n is absent. Y supplies every setting and the
		/// logger.
		/// </summary>
		internal class LUc: bE, bh, MaW
		{
			/// <summary>
			/// Both flags are computed from a fixed literal, so b is true and diw is false. Every
			/// check below that tests b or diw therefore takes that fixed side.
			/// </summary>
			public static bool b = "SparkSQL".ToLower().StartsWith("spark");
			public static bool diw = "SparkSQL".ToLower().StartsWith("databricks");
			/// <summary>
			/// Live connection and session, null until Oe runs. Whole operations use it as a
			/// monitor so that one operation's requests are not interleaved with another's on the
			/// same session.
			/// </summary>
			protected internal LZL n = null;
			/// <summary>
			/// Settings snapshot filled by LoadSettings. Some of its fields change later: dit and S
			/// in DetectServer, f in BuildHttpUrl, and m and F in ApplyFailoverHosts.
			/// </summary>
			protected internal LUT m = null;
			protected internal kI Y = null;
			/// <summary>
			/// Global row index across all batch writers. The row ranges kept by writers and errors
			/// index into the result array of Ob, which is sized by this count.
			/// </summary>
			private int rowCount = 0;
			/// <summary>
			/// Writers in arrival order. A new one is appended whenever an incoming statement
			/// differs from the last writer's statement.
			/// </summary>
			private MIh<LUc.BatchWriter> batches = null;
			/// <summary>
			/// Maps each failed chunk's exception to the half-open row range [start, end) that it
			/// covered. Oz and Ym read it.
			/// </summary>
			private fIh<System.Exception, int[]> batchErrors = null;
			private bool useUploadApi = false;
			private bool hasDeletes = false;
			/// <summary>
			/// Becomes true after the first upload on this connection, so the remote folder is
			/// created only once. Oe resets it on every connect.
			/// </summary>
			private bool uploadDirReady = false;
			public LUc(kI context) {
				Y = context;
				m = new LUT();
			}
			public bool OO() {
				bool result = false;
				return result;
			}
			public void OA(bool value) {
			}
			public void On() {
			}
			public void OJ() {
			}
			public void Of() {
			}
			public int OS() {
				int result = 0;
				return result;
			}
			public void Op(int value) {
			}
			public void Od() {
			}
			/// <summary>
			/// Reports a single catalog, named by Y.Iv().
			/// </summary>
			public fDL[] OY() {
				string[] names = new string[]{ Y.Iv() } ;
				fDL[] result = fDL.j(names);
				return result;
			}
			/// <summary>
			/// When a database is configured, only that schema is returned and no query is sent.
			/// Otherwise the list comes from SHOW DATABASES when b or UseShowDatabasesQuery holds,
			/// or else from the schemas request.
			/// </summary>
			public fMs[] Og(string schemaPattern) {
				MIh<fMs> schemas = new MIh<fMs>();
				if (!co.hG(m.K)) {
					schemas.Add(new fMs(Y.Iv(), m.K, null));
					return schemas.y();
				}
				bool useShowDatabases = co.aR(Y.II("UseShowDatabasesQuery"), false);
				if (b || useShowDatabases)
					return this.E();
				Log(m.a, m.M, 2, "Executing Query: GetSchemasReq");
				hZ reader = null;
				// lock(n) keeps this operation's requests together on the session, while each
				// single call also locks on n.up(). Every operation below takes the locks in this
				// order: connection first, then sync.
				lock (n) {
					TSessionHandle session = n.n;
					TOperationHandle operation = null;
					try {
						Object sync = n.up();
						TGetSchemasReq request = new TGetSchemasReq(session);
						if (!co.hG(schemaPattern)) {
							request.F(schemaPattern);
						}
						TGetSchemasResp response;
						lock (sync) {
							response = n.g.rY(request);
						}
						operation = response.L();
						LUc.F(response.B(), m);
						TGetResultSetMetadataResp metadata;
						lock (sync) {
							metadata = n.g.rw(new TGetResultSetMetadataReq(operation));
						}
						LUc.F(response.B(), m);
						// n.d is the protocol version index that k copies from settings.dit. At 5
						// or above the LZD reader is used, below it the LZT reader; the same
						// choice recurs in every reader built below.
						if (n.d >= 5) {
							reader = new LZD(null, metadata.C(), response.L(), n, m.A, m.g, null, n.u);
						}
						else {
							reader = new LZT(null, metadata.C(), response.L(), n, m.A, m.g, null, n.u);
						}
						while (reader.If()) {
							string catalogName = "";
							// The catalog is read from column 1 only when the result has more than
							// one column. A blank catalog falls back to the context's catalog
							// name, and the schema name always comes from column 0.
							if (reader.Iw() > 1) {
								catalogName = ((string) reader.Og(1, 16));
							}
							if (co.hG(catalogName)) {
								catalogName = Y.Iv();
							}
							schemas.Add(new fMs(catalogName, ((string) reader.Og(0, 16)), null));
						}
						Log(m.a, m.M, 2, "Executed Query: GetSchemasReq");
					}
					catch (System.Exception ex) {
						// If an operation was opened, it is cancelled and closed. If there is no
						// operation and the error is an LqU, the session is reopened instead. The
						// original error is then wrapped in Th with its text.
						this.CleanupOperation(operation, n, m, ex);
						throw new Th("HiveDataContext", co.xw(ex), ex);
					}
					finally {
						// The reader is closed in finally, so it is released even when reading a
						// row fails partway through the loop.
						if (reader != null) {
							reader.Iq();
						}
					}
				}
				return schemas.y();
			}
			/// <summary>
			/// With UseDescTableQuery on, columns come from a DESC statement read through
			/// DescribeTableReader. Otherwise they come from GetColumns, which uses the configured
			/// database when schema is null.
			/// </summary>
			public fDs[] H(string catalog, string schema, string table, string columnPattern) {
				bool useDescTable = co.aR(Y.II("UseDescTableQuery"), false);
				if (useDescTable) {
					MXY tableRef = new MXY(catalog, schema, table);
					qG mapper = LUc.GetTypeMapper(n);
					LUc.DescribeTableReader reader = new LUc.DescribeTableReader(n, m, mapper, this);
					fDs[] columns = reader.Q(tableRef);
					return columns;
				}
				return this.GetColumns(catalog, (schema == null ? m.K : schema), table, columnPattern);
			}
			public fMD[] SI(string catalog, string schema, string table) {
				fMD[] result = null;
				return result;
			}
			public fDP[] w(string catalog, string schema, string procedure, int kind) {
				fDP[] result = new fDP[0];
				return result;
			}
			/// <summary>
			/// A null types list means both tables and views. A non-null list that names neither
			/// returns an empty array without contacting the server.
			/// </summary>
			public fMb[] q(string catalog, string schema, string tablePattern, string[] types) {
				bool includeTables = false;
				bool includeViews = false;
				if (types == null) {
					includeTables = true;
					includeViews = true;
				}
				else {
					if (co.aj(types, "TABLE")) {
						includeTables = true;
					}
					if (co.aj(types, "VIEW")) {
						includeViews = true;
					}
				}
				if (!(includeTables || includeViews)) {
					return new fMb[0];
				}
				MIh<fMb> tables = new MIh<fMb>();
				bool useShowTables = co.aR(Y.II("UseShowTablesQuery"), false);
				// The SHOW path classifies tables itself. The request path issues one request per
				// requested type and concatenates the results, tables before views.
				if (b || useShowTables) {
					LUc.AddTables(tables, this.GetTablesFromShow(catalog, schema, tablePattern, includeTables, includeViews));
				} else {
					if (includeTables) {
						LUc.AddTables(tables, this.GetTablesByType(catalog, schema, tablePattern, "TABLE"));
					}
					if (includeViews) {
						LUc.AddTables(tables, this.GetTablesByType(catalog, schema, tablePattern, "VIEW"));
					}
				}
				return tables.y();
			}
			/// <summary>
			/// Returns nothing when b or UseDescTableQuery holds. Otherwise it delegates to Ns.F
			/// with the connection metadata n.u.
			/// </summary>
			public fDV[] Se(string catalog, string schema, string table) {
				bool useDescTable = co.aR(Y.II("UseDescTableQuery"), false);
				if (b || useDescTable) {
					return new fDV[0];
				}
				return Ns.F(n.u, catalog, schema, table);
			}
			public fMY[] Sc(string catalog, string schema, string table) {
				fMY[] result = new fMY[0];
				return result;
			}
			public fMT[] Sd(string catalog, string schema, string table) {
				fMT[] result = new fMT[0];
				return result;
			}
			/// <summary>
			/// A query of the form FROM NativeQuery(...) is turned into a command that runs the
			/// given text as written. Any other request gets the default Vb command.
			/// </summary>
			public Vc Ob(fME request) {
				Vc command = LUc.CreateNativeQueryCommand(Y, request);
				if (command != null) {
					return command;
				}
				else {
					return new Vb(Y, request);
				}
			}
			public fDZ Ox(Vc command) {
				fDZ result = null;
				return result;
			}
			public hZ Sn(Vc command, fMf parameters, int behavior) {
				fME request = command.ep();
				MWW statement = request.R();
				// Rewriting applies only when QueryPassthrough is off, the command's eA() is false
				// and the statement names a table. In every other case the parameters are
				// substituted into the raw text, which then runs synchronously.
				if (!(m.P || command.eA()) && (statement.a() != null)) {
					LUb builder = new LUb(n);
					builder.rv(LUb.P.h());
					// A statement with a query part (i) is rewritten and run through N. One with
					// an insert part (Xa) becomes a single-row insert. Any other statement is
					// re-rendered by LUb from its table after its parameters are bound.
					if (statement.i() != null) {
						return this.ExecuteParsedQuery(n, m, statement, parameters, builder);
					}
					else if (statement.Xa() != null) {
						// Inserts run through y with isAsync true, so they poll until finished and
						// are subject to AsyncQueryTimeout.
						return this.y(n, m, this.BuildInsertSql(statement, parameters), true);
					}
					else {
						if (parameters != null && parameters.o() > 0) {
							statement = this.ApplyParameters(statement, parameters);
						}
						MRL table = statement.a();
						builder.i(table);
						return this.y(n, m, builder.k(), true);
					}
				}
				else {
					string sql = statement.M();
					sql = LUI.T(sql, parameters);
					return this.s(n, m, sql);
				}
			}
			/// <summary>
			/// Fetches the server name to check the session. With an open connection it reuses that
			/// session without taking lock(n). Otherwise it opens a temporary connection with
			/// freshly loaded settings and always closes that connection's session and transport in
			/// finally.
			/// </summary>
			public void OI() {
				Object sync;
				if (n != null) {
					sync = n.up();
					TGetInfoResp info;
					lock (sync) {
						info = n.g.pz(new TGetInfoReq(n.n, LUW.CLI_DBMS_NAME));
					}
					if (info != null) {
						LUc.F(info.G(), m);
					}
				}
				else {
					this.LoadSettings();
					// Timeout is read in seconds, so the default 60 gives 60000 ms for the
					// temporary connection.
					int timeout = co.N(Y.II("Timeout"), 60) * 1000;
					LZL connection = new LZL(m.a, m.n, timeout);
					connection.s(Y);
					try {
						this.k(connection, m);
						sync = connection.up();
						TGetInfoResp info;
						lock (sync) {
							info = connection.g.pz(new TGetInfoReq(connection.n, LUW.CLI_DBMS_NAME));
						}
						if (info != null) {
							LUc.F(info.G(), m);
						}
					}
					finally {
						if (connection != null) {
							LUc.X(connection, m);
							connection.dor.rA();
						}
					}
				}
			}
			public void Oe() {
				// Both timeouts are read in seconds and converted to milliseconds; the defaults
				// give 60000 and 40000.
				int timeout = co.N(Y.II("Timeout"), 60) * 1000;
				int zooKeeperTimeout = co.N(Y.II("ZooKeeperTimeout"), 40) * 1000;
				this.LoadSettings();
				n = new LZL(m.a, m.n, timeout);
				n.s(Y);
				// Discovery runs once per context. After it succeeds, HasDiscoveryFromZooKeeper is
				// stored as true, so later calls skip both branches and keep the server and port
				// already written back into the context.
				bool discovered = co.aR(Y.II("HasDiscoveryFromZooKeeper"), false);
				bool useZooKeeper = co.aR(Y.II("UseZooKeeperDiscovery"), false);
				if (useZooKeeper && !discovered) {
					string zooKeeperNamespace = Y.II("ZooKeeperNamespace");
					// The discovery connect string lists the configured server:port first, then
					// FailoverHosts. For example, server h, port 2181 and failover "g:2181" give
					// "h:2181,g:2181".
					string zooKeeperHosts = m.m + ":" + m.F + "," + Y.II("FailoverHosts");
					string hosts = this.DiscoverZooKeeperHosts(zooKeeperHosts, zooKeeperNamespace, zooKeeperTimeout);
					this.ApplyFailoverHosts(hosts, false);
					Y.Op("HasDiscoveryFromZooKeeper", "true");
				}
				else if (!useZooKeeper) {
					// Without discovery, the failover hosts are merged after the configured server
					// because includeCurrent is true.
					this.ApplyFailoverHosts(m.l, true);
				}
				try {
					// The first session uses the configured protocol version. When DetectServer
					// picks a different one from the server's version, the session is closed and
					// reopened so that the new version takes effect.
					this.k(n, m);
					lock (n) {
						if (this.DetectServer(n, m)) {
							LUc.X(n, m);
							this.k(n, m);
						}
					}
					// Each comma-separated ServerConfigurations entry is sent as "set <entry>".
					// Its result is fully read and closed before the next entry is sent.
					if (!co.hG(Y.II("ServerConfigurations"))) {
						string[] settings = co.Ri(Y.II("ServerConfigurations"), ",");
						string[] items = settings;
						int index = 0;
						while (index < items.Length)
						{
							string setting = items[index];
							hZ result = this.s(n, m, "set " + setting);
							this.DrainResults(result);
							index++;
						}
					}
					// The database name is quoted by LUb.P.y before "use" is sent, so later
					// unqualified table names resolve in that database.
					if (!co.hG(m.K)) {
						string database = LUb.P.y(m.K);
						hZ result = this.s(n, m, "use " + database);
						this.DrainResults(result);
					}
				}
				catch (Th ex) {
					Tc logger = Y.IA();
					if (logger != null) {
						logger.f(1, EY.n.W("CoreException"), ex.Message, new Object[]{});
					}
					throw;
				}
				// An unreadable upload setting disables uploads instead of failing the connect.
				try {
					useUploadApi = co.aR(Y.II("UseDatabricksUploadApi"), false);
				}
				catch (System.Exception) {
					useUploadApi = false;
				}
				uploadDirReady = false;
			}
			/// <summary>
			/// Closes the session and then the transport. A failure is logged with the connection
			/// name and rethrown, and n stays set in that case.
			/// </summary>
			public void Oc() {
				if (n != null) {
					try {
						LUc.X(n, m);
						n.dor.rA();
					}
					catch (System.Exception ex) {
						Tc logger = Y.IA();
						if (logger != null) {
							Tc target = logger;
							int category = 1;
							EY source = EY.awx.W("CoreException");
							string[] parts = new string[]{ "Connection [", m.a, "] disconnect failed. Message [", co.xw(ex), "]" } ;
							target.f(category, source, String.Concat(parts), new Object[]{});
						}
						throw;
					}
				}
			}
			public bE Om() {
				bE result = null;
				return result;
			}
			public void Or(Vc command) {
			}
			/// <summary>
			/// Adds a row that has no parameters.
			/// </summary>
			public virtual void SK(Vc command, MWW statement) {
				this.Sf(command, statement, null);
			}
			public virtual void Sf(Vc command, MWW statement, fMf parameters) {
				LUc.BatchWriter writer;
				// Only INSERT and DELETE statements can be batched; anything else throws before
				// any state changes.
				if (statement.L() != MXG.INSERT && statement.L() != MXG.DELETE) {
					throw new Th("CoreException", "Only the INSERT and DELETE operation supported.");
				}
				if (batches == null) {
					batches = new MIh<LUc.BatchWriter>();
				}
				writer = null;
				// Only the last writer is reused. Statements A, B, A therefore produce three
				// writers, each covering one contiguous run of row indices.
				if (batches.qv() > 0) {
					writer = batches.Jx(batches.qv() - 1);
				}
				if (writer == null) {
					writer = new LUc.BatchWriter(statement, Y, m, n, useUploadApi);
					batches.Add(writer);
				}
				else {
					if (!writer.GetStatement().Equals(statement)) {
						writer = new LUc.BatchWriter(statement, Y, m, n, useUploadApi);
						batches.Add(writer);
					}
				}
				// Marking the writer as a delete switches AddRow and NextChunk to condition syntax
				// for every row of that writer.
				if (statement.L() == MXG.DELETE) {
					hasDeletes = true;
					writer.SetDelete(true);
				}
				// The row receives the current global index, and rowCount then advances. The next
				// row, whichever writer takes it, gets the next slot in Ob's result array.
				writer.AddRow(rowCount, parameters);
				rowCount++;
			}
			/// <summary>
			/// Drops all batched writers and recorded errors and restarts row numbering at 0, so
			/// the next batch starts with empty state.
			/// </summary>
			public virtual void Og() {
				rowCount = 0;
				if (batches != null) {
					batches.Clear();
					batches = null;
				}
				if (batchErrors != null) {
					batchErrors.Clear();
					batchErrors = null;
				}
			}
			/// <summary>
			/// Sends every writer in order and returns one flag per row. A row gets 1 when its
			/// chunk ran or its uploaded file loaded, and 0 otherwise.
			/// </summary>
			public virtual int[] Ob() {
				if (batches == null || batches.qv() == 0) {
					// With nothing batched, a one-element array holding 0 is returned.
					return new int[1];
				}
				int index = 0;
				int[] results = new int[rowCount];
				LsT sql = new LsT();
				while (index < batches.qv())
				{
					System.Exception error = null;
					LUc.BatchWriter writer = batches.Jx(index);
					writer.Flush(rowCount);
					// The upload path is taken only when the upload API is enabled,
					// insert-select syntax is off and the writer holds inserts. An INSERT ...
					// SELECT STACK batch or a DELETE batch always goes through plain statements.
					bool upload = !writer.UseInsertSelect() && useUploadApi && writer.GetStatement().L() != MXG.DELETE;
					if (!upload) {
						while (writer.HasChunks())
						{
							// The shared buffer is reset with C(0) before each chunk's header and
							// body are written into it.
							sql.C(0);
							int[] range = writer.NextChunk(sql, upload);
							try {
								this.s(n, m, sql.ToString());
							}
							catch (System.Exception ex) {
								// The exception is recorded with the chunk's range and is not
								// rethrown. The remaining chunks and writers still run, and
								// callers read the failures through Oz and Ym.
								error = ex;
								if (batchErrors == null) {
									batchErrors = new fIh<System.Exception, int[]>();
								}
								batchErrors.s(ex, range);
							}
							finally {
								// Every row in the chunk's half-open range is marked; for example,
								// range [2, 5) marks rows 2, 3 and 4.
								for (int row = range[0]; row < range[1]; row++)
								{
									results[row] = (error != null ? 0 : 1);
								}
							}
						}
					}
					else {
						// The remote folder is created once per connection, on the first writer
						// that uploads.
						if (!uploadDirReady) {
							writer.CreateUploadDir();
							uploadDirReady = true;
						}
						writer.OpenUploadFile();
						// span tracks the lowest start and the highest end over all chunks, so the
						// whole file maps to one row range; -1 means the bound is not set yet.
						int[] span = new int[]{ -1, -1 } ;
						while (writer.HasChunks())
						{
							sql.C(0);
							int[] range = writer.NextChunk(sql, upload);
							if (range[0] < span[0] || span[0] < 0) {
								span[0] = range[0];
							}
							if (range[1] > span[1] || span[1] < 0) {
								span[1] = range[1];
							}
							// Each chunk's lines go to the local file followed by a newline.
							// Inside a chunk, upload-mode rows are already separated by newlines.
							writer.Write(sql.ToString());
							writer.Write("\n");
						}
						writer.CloseUploadFile();
						bool loaded = false;
						try {
							// If Upload or the load fails, the remote file is deleted and the rows
							// stay 0. The local file is removed in finally in every case,
							// including when Upload throws, and that exception then leaves Ob.
							bool uploaded = writer.Upload();
							if (uploaded) {
								try {
									writer.LoadUploadedFile(n);
									loaded = true;
								}
								catch (System.Exception) {
									writer.DeleteUploadedFile();
								}
							}
							else {
								writer.DeleteUploadedFile();
							}
						}
						finally {
							writer.DeleteLocalFile();
							if (loaded) {
								for (int row = span[0]; row < span[1]; row++)
								{
									results[row] = 1;
								}
							}
						}
					}
					index++;
				}
				return results;
			}
			/// <summary>
			/// Returns 0 when the row falls inside any failed chunk's range [start, end), and 1
			/// otherwise. It also returns 1 when no errors were recorded.
			/// </summary>
			public virtual int Oz(int row) {
				if (batchErrors == null) {
					return 1;
				}
				LLk keys = batchErrors.X();
				while (keys.AJ())
				{
					int[] range = batchErrors.E(((System.Exception) keys.An()));
					if (range != null && range.Length == 2) {
						if (row >= range[0] && row < range[1]) {
							return 0;
						}
					}
				}
				return 1;
			}
			/// <summary>
			/// Returns the exception whose range holds the row, searching in the key order of
			/// batchErrors, or null when no range holds it.
			/// </summary>
			public virtual System.Exception Ym(int row) {
				if (batchErrors == null) {
					return null;
				}
				LLk keys = batchErrors.X();
				while (keys.AJ())
				{
					System.Exception error = ((System.Exception) keys.An());
					int[] range = batchErrors.E(error);
					if (range != null && range.Length == 2) {
						if (row >= range[0] && row < range[1]) {
							return error;
						}
					}
				}
				return null;
			}
			/// <summary>
			/// Reports the number of batched rows, or 0 when no batch has been started.
			/// </summary>
			public virtual int Ox() {
				if (batches == null) {
					return 0;
				}
				return rowCount;
			}
			public void Sz(string name, string value) {
			}
			/// <summary>
			/// Tries to recover from a lost session. Only an EZ, or an error whose message matches
			/// "Invalid SessionHandle", qualifies; any other error returns false at once.
			/// </summary>
			public virtual bool ng(System.Exception error) {
				bool recovered = true;
				string detail = null;
				string message = error.Message;
				if (!(error is EZ)) {
					if (!co.X(message, "Invalid SessionHandle", true)) {
						recovered = false;
						return recovered;
					}
				}
				else {
					EZ sessionError = (EZ) error;
					detail = sessionError.k();
				}
				// When the EZ detail matches "Transport", the transport reference is dropped
				// before k reopens the session.
				if (!co.hG(detail) && co.aH(detail, "Transport")) {
					n.dor = null;
				}
				// An EZ raised while reopening still leaves the result true, while any other
				// failure makes it false.
				try {
					this.k(n, m);
				}
				catch (EZ) {
				}
				catch (System.Exception) {
					recovered = false;
				}
				return recovered;
			}
			public void nb(System.Exception error) {
			}
			/// <summary>
			/// Lists schemas with SHOW DATABASES, reading the name from column 0 and pairing each
			/// with the context catalog. EnsureConnection throws first if n or its transport is
			/// missing.
			/// </summary>
			protected internal fMs[] E() {
				LUc.EnsureConnection(n);
				MIh<fMs> schemas = new MIh<fMs>();
				hZ reader = this.s(n, m, "SHOW DATABASES");
				try {
					while (reader.If())
					{
						string name = ((string) reader.Og(0, 16));
						schemas.Add(new fMs(Y.Iv(), name, null));
					}
				}
				finally {
					if (reader != null) {
						reader.Iq();
					}
				}
				fMs[] result = schemas.y();
				return result;
			}
			/// <summary>
			/// Appends the tables in order; a null array adds nothing.
			/// </summary>
			private static void AddTables(MIh<fMb> target, fMb[] tables) {
				if (tables != null) {
					fMb[] items = tables;
					int index = 0;
					while (index < items.Length)
					{
						fMb table = items[index];
						target.Add(table);
						index++;
					}
				}
			}
			/// <summary>
			/// Sends one tables request per type, with optional catalog, schema and pattern
			/// filters. Rows are read by position 0 to 4, and a blank catalog is replaced by the
			/// context catalog.
			/// </summary>
			private fMb[] GetTablesByType(string catalog, string schema, string tablePattern, string tableType) {
				LUc.Log(m.a, m.M, 2, "Executing Query: GetTablesReq [" + tableType.ToUpper() + "]");
				hZ reader = null;
				MIh<fMb> tables = new MIh<fMb>();
				lock (n) {
					TSessionHandle session = n.n;
					TOperationHandle operation = null;
					try {
						Object sync = n.up();
						TGetTablesReq request = new TGetTablesReq(session);
						if (!co.hG(catalog)) {
							request.G(catalog);
						}
						if (!co.hG(schema)) {
							request.L(schema);
						}
						if (!co.hG(tablePattern)) {
							request.E(tablePattern);
						}
						// The type filter list is created if it is absent, and then the
						// upper-cased type is added, so "view" is sent as "VIEW".
						if (request.E() == null) {
							request.V(new System.Collections.Generic.List<string>());
						}
						request.E().Add(tableType.ToUpper());
						TGetTablesResp response;
						lock (sync) {
							response = n.g.rI(request);
						}
						LUc.F(response.i(), m);
						operation = response.Q();
						TGetResultSetMetadataResp metadata;
						lock (sync) {
							metadata = n.g.rw(new TGetResultSetMetadataReq(operation));
						}
						LUc.F(response.i(), m);
						if (n.d >= 5) {
							reader = new LZD(null, metadata.C(), response.Q(), n, m.A, m.g, null, n.u);
						}
						else {
							reader = new LZT(null, metadata.C(), response.Q(), n, m.A, m.g, null, n.u);
						}
						while (reader.If())
						{
							string tableCatalog = ((string) reader.Og(0, 16));
							if (co.hG(tableCatalog)) {
								tableCatalog = Y.Iv();
							}
							tables.Add(new fMb(tableCatalog, ((string) reader.Og(1, 16)), ((string) reader.Og(2, 16)), ((string) reader.Og(3, 16)), null, ((string) reader.Og(4, 16)), false, null));
						}
						LUc.Log(m.a, m.M, 2, "Executed Query: GetTablesReq [" + tableType.ToUpper() + "]");
					}
					catch (System.Exception ex) {
						// When b is set, a failure is only logged and the tables collected so far
						// are returned. Otherwise the operation is cleaned up and the error is
						// rethrown as Th.
						if (LUc.b) {
							LUc.Log(m.a, m.M, 0, "Error [GetTablesReq]: " + ex.Message);
						}
						else {
							this.CleanupOperation(operation, n, m, ex);
							throw new Th("HiveDataContext", co.xw(ex), ex);
						}
					}
					finally {
						if (reader != null) {
							reader.Iq();
						}
					}
				}
				return tables.y();
			}
			private fMb[] GetTablesFromShow(string catalog, string schema, string tablePattern, bool includeTables, bool includeViews) {
				MIh<string> schemaNames = new MIh<string>();
				MIh<fMb> tables = new MIh<fMb>();
				// With no schema given, every schema returned by Og is scanned. Og receives the
				// catalog argument here as its schema pattern.
				if (co.hG(schema)) {
					fMs[] schemas = this.Og(catalog);
					int index = 0;
					while (index < schemas.Length)
					{
						schemaNames.Add(schemas[index].W());
						index++;
					}
				}
				else {
					schemaNames.Add(schema);
				}
				for (int index = 0; index < schemaNames.qv(); index++)
				{
					string schemaName = schemaNames.Jx(index);
					MIh<string> tableNames = this.ShowTables(schemaName, tablePattern);
					// Table kinds are found by describing each table only when b and DetectView
					// both hold. Otherwise every name is reported as TABLE, and includeTables and
					// includeViews are not applied.
					if (b && m.X) {
						this.AddDescribedTables(catalog, schemaName, tableNames, tables, includeTables, includeViews);
					}
					else {
						foreach (string tableName in tableNames)
						{
							fMb table = new fMb(catalog, schemaName, tableName, "TABLE", null, null, false, null);
							tables.Add(table);
						}
					}
				}
				fMb[] result = tables.y();
				return result;
			}
			/// <summary>
			/// Doubles backticks so a name can sit inside backtick quotes: a`b becomes a``b, and
			/// null stays null.
			/// </summary>
			private static string EscapeIdentifier(string name) {
				return name == null ? null : name.Replace("`", "``");
			}
			/// <summary>
			/// Reads names from the column that FindNameColumn chooses and keeps those that co.aH
			/// matches against tablePattern. With no pattern, every name is kept.
			/// </summary>
			private MIh<string> ShowTables(string schema, string tablePattern) {
				hZ reader = this.s(n, m, "SHOW TABLES IN `" + LUc.EscapeIdentifier(schema) + "`");
				MIh<string> names = new MIh<string>();
				try {
					int column = ((int) LUc.FindNameColumn(reader.IH())[0]);
					while (reader.If())
					{
						string name = ((string) reader.Og(column, 16));
						if (!co.hG(tablePattern)) {
							if (co.aH(name, tablePattern)) {
								names.Add(name);
							}
						}
						else {
							names.Add(name);
						}
					}
				}
				finally {
					if (reader != null) {
						reader.Iq();
					}
				}
				MIh<string> result = names;
				return result;
			}
			/// <summary>
			/// A table is dropped when its describe failed or yielded no recognised type. Otherwise
			/// it is added once, as TABLE or VIEW, and only when that kind was requested.
			/// </summary>
			private void AddDescribedTables(string catalog, string schema, MIh<string> tableNames, MIh<fMb> tables, bool includeTables, bool includeViews) {
				for (int index = 0; index < tableNames.qv(); index++)
				{
					string tableType = null;
					string comment = null;
					string tableName = tableNames.Jx(index);
					LLW details = this.DescribeTable(schema, tableName);
					if (details == null) {
						continue;
					}
					if (details.ContainsKey("TableType")) {
						string type = ((string) details.s("TableType"));
						if (co.aH(type, "TABLE")) {
							tableType = "TABLE";
						}
						else if (co.aH(type, "VIEW")) {
							tableType = "VIEW";
						}
					}
					if (details.ContainsKey("Comment")) {
						comment = ((string) details.s("Comment"));
					}
					if (includeTables && tableType != null && co.aH("TABLE", tableType)) {
						tables.Add(new fMb(catalog, schema, tableName, tableType, null, comment, false, null));
					}
					if (includeViews && !co.hG(tableType) && co.aH(tableType, "VIEW")) {
						tables.Add(new fMb(catalog, schema, tableName, tableType, null, comment, false, null));
					}
				}
			}
			private LLW DescribeTable(string schema, string table) {
				LsT sql = new LsT();
				// Builds "<DescribeCommand> FORMATTED `schema`.`table`", using DESCRIBE by
				// default, with both names backtick-escaped.
				sql.xI(m.V).xI(" FORMATTED `").xI(LUc.EscapeIdentifier(schema)).xI("`.`").xI(LUc.EscapeIdentifier(table)).xI("`");
				hZ reader = null;
				try {
					reader = this.s(n, m, sql.ToString());
				}
				catch (System.Exception ex) {
					Tc logger = Y.IA();
					if (logger != null) {
						Tc target = logger;
						int category = 2;
						EY source = EY.awx.X(m.a);
						string format = " Failed to query table information, table name: {0}.{1}, error: {2}";
						string[] args = new string[]{ schema, table, co.xw(ex) } ;
						target.f(category, source, co.Rg(format, args), new Object[]{});
					}
					return null;
				}
				LLW details = new LLW();
				string tableType = null;
				try {
					object[] layout = LUc.FindNameColumn(reader.IH());
					int column = (int) layout[0];
					// When the output has a single "result" column, each row's text serves as both
					// the name and the value.
					bool singleColumn = (bool) layout[1];
					while (reader.If())
					{
						string name = ((string) reader.Og(column, 16));
						string value = (singleColumn ? name : ((string) reader.Og(column + 1, 16)));
						// Every row is tested, so each row that names a type writes the TableType
						// entry, and a Comment row writes its value.
						tableType = this.ParseTableType(name, value);
						if (tableType != null) {
							details.F("TableType", tableType);
						}
						if (co.aH(name, "Comment")) {
							details.F("Comment", value);
						}
					}
				}
				finally {
					if (reader != null) {
						reader.Iq();
					}
				}
				return details;
			}
			/// <summary>
			/// A "Table Type:" or "Type" row gives VIEW when its value matches VIEW, and TABLE
			/// otherwise. A Provider row whose value matches "delta" gives TABLE, and every other
			/// row gives null.
			/// </summary>
			private string ParseTableType(string name, string value) {
				string tableType = null;
				if ((co.X(name, "Table Type:", true) || co.aH(name, "Type"))) {
					if (co.X(value, "VIEW", true)) {
						tableType = "VIEW";
					}
					else {
						tableType = "TABLE";
					}
				}
				else if (co.X(name, "Provider", true) && co.X(value, "delta", true)) {
					tableType = "TABLE";
				}
				return tableType;
			}
			/// <summary>
			/// Returns {index, singleColumn}. The index is that of the first column named tablename
			/// or col_name, or of a "result" column, which is flagged as single-column. If no
			/// column matches, the result is column 0 and false.
			/// </summary>
			private static object[] FindNameColumn(fDs[] columns) {
				int index = 0;
				bool singleColumn = false;
				for (int position = 0; position < columns.Length; position++)
				{
					string name = columns[position].Q();
					if (co.aH(name, "tablename") || co.aH(name, "col_name")) {
						index = position;
						break;
					}
					else if (co.aH(name, "result")) {
						singleColumn = true;
						index = position;
						break;
					}
				}
				object[] result = new object[2];
				result[0] = index;
				result[1] = singleColumn;
				return result;
			}
			/// <summary>
			/// Returns an open reader over the key rows. It returns null when schema or table is
			/// blank (after logging a warning) or when the operation has no result set. The caller
			/// must close the reader with Iq.
			/// </summary>
			private LGV GetPrimaryKeys(string catalog, string schema, string table) {
				TOperationHandle operation = null;
				if (co.hG(schema) || co.hG(table)) {
					if (Y.IA() != null) {
						Tc logger = Y.IA();
						logger.f(2, EY.n.W("RetrievePrimaryKeys"), "Get primary keys failed as the schema or table is empty.", new Object[]{});
					}
					return null;
				}
				try {
					TGetPrimaryKeysReq request = new TGetPrimaryKeysReq(n.n);
					request.i(catalog);
					request.P(schema);
					request.T(table);
					Object sync = n.up();
					TGetPrimaryKeysResp response;
					lock (sync) {
						response = n.g.rn(request);
					}
					LUc.F(response.k(), m);
					operation = response.T();
					TGetOperationStatusReq statusRequest = new TGetOperationStatusReq(operation);
					TGetOperationStatusResp status;
					lock (sync) {
						status = n.g.rf(new TGetOperationStatusReq(operation));
					}
					LUc.F(status.P(), m);
					// The status is re-polled without pause until it is FINISHED. CANCELED, CLOSED
					// or ERROR closes the operation and throws with the server's message.
					while (status.N() != LUN.FINISHED_STATE)
					{
						if (status.N() == LUN.CANCELED_STATE || status.N() == LUN.CLOSED_STATE || status.N() == LUN.ERROR_STATE) {
							lock (sync) {
								n.g.rH(new TCloseOperationReq(operation));
							}
							throw new Th("HiveDataContext", "Error performing operation: " + status.M());
						}
						lock (sync) {
							status = n.g.rf(statusRequest);
						}
						LUc.F(status.P(), m);
					}
					// operation.C() false means there is no result set, so the operation is closed
					// and null is returned.
					if (!operation.C()) {
						lock (sync) {
							n.g.rH(new TCloseOperationReq(operation));
						}
						return null;
					}
					TGetResultSetMetadataResp metadata;
					lock (sync) {
						metadata = n.g.rw(new TGetResultSetMetadataReq(operation));
					}
					LUc.F(metadata.h(), m);
					if (n.d >= 5) {
						LGV reader = new LZD(null, metadata.C(), operation, n, m.A, m.g, null, n.u);
						return reader;
					}
					return new LZT(null, metadata.C(), operation, n, m.A, m.g, null, n.u);
				}
				catch (System.Exception ex) {
					this.CleanupOperation(operation, n, m, ex);
					throw new Th("HiveDataContext", co.xw(ex), ex);
				}
			}
			/// <summary>
			/// Works like GetPrimaryKeys, but blank names are sent as given instead of
			/// short-circuiting to null.
			/// </summary>
			private LGV GetCrossReferences(string catalog, string schema, string table) {
				TOperationHandle operation = null;
				try {
					TGetCrossReferenceReq request = new TGetCrossReferenceReq(n.n);
					request.i(catalog);
					request.j(schema);
					request.W(table);
					Object sync = n.up();
					TGetCrossReferenceResp response;
					lock (sync) {
						response = n.g.rJ(request);
					}
					LUc.F(response.uH(), m);
					operation = response.uw();
					TGetOperationStatusReq statusRequest = new TGetOperationStatusReq(operation);
					TGetOperationStatusResp status;
					lock (sync) {
						status = n.g.rf(new TGetOperationStatusReq(operation));
					}
					LUc.F(status.P(), m);
					while (status.N() != LUN.FINISHED_STATE)
					{
						if (status.N() == LUN.CANCELED_STATE || status.N() == LUN.CLOSED_STATE || status.N() == LUN.ERROR_STATE) {
							lock (sync) {
								n.g.rH(new TCloseOperationReq(operation));
							}
							throw new Th("HiveDataContext", "Error performing operation: " + status.M());
						}
						lock (sync) {
							status = n.g.rf(statusRequest);
						}
						LUc.F(status.P(), m);
					}
					if (!operation.C()) {
						lock (sync) {
							n.g.rH(new TCloseOperationReq(operation));
						}
						return null;
					}
					TGetResultSetMetadataResp metadata;
					lock (sync) {
						metadata = n.g.rw(new TGetResultSetMetadataReq(operation));
					}
					LUc.F(metadata.h(), m);
					if (n.d >= 5) {
						LGV reader = new LZD(null, metadata.C(), operation, n, m.A, m.g, null, n.u);
						return reader;
					}
					return new LZT(null, metadata.C(), operation, n, m.A, m.g, null, n.u);
				}
				catch (System.Exception ex) {
					this.CleanupOperation(operation, n, m, ex);
					throw new Th("HiveDataContext", co.xw(ex), ex);
				}
			}
			private fDs[] GetColumns(string catalog, string schema, string table, string columnPattern) {
				TGetColumnsReq request = new TGetColumnsReq(n.n);
				request.h(catalog);
				request.N(schema);
				request.Q(table);
				request.B(columnPattern);
				LLW primaryKeys = new LLW();
				LLW foreignKeys = new LLW();
				// Key lookups run only when EnablePrimaryKeys holds and the server version string
				// compares at or above "2.1.0". This is a string comparison, not a numeric one.
				if (!(!m.q || n.dos.CompareTo("2.1.0") < 0)) {
					LGV keys = this.GetPrimaryKeys(catalog, (schema == null ? m.K : schema), table);
					if (keys != null) {
						while (keys.If())
						{
							string columnName = ((string) keys.Og(keys.j("COLUMN_NAME"), 16));
							string keyName = ((string) keys.Og(keys.j("PK_NAME"), 16));
							primaryKeys.F(columnName, keyName);
						}
						keys.Iq();
					}
					LGV references = this.GetCrossReferences(catalog, (schema == null ? m.K : schema), table);
					if (references != null) {
						while (references.If())
						{
							string columnName = ((string) references.Og(references.j("FKCOLUMN_NAME"), 16));
							string keyName = ((string) references.Og(references.j("FK_NAME"), 16));
							string targetSchema = ((string) references.Og(references.j("PKTABLE_SCHEM"), 16));
							string targetTable = ((string) references.Og(references.j("PKTABLE_NAME"), 16));
							string targetColumn = ((string) references.Og(references.j("PKCOLUMN_NAME"), 16));
							// Each reference is written as
							// [fk]=[catalog].[schema].[table].[column]. Several references on one
							// column are joined with commas under that column's key.
							string reference = co.Rg("[{0}]=[{1}].[{2}].[{3}].[{4}]", new string[]{ keyName, Y.Iv(), targetSchema, targetTable, targetColumn } );
							if (foreignKeys.ContainsKey(columnName)) {
								LsT combined = new LsT();
								combined.xI(foreignKeys.s(columnName)).xI(",").xI(reference);
								foreignKeys.Remove(columnName);
								foreignKeys.F(columnName, combined.ToString());
							}
							else {
								foreignKeys.F(columnName, reference);
							}
						}
						references.Iq();
					}
				}
				TOperationHandle operation = null;
				try {
					Object sync = n.up();
					TGetColumnsResp response;
					lock (sync) {
						response = n.g.rc(request);
					}
					LUc.F(response.y(), m);
					operation = response.B();
					TGetOperationStatusReq statusRequest = new TGetOperationStatusReq(operation);
					TGetOperationStatusResp status;
					lock (sync) {
						status = n.g.rf(new TGetOperationStatusReq(operation));
					}
					LUc.F(status.P(), m);
					while (status.N() != LUN.FINISHED_STATE)
					{
						if (status.N() == LUN.CANCELED_STATE || status.N() == LUN.CLOSED_STATE || status.N() == LUN.ERROR_STATE) {
							lock (sync) {
								n.g.rH(new TCloseOperationReq(operation));
							}
							throw new Th("HiveDataContext", "Error performing operation: " + status.M());
						}
						lock (sync) {
							status = n.g.rf(statusRequest);
						}
						LUc.F(status.P(), m);
					}
					if (!operation.C()) {
						lock (sync) {
							n.g.rH(new TCloseOperationReq(operation));
						}
						return null;
					}
					TGetResultSetMetadataResp metadata;
					lock (sync) {
						metadata = n.g.rw(new TGetResultSetMetadataReq(operation));
					}
					LUc.F(metadata.h(), m);
					LGV reader = null;
					if (n.d >= 5) {
						reader = new LZD(null, metadata.C(), operation, n, m.A, m.g, null, n.u);
					}
					else {
						reader = new LZT(null, metadata.C(), operation, n, m.A, m.g, null, n.u);
					}
					// A result without column metadata returns null.
					fDs[] resultColumns = reader.IH();
					if (resultColumns == null) {
						return null;
					}
					MIh<fDs> columns = new MIh<fDs>();
					qG mapper = LUc.GetTypeMapper(n);
					while (reader.If())
					{
						string tableCatalog = ((string) reader.Og(reader.j("TABLE_CAT"), 16));
						if (co.hG(tableCatalog)) {
							tableCatalog = Y.Iv();
						}
						string tableSchema = ((string) reader.Og(reader.j("TABLE_SCHEM"), 16));
						string tableName = ((string) reader.Og(reader.j("TABLE_NAME"), 16));
						string columnName = ((string) reader.Og(reader.j("COLUMN_NAME"), 16));
						// The server's DATA_TYPE code is translated by V before GetColumnMetadata
						// decides which size fields apply.
						int dataType = LUc.V(((int) reader.Og(reader.j("DATA_TYPE"), 11)));
						MRD typeInfo = LUc.GetColumnMetadata(reader, dataType, mapper);
						bool nullable = co.aR(((string) reader.Og(reader.j("NULLABLE"), 16)), false);
						string remarks = ((string) reader.Og(reader.j("REMARKS"), 16));
						// The ordinal defaults to the number of columns read so far and is
						// replaced by ORDINAL_POSITION - 1 when that value is an int; for example,
						// 3 becomes 2.
						int ordinal = columns.qv();
						object position = reader.Og(reader.j("ORDINAL_POSITION"), 11);
						if (position != null && position is int) {
							ordinal = ((int) position) - 1;
						}
						bool autoIncrement = co.aR(((string) reader.Og(reader.j("IS_AUTO_INCREMENT"), 16)), false);
						string foreignKey = null;
						// A column counts as a key when it appeared in the primary key rows. Its
						// foreign key text is the joined reference string built above.
						bool isKey = primaryKeys.ContainsKey(columnName);
						if (foreignKeys.ContainsKey(columnName)) {
							foreignKey = ((string) foreignKeys.s(columnName));
						}
						fIh<string, string> extra = null;
						// With SupportNativeDataType on, the server's TYPE_NAME is passed on as
						// displayDataType.
						if (m.u) {
							string typeName = ((string) reader.Og(reader.j("TYPE_NAME"), 16));
							if (!co.hG(typeName)) {
								extra = new fIh<string, string>();
								extra.s("displayDataType", typeName);
							}
						}
						fDs column = new fDs(ordinal, tableCatalog, tableSchema, tableName, tableName, columnName, columnName, dataType, typeInfo.K, typeInfo.n, typeInfo.p, autoIncrement, autoIncrement, false, nullable, false, isKey, autoIncrement, remarks, foreignKey, extra);
						columns.Add(column);
					}
					reader.Iq();
					return columns.y();
				}
				catch (System.Exception ex) {
					this.CleanupOperation(operation, n, m, ex);
					throw new Th("HiveDataContext", co.xw(ex), ex);
				}
			}
			/// <summary>
			/// Closes the session only when a client exists and the transport is open. The answer
			/// "Session does not exist!" is taken as already closed. The handle is cleared in both
			/// cases, and the transport itself is left open.
			/// </summary>
			protected internal static void X(LZL connection, LUT settings) {
				if (connection.g != null && connection.dor.rb()) {
					Object sync = connection.up();
					TCloseSessionResp response;
					lock (sync) {
						response = connection.g.pK(new TCloseSessionReq(connection.n));
					}
					TStatus status = response.j();
					if (status.E() == LUG.ERROR_STATUS && co.X(status.M(), "Session does not exist!", true)) {
						connection.n = null;
						LUc.Log(settings.a, settings.M, 2, "The session has closed already.");
						return;
					}
					LUc.F(response.j(), settings);
					connection.n = null;
				}
				LUc.Log(settings.a, settings.M, 2, "Closed Session.");
			}
			/// <summary>
			/// Chooses which of COLUMN_SIZE and DECIMAL_DIGITS reach the mapper, based on the code
			/// from V. For example, DATA_TYPE 12 maps to 16, giving mapper.i(16, size, null, null);
			/// code 7 passes size third and digits fourth, and code 6 passes size second and digits
			/// fourth.
			/// </summary>
			private static MRD GetColumnMetadata(LGV reader, int dataType, qG mapper) {
				Object size = reader.Og(reader.j("COLUMN_SIZE"), 11);
				Object digits = reader.Og(reader.j("DECIMAL_DIGITS"), 11);
				MRD result = null;
				int type = dataType;
				switch(type) {
				case 2:
				case 8:
				case 10:
				case 11:
				case 12:
				case 15:
				result = mapper.i(dataType, null, size, null);
				break;
				case 7:
				result = mapper.i(dataType, null, size, digits);
				break;
				case 6:
				result = mapper.i(dataType, size, null, digits);
				break;
				case 1:
				case 16:
				result = mapper.i(dataType, size, null, null);
				break;
				case 3:
				case 5:
				result = mapper.i(dataType, null, null, null);
				break;
				default:
				result = mapper.i(dataType, null, null, null);
				break;
				}
				MRD metadata = result;
				return metadata;
			}
			/// <summary>
			/// Writes "[Connection: name]\tmessage" through the given logger, and does nothing when
			/// the logger is null.
			/// </summary>
			private static void Log(string connection, Tc logger, int category, string message) {
				if (logger != null) {
					Tc target = logger;
					int level = category;
					EY source = EY.n.W("Hive");
					string format = "[Connection: {0}]\t{1}";
					string[] args = new string[]{ connection, message } ;
					target.f(level, source, format, args);
				}
			}
			private static LUU ToProtocolVersion(int value) {
				LUU version = (LUU) value;
				return version;
			}
			/// <summary>
			/// Example: server "h", UseSSL off, port 10001 and HTTPPath "/cliservice". The scheme
			/// is prefixed, no port is found so ":10001" goes after h, a slash is appended, and
			/// "cliservice" follows.
			/// </summary>
			private static string BuildHttpUrl(LUT settings) {
				string server = settings.m;
				if (!server.StartsWith("http:") && !server.StartsWith("https:")) {
					if (settings.v) {
						server = "https://" + server;
					}
					else {
						server = "http://" + server;
					}
				}
				string url = "";
				int hostStart = server.IndexOf("://") + 3;
				// A colon after the scheme means a port is already given, so the text is used as
				// it is. Otherwise the port is inserted before the first path slash, or at the end
				// when there is none.
				if (server.IndexOf(':', hostStart) > 0) {
					url = server;
				}
				else {
					int pathStart = server.IndexOf("/", hostStart);
					if (pathStart == -1) {
						pathStart = server.Length;
					}
					object[] parts = new object[]{ LsL.N(server, 0, pathStart), ":", settings.F, LsL.N(server, pathStart) } ;
					url = String.Concat(parts);
				}
				if (!url.EndsWith("/")) {
					url += "/";
				}
				// The leading slash is removed from settings.f itself, so the stored path stays
				// changed for later calls.
				if (settings.f.StartsWith("/")) {
					settings.f = settings.f.Substring(1);
				}
				url += settings.f;
				string result = url;
				return result;
			}
			/// <summary>
			/// Every response status is checked here. A non-success status whose message contains
			/// "Invalid SessionHandle" raises EZ, the type ng reconnects on. Anything else is
			/// logged and raised as Th.
			/// </summary>
			protected internal static void F(TStatus status, LUT settings) {
				if (status.E() != LUG.SUCCESS_STATUS) {
					string message = status.M();
					if (message.Contains("Invalid SessionHandle")) {
						throw new EZ(message);
					}
					LUc.Log(settings.a, settings.M, 2, "Error: " + status.ToString());
					throw new Th("HiveDataContext", status.M());
				}
			}
			private static void EnsureConnection(LZL connection) {
				if (connection == null) {
					throw new Th("HiveDataContext", "The connection object doesn't exist.");
				}
				if (connection.dor == null) {
					throw new Th("HiveDataContext", "The transport doesn't exist. ");
				}
			}
			private static void LogMessage(kI context, int category, string message) {
				Tc logger = context.IA();
				if (logger != null) {
					logger.f(category, EY.n.W("CoreException"), message, new Object[]{});
				}
			}
			/// <summary>
			/// connection.u must be a WG, or the cast throws InvalidCastException.
			/// </summary>
			private static qG GetTypeMapper(LZL connection) {
				WG metadata = (WG) connection.u;
				qG mapper = metadata.cc();
				qG result = mapper;
				return result;
			}
			protected internal virtual void k(LZL connection, LUT settings) {
				// A transport is built only when connection.P() is false, and a null transport
				// after that step is an error.
				if (!connection.P()) {
					try {
						connection.dor = this.E(settings);
					}
					catch (System.Exception ex) {
						System.Exception error = ex;
						throw new Th("HiveDataContext", error.Message, error);
					}
				}
				if (connection.dor == null) {
					throw new Th("HiveDataContext", "The transport could not be created.");
				}
				try {
					// Opens the transport if needed, builds a fresh client over it and copies
					// settings.dit into d before the open request, so the readers' version choice
					// matches the session.
					if (!connection.dor.rb()) {
						connection.dor.rx();
					}
					connection.g = new LUR.MI(new LRk(connection.dor, true, true), Y);
					connection.d = settings.dit;
					TOpenSessionReq request = new TOpenSessionReq(LUc.ToProtocolVersion(connection.d));
					string proxyUser = Y.II("ImpersonationProxyUser");
					if (!co.hG(proxyUser) && co.X("SparkSQL", "hive", true)) {
						request.a(new System.Collections.Generic.Dictionary<string, string>());
						request.Q().Add("hive.server2.proxy.user", proxyUser);
					}
					Object sync = connection.up();
					TOpenSessionResp response;
					lock (sync) {
						response = connection.g.pt(request);
					}
					LUc.F(response.W(), settings);
					connection.n = response.C();
					LUc.Log(settings.a, settings.M, 2, "Opened Session.");
				}
				catch (Lqf) {
					throw new Th("CoreException", "Protocol handshake failed, make sure the AuthScheme and TransportMode have been configured.");
				}
				catch (System.Exception ex) {
					System.Exception error = ex;
					throw new Th("HiveDataContext", error.Message, error);
				}
			}
			private bool DetectServer(LZL connection, LUT settings) {
				bool changed = false;
				try {
					Object sync = connection.up();
					TGetInfoResp nameInfo;
					lock (sync) {
						nameInfo = connection.g.pz(new TGetInfoReq(connection.n, LUW.CLI_DBMS_NAME));
					}
					LUc.F(nameInfo.G(), settings);
					string serverName = nameInfo.i().C();
					// A server name containing "spark" (case-insensitive) sets dot to 1, and any
					// other name sets it to 0.
					if (serverName.ToLower().Contains("spark")) {
						connection.dot = 1;
						LUc.Log(settings.a, settings.M, 2, "Server Type: Spark (" + serverName + ")");
					}
					else {
						connection.dot = 0;
						LUc.Log(settings.a, settings.M, 2, "Server Type: Hive (" + serverName + ")");
					}
					TGetInfoResp versionInfo;
					lock (sync) {
						versionInfo = connection.g.pz(new TGetInfoReq(connection.n, LUW.CLI_DBMS_VER));
					}
					LUc.F(versionInfo.G(), settings);
					connection.dos = versionInfo.i().C();
					LUc.Log(settings.a, settings.M, 2, "Server Version: " + connection.dos);
					// A version is picked only when ProtocolVersion was left at 1, which makes dit
					// 0. Prefix "0.11" gives 1, "0.12" gives 2, and a version comparing at or
					// above "0.13", such as "3.1.2", gives 6. Returning true makes Oe reopen the
					// session.
					if (settings.dit == 0) {
						if (connection.dos.StartsWith("0.11")) {
							settings.dit = 1;
							changed = true;
						}
						else if (connection.dos.StartsWith("0.12")) {
							settings.dit = 2;
							changed = true;
						}
						else if (connection.dos.CompareTo("0.13") >= 0) {
							settings.dit = 6;
							changed = true;
						}
					}
					Y.Op("_serverversion", connection.dos);
					// Versions below "0.14" force insert-select syntax; for example, "0.13.1" sets
					// S to true regardless of the setting.
					if (connection.dos.CompareTo("0.14") < 0) {
						settings.S = true;
					}
				}
				catch (System.Exception ex) {
					throw new Th("HiveDataContext", co.xw(ex), ex);
				}
				return changed;
			}
			/// <summary>
			/// Substitutes the parameters into the SQL text with LUI.T and reparses it. With no
			/// parameters, the statement is returned unchanged.
			/// </summary>
			private MWW ApplyParameters(MWW statement, fMf parameters) {
				if (parameters != null && parameters.o() > 0) {
					string sql = statement.M();
					sql = LUI.T(sql, parameters);
					statement = MWW.G(sql);
				}
				MWW result = statement;
				return result;
			}
			private hZ ExecuteParsedQuery(LZL connection, LUT settings, MWW statement, fMf parameters, LUb builder) {
				// ORDER BY references are rewritten only when neither b nor diw is set. The query
				// is then re-rendered by a, its parameters are substituted, and it runs
				// asynchronously through N, whose reader keeps the builder context.
				if (!(LUc.b || LUc.diw)) {
					LUc.ColumnAliasRewriter rewriter = new LUc.ColumnAliasRewriter();
					rewriter.Yz(statement);
				}
				statement = LUc.a(statement, builder);
				statement = this.ApplyParameters(statement, parameters);
				hZ result = this.N(connection, statement, settings, builder.y());
				return result;
			}
			/// <summary>
			/// Rewrites select fields before re-rendering: count_distinct(x) becomes count(distinct
			/// x), and functions accepted by MXk.WV are rebuilt with their flag set. The builder
			/// then renders the source, the fields, and the qu and Hl parts, and the text is parsed
			/// back into a statement.
			/// </summary>
			protected internal static MWW a(MWW statement, MRY builder) {
				MWG query = statement.i();
				MRP<MRR> fields = query.qr();
				for (int index = 0; index < fields.o(); index++)
				{
					MRR field = fields.Q(index);
					if (field is MqI) {
						if (co.aH("count_distinct", field.k())) {
							MqI distinct = new MqI("distinct", ((MqI) field).X());
							MRP<MRV> arguments = new MRP<MRV>();
							arguments.Add(distinct);
							MqI count = new MqI("count", arguments);
							fields.j(index, count);
						}
						else if (MXk.WV(field.k())) {
							MqI function = new MqI(field.k(), field.T(), ((MqI) field).X(), true, null);
							fields.j(index, function);
						}
					}
				}
				builder.i(query);
				builder.rY(fields);
				builder.P(query.qu());
				builder.X(query.Hl());
				MWW result = MWW.a(builder.k(), null);
				return result;
			}
			/// <summary>
			/// Synchronous execution, with no status polling and no timeout.
			/// </summary>
			protected internal hZ s(LZL connection, LUT settings, string sql) {
				hZ result = this.y(connection, settings, sql, false);
				return result;
			}
			/// <summary>
			/// Runs SQL and returns a reader, or an empty result when there is none. In async mode
			/// the status is polled until FINISHED and fails on CANCELED, CLOSED or ERROR, or once
			/// the deadline passes.
			/// </summary>
			protected internal hZ y(LZL connection, LUT settings, string sql, bool isAsync) {
				TOperationHandle operation = null;
				lock (connection) {
					Object sync = connection.up();
					try {
						LUc.Log(settings.a, settings.M, 2, "Executing Query: " + sql);
						TExecuteStatementResp response;
						if (isAsync) {
							long deadline = 0;
							long start = LLE.G();
							// settings.E is in milliseconds (AsyncQueryTimeout × 1000), and 0
							// means no deadline. With the default 300 s, a query still running
							// 300000 ms after start is closed and fails.
							if (settings.E > 0) {
								deadline = start + settings.E;
							}
							TExecuteStatementReq request = new TExecuteStatementReq(connection.n, sql);
							request.i(true);
							lock (sync) {
								response = connection.g.rm(request);
							}
							LUc.F(response.G(), settings);
							operation = response.i();
							TGetOperationStatusReq statusRequest = new TGetOperationStatusReq(operation);
							TGetOperationStatusResp status;
							lock (sync) {
								status = connection.g.rf(new TGetOperationStatusReq(operation));
							}
							LUc.F(status.P(), settings);
							while (status.N() != LUN.FINISHED_STATE)
							{
								if (status.N() == LUN.CANCELED_STATE || status.N() == LUN.CLOSED_STATE || status.N() == LUN.ERROR_STATE) {
									lock (sync) {
										connection.g.rH(new TCloseOperationReq(operation));
									}
									// operation is cleared after closing, so the catch below does
									// not cancel and close it a second time.
									operation = null;
									throw new Th("HiveDataContext", "Error performing operation: " + status.M());
								}
								if (deadline > 0 && LLE.G() > deadline) {
									lock (sync) {
										connection.g.rH(new TCloseOperationReq(operation));
									}
									operation = null;
									throw new Th("HiveDataContext", "Performing operation timeout");
								}
								lock (sync) {
									status = connection.g.rf(statusRequest);
								}
								LUc.F(status.P(), settings);
							}
						}
						else {
							lock (sync) {
								response = connection.g.rm(new TExecuteStatementReq(connection.n, sql));
							}
							LUc.F(response.G(), settings);
							operation = response.i();
						}
						// With no result set, the operation is closed and an empty reader is
						// returned.
						if (!operation.C()) {
							lock (sync) {
								connection.g.rH(new TCloseOperationReq(operation));
							}
							LUc.Log(settings.a, settings.M, 2, "Executed Query (Empty ResultSet): " + sql);
							return new MPN(connection.u, null).y().B();
						}
						TGetResultSetMetadataResp metadata;
						lock (sync) {
							metadata = connection.g.rw(new TGetResultSetMetadataReq(operation));
						}
						LUc.F(metadata.h(), settings);
						LUc.Log(settings.a, settings.M, 2, "Executed Query: " + sql);
						// Readers take their page size m.A, queue size m.g and metadata n.u from
						// this instance, not from the settings argument.
						if (connection.d >= 5) {
							return new LZD(null, metadata.C(), operation, connection, m.A, m.g, null, n.u);
						}
						return new LZT(null, metadata.C(), operation, connection, m.A, m.g, null, n.u);
					}
					catch (System.Exception ex) {
						this.CleanupOperation(operation, connection, settings, ex);
						throw new Th("HiveDataContext", co.xw(ex), ex);
					}
				}
			}
			/// <summary>
			/// Uses the same polling as the async branch of y, but always runs async and takes its
			/// deadline from m.E. The reader carries the statement and builder context, and an
			/// empty result gets an empty column list from GetTableColumns(..., null).
			/// </summary>
			protected internal hZ N(LZL connection, MWW statement, LUT settings, LZs context) {
				TOperationHandle operation = null;
				lock (connection) {
					Object sync = connection.up();
					try {
						LUc.Log(settings.a, settings.M, 2, "Executing Query: " + statement.M());
						long deadline = 0;
						long start = LLE.G();
						if (m.E > 0) {
							deadline = start + m.E;
						}
						TExecuteStatementReq request = new TExecuteStatementReq(connection.n, statement.M());
						request.i(true);
						TExecuteStatementResp response;
						lock (sync) {
							response = connection.g.rm(request);
						}
						LUc.F(response.G(), settings);
						operation = response.i();
						TGetOperationStatusReq statusRequest = new TGetOperationStatusReq(operation);
						TGetOperationStatusResp status;
						lock (sync) {
							status = connection.g.rf(new TGetOperationStatusReq(operation));
						}
						LUc.F(status.P(), settings);
						while (status.N() != LUN.FINISHED_STATE)
						{
							if (status.N() == LUN.CANCELED_STATE || status.N() == LUN.CLOSED_STATE || status.N() == LUN.ERROR_STATE) {
								lock (sync) {
									connection.g.rH(new TCloseOperationReq(operation));
								}
								operation = null;
								throw new Th("HiveDataContext", "Error performing operation: " + status.M());
							}
							if (deadline > 0 && LLE.G() > deadline) {
								lock (sync) {
									connection.g.rH(new TCloseOperationReq(operation));
								}
								operation = null;
								throw new Th("HiveDataContext", "Performing operation timeout");
							}
							lock (sync) {
								status = connection.g.rf(statusRequest);
							}
							LUc.F(status.P(), settings);
						}
						if (!operation.C()) {
							lock (sync) {
								connection.g.rH(new TCloseOperationReq(operation));
							}
							LUc.Log(settings.a, settings.M, 2, "Executed Query (Empty ResultSet):" + statement.M());
							return new MPN(connection.u, null).a(this.GetTableColumns(connection.u, null), new LLP<LLh>()).B();
						}
						TGetResultSetMetadataResp metadata;
						lock (sync) {
							metadata = connection.g.rw(new TGetResultSetMetadataReq(operation));
						}
						LUc.F(metadata.h(), settings);
						LUc.Log(settings.a, settings.M, 2, "Executed Query: " + statement.M());
						if (connection.d >= 5) {
							return new LZD(statement, metadata.C(), operation, connection, settings.A, m.g, context, connection.u);
						}
						return new LZT(statement, metadata.C(), operation, connection, settings.A, m.g, context, connection.u);
					}
					catch (System.Exception ex) {
						this.CleanupOperation(operation, connection, settings, ex);
						throw new Th("HiveDataContext", co.xw(ex), ex);
					}
				}
			}
			private void LoadSettings() {
				// TransportMode is upper-cased so that E can compare it with "HTTP" exactly.
				m.j = co.aE(Y.II("TransportMode"), "BINARY").ToUpper();
				m.m = co.aE(Y.II("server"), "localhost");
				m.F = co.N(Y.II("port"), 10000);
				m.f = co.aE(Y.II("HTTPPath"), "cliservice");
				m.Q = Y.II("user");
				m.R = Y.II("password");
				m.K = Y.II("database");
				m.a = Y.II("_userconnection");
				m.A = co.N(Y.II("PageSize"), 10000);
				m.v = co.aR(Y.II("UseSSL"), false);
				m.P = co.aR(Y.II("QueryPassthrough"), false);
				m.S = co.aR(Y.II("UseInsertSelectSyntax"), false);
				m.l = Y.II("FailoverHosts");
				m.B = co.aE(Y.II("AuthScheme"), "PLAIN");
				// ProtocolVersion is stored zero-based: the default 1 becomes dit 0, which lets
				// DetectServer choose a version.
				m.dit = co.N(Y.II("ProtocolVersion"), 1) - 1;
				// Unless AuthScheme is NOSASL, a connection with neither user nor password uses
				// "anonymous" for both. That also satisfies the user and password check in E.
				if (!co.aH(m.B, "NOSASL") && (co.hG(m.Q) && co.hG(m.R))) {
					m.Q = "anonymous";
					m.R = "anonymous";
				}
				m.g = co.N(Y.II("ResultQueueSize"), 5);
				m.n = Y.II("Logfile");
				// The context logger becomes the log target only when no Logfile is set.
				if (co.hG(m.n)) {
					m.M = Y.IA();
				}
				m.V = co.aE(Y.II("DescribeCommand"), "DESCRIBE");
				m.X = co.aR(Y.II("DetectView"), true);
				m.q = co.aR(Y.II("EnablePrimaryKeys"), true);
				// MaxSQLLength is the buffer length past which BatchWriter starts a new chunk.
				// AsyncQueryTimeout is converted from seconds to milliseconds.
				m.r = co.N(Y.II("MaxSQLLength"), 4194304);
				m.E = co.N(Y.II("AsyncQueryTimeout"), 300) * 1000;
				m.u = co.aR(Y.II("SupportNativeDataType"), false);
				m.diu = co.aR(Y.II("UseSSH"), false);
				m.div = Y.II("SSHAuthMode");
				m.W = Y.II("SSHUser");
				m.U = Y.II("SSHPassword");
				m.O = Y.II("SSHServer");
				m.H = Y.II("SSHPort");
				m.t = Y.II("SSHServerFingerPrint");
				m.e = Y.II("SSHClientCert");
				m.p = Y.II("SSHClientCertType");
				m.x = Y.II("SSHClientCertSubject");
				m.i = Y.II("SSHClientCertPassword");
			}
			protected internal LqP E(LUT settings) {
				LqP transport = null;
				string mode = settings.j;
				string authScheme = settings.B;
				// In HTTP mode, the credentials and auth scheme go into the HTTP options and the
				// URL comes from BuildHttpUrl; no SASL wrapping is applied.
				if (mode.Equals("HTTP")) {
					LMb options = new LMb(new fZN("thrift"), true);
					options.JJ("authscheme", settings.B);
					options.JJ("user", settings.Q);
					options.JJ("password", settings.R);
					options.JJ("usehttpkeepalive", "true");
					if (Y is Gc) {
						options.JJ("connectionpoolkey", ((Gc) Y).y());
					}
					Ns.L(options, Y);
					transport = new LZa(LUc.BuildHttpUrl(settings), options, Y);
				}
				else {
					LqP socket = null;
					// Otherwise a socket is chosen in this order: SSH tunnel, SSL, plain. The
					// socket is then wrapped according to the auth scheme below.
					if (settings.diu) {
						LMb options = new LMb(new fZN("thrift"), true);
						Ns.L(options, Y);
						options.Jf("SSHAuthMode", settings.div);
						options.Jf("SSHUser", settings.W);
						options.Jf("SSHPassword", settings.U);
						options.Jf("SSHServer", settings.O);
						options.Jf("SSHPort", settings.H);
						options.Jf("SSHServerFingerPrint", settings.t);
						options.Jf("SSHClientCert", settings.e);
						options.Jf("SSHClientCertType", settings.p);
						options.Jf("SSHClientCertSubject", settings.x);
						options.Jf("SSHClientCertPassword", settings.i);
						options.Jf("UseSSL", co.hV(settings.v));
						options.Jf("SSLClientCert", Y.II("SSLClientCert"));
						options.Jf("SSLClientCertSubject", Y.II("SSLClientCertSubject"));
						options.Jf("SSLClientCertPassword", Y.II("SSLClientCertPassword"));
						options.Jf("SSLClientCertType", Y.II("SSLClientCertType"));
						socket = new LZP(settings.m, settings.F, options, Y.IA());
						if (Y is fG) {
							((LZP) socket).B((fG) Y);
						}
					}
					else if (settings.v) {
						LZN ssl = new LZN(settings.m, settings.F);
						ssl.G(Y);
						LMb options = new LMb(new fZN("thrift"), true);
						Ns.L(options, Y);
						socket = new LZo(settings.m, settings.F, options, Y.IA(), ssl);
						if (Y is fG) {
							((LZo) socket).G((fG) Y);
						}
					}
					else {
						LMb options = new LMb(new fZN("thrift"), true);
						Ns.L(options, Y);
						socket = new LZb(settings.m, settings.F, options);
						if (Y is fG) {
							((LZb) socket).D((fG) Y);
						}
					}
					// NOSASL uses the bare socket, and PLAIN and LDAP need both user and password.
					// KERBEROS uses saslQop, with "auth" as the default. Any other scheme leaves
					// the transport null, which k reports as "could not be created".
					if (LsL.i(authScheme, "NOSASL") == 0) {
						transport = socket;
					}
					else if (LsL.i(authScheme, "PLAIN") == 0 || LsL.i(authScheme, "LDAP") == 0) {
						if (co.hG(settings.Q) || co.hG(settings.R)) {
							throw new Th("CoreException", "The User/Password is required with PLAIN/LDAP authentication method.");
						}
						transport = new LZE(socket, new LGk(settings.Q, settings.R));
					}
					else if (LsL.i(authScheme, "KERBEROS") == 0) {
						string qop = co.aE(Y.II("saslQop"), "auth");
						LGI sasl = new LGI(Y);
						sasl.rp(true);
						transport = new LZE(socket, sasl);
						((LZE) transport).P(qop);
					}
				}
				return transport;
			}
			/// <summary>
			/// Lists the child nodes under "/" + namespace and returns their addresses as
			/// "host:port," entries. The client is disposed in every case, and a TimeoutException
			/// is turned into a plain Exception.
			/// </summary>
			private string DiscoverZooKeeperHosts(string connectString, string zooKeeperNamespace, int timeout) {
				LWG client = null;
				System.Text.StringBuilder hosts = new System.Text.StringBuilder();
				try {
					LUD watcher = new LUD();
					client = new LWG(connectString, new System.TimeSpan(0, 0, 0, 0, timeout), watcher, new LUM(Y.IA()));
					watcher.i(new System.TimeSpan(0, 0, 0, 0, timeout));
					System.Collections.Generic.IEnumerable<string> children = client.fl("/" + zooKeeperNamespace, false);
					System.Collections.Generic.IEnumerator<string> enumerator = children.GetEnumerator();
					while (enumerator.MoveNext())
					{
						string node = enumerator.Current;
						System.Text.StringBuilder address = new System.Text.StringBuilder();
						LUc.LogMessage(Y, 3, "ZooKeeper Hive Server: " + node);
						// A node name such as "a=b;serverUri=h:10000" yields "h:10000". A name
						// without a usable serverUri makes the node's data be read and parsed
						// instead.
						string[] entries = node.Split(new char[]{ ';' } );
						for (int index = 0; index < entries.Length; index++)
						{
							string entry = entries[index];
							string[] pair = entry.Split(new char[]{ '=' } );
							if (pair != null && pair.Length == 2 && co.aH("serverUri", pair[0])) {
								string uri = pair[1];
								string[] hostPort = uri.Split(new char[]{ ':' } );
								if (hostPort != null && hostPort.Length == 2) {
									if (hostPort.Length == 2) {
										address.Append(hostPort[0]).Append(":").Append(hostPort[1]);
									}
								}
							}
						}
						if (address.Length == 0) {
							LNU stat = client.fH("/" + zooKeeperNamespace + "/" + node, true);
							if (stat != null) {
								byte[] data = client.eS("/" + zooKeeperNamespace + "/" + node, null, null);
								LUc.LogMessage(Y, 3, "ZooKeeper Hive Data: " + co.xt(data));
								string details = this.ParseZooKeeperData(co.xt(data));
								if (!co.hG(details)) {
									hosts.Append(details).Append(",");
									LUc.LogMessage(Y, 1, "ZooKeeper Hive Connection String Details: " + details);
								}
							}
						}
						else {
							hosts.Append(address).Append(",");
						}
					}
				}
				catch (System.TimeoutException) {
					throw new System.Exception("Timeout: Failed to connect to ZooKeeper.");
				}
				finally {
					if (client != null) {
						client.Dispose();
					}
				}
				string result = hosts.ToString();
				return result;
			}
			/// <summary>
			/// The whole text is lower-cased first. For example,
			/// "hive.server2.thrift.bind.host=H;hive.server2.thrift.port=10000" gives "h:10000".
			/// Null is returned unless both keys are present.
			/// </summary>
			private string ParseZooKeeperData(string data) {
				string host = null;
				string port = null;
				string lowered = data.ToLower();
				string[] entries = lowered.Split(new char[]{ ';' } );
				for (int index = 0; index < entries.Length; index++)
				{
					string entry = entries[index];
					string key = "";
					string value = "";
					string[] pair = LsL.B(entry, "=");
					if (pair != null && pair.Length == 2) {
						key = pair[0].ToLower();
						value = pair[1];
					}
					else {
						continue;
					}
					if (key.Equals("hive.server2.thrift.bind.host")) {
						host = value;
					}
					else if (key.Equals("hive.server2.thrift.port")) {
						port = value;
					}
				}
				string result;
				if (!co.hG(host) && !co.hG(port)) {
					result = host + ":" + port;
				}
				else {
					result = null;
				}
				return result;
			}
			/// <summary>
			/// Example: m.m "a", m.F 10000, failover "b:1,c:2" and includeCurrent true write server
			/// "a,b,c" and port "10000,1,2" to the context. m.m and m.F are then re-read from it.
			/// Entries not made of exactly host and port are skipped.
			/// </summary>
			private void ApplyFailoverHosts(string failoverHosts, bool includeCurrent) {
				if (!co.hG(failoverHosts)) {
					LsT servers = new LsT();
					LsT ports = new LsT();
					string[] hosts = co.EB(failoverHosts, true, ",");
					if (hosts.Length > 0 && includeCurrent) {
						servers.xI(m.m).xI(",");
						ports.xI(m.F).xI(",");
					}
					for (int index = 0; index < hosts.Length; index++)
					{
						string[] hostPort = co.EB(hosts[index], true, ":");
						if (hostPort.Length == 2) {
							servers.xI(hostPort[0]);
							ports.xI(hostPort[1]);
							if (index + 1 < hosts.Length) {
								servers.xI(",");
								ports.xI(",");
							}
						}
					}
					Y.Op("server", servers.ToString());
					Y.Op("port", ports.ToString());
					m.m = Y.II("server");
					m.F = co.N(Y.II("port"), 10000);
				}
			}
			/// <summary>
			/// Flattens every column of every entry that metadata.Iw(table) returns. With a non-WG
			/// source or a null table it returns an empty array.
			/// </summary>
			private fDs[] GetTableColumns(kR source, MRL table) {
				fDs[] columns = new fDs[0];
				WG metadata = null;
				if (source is WG) {
					metadata = (WG) source;
				}
				if (metadata == null || table == null) {
					return columns;
				}
				fIh<string, GX> tables = metadata.Iw(table);
				LLk keys = tables.X();
				MIh<fDs> list = new MIh<fDs>();
				while (keys.AJ())
				{
					GX entry = tables.E(((string) keys.An()));
					for (int index = 0; index < entry.M(); index++)
					{
						list.Add(entry.y(index));
					}
				}
				columns = new fDs[list.qv()];
				for (int index = 0; index < columns.Length; index++)
				{
					columns[index] = list.Jx(index);
				}
				return columns;
			}
			/// <summary>
			/// Builds a single-row insert: the header from AppendInsertHeader, then the values
			/// ordered to the table's columns by V. The values are written as "(values)", or as "(
			/// SELECT STACK (1, values)) AS T" when insert-select syntax is on.
			/// </summary>
			private string BuildInsertSql(MWW statement, fMf parameters) {
				LsT sql = new LsT();
				LUc.AppendInsertHeader(statement, m, sql, n);
				MXY table = statement.a().qp();
				fDs[] columns = Ns.E(Y, table.B(), table.L(), table.N());
				if (parameters != null) {
					Ns.Q(statement, parameters, n.u.Iz());
				}
				LUb builder = new LUb(n);
				MRP<MRR> values = LUc.V(parameters, columns, statement.Xa());
				string valueList = builder.F(values);
				if (m.S) {
					sql.xI("( SELECT STACK (").xI("1").xI(", ").xI(valueList.ToString()).xI(")) AS T");
				}
				else {
					sql.xI("(").xI(valueList).xI(")");
				}
				string result = sql.ToString();
				return result;
			}
			/// <summary>
			/// Appends one row. The values are bare inside STACK (S), bare for upload-file lines
			/// (rawRows), and parenthesised otherwise.
			/// </summary>
			private static void AppendValues(MWW statement, fDs[] columns, LUb builder, fMf parameters, LsT sql, LUT settings, bool rawRows, fMa format) {
				if (parameters != null) {
					Ns.Q(statement, parameters, format);
				}
				MRP<MRR> values = LUc.V(parameters, columns, statement.Xa());
				if (settings.S) {
					builder.qc(values, sql);
				}
				else {
					if (!rawRows) {
						sql.xI("(");
						builder.qc(values, sql);
						sql.xI(")");
					}
					else {
						builder.qc(values, sql);
					}
				}
			}
			/// <summary>
			/// Appends the statement's condition as " (cond) " after binding the parameters; AddRow
			/// joins consecutive rows with " OR ".
			/// </summary>
			private static void AppendDeleteCondition(MWW statement, LUb builder, fMf parameters, LsT sql, fMa format) {
				if (parameters != null) {
					Ns.Q(statement, parameters, format);
				}
				sql.xI(" (");
				sql.xI(builder.rO(statement.Xq().qu()));
				sql.xI(") ");
			}
			/// <summary>
			/// Renders the insert prefix for the target table and follows it with "SELECT T.* FROM
			/// " for insert-select syntax, or "VALUES " otherwise.
			/// </summary>
			private static void AppendInsertHeader(MWW statement, LUT settings, LsT sql, LZL connection) {
				LUb builder = new LUb(connection);
				MVJ options = LUb.P.h();
				options.T(true);
				builder.rv(options);
				MRL table = statement.a();
				builder.i(new MqW(null));
				builder.rA(table.qp());
				sql.xI(builder.k());
				if (settings.S) {
					sql.xI("SELECT T.* FROM ");
				}
				else {
					sql.xI("VALUES ");
				}
			}
			/// <summary>
			/// Renders the delete prefix for the target table followed by " WHERE ", so the
			/// OR-joined row conditions can be appended directly.
			/// </summary>
			private static void AppendDeleteHeader(MWW statement, LsT sql, LZL connection) {
				LUb builder = new LUb(connection);
				MRL table = statement.a();
				builder.i(new Mqc(null));
				builder.rA(table.qp());
				sql.xI(builder.k());
				sql.xI(" WHERE ");
			}
			protected internal static MRP<MRR> V(fMf parameters, fDs[] columns, MqW insert) {
				MRP<MRR> values = new MRP<MRR>();
				fIh<string, MRR> byName = new fIh<string, MRR>();
				MRP<MRR> fields = insert.qr();
				// Without an explicit field list, parameters are matched to columns by position
				// when their count equals the column count. Otherwise the insert's value rows are
				// matched by position.
				if (fields.o() == 0) {
					if (parameters != null && parameters.o() == columns.Length) {
						for (int index = 0; index < columns.Length; index++)
						{
							fMM parameter = parameters.Q(index);
							fDs column = columns[index];
							byName.s(column.Q().ToLower(), new MqV(column.Q(), new MXX(new MXW(parameter.C(), parameter.P(), null))));
						}
					}
					else {
						if (insert.Q().o() > 0) {
							MRP<MRV[]> rows = insert.Q();
							for (int row = 0; row < rows.o(); row++)
							{
								MRV[] rowValues = rows.Q(row);
								for (int index = 0; index < columns.Length; index++)
								{
									byName.s(columns[index].Q().ToLower(), new MqV(columns[index].Q(), rowValues[index]));
								}
							}
						}
					}
				}
				else {
					// With a field list, names are lower-cased. A field for which He() holds is
					// replaced by a column holding HI().HO().
					for (int index = 0; index < fields.o(); index++)
					{
						MRR field = fields.Q(index);
						string name = field.k().ToLower();
						if (field.He()) {
							byName.s(name, new MqV(name, new MXX(field.HI().HO())));
						}
						else {
							byName.s(name, field);
						}
					}
				}
				// The output follows table column order, and unmatched columns get a DEFAULT NULL
				// literal. For example, columns (id, name, age) with fields (name) give NULL,
				// name, NULL.
				for (int index = 0; index < columns.Length; index++)
				{
					string name = columns[index].Q().ToLower();
					if (byName.ContainsKey(name)) {
						values.Add(byName.E(name));
					}
					else {
						values.Add(new MqV(columns[index].Q(), new MXX(new MXW(MXN.DEFAULT, "NULL"))));
					}
				}
				MRP<MRR> result = values;
				return result;
			}
			private static Vc CreateNativeQueryCommand(kI context, fME request) {
				if (request.R() != null && request.R().i() != null) {
					MWG query = request.R().i();
					if (query.qp() != null && query.qp().rO()) {
						MXY table = query.qp();
						if (co.aH("NativeQuery", table.N())) {
							// Only the shape SELECT * FROM NativeQuery(...) with no other clauses
							// is allowed; anything else throws.
							if (!(query.qr().o() == 1 && (query.qr().Q(0) is MXJ) && query.qu() == null && (query.Hl() == null || query.Hl().o() == 0) && (query.Hq() == null || query.Hq().o() == 0) && (query.Hw() == null || query.Hw().o() == 0) && query.k() == null && query.a() == null)) {
								throw ZU.N("NativeQuery", "The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.", new Object[]{});
							}
							MWW statement;
							// An MXa argument supplies the text directly. Any other argument is
							// evaluated to a string with HO().j("") and parsed.
							if ((table.D().F().Q(0) is MXa)) {
								statement = new MWW(((MXa) table.D().F().Q(0)).E());
							}
							else {
								string sql = table.D().F().Q(0).HO().j("");
								statement = MWW.G(sql);
							}
							// The new request keeps the original request's other values, and
							// Ib(true) is set on the resulting command.
							fME nativeRequest = new fME(statement, request.i(), request.y(), request.N());
							Vb command = new Vb(context, nativeRequest);
							command.Ib(true);
							return command;
						}
					}
				}
				return null;
			}
			private void CleanupOperation(TOperationHandle operation, LZL connection, LUT settings, System.Exception error) {
				// With an operation, it is cancelled and then closed, and errors from either call
				// are ignored.
				if (operation != null) {
					Object sync = connection.up();
					try {
						lock (sync) {
							connection.g.rq(new TCancelOperationReq(operation));
						}
					}
					catch (System.Exception) {
					}
					try {
						lock (sync) {
							connection.g.rH(new TCloseOperationReq(operation));
						}
					}
					catch (System.Exception) {
					}
				}
				else if (error is LqU) {
					try {
						LUc.X(connection, settings);
					}
					catch (System.Exception) {
					}
					connection.dor.rA();
					this.k(connection, settings);
				}
			}
			/// <summary>
			/// Reads and discards every row, then closes the reader. It is used for "set" and "use"
			/// statements whose results are not needed.
			/// </summary>
			private void DrainResults(hZ reader) {
				try {
					bool more;
					do 
					{
						more = reader.If();
					}					while (more);
				}
				finally {
					if (reader != null) {
						reader.Iq();
					}
				}
			}
			/// <summary>
			/// Translates a server type code into the code that GetColumnMetadata and the mapper
			/// use. For example, -5 gives 12 and 2005 gives 16, and any unlisted code gives -99.
			/// </summary>
			public static int V(int sqlType) {
				int result;
				switch (sqlType) {
				case -3:
				case -2:
				result = 1;
				break;
				case 2004:
				result = 1;
				break;
				case -7:
				case 16:
				result = 3;
				break;
				case 91:
				result = 5;
				break;
				case 93:
				result = 6;
				break;
				case 2:
				case 3:
				result = 7;
				break;
				case 8:
				result = 8;
				break;
				case -6:
				result = 2;
				break;
				case 5:
				result = 10;
				break;
				case 4:
				result = 11;
				break;
				case -5:
				result = 12;
				break;
				case 6:
				result = 15;
				break;
				case 1:
				case 12:
				case 2005:
				result = 16;
				break;
				case 92:
				result = 17;
				break;
				case 2000:
				case 2002:
				case 2003:
				result = 16;
				break;
				default:
				result = -99;
				break;
				}
				return result;
			}
			/// <summary>
			/// Accumulates the rows of one statement in a text buffer and cuts it into SqlChunk
			/// pieces once it grows past MaxSQLLength. Each chunk remembers the global row range it
			/// covers. In upload mode the same rows become newline-separated lines of a local file,
			/// which is sent to the remote file store and loaded into the table.
			/// </summary>
			internal sealed class BatchWriter
			{
				/// <summary>
				/// The target table's columns, fetched on the first AddRow. A null value also marks
				/// that no row has been added yet.
				/// </summary>
				private fDs[] columns = null;
				private LUb builder = null;
				private kI context = null;
				private LZL connection = null;
				private LUT settings = null;
				private MWW statement = null;
				/// <summary>
				/// Buffer holding the chunk currently being built.
				/// </summary>
				private LsT current = null;
				/// <summary>
				/// Finished chunks in order; Flush adds the tail chunk and NextChunk removes them
				/// in order.
				/// </summary>
				private System.Collections.Generic.Queue<LUc.SqlChunk> chunks = null;
				private string fileName = null;
				private string localPath = null;
				private string remotePath = null;
				private LsI uploadFile = null;
				private bool useUploadApi = false;
				/// <summary>
				/// The half-open range [rangeStart, rangeEnd) of rows held in current.
				/// </summary>
				private int rangeStart = 0;
				private int rangeEnd = 0;
				private bool isDelete = false;
				public BatchWriter(MWW statement, kI context, LUT settings, LZL connection, bool useUploadApi) {
					this.statement = statement;
					this.settings = settings;
					this.context = context;
					current = new LsT();
					chunks = new System.Collections.Generic.Queue<LUc.SqlChunk>();
					this.connection = connection;
					builder = new LUb(connection);
					MVJ options = LUb.P.h();
					options.T(true);
					builder.rv(options);
					this.useUploadApi = useUploadApi;
				}
				public bool UseInsertSelect() {
					bool result = settings.S;
					return result;
				}
				/// <summary>
				/// Asks the file store's mkdirs endpoint on the configured server to create the
				/// user's upload folder, using the password setting as a bearer token. Errors are
				/// only logged.
				/// </summary>
				public void CreateUploadDir() {
					try {
						LJ request = new LJ();
						request.rL("testPoolKey");
						request.Br("1.1");
						request.AX("https://" + settings.m + "/api/2.0/dbfs/mkdirs");
						request.rB("Bearer " + settings.R);
						request.rN("application/json");
						request.X("*/*");
						request.E("Accept-Encoding", "gzip, deflate, br");
						request.BD(context.IA());
						LY client = new LY(request, true);
						client.h("{\"path\":\"/FileStore/shared_uploads/" + settings.Q + "\"}");
						client.u();
					}
					catch (System.Exception) {
						if (context.IA() != null) {
							context.IA().f(3, EY.n, "Error to make upload dir", new Object[]{});
						}
					}
				}
				/// <summary>
				/// Names the file from LLE.G(), so each writer writes its own file. The local path
				/// is under co.L(), and the remote path is in the user's upload folder.
				/// </summary>
				public void OpenUploadFile() {
					this.fileName = "tempUploadFile" + LLE.G() + ".csv";
					localPath = co.M(co.L(), this.fileName);
					remotePath = "/FileStore/shared_uploads/" + settings.Q + "/" + this.fileName;
					uploadFile = new LsI(localPath, "rw");
				}
				public void Write(string text) {
					uploadFile.M(co.xe(text));
				}
				public void CloseUploadFile() {
					uploadFile.s();
				}
				/// <summary>
				/// Posts the local file as multipart form data to the file store's put endpoint at
				/// remotePath, retrying on retryable errors.
				/// </summary>
				public bool Upload() {
					LJ request = new LJ();
					request.rL("testPoolKey");
					request.Br("1.1");
					request.AX("https://" + settings.m + "/api/2.0/dbfs/put");
					request.rB("Bearer " + settings.R);
					request.rN("multipart/form-data");
					request.X("*/*");
					request.BD(context.IA());
					request.E("Accept-Encoding", "gzip, deflate, br");
					request.E("Connection", "keepalive");
					LY client = new LY(request, true);
					client.N("path", remotePath);
					client.E("contents", localPath);
					System.Exception failure = null;
					int delay = MoT.B(context);
					int maxRetries = MoT.N(context);
					int attempt = 0;
					while (true)
					{
						try {
							attempt++;
							client.Q();
							failure = null;
						}
						catch (Th ex) {
							EZ retryable = null;
							// A retryable error is an EZ, or the first EZ found in the
							// inner-exception chain when co.yj reports one. Other Th errors are
							// rethrown at once.
							if (ex is EZ) {
								retryable = (EZ) ex;
							}
							else if (co.yj(ex, typeof(EZ))) {
								System.Exception inner = ex.InnerException;
								while (inner != null)
								{
									if (inner is EZ) {
										retryable = (EZ) inner;
										break;
									}
									inner = inner.InnerException;
								}
							}
							if (retryable == null) {
								throw;
							}
							else if (attempt > maxRetries) {
								failure = retryable;
								break;
							}
							// A positive delay from the error replaces the configured delay for
							// this retry and later ones.
							if (retryable.a() > 0) {
								delay = retryable.a();
							}
							if (context.IA() != null) {
								Tc logger = context.IA();
								Tc target = logger;
								int category = 1;
								EY source = EY.n.W("ProviderDV");
								string format = "Retrying the request attempt number [{0}] after finding error: {1}";
								object[] args = new object[]{ attempt, co.xw(retryable) } ;
								target.f(category, source, ZJ.P(format, args), new Object[]{});
							}
							System.Threading.Thread.Sleep(delay);
							continue;
						}
						catch (System.Exception ex) {
							failure = ex;
						}
						break;
					}
					// Every failure is thrown, so a normal return is always true.
					if (failure != null) {
						throw failure;
					}
					bool result = failure == null;
					return result;
				}
				/// <summary>
				/// Runs LOAD DATA from the uploaded path into the statement's table. The status is
				/// checked once, without polling until the load finishes.
				/// </summary>
				public void LoadUploadedFile(LZL activeConnection) {
					string tableName = statement.a().L();
					string sql = String.Concat("LOAD DATA LOCAL INPATH 'dbfs:", remotePath, "' INTO TABLE ", tableName, ";");
					Object sync = activeConnection.up();
					TExecuteStatementReq request = new TExecuteStatementReq(activeConnection.n, sql);
					TExecuteStatementResp response;
					lock (sync) {
						response = activeConnection.g.rm(request);
					}
					LUc.F(response.G(), settings);
					TGetOperationStatusResp status;
					lock (sync) {
						status = activeConnection.g.rf(new TGetOperationStatusReq(response.i()));
					}
					LUc.F(status.P(), settings);
				}
				/// <summary>
				/// Asks the delete endpoint to remove the remote file recursively; errors are only
				/// logged.
				/// </summary>
				public void DeleteUploadedFile() {
					try {
						LJ request = new LJ();
						request.rL("testPoolKey");
						request.Br("1.1");
						request.AX("https://" + settings.m + "/api/2.0/dbfs/delete");
						request.rB("Bearer " + settings.R);
						request.rN("application/json");
						request.X("*/*");
						request.BD(context.IA());
						request.E("Accept-Encoding", "gzip, deflate, br");
						LY client = new LY(request, true);
						client.h("{\"path\":\"" + remotePath + "\",\"recursive\":true}");
						client.u();
					}
					catch (System.Exception) {
						if (context.IA() != null) {
							context.IA().f(3, EY.n, "Error to delete upload file", new Object[]{});
						}
					}
				}
				/// <summary>
				/// Removes the local upload file through co.hu.
				/// </summary>
				public void DeleteLocalFile() {
					co.hu(localPath);
				}
				public MWW GetStatement() {
					MWW result = statement;
					return result;
				}
				/// <summary>
				/// Records the row in the current buffer, first closing the buffer as a chunk if it
				/// is already too long.
				/// </summary>
				public void AddRow(int row, fMf parameters) {
					rangeEnd = row + 1;
					if (columns == null) {
						rangeStart = row;
						MXY table = statement.a().qp();
						columns = Ns.E(context, table.B(), table.L(), table.N());
					}
					// When the buffer is already past MaxSQLLength, it is closed as chunk
					// [rangeStart, row) and this row starts a new one. For example, with a limit
					// of 10 and rows 0 and 1 making 12 characters, row 2 queues [0, 2) and starts
					// at 2; Flush later queues [2, 3).
					if (current.h() > settings.r) {
						int end = row;
						chunks.Enqueue(new LUc.SqlChunk(current, new int[]{ rangeStart, end } ));
						rangeStart = end;
						current = new LsT();
					}
					else {
						if (current.h() > 0) {
							// The separator is " OR " between delete conditions, ", " between
							// value rows in SQL mode, and a newline between upload-mode rows.
							if (!useUploadApi || isDelete || settings.S) {
								if (isDelete) {
									current.xI(" OR ");
								}
								else {
									current.xI(", ");
								}
							}
							else {
								current.xI("\n");
							}
						}
					}
					if (isDelete) {
						LUc.AppendDeleteCondition(statement, builder, parameters, current, connection.u.Iz());
					}
					else {
						LUc.AppendValues(statement, columns, builder, parameters, current, settings, useUploadApi, connection.u.Iz());
					}
				}
				public void Flush(int row) {
					// Always queues the remaining buffer, even when it is empty. It must run
					// before NextChunk so the last rows, up to this writer's last row, get a range.
					chunks.Enqueue(new LUc.SqlChunk(current, new int[]{ rangeStart, rangeEnd } ));
					current = new LsT();
				}
				public bool HasChunks() {
					bool result = (chunks.Count > 0);
					return result;
				}
				/// <summary>
				/// In SQL mode, the delete or insert header is prefixed. With insert-select, the
				/// rows are wrapped in STACK with the row count; for example, range [2, 5) gives
				/// STACK (3, ...). Upload mode returns the raw lines. The chunk's range is
				/// returned.
				/// </summary>
				public int[] NextChunk(LsT sql, bool rawRows) {
					LUc.SqlChunk chunk = chunks.Dequeue();
					int[] range = chunk.Range;
					if (!rawRows) {
						if (isDelete) {
							LUc.AppendDeleteHeader(statement, sql, connection);
						}
						else {
							LUc.AppendInsertHeader(statement, settings, sql, connection);
						}
						if (settings.S) {
							sql.xI("( SELECT STACK (").xI((chunk.Range[1] - chunk.Range[0])).xI(", ").xI(chunk.Sql.ToString()).xI(")) AS T");
						}
						else {
							sql.xI(chunk.Sql.ToString());
						}
					}
					else {
						sql.xI(chunk.Sql.ToString());
					}
					int[] result = range;
					return result;
				}
				public void SetDelete(bool value) {
					isDelete = value;
				}
			}
			/// <summary>
			/// Pairs a finished buffer with its half-open row range.
			/// </summary>
			internal sealed class SqlChunk
			{
				public LsT Sql;
				public int[] Range;
				public SqlChunk(LsT sql, int[] range) {
					Range = range;
					Sql = sql;
				}
			}
			/// <summary>
			/// Column source for H when DESC is used. dz runs the describe and returns the column
			/// count, or 0 on any failure. IJ then returns columns by index from that stored
			/// result, so dz must be called first.
			/// </summary>
			internal sealed class DescribeTableReader: Mfk
			{
				private LZL connection = null;
				private LUT settings = null;
				private Mfh table = null;
				private qG mapper = null;
				private LUc owner = null;
				public DescribeTableReader(LZL connection, LUT settings, qG mapper, LUc owner) {
					this.connection = connection;
					this.settings = settings;
					this.mapper = mapper;
					this.owner = owner;
				}
				protected internal override int dz(MXY tableRef) {
					try {
						table = this.Describe(tableRef);
					}
					catch (System.Exception) {
						int empty = 0;
						return empty;
					}
					int count = table.JS();
					return count;
				}
				protected internal override Mfh IJ(MXY tableRef, int index) {
					Mfh column = table.dK(index);
					return column;
				}
				/// <summary>
				/// Runs DESC on `schema`.`table`, omitting the schema when it is blank. Name, type
				/// and comment are read from columns 0, 1 and 2.
				/// </summary>
				private Mfh Describe(MXY tableRef) {
					string tableName = tableRef.N();
					string schema = tableRef.L();
					LsT sql = new LsT();
					sql.xI("DESC ");
					if (!co.hG(schema)) {
						sql.xI("`").xI(LUc.EscapeIdentifier(schema)).xI("`.");
					}
					sql.xI("`").xI(LUc.EscapeIdentifier(tableName)).xI("`");
					table = Mfh.R(tableName);
					hZ reader = owner.s(connection, settings, sql.ToString());
					try {
						string name;
						string type;
						string comment;
						while (reader.If())
						{
							name = ((string) reader.Og(0, 16));
							type = ((string) reader.Og(1, 16));
							comment = ((string) reader.Og(2, 16));
							// Reading stops at a partition header row, and rows with a blank name
							// or type are skipped.
							if (co.aH(name, "# Partition Information") || co.aH(name, "# Partitioning")) {
								break;
							}
							if (co.hG(name) || co.hG(type)) {
								continue;
							}
							Mfh column = LZM.k(name, type, comment, tableRef, mapper);
							// A column that LZM.k marks as unusable (V() false) is added with the
							// string type instead, keeping its original type text as
							// displayDataType.
							if (column.V()) {
								table.B(column);
							}
							else {
								int dataType = LZk.rt("string");
								LLW extra = null;
								string displayType = column.M();
								if (!co.hG(displayType)) {
									extra = new LLW();
									extra.F("displayDataType", displayType);
								}
								MRD typeInfo = mapper.i(dataType, null, null, null);
								table.B(Mfh.E(name, new fDs(0, tableRef.B(), tableRef.L(), tableName, name, dataType, typeInfo.K, typeInfo.n, typeInfo.p, false, true, false, true, false, false, false, comment, null, extra)));
							}
						}
					}
					catch (System.Exception) {
						throw;
					}
					finally {
						if (reader != null) {
							reader.Iq();
						}
					}
					Mfh result = table;
					return result;
				}
			}
			/// <summary>
			/// Rewrites ORDER BY entries that name a selected column so they refer to the
			/// select-list field itself. The first matching field wins, and the other order
			/// settings are kept.
			/// </summary>
			internal sealed class ColumnAliasRewriter: hh
			{
				public ColumnAliasRewriter() {
				}
				protected override MWV YK(MWV orderItem) {
					MRP<MRR> fields = bdc.qr();
					MRV expression = orderItem.W();
					if (!(expression is MqV)) {
						return orderItem;
					}
					int match = -1;
					MqV column = (MqV) expression;
					for (int index = 0; index < fields.o(); index++)
					{
						string tableName = null;
						MXY table = fields.Q(index).HY();
						if (table != null) {
							tableName = table.N();
						}
						string fieldName = fields.Q(index).k();
						// When both the field and the order column carry a table, the table name
						// and the column name must both match. Otherwise the name alone decides.
						if (tableName != null && column.HY() != null) {
							if (co.aH(tableName, column.W()) && co.aH(fieldName, column.k())) {
								match = index;
							}
						}
						else if (co.aH(fieldName, column.k())) {
							match = index;
						}
						if (match != (-1)) {
							break;
						}
					}
					if (match != (-1)) {
						return new MWV(fields.Q(match), orderItem.F(), orderItem.L(), orderItem.h());
					}
					return orderItem;
				}
			}
		}
}
