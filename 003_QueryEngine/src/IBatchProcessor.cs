/*
 * Declares a processor that exposes a log source, counts, items and fields, processes an execution
 * state at an index, flushes, appends another processor, transforms node lists and accepts an
 * ICompletable.
 */
namespace QueryEngine {
internal interface IBatchProcessor {
IResultSource GetLog();

int GetCount();

void Process(IExecutionState state, int index);

void Flush();

void Append(IBatchProcessor other);

bool ApplyFlag(bool flag);

ResultList<INodeList> ApplyItems(ResultList<INodeList> items);

ResultList<INodeList> GetItems();

int GetItemCount();

ColumnInfo[] GetFields();

bool SetFlag(bool flag);

bool IsComplete();

void SetCompletion(ICompletable completion);

INodeList Transform(INodeList items);
}
}
