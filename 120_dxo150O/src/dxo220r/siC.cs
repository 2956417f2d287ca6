/*
 * Fetches records from the files, assets or projects endpoints of the remote API and turns each
 * parsed record into an output row. lj either parses a supplied responseXml or builds a URL
 * through BuildUrl, sends it, and takes the body and content type from the client before handing
 * them to an SE parser with this object registered on it. BuildUrl sets two fields that later
 * steps read: singleItem picks SingularRepeatElement in lj, and idKind tells fx how to compose
 * each row's id. For that reason lj must run before the row callbacks in fx.
 */
using System;
using NtIo;
using Fmh;



namespace dxo220r {

internal class SiC : Snf, Su, Jr{
  /// <summary>
  /// Read from the Page input in lj, with -1 meaning none; any value above 0 makes fx add nextPage
  /// as page + 1.
  /// </summary>
  protected internal int page = -1;
  /// <summary>
  /// Set by BuildUrl: 0 leaves ids alone, 1 is for file associations, 2 for project tasks and 3 for
  /// project time entries; fx uses it to build a composite id.
  /// </summary>
  protected internal int idKind = 0;
  /// <summary>
  /// Becomes true when the URL addresses one item, so that lj parses with SingularRepeatElement
  /// instead of RepeatElement.
  /// </summary>
  protected internal bool singleItem = false;

  public String Vq(){
    String result = "";
    return result;
  }


  private void BuildUrl(XWG data, Xvz url, String resourceId, DCO<String> queryParams) {

    if (nG.FR(M)) {
      throw new BL("XeroOpsReceiveData",
        "Resource must be set.");
    }

    // The base path depends on L; for any other L value nothing is appended here, so the URL
    // starts with the resource segment.
    if (L==Snf.Xo.filesOps) {
      url.nZ("https://api.xero.com/").nZ("files.xro/1.0/");
    } else if (L==Snf.Xo.assetsOps) {
      url.nZ("https://api.xero.com/").nZ("assets.xro/1.0/");
    } else if (L==Snf.Xo.projectOps) {
      url.nZ("https://api.xero.com/").nZ("projects.xro/2.0/");
    }

    String fileId = null;
    String objectId = null;

     // A leading slash means only an object id is given; otherwise the text before the first slash
     // is the file id. For example, 'f1/o1' gives fileId 'f1', and '/o1' gives objectId 'o1'.
     if (L==Snf.Xo.filesOps && M.Equals("Associations")) {
       int slash = resourceId.IndexOf('/');
       if (slash == 0) objectId = resourceId.Substring(1); 
       else if (slash > 0) fileId = resourceId.Substring(0, slash);
       else fileId = resourceId;
       idKind = 1;
     }



    // With a file id, the path is rooted at Files rather than at the resource name; tasks and time
    // are nested under projects.
    if (L==Snf.Xo.filesOps && M.Equals("Associations") && fileId != null)
      url.nZ("Files");
    else if (L==Snf.Xo.projectOps) {
      if (M.Equals("tasks")) {
        url.nZ("projects");
        idKind = 2;
      }
      else if (M.Equals("time")) {
        url.nZ("projects");
        idKind = 3;
      }
      else url.nZ(M.ToLower());
    }
    else
      url.nZ(M);

    // For 'f1/o1' the URL ends in Files/f1/Associations, and for '/o1' it ends in Associations/o1.
    if (L==Snf.Xo.filesOps && M.Equals("Associations")) {
      if (fileId != null) {
        url.nZ("/").nZ(fileId).nZ("/Associations");
      }
      else if (objectId != null) {
        url.nZ("/").nZ(objectId);
      }
      else {
        throw new BL("Xero", "One of the Id fields given to Associations is invalid");
      }


    }
    else if (L==Snf.Xo.projectOps
      && (M.Equals("tasks") || M.Equals("time"))) {
      // An id such as 'p1/t1' gives projects/p1/tasks/t1 and marks a single item, while a plain
      // 'p1' gives projects/p1/tasks.
      String projectId;
      String itemId = null;
      if (resourceId.Contains("/")) {
        String[] parts = nG.SG(resourceId, '/');
        projectId = parts[0];
        itemId = parts[1];
      } else {
        projectId = resourceId;
      }
      K(projectId);
      url.nZ("/").nZ(projectId).nZ("/").nZ(M.ToLower());

      if (nG.FR(itemId)==false) {
        K(itemId);
        url.nZ("/").nZ(itemId);
        singleItem = true;
      }
    }
    else if (
      (L!=Snf.Xo.assetsOps || ! M.Equals("AssetTypes"))
      && (L!=Snf.Xo.projectOps || ! M.Equals("projectsusers"))
      && nG.FR(resourceId)==false) {
      // AssetTypes and projectsusers never get an id appended, even when ResourceId is given;
      // every other resource with an id addresses one item.
      K(resourceId);
      url.nZ("/").nZ(resourceId);

      singleItem = true;
    }


    // Both optional filters go into queryParams, which lj joins after a '?'; the status value is
    // upper-cased first.
    if (nG.FR(data.mA("page"))==false)
       queryParams.Add("page=" + nG.SQ(data.mA("page")));

    if (nG.FR(data.mA("AssetStatusValue"))==false)
       queryParams.Add("status=" + nG.SQ(data.mA("AssetStatusValue").ToUpper()));
  }


