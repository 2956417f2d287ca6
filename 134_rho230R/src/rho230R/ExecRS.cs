/*
 * tGx runs a statement and keeps the result as a row cursor that it reads one page at a time. It
 * builds a context, then feeds a source and then an executor into a builder chosen by the plan
 * type. tGF, tGy and tGO read such a cursor (yt) into values: tGF collects the distinct non-null
 * values of one column into a tGM set, tGy collects whole rows into a tGi set, and tGO reads one
 * value. tGF and tGy can stop after pageSize rows and keep the cursor so the next load continues
 * from it. They can render their values as literal rows, and tGF can also render them as an IN
 * list. tGM is a map keyed through a comparer and used as a set, tGi is its row variant, and tGA
 * is a node whose children are IN targets.
 */
using System;
using System.Collections.Generic;
using rho230R;

namespace rho230R
{
    /// <summary>
    /// The row field indexes the current page, and first tells the result whether the next page
    /// request is the first one since Reset.
    /// </summary>
    internal class tGx : yt, tMB
  {
    private tMH result;
    private tBL context;
    private tiz connection;
    private int row;
    private bool first;
    /// <summary>
    /// This is the position before the first row: Reset sets row to it, bF accepts only it, and
    /// FetchNext uses J + 1 as the first row of a new page.
    /// </summary>
    public static int J = -1;

    internal tGx(tiz connection)
    {
      this.row = 0;
      this.result = (tMH) null;
      this.first = true;
      this.connection = connection;
    }

    private tUS CreateSource() => new tUS(this.context);

    /// <summary>
    /// P passes true when the plan is LGM, which picks tUA; otherwise the plain tUV is used.
    /// </summary>
    private tUV CreateExecutor(tAr source, bool useAlternate) => !useAlternate ? new tUV(this.context, this.connection, source) : (tUV) new tUA(this.context, this.connection, source);

    private tGG CreateDefaultBuilder(tBL context, LOA plan) => new tGG(context, this.connection, plan, (tAi) null);

    private tUy CreateAlternateBuilder(tBL context, LOA plan) => new tUy(context, this.connection, plan, (tAi) null);

    /// <summary>
    /// Reads from the current page at index row, so the value only means something after bU has
    /// returned true; with no result it gives null, which tm passes through.
    /// </summary>
    private object GetValue(int column) => this.result == null ? (object) null : this.result.ml().mh()[this.row].UO(column).vF();

    private void OnPrepare()
    {
    }

    /// <summary>
    /// Once the result is closed with av(true) and dropped, later bU calls return false and
    /// GetValue returns null.
    /// </summary>
    private void Release()
    {
      if (this.result != null)
        this.result.av(true);
      this.result = (tMH) null;
    }

