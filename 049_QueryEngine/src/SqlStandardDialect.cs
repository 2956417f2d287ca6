/*
 * Renders standard SQL column definitions and the trailing PRIMARY KEY / UNIQUE clause for a
 * table. Names are normalized and quoted through the ReplacementTemplate given to SetFormatter, so
 * that call must come before either render method. A column's type name is matched, ignoring case,
 * against the static name lists to pick one of six groups. A name found in none of them is
 * translated through DATATYPE_MAP and looked up again, and a type still unknown raises an error.
 * The group decides which of Precision and Scale reach BuildTypeClause.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace QueryEngine {
/// <summary>
/// Standard SQL rendering of column definitions and key constraints.
/// </summary>
internal class SqlStandardDialect : SqlDialect2 {
    /// <summary>
    /// Used by RenderJoin, RenderList and GetFormat; it stays null until SetFormatter runs.
    /// </summary>
    private ReplacementTemplate formatter;
    public void SetFormatter(ReplacementTemplate ns) {
       formatter = ns;
    }

    public override ReplacementTemplate GetFormat() {
        ReplacementTemplate ns = formatter;
        return ns;
    }

    /// <summary>
    /// Gets the SQL "definition" of the column.  Does not include constraints.
    /// </summary>
    public override string RenderJoin(ColumnDefinition2 column) {
      // The name goes through IdentifierQuoter2.Normalize and then the formatter's Quote, the same
      // two steps RenderList applies.
      string name = IdentifierQuoter2.Normalize(column.Name, formatter);
      name = formatter.Quote(name);
      string datatype = column.DataType;
      string param1 = column.Precision;
      string param2 = column.Scale;
      // Missing or non-numeric precision becomes 0, which makes the CHARACTER, BIT and BINARY
      // groups drop the length: VARCHAR with Precision "abc" gives plain VARCHAR.
      int param1int = StringUtil.ToInt(param1, 0);
      int typeConst = GetTypeConstant(datatype);
      // Of the DATATYPE_MAP keys, only BINARY and DOUBLE miss the lists, and they become BLOB and
      // DOUBLE PRECISION. If the map has no entry, datatype turns null and typeConst stays ERROR,
      // which reaches the throw below.
      if (typeConst == ERROR) {
        datatype = MapDatatype(datatype);
        if (null != datatype) {
          typeConst = GetTypeConstant(datatype);
        }
      }
      string datatypeClause;
      // Length-style types keep Precision only when it parses to a positive number: VARCHAR with
      // "50" gives VARCHAR(50), and with "0" gives VARCHAR.
      if (CHARACTER == typeConst) {
        if (param1int > 0) {
          datatypeClause = BuildTypeClause(datatype, param1, null);
        } else {
          datatypeClause = BuildTypeClause(datatype, null, null);
        }
      } else if (TINYINT == typeConst) {
          datatypeClause = BuildTypeClause(datatype, null, null);
      } else if (DOUBLE == typeConst) {
          datatypeClause = BuildTypeClause(datatype, param1, param2);
      } else if (BIT == typeConst) {
          if (param1int > 0) {
              datatypeClause = BuildTypeClause(datatype, param1, null);
          } else {
              datatypeClause = BuildTypeClause(datatype, null, null);
          }
      } else if (BINARY == typeConst) {
        if (param1int > 0) {
          datatypeClause = BuildTypeClause(datatype, param1, null);
        } else {
          datatypeClause = BuildTypeClause(datatype, null, null);
        }
      } else if (DATETIME == typeConst) {
        datatypeClause = BuildTypeClause(datatype, null, null);
      } else {
        // The message reports the column's original DataType, because datatype may be null by now.
        string source = "SQL Standard Dialect";
        string message = "Unknown datatype: {0}.";
        object[] args = new object[1];
        args[0] = column.DataType;
        throw ErrorFactory.Create(source,message,args);
      }
      string defaultClause = "";
      if (!StringUtil.IsNullOrEmpty(column.DefaultValue)) {
        defaultClause = "DEFAULT " + column.DefaultValue;
      }
      string notnull = "";
      // A primary key column never gets NOT NULL here, even when Nullable is false.
      if (!column.PrimaryKey && !column.Nullable) {
        notnull = "NOT NULL";
      }
      
      // Parts are joined as name, type, DEFAULT, NOT NULL. A non-key, non-nullable INTEGER column
      // with default 0 gives the quoted name, then INTEGER DEFAULT 0 NOT NULL, with the default
      // text copied verbatim.
      TextBuilder buffer = new TextBuilder();
      buffer.Append(name);
      buffer.Append(" ").Append(datatypeClause);
      if (!StringUtil.IsNullOrEmpty(defaultClause)) {
        buffer.Append(" ").Append(defaultClause);
      }
      if (!StringUtil.IsNullOrEmpty(notnull)) {
        buffer.Append(" ").Append(notnull);
      }
      return buffer.ToString();
    }

    /// <summary>
    /// Creates the SQL statement fragment for a column listing
    /// </summary>
    /// <param name="columns">The available columns</param>
    /// <returns>The SQL statement</returns>
    public override string RenderList(ColumnList<ColumnDefinition2> columns) {
      TextBuilder pkBuffer = new TextBuilder();
      TextBuilder uniqueBuffer = new TextBuilder();

      // A single pass fills both buffers, so a column that is both a key and unique is listed in
      // each. The finally block disposes the enumerator even when quoting a name throws.
      ItemSequence<ColumnDefinition2> enumerator = columns.GetEnumerator();
      try {
        while (enumerator.MoveNext()) {
          ColumnDefinition2 column = enumerator.Current;
          if (column.PrimaryKey || column.Unique) {
            string name = IdentifierQuoter2.Normalize(column.Name, formatter);
            name = formatter.Quote(name);
            if (column.PrimaryKey) {
              if (pkBuffer.Length() > 0) {
                pkBuffer.Append(", ");
              }
              pkBuffer.Append(name);
            }
            if (column.Unique) {
              if (uniqueBuffer.Length() > 0) {
                uniqueBuffer.Append(", ");
              }
              uniqueBuffer.Append(name);
            }
          }
        }
      } finally {
        if (enumerator != null) {
          ((System.IDisposable)enumerator).Dispose();
        }
      }

      // The result is PRIMARY KEY(...) followed by UNIQUE(...), separated by a comma when both are
      // present, e.g. PRIMARY KEY(a, b), UNIQUE(c) with quoted names.
      TextBuilder buffer = new TextBuilder();
      if (pkBuffer.Length() > 0) {
        buffer.Append("PRIMARY KEY(").Append(pkBuffer.ToString()).Append(")");
      }
      if (uniqueBuffer.Length() > 0) {
        if (pkBuffer.Length() > 0) {
          buffer.Append(", ");
        }
        buffer.Append("UNIQUE(").Append(uniqueBuffer.ToString()).Append(")");
      }

      // When no column is a key or unique, the result is null, not an empty string.
      return buffer.Length() > 0 ? buffer.ToString() : null;
    }

    // Datatype constants to use on the switch statement for determining type
    private static readonly int CHARACTER = 1;
    private static readonly int TINYINT = 2;
    private static readonly int DOUBLE = 3;
    private static readonly int BIT = 4;
    private static readonly int BINARY = 5;
    private static readonly int DATETIME = 6;
    private static readonly int ERROR = -1;

    /// <summary>
    /// GetTypeConstant tests these lists in order and stops at the first match; comparison ignores
    /// case, so "varchar" is found here.
    /// </summary>
    private static string[] scale0Data = {"CHAR", "CHARACTER", "VARCHAR",
        "CHARACTER VARYING", "CHAR VARYING", "NCHAR", "NATIONAL CHAR",
        "NATIONAL CHARACTER", "NCHAR VARYING", "NATIONAL CHAR VARYING",
        "NATIONAL CHARACTER VARYING"};
    private static string[] scale0NoParamsData = {"SMALLINT", "INT",
        "INTEGER", "REAL", "DOUBLE PRECISION", "BIGINT"};
    private static string[] scale2Data = {"FLOAT", "DEC", "DECIMAL",
        "NUMERIC"};
    private static string[] scale0BitData = {"BIT", "BIT VARYING"};
    private static string[] scale0BlobData = {"BLOB", "BINARY LARGE OBJECT"};
    private static string[] scaleDateData = {"DATE", "TIME", "TIMESTAMP"};

    /// <summary>
    /// The array holds pairs: each even index is an accepted name and the next index is its
    /// replacement. It is consulted only after a failed lookup, so entries whose key already sits
    /// in a type list never change the result.
    /// </summary>
    private static string[] DATATYPE_MAP = {
        "VARCHAR", "VARCHAR",
        "BIT", "BIT",
        "BINARY", "BLOB",
        "BIGINT", "BIGINT",
        "INTEGER", "INTEGER",
        "SMALLINT", "SMALLINT",
        "FLOAT", "FLOAT",
        "DOUBLE", "DOUBLE PRECISION",
        "DECIMAL", "DECIMAL",
        "DATE", "DATE",
        "TIME", "TIME",
        "TIMESTAMP", "TIMESTAMP",
    };

    /// <summary>
    /// Gets the const specified for the datatype given
    /// </summary>
    /// <param name="datatype">The datatype to look for</param>
    /// <returns>a search constant</returns>
    private static int GetTypeConstant(string datatype) {
      if (ContainsIgnoreCase(scale0Data, datatype)) {
        return CHARACTER;
      }
      if (ContainsIgnoreCase(scale0NoParamsData, datatype)) {
        return TINYINT;
      }
      if (ContainsIgnoreCase(scale2Data, datatype)) {
        return DOUBLE;
      }
      if (ContainsIgnoreCase(scale0BitData, datatype)) {
        return BIT;
      }
      if (ContainsIgnoreCase(scale0BlobData, datatype)) {
        return BINARY;
      }
      if (ContainsIgnoreCase(scaleDateData, datatype)) {
        return DATETIME;
      }
      return ERROR;
    }

    /// <summary>
    /// Gets the datatype from the given mapping
    /// </summary>
    /// <param name="datatype">The datatype to look for</param>
    /// <returns>the datatype to use</returns>
    private static string MapDatatype(string datatype) {
      // Null or empty input returns null without scanning; the loop steps by two so that only keys
      // are compared.
      if (!StringUtil.IsNullOrEmpty(datatype)) {
        for (int i = 0; i < DATATYPE_MAP.Length; i += 2) {
          if (StringUtil.EqualsIgnoreCase(datatype,DATATYPE_MAP[i])) {
            return DATATYPE_MAP[i + 1];
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Constructs a datatype clause from data
    /// </summary>
    private static string BuildTypeClause(string datatype, string param1, string param2) {
      // Param2 is written only inside Param1's parentheses: ("DECIMAL", "10", null) gives
      // DECIMAL(10), and ("DECIMAL", null, "2") gives DECIMAL.
      TextBuilder buffer = new TextBuilder();
      buffer.Append(datatype);
      if (!StringUtil.IsNullOrEmpty(param1)) {
        buffer.Append("(").Append(param1);
        if (!StringUtil.IsNullOrEmpty(param2)) {
          buffer.Append(", ").Append(param2);
        }
        buffer.Append(")");
      }
      return buffer.ToString();
    }

    /// <summary>
    /// Tests to see if the data value is in the array (not case sensitive).
    /// </summary>
    private static bool ContainsIgnoreCase(string[] mydata, string datatype) {
      if (mydata != null && datatype != null) {
        foreach (string str in mydata) {
          if (StringUtil.EqualsIgnoreCase(str, datatype)) {
            return true;
          }
        }
      }
      return false;
    }
}
}
