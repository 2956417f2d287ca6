/*
 * Command handlers for object storage: downloading objects to local files or an in-memory buffer,
 * producing presigned URLs, moving objects, writing object ACLs, and running the bucket-location
 * request that region lookup issues. Each Accept reads its parameters from the RequestContext and
 * resolves region and host through S3Signer. It then passes result pairs such as status to the
 * context through hS. DownloadObjectsCommand keeps its settings in fields that Accept fills before
 * DownloadObject and GetLocalPath read them, so Accept must run first on each instance.
 */
namespace DataProvider
{
    /// <summary>
    /// Downloads one object, or every listed file when the object path is empty or holds a '*'
    /// pattern. The data goes either to files under a local folder or into a buffer whose content
    /// is returned or pushed to a context stream.
    /// </summary>
    internal class DownloadObjectsCommand : IIdentified
    {
        private RequestContext context;
        /// <summary>
        /// These three flags are set from connection options and the local folder path in Accept.
        /// When encodeFileName holds, createFolders is never consulted in DownloadObject.
        /// </summary>
        private bool encodeFileName;
        private bool createFolders;
        private bool noLocalFolder;
        private string sourceBucket;
        /// <summary>
        /// Last local file written. It stays null when no local folder is given, and it is still
        /// passed to the context as LocalFile.
        /// </summary>
        private string localFile;
        private string localFolderPath;

