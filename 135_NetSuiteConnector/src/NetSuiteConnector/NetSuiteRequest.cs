/*
 * Builds the SOAP record XML that NetSuite write operations send, sends it with session handling
 * and retries, and turns returned aggregate XML and temporary-table rows back into result rows.
 * InitializeCore must run first: it fills the shared Context, Record, Connection, Client and Query
 * fields that nearly every later method reads. On the write side, BuildRecordList and
 * BuildInsertRequest build one platformMsgs:record fragment per input row. They then send the
 * fragments through ExecuteSync, or queue them with SendBatches and collect the results in
 * ProcessBatchResults. On the read side, BuildSearchResults, ExpandTempTable and SerializeRecord
 * re-serialize nested XML against the QueryNode metadata tree. Several PathTracker fields are
 * scratch buffers that these methods share across calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace NetSuiteConnector
{
	/// <summary>
	/// Instances keep per-request state (Record, Connection, Client, the cached search suffix and
	/// the scratch buffers), so one instance serves one initialized context at a time.
	/// </summary>
	internal class NetSuiteRequest
	{
		/// <summary>
		/// Session pool created in InitializeCore only when initializeClient is true. When it stays
		/// null, ExecuteWithRetry skips session acquisition, cookie application, release and idle
		/// marking, and a SESSION_TIMED_OUT fault is then never retried.
		/// </summary>
		protected internal NetSuiteSessionPool Client;

		/// <summary>
		/// Equivalent to InitializeCore with initializeClient true, so each call replaces Client
		/// with a new NetSuiteSessionPool built from the context's connection.
		/// </summary>
		protected internal void Initialize(ConfigSource context)
		{
			this.InitializeCore(context, true);
		}

		/// <summary>
		/// The order matters: Context and Record are set first, Connection must be read before the
		/// pool, the OAuth parameters and the retry setting use it, and OnInitialize runs last so
		/// overrides see every field filled.
		/// </summary>
		protected internal void InitializeCore(ConfigSource context, bool initializeClient)
		{
			this.Context = context;
			this.Record = context.Pq();
			// Record is the row that later request methods send. Its entries from Pm() are merged
			// here before any request-specific keys are added below.
			StringUtil.mD(context.Pm(), this.Record, false);
			// Passes the fault-string and fault-detail-code paths together with the
			// concurrent-limit and request-blocked marker lists in "CONTAINS" mode.
			// AddContainsFilter makes the same call with the general fault-string and exception
			// marker lists instead.
			StringUtil.f(this.Record, ProviderConstants2.FaultStringPath, ProviderConstants2.FaultDetailCodePath, ProviderConstants2.ConcurrentLimitFaultPaths, ProviderConstants2.RequestBlockedMarkers, "CONTAINS");
			// A direct cast, so a context entry of another type throws InvalidCastException here,
			// before any request is built.
			this.Connection = (DataConnection)context.nB("connection");
			if (initializeClient)
			{
				// With initializeClient false, Client keeps whatever value it already had.
				this.Client = new NetSuiteSessionPool(this.Connection);
			}
			this.Query = (SqlParser)context.nB("query");
			// Applies the connection's authentication parameters to Record before the
			// sensitive-parameter list and the retry setting are read, so both are present
			// whatever the request type is.
			NetSuiteOAuth.ApplyConnectionParameters(context, this.Record, this.Connection);
			// Names the password, consumer key and token parameters as one comma-separated value,
			// under the Record key that lists sensitive URL parameters.
			this.Record.qB("sensitiveurlparams", "platformCore:password,platformCore:consumerKey,platformCore:token");
			// maxRetries keeps its field default of 2 unless the retry setting has a string value.
			// Even then the current value is passed as the fallback to GetIntSetting.
			if (!StringUtil.Ot(this.Connection.GetStringProperty(ProviderConstants2.MaximumRequestRetriesSetting)))
			{
				this.maxRetries = this.Connection.GetIntSetting(ProviderConstants2.MaximumRequestRetriesSetting, this.maxRetries);
			}
			// One connection flag turns on three Record entries together: exact aggregate pushing,
			// tag printing and prefix removal from the exact XML.
			if (this.Connection.GetBoolSetting(ProviderConstants2.PushExactNetsuiteXmlSetting, false))
			{
				this.Record.qB("pushexactnetsuiteaggregates", "true");
				this.Record.qB("printtags", "true");
				this.Record.qB("removeprefixesfromexactxml", "true");
			}
			this.OnInitialize(context);
		}

		/// <summary>
		/// Extension point called at the end of InitializeCore. The base version only performs the
		/// SearchDate type lookup, so overrides that skip the base call also skip that lookup.
		/// </summary>
		protected virtual void OnInitialize(ConfigSource context)
		{
			NetSuiteRequest.SendSearchDateType(context);
		}

		/// <summary>
		/// Repeats the StringUtil.f registration from InitializeCore, using the general
		/// fault-string path list and exception markers in place of the concurrent-limit and
		/// request-blocked lists.
		/// </summary>
		protected internal void AddContainsFilter()
		{
			StringUtil.f(this.Record, ProviderConstants2.FaultStringPath, ProviderConstants2.FaultDetailCodePath, ProviderConstants2.FaultStringPaths, ProviderConstants2.ExceptionMarkers, "CONTAINS");
		}

		/// <summary>
		/// Does work only when MetadataGenerator has no metadata for the connection's version. It
		/// then builds a separate row with the fault paths and authentication parameters, marks its
		/// "type" as "SearchDate", and runs a RecordTypeMapper request through the context. The
		/// context must be a SearchContext, or the cast throws.
		/// </summary>
		protected internal static void SendSearchDateType(ConfigSource context)
		{
			DataConnection connection = (DataConnection)context.nB("connection");
			if (MetadataGenerator.LoadMetadata(NetSuiteRequest.GetNsVersionFromConnection(connection)) == null)
			{
				SearchRow row = context.Pq();
				StringUtil.XG(row, ProviderConstants2.FaultStringPath, ProviderConstants2.FaultDetailCodePath);
				NetSuiteOAuth.ApplyConnectionParameters(context, row, connection);
				row.qB("type", "SearchDate");
				((SearchContext)context).qa(new RecordTypeMapper(), row);
				row.Fj("type");
			}
		}

		public void LogMessageDetails(ConfigSource context, string message, string details)
		{
			this.LogMessage(context, message);
		}

		/// <summary>
		/// The request context is fetched again from Connection on each call and kept in logger. A
		/// null result makes the call a no-op, so messages are lost silently when no request
		/// context exists.
		/// </summary>
		public void LogMessage(ConfigSource context, string message)
		{
			this.logger = this.Connection.GetRequestContext();
			if (this.logger != null)
			{
				this.logger.c(2, LogCategory.Cp, message, new object[0]);
			}
		}

		/// <summary>
		/// Only values containing a hyphen or an underscore are rewritten, by upper-casing and
		/// turning hyphens into underscores. For example, "sales-order_item" becomes
		/// "SALES_ORDER_ITEM", while "salesOrder" is returned unchanged. A null value throws
		/// NullReferenceException at Contains.
		/// </summary>
		public static string ToEnumName(string value)
		{
			if (value.Contains("-") || value.Contains("_"))
			{
				value = value.ToUpper().Replace('-', '_');
			}
			return value;
		}

		/// <summary>
		/// addHeaders false: AddAuthentication leaves the credentials in the row unless the version
		/// and session rule strips them, and after success ClearCookies handles the "cookies" key.
		/// </summary>
		protected internal void ExecuteSync(IRecordHandler handler, ConfigSource context, SearchRow row, IResultSink sink)
		{
			this.Execute(handler, context, row, sink, 0, false);
		}

		/// <summary>
		/// addHeaders true: AddAuthentication strips user and password and may add an NLAuth
		/// "authentication" value, and after success ClearCookies handles "cookiename" and
		/// "cookievalue" instead of "cookies".
		/// </summary>
		protected internal void ExecuteAsync(IRecordHandler handler, ConfigSource context, SearchRow row, IResultSink sink)
		{
			this.Execute(handler, context, row, sink, 0, true);
		}

		/// <summary>
		/// Binds the instance's Client, maxRetries and Connection to the static ExecuteWithRetry,
		/// starting from the retry count it is given (0 from both public entry points).
		/// </summary>
		private void Execute(IRecordHandler handler, ConfigSource context, SearchRow row, IResultSink sink, int retries, bool addHeaders)
		{
			NetSuiteRequest.ExecuteWithRetry(handler, context, row, sink, retries, addHeaders, this.Client, this.maxRetries, this.Connection);
		}

		/// <summary>
		/// Runs one request with session reuse. It validates authentication, takes a session from
		/// the pool, applies its cookies, adds authentication, advances paging for
		/// SearchPageRequest, and dispatches through the context. A SESSION_TIMED_OUT fault
		/// releases that session and recurses with retries plus one, so with the default maxRetries
		/// of 2 a request runs at most three times. Each recursion level still runs its own finally
		/// block for its own session string.
		/// </summary>
		public static void ExecuteWithRetry(IRecordHandler handler, ConfigSource context, SearchRow row, IResultSink sink, int retries, bool addHeaders, NetSuiteSessionPool pool, int maxRetries, DataConnection connection)
		{
			NetSuiteOAuth.ValidateAuthentication(connection);
			// Starts empty so that, when there is no pool or AcquireSession throws, the finally
			// block and the retry test both work on the empty value rather than on an unassigned
			// one.
			string sessionCookies = "";
			try
			{
				if (pool != null)
				{
					sessionCookies = pool.AcquireSession(context, row);
					// The literal "sessionlock" result is not parsed as cookies. It is still the
					// value passed to MarkSessionIdle in finally, and to ReleaseSession if a
					// timeout retry happens.
					if (!"sessionlock".Equals(sessionCookies) && !StringUtil.Ot(sessionCookies))
					{
						NetSuiteRequest.ApplyCookies(sessionCookies, row);
					}
				}
				NetSuiteRequest.AddAuthentication(connection, row, addHeaders);
				// For SearchPageRequest only, the page provider is advanced when the row's page
				// index is below the stored page object's Level. For example, pageindex 2 with
				// Level 5 hands "3" to WS. A missing index read as -1 hands "0".
				if (handler is SearchPageRequest)
				{
					StateStore stateStore = (StateStore)context.nB("statestore");
					MetadataOptions pageInfo = (MetadataOptions)stateStore.qY("pageobj");
					PageProvider pageProvider = (PageProvider)context.nB("pageprovider");
					int pageIndex = StringUtil.yU(row.Fa("pageindex"), -1);
					if (pageInfo != null && pageIndex < pageInfo.Level)
					{
						pageProvider.WS(string.Concat(pageIndex + 1));
					}
				}
				// With a sink, the handler's output goes through Wh together with a fresh row from
				// Pq(). Without one, qW is used and the caller reads results some other way.
				if (sink != null)
				{
					context.Wh(handler, row, sink, context.Pq());
				}
				else
				{
					context.qW(handler, row);
				}
			}
			catch (ConnectorException2 ex)
			{
				string message = StringUtil.kl(ex);
				// All three conditions are needed to retry. The fault text must contain
				// SESSION_TIMED_OUT, the retry budget must not be used up, and a session string
				// must have been obtained, since ReleaseSession needs it. The count is
				// pre-incremented, so the nested call sees retries + 1.
				if (message.Contains("SESSION_TIMED_OUT") && retries < maxRetries && !StringUtil.Ot(sessionCookies))
				{
					pool.ReleaseSession(sessionCookies, context, connection, row);
					NetSuiteRequest.ExecuteWithRetry(handler, context, row, sink, ++retries, addHeaders, pool, maxRetries, connection);
				}
				else
				{
					// Concurrent-session and request-blocked faults are rethrown wrapped in Fu,
					// unless ex already is one. Any other fault is rethrown with "throw;", which
					// keeps its original stack trace.
					if ((message.Contains("WS_CONCUR_SESSION_DISALLWD") || message.Contains("WS_REQUEST_BLOCKED")) && !(ex is Fu))
					{
						throw new Fu(ex);
					}
					throw;
				}
			}
			finally
			{
				// Runs on success, on rethrow and after a nested retry returns, so each acquired
				// session string, including an empty or "sessionlock" one, is handed back to the
				// pool exactly once per call level.
				if (pool != null)
				{
					pool.MarkSessionIdle(sessionCookies, context, connection, row);
				}
			}
			// Only reached when no exception escaped, so cookie entries stay on the row after a
			// failed request.
			NetSuiteRequest.ClearCookies(addHeaders, row);
		}

		/// <summary>
		/// Prepares a batch query for QueueBatch: the query comes from the context for this handler
		/// and row, and the connection's "Timeout" setting (300 when unset) is passed to FF.
		/// </summary>
		private tJd CreateBatchQuery(IRecordHandler handler, ConfigSource context, SearchRow row)
		{
			tJd query = context.qm(handler, row);
			query.FS(200);
			query.FF(this.Connection.GetIntSetting("Timeout", 300));
			query.Fv(0);
			return query;
		}

		/// <summary>
		/// Only the ";"-separated pieces that contain "=" are used, and only the first two
		/// "="-separated parts of each piece are passed on to TypeMapper.u with the row.
		/// </summary>
		public static void ApplyCookies(string sessionCookiesString, SearchRow info)
		{
			foreach (string cookie in StringUtil.fo(sessionCookiesString, ";"))
			{
				if (cookie.IndexOf("=") > -1)
				{
					string[] parts = StringUtil.fo(cookie, "=");
					TypeMapper.u(info, parts[0], parts[1]);
				}
			}
		}

		/// <summary>
		/// The keys depend on the same addHeaders flag that chose the authentication mode, so the
		/// cleanup matches how the cookies were applied.
		/// </summary>
		private static void ClearCookies(bool addHeaders, SearchRow info)
		{
			if (addHeaders)
			{
				info.Fj("cookiename");
				info.Fj("cookievalue");
				return;
			}
			info.Fj("cookies");
		}

		/// <summary>
		/// Resolves the table through the connection's configured NetSuite version, with join
		/// tables included, so only BranchNode tables whose Child has the Prefix "Record" can
		/// match.
		/// </summary>
		protected internal QueryNode FindRecordModel(string tableName)
		{
			QueryNode model = NetSuiteRequest.FindTableByPath(tableName, NetSuiteRequest.GetNsVersionFromConnection(this.Connection), true);
			return model;
		}

		/// <summary>
		/// Scans the version's metadata in cursor order and returns the first table whose Prefix
		/// matches tableName under TextSlicer.cm. With includeJoinTables true, only BranchNode
		/// tables whose Child has the Prefix "Record" qualify, and all others are skipped rather
		/// than tested by name. With false, every table is tested by name. No match throws "The {0}
		/// table is not defined."
		/// </summary>
		public static QueryNode FindTableByPath(string tableName, string version, bool includeJoinTables)
		{
			LookupTable<string, QueryNode> tables = MetadataGenerator.LoadMetadata(version);
			QueryNode found = null;
			ConnectionStringCursor enumerator = tables.J();
			while (enumerator.Ea())
			{
				string key = (string)enumerator.EL();
				QueryNode table = tables.w(key);
				if (includeJoinTables && table.Child != null && table.Child.Prefix.Equals("Record"))
				{
					if (table is BranchNode && TextSlicer.cm(tableName, table.Prefix))
					{
						found = table;
						break;
					}
				}
				else if (!includeJoinTables && TextSlicer.cm(tableName, table.Prefix))
				{
					found = table;
					break;
				}
			}
			if (found == null)
			{
				throw ErrorMessages2.CreateException("Core", "The {0} table is not defined.", new object[]
				{
					tableName
				});
			}
			return found;
		}

		/// <summary>
		/// Builds a fresh BranchNode copy of the record metadata and fills it with one field path
		/// per selected column that has an internal column name. Column metadata comes either from
		/// the precomputed columns array (ClassifyColumns ran with a custom field list name) or
		/// from selectColumns, through row names sorted with ColumnKey. When propNames is passed,
		/// columns must be passed too, because the sorted keys are only built when propNames is
		/// null.
		/// </summary>
		private QueryNode BuildRecordModel(SearchRow row, LookupTable<string, ColumnDefinition2> selectColumns, QueryNode record, string[] propNames, int[] propIndexes, ColumnDefinition2[] columns, PrefixMatcher[] matchers)
		{
			QueryNode model = new BranchNode();
			record.CopyTo(model);
			ItemList<KeyBase> keys = null;
			if (propNames == null)
			{
				propNames = row.Ph();
				keys = new ItemList<KeyBase>();
				foreach (string name in propNames)
				{
					SortedInserter.InsertSorted(keys, new NetSuiteRequest.ColumnKey(name), false, false);
				}
			}
			for (int i = 0; i < propNames.Length; i++)
			{
				// Columns whose names are absent from selectColumns are skipped in the keyed mode.
				// In the array mode every entry is used.
				if (columns != null || selectColumns.ContainsKey(keys.qP(i).IB()))
				{
					ColumnDefinition2 column = (columns != null) ? columns[i] : selectColumns.w(keys.qP(i).IB());
					string columnName = column.M();
					string internalColumnName = column.go("other:internalcolumnname");
					if (!StringUtil.Ot(internalColumnName))
					{
						string path = internalColumnName;
						string suffix = "";
						bool indexed = false;
						string fieldName = StringUtil.Og(columnName);
						// Without precomputed matchers, the comma-separated internal path is grown
						// one segment at a time until HasTransactionalPath reports a transactional
						// level. That prefix becomes the indexed part and the rest becomes the
						// suffix. For example, with "itemList,item,quantity" where "itemList"
						// qualifies, path is "itemList" and suffix is ",item,quantity".
						if (matchers == null)
						{
							string prefix = "";
							string[] parts = TextSlicer.cL(internalColumnName, ",");
							for (int j = 0; j < parts.Length; j++)
							{
								if (prefix.Length > 0)
								{
									prefix += ",";
								}
								prefix += parts[j];
								if (NetSuiteRequest.HasTransactionalPath(prefix, record))
								{
									indexed = true;
									path = prefix;
									if (path.Length < internalColumnName.Length)
									{
										suffix = TextSlicer.cD(internalColumnName, path.Length);
									}
									break;
								}
							}
						}
						else
						{
							// Precomputed in ClassifyColumns from the same internal column name
							// and record, so the prefix search above is not repeated for every
							// row.
							path = matchers[i].MatchedText;
							suffix = matchers[i].Remainder;
							indexed = matchers[i].Found;
						}
						if (indexed)
						{
							// Each value of an indexed field gets its own level path with a
							// 1-based "#k" marker. With path "itemList", suffix ",item,quantity"
							// and two values, the levels strings are "itemList#1,item,quantity"
							// and "itemList#2,item,quantity", so BuildFieldModel creates two
							// separate line elements. StripFieldSuffixes removes the markers
							// later.
							for (int k = 0; k < row.FD(fieldName); k++)
							{
								string levelPath = path + "#" + (k + 1) + suffix;
								this.BuildFieldModel(model, record, TextSlicer.cL(levelPath, ","), row.qX(fieldName, k), column.go("other:internaltype"));
							}
						}
						else if (matchers == null)
						{
							// A non-indexed field uses only its first value, through row.qX at
							// index 0.
							this.BuildFieldModel(model, record, TextSlicer.cL(internalColumnName, ","), row.qX(fieldName, 0), column.go("other:internaltype"));
						}
						else
						{
							// In the precomputed mode the value is read by the column's position
							// in the row, through GetFieldValue, rather than by name.
							string value = NetSuiteRequest.GetFieldValue(row, fieldName, propIndexes[i]);
							this.BuildFieldModel(model, record, TextSlicer.cL(internalColumnName, ","), value, column.go("other:internaltype"));
						}
					}
				}
			}
			return model;
		}

		/// <summary>
		/// Turns selected rows into record XML and sends it. Phase one classifies the columns and
		/// builds, per row, the custom field list values, the field model and the custom field XML.
		/// Phase two declares the platform namespaces. Phase three writes one platformMsgs:record
		/// fragment per model, queueing a batch through SendBatches each time batchSize fragments
		/// are pending. What remains is sent either with ExecuteSync (non-bulk) or as a final
		/// batch, and the queued results are then processed.
		/// </summary>
		protected internal void BuildRecordList(ItemList2<ColumnDefinition2> selectColumns, QueryNode record, ItemList2<SearchRow> selectValues, string recordNamespace, string internalId, string emptyElementName, IRecordHandler handler, string tableName, IResultSink sink, bool forceRetrieveAll, string customFieldListName, LookupTable<int, int> batchIndexTracking, bool useBulkBatchSize, bool bulk, int retries)
		{
			// useBulkBatchSize only picks the batch-size cap (200 or 100) through GetBatchSize.
			// Whether the final fragments go out synchronously or as a batch is decided separately
			// by bulk.
			int batchSize = this.GetBatchSize(useBulkBatchSize);
			ItemList2<string> batch = new ItemList2<string>();
			ItemList2<QueryNode> models = new ItemList2<QueryNode>();
			ItemList2<string> customFieldXmls = new ItemList2<string>();
			ItemList2<ItemList2<string>> usedCustomFields = new ItemList2<ItemList2<string>>();
			ConnectionStringDictionary positions = null;
			ColumnState state = new ColumnState();
			int positionCount = -1;
			// Positional input is detected from the first row alone. Its position map and the
			// count of its entries are taken once before the loop.
			if (selectValues.N() > 0 && selectValues.x(0).PS())
			{
				positions = (ConnectionStringDictionary)selectValues.x(0).Pn();
				positionCount = positions.V();
			}
			// Fills state before the row loop, because BuildAggregateList and BuildRecordModel
			// read its arrays for every row.
			this.ClassifyColumns(positions, record, selectColumns, selectValues, customFieldListName, state);
			for (int i = 0; i < selectValues.N(); i++)
			{
				SearchRow selectValue = selectValues.C(i);
				// Builds one custom field list fragment per value index, and
				// SetCustomFieldListName then stores them on the row under the list's name. This
				// must happen before BuildRecordModel so the stored entries are in the row when
				// the model is built.
				ItemList2<string> aggregateValues = this.BuildAggregateList(selectValue, state.Fields, record.Target, state.Aliases, state.Offsets);
				this.SetCustomFieldListName(selectValue, aggregateValues, state.Fields);
				// Classification runs again when the first row's position map reports more entries
				// than it did before the loop. positionCount is not updated here.
				if (positions != null && positionCount < positions.V())
				{
					this.ClassifyColumns(positions, record, selectColumns, selectValues, customFieldListName, state);
				}
				QueryNode model = this.BuildRecordModel(selectValue, state.Cache, record, state.Names, state.Indexes, state.Columns, state.Matchers);
				ItemList2<string> usedFields = new ItemList2<string>();
				usedCustomFields.Add(usedFields);
				// usedFields collects the ids of custom fields whose values were empty. It is the
				// per-record list that SerializeNode extends and BuildNullFieldList turns into a
				// nullFieldList when forceRetrieveAll is set.
				string customFieldXml = this.BuildAggregateXml(selectValue, state.Summaries, model.Target, usedFields);
				// Markers are stripped only after BuildAggregateXml and the model are complete,
				// because BuildFieldModel relies on the "#k" names to keep indexed elements apart.
				this.StripFieldSuffixes(model);
				models.Add(model);
				customFieldXmls.Add(customFieldXml);
			}
			LookupTable<string, string> namespaces = new LookupTable<string, string>();
			ItemList<tJd> batchQueries = new ItemList<tJd>();
			// These prefix-to-URI entries double as the set of prefixes already declared.
			// SerializeNode and WriteAttributes only emit an xmlns declaration for a prefix not in
			// this table. The first model's own prefix and namespace are added too, as the record
			// element carries them.
			namespaces.J("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", NetSuiteRequest.GetNsVersionFromConnection(this.Connection)));
			namespaces.J("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", NetSuiteRequest.GetNsVersionFromConnection(this.Connection)));
			namespaces.J("platformCommon", string.Format("urn:common_{0}.platform.webservices.netsuite.com", NetSuiteRequest.GetNsVersionFromConnection(this.Connection)));
			if (models.N() > 0)
			{
				namespaces.J(models.x(0).Target, models.x(0).Source);
			}
			PathTracker fieldsXml = new PathTracker();
			PathTracker recordXml = new PathTracker();
			PathTracker internalIdXml = new PathTracker();
			PathTracker attributesXml = new PathTracker();
			PathTracker scratch = new PathTracker();
			for (int j = 0; j < models.N(); j++)
			{
				// The check sits at the top of the loop, so a full batch is queued before the next
				// fragment is added. A final partial batch is left for the code after the loop.
				if (batch.N() == batchSize)
				{
					this.SendBatches(handler, batch, forceRetrieveAll, batchQueries);
					batch.Clear();
				}
				fieldsXml.w(0);
				recordXml.w(0);
				QueryNode model = models.C(j);
				string customFieldXml = customFieldXmls.C(j);
				attributesXml.w(0);
				if (model is BranchNode)
				{
					BranchNode branch = (BranchNode)model;
					for (int k = 0; k < branch.Arguments.N(); k++)
					{
						// Each top-level model argument is serialized at an 8-space indent with
						// the record's used-custom-field list, so empty primitive fields can be
						// added to it. scratch is shared across calls, and each result is taken as
						// a string before the next call.
						fieldsXml.FX(this.SerializeNode(branch.Arguments.C(k), "        ", namespaces, true, usedCustomFields.x(j), scratch));
					}
					for (int l = 0; l < branch.Children.N(); l++)
					{
						QueryNode attribute = branch.Children.C(l);
						if (!StringUtil.Ot(attribute.Expression))
						{
							// Model children with a non-empty Expression become escaped
							// platformCore attributes on the record element itself rather than
							// nested elements.
							attributesXml.FX(" platformCore:").FX(attribute.Prefix).FX("=\"").FX(StringUtil.Oi(attribute.Expression)).FX("\"");
						}
					}
				}
				internalIdXml.w(0);
				if (!StringUtil.Ot(internalId))
				{
					internalIdXml.FX("internalId=\"").FX(StringUtil.Oi(internalId)).FX("\"");
				}
				// Built after the fields are serialized, because SerializeNode may have added
				// names to this record's used list.
				string nullFieldsXml = forceRetrieveAll ? this.BuildNullFieldList(usedCustomFields.x(j)) : "";
				// The placeholder element named by emptyElementName is written only when the
				// record would otherwise have no field and no custom field content.
				if (!StringUtil.Ot(emptyElementName) && fieldsXml.f() == 0 && customFieldXml.Length == 0)
				{
					fieldsXml.FX("        <").FX(model.Target).FX(":").FX(emptyElementName).FX("/>\r\n");
				}
				// The record element holds, in order, the field elements, the custom field list
				// and the null field list.
				recordXml.FX("      <platformMsgs:record ").FX(internalIdXml.ToString()).FX(" xsi:type=\"").FX(model.Target).FX(":").FX(record.Prefix).FX("").FX(model.Target).FX("=\"").FX(recordNamespace).FX("\"").FX(attributesXml).FX(">\r\n").FX(fieldsXml.ToString()).FX(customFieldXml).FX(nullFieldsXml).FX("      </platformMsgs:record>\r\n");
				batch.Add(recordXml.ToString());
			}
			if (batch.N() > 0)
			{
				// Non-bulk: the remaining fragments are added to Record under "record" and sent
				// with ExecuteSync every 200, with one more call for any remainder. With 50
				// fragments left there is one call. With exactly 200 left, the call at index 199
				// covers them all and the remainder check adds none.
				if (!bulk)
				{
					for (int m = 0; m < batch.N(); m++)
					{
						this.Record.qU("record", batch.C(m));
						if (m % 200 == 199)
						{
							this.ExecuteSync(handler, this.Context, this.Record, sink);
							this.Record.Fj("record");
						}
					}
					if (batch.N() > 0 && batch.N() % 200 != 0)
					{
						this.ExecuteSync(handler, this.Context, this.Record, sink);
					}
				}
				else
				{
					this.SendBatches(handler, batch, forceRetrieveAll, batchQueries);
				}
				// Runs whenever fragments remained after the loop, including the non-bulk path.
				// Batches queued inside the loop are processed here too, so nothing is processed
				// when the loop left the batch empty.
				this.ProcessBatchResults(batchQueries, tableName, retries, batchIndexTracking);
				batch.Clear();
			}
		}

		/// <summary>
		/// Sorts the select columns into standard columns (kept in state.Cache by lower-cased
		/// name), plain custom columns, and custom columns that belong to a custom field list. When
		/// positions is given, only columns present in that map are kept. If a custom field list
		/// name is set and rows exist, position-ordered arrays are built from the first row's names
		/// and positions. Otherwise only Summaries and Fields are filled, and BuildRecordModel
		/// falls back to its name-keyed mode.
		/// </summary>
		private void ClassifyColumns(ConnectionStringDictionary positions, QueryNode record, ItemList2<ColumnDefinition2> selectColumns, ItemList2<SearchRow> selectValues, string customFieldListName, ColumnState state)
		{
			ItemList2<ColumnDefinition2> customColumns = new ItemList2<ColumnDefinition2>();
			ItemList2<ColumnDefinition2> listColumns = new ItemList2<ColumnDefinition2>();
			LookupTable<string, ColumnDefinition2> customByName = new LookupTable<string, ColumnDefinition2>();
			LookupTable<string, ColumnDefinition2> listByName = new LookupTable<string, ColumnDefinition2>();
			// state is reused when BuildRecordList re-classifies, so the cache and all arrays are
			// reset before they are refilled.
			state.Cache.Clear();
			foreach (ColumnDefinition2 column in selectColumns)
			{
				if (StringUtil.yV(column.go("other:iscustom"), false))
				{
					if (!StringUtil.Ot(column.go("other:customfieldlistname")))
					{
						if (positions == null || positions.ContainsKey(column.M().ToLower()))
						{
							listColumns.Add(column);
							listByName.J(column.M().ToLower(), column);
						}
					}
					else if (positions == null || positions.ContainsKey(column.M().ToLower()))
					{
						customColumns.Add(column);
						customByName.J(column.M().ToLower(), column);
					}
				}
				else if (positions == null || positions.ContainsKey(column.M().ToLower()))
				{
					state.Cache.J(column.M().ToLower(), column);
				}
			}
			state.Names = null;
			state.Indexes = null;
			state.Columns = null;
			state.Matchers = null;
			state.Summaries = null;
			state.Aliases = null;
			state.Offsets = null;
			state.Fields = null;
			// This branch reads the position map from the first row's Pn() and replaces the
			// positions parameter with it. Names are routed by which lookup holds them, with
			// standard columns taking priority, then plain custom, then list columns, and each
			// group is sorted through ColumnKey.
			if (!StringUtil.Ot(customFieldListName) && selectValues.N() > 0)
			{
				string[] names = selectValues.x(0).Ph();
				positions = (ConnectionStringDictionary)selectValues.x(0).Pn();
				ItemList<KeyBase> standardKeys = new ItemList<KeyBase>();
				ItemList<KeyBase> customKeys = new ItemList<KeyBase>();
				ItemList<KeyBase> listKeys = new ItemList<KeyBase>();
				foreach (string name in names)
				{
					if (state.Cache.ContainsKey(name))
					{
						SortedInserter.InsertSorted(standardKeys, new NetSuiteRequest.ColumnKey(name), false, false);
					}
					else if (customByName.ContainsKey(name))
					{
						SortedInserter.InsertSorted(customKeys, new NetSuiteRequest.ColumnKey(name), false, false);
					}
					else if (listByName.ContainsKey(name))
					{
						SortedInserter.InsertSorted(listKeys, new NetSuiteRequest.ColumnKey(name), false, false);
					}
				}
				state.Names = new string[standardKeys.cc()];
				state.Indexes = new int[standardKeys.cc()];
				state.Columns = new ColumnDefinition2[standardKeys.cc()];
				state.Matchers = new PrefixMatcher[standardKeys.cc()];
				for (int j = 0; j < standardKeys.cc(); j++)
				{
					state.Names[j] = standardKeys.qP(j).IB();
					state.Indexes[j] = (int)positions.C(state.Names[j]);
					state.Columns[j] = state.Cache.w(state.Names[j]);
					state.Matchers[j] = new PrefixMatcher();
					// Each standard column gets a PrefixMatcher over its internal column name and
					// the record, which BuildRecordModel uses in place of the per-row
					// transactional prefix search.
					state.Matchers[j].Match(state.Columns[j].go("other:internalcolumnname"), record);
				}
				state.Summaries = new ColumnDefinition2[customKeys.cc()];
				for (int k = 0; k < customKeys.cc(); k++)
				{
					state.Summaries[k] = customByName.w(customKeys.qP(k).IB());
				}
				state.Aliases = new string[listKeys.cc()];
				state.Offsets = new int[listKeys.cc()];
				state.Fields = new ColumnDefinition2[listKeys.cc()];
				for (int l = 0; l < listKeys.cc(); l++)
				{
					state.Aliases[l] = listKeys.qP(l).IB();
					state.Offsets[l] = (int)positions.C(state.Aliases[l]);
					state.Fields[l] = listByName.w(state.Aliases[l]);
				}
			}
			else
			{
				// Without a custom field list name, every plain custom column goes into Summaries
				// in select order, and the positional arrays stay null.
				state.Summaries = new ColumnDefinition2[customColumns.N()];
				for (int m = 0; m < state.Summaries.Length; m++)
				{
					state.Summaries[m] = customColumns.x(m);
				}
			}
			// Still null when the list-name branch did not run, so the list columns are then taken
			// in select order.
			if (state.Fields == null)
			{
				state.Fields = new ColumnDefinition2[listColumns.N()];
				for (int n = 0; n < listColumns.N(); n++)
				{
					state.Fields[n] = listColumns.x(n);
				}
			}
		}

		/// <summary>
		/// Returns an empty string for an empty list. Otherwise it returns one
		/// platformCore:nullFieldList element with a name child for each entry, in list order and
		/// including duplicates.
		/// </summary>
		private string BuildNullFieldList(ItemList2<string> nullFieldNamesUsed)
		{
			PathTracker buffer = new PathTracker();
			foreach (string name in nullFieldNamesUsed)
			{
				if (buffer.f() == 0)
				{
					buffer.FX("        <platformCore:nullFieldList>\r\n");
				}
				buffer.FX("          <platformCore:name>" + name + "</platformCore:name>\r\n");
			}
			if (buffer.f() > 0)
			{
				buffer.FX("        </platformCore:nullFieldList>\r\n");
			}
			return buffer.ToString();
		}

		/// <summary>
		/// The list name comes from the first column's metadata only. Each fragment is stored under
		/// that name at its own value index, so the i-th custom field list XML becomes the i-th
		/// value. Nothing is stored when either input is empty or the name is blank.
		/// </summary>
		protected internal void SetCustomFieldListName(SearchRow row, ItemList2<string> cfValuesUsed, ColumnDefinition2[] cfInfos)
		{
			if (cfValuesUsed.N() > 0 && cfInfos.Length > 0)
			{
				ColumnDefinition2 column = cfInfos[0];
				string listName = column.go("other:customfieldlistname");
				if (!StringUtil.Ot(listName))
				{
					for (int i = 0; i < cfValuesUsed.N(); i++)
					{
						row.DW(listName, cfValuesUsed.C(i), i);
					}
				}
			}
		}

		/// <summary>
		/// Finds how many value indexes the list columns span, then builds one untagged custom
		/// field list fragment per index at a 12-space indent. For named rows the largest value
		/// count of any column wins. For positional rows a list counts its length, and a plain
		/// string counts as 1 only while no larger count exists. Columns A with 3 values and B with
		/// 1 give three fragments, and B contributes only to the first.
		/// </summary>
		protected internal ItemList2<string> BuildAggregateList(SearchRow row, ColumnDefinition2[] columns, string targetPropNamespace, string[] selectColumnProps, int[] selectColumnPropIndexes)
		{
			ItemList2<string> result = new ItemList2<string>();
			int count = 0;
			for (int i = 0; i < columns.Length; i++)
			{
				if (!row.PS())
				{
					string name = StringUtil.Og(columns[i].M());
					if (row.FD(name) > count)
					{
						count = row.FD(name);
					}
				}
				else
				{
					ConnectionStringDictionary positions = (ConnectionStringDictionary)row.Pn();
					ElementCollection values = (ElementCollection)row.PF();
					int position = (int)positions.C(columns[i].M().ToLower());
					object value = values.p(position);
					if (value is string && count == 0)
					{
						count = 1;
					}
					else if (value is ElementCollection)
					{
						ElementCollection list = (ElementCollection)value;
						if (list.M() > count)
						{
							count = list.M();
						}
					}
				}
			}
			for (int j = 0; j < count; j++)
			{
				result.Add(this.BuildCustomFieldListXml(row, columns, targetPropNamespace, j, "            ", false, null));
			}
			return result;
		}

		/// <summary>
		/// The top-level custom field list for one record. It uses value index 0, an 8-space indent
		/// and wrapping customFieldList tags, and records the ids of fields with empty values in
		/// masterCfValuesUsed.
		/// </summary>
		protected internal string BuildAggregateXml(SearchRow row, ColumnDefinition2[] columns, string targetPropNamespace, ItemList2<string> masterCfValuesUsed)
		{
			string xml = this.BuildCustomFieldListXml(row, columns, targetPropNamespace, 0, "        ", true, masterCfValuesUsed);
			return xml;
		}

		/// <summary>
		/// For each column, reads the value at index. Named rows use the value count for the
		/// column. Positional rows take a list entry at index, or a string or null entry only at
		/// index 0, where null becomes "". Select, document and image types, and multi-select
		/// types, become SelectCustomFieldRef and MultiSelectCustomFieldRef groups written after
		/// the loop. Other types are written inline. Wrapping tags appear only when includeXmlTags
		/// is set and something was written.
		/// </summary>
		protected internal string BuildCustomFieldListXml(SearchRow row, ColumnDefinition2[] columns, string targetPropNamespace, int index, string indent, bool includeXmlTags, ItemList2<string> cfValuesUsed)
		{
			LookupTable<string, SchemaNode2> groups = new LookupTable<string, SchemaNode2>();
			PathTracker buffer = new PathTracker();
			ConnectionStringDictionary positions = null;
			ElementCollection values = null;
			if (row.PS())
			{
				positions = (ConnectionStringDictionary)row.Pn();
				values = (ElementCollection)row.PF();
			}
			// Declared outside the loop, so a column with a value removes the id left by the most
			// recent empty-value column, not an id of its own.
			string customFieldId = "";
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnDefinition2 column = columns[i];
				string columnName = column.M();
				string value = null;
				bool hasValue = false;
				if (!row.PS())
				{
					columnName = StringUtil.Og(columnName);
					if (row.FD(columnName) > index)
					{
						hasValue = true;
						value = row.qX(columnName, index);
					}
				}
				else
				{
					int position = (int)positions.C(columnName.ToLower());
					if (values.M() > position)
					{
						object entry = values.p(position);
						if (entry is ElementCollection && ((ElementCollection)entry).M() > index)
						{
							hasValue = true;
							value = (string)((ElementCollection)entry).p(index);
						}
						else if (entry is string && index == 0)
						{
							hasValue = true;
							value = (string)entry;
						}
						else if (entry == null && index == 0)
						{
							hasValue = true;
							value = "";
						}
					}
				}
				if (hasValue)
				{
					string internalColumnName = column.go("other:internalcolumnname");
					int columnType = column.s();
					// Empty values, except for columns whose criteria type is
					// SearchStringCustomField, are not written. Their field id is recorded so
					// BuildNullFieldList can list the field. Under RecordUpdateHandler every value
					// takes this branch.
					if ((StringUtil.Ot(value) && !StringUtil.yW(column.go("other:criteriatype"), "SearchStringCustomField")) || this is RecordUpdateHandler)
					{
						// The id is the script id when present. Otherwise it is the internal id
						// cut at its first '.', but only when that dot is past position 0.
						customFieldId = column.go("other:scriptid");
						if (StringUtil.Ot(customFieldId))
						{
							customFieldId = column.go("other:internalid");
							if (customFieldId.IndexOf('.') > 0)
							{
								customFieldId = TextSlicer.cD(customFieldId, customFieldId.IndexOf('.'));
							}
						}
						if (cfValuesUsed != null && !cfValuesUsed.Contains(customFieldId))
						{
							// Only ids of columns named with an _internalid or _externalid ending,
							// or marked custom, are recorded, and an id already in the list is not
							// added again.
							if (StringUtil.XN(columnName, "_internalid", true) || StringUtil.XN(columnName, "_externalid", true) || StringUtil.yV(column.go("other:iscustom"), false))
							{
								cfValuesUsed.Add(customFieldId);
							}
						}
					}
					else
					{
						if (cfValuesUsed != null)
						{
							cfValuesUsed.Remove(customFieldId);
						}
						// Converted by the column's type code before output, so booleans and dates
						// reach the XML in the form ConvertByType produces.
						value = NetSuiteRequest.ConvertByType(value, columnType);
						if (buffer.f() == 0 && includeXmlTags)
						{
							buffer.FX(indent + "<" + targetPropNamespace + ":customFieldList>\r\n");
						}
						string refType = "";
						string internalType = column.go("other:internaltype");
						if (internalType.Equals("_listRecord") || internalType.Equals("_document") || internalType.Equals("_image"))
						{
							refType = "SelectCustomFieldRef";
							// A bare internal column name is given ",name". For example,
							// "custentity_ref" becomes "custentity_ref,name", so
							// AddCustomFieldPart files the value under group "custentity_ref" as
							// its name part.
							if (internalColumnName.IndexOf(',') == -1 && internalColumnName.IndexOf('.') == -1)
							{
								internalColumnName += ",name";
							}
							if (!StringUtil.Ot(value))
							{
								this.AddCustomFieldPart(internalColumnName, groups, value, column.go("other:internalid"), refType);
							}
						}
						else if (internalType.Equals("_multipleSelect"))
						{
							refType = "MultiSelectCustomFieldRef";
							if (internalColumnName.IndexOf(',') == -1 && internalColumnName.IndexOf('.') == -1)
							{
								internalColumnName += ",name";
							}
							if (!StringUtil.Ot(value))
							{
								this.AddCustomFieldPart(internalColumnName, groups, value, column.go("other:internalid"), refType);
							}
						}
						else
						{
							if (internalType.Equals("_datetime") || internalType.Equals("_date") || internalType.Equals("_timeOfDay"))
							{
								refType = "DateCustomFieldRef";
							}
							else if (internalType.Equals("_currency") || internalType.Equals("_decimalNumber") || internalType.Equals("_percent"))
							{
								refType = "DoubleCustomFieldRef";
							}
							else if (internalType.Equals("_checkBox"))
							{
								refType = "BooleanCustomFieldRef";
							}
							else if (internalType.Equals("_integerNumber"))
							{
								refType = "LongCustomFieldRef";
							}
							else
							{
								refType = "StringCustomFieldRef";
							}
							// String fields are written even when the value is empty. The other
							// scalar types are written only with a value.
							if (refType.Equals("StringCustomFieldRef") || !StringUtil.Ot(value))
							{
								buffer.FX(string.Format(indent + "  <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\"><platformCore:value>{2}</platformCore:value></platformCore:customField>\r\n", column.go("other:internalid"), refType, StringUtil.Oi(value)));
							}
						}
					}
				}
			}
			// Grouped select and multi-select fields are written after all the inline fields, so
			// they appear last within the list.
			this.WriteCustomFieldGroups(groups, buffer, indent + "  ");
			if (buffer.f() > 0 && includeXmlTags)
			{
				buffer.FX(indent + "</" + targetPropNamespace + ":customFieldList>\r\n");
			}
			return buffer.ToString();
		}

		/// <summary>
		/// Reads a single value at index without changing the row. Named rows return null when the
		/// column has no value at that index. Positional rows return the list entry at index, or a
		/// plain string entry for any index, and return null for a null entry, a short list or a
		/// position past the end of the values.
		/// </summary>
		public static string GetFieldValue(SearchRow row, string columnName, int index)
		{
			string result = null;
			ConnectionStringDictionary positions = null;
			ElementCollection values = null;
			if (row.PS())
			{
				positions = (ConnectionStringDictionary)row.Pn();
				values = (ElementCollection)row.PF();
			}
			if (!row.PS())
			{
				columnName = StringUtil.Og(columnName);
				if (row.FD(columnName) > index)
				{
					result = row.qX(columnName, index);
				}
			}
			else
			{
				int position = (int)positions.C(columnName.ToLower());
				if (values.M() > position)
				{
					object entry = values.p(position);
					if (entry is ElementCollection && ((ElementCollection)entry).M() > index)
					{
						result = (string)((ElementCollection)entry).p(index);
					}
					else if (entry is string)
					{
						result = (string)entry;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Each group becomes one platformCore:customField element whose internalId is the group
		/// Key and whose xsi:type is the group Path. A multi-select group writes one value element
		/// per child, and any other group writes its own fields as a single value.
		/// </summary>
		private void WriteCustomFieldGroups(LookupTable<string, SchemaNode2> cfGroups, PathTracker buffer, string indent)
		{
			ConnectionStringCursor enumerator = cfGroups.J();
			while (enumerator.Ea())
			{
				SchemaNode2 group = cfGroups.w((string)enumerator.EL());
				buffer.FX(indent).FX("<platformCore:customField platformCore:internalId=\"").FX(StringUtil.Oi(group.Key)).FX("\" xsi:type=\"platformCore:").FX(group.Path).FX("\">\r\n");
				if (group.Path.Equals("MultiSelectCustomFieldRef"))
				{
					for (int i = 0; i < group.Children.N(); i++)
					{
						this.WriteCustomFieldValue(buffer, group.Children.C(i), indent);
					}
				}
				else
				{
					this.WriteCustomFieldValue(buffer, group, indent);
				}
				buffer.FX(indent).FX("</platformCore:customField>\r\n");
			}
		}

		/// <summary>
		/// Writes one value element. Its internalId, externalId and typeId attributes appear only
		/// when set, in that order, and are followed by an optional name element. valueBuffer is
		/// shared with the Format helpers, which take their text out of it before it is reused.
		/// </summary>
		private void WriteCustomFieldValue(PathTracker buffer, SchemaNode2 cfInfo, string indent)
		{
			this.valueBuffer.w(0);
			string internalIdAttribute = this.FormatInternalIdAttribute(cfInfo.Owner);
			string externalIdAttribute = this.FormatExternalIdAttribute(cfInfo.Tag);
			string typeIdAttribute = this.FormatTypeIdAttribute(cfInfo.Kind);
			string nameElement = this.FormatNameElement(cfInfo.Description);
			buffer.FX(indent).FX("  <platformCore:value ").FX(internalIdAttribute).FX(externalIdAttribute).FX(typeIdAttribute).FX(">").FX(nameElement).FX("</platformCore:value>\r\n");
		}

		/// <summary>
		/// Unlike the typeId and name helpers, this compares with Equals(""), so internalId must
		/// not be null. SchemaNode2 values passed here come from groups built by
		/// AddCustomFieldPart.
		/// </summary>
		private string FormatInternalIdAttribute(string internalId)
		{
			string result = "";
			if (!internalId.Equals(""))
			{
				this.valueBuffer.FX("platformCore:internalId=\"").FX(StringUtil.Oi(internalId)).FX("\" ");
				result = this.valueBuffer.ToString();
				this.valueBuffer.w(0);
			}
			return result;
		}

		/// <summary>
		/// Same precondition as the internal id helper: externalId must be non-null, and only an
		/// exact empty string suppresses the attribute.
		/// </summary>
		private string FormatExternalIdAttribute(string externalId)
		{
			string result = "";
			if (!externalId.Equals(""))
			{
				this.valueBuffer.FX("platformCore:externalId=\"").FX(StringUtil.Oi(externalId)).FX("\" ");
				result = this.valueBuffer.ToString();
				this.valueBuffer.w(0);
			}
			return result;
		}

		private string FormatTypeIdAttribute(string typeId)
		{
			string result = "";
			if (!StringUtil.Ot(typeId))
			{
				this.valueBuffer.FX("platformCore:typeId=\"").FX(StringUtil.Oi(typeId)).FX("\" ");
				result = this.valueBuffer.ToString();
				this.valueBuffer.w(0);
			}
			return result;
		}

		private string FormatNameElement(string name)
		{
			string result = "";
			if (!StringUtil.Ot(name))
			{
				this.valueBuffer.FX("<platformCore:name>").FX(StringUtil.Oi(name)).FX("</platformCore:name>");
				result = this.valueBuffer.ToString();
				this.valueBuffer.w(0);
			}
			return result;
		}

		/// <summary>
		/// Serializes one model node. Primitive-typed nodes (double, int, boolean, long, dateTime)
		/// with no expression are written without tags, and their names go to cfValuesUsed for the
		/// null field list. Tagged nodes get a namespace declaration the first time their prefix
		/// appears, an xsi:type unless the owner is "xsd", and their attributes. A value is escaped
		/// unless IsDistinct, which marks raw aggregate XML. Otherwise the node's own and its base
		/// type's arguments are serialized recursively. Prefixes declared here are removed from the
		/// table at the end, matching XML's element-scoped xmlns.
		/// </summary>
		private string SerializeNode(QueryNode node, string indent, LookupTable<string, string> ns2PrefixMappings, bool includeXmlTags, ItemList2<string> cfValuesUsed, PathTracker buffer)
		{
			ItemList2<string> addedPrefixes = new ItemList2<string>();
			// The caller's buffer holds this node's output. Nested calls share childBuffer, and
			// each child's text is taken as a string before the next child is serialized.
			buffer.w(0);
			string prefix = node.Target;
			if ((node.Alias.Equals("double") || node.Alias.Equals("int") || node.Alias.Equals("boolean") || node.Alias.Equals("long") || node.Alias.Equals("dateTime")) && (node.Expression == null || node.Expression.Length == 0))
			{
				if (cfValuesUsed != null)
				{
					cfValuesUsed.Add(node.Prefix);
				}
				includeXmlTags = false;
			}
			if (includeXmlTags)
			{
				string namespaceDeclaration = this.GetNamespaceDeclaration(node, ns2PrefixMappings);
				if (namespaceDeclaration.Length > 0)
				{
					addedPrefixes.Add(prefix);
				}
				this.typeBuffer.w(0);
				if (!StringUtil.Ot(node.Alias) && !StringUtil.Ot(node.Owner) && !node.Owner.Equals("xsd"))
				{
					this.typeBuffer.FX(" xsi:type=\"").FX(node.Owner).FX(":").FX(node.Alias).FX("\"");
				}
				buffer.FX(indent).FX("<").FX(prefix).FX(":").FX(node.Prefix).FX(namespaceDeclaration).FX(this.typeBuffer.ToString());
				this.attributeBuffer.w(0);
				this.WriteAttributes(node, ns2PrefixMappings, addedPrefixes, this.attributeBuffer);
				buffer.FX(this.attributeBuffer.ToString());
				buffer.FX(">");
			}
			this.indentBuffer.w(0);
			this.indentBuffer.FX("  ").FX(indent);
			string childIndent = this.indentBuffer.ToString();
			if (node.Expression != null && node.Expression.Length > 0)
			{
				if (!node.IsDistinct)
				{
					buffer.FX(StringUtil.Oi(node.Expression));
				}
				else
				{
					// Aggregate XML built by BuildFieldModel (IsDistinct) is written unescaped,
					// followed by the indent so the closing tag lines up.
					buffer.FX(node.Expression).FX(indent);
				}
			}
			else
			{
				PathTracker childBuffer = new PathTracker();
				bool hasContent = false;
				if (node is BranchNode)
				{
					BranchNode branch = (BranchNode)node;
					for (int i = 0; i < branch.Arguments.N(); i++)
					{
						if (i == 0)
						{
							buffer.FX("\r\n");
						}
						buffer.FX(this.SerializeNode(branch.Arguments.C(i), childIndent, ns2PrefixMappings, true, null, childBuffer));
						hasContent = true;
					}
				}
				// Fields inherited through the node's base type (Child) are serialized into a
				// separate buffer and kept only if one of them has text content, or if the base
				// type is RecordRefList, ItemOptionsList or ItemMember, whose children are kept
				// even when empty.
				if (node.Child != null && node.Child is BranchNode)
				{
					BranchNode baseNode = (BranchNode)node.Child;
					PathTracker baseBuffer = new PathTracker();
					for (int i = 0; i < baseNode.Arguments.N(); i++)
					{
						if (i == 0)
						{
							buffer.FX("\r\n");
						}
						// On a SalesOrderItem base type, the GrossAmt field is left out of the
						// output.
						if (!StringUtil.yW(baseNode.Prefix, "SalesOrderItem") || !StringUtil.yW(baseNode.Arguments.C(i).Prefix, "GrossAmt"))
						{
							string childXml = this.SerializeNode(baseNode.Arguments.C(i), childIndent, ns2PrefixMappings, true, null, childBuffer);
							baseBuffer.FX(childXml);
							if (this.HasValueContent(childXml))
							{
								hasContent = true;
							}
						}
					}
					if (hasContent || StringUtil.yW(baseNode.Prefix.ToString(), "RecordRefList") || StringUtil.yW(baseNode.Prefix.ToString(), "ItemOptionsList") || StringUtil.yW(baseNode.Prefix.ToString(), "ItemMember"))
					{
						buffer.FX(baseBuffer.ToString());
					}
				}
				// The closing tag is indented only when child content was written, so an element
				// with a value or with no content closes on the same line.
				if (includeXmlTags && hasContent)
				{
					buffer.FX(indent);
				}
			}
			if (includeXmlTags)
			{
				buffer.FX("</").FX(prefix).FX(":").FX(node.Prefix).FX(">\r\n");
			}
			// Removing the prefixes this call declared makes sibling elements declare them again,
			// since an xmlns declaration is only in scope within the element that carries it.
			for (int i = 0; i < addedPrefixes.N(); i++)
			{
				ns2PrefixMappings.O(addedPrefixes.C(i));
			}
			string result = buffer.ToString();
			return result;
		}

		/// <summary>
		/// True when the character before the last "&lt;/" is not '&gt;', that is, when the element
		/// closes after text rather than right after another tag. "&lt;a:x&gt;5&lt;/a:x&gt;" gives
		/// true, "&lt;a:x&gt;&lt;/a:x&gt;" gives false, and a string without "&lt;/" gives false.
		/// </summary>
		private bool HasValueContent(string msg)
		{
			bool result;
			if (msg.Contains("</"))
			{
				int index = msg.LastIndexOf("</");
				if (msg[index - 1] != '>')
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Base-type attributes are written before the node's own. A namespace declaration is
		/// written only for a prefix not yet in the table, and that prefix is added to usedPrefixes
		/// so SerializeNode can remove it afterwards.
		/// </summary>
		private void WriteAttributes(QueryNode node, LookupTable<string, string> ns2PrefixMappings, ItemList2<string> usedPrefixes, PathTracker buffer)
		{
			if (node.Child != null)
			{
				this.WriteAttributes(node.Child, ns2PrefixMappings, usedPrefixes, buffer);
			}
			if (node is BranchNode)
			{
				BranchNode branch = (BranchNode)node;
				for (int i = 0; i < branch.Children.N(); i++)
				{
					QueryNode attribute = branch.Children.C(i);
					if (!StringUtil.Ot(attribute.Expression))
					{
						if (!ns2PrefixMappings.ContainsKey(attribute.Target))
						{
							buffer.FX(this.GetNamespaceDeclaration(attribute, ns2PrefixMappings));
							usedPrefixes.Add(attribute.Target);
						}
						buffer.FX(" ").FX(attribute.Target).FX(":").FX(attribute.Prefix).FX("=\"").FX(StringUtil.Oi(attribute.Expression)).FX("\"");
					}
				}
			}
		}

		/// <summary>
		/// Registers the prefix as a side effect and returns the declaration text only the first
		/// time the prefix is seen. Callers must remove prefixes they caused to be added, or later
		/// siblings will omit their declarations.
		/// </summary>
		private string GetNamespaceDeclaration(QueryNode node, LookupTable<string, string> ns2PrefixMappings)
		{
			string namespaceUri = node.Source;
			string prefix = node.Target;
			string result = "";
			if (!ns2PrefixMappings.ContainsKey(prefix))
			{
				ns2PrefixMappings.J(prefix, namespaceUri);
				result = " xmlns:" + prefix + "=\"" + namespaceUri + "\"";
			}
			return result;
		}

		/// <summary>
		/// Cuts a "#k" marker and everything after it from the node name, only when the '#' is past
		/// position 0, and recurses through attributes, elements and the base-type Child. This is
		/// what turns the "itemList#1" and "itemList#2" elements back into repeated "itemList"
		/// elements.
		/// </summary>
		protected internal void StripFieldSuffixes(QueryNode node)
		{
			if (node.Prefix.IndexOf('#') > 0)
			{
				string name = node.Prefix;
				node.Prefix = TextSlicer.l(name, 0, name.IndexOf('#'));
			}
			if (node is BranchNode)
			{
				BranchNode branch = (BranchNode)node;
				for (int i = 0; i < branch.Children.N(); i++)
				{
					this.StripFieldSuffixes(branch.Children.C(i));
				}
				for (int j = 0; j < branch.Arguments.N(); j++)
				{
					this.StripFieldSuffixes(branch.Arguments.C(j));
				}
			}
			if (node.Child != null)
			{
				this.StripFieldSuffixes(node.Child);
			}
		}

		/// <summary>
		/// Builds add or insert record XML from rows. Column metadata is looked up once per
		/// override name; names unknown to the table's column collection are stored as null and
		/// skipped. For each row, empty values become null field names. Plain standard fields
		/// become platformInsert elements, and composite standard names are grouped into elements
		/// with attributes. Custom fields go into a customFieldList. CustomRecord records also get
		/// a recType element carrying recordTypeId and the escaped table name.
		/// </summary>
		protected internal void BuildInsertRequest(ExpressionList<Formula> propOverrides, string recordType, string recordNamespace, string tableName, string recordTypeId, SearchRow[] selectValues, IRecordHandler handler, IResultSink sink, bool forceRetrieveAll, LookupTable<int, int> batchIndexTracking, bool bulk, bool isIgnoredBulk, int retries)
		{
			int batchSize = this.GetBatchSize(bulk);
			ColumnCollection columnCollection = TypeMapper.r((Connection)this.Connection, tableName);
			string escapedTableName = StringUtil.Oi(tableName);
			string[] columnNames = new string[propOverrides.H()];
			ColumnDefinition2[] columns = new ColumnDefinition2[propOverrides.H()];
			string[] scriptIds = new string[propOverrides.H()];
			string[] internalColumnNames = new string[propOverrides.H()];
			string[] internalIds = new string[propOverrides.H()];
			string[] internalTypes = new string[propOverrides.H()];
			bool[] isCustom = new bool[propOverrides.H()];
			// Positional rows are keyed by the lower-cased column name. Named rows take that name
			// through StringUtil.Og, matching how the rows' keys were formed elsewhere in this
			// class.
			bool positional = selectValues.Length > 0 && selectValues[0].PS();
			for (int i = 0; i < propOverrides.H(); i++)
			{
				if (columnCollection.jj(propOverrides.C(i).A()))
				{
					columnNames[i] = propOverrides.C(i).A().ToLower();
					if (!positional)
					{
						columnNames[i] = StringUtil.Og(columnNames[i]);
					}
					columns[i] = columnCollection.T(propOverrides.C(i).A());
					scriptIds[i] = columns[i].go("other:scriptid");
					internalColumnNames[i] = columns[i].go("other:internalcolumnname");
					internalIds[i] = columns[i].go("other:internalid");
					internalTypes[i] = columns[i].go("other:internaltype");
					isCustom[i] = StringUtil.yV(columns[i].go("other:iscustom"), false);
				}
				else
				{
					columnNames[i] = null;
					columns[i] = null;
				}
			}
			ItemList<tJd> batchQueries = new ItemList<tJd>();
			ItemList2<string> batch = new ItemList2<string>();
			PathTracker fieldsXml = new PathTracker();
			PathTracker customFieldsXml = new PathTracker();
			PathTracker recordXml = new PathTracker();
			for (int j = 0; j < selectValues.Length; j++)
			{
				// As in BuildRecordList, a full batch is queued before the next record is added,
				// and the remainder is handled after the loop.
				if (batch.N() == batchSize)
				{
					this.SendBatches(handler, batch, forceRetrieveAll, batchQueries);
					batch.Clear();
				}
				fieldsXml.w(0);
				customFieldsXml.w(0);
				LookupTable<string, SchemaNode2> fieldGroups = new LookupTable<string, SchemaNode2>();
				LookupTable<string, SchemaNode2> customFieldGroups = new LookupTable<string, SchemaNode2>();
				SearchRow row = selectValues[j];
				this.valueBuffer.w(0);
				string internalIdAttribute = "";
				if (!StringUtil.Ot(row.Fa("internalid")))
				{
					this.valueBuffer.FX("internalId=\"").FX(StringUtil.Oi(row.Fa("internalid"))).FX("\"");
					internalIdAttribute = this.valueBuffer.ToString();
					this.valueBuffer.w(0);
				}
				ItemList2<string> nullFields = new ItemList2<string>();
				for (int k = 0; k < columnNames.Length; k++)
				{
					if (columnNames[k] != null)
					{
						ColumnDefinition2 column = columns[k];
						// A column is processed when the row has a value for it, or, with
						// isIgnoredBulk, even when it has none, so that missing values reach the
						// null-field branch.
						if (row.Fa(columnNames[k]) != null || (isIgnoredBulk && row.Fa(columnNames[k]) == null))
						{
							string value = row.Fa(columnNames[k]);
							int columnType = column.s();
							string fieldName = internalColumnNames[k];
							string scriptId = scriptIds[k];
							value = NetSuiteRequest.ConvertByType(value, columnType);
							if (row.Fa(columnNames[k]) == null || StringUtil.Ot(value))
							{
								// For a dotted field name, the part before the dot is the field
								// and the part after it is the property. A script id replaces the
								// field name. The field is listed as null only when there is no
								// property or the property is internalid, so clearing just a name
								// or external id part does not null the whole field.
								string suffix = "";
								if (fieldName.IndexOf('.') > 0)
								{
									suffix = TextSlicer.cD(fieldName, fieldName.IndexOf('.') + 1);
									fieldName = TextSlicer.l(fieldName, 0, fieldName.IndexOf('.'));
								}
								if (!StringUtil.Ot(scriptId))
								{
									fieldName = scriptId;
								}
								if (StringUtil.Ot(suffix) || TextSlicer.cm(suffix, "internalid"))
								{
									nullFields.Add(fieldName);
								}
							}
							else if (!isCustom[k])
							{
								// Only names without '_', '.' or ',' are written directly. Other
								// standard names go through AddCustomFieldPart and are written
								// after the loop as one element per group.
								if (fieldName.IndexOf('_') == -1 && fieldName.IndexOf('.') == -1 && fieldName.IndexOf(',') == -1)
								{
									fieldsXml.FX("        <platformInsert:").FX(fieldName).FX(">").FX(StringUtil.Oi(value)).FX("</platformInsert:").FX(fieldName).FX(">\r\n");
								}
								else
								{
									this.AddCustomFieldPart(fieldName, fieldGroups, value, "", "");
								}
							}
							else
							{
								// The customFieldList opening tag is written before the first
								// custom field of the row, and the closing tag is added after the
								// grouped fields only if the list was started.
								if (customFieldsXml.f() == 0)
								{
									customFieldsXml.FX("        <platformInsert:customFieldList>\r\n");
								}
								string refType = "";
								string internalType = internalTypes[k];
								if (!internalType.Equals("_listRecord") && !internalType.Equals("_document") && !internalType.Equals("_image"))
								{
									if (!internalType.Equals("_multipleSelect"))
									{
										if (internalType.Equals("_datetime") || internalType.Equals("_date") || internalType.Equals("_timeOfDay"))
										{
											refType = "DateCustomFieldRef";
										}
										else if (internalType.Equals("_currency") || internalType.Equals("_decimalNumber") || internalType.Equals("_percent"))
										{
											refType = "DoubleCustomFieldRef";
										}
										else if (internalType.Equals("_checkBox"))
										{
											refType = "BooleanCustomFieldRef";
										}
										else if (internalType.Equals("_integerNumber"))
										{
											refType = "LongCustomFieldRef";
										}
										else
										{
											refType = "StringCustomFieldRef";
										}
										if (refType.Equals("StringCustomFieldRef") || !StringUtil.Ot(value))
										{
											customFieldsXml.FX("          <platformCore:customField platformCore:internalId=\"").FX(internalIds[k]).FX("\" xsi:type=\"platformCore:").FX(refType).FX("\"><platformCore:value>").FX(StringUtil.Oi(value)).FX("</platformCore:value></platformCore:customField>\r\n");
										}
									}
									else
									{
										refType = "MultiSelectCustomFieldRef";
										if (fieldName.IndexOf(',') == -1 && fieldName.IndexOf('.') == -1)
										{
											fieldName += ",name";
										}
										if (!StringUtil.Ot(value))
										{
											this.AddCustomFieldPart(fieldName, customFieldGroups, value, internalIds[k], refType);
										}
									}
								}
								else
								{
									refType = "SelectCustomFieldRef";
									if (fieldName.IndexOf(',') == -1 && fieldName.IndexOf('.') == -1)
									{
										fieldName += ",name";
									}
									if (!StringUtil.Ot(value))
									{
										this.AddCustomFieldPart(fieldName, customFieldGroups, value, internalIds[k], refType);
									}
								}
							}
						}
					}
				}
				string nullFieldsXml;
				if (forceRetrieveAll)
				{
					nullFieldsXml = this.BuildNullFieldList(nullFields);
				}
				else
				{
					nullFieldsXml = "";
				}
				this.WriteCustomFieldGroups(customFieldGroups, customFieldsXml, "          ");
				if (customFieldsXml.f() > 0)
				{
					customFieldsXml.FX("        </platformInsert:customFieldList>\r\n");
				}
				// Each composite standard field group is written as one element named by its
				// Title, with the internalId, externalId and typeId attributes and the name
				// element that AddCustomFieldPart collected for it.
				ConnectionStringCursor cursor = fieldGroups.J();
				while (cursor.Ea())
				{
					SchemaNode2 group = fieldGroups.w((string)cursor.EL());
					this.valueBuffer.w(0);
					string groupInternalId = this.FormatInternalIdAttribute(group.Owner);
					string groupExternalId = this.FormatExternalIdAttribute(group.Tag);
					string groupTypeId = this.FormatTypeIdAttribute(group.Kind);
					string groupName = this.FormatNameElement(group.Description);
					fieldsXml.FX("        <platformInsert:").FX(group.Title).FX(" ").FX(groupInternalId).FX(groupExternalId).FX(groupTypeId).FX(">").FX(groupName).FX("</platformInsert:").FX(group.Title).FX(">\r\n");
				}
				recordXml.w(0);
				// For CustomRecord, the recType element comes right after the record's opening
				// tag, before any field, and carries the record type id with the table name as its
				// name.
				if (!recordType.Equals("CustomRecord"))
				{
					recordXml.FX("      <platformMsgs:record ").FX(internalIdAttribute).FX(" xsi:type=\"platformInsert:").FX(recordType).FX("\" xmlns:platformInsert=\"").FX(recordNamespace).FX("\">\r\n").FX(fieldsXml.ToString()).FX(nullFieldsXml).FX(customFieldsXml.ToString()).FX(nullFieldsXml).FX("      </platformMsgs:record>\r\n");
				}
				else
				{
					recordXml.FX("      <platformMsgs:record ").FX(internalIdAttribute).FX(" xsi:type=\"platformInsert:").FX(recordType).FX("\" xmlns:platformInsert=\"").FX(recordNamespace).FX("\">\r\n").FX("        <platformInsert:recType internalId=\"").FX(recordTypeId).FX("\"><platformCore:name>").FX(escapedTableName).FX("</platformCore:name></platformInsert:recType>\r\n").FX(fieldsXml.ToString()).FX(customFieldsXml.ToString()).FX(nullFieldsXml).FX("      </platformMsgs:record>\r\n");
				}
				batch.Add(recordXml.ToString());
			}
			if (batch.N() > 0)
			{
				if (!isIgnoredBulk)
				{
					this.Record.qU("record", batch.C(0));
					this.ExecuteSync(handler, this.Context, this.Record, sink);
				}
				else
				{
					this.SendBatches(handler, batch, forceRetrieveAll, batchQueries);
				}
				batch.Clear();
			}
			// Runs even when no batch was queued, and then returns at once inside
			// ProcessBatchResults.
			this.ProcessBatchResults(batchQueries, tableName, retries, batchIndexTracking);
		}

		/// <summary>
		/// Files one part of a composite field under its group. The name may hold at most one '.'
		/// or one ',' but not both, or the method throws. For "custentity_ref,name" the group is
		/// "custentity_ref" and the part is "name"; for "entity.internalid" the group is "entity".
		/// A group keeps the internalId and fieldType of the first call that created it.
		/// </summary>
		private void AddCustomFieldPart(string propName, LookupTable<string, SchemaNode2> cfInfoGroups, string value, string internalId, string fieldType)
		{
			if (propName.IndexOf('.') != -1 && propName.IndexOf('.') != propName.LastIndexOf('.'))
			{
				throw ErrorMessages2.CreateException("Core", "Error when reading information about the columns.", new object[0]);
			}
			if (propName.IndexOf(',') != -1 && propName.IndexOf(',') != propName.LastIndexOf(','))
			{
				throw ErrorMessages2.CreateException("Core", "Error when reading information about the columns.", new object[0]);
			}
			if (propName.IndexOf(',') > -1 && propName.IndexOf('.') > -1)
			{
				throw ErrorMessages2.CreateException("Core", "Error when reading information about the columns.", new object[0]);
			}
			string groupName = propName;
			string partName = "";
			if (propName.IndexOf('.') > -1)
			{
				groupName = TextSlicer.l(propName, 0, propName.IndexOf('.'));
				partName = TextSlicer.cD(propName, propName.IndexOf('.') + 1);
			}
			else if (propName.IndexOf(',') > -1)
			{
				groupName = TextSlicer.l(groupName, 0, groupName.LastIndexOf(','));
				partName = TextSlicer.cD(propName, propName.LastIndexOf(',') + 1);
			}
			SchemaNode2 group = null;
			if (cfInfoGroups.ContainsKey(groupName))
			{
				group = cfInfoGroups.w(groupName);
			}
			else
			{
				group = new SchemaNode2();
				group.Title = groupName;
				group.Key = internalId;
				group.Path = fieldType;
				cfInfoGroups.J(groupName, group);
			}
			bool isName = TextSlicer.cm(partName, "name");
			bool isType = TextSlicer.cm(partName, "type") || TextSlicer.cm(partName, "typeid");
			bool isExternalId = TextSlicer.cm(partName, "externalid");
			bool isInternalId = TextSlicer.cm(partName, "internalid");
			// For multi-select groups the value is handed to JS with "," and "\r\n". The children
			// are created from the first item list of the first part seen, and later parts fill
			// only as many children as both lists have. A part that is none of the four recognized
			// kinds is ignored here, while single-value groups throw for it.
			if (group.Path.Equals("MultiSelectCustomFieldRef"))
			{
				JS parser = new JS(value, ",", "\r\n", false);
				ElementCollection rows = parser.J();
				if (rows.M() > 0)
				{
					ElementCollection items = (ElementCollection)rows.T(0);
					if (group.Children.N() == 0)
					{
						for (int i = 0; i < items.M(); i++)
						{
							group.Children.Add(new SchemaNode2());
						}
					}
					int count = (group.Children.N() < items.M()) ? group.Children.N() : items.M();
					for (int j = 0; j < count; j++)
					{
						if (isName)
						{
							group.Children.C(j).Description = (string)items.T(j);
						}
						else if (isType)
						{
							group.Children.C(j).Kind = (string)items.T(j);
						}
						else if (isExternalId)
						{
							group.Children.C(j).Tag = (string)items.T(j);
						}
						else if (isInternalId)
						{
							group.Children.C(j).Owner = (string)items.T(j);
						}
					}
				}
			}
			else if (isName)
			{
				group.Description = value;
			}
			else if (isType)
			{
				group.Kind = value;
			}
			else if (isExternalId)
			{
				group.Tag = value;
			}
			else
			{
				if (!isInternalId)
				{
					throw ErrorMessages2.CreateException("Core", "Error when reading information about the columns.", new object[0]);
				}
				group.Owner = value;
			}
		}

		/// <summary>
		/// Walks levels through the record metadata (child) while building the matching branch of
		/// the output model (parent). At each level it finds the attribute or element by name,
		/// moving into the base type on both sides and retrying the same level when the name is
		/// absent. It reuses or adds the model node and descends, and at the end stores the
		/// converted value on the last field. A level name found nowhere throws "Error when reading
		/// the table metadata."
		/// </summary>
		protected internal void BuildFieldModel(QueryNode parent, QueryNode child, string[] levels, string value, string type)
		{
			QueryNode field = new QueryNode();
			bool isAttribute = false;
			// A path that starts at internalid or externalid targets record attributes, so the
			// first lookup searches the metadata's attribute children instead of its elements.
			if (levels[0].ToLower().Equals("internalid") || levels[0].ToLower().Equals("externalid"))
			{
				isAttribute = true;
			}
			QueryNode originalParent = parent;
			QueryNode originalChild = child;
			for (int i = 0; i < levels.Length; i++)
			{
				this.AddDurationUnit(parent, child);
				string level = levels[i];
				if (level.IndexOf('#') > 0)
				{
					level = TextSlicer.l(level, 0, level.IndexOf('#'));
				}
				bool found = false;
				if (child is BranchNode && isAttribute)
				{
					BranchNode branch = (BranchNode)child;
					for (int j = 0; j < branch.Children.N(); j++)
					{
						QueryNode attribute = branch.Children.C(j);
						if (attribute.Prefix.Equals(level))
						{
							child = attribute;
							found = true;
							break;
						}
					}
					// When the attribute is not on this type, the base type is tried. The model
					// side gets a copy of that base type if it has none yet, and i-- repeats the
					// same level against it.
					if (!found)
					{
						if (branch.Child != null && branch.Child is BranchNode)
						{
							child = branch.Child;
							if (parent.Child != null)
							{
								parent = parent.Child;
							}
							else
							{
								parent.Child = new BranchNode();
								branch.Child.CopyTo(parent.Child);
								parent = parent.Child;
							}
							i--;
							continue;
						}
					}
				}
				// If the attribute search failed, the walk restarts as an element search from the
				// original nodes.
				if (!found && isAttribute)
				{
					isAttribute = false;
					parent = originalParent;
					child = originalChild;
				}
				if (child is BranchNode && !found)
				{
					// For a dotted level like "entity.internalId", the element lookup uses only
					// "entity". The part after the dot is handled at the end of this pass as an
					// attribute.
					if (level.IndexOf('.') > 0)
					{
						level = TextSlicer.l(level, 0, level.IndexOf('.'));
					}
					BranchNode branch = (BranchNode)child;
					for (int k = 0; k < branch.Arguments.N(); k++)
					{
						QueryNode element = branch.Arguments.C(k);
						if (element.Prefix.Equals(level))
						{
							child = element;
							found = true;
							break;
						}
					}
					if (!found)
					{
						if (branch.Child != null && branch.Child is BranchNode)
						{
							child = branch.Child;
							if (parent.Child != null)
							{
								parent = parent.Child;
							}
							else
							{
								parent.Child = new BranchNode();
								branch.Child.CopyTo(parent.Child);
								parent = parent.Child;
							}
							i--;
							continue;
						}
						throw ErrorMessages2.CreateException("500", "Error when reading the table metadata.", new object[0]);
					}
				}
				BranchNode container = null;
				if (parent is BranchNode)
				{
					container = (BranchNode)parent;
				}
				else if (parent.Child != null && parent.Child is BranchNode)
				{
					container = (BranchNode)parent.Child;
				}
				if (container != null)
				{
					field = new QueryNode();
					// The model name keeps any "#k" marker, even after the dotted part is cut, so
					// each indexed value gets its own element. An existing element with the same
					// name is reused, so two columns under the same line end up in one line
					// element.
					string name = levels[i];
					if (name.IndexOf('.') > 0)
					{
						name = TextSlicer.l(name, 0, name.IndexOf('.'));
						if (levels[i].IndexOf('#') > 0)
						{
							name += levels[i].Substring(levels[i].IndexOf('#'));
						}
					}
					for (int l = 0; l < container.Arguments.N(); l++)
					{
						if (name.Equals(container.Arguments.C(l).Prefix))
						{
							field = container.Arguments.C(l);
							break;
						}
					}
					// A node without a name is one that was not found among the container's
					// arguments, so a new node of the same kind as the metadata node is created
					// from it. Attributes go into Children and elements into Arguments.
					if (StringUtil.Ot(field.Prefix))
					{
						if (child is BranchNode)
						{
							field = new BranchNode();
						}
						else if (child is MapNode)
						{
							field = new MapNode();
						}
						else
						{
							field = new QueryNode();
						}
						child.CopyTo(field);
						if (levels[i].IndexOf('.') == -1)
						{
							field.Prefix = levels[i];
						}
						else
						{
							field.Prefix = name;
						}
						if (!isAttribute)
						{
							container.Arguments.Add(field);
						}
						else
						{
							container.Children.Add(field);
						}
					}
				}
				// A scalar element whose type is a complex type descends into that type, so the
				// following levels are matched against its fields.
				if (!(field is BranchNode) && field.Child != null && field.Child is BranchNode)
				{
					child = child.Child;
					parent = field.Child;
				}
				else
				{
					parent = field;
				}
				// After the element part of a dotted level is placed, the level is rewritten to
				// its attribute part and repeated with isAttribute set. For "entity.internalId"
				// the second pass puts internalId as an attribute under the entity element.
				if (levels[i].IndexOf('.') > 0)
				{
					isAttribute = true;
					levels[i] = levels[i].Substring(levels[i].IndexOf('.') + 1);
					i--;
				}
			}
			// The value is converted by the alias type of the last node reached. A column of
			// internal type "aggregate" marks the field IsDistinct, so SerializeNode writes its
			// value as raw XML.
			value = NetSuiteRequest.ConvertFieldValue(value, parent.Alias);
			if (!StringUtil.Ot(type) && type.Equals("aggregate"))
			{
				field.IsDistinct = true;
			}
			field.Expression = value;
		}

		/// <summary>
		/// When the model parent is an empty element named Duration, every metadata child whose
		/// Catalog is DurationUnit is copied into it with the value "hour". Both parent and child
		/// must then be BranchNodes, or the casts throw.
		/// </summary>
		private void AddDurationUnit(QueryNode parent, QueryNode child)
		{
			if ("Duration".Equals(parent.Prefix) && ((BranchNode)parent).Arguments.N() == 0)
			{
				foreach (QueryNode element in ((BranchNode)child).Arguments)
				{
					if ("DurationUnit".Equals(element.Catalog))
					{
						BranchNode unit = new BranchNode();
						element.CopyTo(unit);
						unit.Expression = "hour";
						((BranchNode)parent).Arguments.Add(unit);
					}
				}
			}
		}

		/// <summary>
		/// Walks the comma-separated path through the metadata and reports whether the element
		/// matched by the last part has a Parent that is set and is not "1". The result is reset
		/// for each part, so only the last one counts. A dotted part moves through its element to
		/// the named attribute. Reaching a non-branch node before the last part, or one whose name
		/// does not match the part, throws.
		/// </summary>
		protected internal static bool HasTransactionalPath(string levels, QueryNode theRecord)
		{
			string[] parts = TextSlicer.cL(levels, ",");
			bool result = false;
			for (int i = 0; i < parts.Length; i++)
			{
				result = false;
				string part = parts[i];
				bool isDotted = false;
				if (parts[i].IndexOf('.') > 0)
				{
					isDotted = true;
				}
				if (theRecord is BranchNode)
				{
					BranchNode branch = (BranchNode)theRecord;
					if (!isDotted)
					{
						for (int j = 0; j < branch.Arguments.N(); j++)
						{
							QueryNode element = branch.Arguments.C(j);
							if (element.Prefix.Equals(part))
							{
								if (!StringUtil.Ot(element.Parent) && !element.Parent.Equals("1"))
								{
									result = true;
								}
								if (element is BranchNode)
								{
									theRecord = element;
								}
								else if (element.Child != null && element.Child is BranchNode)
								{
									theRecord = element.Child;
								}
								else
								{
									theRecord = element;
								}
								break;
							}
						}
					}
					else
					{
						string elementName = TextSlicer.l(part, 0, part.IndexOf('.'));
						if (!theRecord.Prefix.Equals(elementName))
						{
							for (int k = 0; k < branch.Arguments.N(); k++)
							{
								QueryNode element = branch.Arguments.C(k);
								if (element.Prefix.Equals(elementName))
								{
									theRecord = element;
									if (theRecord is BranchNode)
									{
										branch = (BranchNode)theRecord;
									}
									else if (theRecord.Child != null && theRecord.Child is BranchNode)
									{
										branch = (BranchNode)theRecord.Child;
									}
									if (!StringUtil.Ot(element.Parent) && !element.Parent.Equals("1"))
									{
										result = true;
									}
								}
							}
						}
						string attributeName = TextSlicer.l(part, part.IndexOf('.') + 1, part.Length);
						for (int l = 0; l < branch.Children.N(); l++)
						{
							QueryNode attribute = branch.Children.C(l);
							if (attribute.Prefix.Equals(attributeName))
							{
								theRecord = attribute;
								break;
							}
						}
					}
				}
				else if (!theRecord.Prefix.Equals(part) || i != parts.Length - 1)
				{
					throw ErrorMessages2.CreateException("Core", "A valid path could not be determined given the table model.", new object[0]);
				}
			}
			return result;
		}

		/// <summary>
		/// True for custom columns that belong to a custom field list. Otherwise it walks the
		/// column's internal path and stops at the first element whose Parent is set and is not
		/// "1". A column without an internal column name gives false unless the first rule applied.
		/// </summary>
		protected internal bool IsFieldInModel(ColumnDefinition2 selectColumn, QueryNode node)
		{
			bool result = false;
			bool isCustom = StringUtil.yV(selectColumn.go("other:iscustom"), false);
			if (isCustom && !StringUtil.Ot(selectColumn.go("other:customfieldlistname")))
			{
				result = true;
			}
			string internalColumnName = selectColumn.go("other:internalcolumnname");
			string[] parts = null;
			if (internalColumnName != null)
			{
				parts = TextSlicer.cL(internalColumnName, ",");
			}
			for (int i = 0; parts != null && i < parts.Length && !result; i++)
			{
				string part = parts[i];
				bool isDotted = false;
				if (parts[i].IndexOf('.') > 0)
				{
					isDotted = true;
				}
				if (node is BranchNode)
				{
					BranchNode branch = (BranchNode)node;
					if (!isDotted)
					{
						for (int j = 0; j < branch.Arguments.N(); j++)
						{
							QueryNode element = branch.Arguments.C(j);
							if (element.Prefix.Equals(part))
							{
								if (!StringUtil.Ot(element.Parent) && !element.Parent.Equals("1"))
								{
									result = true;
									break;
								}
								if (element is BranchNode)
								{
									node = element;
								}
								else if (element.Child != null && element.Child is BranchNode)
								{
									node = element.Child;
								}
								else
								{
									node = element;
								}
								break;
							}
						}
					}
					else
					{
						part = TextSlicer.l(part, part.IndexOf('.'), part.Length);
						for (int k = 0; k < branch.Children.N(); k++)
						{
							QueryNode attribute = branch.Children.C(k);
							if (attribute.Prefix.Equals(part))
							{
								node = attribute;
								break;
							}
						}
					}
				}
				else if (!node.Prefix.Equals(part) || i != parts.Length - 1)
				{
					throw ErrorMessages2.CreateException("Core", "A valid path could not be determined given the table model.", new object[0]);
				}
			}
			return result;
		}

		/// <summary>
		/// Copies each input row into a new result row. Positional rows keep the first row's
		/// position map and their own values; named rows copy every value. It then expands each
		/// column's non-empty values. "#temp" references load a temporary table, columns under path
		/// are re-serialized against the model path mapped in prefixes, and other XML is parsed as
		/// a row list or a custom field list. A column that had values but produced no output under
		/// its own name is removed.
		/// </summary>
		protected internal ItemList2<SearchRow> BuildSearchResults(LookupTable<string, string> prefixes, SearchRow[] selectValues, QueryNode record, string path)
		{
			ItemList2<SearchRow> results = new ItemList2<SearchRow>(selectValues.Length);
			LookupTable<string, string> namespaces = new LookupTable<string, string>();
			namespaces.J("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", NetSuiteRequest.GetNsVersionFromConnection(this.Connection)));
			namespaces.J("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", NetSuiteRequest.GetNsVersionFromConnection(this.Connection)));
			namespaces.J("platformCommon", string.Format("urn:common_{0}.platform.webservices.netsuite.com", NetSuiteRequest.GetNsVersionFromConnection(this.Connection)));
			bool positional = false;
			int[] positions = null;
			string[] columnNames = null;
			ConnectionStringDictionary positionMap = null;
			ConnectionStringCursor cursor = prefixes.J();
			if (selectValues.Length > 0 && selectValues[0].PS())
			{
				positionMap = (ConnectionStringDictionary)selectValues[0].Pn();
				positional = true;
				positions = new int[prefixes.u()];
				columnNames = new string[prefixes.u()];
				int count = 0;
				while (cursor.Ea())
				{
					string name = (string)cursor.EL();
					if (positionMap.ContainsKey(name.ToLower()))
					{
						columnNames[count] = name;
						positions[count] = (int)positionMap.C(name.ToLower());
						count++;
					}
				}
				// Prefix names missing from the position map are dropped, so columnNames and
				// positions stay aligned with count entries filled in order.
				if (columnNames.Length > count)
				{
					int[] trimmedPositions = new int[count];
					string[] trimmedNames = new string[count];
					int next = 0;
					for (int k = 0; k < count; k++)
					{
						if (columnNames[k] != null)
						{
							trimmedNames[next] = columnNames[k];
							trimmedPositions[next] = positions[k];
							next++;
						}
					}
					positions = trimmedPositions;
					columnNames = trimmedNames;
				}
			}
			else
			{
				int count = 0;
				columnNames = new string[prefixes.u()];
				while (cursor.Ea())
				{
					columnNames[count++] = (string)cursor.EL();
				}
			}
			for (int i = 0; i < selectValues.Length; i++)
			{
				SearchRow row = this.Context.Pq();
				if (positional)
				{
					row.Fq(true);
					row.Fc(selectValues[0].Pn());
					row.Fg(selectValues[i].PF());
				}
				else
				{
					foreach (string name in selectValues[i].Ph())
					{
						for (int m = 0; m < selectValues[i].FD(name); m++)
						{
							row.DW(name, selectValues[i].qX(name, m), m);
						}
					}
				}
				results.Add(row);
			}
			PathTracker nameBuffer = new PathTracker();
			PathTracker aggregateNameBuffer = new PathTracker();
			PathTracker xpathBuffer = new PathTracker();
			PathTracker wrapBuffer = new PathTracker();
			string suffix = this.GetSearchSuffix();
			for (int n = 0; n < results.N(); n++)
			{
				SearchRow row = results.x(n);
				ElementCollection values = null;
				if (positional)
				{
					values = (ElementCollection)row.PF();
				}
				for (int col = 0; col < columnNames.Length; col++)
				{
					string columnName = columnNames[col];
					bool removeColumn = true;
					int valueCount = 0;
					bool hasValue = false;
					if (values != null)
					{
						object entry = values.p(positions[col]);
						if (entry is ElementCollection)
						{
							valueCount = ((ElementCollection)entry).M();
						}
						else if (entry is string && !StringUtil.Ot((string)entry))
						{
							valueCount = 1;
						}
					}
					else
					{
						valueCount = row.FD(columnName);
					}
					for (int v = 0; v < valueCount; v++)
					{
						try
						{
							string value = NetSuiteRequest.GetFieldValue(row, columnName, v);
							if (!StringUtil.Ot(value))
							{
								hasValue = true;
								// A temporary-table reference is a value that does not start with
								// '<', is under 400 characters and ends with "#temp" in any case.
								// Anything else is treated as XML.
								if (!value.StartsWith("<") && value.Length < 400 && value.ToLower().EndsWith("#temp"))
								{
									this.ExpandTempTable(value, row, record, namespaces, columnName);
								}
								else if (!StringUtil.Ot(path) && columnName.ToLower().StartsWith(path.ToLower()))
								{
									XmlReaderWrapper reader = new XmlReaderWrapper();
									reader.kN("ResolveXPathOnSet=false");
									reader.kO(value);
									reader.ki("/[1]");
									string mappedPath = prefixes.w(columnName);
									string remaining = mappedPath;
									QueryNode node = record;
									// The mapped model path is split on '_' and followed one field
									// at a time. "ItemList_Item" resolves FindChildField(record,
									// "ItemList"), then "Item" beneath it.
									while (remaining.IndexOf('_') > -1)
									{
										string segment = TextSlicer.l(remaining, 0, remaining.IndexOf('_'));
										node = NetSuiteRequest.FindChildField(node, segment);
										remaining = TextSlicer.cD(remaining, remaining.IndexOf('_') + 1);
									}
									node = NetSuiteRequest.FindChildField(node, remaining);
									if (node != null)
									{
										string xml = this.SerializeRecord(node, "            ", reader, false, namespaces, true);
										row.DW(columnName, xml, v);
										removeColumn = false;
									}
								}
								else
								{
									XmlReaderWrapper reader = new XmlReaderWrapper();
									reader.kN("ResolveXPathOnSet=false");
									if (value.StartsWith("<Row>"))
									{
										wrapBuffer.w(0);
										wrapBuffer.FX("<Top>").FX(value).FX("</Top>");
									}
									reader.kO(value);
									reader.ki("/[1]");
									string elementName = "";
									// Only the text after the first underscore of the reader's
									// root name is used to find the model field.
									if (reader.G().IndexOf('_') > -1)
									{
										elementName = reader.G().Substring(reader.G().IndexOf('_') + 1);
									}
									else
									{
										elementName = reader.G();
									}
									QueryNode node = NetSuiteRequest.FindChildField(record, elementName);
									// Row-list XML (first child compared equal to "row") is spread
									// across columns. A list type with a single argument is
									// unwrapped first, so fields are looked up on the line type
									// rather than on the list.
									if (reader.O() > 0 && node != null && StringUtil.yW("row", reader.l(0)))
									{
										if (node is BranchNode && ((BranchNode)node).Arguments.N() == 1)
										{
											node = ((BranchNode)node).Arguments.C(0);
										}
										else if (node.Child != null && node.Child is BranchNode && ((BranchNode)node.Child).Arguments.N() == 1)
										{
											node = ((BranchNode)node.Child).Arguments.C(0);
										}
										for (int rowIndex = 0; rowIndex < reader.O(); rowIndex++)
										{
											xpathBuffer.w(0);
											xpathBuffer.FX("/[1]/[").FX(rowIndex + 1).FX("]");
											reader.ki(xpathBuffer.ToString());
											for (int fieldIndex = 0; fieldIndex < reader.O(); fieldIndex++)
											{
												string fieldName = reader.l(fieldIndex);
												nameBuffer.FX(elementName);
												xpathBuffer.w(0);
												xpathBuffer.FX("/[1]/[").FX(rowIndex + 1).FX("]/").FX(fieldName);
												reader.ki(xpathBuffer.ToString());
												// A leaf field is stored under elementName_field at
												// the row's index. A field with children is
												// serialized against the model and stored under
												// elementName_field plus the search suffix. The
												// source column is kept only when one of the
												// produced names equals it.
												if (reader.O() == 0)
												{
													nameBuffer.w(0);
													nameBuffer.FX(elementName);
													if (fieldName.IndexOf('_') > 0)
													{
														nameBuffer.FX("_").FX(TextSlicer.cD(fieldName, fieldName.IndexOf('_') + 1));
													}
													string fieldValue = reader.r();
													string targetName = nameBuffer.ToString();
													row.DW(targetName, StringUtil.Od(fieldValue), rowIndex);
													if (columnName.Length == nameBuffer.f() && StringUtil.yW(columnName, targetName))
													{
														removeColumn = false;
													}
												}
												else
												{
													// The suffix is stripped to find the model field and
													// added back in the stored column name, so the
													// column keeps the Aggregate ending its caller
													// expects.
													if (!StringUtil.Ot(suffix) && fieldName.EndsWith(suffix))
													{
														fieldName = TextSlicer.l(fieldName, 0, fieldName.Length - suffix.Length);
													}
													string fieldXml = this.SerializeRecord(NetSuiteRequest.FindChildField(node, fieldName), "            ", reader, false, namespaces, false);
													aggregateNameBuffer.w(0);
													aggregateNameBuffer.FX(elementName).FX("_").FX(fieldName).FX(suffix);
													string aggregateName = aggregateNameBuffer.ToString();
													row.DW(aggregateName, fieldXml, rowIndex);
													if (aggregateName.Length == columnName.Length && StringUtil.yW(columnName, aggregateName))
													{
														removeColumn = false;
													}
												}
												xpathBuffer.w(0);
												xpathBuffer.FX("/[1]/[").FX(rowIndex + 1).FX("]");
												reader.ki(xpathBuffer.ToString());
											}
											reader.ki("/[1]");
										}
									}
									else if (columnName.Equals("customfieldlistaggregate"))
									{
										node = NetSuiteRequest.FindChildField(record, "CustomFieldList");
										if (node != null)
										{
											string fieldXml = this.SerializeRecord(node, "            ", reader, false, namespaces, false);
											row.DW(columnName, fieldXml, 0);
											removeColumn = false;
										}
									}
								}
							}
						}
						catch (Exception)
						{
							throw ErrorMessages2.CreateException("Core", "The aggregate is not valid XML: {0}.", new object[]
							{
								columnName
							});
						}
					}
					// Positional rows null out the value slot so their shared position map is left
					// intact. Named rows pass the column to Fj instead.
					if (removeColumn && hasValue)
					{
						if (values != null)
						{
							values.e(null, positions[col]);
						}
						else
						{
							row.Fj(columnName);
						}
					}
				}
				// The first internalid value is written back through qB, so the row exposes a
				// single internalid value even after the expansions above.
				if (row.FD("internalid") > 0)
				{
					row.qB("internalid", row.qX("internalid", 0));
				}
			}
			return results;
		}

		/// <summary>
		/// Strips the "#temp" marker at its last '#', then reads the temporary table and its column
		/// list, wrapping any failure in ConnectorException. Each result row is written into row at
		/// increasing indexes under lower-cased column names. Columns ending in the search suffix
		/// are re-serialized against the record field with that name minus the suffix.
		/// </summary>
		private void ExpandTempTable(string newTable, SearchRow row, QueryNode record, LookupTable<string, string> prefixesTouched, string tblNameForColumn)
		{
			ParameterGroups parameters = this.Connection.DU();
			UpdateResult result = null;
			ColumnDefinition2[] columns = null;
			try
			{
				if (newTable.ToLower().EndsWith("#temp"))
				{
					newTable = TextSlicer.l(newTable, 0, newTable.LastIndexOf("#"));
				}
				result = parameters.f(ColumnDescriptor.G(newTable).O());
				columns = parameters.r("", "", newTable);
			}
			catch (Exception e)
			{
				throw new ConnectorException(e);
			}
			string prefix = "";
			// A column named like "ItemListAggregate", with suffix "Aggregate", gives the prefix
			// "ItemList_". A nested "CustomFieldListAggregate" is then stored as
			// "ItemList_customfieldlistaggregate", so it does not collide with the record's own
			// custom field list.
			if (tblNameForColumn.ToLower().IndexOf(this.GetSearchSuffix().ToLower()) > -1)
			{
				prefix = TextSlicer.l(tblNameForColumn, 0, tblNameForColumn.Length - this.GetSearchSuffix().Length) + "_";
			}
			int rowIndex = 0;
			while (result.mz())
			{
				foreach (ColumnDefinition2 column in columns)
				{
					string value = result.mB(result.mI(column.M().ToLower()));
					if (!StringUtil.Ot(this.GetSearchSuffix()) && column.M().ToLower().EndsWith(this.GetSearchSuffix().ToLower()))
					{
						XmlReaderWrapper reader = new XmlReaderWrapper();
						reader.kN("ResolveXPathOnSet=false");
						reader.kO(value);
						reader.ki("/[1]");
						string propName = column.M().Substring(0, column.M().Length - this.GetSearchSuffix().Length);
						string xml = this.SerializeRecord(NetSuiteRequest.FindChildField(record, propName), "            ", reader, false, prefixesTouched, false);
						if (StringUtil.yW(column.M(), "CustomFieldList" + this.GetSearchSuffix()) && tblNameForColumn.ToLower().IndexOf(this.GetSearchSuffix().ToLower()) > 0)
						{
							row.DW(prefix + column.M().ToLower(), xml, rowIndex);
						}
						else
						{
							row.DW(column.M().ToLower(), xml, rowIndex);
						}
					}
					else
					{
						row.DW(column.M().ToLower(), value, rowIndex);
					}
				}
				rowIndex++;
			}
		}

		/// <summary>
		/// Re-serializes the reader's current XML element against the model node. With tags, the
		/// xsi:type comes from the source "type" attribute or else from the model, a namespace is
		/// declared when new, and the attributes are mapped. For a branch node, each source child
		/// with a model field is serialized recursively at a deeper indent, and children named
		/// "value" without a field become platformCore:value elements. A scalar node writes its
		/// converted text. The base type is serialized untagged at the same reader position.
		/// </summary>
		protected internal string SerializeRecord(QueryNode theRecord, string indent, XmlReaderWrapper xdoc, bool includeXmlTags, LookupTable<string, string> ns2PrefixMappings, bool isTopLevel)
		{
			PathTracker buffer = new PathTracker();
			ItemList2<string> addedPrefixes = new ItemList2<string>();
			bool hasContent = false;
			if (includeXmlTags)
			{
				this.typeBuffer.w(0);
				for (int i = 0; i < xdoc.p(); i++)
				{
					if (xdoc.N(i).ToLower().Equals("type"))
					{
						this.typeBuffer.FX(" xsi:type=\"").FX(StringUtil.Oi(xdoc.J(i))).FX("\"");
					}
				}
				if (this.typeBuffer.f() == 0 && !StringUtil.Ot(theRecord.Alias) && !StringUtil.Ot(theRecord.Owner) && !theRecord.Owner.Equals("xsd"))
				{
					this.typeBuffer.FX(" xsi:type=\"").FX(theRecord.Owner).FX(":").FX(theRecord.Alias).FX("\"");
				}
				string namespaceDeclaration = this.GetNamespaceDeclaration(theRecord, ns2PrefixMappings);
				if (namespaceDeclaration.Length > 0)
				{
					addedPrefixes.Add(theRecord.Target);
				}
				buffer.FX(indent).FX("<").FX(theRecord.Target).FX(":").FX(theRecord.Prefix).FX(this.typeBuffer.ToString());
				this.WriteRecordAttributes(theRecord, xdoc, buffer, ns2PrefixMappings, addedPrefixes);
			}
			if (theRecord is BranchNode)
			{
				if (includeXmlTags)
				{
					buffer.FX(">\r\n");
				}
				for (int i = 0; i < xdoc.O(); i++)
				{
					hasContent = true;
					QueryNode child = NetSuiteRequest.FindChildField(theRecord, xdoc.l(i));
					string currentPath = xdoc.N();
					if (child != null)
					{
						this.pathBuffer.w(0);
						this.pathBuffer.FX(xdoc.N()).FX("/[").FX(i + 1).FX("]");
						// The reader position is moved to the child and restored with currentPath
						// afterwards. The recursion changes the shared position, and the loop must
						// continue from the parent.
						xdoc.ki(this.pathBuffer.ToString());
						this.indentBuffer.w(0);
						this.indentBuffer.FX("  ").FX(indent);
						buffer.FX(this.SerializeRecord(child, this.indentBuffer.ToString(), xdoc, true, ns2PrefixMappings, isTopLevel)).FX("\r\n");
						xdoc.ki(currentPath);
					}
					else if (xdoc.l(i).ToLower().Equals("value"))
					{
						this.pathBuffer.w(0);
						this.pathBuffer.FX(xdoc.N()).FX("/[").FX(i + 1).FX("]");
						xdoc.ki(this.pathBuffer.ToString());
						this.typeBuffer.w(0);
						for (int j = 0; j < xdoc.p(); j++)
						{
							string attributeName = xdoc.N(j).ToLower();
							if (attributeName.Equals("type"))
							{
								this.typeBuffer.FX(" xsi:type=\"").FX(StringUtil.Oi(xdoc.J(j))).FX("\"");
							}
							else if (attributeName.Equals("internalid"))
							{
								this.typeBuffer.FX(" platformCore:internalId=\"").FX(StringUtil.Oi(xdoc.J(j))).FX("\"");
							}
							else if (attributeName.Equals("typeid"))
							{
								this.typeBuffer.FX(" platformCore:typeId=\"").FX(StringUtil.Oi(xdoc.J(j))).FX("\"");
							}
							else if (attributeName.Equals("scriptid"))
							{
								this.typeBuffer.FX(" platformCore:scriptId=\"").FX(StringUtil.Oi(xdoc.J(j))).FX("\"");
							}
							else if (attributeName.Equals("externalid"))
							{
								this.typeBuffer.FX(" platformCore:externalId=\"").FX(StringUtil.Oi(xdoc.J(j))).FX("\"");
							}
						}
						// Values are escaped only for top-level calls; nested calls write the
						// reader's text as read.
						string value = isTopLevel ? StringUtil.Oi(xdoc.r()) : xdoc.r();
						buffer.FX(indent).FX("  <platformCore:value").FX(this.typeBuffer.ToString()).FX(">").FX(value).FX("</platformCore:value>\r\n");
						xdoc.ki(currentPath);
					}
				}
			}
			else if (includeXmlTags)
			{
				buffer.FX(">");
				string value = NetSuiteRequest.ConvertFieldValue(xdoc.r(), theRecord.Alias);
				buffer.FX(value);
			}
			// Base-type fields read the same source element, so their output is joined to this
			// element's own content without moving the reader.
			if (theRecord.Child != null)
			{
				string baseXml = this.SerializeRecord(theRecord.Child, indent, xdoc, false, ns2PrefixMappings, isTopLevel);
				if (baseXml.Length > 0)
				{
					buffer.FX("\r\n").FX(baseXml);
					hasContent = true;
				}
			}
			if (includeXmlTags)
			{
				if (hasContent)
				{
					buffer.FX(indent);
				}
				buffer.FX("</").FX(theRecord.Target).FX(":").FX(theRecord.Prefix).FX(">");
			}
			for (int i = 0; i < addedPrefixes.N(); i++)
			{
				ns2PrefixMappings.O(addedPrefixes.C(i));
			}
			string result = buffer.ToString();
			return result;
		}

		/// <summary>
		/// Only source attributes that name a model field are copied. The base-type chain is
		/// searched as well, and any prefix newly declared here is reported back through
		/// prefixesTouched for removal.
		/// </summary>
		private void WriteRecordAttributes(QueryNode theRecord, XmlReaderWrapper xdoc, PathTracker buf, LookupTable<string, string> ns2PrefixMappings, ItemList2<string> prefixesTouched)
		{
			if (theRecord is BranchNode)
			{
				for (int i = 0; i < xdoc.p(); i++)
				{
					QueryNode attribute = NetSuiteRequest.FindChildField(theRecord, xdoc.N(i));
					if (attribute != null)
					{
						buf.FX(" ").FX(attribute.Target).FX(":").FX(attribute.Prefix).FX("=\"").FX(StringUtil.Oi(xdoc.J(i))).FX("\"");
						string namespaceDeclaration = this.GetNamespaceDeclaration(attribute, ns2PrefixMappings);
						if (namespaceDeclaration.Length > 0)
						{
							buf.FX(namespaceDeclaration);
							prefixesTouched.Add(attribute.Target);
						}
					}
				}
			}
			if (theRecord.Child != null)
			{
				this.WriteRecordAttributes(theRecord.Child, xdoc, buf, ns2PrefixMappings, prefixesTouched);
			}
		}

		/// <summary>
		/// Unless the aggregate column mode setting is "ignore", each top-level prefix column (no
		/// '_' past position 0 and not a customfieldlistaggregate) is checked against the rows for
		/// any "prefix_*" column. On a match, the columns of table suffixPrefix_prefix are loaded,
		/// and names not yet in namesAlreadyUsedForCustomFields are added. Any failure while
		/// loading that table is swallowed, and the column is skipped.
		/// </summary>
		protected internal void CollectAggregateColumns(LookupTable<string, string> prefixes, string suffixPrefix, IResultSink sink, ItemList2<string> namesAlreadyUsedForCustomFields, ItemList2<ColumnDefinition2> requiredColumns, ItemList2<SearchRow> columnValuesToUse, ItemList2<SearchRow> columnValuesToUse_DontModify)
		{
			string mode = this.Connection.GetStringProperty(ProviderConstants2.AggregateColumnModeSetting);
			if (StringUtil.Ot(mode) || !mode.ToLower().Equals("ignore"))
			{
				ConnectionStringCursor cursor = prefixes.J();
				while (cursor.Ea())
				{
					string columnName = (string)cursor.EL();
					if (columnName.IndexOf('_') <= 0 && !columnName.ToLower().EndsWith("customfieldlistaggregate"))
					{
						string prefix = prefixes.w(columnName);
						string pattern = prefix + "_*";
						bool found = false;
						if (columnValuesToUse != null)
						{
							for (int i = 0; i < columnValuesToUse.N(); i++)
							{
								SearchRow row = columnValuesToUse.C(i);
								if (row.Fm(pattern).Length > 0)
								{
									found = true;
									break;
								}
							}
						}
						if (columnValuesToUse_DontModify != null)
						{
							for (int i = 0; i < columnValuesToUse_DontModify.N() && !found; i++)
							{
								SearchRow row = columnValuesToUse_DontModify.C(i);
								if (row.Fm(pattern).Length > 0)
								{
									found = true;
									break;
								}
							}
						}
						if (found)
						{
							string tableName = suffixPrefix + "_" + prefix;
							// Record's "query:table" is set to the derived table name and
							// PendingRecords is cleared before TypeMapper.b reads the columns.
							// Both changes remain after the call.
							this.Record.qB("query:table", tableName);
							this.PendingRecords.Clear();
							try
							{
								ColumnDefinition2[] columns = TypeMapper.b(this.Context, tableName);
								for (int j = 0; j < columns.Length; j++)
								{
									ColumnDefinition2 item = columns[j];
									if (!namesAlreadyUsedForCustomFields.Contains(item.M()))
									{
										requiredColumns.Add(item);
										namesAlreadyUsedForCustomFields.Add(item.M());
									}
								}
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds every column of the suffix table. For columns of internal type "aggregate", it also
		/// maps the Og form of the lower-cased name to the Og form of the internal column name.
		/// </summary>
		protected internal void LoadColumns(ItemList2<ColumnDefinition2> requiredColumns, ItemList2<string> requiredColumnNames, LookupTable<string, string> aggregateCustomFieldColumnMappings, ConfigSource context, string suffixtableName)
		{
			foreach (ColumnDefinition2 column in TypeMapper.b(context, suffixtableName))
			{
				requiredColumns.Add(column);
				requiredColumnNames.Add(column.M());
				if (column.go("other:internaltype").Equals("aggregate"))
				{
					aggregateCustomFieldColumnMappings.J(StringUtil.Og(column.M()).ToLower(), StringUtil.Og(column.go("other:internalcolumnname")));
				}
			}
		}

		/// <summary>
		/// Value lists use a fixed set of properties. Other tables always search internalid.
		/// Columns for which dE() is false and which IsFieldInModel accepts are allowed, but they
		/// are searched only when their name starts with the associated table name. Custom columns
		/// outside the model are searched without being allowed.
		/// </summary>
		protected internal void CollectValueListColumns(bool isValueList, ItemList<string> searchPropSetList, ItemList2<string> allowedProps, ItemList2<ColumnDefinition2> selectColumns, QueryNode record, string associatedTable)
		{
			if (isValueList)
			{
				if (searchPropSetList != null)
				{
					searchPropSetList.Add("valueid");
					searchPropSetList.Add("value");
					searchPropSetList.Add("isinactive");
				}
				allowedProps.Add("valueid");
				allowedProps.Add("value");
				allowedProps.Add("isinactive");
				allowedProps.Add("abbreviation");
				return;
			}
			if (searchPropSetList != null)
			{
				searchPropSetList.Add("internalid");
			}
			foreach (ColumnDefinition2 column in selectColumns)
			{
				if (!column.dE())
				{
					if (this.IsFieldInModel(column, record))
					{
						string name = column.M().ToLower();
						allowedProps.Add(name);
						if (searchPropSetList != null && name.StartsWith(associatedTable.ToLower()))
						{
							searchPropSetList.Add(name);
						}
					}
					else if (searchPropSetList != null && StringUtil.yV(column.go("other:iscustom"), false))
					{
						searchPropSetList.Add(column.M().ToLower());
					}
				}
			}
		}

		/// <summary>
		/// Builds criteria that match any of the given internal ids and runs the saved or advanced
		/// search through SearchRequestHandler, fetching later pages while the stored page object's
		/// Level allows. It then keeps, for positional results, only the id columns and columns of
		/// the suffix table, and maps the results to one row per internal id through
		/// MapLookupResults. An empty id list leaves the criteria empty, and the search still runs.
		/// </summary>
		protected internal LookupTable<string, SearchRow> BuildSearchCriteria(ItemList2<ColumnDefinition2> selectColumns, QueryNode record, RecordMetadata instruction, ItemList2<string> internalIdsToLookup, ItemList2<string> itemPropsToSet, IResultSink sink, string suffixtableName, bool ignorePrefs)
		{
			ItemList<string> searchPropSetList = new ItemList<string>();
			LookupTable<string, SearchRow> idsToRows = new LookupTable<string, SearchRow>();
			PathTracker criteria = new PathTracker();
			this.CollectValueListColumns(ignorePrefs, searchPropSetList, itemPropsToSet, selectColumns, record, suffixtableName);
			string searchName = instruction.go("other:searchname");
			string searchType = instruction.go("other:searchtype");
			bool memorized = this.Connection.GetBoolSetting(ProviderConstants2.RequestMemorizedTransactionsSetting, false);
			foreach (string internalId in internalIdsToLookup)
			{
				// The first id opens the criteria and basic elements, writes the memorized flag
				// for TransactionSearchAdvanced searches, and opens the anyOf internalId filter.
				// Each later id only adds another searchValue.
				if (criteria.f() > 0)
				{
					criteria.FX("            <platformCore:searchValue platformCore:internalId=\"").FX(StringUtil.Oi(internalId)).FX("\" ></platformCore:searchValue>\r\n");
				}
				else
				{
					criteria.FX("    <platformSearch:criteria>\r\n");
					criteria.FX("      <platformSearch:basic>\r\n");
					if (searchName.EndsWith("TransactionSearchAdvanced"))
					{
						criteria.FX("        <platformCommon:memorized>\r\n          <platformCore:searchValue>").FX(memorized ? "true" : "false").FX("</platformCore:searchValue>\r\n        </platformCommon:memorized>\r\n");
					}
					criteria.FX("        <platformCommon:internalId platformCommon:operator=\"anyOf\">\r\n");
					criteria.FX("            <platformCore:searchValue platformCore:internalId=\"").FX(StringUtil.Oi(internalId)).FX("\"></platformCore:searchValue>\r\n");
				}
			}
			if (criteria.f() > 0)
			{
				criteria.FX("        </platformCommon:internalId>\r\n");
				// The type filter is added for TransactionSearchAdvanced searches that have a
				// search type, and for every ItemSearchAdvanced search.
				if ((!StringUtil.Ot(searchType) && searchName.EndsWith("TransactionSearchAdvanced")) || searchName.EndsWith("ItemSearchAdvanced"))
				{
					criteria.FX("        <platformCommon:type platformCommon:operator=\"anyOf\">\r\n");
					criteria.FX("          <platformCore:searchValue>").FX(StringUtil.Oi(searchType)).FX("</platformCore:searchValue>\r\n");
					criteria.FX("        </platformCommon:type>\r\n");
				}
				criteria.FX("      </platformSearch:basic>\r\n");
				criteria.FX("    </platformSearch:criteria>\r\n");
			}
			SearchRequestHandler search = new SearchRequestHandler();
			SearchQueryBuilder builder = new SearchQueryBuilder();
			builder.SetCriteriaXml(criteria.ToString());
			builder.SetCountQuery(true);
			search.ExecuteSearch(this.Context, instruction.J(), -1, false, builder, 1, instruction.J(), "", true);
			ItemList<SearchRow> results = search.GetSearchSuffix();
			string[] propNames = null;
			ConnectionStringDictionary positions = null;
			if (results.cc() > 0 && results.qP(0).PS())
			{
				propNames = results.qP(0).Fm("*");
				positions = (ConnectionStringDictionary)results.qP(0).Pn();
			}
			else
			{
				positions = new ConnectionStringDictionary();
			}
			// Paging starts at page 2 because the call above fetched the first page. The loop ends
			// when a page comes back empty, or when the state store's page object is missing or
			// its Level is below the next page number.
			int page = 2;
			for (;;)
			{
				MetadataOptions pageInfo = (MetadataOptions)((StateStore)this.Context.nB("statestore")).qY("pageobj");
				if (results.cc() <= 0 || pageInfo == null || pageInfo.Level < page)
				{
					break;
				}
				search.ExecuteSearch(this.Context, instruction.J(), -1, false, builder, 1, instruction.J(), string.Concat(page), true);
				results = search.GetSearchSuffix();
				page++;
			}
			// For positional results other than customValueList, the values are rebuilt to hold
			// only internalid, tranid, externalid and columns starting with the lower-cased suffix
			// table name. A shared new position map is built to match, and rows too short for a
			// column get null at that position.
			if (!StringUtil.Ot(suffixtableName) && results.cc() > 0 && !suffixtableName.Equals("customValueList"))
			{
				if (results.qP(0).PS())
				{
					ConnectionStringDictionary newPositions = new ConnectionStringDictionary();
					ElementCollection[] rowValues = new ElementCollection[results.cc()];
					for (int j = 0; j < rowValues.Length; j++)
					{
						rowValues[j] = new ElementCollection();
					}
					string tablePrefix = suffixtableName.ToLower();
					positions = (ConnectionStringDictionary)results.qP(0).Pn();
					foreach (string name in results.qP(0).Ph())
					{
						if (name.Equals("internalid") || name.Equals("tranid") || name.Equals("externalid") || name.StartsWith(tablePrefix))
						{
							int position = (int)positions.C(name);
							newPositions.J(name, rowValues[0].M());
							for (int k = 0; k < results.cc(); k++)
							{
								SearchRow result = results.qP(k);
								ElementCollection values = (ElementCollection)result.PF();
								if (values.M() > position)
								{
									rowValues[k].Add(values.p(position));
								}
								else
								{
									rowValues[k].Add(null);
								}
							}
						}
					}
					for (int m = 0; m < rowValues.Length; m++)
					{
						results.qP(m).Fg(rowValues[m]);
						results.qP(m).Fc(newPositions);
					}
					positions = newPositions;
				}
			}
			if (results.cc() > 0)
			{
				this.MapLookupResults(results, ignorePrefs, idsToRows, positions, propNames, searchPropSetList, itemPropsToSet);
			}
			return idsToRows;
		}

		/// <summary>
		/// For a value list, every result adds its valueid, value, isinactive and abbreviation to a
		/// single "customList" row. Otherwise each new internal id gets a positional row, sharing
		/// the result's values when its position map has the same hash code. Later results for the
		/// same id add the searched and allowed properties at the next index, which counts repeats
		/// and is reset only when a new id appears.
		/// </summary>
		private void MapLookupResults(ItemList<SearchRow> lkupResults, bool isValueList, LookupTable<string, SearchRow> idsToWmsMap, ConnectionStringDictionary searchFieldNamesToPos, string[] propNames, ItemList<string> searchPropSetList, ItemList2<string> itemPropsToSet)
		{
			int index = 0;
			SearchRow target = null;
			StringEnumerator<SearchRow> enumerator = lkupResults.C();
			try
			{
				while (enumerator.MoveNext())
				{
					SearchRow result = enumerator.Current;
					if (isValueList)
					{
						if (idsToWmsMap.u() == 0)
						{
							target = this.Context.Pq();
							target.Fq(true);
							target.Fc(searchFieldNamesToPos);
							idsToWmsMap.J("customList", target);
						}
						else
						{
							target = idsToWmsMap.w("customList");
						}
						target.qU("valueid", result.Fa("valueid"));
						target.qU("value", result.Fa("value"));
						target.qU("isinactive", result.Fa("isinactive"));
						target.qU("abbreviation", result.Fa("abbreviation"));
					}
					else
					{
						bool isExisting = false;
						if (!idsToWmsMap.ContainsKey(result.Fa("internalid")))
						{
							index = 0;
							target = this.Context.Pq();
							target.Fq(true);
							idsToWmsMap.J(result.Fa("internalid"), target);
							target.Fc(searchFieldNamesToPos);
							if (result.PS() && result.Pn().GetHashCode() == searchFieldNamesToPos.GetHashCode())
							{
								target.Fg(result.PF());
							}
						}
						else
						{
							index++;
							isExisting = true;
							target = idsToWmsMap.w(result.Fa("internalid"));
							target.Fc(searchFieldNamesToPos);
						}
						if (isExisting || !result.PS() || result.Pn().GetHashCode() != searchFieldNamesToPos.GetHashCode())
						{
							string[] names = propNames;
							if (names == null)
							{
								names = result.Ph();
							}
							foreach (string name in names)
							{
								if (searchPropSetList.Contains(name))
								{
									if (itemPropsToSet.Contains(name.ToLower()))
									{
										target.DW(name, result.Fa(name), index);
									}
								}
							}
						}
					}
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

		/// <summary>
		/// Reads the temporary table that holds bulk results into positional rows sharing one
		/// position map keyed by the lower-cased unmodified override names. The first row fixes the
		/// column indexes and picks the key column, preferring internalid, then externalid, then
		/// tranid, each only if its first value is non-empty. A repeated key value adds one to the
		/// count stored under its first slot in batchIndexTracking, which WriteBatchResults uses to
		/// write one result row per input row.
		/// </summary>
		public SearchRow[] ReadBulkResults(ColumnDescriptor queryResults, LookupTable<int, int> batchIndexTracking, bool bulk, ExpressionList<Formula> propOverrides, ExpressionList<Formula> propOverrides_DontModify)
		{
			if (queryResults == null)
			{
				// A null descriptor means the temporary table's name is unknown, and nothing can
				// be read.
				throw ErrorMessages2.CreateException("NetSuiteProviderQueryValidation", "The name of the temporary table used to perform the bulk operation could not be determined.", new object[0]);
			}
			ParameterGroups parameters = this.Connection.DU();
			UpdateResult result = null;
			try
			{
				result = parameters.f(queryResults);
			}
			catch (Exception e)
			{
				throw new ConnectorException(e);
			}
			string keyValue = null;
			string keyColumn = null;
			LookupTable<string, int> firstIndexByKey = new LookupTable<string, int>();
			bool isFirstRow = true;
			SearchRow[] rows = new SearchRow[result.jW()];
			int[] columnIndexes = new int[propOverrides.H()];
			int rowIndex = 0;
			ConnectionStringDictionary positions = new ConnectionStringDictionary();
			int missingColumns = 0;
			while (result.mz())
			{
				rows[rowIndex] = this.Context.Pq();
				rows[rowIndex].Fq(true);
				rows[rowIndex].Fc(positions);
				if (isFirstRow)
				{
					for (int i = 0; i < propOverrides.H(); i++)
					{
						if (result.mI(propOverrides.C(i).A()) == -1)
						{
							columnIndexes[i] = result.mI(propOverrides.C(i).A());
							missingColumns++;
						}
						else
						{
							columnIndexes[i] = result.mI(propOverrides.C(i).A()) + missingColumns;
						}
						positions.J(propOverrides_DontModify.C(i).A().ToLower(), i);
						if (StringUtil.yW("internalid", propOverrides_DontModify.C(i).A()) && !StringUtil.Ot(result.mB(columnIndexes[i])))
						{
							keyColumn = "internalid";
						}
						else if ((StringUtil.Ot(keyColumn) || "tranid".Equals(keyColumn)) && StringUtil.yW("externalid", propOverrides_DontModify.C(i).A()) && !StringUtil.Ot(result.mB(columnIndexes[i])))
						{
							keyColumn = "externalid";
						}
						else if (StringUtil.Ot(keyColumn) && StringUtil.yW("tranid", propOverrides_DontModify.C(i).A()) && !StringUtil.Ot(result.mB(columnIndexes[i])))
						{
							keyColumn = "tranid";
						}
					}
					isFirstRow = false;
				}
				for (int j = 0; j < propOverrides_DontModify.H(); j++)
				{
					string columnName = propOverrides_DontModify.C(j).A();
					if (result.mB(columnIndexes[j]) != null)
					{
						rows[rowIndex].qB(columnName.ToLower(), result.mB(columnIndexes[j]));
					}
				}
				if (!StringUtil.Ot(keyColumn))
				{
					keyValue = (string)((ElementCollection)rows[rowIndex].PF()).p((int)positions.C(keyColumn));
				}
				if (!StringUtil.Ot(keyValue))
				{
					int count = 1;
					int key = batchIndexTracking.u();
					if (!firstIndexByKey.ContainsKey(keyValue))
					{
						firstIndexByKey.J(keyValue, batchIndexTracking.u());
					}
					else
					{
						key = firstIndexByKey.w(keyValue);
						count += batchIndexTracking.w(key);
					}
					batchIndexTracking.J(key, count);
				}
				rowIndex++;
			}
			return rows;
		}

		/// <summary>
		/// Maps an operation name to a new handler instance by exact, case-sensitive comparison. An
		/// unlisted name returns null, so callers must check the result.
		/// </summary>
		public IRecordHandler CreateOperation(string operationName)
		{
			IRecordHandler handler = null;
			if (operationName.Equals("netsuiteAddList"))
			{
				handler = new AddListRequest();
			}
			else if (operationName.Equals("netsuiteAddListAsync"))
			{
				handler = new AsyncAddListRequest();
			}
			else if (operationName.Equals("netsuiteAttach"))
			{
				handler = new AttachRequest();
			}
			else if (operationName.Equals("netsuiteCheckAsyncStatus"))
			{
				handler = new CheckAsyncStatusRequest();
			}
			else if (operationName.Equals("netsuiteDeleteList"))
			{
				handler = new DeleteListRequest();
			}
			else if (operationName.Equals("netsuiteDeleteListAsync"))
			{
				handler = new AsyncDeleteListRequest();
			}
			else if (operationName.Equals("netsuiteDescribeNativeLists"))
			{
				handler = new TableRecordProcessor();
			}
			else if (operationName.Equals("netsuiteExecuteSoapRequest"))
			{
				handler = new SoapRequest();
			}
			else if (operationName.Equals("netsuiteGetAll"))
			{
				handler = new GetAllRequest();
			}
			else if (operationName.Equals("netsuiteGetAllCustomizations"))
			{
				handler = new GetCustomizationsRequest();
			}
			else if (operationName.Equals("netsuiteGetAsyncResults"))
			{
				handler = new GetAsyncResultRequest();
			}
			else if (operationName.Equals("netsuiteGetCustomizationBasicInformation"))
			{
				handler = new GetCustomizationBasicInfoRequest();
			}
			else if (operationName.Equals("netsuiteGetDataCenterUrls"))
			{
				handler = new GetDataCenterUrlsRequest();
			}
			else if (operationName.Equals("netsuiteSearchDeleted"))
			{
				handler = new qYk();
			}
			else if (operationName.Equals("netsuiteGetList"))
			{
				handler = new GetListRequest();
			}
			else if (operationName.Equals("netsuiteGetRoles"))
			{
				handler = new RestRolesRequest();
			}
			else if (operationName.Equals("netsuiteGetSavedSearch"))
			{
				handler = new GetSavedSearchRequest();
			}
			else if (operationName.Equals("netsuiteGetServerTime"))
			{
				handler = new GetServerTimeRequest();
			}
			else if (operationName.Equals("netsuiteListSimpleTypeValues"))
			{
				handler = new RecordTypeMapper();
			}
			else if (operationName.Equals("netsuiteLogin"))
			{
				handler = new LoginHandler();
			}
			else if (operationName.Equals("netsuiteLogout"))
			{
				handler = new LogoutHandler();
			}
			else if (operationName.Equals("netsuiteSearch"))
			{
				handler = new SearchRequest();
			}
			else if (operationName.Equals("netsuiteSearchMoreWithId"))
			{
				handler = new SearchPageRequest();
			}
			else if (operationName.Equals("netsuiteUpdateList"))
			{
				handler = new ExtendedRecordWriter();
			}
			else if (operationName.Equals("netsuiteUpdateListAsync"))
			{
				handler = new StandardRecordWriter();
			}
			else if (operationName.Equals("netsuiteUpsertList"))
			{
				handler = new qYF();
			}
			else if (operationName.Equals("netsuiteUpsertListAsync"))
			{
				handler = new qYo();
			}
			else if (operationName.Equals("netsuiteUploadFile"))
			{
				handler = new UploadFileOperation();
			}
			else if (operationName.Equals("netsuiteDownloadFile"))
			{
				handler = new FileDownloadRequest();
			}
			else if (operationName.Equals("GetOAuthAccessToken"))
			{
				handler = new OAuthLoginHandler();
			}
			else if (operationName.Equals("GetOAuthAuthorizationURL"))
			{
				handler = new OAuthAuthorizationHandler();
			}
			else if (operationName.Equals("RefreshOAuthAccessToken"))
			{
				handler = new OAuthAuthenticator();
			}
			else if (operationName.Equals("netsuiteDetachRelationship"))
			{
				handler = new DetachRecordRequest();
			}
			else if (operationName.Equals("netsuiteAttachRelationship"))
			{
				handler = new AttachContactRequest();
			}
			else if (operationName.Equals("netsuiteInitializeVendorBill"))
			{
				handler = new InitializeRequest();
			}
			return handler;
		}

		/// <summary>
		/// The BatchSize setting is clamped to at most 200 for bulk and 100 otherwise, and a value
		/// below 1 falls back to that cap. With bulk, 500 gives 200 and 0 gives 200. Without bulk,
		/// 50 stays 50.
		/// </summary>
		protected internal int GetBatchSize(bool bulk)
		{
			int limit = bulk ? 200 : 100;
			int size = this.Connection.GetIntSetting(ProviderConstants2.BatchSizeSetting, limit);
			if (size < 1)
			{
				size = limit;
			}
			if (size > limit)
			{
				size = limit;
			}
			return size;
		}

		/// <summary>
		/// Each fragment becomes a "record" parameter of one RequestSender. The connection id gets
		/// ":batch-N", where N is the number of batches already queued plus one, so the first batch
		/// is ":batch-1". Record's "pusherrors" is set to "true" before queueing.
		/// </summary>
		protected internal void SendBatches(IRecordHandler cmd, ItemList2<string> xmls, bool forceXmlResponse, ItemList<tJd> batchQueries)
		{
			this.Record.qB("pusherrors", "true");
			this.Record.Fj("record");
			RequestSender sender = new RequestSender();
			for (int i = 0; i < xmls.N(); i++)
			{
				sender.AddParameter("record", xmls.C(i));
			}
			sender.SetConnectionId(this.Record.Fa("connectionid") + ":batch-" + (batchQueries.cc() + 1));
			this.QueueBatch(sender, cmd, null, batchQueries);
		}

		/// <summary>
		/// Nothing happens when no batch was queued. Otherwise the result rows of every batch are
		/// collected in queue order and written either as async job status rows or as per-record
		/// write results, depending on the async services setting.
		/// </summary>
		private void ProcessBatchResults(ItemList<tJd> batchQueries, string tableName, int retries, LookupTable<int, int> batchIndexTracking)
		{
			if (batchQueries.cc() == 0)
			{
				return;
			}
			ItemList2<SearchRow> results = new ItemList2<SearchRow>();
			bool useAsync = this.Connection.GetBoolSetting(ProviderConstants2.UseAsyncServicesSetting, false);
			this.CollectBatchResults(batchQueries, results);
			ParameterGroups parameters = this.Connection.DU();
			if (useAsync)
			{
				this.SendJobStatus(tableName, results, retries);
			}
			else
			{
				this.WriteBatchResults(results, batchIndexTracking, parameters);
			}
		}

		/// <summary>
		/// Drains each query fully, in the order the batches were queued, so the result index
		/// matches the order of the records.
		/// </summary>
		private void CollectBatchResults(ItemList<tJd> batchQueries, ItemList2<SearchRow> writeHashesCollected)
		{
			for (int i = 0; i < batchQueries.cc(); i++)
			{
				tJd query = batchQueries.qP(i);
				while (query.PP())
				{
					writeHashesCollected.Add(query.PE());
				}
			}
		}

		/// <summary>
		/// Wires the sender with the sink (null from SendBatches), a fresh handler of the same
		/// operation type, maxRetries and the shared session pool, then creates and records the
		/// batch query.
		/// </summary>
		private void QueueBatch(RequestSender sender, IRecordHandler cmd, IResultSink sink, ItemList<tJd> batchQueries)
		{
			sender.SetSerializer(sink);
			sender.SetInnerHandler(this.CreateBatchHandler(cmd));
			sender.SetTimeout(this.maxRetries);
			sender.SetTransport(this.Client);
			batchQueries.Add(this.CreateBatchQuery(sender, this.Context, this.Record));
		}

		/// <summary>
		/// Creates a new handler of the same type as cmd, for the batch sender. The tests run in
		/// the order listed and the first match wins. Any other type gives null.
		/// </summary>
		private IRecordHandler CreateBatchHandler(IRecordHandler cmd)
		{
			IRecordHandler result;
			if (cmd is AsyncAddListRequest)
			{
				result = new AsyncAddListRequest();
			}
			else if (cmd is AsyncDeleteListRequest)
			{
				result = new AsyncDeleteListRequest();
			}
			else if (cmd is StandardRecordWriter)
			{
				result = new StandardRecordWriter();
			}
			else if (cmd is qYo)
			{
				result = new qYo();
			}
			else if (cmd is AddListRequest)
			{
				result = new AddListRequest();
			}
			else if (cmd is DeleteListRequest)
			{
				result = new DeleteListRequest();
			}
			else if (cmd is ExtendedRecordWriter)
			{
				result = new ExtendedRecordWriter();
			}
			else if (cmd is qYF)
			{
				result = new qYF();
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Writes one output row per input record. A result without error messages counts as
		/// success "True", whatever its issuccess value. With messages, the messages and codes are
		/// each joined by CRLF and the success flag is kept, or defaults to "false". A result index
		/// found in origBatchIndexTracking is written that many times, so records grouped under one
		/// key get one row each, and missing indexes are written once.
		/// </summary>
		private void WriteBatchResults(ItemList2<SearchRow> resArr, LookupTable<int, int> origBatchIndexTracking, ParameterGroups parameters)
		{
			PathTracker messages = new PathTracker();
			PathTracker codes = new PathTracker();
			for (int i = 0; i < resArr.N(); i++)
			{
				SearchRow result = resArr.C(i);
				messages.w(0);
				codes.w(0);
				string internalId = result.Fa("baseref_internalid");
				string externalId = result.Fa("baseref_externalid");
				string success = result.Fa("baseref_issuccess");
				if (success == null)
				{
					success = "false";
				}
				if (result.FD("errormessage") > 0)
				{
					for (int j = 0; j < result.FD("errormessage"); j++)
					{
						messages.FX((j > 0) ? "\r\n" : "").FX(result.qX("errormessage", j));
						codes.FX((j > 0) ? "\r\n" : "").FX((result.FD("errormessage") > j) ? result.qX("errorcode", j) : "");
					}
				}
				else
				{
					success = "True";
				}
				for (int k = (origBatchIndexTracking.ContainsKey(i) ? origBatchIndexTracking.w(i) : 1) - 1; k >= 0; k--)
				{
					ElementCollection row = new ElementCollection();
					row.Add(success);
					row.Add(codes.ToString());
					row.Add(messages.ToString());
					row.Add(null);
					row.Add(StringUtil.yV(success, false) ? "1" : "0");
					row.Add(internalId);
					row.Add(externalId);
					row.Add("1");
					try
					{
						parameters.A(ParameterGroups.w, row);
					}
					catch (Exception e)
					{
						throw new ConnectorException(e);
					}
				}
			}
		}

		/// <summary>
		/// Searches depth-first: the base-type chain first, then the node's own attributes, then
		/// its elements, so an inherited field with the same name wins over a local one. Returns
		/// null when nothing matches under TextSlicer.cm.
		/// </summary>
		public static QueryNode FindChildField(QueryNode prop, string targetPropInternalColumnName)
		{
			QueryNode found = null;
			if (prop.Child != null)
			{
				found = NetSuiteRequest.FindChildField(prop.Child, targetPropInternalColumnName);
			}
			if (found == null && prop is BranchNode)
			{
				BranchNode branch = (BranchNode)prop;
				for (int i = 0; i < branch.Children.N(); i++)
				{
					QueryNode attribute = branch.Children.C(i);
					if (TextSlicer.cm(targetPropInternalColumnName, attribute.Prefix))
					{
						found = attribute;
						break;
					}
				}
				if (found == null)
				{
					for (int i = 0; i < branch.Arguments.N(); i++)
					{
						QueryNode element = branch.Arguments.C(i);
						if (TextSlicer.cm(targetPropInternalColumnName, element.Prefix))
						{
							found = element;
							break;
						}
					}
				}
			}
			return found;
		}

		/// <summary>
		/// Writes one status row per async job result, holding "true", three nulls, the retry count
		/// as text, the job status, the job id and the table name.
		/// </summary>
		protected internal void SendJobStatus(string tableName, ItemList2<SearchRow> lr, int retries)
		{
			ParameterGroups parameters = this.Connection.DU();
			if (lr.N() > 0)
			{
				foreach (SearchRow result in lr)
				{
					ElementCollection row = new ElementCollection();
					row.Add("true");
					row.Add(null);
					row.Add(null);
					row.Add(null);
					row.Add(string.Concat(retries));
					row.Add(result.Fa("status"));
					row.Add(result.Fa("jobid"));
					row.Add(tableName);
					try
					{
						parameters.A(ParameterGroups.w, row);
					}
					catch (Exception e)
					{
						throw new ConnectorException(e);
					}
				}
			}
		}

		/// <summary>
		/// Computed once per instance and then cached. The aggregate postfix setting (true when
		/// unset) gives "Aggregate", and false gives an empty suffix, which turns off the suffix
		/// checks in BuildSearchResults and ExpandTempTable.
		/// </summary>
		protected internal string GetSearchSuffix()
		{
			if (this.SearchSuffix == null)
			{
				bool useSuffix = this.Connection.GetBoolSetting(ProviderConstants2.UseAggregatePostfixSetting, true);
				if (useSuffix)
				{
					this.SearchSuffix = "Aggregate";
				}
				else
				{
					this.SearchSuffix = "";
				}
			}
			return this.SearchSuffix;
		}

		/// <summary>
		/// Versions written as four digits, an underscore and more are read with the underscore as
		/// a decimal point, so "2021_2" becomes 2021.2. Other strings are parsed as they are. Null
		/// uses the built-in default version string, and a string that cannot be read passes -1 as
		/// the fallback.
		/// </summary>
		public static double ParseNetSuiteVersion(string s)
		{
			if (s == null)
			{
				s = "2021_2";
			}
			double value = -1d;
			if (s.Length > 5 && s.IndexOf('_') == 4)
			{
				value = StringUtil.T(s.Replace('_', '.'), value, CultureInfo.InvariantCulture);
			}
			else
			{
				value = StringUtil.T(s, value, CultureInfo.InvariantCulture);
			}
			return value;
		}

		/// <summary>
		/// A null row or a blank "nsversion" falls back to the built-in default version string
		/// before parsing.
		/// </summary>
		public static double GetVersionFromRecord(SearchRow prefs)
		{
			string s = "2021_2";
			if (prefs != null && !StringUtil.Ot(NetSuiteRequest.GetNsVersion(prefs)))
			{
				s = NetSuiteRequest.GetNsVersion(prefs);
			}
			return NetSuiteRequest.ParseNetSuiteVersion(s);
		}

		/// <summary>
		/// Unlike GetVersionFromRecord, prefs must not be null here, because Fa is called on it
		/// directly.
		/// </summary>
		public static string GetNsVersion(SearchRow prefs)
		{
			string result = "2021_2";
			if (!StringUtil.Ot(prefs.Fa("nsversion")))
			{
				result = prefs.Fa("nsversion");
			}
			return result;
		}

		/// <summary>
		/// Reads the version setting from the connection, falling back to the built-in default. The
		/// metadata lookups and the platform namespace URIs in this class all use this value.
		/// </summary>
		public static string GetNsVersionFromConnection(Connection connection)
		{
			string result = "2021_2";
			if (!StringUtil.Ot(connection.DD(ProviderConstants2.VersionSetting)))
			{
				result = connection.DD(ProviderConstants2.VersionSetting);
			}
			return result;
		}

		public static string ConvertTimeZone(string tz, string dt)
		{
			string result = dt;
			DateTimeValue date = DateTimeValue.C(dt, "");
			if (!StringUtil.Ot(tz))
			{
				DateTimeValue converted = DateTimeValue.Q(date, tz);
				result = converted.Wo("");
			}
			else
			{
				result = date.Wo("");
			}
			return result;
		}

		public static string FormatDateOnly(string tz, string dt)
		{
			string result = dt;
			if (!StringUtil.Ot(dt))
			{
				DateTimeValue date = DateTimeValue.C(dt, "").kh();
				date.V(-8);
				if (date.Sj() > 4 || (date.Sj() == 4 && date.Su() > 0))
				{
					date.b(1);
				}
				result = date.Wo("yyyy-MM-dd");
			}
			return result;
		}

		/// <summary>
		/// The type name is mapped through DateTimeConstants.x to the integer codes that
		/// ConvertByType branches on.
		/// </summary>
		public static string ConvertFieldValue(string value, string type)
		{
			string result = NetSuiteRequest.ConvertByType(value, DateTimeConstants.x(type));
			return result;
		}

		/// <summary>
		/// Empty values are returned unchanged. Code 3 becomes "true" or "false" through yV with
		/// false as the default. Code 6 is formatted as a 'Z'-suffixed timestamp after kh(). Code 5
		/// uses the default format. Code 17 is rebuilt on a fixed day from Sj, Su and Sw before
		/// formatting. Any other code returns the value as given.
		/// </summary>
		public static string ConvertByType(string value, int propType)
		{
			if (!StringUtil.Ot(value))
			{
				if (propType == 3)
				{
					value = (StringUtil.yV(value, false) ? "true" : "false");
				}
				else if (propType == 6)
				{
					DateTimeValue date = DateTimeValue.d(value, false, true).kh();
					value = date.Wo("yyyy-MM-dd'T'HH:mm:ss'Z'");
				}
				else if (propType == 5)
				{
					DateTimeValue date = DateTimeValue.d(value, false, true);
					value = date.Wo("");
				}
				else if (propType == 17)
				{
					DateTimeValue date = DateTimeValue.d(value, false, true);
					date = new DateTimeValue(1970, 1, 1, date.Sj(), date.Su(), date.Sw());
					value = date.Wo("");
				}
			}
			return value;
		}

		/// <summary>
		/// Returns the rows ordered by id, through FieldReference keys inserted with
		/// SortedInserter, rather than in lookup-table order.
		/// </summary>
		protected internal ItemList2<SearchRow> CollectRecords(LookupTable<string, SearchRow> idsToWmsMap)
		{
			ItemList<KeyBase> keys = new ItemList<KeyBase>();
			ConnectionStringCursor cursor = idsToWmsMap.J();
			while (cursor.Ea())
			{
				string id = (string)cursor.EL();
				SortedInserter.InsertSorted(keys, new FieldReference(id, idsToWmsMap.w(id)), true, false);
			}
			ItemList2<SearchRow> records = new ItemList2<SearchRow>();
			StringEnumerator<KeyBase> enumerator = keys.C();
			try
			{
				while (enumerator.MoveNext())
				{
					KeyBase key = enumerator.Current;
					records.Add(((FieldReference)key).Column);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return records;
		}

		/// <summary>
		/// Copies each OAuth connection setting that has a value into the row. The version "1.0" is
		/// sent only together with a client id, and sign_method falls back to HMAC-SHA256 when none
		/// is configured.
		/// </summary>
		protected internal static void AddOAuthParameters(DataConnection connection, SearchRow info)
		{
			if (!StringUtil.Ot(connection.GetStringProperty("oauthclientid")))
			{
				info.qB("client_id", connection.GetStringProperty("oauthclientid"));
				info.qB("version", "1.0");
			}
			if (!StringUtil.Ot(connection.GetStringProperty("oauthclientsecret")))
			{
				info.qB("client_secret", connection.GetStringProperty("oauthclientsecret"));
			}
			if (!StringUtil.Ot(connection.GetStringProperty("oauthaccesstoken")))
			{
				info.qB("token", connection.GetStringProperty("oauthaccesstoken"));
			}
			if (!StringUtil.Ot(connection.GetStringProperty("oauthaccesstokensecret")))
			{
				info.qB("token_secret", connection.GetStringProperty("oauthaccesstokensecret"));
			}
			if (!StringUtil.Ot(connection.GetStringProperty("oauthsignmethod")))
			{
				info.qB("sign_method", connection.GetStringProperty("oauthsignmethod"));
				return;
			}
			info.qB("sign_method", "HMAC-SHA256");
		}

		/// <summary>
		/// Credentials are stripped from the row when the version parses below 2020.0 while
		/// sessions are on (the default), or when header mode is used. In header mode an NLAuth
		/// "authentication" value is built only when there is no OAuth access token and both user
		/// and password are set. It has the form "NLAuth nlauth_account=&lt;account&gt;,
		/// nlauth_email=&lt;user&gt;, nlauth_signature=&lt;password&gt;", with ",
		/// nlauth_role=&lt;role&gt;" appended when a role id is configured.
		/// </summary>
		protected internal static void AddAuthentication(DataConnection connection, SearchRow info, bool addHeaders)
		{
			double version = NetSuiteRequest.GetVersionFromRecord(info);
			bool useSessions = connection.GetBoolSetting(ProviderConstants2.UseSessionsSetting, true);
			if ((version < 2020.0 && useSessions) || addHeaders)
			{
				info.Fj("user");
				info.Fj("password");
				info.Fj("");
			}
			if (addHeaders)
			{
				if (StringUtil.Ot(connection.GetStringProperty("oauthaccesstoken")) && !StringUtil.Ot(connection.GetStringProperty("user")) && !StringUtil.Ot(connection.GetStringProperty("password")))
				{
					string role = StringUtil.Ot(connection.GetStringProperty(ProviderConstants2.RoleIdSetting)) ? "" : (", nlauth_role=" + connection.GetStringProperty(ProviderConstants2.RoleIdSetting));
					string value = "NLAuth nlauth_account=" + connection.GetStringProperty(ProviderConstants2.AccountIdSetting) + ", nlauth_email=" + connection.GetStringProperty("user") + ", nlauth_signature=" + connection.GetStringProperty("password") + role;
					info.qB("authentication", value);
				}
			}
		}

		/// <summary>
		/// All three context values are required, or the method throws before building anything.
		/// The URL is the row's "resturl" followed by "/app/site/hosting/restlet.nl" with script,
		/// deploy, index and searchid parameters. The three context values pass through
		/// StringUtil.Oq, while restIndex is written as given.
		/// </summary>
		protected internal static void BuildRestletUrl(ConfigSource context, SearchRow info, int restIndex)
		{
			string restUrl = info.Fa("resturl");
			string deploymentNumber = context.nn("deploymentnum");
			string scriptId = context.nn("scriptid");
			string searchId = context.nn("searchid");
			if (StringUtil.Ot(deploymentNumber) || StringUtil.Ot(scriptId) || StringUtil.Ot(searchId))
			{
				throw ErrorMessages2.CreateException("500", "Please specify a deployment number, scriptid, and searchid for executing a Restlet.", new object[0]);
			}
			string url = string.Concat(new object[]
			{
				restUrl,
				"/app/site/hosting/restlet.nl?script=",
				StringUtil.Oq(scriptId),
				"&deploy=",
				StringUtil.Oq(deploymentNumber),
				"&index=",
				restIndex,
				"&searchid=",
				StringUtil.Oq(searchId)
			});
			info.qB("url", url);
		}

		/// <summary>
		/// Looks for an In comparison on the named column and returns its value list. Only And
		/// compounds are searched, checking compound.f() before compound.M(). Or compounds, other
		/// node types, a null filter and a missing match all return null.
		/// </summary>
		protected internal static SearchFilter[] FindFieldByName(SearchFilter op, string propInternalColumnName)
		{
			SearchFilter[] result = null;
			if (op != null)
			{
				if (op is CompoundFilterNode)
				{
					CompoundFilterNode compound = (CompoundFilterNode)op;
					if (compound.r() == BoolOperator.And)
					{
						result = NetSuiteRequest.FindFieldByName(compound.f(), propInternalColumnName);
						if (result == null)
						{
							result = NetSuiteRequest.FindFieldByName(compound.M(), propInternalColumnName);
						}
					}
				}
				else if (op is FilterComparison)
				{
					FilterComparison comparison = (FilterComparison)op;
					if (comparison.J() == ComparisonOperator.In && comparison.s() is ColumnReference && StringUtil.yW(((ColumnReference)comparison.s()).A(), propInternalColumnName) && comparison.d() is dmX)
					{
						dmX values = (dmX)comparison.d();
						result = values.O();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Cleared by CollectAggregateColumns before each table's columns are read.
		/// </summary>
		protected internal ItemList2<SearchRow> PendingRecords = new ItemList2<SearchRow>();

		protected internal ConfigSource Context = null;

		/// <summary>
		/// The request row that InitializeCore fills and that BuildRecordList, BuildInsertRequest
		/// and SendBatches send.
		/// </summary>
		protected internal SearchRow Record = null;

		protected internal DataConnection Connection = null;

		protected internal SqlParser Query = null;

		/// <summary>
		/// Set from Connection on each LogMessage call, not in InitializeCore.
		/// </summary>
		private ErrorLogger logger = null;

		/// <summary>
		/// Limits the SESSION_TIMED_OUT retries in ExecuteWithRetry, so the default of 2 allows
		/// three attempts. QueueBatch also passes it to SetTimeout.
		/// </summary>
		protected internal int maxRetries = 2;

		/// <summary>
		/// Null means not computed yet. GetSearchSuffix fills it on first use, and an empty string
		/// is a valid cached value.
		/// </summary>
		protected internal string SearchSuffix = null;

		/// <summary>
		/// Scratch buffer for xsi:type text and for the value attributes in SerializeRecord, used
		/// by SerializeNode and SerializeRecord.
		/// </summary>
		private PathTracker typeBuffer = new PathTracker();

		/// <summary>
		/// Scratch buffer for the reader path of the child being visited in SerializeRecord.
		/// </summary>
		private PathTracker pathBuffer = new PathTracker();

		/// <summary>
		/// Scratch buffer for the child indent in SerializeNode and SerializeRecord. Each taken
		/// string is kept in a local before recursion reuses the buffer.
		/// </summary>
		private PathTracker indentBuffer = new PathTracker();

		private PathTracker attributeBuffer = new PathTracker();

		/// <summary>
		/// Shared by the Format helpers, WriteCustomFieldValue and BuildInsertRequest. Each user
		/// takes its text out before another writes to it.
		/// </summary>
		private PathTracker valueBuffer = new PathTracker();

		/// <summary>
		/// Wraps a column name as a KeyBase so names can be ordered through
		/// SortedInserter.InsertSorted in BuildRecordModel and ClassifyColumns.
		/// </summary>
		internal sealed class ColumnKey : KeyBase
		{
			private string key = "";

			public ColumnKey(string key)
			{
				this.key = key;
			}

			public void SetKey(string key)
			{
				this.key = key;
			}

			public string GetKey()
			{
				string result = this.key;
				return result;
			}
		}
	}
}
