/*
 * Sends a getAll SOAP request for the recordtype input and streams the reply through a Bif parser
 * wrapped in BoG, which reads each record under getallresult/recordlist. A missing accountid
 * throws before the body is added. Any error stored on the handler is rethrown after A.N returns.
 */
namespace dno220A {
  internal class BoD : BRN, Wl {
    public string gS() {
      string result = "";
      return result;
    }

    public void Yq(UJv context) {
      this.Y = context;
      this.s("webservicesurl");
      this.s("recordtype");
      this.K();
      this.A.M(this.P());
      this.A.G("getAll");
      this.A.P("urn:messages_" + context.Jt("nsversion") + ".platform.webservices.netsuite.com");
      string header = this.A.L();
      header = header + this.r(context);
      this.A.o(header);
      if (ap.uW(context.Jt("accountid"))) {
        throw BiU.A("GetAll", "An account must be specified in order to login to NetSuite.", new object[0]);
      }

      // {0} is nsversion, matching the message namespace set above, and {1} is the recordtype
      // after ap.Vg.
      string requestTemplate = "    <getAll xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n      <record recordType=\"{1}\"/>\r\n    </getAll>\r\n";
      this.A.i(string.Format(requestTemplate, context.Jt("nsversion"), ap.Vg(context.Jt("recordtype"))));
      this.A.M(this.d());
      Bif parser = new Bif(context);
      UGl<string> entityPaths = new UGl<string>();
      entityPaths.Add("/envelope/body/getallresponse/getallresult/recordlist/record");
      parser.T("/envelope/body/getallresponse/getallresult/");
      if (!ap.uW(context.Jt("pushexactnetsuiteaggregates"))) {
        parser.E(ap.Ic(context.Jt("pushexactnetsuiteaggregates"), false));
      }

      if (!ap.uW(context.Jt("printtags"))) {
        parser.r(ap.Ic(context.Jt("printtags"), false));
      }

      parser.j(entityPaths, null, true);
      BoG handler = new BoG(parser);
      this.A.N(handler);
      if (handler.Y != null) {
        throw handler.Y;
      }
    }
  }
}
