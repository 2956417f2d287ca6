/*
 * Script that obtains a SharePoint Online cookie. rj creates a Gq with this object as its Gr
 * callback and passes it the user, password and url inputs. It sets the SPOnlineAuth and
 * LogSPOnline options through dC, then outputs the dC result for SPOnlineSecurityCookies as
 * cookie, together with an expires value one day ahead in minutes since the Unix epoch.
 * ConnectionSettings.RequestOnlineCookie runs this script, and GetCachedCookie tests the expires
 * value.
 */
using System;
using rsbdto150P;

namespace dto150P
{
  internal class SharePointOnlineCookieScript: BG, Gr
   {
     /// <summary>
     /// Kept so that the B callback can pass this script to wwy.W.
     /// </summary>
     private yxw output;

   public string HX()
     {
       string a = "<rsb:info desc='Get SharePoint Online Cookie.'><input name=url            desc='The URL to use for connecting to the SharePoint server.' required=true/><input name=user           desc='The user to use for authenticating to the SharePoint server.' /><input name=password       desc='The password to use for authenticating to the SharePoint server.' /></rsb:info>";
       return a;
     }

   public void rj(yxw a)
     {
       this.output = a;
       string user = a.Ip("user");
       string password = a.Ip("password");
       string url = a.Ip("url");
       Gq http = new Gq((Gr)this);
       http.dv(user);
       http.R(password);
       http.dY(url);
       http.dC("SPOnlineAuth=true");
       http.dC("LogSPOnline=true");
       long expires;

       try
       {
         // Runs inside try so the logging in finally happens whether or not the cookie request
         // succeeds.
         a.Ht("cookie", http.dC("SPOnlineSecurityCookies"));
         DateTime time = DateTime.UtcNow;
         // One day ahead gives an expiry 1440 minutes past now, and GetCachedCookie reuses the
         // cookie while more than 30 of those minutes remain.
         time = time.AddDays(1d);
         long ticks = time.Ticks;
         time = new DateTime(1970, 1, 1);
         expires = (long) TimeSpan.FromTicks(ticks - time.Ticks).TotalMinutes;
         a.Ht("expires", "" + expires);
         a.fl();
       }
       finally
       {
         // Logs the request and response only with verbosity 3 or more and a logfile input, with 1
         // passed to ytj.i as the fallback. Any logging failure is swallowed so it cannot replace
         // an exception from the try block.
         try
         {
           string logFile = a.Ip("logfile");
           int verbosity = ytj.i(a.Ip("verbosity"), 1);
           if (verbosity >= 3 && !ytj.NX(logFile))
           {
             string request = http.dC("SPOnlineRequest");
             if (request != null && !ytj.NX(password))
             {
               // The password is replaced with asterisks in the logged request text.
               request = request.Replace(password, "********");
             }
             yff.x(logFile).P(3, "\r\nAuth Request:\r\n" + request);
             yff.x(logFile).P(3, "\r\nAuth Response::\r\n" + http.dC("SPOnlineResponse"));
           }
         }
         catch (System.Exception )
         {
         }
       }
     }

   public void rH(string a)
     {
     }

   public void tD(int a, string b)
     {
     }

   public void Q(int a, string b, string c, string d)
     {
     }

   /// <summary>
   /// Sets e[0] to wwy.W's result for the bytes and the previous e[0], or to false if that call
   /// throws.
   /// </summary>
   public void B(byte[] a, string b, string c, string d, bool[] e)
     {
       try
       {
         e[0] = wwy.W(this.output, a, e[0]);
       }
       catch (System.Exception )
       {
         e[0] = false;
       }
     }

   public void rr(string a)
     {
     }
   }
}
