/*
 * Reads the rows of a BigQuery table with a GET on its data path. After the ids are resolved and
 * checked, the optional MaxResults, pageToken, StartIndex and prettyPrint values are appended as
 * query parameters. The request then runs with this object as its listener. An error left in egv
 * after m() is thrown, and finally releases the request either way.
 */
namespace dbo230h
{
  internal class EEv : EKh, RO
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
      var pageToken = aa.PJ(egw.Cq("pageToken"), "");
      var MaxResults = aa.PJ(egw.Cq("MaxResults"), "");
      var StartIndex = aa.PJ(egw.Cq("StartIndex"), "");
      var prettyPrint = aa.PJ(egw.Cq("prettyPrint"), "");
      var useLegacySQL = aa.Pg(egw.Cq("UseLegacySQL"), true);

      var ids = EKh.A(DataProjectId, DatasetId, TableId, useLegacySQL);

      DataProjectId = ids[0];
      DatasetId = ids[1];
      TableId = ids[2];

      if (aa.SZ(DataProjectId))
      {
        throw EKN.E("GoogleBigQueryCore", "Could not determine ProjectId for the operation. Please see the documentation for the ProjectId property.", new object[0]);
      }

      if (aa.SZ(DatasetId))
      {
        throw EKN.E("GoogleBigQueryCore", "Could not determine DatasetId for the operation. Please see the documentation for the DatasetId property.", new object[0]);
      }

      if (aa.SZ(TableId))
      {
        throw new PP("GoogleBigQuery", "TableId required to list table data");
      }

      var urlBuilder = new KKl().at(aa.hh(DataProjectId)).at("/datasets/").at(aa.hh(DatasetId)).at("/tables/").at(aa.hh(TableId)).at("/data");
      O();
      if (!aa.SZ(pageToken))
      {
        e = false;
      }

      // questionMark records whether a parameter has been written, so the first gets ? and later
      // ones &. For example, MaxResults 100 with StartIndex 5 gives
      // /data?maxResults=100&startIndex=5.
      var questionMark = false;
      if (!aa.SZ(MaxResults))
      {
        urlBuilder.at((questionMark ? "&" : "?")).at("maxResults=").at(aa.hh(MaxResults));
        questionMark = true;
      }

      if (!aa.SZ(pageToken))
      {
        urlBuilder.at((questionMark ? "&" : "?")).at("pageToken=").at(aa.hh(pageToken));
        questionMark = true;
      }

      if (!aa.SZ(StartIndex))
      {
        urlBuilder.at((questionMark ? "&" : "?")).at("startIndex=").at(aa.hh(StartIndex));
        questionMark = true;
      }

      if (!aa.SZ(prettyPrint))
      {
        urlBuilder.at((questionMark ? "&" : "?")).at("prettyPrint=").at(aa.hh(prettyPrint));
        questionMark = true;
      }

      var submitUrl = I(urlBuilder.ToString(), (string)null);
      var isc = new KE(submitUrl);
      // This object is set as the request's listener and passed to N before isc.U starts the
      // request, so both are in place for the response.
      isc.X(this);
      N(this, false, false);

      try
      {
        isc.U();
        // egv is checked inside try, so the request is still released in finally when the recorded
        // error is thrown.
        m();
        if (egv != null)
        {
          throw egv;
        }
      }
      finally
      {
        isc.F();
      }
    }
  }
}
