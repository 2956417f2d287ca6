/*
 * Drives a file-share REST service from stored options. Every share or file operation except
 * ListShares first checks that a share name is set, then builds a URL through BuildUrl and adds
 * query parameters and x-ms- headers. The URL holds the scheme, account name, ".file", endpoint
 * suffix, share, encoded path and SAS token. Requests go out through the base S call or through
 * SendContent, which settles the query list O and header list eeq, computes a signature from them
 * with PathEncoder, and clears per-request state in its finally block. Responses come back through
 * header reads (RN) and XML paths into the entries, shares, metadata and copy fields, and each
 * parsed item is also forwarded to the owner when it implements IStatementWriter. Paging keeps
 * nextMarker and shareMarker between calls, and upload chunks go through WriteChunk, which moves
 * offset A forward.
 */
namespace ConnectionProperties
{
    internal class FileShareClient : ServiceClientBase, IStatementWriter, IValueWriter, IBlockWriter
    {
        /// <summary>
        /// Name/value pairs sent as x-ms-meta- headers when sendMetadata or sendMetadataOnCopy is
        /// set; ReadMetadata replaces the contents with the metadata found in a response.
        /// </summary>
        private NodeList metadata = new NodeList();

        /// <summary>
        /// QueryParameter items that ApplyParameters and BuildRequestUrl add to the query list O
        /// before a request is sent.
        /// </summary>
        private NodeList parameters = new NodeList();

        private NodeList auxiliaryItems = new NodeList();

        /// <summary>
        /// QueryState records from the latest directory listing or properties call; a properties
        /// call leaves exactly one entry.
        /// </summary>
        private NodeList entries = new NodeList();

        /// <summary>
        /// ScanState records from ListShares, kept across pages only when eeb is set and a share
        /// marker is pending.
        /// </summary>
        private NodeList shares = new NodeList();

        private TextBuilder accountKey = new TextBuilder();

        private TextBuilder accountName = new TextBuilder();

        /// <summary>
        /// Sent as x-ms-share-quota by CreateShare only when greater than zero; 0 leaves the header
        /// out.
        /// </summary>
        private int shareQuota = 0;

        private TextBuilder copyId = new TextBuilder();

        private TextBuilder copyProgress = new TextBuilder();

        private TextBuilder copyStatus = new TextBuilder();

        private TextBuilder copyStatusDescription = new TextBuilder();

        private bool deleteSnapshots = false;

        /// <summary>
        /// -1 means no maxresults parameter is sent; SetMaxResults keeps it at -1 or within 1 to
        /// 5000.
        /// </summary>
        private int maxResults = -1;

        private TextBuilder endpoint = new TextBuilder();

        private TextBuilder prefix = new TextBuilder();

        private FileContent content = new FileContent();

        /// <summary>
        /// Marker from the last ListDirectory response, sent back as the marker parameter on the
        /// next ListDirectory call.
        /// </summary>
        private TextBuilder nextMarker = new TextBuilder();

        private bool sendMetadata = false;

        private bool sendMetadataOnCopy = false;

        private TextBuilder shareName = new TextBuilder();

        private TextBuilder sasToken = new TextBuilder();

        /// <summary>
        /// Marker from the last ListShares response, sent back as the marker parameter on the next
        /// ListShares call.
        /// </summary>
        private TextBuilder shareMarker = new TextBuilder();

        private bool useHttps = true;

        /// <summary>
        /// Set only when the owner implements IStatementWriter; while null, ReportFlags,
        /// WriteStatement and WriteCommand return without doing anything.
        /// </summary>
        private IStatementWriter listener = null;

        private PathEncoder encoder = null;

        /// <summary>
        /// Raw header text that AddHeaders splits on CRLF into extra request headers.
        /// </summary>
        private TextBuilder customHeaders = new TextBuilder();

        /// <summary>
        /// Target URL for the current upload; UploadFile sets it before any data is streamed, and
        /// WriteChunk reads it for each chunk.
        /// </summary>
        private TextBuilder uploadUrl = new TextBuilder();

        public FileShareClient(object owner, object settings)
        : base(owner, settings)
        {
            // Any other owner type leaves listener null, so parsed entries and shares are only
            // stored locally.
            bool flag = !(owner is IStatementWriter);
            if (!flag)
            {
                listener = (IStatementWriter)owner;
            }
            // The encoder has to exist before ResetState runs, because ResetState calls into it.
            encoder = new PathEncoder(settings);
            ResetState();
        }

