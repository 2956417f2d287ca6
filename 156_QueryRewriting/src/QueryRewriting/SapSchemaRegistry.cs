/*
 * Holds built-in script text for one back-end system, looked up by file name, plus a list of view
 * description rows for the same system. A static constructor builds both shared maps once, before
 * any member of the class is first used. ForSystem and GetDefault hand out a fresh instance whose
 * files and rows come from those maps, or keep their empty defaults when the system is unknown.
 * Lookups uppercase both the system name and the file name, so callers may pass any casing.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace QueryRewriting
{
  internal class SapSchemaRegistry
  {
    /// <summary>
    /// Shared by all instances: an upper-case system name maps to that system's file-name-to-script
    /// map; filled once in the static constructor and read by ForSystem and ContainsSystem.
    /// </summary>
    private static PropertyDictionary<string, PropertyDictionary<string, string>> schemaFiles;
    /// <summary>
    /// Per-system view row lists; ForSystem reads this with the same key it just found in
    /// schemaFiles, so a system's rows must sit under that same upper-case key to be picked up.
    /// </summary>
    private static PropertyDictionary<string, List<string[]>> viewRows;
    /// <summary>
    /// Starts empty, so a registry built for an unknown system returns null from GetSchemaFile for
    /// every name.
    /// </summary>
    private PropertyDictionary<string, string> files = new PropertyDictionary<string, string>();
    /// <summary>
    /// Default row list for registries whose system is not found; ForSystem replaces it only for a
    /// known system.
    /// </summary>
    private List<string[]> rows = new ResultList<string[]>();

    /// <summary>
    /// Private, so instances come only from ForSystem, which GetDefault also goes through.
    /// </summary>
    private SapSchemaRegistry()
    {
    }

    /// <summary>
    /// Runs once before first use of the class. View rows are set up first; the row list does not
    /// depend on the scripts, so this order is not load-bearing. Every file name passed below is
    /// already upper case, which GetSchemaFile relies on because it uppercases the requested name
    /// before calling ContainsKey.
    /// </summary>
    static SapSchemaRegistry()
    {
      SapSchemaRegistry.schemaFiles = new PropertyDictionary<string, PropertyDictionary<string, string>>();
      SapSchemaRegistry.viewRows = new PropertyDictionary<string, List<string[]>>();
      SapSchemaRegistry.InitViewRows();
      PropertyDictionary<string, string> scripts = new PropertyDictionary<string, string>();
      SapSchemaRegistry.schemaFiles.W("SAPERP".ToUpperInvariant(), scripts);
      // Script for the function-listing view: its info element declares two read-only string
      // columns and a GET block that calls one operation; AddSearchFunctionsView repeats this info
      // element's attributes as a view row.
      scripts.W("SEARCHFUNCTIONS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SearchFunctions\" description=\"View listing all SAP remote-enabled function modules available in the connected SAP system, useful for discovery and integration.\" other:IsStandardTable=\"true\" other:SAPTableType=\"SAPTable\" other:SAPTableClass=\"TRANSP\" other:internaltablename=\"TFDIR\"><attr name=\"Name\" xs:type=\"string\" other:internalname=\"FUNCNAME\" other:datatype=\"CHAR\" other:IsStandardColumn=\"true\" description=\"Name of the SAP remote-enabled function module returned by the search.\" readonly='true' /><attr name=\"Group\" xs:type=\"string\" other:internalname=\"PNAME\" other:datatype=\"CHAR\" other:IsStandardColumn=\"true\" description=\"Function group that the SAP function belongs to, typically representing a logical module or area.\" readonly='true' /></rsb:info><rsb:script method='GET'><rsb:call op=\"sapadoRFCGetTable\"><rsb:push /></rsb:call></rsb:script></rsb:script>");
      // Input and output names are wildcards, so the script accepts any parameters; the operation
      // is named on the push element itself rather than inside a call element.
      scripts.W("SYS_CALL.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_call\" description=\"This is a system table which allows you call a stored procedure. Normally you do not use this table directly.\"><input name=* description=\"The query we want to execute.\" /><output name=* desc='The query result.' /></rsb:info><rsb:push op=\"sapadoExecuteFunction\" /></rsb:script>");
      // Takes no inputs: the set element fixes operationname before the call, so the operation
      // name comes from the script, not from the caller.
      scripts.W("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\"></rsb:info><rsb:set attr=\"operationname\" value=\"sapTestSapConnection\" /><rsb:call op=\"sapadoExecuteOperation\" /></rsb:script>");
      // Has two method-specific blocks, GET and GETDELETED, each pushing a different operation;
      // Table is its only required input.
      scripts.W("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Data\" description=\"This is a system table that provides data from the specified SAP table. You do not use this table directly.\"><input name=\"*\" desc=\"Input varies depending on the table.\" /><input name=\"Table\" desc=\"The name of the table.\" required=\"true\" /></rsb:info><rsb:script method=\"GET\"><rsb:push op=\"sapadoRetrieveData\" /></rsb:script><rsb:script method=\"GETDELETED\"><rsb:push op=\"sapadoGetDeleted\" /></rsb:script></rsb:script>");
      // Describes nine result columns, two of them boolean, with TableName as the filter input.
      scripts.W("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\"><attr name=\"IndexName\" desc=\"The name of the index.\" /><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"CatalogName\" desc=\"The name of the catalog.\" /><attr name=\"SchemaName\" desc=\"The name of the schema.\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><attr name=\"IsUnique\" xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\" /><attr name=\"IsPrimary\" xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\" /><attr name=\"Type\" desc=\"The type of the column.\" /><attr name=\"SortOrder\" desc=\"The order used in the collation of the index.\" /><input name=\"TableName\" desc=\"The name of the table to list indexes for.\" /></rsb:info><rsb:push op=\"coreListIndexes\" /></rsb:script>");
      // This entry and the next both take a procedureName input and push different listing
      // operations; only SYS_SPS.RSD also declares a wildcard output.
      scripts.W("SYS_SPPARAMS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_spparams\" description=\"This is a system table that lists the metadata of the procedure parameters.\"><input name=\"procedureName\" description=\"The name of the procedure to describe.\" /></rsb:info><rsb:push op=\"sapadoListProcedureParameters\" /></rsb:script>");
      scripts.W("SYS_SPS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_sps\" description=\"This lists the available procedures.\"><input name=\"procedureName\" description=\"The name of procedures\" /><output name=* desc='The parameter of procedures.' /></rsb:info><rsb:push op=\"sapadoListProcedures\" /></rsb:script>");
      // IsKey is the only boolean column, and results pass through a call element before being
      // pushed.
      scripts.W("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_TableColumns\" description=\"This is a system table that lists the metadata of the table columns.\"><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" /><attr name=\"SystemDataType\" desc=\"The data type of the column.\" /><attr name=\"Description\" desc=\"The description of the column.\" /><input name=\"TableName\" desc=\"The name of the table to describe.\" /></rsb:info><rsb:call op=\"sapadoListColumns\"><rsb:push /></rsb:call></rsb:script>");
      scripts.W("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tables\" description=\"This is a system table that provides a list of views.\"><attr name=\"TableName\" desc=\"The name of the table to filter.\" /><attr name=\"TableType#\" desc=\"\" /></rsb:info><rsb:script method=\"GET\"><rsb:push op=\"sapadoListViews\" /></rsb:script></rsb:script>");
      scripts.W("SYS_TRANSACTION.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_transaction\" description=\"This is a system table that enables you call a store procedure from the specified MySQL DB. Normally you do not use this table directly.\"><input name=\"Verb\" desc=\"Input varies depending on the table.\" /><input name=\"AutoCommit\" desc=\"Input varies depending on the table.\" /></rsb:info><rsb:push op=\"sapadoTransaction\" /></rsb:script>");
      // The set element fixes ConstraintType to cache before the call, so callers do not supply
      // it.
      scripts.W("CLEARCACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"ClearCache\" desc=\"Clears the JCoRepository cache to refresh metadata definitions for SAP functions and tables, ensuring the latest versions are used.\"></rsb:info><rsb:set attr=\"ConstraintType\" value=\"cache\" /><rsb:call op=\"sapadoClearCache\"><rsb:push /></rsb:call></rsb:script>");
      // Only Function is required; SchemaType is limited to StoredProcedure or View and defaults
      // to StoredProcedure, and ReturnTables defaults to an asterisk, which its description
      // defines as all tables.
      scripts.W("CREATEFUNCTIONSCHEMA.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"CreateFunctionSchema\" description=\"Generates an .rsd schema file based on the metadata of a specified SAP function module, enabling integration tools to map its structure.\"><input name=\"Function\" desc=\"Name of the SAP function module for which the schema will be generated.\" required=\"True\" /><input name=\"FunctionDescription\" desc=\"Optional user-provided description of the SAP function module being processed.\" /><input name=\"ReturnTables\" desc=\"Comma-separated list of SAP function tables to include in the schema. Use an asterisk (*) to return all available tables.\" default=\"*\" /><input name=\"SchemaType\" desc=\"Specifies the schema format to generate, such as a flat schema or one using nested structures.\" default=\"StoredProcedure\" values=\"StoredProcedure,View\" /><output name=\"Result\" desc=\"Indicates whether the schema generation process completed successfully.\" /><output name=\"SchemaFile\" desc=\"Path or name of the generated schema file representing the structure of the SAP function.\" /><output name=\"Columns\" desc=\"Total number of columns detected and included in the generated schema.\" /></rsb:info><rsb:call op=\"sapadoCreateFunctionSchema\"><rsb:push /></rsb:call></rsb:script>");
      // Query and UserGroup are required; Workspace is limited to Global or Local and defaults to
      // Global.
      scripts.W("CREATEQUERYSCHEMA.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"CreateQuerySchema\" description=\"Builds a schema file for a specified SAP query, allowing external tools to understand the input and output fields for data extraction.\"><input name=\"Query\" desc=\"The query for which to generate a schema. This must match the query defined in SAP Query (SQ01).\" required=\"True\" /><input name=\"UserGroup\" desc=\"The SAP user group that owns or has access to the specified query.\" required=\"True\" /><input name=\"Variant\" desc=\"The default variant to apply when executing the query. This can predefine field selections and filters.\" /><input name=\"QueryDescription\" desc=\"Optional description of the SAP query, used for documentation or display purposes.\" /><input name=\"Workspace\" desc=\"Optional workspace name for organizing or categorizing the generated schema.\" default=\"Global\" values=\"Global,Local\" /><input name=\"TableName\" desc=\"Name to assign to the resulting table or schema file. If not specified, the query name is used by default.\" /><output name=\"Result\" desc=\"Indicates whether the schema generation succeeded or failed.\" /><output name=\"SchemaFile\" desc=\"Path or filename of the generated schema file that represents the structure of the query results.\" /><output name=\"Columns\" desc=\"Total number of columns identified in the query and included in the generated schema.\" /></rsb:info><rsb:call op=\"sapadoCreateQuerySchema\"><rsb:push /></rsb:call></rsb:script>");
      // Presets _input.getop to the data-retrieval operation before the generic schema call, and
      // marks FileName as a path with other:ispath.
      scripts.W("CREATESCHEMA.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"CreateSchema\" desc=\"Creates a schema file for a specified SAP table or view, facilitating structured access to SAP data from external applications.\"><input name=\"TableName\" desc=\"Name of the SAP table or view to generate a schema for. This is used to retrieve metadata from the SAP system.\" required=\"True\" /><input name=\"FileName\" desc=\"Full path and filename for the generated schema file. For example: 'C:\\\\Users\\\\User\\\\Desktop\\\\SmartSheet\\\\sheet.rsd'.\" required=\"True\" other:ispath=\"true\" /><output name=\"Result\" desc=\"Indicates whether the schema creation process was successful or failed.\" /></rsb:info><rsb:set attr=\"_input.getop\" value=\"sapadoRetrieveData\" /><rsb:call op=\"coreCreateSchema\"><rsb:push /></rsb:call></rsb:script>");
      // Table is required; its outputs Result, SchemaFile and Columns match those of
      // CREATEFUNCTIONSCHEMA.RSB and CREATEQUERYSCHEMA.RSB.
      scripts.W("CREATETABLESCHEMA.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"CreateTableSchema\" description=\"Generates a schema file for a specific SAP table using RFC_READ_TABLE, enabling data retrieval from the SAP backend through remote function calls.\"><input name=\"Table\" desc=\"Name of the SAP table to generate a schema for. This is typically used with RFC_READ_TABLE to retrieve metadata and data.\" required=\"True\" /><input name=\"TableDescription\" desc=\"Optional user-defined description of the SAP table for documentation purposes.\" /><output name=\"Result\" desc=\"Indicates whether the schema generation was successful or encountered an error.\" /><output name=\"SchemaFile\" desc=\"Name or path of the generated schema file that represents the structure of the SAP table.\" /><output name=\"Columns\" desc=\"Number of columns identified in the specified SAP table and included in the schema.\" /></rsb:info><rsb:call op=\"sapadoCreateSchema\"><rsb:push /></rsb:call></rsb:script>");
      // Uses the same dispatch operation as SYS_CONNECT.RSD, but sets the operation name on _input
      // and passes _input to the call explicitly through the in attribute.
      scripts.W("LISTQUERIES.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"ListQueries\" description=\"Retrieves metadata about available SAP queries and their fields, helping users select the correct query structure for data extraction.\"><input name=\"UserGroup\" desc=\"SAP user group for which to list available queries. User groups control access to queries in SAP Query (SQ01).\" required=\"true\" /><input name=\"Query\" desc=\"Optional filter to return a specific query by name within the specified user group.\" required=\"true\" /><input name=\"Workspace\" desc=\"Optional name of the workspace used to organize the query metadata results.\" values=\"Global,Local\" default=\"Global\" /><output name=\"QueryName\" desc=\"Name of the SAP query returned in the result set.\" /><output name=\"UserGroup\" desc=\"SAP user group associated with the returned query.\" /><output name=\"Variant\" desc=\"Default variant configured for the query, used to prefill selection criteria and layout options.\" /></rsb:info><rsb:set attr=\"_input.operationname\" value=\"sapListQueries\" /><rsb:call op=\"sapadoExecuteOperation\" in=\"_input\"><rsb:push /></rsb:call></rsb:script>");
      // FileType and Mode each take one of two listed values and have defaults, so only IDocFile
      // must be supplied.
      scripts.W("PUSHIDOC.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"PushIDoc\" description=\"Sends IDoc or IDoc XML data to an SAP system using synchronous or asynchronous modes. Useful for B2B messaging, system integration, or transactional updates.\"><input name=\"IDocFile\" desc=\"Full file path to the IDoc or IDoc XML file to be sent to the SAP system.\" required=\"True\" /><input name=\"FileType\" desc=\"Format of the file being uploaded, such as 'IDoc' for standard format or 'XML' for structured XML content.\" default=\"IDoc\" values=\"XML,IDoc\" /><input name=\"Mode\" desc=\"Specifies how the IDoc should be sent. Options include synchronous (immediate response) or asynchronous (background processing).\" default=\"ASync\" values=\"Sync,ASync\" /><output name=\"Result\" desc=\"Indicates whether the IDoc was successfully transmitted to SAP. Returns 'Success' or 'Failure'.\" /><output name=\"Message\" desc=\"Descriptive message returned by SAP or the interface, especially useful for identifying errors if the transmission fails.\" /></rsb:info><rsb:call op=\"sapadoPushIDoc\"><rsb:push /></rsb:call></rsb:script>");
      // This entry and the next two set other:ishidden to true with an empty description; the two
      // license entries push the same install operation and differ only in their inputs.
      scripts.W("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
      scripts.W("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
      scripts.W("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
      // Declares one internal extension column and no script block, so it carries metadata only.
      scripts.W("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
    }

    /// <summary>
    /// Returns the script text for a file name in any casing, or null when the name is null, empty
    /// or absent; for example "sys_tables.rsd" becomes "SYS_TABLES.RSD", which the default registry
    /// holds.
    /// </summary>
    public string GetSchemaFile(string name)
    {
      string str1 = (string) null;
      if (!string.IsNullOrEmpty(name))
      {
        string key = name.ToUpperInvariant();
        // ContainsKey is checked first, so a missing name leaves str1 null instead of reaching
        // files.Y.
        if (this.files.ContainsKey((object) key))
          str1 = this.files.Y(key);
      }
      return str1;
    }

    /// <summary>
    /// Returns the field itself rather than a copy, so changes the caller makes to the list are
    /// seen through this registry.
    /// </summary>
    public List<string[]> GetViewRows()
    {
      return this.rows;
    }

    /// <summary>
    /// True exactly when GetSchemaFile finds text, so null or empty names give false.
    /// </summary>
    public bool HasSchemaFile(string name)
    {
      return this.GetSchemaFile(name) != null;
    }

    /// <summary>
    /// Fills an array sized by files.Y() with each item from the cursor returned by files.G(), in
    /// cursor order; index grows by one per item, so the cursor must yield no more items than that
    /// size, and each item must be a string or null or the cast throws.
    /// </summary>
    public string[] GetSchemaFileContents()
    {
      Cursor e = this.files.G();
      string[] strArray = new string[this.files.Y()];
      int index = 0;
      while (e.xi())
        strArray[index++] = (string) e.xC();
      return strArray;
    }

    /// <summary>
    /// Uses the same key the static constructor gives the scripts, so the ContainsKey check in
    /// ForSystem succeeds and the built-in files and rows are used.
    /// </summary>
    public static SapSchemaRegistry GetDefault()
    {
      return SapSchemaRegistry.ForSystem("SAPERP");
    }

    /// <summary>
    /// Uppercases before checking, so any casing of a registered name matches, for example
    /// "saperp"; a null system throws NullReferenceException from ToUpperInvariant.
    /// </summary>
    public static bool ContainsSystem(string system)
    {
      string key = system.ToUpperInvariant();
      return SapSchemaRegistry.schemaFiles.ContainsKey((object) key);
    }

    /// <summary>
    /// Returns a new instance on every call, even for unknown systems; only a system found in
    /// schemaFiles gets its files and view rows, both read with the same upper-case key. A null
    /// system throws NullReferenceException from ToUpperInvariant.
    /// </summary>
    public static SapSchemaRegistry ForSystem(string system)
    {
      string key = system.ToUpperInvariant();
      SapSchemaRegistry registry = new SapSchemaRegistry();
      if (SapSchemaRegistry.schemaFiles.ContainsKey((object) key))
      {
        registry.files = SapSchemaRegistry.schemaFiles.Y(key);
        registry.rows = SapSchemaRegistry.viewRows.Y(key);
      }
      return registry;
    }

    /// <summary>
    /// Creates the row list for the built-in system and fills it through AddSearchFunctionsView;
    /// the static constructor calls this before it builds the script map.
    /// </summary>
    private static void InitViewRows()
    {
      List<string[]> rows = new ResultList<string[]>();
      SapSchemaRegistry.viewRows.W(StringUtil2.Cq("SAPERP"), rows);
      SapSchemaRegistry.AddSearchFunctionsView(rows);
    }

    /// <summary>
    /// Appends one 19-slot row: slot 0 holds the marker "VIEW", then nine name/value pairs fill
    /// slots 1 to 18 (1 + 2 × 9 = 19). The first six pairs repeat the attributes of the info
    /// element in the SEARCHFUNCTIONS.RSD script; the last three mark the view as not insertable,
    /// updateable or deletable.
    /// </summary>
    private static void AddSearchFunctionsView(List<string[]> rows)
    {
      List<string[]> strArrayList = rows;
      string[] strArray = new string[19];
      strArray[0] = "VIEW";
      strArray[1] = "title";
      strArray[2] = "SearchFunctions";
      strArray[3] = "description";
      strArray[4] = "View listing all SAP remote-enabled function modules available in the connected SAP system, useful for discovery and integration.";
      strArray[5] = "other:IsStandardTable";
      strArray[6] = "true";
      strArray[7] = "other:SAPTableType";
      strArray[8] = "SAPTable";
      strArray[9] = "other:SAPTableClass";
      strArray[10] = "TRANSP";
      strArray[11] = "other:internaltablename";
      strArray[12] = "TFDIR";
      strArray[13] = "other:isInsertable";
      strArray[14] = "false";
      strArray[15] = "other:isUpdateable";
      strArray[16] = "false";
      strArray[17] = "other:isDeletable";
      strArray[18] = "false";
      // Adds to the list passed in, which is the one InitViewRows just created, so no new list is
      // made here.
      strArrayList.Add(strArray);
    }
  }
}
