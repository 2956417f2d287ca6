/*
 * Fills the settings for an OData connection from the "_connection" object of the language
 * service, and gets a SharePoint Online cookie when that scheme is named. H copies each property
 * that XDz.WB does not flag into settings, often under a different key. It then resolves the OData
 * version, builds SAP header lines into customheaders and finally appends a Cookie line obtained
 * from G. G prefers an explicit AuthCookie, then a persisted cookie that U still judges fresh;
 * otherwise it fetches one through XBa.w and stores it with the expiry from j. t writes
 * diagnostics when logging is configured.
 */
using System;
using Microsoft.VisualBasic;
using System.Net;
using System.Net.Mail;
using System.Web;
using System.Xml.Serialization;
using System.Data.Common;
using System.Data.Odbc;

namespace meltevik {
internal class XBM
{
    /// <summary>
    /// Order matters here. The SAP step replaces any customheaders value set earlier, and the
    /// SharePoint step appends its Cookie line after whatever headers already exist.
    /// </summary>
    public static void H(XHB context, XUz settings)
    {
        XfS service = (XfS)context.ac("language.service");
        XUz connection = service.qJ("_connection");
        XDz.Wx(settings, connection);
        string url = "";
        string user = "";
        string password = "";
        string headers = "";
        bool useSharePointOnline = false;
        string authScheme;
        string[] parameters;
        int index;
        string param, name, value, cookie;
        // The url is copied only when the connection has one and settings has none. A lower-cased
        // copy is kept for the SharePoint cookie request.
        bool flag = XDz.WB(connection.GetAttr("url")) || !XDz.WB(settings.GetAttr("url"));
        if(!flag)
        {
            settings.SetAttr("url", connection.GetAttr("url"));
            settings.SetAttr("baseurl", connection.GetAttr("url"));
            url = connection.GetAttr("url").ToLower();
        }
        flag = XDz.WB(connection.GetAttr("password"));
        if(!flag)
        {
            password = connection.GetAttr("password");
            settings.SetAttr("password", connection.GetAttr("password"));
        }
        flag = XDz.WB(connection.GetAttr("user"));
        if(!flag)
        {
            user = connection.GetAttr("user");
            settings.SetAttr("user", user);
        }
        flag = XDz.WB(connection.GetAttr("authscheme"));
        if(!flag)
        {
            authScheme = connection.GetAttr("authscheme");
            // SharePoint Online is handled by cookie in this method, so settings receive
            // authscheme NONE. Any other scheme is passed through as given.
            flag = !XOv.Q(authScheme, "SHAREPOINTONLINE");
            if(!flag)
            {
                settings.SetAttr("authscheme", "NONE");
                useSharePointOnline = true;
            }
            else
            {
                settings.SetAttr("authscheme", connection.GetAttr("authscheme"));
            }
        }
        flag = XDz.WB(connection.GetAttr("useidurl"));
        if(!flag)
        {
            // useprimarykeys is the negation of XDz.C(useidurl, false), stored as bool text. If
            // XDz.C yields true, the stored value is "False".
            settings.SetAttr("useprimarykeys", "" + !XDz.C(connection.GetAttr("useidurl"), false));
        }
        flag = XDz.WB(connection.GetAttr("kerberosspn"));
        if(!flag)
        {
            settings.SetAttr("kerberosspn", connection.GetAttr("kerberosspn"));
        }
        flag = XDz.WB(connection.GetAttr("charset"));
        if(!flag)
        {
            settings.SetAttr("charset", connection.GetAttr("charset"));
        }
        flag = XDz.WB(connection.GetAttr("dataformat"));
        if(!flag)
        {
            settings.SetAttr("format", connection.GetAttr("dataformat"));
        }
        // An explicit version other than AUTO wins and is also recorded under
        // _persist_detectedodataversion. Otherwise a version the connection kept from earlier is
        // used, and failing that, 3.0.
        flag = XDz.WB(connection.GetAttr("odataversion")) || connection.GetAttr("odataversion").ToUpper().Equals("AUTO");
        if(!flag)
        {
            t(8, "ODataVersion read from the connection string: " + connection.GetAttr("odataversion"), context);
            settings.SetAttr("odataversion", connection.GetAttr("odataversion"));
            settings.SetAttr("_persist_detectedodataversion", connection.GetAttr("odataversion"));
        }
        else
        {
            flag = XDz.WB(connection.GetAttr("_persist_detectedodataversion"));
            if(!flag)
            {
                t(8, "ODataVersion copied from the in memory persistent storage: " + connection.GetAttr("_persist_detectedodataversion"), context);
                settings.SetAttr("odataversion", connection.GetAttr("_persist_detectedodataversion"));
            }
            else
            {
                t(8, "ODataVersion not detected, defauling to 3.0", context);
                settings.SetAttr("odataversion", "3.0");
            }
        }
        flag = XDz.WB(connection.GetAttr("OAuthAccessToken"));
        if(!flag)
        {
            settings.SetAttr("token", connection.GetAttr("OAuthAccessToken"));
        }
        flag = XDz.WB(connection.GetAttr("OAuthAccessTokenSecret"));
        if(!flag)
        {
            settings.SetAttr("token_secret", connection.GetAttr("OAuthAccessTokenSecret"));
        }
        flag = XDz.WB(connection.GetAttr("OAuthClientID"));
        if(!flag)
        {
            settings.SetAttr("client_id", connection.GetAttr("OAuthClientID"));
        }
        flag = XDz.WB(connection.GetAttr("OAuthClientSecret"));
        if(!flag)
        {
            settings.SetAttr("client_secret", connection.GetAttr("OAuthClientSecret"));
        }
        flag = XDz.WB(connection.GetAttr("OAuthVersion"));
        if(!flag)
        {
            settings.SetAttr("version", connection.GetAttr("OAuthVersion"));
        }
        flag = XDz.WB(connection.GetAttr("OAuthAuthorizationUrl"));
        if(!flag)
        {
            settings.SetAttr("authorize_url", connection.GetAttr("OAuthAuthorizationUrl"));
        }
        flag = XDz.WB(connection.GetAttr("OAuthAccessTokenUrl"));
        if(!flag)
        {
            settings.SetAttr("access_token_url", connection.GetAttr("OAuthAccessTokenUrl"));
        }
        flag = XDz.WB(connection.GetAttr("OAuthRequestTokenUrl"));
        if(!flag)
        {
            settings.SetAttr("request_token_url", connection.GetAttr("OAuthRequestTokenUrl"));
        }
        flag = XDz.WB(connection.GetAttr("OAuthParams"));
        if(!flag)
        {
            parameters = XDz.Wh(connection.GetAttr("OAuthParams"), ",");
            for(index = 0;index < parameters.Length;index++)
            {
                // Each comma-separated item must contain '=' somewhere other than its last
                // character. "scope=" and "scope" throw, while "scope=read" passes. The text left
                // of the first '=' becomes the key after "param:".
                flag = parameters[index].IndexOf("=") != -1 && !(parameters[index].IndexOf("=") == parameters[index].Length - 1);
                if(!flag)
                {
                    throw Xpv.D("Connection", "Invalid parameter. Use the syntax paramname=value.");
                }
                param = parameters[index];
                name = XOv.v(param, 0, parameters[index].IndexOf("="));
                value = XOv.v(param, parameters[index].IndexOf("=") + 1, parameters[index].Length);
                settings.SetAttr("param:" + name, value);
            }
        }
        flag = XDz.WB(connection.GetAttr("OAuthLaunchBrowserCmd"));
        if(!flag)
        {
            settings.SetAttr("launch_browser_cmd", connection.GetAttr("OAuthLaunchBrowserCmd"));
        }
        flag = XDz.WB(connection.GetAttr("OAuthCallbackURL"));
        if(!flag)
        {
            settings.SetAttr("callback_url", connection.GetAttr("OAuthCallbackURL"));
        }
        flag = XDz.WB(connection.GetAttr("recordtofile"));
        if(!flag)
        {
            settings.SetAttr("recordtofile", connection.GetAttr("recordtofile"));
        }
        flag = XDz.WB(connection.GetAttr("sortcolumns"));
        if(!flag)
        {
            settings.SetAttr("sortcolumns", connection.GetAttr("sortcolumns"));
        }
        flag = XDz.WB(connection.GetAttr("UseEtags"));
        if(!flag)
        {
            settings.SetAttr("useetags", connection.GetAttr("useetags"));
        }
        flag = XDz.WB(connection.GetAttr("CustomUrlParams"));
        if(!flag)
        {
            settings.SetAttr("customurlparams", connection.GetAttr("CustomUrlParams"));
        }
        flag = XDz.WB(connection.GetAttr("CustomHeaders"));
        if(!flag)
        {
            settings.SetAttr("customheaders", connection.GetAttr("CustomHeaders"));
        }
        flag = XDz.WB(connection.GetAttr("ContentType"));
        if(!flag)
        {
            settings.SetAttr("contenttype", connection.GetAttr("ContentType"));
        }
        // If either SAP value is present, customheaders becomes the token line, the cookie line
        // and then any CustomHeaders, joined by CRLF.
        flag = XDz.WB(connection.GetAttr("_sapcsrftoken")) && XDz.WB(connection.GetAttr("_sapcookie"));
        if(!flag)
        {
            flag = XDz.WB(connection.GetAttr("CustomHeaders"));
            if(!flag)
            {
                headers = connection.GetAttr("_sapcsrftoken") + "\r\n" + connection.GetAttr("_sapcookie") + "\r\n" + connection.GetAttr("CustomHeaders");
            }
            else
            {
                headers = connection.GetAttr("_sapcsrftoken") + "\r\n" + connection.GetAttr("_sapcookie");
            }
            settings.SetAttr("customheaders", headers);
        }
        flag = XDz.WB(connection.GetAttr("collectionformat"));
        if(!flag)
        {
            settings.SetAttr("collectionformat", connection.GetAttr("collectionformat"));
        }
        flag = XDz.WB(connection.GetAttr("httptestfile"));
        if(!flag)
        {
            settings.SetAttr("__httptestfile", connection.GetAttr("httptestfile"));
        }
        // The Cookie line always comes last, after CustomHeaders when there are no SAP lines, or
        // after the SAP-built headers otherwise. With neither, customheaders is just "Cookie: "
        // plus the cookie.
        flag = !useSharePointOnline;
        if(!flag)
        {
            cookie = G(user, password, url, connection, settings);
            flag = !XDz.WB(headers);
            if(!flag)
            {
                flag = XDz.WB(connection.GetAttr("CustomHeaders"));
                if(!flag)
                {
                    settings.SetAttr("customheaders", connection.GetAttr("CustomHeaders") + "\r\nCookie: " + cookie);
                }
                else
                {
                    settings.SetAttr("customheaders", "Cookie: " + cookie);
                }
            }
            else
            {
                settings.SetAttr("customheaders", headers + "\r\nCookie: " + cookie);
            }
        }
        flag = XDz.WB(connection.GetAttr("datetimeformat"));
        if(!flag)
        {
            settings.SetAttr("datetimeformat", connection.GetAttr("datetimeformat"));
        }
        flag = XDz.WB(connection.GetAttr("dateformat"));
        if(!flag)
        {
            settings.SetAttr("dateformat", connection.GetAttr("dateformat"));
        }
    }

