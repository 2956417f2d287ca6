/*
 * Runs a SQL query against a query-request endpoint and writes the returned column metadata and
 * rows to the output context N. GjY parses each response and calls back into this object: El for
 * each column, Eu for each row, EQ for each chunk, ES for chunk headers and EB for a result URL. A
 * result URL means the query is still pending, so ExecuteQuery polls until none comes back or a
 * timeout passes. Chunk descriptions are not read here; they are left in the context's state
 * store.
 */
using System;

using owo205;
using owo220a;
using owo220p;

namespace owo220a {
	class GjL : Gom, mI, CB, GjU {
		/// <summary>
		/// Both column maps are built lazily: schemaColumns on the first El, and resultColumns on
		/// the first written row.
		/// </summary>
		private VCN resultColumns = null;
		private VCN schemaColumns = null;
		private VCh<GjA> columns = new VCh<GjA>();
		private string resultUrl;

		/// <summary>
		/// Converters are first keyed by lowercased column name in BuildSchemaRow, then re-keyed by
		/// result column index on first use, because rows arrive as positional values.
		/// </summary>
		private VBG<int, GoU> convertersByIndex = null;
		private VBG<string, GoU> convertersByName = null;
		private GoA chunks = new GoA();
		private GoF chunkInfo = new GoF();

		/// <summary>
		/// Counts rows written directly plus the row counts reported by each chunk. The total is
		/// only logged.
		/// </summary>
		private int rowCount = 0;

		public string PB() {
			return null;
		}

		/// <summary>
		/// Errors the base class records during the request in j are thrown only after ExecuteQuery
		/// returns.
		/// </summary>
		public void cS(VTd context) {
			this.p(context);
			this.ExecuteQuery();

			if (base.j != null) {
				throw base.j;
			}
		}

		public void PA(VWX row) {
			if (this.resultColumns == null) {
				this.resultColumns = this.CreateResultColumns();
			}

			VWX output = this.N.Em();
			output.HQ(true);
			output.Hl(this.resultColumns);
			output.HS(row.ER());
			this.N.Ef();
		}

		/// <summary>
		/// resultColumns is taken from the columns known when the first row arrives; columns added
		/// after that are not part of the row layout.
		/// </summary>
		private void WriteRow(VCG values) {
			if (this.resultColumns == null) {
				this.resultColumns = this.CreateResultColumns();
			}
			this.ApplyConverters(values);

			VWX output = this.N.Em();
			output.HQ(true);
			output.Hl(this.resultColumns);
			output.HS(values);
			this.N.Ef();

			this.rowCount++;
		}

		private void WriteSchemaRow(GjA column) {
			VWX output = this.N.Em();
			output.HQ(true);
			output.Hl(this.schemaColumns);
			output.HS(this.BuildSchemaRow(column));
			this.N.Ef();
		}

		/// <summary>
		/// Each request and each poll carries a fresh GUID as requestId. The first request ID is
		/// kept so an expired query can be reported by q.
		/// </summary>
		private void ExecuteQuery() {
			VCR url = new VCR();
			string baseUrl = czg.HH("url");
			if (baseUrl[baseUrl.Length - 1] != '/') {
				baseUrl += "/";
			}

			string requestId = System.Guid.NewGuid().ToString();
			url.AT(baseUrl).AT("queries/v1/query-request").AT("?");
			url.AT("requestId=").AT(requestId);

			GjY handler = new GjY(this.N, this);
			int interval = IF.z(czg.HH("asyncqueryinterval"), 3000);
			try {
				long deadline = 0;
				long start = VCk.a();
				// The timeout setting is in seconds: 60 gives a deadline 60000 ms after start. A
				// value of 0 or below disables the deadline.
				int timeout = IF.z(czg.HH("asyncquerytimeout"), 0) * 1000;
				if (timeout > 0) {
					deadline = start + timeout;
				}

				VCL body = this.w(this.czg);
				string json = Gom.q(body);
				this.t(url.ToString(), json, czg.HH("_persist_sessiontoken"), handler);
				handler.C();

				if (!IF.Uq(this.resultUrl)) {
					VCR pollUrl;

					bool pending, expired = false;
					do {
						pending = false;

						System.Threading.Thread.Sleep(interval);

						if ((deadline > 0) && (VCk.a() > deadline)) {
							expired = true;
							break;
						}

						pollUrl = new VCR();
						pollUrl.AT(czg.HH("url"));
						// The trailing slash is removed here, because the result URL is appended
						// directly.
						if (pollUrl.w(pollUrl.F() - 1) == '/') {
							pollUrl.D(pollUrl.F() - 1, pollUrl.F());
						}

						handler = new GjY(this.N, this);

						pollUrl.AT(this.resultUrl).AT("?").AT("requestId=").AT(System.Guid.NewGuid().ToString());

						// Clearing resultUrl before each poll means only a URL delivered by this
						// poll's response, via EB, keeps the loop going.
						this.resultUrl = null;
						this.k(pollUrl.ToString(), czg.HH("_persist_sessiontoken"), handler);
						handler.C();

						if (!IF.Uq(this.resultUrl)) {
							pending = true;
						}
					} while (pending);

					// On expiry, q is called with the first request ID and the SQL text before the
					// error is thrown.
					if (expired) {
						this.q(requestId, czg.HH("sqltext"));
						throw new Ad("CoreException", IF.sf("The asynchronous query '{0}' has expired. You can increase the timeout by setting the AsyncQueryTimeout connection property to a higher value.", czg.HH("sqltext")));
					}
				}

				// With chunks present, the column map and converters go into chunkInfo, and both
				// objects are stored under "trunkinfo" and "chunknodes" unless those keys already
				// exist. Reading the chunks is left to other code.
				if (!this.chunks.j()) {
					if (this.resultColumns == null) {
						this.resultColumns = this.CreateResultColumns();
					}
					this.chunkInfo.q(this.resultColumns);
					this.chunkInfo.x(this.BuildConverterMap(), this.convertersByName);

					XEY stateStore = (XEY) this.N.Hn("statestore");
					if (null == stateStore.Tl("trunkinfo")) {
						stateStore.Xl("trunkinfo", this.chunkInfo);
					}
					if (null == stateStore.Tl("chunknodes")) {
						stateStore.Xl("chunknodes", this.chunks);
						dG connection = (dG) this.N.Hn("connection");
						WQ logger = connection != null ? connection.fc() : null;
						if (null != logger) {
							logger.mm(2, "", "[Connection: {0}] {1} total rows reported in chunk data.", connection.U(), rowCount + "");
						}
					}
				}	
			} catch (IG ie) {
				throw ie;
			} catch (Exception ex) {
				if (ex is Ad) {
					throw (Ad) ex;
				}
				throw new Ad("CoreException", IF.nW(ex), ex);
			}
		}

