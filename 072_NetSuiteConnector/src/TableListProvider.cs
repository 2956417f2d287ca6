/*
 * Builds the list of tables a NetSuite connection exposes and passes each table's fields to the
 * session. LoadTables drives it by running a series of connector commands with RequestRecord as
 * input. Each command hands its records back through AddRecord into the shared QueryResults list,
 * so QueryResults is cleared before each command and read right after it. Standard tables are
 * added first, then custom record and custom list tables depending on connection settings. All of
 * them are merged into the sorted tables list by InsertSorted, which also makes names unique, and
 * WriteTables finally emits the entries, limited to the requested table name when one was given.
 */
namespace NetSuiteConnector {
	internal class TableListProvider : NetSuiteQueryProcessor, IConnectorCommand, IRecordResultHandler {
		/// <summary>
		/// Kept from LoadTables so AddCustomRecordTables and AddCustomListTables can reach the
		/// request; it is unset until LoadTables runs.
		/// </summary>
		private RequestContext context;
		/// <summary>
		/// The table name as requested, before any trailing characters are stripped; WriteTables
		/// and the custom filter compare against it ignoring case, and a value for which
		/// ValueHelper.sR holds lets every table through.
		/// </summary>
		private string tableName = "";
		/// <summary>
		/// Entries in ascending name order; every addition goes through InsertSorted.
		/// </summary>
		private ColumnList tables = new ColumnList();
		private ColumnMap recordTypes = new ColumnMap();

		/// <summary>
		/// Returns a fixed description of this command with a wildcard input and output inside an
		/// rsb:info element; it reads no state.
		/// </summary>
		public string BuildInfoXml() {
			XmlStringBuilder builder = new XmlStringBuilder();
			builder.Gu("<rsb:info                     desc='Lists the available tables in NetSuite.'>");
			builder.Gu("<input name='*'               desc='Inputs may vary for various operations.' />");
			builder.Gu("<output name='*'              desc='Entities may be returned with many values.' />");
			builder.Gu("</rsb:info>");
			string info = builder.ToString();
			return info;
		}