    /// <summary>
    /// Runs the statement with its options and parameters and places the cursor before the first
    /// row; if P throws, the exception propagates and the result field keeps its previous value.
    /// </summary>
    internal void c(tOt statement, int options, tHM parameters)
    {
      try
      {
        this.result = this.P((tBL) new tGW(statement, options, parameters));
        this.Reset();
      }
      catch (Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// Order matters: the context is stored first because CreateSource and the executor read it.
    /// The builder receives the source before the executor. For a tGj plan, o() is applied to the
    /// source's kd() before the executor is built on it.
    /// </summary>
    protected tMH P(tBL context)
    {
      this.context = context;
      this.OnPrepare();
      tUS source = this.CreateSource();
      tGB<tBL> builder = this.CreateBuilder(context);
      builder.vE<tAr>((tAr) source);
      LGK plan = context.lq().GR().L().w();
      if (plan is tGj)
        source.kd().aC(((tGj) plan).o());
      tUV executor = this.CreateExecutor(source.kd(), plan is LGM);
      builder.vE<tMH>((tMH) executor);
      return executor.kd();
    }

    /// <summary>
    /// LGM plans get tUy and all others get tGG; P checks the same plan to pick the matching
    /// executor.
    /// </summary>
    private tGB<tBL> CreateBuilder(tBL context)
    {
      LGK plan = context.lq().GR().L().w();
      return plan is LGM ? (tGB<tBL>) this.CreateAlternateBuilder(context, plan) : (tGB<tBL>) this.CreateDefaultBuilder(context, plan);
    }

    /// <summary>
    /// Rewinds to J and sets first, so the next bU starts at row 0 of the current page; with no
    /// result it changes nothing and returns false.
    /// </summary>
    private bool Reset()
    {
      if (this.result == null)
        return false;
      this.row = tGx.J;
      this.first = true;
      return true;
    }

    /// <summary>
    /// Counts the rows in the current page, giving 0 when there is no result or no page; only the
    /// log line uses it.
    /// </summary>
    private int GetRowCount()
    {
      tMO page = this.result == null ? (tMO) null : this.result.ml();
      int count = page == null ? 0 : page.mh().Wa();
      return count;
    }

    /// <summary>
    /// Called when the current page is used up: row becomes J + 1, which is 0, and the result is
    /// asked for another page, with the flag saying whether this is the first request since Reset.
    /// </summary>
    private bool FetchNext()
    {
      this.row = tGx.J + 1;
      bool flag = this.first;
      this.first = false;
      return this.result.am(flag);
    }

    /// <summary>
    /// Example: after Reset, a page of 3 rows gives row 0, 1 and 2 on three calls. The fourth call
    /// makes row 3, which is not below 3, so FetchNext sets row 0 and the answer is whether the
    /// result produced another page.
    /// </summary>
    public bool bU()
    {
      // Logging runs before the null check, so it also runs with no result, and GetRowCount then
      // reports 0.
      pF logger = this.context.lR().bq();
      if (logger != null)
      {
        int num = this.GetRowCount();
        tGW.g("ExecRS.Cursor: " + (object) (this.row + 1) + " of " + (object) num, logger);
      }
      if (this.result == null)
        return false;
      int num1 = this.result.ml().mh().Wa();
      ++this.row;
      return this.row < num1 || this.FetchNext();
    }

    public bool bY() => false;

    public Lzy[] bW() => this.result.md();

    public void bX() => this.Release();

    public int bv() => -1;

    /// <summary>
    /// Only rewinding to J is supported; any other position returns false without moving.
    /// </summary>
    public bool bF(int position) => position == tGx.J && this.Reset();

    public int ba() => this.result.mR();

    /// <summary>
    /// Passes the column's own type, so tm returns the raw value without converting it.
    /// </summary>
    public object bC(int column) => this.tm(column, this.bW()[column].x());

    /// <summary>
    /// A null value is returned as it is. Type -99 skips conversion, as does a type equal to the
    /// column's own. Any other type is converted by the context's tt using the column's r().
    /// </summary>
    public object tm(int column, int type)
    {
      object value = this.GetValue(column);
      if (value == null)
        return value;
      if (type == -99)
        return value;
      Lzy[] columns = this.bW();
      int columnType = columns[column].x();
      return type == columnType ? value : this.context.vz(true).tt(value, type, columns[column].r(), null);
    }

    public void bt(zi listener) => this.result.ak(listener);

    public tMN mm() => this.result.mm();
  }
}

namespace rho230R
{
    /// <summary>
    /// The reader field holds the cursor between pages while a paged load is unfinished.
    /// </summary>
    internal class tGF : tOr
   {
    private yt reader;
    private int pageSize;
    /// <summary>
    /// When fetchAll is true, pageSize is ignored; y() turns paging on and g() turns it off.
    /// </summary>
    private bool fetchAll;
    /// <summary>
    /// Q sets loaded and u clears it, so vk allows one load per call to u.
    /// </summary>
    private bool loaded;
    /// <summary>
    /// exhausted becomes true only when a fresh read ran out of rows while no reader was held;
    /// after that, vk refuses further loads.
    /// </summary>
    private bool exhausted;
    internal tGF(LGO table, string alias, tyy parent, bool flag, tiz connection, tBL context)
      : base(table, alias, parent, flag, true, connection, context)
    {
      // Registers itself with the context for this table before the page size is read from the
      // connection.
      context.OF(table, (tAO) this);
      this.pageSize = connection.lt().WZ();
      this.fetchAll = true;
    }

    /// <summary>
    /// Returns a new instance built from the same arguments; tGy overrides this so its column count
    /// carries over.
    /// </summary>
    protected override tAO X(
      LGO table,
      string alias,
      tyy parent,
      bool flag,
      tiz connection,
      tBL context)
    {
      return (tAO) new tGF(table, alias, parent, flag, connection, context);
    }

    protected override bool vm(yt source)
    {
      // A pageSize of -2 with an LCS source means the size comes from the "PageSize" setting.
      // Zero, negative and missing settings all become -1, which B treats as no limit.
      if (this.pageSize == -2 && source is LCS)
      {
        this.pageSize = base.g().lR().tS("PageSize", -1);
        if (this.pageSize <= 0)
          this.pageSize = -1;
      }
      // vl reads only column 0, so only a source whose ba() is exactly 1 is accepted.
      return source.ba() == 1;
    }

    protected override bool vk(bool value) => value && !this.loaded && !this.exhausted;

