/*
 * Executes a parsed statement against one document collection as REST requests, paced to a
 * request-unit budget. Execute reads the collection identifiers from the _rid column's metadata,
 * prepares shared headers and the key-column list, then expands the query. Bulk input becomes one
 * generated SQL statement per bound record; otherwise the query runs alone. ExecuteStatements
 * sends the statements in BatchScope batches, resizing each batch from the measured charge and the
 * remaining one-second budget. Outcomes arrive through HandleRequestError and OnExecutionError
 * into results and lastError, and ProcessResults turns them into output rows and charge totals.
 */
using System;

namespace CosmosDb.Metadata {
	
    internal class SqlQueryExecutor : DocumentDbBase, IAuthStep, IQueryResultSink {
        /// <summary>
        /// Used only as the argument to ConnectionStringUtil.j, both for the pacing waits and for
        /// the polling waits.
        /// </summary>
        private readonly object waitLock = new object();
        /// <summary>
        /// Set by OnExecutionError, so the latest exception overwrites earlier ones.
        /// ExecuteStatements rethrows it once all statements have run.
        /// </summary>
        private System.Exception lastError = null;
        /// <summary>
        /// Holds the lowercased key column names collected in Execute. BuildUpdateStatement puts
        /// assignments to these columns into WHERE instead of SET.
        /// </summary>
        private ResultList<string> keyColumnNames = new ResultList<string>();
        /// <summary>
        /// Keyed by each statement's index as text. ProcessResults clears it after every batch, so
        /// the wait in ExecuteBatch only counts the current batch's entries.
        /// </summary>
        private KeyIndex results = new KeyIndex();
        /// <summary>
        /// Request units charged within the current batch. Charges come from partition-key lookups
        /// in AddCommand, document reads in BuildUpdateDocument and successful bulk results.
        /// ExecuteStatements zeroes it after each batch.
        /// </summary>
        private float _requestCharge = 0f;
        /// <summary>
        /// Charge of bulk results whose ExecutedTimestamp falls more than 1000 ms after the batch
        /// window start. A positive value makes ExecuteStatements open a new window.
        /// </summary>
        private float _overflowRUCostPerThreadPerSecond = 0f;
        private OperationKind operationKind;
        private string collectionUrl;
        private string partitionKeyPath;
        private bool isBulkOperation;
        private IResponseWriter resultWriter;
        private ResultList<ColumnInfo> resultColumns;
        private string collectionLink;
        public void Execute(RequestContext _connection) {
			InitializeFromContext (_connection);
			// Math.Max keeps the thread cap at 1 or more, whatever the MaxThreads header holds.
			int _maxThreadCount = Math.Max(ConnectionStringUtil.jP (RequestHeaders.rw ("MaxThreads"), 100), 1);
			float _writeThroughputBudget = ConnectionStringUtil.E (RequestHeaders.rw ("WriteThroughputBudget"), 400f); //RU/s
			// While the base cost stays 0, ExecuteStatements treats the allowed rate as one
			// statement per batch until a charge is measured.
			float _baseRUCostPerStatement = ConnectionStringUtil.jP (RequestHeaders.rw ("BaseRUCostPerStatement"), 0);
			
			operationKind = Query.A();
			
			// Every collection identifier below comes from OTHER: metadata on the _rid column, so
			// this code relies on the schema carrying that column.
			ColumnInfo _collectionPath = TableSchema.q("_rid");
			partitionKeyPath = DocumentDbBase.NormalizeResourcePath (_collectionPath.JM ("OTHER:PARTITIONPATH"));
			CollectionResourceId = _collectionPath.JM ("OTHER:COLLRID"); //collectionRId
			CollectionId = _collectionPath.JM ("OTHER:COLLID"); //collectionId
			DatabaseResourceId = _collectionPath.JM ("OTHER:DBRID"); //databaseRId
			DatabaseId = _collectionPath.JM ("OTHER:DBID"); //databaseId
			
			RequestHeaders.UN("repeatelementxpath", "/json");
			RequestHeaders.UN("separatorcharacter", "" + DocumentDbBase.PathSeparator);
			collectionLink = DocumentDbBase.BuildResourceLink(DatabaseResourceId, CollectionResourceId, null);
			// collectionUrl is only the default target; AddCommand replaces it with a
			// document-level path for each statement.
			collectionUrl = AccountEndpoint + "/" + collectionLink;
			
			string _dateFormat = (ConnectionStringUtil.cI(Connection.dv("DateFormat"))) ? "yyyy-MM-ddTHH:mm:ss.fff zzz" : Connection.dv("DateFormat");
			
			if (!ConnectionStringUtil.cI (partitionKeyPath)) {
				ResultReader.SetCollectionName(partitionKeyPath);
			}
			ResultReader.SetAliasName(_dateFormat);
			ResultReader.SetIsFlatResult (Connection.QS ("StripJsonQuotes", true));

			// isBulkOperation decides both how statements are expanded and whether failures become
			// per-row results instead of exceptions.
			isBulkOperation = ConnectionHelper.jA (Query.f());
			
			resultWriter = Connection.Gy().f();
			resultColumns = Connection.Gy().s();
			
			// Each schema column that passes the ES test is recorded as a key column and passed to
			// RequestHeaders.UN as an elementname#/elementpath# pair, with path /json/<name>. For
			// bulk input it also becomes an output column.
			for (int _index = 0; _index < TableSchema.Y(); _index++) {
				if (TableSchema.ES (_index)) {
					string _elementName = TableSchema.m(_index);
					keyColumnNames.Add (_elementName.ToLower ());
					
					RequestHeaders.UN("elementname#", _elementName);
					RequestHeaders.UN("elementpath#", ("/json" + "/" + _elementName));
					if (isBulkOperation) {resultColumns.Add (TableSchema.E(_index));}
				}
			}
			
			// For bulk input the output column layout is fixed before any statement runs, so
			// ProcessResults can write one value per resultColumns entry.
			if (isBulkOperation) {
				resultWriter.s(resultColumns.E (typeof (ColumnInfo)));
			}
			
			ResultList<QueryParser> finalCommandList = this.ExpandStatements(Query);
			
			ExecuteStatements(finalCommandList, _maxThreadCount, _writeThroughputBudget, _baseRUCostPerStatement); 
        }

