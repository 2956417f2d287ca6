/*
 * tGD buffers rows and returns them either in insertion order or, when given a key map, grouped by
 * key tuple through KeyIndex. T adds rows and reports whether the limit set by H is still not
 * reached. o selects the group whose key tuple matches a boundary row and rewinds it, and r then
 * returns that group's rows one at a time until it gives null. KeyIndex stores each group in a
 * RowBucket under its tuple's hash, probing forward past other tuples, and converts key values and
 * boundary values to the key column types so that equal tuples meet. BuildFilter turns the stored
 * tuples into an equality or IN condition, and tGK can apply a function to columns of one type and
 * to their literals.
 */
using System.Collections;
using System.Collections.Generic;

namespace rho230R
{
  /// <summary>
  /// readPosition is used only when there is no index, and rowLimit starts at 1.
  /// </summary>
  internal class tGD : LAQ<tyH>
   {
    private int readPosition = 0;
    private int rowLimit = 1;
    private tGS keyIndex = (tGS) null;
    /// <summary>
    /// The index is built only when keyMap has entries; otherwise rows are kept in the list itself.
    /// </summary>
    public tGD(tBG keyMap, Lzy[] keyColumns, Lzy[] boundaryColumns)
    {
      if (keyMap != null && keyMap.N() > 0)
        this.keyIndex = (tGS) new tGD.KeyIndex(keyMap, keyColumns, boundaryColumns);
    }

    /// <summary>
    /// Gives null without an index; otherwise the index builds condition text, limited by maxValues
    /// and optionally wrapped in the named function.
    /// </summary>
    public string e(int maxValues, string functionName, ir connection)
    {
      return this.keyIndex != null ? ((tGD.KeyIndex) this.keyIndex).BuildFilter(new tGK(maxValues, functionName, connection)) : (string) null;
    }

    /// <summary>
    /// In index mode this picks the group for the row's boundary values; the list position is
    /// always rewound, so r restarts in either mode.
    /// </summary>
    public void o(tyH row)
    {
      if (this.keyIndex != null)
        this.keyIndex.hv(row);
      this.readPosition = 0;
    }

    /// <summary>
    /// In list mode this returns the next stored row, or null past the end. In index mode it
    /// returns the next row of the group chosen by o, or null if o chose none.
    /// </summary>
    public tyH r()
    {
      if (this.keyIndex != null)
        return this.keyIndex.kk();
      return this.readPosition + 1 > this.Wa() ? (tyH) null : this.UO(this.readPosition++);
    }

    /// <summary>
    /// Null rows are ignored and give false. Otherwise the row is stored and the result is whether
    /// fewer than rowLimit rows are held. Example: with the default limit 1, the first row makes
    /// the count 1, and 1 &lt; 1 is false.
    /// </summary>
    public bool T(tyH row)
    {
      if (row == null)
        return false;
      if (this.keyIndex != null)
      {
        this.keyIndex.ha(row);
        return this.keyIndex.kR() < this.rowLimit;
      }
      this.Add(row);
      return this.Wa() < this.rowLimit;
    }

    /// <summary>
    /// Zero and negative limits are ignored and the previous limit stays.
    /// </summary>
    public void H(int limit)
    {
      if (limit <= 0)
        return;
      this.rowLimit = limit;
    }

    public int x()
    {
      return this.keyIndex != null ? this.keyIndex.kR() : this.Wa();
    }

    /// <summary>
    /// Index buckets are emptied before the list itself is cleared.
    /// </summary>
    public override void Clear()
    {
      if (this.keyIndex != null)
        this.keyIndex.kq();
      base.Clear();
    }

    /// <summary>
    /// Holds one key tuple as its own values, added through N, and the rows sharing that tuple,
    /// added through vj.
    /// </summary>
    private sealed class RowBucket : tyG, tOz, tyH, IList<typ>, ICollection<typ>, IEnumerable<typ>, IEnumerable
    {
      private LAQ<tyH> rows = new LAQ<tyH>();
      private int cursor = 0;

      public RowBucket(int capacity)
        : base(capacity)
      {
      }

      /// <summary>
      /// The cursor starts at 0, so ll must run before lk for lk to begin at row 0.
      /// </summary>
      public void ll()
      {
        this.cursor = -1;
      }

      public tyH lk()
      {
        ++this.cursor;
        return this.cursor >= this.rows.Wa() ? (tyH) null : this.rows.UO(this.cursor);
      }

      public void vj(tyH row) => this.rows.Add(row);

      public void N(typ value) => this.WU(value);

