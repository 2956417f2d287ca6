/*
 * Declares a row item bound to a table reference. It has a name, a value and a raw value, a null
 * check, an index, and an optional column function and alias. It can copy from another item and be
 * compared with one.
 */
namespace QueryEngine {
internal interface IRowItem :  IContainerNode,INodeBase,IItemMatcher,INodeItem {
TableReference2 GetPosition();

void SetBinding(TableReference2 table);

string GetName();

SqlExpression GetValue();

SqlExpression GetRawValue();

bool IsNull();

void SetIndex2(int index);

int GetIndex2();

void SetItem(int index, ColumnInfo column);

void CopyFrom(IRowItem other);

IRowItem WithFunction(int index, ERR.ColumnMap.ColumnEntry function);

bool Equals(IRowItem other);

int GetFlags();

ERR.ColumnMap.ColumnEntry GetFunction();

string GetAlias3();
}
}
