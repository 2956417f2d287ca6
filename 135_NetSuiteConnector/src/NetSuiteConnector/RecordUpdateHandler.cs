/*
 * Deletes NetSuite records or list values named by the query. The input is either one row built
 * from the query criteria or many rows read from a bulk statement. Execute picks the request type.
 * Plain records get a DeleteListRequest that sends batches of baseRef elements. When the table's
 * metadata names a list, a record writer is used instead: the values to drop are grouped per list,
 * the current lists are fetched, those values are stripped, and the result is passed to
 * BuildRecordList. This handler passes itself as the result sink to ExecuteSync, so returned rows
 * collect in PendingRecords, and WriteAffectedRows reports them for single-row deletes.
 */
using System;
namespace NetSuiteConnector
{
	internal class RecordUpdateHandler : NetSuiteRequest, IRecordHandler, IResultSink
	{
		/// <summary>
		/// Kept from Execute so that WriteAffectedRows writes its rows to the same config after the
		/// requests have run.
		/// </summary>
		private ConfigSource requestConfig;
		public string GetDefaultText()
		{
			string text = "";
			return text;
		}

		public void Execute(ConfigSource config)
		{
			this.requestConfig = config;
			Initialize(config);
			// Only deletes are accepted; every other operation kind throws before any metadata
			// lookup.
			if (Query.C() != OperationKind.Delete)
			{
				string unsupportedCode = "500";
				string unsupportedText = "Unsupported request: {0}.";
				object[] unsupportedArgs = new object[] { Query.J() };
				throw ErrorMessages2.CreateException(unsupportedCode, unsupportedText, unsupportedArgs);
			}
			// A non-null statement means a bulk delete, whose rows come from ReadBulkResults
			// instead of the query criteria.
			bool hasStatement = !(Query.M().e() == null);
			IRecordHandler request = new DeleteListRequest();
			bool useAsync = false;
			// Async services are considered only for bulk statements, and an empty setting leaves
			// them off.
			if (hasStatement && !StringUtil.Ot(Connection.DD(ProviderConstants2.UseAsyncServicesSetting)))
			{
				useAsync = StringUtil.yV(Connection.DD(ProviderConstants2.UseAsyncServicesSetting), false);
			}
			if (useAsync && hasStatement)
			{
				request = new AsyncDeleteListRequest();
			}
			if (StringUtil.yW("Address", Query.K().C()))
			{
				string addressCode = "500";
				string addressText = "Address is not available for insert/update/delete operations. Use the appropriate child tables such as Customer_addressbookList to insert/update/delete addressses.";
				object[] addressArgs = new object[] { Query.J() };
				throw ErrorMessages2.CreateException(addressCode, addressText, addressArgs);
			}
			RecordMetadata tableMetadata = TypeMapper.h(config.nB("connection"), null, null, Query.M().C(), true, true);
			string tableName = tableMetadata.J();
			// Hidden tables are refused before anything is sent.
			if (tableMetadata.p())
			{
				throw ErrorMessages2.CreateException("Delete", "The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.", new object[0]);
			}
			// Filled by ReadBulkResults on the bulk path and passed on to BuildRecordList; it
			// stays empty for a single-row delete.
			LookupTable<int, int> bulkIndex = new LookupTable<int, int>();
			bool isCustomTable = StringUtil.yV(tableMetadata.go("other:iscustomtable"), false);
			string customTypeId = "";
			if (isCustomTable)
			{
				// Custom record refs need the table's internal id as their typeId.
				customTypeId = StringUtil.yh(tableMetadata.go("other:internalid"), "");
			}
			Record.qB("query:table", tableName);
			// Cleared so that the affected-row count covers only rows returned by this call.
			this.PendingRecords.Clear();
			SearchRow[] rows = new SearchRow[1];
			SearchRow contextRow = Context.Pq();
			StringUtil.mD(Context.Pm(), contextRow, false);
			string statementId = "";
			if (Query.M().e() == null)
			{
				// For a single-row delete, only the identifier criteria that are present are
				// copied, so a query with just internalid=5 yields a row holding only internalid.
				rows[0] = config.Pq();
				string externalId = TypeMapper.uh(Query.M().tv(), "externalid");
				string internalId = TypeMapper.uh(Query.M().tv(), "internalid");
				string listId = TypeMapper.uh(Query.M().tv(), "listid");
				string valueId = TypeMapper.uh(Query.M().tv(), "valueid");
				if (!StringUtil.Ot(externalId))
				{
					rows[0].qB("externalid", externalId);
				}
				if (!StringUtil.Ot(internalId))
				{
					rows[0].qB("internalid", internalId);
				}
				if (!StringUtil.Ot(listId))
				{
					rows[0].qB("listid", listId);
				}
				if (!StringUtil.Ot(valueId))
				{
					rows[0].qB("valueid", valueId);
				}
			}
			else
			{
				statementId = ((StatementMetadata) Query.M().e()).C();
				rows = ReadBulkResults(Query.M().e().tg(), bulkIndex, false, Query.M().e().tt(), Query.M().e().tt());
			}
			string namespaceUri = StringUtil.yh(tableMetadata.go("other:namespaceuri"), "");
			string listName = "";
			// A list name in the metadata, or a custom table searched with GetList, means values
			// are removed from a list record, so a writer replaces the delete request.
			if (!StringUtil.Ot(tableMetadata.go("other:listname")))
			{
				listName = StringUtil.yh(tableMetadata.go("other:listname"), "");
				if (useAsync)
				{
					request = new StandardRecordWriter();
				}
				else
				{
					request = new ExtendedRecordWriter();
				}
			}
			else
			{
				if (isCustomTable && StringUtil.yh(tableMetadata.go("other:searchname"), "").Equals("GetList"))
				{
					listName = "customValueList";
					if (useAsync)
					{
						request = new StandardRecordWriter();
					}
					else
					{
						request = new ExtendedRecordWriter();
					}
				}
			}
			if (request is DeleteListRequest)
			{
				ItemList2<string> baseRefs = new ItemList2<string>();
				if (isCustomTable)
				{
					for (int i = 0; i < rows.Length; i++)
					{
						string refId = rows[i].Fa("internalid");
						baseRefs.Add(string.Format("    <platformMsgs:baseRef internalId=\"{0}\" typeId=\"{1}\" xsi:type=\"platformCore:CustomRecordRef\"/>", refId, customTypeId));
					}
				}
				else
				{
					tableName = tableMetadata.J();
					// The ref type is the table name with its first letter lower-cased, so
					// Customer becomes customer.
					tableName = TextSlicer.l(tableName, 0, 1).ToLower() + TextSlicer.cD(tableName, 1);
					for (int i = 0; i < rows.Length; i++)
					{
						string refId = rows[i].Fa("internalid");
						baseRefs.Add(string.Format("    <platformMsgs:baseRef internalId=\"{0}\" type=\"{1}\" xsi:type=\"platformCore:RecordRef\"/>", refId, tableName));
					}
				}
				// Refs are sent in batches of 200. With 450 refs, requests go at i=199 and i=399,
				// each followed by clearing the record entries, and the remaining 50 go in the
				// final call below.
				for (int i = 0; i < baseRefs.N(); i++)
				{
					Record.qU("record", baseRefs.C(i));
					if (i % 200 == 199)
					{
						ExecuteSync(request, Context, Record, this);
						Record.Fj("record");
					}
				}
				// Skipped when the count is an exact multiple of 200, since the last batch already
				// went inside the loop; nothing is sent for zero refs.
				if (baseRefs.N() > 0 && baseRefs.N() % 200 != 0)
				{
					ExecuteSync(request, Context, Record, this);
				}
			}
			else if (request is ExtendedRecordWriter)
			{
				ItemList2<ColumnDefinition2> columnDefinitions = new ItemList2<ColumnDefinition2>();
				ColumnDefinition2[] definitions = TypeMapper.b(config, tableName);
				for (int j = 0; j < definitions.Length; j++)
				{
					ColumnDefinition2 definition = definitions[j];
					columnDefinitions.Add(definition);
				}
				string recordName = tableName;
				if (!StringUtil.Ot(listName))
				{
					Record.qB("listnames", listName);
					// For child tables, the record model is looked up by the name before the first
					// underscore, so Customer_addressbookList becomes Customer.
					if (tableName.IndexOf('_') > -1)
					{
						recordName = TextSlicer.l(tableName, 0, tableName.IndexOf('_'));
					}
				}
				QueryNode recordModel = null;
				if (isCustomTable)
				{
					recordModel = this.FindRecordModel("customList");
				}
				else
				{
					recordModel = this.FindRecordModel(recordName);
				}
				ItemList2<SearchRow> records = new ItemList2<SearchRow>();
				LookupTable<string, SearchRow> criteria = new LookupTable<string, SearchRow>();
				ItemList2<string> columnNames = new ItemList2<string>();
				ItemList2<string> listIds = new ItemList2<string>();
				LookupTable<string, ItemList2<string>> valuesByList = new LookupTable<string, ItemList2<string>>();
				// Groups the values to drop per parent. Custom tables gather every valueid under
				// the single key customList. Other tables gather listid values under each row's
				// internalid, adding each new internalid to listIds in first-seen order.
				for (int i = 0; i < rows.Length; i++)
				{
					ItemList2<string> values = null;
					if (isCustomTable)
					{
						if (i == 0)
						{
							values = new ItemList2<string>();
							valuesByList.J("customList", values);
						}
						else
						{
							values = valuesByList.w("customList");
						}
						values.Add(rows[i].Fa("valueid"));
					}
					else if (!valuesByList.ContainsKey(rows[i].Fa("internalid")))
					{
						listIds.Add(rows[i].Fa("internalid"));
						values = new ItemList2<string>();
						values.Add(rows[i].Fa("listid"));
						valuesByList.J(rows[i].Fa("internalid"), values);
					}
					else
					{
						values = valuesByList.w(rows[i].Fa("internalid"));
						values.Add(rows[i].Fa("listid"));
					}
				}
				// RemoveDeletedValues looks up every valuesByList key in these criteria and writes
				// to that row, so each key needs a row here.
				criteria = BuildSearchCriteria(columnDefinitions, recordModel, tableMetadata, listIds, columnNames, this, listName, isCustomTable);
				RemoveDeletedValues(criteria, valuesByList, columnNames, isCustomTable);
				// Current records are collected only when at least one criteria row exists.
				if (criteria.u() > 0)
				{
					records = CollectRecords(criteria);
				}
				// The customValueList name set for custom GetList tables is not passed on as a
				// list filter.
				string listNameFilter = !listName.Equals("customValueList") ? listName : "";
				BuildRecordList(columnDefinitions, recordModel, records, namespaceUri, isCustomTable ? StringUtil.yh(tableMetadata.go("other:internalid"), "") : "", listNameFilter, request, tableMetadata.J(), this, StringUtil.Ot(listName), statementId, bulkIndex, useAsync, !(Query.M().e() == null), rows.Length);
			}
			// Affected rows are reported only when the delete came from the query criteria rather
			// than a bulk statement.
			if (Query.M().e() == null)
			{
				WriteAffectedRows();
			}
		}