		/// <summary>
		/// Runs the whole listing for one request; the commands share RequestRecord and
		/// QueryResults, so each command's request keys are set and QueryResults is cleared just
		/// before it runs, and its results are read before the next command starts.
		/// </summary>
		public void LoadTables(RequestContext request) {
			context = request;
			Initialize(request);
			tableName = request.oS("tablename");
			string name = tableName;
			// Unless ValueHelper.sR or ValueHelper.sn holds for the whole name, characters are
			// removed from its end one at a time for as long as ValueHelper.sn holds for the last
			// one; tableName keeps the unstripped value for the comparison further down.
			if (!(ValueHelper.sR(name) || ValueHelper.sn(name)))
				while (ValueHelper.sn(StringHelper.s(name, name.Length - 1, name.Length)))
					name = StringHelper.s(name, 0, name.Length - 1);
			// The stripped name, not tableName, is what the native table list command receives,
			// together with the pushtableonly flag.
			RequestRecord.bu("pushtableonly", "true");
			RequestRecord.bu("tablename", name);
			base.QueryResults.Clear();
			((IRecordLoader) request).un(new NativeListCommand(), RequestRecord, this);
			// The standard table records are copied out of QueryResults here because the record
			// type query below clears it.
			SearchRecord[] standardTables = new SearchRecord[base.QueryResults.I()];
			base.QueryResults.CopyTo(standardTables);
			// A second native query with type GetAllRecordType fills QueryResults with the known
			// record types; type is emptied afterwards because the later commands reuse
			// RequestRecord.
			RequestRecord.bu("type", "GetAllRecordType");
			base.QueryResults.Clear();
			((IRecordLoader) request).un(new GetNativeListValues(), RequestRecord, this);
			RequestRecord.bu("type", "");
			// Each record type value goes into recordTypes paired with its lowercased form, which
			// GetRecordType looks up after lowercasing so table names match regardless of case.
			for (int i = 0; i < base.QueryResults.I(); i++) {
				SearchRecord record = (SearchRecord) base.QueryResults.P(i);
				recordTypes.Y(record.nQ("value").ToLower(), record.nQ("value"));
			}
			// Standard tables are inserted first, so a custom table whose name collides with one
			// of them is the one that gets a numeric suffix from InsertSorted.
			AddStandardTables(standardTables);
			// The custom lookups are skipped only when the stripped name fails the ValueHelper.sR
			// check, at least one standard table was kept, and stripping left the name unchanged;
			// otherwise they run, including whenever ValueHelper.sR holds for the name.
			if (!(!ValueHelper.sR(name) && tables.I() != 0 && name.Equals(tableName))) {
				ColumnMap schemaTypes = null;
				// Custom record tables are included unless the setting says otherwise, since the
				// default passed to ValueHelper.I is true; custom list tables further down default
				// to false.
				if (ValueHelper.I(ConnectionSettings.nQ("includeCustomRecordTables"), true)) {
					// The imported schema supplies the custom record search and search row
					// definitions; AddCustomRecordTables checks both for null and leaves the
					// matching join lists empty in that case.
					schemaTypes = new SchemaImporter(Session, ConnectionSettings.nQ("version"), ValueHelper.I(ConnectionSettings.nQ("usesandbox"), false)).GetPortUrl();
					ListConfigNode searchNode = (ListConfigNode) schemaTypes.e("setupCustom:CustomRecordSearch");
					ListConfigNode searchRowNode = (ListConfigNode) schemaTypes.e("setupCustom:CustomRecordSearchRow");
					// Asks for custom record types, excluding inactive ones; the results arrive
					// through AddRecord and are turned into tables by AddCustomRecordTables.
					RequestRecord.bu("customizationtype", "customRecordType");
					RequestRecord.bu("includeinactives", "false");
					base.QueryResults.Clear();
					Execute((IConnectorCommand) new GetCustomizationIdCommand(), request, RequestRecord, (IRecordResultHandler) this);
					AddCustomRecordTables(searchNode, searchRowNode);
					// Internal names are used only when the setting is present and reads as true;
					// otherwise the else branch below runs.
					bool useInternalNames = false;
					if (!ValueHelper.sR(ConnectionSettings.nQ("useInternalNamesForCustomizations"))) {
						useInternalNames = ValueHelper.I(ConnectionSettings.nQ("useInternalNamesForCustomizations"), false);
					}
					if (useInternalNames) {
						// The four request keys are cleared first, then one CustomizationRef group
						// is added per custom entry in table order, so the GetList results can be
						// matched back by position.
						RequestRecord.nl("basereftype");
						RequestRecord.nl("type");
						RequestRecord.nl("internalid");
						RequestRecord.nl("scriptid");
						for (int index = 0; index < tables.I(); index++) {
							TableEntry entry = (TableEntry) tables.P(index);
							if (entry.IsCustom) {
								RequestRecord.bu("basereftype#", "CustomizationRef");
								RequestRecord.bu("type#", "customRecordType");
								RequestRecord.bu("internalid#", entry.InternalId);
								RequestRecord.bu("scriptid#", "");
							}
						}
						// GetList runs only when RequestRecord.nF reports at least one internalid
						// entry, that is, when some custom entry contributed one.
						if (RequestRecord.nF("internalid") > 0) {
							base.QueryResults.Clear();
							Execute((IConnectorCommand) new GetListCommand(), request, RequestRecord, (IRecordResultHandler) this);
							// Results are paired with custom entries strictly in order: each
							// custom entry takes the first remaining result's scriptid for its
							// table name and script id, that result is then dropped, and the loop
							// stops once results run out, so later custom entries keep their
							// earlier names.
							for (int index = 0; index < tables.I() && base.QueryResults.I() > 0; index++) {
								TableEntry entry = (TableEntry) tables.P(index);
								if (entry.IsCustom) {
									entry.TableName = ValueHelper.sU(((SearchRecord) base.QueryResults.P(0)).nQ("scriptid"));
									entry.ScriptId = ((SearchRecord) base.QueryResults.P(0)).nQ("scriptid");
									base.QueryResults.g(0);
								}
							}
						}
					}
					else {
						// Without internal names, script ids are fetched only for a specific
						// requested table; otherwise custom entries keep the script ids from the
						// customization query.
						if (!ValueHelper.sR(tableName)) {
							RequestRecord.nl("basereftype");
							RequestRecord.nl("type");
							RequestRecord.nl("internalid");
							RequestRecord.nl("scriptid");
							for (int index = 0; index < tables.I(); index++) {
								TableEntry entry = (TableEntry) tables.P(index);
								// Entries whose name does not match the requested one, ignoring
								// case, are passed to tables.g and index steps back so the same
								// position is checked again; each matching entry, standard or
								// custom, adds a CustomizationRef group.
								if (!(ValueHelper.sR(tableName) || tableName.ToLower().Equals(entry.TableName.ToLower()))) {
									tables.g(index);
									index--;
								}
								else {
									RequestRecord.bu("basereftype#", "CustomizationRef");
									RequestRecord.bu("type#", "customRecordType");
									RequestRecord.bu("internalid#", entry.InternalId);
									RequestRecord.bu("scriptid#", "");
								}
							}
							if (RequestRecord.nF("internalid") > 0) {
								base.QueryResults.Clear();
								Execute((IConnectorCommand) new GetListCommand(), request, RequestRecord, (IRecordResultHandler) this);
								// This assumes that the only remaining table is the requested one
								// at position zero; with no result nothing is set.
								if (base.QueryResults.I() > 0) {
									SearchRecord record = (SearchRecord) base.QueryResults.P(0);
									TableEntry entry = (TableEntry) tables.P(0);
									entry.ScriptId = record.nQ("scriptid");
								}
							}
						}
					}
				}
				// Custom list tables are added only when this setting is present and true;
				// customizationtype is cleared before it is set again to customList.
				if (ValueHelper.I(ConnectionSettings.nQ("includeCustomListTables"), false)) {
					RequestRecord.nl("customizationtype");
					RequestRecord.bu("customizationtype", "customList");
					base.QueryResults.Clear();
					Execute((IConnectorCommand) new GetCustomizationIdCommand(), request, RequestRecord, (IRecordResultHandler) this);
					AddCustomListTables();
				}
			}
			// WriteTables runs even when the custom lookups were skipped, and applies the
			// tableName filter itself.
			WriteTables();
		}

