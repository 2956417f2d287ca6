/*
 * Presents each source table as a top-level table plus one child table for each column whose type
 * is a list, set, map or tuple. tr parses every column's type text and fills tables: the top-level
 * table first, then its child tables, each with a path of table name and column name. tl turns
 * each entry into a GFK; child tables carry marker properties that record their shape and source
 * path. yJ finds an entry by name and either hands a top-level table to F.yy or builds parent-key,
 * index and value columns for a child. Only one level of nesting gets a child table, because
 * AddCollectionTables does not recurse.
 */
using System;
using System.Collections.Generic;

namespace rcp240Y {
  internal sealed class CqK : COz {
    private CqC typeParser;
    private Xd typeMapper;
    /// <summary>
    /// The minimum required information for schema distinction when the type is regular table
    /// </summary>
    public static KJV<string> N = new KJV<string>();
    /// <summary>
    /// The minimum required information for schema distinction when the type is relational array
    /// </summary>
    public static KJV<string> dfu = new KJV<string>();
    /// <summary>
    /// The minimum required information for schema distinction when the type is relational map
    /// </summary>
    public static KJV<string> B = new KJV<string>();
    /// <summary>
    /// The minimum required information for schema distinction when the type is relational tuple
    /// </summary>
    public static KJV<string> p = new KJV<string>();
    /// <summary>
    /// Each list holds two strings; ToTable copies one list into a child table's properties
    /// according to that table's shape.
    /// </summary>
    static CqK() {
      
      // normal schema
      N.Add("____INTERNAL_TYPE");
      N.Add("____RELATIONAL_DATAMODEL_ARRAY");
      
      // relational array schema
      dfu.Add("____INTERNAL_TYPE");
      dfu.Add("____RELATIONAL_DATAMODEL_ARRAY_OF_PRIMITIVE_ARRAY");
      
      // relational map schema
      B.Add("____INTERNAL_TYPE");
      B.Add("____RELATIONAL_DATAMODEL_MAP");
      
      // relational tuple schema
      p.Add("____INTERNAL_TYPE");
      p.Add("____RELATIONAL_DATAMODEL_TUPLE");
    }
    /// <summary>
    /// Appended by tr and never cleared; tl and yJ read it in the order it was filled.
    /// </summary>
    private KJV<COz.Qx> tables = new KJV<COz.Qx>();
    public CqK(COF kind, Xd mapper) : base(kind) {
      typeMapper = mapper;
    }
    public override void tr() {
      // The parser and user-type registration are set up once, so user types are registered before
      // any column type is parsed.
      if (typeParser == null) {
        typeParser = new CqC(T);
        UserType[] userTypes = F.tD();
        for (int index = 0; index < userTypes.Length; index++) {
          typeParser.XX(userTypes[index]);
        }
      }
      LoadTables(tables);
    }
    public override GFK[] tl() {
      KJR result = new KJR();
      for (int index = 0; index < tables.mB(); index++) {
        result.L(ToTable(tables.fQ(index)));
      }
      return result.E();
    }
    private void LoadTables(KJV<COz.Qx> result) {
      string[] tableNames = F.tp();
      for (int index = 0; index < tableNames.Length; index++) {
        AddTables(tableNames[index], result);
      }
    }
    private void AddTables(string tableName, KJV<COz.Qx> result) {
      ColumnDefinition[] columns = F.yt(tableName);
      COz.Qx table = new COz.Qx();
      // A top-level table has a one-segment path and keeps every column with its raw type text.
      table.P = new string[] { tableName };
      table.r = new COz.QJ[columns.Length];
      for (int index = 0; index < columns.Length; index++) {
        table.r[index] = new COz.QJ(columns[index].o, COF.T(columns[index].H), columns[index].H, columns[index].d);
      }
      // The top-level table is added before its child tables so that AddCollectionTables can find
      // it as their parent.
      result.Add(table);
      Cbw<string> path = new Cbw<string>();
      path.P(tableName);
      // Each column is parsed and given the path [table, column]; only its own type decides
      // whether a child table is added.
      for (int index = 0; index < columns.Length; index++) {
        ColumnDefinition column = columns[index];
        CyF type = typeParser.X(column.H);
        path.P(column.o);
        AddCollectionTables(type, path, result);
        path.a();
      }
    }
    /// <summary>
    ///  Interpret the Cassandra data type <c>type</c> and add the child table it describes to <c>result</c>.
    /// </summary>
    /// <param name="type">
    ///  Cassandra data type of the column.
    /// </param>
    /// <param name="path">
    ///  Qualified name of the column.
    /// </param>
    /// <param name="result">
    ///  List of table metadata.
    /// </param>
    private void AddCollectionTables(CyF type, Cbw<string> path, KJV<COz.Qx> result) {
      // Returns early when W() is at most 0 or the type is not list, set, map or tuple, so native
      // columns add nothing.
      if (type.W() <= 0) {
        return;
      }
      bool isCollection = "list".Equals(type.X()) || "set".Equals(type.X()) || "map".Equals(type.X());
      bool isTuple = "tuple".Equals(type.X());
      if (!isCollection && !isTuple) {
        return;
      }
      COz.Qx table = new COz.Qx(type.X());
      int depth = path.Y();
      table.P = new string[depth];
      for (int index = 0; index < depth; index++) {
        table.P[index] = path.F(index);
      }
      COz.Qx parent = null;
      // Scans the whole list, so when more than one entry matches, the last one wins.
      for (int index = 0; index < result.mB(); index++) {
        COz.Qx candidate = result.fQ(index);
        if (candidate.L() && candidate.P[0].Equals(path.F(0))) {
          parent = candidate;
        }
      }
      table.T = parent.F();
      if ("map".Equals(type.X())) {
        // A map child has two unnamed columns, key then value; GetColumns names them "key" and
        // "value".
        table.r = new COz.QJ[] {
          new COz.QJ(null, type.X(0), type.W(0).X(), "regular"),
          new COz.QJ(null, type.X(1), type.W(1).X(), "regular")
        };
        result.Add(table);
      } else if ("tuple".Equals(type.X())) {
        table.r = new COz.QJ[type.W()];
        for (int index = 0; index < type.W(); index++) {
          // Tuple columns are named by position, "0", "1" and so on.
          table.r[index] = new COz.QJ(index.ToString(), type.X(index), type.W(index).X(), "regular");
        }
        result.Add(table);
      } else {
        CyF elementType = type.W(0);
        int elementCode = type.X(0);
        // These are exactly the codes Xm gives native type names.
        bool isPrimitive = elementCode == 1 || elementCode == 2 || elementCode == 3 || elementCode == 4 || elementCode == 5 || elementCode == 17 || elementCode == 6 || elementCode == 7 || elementCode == 8 || elementCode == 16 || elementCode == 9 || elementCode == 19 || elementCode == 13 || elementCode == 18 || elementCode == 11 || elementCode == 15 || elementCode == 20 || elementCode == 12 || elementCode == 14;
        if (isPrimitive) {
          table.r = new COz.QJ[1];
          table.r[0] = new COz.QJ(null, type.X(0), type.W(0).X(), "regular");
          result.Add(table);
        } else if (elementCode == 0) {
          int fieldCount = elementType.W();
          table.r = new COz.QJ[fieldCount];
          for (int index = 0; index < fieldCount; index++) {
            table.r[index] = new COz.QJ(elementType.O(index), elementType.X(index), elementType.W(index).X(), "regular");
          }
          result.Add(table);
        }
      }
    }
    
