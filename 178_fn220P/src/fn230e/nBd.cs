/*
 * Runs a generic API request and streams the reply into an XML reader (useXML), a report-details
 * parser (isReportDetailsRelated) or a JSON parser. du picks the access token, sets headers,
 * configures the parser and its repeat elements, then sends. na calls back yV for headers and k
 * for body chunks, which feed the parser and keep the start of the text. Some failures are
 * downgraded through cyq, and yQ then decides whether rows are emitted.
 */
using System;

namespace fn230e {
  internal class nBd : Cu, Of, OC, lV, lO, lH {

    public void du(Ofn obj) {

      string bearer = obj.ir("accesstoken");
      yx conno = (yx)obj.iW("connection");
      string reaccesstoken = conno.kE("_persist_oauthaccesstoken");
      // A non-empty token persisted on the connection overrides a different accesstoken property.
      if (!aB.yj(reaccesstoken) && !aB.MC(bearer, reaccesstoken)) {
        bearer = reaccesstoken;
      }

      if (aB.yj(bearer))
        throw nBR.Y("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", new object[0]);

      this.useXml = aB.Md(obj.ir("useXML"), false);

      this.http = new nz(obj.aT(), Qu.xv(obj));

      if (!aB.Md(obj.ir("UseNewOAuthVersion"), false)) {
        this.http.MM("Bearer " + bearer);
      } else {
        this.http.MM("OAuth " + bearer);
      }
      if (aB.MG(obj.ir("verbosity"), 0) < 3)
        this.http.bF(10000);

      if (this.useXml) {
        this.http.X("application/xml");
        this.http.MK("application/xml");
      } else {
        this.http.X("application/json");
        this.http.MK("application/json");
      }

      this.request = new na(this.http);
      this.request.I(this);
      this.request.w(obj.ir("postdata"));

      this.reportDetails = aB.Md(obj.ir("isReportDetailsRelated"), false);

      bool querySlicerIdFound = !aB.yj(obj.ir("querySlicerId"));

      if (this.useXml) {
        this.xmlParser = new Wn(obj);
        this.xmlParser.w(true);
        this.xmlParser.X(true);
        this.xmlParser.R(true);
        this.xmlParser.j(false);
        this.xmlParser.v(this);
	} // useXml

      // jsonParser is created whenever reportDetails is off, even in XML mode, so it can be
      // non-null alongside xmlParser.
      if (this.reportDetails) {
        this.detailsParser = new lM(obj);
        this.detailsParser.cV(lM.d);
        this.detailsParser.cc(this);
      } else {
        this.jsonParser = new lE(obj);
        this.jsonParser.yg(true);
        this.jsonParser.yz(false);
        this.jsonParser.cd(false);
        this.jsonParser.ch(lE.aje);
        this.jsonParser.cT(BuildAggregates(obj, "other:aggregate", "aggregatenames"));

        this.jsonParser.ck(this);
      }

      this.SetRepeatElements(obj, this.useXml);

      string reqtype = obj.ir("requesttype");

      try {
        this.request.n(reqtype);
      } catch (Exception e) {
        this.error = e;
        bool isselect = aB.MC(obj.ir("requestOperation"), "select");
        int statuscode = this.request.v();
        string emsg = aB.lt(e);

        // 401, or 403 with an expired-token message, becomes Sx code 403; the other listed cases
        // only set cyq, so the reply is parsed instead of failing.
        if (statuscode == 401 || (statuscode == 403 && aB.gn(emsg, "The token is expired", true)))
          throw new Sx("403", emsg );
        else if (statuscode == 404 || (statuscode == 400 && aB.gn(emsg, "Invalid request parameter value for : itemId", true)))
          this.cyq = true;
        else if ( ndM.B( this.e(), new string[] { "Invalid LoginId", "Invalid User" }, true))
          this.cyq = true;
        else if (aB.gn(emsg, "InActive User:", true)) {
          this.cyq = true;
          this.inactiveUser = true;
        }
        else if ( aB.gn( emsg, " Employee does not exist or an Invalid Employee.", true))
          this.cyq = true;

        // A select on report details or with a querySlicerId tolerates any failure, e.g. a 500
        // still sets cyq.
        this.cyq = (this.cyq || (isselect && (this.reportDetails || querySlicerIdFound)));
        // Also sets cyq when a JSON or details parser exists and the reply content type contains
        // html.
        this.cyq = !((this.jsonParser == null && this.detailsParser == null) || !aB.gn(this.contentType,"html",true)) || this.cyq;
      } // catch


      // With cyq set or no error, the chosen parser is finished; otherwise the stored error is
      // rethrown as EP.
      if (this.cyq || this.error == null) {
        if (this.useXml)
          this.xmlParser.q();
        else if( this.reportDetails)
          this.detailsParser.D();
        else
          this.jsonParser.D();
      } else
        throw (EP)this.error;

    } // send
    /// <summary>
    /// XML mode passes an empty node map, and the details parser takes every indexed
    /// repeatElementXPath value. JSON mode maps paging fields to outputs: page number, size and
    /// totals for ListItemsV4, otherwise NextPage, startIndex and totalResults.
    /// </summary>
    private void SetRepeatElements(Ofn obj, bool bXML)
    {
      nOf nodes = new nOf();

      if (bXML)
      {
          string repeatelementxpath = obj.ir("repeatElementXPath");

          this.xmlParser.q(nodes, repeatelementxpath, true);
      }
      else if (this.reportDetails)
      {
          HdJ<string> r = new HdJ<string>();
          for (int i = 0; i < obj.iJ("repeatElementXPath"); i++)
              r.Add(obj.pr("repeatElementXPath", i));

          this.detailsParser.yg(r);
      }
      else
      {
          string repeatelementxpath = obj.ir("repeatElementXPath");

          if (aB.MC(obj.ir("tablename"), "ListItemsV4"))
          {
              nodes.H("/json/page/number", "currentPage");
              nodes.H("/json/page/size", "size");
              nodes.H("/json/page/totalElements", "totalElements");
              nodes.H("/json/page/totalPages", "totalPages");
          }
          else
          {
              nodes.H("/json/NextPage", "rows@next");
              nodes.H("/json/startIndex", "startIndex");
              nodes.H("/json/totalResults", "totalResults");
          }

          if (!aB.yj(obj.ir("subRepeatElementXPath")))
              this.jsonParser.cy(obj.ir("subRepeatElementXPath"));

          this.jsonParser.D(nodes, repeatelementxpath, true);
      }
      
    } // SetRepeatElements