    /// <summary>
    /// While a page is pending, the held reader is reused instead of asking the base for a new one.
    /// </summary>
    protected override yt vq(bool value) => this.reader != null ? this.reader : base.vq(value);

    /// <summary>
    /// A held reader already points at the unread row that ended the previous page, so it is not
    /// advanced; a fresh source is advanced to its first row.
    /// </summary>
    protected bool A(yt source) => this.reader != null || source.bU();

    /// <summary>
    /// Example: with paging on and pageSize 100, rows are read while count is 0 to 99, so a page
    /// holds at most 100 rows; with pageSize -1 or fetchAll the source is read to its end.
    /// </summary>
    protected bool B(int count) => this.fetchAll || this.pageSize <= 0 || count < this.pageSize;

    /// <summary>
    /// When hasMore is true, the loop stopped at the page limit on an unread row, so the source is
    /// kept for the next load; otherwise the reader is dropped.
    /// </summary>
    protected void Q(bool hasMore, yt source)
    {
      this.exhausted = this.reader == null && !hasMore;
      this.reader = hasMore ? source : (yt) null;
      this.loaded = true;
    }

    /// <summary>
    /// A null source gives no set. Null values count toward the page size but are not added, and
    /// duplicates collapse inside tGM.D.
    /// </summary>
    protected override typ vl(yt source)
    {
      if (source == null)
        return (typ) null;
      Lzy[] columns = source.bW();
      int type = columns[0].x();
      tGM values = new tGM(type, base.g());
      int count = 0;
      bool flag = this.A(source);
      while (flag && this.B(count))
      {
        ++count;
        object obj = source.bC(0);
        if (obj != null)
        {
          tyK key = new tyK(obj, type, base.g().kt());
          values.D((typ) key);
        }
        flag = source.bU();
      }
      this.Q(flag, source);
      return (typ) values;
    }

    public override bool lU() => this.reader != null;

    /// <summary>
    /// Without reset, reports whether more pages remain. With reset, closes and drops the reader so
    /// the next load starts over.
    /// </summary>
    public bool u(bool reset)
    {
      // Clearing loaded lets vk allow another load, with or without reset.
      this.loaded = false;
      if (!reset)
        return this.lU();
      try
      {
        if (this.reader != null)
          this.reader.bX();
      }
      finally
      {
        // The reader is dropped even when closing it throws.
        this.reader = (yt) null;
      }
      return true;
    }

    public string M(bool value) => this.hm(value);

    public LAQ<LAQ<LBL>> o(bool value) => this.hh(value);

    /// <summary>
    /// Each non-null value becomes a one-item row holding its text from vn(false).AF; a missing or
    /// empty set gives null.
    /// </summary>
    protected virtual LAQ<LAQ<LBL>> hh(bool value)
    {
      tGM values = (tGM) this.x(value);
      if (values == null || values.N() == 0)
        return (LAQ<LAQ<LBL>>) null;
      LAQ<LAQ<LBL>> rows = new LAQ<LAQ<LBL>>();
      foreach (typ key in values.Keys)
      {
        if (!key.vC())
        {
          string s = base.g().vn(false).AF(key.vF());
          LAQ<LBL> laq = new LAQ<LBL>();
          laq.Add((LBL) new LUS(new LUD(LUV.Text, s)));
          rows.Add(laq);
        }
      }
      return rows;
    }

    /// <summary>
    /// Quotes each text and doubles any single quote inside it, so the value it's becomes 'it''s'.
    /// The result is null when the set is missing, empty or holds only null values.
    /// </summary>
    protected virtual string hm(bool value)
    {
      tGM values = (tGM) this.x(value);
      if (values == null || values.N() == 0)
        return (string) null;
      WWM wwm = new WWM();
      wwm.kW("IN (");
      bool flag = false;
      foreach (typ key in values.Keys)
      {
        if (!key.vC())
        {
          if (flag)
            wwm.kW(", ");
          string str = base.g().vn(false).AF(key.vF());
          if (str != null)
            wwm.kW("'").kW(str.Replace("'", "''")).kW("'");
          flag = true;
        }
      }
      return !flag ? (string) null : wwm.ToString() + ")";
    }

    /// <summary>
    /// Matches the target itself or, when mE() is an LGO, the object returned by its V().
    /// </summary>
    public override bool XR(object target) => this.mE() == target || this.mE() is LGO && ((LGO) this.mE()).V() == target;

    public void g() => this.fetchAll = true;

    public void y() => this.fetchAll = false;

