/*
 * This code runs three kinds of operation against the Xero web endpoints, each driven by settings
 * read from a CGt context: kHi uploads one attachment, kHu and its subclass kHG read XML
 * resources, and kHZ reads from the services chosen by base.f values 2 to 4. Every ki method
 * builds a URL and a query list, sends it through a ki request and a kj client into a kL response,
 * and passes the reply text and the object itself to a parser (jv or NQ). The me methods then work
 * on the current row, writing values such as nextPage or a composite id. Fields set in ki or in
 * the URL builders (page numbers, offsets, id-layout codes, the singular flag) are read back in
 * me, so ki must run first on the same instance.
 */
namespace dxo230F
{
    using System;
    using System.Data.SqlTypes;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Posts a single file as an attachment to one record. The file comes from a path, from a
    /// stream object in the context, or from inline FileData, and these are checked in that order.
    /// </summary>
    internal class kHi : kHj, us, xG
    {
        /// <summary>
        /// Set from IncludeOnline in ki and echoed by me, so me reports the value from the last ki
        /// call on this instance.
        /// </summary>
        private bool includeOnline = false;


        public string UJ()
        {
            string result = "";
            return result;
        }

        public void ki(CGt context)
        {
            base.l(context);
            string table = "";
            string objectId = "";
            string fileName = "";
            CuN content;
            string contentType = "";
            string filePath;
            ry connection;
            string fileData;
            byte[] data;
            string url;
            ktM headers;
            ki request;
            kj client;
            kL response;
            jv parser;
            // Attachments are refused whenever base.f is anything other than zero, and this check
            // runs before any other setting is read.
            if (base.f != (kHj.Px)0)
            {
                throw new yw("XeroOpsPostAttachment", "Attachments are only supported in the Accounting API.");
            }
            this.includeOnline = AQ.HF(context.Yf("IncludeOnline"), false);
            table = AQ.HP(context.Yf("Table"), "");
            objectId = AQ.HP(context.Yf("ObjectId"), "");
            fileName = AQ.HP(context.Yf("Filename"), "");
            contentType = AQ.HP(context.Yf("ContentType"), "application/octet-stream");
            filePath = context.Yf("FilePath");
            // The three content sources are exclusive. FilePath wins if given, then a
            // stream:FileStream object, then FileData. Only the FilePath branch can work out a
            // filename by itself; the other two require Filename.
            if (!AQ.hL(filePath))
            {
                connection = (ry)context.YJ("connection");
                connection.K(GB.X, "UploadAttachment");
                content = (CuN)vvd.Xh(context, filePath, 2);
                // With a file path but no Filename, the name comes from AQ.M(filePath). Any
                // exception there is rewrapped as a yw that keeps the original as its inner
                // exception.
                if (AQ.hL(fileName))
                {
                    try
                    {
                        fileName = AQ.M(filePath);
                    }
                    catch (Exception exception)
                    {
                        throw new yw("XeroOpsPostAttachment", AQ.pR(exception), exception);
                    }
                }
            }
            else if (context.YJ("stream:FileStream") != null)
            {
                content = (CuN)context.YJ("stream:FileStream");
                if (AQ.hL(fileName))
                {
                    throw new yw("XeroOpsPostAttachment", "Filename must be set when using FileStream to provide data.");
                }
            }
            else
            {
                fileData = AQ.HP(context.Yf("FileData"), "");
                // Missing FileData gives an empty byte array rather than an error, so an empty
                // attachment can still be posted as long as Filename is set.
                data = AQ.hL(fileData) ? new byte[0] : AQ.Mf(fileData);
                content = new kkw(data);
                if (AQ.hL(fileName))
                {
                    throw new yw("XeroOpsPostAttachment", "Filename must be set when using FileData to provide data.");
                }
            }
            // Table and ObjectId are checked only after the content is resolved. For example,
            // FileData without Filename throws the Filename error before a missing Table is
            // reported.
            if (AQ.hL(table))
            {
                throw new yw("XeroOpsPostAttachment", "Table must be set.");
            }
            if (AQ.hL(objectId))
            {
                throw new yw("XeroOpsPostAttachment", "ObjectId must be set.");
            }
            if (AQ.hL(contentType))
            {
                // Example: a Filename ending in ".PDF" is lowered first, so B receives ".pdf" and
                // returns "application/pdf". An extension not listed in B returns null and raises
                // Unsupported filetype.
                contentType = this.B(AQ.j(fileName).ToLower());
                if (AQ.hL(contentType))
                {
                    throw new yw("XeroOpsPostAttachment", "Unsupported filetype.");
                }
            }
            // Table and ObjectId are joined into the path as given, and only the filename passes
            // through this.r before it becomes the last path segment.
            url = "https://api.xero.com/api.xro/2.0/" + table + "/" + objectId + "/Attachments/" + this.r(fileName);
            if (this.includeOnline)
            {
                // IncludeOnline adds the only query parameter here; when it is false the URL has
                // no query string.
                url = url + "?IncludeOnline=true";
            }
            headers = context.pd();
            headers.TR(context.ps());
            this.H(headers);
            request = new ki(headers, OH.ts(context));
            request.Gu(url);
            request.D(this.x());
            request.Af(contentType);
            request.u("application/xml");
            // The resolved content is cast to System.IO.Stream, so every source above must produce
            // an object of that type; any other CuN fails here with InvalidCastException.
            request.P((System.IO.Stream)content);
            base.D(request, "PostAttachment", true);
            client = new kj(request);
            response = new kL();
            client.c(response);
            try
            {
                client.r();
            }
            catch (yw exception)
            {
                this.A = true;
                base.E(context, exception, response, client.N());
            }
            finally
            {
                kHr.G(context, client.N());
                client.O();
            }
            // Success is written here as lowercase "true", while me later writes "True" to the
            // row.
            context.@do("Success", "true");
            parser = new jv(context);
            parser.x(this);
            parser.y(client.v());
            // The reply is parsed with the fixed repeat element /Response/Attachments/Attachment
            // and a null response-path map.
            parser.b(response.M(), null, "/Response/Attachments/Attachment", true);
        }

