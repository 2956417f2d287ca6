/*
 * Adapts the ASP.NET request context to the XJJ, XJC, XJA and XJF interfaces. XHY.K is the entry
 * point and returns null when no request is available. Otherwise it returns an XHM bound to
 * HttpContext.Current, and XHM creates a new wrapper for the request, response or session on each
 * call. XHS scans the raw query string once, at construction, for keys written without '=', so
 * they can be reported as names with an empty value. Session access in XDW tolerates a disabled
 * session, while most other members assume a live request and user.
 */
using System.Reflection.Emit;
using System.IO;
using System.Web;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace rno150J
{
    //****************************************
    // Contains objects used to process HTTP requests
    //****************************************
    internal static class XHY
    {
        /// <summary>
        /// Reading Request throws when the context has no request, for example during application
        /// start. That exception is caught, so the result is null as if no context existed.
        /// </summary>
        public static XJJ K()
        {
            XJJ context = null;
            if (HttpContext.Current != null)
            {
                try
                {
                    HttpRequest request = HttpContext.Current.Request;
                    context = new XHM();
                }
                catch (Exception)
                {
                }
            }
            return context;
        }
    }

    //Objects used to process HTTP requests

    internal sealed class XHM : XJJ
    {

        /// <summary>
        /// Captures the context current at construction, and every later call uses that captured
        /// context.
        /// </summary>
        public XHM()
        {
            this.context = HttpContext.Current;
        }

        /// <summary>
        /// Unlike Bq, this assumes User and Identity are non-null.
        /// </summary>
        public string BM()
        {
            return this.context.User.Identity.AuthenticationType;
        }

        public XJC Bk()
        {
            return new XHS(this.context.Request);
        }

        public XJA Bx()
        {
            return new XHZ(this.context.Response);
        }

        public XJF BW()
        {
            return new XDW(this.context);
        }

        /// <summary>
        /// Returns null for a request with no user or identity.
        /// </summary>
        public string Bq()
        {
            if (this.context.User != null && this.context.User.Identity != null)
            {
                return this.context.User.Identity.Name;
            }
            else
            {
                return null;
            }
        }

        public bool Bs()
        {
            return this.context.Request.IsAuthenticated;
        }

        public bool Ln(string role)
        {
            if (this.context.User != null)
            {
                return this.context.User.IsInRole(role);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Maps a virtual path such as "~/data" to a physical path on the server.
        /// </summary>
        public String Le(String path)
        {
            return this.context.Server.MapPath(path);
        }
        private HttpContext context = null;
    }

    internal sealed class XHS : XJC
    {
        private HttpRequest request = null;
        /// <summary>
        /// bareKeys must exist before ParseBareQueryKeys runs, because parsing adds to it.
        /// </summary>
        public XHS(HttpRequest source)
        {
            request = source;
            bareKeys = new System.Collections.ArrayList();
            this.ParseBareQueryKeys();
        }

        public String BJ()
        {
            return request.ApplicationPath;
        }

        /// <summary>
        /// Bare keys come first, then query keys, then form keys. A name present in both the query
        /// and the form appears twice.
        /// </summary>
        public String[] LC()
        {
            int count = bareKeys.Count + request.QueryString.Count + request.Form.Count;
            String[] names = new String[count];

            int index = 0;
            foreach (string bareKey in bareKeys)
            {
                names[index++] = bareKey;
            }

            foreach (string queryKey in request.QueryString.AllKeys)
            {
                names[index++] = queryKey;
            }

            foreach (string formKey in request.Form.AllKeys)
            {
                names[index++] = formKey;
            }
            return names;
        }

        /// <summary>
        /// Form values take precedence: if the form has the name, only its values are returned.
        /// Otherwise a bare key contributes "" first, followed by the query values. For example,
        /// "?a&amp;a=1" gives ["", "1"], and an absent name gives an empty array.
        /// </summary>
        public String[] LR(string name)
        {
            List<String> values = new List<String>();

            if (request.Form[name] != null)
            {
                return request.Form.GetValues(name);
            }

            if (bareKeys.Contains(name))
            {
                values.Add("");
            }

            if (request.QueryString[name] != null)
            {
                values.AddRange(request.QueryString.GetValues(name));
            }

            return values.ToArray();
        }

        public String Lt()
        {
            return request.UserHostAddress;
        }

        public String Ln()
        {
            return request.UserHostName;
        }

        public String La()
        {
            return request.Url.ToString();
        }

        /// <summary>
        /// Size in bytes of the request body.
        /// </summary>
        public int LI()
        {
            return request.TotalBytes;
        }

        public String[] BP()
        {
            return request.Headers.AllKeys;
        }

        public String LL(String name)
        {
            return request.Headers[name];
        }

        public String[] BU()
        {
            String[] names = new String[request.Cookies.Count];
            int i = 0;
            foreach (System.Web.HttpCookie cookie in request.Cookies)
            {
                names[i++] = cookie.Name;
            }
            return names;
        }

        /// <summary>
        /// Null when the request carries no such cookie.
        /// </summary>
        public String LB(String name)
        {
            System.Web.HttpCookie cookie = request.Cookies[name];
            if (cookie != null)
            {
                return cookie.Value;
            }
            else
            {
                return null;
            }
        }

        public String Bd()
        {
            return request.Url.AbsolutePath;
        }

        public String BO()
        {
            return request.FilePath;
        }

        public String Bg()
        {
            return request.CurrentExecutionFilePath;
        }

        public String[] BZ()
        {
            return request.ServerVariables.AllKeys;
        }

        public String LC(String name)
        {
            return request.ServerVariables[name];
        }

        public XqT Lh()
        {
            return (XqT)request.InputStream;
        }

        /// <summary>
        /// Decodes the whole body with the request's ContentEncoding. The using block disposes
        /// InputStream, so the body cannot be read again through this request afterwards.
        /// </summary>
        public String Le()
        {
            Encoding encoding = request.ContentEncoding;
            using (Stream input = request.InputStream)
                using (StreamReader reader = new StreamReader(input, encoding))
                {
                    return reader.ReadToEnd();
                }
        }

        public String BY()
        {
            return request.HttpMethod;
        }

        /// <summary>
        /// HttpRequest's indexer searches QueryString, Form, Cookies and ServerVariables in that
        /// order.
        /// </summary>
        public String LV(String name)
        {
            return request[name];
        }

        public String[] LB()
        {
            return request.Form.AllKeys;
        }

        public String LM(String name)
        {
            return request.QueryString[name];
        }

        public String Lk(String name)
        {
            return request.Form[name];
        }


        public String[] LL()
        {
            return request.QueryString.AllKeys;
        }

        public String LV()
        {
            return request.PathInfo;
        }

        /// <summary>
        /// Rebuilt from the parsed collection as URL-encoded text, without the leading '?'.
        /// </summary>
        public String LR()
        {
            return request.QueryString.ToString();
        }

        public bool BF()
        {
            return request.IsAuthenticated;
        }

        /// <summary>
        /// Checks the user of HttpContext.Current, not one tied to the wrapped request.
        /// </summary>
        public bool Lh(string role)
        {
            return System.Web.HttpContext.Current.User.IsInRole(role);
        }

        /// <summary>
        /// preserveForm true carries the query string and form into the target page.
        /// Server.Transfer ends the current request by throwing ThreadAbortException.
        /// </summary>
        public void Lx(String path)
        {
            System.Web.HttpContext.Current.Server.Transfer(path, true);
        }

        /// <summary>
        /// Splits on '&amp;' and treats each segment without '=' as a bare key, passing it through
        /// XTK.o(3, …). For example, "?debug&amp;x=1&amp;&amp;y" gives the segments "debug", "x=1",
        /// "" and "y", so "debug", "" and "y" are added.
        /// </summary>
        private void ParseBareQueryKeys()
        {
            String query = request.Url.Query;
            if (String.IsNullOrEmpty(query))
            {
                return; //No query parameters in the request
            }

            query = query.Substring(1); //Leave off the '?' from the query string
            String[] pairs = query.Split('&');
            foreach (String pair in pairs)
            {
                String[] parts = pair.Split('=');
                if (parts.Length == 1)
                {
                    bareKeys.Add(XTK.o(3, parts[0]));
                }
            }
        }

        private System.Collections.ArrayList bareKeys;
    }

    /// <summary>
    /// Forwards each call straight to the wrapped HttpResponse.
    /// </summary>
    internal sealed class XHZ : XJA
    {
        private HttpResponse response = null;
        public XHZ(HttpResponse source)
        {
            response = source;
        }

        public void nY(String name, String value)
        {
            response.AddHeader(name, value);
        }

        public void nd(String name, String value)
        {
            response.AppendCookie(new System.Web.HttpCookie(name, value));
        }

        /// <summary>
        /// HttpResponse.End stops the request by throwing ThreadAbortException.
        /// </summary>
        public void LM()
        {
            response.End();
        }

        /// <summary>
        /// Sets the code first and the reason text second.
        /// </summary>
        public void nO(int statusCode, String description)
        {
            LW(statusCode);
            Lq(description);
        }

        public Boolean Lk()
        {
            return response.BufferOutput;
        }

        public void LW(int statusCode)
        {
            response.StatusCode = statusCode;
        }

        public int Lx()
        {
            return response.StatusCode;
        }

        public void Lq(String description)
        {
            response.StatusDescription = description;
        }

        /// <summary>
        /// endResponse is false, so execution continues after the redirect is queued.
        /// </summary>
        public void Ls(String url)
        {
            response.Redirect(url, false);
        }

        public void LF(String fileName)
        {
            response.WriteFile(fileName);
        }

        public void LJ(bool buffer)
        {
            response.BufferOutput = buffer;
        }

        public String LW()
        {
            return response.RedirectLocation;
        }
    }

    internal sealed class XDW : XJF
    {
        internal static char[] M;
        private System.Web.HttpContext context = null;
        public XDW(System.Web.HttpContext source)
        {
            context = source;
        }

        /// <summary>
        /// Returns an empty array when session state is disabled. Keys are returned in the
        /// session's own index order.
        /// </summary>
        public string[] Lq()
        {
            int count = (context.Session != null) ? context.Session.Count : 0;
            string[] keys = new string[count];
            for (int i = 0; i < count; i++)
            {
                keys[i] = context.Session.Keys[i].ToString();
            }
            return keys;
        }

        /// <summary>
        /// Returns the stored object's ToString, or null when the key is missing or there is no
        /// session.
        /// </summary>
        public string LU(string name)
        {
            Object value = null;
            if (context.Session != null)
            {
                value = context.Session[name];
            }
            return (value != null) ? value.ToString() : null;
        }

        /// <summary>
        /// Does nothing when session state is unavailable.
        /// </summary>
        public void nZ(string name, string value)
        {
            if (context.Session != null)
            {
                context.Session[name] = value;
            }
        }
    }
}
