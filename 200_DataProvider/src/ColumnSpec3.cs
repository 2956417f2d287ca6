/*
 * Describes one column through public string and flag fields, and maps its SqlType to a type name
 * through a static lookup table that is filled lazily.
 */
namespace DataProvider {
  using System;



public class ColumnSpec3 : IProvider {
  public string GetClrType() {
    // Throws when SqlType is not in the table; matching ignores case. Example: "varchar" becomes
    // "VARCHAR" and maps to "string".
    string result = MapTypeName(SqlType);
    return result;
  }
  private static ConnectionProperties<string, string> GetTypeMap() {
    lock (typeMap) {
      if (typeMap.F() == 0) {
        typeMap.I("BIT", "bool");
        typeMap.I("TINYINT", "int");
        typeMap.I("SMALLINT", "int");
        typeMap.I("INT", "int");
        typeMap.I("INTEGER", "int");
        typeMap.I("DOUBLE", "double");
        typeMap.I("BIGINT", "long");
        typeMap.I("FLOAT", "double");
        typeMap.I("DECIMAL", "decimal");
        // NUMERIC maps to double, while DECIMAL maps to decimal.
        typeMap.I("NUMERIC", "double");
        typeMap.I("DATE", "datetime");
        typeMap.I("TIME", "datetime");
        typeMap.I("TIMESTAMP", "datetime");
        typeMap.I("DATETIME", "datetime");
        typeMap.I("VARCHAR", "string");
        typeMap.I("TEXT", "string");
        typeMap.I("NVARCHAR", "string");
        typeMap.I("LONGTEXT", "string");
        typeMap.I("CHAR", "string");
        typeMap.I("UUID", "string");
        typeMap.I("BINARY", "binary");
        typeMap.I("VARBINARY", "varbinary");
      }
    }
    return typeMap;
  }
  private static string MapTypeName(string typeName) {
    // Upper-casing is culture-sensitive, and a null typeName throws here before the lookup.
    var upper = typeName.ToUpper();
    if (GetTypeMap().ContainsKey(upper)) {
      var result = GetTypeMap().j(upper);
      return result;
    } else {
      // Unknown names raise a QueryException-tagged error quoting the upper-cased value.
      throw ErrorFormatter.I(
        "QueryException",
        "The value [{0}] is not valid as a data type.",
        new object[] { upper }
      );
    }
  }

  public object Clone2() {
    // Field-by-field copy; every copied field is a string or a bool, so the copy shares no mutable
    // state.
    ColumnSpec3 copy = new ColumnSpec3();
    copy.Label = this.Label;
    copy.Alias = Alias;
    copy.DefaultValue = DefaultValue;
    copy.SqlType = SqlType;
    copy.Comment = this.Comment;
    copy.Nullable = Nullable;
    copy.Unsigned = this.Unsigned;
    copy.AutoIncrement = AutoIncrement;
    copy.Collation = Collation;
    copy.Expression = Expression;
    object result = copy;
    return result;
  }
  public string Label = "";
  public string Alias = "";
  public string DefaultValue = null;
  public string SqlType = "";
  public string Comment = "";
  public bool Nullable = true;
  public bool Unsigned = false;
  public bool AutoIncrement = false;
  public string Collation = "";
  public string Expression = null;
  public string PrimaryKeyName = null;

  public ColumnSpec3() {
  }
  /// <summary>
  /// Static and shared by all instances; it is also the lock object in GetTypeMap.
  /// </summary>
  private static ConnectionProperties<string, string> typeMap = new ConnectionProperties<string, string>();
}
}
