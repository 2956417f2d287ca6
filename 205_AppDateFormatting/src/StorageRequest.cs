/*
 * Builds and signs storage requests with Shared Key authorization. Callers set the account name
 * and key, a resource path, headers through SetHeader and query parameters through
 * AddCustomHeader. WriteRequestHeaders then signs an HMAC-SHA256 string built from the current
 * header fields, the sorted ms headers and the canonicalized resource, and writes the result first
 * as the Authorization line. AuthScheme and ApiVersion choose one of four layouts for that string.
 * BuildRequestUri reads the same resource path and query parameters, so everything must be set
 * before signing or sending. ResolveTag exposes the settings and the last transfer as named
 * properties.
 */
using System;
using System.Data;
using System.Text;
using System.Data.Common;
using System.Runtime.Versioning;

namespace App.DateFormatting
{
    internal class StorageRequest : DefaultResponseForwarder
    {
        /// <summary>
        /// Zero selects the full or legacy string to sign. Any other value selects the layouts that
        /// sign the x-ms-date header instead of the standard fields.
        /// </summary>
        protected internal int AuthScheme;
        /// <summary>
        /// Only values above zero have an effect: ApplyTimeoutHeader turns them into a timeout
        /// query parameter. Set through the AzureTimeout tag.
        /// </summary>
        protected internal int TimeoutSeconds;
        /// <summary>
        /// Set by MarkInterrupted and cleared by ResetRequestFields; while it is set,
        /// ExecuteAndCheck throws error 301.
        /// </summary>
        private bool interrupted;
        private bool alternateScheme;
        /// <summary>
        /// When true, ComputeHmacSignature forwards the exact string to sign before hashing it.
        /// </summary>
        protected internal bool DebugTrace;
        internal static byte[] CachedBytes;
        /// <summary>
        /// Parallel tables: the name at an index in msHeaderNames belongs with the value at the
        /// same index in msHeaderValues, and likewise for the other pair. Both pairs are written as
        /// plain header lines, but only the ms pair takes part in the canonicalized headers that
        /// are signed.
        /// </summary>
        private NameTable msHeaderNames = new NameTable();
        private NameTable msHeaderValues = new NameTable();
        private NameTable otherHeaderNames = new NameTable();
        private NameTable otherHeaderValues = new NameTable();
        private TextBuffer contentEncoding = new TextBuffer();
        private TextBuffer contentLanguage = new TextBuffer();
        private TextBuffer contentLength = new TextBuffer();
        private TextBuffer contentMd5 = new TextBuffer();
        private TextBuffer date = new TextBuffer();
        private TextBuffer ifModifiedSince = new TextBuffer();
        private TextBuffer ifNoneMatch = new TextBuffer();
        private TextBuffer ifUnmodifiedSince = new TextBuffer();
        private TextBuffer range = new TextBuffer();
        private TextBuffer accountName = new TextBuffer();
        private TextBuffer accountKey = new TextBuffer();
        /// <summary>
        /// Pattern used by BuildQueryString when formatting; set through the DateFormat tag.
        /// </summary>
        private TextBuffer dateFormat = new TextBuffer();
        private DateFormatter dateFormatter = new DateFormatter();
        /// <summary>
        /// When BaseUri.a() is above zero, this replaces the account-name-plus-ServiceHost host in
        /// BuildRequestUri. Set through the URL tag.
        /// </summary>
        protected internal TextBuffer BaseUri = new TextBuffer();
        protected internal TextBuffer ETag = new TextBuffer();
        protected internal TextBuffer ContentType = new TextBuffer();
        protected internal TextBuffer IfMatch = new TextBuffer();
        protected internal TextBuffer ResourcePath = new TextBuffer();
        protected internal TextBuffer ContinuationToken = new TextBuffer();
        protected internal TextBuffer ApiVersion = new TextBuffer();
        protected internal TextBuffer DataServiceVersion = new TextBuffer();
        protected internal TextBuffer MaxDataServiceVersion = new TextBuffer();
        /// <summary>
        /// ApplyRawHeaders splits this on CRLF and feeds the resulting names and values into
        /// SetHeader on every ResetRequestFields.
        /// </summary>
        protected internal TextBuffer RawResponse = new TextBuffer();
        protected internal TextBuffer LastModified = new TextBuffer();
        protected internal TextBuffer ServiceHost = new TextBuffer();
        /// <summary>
        /// ExecuteAndCheck looks the parsed status code up here, and a result below zero from E
        /// makes the request fail with 601.
        /// </summary>
        protected internal TextBuffer ErrorCodeTable = new TextBuffer();
        protected internal ItemList ResponseHeaders = new ItemList();
        /// <summary>
        /// HeaderEntry pairs added by AddCustomHeader. They end up in the URI query string and the
        /// canonicalized resource, never in the header block. Repeated names are kept as separate
        /// entries.
        /// </summary>
        private ItemList queryParameters = new ItemList();

        /// <summary>
        /// AuthScheme starts at zero and the date formatter's names are set up before Initialize
        /// runs. A StorageException thrown by Initialize is swallowed, so it never escapes the
        /// constructor.
        /// </summary>
        public StorageRequest(object owner, object parent) : base(owner, parent)
        {
            SetAuthScheme(0);
            dateFormatter.InitializeNames();
            try
            {
                Initialize();
            }
            catch (StorageException)
            {
            }
        }

