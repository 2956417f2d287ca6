/*
 * Turns the user's connection properties, read from the language service's _connection node, into
 * the attribute set used by the metadata readers. BuildConnection validates the URL and the .xlsx
 * file, URL-encodes the library, folder and file names, and chooses the response format and REST
 * mode. It builds the endpoint with GenerateUrl and copies credentials and optional switches
 * across. In the ADFS branch it reuses a cookie from GetPersistedCookieString while one is still
 * valid, or else asks RequestAuthCookie for one. RequestAuthCookie stores the new cookie and its
 * expiry back into the same _connection node so later connections can reuse it.
 */
using System.Windows.Forms;
namespace DataProviderCore {
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Data;
    
    internal  class ConnectionConfigurator {
        
        /// <summary>
        /// Writes into attribs in place. It throws MetadataException when url is empty or File is
        /// not an .xlsx name, and both checks run before url is written.
        /// </summary>
        public static void BuildConnection(ConnectionSettings task, IStreamSource conn, XmlNodeBuilder attribs)  {
            LanguageService mylang = ((LanguageService)(task.GetService("language.service")));
            XmlNodeBuilder myconnprops = mylang.GetConnectionProperties("_connection");
            DbTypeConverter.ApplyConnection(attribs, conn);
            
            // setup connection
            string baseurl = myconnprops.Get("url");
            if (StringUtil.IsNullOrEmpty(baseurl)) {
                throw new MetadataException("ExcelServices", "URL is null or empty.");
            }
            string library = myconnprops.Get("Library");
            if (!StringUtil.IsNullOrEmpty(library)) {
                // Replacing + with %20 gives the path form of a space. If UrlEncode renders "My
                // Docs" as My+Docs, the result is My%20Docs.
                library = StringUtil.UrlEncode(library).Replace("+", "%20");
            }
            string folder = myconnprops.Get("Folder");
            if (!StringUtil.IsNullOrEmpty(folder)) {
                // Each non-empty segment is encoded on its own so the slashes survive, and empty
                // segments from leading, trailing or doubled slashes are dropped. For example,
                // "/Reports//Q1 Data/" becomes Reports/Q1%20Data.
                if (folder.Contains("/")) {
                    PathCursor b = new PathCursor();
                    int amade = 0;
                    foreach(string f in StringUtil.Split(folder, "/")) {
                        if (!StringUtil.IsNullOrEmpty(f)) {
                            // amade counts the segments written so far, so a separator goes only
                            // between two segments.
                            if (amade > 0) {
                                b.Append("/");
                            }
                            b.Append(StringUtil.UrlEncode(f).Replace("+", "%20"));
                            amade++;
                        }
                    }
                    folder = b.ToString();
                }else {
                    folder = StringUtil.UrlEncode(folder).Replace("+", "%20");
                }
                // A folder made only of slashes ends up empty here. It is then not stored, and
                // GenerateUrl treats it as absent.
                if (!StringUtil.IsNullOrEmpty(folder)) {
                    attribs.PutRaw("folder", folder);
                }
            }
            string file = myconnprops.Get("File");
            if (StringUtil.IsNullOrEmpty(file) || !StringUtil.EndsWith(file, ".xlsx", true)) {
                throw new MetadataException("ExcelServices", "You must specify an Excel file: Set the FILE property to an .xlsx file.");
            }
            file = StringUtil.UrlEncode(file).Replace("+", "%20");
            attribs.PutRaw("file", file);
            if (!StringUtil.IsNullOrEmpty(myconnprops.Get("Header"))) {
                attribs.PutRaw("header", myconnprops.Get("Header"));
            }
            if (!StringUtil.IsNullOrEmpty(myconnprops.Get("defineTables"))) {
                attribs.PutRaw("defineTables", myconnprops.Get("defineTables"));
            }
            // The default is json format with REST mode taken from the property. A version
            // starting with "SharePoint 2010" forces REST mode on and atom format, whatever
            // useRESTAPI says.
            string format = "json";
            string v = myconnprops.Get("useRESTAPI");
            string version = myconnprops.Get("SharePointVersion");
            if(!StringUtil.IsNullOrEmpty(version) && StringSlicer.StartsWith(version, "SharePoint 2010")) {
                v = "true";
                format = "atom";
                attribs.PutRaw("sharepointVersion", version);
            }
            attribs.PutRaw("format", format);
            // An empty value becomes true, so useRESTAPI is always present in attribs after this
            // call.
            attribs.PutRaw("useRESTAPI", StringUtil.DefaultIfEmpty(v, "true"));
            if (!StringUtil.IsNullOrEmpty(myconnprops.Get("typeDetectionScheme"))) {
                attribs.PutRaw("typeDetectionScheme", myconnprops.Get("typeDetectionScheme"));
            }
            // The row scan depth is 50 when the property is unset.
            attribs.PutRaw("RowScanDepth", StringUtil.DefaultIfEmpty(myconnprops.Get("RowScanDepth"), "50"));
            // GenerateUrl gets the raw v, not the defaulted value, and applies its own true
            // default through ToBool. For an empty v both give REST mode.
            attribs.PutRaw("url", GenerateUrl(baseurl, library, folder, file, v));
            if (!StringUtil.IsNullOrEmpty(myconnprops.Get("user"))) {
                attribs.PutRaw("user", myconnprops.Get("user"));
            }
            if (!StringUtil.IsNullOrEmpty(myconnprops.Get("password"))) {
                attribs.PutRaw("password", myconnprops.Get("password"));
            }
            // usesso is always written, as true or false from IsADFSEdition.
            attribs.PutRaw("usesso", StringUtil.FromBool(IsADFSEdition(myconnprops)));
            if (!StringUtil.IsNullOrEmpty(myconnprops.Get("stsurl"))) {
                attribs.PutRaw("stsurl", myconnprops.Get("stsurl"));
            }
            if (!StringUtil.IsNullOrEmpty(myconnprops.Get("SSODomain"))) {
                attribs.PutRaw("SSODomain", myconnprops.Get("SSODomain"));
            }
            if (!StringUtil.IsNullOrEmpty(myconnprops.Get("kerberostoken"))) {
                attribs.PutRaw("kerberostoken", myconnprops.Get("kerberostoken"));
            }            
            if (!StringUtil.IsNullOrEmpty(myconnprops.Get("UseManagedSecurityAPI"))) {
                attribs.PutRaw("usemanagedsecurityapi", myconnprops.Get("UseManagedSecurityAPI"));
            }
            if (!StringUtil.IsNullOrEmpty(myconnprops.Get("recordtofile"))) {
                attribs.PutRaw("recordtofile", myconnprops.Get("recordtofile"));
            }
            
            if (!StringUtil.IsNullOrEmpty(myconnprops.Get(""))) {
                attribs.PutRaw("__httptestfile", myconnprops.Get(""));
            }else {
                attribs.PutRaw("edition", "sharepointonpremise");
                string authscheme = StringUtil.DefaultIfEmpty(myconnprops.Get(""), "").ToUpper();
                if (authscheme.Equals("KERBEROSDELEGATION")) {
                    attribs.PutRaw("authscheme", "PROPRIETARY");
                }else {
                    attribs.PutRaw("authscheme", "NTLM");
                }
                // Only this branch deals with cookies. A persisted cookie is preferred, and a new
                // one is requested only when none is valid.
                if (authscheme.Equals("ADFS")) {
                    string cookies = GetPersistedCookieString(task);
                    if(StringUtil.IsNullOrEmpty(cookies))
                    { 
                        try {
                            // The SSO settings go into attribs before the request, because
                            // RequestAuthCookie hands attribs to the authenticator.
                            attribs.PutRaw("SSOLoginUrl", myconnprops.Get("SSOLoginUrl"));
                            attribs.PutRaw("SSOProperties", myconnprops.Get("SSOProperties"));
                            cookies = RequestAuthCookie(task, attribs);
                        } catch (Exception e) {
                            // Any failure during the cookie request is wrapped, with the original
                            // exception kept as the inner exception.
                            throw new MetadataException("Connection", ErrorFactory.Format("The request to SharePoint Online could not be authenticated. {0}", new object[] { ErrorFormatter.GetMessage(e) }), e);
                        }
                        
                    }
                    // This is reached both when the request returned no row and when it returned
                    // an empty cookie. Either way the connection cannot continue.
                    if (StringUtil.IsNullOrEmpty(cookies)) {
                        throw ErrorFactory.Create("Connection", "The authentication cookie could not be retrieved from SharePoint Online.", new object[0]);
                    }
                    attribs.PutRaw("cookies", cookies);
                }
            }
            
            if (!StringUtil.IsNullOrEmpty(myconnprops.Get("_userconnection"))) {
                attribs.PutRaw("connectionid", myconnprops.Get("_userconnection"));
            }
            
            if (!StringUtil.IsNullOrEmpty(myconnprops.Get("IgnoreCalcError"))) {
                attribs.PutRaw("IgnoreCalcError",  myconnprops.Get("IgnoreCalcError"));
            }
            
            if (!StringUtil.IsNullOrEmpty(myconnprops.Get("PreferredDateFormats"))) {
                // The value is split on semicolons and trimmed. Each format becomes its own
                // indexed entry, in the order the user gave.
                string[] dates = StringUtil.SplitTrim(myconnprops.Get("PreferredDateFormats"), true, ";");
                
                for(int i=0; i<dates.Length; i++) {
                    attribs.Add("PreferredDateFormats", dates[i], i);
                }
            }
            
            if (!StringUtil.IsNullOrEmpty(myconnprops.Get("ShowEmptyRows"))) {
                attribs.PutRaw("ShowEmptyRows",  myconnprops.Get("ShowEmptyRows"));
            }
        }
        
