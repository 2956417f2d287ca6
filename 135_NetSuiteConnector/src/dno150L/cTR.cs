/*
 * Builds and runs an XML search request for one table and writes the results out as rows. LO
 * resolves the table's metadata, builds per-table lookups of custom and search fields, and sets
 * request attributes on g for an operation (cuz, cuk or cuR, with cNY for later pages). It then
 * turns the rows gathered in cjp into output rows on cjq. LZ appends each item it receives to cjp,
 * and each call to ue or h is preceded by cjp.Clear(). Output then branches into count-only,
 * custom value lists, joins, plain rows or line-item lists, with paging resumed from a
 * searchid|pageindex pair carried in rows@next. customFields, searchFields, dateColumns, version,
 * tableName and countMode are set by LO and read by the emitters, so LO must run before any of
 * them.
 */
using System;
using System.Collections.Generic;
namespace dno150L
{
    internal class cTR : cdL, Lc, hd
	{
		/// <summary>
		/// Keyed by table name: the base table, or each join table. The inner maps hold custom
		/// field metadata keyed by the lowercased internalid, or by the lowercased scriptid for
		/// versions after 2013. EmitCustomFields reads them.
		/// </summary>
		private Dictionary<string, Dictionary<string, FieldInfo>> customFields = new Dictionary<string, Dictionary<string, FieldInfo>>();
		/// <summary>
		/// Keyed by table name. The inner maps hold search field metadata keyed by the normalized
		/// internal column name or by a searchColumn_searchvalue form built in LoadSearchFields.
		/// </summary>
		private Dictionary<string, Dictionary<string, FieldInfo>> searchFields = new Dictionary<string, Dictionary<string, FieldInfo>>();
		/// <summary>
		/// Non-custom date columns of the base table. It is filled only on a first-page, non-join
		/// request and is used to cut emitted dates to ten characters.
		/// </summary>
		private List<FieldInfo> dateColumns = new List<FieldInfo>();
		private string tableName = "";
		/// <summary>
		/// Its first four characters give versionYear in several methods; a value shorter than four
		/// characters leaves the 2013 default.
		/// </summary>
		private string version = "";
		/// <summary>
		/// The query's NetsuiteCount value; "CountOnly" and "InlineCount" change paging and output.
		/// </summary>
		private string countMode = "";
		public cTR()
		{
		}
		
		/// <summary>
		/// Returns an empty string.
		/// </summary>
		public string tO()
		{
			string resource = "";
			return resource;
		}
		
