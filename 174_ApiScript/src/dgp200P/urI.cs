/*
 * Models dotted column paths as a tree of named segments. Leaf nodes mark a complete path with
 * das, the column name V and the output position dar. s merges many paths into one tree keyed by
 * shared prefixes, while a keeps each path as a separate chain. Segment lookup treats a child
 * named [] as matching any numeric segment, and G, L and M search or collect leaves by column
 * name.
 */
using System;
using cx6k;
using dgF023;
using dC56;
using AHA;

namespace dgp200P
{
  internal sealed class urI
  {
    /// <summary>
    /// Parent link, set by o(urI) when a child is attached.
    /// </summary>
    public urI m;

    /// <summary>
    /// Children in insertion order; null until the first child is added.
    /// </summary>
    public lST<urI> Q;

    public string U;

    public bool das = false;

    /// <summary>
    /// Output position of the path; stays -1 on nodes that never receive one.
    /// </summary>
    public int dar = -1;

    public string V;

    /// <summary>
    /// Follows only the first child at each level, joining segment names with separator. The root's
    /// null name adds nothing, and because the builder is still empty no leading separator is
    /// written. For example, root, a, b with "." gives "a.b".
    /// </summary>
    public static string o(urI node, string separator)
    {
      YaP builder = new YaP();
      while (true)
      {
        bool condition = builder.B() <= 0;
        if (!condition)
        {
          builder.wz(separator);
        }
        condition = node.U != null;
        if (!condition)
        {
        }
        else
        {
          builder.wz(node.U);
        }
        condition = node.Q == null || !(node.Q.UP() > 0);
        if (!condition)
        {
          node = node.Q.cF(0);
        }
        else
        {
          break;
        }
      }
      return builder.ToString();
    }

    public static urI j(string names, string columns)
    {
      char separator = PathSeparator;
      return s(names, columns, ",", separator);
    }

    /// <summary>
    /// A names string without the delimiter becomes one path at position 0. Otherwise names and
    /// columns are split on the delimiter and paired by index, so columns must yield at least as
    /// many entries as names. Empty names are skipped but still use up a position, and a path whose
    /// split or insertion throws is dropped silently.
    /// </summary>
    public static urI s(string names, string columns, string delimiter, char separator)
    {
      urI root = new urI();
      bool condition = names.IndexOf(delimiter) >= 0;
      if (!condition)
      {
        try
        {
          root.Q = new lST<urI>(1);
          object[] parts = NJ.UP(names, separator, true);
          o(root, parts, 0, columns, 0);
        }
        catch (System.Exception)
        {
        }
        return root;
      }
      else
      {
        string[] nameList = NJ.VV(names, delimiter);
        string[] columnList = NJ.VV(columns, delimiter);
        for (int index = 0; index < nameList.Length; index++)
        {
          string column = columnList[index];
          string name = nameList[index];
          condition = !NJ.ih(name);
          if (!condition)
          {
          }
          else
          {
            try
            {
              object[] parts = NJ.UP(name, separator, true);
              o(root, parts, 0, column, index);
            }
            catch (System.Exception)
            {
            }
          }
        }
        return root;
      }
    }

    /// <summary>
    /// Joins the columns' s() values as paths and their a() values as column names, comma-separated
    /// in the same order. Entry i of each list therefore belongs to the same column.
    /// </summary>
    public static urI s(lTh<lTE> columns, char separator)
    {
      YaP names = new YaP();
      YaP aliases = new YaP();
      int index = 0;
      while (index < columns.G())
      {
        lTE column = columns.u(index);
        string alias = column.a();
        string name = column.s();
        bool condition = names.B() <= 0;
        if (!condition)
        {
          names.wz(",");
        }
        names.wz(name);
        condition = aliases.B() <= 0;
        if (!condition)
        {
          aliases.wz(",");
        }
        aliases.wz(alias);
        index++;
      }
      urI result = s(names.ToString(), aliases.ToString(), ",", separator);
      return result;
    }

    public static urI[] G(string names, string columns)
    {
      char separator = '.';
      urI[] result = a(names, columns, ",", separator);
      return result;
    }

    /// <summary>
    /// Unlike s, every name becomes its own chain, so shared prefixes are not merged. Empty or
    /// failing names are skipped, and the array holds only the chains that were built.
    /// </summary>
    public static urI[] a(string names, string columns, string delimiter, char separator)
    {
      string[] nameList = NJ.VV(names, delimiter);
      string[] columnList = NJ.VV(columns, delimiter);
      YaY<urI> paths = new YaY<urI>();
      for (int index = 0; index < nameList.Length; index++)
      {
        string column = columnList[index];
        string name = nameList[index];
        bool condition = !NJ.ih(name);
        if (!condition)
        {
        }
        else
        {
          try
          {
            object[] parts = NJ.UP(name, separator, true);
            paths.Add(o(parts, column, index));
          }
          catch (System.Exception)
          {
          }
        }
      }
      urI[] items = new urI[paths.R()];
      for (int index = 0; index < paths.R(); index++)
      {
        items[index] = paths.y(index);
      }
      urI[] result = items;
      return result;
    }

