/*
 * Discovers the columns of a named data source over an authenticated JSON HTTP API and writes them
 * to the context as schema rows. DjP fetches the source's filters and parameters, turns them into
 * prompt columns, and pages through its fields. Remaining field pages are fetched in parallel
 * through DjY, and field-detail lookups batched through DjY decide which aliased columns are
 * dropped. Each request is run by DjD, which adds the bearer token, buffers the response and hands
 * it to a reader that calls back uT on the active handler. The columns are then sorted by Djg and
 * emitted one by one.
 */
using System;
using System.Collections;

namespace jwo230I {
	/// <summary>
	/// Runs one request and parses the JSON reply. It also receives the client's header, status and
	/// body callbacks, and keeps any failure in dxa until the call has finished.
	/// </summary>
	internal class DjD : fR, fo {
		private vq reader;

		/// <summary>
		/// A missing token fails before any reader or client is created. Every caller in this
		/// document passes mode 2. Modes other than 2 and 3 use a plain vq, while 2 and 3 use a vA,
		/// and only mode 2 also calls b(false). The reader must be fully set up before the client
		/// starts, because body chunks reach it through A while the request runs.
		/// </summary>
		public void R(fbM context, DIw request, Yj handler, Egx<string> repeatPaths, DfU extraPaths, int mode) {
			string token = request.Kx("token");
			if (Hw.Fe(token))
			{
				throw DND.H("AuthScheme=OAuth but no OAuth credentials found. Please set InitiateOAuth=GETANDREFRESH or provide an OAuthAccessToken.");
			}

			string url = request.Kx("URL");
			if (mode != 2 && mode != 3)
			{
				reader = new vq(context);
				reader.b(false);
			}
			
			else if (mode == 2 || mode == 3)
			{
				vA searchReader = new vA(context);
				searchReader.C(true);
				searchReader.S(false);
				reader = searchReader;
				if (mode == 2)
				{
					reader.b(false);
				}
				
			}
			reader.Q(handler);
			reader.ur(repeatPaths);
			// The caller's map is added to rather than replaced, so the error and code paths are
			// always parsed next to the caller's paths.
			if (extraPaths == null)
			{
				extraPaths = new DfU();
			}
			extraPaths.g("/errors/error", "@errors.error");
			extraPaths.g("/errors", "@error");
			extraPaths.g("/code", "@code");
			reader.uh(extraPaths);
			
			string postData = request.Kx("PostData");
			Dc settings = new Dc(request, lP.OD(context));
			settings.PW(lP.OD(context));
			settings.Fs("application/json; charset=utf-8");
			settings.V("Bearer " + token);
			settings.tR(url);
			DE client = new DE(settings);
			client.C(this);
			
			// An empty PostData means H() is used; otherwise the body is set and a() is called.
			try
			{
				if (Hw.Fe(postData))
				{
					client.H();
				}
				else
				{
					client.I(postData);
					client.a();
				}
			}
			catch(Exception ex)
			{
				// On failure the buffered body is still passed to the reader, so an error reply
				// reaches the handler. The exception is kept only if dxc is still false at this
				// point, which a handler can set to absorb it.
				string body=responseBuffer.g();
				reader.b(body,"/json");
				if (!dxc)
				{
					dxa = ex;
				}
			}
			finally
			{
				client.X();
			}
			// dxa can come from the catch above or from a wv caught in A, and it is thrown only
			// after the client has been closed in finally.
			if (dxa != null)
			{
				throw dxa;
			}
			reader.a();
			reader.R();
		}

		public void uq(string name, string value) {
			if (name.ToLower().Equals("content-type")) {
				((vw) reader).D(value);
			}
		}

		/// <summary>
		/// Any status of 400 or above stops later body chunks from being passed to the reader in A.
		/// That body is still buffered for the catch block in R.
		/// </summary>
		public void K(string protocol, int status, string description)	{
			if (status >= 400)
			{
				errorStatus = true;
			}
		}

		/// <summary>
		/// Only kind 1 is handled. A chunk is appended only while the buffer holds under 8192, so
		/// once it passes that size later chunks are dropped. Each time, the whole buffer (not just
		/// the new chunk) is handed to the reader.
		/// </summary>
		public void A(int kind, long offset, int length, byte[] data) {
			if (kind == 1) {
				try {
					if (responseBuffer.l() < 8192) {
						responseBuffer.X(data);
					}
					if (!errorStatus)
					{
						reader.V(responseBuffer.g());					
					}
				}
				catch (wv ex) {
					dxa = ex;
				}
			}

		}

