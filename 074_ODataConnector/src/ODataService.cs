using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;

namespace ODataConnector
{
    class ODataService
    {

        /// <summary>
        /// Supplies every input, setting and output used below. Only the ActionContext constructor
        /// assigns it, so an instance made with the parameterless constructor needs Context set
        /// before any operation or helper that reads inputs runs.
        /// </summary>
        protected internal ActionContext Context;

        /// <summary>
        /// Filled by ParseProperties with Edm-typed and #Collection( properties keyed by property
        /// name, and read by the body builders in Insert and Update. No method of this class clears
        /// it, so entries from an earlier write on the same instance stay, and repeating a plain
        /// Edm property name makes ParseProperties throw.
        /// </summary>
        protected internal NameList Properties = new NameList();
        /// <summary>
        /// Holds two kinds of value. A NamedItemList per complex-type group is keyed by group name,
        /// with the group's members in its Items. A bare ODataProperty is kept for a property whose
        /// type is not an Edm type, keyed by property name. The body builders test each value's
        /// runtime type to choose how to write it.
        /// </summary>
        protected internal NameList ComplexTypes = new NameList();
        /// <summary>
        /// Replaced by SendGet with the charset input whenever that input is non-empty.
        /// </summary>
        protected internal string Charset = "utf-8";
        /// <summary>
        /// When non-empty it takes precedence over the url input or argument in Query,
        /// ReadMetadata, Read, Insert and ExecuteBatch. Read stores its slash-terminated root here
        /// if nothing was set, and Query appends a trailing slash before handing it to
        /// ODataResponseReader.
        /// </summary>
        protected internal string BaseUrl = "";
        /// <summary>
        /// SetFormat stores only JSON or ATOM. ReadMetadata forces ATOM, and Insert and Update
        /// switch an empty value to ATOM. AddAcceptHeader asks for XML types when the value is
        /// ATOM, XML or empty, and for JSON types otherwise.
        /// </summary>
        protected internal string Format = "";

        // Supports both 3.0 and 4.0 values
        protected internal double ODataVersion = 3.0;

        /// <summary>
        /// Parses the text of date, date-time and time property values so FormatDate,
        /// FormatDateTime and FormatTime can reprint them with the static patterns at the end of
        /// the class.
        /// </summary>
        protected internal TextDecoder Converter = new TextDecoder();

        public ODataService()
        { }

