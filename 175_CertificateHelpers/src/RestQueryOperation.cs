/*
 * Runs a query against the Marketo REST API, optionally through the bulk endpoint, and parses the
 * JSON result into rows. Execute builds a ColumnMap from the JSONResponsePath and
 * JSONResponseAttrName pairs plus fixed success, paging and error paths, builds ColumnNameMap, and
 * sets up a ResponseParser given this instance. Unless ResponseJSON was supplied, it builds the
 * URL, sends the request by Post or Get and parses the reply. ProcessResponse either stores a
 * failure in LastError, which Execute rethrows afterwards, or turns attributes name/value pairs
 * into lower-cased row attributes. When the request itself fails, the catch block sets IsComplete
 * before parsing the error body, and ProcessResponse then keeps the row in Record.
 */
using CertificateHelpers;

namespace CertificateHelpers
{
    internal class RestQueryOperation : ConnectorSettings, ConnectorBase, IRestOperation
    {
        protected internal StringMap<string, string> ColumnNameMap;

        /// <summary>
        /// Returns the rsb:info block for this query operation, including the shared namespace and
        /// proxy input definitions.
        /// </summary>
        public string BuildDescription()
        {
            TextBuilder i = new TextBuilder();

            i.mN("<rsb:info                                desc='Performs an SELECT on the desired Marketo REST API query.' >");
            i.mN(ConnectorSettings.XmlNamespace);
            i.mN(ConnectorSettings.ProxyInputDefinitions);
            i.mN("<input name='RESTEndpoint'               desc='The Endpoint of the Marketo REST web service.' />");
            i.mN("<input name='Resource'                   desc='The resource to retrieve from the Marketo REST web service. This value is appended to the RESTEndpoint.' />");
            i.mN("<input name='Token'                      desc='The OAuth Access Token used to authenticate with Marketo.' required=true />");
            i.mN("<input name='QueryParamName#'            desc='Collection of query parameter names, each name must have a QueryParamValue matching it.' />");
            i.mN("<input name='QueryParamValue#'           desc='Collection of query parameter values, each value must have an QueryParamName matching it.' />");
            i.mN("<input name='RepeatElement'              desc='The path to the element that you want to use as a row that is repeated in the document.' default='/json/result/' />");
            i.mN("<input name='JSONResponsePath#'          desc='Collection of JSON Paths to be renamed, each path must have an JSONResponseAttrName matching it.' />");
            i.mN("<input name='JSONResponseAttrName#'      desc='Collection of JSON Path attribute names (the attribute name the JSONResponsePath will be output as), each attr name must have an JSONResponsePath matching it.' />");
            i.mN("<input name='colAttributeName#'          desc='Collection of column attribute name mappings, each name must have a colName matching it.' />");
            i.mN("<input name='colName#'                   desc='Collection of column names that have an attribute name mapping, each value must have an colAttributeName matching it.' />");
            i.mN("<input name='ResponseJSON'               desc='The response JSON from a previous request, skips the request, and parses this as the response.' />");
            i.mN("<input name='UseBulk'                    desc='Determines whether the bulk API should be used.' values='TRUE,FALSE' default='FALSE'  />");
            i.mN("<input name='SaveDataFile'               desc='The file and path used to save downloaded data to.'  />");
            i.mN("<input name='ParseResponse'              desc='Specifies whether to parse the response.  If the response is not parse, a \"ResponseData\" attr will be returned with the raw response data.' values='TRUE,FALSE' default='TRUE' />");
            i.mN("<output name='MoreResults'               desc='Identifies whether more results are available.' />");
            i.mN("<output name='NextPageToken'             desc='The request token to be used to retrieve the next page.' />");
            i.mN("<output name='*'                         desc='Entities may be returned with many values.' />");
            i.mN("</rsb:info>");

            return i.ToString();
        }

