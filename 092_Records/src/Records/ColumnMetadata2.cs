/*
 * Holder for a column's alias, expression and data type, defaulting to empty strings and UNKNOWN.
 */
using System;
using System.Xml.Xsl;
namespace Records {
  sealed class ColumnMetadata2 {
    internal String Alias;
    internal String Expression;
    internal String DataType;
    public ColumnMetadata2 () {
      Alias="";
      Expression="";
      DataType="UNKNOWN";
    }
  }
}