        /// <summary>
        /// Non-empty DateTimeFormat or DateFormat inputs overwrite the static pattern fields.
        /// Because those fields are static, the new pattern also applies to every other instance in
        /// the process from then on. TimeFormat has no input here and keeps its default.
        /// </summary>
        public ODataService(ActionContext jx)
        {
            Context = jx;

            if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("DateTimeFormat")))
                DateTimeFormat = Context.GetInput("DateTimeFormat");
            if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("DateFormat")))
                DateFormat = Context.GetInput("DateFormat");
        }

        /// <summary>
        /// Runs a read request and dispatches its result. The url argument is used unless BaseUrl
        /// is set and action is search, id or entityhref; for any other action it must already be a
        /// complete http or https URL. When the data input is non-empty, no request is sent and
        /// that text is parsed using the format input instead of a response content type.
        /// </summary>
        public void Query(string url, string action, string apiMethod)
        {
            RestClient httpRequest = new RestClient(Context.GetSettings());
            string data;
            string format;
            string method;
            string count;

            // An empty apiMethod means GET; any other value is upper-cased, so merge becomes
            // MERGE.
            if (PayloadUtil.IsNullOrEmpty(apiMethod))
                method = "GET";
            else
                method = apiMethod.ToUpper();

            count = Context.GetInput("count");

            // Caller-supplied data skips the whole request block below, including URL building and
            // header setup.
            if (PayloadUtil.IsNullOrEmpty((data = Context.GetInput("data"))))
            {
                // For these actions BuildUrl builds the query string from the entityset, select,
                // filter, expand and similar inputs, or returns a validated directurl input as is.
                if (action.Equals("search") || action.Equals("id") || action.Equals("entityhref"))
                {
                    // use the base url if one was set
                    if (!PayloadUtil.IsNullOrEmpty(BaseUrl))
                        url = BuildUrl(BaseUrl, action);
                    else
                        url = BuildUrl(url, action);
                }
                else
                    url = ValidateUrl(url);

                // set the accept header unless only the count is retrieved
                if (PayloadUtil.IsNullOrEmpty(count) || !count.ToLower().Equals("countonly"))
                    AddAcceptHeader(httpRequest);

                AddVersionHeader(httpRequest);
                AddCustomHeaders(httpRequest);

                // An &apos; that arrives XML-escaped in the inputs is turned back into a quote
                // before sending, since OData string literals use single quotes.
                url = PayloadUtil.Replace(url, "&apos;", "'");

                // Only POST and GET are sent with their own verb.
                if (method.Equals("POST"))
                    data = SendPost(url, "", httpRequest);
                else if (method.Equals("GET"))
                    data = SendGet(url, httpRequest);
                else
                {
                    // Any other verb, such as MERGE or DELETE, is sent as a POST that carries the
                    // real verb in the x-http-method header.
                    httpRequest.SetHeader("x-http-method", method);
                    data = SendPost(url, "", httpRequest);
                }
                // The response content type decides how ODataResponseReader parses the body.
                format = httpRequest.ContentType();
            }
            else
            {
                // Supplied data carries its own format input, because there is no response to take
                // a content type from.
                format = Context.GetInput("format");
            }

            // A baseurl input is used only when none was set through SetBaseUrl. A non-empty result
            // ends in "/" before it goes to the reader.
            if (PayloadUtil.IsNullOrEmpty(BaseUrl) && !PayloadUtil.IsNullOrEmpty(Context.GetInput("baseurl")))
            {
                BaseUrl = Context.GetInput("baseurl");
            }

            if (!PayloadUtil.IsNullOrEmpty(BaseUrl) && !BaseUrl.EndsWith("/"))
                BaseUrl = BaseUrl = BaseUrl + "/";

            // In count-only mode the body is emitted unparsed as odata:count. This is why no
            // accept header was set for that request.
            if (!PayloadUtil.IsNullOrEmpty(count) && count.ToLower().Equals("countonly"))
            {
                Context.GetOutputs().Set("odata:count", data);
                Context.Emit();
            }
            else
            {
                ODataResponseReader pVar = new ODataResponseReader(Context);
                pVar.SetBaseUrl(BaseUrl);
                // The id action sets IsRootFeed, a Singleton kind input sets IsCollectionRoot, and
                // a collectionformat input is passed lower-cased, so JSON becomes json.
                if (action.Equals("id"))
                    pVar.IsRootFeed = true;

                if ("Singleton".Equals(Context.GetInput("kind")))
                    pVar.IsCollectionRoot = true;

                if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("collectionformat")))
                    pVar.FormatName = Context.GetInput("collectionformat").ToLower();

                pVar.ProcessPayload(data, format);
            }
        }

        /// <summary>
        /// Fetches the service's $metadata document and passes it to MetadataParser. Format is
        /// forced to ATOM for the parser and stays ATOM afterwards, so a later Insert or Update on
        /// this instance builds an ATOM body even if JSON was set before.
        /// </summary>
        public void ReadMetadata(bool detailed)
        {
            Format = "ATOM";
            string httpGETResp1 = "";

            if (!PayloadUtil.IsNullOrEmpty(BaseUrl))
                httpGETResp1 = BuildUrl(BaseUrl, "metadata");
            else
                httpGETResp1 = BuildUrl(Context.GetInput("url"), "metadata");

            RestClient httpRequest = new RestClient(Context.GetSettings());
            AddVersionHeader(httpRequest);
            AddCustomHeaders(httpRequest);

            // Any accept header already on the request, for example one from customheaders, is
            // removed so the $metadata request goes out without one.
            if (httpRequest.RequestHeaders().Contains("accept"))
                httpRequest.RequestHeaders().Remove("accept");

            string data = SendGet(httpGETResp1, httpRequest);

            MetadataParser parser = new MetadataParser(Context);

            Log(8, "Parsing metadata. Detected ODataVersion: " + ODataVersion);

            // SendGet has already updated ODataVersion from the response headers. The
            // concatenation turns 4.0 into "4" and 3.0 into "3".
            parser.SetVersion("" + ODataVersion);
            parser.SetFormat(Format);
            parser.WriteMetadata(data, detailed);

        }

        /// <summary>
        /// Fetches the service document at the root URL and passes it to ServiceDocumentReader
        /// together with the response content type.
        /// </summary>
        public void Read()
        {
            RestClient httpRequest = new RestClient(Context.GetSettings());

            string url = "";
            if (!PayloadUtil.IsNullOrEmpty(BaseUrl))
                url = ValidateUrl(BaseUrl);
            else
                url = ValidateUrl(Context.GetInput("url"));

            // A root ending in …/svc is requested as …/svc/.
            if (!url.EndsWith("/"))
                url += "/";

            // BaseUrl is filled only when empty. A value set through SetBaseUrl without a trailing
            // slash keeps that form, while the request itself uses the slash-terminated copy.
            if (PayloadUtil.IsNullOrEmpty(BaseUrl))
                BaseUrl = url;

            // add the accept headers
            AddAcceptHeader(httpRequest);

            // For version 4 and above, plain application/json is put under accept after
            // AddAcceptHeader has run, so the service document is requested as JSON.
            if (ODataVersion >= 4.0)
                httpRequest.RequestHeaders().Put("accept", "application/json");

            AddVersionHeader(httpRequest);
            AddCustomHeaders(httpRequest);

            string data = SendGet(url, httpRequest);

            ServiceDocumentReader parser = new ServiceDocumentReader(Context);
            parser.BaseUrl = BaseUrl;
            parser.WriteServiceDocument(data, httpRequest.ContentType());
        }

        /// <summary>
        /// Creates an entity. It builds an ATOM or JSON body from the property, complex-type and
        /// link inputs and sends it to the entity set URL. It then reports either the headers of a
        /// 204 reply or the entry parsed from the reply body.
        /// </summary>
        public void Insert(string apiMethod)
        {
            RestClient httpRequest = new RestClient(Context.GetSettings());

            // Below version 4, or with no Format, the body is ATOM. At version 4 and above the
            // branch below follows Format, and JSON takes the else branch.
            if (ODataVersion < 4.0 || Format.Equals(""))
                Format = "ATOM";

            if (PayloadUtil.IsNullOrEmpty(apiMethod))
                apiMethod = "POST";
            else
                apiMethod = apiMethod.ToUpper();

            string url = "";
            // The target is the root plus the encoded entityset input, with customurlparams
            // appended after a question mark.
            if (!PayloadUtil.IsNullOrEmpty(BaseUrl))
                url = BuildUrl(BaseUrl, "insert");
            else
                url = BuildUrl(Context.GetInput("url"), "insert");

            // Must run before the body is built. It throws when the property input counts differ,
            // when a plain property name repeats, or when a complex-type member repeats.
            ParseProperties();

            string httpGETResp1 = "";

            AddAcceptHeader(httpRequest);
            AddVersionHeader(httpRequest);
            AddCustomHeaders(httpRequest);

            string data = "";

            // Link inputs are inserted as given: ATOM fragments are joined by CRLF, and JSON
            // members by a comma and CRLF.
            string customxml = BuildLinks(Context, Format);
            if (Format.Equals("ATOM"))
            {
                httpRequest.SetContentType("application/atom+xml");
                string properties = "";
                KeyEnumerator ienumerator1 = Properties.Keys();
                while (ienumerator1.HasNext())
                {
                    string currentKey = (string)ienumerator1.Next();
                    ODataProperty propertyValue = (ODataProperty)Properties.Get(currentKey);
                    // For a #Collection( type, the value input is taken as a ready-made XML
                    // fragment and written without escaping.
                    if (propertyValue.Key.StartsWith("#Collection("))
                        properties = properties + propertyValue.Kind + "\r\n";
                    else
                        properties = properties + ToXmlProperty(propertyValue, "      ");
                }

                ienumerator1 = ComplexTypes.Keys();
                while (ienumerator1.HasNext())
                {
                    string currentKey = (string)ienumerator1.Next();
                    if (ComplexTypes.Get(currentKey) is NamedItemList)
                    {
                        NamedItemList complexType = (NamedItemList)ComplexTypes.Get(currentKey);
                        KeyEnumerator ienumerator2 = complexType.Items.Keys();
                        // One element per complex-type group wraps its members. For example, a
                        // group Address with label NS.Address gives <d:Address
                        // m:type="#NS.Address"> at version 4 and m:type="NS.Address" below it.
                        properties += "      <d:" + complexType.Name + " m:type=\"" + (ODataVersion >= 4.0 ? "#" : "") + complexType.Label + "\">\r\n";
                        while (ienumerator2.HasNext())
                        {
                            string currentKey_1 = (string)ienumerator2.Next();
                            ODataProperty propertyValue = (ODataProperty)complexType.Items.Get(currentKey_1);
                            properties = properties + ToXmlProperty(propertyValue, "        ");
                        }
                        properties = properties + "      </d:" + complexType.Name + ">\r\n";
                    }
                    else if (ComplexTypes.Get(currentKey) is ODataProperty)
                    {
                        ODataProperty propertyValue = (ODataProperty)ComplexTypes.Get(currentKey);
                        // A property with a non-Edm type becomes an element named after the
                        // property, typed with its Key and holding the value input unescaped.
                        properties = properties + "      <d:" + propertyValue.Value + " m:type=\"" + (ODataVersion >= 4.0 ? "#" : "") + propertyValue.Key + "\">";
                        properties = properties + propertyValue.Kind;
                        properties = properties + "</d:" + propertyValue.Value + ">\r\n";
                    }
                }

                // Version 4 uses AtomNamespace and appends /data for the d prefix; earlier
                // versions use DataServicesNamespace for d as well. The m prefix and the category
                // scheme add /metadata and /scheme to the chosen base.
                string nsString = DataServicesNamespace;
                if (ODataVersion >= 4.0)
                    nsString = AtomNamespace;

                // The category term names the entity type as schemanamespace and entityname joined
                // by a dot and XML-escaped, so NS and Order give NS.Order. Link fragments sit
                // between the category and the content.
                data = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" +
                       "<entry xmlns:d=\"" + nsString + (ODataVersion >= 4.0 ? "/data" : "") + "\"\r\n  " +
                       "xmlns:m=\"" + nsString + "/metadata\"\r\n  " +
                       "xmlns=\"http://www.w3.org/2005/Atom\">\r\n" +
                       "  <category scheme=\"" + nsString + "/scheme\" term=\"" + PayloadUtil.EscapeXml(Context.GetInput("schemanamespace") + "." + Context.GetInput("entityname")) + "\"/>\r\n" +
                       (PayloadUtil.IsNullOrEmpty(customxml) ? "" : customxml + "\r\n") +
                       "  <content type=\"application/xml\">\r\n" +
                       "    <m:properties>\r\n" + properties +
                       "    </m:properties>\r\n" +
                       "  </content>\r\n" +
                       "</entry>";
            }
            else
            {
                httpRequest.SetContentType("application/json");
                // The @odata.type member always comes first, so each later member is written with
                // a leading comma and CRLF and the object never opens with a comma.
                string properties = "  \"@odata.type\": " + PayloadUtil.QuoteJson("#" + Context.GetInput("schemanamespace") + "." + Context.GetInput("entityname"));
                KeyEnumerator ienumerator1 = Properties.Keys();
                while (ienumerator1.HasNext())
                {
                    string currentKey = (string)ienumerator1.Next();
                    ODataProperty propertyValue = (ODataProperty)Properties.Get(currentKey);
                    // A collection value is written as raw JSON under the property name, so the
                    // value ["a","b"] for Tags gives "Tags": ["a","b"].
                    if (propertyValue.Key.StartsWith("#Collection("))
                        properties = properties + ",\r\n  \"" + propertyValue.Value + "\": " + propertyValue.Kind;
                    else
                        properties = properties + ",\r\n" + ToJsonProperty(propertyValue, "  ");
                }

                ienumerator1 = ComplexTypes.Keys();
                while (ienumerator1.HasNext())
                {
                    string currentKey = (string)ienumerator1.Next();
                    if (ComplexTypes.Get(currentKey) is NamedItemList)
                    {
                        NamedItemList complexType = (NamedItemList)ComplexTypes.Get(currentKey);
                        KeyEnumerator ienumerator2 = complexType.Items.Keys();
                        properties += ",\r\n  \"" + complexType.Name + "\": {\r\n";
                        // innerCount puts a comma before every member of a group except the first,
                        // so members City and Zip are separated by one comma.
                        int innerCount = 1;
                        while (ienumerator2.HasNext())
                        {
                            if (innerCount > 1)
                                properties += ",\r\n";
                            string currentKey_1 = (string)ienumerator2.Next();
                            ODataProperty propertyValue = (ODataProperty)complexType.Items.Get(currentKey_1);
                            properties = properties + ToJsonProperty(propertyValue, "    ");
                            innerCount++;
                        }
                        properties += "\r\n  }\r\n";
                    }
                    else if (ComplexTypes.Get(currentKey) is ODataProperty)
                    {
                        ODataProperty propertyValue = (ODataProperty)ComplexTypes.Get(currentKey);
                        // A property with a non-Edm type is written with its value input as raw
                        // JSON, without quoting.
                        properties = properties + ",\r\n  \"" + propertyValue.Value + "\": " + propertyValue.Kind + "\r\n";
                    }
                }

                // properties always holds at least @odata.type, so a comma goes before the link
                // members whenever customxml is non-empty.
                data = "{\r\n" + properties + 
                       (!PayloadUtil.IsNullOrEmpty(customxml) && !PayloadUtil.IsNullOrEmpty(properties) ? ",\r\n" : "") + 
                       (PayloadUtil.IsNullOrEmpty(customxml) ? "" : customxml) +          
                       "\r\n}";
            }

            // POST is sent directly. PUT or any other verb goes as a POST with x-http-method set.
            if (apiMethod.Equals("POST"))
                httpGETResp1 = SendPost(url, data, httpRequest);
            else
            {
                httpRequest.SetHeader("x-http-method", apiMethod);
                httpGETResp1 = SendPost(url, data, httpRequest);
            }

            // The etag response header is copied to entry:entry@etag whatever the status line
            // says.
            if (httpRequest.ResponseHeaders().ContainsKey("etag"))
            {
                Context.SetOutput("entry:entry@etag", (string)httpRequest.ResponseHeaders().Get("etag"));
            }

            // A 204 reply has no body, so only the odata-entityid header, when present, is emitted
            // as entry:id.
            if (httpRequest.StatusLine().EndsWith("204 No Content"))
            {
                if (httpRequest.ResponseHeaders().ContainsKey("odata-entityid"))
                {
                    Context.SetOutput("entry:id", (string)httpRequest.ResponseHeaders().Get("odata-entityid"));
                }
                Context.Emit();
            }
            else
            {
                // Any other status must come with a body. An empty one throws with the decoded URL
                // and the raw response text.
                if (httpGETResp1 == null || httpGETResp1.Equals(""))
                    throw new InvalidLinkException("Unable to post data to " + DecodeUrl(url) + "\r\n" + httpRequest.ResponseText());

                // The reply body is parsed with IsRootFeed set, the same flag Query sets for the
                // id action.
                ODataResponseReader pVar = new ODataResponseReader(Context);
                pVar.IsRootFeed = true;

                if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("collectionformat")))
                    pVar.FormatName = Context.GetInput("collectionformat").ToLower();

                pVar.ProcessPayload(httpGETResp1, httpRequest.ContentType());

            }
        }

        /// <summary>
        /// Changes an existing entity addressed by the id input. It builds the same kind of body as
        /// Insert plus the entity id, sends it with an If-Match header by default, and emits
        /// success and the id input without reading the reply body.
        /// </summary>
        public void Update(string apiMethod)
        {
            RestClient httpRequest = new RestClient(Context.GetSettings());

            if (ODataVersion < 4.0 || Format.Equals(""))
                Format = "ATOM";

            // With no apiMethod, version 4 services get PATCH and earlier ones get MERGE. Either
            // is sent as a POST with x-http-method further down.
            if (PayloadUtil.IsNullOrEmpty(apiMethod))
            {
                if (ODataVersion >= 4.0)
                    apiMethod = "PATCH";
                else
                    apiMethod = "MERGE";
            }
            else
                apiMethod = apiMethod.ToUpper();

            string url = "";
            if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("id")))
                url = ValidateUrl(Context.GetInput("id"));
            else
                throw new InvalidLinkException("You must specify the id in order to perform an update operation.");

            // The id is kept before customurlparams is appended, so the body carries the bare
            // entity URL while the request URL may have a query string.
            string entityId = url;
            if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("customurlparams")))
                url = url + "?" + Context.GetInput("customurlparams");

            AddAcceptHeader(httpRequest);
            AddVersionHeader(httpRequest);
            AddCustomHeaders(httpRequest);

            // The content type set here is replaced in both body branches below, with
            // application/atom+xml or application/json.
            if (Format.Equals("JSON"))
                httpRequest.SetContentType("application/json");
            else
                httpRequest.SetContentType("application/xml");

            bool useEtags = true;
            // useetags defaults to true. Only a non-empty input, parsed by BooleanParser.q, can
            // turn it off.
            if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("useetags")))
                useEtags = BooleanParser.q(Context.GetInput("useetags"));

            if (useEtags)// default to the given etag, otherwise use *
            {
                // If-Match * matches whatever the entity's current version is. With useetags off,
                // no If-Match header is sent at all.
                if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("etag")))
                    httpRequest.SetHeader("If-Match", Context.GetInput("etag"));
                else
                    httpRequest.SetHeader("If-Match", "*");
            }

            ParseProperties();

            string httpGETResp1 = "";


            string data = "";

            string customxml = BuildLinks(Context, Format);
            if (Format.Equals("ATOM"))
            {
                httpRequest.SetContentType("application/atom+xml");
                string properties = "";
                KeyEnumerator ienumerator1 = Properties.Keys();
                while (ienumerator1.HasNext())
                {
                    string currentKey = (string)ienumerator1.Next();
                    ODataProperty propertyValue = (ODataProperty)Properties.Get(currentKey);
                    if (propertyValue.Key.StartsWith("#Collection("))
                        properties = properties + propertyValue.Kind + "\r\n";
                    else
                        properties = properties + ToXmlProperty(propertyValue, "      ");
                }

                ienumerator1 = ComplexTypes.Keys();
                while (ienumerator1.HasNext())
                {
                    string currentKey = (string)ienumerator1.Next();
                    if (ComplexTypes.Get(currentKey) is NamedItemList)
                    {
                        NamedItemList complexType = (NamedItemList)ComplexTypes.Get(currentKey);
                        KeyEnumerator ienumerator2 = complexType.Items.Keys();
                        properties += "      <d:" + complexType.Name + " m:type=\"" + (ODataVersion >= 4.0 ? "#" : "") + complexType.Label + "\">\r\n";
                        while (ienumerator2.HasNext())
                        {
                            string currentKey_1 = (string)ienumerator2.Next();
                            ODataProperty propertyValue = (ODataProperty)complexType.Items.Get(currentKey_1);
                            properties = properties + ToXmlProperty(propertyValue, "        ");
                        }
                        properties = properties + "      </d:" + complexType.Name + ">\r\n";
                    }
                    else if (ComplexTypes.Get(currentKey) is ODataProperty)
                    {
                        ODataProperty propertyValue = (ODataProperty)ComplexTypes.Get(currentKey);
                        properties = properties + "      <d:" + propertyValue.Value + " m:type=\"" + (ODataVersion >= 4.0 ? "#" : "") + propertyValue.Key + "\">";
                        properties = properties + propertyValue.Kind;
                        properties = properties + "</d:" + propertyValue.Value + ">\r\n";
                    }
                }

                string nsString = DataServicesNamespace;
                if (ODataVersion >= 4.0)
                    nsString = AtomNamespace;

                // The ATOM body matches Insert's, except that an id element with the escaped
                // entity URL comes before the category.
                data = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" +
                       "<entry xmlns:d=\"" + nsString + (ODataVersion >= 4.0 ? "/data" : "") + "\"\r\n  " +
                       "xmlns:m=\"" + nsString + "/metadata\"\r\n  " +
                       "xmlns=\"http://www.w3.org/2005/Atom\">\r\n" +
                       "  <id>" + PayloadUtil.EscapeXml(entityId) + "</id>\r\n" +
                       "  <category scheme=\"" + nsString + "/scheme\" term=\"" + PayloadUtil.EscapeXml(Context.GetInput("schemanamespace") + "." + Context.GetInput("entityname")) + "\" />\r\n" +
                       (PayloadUtil.IsNullOrEmpty(customxml) ? "" : customxml + "\r\n") +
                       "  <content type=\"application/xml\">\r\n" +
                       "    <m:properties>\r\n" + properties +
                       "    </m:properties>\r\n" +
                       "  </content>\r\n" +
                       "</entry>";
            }
            else
            {
                httpRequest.SetContentType("application/json");
                string properties = "  \"@odata.type\": " + PayloadUtil.QuoteJson("#" + Context.GetInput("schemanamespace") + "." + Context.GetInput("entityname"));
                // The JSON body adds @odata.id with the entity URL right after @odata.type.
                properties = properties + ",\r\n  \"@odata.id\": " + PayloadUtil.QuoteJson(entityId);
                KeyEnumerator ienumerator1 = Properties.Keys();
                while (ienumerator1.HasNext())
                {
                    string currentKey = (string)ienumerator1.Next();
                    ODataProperty propertyValue = (ODataProperty)Properties.Get(currentKey);
                    if (propertyValue.Key.StartsWith("#Collection("))
                        properties = properties + ",\r\n  \"" + propertyValue.Value + "\": " + propertyValue.Kind;
                    else
                        properties = properties + ",\r\n" + ToJsonProperty(propertyValue, "  ");
                }

                ienumerator1 = ComplexTypes.Keys();
                while (ienumerator1.HasNext())
                {
                    string currentKey = (string)ienumerator1.Next();
                    if (ComplexTypes.Get(currentKey) is NamedItemList)
                    {
                        NamedItemList complexType = (NamedItemList)ComplexTypes.Get(currentKey);
                        KeyEnumerator ienumerator2 = complexType.Items.Keys();
                        properties += ",\r\n  \"" + complexType.Name + "\": {\r\n";
                        int innerCount = 1;
                        while (ienumerator2.HasNext())
                        {
                            if (innerCount > 1)
                                properties += ",\r\n";
                            string currentKey_1 = (string)ienumerator2.Next();
                            ODataProperty propertyValue = (ODataProperty)complexType.Items.Get(currentKey_1);
                            properties = properties + ToJsonProperty(propertyValue, "    ");
                            innerCount++;
                        }
                        properties += "\r\n  }\r\n";
                    }
                    else if (ComplexTypes.Get(currentKey) is ODataProperty)
                    {
                        ODataProperty propertyValue = (ODataProperty)ComplexTypes.Get(currentKey);
                        properties = properties + ",\r\n  \"" + propertyValue.Value + "\": " + propertyValue.Kind + "\r\n";
                    }
                }

                data = "{\r\n" +
                        properties +
                        (!PayloadUtil.IsNullOrEmpty(customxml) && !PayloadUtil.IsNullOrEmpty(properties) ? ",\r\n" : "") +
                        (PayloadUtil.IsNullOrEmpty(customxml) ? "" : customxml) +
                        "\r\n}";
            }

            if (apiMethod.Equals("POST"))
                httpGETResp1 = SendPost(url, data, httpRequest);
            else
            {
                httpRequest.SetHeader("x-http-method", apiMethod);
                httpGETResp1 = SendPost(url, data, httpRequest);
            }

            // The reply body is not parsed. Success and the original id input are emitted once the
            // send returns without an exception.
            Context.SetOutput("success", "true");
            Context.SetOutput("id", Context.GetInput("id"));
            Context.Emit();
        }

        /// <summary>
        /// Deletes the entity at the id input URL, optionally guarded by If-Match, and emits
        /// success together with the id input.
        /// </summary>
        public void Delete(string apiMethod)
        {
            RestClient httpRequest = new RestClient(Context.GetSettings());

            string url = "";

            // The default verb DELETE is not POST, so it is sent as a POST carrying DELETE in
            // x-http-method.
            if (PayloadUtil.IsNullOrEmpty(apiMethod))
                apiMethod = "DELETE";
            else
                apiMethod = apiMethod.ToUpper();

            if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("id")))
                url = ValidateUrl(Context.GetInput("id"));
            else
                throw new InvalidLinkException("You must specify the id in order to perform a delete operation.");

            if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("customurlparams")))
                url = url + "?" + Context.GetInput("customurlparams");


            // No accept header is set, because the reply body is never read.
            AddVersionHeader(httpRequest);
            AddCustomHeaders(httpRequest);

            // Etag handling matches Update: the etag input or * is sent, unless useetags is off.
            bool useEtags = true;
            if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("useetags")))
                useEtags = BooleanParser.q(Context.GetInput("useetags"));

            if (useEtags)// default to the given etag, otherwise use *
            {
                if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("etag")))
                    httpRequest.SetHeader("If-Match", Context.GetInput("etag"));
                else
                    httpRequest.SetHeader("If-Match", "*");
            }

            if (apiMethod.Equals("POST"))
                SendPost(url, "", httpRequest);
            else
            {
                httpRequest.SetHeader("x-http-method", apiMethod);
                SendPost(url, "", httpRequest);
            }

            Context.SetOutput("success", "true");
            Context.SetOutput("id", Context.GetInput("id"));
            Context.Emit();
        }

        /// <summary>
        /// Sends a caller-built multipart $batch body and emits one result per response part: an
        /// error message, a success flag for an empty part, or the parsed payload.
        /// </summary>
        public void ExecuteBatch()
        {
            RestClient httpRequest = new RestClient(Context.GetSettings());

            AddCustomHeaders(httpRequest);
            string url = "";
            if (!PayloadUtil.IsNullOrEmpty(BaseUrl))
                url = BaseUrl + (BaseUrl.EndsWith("/") ? "" : "/") + "$batch";
            else
                url = Context.GetInput("url") + (Context.GetInput("url").EndsWith("/") ? "" : "/") + "$batch";

            if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("customurlparams")))
                url = url + "?" + Context.GetInput("customurlparams");

            // The continueonerror flag sets the Prefer header for version 4. It also decides below
            // whether a part's error is emitted or thrown.
            bool bContinueOnError = false;
            // continue-on-error
            if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("continueonerror")))
                bContinueOnError = PayloadUtil.ParseBool(Context.GetInput("continueonerror"), false);

            AddVersionHeader(httpRequest);
            // The Prefer header is sent only to version 4 services.
            if (ODataVersion >= 4 && bContinueOnError)
            {
                httpRequest.SetHeader("Prefer", "odata.continue-on-error=\"true\"");
            }

            string data = Context.GetInput("postdata");
            string batchGuid = Context.GetInput("batchid");

            // The boundary is batch_ followed by the batchid input, so batchid abc gives
            // boundary=batch_abc. The postdata input must already be a multipart body that uses
            // that same boundary.
            httpRequest.SetContentType("multipart/mixed; boundary=batch_" + batchGuid);

            string response = SendPost(url, data, httpRequest);
            BatchReader parser = new BatchReader();
            // BatchReader splits the response into parts, which are read back by index as bytes.
            parser.SetInput(response);
            parser.Parse();

            string responseType = "";

            ObjectList batchPartList = new ObjectList();
            // One responseType serves the whole batch. The first Content-Type line, across parts
            // in order, that mentions atom, xml or json sets it, and later lines are ignored. If
            // one line mentions both xml and json, json wins.
            for (int currentObj = 0; currentObj < parser.PartCount(); currentObj++)
            {
                // let's find the format of the response
                string currentPart = PayloadUtil.BytesToString(parser.GetPart(currentObj));
                string[] partLines = PayloadUtil.SplitByString(currentPart, "\r\n");
                for (int nextObj = 0; nextObj < partLines.Length; nextObj++)
                {
                    if (responseType.Equals("") && partLines[nextObj].StartsWith("Content-Type:"))
                    {
                        if (partLines[nextObj].IndexOf("atom") > 0 || partLines[nextObj].IndexOf("xml") > 0)
                            responseType = "atom";
                        if (partLines[nextObj].IndexOf("json") > 0)
                            responseType = "json";
                    }
                }

                // We want everything after the 2nd CRLF
                if (currentPart.IndexOf("\r\n\r\n") > -1)
                    batchPartList.Add(StringUtil.SubstringFrom(currentPart, currentPart.IndexOf("\r\n\r\n") + 2));
            }

            // Each stored body still starts with the second CRLF of the header separator. A part
            // with headers and no body is therefore stored as "\r\n" and reported as success
            // below. Parts with no blank line are never stored.
            for (int currentObj = 0; currentObj < batchPartList.Size(); currentObj++)
            {
                ODataResponseReader pVar = new ODataResponseReader(Context);

                string resp = (string)batchPartList.Get(currentObj);
                // Errors are detected using the batch-wide responseType and the current
                // ODataVersion.
                string respError = GetErrorMessage(resp, responseType);
                if (!PayloadUtil.IsNullOrEmpty(respError) && bContinueOnError)
                {
                    Context.SetOutput("error_message", respError);
                    Context.Emit();
                }
                else if (!PayloadUtil.IsNullOrEmpty(respError))
                    throw new InvalidLinkException(respError);
                else if (PayloadUtil.IsNullOrEmpty(resp) || resp.Equals("\r\n"))
                {
                    Context.SetOutput("success", "true");
                    Context.Emit();
                }
                else
                {
                    // Each data part is parsed with a new reader marked as a collection root.
                    pVar.IsCollectionRoot = true;
                    pVar.ProcessPayload(resp, responseType);
                }
            }
        }

        /// <summary>
        /// Reads the $links feed for one navigation property and parses the reply as XML. An entity
        /// …/Orders(1) with linkid Items is requested as …/Orders(1)/$links/Items. No accept or
        /// version header is added.
        /// </summary>
        public void LoadLinks(string entityUrl, string linkid)
        {
            RestClient httpRequest = new RestClient(Context.GetSettings());

            AddCustomHeaders(httpRequest);

            // building the url
            if (!entityUrl.EndsWith("/"))
                entityUrl += "/";

            // append the $links and find out what we have
            string url = entityUrl + "$links/" + linkid;
            string response = SendGet(url, httpRequest);

            LinkFeedParser parser = new LinkFeedParser(Context);
            parser.ParseXml(response);
        }

        /// <summary>
        /// Posts a uri element naming linkUrl to the entity's $links/id path, with the namespace
        /// chosen by version as in Insert. The reply is used only by SendPost's error handling.
        /// </summary>
        public void CreateLink(string entityUrl, string linkUrl, string id)
        {
            RestClient httpRequest = new RestClient(Context.GetSettings());

            httpRequest.SetContentType("application/xml");
            AddCustomHeaders(httpRequest);

            string url;
            // building the url
            if (!entityUrl.EndsWith("/"))
                entityUrl += "/";

            // append the $links and find out what we have
            url = entityUrl + "$links/" + id;

            string nsString = DataServicesNamespace;
            if (ODataVersion >= 4.0)
                nsString = AtomNamespace;

            string postdata =
                "<uri xmlns=\"" + nsString + "\">" + linkUrl + "</uri>";

            string httpGETResp1 = SendPost(url, postdata, httpRequest);

            Context.SetOutput("success", "true");
            Context.Emit();
        }

        /// <summary>
        /// Removes a link by sending DELETE to the entity's $links/ path plus an id. The id may be
        /// a bare segment or a full URL, in which case its last segment is used.
        /// </summary>
        public void DeleteLink(string entityUrl, string id)
        {
            RestClient httpRequest = new RestClient(Context.GetSettings());

            httpRequest.SetContentType("application/xml");
            AddCustomHeaders(httpRequest);

            // building the url
            if (!entityUrl.EndsWith("/"))
                entityUrl += "/";

            // append the $links and find out what we have
            string url = entityUrl + "$links/";

            // A trailing slash is dropped before the last segment is taken, so …/Items(5)/ becomes
            // …/Items(5) and then Items(5).
            if (id.EndsWith("/"))
                id = StringUtil.SubstringBetween(id, 0, id.Length - 1);

            // if a url was entered, grab the ID from it.
            if (id.StartsWith("http"))
                id = StringUtil.SubstringBetween(id, id.LastIndexOf('/') + 1, id.Length);

            url = url + id;           

            // The client's Delete is called directly, not through SendPost, so no token refresh,
            // version detection or error-message extraction happens here.
            string httpGETResp1 = httpRequest.Delete(url);

            Context.SetOutput("success", "true");
            Context.Emit();
        }

        /// <summary>
        /// make sure we have a url entered, otherwise throw an exception
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        string ValidateUrl(string url)
        {
            if (url.ToLower().IndexOf("https://") == -1 && url.ToLower().IndexOf("http://") == -1)
                throw new InvalidLinkException("The url must be a valid http or https url.");

            return url;
        }

        /// <summary>
        /// Builds a request URL from rootUrl and the inputs, with caption choosing the shape.
        /// metadata appends $metadata, insert appends the encoded entity set, and search, id and
        /// entityhref build a query string. Any other caption yields an empty string.
        /// </summary>
        public string BuildUrl(string rootUrl, string caption)
        {
            string url = ValidateUrl(rootUrl);
            string url1 = "";
            // id and entityhref roots are complete resource URLs, so no slash is added before
            // their query string.
            if (!url.EndsWith("/") && !caption.Equals("id") && !caption.Equals("entityhref"))
                url += "/";

            if (caption.Equals("metadata"))
            {
                url1 = url + "$metadata";
                // customurlparams follows a question mark for metadata and insert, but is appended
                // with no separator in the query-building branch.
                if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("customurlparams")))
                    url1 = url1 + "?" + Context.GetInput("customurlparams");
            }
            else if (caption.Equals("insert"))
            {
                url1 = url + EncodeUrl(Context.GetInput("entityset"));
                if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("customurlparams")))
                    url1 = url1 + "?" + Context.GetInput("customurlparams");
            }
            else if (caption.Equals("search") || caption.Equals("id") || caption.Equals("entityhref"))
            {
                // the user has specified a directurl, use it now.
                if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("directurl")))
                    return ValidateUrl(Context.GetInput("directurl"));

                // this will build each item in the url and prep the data.
                string rooturl = "";
                string expand = "";
                // A leading Inline marker is removed from expand, along with each ,Inline sequence
                // later in the text, before it is encoded as $expand.
                if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("expand")))
                {
                    expand = Context.GetInput("expand");
                    if (expand.StartsWith("Inline"))
                    {
                        expand = StringUtil.SubstringBetween(expand, 6, expand.Length);
                        expand = PayloadUtil.Replace(expand, ",Inline", "");
                    }
                }

                string count = Context.GetInput("count");

                if (caption.Equals("id"))
                {
                    // For id, only expand, the custom options and skiptoken follow the question
                    // mark. The filtering and paging options are not added.
                    rooturl = url + "?";
                }
                else
                {
                    if (caption.Equals("entityhref"))
                    {
                        rooturl = url;
                    }
                    else
                    {
                        // search requires entityset unless a directurl was given.
                        if (PayloadUtil.IsNullOrEmpty(Context.GetInput("entityset")))
                            throw new InvalidLinkException("Either specify a directurl, or enter the entityset and url to the Odata services file.");

                        rooturl = url + EncodeUrl(Context.GetInput("entityset"));
                    }

                    // countonly targets the /$count path and leaves out orderby, skip, top and
                    // expand, since only a number comes back.
                    if (!PayloadUtil.IsNullOrEmpty(count) && count.ToLower().Equals("countonly"))
                        rooturl += "/$count";

                    rooturl += "?";
                    // inlinecount asks for the total together with the items: $count=true at
                    // version 4, and $inlinecount=allpages before it.
                    if (!PayloadUtil.IsNullOrEmpty(count) && count.ToLower().Equals("inlinecount"))
                    {
                        if (ODataVersion >= 4.0)
                            rooturl += "$count=true&";
                        else
                            rooturl += "$inlinecount=allpages&";
                    }

                    // select is used only when shorter than 1000 characters, and its spaces are
                    // removed first, so "Name, Price" becomes Name,Price before encoding.
                    if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("select")))
                        if (Context.GetInput("select").Length < 1000)
                            rooturl += "$select=" + EncodeUrl(PayloadUtil.Replace(Context.GetInput("select"), " ", "")) + "&";

                    // filter is encoded with its spaces kept, unlike select, skip and top.
                    if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("filter")))
                        rooturl += "$filter=" + EncodeUrl(Context.GetInput("filter")) + "&";

                    if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("orderby")) && !count.ToLower().Equals("countonly"))
                        rooturl += "$orderby=" + EncodeUrl(Context.GetInput("orderby")) + "&";

                    if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("skip")) && !count.ToLower().Equals("countonly"))
                        rooturl += "$skip=" + EncodeUrl(PayloadUtil.Replace(Context.GetInput("skip"), " ", "")) + "&";

                    if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("top")) && !count.ToLower().Equals("countonly"))
                        rooturl += "$top=" + EncodeUrl(PayloadUtil.Replace(Context.GetInput("top"), " ", "")) + "&";
                }

                if (!PayloadUtil.IsNullOrEmpty(expand) && !count.ToLower().Equals("countonly"))
                    rooturl += "$expand=" + EncodeUrl(expand) + "&";

                // customqueryoptions is appended raw after one leading ampersand is removed.
                if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("customqueryoptions")))
                {
                    string co = Context.GetInput("customqueryoptions");
                    if (co.StartsWith("&"))
                        co = StringUtil.SubstringBetween(co, 1, co.Length);
                    rooturl += co;
                }

                // customurlparams and skiptoken are appended raw with no separator, so they must
                // bring their own leading ampersand when other options come before them.
                if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("customurlparams")))
                    rooturl += Context.GetInput("customurlparams");

                if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("skiptoken")))
                    rooturl += Context.GetInput("skiptoken");

                // Only one trailing ampersand is trimmed, and a URL with no options keeps its
                // trailing question mark. At version 4, root …/svc/ with entityset Orders, count
                // inlinecount and top 10 gives …/svc/Orders?$count=true&$top=10.
                if (rooturl.EndsWith("&"))
                    rooturl = StringUtil.SubstringBetween(rooturl, 0, rooturl.Length - 1);

                url1 = rooturl;
            }

            return url1;
        }

        /// <summary>
        /// Encodes a value with UrlEncoder in the same mode that DecodeUrl uses, and returns the
        /// encoded bytes as a string.
        /// </summary>
        string EncodeUrl(string query)
        {
            UrlEncoder httpEncode = new UrlEncoder();
            httpEncode.SetMode(3);
            httpEncode.SetDecodedData(query);
            httpEncode.Encode();
            string newurl = PayloadUtil.BytesToString(httpEncode.GetEncodedData());
            return newurl;
        }

        /// <summary>
        /// Reverses EncodeUrl. Insert uses it to show a readable URL in its error message.
        /// </summary>
        string DecodeUrl(string query)
        {
            UrlEncoder httpEncode = new UrlEncoder();
            httpEncode.SetMode(3);
            httpEncode.SetEncodedData(query);
            httpEncode.Decode();
            string newurl = PayloadUtil.BytesToString(httpEncode.GetDecodedData());

            return newurl;
        }

        /// <summary>
        /// Sends a GET on the given client, adding a cookie and an OAuth Authorization header when
        /// the inputs call for them. It then updates ODataVersion from the response and returns the
        /// decoded body. Failures become InvalidLinkException carrying the service's own error text
        /// when that can be extracted, and an empty body also throws.
        /// </summary>
        string SendGet(string url, RestClient httpRequest)
        {
            string httpGETResp1 = "";

            httpRequest.SetUrl(url);

            try
            {
                //  smart integration with Sharepoint Cookies.
                string cookies1 = Context.GetInput("cookies");
                if (!PayloadUtil.IsNullOrEmpty(cookies1))
                {
                    // The cookie value is everything after the nine characters of SPOIDCRL=, up to
                    // the end of the cookies input.
                    int n = cookies1.IndexOf("SPOIDCRL=");
                    if (n > -1)
                        httpRequest.SetCookie("SPOIDCRL", StringUtil.SubstringFrom(cookies1, n + 9));
                }

                // Refresh access token, if necessary
                if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("token")) || !PayloadUtil.IsNullOrEmpty(Context.GetInput("oauthaccesstoken")))
                {
                    // Either token input triggers a refresh from the connection info merged with
                    // the settings. The Authorization value is then computed for GET on this exact
                    // URL.
                    ConnectionInfo authorizationNode = Context.GetConnectionInfo();
                    PayloadUtil.ApplySettings(Context.GetSettings(), authorizationNode, false);
                    OAuthHelper.RefreshToken(authorizationNode);
                    OAuthClient valuesNode = OAuthClient.FromConnection(authorizationNode);

                    Boolean lowerCaseBearerToken = PayloadUtil.ParseBool(Context.GetInput("UseLowerCaseForBearerToken"), false);
                    string authorization = OAuthHelper.GetAuthorization(valuesNode, "GET", url);
                    // With UseLowerCaseForBearerToken set, only the first letter changes, so
                    // "Bearer abc" becomes "bearer abc".
                    if (lowerCaseBearerToken && authorization.StartsWith("Bearer"))
                    {
                        authorization = "b" + StringUtil.SubstringFrom(authorization, 1);
                    }
                    httpRequest.SetHeader("Authorization", authorization);
                }

                httpGETResp1 = httpRequest.Get();
                // Version detection runs only after a successful GET.
                DetectVersion(httpRequest);
            }
            catch (Exception e)
            {
                // On failure the response text is checked for a structured OData error first. Only
                // if none is found is the exception's own message used.
                httpGETResp1 = httpRequest.ResponseText();
                if (!PayloadUtil.IsNullOrEmpty(httpGETResp1) && !GetErrorMessage(httpGETResp1, httpRequest.ContentType()).Equals(""))
                    throw new InvalidLinkException(GetErrorMessage(httpGETResp1, httpRequest.ContentType()));

                string message = e.Message;
                throw new InvalidLinkException(message);
            }
            finally
            {
                // The client is closed on every path, including the exception paths.
                if (!httpRequest.IsClosed())
                    httpRequest.Close();
            }

            // The body is decoded again from the raw bytes, with the charset input when given and
            // otherwise by DecodeResponse, replacing the string returned by Get.
            if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("charset")))
            {
                httpGETResp1 = PayloadUtil.DecodeWithCharset(httpRequest.ResponseBytes(), Context.GetInput("charset"));
                this.Charset = Context.GetInput("charset");
            }
            else
            {
                httpGETResp1 = PayloadUtil.DecodeResponse(httpRequest.ResponseBytes());
            }

            if (httpGETResp1 == null || httpGETResp1.Equals(""))
                throw new InvalidLinkException("Unable to get data from " + url);

            return httpGETResp1;

        }

        /// <summary>
        /// POST counterpart of SendGet. It refreshes and stores OAuth tokens when a token input is
        /// given, sends postdata, and turns failures into InvalidLinkException the same way. Unlike
        /// SendGet it sets no cookie, accepts an empty body, and returns the string from Post
        /// unless a charset input asks for a new decode.
        /// </summary>
        string SendPost(string url, string postdata, RestClient httpRequest)
        {

            string httpGETResp1 = "";

            try
            {
                // Refresh access token, if necessary
                if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("token")) || !PayloadUtil.IsNullOrEmpty(Context.GetInput("oauthaccesstoken")))
                {
                    ConnectionInfo authorizationNode = Context.GetConnectionInfo();
                    authorizationNode.LoadSettings(Context.GetSettings());
                    OAuthClient valuesNode = OAuthClient.FromConnection(authorizationNode);
                    OAuthHelper.RefreshToken(authorizationNode);

                    // Refreshed tokens are written back through the context before the
                    // Authorization header is computed for POST on this URL.
                    valuesNode.StoreTokens(Context);
                    httpRequest.SetHeader("Authorization", OAuthHelper.GetAuthorization(valuesNode, "POST", url));
                }

                httpRequest.SetUrl(url);
                httpRequest.SetPostData(postdata);
                httpGETResp1 = httpRequest.Post(url);

                DetectVersion(httpRequest);
            }
            catch (Exception e)
            {
                httpGETResp1 = httpRequest.ResponseText();
                // With no response content type, the instance Format is used lower-cased, so JSON
                // becomes json, which GetErrorMessage recognises by its json substring.
                string format = PayloadUtil.IsNullOrEmpty(httpRequest.ContentType()) ? Format.ToLower() : httpRequest.ContentType();
                if (!PayloadUtil.IsNullOrEmpty(httpGETResp1) && !GetErrorMessage(httpGETResp1, format).Equals(""))
                    throw new InvalidLinkException(GetErrorMessage(httpGETResp1, format));

                string message = e.Message;
                throw new InvalidLinkException(message);
            }
            finally
            {
                if (!httpRequest.IsClosed())
                    httpRequest.Close();
            }

            if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("charset")))
            {
                httpGETResp1 = PayloadUtil.DecodeWithCharset(httpRequest.ResponseBytes(), Context.GetInput("charset"));
            }
    
            return httpGETResp1;
        }

        /// <summary>
        /// Sets ODataVersion from the first response header named OData-Version or
        /// DataServiceVersion, compared case-insensitively. With neither header present, the
        /// version stays as it was and only a log line is written.
        /// </summary>
        private void DetectVersion(RestClient httpRequest)
        {
            Log(8, "Setting ODataVersion based on response headers.");

            bool found = false;
            if (httpRequest.ResponseHeaders() != null)
            {
                KeyEnumerator ienumerator1 = httpRequest.ResponseHeaders().Keys();
                while (ienumerator1.HasNext())
                {
                    string currentKey = (string)ienumerator1.Next();
                    if (StringUtil.EqualsIgnoreCase(currentKey, "OData-Version") || StringUtil.EqualsIgnoreCase(currentKey, "DataServiceVersion"))
                    {
                        string value = (string)httpRequest.ResponseHeaders().Get(currentKey);
                        if (value.EndsWith(";")) // DataServiceVersion: 4.0;
                            value = StringUtil.SubstringBetween(value, 0, value.Length - 1);
                        Log(8, "Setting ODataVersion based on header " + currentKey + " to value : '" + value + "'");
                        SetVersion(value);
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
                Log(8, "Unable to locate an appropriate header in the response to auto detect the OData Version from out of " + httpRequest.ResponseHeaders().Size() + " headers.");
        }

        /// <summary>
        /// We only want to verify if this is a JSON or XML response, we don't want to
        /// Parse every item as it will take too long.
        /// </summary>
        /// <param name="question"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        string GetErrorMessage(string question, string format)
        {
            string errorMessage = "";
            try
            {
                // Any format containing json, in any letter case, is read as JSON. Everything
                // else, including an empty format, is tried as XML.
                if (!PayloadUtil.IsNullOrEmpty(format) && format.ToLower().Contains("json")) //JSON.
                {
                    JsonTokenizer jsonParser = new JsonTokenizer();
                    jsonParser.Parse(question);
                    // The error paths differ by version: below 4 the text sits at
                    // odata.error/message/value, and at 4 at error/message. A version 4 body whose
                    // error.message is Bad key yields "Server reported error: Bad key".
                    if (ODataVersion < 4.0)
                    {
                        if (jsonParser.HasXPath("/json/odata.error/message/value"))
                        {
                            jsonParser.SetXPath("/json/odata.error/message/value");
                            errorMessage = "Server reported error: " + this.TrimQuotes(PayloadUtil.UnescapeJson(jsonParser.GetText()));
                            // innererror/value is preferred over innererror/message, and inner
                            // text is appended only when non-empty.
                            if (jsonParser.HasXPath("/json/odata.error/innererror/value"))
                            {
                                jsonParser.SetXPath("/json/odata.error/innererror/value");
                                if (!PayloadUtil.IsNullOrEmpty(jsonParser.GetText()))
                                    errorMessage = errorMessage + " Inner Exception: " + this.TrimQuotes(PayloadUtil.UnescapeJson(jsonParser.GetText()));
                            }
                            else if (jsonParser.HasXPath("/json/odata.error/innererror/message"))
                            {
                                jsonParser.SetXPath("/json/odata.error/innererror/message");
                                if (!PayloadUtil.IsNullOrEmpty(jsonParser.GetText()))
                                    errorMessage = errorMessage + " Inner Exception: " + this.TrimQuotes(PayloadUtil.UnescapeJson(jsonParser.GetText()));
                            }
                        }
                    }
                    else
                    {
                        if (jsonParser.HasXPath("/json/error/message"))
                        {
                            jsonParser.SetXPath("/json/error/message");
                            errorMessage = "Server reported error: " + this.TrimQuotes(PayloadUtil.UnescapeJson(jsonParser.GetText()));
                            if (jsonParser.HasXPath("/json/error/innererror/value"))
                            {
                                jsonParser.SetXPath("/json/error/innererror/value");
                                if (!PayloadUtil.IsNullOrEmpty(jsonParser.GetText()))
                                    errorMessage = errorMessage + " Inner Exception: " + this.TrimQuotes(PayloadUtil.UnescapeJson(jsonParser.GetText()));
                            }
                            else if (jsonParser.HasXPath("/json/error/innererror/message"))
                            {
                                jsonParser.SetXPath("/json/error/innererror/message");
                                if (!PayloadUtil.IsNullOrEmpty(jsonParser.GetText()))
                                    errorMessage = errorMessage + " Inner Exception: " + this.TrimQuotes(PayloadUtil.UnescapeJson(jsonParser.GetText()));
                            }
                        }
                    }
                }
                else //XML
                {
                    XmlParser parsedxml = new XmlParser();
                    // The outer and inner messages are appended independently, so an inner message
                    // can appear without the outer prefix.
                    parsedxml.SetConfig("ResolveXPathOnSet=true");
                    parsedxml.Parse(question);

                    if (parsedxml.HasXPath("/error/message"))
                    {
                        parsedxml.SetXPath("/error/message");
                        errorMessage = errorMessage + "Server reported error: " + PayloadUtil.UnescapeXml(parsedxml.GetText());
                    }

                    if (parsedxml.HasXPath("/error/innererror/message"))
                    {
                        parsedxml.SetXPath("/error/innererror/message");
                        errorMessage = errorMessage + " Inner Exception: " + PayloadUtil.UnescapeXml(parsedxml.GetText());
                    }
                }
            }
            catch (Exception)
            { }

            // Parse failures are swallowed. A body that is not an OData error, or not parseable,
            // yields an empty string, which the callers treat as no error.
            return errorMessage;
        }

        /// <summary>
        /// Returns true only when the current element has an attribute named null whose value is
        /// true. A null attribute with any other value, or no such attribute, gives false.
        /// </summary>
        protected internal bool ContainsTrueValue(XmlParser xmlData)
        {
            bool validResponse = false;
            for (int i = 0; i < xmlData.AttributeCount(); i++)
            {
                if (xmlData.AttributeName(i).Equals("null"))
                {
                    if (xmlData.AttributeValue(i).Equals("true"))
                        validResponse = true;
                    else
                        break;
                }
            }

            return validResponse;
        }

        /// <summary>
        /// Joins every link input in order. The first is written with no separator; later ones
        /// follow a CRLF for ATOM, or a comma and CRLF otherwise. No links gives an empty string,
        /// which the callers check before inserting anything.
        /// </summary>
        string BuildLinks(ActionContext apidata, string format)
        {
            DescriptionBuilder resultxml = new DescriptionBuilder();

            for (int i = 0; i < apidata.GetInputCount("link"); i++)
            {
                if (resultxml.Length() > 0 && format.Equals("ATOM"))
                    resultxml.Append("\r\n");
                else if (resultxml.Length() > 0)
                    resultxml.Append(",\r\n");

                resultxml.Append(apidata.GetInputAt("link", i));
            }

            return resultxml.ToString();
        }

        /// <summary>
        /// Sorts the parallel propertyname, propertytype and propertyvalue inputs, matched by
        /// index, into Properties and ComplexTypes. In each ODataProperty, Value holds the property
        /// name, Key the type and Kind the value text. The type and name decide the bucket:
        /// #Collection( types, dotted names with non-Edm types, other non-Edm types, and plain Edm
        /// types.
        /// </summary>
        protected internal void ParseProperties()
        {
            int propertyNames = Context.GetInputCount("propertyname");
            int propertyValues = Context.GetInputCount("propertyvalue");
            int propertyTypes = Context.GetInputCount("propertytype");

            // They are equal, let's add the properties in one by one
            if (propertyNames == propertyValues && propertyValues == propertyTypes)
            {
                // All three input counts must match. Otherwise nothing is parsed and the else
                // branch throws.
                for (int i = 0; i < propertyNames; i++)
                {
                    ODataProperty propertyValue = new ODataProperty();

                    string propertyName = Context.GetInputAt("propertyname", i);
                    string propertyType = Context.GetInputAt("propertytype", i);
                    propertyValue.Kind = Context.GetInputAt("propertyvalue", i);

                    // A type starting with #Collection( keeps its raw value, which the body
                    // builders write without escaping.
                    if (propertyType.IndexOf("#Collection(") == 0)
                    {
                        propertyValue.Value = propertyName;
                        propertyValue.Key = propertyType;
                        Properties.Put(propertyValue.Value, propertyValue);
                    }
                    else if (propertyType.IndexOf("Edm.") != 0 && propertyName.IndexOf('.') > 0)
                    {
                        // A complex member has a non-Edm type and a dot in its name. For name
                        // Address.City and type NS.Address.Edm.String, the prefix is NS.Address.
                        // and the name does not start with it. The group is then Address, the
                        // member City, its Key Edm.String and the group label NS.Address.
                        string propertyPrefix = StringUtil.SubstringBetween(propertyType, 0, propertyType.IndexOf("Edm."));
                        //this is a complex type
                        NamedItemList complexType = new NamedItemList();

                        // A name that repeats the type's prefix, such as NS.Address.Home.City, has
                        // the prefix removed first, giving group Home and member City.
                        if (propertyName.StartsWith(propertyPrefix))
                        {
                            string str1 = StringUtil.SubstringFrom(propertyName, propertyPrefix.Length);
                            propertyValue.Value = StringUtil.SubstringFrom(str1, str1.IndexOf('.') + 1);
                            complexType.Name = StringUtil.SubstringBetween(str1, 0, str1.IndexOf('.'));
                        }
                        else
                        {
                            propertyValue.Value = StringUtil.SubstringFrom(propertyName, propertyName.IndexOf('.') + 1);
                            complexType.Name = StringUtil.SubstringBetween(propertyName, 0, propertyName.IndexOf('.'));
                        }

                        propertyValue.Key = StringUtil.SubstringFrom(propertyType, propertyType.IndexOf("Edm."));

                        // A member name that already exists in the group throws. A new member
                        // joins the existing group, which keeps the label set by its first member.
                        if (ComplexTypes.ContainsKey(complexType.Name))
                        {
                            // we already have a complex type added by the same name
                            if (((NamedItemList)ComplexTypes.Get(complexType.Name)).Items.ContainsKey(propertyValue.Value))
                                throw new InvalidLinkException("Detected an attempt to insert an invalid Complex Type.");

                            ((NamedItemList)ComplexTypes.Get(complexType.Name)).Items.Put(propertyValue.Value, propertyValue);
                        }
                        else
                        {
                            complexType.Label = StringUtil.SubstringBetween(propertyType, 0, propertyType.IndexOf("Edm.") - 1);
                            complexType.Items.Put(propertyValue.Value, propertyValue);
                            ComplexTypes.Put(complexType.Name, complexType);
                        }
                    }
                    else if (propertyType.IndexOf("Edm.") != 0) // this is an unrecognized type, they might have made a mistake.  Let's attempt to fix it.
                    {
                        if (Format.Equals("JSON"))
                        {
                            propertyValue.Kind = Context.GetInputAt("propertyvalue", i);
                        }
                        // A non-Edm type on a name without a dot is stored in ComplexTypes under
                        // the property name, and its value is later written raw. A type such as
                        // NS.Color.Edm.Int32 is cut back to NS.Color.
                        propertyValue.Value = propertyName;
                        propertyValue.Key = propertyType.IndexOf(".Edm.") < 0 ? propertyType
                            : StringUtil.SubstringBetween(propertyType, 0, propertyType.IndexOf(".Edm."));
                        ComplexTypes.Put(propertyValue.Value, propertyValue);
                    }
                    else //regular propertytype
                    {
                        // Edm-typed properties go into Properties, and a repeated name throws
                        // instead of overwriting.
                        propertyValue.Value = Context.GetInputAt("propertyname", i);
                        propertyValue.Key = Context.GetInputAt("propertytype", i);
                        if (Properties.ContainsKey(propertyValue.Value))
                            throw new InvalidLinkException("Two properties cannot have the same name.");

                        Properties.Put(propertyValue.Value, propertyValue);
                    }
                }
            }
            else
            {
            	throw new InvalidLinkException("The number of property names, values, and types are not equal." + " " + propertyNames + propertyValues + propertyTypes);
            }
        }

        /// <summary>
        /// Writes one property as an indented d: element with an m:type attribute. An empty value
        /// gives an m:null element whatever the type, dates and times are reformatted first, and a
        /// type outside the listed Edm names throws.
        /// </summary>
        string ToXmlProperty(ODataProperty property, string spaces)
        {
            string xml = "";

            if (property.Kind.Equals(""))
            {
                xml = spaces + "<d:" + property.Value + " m:null=\"true\"/>\r\n";
            }
            else if (property.Key.Equals("Edm.String") || property.Key.Equals("Edm.Binary") ||
                     property.Key.Equals("Edm.Duration") ||property.Key.Equals("") || property.Key.Equals("Edm.Decimal") || 
                     property.Key.Equals("Edm.Double") || property.Key.Equals("Edm.Single") ||
                     property.Key.Equals("Edm.Guid") || property.Key.Equals("Edm.Int16") || property.Key.Equals("Edm.Int32") ||
                     property.Key.Equals("Edm.Int64") || property.Key.Equals("Edm.SByte") || property.Key.Equals("Edm.Byte"))
            {
                // For these types, and for an empty type, the value is only XML-escaped. An empty
                // type writes m:type="".
                xml = spaces + "<d:" + property.Value + " m:type=\"" + property.Key + "\">" + PayloadUtil.EscapeXml(property.Kind) + "</d:" + property.Value + ">\r\n";
            }
            else if (property.Key.Equals("Edm.Boolean"))
            {
                // Boolean values are lower-cased, so True becomes true.
                xml = spaces + "<d:" + property.Value + " m:type=\"Edm.Boolean\">" + PayloadUtil.EscapeXml(property.Kind.ToLower()) + "</d:" + property.Value + ">\r\n";
            }
            else if (property.Key.Equals("Edm.DateTime") || property.Key.Equals("Edm.DateTimeOffset"))
            {
                // DateTime and DateTimeOffset values are parsed and printed with the static
                // DateTimeFormat pattern.
                xml = spaces + "<d:" + property.Value + " m:type=\"" + property.Key + "\">" + PayloadUtil.EscapeXml(FormatDateTime(property.Kind)) + "</d:" + property.Value + ">\r\n";
            }
            else if (property.Key.Equals("Edm.Date"))
            {
                xml = spaces + "<d:" + property.Value + " m:type=\"" + property.Key + "\">" + PayloadUtil.EscapeXml(FormatDate(property.Kind)) + "</d:" + property.Value + ">\r\n";
            }
            else if (property.Key.Equals("Edm.Time") || property.Key.Equals("Edm.TimeOfDay"))
            {
                xml = spaces + "<d:" + property.Value + " m:type=\"" + property.Key + "\">" + PayloadUtil.EscapeXml(this.FormatTime(property.Kind)) + "</d:" + property.Value + ">\r\n";
            }
            else
                throw new InvalidLinkException("The type " + property.Key + " is not a recognized type. Please choose from the available types listed on " + (ODataVersion >= 4.0 ? "http://docs.oasis-open.org/odata/odata/v4.0/odata-v4.0-part3-csdl.html" : "http://www.odata.org/documentation/odata-version-3-0/common-schema-definition-language-csdl"));

            return xml;
        }

        /// <summary>
        /// JSON counterpart of ToXmlProperty. It writes name: value using the same type list, with
        /// Boolean in the main group. An empty value gives null, dates and times are reformatted
        /// and quoted, and other types throw.
        /// </summary>
        string ToJsonProperty(ODataProperty property, string spaces)
        {
            string xml = "";

            if (property.Kind.Equals(""))
            {
                xml = spaces + PayloadUtil.QuoteJson(property.Value) + ": null";
            }
            else if (property.Key.Equals("Edm.String") || property.Key.Equals("Edm.Binary") ||
                     property.Key.Equals("Edm.Duration") ||property.Key.Equals("") || property.Key.Equals("Edm.Decimal") || 
                     property.Key.Equals("Edm.Double") || property.Key.Equals("Edm.Single") ||
                     property.Key.Equals("Edm.Guid") || property.Key.Equals("Edm.Int16") || property.Key.Equals("Edm.Int32") ||
                     property.Key.Equals("Edm.Int64") || property.Key.Equals("Edm.SByte") || property.Key.Equals("Edm.Byte") ||
                     property.Key.Equals("Edm.Boolean"))
            {
                // Because && binds tighter than ||, isBool is true for String, Binary, Duration,
                // Guid and an empty type. It is also true for the values NaN, INF and -INF under
                // any listed type. It is false for Boolean and numeric types with ordinary values,
                // so Edm.Int32 with 5 gives false and Edm.Double with NaN gives true. It goes to
                // ToJsonValue with the value.
                bool isBool = !property.Key.Equals("Edm.Boolean") &&
                              !property.Key.Equals("Edm.Byte") &&
                              !property.Key.Equals("Edm.SByte") &&
                              !property.Key.Equals("Edm.Int16") &&
                              !property.Key.Equals("Edm.Int32") &&
                              !property.Key.Equals("Edm.Int64") &&
                              !property.Key.Equals("Edm.Single") &&
                              !property.Key.Equals("Edm.Double") &&
                              !property.Key.Equals("Edm.Decimal") ||
                              (property.Kind.Equals("NaN") || property.Kind.Equals("INF") || property.Kind.Equals("-INF"));
                if (!isBool && PayloadUtil.IsNullOrEmpty(property.Kind)) {
                    property.Kind = "null";
                }
                xml = spaces + PayloadUtil.QuoteJson(property.Value) + ": " + PayloadUtil.ToJsonValue(property.Kind, isBool);
            }
            else if (property.Key.Equals("Edm.DateTime") || property.Key.Equals("Edm.DateTimeOffset"))
            {
                xml = spaces + PayloadUtil.QuoteJson(property.Value) + ": " + PayloadUtil.QuoteJson(FormatDateTime(property.Kind));
            }
            else if (property.Key.Equals("Edm.Date"))
            {
                xml = spaces + PayloadUtil.QuoteJson(property.Value) + ": " + PayloadUtil.QuoteJson(FormatDate(property.Kind));
            }
            else if (property.Key.Equals("Edm.Time") || property.Key.Equals("Edm.TimeOfDay"))
            {
                xml = spaces + PayloadUtil.QuoteJson(property.Value) + ": " + PayloadUtil.QuoteJson(this.FormatTime(property.Kind));
            }
            else
                throw new InvalidLinkException("The type " + property.Key + " is not a recognized type. Please choose from the available types listed on "+ (ODataVersion >= 4.0 ? "http://docs.oasis-open.org/odata/odata/v4.0/odata-v4.0-part3-csdl.html" : "http://www.odata.org/documentation/odata-version-3-0/common-schema-definition-language-csdl"));

            return xml;
        }

        /// <summary>
        /// Strips one pair of surrounding double quotes, so "abc" becomes abc. A lone quote
        /// character is left as it is because of the length check.
        /// </summary>
        public string TrimQuotes(string data)
        {
            string newdata;

            // OK, some services return data wrapped in double quotes...
            if (data.StartsWith("\"") && data.EndsWith("\"") && data.Length > 1)
                newdata = StringUtil.SubstringBetween(data, 1, data.Length - 1);
            else
                newdata = data;

            return newdata;
        }

        /// <summary>
        /// Converter parses the input text, and the result is printed with DateTimeFormat, which
        /// the constructor may have replaced from an input.
        /// </summary>
        protected internal string FormatDateTime(string data)
        {
            string newdate = Converter.Parse(data).Format(DateTimeFormat);

            return newdate;

        }

        protected internal string FormatDate(string data)
        {
            return Converter.Parse(data).Format(DateFormat);
        }

        /// <summary>
        /// No method here changes TimeFormat, so times print with its default HH:mm:ss pattern.
        /// </summary>
        protected internal string FormatTime(string time)
        {
            return Converter.Parse(time).Format(TimeFormat);
        }

        /// <summary>
        /// An ATOM, XML or empty Format asks for the ATOM, service and plain XML types. Anything
        /// else asks for JSON with full metadata at version 4, or verbose JSON below it.
        /// </summary>
        private void AddAcceptHeader(RestClient httpRequest)
        {
            if (Format.Equals("ATOM") || Format.Equals("XML") || Format.Equals(""))
            {
                httpRequest.SetHeader("accept", "application/atom+xml,application/atomsvc+xml,application/xml");
            }
            else
            {
                if (ODataVersion >= 4.0)
                    httpRequest.SetHeader("accept","application/json;odata.metadata=full");
                else
                    httpRequest.SetHeader("accept", "application/json;odata=verbose");
            }
        }

        /// <summary>
        /// Version 4 and above sends OData-MaxVersion 4.0, versions from 3 up to 4 send
        /// MaxDataServiceVersion 3.0, and below 3 no version header is sent.
        /// </summary>
        private void AddVersionHeader(RestClient httpRequest)
        {
            Log(8, "Setting ODataVersion Header. Detected Version: " + ODataVersion);

            if (ODataVersion >= 4)
                httpRequest.SetHeader("OData-MaxVersion", "4.0");
            else if (ODataVersion >= 3 && ODataVersion < 4)
                httpRequest.SetHeader("MaxDataServiceVersion", VersionToHeader(ODataVersion));
        }

        /// <summary>
        /// Maps a version to header text, with 4 and up giving 4.0. Below 4 the branches compare
        /// the ODataVersion field; with the value AddVersionHeader passes in, 3.5 gives 3.0, 2.0
        /// gives 2.0 and 1.0 gives 1.0.
        /// </summary>
        public string VersionToHeader(double version)
        {
            string returnVersion = "4.0";

            if (version >= 4)
                returnVersion = "4.0";
            else if (ODataVersion >= 3 && ODataVersion < 4)
                returnVersion = "3.0";
            else if (ODataVersion >= 2 && ODataVersion < 3)
                returnVersion = "2.0";
            else
                returnVersion = "1.0";

            return returnVersion;
        }

        /// <summary>
        /// Stored as given. Query adds a trailing slash later, while Read and BuildUrl add one only
        /// to their local copies.
        /// </summary>
        public void SetBaseUrl(string baseUrl)
        {
            BaseUrl = baseUrl;
        }

        /// <summary>
        /// Empty text leaves ODataVersion unchanged. Otherwise the text is parsed with the en-US
        /// culture, so 4.0 is read with a period as the decimal mark.
        /// </summary>
        public void SetVersion(string value)
        {
            if (!PayloadUtil.IsNullOrEmpty(value))
            {
                ODataVersion = PayloadUtil.ParseNumber(value, 3.0, new System.Globalization.CultureInfo("en-US", false));
                Log(8, "Detected ODataVersion set to: " + ODataVersion);
            }
        }

        public void SetFormat(string format)
        {
            // Only JSON or ATOM in any case is accepted, and stored in upper case. Other
            // values leave Format unchanged, and later checks compare against the upper-case
            // strings.
            if (format.ToUpper().Equals("JSON") || format.ToUpper().Equals("ATOM"))
                Format = format.ToUpper();
        }

        /// <summary>
        /// Each line of customheaders in the form Name: value becomes a header, with carriage
        /// returns removed first so CRLF-separated lines work. The text after the first colon is
        /// used unchanged, so "Accept: text/plain" sets the value " text/plain" with its leading
        /// space. Lines with no colon, starting with a colon, or with nothing after it are skipped.
        /// </summary>
        void AddCustomHeaders(RestClient httpRequest)
        {
            if (!PayloadUtil.IsNullOrEmpty(Context.GetInput("customheaders")))
            {
                string[] customheaders = PayloadUtil.SplitByChar(Context.GetInput("customheaders"), '\n');
                for (int i = 0; i < customheaders.Length; i++)
                {
                    customheaders[i] = customheaders[i].Replace("\r", "");
                    int colon = customheaders[i].IndexOf(':');
                    if (colon > 0 && customheaders[i].Length > colon + 1)
                        httpRequest.SetHeader(customheaders[i].Substring(0, colon), customheaders[i].Substring(colon + 1));
                }
            }
        }

        /// <summary>
        /// Writes only when both the logfile and verbosity inputs are set and verbosity is at least
        /// level. Every call here uses level 8, so verbosity 8 or more is needed. The message is
        /// written at the verbosity value, not at level.
        /// </summary>
        protected internal void Log(int level, string message)
        {
            if (PayloadUtil.IsNullOrEmpty(Context.GetInput("logfile")) || PayloadUtil.IsNullOrEmpty(Context.GetInput("verbosity")) || PayloadUtil.ParseNumber(Context.GetInput("verbosity"), 1) < level)
                return;
            Logger.GetLogger(Context.GetInput("logfile")).Write(PayloadUtil.ParseNumber(Context.GetInput("verbosity"), 1), message);
        }

        /// <summary>
        /// Static defaults shared by every instance, which the constructor may replace for
        /// DateTimeFormat and DateFormat. The date-time pattern prints milliseconds and a zone
        /// offset after a literal T.
        /// </summary>
        protected internal static string DateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
        protected internal static string DateFormat = "yyyy-MM-dd";
        protected internal static string TimeFormat = "HH:mm:ss";
        /// <summary>
        /// Namespace bases for ATOM bodies and link posts. Version 4 uses AtomNamespace and earlier
        /// versions use DataServicesNamespace, with /data, /metadata or /scheme appended where
        /// needed.
        /// </summary>
        public static string AtomNamespace = "http://docs.oasis-open.org/odata/ns";
        public static string DataServicesNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
    }
}