		/// <summary>
		/// Result callback for each command run with this object as handler; it appends, which is
		/// why LoadTables clears QueryResults before each command.
		/// </summary>
		public void AddRecord(SearchRecord record) {
			base.QueryResults.Add(record);
		}

		public TableListProvider() {
		}

		/// <summary>
		/// Turns native table records into entries, skipping some names and any table for which no
		/// search can be found; kept entries go through InsertSorted.
		/// </summary>
		private void AddStandardTables(SearchRecord[] records) {
			for (int i = 0; i < records.Length; i++) {
				SearchRecord record = records[i];
				TableEntry entry = new TableEntry();
				entry.TableName = record.nQ("tablename");
				// CustomRecord, InventoryDetail and its underscore variants, and names ending in
				// _customFieldList are never listed as standard tables.
				if (!(entry.TableName.Equals("CustomRecord") || entry.TableName.Equals("InventoryDetail") || entry.TableName.StartsWith("InventoryDetail_") || entry.TableName.EndsWith("_customFieldList"))) {
					entry.SchemaFile = record.nQ("schemafile");
					entry.NamespaceUri = record.nQ("namespaceuri");
					// A listname marks a child table, which is hidden only when includechildtables
					// is set to a false value; with the setting absent IsHidden stays false.
					if (!ValueHelper.sR(record.nQ("listname"))) {
						entry.ListName = record.nQ("listname");
						if (!ValueHelper.sR(ConnectionSettings.nQ("includechildtables"))) {
							entry.IsHidden = !ValueHelper.I(ConnectionSettings.nQ("includechildtables"), false);
						}
					}
					entry.IsCustom = false;
					entry.SearchName = record.nQ("searchname");
					// A table without a searchname gets one from the predefined tables, matched on
					// the part of its name before the first underscore, so for Foo_bar the name
					// Foo is compared; the transaction arrays are tried first, then the item
					// arrays, each read at the index of the match.
					if (ValueHelper.sR(entry.SearchName)) {
						for (int index = 0; index < PredefinedSearchTables.A.Length; index++) {
							string baseName = record.nQ("tablename");
							if (baseName.IndexOf('_') > 0) {
								baseName = StringHelper.s(baseName, 0, baseName.IndexOf('_'));
							}
							if (PredefinedSearchTables.A[index].Equals(baseName)) {
								entry.SearchType = PredefinedSearchTables.E[index];
								entry.SearchName = "TransactionSearchAdvanced";
								break;
							}
						}
						if (ValueHelper.sR(entry.SearchName)) {
							for (int index = 0; index < PredefinedSearchTables.r.Length; index++) {
								string baseName = record.nQ("tablename");
								if (baseName.IndexOf('_') > 0) {
									baseName = StringHelper.s(baseName, 0, baseName.IndexOf('_'));
								}
								if (PredefinedSearchTables.r[index].Equals(baseName)) {
									entry.SearchType = PredefinedSearchTables.X[index];
									entry.SubType = PredefinedSearchTables.H[index];
									entry.CostingMethod = PredefinedSearchTables.w[index];
									entry.SearchName = "ItemSearchAdvanced";
									break;
								}
							}
						}
						// With no predefined match the table falls back to a GetAll search if
						// GetRecordType knows its record type; otherwise continue drops the table
						// entirely.
						if (entry.SearchType.Equals("")) {
							if (!ValueHelper.sR(GetRecordType(entry.TableName))) {
								entry.SearchType = GetRecordType(entry.TableName);
								entry.SearchName = "GetAll";
							}
							else {
								continue;
							}
						}
					}
					// Join column and criteria lists are copied as given, including for tables
					// whose searchname came from the record.
					entry.JoinColumnNames = record.nQ("joincolumnnames");
					entry.JoinColumnTypes = record.nQ("joincolumntypes");
					entry.JoinCriteriaNames = record.nQ("joincriterianames");
					entry.JoinCriteriaTypes = record.nQ("joincriteriatypes");
					InsertSorted(entry);
				}
			}
		}

