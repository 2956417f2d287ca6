/*
 * Holds a column's name, XPath and type rank; the rank starts at -1.
 */
using System;
using System.Xml.Xsl;
namespace Records {
  sealed class KeyColumnInfo {
    internal String ColumnName;
    internal String XPath;
    internal Int32 TypeRank;
    public KeyColumnInfo () {
      ColumnName="";
      XPath="";
      TypeRank=-1;
    }
  }
}
