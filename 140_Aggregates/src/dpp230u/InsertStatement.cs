/*
 * Parses an INSERT statement into a target table, an optional column list and one of three
 * sources: DEFAULT VALUES, a SELECT or EXEC source statement, or one or more VALUES rows. While
 * rows are parsed, each listed column is rebound to a Node carrying its value, and Rows can
 * rebuild a row from those bindings when none was stored. The condition can be replaced or
 * AND-combined, and Df deep-copies every field for oN.
 */
using System;

namespace dpp230u
{
  public class InsertStatement : GOU
  {
    /// <summary>
    /// Holds either the parsed SELECT query or a Procedure built from an EXEC.
    /// </summary>
    protected GOU source;

    private GOn<GOT> columns;

    private GOJ condition;

    private GTT clause;

    protected string keyword = "INSERT";

    private bool defaultValues = false;

    /// <summary>
    /// Each element is one VALUES row, in the order the rows were written.
    /// </summary>
    private GOn<GOF[]> rows = new GOn<GOF[]>();

    public InsertStatement(Em s) : base(s)
    {
    }

    public override void yI(GEq u)
    {
      // Visits the statement, then every column, then the target name in byu.
      u.yw(this);
      bool hasColumns = this.columns != null;
      if (hasColumns)
      {
        GOE<GOT> enumerator = this.columns.T();
        try
        {
          while (enumerator.MoveNext())
          {
            GOT current = enumerator.Current;
            current.yI(u);
          }
        }
        finally
        {
          bool flag = enumerator != null;
          if (flag)
          {
            ((IDisposable)enumerator).Dispose();
          }
        }
      }
      u.yw(byu);
    }

    public override GOn<GOT> oS()
    {
      GOn<GOT> result;
      bool flag = this.columns != null;
      if (flag)
      {
        result = this.columns;
      }
      else
      {
        result = base.oS();
      }
      return result;
    }

    public override void yh(GOn<GOT> u)
    {
      this.columns = u;
    }

    public void SetRows(GOn<GOF[]> u)
    {
      this.rows = u;
    }

    public GOn<GOF[]> Rows()
    {
      // With no stored rows but a column list, a single row is built from each column's bound
      // value and stored, so later calls return that same row; a zero-length column list yields
      // one empty row.
      bool flag = this.rows.B() == 0 && this.columns != null;
      if (flag)
      {
        GOF[] array = new GOF[this.columns.B()];
        for (int i = 0; i < array.Length; i++)
        {
          array[i] = this.columns.c(i).Pf();
        }
        this.rows.Add(array);
      }
      GOn<GOF[]> result = this.rows;
      return result;
    }

    public string Keyword()
    {
      string result = keyword;
      return result;
    }

    public GTT Clause()
    {
      GTT result = this.clause;
      return result;
    }

    public InsertStatement(GXl u, Em s) : base(s)
    {
      u.l();
      this.ParseTableName(u);
      GXK token = u.Y();
      // DEFAULT VALUES takes no column list, so columns stays null and Rows adds nothing.
      bool flag = token.n("DEFAULT");
      if (flag)
      {
        u.l();
        u.l("VALUES");
        this.defaultValues = true;
      }
      else
      {
        bool flag2 = token.Equals(GXK.H);
        if (flag2)
        {
          u.F(GXK.H.cbd);
          this.columns = Gsm.H(u, this);
          u.F(GXK.m.cbd);
        }
        else
        {
          this.columns = new GOn<GOT>();
        }
        GXK next = u.Y();
        bool flag3 = next.n("SELECT");
        if (flag3)
        {
          this.source = Gsm.tI(u, s);
          // Example: with columns (a, b) and a SELECT giving three columns, the counts differ and
          // this throws unless the source's H() is true; an empty column list skips the check.
          bool flag4 = this.columns.B() > 0 && this.source.oS().B() != this.columns.B() && !((GTz)this.source).H();
          if (flag4)
          {
            throw u.Y(GmC.c("SQL column count does not match.", new object[0]));
          }
        }
        else
        {
          bool flag5 = next.n("EXEC");
          if (flag5)
          {
            this.source = new Procedure(u, s);
          }
          else
          {
            // Gsm.W runs before VALUES is required, and its result is kept as clause.
            this.clause = Gsm.W(u, this);
            bool flag6 = !u.l().n("VALUES");
            if (flag6)
            {
              throw u.Y(GmC.c("Expected 'VALUES'. Found: {0}", new object[]
              {
                u.V()
              }));
            }
            // Parses comma-separated value lists, each added as one row, until the token after a
            // list is not a comma.
            while (true)
            {
              Gnn<GOF> values = new Gnn<GOF>();
              this.ParseValueList(u, values);
              this.rows.Add(values.n(typeof(GOF)));
              GXK separator = u.Y();
              bool flag7 = !separator.n(",");
              if (flag7)
              {
                break;
              }
              u.l();
            }
            Gsm.l(this, u);
          }
        }
      }
    }

