/*
 * Starts a BigQuery load job that uploads data in one multipart request. After resolving and
 * checking the ids and UploadData, it writes a JSON job configuration part and a data part
 * separated by a MIME boundary. It POSTs them to the upload endpoint under the billing project and
 * maps the returned jobReference to JobId and Region. POST failures propagate once finally has
 * released the request.
 */
using System;

namespace dbo230h
{
  internal class EED : EKh, RO
  {
    public string Sp()
    {
      var val = "";
      return val;
    }

    public void ro(hmx context)
    {
      egw = context;
      l();
      var billingProjectId = aa.PJ(egw.Cq("BillingProjectId"), "");
      var DataProjectId = aa.PJ(egw.Cq("DataProjectId"), "");
      var DatasetId = aa.PJ(egw.Cq("DatasetId"), "");
      var TableId = aa.PJ(egw.Cq("TableId"), "");
      var useLegacySQL = aa.Pg(egw.Cq("UseLegacySQL"), true);

      var ids = EKh.A(DataProjectId, DatasetId, TableId, useLegacySQL);

      DataProjectId = ids[0];
      DatasetId = ids[1];
      TableId = ids[2];

      // When aa.SZ holds for BillingProjectId, the job is billed to the data project instead. This
      // runs before the data project check, so an unresolved data project still fails below.
      if (aa.SZ(billingProjectId))
      {
        billingProjectId = DataProjectId;
      }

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
        throw new PP("GoogleBigQuery", "TableId required to perform upload");
      }

      var UploadData = egw.Cq("UploadData");
      if (aa.SZ(UploadData))
      {
        throw EKN.E("GoogleBigQueryCore", "UploadData is required", new object[0]);
      }

      // Without FixedMimeDelimiter the boundary embeds the current tick count, so separate calls
      // get different boundaries. The boundary must not occur inside UploadData, or the body would
      // split there.
      var mimeDelimiter = context.Cq("FixedMimeDelimiter");
      if (aa.SZ(mimeDelimiter))
      {
        mimeDelimiter = "EvdeFen.GoogleBigQuery" + System.Convert.ToString(System.DateTime.Now.Ticks) + ".EvdeFen.GoogleBigQuery";
      }

      var url = "https://bigquery.googleapis.com/upload/bigquery/v2/projects/" + aa.hh(billingProjectId) + "/jobs?uploadType=multipart";
      var submitUrl = I(url, "multipart/related; boundary=" + mimeDelimiter);
      var body = new KKl();
      // For boundary B the body is --B, the job JSON part, \r\n--B, the data part, and \r\n--B--
      // as the closing delimiter. This matches the multipart/related content type declared with
      // boundary=B.
      body.at("--").at(mimeDelimiter).at("\r\n");
      body.at("Content-Type: application/json; charset=UTF-8\r\n\r\n");
      body.at("{");
      body.at("\"kind\":\"bigquery#job\"");
      body.at(",\"configuration\": {");
      body.at("\"load\": {");
      body.at("\"destinationTable\": {");
      body.at("\"projectId\": ");
      aa.ER(DataProjectId, true, body);
      body.at(",\"datasetId\": ");
      aa.ER(DatasetId, true, body);
      body.at(",\"tableId\": ");
      aa.ER(TableId, true, body);
      body.at("}");
      // The load declares NEWLINE_DELIMITED_JSON, and UploadData is appended as-is, so it must
      // already hold one JSON object per line.
      body.at(",\"sourceFormat\": \"NEWLINE_DELIMITED_JSON\"");
      body.at("}");
      body.at("}");
      body.at("}");
      body.at("\r\n--").at(mimeDelimiter).at("\r\n");
      body.at("Content-Type: application/json; charset=UTF-8\r\n\r\n");
      body.at(UploadData);
      body.at("\r\n--").at(mimeDelimiter).at("--\r\n");
      var isc = new KE(submitUrl);
      var submitResp = new KD();
      isc.X(submitResp);
      isc.P(body.ToString());
      var simpleParser = new xh(egw);
      var jobResponse = "";
      try
      {
        jobResponse = submitResp.E(isc, "POST");
      }
      finally
      {
        isc.F();
      }

      // Only the job id and its location are mapped from the response describing the submitted
      // job.
      var submitRespMapping = new KKq();
      submitRespMapping.k("/json/jobReference/jobId", "JobId");
      submitRespMapping.k("/json/jobReference/location", "Region");
      simpleParser.V(jobResponse, submitRespMapping, "/", true);
    }
  }
}