		/// <summary>
		/// These callbacks take no action.
		/// </summary>
		public void um(int code, string message) {
		}

		public void B(string protocol, int status, string description) {
		}

		public void uu(int code, string message) {
		}

		public void h(int code) {
		}

		public void ui(int code, string message) {
		}

		public void d(int code, string name, string value) {
		}

		public void uA(string text, bool[] flags) {
		}

		public void i(string first, string second, string third, string fourth, string fifth, bool flag) {
		}

		public void A(byte[] data, string first, string second, string third, bool[] flags) {
		}

		public void Z(string text) {
		}

		public void um(int code) {
		}

		private bool errorStatus = false;
		public bool dxc = false;
		private qP responseBuffer = new qP();
		public Exception dxa=null;

	}
	/// <summary>
	/// Runs one task per item, with at most maxThreads started ahead of the item being read, and
	/// hands each task's rows back to the handler in item order.
	/// </summary>
	internal class DjY<T> {
		private int maxThreads;

		private int timeout;

		private int batchSize;

		public DjY(int maxThreads, int timeout, int batchSize) {
			this.maxThreads = maxThreads;
			this.timeout = timeout;
			this.batchSize = batchSize;
		}

		/// <summary>
		/// next is the item whose rows are being read and started is the number of tasks launched.
		/// Since a task is launched only while started &lt; next + maxThreads, slot started %
		/// maxThreads is reused only after its previous task's rows were read. For example, with
		/// maxThreads 10 and 3 items, tasks 0–2 start at once and are then read in order 0, 1, 2,
		/// whichever finishes first.
		/// </summary>
		public void H(fbM context, DIw baseRequest, Djq<T> handler, Egx<T> items) {
			int next = 0;
			int started = 0;
			DIH[] tasks = new DIH[maxThreads];
			try {
				while (next < items.cE()) {
					while (started < next + maxThreads && started < items.cE()) {
						DIw request = context.jv();
						// Each task gets a copy of the base request, which the handler then
						// changes (for example by setting URL or PostData) for its own item.
						Hw.kB(baseRequest, request, false);
						handler.Lv(request, items.vw(started));
						DIH task = context.FT(new DjT<T>(handler), request);
						task.Kw(timeout);
						task.Kj(batchSize);
						task.KT(1);
						task.KB(0);
						tasks[started % maxThreads] = task;
						started++;
					}
					T item = items.vw(next);
					// All rows of the current task are passed with its item to the handler before
					// the next item is read.
					while (tasks[next % maxThreads].jT()) {
						DIw row = tasks[next % maxThreads].jw();
						handler.LL(row, item);
					}
					next++;
				}
			} finally {
				// Only the tasks still held in the slots are visited here, and a wv thrown by any
				// of them is ignored so the rest are still visited.
				foreach (DIH task in tasks) {
					if (!(task == null)) {
						try {
							task.jY();
						} catch (wv) {
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The task body run by DjY: it calls the handler's Lc with the context and the context's jx()
	/// request.
	/// </summary>
	internal sealed class DjT<T> : bP {
		private Djq<T> handler;

		public DjT(Djq<T> handler) {
			this.handler = handler;
		}

		public string PB() {
			string result = null;
			return result;
		}

		public void xw(fbM context) {
			handler.Lc(context, context.jx());
		}

	}

	/// <summary>
	/// Builds the column list for each table named in the context's "tablename" value. It is also
	/// the reply handler whose uT reads the data-source and field replies, choosing the branch by
	/// parseStage.
	/// </summary>
	internal class DjP : Djf, bP, Yj {
		private bool useRangeSplit;
		private bool expandMultiInstance;
		private int maxThreads;
		private int timeout;
		private DjD reportRequest;
		private string filterAlias;
		private bool supportsEffectiveDate;
		private bool supportsEntryDate;
		private int parseStage;
		private int totalFields;
		private int columnOptions;

		/// <summary>
		/// An empty result raises a "no data source" error. Otherwise each table is stored in dqg
		/// and loaded in turn, so the state held in fields is rebuilt per table.
		/// </summary>
		public void xw(fbM context) {
			jw(context);
			tableName = context.dT("tablename");
			fIq[] tables = null;
			try {
				tables = A.iL(null, "WQL", tableName);
			} catch (Exception ex) {
				throw DND.D(ex);
			}
			if (tables.Length == 0) {
				throw DND.H("No data source found with the name: {0}.", tableName);
			}
			foreach (fIq table in tables) {
				dqg = table;
				LoadTable(context);
			}
		}

		private void LoadTable(fbM context) {
			tableName = dqg.n();
			useRangeSplit = DUq.W(A);
			expandMultiInstance = DUq.e((oI) A);
			// MaxThreads defaults to 10 and Timeout to 60, and lP.p forces one thread.
			maxThreads = Hw.Hg(A.AP("MaxThreads"), 10);
			timeout = Hw.Hg(A.AP("Timeout"), 60);
			columnOptions = g();
			columnNames = new fgH<string, string>();
			columns = new Egx<DIw>();
			if (lP.p((oI) A)) {
				maxThreads = 1;
			}
			// With range splitting, the key and last-updated columns are written straight to the
			// output through AddKeyColumns, so they are neither filtered nor sorted. With
			// multi-instance expansion alone, an index key column joins the list and is sorted
			// with the rest.
			if (useRangeSplit) {
				splitRangeMin = Hw.Hg(dqg.Lr("other:splitRangeMin"), -1);
				AddKeyColumns(context);
			} else if (expandMultiInstance) {
				DIw index = context.jv();
				index.vL("TableName", tableName);
				index.vL("ColumnName", "workdayIDIndex");
				index.vL("DataTypeName", "integer");
				index.vL("IsKey", "true");
				index.vL("BaseCatalogName", A.Ao());
				index.vL("BaseSchemaName", "WQL");
				index.vL("other:FilterAlias", filterAlias);
				columns.Add(index);
			}
			// The order matters. LoadDataSource sets filterAlias and the date-prompt flags,
			// LoadFields fills columns and FilterColumns prunes them before they are sorted and
			// emitted.
			LoadDataSource(context,dqg);
			LoadFields(context,dqg);
			FilterColumns(context); 
			DIw[] sorted = columns.g();
			Hw.VV(sorted, new Djg(expandMultiInstance));
			foreach (DIw column in sorted) {
				string name = DgP.I(columnNames, column.Kx("ColumnName"));
				DIw row = context.jP();
				row.Kc(false);
				Hw.kB(column, row, false);
				row.vL("ColumnName", name);
				// Every emitted row gets the filter alias chosen during LoadDataSource, whatever
				// value it held when it was built.
				row.vL("other:FilterAlias", filterAlias);
				context.jL();
			}
			if (supportsEffectiveDate) {
				AddDatePrompt(context, "effectiveAsOfDate");
				AddDatePrompt(context, "effectiveAsOfMoment");
			}
			if (supportsEntryDate) {
				AddDatePrompt(context, "entryDate");
				AddDatePrompt(context, "entryMoment");
			}
		}

		/// <summary>
		/// Requests the data source by its other:ID with parseStage 0, so uT reads the single root
		/// row for filters and parameters. The required/optional paths give the flat arrays
		/// AddPrompts uses when no filter is chosen.
		/// </summary>
		private void LoadDataSource(fbM context, fIq table) {
			Egx<string> repeatPaths = new Egx<string>();
			repeatPaths.Add("/");
			DfU paths = new DfU();
			paths.g("/dataSourceFilters/alias", "filterAlias");
			paths.g("/requiredParameters/type", "requiredParameterTypes");
			paths.g("/requiredParameters/alias", "requiredParameterAliases");
			paths.g("/optionalParameters/type", "optionalParameterTypes");
			paths.g("/optionalParameters/alias", "optionalParameterAliases");
			string url = b() + "/dataSources/" + table.Lr("other:ID");
			reportRequest = new DjD();
			parseStage = 0;
			Y.vL("URL", url);
			try {
				reportRequest.R(context, Y, this, repeatPaths, paths, 2);
			} catch (Exception ex) {
				throw DND.D(ex);
			}
		}

		/// <summary>
		/// Reads the first page of 50 fields. Under range splitting parseStage is 2, so uT skips
		/// the key and last-updated fields already written by AddKeyColumns, and no further pages
		/// are requested.
		/// </summary>
		private void LoadFields(fbM context, fIq table) {
			Egx<string> repeatPaths = new Egx<string>();
			repeatPaths.Add("/data");
			DfU paths = new DfU();
			paths.g("/total", "@total");

			string url = b() + "/dataSources/" + table.Lr("other:ID") + "/fields?limit=" + 50;
			if (useRangeSplit) {
				url = Djf.H(url, splitRangeMin);
			}
			parseStage = useRangeSplit ? 2 : 1;
			Y.vL("URL", url);
			reportRequest = new DjD();
			try {
				reportRequest.R(context, Y, this, repeatPaths, paths, 2);
			} catch (Exception ex) {
				throw DND.D(ex);
			}
			// totalFields comes from "@total" in the first reply. For 120 fields, pages =
			// (120+49)/50 = 3 and offsets 50 and 100 are fetched. DjS adds their columns to this
			// same columns list.
			if (!useRangeSplit && totalFields > 50) {
				DjY<int> pager = new DjY<int>(maxThreads, timeout, 50);
				DjS pageHandler = new DjS(A.Ao(), tableName, url, columns, columnOptions, expandMultiInstance);
				Egx<int> offsets = new Egx<int>();
				int pages = (totalFields + 50 - 1) / 50;
				for (int page = 1; page < pages; page++) {
					offsets.Add(page * 50);
				}
				pager.H(context, Y, pageHandler, offsets);
			}
		}

		/// <summary>
		/// Looks up field details for every field ID, then rebuilds the list. A column without
		/// other:alias is always kept. With option bit 4, an aliased column is kept only if it was
		/// found and is simple. Without it, an aliased column is dropped only if it was found and
		/// is not simple.
		/// </summary>
		private void FilterColumns(fbM context) {
			DjY<Djx> runner = new DjY<Djx>(maxThreads, timeout, 50);
			DjA lookup = new DjA();
			Egx<Djx> queries = BuildFieldQueries(columnOptions);
			runner.H(context, Y, lookup, queries);
			Egx<DIw> allColumns = columns;
			columns = new Egx<DIw>();
			using (Dfl<DIw> enumerator = allColumns.I()) {
				while (enumerator.MoveNext()) {
					DIw column = enumerator.Current;
					string alias = column.Kx("other:alias");
					bool keep = Hw.Fe(alias);
					if (!keep) {
						bool known = lookup.b.ContainsKey(alias);
						if ((columnOptions & 4) != 0) {
							keep = known && lookup.b.t(alias);
						} else {
							keep = !known || lookup.b.t(alias);
						}
					}
					if (keep) {
						columns.Add(column);
					}
				}
			}
		}

		/// <summary>
		/// Batches the field IDs into queries of at most 50, comma-joined. Option bit 1 also asks
		/// for the calculation function. A field that made two columns gives its ID twice, and
		/// columns with no ID are skipped without counting. For example, 120 IDs give batches of
		/// 50, 50 and 20.
		/// </summary>
		private Egx<Djx> BuildFieldQueries(int options) {
			int count = 0;
			DDv fieldIds = new DDv();
			Egx<Djx> queries = new Egx<Djx>();
			using (Dfl<DIw> enumerator = columns.I()) {
				while (enumerator.MoveNext()) {
					DIw column = enumerator.Current;
					// A full batch is flushed before the next ID is added, and the remainder is
					// flushed after the loop.
					if (count == 50) {
						string sql = (options & 1) != 0 ? "SELECT WQLAlias, built_InPrompts, calculatedFieldFunction FROM allFields WHERE field in ({0})" : "SELECT WQLAlias, built_InPrompts FROM allFields WHERE field in ({0})";
						
						string query = Hw.Vg(sql, fieldIds.ToString());
						queries.Add(new Djx(b() + "/data?limit=" + 50, query));
						fieldIds.Q(0);
						count = 0;
					}
					string fieldId = column.Kx("other:ID");
					if (Hw.Fe(fieldId)) {
						continue;
					}
					if (fieldIds.b() > 0) {
						fieldIds.Kh(",");
					}
					fieldIds.Kh(fieldId);
					count++;
				}
			}
			if (fieldIds.b() > 0) {
				string sql = (options & 1) != 0 ? "SELECT WQLAlias, built_InPrompts, calculatedFieldFunction FROM allFields WHERE field in ({0})" : "SELECT WQLAlias, built_InPrompts FROM allFields WHERE field in ({0})";
				string query = Hw.Vg(sql, fieldIds.ToString());
				queries.Add(new Djx(b() + "/data?limit=" + 50, query));
			}
			return queries;
		}

		/// <summary>
		/// Written straight to the output. The index row is written only when multi-instance
		/// expansion is on.
		/// </summary>
		private void AddKeyColumns(fbM context) {
			DIw row = context.jP();
			row.vL("TableName", tableName);
			row.vL("ColumnName", DgP.I(columnNames, "workdayID"));
			row.vL("DataTypeName", "string");
			row.vL("IsKey", "true");
			row.vL("BaseCatalogName", A.Ao());
			row.vL("BaseSchemaName", "WQL");
			row.vL("other:wqltype", "Text");
			row.vL("other:alias", "workdayID");
			row.vL("other:FilterAlias", filterAlias);
			context.jL();
			if (expandMultiInstance) {
				row = context.jP();
				row.vL("TableName", tableName);
				row.vL("ColumnName", DgP.I(columnNames, "workdayIDIndex"));
				row.vL("DataTypeName", "integer");
				row.vL("IsKey", "true");
				row.vL("BaseCatalogName", A.Ao());
				row.vL("BaseSchemaName", "WQL");
				row.vL("other:FilterAlias", filterAlias);
				context.jL();
			}
			row = context.jP();
			row.vL("TableName", tableName);
			row.vL("ColumnName", DgP.I(columnNames, "lastFunctionallyUpdated"));
			row.vL("DataTypeName", "datetime");
			row.vL("BaseCatalogName", A.Ao());
			row.vL("BaseSchemaName", "WQL");
			row.vL("other:wqltype", "Date");
			row.vL("other:alias", "lastFunctionallyUpdated");
			row.vL("other:FilterAlias", filterAlias);
			context.jL();
		}

		/// <summary>
		/// A name containing "Date" becomes a date prompt and any other name a timestamp prompt. So
		/// "effectiveAsOfDate" gives date and "entryMoment" gives timestamp.
		/// </summary>
		private void AddDatePrompt(fbM context, string promptName) {
			DIw row = context.jP();
			string dataType = promptName.Contains("Date") ? "date" : "timestamp";
			row.vL("TableName", tableName);
			row.vL("ColumnName", DgP.I(columnNames, promptName));
			row.vL("DataTypeName", dataType);
			row.vL("BaseCatalogName", A.Ao());
			row.vL("BaseSchemaName", "WQL");
			row.vL("other:FilterAlias", filterAlias);
			row.vL("other:PromptName", promptName);
			row.vL("other:PromptType", dataType);
			row.vL("other:PromptOptional", "true");
			context.jL();
		}

		/// <summary>
		/// Adds one optional or required prompt column per parameter. In indexed mode the count
		/// comes from the key names. For example, "dataSourceFilters.0.requiredParameters.2.alias"
		/// with its prefix removed is "2.alias", which gives index 2 and count 3. Otherwise the
		/// count is the length of the "Types" array.
		/// </summary>
		private void AddPrompts(fbM context, DIw source, string prefix, bool required, bool indexed) {
			int count = 0;
			if (indexed) {
				string[] keys = source.jB();
				foreach (string key in keys) {
					if (!key.StartsWith(prefix)) {
						continue;
					}
					string rest = DDE.vj(key, prefix.Length);
					int dot = rest.IndexOf('.');
					int index = Hw.Hg(DDE.M(rest, 0, dot), 0);
					count = Math.Max(count, index + 1);
				}
			} else {
				count = source.KP(prefix + "Types");
			}
			for (int index = 0; index < count; index++) {
				string alias;
				string type;
				if (indexed) {
					alias = source.Kx(prefix + index + ".alias");
					type = source.Kx(prefix + index + ".type");
				} else {
					alias = source.vv(prefix + "Aliases", index);
					type = source.vv(prefix + "Types", index);
				}
				//Adding a prompt with the param name appended with "_Prompt" for every param in list 
				DIw prompt = context.jv();
				prompt.vL("TableName", tableName);
				prompt.vL("ColumnName", alias + "_Prompt");
				string dataType = W(type);
				// W gives null for datetimezone, which becomes string here, and gives timestamp
				// for date, which the next check turns into date.
				if (dataType == null) {
					dataType = "string";
				}
				if (Hw.HY(dataType, "timestamp")) {
					dataType = "date";
				}
				prompt.vL("DataTypeName", dataType);
				prompt.vL("TableName", tableName);
				prompt.vL("BaseCatalogName", A.Ao());
				prompt.vL("BaseSchemaName", "WQL");
				prompt.vL("DataTypeName", dataType);
				prompt.vL("other:FilterAlias", filterAlias);
				prompt.vL("other:PromptName", alias);
				prompt.vL("other:PromptOptional", required ? "false" : "true");
				prompt.vL("other:wqltype", type);
				if (Hw.HY(type, "multi-instance")) {
					type = "multipleid";
				} else if (Hw.HY(type, "single instance")) {
					type = "singleid";
				}
				prompt.vL("other:PromptType", type);
				columns.Add(prompt);
			}
		}

		/// <summary>
		/// Static so DjS can build page columns the same way. Instance types give id and descriptor
		/// columns (multi-instance only when expanding), currency gives value and currency, and any
		/// other type gives one column named after the alias. For example, a currency field
		/// "amount" gives "amount.value" as decimal at "/data/amount/value", plus
		/// "amount.currency".
		/// </summary>
		public static DIw[] S(fbM context, DIw field, string catalog, string table, bool expandMultiInstance) {
			string type = field.Kx("type");
			string dataType = W(type);
			bool isFake = false;
			// W returns null only for datetimezone, so those columns are typed string and marked
			// other:isfake.
			if (dataType == null) {
				isFake = true;
				dataType = "string";
			}
			string[] suffixes;
			string alias = field.Kx("alias");
			string descriptor = field.Kx("descriptor");
			string subRepeat = null;
			if (Hw.HY(type, "Self referencing instance") || Hw.HY(type, "Single instance")) {
				suffixes = new string[] {"id", "descriptor"};
			} else if (Hw.HY(type, "currency")) {
				suffixes = new string[] {"value", "currency"};
			} else if (expandMultiInstance && Hw.HY(type, "Multi-instance")) {
				suffixes = new string[] {"id", "descriptor"};
				subRepeat = "/data/" + alias;
			} else {
				suffixes = plainSuffixes;
			}
			DIw[] result = new DIw[suffixes.Length];
			for (int index = 0; index < suffixes.Length; index++) {
				DIw column = context.jv();
				string columnName, description, xpath;
				if (Hw.Fe(suffixes[index])) {
					columnName = alias;
					description = descriptor;
					xpath = "/data/" + alias;
				} else {
					columnName = alias + "." + suffixes[index];
					description = descriptor + " " + suffixes[index];
					xpath = "/data/" + alias + "/" + suffixes[index];
				}
				column.vL("TableName", table);
				column.vL("ColumnName", columnName);
				column.vL("IsKey", Hw.HY(alias, "workdayID") ? "true" : "false");
				column.vL("Description", description);
				if (Hw.HY(type, "currency") && Hw.HY(suffixes[index], "value")) {
					column.vL("DataTypeName", "decimal");
				} else {
					column.vL("DataTypeName", dataType);
				}
				column.vL("BaseCatalogName", catalog);
				column.vL("BaseSchemaName", "WQL");
				column.vL("TableName", table);
				column.vL("other:wqltype", type);
				column.vL("other:ID", field.Kx("ID"));
				column.vL("other:alias", alias);
				column.vL("other:xpath", xpath);
				if (!Hw.Fe(subRepeat)) {
					column.vL("other:subrepeat", subRepeat);
				}
				if (isFake) {
					column.vL("other:isfake", "true");
				}
				result[index] = column;
			}
			return result;
		}
		
		
		/// <summary>
		/// Stage 0 reads the data-source reply, and stages 1 and 2 read field rows.
		/// </summary>
		public void uT(fbM context) {
			DIw row = context.jP();
			switch (parseStage) {
				case 0:
					// An error reply turns off both date prompts and sets dxc on the running
					// request, so DjD.R does not keep an exception caught while that reply is
					// parsed.
					if (!Hw.Fe(row.Kx("@errors.error")) || !Hw.Fe(row.Kx("@error"))) {
						supportsEntryDate = false;
						supportsEffectiveDate = false;
						reportRequest.dxc = true;
					} else {
						string requestedFilter = DUq.S((oI) A, dqg.Lr("other:alias"));
						int filterIndex = -1;
						if (!Hw.Fe(requestedFilter)) {
							for (int index = 0; index < row.KP("filterAlias"); index++) {
								if (Hw.HY(row.vv("filterAlias", index), requestedFilter)) {
									filterIndex = index;
									break;
								}
							}
						}
						// If no filter alias matched the requested one and filterIsRequired is
						// true, the first filter is used. If no filter is chosen, the top-level
						// parameter arrays supply the prompts.
						if (filterIndex == -1 && Hw.Hs(row.Kx("filterIsRequired"), false)) {
							filterIndex = 0;
						}
						if (filterIndex != -1) {
							filterAlias = row.vv("filterAlias", filterIndex);
							AddPrompts(context, row, "dataSourceFilters." + filterIndex + ".requiredParameters.", true, true);
							AddPrompts(context, row, "dataSourceFilters." + filterIndex + ".optionalParameters.", false, true);
						} else {
							AddPrompts(context, row, "requiredParameter", true, false);
							AddPrompts(context, row, "optionalParameter", false, false);
						}
						supportsEffectiveDate = Hw.Hs(row.Kx("supportsEffectiveDate"), false);
						supportsEntryDate = Hw.Hs(row.Kx("supportsEntryDate"), false);
						}
					break;
				case 1:
				case 2:
					DjK.O(row);
					if (!Hw.Fe(row.Kx("@total"))) {
						totalFields = Hw.FC(row.Kx("@total"));
					}
					string alias = row.Kx("alias");
					if (parseStage == 2 && (Hw.HY(alias, "workdayID") || Hw.HY(alias, "lastFunctionallyUpdated"))) {
						break;
					}
					// Option bit 2 drops multi-instance fields.
					if ((columnOptions & 2) != 0 && Hw.HY(row.Kx("type"), "Multi-instance")) {
						break;
					}
					DIw[] fieldColumns = S(context, row, A.Ao(), tableName, expandMultiInstance);
					foreach (DIw column in fieldColumns) {
						columns.Add(column);
					}
					break;
			}
		}

		/// <summary>
		/// Matching ignores case. For example, "Numeric" gives double, "Date" gives timestamp,
		/// "Boolean" gives boolean, and any unlisted type gives String.
		/// </summary>
		public static string W(string type) {
			type = type.ToLower();
			string result;
			if (type.Equals("datetimezone")) {
				result = null;
			} else if (type.Contains("instance") || type.Equals("text") || type.Equals("currency")) {
				result = "String";
			} else if (type.Equals("boolean")) {
				result = type;
			} else if (type.Equals("date")) {
				result = "timestamp";
			} else if (type.Equals("numeric")) {
				result = "double";
			} else {
				result = "String";
			}
			return result;
		}

		public string PB() {
			string result = "";
			return result;
		}

		private static string[] plainSuffixes = new string[] {""};
		private string tableName = "";
		private int splitRangeMin = -1;
		private fgH<string, string> columnNames = new fgH<string, string>();
		private Egx<DIw> columns = new Egx<DIw>();
	}

	/// <summary>
	/// Handler for extra field pages. Each task fetches one offset, writes the page's columns as
	/// output rows, and LL then adds those rows to the columns list shared with DjP.
	/// </summary>
	internal sealed class DjS : Yj, Djq<int> {
		private string catalog;
		private string tableName;
		private string url;
		private Egx<DIw> columns;
		private int options;
		private bool expandMultiInstance;

		public DjS(string catalog, string tableName, string url, Egx<DIw> columns, int options, bool expandMultiInstance) {
			this.catalog = catalog;
			this.tableName = tableName;
			this.url = url;
			this.columns = columns;
			this.options = options;
			this.expandMultiInstance = expandMultiInstance;
		}

		public void Lv(DIw request, int offset) {
			request.vL("URL", Djf.H(url, offset));
		}

		public void LL(DIw row, int offset) {
			columns.Add(row);
		}

		public void Lc(fbM context, DIw request) {
			Egx<string> repeatPaths = new Egx<string>();
			repeatPaths.Add("/data");
			DjD fieldRequest = new DjD();
			try {
				fieldRequest.R(context, request, this, repeatPaths, null, 2);
			} catch (Exception ex) {
				throw DND.D(ex);
			}
		}

		/// <summary>
		/// Each field may become several rows, one per column from DjP.S.
		/// </summary>
		public void uT(fbM context) {
			DIw field = context.jP();
			DjK.O(field);
			if ((options & 2) != 0 && Hw.HY(field.Kx("type"), "Multi-instance")) {
				return;
			}
			DIw[] fieldColumns = DjP.S(context, field, catalog, tableName, expandMultiInstance);
			foreach (DIw column in fieldColumns) {
				context.jP().Kc(false);
				Hw.kB(column, context.jP(), false);
				context.jL();
			}
		}
	}

	/// <summary>
	/// Handler for field-detail queries. For each alias it records in b whether the field has
	/// neither built-in prompts nor a calculation.
	/// </summary>
	internal sealed class DjA : Yj, Djq<Djx> {
		public void Lv(DIw request, Djx query) {
			request.vL("URL", query.b);
			request.vL("PostData", Djj.H(query.i));
		}

		public void LL(DIw row, Djx query) {
			string alias = row.Kx("alias");
			// "simple" is true only when both the prompts and calculation arrays are empty.
			bool simple = row.KP("prompts") == 0 && row.KP("calculation") == 0;
			b.xK(alias, simple);
		}

		public void Lc(fbM context, DIw request) {
			Egx<string> repeatPaths = new Egx<string>();
			repeatPaths.Add("/data");
			DfU paths = new DfU();
			paths.g("/data/built_InPrompts/id", "prompts");
			paths.g("/data/calculatedFieldFunction/id", "calculation");
			paths.g("/data/WQLAlias", "alias");
			DjD fieldRequest = new DjD();
			try {
				fieldRequest.R(context, request, this, repeatPaths, paths, 2);
			} catch (Exception ex) {
				throw DND.D(ex);
			}
		}

		/// <summary>
		/// Each parsed row is passed on as output so DjY can hand it to LL.
		/// </summary>
		public void uT(fbM context) {
			DjK.O(context.jP());
			context.jL();
		}

		public fgH<string, bool> b = new fgH<string, bool>();
	}

	/// <summary>
	/// Orders the ID column first, then the index column (only when hasIndexColumn is set),
	/// last-updated, required prompts, optional prompts and finally plain columns. Within a rank,
	/// names are compared ignoring case.
	/// </summary>
	internal sealed class Djg : IComparer {
		private bool hasIndexColumn;

		public Djg(bool hasIndexColumn) {
			this.hasIndexColumn = hasIndexColumn;
		}

		public int Compare(object x, object y) {
			DIw first = (DIw) x;
			DIw second = (DIw) y;
			int firstRank = Rank(first);
			int secondRank = Rank(second);
			int result;
			if (firstRank == secondRank) {
				try {
					string firstName = first.Kx("ColumnName");
					string secondName = second.Kx("ColumnName");
					result = Hw.IT(firstName.ToLower(), secondName.ToLower());
				} catch (wv) {
					result = 0;
				}
			} else {
				result = firstRank - secondRank;
			}
			return result;
		}

		private int Rank(DIw column) {
			int rank;
			try {
				bool isPrompt = !Hw.Fe(column.Kx("other:PromptName"));
				bool isOptional = Hw.Hs(column.Kx("other:PromptOptional"), true);
				string name = column.Kx("ColumnName");
				if (Hw.HY(name, "workdayID")) {
					rank = 0;
				} else if (hasIndexColumn && Hw.HY(name, "workdayIDIndex")) {
					rank = 1;
				} else if (Hw.HY(name, "lastFunctionallyUpdated")) {
					rank = 2;
				} else if (isPrompt) {
					rank = isOptional ? 4 : 3;
				} else {
					rank = 5;
				}
				
			} catch (wv) {
				// A column whose rank cannot be worked out is sorted last.
				rank = 99;
			}
			return rank;
		}
	}

	/// <summary>
	/// Pairs a request URL (b) with its query text (i) for one DjA task.
	/// </summary>
	internal sealed class Djx {
		public readonly string b;
		public readonly string i;
		internal Djx(string url, string query) {
			b = url;
			i = query;
		}
	}

}
