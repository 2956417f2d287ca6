/*
 * Uploads a receipt image from FileLocation or from the content stream. It sends with POST when no
 * Id is given and with PUT to the receipt's URL when one is. The parsed ReceiptImage response
 * updates receiptId through Lv, and that value is then written as the Id output along with
 * Success.
 */
using System;
using System.Data.Common;

namespace fn240G {
  class gcN : gyR, ON, gLO {
    private string baseUrl;
    private ggH context;
    private string receiptId;
    /// <summary>
    /// Switched to PUT in fy when an Id is given.
    /// </summary>
    private string httpMethod = "POST";
    public void fy(Lc connection, izc query, gyE command) {
      this.context = command.R();
      baseUrl = gLM.K(connection);
      string loginId = this.context.QG("LoginId");
      string fileLocation = this.context.QG("FileLocation");
      gMw content = (gMw)this.context.Qv("stream:content");
      receiptId = this.context.QG("Id");
      string url = gLM.w(baseUrl, "/api/v3.0/expense/receiptimages");
      gS request;
      gyF sender;
      bool skip = Pi.hF(receiptId);
      if (!skip) {
        url = url + "/" + receiptId;
        httpMethod = "PUT";
      }
      skip = Pi.hF(loginId);
      if (!skip) {
        url = url + "?user=" + loginId;
      }
      request = gLM.H(connection, url, "image/jpg");
      request.H("application/xml");
      skip = Pi.hF(fileLocation);
      if (!skip) {
        request.K(fileLocation);
      } else {
        skip = content == null;
        if (!skip) {
          request.w(content);
        } else {
          string code = "500";
          string format = "{0} must be set.";
          object[] args = new object[1];
          args[0] = "FileLocation or Content";
          throw gLK.fG(code, format, args);
        }
      }
      sender = new gyF(request, (gLO)this);
      // The method chosen above decides between creating and replacing the image.
      sender.c(httpMethod);
      // receiptId may have been replaced by Lv while the response was parsed.
      this.context.Iu("Id", receiptId);
      this.context.Iu("Success", "true");
      this.context.vC();
    }
    public void Lv(ggH row) {
      // A response without an id keeps the Id given as input.
      bool skip = row.vB().du("id") == null;
      if (!skip) {
        receiptId = row.vB().du("id");
      }
    }
    public OR SP(string path, RS response) {
      Av parser;
      OR result;
      try {
        parser = new Av(this.context);
        parser.g(this);
        parser.J(response);
        parser.i("ReceiptImage");
        result = parser;
      } catch (Exception) {
        result = null;
      }
      return result;
    }
  }
}
