/*
 * Reshapes metadata rows from W into schema tables for each collection, and builds query
 * statements through a statement factory made from bgx on first use. TABLES and VIEWS, and
 * COLUMNS, get renamed columns; any other collection is returned as W gives it. The product name
 * and version are fixed strings.
 */
using TwitterConnector;
using System;
using System.Data;
namespace SelneVio.Twitter
{
public class TwitterExcelAddInConnection : DataConnectionBase
{
private const int METADATA_CALL_INFO = 5;
private const string TABLE_TABLE_NAME = "TableName";
private const string COL_COLUMNNAME = "ColumnName";
private const string COL_ISKEY = "IsKey";
private const string COL_COLUMNSIZE = "ColumnSize";
private const string COL_DATATYPE = "DataType";
private const string COL_ISREADONLY = "IsReadOnly";
private const string COL_DESCRIPTION = "Description";
/// <summary>
/// Null until GetStatementFactory first runs; after that the same factory serves every statement
/// this connection creates.
/// </summary>
private StatementFactory _statementFactory = null;
public TwitterExcelAddInConnection() : base()
{
}
internal DataTable GetSchema(string collection, string[] restrictions)
{
DataTable schemaTable = new DataTable();
DataTable tableInfo;
if (TwitterConnector.StringUtil.Tq(collection, "TABLES") || TwitterConnector.StringUtil.Tq(collection, "VIEWS"))
{
// Only the fourth restriction slot is set, so the others stay null: collection "VIEWS" gives
// {null, null, null, "VIEW"}, and "TABLES" puts "BASE TABLE" in that slot.
string[] tableRestrictions = new string[4];
tableRestrictions[3] = TwitterConnector.StringUtil.Tq(collection, "TABLES") ? "BASE TABLE" : "VIEW";
tableInfo = W("TABLES", tableRestrictions);
// TableName and TABLE_NAME carry the same value from each source row.
schemaTable.Columns.Add(TABLE_TABLE_NAME);
schemaTable.Columns.Add("TABLE_NAME");
schemaTable.Columns.Add("TABLE_CATALOG");
schemaTable.Columns.Add("TABLE_SCHEMA");
foreach (DataRow row0 in tableInfo.Rows)
{
DataRow dr = schemaTable.NewRow();
dr[TABLE_TABLE_NAME] = row0["TABLE_NAME"];
dr["TABLE_NAME"] = row0["TABLE_NAME"];
dr["TABLE_CATALOG"] = row0["TABLE_CATALOG"];
dr["TABLE_SCHEMA"] = row0["TABLE_SCHEMA"];
schemaTable.Rows.Add(dr);
}
}
else if (TwitterConnector.StringUtil.Tq(collection, "COLUMNS"))
{
tableInfo = W(collection, restrictions);
schemaTable.Columns.Add(COL_COLUMNNAME);
// IsKey and IsReadOnly are Boolean columns; the other four take the DataTable default type of
// string.
schemaTable.Columns.Add(COL_ISKEY, Type.GetType("System.Boolean"));
schemaTable.Columns.Add(COL_COLUMNSIZE);
schemaTable.Columns.Add(COL_DATATYPE);
schemaTable.Columns.Add(COL_ISREADONLY, Type.GetType("System.Boolean"));
schemaTable.Columns.Add(COL_DESCRIPTION);
foreach (DataRow row1 in tableInfo.Rows)
{
DataRow dr = schemaTable.NewRow();
// COLUMN_NAME and DATA_TYPE are renamed, while IsKey, ColumnSize, IsReadOnly and Description are
// read under the same name, so each source row must have all six columns or the DataRow indexer
// throws.
dr[COL_COLUMNNAME] = row1["COLUMN_NAME"];
dr[COL_ISKEY] = row1[COL_ISKEY];
dr[COL_COLUMNSIZE] = row1[COL_COLUMNSIZE];
dr[COL_DATATYPE] = row1["DATA_TYPE"];
dr[COL_ISREADONLY] = row1[COL_ISREADONLY];
dr[COL_DESCRIPTION] = row1[COL_DESCRIPTION];
schemaTable.Rows.Add(dr);
}
}
else
{
schemaTable = W(collection, restrictions);
}
return schemaTable;
}
internal QueryStatement CreateStatement(int commandType, string sql)
{
QueryStatement ts = GetStatementFactory().nA(bgx, commandType, sql);
return ts;
}
/// <summary>
/// Runs as command type 1 and attaches the parameter only when both its name and value are
/// non-empty; otherwise it executes with whatever GetParameters returns.
/// </summary>
private DataReaderResult ExecuteMetaQuery(string query, string paramName, string paramValue)
{
QueryStatement ts = CreateStatement(1, query);
ParameterList parms = new ParameterList();
if (!string.IsNullOrEmpty(paramName) && !string.IsNullOrEmpty(paramValue))
{
parms.Add(new Parameter(paramName, paramValue));
ts.SetParameters(parms);
}
DataReaderResult rs = ts.Execute(ts.GetParameters());
return rs;
}
private StatementFactory GetStatementFactory()
{
if (_statementFactory == null)
{
_statementFactory = bgx.us();
}
return _statementFactory;
}
internal override string GetDataSourceProductName()
{
string name = "EvdeFen Excel Add-In for Twitter 2017J";
return name;
}
internal override string GetDataSourceProductVersion()
{
string version = "17.0.6519.0";
return version;
}
}
}
