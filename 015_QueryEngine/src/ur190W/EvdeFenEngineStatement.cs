/*
 * Statement runners that execute a query taken from a context on the connection's executor and
 * report the outcome back into the context. Rh binds the context, lets subclasses prepare through
 * k, and checks each referenced table, running the BuildCreateTable statement for any table where
 * rsc.k does not hold. It then runs the query and hands the results to yO. DEi copies every row
 * out as text, while DEu, DEj and DEE only report the affected row count.
 */
using System;
using System.Collections;

namespace ur190W
{
  abstract class DEy
    : Dsc
  {
    protected internal rao n;
    protected internal DQu K;
    protected internal Daa w;
    protected internal rlm dbb;
    protected internal Dri S;
    protected internal Dgv e;

    protected internal abstract void yO(Dls results);

    public string xb()
    {
      return null;
    }

    public void Rh(rao context)
    {
      // Order matters: j must bind K, w and S before t and the query run use them. Any failure
      // becomes a Core Dcu, and results that were obtained are always closed, with close errors
      // ignored.
      j(context);
      k();
      this.t();
      Dls results = null;
      try
      {
        rla statement = new rla(w, 1);
        results = S.cJ(statement, dbb, 0);
        yO(results);
      }
      catch (Exception ex)
      {
        throw new Dcu("Core", Drr.WK(ex), ex);
      }
      finally
      {
        if (results != null)
        {
          try
          {
            results.Lz();
          }
          catch (Exception)
          {
          }
        }
      }
    }

    protected internal virtual void k()
    {
    }

    protected internal void j(rao context)
    {
      n = context;
      K = (DQu)context.fq("connection");
      w = (Daa)context.fq("query");
      dbb = (rlm)context.fq("parameters");
      e = new Dgv(K, null);
      try
      {
        S = K.qi(false);
      }
      catch (Exception ex)
      {
        throw new Dcu("Core", Drr.WK(ex), ex);
      }
    }

    protected internal void t()
    {
      Dxu source = w.m();
      // A DzW source may list several tables, and each one is checked; any other source
      // contributes only its hy() table.
      if (source is DzW)
      {
        Dxa<Dzs> tables = ((DzW)source).I();
        DNc<Dzs> enumerator = tables.W();
        try
        {
          while (enumerator.MoveNext())
          {
            EnsureTable(enumerator.Current);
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
      else
      {
        EnsureTable(source.hy());
      }
    }

    protected internal void g(Dls results)
    {
      if (results == null)
      {
        return;
      }
      rlD[] columns = results.qv();
      if (columns == null)
      {
        return;
      }
      // Maps each lowercased column name to its position.
      vra columnIndexes = new vra();
      for (int index = 0; index < columns.Length; index++)
      {
        rlD column = columns[index];
        string name = column.TR().ToLower();
        columnIndexes.LN(name, (object)index);
      }
      vcy output = n.fi();
      output.fP(true);
      // Each result row becomes a vri whose cells hold every column read as type 16 and cast to
      // string. The row is appended to n.fi(), and n.ff() is called once per row.
      while (results.LM())
      {
        vri row = new vri(columnIndexes.t());
        row.B(columnIndexes.t());
        output.fJ(columnIndexes);
        for (int index = 0; index < columns.Length; index++)
        {
          string value = (string)results.bM(index, 16);
          row.W(index, (object)value);
        }
        output.fD((ArrayList)row);
        n.ff();
      }
    }

    protected internal void Q(Dls results)
    {
      if (results != null)
      {
        // The count from qb() is stored as text under @affectedrows.
        int affectedRows = results.qb();
        n.KP("@affectedrows", affectedRows.ToString());
        n.ff();
      }
    }

    private void EnsureTable(Dzs table)
    {
      // Tables for which rsc.k holds are left alone. Otherwise the columns from e.cf feed
      // BuildCreateTable, and that statement runs with no parameters.
      if (rsc.k(S, table))
      {
        return;
      }
      Dls results = null;
      try
      {
        rlD[] columns = e.cf(K.Lw(), K.LP(), table.n());
        Daa query = Daa.n(BuildCreateTable(table, columns));
        results = S.cJ(new rla(query, 1), null, 0);
      }
      catch (Exception ex)
      {
        throw new Dcu("Core", Drr.WK(ex), ex);
      }
      finally
      {
        if (results != null)
        {
          try
          {
            results.Lz();
          }
          catch (Exception)
          {
          }
        }
      }
    }

    private static string BuildCreateTable(Dzs table, rlD[] columns)
    {
      DxE builder = DxE.m();
      builder.C(new DNi((DlN)null));
      builder.p(table);
      Dxa<DNl> definitions = new Dxa<DNl>();
      for (int index = 0; index < columns.Length; index++)
      {
        rlD column = columns[index];
        DNl definition = new DNl();
        definition.dex = column.e();
        // string.Concat turns the n() and W() values into text, giving an empty string for null.
        definition.r = string.Concat(column.n());
        definition.V = string.Concat(column.W());
        definition.j = Dzj.j(column.g());
        definition.G = column.ue();
        definition.e = column.ud();
        definitions.Add(definition);
      }
      builder.Y(definitions);
      return builder.Q();
    }
  }

  sealed class DEi
    : DEy
  {
    protected internal override void yO(Dls results)
    {
      this.g(results);
    }
  }

  sealed class DEu
    : DEy
  {
    protected internal override void yO(Dls results)
    {
      this.Q(results);
    }
  }

  sealed class DEj
    : DEy
  {
    protected internal override void yO(Dls results)
    {
      this.Q(results);
    }
  }

  sealed class DEE
    : DEy
  {
    protected internal override void yO(Dls results)
    {
      this.Q(results);
    }
  }
}
