/*
 * Keeps a static, per-provider registry of embedded script texts and column lists, built once in
 * the static constructor under an upper-cased provider key. G, or X for the fixed ApacheHBase key,
 * creates a Ua instance that points at one provider's entries. For a known provider these are the
 * registry's own objects, not copies. B, M and p then look up, test and list scripts by name.
 * Lookups ignore case because both provider keys and script names are stored in upper case and
 * every query is upper-cased before matching.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Security;


using fendavel;

namespace fendavel {
#pragma warning disable 1591
	/// <summary>
	/// Instances only view registry data; they add nothing to it themselves.
	/// </summary>
	internal class Ua {
		/// <summary>
		/// Maps an upper-cased provider key to that provider's script map. It is written only in
		/// the static constructor and read by G and S.
		/// </summary>
		private static kJB<string, kJB<string, string>> scriptsByProvider;
		/// <summary>
		/// Maps an upper-cased provider key to that provider's column list. The list is registered
		/// by InitializeColumnLists.
		/// </summary>
		private static kJB<string, List<string[]>> columnListsByProvider;
		/// <summary>
		/// Per-instance default. An instance that G creates for an unknown provider keeps this
		/// empty map, so B returns null for every name.
		/// </summary>
		private kJB<string, string> scripts = new kJB<string, string>();
		/// <summary>
		/// Per-instance default. An instance for an unknown provider keeps this empty list, so J
		/// returns an empty list rather than null.
		/// </summary>
		private List<string[]> columnLists = new UfJ<string[]>();
		
		/// <summary>
		/// Private, so instances come only from G or X.
		/// </summary>
		private Ua() {}
		
		/// <summary>
		/// Runs once, before Ua is first used. Both registry maps must be created before
		/// InitializeColumnLists runs, because it writes into the column map.
		/// </summary>
		static Ua() {
			Ua.scriptsByProvider = new kJB<string, kJB<string, string>>();
			Ua.columnListsByProvider = new kJB<string, List<string[]>>();
			Ua.InitializeColumnLists();
			// Each entry key is an upper-case script name ending in .RSD or .RSB. The upper case
			// is what lets B find an entry after upper-casing the caller's name.
			kJB<string, string> gp = new kJB<string, string>();
			Ua.scriptsByProvider.B("ApacheHBase".ToUpper(), gp);
			gp.B("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_connect\" description=\"This is a system table that allows you to test a connection.\"></rsb:info><rsb:call op=\"apachehbaseadoSysTables\" out=\"toout\" /></rsb:script>");
			gp.B("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_data\" description=\"This is a system table that provides data from Apache HBase. Normally you do not use this table directly. It is used when you access data from ApacheHBase tables.\"><input name=\"*\" desc=\"Input varies depending on the table.\" /><input name=\"TableName\" desc=\"The name of the table.\" /></rsb:info><rsb:script method=\"GET\"><rsb:push op=\"apachehbaseadoSelect\" out=\"toout\" /></rsb:script><rsb:script method=\"POST\"><rsb:set attr=\"Operation\" value=\"Insert\" /><rsb:push op=\"apachehbaseadoModify\" out=\"toout\" /></rsb:script><rsb:script method=\"MERGE\"><rsb:set attr=\"Operation\" value=\"Update\" /><rsb:push op=\"apachehbaseadoModify\" out=\"toout\" /></rsb:script><rsb:script method=\"UPSERT\"><rsb:set attr=\"Operation\" value=\"Upsert\" /><rsb:push op=\"apachehbaseadoModify\" out=\"toout\" /></rsb:script><rsb:script method=\"DELETE\"><rsb:push op=\"apachehbaseadoModify\" out=\"toout\" /></rsb:script></rsb:script>");
			gp.B("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\"><attr name=\"IndexName\" desc=\"The name of the index.\" /><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"CatalogName\" desc=\"The name of the catalog.\" /><attr name=\"SchemaName\" desc=\"The name of the schema.\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><attr name=\"IsUnique\" xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\" /><attr name=\"IsPrimary\" xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\" /><attr name=\"Type\" desc=\"The type of the column.\" /><attr name=\"SortOrder\" desc=\"The order used in the collation of the index.\" /><input name=\"TableName\" desc=\"The name of the table to list indexes for.\" /></rsb:info><rsb:push op=\"coreListIndexes\" /></rsb:script>");
			gp.B("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tablecolumns\" description=\"This is a system table that lists the metadata of the table columns.\"><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" /><attr name=\"SystemDataType\" desc=\"The data type of the column.\" /><attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" /><attr name=\"Description\" desc=\"The description of the column.\" /><input name=\"TableName\" desc=\"The name of the table to describe.\" /></rsb:info><rsb:call op=\"apachehbaseadoSysTableColumns\" out=\"toout\" ignoreprefix=\"ahb\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			gp.B("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tables\" description=\"Lists the tables for the specified project and dataset.\"><attr name=\"Id\" /><attr name=\"SchemaName\" /><attr name=\"CatalogName\" /><attr name=\"TableType#\" /><attr name=\"TableName\" desc=\"The name of the table.\" /></rsb:info><rsb:call op=\"apachehbaseadoSysTables\" out=\"toout\" ignoreprefix=\"ahb\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			gp.B("CREATETABLE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"CreateTable\" description=\"Creates the specified table in Apache HBase.\"><input name=\"TableName\" desc=\"The name of the table you wish to create. If the table already exists in Apache HBase, the existing schema will be replaced with the one specified by ColumnFamily.\" required='true' /><input name=\"ColumnFamily#\" desc='The name of the column family to add to the table. At least one is required.' required='true' /><output name=\"Success\" desc=\"Returns true if the operation is successful, else an exception is returned.\" /></rsb:info><rsb:set attr=\"Operation\" value=\"INSERT\" /><rsb:call op=\"apachehbaseadoModifyTable\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			gp.B("DELETETABLE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"DeleteTable\" description=\"Deletes the specified table from Apache HBase.\"><input name=\"TableName\" desc=\"The name of the table you wish to delete.\" /><output name=\"Success\" desc=\"Returns true if the operation is successful, else an exception is returned.\" /></rsb:info><rsb:call op=\"apachehbaseadoDeleteTable\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			gp.B("SCANTABLE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"ScanTable\" description=\"Scan the specified table in Apache HBase.\"><input name=\"TableName\" desc=\"The name of the table you wish to scan.\" required='true' /><input name=\"Parameter\" desc=\"The parameter of scan command.\" /><input name=\"rows@next\" desc=\"This is used to page through multiple pages of results and should not be set manually.\" /><output name=\"ROW\" desc=\"The value of row.\" /><output name=\"COLUMN+CELL\" desc=\"The value of column and cell.\" /></rsb:info><rsb:set attr=\"Operation\" value=\"Scan\" /><rsb:call op=\"apachehbaseadoScanTable\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			gp.B("UPDATETABLE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"UpdateTable\" description=\"Updates (adds or modifies the column family) the specified table in Apache HBase.\"><input name=\"TableName\" desc=\"The name of the table you wish to update. If the table does not exist, it will be created.\" required='true' /><input name=\"ColumnFamily#\" desc='The name of the column family to add or modify in the table. At least one is required.' required='true' /><output name=\"Success\" desc=\"Returns true if the operation is successful, else an exception is returned.\" /></rsb:info><rsb:set attr=\"Operation\" value=\"UPDATE\" /><rsb:call op=\"apachehbaseadoModifyTable\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			gp.B("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"{}\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
			gp.B("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"{}\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
			gp.B("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"{}\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
			gp.B("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
		}
		
		/// <summary>
		/// Returns null for a null or empty name and for any name that is not present. Otherwise it
		/// returns the stored script text.
		/// </summary>
		public string B(string b) {
			string b2 = null;
			if (!string.IsNullOrEmpty(b)) {
				// The invariant culture keeps the upper-casing independent of the current locale.
				// Example: "sys_tables.rsd" becomes "SYS_TABLES.RSD" and matches the stored key.
				string text = b.ToUpperInvariant();
				if (this.scripts.ContainsKey(text)) {
					b2 = this.scripts.w(text);
				}
			}
			return b2;
		}
		
		/// <summary>
		/// Returns the list itself, not a copy. For a known provider that is the shared static
		/// list, so a caller that changes it affects every instance for that provider.
		/// </summary>
		public List<string[]> J() {
			List<string[]> result = this.columnLists;
			return result;
		}
		
		/// <summary>
		/// True exactly when B finds a script, so a null, empty or unknown name gives false.
		/// </summary>
		public bool M(string b) {
			return this.B(b) != null;
		}
		
		/// <summary>
		/// Sizes the array from the script map before walking it. Each item the walk returns is
		/// cast to string and stored at the next index.
		/// </summary>
		public string[] p() {
			RhG iR = this.scripts.R();
			string[] array = new string[this.scripts.C()];
			int num = 0;
			// The index advances once per returned item. The walk must not yield more items than
			// the size taken above, or the write overruns the array.
			while (iR.KW()) {
				array[num++] = (string)iR.QZ();
			}
			return array;
		}
		
		/// <summary>
		/// Shortcut for the only provider registered by the static constructor.
		/// </summary>
		public static Ua X() {
			return Ua.G("ApacheHBase");
		}
		
		/// <summary>
		/// Unlike B, this upper-cases with the current culture, matching how the provider key was
		/// registered. It throws NullReferenceException for a null name, because ToUpper is called
		/// on it directly.
		/// </summary>
		public static bool S(string b) {
			return Ua.scriptsByProvider.ContainsKey(b.ToUpper());
		}
		
		/// <summary>
		/// Always returns a new instance. An unknown key is not treated as an error; the instance
		/// simply keeps its empty defaults. The name must not be null. Example: G("apachehbase")
		/// upper-cases the name to "APACHEHBASE" and picks up the registered scripts and column
		/// list.
		/// </summary>
		public static Ua G(string b) {
			string upper = b.ToUpper();
			Ua result = new Ua();
			if (Ua.scriptsByProvider.ContainsKey(upper)) {
				// Both assignments share the registry's objects with the instance instead of
				// copying them.
				result.scripts = Ua.scriptsByProvider.w(upper);
				result.columnLists = Ua.columnListsByProvider.w(upper);
			}
			return result;
		}
		
		/// <summary>
		/// Creates the provider's column list and registers it under the same upper-cased key that
		/// the script map uses. It then passes the list to AddColumnLists. As written,
		/// AddColumnLists adds nothing, so J returns an empty list for this provider.
		/// </summary>
		private static void InitializeColumnLists() {
			List<string[]> list = new UfJ<string[]>();
			Ua.columnListsByProvider.B("ApacheHBase".ToUpper(), list);
			Ua.AddColumnLists(list);
		}
		
		private static void AddColumnLists(List<string[]> b) {
		}
	}
#pragma warning restore 1591
}