		/// <summary>
		/// Sends statements in batches whose size is the allowed writes per second. That size is
		/// the remaining budget divided by the base per-statement cost, floored, capped at
		/// _maxThreads and at least 1. The base cost only grows, rising to the running average
		/// charge when that is higher. Example with budget 400: a first batch of one statement
		/// charged 10 RU in 50 ms sets the base to 10 and leaves 390, so the next batch holds 39.
		/// If those 39 cost 390 RU by 300 ms, the budget hits 0. The loop then waits out the 700 ms
		/// left, restores 400 and allows 40.
		/// </summary>
		private void ExecuteStatements(ResultList<QueryParser> statementList, int _maxThreads, float _writeThroughputBudget, float _baseRUCostPerStatement) {
			int _writeThreadCount = 1; 
			float _RUCostPerThreadPerSecond = 0;
			int _ExecCommandsSize = 0;
			float _writeBudgetForTest = _writeThroughputBudget;
			ResultList<RestRequestHandler> nlistArr = new ResultList<RestRequestHandler>();
			// The first batch always holds one statement, which gives the first charge
			// measurement.
			BatchScope _batcher = new BatchScope(this, _writeThreadCount);
			long timer = (DateParser.i()).lv();
			try {
				for (int i = 0; i < statementList.Ce(); i++) {
					AddCommand(nlistArr, statementList.UI(i), i);
					
					if((nlistArr.Ce() >= _writeThreadCount) || ((i == statementList.Ce() - 1))) {
						//execute the current collection of commands once the batch is full or the list is done
						int _batchSize = ExecuteBatch(_batcher, nlistArr, timer);
						_ExecCommandsSize += _batchSize;
						_RUCostPerThreadPerSecond += _requestCharge;
						
						if(_ExecCommandsSize > 0) {
							// This is the average charge per executed statement across all batches
							// so far; Math.Max means a cheap batch never lowers the base.
							_baseRUCostPerStatement = Math.Max((_RUCostPerThreadPerSecond/_ExecCommandsSize), _baseRUCostPerStatement);
						}
						
						long exetimer = (DateParser.i().lv() - timer);
						long difftime = (1000L - exetimer); 
						// A batch that ran past 1000 ms also opens a new window; the new window
						// starts now and is already charged with this batch.
						if(this._overflowRUCostPerThreadPerSecond > 0 || difftime < 0) {
							//previous second already went over budget - reset for the new second window; 
							_writeBudgetForTest = _writeThroughputBudget - _requestCharge;
							timer = (DateParser.i().lv());
							difftime = (1000L);
						} else {
							_writeBudgetForTest -= _requestCharge;
						}
						
						float _writeOpsPerSec = _baseRUCostPerStatement > 0 ? (_writeBudgetForTest/_baseRUCostPerStatement) : 1;
						// Near the end of a window, with under 200 ms left and less than 20% of
						// the budget remaining, the loop waits for the next window instead of
						// sending a tiny batch.
						bool _isWriteWaitTimeOptimized = (difftime<200 && (_writeBudgetForTest < (0.2*_writeThroughputBudget)));
						// Waiting out the rest of the window restores the full budget. When
						// difftime is 0 or less, WaitFor adds no delay.
						if(difftime <= 0 || _isWriteWaitTimeOptimized || (_writeOpsPerSec<1)) {
							WaitFor(difftime);
							timer = DateParser.i().lv();
							_writeBudgetForTest = _writeThroughputBudget;
							_writeOpsPerSec = _baseRUCostPerStatement > 0 ? (_writeBudgetForTest/_baseRUCostPerStatement) : 1;
						}
						
						_writeThreadCount = Math.Min((int)Math.Floor(_writeOpsPerSec), _maxThreads);
						if(_writeThreadCount < 1) {
							_writeThreadCount = 1;
						}
						// A new BatchScope is created for every batch, so its size matches the
						// recomputed _writeThreadCount.
						_batcher = new BatchScope(this, _writeThreadCount);
						
						// Both charge counters are per batch and must be zeroed here, since
						// AddCommand and ProcessResults add to them during the next batch.
						_requestCharge = 0;
						_overflowRUCostPerThreadPerSecond = 0;
					}
				}
				// Errors reported through OnExecutionError do not stop the loop. Only after all
				// statements are sent is the last one rethrown: a ConnectorException as is, any
				// other type wrapped with the text from PY.
				if (this.lastError != null) {
					if (this.lastError is ConnectorException) {
						throw (ConnectorException)this.lastError;
					} else {
						throw new ConnectorException("", ConnectionStringUtil.PY(this.lastError));
					}
				}
			} finally {
				// ExecuteBatch calls R on each batch's scope; this finally also calls R on the
				// last scope when an exception leaves the loop.
				_batcher.R();
			}
		}
		