		/// <summary>
		/// The steps must stay in this order: the table lookup (Lv), the column lookup (Li), the
		/// field maps and paging attributes, then either a next-page fetch or a new search, then
		/// emitting.
		/// </summary>
		public void LO(cQc connection)
		{
			W(connection);
			string query = "";
			bool check;
			bool includeCustomFields;
			string listName;
			cQw table;
			bool isCustomTable;
			bool retrieveLists;
			string aggregateMode;
			cPc queryInfo;
			cQw queryParams;
			string[] joinTables;
			int index;
			Dictionary<string, FieldInfo> customFieldMap;
			Dictionary<string, FieldInfo> searchFieldMap;
			string joinTable;
			cPv[] columns;
			string listNames;
			string nextRows;
			string searchId;
			string pageIndex;
			Lc operation;
			string searchName;
			string recordType;
			string namespaceUri;
			string criteria;
			string columnXml;
			cPv[] tableColumns;
			string savedSearch;
			cQw row;
			bool done;
			string clientFilter;
			
			// The version attribute replaces the empty default only when cwv.cb reports false for
			// it.
			check = cwv.cb(X.GetAttr("version"));
			if (check == false)
			{
				version = X.GetAttr("version");
			}
			
			includeCustomFields = cwv.T(X.GetAttr("IncludeCustomFieldColumns"), false);
			
			tableName = connection.qy("table");
			listName = "";
			g.SetAttr("tablename", tableName);
			g.SetAttr("connectionobject", cdX.F(connection));
			// Cleared so the two count checks below see only rows from this lookup; zero or
			// several matches raise cwc before any field map is built.
			cjp.Clear();
			((cQA) connection).ue(new Lv(), g, this);
			check = (cjp.g() == 0);
			if (check == true)
			{
				throw new cwc("Unable to find a table that matches " + tableName + ".");
			}
			check = (cjp.g() > 1);
			if (check == true)
			{
				throw new cwc("Only one table was requested yet information for multiple tables was returned when looking for " + tableName + ".");
			}
			table = (cQw) cjp.T(0);
			// The name returned by the lookup replaces the requested one and becomes the key for
			// both field maps.
			tableName = table.c("tablename");
			check = cwv.T(table.c("ishidden"), true);
			if (check == true)
			{
				throw new cwc("The table [" + tableName + "] is currently marked as hidden. Please try setting the IncludeChildTables connection property to True.");
			}
			isCustomTable = cwv.T(table.c("iscustomtable"), false);
			retrieveLists = false;
			// "ListAndRetrieve", in any case, turns on list retrieval even for tables without a
			// listname.
			check = string.IsNullOrEmpty(X.GetAttr("aggregateColumnMode"));
			if (check == false)
			{
				aggregateMode = X.GetAttr("aggregateColumnMode");
				check = string.Equals(aggregateMode, "ListAndRetrieve", StringComparison.OrdinalIgnoreCase);
				if (check == true)
				{
					retrieveLists = true;
				}
			}
			g.SetAttr("query:table", tableName);
			cjp.Clear();
			((cQA) connection).ue(new Li(), g, this);
			queryInfo = ((cQA) connection).l();
			queryParams = queryInfo.m("_query");
			
			// Stays empty for non-join queries, which is how the emitting stage tells the two
			// kinds apart.
			joinTables = new string[0];
			check = cwv.T(queryParams.c("IsJoin"), false);
			if (check == true)
			{
				// Each entry has the form table=prefix, and only the part before '=' names the
				// join table here. An entry without '=' makes Substring(0, -1) throw.
				joinTables = cwv.OV(queryParams.c("NetsuiteJoinTables"), ',');
				g.SetAttr("isjoin", "true");
				// Each join table gets its own pair of field maps; a table listed twice overwrites
				// its earlier maps.
				for (index = 0; index <= (joinTables.Length - 1); index++)
				{
					customFieldMap = new Dictionary<string, FieldInfo>();
					searchFieldMap = new Dictionary<string, FieldInfo>();
					joinTable = joinTables[index].Substring(0, joinTables[index].IndexOf('='));
					g.SetAttr("query:table", joinTable);
					columns = ((cQA) connection).tq(new Li(), g);
					LoadCustomFields(columns, customFieldMap);
					customFields[joinTable] = customFieldMap;
					LoadSearchFields(columns, searchFieldMap);
					searchFields[joinTable] = searchFieldMap;
				}
			}
			else
			{
				customFieldMap = new Dictionary<string, FieldInfo>();
				searchFieldMap = new Dictionary<string, FieldInfo>();
				g.SetAttr("query:table", tableName);
				columns = ((cQA) connection).tq(new Li(), g);
				LoadCustomFields(columns, customFieldMap);
				customFields[tableName] = customFieldMap;
				LoadSearchFields(columns, searchFieldMap);
				searchFields[tableName] = searchFieldMap;
			}
			
			g.SetAttr("limit", queryParams.c("limit"));
			
			// Page size comes from an explicit pagesize setting if there is one, else 25 for
			// tables with a listname, else 100. CountOnly later replaces it with 10.
			check = cwv.cb(X.GetAttr("pagesize")) == false;
			if (check == true)
			{
				g.SetAttr("pagesize", X.GetAttr("pagesize"));
			}
			else
			{
				check = cwv.cb(table.c("listname")) == false;
				if (check == true)
				{
					g.SetAttr("pagesize", Convert.ToString(25));
				}
				else
				{
					g.SetAttr("pagesize", Convert.ToString(100));
				}
			}
			// A listname forces list retrieval and is also sent as pushOnList.
			check = cwv.cb(table.c("listname")) == false;
			if (check == true)
			{
				listName = table.c("listname");
				retrieveLists = true;
				g.SetAttr("pushOnList", listName);
			}
			
			listNames = "";
			if (retrieveLists == true)
			{
				listNames = GetListNames(listName, includeCustomFields);
			}
			g.SetAttr("listnames", listNames);
			
			countMode = queryParams.c("NetsuiteCount");
			check = countMode.Equals("CountOnly") == true;
			if (check == true)
			{
				g.SetAttr("pagesize", "10");
			}
			
			// When rows@next is present, the search is not rebuilt. Indexes 0 and 1 of cwv.OV's
			// result on '|' give back the search id and page index that EmitRow wrote.
			check = cwv.cb(connection.qy("rows@next")) == false;
			if (check == true)
			{
				nextRows = connection.qy("rows@next");
				searchId = cwv.OV(nextRows, '|')[0];
				pageIndex = cwv.OV(nextRows, '|')[1];
				FetchNextPage(searchId, pageIndex);
			}
			else
			{
				check = (retrieveLists == true && !(countMode.Equals("CountOnly") == true));
				if (check == true)
				{
					g.SetAttr("bodyfieldsonly", "false");
				}
				
				// cuz, with an XML search body, is the default. GetAll switches to cuk, and
				// GetList on a custom table switches to cuR.
				operation = new cuz();
				searchName = table.c("searchname");
				// The full body is also requested when the table name ends with _listName, such as
				// salesorder_itemList with listName itemList.
				check = (cwv.cb(listName) == false && tableName.EndsWith("_" + listName) == true);
				if (check == true)
				{
					g.SetAttr("bodyfieldsonly", "false");
				}
				
				recordType = tableName;
				namespaceUri = table.c("namespaceuri");
				check = cwv.cb(searchName) == false;
				if (check == true)
				{
					// For the two advanced searches that have a searchtype, the namespace is
					// rebuilt from version instead of being taken from the table metadata.
					check = searchName.Equals("TransactionSearchAdvanced") == true && !(cwv.cb(table.c("searchtype")) == true);
					if (check == true)
					{
						namespaceUri = string.Format("urn:sales_{0}.transactions.webservices.netsuite.com", version);
					}
					else
					{
						check = searchName.Equals("ItemSearchAdvanced") == true && !(cwv.cb(table.c("searchtype")) == true);
						if (check == true)
						{
							namespaceUri = string.Format("urn:accounting_{0}.lists.webservices.netsuite.com", version);
						}
						else
						{
							check = searchName.Equals("GetAll") == true;
							if (check == true)
							{
								recordType = table.c("searchtype");
								operation = new cuk();
							}
							else
							{
								check = (searchName.Equals("GetList") == true && isCustomTable == true);
								if (check == true)
								{
									operation = new cuR();
								}
								
							}
							
						}
						
					}
					
				}
				
				
				criteria = "";
				columnXml = "";
				criteria = queryParams.c("NetsuiteCriteria");
				check = isCustomTable;
				if (check == true)
				{
					// recordType reaches the request only in the cuk branch, where a custom table
					// sends CustomRecord instead of its searchtype.
					recordType = "CustomRecord";
				}
				
				// Join queries supply their own column XML; only non-join queries load the base
				// table's date columns.
				check = cwv.T(queryParams.c("IsJoin"), false);
				if (check == true)
				{
					columnXml = queryParams.c("NetsuiteColumns");
				}
				else
				{
					g.SetAttr("query:table", tableName);
					tableColumns = ((cQA) connection).tq(new Li(), g);
					dateColumns = GetDateColumns(tableColumns);
				}
				
				savedSearch = "";
				check = cwv.cb(connection.qy("savedsearchid")) == false;
				if (check == true)
				{
					// The leading space is needed because the fragment is placed at {3}, directly
					// after the xsi:type attribute.
					savedSearch = " platformSearch:savedSearchId=\"" + cwv.cN(connection.qy("savedsearchid")) + "\"";
				}
				
				
				
				check = operation is cuz;
				if (check == true)
				{
					// {0} is version in the messages namespace, {1} namespaceUri, {2} searchName
					// as the xsi:type, {3} the saved search attribute, {4} the criteria and {5}
					// the column XML.
					query = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n{4}{5}  </searchRecord>\r\n</search>";
					query = string.Format(query, new object[] {version, namespaceUri, searchName, savedSearch, criteria, columnXml});
					g.SetAttr("query", query);
				}
				else
				{
					check = operation is cuk;
					if (check == true)
					{
						g.SetAttr("recordtype", recordType);
					}
					else
					{
						check = (operation is cuR && isCustomTable == true);
						if (check == true)
						{
							// Asks for the custom value list by the table's internalid with an
							// empty scriptid; EmitCustomValueRows reads the matching
							// customValueList_customValue_* columns.
							g.SetAttr("basereftype", "CustomizationRef");
							g.SetAttr("type", "customList");
							g.SetAttr("internalid", table.c("internalid"));
							g.SetAttr("scriptid", "");
							g.SetAttr("pushonlist", "customValueList");
						}
						
						
					}
					
				}
				
				cjp.Clear();
				h(operation, connection, g, this);
			}
			
			// CountOnly writes a single count from totalrecords of the first row, or "0" when no
			// row came back, and emits nothing else.
			check = countMode.Equals("CountOnly") == true;
			if (check == true)
			{
				check = cjp.g() > 0;
				if (check == true)
				{
					row = (cQw) cjp.T(0);
					connection.tt("count", row.c("totalrecords"));
				}
				else
				{
					connection.tt("count", "0");
				}
				
				connection.qt();
			}
			else
			{
				// The checks run in this order: custom value lists, then joins, then plain rows,
				// then line-item lists.
				check = (isCustomTable == true && table.c("searchname").Equals("GetList") == true);
				if (check == true)
				{
					EmitCustomValueRows();
				}
				else
				{
					check = joinTables.Length > 0;
					if (check == true)
					{
						// The loop ends as soon as EmitJoinRows writes any row. The next page is
						// fetched from the last row's searchid and pageindex only when cwv.cb
						// flags neither.
						done = false;
						while (done == false && cjp.g() > 0)
						{
							done = EmitJoinRows(joinTables);
							check = (done == true || !(cjp.g() > 0));
							if (check == false)
							{
								row = (cQw) cjp.T(cjp.g() - 1);
								check = (cwv.cb(row.c("searchid")) == false && cwv.cb(row.c("pageindex")) == false);
								if (check == true)
								{
									FetchNextPage(row.c("searchid"), row.c("pageindex"));
								}
								
							}
							
						}
					}
					else
					{
						check = cwv.cb(listName);
						if (check == true)
						{
							EmitRows();
						}
						else
						{
							// clientFilter is filled only when enhanced SQL support is off and the
							// query asked for a client filter. It is attached to every list row as
							// filter@client.
							clientFilter = "";
							check = (cwv.T(X.GetAttr("supportenhancedsql"), false) == false && cwv.T(queryParams.c("NetsuiteClientFilter"), false) == true);
							if (check == true)
							{
								clientFilter = queryParams.c("CriteriaTempDB");
							}
							
							// Keeps fetching pages while a page holds no row with list columns,
							// and stops when the first row lacks a pageindex or searchid.
							while (EmitListRows(listName, clientFilter) == false && cjp.g() > 0)
							{
								row = (cQw) cjp.T(0);
								pageIndex = row.c("pageindex");
								searchId = row.c("searchid");
								check = (pageIndex != null && searchId != null);
								if (check == false)
								{
									break;
								}
								FetchNextPage(searchId, pageIndex);
							}
						}
						
					}
					
				}
				
			}
			
		}
		
