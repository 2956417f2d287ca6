/*
 * Declares adding, setting or merging named flags and row sets, and binding a name to an index.
 */
namespace QueryEngine {
internal interface IAggregateRegistry {
void AddFlag(string name, bool value);

void SetFlag(string name, bool value);

void AddRows(string name, IRowSet rows);

void SetRows(string name, IRowSet rows);

void MergeRows(string name, IRowSet rows);

void SetIndex(int index, string name);
}
}