        /// <summary>
        /// Runs SharePointAuthenticator2 through RunCollect and uses only the first returned row.
        /// Its cookie and expires values are saved to the _connection node under the _persist_ keys
        /// that GetPersistedCookieString reads. Returns null when no row comes back.
        /// </summary>
        protected internal static string RequestAuthCookie(ConnectionSettings task, XmlNodeBuilder connprops) {
            LanguageService mylang = ((LanguageService)(task.GetService("language.service")));
            XmlNodeBuilder myconnprops = mylang.GetConnectionProperties("_connection");
            
            // The authenticator gets the endpoint URL, which BuildConnection wrote earlier, as
            // siteurl.
            connprops.PutRaw("siteurl", connprops.Get("url"));
            XmlNodeBuilder[] vals = task.RunCollect((IBatchVisitor)new SharePointAuthenticator2(), connprops);
            if (vals != null && vals.Length > 0) {
                XmlNodeBuilder p = vals[0];
                string c = p.Get("cookie");
                myconnprops.PutRaw("_persist_authcookie", c);
                myconnprops.PutRaw("_persist_expires", p.Get("expires"));
                return c;
            }
            return null;
        }
        
        /// <summary>
        /// Returns the stored cookie only while more than 30 minutes remain before its expiry,
        /// which is kept in minutes since the Unix epoch. For example, a stored 1000 at minute 960
        /// leaves 40, so the cookie is reused; at minute 975 it leaves 25, so null is returned.
        /// </summary>
        private static string GetPersistedCookieString(ConnectionSettings task) {
            LanguageService mylang = ((LanguageService)(task.GetService("language.service")));
            XmlNodeBuilder myconnprops = mylang.GetConnectionProperties("_connection");
            
            if (!StringUtil.IsNullOrEmpty(myconnprops.Get("_persist_expires"))) {
                // Int64.Parse throws FormatException if the stored expiry is not numeric.
                long eta = Int64.Parse(myconnprops.Get("_persist_expires"));
                long mins = (Int64)(new TimeSpan(DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1).Ticks).TotalMinutes);
                if ((eta - mins) > 30) {
                    return myconnprops.Get("_persist_authcookie");
                }
            }
            return null;
        }
        
