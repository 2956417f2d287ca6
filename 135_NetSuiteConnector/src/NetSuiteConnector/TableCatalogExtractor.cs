/*
 * Writes one catalog row per non-standard table. It returns at once when the request asks only for
 * tables of type TABLE. Tables come first from schema files ending in _internal.rsd, then from
 * SuiteQL pages of custom lists and custom record types. The tableNames map is shared by both
 * passes, so generated names stay unique across all rows.
 */
using System;
namespace NetSuiteConnector {
	internal class TableCatalogExtractor : NetSuiteRequest, IRecordHandler, IResultSink {
		private bool useScriptIds = true;
		public string EmptyValue() {
			string value = "";
			return value;
		}
		protected override void OnInitialize(ConfigSource context) {
		}
		public void ExtractTables(ConfigSource context) {
			Initialize(context);
			if (IsStandardTable(context.GetRow())) {
				return;
			}
			// Script ids are used as table names only when the mode is TablesAndColumns or
			// TablesOnly, or when internal names are off and LabelBypass is on. Mode "none" turns
			// internal names off.
			bool useInternalNames = Connection.GetBoolSetting(ProviderConstants2.UseInternalNamesForCustomizationsSetting, true);
			if (StringUtil.EqualsIgnoreCase(Connection.GetStringProperty(ProviderConstants2.UseInternalNamesForCustomizationsSetting), "none")) {
				useInternalNames = false;
			}
			string mode = Connection.GetStringProperty(ProviderConstants2.UseInternalNamesForCustomizationsSetting);
			if ((useInternalNames || !Connection.GetBoolSetting("LabelBypass", false)) && !StringUtil.EqualsIgnoreCase("TablesAndColumns", mode) && !StringUtil.EqualsIgnoreCase("TablesOnly", mode)) {
				useScriptIds = false;
			}
			// This is a comma-separated list of column names. With hidesynctables on, a file is
			// listed only if it has one of these columns.
			string[] listedColumns = StringUtil.Split(StringUtil.Normalize(ProviderBootstrap.Properties.GetString(ConnectionFeature.SyncTableColumns, "")), ",");
			TableListQuery tableList = new TableListQuery(Connection, null);
			try {
				ItemList<SearchRow> files = tableList.ListFiles();
				bool has_listed_column = false;
				bool hide_sync_tables = Connection.GetBoolSetting("hidesynctables", false);
				using (StringEnumerator<SearchRow> fileEnumerator = files.Enumerate()) {
					while (fileEnumerator.MoveNext()) {
						SearchRow file = fileEnumerator.Current;
						string filename = file.GetValue("rsb:filename").ToLower();
						if (filename.EndsWith("_internal.rsd")) {
							if (hide_sync_tables) {
								ItemList<SearchRow> cols = tableList.ParseColumns(tableList.ReadFile(filename));
								using (StringEnumerator<SearchRow> enumerator = cols.Enumerate()) {
									while (enumerator.MoveNext()) {
										SearchRow column = enumerator.Current;
										if (!StringUtil.IsNullOrEmptyText(column.GetValue("info:name")) && StringUtil.Contains(listedColumns, column.GetValue("info:name").ToLower())) {
											has_listed_column = true;
											break;
										}
									}
								}
							}
							// The table name is the first non-empty info:name. Otherwise it is the
							// file name without its 13-character "_internal.rsd" suffix, so
							// "orders_internal.rsd" gives "orders".
							ItemList<SearchRow> cols2 = tableList.ParseColumns(tableList.ReadFile(filename));
							string tableName = null;
							using (StringEnumerator<SearchRow> enumerator2 = cols2.Enumerate()) {
								while (enumerator2.MoveNext()) {
									SearchRow info = enumerator2.Current;
									if (!StringUtil.IsNullOrEmptyText(info.GetValue("info:name"))) {
										tableName = info.GetValue("info:name");
										break;
									}
								}
							}
							filename = TextSlicer.Substring(filename, 0, filename.Length - 13);
							tableName = ((tableName != null) ? tableName : filename);
							if (has_listed_column || !hide_sync_tables) {
								WriteTable(Connection, Context, false, tableName, "The " + tableName + " table.", null, null, tableNames);
								has_listed_column = false;
							}
						}
						// Every file name is recorded, so custom table names written later get
						// numeric suffixes on collision.
						tableNames.Put(filename, "");
					}
				}
			} catch (System.Exception) {
			}
			string query = "";
			// Custom lists are off by default, and custom record types are on by default.
			bool includeCustomLists = Connection.GetBoolSetting(ProviderConstants2.IncludeCustomListTablesSetting, false);
			if (includeCustomLists) {
				query = "{\"q\":" + StringUtil.QuoteJson("SELECT internalid, name, description, scriptid FROM customlist WHERE isinactive = 'F' ORDER BY name ASC") + "}";
				QueryCustomTables(context, query);
			}
			if (Connection.GetBoolSetting(ProviderConstants2.IncludeCustomRecordTablesSetting, true)) {
				query = "{\"q\":" + StringUtil.QuoteJson("SELECT internalid, name, description, scriptid FROM customrecordtype WHERE isinactive = 'F' ORDER BY name ASC") + "}";
				QueryCustomTables(context, query);
			}
		}
		private void QueryCustomTables(ConfigSource context, string query) {
			// The shared Record is configured once and reused for every page. Only its url changes
			// per page.
			QueryHelpers.ConfigureRequest(Record, Connection, query);
			int pageSize = Connection.GetIntSetting(ProviderConstants2.PageSizeSetting, 1000);
			// Page sizes outside 1..1000 become 1000.
			bool flag = pageSize > 0 && !(pageSize > 1000);
			if (!flag) {
				pageSize = 1000;
			}
			int offset = 0;
			bool hasMore = true;
			while (hasMore) {
				Record.SetValue("url", QueryHelpers.BuildSuiteQlUrl(Connection.GetStringProperty(ProviderConstants2.AccountIdSetting), pageSize, offset));
				QueryResponseReader reader = new QueryResponseReader();
				ExecuteSync(reader, context, Record, this);
				// Paging stops when a page is incomplete or empty. For example, 2300 rows at 1000
				// per page fetch offsets 0, 1000, 2000 and 3000, and the empty last page ends the
				// loop.
				flag = (reader.IsComplete() && reader.GetRowCount() > 0);
				if (flag) {
					offset += pageSize;
				} else {
					hasMore = false;
				}
			}
		}
		public static string ScriptIdKey = "other:scriptid";

