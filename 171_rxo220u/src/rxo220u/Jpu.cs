using System;
using rxo220u;
namespace rxo220u
{
/// <summary>
/// An object of this class handles "SELECT INTO".
/// </summary>
internal sealed class Jpu : JpG
{
  private rxo220u.JMk target;
  private string targetName;
  /// <summary>
  /// scheme and connection are set only by yJ, when the chosen name contains "://"; yt skips the
  /// export when pO.YF reports scheme.
  /// </summary>
  private string scheme;
  private string connection;
  protected internal override void yJ()
  {
    rxo220u.JMf into = N.A();
    target = into.V();
    targetName = into.K();
    string name = targetName;
    rxo220u.JMk table = target;
    // The name is the first of targetName, table.f(), table.A() and table.G() that pO.YF does not
    // report.
    bool check = false == pO.YF(name);
    if (!check)
    {
      name = table.f();
    }
    check = false == pO.YF(name);
    if (!check)
    {
      name = table.A();
    }
    check = false == pO.YF(name);
    if (!check)
    {
      name = table.G();
    }
    string[] parts = SplitUrl(name);
    check = parts == null || (!(parts.Length == 2));
    if (!check)
    {
      scheme = parts[0];
      connection = parts[1];
    }
    check = pO.YF(scheme);
    if (!check)
    {
      // The dialect comes from bew.DQ(46). Null means "Sqlite", an hl instance is passed as a
      // dialect object, and anything else is cast to a dialect name string.
      object dialect = bew.DQ((JOt)46);
      check = !(null == dialect);
      if (!check)
      {
        N = rxo220u.JMV.R(rxo220u.JhJ.m("Sqlite").mT(into.f()));
      }
      else
      {
        if (dialect is rxo220u.hl)
        {
          N = rxo220u.JMV.m(rxo220u.JhJ.f((rxo220u.hl)dialect).mT(into.f()), (rxo220u.hl)dialect);
        }
        else
        {
          N = rxo220u.JMV.R(rxo220u.JhJ.m((string)dialect).mT(into.f()));
        }
      }
    }
    base.yJ();
  }
  protected internal override void yc()
  {
    base.yc();
    bool check = !(bfb) || (bew.js(rxo220u.On.K));
    if (!check)
    {
      throw rxo220u.GJ.b("SelectIntoStatement", "The provider does not allow the \"{0}\" operation.", new System.Object[] { "SELECT INTO" });
    }
  }
  protected internal override rxo220u.lO yt()
  {
    rxo220u.lO rows = base.yt();
    rxo220u.OA option;
    rxo220u.OQ options;
    rxo220u.OV parser;
    bool check = !pO.YF(scheme);
    if (!check)
    {
      return rows;
    }
    try
    {
      option = null;
      options = new rxo220u.OQ();
      parser = new rxo220u.OV(connection);
      // Options parsed from the connection text are collected and OutputBom is added from bew's
      // setting (default true). The text rebuilt from all of them is what the provider receives.
      while ((option = parser.l()) != null)
      {
        options.K(option.b, option.A);
      }
      options.K("OutputBom", pO.Wk(bew.Ws("OutputBom", true)));
      connection = options.O();
      // Create data export object
      rxo220u.dd export = CreateExportProvider(scheme, connection);
      export.sc();
      rxo220u.JOl[] columns = rows.DP();
      rxo220u.JMV create = rxo220u.JMV.R(CreateTableSql(target, columns));
      // The CREATE statement is prepared with mode 1 on the export provider and stored in a before
      // it runs.
      base.a = this.WB(export, new rxo220u.JGh(create, 1, null, null));
      rxo220u.lO created = export.sD(base.a, null, 0);
      created.Dt();
      rxo220u.JMV insert = rxo220u.JMV.R(InsertSql(target, columns));
      rxo220u.JGh insertQuery = new rxo220u.JGh(insert, 1, null, null);
      rxo220u.XZ prepared = export.sZ(insertQuery);
      export.WL(prepared);
      rxo220u.JGp parameters = CreateParameters(columns);
      int count = 0;
      // Each row fills parameter i from column i, matching the column order used by InsertSql and
      // CreateParameters; each insert's Dg() is added to count.
      while (rows.DB())
      {
        for (int i = 0; i < parameters.w(); i++)
        {
          ((rxo220u.Jhp<rxo220u.JGB>)parameters).w(i).A(rows.DN(i));
        }
        rxo220u.lO inserted = export.sD(prepared, parameters, 0);
        count += inserted.Dg();
        inserted.Dt();
      }
      export.sB();
      return new rxo220u.Jdf(bew, (rxo220u.dd)null).f(count).h();
    }
    finally
    {
      // rows is closed by Dt() whether the export finishes or throws.
      rows.Dt();
    }
  }
  private static string CreateTableSql(rxo220u.JMk b, rxo220u.JOl[] c)
  {
    rxo220u.JhJ builder = rxo220u.JhJ.h();
    builder.C(new rxo220u.JhZ((rxo220u.hl)null));
    builder.mo(b);
    rxo220u.Jhp<rxo220u.Jhh> definitions = new rxo220u.Jhp<rxo220u.Jhh>();
    for (int i = 0; i < c.Length; i++)
    {
      rxo220u.JOl column = c[i];
      rxo220u.Jhh definition = new rxo220u.Jhh();
      definition.v = column.rP();
      definition.a = "" + column.U();
      definition.U = "" + column.l();
      definition.p = SqlTypeName(column.C());
      definition.btz = column.qY();
      definitions.Add(definition);
    }
    builder.l(definitions);
    return builder.V();
  }
  private static string SqlTypeName(int b)
  {
    // Example: code 11 gives INT; any code not listed, such as 2, falls back to VARCHAR, the same
    // as 16.
    switch (b)
    {
      case 16:
      {
        return "VARCHAR";
      }
      case 11:
      {
        return "INT";
      }
      case 12:
      {
        return "BIGINT";
      }
      case 10:
      {
        return "SMALLINT";
      }
      case 3:
      {
        return "BIT";
      }
      case 15:
      {
        return "FLOAT";
      }
      case 8:
      {
        return "DOUBLE";
      }
      case 7:
      {
        return "DECIMAL";
      }
      case 6:
      {
        return "TIMESTAMP";
      }
      case 5:
      {
        return "DATE";
      }
      case 17:
      {
        return "TIME";
      }
      case 1:
      {
        return "BINARY";
      }


      default:
      {
        return "VARCHAR";
      }

    }
  }

