/*
 * Runs an N1QL query and turns the streamed JSON result into data rows, schema rows and child
 * table rows, according to the comma-separated mode setting. Execute reads the settings, builds
 * the requested column list and creates either a QueryResultHandler or a ChildTableParser, then
 * runs the query with this object passed as the sink. Bytes handed to ReceiveBytes feed the
 * JsonStreamReader built with this object as its text sink, and text reaching WriteChars goes to
 * the chosen parser. ProcessRow, reached from OnStreamEvent for the child parser, samples early
 * rows for column types and writes data rows. Errors caught inside callbacks are parked in
 * PendingError and rethrown from ProcessRow or at the end of Execute.
 */
using System;

namespace App.Counters {
	// Runs an N1QL query and emits its schema, child tables and data rows
	internal class ExecuteN1qlCommand : RestRequestBase, IProcedure, IJsonCollector, IResponseSink, ITextSink {
		private ChildTableParser childParser;
		private QueryResultHandler resultHandler;

		private ItemList<QualifiedIdentifier> columns;
		private bool detectTypes;
		private JsonStreamReader reader;
		/// <summary>
		/// Created only when usejoinindexes is set; when it is null, registry keys are simply
		/// lowercased.
		/// </summary>
		private KeyValueMap<string, string> joinIndexNames;
		private ColumnRegistry columnRegistry;
		private int truncateLength;
		private KeyValueMap<string, string> friendlyNames;
		/// <summary>
		/// Counts down once per row in ProcessRow. While it is positive, rows feed the column
		/// registry, and reaching zero there triggers schema and child table output. If it stays
		/// positive, Execute emits them at the end instead, so they appear once. Starting at 0
		/// skips that output entirely.
		/// </summary>
		private int rowScanDepth;
		private bool includeData;
		private bool includeSchema;
		private bool includeChildTables;
		private bool includePathSpecs;
		private bool numericStrings;
		/// <summary>
		/// Rows added to the current page; compared with the page size to decide when to commit.
		/// </summary>
		private int bufferedCount;
		/// <summary>
		/// Current write buffer from pageExchange. It is null between pages, so the next row
		/// acquires a fresh buffer.
		/// </summary>
		private ItemList<System.Collections.ArrayList> pageRows;
		private PageExchange pageExchange;
		private bool useRowBuffer;
		private UserInputStore schemaColumns;
		private UserInputStore childTableColumns;


		public string Help(){
			string rsainfo = "";


			return rsainfo;
		}

