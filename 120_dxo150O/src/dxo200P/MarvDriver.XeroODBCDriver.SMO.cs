/*
 * Shared setup for the handlers built on SMO: B pulls the connection, query and parameter objects
 * out of a request, fills a settings object from the request, and turns the schema setting into an
 * Rl value kept in v.
 */
using System;
using EvdeFen.ODBCm.Driver;

namespace dxo200P
{
internal partial class SMO
{
  #region Fields
  protected internal SMv i;
  protected internal OyD cse;
  protected internal ODN csf;
  protected internal Rla j = new Rla();
  protected internal RGR csb = null;
  protected internal Rcx csc = null;
  protected internal cj csd = null;
  protected internal SMO.Rl v;
  #endregion

  #region Methods
  protected internal void B(RGR request)
  {
    bool b = default(bool);
    string argdata;

    csb = request;
    i = new SMv();
    csd = (cj)request.wH("connection");
    cse = (OyD)request.wH("query");
    csf = (ODN)request.wH("parameters");
    // The flag goes to i.o and also to ModifiedAfterIsGMT, where bool-to-string concatenation
    // stores it as the text "True" or "False".
    b = csd.OT("convertdatetimetogmt", false);
    i.o(b);
    csc = request.DF();
    Fe.cf(request.DS(), csc, false);
    csc.xI("ModifiedAfterIsGMT", b + "");
    SST.s(request, csc, true);
    i.X(Fe.hn(csc.lS("SupportEnhancedSQL"), true));
    // Lower-casing lets the chain below match any letter case, and a schema outside the five names
    // leaves v as it was.
    argdata = Fe.hD(csc.lS("schema"), "accounting").ToLower();
    b = !(argdata.Equals("accounting"));
    if (!(b))
    {
      v = SMO.Rl.Accounting;
    }
    else
    {
      b = !(argdata.Equals("payrollaus"));
      if (!(b))
      {
        v = SMO.Rl.PayrollAus;
      }
      else
      {
        b = !(argdata.Equals("files"));
        if (!(b))
        {
          v = SMO.Rl.Files;
        }
        else
        {
          b = !(argdata.Equals("assets"));
          if (!(b))
          {
            v = SMO.Rl.Assets;
          }
          else
          {
            b = !(argdata.Equals("projects"));
            if (!(b))
            {
              v = SMO.Rl.Projects;
            }

          }

        }

      }

    }
  }

  /// <summary>
  /// The body argument is passed to L first, ahead of res.
  /// </summary>
  public static void o(RGR request, string res, string body)
  {
    cj conn;

    conn = (cj)request.wH("connection");
    conn.L(body, res);
  }
  #endregion
}
}
