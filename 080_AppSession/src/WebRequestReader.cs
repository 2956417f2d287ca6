/*
 * Adapts an ASP.NET HttpRequest to IRequestReader, mostly by forwarding to the request's
 * collections and properties. Its own logic handles query keys that have no '='. The constructor
 * scans the raw query, passes each such key through ParameterFactory.F(3, ...) and keeps the
 * results in valuelessKeys. GetAllParameterNames lists those first, and GetParameterValues reports
 * them as an empty value. IsUserInRole and TransferTo use HttpContext.Current at call time rather
 * than the stored request.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web;

namespace App.Session
{
    internal sealed class WebRequestReader : IRequestReader
    {
        private ArrayList valuelessKeys;
        private void ParseValuelessQueryKeys()
        {
            // Url.Query keeps the leading '?', which Substring(1) removes. An empty or missing
            // query leaves the list empty.
            string query = this.request.Url.Query;
            string[] pairs;
            string pair;
            string[] parts;
            bool hasQuery = !string.IsNullOrEmpty(query);
            if (!hasQuery)
            {
            }
            else
            {
                query = query.Substring(1);
                string text = query;
                char[] separators = new char[1];
                separators[0] = '&';
                pairs = text.Split(separators);
                string[] items = pairs;
                // Each '&'-separated piece with no '=' counts as valueless. For "?a&b=1&c=", the
                // pieces are "a", "b=1" and "c="; only "a" splits into one part, because "c="
                // splits into "c" and an empty value. An empty piece from "&&" also yields one
                // part, so its empty name is added.
                for (int index = 0; index < items.Length; index++)
                {
                    pair = items[index];
                    string item = pair;
                    separators = new char[1];
                    separators[0] = '=';
                    parts = item.Split(separators);
                    hasQuery = !(parts.Length == 1);
                    if (!hasQuery)
                    {
                        this.valuelessKeys.Add(ParameterFactory.F(3, parts[0]));
                    }
                }
            }
        }

        private HttpRequest request = null;
        public WebRequestReader(HttpRequest request)
        {
            this.request = request;
            this.valuelessKeys = new ArrayList();
            // Must run after valuelessKeys is created, because the parse appends to it.
            this.ParseValuelessQueryKeys();
        }

        public string GetApplicationPath()
        {
            string result = this.request.ApplicationPath;
            return result;
        }

        /// <summary>
        /// The array is sized from the three counts and filled in this order: valueless keys, query
        /// keys, form keys. A name present in more than one source appears more than once. AllKeys
        /// has one entry per distinct key, so its length equals the collection's Count.
        /// </summary>
        public string[] GetAllParameterNames()
        {
            int count = this.valuelessKeys.Count + this.request.QueryString.Count + this.request.Form.Count;
            string[] names = new string[count];
            int position = 0;
            foreach (string key in this.valuelessKeys)
            {
                names[position++] = key;
            }

            string[] keys = this.request.QueryString.AllKeys;
            for (int index = 0; index < keys.Length; index++)
            {
                names[position++] = keys[index];
            }

            keys = this.request.Form.AllKeys;
            for (int index = 0; index < keys.Length; index++)
            {
                names[position++] = keys[index];
            }

            return names;
        }

        /// <summary>
        /// Form values take precedence: if the form has the name, only its values are returned.
        /// Otherwise the result starts with an empty string when the name is among the stored
        /// valueless keys, followed by any query-string values; "?x=1&amp;x=2" gives "1" and "2".
        /// An unknown name yields an empty array, never null.
        /// </summary>
        public string[] GetParameterValues(string name)
        {
            List<string> values = new List<string>();
            string[] result;
            bool missing = this.request.Form[name] == null;
            if (!missing)
            {
                result = this.request.Form.GetValues(name);
            }
            else
            {
                missing = !this.valuelessKeys.Contains(name);
                if (!missing)
                {
                    values.Add("");
                }

                missing = this.request.QueryString[name] == null;
                if (!missing)
                {
                    values.AddRange(this.request.QueryString.GetValues(name));
                }

                result = values.ToArray();
            }

            return result;
        }

        public string GetUserHostAddress()
        {
            string result = this.request.UserHostAddress;
            return result;
        }

        public string GetUserHostName()
        {
            string result = this.request.UserHostName;
            return result;
        }

        public string GetUrlText()
        {
            string result = this.request.Url.ToString();
            return result;
        }

        public int GetTotalBytes()
        {
            int result = this.request.TotalBytes;
            return result;
        }

        public string[] GetHeaderNames()
        {
            string[] result = this.request.Headers.AllKeys;
            return result;
        }

        public string GetHeaderValue(string name)
        {
            string result = this.request.Headers[name];
            return result;
        }

        public string[] GetCookieNames()
        {
            string[] names = new string[this.request.Cookies.Count];
            int position = 0;
            // Enumerating the cookie collection yields cookie names, not cookie objects.
            foreach (string name in this.request.Cookies)
            {
                names[position++] = name;
            }

            return names;
        }

        public string GetCookieValue(string name)
        {
            HttpCookie cookie = this.request.Cookies[name];
            string result;
            bool missing = cookie == null;
            if (!missing)
            {
                result = cookie.Value;
            }
            else
            {
                result = null;
            }

            return result;
        }

        public string GetAbsolutePath()
        {
            string result = this.request.Url.AbsolutePath;
            return result;
        }

        public string GetFilePath()
        {
            string result = this.request.FilePath;
            return result;
        }

        public string GetCurrentExecutionFilePath()
        {
            string result = this.request.CurrentExecutionFilePath;
            return result;
        }

        public string[] GetServerVariableNames()
        {
            string[] result = this.request.ServerVariables.AllKeys;
            return result;
        }

        public string GetServerVariable(string name)
        {
            string result = this.request.ServerVariables[name];
            return result;
        }

        /// <summary>
        /// The cast throws InvalidCastException unless InputStream is a RequestStream.
        /// </summary>
        public RequestStream GetRequestStream()
        {
            RequestStream result = (RequestStream) this.request.InputStream;
            return result;
        }

        /// <summary>
        /// Decodes the whole body with the request's content encoding. The using blocks dispose the
        /// request's InputStream, so any code that reads it afterwards gets a disposed stream.
        /// </summary>
        public string ReadBody()
        {
            System.Text.Encoding encoding = this.request.ContentEncoding;
            using (System.IO.Stream stream = this.request.InputStream)
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(stream, encoding))
                {
                    string body = reader.ReadToEnd();
                    return body;
                }
            }
        }

        public string GetHttpMethod()
        {
            string result = this.request.HttpMethod;
            return result;
        }

        /// <summary>
        /// The HttpRequest indexer searches QueryString, Form, Cookies and ServerVariables in that
        /// order and returns the first match, or null.
        /// </summary>
        public string GetParameter(string name)
        {
            string result = this.request[name];
            return result;
        }

        public string[] GetFormKeys()
        {
            string[] result = this.request.Form.AllKeys;
            return result;
        }

        public string GetQueryValue(string name)
        {
            string result = this.request.QueryString[name];
            return result;
        }

        public string GetFormValue(string name)
        {
            string result = this.request.Form[name];
            return result;
        }

        public string[] GetQueryKeys()
        {
            string[] result = this.request.QueryString.AllKeys;
            return result;
        }

        public string GetPathInfo()
        {
            string result = this.request.PathInfo;
            return result;
        }

        /// <summary>
        /// The query collection's ToString re-encodes the pairs as name=value joined by '&amp;',
        /// without the leading '?'.
        /// </summary>
        public string GetQueryString()
        {
            string result = this.request.QueryString.ToString();
            return result;
        }

        public bool IsRequestAuthenticated()
        {
            bool result = this.request.IsAuthenticated;
            return result;
        }

        public bool IsUserInRole(string role)
        {
            // Uses the current thread's HttpContext, not the request given to the constructor.
            bool result = HttpContext.Current.User.IsInRole(role);
            return result;
        }

        public void TransferTo(string path)
        {
            // preserveForm true keeps the query string and form for the target page.
            // Server.Transfer ends the current page with ThreadAbortException, so code after this
            // call does not run.
            HttpContext.Current.Server.Transfer(path, true);
        }
    }
}
