/*
 * Builds a delete request from the incoming "id", "method" and "gpobject" values and passes it to
 * request.GP with a BqV handler.
 */
namespace dpp230u
{
  using System.Xml.Schema;

  class BqW : Bqd, ma
  {
    public void La(dms request) {
      base.i(request);

      // YW.fT gets the template, whose {0} sits inside b:Id, plus the request's "id".
      string record = YW.fT(DeleteRecordRequestText, request.NG("id"));
      string method = request.NG("method");
      string gpObject = request.NG("gpobject");
      this.p.yu("record", record);
      this.p.yu("gpobject", gpObject);
      this.p.yu("method", method);

      request.GP(new BqV(), this.p);
    }

    public new string ut()
    {
      string empty = null;
      return empty;
    }

    private static string DeleteRecordRequestText = "<key xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\"\n  xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n  <b:Id>{0}</b:Id>\n</key>";
  }
}