        public void Execute(RequestContext pP)
        {
            Request = pP;

            bool parseReponse = Text2.e(pP.pJ("ParseResponse"), true);
            bool useBulk = Text2.e(pP.pJ("UseBulk"), false);
            string response = Text2.G(pP.pJ("ResponseJSON"), "");

            // Relative JSON paths below are prefixed with this repeat element, which defaults to
            // "/json/result/".
            string repeatXPath = Text2.G(pP.pJ("RepeatElement"), "/json/result/");

            ColumnMap xPath = new ColumnMap();

            // Path and name entries are paired by index, so their two pP.pv results must be equal.
            if (pP.pv("JSONResponsePath") != pP.pv("JSONResponseAttrName"))
            {
                throw new MarketoException2("MarketoOpsReceiveData", "You must specify an JSONResponsePath for each JSONResponseAttrName, and vice versa.");
            }

            for (int i = 0; i < pP.pv("JSONResponsePath"); i++)
            {
                // A path that does not start with '/', including one with no '/' at all, is
                // relative. So "id" maps to "/json/result/id", while "/json/total" is used as
                // given.
                if (pP.Sp("JSONResponsePath", i).IndexOf('/') != 0)
                {
                    xPath.k(repeatXPath + pP.Sp("JSONResponsePath", i), pP.Sp("JSONResponseAttrName", i));
                }
                else
                {
                    xPath.k(pP.Sp("JSONResponsePath", i), pP.Sp("JSONResponseAttrName", i));
                }
            }

            if (pP.pv("colAttributeName") != pP.pv("colName"))
            {
                throw new MarketoException2("MarketoOpsReceiveData", "You must specify a colName for each colAttributeName, and vice versa.");
            }
            ColumnNameMap = this.BuildColumnMap(pP);

            // Add additional columns
            xPath.k("/json/success", "RequestSuccess");
            xPath.k("/json/nextPageToken", "NextPageToken");
            xPath.k("/json/moreResult", "MoreResults");
            xPath.k("/json/errors/code", "ErrorCode");
            xPath.k("/json/errors/message", "ErrorMessage");

            // The parser is set up before the branch because both the live request and the
            // ResponseJSON path parse through it.
            Transport = new ResponseParser(Request);
            Transport.G(true);
            Transport.R(this);
            Transport.e(false);
            Transport.n(ResponseParser.chm);

            if (Text2.xD(response))
            {
                if (pP.pv("QueryParamName") != pP.pv("QueryParamValue"))
                {
                    throw new MarketoException2("MarketoOpsReceiveData", "You must specify a QueryParamName for each QueryParamValue, and vice versa.");
                }

                TextBuilder query = new TextBuilder();
                query.mN(Text2.G(pP.pJ("RESTEndpoint"), ""));

                // Modify URL if using Bulk endpoint
                int index = query.L("rest");
                // The endpoint has to end with "rest" or "rest/", or an error is thrown. With
                // UseBulk, the text before "rest" is kept and "bulk" is appended, so ".../rest/"
                // becomes ".../bulk".
                if (index == query.w() - 4 || index == query.w() - 5)  // "rest/" or "rest"
                {
                    if (useBulk)
                    {
                        string root = StringHelper.n(query, 0, index);
                        query.D(0);
                        query.mN(root).mN("bulk");
                    }
                }
                else
                {
                    throw new MarketoException2("MarketoOpsReceiveData", "Invalid URL specified.  Please ensure that you the Marketo REST API Endpoint URL is properly specified (the URL should end with 'rest').");
                }

                // Ensure there is only one '/' before appending the resource
                string resource = Text2.G(pP.pJ("Resource"), "");
                if (query.L("/") != query.w() - 1)
                {
                    query.mN("/");
                }

                // Produces endpoint/v1/resource. A resource of "/leads.json" and one of
                // "leads.json" give the same URL.
                query.mN("v1/");

                if (resource.IndexOf('/') == 0)
                {
                    query.mN(StringHelper.j(resource, 1));
                }
                else
                {
                    query.mN(resource);
                }

                // Add query params
                TextBuilder urlParams = new TextBuilder();
                // Any query parameter turns the call into a POST whose body starts with
                // "_method=GET&". For example, filterType=id and filterValues=5 give
                // "_method=GET&filterType=id&filterValues=5". With no parameters, a GET is sent,
                // tagged with SaveDataFile.
                if (pP.pv("QueryParamName") > 0)
                {
                    urlParams.mN("_method=GET&");
                    for (int i = 0; i < pP.pv("QueryParamName"); i++)
                    {
                        if (i > 0)
                        {
                            urlParams.mN("&");
                        }
                        urlParams.mN(pP.Sp("QueryParamName", i)).mN("=").mN(pP.Sp("QueryParamValue", i));
                    }
                }

                // Setup request object
                HttpRequest = new HttpConnection(pP.pS());

                // The listener is registered only when the response is parsed.
                if (parseReponse)
                {
                    HttpRequest.SetListener(this);
                }
                HttpRequest.SetUrl(query.ToString());
                HttpRequest.SetCharset("UTF-8");
                HttpRequest.SetRawHeader("application/x-www-form-urlencoded");
                // The bearer token is read from the "token" input for every request.
                HttpRequest.AddRequestHeader("Authorization", "Bearer " + pP.pJ("token"));

                try
                {
                    // Start reading now since response will be paged by Marketo
                    if (parseReponse)
                    {
                        ItemList<string> path = new ItemList<string>();
                        path.Add(repeatXPath);
                        path.Add("/json/errors");
                        Transport.T(xPath, path, true);
                    }

                    if (urlParams.w() > 0)
                    {
                        HttpRequest.SetPostData(urlParams.ToString());
                        response = HttpRequest.Post();
                    }
                    else
                    {
                        HttpRequest.SetSessionTag(Text2.G(pP.pJ("SaveDataFile"), ""));
                        response = HttpRequest.Get();
                    }

                }
                catch (MarketoException2 ex)
                {
                    // If there is no response text, the transport error is rethrown as is.
                    // Otherwise the body's /json/errors element is parsed so that the reported
                    // code and message can be used.
                    if (Text2.xD(HttpRequest.ResponseText()))
                    {
                        throw new MarketoException2("MarketoOpsReceiveData", ex.e());
                    }

                    IsComplete = true;

                    ResponseParser df = new ResponseParser(pP);
                    df.V(null, "/json/errors", true);

                    df.s(HttpRequest.ResponseText());
                    df.O();
                    // Record stays null if ProcessResponse never ran for the error body, and then
                    // the generic message is used.
                    if (Record == null)
                    {
                        throw new MarketoException2("MarketoOpsReceiveData", ex.e() + ":" + Text2.xG(response));
                    }

                    if (!Text2.xD(Record.GetAttr("message")))
                    {
                        throw new MarketoException2("MarketoOpsReceiveData", Record.GetAttr("code") + ":" + Record.GetAttr("message"));
                    }

                    throw new MarketoException2("MarketoOpsReceiveData", ex.e() + ":" + Text2.xG(response));
                }

                // ProcessResponse sets LastError while the response is being parsed; it is thrown
                // only after the request completes, so the last failing row decides the message.
                if (LastError != null)
                {
                    throw LastError;
                }

                if (!parseReponse)
                {
                    // Without parsing, the whole body is returned in a single row as responsedata.
                    pP.Sm("responsedata", response);
                    pP.pm();
                }
                else
                {
                    if (!Text2.xD(Request.pJ("")))
                    {
                        // Don't do this if there are no columns in the output.
                        Transport.V(response, xPath, repeatXPath, true);
                    }
                }
            }
            else
            {
                // Everything's already read, so just parse in one operation
                Transport.V(response, xPath, repeatXPath, true);
            }
        }