        /// <summary>
        /// Puts the options back to their defaults: HTTPS on, maxResults -1, quota 0, no snapshot
        /// deletion, no metadata sending and the default endpoint suffix; listener and encoder are
        /// kept. The constructor and Reset both call it, the latter after the base class has reset.
        /// </summary>
        private void ResetState()
        {
            shareQuota = 0;
            deleteSnapshots = false;
            eei = 4194304;
            maxResults = -1;
            sendMetadata = false;
            sendMetadataOnCopy = false;
            useHttps = true;
            accountKey.a();
            accountName.a();
            encoder.G();
            copyId.a();
            copyProgress.a();
            copyStatus.a();
            copyStatusDescription.a();
            endpoint.B(".core.windows.net");
            metadata.Clear();
            prefix.a();
            parameters.Clear();
            auxiliaryItems.Clear();
            entries.Clear();
            content.o();
            nextMarker.a();
            shareName.a();
            sasToken.a();
            shares.Clear();
            shareMarker.a();
            uploadUrl.a();
            customHeaders.a();
        }
        public void AccountKey(string value)
        {
            accountKey.B(value);
        }
        public void AccountName(string value)
        {
            accountName.B(value);
        }
        public string Endpoint()
        {
            return endpoint.w();
        }
        /// <summary>
        /// An empty value puts back the default suffix. Otherwise, when GC matches a final '/', one
        /// character is cut from the end so that the '/' BuildUrl adds after the suffix is not
        /// doubled.
        /// </summary>
        public void SetEndpoint(string value)
        {
            endpoint.B(value);
            endpoint.G();

            bool flag = !(endpoint.H() == 0);
            if (!flag)
            {
                endpoint.B(".core.windows.net");
            }
            else
            {
                flag = !endpoint.GC("/");
                if (!flag)
                {
                    endpoint.a(0, endpoint.H() - 1);
                }
            }
        }
        private int GetMaxResults()
        {
            return maxResults;
        }
        /// <summary>
        /// Accepts -1 or 1 to 5000. Values such as 0, -2 or 5001 throw EdiException 202 and leave
        /// the stored value unchanged.
        /// </summary>
        private void SetMaxResults(int value)
        {
            bool flag = (value == -1 || value >= 1) && !(value > 5000);
            if (!flag)
            {
                throw new EdiException(202, "Valid values for MaxResults are -1 or 1-5000 (inclusive).");
            }
            maxResults = value;
        }
        /// <summary>
        /// Reads and writes the base-class builder eek; DownloadFile sends a range header only
        /// while eek's H() is 0.
        /// </summary>
        public override string ResourceName()
        {
            return eek.w();
        }
        public override void ResourceName(string value)
        {
            eek.B(value);
        }
        public string NextMarker()
        {
            return nextMarker.w();
        }
        /// <summary>
        /// Slashes in the given name are dropped via l("/", ""), so the share segment that BuildUrl
        /// writes carries no path separator.
        /// </summary>
        public void SetShareName(string value)
        {
            shareName.B(value);
            shareName.l("/", "");
            shareName.X();
        }

        public string SasToken()
        {
            return sasToken.w();
        }

        public string ListMarker()
        {
            return shareMarker.w();
        }