    /// <summary>
    /// After the base cleanup, a pending reader is closed and dropped, even if closing throws.
    /// </summary>
    public override void vn()
    {
      base.vn();
      if (this.reader == null)
        return;
      try
      {
        this.reader.bX();
      }
      finally
      {
        this.reader = (yt) null;
      }
    }
  }
}

namespace rho230R
{
    /// <summary>
    /// Each cursor row becomes a tAp of typed values, with null values kept, collected into a tGi
    /// set; paging works as in tGF.
    /// </summary>
    internal class tGy : tGF
   {
    private int columnCount;

    internal tGy(LGO table, string alias, tyy parent, bool flag, tiz connection, tBL context, int columnCount)
      : base(table, alias, parent, flag, connection, context)
    {
      this.columnCount = columnCount;
    }

    protected override tAO X(
      LGO table,
      string alias,
      tyy parent,
      bool flag,
      tiz connection,
      tBL context)
    {
      return (tAO) new tGy(table, alias, parent, flag, connection, context, this.columnCount);
    }

    /// <summary>
    /// Accepts only sources whose ba() equals the column count given at construction.
    /// </summary>
    protected override bool vm(yt source) => source.ba() == this.columnCount;

    protected override typ vl(yt source)
    {
      if (source == null)
        return (typ) null;
      // The cast to tOr reaches the base g(), because tGF.g() hides it and only turns paging off.
      tGi rows = new tGi(((tOr) this).g());
      Lzy[] columns = source.bW();
      int count = 0;
      bool flag = this.A(source);
      while (flag && this.B(count))
      {
        ++count;
        tAS row = (tAS) new tAp();
        for (int index = 0; index < columns.Length; ++index)
        {
          object value = source.bC(index);
          // Each value takes its own column's type, so rows compare with the column types.
          tyK key = new tyK(value, columns[index].x(), ((tOr) this).g().kt());
          row.WU((typ) key);
        }
        rows.D((typ) row);
        flag = source.bU();
      }
      this.Q(flag, source);
      return (typ) rows;
    }

    /// <summary>
    /// Only hh renders values for this row form; asking for an IN list throws.
    /// </summary>
    protected override string hm(bool value) => throw new LrO("Method not supported");

    /// <summary>
    /// Each row becomes a list of literals in column order, with a NULL keyword in place of each
    /// null value.
    /// </summary>
    protected override LAQ<LAQ<LBL>> hh(bool value)
    {
      tGi rows = (tGi) this.x(value);
      if (rows == null || rows.N() == 0)
        return (LAQ<LAQ<LBL>>) null;
      LAQ<LAQ<LBL>> result = new LAQ<LAQ<LBL>>();
      foreach (typ key in rows.Keys)
      {
        tAV tav = (tAV) key;
        LAQ<LBL> laq = new LAQ<LBL>();
        WWW<typ> enumerator = tav.P();
        try
        {
          while (enumerator.MoveNext())
          {
            typ current = enumerator.Current;
            if (current.vC())
            {
              laq.Add((LBL) new LUS(new LUD(LUV.Keyword, "NULL")));
            }
            else
            {
              string s = ((tOr) this).g().vn(false).AF(current.vF());
              laq.Add((LBL) new LUS(new LUD(LUV.Text, s)));
            }
          }
        }
        finally
        {
          if (enumerator != null)
            enumerator.Dispose();
        }
        result.Add(laq);
      }
      return result;
    }
  }
}

namespace rho230R
{
    /// <summary>
    /// Its children are the targets of an IN.
    /// </summary>
    internal sealed class tGA : tAC
   {
    public tGA(tyy parent)
      : base("IN(targets)", parent, true)
    {
    }

    /// <summary>
    /// Returns the mE() of each child in order only when every child is a tAi whose mp().u()
    /// matches table.u() under tUO.c; any other child makes the result null, and no children give
    /// an empty array.
    /// </summary>
    public LBL[] g(LGB table)
    {
      LBL[] targets = new LBL[this.Wa()];
      int index = 0;
      WWW<typ> enumerator = this.P();
      try
      {
        while (enumerator.MoveNext())
        {
          typ current = enumerator.Current;
          if (!(current is tAi) || !tUO.c(((tAi) current).mp().u(), table.u()))
            return (LBL[]) null;
          targets[index++] = ((tAi) current).mE();
        }
      }
      finally
      {
        if (enumerator != null)
          enumerator.Dispose();
      }
      return targets;
    }

    public override bool vX() => true;

    /// <summary>
    /// Walks up through vO() to the root; a node that is its own root reports false, and any other
    /// node takes the root's answer.
    /// </summary>
    public override bool vW()
    {
      tyy root = (tyy) this;
      while (root.vO() != null)
        root = root.vO();
      return root != this && root.vW();
    }

