/*
 * Specializes the JpO statement flow in three overridable steps. yJ runs the base preparation
 * first. Then, when any of six parts read from N is present, it applies an Ih pass to N, collects
 * column lists per table from the first Jlt on the G()/su() provider chain, and passes that map to
 * an Ip pass over N. yB rewrites N in stages, reports whether anything changed, and may set the H
 * declared on eV to 2. oI reuses the prepared a when it still matches N, and prepares it again
 * otherwise.
 */
using System;
using rxo220u;
namespace rxo220u
{
  internal class JpG : JpO
  {
    protected internal override void yJ()
    {
      base.yJ();
      // Nothing more is done when l.O() is true or when all six parts read from N are null.
      bool check = ((rxo220u.eV)this).l.O();
      if (!check)
      {
        check = (N.E() == null) && (N.GL() == null) && (N.Gt() == null) && (N.GF() == null) && (N.Gc() == null) && (N.GX() == null);
        if (!check)
        {
          new rxo220u.Ih(bex).Dy(N);
          rxo220u.dd provider = G();
          // Keyed by table.G(). The map stays empty when no Jlt is on the chain, and it is still
          // handed to Ip below.
          rxo220u.clp<string, rxo220u.OY> tableColumns = new rxo220u.clp<string, rxo220u.OY>();
          while (provider != null)
          {
            // Only the first Jlt on the chain is used. The break after it ends the walk whether or
            // not collection succeeded, and an exception keeps whatever entries were already
            // added.
            check = provider is rxo220u.Jlt;
            if (check)
            {
              try
              {
                // Columns come from a new Jlt built on bex, not from the provider instance found
                // on the chain.
                rxo220u.Jlt cache = new rxo220u.Jlt(bex, null);
                rxo220u.Jhp<rxo220u.JMk> tables = Jtp.l(N.O());
                check = tables != null;
                if (check)
                {
                  rxo220u.Jhl<rxo220u.JMk> items = tables.m();
                  try
                  {
                    while (items.MoveNext())
                    {
                      rxo220u.JMk table = items.Current;
                      // Tables whose column lookup returns null are left out of the map.
                      rxo220u.JOl[] columns = cache.X(table.f(), table.A(), table.G());
                      check = columns != null;
                      if (check)
                      {
                        tableColumns.HJ(table.G(), new rxo220u.OY(columns));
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
                }
              }
              catch (System.Exception)
              {
              }
              break;
            }
            provider = provider.su();
          }
          new rxo220u.Ip(bex, tableColumns).Dy(N);
        }
      }
    }
    protected internal override rxo220u.lO Hk(rxo220u.lO b)
    {
      b = base.Hk(b);
      rxo220u.JcQ cache = bex.IM();
      cache.h(o, N, b);
      return b;
    }
    protected internal override rxo220u.lO oI()
    {
      int mode = ((rxo220u.eV)this).V();
      rxo220u.dd provider = G();
      rxo220u.JGh query;
      // a is reused only when a and bey both exist and a.Hy().G().m() equals N.m() by ordinal
      // comparison. Otherwise a is prepared again from a new JGh and stored, so a later call can
      // reuse it.
      bool stale = (null == a) || (null == bey) || (false == String.Equals(a.Hy().G().m(), N.m(), StringComparison.Ordinal));
      if (!stale)
      {
        return provider.sD(a, s, mode);
      }
      else
      {
        query = new rxo220u.JGh(N, this.j(), null, null);
        a = this.WB(provider, query);
        return provider.sD(a, s, mode);
      }
    }
    public override bool yB()
    {
      bool changed = false;
      bool check = N.E() != null;
      if (check)
      {
        rxo220u.Jtp.b(N.E());
      }
      // Whether the original database object is changed
      rxo220u.JXk source = N.O();
      // source is read before HM(N), so the reference check near the end can tell whether N.O()
      // was replaced.
      HM(N);
      // The It.x rewrite is tried only when o exists, pO.YF does not report its name, o.AG() is
      // false, setting 50 is on and l.O() is false. It counts as a change only when the result
      // does not equal N.
      bool rewrite = (null != o) && (false == pO.YF(o.G())) && (false == o.AG())
      && bex.WH((JOt)50, false) && (false == ((rxo220u.eV)this).l.O());
      check = false == rewrite;
      if (!check)
      {
        rxo220u.JMV rewritten = rxo220u.It.x(N, this);
        check = rewritten.Equals(N);
        if (!check)
        {
          changed = true;
          V(rewritten);
        }
      }
      check = false == UsesJoinedSource();
      if (!check)
      {
        rxo220u.JtV join = N.E().oZ().rH();
        // A joined source whose rH().p() is Jth.Dl is resolved with E(true). On success the join
        // is cleared with NX(null) and N is applied again; on failure the H declared on eV is set
        // to 2.
        check = join.p() != rxo220u.Jth.Dl;
        if (!check)
        {
          bool resolved = join.E(true);
          check = resolved;
          if (!check)
          {
            ((rxo220u.eV)this).H = 2;
          }
          else
          {
            N.E().NX(null);
            V(N);
            changed = true;
          }
        }
      }
      check = N.E() == null;
      if (!check)
      {
        // A select whose x() is 0 also sets that H to 2.
        check = false == (0 == N.E().x());
        if (!check)
        {
          ((rxo220u.eV)this).H = 2;
        }
      }
      check = source == N.O();
      if (!check)
      {
        changed = true;
        d();
      }
      // The base yB always runs last, and its result is OR-ed into the returned flag.
      changed |= base.yB();
      return changed;
    }
    public override bool yk()
    {
      bool check = bex.WH((JOt)139, false);
      // This is the same test JpO.yt makes before its AutoCache branch. It is true when l.O()
      // holds, setting 139 is on, N has no E(), or E().og() exists and Jtp.T rejects its name.
      return ((rxo220u.eV)this).l.O() || check || (N.E() == null) || ((N.E().og() != null) && (false == rxo220u.Jtp.T(N.E().og().G())));
    }
    private bool UsesJoinedSource()
    {
      // Setting 10 defaults to true here; when it is off, no joined-source handling happens.
      if (!bex.WH((JOt)10, true))
      {
        return false;
      }
      rxo220u.JMt select = N.E();
      if (select == null || (null == select.oZ()))
      {
        return false;
      }
      // An og() whose h() reports AG() rules the select out; otherwise oZ().rI() decides.
      if (select.og() != null && (select.og().h() != null) && (select.og().h().AG()))
      {
        return false;
      }
      if ((true == select.oZ().rI()))
      {
        return true;
      }
      return false;
    }
  }
}
