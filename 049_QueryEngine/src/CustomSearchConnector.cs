/*
 * Runs one search against the URL passed as "url", after adding the cx and key parameters taken
 * from the connection settings, and hands the JSON reply to a JsonRequest for extraction. Execute
 * builds the HTTP request, FetchResponse performs it and records failures in hasError, and
 * ApplyNextPageLink counts rows and, on the page's last row, writes a "rows@next" value with the
 * next start offset. hasError, rowCount, resultsSoFar and url are instance state shared by these
 * methods, so one instance carries one request.
 */
namespace QueryEngine
{
    using System;

    internal class CustomSearchConnector : ICommand, aeY, IResultAcceptor
    {
        public static readonly string JsonContentType = "application/json";
        /// <summary>
        /// Set by FetchResponse when the request throws SinkException; Execute then parses the
        /// error path and ApplyNextPageLink throws.
        /// </summary>
        private bool hasError = false;
        private JsonRequest jsonRequest;

        private HttpRequest httpRequest;

        private HttpRequestHandler2 request;

        private long limit = -1L;

        private ByteWriter writer;

        /// <summary>
        /// Number of ApplyNextPageLink calls so far, compared with the item count to find the
        /// page's last row.
        /// </summary>
        private int rowCount = 0;

        /// <summary>
        /// Offset of this page within the whole result set, from the "resultsSoFar" input; added to
        /// rowCount to get the next start.
        /// </summary>
        private long resultsSoFar = 0L;

        private string url = "";

        /// <summary>
        /// jsonRequest must exist before this runs, since the failure branch uses it; Execute
        /// creates it just before calling here.
        /// </summary>
        private string FetchResponse()
        {
            try
            {
                this.hasError = false;
                this.request.Get();
            }
            catch (SinkException)
            {
                this.hasError = true;
                this.jsonRequest.i(this);
            }
            return this.writer.O();
        }

        public void ApplyNextPageLink(RequestContext2 context)
        {
            this.rowCount++;
            ColumnSpec2 row = context.Ns();
            // With an error flagged, the row's "message" value becomes the SinkException text;
            // without a message a generic text is used.
            if (this.hasError && !StringUtil.yv(row.HN("message", 0)))
            {
                throw new SinkException("500", context.Ns().HN("message", 0));
            }
            if (this.hasError && StringUtil.yv(row.HN("message", 0)))
            {
                throw new SinkException("500", "An Unspecified error has occured.");
            }
            // Runs once rowCount reaches jsonRequest.u().CountItems(); earlier calls only check
            // the error state.
            if (this.jsonRequest.u().CountItems() == this.rowCount)
            {
                if (this.url.Contains("start="))
                {
                    long start = long.Parse(GetQueryParam(this.url, "start"));
                    this.url = StringUtil.Fd(this.url, "start=" + start, "start=" + (this.resultsSoFar + this.rowCount));
                }
                // Example: resultsSoFar 10 and 10 rows give start=20, replacing an existing start
                // or appending it with '&' or '?'.
                this.url = SetQueryParam(this.url, "start", (this.resultsSoFar + this.rowCount).ToString());
                // The link is written only if totalResults is present, more results remain and
                // fewer than 100 have been fetched; e.g. 90 of 500 qualifies, 100 of 500 does not.
                if ((!StringUtil.yv(context.Ns().HN("totalResults", 0)) && ((this.rowCount + this.resultsSoFar) < long.Parse(context.Ns().HN("totalResults", 0)))) && ((this.rowCount + this.resultsSoFar) < 100L))
                {
                    context.HA("rows@next", this.url + "|" + (this.rowCount + this.resultsSoFar));
                }
            }
            context.Nb();
        }