		/// <summary>
		/// Only positive delays are passed on to ConnectionStringUtil.j.
		/// </summary>
		private void WaitFor(long _timeWaitPerPeriod) {
            if (_timeWaitPerPeriod > 0) {
				ConnectionStringUtil.j(waitLock, (int)_timeWaitPerPeriod);
			}
		}
		/// <summary>
		/// Hands each handler whose IsAsyncCall is false to the batch scope. It then loops, calling
		/// j with 20 on each pass, until results.s() reaches the handler count. Bulk statements
		/// that failed in AddCommand were given to results.l with their error row before the batch
		/// was sent.
		/// </summary>
		private int ExecuteBatch(BatchScope batcher, ResultList<RestRequestHandler> nlistArr, long time) {
			try {
				foreach(RestRequestHandler nList in nlistArr) {
					if(!(nList.IsAsyncCall())) {
						batcher.W(nList);
					}
				}
				while(results.s() < nlistArr.Ce()) {
					ConnectionStringUtil.j(waitLock, 20);
				}
				batcher.R();
				return this.ProcessResults(RequestContext, time, nlistArr);
			} finally {
				// The caller reuses this list for the next batch, so it is cleared even when an
				// exception escapes.
				nlistArr.Clear();
			}
		}
		
		/// <summary>
		/// Builds one RestRequestHandler for a statement. It resolves the HTTP method, partition
		/// key value and target URL through ResultReader and prepares the body for inserts and
		/// updates. For other operations it first looks up a missing partition key value, because
		/// BuildRequest refuses a request without a target filter. For bulk input, a
		/// ConnectorException becomes an error row plus a placeholder handler with no request, so
		/// one bad record does not stop the others.
		/// </summary>
		private void AddCommand (ResultList<RestRequestHandler> commands, QueryParser parsedCommand, int _index) {
			try {
				string id = "";
				string partitionkeyVal = "";
				string url = collectionUrl;
				// A non-null R on the parsed statement is reported as code 500 before any request
				// is built.
				if(parsedCommand.R != null) {
					throw new ConnectorException("500", ConnectionStringUtil.PY(parsedCommand.R));
				}
				ResultReader.SetRequestContext (parsedCommand.f());
				ResultReader.ResolveHttpMethod ();
				string _requestType = ResultReader.GetHttpMethod ();
                partitionkeyVal = ConnectionStringUtil.ji  (ResultReader.GetResourceId (), "");
                // With resource IDs as keys, the URL uses the rid path and the partition key value
                // is lowercased. Otherwise the name-based path is used, and the value becomes the
                // database/collection/value resource link.
                if(UseRidAsPrimaryKey) {
					url = DocumentDbBase.BuildResourcePath(AccountEndpoint, DatabaseResourceId, CollectionResourceId, partitionkeyVal, false); 
					partitionkeyVal = ConnectionStringUtil.ji (partitionkeyVal.ToLower (), CollectionResourceId.ToLower ());
				} else {
					url = DocumentDbBase.BuildResourcePath(AccountEndpoint, DatabaseId, CollectionId, partitionkeyVal, true); 
					partitionkeyVal = DocumentDbBase.BuildResourceLink(DatabaseId, CollectionId, partitionkeyVal);
				}
				
				// Insert sends the GetQueryPath text as the request body; update sends the merged
				// document from BuildUpdateDocument.
				if(operationKind == OperationKind.Insert) {
					id = ResultReader.GetQueryPath ();
				} else if (operationKind == OperationKind.Update) {
					string _resolvedurl = url;
					// Without a target filter, the update reads the document through the rid-based
					// path.
					if(ResultReader.GetTargetFilter() == null) {
						_resolvedurl = DocumentDbBase.BuildResourcePath(AccountEndpoint, DatabaseResourceId, CollectionResourceId, ResultReader.GetResourceId (), false);
					}
					
					id = BuildUpdateDocument(partitionKeyPath, _resolvedurl, partitionkeyVal);
				} else if (!(ConnectionStringUtil.cI (partitionKeyPath) || ResultReader.GetTargetFilter () != null)) {
					string _resolvedurl = DocumentDbBase.BuildResourcePath(AccountEndpoint, DatabaseResourceId, CollectionResourceId, ResultReader.GetResourceId (), false);
					ConnectionProperties[] idValArr = this.QueryDocuments(_resolvedurl, "docs", partitionKeyPath, "/json/Documents");
					if(idValArr != null) {
						ResultReader.SetTargetFilter(idValArr[0].rw (DocumentDbBase.BuildJsonPathExpression(partitionKeyPath, "_")), (TableSchema.n (partitionKeyPath))?TableSchema.q (partitionKeyPath):new ColumnInfo(partitionKeyPath, partitionKeyPath));
						if(!ConnectionStringUtil.cI (idValArr[0].rw ("RequestCharge"))) { 
							_requestCharge += ConnectionStringUtil.E (idValArr[0].rw ("RequestCharge"), 0); 
						}
					}
				}
				ConnectionProperties finalCommandSet = BuildRequest(url, _requestType, id, operationKind);
				commands.Add(new RestRequestHandler(_index, RequestContext, finalCommandSet, operationKind, partitionkeyVal, ResultReader.GetBindings(), _requestType, isBulkOperation, false));
			} catch (ConnectorException e) {
				if(isBulkOperation) {
					this.results.l("" + _index, BuildErrorRow (e));
					commands.Add(new RestRequestHandler(_index, RequestContext, null, operationKind, null, ResultReader.GetBindings(), null, isBulkOperation, true));	
				} else {
					throw e;
				}
			} finally {
				// ResultReader holds per-statement state such as the target filter, so it is reset
				// on every path, success or failure.
				ResultReader.Reset();
			}
		}
		
