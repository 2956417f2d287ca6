/*
 * A simple record of three strings, Key, Value and Kind, each starting empty.
 */
using System;
using System.Data.Odbc;

namespace ODataConnector {
internal sealed class PropertyEntry {
// Fields
public String Key = "";
public String Value = "";
public String Kind = "";
// Constructors
public PropertyEntry() {
}
}
}
