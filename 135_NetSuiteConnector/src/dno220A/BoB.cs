/*
 * Runs a GET with settings built from the context and hands this object to connection.K, so its
 * methods receive the reply. O records the status, H keeps the first non-zero error, and l appends
 * body parts to responseBuffer and passes them on to dlh. vB requires dlh to be assigned
 * beforehand, as BoK does. After the request, vB turns any stored error into a thrown one,
 * preferring a message found in the buffered body.
 */
namespace dno220A {
  using System;

  internal class BoB : BRN, Wl, UK, UB {
    public System.Exception b = null;
    private fJ responseBuffer = new fJ();
    private int statusCode = 200;
    protected internal BG dlh = null;
    protected internal yXR<string> I = new yXR<string>();

    public string gS() {
      string result = "";
      return result;
    }

    public void Yq(UJv context) {
      this.vB(context);
    }

    protected internal virtual void vB(UJv context) {
      this.Y = context;
      BS settings = new BS(context.ca());
      settings.ii(Biy.dlj);
      this.dlh.j(this.I);
      BRN.V(context, settings);
      UM connection = new UM(settings);
      connection.K(this);
      try {
        connection.E("GET");
      } catch (System.Exception requestError) {
        this.b = requestError;
      } finally {
        // dlh.R, dlh.i and connection.L run even when the request throws, before any error is
        // raised below.
        this.dlh.R();
        this.dlh.i();
        connection.L();
      }

      if (this.b != null) {
        string responseText = this.responseBuffer.K();
        string errorMessage = null;
        // A body starting with "error code:" carries its message after "error message:", which is
        // 14 characters long, hence the + 14. A JSON message is read for /json/message and
        // /json/name, and if that parse fails, errorMessage stays null.
        if (responseText.IndexOf("error code:") == 0) {
          if (responseText.IndexOf("error message:{") > -1) {
            try {
              UGl<string> messagePaths = new UGl<string>();
              UGl<string> namePaths = new UGl<string>();
              messagePaths.Add("/json/message");
              namePaths.Add("/json/name");
              errorMessage = KG.E(UvU.K(responseText, (responseText.IndexOf("error message:") + 14)), "json", "500", ap.bd(this.b), messagePaths, namePaths, null);
            } catch (System.Exception) {
            }
          } else if (responseText.IndexOf("error message:") > -1) {
            errorMessage = UvU.K(responseText, (responseText.IndexOf("error message:") + 14));
          }
        }

        // An ay error keeps its type and its N and o values but takes the body's message. Other
        // errors that have a message become To with the recorded status. The rest are rethrown if
        // they are To, or wrapped in fG otherwise.
        if ((this.b is ay) && (errorMessage != null)) {
          ay error = new ay(errorMessage);
          error.b(((ay) this.b).N());
          error.G(((ay) this.b).o());
          throw error;
        }

        if (errorMessage != null) {
          throw new To(this.statusCode + "", errorMessage);
        } else if (this.b is To) {
          throw ((To) this.b);
        } else {
          throw new fG(this.b);
        }
      }
    }

    public void w(int code, string text) {
    }

    public void H(int code, string description) {
      if ((this.b == null) && (code != 0)) {
        this.b = new To(code + "", description);
      }
    }

    public void p(int code, string name, string value) {
    }

    public void F(string text, bool[] flags) {
    }

    public void x(string name, string value, string domain, string path, string expires, bool secure) {
    }

    public void O(string version, int status, string description) {
      this.statusCode = status;
    }

    public void l(int partType, long position, int length, byte[] data) {
      if ((partType == 1) && (this.b == null)) {
        try {
          this.responseBuffer.K(data);
          // On each part, the whole buffered text, not only the new data, goes to dlh.K. Bodies
          // with status 400 or 403 are only buffered, for the error parsing in vB.
          if (!((this.statusCode == 400) || (this.statusCode == 403))) {
            this.dlh.K(this.responseBuffer.K());
          }
        } catch (System.Exception readError) {
          this.b = readError;
        }
      }
    }
  }
}