        // Gets the data from the response with the correct mappings into the returned row
        public void ProcessResponse(RequestContext pQ)
        {
            // IsComplete is set only in Execute's catch block, so rows arriving after a transport
            // failure are kept as the error record.
            if (this.IsComplete)
            {

                // Let's deal with the error table.
                Record = pQ.pd();

            }
            else
            {
                AttributeBag s = pQ.pd();

                // A row is treated as failed unless requestsuccess reads as true. A failed row is
                // not passed on; it only replaces LastError.
                bool success = Text2.e(s.GetAttr("requestsuccess"), false);

                if (!success)
                {
                    LastError = new MarketoException2("MarketoOpsReceiveData", "Marketo Request Failed - " + s.GetAttr("errorcode") + ": " + s.GetAttr("errormessage"));
                }
                else
                {

                    // -1 means not looked up yet; both indexes are resolved on the first
                    // successful row and reused afterwards.
                    if (AttributeNameIndex < 0)
                    {
                        AttributeNameIndex = s.GetAttrIndex("attributes_name");
                    }

                    if (AttributeValueIndex < 0)
                    {
                        AttributeValueIndex = s.GetAttrIndex("attributes_value");
                    }

                    // Each attributes name/value pair becomes a row attribute. The name is mapped
                    // through ColumnNameMap when present, stripped of spaces and lower-cased, so
                    // "First Name" becomes "firstname".
                    for (int row = 0; row < s.GetAttrCount(AttributeNameIndex); row++)
                    {
                        string attrName = s.GetAttr(AttributeNameIndex, row);
                        if (ColumnNameMap.ContainsKey(attrName))
                        {
                            // Custom Mapping
                            attrName = ColumnNameMap.G(attrName);
                        }
                        attrName = attrName.Replace(" ", "");

                        s.SetAttr(attrName.ToLower(), s.GetAttr(AttributeValueIndex, row));
                    }
                    pQ.pm();
                }
            }
        }

        /// <summary>
        /// Cached attribute indexes for ProcessResponse, with -1 meaning not yet resolved.
        /// </summary>
        protected internal int AttributeNameIndex = -1;
        protected internal int AttributeValueIndex = -1;
    }
}