        public string GetAccountName()
        {
            string name = accountName.c();
            return name;
        }

        public string GetAccountKey()
        {
            string key = accountKey.c();
            return key;
        }

        public int GetAuthScheme()
        {
            int scheme = this.AuthScheme;
            return scheme;
        }

        public string GetRawResponse()
        {
            string response = RawResponse.c();
            return response;
        }

        /// <summary>
        /// The key is stored and then passed through w() on the same buffer; ComputeHmacSignature
        /// later derives the HMAC key from it. Returns 0 in every case.
        /// </summary>
        public int SetAccountKey(string key)
        {
            accountKey.D(key);
            accountKey.w();
            int result = 0;
            return result;
        }

        public int SetAccountName(string name)
        {
            accountName.D(name);
            accountName.w();
            int result = 0;
            return result;
        }

        public int SetAuthScheme(int scheme)
        {
            this.AuthScheme = scheme;
            int result = 0;
            return result;
        }

        /// <summary>
        /// The Authorization line comes first and is computed from the same fields written below,
        /// so every header must be set before this runs; changing one afterwards makes the
        /// signature stale. Standard headers follow in a fixed order, each written only when its Q
        /// check returns false. After them come the other headers and finally the ms headers, both
        /// in insertion order, with each line ended by CRLF.
        /// </summary>
        protected internal override void WriteRequestHeaders(HeaderWriter writer)
        {
            WriteAuthorizationHeader(writer);
            if (!contentEncoding.Q(""))
            {
                writer.LR("Content-Encoding: ");
                writer.LR(contentEncoding.c());
                writer.LR("\r\n");
            }
            if (!contentLanguage.Q(""))
            {
                writer.LR("Content-Language: ");
                writer.LR(contentLanguage.c());
                writer.LR("\r\n");
            }
            if (!contentMd5.Q(""))
            {
                writer.LR("Content-MD5: ");
                writer.LR(contentMd5.c());
                writer.LR("\r\n");
            }
            if (!contentLength.Q(""))
            {
                writer.LR("Content-Length: ");
                writer.LR(contentLength.c());
                writer.LR("\r\n");
            }
            if (!ContentType.Q(""))
            {
                writer.LR("Content-Type: ");
                writer.LR(ContentType.c());
                writer.LR("\r\n");
            }
            if (!date.Q(""))
            {
                writer.LR("Date: ");
                writer.LR(date.c());
                writer.LR("\r\n");
            }
            if (!ifModifiedSince.Q(""))
            {
                writer.LR("If-Modified-Since: ");
                writer.LR(ifModifiedSince.c());
                writer.LR("\r\n");
            }
            if (!IfMatch.Q(""))
            {
                writer.LR("If-Match: ");
                writer.LR(IfMatch.c());
                writer.LR("\r\n");
            }
            if (!ifNoneMatch.Q(""))
            {
                writer.LR("If-None-Match: ");
                writer.LR(ifNoneMatch.c());
                writer.LR("\r\n");
            }
            if (!ifUnmodifiedSince.Q(""))
            {
                writer.LR("If-Unmodified-Since: ");
                writer.LR(ifUnmodifiedSince.c());
                writer.LR("\r\n");
            }
            if (!range.Q(""))
            {
                writer.LR("Range: ");
                writer.LR(range.c());
                writer.LR("\r\n");
            }
            for (int index = 0; index < otherHeaderNames.v(); index++)
            {
                writer.LR(otherHeaderNames.j(index));
                writer.LR(": ");
                writer.LR(otherHeaderValues.j(index));
                writer.LR("\r\n");
            }
            for (int index = 0; index < msHeaderNames.v(); index++)
            {
                writer.LR(msHeaderNames.j(index));
                writer.LR(": ");
                writer.LR(msHeaderValues.j(index));
                writer.LR("\r\n");
            }
        }

        /// <summary>
        /// Produces "Authorization: SharedKey account:signature". Scheme 0 uses BuildStringToSign
        /// and every other value uses BuildStringToSignWithDate. If signing throws inside
        /// ComputeHmacSignature, the signature buffer stays as newly created and the line is still
        /// written.
        /// </summary>
        private void WriteAuthorizationHeader(HeaderWriter writer)
        {
            TextBuffer stringToSign = new TextBuffer();
            TextBuffer signature = new TextBuffer();
            if (this.GetAuthScheme() == 0)
            {
                BuildStringToSign(stringToSign);
            }
            else
            {
                BuildStringToSignWithDate(stringToSign);
            }
            ComputeHmacSignature(stringToSign, signature);
            writer.LR("Authorization: SharedKey ");
            writer.LR(GetAccountName());
            writer.LR(":");
            writer.LR(signature.c());
            writer.LR("\r\n");
        }

        /// <summary>
        /// Chooses between the eleven-field layout and the three-field legacy layout according to
        /// IsModernApiVersion.
        /// </summary>
        protected internal void BuildStringToSign(TextBuffer buffer)
        {
            if (IsModernApiVersion())
            {
                BuildFullStringToSign(buffer);
            }
            else
            {
                BuildLegacyStringToSign(buffer);
            }
        }

        /// <summary>
        /// Both layouts chosen here sign the first stored x-ms-date value instead of the Date
        /// field. SetXmsDateHeader, or SetHeader with that name, must therefore have run first.
        /// </summary>
        protected internal void BuildStringToSignWithDate(TextBuffer buffer)
        {
            if (IsModernApiVersion())
            {
                BuildLiteStringToSign(buffer);
            }
            else
            {
                this.BuildLegacyLiteStringToSign(buffer);
            }
        }

