/*
 * Runs a generic API request and feeds the reply into one of three parsers. PS is used when useXML
 * is set, Pk for report-detail requests, and Ib otherwise. Ao sets up the headers and parsers,
 * passes itself to http.t, and calls http.v with requesttype. N and B forward the Content-Type
 * value and kind-1 chunks into the active parser. Ao completes parsing after http.v returns.
 * Parser errors raised inside B are stored in error and rethrown by Ao afterwards.
 */
using System;
using System.Linq;
using System.Data.Common;

namespace fn220P {
  internal class Iyc : Mj, ko, ku {
    /// <summary>
    /// Holds the first failure, either a hb caught while feeding chunks or a request exception that
    /// is not ignored; once it is set, B stops feeding parsers.
    /// </summary>
    private Exception error = null;

    /// <summary>
    /// cth receives each incoming chunk, while cti accumulates chunks until its n() reaches
    /// maxCapturedLength, and m returns the text of cti.
    /// </summary>
    protected internal Rz cth = new Rz();
    protected internal Rz cti = new Rz();
    /// <summary>
    /// Appending stops once cti.n() reaches 1024, but the chunk that crosses the limit is still
    /// added whole.
    /// </summary>
    private int maxCapturedLength = 1024;
    private bool isReportDetails = false;
    private Pk reportParser;
    private Ib jsonParser;
    private PS xmlParser;
    private kd http;
    private IR httpSettings;
    private bool useXml;
    public void Ao(EvdeFen.ODBCm.SAPConcur.kwM input) {
      string accessToken = input.fl("accesstoken");
      if (fc.UY(accessToken)) {
        throw Iyv.L("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
      }
      // useXml defaults to false, which selects the JSON content types.
      useXml = fc.wI(input.fl("useXML"), false);
      httpSettings = new IR(input.Nl());
      // UseNewOAuthVersion switches the authorization prefix from "OAuth " to "Bearer ".
      if (fc.wI(input.fl("UseNewOAuthVersion"), false)) {
        httpSettings.wM("Bearer " + accessToken);
      } else {
        httpSettings.wM("OAuth " + accessToken);
      }
      // LK(10000) is applied only when verbosity is below 3, and a missing verbosity reads as 0.
      if (fc.wM(input.fl("verbosity"), 0) < 3) {
        httpSettings.LK(10000);
      }
      if (useXml) {
        httpSettings.d("application/xml");
        httpSettings.wO("application/xml");
      } else {
        httpSettings.d("application/json");
        httpSettings.wO("application/json");
      }
      http = new kd(httpSettings);
      http.t(this);
      http.r(input.fl("postdata"));
      isReportDetails = fc.wI(input.fl("isReportDetailsRelated"), false);
      bool hasSlicer = !fc.UY(input.fl("querySlicerId"));
      if (useXml) {
        xmlParser = new PS(input);
        xmlParser.L(true);
        xmlParser.d(true);
        xmlParser.b(true);
        xmlParser.t(false);
      }
      // Report-detail requests use Pk even when useXml is true, so xmlParser and reportParser can
      // both exist. In that case N sends the Content-Type to reportParser, while B and the final
      // step use xmlParser.
      if (isReportDetails) {
        reportParser = new Pk(input);
        reportParser.b(Pk.p);
      } else {
        jsonParser = new Ib(input);
        jsonParser.I(true);
        jsonParser.e(false);
        jsonParser.Nx(false);
        jsonParser.d(Ib.X);
        // Aggregate names come from the paired lists other:aggregate and aggregatenames.
        jsonParser.t(ReadPairs(input, "other:aggregate", "aggregatenames"));
      }
      ConfigureRepeatElements(input, useXml);
      string requestType = input.fl("requesttype");
      // A request exception is dropped only for select operations that hit a 404, an "Invalid
      // LoginId" in the captured body, a report-detail request or a querySlicerId. In those cases
      // the parser finishes over whatever was received.
      try {
        http.v(requestType);
      } catch (Exception ex) {
        if (!(fc.wO(input.fl("requestOperation"), "select") && (http.b() == 404 || m().Contains("Invalid LoginId") || isReportDetails || hasSlicer))) {
          error = ex;
        }
      }
      if (error != null) {
        // error holds either a hb from B or the request exception, and it is rethrown as hb.
        throw (hb)error;
      }
      // The final parsing step uses the same parser choice as B.
      if (useXml) {
        xmlParser.x();
      } else if (isReportDetails) {
        reportParser.W();
      } else {
        jsonParser.H();
      }
    }
    /// <summary>
    /// XML and JSON modes read a single repeatElementXPath, whereas report-detail mode reads each
    /// indexed value into a list. Only JSON mode maps /json/NextPage to rows@next in the paging
    /// pairs.
    /// </summary>
    private void ConfigureRepeatElements(EvdeFen.ODBCm.SAPConcur.kwM input, bool xml) {
      ktS paging = new ktS();
      if (xml) {
        string xpath = input.fl("repeatElementXPath");
        xmlParser.t(paging, xpath, true);
      } else if (isReportDetails) {
        Nou<string> xpaths = new Nou<string>();
        for (int index = 0; index < input.fi("repeatElementXPath"); index++) {
          xpaths.Add(input.DR("repeatElementXPath", index));
        }
        reportParser.t(xpaths);
      } else {
        string xpath = input.fl("repeatElementXPath");
        paging.Y("/json/NextPage", "rows@next");
        jsonParser.e(paging, xpath, true);
      }
    }
    /// <summary>
    /// Pairs the i-th value of keyName with the i-th value of valueName, counting by keyName. For
    /// example, aggregates a and b with names x and y give the pairs (a,x) and (b,y).
    /// </summary>
    private ktS ReadPairs(EvdeFen.ODBCm.SAPConcur.kwM input, string keyName, string valueName) {
      ktS pairs = new ktS();
      for (int index = 0; index < input.fi(keyName); index++) {
        pairs.Y(input.DR(keyName, index), input.DR(valueName, index));
      }
      return pairs;
    }
    public void q(int code, string text) {
    }
    public void u(string name, int code, string text) {
    }
    public void f(int code, string text) {
    }
    public void M(int code) {
    }
    public void T(int code, string text) {
    }
    /// <summary>
    /// Only the Content-Type header is used, and it goes to the first existing parser in JSON,
    /// report, XML order.
    /// </summary>
    public void N(string name, string value) {
      if (fc.wO(name, "Content-Type")) {
        if (jsonParser != null) {
          jsonParser.P(value);
        } else if (reportParser != null) {
          reportParser.b(value);
        } else if (xmlParser != null) {
          xmlParser.P(value);
        }
      }
    }
    public void p(int code, string name, string value) {
    }
    public void w(string text, bool[] flags) {
    }
    public void j(string first, string second, string third, string fourth, string fifth, bool flag) {
    }
    public void B(byte[] data, string first, string second, string third, bool[] flags) {
    }
    public void q(string text) {
    }
    public void f(int code) {
    }
    public void V(string name, int code, string text) {
    }
    /// <summary>
    /// Only kind-1 chunks are handled, and none are handled after an error is stored. Each chunk is
    /// loaded into cth, appended to cti while under the cap, and passed to the active parser.
    /// </summary>
    public void B(int kind, long offset, int length, byte[] data) {
      if (kind == 1 && this.error == null) {
        try {
          cth.v(data);
          if ((cti.n() < maxCapturedLength)) {
            cti.t(cth);
          }
          if (useXml) {
            xmlParser.U(cth.O());
          } else if (isReportDetails) {
            reportParser.m(cth.O());
          } else {
            jsonParser.x(cth.O());
          }
        }
        catch (hb ex) {
          // Storing the error instead of throwing lets http.v return normally, and Ao rethrows
          // afterwards.
          this.error = ex;
        }
      }
    }
    /// <summary>
    /// Returns the captured start of the body, which Ao searches for "Invalid LoginId".
    /// </summary>
    public string m() {
      string captured = cti.O();
      return captured;
    }
    public string yS() {
      string result = "";
      return result;
    }
  }
}
