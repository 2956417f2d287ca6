/*
 * Registration, error text and request signing for the object storage provider. S3Signer builds
 * hosts and URLs and percent-encodes bucket and key. It also signs requests with AWS Signature
 * Version 4, or produces presigned query URLs, and resolves bucket regions, at times by running a
 * location request through BucketLocationRequestHandler. Commands call ResolveRegion or
 * PrepareRequestWithAuth before sending, so the url, Region, authtoken and x-amz-date entries are
 * present; CopyObjectCommand and DeleteObjectCommand follow that order. OperationRegistry ties
 * operation names to implementing types, and ErrorFactory3 builds DetailedExceptions backed by its
 * own message table.
 */
namespace DataProvider
{
    /// <summary>
    /// Checks a connection by listing buckets against a URL and region derived from the settings,
    /// then logs how many were found.
    /// </summary>
    internal class TestConnectionCommand : ActionOperationBase
    {
        public override void PrepareRequest() { }

        public override void SendRequest()
        {
            string region = settings.Lf("Region");
            string customURL = settings.Lf("CustomURL");
            int provider = StringUtil.tk(settings.Lf("ServiceProvider"), 0);

            // Only the combination of a custom URL and provider 255 uses the custom URL. Every
            // other case builds the host from the region endpoint, even when a custom URL is
            // given.
            if (!StringUtil.vO(customURL) && provider == 255)
            {
                settings.XP("url", customURL);
            }
            else
            {
                settings.XP("url", StringUtil.ro("https://s3.{0}", SigV4Signer.GetRegionEndpoint(settings.Lf("Region"))));
            }

            // region still holds the value read before the url was set, so GetRegionDomain always
            // works from the original Region entry.
            settings.XP("Region", SigV4Signer.GetRegionDomain(region));

            // The listing runs through the context with the modified settings; its result array is
            // only counted.
            AttributeCollection2[] list = context.Xe((IIdentified)new ListBucketsOperation(), settings);

            if (connection != null && connection.GetEventLog() != null)
            {
                connection.GetEventLog().a(3, LogEntry.HttpLog, "Buckets found during test connection: " + list.Length + ".", new object[0]);
            }
        }
    }

    /// <summary>
    /// Static tables read by the provider. FormatOptions and OperationTypes are filled once in the
    /// static constructor, and ConverterTypes stays null.
    /// </summary>
    internal class OperationRegistry
    {
        public static ConnectionProperties<string, System.Type> OperationTypes = new ConnectionProperties<string, System.Type>();
        public static ConnectionProperties<string, System.Type> ConverterTypes = null;
        public static OptionBag FormatOptions = new OptionBag();

        static OperationRegistry()
        {
            FormatOptions.SetValue(ConnectionOption.Iso8601FormatString, new string[] { "yyyy-MM-dd'T'HH:mm:ss.fffzzz" });
            FormatOptions.SetValue(ConnectionOption.ReadOnlyTables, new string[] { "ReadOnly" });
            FormatOptions.SetValue(ConnectionOption.DefaultKeyColumn, ColumnNames.cjd);
            FormatOptions.SetValue(ConnectionOption.QueryTranslationMode, QueryTranslator.NoFormulaMode);
            FormatOptions.SetValue(ConnectionOption.SubresourceHandler, typeof(S3SubresourceHandler));
            FormatOptions.SetValue(ConnectionOption.EnableStreaming, true);
            // Each operation name key maps to the type that handles it; TESTCONNECTION maps to
            // TestConnectionCommand in this file.
            OperationTypes.I("MELMETRO.AMAZONS3ADOOPS.EXECUTEOPERATION", typeof(S3OperationDispatcher));
            OperationTypes.I("MELMETRO.AMAZONS3ADOOPS.SELECT", typeof(S3ObjectQueryCommand));
            OperationTypes.I("MELMETRO.AMAZONS3ADOOPS.INSERT", typeof(S3ObjectCopyOperation));
            OperationTypes.I("MELMETRO.AMAZONS3ADOOPS.DELETE", typeof(S3BucketListOperation));
            OperationTypes.I("MELMETRO.AMAZONS3ADOOPS.TESTCONNECTION", typeof(TestConnectionCommand));
        }

