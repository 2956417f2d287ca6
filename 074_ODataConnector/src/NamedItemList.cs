/*
 * Name and Label start as empty strings; Items starts as a new NameList.
 */
using System;
using System.Data.Odbc;

namespace ODataConnector {
internal sealed class NamedItemList {
// Fields
public String Name = "";
public String Label = "";
public NameList Items = new NameList();
// Constructors
public NamedItemList() {
}
}
}