		/// <summary>
		/// Used both to resume from rows@next and by the paging loops. It reuses g with the search
		/// id and page index, clears cjp, and runs cNY through h against cjq rather than the
		/// connection given to LO.
		/// </summary>
		private void FetchNextPage(string searchId, string pageIndex)
		{
			g.SetAttr("searchid", searchId);
			g.SetAttr("pageindex", pageIndex);
			cjp.Clear();
			h(new cNY(), cjq, g, this);
		}

		/// <summary>
		/// Resolves every table=prefix entry into a JoinInfo on each call, then writes each cjp row
		/// as one output row with its join columns. Returns true if cjp held any row.
		/// </summary>
		private bool EmitJoinRows(string[] joinTables)
		{
			List<JoinInfo> joins = new List<JoinInfo>();
			for (int index = 0; index <= (joinTables.Length - 1); index++)
			{
				joins.Add(GetJoinTable(cjq, joinTables[index].Substring(0, joinTables[index].IndexOf('=')), joinTables[index].Substring(joinTables[index].IndexOf('=') + 1)));
			}
			
			bool emitted = false;
			for (int rowIndex = 0; rowIndex <= (cjp.g() - 1); rowIndex++)
			{
				cQw row = (cQw) cjp.T(rowIndex);
				EmitRow(row, 0, joins);
				cjq.qt();
				emitted = true;
			}
			
			return emitted;
		}
		
