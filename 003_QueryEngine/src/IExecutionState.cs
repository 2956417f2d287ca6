/*
 * Declares the state of one query run. It holds result lists by index and three row lists, a
 * cursor batch, a row range, and limit and offset values. It sets distinct and sort flags and
 * keeps per-table bindings, names and rows. It also sets up columns and groups, and its Configure
 * call sets distinct, sorted, tables, column map, columns and a count in one step.
 */
namespace QueryEngine {
internal interface IExecutionState {
bool HasResults();

ResultList<TableReference2> GetResultsAt(int index);

ResultList<INodeBase> GetPrimaryRows();

ResultList<INodeBase> GetSecondaryRows();

ResultList<INodeBase> GetTertiaryRows();

int GetResultCount();

IResultBatch GetCursor();

void SetRange(int start, int end);

SortedMap<IRowItem, FlagState> GetBinding(TableReference2 table, int index);

string GetBindingName(TableReference2 table);

ResultList<QueryParameter> GetRowsFor(TableReference2 table);

void SetColumns(int index, ResultList<TableReference2> tables);

void SetDistinct(bool distinct);

void AddRows(ResultList<QueryParameter> rows, ExpressionClassifier classifier);

void SetGroups(SortedMap<string, IResultGroup> groups, bool sorted);

void Configure(bool distinct, bool sorted, ResultList<TableReference2> tables, TypedHashtable<string, ColumnInfo> columnMap, ColumnInfo[] columns, int count);

void SetLimit(int limit);

int GetLimit();

void SetOffset(int offset);

int GetOffset();

bool IsSorted(TableReference2 table);
}
}
