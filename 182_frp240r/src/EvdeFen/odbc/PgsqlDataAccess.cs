/*
 * Adapts one OGV connection to the data-access interfaces: opening, testing and closing it,
 * transaction calls, catalog lookups, query execution and batched insert, update and delete. The
 * connection field is created, returned and cleared under threadSync, and f rejects every call
 * made while it is closed. lQ prepares a statement and fills two caches keyed by the original JzM:
 * queryStatementCache with OzS and advancedQueryMetadata with Ozz. rm and ro then reuse these
 * entries, and Go, lX and Gp empty them. ro queues rows on batch engines and counts them, GZ runs
 * the engines in list order, and lm and lU read results by the same flat index.
 */
using System;

namespace evdefen.odbc {

	internal class PgsqlDataAccess : cb, cz, lA, OGN {

		/// <summary>
		/// The constructor casts its qO argument to qY, so any other implementation fails there
		/// with InvalidCastException.
		/// </summary>
		private qY settings;
		private OGV connection;
		/// <summary>
		/// This list is created on the first ro call. Its order fixes the positions of results in
		/// GZ, lm and lU.
		/// </summary>
		private JMJ<OlN> batchEngines;
		private Object threadSync = new Object();
		/// <summary>
		/// Rows queued by ro since the last Gp. GZ sizes its result array from this count.
		/// </summary>
		private int tobeInsertedCount = 0;
		private OzT advancedQueryMetadata = new OzT(1);
		private Ozd<OzS> queryStatementCache = new Ozd<OzS>(1);

		public PgsqlDataAccess(qO cfg) {
			settings = (qY) cfg;
		}

		/// <summary>
		/// With caching on, this builds an OzS for the statement and stores it under originalSql,
		/// which is the key that c, rm and ro look up. The returned text comes from an OzN builder,
		/// which also receives the collected variables when caching.
		/// </summary>
		private string getQuery(JzM originalSql, JzM sql, bool cacheStatement) {
			JzM query = sql;
			JbS builder;
			if (cacheStatement) {
				OzS statement = new OzS(connection.pb());
				YdK variables = new YdK();
				bool parameterQuery = connection.pQ();
				// If query.q() is still non-null after the rebuild, parameter-query connections
				// get the plain text back and other connections have that value thrown.
				if (parameterQuery || query.q() != null) {
					query = JzM.V(query.Y(), variables);
					if (query.q() != null) {
						if (parameterQuery) {
							return query.Y();
						}
						throw query.q();
					}
				}
				if (!connection.pQ()) {
					bool clearVariables;
					// On connections where pQ() is false, variables are kept only for a SELECT
					// whose E() contains a column that hasFlaggedColumn accepts.
					if (query.R() == TdX.Select) {
						clearVariables = !this.hasFlaggedColumn(query.E());
					} else {
						clearVariables = true;
					}
					if (clearVariables) {
						variables.eX();
					}
				}
				query = Object.ReferenceEquals(originalSql, sql) ? (JzM) query.CT() : query;
				// Each cell of each row is passed through CT() into a new array, and the new list
				// replaces the rows of the JSK.
				if (query.W() is JSK && query.W().CC().q() == 0) {
					JFY<Jbl[]> rows = ((JSK) query.W()).I();
					JFY<Jbl[]> copiedRows = new JFY<Jbl[]>();
					for (int i = 0; i < rows.q(); i++) {
						Jbl[] row = rows.O(i);
						Jbl[] copy = new Jbl[row.Length];
						for (int j = 0; j < row.Length; j++) {
							copy[j] = (Jbl) row[j].CT();
						}
						copiedRows.Add(copy);
					}
					((JSK) query.W()).q(copiedRows);
				}
				statement.W(query.W());
				statement.Jm(query);
				queryStatementCache.x(originalSql, statement);
				builder = OzN.I(connection.pQ());
				builder.c(variables.Jo());
			} else {
				builder = OzN.I(connection.pQ());
			}
			builder.n(query.W());
			return builder.I();
		}