      /// <summary>
      /// The hash comes from the base tyG; ha and hv start probing from this value.
      /// </summary>
      public override int GetHashCode() => base.GetHashCode();
    }

    /// <summary>
    /// Maps key-value hash codes to buckets. A hash taken by another key tuple is probed forward
    /// until the key values match, so only rows with equal key tuples share a bucket.
    /// </summary>
    private sealed class KeyIndex : tAG<int, tOz>, tGS
   {
    /// <summary>
    /// The key order is fixed once here, so key values, boundary values and the type arrays line up
    /// by index.
    /// </summary>
    private LAQ<tBE> keys;
    private tBG keyMap;
    private tOz activeBucket;
    private int[] keyTypes;
    private int[] keySubTypes;
    private int[] boundaryTypes;
    private int[] boundarySubTypes;
    private int rowCount = 0;

    public KeyIndex(tBG keyMap, Lzy[] keyColumns, Lzy[] boundaryColumns)
    {
      LAQ<tBE> laq = new LAQ<tBE>();
      foreach (tBE key in keyMap.Keys)
        laq.Add(key);
      this.keys = laq;
      this.keyMap = keyMap;
      this.Initialize(keyColumns, boundaryColumns);
    }

    /// <summary>
    /// Samples one row built from each column list to learn the value types on each side. Each side
    /// is later converted to the key types so equal keys hash alike. Both sides must yield the
    /// same number of values.
    /// </summary>
    private void Initialize(Lzy[] keyColumns, Lzy[] boundaryColumns)
    {
      tyH boundaryRow = this.CreateRow(boundaryColumns);
      tyH keyRow = this.CreateRow(keyColumns);
      // keyTypes is still null at this point, so the sampled values are not converted and show the
      // native types of each side.
      tOz boundaryValues = this.GetBoundaryValues(boundaryRow);
      tOz keyValues = this.GetKeyValues(keyRow);
      tMi.o(boundaryValues.Count == keyValues.Count);
      int count = boundaryValues.Count;
      this.keyTypes = new int[count];
      this.keySubTypes = new int[count];
      this.boundaryTypes = new int[count];
      this.boundarySubTypes = new int[count];
      for (int index = 0; index < count; ++index)
      {
        typ boundary = boundaryValues.UO(index);
        this.boundaryTypes[index] = boundary.vt();
        this.boundarySubTypes[index] = boundary.vp();
        typ key = keyValues.UO(index);
        this.keyTypes[index] = key.vt();
        this.keySubTypes[index] = key.vp();
      }
    }

    /// <summary>
    /// Builds a sample row with one tyr.H value per column type; it is used only to learn the value
    /// types.
    /// </summary>
    private tyH CreateRow(Lzy[] columns)
    {
      tyH row = (tyH) new tyG(0);
      foreach (Lzy column in columns)
      {
        typ value = tyr.H(column.x(), this.keyMap.Q());
        row.WU(value);
      }
      return row;
    }

    /// <summary>
    /// For each key, the first range of its first partition supplies an expression that is
    /// evaluated on the row. A key with no partition or range adds no value and does not advance
    /// index. Once the types are known, each value is converted to the key type.
    /// </summary>
    private tOz GetBoundaryValues(tyH row)
    {
      tGD.RowBucket bucket = new tGD.RowBucket(0);
      int index = 0;
      using (WWW<tBE> keyEnumerator = this.keys.P())
      {
        while (keyEnumerator.MoveNext())
        {
          tHt metaColumn = this.keyMap.aU(keyEnumerator.Current);
          using (WWW<tHL> partitions = metaColumn.P())
          {
            if (partitions.MoveNext())
            {
              using (WWW<tHC> ranges = partitions.Current.P())
              {
                if (ranges.MoveNext())
                {
                  tAi q = ranges.Current.N().Q();
                  tMi.c(q != null && (q.vU() || q.mY() >= 0), "Incorrect boundaries");
                  typ value = q.Xn(row);
                  if (this.keyTypes != null)
                  {
                    value = tyr.g(value, this.keyTypes[index], this.keySubTypes[index], this.keyMap.Q());
                    ++index;
                  }
                  bucket.N(value);
                }
              }
            }
          }
        }
      }
      return bucket;
    }

    private tOz GetKeyValues(tyH row)
    {
      tGD.RowBucket bucket = new tGD.RowBucket(0);
      int index = 0;
      using (WWW<tBE> keyEnumerator = this.keys.P())
      {
        while (keyEnumerator.MoveNext())
        {
          tBE key = keyEnumerator.Current;
          tAi q = key.Q();
          tMi.c(q != null && q.mY() >= 0, "Incorrect keys");
          typ value = key.Q().Xn(row);
          // Key values are converted to key types, like boundary values, so both
          // sides compare in one form.
          if (this.keyTypes != null)
          {
            value = tyr.g(value, this.keyTypes[index], this.keySubTypes[index], this.keyMap.Q());
            ++index;
          }
          bucket.N(value);
        }
      }
      return bucket;
    }

