/*
 * Abstract base for value computation that holds a column description, an input converter, an
 * output converter and an explicit flag, with subclasses supplying ComputeValue. Initialize sets
 * the three together. The static resolvers take converters from a connection, or clone the default
 * converter when there is none.
 */
using System;

namespace QueryRewriting
{
  internal abstract class ComputedValueBase
  {
    protected internal ValueConverter2 Output = null;
    protected internal ValueConverter2 Input = null;
    protected internal ColumnInfo2 Request = null;
    protected internal bool IsExplicit = false;

    public abstract object ComputeValue(object p0, int p1, int p2);

    protected internal void Initialize(ColumnInfo2 d, ValueConverter2 f, ValueConverter2 g)
    {
      this.Request = d;
      this.Input = f;
      this.Output = g;
    }

    protected internal void SetIsExplicit(bool d)
    {
      this.IsExplicit = d;
    }

    protected internal static ValueConverter2 ResolveOutput(ConnectionBase d)
    {
      if (d != null)
        return d.CreateBulkCommand();
      return ValueConverter2.Default.Clone();
    }

    protected internal static ValueConverter2 ResolveInput(ConnectionBase d)
    {
      if (d != null)
        return d.CreateCommand();
      return ValueConverter2.Default.Clone();
    }

    protected internal static bool ContainsToken(string d, string f)
    {
      if (StringUtil2.CZ(d) || StringUtil2.CZ(f))
        return false;
      int startIndex1 = 0;
      while (startIndex1 < d.Length)
      {
        int num1 = d.IndexOf(",", startIndex1);
        if (num1 == -1)
          num1 = d.Length;
        int startIndex2 = num1 - 1;
        while (startIndex1 < d.Length && d[startIndex1] == ' ')
          ++startIndex1;
        while (startIndex2 > startIndex1 && d[startIndex2] == ' ')
          --startIndex2;
        // Each comma-separated piece is trimmed of spaces at both ends, and its length must equal
        // f's. For example, d = "a, bc ,d" and f = "bc" give the piece from index 3 to 4, so 4 - 3
        // = 1 = f.Length - 1, and StringUtil2.Y then compares it.
        if (f.Length - 1 == startIndex2 - startIndex1 && StringUtil2.Y(f, 0, d, startIndex1, f.Length))
          return true;
        startIndex1 = num1 + 1;
      }
      return false;
    }
  }
}
