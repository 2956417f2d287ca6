/*
 * Sends OData requests for one input object N. It reads connection settings from N, builds service
 * URLs and query strings, and sets version, accept, content-type, authorization and digest headers
 * on a new QY for each request. Every request goes through SendRequest, which turns failures into
 * the library's exception types. Read paths hand responses to parser objects (QzT, QzA, QzN, Qzv)
 * or to JSON and XML readers, while write paths build bodies from the properties gathered into dyn
 * and write result rows back to N. Fields such as the base url y, the format dyo, the version J
 * and the charset m keep their values between calls, so earlier calls like ve, vb or a direct read
 * shape later ones on the same instance.
 */
using System;
using ceo;
using belmelia;
using ceo240s;
using System.Collections.Generic;
using System.Globalization;
using vBm.Diagnostics;
using vZs.vBm.Diagnostics;

namespace belmelia
{
    /// <summary>
    /// Each request method builds its own QY, so only the fields carry over between calls. N is set
    /// only by the one-argument constructor, and every request method reads settings from it, so an
    /// instance made with the parameterless constructor has no input to work with.
    /// </summary>
    class QGF
    {
        // Input/output class
        protected internal QQU N;


        // Implementation details
        protected internal vJd<String, QzU> dyn = new vJd<String, QzU>();
        /// <summary>
        /// Charset passed to QGJ for each parsed response. SetCharset replaces it only when rH.Le
        /// returns false for the new value, so the "utf-8" default survives when no charset is
        /// given.
        /// </summary>
        protected internal String m = "utf-8";
        /// <summary>
        /// Base service url. It stays empty until n copies "baseurl" into it, e.g. copies the
        /// chosen direct url, or outside code sets it. The URL builders prefer it over the "url"
        /// value whenever rH.Le returns false for it.
        /// </summary>
        protected internal String y = "";
        /// <summary>
        /// Format value, compared case-sensitively against "JSON", "XML" and "ATOM". vb stores the
        /// first two upper-cased, i forces "XML", c and b turn an empty value into "XML", and w
        /// overwrites it with the lower-cased "format" value.
        /// </summary>
        protected internal String dyo = "";
        /// <summary>
        /// The date, time, date-time and offset patterns Q, O, dyp and S, plus the target zone V,
        /// are defaults that the constructor may override from N. GetBodyFormat passes them to a
        /// body format when rH.Le rejects that format's A().
        /// </summary>
        protected internal String Q = "yyyy-MM-dd";
        protected internal String O = "HH:mm:ss";
        protected internal String dyp = "yyyy-MM-dd'T'HH:mm:ss";
        protected internal String S = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
        protected internal String V = null;
        /// <summary>
        /// Numeric OData version, where -1 stands for auto as ve sets it. Version checks compare
        /// against 2, 3 and 4, so -1 takes the oldest branches: MERGE for updates, $links in link
        /// urls, no version headers, and QGG as the body format.
        /// </summary>
        protected internal double J = -1;
        /// <summary>
        /// Read from "useidurl" in the constructor. When true, SetAcceptHeader adds
        /// ";odata.metadata=full" to JSON at version 4 and above, and ";odata=verbose" to JSON
        /// below it.
        /// </summary>
        protected internal bool h = false; // use idurl
        /// <summary>
        /// Assigned only by i: from the feed parser when FeedURL is present, or from the schema
        /// parser after a network metadata fetch. KU reads it and t clears it.
        /// </summary>
        private QGc parsedResult = null;

        /// <summary>
        /// n compares the first three response bytes against these, so a count body that starts
        /// with them is decoded from offset 3.
        /// </summary>
        private static byte[] Utf8Preamble = { (byte)0xEF, (byte)0xBB, (byte)0xBF }; // UTF-8 preamble/BOM

        // Constructors
        public QGF() : base() { }

        /// <summary>
        /// Stores the input and applies its optional overrides: time, date-time, date and offset
        /// formats, a target timezone and the useidurl flag. Each override applies only when rH.Le
        /// returns false for the value, so unset keys keep the field defaults.
        /// </summary>
        public QGF(QQU input)
            : this()
        {
            N = input;

            // See if a timeformat is set and set it.
            if (!rH.Le(N.OO("TimeFormat")))
            {
                O = N.OO("TimeFormat");
            }

            // See if a dateformat is set and set it.
            if (!rH.Le(N.OO("DateTimeFormat")))
            {
                dyp = N.OO("DateTimeFormat");
            }

            if (!rH.Le(N.OO("DateFormat")))
            {
                Q = N.OO("DateFormat");
            }

            if (!rH.Le(N.OO("DateTimeOffsetFormat")))
            {
                S = N.OO("DateTimeOffsetFormat");
            }

            if (!rH.Le(N.OO("ConvertToTimezone")))
            {
                V = N.OO("ConvertToTimezone");
            }

            if (!rH.Le(N.OO("useidurl")))
            {
                h = rH.DF(N.OO("useidurl"), h);
            }

        }

        /// <summary>
        /// This method is called to execute direct urls like $metadata and FeedURL.
        /// </summary>
        public void n(String apiURL, String odataCommandType, String httpMethod)
        {
            // Set encoding.
            SetCharset(N.OO("charset"));

            // Get Http connection
            QY httpCon = new QY(N.mT(), ez.XM(N));
            httpCon.pE((OB)N.Ox("logger"));

            // Set HttpMethod.
            if (rH.Le(httpMethod))
            {
                // An empty method means GET. Any other verb is upper-cased so that the exact
                // comparisons below against "POST", "GET" and "PUT" match whatever case the caller
                // used.
                httpMethod = "GET";
            }
            else
            {
                httpMethod = httpMethod.ToUpper();
            }

            // count is read once and used twice. A "countonly" value skips the accept header and
            // makes the response bytes be read back as a single count value.
            String count = N.OO("count");

            // Determine url resource.
            if (odataCommandType.Equals("search") ||
                odataCommandType.Equals("id") ||
                odataCommandType.Equals("entityhref"))
            {
                // Get the url resource.
                if (!rH.Le(y))
                {
                    // For search, id and entityhref the url is rebuilt by Y, starting from y when
                    // it is set and from the passed url otherwise; Y may replace it entirely with
                    // a "directurl" value. Other command types only go through ValidateUrl and are
                    // then used as given.
                    apiURL = Y(y, odataCommandType);
                }
                else
                {
                    apiURL = Y(apiURL, odataCommandType);
                }
            }
            else
            {
                apiURL = ValidateUrl(apiURL);
            }

            // Create headers.
            Qzv headers = new Qzv(N);
            // The baseurl fallback runs after the request url was chosen above, so it affects y
            // only for later calls on this instance, such as the metadata, direct, insert and
            // batch paths.
            if (rH.Le(y) && !rH.Le(N.OO("baseurl")))
            {
                // Use the base url.
                y = N.OO("baseurl");
            }

            // Runs after the base url fallback, so a non-empty y ends with "/" afterwards.
            if (!rH.Le(y) && !y.EndsWith("/"))
            {
                y = y += "/";
            }

            if (odataCommandType.Equals("id"))
            {
                // Qzv flags: an id read sets H and a "Singleton" kind sets D. The collection
                // format (lower-cased) and the pushOnNavigation value are copied as given.
                headers.H = true;
            }

            if ("Singleton".Equals(N.OO("kind")))
            {
                headers.D = true;
            }

            // Set the collection format.
            if (!rH.Le(N.OO("collectionformat")))
            {
                headers.t = N.OO("collectionformat").ToLower();
            }

            if (!rH.Le(N.OO("pushOnNavigation")))
            {
                headers.dzj = N.OO("pushOnNavigation");
            }

            if (rH.Le(count) || !count.ToLower().Equals("countonly"))
            {
                // Set the accept header.
                SetAcceptHeader(httpCon);
            }

            SetVersionHeaders(httpCon);

            // Unescape apostrophes in the url.
            apiURL = rH.CK(apiURL, "&apos;", "'");

            // Get post data.
            String postData = N.OO("postdata");
            if (rH.Le(postData))
            {
                postData = "";
            }

            // Now send the results.
            QGY response = null;

            // POST is sent with an empty body and only PUT carries postdata. Any other verb, such
            // as PATCH or DELETE, is named in an "x-http-method" header while the request itself
            // goes out as POST.
            if (httpMethod.Equals("POST"))
            {
                response = SendRequest(apiURL, "", httpCon, headers, httpMethod, false, odataCommandType);
            }
            else if (httpMethod.Equals("GET"))
            {
                response = SendRequest(apiURL, "", httpCon, headers, "GET", false, odataCommandType);
            }
            else if (httpMethod.Equals("PUT"))
            {
                response = SendRequest(apiURL, postData, httpCon, headers, "PUT", false, odataCommandType);
            }
            else
            {
                // Change SendStatus to POST.
                httpCon.r("x-http-method", httpMethod);

                // Send data to url using the httpcon method.
                response = SendRequest(apiURL, "", httpCon, headers, "POST", false, odataCommandType);
            }

            // SendRequest fills w only in countonly mode, and responseData is only read inside the
            // countonly branch below.
            byte[] responseData = response.w;

            // Handle the $count call separately, since we convert the result to an integer automatically.
            if (!rH.Le(count) && count.ToLower().Equals("countonly"))
            {
                int recordsFetched = 0;
                // Example: a body made of the three preamble bytes followed by "42" gives an
                // offset of 3 and a length of 5 - 3 = 2, so "42" is written as count. A body
                // shorter than three bytes is decoded from offset 0.
                if (response.w.Length >= 3)
                {
                    if (responseData[0] == QGF.Utf8Preamble[0] && responseData[1] == QGF.Utf8Preamble[1] && responseData[2] == QGF.Utf8Preamble[2])
                    {
                        // UTF-8 preamble/BOM data. Start at index 3 and return the data as a string.
                        recordsFetched = 3;
                    }
                }

                N.mI().Bg(true);
                N.mI().gx("count", rH.ss(responseData, recordsFetched, responseData.Length - recordsFetched));
                N.mW();
            }
        }

