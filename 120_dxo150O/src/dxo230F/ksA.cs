/*
 * Prepares shared state for Xero operations from the call context. D reads the connection, query
 * and parameters objects, creates a new kss configured with a GMT flag taken from the connection,
 * and copies that flag into the settings dgc. It then maps the lower-cased "schema" setting to a
 * PN value in dgd. B writes a value onto the connection under the given key.
 */
namespace dxo230F {
internal partial class ksA
{
  protected internal kss A;

  protected internal vLZ K;

  protected internal Ctx H;

  protected internal ksA.PN dgd;

  protected internal kCH v = new kCH();

  protected internal CGt x = null;

  protected internal ktM dgc = null;

  protected internal ry M = null;

  protected internal void D(CGt context)
  {
    x = context;
    A = new kss();
    M = (ry)context.YJ("connection");
    K = (vLZ)context.YJ("query");
    H = (Ctx)context.YJ("parameters");
    // The same flag goes to A and, as a string, into dgc, so both see one value.
    bool flag = M.QN("convertdatetimetogmt", false);
    A.u(flag);
    dgc = context.pd();
    AQ.bl(context.ps(), dgc, false);
    dgc.ff("ModifiedAfterIsGMT", flag.ToString());
    ksj.K(context, dgc, true);
    A.x(AQ.HF(dgc.YL("SupportEnhancedSQL"), true));
    // Lower-casing makes the match case-insensitive; a schema matching none of the five names
    // leaves dgd unchanged.
    string schema = AQ.HP(dgc.YL("schema"), "accounting").ToLower();
    if (schema.Equals("accounting"))
    {
      dgd = ksA.PN.Xero;
    }
    else if (schema.Equals("payrollaus"))
    {
      dgd = ksA.PN.XeroPayroll;
    }
    else if (schema.Equals("files"))
    {
      dgd = ksA.PN.XeroFiles;
    }
    else if (schema.Equals("assets"))
    {
      dgd = ksA.PN.XeroAssets;
    }
    else if (schema.Equals("projects"))
    {
      dgd = ksA.PN.XeroProjects;
    }
  }

  /// <summary>
  /// The key is passed to K first and the value second, the reverse of B's own parameter order.
  /// </summary>
  public static void B(CGt context, string value, string key)
  {
    ry connection = (ry)context.YJ("connection");
    connection.K(key, value);
  }
}
}