        /// <summary>
        /// Builds siteurl + _vti_bin/ExcelRest.aspx/ + library + optional /folder + /file, adding a
        /// slash after siteurl only when it lacks one. The library defaults to Shared%20Documents.
        /// For site S, no folder and file B.xlsx the result is
        /// S/_vti_bin/ExcelRest.aspx/Shared%20Documents/B.xlsx, with /OData appended when REST mode
        /// is off.
        /// </summary>
        private static string GenerateUrl(string siteurl, string library, string folder, string file, string useRestApi) {
            PathCursor b = new PathCursor();
            bool rest = StringUtil.ToBool(useRestApi, true);
            
            if (StringUtil.IsNullOrEmpty(library)) {
                library = "Shared%20Documents";
            }
            
            if (!siteurl.EndsWith("/") ) {
                if (!StringUtil.IsNullOrEmpty(folder)) {
                    b.Append(siteurl);
                    b.Append("/_vti_bin/ExcelRest.aspx/");
                    b.Append(library);
                    b.Append("/");
                    b.Append(folder);
                    b.Append("/");
                    b.Append(file);
                } else {
                    b.Append(siteurl);
                    b.Append("/_vti_bin/ExcelRest.aspx/");
                    b.Append(library);
                    b.Append("/");
                    b.Append(file);
                }
            } else {
                if (!StringUtil.IsNullOrEmpty(folder)) {
                    b.Append(siteurl);
                    b.Append("_vti_bin/ExcelRest.aspx/");
                    b.Append(library);
                    b.Append("/");
                    b.Append(folder);
                    b.Append("/");
                    b.Append(file);
                } else {
                    b.Append(siteurl);
                    b.Append("_vti_bin/ExcelRest.aspx/");
                    b.Append(library);
                    b.Append("/");
                    b.Append(file);
                }
            }
            
            if (!rest) {
                b.Append("/OData");
            }
            
            return b.ToString();
        }
        
        /// <summary>
        /// True when the edition value equals, ignoring case, one of four SSO provider names, or
        /// when the usesso property is already true.
        /// </summary>
        private static bool IsADFSEdition(XmlNodeBuilder attribs) {
            string edition = attribs.Get("");
            return StringUtil.EqualsIgnoreCase(edition, "ADFS") || StringUtil.EqualsIgnoreCase(edition, "OneLogin") || StringUtil.EqualsIgnoreCase(edition, "OKTA") || StringUtil.EqualsIgnoreCase(edition, "PingFederate") || StringUtil.ToBool(attribs.Get("usesso"), false);
        }
    }
}
