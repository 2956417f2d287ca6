/*
 * Logs in to NetSuite: it calls s for user, password and webservicesurl, creates a BiX, and sends
 * a SOAP login request whose passport carries email, password, account and an optional role, each
 * value passed through Vg. A failure whose message names WS_CONCUR_SESSION_DISALLWD or
 * WS_REQUEST_BLOCKED is tolerated only when LogoutUnknownSessions is set; then errorCode is
 * recorded instead of throwing. If A.V() contains text/html, an fG is thrown. Cookie pairs taken
 * from the response headers are stored as "cookies", and Fx is called last.
 */
using System;
using dno4B8;
using dno212c;
using EvdeFen.EvdeFenException.dc;
using EvdeFen.EvdeFenException.dc.A;
using dno220A;
using EvdeFen.EvdeFenF.dc;
using EvdeFen.EvdeFenSystem;


namespace dno220A {
 internal class BoZ : dno212c.BRN, dno212c.Wl {
    public string gS() {
     string empty = "";
     return empty;
    }
   public void Yq(UJv settings)
   {
     Y = settings;
     this.s("user");
     this.s("password");
     this.s("webservicesurl");
 
     A = new BiX(settings);
     A.G();
 
     A.G("login");
     A.P(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", settings.Jt("nsversion")));
     A.E("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", settings.Jt("nsversion")));
     A.E("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", settings.Jt("nsversion")));
 
     bool proceed = !dno6C.ap.uW(settings.Jt("accountid"));
     if (!proceed) {
        throw BiU.A("Login", "An account must be specified in order to login to NetSuite.", new object[0]);
     }
 
     A.o(M());
     const string loginTemplate = "    <login>\r\n      <platformMsgs:passport>\r\n        <platformCore:email>{0}</platformCore:email>\r\n        <platformCore:password>{1}</platformCore:password>\r\n        <platformCore:account>{2}</platformCore:account>\r\n        {3}      </platformMsgs:passport>\r\n    </login>\r\n";
     // With a roleid, the {3} slot in the template gets a role element carrying that id after Vg;
     // without one the slot is empty and the passport has only email, password and account.
     string roleElement = dno6C.ap.uW(settings.Jt("roleid")) ? "" : "<platformCore:role internalId=\"" + dno6C.ap.Vg(settings.Jt("roleid")) + "\"  />\r\n";
     A.i(string.Format(loginTemplate, dno6C.ap.Vg(settings.Jt("user")), dno6C.ap.Vg(settings.Jt("password")), dno6C.ap.Vg(settings.Jt("accountid")), roleElement));
     A.M(d());
 
     bool logoutUnknownSessions = false;
     // LogoutUnknownSessions stays false when no value is given; only an explicit value reaches
     // Ic.
     proceed = dno6C.ap.uW(settings.Jt("LogoutUnknownSessions"));
     if (!proceed) {
       logoutUnknownSessions = dno6C.ap.Ic(settings.Jt("LogoutUnknownSessions"), false);
     }
 
     try
     {
       A.j(true);
       A.b();
     }
     catch (System.Exception error) {
      string message = dno6C.ap.bd(error);
      // && binds before ||, so the error is swallowed only when logoutUnknownSessions is true and
      // the message contains either code, and both codes are recorded as
      // WS_CONCUR_SESSION_DISALLWD.
      proceed = !logoutUnknownSessions || !message.Contains("WS_CONCUR_SESSION_DISALLWD") && !message.Contains("WS_REQUEST_BLOCKED");
      if (!proceed) {
        settings.ne("errorCode", "WS_CONCUR_SESSION_DISALLWD");
      }
      else
      {
        throw new EvdeFen.EvdeFenException.dc.fG(message);
      }
     }
 
     // This check also runs after a swallowed error.
     proceed = !A.V().Contains("text/html");
     if (!proceed) {
         throw new EvdeFen.EvdeFenException.dc.fG("An unexpected error has occurred. Please go back and try again.");
     }
     string cookies = "";
 
     dno4A8.UGq headers = A.N();
 
     dno4A8.UGi names = headers.T();
     while (names.Fq())     {
      string name = names.FD() as string;
 
      headers.b(name);
      // A header value is either a single string or a UGM list, and each branch keeps at most one
      // segment.
      proceed = !(headers.b(name) is string);
       if (!proceed) {
        // Only the first segment without '=' of each header value is kept, giving one
        // "name=segment; " entry per header name; attributes such as path or expiry are dropped.
        string[] parts = dno6C.ap.fX(headers.b(name) as string, true, ";");
        foreach (string part in parts) {
         proceed = !(part.IndexOf('=') == -1);
         if (!proceed) {
           cookies = cookies + name + "=" + part + "; ";
           break;
         }
        }
      }
      else {
        dno4A8.UGM values = headers.b(name) as dno4A8.UGM;
        for (int index = 0; index < values.C(); index++)
        {
          string value = values.E(index) as string;
         string[] parts = dno6C.ap.fX(value, true, ";");
         foreach (string part in parts) {
          proceed = !(part.IndexOf('=') == -1);
          if (!proceed) {
            cookies = cookies + name + "=" + part + "; ";
            // Setting index to values.C() ends the outer loop as well, so a list header
            // contributes only one segment, taken from the earliest value that has a segment
            // without '='.
            index = values.C();
            break;
          }
         }
        }
      }
     }
 
     // The result is "name=segment; " repeated once per qualifying header, with a trailing space,
     // or an empty string when no header qualified.
     settings.ne("cookies", cookies);
 
     settings.Fx();
   }
 }
}
