/*
 * Stands in for a real database connection and returns whatever results a test assigns to its
 * public fields. It keeps a process-wide registry of instances keyed by lowercased name. Create
 * reads a name from the connection string and returns the matching registered instance, so
 * separate callers with the same name share one object and its preset results. Query, metadata and
 * option calls are traced through DebugTrace, then answered from those fields or from Results,
 * which is keyed by statement name.
 */
using System;
using System.Diagnostics;
using System.Data.Common;

namespace QueryEngine
{
internal class TestDataAccess : RealDbConnectionBase
{
		
	#region Members
	private String mockName;
	public AlterResult Reader;
	public ColumnMetadata[] Columns;
	public CacheKey[] Parameters;
	public QueryOptions Keywords;
	/// <summary>
	/// Results to return from ExecuteQuery, keyed by the statement's key name.
	/// </summary>
	public SynchronizedTable<String, DbConnection2> Results = new SynchronizedTable<String, DbConnection2>();
	/// <summary>
	/// Static and shared across the whole process, so instances and their preset fields persist
	/// between calls and between tests.
	/// </summary>
	private static SynchronizedTable<String, TestDataAccess> mockAddons = new SynchronizedTable<String, TestDataAccess>();
	#endregion
	
	#region methods
	/// <summary>
	/// Lookup is case-insensitive through lowercasing. A new instance is created with null options
	/// and keeps the name in its original case as mockName.
	/// </summary>
	public new static TestDataAccess QuoteIdentifier(String name) {
		String lName = name.ToLower();
		if(mockAddons.ContainsKey(lName)) {
			return mockAddons.GetItem(lName);
		}
		
		TestDataAccess addon = new TestDataAccess(null);
		addon.mockName = name;

		mockAddons.Swap(name.ToLower(), addon);
		return addon;
	}

	/// <summary>
	/// If getConnName finds no name, the empty string is used as the key. Each call replaces
	/// connectionInfo on the shared instance.
	/// </summary>
	public static TestDataAccess Create(AdapterOptions con) {
		String lName = (getConnName(con) ?? String.Empty).ToLower();
		TestDataAccess addon = QuoteIdentifier(lName);
		if(addon == null) {
			addon = new TestDataAccess(con);
			addon.mockName = lName;
			mockAddons.Swap(lName.ToLower(), addon);
		}
		addon.connectionInfo = con;
		return addon;
	}
	#endregion

	#region Constructors
	protected internal TestDataAccess(AdapterOptions con) : base(con) { 
		this.Keywords = new QueryOptions();
		this.Keywords.Keys = new String[] {
			"CREATE", "ALTER", "DROP", "INSERT", "UPDATE", "DELETE",
			"MERGE", "BULKINSERT", "BULKUPDATE", "BULKDELETE", "ORDERBY", "LIMIT"
		};
	}
	
	#endregion
	#region data access members
	override public void Open()
	{
	}
	
	override public ColumnMetadata[] GetColumns(String p_catalog, String p_schemaPattern, String p_tableNamePattern) {
		String methodName = "getColumns";
		object[] methodInputs = {p_catalog, p_schemaPattern, p_tableNamePattern};
		DebugTrace.Trace(methodName, methodInputs);
		return this.Columns;
	}
	
	override public CacheKey[] GetTables(String p_catalog, String p_schemaPattern, String p_tableNamePattern, String[] p_keyTypes)
	{
		return this.Parameters;
	}
	#endregion

	#region sql methods
	/// <summary>
	/// Returns null when no result has been registered for the statement's key name.
	/// </summary>
	override public DbConnection2 ExecuteQuery(ConnectionHandle stmt, DataValueCollection plValues, int p_timeout)
	{
		String stmtName = stmt.getConnection().getOptionsSource().getKeyName();
		String methodName = "executeQuery";
		object[] args = {stmt.getConnection().getOptionsSource().getKeyName(), plValues};
		DebugTrace.Trace(methodName, args);
		if(Results.ContainsKey(stmtName) == true)
		{
			return Results.GetItem(stmtName);
		}
		return null;
	}
	
	override public void ClearExecutor(ConnectionHandle stmt)
	{
		String methodName = "cancelQuery";
		object[] args = {stmt.getConnection().getOptionsSource().getKeyName()};
		DebugTrace.Trace(methodName, args);
		base.ClearExecutor(stmt);
	}
	
	override protected internal String BuildConnectionString(SynchronizedTable<String, String> param)
	{
		String strReturn = null;
		
		return strReturn;
	}
	
	override protected internal String GetProviderName()
	{
		String strRetVal = "TestDataAccess";

		return strRetVal;
	} 

	/// <summary>
	/// Reads the source to its end so the caller sees it fully consumed, then returns the preset
	/// Reader.
	/// </summary>
	override public AlterResult TransferRows(DbConnection2 p_source, QueryField p_table, AlterOptions p_options)
	{
		bool more;
		do {
			more = p_source.Read();
		} while (more);
		return this.Reader;
	}

	#endregion

	#region other methods

	override protected internal DataProviderBase CreateDriver(String p_provider, String p_connectionString, SynchronizedTable<String, String> p_settings) 
	{
		DataProviderBase driver = null;
		return driver;
	}
	
	override protected internal DdlTypeRewriter CreateMetaDataFormat() 
	{
		DdlTypeRewriter component = null;

		return component;
	}

	#endregion
	override public QueryOptions GetConnectionOptions()
	{
		return this.Keywords;
	}

	#region private static methods
	public static bool IsTestProvider(String p_str) {
		return(!StringUtil.isEmpty(p_str) && StringUtil.startsWith(p_str, "test"));
	}
	
	/// <summary>
	/// Returns the Description of the last pair whose Value equals "mockname", ignoring case, and
	/// lowercases it. Any parsing exception is swallowed and gives null.
	/// </summary>
	private static String getConnName(AdapterOptions con) 
	{
		String result = null;
		try {
			String connStr                    = con.getDestinationCommandHandler("connectionstring");
			ConnectionStringParser connParser = new ConnectionStringParser(connStr);
			ConnectionSettings kv;
			while((kv = connParser.ReadNextPair()) != null) {
				if(StringUtil.equalsIgnoreCase("mockname", kv.Value)) {
					result = kv.Description.ToLower();
				}
			}
		} catch (Exception) {
		}
		return result;
	}
	
	#endregion
}
}
