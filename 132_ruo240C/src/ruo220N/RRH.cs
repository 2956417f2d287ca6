/*
 * Reads Name, Email, ProductKey and FileLocation from the settings, checks them, and builds a
 * licensing request URL from them. The URL also carries values from Y and the node id from t.w().
 * The response bytes are turned into text, which must begin with a REGEDIT4 header, and the text
 * is written to a .lic file in the given directory. Each failure ends in an exception from az.q
 * with a message naming the problem.
 */
using System;

namespace ruo220N {
  internal sealed class RRH : iH {
    public String AX() {
      string p = null;
      return p;
    }
    public void uX(ncc settings) {
      string Name = settings.kV("Name");
      string Email = settings.kV("Email");
      string Product = settings.kV("ProductKey");
      string Location = settings.kV("FileLocation");

      // When Sc.Cu is true for the product key, the trial path is used: Name and Email become
      // required, and the URL gets trial parameters instead of the serial number.
      bool isTrialLicense = Sc.Cu(Product);
      if (isTrialLicense) {
        if (Sc.Cu(Name)) {
          throw az.q("", "The 'Name' is required.");
        }
        if (Sc.Cu(Email)) {
          throw az.q("", "The 'Email' is required.");
        }
      }

      if (Sc.Cu(Location)) {
        throw az.q("", "The 'FileLocation' is required.");
      }
      if (!Sc.o(Location)) {
        throw az.q("", "The location doesn't exist. '{0}'", Location);
      }
      if (!Sc.CC(Location)) {
        throw az.q("", "The FileLocation should be a directory name.");
      }

      string prefix = Y.k;
      string version = Y.aag;
      string fileName = Y.j;
      string Lang = Y.M("Lang");

      // Lang values that Sc.Cu accepts, or that Sc.Cf matches to "en", keep the base host; any
      // other value, e.g. "de", is appended as a path segment.
      string server = Sc.Cu(Lang) || Sc.Cf("en", Lang) ? "lic.licensing.example" : "lic.licensing.example/" + Lang;
      string logtype = isTrialLicense ? "trial license" : "license";

      string nodeid = t.w();

      var url = new nDj();

      url.yl("https://").yl(server).yl("/lic/")
        .yl("?prod=").yl(prefix)
        .yl("&nodeid=").yl(nodeid)
        .yl("&v=").yl(version)
        .yl("&uid=").yl(Name)
        .yl("&name=").yl(Name)
        .yl("&email=").yl(Email)
        .yl("&canemail=").yl("0")
        .yl("&c=").yl("1")
        .yl("&setup=").yl("true");

      if (isTrialLicense) {
        url.yl("&a=").yl("itrial");
        url.yl("&exp=").yl("0");
      }
      else {
        url.yl("&sno=").yl(Product);
        url.yl("&w=").yl("true");
        url.yl("&a=").yl("xset");
      }

      var client = new Ra(null, this);
      try {
        client.Cv("EncodeURL=true");
        client.v(1);
        client.CY(url.ToString());
      }
      catch (System.Exception ex) {
        throw az.q("", "Unable to download {0} file: {1}", logtype, Sc.jH(ex), ex);
      }

      // The response is read only after the request has not thrown; anything not starting with the
      // REGEDIT4 header is rejected, with the content quoted in the message.
      byte[] licenseBytes = client.V();
      string content = Sc.jp(licenseBytes);
      if (!content.StartsWith("REGEDIT4")) {
        throw az.q("", "Invalid {0} data: {1}", logtype, content);
      }

      // The file takes its name from Y.j plus ".lic" inside the checked directory; write errors
      // are rethrown with the original exception attached.
      var licfile = Sc.f(Location, fileName + ".lic");
      try {
        DY.q(De.E, content, licfile, 2, false);
      }
      catch (System.Exception ex) {
        throw az.q("", "Unable to write {0} file: {1}", logtype, Sc.jH(ex), ex);
      }
    }
  }
}