		/// <summary>
		/// A JzP is checked column by column with OGV.PY, and a Jzl is checked by recursing into
		/// both t() and n(). Any other expression gives false. The finally block disposes the
		/// enumerator even on an early return.
		/// </summary>
		private bool hasFlaggedColumn(JzX expression) {
			if (expression is JzP) {
				JFV<JzF> columns = ((JzP) expression).W().P();
				try {
					while (columns.MoveNext()) {
						JzF column = columns.Current;
						if (OGV.PY(column.P())) {
							return true;
						}
					}
				} finally {
					if (columns != null) {
						((IDisposable) columns).Dispose();
					}
				}
			}
			if (expression is Jzl) {
				return this.hasFlaggedColumn(((Jzl) expression).t()) || this.hasFlaggedColumn(((Jzl) expression).n());
			}
			return false;
		}

		protected internal OGV f() {
			lock (threadSync) {
				if (connection == null) {
					throw new HE("PgsqlDataAccess", "The connection is not open.");
				}
				return connection;
			}
		}

		/// <summary>
		/// This always throws. The return statements after each catch that calls it are there only
		/// because the compiler cannot see that.
		/// </summary>
		private void handleException(Exception ex) {
			throw new HE("PgsqlDataAccess", OMV.Np(ex));
		}

		/// <summary>
		/// A non-empty collection is first copied into a new TOV, so later steps work on the copy
		/// and not on the caller's object. A cached OzS for sql may then replace the parameters.
		/// </summary>
		internal TOV c(TOV parameters, JzM sql, bool resolveAll) {
			if (parameters.q() > 0) {
				TOV copy = new TOV();
				JFV<TOu> items = parameters.P();
				try {
					while (items.MoveNext()) {
						copy.Add(items.Current);
					}
				} finally {
					if (items != null) {
						((IDisposable) items).Dispose();
					}
				}
				parameters = copy;
			}
			if (queryStatementCache.vl(sql)) {
				parameters = queryStatementCache.vG(sql).q(parameters, resolveAll);
			}
			return parameters;
		}

		private bool hasWhereTerms(JzM sql) {
			if (sql.E() == null) {
				return false;
			}
			JzX where = sql.E();
			return where.n() != null && where.n().q() > 0;
		}

		protected internal OSW I(qq statement) {
			return new YdH(statement, OSl.Default);
		}

		private OSW createStatement(JzM sql) {
			qq statement = this.lF(new TOE(sql, 1));
			return I(statement);
		}

		/// <summary>
		/// Like the other transaction calls below, this delegates to the open connection and
		/// rethrows any failure as HE.
		/// </summary>
		public bool GT() {
			OGV conn = f();
			try {
				return conn.eG();
			} catch (Exception ex) {
				handleException(ex);
			}
			return false;
		}

		public void li(bool autoCommit) {
			OGV conn = f();
			try {
				conn.Pk(autoCommit);
			} catch (Exception ex) {
				handleException(ex);
			}
		}

		public void GS() {
			OGV conn = f();
			try {
				conn.AZ();
			} catch (Exception ex) {
				handleException(ex);
			}
		}

		public void Gw() {
			OGV conn = f();
			try {
				conn.eK();
			} catch (Exception ex) {
				handleException(ex);
			}
		}

		public void GN() {
			OGV conn = f();
			try {
				conn.er();
			} catch (Exception ex) {
				handleException(ex);
			}
		}

		public int GX() {
			return -1;
		}

		public void ly(int level) {
		}

		public virtual TJS[] Gb() {
			OGV conn = f();
			try {
				return conn.eJ();
			} catch (Exception ex) {
				handleException(ex);
			}
			return new TJS[0];
		}

		public virtual TOK[] lJ(string catalog) {
			OGV conn = f();
			try {
				return conn.eF();
			} catch (Exception ex) {
				handleException(ex);
			}
			return new TOK[0];
		}

