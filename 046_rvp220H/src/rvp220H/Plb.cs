/*
 * Queries the SharePoint taxonomy SOAP service at siteurl/_vti_bin/taxonomyclientservice.asmx and
 * emits the returned terms as records. With no termid, it sends a GetTermSets request for the term
 * store and term set with an lcid, a client timestamp and a version. With a termid, it sends a
 * GetChildTermsInTerm request. The SOAP response is parsed, the XML text inside the result element
 * is parsed again as its own document, and WriteTerms turns each selected element into one record.
 * IsTermSetRequest decides both the request body and which response path is read, so the two stay
 * in step.
 */
using System;
using evdefen.api;
using evdefen.util;
using IPWorksSSL;

namespace rvp220H {
  class Plb : ell {

    #region Methods

    public string XL() {
      string result = "";
      return result;
    }

    public void Xc(CWh dataManager) {
      PeS.W("siteurl", dataManager);
      string siteurl = dataManager.jp("siteurl");

      if (!siteurl.EndsWith("/")) siteurl += "/";
      siteurl += "_vti_bin/taxonomyclientservice.asmx";

      string termsetid = dataManager.jp("termSetId");
      string termstoreid = dataManager.jp("termStoreId");
      // Defaults apply when the settings are absent: lcid 1033, dateTime 1900-01-01T00:00:00 and
      // version 1.
      string Lcid = PeS.J("lcid", dataManager, "1033");
      string dateTime = PeS.J("dateTime", dataManager, "1900-01-01T00:00:00");
      string version = PeS.J("version", dataManager, "1");
      string termId = dataManager.jp("termid");
      string cookies = dataManager.jp("cookies");

      Sbv httpRequest = new Sbv(dataManager.sL());
      httpRequest.og(siteurl);

      // In order to be authenticated, we reuse cookies that were passed from login process
      if (!ShP.wL(cookies)) {
        // The split uses the first "=", so "FedAuth=abc=def" gives the name "FedAuth" and the
        // value "abc=def". The whole string is sent as one cookie.
        String cookieName = ICY.F(cookies, 0, cookies.IndexOf("="));
        String cookieValue = ICY.J(cookies, cookies.IndexOf("=") + 1);
        httpRequest.UX(cookieName, cookieValue);
      }

      // The application/soap+xml content type matches the SOAP 1.2 (soap12) envelope built below.
      httpRequest.wQ("application/soap+xml");

      SaW httpResponse = new SaW(httpRequest);
      Sbn httpClient = new Sbn();

      // The request body is chosen with the same test that later chooses the response path.
      if (IsTermSetRequest(dataManager)) httpResponse.T(BuildGetTermSetsRequest(termstoreid, termsetid, Lcid, dateTime, version));
      else httpResponse.T(BuildGetChildTermsInTermRequest(termstoreid, termsetid, Lcid, termId));

      string data = null;

      try {
        // Any exception from the POST is rethrown wrapped in Snh.
        data = httpClient.e(httpResponse, "POST");
      }
      catch (System.Exception ex) {
        if (!ShP.wL(data)) {
          throw new Snh(data);
        } else {
          throw new Snh(ex);
        }
      }

      // An empty response produces no records.
      if (ShP.wL(data)) {
      } else {
        SMn xmlDoc = new SMn(dataManager, data);
        if (IsTermSetRequest(dataManager)) {
          // The term set result and the server timestamp arrive as XML text inside the SOAP body.
          // Each is passed through ShP.ww and parsed separately.
          string termsStr = ShP.ww(xmlDoc.H("/soap:Envelope/soap:Body/GetTermSetsResponse/GetTermSetsResult"));
          string timestamp = ShP.ww(xmlDoc.H("/soap:Envelope/soap:Body/GetTermSetsResponse/serverTermSetTimeStampXml"));
          if (!ShP.wL(termsStr)) {
            xmlDoc = new SMn(dataManager, termsStr);
            xmlDoc.r("DefaultOutputAll=true");
            // Each T element under Container/TermStore becomes one record.
            ICl termsDoc = xmlDoc.m("/Container/TermStore/T");
            this.WriteTerms(dataManager, termsDoc);
          }

          if (!ShP.wL(timestamp)) {
            xmlDoc = new SMn(dataManager, timestamp);
            xmlDoc.r("DefaultOutputAll=true");
            // Timestamp Node elements are emitted through the same WriteTerms, as records
            // alongside the term records.
            ICl versionsDoc = xmlDoc.m("/Container/Node");
            this.WriteTerms(dataManager, versionsDoc);
          }
        } else {
          string termsInTermStr = ShP.ww(xmlDoc.H("/soap:Envelope/soap:Body/GetChildTermsInTermResponse/GetChildTermsInTermResult"));
          if (!ShP.wL(termsInTermStr)) {
            xmlDoc = new SMn(dataManager, termsInTermStr);
            xmlDoc.r("DefaultOutputAll=true");
            // The child-term result has no Container root, so the path starts at TermStore.
            ICl termsInTermDoc = xmlDoc.m("/TermStore/T");
            this.WriteTerms(dataManager, termsInTermDoc);
          }
        }
      }
    }

