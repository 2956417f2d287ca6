/*
 * Keeps the column list for one ENq, with name-to-position lookups, an optional string filter and
 * a list of DIw rules. The three add methods share one scheme. A name is refused if it or its
 * lowercase form is already registered. Otherwise both spellings map to the position given by
 * columns.O() (0 before the first column), the lowercase name goes into the DfU index, and the
 * column is appended to the KI list. O(string) resolves the exact spelling first, then the
 * lowercase one. Q rebuilds all of this from a new column list.
 */
using System;
namespace jwo230I
{
  internal class ETH
  {
    
    // Fields

    private ENq qualifier;
    private KI columns;
    private Egx<string> filter;
    private Egx<DIw> rules;
    private DfU columnIndex;
    /// <summary>
    /// Holds both the given spelling and its lowercase form, so lookups ignore case while exact
    /// spellings still match first.
    /// </summary>
    private fgH<string, int> positions;

    // Constructors

    public ETH(ENq qualifier, Egx<Ezf> require)
    {
      this.qualifier = qualifier;
      this.positions = new fgH<string, int>();
      this.rules = new Egx<DIw>();
      if (null != require)
      {
        Dfl<Ezf> enumerator = require.I();
        try
        {
          while (enumerator.MoveNext())
          {
            Ezf columnDefinition = enumerator.Current;
            this.b(columnDefinition);
          }
        }
        finally
        {
          if (enumerator != null)
          {
            ((IDisposable)enumerator).Dispose();
          }
        }
      }
    }

    // Methods

    public int b()
    {
      int count = columnIndex == null ? 0 : columnIndex.D();
      return count;
    }

    public bool b(Ezf column)
    {
      string value = column.e();
      // Example: after adding "Id", positions holds "Id" and "id". Adding "ID" then fails at the
      // lowercase check on "id" and returns false.
      if (this.positions.ContainsKey(value))
      {
        return false;
      }
      string value2 = value.ToLower();
      if (this.positions.ContainsKey(value2))
      {
        return false;
      }
      // The position is read before the column is appended, so it is the value columns.O() gave
      // for the list before this addition.
      int iD = columns == null ? 0 : columns.O();
      this.positions.xK(value, iD);
      this.positions.xK(value2, iD);
      if (columnIndex == null)
      {
        columnIndex = new DfU();
      }
      if (columns == null)
      {
        columns = new KI();
      }
      columnIndex.g(value2, iD);
      columns.C(column);
      columns.g();
      return true;
    }

    public bool n(ERN key)
    {
      string value = key.X();
      if (this.positions.ContainsKey(value))
      {
        return false;
      }
      string value2 = value.ToLower();
      if (this.positions.ContainsKey(value2))
      {
        return false;
      }
      int iD = columns == null ? 0 : columns.O();
      this.positions.xK(value, iD);
      this.positions.xK(value2, iD);
      if (columnIndex == null)
      {
        columnIndex = new DfU();
      }
      if (columns == null)
      {
        columns = new KI();
      }
      columnIndex.g(value2, iD);
      // A key becomes a column whose two Ezf arguments are both its X() text.
      columns.C(new Ezf(value, value));
      columns.g();
      return true;
    }

    public bool H(string value)
    {
      if (this.positions.ContainsKey(value))
      {
        return false;
      }
      string value2 = value.ToLower();
      if (this.positions.ContainsKey(value2))
      {
        return false;
      }
      int iD = columns == null ? 0 : columns.O();
      this.positions.xK(value, iD);
      this.positions.xK(value2, iD);
      if (columnIndex == null)
      {
        columnIndex = new DfU();
      }
      if (columns == null)
      {
        columns = new KI();
      }
      columnIndex.g(value2, iD);
      columns.C(new Ezf(value, value));
      columns.g();
      return true;
    }

    public int O(string value)
    {
      string value2;
      if (this.positions.ContainsKey(value))
      {
        // Example: with "Id" at 0, O("ID") misses the exact key, then finds "id" and returns 0. An
        // unknown name gives -1.
        return this.positions.t(value);
      }
      value2 = value.ToLower();
      if (this.positions.ContainsKey(value2))
      {
        return this.positions.t(value2);
      }
      return -1;
    }

    public DfU n()
    {
      DfU index = columnIndex;
      return index;
    }

    public void C(Egx<string> list)
    {
      this.filter = list;
    }

    public Egx<string> H()
    {
      Egx<string> list = filter;
      return list;
    }

    public ENq O()
    {
      ENq qualifier = this.qualifier;
      return qualifier;
    }

    public Ezf[] C()
    {
      Egx<Ezf> collection = new Egx<Ezf>();
      if (columns != null)
      {
        // Registered columns take precedence. Otherwise the column names come from the first
        // rule's jB(), each used for both Ezf arguments. With no rules the result is an empty
        // array.
        return columns.y();
      }
      if (rules.cE() > 0)
      {
        string[] id = rules.vw(0).jB();
        string[] strArrays = id;
        for (int i = 0; i < strArrays.Length; i++)
        {
          string id2 = strArrays[i];
          Ezf column = new Ezf(id2, id2);
          collection.Add(column);
        }
      }
      return collection.l(typeof(Ezf));
    }

    public Egx<DIw> U()
    {
      // Returns a new list, so callers can change it without touching the stored rules.
      Egx<DIw> list = new Egx<DIw>();
      Dfl<DIw> enumerator = rules.I();
      try
      {
        while (enumerator.MoveNext())
        {
          DIw rule = enumerator.Current;
          list.Add(rule);
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)enumerator).Dispose();
        }
      }
      return list;
    }

    public void U(DIw rule)
    {
      rules.Add(rule);
    }

    public void W(DfP command)
    {
      // The rule is built with the columnIndex reference current at this moment. It is null if no
      // column was added, and a later Q does not update it.
      DIw rule = new DIq(new fKN("", new DIv(false, columnIndex, command, null)), true);
      this.U(rule);
    }

    public void W()
    {
      rules.Clear();
    }

    public void Q(Egx<Ezf> list)
    {
      // All column state is reset before re-adding, so positions start again from 0. Duplicate
      // names in the list are dropped by b.
      rules.Clear();
      positions = new fgH<string, int>();
      columns = null;
      columnIndex = null;
      filter = null;
      Ezf column;
      Dfl<Ezf> enumerator = list.I();
      try
      {
        while (enumerator.MoveNext())
        {
          column = enumerator.Current;
          this.b(column);
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)enumerator).Dispose();
        }
      }
    }
  }
}