		/// <summary>
		/// A null types array selects all five kinds. The quoted letters match PostgreSQL's
		/// pg_class relkind codes. When pK() is false, foreign tables and partitions follow the
		/// table choice and materialized views follow the view choice. For example, ["TABLE"] gives
		/// 'r' when pK() is true, and 'r','f','p' when it is false.
		/// </summary>
		public virtual TOX[] b(string catalog, string schema, string table, string[] types) {
			OGV conn = f();
			try {
				bool tables = types == null || cJ.Hd(types, "TABLE", true);
				bool views = types == null || cJ.Hd(types, "VIEW", true);
				bool materializedViews = types == null || cJ.Hd(types, "MATERIALIZED VIEW", true);
				bool foreignTables = types == null || cJ.Hd(types, OzV.K, true);
				bool partitions = types == null || cJ.Hd(types, "PARTITION", true);
				if (!connection.pK()) {
					// When neither tables nor views are asked for, there is nothing to list on
					// such a connection, so an empty array is returned.
					if (!tables && !views) {
						return new TOX[0];
					}
					foreignTables = partitions = tables;
					materializedViews = views;
				}
				JMJ<string> kinds = new JMJ<string>();
				if (tables) {
					kinds.Add("'r'");
				}
				if (views) {
					kinds.Add("'v'");
				}
				if (materializedViews) {
					kinds.Add(Olc.K ? "'v'" : "'m'");
				}
				if (foreignTables) {
					kinds.Add("'f'");
				}
				if (partitions) {
					kinds.Add("'p'");
				}
				return conn.B(schema, table, kinds);
			} catch (Exception ex) {
				handleException(ex);
			}
			return new TOX[0];
		}

		public virtual TJz[] C(string catalog, string schema, string procedure, string column) {
			OGV conn = f();
			try {
				// Schema and procedure are lower-cased together, only when OGV.PY accepts the
				// schema and cJ.vm does not hold for the procedure.
				if (OGV.PY(schema) && !cJ.vm(procedure)) {
					schema = schema.ToLower();
					procedure = procedure.ToLower();
				}
				return conn.a(schema, procedure);
			} catch (Exception ex) {
				handleException(ex);
			}
			return new TJz[0];
		}

		public TTl[] ry(string catalog, string schema, string table) {
			// When Olc.K is set, the lookup is served by lz.M from settings and does not need an
			// open connection.
			if (Olc.K) {
				return lz.M((lc) settings, catalog, schema, table);
			}
			OGV conn = f();
			try {
				if (OGV.PY(schema)) {
					schema = schema.ToLower();
				}
				return conn.dd(schema, table);
			} catch (Exception ex) {
				handleException(ex);
			}
			return new TTl[0];
		}

		public virtual TOc[] rX(string catalog, string schema, string table) {
			OGV conn = f();
			try {
				if (OGV.PY(schema)) {
					schema = schema.ToLower();
				}
				// rX and rb differ only in the first boolean passed to rr, just as rT and rC
				// differ in the one passed to P.
				return conn.rr(schema, table, new TNV<TOc, TOr[]>(), true, true);
			} catch (Exception ex) {
				handleException(ex);
			}
			return new TOc[0];
		}

		public TOr[] rT(string catalog, string schema, string table) {
			OGV conn = f();
			try {
				if (OGV.PY(schema)) {
					schema = schema.ToLower();
				}
				return conn.P(schema, table, true, true);
			} catch (Exception ex) {
				handleException(ex);
			}
			return new TOr[0];
		}

		public TOc[] rb(string catalog, string schema, string table) {
			OGV conn = f();
			try {
				if (OGV.PY(schema)) {
					schema = schema.ToLower();
				}
				return conn.rr(schema, table, new TNV<TOc, TOr[]>(), false, true);
			} catch (Exception ex) {
				handleException(ex);
			}
			return new TOc[0];
		}

		public TOr[] rC(string catalog, string schema, string table) {
			OGV conn = f();
			try {
				if (OGV.PY(schema)) {
					schema = schema.ToLower();
				}
				return conn.P(schema, table, false, true);
			} catch (Exception ex) {
				handleException(ex);
			}
			return new TOr[0];
		}

		public El Qb(string name) {
			return null;
		}

		public El QC(string name) {
			return null;
		}

		public void Qm(string name) {
			OGV conn = f();
			try {
				conn.PU(name);
			} catch (Exception ex) {
				handleException(ex);
			}
		}

