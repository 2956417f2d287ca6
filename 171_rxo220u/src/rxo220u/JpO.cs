/*
 * Runs a statement held in N by choosing one of several result paths in yt. yJ sets this class's H
 * to 1 or 2, from N.GX() and the "autocache" setting, when H is still 0; yF and yc check bew
 * before execution. yt then tries these paths in order: a direct path chosen by RR.i on the H
 * declared on eV; a JQI provider for a select whose source reports AG(); a JdG-backed result when
 * h is set; an AutoCache path that refreshes each referenced table and renames N's columns to
 * cached aliases; and finally the abstract oI.
 */
using System;
using rxo220u;
namespace rxo220u
{
internal abstract class JpO : rxo220u.eV
{
  /// <summary>
  /// This field hides the H declared on eV, so code that casts to eV or writes base.H reaches that
  /// member instead. 0 means undecided: yJ replaces it, and f sets it directly.
  /// </summary>
  protected internal int H = 0;
  protected internal abstract rxo220u.lO oI();
  public void f(int b)
  {
    H = b;
    return;
  }
  protected internal override void yF()
  {
    // The bew checks run only when bit 2 of yu() is set. A null bew raises error 240, and bew.O()
    // being false raises error 201.
    bool check = (yu() & 2) <= 0;
    if (!check)
    {
      check = bew == null;
      if (check)
      {
        throw rxo220u.tt.i(240);
      }
      check = bew.O();
      if (!check)
      {
        throw rxo220u.tt.i(201);
      }
    }
  }
  protected internal override void yc()
  {
    bool check = bew.Ol();
    if (!check)
    {
      Bm();
    }
  }
  protected internal override void yJ()
  {
    // Example: with H at 0, N.GX() null and "autocache" on, H becomes 2, which opens the AutoCache
    // branch of yt. A non-null GX() or the setting being off gives 1.
    bool check = (0) != H;
    if (!check)
    {
      check = (N.GX() != null) || (!bex.Ws("autocache", false));
      if (check)
      {
        H = 1;
      }
      else
      {
        H = 2;
      }
    }
    check = N.E() == null || (N.E().oX() == null);
    if (!check)
    {
      rxo220u.JfW.V(N.E().oX());
    }
    // The base preparation is skipped when base.l.O() is true.
    check = base.l.O();
    if (!check)
    {
      base.yJ();
    }
    return;
  }
  protected internal override rxo220u.lO yt()
  {
    // Reads the H declared on eV through base, not this class's field.
    bool direct = rxo220u.RR.i(base.H);
    bool check = direct;
    if (check)
    {
      // Procedure references are followed through nested AA() sources. Only an og() named ExecSp
      // (by pO.QN) returns here; other procedure sources fall through to the later checks.
      check = ReferencesProcedure(N.E());
      if (check)
      {
        check = (N.E() != null) && (N.E().og() != null) && pO.QN("ExecSp", N.E().og().G());
        if (check)
        {
          return ExecSp();
        }
      }
      else
      {
        check = bex.WH((JOt)141, false);
        if (!check)
        {
          rxo220u.Jhp<rxo220u.JhX> columns;
          // For a JXk select whose C() equals jd.Ov.h(), every selected item must pass Jtp.h. The
          // result has no columns and carries option 124 set to "Disable".
          check = (N.E() != null) && (((rxo220u.JXk)N.E()).C().Equals(jd.Ov.h()));
          if (check)
          {
            columns = N.E().oX();
            rxo220u.Jhl<rxo220u.JhX> items = columns.m();
            try
            {
              while (items.MoveNext())
              {
                check = rxo220u.Jtp.h(items.Current);
                if (!check)
                {
                  throw rxo220u.GJ.b("Core", rxo220u.GJ.i("The table name is not specified.", new object[0]), new object[0]);
                }
              }
            }
            finally
            {
              if (items != null)
              {
                ((System.IDisposable)items).Dispose();
              }
            }
            rxo220u.lO empty = new rxo220u.Jdf(bex, (rxo220u.dd)null).j(new rxo220u.JOl[] {}, new rxo220u.cud<rxo220u.cup>()).h();
            rxo220u.OO options = new rxo220u.OO(bex, (rxo220u.Xl)null, new rxo220u.JOl[] {});
            options.d((JOt)124, "Disable");
            rxo220u.JdZ result = new rxo220u.JdZ(bex, N.O(), empty);
            result.i(new rxo220u.JSh(empty.DP()));
            result.R(options);
            result.C(false);
            result.G();
            return result;
          }
          rxo220u.JMV statement = N;
          // Each column of N.O() is resolved by JQd against the Jdn validator. The first error it
          // records is thrown at once, so later columns are not checked.
          rxo220u.Jdn validator = new rxo220u.Jdn(bex.WH((JOt)54, false));
          validator.j(statement.O().rL());
          validator.h(bex.DJ("PseudoColumns"));
          columns = statement.O().oX();
          rxo220u.JQd resolver = new rxo220u.JQd((rxo220u.Xl)bex, statement.O());
          for (int i = 0; i < columns.w(); i++)
          {
            resolver.m(columns.w(i), validator);
            check = validator.b() != null;
            if (check)
            {
              throw validator.b();
            }
          }
          return new rxo220u.Jdf(bex, (rxo220u.dd)null).q(N, validator.p(), (string)null, o);
        }
      }
    }
    // Unlike ReferencesProcedure, this test looks only at the direct og() and does not follow AA()
    // sources. a is prepared on a new JQI and kept.
    check = base.l.O() || (!SelectsFromProcedure(N));
    if (!check)
    {
      rxo220u.dd provider = new rxo220u.JQI(bew, bex.Ia());
      a = provider.sZ(new rxo220u.JGh(N, this.j(), null, null));
      return provider.sD(a, s, base.V());
    }
    check = h;
    if (check)
    {
      // V() may return a rewritten copy of N, and that copy feeds the JdG source.
      rxo220u.JMV current = V();
      rxo220u.JdG source = new rxo220u.JdG(bex, current.O(), new rxo220u.JQl<rxo220u.cOA>());
      source.Ne(k);
      return new rxo220u.Jdf(bex, source).h(new rxo220u.MS(), current.O(), true).h();
    }
    // When pO.YF reports the configured name, "UserViews" is used as the schema to look for.
    string viewsSchema = bew.DJ("UserViewsSchemaName");
    check = pO.YF(viewsSchema);
    if (check)
    {
      viewsSchema = "UserViews";
    }
    rxo220u.JpO.UserViewsFinder finder = new rxo220u.JpO.UserViewsFinder(viewsSchema);
    finder.Dy(N);
    // When none of these holds, a statement whose O() is not a JMO goes to ZZ, and a JMO falls
    // through to oI. When any holds, AutoCache runs only if the path is not direct, no table is in
    // the user views schema, and this class's H is 2.
    check = base.l.O() || (bex.WH((JOt)139, false)) || (N.E() == null) || ((N.E().og() != null) && (!Jtp.T(N.E().og().G())));
    if (!check)
    {
      if (!(N.O() is rxo220u.JMO))
      {
        return new rxo220u.ZZ(bex, null).@as(N);
      }
    }
    else
    {
      check = direct || (finder.j()) || (2 != H);
      if (!check)
      {
        rxo220u.Jhp<rxo220u.JMk> tables = Jtp.l(N.O());
        // A refresh failure stops the loop and is rethrown as one QueryStatement error that names
        // AutoCache.
        try
        {
          for (int i = 0; i < tables.w(); i++)
          {
            RefreshCache(tables.w(i));
          }
        }
        catch (System.Exception ex)
        {
          throw rxo220u.GJ.f("QueryStatement", "AutoCache execution failed. Please delete the cache data or disable AutoCache and try again. Error:{0}", ex, new System.Object[] { rxo220u.pO.Fh(ex) });
        }
        rxo220u.eh cacheQuery = new rxo220u.eh();
        // The renaming works on N.oQ(), so N keeps its own column names for the mapping below.
        rxo220u.JMV cacheStatement = (rxo220u.JMV)N.oQ();
        rxo220u.cJO cacheSettings = rxo220u.cJO.V(bex.Io(), (rxo220u.clp<string, string>)null, (rxo220u.cJO)null);
        int tableCount = tables.w();
        rxo220u.clp<string, string> aliases = new rxo220u.clp<string, string>();
        rxo220u.clp<string, rxo220u.JOl> cachedColumns = new rxo220u.clp<string, rxo220u.JOl>();
        rxo220u.Jfc renamer = new rxo220u.Jfc();
        for (int i = 0; i < tableCount; i++)
        {
          rxo220u.JMk table = tables.w(i);
          rxo220u.OY tableColumns = rxo220u.IV.T((rxo220u.Xl)bex, table.f(), table.A(), table.G());
          int columnCount = tableColumns.S();
          for (int j = 0; j < columnCount; j++)
          {
            rxo220u.JOl column = tableColumns.m(j);
            string alias = rxo220u.eR.R(aliases, table, column.T(), cacheSettings.bzs, !cacheSettings.n);
            // Example: table.j() "t" with column "Id" gives the key pO.Wg("t[Id]"). The alias from
            // eR.R is stored under that key and also maps back to the column, and renamer learns
            // to replace that column with the alias.
            string key = pO.Wg(table.j() + "[" + column.T() + "]");
            aliases.HJ(key, alias);
            cachedColumns.HJ(alias, column);
            renamer.U(table.f(), table.A(), table.G(), column.T());
            renamer.O(table.f(), table.A(), table.G(), column.T(), alias);
          }
        }
        // Renaming runs before the Jfk pass with mode 1, and both change cacheStatement only.
        renamer.Dy(cacheStatement);
        rxo220u.Jfk rewriter = new rxo220u.Jfk();
        rewriter.d(1);
        rewriter.Dy(cacheStatement);
        cacheQuery.K(bew);
        cacheQuery.Hu(cacheStatement);
        cacheQuery.G(1);
        cacheQuery.yv();
        cacheQuery.E(bex.DP(false));
        rxo220u.lO cacheResult = cacheQuery.Hv(s);
        rxo220u.JOl[] resultColumns = cacheResult.DP();
        rxo220u.JOl[] mappedColumns = new rxo220u.JOl[resultColumns.Length];
        rxo220u.JMV original = N;
        // Applies the same It.x rewrite as l() when E().b() holds, so the select items line up
        // with the result columns.
        if ((N.E() != null) && (N.E().b()))
        {
          original = rxo220u.It.x(N, this);
        }
        rxo220u.Jhp<rxo220u.JhX> selected = original.O().oX();
        // Result column i is paired with select item i. A result name found in cachedColumns takes
        // the cached column's metadata, and its Y() as the type name unless the item has ry().
        // Other columns wrap the result column as it is. Labels use T() when rr() holds, else G().
        for (int i = 0; i < resultColumns.Length; i++)
        {
          rxo220u.JhX item = selected.w(i);
          rxo220u.JOl resultColumn = resultColumns[i];
          rxo220u.JOl cached = (rxo220u.JOl)cachedColumns.m(resultColumn.T());
          check = cached == null;
          if (check)
          {
            string label = item.rr() ? item.T() : item.G();
            mappedColumns[i] = rxo220u.JGY.n(i, null, (string)null, item.G(), label, resultColumn);
          }
          else
          {
            string label = item.rr() ? item.T() : item.G();
            string typeName = item.ry() == null ? cached.Y() : item.ry().S();
            mappedColumns[i] = rxo220u.JGY.n(i, cached.Y(), typeName, item.G(), label, cached);
          }
        }
        return new rxo220u.JlY(bex, cacheResult, mappedColumns);
      }
    }
    return oI();
  }
  public override void HM(rxo220u.JMV b)
  {
    base.HM(b);
  }
  /// <summary>
  /// Builds a statement with a single JMI clause for the table and runs it on bew with an empty
  /// JGp. When bew.A reports no entries for the table, bqc.bzt is set. bqd comes from
  /// "CacheTolerance" (default 600), and bqc.u and bqc.T are filled from bex.IN() when pO.YF
  /// reports them.
  /// </summary>
  private void RefreshCache(rxo220u.JMk table)
  {
    rxo220u.JhJ builder = rxo220u.JhJ.h();
    rxo220u.JMI cacheClause = new rxo220u.JMI((rxo220u.hl)null);
    cacheClause.es(table);
    builder.b(cacheClause);
    rxo220u.Jde cacheStatement = new rxo220u.Jde(false);
    cacheStatement.K(bew);
    cacheStatement.Hu(rxo220u.JMV.R(builder.V()));
    cacheStatement.G(1);
    cacheStatement.yv();
    rxo220u.JGA[] cached = bew.A(table.f(), table.A(), table.G());
    bool check = ((0) != cached.Length) || (cacheStatement.bqc == null);
    if (!check)
    {
      cacheStatement.bqc.bzt = true;
    }
    cacheStatement.bqd = bex.WW("CacheTolerance", 600);
    check = (cacheStatement.bqc == null) || (!pO.YF(cacheStatement.bqc.u));
    if (!check)
    {
      cacheStatement.bqc.u = bex.IN().E();
    }
    check = (cacheStatement.bqc == null) || (!pO.YF(cacheStatement.bqc.T));
    if (!check)
    {
      cacheStatement.bqc.T = bex.IN().T();
    }
    cacheStatement.Hv(new rxo220u.JGp());
  }
  protected internal rxo220u.JMV V()
  {
    return l(null);
  }
  /// <summary>
  /// Calls yP() first, then returns N itself, or an It.x rewrite of it when N.E().b() holds.
  /// </summary>
  protected internal rxo220u.JMV l(string b)
  {
    yP();
    rxo220u.JMV statement = N;
    bool check = (N.E() != null) && (N.E().b());
    if (check)
    {
      statement = rxo220u.It.x(N, this);
    }
    return statement;
  }
  /// <summary>
  /// For an AG() source named ExecSp, o is replaced by JQR.K applied to the first parameter, and an
  /// empty or missing parameter list is an error. The select items of N.E() are then matched
  /// against o's procedure columns.
  /// </summary>
  private rxo220u.lO ExecSp()
  {
    bool check = N.E() != null;
    if (check)
    {
      rxo220u.JMt select = N.E();
      rxo220u.JMk source = select.og();
      check = (source != null) && (source.AG());
      if (check)
      {
        check = pO.QN("ExecSp", source.G());
        if (check)
        {
          rxo220u.Jhp<rxo220u.JhV> parameters = source.C().V();
          check = (parameters != null) && (0 < parameters.w());
          if (check)
          {
            o = rxo220u.JQR.K(parameters.w(0));
          }
          else
          {
            throw rxo220u.GJ.b("ExecSP", "There are no parameters specified in the ExecSP TableValueFunction.", new object[0]);
          }
        }
      }
    }
    rxo220u.JMt query = N.E();
    rxo220u.Jhp<rxo220u.JhX> columns = query.oX();
    rxo220u.OY resultColumns = ResultColumns(columns);
    return new rxo220u.Jdf(bew, (rxo220u.dd)null).Y(resultColumns, null, o);
  }
  /// <summary>
  /// Only procedure columns whose A() is 6 are used. A Jtn item adds all of them, with indexes
  /// counted from 0 for each item. A named item takes the first column whose q() matches by pO.QN,
  /// indexed by its position in the full list, or throws. Example: for columns with A() values 1,
  /// 6, 6, a Jtn item gives indexes 0 and 1, while naming the third column gives 2.
  /// </summary>
  private rxo220u.OY ResultColumns(rxo220u.Jhp<rxo220u.JhX> b)
  {
    rxo220u.JQc procedureColumns = bew.T(o.f(), o.A(), o.G());
    rxo220u.OY result = new rxo220u.OY();
    rxo220u.Jhl<rxo220u.JhX> items = b.m();
    try
    {
      while (items.MoveNext())
      {
        rxo220u.JhX item = items.Current;
        bool check = item is rxo220u.Jtn;
        if (check)
        {
          int index = 0;
          foreach (rxo220u.JGX column in procedureColumns.m())
          {
            check = 6 == column.A();
            if (check)
            {
              result.S(new rxo220u.JGY(index++, column.l(), column.p(), column.V(), column.V(), column.q(), column.q(), column.G(), 0, column.i(), column.w(), column.eS(), false, false, false, true, true, false, false, null, null, null));
            }
          }
        }
        else
        {
          string name = item.T();
          string label = item.T();
          bool found = false;
          for (int n = 0; n < procedureColumns.S(); n++)
          {
            rxo220u.JGX column = ((rxo220u.Rt<rxo220u.JGX>)procedureColumns).m(n);
            check = (6 == column.A()) && (true == rxo220u.pO.QN(column.q(), name));
            if (check)
            {
              result.S(new rxo220u.JGY(n, column.l(), column.p(), column.V(), column.V(), name, label, column.G(), 0, column.i(), column.w(), column.eS(), false, false, false, true, true, false, false, null, null, null));
              found = true;
              break;
            }
          }
          check = found;
          if (!check)
          {
            throw rxo220u.GJ.b(dO.Nc.e, "The column [{0}] does not exist.", new System.Object[] { name });
          }
        }
      }
    }
    finally
    {
      if (items != null)
      {
        ((System.IDisposable)items).Dispose();
      }
    }
    return result;
  }
  /// <summary>
  /// Follows AA() sources into V() recursively. It returns true at an AG() source, and false when
  /// there is no select, no og(), or a source that is neither.
  /// </summary>
  private static bool ReferencesProcedure(rxo220u.JMt b)
  {
    bool check = b != null;
    if (check)
    {
      rxo220u.JMk source = b.og();
      check = source != null;
      if (check)
      {
        check = source.AA();
        if (check)
        {
          return ReferencesProcedure(source.V());
        }
        check = source.AG();
        if (check)
        {
          return true;
        }
      }
    }
    return false;
  }
  private static bool SelectsFromProcedure(rxo220u.JMV b)
  {
    bool check = b.E() != null;
    if (check)
    {
      rxo220u.JMt select = b.E();
      rxo220u.JMk source = select.og();
      check = (source != null) && (source.AG());
      if (check)
      {
        return true;
      }
    }
    return false;
  }
  /// <summary>
  /// Visits table references through ln. DH sets found when a table's A() matches the schema name
  /// by pO.QN, and it always delegates to the base. found is never reset, so an instance reports
  /// whether any match was seen.
  /// </summary>
  internal sealed class UserViewsFinder : rxo220u.ln
  {
    private bool found;
    private string schemaName;
    public UserViewsFinder(string c)
      : base()
    {
      this.schemaName = c;
      this.found = false;
    }
    public bool j()
    {
      return found;
    }
    protected override rxo220u.JMk DH(rxo220u.JMk c)
    {
      bool check = pO.QN(c.A(), schemaName);
      if (check)
      {
        found = true;
      }
      return base.DH(c);
    }
  }
}
}
