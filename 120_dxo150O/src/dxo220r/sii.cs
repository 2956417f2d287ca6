/*
 * Reads records from the accounting and payroll endpoints and emits one row per parsed record. lj
 * either uses a supplied responseXML or builds a URL with De, then sends it with an optional
 * If-Modified-Since header. It parses the body with an OC parser set up from paired response and
 * array path lists, and the parser calls back into fx. fx runs the kB hook before adjusting each
 * row. lj sets page and offset, which De and fx read, so lj must run first; subclasses override De
 * and kB to change the URL and the row ids.
 */
using System;
using NtIo;
using Fmh;

namespace dxo220r {
internal class Sii : Snf, Jr, SY{
  public String Vq(){
    String result = "";
    return result;
  }
  /// <summary>
  /// Returns the URL without its query string and appends filters to queryParams, which lj joins
  /// after a '?'.
  /// </summary>
  protected internal virtual String De(XWG data, String resourceId, DCO<String> queryParams) {
    if (nG.FR(M)) {
      throw new BL("XeroOpsReceiveData",
        "Resource must be set.");
    }

    String url = "https://api.xero.com/"; 

    bool isCisSettings = false;
    // CISSettings is nested under a contact, so the id goes in the middle of the path and is not
    // appended again below.
    if ( (L==Snf.Xo.defaultOps && M.Equals("CISSettings"))) {
      K(resourceId);
      url += "api.xro/2.0/Contacts/" + resourceId + "/CISSettings";
      isCisSettings = true;
    } else if (L==Snf.Xo.xxpOps){
      url += "payroll.xro/1.0/" + M;
    } else if (L==Snf.Xo.defaultOps) {
      url += "api.xro/2.0/" + M;
    }
    if (nG.FR(resourceId) == false && isCisSettings==false) {
      K(resourceId);
      url += "/" + resourceId;
    }
    if (nG.FR(data.mA("where"))==false)
       queryParams.Add("where=" + nG.SQ(data.mA("where")));
    if (nG.FR(data.mA("order"))==false)
       queryParams.Add("order=" + nG.SQ(data.mA("order")));
    if (nG.FR(data.mA("page"))==false)
       queryParams.Add("page=" + nG.SQ(data.mA("page")));
    // offset is sent only when lj has set it above 0, which happens only for Journals.
    if (nG.FR(data.mA("offset"))==false && offset>0)
       queryParams.Add("offset=" + nG.SQ(data.mA("offset")));
    // The includeArchived value is read through nG.Fd with false as the default and sent in lower
    // case.
    if (nG.FR(data.mA("includeArchived"))==false)
       queryParams.Add("includeArchived=" + nG.SQ(nG.Fp(nG.Fd(data.mA("includeArchived"),false)).ToLower()));
    if (nG.FR(data.mA("unitdp"))==false)
       queryParams.Add("unitdp=" + nG.SQ(data.mA("unitdp")));

    // Resource-specific filters are added unless isOrClause is true. Each resource maps the input
    // names to its own parameter names; for example, statusValue becomes Statuses for invoices but
    // Status for quotes.
    if (!nG.Fd(data.mA("isOrClause"),false)) {
      String resource = M.ToLower();
      if (resource.Equals("invoices")) {
        if (nG.FR(data.mA("statusValue"))==false)
          queryParams.Add("Statuses=" + nG.SQ(data.mA("statusValue")));
        if (nG.FR(data.mA("contact.contactidValue"))==false)
          queryParams.Add("ContactIDs=" + nG.SQ(data.mA("contact.contactidValue")));
        if (nG.FR(data.mA("invoicenumberValue"))==false)
          queryParams.Add("InvoiceNumbers=" + nG.SQ(data.mA("invoicenumberValue")));
        if (nG.FR(data.mA("invoiceidValue"))==false)
          queryParams.Add("IDs=" + nG.SQ(data.mA("invoiceidValue")));
      }
      else if (resource.Equals("purchaseorders")) {
        if (nG.FR(data.mA("statusValue"))==false) 
          queryParams.Add("status=" + nG.SQ(data.mA("statusValue")));
        if (nG.FR(data.mA("datefromValue"))==false)
          queryParams.Add("datefrom=" + nG.SQ(data.mA("datefromValue")));
        if (nG.FR(data.mA("datetoValue"))==false)
          queryParams.Add("dateto=" + nG.SQ(data.mA("datetoValue")));
      }
      else if (resource.Equals("contacts")) {
        if (nG.FR(data.mA("contactidValue"))==false) 
          queryParams.Add("IDs=" + nG.SQ(data.mA("contactidValue")));
      }
      else if (resource.Equals("quotes")) {
        if (nG.FR(data.mA("statusValue"))==false) {
          queryParams.Add("Status=" + nG.SQ(data.mA("statusValue")));
        }
        if (nG.FR(data.mA("contact.contactidValue"))==false) {
          queryParams.Add("ContactID=" + nG.SQ(data.mA("contact.contactidValue")));
        }
      }
      else if (resource.Equals("journals")) {
        if (nG.FR(data.mA("PaymentsOnly"))==false) {
          queryParams.Add("paymentsOnly=" + nG.SQ(data.mA("PaymentsOnly")));
        }
      }
      else if (resource.Equals("budgets")) {
        if (nG.FR(data.mA("datefromvalue"))==false)
          queryParams.Add("DateFrom=" + nG.SQ(data.mA("datefromvalue")));
        if (nG.FR(data.mA("datetovalue"))==false)
          queryParams.Add("DateTo=" + nG.SQ(data.mA("datetovalue")));
      }
    }

    return url;
  }
  /// <summary>
  /// Counts the rows handled by fx on the F path.
  /// </summary>
  protected internal int rowCount = 0; 
  /// <summary>
  /// Set in lj from Page; a value above 0 makes fx add nextPage as page + 1.
  /// </summary>
  protected internal int page = -1;
  /// <summary>
  /// Set in lj only for Journals, from the offset input with 0 as the default; at 0 or more, fx
  /// takes nextPage from JournalNumber, overriding the page value.
  /// </summary>
  protected internal int offset = -1;
  /// <summary>
  /// A per-row hook that fx calls before it adjusts the row; it is empty here.
  /// </summary>
  protected internal virtual void kB(XWG data) {
  }
  public void lj(XWG data) {
    h(data);

    String response = nG.FT(data.mA("responseXML"),"");
    String modifiedSince;
    bool isGmt;

    // Journals page by offset and filter on modifiedafter, falling back to createddateutc; other
    // resources use updateddateutc.
    if (nG.FI(data.mA("Resource"), "Journals")) {
      offset = nG.FB(data.mA("offset"), 0);

      modifiedSince = nG.FT(data.mA("modifiedafter"),
             nG.FT(data.mA("createddateutc"), "")); 
    } else {
      modifiedSince = nG.FT(data.mA("updateddateutc"), ""); 
    }

    isGmt = nG.Fd(data.mA("ModifiedAfterIsGMT"),false);
    page = nG.FB(data.mA("Page"), -1);

    String resourceId = nG.FT(data.mA("ResourceId"), ""); 
    // The default content type, used for a supplied responseXML; it is replaced by the client's
    // value after a request.
    String contentType = "text/xml";


    if (nG.FR(response)) {

      var queryParams = new DCO<String>();
      String url = De(data, resourceId, queryParams);
      if (queryParams.Ck() > 0) {
        url += "?";
        for (int i=0; i<queryParams.Ck(); i++) {
          if (i > 0) url += "&";
          url += queryParams.Ge(i);
        }
      }

      XAX props = data.kq();
      props.nt(data.kA());


      J(props);
  
      var request = new SX(props);
      request.on(url);
      request.dr(E());
      request.M("application/xml");

      // The value is parsed, treated as GMT when ModifiedAfterIsGMT is true, and sent as
      // If-Modified-Since in yyyy-MM-dd'T'HH:mm:ss form.
      if (nG.FR(modifiedSince) == false) {
        var since = BW.W(modifiedSince,isGmt,true);
        request.o("If-Modified-Since", since.o("yyyy-MM-dd'T'HH:mm:ss",true));
      }


      p(request, M, true);

      var client = new Xk(request);

      var output = new XE();
      client.U(output);

       
      // On a failed send, U receives the error and lj returns with nothing parsed; the finally
      // block still runs.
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
  // A non-empty ResourceId means a single record, so SingularRepeatElement is used when it is
  // given.
  if (nG.FR(resourceId)==false) 
    repeatElement = nG.FT(data.mA("SingularRepeatElement"), repeatElement);

  Xvu responsePaths = new Xvu();
  Xvu arrayPaths = new Xvu();
  Xvu aggregatePaths = new Xvu();

  // Throw an exception if the SQL is invalid
  if((data.mr("xmlResponsePath"))!= (data.mr("xmlResponseAttrName")))
  {
	  throw new BL("XeroOpsReceiveData",
	    "You must specify an xmlResponsePath for each xmlResponseAttrName, and vice versa.");
  }

  for (int i = 0; i < data.mr("xmlResponsePath"); i++)  {

    String path = data.SG("xmlResponsePath", i);
    String attrName = data.SG("xmlResponseAttrName", i);

    responsePaths.F(path,attrName);

    // Paths whose valueFormat is 'aggregate' go into aggregatePaths as well as responsePaths.
    if (nG.FR(data.SG("valueFormat", i))==false
        && data.SG("valueFormat", i).Equals("aggregate")) {
      aggregatePaths.F(data.SG("xmlResponsePath", i),
                              data.SG("xmlResponseAttrName", i));
    } 
  }

  // Throw an exception if the SQL is invalid
  if((data.mr("xmlArrayResponsePath"))!= (data.mr("xmlArrayResponseAttrName")))
  {
	  throw new BL("XeroOpsReceiveData",
	    "You must specify an xmlArrayResponsePath for each xmlArrayResponseAttrName, and vice versa.");
  }

  for (int i = 0; i < data.mr("xmlArrayResponsePath"); i++)  {
    arrayPaths.F(data.SG("xmlArrayResponsePath", i),
                              data.SG("xmlArrayResponseAttrName", i));
  }

  OC parser = new OC(data);
  parser.d(contentType);
  parser.N (this);

  parser.v(arrayPaths);
  parser.Q(aggregatePaths);
  parser.g(true);

  // SubRepeatElement is optional, and its singular form is preferred for a single record.
  if (nG.FR(data.mA("SubRepeatElement"))==false) {
    String subRepeatElement = data.mA("SubRepeatElement");
    if (nG.FR(resourceId)==false)
      subRepeatElement = nG.FT(data.mA("SingularSubRepeatElement"), subRepeatElement);
    parser.c(subRepeatElement);
  }

  try  {
    parser.W(response, responsePaths, repeatElement, false);
  } catch (BL e) {
    // An 'Unbalanced element tag' error ends lj quietly; any other error propagates.
    if (nG.BE(e).Contains("Unbalanced element tag")) {
        return;
    } else 
      throw e;
  }
  }


  public void ff(DCO<XAX> rows) {
  }


  public void fx(XWG data) {

    if (F==false)
      base.fx(data);
    else {
      rowCount++;
      kB(data);
      XAX row = data.kB();

      // CopyResource names an output field that receives the ResourceId input.
      String copyResource = data.mA("CopyResource");
      if (nG.FR(copyResource)==false) {
        data.SH(copyResource, data.mA("ResourceId"));
      }

      if (page > 0) {
        data.SH("nextPage", nG.FY(page + 1));
      }
      if (offset >= 0) {
        data.SH("nextPage", data.kB().nS("JournalNumber"));
      }

      data.kI();
    }
  }

}
}
