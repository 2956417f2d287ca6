/*
 * Base command that chooses how a query's results are produced: an empty result that carries only
 * the column layout, a DFl result, a cached path, or the subclass's own yN. The cached path first
 * runs CacheTables over the referenced tables, then runs an alias-rewritten copy of the query
 * through a separate command. RT settles the cache mode in k before Rf reads it, and Ri checks the
 * connection when flag 2 is set. S prepares the query used by the empty and cached paths, adding a
 * function column when the first field has no definition.
 */
using System;

namespace ur190W
{
  abstract class DEa
    : DBi
  {
    /// <summary>
    /// Cache mode: 0 means unset and lets RT choose, 2 selects the cached path in Rf, and 1 does
    /// not.
    /// </summary>
    protected internal int k = 0;

    protected internal abstract Dls yN();

    public void n(int mode)
    {
      k = mode;
    }

    protected internal override void Ri()
    {
      // Flag 2 of Ry() requires a connection that passes R.B(): error 240 is thrown when R is
      // null, and 201 when R.B() is false.
      if ((Ry() & 2) > 0)
      {
        if (R == null)
        {
          throw DHc.C(240);
        }
        if (!R.B())
        {
          throw DHc.C(201);
        }
      }
    }

    protected internal override void RT()
    {
      // A mode is chosen here only if it is still 0: 2 when q.un() is null and the connection's
      // autocache setting is true, otherwise 1. A value set earlier through n is kept.
      if (k == 0)
      {
        if (q.un() == null && R.av("autocache", false))
        {
          k = 2;
        }
        else
        {
          k = 1;
        }
      }
      if (q.X() != null && q.X().hh() != null)
      {
        rrN.I(q.X().hh());
      }
      if (!R.qS())
      {
        base.RT();
      }
    }

    protected internal override Dls Rf()
    {
      bool schemaOnly = DoK.k(G);
      if (schemaOnly && !lHQ.k.r((rlH)110, false))
      {
        Daa query = this.Q();
        return new DEm(new ris<vcy>(), query.m(), (DQy)R, this);
      }
      if (cru)
      {
        Daa query = this.Q();
        return new DEm(new ris<vcy>(), query.m(), (DQy)R, this);
      }
      if (!R.qS() && !lHQ.k.r((rlH)108, false) && q.X() != null && q.X().B().Equals(""))
      {
        return new DFl(R, null).l(q);
      }
      // Cached path: each column of each referenced table gets an alias and is mapped to it in the
      // rewriter. The rewritten copy of the query runs through a DBu command on the same
      // connection, and its results are wrapped in DBx together with the FullFunction form of the
      // query.
      if (!schemaOnly && k == 2)
      {
        Dxa<Dzs> tables = Dzj.Y(q.m());
        CacheTables(tables);
        DBu cacheCommand = new DBu();
        Daa cacheQuery = Daa.n(q.d());
        roz options = roz.B(R.U(false), (rul<string, string>)null, (roz)null);
        int tableCount = tables.V();
        rul<string, string> aliases = new rul<string, string>();
        rrt rewriter = new rrt();
        for (int tableIndex = 0; tableIndex < tableCount; tableIndex++)
        {
          Dzs table = tables.l(tableIndex);
          DsQ tableColumns = DHx.p((DlW)R, table.X(), table.Q(), table.n());
          int columnCount = tableColumns.n();
          for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
          {
            rlD column = tableColumns.Y(columnIndex);
            // DBN.U receives the aliases built so far, and the new alias is stored under the
            // table's d() followed by the column name in brackets.
            string alias = DBN.U(aliases, table, column.e(), options.F, !options.L);
            string key = Drr.eA(table.d() + "[" + column.e() + "]");
            aliases.B(key, alias);
            rewriter.I(table.X(), table.Q(), table.n(), column.e());
            rewriter.e(table.X(), table.Q(), table.n(), column.e(), alias);
          }
        }
        rewriter.B(cacheQuery);
        rrg builder = new rrg();
        builder.j(1);
        builder.B(cacheQuery);
        ((DBi)cacheCommand).B(R);
        cacheCommand.Rc(cacheQuery);
        cacheCommand.H(1);
        cacheCommand.Rx();
        cacheCommand.B(R.qi(false));
        Dls cachedResults = cacheCommand.Rv(base.Q);
        Daa fullQuery = S("FullFunction");
        return new DBx(cachedResults, fullQuery.m(), R);
      }
      return this.yN();
    }

    public override void Ra(Daa query)
    {
      base.Ra(query);
    }

    private void CacheTables(Dxa<Dzs> tables)
    {
      DxE builder = DxE.m();
      Dzv statement = new Dzv((DlN)null);
      statement.l(tables);
      builder.Q((Dxu)statement);
      DmE command = new DmE(false);
      command.B(R);
      command.Rc(Daa.n(builder.Q()));
      command.H(1);
      command.Rx();
      // CacheTolerance falls back to 600 when the connection gives no value.
      command.i = R.B("CacheTolerance", 600);
      // When Drr.ex holds for q.q or q.e, they are filled from R.qt().d() and R.qt().B() before
      // the command runs.
      if (command.q != null && Drr.ex(command.q.q))
      {
        command.q.q = R.qt().d();
      }
      if (command.q != null && Drr.ex(command.q.e))
      {
        command.q.e = R.qt().B();
      }
      command.Rv(new rlm());
    }

    protected internal Daa Q()
    {
      return S(null);
    }

    protected internal Daa S(string function)
    {
      Rs();
      Daa query = q;
      Dxa<DNv> fields = q.m().hh();
      if (q.X() != null && q.X().d())
      {
        query = DHa.e(q, this);
      }
      // A Dia column is added to the returned query only when the first field of q lacks a
      // definition. It is built from a DFD that carries function, which is null from Q and
      // FullFunction from the cached path.
      if (fields.V() > 0 && fields.l(0).A() == null)
      {
        Dzs table = crv;
        if (table == null)
        {
          table = new Dzs("");
        }
        if (table != null && table.n() != null)
        {
          DFD definition = new DFD(R);
          definition.e(function);
          definition.t(q, V);
          Dia column = new Dia(R, definition, table.X(), table.Q(), table.n(), V);
          query.m().hv(column);
        }
      }
      return query;
    }
  }
}
