/*
 * Implements a client for the Backblaze B2 storage API, version v2. It covers account
 * authorization, bucket and file listing, copy, delete, download, and single or multipart upload.
 * Most public operations call EnsureAuthorized, build an endpoint with BuildApiUrl, send the
 * request, then parse the JSON reply into buckets, files or parts. Each parsed item is also passed
 * on as a CdC event when the owner implements CdC. The requestKind field tags each request so Mcc
 * can map an auth error to the right code and clear the right token, and McU resets per-request
 * state after each request sent through MW. Uploads above SimpleUploadLimit go through
 * UploadLargeFile, whose progress can be saved and restored as the ResumableUploadState string
 * built by e and read by v.
 */
using System;

namespace fi240Q {
    /// <summary>
    /// Besides its own operations, the class implements CdC by relaying each callback to eventSink.
    /// An owner that implements CdC therefore receives bucket, file, metadata and part
    /// notifications as listings are parsed.
    /// </summary>
    internal class CdI : Cdh, CdC, hAP, ON {
        private bool listWithMetadata;
        private int maxAppKeyResults;
        private int maxPartResults;
        private int maxResults;
        private bool sendMetadataOnCopy;
        /// <summary>
        /// Size limit for single uploads: o(bucketId, fileName) switches to UploadLargeFile when
        /// the data is larger than this. -1 turns the check off. ParseAuthorization can set it to
        /// twice the server's recommended part size.
        /// </summary>
        protected internal long esu;
        /// <summary>
        /// Number of the next part to send in a multipart upload. 0 means no upload is in progress;
        /// a new upload starts at 1, and each sent part adds one. It is also the second field of
        /// the ResumableUploadState string.
        /// </summary>
        private int partNumber;
        /// <summary>
        /// Tags the request in flight for Mcc: 0 is an API call, 1 a download with a separate
        /// download token, 2 a single upload, 3 a part upload, and -1 authorization. McU sets it
        /// back to 0. MW attaches authToken only while it is 0.
        /// </summary>
        private int requestKind;
        /// <summary>
        /// Set by the key and key id setters when an already set value is replaced by a different
        /// one. The next ParseAuthorization then reapplies the server's recommended part size and
        /// simple upload limit even if FragmentSize was set, and clears the flag.
        /// </summary>
        private bool credentialsChanged;
        /// <summary>
        /// True only while bU resends a part after a 702 error. During that time McU clears just
        /// the header and query lists instead of calling base.McU.
        /// </summary>
        private bool resendingPart;
        /// <summary>
        /// Kind (0, 1 or 2) of the last ListFiles call, or -1 before any. A stored marker is used
        /// to resume only when the next call has the same kind.
        /// </summary>
        private int lastListKind;
        private Ctx account = new Ctx();
        private CLQ appKeys = new CLQ();
        private CLQ buckets = new CLQ();
        private CLQ files = new CLQ();
        private CLQ metadata = new CLQ();
        private CLQ parts = new CLQ();
        /// <summary>
        /// Extra query parameters. BuildUrl passes each entry to js before the pairs found in the
        /// request URL itself.
        /// </summary>
        private CLQ queryParams = new CLQ();
        private IGF apiUrl = new IGF();
        private IGF extraValue = new IGF();
        private IGF applicationKey = new IGF();
        private IGF applicationKeyId = new IGF();
        private IGF clientModifiedTime = new IGF();
        private IGF contentType = new IGF();
        private IGF delimiter = new IGF();
        private IGF downloadAuthToken = new IGF();
        private IGF downloadUrl = new IGF();
        private KWZ uploadData = new KWZ();
        private IGF nextMarker = new IGF();
        private IGF ifRevision = new IGF();
        private IGF extraText = new IGF();
        private IGF prefix = new IGF();
        /// <summary>
        /// Raw header text with lines separated by CRLF. OI parses it into header entries for each
        /// request sent through MW.
        /// </summary>
        private IGF otherHeaders = new IGF();
        /// <summary>
        /// Resume point for version listings: a file name, optionally followed by &lt;#[|]#&gt; and
        /// a file id. It is filled and cleared by ListFiles kind 2.
        /// </summary>
        private IGF versionMarker = new IGF();
        private IGF uploadPartAuthToken = new IGF();
        private IGF multipartFileId = new IGF();
        private IGF uploadPartUrl = new IGF();
        private CdC eventSink = null;
        private IGF authToken = new IGF();

        /// <summary>
        /// If the owner implements CdC, it becomes the target of every event callback; otherwise
        /// events are dropped.
        /// </summary>
        public CdI(object owner, object context) : base(owner, context) {
            bool notSink = !(owner is CdC);
            if (!notSink) {
                eventSink = (CdC)owner;
            }

            Reset();
        }
        /// <summary>
        /// Returns every setting to its default: limits to -1 (no limit sent), SimpleUploadLimit to
        /// -1 so uploads are never split, and all strings and lists to empty. It is called from the
        /// constructor and after base.NN.
        /// </summary>
        private void Reset() {
            credentialsChanged = false;
            requestKind = 0;
            G = -1;
            lastListKind = -1;
            listWithMetadata = false;
            maxAppKeyResults = -1;
            this.maxPartResults = -1;
            maxResults = -1;
            partNumber = 0;
            emr = true;
            sendMetadataOnCopy = false;
            esu = -1L;
            resendingPart = false;
            account.n();
            apiUrl.v();
            extraValue.v();
            appKeys.Clear();
            applicationKey.v();
            applicationKeyId.v();
            authToken.v();
            uploadPartAuthToken.v();
            multipartFileId.v();
            uploadPartUrl.v();
            buckets.Clear();
            clientModifiedTime.v();
            contentType.v();
            delimiter.v();
            downloadAuthToken.v();
            downloadUrl.v();
            uploadData.h();
            nextMarker.v();
            files.Clear();
            ifRevision.v();
            metadata.Clear();
            extraText.v();
            parts.Clear();
            prefix.v();
            queryParams.Clear();
            otherHeaders.v();
            versionMarker.v();
        }

        /// <summary>
        /// Stores the application key. Replacing a key that was already set with a different one
        /// marks credentialsChanged, so the next authorization resets the fragment size and simple
        /// upload limit from the server's reply.
        /// </summary>
        public void n(string key) {
            bool unchanged = applicationKey.y() <= 0 || applicationKey.OF(key);
            if (!unchanged) {
                credentialsChanged = true;
            }

            applicationKey.A(key);
        }

        /// <summary>
        /// Same rule as the key setter, applied to the key id.
        /// </summary>
        public void B(string keyId) {
            bool unchanged = applicationKeyId.y() <= 0 || applicationKeyId.OF(keyId);
            if (!unchanged) {
                credentialsChanged = true;
            }

            applicationKeyId.A(keyId);
        }

        public CLQ F() {
            CLQ result = buckets;
            return result;
        }

        public void F(string value) {
            delimiter.A(value);
        }

        public string h() {
            string result = nextMarker.r();
            return result;
        }

        public void g(string value) {
            nextMarker.A(value);
        }

        public CLQ C() {
            CLQ result = files;
            return result;
        }