        /// <summary>
        /// Without a BaseUri, the host is the account name, a dot and ServiceHost. The encoded
        /// resource path follows, then one name=value pair per distinct query name in first-added
        /// order. The first pair is preceded by '?' and later ones by '&amp;', and the values of
        /// one name are joined with "%2c". Entries (comp, list), (a, 1), (a, 2) give
        /// "?comp=list&amp;a=1%2c2", before whatever Pn does to each name and value. Always returns
        /// 0.
        /// </summary>
        protected internal int BuildRequestUri(TextBuffer uri)
        {
            uri.r();
            if (BaseUri.a() > 0)
            {
                if (uri.M("/"))
                {
                    uri.i(0, uri.a() - 1);
                }
                uri.o(BaseUri.c());
            }
            else
            {
                if (alternateScheme)
                {
                    uri.o("");
                }
                else
                {
                    uri.o("");
                }
                uri.o(GetAccountName());
                uri.o(".");
                uri.o(this.ServiceHost.c());
            }
            TextBuffer path = new TextBuffer();
            AppendResourcePath(path);
            uri.o(path.c());
            TextBuffer separator = new TextBuffer();
            separator.D("?");
            NameTable names = new NameTable();
            NameTable values = new NameTable();
            this.CollectQueryParameterNames(names);
            for (int nameIndex = 0; nameIndex < names.v(); nameIndex++)
            {
                string name = names.j(nameIndex);
                TextBuffer joinedValues = new TextBuffer();
                TextBuffer valueSeparator = new TextBuffer();
                FindQueryParameterValues(name, values);
                for (int valueIndex = 0; valueIndex < values.v(); valueIndex++)
                {
                    joinedValues.o(valueSeparator.c());
                    joinedValues.Pn(values.j(valueIndex));
                    // The separator is empty before the first value and "%2c" from then on, so no
                    // leading comma appears.
                    valueSeparator.D("%2c");
                }
                uri.o(separator.c());
                uri.Pn(name);
                uri.o("=");
                uri.o(joinedValues.c());
                // From the second distinct name on, pairs are joined with '&'.
                separator.D("&");
            }
            int result = 0;
            return result;
        }

        /// <summary>
        /// The "R" format labels the time as GMT without converting it, so the local time is
        /// converted to UTC first. Returns what D reports.
        /// </summary>
        protected internal int WriteRfc1123Date(TextBuffer buffer)
        {
            buffer.r();
            int result;
            System.DateTime now = System.DateTime.Now;
            now = now.ToUniversalTime();
            result = buffer.D(now.ToString("R"));
            return result;
        }

        /// <summary>
        /// Reads UtcNow directly, so no conversion is needed. The pattern gives five fractional
        /// digits, and T and Z are copied as literal characters.
        /// </summary>
        protected internal void WriteIso8601Date(TextBuffer buffer)
        {
            System.DateTime now = System.DateTime.UtcNow;
            buffer.D(now.ToString("yyyy-MM-ddTHH:mm:ss.fffffZ"));
        }

        /// <summary>
        /// Clears credentials, path, base URI and last-response values and restores the default API
        /// and data service versions. It then resets the per-request fields before handing on to
        /// the base Initialize. RawResponse is assigned before ResetRequestFields runs, so
        /// ApplyRawHeaders sees the new value.
        /// </summary>
        public override void Initialize()
        {
            DebugTrace = false;
            alternateScheme = false;
            TimeoutSeconds = 0;
            this.queryParameters.Clear();
            ResponseHeaders.Clear();
            accountName.D("");
            ResourcePath.D("");
            BaseUri.D("");
            accountKey.D("");
            ETag.D("");
            RawResponse.D("");
            LastModified.D("");
            ApiVersion.D("2014-02-14");
            DataServiceVersion.D("1.0;NetFx");
            MaxDataServiceVersion.D("1.0;NetFx");
            ResetRequestFields();
            base.Initialize();
        }

        /// <summary>
        /// Besides the base behavior, records the interruption so that the next ExecuteAndCheck
        /// throws; ResetRequestFields clears it again.
        /// </summary>
        public override void MarkInterrupted()
        {
            interrupted = true;
            base.MarkInterrupted();
        }

        /// <summary>
        /// Drops everything specific to one request: the continuation token, all header tables and
        /// fields, the query parameters and the interrupted flag. It ends with ApplyRawHeaders, so
        /// header lines kept in RawResponse are applied again after every reset. An override that
        /// skips the base call loses both the reset and that reapplication.
        /// </summary>
        protected internal virtual void ResetRequestFields()
        {
            this.ContinuationToken.r();
            this.msHeaderNames.c();
            msHeaderValues.c();
            otherHeaderNames.c();
            otherHeaderValues.c();
            contentEncoding.r();
            contentLanguage.r();
            contentLength.r();
            this.contentMd5.r();
            ContentType.r();
            date.r();
            ifModifiedSince.r();
            this.IfMatch.r();
            this.ifNoneMatch.r();
            ifUnmodifiedSince.r();
            range.r();
            interrupted = false;
            this.queryParameters.Clear();
            Fa("");
            ApplyRawHeaders();
        }

