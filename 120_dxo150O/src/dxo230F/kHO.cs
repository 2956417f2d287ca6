/*
 * Lists the attachments of one Accounting API record. Table and ObjectId are required and form the
 * path Table/ObjectId/Attachments/. The XML response is parsed at /Response/Attachments/Attachment
 * with this object as the callback, and me applies Yz to some column names before each row is
 * emitted. The response's rate-limit headers are passed to kHr.G.
 */
using System;
using dxo230F;

namespace dxo230F {

internal class kHO : kHj, us, xG
{

  public string UJ()
  {
    string returnThis = "";
    return returnThis;
  }

  public void ki(CGt context)
  {
    l(context);
    bool check;
    check = f != kHj.Px.AccountingAPI;
    if (check) {
      throw new yw("XeroOpsPostAttachment",
        "Attachments are only supported in the Accounting API.");
    }
    string table = AQ.HP(context.Yf("Table"), "");
    string objectId = AQ.HP(context.Yf("ObjectId"), "");
    check = !AQ.hL(table);
    if (check) {
    } else {
      throw new yw("XeroOpsListAttachments",
        "Table must be set.");
    }
    check = !AQ.hL(objectId);
    if (check) {
    } else {
      throw new yw("XeroOpsListAttachments",
        "ObjectId must be set.");
    }
    ktM settings = context.pd();
    settings.TR(context.ps());
    this.H(settings);
    // Example: Invoices and abc give a path ending in Invoices/abc/Attachments/.
    String url = "https://api.xero.com/api.xro/2.0/" + table + "/" + objectId +
      "/Attachments/";
    ki httpRequest = new ki(settings, OH.ts(context));
    httpRequest.Gu(url);
    httpRequest.D(x());
    httpRequest.u("application/xml");
    D(httpRequest, "ListAttachments", true);
    kj httpCall = new kj(httpRequest);
    kL responseBody = new kL();
    httpCall.c(responseBody);
    try {
      httpCall.I();
    } catch (yw requestError) {
      A = true;
      E(context, requestError, responseBody, httpCall.N());
    } finally {
      kHr.G(context, httpCall.N());
      httpCall.O();
    }
    jv parser = new jv(context);
    parser.y(httpCall.v());
    parser.x(this);
    parser.b(responseBody.M(), null, "/Response/Attachments/Attachment", true);
  }

  /// <summary>
  /// Left empty; parsed rows are handled one at a time in me.
  /// </summary>
  public void mi(vHL<ktM> rows)
  {
  }

  public void me(CGt context)
  {
    ktM row = context.pk();
    // Yz is applied to three column names before the row is emitted.
    row.Yz("");
    row.Yz("_*");
    row.Yz("operation");
    context.pf();
  }
}
}
