/*
 * Obtains an authentication cookie by configuring a RequestBuilder with the user, password and URL
 * from the settings and turning on the online-auth options. Optional SSO, domain, STS and
 * recording settings are added, and then the SPOnlineSecurityCookies configuration value is read.
 * The cookie and an expiry one day ahead, in minutes since the Unix epoch, are written to the
 * settings and published with PutAll as one result row. Request and response traces are logged
 * afterwards, even when the request throws.
 */
using System.Windows.Forms;
namespace DataProviderCore {
    using System;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Linq;
    using System.Linq.Expressions;
    
    internal  class SharePointAuthenticator : IBatchVisitor, IAuthenticator {
        private ConnectionSettings settings;
        
        public string GetTitle() {
            string MyResponse = "";
            return MyResponse;
        }
        
        public void Execute(ConnectionSettings attribs) {
            this.settings = attribs;
            
            TraceWriter l = DbTypeConverter.GetTraceWriter(settings);
            string user = attribs.Get("user");
            string password = attribs.Get("password");
            string url = attribs.Get("url");
            string edition = StringUtil.DefaultIfEmpty(attribs.Get(""), "").ToLower();
            string logfile = attribs.Get("logfile");
            int verbosity = StringUtil.ToInt(attribs.Get("verbosity"), 1);
            
            RequestBuilder httprequest = new RequestBuilder((object)this);
            httprequest.SetUsername(user);
            httprequest.SetPassword(password);
            httprequest.SetUrl(url);
            httprequest.Config("SPOnlineAuth=true");
            httprequest.Config("LogSPOnline=true");
            
            bool usesso = StringUtil.ToBool(attribs.Get("usesso"), false);
            // SSO mode follows redirects. It sets ADFS auth scheme 5 for the negotiate or kerberos
            // editions and 4 for any other edition.
            if (usesso) {
                httprequest.Config("SPOnlineSSO=true");
                httprequest.Config("FollowRedirects=1");
                if(edition.Equals("negotiate") || edition.Equals("kerberos")) {
                    httprequest.Config("SPOnlineADFSAuthScheme=5");
                }else {
                    httprequest.Config("SPOnlineADFSAuthScheme=4");
                }
            }
            // Each optional setting is passed on only when it is non-empty.
            if(!StringUtil.IsNullOrEmpty(attribs.Get("SSODomain"))) {
                httprequest.Config("SSODomain=" + attribs.Get("SSODomain"));
            }
            if(!StringUtil.IsNullOrEmpty(attribs.Get("STSURL"))) {
                httprequest.Config("SPOnlineSTS=" + attribs.Get("STSURL"));
            }
            if(!StringUtil.IsNullOrEmpty(attribs.Get("recordtofile"))) {
                httprequest.Config("RecordToFile=" + attribs.Get("recordtofile"));
            }
            try {
                if(l != null) {
                    l.Log(3, TraceFactory.Auth, "Auth Request Submitted.", new object[0]);
                }
                // The log messages on either side show that this read performs the round trip. If
                // it throws, no cookie or expiry is written and nothing is published.
                attribs.PutRaw("cookie", httprequest.Config("SPOnlineSecurityCookies"));
                if(l != null) {
                    l.Log(3, TraceFactory.Auth, "Auth Request Received.", new object[0]);
                }
                
                // The expiry is always one day after now, not a value from the response. It is
                // stored in the same minutes-since-epoch unit that GetPersistedCookieString
                // compares with the current time.
                Int64 eta = DateTime.UtcNow
                            .AddDays(1)
                            .Ticks;
                
                Int64 mins = (Int64)(new TimeSpan(eta - new DateTime(1970, 1, 1).Ticks).TotalMinutes);
                attribs.PutRaw("expires", "" + mins);
                attribs.PutAll();
            } finally {
                // Errors while logging the traces are swallowed, so they never replace an
                // exception from the request.
                try {
                    if(l != null) {
                        l.Log(3, TraceFactory.Auth, String.Format("\r\nAuth Request:\r\n{0}", httprequest.Config("SPOnlineRequest")), new object[0]);
                        l.Log(3, TraceFactory.Auth, String.Format("\r\nAuth Response::\r\n{0}", httprequest.Config("SPOnlineResponse")), new object[0]);
                    }
                } catch (Exception ) {
                    ;
                }
            }
        }
        
        /// <summary>
        /// These logging callbacks ignore their arguments.
        /// </summary>
        public void LogMessage(string message) {
        }
        
        public void LogEvent(int code, string message) {
        }
        
        public void LogRecord(int code, string source, string message, string detail) {
        }
    }
}