		/// <summary>
		/// Strips the values being deleted from each fetched list row, and sets the row's
		/// internalid to its key. Custom lists match values against the valueid column. Other lists
		/// treat each value as a slot position.
		/// </summary>
		private void RemoveDeletedValues(LookupTable<string, SearchRow> criteria, LookupTable<string, ItemList2<string>> valuesByList, ItemList2<string> columnNames, bool isCustomList)
		{
			ConnectionStringCursor keys = valuesByList.J();
			while (keys.Ea())
			{
				string listId = (string) keys.EL();
				ItemList2<string> values = valuesByList.w(listId);
				SearchRow row = criteria.w(listId);
				row.qB("internalid", listId);
				for (int i = 0; i < values.N(); i++)
				{
					string value = values.C(i);
					if (isCustomList)
					{
						// Only the first matching valueid slot is dropped per value. The scan
						// restarts for each value, so removals that shift later slots do not skip
						// matches.
						for (int j = 0; j < row.FD("valueid"); j++)
						{
							if (!value.Equals(row.qX("valueid", j)))
							{
								continue;
							}
							if (row.PS())
							{
								RemoveValueAt(row, "valueid", j);
								RemoveValueAt(row, "value", j);
								RemoveValueAt(row, "isinactive", j);
								RemoveValueAt(row, "abbreviation", j);
							}
							else
							{
								// Companion columns too short to have slot j are left alone, so
								// nulling never indexes past their end.
								row.DW("valueid", null, j);
								if (row.FD("value") > j)
								{
									row.DW("value", null, j);
								}
								if (row.FD("isInactive") > j)
								{
									row.DW("isInactive", null, j);
								}
								if (row.FD("abbreviation") > j)
								{
									row.DW("abbreviation", null, j);
								}
							}
							break;
						}
					}
					else
					{
						string[] names = row.Ph();
						// The value is a 1-based position, so value 3 clears slot 2 of each column
						// whose lower-cased name is in columnNames.
						int position = StringUtil.hF(value);
						for (int j = 0; j < names.Length; j++)
						{
							if (columnNames.Contains(names[j].ToLower()))
							{
								// The slot is nulled, not removed, so positions do not shift and
								// the 1-based position maps straight to its slot.
								row.DW(names[j], null, position - 1);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Finds the column's slot through the row's name dictionary and removes one element from
		/// its value collection. A single, non-collection value clears the whole column whatever
		/// the index.
		/// </summary>
		private void RemoveValueAt(SearchRow row, string column, int index)
		{
			ConnectionStringDictionary names = (ConnectionStringDictionary) row.Pn();
			ElementCollection values = (ElementCollection) row.PF();
			int position = (int) names.C(column);
			object entry = values.T(position);
			if (!(entry is ElementCollection))
			{
				row.qB(column, null);
			}
			else
			{
				((ElementCollection) entry).RemoveAt(index);
			}
		}

		private void WriteAffectedRows()
		{
			// The count row comes first, followed by one row per pending record.
			this.requestConfig.qY("@affectedrows", string.Concat(this.PendingRecords.N()));
			this.requestConfig.Pc();
			for (int i = 0; i < this.PendingRecords.N(); i++)
			{
				SearchRow record = this.PendingRecords.C(i);
				this.requestConfig.Pj().Fq(true);
				if (i == 0)
				{
					// Column names are set once from the first record; later records supply only
					// values, so all records are expected to share its layout.
					this.requestConfig.Pj().Fc(record.Pn());
				}
				this.requestConfig.Pj().Fg(record.PF());
				// Where the response carries a baseref internal id, it is echoed as internalid.
				if (!StringUtil.Ot(record.Fa("baseref_internalid")))
				{
					this.requestConfig.qY("internalid", record.Fa("baseref_internalid"));
				}
				this.requestConfig.Pc();
			}
		}

		/// <summary>
		/// Receives the rows from requests that get this handler as their result sink.
		/// </summary>
		public void AddRow(SearchRow row)
		{
			this.PendingRecords.Add(row);
		}
	}
}