		public TOY[] ri(string catalog, string schema, string table) {
			OGV conn = f();
			try {
				return conn.z(schema, table);
			} catch (Exception ex) {
				handleException(ex);
			}
			return new TOY[0];
		}

		public TTq[] m(string catalog, string schema, string table, int scope) {
			// The scope argument becomes true only when it equals 1.
			return connection.g(schema, table, scope == 1);
		}

		/// <summary>
		/// Returns null when sql.u() is false or the text fails cJ.vm. If eN() holds and cfd is
		/// null, Call, Exec and Procedure go to YJH factories, and a null Procedure result falls
		/// through. Otherwise an Exec, Call or Procedure keyword is replaced by a prefix chosen by
		/// eT(), so "EXEC p(1)" becomes "CALL  p(1)" when eT() is 11 or more. Any other type, or a
		/// Call whose trimmed text lacks CALL, throws.
		/// </summary>
		private YJH executeMetadataQuery(JzM sql, TOV parameters, Fc dataMetadata) {
			if (!sql.u()) {
				return null;
			}
			string query = sql.Y();
			if (cJ.vm(query)) {
				return null;
			}
			string prefix = connection.eT() >= 11 ? "CALL " : "SELECT * FROM ";
			TdX type = sql.R();
			if (connection.eN() && sql.cfd == null) {
				switch (type) {
				case TdX.Call:
					return YJH.lJ(connection, sql.DK(), parameters, dataMetadata);
				case TdX.Exec:
					return YJH.ll(connection, sql.Du(), parameters, dataMetadata);
				case TdX.Procedure: {
					YJH result = YJH.lF(connection, query, parameters, dataMetadata);
					if (result != null) {
						return result;
					}
					break;
				}
				}
			}
			if (!(type == TdX.Call && !query.Trim().StartsWith("CALL"))) {
				switch (type) {
				case TdX.Exec:
				case TdX.Call:
				case TdX.Procedure:
					string head = query.TrimStart();
					// EXECUTE is tested before EXEC because EXEC is its prefix. In the other
					// order, "EXECUTE p" would become " UTE p".
					if (head.StartsWith("EXECUTE")) {
						query = " " + head.Substring(7);
					} else if (head.StartsWith("EXEC")) {
						query = " " + head.Substring(4);
					} else if (head.StartsWith("CALL")) {
						query = " " + head.Substring(4);
					}
					query = prefix + query;
					return new YJK(connection, query);
				}
			}
			throw new Exception("Unsupported syntax for function call. Please use a SELECT statement.");
		}

		public qq lF(TOE command) {
			return new OzG(settings, command);
		}

		/// <summary>
		/// Prepares a statement. It returns null when metadata exists but eU() is false. Otherwise
		/// it builds the text with caching on, which fills queryStatementCache, wraps it in an Ozz
		/// attached to the command, and stores that Ozz in advancedQueryMetadata under the same
		/// JzM.
		/// </summary>
		public TOO lQ(qq statement) {
			if (YTc.J) {
				Console.Out.WriteLine(string.Format("PgsqlDataAccess.executeQuery: {0}", statement.Qi().n().Y()));
			}
			OGV conn = f();
			try {
				OzG command = (OzG) statement;
				TOE request = command.Qi();
				JzM sql = request.n();
				conn.PW(sql);
				YJH metadata = this.executeMetadataQuery(sql, null, null);
				if (metadata != null && !metadata.eU()) {
					return null;
				}
				JzM query = metadata == null ? sql : metadata.em();
				string queryText = this.getQuery(sql, query, true);
				bool isSelect = query.R() == TdX.Select;
				Ozz prepared = new Ozz(queryText, isSelect, conn, I(statement));
				command.B(prepared);
				this.advancedQueryMetadata.x(sql, prepared);
				return new Ozb(command, this);
			} catch (Exception ex) {
				handleException(ex);
			}
			return null;
		}

