/*
 * Declares a row set with a movable position, indexed value access, row and column counts, columns
 * and a completion callback.
 */
namespace QueryEngine {
internal interface IRowSet {
bool HasRows();

bool IsAtEnd();

bool MoveToIndex(int index);

void Reset();

ColumnInfo[] GetColumns();

object GetValue(int column);

object GetValueAt(int row, int column);

int GetRowCount();

int GetColumnCount();

void Accept(ICompletable completion);
}
}