        /// <summary>
        /// Starts from the shared RequestHeaders and adds postdata only when a body exists. It sets
        /// text/plain for inserts and application/query+json otherwise. The code 500 check on the
        /// target filter comes before the URL is set, so no request without a partition key value
        /// is produced.
        /// </summary>
        private ConnectionProperties BuildRequest(string _documentarray, string _requestType, string _id, OperationKind _operationType) {
			ConnectionProperties _parsedCommand = RequestContext.et ();
			_parsedCommand.ro (RequestHeaders);
			
			if(!ConnectionStringUtil.cI (_id)) {
				_parsedCommand.UN("postdata", _id);
			}
			_parsedCommand.UN("requesttype", _requestType);
			_parsedCommand.UN("contenttype", (_operationType == OperationKind.Insert) ? "text/plain; charset=UTF-8" : "application/query+json"); 
			SqlRequestBuilder.TargetEntry _currentPartitionKeyValue = ResultReader.GetTargetFilter();
			
			if(_currentPartitionKeyValue == null) {
				throw ErrorMessageFactory.CreateException("500", "Partition key value parameter is required in order to execute the operation.", new object[0]);
			}
			SetPartitionKeyHeader(ResultReader.GetTargetFilter (), _parsedCommand);
			_parsedCommand.UN("url", _documentarray);
			return _parsedCommand;
		}
        /// <summary>
        /// For structured updates, the current document is read, by ID when a target filter exists
        /// and by a partition-path query otherwise. The updated columns are then merged into it and
        /// it is reserialized, and the read's charge counts against the batch. For raw JSON
        /// updates, the body is written directly and the partition key value is read back out of
        /// that JSON to set the target filter.
        /// </summary>
        private string BuildUpdateDocument(string _collectionDocument, string _url, string _partitionKeyValue) {
			ColumnInfo idPath = (TableSchema.n(_collectionDocument))?TableSchema.q (_collectionDocument):new ColumnInfo(_collectionDocument, _collectionDocument);
			if(!ResultReader.IsRawJsonDoc()) {
            	bool _hasPartitonKey = (ResultReader.GetTargetFilter() != null);
				if(UseRidAsPrimaryKey) { //to lower case for case-insensitive partitons
					_partitionKeyValue = _partitionKeyValue.ToLower ();
				}
				ConnectionProperties queryResult = (_hasPartitonKey)?this.GetDocumentById(_url, _partitionKeyValue, "docs", "/json", false)[0]:QueryDocuments(_url, "docs", _collectionDocument, "/json/Documents")[0];
				string _idList = queryResult.rw ("result");
				
				DocumentReader _jsonParser = new DocumentReader ();
				ValueList<DocumentNode> jsonNodes = new ValueList<DocumentNode>();
				ValueList<DocumentNode> documentRootNode = _jsonParser.Parse ("/json", "json", _idList, false);
				if(!ConnectionStringUtil.cI (queryResult.rw ("RequestCharge"))) {
					_requestCharge += ConnectionStringUtil.E (queryResult.rw ("RequestCharge"), 0); 
				}
				// Only a query-based read with a partition path sets the target filter from the
				// fetched document's value for that path.
				if(!ConnectionStringUtil.cI (_collectionDocument) && !_hasPartitonKey) {
					ResultReader.SetTargetFilter(queryResult.rw(_collectionDocument), idPath);
				}
				ResultReader.AppendInsertColumns (jsonNodes, documentRootNode, null);
				NodeTreeHelper.MergeNodes (documentRootNode, jsonNodes, 1);
				_idList = NodeTreeHelper.SerializeWithIndent (documentRootNode, false); 
				return _idList;
			} else {
				StringBuilderSink _idList = new StringBuilderSink ();
				ResultReader.AppendInsertColumns (null, null, _idList);
				string _USRIdList = _idList.ToString ();
				string _partitionKeyPath = DocumentDbBase.QueryJsonValue (_collectionDocument, TableSchema.Qb ("_rid", "OTHER:PARTITIONPATH"), _USRIdList);
				ResultReader.SetTargetFilter (_partitionKeyPath, idPath);
				return _USRIdList;
			}
		}
		private ResultList<QueryParser> ExpandStatements(QueryParser inputCommand) {
			ResultList<QueryParser> result;
			if(isBulkOperation) {
				result = GenerateStatements(inputCommand);
			} else {
				result = new ResultList<QueryParser>();
				result.Add(inputCommand);
			} 
			return result;
			
		}
		/// <summary>
		/// Parses the statement's bindings into OB through Connection.Gy().pv and wraps any parse
		/// failure in CK. When the bindings fail the cI check, _JObj stays null, an empty list
		/// comes back and nothing executes. Each Np() pass yields at most one statement; kinds
		/// other than delete, update and insert add nothing.
		/// </summary>
		private ResultList<QueryParser> GenerateStatements (QueryParser _parsedCommand) {
			ResultList<QueryParser> _generatedSql = new ResultList<QueryParser>();
			string _bindings = ConnectionHelper.jW(_parsedCommand.f());
			OB _JObj;
			try {
				_JObj = (ConnectionStringUtil.cI(_bindings))?null:Connection.Gy().pv(new PartitionKeyRef(_bindings));
			} catch (System.Exception e) {
				throw new CK(ConnectionStringUtil.PY(e));
			}
			
			
			if(_JObj != null) {
				Om jsonGenerator = new Om (_JObj, _parsedCommand, Connection , TableSchema, true);
				// Null h slots get a ColumnInfo built from the matching f entry, because the
				// statement builders call methods on h for every f entry present in the record.
				for (int _i = 0; _i < jsonGenerator.h.Length; _i++) {
					if(jsonGenerator.h[_i] == null) {
						ColumnInfo _property = new ColumnInfo(jsonGenerator.f[_i], null);
						jsonGenerator.h[_i] = _property;
					}
				}
				while(_JObj.Np()) { //generate the next REST operation list.
					QueryParser _command = GenerateStatement(_parsedCommand, jsonGenerator, _JObj);
					if(_command != null) {
						_generatedSql.Add(_command);
					}
				}
			}
			return _generatedSql;
		}
		/// <summary>
		/// The target is written as bracketed parts; for example, B() = orders, i() = shop and m()
		/// = db give [db].[shop].[orders]. m() is used only together with i().
		/// </summary>
		private QueryParser GenerateStatement(QueryParser _parsedCommand, Om _jsonGenerator, OB _jObj) {
			QueryParser _resolvedCommand = null;
			
			PartitionKeyRef _jsonTree = _parsedCommand.f().CM(); 
			string _collectionPath = "[" + _jsonTree.B() + "]"; 
			string _parentAttribute = _jsonTree.i();
			string _parentType = _jsonTree.m();
			if (!ConnectionStringUtil.cI(_parentAttribute)) {
				_collectionPath = "[" + _parentAttribute + "]." + _collectionPath;
				if (!ConnectionStringUtil.cI(_parentType)) {
					_collectionPath = "[" + _parentType + "]." + _collectionPath;
				}
			}
			if(_parsedCommand.A() == OperationKind.Delete) { 
				_resolvedCommand = this.BuildDeleteStatement(_jsonGenerator, _jObj, _collectionPath);
			} else if (_parsedCommand.A() == OperationKind.Update) {
				_resolvedCommand = this.BuildUpdateStatement(_jsonGenerator, _jObj, _collectionPath);
			} else if(_parsedCommand.A() == OperationKind.Insert) {
				_resolvedCommand = this.BuildInsertStatement(_jsonGenerator, _jObj, _collectionPath);
			}
			return _resolvedCommand;
		}
		/// <summary>
		/// Each field present in the current record becomes a "name"=value test, joined with AND.
		/// Values of the alf kind are single-quoted with inner quotes doubled. Example: id 5 and
		/// name O'Brien, with name of the alf kind, give DELETE FROM [c] WHERE "id"=5 AND
		/// "name"='O''Brien'.
		/// </summary>
		private QueryParser BuildDeleteStatement(Om _jsontable, OB _jObj, string _collectionName) {
			QueryParser _sqlCommand;
            string _wherePred = "";
            StringAccumulator deleteCMD = new StringAccumulator ();
            deleteCMD.ep("DELETE FROM ").ep(_collectionName).ep(" WHERE");
			for(int _i = 0; _i < _jsontable.f.Length; _i++) {
				if(_jObj.pU (_jObj.pX (_jsontable.f [_i]))) {
                    string _jsonVal = _jObj.pJ (_jObj.pX (_jsontable.f [_i]));
                    ColumnInfo _attribute = _jsontable.h [_i];
					_wherePred += (_wherePred.Length == 0) ? " " : " AND ";
                    _wherePred += "\"" + _attribute.W () + "\"";
					if(ConnectionHelper.iO(_attribute.j (), KindTable<JsonValueKind>.alf) == KindTable<JsonValueKind>.alf) {
						_jsonVal = "'" + (_jsonVal ?? "").Replace("'", "''") + "'";
					}

					_wherePred += "=" + _jsonVal;
				}
            }
			deleteCMD.ep(_wherePred);
			_sqlCommand = QueryParser.H(deleteCMD.ToString());
			return _sqlCommand;
		}
		/// <summary>
		/// Assignments to key columns, matched case-insensitively against keyColumnNames, go to
		/// WHERE joined by AND. All others go to SET joined by commas, and a null value is written
		/// as null. Example with key id: id 5 and qty 2 give UPDATE [c] SET "qty"=2  WHERE "id"=5,
		/// with two spaces before WHERE.
		/// </summary>
		private QueryParser BuildUpdateStatement(Om _jsontable, OB _jObj, string _collectionName) {
			QueryParser _sqlCommand;
			StringAccumulator _updateCMD = new StringAccumulator ();
            StringAccumulator _paramSet = new StringAccumulator ();
            StringAccumulator _whereClause = new StringAccumulator ();	
			_updateCMD.ep("UPDATE ").ep(_collectionName).ep(" SET ");
			for(int _i = 0; _i < _jsontable.f.Length; _i++) {
				if(_jObj.pU (_jObj.pX (_jsontable.f [_i]))) {
                    StringAccumulator _paramVal = new StringAccumulator ();
					string _jsonVal = _jObj.pJ (_jObj.pX (_jsontable.f [_i]));
					ColumnInfo _attrName = _jsontable.h [_i];
                    _paramVal.ep("\"").ep(_attrName.W ()).ep("\"");
					if(_jsonVal == null) {
						_jsonVal = "null";
					} else if(ConnectionHelper.iO(_attrName.j (), KindTable<JsonValueKind>.alf) == KindTable<JsonValueKind>.alf) {
						_jsonVal = "'" + _jsonVal.Replace("'", "''") + "'";					
					}
					_paramVal.ep("=").ep(_jsonVal);
					if (keyColumnNames.Contains(_attrName.W().ToLower())) {
						_whereClause.ep(_whereClause.H() == 0 ? "" : " AND ").ep(_paramVal);
					} else {
						_paramSet.ep(_paramSet.H() == 0 ? "" : ",").ep(_paramVal);
					}
				}
			}
			
			
			_updateCMD.ep(_paramSet).ep(" ").ep(" WHERE ").ep(_whereClause);
			_sqlCommand = QueryParser.H(_updateCMD.ToString());
			return _sqlCommand;	
		}
		/// <summary>
		/// Column names come from the record's f entries rather than from the ColumnInfo. Values
		/// are literals, quoted and null-handled as in BuildUpdateStatement. Example: id 5 and name
		/// Ann, with name of the alf kind, give INSERT INTO [c] ("id","name")VALUES (5,'Ann').
		/// </summary>
		private QueryParser BuildInsertStatement (Om _jsontable, OB _jObj, string _collectionName) {
			QueryParser _sqlCommand;
			StringAccumulator columnNames = new StringAccumulator ();
            StringAccumulator params_qmark = new StringAccumulator ();
			for(int _i = 0; _i < _jsontable.f.Length; _i++) {
				if(_jObj.pU (_jObj.pX (_jsontable.f [_i]))) {
					string _jsonVal = _jObj.pJ (_jObj.pX (_jsontable.f [_i]));
					string _attrName = _jsontable.f [_i];
					if(_jsonVal == null) {
						_jsonVal = "null";
					} else if(ConnectionHelper.iO(_jsontable.h [_i].j (), KindTable<JsonValueKind>.alf) == KindTable<JsonValueKind>.alf) {
						_jsonVal = "'" + _jsonVal.Replace("'", "''") + "'";
					}
					columnNames.ep(columnNames.H() == 0 ? "" : ","); columnNames.ep("\""); columnNames.ep(_attrName); columnNames.ep("\"");
                    params_qmark.ep(params_qmark.H() == 0 ? "" : ","); params_qmark.ep(_jsonVal);
				}
			}
			StringAccumulator _insertCMD = new StringAccumulator ();
			_insertCMD.ep("INSERT INTO ").ep(_collectionName).ep(" (").ep(columnNames).ep(")").ep("VALUES (").ep(params_qmark).ep(")");
			_sqlCommand = QueryParser.H (_insertCMD.ToString());
			return _sqlCommand;
		}
		
		
		/// <summary>
		/// Reads each handler's entry from results by its index text. A bulk entry becomes one
		/// output row over resultColumns; entries passing the Success and RequestCharge checks add
		/// their charge and count as executed. Any that finished more than 1000 ms after the window
		/// start also add to the overflow charge. Non-bulk entries go to connectionManager's
		/// output. The returned count feeds the base-cost average in ExecuteStatements.
		/// </summary>
		private int ProcessResults(RequestContext connectionManager, long _timeStart, ResultList<RestRequestHandler> commands) {
			int _size = 0;
			try {
				foreach(RestRequestHandler response in commands) {
					ConnectionProperties tresult = (ConnectionProperties)results.q (response.GetIndexText ());
					if(isBulkOperation) {
						RowBuffer rsvals = new RowBuffer ();
						foreach(ColumnInfo rsval in resultColumns) {
							rsvals.Add(tresult.rw (rsval.W ()));
						}
						resultWriter.x(rsvals); 
						
						if(ConnectionStringUtil.jw(tresult.rw("Success"), false) && !ConnectionStringUtil.cI(tresult.rw("RequestCharge"))) { //Not set to empty or null
							
							float optu = ConnectionStringUtil.E (tresult.rw("RequestCharge"), 0);
							_requestCharge += optu;
							_size += 1;
							
							long exetimer = ConnectionStringUtil.jj(tresult.rw("ExecutedTimestamp"), 0) - _timeStart;
							long difftime = (1000L - exetimer); 
							if(difftime < 0) {
								_overflowRUCostPerThreadPerSecond += optu;
							}
						} 
					} else {
						sDN.H(connectionManager, 1);
						connectionManager.eM().rI(true);
						connectionManager.eM ().ro (tresult);
						connectionManager.ey ();
					}
                }
				return _size;
			} catch (System.Exception e) {
				// Any failure is rethrown as ConnectorException, with the original kept as the
				// inner exception.
				throw new ConnectorException("", Kzm.P(e), e);
			} finally {
				// Clearing results here is what lets the next batch's wait start from zero.
				results.Clear();
			}
		}
		
