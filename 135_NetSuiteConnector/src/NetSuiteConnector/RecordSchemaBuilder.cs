/*
 * Builds the table list for schema discovery. It gathers the standard tables, then record-type and
 * deleted-record-type names, and optionally custom record and custom list tables. AddTable keeps
 * the tables sorted with unique names, and WriteTables emits one entry per table. BuildSchema
 * drives every step and passes this object to each request. AddRecord appends rows to
 * PendingRecords, so PendingRecords is cleared before each request and read after it. recordTypes
 * and deletedRecordTypes must be filled before MergeTables, which reads both.
 */
using System;
using System.Collections.Generic;

namespace NetSuiteConnector
{
	internal class RecordSchemaBuilder : NetSuiteRequest, IRecordHandler, IResultSink
	{
		/// <summary>
		/// Compared case-insensitively with each table name when filtering and writing.
		/// </summary>
		private string requestedTable = ""; // table name
		/// <summary>
		/// Kept in ascending LookupKey order by AddTable.
		/// </summary>
		private ItemList2<TableSearch> tables = new ItemList2<TableSearch>(); // tables
		/// <summary>
		/// Keyed by lowercased record type name and read by InferSearchType.
		/// </summary>
		private LookupTable<string, string> recordTypes = new LookupTable<string, string>();
		/// <summary>
		/// Keyed the same way. A key found here sets SupportsGetDeleted in MergeTables.
		/// </summary>
		private LookupTable<string, string> deletedRecordTypes = new LookupTable<string, string>();
		private string catalogName = null;
		private string schemaName = null;
		private bool useInternalNames = false;

		public virtual string GetEmptyText()
		{
			string text = "";
			return text;
		}