    /// <summary>
    /// Example: if tuples A and B both hash to 42 and A arrived first, A sits at 42 and B at 43. A
    /// later row with tuple B probes 42, finds A, moves on and joins the bucket at 43.
    /// </summary>
    public void ha(tyH row)
    {
      tOz bucket = this.GetKeyValues(row);
      int hashCode = bucket.GetHashCode();
      while (this.ContainsKey((object) hashCode) && !KeyIndex.SameKeys(this.o(hashCode), bucket))
        ++hashCode;
      if (!this.ContainsKey((object) hashCode))
        this.e(hashCode, bucket);
      else
        bucket = this.o(hashCode);
      bucket.vj(row);
      ++this.rowCount;
    }

    /// <summary>
    /// Probes the same way as ha, so a boundary row finds the bucket whose key tuple equals its
    /// converted values. That bucket is rewound; with no match there is no active bucket, and kk
    /// returns null.
    /// </summary>
    public void hv(tyH row)
    {
      // An empty index has no bucket to select, so the active bucket is cleared.
      if (this.kR() == 0)
      {
        this.activeBucket = (tOz) null;
        return;
      }
      tOz bucket = this.GetBoundaryValues(row);
      int hashCode = bucket.GetHashCode();
      while (this.ContainsKey((object) hashCode) && !KeyIndex.SameKeys(this.o(hashCode), bucket))
        ++hashCode;
      if (this.ContainsKey((object) hashCode))
      {
        this.activeBucket = this.o(hashCode);
        this.activeBucket.ll();
      }
      else
        this.activeBucket = (tOz) null;
    }

    /// <summary>
    /// Values are compared with object.Equals on vF(), so their types must agree: a boxed int 1 and
    /// a long 1 are not equal, which is why both sides are first converted to the key types.
    /// </summary>
    private static bool SameKeys(tOz left, tOz right)
    {
      if (left.Count != right.Count)
        return false;
      for (int index = 0; index < left.Count; ++index)
      {
        if (!object.Equals(left.UO(index).vF(), right.UO(index).vF()))
          return false;
      }
      return true;
    }

    public tyH kk() => this.activeBucket == null ? (tyH) null : this.activeBucket.lk();

    /// <summary>
    /// Resets the row count along with the buckets and the map.
    /// </summary>
    public void kq()
    {
      foreach (tOz bucket in this.Values)
        bucket.Clear();
      this.Clear();
      this.rowCount = 0;
    }

    public int kR() => this.rowCount;

