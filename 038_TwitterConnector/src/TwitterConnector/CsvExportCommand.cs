/*
 * Runs the select behind an export statement and, when the target has a URL scheme, copies the
 * rows into a new table over a separate connection. Prepare takes the target from the export
 * target, falling back to the table's c(), h() or m(). It splits the target at "://" into scheme
 * and connection string and replaces Query with the inner select before the auto-cache preparation
 * runs. CreateResult then creates the table and executes one prepared insert per row. It returns
 * only the summed affected count.
 */
using System;

namespace TwitterConnector
{
  internal sealed class CsvExportCommand : AutoCacheCommand
  {
    private ITableNameRef exportTable;
    private string exportTarget;
    private string exportScheme;
    private string exportConnection;

    protected internal override void Prepare()
    {
      itl e = Query.m();
      exportTable = e.v();
      exportTarget = e.E();
      string r = exportTarget;
      ITableNameRef t = exportTable;
      // Each fallback applies only while the previous value is empty.
      if (StringUtil.Pl(r))
      {
        r = t.c();
      }

      if (StringUtil.Pl(r))
      {
        r = t.h();
      }

      if (StringUtil.Pl(r))
      {
        r = t.m();
      }

      string[] y = SplitUrl(r);
      if (y != null && y.Length == 2)
      {
        exportScheme = y[0];
        exportConnection = y[1];
      }

      // Without a scheme, Query is left unchanged and CreateResult returns the base result as a
      // plain select.
      if (!StringUtil.Pl(exportScheme))
      {
        iNV z = iNV.j(TwitterOperationRegistry.ConfigProperties.U(ConfigKey.SqlDialect));
        Query = CommandTextInfo.h(z.yL(e.Y()));
      }

      base.Prepare();
    }

    protected internal override DataReaderResult CreateResult()
    {
      DataReaderResult e = base.CreateResult();
      if (StringUtil.Pl(exportScheme))
      {
        return e;
      }

      // LD() opens the export work and Lw() follows the row loop; both wrap the create and insert
      // calls.
      IProviderConnection r = OpenExportConnection(exportScheme, exportConnection);
      r.LD();
      ColumnDefinition[] t = e.eD();
      CommandTextInfo y = CommandTextInfo.h(BuildCreateTableSql(exportTable, t));
      // The create-table statement runs once, with null parameters and level 0.
      r.nH(new MetadataCommand(y, 1), null, 0);
      CommandTextInfo z = CommandTextInfo.h(BuildInsertSql(exportTable, t));
      MetadataCommand ab = new MetadataCommand(z, 1);
      r.LB(ab);
      ParameterList ad = CreateParameters(t);
      int ae = 0;
      // Parameter values are overwritten by position for each row, and each insert's eA() is added
      // to the total.
      while (e.en())
      {
        for (int af = 0; af < ad.R(); af++)
        {
          ad.p(af).S(e.er(af));
        }

        DataReaderResult ag = r.nH(ab, ad, 0);
        ae += ag.eA();
      }
      r.Lw();
      return new ReplicationResult(ae);
    }

    private static string BuildCreateTableSql(ITableNameRef e, ColumnDefinition[] r)
    {
      iNV t = iNV.R();
      t.N(new ipO(null));
      t.yT(e);
      INodeList<ipw> y = new INodeList<ipw>();
      for (int z = 0; z < r.Length; z++)
      {
        ColumnDefinition ab = r[z];
        ipw ad = new ipw();
        ad.E = ab.p();
        // m() and b() are stored as strings, and a null fN() becomes "".
        ad.K = "" + ab.m();
        ad.M = "" + ab.b();
        ad.U = ab.fN() ?? "";
        ad.bvz = ab.fO();
        y.Add(ad);
      }

      t.yj(y);
      return t.N();
    }

    private static string BuildInsertSql(ITableNameRef e, ColumnDefinition[] r)
    {
      iNV t = iNV.R();
      t.g(new ipZ(null));
      t.yT(e);
      INodeList<INodeItem> y = new INodeList<INodeItem>();
      for (int z = 0; z < r.Length; z++)
      {
        ColumnDefinition ab = r[z];
        // Every column gets a "?" placeholder, so the positional parameters from CreateParameters
        // line up with the columns by index.
        y.Add(new SqlTableSource(ab.p(), new IParameterValue("?")));
      }

      t.d(y);
      t.yy(y);
      return t.N();
    }

    private static ParameterList CreateParameters(ColumnDefinition[] e)
    {
      ParameterList r = new ParameterList();
      for (int t = 0; t < e.Length; t++)
      {
        ColumnDefinition y = e[t];
        r.Add(new Parameter(y.p(), y.S(), null));
      }

      return r;
    }

    private static IProviderConnection OpenExportConnection(string e, string r)
    {
      IProviderConnection t;
      // Only a scheme that PathUtils.j matches against "csv" gets a connection; any other scheme
      // throws.
      if (PathUtils.j(e, "csv"))
      {
        t = new iNc(null);
      }
      else
      {
        throw new ConnectionException("", ExceptionFactory.f("Invalid database URL: '{0}'", e));
      }

      ConnectionBase y = new ZN("Data Export Provider");
      // The raw connection string is kept under "_connection" as well as being parsed into
      // separate properties.
      y.TrySetProperty("_connection", r);
      ConnectionStringReader z = new ConnectionStringReader(r);
      // Reads entries until W() returns null or throws. A parse failure stops reading but keeps
      // the properties already set.
      for (; ; )
      {
        try
        {
          ConnectionStringEntry ab = z.W();
          if (ab == null)
          {
            break;
          }

          y.TrySetProperty(ab.f, ab.T);
        }
        catch (Exception)
        {
          break;
        }
      }

      t.LH(y);
      return t;
    }

    private static string[] SplitUrl(string e)
    {
      if (e != null)
      {
        string r = e.ToLower();
        int t = r.IndexOf("://");
        if (t > -1)
        {
          return new string[] { PathUtils.a(e, 0, t), PathUtils.a(e, t + 3, e.Length) };
        }
      }

      return null;
    }
  }
}