		/// <summary>
		/// Uses the text after the first underscore when one appears past the first character, so
		/// Foo_Bar is looked up as bar; returns an empty string when recordTypes has no entry.
		/// </summary>
		private string GetRecordType(string name) {
			if (name.IndexOf('_') > 0) {
				name = StringHelper.L(name, name.IndexOf('_') + 1);
			}
			string recordType = "";
			if (recordTypes.ContainsKey(name.ToLower())) {
				recordType = (string) recordTypes.e(name.ToLower());
			}
			string result = recordType;
			return result;
		}

		/// <summary>
		/// Creates one entry per customization query result, giving all of them the same join
		/// column and criteria lists built from the schema's search row and search definitions.
		/// </summary>
		private void AddCustomRecordTables(ListConfigNode searchNode, ListConfigNode searchRowNode) {
			ILanguageService languageService = (ILanguageService) context.oc("language.service");
			bool useSimpleNames = false;
			// The setting picks which ValueHelper method turns the record name into a table name;
			// when it is absent or false, ValueHelper.sv is used.
			if (!ValueHelper.sR(ConnectionSettings.nQ("usesimpletablenames"))) {
				useSimpleNames = ValueHelper.I(ConnectionSettings.nQ("usesimpletablenames"), false);
			}
			string columnNames = "";
			string columnTypes = "";
			string criteriaNames = "";
			string criteriaTypes = "";
			// Fields qualified as basic are left out, and names and types are appended together so
			// the nth name matches the nth type; for fields a with key T1, basic, and b with key
			// T2 the result is a,b and T1,T2.
			if (searchRowNode != null) {
				for (int i = 0; i < searchRowNode.QueryMap.I(); i++) {
					ConfigNode field = (ConfigNode) searchRowNode.QueryMap.P(i);
					if (!field.Qualifier.Equals("basic")) {
						if (!ValueHelper.sR(columnNames)) {
							columnNames += ",";
							columnTypes += ",";
						}
						columnNames += field.Qualifier;
						columnTypes += field.Key;
					}
				}
			}
			// Criteria lists are built the same way from the search definition.
			if (searchNode != null) {
				for (int i = 0; i < searchNode.QueryMap.I(); i++) {
					ConfigNode field = (ConfigNode) searchNode.QueryMap.P(i);
					if (!field.Qualifier.Equals("basic")) {
						if (!ValueHelper.sR(criteriaNames)) {
							criteriaNames += ",";
							criteriaTypes += ",";
						}
						criteriaNames += field.Qualifier;
						criteriaTypes += field.Key;
					}
				}
			}
			for (int i = 0; i < base.QueryResults.I(); i++) {
				SearchRecord record = (SearchRecord) base.QueryResults.P(i);
				TableEntry entry = new TableEntry();
				if (useSimpleNames) {
					entry.TableName = ValueHelper.sY(record.nQ("name"));
				}
				else {
					entry.TableName = ValueHelper.sv(record.nQ("name"));
				}
				entry.InternalId = record.nQ("customizationref_internalid");
				entry.ScriptId = record.nQ("customizationref_scriptid");
				entry.IsCustom = true;
				entry.SearchName = "CustomRecordSearchAdvanced";
				// The namespace embeds the configured version setting, so it follows that setting.
				entry.NamespaceUri = string.Format("urn:customization_{0}.setup.webservices.netsuite.com", ConnectionSettings.nQ("version"));
				entry.SearchName = "CustomRecordSearchAdvanced";
				entry.JoinColumnNames = columnNames;
				entry.JoinColumnTypes = columnTypes;
				entry.JoinCriteriaNames = criteriaNames;
				entry.JoinCriteriaTypes = criteriaTypes;
				InsertSorted(entry);
			}
		}