		public void Execute(ProcedureSession rc) {
			// Checks that the required inputs are present
			SetRequestContext(rc);
			RequireSetting("ExecuteN1QL", "query");
			RequireSetting("ExecuteN1QL", "mode");

			rowScanDepth = KeywordValidator.ty(rc.YG("RowScanDepth"), 100);
			// A negative RowScanDepth falls back to the value read from Pagesize.
			if(rowScanDepth < 0) {
				rowScanDepth = KeywordValidator.ty(rc.YG("Pagesize"), 1000);
			}
			detectTypes = KeywordValidator.tG(rc.YG("typedetection"), true);
			useRowBuffer = KeywordValidator.tG(rc.YG("userowbuffer"), false);
			truncateLength = KeywordValidator.ty(rc.YG("truncatecolumnnames"), -1);
			numericStrings = KeywordValidator.tG(rc.YG("NumericStrings"), true);
			bufferedCount = 0;
			if(useRowBuffer) {
				SynchronizedCache ss = (SynchronizedCache)(rc.fJ("statestore"));
				pageExchange = ((PageExchange)ss.GetEntry("rowbuffer"));
			}
			bool schemaonly = KeywordValidator.tG(rc.YG("schemaonly"), false);
			bool pushsuccess = KeywordValidator.tG(rc.YG("pushsuccess"), false);
			bool usejoinindexes = KeywordValidator.tG(rc.YG("usejoinindexes"), false);
			bool ignorechildaggs = KeywordValidator.tG(rc.YG("IgnoreChildAggregates"), false);
			columnRegistry = new ColumnRegistry();
			friendlyNames = new KeyValueMap<string, string>();
			string cs = rc.YG("ChildSeparator");
			// The mode is lowercased before comparison, so Schema and schema behave alike. Each
			// matching item enables one output, and unknown items are ignored.
			string[] mdstr = KeywordValidator.xJ(rc.YG("mode").ToLower(), ',');
			this.includeData = false;
			includeSchema = false;
			includeChildTables = false;
			includePathSpecs = false;
			foreach(string amode in mdstr) {
				if(amode.Equals("schema")) {
					includeSchema = true;
				}
				if(amode.Equals("pathspecs")) {
					includePathSpecs = true;
				}
				if(amode.Equals("data")) {
					this.includeData = true;
				}
				if(amode.Equals("child_tables")) {
					includeChildTables = true;
				}
			}

			// Collects the requested columns
			if(usejoinindexes) {
				joinIndexNames = new KeyValueMap<string, string>();
			}
			this.columns = new ItemList<QualifiedIdentifier>();
			ArgumentMap resprq = rc.TR();
			int j = 0;
			// Builds one QualifiedIdentifier per loop index, reading tableorder, columnorder and
			// typeoverride at the same index j. The -99 default is the sentinel EmitSchema checks
			// to choose sampled types.
			while(j < resprq.fc("columnorder")) {
				String tablename = resprq.MT("tableorder", j);
				String colname = resprq.MT("columnorder", j);
				int typeoverride = KeywordValidator.ty(resprq.MT("typeoverride", j), -99);
				QualifiedIdentifier colbound = new QualifiedIdentifier(usejoinindexes, tablename, colname, typeoverride);
				this.columns.Add(colbound);
				if(usejoinindexes) {
					// Maps the bare column name to the lowercased qualified name. RegistryKey and
					// ProcessRow look keys up here before falling back to lowercasing.
					joinIndexNames.g(colname, colbound.QualifiedName().ToLower());
				}
				j++;
			}
			// Defines the schema and child table output columns
			this.schemaColumns = new UserInputStore();
			// The position numbers fix the column order, and EmitSchemaRow adds its values in that
			// same order.
			schemaColumns.t("@isschema", 0);
			schemaColumns.t("TableName", 1);
			schemaColumns.t("ColumnName", 2);
			schemaColumns.t("DataTypeName", 3);
			schemaColumns.t(RestRequestBase.PathSpecTag, 4);
			schemaColumns.t(RestRequestBase.FieldTag, 5);
			this.childTableColumns = new UserInputStore();
			// Same positional contract for the rows EmitChildTables writes.
			childTableColumns.t(RestRequestBase.IsChildTableTag, 0);
			childTableColumns.t(RestRequestBase.ChildPathTag, 1);
			childTableColumns.t(RestRequestBase.PathSpecTag, 2);
			childTableColumns.t(RestRequestBase.IsArrayTag, 3);

			// Prepares the result readers unless only the schema is requested
			if(!schemaonly) {
				reader = new JsonStreamReader("UTF-8", (ITextSink)this);
				string docatt = rc.YG("documentattribute");
				if(!(KeywordValidator.ji(docatt))) {
					// Reads plain documents from the given document attribute
					resultHandler = new QueryResultHandler(this, docatt, joinIndexNames);
				} else {
					// Without a document attribute, the child parser is used only when pathspecs
					// or child_tables is in the mode. At most one of childParser and resultHandler
					// is created, and neither when schemaonly is set.
					if(includePathSpecs || includeChildTables) {
						childParser = new ChildTableParser(rc, cs, ignorechildaggs);
					} else {
						// Reads plain documents if no document attribute is given
						resultHandler = new QueryResultHandler(this, null, joinIndexNames);
					}
				}
			}
			if(childParser != null) {
				// FlattenObjects and FlattenArrays apply only when data is not requested; with
				// data, they are forced to false and 0.
				if(!this.includeData) {
					childParser.v(KeywordValidator.tG(rc.YG("FlattenObjects"), true));
					childParser.F(KeywordValidator.ty(rc.YG("FlattenArrays"), 0));
				} else {
					childParser.v(false);
					childParser.F(0);
				}
				// Only the first character of PeriodsSeparator is used.
				childParser.y((rc.YG("PeriodsSeparator"))[0]);
				childParser.H(false);
				childParser.D(this);
				childParser.S(false);
				childParser.B(true);
				((PathSplitter)childParser).j("$.results");
			}
			Exception queryError = null;
			// A query failure is held rather than thrown so the parser or handler and the reader
			// below are still finished. Errors from those steps are thrown first and take
			// precedence.
			if(!schemaonly) {
				try {
					ExecuteQuery(rc.YG("query"), this);
				} catch(Exception ex) {
					queryError = ex;
				}
			}
			if(childParser != null) {
				childParser.F();
			} else if(resultHandler != null) {
				resultHandler.ThrowIfFailed();
			}
			if(reader != null) {
				try {
					reader.v();
				} catch(Exception ex) {
					throw new ComparisonException("Couchbase", "Error receiving data: " + KeywordValidator.Mq(ex), ex);
				}
			}
			// Throws an exception if received
			if(queryError != null) {
				throw new ComparisonException("Couchbase", "Error receiving data: " + KeywordValidator.Mq(queryError), queryError);
			}
			// Errors parked by callbacks are reported after the query error. A ComparisonException
			// is rethrown unchanged, and anything else is wrapped.
			if(PendingError != null) {
				if(PendingError is ComparisonException) {
					throw (ComparisonException)(PendingError);
				} else {
					throw new ComparisonException("Couchbase", "Error receiving data: " + KeywordValidator.Mq(PendingError), PendingError);
				}
			}
			// Emits schema and child_table messages to the output buffer
			if(rowScanDepth > 0) {
				if(includeSchema) {
					EmitSchema(rc);
				}
				if(includeChildTables) {
					EmitChildTables(rc);
				}
			}
			// Flushes rest of the received rowbuffer if userowbuffer is true
			if(pageRows != null && pageRows.GetCount() > 0) {
				this.pageExchange.CommitWrite();
				rc.Te();
			}
			// Pushes a success message if pushsuccess is true
			if(pushsuccess) {
				rc.ba("success", "true");
				rc.Te();
			}
		}

