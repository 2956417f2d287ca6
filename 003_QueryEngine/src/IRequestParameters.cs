/*
 * Declares a parameter set in which each name can hold several string values. Values are read by
 * name and position or by the name's index, and can be set, added, removed or copied from another
 * set. The set also carries a flag, a Hashtable and an ArrayList.
 */
namespace QueryEngine {
internal interface IRequestParameters {
string GetParameter(string name);

void AddParameter(string name, string value);

string GetText(string name);

/// <summary>
/// SelectCommand.ApplyResult reads only position 0 of each name, so later values are not written
/// out there.
/// </summary>
string GetTextAt(string name, int index);

int GetCount(string name);

string[] GetNames();

string[] GetValues(string name);

void SetParameter(string name, string value);

void SetParameterAt(string name, string value, int index);

void RemoveParameter(string name);

void CopyFrom(IRequestParameters other);

void SetFlag(bool flag);

bool HasFlag();

System.Collections.Hashtable GetTable();

void SetTable(System.Collections.Hashtable table);

System.Collections.ArrayList GetList();

void SetList(System.Collections.ArrayList list);

int GetListCount(string name);

void AddEntry(string name, string value);

void AddList(string name, System.Collections.ArrayList list);

string GetTextByIndex(int index);

string GetTextAtIndex(int index, int position);

int GetCountByIndex(int index);
}
}
