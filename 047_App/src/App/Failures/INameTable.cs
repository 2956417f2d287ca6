/*
 * Looks up, sets, indexes, removes and tests entries keyed by a name string.
 */
namespace App.Failures {
  internal interface INameTable {
    string LookupName(string name);
    void SetName(string name,string value);
    void SetNameIndex(string name,int index);
    void RemoveName(string name);
    bool ContainsName(string name);
  }
}