		/// <summary>
		/// Works like AddCustomRecordTables but for custom lists: entries get no script id and no
		/// join lists and are read with GetList.
		/// </summary>
		private void AddCustomListTables() {
			ILanguageService languageService = (ILanguageService) context.oc("language.service");
			bool useSimpleNames = false;
			if (!ValueHelper.sR(ConnectionSettings.nQ("usesimpletablenames"))) {
				useSimpleNames = ValueHelper.I(ConnectionSettings.nQ("usesimpletablenames"), false);
			}
			for (int i = 0; i < base.QueryResults.I(); i++) {
				SearchRecord record = (SearchRecord) base.QueryResults.P(i);
				TableEntry entry = new TableEntry();
				if (useSimpleNames) {
					entry.TableName = ValueHelper.sY(record.nQ("name"));
				}
				else {
					entry.TableName = ValueHelper.sv(record.nQ("name"));
				}
				entry.InternalId = record.nQ("customizationref_internalid");
				entry.IsCustom = true;
				entry.NamespaceUri = string.Format("urn:customization_{0}.setup.webservices.netsuite.com", ConnectionSettings.nQ("version"));
				entry.SearchName = "GetList";
				InsertSorted(entry);
			}
		}

		/// <summary>
		/// Inserts before the first entry whose name compares greater, keeping tables ascending,
		/// and appends when there is none, including on an empty list.
		/// </summary>
		private void InsertSorted(TableEntry entry) {
			bool inserted = false;
			string baseName = entry.TableName;
			int suffix = 2;
			for (int i = 0; i < tables.I(); i++) {
				TableEntry existing = (TableEntry) tables.P(i);
				int comparison = existing.TableName.CompareTo(entry.TableName);
				if (comparison > 0) {
					tables.P(entry, i);
					inserted = true;
					break;
				}
				// On an equal name the entry is renamed to the original name plus the next suffix
				// and i steps back, so the same entry is compared again; with Account and Account2
				// present, a new Account becomes Account2, then Account3, and is appended after
				// them.
				if (comparison == 0) {
					entry.TableName = string.Concat(baseName, suffix++);
					i--;
				}
			}
			if (!inserted) {
				tables.Add(entry);
			}
		}

		/// <summary>
		/// Passes each entry's fields to Session.MM under lowercase keys and calls Session.oM once
		/// per entry: for every entry when ValueHelper.sR holds for tableName, otherwise only for
		/// names equal to it ignoring case.
		/// </summary>
		private void WriteTables() {
			for (int i = 0; i < tables.I(); i++) {
				TableEntry entry = (TableEntry) tables.P(i);
				if (ValueHelper.sR(tableName) || tableName.ToLower().Equals(entry.TableName.ToLower())) {
					Session.MM("tablename", entry.TableName);
					Session.MM("internalid", entry.InternalId);
					Session.MM("scriptid", entry.ScriptId);
					// Booleans are written through string.Concat, giving True or False.
					Session.MM("iscustomtable", string.Concat(entry.IsCustom));
					Session.MM("schemafile", entry.SchemaFile);
					Session.MM("namespaceuri", entry.NamespaceUri);
					Session.MM("searchtype", entry.SearchType);
					Session.MM("searchname", entry.SearchName);
					Session.MM("listname", entry.ListName);
					Session.MM("subtype", entry.SubType);
					Session.MM("costingmethod", entry.CostingMethod);
					Session.MM("ishidden", string.Concat(entry.IsHidden));
					// Null join lists are written as empty strings.
					Session.MM("joincolumnnames", entry.JoinColumnNames != null ? entry.JoinColumnNames : "");
					Session.MM("joincolumntypes", entry.JoinColumnTypes != null ? entry.JoinColumnTypes : "");
					Session.MM("joincriterianames", entry.JoinCriteriaNames != null ? entry.JoinCriteriaNames : "");
					Session.MM("joincriteriatypes", entry.JoinCriteriaTypes != null ? entry.JoinCriteriaTypes : "");
					Session.oM();
				}
			}
		}
	}
}