		public virtual void BuildSchema(ConfigSource config)
		{
			// Nothing is produced when the us check on the config fails.
			if (!TypeMapper.us(config))
			{
				return;
			}
			Initialize(config);
			catalogName = Connection.az();
			schemaName = Connection.DY();
			this.useInternalNames = Connection.Wz(ProviderConstants2.UseInternalNamesForCustomizationsSetting, false);

			requestedTable = config.nn("tablename");
			string name = requestedTable;
			// Characters are removed from the end while hi holds on the last one. The result, not
			// requestedTable, goes into the request, and the later comparison of the two shows
			// whether anything was removed.
			if (!StringUtil.Ot(name) && !StringUtil.hi(name))
			{
				while (StringUtil.hi(TextSlicer.l(name, name.Length - 1, name.Length)))
				{
					name = TextSlicer.l(name, 0, name.Length - 1);
				}
			}
			Record.qB("pushtableonly", "true");
			Record.qB("tablename", name);
			// The standard-table rows are copied out before PendingRecords is reused for the
			// record-type requests.
			PendingRecords.Clear();
			((SearchContext)config).aB(new TableRecordProcessor(), Record, this);
			SearchRow[] records = new SearchRow[PendingRecords.N()];
			PendingRecords.CopyTo(records);
			// The same RecordTypeMapper request runs twice with different "type" values. "type" is
			// reset after each run so it does not reach later requests.
			Record.qB("type", "GetAllRecordType");
			PendingRecords.Clear();
			((SearchContext)config).aB(new RecordTypeMapper(), Record, this);
			Record.qB("type", "");
			for (int i = 0; i < PendingRecords.N(); i++)
			{
				SearchRow row = PendingRecords.C(i);
				// Each row's value is passed to J under its lowercased form, so later ContainsKey
				// lookups ignore case.
				recordTypes.J(row.Fa("value").ToLower(), row.Fa("value"));
			}
			Record.qB("type", "DeletedRecordType");
			PendingRecords.Clear();
			((SearchContext)config).aB(new RecordTypeMapper(), Record, this);
			Record.qB("type", "");
			for (int i = 0; i < PendingRecords.N(); i++)
			{
				SearchRow row = PendingRecords.C(i);
				deletedRecordTypes.J(row.Fa("value").ToLower(), row.Fa("value"));
			}

			// Both type tables are filled by now, which MergeTables requires.
			MergeTables(records);
			// Custom records are looked up unless a table was named, at least one standard table
			// was found, and no characters were trimmed from the name.
			if (!(!StringUtil.Ot(name) && tables.N() != 0 && name.Equals(requestedTable)))
			{
				if (Connection.Wz(ProviderConstants2.IncludeCustomRecordTablesSetting, true))
				{
					BranchNode searchNode = null;
					// The search node is either the found node itself or its child. The row node
					// is cast directly.
					QueryNode node = FindTableByPath("CustomRecordSearch", GetNsVersionFromConnection(Connection), false);
					if (node is BranchNode)
						searchNode = (BranchNode)node;
					else
						searchNode = (BranchNode)node.Child;
					BranchNode rowNode = (BranchNode)FindTableByPath("CustomRecordSearchRow", GetNsVersionFromConnection(Connection), false);
					Record.qB("customizationtype", "customRecordType");
					Record.qB("includeinactives", "false");
					PendingRecords.Clear();
					// Requests the custom record types, with includeinactives false, into
					// PendingRecords for AddCustomRecordTables.
					ExecuteSync(new GetCustomizationBasicInfoRequest(), config, Record, this);
					bool renamed;
					renamed = AddCustomRecordTables(searchNode, rowNode, useInternalNames);
					// This runs when internal names are wanted but no returned row had a script
					// id. The ids are then requested with GetListRequest, using one "#" entry
					// group per custom table.
					if (useInternalNames && !renamed)
					{
						Record.Fj("basereftype");
						Record.Fj("type");
						Record.Fj("internalid");
						Record.Fj("scriptid");
						for (int i = 0; i < tables.N(); i++)
						{
							TableSearch table = tables.C(i);
							if (table.IsCustomTable)
							{
								Record.qB("basereftype#", "CustomizationRef");
								Record.qB("type#", "customRecordType");
								Record.qB("internalid#", table.InternalId);
								Record.qB("scriptid#", "");
							}
						}

						if (Record.FD("internalid") > 0)
						{
							PendingRecords.Clear();
							ExecuteSync(new GetListRequest(), config, Record, this);
							// Rows are paired with custom tables by position. Each custom table
							// takes the first pending row's script id, then d(0) is called. The
							// loop ends when PendingRecords.N() reaches zero.
							for (int i = 0; (i < tables.N()) && (PendingRecords.N() > 0); i++)
							{
								TableSearch table = tables.C(i);
								if (table.IsCustomTable)
								{
									table.TableName = StringUtil.Og(PendingRecords.C(0).Fa("scriptid"));
									table.ScriptId = PendingRecords.C(0).Fa("scriptid");
									PendingRecords.d(0);
								}
							}
						}
					}
				}
				else
				{
					// With custom record tables excluded, a named table keeps only the tables
					// whose names match it case-insensitively. i is decremented after d(i) so the
					// same index is checked again.
					if (!StringUtil.Ot(requestedTable))
					{
						Record.Fj("basereftype");
						Record.Fj("type");
						Record.Fj("internalid");
						Record.Fj("scriptid");
						for (int i = 0; i < tables.N(); i++)
						{
							TableSearch table = tables.C(i);
							if ((StringUtil.Ot(requestedTable) || requestedTable.ToLower().Equals(table.TableName.ToLower())))
							{
								Record.qB("basereftype#", "CustomizationRef");
								Record.qB("type#", "customRecordType");
								Record.qB("internalid#", table.InternalId);
								Record.qB("scriptid#", "");
							}
							else
							{
								tables.d(i);
								i--;
							}
						}
						if (Record.FD("internalid") > 0)
						{
							PendingRecords.Clear();
							ExecuteSync(new GetListRequest(), config, Record, this);
							if (PendingRecords.N() > 0)
							{
								SearchRow row = PendingRecords.C(0);
								// The first returned row's script id goes to the first remaining
								// table.
								TableSearch table = tables.C(0);
								table.ScriptId = row.Fa("scriptid");
							}
						}
					}
				}
			}

			// Custom lists are excluded unless the setting is on.
			if (Connection.Wz(ProviderConstants2.IncludeCustomListTablesSetting, false))
			{
				Record.Fj("customizationtype");
				Record.qB("customizationtype", "customList");
				PendingRecords.Clear();
				ExecuteSync(new GetCustomizationBasicInfoRequest(), config, Record, this);
				AddCustomListTables();
			}
			// Runs last, after every source has been merged.
			WriteTables();
		}

