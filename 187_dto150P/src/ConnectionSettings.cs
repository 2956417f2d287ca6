/*
 * Apply passes settings and the stored _connection properties to ytj.vF, then hands settings.Hz
 * the values that later requests read: an ExcelRest.aspx OData url built from url, Library, Folder
 * and File, the user and password, optional extras, and a connection id. That id lives in one
 * static field shared by every caller, so it carries over between Apply calls. Whether the id is
 * renewed depends on the test-file setting and the sharepointedition value. For the online
 * edition, Apply first asks GetCachedCookie for the cookie that RequestOnlineCookie handed to
 * connection.Hz under _persist_ keys, and runs SharePointOnlineCookieScript again only when ytj.NX
 * reports that cookie.
 */
using System;
using rsbdto150P;

namespace dto150P
{
  internal class ConnectionSettings
   {
     /// <summary>
     /// Shared by all Apply calls in the process. It is replaced on every on-premise call, on every
     /// fresh online cookie fetch, and on the test-file or cached-cookie paths only when ytj.NX
     /// reports it.
     /// </summary>
     private static string connectionId = null;

   public static void Apply(yxw script, yjV settings)
     {
       yPK language = (yPK)script.Iy("language.service");
       yjV connection = language.fD("_connection");
       ytj.vF(settings, connection);
       string url = connection.cm("url");
       // Library, Folder and File pass through ytj.No and then have each '+' replaced by '%20',
       // the URL escape for a space, before they become path segments.
       string library = ytj.No(connection.cm("Library")).Replace("+", "%20");
       string folder = ytj.No(connection.cm("Folder")).Replace("+", "%20");
       string file = ytj.No(connection.cm("File")).Replace("+", "%20");
       string testFile = connection.cm("");
       string recordToFile = connection.cm("recordtofile");
       // The url entry holds the OData address from BuildServiceUrl, not the raw site url read
       // above.
       settings.Hz("url", BuildServiceUrl(url, library, folder, file));
       settings.Hz("user", connection.cm("user"));
       settings.Hz("password", connection.cm("password"));

       if (!ytj.NX(connection.cm("kerberostoken")))
       {
         settings.Hz("kerberostoken", connection.cm("kerberostoken"));
       }

       if (!ytj.NX(folder))
       {
         settings.Hz("folder", folder);
       }

       // File is the one required property; the exception built by wyP.K ends Apply here, before
       // the remaining entries are set.
       if (ytj.NX(file))
       {
         throw wyP.K("Connection", "The File connection property is required");
       }

       settings.Hz("file", file);
       settings.Hz("usemanagedsecurityapi", connection.cm("UseManagedSecurityAPI"));
       if (!ytj.NX(recordToFile))
       {
         settings.Hz("recordtofile", recordToFile);
       }

       // With a test file set, the edition handling is skipped and the static id is reused across
       // calls; a new one is created only when ytj.NX reports the current one.
       if (!ytj.NX(testFile))
       {
         settings.Hz("__httptestfile", testFile);
         if (ytj.NX(connectionId))
         {
           connectionId = NewConnectionId();
         }
         settings.Hz("connectionid", connectionId);
       }
       else
       {
         if (!ytj.NX(connection.cm("sharepointedition")))
         {
           string edition = connection.cm("sharepointedition").ToLower();
           edition = edition.Replace(" ", "");
           // The edition is lower-cased and its spaces removed, so 'SharePoint OnPremise' and 'On
           // Premise' both match this branch.
           if (edition.Equals("sharepointonpremise") || edition.Equals("onpremise"))
           {
             // The result of ytj.FF is upper-cased before the comparison, so KERBEROSDELEGATION in
             // any letter case selects PROPRIETARY, and any other value selects NTLM.
             string authScheme = ytj.FF(connection.cm(""), "").ToUpper();
             if (authScheme.Equals("KERBEROSDELEGATION"))
             {
               settings.Hz("authscheme", "PROPRIETARY");
             }
             else
             {
               settings.Hz("authscheme", "NTLM");
             }

             // On-premise connections get a new id on every Apply call, unlike the test-file and
             // online paths.
             connectionId = NewConnectionId();
           }
           else if (edition.Equals("sharepointonline") || edition.Equals("online"))
           {
             // A cookie from GetCachedCookie keeps the current id unless ytj.NX reports it. Only a
             // fresh cookie from RequestOnlineCookie forces a new id.
             string cookie = GetCachedCookie(script);
             if (ytj.NX(cookie))
             {
               try
               {
                 cookie = RequestOnlineCookie(script);
                 connectionId = NewConnectionId();
               }
               catch (Exception ex)
               {
                 // Any failure of the request, including the missing-credentials error raised by
                 // RequestOnlineCookie, is rethrown as a Connection error that carries yEI.W(ex).
                 throw wyP.K("Connection", "The request to SharePoint Online could not be authenticated. {0}", new object[] { yEI.W(ex) });
               }
             }
             else if (ytj.NX(connectionId))
             {
               connectionId = NewConnectionId();
             }

             // RequestOnlineCookie returns null when the cookie script yields no result rows; that
             // outcome becomes this error.
             if (ytj.NX(cookie))
             {
               throw wyP.K("Connection", "The authentication cookie could not be retrieved from SharePoint Online.");
             }

             if (ytj.NX(connectionId))
             {
               throw wyP.K("Connection", "The connection Id does not exist.");
             }

             settings.Hz("cookies", cookie);
           }
         }
         // Reached on every path without a test file, including when no edition matched. In that
         // case the id passed on is whatever the static field already holds.
         settings.Hz("connectionid", connectionId);
       }
     }

