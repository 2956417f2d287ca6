/*
 * Declares get/set pairs for a payload string, an IntParser.ValueKind mode, a current row and a
 * list of pending row strings.
 */
namespace QueryEngine {
internal interface IFetchState {
string GetPayload();

IntParser.ValueKind GetMode();

ColumnInfo GetCurrentRow();

ResultList<string> GetPendingRows();

void SetPayload(string payload);

void SetMode(IntParser.ValueKind mode);

void SetCurrentRow(ColumnInfo row);

void SetPendingRows(ResultList<string> rows);
}
}