        /// <summary>
        /// The key bytes come from EdmValueConverter.c applied to the account key, and the data
        /// from stringToSign.o(). The hash, passed through EdmValueConverter.j, is stored in
        /// signature. Any exception while creating or running the algorithm is swallowed and leaves
        /// signature untouched. Returns 0 in every case.
        /// </summary>
        protected internal int ComputeHmacSignature(TextBuffer stringToSign, TextBuffer signature)
        {
            int result = 0;
            // The trace text, "Data to sign: " followed by the full string, goes through
            // ForwardTriple with -1 before any hashing happens.
            if (DebugTrace)
            {
                TextBuffer trace = new TextBuffer();
                trace.D("Data to sign: ");
                trace.o(stringToSign.c());
                ForwardTriple("", -1, trace.c());
            }
            byte[] data = stringToSign.o();
            byte[] key = EdmValueConverter.c(this.GetAccountKey());
            try
            {
                System.Security.Cryptography.KeyedHashAlgorithm hmac = HashFactory.O("hmacsha256");
                hmac.Key = key;
                signature.x(EdmValueConverter.j(hmac.ComputeHash(data)));
            }
            catch (System.Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Stores a name/value pair as a query parameter, not as a header. The pair is added only
        /// when T gives a nonzero result for the name and a result above 0 for the value; otherwise
        /// nothing is stored. Returns 0 either way. Duplicate names are allowed, and their values
        /// are later merged under one name.
        /// </summary>
        protected internal int AddCustomHeader(string name, string value)
        {
            if (T(name) == 0)
            {
                return 0;
            }
            if (T(value) > 0)
            {
                HeaderEntry entry = new HeaderEntry();
                entry.SetName(name);
                entry.SetValue(value);
                this.queryParameters.Add(entry);
            }
            return 0;
        }

        /// <summary>
        /// Eleven standard names, matched where M returns 0, go to their own fields, which are
        /// written and signed at fixed positions. Any other name goes to the ms tables when the
        /// nameBuffer c check succeeds, and to the other tables otherwise. Only the ms tables feed
        /// the canonicalized headers, so which table a name lands in changes the signature.
        /// </summary>
        protected internal void SetHeader(string name, string value)
        {
            TextBuffer nameBuffer = new TextBuffer();
            nameBuffer.D(name);
            if (M(name, "Content-Encoding") == 0)
            {
                contentEncoding.D(value);
            }
            else if (M(name, "Content-Language") == 0)
            {
                contentLanguage.D(value);
            }
            else if (M(name, "Content-Length") == 0)
            {
                contentLength.D(value);
            }
            else if (M(name, "Content-MD5") == 0)
            {
                this.contentMd5.D(value);
            }
            else if (M(name, "Content-Type") == 0)
            {
                ContentType.D(value);
            }
            else if (M(name, "Date") == 0)
            {
                date.D(value);
            }
            else if (M(name, "If-Modified-Since") == 0)
            {
                ifModifiedSince.D(value);
            }
            else if (M(name, "If-Match") == 0)
            {
                this.IfMatch.D(value);
            }
            else if (M(name, "If-None-Match") == 0)
            {
                this.ifNoneMatch.D(value);
            }
            else if (M(name, "If-Unmodified-Since") == 0)
            {
                ifUnmodifiedSince.D(value);
            }
            else if (M(name, "Range") == 0)
            {
                range.D(value);
            }
            else if (nameBuffer.c(""))
            {
                this.msHeaderNames.x(name);
                msHeaderValues.x(value);
            }
            else
            {
                otherHeaderNames.x(name);
                otherHeaderValues.x(value);
            }
        }

        /// <summary>
        /// Builds the RFC 1123 UTC time once and stores it as x-ms-date through SetHeader. The
        /// date-based signing layouts read it back with FindMsHeaderValues.
        /// </summary>
        protected internal void SetXmsDateHeader()
        {
            TextBuffer now = new TextBuffer();
            WriteRfc1123Date(now);
            this.SetHeader("x-ms-date", now.c());
        }

        /// <summary>
        /// Skipped entirely for legacy API versions. IsModernApiVersion returns true when
        /// ApiVersion.a() is 0, so that same case is what restores the default here before the
        /// header is added.
        /// </summary>
        protected internal void SetXmsVersionHeader()
        {
            if (IsModernApiVersion())
            {
                if (ApiVersion.a() == 0)
                {
                    ApiVersion.D("2014-02-14");
                }
                this.SetHeader("x-ms-version", ApiVersion.c());
            }
        }

        /// <summary>
        /// Both values go through SetHeader, so they are routed like any non-standard header name.
        /// </summary>
        protected internal void SetDataServiceVersionHeaders()
        {
            this.SetHeader("DataServiceVersion", DataServiceVersion.c());
            this.SetHeader("MaxDataServiceVersion", MaxDataServiceVersion.c());
        }

        /// <summary>
        /// Runs only when the body from Ce() gives a nonzero a(). It reads the /Error/Code and
        /// /Error/Message nodes and joins them with a colon; any exception during parsing is
        /// swallowed.
        /// </summary>
        protected internal void ParseErrorResponse(TextBuffer buffer)
        {
            TextBuffer body = new TextBuffer();
            TextBuffer error = new TextBuffer();
            body.x(Ce());
            XmlFeedReader reader;
            if (body.a() != 0)
            {
                try
                {
                    reader = new XmlFeedReader(null, this);
                    reader.j(true);
                    reader.b(body.c());
                    reader.D("/Error/Code");
                    error.D(reader.Eu());
                    error.s(':');
                    reader.D("/Error/Message");
                    error.o(reader.Eu());
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Throws 301 first if the request was interrupted. The status line from Cv() is split on
        /// spaces, and the second w() result is taken as the code; if splitting throws, the code
        /// stays as initialised. A code that ErrorCodeTable.E reports below zero throws 601 naming
        /// it, for example "The operation failed with error code[404].". Otherwise returns 0.
        /// </summary>
        protected internal virtual int ExecuteAndCheck()
        {
            int result = 0;
            if (interrupted)
            {
                throw new StorageException(301, "Interrupted.");
            }
            string statusCode = "";
            try
            {
                LineSplitter splitter = new LineSplitter();
                splitter.k(Cv(), " ");
                splitter.w();
                statusCode = splitter.w();
            }
            catch (System.Exception)
            {
            }
            if (ErrorCodeTable.E(statusCode) < 0)
            {
                TextBuffer message = new TextBuffer();
                message.D("The operation failed with error code[");
                message.o(statusCode);
                message.o("].");
                throw new StorageException(601, message.c());
            }
            return result;
        }

        /// <summary>
        /// Checks the account name first and then the key, throwing 601 with a specific message for
        /// whichever gives a() of 0. Returns 0 when both pass.
        /// </summary>
        protected internal int ValidateCredentials()
        {
            int result = 0;
            if (accountName.a() == 0)
            {
                throw new StorageException(601, "The account you provided is invalid.");
            }
            if (accountKey.a() == 0)
            {
                throw new StorageException(601, "The AccessKey you provided is invalid.");
            }
            return result;
        }

        /// <summary>
        /// The timeout becomes a "timeout" query parameter through AddCustomHeader. It is therefore
        /// part of both the URI and the canonicalized resource, and must be applied before signing.
        /// Zero or a negative value adds nothing.
        /// </summary>
        protected internal int ApplyTimeoutHeader()
        {
            if (TimeoutSeconds > 0)
            {
                TextBuffer timeout = new TextBuffer();
                timeout.r(TimeoutSeconds);
                AddCustomHeader("timeout", timeout.c());
            }
            int result = 0;
            return result;
        }

        /// <summary>
        /// Parses value with the flag through dateFormatter and writes the result to buffer using
        /// the DateFormat pattern. Always returns 0.
        /// </summary>
        protected internal int BuildQueryString(TextBuffer buffer, string value, bool flag)
        {
            buffer.r();
            dateFormatter.Parse(value, flag);
            dateFormatter.Format(buffer, dateFormat.c());
            int result = 0;
            return result;
        }

        public override void ParseFirstStage(string text)
        {
            Fc(text);
            Fy(1);
        }

        /// <summary>
        /// Returns at once when RawResponse.a() is 0. Otherwise the text is split on CRLF. Lines
        /// containing a colon add an entry to names and one to values, using the colon's position.
        /// Lines without a colon are handed to values.f after a single space and add no name. The
        /// two tables are then paired by index and sent through SetHeader.
        /// </summary>
        private int ApplyRawHeaders()
        {
            if (RawResponse.a() == 0)
            {
                return 0;
            }
            int result = 0;
            LineSplitter lines = new LineSplitter();
            TextBuffer line = new TextBuffer();
            NameTable names = new NameTable();
            NameTable values = new NameTable();
            lines.k(GetRawResponse(), "\r\n");
            lines.E(true);
            while (lines.a())
            {
                line.D(lines.o());
                int colon = line.Po(':');
                if (colon == -1)
                {
                    values.f(" ");
                    values.f(line.c());
                }
                else
                {
                    names.i(line.c(), colon);
                    line.Py(colon + 1);
                    line.w();
                    values.x(line.c());
                }
            }
            for (int index = 0; index < names.v(); index++)
            {
                this.SetHeader(names.j(index), values.j(index));
            }
            return result;
        }

        /// <summary>
        /// Yields distinct ms header names in first-seen order; a name is added only while names.r
        /// reports it below zero, so repeats are dropped.
        /// </summary>
        private int CollectMsHeaderNames(NameTable names)
        {
            names.c();
            for (int index = 0; index < this.msHeaderNames.v(); index++)
            {
                if (names.r(this.msHeaderNames.j(index)) < 0)
                {
                    names.x(this.msHeaderNames.j(index));
                }
            }
            int result = 0;
            return result;
        }

        /// <summary>
        /// Yields the same distinct, first-seen ordering for query parameter names. It drives both
        /// the URI query string and the canonicalized resource lines.
        /// </summary>
        private int CollectQueryParameterNames(NameTable names)
        {
            names.c();
            for (int index = 0; index < this.queryParameters.G(); index++)
            {
                HeaderEntry entry = (HeaderEntry)this.queryParameters.c(index);
                if (names.r(entry.GetName()) < 0)
                {
                    names.x(entry.GetName());
                }
            }
            int result = 0;
            return result;
        }

        /// <summary>
        /// Collects, in insertion order, every ms value whose name gives M equal to 0 against the
        /// requested name. values.c() runs first on each call.
        /// </summary>
        private int FindMsHeaderValues(string name, NameTable values)
        {
            int result = 0;
            values.c();
            for (int index = 0; index < this.msHeaderNames.v(); index++)
            {
                if (M(name, this.msHeaderNames.j(index)) == 0)
                {
                    values.x(msHeaderValues.j(index));
                }
            }
            return result;
        }

        /// <summary>
        /// Collects, in insertion order, every query parameter value whose name matches the
        /// requested one; this is how duplicate entries are merged.
        /// </summary>
        private int FindQueryParameterValues(string name, NameTable values)
        {
            int result = 0;
            values.c();
            for (int index = 0; index < this.queryParameters.G(); index++)
            {
                HeaderEntry entry = (HeaderEntry)this.queryParameters.c(index);
                if (M(name, entry.GetName()) == 0)
                {
                    values.x(entry.GetValue());
                }
            }
            return result;
        }

        /// <summary>
        /// The string starts with the Cq() text, then eleven standard header values, each on its
        /// own line; an empty value still adds a line. The canonicalized headers and resource
        /// follow. The order must match what the service computes, because swapping any two lines
        /// changes the signature.
        /// </summary>
        private void BuildFullStringToSign(TextBuffer buffer)
        {
            buffer.o(Cq());
            AppendLine(buffer, contentEncoding.c());
            AppendLine(buffer, contentLanguage.c());
            AppendLine(buffer, contentLength.c());
            AppendLine(buffer, this.contentMd5.c());
            AppendLine(buffer, ContentType.c());
            AppendLine(buffer, date.c());
            AppendLine(buffer, ifModifiedSince.c());
            AppendLine(buffer, this.IfMatch.c());
            AppendLine(buffer, this.ifNoneMatch.c());
            AppendLine(buffer, ifUnmodifiedSince.c());
            AppendLine(buffer, range.c());
            this.AppendCanonicalizedHeaders(buffer);
            this.AppendCanonicalizedResource(buffer);
        }

        /// <summary>
        /// Older layout: only the Content-MD5, Content-Type and Date lines come before the
        /// canonicalized headers. The resource that follows carries only the comp parameter.
        /// </summary>
        private void BuildLegacyStringToSign(TextBuffer buffer)
        {
            buffer.o(Cq());
            AppendLine(buffer, this.contentMd5.c());
            AppendLine(buffer, ContentType.c());
            AppendLine(buffer, date.c());
            this.AppendCanonicalizedHeaders(buffer);
            AppendLegacyCanonicalizedResource(buffer);
        }

        /// <summary>
        /// Lite layout: the MD5 and type lines, the first x-ms-date value from the ms tables, then
        /// the comp-only resource. It has no canonicalized header block.
        /// </summary>
        private void BuildLiteStringToSign(TextBuffer buffer)
        {
            buffer.o(Cq());
            AppendLine(buffer, this.contentMd5.c());
            AppendLine(buffer, ContentType.c());
            NameTable dates = new NameTable();
            FindMsHeaderValues("x-ms-date", dates);
            // j(0) takes the first x-ms-date value; if several were added, only that one is
            // signed.
            AppendLine(buffer, dates.j(0));
            AppendLegacyCanonicalizedResource(buffer);
        }

        /// <summary>
        /// Oldest lite layout: the x-ms-date value itself starts the string, with no Cq() text and
        /// no leading newline, followed by the comp-only resource.
        /// </summary>
        private void BuildLegacyLiteStringToSign(TextBuffer buffer)
        {
            NameTable dates = new NameTable();
            FindMsHeaderValues("x-ms-date", dates);
            buffer.o(dates.j(0));
            AppendLegacyCanonicalizedResource(buffer);
        }

        /// <summary>
        /// Each distinct ms name, in sorted order, adds a newline, the name after item.T(), then
        /// ':' and its values joined by commas. Each value loses its leading spaces, and CRLF, CR
        /// and LF each become a single space. CRLF is replaced first so that it yields one space
        /// rather than two. Values " 1" and "a\r\nb" under one name give ":1,a b".
        /// </summary>
        private void AppendCanonicalizedHeaders(TextBuffer buffer)
        {
            NameTable names = new NameTable();
            NameTable values = new NameTable();
            TextBuffer item = new TextBuffer();
            TextBuffer separator = new TextBuffer();
            CollectMsHeaderNames(names);
            SortNames(names);
            for (int nameIndex = 0; nameIndex < names.v(); nameIndex++)
            {
                buffer.o("\n");
                item.D(names.j(nameIndex));
                item.T();
                buffer.o(item.c());
                FindMsHeaderValues(names.j(nameIndex), values);
                separator.D(":");
                for (int valueIndex = 0; valueIndex < values.v(); valueIndex++)
                {
                    item.D(values.j(valueIndex));
                    TrimLeadingSpaces(item);
                    ReplaceAll(item, "\r\n", " ");
                    ReplaceAll(item, "\r", " ");
                    ReplaceAll(item, "\n", " ");
                    buffer.o(separator.c());
                    buffer.o(item.c());
                    separator.D(",");
                }
            }
        }

        /// <summary>
        /// Appends a newline, '/', the account name and the encoded resource path. It then adds one
        /// line per distinct query name in sorted order, as name:value1,value2. Unlike
        /// BuildRequestUri, values are appended without Pn and joined with plain commas instead of
        /// "%2c".
        /// </summary>
        private void AppendCanonicalizedResource(TextBuffer buffer)
        {
            NameTable names = new NameTable();
            NameTable values = new NameTable();
            TextBuffer separator = new TextBuffer();
            TextBuffer item = new TextBuffer();
            buffer.o("\n");
            buffer.o("/");
            buffer.o(accountName.c());
            TextBuffer path = new TextBuffer();
            AppendResourcePath(path);
            buffer.o(path.c());
            this.CollectQueryParameterNames(names);
            SortNames(names);
            for (int nameIndex = 0; nameIndex < names.v(); nameIndex++)
            {
                buffer.o("\n");
                item.D(names.j(nameIndex));
                item.T();
                buffer.o(item.c());
                separator.D(":");
                FindQueryParameterValues(names.j(nameIndex), values);
                for (int valueIndex = 0; valueIndex < values.v(); valueIndex++)
                {
                    buffer.o(separator.c());
                    item.D(values.j(valueIndex));
                    buffer.o(item.c());
                    separator.D(",");
                }
            }
        }

        /// <summary>
        /// Only the first value of the comp parameter is kept, as "?comp=value"; every other query
        /// parameter is left out of this layout.
        /// </summary>
        private void AppendLegacyCanonicalizedResource(TextBuffer buffer)
        {
            buffer.o("\n");
            buffer.o("/");
            buffer.o(accountName.c());
            TextBuffer path = new TextBuffer();
            AppendResourcePath(path);
            buffer.o(path.c());
            NameTable values = new NameTable();
            FindQueryParameterValues("comp", values);
            if (values.v() > 0)
            {
                buffer.o("?comp=");
                buffer.o(values.j(0));
            }
        }

        /// <summary>
        /// The newline goes before the value, so each call starts a new line even when the value is
        /// empty.
        /// </summary>
        private void AppendLine(TextBuffer buffer, string value)
        {
            buffer.o("\n");
            buffer.o(value);
        }

        /// <summary>
        /// Scans left to right and tries to match oldValue character by character at each position.
        /// On a full match it appends newValue and jumps past the match; otherwise it copies one
        /// character. Replacing "\r\n" in "a\r\nb" copies 'a', matches at position 1, jumps to 3
        /// and copies 'b', giving "a b".
        /// </summary>
        private void ReplaceAll(TextBuffer text, string oldValue, string newValue)
        {
            TextBuffer result = new TextBuffer();
            TextBuffer pattern = new TextBuffer();
            pattern.D(oldValue);
            for (int position = 0; position < text.a(); position++)
            {
                int matched = 0;
                while (matched < pattern.a() && text.PF(position + matched) == pattern.PF(matched))
                {
                    matched++;
                }
                if (matched == pattern.a())
                {
                    result.o(newValue);
                    // The jump is the pattern length minus one because the loop's own increment
                    // supplies the last step.
                    position += pattern.a() - 1;
                }
                else
                {
                    result.s(text.PF(position));
                }
            }
            text.D(result.c());
        }

        /// <summary>
        /// Insertion sort driven by M: each name moves left while M ranks the name before it above
        /// zero. Names for which M returns 0 keep their original relative order, since only a
        /// result above zero causes a shift. Always returns 0.
        /// </summary>
        private int SortNames(NameTable names)
        {
            TextBuffer current = new TextBuffer();
            for (int index = 1; index < names.v(); index++)
            {
                current.D(names.j(index));
                int position = index - 1;
                // Each step moves the earlier name one slot right, leaving the gap where current
                // is finally written.
                while (M(names.j(position), current.c()) > 0 && position >= 0)
                {
                    names.h(position + 1, names.j(position));
                    position--;
                }
                names.h(position + 1, current.c());
            }
            int result = 0;
            return result;
        }

        /// <summary>
        /// Removes only ' ' characters at the start; tabs and other whitespace are kept. Always
        /// returns 0.
        /// </summary>
        private int TrimLeadingSpaces(TextBuffer text)
        {
            TextBuffer trimmed = new TextBuffer();
            int index = 0;
            while (text.PF(index) == ' ')
            {
                index++;
            }
            for (; index < text.a(); index++)
            {
                trimmed.s(text.PF(index));
            }
            text.D(trimmed.c());
            int result = 0;
            return result;
        }

        /// <summary>
        /// Returns true when ApiVersion.a() is 0. Otherwise year, month and day come from the
        /// slices i(0,4), i(5,7) and i(8,10), each read with h() only when a() reaches 4, 7 or 10,
        /// and are combined as year*365 + month*12 + day. Any year of 2010 or later passes on its
        /// own (2010*365 = 733650, at least 733412). A year of 2009 gives 733285 and needs month*12
        /// + day of at least 127.
        /// </summary>
        private bool IsModernApiVersion()
        {
            if (ApiVersion.a() == 0)
            {
                return true;
            }
            int year = 0;
            int month = 0;
            int day = 0;
            TextBuffer part = new TextBuffer();
            if (ApiVersion.a() >= 4)
            {
                part.D(ApiVersion.c());
                part.i(0, 4);
                year = part.h();
            }
            if (ApiVersion.a() >= 7)
            {
                part.D(ApiVersion.c());
                part.i(5, 7);
                month = part.h();
            }
            if (ApiVersion.a() >= 10)
            {
                part.D(ApiVersion.c());
                part.i(8, 10);
                day = part.h();
            }
            int value = year * 365 + month * 12 + day;
            int threshold = 733412;
            return value >= threshold;
        }

        /// <summary>
        /// BuildRequestUri and both canonicalized resource builders share this path, so the URI and
        /// the signed resource always use the same encoding.
        /// </summary>
        protected internal int AppendResourcePath(TextBuffer buffer)
        {
            int result = this.AppendEncodedPath(buffer, ResourcePath.c());
            return result;
        }

        /// <summary>
        /// The keepAsIs table is passed with the path to buffer.a and read nowhere else in this
        /// class; editing it changes the URI and the signature together.
        /// </summary>
        protected internal int AppendEncodedPath(TextBuffer buffer, string path)
        {
            bool[] keepAsIs = new bool[]{false, false, false, false, false, false, false, true, true, true, false, false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, false, false, false, true, false, false, false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, false, false, false, false, true, false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, false, false, false, true, false};
            buffer.a(path, keepAsIs);
            int result = 0;
            return result;
        }

        /// <summary>
        /// Dispatches named properties. Where tag.o() is true, the branch returns the current
        /// value; otherwise it stores a value taken from the tag and returns an empty string.
        /// TransferredData, TransferredHeaders, SentHeaders, FullRequest, FullResponse and
        /// LastModified store nothing in that case. Unknown names go to the base class.
        /// </summary>
        protected internal override string ResolveTag(QueryContext tag)
        {
            string result;
            if (tag.l("TransferredData"))
            {
                if (tag.o())
                {
                    result = EdmValueConverter.Dl(Ce());
                }
                else
                {
                    result = "";
                }
            }
            else if (tag.l("TransferredHeaders"))
            {
                if (tag.o())
                {
                    result = CG();
                }
                else
                {
                    result = "";
                }
            }
            else if (tag.l("SentHeaders"))
            {
                // SentHeaders and FullRequest require Cx() to be true and throw 601 otherwise. The
                // check comes before tag.o(), so the throw happens on reads and writes alike.
                if (!Cx())
                {
                    throw new StorageException(601, "You must set TransferredRequest to On first.");
                }
                if (tag.o())
                {
                    result = EdmValueConverter.Dl(acw);
                }
                else
                {
                    result = "";
                }
            }
            else if (tag.l("FullRequest"))
            {
                if (!Cx())
                {
                    throw new StorageException(601, "You must set TransferredRequest to On first.");
                }
                if (tag.o())
                {
                    result = EdmValueConverter.Dq(acw) + EdmValueConverter.Dq(acx.l());
                }
                else
                {
                    result = "";
                }
            }
            else if (tag.l("FullResponse"))
            {
                if (tag.o())
                {
                    // FullResponse joins the Cv() line, CRLF, the CG() text, CRLF, and the Ce()
                    // body passed through EdmValueConverter.Dq.
                    string[] parts = new string[5];
                    parts[0] = Cv();
                    parts[1] = "\r\n";
                    parts[2] = CG();
                    parts[3] = "\r\n";
                    parts[4] = EdmValueConverter.Dq(Ce());
                    result = string.Concat(parts);
                }
                else
                {
                    result = "";
                }
            }
            else if (tag.l("URL"))
            {
                if (tag.o())
                {
                    // A null from BaseUri.c() is returned as an empty string.
                    result = BaseUri.c() ?? "";
                }
                else
                {
                    BaseUri.D(tag.U());
                    result = "";
                }
            }
            else if (tag.l("DebugTrace"))
            {
                if (tag.o())
                {
                    result = DebugTrace ? "True" : "False";
                }
                else
                {
                    DebugTrace = tag.M();
                    result = "";
                }
            }
            else if (tag.l("ETag"))
            {
                if (tag.o())
                {
                    result = ETag.c();
                }
                else
                {
                    ETag.D(tag.U());
                    result = "";
                }
            }
            else if (tag.l("LastModified"))
            {
                if (tag.o())
                {
                    result = LastModified.c();
                }
                else
                {
                    result = "";
                }
            }
            else if (tag.l("AzureTimeout"))
            {
                if (tag.o())
                {
                    result = TimeoutSeconds.ToString();
                }
                else
                {
                    // Stored as given; ApplyTimeoutHeader ignores values of zero or below.
                    TimeoutSeconds = tag.j();
                    result = "";
                }
            }
            else if (tag.l("DateFormat"))
            {
                if (tag.o())
                {
                    result = dateFormat.c();
                }
                else
                {
                    dateFormat.D(tag.U());
                    result = "";
                }
            }
            else if (tag.l("APIVersion"))
            {
                if (tag.o())
                {
                    result = ApiVersion.c();
                }
                else
                {
                    // Changing APIVersion also changes which string-to-sign layout
                    // IsModernApiVersion selects and whether x-ms-version is sent.
                    ApiVersion.D(tag.x());
                    result = "";
                }
            }
            else if (tag.l("DataServiceVersion"))
            {
                if (tag.o())
                {
                    result = DataServiceVersion.c();
                }
                else
                {
                    DataServiceVersion.D(tag.x());
                    result = "";
                }
            }
            else if (tag.l("MaxDataServiceVersion"))
            {
                if (tag.o())
                {
                    result = MaxDataServiceVersion.c();
                }
                else
                {
                    MaxDataServiceVersion.D(tag.x());
                    result = "";
                }
            }
            else
            {
                result = base.ResolveTag(tag);
            }
            return result;
        }
    }
}