    /// <summary>
    /// Writes only when XDz.WB flags neither logfile nor verbosity and XDz.D(verbosity, 1) is at
    /// least level. If it yields 3, the level 8 messages in H are skipped.
    /// </summary>
    protected internal static void t(int level, string message, XHB context)
    {
        bool flag = XDz.WB(context.qL("logfile")) || XDz.WB(context.qL("verbosity")) || XDz.D(context.qL("verbosity"), 1) < level;
        if(!flag)
        {
            XDf.U(context.qL("logfile")).P(XDz.D(context.qL("verbosity"), 1), message);
        }
    }

    /// <summary>
    /// Returns the connection's connectionobject property as stored.
    /// </summary>
    public static string H(XHB context)
    {
        XfS service = (XfS)context.ac("language.service");
        XUz connection = service.qJ("_connection");
        string result = connection.GetAttr("connectionobject");
        return result;
    }

    public static string G(string user, string password, string url, XUz connection, XUz settings)
    {
        string cookie, state, result;
        // User and password are required even when an AuthCookie is supplied, because this check
        // comes first.
        bool flag = !XDz.WB(user) && !XDz.WB(password);
        if(!flag)
        {
            throw new XHz("500", "A user and password must be specified to use SharePoint Online Authentication.");
        }
        cookie = "";
        flag = XDz.WB(connection.GetAttr("AuthCookie"));
        if(!flag)
        {
            cookie = connection.GetAttr("AuthCookie");
        }
        else
        {
            state = U(connection);
            flag = !state.Equals("old");
            if(!flag)
            {
                cookie = XBa.w(user, password, url, settings);
                // Only a cookie that XDz.WB does not flag is persisted with its expiry from j, so
                // a failed fetch is tried again on the next call.
                flag = XDz.WB(cookie);
                if(!flag)
                {
                    connection.SetAttr("_persist_expires", "" + j(connection));
                    connection.SetAttr("_persist_cookie", cookie);
                }
            }
            else
            {
                cookie = connection.GetAttr("_persist_cookie");
            }
        }
        result = cookie;
        return result;
    }

