/*
 * Reads one remote table and writes its rows to the session. ReadTable first looks up the table's
 * metadata and parsed query, then fills the column maps for the table or for each join table. It
 * sets request fields on the shared RequestRecord, runs a search, get-all, get-list or next-page
 * command, and passes QueryResults to one of the row writers. QueryResults is cleared before each
 * request; because this object is passed as the handler, CollectResultRow appends each delivered
 * record's row to it. The column maps must be filled before WriteRow, WriteSearchColumns and
 * WriteCustomFields read them.
 */
using System;
using System.Data.Common;

namespace NetSuiteConnector {
	class NetSuiteTableReader:NetSuiteQueryProcessor, IConnectorCommand, IRecordResultHandler {
		/// <summary>
		/// Maps each table name to its custom field columns, keyed by the lower-cased internalid or
		/// scriptid value that LoadCustomFieldColumns picks by API version.
		/// </summary>
		private ColumnCache<string, ColumnCache<string, ColumnInfo>> customFieldColumns = new ColumnCache<string, ColumnCache<string, ColumnInfo>>();
		/// <summary>
		/// Maps each table name to its search columns, keyed by the lower-cased internal column
		/// name or by a "&lt;searchcolumn&gt;_searchvalue[_suffix]" key built in LoadSearchColumns.
		/// </summary>
		private ColumnCache<string, ColumnCache<string, ColumnInfo>> searchColumns = new ColumnCache<string, ColumnCache<string, ColumnInfo>>();
		/// <summary>
		/// Custom date columns of a non-join table; each row writer passes their session values
		/// through StringHelper.s(value, 0, 10). It stays empty for join queries.
		/// </summary>
		private ResultList<ColumnInfo> dateColumns = new ResultList<ColumnInfo>();
		private string tableName = "";
		private string apiVersion = "";
		/// <summary>
		/// The query's count setting. "CountOnly" shrinks the page size and emits a single count
		/// row, and "InlineCount" adds totalrecords to every written row.
		/// </summary>
		private string countMode = "";

