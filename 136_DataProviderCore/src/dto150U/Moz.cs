/*
 * Command that obtains a SharePoint Online sign-in cookie. xT gives the user, password and URL to
 * an lt client with this object as its callback, reads the cookie back, and emits one row with
 * cookie and expires. MDn.g runs it through context.EE and stores both values. v decides whether a
 * server certificate is accepted.
 */
using System;
using System.IO.Compression;
using System.Net;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;

namespace dto150U
{
    internal class Moz : Sz, lr
    {
#region Fields
        Mfw context;
#endregion

#region Public Methods
        public string ED()
        {
            string result = "<rsb:info desc='Get SharePoint Online Cookie.'><input name=url            desc='The URL to use for connecting to the SharePoint server.' required=true/><input name=user           desc='The user to use for authenticating to the SharePoint server.' /><input name=password       desc='The password to use for authenticating to the SharePoint server.' /></rsb:info>";
            return result;
        }

        public void xT(Mfw context)
        {
            this.context = context;
            string user = context.oL("user");
            string pass = context.oL("password");
            string url = context.oL("url");
            lt ac = new lt(this);
            ac.AY(user);
            ac.AJ(pass);
            ac.Au(url);
            ac.AN("SPOnlineAuth=true");
            ac.AN("LogSPOnline=true");
            // expires is minutes since the Unix epoch, one day from now, which is the same unit
            // that GetCachedCookie in MDn compares against.
            long expires;
            try
            {
                context.EK("cookie", ac.AN("SPOnlineSecurityCookies"));
                System.DateTime dt = System.DateTime.UtcNow;
                dt = dt.AddDays(1);
                long currentTimestamp = dt.Ticks;
                dt = new System.DateTime(1970, 1, 1);
                long minTimestamp = dt.Ticks;
                expires = ((long)(System.TimeSpan.FromTicks((currentTimestamp - minTimestamp)).TotalMinutes));
                context.EK("expires", ("" + expires));
                context.GR();
            }
            finally
            {
                // Logging runs even when fetching the cookie failed. Any failure while logging is
                // swallowed, so it cannot replace an exception already leaving the try block.
                try
                {
                    string logfile = context.oL("logfile");
                    long verbosity = MUP.a(context.oL("verbosity"), 1);
                    if (((verbosity >= 3) && (!MUP.Ak(logfile))))
                    {
                        string request = ac.AN("SPOnlineRequest");
                        // Logging happens only at verbosity 3 or more with a log file set. The
                        // password is masked in both its raw and its XML-escaped form before the
                        // request is written.
                        if (((request != null) && (!MUP.Ak(pass))))
                        {
                            request = request.Replace(pass, "********").Replace(System.Security.SecurityElement.Escape(pass), "********");
                        }
                        MHS.N(logfile).S(3, ("\r\nAuth Request:\r\n" + request));
                        MHS.N(logfile).S(3, ("\r\nAuth Response::\r\n" + ac.AN("SPOnlineResponse")));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public void xE(string text)
        {
        }

        public void KY(Int32 code, string text)
        {
        }

        public void B(Int32 code, string text, string name, string value)
        {
        }

        /// <summary>
        /// nMM.g decides, given the current accept[0]; if it throws, the certificate is rejected.
        /// </summary>
        public void v(byte[] serverCert, string subject, string issuer, string status, bool[] accept)
        {
            try
            {
                accept[0] = nMM.g(this.context, serverCert, accept[0]);
            }
            catch (Exception)
            {
                accept[0] = false;
            }
        }

        public void xx(string text)
        {
        }
#endregion
    }
}