        public void Accept(RequestContext a)
        {
            context = a;

            AttributeCollection2 input = a.OQ();

            StringUtil.Uk(a.OR(), input, false);

            ConnectionContext ccProperties = (ConnectionContext)a.Lk("connection");

            string customURL = input.Lf("CustomURL");
            string objectPath = StringUtil.tQ(input.Lf("object"), "");
            localFolderPath = input.Lf("localfolderpath");
            sourceBucket = input.Lf("Bucket");

            encodeFileName = StringUtil.tX(ccProperties.GetConnectionOption("EncodeFilename"), true);
            createFolders = StringUtil.tX(ccProperties.GetConnectionOption("CreateFoldersOnDownload"), false);
            noLocalFolder = StringUtil.vO(localFolderPath);

            // The wildcard test is a plain '*' containment check. With a wildcard or an empty
            // object path the bucket is listed instead of one key being fetched.
            bool isEmptyobjectPath = StringUtil.vO(objectPath);
            bool hasWildcard = objectPath.Contains("*");
            int provider = StringUtil.tk(input.Lf("ServiceProvider"), 0);

            // Both date bounds are turned into IncludeFiles filter terms before the listing source
            // is created from the input.
            AddDateFilter("ModifiedDate>=", "updatedstartdate", input);
            AddDateFilter("ModifiedDate<=", "updatedenddate", input);

            if (!noLocalFolder)
            {
                ccProperties.g(ScriptingOptions.DiskIo, "DownloadObjects");
            }

            long byteRangeStart = StringUtil.tH(input.Lf("byterangestart"), 0L);
            long byteRangeEnd = StringUtil.tH(input.Lf("byterangeend"), 0L);

            // A Range entry is added only for an end offset above zero and above the start. For
            // example, start 0 and end 99 give "0-99", while end 0 adds nothing.
            if (byteRangeEnd > 0 && byteRangeEnd > byteRangeStart)
            {
                input.XP("Range", byteRangeStart + "-" + byteRangeEnd);
            }

            string baseURL;

            // Provider value 255 uses BuildHost, which returns the custom URL as is, with no
            // region lookup and no scheme added. Any other provider first resolves the region,
            // which can issue a bucket-location request, and then gets an https prefix.
            if (provider == 255)
            {
                baseURL = S3Signer.BuildHost("", customURL, provider);
            }
            else
            {
                string region = S3Signer.ResolveRegion(context, input);
                input.XP("Region", region);
                baseURL = "https://" + S3Signer.BuildHost(region, customURL, provider);
            }

            input.XP("url", baseURL);
            // The listing is asked to include subfolders at every depth, passed as -1.
            input.XP("IncludeSubdirectories", "true");
            input.XP("DirectoryRetrievalDepth", "-1");

            IPool storage = null;

            try
            {
                // With a wildcard the location stops at the bucket root, so the pattern text is
                // not treated as a key prefix.
                ConnectionSettings4 s3Location = new ConnectionSettings4(context, input, "s3://" + sourceBucket + "/" + (hasWildcard ? "" : objectPath));
                storage = StorageFactory.GetInstance().CreateSource(s3Location);

                if (hasWildcard || isEmptyobjectPath)
                {
                    using (ItemEnumerator<RemoteItem> items = storage.List(new RemoteItem(EntryKind.File, s3Location.A())).I())
                    {
                        while (items.MoveNext())
                        {
                            RemoteItem item = items.Current;

                            // Only file entries are fetched. With an empty object path every
                            // listed file is taken; otherwise each full path is tested against the
                            // pattern through StringUtil.rJ.
                            if (item.IsFile() && (isEmptyobjectPath || StringUtil.rJ(objectPath, item.GetFullPath())))
                            {
                                DownloadObject(item, s3Location);
                            }
                        }
                    }
                }
                else
                {
                    DownloadObject(new RemoteItem(EntryKind.File, s3Location.A()), s3Location);
                }
            }
            finally
            {
                // The listing source is released even when a download throws. Each DownloadObject
                // call opens and releases its own source.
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
        /// Fetches one item into a fresh sink and hands Bucket, Object, LocalFile, Content and
        /// status to the context. Any failure in the body is rethrown wrapped in ParseException,
        /// and the cleanup in finally always runs.
        /// </summary>
        private void DownloadObject(RemoteItem item, ConnectionSettings4 s3Location)
        {
            IPool storage = null;
            IStreamSink outputSink = null;
            BodyStream buffer = null;

            try
            {
                try
                {
                    string objectName = item.GetFullPath();
                    // baseName, built from the item path and separators, drives the local path.
                    // objectName only feeds the reported values and the message, so encoding it
                    // below does not change the local file name.
                    string baseName = StringUtil.ty(objectName, item.GetSeparator(), PathSeparators.B());
                    DataStream fileStream = (DataStream)context.Lk("stream:FileStream");

                    if (encodeFileName)
                    {
                        objectName = StringUtil.vH(objectName);
                    }
                    else if (createFolders)
                    {
                        // The local path is cut into parts and all but the last are rejoined, so
                        // out/a/b.txt gives out/a. A DetailedException from StringUtil.A is
                        // ignored. GetLocalPath here also runs the outside-folder check before any
                        // folder work.
                        string[] directoryLevels = StringUtil.UX(GetLocalPath(baseName), PathSeparators.B());
                        string localDirectory = StringUtil.H(PathSeparators.B(), directoryLevels, 0, directoryLevels.Length - 1);

                        try
                        {
                            StringUtil.A(localDirectory);
                        }
                        catch (DetailedException)
                        {
                        }
                    }

                    // A local folder gives a file sink and turns returnContent off for this object
                    // and for any later object on the same instance. Without a local folder the
                    // bytes go to an in-memory BodyStream.
                    if (!noLocalFolder)
                    {
                        localFile = GetLocalPath(baseName);
                        returnContent = false;
                        outputSink = StreamFactory.OpenFile(localFile, true);
                    }
                    else
                    {
                        buffer = new BodyStream();
                        outputSink = new FileSink2(buffer);
                    }

                    // The sink is attached to the location before CreateSource uses it. Flush
                    // follows Download so all bytes reach the file or buffer before the buffer is
                    // read.
                    s3Location.T(outputSink);
                    storage = StorageFactory.GetInstance().CreateSource(s3Location);
                    storage.Download(item);

                    outputSink.Flush();

                    // When the context holds a FileStream, the buffered bytes go there, and
                    // Content below is left empty.
                    if (fileStream != null && buffer != null)
                    {
                        fileStream.LR(buffer.r());
                    }

                    context.hS("Bucket", sourceBucket);
                    context.hS("Object", objectName);
                    context.hS("LocalFile", localFile);
                    // Content is filled only while returnContent is still true and there is no
                    // FileStream; that case always has a buffer.
                    context.hS("Content", returnContent && fileStream == null ? StringUtil.IB(buffer.r()) : "");
                    context.hS("status", "success");
                    context.hZ("Object '" + objectName + "' was retrieved to the file " + localFile, null);
                }
                catch (System.Exception ex)
                {
                    throw new ParseException(ex);
                }
            }
            finally
            {
                // Errors from releasing the sink or buffer are swallowed so the storage source is
                // still released.
                try
                {
                    if (outputSink != null)
                    {
                        outputSink.ClearValue();
                    }

                    if (buffer != null)
                    {
                        buffer.Oe();
                    }
                }
                catch (System.Exception)
                {
                }

                if (storage != null)
                {
                    storage.ClearValue();
                }
            }
        }

        /// <summary>
        /// Joins the folder and object name. When a folder is given, both are made absolute and the
        /// result must lie under the folder, compared ignoring case. For example, folder out with
        /// name ../x.txt resolves beside out and throws. The trailing separator on the prefix keeps
        /// out2/x from passing for folder out.
        /// </summary>
        private string GetLocalPath(string baseName)
        {
            string path = localFolderPath + PathSeparators.B() + baseName;

            if (!StringUtil.vO(localFolderPath))
            {
                string root = System.IO.Path.GetFullPath(localFolderPath);
                string sep = System.IO.Path.DirectorySeparatorChar.ToString();
                string prefix = root.EndsWith(sep) ? root : root + sep;
                string full = System.IO.Path.GetFullPath(path);

                if (!full.StartsWith(prefix, System.StringComparison.OrdinalIgnoreCase))
                {
                    throw new DetailedException("DownloadObjects", "The object '" + baseName + "' resolves to a location outside of the local folder.");
                }
            }

            return path;
        }

        /// <summary>
        /// Appends the filter and quoted value to IncludeFiles, separated by commas. With value X
        /// and no earlier entry this gives ModifiedDate&gt;='X'; a second call with Y gives
        /// ModifiedDate&gt;='X',ModifiedDate&lt;='Y'. Nothing is added when the value fails
        /// StringUtil.vO.
        /// </summary>
        private void AddDateFilter(string filter, string key, AttributeCollection2 input)
        {
            string value = input.Lf(key);

            if (!StringUtil.vO(value))
            {
                string includeFiles = input.Lf("IncludeFiles");
                input.XP("IncludeFiles", (StringUtil.vO(includeFiles) ? "" : includeFiles + ",") + filter + "'" + value + "'");
            }
        }

        /// <summary>
        /// Starts true and is set false only in DownloadObject, once a local file target is chosen.
        /// </summary>
        private bool returnContent = true;
    }

    /// <summary>
    /// Builds a presigned URL from the connection and request parameters and hands it to the
    /// context under URL.
    /// </summary>
    internal class GetUrlCommand : IIdentified
    {
        public void Accept(RequestContext context)
        {
            ConnectionContext ccProperties = (ConnectionContext)context.Lk("connection");

            string url = S3Signer.CreatePresignedUrl(ccProperties, context.OR());

            context.hS("URL", url);
            context.Oh();
        }

        public string GetIdentifier()
        {
            string ret = "";
            return ret;
        }
    }

    /// <summary>
    /// Runs CopyObjectCommand first. Only when its first result has Status Success does it point
    /// Bucket and Object at the source and run DeleteObjectCommand on the same parameter set.
    /// </summary>
    internal class MoveObjectCommand : IIdentified
    {
        /// <summary>
        /// Parameter set shared by both sub-commands. The source keys are written into it between
        /// the copy and the delete.
        /// </summary>
        internal AttributeCollection2 Context;

        public void Accept(RequestContext context)
        {
            Context = context.OQ();

            StringUtil.Uk(context.OR(), Context, false);

            AttributeCollection2[] copyResults = context.Xe((IIdentified)new CopyObjectCommand(), Context);

            if (copyResults != null && copyResults.Length > 0 && StringUtil.tA(copyResults[0].Lf("Status"), "Success"))
            {
                Context.XP("Bucket", Context.Lf("BucketSource"));
                Context.XP("Object", Context.Lf("ObjectSource"));

                try
                {
                    AttributeCollection2[] deleteResults = context.Xe((IIdentified)new DeleteObjectCommand(), Context);

                    if (copyResults != null && copyResults.Length > 0 && StringUtil.tA(deleteResults[0].Lf("Status"), "Success"))
                    {
                        context.hS("Status", "Success");
                    }

                    // Oh sits inside the try, so an exception from it is also reported as a failed
                    // delete.
                    context.Oh();
                }
                catch (System.Exception)
                {
                    throw new DetailedException("MoveObject", "The object could not be deleted from the source bucket!");
                }
            }
            else
            {
                throw new DetailedException("MoveObject", "The object could not be copied from the source bucket to the specified destination!");
            }
        }

        public string GetIdentifier()
        {
            string ret = null;
            return ret;
        }
    }

    /// <summary>
    /// Writes an object's ACL with a PUT to the acl subresource, using a policy document body,
    /// grant headers, or both.
    /// </summary>
    internal class PutAclCommand : S3OperationBase, IIdentified, IEventSink
    {
        private ParameterCollection parameters;

        public string GetIdentifier()
        {
            string ret = null;
            return ret;
        }

        public void Accept(RequestContext context)
        {
            Initialize(context);

            // parameters must be loaded before MapRequiredOps and GetAclHeaders, which both read
            // it.
            parameters = ConnectionHelper.GetTableDescriptor(context, settings.Lf("operationName"));

            MapRequiredOps();

            string accessControlPolicy = settings.Lf("AccessControlPolicy");

            ConnectionProperties<string, string> aclHeaders = GetAclHeaders();

            opSettings.TZ(GetAclUrl(context));
            opSettings.qI("application/xml");
            opSettings.U("put");

            // Content-Type is added after the grant headers so it is part of the table passed to
            // the signer.
            aclHeaders.I("Content-Type", "application/xml");

            settings.XP("AwsMethod", "put");
            // The signer takes the object path from the object key, so the key is copied there
            // before signing.
            settings.XP("object", settings.Lf("key"));

            if (!StringUtil.vO(accessControlPolicy))
            {
                opSettings.m(accessControlPolicy);
                settings.XP("Payload", accessControlPolicy);
            }

            RecordList2<NameValuePair4> whereCollection = new RecordList2<NameValuePair4>();
            string versionId = settings.Lf("VersionId");

            if (!StringUtil.vO(versionId))
            {
                whereCollection.Add(new NameValuePair4("versionId", versionId));
            }

            // Signs for the acl subresource. versionId is passed as a query parameter and the ACL
            // headers are included in the signature.
            S3Signer.PrepareRequestWithAuth(connection, settings, "acl", whereCollection, aclHeaders);

            ApplyOperationSettings((IIdentified)operationFactory, settings, this, opSettings);

            context.OV().Nu("*");
            context.hS("Status", "success");

            context.Oh();
        }

        /// <summary>
        /// Throws a 500 DetailedException for the first descriptor column that is marked read-only
        /// and has no value in settings.
        /// </summary>
        private void MapRequiredOps()
        {
            ColumnInfo2[] requiredOps = parameters.ToArray();
            int i = 0;

            while (i < requiredOps.Length)
            {
                ColumnInfo2 column = requiredOps[i];

                if (column.IsReadOnly() && StringUtil.vO(settings.Lf(column.GetDataTypeName())))
                {
                    throw new DetailedException("500", column.GetDataTypeName() + " parameter shouldn't be empty.");
                }

                i++;
            }
        }

        private string GetAclUrl(RequestContext context)
        {
            string versionId = settings.Lf("VersionId");
            string bucket = settings.Lf("Bucket");
            bool useVirtualHosting = StringUtil.tX(settings.Lf("UseVirtualHosting"), true);
            int provider = StringUtil.tk(settings.Lf("ServiceProvider"), 0);
            string customURL = settings.Lf("CustomURL");
            string region = S3Signer.ResolveRegion(context, settings);

            string url = S3Signer.BuildHost(region, customURL, provider) + StringUtil.tQ(settings.Lf("Key"), "");

            if (provider != 255)
            {
                if (useVirtualHosting)
                {
                    url = bucket + "." + url;
                }
            }

            url = "https://" + url;

            RecordList2<NameValuePair4> queryParams = new RecordList2<NameValuePair4>();
            queryParams.Add(new NameValuePair4("acl", ""));

            if (!StringUtil.vO(versionId))
            {
                queryParams.Add(new NameValuePair4("versionId", versionId));
            }

            url = url + ConnectionHelper.BuildQueryString(queryParams);

            return url;
        }

        /// <summary>
        /// Only the six listed keys are considered. Each one present is renamed through the
        /// descriptor's other:internalname value and set both on opSettings and in the returned
        /// table used for signing.
        /// </summary>
        private ConnectionProperties<string, string> GetAclHeaders()
        {
            ConnectionProperties<string, string> aclms = new ConnectionProperties<string, string>();

            string[] allowedKeys = new string[]
            {
                "ACL",
                "GrantFullControl",
                "GrantRead",
                "GrantReadAcp",
                "GrantWrite",
                "GrantWriteAcp"
            };

            for (int i = 0; i < allowedKeys.Length; i++)
            {
                string text = allowedKeys[i];
                string text2 = settings.Lf(text);

                if (!StringUtil.vO(text2))
                {
                    string text4 = parameters.GetParameterValueByName(text, "other:internalname");
                    opSettings.d(text4, text2);

                    aclms.I(text4, text2);
                }
            }

            return aclms;
        }

        public void Track(AttributeCollection2 a) { }
    }

    /// <summary>
    /// Handler for the bucket-location request issued by S3Signer.ResolveRegionWithOptions. It
    /// copies the signing values prepared there onto the request headers.
    /// </summary>
    internal class BucketLocationRequestHandler : QueryExecutor2
    {
        public override OutputWriter CreateWriter()
        {
            ChunkWriteCommand writer = new ChunkWriteCommand(Context, true);
            writer.Writer.C(1);
            writer.Writer.F('_');
            return writer;
        }

        public override void SetContentType()
        {
            string payload = Context.La("Payload");

            if (StringUtil.vO(payload))
            {
                payload = "";
            }

            Settings.d("x-amz-date", Context.La("x-amz-date"));
            // Hashes the payload, or an empty string when there is none, so the header matches
            // what SignRequest hashed.
            Settings.d("x-amz-content-sha256", SigV4Signer.Sha256Hex(payload));

            // An explicit x-amz-security-token entry takes precedence over securitytoken.
            if (!StringUtil.vO(Context.La("x-amz-security-token")))
            {
                Settings.d("x-amz-security-token", Context.La("x-amz-security-token"));
            }
            else if (!StringUtil.vO(Context.La("securitytoken")))
            {
                Settings.d("x-amz-security-token", Context.La("securitytoken"));
            }

            // The header name is added to the tp() list even when no token was set.
            Settings.tp().Add("x-amz-security-token");
        }

        public override void ThrowIfError(System.Exception error)
        {
            // A 404 status takes precedence over any error. Other errors become a 500
            // DetailedException carrying the formatted exception text.
            if (Sender.A() == 404)
            {
                throw new HttpStatusException("The resource you tried to select was not found");
            }

            if (error != null)
            {
                throw ErrorFactory3.Create("500", ExceptionFormatter.T(error), new object[0]);
            }
        }

        public override void ApplyAuthorization()
        {
            if (!StringUtil.vO(Context.La("authtoken")))
            {
                Settings.qP(Context.La("authtoken"));
            }
        }
    }
}