        /// <summary>
        /// Returns what i last stored. The value is null before any call to i and after t, and an i
        /// call that reads a metadata file leaves it unchanged.
        /// </summary>
        public virtual QGc KU()
        {
            QGc a = parsedResult;
            return a;
        }

        /// <summary>
        /// Clears only parsedResult; dyn, y, dyo, J and the other fields keep their values.
        /// </summary>
        public virtual void t()
        {
            parsedResult = null;
        }

        /// <summary>
        /// Executes a feedurl, $metadata, or service document.
        /// </summary>
        public void L(bool useInputOdataVersion)
        {
            // Forwards to i with overrideAcceptHeader false, so a metadata request has its accept
            // header removed and not replaced.
            i(useInputOdataVersion, false);
        }

        public void i(bool useInputOdataVersion, bool overrideAcceptHeader)
        {
            // Set encoding.
            SetCharset(N.OO("charset"));

            // A FeedURL takes precedence. The feed is fetched with GET through QzA, parsedResult
            // comes from that parser, and the service-document branch below is skipped.
            if (!rH.Le(N.OO("FeedURL")))
            {
                QzA feed = new QzA(N);
                feed.yO(N.OO("FeedURL"));

                // Request XML data
                QY httpCon = new QY(N.mT(), ez.XM(N));
                httpCon.pE((OB)N.Ox("logger"));
                SetVersionHeaders(httpCon);

                SendRequest(N.OO("FeedURL"), "", httpCon, feed, "GET", false, "");
                feed.KI();
                parsedResult = feed.KU();
            }
            else
            {
                // Get service document.
                dyo = "XML";

                // Create a schema parser.
                QzT parser = new QzT(N);
                // J is passed as text, so auto becomes "-1". The parser then gets the format,
                // which was just forced to XML, and the caller's flag.
                parser.ve(J + "");
                parser.vb(dyo);
                parser.X(useInputOdataVersion);

                // Use the metadata file if one is set.
                if (!rH.Le(N.OO("_metadatafile")))
                {
                    // A metadata file replaces the network fetch. In that case parsedResult keeps
                    // its previous value, and parser.KI is the only call that runs afterwards.
                    parser.yy(N.OO("_metadatafile"));
                }
                else
                {
                    // Get the metadata.			
                    String metaURL = "";
                    if (!rH.Le(N.OO("_odataserviceurl")))
                    {
                        metaURL = Y(N.OO("_odataserviceurl"), "metadata");
                    }
                    else if (!rH.Le(y))
                    {
                        metaURL = Y(y, "metadata");
                    }
                    else
                    {
                        metaURL = Y(N.OO("url"), "metadata");
                    }

                    // Request response.
                    QY httpCon = new QY(N.mT(), ez.XM(N));
                    httpCon.pE((OB)N.Ox("logger"));
                    // With getannotations, any Prefer value already on the connection comes first
                    // in sb, followed by a comma and the annotations preference.
                    if (rH.DF(N.OO("getannotations"), false))
                    {
                        QTT sb = new QTT();
                        if (httpCon.JV().ContainsKey("Prefer"))
                        {
                            sb.BK(httpCon.JV().w("Prefer")).BK(",");
                        }

                        sb.BK("odata.include-annotations=\"*\"");
                        httpCon.JV().F("Prefer", sb.ToString());
                    }

                    SetVersionHeaders(httpCon);

                    // Remove any accept header.
                    if (httpCon.JV().ContainsKey("accept"))
                    {
                        // Only a key spelled "accept" is looked for and removed. With
                        // overrideAcceptHeader the Atom and XML types are then requested
                        // explicitly.
                        httpCon.JV().Remove("accept");
                    }

                    // If overrideAcceptHeader is set, request XML in case the OData version is older.
                    if (overrideAcceptHeader)
                    {
                        httpCon.JV().F("Accept", "application/atom+xml,application/atomsvc+xml,application/xml");
                    }

                    // Only an exception whose text contains "404" (as tested by rH.CQ) gets a
                    // retry. Every other failure, and a 404 with no context url to fall back to,
                    // is rethrown as OW with code "404" whatever the actual status was.
                    try
                    {
                        SendRequest(metaURL, "", httpCon, parser, "GET", false, "");
                    }
                    catch (System.Exception ex)
                    {
                        if (rH.CQ(rH.sF(ex), "404", false))
                        {
                            // Try again with the context url.
                            metaURL = GetContextUrl();

                            // The first fallback is the "@odata.context" value. If it is empty,
                            // N.gI is called with a new Qpe and the context url is read once more
                            // before giving up.
                            if (!rH.Le(metaURL))
                            {
                                RetryMetadataRequest(parser, httpCon, metaURL);
                            }
                            else
                            {
                                // Try another fall back before sending an exception.
                                N.gI(new Qpe(), N.mT());
                                metaURL = GetContextUrl();

                                if (!rH.Le(metaURL))
                                {
                                    RetryMetadataRequest(parser, httpCon, metaURL);
                                }
                                else
                                {
                                    throw new OW("404", rH.sF(ex), ex);
                                }
                            }
                        }
                        else
                        {
                            throw new OW("404", rH.sF(ex), ex);
                        }
                    }

                    // parsedResult is taken before parser.t runs. parser.KI runs last on both the
                    // file path and the network path.
                    parsedResult = parser.KU();

                    // Cleanup
                    parser.t();
                }

                // Now close the connection.
                parser.KI();
            }
        }

        private String GetContextUrl()
        {
            HQA json = ez.Xh(N);
            String context = (String)ez.sC(json, "@odata.context");
            return context;
        }

        /// <summary>
        /// Calls parser.L before resending on the same connection, which still carries the version,
        /// Prefer and accept settings made in i.
        /// </summary>
        private void RetryMetadataRequest(QzT parser, QY httpCon, String metaURL)
        {
            parser.L();
            SendRequest(metaURL, "", httpCon, parser, "GET", false, "");
        }

        /// <summary>
        /// Executes the directurl for selecting, metadata, and custom Url's.
        /// </summary>
        public void e()
        {
            // Set endoding.
            SetCharset(N.OO("charset"));

            // Create a Http connection.
            QY httpCon = new QY(N.mT(), ez.XM(N));
            httpCon.pE((OB)N.Ox("logger"));

            // Get the direct url.
            String directUrl = "";
            // Url priority: _odataserviceurl as given, without validation, then y, FeedURL and
            // url, each checked by ValidateUrl. The chosen url also becomes y when y is still
            // empty.
            if (!rH.Le(N.OO("_odataserviceurl")))
            {
                directUrl = N.OO("_odataserviceurl");
            }
            else if (!rH.Le(y))
            {
                directUrl = ValidateUrl(y);
            }
            else if (!rH.Le(N.OO("FeedURL")))
            {
                directUrl = ValidateUrl(N.OO("FeedURL"));
            }
            else
            {
                directUrl = ValidateUrl(N.OO("url"));
            }

            if (rH.Le(y))
            {
                y = directUrl;
            }

            // The accept header follows dyo, and no accept header is set here when dyo is empty or
            // lower-case. The XML case goes through httpCon.r, while JSON writes through JV().F.
            if (dyo.Equals("ATOM") || dyo.Equals("XML"))
            {
                httpCon.r("accept", "application/atom+xml,application/atomsvc+xml,application/xml");
            }
            else if (dyo.Equals("JSON"))
            {
                // Set the accept header.
                httpCon.JV().F("accept", "application/json");
            }

            SetVersionHeaders(httpCon);

            // Create the schema parser.
            QzN parser = new QzN(N);
            parser.X(true);
            parser.y = directUrl;
            if (!parser.y.EndsWith("/"))
            {
                parser.y = parser.y += "/";
            }

            // Send data to url using the httpcon method.
            if (!rH.Le(N.OO("FeedURL")))
            {
                // Do a different check if this is the feed.
                parser.L(true);
            }
            else if (!rH.Le(N.OO("customurlparams")))
            {
                // customurlparams are appended only when no FeedURL is set. With a FeedURL the
                // parser gets L(true) and the url is sent as chosen.
                directUrl = directUrl + "?" + N.OO("customurlparams");
            }

            SendRequest(directUrl, "", httpCon, parser, "GET", false, "");

            // Close connection.
            parser.KI();
        }