    /// <summary>
    /// Root and leaf both carry the position, but only the leaf is marked das and holds the column
    /// name.
    /// </summary>
    private static urI o(object[] parts, string column, int position)
    {
      urI root = new urI();
      root.dar = position;
      urI current = root;
      for (int index = 0; index < parts.Length; index++)
      {
        urI child = new urI();
        child.U = (string)parts[index];
        current.o(child);
        current = child;
      }
      current.dar = position;
      current.das = true;
      current.V = column;
      urI result = root;
      return result;
    }

    /// <summary>
    /// Walks one segment per depth and reuses an existing child found by j, so "a.b" and "a.c"
    /// share node a. The last segment is marked as a leaf. If two paths end on the same node, the
    /// later one overwrites its column and position.
    /// </summary>
    private static void o(urI parent, object[] parts, int depth, string column, int position)
    {
      bool condition = parts.Length > depth;
      if (!condition)
      {
      }
      else
      {
        object part = parts[depth];
        string name = string.Empty + part;
        urI child = parent.j(name);
        condition = child != null;
        if (!condition)
        {
          child = new urI();
          child.U = name;
          parent.o(child);
        }
        condition = !(depth == parts.Length - 1);
        if (!condition)
        {
          child.das = true;
          child.V = column;
          child.dar = position;
        }
        else
        {
          o(child, parts, depth + 1, column, position);
        }
      }
    }

    public void o(urI child)
    {
      bool condition = !(this.Q == null);
      if (!condition)
      {
        this.Q = new lST<urI>();
      }
      this.Q.Add(child);
      child.m = this;
    }

    /// <summary>
    /// An exact name match wins; otherwise a child named [] matches any segment that L accepts as
    /// an integer, such as "3". Children are checked in order, and the first qualifying child is
    /// returned.
    /// </summary>
    public urI j(string name)
    {
      bool condition = !(this.Q == null);
      if (!condition)
      {
        return null;
      }
      else
      {
        int count = this.Q.UP();
        for (int index = 0; index < count; index++)
        {
          urI child = this.Q.cF(index);
          condition = !name.Equals(child.U);
          if (!condition)
          {
            return child;
          }
          else
          {
            condition = !"[]".Equals(child.U) || !L(name);
            if (!condition)
            {
              return child;
            }
          }
        }
        return null;
      }
    }

    private urI s(string column)
    {
      urI result = L(column, this);
      return result;
    }

    /// <summary>
    /// Returns the position of the first node, in pre-order from this node, whose V equals column,
    /// or -1 when none matches.
    /// </summary>
    public int G(string column)
    {
      urI node = this.s(column);
      bool condition = node != null;
      if (!condition)
      {
        return -1;
      }
      else
      {
        return node.dar;
      }
    }

    private static urI L(string column, urI node)
    {
      bool condition = !(null == node);
      if (!condition)
      {
        return null;
      }
      else
      {
        bool differentColumn = !column.Equals(node.V);
        if (!differentColumn)
        {
          return node;
        }
        else
        {
          urI found = null;
          int count = 0;
          bool hasChildren = node.Q != null;
          if (hasChildren)
          {
            count = node.Q.UP();
          }
          for (int index = 0; index < count; index++)
          {
            urI child = node.Q.cF(index);
            urI match = L(column, child);
            bool matched = match != null;
            if (matched)
            {
              found = match;
              break;
            }
          }
          return found;
        }
      }
    }

    /// <summary>
    /// Collects the column name and position of every leaf in this subtree, including this node, in
    /// pre-order.
    /// </summary>
    public YaE o()
    {
      YaE positions = new YaE();
      M(this, positions);
      return positions;
    }

    /// <summary>
    /// True when int.Parse accepts the text, such as "12" or "-1"; any parse failure, including
    /// null input, yields false.
    /// </summary>
    public static bool L(string text)
    {
      bool isNumber = false;
      int value;
      try
      {
        value = int.Parse(text);
        isNumber = true;
      }
      catch (System.Exception)
      {
      }
      return isNumber;
    }

    private static void M(urI node, YaE positions)
    {
      bool condition = !node.das;
      if (!condition)
      {
        positions.v(node.V, node.dar);
      }
      condition = node.Q != null;
      if (condition)
      {
        using (YaQ<urI> iterator = node.Q.i())
        {
          while (iterator.MoveNext())
          {
            urI child = iterator.Current;
            M(child, positions);
          }
        }
      }
    }

    /// <summary>
    /// Default separator used by j.
    /// </summary>
    private static char PathSeparator = '.';
  }
}