		/*
		Collect a returned record.
		*/
		public virtual void AddRecord(SearchRow row)
		{
			// Appends without any check. Callers clear PendingRecords before each request.
			PendingRecords.Add(row);
		}

		/*
			Add the returned tables, inferring the search type from the table name.
		*/
		private void MergeTables(SearchRow[] rows)
		{
			for (int i = 0; i < rows.Length; i++)
			{
				SearchRow row = rows[i];
				TableSearch table = new TableSearch();
				table.TableName = row.Fa("tablename");
				// Custom record, inventory detail and custom field list tables from the standard
				// list are dropped. Custom records come from the customization request instead.
				if (table.TableName.Equals("CustomRecord") || table.TableName.StartsWith("CustomRecord_") || table.TableName.Equals("InventoryDetail") || table.TableName.StartsWith("InventoryDetail_") || table.TableName.EndsWith("_customFieldList"))
				{
					continue;
				}
				table.SchemaFile = row.Fa("schemafile");
				table.NamespaceUri = row.Fa("namespaceuri");
				// A listname marks a child table, which is hidden unless IncludeChildTablesSetting
				// is on.
				if (!StringUtil.Ot(row.Fa("listname")))
				{
					table.ListName = row.Fa("listname");
					table.IsHidden = !Connection.Wz(ProviderConstants2.IncludeChildTablesSetting, false);
				}

				table.IsCustomTable = false;
				table.SearchName = row.Fa("searchname");

				// Without a search name, the name cut by l at its first underscore is matched
				// first against RecordTypeNames, then against ItemTypeNames. The same index in the
				// parallel arrays gives the search type, and for items also the subtype and
				// costing method.
				if (StringUtil.Ot(table.SearchName))
				{
					for (int j = 0; j < (ProviderConstants2.RecordTypeNames.Length); j++)
					{
						string name = row.Fa("tablename");
						if (name.IndexOf('_') > 0)
							name = TextSlicer.l(name, 0, name.IndexOf('_'));
						if (ProviderConstants2.RecordTypeNames[j].Equals(name))
						{
							table.SearchType = ProviderConstants2.RecordTypeFieldPrefixes[j];
							table.SearchName = "TransactionSearchAdvanced";
							break;
						}
					}

					if (StringUtil.Ot(table.SearchName))
					{
						for (int j = 0; j < (ProviderConstants2.ItemTypeNames.Length); j++)
						{
							string name = row.Fa("tablename");
							if (name.IndexOf('_') > 0)
								name = TextSlicer.l(name, 0, name.IndexOf('_'));
							if (ProviderConstants2.ItemTypeNames[j].Equals(name))
							{
								table.SearchType = ProviderConstants2.ItemFieldPrefixes[j];
								table.SubType = ProviderConstants2.ItemPurchaseSuffixes[j];
								table.CostingMethod = ProviderConstants2.ItemCostingSuffixes[j];
								table.SearchName = "ItemSearchAdvanced";
								break;
							}
						}
					}

					// A table matching neither list falls back to InferSearchType with the GetAll
					// search. A table with no match there is left out entirely.
					if (table.SearchType.Equals(""))
					{
						if (!StringUtil.Ot(InferSearchType(table.TableName)))
						{
							table.SearchType = InferSearchType(table.TableName);
							table.SearchName = "GetAll";
						}
						else
						{
							continue;
						}
					}
				}

				table.JoinColumnNames = row.Fa("joincolumnnames");
				table.JoinColumnTypes = row.Fa("joincolumntypes");
				table.JoinCriteriaNames = row.Fa("joincriterianames");
				table.JoinCriteriaTypes = row.Fa("joincriteriatypes");

				string tableName = table.TableName;
				// For a child table, l cuts the name where "_" + ListName starts. The lowercased
				// result is the key checked in deletedRecordTypes.
				if (!StringUtil.Ot(table.ListName) && tableName.IndexOf("_" + table.ListName) > -1)
					tableName = TextSlicer.l(tableName, 0, tableName.IndexOf("_" + table.ListName));
				table.SupportsGetDeleted = this.deletedRecordTypes.ContainsKey(tableName.ToLower());
				AddTable(table);
			}
		}