    /// <summary>
    /// True as soon as any item of vY() reports vz.
    /// </summary>
    public override bool vz()
    {
      WWW<tyM> enumerator = this.vY().P();
      try
      {
        while (enumerator.MoveNext())
        {
          if (enumerator.Current.vz())
            return true;
        }
      }
      finally
      {
        if (enumerator != null)
          enumerator.Dispose();
      }
      return false;
    }

    /// <summary>
    /// More than one target yields a new tAp; zero or one target defers to the base.
    /// </summary>
    public override tyz Wh(bool value) => this.Wa() <= 1 ? base.Wh(value) : (tyz) new tAp();
  }
}

namespace rho230R
{
    /// <summary>
    /// Stores typ keys with the shared Marker as every value. As a typ itself, its value is null,
    /// and it counts as null while empty.
    /// </summary>
    internal class tGM : tML<typ, object>, typ
   {
    private int valueType;
    private static object Marker = new object();
    private tBL context;

    public tGM(int valueType, tBL context)
      : base((IComparer<typ>) new tGM.@is(context))
    {
      this.valueType = valueType;
      this.context = context;
    }

    /// <summary>
    /// With valueType 16, a non-null value is looked up by its text form, which is also the form D
    /// stores.
    /// </summary>
    public virtual bool hl(typ value)
    {
      if (this.valueType == 16 && !value.vC())
      {
        string s = this.context.vn(false).AF(value.vF());
        value = (typ) new tyK((object) s);
      }
      return this.ContainsKey(value);
    }

    /// <summary>
    /// Duplicates are ignored. hl converts its own copy of the value, so the value is converted
    /// again here before it is stored.
    /// </summary>
    public void D(typ value)
    {
      if (this.hl(value))
        return;
      if (this.valueType == 16 && !value.vC())
        value = (typ) new tyK((object) this.context.vn(false).AF(value.vF()));
      this.Ek(value, tGM.Marker);
    }

    public object vF() => (object) null;

    public void Xl(object value)
    {
    }

    public void Xk(object value)
    {
    }

    /// <summary>
    /// An empty set counts as null, for example in the comparer.
    /// </summary>
    public bool vC() => this.N() == 0;

    public int GS(typ other, tBL context) => 0;

    public int vt() => tyr.od.E.Q();

    public int vp() => -99;

    public sealed class @is : IComparer<typ>
    {
      private tBL context;

      public @is(tBL context) => this.context = context;

      /// <summary>
      /// Null-like keys sort before all others and equal each other, so a set holds at most one of
      /// them; otherwise the left key's GS decides, and only the sign of the ±int.MaxValue results
      /// matters.
      /// </summary>
      public int Compare(typ left, typ right) => left.vC() ? (right.vC() ? 0 : -int.MaxValue) : (right.vC() ? int.MaxValue : left.GS(right, this.context));
    }
  }
}

namespace rho230R
{
    /// <summary>
    /// Passes -99 so that stored rows skip text conversion; hl checks membership directly through
    /// the comparer.
    /// </summary>
    internal sealed class tGi : tGM
   {
    public tGi(tBL context)
      : base(-99, context)
    {
    }

    public override bool hl(typ value) => this.ContainsKey(value);
  }
}

namespace rho230R
{
    /// <summary>
    /// Reads one value from the first row of a one-column cursor.
    /// </summary>
    internal class tGO : tOr
   {
    private Lzy column;

    internal tGO(LGO table, string alias, tyy parent, bool flag, tiz connection, tBL context)
      : base(table, alias, parent, flag, true, connection, context)
    {
    }

    protected override tAO X(
      LGO table,
      string alias,
      tyy parent,
      bool flag,
      tiz connection,
      tBL context)
    {
      return (tAO) new tGO(table, alias, parent, flag, connection, context);
    }

    /// <summary>
    /// tGx's bv returns -1, so its cursors pass the bv() check.
    /// </summary>
    protected override bool vm(yt source) => source.ba() == 1 && source.bv() <= 1;

    protected override typ vl(yt source)
    {
      // The column from Q(0, type) is kept so that Gz can return it later.
      int type = source.bW()[0].x();
      this.column = this.Q(0, type);
      // Only the first row is read; a source with no rows gives tyN.W instead of a value.
      return source.bU() ? (typ) new tyK(source.tm(0, type), type, this.g().kt()) : tyN.W;
    }

    /// <summary>
    /// Loads the value at once through x(false).
    /// </summary>
    public override void XS(tBL context) => this.x(false);

    public override Lzy Gz(int index, int type) => this.column != null ? this.column : base.Gz(index, type);
  }
}