		public string GetEmptyText() {
			string result = "";
			return result;
		}
		/// <summary>
		/// The order of steps matters. apiVersion must be set before the column maps are loaded,
		/// because LoadCustomFieldColumns takes its key choice from it. GetListNames must run while
		/// QueryResults still holds the query request's rows. All request fields must be set before
		/// Execute or FetchNextPage runs.
		/// </summary>
		public void ReadTable(RequestContext context) {
			this.Initialize(context);
			string query = "";
			// If apiVersion is left empty, its length is under 4, so every version check in this
			// class falls back to 2013 and custom fields are keyed by internalid.
			bool flag = ValueHelper.sR(ConnectionSettings.nQ("version")) == false;
			if (flag) {
				this.apiVersion = ConnectionSettings.nQ("version");
			}
			// Read only by GetListNames, where it drops the item list's custom field aggregate
			// from the list names.
			bool includeCustomFields = ValueHelper.I(ConnectionSettings.nQ("IncludeCustomFieldColumns"), false);
			this.tableName = context.oS("table");
			string listName = "";
			RequestRecord.bu("tablename", this.tableName);
			RequestRecord.bu("connectionobject", ConnectionFactory.I(context));
			QueryResults.Clear();
			(context as IRecordLoader).un(new CustomFieldSearch(), RequestRecord, this);
			// The metadata lookup must yield exactly one row; zero or several rows raise a
			// ConnectorException before any request is built.
			flag = QueryResults.I() == 0;
			if (flag) {
				throw (new ConnectorException("Unable to find a table that matches " + this.tableName + "."));
			}
			flag = QueryResults.I() > 1;
			if (flag) {
				throw (new ConnectorException("Only one table was requested yet information for multiple tables was returned when looking for " + this.tableName + "."));
			}
			RowStore tableInfo = ((RowStore)(QueryResults.P(0)));
			// From here on, the table name from the metadata replaces the requested name, so every
			// later lookup and column-map key uses it.
			this.tableName = tableInfo.L("tablename");
			flag = ValueHelper.I(tableInfo.L("ishidden"), true);
			if (flag) {
				throw (new ConnectorException("The table [" + this.tableName + "] is currently marked as hidden. Please try setting the IncludeChildTables connection property to True."));
			}
			bool isCustomTable = ValueHelper.I(tableInfo.L("iscustomtable"), false);
			bool useLists = false;
			// Of the aggregate modes, only "ListAndRetrieve" turns list handling on here; a table
			// with its own list name turns it on further down.
			flag = ValueHelper.sR(ConnectionSettings.nQ("aggregateColumnMode")) == false;
			if (flag) {
				string aggregateMode = ConnectionSettings.nQ("aggregateColumnMode");
				flag = StringHelper.X(aggregateMode, "ListAndRetrieve");
				if (flag) {
					useLists = true;
				}
			}
			// Parses the query against this table. The "_query" entry of the resulting definition
			// supplies the join flag, limit, criteria, columns, count mode and client filter used
			// below.
			RequestRecord.bu("query:table", this.tableName);
			QueryResults.Clear();
			(context as IRecordLoader).un(new QueryRequest(), RequestRecord, this);
			QueryDefinition definition = (context as IRecordLoader).P();
			RowStore queryInfo = definition.L("_query");
			string[] joinTables = new string[0];
			flag = ValueHelper.I(queryInfo.L("IsJoin"), false);
			if (flag) {
				// Each join entry must contain '='. The text before it names the joined table and
				// the text after it becomes that join's source prefix in ProcessJoinRows.
				joinTables = ValueHelper.LB(queryInfo.L("NetsuiteJoinTables"), ',');
				RequestRecord.bu("isjoin", "true");
				int joinIndex = 0;
				while (joinIndex < joinTables.Length){
					ColumnCache<string, ColumnInfo> customColumns = new ColumnCache<string, ColumnInfo>();
					ColumnCache<string, ColumnInfo> tableSearchColumns = new ColumnCache<string, ColumnInfo>();
					string joinTable = (joinTables[joinIndex].Substring(0, joinTables[joinIndex].IndexOf('=')));
					RequestRecord.bu("query:table", joinTable);
					// One column list per join table feeds both maps, and both maps are stored
					// under that join table's name so that WriteRow can find them through
					// SearchJoinInfo.TableName.
					SearchRecord[] columns = (context as IRecordLoader).Mo(new QueryRequest(), RequestRecord);
					this.LoadCustomFieldColumns(columns, customColumns);
					this.customFieldColumns.P(joinTable, customColumns);
					this.LoadSearchColumns(columns, tableSearchColumns);
					this.searchColumns.P(joinTable, tableSearchColumns);
					joinIndex++;
				}
			} else {
				// With no join, the same two maps are built once and stored under the main table
				// name.
				ColumnCache<string, ColumnInfo> customColumns = new ColumnCache<string, ColumnInfo>();
				ColumnCache<string, ColumnInfo> tableSearchColumns = new ColumnCache<string, ColumnInfo>();
				RequestRecord.bu("query:table", this.tableName);
				SearchRecord[] columns = (context as IRecordLoader).Mo(new QueryRequest(), RequestRecord);
				this.LoadCustomFieldColumns(columns, customColumns);
				this.customFieldColumns.P(this.tableName, customColumns);
				this.LoadSearchColumns(columns, tableSearchColumns);
				this.searchColumns.P(this.tableName, tableSearchColumns);
			}
			RequestRecord.bu("limit", queryInfo.L("limit"));
			// The page size setting wins. Otherwise, tables with a list name ask for 25 rows and
			// all other tables for 100, and CountOnly later overrides either value with 10.
			flag = ValueHelper.sR(ConnectionSettings.nQ("pagesize")) == false;
			if (flag) {
				RequestRecord.bu("pagesize", ConnectionSettings.nQ("pagesize"));
			} else {
				flag = ValueHelper.sR(tableInfo.L("listname")) == false;
				if (flag) {
					RequestRecord.bu("pagesize", 25 + "");
				} else {
					RequestRecord.bu("pagesize", 100 + "");
				}
			}
			// A table with its own list name always uses list handling and passes that name as
			// pushOnList.
			flag = ValueHelper.sR(tableInfo.L("listname")) == false;
			if (flag) {
				listName = tableInfo.L("listname");
				useLists = true;
				RequestRecord.bu("pushOnList", listName);
			}
			string listNames = "";
			flag = useLists == true;
			if (flag) {
				// GetListNames scans QueryResults, whose last fill is the query request above, so
				// this call must stay before the next QueryResults.Clear.
				listNames = this.GetListNames(listName, includeCustomFields);
			}
			RequestRecord.bu("listnames", listNames);
			this.countMode = queryInfo.L("NetsuiteCount");
			flag = this.countMode.Equals("CountOnly");
			if (flag) {
				RequestRecord.bu("pagesize", 10 + "");
			}
			// rows@next holds the "searchid|pageindex" value that WriteRow emits; its two '|'
			// parts resume that search at that page instead of starting a new one.
			flag = ValueHelper.sR(context.oS("rows@next")) == false;
			if (flag) {
				string nextRows = context.oS("rows@next");
				string searchId = ValueHelper.LB(nextRows, '|')[0];
				string pageIndex = ValueHelper.LB(nextRows, '|')[1];
				this.FetchNextPage(searchId, pageIndex);
			} else {
				flag = useLists == true && this.countMode.Equals("CountOnly") == false;
				if (flag) {
					RequestRecord.bu("bodyfieldsonly", "false");
				}
				// The search command is the default. Search names "GetAll" and "GetList" (the
				// latter only for custom tables) swap it for the other commands below.
				IConnectorCommand command = new SearchConnector();
				string searchName = tableInfo.L("searchname");
				// For example, list name "itemList" and table "salesorder_itemList" make the
				// request ask for more than body fields.
				flag = ValueHelper.sR(listName) == false && this.tableName.EndsWith("_" + listName) == true;
				if (flag) {
					RequestRecord.bu("bodyfieldsonly", "false");
				}
				string recordType = this.tableName;
				string namespaceUri = tableInfo.L("namespaceuri");
				flag = ValueHelper.sR(searchName) == false;
				if (flag) {
					// Advanced transaction and item searches that have a search type switch to a
					// versioned URN; with apiVersion "2016_1" the format yields
					// "...sales_2016_1.transactions...".
					flag = searchName.Equals("TransactionSearchAdvanced") == true && ValueHelper.sR(tableInfo.L("searchtype")) == false;
					if (flag) {
						namespaceUri = string.Format("urn:sales_{0}.transactions.webservices.netsuite.com", this.apiVersion);
					} else {
						flag = searchName.Equals("ItemSearchAdvanced") == true && ValueHelper.sR(tableInfo.L("searchtype")) == false;
						if (flag) {
							namespaceUri = string.Format("urn:accounting_{0}.lists.webservices.netsuite.com", this.apiVersion);
						} else {
							flag = searchName.Equals("GetAll") == true;
							if (flag) {
								recordType = tableInfo.L("searchtype");
								command = new GetAllCommand();
							} else {
								flag = searchName.Equals("GetList") == true && isCustomTable == true;
								if (flag) {
									command = new GetListCommand();
								}
							}
						}
					}
				}
				string criteria = "";
				string columnsXml = "";
				criteria = queryInfo.L("NetsuiteCriteria");
				// The "CustomRecord" type is read only by the GetAllCommand branch below.
				flag = isCustomTable == true;
				if (flag) {
					recordType = "CustomRecord";
				}
				// Join queries take their columns XML ready-made from the parsed query, while
				// non-join queries load the date columns instead.
				flag = ValueHelper.I(queryInfo.L("IsJoin"), false);
				if (flag) {
					columnsXml = queryInfo.L("NetsuiteColumns");
				} else {
					RequestRecord.bu("query:table", this.tableName);
					SearchRecord[] columns = (context as IRecordLoader).Mo(new QueryRequest(), RequestRecord);
					this.dateColumns = this.GetDateColumns(columns);
				}
				string savedSearch = "";
				// The saved search attribute fills placeholder {3} of the search template; when no
				// saved search id is set, that placeholder stays empty.
				flag = ValueHelper.sR(context.oS("savedsearchid")) == false;
				if (flag) {
					savedSearch = " platformSearch:savedSearchId=\"" + ValueHelper.si(context.oS("savedsearchid")) + "\"";
				}
				flag = (command is SearchConnector) == true;
				if (flag) {
					// Placeholders are {0} API version, {1} namespace URI, {2} search name used as
					// the xsi:type, {3} saved search attribute, {4} criteria and {5} columns XML.
					query = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n{4}{5}  </searchRecord>\r\n</search>";
					query = string.Format(query, this.apiVersion, namespaceUri, searchName, savedSearch, criteria, columnsXml);
					RequestRecord.bu("query", query);
				} else {
					flag = (command is GetAllCommand) == true;
					if (flag) {
						RequestRecord.bu("recordtype", recordType);
					} else {
						// A custom list fetched with GetList is addressed through a customization
						// reference by its internal id, and its values are pushed on the
						// customValueList.
						flag = (command is GetListCommand) == true && isCustomTable == true;
						if (flag) {
							RequestRecord.bu("basereftype", "CustomizationRef");
							RequestRecord.bu("type", "customList");
							RequestRecord.bu("internalid", tableInfo.L("internalid"));
							RequestRecord.bu("scriptid", "");
							RequestRecord.bu("pushonlist", "customValueList");
						}
					}
				}
				QueryResults.Clear();
				this.Execute(command, context, RequestRecord, this);
			}
			// A count-only request writes a single row: the totalrecords of the first result row,
			// or "0" when nothing came back.
			flag = this.countMode.Equals("CountOnly");
			if (flag) {
				flag = QueryResults.I() > 0;
				if (flag) {
					RowStore row = ((RowStore)(QueryResults.P(0)));
					context.MM("count", row.L("totalrecords"));
				} else {
					context.MM("count", "0");
				}
				context.oM();
			} else {
				// Custom tables fetched with GetList yield value-list entries rather than records,
				// so they use their own writer.
				flag = isCustomTable == true && tableInfo.L("searchname").Equals("GetList");
				if (flag) {
					this.ProcessCustomListValues();
				} else {
					// ProcessJoinRows writes every row of the current page. Further pages are
					// reached through the rows@next value that WriteRow adds to each row.
					flag = joinTables.Length > 0;
					if (flag) {
						bool processed = false;
						while (processed == false && QueryResults.I() > 0) {
							processed = this.ProcessJoinRows(joinTables);
							flag = processed == false && QueryResults.I() > 0;
							if (flag) {
								RowStore row = ((RowStore)(QueryResults.P(QueryResults.I() - 1)));
								flag = ValueHelper.sR(row.L("searchid")) == false && ValueHelper.sR(row.L("pageindex")) == false;
								if (flag) {
									this.FetchNextPage(row.L("searchid"), row.L("pageindex"));
								}
							}
						}
					} else {
						flag = ValueHelper.sR(listName) == true;
						if (flag) {
							this.ProcessRows();
						} else {
							string clientFilter = "";
							// The client-side filter is passed on only when enhanced SQL support
							// is off and the parsed query asks for client filtering; each list row
							// then carries it as filter@client.
							flag = ValueHelper.I(ConnectionSettings.nQ("supportenhancedsql"), false) == false && ValueHelper.I(queryInfo.L("NetsuiteClientFilter"), false) == true;
							if (flag) {
								clientFilter = queryInfo.L("CriteriaTempDB");
							}
							// Pages keep being fetched until a page yields at least one row with
							// list entries, the results are empty, or the first row lacks a search
							// id or page index.
							while (this.ProcessListRows(listName, clientFilter) == false && QueryResults.I() > 0) {
								RowStore row = (RowStore)(QueryResults.P(0));
								string pageIndex = row.L("pageindex");
								string searchId = row.L("searchid");
								flag = (pageIndex != null && searchId != null) == false;
								if (flag) {
									break;
								}
								this.FetchNextPage(searchId, pageIndex);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Adds to QueryResults the row that each record delivered to this handler yields; every
		/// processing loop reads its rows from there.
		/// </summary>
		public void CollectResultRow(SearchRecord record) {
			RowStore row = (record as IRecordMarker).s();
			QueryResults.Add(row);
		}
		/// <summary>
		/// Executes the next-page command with the session as context. Because QueryResults is
		/// cleared first, the fetched page replaces the current one.
		/// </summary>
		private void FetchNextPage(string searchId, string pageIndex) {
			RequestRecord.bu("searchid", searchId);
			RequestRecord.bu("pageindex", pageIndex);
			QueryResults.Clear();
			this.Execute(new SearchMoreWithIdCommand(), Session, RequestRecord, this);
		}
		/// <summary>
		/// Builds one SearchJoinInfo per join entry on every call, which means one metadata lookup
		/// per join, and then writes each row with the joins. Returns true only if the page held at
		/// least one row.
		/// </summary>
		private bool ProcessJoinRows(string[] joinTables) {
			ResultList<SearchJoinInfo> joins = new ResultList<SearchJoinInfo>();
			int joinIndex = 0;
			while (joinIndex < joinTables.Length){
				joins.Add(this.GetJoinInfo(Session, joinTables[joinIndex].Substring(0, joinTables[joinIndex].IndexOf('=')), joinTables[joinIndex].Substring(joinTables[joinIndex].IndexOf('=') + 1)));
				joinIndex++;
			}
			bool processed = false;
			int index = 0;
			while (index < QueryResults.I()){
				RowStore row = ((RowStore)(QueryResults.P(index)));
				this.WriteRow(row, 0, joins);
				Session.oM();
				processed = true;
				index++;
			}
			bool result = processed;
			return result;
		}
		/// <summary>
		/// Writes every row of the page at value position 0, with no joins.
		/// </summary>
		private void ProcessRows() {
			int index = 0;
			while (index < QueryResults.I()){
				RowStore row = ((RowStore)(QueryResults.P(index)));
				this.WriteRow(row, 0, null);
				Session.oM();
				index++;
			}
		}
		/// <summary>
		/// Writes one session row per result row that holds list entries, and returns whether any
		/// row did. The item name used in the custom field prefix defaults to "item"; for item,
		/// expense and line lists, it is replaced by the qualifier of the first child of the
		/// matching QueryMap entry in the base table's config.
		/// </summary>
		private bool ProcessListRows(string listName, string clientFilter) {
			bool found = false;
			int version = 2013;
			bool flag = this.apiVersion.Length >= 4;
			if (flag) {
				version = ValueHelper.sK(StringHelper.s(this.apiVersion, 0, 4));
			}
			string itemName = "item";
			int index = 0;
			flag = listName.Equals("itemList") || listName.Equals("expenseList") || listName.Equals("lineList");
			if (flag) {
				// The name passed to LoadTable is built from the main table name and the position
				// of its first '_'. The line lists only reach here for tables whose name contains
				// '_'.
				ListConfigNode listNode = (ListConfigNode)(this.LoadTable(StringHelper.s(this.tableName, 0, this.tableName.IndexOf('_'))));
				index = 0;
				while (index < listNode.QueryMap.I()){
					ConfigNode entry = ((ConfigNode)(listNode.QueryMap.P(index)));
					// Only the config entry whose qualifier equals the list name counts, and only
					// if it has a child with at least one entry.
					flag = listName.Equals(entry.Qualifier) == true && entry.Child != null;
					if (flag) {
						ListConfigNode child = (ListConfigNode)(entry.Child);
						flag = child.QueryMap.I() > 0;
						if (flag) {
							itemName = ((ConfigNode)(child.QueryMap.P(0))).Qualifier;
						}
					}
					index++;
				}
			}
			index = 0;
			while (index < QueryResults.I()){
				RowStore row = ((RowStore)(QueryResults.P(index)));
				// Selects the row's names that start with the list name followed by '_'.
				ObjectList names = row.v("netsuite:" + listName + "_*");
				flag = names.I() > 0;
				if (flag) {
					found = true;
					ColumnCache<string, ColumnInfo> listColumns = this.customFieldColumns.O(this.tableName);
					ColumnCache<string, ColumnInfo> customColumns = this.customFieldColumns.O(this.tableName);
					this.WriteRow(row, 0, null);
					int nameIndex = 0;
					while (nameIndex < names.I()){
						// Names with a count of zero are dropped from the list. The decrement
						// before nameIndex++ keeps the index unchanged, so the name that slides
						// into this slot is not skipped.
						flag = row.C(names.P(nameIndex) + "") > 0;
						if (flag) {
							string name = (names.P(nameIndex) + "");
							string value = row.q(name, 1);
							name = (StringHelper.L(name, 9));
							flag = listColumns.ContainsKey(name) == true;
							if (flag) {
								name = listColumns.O(name).Name;
							}
							Session.MM(name, value);
						} else {
							names.g(nameIndex--);
						}
						nameIndex++;
					}
					// The item's custom fields come from the prefix built from the list and item
					// names; for example, "itemList" and "item" give a prefix ending in
					// "itemList_item_".
					this.WriteCustomFields(version, customColumns, row, "netsuite:" + listName + "_" + itemName + "_", "");
					// The date columns are read back from values already set in the session, so
					// this loop must follow the writes above.
					ResultEnumerator<ColumnInfo> enumerator = this.dateColumns.r();
					try{
						while (enumerator.MoveNext()) {
							ColumnInfo column = enumerator.Current;
							string value = Session.od().nQ(column.Name);
							flag = ValueHelper.sR(value) == false;
							if (flag) {
								Session.MM(column.Name, StringHelper.s(value, 0, 10));
							}
						}
					} finally {
						flag = enumerator != null;
						if (flag) {
							enumerator.Dispose();
						}
					}
					// listid is the row's one-based position in the current page; index 0 gives
					// "1".
					Session.MM("listid", (index + 1) + "");
					found = true;
					Session.MM("filter@client", clientFilter);
					Session.oM();
				}
				index++;
			}
			bool result = found;
			return result;
		}
		/// <summary>
		/// Copies the value, id, inactive flag and abbreviation of each custom list value into one
		/// session row.
		/// </summary>
		private void ProcessCustomListValues() {
			int index = 0;
			while (index < QueryResults.I()){
				RowStore row = ((RowStore)(QueryResults.P(index)));
				Session.MM("value", row.L("customValueList_customValue_value"));
				Session.MM("valueId", row.L("customValueList_customValue_valueId"));
				Session.MM("isInactive", row.L("customValueList_customValue_isInactive"));
				Session.MM("abbreviation", row.L("customValueList_customValue_abbreviation"));
				Session.oM();
				index++;
			}
		}
		/// <summary>
		/// Writes one result row to the session in a fixed order: single-valued prefixed fields,
		/// record and searchRow fields, the internal and external ids, the search columns and
		/// custom fields for the main table or for each join, the date columns, and finally the
		/// count and paging values. position selects which value of a multi-valued field is read.
		/// </summary>
		private void WriteRow(RowStore row, int position, ResultList<SearchJoinInfo> joins) {
			int version = 2013;
			bool flag = this.apiVersion.Length >= 4;
			if (flag) {
				version = ValueHelper.sK(StringHelper.s(this.apiVersion, 0, 4));
			}
			// Only names with exactly one value are written here; multi-valued fields are left to
			// WriteSearchColumns and WriteCustomFields.
			ObjectList names = row.v("netsuite:*");
			int index = 0;
			while (index < names.I()){
				string name = (names.P(index) + "");
				flag = row.C(name) == 1;
				if (flag) {
					string value = row.L(name);
					name = (StringHelper.L(name, 9));
					// For example, "entity_searchvalue_internalid" is written as
					// "entity_internalid".
					flag = name.Contains("_searchvalue") == true;
					if (flag) {
						name = name.Replace("_searchvalue", "");
					}
					Session.MM(name, value);
				}
				index++;
			}
			// The lengths 16 and 19 below match the lengths of the prefixes in these two name
			// patterns.
			names = row.v("netsuite:record_*");
			index = 0;
			while (index < names.I()){
				string name = (names.P(index) + "");
				string columnName = (StringHelper.L(name, 16));
				string value = row.L(name);
				Session.MM(columnName, value);
				index++;
			}
			names = row.v("netsuite:searchRow_*");
			index = 0;
			while (index < names.I()){
				string name = (names.P(index) + "");
				string columnName = (StringHelper.L(name, 19));
				string value = row.L(name);
				Session.MM(columnName, value);
				index++;
			}
			// The row's own internal and external ids come from the searchvalue entries.
			flag = ValueHelper.sR(row.L("internalid_searchvalue_internalid")) == false;
			if (flag) {
				Session.MM("internalid", row.L("internalid_searchvalue_internalid"));
			}
			flag = ValueHelper.sR(row.L("externalid_searchvalue_internalid")) == false;
			if (flag) {
				Session.MM("externalid", row.L("externalid_searchvalue_internalid"));
			}
			flag = (joins == null) == true;
			if (flag) {
				this.WriteSearchColumns(row, this.tableName, position, "", "");
				this.WriteCustomFields(version, this.customFieldColumns.O(this.tableName), row, "", "");
			} else {
				ResultEnumerator<SearchJoinInfo> joinEnumerator = joins.r();
				try{
					while (joinEnumerator.MoveNext()) {
						SearchJoinInfo join = joinEnumerator.Current;
						// For an advanced transaction or item search joined to another table, a
						// row whose type value differs from the join's search type is skipped for
						// that join; a row with no type value is kept.
						flag = join.TableName.Equals(this.tableName) == false && (join.SearchName.Equals("TransactionSearchAdvanced") == true || join.SearchName.Equals("ItemSearchAdvanced") == true);
						if (flag) {
							string typeValue = row.L("netsuite:" + join.SourcePrefix + "_type_searchvalue");
							flag = typeValue != null && join.SearchType.Equals(typeValue) == false;
							if (flag) {
								continue;
							}
						}
						// The join's search columns and custom fields are read under "<source>_"
						// and written under "<output>_".
						this.WriteSearchColumns(row, join.TableName, position, join.SourcePrefix + "_", join.OutputPrefix + "_");
						this.WriteCustomFields(version, this.customFieldColumns.O(join.TableName), row, join.SourcePrefix + "_", join.OutputPrefix + "_");
						flag = Session.od().nF(join.SourcePrefix + "_internalid_internalid") == 1;
						if (flag) {
							Session.MM(join.SourcePrefix + "_internalid", Session.od().nQ(join.SourcePrefix + "_internalid_internalid"));
						}
						// Renames every session value under the source prefix; for example, with
						// source "cj" and output "customer", "cj_email" becomes "customer_email".
						string[] joinColumns = Session.od().nc(join.SourcePrefix + "_*");
						int columnIndex = 0;
						while (columnIndex < joinColumns.Length){
							Session.MM((join.OutputPrefix + "_" + joinColumns[columnIndex].Substring((join.SourcePrefix.Length + 1))), Session.od().nQ(joinColumns[columnIndex]));
							columnIndex++;
						}
					}
				} finally {
					flag = joinEnumerator != null;
					if (flag) {
						joinEnumerator.Dispose();
					}
				}
			}
			// Runs after the join columns are written, so any join column whose name matches a
			// date column is also passed through StringHelper.s(value, 0, 10).
			ResultEnumerator<ColumnInfo> dateEnumerator = this.dateColumns.r();
			try{
				while (dateEnumerator.MoveNext()) {
					ColumnInfo column = dateEnumerator.Current;
					string value = Session.od().nQ(column.Name);
					flag = ValueHelper.sR(value) == false;
					if (flag) {
						Session.MM(column.Name, StringHelper.s(value, 0, 10));
					}
				}
			} finally {
				flag = dateEnumerator != null;
				if (flag) {
					dateEnumerator.Dispose();
				}
			}
			flag = this.countMode.Equals("InlineCount") == true;
			if (flag) {
				Session.MM("count", row.L("totalrecords"));
			}
			// Emits the resume value as "searchid|pageindex", the same form that ReadTable splits
			// on '|'.
			flag = ValueHelper.sR(row.L("searchid")) == false && ValueHelper.sR(row.L("pageindex")) == false;
			if (flag) {
				Session.MM("rows@next", row.L("searchid") + "|" + row.L("pageindex"));
			}
		}
		/// <summary>
		/// For each search column of the table, reads the value at position + 1 under the
		/// source-prefixed key and writes it under the output prefix plus the column name. Keys
		/// whose count is not above position are skipped; for example, position 0 needs at least
		/// one value.
		/// </summary>
		private void WriteSearchColumns(RowStore row, string table, int position, string sourcePrefix, string outputPrefix) {
			ColumnCache<string, ColumnInfo> columns = this.searchColumns.O(table);
			IEnumerator2 keys = columns.N();
			while (keys.nl() == true){
				string key = (keys.nc() + "");
				ColumnInfo column = columns.O(key);
				bool flag = row.C(sourcePrefix + key) >= position + 1;
				if (flag) {
					string value = row.q((sourcePrefix + key), position + 1);
					string dataType = column.DataType;
					// Date data types are passed through StringHelper.s(value, 0, 10) before being
					// written.
					flag = StringHelper.X(dataType, "date") && ValueHelper.sR(value) == false;
					if (flag) {
						value = StringHelper.s(value, 0, 10);
					}
					Session.MM(outputPrefix + column.Name, value);
				}
			}
		}
		/// <summary>
		/// Walks the row's parallel custom-field value arrays from position 1 up to the id count. A
		/// position with an empty id keeps the previous fieldId, which lets one multi-select field
		/// span several positions. A new id first flushes any buffered multi-select values to the
		/// previous column. Single-valued fields are written at once, together with their internal,
		/// external and type ids.
		/// </summary>
		private void WriteCustomFields(int version, ColumnCache<string, ColumnInfo> columns, RowStore row, string sourcePrefix, string outputPrefix) {
			// Versions above 2013 key custom fields by script id; for example, apiVersion "2016_1"
			// gives 2016 and uses scriptid.
			string idPath = sourcePrefix + "customfieldlist_customfield_internalid";
			bool flag = version > 2013;
			if (flag) {
				idPath = sourcePrefix + "customfieldlist_customfield_scriptid";
			}
			XmlStringBuilder internalIds = new XmlStringBuilder();
			XmlStringBuilder externalIds = new XmlStringBuilder();
			XmlStringBuilder typeIds = new XmlStringBuilder();
			XmlStringBuilder valueNames = new XmlStringBuilder();
			ColumnInfo column = null;
			string fieldId = "";
			// count is one more than the number of ids, so the loop reads positions 1 through that
			// number.
			int count = row.C(idPath) + 1;
			int position = 1;
			while (position < count){
				string value = row.q(idPath, position);
				flag = ValueHelper.sR(value) == false;
				if (flag) {
					flag = valueNames.K() > 0;
					if (flag) {
						this.WriteMultiSelect(outputPrefix, column, internalIds, externalIds, typeIds, valueNames);
						valueNames.K(0);
						internalIds.K(0);
						externalIds.K(0);
						typeIds.K(0);
					}
				}
				// Lower-casing matches the keys stored by LoadCustomFieldColumns.
				fieldId = (ValueHelper.sR(value) == false) ? value.ToLower() : fieldId;
				flag = columns.ContainsKey(fieldId) == true;
				if (flag) {
					column = columns.O(fieldId);
					string columnName = column.Name;
					// column keeps the last matched field, which is the one the multi-select
					// flushes write to.
					flag = column.InternalType.Equals("_multipleSelect") == true;
					if (flag) {
						this.AppendQuoted(valueNames, row.q((sourcePrefix + "customfieldlist_customfield_value_name"), position), true);
						this.AppendQuoted(internalIds, row.q((sourcePrefix + "customfieldlist_customfield_value_internalid"), position), false);
						this.AppendQuoted(externalIds, row.q((sourcePrefix + "customfieldlist_customfield_value_externalid"), position), false);
						this.AppendQuoted(typeIds, row.q((sourcePrefix + "customfieldlist_customfield_value_typeid"), position), false);
					} else {
						// The search value wins over the value name, and the value name wins over
						// the plain value.
						string fieldValue = row.q((sourcePrefix + "customfieldlist_customfield_value"), position);
						flag = ValueHelper.sR(row.q((sourcePrefix + "customfieldlist_customfield_searchvalue"), position)) == false;
						if (flag) {
							fieldValue = row.q((sourcePrefix + "customfieldlist_customfield_searchvalue"), position);
						} else {
							flag = ValueHelper.sR(row.q((sourcePrefix + "customfieldlist_customfield_value_name"), position)) == false;
							if (flag) {
								fieldValue = row.q((sourcePrefix + "customfieldlist_customfield_value_name"), position);
							}
						}
						// Looked up by the lower-cased fieldId, the same lookup as the one above.
						ColumnInfo valueColumn = columns.O(fieldId);
						flag = valueColumn.InternalType.Equals("_date") && ValueHelper.sR(fieldValue) == false;
						if (flag) {
							fieldValue = StringHelper.s(fieldValue, 0, 10);
						}
						Session.MM(outputPrefix + columnName, fieldValue);
						// A trailing '_' is dropped before the id suffixes are added, so "region_"
						// gives "region_internalid".
						flag = columnName.LastIndexOf('_') == (columnName.Length - 1);
						if (flag) {
							columnName = StringHelper.s(columnName, 0, columnName.Length - 1);
						}
						// Each id falls back to its searchvalue variant when the value variant is
						// null.
						string internalId = row.q((sourcePrefix + "customfieldlist_customfield_value_internalid"), position);
						flag = internalId == null;
						if (flag) {
							internalId = row.q((sourcePrefix + "customfieldlist_customfield_searchvalue_internalid"), position);
						}
						Session.MM((outputPrefix + columnName + "_internalid"), internalId);
						string externalId = row.q((sourcePrefix + "customfieldlist_customfield_value_externalid"), position);
						flag = externalId == null;
						if (flag) {
							externalId = row.q((sourcePrefix + "customfieldlist_customfield_searchvalue_externalid"), position);
						}
						Session.MM((outputPrefix + columnName + "_externalid"), externalId);
						string typeId = row.q((sourcePrefix + "customfieldlist_customfield_value_typeid"), position);
						flag = typeId == null;
						if (flag) {
							typeId = row.q((sourcePrefix + "customfieldlist_customfield_searchvalue_typeid"), position);
						}
						Session.MM((outputPrefix + columnName + "_typeid"), typeId);
					}
				}
				position++;
			}
			// After the loop, any buffered multi-select values are flushed. If there are more
			// value internal ids than field ids, the extra positions are appended first.
			flag = valueNames.K() > 0;
			if (flag) {
				flag = count < (row.C(sourcePrefix + "customfieldlist_customfield_value_internalid") + 1);
				if (flag) {
					int valueCount = row.C(sourcePrefix + "customfieldlist_customfield_value_internalid") + 1;
					position = count;
					while (position < valueCount){
						this.AppendQuoted(valueNames, row.q((sourcePrefix + "customfieldlist_customfield_value_name"), position), true);
						this.AppendQuoted(internalIds, row.q((sourcePrefix + "customfieldlist_customfield_value_internalid"), position), false);
						this.AppendQuoted(externalIds, row.q((sourcePrefix + "customfieldlist_customfield_value_externalid"), position), false);
						this.AppendQuoted(typeIds, row.q((sourcePrefix + "customfieldlist_customfield_value_typeid"), position), false);
						position++;
					}
				}
				this.WriteMultiSelect(outputPrefix, column, internalIds, externalIds, typeIds, valueNames);
				valueNames.K(0);
				internalIds.K(0);
				externalIds.K(0);
				typeIds.K(0);
			}
		}
		/// <summary>
		/// Builds a comma-separated list of double-quoted items, with null treated as empty. Only
		/// names double their inner quotes; for example, names A and B"C give "A","B""C".
		/// </summary>
		private void AppendQuoted(XmlStringBuilder builder, string value, bool escape) {
			bool flag = value == null;
			if (flag) {
				value = "";
			}
			flag = builder.K() > 0;
			if (flag) {
				builder.Gu(",");
			}
			flag = escape == true;
			if (flag) {
				value = value.Replace("\"", "\"\"");
			}
			value = "\"" + value + "\"";
			builder.Gu(value);
		}
		/// <summary>
		/// Writes the joined names under the column name, and the three id lists under the name
		/// without its trailing '_' plus "_internalids", "_externalids" and "_typeids".
		/// </summary>
		private void WriteMultiSelect(string outputPrefix, ColumnInfo column, XmlStringBuilder internalIds, XmlStringBuilder externalIds, XmlStringBuilder typeIds, XmlStringBuilder valueNames) {
			string columnName = column.Name;
			Session.MM((outputPrefix + columnName), valueNames.ToString());
			bool flag = columnName.LastIndexOf('_') == (columnName.Length - 1);
			if (flag) {
				columnName = StringHelper.s(columnName, 0, columnName.Length - 1);
			}
			Session.MM((outputPrefix + columnName + "_internalids"), internalIds.ToString());
			Session.MM((outputPrefix + columnName + "_externalids"), externalIds.ToString());
			Session.MM((outputPrefix + columnName + "_typeids"), typeIds.ToString());
		}
		/// <summary>
		/// Keeps only custom columns. When two columns share a lower-cased key, the first one wins.
		/// </summary>
		private void LoadCustomFieldColumns(SearchRecord[] columns, ColumnCache<string, ColumnInfo> target) {
			int version = 2013;
			bool flag = this.apiVersion.Length >= 4;
			if (flag) {
				version = ValueHelper.sK(StringHelper.s(this.apiVersion, 0, 4));
			}
			// The key field follows the same version rule as WriteCustomFields, so both sides use
			// the same key.
			string keyName = "internalid";
			flag = version > 2013;
			if (flag) {
				keyName = "scriptid";
			}
			int index = 0;
			while (index < columns.Length){
				SearchRecord columnRecord = columns[index];
				flag = ValueHelper.I(columnRecord.nQ("iscustom"), false) == true && target.ContainsKey(columnRecord.nQ(keyName).ToLower()) == false;
				if (flag) {
					ColumnInfo column = new ColumnInfo();
					column.Name = ValueHelper.sU(columnRecord.nQ("columnname"));
					column.InternalType = columnRecord.nQ("internaltype");
					column.DataType = columnRecord.nQ("DataType");
					target.P(columnRecord.nQ(keyName).ToLower(), column);
				}
				index++;
			}
		}
		/// <summary>
		/// Builds lookup keys for search columns. A column whose internal name differs from its
		/// lower-cased column name is keyed by that internal name. Otherwise, a non-custom column
		/// with a search column is keyed as "&lt;searchcolumn&gt;_searchvalue" with an optional
		/// suffix, which gives keys such as "entity_searchvalue_internalid".
		/// </summary>
		private void LoadSearchColumns(SearchRecord[] columns, ColumnCache<string, ColumnInfo> target) {
			int index = 0;
			while (index < columns.Length){
				SearchRecord columnRecord = columns[index];
				string internalName = columnRecord.nQ("internalcolumnname").ToLower();
				string searchColumn = columnRecord.nQ("searchcolumn");
				bool isCustom = ValueHelper.I(columnRecord.nQ("iscustom"), false);
				// For example, "itemList,item.internalId" becomes "itemlist_item_internalid".
				internalName = internalName.Replace(',', '_');
				internalName = internalName.Replace('.', '_');
				string fullName = internalName;
				string suffix = "";
				// A suffix is taken only when the first '_' is neither the first nor the last
				// character.
				bool flag = internalName.IndexOf('_') > 0 && internalName.IndexOf('_') < (internalName.Length - 1);
				if (flag) {
					suffix = StringHelper.L(internalName, internalName.IndexOf('_') + 1);
				}
				flag = internalName.Equals("") == false && internalName.Equals(columnRecord.nQ("columnname").ToLower()) == false;
				if (flag) {
					ColumnInfo column = new ColumnInfo();
					column.Name = columnRecord.nQ("columnname");
					column.InternalType = columnRecord.nQ("internaltype");
					column.DataType = columnRecord.nQ("DataType");
					target.P(internalName, column);
				} else {
					// This path needs the suffix to be empty or to pass the "internalid" check,
					// and the full name to fail the check against the search column.
					flag = isCustom == false && ValueHelper.sR(searchColumn) == false && StringHelper.X(fullName, searchColumn) == false && (StringHelper.X(suffix, "internalid") == true || suffix.Equals("") == true);
					if (flag) {
						ColumnInfo column = new ColumnInfo();
						column.Name = columnRecord.nQ("columnname");
						column.InternalType = columnRecord.nQ("internaltype");
						column.DataType = columnRecord.nQ("DataType");
						target.P(searchColumn + "_searchvalue" + ((suffix.Equals("") == true) ? "" : ("_" + suffix)), column);
					}
				}
				index++;
			}
		}
		/// <summary>
		/// Collects the custom columns whose system data type passes the "date" check; their
		/// DataType is always set to "date".
		/// </summary>
		private ResultList<ColumnInfo> GetDateColumns(SearchRecord[] columns) {
			ResultList<ColumnInfo> result = new ResultList<ColumnInfo>();
			int index = 0;
			while (index < columns.Length){
				SearchRecord columnRecord = columns[index];
				ColumnInfo column = new ColumnInfo();
				bool isCustom = ValueHelper.I(columnRecord.nQ("iscustom"), false);
				string systemType = columnRecord.nQ("SystemDataType");
				bool flag = StringHelper.X(systemType, "date") == true && isCustom == true;
				if (flag) {
					column.Name = ValueHelper.sU(columnRecord.nQ("columnname"));
					column.InternalType = columnRecord.nQ("internaltype");
					column.DataType = "date";
					result.Add(column);
				}
				index++;
			}
			return result;
		}
		/// <summary>
		/// Joins the internal names of aggregate columns with ',' after turning each name's own
		/// commas into '_'; for example, "itemList" and "expenseList,expense" give
		/// "itemList,expenseList_expense".
		/// </summary>
		private string GetListNames(string listName, bool includeCustomFields) {
			string result = "";
			int index = 0;
			while (index < QueryResults.I()){
				RowStore row = ((RowStore)(QueryResults.P(index)));
				bool flag = row.L("internaltype").Equals("aggregate") == true;
				if (flag) {
					string columnName = row.L("InternalColumnName");
					// The top-level custom field list is never listed, and the item list's custom
					// fields are left out when a list name is set and custom fields are included.
					flag = columnName.Equals("customFieldList") == true;
					if (flag) {
						index++;
						continue;
					}
					flag = ValueHelper.sR(listName) == false && includeCustomFields == true && columnName.Equals("itemList,item,customFieldList") == true;
					if (flag) {
						index++;
						continue;
					}
					flag = result.Length > 0;
					if (flag) {
						result += ",";
					}
					result += (columnName.Replace(",", "_"));
				}
				index++;
			}
			return result;
		}
		/// <summary>
		/// Looks up one join table's metadata, which must be a single row. It overwrites the
		/// tablename and connectionobject entries of the shared RequestRecord.
		/// </summary>
		private SearchJoinInfo GetJoinInfo(RequestContext context, string joinTable, string sourcePrefix) {
			RequestRecord.bu("tablename", joinTable);
			RequestRecord.bu("connectionobject", ConnectionFactory.I(context));
			SearchRecord[] tables = (context as IRecordLoader).Mo(new CustomFieldSearch(), RequestRecord);
			bool flag = tables.Length == 0;
			if (flag) {
				throw (new ConnectorException("Unable to find a table that matches " + this.tableName + "."));
			}
			flag = tables.Length > 1;
			if (flag) {
				throw (new ConnectorException("Only one table was requested yet information for multiple tables was returned when looking for " + this.tableName + "."));
			}
			SearchJoinInfo join = new SearchJoinInfo();
			join.TableName = tables[0].nQ("tablename");
			// The output prefix comes from ValueHelper.sU of the table name, without a trailing
			// '_'.
			join.OutputPrefix = ValueHelper.sU(tables[0].nQ("tablename"));
			string outputPrefix = join.OutputPrefix;
			flag = join.OutputPrefix.LastIndexOf('_') == (join.OutputPrefix.Length - 1);
			if (flag) {
				join.OutputPrefix = StringHelper.s(outputPrefix, 0, join.OutputPrefix.Length - 1);
			}
			join.SourcePrefix = sourcePrefix;
			join.SearchName = tables[0].nQ("searchname");
			join.SearchType = tables[0].nQ("searchtype");
			return join;
		}
	}
}
