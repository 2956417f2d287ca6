/*
 * Declares a connection-bound context that extends INode. It has a readiness flag, Begin, Commit
 * and Rollback, Open and Close, and a settable row count. Its schema lookups by catalog and schema
 * return tables, views, column info, procedures and procedure parameters. It also creates readers
 * and writers from an expression context and clones itself.
 */
namespace QueryEngine {
internal interface IExecutionContext :  INode {
ConnectionInfo GetState();

void SetConnection(ITableStore connection);

bool IsReady();

void SetReady(bool ready);

void Begin();

void Commit();

void Rollback();

int GetRowCount();

void SetRowCount(int count);

string[] GetColumnNames();

AttributeSet[] GetFields(string table);

SchemaObject[] GetTables(string catalog, string schema);

SchemaObject[] GetViews(string catalog, string schema);

ColumnInfo[] GetRows(string catalog, string schema, string table);

TableReference[] GetProcedures(string catalog, string schema);

ColumnSpec[] GetParameters(string catalog, string schema, string procedure);

IRowSet CreateReader(ExpressionContext context);

IRowSet CreateWriter(ExpressionContext context, ResultList<QueryParameter> parameters, int maxRows);

void Open();

void Close();

void Dispose2();

IExecutionContext Clone();
}
}
