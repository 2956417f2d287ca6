/*
 * Holds a key, a value and an enabled flag; the parameterless constructor uses empty strings and
 * true.
 */
namespace QueryEngine {
internal class ColumnDefinition3 {
private string key;

private string value;

private bool enabled;

public ColumnDefinition3() : this("", "", true) {}

public ColumnDefinition3(string key, string value, bool enabled) {
  this.key = key;
  this.value = value;
  this.enabled = enabled;
}
}
}