        public override int McP() {
            int result = G;
            return result;
        }

        /// <summary>
        /// Range check for FragmentSize: the value must be at least 5242880 (5 × 1024 × 1024). A
        /// smaller value throws 202 and leaves the current size unchanged.
        /// </summary>
        public override void ZN(int value) {
            bool valid = value >= 5242880 && !(value > int.MaxValue);
            if (!valid) {
                throw new IUF(202, "Valid values for FragmentSize are 5242880 to 2147483647, inclusive.");
            }

            G = value;
        }

        private int GetMaxAppKeyResults() {
            int result = maxAppKeyResults;
            return result;
        }

        private void SetMaxAppKeyResults(int value) {
            // -1 means no limit; otherwise 1 to 10000 inclusive, checked before storing.
            bool valid = (value == -1 || value >= 1) && !(value > 10000);
            if (!valid) {
                throw new IUF(202, "Valid values for MaxAppKeyResults are -1 or 1-10000 (inclusive).");
            }

            maxAppKeyResults = value;
        }

        private int GetMaxPartResults() {
            int result = this.maxPartResults;
            return result;
        }

        private void SetMaxPartResults(int value) {
            // -1 means no limit; otherwise 1 to 1000 inclusive.
            bool valid = (value == -1 || value >= 1) && !(value > 1000);
            if (!valid) {
                throw new IUF(202, "Valid values for MaxPartResults are -1 or 1-1000 (inclusive).");
            }

            this.maxPartResults = value;
        }

        private int GetMaxResults() {
            int result = maxResults;
            return result;
        }

        private void SetMaxResults(int value) {
            // -1 means ListFiles sends no maxFileCount; otherwise 1 to 10000 is sent as the page
            // size.
            bool valid = (value == -1 || value >= 1) && !(value > 10000);
            if (!valid) {
                throw new IUF(202, "Valid values for MaxResults are -1 or 1-10000 (inclusive).");
            }

            maxResults = value;
        }

        public string A() {
            string result = prefix.r();
            return result;
        }

        public void h(string value) {
            prefix.A(value);
        }

        /// <summary>
        /// Builds the ResumableUploadState string from the multipart file id and the next part
        /// number. The part URL and token are added when both are present, for example
        /// fileId&lt;#[|]#&gt;3&lt;#[|]#&gt;partUrl&lt;#[|]#&gt;partToken. With no upload in
        /// progress (part number 0 or no file id), the string is empty.
        /// </summary>
        public string e() {
            string state;
            bool flag = partNumber > 0 && multipartFileId.y() != 0;
            if (!flag) {
                state = "";
            } else {
                this.R.Ox(multipartFileId);
                this.R.B("<#[|]#>");
                this.R.h(partNumber);
                // The URL and token are written only as a pair, so the string has two or four
                // fields, the only counts v accepts.
                flag = uploadPartUrl.y() <= 0 || !(uploadPartAuthToken.y() > 0);
                if (!flag) {
                    this.R.B("<#[|]#>");
                    this.R.B(uploadPartUrl.r());
                    this.R.B("<#[|]#>");
                    this.R.B(uploadPartAuthToken.r());
                }

                state = this.R.r();
            }

            return state;
        }

        /// <summary>
        /// Restores a multipart upload from a string made by e. A field count other than two or
        /// four, or a part number that is not positive, throws 202. With two fields the part URL
        /// and token are left as they are; UploadLargeFile fetches new ones when they are empty.
        /// </summary>
        public void v(string state) {
            KUO items = new KUO();
            n(state, "<#[|]#>", items);
            bool valid = items.w() == 2 || items.w() == 4;
            if (!valid) {
                throw new IUF(202, "Invalid ResumableUploadState value.");
            }

            multipartFileId.A(items.B(0));
            partNumber = items.I(1);
            valid = partNumber > 0;
            if (!valid) {
                throw new IUF(202, "Invalid ResumableUploadState value.");
            }

            // Only the four-field form carries the part upload URL and token.
            valid = !(items.w() == 4);
            if (!valid) {
                uploadPartUrl.A(items.B(2));
                uploadPartAuthToken.A(items.B(3));
            }
        }

        public long s() {
            long result = esu;
            return result;
        }

        /// <summary>
        /// Values below -1 throw 202. -1 disables splitting; 0 or more is the size above which
        /// uploads are split.
        /// </summary>
        public void D(long value) {
            bool valid = value >= -1L;
            if (!valid) {
                throw new IUF(202, "Invalid SimpleUploadLimit value.");
            }

            esu = value;
        }

        public string L() {
            string result = versionMarker.r();
            return result;
        }

        /// <summary>
        /// Base state is reset first, then this class's own settings.
        /// </summary>
        public override void NN() {
            base.NN();
            Reset();
        }