    /// <summary>
    /// True when termid is missing, which selects GetTermSets. Any termid selects
    /// GetChildTermsInTerm.
    /// </summary>
    private bool IsTermSetRequest(CWh dataManager) {
      bool result = ShP.wL(dataManager.jp("termid"));
      return result;
    }

    /// <summary>
    /// Each inner list is built as markup, passed through ShP.wh and written inside its outer
    /// element. For example, termSetId "abc" puts
    /// ShP.wh("&lt;termSetIds&gt;&lt;termSetId&gt;abc&lt;/termSetId&gt;&lt;/termSetIds&gt;") inside
    /// &lt;termSetIds&gt;. An empty argument leaves its element empty.
    /// </summary>
    private string BuildGetTermSetsRequest(string shareServicesId, string termSetId, string lcId, string dateTime, string version) {
      ICu strB = new ICu();
      strB.sw("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      strB.sw("<soap12:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\">");
      strB.sw("<soap12:Body>");
      strB.sw("<GetTermSets xmlns=\"http://schemas.microsoft.com/sharepoint/taxonomy/soap/\">");
      strB.sw("<sharedServiceIds>");

      if (!ShP.wL(shareServicesId)) {
        strB.sw(ShP.wh("<sspIds><sspId>" + shareServicesId + "</sspId></sspIds>"));
      }

      strB.sw("</sharedServiceIds>");
      strB.sw("<termSetIds>");

      if (!ShP.wL(termSetId)) {
        strB.sw(ShP.wh("<termSetIds><termSetId>" + termSetId + "</termSetId></termSetIds>"));
      }

      strB.sw("</termSetIds>");
      strB.sw("<lcid>");

      if (!ShP.wL(lcId)) {
        strB.sw(lcId);
      }

      strB.sw("</lcid>");
      strB.sw("<clientTimeStamps>");

      if (!ShP.wL(dateTime)) {
        strB.sw(ShP.wh("<dateTimes><dateTime>" + dateTime + "</dateTime></dateTimes>"));
      }

      strB.sw("</clientTimeStamps>");
      strB.sw("<clientVersions>");

      if (!ShP.wL(version)) {
        strB.sw(ShP.wh("<versions><version>" + version + "</version></versions>"));
      }

      strB.sw("</clientVersions>");
      strB.sw("</GetTermSets></soap12:Body></soap12:Envelope>");

      string xml = strB.ToString();
      return xml;
    }

    /// <summary>
    /// Unlike the term-set request, the values here are written raw. shareServicesId is written
    /// with no surrounding element, and termSetId, lcid and termId go directly between their tags.
    /// </summary>
    private string BuildGetChildTermsInTermRequest(string shareServicesId, string termSetId, string lcId, string termId) {
      ICu strB = new ICu();
      strB.sw("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      strB.sw("<soap12:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\">");
      strB.sw("<soap12:Body>");
      strB.sw("<GetChildTermsInTerm xmlns=\"http://schemas.microsoft.com/sharepoint/taxonomy/soap/\">");
      strB.sw("");

      if (!ShP.wL(shareServicesId)) {
        strB.sw(shareServicesId);
      }

      strB.sw("");
      strB.sw("<termSetId>");

      if (!ShP.wL(termSetId)) {
        strB.sw(termSetId);
      }

      strB.sw("</termSetId>");
      strB.sw("<lcid>");

      if (!ShP.wL(lcId)) {
        strB.sw(lcId);
      }

      strB.sw("</lcid>");
      strB.sw("<termId>");

      if (!ShP.wL(termId)) {
        strB.sw(termId);
      }

      strB.sw("</termId>");
      strB.sw("</GetChildTermsInTerm></soap12:Body></soap12:Envelope>");

      string xml = strB.ToString();
      return xml;
    }