        public void Execute(RequestContext2 context)
        {
            this.url = context.Qz("url");
            // Both connection settings must be present before anything is sent; a missing one
            // raises a 403 SinkException.
            if (StringUtil.yv(context.Nm().eo("CustomSearchId")) || StringUtil.yv(context.Nm().eo("ApiKey")))
            {
                throw new SinkException("403", "You have not entered all the required fields in the connection string, please refer to documentation to see which fields are required.");
            }
            this.url = SetQueryParam(this.url, "cx", context.Nm().eo("CustomSearchId"));
            this.url = SetQueryParam(this.url, "key", context.Nm().eo("ApiKey"));
            try
            {
                this.httpRequest = new HttpRequest(context.Nm());
                this.httpRequest.hL(JsonContentType);
                this.httpRequest.BF(this.url);
                this.writer = new ByteWriter();
                this.request = new HttpRequestHandler2(this.httpRequest);
                this.request.SetPrimaryListener(this.writer);
                string requestType = context.Qz("requesttype");
                string response = "";
                this.jsonRequest = new JsonRequest(context);
                // The request is sent only for "GET"; for any other requesttype, response stays ""
                // when parsing begins below.
                if (requestType.Equals("GET"))
                {
                    if (!StringUtil.yv(context.Qz("limit")))
                    {
                        this.limit = long.Parse(context.Qz("limit"));
                    }
                    if (!StringUtil.yv(context.Qz("resultsSoFar")))
                    {
                        this.resultsSoFar = long.Parse(context.Qz("resultsSoFar"));
                    }
                    response = this.FetchResponse();
                    // A single JSON object is wrapped in brackets, e.g. {"a":1} becomes [{"a":1}];
                    // text starting with anything else is left alone.
                    if (!StringUtil.yv(response) && (response.Trim()[0] == '{'))
                    {
                        response = "[" + response + "]";
                    }
                    this.jsonRequest.i(this);
                    this.jsonRequest.R(true);
                    this.jsonRequest.a(false);
                    this.jsonRequest.k("json");
                    HeaderCollection aggregates = new HeaderCollection();
                    for (int i = 0; i < context.QU("aggregatexpaths"); i++)
                    {
                        aggregates.C(context.Hj("aggregatexpaths", i).ToLower(), context.Hj("aggregatenames", i).ToLower());
                    }
                    this.jsonRequest.X(aggregates);
                }
                string contentType = this.request.GetContentType();
                // A null content type is let through; any other type without "json" in it is
                // rejected with a 500 error.
                if ((contentType != null) && !contentType.Contains("json"))
                {
                    throw ResourceMessages.CreateException("500", "Invalid JSON markup. Expected json, but instead found [{0}].", new object[] { contentType });
                }
                if (this.hasError)
                {
                    this.jsonRequest.C(response, "/json/error/errors");
                }
                else if (StringUtil.Qn(context.Qz("isbyid"), "true"))
                {
                    this.jsonRequest.g(response, this.BuildElementMap(context, context.Qz("xpathbyid")), context.Qz("xpathbyid"), true);
                }
                else
                {
                    // Walks XPaths1, XPaths2 and so on in order, stopping at the first index for
                    // which StringUtil.yv holds.
                    for (int rowIdx = 1; !StringUtil.yv(context.Qz("XPaths" + rowIdx)); rowIdx++)
                    {
                        this.jsonRequest.g(response, this.BuildElementMap(context, context.Qz("xpaths" + rowIdx)), context.Qz("xpaths" + rowIdx), true);
                    }
                }
            }
            finally
            {
                this.request.Reset();
            }
        }

        private HeaderCollection BuildElementMap(RequestContext2 context, string str)
        {
            // Each elementmap:path entry is keyed under the given XPath, e.g. str "/json/items"
            // and path "title" give "/json/items/title".
            HeaderCollection elementMap = new HeaderCollection();
            for (int i = 0; i < context.QU("elementmap:path"); i++)
            {
                elementMap.C(str + "/" + context.Hj("elementmap:path", i), context.Hj("elementmap:name", i));
            }
            elementMap.C("/json/queries/nextPage/totalResults", "totalResults");
            return elementMap;
        }

        public static string SetQueryParam(string str, string name, string value)
        {
            return SetQueryParamQuoted(str, name, value, 0);
        }

        /// <summary>
        /// Type 1 wraps the value in single quotes, 2 in double quotes, and any other number leaves
        /// it as is.
        /// </summary>
        public static string SetQueryParamQuoted(string str, string name, string value, int Type)
        {
            if (Type == 1)
            {
                value = "'" + value + "'";
            }
            if (Type == 2)
            {
                value = '"' + value + '"';
            }
            if (str.Contains(name + "="))
            {
                // begin is the first character after "name=", and end the next '&' or the string's
                // length; for "s?x=1&y=2" and name x, begin is 4 and end is 5.
                int begin = (str.IndexOf(name + "=") + name.Length) + 1;
                int end = 0;
                for (int i = begin; i < str.Length; i++)
                {
                    if (str[i] == '&')
                    {
                        end = i;
                        break;
                    }
                }
                if (end == 0)
                {
                    end = str.Length;
                }
                str = StringUtil.Fd(str, name + "=" + StringUtil2.C(str, begin, end), name + "=" + StringUtil.yf(value));
            }
            else if (str.Contains("?"))
            {
                // An absent parameter is appended, with '&' when the URL already has a query
                // string and '?' otherwise.
                str = str + "&" + name + "=" + StringUtil.yf(value);
            }
            else
            {
                str = str + "?" + name + "=" + StringUtil.yf(value);
            }
            return str;
        }

        /// <summary>
        /// Returns "" when the URL has no '?' or no pair's name matches; the first match wins.
        /// </summary>
        public static string GetQueryParam(string str, string name)
        {
            string result = "";
            if (str.Contains("?"))
            {
                string[] pairs = StringUtil.Af(StringUtil.Af(str, "?")[1], "&");
                foreach (string pair in pairs)
                {
                    string[] parts = StringUtil.Af(pair, "=");
                    if (StringUtil.Qn(name, parts[0]))
                    {
                        result = parts[1];
                        break;
                    }
                }
            }
            return result;
        }

        public string GetDescription()
        {
            string str = "";
            return str;
        }

        public void Accept(ColumnSpec2 row)
        {
        }

        public void OnRowsCompleted(TypedList<ColumnSpec2> rows)
        {
        }

        public CustomSearchConnector()
        {
        }
    }
}