    public override GOJ oa()
    {
      GOJ result = this.condition;
      return result;
    }

    public override void yv(GOJ u)
    {
      this.condition = u;
    }

    public override void yx(GOJ u)
    {
      bool flag = this.condition == null;
      if (flag)
      {
        this.condition = u;
      }
      else
      {
        // An existing condition is kept as the left side of an AND with the new one.
        this.condition = new GOz(this.condition, GTB.AND, u);
      }
    }

    public override object oN()
    {
      InsertStatement copy = new InsertStatement((Em)null);
      copy.Df(this);
      object result = copy;
      return result;
    }

    protected override void Df(GOU u)
    {
      base.Df(u);
      InsertStatement other = (InsertStatement)u;
      this.keyword = other.keyword;
      // Every reference field is cloned rather than shared, with nulls kept null.
      this.source = ((other.source == null) ? null : ((GOU)other.source.oN()));
      this.columns = ((other.columns == null) ? null : ((GOn<GOT>)other.columns.oN()));
      this.rows = ((other.rows == null) ? null : ((GOn<GOF[]>)other.rows.oN()));
      this.defaultValues = other.defaultValues;
      this.condition = ((other.condition == null) ? null : ((GOJ)other.condition.oN()));
      this.clause = ((other.clause == null) ? null : ((GTT)other.clause.oN()));
    }

    /// <summary>
    /// Virtual so subclasses can read the target differently. An empty name (YW.AW) throws.
    /// </summary>
    public virtual void ParseTableName(GXl u)
    {
      u.F("INTO");
      GXr name = Gsm.tG(u, byr);
      bool flag = !YW.AW(name.F());
      if (!flag)
      {
        throw u.Y(GmC.c("Expected table name but statement ended prematurely.", new object[0]));
      }
      byt = name.F();
      byu = new GXr(name.c(), name.J(), byt, byt);
    }

    private void ParseValueList(GXl u, Gnn<GOF> v)
    {
      // Example with columns (a, b): (1, 2) passes; (1) fails the count check after the closing
      // token; (1, 2, 3) fails before the third value is parsed. With no column list any number of
      // values is accepted.
      bool open = u.l().n("(");
      if (!open)
      {
        throw u.Y(GmC.c("Expected '('. Found: {0}", new object[]
        {
          u.V()
        }));
      }
      int i = 0;
      while (true)
      {
        bool flag = this.columns.B() > 0 && i >= this.columns.B();
        if (flag)
        {
          throw u.Y(GmC.c("VALUES clause does not match with columns list.", new object[0]));
        }
        GOF k = Gsm.k(u, this);
        bool flag2 = k == null;
        if (flag2)
        {
          throw u.Y(GmC.c("Expected value but statement ended prematurely.", new object[0]));
        }
        // A Node value is turned into a string literal of its i() text.
        bool flag3 = k is Node;
        if (flag3)
        {
          k = new GXs(GXC.String, ((Node)k).i());
        }
        v.Add(k);
        bool flag4 = this.columns.B() > 0;
        if (flag4)
        {
          // Rebinds column i to its value, so after several rows each column holds the value from
          // the last row.
          Node column = (Node)this.columns.c(i);
          column = new Node(column.i(), k);
          this.columns.k(i, column);
        }
        i++;
        bool flag5 = !u.Y().n(",");
        if (flag5)
        {
          break;
        }
        u.l();
      }
      u.F(GXK.m.cbd);
      bool flag6 = this.columns.B() > 0 && i < this.columns.B();
      if (flag6)
      {
        throw u.Y(GmC.c("VALUES clause does not match with columns list.", new object[0]));
      }
    }

    public GTz Query()
    {
      // Direct cast, so it throws when source holds something that is not a GTz.
      GTz result = (GTz)this.source;
      return result;
    }

    public void SetQuery(GTz u)
    {
      this.source = u;
    }

    public bool HasDefaultValues()
    {
      bool result = this.defaultValues;
      return result;
    }
  }
}
