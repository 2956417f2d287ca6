/*
 * Holds built-in script texts and row lists for each provider, keyed by uppercased provider name,
 * in two static maps that the static constructor fills once. A catalog instance is made only
 * through CreateFor (or ForExcelServices), which points the instance at the provider's shared
 * collections. Callers then look scripts up by case-insensitive name, test whether a script
 * exists, or list every script name. A provider with no registration gets a catalog whose script
 * map and row list are its own empty ones from the field initializers.
 */
using System;
using System.Collections.Concurrent;

namespace DataProviderCore
{
	internal class ScriptCatalog
	{
        /// <summary>
        /// Replaced by the provider's shared list in CreateFor when the provider is registered;
        /// otherwise stays a fresh empty list owned by this instance.
        /// </summary>
        private System.Collections.Generic.List<string[]> rows = new ItemList<string[]>();
        private ContextVariableMap<string, string> scripts = new ContextVariableMap<string, string>();

        /// <summary>
        /// Private, so every instance comes from CreateFor and starts with the empty defaults
        /// above.
        /// </summary>
        private ScriptCatalog() { }

		/// <summary>
		/// Static field initializers run before the static constructor, so both provider maps exist
		/// by the time it registers entries.
		/// </summary>
		private static ContextVariableMap<string, ContextVariableMap<string, string>> scriptsByProvider = new ContextVariableMap<string, ContextVariableMap<string, string>>();

        private static ContextVariableMap<string, System.Collections.Generic.List<string[]>> rowsByProvider = new ContextVariableMap<string, System.Collections.Generic.List<string[]>>();

        /// <summary>
        /// Rows are registered before scripts; both use "ExcelServices".ToUpper(), so CreateFor and
        /// IsRegistered find them under "EXCELSERVICES".
        /// </summary>
        static ScriptCatalog()
        {
            InitializeRows();
            ContextVariableMap<string, string> nxy = new ContextVariableMap<string, string>();
            // The map is registered before it is filled; because the same reference is stored, the
            // entries added below are visible through scriptsByProvider.
            scriptsByProvider.D("ExcelServices".ToUpper(), nxy);
            // Script keys are stored already uppercased, which FindScript relies on when it
            // uppercases the requested name.
            nxy.D("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\"></rsb:info><rsb:call op=\"excelservicesadoListTables\" /></rsb:script>");
            nxy.D("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified OData service. Normally you do not use this table directly. It is used when you access data from custom lists.\"><input name=\"*\" desc=\"Input varies depending on the table.\" /></rsb:info><rsb:script method=\"GET\"><rsb:push op=\"excelservicesadoQuery\" /></rsb:script><rsb:script method=\"MERGE\"><rsb:throw code=500 desc=\"UPDATE has not been implemented yet!\" /></rsb:script><rsb:script method=\"POST\"><rsb:throw code=500 desc=\"ADD has not been implemented yet!\" /></rsb:script><rsb:script method=\"DELETE\"><rsb:throw code=500 desc=\"DELETE has not been implemented yet!\" /></rsb:script></rsb:script>");
            nxy.D("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\"><attr name=\"IndexName\" desc=\"The name of the index.\" /><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"CatalogName\" desc=\"The name of the catalog.\" /><attr name=\"SchemaName\" desc=\"The name of the schema.\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><attr name=\"IsUnique\" xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\" /><attr name=\"IsPrimary\" xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\" /><attr name=\"Type\" desc=\"The type of the column.\" /><attr name=\"SortOrder\" desc=\"The order used in the collation of the index.\" /><input name=\"TableName\" desc=\"The name of the table to list indexes for.\" /></rsb:info><rsb:push op=\"coreListIndexes\" /></rsb:script>");
            nxy.D("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tablecolumns\" description=\"This scripts lists the table columns.\"><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" /><attr name=\"SystemDataType\" desc=\"The data type of the column.\" /><attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" /><attr name=\"Description\" desc=\"The description of the column.\" /><input name=\"TableName\" desc=\"The name of the table to describe.\" /></rsb:info><rsb:push op=\"excelservicesadoListColumns\" /></rsb:script>");
            nxy.D("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tables\" description=\"This is a system table which provides a listing of views.\"><attr name=\"Id\" /><attr name=\"SchemaName\" /><attr name=\"CatalogName\" /><attr name=\"TableType#\" /><attr name=\"TableName\" desc=\"The name of the table.\" /></rsb:info><rsb:push op=\"excelservicesadoListTables\" /></rsb:script>");
            nxy.D("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
            nxy.D("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
            nxy.D("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
            nxy.D("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
        }

        /// <summary>
        /// Returns null for a null or empty name or for an unknown name; for example
        /// "sys_tables.rsd" becomes "SYS_TABLES.RSD" and finds the stored text.
        /// </summary>
        public string FindScript(string str)
        {
            string result = null;
            if (!string.IsNullOrEmpty(str))
            {
                string key = str.ToUpperInvariant();
                if (this.scripts.ContainsKey(key))
                {
                    result = this.scripts.D(key);
                }
            }
            return result;
        }

		/// <summary>
		/// Returns the stored list itself, not a copy, so for a registered provider every catalog
		/// instance sees the same list.
		/// </summary>
		public System.Collections.Generic.List<string[]> GetRows()
		{
            return this.rows;
		}

		/// <summary>
		/// True only when FindScript yields a non-null text, so it shares the same case-insensitive
		/// rules and the same empty-name handling.
		/// </summary>
		public bool HasScript(string str)
		{
			return this.FindScript(str) != null;
		}

		public string[] GetScriptNames()
		{
            var keys = this.scripts.r();
            // The array length comes from X() and must match the number of keys the loop yields,
            // or the index would run past the end.
            string[] names = new string[this.scripts.X()];
            int index = 0;
            while (keys.QG())
            {
                names[index++] = (string)keys.dZ();
            }
            return names;
		}

		public static ScriptCatalog ForExcelServices()
		{
			return ScriptCatalog.CreateFor("ExcelServices");
		}

		public static bool IsRegistered(string str)
		{
			// Uppercases with the current culture, as the static constructor does when
			// registering; a null name throws NullReferenceException here.
			string key = str.ToUpper();
			return ScriptCatalog.scriptsByProvider.ContainsKey(key);
		}

		/// <summary>
		/// For example CreateFor("excelservices") uppercases to "EXCELSERVICES", finds it, and
		/// assigns the shared script map and row list to the new instance. Any other name returns a
		/// catalog with empty collections rather than null.
		/// </summary>
		public static ScriptCatalog CreateFor(string str)
		{
			string key = str.ToUpper();
			ScriptCatalog dw = new ScriptCatalog();
			if (ScriptCatalog.scriptsByProvider.ContainsKey(key))
			{
                dw.scripts = ScriptCatalog.scriptsByProvider.D(key);
                // Assumes every provider in scriptsByProvider also has an entry in rowsByProvider,
                // which the static constructor ensures for its one provider.
                dw.rows = ScriptCatalog.rowsByProvider.D(key);
			}
			return dw;
		}

		private static void InitializeRows()
		{
            System.Collections.Generic.List<string[]> list = new ItemList<string[]>();
			// The list is registered by reference before AddRows runs, so whatever AddRows puts
			// into it is what CreateFor later hands out.
			ScriptCatalog.rowsByProvider.D("ExcelServices".ToUpper(), list);
            ScriptCatalog.AddRows(list);
		}

		private static void AddRows(System.Collections.Generic.List<string[]> list)
		{
		}
	}
}