        /// <summary>
        /// Wraps the base statement builder in RefreshingCredentialConnection with a
        /// CredentialAuthenticator, so every builder from here goes through that authenticator.
        /// </summary>
        internal static IStatementBuilder Create(IDatabase database, TypeTag typeTag)
        {
            IStatementBuilder baseBuilder = ConnectionHelpers.CreateWrapper(database, typeTag, null);
            IStatementBuilder result = new RefreshingCredentialConnection(database, baseBuilder, new CredentialAuthenticator());
            return result;
        }
    }

    /// <summary>
    /// Single shared instance used as the message source when creating DetailedExceptions.
    /// </summary>
    internal class ErrorFactory3 : SettingsBase
    {
        private ConnectionProperties<string, string> messages;

        /// <summary>
        /// Both message templates map to empty strings, and Localize passes those entries through
        /// StringUtil.vO before using them.
        /// </summary>
        private ErrorFactory3()
        {
            messages = new ConnectionProperties<string, string>();
            messages.I("Column {0} is required", "");
            messages.I("Operator {0} not supported", "");
        }

        private static ErrorFactory3 instance = new ErrorFactory3();

        /// <summary>
        /// Delegates to Messages.CreateException with the shared instance, the code, the message
        /// and its format arguments.
        /// </summary>
        public static DetailedException Create(string code, string message, params object[] args)
        {
            DetailedException exception = Messages.CreateException(instance, code, message, args);
            return exception;
        }