        /// <summary>
        /// This method will perform an Insert into OData on the given URL.
        /// </summary>
        /// <param name="httpMethod">The http method to use.</param>
        public void c(String httpMethod)
        {
            // Set encoding.
            SetCharset(N.OO("charset"));

            // Create a Http Con.
            QY httpCon = new QY(N.mT(), ez.XM(N));
            httpCon.pE((OB)N.Ox("logger"));

            // An empty format falls back to XML, which selects the Atom content type and the Qzl.d
            // body builder below.
            if (dyo.Equals(""))
            {
                dyo = "XML";
            }

            // Set HttpMethod.
            if (rH.Le(httpMethod))
            {
                // Insert defaults to POST. Other verbs are upper-cased, and any verb other than
                // POST or PUT is sent as POST with an "x-http-method" header.
                httpMethod = "POST";
            }
            else
            {
                httpMethod = httpMethod.ToUpper();
            }

            // Get the apiURL resource.
            String apiURL = "";
            if (!rH.Le(y))
            {
                // Y with "insert" uses customUrl when it is set. Otherwise it builds the url, a
                // slash and the entityset passed through rH.Lp, and then adds customurlparams
                // after "?".
                apiURL = Y(y, "insert");
            }
            else
            {
                apiURL = Y(N.OO("url"), "insert");
            }

            // Set the request digest.
            SetRequestDigest(httpCon, apiURL);

            // Add post data.
            this.c();
            // c() runs before postdata is read, so dyn holds the current property list for a
            // generated body. dyn is never cleared in this class, so properties from earlier c()
            // calls on this instance remain in it.
            String postData = N.OO("postdata");

            // A null postdata becomes an empty string; the rH.Le check below then decides whether
            // a body is generated.
            if (!(postData is object))
            {
                postData = "";
            }

            // Set Content type.
            SetAcceptHeader(httpCon);
            SetVersionHeaders(httpCon);

            String link = GetLink(N);
            if (dyo.Equals("ATOM") || dyo.Equals("XML"))
            {
                httpCon.qy("application/atom+xml");
            }
            else
            {
                httpCon.qy("application/json");
            }

            // A body is generated from dyn only when none was supplied. The builder receives the
            // schema namespace, entity name, version and the format from GetBodyFormat, and the
            // JSON builder also receives the excludeType flag.
            if (rH.Le(postData))
            {
                // Create the postData based on the header type defined.
                if (dyo.Equals("ATOM") || dyo.Equals("XML"))
                {
                    postData = Qzl.d("", link, "",
                        N.OO("schemanamespace"), N.OO("entityname"),
                        dyn, J, GetBodyFormat(J), "insert");
                }
                else
                {
                    postData = Qzl.p("", link, "",
                        N.OO("schemanamespace"), N.OO("entityname"),
                        dyn, J, GetBodyFormat(J), rH.DF(N.OO("excludeType"), false), "insert");
                }
            }

            // Set the read headers.
            Qzv headers = new Qzv(N);
            headers.H = true;

            // Set the collection format.
            if (!rH.Le(N.OO("collectionformat")))
            {
                headers.t = N.OO("collectionformat").ToLower();
            }

            // Send data to url using the httpcon method.
            QGY response = null;

            if (httpMethod.Equals("POST"))
            {
                response = SendRequest(apiURL, postData, httpCon, headers, "POST", false, "");
            }
            else if (httpMethod.Equals("PUT"))
            {
                response = SendRequest(apiURL, postData, httpCon, headers, "PUT", false, "");
            }
            else
            {
                // Change SendStatus to POST.
                httpCon.r("x-http-method", httpMethod);

                // Send data to url using the httpcon method.
                response = SendRequest(apiURL, postData, httpCon, headers, "POST", false, "");
            }

            // Process response data.
            QI httpPost = response.dyr;

            // Adding E-Tag support.
            if (httpPost.s().ContainsKey("etag"))
            {
                // The etag is copied before the status check, so it is recorded as
                // entry:entry_etag for any status that reaches this point.
                N.gC("entry:entry_etag", (String)httpPost.s().w("etag"));
            }

            // A 204 response carries no entity body, so the id is taken from the odata-entityid
            // header and a row is written with N.mW. Other statuses write no row here.
            if (httpPost.o() == 204)
            {
                if (httpPost.s().ContainsKey("odata-entityid"))
                {
                    N.gC("id", (String)httpPost.s().w("odata-entityid"));
                }
                N.mW();
            }
        }

        // -------------------------------------------------------------------
        private QGp GetBodyFormat(double version)
        {
            // A format object supplied through N takes precedence. Otherwise version 3.0 and
            // below, including -1 for auto, get QGG, higher versions get QGz, and either one gets
            // D(true).
            QGp format = (QGp)N.Ox("odatabodyformat");

            if (!(format is object))
            {
                if (version <= 3.0)
                {
                    format = new QGG();
                }
                else
                {
                    format = new QGz();
                }

                format.D(true);
            }

            // The date and time patterns are pushed in only when rH.Le rejects format.A(), so a
            // supplied format that already has them keeps its own.
            if (rH.Le(format.A()))
            {
                format.w(Q, dyp, O, S, V);
            }

            return format;
        }

        /// <summary>
        /// This method updates a record.
        /// </summary>
        public void b(String httpMethod)
        {
            // Set encoding.
            SetCharset(N.OO("charset"));

            // Create a Http Con.
            QY httpCon = new QY(N.mT(), ez.XM(N));
            httpCon.pE((OB)N.Ox("logger"));

            if (dyo.Equals(""))
            {
                dyo = "XML";
            }

            // Set HttpMethod.
            if (rH.Le(httpMethod))
            {
                // With no verb given, version 3 and above use PATCH, while older or auto (-1)
                // versions use MERGE. MERGE is then sent as POST with an "x-http-method" header
                // below.
                if (J >= 3.0)
                {
                    httpMethod = "PATCH";
                }
                else
                {
                    httpMethod = "MERGE";
                }
            }
            else
            {
                httpMethod = httpMethod.ToUpper();
            }

            // Get the apiURL resource.
            String apiURL = "";
            // The id is the request target itself, so it must be a full http or https url. Without
            // an id, Bd is raised before any request is made.
            if (!rH.Le(N.OO("id")))
            {
                apiURL = ValidateUrl(N.OO("id"));
            }
            else
            {
                throw new Bd("You must specify the id in order to perform an update operation.");
            }

            if (!rH.Le(N.OO("customurlparams")))
            {
                apiURL = apiURL + "?" + N.OO("customurlparams");
            }

            // Set the request digest.
            SetRequestDigest(httpCon, apiURL);

            // Set Content type.
            SetAcceptHeader(httpCon);
            SetVersionHeaders(httpCon);

            // Set the content type.
            if (dyo.Equals("JSON"))
            {
                httpCon.qy("application/json");
            }
            else
            {
                httpCon.qy("application/xml");
            }

            // Etags are on by default, and AQv.M on "useetags" can turn them off. When on,
            // If-Match carries the supplied etag, or "*" to match any current version of the
            // entity.
            bool useetags = true;
            if (!rH.Le(N.OO("useetags")))
            {
                useetags = AQv.M(N.OO("useetags"));
            }

            if (useetags)
            {
                if (!rH.Le(N.OO("etag")))
                {
                    httpCon.r("If-Match", N.OO("etag"));
                }
                else
                {
                    httpCon.r("If-Match", "*");
                }
            }

            // Add post data.
            this.c();
            // postdata is read after c() has refreshed dyn, in the same order as the insert path.
            String postData = N.OO("postdata");
            if (!(postData is object))
            {
                postData = "";
            }

            String link = GetLink(N);

            // The content type is set a second time here, this time by the ATOM/XML test, after
            // the JSON/XML choice above.
            if (dyo.Equals("ATOM") || dyo.Equals("XML"))
            {
                httpCon.qy("application/atom+xml");
            }
            else
            {
                httpCon.qy("application/json");
            }

            // Create the post data.
            if (rH.Le(postData))
            {
                // Create the postData based on the header type defined.
                if (dyo.Equals("ATOM") || dyo.Equals("XML"))
                {
                    // The XML builder gets the target url and the "update" action. The JSON
                    // builder gets an empty url and the "insert" action, the same arguments as in
                    // the insert path.
                    postData = Qzl.d(apiURL, link, "",
                        N.OO("schemanamespace"), N.OO("entityname"),
                        dyn, J, GetBodyFormat(J), "update");
                }
                else
                {
                    postData = Qzl.p("", link, "",
                        N.OO("schemanamespace"), N.OO("entityname"),
                        dyn, J, GetBodyFormat(J), rH.DF(N.OO("excludeType"), false), "insert");
                }
            }

            // Send data to url using the httpcon method.
            QGY response = null;

            // POST, PATCH and PUT go out directly; other verbs, MERGE included, are sent as POST
            // with "x-http-method". Passing "id" as the command type makes SendRequest raise HQK
            // on a 404.
            if (httpMethod.Equals("POST") || httpMethod.Equals("PATCH") || httpMethod.Equals("PUT"))
            {
                response = SendRequest(apiURL, postData, httpCon, null, httpMethod, false, "id");
            }
            else
            {
                // Change SendStatus to POST.
                httpCon.r("x-http-method", httpMethod);

                // Send data to url using the httpcon method.
                response = SendRequest(apiURL, postData, httpCon, null, "POST", false, "id");
            }

            // Process response data.
            QI httpPost = response.dyr;
            // Check if the post was successful.
            if (!IsValidWriteStatus(httpPost))
            {
                // Status codes outside validwritestatuscodes become HQK. When that list is unset,
                // any status that reaches this point counts as success.
                throw new HQK("The specified entity does not exist.");
            }

            // The result row reports success and repeats the id that was targeted.
            N.gC("success", "true");
            N.gC("id", N.OO("id"));
            N.mW();
        }

