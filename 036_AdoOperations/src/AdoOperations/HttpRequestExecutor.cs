/*
 * Sends one HTTP request described by the url, requesttype, postdata and paging inputs, using a
 * bearer token from the connection row, and writes the response through a ResultWriter. For GET,
 * this object is registered as the result handler, so HandleResponse is called back during
 * writing. HandleResponse counts rows, skips those past the row limit, and stores the next-page
 * link in rows@next as "url|count". SelectCommand splits that value on its next call.
 */
using System;

namespace AdoOperations
{
    internal class HttpRequestExecutor : ICommand, IResultHandler, IRowHandler
    {
        internal HttpClientWrapper HttpClient;
        internal ResultWriter ResultWriter;
        /// <summary>
        /// -1 means no row limit; on GET it is set from the limit input.
        /// </summary>
        internal int MaxRows = -1;
        /// <summary>
        /// Counts HandleResponse calls for this response; PageSize holds resultsSoFar, the rows
        /// returned by earlier pages.
        /// </summary>
        internal int CurrentPage = 0;
        internal int PageSize = 0;
        public static string JsonMediaType = "application/json";

        public void HandleResponse(CommandRequest request)
        {
            CurrentPage++;
            // Example: with MaxRows 10 and PageSize 8, the third call gives 3+8=11 > 10, so the
            // row returns before ta.
            if (CurrentPage + PageSize > MaxRows && MaxRows != -1)
                return;

            // The link header is read only when ResultWriter.U().s() equals CurrentPage and the
            // limit is not yet reached. With MaxRows 10 and PageSize 8, the second row gives 10 >=
            // 10, so rows@next is not set; MaxRows 0 also suppresses it.
            if (ResultWriter.U().s() == CurrentPage
                && !((MaxRows <= 0 || CurrentPage + PageSize >= MaxRows) && MaxRows != -1))
            {
                HeaderCollection headers = HttpClient.K();
                if (headers.ContainsKey("link"))
                {
                    string link = headers.D("link").ToString();
                    if (link.Contains("rel='next'"))
                    {
                        // The text between the first "<" and the following ">" is taken as the
                        // URL; the rel match requires single quotes.
                        string nextUrl = StringUtil.km(StringUtil.km(link, "<")[1], ">")[0];
                        request.YE("rows@next", nextUrl + "|" + (CurrentPage + PageSize));
                    }
                }
            }

            IDataRow row = request.tf();
            // When aE gives more than one for category_id, row.aa is applied to category_id and
            // the value of category_id#1 is output under that name.
            if (row.aE("category_id") > 1)
            {
                string categoryId = row.af("category_id#1");
                row.aa("category_id");
                request.YE("category_id", categoryId);
            }
            request.ta();
        }

        public void Execute(CommandRequest request)
        {
            ServiceLocator services = (ServiceLocator)request.tI("language.service");
            IDataRow connection = services.tt("_connection");
            HttpClient = new HttpClientWrapper(request.tY());
            HttpClient.F(JsonMediaType);
            // The token is read from the oauthaccesstoken field of the _connection row.
            HttpClient.x("Bearer " + connection.af("oauthaccesstoken"));
            string url = request.td("url");
            string requestType = request.td("requesttype");
            string response = "";
            ResultWriter = new ResultWriter(request);
            string xpath = "/json";

            if (requestType.Equals("GET"))
            {
                if (!StringUtil.Qp(request.td("limit")))
                    MaxRows = int.Parse(request.td("limit"));
                if (!StringUtil.Qp(request.td("resultsSoFar")))
                    PageSize = int.Parse(request.td("resultsSoFar"));

                response = HttpClient.c(url);
                // A single JSON object is wrapped in brackets so it is written like an array of
                // one. An empty or all-whitespace body makes Trim()[0] throw
                // IndexOutOfRangeException.
                if (response.Trim()[0] == '{')
                    response = "[" + response + "]";

                ResultWriter.A((IResultHandler)this);
                ResultWriter.g(false);
                ResultWriter.l = true;
                ResultWriter.O("json");

                HeaderCollection aggregates = new HeaderCollection();
                for (int index = 0; index < request.tJ("aggregatexpaths"); index++)
                {
                    // Paths and names are lowercased and paired by their shared index.
                    aggregates.H(request.Yf("aggregatexpaths", index).ToLower(), request.Yf("aggregatenames", index).ToLower());
                }
                ResultWriter.H(aggregates);

                // The default "/json" repeat path applies to POST, PUT and DELETE, and to GET
                // without repeatElementXpath.
                if (!StringUtil.Qp(request.td("repeatElementXpath")))
                    xpath = request.td("repeatElementXpath");
            }
            else if (requestType.Equals("POST"))
            {
                HttpClient.s(JsonMediaType);
                HttpClient.W(request.td("postdata"));
                response = HttpClient.A(url);
            }
            else if (requestType.Equals("PUT"))
            {
                HttpClient.s(JsonMediaType);
                HttpClient.W(request.td("postdata"));
                HttpClient.P(url);
                response = HttpClient.O();
            }
            else if (requestType.Equals("DELETE"))
            {
                response = HttpClient.r(url);
            }

            ResultWriter.A(response, xpath);
        }

        public string GetDescription()
        {
            XmlBuilder builder = new XmlBuilder();
            builder.ab("<rsb:info                     desc='Executes a request against Hubspot.'>");
            builder.ab("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            builder.ab("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            builder.ab("</rsb:info>");
            return builder.ToString();
        }

        public void ProcessRow(IDataRow row)
        {
        }
    }
}
