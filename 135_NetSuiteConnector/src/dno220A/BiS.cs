/*
 * Builds and sends a SOAP logout request, putting the nsversion value into the message namespaces,
 * and hands the response to a Bif parser set up with status and status-detail paths. Nothing is
 * sent when Jn("cookiename") returns 0, and a missing account id throws the BiU error before any
 * send. A failure whose message contains SESSION_TIMED_OUT is not rethrown: that code is stored as
 * errorCode and Fx is called. Any other failure is rethrown as an fG carrying the same message.
 */
using EvdeFen.EvdeFenException.dc;
using dno468c;
using System;
using dno220A;
using EvdeFen.EvdeFenException.dc.A;
using EvdeFen.EvdeFenF.dc;
using EvdeFen.EvdeFenSystem;


namespace dno220A {
 internal class BiS : dno212c.BRN, dno212c.Wl {
   public string gS() {
     string empty = "";
     return empty;
   }
   public void Yq(UJv settings)
   {
     Y = settings;
     string logoutBody;
     UGl<string> statusPaths, detailPaths;
     dno4A2.Bif parser;
     string message;
     bool proceed = !(settings.Jn("cookiename") == 0);
     if (proceed)
     {
       this.K();
       A.G("logout");
       A.P(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", settings.Jt("nsversion")));
       A.E("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", settings.Jt("nsversion")));
       proceed = !dno6C.ap.uW(settings.Jt("accountid"));
       if (!proceed)
       {
         throw BiU.A("Logout", "An account must be specified in order to login to NetSuite.", new object[0]);
       }
       logoutBody = "    <logout/>";
       A.i(logoutBody);
       A.M(d());
       try
       {
         string response = A.b();
         statusPaths = new UGl<string>();
         statusPaths.Add("/envelope/body/logoutresponse/sessionresponse/status");
         detailPaths = new UGl<string>();
         detailPaths.Add("/envelope/body/logoutresponse/sessionresponse/status/statusdetail");
         parser = new dno4A2.Bif(settings);
         parser.W(detailPaths);
         // Status and detail values are read relative to this sessionresponse prefix of the logout
         // response.
         parser.T("/envelope/body/logoutresponse/sessionresponse/");
         parser.E(response, statusPaths, (UEM<string, string>)null, true);
       }
       catch (System.Exception error)
       {
         message = dno6C.ap.bd(error);
         // Only the timeout text is tolerated; every other message ends up in the fG thrown below.
         proceed = !message.Contains("SESSION_TIMED_OUT");
         if (!proceed)
         {
           settings.ne("errorCode", "SESSION_TIMED_OUT");
           settings.Fx();
         }
         else
         {
           throw new EvdeFen.EvdeFenException.dc.fG(message);
         }
       }
     }
   }
 }
}