   /// <summary>
   /// Reads url, user and password from _connection rather than from settings and runs
   /// SharePointOnlineCookieScript with them. Only the first result row is used: its cookie and
   /// expires values go to connection.Hz under the _persist_ keys that GetCachedCookie reads.
   /// </summary>
   protected internal static string RequestOnlineCookie(yxw script)
     {
       yPK language = (yPK)script.Iy("language.service");
       yjV connection = language.fD("_connection");
       // A missing credential fails before any request is made.
       if (ytj.NX(connection.cm("user")) || ytj.NX(connection.cm("password")))
       {
         throw wyP.K("Connection", "You must either set an auth cookie or specify a username and password to connect to SharePoint Online.");
       }

       yjV input = script.fc();
       input.Hz("url", connection.cm("url"));
       input.Hz("user", connection.cm("user"));
       input.Hz("password", connection.cm("password"));
       yjV[] results = script.HH(new SharePointOnlineCookieScript(), input);
       if (results != null && results.Length > 0)
       {
         yjV result = results[0];
         string cookie = result.cm("cookie");
         connection.Hz("_persist_authcookie", cookie);
         connection.Hz("_persist_expires", result.cm("expires"));
         return cookie;
       }

       return null;
     }

   /// <summary>
   /// Returns the _persist_authcookie value only while _persist_expires, counted in minutes since
   /// the Unix epoch, is more than 30 minutes ahead of now; otherwise it returns null.
   /// </summary>
   private static string GetCachedCookie(yxw script)
     {
       yPK language = (yPK)script.Iy("language.service");
       yjV connection = language.fD("_connection");

       if (!ytj.NX(connection.cm("_persist_expires")))
       {
         // long.Parse throws on a value that is not numeric. The value is in the same minute unit
         // that SharePointOnlineCookieScript writes.
         long expires = long.Parse(connection.cm("_persist_expires"));
         long now = (long) TimeSpan.FromTicks(DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1).Ticks).TotalMinutes;
         // Example: a freshly fetched cookie has expires - now = 1440, because the script sets a
         // one-day lifetime. It is reused until the gap falls to 30, about 23.5 hours later.
         if (expires - now > 30L)
         {
           return connection.cm("_persist_authcookie");
         }
       }
       return null;
     }

   /// <summary>
   /// The pieces go to builder.cD in this order: url, the service path, library, '/', then folder
   /// and '/' only when a folder is given, then file and '/OData'.
   /// </summary>
   private static string BuildServiceUrl(string url, string library, string folder, string file)
     {
       yqV builder = new yqV();

       // The default library name is already space-escaped, like the caller's values.
       if (ytj.NX(library))
       {
         library = "Shared%20Documents";
       }

       // A url that already ends in '/' takes the service path without its leading slash, for
       // example 'site/' versus 'site'.
       string servicePath = url.EndsWith("/") ? "_vti_bin/ExcelRest.aspx/" : "/_vti_bin/ExcelRest.aspx/";

       builder.cD(url);
       builder.cD(servicePath);
       builder.cD(library);
       builder.cD("/");
       if (!ytj.NX(folder))
       {
         builder.cD(folder);
         builder.cD("/");
       }
       builder.cD(file);
       builder.cD("/OData");

       return builder.ToString();
     }

   /// <summary>
   /// Returns a new random Guid in its default hyphenated string form.
   /// </summary>
   private static string NewConnectionId()
     {
       string id = Guid.NewGuid().ToString();
       return id;
     }
   }
}