        /// <summary>
        /// Gets or sets a named config. For each known name, setting.u() being true makes it a read
        /// that returns the current value as text. Otherwise the value carried by setting is stored
        /// and an empty string is returned. Unknown names go to base.NP.
        /// </summary>
        protected internal override string NP(KWA setting) {
            // APIURL and URL are two names for the same value.
            bool flag = !setting.y("APIURL") && !setting.y("URL");
            if (!flag) {
                flag = !setting.u();
                if (!flag) {
                    return apiUrl.r();
                }

                apiUrl.A(setting.D());
            } else {
                // APIVersion is read-only: a read returns v2. A write matches none of the names
                // below and ends at base.NP.
                flag = !setting.y("APIVersion") || !setting.u();
                if (!flag) {
                    return "v2";
                }

                flag = !setting.y("ClientModifiedTime");
                if (!flag) {
                    flag = !setting.u();
                    if (!flag) {
                        return clientModifiedTime.r();
                    }

                    clientModifiedTime.A(setting.D());
                } else {
                    flag = !setting.y("DownloadAuthToken");
                    if (!flag) {
                        flag = !setting.u();
                        if (!flag) {
                            return downloadAuthToken.r();
                        }

                        downloadAuthToken.A(setting.D());
                    } else {
                        flag = !setting.y("DownloadURL");
                        if (!flag) {
                            flag = !setting.u();
                            if (!flag) {
                                return downloadUrl.r();
                            }

                            downloadUrl.A(setting.D());
                        } else {
                            flag = !setting.y("FragmentSize");
                            if (!flag) {
                                flag = !setting.u();
                                if (!flag) {
                                    return string.Concat(McP());
                                }

                                // Writes go through ZN, so an out-of-range size throws 202 and
                                // leaves the old value.
                                ZN(setting.o());
                            } else {
                                flag = !setting.y("IfRevision");
                                if (!flag) {
                                    flag = !setting.u();
                                    if (!flag) {
                                        return ifRevision.r();
                                    }

                                    ifRevision.A(setting.D());
                                } else {
                                    flag = !setting.y("ListWithMetadata");
                                    if (!flag) {
                                        flag = !setting.u();
                                        if (!flag) {
                                            // Boolean configs read back as the text True or False.
                                            return listWithMetadata ? "True" : "False";
                                        }

                                        listWithMetadata = setting.r();
                                    } else {
                                        flag = !setting.y("MaxAppKeyResults");
                                        if (!flag) {
                                            flag = !setting.u();
                                            if (!flag) {
                                                return string.Concat(GetMaxAppKeyResults());
                                            }

                                            SetMaxAppKeyResults(setting.o());
                                        } else {
                                            flag = !setting.y("MaxPartResults");
                                            if (!flag) {
                                                flag = !setting.u();
                                                if (!flag) {
                                                    return string.Concat(GetMaxPartResults());
                                                }

                                                SetMaxPartResults(setting.o());
                                            } else {
                                                flag = !setting.y("MaxResults");
                                                if (!flag) {
                                                    flag = !setting.u();
                                                    if (!flag) {
                                                        return string.Concat(GetMaxResults());
                                                    }

                                                    SetMaxResults(setting.o());
                                                } else {
                                                    flag = !setting.y("ResumableUploadState");
                                                    if (!flag) {
                                                        flag = !setting.u();
                                                        if (!flag) {
                                                            return e();
                                                        }

                                                        // Writing ResumableUploadState calls v, which
                                                        // validates the string and restores the upload
                                                        // fields.
                                                        v(setting.D());
                                                    } else {
                                                        flag = !setting.y("SendMetadataOnCopy");
                                                        if (!flag) {
                                                            flag = !setting.u();
                                                            if (!flag) {
                                                                return sendMetadataOnCopy ? "True" : "False";
                                                            }

                                                            sendMetadataOnCopy = setting.r();
                                                        } else {
                                                            flag = !setting.y("SimpleUploadLimit");
                                                            if (!flag) {
                                                                flag = !setting.u();
                                                                if (!flag) {
                                                                    return string.Concat(s());
                                                                }

                                                                // Goes through D, which rejects values below -1.
                                                                D(setting.x());
                                                            } else {
                                                                return base.NP(setting);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached only after a successful write.
            return "";
        }

        /// <summary>
        /// Cancels an unfinished large file by its id, authorizing first if no token is held.
        /// </summary>
        public void s(string fileId) {
            EnsureAuthorized();
            h(fileId, "MultipartFileId must be specified when calling this method.", true);
            IGF url = new IGF();
            BuildApiUrl("b2_cancel_large_file", url);
            js("fileId", fileId);
            g(url.r(), 1, "");
        }

        /// <summary>
        /// Authorizes the account with the key id and key; both must be set. requestKind -1 keeps
        /// MW from attaching authToken and matches no case in Mcc, so an auth failure here gives
        /// code 700 without clearing anything. ParseAuthorization then reads the URLs, token and
        /// limits from the reply.
        /// </summary>
        public void x() {
            jM(applicationKeyId.r(), "The ApplicationKeyId property must be set before calling this method.");
            jM(applicationKey.r(), "The ApplicationKey property must be set before calling this method.");
            rI(0);
            base.ZH(applicationKeyId.r());
            base.ZK(applicationKey.r());
            requestKind = -1;
            g("https://api.backblazeb2.com/b2api/v2/b2_authorize_account", 1, "");
            ParseAuthorization();
        }

        /// <summary>
        /// Finishes a large file. It lists every uploaded part first, then sends their SHA1 values
        /// in listed order as partSha1Array. emo stays true across these requests so MW skips its
        /// Kx call after each one; the finally block restores it.
        /// </summary>
        public void o(string fileId) {
            EnsureAuthorized();
            h(fileId, "MultipartFileId must be specified when calling this method.", true);
            try {
                emo = true;
                Kx();
                CLQ partList = new CLQ();
                R.v();
                // The buffer passed as nextPart is the paging cursor. ListParts fills it with the
                // next part number and empties it after the last page, which ends the loop.
                do {
                    // report is false, so no part events are raised. partList is then cleared only
                    // on the first page, while the cursor is empty, and later pages append to it.
                    ListParts(fileId, 1000, false, partList, R);
                } while (R.y() > 0);

                IGF url = new IGF();
                BuildApiUrl("b2_finish_large_file", url);
                base.x();
                erz.OC();
                F("fileId", fileId);
                erz.T("partSha1Array");
                erz.Oj();
                foreach (CdF part in partList) {
                    erz.tq(part.u(), 2);
                }

                erz.OQ();
                erz.OI();
                g(url.r(), 2, erz.F());
            } finally {
                emo = false;
                McU();
            }
        }

        /// <summary>
        /// Copies a file and returns the new file's id. The copy replaces metadata only when
        /// SendMetadataOnCopy is true and a content type, modified time or metadata item is set;
        /// the content type then defaults to b2/x-auto. In every other case the directive is COPY.
        /// </summary>
        public string B(string srcFileId, string destBucketId, string destFileName) {
            EnsureAuthorized();
            h(srcFileId, "SrcFileId must be specified when calling this method.", true);
            h(destFileName, "DestFileName must be specified when calling this method.", true);
            IGF url = new IGF();
            BuildApiUrl("b2_copy_file", url);
            base.x();
            erz.OC();
            F("sourceFileId", srcFileId);
            j("destinationBucketId", destBucketId, 2);
            F("fileName", destFileName);
            j("range", emf.r(), 2);
            if (sendMetadataOnCopy && (contentType.y() > 0 || clientModifiedTime.y() > 0 || metadata.Count > 0)) {
                F("metadataDirective", "REPLACE");
                F("contentType", contentType.y() > 0 ? contentType.r() : "b2/x-auto");
                WriteFileInfo("fileInfo", false);
            }
            else {
                F("metadataDirective", "COPY");
            }

            erz.OI();
            g(url.r(), 2, erz.F());
            I("/json/fileId");
            string newFileId = o();
            return newFileId;
        }

        /// <summary>
        /// Creates a bucket and returns its id. When Mcf reports 0 for bucketType, allPrivate is
        /// used. Metadata items are sent as bucketInfo.
        /// </summary>
        public string k(string bucketName, string bucketType) {
            EnsureAuthorized();
            h(bucketName, "BucketName must be specified when calling this method.", true);
            if (Mcf(bucketType) == 0) {
                bucketType = "allPrivate";
            }

            IGF url = new IGF();
            BuildApiUrl("b2_create_bucket", url);
            base.x();
            erz.OC();
            F("accountId", account.B());
            F("bucketName", bucketName);
            F("bucketType", bucketType);
            WriteFileInfo("bucketInfo", false);
            erz.OI();
            g(url.r(), 2, erz.F());
            I("/json/bucketId");
            string bucketId = o();
            return bucketId;
        }

        /// <summary>
        /// Deletes a bucket by id within the authorized account.
        /// </summary>
        public void e(string bucketId) {
            EnsureAuthorized();
            h(bucketId, "BucketId must be specified when calling this method.", true);
            IGF url = new IGF();
            BuildApiUrl("b2_delete_bucket", url);
            js("accountId", account.B());
            js("bucketId", bucketId);
            g(url.r(), 1, "");
        }

        /// <summary>
        /// Deletes every version stored under an exact file name. All matching ids are collected
        /// across pages first, then one delete request is sent per id, walking the list from its
        /// end. emo is held true for the whole sequence.
        /// </summary>
        public void y(string bucketId, string fileName) {
            EnsureAuthorized();
            h(bucketId, "BucketId must be specified when calling this method.", true);
            h(fileName, "FileName must be specified when calling this method.", true);
            try {
                emo = true;
                Kx();
                // Get a list of the file ids with the specified name ...
                KUO fileIds = new KUO();
                IGF url = new IGF();
                ListFileVersionIds(bucketId, fileName, fileIds);
                // Now delete all file ids associated with the file name ...
                BuildApiUrl("b2_delete_file_version", url);
                for (int i = fileIds.w() - 1; i >= 0; --i) {
                    js("fileName", fileName);
                    js("fileId", fileIds.B(i));
                    g(url.r(), 1, "");
                }
            } finally {
                emo = false;
                McU();
            }
        }

        /// <summary>
        /// The delete call needs both name and id, so the file's info is fetched first to get its
        /// name.
        /// </summary>
        public void tn(string fileId) {
            EnsureAuthorized();
            h(fileId, "FileId must be specified when calling this method.", true);
            try {
                emo = true;
                Kx();
                CdB info = new CdB();
                // Get the file's information ...
                GetFileInfo(fileId, info);
                // Now delete the file ...
                IGF url = new IGF();
                BuildApiUrl("b2_delete_file_version", url);
                js("fileName", info.Q());
                js("fileId", fileId);
                g(url.r(), 1, "");
            } finally {
                emo = false;
                McU();
            }
        }

        /// <summary>
        /// Downloads a file by bucket and file name. Without an auth token there are three cases.
        /// DownloadAuthToken without DownloadURL throws 202. DownloadURL without a token authorizes
        /// only if a key or key id is set, and throws 202 otherwise. Neither set authorizes. With
        /// both set, the download proceeds with the download token and no authorization.
        /// </summary>
        public void w(string bucketName, string fileName) {
            if (authToken.y() == 0) {
                if (downloadAuthToken.y() > 0 && downloadUrl.y() == 0) {
                    throw new IUF(202, "The DownloadURL config must be set if the DownloadAuthToken config is set.");
                }

                if (downloadAuthToken.y() == 0 && downloadUrl.y() > 0) {
                    if (applicationKeyId.y() == 0 && applicationKey.y() == 0) {
                        throw new IUF(202, "The DownloadAuthToken config must be set if the DownloadURL config is set.");
                    }

                    x();
                }

                if (downloadAuthToken.y() == 0 && downloadUrl.y() == 0) {
                    x();
                }
            }
            else {
                // With an auth token already held, the download URL must exist, from authorization
                // or from config.
                if (downloadUrl.y() == 0) {
                    throw new IUF(202, "The DownloadURL config cannot be empty; call Authorize() or set it manually.");
                }
            }

            h(bucketName, "BucketName must be specified when calling this method.", true);
            h(fileName, "FileName must be specified when calling this method.", true);
            // Construct the URL ...
            IGF url = new IGF();
            url.A(downloadUrl.r());
            url.B("/file/");
            url.Fj(bucketName);
            url.L('/');
            url.Fj(fileName);
            // requestKind 1 makes an auth error on the separate download token raise 701 instead
            // of clearing the account token.
            if (downloadAuthToken.y() > 0) {
                requestKind = 1;
            }

            DownloadFile(url.r(), downloadAuthToken.y() > 0 ? downloadAuthToken.r() : authToken.r());
        }

        /// <summary>
        /// Lists the account's buckets and replaces the bucket list. bucketInfo entries raise
        /// metadata events only when ListWithMetadata is true, and are not stored (keepInfo false).
        /// </summary>
        public void OB() {
            EnsureAuthorized();
            IGF url = new IGF();
            BuildApiUrl("b2_list_buckets", url);
            js("accountId", account.B());
            jX("bucketId", account.F());
            g(url.r(), 1, "");
            buckets.Clear();
            ParseBuckets(listWithMetadata, false);
        }

        /// <summary>
        /// Lists file names (kind 0) in a bucket, resuming from the stored marker if the previous
        /// listing was also of this kind.
        /// </summary>
        public void tB(string bucketId) {
            EnsureAuthorized();
            h(bucketId, "BucketId must be specified when calling this method.", true);
            ListFiles(0, bucketId);
        }

        /// <summary>
        /// Lists file versions (kind 2), resuming from the stored version marker under the same
        /// rule.
        /// </summary>
        public void tF(string bucketId) {
            EnsureAuthorized();
            h(bucketId, "BucketId must be specified when calling this method.", true);
            ListFiles(2, bucketId);
        }

        /// <summary>
        /// Starts a large file with the content type (default b2/x-auto) and metadata, and returns
        /// the new file id that parts are uploaded against.
        /// </summary>
        public string j(string bucketId, string fileName) {
            EnsureAuthorized();
            h(bucketId, "BucketId must be specified when calling this method.", true);
            h(fileName, "FileName must be specified when calling this method.", true);
            IGF url = new IGF();
            BuildApiUrl("b2_start_large_file", url);
            base.x();
            erz.OC();
            F("bucketId", bucketId);
            F("fileName", fileName);
            F("contentType", contentType.y() > 0 ? contentType.r() : "b2/x-auto");
            WriteFileInfo("fileInfo", false);
            erz.OI();
            g(url.r(), 2, erz.F());
            I("/json/fileId");
            string fileId = o();
            return fileId;
        }

        /// <summary>
        /// Uploads the current data and returns the new file id. When SimpleUploadLimit is not -1
        /// and the data size is greater than it, UploadLargeFile is used instead. For example, with
        /// a limit of 10 MB, 12 MB goes multipart while exactly 10 MB stays a single upload.
        /// </summary>
        public string o(string bucketId, string fileName) {
            EnsureAuthorized();
            h(bucketId, "BucketId must be specified when calling this method.", true);
            h(fileName, "FileName must be specified when calling this method.", true);
            if (esu != -1L) {
                No();
                long size = KC(uploadData);
                if (size > esu) {
                    string largeFileId = UploadLargeFile(bucketId, fileName, size);
                    return largeFileId;
                }
            }

            try {
                emo = true;
                Kx();

                IGF uploadUrl = new IGF();
                IGF uploadAuthToken = new IGF();
                IGF encoded = new IGF();
                GetUploadUrl(bucketId, false, uploadUrl, uploadAuthToken);
                encoded.Fj(fileName);
                // The file name and each metadata value pass through Fj before being set as
                // headers.
                base.A("X-Bz-File-Name", encoded.r());
                base.ZG(contentType.y() > 0 ? contentType.r() : "b2/x-auto");
                // The modified time goes out as the src_last_modified_millis info header, matching
                // the fileInfo key used for JSON requests.
                base.w("X-Bz-Info-src_last_modified_millis", clientModifiedTime.r());
                // Each metadata item becomes a header named X-Bz-Info- plus its name.
                foreach (CdO item in metadata) {
                    R.A("X-Bz-Info-");
                    R.B(item.D());
                    encoded.v();
                    encoded.Fj(item.k());
                    base.A(R.r(), encoded.r());
                }

                // requestKind 2 makes an auth or busy error raise 702.
                requestKind = 2;
                UploadData(uploadUrl.r(), uploadAuthToken.r(), true);
            } finally {
                emo = false;
                McU();
            }

            // The new id is read from the reply left by UploadData, after the finally block has
            // restored emo and called McU.
            I("/json/fileId");
            string newFileId = o();
            return newFileId;
        }

        /// <summary>
        /// Writes a JSON object under name from the metadata items. The modified time is added only
        /// when name passes the fileInfo comparison and a time is set. The object is omitted when
        /// always is false and there is nothing to write.
        /// </summary>
        private void WriteFileInfo(string name, bool always) {
            bool addModifiedTime = ((CtB)this).k("fileInfo", name) == 0 && clientModifiedTime.y() > 0;
            if (always || metadata.Count != 0 || addModifiedTime) {
                erz.T(name);
                erz.OC();
                if (addModifiedTime) {
                    F("src_last_modified_millis", clientModifiedTime.r());
                }

                foreach (CdO item in metadata) {
                    F(item.D(), item.k());
                }

                erz.OI();
            }
        }

        /// <summary>
        /// Authorizes only when no token is held. Mcc clears authToken after an auth error on an
        /// API call (requestKind 0), so the next operation authorizes again.
        /// </summary>
        private void EnsureAuthorized() {
            if (authToken.y() == 0) {
                x();
            }
        }

        /// <summary>
        /// Builds the endpoint as the apiUrl value followed by /b2api/v2/ and the operation, for
        /// example &lt;apiUrl&gt;/b2api/v2/b2_list_buckets.
        /// </summary>
        private void BuildApiUrl(string operation, IGF url) {
            url.A(apiUrl.r());
            url.B("/b2api/");
            url.B("v2");
            url.L('/');
            url.B(operation);
        }

        /// <summary>
        /// Sends a download request with the given token and a Range header built by Km. NF runs in
        /// the finally block even when the request throws, before the received data is passed to g
        /// with uploadData.
        /// </summary>
        private void DownloadFile(string url, string token) {
            Km(R);
            base.w("Range", R.r());
            try {
                Kv(true);
                KA(true);
                base.Za(token);
                j(url, 1, "", false);
            } finally {
                NF();
            }

            g(uploadData, true);
        }

        /// <summary>
        /// Reports whether a request of kind 3 to the file's download URL completes. Any IUF yields
        /// false, including the auth, busy and server errors raised by Mcc. It neither authorizes
        /// nor sets a token itself.
        /// </summary>
        protected internal bool A(string bucketName, string fileName) {
            IGF url = new IGF();
            url.A(downloadUrl.r());
            url.B("/file/");
            url.Fj(bucketName);
            url.L('/');
            url.Fj(fileName);
            try {
                g(url.r(), 3, "");
                return true;
            } catch (IUF) {
                return false;
            }
        }

        /// <summary>
        /// Writes the SHA1 of the file at path, or of data when path is empty, into hash.
        /// </summary>
        private void ComputeSha1(string path, KWZ data, IGF hash) {
            g("sha1", path, data, uploadData, false, false, hash);
        }

        /// <summary>
        /// Fetches one file's details by id and fills info from the JSON root.
        /// </summary>
        private void GetFileInfo(string fileId, CdB info) {
            IGF url = new IGF();
            BuildApiUrl("b2_get_file_info", url);
            js("fileId", fileId);
            // Result is JSON that contains all file information...
            g(url.r(), 1, "");
            ParseFileInfo("/json", info);
        }

        /// <summary>
        /// Shared listing for kind 0 (file names), kind 1 (unfinished large files) and kind 2 (file
        /// versions). It resumes only when the previous call had the same kind and that kind's
        /// marker is non-empty. A name prefix from the authorization fills an empty prefix, and the
        /// value stays stored for later calls.
        /// </summary>
        private void ListFiles(int kind, string bucketId) {
            IGF url = new IGF();
            bool resume = lastListKind == kind && (kind == 2 ? versionMarker.y() > 0 : nextMarker.y() > 0);
            if (Mcf(account.g()) > 0 && prefix.y() == 0) {
                prefix.A(account.g());
            }

            js("bucketId", bucketId);
            // Unfinished large file listing calls the parameter namePrefix; the other kinds call
            // it prefix.
            jX(kind == 1 ? "namePrefix" : "prefix", prefix.r());
            switch (kind) {
                case 0:
                    BuildApiUrl("b2_list_file_names", url);
                    jX("delimiter", delimiter.r());
                    s(maxResults != -1, "maxFileCount", maxResults);
                    if (resume) {
                        js("startFileName", nextMarker.r());
                    }

                    break;

                case 1:
                    BuildApiUrl("b2_list_unfinished_large_files", url);
                    if (resume) {
                        js("startFileId", nextMarker.r());
                    }

                    break;

                case 2:
                    BuildApiUrl("b2_list_file_versions", url);
                    jX("delimiter", delimiter.r());
                    s(maxResults != -1, "maxFileCount", maxResults);
                    // VersionedFileName is a string with the format "fileName<#[|]#>fileId"...
                    if (resume) {
                        KUO markers = new KUO();
                        n(versionMarker.r(), "<#[|]#>", markers);
                        js("startFileName", markers.B(0));
                        e(markers.w() == 2, "startFileId", markers.B(1));
                    }

                    break;
            }

            g(url.r(), 1, "");
            // Results are appended only when elv is set and this call continues the previous
            // listing; otherwise the file list is replaced.
            if (!(elv && lastListKind == kind && resume)) {
                files.Clear();
            }

            ParseFiles();
            switch (kind) {
                case 0:
                    if (!y("/json/nextFileName", true, nextMarker)) {
                        nextMarker.v();
                    }

                    break;

                case 1:
                    if (!y("/json/nextFileId", true, nextMarker)) {
                        nextMarker.v();
                    }

                    break;

                case 2:
                    // The next version marker is the next file name, joined with <#[|]#> and the
                    // next file id when that id is present. Without a next name, the marker is
                    // cleared and the listing is finished.
                    if (y("/json/nextFileName", true, versionMarker)) {
                        if (C("/json/nextFileId") && !base.s()) {
                            versionMarker.B("<#[|]#>");
                            versionMarker.B(o());
                        }
                    }
                    else {
                        versionMarker.v();
                    }

                    break;
            }

            lastListKind = kind;
        }

        /// <summary>
        /// Collects the ids of every version whose name equals fileName exactly. It fetches pages
        /// of up to 10000 until the reply has neither a next name nor a next id.
        /// </summary>
        private void ListFileVersionIds(string bucketId, string fileName, KUO fileIds) {
            IGF url = new IGF();
            IGF startFileName = new IGF();
            IGF startFileId = new IGF();
            BuildApiUrl("b2_list_file_versions", url);

            // The list may run across pages, we need to get everything with the *exact* file name...
            do {
                js("bucketId", bucketId);
                jQ("maxFileCount", 10000);
                js("prefix", fileName);
                jX("startFileName", startFileName.r());
                jX("startFileId", startFileId.r());
                g(url.r(), 1, "");
                I("/json/files");
                for (int count = u(), i = 1; i <= count; ++i) {
                    C("/json/files", i, "/fileName");
                    // Other files that only share the prefix are skipped...
                    if (((CtB)this).k(fileName, o()) == 0) {
                        C("/json/files", i, "/fileId");
                        fileIds.h(o());
                    }
                }

                if (!y("/json/nextFileName", true, startFileName)) {
                    startFileName.v();
                }

                if (!y("/json/nextFileId", true, startFileId)) {
                    startFileId.v();
                }
            } while (startFileName.y() > 0 || startFileId.y() > 0);
        }

        /// <summary>
        /// Fetches one page of parts starting at nextPart, then sets nextPart to the next part
        /// number from the reply, or empties it when there is none. The list is kept for appending
        /// when reporting is off or elv is set and this is not the first page; otherwise it is
        /// cleared first.
        /// </summary>
        private void ListParts(string fileId, int maxCount, bool report, CLQ partList, IGF nextPart) {
            IGF url = new IGF();
            BuildApiUrl("b2_list_parts", url);
            js("fileId", fileId);
            s(nextPart.y() > 0, "startPartNumber", nextPart.w());
            s(maxCount != -1, "maxPartCount", maxCount);
            g(url.r(), 1, "");
            if (!((!report || elv) && nextPart.y() > 0)) {
                partList.Clear();
            }

            ParseParts(report, partList);
            if (!y("/json/nextPartNumber", true, nextPart)) {
                nextPart.v();
            }
        }

        /// <summary>
        /// Reads the authorization reply. apiUrl and downloadUrl are required, and error 600 is
        /// thrown if either is missing. It stores the account id, any allowed bucket and name
        /// prefix, the token, the capabilities joined with commas, and the part sizes.
        /// </summary>
        private void ParseAuthorization() {
            if (!r("/json/apiUrl", apiUrl) || !r("/json/downloadUrl", downloadUrl)) {
                throw new IUF(600, "The server's response did not include the required information.");
            }

            if (C("/json/accountId")) {
                account.v(o());
            }

            if (C("/json/allowed/bucketId") && !base.s()) {
                account.o(o());
            }

            if (C("/json/allowed/bucketName") && !base.s()) {
                account.m(o());
            }

            if (C("/json/allowed/namePrefix") && !base.s()) {
                account.y(o());
            }

            if (C("/json/authorizationToken")) {
                account.j(o());
                authToken.A(o());
            }

            if (C("/json/allowed/capabilities")) {
                KUO capabilities = new KUO();
                r(capabilities);
                r(capabilities, ",", R);
                account.p(R.r());
            }

            if (C("/json/absoluteMinimumPartSize")) {
                account.Q(base.e());
            }

            if (C("/json/recommendedPartSize")) {
                long partSize = base.e();
                account.x(partSize);
                // The recommended size becomes FragmentSize only if none is set yet (-1) or the
                // credentials changed. It is capped at int.MaxValue, and the simple upload limit
                // becomes twice it, so a 100000000 recommendation sets the limit to 200000000.
                // When this branch runs, any earlier SimpleUploadLimit is replaced.
                if (G == -1 || credentialsChanged) {
                    G = partSize > int.MaxValue ? int.MaxValue : (int)partSize;

                    esu = 2L*partSize;
                    credentialsChanged = false;
                }
            }
        }

        /// <summary>
        /// Adds each bucket in the reply to the bucket list and raises qq for it. With withInfo,
        /// each bucketInfo entry raises metadata events. It is stored in the metadata list only
        /// when keepInfo is true.
        /// </summary>
        private void ParseBuckets(bool withInfo, bool keepInfo) {
            I("/json/buckets");
            IGF path = new IGF();
            int count = u();
            for (int i = 1; i <= count; ++i) {
                e("/json/buckets", i);
                path.A(base.h());
                CtZ bucket = new CtZ();
                if (n(path.r(), "/bucketId")) {
                    bucket.L(o());
                }

                if (n(path.r(), "/bucketType")) {
                    bucket.u(o());
                }

                if (n(path.r(), "/bucketName")) {
                    bucket.s(o());
                }

                if (n(path.r(), "/revision")) {
                    bucket.k(base.e());
                }

                buckets.Add(bucket);
                qq(bucket.F(), bucket.C(), bucket.h(), bucket.I());
                if (withInfo && n(path.r(), "/bucketInfo") && u() > 0) {
                    path.A(base.h());
                    ParseMetadata(path.r(), bucket.F(), "", keepInfo ? metadata : null);
                }
            }
        }

        /// <summary>
        /// Adds each file in the reply to the file list and raises J for it. With ListWithMetadata,
        /// each fileInfo entry also raises metadata events keyed by file name and id, without being
        /// stored.
        /// </summary>
        private void ParseFiles() {
            I("/json/files");
            IGF path = new IGF();
            int count = u();
            for (int i = 1; i <= count; ++i) {
                e("/json/files", i);
                path.A(base.h());
                CdB info = new CdB();
                ParseFileInfo(path.r(), info);
                files.Add(info);
                J(info.w(), info.Q(), info.e(), info.r(), info.m(), info.h(), info.o(), info.C(), info.A());
                if (listWithMetadata && n(path.r(), "/fileInfo") && u() > 0) {
                    path.A(base.h());
                    ParseMetadata(path.r(), info.e(), info.w(), null);
                }
            }
        }

        /// <summary>
        /// Fills info from the JSON object at path; fields absent from the reply are left as they
        /// were. Several string fields are skipped when base.s() is true after the lookup.
        /// </summary>
        private void ParseFileInfo(string path, CdB info) {
            if (n(path, "/bucketId")) {
                info.Q(o());
            }

            if (n(path, "/contentType") && !base.s()) {
                info.j(o());
            }

            if (n(path, "/uploadTimestamp")) {
                info.s(base.e());
            }

            if (n(path, "/fileId") && !base.s()) {
                info.h(o());
            }

            if (n(path, "/action")) {
                info.D(o());
            }

            if (n(path, "/contentMd5") && !base.s()) {
                info.g(o());
            }

            if (n(path, "/fileInfo/src_last_modified_millis") && !base.s()) {
                info.I(base.e());
            }

            if (n(path, "/fileName")) {
                info.e(o());
            }

            // A contentSha1 that matches none is not stored.
            if (n(path, "/contentSha1") && !base.s() && ((CtB)this).y("none", o()) != 0) {
                info.A(o());
            }

            if (n(path, "/contentLength")) {
                info.v(base.e());
            }
        }

        /// <summary>
        /// Walks the entries of the JSON object at path. Each name and value pair is stored in
        /// target when one is given, and raised as a qW event when Mcf reports ownerId as
        /// non-empty.
        /// </summary>
        private void ParseMetadata(string path, string ownerId, string fileId, CLQ target) {
            bool report = Mcf(ownerId) > 0;
            I(path);
            int count = u();
            for (int i = 1; i <= count; ++i) {
                e(path, i);
                if (target != null) {
                    CdO item = new CdO();
                    item.L(base.B());
                    item.j(o());
                    target.Add(item);
                }

                if (report) {
                    qW(ownerId, fileId, base.B(), o());
                }
            }
        }

        /// <summary>
        /// Builds a CdF per entry of the parts array and appends it to partList. With report, an Ml
        /// event is raised for each part.
        /// </summary>
        private void ParseParts(bool report, CLQ partList) {
            I("/json/parts");
            IGF path = new IGF();
            int count = u();
            for (int i = 1; i <= count; ++i) {
                e("/json/parts", i);
                path.A(base.h());
                CdF part = new CdF();
                if (n(path.r(), "/uploadTimestamp")) {
                    part.n(base.e());
                }

                if (n(path.r(), "/contentMd5") && !base.s()) {
                    part.B(o());
                }

                if (n(path.r(), "/partNumber")) {
                    part.T(base.I());
                }

                if (n(path.r(), "/contentSha1")) {
                    part.x(o());
                }

                if (n(path.r(), "/contentLength")) {
                    part.n(base.e());
                }

                partList.Add(part);
                if (report) {
                    Ml(part.j(), part.w(), part.Q(), part.y(), part.u());
                }
            }
        }

        /// <summary>
        /// The same url buffer first holds the API endpoint for the request, then is overwritten
        /// with the uploadUrl from the reply. A part upload URL is requested by file id, a
        /// whole-file URL by bucket id.
        /// </summary>
        private void GetUploadUrl(string id, bool forPart, IGF url, IGF token) {
            BuildApiUrl(forPart ? "b2_get_upload_part_url" : "b2_get_upload_url", url);
            js(forPart ? "fileId" : "bucketId", id);
            g(url.r(), 1, "");
            I("/json/uploadUrl");
            url.A(o());
            I("/json/authorizationToken");
            token.A(o());
        }

        /// <summary>
        /// Uploads data as a large file and returns its id. When no multipart file id is stored, a
        /// new large file is started at part 1; a stored id, for example from ResumableUploadState,
        /// resumes the earlier upload. Parts are sent only while emg, which UploadPart increases by
        /// each part's length, is below the total size.
        /// </summary>
        private string UploadLargeFile(string bucketId, string fileName, long size) {
            IGF tempPath = new IGF();
            bool usesTempFile = false;
            try {
                emo = true;
                Kx();
                bool resuming = multipartFileId.y() > 0;
                if (!resuming) {
                    multipartFileId.A(j(bucketId, fileName));
                    partNumber = 1; // Part numbers must start at one ...
                }

                if (emg < size) {
                    // The data may first be copied to a temporary file, and the size is then
                    // measured again from that file. The finally block deletes it.
                    if ((size > 0 || eml != null) && Np()) {
                        KF(tempPath);
                        Q(tempPath.r(), true, uploadData, eml);
                        usesTempFile = true;
                        size = Kh(tempPath.r());
                    }

                    // A part URL and token restored from ResumableUploadState are reused; they are
                    // fetched only when missing.
                    if (uploadPartUrl.y() == 0 || uploadPartAuthToken.y() == 0) {
                        GetUploadUrl(multipartFileId.r(), true, uploadPartUrl, uploadPartAuthToken);
                    }

                    j(size, uploadData, tempPath.r());
                }

                // The resume state is cleared only after finishing succeeds. If finishing throws,
                // ResumableUploadState still describes the upload. The id is copied out before
                // being cleared.
                o(multipartFileId.r());
                R.A(multipartFileId.r());
                emg = 0L;
                partNumber = 0;
                uploadPartUrl.v();
                uploadPartAuthToken.v();
                multipartFileId.v();
                string fileId = R.r();
                return fileId;
            } finally {
                emo = false;
                if (usesTempFile) {
                    Kr(tempPath.r());
                }

                McU();
            }
        }

        /// <summary>
        /// Sends one whole-file upload: an optional temporary copy, a SHA1 header, the token, then
        /// the request. Kj chooses between sending the data bytes and an empty body. The temporary
        /// file is deleted in the finally block even on failure.
        /// </summary>
        private void UploadData(string url, string token, bool useTempFile) {
            No();
            IGF tempPath = new IGF();
            bool usesTempFile = false;
            long size = KC(uploadData);
            if (useTempFile && (size > 0 || eml != null) && Np()) {
                KF(tempPath);
                Q(tempPath.r(), true, uploadData, eml);
                usesTempFile = true;
                size = Kh(tempPath.r());
            }
            try {
                Kx(size);
                // The hash is taken from the temporary file path, which stays empty when no copy
                // was made.
                ComputeSha1(tempPath.r(), null, R);
                base.A("X-Bz-Content-Sha1", R.r());
                base.Za(token);
                bool sendData = Kj(tempPath.r());
                if (sendData) {
                    MW(url, 2, uploadData.j(), uploadData.D(), true);
                }
                else {
                    g(url, 2, "");
                }
            } finally {
                Nm();
                if (usesTempFile) {
                    Kr(tempPath.r());
                }
            }
        }

        /// <summary>
        /// Uploads one part, hashing it first. A 702 error (auth failure on the part token, or a
        /// busy or unavailable server) triggers one retry with a new part URL and token. The same
        /// hash and part number are reused, since UploadPart increases partNumber only after a send
        /// returns. A second failure, or any other code, is rethrown.
        /// </summary>
        protected internal override void bU(KWZ data, long offset) {
            IGF hash = new IGF();
            try {
                try {
                    ComputeSha1("", data, hash);
                    UploadPart(data, hash.r());
                } catch (IUF err) {
                    if (err.e() == 702) {
                        // While resendingPart is set, McU clears only the header and query lists,
                        // not the rest of the base state.
                        resendingPart = true;
                        McU();
                        GetUploadUrl(multipartFileId.r(), true, uploadPartUrl, uploadPartAuthToken);
                        UploadPart(data, hash.r());
                    }
                    else {
                        throw;
                    }
                }
            } finally {
                resendingPart = false;
                McU();
            }
        }

        /// <summary>
        /// requestKind 3 makes Mcc clear the part URL and token on an auth error, so the retry in
        /// bU fetches new ones.
        /// </summary>
        private void UploadPart(KWZ data, string hash) {
            requestKind = 3;
            base.Za(uploadPartAuthToken.r());
            v("X-Bz-Part-Number", partNumber);
            base.A("X-Bz-Content-Sha1", hash);
            MW(uploadPartUrl.r(), 2, data.j(), data.D(), true);
            emg += data.D();
            partNumber++;
        }

        /// <summary>
        /// Builds the request URL. The queryParams entries come first, then the pairs found after ?
        /// in baseUrl are split on &amp; and =. Finally the URL is rebuilt from emn, with ? before
        /// the first entry and &amp; before the rest.
        /// </summary>
        private void BuildUrl(string baseUrl, IGF url) {
            url.A(baseUrl);
            url.j();
            for (int i = 0; i < queryParams.Count; ++i) {
                CjL param = (CjL)queryParams[i];
                js(param.n(), param.k());
            }

            int queryStart = url.OA('?');
            if (queryStart > -1) {
                KUO pairs = new KUO();
                n(url.FI(queryStart + 1), "&", pairs);
                url.L(0, queryStart);
                IGF name = new IGF();
                IGF value = new IGF();
                for (int i = 0; i < pairs.w(); ++i) {
                    name.A(pairs.B(i));
                    int equals = name.OA('=');
                    // A pair without = keeps the whole text as the name with an empty value, so
                    // flag gives flag and an empty value. a=1 gives a and 1, and a pair starting
                    // with = such as =1 is skipped.
                    if (equals < 0 || equals >= name.y() - 1) {
                        value.v();
                    }
                    else if (equals > 0) {
                        value.A(name.FI(equals + 1));
                        name.L(0, equals);
                    }
                    else {
                        continue;
                    }

                    js(name.r(), value.r());
                }
            }

            for (int i = 0; i < emn.Count; ++i) {
                CjL param = (CjL)emn[i];
                url.L(i > 0 ? '&' : '?');
                url.Fj(param.n());
                url.L('=');
                url.Fj(param.k());
            }
        }

        /// <summary>
        /// Parses otherHeaders into header entries in emm. Each line with a colon starts a new
        /// header, split at the first colon. A line without one continues the previous header's
        /// value after a space. Lines before the first header are ignored.
        /// </summary>
        protected internal void OI() {
            IGF line = new IGF();
            KUI reader = new KUI();
            Cjx header = null;
            reader.F(otherHeaders.r(), "\r\n");
            reader.e(true);
            while (reader.D()) {
                line.A(reader.j());
                int colon = line.OA(':');
                if (colon >= 0) {
                    header = new Cjx();
                    header.n(line.r(), colon);
                    line.FG(colon + 1);
                    line.g();
                    header.k(line.r());
                    emm.Add(header);
                }
                else if (header != null) {
                    // Header values can span multiple lines if white space plus more characters are in later lines...
                    line.g();
                    header.p(" ");
                    header.p(line.r());
                }
            }
        }

        /// <summary>
        /// Joins the header entries as Name: value lines, each ending in CRLF, and passes the text
        /// to the base.
        /// </summary>
        private void BuildHeaders() {
            IGF headers = new IGF();
            CjL header = null;
            for (int i = 0; i < emm.Count; ++i) {
                header = (CjL)emm[i];
                headers.B(header.n());
                headers.B(": ");
                headers.B(header.k());
                headers.B("\r\n");
            }

            base.Zi(headers.r());
        }

        /// <summary>
        /// Sends one request; a negative length means the whole array. Only API calls (requestKind
        /// 0) get the account token here. Other kinds set their token before calling. The URL,
        /// parsed and built headers, and body are set before sending.
        /// </summary>
        protected internal override void MW(string url, int method, byte[] data, int length, bool readResponse) {
            if (length < 0) {
                length = data.Length;
            }

            IGF fullUrl = new IGF();
            try {
                if (requestKind == 0) {
                    Za(authToken.r());
                }

                BuildUrl(url, fullUrl);
                OI();
                BuildHeaders();
                IH(fullUrl.r());
                T(data, 0, length);
                base.e(method, readResponse);
            } finally {
                // Runs even when the send throws. Kx is skipped while emo is set, and McU always
                // resets the per-request state.
                if (!emo) {
                    Kx();
                }

                Nz();
                McU();
            }
        }

        /// <summary>
        /// Resets per-request state: requestKind goes back to 0, and the header and query lists are
        /// cleared either directly during a part resend or through base.McU. Six base values are
        /// then blanked, so nothing leaks into the next request.
        /// </summary>
        protected internal override void McU() {
            requestKind = 0;
            if (resendingPart) {
                emm.Clear();
                queryParams.Clear();
            }
            else {
                base.McU();
            }

            base.ZH("");
            base.ZK("");
            base.Za("");
            base.ZG("");
            base.Zi("");
            base.Zb("");
        }

        /// <summary>
        /// Turns an error reply into an IUF. The message is Server Error [code], with the server
        /// message appended when present; if the reply cannot be parsed, a fixed text is used. Auth
        /// errors map by requestKind to 700 (clearing authToken), 701, or 702 (clearing the part
        /// URL and token for part uploads). Busy replies give 702, unauthorized or unsupported give
        /// 603, and all else gives 600.
        /// </summary>
        protected internal override void Mcc(IGF response) {
            IGF message = new IGF();
            k();
            try {
                base.O.e(response.r());
                base.O.Oh();
                base.O.x("/json/code");
                message.B("Server Error [%s]", o());
                if (C("/json/message") && !base.s()) {
                    message.x(": %s", o());
                }
            } catch (System.Exception) {
                message.A("Unable to parse the response error from the received data.");
            }

            if (message.FB("bad_auth_token") || message.FB("expired_auth_token")) {
                // For authorization (requestKind -1) no case matches, so the code stays 700 and no
                // token is cleared.
                int code = 700;
                switch (requestKind) {
                    case 0:
                        // API request...
                        authToken.v();
                        break;

                    case 1:
                        // Download...
                        code = 701;
                        break;

                    case 2:
                        // Upload...
                        code = 702;
                        break;

                    case 3:
                        // Part upload...
                        uploadPartAuthToken.v();
                        uploadPartUrl.v();
                        code = 702;
                        break;
                }

                throw new IUF(code, message.r());
            }

            if (message.FB("service_unavailable") || message.FB("busy")) {
                throw new IUF(702, message.r());
            }

            if (message.FB("unauthorized") || message.FB("unsupported")) {
                throw new IUF(603, message.r());
            }

            throw new IUF(600, message.r());
        }

        /// <summary>
        /// Each CdC callback from here on is forwarded to eventSink when the owner implements CdC,
        /// and dropped otherwise.
        /// </summary>
        public void f(string aa, string ab, string ac, string ad, string ae, long af) {
            if (eventSink != null) {
                eventSink.f(aa, ab, ac, ad, ae, af);
            }
        }

        public void qq(string bucketId, string bucketName, string bucketType, long revision) {
            if (eventSink != null) {
                eventSink.qq(bucketId, bucketName, bucketType, revision);
            }
        }

        public void J(string fileId, string bucketId, string fileName, long uploadTimestamp, string action, long contentLength, long modifiedMillis, string contentType, string contentSha1) {
            if (eventSink != null) {
                eventSink.J(fileId, bucketId, fileName, uploadTimestamp, action, contentLength, modifiedMillis, contentType, contentSha1);
            }
        }

        public override void dd(int index, int count, bool[] flags) {
            if (eventSink != null) {
                eventSink.dd(index, count, flags);
            }
        }

        public void qW(string ownerId, string fileId, string name, string value) {
            if (eventSink != null) {
                eventSink.qW(ownerId, fileId, name, value);
            }
        }

        public void Ml(int number, string contentMd5, long contentLength, long uploadTimestamp, string contentSha1) {
            if (eventSink != null) {
                eventSink.Ml(number, contentMd5, contentLength, uploadTimestamp, contentSha1);
            }
        }
    }
}
