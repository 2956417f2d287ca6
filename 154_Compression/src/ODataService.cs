/*
 * Sends OData HTTP requests for reads, inserts, updates, deletes, batches, navigation links,
 * actions, metadata and service documents, and hands each response to a parser or sink. Each
 * public operation reads named values from Context, applies Charset, creates an HttpRequest, and
 * adds version and accept headers chosen by the ODataVersion and Format fields. It then builds or
 * validates a URL and passes everything to SendRequest, which adds tokens, sends the request, and
 * turns failures into typed exceptions. Instance fields carry state from one call to the next:
 * ServiceUrl, Format, ODataVersion, EntityTypes and the feed that LoadSchema leaves behind.
 */
namespace Compression {
    /// <summary>
    /// Every method keeps a local named skip that holds the negation of the condition being tested,
    /// so each if (!skip) body runs when that condition is true. When changing a test, invert it
    /// once in your head. Several methods also write to Format and ServiceUrl, so later calls on
    /// the same instance see those new values.
    /// </summary>
    internal class ODataService {
        /// <summary>
        /// Every operation looks up its string-named inputs through Context, so Context must be
        /// assigned before any method runs. The parameterless constructor leaves it null, and the
        /// first Context access would then throw.
        /// </summary>
        protected internal IRequestContext Context;
        /// <summary>
        /// AddProperty fills this table, keyed by internalColumnName. Dotted names add nested
        /// entries under childProperties. InsertEntity and UpdateEntity pass the whole table to
        /// ODataFormatter to build the request body. Nothing in this class clears it.
        /// </summary>
        protected internal LookupTable<string, EdmPropertyInfo> EntityTypes = new LookupTable<string, EdmPropertyInfo>();
        /// <summary>
        /// SetCharset replaces this value at the start of most operations. SendRequest then passes
        /// it to ResponseContentReader.SetEncoding whenever a sink is given.
        /// </summary>
        protected internal string Charset = "utf-8";
        /// <summary>
        /// Most methods treat this as the preferred base address over Context "url" whenever
        /// StringUtil.Ts is false for it. InvokeOperation can fill it from "baseurl" and add a
        /// trailing slash. LoadServiceDocument can fill it with the address it resolves.
        /// </summary>
        protected internal string ServiceUrl = "";
        /// <summary>
        /// Holds "XML" or "JSON" after SetFormat. InsertEntity and UpdateEntity turn an empty value
        /// into "XML", and LoadSchema forces "XML". AddLink stores a lower-case value from Context
        /// "format". The checks elsewhere also accept "ATOM" wherever they accept "XML".
        /// </summary>
        protected internal string Format = "";
        /// <summary>
        /// The date and time patterns are overridden by the constructor and passed to the Edm
        /// checker through SetInfo in GetBodyFormat, but only when the checker's GetBaseType passes
        /// StringUtil.Ts.
        /// </summary>
        protected internal string DateFormat = "yyyy-MM-dd";
        protected internal string TimeFormat = "HH:mm:ss";
        protected internal string DateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss";
        protected internal string DateTimeOffsetFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
        /// <summary>
        /// Stays null unless the constructor finds a "ConvertToTimezone" value. It is then passed
        /// to the checker together with the format patterns.
        /// </summary>
        protected internal string TimezoneConversion = null;
        /// <summary>
        /// A value of -1 is the auto setting; SetODataVersion logs it as "Auto". The thresholds
        /// read elsewhere are: 4 and above selects $ref links, $count=true, OData-MaxVersion and
        /// the NumericEdmChecker; 3 and above selects PATCH rather than MERGE; 3 and below,
        /// including -1, selects the IntegerEdmChecker.
        /// </summary>
        protected internal double ODataVersion = -1d;
        /// <summary>
        /// When true, AddAcceptHeader adds ";odata.metadata=full" to JSON accept values for version
        /// 4 and above, or ";odata=verbose" below 4.
        /// </summary>
        protected internal bool UseIdUrl = false;
        /// <summary>
        /// Set only by LoadSchema, from either the FeedURL reader or the metadata handler. GetFeed
        /// returns it and ClearFeed resets it to null.
        /// </summary>
        private RecordEntry feed = null;
        /// <summary>
        /// Leaves every field at its default and Context null; Context has to be assigned before
        /// use.
        /// </summary>
        public ODataService() {
        }
        /// <summary>
        /// Each of the four format patterns, ConvertToTimezone and useidurl replaces its field only
        /// when StringUtil.Ts is false for the Context value. Otherwise the default above is kept.
        /// useidurl goes through StringUtil.HL with the current UseIdUrl as its second argument.
        /// </summary>
        public ODataService(IRequestContext context) {
            Context = context;
            bool skip = StringUtil.Ts(Context.xx("TimeFormat"));
            if (!skip) {
                TimeFormat = Context.xx("TimeFormat");
            }
            skip = StringUtil.Ts(Context.xx("DateTimeFormat"));
            if (!skip) {
                DateTimeFormat = Context.xx("DateTimeFormat");
            }
            skip = StringUtil.Ts(Context.xx("DateFormat"));
            if (!skip) {
                this.DateFormat = Context.xx("DateFormat");
            }
            skip = StringUtil.Ts(Context.xx("DateTimeOffsetFormat"));
            if (!skip) {
                this.DateTimeOffsetFormat = Context.xx("DateTimeOffsetFormat");
            }
            skip = StringUtil.Ts(Context.xx("ConvertToTimezone"));
            if (!skip) {
                TimezoneConversion = Context.xx("ConvertToTimezone");
            }
            skip = StringUtil.Ts(Context.xx("useidurl"));
            if (!skip) {
                UseIdUrl = StringUtil.HL(Context.xx("useidurl"), UseIdUrl);
            }
        }
        /// <summary>
        /// Runs a read or a custom verb against the service and feeds the response to an
        /// ODataResponseParser. In countonly mode it writes the raw count instead. The method, URL,
        /// parser options and headers are settled first, and then a single SendRequest call is
        /// made.
        /// </summary>
        public void InvokeOperation(string url, string mode, string method) {
            this.SetCharset(Context.xx("charset"));
            HttpRequest request = new HttpRequest(Context.MK(), UriFormatter.ji(Context));
            request.df((ProviderLog)Context.xL("logger"));
            string count;
            ODataResponseParser parser;
            string postData;
            ReadBuffer buffer;
            byte[] bytes;
            int offset;
            // When StringUtil.Ts is true for method, the verb becomes "GET". Otherwise it is
            // upper-cased, so "merge" and "MERGE" take the same branch below.
            bool skip = !StringUtil.Ts(method);
            if (!skip) {
                method = "GET";
            } else {
                method = method.ToUpper();
            }
            count = Context.xx("count");
            // For the "search", "id" and "entityhref" modes, BuildUrl composes the address from
            // ServiceUrl when StringUtil.Ts is false for it, and from the url argument otherwise.
            // Any other mode only passes url through ValidateUrl, which throws BatchException on a
            // non-HTTP value.
            skip = !mode.Equals("search") && !mode.Equals("id") && !mode.Equals("entityhref");
            if (!skip) {
                skip = StringUtil.Ts(ServiceUrl);
                if (!skip) {
                    url = BuildUrl(ServiceUrl, mode);
                } else {
                    url = BuildUrl(url, mode);
                }
            } else {
                url = ValidateUrl(url);
            }
            parser = new ODataResponseParser(Context);
            // ServiceUrl is filled from "baseurl" only when ServiceUrl fails StringUtil.Ts and
            // "baseurl" passes it. This runs after the URL above was built, so it only affects
            // later calls on this instance.
            skip = !StringUtil.Ts(ServiceUrl) || StringUtil.Ts(Context.xx("baseurl"));
            if (!skip) {
                ServiceUrl = Context.xx("baseurl");
            }
            skip = StringUtil.Ts(ServiceUrl) || ServiceUrl.EndsWith("/");
            if (!skip) {
                ServiceUrl = ServiceUrl = ServiceUrl + "/";
            }
            // Only requests in "id" mode, which address a single entity, mark the parser's first
            // page.
            skip = !mode.Equals("id");
            if (!skip) {
                parser.isFirstPage = true;
            }
            // A "Singleton" kind makes the parser skip empty rows.
            skip = !"Singleton".Equals(Context.xx("kind"));
            if (!skip) {
                parser.skipEmptyRows = true;
            }
            skip = StringUtil.Ts(Context.xx("collectionformat"));
            if (!skip) {
                parser.collectionFormat = Context.xx("collectionformat").ToLower();
            }
            skip = StringUtil.Ts(Context.xx("pushOnNavigation"));
            if (!skip) {
                parser.pushOnNavigation = Context.xx("pushOnNavigation");
            }
            // The accept header is added in every case except a count value of "countonly" that
            // passes StringUtil.Ts. That response is read below as raw bytes, not through the
            // parser.
            skip = !StringUtil.Ts(count) && count.ToLower().Equals("countonly");
            if (!skip) {
                AddAcceptHeader(request);
            }
            AddVersionHeaders(request);
            url = StringUtil.VQ(url, "&apos;", "'");
            // This body is sent only with PUT. POST, GET and tunnelled verbs all send an empty
            // body.
            postData = Context.xx("postdata");
            skip = !StringUtil.Ts(postData);
            if (!skip) {
                postData = "";
            }
            buffer = null;
            // POST and GET are sent directly. PUT carries postData. Any other verb travels as a
            // POST with an x-http-method header naming it, so "MERGE" goes out as POST plus
            // x-http-method: MERGE.
            skip = !method.Equals("POST");
            if (!skip) {
                buffer = SendRequest(url, "", request, parser, "POST", false, mode);
            } else {
                skip = !method.Equals("GET");
                if (!skip) {
                    buffer = SendRequest(url, "", request, parser, "GET", false, mode);
                } else {
                    skip = !method.Equals("PUT");
                    if (!skip) {
                        buffer = SendRequest(url, postData, request, parser, "PUT", false, mode);
                    } else {
                        request.f("x-http-method", method);
                        buffer = SendRequest(url, "", request, parser, "POST", false, mode);
                    }
                }
            }
            // ByteBuffer is filled only by the countonly path in SendRequest, which is the only
            // place these bytes are read below.
            bytes = buffer.ByteBuffer;
            // For countonly, the count text is taken from the bytes after an optional three-byte
            // Utf8Bom prefix. For example, a prefix followed by "42" gives offset 3 and length 2,
            // and that text is stored under the name "count".
            skip = StringUtil.Ts(count) || !count.ToLower().Equals("countonly");
            if (!skip) {
                offset = 0;
                // A body shorter than three bytes, such as the single byte of "7", cannot hold the
                // prefix, so the offset stays at 0.
                skip = buffer.ByteBuffer.Length < 3;
                if (!skip) {
                    skip = bytes[0] != Utf8Bom[0] || bytes[1] != Utf8Bom[1] || !(bytes[2] == Utf8Bom[2]);
                    if (!skip) {
                        offset = 3;
                    }
                }
                Context.MV().dp(true);
                Context.MV().pL("count", StringUtil.VL(bytes, offset, bytes.Length - offset));
                Context.MC();
            }
        }
        /// <summary>
        /// Returns whatever the last LoadSchema stored. It is null before any load, after
        /// ClearFeed, and after a load that read its metadata from _metadatafile.
        /// </summary>
        public virtual RecordEntry GetFeed() {
            RecordEntry result = feed;
            return result;
        }
        public virtual void ClearFeed() {
            feed = null;
        }
        /// <summary>
        /// Same as LoadSchema with acceptXml false, so no XML Accept header is added.
        /// </summary>
        public void LoadFeed(bool requested) {
            this.LoadSchema(requested, false);
        }
        /// <summary>
        /// Two paths exist. When StringUtil.Ts is false for "FeedURL", a FeedReader2 fetches that
        /// feed, builds its document and stores it in feed, and BuildModel is not called. Otherwise
        /// the metadata is loaded into a MetadataXmlHandler, either from _metadatafile with no HTTP
        /// request or from the $metadata URL, with fallbacks on failure. BuildModel then runs in
        /// both metadata cases.
        /// </summary>
        public void LoadSchema(bool requested, bool acceptXml) {
            this.SetCharset(Context.xx("charset"));
            FeedReader2 feedReader;
            HttpRequest request;
            MetadataXmlHandler handler;
            string metadataUrl;
            DecimalBuilder prefer;
            bool skip = StringUtil.Ts(Context.xx("FeedURL"));
            if (!skip) {
                feedReader = new FeedReader2(Context);
                feedReader.SetFeedUrl(Context.xx("FeedURL"));
                request = new HttpRequest(Context.MK(), UriFormatter.ji(Context));
                request.df((ProviderLog)Context.xL("logger"));
                AddVersionHeaders(request);
                SendRequest(Context.xx("FeedURL"), "", request, feedReader, "GET", false, "");
                feedReader.BuildFeedDocument();
                feed = feedReader.GetFeed();
            } else {
                // Format is forced to "XML" here and keeps that value after this call, so a later
                // insert or update on this instance uses Atom bodies unless SetFormat runs again.
                Format = "XML";
                handler = new MetadataXmlHandler(Context);
                // string.Concat turns the double into text, so 4.0 becomes "4" and the auto value
                // becomes "-1".
                handler.B(string.Concat(ODataVersion));
                handler.iP(Format);
                handler.SetRequested(requested);
                skip = StringUtil.Ts(Context.xx("_metadatafile"));
                if (!skip) {
                    handler.WriteText(Context.xx("_metadatafile"));
                } else {
                    metadataUrl = "";
                    skip = StringUtil.Ts(Context.xx("_odataserviceurl"));
                    if (!skip) {
                        metadataUrl = BuildUrl(Context.xx("_odataserviceurl"), "metadata");
                    } else {
                        skip = StringUtil.Ts(ServiceUrl);
                        if (!skip) {
                            metadataUrl = BuildUrl(ServiceUrl, "metadata");
                        } else {
                            metadataUrl = BuildUrl(Context.xx("url"), "metadata");
                        }
                    }
                    request = new HttpRequest(Context.MK(), UriFormatter.ji(Context));
                    request.df((ProviderLog)Context.xL("logger"));
                    // With getannotations on, the Prefer text is built in a DecimalBuilder. Any
                    // value already stored under "Prefer" comes first, then a comma, then
                    // odata.include-annotations="*". For example, "return=minimal" becomes
                    // return=minimal,odata.include-annotations="*".
                    skip = !StringUtil.HL(Context.xx("getannotations"), false);
                    if (!skip) {
                        prefer = new DecimalBuilder();
                        skip = !request.pd().ContainsKey("Prefer");
                        if (!skip) {
                            prefer.dt(request.pd().w("Prefer")).dt(",");
                        }
                        prefer.dt("odata.include-annotations=\"*\"");
                        request.pd().m("Prefer", prefer.ToString());
                    }
                    AddVersionHeaders(request);
                    // Any entry keyed "accept" is dropped from the metadata request. With
                    // acceptXml, the XML media types are then added under "Accept".
                    skip = !request.pd().ContainsKey("accept");
                    if (!skip) {
                        request.pd().Remove("accept");
                    }
                    skip = !acceptXml;
                    if (!skip) {
                        request.pd().m("Accept", "application/atom+xml,application/atomsvc+xml,application/xml");
                    }
                    // When the error text matches "404" through StringUtil.z, the address in
                    // @odata.context is tried instead. If none is found,
                    // ConnectionDisconnectProcedure runs and the lookup is tried once more. If it
                    // still finds nothing, the original failure is rethrown.
                    try {
                        SendRequest(metadataUrl, "", request, handler, "GET", false, "");
                    } catch (System.Exception ex) {
                        skip = !StringUtil.z(StringUtil.yF(ex), "404", false);
                        if (!skip) {
                            metadataUrl = GetMetadataContextUrl();
                            skip = StringUtil.Ts(metadataUrl);
                            if (!skip) {
                                this.ReloadMetadata(handler, request, metadataUrl);
                            } else {
                                Context.pI(new ConnectionDisconnectProcedure(), Context.MK());
                                metadataUrl = GetMetadataContextUrl();
                                skip = StringUtil.Ts(metadataUrl);
                                if (!skip) {
                                    this.ReloadMetadata(handler, request, metadataUrl);
                                } else {
                                    throw new CodedException("404", StringUtil.yF(ex), ex);
                                }
                            }
                        } else {
                            // Failures that do not match "404" are also rethrown as a
                            // CodedException with code "404", and the original exception is kept
                            // as the inner exception.
                            throw new CodedException("404", StringUtil.yF(ex), ex);
                        }
                    }
                    // The feed is taken from the handler before handler.e() runs. This line is
                    // reached only on the URL path, not for _metadatafile.
                    feed = handler.GetFeed();
                    handler.e();
                }
                handler.BuildModel();
            }
        }
        private string GetMetadataContextUrl() {
            JsonObject json = UriFormatter.jj(Context);
            string contextUrl = (string)UriFormatter.VA(json, "@odata.context");
            return contextUrl;
        }
        /// <summary>
        /// Clears the error state of the failed handler, then sends the same request again, with
        /// the headers it already has, to the fallback URL.
        /// </summary>
        private void ReloadMetadata(MetadataXmlHandler handler, HttpRequest request, string url) {
            handler.ClearError();
            SendRequest(url, "", request, handler, "GET", false, "");
        }
        /// <summary>
        /// Fetches the service document into a FeedReader that follows links automatically. The
        /// address is chosen in this order: _odataserviceurl, which is not validated, then
        /// ServiceUrl, FeedURL and url, each passed through ValidateUrl. An empty ServiceUrl is
        /// then filled with the chosen address.
        /// </summary>
        public void LoadServiceDocument() {
            this.SetCharset(Context.xx("charset"));
            HttpRequest request = new HttpRequest(Context.MK(), UriFormatter.ji(Context));
            request.df((ProviderLog)Context.xL("logger"));
            string serviceUrl = "";
            FeedReader reader;
            bool skip = StringUtil.Ts(Context.xx("_odataserviceurl"));
            if (!skip) {
                serviceUrl = Context.xx("_odataserviceurl");
            } else {
                skip = StringUtil.Ts(ServiceUrl);
                if (!skip) {
                    serviceUrl = ValidateUrl(ServiceUrl);
                } else {
                    skip = StringUtil.Ts(Context.xx("FeedURL"));
                    if (!skip) {
                        serviceUrl = ValidateUrl(Context.xx("FeedURL"));
                    } else {
                        serviceUrl = ValidateUrl(Context.xx("url"));
                    }
                }
            }
            skip = !StringUtil.Ts(ServiceUrl);
            if (!skip) {
                ServiceUrl = serviceUrl;
            }
            // XML or ATOM asks for the Atom/XML media types and JSON asks for application/json.
            // Any other Format value sends no accept value.
            skip = !Format.Equals("ATOM") && !Format.Equals("XML");
            if (!skip) {
                request.f("accept", "application/atom+xml,application/atomsvc+xml,application/xml");
            } else {
                skip = !Format.Equals("JSON");
                if (!skip) {
                    request.pd().m("accept", "application/json");
                }
            }
            AddVersionHeaders(request);
            reader = new FeedReader(Context);
            reader.SetAutoFollow(true);
            reader.V = serviceUrl;
            skip = reader.V.EndsWith("/");
            if (!skip) {
                reader.V = reader.V + "/";
            }
            skip = StringUtil.Ts(Context.xx("FeedURL"));
            if (!skip) {
                reader.SetFeedMode(true);
            } else {
                skip = StringUtil.Ts(Context.xx("customurlparams"));
                if (!skip) {
                    serviceUrl = serviceUrl + "?" + Context.xx("customurlparams");
                }
            }
            SendRequest(serviceUrl, "", request, reader, "GET", false, "");
            reader.Flush();
        }
        /// <summary>
        /// Creates an entity. It settles the verb and the insert URL, adds a request digest when
        /// one applies, and registers the custom properties in EntityTypes. It sends postdata as
        /// given, or builds an Atom or JSON entry when StringUtil.Ts is true for postdata.
        /// Afterwards it reports the etag and, for a 204 response, the new entity id.
        /// </summary>
        public void InsertEntity(string method) {
            this.SetCharset(Context.xx("charset"));
            HttpRequest request = new HttpRequest(Context.MK(), UriFormatter.ji(Context));
            request.df((ProviderLog)Context.xL("logger"));
            string url, body, link;
            ODataResponseParser parser;
            ReadBuffer buffer;
            ContentKind response;
            // An empty Format becomes "XML" for this call and for later calls on this instance.
            bool skip = !Format.Equals("");
            if (!skip) {
                Format = "XML";
            }
            // The verb defaults to "POST" when StringUtil.Ts is true for method; otherwise it is
            // upper-cased.
            skip = !StringUtil.Ts(method);
            if (!skip) {
                method = "POST";
            } else {
                method = method.ToUpper();
            }
            url = "";
            // BuildUrl in "insert" mode uses customUrl when present, otherwise the base plus
            // entityset, and appends customurlparams in either case.
            skip = StringUtil.Ts(ServiceUrl);
            if (!skip) {
                url = BuildUrl(ServiceUrl, "insert");
            } else {
                url = BuildUrl(Context.xx("url"), "insert");
            }
            AddRequestDigest(request, url);
            // ReadCustomProperties must run before the body is built, because the builders read
            // EntityTypes. It throws BatchException when the name, value and type counts differ.
            ReadCustomProperties();
            body = Context.xx("postdata");
            skip = !(body == null);
            if (!skip) {
                body = "";
            }
            AddAcceptHeader(request);
            AddVersionHeaders(request);
            link = GetLink(Context);
            // The body media type is Atom for XML or ATOM and JSON for every other Format value.
            skip = !Format.Equals("ATOM") && !Format.Equals("XML");
            if (!skip) {
                request.Vn("application/atom+xml");
            } else {
                request.Vn("application/json");
            }
            // A body is built only when StringUtil.Ts is true for postdata. The builders receive
            // schemanamespace, entityname, EntityTypes, ODataVersion and the checker from
            // GetBodyFormat; the JSON builder also receives the excludeType flag.
            skip = !StringUtil.Ts(body);
            if (!skip) {
                skip = !Format.Equals("ATOM") && !Format.Equals("XML");
                if (!skip) {
                    body = ODataFormatter.BuildAtomEntry("", link, "", Context.xx("schemanamespace"), Context.xx("entityname"), EntityTypes, ODataVersion, this.GetBodyFormat(ODataVersion), "insert");
                } else {
                    body = ODataFormatter.BuildJsonEntry("", link, "", Context.xx("schemanamespace"), Context.xx("entityname"), EntityTypes, ODataVersion, this.GetBodyFormat(ODataVersion), StringUtil.HL(Context.xx("excludeType"), false), "insert");
                }
            }
            parser = new ODataResponseParser(Context);
            parser.isFirstPage = true;
            skip = StringUtil.Ts(Context.xx("collectionformat"));
            if (!skip) {
                parser.collectionFormat = Context.xx("collectionformat").ToLower();
            }
            buffer = null;
            // POST and PUT are sent directly. Other verbs are tunnelled as POST with an
            // x-http-method header.
            skip = !method.Equals("POST");
            if (!skip) {
                buffer = SendRequest(url, body, request, parser, "POST", false, "");
            } else {
                skip = !method.Equals("PUT");
                if (!skip) {
                    buffer = SendRequest(url, body, request, parser, "PUT", false, "");
                } else {
                    request.f("x-http-method", method);
                    buffer = SendRequest(url, body, request, parser, "POST", false, "");
                }
            }
            // An etag in the response is stored under "entry:entry_etag". Only a 204 response,
            // which has no entity body to parse, is finished here: its odata-entityid becomes "id"
            // and Context.MC() runs. For other statuses, the body has already gone through parser
            // inside SendRequest.
            response = buffer.W;
            skip = !response.u().ContainsKey("etag");
            if (!skip) {
                Context.pO("entry:entry_etag", (string)response.u().w("etag"));
            }
            skip = !(response.f() == 204);
            if (!skip) {
                skip = !response.u().ContainsKey("odata-entityid");
                if (!skip) {
                    Context.pO("id", (string)response.u().w("odata-entityid"));
                }
                Context.MC();
            }
        }
        /// <summary>
        /// Uses the checker stored in Context under "odatabodyformat" when there is one. Otherwise
        /// it creates a new checker on each call and does not store it: IntegerEdmChecker for
        /// version 3 and below, including the auto value -1, and NumericEdmChecker above 3, both
        /// with SetIsKey(true). The format patterns are applied only when the checker's GetBaseType
        /// passes StringUtil.Ts.
        /// </summary>
        private EdmTypeCheckerBase GetBodyFormat(double version) {
            EdmTypeCheckerBase checker = (EdmTypeCheckerBase)Context.xL("odatabodyformat");
            EdmTypeCheckerBase result;
            bool skip = !(checker == null);
            if (!skip) {
                skip = !(version <= 3d);
                if (!skip) {
                    checker = new IntegerEdmChecker();
                } else {
                    checker = new NumericEdmChecker();
                }
                checker.SetIsKey(true);
            }
            skip = !StringUtil.Ts(checker.GetBaseType());
            if (!skip) {
                checker.SetInfo(this.DateFormat, DateTimeFormat, TimeFormat, this.DateTimeOffsetFormat, TimezoneConversion);
            }
            result = checker;
            return result;
        }
        /// <summary>
        /// Updates the entity addressed by "id". The verb defaults to PATCH for version 3 and above
        /// and to MERGE below that, including auto. The URL is the validated id plus any
        /// customurlparams. The request carries If-Match unless useetags is off. A 404 becomes
        /// ODataServiceException, a status outside validwritestatuscodes throws, and success writes
        /// "success" and "id".
        /// </summary>
        public void UpdateEntity(string method) {
            this.SetCharset(Context.xx("charset"));
            HttpRequest request = new HttpRequest(Context.MK(), UriFormatter.ji(Context));
            request.df((ProviderLog)Context.xL("logger"));
            string url;
            bool useEtags;
            string body, link;
            ReadBuffer buffer;
            bool skip = !Format.Equals("");
            if (!skip) {
                Format = "XML";
            }
            skip = !StringUtil.Ts(method);
            if (!skip) {
                skip = !(ODataVersion >= 3d);
                if (!skip) {
                    method = "PATCH";
                } else {
                    method = "MERGE";
                }
            } else {
                method = method.ToUpper();
            }
            url = "";
            skip = StringUtil.Ts(Context.xx("id"));
            if (!skip) {
                // Without an id, BatchException is thrown before any request is made.
                url = ValidateUrl(Context.xx("id"));
            } else {
                throw new BatchException("You must specify the id in order to perform an update operation.");
            }
            skip = StringUtil.Ts(Context.xx("customurlparams"));
            if (!skip) {
                url = url + "?" + Context.xx("customurlparams");
            }
            AddRequestDigest(request, url);
            AddAcceptHeader(request);
            AddVersionHeaders(request);
            skip = !Format.Equals("JSON");
            if (!skip) {
                request.Vn("application/json");
            } else {
                request.Vn("application/xml");
            }
            // Etags default to on. If-Match sends the supplied etag, or "*" when none is given;
            // "*" makes the server accept any current version of the entity.
            useEtags = true;
            skip = StringUtil.Ts(Context.xx("useetags"));
            if (!skip) {
                useEtags = BoolParser.P(Context.xx("useetags"));
            }
            skip = !useEtags;
            if (!skip) {
                skip = StringUtil.Ts(Context.xx("etag"));
                if (!skip) {
                    request.f("If-Match", Context.xx("etag"));
                } else {
                    request.f("If-Match", "*");
                }
            }
            ReadCustomProperties();
            body = Context.xx("postdata");
            skip = !(body == null);
            if (!skip) {
                body = "";
            }
            link = GetLink(Context);
            skip = !Format.Equals("ATOM") && !Format.Equals("XML");
            if (!skip) {
                request.Vn("application/atom+xml");
            } else {
                request.Vn("application/json");
            }
            // The Atom builder receives the entity URL as its first argument, while the JSON
            // builder receives an empty string and the "insert" tag.
            skip = !StringUtil.Ts(body);
            if (!skip) {
                skip = !Format.Equals("ATOM") && !Format.Equals("XML");
                if (!skip) {
                    body = ODataFormatter.BuildAtomEntry(url, link, "", Context.xx("schemanamespace"), Context.xx("entityname"), EntityTypes, ODataVersion, this.GetBodyFormat(ODataVersion), "update");
                } else {
                    body = ODataFormatter.BuildJsonEntry("", link, "", Context.xx("schemanamespace"), Context.xx("entityname"), EntityTypes, ODataVersion, this.GetBodyFormat(ODataVersion), StringUtil.HL(Context.xx("excludeType"), false), "insert");
                }
            }
            // POST, PATCH and PUT are sent directly. MERGE and any other verb go as POST with
            // x-http-method. Mode "id" makes SendRequest turn a 404 into ODataServiceException. No
            // sink is passed, so the response body is not parsed.
            skip = !method.Equals("POST") && !method.Equals("PATCH") && !method.Equals("PUT");
            if (!skip) {
                buffer = SendRequest(url, body, request, null, method, false, "id");
            } else {
                request.f("x-http-method", method);
                buffer = SendRequest(url, body, request, null, "POST", false, "id");
            }
            // IsValidWriteStatus returns true when no validwritestatuscodes list is configured, so
            // this throw happens only when a list exists and the status is not in it.
            skip = this.IsValidWriteStatus(buffer.W);
            if (!skip) {
                throw new ODataServiceException("The specified entity does not exist.");
            }
            Context.pO("success", "true");
            Context.pO("id", Context.xx("id"));
            Context.MC();
        }
        /// <summary>
        /// Deletes the entity addressed by "id", with the same id check, customurlparams, digest
        /// and If-Match handling as UpdateEntity. It adds no accept header and writes no output on
        /// success.
        /// </summary>
        public void DeleteEntity(string method) {
            this.SetCharset(Context.xx("charset"));
            HttpRequest request = new HttpRequest(Context.MK(), UriFormatter.ji(Context));
            request.df((ProviderLog)Context.xL("logger"));
            string url = "";
            bool useEtags;
            ReadBuffer buffer;
            bool skip = !StringUtil.Ts(method);
            if (!skip) {
                method = "DELETE";
            } else {
                method = method.ToUpper();
            }
            skip = StringUtil.Ts(Context.xx("id"));
            if (!skip) {
                url = ValidateUrl(Context.xx("id"));
            } else {
                throw new BatchException("You must specify the id in order to perform a delete operation.");
            }
            skip = StringUtil.Ts(Context.xx("customurlparams"));
            if (!skip) {
                url = url + "?" + Context.xx("customurlparams");
            }
            AddRequestDigest(request, url);
            AddVersionHeaders(request);
            useEtags = true;
            skip = StringUtil.Ts(Context.xx("useetags"));
            if (!skip) {
                useEtags = BoolParser.P(Context.xx("useetags"));
            }
            skip = !useEtags;
            if (!skip) {
                skip = StringUtil.Ts(Context.xx("etag"));
                if (!skip) {
                    request.f("If-Match", Context.xx("etag"));
                } else {
                    request.f("If-Match", "*");
                }
            }
            // POST and DELETE are sent directly. Any other verb is tunnelled as POST with
            // x-http-method.
            skip = !method.Equals("POST");
            if (!skip) {
                buffer = SendRequest(url, "", request, null, "POST", false, "id");
            } else {
                skip = !method.Equals("DELETE");
                if (!skip) {
                    buffer = SendRequest(url, "", request, null, "DELETE", false, "id");
                } else {
                    request.f("x-http-method", method);
                    buffer = SendRequest(url, "", request, null, "POST", false, "id");
                }
            }
            skip = this.IsValidWriteStatus(buffer.W);
            if (!skip) {
                throw new ODataServiceException("The specified entity does not exist.");
            }
        }
        /// <summary>
        /// Posts a prepared multipart body to the service's $batch address and passes the response
        /// to ParseBatchResponse. The body in "postdata" must use the boundary batch_ followed by
        /// "batchid", because the Content-Type header is built from those values.
        /// </summary>
        public void ExecuteBatch() {
            HttpRequest request = new HttpRequest(Context.MK(), UriFormatter.ji(Context));
            request.df((ProviderLog)Context.xL("logger"));
            string url = "";
            bool continueOnError;
            string continueOnErrorFormat, postData, batchId;
            ReadBuffer buffer;
            bool skip = StringUtil.Ts(ServiceUrl);
            if (!skip) {
                url = ServiceUrl + (ServiceUrl.EndsWith("/") ? "" : "/") + "$batch";
            } else {
                url = Context.xx("url") + (Context.xx("url").EndsWith("/") ? "" : "/") + "$batch";
            }
            skip = StringUtil.Ts(Context.xx("customurlparams"));
            if (!skip) {
                url = url + "?" + Context.xx("customurlparams");
            }
            continueOnError = false;
            skip = StringUtil.Ts(Context.xx("continueonerror"));
            if (!skip) {
                continueOnError = StringUtil.HL(Context.xx("continueonerror"), false);
            }
            AddVersionHeaders(request);
            // The continue-on-error preference is sent only for version 4 and above with
            // continueonerror on. An "Explicit" format, also used as the fallback value, sends
            // odata.continue-on-error="true", "Implicit" sends the bare token, and any other value
            // sends no Prefer.
            skip = !(ODataVersion >= 4d) || !continueOnError;
            if (!skip) {
                continueOnErrorFormat = StringUtil.Hn(Context.xx("ContinueOnErrorFormat"), "Explicit");
                skip = !StringUtil.HV(continueOnErrorFormat, "Explicit");
                if (!skip) {
                    request.f("Prefer", "odata.continue-on-error=\"true\"");
                } else {
                    skip = !StringUtil.HV(continueOnErrorFormat, "Implicit");
                    if (!skip) {
                        request.f("Prefer", "odata.continue-on-error");
                    }
                }
            }
            postData = Context.xx("postdata");
            batchId = Context.xx("batchid");
            request.Vn("multipart/mixed; boundary=batch_" + batchId);
            // readText is true so that the whole response is kept as text for the multipart
            // parser.
            buffer = SendRequest(url, postData, request, null, "POST", true, "");
            // "Content-Type: " is put in front of the response content type so that the parser
            // receives a complete header line and can find the boundary.
            ParseBatchResponse("Content-Type: " + buffer.W.w(), buffer.Text, continueOnError);
        }
        /// <summary>
        /// Walks every part of a batch response. Nested multipart/mixed parts, such as changesets,
        /// are handled by recursion. For the other parts it finds the entity id and the payload
        /// format, then reports an error, key values, a success flag, or the parsed rows. Without
        /// continueOnError, the first error found stops the walk with BatchException.
        /// </summary>
        private void ParseBatchResponse(string contentType, string body, bool continueOnError) {
            MultipartParser parser = new MultipartParser();
            parser.e(contentType);
            parser.l(body);
            // "MaxParts=-1" is passed before parsing so the part count is set by the body itself.
            parser.y("MaxParts=-1");
            parser.e();
            for (int part = 0; part < parser.m(); part++) {
                string partType = parser.G(part);
                string partBody = parser.u(part);
                string entityId = null;
                string[] lines;
                string responseFormat, content;
                ODataResponseParser responseParser;
                string errorMessage;
                string[] keyParts;
                int separator;
                // A part whose type contains multipart/mixed is parsed again, using its own header
                // text, and continueOnError is passed along.
                bool skip = StringUtil.Ts(partType) || !partType.ToLower().Contains("multipart/mixed");
                if (!skip) {
                    ParseBatchResponse(parser.w(part), partBody, continueOnError);
                } else {
                    lines = StringUtil.Pj(partBody, "\r\n");
                    responseFormat = "";
                    foreach (string line in lines) {
                        skip = !line.StartsWith("OData-EntityId");
                        if (!skip) {
                            entityId = StringHelper2.l(line, line.IndexOf("http"));
                        }
                        // Content-type lines are checked until one sets the format. An outer
                        // "application/http" line names neither format, so the inner response's
                        // line decides. The json test runs second, so a line that mentions both
                        // json and xml ends up as JSON.
                        skip = !responseFormat.Equals("") || !line.ToLower().StartsWith("content-type:");
                        if (!skip) {
                            skip = line.IndexOf("atom") <= 0 && !(line.IndexOf("xml") > 0);
                            if (!skip) {
                                responseFormat = "XML";
                            }
                            skip = line.IndexOf("json") <= 0;
                            if (!skip) {
                                responseFormat = "JSON";
                            }
                        }
                    }
                    // Parts with no blank-line separator are skipped. Otherwise the content starts
                    // two characters after the first blank-line marker, so it still begins with
                    // one line break.
                    skip = !partBody.Contains("\r\n\r\n");
                    if (!skip) {
                        content = StringHelper2.l(partBody, partBody.IndexOf("\r\n\r\n") + 2);
                        responseParser = new ODataResponseParser(Context);
                        responseParser.iP(responseFormat);
                        errorMessage = ErrorMessageParser.i(content, responseFormat, "", "", StringUtil.yj(ErrorXPathTables.errorMessageXPaths), StringUtil.yj(ErrorXPathTables.errorCodeXPaths), (EntryList<ServiceFaultException>)null);
                        // With continueOnError, an error message is written under "error_message"
                        // and the walk moves on to the next part. Without it, the message becomes
                        // a BatchException.
                        skip = StringUtil.Ts(errorMessage) || !continueOnError;
                        if (!skip) {
                            Context.pO("error_message", errorMessage);
                            Context.MC();
                        } else {
                            skip = StringUtil.Ts(errorMessage);
                            if (!skip) {
                                throw new BatchException(errorMessage);
                            }
                            // Content that fails StringUtil.Ts and is not just a line break is
                            // treated as rows and parsed with empty rows skipped. A bare line
                            // break, as after a 204 change response, is answered from the entity
                            // id, or with success=true when no id was seen.
                            skip = !StringUtil.Ts(content) && !content.Equals("\r\n");
                            if (!skip) {
                                skip = StringUtil.Ts(entityId);
                                if (!skip) {
                                    // Each key part is split at its first '=', so "OrderID=1"
                                    // writes "OrderID" with "1", and "Name='a=b'" writes "Name"
                                    // with "'a=b'". A part with no '=' is written whole under
                                    // "@id_".
                                    keyParts = ODataFormatter.ParseCollectionArguments(entityId);
                                    foreach (string keyPart in keyParts) {
                                        separator = keyPart.IndexOf('=');
                                        skip = !(separator == -1);
                                        if (!skip) {
                                            Context.pO("@id_", keyPart);
                                        } else {
                                            Context.pO(StringHelper2.G(keyPart, 0, separator), StringHelper2.l(keyPart, separator + 1));
                                        }
                                    }
                                    Context.MC();
                                } else {
                                    Context.pO("success", "true");
                                    Context.MC();
                                }
                            } else {
                                responseParser.skipEmptyRows = true;
                                responseParser.ReadString(content);
                                responseParser.CompletePaging();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Invokes an action or function URL, with the response sent to an ODataResponseParser. The
        /// body is postdata, or empty when StringUtil.Ts is true for it, with an Atom type for
        /// XML/ATOM and JSON otherwise. No accept header or request digest is added.
        /// </summary>
        public void CallAction(string url) {
            this.SetCharset(Context.xx("charset"));
            HttpRequest request = new HttpRequest(Context.MK(), UriFormatter.ji(Context));
            request.df((ProviderLog)Context.xL("logger"));
            string method = Context.xx("");
            ODataResponseParser parser = new ODataResponseParser(Context);
            AddVersionHeaders(request);
            url = StringUtil.VQ(url, "&apos;", "'");
            string postData = Context.xx("postdata");
            bool skip = !StringUtil.Ts(postData);
            if (!skip) {
                postData = "";
            }
            skip = !Format.Equals("ATOM") && !Format.Equals("XML");
            if (!skip) {
                request.Vn("application/atom+xml");
            } else {
                request.Vn("application/json");
            }
            SendRequest(url, postData, request, parser, method, false, "");
        }
        public void ReadLinks(string url, string navigationProperty) {
            HttpRequest request = new HttpRequest(Context.MK(), UriFormatter.ji(Context));
            request.df((ProviderLog)Context.xL("logger"));
            string linksUrl;
            ReadBuffer buffer;
            string contentType;
            RowList<string> paths;
            ColumnSchema columns;
            AggregateFormat jsonReader;
            XmlLinkReader xmlReader;
            bool skip = url.EndsWith("/");
            if (!skip) {
                url += "/";
            }
            linksUrl = url + "$links/" + navigationProperty;
            skip = !(ODataVersion >= 4d);
            if (!skip) {
                linksUrl = url + navigationProperty + "/$ref/";
            }
            buffer = SendRequest(linksUrl, "", request, null, "GET", true, "");
            contentType = buffer.W.w();
            paths = new RowList<string>();
            columns = new ColumnSchema();
            // The path and column lists cover both protocol shapes: "url" and "uri" for the older
            // formats, "@odata.id" and "ref@id" for version 4. A content type that names neither
            // json nor xml reads nothing.
            skip = !contentType.Contains("json");
            if (!skip) {
                jsonReader = new AggregateFormat(Context);
                paths.Add("/json");
                paths.Add("/json/value");
                columns.m("/json/url", "uri");
                columns.m("/json/value/url", "uri");
                columns.m("/json/[@odata.id]", "uri");
                columns.m("/json/value/[@odata.id]", "uri");
                jsonReader.D(false);
                jsonReader.qZ(columns);
                jsonReader.KV(contentType);
                jsonReader.qA(paths);
                jsonReader.c(buffer.Text);
                jsonReader.G();
            } else {
                skip = !contentType.Contains("xml");
                if (!skip) {
                    xmlReader = new XmlLinkReader(Context);
                    paths.Add("/uri");
                    paths.Add("/links/uri");
                    paths.Add("/feed/ref");
                    paths.Add("/ref");
                    columns.m("/links/uri", "uri");
                    columns.m("/uri", "uri");
                    columns.m("/ref@id", "uri");
                    columns.m("/feed/ref@id", "uri");
                    xmlReader.h(false);
                    xmlReader.KR(columns);
                    xmlReader.o(contentType);
                    xmlReader.KC(paths);
                    xmlReader.j(buffer.Text);
                    xmlReader.qI();
                }
            }
        }
        public void AddLink(string url, string target, string navigationProperty) {
            this.SetCharset(Context.xx("charset"));
            HttpRequest request = new HttpRequest(Context.MK(), UriFormatter.ji(Context));
            request.df((ProviderLog)Context.xL("logger"));
            request.Vn("application/xml");
            string linkUrl = url + "$links/" + navigationProperty;
            string method, body;
            bool skip = !(ODataVersion >= 4d);
            if (!skip) {
                linkUrl = url + navigationProperty + "/$ref/";
            }
            method = "POST";
            skip = StringUtil.Ts(Context.xx("method"));
            if (!skip) {
                method = Context.xx("method");
            }
            Format = Context.xx("format").ToLower();
            body = "";
            // The JSON body holds the target as "url" before version 4 and as "@odata.id" from
            // version 4. XML uses a uri element or a ref element with an id attribute. A format
            // that names neither sends an empty body with the application/xml type set above.
            skip = !Format.Contains("json");
            if (!skip) {
                request.Vn("application/json");
                skip = !(ODataVersion < 4d);
                if (!skip) {
                    body = "{ \"url\": \"" + target + "\" }";
                } else {
                    body = "{ \"@odata.id\": \"" + target + "\" }";
                }
            } else {
                skip = !Format.Contains("xml");
                if (!skip) {
                    request.Vn("application/xml");
                    skip = !(ODataVersion < 4d);
                    if (!skip) {
                        body = "<uri xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices\">" + target + "</uri>";
                    } else {
                        body = "<ref xmlns=\"http://docs.oasis-open.org/odata/ns/metadata\" id=\"" + target + "\"/>";
                    }
                }
            }
            SendRequest(linkUrl, body, request, null, method, false, "");
        }
        public void DeleteLink(string url, string target) {
            this.SetCharset(Context.xx("charset"));
            HttpRequest request = new HttpRequest(Context.MK(), UriFormatter.ji(Context));
            request.df((ProviderLog)Context.xL("logger"));
            string linkUrl;
            bool skip = url.EndsWith("/");
            if (!skip) {
                url += "/";
            }
            linkUrl = url + "$links/" + target;
            skip = !(ODataVersion >= 4d);
            if (!skip) {
                linkUrl = url + Context.xx("destinationentityset") + "/$ref" + (StringUtil.Ts(target) ? "" : "?$id=" + target);
            }
            request.gk(linkUrl);
            SendRequest(linkUrl, "", request, null, "DELETE", false, "");
        }
        private string ValidateUrl(string url) {
            string result;
            bool valid = !StringUtil.Ts(url) && (url.ToLower().IndexOf("https://") != -1 || !(url.ToLower().IndexOf("http://") == -1));
            if (!valid) {
                throw new BatchException("The url must be a valid http or https url.");
            }
            result = url;
            return result;
        }
        /// <summary>
        /// Composes request addresses by mode. "metadata" appends $metadata, "insert" targets the
        /// entity set or customUrl, and "search", "id" and "entityhref" add query options. Any
        /// other mode returns "".
        /// </summary>
        public string BuildUrl(string url, string mode) {
            string baseUrl = ValidateUrl(url);
            string result = "";
            string query, expand, count;
            int maxSelectLength;
            string customOptions;
            // The "id" and "entityhref" addresses already point at a resource, so they are not
            // given a trailing slash.
            bool skip = baseUrl.EndsWith("/") || mode.Equals("id") || mode.Equals("entityhref");
            if (!skip) {
                baseUrl += "/";
            }
            skip = !mode.Equals("metadata");
            if (!skip) {
                result = baseUrl + "$metadata";
                skip = StringUtil.Ts(Context.xx("customurlparams"));
                if (!skip) {
                    result = result + "?" + Context.xx("customurlparams");
                }
            } else {
                skip = !mode.Equals("insert");
                if (!skip) {
                    skip = StringUtil.Ts(Context.xx("customUrl"));
                    if (!skip) {
                        result = Context.xx("customUrl");
                    } else {
                        result = baseUrl + StringUtil.TP(Context.xx("entityset"));
                    }
                    skip = StringUtil.Ts(Context.xx("customurlparams"));
                    if (!skip) {
                        result = result + "?" + Context.xx("customurlparams");
                    }
                } else {
                    skip = !mode.Equals("search") && !mode.Equals("id") && !mode.Equals("entityhref");
                    if (!skip) {
                        // A directurl replaces the whole composed query and returns straight away
                        // after validation, so expand, filters and custom options are not added.
                        skip = StringUtil.Ts(Context.xx("directurl"));
                        if (!skip) {
                            return ValidateUrl(Context.xx("directurl"));
                        }
                        query = "";
                        expand = "";
                        skip = StringUtil.Ts(Context.xx("expand"));
                        if (!skip) {
                            expand = Context.xx("expand");
                            // An expand value starting with "Inline" is cut from index 6, which is
                            // the length of that word, and later ",Inline" separators are removed.
                            skip = !expand.StartsWith("Inline");
                            if (!skip) {
                                expand = StringHelper2.G(expand, 6, expand.Length);
                                expand = StringUtil.VQ(expand, ",Inline", "");
                            }
                        }
                        count = Context.xx("count");
                        // In "id" mode only expand, custom options and skiptoken are added after
                        // "?". The collection options below are not applied to a single-entity
                        // address.
                        skip = !mode.Equals("id");
                        if (!skip) {
                            query = baseUrl + "?";
                        } else {
                            skip = !mode.Equals("entityhref");
                            if (!skip) {
                                query = baseUrl;
                            } else {
                                // A search needs an entityset. Without one, BatchException is
                                // thrown and says directurl is the alternative.
                                skip = !StringUtil.Ts(Context.xx("entityset"));
                                if (!skip) {
                                    throw new BatchException("Either specify a directurl, or enter the entityset and url to the Odata services file.");
                                }
                                query = baseUrl + StringUtil.TP(Context.xx("entityset"));
                            }
                            // countonly targets the /$count segment. In that case orderby, skip,
                            // top and expand are left out below, because they do not apply to a
                            // count.
                            skip = StringUtil.Ts(count) || !count.ToLower().Equals("countonly");
                            if (!skip) {
                                query += "/$count?";
                            } else {
                                query += "?";
                            }
                            // An inline count is "$count=true" for version 4 and above, and
                            // "$inlinecount=allpages" below that, including auto.
                            skip = StringUtil.Ts(count) || !count.ToLower().Equals("inlinecount");
                            if (!skip) {
                                skip = !(ODataVersion >= 4d);
                                if (!skip) {
                                    query += "$count=true&";
                                } else {
                                    query += "$inlinecount=allpages&";
                                }
                            }
                            skip = StringUtil.Ts(Context.xx("apply"));
                            if (!skip) {
                                query = query + "$apply=" + Context.xx("apply") + "&";
                            }
                            // select is included only when the limit is -1 or the select text is
                            // shorter than the limit. With the default limit of 1000, a
                            // 1000-character select is dropped completely and every column is
                            // returned.
                            skip = StringUtil.Ts(Context.xx("select"));
                            if (!skip) {
                                maxSelectLength = GetMaxSelectLength();
                                skip = maxSelectLength != -1 && !(Context.xx("select").Length < maxSelectLength);
                                if (!skip) {
                                    query = query + "$select=" + StringUtil.TP(StringUtil.VQ(Context.xx("select"), " ", "")) + "&";
                                }
                            }
                            skip = StringUtil.Ts(Context.xx("filter"));
                            if (!skip) {
                                query = query + "$filter=" + StringUtil.TP(Context.xx("filter")) + "&";
                            }
                            skip = StringUtil.Ts(Context.xx("orderby")) || count.ToLower().Equals("countonly");
                            if (!skip) {
                                query = query + "$orderby=" + StringUtil.TP(Context.xx("orderby")) + "&";
                            }
                            skip = StringUtil.Ts(Context.xx("skip")) || count.ToLower().Equals("countonly");
                            if (!skip) {
                                query = query + "$skip=" + StringUtil.TP(StringUtil.VQ(Context.xx("skip"), " ", "")) + "&";
                            }
                            skip = StringUtil.Ts(Context.xx("top")) || count.ToLower().Equals("countonly");
                            if (!skip) {
                                query = query + "$top=" + StringUtil.TP(StringUtil.VQ(Context.xx("top"), " ", "")) + "&";
                            }
                        }
                        skip = StringUtil.Ts(expand) || count.ToLower().Equals("countonly");
                        if (!skip) {
                            query = query + "$expand=" + StringUtil.TP(expand) + "&";
                        }
                        // A leading "&" is cut from customqueryoptions because each earlier option
                        // already ends with one. The values for customurlparams and skiptoken that
                        // follow are appended without any separator, so each must carry its own
                        // leading "&" when something comes before it.
                        skip = StringUtil.Ts(Context.xx("customqueryoptions"));
                        if (!skip) {
                            customOptions = Context.xx("customqueryoptions");
                            skip = !customOptions.StartsWith("&");
                            if (!skip) {
                                customOptions = StringHelper2.G(customOptions, 1, customOptions.Length);
                            }
                            query += customOptions;
                        }
                        skip = StringUtil.Ts(Context.xx("customurlparams"));
                        if (!skip) {
                            query += Context.xx("customurlparams");
                        }
                        skip = StringUtil.Ts(Context.xx("skiptoken"));
                        if (!skip) {
                            query += Context.xx("skiptoken");
                        }
                        skip = !query.EndsWith("&");
                        if (!skip) {
                            query = StringHelper2.G(query, 0, query.Length - 1);
                        }
                        result = query;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// The connection's "maxselectlength" value, with 1000 as its fallback, is used unless it
        /// equals exactly 1000. In that case the Context value, also falling back to 1000, decides.
        /// So a connection value of 1000 can still be overridden through Context.
        /// </summary>
        private int GetMaxSelectLength() {
            int maxLength = ((DriverConnection)Context.xL("connection")).Vq("maxselectlength", 1000);
            int result;
            bool skip = !(maxLength == 1000);
            if (!skip) {
                maxLength = StringUtil.Hi(Context.xx("maxselectlength"), 1000);
            }
            result = maxLength;
            return result;
        }
        /// <summary>
        /// Adds an X-RequestDigest header when usesponlineauth is on and the URL contains "/_api/".
        /// The digest is cached on the connection. It is fetched again from the contextinfo
        /// endpoint when StringUtil.Ts is true for the cached value or IsDigestExpired reports
        /// true. The fetch time is stored before the request is sent.
        /// </summary>
        private void AddRequestDigest(HttpRequest request, string url) {
            DriverConnection connection;
            string digest;
            ContentKind response;
            string contextInfo;
            DigestParser parser;
            bool skip = !StringUtil.HL(Context.xx("usesponlineauth"), false) || !(url.IndexOf("/_api/") > -1);
            if (!skip) {
                connection = (DriverConnection)Context.xL("connection");
                digest = connection.FI("_persist_digestheader");
                skip = !StringUtil.Ts(digest) && !IsDigestExpired(connection);
                if (!skip) {
                    connection.KZ("_persist_digestheader_timestamp", string.Concat(ArrayCopier2.a()));
                    url = StringHelper2.G(url, 0, url.IndexOf("/_api/") + 6);
                    request.gk(url + "contextinfo");
                    response = new ContentKind(request);
                    contextInfo = new HttpSender().m(response);
                    parser = new DigestParser();
                    parser.cF(contextInfo);
                    // When no FormDigestValue is found, the previous digest is still used and the
                    // expiry is not changed. Otherwise the digest and its lifetime are stored,
                    // with "-1" when no lifetime is given.
                    skip = !parser.cL("/GetContextWebInformation/FormDigestValue");
                    if (!skip) {
                        parser.cM("/GetContextWebInformation");
                        digest = parser.ck(1);
                        connection.KZ("_persist_digestheader", digest);
                        connection.KZ("_persist_digestheader_expires", StringUtil.Hn(parser.ck(0), "-1"));
                    }
                }
                request.f("X-RequestDigest", digest);
            }
        }
        /// <summary>
        /// Treats the digest as expired once 90% of its lifetime has passed or less than 10 seconds
        /// of it remain. For example, a lifetime of 1800 becomes 1,800,000 ms, which expires once
        /// 1,620,000 ms have passed. A lifetime under 10 counts as expired every time. Values that
        /// are missing or negative report false. The 0 that SendRequest writes after a 403 always
        /// reports true.
        /// </summary>
        private static bool IsDigestExpired(DriverConnection connection) {
            long lifetime = StringUtil.Hu(connection.FI("_persist_digestheader_expires"), -1L) * 1000L;
            long timestamp = StringUtil.Hu(connection.FI("_persist_digestheader_timestamp"), -1L);
            long now, elapsed;
            bool result;
            bool valid = lifetime >= 0L && !(timestamp < 0L);
            if (!valid) {
                result = false;
            } else {
                now = ArrayCopier2.a();
                elapsed = now - timestamp;
                result = elapsed > lifetime * 0.9 || lifetime - elapsed < 10000L;
            }
            return result;
        }
        /// <summary>
        /// Sends one request and returns a ReadBuffer holding the response and, depending on the
        /// mode, its bytes or text. Tokens are added first when token settings are present. The
        /// response is always released in the finally block. Failures are remapped as follows: a
        /// 404 in mode "id" becomes ODataServiceException; 401, 429 and 403 follow their configured
        /// rules; a timeout becomes a 500; matches with keynotfoundmessage entries become
        /// ODataServiceException; other errors become BatchException.
        /// </summary>
        private ReadBuffer SendRequest(string url, string body, HttpRequest request, IMetadataSink sink, string method, bool readText, string mode) {
            ReadBuffer buffer = new ReadBuffer();
            ContentKind response = null;
            ResponseContentReader reader = null;
            BatchResponse properties = null;
            AuthSession session;
            bool lowerCaseBearer;
            string token, count;
            HttpSender sender;
            ColumnSchema headers;
            ServiceFaultException retryError;
            int waitTime;
            ServiceFaultException digestError;
            string keyNotFoundMessage, message;
            ReadBuffer result;
            bool skip;
            try {
                // Token handling runs when either "token" or "oauthaccesstoken" fails
                // StringUtil.Ts. A value made for POST is set first, and GET requests then get a
                // value made for GET.
                skip = StringUtil.Ts(Context.xx("token")) && StringUtil.Ts(Context.xx("oauthaccesstoken"));
                if (!skip) {
                    properties = Context.MF();
                    StringUtil.dg(Context.MK(), properties, false);
                    AuthTokenHelper.w(properties);
                    session = AuthSession.rN(properties);
                    session.rh(Context);
                    request.r(AuthTokenHelper.f(session, "POST", url));
                    skip = !method.Equals("GET");
                    if (!skip) {
                        lowerCaseBearer = StringUtil.HL(Context.xx("UseLowerCaseForBearerToken"), false);
                        token = AuthTokenHelper.f(session, "GET", url);
                        // With UseLowerCaseForBearerToken on, only the first letter is changed, so
                        // "Bearer abc" becomes "bearer abc".
                        skip = !lowerCaseBearer || !token.StartsWith("Bearer");
                        if (!skip) {
                            token = "b" + StringHelper2.l(token, 1);
                        }
                        request.r(token);
                    }
                }
                request.gk(url);
                buffer.W = response = new ContentKind(request);
                response.P(body);
                // A null sink, as in updates, deletes, batches and links, means no
                // ResponseContentReader is created. The error check after the try block then has
                // nothing to inspect.
                skip = sink == null;
                if (!skip) {
                    skip = !StringUtil.HL(Context.xx("addHeadersToOutput"), false);
                    if (!skip) {
                        sink.ML(true);
                        sink.MA(response);
                        sink.Mt(url);
                    }
                    reader = new ResponseContentReader(sink, response, Context.xx("requireheader"));
                    reader.SetEncoding(Charset);
                }
                count = Context.xx("count");
                // Three ways of reading the response: countonly keeps the raw bytes, readText
                // keeps decoded text using "charset", and otherwise response.X(method) runs with
                // the sink attached.
                skip = StringUtil.Ts(count) || !count.ToLower().Equals("countonly");
                if (!skip) {
                    sender = new HttpSender();
                    buffer.ByteBuffer = sender.o(response, method);
                } else {
                    skip = !readText;
                    if (!skip) {
                        sender = new HttpSender();
                        buffer.Text = sender.e(response, method, Context.xx("charset"));
                    } else {
                        response.X(method);
                    }
                }
            } catch (CodedException ex) {
                // A failure that happens before the response object exists, such as during token
                // handling, is rethrown unchanged.
                if (response == null) {
                    throw;
                }
                // For text/plain error responses where the reader recorded an error, the exception
                // is rebuilt with the reader's message. Each of the four named types keeps its
                // type, and anything else becomes a CodedException whose code is the status.
                skip = response.w() == null || !response.w().Contains("text/plain") || reader == null || reader.error == null;
                if (!skip) {
                    skip = !(ex is ServerErrorException);
                    if (!skip) {
                        ex = new ServerErrorException(string.Concat(response.f()), StringUtil.yF(reader.error), ex);
                    } else {
                        skip = !(ex is UnauthorizedException);
                        if (!skip) {
                            ex = new UnauthorizedException(StringUtil.yF(reader.error), ex);
                        } else {
                            skip = !(ex is ODataServiceException);
                            if (!skip) {
                                ex = new ODataServiceException(StringUtil.yF(reader.error));
                            } else {
                                skip = !(ex is ServiceFaultException);
                                if (!skip) {
                                    ex = new ServiceFaultException(StringUtil.yF(reader.error));
                                } else {
                                    ex = new CodedException(string.Concat(response.f()), StringUtil.yF(reader.error), ex);
                                }
                            }
                        }
                    }
                }
                skip = response.f() != 404 || !"id".Equals(mode);
                if (!skip) {
                    throw new ODataServiceException(StringUtil.yF(ex));
                }
                // With both refresh-token settings present, a 401 throws UnauthorizedException
                // "401" when the named response header matches the configured value. Any other 401
                // skips the 429, 403 and timeout checks and goes on to the keynotfoundmessage
                // loop.
                skip = StringUtil.Ts(Context.xx("refreshTokenHeaderName")) || StringUtil.Ts(Context.xx("refreshTokenHeaderValue")) || !(response.f() == 401);
                if (!skip) {
                    skip = !StringUtil.z(StringUtil.Pl(response.u().w(Context.xx("refreshTokenHeaderName").ToLower())), Context.xx("refreshTokenHeaderValue"), true);
                    if (!skip) {
                        throw new UnauthorizedException("401", StringUtil.yF(ex));
                    }
                } else {
                    // A 429 with retryHeaderTimeToWaitName set always throws ServiceFaultException
                    // "429". A wait is attached only when it is positive. Timestamp units subtract
                    // the current time reading. UnixTimeStamp and "Second" values are multiplied
                    // by 1000, so a header of "5" with unit Second gives 5000. An unknown unit
                    // attaches no wait.
                    skip = StringUtil.Ts(Context.xx("retryHeaderTimeToWaitName")) || !(response.f() == 429);
                    if (!skip) {
                        headers = response.u();
                        retryError = new ServiceFaultException("429", StringUtil.yF(ex));
                        skip = !StringUtil.HV(Context.xx("retryHeaderTimeUnit"), "UnixMilliTimeStamp");
                        if (!skip) {
                            waitTime = (int)(StringUtil.Hu(StringUtil.Pl(headers.w(Context.xx("retryHeaderTimeToWaitName").ToLower())), 0L) - DateTimeValue.i().Vk());
                            skip = waitTime <= 0;
                            if (!skip) {
                                retryError.h(waitTime);
                            }
                        } else {
                            skip = !StringUtil.HV(Context.xx("retryHeaderTimeUnit"), "UnixTimeStamp");
                            if (!skip) {
                                waitTime = (int)(StringUtil.Hu(StringUtil.Pl(headers.w(Context.xx("retryHeaderTimeToWaitName").ToLower())), 0L) - DateTimeValue.i().Vx());
                                skip = waitTime <= 0;
                                if (!skip) {
                                    retryError.h(waitTime * 1000);
                                }
                            } else {
                                waitTime = StringUtil.Hi(StringUtil.Pl(headers.w(Context.xx("retryHeaderTimeToWaitName").ToLower())), 0);
                                skip = waitTime <= 0;
                                if (!skip) {
                                    skip = !StringUtil.Ts(Context.xx("retryHeaderTimeUnit")) && !StringUtil.HV(Context.xx("retryHeaderTimeUnit"), "MilliSecond");
                                    if (!skip) {
                                        retryError.h(waitTime);
                                    } else {
                                        skip = !StringUtil.HV(Context.xx("retryHeaderTimeUnit"), "Second");
                                        if (!skip) {
                                            retryError.h(waitTime * 1000);
                                        }
                                    }
                                }
                            }
                        }
                        throw retryError;
                    }
                    // This 403 message means the request digest was rejected. Writing "0" as the
                    // digest expiry makes IsDigestExpired report true, so the next
                    // AddRequestDigest fetches a new digest.
                    skip = response.f() != 403 || !StringUtil.z(StringUtil.yF(ex), "The security validation for this page is invalid and might be corrupted.", true);
                    if (!skip) {
                        digestError = new ServiceFaultException("403", StringUtil.yF(ex));
                        ((DriverConnection)Context.xL("connection")).KZ("_persist_digestheader_expires", "0");
                        throw digestError;
                    }
                    // Only text-reading calls, meaning batch and link reads, turn a status-0
                    // "timeout" message into the 500 error that points to the Timeout property.
                    skip = !readText || response.f() != 0 || !StringUtil.z(StringUtil.yF(ex), "timeout", true);
                    if (!skip) {
                        throw LocalizedMessages.CreateException("500", "The operation has Timed Out, try giving a higher value to the connection property Timeout or set it to 0 to wait indefinitely.", new object[0]);
                    }
                }
                // Each configured keynotfoundmessage is searched for in the error text. The first
                // match turns the failure into ODataServiceException, and with no match the
                // exception as remapped above is thrown.
                for (int i = 0; i < Context.xE("keynotfoundmessage"); i++) {
                    keyNotFoundMessage = Context.UZ("keynotfoundmessage", i);
                    skip = StringUtil.Ts(keyNotFoundMessage) || !StringUtil.z(StringUtil.yF(ex), keyNotFoundMessage, true);
                    if (!skip) {
                        throw new ODataServiceException(StringUtil.yF(ex));
                    }
                }
                throw ex;
            } catch (System.Exception ex) {
                message = StringUtil.yF(ex);
                skip = message.Equals("Interrupted.");
                if (!skip) {
                    throw new BatchException(message);
                }
            } finally {
                if (response != null) {
                    response.k();
                }
            }
            // Errors that the content reader recorded without throwing are raised here, after the
            // response has been released.
            skip = reader == null || reader.error == null;
            if (!skip) {
                throw reader.error;
            }
            result = buffer;
            return result;
        }
        /// <summary>
        /// Keeps the current Charset when StringUtil.Ts is true for the argument.
        /// </summary>
        private void SetCharset(string charset) {
            bool skip = StringUtil.Ts(charset);
            if (!skip) {
                Charset = charset;
            }
        }
        /// <summary>
        /// Returns the "link" value, or "" when StringUtil.Ts is true for it, for use as the link
        /// argument of the entry builders.
        /// </summary>
        private string GetLink(IRequestContext context) {
            string result;
            bool skip = StringUtil.Ts(context.xx("link"));
            if (!skip) {
                result = context.xx("link");
            } else {
                result = "";
            }
            return result;
        }
        /// <summary>
        /// Reads the parallel propertyname, propertyvalue and propertytype lists by index and
        /// registers each entry in EntityTypes through AddProperty. The three counts must be equal.
        /// For example, counts of 3, 2 and 2 throw BatchException with "...not equal. 322", because
        /// string.Concat joins them with no separators.
        /// </summary>
        protected internal void ReadCustomProperties() {
            int nameCount = Context.xE("propertyname");
            int valueCount = Context.xE("propertyvalue");
            int typeCount = Context.xE("propertytype");
            EdmPropertyInfo property;
            string name, type;
            bool skip = nameCount != valueCount || !(valueCount == typeCount);
            if (!skip) {
                for (int i = 0; i < nameCount; i++) {
                    property = new EdmPropertyInfo();
                    name = Context.UZ("propertyname", i);
                    type = Context.UZ("propertytype", i);
                    property.outputText = Context.UZ("propertyvalue", i);
                    // A value becomes null only when it is the text null and propertyisnull is
                    // true for the same index. The value null on its own stays as text.
                    skip = !StringUtil.HV(property.outputText, "null") || !StringUtil.HL(Context.UZ("propertyisnull", i), false);
                    if (!skip) {
                        property.outputText = null;
                    }
                    this.AddProperty(property, type, name, i);
                }
            } else {
                object[] parts = new object[4];
                parts[0] = "The number of property names, values, and types are not equal. ";
                parts[1] = nameCount;
                parts[2] = valueCount;
                parts[3] = typeCount;
                throw new BatchException(string.Concat(parts));
            }
        }
        /// <summary>
        /// Turns one name and type pair into EntityTypes entries. The cases are: a
        /// "#Collection(...)" type; a dotted name with a non-Edm type, which becomes a chain of
        /// nested entries; a type that contains but does not start with "Edm.", which becomes an
        /// enumeration; and any other pair, stored as given.
        /// </summary>
        private void AddProperty(EdmPropertyInfo property, string type, string name, int index) {
            string[] types, names;
            int depth;
            EdmPropertyInfo parent;
            int level;
            string part;
            EdmPropertyInfo child;
            string leafType;
            int end;
            bool skip = !(type.IndexOf("#Collection(") == 0);
            if (!skip) {
                property.isCollection = true;
                // Cuts the first 12 characters, the length of "#Collection(", and the final ")",
                // so "#Collection(Edm.String)" becomes "Edm.String". Text with several
                // '|'-separated types, such as "A|B", goes through AddProperty again. It no longer
                // starts with "#Collection(", so one of the other cases handles it.
                type = StringHelper2.G(type, 12, type.Length - 1);
                types = StringUtil.Vm(type, true, '|');
                skip = types.Length == 1;
                if (!skip) {
                    this.AddProperty(property, type, name, index);
                } else {
                    property.internalColumnName = name;
                    property.internalDataType = type;
                    EntityTypes.T(property.internalColumnName, property);
                }
            } else {
                skip = type.IndexOf("Edm.") == 0 || !(name.IndexOf('.') > 0);
                if (!skip) {
                    types = StringUtil.Vm(type, true, '|');
                    names = StringUtil.Vm(name, true, '.');
                    // Names and types are matched by position. For example, "Address.City" with
                    // type "NS.Address|Edm.String" gives depth 2. The loop creates or reuses
                    // Address with type NS.Address, and City with type Edm.String becomes its
                    // child. When depth is 1, parent stays null and nothing is registered.
                    depth = types.Length < names.Length ? types.Length : names.Length;
                    parent = null;
                    for (level = 0; level < depth - 1; level++) {
                        part = names[level];
                        // At the top level, an existing EntityTypes entry with the same name is
                        // reused. Deeper levels reuse or create entries in childProperties, so two
                        // leaves under the same prefix end up under one parent.
                        skip = parent != null || !EntityTypes.ContainsKey(part);
                        if (!skip) {
                            parent = EntityTypes.X(part);
                        } else {
                            skip = !(parent == null);
                            if (!skip) {
                                parent = new EdmPropertyInfo();
                                parent.internalColumnName = part;
                                parent.internalDataType = types[level];
                                parent.childProperties = new LookupTable<string, EdmPropertyInfo>();
                                EntityTypes.T(parent.internalColumnName, parent);
                            } else {
                                skip = !parent.childProperties.ContainsKey(part);
                                if (!skip) {
                                    parent = parent.childProperties.X(part);
                                } else {
                                    child = new EdmPropertyInfo();
                                    child.internalColumnName = part;
                                    child.internalDataType = types[level];
                                    child.childProperties = new LookupTable<string, EdmPropertyInfo>();
                                    parent.childProperties.T(child.internalColumnName, child);
                                    parent = child;
                                }
                            }
                        }
                    }
                    skip = parent == null;
                    if (!skip) {
                        leafType = types[level];
                        // A "Collection(" prefix on the leaf type is cut at 11 characters, its
                        // length, along with a closing ")" if there is one, and the leaf is marked
                        // as a collection. Any text before "Edm." is then dropped.
                        skip = !(leafType.IndexOf("Collection(") == 0);
                        if (!skip) {
                            end = leafType.EndsWith(")") ? leafType.Length - 1 : leafType.Length;
                            leafType = StringHelper2.G(leafType, 11, end);
                            property.isCollection = true;
                        }
                        property.internalColumnName = names[level];
                        skip = leafType.IndexOf("Edm.") <= -1;
                        if (!skip) {
                            property.internalDataType = StringHelper2.l(leafType, leafType.IndexOf("Edm."));
                        } else {
                            property.internalDataType = leafType;
                        }
                        parent.childProperties.T(property.internalColumnName, property);
                    }
                } else {
                    skip = type.IndexOf("Edm.") == 0 || !(type.IndexOf("Edm.") > -1);
                    if (!skip) {
                        // In JSON format, outputText is read again from propertyvalue, so a null
                        // set by ReadCustomProperties does not carry through for enumerations.
                        skip = !Format.Equals("JSON");
                        if (!skip) {
                            property.outputText = Context.UZ("propertyvalue", index);
                        }
                        property.internalColumnName = name;
                        // The enumeration type is the text before ".Edm.", so "NS.Color.Edm.Int32"
                        // is stored as "NS.Color".
                        property.internalDataType = StringHelper2.G(type, 0, type.IndexOf(".Edm."));
                        property.isEnumeration = true;
                        EntityTypes.T(property.internalColumnName, property);
                    } else {
                        property.internalColumnName = Context.UZ("propertyname", index);
                        property.internalDataType = Context.UZ("propertytype", index);
                        EntityTypes.T(property.internalColumnName, property);
                    }
                }
            }
        }
        /// <summary>
        /// Unless appendAcceptHeader is off, XML or ATOM asks for the Atom/XML types and JSON asks
        /// for application/json, with the metadata suffix added when UseIdUrl is set. The suffix is
        /// ";odata.metadata=full" for version 4 and above and ";odata=verbose" below that. An empty
        /// Format adds nothing.
        /// </summary>
        private void AddAcceptHeader(HttpRequest request) {
            bool skip = !StringUtil.HL(Context.xx("appendAcceptHeader"), true);
            if (!skip) {
                skip = !Format.Equals("ATOM") && !Format.Equals("XML");
                if (!skip) {
                    request.f("accept", "application/atom+xml,application/atomsvc+xml,application/xml");
                } else {
                    skip = !Format.Equals("JSON") || !(ODataVersion >= 4d);
                    if (!skip) {
                        request.f("accept", "application/json" + (UseIdUrl ? ";odata.metadata=full" : ""));
                    } else {
                        skip = !Format.Equals("JSON");
                        if (!skip) {
                            request.f("accept", "application/json" + (UseIdUrl ? ";odata=verbose" : ""));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Version 4 and above sends OData-MaxVersion 4.0. Versions 2 up to 4 send matching Max and
        /// Min DataServiceVersion values, so 3.0 sends "3.0" in both. Below 2, including the auto
        /// value -1, no version header is sent.
        /// </summary>
        private void AddVersionHeaders(HttpRequest request) {
            bool skip = !(ODataVersion >= 4d);
            if (!skip) {
                request.f("OData-MaxVersion", "4.0");
            } else {
                skip = !(ODataVersion >= 2d) || !(ODataVersion < 4d);
                if (!skip) {
                    request.f("MaxDataServiceVersion", this.GetDataServiceVersion(ODataVersion));
                    request.f("MinDataServiceVersion", this.GetDataServiceVersion(ODataVersion));
                }
            }
        }
        /// <summary>
        /// The argument only decides the "4.0" case. The lower ranges are read from the
        /// ODataVersion field: 3 up to 4 gives "3.0", 2 up to 3 gives "2.0", 1 up to 2 gives "1.0",
        /// and anything lower gives "auto".
        /// </summary>
        public string GetDataServiceVersion(double version) {
            string value = "4.0";
            string result;
            bool skip = !(version >= 4d);
            if (!skip) {
                value = "4.0";
            } else {
                skip = !(ODataVersion >= 3d) || !(ODataVersion < 4d);
                if (!skip) {
                    value = "3.0";
                } else {
                    skip = !(ODataVersion >= 2d) || !(ODataVersion < 3d);
                    if (!skip) {
                        value = "2.0";
                    } else {
                        skip = !(ODataVersion >= 1d);
                        if (!skip) {
                            value = "1.0";
                        } else {
                            value = "auto";
                        }
                    }
                }
            }
            result = value;
            return result;
        }
        /// <summary>
        /// Text after the first ';' is dropped when the semicolon is past position 0, so
        /// "4.0;odata.metadata=minimal" becomes "4.0". A match with "auto" stores -1. Otherwise the
        /// value is parsed with en-US rules and 3 as the fallback, and the result is logged at
        /// level 5.
        /// </summary>
        public void SetODataVersion(string version) {
            bool skip = StringUtil.Ts(version);
            if (!skip) {
                skip = version.IndexOf(';') <= 0;
                if (!skip) {
                    version = StringHelper2.G(version, 0, version.IndexOf(';'));
                }
                skip = !StringHelper2.y(version, "auto");
                if (!skip) {
                    ODataVersion = -1d;
                } else {
                    ODataVersion = StringUtil.a(version, 3d, System.Globalization.CultureInfo.GetCultureInfo("en-US"));
                }
                LogMessage(5, "Detected ODataVersion set to: " + (ODataVersion == -1d ? "Auto" : string.Concat(ODataVersion)));
            }
        }
        /// <summary>
        /// "json" and "xml" in any letter case are stored upper-cased. Only the exact text "ATOM"
        /// maps to "XML". Any other value, including "atom", leaves Format unchanged.
        /// </summary>
        public void SetFormat(string format) {
            bool skip = !format.ToUpper().Equals("JSON") && !format.ToUpper().Equals("XML");
            if (!skip) {
                Format = format.ToUpper();
            } else {
                skip = !format.Equals("ATOM");
                if (!skip) {
                    Format = "XML";
                }
            }
        }
        protected internal void LogMessage(int level, string message) {
            LogWithCategory(level, message, LogCategory.r);
        }
        /// <summary>
        /// Logging happens only when logfile and verbosity are both present and the verbosity
        /// number, 1 by default, is at least level. The version message at level 5 therefore needs
        /// a verbosity of 5 or more. The entry is written at the configured verbosity, not at
        /// level.
        /// </summary>
        protected internal void LogWithCategory(int level, string message, LogCategory category) {
            ProviderLog logger;
            bool skip = StringUtil.Ts(Context.xx("logfile")) || StringUtil.Ts(Context.xx("verbosity")) || StringUtil.Hi(Context.xx("verbosity"), 1) < level;
            if (!skip) {
                logger = (ProviderLog)Context.xL("logger");
                logger.b(StringUtil.Hi(Context.xx("verbosity"), 1), category, message, new object[0]);
            }
        }
        /// <summary>
        /// Returns true when StringUtil.Ts is true for validwritestatuscodes. Otherwise the status
        /// as text, such as "204", must equal one entry of the comma-separated list, such as
        /// "200,204".
        /// </summary>
        private bool IsValidWriteStatus(ContentKind response) {
            string validCodes = Context.xx("validwritestatuscodes");
            string status;
            bool result;
            bool skip = !StringUtil.Ts(validCodes);
            if (!skip) {
                result = true;
            } else {
                status = string.Concat(response.f());
                string[] codes = StringUtil.c(validCodes, true, ",", true);
                result = false;
                foreach (string code in codes) {
                    skip = !status.Equals(code);
                    if (!skip) {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// The three-byte prefix that InvokeOperation skips at the start of a countonly response
        /// before reading the count text.
        /// </summary>
        private static byte[] Utf8Bom = new byte[] { 239, 187, 191 };
    }
}
