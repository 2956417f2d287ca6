/*
 * Fetches the url input and, when a reply arrives, parses it as JSON from /json/. lk only calls Fx
 * on the context. A missing url throws before any request is made.
 */
namespace dno220A {
  using System;

  internal class BoT : BRN, Wl, BD {
    public void Yq(UJv context) {
      BS settings = new BS(context.ca());
      settings.ii(Biy.dlj);
      UM connection = new UM(settings);
      Bi parser = new Bi(context);
      string url = context.Jt("url");
      if (ap.uW(url)) {
        throw BiU.A("Input {0} is required.", "url", new object[0]);
      }

      string response = null;
      To readError = null;
      try {
        // An HTTP error of type To is held back so the content-type check below can report a
        // non-JSON reply first.
        response = new Up().P(connection);
      } catch (To ex) {
        readError = ex;
      } finally {
        connection.L();
      }

      // The content type is read after connection.L has run in the finally block. A null content
      // type skips the check, while a non-null one must contain json.
      string contentType = connection.A();
      if ((contentType != null) && !contentType.Contains("json")) {
        throw KB.A("500", "Invalid JSON markup. Expected json, but instead found [{0}].", new object[]{(contentType)});
      }
      if (readError != null) {
        throw readError;
      }

      if (response != null) {
        parser.X(response, "/json/");
      }
    }

    public void lk(UJv context) {
      context.Fx();
    }

    public string gS() {
      string result = null;
      return result;
    }

    public void ll(yXR<UHE> rows) {
    }
  }
}
