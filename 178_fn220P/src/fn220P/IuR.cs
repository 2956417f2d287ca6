/*
 * Uploads receipt image bytes, taken from a file location or from a content stream, to the
 * receiptimages path under s. It then reads an ID from the XML reply and reports it together with
 * Success=true.
 */
using System.Drawing.Design;
using System.Data.Common;

namespace fn220P {
  internal class IuR : Iye, Mj {
    public string yS() {
      string result = null;
      return result;
    }
    public void Ao(EvdeFen.ODBCm.SAPConcur.kwM input) {
      this.hM(input, true, "image/jpg");
      string method = "POST";
      string loginId = input.fl("LoginId");
      string fileLocation = input.fl("FileLocation");
      EvdeFen.ODBCm.SAPConcur.kdz content = (EvdeFen.ODBCm.SAPConcur.kdz)input.TX("stream:content");
      string receiptImageId = input.fl("ReceiptImageId");
      byte[] data;
      // FileLocation takes priority over the stream content; with neither set, hb is thrown before
      // any URL is built.
      if (!fc.UY(fileLocation)) {
        data = qe.F(input, fileLocation, 2);
      } else if (content != null) {
        data = fc.O(content);
      } else {
        throw new hb("", "FileLocation or Content must be set.");
      }
      string url = s + "v3.0/expense/receiptimages";
      // With a ReceiptImageId, the id is appended to the path and the method changes from POST to
      // PUT; for example, id 42 gives ".../receiptimages/42" sent with PUT.
      if (!fc.UY(receiptImageId)) {
        url = url + "/" + receiptImageId;
        method = "PUT";
      }
      if (!fc.UY(loginId)) {
        url = url + "?user=" + loginId;
      }
      ctc.LS(url);
      k.O(data);
      try {
        k.v(method);
        x();
      } finally {
        k.c();
      }
      Plj xml = new Plj();
      xml.Q(true);
      xml.b(ctd.Q());
      xml.n();
      // Id is written only when the reply has a /ReceiptImage/ID element, while Success is written
      // either way.
      if (xml.K("/ReceiptImage/ID")) {
        xml.t("/ReceiptImage/ID");
        cte.Du("Id", xml.U());
      }
      cte.Du("Success", "true");
      cte.Nc();
    }
  }
}
