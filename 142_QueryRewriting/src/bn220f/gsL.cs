/*
 * Reads sys_audit_delete records for the query's tables and parses each record's payload text back
 * into rows. So lowercases the table names and takes the URL from the rows@next value, or else
 * builds it from BaseUrl. It then runs the query with this object receiving rows, and iu passes
 * each row's payload to a new hk under "/" plus the table names.
 */
using System;

namespace bn220f
{
  class gsL
    : gsj,
      eW,
      Ak
  {
    private hk parser;
    string tableNames = "";


    public string ir()
    {
      string result = null;

      return result;
    }

    public void So(frc query)
    {
      this.parser = new hk(
        query);

      M(
        query,
        qjI.Json);

      tableNames = O(
        dai.Y(),
        false).ToLower();

      string nextRows = dah.pX("rows@next");
      string url = (!UO.Ow(nextRows)) ? UO.rd(nextRows, "|")[0] : daf.pE("BaseUrl") + "sys_audit_delete" + this.Y.w(H.Yj(), tableNames);

      daf.Gy(
        "url",
        url);

      daf.Gy(
        "jsonPath",
        "/json/result");

      daf.Gy(
        "requesttype",
        "GET");

      query.XN(
        (eW)new gtc(),
        daf,
        (Ak)this);
    }

    public void iu(feZ row)
    {
      fAY columns = (fAY)row.EG();
      fAq values = (fAq)row.EB();

      object payloadIndex = columns.c(
        "payload");

      string sys_audit_raw = (string)values.x(
        (int)payloadIndex);

      dah.uf().po(
        false);

      dah.uf().pL(
        "*");

      // A new hk is made for each row, and it relies on tableNames, which So fills before the
      // query runs.
      this.parser = new hk(
        dah);

      this.parser.c(
        sys_audit_raw,
        "/" + tableNames);
    }
  }
}
