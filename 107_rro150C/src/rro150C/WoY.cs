/*
 * Reports a detail of the running platform, chosen by the first argument in any case: runtime
 * version, its major number, operating-system version, operating-system platform name, or the
 * current user name. Any other detail, no argument, or a detail for which WIS.dl holds returns
 * .net.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class WoY : WIj, Yx {
    public String jD() {
      string info = "<rsb:info title='platform' desc='Returns various aspects of the current runtime.'><input name='detail' desc='The information sought about the platform. If detail is not specified, Java or .NET is returned.' values='osname, osversion, version, username'/><output desc='The platform information.'/></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      String result = "";
      if (args.Length >= 1) {
        String detail = args[0];
        if (WIS.dl(detail)) {
          result = ".net";
        } else {
          detail = detail.ToLower();
          if (detail.Equals("version")) {
            // Environment.Version is the common language runtime version, while OSVersion.Platform
            // yields a PlatformID name such as Win32NT.
            result = Environment.Version.ToString();
          } else if (detail.Equals("osversion")) {
            result = Environment.OSVersion.Version.ToString();
          } else if (detail.Equals("osname")) {
            result = System.Environment.OSVersion.Platform.ToString();
          } else if (detail.Equals("username")) {
            result = System.Environment.UserName;
          } else if (detail.Equals("majorversion")) {
            result = Environment.Version.Major.ToString();
          } else {
            result = ".net";
          }
        }
      } else {
        result = ".net";
      }
      return result;
    }
  }
}