		/// <summary>
		/// parameters must not be null: parameters.q() is called without a check, and the resulting
		/// exception is turned into HE.
		/// </summary>
		public virtual El rm(qq statement, TOV parameters, int behaviour) {
			if (YTc.J) {
				Console.Out.WriteLine(string.Format("PgsqlDataAccess.executeQuery: {0} (behaviour = {1})", statement.Qi().n().Y(), behaviour));
			}
			OGV conn = f();
			try {
				OzG command = (OzG) statement;
				TOE request = command.Qi();
				JzM sql = request.n();
				conn.PW(sql);
				Ozz prepared = command.t();
				// A statement is prepared here only when parameters exist, or when behaviour is 2
				// and the WHERE clause has terms. An entry from advancedQueryMetadata is tried
				// before a new lQ call.
				if (prepared == null && (parameters.q() > 0 || (behaviour == 2 && this.hasWhereTerms(sql)))) {
					if (this.advancedQueryMetadata.vl(sql)) {
						prepared = this.advancedQueryMetadata.vG(sql);
					}
					if (prepared == null) {
						this.lQ(command);
						prepared = command.t();
					}
				}
				JMJ<TOr> columns = null;
				bool isQuery;
				string queryText;
				if (prepared == null) {
					Fc dataMetadata = null;
					if (request.q() != null) {
						dataMetadata = (Fc) request.q().t("DataMetadata");
					}
					YJH metadata = this.executeMetadataQuery(sql, parameters, dataMetadata);
					JzM query;
					if (metadata != null) {
						// eS() lets the metadata object produce the result itself. eC() drops
						// every parameter, and eb() supplies the columns that are set on the
						// simple-query result.
						if (metadata.eS()) {
							return metadata.bl(I(statement), behaviour);
						}
						if (metadata.eC()) {
							parameters = new TOV();
						}
						columns = metadata.eb();
						query = metadata.em();
					} else {
						query = request.n();
					}
					isQuery = query.R() == TdX.Select || bJ.h(behaviour);
					queryText = query.Y();
					if (sql.q() == null && !connection.pQ() && (metadata == null || metadata.eo())) {
						queryText = this.getQuery(sql, query, false);
					}
				} else {
					isQuery = prepared.f() || bJ.h(behaviour);
					queryText = prepared.x();
				}
				// resolveAll is true for every behaviour except 2.
				parameters = this.c(parameters, sql, behaviour != 2);
				if (!isQuery) {
					// A non-query forces behaviour to 0, so none of the bJ checks below pass.
					behaviour = 0;
				}
				if (bJ.W(behaviour) || bJ.a(behaviour)) {
					Obu handler = (Obu) OSH.r.f(OSH.ui.ResultSchema);
					if (handler != null) {
						// When the OSH registry holds a result-schema handler, it answers these
						// behaviours in place of the connection.
						return handler.Ge(conn, I(statement), parameters, behaviour);
					}
				}
				conn.PP(queryText);
				if (prepared != null) {
					// A prepared statement is executed with the resolved parameters and then
					// returned itself as the result.
					prepared.a(parameters, behaviour, true);
					return prepared;
				}
				if (sql.R() == TdX.Explain && !Olc.K) {
					return conn.Px(I(statement));
				}
				if (YTc.J) {
					Console.Out.WriteLine("Simple query. Params count = " + (parameters == null ? 0 : parameters.q()));
				}
				// The result must be an OlS, because the metadata columns are set on it through
				// that cast.
				El result = conn.x((OGu) conn, I(statement), queryText, parameters, behaviour, true);
				((OlS) result).x(columns, (TNV<string, OlS.uS>) null);
				return result;
			} catch (Exception ex) {
				handleException(ex);
			}
			return null;
		}

		/// <summary>
		/// Uses the open connection if there is one. Otherwise it opens a temporary one with
		/// OGV.dsl and closes it in the finally block only while the field is still null. A
		/// non-empty value from the test query is reported followed by ": Connection tested
		/// successfully.".
		/// </summary>
		protected internal virtual void L() {
			OGV conn = null;
			if (connection != null) {
				conn = connection;
			}
			try {
				if (conn == null) {
					conn = TD(settings, OGV.dsl);
					conn.AC();
				}
				El result = conn.k(conn.py(), OSl.Internal);
				if (!result.Jv()) {
					throw new Exception("Test connection failed.");
				}
				string testResult = Convert.ToString(result.Ge(0, 16));
				conn.x(1, (Kr) KE.P, "'{0}'", new object[] { !cJ.vm(testResult) ? testResult + ": Connection tested successfully." : "Test connection failed." });
			} finally {
				if (conn != null && connection == null) {
					conn.E(true);
				}
			}
		}