		public static string InternalIdKey = "other:internalid";

		private LookupTable<string, string> tableNames = new LookupTable<string, string>();

		/// <summary>
		/// Only a request with exactly one tabletype value, equal to TABLE in any case, counts as
		/// standard.
		/// </summary>
		public static bool IsStandardTable(SearchRow row) {
			if (row.GetValueCount("tabletype") == 1 && StringUtil.EqualsIgnoreCase("TABLE", row.GetValue("tabletype"))) {
				return true;
			}
			return false;
		}
		public void WriteCatalogEntry(SearchRow row) {
			WriteTable(Connection, Context, useScriptIds, row.GetValue("name"), row.GetValue("description"), row.GetValue("scriptid"), row.GetValue("internalid"), tableNames);
		}
		/// <summary>
		/// All fields must be set before CommitRow, which ends the row. The name comes from the
		/// script id or a unique label. The script id key is written only when non-empty, and the
		/// internal id is always written.
		/// </summary>
		private static void WriteTable(Connection connection, ConfigSource output, bool useScriptId, string name, string description, string scriptId, string internalId, LookupTable<string, string> usedNames) {
			output.SetValue("BaseCatalogName", connection.GetCatalogName());
			output.SetValue("BaseSchemaName", connection.GetSchemaName());
			output.SetValue("SupportGetDeleted", "false");
			if (useScriptId) {
				output.SetValue("TableName", scriptId);
			} else {
				output.SetValue("TableName", QueryHelpers.UniqueName(usedNames, name));
			}
			if (!StringUtil.IsNullOrEmptyText(scriptId)) {
				output.SetValue(TableCatalogExtractor.ScriptIdKey, scriptId);
			}
			output.SetValue("TableType", "VIEW");
			output.SetValue("Description", description);
			output.SetValue(TableCatalogExtractor.InternalIdKey, internalId);
			output.CommitRow();
		}
	}
}