		// Method for sending schema to the output buffer
		private void EmitSchema(ProcedureSession session){
			// With requested columns, one row is written per column in request order. Otherwise
			// one row is written per registry key, with the friendly name used as both column name
			// and field path and an empty table name.
			KeyValueMap<string, ColumnInfo> infos = columnRegistry.L();
			if(this.columns.GetCount() > 0) {
				ItemEnumerator<QualifiedIdentifier> iter = this.columns.GetIterator();
				while(iter.MoveNext()) {
					QualifiedIdentifier column = iter.Current;
					string tableName = KeywordValidator.tQ(column.Schema, "");
					// -99 means no type override, so the sampled registry type is used, or string
					// when nothing was sampled. Other values go through DataTypeMapper.
					if(column.Length == -99) {
						ColumnInfo info = infos.r(RegistryKey(column));
						string dataType = info == null ? null : info.W();
						string fieldPath = info == null ? "" : info.C();
						EmitSchemaRow(session, tableName, column.Name, dataType, fieldPath);
					} else {
						ColumnInfo info = infos.r(RegistryKey(column));
						string fieldPath = info == null ? "" : info.C();
						EmitSchemaRow(session, tableName, column.Name, DataTypeMapper.m(column.Length), fieldPath);
					}
				}
			} else {
				foreach(string key  in columnRegistry.o()) {
					ColumnInfo info = infos.r(key);
					string dataType = info == null ? null : info.W();
					string name = KeywordValidator.tQ(friendlyNames.r(key), "");
					EmitSchemaRow(session, "", name, dataType, name);
				}
			}
		}

		// Returns the key under which ProcessRow registers the column
		private string RegistryKey(QualifiedIdentifier column){
			string key = column.QualifiedName();
			if (joinIndexNames != null && joinIndexNames.ContainsKey(key)) {
				return joinIndexNames.r(key);
			}
			return key.ToLower();
		}