        /// <summary>
        /// Maps a lowercase, dot-prefixed extension to a MIME type by exact, case-sensitive string
        /// comparison; ".JPG" would not match, which is why ki lowers the value first. Two pairs
        /// share a result (.jpeg/.jpg and .tif/.tiff). Anything unlisted, including an empty
        /// string, returns null, and a null argument throws NullReferenceException at the first
        /// Equals.
        /// </summary>
        public string B(string extension)
        {
            string mimeType;
            if (extension.Equals(".bmp"))
            {
                mimeType = "image/bmp";
            }
            else if (extension.Equals(".csv"))
            {
                mimeType = "text/csv";
            }
            else if (extension.Equals(".doc"))
            {
                mimeType = "application/msword";
            }
            else if (extension.Equals(".docx"))
            {
                mimeType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
            }
            else if (extension.Equals(".eml"))
            {
                mimeType = "message/rfc822";
            }
            else if (extension.Equals(".gif"))
            {
                mimeType = "image/gif";
            }
            else if (extension.Equals(".jpeg") || extension.Equals(".jpg"))
            {
                mimeType = "image/jpeg";
            }
            else if (extension.Equals(".keynote"))
            {
                mimeType = "application/x-iwork-keynote-sffkey";
            }
            else if (extension.Equals(".msg"))
            {
                mimeType = "application/vnd.ms-outlook";
            }
            else if (extension.Equals(".numbers"))
            {
                mimeType = "application/x-iwork-numbers-sffnumbers";
            }
            else if (extension.Equals(".odf"))
            {
                mimeType = "application/vnd.oasis.opendocument.formula";
            }
            else if (extension.Equals(".ods"))
            {
                mimeType = "application/vnd.oasis.opendocument.spreadsheet";
            }
            else if (extension.Equals(".odt"))
            {
                mimeType = "application/vnd.oasis.opendocument.text";
            }
            else if (extension.Equals(".pages"))
            {
                mimeType = "application/x-iwork-pages-sffpages";
            }
            else if (extension.Equals(".pdf"))
            {
                mimeType = "application/pdf";
            }
            else if (extension.Equals(".png"))
            {
                mimeType = "image/png";
            }
            else if (extension.Equals(".ppt"))
            {
                mimeType = "application/vnd.ms-powerpoint";
            }
            else if (extension.Equals(".pptx"))
            {
                mimeType = "application/vnd.openxmlformats-officedocument.presentationml.presentation";
            }
            else if (extension.Equals(".rar"))
            {
                mimeType = "application/x-rar-compressed";
            }
            else if (extension.Equals(".rtf"))
            {
                mimeType = "application/rtf";
            }
            else if (extension.Equals(".tif") || extension.Equals(".tiff"))
            {
                mimeType = "image/tiff";
            }
            else if (extension.Equals(".txt"))
            {
                mimeType = "text/plain";
            }
            else if (extension.Equals(".xls"))
            {
                mimeType = "application/vnd.ms-excel";
            }
            else if (extension.Equals(".xlsx"))
            {
                mimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            }
            else if (extension.Equals(".zip"))
            {
                mimeType = "application/zip";
            }
            else
            {
                // ki treats this null as an unsupported file type.
                mimeType = null;
            }
            return mimeType;
        }