		/*
			Look up the record type of a table name.
		*/
		private string InferSearchType(string name)
		{
			// A name whose first underscore comes after its first character is passed to cD from
			// the position after that underscore. The lowercased result is looked up, and "" is
			// returned when recordTypes has no such key.
			if (name.IndexOf('_') > 0)
			{
				name = TextSlicer.cD(name, (name.IndexOf('_') + 1));
			}

			string searchType = "";
			if (recordTypes.ContainsKey(name.ToLower()))
				searchType = recordTypes.w(name.ToLower());
			return searchType;
		}

		/*
		Add custom record tables. Returns true if a table took its script id as name.
		*/
		private bool AddCustomRecordTables(BranchNode searchNode, BranchNode rowNode, bool useScriptIds)
		{
			bool useSimpleNames = Connection.Wz(ProviderConstants2.UseSimpleNamesSetting, false);
			string joinColumnNames = "", joinColumnTypes = "", joinCriteriaNames = "", joinCriteriaTypes = "";
			// Join names and types are built once and shared by every custom table: columns come
			// from the row node's non-"basic" arguments, criteria from the search node's.
			// Arguments with prefixes basic, a and b give the names "a,b", with their Catalog
			// values as the types.
			if (rowNode != null)
			{
				for (int i = 0; i < rowNode.Arguments.N(); i++)
				{
					QueryNode column = rowNode.Arguments.C(i);
					if (!column.Prefix.Equals("basic"))
					{
						if (!StringUtil.Ot(joinColumnNames))
						{
							joinColumnNames += ",";
							joinColumnTypes += ",";
						}
						joinColumnNames += column.Prefix;
						joinColumnTypes += column.Catalog;
					}
				}
			}
			if (searchNode != null)
			{
				for (int i = 0; i < searchNode.Arguments.N(); i++)
				{
					QueryNode column = searchNode.Arguments.C(i);
					if (!column.Prefix.Equals("basic"))
					{
						if (!StringUtil.Ot(joinCriteriaNames))
						{
							joinCriteriaNames += ",";
							joinCriteriaTypes += ",";
						}
						joinCriteriaNames += column.Prefix;
						joinCriteriaTypes += column.Catalog;
					}
				}
			}

			bool renamed = false;
			for (int i = 0; i < PendingRecords.N(); i++)
			{
				SearchRow row = PendingRecords.C(i);
				TableSearch table = new TableSearch();
				// The name comes from Ol or Oe, depending on UseSimpleNamesSetting. It is then
				// replaced by the script id when useScriptIds is set and the Ot check on the id
				// fails.
				if (useSimpleNames)
				{
					table.TableName = StringUtil.Ol(row.Fa("name"));
				}
				else
				{
					table.TableName = StringUtil.Oe(row.Fa("name"));
				}
				table.InternalId = row.Fa("customizationref_internalid");
				table.ScriptId = row.Fa("customizationref_scriptid");
				if ((useScriptIds && !StringUtil.Ot(table.ScriptId)))
				{
					table.TableName = table.ScriptId;
					renamed = true;
				}

				table.IsCustomTable = true;
				table.SearchName = "CustomRecordSearchAdvanced";
				table.NamespaceUri = string.Format("urn:customization_{0}.setup.webservices.netsuite.com", (object)Connection.DD(ProviderConstants2.VersionSetting));
				table.SearchName = "CustomRecordSearchAdvanced";
				table.JoinColumnNames = joinColumnNames;
				table.JoinColumnTypes = joinColumnTypes;
				table.JoinCriteriaNames = joinCriteriaNames;
				table.JoinCriteriaTypes = joinCriteriaTypes;
				// Custom record tables always report SupportsGetDeleted, unlike custom list
				// tables.
				table.SupportsGetDeleted = true;
				AddTable(table);
			}
			bool result = renamed;
			return result;
		}