		private void EmitRows()
		{
			for (int index = 0; index <= (cjp.g() - 1); index++)
			{
				cQw row = (cQw) cjp.T(index);
				EmitRow(row, 0, null);
				cjq.qt();
			}
			
		}
		
		/// <summary>
		/// Writes one output row for each cjp row that has a netsuite:&lt;listName&gt;_* entry,
		/// merging EmitRow's base columns with the list columns. Returns false when no row
		/// qualified, which drives the paging loop in LO.
		/// </summary>
		private bool EmitListRows(string listName, string clientFilter)
		{
			bool emitted = false;
			// A version starting with 2015 gives 2015; a version shorter than four characters
			// keeps 2013.
			int versionYear = 2013;
			bool check = version.Length < 4;
			if (check == false)
			{
				versionYear = cwv.cA(version.Substring(0, 4));
			}
			
			string itemName = "item";
			// For these three lists the element name comes from type metadata. tableName up to its
			// first '_' goes through p, and the first member of the N type of the field whose U
			// equals listName supplies itemName. A tableName without '_' makes Substring(0, -1)
			// throw.
			check = (listName.Equals("itemList") == true || listName.Equals("expenseList") == true || listName.Equals("lineList") == true);
			if (check == true)
			{
				cuY record = p(tableName.Substring(0, tableName.IndexOf('_')));
				cuc recordType = (cuc) record;
				for (int index = 0; index <= (recordType.f.g() - 1); index++)
				{
					cuY field = (cuY) recordType.f.T(index);
					check = (listName.Equals(field.U) == true && (cuc) field.N != null);
					if (check == true)
					{
						cuc listType = (cuc) field.N;
						check = listType.f.g() > 0;
						if (check == true)
						{
							itemName = ((cuY) listType.f.T(0)).U;
						}
						
					}
					
				}
			}
			
			for (int index = 0; index <= (cjp.g() - 1); index++)
			{
				cQw row = (cQw) cjp.T(index);
				ckQ names = row.H("netsuite:" + listName + "_*");
				check = names.g() > 0;
				if (check == true)
				{ 
					emitted = true;
					// Both lookups expect LO to have stored maps under tableName; a missing key
					// throws KeyNotFoundException.
					Dictionary<string, FieldInfo> fieldMap = searchFields[tableName];
					Dictionary<string, FieldInfo> customFieldMap = customFields[tableName];
					EmitRow(row, 0, null);
					for (int nameIndex = 0; nameIndex <= (names.g() - 1); nameIndex++)
					{
						// Names whose row.o count is zero are dropped. The post-decrement passes
						// the current index to names.d and then steps back one, so the loop
						// revisits the same slot.
						check = row.o((string) names.T(nameIndex)) > 0;
						if (check == true)
						{
							string name = (string) names.T(nameIndex);
							string value = row.i(name, 1);
							// Removing 9 characters strips "netsuite:", so
							// netsuite:itemList_quantity becomes itemList_quantity. That name is
							// then renamed through the search field map when its lowercased form
							// is a key there.
							name = name.Substring(9);
							check = fieldMap.ContainsKey(name.ToLower());
							if (check == true)
							{
								name = fieldMap[name.ToLower()].ColumnName;
							}
							
							cjq.tt(name, value);
						}
						else
						{
							names.d(nameIndex--);
						}
						
					}
					
					// Custom fields on the line are read under netsuite:<listName>_<itemName>_,
					// such as netsuite:itemList_item_.
					EmitCustomFields(versionYear, customFieldMap, row, "netsuite:" + listName + "_" + itemName + "_", "");
					// Dates are trimmed again here because the list columns above are written
					// after EmitRow's own date pass.
					var dateEnumerator = dateColumns.GetEnumerator();
					while (dateEnumerator.MoveNext())
					{
						FieldInfo dateColumn = dateEnumerator.Current;
						string date = cjq.qS().GetAttr(dateColumn.ColumnName);
						check = cwv.cb(date) == false;
						if (check == true)
						{
							cjq.tt(dateColumn.ColumnName, date.Substring(0, 10));
						}
						
					}
					
					// listid is the 1-based position of the source row in cjp, which also counts
					// rows without list columns.
					cjq.tt("listid", Convert.ToString(index + 1));
					emitted = true;
					cjq.tt("filter@client", clientFilter);
					cjq.qt();
				}
				
			}
			
			return emitted;
		}
		
		private void EmitCustomValueRows()
		{
			for (int index = 0; index <= (cjp.g() - 1); index++)
			{
				cQw row = (cQw) cjp.T(index);
				cjq.tt("value", row.c("customValueList_customValue_value"));
				cjq.tt("valueId", row.c("customValueList_customValue_valueId"));
				cjq.tt("isInactive", row.c("customValueList_customValue_isInactive"));
				cjq.tt("abbreviation", row.c("customValueList_customValue_abbreviation"));
				cjq.qt();
			}
			
		}
		
