/*
 * Presents each source table as one flat set of columns, with nested types spread into dotted leaf
 * names. tr parses every column's type text and walks it with Flatten, collecting one QK per leaf
 * path, and caches the array by table name. yJ later turns a cached array into GGw descriptors
 * through AddColumns. tr must run first; until then yJ returns an empty array for every table. A
 * list or set is repeated a fixed number of times only when the FlattenArrays setting is a
 * positive whole number. tl, tw, ys and tB pass straight through to F.
 */
using System;

namespace rcp240Y {
  internal sealed class CqG : COz {
    private Xd typeMapper;
    private CqC typeParser;
    /// <summary>
    /// Written by tr and read by yJ; the key is the table name as F.tp returned it.
    /// </summary>
    private Gtt<string, CqG.QK[]> flattenedColumns = new Gtt<string, CqG.QK[]>();
    private CqG.FlattenArraysSetting flattenSetting;
    public CqG(COF kind, Xd mapper, mV settings) : base(kind) {
      typeMapper = mapper;
      // The setting is read once, so a changed FlattenArrays value affects only new instances.
      flattenSetting = CqG.FlattenArraysSetting.V(settings);
    }

    public override void tr() {
      // The parser and user-type registration are set up once; later tr calls reuse them but
      // flatten every table again.
      if (typeParser == null) {
        typeParser = new CqC(T); 
        UserType[] userTypes = F.tD();
        for (int index = 0; index < userTypes.Length; index++) {
          typeParser.XX(userTypes[index]);
        }
      }
      string[] tableNames = F.tp();
      foreach (string tableName in tableNames) {
        ColumnDefinition[] columns = F.yt(tableName);
        KJV<CqG.QK> flattened = new KJV<CqG.QK>();
        // Used as a stack: each column name is pushed before Flatten and popped after, so the next
        // column starts from an empty path.
        Cbw<string> path = new Cbw<string>();
        for (int index = 0; index < columns.Length; index++) {
          ColumnDefinition column = columns[index];
          path.P(column.o);
          CyF type = typeParser.X(column.H);
          // Captured before Flatten, so last + 1 addresses the first entry that Flatten appends
          // for this column.
          int last = flattened.mB() - 1;
          Flatten(COF.T(column.H), type, path, flattened);
          // Only then is the column's d value copied over the default "regular" on that entry.
          if (type.W() == 0) {
            flattened.fQ(last + 1).b = column.d;
          }
          path.a();
        }
        flattenedColumns.n(tableName, flattened.j(typeof(CqG.QK)));
      }
    }
    private void Flatten(int typeCode, CyF type, Cbw<string> path, KJV<CqG.QK> result) {
      // 32 and 34 are the codes Xm gives list and set. With S = 2, a column tags gets paths [tags,
      // 0] and [tags, 1], each flattened from the element type. With S at -1 or 0, these types
      // fall through to the branches below.
      if ((typeCode == 32 || typeCode == 34) && flattenSetting.S > 0) {
        for (int index = 0; index < flattenSetting.S; index++) {
          path.P(index.ToString());
          Flatten(type.X(0), type.W(0), path, result);
          path.a();
        }
      } else if (type.O() == 0) {
        CqG.QK column = new CqG.QK();
        column.k = typeCode;
        column.t = type.X();
        // The path stack changes after this call, so its current segments are copied into a new
        // array.
        int depth = path.Y();
        column.i = new string[depth];
        for (int index = 0; index < depth; index++) {
          column.i[index] = path.F(index);
        }
        result.Add(column);
      } else {
        // Each child pushes its own name, so a user-type field street under column addr gets the
        // path [addr, street].
        for (int index = 0; index < type.W(); index++) {
          string fieldName = type.O(index);
          path.P(fieldName);
          Flatten(type.X(index), type.W(index), path, result);
          path.a();
        }
      }
    } 
    private void AddColumns(ya columns, string tableName, CqG.QK[] flattened) {
      // Ordinals continue from the value columns.X() had before this loop.
      int offset = columns.X();
      for (int index = 0; index < flattened.Length; index++) {
        string typeName = COq.L(flattened[index].k);
        int dataType = COq.I(flattened[index].k);
        // Code 14 is what Xm gives "varint"; when i.dev is set, its data type is replaced by 16.
        if (flattened[index].k == 14 && i.dev) {
          dataType = 16; 
        } 
        Ksi size = typeMapper.F(dataType, dataType == 16 ? i.dep : -1, -1, -1);
        int columnSize = size.n;
        int precision = size.byy;
        int scale = size.L;
        bool isFrozen = COF.dfm.Equals(flattened[index].b);
        bool isIntType = false;
        // Entries whose type name matches "empty" produce no column.
        if (HG.FG("empty", flattened[index].t)) {
          continue;
        } 
        if (COF.i.Equals(flattened[index].t)) {
          isIntType = true; 
        } 
        // For data type 7, the mapper's precision, size and scale are replaced with the values
        // from i.deq and i.der.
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
        // The leaf path is joined with dots, so [tags, 0] becomes the column name "tags.0".
        string columnName = CqG.FlattenArraysSetting.b(flattened[index].i);
        GGw column = new GGw(index + offset, W, T, tableName, columnName, dataType, -1, columnSize, precision, scale, false, false, false, false, false, false, false, null, null, attributes);
        columns.L(column);
      }
    }
    public override GFK[] tl() {
      GFK[] result = F.Ns();
      return result;
    }
    public override GGw[] yJ(string tableName) {
      if (!flattenedColumns.ContainsKey(tableName)) {
        return new GGw[0];
      }
      CqG.QK[] flattened = flattenedColumns.F(tableName);
      ya columns = new ya();
      AddColumns(columns, tableName, flattened);
      return columns.S();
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

    internal sealed class QK {
      /// <summary>
      ///  Path of names that make up the flattened column.
      /// </summary>
      public string[] i;
      /// <summary>
      ///  Contains the cql type value of the field to be flattened.
      /// </summary>
      public int k;
      /// <summary>
      /// Stays "regular" unless tr copies a column's d value here; AddColumns compares it with
      /// COF.dfm.
      /// </summary>
      public string b = "regular";
      /// <summary>
      ///  Contains the type of the field to be flattened.
      /// </summary>
      public string t;
    }
    private sealed class FlattenArraysSetting  {
      public CqG.FlattenArraysEntry[] C;
      /// <summary>
      ///  Number of array elements to flatten.
      /// </summary>
      public int S = -1;
      /// <summary>
      /// A whole number sets S. Otherwise the value is read as comma-separated "path=count"
      /// entries; an entry without "=" is skipped, and S stays -1.
      /// </summary>
      public static CqG.FlattenArraysSetting V(mV settings) {
        // Any text that int.Parse rejects, such as "a.b=2", falls through to the entry form. A
        // malformed count inside an entry throws from int.Parse, and a parse failure in a path
        // comes back wrapped with a null message. A skipped entry leaves a null slot in C.
        string value = settings.wp("FlattenArrays");
        CqG.FlattenArraysSetting setting = new CqG.FlattenArraysSetting();
        try { 
          setting.S = int.Parse(value); 
          return setting; 
        } catch (Exception) { }

        string[] entries = HG.uY(value, ',');
        setting.C = new CqG.FlattenArraysEntry[entries.Length];
        for (int index = 0; index < setting.C.Length; index++) {
          CqG.FlattenArraysEntry entry = new CqG.FlattenArraysEntry();
          string[] parts = HG.uY(entries[index], '=');
          if (parts.Length < 2) {
            continue;
          }
          entry.D = int.Parse(parts[1]);
          
          try {
            entry.M = HG.uc(parts[0], '.');
          } catch (ad ex) {
            throw new Exception(null, ex);
          }
          
          setting.C[index] = entry; 
        }
        return setting;  
      } 
      /// <summary>
      ///  Convert the input string array <c>parts</c> to <c>.</c> separated qualified string and return it.
      /// </summary>
      /// <param name="parts">
      ///  qualified name of column
      /// </param>
      public static string b(string[] parts) {
        // For example, ["tags", "0"] gives "tags.0", and an empty array gives an empty string.
        CbO builder = new CbO(); 
        foreach (string part in parts) {
          if (builder.W() > 0) {
            builder.iN('.'); 
          }
          builder.iN(part);
        }
        string result = builder.ToString();
        return result;
      }
    }
    /// <summary>
    /// One "path=count" entry parsed by V: D holds the count and M holds the dot-split path.
    /// </summary>
    private sealed class FlattenArraysEntry {
      public int D = -1;
      public object[] M;
    }
  }
}