		// Emits a schema line
		private void EmitSchemaRow(ProcedureSession session, string tableName, string columnName, string dataType, string fieldPath){
			// The type falls back to string when detection is off or the type is unknown. The
			// field path is left empty whenever the type is unknown.
			ResultRow addrow = new ResultRow();
			addrow.Add("true");
			addrow.Add(tableName);
			addrow.Add(CouchbaseContext.TruncateIdentifier(columnName, truncateLength));
			if(detectTypes && dataType != null) {
				addrow.Add(dataType);
			} else {
				addrow.Add("string");
			}
			if(childParser != null) {
				// The path spec column is filled only when a child parser exists.
				addrow.Add(childParser.GetAlias(columnName));
			} else {
				addrow.Add("");
			}
			if(dataType != null) {
				addrow.Add(fieldPath);
			} else {
				addrow.Add("");
			}
			ArgumentMap output = session.Tc();
			output.fK(true);
			output.fY(schemaColumns);
			output.ff(addrow);
			// Flushes the result
			session.Te();
		}

		// Method for sending child table info to the output buffer
		private void EmitChildTables(ProcedureSession session){
			// Returns without output when the result handler path was chosen.
			if(childParser == null) {
				return;
			}
			KeyValueMap<string, ChildPathInfo> tables = childParser.GetChildTables();
			foreach(string key  in KeywordValidator.ii<ChildPathInfo>(tables)) {
				ChildPathInfo info = tables.r(key);
				ResultRow row = new ResultRow();
				// Values are positional: FieldPath fills ChildPathTag, ParentPath fills
				// PathSpecTag and IsArray fills IsArrayTag, as laid out in Execute.
				row.Add("true");
				row.Add(info.FieldPath);
				row.Add(info.ParentPath);
				row.Add(info.IsArray? "true": "false");
				ArgumentMap output = session.Tc();
				output.fK(true);
				output.fY(this.childTableColumns);
				output.ff(row);
				// Flushes the result
				session.Te();
			}
		}

		// Recieves a flattened JSON object.
		public void ProcessRow(KeyValueMap<string, string> hsFriendlyNames, System.Collections.Hashtable ht, System.Collections.ArrayList alData, bool[] value_was_initially_quoted){
			// Only rows arriving while the counter is positive feed the registry. The error check
			// and data output below run for every row.
			if(rowScanDepth > 0){
				rowScanDepth--;

				// Handles the schema
				if(includeSchema){
					// Sends column schema per table
					if(this.columns.GetCount() > 0) {
						ItemEnumerator<QualifiedIdentifier> iter = this.columns.GetIterator();
						while(iter.MoveNext()) {
							QualifiedIdentifier column = iter.Current;
							string key = column.QualifiedName();
							if (joinIndexNames != null && joinIndexNames.ContainsKey(key)) {
								key = joinIndexNames.r(key);
                            } else {
								key = key.ToLower();
							}
							bool isString = false;
							string value;
							// A requested column missing from this row registers a null value.
							// When the quoted flags are absent, as for rows from OnStreamEvent,
							// UnquoteValue supplies the value and reports through the one-element
							// array whether it was a string.
							if(ht.ContainsKey(key)){
								int index = (int)(ht[key]);
								value = (string)(alData[index]);
								if (value_was_initially_quoted == null) {
									bool[] is_string_value = new bool[1];
									value = RestRequestBase.UnquoteValue(value, is_string_value);
									isString = is_string_value[0];
								} else {
									isString = value_was_initially_quoted[index];
								}
							}
							else{
								value = null;
							}
							columnRegistry.m(key, value);
							// EnsureStringType runs only for values flagged as strings, and only
							// when NumericStrings is false.
							if (!numericStrings && isString) {
								RestRequestBase.EnsureStringType(key, columnRegistry);
							}
						}
					}else{
						// Sends general column schema
						string[] keys = new string[ht.Count];
						// Without requested columns, every key in the row is registered and its
						// friendly name is recorded for EmitSchema's fallback branch. A key
						// missing from hsFriendlyNames uses itself as the name.
						int n = 0;
						foreach(Object keyObject in ht.Keys){
							keys[n++] = (string)keyObject;
						}
						KeywordValidator.Mh(keys);
						foreach(string key in keys){
							string friendlyName;
							if (hsFriendlyNames != null && hsFriendlyNames.ContainsKey(key)) {
								friendlyName = hsFriendlyNames.r(key);
                            } else {
								friendlyName = key;
							}
							int index = (int)(ht[key]);
							string value = (string)(alData[index]);
							bool isString = false;
							if(value != null) {
								if(value_was_initially_quoted == null) {
									bool[] is_string_value = new bool[1];
									value = RestRequestBase.UnquoteValue(value, is_string_value);
									isString = is_string_value[0];
								} else {
									isString = value_was_initially_quoted[index];
								}
							}
							columnRegistry.m(key, value);
							friendlyNames.g(key, friendlyName);
							if (!numericStrings && isString) {
								RestRequestBase.EnsureStringType(key, columnRegistry);
							}
						}
					}

					// Send schema messages and add to output buffer
					if(rowScanDepth == 0) {
						EmitSchema(Context);
					}
				}

				if(includeChildTables && rowScanDepth == 0) {
					EmitChildTables(Context);
				}
			}

			// Checked on every row so a parked callback error stops output before any further data
			// rows.
			if(PendingError != null) {
				if(PendingError is ComparisonException) {
					throw (ComparisonException)(PendingError);
				} else {
					throw new ComparisonException("Couchbase", "Error receiving data: " + KeywordValidator.Mq(PendingError), PendingError);
				}
			}
			if(includeData) {
				if(useRowBuffer) {
					if(pageRows == null) {
						// PageTable is set from the first row of each page only.
						pageExchange.PageTable = ht;
						pageRows = pageExchange.AcquireWriteBuffer();
						bufferedCount = 0;
					}
					pageRows.Add(alData);
					bufferedCount++;
					// A full page is committed and pageRows cleared. With a page size of 100,
					// commits happen after rows 100, 200 and so on.
					if(bufferedCount == pageExchange.GetPageSize()) {
						this.pageExchange.CommitWrite();
						this.Context.Te();
						pageRows = null;
					}
				} else {
					ArgumentMap output = Context.Tc();
					output.fK(true);
					output.fY(ht);
					output.ff(alData);
					// Flushes the result
					Context.Te();
				}
			}
		}