		/// <summary>
		/// level selects which occurrence EmitSearchFields reads (level + 1), and at level 0 it
		/// lets a single Value entry end the row early. A null joins means plain output from the
		/// base table's maps.
		/// </summary>
		private void EmitRow(cQw row, int level, List<JoinInfo> joins)
		{
			int versionYear = 2013;
			
			ckQ names;
			int index;
			string name;
			string value;
			string column;
			JoinInfo join;
			string joinType;
			string[] joinColumns;
			int columnIndex;
			var dateEnumerator = dateColumns.GetEnumerator();
			string date;
			bool check = version.Length < 4;
			if (check == false)
			{
				versionYear = cwv.cA(version.Substring(0, 4));
			}
			
			// A row with exactly one Value entry writes it as Values@; at level 0 the row is
			// finished and written at once, without its other columns.
			check = row.o("Value") == 1;
			if (check == true)
			{
				cjq.tt("Values@", row.c("Value"));
				check = level == 0;
				if (check == true)
				{
					cjq.qt();
					return;
				}
				
			}
			
			names = row.H("netsuite:*");
			for (index = 0; index <= (names.g() - 1); index++)
			{
				name = (string) names.T(index);
				check = row.o(name) == 1;
				if (check == true)
				{ 
					value = row.c(name);
					// Drops the 9-character netsuite: prefix and any _searchvalue part, so
					// netsuite:status_searchvalue is written as status.
					column = name.Substring(9);
					check = column.Contains("_searchvalue") == true;
					if (check == true)
					{
						column = column.Replace("_searchvalue", "");
					}
					
					cjq.tt(column, value);
				}
				
			}
			
			names = row.H("netsuite:record_*");
			for (index = 0; index <= (names.g() - 1); index++)
			{
				name = (string) names.T(index);
				// 16 and 19 are the lengths of netsuite:record_ and netsuite:searchRow_, so
				// netsuite:record_memo becomes memo.
				column = name.Substring(16);
				value = row.c(name);
				cjq.tt(column, value);
			}
			
			names = row.H("netsuite:searchRow_*");
			for (index = 0; index <= (names.g() - 1); index++)
			{
				name = (string) names.T(index);
				column = name.Substring(19);
				value = row.c(name);
				cjq.tt(column, value);
			}
			
			check = cwv.cb(row.c("internalid_searchvalue_internalid")) == false;
			if (check == true)
			{
				cjq.tt("internalid", row.c("internalid_searchvalue_internalid"));
			}
			
			check = cwv.cb(row.c("externalid_searchvalue_internalid")) == false;
			if (check == true)
			{
				cjq.tt("externalid", row.c("externalid_searchvalue_internalid"));
			}
			
			
			check = joins == null;
			if (check == true)
			{
				EmitSearchFields(row, tableName, level, "", "");
				EmitCustomFields(versionYear, customFields[tableName], row, "", "");
			}
			else
			{
				
				var joinEnumerator = joins.GetEnumerator();
				while (joinEnumerator.MoveNext())
				{
					join = joinEnumerator.Current;
					// Join tables other than the base table, on the two advanced search kinds, are
					// skipped when the row's <prefix>_type_searchvalue is present and differs from
					// that join's SearchType.
					check = (join.TableName.Equals(tableName) == false && (join.SearchName.Equals("TransactionSearchAdvanced") == true || join.SearchName.Equals("ItemSearchAdvanced") == true));
					if (check == true)
					{
						joinType = row.c("netsuite:" + join.SourcePrefix + "_type_searchvalue");
						check = (joinType != null && join.SearchType.Equals(joinType) == false);
						if (check == true)
						{
							continue;
						}
						
					}
					
					EmitSearchFields(row, join.TableName, level, join.SourcePrefix + "_", join.ColumnPrefix + "_");
					EmitCustomFields(versionYear, customFields[join.TableName], row, join.SourcePrefix + "_", join.ColumnPrefix + "_");
					check = (cjq.qS().GetAttrCount(join.SourcePrefix + "_internalid_internalid") == 1);
					if (check == true)
					{
						cjq.tt(join.SourcePrefix + "_internalid", cjq.qS().GetAttr(join.SourcePrefix + "_internalid_internalid"));
					}
					
					// Copies every written attribute starting with SourcePrefix_ to the
					// ColumnPrefix_ name. With ColumnPrefix Customer, customer_internalid is
					// copied to Customer_internalid.
					joinColumns = cjq.qS().ListAttrs(join.SourcePrefix + "_*");
					for (columnIndex = 0; columnIndex <= (joinColumns.Length - 1); columnIndex++)
					{
						cjq.tt(join.ColumnPrefix + "_" + joinColumns[columnIndex].Substring(join.SourcePrefix.Length + 1), cjq.qS().GetAttr(joinColumns[columnIndex]));
					}
					
				}
				
			}
			
			
			// Date columns keep their first ten characters; a non-empty value shorter than ten
			// makes Substring throw.
			dateEnumerator = dateColumns.GetEnumerator();
			while (dateEnumerator.MoveNext())
			{
				FieldInfo dateColumn = dateEnumerator.Current;
				date = cjq.qS().GetAttr(dateColumn.ColumnName);
				check = cwv.cb(date) == false;
				if (check == true)
				{
					cjq.tt(dateColumn.ColumnName, date.Substring(0, 10));
				}
				
			}
			
			check = countMode.Equals("InlineCount") == true;
			if (check == true)
			{
				cjq.tt("count", row.c("totalrecords"));
			}
			
			// rows@next is written as searchid|pageindex only when both are set, and LO splits it
			// to resume paging.
			check = cwv.cb(row.c("searchid")) == false && cwv.cb(row.c("pageindex")) == false;
			if (check == true)
			{
				cjq.tt("rows@next", row.c("searchid") + "|" + row.c("pageindex"));
			}
			
		}
		
