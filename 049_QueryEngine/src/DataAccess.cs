/*
 * Turns the query engine's abstract operations into SQL Server specifics over ODBC. BulkWriter
 * streams a DataTable into a table with SqlBulkCopy. SqlServerMetaDataAccess reads column metadata
 * from INFORMATION_SCHEMA joined to catalog views, choosing older system tables when the server's
 * major version is 8 or lower. It also renders statements to SQL Server text: renames become
 * sp_rename calls, and a limit with an offset is rewritten into a ROW_NUMBER() subquery.
 * SqlServerRowFilter is the dialect used while printing; it keeps @@ tokens unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;

using System.Text;

using System.Data.Common;
using System.Data;
using System.Collections.Generic;

namespace QueryEngine
{
/// <summary>
/// Sends rows through SqlBulkCopy on the connection owned by a SqlServerDataAccess. Configure must
/// run first: ResolveTableName does nothing without it, and WriteBulkCopy reads both the data
/// access object and the options it stores.
/// </summary>
internal sealed class BulkWriter : BulkCopyWriter {

	/// <summary>
	/// Supplies the connection and qualified table names. It is only a reference and is never
	/// closed here.
	/// </summary>
	private SqlServerDataAccess	dataAccess;
	/// <summary>
	/// Optional; when set, the bulk copy joins this transaction.
	/// </summary>
	private SqlTransaction 	transaction;
	private String 			destinationTable;
	/// <summary>
	/// When null or empty, no mappings are added and SqlBulkCopy maps columns by ordinal.
	/// </summary>
	private ColumnMetadata[] 	destinationColumns;
	private AlterOptions options;

	public void Configure(SqlServerDataAccess p_dataAccess, AlterOptions p_options)
	{
		this.dataAccess 	= p_dataAccess;
		this.options 	= p_options;
	}

	/// <summary>
	/// Leaves the previous table name in place if Configure has not been called.
	/// </summary>
	public void ResolveTableName(QueryField p_destTableInfo)
	{
		
		if(null != this.dataAccess) {
			this.destinationTable = this.dataAccess.GetTableQualifiedName(p_destTableInfo);
		}
	}

	public void SetColumnMappings(ColumnMetadata[] p_destColInfoArray)
	{
		this.destinationColumns = p_destColInfoArray;
	}

	public String GetTableName()
	{
		return this.destinationTable;
	}

	/// <summary>
	/// A new SqlBulkCopy is created for each call, and it is closed in the finally block even when
	/// WriteToServer throws. The connection is not closed there.
	/// </summary>
	public void WriteBulkCopy(DataTable p_dataTable)
	{
		SqlBulkCopy bulkCopy = null;
			try
			{
				// Throws InvalidCastException if GetDbConnection does not return a SqlConnection.
				bulkCopy = new SqlBulkCopy((SqlConnection)this.dataAccess.GetDbConnection(), SqlBulkCopyOptions.Default, (SqlTransaction)this.transaction); 
				bulkCopy.DestinationTableName = this.destinationTable;
				bulkCopy.BulkCopyTimeout      = this.options.queryTimeout;  
				bulkCopy.BatchSize            = this.options.batchSize;
				
				if(this.destinationColumns != null && this.destinationColumns.Length > 0) {
					for(int cnt = 0; cnt < this.destinationColumns.Length; cnt++) {
						// Source and destination get the same bracketed display name, so each
						// DataTable column must be named exactly like its destination column.
						bulkCopy.ColumnMappings.Add(QuoteIdentifier(this.destinationColumns[cnt].GetDisplayName()),
													QuoteIdentifier(this.destinationColumns[cnt].GetDisplayName()));
	
					}
				}
				bulkCopy.WriteToServer(p_dataTable); 
				
			}
			finally
			{
				if(bulkCopy != null)
				{
					bulkCopy.Close();
				}
			}
	}

	/// <summary>
	/// Any DbTransaction other than a SqlTransaction fails this cast with InvalidCastException.
	/// </summary>
	public void SetTransaction(DbTransaction p_tran)
	{
		this.transaction = (SqlTransaction)p_tran;
	}

	public void ClearState()
	{
		// do nothing
	}

	/// <summary>
	/// Wraps the text in square brackets without changing it, so Name becomes [Name].
	/// </summary>
	public String QuoteIdentifier(String p_identifer)
	{
		String openQuote  = "[";
		String closeQuote = "]";
		
		
		return openQuote + p_identifer + closeQuote;
	}
}

/// <summary>
/// The single shared Instance is the dialect passed to FormulaPrinter in GetQueryString.
/// </summary>
internal sealed class SqlServerRowFilter : SqlDialect2
{
    public static SqlServerRowFilter Instance = new SqlServerRowFilter();

    public override string RenderTableRef(ExpressionBase p_expTokenName)
    {
		if (p_expTokenName is ColumnReference2)
		{
			ColumnReference2 identExp = (ColumnReference2)p_expTokenName;
			
			if (identExp.GetTarget() is ColumnRef)
			{
				ColumnRef st = (ColumnRef)identExp.GetTarget();
				
				if (st.hasToken() && st.getToken().StartsWith("@@"))
				{
					return st.getToken();
				}
			}
		}
		
		return null;
    }

}

internal class SqlServerMetaDataAccess : OdbcSchemaProvider {

	#region Constructors
	public SqlServerMetaDataAccess( AdapterOptions provider ) : base(provider) {
		;
	}
	#endregion

	#region Public Methods

	/// <summary>
	/// Builds one metadata query and reads its rows through ReadColumns, which calls
	/// CreateColumnInfo for each row. Each filter is written as "X=? or ? is null", so a null
	/// argument switches that filter off. With a null schema, for example, the second placeholder
	/// is null and every schema matches. That is why each argument is added twice, in placeholder
	/// order.
	/// </summary>
	public override ColumnMetadata[] GetColumns(
								  String p_catalog,
								  String p_schemaPattern,
								  String p_tableNamePattern
								 )     
	{
		
		EnsureOpened();
		String methodName = "Invoking getColumns({0}, {1}, {2})";
		LogInfo(StringUtil.FormatMessage(methodName, new String[] { p_catalog, p_schemaPattern, p_tableNamePattern }), RealDbConnectionBase.InfoLogLevel);
		
		// An empty catalog leaves the views unqualified so they resolve in the current database.
		// Otherwise the catalog is quoted by GetDirectionCode and placed in front with a trailing
		// dot.
		String catalog = StringUtil.isEmpty(p_catalog)? "" : GetDirectionCode(p_catalog) + ".";
		
		DataValueCollection	 		parmsList = new DataValueCollection();
		parmsList.Add(new DataValue("", (object)p_catalog)); 
		parmsList.Add(new DataValue("", (object)p_catalog)); 
		parmsList.Add(new DataValue("", (object)p_schemaPattern)); 
		parmsList.Add(new DataValue("", (object)p_schemaPattern)); 
		parmsList.Add(new DataValue("", (object)p_tableNamePattern));
		parmsList.Add(new DataValue("", (object)p_tableNamePattern));

		string whereClause = "where (TABLE_CATALOG=? or ? is null) and (TABLE_SCHEMA=? or ? is null) and (TABLE_NAME=? or ? is null)"; 

		int version = GetServerVersion().majorVersion;

		StringBuilder sb = new StringBuilder();
		// Major version 8 or lower uses syscolumns, sysconstraints and sysindexkeys. This branch
		// selects no IS_HIDDEN column.
		if(version <= 8) {
			// The IS_KEY CASE tests the status bits in order, and the first match wins. Status 1
			// gives 1. Status 3 fails the &5 and &4 tests, then matches &3 and gives 0. Only rows
			// whose IS_KEY is 1 survive the outer filter. Both left joins match a column by name
			// plus the OBJECT_ID of the QUOTENAME-built three-part table name.
			sb.Append("SELECT ")
				.Append("c.*, ")
				.Append("pk.IS_IDENTITY AS IS_IDENTITY, ")
				.Append("pk.IS_KEY AS IS_KEY, ")
				.Append("cc.IS_COMPUTED AS IS_COMPUTED ")
				.Append("FROM ")
				.Append(catalog + "INFORMATION_SCHEMA.COLUMNS c ")
				.Append("WITH (NOLOCK) ")

				//Key constraints
				.Append("LEFT JOIN ")
				.Append( "(SELECT * FROM "
				+ "(SELECT c.id AS TABLE_ID, "
				+ "c.name AS COLUMN_NAME, "
				+ "CASE WHEN c.status & 128 = 128 THEN 1 "
				+ "ELSE null "
				+ "END AS IS_IDENTITY, "
				+ "CASE WHEN cs.status & 5 = 5 THEN 0 "
				+ "WHEN cs.status & 4 = 4 THEN 0 "
				+ "WHEN cs.status & 3 = 3 THEN 0 "
				+ "WHEN cs.status & 2 = 2 THEN 0 "
				+ "WHEN cs.status & 1 = 1 THEN 1 "
				+ "END AS IS_KEY "
				+ "FROM sysconstraints AS cs "
				+ "WITH (NOLOCK) "
				+ "INNER JOIN sysindexkeys AS ik "
				+ "WITH (NOLOCK) "
				+ "ON cs.id = ik.id "
				+ "INNER JOIN syscolumns AS c "
				+ "WITH (NOLOCK) "
				+ "ON ik.id = c.id "
				+ "AND ik.colid = c.colid) AS ccs "
				+ "WHERE ccs.IS_KEY = 1) AS pk "
				+ "ON pk.COLUMN_NAME = c.COLUMN_NAME "
				+ "AND pk.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ");
					
			//Is Computed Check.
			sb.Append("LEFT JOIN ")
				.Append("(SELECT c.id AS TABLE_ID, "
				+ "c.name AS COLUMN_NAME, "
				+ "c.iscomputed AS IS_COMPUTED "
				+ "FROM syscolumns AS c "
				+ "WITH (NOLOCK) "
				+ "WHERE c.iscomputed = 1) AS cc "
				+ "ON cc.COLUMN_NAME = c.COLUMN_NAME "
				+ "AND cc.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ");
			//End Is Computed Check.
			
				
			//Where clause
			sb.Append(whereClause);
			//End of query clause

		} else {
			
			// Newer servers join sys.key_constraints of type PK through sys.index_columns to
			// sys.columns. IS_HIDDEN is selected as a constant 0 from the computed-column join, so
			// it is null for columns that are not computed.
			sb.Append("SELECT ")
				.Append("c.*, ")
				.Append("pk.IS_IDENTITY AS IS_IDENTITY, ")
				.Append("pk.IS_KEY AS IS_KEY, ")
				.Append("cc.IS_COMPUTED AS IS_COMPUTED, ")
				.Append("cc.IS_HIDDEN AS IS_HIDDEN ")
				.Append("FROM ")
				.Append(catalog + "INFORMATION_SCHEMA.COLUMNS c ")
				.Append("WITH (NOLOCK) ")

				//Key constraints
				.Append("LEFT JOIN ")
				.Append("(SELECT "
				+ "c.object_id AS TABLE_ID, "
				+ "c.name AS COLUMN_NAME, "
				+ "c.is_identity AS IS_IDENTITY, "
				+ "1 AS IS_KEY "
				+ "FROM "
				+ catalog + "sys.key_constraints kc "
				+ "WITH (NOLOCK) "
				+ "INNER JOIN "
				+ catalog + "sys.index_columns ic "
				+ "WITH (NOLOCK) "
				+ "ON "
				+ "kc.parent_object_id = ic.object_id "
				+ "AND kc.unique_index_id = ic.index_id "
				+ "INNER JOIN "
				+ catalog + "sys.columns AS c "
				+ "WITH (NOLOCK) "
				+ "ON "
				+ "ic.object_id = c.object_id "
				+ "AND ic.column_id = c.column_id "
				+ "WHERE kc.type = 'PK') AS pk "
				+ "ON "
				+ "pk.COLUMN_NAME = c.COLUMN_NAME "
				+ "AND pk.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ");

			//Is Computed Check
			sb.Append("LEFT JOIN ")
				.Append("(SELECT "
				+ "c.object_id AS TABLE_ID, "
				+ "c.name AS COLUMN_NAME, "
				+ "c.is_computed AS IS_COMPUTED, "
				+ "0 AS IS_HIDDEN "
				+ "FROM "
				+ catalog
				+ "sys.columns c "
				+ "WITH (NOLOCK) "
				+ "WHERE IS_COMPUTED = 1 "
				+ ") AS cc "
				+ "ON "
				+ "cc.COLUMN_NAME = c.COLUMN_NAME "
				+ "AND cc.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ");
			//End Is Computed Check

			//Where Clause
			sb.Append(whereClause);
			
			

		}

		DataReaderWrapper	rs				= ExecuteSimpleQuery(sb.ToString(), parmsList);
		ColumnMetadata[]			basicColmInfo	= ReadColumns(
															rs, 
															new TypedList<string>(), 
															p_catalog, 
															p_schemaPattern, 
															p_tableNamePattern
														);
		
		return basicColmInfo;
	}

	/// <summary>
	/// Renames become sp_rename statements. Everything else goes through the pipeline: wrap in
	/// SqlText, rewrite with a DdlTypeRewriter, print with SqlServerRowFilter and a cloned
	/// identifier template, reparse, then let renameLimit handle limit and offset.
	/// </summary>
	public override String GetQueryString(IQueryNode p_identifier) 
	{
		if(p_identifier is AlterTableStatement2) {
			AlterTableStatement2 alter = (AlterTableStatement2)p_identifier;

			if(alter.GetOperation() is RenameTableAction) {
				RenameTableAction rn 			= (RenameTableAction)alter.GetOperation();
			
				String sqlStmt			= "EXEC sp_rename N'{0}', N'{1}'";
			                              
				// Both names sit inside N'' literals, so escapeQuotes doubles any single quote to
				// keep each literal closed.
				return StringUtil.FormatMessage(sqlStmt, new String[] {
												escapeQuotes(GetTableQualifiedName(alter.GetTable())),
												escapeQuotes(ChangeIdentifierCase(rn.GetNewTable().GetColumnName()))
											});
			}
		
			if(alter.GetOperation() is RenameColumnSpec) {
				RenameColumnSpec rn			= (RenameColumnSpec)alter.GetOperation();
				
				// For a column, sp_rename takes the old name as the qualified table plus "." plus
				// the quoted column, together with the 'COLUMN' type argument.
				String oldTabName		= escapeQuotes(GetTableQualifiedName(alter.GetTable()) + "." 
												+ identifierCase.QuoteWhole(quote(rn.GetOldColumn().GetAlias())));
			
				String sqlStmt	 		= "EXEC sp_rename N'{0}', N'{1}', 'COLUMN'";
			                              
				return StringUtil.FormatMessage(sqlStmt, new String[] {
												oldTabName,
												escapeQuotes(ChangeIdentifierCase(rn.GetNewColumn().GetAlias()))
											});
			}
		} else if(p_identifier is QueryBlock) {
			//SQL Server specific handling of OFFSET instruction
			if(((QueryBlock)p_identifier).GetDialect() > 0 && GetServerVersion().majorVersion < 10) {
				// A positive GetDialect() value is what renameLimit uses as the offset. Servers
				// with a major version below 10 are rejected before any SQL is built.
				throw ((RealDbConnectionBase)this).CreateException("The SQLServer 2005 and below does not support OFFSET keyword.");
			}
		}
		
		SqlText text = new SqlText(p_identifier);
		
		// CreateMetaDataFormat returns a new rewriter on every call, so the null check and the
		// Rewrite each use a separate instance.
		if(CreateMetaDataFormat() != null) {
			CreateMetaDataFormat().Rewrite(text);
		}
		
		FormulaPrinter sqlWriter = FormulaPrinter.CreateForSettings(SqlServerRowFilter.Instance);
		// The clone lets empty names and dot stripping be enabled for this print without changing
		// the shared identifierCase.
		ReplacementTemplate quoter = identifierCase.Clone();
		quoter.SetAllowsEmpty(true);
		quoter.SetStripsDots(true);
		sqlWriter.SetGrammar(quoter);
		sqlWriter.SetStatement(text.GetNode());

		String sql = sqlWriter.BuildSql();
		return renameLimit(SqlText.ParseOne(sql), identifierCase, driver.GetSqlDialectOptions());

	}

	protected internal override DdlTypeRewriter CreateMetaDataFormat() 
	{
		DdlTypeRewriter res = new DdlTypeRewriter(this, true, true);
	
		return res;
	}

	/// <summary>
	/// Drops procedures in the "sys" schema by returning null. The last character of the name picks
	/// the type: for abc;1 the final '1' gives PROCEDURE and cutting the last two characters gives
	/// abc. Any other final character gives FUNCTION.
	/// </summary>
	protected internal override ModuleDescriptor CreateProcedureInfo(DataReaderWrapper p_reader, String p_catalog, String p_schema)
	{
		String schema = p_reader.GetStringOrDefault("PROCEDURE_SCHEM", p_schema);
		if(StringUtil.equalsIgnoreCase("sys", schema)) {
			return null;
		}

		String name = p_reader.GetString("PROCEDURE_NAME");
		String type = null;
		if(StringUtil.startsWith("1", name.ToCharArray()[name.Length - 1].ToString())) {
			type = "PROCEDURE";
		} else {
			type = "FUNCTION";
		}
		return new ModuleDescriptor(p_catalog, schema, name.Trim().Substring(0, name.Length - 2), type, (String)null, (IList<String>)null);
	}

	protected internal override ColumnMetadata CreateColumnInfo(DataReaderWrapper p_reader, TypedList<string> p_collation, String p_catalog, String p_schema, String p_table)
	{
		String catalog		= p_reader.GetStringOrDefault("table_catalog", p_catalog);
		String schema		= p_reader.GetStringOrDefault("table_schema", p_schema);
		String table		= p_reader.GetStringOrDefault("table_name", p_table);
		String columnName	= p_reader.GetString("column_name");
		String dataType		= p_reader.GetString("data_type");
		bool isIdentity		= p_reader.GetIntOrDefault("is_identity", 0) > 0;
		bool isComputed		= p_reader.GetInt("IS_COMPUTED") > 0;
		bool isHidden		= p_reader.GetInt("IS_HIDDEN") > 0;
		// The precision tries datetime_precision first, then numeric_precision, then
		// character_maximum_length, and falls back to 2000.
		int precision		= p_reader.GetIntOrDefault("datetime_precision", p_reader.GetIntOrDefault("numeric_precision", p_reader.GetIntOrDefault("character_maximum_length", 2000)));
		int typeId			= getDataTypeID(dataType);
		bool isKey			= p_reader.GetIntOrDefault("IS_KEY", 0) == 1;

		// A negative length on a type mapped to 16, such as -1, becomes int.MaxValue.
		if(typeId == 16 && precision < 0) {
			precision = int.MaxValue;
		}

		bool isReadOnly = p_reader.GetBoolean("ISREADONLY");
		// An identity column is read-only whatever ISREADONLY reports.
		if(isIdentity) {
			isReadOnly = true;
		}

		String searchable = GetIsSearchable(-99, p_reader.GetString("data_type"));
		// Holds alternating key and value entries: SystemDataType with its type name, then
		// isSearchable with its value.
		TypedList<string> extra = new TypedList<string>();
		extra.Add("SystemDataType");
		extra.Add(RealDbConnectionBase.GetTypeNameForCode(typeId));
		extra.Add("isSearchable");
		extra.Add(searchable);

		// Columns mapped to 3 always get a precision of 1.
		if(typeId == 3) {
			precision = 1;
		}

		return new ColumnMetadata(p_reader.GetInt("ordinal_position"), catalog, schema, table, columnName, typeId, 0, precision,
								ColumnTypeMapper.GetColumnSize(typeId, precision), p_reader.GetInt("numeric_scale"), isComputed, true, isHidden,
								StringUtil.toBoolean(p_reader.GetString("is_nullable"), false), isReadOnly, isKey, isIdentity,
								(String)null, (String)null, (IList<String>)extra);
	}

	protected internal override String GetProviderName()
	{
		String res = "SQLServerODBC";
		return res;
	}

	protected internal override DataProviderBase CreateDriver(String p_provider, String p_connectionString, SynchronizedTable<String, String> p_settings)
	{
		DataProviderBase res = new OdbcSqlServerDialect();
		return res;
	}

	/// <summary>
	/// Quotes with square brackets through quote, then applies identifierCase.QuoteWhole.
	/// GetColumns uses the result as the catalog prefix.
	/// </summary>
	protected internal new String GetDirectionCode(String p_inpStr)
	{
		String quoted = quote(p_inpStr);
		return identifierCase.QuoteWhole(quoted);
	}

	/// <summary>
	/// True only for a non-empty provider string that starts with "System.Data.Odbc:SQLServer".
	/// </summary>
	public new static bool GetConnectionSetting(String p_provider)
	{
		return !StringUtil.isEmpty(p_provider) && StringUtil.startsWith(p_provider, "System.Data.Odbc:SQLServer");
	}

	#endregion


	#region private methods

	/// <summary>
	/// Used only when the statement has both a limit (GetWhereValue) and an offset (GetDialect).
	/// The ORDER BY moves into ROW_NUMBER() OVER and the rows are bounded in an outer WHERE. With
	/// offset 10 and limit 5 the result keeps RowNum &gt;= 11 AND RowNum &lt; 16, which is five
	/// rows. Without a limit and an offset it simply prints the statement.
	/// </summary>
	private String renameLimit(SqlText p_text, ReplacementTemplate p_quoter, SqlDialect2 p_dialect)
	{
		ColumnSource query = p_text.AsQueryBlock();
		FormulaPrinter printer = FormulaPrinter.CreateForSettings(p_dialect);
		printer.SetGrammar(p_quoter);
		
		if( query != null && query.GetWhereValue() > 0 && query.GetDialect() > 0 ) 
		{
			// ROW_NUMBER() needs an OVER ordering, so a missing ORDER BY fails here before any SQL
			// is built.
			if(!(query.GetColumns2().GetCount() > 0)) {
				throw new Exception("SQL Server requires OrderBy clause to be set when Limit is used.");
			}
			 
			int offset = query.GetDialect();
			int limit  = query.GetWhereValue();
			
			query.SetWhere(new ColumnRef(ValueKind2.Number, (query.GetWhereValue() + offset).ToString()));
			query.SetWhere(new ColumnRef(ValueKind2.Number, limit.ToString()));

			ColumnList<ColumnBase> columns = query.GetColumns();

			String l_leftColumns 		= getColumnListWithAlias("RowConstrainedResult", columns, p_quoter);
			String l_innerOrder 		= getInverseOrderByClause(query, p_quoter); 
			String l_rightColumns 		= getColumnListWithAlias("InnerQueryResult", columns, p_quoter);

			StringBuilder buf = new StringBuilder();
			buf.Append("SELECT ").Append(l_leftColumns).Append(" FROM (SELECT ROW_NUMBER() OVER (")
				.Append(l_innerOrder).Append(") AS RowNum, ");
			buf.Append(l_rightColumns).Append(" FROM ");

			{ 
				// The inner statement is printed with its order items, where value and having
				// cleared. Its ordering is now in the OVER clause and the row bounds are in the
				// outer WHERE.
				ColumnSource inner = (ColumnSource)query.GetValue();
				inner.SetColumns2(null);
				inner.SetWhere((ExpressionBase)null);
				inner.SetHaving((ExpressionBase)null);

				buf.Append("(")
					.Append(printer.FormatStatement(inner))
					.Append(") AS InnerQueryResult");
			}

			buf.Append(") AS RowConstrainedResult")
				.Append(" WHERE RowNum >= ").Append(offset + 1).Append(" AND RowNum < ").Append(limit + offset + 1)
				.Append(" ORDER BY RowNum");
			return buf.ToString();
		} else {
			return printer.FormatStatement(p_text.GetNode());
		}
	}
	
	/// <summary>
	/// Doubles each single quote, so a'b becomes a''b. Null or empty input is returned as it is.
	/// </summary>
	private String escapeQuotes(String p_inpStr) 
	{
		if(StringUtil.isEmpty(p_inpStr)) {
			return p_inpStr;
		}

		StringBuilder buf = new StringBuilder();
		for(int i = 0; i < p_inpStr.Length; i++) {
			char ch = p_inpStr[i];
			if(ch == '\'') {
				buf.Append(ch);
			}
			buf.Append(ch);
		}
		return buf.ToString();
	}
	
	/// <summary>
	/// If rendering fails, a warning is logged and the raw input is returned unquoted, so callers
	/// still get a string.
	/// </summary>
	private String quote(String p_inpStr) 
	{
		try
		{
			return driver.GetSqlDialectOptions().RenderConcat(p_inpStr, "[", "]");
		}
		catch (Exception e)
		{
			LogFormatted(RealDbConnectionBase.WarningLogLevel, "Unable to encode identity '{0}' string. Error: {1}", new String[] { p_inpStr, e.Message });
			return p_inpStr;
		}
	}
	
	/// <summary>
	/// Produces alias.column pairs separated by ", ", with each part passed through QuoteName. The
	/// enumerator is disposed even if quoting throws.
	/// </summary>
	private String getColumnListWithAlias(String lAlias, ColumnList<ColumnBase> col, ReplacementTemplate p_escaper) 
	{
		StringBuilder colBuf = new StringBuilder();
		ItemSequence<ColumnBase> en = col.GetItemEnumerator();
		try {
			while (en.MoveNext()) {
				ColumnBase column = en.Current;
				if(colBuf.Length > 0) {
					colBuf.Append(", ");
				}

				colBuf.Append(p_escaper.QuoteName(lAlias))
					.Append(".")
					.Append(p_escaper.QuoteName(column.GetName()));
			}
		} finally {
			if(en != null) {
				((IDisposable)en).Dispose();
			}
		}
		return colBuf.ToString();
	}
	
	/// <summary>
	/// Keeps the direction of each ORDER BY item. Items a ascending and b descending give "ORDER BY
	/// a ASC ,b DESC ", with names quoted by the escaper.
	/// </summary>
	private String getInverseOrderByClause(ColumnSource p_query, ReplacementTemplate escaper) 
	{
		String result = "ORDER BY ";
		for(int cnt = 0; cnt < p_query.GetColumns2().GetCount(); cnt++) {

			String dlm = ",";

			OrderItem sort = p_query.GetColumns2().GetItemAt(cnt);
			String colToSort = escaper.QuoteName(sort.GetSourceText());
			bool asc = sort.GetScope() == Scope.Ascending;

			if(cnt == 0) {
				dlm = "";
			}
			
			result = result + dlm + colToSort + ((asc == true) ? " ASC " : " DESC ");
		}
		
		return result;
	}

	/** gets the data type ID based on the description string. 
	 * 
	 */
	private int getDataTypeID(String p_dataType) 
	{
		// The order of the prefix tests matters. datetime2, datetimeoffset and smalldatetime are
		// caught before the plain "date" test. "time" excludes timestamp, which then maps to 1.
		// bigint is tested before int. Any type name that is not listed maps to 16, the same as
		// the character types.
		if(StringUtil.startsWith(p_dataType, "bit")) {
			return 3;
		} else if(StringUtil.startsWith(p_dataType, "datetimeoffset") || StringUtil.startsWith(p_dataType, "datetime2") || StringUtil.startsWith(p_dataType, "datetime") || StringUtil.startsWith(p_dataType, "smalldatetime")) {
			return 6;
		} else if(StringUtil.startsWith(p_dataType, "date")) {
			return 5;
		} else if(StringUtil.startsWith(p_dataType, "time") && !StringUtil.startsWith(p_dataType, "timestamp")) {
			return 17;
		} else if(StringUtil.startsWith(p_dataType, "decimal") || StringUtil.startsWith(p_dataType, "money") || StringUtil.startsWith(p_dataType, "smallmoney") || StringUtil.startsWith(p_dataType, "numeric"))  {
			return 7;
		} else if(StringUtil.startsWith(p_dataType, "varbinary") || StringUtil.startsWith(p_dataType, "binary") || StringUtil.startsWith(p_dataType, "hierarchyid") || StringUtil.startsWith(p_dataType, "image") || StringUtil.startsWith(p_dataType, "geography") || StringUtil.startsWith(p_dataType, "timestamp")) {
			return 1;
		} else if(StringUtil.startsWith(p_dataType, "bigint")) {
			return 12;
		} else if(StringUtil.startsWith(p_dataType, "int")) {
			return 11;
		} else if(StringUtil.startsWith(p_dataType, "smallint")) {
			return 10;
		} else if(StringUtil.startsWith(p_dataType, "tinyint")) {
			return 2;
		} else if(StringUtil.startsWith(p_dataType, "real")) {
			return 15;
		} else if(StringUtil.startsWith(p_dataType, "float")) {
			return 8;
		} else if(StringUtil.startsWith(p_dataType, "uniqueidentifier")) {
			return 9;
		} else if(StringUtil.startsWith(p_dataType, "char") || StringUtil.startsWith(p_dataType, "nchar") || StringUtil.startsWith(p_dataType, "varchar") || StringUtil.startsWith(p_dataType, "nvarchar") || StringUtil.startsWith(p_dataType, "text") || StringUtil.startsWith(p_dataType, "ntext")) {
			return 16;
		} else {
			return 16;
		}
		
		
	}
	#endregion
}
}