		// Processes a row produced by the child table parser
		public void OnStreamEvent(ProcedureSession session) {
			// Passes null friendly names and quoted flags, so ProcessRow uses keys as names and
			// determines string-ness through UnquoteValue.
			ArgumentMap row = session.Tc();
			this.ProcessRow(null, row.TV(), row.Ta(), null);
		}
		public void ReceiveBytes(int kind, byte[] buffer, int offset, int count) {
			// Only kind 1 data reaches the reader. A reader failure overwrites PendingError and
			// surfaces at the next ProcessRow or at the end of Execute.
			if (kind == 1) {
				try
				{
					reader.N(buffer, offset, count);
                }
				catch (Exception ex)
				{
					PendingError = ex;
				}
			}
		}
		public void OnHeaderReceived(string name, string value) {
			// The content-type value is handed to the child parser and is not passed on when the
			// result handler is in use.
			if (KeywordValidator.tw(name, "content-type") && childParser != null) {
				childParser.C(value);
			}
		}
		public void OnError(int code, string message) {
			// Keeps only the first nonzero error, with its code turned into text as the
			// exception's first argument.
			if (code != 0 && PendingError == null) {
				PendingError = new ComparisonException("" + code, message);
			}
		}
		/// <summary>
		/// This and the following sink callbacks are no-ops, so status lines, warnings and column
		/// metadata do not affect the output.
		/// </summary>
		public void OnResponseStatus(int code, string description) {
		}
		public void OnNameToken(string name, int position, string value) {
		}
		public void OnDepthChange(int depth) {
		}
		public void OnWarning(int code, string message)	 {
		}
		public void OnErrorDetail(int code, string message, string detail) {
		}
		public void OnColumnFlags(string name, bool[] flags) {
		}
		public void OnColumnValue(String name, String value, String type, String path, String format, bool isNull)
		{
		}

		public void ReceiveBytes(byte[] data, String name, String type, String path, bool[] flags)
		{
		}
		public void OnText(String text){
		}

		public void OnRowCount(int count)
		{ }
		public void OnNamedValue(String name, int position, String value)
		{
		}
		public void WriteChars(char[] buffer, int offset, int count)
		{
			// Text goes to the child parser when one exists, otherwise to the result handler. Only
			// ComparisonException is parked; other exceptions propagate to the caller.
			try {
				if (childParser != null) {
					childParser.j(buffer, offset, count);
				} else {
					resultHandler.WriteChars(buffer, offset, count);
				}
			} catch (ComparisonException ex) {
				PendingError = ex;
            }
		}
	}
}