		/// <summary>
		/// Writes one output column per search field of the table. It reads occurrence level + 1 of
		/// sourcePrefix + key, and only when the row has that many occurrences. Values whose type
		/// is date, in any case, keep ten characters.
		/// </summary>
		private void EmitSearchFields(cQw row, string table, int level, string sourcePrefix, string targetPrefix)
		{
			Dictionary<string, FieldInfo> fields = searchFields[table];
			foreach (string key in fields.Keys)
			{
				FieldInfo field = fields[key];
				bool check = row.o(sourcePrefix + key) < level + 1;
				if (check == false)
				{
					string value = row.i(sourcePrefix + key, level + 1);
					string dataType = field.DataType;
					check = (string.Equals(dataType, "date", StringComparison.OrdinalIgnoreCase) == true && cwv.cb(value) == false);
					if (check == true)
					{
						value = value.Substring(0, 10);
					}
					
					cjq.tt(targetPrefix + field.ColumnName, value);
				}
				
			}
			
		}
		
		/// <summary>
		/// Custom fields arrive as parallel 1-based occurrence lists under sourcePrefix +
		/// customfieldlist_customfield_*. The id list (internalid up to 2013, scriptid after) marks
		/// where each field starts.
		/// </summary>
		private void EmitCustomFields(int versionYear, Dictionary<string, FieldInfo> fields, cQw row, string sourcePrefix, string targetPrefix)
		{
			string idName = sourcePrefix + "customfieldlist_customfield_internalid";
			bool check = versionYear <= 2013;
			if (check == false)
			{
				idName = sourcePrefix + "customfieldlist_customfield_scriptid";
			}
			
			cOi internalIds = new cOi();
			cOi externalIds = new cOi();
			cOi typeIds = new cOi();
			cOi names = new cOi();
			FieldInfo field = null;
			string key = "";
			// count is one more than the number of id occurrences, so the loop visits occurrences
			// 1 through that number.
			int count = row.o(idName) + 1;
			for (int index = 1; index <= (count - 1); index++)
			{
				string id = row.i(idName, index);
				check = cwv.cb(id) == false;
				if (check == true)
				{
					// A new non-empty id closes the multi-select field gathered so far: it is
					// written out, and then the accumulators are reset.
					check = names.N() > 0;
					if (check == true)
					{
						WriteMultiSelect(targetPrefix, field, internalIds, externalIds, typeIds, names);
						names.a(0);
						internalIds.a(0);
						externalIds.a(0);
						typeIds.a(0);
					}
					
				}
				
				// An empty id keeps the previous key, so its occurrence counts as another value of
				// the field that started before it.
				key = !string.IsNullOrEmpty(id) ? id.ToLower() : key;
				check = fields.ContainsKey(key) == true;
				if (check == true)
				{ 
					field = fields[key];
					string column = field.ColumnName;
					check = field.InternalType.Equals("_multipleSelect") == true;
					if (check == true)
					{
						AppendQuoted(names, row.i(sourcePrefix + "customfieldlist_customfield_value_name", index), true);
						AppendQuoted(internalIds, row.i(sourcePrefix + "customfieldlist_customfield_value_internalid", index), false);
						AppendQuoted(externalIds, row.i(sourcePrefix + "customfieldlist_customfield_value_externalid", index), false);
						AppendQuoted(typeIds, row.i(sourcePrefix + "customfieldlist_customfield_value_typeid", index), false);
					}
					else
					{
						// The searchvalue is taken first, then value_name, else the plain value.
						string value = row.i(sourcePrefix + "customfieldlist_customfield_value", index);
						check = cwv.cb(row.i(sourcePrefix + "customfieldlist_customfield_searchvalue", index)) == false;
						if (check == true)
						{
							value = row.i(sourcePrefix + "customfieldlist_customfield_searchvalue", index);
						}
						else
						{
							check = cwv.cb(row.i(sourcePrefix + "customfieldlist_customfield_value_name", index)) == false;
							if (check == true)
							{
								value = row.i(sourcePrefix + "customfieldlist_customfield_value_name", index);
							}
							
						}
						
						check = (Convert.ToString(field.InternalType).Equals("_date") == true && cwv.cb(value) == false);
						if (check == true)
						{
							value = value.Substring(0, 10);
						}
						
						cjq.tt(targetPrefix + column, value);
						// A trailing '_' is trimmed so that the id columns read Color_internalid
						// rather than Color__internalid.
						check = column.LastIndexOf('_') == (column.Length - 1);
						if (check == true)
						{
							column = column.Substring(0, (column.Length - 1));
						}
						
						// Each id falls back to its searchvalue form when the value form is null.
						string internalId = row.i(sourcePrefix + "customfieldlist_customfield_value_internalid", index);
						check = internalId == null;
						if (check == true)
						{
							internalId = row.i(sourcePrefix + "customfieldlist_customfield_searchvalue_internalid", index);
						}
						
						cjq.tt(targetPrefix + column + "_internalid", internalId);
						string externalId = row.i(sourcePrefix + "customfieldlist_customfield_value_externalid", index);
						check = externalId == null;
						if (check == true)
						{
							externalId = row.i(sourcePrefix + "customfieldlist_customfield_searchvalue_externalid", index);
						}
						
						cjq.tt(targetPrefix + column + "_externalid", externalId);
						string typeId = row.i(sourcePrefix + "customfieldlist_customfield_value_typeid", index);
						check = typeId == null;
						if (check == true)
						{
							typeId = row.i(sourcePrefix + "customfieldlist_customfield_searchvalue_typeid", index);
						}
						
						cjq.tt(targetPrefix + column + "_typeid", typeId);
					}
					
				}
				
			}
			
			
			check = names.N() > 0;
			if (check == true)
			{
				// When value_internalid has more occurrences than the id list, the extra ones,
				// from count onward, are added to the last multi-select field. With 2 ids and 4
				// value ids, occurrences 3 and 4 are appended.
				check = count < row.o(sourcePrefix + "customfieldlist_customfield_value_internalid") + 1;
				if (check == true)
				{
					int valueCount = row.o(sourcePrefix + "customfieldlist_customfield_value_internalid") + 1;
					for (int index = count; index <= (valueCount - 1); index++)
					{
						AppendQuoted(names, row.i(sourcePrefix + "customfieldlist_customfield_value_name", index), true);
						AppendQuoted(internalIds, row.i(sourcePrefix + "customfieldlist_customfield_value_internalid", index), false);
						AppendQuoted(externalIds, row.i(sourcePrefix + "customfieldlist_customfield_value_externalid", index), false);
						AppendQuoted(typeIds, row.i(sourcePrefix + "customfieldlist_customfield_value_typeid", index), false);
					}
					
				}
				
				WriteMultiSelect(targetPrefix, field, internalIds, externalIds, typeIds, names);
				names.a(0);
				internalIds.a(0);
				externalIds.a(0);
				typeIds.a(0);
			}
			
		}
		
