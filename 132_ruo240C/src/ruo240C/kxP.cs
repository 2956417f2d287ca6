using System;
using ruo240C;

namespace ruo240C {
  /// <summary>
  /// Base metadata implementation class for a specific connection.
  /// </summary>
  internal abstract class KxP {
    protected internal readonly KdE t;
    protected internal readonly Cm A;
    protected internal readonly KWi K;
    protected internal readonly xJ E;
    protected internal readonly int I = -1;

    /// <summary>
    /// Create a new metadata object for a specific connection.
    /// </summary>
    public KxP(Cm dbc, KdE gen, KWi con) {
      A=dbc;
      t=gen;
      K=con;
      E=dbc.lo();
    }

    internal abstract GGB[] wo(string catalog, string schema, string table);

    internal abstract GKl[] wJ(string catalog, string schema, string procedure);

    internal abstract GGY[] Pu(string catalog, string schema, string table, int scope);

    internal abstract GGH[] wi(string catalog, string schema, string table);

    internal abstract GKm[] Ro(string catalog, string table);

    internal abstract GKJ[] wu(string catalog, string schema, string table);

    internal abstract GKP[] PT(string catalog, string schema, string procedure, string[] paraNames);

    internal abstract GKa[] ua(string schemaName);

    internal abstract Gvz[] BZ();

    internal abstract GKm[] wT(string p0, string p1, string p2);

    internal abstract GKJ[] wB(string p0, string p1, string p2);

    /// <summary>
    /// Unlike Convert.ToString, a null value gives null here, not an empty string.
    /// </summary>
    internal static string H(object value) {
      if(value == null){
        return null;
      }
      else{
        return value.ToString();
      }
    }

    /// <summary>
    /// Being static and nested, its helpers are called as KxP.cq.f and KxP.cq.I with no KxP
    /// instance.
    /// </summary>
    internal static class cq{
      /// <summary>
      /// Each non-null part goes to iJ between two double-quote strings, with embedded quotes
      /// doubled by Replace, so a"b becomes a""b; a dot is passed before a part only when sb.I() is
      /// positive, and a null part makes no iJ calls.
      /// </summary>
      public static string f(string part1, string part2, string part3, string part4) {
        KOO sb = new KOO();
        if(part1 != null) {
          sb.iJ("\"").iJ(part1.Replace("\"", "\"\"")).iJ("\"");
        }
        if (part2 != null) {
          if(sb.I() > 0){
            sb.iJ(".");
          }
          sb.iJ("\"").iJ(part2.Replace("\"", "\"\"")).iJ("\"");
        }
        if (part3 != null) {
          if(sb.I() > 0){
            sb.iJ(".");
          }
          sb.iJ("\"").iJ(part3.Replace("\"", "\"\"")).iJ("\"");
        }
        if (part4 != null) {
          if(sb.I() > 0){
            sb.iJ(".");
          }
          sb.iJ("\"").iJ(part4.Replace("\"", "\"\"")).iJ("\"");
        }
        return sb.ToString();
      }

      /// <summary>
      /// Tests run top to bottom and the first UK.Xd match returns; an " identity" suffix maps to
      /// its base type's code, and several names share a code, such as numeric, decimal, money and
      /// smallmoney all giving 7.
      /// </summary>
      public static int I(System.String typeName) {
        if(UK.Xd("bigint", typeName) || UK.Xd("bigint identity", typeName)) {
          return 12; // BIGINT
        }
        if(UK.Xd("numeric", typeName) || UK.Xd("numeric identity", typeName)) {
          return 7; // DECIMAL
        }
        if(UK.Xd("bit", typeName)) {
          return 3; // BIT
        }
        if(UK.Xd("smallint", typeName) || UK.Xd("smallint identity", typeName)) {
          return 10;	// SMALLINT
        }
        if(UK.Xd("decimal", typeName) || UK.Xd("decimal identity", typeName)) {
          return 7;	// DECIMAL
        }
        if(UK.Xd("smallmoney", typeName)) {
          return 7;	// DECIMAL
        }
        if(UK.Xd("money", typeName)) {
          return 7;	// DECIMAL
        }
        if(UK.Xd("int", typeName) || UK.Xd("int identity", typeName)) {
          return 11;	// INTEGER
        }
        if(UK.Xd("tinyint", typeName) || UK.Xd("tinyint identity", typeName)) {
          return 14;	// TINYINT
        }
        if(UK.Xd("UniqueIdentifier", typeName)) {
          return 9;
        }
        if(UK.Xd("float", typeName)) {
          return 15; // FLOAT
        }
        if(UK.Xd("real", typeName)) {
          return 15; // FLOAT
        }
        if(UK.Xd("date", typeName)) {
          return 5;
        }
        if(UK.Xd("datetimeoffset", typeName)) {
          return 6; // TIMESTAMP
        }
        if(UK.Xd("datetime2", typeName)) {
          return 6; // TIMESTAMP
        }
        if(UK.Xd("smalldatetime", typeName)) {
          return 6; // TIMESTAMP
        }
        if(UK.Xd("datetime", typeName)) {
          return 6; // TIMESTAMP
        }
        if(UK.Xd("time", typeName)) { //TIME
          return 17;
        }
        if(UK.Xd("char", typeName)) {
          return 16; // WCHAR
        }
        if(UK.Xd("varchar", typeName)) {
          return 16; // WCHAR
        }
        if(UK.Xd("text", typeName)) {
          return 16; // WCHAR
        }
        if(UK.Xd("nchar", typeName)) {
          return 16;
        }
        if(UK.Xd("nvarchar", typeName)) {
          return 16;
        }
        if(UK.Xd("ntext", typeName)) {
          return 16;
        }
        if(UK.Xd("binary", typeName)) {
          return 1; // BINARY
        }
        if(UK.Xd("varbinary", typeName)) {
          return 1; // BINARY
        }
        if(UK.Xd("image", typeName)) {
          return 1; // BINARY
        }
        if(UK.Xd("timestamp", typeName) || UK.Xd("rowversion", typeName)) {
          return 1; // BINARY
        }
        if(UK.Xd("xml", typeName)) {
          return 16; // WCHAR
        }
        if(UK.Xd("sql_variant", typeName)) {
          return 1; // BINARY
        }
        if (UK.Xd("table", typeName)) {
          return 16; // WCHAR
        }
        if (UK.Xd("hierarchyid", typeName)) {
          return 1; // BINARY
        }
        if (UK.Xd("geography", typeName) || UK.Xd("geometry", typeName)) {
          return 1; // BINARY
        }
        if (UK.Xd("table type", typeName)) {
          return 13; // TABLE
        }
        if (UK.Xd("sysname", typeName)) {
          return 16; // WCHAR
        }
        // cursor is the only listed name that throws: the exception KqO.D returns is thrown
        // instead of a code being returned.
        if (UK.Xd("cursor", typeName)) {
          throw KqO.D(null, "The data type '{0}' is not supported.", typeName);
        }
           
        
        // A name matched by no test above gets -99, a value none of the listed names returns.
        return -99;
      }
    }
  }
}