        /// <summary>
        /// When base.O is true the base handling runs instead. Otherwise IncludeOnline and Success
        /// are written onto the row from context.pk(), and context.pf() is called last.
        /// </summary>
        public void me(CGt context)
        {
            ktM row;
            if (base.O)
            {
                base.me(context);
            }
            else
            {
                row = context.pk();
                if (this.includeOnline)
                {
                    row.ff("IncludeOnline", "True");
                }
                else
                {
                    row.ff("IncludeOnline", "False");
                }
                row.ff("Success", "True");
                row.Yz("");
                row.Yz("_*");
                row.Yz("operation");
                context.pf();
            }
            return;
        }
    }

    /// <summary>
    /// Reads resources from the endpoint chosen by base.f and base.m. It either fetches them or
    /// parses XML already supplied in responseXML. Its three fields carry state from ki into sm and
    /// me.
    /// </summary>
    internal class kHu : kHj, us, xG
    {
        /// <summary>
        /// Count of rows handled by me. It goes up once per row taken on the non-O path, and only
        /// the constructor sets it to zero.
        /// </summary>
        protected internal int c;

        /// <summary>
        /// Page number read from the Page setting, with -1 as the AQ.HH default. me writes nextPage
        /// only while this is above zero.
        /// </summary>
        protected internal int u;

        /// <summary>
        /// Journal offset, set only when Resource is Journals, where its default is 0. sm sends
        /// offset only when it is above zero, and me switches nextPage to JournalNumber when it is
        /// zero or more. On a fresh instance it stays -1 for other resources.
        /// </summary>
        protected internal int L;


        public kHu()
        {
            this.c = 0;
            this.u = -1;
            this.L = -1;
        }

        public string UJ()
        {
            string result = "";
            return result;
        }