		/// <summary>
		/// Appends value in double quotes, adding a comma first once builder.N() is above zero;
		/// null becomes "". With escape, inner quotes are doubled, so a"b followed by c gives
		/// "a""b","c".
		/// </summary>
		private void AppendQuoted(cOi builder, string value, bool escape)
		{
			bool check = !(value == null);
			if (check == false)
			{
				value = "";
			}
			
			check = builder.N() > 0;
			if (check == true)
			{
				builder.eG(",");
			}
			
			check = escape;
			if (check == true)
			{
				value = value.Replace("\"", "\"\"");
			}
			
			value = "\"" + value + "\"";
			builder.eG(value);
		}
		
		/// <summary>
		/// Writes the quoted name list under the column name. The three id lists go under the
		/// trimmed name with _internalids, _externalids and _typeids added.
		/// </summary>
		private void WriteMultiSelect(string prefix, FieldInfo field, cOi internalIds, cOi externalIds, cOi typeIds, cOi names)
		{
			string column = field.ColumnName;
			cjq.tt(prefix + column, Convert.ToString(names));
			bool check = column.LastIndexOf('_') == (column.Length - 1);
			if (check == true)
			{
				column = column.Substring(0, (column.Length - 1));
			}
			
			cjq.tt(prefix + column + "_internalids", Convert.ToString(internalIds));
			cjq.tt(prefix + column + "_externalids", Convert.ToString(externalIds));
			cjq.tt(prefix + column + "_typeids", Convert.ToString(typeIds));
		}
		
		/// <summary>
		/// Keeps only columns whose iscustom attribute passes cwv.T. The key is the lowercased
		/// internalid up to version 2013 and the scriptid after, matching EmitCustomFields, and the
		/// first column for a key wins.
		/// </summary>
		private void LoadCustomFields(cPv[] columns, Dictionary<string, FieldInfo> fields)
		{
			int versionYear = 2013;
			bool check = version.Length < 4;
			if (check == false)
			{
				versionYear = cwv.cA(version.Substring(0, 4));
			}
			
			string keyName = "internalid";
			check = versionYear <= 2013;
			if (check == false)
			{
				keyName = "scriptid";
			}
			
			for (int index = 0; index <= (columns.Length - 1); index++)
			{
				cPv column = columns[index];
				check = (cwv.T(column.GetAttr("iscustom"), false) == true && fields.ContainsKey(Convert.ToString(column.GetAttr(keyName)).ToLower()) == false);
				if (check == true)
				{
					FieldInfo field = new FieldInfo();
					field.ColumnName = cwv.cx(Convert.ToString(column.GetAttr("columnname")));
					field.InternalType = Convert.ToString(column.GetAttr("internaltype"));
					field.DataType = Convert.ToString(column.GetAttr("DataType"));
					fields.Add(Convert.ToString(column.GetAttr(keyName)).ToLower(), field);
				}
				
			}
			
		}
		
		private void LoadSearchFields(cPv[] columns, Dictionary<string, FieldInfo> fields)
		{
			for (int index = 0; index <= (columns.Length - 1); index++)
			{
				cPv column = columns[index];
				string key = Convert.ToString(column.GetAttr("internalcolumnname")).ToLower();
				string searchColumn = Convert.ToString(column.GetAttr("searchcolumn"));
				bool isCustom = cwv.T(column.GetAttr("iscustom"), false);
				// entity.internalid becomes entity_internalid, with suffix internalid.
				key = key.Replace(',', '_');
				key = key.Replace('.', '_');
				string normalized = key;
				string suffix = "";
				// A suffix is taken only when the first '_' is neither the first nor the last
				// character.
				bool check = key.IndexOf('_') > 0 && key.IndexOf('_') < (key.Length - 1);
				if (check == true)
				{
					suffix = key.Substring(key.IndexOf('_') + 1);
				}
				
				// When the normalized name differs from the lowercased column name, it becomes the
				// key directly; a later column with the same key replaces the earlier one.
				check = Convert.ToString(key).Equals("") || key.Equals(Convert.ToString(column.GetAttr("columnname")).ToLower());
				if (check == false)
				{
					FieldInfo field = new FieldInfo();
					field.ColumnName = Convert.ToString(column.GetAttr("columnname"));
					field.InternalType = Convert.ToString(column.GetAttr("internaltype"));
					field.DataType = Convert.ToString(column.GetAttr("DataType"));
					fields[key] = field;
				}
				else
				{
					// Otherwise a key of the form searchColumn_searchvalue[_suffix], such as
					// statusRef_searchvalue, is added only for a non-custom column. Its
					// searchcolumn must not be flagged by cwv.cb, must differ from the normalized
					// name, and its suffix must be empty or internalid.
					check = isCustom == true || cwv.cb(searchColumn) == true || string.Equals(normalized, searchColumn, StringComparison.OrdinalIgnoreCase) == true || (string.Equals(suffix, "internalid", StringComparison.OrdinalIgnoreCase) == false && suffix.Equals("") == false);
					if (check == false)
					{
						FieldInfo field = new FieldInfo();
						field.ColumnName = Convert.ToString(column.GetAttr("columnname"));
						field.InternalType = Convert.ToString(column.GetAttr("internaltype"));
						field.DataType = Convert.ToString(column.GetAttr("DataType"));
						fields[searchColumn + "_searchvalue" + (suffix.Equals("") == true ? "" : "_" + suffix)] = field;
					}
					
				}
				
			}
			
		}
		