  private static string InsertSql(rxo220u.JMk b, rxo220u.JOl[] c)
  {
    rxo220u.JhJ builder = rxo220u.JhJ.h();
    builder.b(new rxo220u.JnV((rxo220u.hl)null));
    builder.mo(b);
    rxo220u.Jhp<rxo220u.JhX> values = new rxo220u.Jhp<rxo220u.JhX>();
    for (int i = 0; i < c.Length; i++)
    {
      rxo220u.JOl column = c[i];
      // Adds one "?" placeholder per column in column order, and the same list is given to both Y
      // and x.
      values.Add(new rxo220u.Jnd(column.rP(), new rxo220u.JtX("?")));
    }
    builder.Y(values);
    builder.x(values);
    return builder.V();
  }
  private static rxo220u.JGp CreateParameters(rxo220u.JOl[] b)
  {
    rxo220u.JGp parameters = new rxo220u.JGp();
    for (int i = 0; i < b.Length; i++)
    {
      rxo220u.JOl column = b[i];
      parameters.Add(new rxo220u.JGB(column.rP(), column.C(), null));
    }
    return parameters;
  }
  private static rxo220u.dd CreateExportProvider(string b, string c)
  {
    // The full text is stored under "_connection" and each parsed option is added. A parse error
    // ends parsing but keeps the options already read. Only the "csv" scheme (checked by cuZ.U)
    // yields a provider; any other scheme raises an invalid URL error.
    rxo220u.tB settings = new rxo220u.tV("Data Export Provider");
    settings.sX("_connection", c);
    rxo220u.OV parser = new rxo220u.OV(c);
    rxo220u.OA option;
    while (true)
    {
      try
      {
        option = parser.l();
        bool check = option == null;
        if (check)
        {
          break;
        }
        settings.sX(option.i, option.A);
      }
      catch (System.Exception)
      {
        break;
      }
    }
    if (rxo220u.cuZ.U(b, "csv"))
    {
      return new rxo220u.uY(settings, null);
    }
    else
    {
      throw new rxo220u.Af(dO.Nc.R, rxo220u.GJ.i("Invalid database URL: '{0}'", new System.Object[] { b }));
    }
  }
  private static string[] SplitUrl(string b)
  {
    if (b != null)
    {
      string lower = b.ToLower();
      int index = lower.IndexOf("://");
      bool check = index > -1;
      if (check)
      {
        return new string[] { rxo220u.cuZ.m(b, 0, index), rxo220u.cuZ.m(b, index + 3, b.Length) };
      }
    }
    return null;
  }
}
}