        /// <summary>
        /// Builds the base URL for base.m and adds filter pairs to query, which ki joins
        /// afterwards. Values go through AQ.Mh, while parameter names are written literally. base.f
        /// values 0 and 1 pick two path roots; for any other value only the host prefix comes
        /// before a resourceId.
        /// </summary>
        protected internal virtual string sm(CGt context, string resourceId, vHL<string> query)
        {
            string url;
            bool isCisSettings;
            int unitDecimals;
            string resource;
            if (AQ.hL(base.m))
            {
                throw new yw("XeroOpsReceiveData", "Resource must be set.");
            }
            url = "https://api.xero.com/";
            isCisSettings = false;
            // CISSettings puts resourceId in the middle of the path, as Contacts/{id}/CISSettings.
            // The flag stops the generic step below from appending the id a second time.
            if (base.f == (kHj.Px)0 && base.m.Equals("CISSettings"))
            {
                this.q(resourceId);
                url = url + "api.xro/2.0/Contacts/" + resourceId + "/CISSettings";
                isCisSettings = true;
            }
            else if (base.f == (kHj.Px)1)
            {
                url = url + "payroll.xro/1.0/" + base.m;
            }
            else if (base.f == (kHj.Px)0)
            {
                url = url + "api.xro/2.0/" + base.m;
            }
            if (!AQ.hL(resourceId) && !isCisSettings)
            {
                this.q(resourceId);
                url = url + "/" + resourceId;
            }
            if (!AQ.hL(context.Yf("where")))
            {
                query.Add("where=" + AQ.Mh(context.Yf("where")));
            }
            if (!AQ.hL(context.Yf("order")))
            {
                query.Add("order=" + AQ.Mh(context.Yf("order")));
            }
            if (!AQ.hL(context.Yf("page")))
            {
                query.Add("page=" + AQ.Mh(context.Yf("page")));
            }
            // offset is added only when the Journals branch of ki has set L above zero. ki assigns
            // L before it calls sm, so that order matters.
            if (!AQ.hL(context.Yf("offset")) && (this.L > 0))
            {
                query.Add("offset=" + AQ.Mh(context.Yf("offset")));
            }
            if (!AQ.hL(context.Yf("includeArchived")))
            {
                // includeArchived is parsed through AQ.HF and AQ.hB and then lowered. The value
                // sent is therefore the lowercase form of the parsed flag, not the raw setting.
                query.Add("includeArchived=" + AQ.Mh(AQ.hB(AQ.HF(context.Yf("includeArchived"), false)).ToLower()));
            }
            if (!AQ.hL(context.Yf("unitdp")))
            {
                // Example: unitdp "4" adds unitdp=4, while a value that AQ.HH reads as 2 sends
                // nothing.
                unitDecimals = AQ.HH(context.Yf("unitdp"), 2);
                if (unitDecimals != 2)
                {
                    query.Add("unitdp=" + AQ.Mh(context.Yf("unitdp")));
                }
            }
            // Resource-specific filters apply only when isOrClause is not true. The resource name
            // is lowered first, so "Invoices" and "invoices" both match. The same statusValue
            // setting is sent as Statuses for invoices, status for purchase orders and Status for
            // quotes.
            if (!AQ.HF(context.Yf("isOrClause"), false))
            {
                resource = base.m.ToLower();
                if (resource.Equals("invoices"))
                {
                    if (!AQ.hL(context.Yf("statusValue")))
                    {
                        query.Add("Statuses=" + AQ.Mh(context.Yf("statusValue")));
                    }
                    if (!AQ.hL(context.Yf("contact.contactidValue")))
                    {
                        query.Add("ContactIDs=" + AQ.Mh(context.Yf("contact.contactidValue")));
                    }
                    if (!AQ.hL(context.Yf("invoicenumberValue")))
                    {
                        query.Add("InvoiceNumbers=" + AQ.Mh(context.Yf("invoicenumberValue")));
                    }
                    if (!AQ.hL(context.Yf("invoiceidValue")))
                    {
                        query.Add("IDs=" + AQ.Mh(context.Yf("invoiceidValue")));
                    }
                }
                else if (resource.Equals("purchaseorders"))
                {
                    if (!AQ.hL(context.Yf("statusValue")))
                    {
                        query.Add("status=" + AQ.Mh(context.Yf("statusValue")));
                    }
                    if (!AQ.hL(context.Yf("datefromValue")))
                    {
                        query.Add("datefrom=" + AQ.Mh(context.Yf("datefromValue")));
                    }
                    if (!AQ.hL(context.Yf("datetoValue")))
                    {
                        query.Add("dateto=" + AQ.Mh(context.Yf("datetoValue")));
                    }
                }
                else if (resource.Equals("contacts"))
                {
                    if (!AQ.hL(context.Yf("contactidValue")))
                    {
                        query.Add("IDs=" + AQ.Mh(context.Yf("contactidValue")));
                    }
                }
                else if (resource.Equals("quotes"))
                {
                    if (!AQ.hL(context.Yf("statusValue")))
                    {
                        query.Add("Status=" + AQ.Mh(context.Yf("statusValue")));
                    }
                    if (!AQ.hL(context.Yf("contact.contactidValue")))
                    {
                        query.Add("ContactID=" + AQ.Mh(context.Yf("contact.contactidValue")));
                    }
                    if (!AQ.hL(context.Yf("QuoteNumberValue")))
                    {
                        query.Add("QuoteNumber=" + AQ.Mh(context.Yf("QuoteNumberValue")));
                    }
                }
                else if (resource.Equals("journals"))
                {
                    if (!AQ.hL(context.Yf("PaymentsOnly")))
                    {
                        query.Add("paymentsOnly=" + AQ.Mh(context.Yf("PaymentsOnly")));
                    }
                }
                else if (resource.Equals("budgets"))
                {
                    // Budgets read datefromvalue and datetovalue, while purchase orders read
                    // datefromValue and datetoValue; each key is passed to Yf exactly as written.
                    if (!AQ.hL(context.Yf("datefromvalue")))
                    {
                        query.Add("DateFrom=" + AQ.Mh(context.Yf("datefromvalue")));
                    }
                    if (!AQ.hL(context.Yf("datetovalue")))
                    {
                        query.Add("DateTo=" + AQ.Mh(context.Yf("datetovalue")));
                    }
                }
            }
            return url;
        }

        /// <summary>
        /// Hook that me runs for each row before CopyResource and nextPage are written. It does
        /// nothing here and is overridden by kHG.
        /// </summary>
        protected internal virtual void pC(CGt context)
        {
            return;
        }

