/*
 * Lists the tables of a dataset with one GET, maps the list-level kind, etag, nextPageToken and
 * totalItems, and reads rows from /json/tables. maxResults defaults to 1000 and pageToken is
 * appended only when set. The ids are not passed through EKh.A or checked here.
 */
namespace dbo230h
{
  internal class EEi : EKh, RO
  {
    public string Sp()
    {
      var val = "";
      return val;
    }

    public void ro(hmx context)
    {
      egw = context;
      N();
      s();
      var dataProjectId = aa.PJ(egw.Cq("DataProjectId"), "");
      var datasetId = aa.PJ(egw.Cq("DatasetId"), "");

      var pageToken = aa.PJ(egw.Cq("pageToken"), "");
      var maxResults = aa.PJ(egw.Cq("maxResults"), "1000");
      var urlBuilder = new KKl().at(aa.hh(dataProjectId)).at("/datasets/").at(aa.hh(datasetId)).at("/tables?maxResults=").at(aa.hh(maxResults));
      if (!aa.SZ(pageToken))
      {
        urlBuilder.at("&pageToken=").at(aa.hh(pageToken));
      }

      var submitUrl = I(urlBuilder.ToString(), (string)null);
      var isc = new KE(submitUrl);
      var submitResp = new KD();
      string Tables = null;
      try
      {
        Tables = submitResp.E(isc, "GET");
      }
      finally
      {
        isc.F();
      }

      var xml = new xh(egw);
      var submitRespMapping = new KKq();
      submitRespMapping.k("/json/kind", "List_Kind");
      submitRespMapping.k("/json/etag", "List_Etag");
      // List_NextPageToken can be passed back as pageToken to fetch the next page.
      submitRespMapping.k("/json/nextPageToken", "List_NextPageToken");
      submitRespMapping.k("/json/totalItems", "List_TotalItems");
      xml.V(Tables, submitRespMapping, "/json/tables", true);
    }
  }
}
