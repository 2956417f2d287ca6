/*
 * Declares a group with a settable count and a list of row items.
 */
namespace QueryEngine {
internal interface IResultGroup {
int GetCount();

void SetCount(int count);

void Add2(IRowItem item);

ResultList<IRowItem> GetItems();
}
}