        public override void Reset()
        {
            base.Reset();
            ResetState();
        }
        /// <summary>
        /// Maps configuration names, tested with request.u, to this client's fields. For the API
        /// version, the copy fields and LastStringToSign, a value comes back only when request.l()
        /// is true; otherwise the name falls through the chain to the base class. Settable names
        /// return their current text when l() is true, and otherwise store request.a(), G() or i()
        /// and return an empty string. Unmatched names go to base.ResolveProperty.
        /// </summary>
        protected internal override string ResolveProperty(ChannelRequest request)
        {
            bool flag = !request.u("APIVersion") || !request.l();
            if (!flag)
            {
                // A fixed service version string, the same one AddHeaders sends as x-ms-version.
                return "2018-03-28";
            }
            flag = !request.u("CopyId") || !request.l();
            if (!flag)
            {
                return copyId.w();
            }
            flag = !request.u("CopyProgress") || !request.l();
            if (!flag)
            {
                return copyProgress.w();
            }
            flag = !request.u("CopyStatus") || !request.l();
            if (!flag)
            {
                return copyStatus.w();
            }
            flag = !request.u("CopyStatusDesc") || !request.l();
            if (!flag)
            {
                return copyStatusDescription.w();
            }
            flag = !request.u("CreateShareQuota");
            if (!flag)
            {
                flag = !request.l();
                if (!flag)
                {
                    // Example: a quota of 0 reads back as "0", and CreateShare then omits the
                    // quota header.
                    return shareQuota.ToString();
                }
                shareQuota = request.a();
            }
            else
            {

                flag = !request.u("DeleteShareSnapshots");
                if (!flag)
                {
                    flag = !request.l();
                    if (!flag)
                    {
                        return deleteSnapshots ? "True" : "False";
                    }
                    deleteSnapshots = request.G();
                }
                else
                {

                    flag = !request.u("Endpoint");
                    if (!flag)
                    {
                        flag = !request.l();
                        if (!flag)
                        {
                            return Endpoint();
                        }
                        // Goes through SetEndpoint, so the empty-value default and the
                        // trailing-slash cut also apply when the value is set by name.
                        SetEndpoint(request.i());
                    }
                    else
                    {

                        // FragmentSize returns an empty string only when l() is false, so setting
                        // it stores nothing; when l() is true it falls through to the base class.
                        flag = !request.u("FragmentSize") || request.l();
                        if (!flag)
                        {
                            return "";
                        }
                        flag = !request.u("LastStringToSign") || !request.l();
                        if (!flag)
                        {
                            // Hands back encoder.D() from the same PathEncoder that SignRequest
                            // feeds.
                            return encoder.D();
                        }
                        flag = !request.u("MaxResults");
                        if (!flag)
                        {
                            flag = !request.l();
                            if (!flag)
                            {
                                return GetMaxResults().ToString();
                            }
                            // Goes through SetMaxResults, so an out-of-range value throws
                            // EdiException 202 here.
                            SetMaxResults(request.a());
                        }
                        else
                        {

                            flag = !request.u("SendMetadata");
                            if (!flag)
                            {
                                flag = !request.l();
                                if (!flag)
                                {
                                    return sendMetadata ? "True" : "False";
                                }
                                sendMetadata = request.G();
                            }
                            else
                            {

                                flag = !request.u("SendMetadataOnCopy");
                                if (!flag)
                                {
                                    flag = !request.l();
                                    if (!flag)
                                    {
                                        return sendMetadataOnCopy ? "True" : "False";
                                    }
                                    sendMetadataOnCopy = request.G();
                                }
                                else
                                {

                                    flag = !request.u("SharedAccessSignature");
                                    if (!flag)
                                    {
                                        flag = !request.l();
                                        if (!flag)
                                        {
                                            return sasToken.w();
                                        }
                                        sasToken.B(request.i());
                                    }
                                    else
                                    {

                                        return base.ResolveProperty(request);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached after a settable name has been stored.
            return "";
        }
        /// <summary>
        /// Duplicate names are not checked; adding a name twice keeps a second pair, and
        /// AddMetadataHeaders then sends both.
        /// </summary>
        public void AddMetadata(string name, string value)
        {
            TextPair pair = new TextPair();
            pair.SetKey(name);
            pair.SetValue(value);
            metadata.Add(pair);
        }
        /// <summary>
        /// Sends a request with method code 5 to the destination URL, which carries the source URL
        /// in x-ms-copy-source. The destination is in toShare, or in the current share when toShare
        /// is empty. Both URLs pass through BuildUrl, so the SAS token is appended to the source
        /// URL as well. Returns the copy id only when the returned copy status matches "pending"
        /// via GJ; otherwise it returns an empty string and the status stays readable in
        /// copyStatus.
        /// </summary>
        public string CopyFile(string fromPath, string toPath, string toShare)
        {
            EnsureShare();
            V(fromPath, "FromFilePath must be specified when calling this method.", true);
            V(toPath, "ToFilePath must be specified when calling this method.", true);
            TextBuilder targetShare = new TextBuilder();
            targetShare.B(((EmptyBytes)this).V(toShare) > 0 ? toShare : shareName.w());
            targetShare.X();
            TextBuilder targetUrl = new TextBuilder();
            BuildUrl(targetShare.w(), toPath, targetUrl);
            // The source URL is built into the shared builder eet, which later operations
            // overwrite.
            BuildUrl(shareName.w(), fromPath, eet);
            y("x-ms-copy-source", eet.w());
            bool flag = !sendMetadataOnCopy;
            if (!flag)
            {
                AddMetadataHeaders();
            }
            S(targetUrl.w(), 5, "");
            // Refreshes the four copy fields from this response before the status check below.
            ReadCopyHeaders();
            return copyStatus.GJ("pending") ? copyId.w() : "";
        }
        /// <summary>
        /// Sends x-ms-type "file" and x-ms-content-length for the normalized path and returns that
        /// path. A negative length throws EdiException 202 before any request is built.
        /// </summary>
        public string CreateFile(string path, long length)
        {
            EnsureShare();
            V(path, "NewFilePath must be specified when calling this method.", true);
            bool flag = length >= 0L;
            if (!flag)
            {
                throw new EdiException(202, "FileLength must be greater than or equal to 0.");
            }
            // NormalizePath writes into eet, so the returned string is eet's normalized form
            // rather than the caller's text.
            NormalizePath(path, eet);
            TextBuilder url = new TextBuilder();
            BuildUrl(shareName.w(), eet.w(), url);
            y("x-ms-type", "file");
            p("x-ms-content-length", length);
            flag = !sendMetadata;
            if (!flag)
            {
                AddMetadataHeaders();
            }
            S(url.w(), 5, "");
            return eet.w();
        }
        /// <summary>
        /// Same pattern as CreateFile, with restype=directory and no length header; metadata
        /// headers go out only when sendMetadata is set.
        /// </summary>
        public string CreateDirectory(string path)
        {
            EnsureShare();
            V(path, "NewFolderPath must be specified when calling this method.", true);
            NormalizePath(path, eet);
            TextBuilder url = new TextBuilder();
            BuildUrl(shareName.w(), eet.w(), url);
            DG("restype", "directory");
            bool flag = !sendMetadata;
            if (!flag)
            {
                AddMetadataHeaders();
            }
            S(url.w(), 5, "");
            return eet.w();
        }
        /// <summary>
        /// Uses the share root URL (empty path) with restype=share; metadata goes out only when
        /// sendMetadata is set.
        /// </summary>
        public void CreateShare()
        {
            EnsureShare();
            TextBuilder url = new TextBuilder();
            BuildUrl(shareName.w(), "", url);
            DG("restype", "share");
            bool flag = shareQuota <= 0;
            if (!flag)
            {
                u("x-ms-share-quota", shareQuota);
            }
            flag = !sendMetadata;
            if (!flag)
            {
                AddMetadataHeaders();
            }
            S(url.w(), 5, "");
        }
        public void GetFileProperties(string path)
        {
            EnsureShare();
            V(path, "FilePath must be specified when calling this method.", true);
            // Type 0 in ReadProperties selects file handling, which also reads the copy headers.
            ReadProperties(path, 0);
        }
        public void GetDirectoryProperties(string path)
        {
            EnsureShare();
            V(path, "FilePath must be specified when calling this method.", true);
            // Type 1 adds restype=directory and skips the copy headers.
            ReadProperties(path, 1);
        }
        /// <summary>
        /// Method code 6 is also used by DeleteFile; snapshots are included only when
        /// DeleteShareSnapshots was set true.
        /// </summary>
        public void DeleteShare()
        {
            EnsureShare();
            TextBuilder url = new TextBuilder();
            BuildUrl(shareName.w(), "", url);
            DG("restype", "share");
            if (deleteSnapshots)
            {
                y("x-ms-delete-snapshots", "include");
            }
            S(url.w(), 6, "");
        }
        public void DownloadFile(string path)
        {
            EnsureShare();
            V(path, "FilePath must be specified when calling this method.", true);
            TextBuilder url = new TextBuilder();
            // The path goes to BuildUrl as given, without NormalizePath.
            BuildUrl(shareName.w(), path, url);
            try
            {
                Ra(true);
                // A ranged request resumes from offset A only when eek's H() is 0 and A is
                // positive. For example, A = 1024 gives x-ms-range "bytes=1024-", an open-ended
                // range.
                bool flag = eek.H() != 0 || !(A > 0L);
                if (!flag)
                {
                    TextBuilder range = new TextBuilder();
                    range.B("bytes=");
                    range.a(A);
                    range.w('-');
                    y("x-ms-range", range.w());
                }
                RB(true);
                xO(url.w(), 1, "", false);
            }
            finally
            {
                // hR runs whether or not the request throws; j(content, true) below runs only when
                // the request returns normally.
                hR();
            }
            j(content, true);
        }
        public void DeleteFile(string path)
        {
            EnsureShare();
            V(path, "FilePath must be specified when calling this method.", true);
            TextBuilder url = new TextBuilder();
            BuildUrl(shareName.w(), path, url);
            S(url.w(), 6, "");
        }
        /// <summary>
        /// Lists one page of a directory: marker and prefix go on the query, and maxresults is
        /// added only when it is positive.
        /// </summary>
        public void ListDirectory(string path)
        {
            EnsureShare();
            TextBuilder directory = new TextBuilder();
            TextBuilder url = new TextBuilder();
            NormalizePath(path, directory);
            BuildUrl(shareName.w(), directory.w(), url);
            DG("restype", "directory");
            DG("comp", "list");
            DD("marker", nextMarker.w());
            DD("prefix", prefix.w());
            bool flag = maxResults <= 0;
            if (!flag)
            {
                N("maxresults", maxResults);
            }
            S(url.w(), 1, "");
            // Entries accumulate only when eeb is set and a marker from the previous page is
            // pending; with an empty marker, as on a first call, the list is cleared before
            // parsing.
            flag = eeb && nextMarker.H() != 0;
            if (!flag)
            {
                entries.Clear();
            }
            ParseEntries(shareName.w(), directory.w());
            // When H finds no NextMarker for the path, the marker is cleared, so the next call
            // starts from the beginning.
            flag = H("/EnumerationResults/NextMarker", nextMarker);
            if (!flag)
            {
                nextMarker.a();
            }
        }
        /// <summary>
        /// Lists shares at account level: there is no share check, and BuildUrl with an empty share
        /// gives the account root plus the SAS token. Paging uses shareMarker the same way
        /// ListDirectory uses nextMarker.
        /// </summary>
        public void ListShares()
        {
            TextBuilder url = new TextBuilder();
            BuildUrl("", "", url);
            DG("comp", "list");
            DD("marker", shareMarker.w());
            DD("prefix", prefix.w());
            bool flag = maxResults <= 0;
            if (!flag)
            {
                N("maxresults", maxResults);
            }
            S(url.w(), 1, "");
            flag = eeb && shareMarker.H() != 0;
            if (!flag)
            {
                shares.Clear();
            }
            ParseShares();
            flag = H("/EnumerationResults/NextMarker", shareMarker);
            if (!flag)
            {
                shareMarker.a();
            }
        }
        /// <summary>
        /// Uploads the current content to the normalized path through UploadFile, then returns eet
        /// after Gr is called on it with that path.
        /// </summary>
        public string GetFileUrl(string path)
        {
            EnsureShare();
            V(path, "NewFilePath must be specified when calling this method.", true);
            TextBuilder filePath = new TextBuilder();
            NormalizePath(path, filePath);
            UploadFile(filePath.w());
            eet.Gr(filePath);
            return eet.w();
        }
        /// <summary>
        /// Each pair becomes one header. A key such as "owner" that Gl does not match against
        /// "x-ms-meta-" is sent as "x-ms-meta-owner"; a key that already matches is sent unchanged.
        /// </summary>
        private void AddMetadataHeaders()
        {
            TextPair pair = null;
            TextBuilder header = new TextBuilder();
            int i = 0;
            while (i < metadata.Count)
            {
                pair = (TextPair)metadata[i];
                header.B(pair.GetKey());
                bool flag = header.Gl("x-ms-meta-");
                if (!flag)
                {
                    header.B("x-ms-meta-");
                    header.G(pair.GetKey());
                }
                y(header.w(), pair.GetValue());
                i++;
            }
        }
        /// <summary>
        /// Adds the scheme from useHttps, the account name, ".file", the endpoint suffix and '/',
        /// then the share and path. The path is added only when a share is given; it gets a '/' in
        /// front unless G finds one, passes through PathEncoder.Q, and loses a final '/'. The SAS
        /// token is appended last.
        /// </summary>
        private void BuildUrl(string share, string path, TextBuilder url)
        {
            url.B(useHttps ? "https://" : "http://");
            url.G(accountName.w());
            url.G(".file");
            url.G(endpoint.w());
            url.w('/');
            bool flag = ((EmptyBytes)this).V(share) <= 0;
            if (!flag)
            {
                url.G(share);
                flag = ((EmptyBytes)this).V(path) <= 0;
                if (!flag)
                {
                    flag = G("/", path, 1) == 0;
                    if (!flag)
                    {
                        url.w('/');
                    }
                    PathEncoder.Q(path, url);
                    flag = !url.GC("/");
                    if (!flag)
                    {
                        url.a(0, url.H() - 1);
                    }
                }
            }
            AppendSasToken(url);
        }
        /// <summary>
        /// Example: "docs/a.txt" becomes "/docs/a.txt" and "docs/" becomes "/docs". A lone "/" is
        /// kept, because the trim needs more than one character.
        /// </summary>
        private void NormalizePath(string path, TextBuilder result)
        {
            result.a();
            bool flag = G("/", path, 1) == 0;
            if (!flag)
            {
                result.w('/');
            }
            result.G(path);
            flag = result.H() <= 1 || !result.GC("/");
            if (!flag)
            {
                result.a(0, result.H() - 1);
            }
        }
        /// <summary>
        /// Sends a request with method code 3 and fills one QueryState from the response headers.
        /// It refreshes metadata, plus the copy fields for files, then replaces entries with that
        /// single record before reporting it.
        /// </summary>
        private void ReadProperties(string path, int type)
        {
            TextBuilder url = new TextBuilder();
            NormalizePath(path, eet);
            BuildUrl(shareName.w(), eet.w(), url);
            bool flag = type != 1;
            if (!flag)
            {
                DG("restype", "directory");
            }
            QueryState entry = new QueryState();
            S(url.w(), 3, "");
            ReadFileInfo(shareName.w(), eet.w(), type, entry);
            ReadMetadata();
            flag = type != 0;
            if (!flag)
            {
                ReadCopyHeaders();
            }
            entries.Clear();
            entries.Add(entry);
            // Argument order maps key, tag, raw, depth, label, offset and value onto
            // WriteStatement's name, path, share, type, lastModified, length and etag.
            WriteStatement(entry.GetKey(), entry.GetTag(), entry.GetRaw(), entry.GetDepth(), entry.GetLabel(), entry.GetOffset(), entry.GetValue());
        }

        /// <summary>
        /// Shared by CopyFile and ReadProperties; all four copy fields are overwritten from the
        /// current response.
        /// </summary>
        private void ReadCopyHeaders()
        {
            copyId.B(RN("x-ms-copy-id"));
            copyProgress.B(RN("x-ms-copy-progress"));
            copyStatus.B(RN("x-ms-copy-status"));
            copyStatusDescription.B(RN("x-ms-copy-status-description"));
        }
        /// <summary>
        /// Replaces the metadata list rather than merging into it. Pairs added through AddMetadata
        /// before the call are gone afterwards, so a later create with SendMetadata sends what the
        /// server returned.
        /// </summary>
        private void ReadMetadata()
        {
            metadata.Clear();
            TextBuilder name = new TextBuilder();
            NodeList headers = QJ();
            for (int i = 0; i < headers.Count; i++)
            {
                ElementPair header = (ElementPair)headers[i];
                name.B(header.YOY());
                bool flag = !name.Gl("x-ms-meta-");
                if (!flag)
                {
                    // 10 is the length of "x-ms-meta-", so "x-ms-meta-owner" is stored under
                    // "owner".
                    name.z(10);
                    AddMetadata(name.w(), header.YOJ());
                }
            }
        }
        private void ReadFileInfo(string share, string path, int type, QueryState entry)
        {
            TextBuilder text = new TextBuilder();
            entry.SetPrefix(RN("Content-MD5"));
            entry.SetSuffix(RN("Content-Type"));
            entry.SetValue(RN("ETag"));
            entry.SetLabel(RN("Last-Modified"));
            text.B(path);
            // Keeps the text after the last '/', so "/docs/a.txt" gives the name "a.txt".
            text.z(text.GE('/') + 1);
            entry.SetKey(text.w());
            entry.SetTag(path);
            entry.SetRaw(share);
            text.B(RN("Content-Length"));
            // An empty Content-Length header gives length 0 instead of being parsed.
            entry.SetOffset(text.H() > 0 ? text.e() : 0L);
            entry.SetDepth(type);
        }
        private void ParseEntries(string share, string directory)
        {
            base.G("/EnumerationResults/Entries");
            int count = y();
            TextBuilder path = new TextBuilder();
            // XML element indices are 1-based, so the loop runs from 1 to count inclusive.
            for (int i = 1; i <= count; i++)
            {
                j("/EnumerationResults/Entries", i);
                // Elements named "File" get type 0; every other element name gets type 1.
                int type = ((EmptyBytes)this).y("File", base.G()) == 0 ? 0 : 1;
                // Example: directory "/docs" and name "a.txt" give "/docs/a.txt"; directory "/"
                // gives "/a.txt", because no second '/' is added.
                path.B(directory);
                if (!path.GC("/"))
                {
                    path.w('/');
                }
                V("/EnumerationResults/Entries", i, "/Name");
                path.G(base.j());
                QueryState entry = new QueryState();
                entry.SetKey(base.j());
                entry.SetTag(path.w());
                entry.SetRaw(share);
                entry.SetDepth(type);
                // Only files read a Content-Length; type 1 entries keep QueryState's own offset.
                if (type == 0)
                {
                    V("/EnumerationResults/Entries", i, "/Properties/Content-Length");
                    entry.SetOffset(N());
                }
                entries.Add(entry);
                WriteStatement(entry.GetKey(), entry.GetTag(), entry.GetRaw(), entry.GetDepth(), entry.GetLabel(), entry.GetOffset(), entry.GetValue());
            }
        }
        /// <summary>
        /// ScanState fields are filled this way: Name holds the ETag, Value the last-modified text,
        /// Text the share name and Position the quota. That matches the name, lastModified, etag,
        /// quota order WriteCommand receives.
        /// </summary>
        private void ParseShares()
        {
            base.G("/EnumerationResults/Shares");
            int count = y();
            for (int i = 1; i <= count; i++)
            {
                ScanState share = new ScanState();
                V("/EnumerationResults/Shares", i, "/Properties/Etag");
                share.SetName(base.j());
                V("/EnumerationResults/Shares", i, "/Properties/Last-Modified");
                share.SetValue(base.j());
                V("/EnumerationResults/Shares", i, "/Name");
                share.SetText(base.j());
                V("/EnumerationResults/Shares", i, "/Properties/Quota");
                share.SetPosition(w());
                shares.Add(share);
                WriteCommand(share.GetText(), share.GetValue(), share.GetName(), share.GetPosition());
            }
        }

        /// <summary>
        /// Writes one byte range. The length comes from chunk, or from Rg(content) when chunk is
        /// null, and the inclusive end is offset + length - 1. Example: offset 100 and length 50
        /// give "bytes=100-149"; length 0 gives "bytes=100-100", because the minus-one step is
        /// skipped.
        /// </summary>
        private void WriteRange(string url, long offset, FileContent chunk)
        {
            TextBuilder range = new TextBuilder();
            long length = chunk != null ? chunk.D() : Rg(content);
            long end = length;
            bool flag = end <= 0L;
            if (!flag)
            {
                end -= 1L;
            }
            end += offset;
            DG("comp", "range");
            y("x-ms-write", "update");
            range.B("bytes=");
            range.a(offset);
            range.w('-');
            range.a(end);
            y("x-ms-range", range.w());
            try
            {
                RF(length);
                flag = chunk != null;
                if (!flag)
                {
                    // With no chunk, RJ("") decides between sending the content bytes through
                    // SendContent and passing the length to the encoder before a plain S call.
                    bool buffered = RJ("");
                    flag = !buffered;
                    if (!flag)
                    {
                        SendContent(url, 5, content.w(), content.D(), false);
                    }
                    else
                    {
                        encoder.G(length);
                        S(url, 5, "");
                    }
                }
                else
                {
                    SendContent(url, 5, chunk.w(), chunk.D(), false);
                }
            }
            finally
            {
                // RO runs even when sending throws, balancing the RF(length) call above.
                RO();
            }
        }
        /// <summary>
        /// When hT() is true and there is something to send (positive length, or eep set), content
        /// is first written to a temporary file, whose size becomes the length. The file is created
        /// only when A is 0, so an upload starting from a nonzero A writes into the existing file.
        /// uploadUrl must be set before G streams data, since WriteChunk reads it for every chunk.
        /// </summary>
        private void UploadFile(string path)
        {
            hc();
            TextBuilder tempFile = new TextBuilder();
            bool usesTempFile = false;
            long length = Rg(content);
            bool flag = length <= 0L && eep == null || !hT();
            if (!flag)
            {
                Rx(tempFile);
                JZ(tempFile.w(), true, content, eep);
                usesTempFile = true;
                length = Re(tempFile.w());
            }
            try
            {
                // While eer is true, SendContent's finally block skips its RJ() call; RJ runs here
                // once for the whole upload instead.
                eer = true;
                RJ();
                flag = A != 0L;
                if (!flag)
                {
                    CreateFile(path, length);
                }
                BuildUrl(shareName.w(), path, uploadUrl);
                G(length, content, tempFile.w());
            }
            finally
            {
                // Cleanup runs even on failure: eer is cleared, the temporary file is removed via
                // RM, and response state is reset.
                eer = false;
                flag = !usesTempFile;
                if (!flag)
                {
                    RM(tempFile.w());
                }
                ResetResponse();
            }
        }
        /// <summary>
        /// Throws EdiException 604 when no share name is set; every share or file operation except
        /// ListShares calls this first.
        /// </summary>
        private void EnsureShare()
        {
            bool flag = shareName.H() != 0;
            if (!flag)
            {
                throw new EdiException(604, "Share must be set before calling this method.");
            }
        }
        /// <summary>
        /// Writes to uploadUrl at offset A, then moves A forward by the same chunk.D() that
        /// WriteRange uses as the range length. Two chunks of 1000 from A = 0 land at ranges 0-999
        /// and 1000-1999.
        /// </summary>
        protected internal override void WriteChunk(FileContent chunk, long position)
        {
            WriteRange(uploadUrl.w(), A, chunk);
            A += chunk.D();
        }
        /// <summary>
        /// Anything up to and including the first '?' in the token is dropped. The rest is joined
        /// with '?' when the URL has no query yet, or '&amp;' otherwise. Example: token "?a=1" on a
        /// URL without '?' appends "?a=1".
        /// </summary>
        private void AppendSasToken(TextBuilder url)
        {
            bool flag = ((EmptyBytes)this).V(SasToken()) <= 0;
            if (!flag)
            {
                TextBuilder token = new TextBuilder();
                token.B(SasToken());
                int index = token.GM('?');
                flag = index <= -1;
                if (!flag)
                {
                    token.z(index + 1);
                }
                index = url.GM('?');
                flag = index != -1;
                if (!flag)
                {
                    url.G("?");
                }
                else
                {
                    url.G("&");
                }
                url.G(token.w());
            }
        }
        /// <summary>
        /// With skipExisting true, names that Db finds already in O are not added again;
        /// SendContent passes false.
        /// </summary>
        private void ApplyParameters(bool skipExisting)
        {
            for (int i = 0; i < parameters.Count; i++)
            {
                QueryParameter parameter = (QueryParameter)parameters[i];
                bool flag = !skipExisting || !Db(O, parameter.t());
                if (flag)
                {
                    DG(parameter.t(), parameter.F());
                }
            }
        }
        /// <summary>
        /// Any query string already in url is split on '&amp;' and merged into O, then the URL is
        /// cut at '?' and rebuilt from O in list order. Because BuildUrl appended the SAS token,
        /// its pairs pass through O too and so reach the signing step.
        /// </summary>
        private void BuildRequestUrl(string url, TextBuilder requestUrl)
        {
            requestUrl.B(url);
            requestUrl.u();
            for (int i = 0; i < parameters.Count; i++)
            {
                QueryParameter parameter = (QueryParameter)parameters[i];
                if (Db(O, parameter.t()))
                {
                    continue;
                }
                DG(parameter.t(), parameter.F());
            }
            int queryStart = requestUrl.GM('?');
            bool flag = queryStart > -1;
            if (flag)
            {
                StringList pairs = new StringList();
                this.B(requestUrl.GB(queryStart + 1), "&", pairs);
                requestUrl.a(0, queryStart);
                TextBuilder name = new TextBuilder();
                TextBuilder value = new TextBuilder();
                for (int i = 0; i < pairs.w(); i++)
                {
                    name.B(pairs.X(i));
                    int separator = name.GM('=');
                    // A pair with no '=', such as "flag", is added with an empty value; a pair
                    // that starts with '=' is skipped.
                    flag = separator >= 0 && separator < name.H() - 1;
                    if (!flag)
                    {
                        value.a();
                    }
                    else
                    {
                        flag = separator > 0;
                        if (!flag)
                        {
                            continue;
                        }
                        value.B(name.GB(separator + 1));
                        value.S();
                        name.a(0, separator);
                    }
                    DG(name.w(), value.w());
                }
            }
            for (int i = 0; i < O.Count; i++)
            {
                QueryParameter parameter = (QueryParameter)O[i];
                // The first parameter is joined with '?' and the rest with '&', with each name and
                // value passed through Go.
                requestUrl.w(i > 0 ? '&' : '?');
                requestUrl.Go(parameter.t());
                requestUrl.w('=');
                requestUrl.Go(parameter.F());
            }
        }
        /// <summary>
        /// Sends the fixed x-ms-version, then parses customHeaders split on CRLF. A line with ':'
        /// starts a new header from the text before and after the colon. A line without ':' is
        /// joined with a space onto the previous header; such a line before any header is dropped.
        /// </summary>
        private void AddHeaders()
        {
            TextBuilder line = new TextBuilder();
            y("x-ms-version", "2018-03-28");
            HeaderReader reader = new HeaderReader();
            HeaderEntry2 header = null;
            reader.e(customHeaders.w(), "\r\n");
            reader.k(true);
            while (reader.G())
            {
                line.B(reader.N());
                int separator = line.GM(':');
                bool flag = separator < 0;
                if (!flag)
                {
                    header = new HeaderEntry2();
                    header.Q(line.w(), separator);
                    line.Gi(separator + 1);
                    line.G();
                    header.D(line.w());
                    eeq.Add(header);
                }
                else
                {

                    flag = header == null;
                    if (!flag)
                    {
                        line.G();
                        header.e(" ");
                        header.e(line.w());
                    }
                }
            }
        }
        /// <summary>
        /// Must run after O and eeq are complete, since both go into the signature that EK
        /// receives; G turns the numeric method code into the verb text.
        /// </summary>
        private void SignRequest(int method, string url)
        {
            TextBuilder verb = new TextBuilder();
            TextBuilder signature = new TextBuilder();
            G(method, verb);
            encoder.G(accountName.w(), accountKey.w());
            encoder.G(verb.w(), url, O, eeq, signature);
            EK(signature.w());
        }
        /// <summary>
        /// Joins eeq into "name: value" lines, each ending in CRLF, and passes the result to Ef.
        /// </summary>
        private void SetHeaderText()
        {
            TextBuilder text = new TextBuilder();
            for (int i = 0; i < eeq.Count; i++)
            {
                QueryParameter header = (QueryParameter)eeq[i];
                text.G(header.t());
                text.G(": ");
                text.G(header.F());
                text.G("\r\n");
            }
            Ef(text.w());
        }
        /// <summary>
        /// A negative length means the whole array, so -1 with a 512-byte array sends 512 bytes; a
        /// null array with a negative length throws NullReferenceException. The steps must stay in
        /// this order, because signing reads the finished query list and headers.
        /// </summary>
        protected internal override void SendContent(string url, int method, byte[] data, int length, bool readResponse)
        {
            bool flag = length >= 0;
            if (!flag)
            {
                length = data.Length;
            }
            try
            {
                TextBuilder requestUrl = new TextBuilder();
                ApplyParameters(false);
                BuildRequestUrl(url, requestUrl);
                AddHeaders();
                flag = length <= 0;
                if (!flag)
                {
                    encoder.G(length);
                }
                SignRequest(method, requestUrl.w());
                SetHeaderText();
                eW(requestUrl.w());
                S(data, 0, length);
                w(method, readResponse);
            }
            finally
            {
                // Per-request state is cleared even on failure; RJ is skipped while an upload has
                // eer set.
                flag = eer;
                if (!flag)
                {
                    RJ();
                }
                RY();
                ResetResponse();
            }
        }

        /// <summary>
        /// Runs after every SendContent, so the values passed to EK, Es and Ef never carry over
        /// into the next request.
        /// </summary>
        protected internal override void ResetResponse()
        {
            base.ResetResponse();
            EK("");
            Es("");
            Ef("");
            base.ResourceName("");
        }
        /// <summary>
        /// Acts only when the x-ms-error-code header is non-empty. The message is built from that
        /// code and the ei(Qu()) text, and any exception while building it is swallowed. A message
        /// that Ga matches against "AuthenticationFailed" raises EdiException 603; any other
        /// non-empty message raises 600.
        /// </summary>
        protected internal override void ValidateErrorCode()
        {
            string errorCode = RN("x-ms-error-code");
            bool flag = ((EmptyBytes)this).V(errorCode) > 0;
            if (!flag)
            {
                return;
            }
            TextBuilder message = new TextBuilder();
            try
            {
                message.G("Server Error [%s]: ", new object[] { errorCode });
                message.G(ei(Qu()));
            }
            catch (System.Exception)
            {
            }
            flag = message.H() == 0;
            if (!flag)
            {
                flag = !message.Ga("AuthenticationFailed");
                if (!flag)
                {
                    throw new EdiException(603, message.w());
                }
                throw new EdiException(600, message.w());
            }
        }

        /// <summary>
        /// Builds "Server Error [code]: message (Reason: ...) (HeaderName: ...)" from the /Error
        /// XML, adding each optional part only when present. A parse failure replaces the text with
        /// a fixed message. Every path throws: 603 for AuthenticationFailed, otherwise 600.
        /// </summary>
        protected internal override void ParseErrorResponse(TextBuilder response)
        {
            TextBuilder message = new TextBuilder();
            u();
            try
            {
                efd.r(response.w());
                efd.p();
                base.G("/Error/Code");
                TextBuilder target = message;
                string format = "Server Error [%s]";
                object[] args = new object[] { base.j() };
                target.G(format, args);
                bool flag = !base.i("/Error/Message");
                if (!flag)
                {
                    message.G(": ");
                    message.G(base.j());
                }
                flag = !base.i("/Error/Reason");
                if (!flag)
                {
                    message.G(" (Reason: ");
                    message.G(base.j());
                    message.w(')');
                }
                flag = !base.i("/Error/HeaderName");
                if (!flag)
                {
                    message.G(" (HeaderName: ");
                    message.G(base.j());
                    message.w(')');
                }
            }
            catch (System.Exception)
            {
                message.B("Unable to parse the response error from the received data.");
            }
            bool isAuthenticationFailure = message.Ga("AuthenticationFailed");
            if (isAuthenticationFailure)
            {
                throw new EdiException(603, message.w());
            }
            throw new EdiException(600, message.w());
        }
        /// <summary>
        /// This and the two methods below forward to listener, and drop the call when no listener
        /// was set.
        /// </summary>
        public override void ReportFlags(int code, int count, bool[] flags)
        {
            bool flag = listener != null;
            if (!flag)
            {
                return;
            }
            listener.ReportFlags(code, count, flags);
        }
        public void WriteStatement(string name, string path, string share, int type, string lastModified, long length, string etag)
        {
            bool flag = listener != null;
            if (!flag)
            {
                return;
            }
            listener.WriteStatement(name, path, share, type, lastModified, length, etag);
        }
        public void WriteCommand(string name, string lastModified, string etag, int quota)
        {
            bool flag = listener != null;
            if (!flag)
            {
                return;
            }
            listener.WriteCommand(name, lastModified, etag, quota);
        }
    }
}