		/// <summary>
		/// Builds a row from the exception's status fields over resultColumns, so a failed bulk
		/// record still yields an output row in ProcessResults.
		/// </summary>
		private ConnectionProperties BuildErrorRow(ConnectorException e) {
			ConnectionProperties _errors = RequestContext.et();
			_errors.rI(true);
			DocumentDbBase.CopyStatusFields(_errors, e, resultColumns);
			return _errors;
		}
		
        /// <summary>
        /// Entries are passed to results.l only when the source has a non-null Je(), keyed by the
        /// item's UF() value.
        /// </summary>
        public void HandleRequestError(IRequestSource _queryContext, IRequestItem _command) {
			if (_queryContext.Je() != null) {
				this.results.l(_command.UF(), _queryContext.Je());
            }
		}

		/// <summary>
		/// The exception is kept for ExecuteStatements to rethrow later, and the item is still
		/// routed to HandleRequestError like any other response.
		/// </summary>
		public void OnExecutionError(IRequestSource _queryContext, IRequestItem _input, System.Exception _parserException) {
			if (_parserException != null) {
				this.lastError = _parserException;
			}
			this.HandleRequestError(_queryContext, _input);
		}

		public void OnRequestStarted(IRequestSource _queryContext) {
		}
        
		public void OnRequestStopped(IRequestSource _queryContext) {
		}
        
		public void OnRequestSkipped(IRequestSource _queryContext) {
		}
        
		public void OnRequestProgress(IRequestSource _queryContext, IRequestItem _rowList) {
		}

		public string GetOperationName() {
			string _metadataQuery = null;
			return _metadataQuery;
		}
		
    }
	
}