  public void lj(XWG data) {
    h(data);

    page = nG.FB(data.mA("Page"), -1);
    String resourceId = nG.FT(data.mA("ResourceId"), "");
    String response = data.mA("responseXml");
    String contentType = "application/json";

    // A request goes out only when no responseXml is supplied; otherwise the given text is parsed
    // as JSON.
    if (nG.FR(response)) {

      var queryParams = new DCO<String>();
      var url = new Xvz();
      BuildUrl(data, url, resourceId, queryParams);
      // The entries are joined in insertion order, so ['page=2', 'status=X'] appends
      // '?page=2&status=X'.
      if (queryParams.Ck() > 0) {
        url.nZ("?");
        for (int i=0; i<queryParams.Ck(); i++) {
          if (i > 0) url.nZ("&");
          url.nZ(queryParams.Ge(i));
        }
      }

      XAX props = data.kq();
      props.nt(data.kA());


      J(props); 
  
      var request = new SX(props);
      request.on(url.ToString());
      request.dr(E());

      p(request, M, true);

      var client = new Xk(request);

       
      var output = new XE();
      client.U(output);

       
      // On failure, y is cleared and U receives the error; the finally block still runs SiO.d and
      // client.o before the return.
      try { 
        client.K();
      } catch (BL e) {
        y = false;
        U(data, e, output, client.w());
        return;
      }
      finally {
        SiO.d(data,client.w());
        client.o();
      }

      response = output.p(); 
      contentType = client.c();
   }


  String repeatElement = nG.FT(data.mA("RepeatElement"), "");
  if (singleItem) 
    repeatElement = nG.FT(data.mA("SingularRepeatElement"), repeatElement);

  Xvu responsePaths = new Xvu();
  // The two path lists are paired by index, so their counts must match.
  if((data.mr("xmlResponsePath"))!= (data.mr("xmlResponseAttrName")))
  {
	  throw new BL("XeroOpsReceiveData",
	    "You must specify an xmlResponsePath for each xmlResponseAttrName, and vice versa.");
  }	
  for (int i = 0; i < data.mr("xmlResponsePath"); i++)  {
    responsePaths.F(data.SG("xmlResponsePath", i),
      data.SG("xmlResponseAttrName", i));
  }

  SE parser = new SE(data);
  parser.i(contentType);
  parser.J (this);
  parser.fD(responsePaths);
  parser.g(true);

  try  {
    parser.d(response, repeatElement);
  } catch (BL e) {
    // An 'Unbalanced element tag' error ends lj without rethrowing; any other error propagates.
    if (nG.BE(e).Contains("Unbalanced element tag")) {
        return;
    } else 
      throw e;
    }
  }


  public void fx(XWG data) {

    if (F==false)
      base.fx(data);
    else {

       XAX row = data.kB();

       if (page > 0) 
        row.GS("nextPage", (page + 1) + "");

       // For projects, date and deadline keep only the part before 'T', which drops the time.
       if (L==Snf.Xo.projectOps) {
         String date = row.nS("date");
         String deadline = row.nS("deadline");
         if (nG.FR(date)==false) {
           var timeStart = date.IndexOf('T');
           row.GV("date",date.Substring(0,timeStart));
         }
         if (nG.FR(deadline)==false) {
           var timeStart = deadline.IndexOf('T');
           row.GV("deadline",deadline.Substring(0,timeStart));
         }
       }

       // Composite ids follow the ResourceId formats that BuildUrl accepts; for example, fileid
       // 'f1' and objectid 'o1' give 'f1/o1'.
       if (idKind==1) {
        row.GS("id", row.nS("fileid") + "/" + row.nS("objectid"));
       } else if (idKind == 2) {
         row.GS("id", row.nS("projectId") + "/" + row.nS("taskId"));
       } else if (idKind == 3) {
         row.GS("id", row.nS("projectId") + "/" + row.nS("timeEntryId"));
       }

       data.kI();
    }

  }

}
}
