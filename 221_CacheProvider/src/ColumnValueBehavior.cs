/*
 * Parses a comma-separated list of mode names into one int holding three groups: read modes in
 * bits 16 to 23, update modes in bits 8 to 15 and insert modes in bits 0 to 7. ParseEmpty and
 * ParseNull differ only in the defaults they pass to Build. Build fills any empty group with its
 * default and rejects a group with more than one bit. Blank input returns the shared AllEmpty or
 * AllNull instance.
 */
using System;

namespace CacheProvider {
  internal sealed class ColumnValueBehavior {

    private ColumnValueBehavior(int bits) {
      this.behaviorBits = bits;
    }

    public static ColumnValueBehavior ParseEmpty(string value) {
      if (value == null || value.Length == 0) {
        // The same shared instance is returned for every blank input.
        return ColumnValueBehavior.AllEmpty;
      }

      return Build(value, new int[] { CacheProvider.ColumnValueBehavior.modeValues.Q("READASEMPTY"),
              CacheProvider.ColumnValueBehavior.modeValues.Q("UPDATETOEMPTY"), CacheProvider.ColumnValueBehavior.modeValues.Q("INSERTASEMPTY") });
    }

    public static ColumnValueBehavior ParseNull(string value) {
      if (value == null || value.Length == 0) {
        return ColumnValueBehavior.AllNull;
      }

      return Build(value, new int[] { CacheProvider.ColumnValueBehavior.modeValues.Q("READASNULL"),
              CacheProvider.ColumnValueBehavior.modeValues.Q("UPDATETONULL"), CacheProvider.ColumnValueBehavior.modeValues.Q("INSERTASNULL") });
    }

    /// <summary>
    /// Example: ParseEmpty("ReadAsNull,IgnoreInUpdate") sets 0x10000 and 0x400 and leaves insert
    /// empty. Build then adds INSERTASEMPTY 0x2, yielding 0x10402.
    /// </summary>
    private static ColumnValueBehavior Build(string value, int[] defaults) {
      ColumnValueBehavior behavior = new ColumnValueBehavior(0);
      behavior.ParseModes(value);

      int readBits = behavior.ReadBits();
      if (readBits == 0) {
        behavior.behaviorBits |= defaults[0];
      }
      else {
        // Naming both read modes gives 0x30000, whose read group value 3 has two bits, so it
        // throws. Repeating the same mode sets only one bit and passes.
        if (CountBits(readBits) > 1) {
          throw ExceptionFactory.S("ConnectionException", "Only one value can be specified. Possible values are " +
                  "ReadAsNull and ReadAsEmpty.");
        }
      }

      int updateBits = behavior.UpdateBits();
      if (updateBits == 0) {
        behavior.behaviorBits |= defaults[1];
      }
      else {
        if (CountBits(updateBits) > 1) {
          throw ExceptionFactory.S("ConnectionException", "Only one value can be specified. Possible values are " +
                  "UpdateToNull, UpdateToEmpty, and IgnoreInUpdate.");
        }
      }

      int insertBits = behavior.InsertBits();
      if (insertBits == 0) {
        behavior.behaviorBits |= defaults[2];
      }
      else {
        if (CountBits(insertBits) > 1) {
          throw ExceptionFactory.S("ConnectionException", "Only one value can be specified. Possible values are " +
                  "InsertAsNull, InsertAsEmpty, and IgnoreInInsert.");
        }
      }

      return behavior;
    }

    /// <summary>
    /// Each pass clears the lowest set bit, so the loop runs once per bit; for example, 0x6 gives
    /// 2.
    /// </summary>
    private static int CountBits(int bits) {
      int count = 0;
      while (bits != 0) {
        count++;
        bits &= (bits - 1);
      }
      return count;
    }

    public void ParseModes(string value) {
      // Splits on commas via StringUtil.R and ORs each mode in; bits already set stay set.
      string[] modes = StringUtil.R(value, true, ',');
      foreach (string mode in modes) {
        this.AddMode(mode);
      }
    }

    private void AddMode(string mode) {
      // Names are matched upper-cased, so ReadAsNull and readasnull are the same; an unknown name
      // throws with the original text.
      string key = mode.ToUpper();
      if (!CacheProvider.ColumnValueBehavior.modeValues.ContainsKey(key)) {
        throw ExceptionFactory.S("ConnectionException", "Unknown mode encountered: [{0}]",
                mode);
      }

      this.behaviorBits |= CacheProvider.ColumnValueBehavior.modeValues.Q(key);
    }

    private int ReadBits() {
      // Example: 0x20000 >> 16 is 2, the READASEMPTY bit within the read group.
      int bits = (this.behaviorBits >> 16) & 0xFF;
      return bits;
    }

    private int UpdateBits() {
      int bits = (this.behaviorBits >> 8) & 0xFF;
      return bits;
    }

    private int InsertBits() {
      int bits = this.behaviorBits & 0xFF;
      return bits;
    }

    static ColumnValueBehavior() {
      CacheProvider.ColumnValueBehavior.modeValues = new LookupTable<string, int>();
      CacheProvider.ColumnValueBehavior.modeNames = new LookupTable<int, string>();

      // 0x10101 sets READASNULL, UPDATETONULL and INSERTASNULL; 0x20202 sets the three EMPTY
      // modes.
      CacheProvider.ColumnValueBehavior.AllNull = new CacheProvider.ColumnValueBehavior(0x10101);
      CacheProvider.ColumnValueBehavior.AllEmpty = new CacheProvider.ColumnValueBehavior(0x20202);

      CacheProvider.ColumnValueBehavior.modeValues.I("READASNULL", 0x10000);
      CacheProvider.ColumnValueBehavior.modeValues.I("READASEMPTY", 0x20000);
      CacheProvider.ColumnValueBehavior.modeValues.I("UPDATETONULL", 0x100);
      CacheProvider.ColumnValueBehavior.modeValues.I("UPDATETOEMPTY", 0x200);
      CacheProvider.ColumnValueBehavior.modeValues.I("IGNOREINUPDATE", 0x400);
      CacheProvider.ColumnValueBehavior.modeValues.I("INSERTASNULL", 0x1);
      CacheProvider.ColumnValueBehavior.modeValues.I("INSERTASEMPTY", 0x2);
      CacheProvider.ColumnValueBehavior.modeValues.I("IGNOREININSERT", 0x4);

      CacheProvider.ColumnValueBehavior.modeNames.I(0x10000, "READASNULL");
      CacheProvider.ColumnValueBehavior.modeNames.I(0x20000, "READASEMPTY");
      CacheProvider.ColumnValueBehavior.modeNames.I(0x100, "UPDATETONULL");
      CacheProvider.ColumnValueBehavior.modeNames.I(0x200, "UPDATETOEMPTY");
      CacheProvider.ColumnValueBehavior.modeNames.I(0x400, "IGNOREINUPDATE");
      CacheProvider.ColumnValueBehavior.modeNames.I(0x1, "INSERTASNULL");
      CacheProvider.ColumnValueBehavior.modeNames.I(0x2, "INSERTASEMPTY");
      CacheProvider.ColumnValueBehavior.modeNames.I(0x4, "IGNOREININSERT");
    }

    internal int behaviorBits;
    public static ColumnValueBehavior AllNull;
    public static ColumnValueBehavior AllEmpty;
    private static LookupTable<string, int> modeValues;
    /// <summary>
    /// Reverse of modeValues, mapping a bit value to its mode name.
    /// </summary>
    private static LookupTable<int, string> modeNames;
  }
}