		public void GC() {
			L();
		}

		/// <summary>
		/// Opening twice throws HE unless settings defines "testmode_ignoreopenedconnection", in
		/// which case the second call returns quietly. The field is assigned only after AC()
		/// succeeds, so a failed open leaves it null.
		/// </summary>
		protected internal virtual void B() {
			lock (threadSync) {
				if (connection != null) {
					if (settings.Fy("testmode_ignoreopenedconnection") == null) {
						throw new HE("PgsqlDataAccess", "The connection is already open.");
					}
					return;
				}
				try {
					OGV conn = TD(settings, OGV.dsi);
					conn.AC();
					connection = conn;
				} catch (HE ex) {
					handleException(ex);
				}
			}
		}

		public void Gm() {
			B();
		}

		public void GU() {
			lock (threadSync) {
				OGV conn = connection;
				try {
					try {
						if (conn != null) {
							conn.E(true);
						}
					} catch (Exception ex) {
						handleException(ex);
					}
				} finally {
					// The field is cleared even when closing throws, so B can open a fresh
					// connection afterwards.
					connection = null;
				}
			}
		}

		public void Go() {
			this.resetStatement(null);
		}

		/// <summary>
		/// Go passes a null id. Both caches are emptied whatever id is given, so every reset drops
		/// all prepared entries.
		/// </summary>
		private void resetStatement(string statementId) {
			lock (threadSync) {
				try {
					if (connection != null) {
						connection.a(statementId);
					}
					this.advancedQueryMetadata.ey();
					this.queryStatementCache.ey();
				} catch (Exception ex) {
					handleException(ex);
				}
			}
		}

		public cb Gy() {
			return null;
		}

		public virtual void lX( qq a ) {
			this.resetStatement(a.QJ());
		}

		public virtual void Gr( qq oha, JzM ohc ) {
			this.ro(oha, ohc, null);
		}

		public virtual void ro(qq statement, JzM sql, TOV parameters) {
			if (sql.cfd != null) {
				throw sql.cfd;
			}
			connection.PW(sql);
			if (this.batchEngines == null) {
				this.batchEngines = new JMJ<OlN>();
			}
			OlN engine = null;
			OHz<OlN> engines = this.batchEngines.B();
			try {
				// The first engine that accepts sql and is not an ObF wins. An accepting ObF is
				// kept only when no such engine follows it.
				while (engines.MoveNext()) {
					OlN candidate = engines.Current;
					if (candidate.a(sql)) {
						engine = candidate;
						if (!(engine is ObF)) {
							break;
						}
					}
				}
			} finally {
				if (engines != null) {
					((IDisposable) engines).Dispose();
				}
			}
			TdX type = sql.R();
			// A statement other than an INSERT that has parameters but no cache entry is prepared
			// first, so the cached OzS can resolve its parameters.
			if (!this.queryStatementCache.vl(sql) && parameters != null && parameters.q() > 0 && type != TdX.Insert) {
				this.lQ(this.lF(new TOE(sql, 1)));
			}
			if (this.queryStatementCache.vl(sql)) {
				OzS cached = this.queryStatementCache.vG(sql);
				cached.P(parameters, true);
				parameters = cached.q(parameters, true);
			}
			Ozz prepared = null;
			if (this.advancedQueryMetadata.vl(sql)) {
				prepared = this.advancedQueryMetadata.vG(sql);
			}
			JbN target;
			switch (type) {
			case TdX.Insert: {
				bool specialValues = this.hasSpecialParameter(parameters);
				// A new INSERT engine is created when none matched, or when an ObF matched but a
				// parameter value is an OTV.
				if (engine == null || (engine is ObF && specialValues)) {
					engine = connection.TN(this.createStatement(sql), specialValues);
					this.batchEngines.Add(engine);
				}
				target = sql.DW();
				break;
			}
			case TdX.Update:
				if (engine == null) {
					engine = new OFT(this.createStatement(sql), prepared);
					this.batchEngines.Add(engine);
				}
				target = sql.DT();
				break;
			case TdX.Delete:
				if (engine == null) {
					engine = OFO.bK(this.createStatement(sql), prepared);
					this.batchEngines.Add(engine);
				}
				target = sql.Dv();
				break;
			default:
				// Statements other than INSERT, UPDATE and DELETE are not queued or counted.
				return;
			}
			engine.E(target, parameters);
			// Each queued row increments the counter, so its position matches the flat result
			// index used by GZ, lm and lU.
			this.tobeInsertedCount++;
		}

