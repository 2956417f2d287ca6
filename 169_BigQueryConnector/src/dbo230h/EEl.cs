/*
 * Streams rows into a BigQuery table through insertAll, sending the Request body unchanged after
 * the ids, Request and LoggingBatchId are checked. On a PP failure the error body is parsed with
 * this object as the Eb handler. Here we does not throw; it replaces pendingError, which is then
 * thrown. On success the response's insertErrors entries are read as rows with index, reason,
 * region and message.
 */
using System;

namespace dbo230h
{
  internal class EEl : EKh, RO, Eb
  {

    /// <summary>
    /// Carries the failure from the catch block into we and back. It starts as the caught PP and
    /// ends as whatever we makes of it.
    /// </summary>
    private PP pendingError;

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

      var Request = context.Cq("Request");
      var LoggingBatchId = context.Cq("LoggingBatchId");

      var useLegacySQL = aa.Pg(egw.Cq("UseLegacySQL"), true);

      var ids = EKh.A(DataProjectId, DatasetId, TableId, useLegacySQL);

      DataProjectId = ids[0];
      DatasetId = ids[1];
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
        throw new PP("GoogleBigQuery", "TableId required to perform streaming insert");
      }

      if (aa.SZ(Request))
      {
        throw new PP("GoogleBigQuery", "Request data required to perform streaming insert");
      }

      if (aa.SZ(LoggingBatchId))
      {
        throw new PP("GoogleBigQuery", "Logging ID required to perform streaming insert");
      }

      var insertErrors = "";
      var simpleParser = new xh(egw);
      var url = aa.hh(DataProjectId) + "/datasets/" + aa.hh(DatasetId) + "/tables/" + aa.hh(TableId) + "/insertAll";
      var streamingInsertSubmitUrl = I(url, "application/json");
      // LoggingBatchId is passed to tY on the address object before KE is built from it.
      streamingInsertSubmitUrl.tY(LoggingBatchId);

      var isc = new KE(streamingInsertSubmitUrl);
      var submitResp = new KD();
      var Error_Mapping = new KKq();

      try
      {
        isc.P(Request);
        insertErrors = submitResp.E(isc, "POST");
      }
      catch (PP ex)
      {
        pendingError = ex;
        var errorResponse = submitResp.A();
        simpleParser.s((Eb)this);
        Error_Mapping.k("/json/error/message", "message");
        Error_Mapping.k("/json/error/errors[0]/reason", "reason");
        simpleParser.Q(Error_Mapping);
        // Errors while parsing the error body are ignored, so the exception thrown is always
        // pendingError as the catch or we left it.
        try
        {
          simpleParser.V(errorResponse, Error_Mapping, "/json/error", true);
        }
        catch (Exception)
        {
        }
        throw pendingError;
      }
      finally
      {
        isc.F();
      }

      // Error_Mapping is still empty here, because the catch path always throws. The insertErrors
      // mapping names the location column region.
      Error_Mapping.k("/json/insertErrors/index", "index");
      Error_Mapping.k("/json/insertErrors/errors/reason", "reason");
      Error_Mapping.k("/json/insertErrors/errors/location", "region");
      Error_Mapping.k("/json/insertErrors/errors/message", "message");
      simpleParser.Q(Error_Mapping);
      simpleParser.V(insertErrors, null, "/json/insertErrors", true);
    }

    /// <summary>
    /// rateLimitExceeded replaces pendingError with an Nb and drops the caught PP. Other reasons
    /// wrap the previous pendingError as the inner exception, so several error rows chain together.
    /// </summary>
    public void we(hmx errorRow)
    {
      var row = errorRow.au();
      var reason = row.Ca("reason");
      var message = row.Ca("message");
      if (reason.Equals("rateLimitExceeded"))
      {
        pendingError = new Nb("BigQuery", message);
      }
      else
      {
        pendingError = new PP("BigQuery", message, pendingError);
      }
    }

    public void wL(SlR<Kqf> rows)
    {
    }
  }
}
