using EvdeFen.Core;
using System;
using System.Management;

#if  UNIX 
    using Microsoft.IdentityModel.Clients.ActiveDirectory;
#else
    using EvdeFen.Core.Net;
#endif

namespace owo240q {
/// <summary>
/// Authentication class for handling browser-based single sign-on.
/// </summary>
internal class Rzm : RLh, Ye, eBu {
    
    public string FW() {
      string loginToken = null;

      return loginToken;
    }

    public void rA(RGc str) {
      elg.en();
    }

  
    public void FA(RRk iop) {
        w(iop);
        RzR awnLP = new RzR(); // This function is for browserbased Authentication

        bool savedSetting = JQ.AO(awnLP.R("UsePlatformSecurityAPI"), true); 

        if (awnLP.P() == false) { // if the listener is not running, try without the platform APIs
          awnLP.R("UsePlatformSecurityAPI=false");
          awnLP.R();
        }

        n.ts("port", awnLP.c() + ""); // set the authlistener port number into connection variables...

        RGc[] urls = iop.tW(new Rza(), n); // Generate the output parameters for that authentication type 

        string ssoURLString = null;
        string proofKey = null;
        if (urls != null && urls.Length > 0)   {
          ssoURLString = urls[0].xQ("ssourl");
          proofKey = urls[0].xQ("proofkey"); 
        } else {
          throw new fL("CoreException", "Unable to get the Browser-based SSO Authorization URLs.");
        } // End of else

        Ja url = null;
        try {
          url = new Ja(ssoURLString);
        } catch (Exception) {
          throw new fL("CoreException", JQ.Wg("Invalid URL. URL: {0}", ssoURLString));
        }

        if (url == null || !(JQ.IM(url.K(), "http") || JQ.IM(url.K(), "https"))) {
          throw new fL("CoreException", JQ.Wg("Invalid URL. URL: {0}", ssoURLString));
        }

        ssoURLString = url.Y();
        
        String BShell = GetOpenCommand();
        
        if (!JQ.Wx(BShell)) {
          OpenBrowser(BShell, ssoURLString);
        }
        string responseToken = null;
        try { 
          if (awnLP.P()) {
            // Allow for User-time to input their credentials...
            DateTime lsa_time = JQ.WU(JQ.h(), 120);
            Boolean rT = false;
            while (awnLP.v() && rT == false) {
              awnLP.S();
              rT = JQ.Ws(JQ.h(), lsa_time) == 1 ;
            }
            awnLP.D();
            responseToken = awnLP.X();
            if (rT) {
             throw new fL("CoreException", "Authentication Timeout. Please try again.");
            }
          } else {
              throw new fL("CoreException", "Authentication Listener Failed.");
          }
      } finally {
        if (awnLP.P()) {
          awnLP.D();
        }
        awnLP.R("UsePlatformSecurityAPI=" + savedSetting);
      }
      if (JQ.Wx(responseToken) || JQ.Wx(proofKey)) {
        fL e = awnLP.i();
        if (e != null)
          throw new fL("CoreException", JQ.Pl(e), e);
        else
          throw new fL("CoreException", "Failed to login.");
      }
      
      n.ts("proofkey", proofKey);
      n.ts("externaltoken", responseToken);
      elg.Ws(new RzW(), n, this);
    } // End of FA(RRk iop)

      // Returns the command that opens a web browser on the current platform.
      private static String GetOpenCommand() {
        string os = "win";
        os = System.Environment.OSVersion.Platform.ToString().ToLower();

      // Windows
      if (os.IndexOf("win")>=0) {
        return "cmd.exe /C start";
      }
      // Must be OSX
      if (os.IndexOf("mac")>=0) {
        return "open";
      }
      return "xdg-open";
      
      } // End of GetOpenCommand()

      // Opens a Web Browser to a URL
      private static void OpenBrowser(String str, String url) {
        string os = "win";
        os = System.Environment.OSVersion.Platform.ToString().ToLower();
        try {
          // Escape the shell metacharacters on Windows.
          if (os.IndexOf("win") >= 0) {
            url = url.Replace("\r", "%0D").Replace("\n", "%0A");
            url = url.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>")
                .Replace("(", "^(").Replace(")", "^)").Replace("\"", "^\"").Replace("%", "^%").Replace("!", "^!");
          } // End of if
          str = str + " " + url;
          url = str.Substring(str.IndexOf(' '));
          str = str.Substring(0, str.IndexOf(' '));
          System.Diagnostics.Process.Start(str, url);
        } catch (Exception e) {
          throw new fL("", e.Message + " - " + str, e);
        }
      } // End of OpenBrowser()

  } // End of class Rzm
}
