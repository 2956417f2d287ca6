/*
 * Deletes a BigQuery table by sending DELETE to its tables path. A 404 is tolerated when
 * FailIfNotFound is false, so deleting a missing table still reports success. A 403 error body is
 * parsed with this object as the Eb handler, and we turns its reason into an Nb for
 * rateLimitExceeded or a PP otherwise.
 */
using System;

namespace dbo230h
{
  internal class EEY : EKh, RO, Eb
  {

    public string Sp()
    {
      var val = "";
      return val;
    }

    public void ro(hmx context)
    {
      egw = context;
      var DataProjectId = aa.PJ(egw.Cq("DataProjectId"), "");
      var DatasetId = aa.PJ(egw.Cq("DatasetId"), "");
      var TableId = aa.PJ(egw.Cq("TableId"), "");
      var failIfNotFound = aa.Pg(egw.Cq("FailIfNotFound"), true);
      var useLegacySQL = aa.Pg(egw.Cq("UseLegacySQL"), true);

      var ids = EKh.A(DataProjectId, DatasetId, TableId, useLegacySQL);

      // Unlike the other operations, the project and dataset ids go through aa.PJ with the
      // resolved values as the second argument, while TableId takes ids[2] directly.
      DataProjectId = aa.PJ(DataProjectId, ids[0]);
      DatasetId = aa.PJ(DatasetId, ids[1]);
      TableId = ids[2];

      if (aa.SZ(DataProjectId))
      {
        throw EKN.E("GoogleBigQueryCore", "Could not determine data ProjectId for the operation. Please see the documentation for the ProjectId property.", new object[0]);
      }

      if (aa.SZ(DatasetId))
      {
        throw EKN.E("GoogleBigQueryCore", "Could not determine DatasetId for the operation. Please see the documentation for the DatasetId property.", new object[0]);
      }

      if (aa.SZ(TableId))
      {
        throw new PP("GoogleBigQuery", "TableId required to delete table");
      }

      var url = aa.hh(DataProjectId) + "/datasets/" + aa.hh(DatasetId) + "/tables/" + aa.hh(TableId);
      var submitUrl = I(url, (string)null);
      var isc = new KE(submitUrl);
      var submitResp = new KD();
      var simpleParser = new xh(egw);
      isc.X(new EKK());

      try
      {
        submitResp.E(isc, "DELETE");
      }
      catch (PP)
      {
        if (isc.c() != 404 || failIfNotFound)
        {
          if (isc.c() == 403)
          {
            var Error_Response = submitResp.A();
            simpleParser.s((Eb)this);
            var Error_Mapping = new KKq();
            Error_Mapping.k("/json/error/message", "message");
            Error_Mapping.k("/json/error/errors[0]/reason", "reason");
            simpleParser.Q(Error_Mapping);
            simpleParser.V(Error_Response, Error_Mapping, "/json/error", true);
            throw;
          }

          throw;
        }
      }
      finally
      {
        isc.F();
      }

      // The result uses lowercase success and true, unlike the create operation's Success and
      // True.
      egw.Dx("success", "true");
      egw.ap();
    }

    public void we(hmx errorRow)
    {
      var row = errorRow.au();
      var reason = row.Ca("reason");
      var message = row.Ca("message");
      if (reason.Equals("rateLimitExceeded"))
      {
        throw new Nb("BigQuery", message);
      }

      throw new PP("BigQuery", message);
    }

    public void wL(SlR<Kqf> rows)
    {
    }
  }
}