        /// <summary>
        /// Either fetches the resource or uses responseXML as it stands, then maps the response
        /// paths and parses. When responseXML is supplied, no request is sent and contentType stays
        /// "text/xml".
        /// </summary>
        public void ki(CGt context)
        {
            string responseText;
            string modifiedSince;
            bool modifiedIsGmt;
            string resourceId;
            int index;
            string contentType;
            base.l(context);
            responseText = AQ.HP(context.Yf("responseXML"), "");
            // Journals read the offset and take modifiedafter, falling back to createddateutc.
            // Every other resource reads updateddateutc.
            if (AQ.Hb(context.Yf("Resource"), "Journals"))
            {
                this.L = AQ.HH(context.Yf("offset"), 0);
                modifiedSince = AQ.HP(context.Yf("modifiedafter"), AQ.HP(context.Yf("createddateutc"), ""));
            }
            else
            {
                modifiedSince = AQ.HP(context.Yf("updateddateutc"), "");
            }
            modifiedIsGmt = AQ.HF(context.Yf("ModifiedAfterIsGMT"), false);
            this.u = AQ.HH(context.Yf("Page"), -1);
            resourceId = AQ.HP(context.Yf("ResourceId"), "");
            contentType = "text/xml";
            if (AQ.hL(responseText))
            {
                vHL<string> query = new vHL<string>();
                string url = this.sm(context, resourceId, query);
                // Example: query entries where=X and page=2 give url?where=X&page=2. With no
                // entries, no question mark is added.
                if (query.ho() > 0)
                {
                    url = url + "?";
                    for (index = 0; index < query.ho(); index++)
                    {
                        if (index > 0)
                        {
                            url = url + "&";
                        }
                        url = url + query.fC(index);
                    }
                }
                ktM headers = context.pd();
                headers.TR(context.ps());
                this.H(headers);
                ki request = new ki(headers, OH.ts(context));
                request.Gu(url);
                request.D(this.x());
                request.u("application/xml");
                if (!AQ.hL(modifiedSince))
                {
                    // The modified-since text is parsed by yQ.t with the ModifiedAfterIsGMT flag.
                    // It is then sent as the If-Modified-Since header in the yyyy-MM-dd'T'HH:mm:ss
                    // pattern.
                    yQ modifiedDate = yQ.t(modifiedSince, modifiedIsGmt, true);
                    request.r("If-Modified-Since", modifiedDate.S("yyyy-MM-dd'T'HH:mm:ss", true));
                }
                base.D(request, base.m, true);
                kj client = new kj(request);
                kL response = new kL();
                client.c(response);
                try
                {
                    client.I();
                }
                catch (yw exception)
                {
                    this.A = false;
                    base.E(context, exception, response, client.N());
                    return;
                }
                finally
                {
                    kHr.G(context, client.N());
                    client.O();
                }
                responseText = response.M();
                contentType = client.v();
            }
            string repeatElement = AQ.HP(context.Yf("RepeatElement"), "");
            // A single-record read (ResourceId set and operation not UPDATE) switches to
            // SingularRepeatElement when one is configured. The same rule picks
            // SingularSubRepeatElement below.
            if (!AQ.hL(resourceId) && !AQ.Hb(context.Yf("operation"), "UPDATE"))
            {
                repeatElement = AQ.HP(context.Yf("SingularRepeatElement"), repeatElement);
            }
            kCB responsePaths = new kCB();
            kCB arrayResponsePaths = new kCB();
            kCB aggregatePaths = new kCB();
            // xmlResponsePath and xmlResponseAttrName are paired by index, so their counts must
            // match. For example, two paths with one name throw before any parsing.
            if (context.Yd("xmlResponsePath") != context.Yd("xmlResponseAttrName"))
            {
                throw new yw("XeroOpsReceiveData", "You must specify an xmlResponsePath for each xmlResponseAttrName, and vice versa.");
            }
            for (index = 0; index < context.Yd("xmlResponsePath"); index++)
            {
                string path = context.dh("xmlResponsePath", index);
                string attributeName = context.dh("xmlResponseAttrName", index);
                responsePaths.v(path, attributeName);
                // A path whose valueFormat is aggregate goes into both responsePaths and
                // aggregatePaths.
                if (!AQ.hL(context.dh("valueFormat", index)) && context.dh("valueFormat", index).Equals("aggregate"))
                {
                    aggregatePaths.v(context.dh("xmlResponsePath", index), context.dh("xmlResponseAttrName", index));
                }
            }
            if (context.Yd("xmlArrayResponsePath") != context.Yd("xmlArrayResponseAttrName"))
            {
                throw new yw("XeroOpsReceiveData", "You must specify an xmlArrayResponsePath for each xmlArrayResponseAttrName, and vice versa.");
            }
            for (index = 0; index < context.Yd("xmlArrayResponsePath"); index++)
            {
                arrayResponsePaths.v(context.dh("xmlArrayResponsePath", index), context.dh("xmlArrayResponseAttrName", index));
            }
            jv parser = new jv(context);
            parser.y(contentType);
            parser.x(this);
            parser.H(arrayResponsePaths);
            parser.O(aggregatePaths);
            parser.u(true);
            // Payslips from the base.f value 1 service call parser.w(false); no other resource
            // calls w.
            if (base.f == (kHj.Px)1 && AQ.Hb(base.m, "PaySlip"))
            {
                parser.w(false);
            }
            if (!AQ.hL(context.Yf("SubRepeatElement")))
            {
                string subRepeatElement = context.Yf("SubRepeatElement");
                if (!AQ.hL(resourceId) && !AQ.Hb(context.Yf("operation"), "UPDATE"))
                {
                    subRepeatElement = AQ.HP(context.Yf("SingularSubRepeatElement"), subRepeatElement);
                }
                parser.a(subRepeatElement);
            }
            try
            {
                parser.b(responseText, responsePaths, repeatElement, false);
            }
            catch (yw exception)
            {
                if (AQ.pR(exception).Contains("Unbalanced element tag"))
                {
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// Accepts a row list and does nothing with it.
        /// </summary>
        public void mi(vHL<ktM> rows)
        {
            return;
        }

        /// <summary>
        /// Per-row step: counts the row, runs pC, copies ResourceId into the output named by
        /// CopyResource when that setting is given, and writes nextPage.
        /// </summary>
        public void me(CGt context)
        {
            string copyResource;
            if (base.O)
            {
                base.me(context);
            }
            else
            {
                this.c = this.c + 1;
                this.pC(context);
                copyResource = context.Yf("CopyResource");
                if (!AQ.hL(copyResource))
                {
                    context.@do(copyResource, context.Yf("ResourceId"));
                }
                // Example: Page 3 gives nextPage 4. For journals the next block runs after this
                // one, so JournalNumber replaces any page-based nextPage.
                if (this.u > 0)
                {
                    context.@do("nextPage", AQ.hG(this.u + 1));
                }
                if (this.L >= 0)
                {
                    context.@do("nextPage", context.pk().YL("JournalNumber"));
                }
                context.pf();
            }
            return;
        }
    }

    /// <summary>
    /// History variant of kHu. It uses the same fetch and parse steps but builds a history URL and
    /// makes an id from each row's date.
    /// </summary>
    internal class kHG : kHu, us, xG
    {
        /// <summary>
        /// Length of the current run of rows that share the same Date. Together with lastDate it
        /// carries over between me calls on this instance.
        /// </summary>
        private int sameDateCount = 0;

        private string lastDate = "";

        /// <summary>
        /// Removes History from the resource name and builds {resource}/{resourceId}/history under
        /// the service root chosen by base.f; for example, InvoicesHistory with id R gives
        /// Invoices/R/history. The query list is left untouched, so ki adds no query string.
        /// </summary>
        protected internal override string sm(CGt context, string resourceId, vHL<string> query)
        {
            string resource = base.m.Replace("History", "");
            this.q(resourceId);
            string url = "https://api.xero.com/";
            if (base.f == (kHj.Px)1)
            {
                url = url + "payroll.xro/1.0/" + resource + "/" + resourceId + "/history";
            }
            else if (base.f == (kHj.Px)0)
            {
                url = url + "api.xro/2.0/" + resource + "/" + resourceId + "/history";
            }
            return url;
        }

        /// <summary>
        /// Example: rows dated D1, D1, D2 with ResourceId R get the Ids 1|D1/R, 2|D1/R and 1|D2/R.
        /// The first row always gets 1: either its Date differs from the empty starting lastDate,
        /// or it equals it and the counter rises from 0. ResourceId is also copied into the
        /// attribute named by XeroKeyAttr.
        /// </summary>
        protected internal override void pC(CGt context)
        {
            ktM row = context.pk();
            if (row.YL("Date").Equals(this.lastDate))
            {
                this.sameDateCount = this.sameDateCount + 1;
            }
            else
            {
                this.sameDateCount = 1;
                this.lastDate = row.YL("Date");
            }
            context.@do("Id", this.sameDateCount + "|" + this.lastDate + "/" + context.Yf("ResourceId"));
            context.@do(context.Yf("XeroKeyAttr"), context.Yf("ResourceId"));
        }
    }

    /// <summary>
    /// Reads from the services chosen by base.f values 2, 3 and 4. It parses through NQ, with
    /// application/json as the content type when the response text is supplied rather than fetched.
    /// </summary>
    internal class kHZ : kHj, xZ, us
    {
        /// <summary>
        /// Page number read from the Page setting; me writes nextPage as V+1 while it is above
        /// zero.
        /// </summary>
        protected internal int V;

        /// <summary>
        /// Id layout code set by BuildUrl and read in me: 1 for file associations, 2 for project
        /// tasks, 3 for time entries. At its constructor value 0, me leaves id alone.
        /// </summary>
        protected internal int P;

        /// <summary>
        /// Singular-read flag. This bool hides the inherited base.f that selects the service, so
        /// this.f and base.f are different fields. It is set when a specific item is addressed, or
        /// on INSERT for services 3 and 4, and it makes ki use SingularRepeatElement.
        /// </summary>
        protected internal bool f;

        public kHZ()
        {
            this.V = -1;
            this.P = 0;
            this.f = false;
        }

        public string UJ()
        {
            string result = "";
            return result;
        }

        /// <summary>
        /// Fills url and query from base.m, base.f and resourceId. For a base.f value outside 2 to
        /// 4, no host or service prefix is added.
        /// </summary>
        private void BuildUrl(CGt context, kke url, string resourceId, vHL<string> query)
        {
            string fileId;
            string objectId;
            bool isAssociations;
            int separatorIndex;
            string projectId;
            string childId;
            string[] parts;
            if (AQ.hL(base.m))
            {
                throw new yw("XeroOpsReceiveData", "Resource must be set.");
            }
            if (base.f == (kHj.Px)2)
            {
                url.TV("https://api.xero.com/").TV("files.xro/1.0/");
            }
            else if (base.f == (kHj.Px)3)
            {
                url.TV("https://api.xero.com/").TV("assets.xro/1.0/");
            }
            else if (base.f == (kHj.Px)4)
            {
                url.TV("https://api.xero.com/").TV("projects.xro/2.0/");
            }
            fileId = null;
            objectId = null;
            isAssociations = base.f == (kHj.Px)2 && base.m.Equals("Associations");
            // ResourceId forms for Associations: "/O" selects object id O, "F/..." takes F as the
            // file id, and a value with no slash is used whole as the file id.
            if (isAssociations)
            {
                separatorIndex = resourceId.IndexOf('/');
                if (separatorIndex == 0)
                {
                    objectId = kkx.n(resourceId, 1);
                }
                else if (separatorIndex > 0)
                {
                    fileId = kkx.M(resourceId, 0, separatorIndex);
                }
                else
                {
                    fileId = resourceId;
                }
                this.P = 1;
            }
            // A file id routes through Files/{fileId}/Associations, while an object id uses
            // Associations/{objectId}; if neither is found, the yw below is thrown.
            if (isAssociations && (fileId != null))
            {
                url.TV("Files");
            }
            else if (base.f == (kHj.Px)4)
            {
                if (base.m.Equals("tasks"))
                {
                    url.TV("projects");
                    this.P = 2;
                }
                else if (base.m.Equals("time"))
                {
                    url.TV("projects");
                    this.P = 3;
                }
                else
                {
                    url.TV(base.m.ToLower());
                }
            }
            else
            {
                url.TV(base.m);
            }
            if (isAssociations)
            {
                if (fileId != null)
                {
                    url.TV("/").TV(fileId).TV("/Associations");
                }
                else if (objectId != null)
                {
                    url.TV("/").TV(objectId);
                }
                else
                {
                    throw new yw("Xero", "One of the Id fields given to Associations is invalid");
                }
            }
            else if ((base.f == (kHj.Px)4) && (base.m.Equals("tasks") || base.m.Equals("time")))
            {
                // Example: resourceId p1/t1 for tasks gives projects/p1/tasks/t1 and sets f. A
                // plain p1 gives projects/p1/tasks and leaves f unchanged.
                if (resourceId.Contains("/"))
                {
                    parts = AQ.WF(resourceId, '/');
                    projectId = parts[0];
                    childId = parts[1];
                }
                else
                {
                    projectId = resourceId;
                    childId = null;
                }
                this.q(projectId);
                url.TV("/").TV(projectId).TV("/").TV(base.m.ToLower());
                if (!AQ.hL(childId))
                {
                    this.q(childId);
                    url.TV("/").TV(childId);
                    this.f = true;
                }
            }
            else if (!(base.f == (kHj.Px)3) || !base.m.Equals("AssetTypes"))
            {
                if ((base.f != (kHj.Px)4) || !base.m.Equals("projectsusers"))
                {
                    if (!AQ.hL(resourceId))
                    {
                        this.q(resourceId);
                        url.TV("/").TV(resourceId);
                        this.f = true;
                    }
                }
            }
            if (!AQ.hL(context.Yf("page")))
            {
                query.Add("page=" + AQ.Mh(context.Yf("page")));
            }
            if (!AQ.hL(context.Yf("AssetStatusValue")))
            {
                // AssetStatusValue is upper-cased before AQ.Mh, so active is sent as ACTIVE.
                query.Add("status=" + AQ.Mh(context.Yf("AssetStatusValue").ToUpper()));
            }
            return;
        }

        /// <summary>
        /// Follows the same fetch-or-reuse pattern as kHu.ki, but sends no modified-since header
        /// and makes no request.u call. If responseXml is supplied, no request is sent.
        /// </summary>
        public void ki(CGt context)
        {
            base.l(context);
            this.V = AQ.HH(context.Yf("Page"), -1);
            string resourceId = AQ.HP(context.Yf("ResourceId"), "");
            string operation = AQ.HP(context.Yf("operation"), "");
            string responseText = context.Yf("responseXml");
            string contentType = "application/json";
            if (AQ.hL(responseText))
            {
                vHL<string> query = new vHL<string>();
                kke url = new kke();
                this.BuildUrl(context, url, resourceId, query);
                if (query.ho() > 0)
                {
                    url.TV("?");
                    for (int index = 0; index < query.ho(); index++)
                    {
                        if (index > 0)
                        {
                            url.TV("&");
                        }
                        url.TV(query.fC(index));
                    }
                }
                ktM headers = context.pd();
                headers.TR(context.ps());
                this.H(headers);
                ki request = new ki(headers, OH.ts(context));
                request.Gu(url.ToString());
                request.D(this.x());
                base.D(request, base.m, true);
                kj client = new kj(request);
                kL response = new kL();
                client.c(response);
                try
                {
                    client.I();
                }
                catch (yw exception)
                {
                    this.A = false;
                    base.E(context, exception, response, client.N());
                    return;
                }
                finally
                {
                    kHr.G(context, client.N());
                    client.O();
                }
                responseText = response.M();
                contentType = client.v();
            }
            // INSERT on services 3 and 4 forces the singular repeat element even without a
            // resourceId; kkx.l decides whether the operation matches.
            if (((base.f == (kHj.Px)4) || (base.f == (kHj.Px)3)) && kkx.l(operation, "INSERT"))
            {
                this.f = true;
            }
            string repeatElement = AQ.HP(context.Yf("RepeatElement"), "");
            if (this.f)
            {
                repeatElement = AQ.HP(context.Yf("SingularRepeatElement"), repeatElement);
            }
            kCB responsePaths = new kCB();
            if (context.Yd("xmlResponsePath") != context.Yd("xmlResponseAttrName"))
            {
                throw new yw("XeroOpsReceiveData", "You must specify an xmlResponsePath for each xmlResponseAttrName, and vice versa.");
            }
            for (int pathIndex = 0; pathIndex < context.Yd("xmlResponsePath"); pathIndex++)
            {
                responsePaths.v(context.dh("xmlResponsePath", pathIndex), context.dh("xmlResponseAttrName", pathIndex));
            }
            NQ parser = new NQ(context);
            parser.I(contentType);
            parser.a((xZ)this);
            parser.mW(responsePaths);
            parser.j(true);
            try
            {
                parser.l(responseText, repeatElement);
            }
            catch (yw exception)
            {
                if (AQ.pR(exception).Contains("Unbalanced element tag"))
                {
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// When base.O is false, adjusts the current row: sets nextPage, cuts project date and
        /// deadline down to the text before the first T, and builds a composite id according to P.
        /// </summary>
        public void me(CGt context)
        {
            if (base.O)
            {
                base.me(context);
            }
            else
            {
                ktM row = context.pk();
                if (this.V > 0)
                {
                    row.fC("nextPage", (this.V + 1).ToString());
                }
                if (base.f == (kHj.Px)4)
                {
                    string date = row.YL("date");
                    string deadline = row.YL("deadline");
                    if (!AQ.hL(date))
                    {
                        int dateTimeIndex = date.IndexOf('T');
                        row.ff("date", kkx.M(date, 0, dateTimeIndex));
                    }
                    if (!AQ.hL(deadline))
                    {
                        int deadlineTimeIndex = deadline.IndexOf('T');
                        row.ff("deadline", kkx.M(deadline, 0, deadlineTimeIndex));
                    }
                }
                // Example: P equal to 2 with projectId p1 and taskId t1 sets id to p1/t1, the same
                // form BuildUrl accepts as a tasks resourceId.
                if (this.P == 1)
                {
                    row.fC("id", row.YL("fileid") + "/" + row.YL("objectid"));
                }
                else if (this.P == 2)
                {
                    row.fC("id", row.YL("projectId") + "/" + row.YL("taskId"));
                }
                else if (this.P == 3)
                {
                    row.fC("id", row.YL("projectId") + "/" + row.YL("timeEntryId"));
                }
                context.pf();
            }
            return;
        }
    }
}
