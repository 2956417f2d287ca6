/*
 * Downloads an Accounting API record, addressed by Table and ObjectId, as a PDF and delivers it in
 * one of three ways. Mode 0 writes it to DownloadPath, mode 1 sends it into a caller-supplied
 * FileStream, and mode 2 returns the bytes in the FileData output column; DownloadPath takes
 * priority over the stream. A single output row with Success true follows the call.
 */
using System;
using dxo230F;

namespace dxo230F {

internal class kHF : kHj, us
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
    // Only the Accounting API mode is accepted.
    check = f != kHj.Px.AccountingAPI;
    if (check) {
      throw new yw("XeroOpsPostAttachment",
        "Attachments are only supported in the Accounting API.");
    }
    string table = AQ.HP(context.Yf("Table"), "");
    string objectId = AQ.HP(context.Yf("ObjectId"), "");
    string downloadPath = AQ.HP(context.Yf("DownloadPath"), "");
    CuN outputStream = (CuN) context.YJ("stream:FileStream");
    check = !AQ.hL(table);
    if (check) {
    } else {
      throw new yw("XeroOpsGetAttachment",
        "Table must be set.");
    }
    check = !AQ.hL(objectId);
    if (check) {
    } else {
      throw new yw("XeroOpsGetAttachment",
        "ObjectId must be set.");
    }
    // DownloadPath set gives 0, otherwise a supplied stream gives 1, otherwise 2.
    int mode;
    check = !AQ.hL(downloadPath);
    if (check) {
      mode = 0;
    } else {
      check = outputStream != null;
      if (check) {
        mode = 1;
      } else {
        mode = 2;
      }
    }
    check = mode != 0;
    if (check) {
    } else {
      ry connection = (ry) context.YJ("connection");
      connection.K(GB.X, "DownloadPDF");
    }
    ktM settings = context.pd();
    settings.TR(context.ps());
    this.H(settings);
    // Example: Table Invoices and ObjectId abc give a path ending in api.xro/2.0/Invoices/abc.
    String url = "https://api.xero.com/api.xro/2.0/" + table + "/" + objectId;
    ki httpRequest = new ki(settings, OH.ts(context));
    httpRequest.Gu(url);
    httpRequest.D(x());
    httpRequest.u("application/pdf");
    check = mode != 1;
    if (check) {
    } else {
      // In mode 1 the caller's stream is handed to the request before the call is made.
      httpRequest.WT(outputStream);
    }
    kj httpCall = new kj(httpRequest);
    kL responseBody = new kL();
    httpCall.c(responseBody);
    D(httpRequest, "DownloadPDF", true);
    try {
      httpCall.I();
      check = mode != 0;
      if (check) {
      } else {
        // Mode 0 writes the buffered bytes to DownloadPath once the call has returned.
        vvd.l(context, responseBody.a(), downloadPath, 2);
      }
      check = mode != 2;
      if (check) {
      } else {
        // Mode 2 turns the buffered bytes into text with AQ.MG and returns them as the FileData
        // column.
        context.@do("FileData", AQ.MG(responseBody.a()));
      }
    } catch (yw requestError) {
      A = true;
      E(context, requestError, responseBody, httpCall.N());
    } finally {
      kHr.G(context, httpCall.N());
      httpCall.O();
    }
    // Success is written once the request block completes.
    context.@do("Success", "true");
    context.pf();
  }
}
}
