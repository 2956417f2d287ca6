/*
 * Holds a header's name, value and flag, which are set only by the constructors and read back
 * through getters. The parameterless form gives empty strings with the flag true, and Clone copies
 * the fields memberwise.
 */
namespace QueryEngine {
internal sealed class HeaderEntry:HeaderBase {
private string name;
private string value;
private bool flagged;
public HeaderEntry():this("","",true) {
}
public HeaderEntry(string name, string value, bool flagged) {
this.name = name;
this.value = value;
this.flagged = flagged;
}
public string GetName() {
string result = name;
return result;
}
public string GetValue() {
string result = value;
return result;
}
public bool IsFlagged() {
bool result = flagged;
return result;
}
public override object Clone() {
object result;
result = this.MemberwiseClone();
return result;
}}}