    /// <summary>
    /// Pairs the i-th value of v with the i-th of t; the count comes from v alone.
    /// </summary>
    private nOf BuildAggregates(Ofn obj, string v, string t)
    {
        nOf rr = new nOf();

        for (int i = 0; i < obj.iJ(v); i++)
            rr.H( obj.pr(v,i), obj.pr(t,i));

        return rr;
    }

    public void yh(int code, string text) { }
    public void o(string name, int code, string text) { }
    public void yy(int code, string name) { }
    public void N(int count) { }
    public void yc(int code, string text) { }
    /// <summary>
    /// Content-Type goes to the first non-null parser in the order JSON, details, XML, and is kept
    /// for the html check in du.
    /// </summary>
    public void yV(string name, string value) { if (aB.MC( name, "Content-Type")) { if (this.jsonParser != null) { this.jsonParser.yN(value); } else if (this.detailsParser != null) { this.detailsParser.Y(value); } else if (this.xmlParser != null) { this.xmlParser.U(value); } this.contentType = value; } } 
    public void i(int code, string name, string text) { }
    public void yk(string text, bool[] flags) { }
    public void c(string name, string value, string expires, string domain, string path, bool secure) { }
    public void k(byte[] data, string type, string name, string path, bool[] flags) { }
    public void z(string name) { }
    public void yh(int code) { }
    public void W(string text, int code, string value) { }
    /// <summary>
    /// Only kind 1 chunks are handled, and none after an error. g keeps appending while g.A() is
    /// below captureLimit, so the capture can exceed it by one chunk. A parse EP is stored in
    /// error, not thrown.
    /// </summary>
    public void k(int kind, long position, int length, byte[] data)
    {
        if (kind == 1 && this.error == null)
        {
            try {
                this.m.j(data );
                if (this.g.A() < this.captureLimit) {
                    this.g.f(this.m);
                }

                if (this.useXml )
                    this.xmlParser.O(this.m.j());
                else if( this.reportDetails)
                    this.detailsParser.cy( this.m.j());
                else
                    this.jsonParser.yL(this.m.j());
        } catch (EP a1) { this.error = a1; } } 
    }
    public string e() { string cw = this.g.j(); return cw; }
    public string Eo() { string rr = ""; return rr; }
    /// <summary>
    /// Rows are suppressed only for a downgraded failure that is not an inactive user, e.g. cyq
    /// true, error set and inactiveUser false.
    /// </summary>
    public void yQ(Ofn obj) { if (!(this.cyq && this.error != null && !this.inactiveUser)) obj.ab(); } 
    public void yu(HdJ<nVB> objs) { } 

    private lM detailsParser;
    private lE jsonParser;
    private Wn xmlParser;
    private na request;
    private nz http;
    private bool useXml;
    private string contentType;
    private System.Exception error = null;
    private bool reportDetails = false;
    private bool inactiveUser = false;
    internal bool cyq = false;
    protected internal Su m = new Su();
    protected internal Su g = new Su();
    private int captureLimit = 1024;
  }
}