    public override GGw[] yJ(string tableName) {
      COz.Qx table = null;
      for (int index = 0; index < tables.mB(); index++) {
        COz.Qx candidate = tables.fQ(index);
        // The first entry whose name matches is used.
        if (HG.FG(candidate.V(i.Mx), tableName)) {
          table = candidate;
          break;
        }
      }
      if (table == null) {
        return new GGw[0];
      }
      // Top-level tables take their columns from F.yy, not from the stored definitions.
      if (table.L()) {
        return F.yy(tableName);
      }
      return GetColumns(table);
    } 
    public override GCy[] tw() {
      GCy[] result = F.tx();
      return result;
    } 
    public override GCu[] ys(string tableName) {
      GCu[] result = F.yN(tableName);
      return result;
    } 
    public override GFK[] tB() {
      GFK[] result = F.NZ();
      return result;
    }
    private GFK ToTable(COz.Qx table) {
      // A one-segment path is a source table and gets Cql.Q as its properties.
      if (table.P.Length == 1) {
        return new GFK(W, T, table.P[0], "TABLE", null, null, false, Cql.Q); 
      }
      KJV<string> properties = new KJV<string>();
      // One unnamed column means a list or set of a native type, and two unnamed columns mean a
      // map. A tuple's columns are named "0" and up, so tuples are caught by table.f instead.
      // Anything else, such as a list of a user type, gets N.
      if (table.r.Length == 1 && table.r[0].O == null) {
        properties.E(dfu); 
      } else if (table.r.Length == 2 && table.r[0].O == null && table.r[1].O == null) {
        properties.E(B); 
      } else if ("tuple".Equals(table.f)) {
        properties.E(p); 
      } else {
        properties.E(N); 
      } 
      properties.Add("____SOURCE_COLLECTION_NAME");
      properties.Add(table.P[0]);
      // For the path [orders, items], this adds the source name orders and then #0 = items.
      for (int level = 1; level < table.P.Length; level++) {
        properties.Add("____RELATIONAL_DATAMODEL_PATH_OF_ARRAY__#" + (level - 1));
        properties.Add(table.P[level]);
      }
      // The name uses the same HG.us(i.Mx, P) form that GetColumns gives its columns.
      return new GFK(W, T, HG.us(i.Mx, table.P), "TABLE", null, null, false, properties);
    } 
    private void AddParentColumns(ya columns, string tableName, COz.QJ[] parentColumns) {
      for (int index = 0; index < parentColumns.Length; index++) {
        string typeName = COq.L(parentColumns[index].E);
        int dataType = COq.I(parentColumns[index].E);
        // Ordinals start at 0 with no offset, so GetColumns has to call this first, on an empty
        // set. Each column name gets the prefix "P_", and the parent's name and raw code are
        // recorded as attributes.
        Ksi size = typeMapper.F(dataType, dataType == 16 ? i.dep : -1, -1, -1);
        int columnSize = size.n;
        int precision = size.byy;
        int scale = size.L;
        if (dataType == 7) {
          precision = i.deq;
          columnSize = i.deq;
          scale = i.der; 
        } 
        KJV<string> attributes = new KJV<string>();
        attributes.Add("SystemDataType");
        attributes.Add(typeName);
        attributes.Add(COz.A);
        attributes.Add(parentColumns[index].O);
        attributes.Add(COz.U);
        attributes.Add(parentColumns[index].E + ""); 
        GGw column = new GGw(index, W, T, tableName, "P_" + parentColumns[index].O, dataType, -1, columnSize, precision, scale, false, false, false, false, true, true, false, null, null, attributes); 
        columns.L(column);
      }
    } 
    private void AddIndexColumn(ya columns, string tableName) {
      // Its ordinal comes from columns.X() after the parent columns, so the index column sits
      // right after them.
      GGw column = new GGw(columns.X(), W, T, tableName, "_index", 11, -1, XO.V(11), XO.F(11, -1), XO.M(11), false, false, false, false, true, false, false, null, null, null);
      columns.L(column); 
    } 
    private void AddValueColumns(ya columns, COz.QJ[] values, string tableName) {
      // Ordinals continue after the parent and index columns. The varint override, the "empty"
      // skip and the type-7 precision override work as in CqG.AddColumns.
      int offset = columns.X();
      for (int index = 0; index < values.Length; index++) {
        string typeName = COq.L(values[index].E); 
        int dataType = COq.I(values[index].E);
        if (values[index].E == 14 && i.dev) {
          dataType = 16; 
        } 
        Ksi size = typeMapper.F(dataType, dataType == 16 ? i.dep : -1, -1, -1);
        int columnSize = size.n;
        int precision = size.byy;
        int scale = size.L;
        bool isFrozen = COF.dfm.Equals(values[index].l);
        bool isIntType = false;
        if (HG.FG("empty", values[index].X)) {
          continue;
        }
        if (COF.i.Equals(values[index].X)) {
          isIntType = true; 
        } 
        if (dataType == 7) {
          precision = i.deq; 
          columnSize = i.deq; 
          scale = i.der; 
        } 
        KJV<string> attributes = new KJV<string>();
        if (isFrozen) {
          attributes.Add(COF.m); 
          attributes.Add(COF.m);
        } 
        if (isIntType) {
          attributes.Add(COF.X); 
          attributes.Add(COF.X);
        } 
        attributes.Add("SystemDataType"); 
        attributes.Add(typeName); 
        // Each value column also records its own name and raw type code as attributes.
        attributes.Add(COz.A);
        string columnName = values[index].O;
        attributes.Add(columnName);
        attributes.Add(COz.U);
        attributes.Add(values[index].E + "");
        GGw column = new GGw(index + offset, W, T, tableName, columnName, dataType, -1, columnSize, precision, scale, false, false, false, false, false, false, false, null, null, attributes);
        columns.L(column);
      }
    }
    private GGw[] GetColumns(COz.Qx table) {
      string tableName = HG.us(i.Mx, table.P);
      COz.QJ[] parentColumns = table.F();
      // The order matters: parent columns, then the index column, then value columns, because each
      // step bases its ordinals on what is already there.
      ya columns = new ya();
      AddParentColumns(columns, tableName, parentColumns);
      AddIndexColumn(columns, tableName);
      if (table.r.Length == 1 && table.r[0].O == null) {
        // A list or set has one value column, named after the last path segment; the path [orders,
        // tags] gives a column called tags.
        COz.QJ[] values = {new COz.QJ(table.P[table.P.Length - 1], table.r[0].E, table.r[0].X, table.r[0].l)};
        AddValueColumns(columns, values, tableName); 
      } else if (table.r.Length == 2 && table.r[0].O == null && table.r[1].O == null) {
        // Map columns are renamed "key" and "value", keeping their stored codes and types.
        COz.QJ[] values = {new COz.QJ("key", table.r[0].E, table.r[0].X, table.r[0].l), new COz.QJ("value", table.r[1].E, table.r[1].X, table.r[1].l)};
        AddValueColumns(columns, values, tableName); 
      } else if ("tuple".Equals(table.f)) {
        // Tuples keep their positional names, and the other shapes keep their field names.
        AddValueColumns(columns, table.r, tableName);
      } else {
        AddValueColumns(columns, table.r, tableName);
      }
      GGw[] result = columns.S();
      return result; 
    }
  }
}