		/*
			Add custom list tables.
			*/
		private void AddCustomListTables()
		{
			bool useSimpleNames = false;
			useSimpleNames = Connection.Wz(ProviderConstants2.UseSimpleNamesSetting, false);

			for (int i = 0; i < PendingRecords.N(); i++)
			{
				SearchRow row = PendingRecords.C(i);
				TableSearch table = new TableSearch();
				// With internal names, the script id is used as given; Ol or Oe naming applies
				// only otherwise. These tables get the GetList search and no join information.
				if (this.useInternalNames)
				{
					table.TableName = row.Fa("customizationref_scriptid");
				}
				else
				{
					if (useSimpleNames)
						table.TableName = StringUtil.Ol(row.Fa("name"));
					else
						table.TableName = StringUtil.Oe(row.Fa("name"));
				}

				table.InternalId = row.Fa("customizationref_internalid");
				table.IsCustomTable = true;
				table.NamespaceUri = string.Format("urn:customization_{0}.setup.webservices.netsuite.com", (object)Connection.DD(ProviderConstants2.VersionSetting));
				table.SearchName = "GetList";
				AddTable(table);
			}
		}

		/*
			Insert a table in sorted order, renaming tables that have the same name.
			*/
		private void AddTable(TableSearch table)
		{
			bool inserted = false;
			string name = table.TableName;
			table.LookupKey = name.ToLower();
			// On a key clash, the name gets the next suffix starting at 2, always added to the
			// original name, and the same index is compared again. Adding "Item" to item and item2
			// yields "Item3" with key item3.
			int suffix = 2;
			for (int i = 0; i < tables.N(); i++)
			{
				TableSearch other = tables.C(i);
				if (StringUtil.yW(other.LookupKey, table.LookupKey))
				{
					table.TableName = name + suffix;
					table.LookupKey = name.ToLower() + suffix;
					suffix++;
					i--;
				}
				else if ((other.LookupKey.CompareTo(table.LookupKey)) > 0)
				{
					// cL is called at the first position whose key sorts after the new one, and
					// the scan stops there.
					tables.cL(table, i);
					inserted = true;
					break;
				}
			}
			// A table whose key sorts after every existing key is appended.
			if (!inserted)
			{
				tables.Add(table);
			}
		}

		/*
		Return populated result set to Driver.
		*/
		private void WriteTables()
		{
			// Each table whose name matches requestedTable, or every table when the Ot check on
			// requestedTable holds, sends its values through qY and ends with Pc. Booleans are
			// written as "True" or "False", and null join strings as empty text.
			for (int i = 0; i < tables.N(); i++)
			{
				TableSearch table = tables.C(i);
				if (StringUtil.Ot(requestedTable) || requestedTable.ToLower().Equals(table.TableName.ToLower()))
				{
					Context.qY("BaseSchemaName", schemaName);
					Context.qY("BaseCatalogName", catalogName);
					Context.qY("TableType", "TABLE");
					Context.qY("tablename", table.TableName);
					Context.qY("other:internalid", table.InternalId);
					Context.qY("other:scriptid", table.ScriptId);
					Context.qY("other:iscustomtable", "" + table.IsCustomTable);
					Context.qY("other:schemafile", table.SchemaFile);
					Context.qY("other:namespaceuri", table.NamespaceUri);
					Context.qY("other:searchtype", table.SearchType);
					Context.qY("other:searchname", table.SearchName);
					Context.qY("other:listname", table.ListName);
					Context.qY("other:subtype", table.SubType);
					Context.qY("other:costingmethod", table.CostingMethod);
					Context.qY("ishidden", "" + table.IsHidden);
					Context.qY("other:joincolumnnames", table.JoinColumnNames ?? "");
					Context.qY("other:joincolumntypes", table.JoinColumnTypes ?? "");
					Context.qY("other:joincriterianames", table.JoinCriteriaNames ?? "");
					Context.qY("other:joincriteriatypes", table.JoinCriteriaTypes ?? "");
					Context.qY("supportgetdeleted", "" + table.SupportsGetDeleted);
					Context.Pc();
				}
			}
		}
	}
}