		private VCN CreateSchemaColumns() {
			VCN schema = new VCN();

			schema.t("BaseCatalogName".ToLower(), schema.C());
			schema.t("BaseSchemaName".ToLower(), schema.C());
			schema.t("TableName".ToLower(), schema.C());
			schema.t("ColumnName".ToLower(), schema.C());
			schema.t("DataTypeName".ToLower(), schema.C());
			schema.t("NumericScale".ToLower(), schema.C());
			schema.t("ColumnSize".ToLower(), schema.C());
			schema.t("@isschema".ToLower(), schema.C());
			schema.t("IsKey".ToLower(), schema.C());
			schema.t("NumericPrecision".ToLower(), schema.C());
			schema.t("internaltype".ToLower(), schema.C());

			return schema;
		}

		/// <summary>
		/// Names are lowercased so they match the keys used in convertersByName and
		/// BuildConverterMap.
		/// </summary>
		private VCN CreateResultColumns() {
			VCN names = new VCN();

			for (int i = 0; i < this.columns.h(); i++) {
				GjA column = this.columns.k(i);
				string name = column.O;
				names.t(name.ToLower(), names.C());
			}

			return names;
		}

		private VCG BuildSchemaRow(GjA column) {
			VCG row = new VCG();

			row.e(this.schemaColumns.C());
			row.r((int) this.schemaColumns.o("BaseCatalogName".ToLower()), column.j);
			row.r((int) this.schemaColumns.o("BaseSchemaName".ToLower()), column.S);
			row.r((int) this.schemaColumns.o("TableName".ToLower()), column.u);
			row.r((int) this.schemaColumns.o("ColumnName".ToLower()), column.O);
			row.r((int) this.schemaColumns.o("@isschema".ToLower()), "True");

			this.b(column.W, column.Y, column.v, row, this.schemaColumns);
			row.r((int) this.schemaColumns.o("internaltype".ToLower()), column.W);

			// Only column types for which L returns true get a converter; its conversion routine
			// comes from GoL.q for that type.
			if (this.L(column.W)) {
				if (null == this.convertersByName) {
					this.convertersByName = new VBG<string, GoU>();
				}

				GoU converter = new GoU(column.W, column.Y, column.v);
				converter.s = GoL.q(column.W);
				this.convertersByName.cu(column.O.ToLower(), converter);
			}

			return row;
		}

		private void ApplyConverters(VCG values) {
			// The index map is built once, on the first row, from the name map and the current
			// resultColumns. Without any converters, rows pass through unchanged.
			if (null == this.convertersByIndex) {
				if (null != this.convertersByName) {
					this.convertersByIndex = this.BuildConverterMap();
				} else {
					return;
				}
			}

			VCI keys = this.convertersByIndex.D();
			while (keys.EK()) {
				int index = (int) keys.EB();
				GoU converter = this.convertersByIndex.C(index);
				// Short rows skip converters whose index lies past their end.
				if (index < values.I()) {
					values.r(index, converter.s.JY((string) values.k(index), converter));
				}
			}
		}

		private VBG<int, GoU> BuildConverterMap() {
			VBG<int, GoU> map = null;

			if (this.convertersByName != null && this.convertersByName.j() > 0) {
				map = new VBG<int, GoU>();
				VCI keys = this.convertersByName.D();
				while (keys.EK()) {
					string name = (string) keys.EB();
					GoU converter = this.convertersByName.C(name);
					// Converters without a routine, or whose name is not among the result columns,
					// are dropped.
					if ((converter.s != null) && (this.resultColumns.ContainsKey(name))) {
						int index = (int) this.resultColumns.o(name);
						map.cu(index, converter);
					}
				}
			}

			return map;
		}

		public void El(GjA column) {
			if (this.schemaColumns == null) {
				this.schemaColumns = this.CreateSchemaColumns();
			}
			this.WriteSchemaRow(column);
			this.columns.Add(column);
		}

		public void Eu(VCG values) {
			this.WriteRow(values);
		}

		/// <summary>
		/// Only the chunk's row count u is added here; its rows are not read.
		/// </summary>
		public void EQ(Goh chunk) {
			this.chunks.t(chunk);
			this.rowCount += chunk.u;
		}

		public void ES(VBG<string, string> headers) {
			VCI keys = headers.D();

			while (keys.EK()) {
				string key = (string) keys.EB();
				this.chunkInfo.D(key, headers.C(key));
			}
		}

		public void EB(string url) {
			this.resultUrl = url;
		}
	}
}