        /// <summary>
        /// This method deletes a record.
        /// </summary>
        public void k(String httpMethod)
        {
            // Set encoding.
            SetCharset(N.OO("charset"));

            // Create a Http Con.
            QY httpCon = new QY(N.mT(), ez.XM(N));
            httpCon.pE((OB)N.Ox("logger"));

            // Set HttpMethod.
            String apiURL = "";
            if (rH.Le(httpMethod))
            {
                // Delete defaults to DELETE. POST and DELETE are sent directly, and other verbs
                // are sent as POST with an "x-http-method" header.
                httpMethod = "DELETE";
            }
            else
            {
                httpMethod = httpMethod.ToUpper();
            }

            // Get the apiURL resource.
            if (!rH.Le(N.OO("id")))
            {
                apiURL = ValidateUrl(N.OO("id"));
            }
            else
            {
                throw new Bd("You must specify the id in order to perform a delete operation.");
            }

            if (!rH.Le(N.OO("customurlparams")))
            {
                apiURL = apiURL + "?" + N.OO("customurlparams");
            }

            // Set the request digest.
            SetRequestDigest(httpCon, apiURL);

            // No accept or content type is set for delete; only the digest, the version headers
            // and If-Match apply.
            SetVersionHeaders(httpCon);

            // Set the Etags.
            bool useetags = true;
            if (!rH.Le(N.OO("useetags")))
            {
                useetags = AQv.M(N.OO("useetags"));
            }

            if (useetags)
            {
                if (!rH.Le(N.OO("etag")))
                {
                    httpCon.r("If-Match", N.OO("etag"));
                }
                else
                {
                    httpCon.r("If-Match", "*");
                }
            }

            // Send data to url using the httpcon method.
            QGY response = null;

            if (httpMethod.Equals("POST"))
            {
                response = SendRequest(apiURL, "", httpCon, null, "POST", false, "id");
            }
            else if (httpMethod.Equals("DELETE"))
            {
                // Send data to url using the httpcon method.
                response = SendRequest(apiURL, "", httpCon, null, "DELETE", false, "id");
            }
            else
            {
                // Change SendStatus to POST.
                httpCon.r("x-http-method", httpMethod);

                // Send data to url using the httpcon method.
                response = SendRequest(apiURL, "", httpCon, null, "POST", false, "id");
            }

            // Process response data.
            QI httpPost = response.dyr;

            // Check if the delete was successful.
            if (!IsValidWriteStatus(httpPost))
            {
                // Uses the same status check as update. Unlike update, no row is written on
                // success.
                throw new HQK("The specified entity does not exist.");
            }
        }

        /// <summary>
        /// Execute the Batch operation. This method defaults to the http POST method.
        /// </summary>
        public void n()
	    {
            // Create a Http Con.
            QY httpCon = new QY(N.mT(), ez.XM(N));
            httpCon.pE((OB)N.Ox("logger"));

            // Determine url resource.
            String apiURL = "";
            if (!rH.Le(y))
            {
                apiURL = y + (y.EndsWith("/") ? "" : "/") + "$batch";
            }
            else
            {
                apiURL = N.OO("url") + (N.OO("url").EndsWith("/") ? "" : "/") + "$batch";
            }

            if (!rH.Le(N.OO("customurlparams")))
            {
                apiURL = apiURL + "?" + N.OO("customurlparams");
            }

            // Batch specific settings. 
            bool continueOnError = false;
            if (!rH.Le(N.OO("continueonerror")))
            {
                continueOnError = rH.DF(N.OO("continueonerror"), false);
            }

            SetVersionHeaders(httpCon);

            // This is only supported with OData v4
            if (J >= 4.0 && continueOnError)
            {
                // The Prefer header is sent only at version 4 and above. "Explicit", which is also
                // the fallback passed to rH.Do, sends odata.continue-on-error="true", "Implicit"
                // sends the bare preference, and any other value sends none.
                String format = rH.Do(N.OO("ContinueOnErrorFormat"), "Explicit");
                if (rH.Dm(format, "Explicit"))
                {
                    httpCon.r("Prefer", "odata.continue-on-error=\"true\"");
                }
                else if (rH.Dm(format, "Implicit"))
                {
                    httpCon.r("Prefer", "odata.continue-on-error");
                }
            }

            String data = N.OO("postdata");
            String batchid = N.OO("batchid");
            // postdata must already be a multipart body that uses the boundary "batch_" followed
            // by batchid; for example, batchid "1" gives "batch_1". Nothing here builds or checks
            // that body.
            httpCon.qy("multipart/mixed; boundary=batch_" + batchid);

            // returnOutput is true, so the response body comes back as text in T. It is parsed
            // with the response content type prefixed as a header line.
            QGY response = SendRequest(apiURL, data, httpCon, null, "POST", true, "");

            // Parse the response into a result set of the records.
            ParseBatchResponse("Content-Type: " + response.dyr.D(), response.T, continueOnError);
        }