        /// <summary>
        /// Returns the message unchanged unless the language equals Messages.SupportedLanguage and
        /// the looked-up entry passes the StringUtil.vO check.
        /// </summary>
        public string Localize(string language, string message)
        {
            string result = message;
            if (language.Equals(Messages.SupportedLanguage))
            {
                string localized = messages.j(message);
                if (!StringUtil.vO(localized))
                {
                    result = localized;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Before IsWritten holds, records go to the base writer. After that, each record gains
    /// lower-cased copies of values stored under internal column names.
    /// </summary>
    internal class RequestHeaderMapper : SourceTableWriter
    {
        /// <summary>
        /// Always true, so processing never stops early from this writer.
        /// </summary>
        public override bool ShouldContinue()
        {
            return true;
        }

        public override void ProcessRecord(AttributeCollection2 record)
        {
            if (!IsWritten)
            {
                base.ProcessRecord(record);
                return;
            }

            ConnectionSettings5[] array = SourceTable.q();

            for (int i = 0; i < array.Length; i++)
            {
                ConnectionSettings5 column = array[i];

                string text = column.ResolveName("other:internalname");

                // Copies only when an internal name exists and differs from GetPassword(). For
                // example, internal name x-a with GetPassword() MyCol copies the x-a value to
                // mycol.
                if (!StringUtil.vO(text) && !StringUtil.tA(text, column.GetPassword()))
                {
                    record.XP(column.GetPassword().ToLower(), record.Lf(text));
                }
            }
        }
    }

    /// <summary>
    /// Builds S3 hosts and URLs and produces Signature Version 4 authorization values and presigned
    /// URLs. It also resolves bucket regions, writing url, Region, authtoken and x-amz-date into
    /// the parameter set it is given.
    /// </summary>
    internal class S3Signer
    {
        /// <summary>
        /// Signs one request and returns the authorization value. It also writes the URL it signed
        /// into the input url entry, and it adds the operation name as an empty-valued query
        /// parameter to queryParams, changing the caller's list.
        /// </summary>
        private static string SignRequest(AttributeCollection2 input, DateTimeParser date, string opType, RecordList2<NameValuePair4> queryParams, ConnectionProperties<string, string> amzHeaders)
        {
            int provider = StringUtil.tk(input.Lf("ServiceProvider"), 0);
            string region = input.Lf("Region");

            // A Region entry failing StringUtil.vO uses the default region. Otherwise, a name with
            // no system-name match is mapped through GetRegionDomain.
            if (StringUtil.vO(input.Lf("Region")))
            {
                region = SigV4Signer.DefaultRegion.j();
            }
            else if (StringUtil.vO(SigV4Signer.GetRegionSystemName(region)))
            {
                region = SigV4Signer.GetRegionDomain(region);
            }

            string bucket = input.Lf("bucket");
            string objectPath = input.Lf("object");
            string customURL = input.Lf("CustomURL");
            string accessKey = input.Lf("AccessKey");
            string secretKey = input.Lf("SecretKey");
            string payload = input.Lf("Payload");
            string sessionToken = input.Lf("SecurityToken");

            if (StringUtil.vO(payload))
            {
                payload = "";
            }

            string apiOperation;
            // A bucketslocation request drops the object path and uses location as the query
            // parameter, giving a bucket-level ?location URL.
            if (StringUtil.tA(opType, "bucketslocation"))
            {
                apiOperation = "location";
                objectPath = null;
            }
            else
            {
                apiOperation = StringUtil.tQ(input.Lf("apiTableName"), opType);
            }

            CookieJar headers = new CookieJar();
            // The date header and the payload hash header are always signed. The token and any
            // extra headers are added only when present.
            headers.U("x-amz-date", date.eJ(""));
            headers.U("x-amz-content-sha256", SigV4Signer.Sha256Hex(payload));

            if (!StringUtil.vO(sessionToken))
            {
                headers.U("x-amz-security-token", sessionToken);
            }

            if (amzHeaders != null && amzHeaders.F() > 0)
            {
                ConnectionStringEnumerator innerKeys = amzHeaders.Y();

                while (innerKeys.ie())
                {
                    string header = (string)innerKeys.ib();
                    string value = amzHeaders.j(header);

                    headers.U(header, value);
                }
            }
            bool useVirtualHosting = StringUtil.tX(input.Lf("usevirtualhosting"), true);

            if (queryParams == null)
            {
                queryParams = new RecordList2<NameValuePair4>();
            }

            queryParams.Add(new NameValuePair4(apiOperation, ""));

            // The host value is signed with this exact URL, so the request must be sent to the url
            // entry written next.
            string url = BuildUrl(region, bucket, objectPath, customURL, queryParams, provider, useVirtualHosting);

            input.XP("url", url);

            string authToken = SigV4Signer.BuildAuthorizationHeader(
                "s3",
                accessKey,
                secretKey,
                date,
                region,
                StringUtil.tQ(input.Lf("AwsMethod"), "get"),
                url,
                payload,
                headers
                );

            return authToken;
        }

        /// <summary>
        /// Builds a presigned URL. The X-Amz query parameters, including the credential scope, are
        /// added first, and the canonical request is hashed over that URL with UNSIGNED-PAYLOAD and
        /// only the host header signed. The signature is then appended as X-Amz-Signature and the
        /// URL is rebuilt.
        /// </summary>
        public static string CreatePresignedUrl(ConnectionContext connection, AttributeCollection2 input)
        {
            DateTimeParser date = GetUTCDateTime(connection);
            string amzDate = date.eJ("");

            string customURL = input.Lf("CustomURL");
            int provider = StringUtil.tk(input.Lf("ServiceProvider"), 0);
            bool useVirtualHosting = StringUtil.tX(input.Lf("usevirtualhosting"), true);

            // Keys and region are looked up in the input first and then in the connection; a
            // missing value throws an ArgumentException with the given text.
            string accessKey = GetRequiredValue("AWSAccessKey", "AWSAccessKey is missing from the given input or connection.", input, connection);
            string secretKey = GetRequiredValue("AWSSecretKey", "AWSSecretKey is missing from the given input or connection.", input, connection);
            string region = GetRequiredValue("AWSRegion", "AWSRegion is missing from the given input or connection.", input, connection);

            if (StringUtil.vO(SigV4Signer.GetRegionSystemName(region)))
            {
                region = SigV4Signer.GetRegionDomain(region);
            }

            string bucket = GetRequiredValue("bucket", "Bucket is missing from the given input.", input);
            string objectPath = GetRequiredValue("object", "Object is missing from the given input.", input);
            string opType = StringUtil.tQ(input.Lf("AwsMethod"), "get");
            string expires = GetRequiredValue("expires", "Expires is required.", input);

            string apiOperation = SigV4Signer.BuildCredentialScope("s3", date, region);
            string authPath = accessKey + "/" + apiOperation;

            RecordList2<NameValuePair4> whereCollection = new RecordList2<NameValuePair4>();

            string sessionToken = GetValue("AwsSessionToken", input, connection);

            if (!StringUtil.vO(sessionToken))
            {
                whereCollection.Add(new NameValuePair4("X-Amz-Security-Token", sessionToken));
            }

            whereCollection.Add(new NameValuePair4("X-Amz-Algorithm", "AWS4-HMAC-SHA256"));
            whereCollection.Add(new NameValuePair4("X-Amz-Date", amzDate));
            whereCollection.Add(new NameValuePair4("X-Amz-SignedHeaders", "host"));
            whereCollection.Add(new NameValuePair4("X-Amz-Expires", expires));
            whereCollection.Add(new NameValuePair4("X-Amz-Credential", authPath));

            string reqLine = BuildUrl(region, bucket, objectPath, customURL, whereCollection, provider, useVirtualHosting);
            // The signature covers the URL without X-Amz-Signature, which is why BuildUrl runs a
            // second time after the signature is added.
            string canonicalRequest = SigV4Signer.CreateCanonicalRequestHash(opType, reqLine, null, "UNSIGNED-PAYLOAD", new CookieJar());
            string stringToSign = SigV4Signer.BuildStringToSign("s3", date, region, canonicalRequest);
            string signature = SigV4Signer.ComputeSignature("s3", secretKey, date, region, stringToSign);

            whereCollection.Add(new NameValuePair4("X-Amz-Signature", signature));

            string authToken = BuildUrl(region, bucket, objectPath, customURL, whereCollection, provider, useVirtualHosting);

            return authToken;
        }

        /// <summary>
        /// Same lookup as GetValue, but throws an ArgumentException carrying errorMessage when no
        /// source yields a value.
        /// </summary>
        private static string GetRequiredValue(string prop, string errorMessage, params object[] sources)
        {
            string result = GetValue(prop, sources);

            if (!StringUtil.vO(result))
            {
                return result;
            }
            else
            {
                throw new System.ArgumentException(errorMessage);
            }
        }

        /// <summary>
        /// Checks the sources in order, using connection options for IDatabase and entries for
        /// AttributeCollection2, and returns the first value that passes StringUtil.vO. A
        /// DetailedException from an entry lookup is ignored, so the next source is tried.
        /// </summary>
        private static string GetValue(string prop, params object[] sources)
        {
            string ret = null;

            object[] array = sources;
            for (int i = 0; i < array.Length; i++)
            {
                object obj = array[i];

                if (obj is IDatabase)
                    ret = (obj as IDatabase).GetConnectionOption(prop);
                else if (obj is AttributeCollection2)
                {
                    try
                    {
                        ret = (obj as AttributeCollection2).Lf(prop);
                    }
                    catch (DetailedException)
                    {
                    }
                }
                if (!StringUtil.vO(ret))
                {
                    return ret;
                }
            }

            return ret;
        }

        internal static string BuildUrl(string region, string bucket, string objectPath, string customURL, RecordList2<NameValuePair4> queryParams, int provider, bool useVirtualHosting)
        {
            if (StringUtil.vO(objectPath))
            {
                objectPath = "";
            }
            else
            {
                objectPath = GetEncodedGetParameter(objectPath);
            }

            bucket = GetEncodedGetParameter(bucket);
            string text = BuildHost(region, customURL, provider);

            if (provider != 255)
            {
                if (useVirtualHosting)
                {
                    text = bucket + "." + text;
                }
                text = "https://" + text;
            }

            if (useVirtualHosting)
            {
                text += objectPath;
            }
            else
            {
                text += bucket + "/" + objectPath;
            }

            if (queryParams != null)
            {
                text += ConnectionHelper.BuildQueryString(queryParams);
            }

            return text;
        }

        /// <summary>
        /// Percent-encodes the UTF-8 bytes of param, leaving letters, digits and !-_.*'/~ as they
        /// are, so '/' keeps key path segments. For example, a space becomes %20 and é becomes
        /// %C3%A9.
        /// </summary>
        private static string GetEncodedGetParameter(string param)
        {
            byte[] array = null;
            array = System.Text.Encoding.UTF8.GetBytes(param);
            SqlBuilder stringBuilder = new SqlBuilder();

            if (array != null)
            {
                byte[] array2 = array;

                for (int i = 0; i < array2.Length; i++)
                {
                    byte b = array2[i];
                    char c = (char)b;

                    if ("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!-_.*'/~".IndexOf(c) >= 0)
                    {
                        stringBuilder.NM(c);
                    }
                    else
                    {
                        stringBuilder.NM("%" + System.Convert.ToString((b > 0) ? b : (b + 256), 16).ToUpper());
                    }
                }
            }

            string result = stringBuilder.ToString();
            return result;
        }

        /// <summary>
        /// Provider 255 returns the custom URL unchanged. Provider 0 gives s3. plus the region
        /// endpoint and a slash, and provider 3 gives s3. plus the region and a fixed domain. Any
        /// other value leaves only s3.
        /// </summary>
        public static string BuildHost(string region, string customURL, int provider)
        {
            SqlBuilder stringBuilder = new SqlBuilder("s3.");
            string result;

            if (provider == 255)
            {
                result = customURL;
            }
            else
            {
                if (provider == 0)
                {
                    stringBuilder.NM(SigV4Signer.GetRegionEndpoint(region)).NM("/");
                }
                else if (provider == 3)
                {
                    stringBuilder.NM(region).NM(".wasabisys.com/");
                }

                result = stringBuilder.ToString();
            }

            return result;
        }

        internal static string ComputeSignature(AttributeCollection2 input, string opType, DateTimeParser date)
        {
            string signature = TrySignRequest(input, date, opType, null, null);
            return signature;
        }

        /// <summary>
        /// Any exception from signing is replaced by a generic 500 signature error.
        /// </summary>
        internal static string TrySignRequest(AttributeCollection2 input, DateTimeParser date, string opType, RecordList2<NameValuePair4> queryParams, ConnectionProperties<string, string> amzHeaders)
        {
            string authToken;
            try
            {
                authToken = SignRequest(input, date, opType, queryParams, amzHeaders);
            }
            catch (System.Exception)
            {
                throw ErrorFactory3.Create("500", "Unable to generate signature for authentication.", new object[0]);
            }

            return authToken;
        }

        public static string ResolveRegion(RequestContext context, AttributeCollection2 input)
        {
            string region = ResolveRegionWithOptions(context, input, false);
            return region;
        }

        /// <summary>
        /// Queries the bucket location when forceLookup is set or the connection uses the default
        /// region. It falls back to the default region when there is no result or an empty
        /// constraint. In every case it then normalises the region, writes Region and re-signs a
        /// bucketslocation request so authtoken matches the final region.
        /// </summary>
        public static string ResolveRegionWithOptions(RequestContext context, AttributeCollection2 input, bool forceLookup)
        {
            DateTimeParser date = GetRequestDateTime(context);
            string authToken;
            string region = GetRegionFromConnection(context);
            bool isDefaultRegion = IsDefaultRegion(context);

            if (forceLookup || isDefaultRegion)
            {
                input.XP("requesttype", "get");
                input.XP("repeatelementxpath", "/LocationConstraint");
                // The location request must be signed before it is sent; the signing step also
                // writes the url entry used by the handler.
                authToken = ComputeSignature(input, "bucketslocation", date);
                input.XP("authtoken", authToken);
                string url = input.Lf("url");
                input.XP("x-amz-date", date.eJ(""));
                input.XP("url", url);
                AttributeCollection2[] results = context.Xe((IIdentified)new BucketLocationRequestHandler(), input);
                region = results.Length > 0 ? results[0].Lf("locationconstraint") : SigV4Signer.DefaultRegion.j();

                if (StringUtil.vO(region))
                {
                    region = SigV4Signer.DefaultRegion.j();
                }
            }

            if (StringUtil.vO(SigV4Signer.GetRegionSystemName(region)))
            {
                region = SigV4Signer.GetRegionDomain(region);
            }

            input.XP("Region", region);
            authToken = ComputeSignature(input, "bucketslocation", date);
            input.XP("authtoken", authToken);

            return region;
        }

        /// <summary>
        /// True only when the connection's Region option fails StringUtil.vO and AWSRegion matches
        /// the default region's I() value.
        /// </summary>
        public static bool IsDefaultRegion(RequestContext context)
        {
            ConnectionContext ccProperties = (ConnectionContext)context.Lk("connection");

            string region = ccProperties.GetConnectionOption("Region");
            string awsRegion = ccProperties.GetConnectionOption("AWSRegion");

            bool returnValue = StringUtil.vO(region) && StringUtil.tA(awsRegion, SigV4Signer.DefaultRegion.I());

            return returnValue;
        }

        /// <summary>
        /// Derives the region from the Region and AWSRegion connection options through
        /// StringUtil.tQ and then GetRegionDomain.
        /// </summary>
        public static string GetRegionFromConnection(RequestContext context)
        {
            ConnectionContext ccProperties = (ConnectionContext)context.Lk("connection");

            string region = ccProperties.GetConnectionOption("Region");
            string awsRegion = ccProperties.GetConnectionOption("AWSRegion");

            string returnValue = SigV4Signer.GetRegionDomain(StringUtil.tQ(region, awsRegion));

            return returnValue;
        }

        /// <summary>
        /// Shorthand for PrepareRequestWithAuth with no extra query parameters or headers.
        /// </summary>
        public static void PrepareRequest(ConnectionContext ccProperties, AttributeCollection2 ccPropertyGroup, string opType)
        {
            PrepareRequestWithAuth(ccProperties, ccPropertyGroup, opType, null, null);
        }

        private static DateTimeParser GetRequestDateTime(RequestContext context)
        {
            ConnectionContext ccProperties = (ConnectionContext)context.Lk("connection");

            DateTimeParser date = GetUTCDateTime(ccProperties);

            return date;
        }

        /// <summary>
        /// An InjectTimeAuth connection option, when present, supplies the signing time through
        /// DateTimeParser.q. Otherwise, or with no connection, DateTimeParser.j() supplies it.
        /// </summary>
        private static DateTimeParser GetUTCDateTime(ConnectionContext ccProperties)
        {
            DateTimeParser result;

            if (ccProperties == null)
            {
                result = DateTimeParser.j();
            }
            else
            {
                string textValue = ccProperties.GetConnectionOption("InjectTimeAuth");

                if (!StringUtil.vO(textValue))
                {
                    result = DateTimeParser.q(textValue);
                }
                else
                {
                    result = DateTimeParser.j();
                }
            }

            return result;
        }

        /// <summary>
        /// Normalises and stores the Region entry, then prepares the request in one of two ways. A
        /// security token outside an SSO-only login sets the token header and URL without signing.
        /// Any other case signs the request and stores authtoken. x-amz-date is stored in every
        /// case.
        /// </summary>
        public static void PrepareRequestWithAuth(ConnectionContext ccProperties, AttributeCollection2 ccPropertyGroup, string opType, RecordList2<NameValuePair4> queryParams, ConnectionProperties<string, string> amzHeaders)
        {
            DateTimeParser date = GetUTCDateTime(ccProperties);
            string customURL = ccPropertyGroup.Lf("CustomURL");
            int provider = StringUtil.tk(ccPropertyGroup.Lf("ServiceProvider"), 0);
            bool useVirtualHosting = StringUtil.tX(ccPropertyGroup.Lf("usevirtualhosting"), true);
            string objectPath = ccPropertyGroup.Lf("object");
            string bucket = ccPropertyGroup.Lf("bucket");
            string apiOperation = ccPropertyGroup.Lf("apiTableName");
            string region = ccPropertyGroup.Lf("Region");

            if (StringUtil.vO(SigV4Signer.GetRegionSystemName(region)))
            {
                region = SigV4Signer.GetRegionDomain(region);
            }

            ccPropertyGroup.XP("Region", region);

            if (!StringUtil.vO(ccPropertyGroup.Lf("SecurityToken")) && !AwsCredentialResolver.IsSsoOnlyLogin(ccProperties))
            {
                if (queryParams == null)
                {
                    queryParams = new RecordList2<NameValuePair4>();
                }

                queryParams.Add(new NameValuePair4(apiOperation, ""));

                ccPropertyGroup.XP("x-amz-security-token", ccPropertyGroup.Lf("SecurityToken"));
                ccPropertyGroup.XP("url", BuildUrl(
                    region,
                    bucket,
                    objectPath,
                    customURL,
                    queryParams,
                    provider,
                    useVirtualHosting));
            }
            else
            {
                string authToken = TrySignRequest(ccPropertyGroup, date, opType, queryParams, amzHeaders);
                ccPropertyGroup.XP("authtoken", authToken);
            }

            ccPropertyGroup.XP("x-amz-date", date.eJ(""));
        }
    }

    /// <summary>
    /// Copies an object from the bucketsource bucket to the bucketdestination bucket through
    /// S3StorageAdapter and reports status success.
    /// </summary>
    internal class CopyObjectCommand : IIdentified
    {
        public void Accept(RequestContext a)
        {
            IPool storage = null;
            AttributeCollection2 ccPropertyGroup = a.OQ();

            StringUtil.Uk(a.OR(), ccPropertyGroup, false);

            string sourceObject = PathCheckSlash(a.La("objectsource"));
            // A destination value failing the StringUtil.vO check falls back to the source object
            // name through StringUtil.tQ, keeping the same key in the destination bucket.
            string destinationObject = StringUtil.tQ(PathCheckSlash(a.La("objectdestination")), sourceObject);

            ccPropertyGroup.XP("Bucket", a.La("bucketdestination"));

            // The region is resolved only for providers other than 255, where Region feeds the
            // host name.
            if (!(StringUtil.tk(ccPropertyGroup.Lf("ServiceProvider"), 0) == 255))
            {
                string region = S3Signer.ResolveRegion(a, ccPropertyGroup);
                ccPropertyGroup.XP("Region", region);
            }

            try
            {
                ConnectionSettings4 location = new ConnectionSettings4(a, ccPropertyGroup, "s3://" + a.La("bucketsource") + "/" + sourceObject);
                storage = new S3StorageAdapter(location, new ConnectionHandler2(location), true);

                storage.Copy(new RemoteItem(EntryKind.File, sourceObject), new RemoteItem(EntryKind.File, destinationObject));

                a.hS("status", "success");
                a.Oh();
            }
            finally
            {
                if (storage != null)
                {
                    storage.ClearValue();
                }
            }
        }

        public string GetIdentifier()
        {
            string ret = "";

            return ret;
        }

        /// <summary>
        /// Strips one leading slash, so /a/b gives a/b and //x gives /x. Values that fail
        /// StringUtil.vO or do not start with '/' pass through unchanged.
        /// </summary>
        private string PathCheckSlash(string value)
        {
            string returnValue;

            if (StringUtil.vO(value) || value[0] != '/')
            {
                returnValue = value;
            }
            else
            {
                returnValue = value.Substring(1);
            }

            return returnValue;
        }
    }

    /// <summary>
    /// Resolves the object's region and builds a storage source for it. It reports Status Success
    /// only when storage.Exists returns true for the object.
    /// </summary>
    internal class DeleteObjectCommand : IIdentified
    {
        private AttributeCollection2 input;
        /// <summary>
        /// Result of the Exists check for the last Accept call on this instance.
        /// </summary>
        private bool succeeded;

        public void Accept(RequestContext a)
        {
            input = a.OQ();

            StringUtil.Uk(a.OR(), input, false);

            string bucket = input.Lf("Bucket");
            string objectPath = input.Lf("Object");

            string region = S3Signer.ResolveRegion(a, input);
            input.XP("Region", region);

            string objectLocation = "s3://" + bucket + "/" + objectPath;
            ConnectionSettings4 location = new ConnectionSettings4(a, input, objectLocation);
            IPool storage = StorageFactory.GetInstance().CreateSource(location);
            succeeded = storage.Exists(new RemoteItem(EntryKind.File, location.A()));

            a.OV();

            // When the check fails, no Status is written, which MoveObjectCommand reads as a
            // failed delete.
            if (succeeded)
            {
                a.hS("Status", "Success");
            }

            a.Oh();
        }

        public string GetIdentifier()
        {
            string ret = null;
            return ret;
        }
    }
}
