/*
 * Builds the query for one table and decides which WHERE conditions are passed on instead of being
 * kept. Accepted equality values go into y keyed by the lower-case column name, and the column
 * count of the last accepted filter is remembered for W(). The class also collects the distinct
 * "other:realname" values of the requested columns. Callers can turn off WHERE support, so that AT
 * rejects any condition, or tell AZ to skip the base execution.
 */
using System;
using lordaro;
 
namespace lordaro
{
  internal class VfI : VBJ
  {
    private int columnCount;
    private string tableName;


    private bool whereSupported = true;
    private USz<string> realNames = new USz<string>();
    private bool skipExecute = false;

    public VfI(Uml table, fV factory)
      : base(table, factory)
    {
      this.tableName = table.a();
    }

    public override void AT()
    {
      base.AT();
      // The error message names the operator of the first WHERE condition.
      if (this.dyb.Hw() > 0 && !this.whereSupported)
        throw new gO("500", ((UfX) this.dyb.JP(0).y).g() + " operator is not supported in the WHERE clause");
    }

    public override void AZ()
    {
      if (this.skipExecute)
        return;
      base.AZ();
    }

    public override bool qS(UmQ column)
    {
      try
      {
        // An ANd column registers the real name of every column in the table.
        if (column is ANd)
        {
          foreach (AUf aufIn in this.dya.g())
            this.qK(aufIn.yH((object) "other:realname"));
        }
        else
          this.qK(this.dya.Ru(column.g(), (object) "other:realname"));
        return true;
      }
      catch (gO)
      {
        // A gO raised while a name is resolved makes qS report that the column is not accepted.
        return false;
      }
    }

    private void qK(string realName)
    {
      // Empty names and repeats are dropped, so the list stays distinct in first-seen order.
      if (dN.mo(realName) || this.realNames.Contains(realName))
        return;
      this.realNames.Add(realName);
    }

    protected internal override void AD()
    {
      // Only statement kinds ANT.ym and ANT.SL are handled. Every column except Id stores its
      // value under its upper-case name, and any failure is rethrown as a 500 gO.
      if (this.dxz != ANT.ym && this.dxz != ANT.SL)
        return;
      foreach (UmQ umQ in this.dxy.SJ())
      {
        string columnName = umQ.g();
        if (!dN.Md(columnName, "Id"))
        {
          try
          {
            this.dxw.s((object) columnName.ToUpper(), (object) umQ.b().g(""));
          }
          catch (Exception ex)
          {
            throw new gO("500", dN.XE(ex));
          }
        }
      }
    }

    public override bool nV(UBC op, pl left, pl right, bool negated)
    {
      AUf column = left.wA();
      string lower = column.I().ToLower();
      // For the worksheets table, workbookid can be passed on with Equal or with In.
      if (dN.Md(this.tableName, "worksheets"))
      {
        if (dN.Md(lower, "workbookid"))
        {
          if (op == UBC.Equal)
          {
            this.y.s((object) lower, (object) new VJO(lower, right.wV()));
            return true;
          }
          if (op == UBC.In)
          {
            USz<string> values = right.wu();
            VSg list = new VSg();
            foreach (string value in (UmR<string>) values)
              list.oo(list.M() == 0 ? (object) value : (object) ("," + value));
            this.y.s((object) lower, (object) new VJO(lower, list.ToString()));
            return true;
          }
        }
      }
      if (op == UBC.Equal)
      {
        bool filterable = dN.Me(column.yH((object) "other:filterable"), false);
        // Elsewhere, only equality on a column marked filterable, or on Id, is accepted.
        if (filterable || dN.Md(lower, "Id"))
        {
          this.y.s((object) lower, (object) new VJO(lower, right.wV()));
          this.columnCount = dN.Mr(column.yH((object) "other:columncount"), -1);
          return true;
        }
      }
      // Returning false leaves the condition out of y.
      return false;
    }

    public override bool qy(UzW clause)
    {
      // qy declines every clause it is given.
      return false;
    }

    public void qP(string name)
    {
      this.tableName = name;
    }

    public USz<string> M()
    {
      return this.realNames;
    }

    public void qi(bool skip)
    {
      this.skipExecute = skip;
    }

    public void qc(bool supported)
    {
      this.whereSupported = supported;
    }

    public int W()
    {
      return this.columnCount;
    }
  }
}
