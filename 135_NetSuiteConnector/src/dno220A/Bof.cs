/*
 * Posts a caller-built SOAP envelope as text/xml, with the soapaction input as the SOAPAction
 * header. The reply is then either parsed with the caller's XPaths or returned whole.
 */
namespace dno220A {
  using System;

  internal class Bof : BRN, Wl {
    public string gS() {
      string result = "";
      return result;
    }

    public void Yq(UJv context) {
      this.Y = context;
      this.s("webservicesurl");
      string soapRequest = context.Jt("soaprequest");
      // An XML declaration is prepended only when "<?xml" appears nowhere in the request text.
      if (soapRequest.IndexOf("<?xml") == -1) {
        soapRequest = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + soapRequest;
      }

      BS settings = new BS(context.ca());
      settings.ii(Biy.dlj);
      settings.Xz("1.0");
      settings.XM("text/xml; charset=utf-8");
      settings.G("SOAPAction", context.Jt("soapaction"));
      settings.iD(this.d());
      UM connection = new UM(settings);
      connection.T(soapRequest);
      string soapResponse;
      try {
        soapResponse = new Up().j(connection);
      } finally {
        connection.L();
      }

      string contentType = connection.A();
      // The reply's content type must contain xml; an empty or missing content type is rejected as
      // well.
      if ((!ap.uW(contentType) && contentType.Contains("xml")) == false) {
        throw KB.A("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[]{contentType});
      }

      // When entityxpath or exceptionxpath values exist, Bif parses the reply with them and with
      // the listnames split on commas. With neither, the whole reply is set as responsesoap and Fx
      // is called once.
      if ((context.Jn("entityxpath") > 0) || (context.Jn("exceptionxpath") > 0)) {
        UGl<string> entityPaths = new UGl<string>();
        for (int entityIndex = 0; entityIndex < context.Jn("entityxpath"); entityIndex += 1) {
          entityPaths.Add(context.nt("entityxpath", entityIndex));
        }

        UGl<string> exceptionPaths = new UGl<string>();
        for (int exceptionIndex = 0; exceptionIndex < context.Jn("exceptionxpath"); exceptionIndex += 1) {
          string exceptionPath = context.nt("exceptionxpath", exceptionIndex);
          exceptionPaths.Add(exceptionPath);
        }

        UGl<string> listNames = new UGl<string>();
        if (!ap.uW(context.Jt("listnames"))) {
          string listNamesText = context.Jt("listnames");
          string[] listNameParts = UvU.y(listNamesText, ",");
          for (int listIndex = 0; listIndex < listNameParts.Length; listIndex += 1) {
            listNames.Add(listNameParts[listIndex]);
          }
        }

        Bif parser = new Bif(context);
        parser.W(exceptionPaths);
        if (!ap.uW(context.Jt("basexpath"))) {
          string baseXPath = context.Jt("basexpath");
          // basexpath gets a trailing slash if it lacks one, so /envelope/body becomes
          // /envelope/body/.
          if (!baseXPath.EndsWith("/")) {
            baseXPath = baseXPath + "/";
          }

          parser.T(baseXPath);
        }

        parser.Id(listNames);
        parser.E(soapResponse, entityPaths, null, true);
      }
      else {
        context.ne("responsesoap", soapResponse);
        context.Fx();
      }
    }
  }
}