        // This function recursively parses batch into usable data.
        private void ParseBatchResponse(String contentType, String data, bool continueOnError)
        {
            // ISI receives the content type and the body, and "MaxParts=-1" is passed before o()
            // runs. Each part is then visited by index.
            ISI parts = new ISI();
            parts.n(contentType);
            parts.k(data);
            parts.D("MaxParts=-1");
            parts.o();
            for (int i = 0; i < parts.q(); i++)
            {
                // Get the header value for the referenced part
                String partHeader = parts.L(i);

                // Get the content value for the referenced part
                String value = parts.r(i);

                String id = null;

                // Continue the parse if the content type is an embedded batch.
                if (!rH.Le(partHeader) && partHeader.ToLower().Contains("multipart/mixed"))
                {
                    // A part whose header names multipart/mixed, such as a change set, is parsed
                    // again with its own content type from parts.V. No row is written for the part
                    // itself.
                    ParseBatchResponse(parts.V(i), value, continueOnError);
                    continue;
                }

                String[] lines = rH.Aq(value, "\r\n");
                String typeValue = "";

                // An "OData-EntityId" line, matched case-sensitively, supplies the id starting at
                // its "http" text. The first content-type line, matched in lower case, sets the
                // type; a line that mentions json ends as JSON even if it also mentions xml,
                // because that test runs second.
                foreach (String s in lines)
                {
                    if (s.StartsWith("OData-EntityId"))
                    {
                        id = QTA.M(s, s.IndexOf("http"));
                    }

                    if (typeValue.Equals("") && s.ToLower().StartsWith("content-type:"))
                    {
                        if (s.IndexOf("atom") > 0 || s.IndexOf("xml") > 0)
                        {
                            typeValue = "XML";
                        }
                        if (s.IndexOf("json") > 0)
                        {
                            typeValue = "JSON";
                        }
                    }
                }

                // A part with no blank line (CRLF CRLF) has no body to inspect and produces no
                // row.
                if (value.Contains("\r\n\r\n"))
                {
                    String responseXML = QTA.M(value, value.IndexOf("\r\n\r\n") + 2);
                    Qzv headers = new Qzv(N);
                    headers.vb(typeValue);
                    // IJ.q is asked for an error in the body. With continueOnError, each error
                    // becomes its own row under error_message; without it, the first error stops
                    // the parse with Bd.
                    String error = IJ.q(responseXML, typeValue, "", "", rH.sv(QzH.i), rH.sv(QzH.v), null);

                    if (!rH.Le(error) && continueOnError)
                    {
                        // Record the error as its own row.
                        this.N.gC("error_message", error);
                        this.N.mW();
                    }
                    else
                    {
                        if (! rH.Le(error))
                        {
                            throw new Bd(error);
                        }

                        // A body other than a bare CRLF is parsed through Qzv as the part's
                        // result. With no body but an entity id, the id's key parts become
                        // columns; otherwise a success row is written.
                        if (! rH.Le(responseXML) && (!responseXML.Equals("\r\n")))
                        {
                            headers.D = true;
                            headers.yy(responseXML);
                            headers.Ka();
                        }
                        else if (! rH.Le(id))
                        {
                            // Break down the id into key/value pairs.
                            String[] pairs = Qzl.Y(id);
                            foreach (string x in pairs)
                            {
                                // For a pair such as "ID=5", the text before '=' names the column
                                // and the rest is its value. A pair with no '=' is stored whole
                                // under "@id_".
                                int index = x.IndexOf('=');
                                if (index == -1)
                                {
                                    this.N.gC("@id_", x);
                                }
                                else
                                {
                                    this.N.gC(QTA.X(x, 0, index), QTA.M(x, index + 1));
                                }
                            }
                            this.N.mW();
                        }
                        else
                        {
                            // Add that this was a success to the results.
                            this.N.gC("success", "true");
                            this.N.mW();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends a request with the configured http method to the given url.
        /// </summary>
        /// <param name="apiURL">The url to send to.</param>
        public void M(String apiURL)
        {
            // Set encoding.
            SetCharset(N.OO("charset"));

            // Create a Http Con.
            QY httpCon = new QY(N.mT(), ez.XM(N));
            httpCon.pE((OB)N.Ox("logger"));

            // Get the httpmethod specified
            String httpMethod = N.OO("httpmethod");

            // Create headers.
            Qzv headers = new Qzv(N);
            // Unlike n, this method sets no accept header and uses httpmethod exactly as N
            // provides it, with no default and no upper-casing. postdata is passed to SendRequest
            // in every case.
            SetVersionHeaders(httpCon);

            // Unescape apostrophes in the url.
            apiURL = rH.CK(apiURL, "&apos;", "'");
            String postData = N.OO("postdata");
            if (rH.Le(postData))
            {
                postData = "";
            }

            // Any dyo other than "ATOM" or "XML", including an empty one, gives application/json.
            if (dyo.Equals("ATOM") || dyo.Equals("XML"))
            {
                httpCon.qy("application/atom+xml");
            }
            else
            {
                httpCon.qy("application/json");
            }

            // Send data to url using the httpcon method.
            SendRequest(apiURL, postData, httpCon, headers, httpMethod, false, "");
        }

        /// <summary>
        /// Lists the links of the given record.
        /// </summary>
        public void b(String destAPI, String sourceId)
        {
            // Get OData Connection.
            QY httpCon = new QY(N.mT(), ez.XM(N));
            httpCon.pE((OB)N.Ox("logger"));

            if (!destAPI.EndsWith("/"))
            {
                destAPI += "/";
            }

            String metaURL = destAPI + "$links/" + sourceId;

            // OData 4 uses $ref.
            if (J >= 4)
            {
                metaURL = destAPI + sourceId + "/$ref/";
            }

            // returnOutput returns the body as text, and the response content type then picks the
            // reader. A content type containing neither "json" nor "xml" produces no output.
            QGY response = SendRequest(metaURL, "", httpCon, null, "GET", true, "");
            // Parse and load the json into the result.
            String responseType = response.dyr.D();
            HBv<String> lst = new HBv<String>();
            QOF xmlMap = new QOF();
            if (responseType.Contains("json"))
            {
                dN json = new dN(N);
                // Both the bare object and the "value" array are treated as rows. The older "url"
                // field and the newer "@odata.id" field both map to a single "uri" column.
                lst.Add("/json");
                lst.Add("/json/value");

                xmlMap.F("/json/url", "uri");
                xmlMap.F("/json/value/url", "uri");
                xmlMap.F("/json/[@odata.id]", "uri");
                xmlMap.F("/json/value/[@odata.id]", "uri");

                json.X(false);
                json.fz(xmlMap);
                json.i(responseType);
                json.fH(lst);
                json.h(response.T);
                json.X();
            }
            else if (responseType.Contains("xml"))
            {
                IW xml = new IW(N);

                // Set the element paths.
                lst.Add("/uri");
                // XML rows come from a bare uri, a links/uri list, a single ref or a feed of refs.
                // The uri text and the ref's id attribute both end up in "uri".
                lst.Add("/links/uri");
                lst.Add("/feed/ref");
                lst.Add("/ref");

                xmlMap.F("/links/uri", "uri");
                xmlMap.F("/uri", "uri");
                xmlMap.F("/ref@id", "uri");
                xmlMap.F("/feed/ref@id", "uri");

                xml.c(false);
                xml.JW(xmlMap);
                ((IM)xml).M(responseType);
                xml.JU(lst);
                xml.r(response.T);
                xml.fI();
            }
        }

        /// <summary>
        /// Adds a link between two records.
        /// </summary>
        public void w(String sourceApi, String destId, String sourceId)
        {
            // Set encoding.
            SetCharset(N.OO("charset"));

            // Get OData Connection.
            QY httpCon = new QY(N.mT(), ez.XM(N));
            httpCon.pE((OB)N.Ox("logger"));
            // application/xml is set first and replaced below once the format is known. A format
            // containing neither json nor xml keeps it and sends an empty body.
            httpCon.qy("application/xml");

            String metaURL = sourceApi + "$links/" + sourceId;
            // OData 4 uses $ref.
            if (J >= 4)
            {
                metaURL = sourceApi + sourceId + "/$ref/";
            }

            // Data settings.
            String method = "POST";
            if (!rH.Le(N.OO("method")))
            {
                method = N.OO("method");
            }

            // dyo keeps this lower-cased value afterwards, and the upper-case comparisons in other
            // methods do not match it. N.OO("format") must not be null here, because ToLower is
            // called on it.
            dyo = N.OO("format").ToLower();
            String data = "";

            if (dyo.Contains("json"))
            {
                httpCon.qy("application/json");

                // OData 4 uses a different format.
                if (J < 4)
                {
                    // destId is placed into the JSON string or the XML as given, with no escaping
                    // in this method.
                    data = "{ \"url\": \"" + destId + "\" }";
                }
                else
                {
                    data = "{ \"@odata.id\": \"" + destId + "\" }";
                }
            }
            else if (dyo.Contains("xml"))
            {
                httpCon.qy("application/xml");
                if (J < 4)
                {
                    data = "<uri xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices\">" + destId + "</uri>";
                }
                else
                {
                    data = "<ref xmlns=\"http://docs.oasis-open.org/odata/ns/metadata\" id=\"" + destId + "\"/>";
                }
            }

            SendRequest(metaURL, data, httpCon, null, method, false, "");
        }

        /// <summary>
        /// Removes a link from the given record.
        /// </summary>
        public void L(String sourceApi, String navigationProperty)
        {
            // Set encoding.
            SetCharset(N.OO("charset"));

            // Get OData Connection.
            QY httpCon = new QY(N.mT(), ez.XM(N));
            httpCon.pE((OB)N.Ox("logger"));

            if (!sourceApi.EndsWith("/"))
            {
                sourceApi += "/";
            }

            String metaURL = sourceApi + "$links/" + navigationProperty;
            // OData 4 uses $ref.
            if (J >= 4)
            {
                metaURL = sourceApi + N.OO("destinationentityset") + "/$ref" + (rH.Le(navigationProperty) ? "" : "?$id=" + navigationProperty);
            }

            // The url is passed to VG here and again inside SendRequest.
            httpCon.VG(metaURL);

            SendRequest(metaURL, "", httpCon, null, "DELETE", false, "");
        }

        /// <summary>
        /// Checks that the url is an http or https url.
        /// </summary>
        /// <param name="url">The url to check.</param>
        private String ValidateUrl(String url)
        {
            if (rH.Le(url) || url.ToLower().IndexOf("https://") == -1 && url.ToLower().IndexOf("http://") == -1)
            {
                throw new Bd("The url must be a valid http or https url.");
            }

            return url;
        }

        public String Y(String baseUrl, String commandType)
        {
            String url = ValidateUrl(baseUrl);
            String rV = "";

            // Add the tokens.
            if (!url.EndsWith("/") && !commandType.Equals("id") && !commandType.Equals("entityhref"))
            {
                // The id and entityhref urls are used as given, without an added slash; every
                // other command type gets a trailing slash.
                url += "/";
            }

            if (commandType.Equals("metadata"))
            {
                // Return the metadata.
                rV = url + "$metadata";

                if (!rH.Le(N.OO("customurlparams")))
                {
                    rV = rV + "?" + N.OO("customurlparams");
                }
            }
            else if (commandType.Equals("insert"))
            {
                // customUrl replaces the computed insert url entirely. customurlparams still go
                // after "?" in both cases.
                if (!rH.Le(N.OO("customUrl")))
                {
                    rV = N.OO("customUrl");
                }
                else
                {
                    rV = url + rH.Lp(N.OO("entityset"));
                }

                if (!rH.Le(N.OO("customurlparams")))
                {
                    rV = rV + "?" + N.OO("customurlparams");
                }
            }
            else if (commandType.Equals("search") || commandType.Equals("id") || commandType.Equals("entityhref"))
            {
                // A directurl skips all query building: it is validated and returned as is, with
                // no count, expand or custom options added.
                if (!rH.Le(N.OO("directurl")))
                {
                    return ValidateUrl(N.OO("directurl"));
                }
                else
                {
                    // Handle the URL.
                    String _qParams = "";

                    // Handle the expand option.
                    String expand = "";

                    if (!rH.Le(N.OO("expand")))
                    {
                        expand = N.OO("expand");
                        // Remove Inline specifier in the parser.
                        if (expand.StartsWith("Inline"))
                        {
                            // Example: "InlineOrders,InlineItems" loses its first six characters
                            // (the length of "Inline") and becomes "Orders,InlineItems"; removing
                            // ",Inline" then leaves "Orders,Items". A value that does not start
                            // with "Inline" is used unchanged.
                            expand = QTA.X(expand, 6, expand.Length);
                            expand = rH.CK(expand, ",Inline", "");
                        }
                    }

                    String count = N.OO("count");

                    // Now set the query params and URL.
                    if (commandType.Equals("id"))
                    {
                        // id urls get only "?", followed by expand, custom options, url params and
                        // skiptoken. The entity-set options in the else branch apply only to
                        // search and entityhref.
                        _qParams = url + "?";
                    }
                    else
                    {
                        if (commandType.Equals("entityhref"))
                        {
                            _qParams = url;
                        }
                        else
                        {
                            if (rH.Le(N.OO("entityset")))
                            {
                                throw new Bd("Either specify a directurl, or enter the entityset and url to the Odata services file.");
                            }

                            _qParams = url + rH.Lp(N.OO("entityset"));
                        }

                        // countonly targets "/$count?" and later suppresses orderby, skip, top and
                        // expand. inlinecount instead adds "$count=true&" at version 4 and above,
                        // and "$inlinecount=allpages&" below it.
                        if (!rH.Le(count) && count.ToLower().Equals("countonly"))
                        {
                            _qParams += "/$count?";
                        }
                        else
                        {
                            _qParams += "?";
                        }

                        if (!rH.Le(count) && count.ToLower().Equals("inlinecount"))
                        {
                            // First put into inline count URL.
                            if (J >= 4)
                            {
                                _qParams += "$count=true&";
                            }
                            else
                            {
                                _qParams += "$inlinecount=allpages&";
                            }
                        }

                        // Set the apply query.
                        if (!rH.Le(N.OO("apply")))
                        {
                            _qParams = _qParams + "$apply=" + N.OO("apply") + "&";
                        }

                        // Set the select query.
                        if (!rH.Le(N.OO("select")))
                        {
                            // A select at or above the limit is left out entirely rather than
                            // truncated, and a limit of -1 disables the check. Spaces are removed
                            // before rH.Lp, so "Name, Age" becomes "Name,Age".
                            int selectLength = GetMaxSelectLength();

                            if (selectLength == -1 || N.OO("select").Length < selectLength)
                            {
                                _qParams = _qParams + "$select=" +
                                   rH.Lp(rH.CK(N.OO("select"), " ", "")) + "&";
                            }
                        }

                        // Set the filter.
                        if (!rH.Le(N.OO("filter")))
                        {
                            _qParams = _qParams + "$filter=" +
                              rH.Lp(N.OO("filter")) + "&";
                        }

                        // Set the orderby.
                        if (rH.Le(N.OO("orderby")) == false &&
                            !count.ToLower().Equals("countonly"))
                        {
                            _qParams = _qParams + "$orderby=" +
                              rH.Lp(N.OO("orderby")) + "&";
                        }

                        // Set the skip.
                        if (rH.Le(N.OO("skip")) == false &&
                            !count.ToLower().Equals("countonly"))
                        {
                            _qParams = _qParams + "$skip=" +
                              rH.Lp(rH.CK(N.OO("skip"), " ", "")) + "&";
                        }

                        // Set the top.
                        if (rH.Le(N.OO("top")) == false &&
                            !count.ToLower().Equals("countonly"))
                        {
                            _qParams = _qParams + "$top=" +
                              rH.Lp(rH.CK(N.OO("top"), " ", "")) + "&";
                        }
                    }

                    if (rH.Le(expand) == false &&
                        !count.ToLower().Equals("countonly"))
                    {
                        _qParams = _qParams + "$expand=" +
                           rH.Lp(expand) + "&";
                    }

                    // Handle custom parameters that are set unencoded.
                    if (rH.Le(N.OO("customqueryoptions")) == false)
                    {
                        // Strip off leading & since we add it when concatenating to the URL
                        String customqueryoptions = N.OO("customqueryoptions");
                        // A leading "&" is dropped because every option above already ends with
                        // "&". customurlparams and skiptoken are appended afterwards as given,
                        // with no separator added.
                        if (customqueryoptions.StartsWith("&"))
                        {
                            customqueryoptions = QTA.X(customqueryoptions, 1, customqueryoptions.Length);
                        }
                        _qParams += customqueryoptions;
                    }

                    if (rH.Le(N.OO("customurlparams")) == false)
                    {
                        _qParams += N.OO("customurlparams");
                    }

                    if (rH.Le(N.OO("skiptoken")) == false)
                    {
                        _qParams += N.OO("skiptoken");
                    }

                    // Strip the trailing ampersand.
                    if (_qParams.EndsWith("&"))
                    {
                        _qParams = QTA.X(_qParams, 0, _qParams.Length - 1);
                    }

                    return _qParams;
                }
            }

            // metadata and insert return rV here; any other command type returns an empty string.
            return rV;
        }

        private int GetMaxSelectLength()
        {
            // The connection's maxselectlength is used unless it equals 1000, the fallback passed
            // to Tf. In that case the input's value is used, again with a fallback of 1000, so a
            // connection explicitly set to 1000 also defers to the input.
            int defaultSelectLength = ((er)N.Ox("connection")).Tf("maxselectlength", 1000);
            if (defaultSelectLength == 1000)
            {
                defaultSelectLength = rH.DA(N.OO("maxselectlength"), 1000);
            }

            return defaultSelectLength;
        }

        // Adds the SharePoint Online request digest header, fetching a new digest when needed.
        private void SetRequestDigest(QY httpCon, String apiURL)
        {
            // Runs only when usesponlineauth is on and apiURL contains "/_api/". The digest is
            // cached on the connection under _persist_digestheader, so later requests on that
            // connection reuse it until ShouldRefreshDigest asks for a new one.
            if (rH.DF(N.OO("usesponlineauth"), false) && apiURL.IndexOf("/_api/") > -1)
            {
                er cn = (er)N.Ox("connection");
                String digestHeader = cn.aI("_persist_digestheader");
                if ((rH.Le(digestHeader) || ShouldRefreshDigest(cn)))
                {
                    // The timestamp is stored before the contextinfo request, so the expiry window
                    // is measured from when the request was made.
                    cn.Jz("_persist_digestheader_timestamp", QOr.u() + "");
                    apiURL = QTA.X(apiURL, 0, apiURL.IndexOf("/_api/") + 6);
                    httpCon.VG(apiURL + "contextinfo");
                    // This request uses the same httpCon, which SendRequest later points back at
                    // the real url with VG. If FormDigestValue is absent, nothing new is cached
                    // and the cached or empty digest is sent.
                    QI sponSignOnResponse = new QI(httpCon);
                    String formatResponse = new Qx().A(sponSignOnResponse);

                    Icc xml = new Icc();
                    xml.ol(formatResponse);
                    if (xml.oh("/GetContextWebInformation/FormDigestValue"))
                    {
                        xml.lt("/GetContextWebInformation");
                        // The values at positions 1 and 0 of the element are stored as the digest
                        // and its expiry, with "-1" as the fallback passed to rH.Do.
                        digestHeader = xml.lq(1);
                        cn.Jz("_persist_digestheader", digestHeader);
                        cn.Jz("_persist_digestheader_expires", rH.Do(xml.lq(0), "-1"));
                    }
                }

                // The digest is sent as X-RequestDigest whether it was just fetched or taken from
                // the cache.
                httpCon.r("X-RequestDigest", digestHeader);
            }
        }

        private static bool ShouldRefreshDigest(er cp)
        {
            bool shouldRefresh;
            // The stored expiry is multiplied by 1000 and compared with the time elapsed since the
            // stored timestamp, both measured with QOr.u(). For example, an expiry of 1800 gives
            // 1,800,000, so a refresh happens once more than 1,620,000 (90%) has passed. An expiry
            // of 50 gives 50,000, and there the 10,000 margin triggers first, after 40,000.
            // Negative values, such as the -1 fallbacks, turn refresh off.
            long expires = rH.DH(cp.aI("_persist_digestheader_expires"), -1) * 1000;
            long timeSet = rH.DH(cp.aI("_persist_digestheader_timestamp"), -1);
            if (expires >= 0 && timeSet >= 0)
            {
                long currentTime = QOr.u();
                long timeSinceLastSet = currentTime - timeSet;
                // The "0" that SendRequest writes after a 403 digest error makes expires 0, so the
                // next check always refreshes: 0 minus a non-negative elapsed time is below
                // 10,000.
                shouldRefresh = timeSinceLastSet > (double)(expires * 0.90) || ((expires - timeSinceLastSet) < 10 * 1000);
            }
            else
            {
                shouldRefresh = false;
            }
            return shouldRefresh;
        }

        /// <summary>
        /// This method sends a request to the destined url.  Then it parses the results and adds it to the feed.
        /// </summary>
        /// <param name="postData">If this is a POST method then this is the content.</param>
        /// <param name="httpCon">This is the HTTP typpe connection.</param>
        /// <param name="httpMethod">This is the http method type.</param>
        /// <param name="parser">This is the type of parser.</param>
        private QGY SendRequest(String apiURL, String postData, QY httpCon, QGx parser, String httpMethod, bool returnOutput, String odataCommandType)
        {
            // Create connection and request objects
            QGY result = new QGY();
            QI response = null;
            QGJ httpStatus = null;

            try
            {
                // Sign the request and create the authorization header
                if (!rH.Le(N.OO("token")) || !rH.Le(N.OO("oauthaccesstoken")))
                {
                    // An authorization header is added only when a token or an oauthaccesstoken is
                    // set. A header signed for POST is set first in every case, and for GET a
                    // second header signed for GET is set after it.
                    QdM authSettings = N.mU();

                    rH.sr(N.mT(), authSettings, false);

                    QFQ.X(authSettings);

                    QFT auth = QFT.DK(authSettings);
                    auth.Da(N);
                    httpCon.G(QFQ.s(auth, "POST", apiURL));

                    if (httpMethod.Equals("GET"))
                    {
                        // Some services need the bearer scheme in lower case.
                        bool bUseLowerCaseForBearerToken = rH.DF(N.OO("UseLowerCaseForBearerToken"), false);
                        String authHeader = QFQ.s(auth, "GET", apiURL);
                        // Example: "Bearer abc" becomes "bearer abc" when
                        // UseLowerCaseForBearerToken is true; other schemes are left alone.
                        if (bUseLowerCaseForBearerToken && authHeader.StartsWith("Bearer"))
                        {
                            authHeader = "b" + QTA.M(authHeader, 1);
                        }

                        httpCon.G(authHeader);
                    }
                }

                // The url is set only after the auth headers, on the connection the caller already
                // configured. The body is then passed to response.r.
                httpCon.VG(apiURL);

                // Connect and execute the request
                result.dyr = response = new QI(httpCon);
                response.r(postData);

                // Update, delete, batch and link calls pass no parser. In that case nothing is
                // parsed and httpStatus stays null, so the check after the finally block does
                // nothing.
                if (parser is object)
                {
                    if (object.Equals(rH.DF(N.OO("addHeadersToOutput"), false), true))
                    {
                        parser.yB(true);
                        parser.ym(response);
                        parser.yO(apiURL);
                    }

                    // QGJ links the parser to the response, using the requireheader value and the
                    // current charset m. An error it records in j is thrown after the finally
                    // block.
                    httpStatus = new QGJ(parser, response, N.OO("requireheader"));
                    httpStatus.X(m);
                }

                String count = N.OO("count");
                // There are three output modes: countonly keeps raw bytes in w, returnOutput keeps
                // decoded text in T using the charset from N, and otherwise response.F is called
                // with the method.
                if (!rH.Le(count) && count.ToLower().Equals("countonly"))
                {
                    Qx bin2string = new Qx();

                    // Convert the return type to a string.
                    result.w = bin2string.M(response, httpMethod);
                }
                else if (returnOutput)
                {
                    // Convert the return type to a string.
                    Qx bin2string = new Qx();
                    result.T = bin2string.b(response, httpMethod, N.OO("charset"));
                }
                else
                {
                    response.F(httpMethod);
                }
            }
            catch (OW oe)
            {
                // If the failure happened before QI existed, the caught OW is rethrown untouched,
                // because the status checks below need a response.
                if (response is null)
                {
                    throw;
                }

                // Use the parsed error for plain text responses.
                if (!(response.D() is null) && response.D().Contains("text/plain") && httpStatus is object && !(httpStatus.j is null))
                {
                    // For text/plain responses with an error in httpStatus.j, the exception is
                    // rebuilt as the same type carrying that message. The caught exception is kept
                    // as the inner exception for vKN, Tc and plain OW, but not for HQK or BB.
                    if (oe is vKN cex)
                    {
                        oe = new vKN(response.o() + "", rH.sF(httpStatus.j), (System.Exception)cex);
                    }
                    else if (oe is Tc cfu)
                    {
                        oe = new Tc(rH.sF(httpStatus.j), (System.Exception)cfu);
                    }
                    else if (oe is HQK)
                    {
                        oe = new HQK(rH.sF(httpStatus.j));
                    }
                    else if (oe is BB)
                    {
                        oe = new BB(rH.sF(httpStatus.j));
                    }
                    else
                    {
                        oe = new OW(response.o() + "", rH.sF(httpStatus.j), (System.Exception)oe);
                    }
                }

                // A missing entity on a write operation is an error.
                if (response.o() == 404 && "id".Equals(odataCommandType))
                {
                    // Order matters: a 404 on an "id" command type becomes HQK before the
                    // refresh-token, throttling, digest and timeout checks are considered.
                    throw new HQK(rH.sF(oe));
                }

                // A 401 whose named header matches refreshTokenHeaderValue becomes Tc. If those
                // settings exist and the status is 401 but the header differs, the else-if chain
                // is skipped and only the keynotfoundmessage checks remain.
                if (!rH.Le(this.N.OO("refreshTokenHeaderName"))
                        && !rH.Le(this.N.OO("refreshTokenHeaderValue"))
                        && response.o() == 401)
                {
                    if (rH.CQ(rH.pm(response.s().w(this.N.OO("refreshTokenHeaderName").ToLower())), this.N.OO("refreshTokenHeaderValue"), true))
                    {
                        throw new Tc("401", rH.sF(oe));
                    }
                }
                else if (!rH.Le(this.N.OO("retryHeaderTimeToWaitName")) && response.o() == 429)
                {
                    // A 429 becomes BB with a retry delay in milliseconds. "UnixMilliTimeStamp"
                    // and "UnixTimeStamp" subtract OK.p().BA() or OK.p().Bo() from the header
                    // value, the latter then multiplied by 1000. A plain number counts as
                    // milliseconds by default and as seconds with "Second"; for example, "30" with
                    // "Second" gives 30,000. A zero or negative result sets no delay.
                    QOF retryHeaders = response.s();
                    BB exceptionRetryThrottledRequest = new BB("429", rH.sF(oe));
                    if (rH.Dm(this.N.OO("retryHeaderTimeUnit"), "UnixMilliTimeStamp"))
                    {
                        int timeUntilRetryAllowedMs = (int)(rH.DH(rH.pm(retryHeaders.w(this.N.OO("retryHeaderTimeToWaitName").ToLower())), 0) - OK.p().BA());
                        if (timeUntilRetryAllowedMs > 0)
                        {
                            exceptionRetryThrottledRequest.r(timeUntilRetryAllowedMs);
                        }
                    }
                    else if (rH.Dm(this.N.OO("retryHeaderTimeUnit"), "UnixTimeStamp"))
                    {
                        int timeUntilRetryAllowedSeconds = (int)(rH.DH(rH.pm(retryHeaders.w(this.N.OO("retryHeaderTimeToWaitName").ToLower())), 0) - OK.p().Bo());
                        if (timeUntilRetryAllowedSeconds > 0)
                        {
                            exceptionRetryThrottledRequest.r(timeUntilRetryAllowedSeconds * 1000);
                        }
                    }
                    else
                    {
                        int timeToWaitHeaderValue = rH.DA(rH.pm(retryHeaders.w(this.N.OO("retryHeaderTimeToWaitName").ToLower())), 0);

                        if (timeToWaitHeaderValue > 0)
                        {
                            if (rH.Le(this.N.OO("retryHeaderTimeUnit")) || rH.Dm(this.N.OO("retryHeaderTimeUnit"), "MilliSecond"))
                            {
                                exceptionRetryThrottledRequest.r(timeToWaitHeaderValue);
                            }
                            else if (rH.Dm(this.N.OO("retryHeaderTimeUnit"), "Second"))
                            {
                                exceptionRetryThrottledRequest.r(timeToWaitHeaderValue * 1000);
                            }
                        }
                    }

                    throw exceptionRetryThrottledRequest;
                }
                else if (response.o() == 403 && rH.CQ(rH.sF(oe), "The security validation for this page is invalid and might be corrupted.", true))
                {
                    // The security-validation message marks the cached digest as expired by
                    // writing "0", so ShouldRefreshDigest fetches a new digest next time; BB is
                    // then thrown.
                    BB exceptionFormDigestExpired = new BB("403", rH.sF(oe));
                    // Invalidate the x-formdigest, even if it hasn't expired, so that a new one will be fetched the next time.
                    ((er)this.N.Ox("connection")).Jz("_persist_digestheader_expires", "0");
                    throw exceptionFormDigestExpired;
                }
                else if (returnOutput && response.o() == 0 && rH.CQ(rH.sF(oe), "timeout", true))
                {
                    // Only for returnOutput calls, a status of 0 with "timeout" in the message
                    // becomes a 500 error that suggests a larger Timeout or 0.
                    throw QzQ.D("500", "The operation has Timed Out, try giving a higher value to the connection property Timeout or set it to 0 to wait indefinitely.");
                }

                // Any keynotfoundmessage entry that rH.CQ finds in the exception text turns the
                // error into HQK. Otherwise the oe from above, possibly rebuilt, is thrown.
                for (int i = 0; i < this.N.OQ("keynotfoundmessage"); i++)
                {
                    String notFoundMessage = this.N.Nz("keynotfoundmessage", i);
                    if (!rH.Le(notFoundMessage) && rH.CQ(rH.sF(oe), notFoundMessage, true))
                    {
                        throw new HQK(rH.sF(oe));
                    }
                }

                throw oe;
            }
            catch (System.Exception ex)
            {
                // Any other exception type becomes Bd with its message, except one whose message
                // is "Interrupted.", which is swallowed. The method then continues past the try
                // and may return a partly filled result. Exceptions thrown from the OW clause
                // above do not reach this clause.
                String msg = rH.sF(ex);
                if (!msg.Equals("Interrupted."))
                {
                    throw new Bd(msg);
                }
            }
            finally
            {
                if (response is object)
                {
                    // response.K() runs in every outcome once the response object exists.
                    response.K();
                }
            }

            // If an additional error needs to be thrown, throw it
            if (!(httpStatus is null) && !(httpStatus.j is null))
            {
                // An error recorded by QGJ is thrown even when the request itself succeeded.
                throw httpStatus.j;
            }

            // Otherwise, return the response info
            return result;
        }

        private void SetCharset(String charset)
        {
            if (!rH.Le(charset))
            {
                m = charset;
            }
        }

        /// <summary>
        /// This method parses out the link for the top of the Odata posting body.
        /// </summary>
        /// <returns> The link for the odata posting</returns>
        private String GetLink(QQU input)
        {
            // An unset link becomes "" for the body builders.
            if (!rH.Le((input.OO("link"))))
            {
                return input.OO("link");
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// This method parses and sets the column information.
        /// </summary>
        protected internal void c()
        {
            int NameCount = N.OQ("propertyname");
            int ValueCount = N.OQ("propertyvalue");
            int TypeCount = N.OQ("propertytype");

            // Names, values and types are parallel lists from N and must have equal counts.
            // Otherwise Bd is thrown with the three counts run together, so counts of 2, 3 and 3
            // read "233".
            if (NameCount == ValueCount && ValueCount == TypeCount)
            {
                for (int i = 0; i < NameCount; i++)
                {
                    QzU property = new QzU();
                    String propertyName = N.Nz("propertyname", i);
                    String propertyType = N.Nz("propertytype", i);
                    property.F = N.Nz("propertyvalue", i);
                    // A value that rH.Dm matches to "null" becomes a real null only when the
                    // matching propertyisnull entry is true; otherwise the text is kept.
                    if (rH.Dm(property.F, "null") && rH.DF(N.Nz("propertyisnull", i), false))
                    {
                        property.F = null;
                    }

                    // Handle the parsing of the Type and Name.
                    SetPropertyType(property, propertyType, propertyName, i);
                }
            }
            else
            {
                throw new Bd("The number of property names, values, and types are not equal. " +
                   NameCount + ValueCount + TypeCount);
            }
        }

        private void SetPropertyType(QzU property, String type, String name, int i)
        {
            // 12 is the length of "#Collection(", so the cut removes that prefix and the last
            // character. With a single type left, the property is stored in dyn under its name
            // with j set. With several '|'-separated types, the method runs again on the cut type
            // so that a later branch places it, usually by its dotted name.
            if (0 == type.IndexOf("#Collection("))
            {
                property.j = true;
                type = QTA.X(type, 12, type.Length - 1);
                String[] types = rH.CF(type, true, '|');
                if (types.Length != 1)
                {
                    // There is more than one type, so use the name to find the definition.
                    SetPropertyType(property, type, name, i);
                }
                else
                {
                    // Now get it
                    property.w = name;
                    property.o = type;
                    dyn.k(property.w, property);
                }
            }
            else if (type.IndexOf("Edm.") != 0 && name.IndexOf('.') > 0)
            {
                // This is a complex type, due to the name
                // and since the type is not Edm.

                String[] types = rH.CF(type, true, '|');
                // A dotted name is a path into complex types, with one type per segment. For
                // example, if "Address.City" splits into Address and City and the type into
                // NS.Address and Edm.String, maxAttrs is 2: the loop finds or creates "Address" in
                // dyn, and "City" is stored in its dzi with type "Edm.String".
                String[] names = rH.CF(name, true, '.');

                // Get the child type's type.  So we can walk the collection.
                // this is the index of the last type.
                int maxAttrs = types.Length < names.Length ? types.Length : names.Length;

                // Get the complex type.
                QzU descriptor = null;

                int att = 0;
                // Only the first maxAttrs - 1 segments are walked, and absent levels are created
                // with empty child maps. When maxAttrs is 1 the loop never runs, descriptor stays
                // null and the property is stored nowhere.
                for (; att < maxAttrs - 1; att++)
                {
                    String key = names[att];

                    if (descriptor is null && dyn.ContainsKey(key))
                    {
                        descriptor = dyn.b(key);
                    }
                    else if (descriptor is null)
                    {
                        // Create a new property.
                        descriptor = new QzU();
                        descriptor.w = key;
                        descriptor.o = types[att];
                        descriptor.dzi = new vJd<String, QzU>();

                        // Put into path.
                        dyn.k(descriptor.w, descriptor);
                    }
                    else if (descriptor.dzi.ContainsKey(key))
                    {
                        descriptor = descriptor.dzi.b(key);
                    }
                    else
                    {
                        QzU child = new QzU();
                        child.w = key;
                        child.o = types[att];
                        child.dzi = new vJd<String, QzU>();
                        descriptor.dzi.k(child.w, child);
                        descriptor = child;
                    }
                }

                if (descriptor is object)
                {
                    // Now insert the final value.
                    String entityType = types[att];

                    // A last segment typed "Collection(...)" is unwrapped and j is set; 11 is the
                    // length of "Collection(". Any text before "Edm." is then dropped, so
                    // "Collection(Edm.String)" ends as "Edm.String".
                    if (entityType.IndexOf("Collection(") == 0)
                    {
                        int length = entityType.EndsWith(")") ?
                            entityType.Length - 1 : entityType.Length;
                        entityType = QTA.X(entityType, 11, length);
                        property.j = true;
                    }

                    property.w = names[att];
                    if (entityType.IndexOf("Edm.") > -1)
                    {
                        property.o = QTA.M(entityType, entityType.IndexOf("Edm."));
                    }
                    else
                    {
                        property.o = entityType;
                    }
                    descriptor.dzi.k(property.w, property);
                }
            }
            else if (type.IndexOf("Edm.") != 0 && type.IndexOf("Edm.") > -1)
            {
                // This branch handles a type that contains "Edm." without starting with it; only
                // the part before ".Edm." is kept as the type. For JSON the raw value is reloaded,
                // which also undoes the null set earlier for a "null" value.
                if (dyo.Equals("JSON"))
                {
                    property.F = N.Nz("propertyvalue", i);
                }

                // Now get it
                property.w = name;
                property.o = QTA.X(type, 0, type.IndexOf(".Edm."));
                property.dyw = true; // Always represent as a string since the type is known.

                dyn.k(property.w, property);
            }
            else
            {
                // We have to rely on the stated name and type rather than split.
                property.w = N.Nz("propertyname", i);
                // This fallback reads the raw name and type at index i rather than the parameters.
                // A call that reaches it through the collection branch therefore stores the uncut
                // type text.
                property.o = N.Nz("propertytype", i);

                dyn.k(property.w, property);
            }
        }

        private void SetAcceptHeader(QY httpCon)
        {
            // Set the accept header in case the user does not set it.
            if (rH.DF(N.OO("appendAcceptHeader"), true))
            {
                // appendAcceptHeader defaults to true. The header depends on dyo and J, and no
                // accept header is added when dyo is empty or lower-case.
                if (dyo.Equals("ATOM") || dyo.Equals("XML"))
                {
                    httpCon.r("accept", "application/atom+xml,application/atomsvc+xml,application/xml");
                }
                else if (dyo.Equals("JSON") && J >= 4)
                {
                    httpCon.r("accept", "application/json" + (h ? ";odata.metadata=full" : ""));
                }
                else if (dyo.Equals("JSON"))
                {
                    httpCon.r("accept", "application/json" + (h ? ";odata=verbose" : ""));
                }
            }
        }

        private void SetVersionHeaders(QY httpCon)
        {
            // Version 4 and above send OData-MaxVersion 4.0. Versions from 2 up to below 4 send
            // the same vc value as both max and min DataServiceVersion, so J 3.5 sends "3.0".
            // Below 2, including auto (-1), no version header is sent.
            if (J >= 4)
            {
                httpCon.r("OData-MaxVersion", "4.0");
            }
            else if ( ! (J < 2) && J < 4)
            {
                httpCon.r("MaxDataServiceVersion", vc(J));
                httpCon.r("MinDataServiceVersion", vc(J));
            }
        }

        /// <summary>
        /// Maps a version to its header text. Only the first test reads odataVersion and the
        /// remaining ranges read the field J, so below 4 the result follows J: 3 up to below 4
        /// gives "3.0", 2 up to below 3 gives "2.0", 1 up to below 2 gives "1.0", and anything
        /// lower gives "auto".
        /// </summary>
        public String vc(double odataVersion)
        {
            String version = "4.0";

            if (odataVersion >= 4)
            {
                version = "4.0";
            }
            else if (J >= 3 && J < 4)
            {
                version = "3.0";
            }
            else if (J >= 2 && J < 3)
            {
                version = "2.0";
            }
            else if (J >= 1)
            {
                version = "1.0";
            }
            else
            {
                version = "auto";
            }

            return version;
        }

        /// <summary>
        /// This function sets the OData version.
        /// </summary>
        public void ve(String version)
        {
            // A value like "4.0; charset=utf-8" is cut at the ';' to "4.0"; a ';' at index 0 is
            // left in place. "auto", as matched by QTA.c, sets J to -1, anything else goes through
            // rH.F with 3 and the en-US culture, and the result is logged at level 5.
            if (!rH.Le(version))
            {
                // Remove "; charset" in case it's there and the user didn't remove it.
                if (version.IndexOf(';') > 0)
                {
                    version = QTA.X(version, 0, version.IndexOf(';'));
                }
                if (QTA.c(version, "auto"))
                {
                    J = -1;
                }
                else
                {
                    J = rH.F(version, 3, CultureInfo.GetCultureInfo("en-US"));
                }
                e(5, "Detected ODataVersion set to: " + ((J == -1) ? "Auto" : J + ""));
            }
        }

        /// <summary>
        /// This function sets the data format to be return.
        /// </summary>
        public void vb(String format)
        {
            // A JSON or XML value is stored in upper case, as later case-sensitive comparisons
            // expect.
            if (format.ToUpper().Equals("JSON") || format.ToUpper().Equals("XML"))
            {
                dyo = format.ToUpper();
            }
            else if (format.Equals("ATOM"))
            {
                // If set, use atom by default.
                dyo = "XML";
            }
        }

        protected internal void e(int level, String message)
        {
            // Logs with the TW.N message type; p applies the verbosity check.
            p(level, message, (TM)TW.N);
        }

        protected internal void p(int logLevel, String message, TM msgtype)
        {
            // A message is logged only when rH.Le accepts both logfile and verbosity and the
            // verbosity (rH.DA with fallback 1) is at least the level. For example, verbosity 3
            // skips the level 5 message from ve, and verbosity 5 logs it.
            if(!(rH.Le(N.OO("logfile")) || rH.Le(N.OO("verbosity")) || rH.DA(N.OO("verbosity"), 1) < logLevel))
            {
                OB logger = (OB)N.Ox("logger");
                logger.S(rH.DA(N.OO("verbosity"), 1), msgtype, message);
            }
        }


        private bool IsValidWriteStatus(QI httpPost)
        {
            // An unset list accepts any status. Otherwise the status is compared as text against
            // each comma-separated entry from rH.K, so "200,204" accepts 204 and rejects 404.
            String validStatuses = N.OO("validwritestatuscodes");
            if (rH.Le(validStatuses))
            {
                return true;
            }
            else
            {
                String httpPostStatusCode = "" + httpPost.o();
                String[] result = rH.K(validStatuses, true, ",", true);
                foreach (String vs in result)
                {
                    if (httpPostStatusCode.Equals(vs))
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}
