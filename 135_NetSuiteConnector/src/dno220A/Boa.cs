/*
 * Sends a SOAP get for the reference in baseref and streams the reply through a Bif parser wrapped
 * in BoG, taking each record under readresponse. The baseref text is inserted as given, so callers
 * such as BoU apply ap.Vg to the id when building it. Any error stored on the handler is rethrown
 * once A.N returns.
 */
namespace dno220A {
  internal class Boa : BRN, Wl {
    public string gS() {
      string result = "";
      return result;
    }

    public void Yq(UJv context) {
      this.Y = context;
      this.s("webservicesurl");
      this.s("baseref");
      this.K();
      this.A.M(this.P());
      this.A.G("get");
      this.A.P("urn:messages_" + context.Jt("nsversion") + ".platform.webservices.netsuite.com");
      string header = this.A.L();
      header = header + this.r(context);
      this.A.o(header);
      string body = "    <platformMsgs:get>\r\n      " + context.Jt("baseref") + "\r\n    </platformMsgs:get>";
      this.A.i(body);
      this.A.M(this.d());
      UGl<string> entityPaths = new UGl<string>();
      entityPaths.Add("/envelope/body/getresponse/readresponse/record");
      UGl<string> listNames = new UGl<string>();
      // listnames is split on commas into the list given to parser.Id. The aggregate, printtags
      // and pushonlist options reach the parser only when they are set.
      if (!ap.uW(context.Jt("listnames"))) {
        string listNamesText = context.Jt("listnames");
        string[] listNameParts = UvU.y(listNamesText, ",");
        for (int listIndex = 0; listIndex < listNameParts.Length; listIndex += 1) {
          listNames.Add(listNameParts[listIndex]);
        }
      }

      Bif parser = new Bif(context);
      if (!ap.uW(context.Jt("pushexactnetsuiteaggregates"))) {
        parser.E(ap.Ic(context.Jt("pushexactnetsuiteaggregates"), false));
      }

      if (!ap.uW(context.Jt("printtags"))) {
        parser.r(ap.Ic(context.Jt("printtags"), false));
      }

      if (!ap.uW(context.Jt("pushonlist"))) {
        parser.IK(context.Jt("pushonlist"));
      }

      parser.Id(listNames);
      parser.j(entityPaths, null, true);
      BoG handler = new BoG(parser);
      this.A.N(handler);
      if (handler.Y != null) {
        throw handler.Y;
      }
    }
  }
}
