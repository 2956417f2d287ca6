using System;

namespace ks230A {
  public class Pog : Pbo {
    /// <summary>
    /// Resolves the data type.
    /// </summary>
    /// <param name="datatype">
    /// the data type.
    /// </param>
    /// <returns>
    /// the resolved data type.
    /// </returns>
    /// <exception cref="PgP">
    /// if an error occurs while resolving the data type.
    /// </exception>
    private static System.String ResolveDataType(System.String datatype) {
      System.String l_resolved;
      // Lookup is case-insensitive on the input because the map keys are all upper case; ToUpper
      // throws on a null type name.
      System.String l_upper = datatype.ToUpper();

      if (DataTypeMap().ContainsKey(l_upper)) {
        l_resolved = DataTypeMap().s(l_upper);
      } else {
        // Unknown type names are rejected rather than passed through.
        throw PgP.b("QueryException",
            "The value [{0}] is not valid as a data type.", l_upper);
      }

      return l_resolved;
    }

    private static Xjj<System.String, System.String> s_dataTypes = new Xjj<System.String, System.String>();

    /// <summary>
    /// Maps database data type names to ADO.NET data type names.
    /// </summary>
    /// <returns>
    /// a map.
    /// </returns>
    private static Xjj<System.String, System.String> DataTypeMap() {
      // The map fills lazily on first use. The lock and the empty check make sure it is filled
      // once when threads race, as long as every access goes through this method.
      lock (s_dataTypes) {
        if (s_dataTypes.b() == 0) {
          s_dataTypes.C("BIT", "bool");
          s_dataTypes.C("TINYINT", "int");
          s_dataTypes.C("SMALLINT", "int");
          s_dataTypes.C("INT", "int");
          s_dataTypes.C("INTEGER", "int");
          s_dataTypes.C("DOUBLE", "double");
          s_dataTypes.C("BIGINT", "long");
          s_dataTypes.C("FLOAT", "double");
          s_dataTypes.C("DECIMAL", "decimal");
          // NUMERIC maps to double while DECIMAL maps to decimal.
          s_dataTypes.C("NUMERIC", "double");
          s_dataTypes.C("DATE", "datetime");
          s_dataTypes.C("TIME", "datetime");
          s_dataTypes.C("TIMESTAMP", "datetime");
          s_dataTypes.C("DATETIME", "datetime");
          s_dataTypes.C("VARCHAR", "string");
          s_dataTypes.C("TEXT", "string");
          s_dataTypes.C("NVARCHAR", "string");
          s_dataTypes.C("LONGTEXT", "string");
          s_dataTypes.C("CHAR", "string");
          s_dataTypes.C("UUID", "string");
          s_dataTypes.C("BINARY", "binary");
          s_dataTypes.C("VARBINARY", "varbinary");
        }
      }

      return s_dataTypes;
    }

    public System.String p = "";
    public System.String bzj = "";
    public System.String H = null;
    public System.String n = "";
    public System.String K = "";
    public System.Boolean u = true;
    public System.Boolean r = false;
    public System.Boolean k = false;
    public System.String V = "";
    public System.String O = null;
    public System.String U = null;

    /// <summary>
    /// Returns the name of the base data type.
    /// </summary>
    /// <returns>
    /// the name of the base data type.
    /// </returns>
    public System.String j() {
      System.String l_datatypeName = ResolveDataType(n);
      return l_datatypeName;
    }

    /// <summary>
    /// U is not copied, so the clone has U reset to null.
    /// </summary>
    public System.Object AD() {
      Pog l_obj = new Pog();

      l_obj.p = p;
      l_obj.bzj = bzj;
      l_obj.H = H;
      l_obj.n = n;
      l_obj.K = K;
      l_obj.u = u;
      l_obj.r = r;
      l_obj.k = k;
      l_obj.V = V;
      l_obj.O = O;

      return l_obj;
    }
  }
} // !ks230A