    /// <summary>
    /// Returns whole minutes since 1970-01-01 for the current UTC time plus
    /// XDz.D(spcookieexpiresin, 1440) minutes. With 1440 and a current time of M minutes, the
    /// result is M + 1440.
    /// </summary>
    public static long j(XUz connection)
    {
        int expiresInMinutes = 1440;
        long minutes, result;
        bool flag = XDz.WB(connection.GetAttr("spcookieexpiresin"));
        if(!flag)
        {
            expiresInMinutes = XDz.D(connection.GetAttr("spcookieexpiresin"), expiresInMinutes);
        }
        System.DateTime time = System.DateTime.UtcNow;
        time = time.AddMinutes(expiresInMinutes);
        long ticks = time.Ticks;
        time = new System.DateTime(1970, 1, 1);
        minutes = (long)System.TimeSpan.FromTicks(ticks - time.Ticks).TotalMinutes;
        result = minutes;
        return result;
    }

    /// <summary>
    /// Returns "new" only when both persisted values exist and the expiry is more than 30 minutes
    /// away, so the cookie is renewed before it lapses. Expiry 1000 with now at 969 leaves 31,
    /// giving "new"; with now at 970 it leaves 30, giving "old".
    /// </summary>
    public static string U(XUz connection)
    {
        string state = "old";
        long expires, now;
        string result;
        bool flag = XDz.WB(connection.GetAttr("_persist_expires")) || XDz.WB(connection.GetAttr("_persist_cookie"));
        if(!flag)
        {
            // long.Parse throws if the stored expiry is not a whole number.
            expires = long.Parse(connection.GetAttr("_persist_expires"));
            now = (long)System.TimeSpan.FromTicks(System.DateTime.UtcNow.Ticks - new System.DateTime(1970, 1, 1).Ticks).TotalMinutes;
            flag = expires - now <= 30L;
            if(!flag)
            {
                state = "new";
            }
            else
            {
                state = "old";
            }
        }
        result = state;
        return result;
    }
}
}