    /// <summary>
    /// No filter is built when the limit is non-negative and e() exceeds it.
    /// </summary>
    public string BuildFilter(tGK filter)
    {
      if (filter.r() >= 0 && this.e() > filter.r())
        return (string) null;
      LAQ<LBL> columns = new LAQ<LBL>();
      int[] columnTypes = new int[this.keys.Wa()];
      int position = 0;
      using (WWW<tBE> keyEnumerator = this.keys.P())
      {
        while (keyEnumerator.MoveNext())
        {
          tHt metaColumn = this.keyMap.aU(keyEnumerator.Current);
          // columnTypes stays -1 for a key whose boundary expression is vU() or that has no range,
          // and such positions are left out of both the column list and the value rows.
          columnTypes[position] = -1;
          using (WWW<tHL> partitions = metaColumn.P())
          {
            if (partitions.MoveNext())
            {
              using (WWW<tHC> ranges = partitions.Current.P())
              {
                if (ranges.MoveNext())
                {
                  tAi q = ranges.Current.N().Q();
                  tMi.c(q != null && (q.vU() || q.mY() >= 0), "Incorrect boundaries");
                  if (!q.vU())
                  {
                    columns.Add(q.mE());
                    columnTypes[position] = this.boundaryTypes[position];
                  }
                }
              }
            }
          }
          ++position;
        }
      }
      LBL[] columnArray = columns.c(typeof (LBL));
      LAQ<LAQ<LBL>> rows = new LAQ<LAQ<LBL>>();
      // Each bucket gives one row of literals, converted to the boundary types and rendered by
      // vn(false).AF. When a function is present, literals in columns of the tyr.od.o type pass
      // through tGK.r.
      foreach (tOz bucket in this.Values)
      {
        LAQ<LBL> row = new LAQ<LBL>();
        for (int index = 0; index < bucket.Wa(); ++index)
        {
          if (columnTypes[index] >= 0)
          {
            typ value = bucket.UO(index);
            if (this.boundaryTypes != null)
              value = tyr.g(value, this.boundaryTypes[index], this.boundarySubTypes[index], this.keyMap.Q());
            string text = this.keyMap.Q().vn(false).AF(value.vF());
            LBL literal = (LBL) new LUS(new LUD(LUV.Text, text));
            LBL item = filter.x() && columnTypes[index] == tyr.od.o.Q() ? filter.r(literal) : literal;
            row.Add(item);
          }
        }
        rows.Add(row);
      }
      LBE[] valueRows = new LBE[rows.Wa()];
      for (int index = 0; index < rows.Wa(); ++index)
      {
        LAQ<LBL> row = rows.UO(index);
        LBL[] rowValues = row.c(typeof (LBL));
        valueRows[index] = new LBE(rowValues);
      }
      // The same columns are wrapped in a call to the function so that both sides of the
      // comparison go through it. column counts only the included positions, which is how
      // columnArray is indexed.
      if (filter.x())
      {
        LOj<LBL> arguments = new LOj<LBL>();
        int column = 0;
        for (int index = 0; index < columnTypes.Length; ++index)
        {
          if (columnTypes[index] < 0)
            continue;
          if (columnTypes[index] == tyr.od.o.Q())
          {
            arguments.Clear();
            arguments.Add(columnArray[column]);
            LBz call = new LBz(filter.H(), arguments);
            columnArray[column] = (LBL) call;
          }
          ++column;
        }
      }
      // One column and one bucket give column = value. Anything else gives a tuple IN list, such
      // as (a, b) IN ((1, 2), (3, 4)). The text is wrapped in parentheses.
      LBF condition = columnArray.Length != 1 || valueRows.Length != 1 ? new LBF((LBL) new LBE(columnArray), Lii.In, (LBL) new LBE(valueRows)) : new LBF(columnArray[0], Lii.Equal, (LBL) valueRows[0]);
      return "(" + LOO.H().wA(condition) + ")";
    }
  }
  }

  /// <summary>
  /// Holds the value limit and an optional function compiled from a name, which BuildFilter applies
  /// to columns and literals.
  /// </summary>
  internal sealed class tGK
  {
    private int limit = 0;
    private GQ function = (GQ) null;
    private LWD context = (LWD) null;
    private WWM buffer = (WWM) null;
    private object[] arguments = new object[1];
    
    public tGK(int limit, string functionName, ir connection)
    {
      // When tUO.J holds for the name, there is no function, and the context and buffer stay null.
      this.function = tUO.J(functionName) ? (GQ) null : this.CreateFunction(connection, functionName);
      this.limit = limit;
      if (this.function == null)
        return;
      this.context = (LWD) new tHx.ig(((ix) connection).Gp());
      this.arguments = new object[1];
      this.buffer = new WWM();
    }

    /// <summary>
    /// Compiles a call of the named function with one text argument, using the connection's Gp().
    /// </summary>
    private GQ CreateFunction(ir connection, string functionName)
    {
      LOj<LBL> args = new LOj<LBL>();
      args.Add(new LUS(LUV.Text, "any"));
      return Hr.Q.Gl(new LBz(functionName, args)).Gj(((ix) connection).Gp());
    }

    public int r() => this.limit;

    /// <summary>
    /// A function that is not Em() is evaluated on the literal's text. An Em() function named UPPER
    /// or LOWER is applied through ToUpper or ToLower. Any other Em() function yields a call
    /// expression on the literal. A result that is not a string keeps the original literal.
    /// </summary>
    public LBL r(LBL value)
    {
      string s = value.Wz().s("");
      object result;
      if (!this.function.Em())
      {
        this.arguments[0] = (object) s;
        result = this.function.pX(this.context, this.arguments);
      }
      else if (tUO.c(this.function.EW(), "UPPER"))
        result = s == null ? (string) null : s.ToUpper();
      else if (tUO.c(this.function.EW(), "LOWER"))
        result = s == null ? (string) null : s.ToLower();
      else
      {
        LOj<LBL> args = new LOj<LBL>();
        args.Add(value);
        return (LBL) new LBz(this.function.EW(), args);
      }
      return result is string ? (LBL) new LUS(new LUD(LUV.Text, (string) result)) : value;
    }

    public bool x() => this.function != null;

    /// <summary>
    /// Gives the function's name, or an empty string when there is no function.
    /// </summary>
    public string H() => this.function != null ? this.function.EW() : "";
  }
}
