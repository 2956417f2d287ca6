/*
 * Fills a command's settings node from the language service's connection node: the URL built for
 * the workbook, the credentials, folder and file, and the connection id that MDE uses as its
 * metadata cache key. The id lives in a static field shared by every command in the process, and
 * how it is renewed depends on the mode. With a test file the id is kept, on-premise editions get
 * a new id on each call, and online editions get a new id only on a fresh sign-in. For online
 * editions, r reuses a cookie that g stored on the connection node until the cookie nears expiry,
 * and otherwise g signs in again through Moz.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;

namespace dto150U
{
    internal class MDn
    {
        /// <summary>
        /// Static and written by r, so every command in the process sees the latest id.
        /// </summary>
        private static String connectionId = null;

#region Public Methods
        public static void r(Mfw context, MIP settings)
        {
            MQQ clb = ((MQQ)(context.oh("language.service")));
            MIP connection = clb.GY("_connection");
            MUP.fZ(settings, connection);
            string url = connection.GetAttr("url");
            // Any '+' in the MUP.An result is replaced with "%20" before the value goes into the
            // URL or the settings.
            string library = MUP.An(connection.GetAttr("Library")).Replace("+", "%20");
            string folder = MUP.An(connection.GetAttr("Folder")).Replace("+", "%20");
            string file = MUP.An(connection.GetAttr("File")).Replace("+", "%20");
            string httpTestFile = connection.GetAttr("httptestfile");
            string recordToFile = connection.GetAttr("recordtofile");
            settings.SetAttr("url", BuildUrl(url, library, folder, file));
            settings.SetAttr("user", connection.GetAttr("user"));
            settings.SetAttr("password", connection.GetAttr("password"));
            if (!MUP.Ak(connection.GetAttr("kerberostoken")))
            {
                settings.SetAttr("kerberostoken", connection.GetAttr("kerberostoken"));
            }
            if (!MUP.Ak(folder))
            {
                settings.SetAttr("folder", folder);
            }
            // File is checked only after url, user, password and folder are already on settings; a
            // missing file still ends the call with an error.
            if (MUP.Ak(file))
            {
                throw nEQ.p("Connection", "The File connection property is required");
            }
            settings.SetAttr("file", file);
            settings.SetAttr("usemanagedsecurityapi", connection.GetAttr("UseManagedSecurityAPI"));
            if (!MUP.Ak(recordToFile))
            {
                settings.SetAttr("recordtofile", recordToFile);
            }
            // With an HTTP test file, an id is created once and reused by every later call, so
            // metadata stored under it stays reachable. Edition and authentication scheme are not
            // checked in this branch.
            if (!MUP.Ak(httpTestFile))
            {
                settings.SetAttr("__httptestfile", httpTestFile);
                if (MUP.Ak(connectionId))
                {
                    connectionId = NewConnectionId();
                }
                settings.SetAttr("connectionid", connectionId);
            }
            else
            {
                if (MUP.Ak(connection.GetAttr("sharepointedition")) == false)
                {
                    string edition = connection.GetAttr("sharepointedition").ToLower();
                    edition = edition.Replace(" ", "");
                    // Case and spaces are ignored, so "SharePoint On Premise" becomes
                    // "sharepointonpremise".
                    if ((edition.Equals("sharepointonpremise") || edition.Equals("onpremise")))
                    {
                        string sAuthScheme = MUP.Z(connection.GetAttr("authscheme"), "").ToUpper();
                        // KERBEROSDELEGATION maps to PROPRIETARY; any other scheme, including
                        // none, becomes NTLM.
                        if (sAuthScheme.Equals("KERBEROSDELEGATION"))
                        {
                            settings.SetAttr("authscheme", "PROPRIETARY");
                        }
                        else
                        {
                            settings.SetAttr("authscheme", "NTLM");
                        }
                        // A new id on each on-premise call means J never finds a map stored by an
                        // earlier call.
                        connectionId = NewConnectionId();
                    }
                    else
                    {
                        if ((edition.Equals("sharepointonline") || edition.Equals("online")))
                        {
                            // A fresh sign-in happens only when there is no cached cookie. A
                            // cached cookie keeps the existing id, or gets a new one if none is
                            // set yet in this process.
                            string cookie = GetCachedCookie(context);
                            if (MUP.Ak(cookie))
                            {
                                try
                                {
                                    cookie = g(context);
                                    connectionId = NewConnectionId();
                                }
                                catch (Exception exp)
                                {
                                    throw nEQ.p("Connection", "The request to SharePoint Online could not be authenticated. {0}", MHQ.O(exp));
                                }
                            }
                            else if (MUP.Ak(connectionId))
                            {
                                connectionId = NewConnectionId();
                            }
                            if (MUP.Ak(cookie))
                            {
                                throw nEQ.p("Connection", "The authentication cookie could not be retrieved from SharePoint Online.");
                            }
                            if (MUP.Ak(connectionId))
                            {
                                throw nEQ.p("Connection", "The connection Id does not exist.");
                            }
                            settings.SetAttr("cookies", cookie);
                        }
                    }
                }
                // For an edition that is neither on-premise nor online, or when no edition is set,
                // the id is whatever the static field already holds, possibly null.
                settings.SetAttr("connectionid", connectionId);
            }
        }
#endregion

#region Protected Methods
        /// <summary>
        /// Signs in with the connection's user and password by running Moz. It then stores the
        /// returned cookie and expiry on the connection node under the _persist_ names that
        /// GetCachedCookie reads. It returns null when Moz yields no rows, and r then fails with
        /// the cookie error.
        /// </summary>
        protected internal static String g(Mfw context)
        {
            MQQ clb = ((MQQ)(context.oh("language.service")));
            MIP connection = clb.GY("_connection");
            if ((MUP.Ak(connection.GetAttr("user")) == true) || (MUP.Ak(connection.GetAttr("password")) == true))
            {
                throw nEQ.p("Connection", "You must either set an auth cookie or specify a username and password to connect to SharePoint Online.");
            }
            MIP request = context.GC();
            request.SetAttr("url", connection.GetAttr("url"));
            request.SetAttr("user", connection.GetAttr("user"));
            request.SetAttr("password", connection.GetAttr("password"));
            MIP[] results = context.EE(new Moz(), request);
            if ((results != null && results.Length > 0))
            {
                MIP result = results[0];
                string cookie = result.GetAttr("cookie");
                connection.SetAttr("_persist_authcookie", cookie);
                connection.SetAttr("_persist_expires", result.GetAttr("expires"));
                return cookie;
            }
            else
            {
                return null;
            }
        }
#endregion

#region Private Methods
        /// <summary>
        /// Returns the stored cookie only when more than 30 minutes remain before expiry. Both
        /// values are minutes since the Unix epoch, and Moz sets the expiry one day ahead. So a
        /// cookie issued at minute 1000 with expiry 2440 is reused up to minute 2409 and replaced
        /// from minute 2410.
        /// </summary>
        static String GetCachedCookie(Mfw context) {
            MQQ clb = ((MQQ)(context.oh("language.service")));
            MIP connection = clb.GY("_connection");
            if (MUP.Ak(connection.GetAttr("_persist_expires")) == false) {
                // long.Parse throws if _persist_expires holds anything other than an integer.
                long expires = long.Parse(connection.GetAttr("_persist_expires"));
                long currentTimestamp = ((long)(System.TimeSpan.FromTicks((System.DateTime.UtcNow.Ticks - new System.DateTime(1970, 1, 1).Ticks)).TotalMinutes));
                if ((expires - currentTimestamp) > 30) {
                    return connection.GetAttr("_persist_authcookie");
                }
            }
            return null;
        }

        /// <summary>
        /// Builds url/_vti_bin/ExcelRest.aspx/library/[folder/]file/OData, with library defaulting
        /// to "Shared%20Documents". The outer branches differ only in whether a '/' is added after
        /// url, so "base" and "base/" give the same result. For file "Book.xlsx" and no folder, the
        /// result is "base/_vti_bin/ExcelRest.aspx/Shared%20Documents/Book.xlsx/OData".
        /// </summary>
        static String BuildUrl(String url, String library, String folder, String file) {
            MwH clb = new MwH();
            if (MUP.Ak(library)) {
                library = "Shared%20Documents";
            }
            if (!url.EndsWith("/")) {
                if (!MUP.Ak(folder)) {
                    clb.Co(url);
                    clb.Co("/_vti_bin/ExcelRest.aspx/");
                    clb.Co(library);
                    clb.Co("/");
                    clb.Co(folder);
                    clb.Co("/");
                    clb.Co(file);
                    clb.Co("/OData");
                }
                else {
                    clb.Co(url);
                    clb.Co("/_vti_bin/ExcelRest.aspx/");
                    clb.Co(library);
                    clb.Co("/");
                    clb.Co(file);
                    clb.Co("/OData");
                }
            }
            else {
                if (!MUP.Ak(folder)) {
                    clb.Co(url);
                    clb.Co("_vti_bin/ExcelRest.aspx/");
                    clb.Co(library);
                    clb.Co("/");
                    clb.Co(folder);
                    clb.Co("/");
                    clb.Co(file);
                    clb.Co("/OData");
                }
                else {
                    clb.Co(url);
                    clb.Co("_vti_bin/ExcelRest.aspx/");
                    clb.Co(library);
                    clb.Co("/");
                    clb.Co(file);
                    clb.Co("/OData");
                }
            }
            return clb.ToString();
        }

        /// <summary>
        /// A random GUID string, so each renewal yields an id that no earlier metadata map is
        /// stored under.
        /// </summary>
        static String NewConnectionId() {
            string id = System.Guid.NewGuid().ToString();
            return id;
        }
#endregion
    }
}