		/// <summary>
		/// Collects non-custom columns whose SystemDataType is date, in any case, with names passed
		/// through cwv.cx in the same way the emitters write them.
		/// </summary>
		private List<FieldInfo> GetDateColumns(cPv[] columns)
		{
			List<FieldInfo> dates = new List<FieldInfo>();
			for (int index = 0; index <= (columns.Length - 1); index++)
			{
				cPv column = columns[index];
				FieldInfo field = new FieldInfo();
				bool isCustom = cwv.T(column.GetAttr("iscustom"), false);
				string dataType = column.GetAttr("SystemDataType");
				bool check = (string.Equals(dataType, "date", StringComparison.OrdinalIgnoreCase) == true && isCustom == false);
				if (check == true)
				{
					field.ColumnName = cwv.cx(Convert.ToString(column.GetAttr("columnname")));
					field.InternalType = Convert.ToString(column.GetAttr("internaltype"));
					field.DataType = "date";
					dates.Add(field);
				}
				
			}
			
			return dates;
		}
		
		/// <summary>
		/// Builds a comma-separated list of aggregate column names from the cjp rows. It skips
		/// customFieldList, and skips itemList,item,customFieldList when a list is set and custom
		/// field columns are included. Commas inside a name become '_', so itemList,item gives
		/// itemList_item.
		/// </summary>
		private string GetListNames(string listName, bool includeCustomFields)
		{
			string names = "";
			for (int index = 0; index <= (cjp.g() - 1); index++)
			{
				cQw row = (cQw) cjp.T(index);
				bool check = row.c("internaltype").Equals("aggregate");
				if (check == true)
				{
					string columnName = row.c("InternalColumnName");
					check = columnName.Equals("customFieldList");
					if (check == true)
					{
						continue;
					}
					
					check = (cwv.cb(listName) == false && includeCustomFields == true && columnName.Equals("itemList,item,customFieldList") == true);
					if (check == true)
					{
						continue;
					}
					
					check = names.Length > 0;
					if (check == true)
					{
						names = names + ",";
					}
					
					names = names + columnName.Replace(",", "_");
				}
				
			}
			
			return names;
		}
		
		/// <summary>
		/// Looks up one join table's metadata through tq with Lv; exactly one match is required, or
		/// cwc is thrown.
		/// </summary>
		private JoinInfo GetJoinTable(cQc connection, string table, string prefix)
		{
			g.SetAttr("tablename", table);
			g.SetAttr("connectionobject", cdX.F(connection));
			cPv[] tables = ((cQA) connection).tq(new Lv(), g);
			bool check = tables.Length == 0;
			if (check == true)
			{
				throw new cwc("Unable to find a table that matches " + tableName + ".");
			}
			
			check = tables.Length > 1;
			if (check == true)
			{
				throw new cwc("Only one table was requested yet information for multiple tables was returned when looking for " + tableName + ".");
			}
			
			JoinInfo join = new JoinInfo();
			join.TableName = Convert.ToString(tables[0].GetAttr("tablename"));
			// The column prefix is the cwv.cx form of the table name with one trailing '_'
			// removed.
			join.ColumnPrefix = Convert.ToString(cwv.cx(Convert.ToString(tables[0].GetAttr("tablename"))));
			string columnPrefix = join.ColumnPrefix;
			check = join.ColumnPrefix.LastIndexOf('_') == (join.ColumnPrefix.Length - 1);
			if (check == true)
			{
				join.ColumnPrefix = columnPrefix.Substring(0, (join.ColumnPrefix.Length - 1));
			}
			
			join.SourcePrefix = prefix;
			join.SearchName = Convert.ToString(tables[0].GetAttr("searchname"));
			join.SearchType = Convert.ToString(tables[0].GetAttr("searchtype"));
			return join;
		}
		
		/// <summary>
		/// Adds the cQw returned by W() on each received item to cjp, which is where the rows read
		/// by LO and the emitters come from.
		/// </summary>
		public void LZ(cPv item)
		{
			cQw row = ((cPP) item).W();
			cjp.Add(row);
		}
		
	}

    /// <summary>
    /// Metadata for one field: the output column name, the internal type (checked for
    /// _multipleSelect and _date) and the data type (checked for date).
    /// </summary>
    internal sealed class FieldInfo
	{
		internal string ColumnName = "";
		internal string InternalType = "";
		internal string DataType = "";
		public FieldInfo()
		{
		}
	}
	
	/// <summary>
	/// TableName keys the field maps, SourcePrefix is the prefix in the source rows, ColumnPrefix
	/// is the prefix written to output, and SearchName and SearchType filter rows in EmitRow.
	/// </summary>
	internal sealed class JoinInfo
	{
		internal string TableName = "";
		internal string ColumnPrefix = "";
		internal string SourcePrefix = "";
		internal string SearchName = "";
		internal string SearchType = "";
		public JoinInfo()
		{
		}
	}
}