    /// <summary>
    /// Each entry is read as a key/value map, and all of its keys are written before the record is
    /// sent. Listed keys go to fixed lowercase output names, and any other key is written under its
    /// own spelling. The record is sent only when inner.e() is not zero.
    /// </summary>
    private void WriteTerms(CWh dataManager, ICl TermsData) {
      for (int r = 0; r < TermsData.l(); r++) {
        ICb inner = (ICb)TermsData.I(r);
        ICI keys = inner.P();
        while (keys.Zv()) {
          object key = keys.sZ();
          string strKey = key.ToString();
          Object val = inner.A(key);

          if (ICY.b(strKey, "id")) {
            dataManager.NM("id", val.ToString());
          } else if (ICY.b(strKey, "description")) {
            dataManager.NM("description", val.ToString());
          } else if (ICY.b(strKey, "nameinrequestedlang")) {
            dataManager.NM("nameinrequestedlang", val.ToString());
          } else if (ICY.b(strKey, "isopen")) {
            dataManager.NM("isopen", val.ToString());
          } else if (ICY.b(strKey, "istaggingavailable")) {
            dataManager.NM("istaggingavailable", val.ToString());
          } else if (ICY.b(strKey, "deprecated")) {
            dataManager.NM("deprecated", val.ToString());
          } else if (ICY.b(strKey, "internalid")) {
            dataManager.NM("internalid", val.ToString());
          } else if (ICY.b(strKey, "termsetcontact")) {
            dataManager.NM("termsetcontact", val.ToString());
          } else if (ICY.b(strKey, "wssidlist")) {
            dataManager.NM("wssidlist", val.ToString());
          } else if (ICY.b(strKey, "containerdesc")) {
            dataManager.NM("containerdesc", val.ToString());          
          } else if (ICY.b(strKey, "singletermlabeldesc")) {
            dataManager.NM("singletermlabeldesc", val.ToString());
          } else if (ICY.b(strKey, "isdefaultlabel")) {
            dataManager.NM("isdefaultlabel", val.ToString());
          } else if (ICY.b(strKey, "termlabelvalue")) {
            dataManager.NM("termlabelvalue", val.ToString());
          } else if (ICY.b(strKey, "belongsto")) {
            dataManager.NM("belongsto", val.ToString());

          } else if (ICY.b(strKey, "nameinrequestedlang")) {
            dataManager.NM("nameinrequestedlang", val.ToString());
          } else if (ICY.b(strKey, "istaggingavailable")) {
            dataManager.NM("istaggingavailable", val.ToString());
          } else if (ICY.b(strKey, "termsetid")) {
            dataManager.NM("termsetid", val.ToString());
          } else if (ICY.b(strKey, "pertainingtoterm")) {
            dataManager.NM("pertainingtoterm", val.ToString());
          } else if (ICY.b(strKey, "termpath")) {
            dataManager.NM("termpath", val.ToString());
          } else if (ICY.b(strKey, "termpathoftermwithids")) {
            dataManager.NM("termpathoftermwithids", val.ToString());
          } else if (ICY.b(strKey, "childterms")) {
            dataManager.NM("childterms", val.ToString());
          } else if (ICY.b(strKey, "haschildterms")) {
            dataManager.NM("haschildterms", val.ToString());
          } else if (ICY.b(strKey, "termsetid")) {
            dataManager.NM("termsetid", val.ToString());
          } else {
            dataManager.NM(strKey, val.ToString());
          }
          
        }
        if (inner.e() != 0)
          dataManager.sk();
      }
    }



    #endregion
  }
}