		/// <summary>
		/// Always false under Olc.K or for null parameters. Otherwise it is true as soon as any
		/// value's mw() is an OTV.
		/// </summary>
		private bool hasSpecialParameter(TOV parameters) {
			if (Olc.K || parameters == null) {
				return false;
			}
			JFV<TOu> items = parameters.P();
			try {
				while (items.MoveNext()) {
					if (items.Current.mw() is OTV) {
						return true;
					}
				}
			} finally {
				if (items != null) {
					((IDisposable) items).Dispose();
				}
			}
			return false;
		}

		public void Gp() {
			if ( this.batchEngines != null ) {
				this.batchEngines.Clear();
			}
			this.queryStatementCache.ey();
			this.advancedQueryMetadata.ey();
			this.tobeInsertedCount = 0;
		}

		public virtual int[] GZ() {
			OGV conn = f();
			if (this.batchEngines == null) {
				return new int[0];
			}
			conn.PP(null);
			int offset = 0;
			// Engine results are laid end to end. With engines holding 2 and 3 rows, indexes 0–1
			// belong to the first and 2–4 to the second. The engines are not cleared here.
			int[] results = new int[this.tobeInsertedCount];
			OHz<OlN> engines = this.batchEngines.B();
			try {
				while (engines.MoveNext()) {
					OlN engine = engines.Current;
					engine.M(conn);
					int count = engine.c();
					for (int i = 0; i < count; i++) {
						results[offset + i] = engine.Hv(i);
					}
					offset += count;
				}
			} finally {
				if (engines != null) {
					((IDisposable) engines).Dispose();
				}
			}
			return results;
		}

		public int lm(int a) {
			if ( this.batchEngines == null ) {
				return 0;
			}
			// This walks the same layout as GZ. With counts 2 and 3, index 3 skips the first
			// engine, leaving 1, and returns the second engine's Hv(1). An index outside the range
			// gives 0.
			if ( a > -1 && a < this.tobeInsertedCount ) {
				int remaining = a;
				for ( int i = 0; i < this.batchEngines.Ty(); i++ ) {
					OlN engine = this.batchEngines.XC(i);
					if ( remaining < engine.c() ) {
						return engine.Hv(remaining);
					}
					remaining -= engine.c();
				}
			}
			return 0;
		}

		public System.Exception lU(int a) {
			// Uses the same index mapping as lm, and returns null for an index outside the range.
			if ( this.batchEngines != null && a > -1 && a < this.tobeInsertedCount ) {
				int remaining = a;
				for ( int i = 0; i < this.batchEngines.Ty(); i++ ) {
					if ( remaining < this.batchEngines.XC(i).c() ) {
						return this.batchEngines.XC(i).HA(remaining);
					}
					remaining -= this.batchEngines.XC(i).c();
				}
			}
			return null;
		}

		public int lK() {
			int ohl = this.tobeInsertedCount;
			return ohl;
		}

		public void GG(string a, string e) {
		}

		/// <summary>
		/// The factory for every connection this class opens. The bulk-mode subclass overrides it.
		/// </summary>
		protected internal virtual OGV Tv(qY config, int mode) {
			return new OGV(config, mode, this);
		}

		public OGV TD(qY config, int mode) {
			return Tv(settings, mode);
		}

	}

}
