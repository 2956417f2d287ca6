/*
 * Runs Backblaze B2 v2 operations for an owning component: authorization, bucket and file listing,
 * simple and multipart uploads, copies, deletions and downloads. Most public operations first call
 * EnsureAuthorized, which runs o() when authToken is empty. They then build an endpoint URL with
 * BuildApiUrl, send the request through the inherited m or pp calls, and parse the JSON reply with
 * the Read helpers. Those helpers fill the buckets, files or parts lists and raise events that are
 * forwarded to the owner. The fields carry credentials, paging markers, the multipart file id and
 * the part number from one call to the next. requestKind tells VL which kind of request failed, so
 * that a token error becomes code 700, 701 or 702. Operations that send several requests keep
 * base.A set while they run and end with fr(), which clears the values set for each request.
 */
using System;

namespace dds240O
{
    /// <summary>
    /// Backblaze B2 protocol handler.
    /// </summary>
    internal class dtX : dtj, dtH, Oqg, Ls
    {
        #region Fields

        /// <summary>
        /// When true, ReadFiles also walks each file's fileInfo object, and B() passes this flag as
        /// withInfo to ReadBuckets so bucketInfo is read too; Gc exposes it as ListWithMetadata.
        /// </summary>
        private bool listWithMetadata;
        private int maxAppKeyResults;
        private int maxPartResults;
        /// <summary>
        /// -1 means no limit is given: ListFileEntries passes maxResults != -1 as the condition
        /// next to maxFileCount. Any other value must lie in 1 to 10000, as SetMaxResults enforces.
        /// </summary>
        private int maxResults;
        /// <summary>
        /// Read only by the copy method F, where it decides between metadataDirective REPLACE and
        /// COPY.
        /// </summary>
        private bool sendMetadataOnCopy;
        /// <summary>
        /// Size threshold for v: data larger than emh goes through UploadLargeFile, and -1 turns
        /// that switch off. ReadAuthorizeResponse sets it to twice the recommended part size
        /// whenever it derives c.
        /// </summary>
        protected internal long emh;
        /// <summary>
        /// Part number sent as X-Bz-Part-Number with the next part. 0 means no multipart upload is
        /// in progress. UploadLargeFile starts it at 1 for a new large file, and UploadPart raises
        /// it only after pp returns.
        /// </summary>
        private int uploadPartNumber;
        /// <summary>
        /// Tells VL which kind of request met a token error: 0 general, 1 download with
        /// DownloadAuthToken, 2 simple upload, 3 upload part. o() sets -1, which matches none of
        /// VL's cases, and fr() puts it back to 0 after every request.
        /// </summary>
        private int requestKind;
        /// <summary>
        /// Raised by U and a when a different key replaces one already held. While it is set, the
        /// next ReadAuthorizeResponse derives c and emh again even though c is no longer -1.
        /// </summary>
        private bool credentialsChanged;
        /// <summary>
        /// Set only during the second attempt in jI. While it is set, fr() clears efg and
        /// extraQueryParams instead of calling base.fr().
        /// </summary>
        private bool retryingUploadPart;
        /// <summary>
        /// Kind (0, 1 or 2) of the last ListFileEntries call, or -1 after a reset. A listing
        /// continues from its marker only when its kind equals this value, so the first call after
        /// ResetState always starts fresh.
        /// </summary>
        private int lastListKind;
        private dtW account = new dtW();
        private dRs appKeys = new dRs();
        private dRs buckets = new dRs();
        private dRs files = new dRs();
        private dRs metadata = new dRs();
        private dRs partList = new dRs();
        private dRs extraQueryParams = new dRs();
        private WLk apiUrl = new WLk();
        private WLk unusedValue = new WLk();
        private WLk applicationKey = new WLk();
        private WLk applicationKeyId = new WLk();
        private WLk clientModifiedTime = new WLk();
        private WLk contentType = new WLk();
        private WLk delimiter = new WLk();
        private WLk downloadAuthToken = new WLk();
        private WLk downloadUrl = new WLk();
        private IIW uploadData = new IIW();
        /// <summary>
        /// Paging cursor for kinds 0 and 1: the nextFileName or nextFileId from the previous reply.
        /// </summary>
        private WLk marker = new WLk();
        private WLk ifRevision = new WLk();
        private WLk unusedText = new WLk();
        private WLk prefix = new WLk();
        private WLk otherHeaders = new WLk();
        /// <summary>
        /// Paging cursor for file versions, stored as the name alone or as name&lt;#[|]#&gt;id. For
        /// example, a.txt&lt;#[|]#&gt;id7 is split again by ListFileEntries into startFileName
        /// a.txt and startFileId id7.
        /// </summary>
        private WLk versionMarker = new WLk();
        private WLk uploadPartToken = new WLk();
        /// <summary>
        /// Id of the large file being uploaded; it is filled by C() or by T(), and UploadLargeFile
        /// passes it to h() once the upload is finished.
        /// </summary>
        private WLk multipartFileId = new WLk();
        private WLk uploadPartUrl = new WLk();
        /// <summary>
        /// Receives forwarded events when the owner passed to the constructor is a dtH; otherwise
        /// it stays null and the forwarding methods at the end do nothing.
        /// </summary>
        private dtH events = null;
        private WLk authToken = new WLk();
        #endregion
        #region Constructors

        /// <summary>
        /// ResetState runs last so that every field starts from the same defaults that yI()
        /// restores later.
        /// </summary>
        public dtX(object owner, object context)
            : base(owner, context)
        {
            if (owner is dtH)
                events = (dtH)owner;

            ResetState();
        }
        #endregion

        #region Utility methods

        /// <summary>
        /// Limits and c use -1 to mean unset. This lets ReadAuthorizeResponse fill c and emh on the
        /// first authorization and lets the listing methods leave out their count parameters.
        /// lastListKind -1 forces the next listing to start from the beginning, and
        /// uploadPartNumber 0 means no multipart state is held.
        /// </summary>
        private void ResetState()
        {
            credentialsChanged = false;
            requestKind = 0;
            c = -1;
            lastListKind = -1;
            listWithMetadata = false;
            maxAppKeyResults = -1;
            maxPartResults = -1;
            maxResults = -1;
            uploadPartNumber = 0;
            efk = true;
            sendMetadataOnCopy = false;
            emh = -1;
            retryingUploadPart = false;
            account.F();
            apiUrl.h();
            unusedValue.h();
            this.appKeys.Clear();
            applicationKey.h();
            applicationKeyId.h();
            authToken.h();
            uploadPartToken.h();
            multipartFileId.h();
            uploadPartUrl.h();
            buckets.Clear();
            this.clientModifiedTime.h();
            contentType.h();
            delimiter.h();
            downloadAuthToken.h();
            downloadUrl.h();
            uploadData.B();
            marker.h();
            files.Clear();
            ifRevision.h();
            metadata.Clear();
            unusedText.h();
            partList.Clear();
            this.prefix.h();
            extraQueryParams.Clear();
            otherHeaders.h();
            versionMarker.h();
        }

        #endregion
        #region Credentials and listing state

        /// <summary>
        /// credentialsChanged is raised only if a key was already stored and the d check finds it
        /// differs from the new one. Setting the first key, or the same key again, leaves the flag
        /// alone.
        /// </summary>
        public void U(string key)
        {
            if (applicationKey.l() > 0 && !applicationKey.d(key))
                credentialsChanged = true;
            applicationKey.J(key);
        }

        /// <summary>
        /// Mirrors U for the key id, so changing either credential lets the next authorization
        /// derive fragment size and upload limit again.
        /// </summary>
        public void a(string keyId)
        {
            if (applicationKeyId.l() > 0 && !applicationKeyId.d(keyId))
                credentialsChanged = true;
            applicationKeyId.J(keyId);
        }

        public dRs C()
        {
            return buckets;
        }

        public void F(string value)
        {
            delimiter.J(value);
        }

        public string U()
        {
            return marker.R();
        }

        public void P(string value)
        {
            marker.J(value);
        }

        public dRs Y()
        {
            return files;
        }

        #endregion
        #region Fragment size


        public override int fK()
        {
            return c;
        }

        /// <summary>
        /// Example: 5000000 throws with code 202, while 5242880 is stored in c.
        /// ReadAuthorizeResponse writes c directly and does not go through this check.
        /// </summary>
        public override void VX(int size)
        {
            if (size < 5242880 || size > Int32.MaxValue)
                throw new WIk(202, "Valid values for FragmentSize are 5242880 to 2147483647, inclusive.");

            c = size;
        }

        #endregion
        #region Limits and upload state


        private int GetMaxAppKeyResults()
        {
            return maxAppKeyResults;
        }

        /// <summary>
        /// -1 is the only value outside 1 to 10000 that is accepted; 0 and 10001 both throw.
        /// </summary>
        private void SetMaxAppKeyResults(int value)
        {
            if (value != -1 && (value < 1 || value > 10000))
                throw new WIk(202, "Valid values for MaxAppKeyResults are -1 or 1-10000 (inclusive).");

            maxAppKeyResults = value;
        }

        private int GetMaxPartResults()
        {
            return maxPartResults;
        }

        /// <summary>
        /// Same pattern as the other limits, with an upper bound of 1000; for example, 1000 is kept
        /// and 1001 throws.
        /// </summary>
        private void SetMaxPartResults(int value)
        {
            if (value != -1 && (value < 1 || value > 1000))
                throw new WIk(202, "Valid values for MaxPartResults are -1 or 1-1000 (inclusive).");

            maxPartResults = value;
        }

        private int GetMaxResults()
        {
            return maxResults;
        }

        private void SetMaxResults(int value)
        {
            if (value != -1 && (value < 1 || value > 10000))
                throw new WIk(202, "Valid values for MaxResults are -1 or 1-10000 (inclusive).");

            maxResults = value;
        }

        public string E()
        {
            return prefix.R();
        }

        public void l(string value)
        {
            prefix.J(value);
        }

        /// <summary>
        /// Builds the ResumableUploadState text that T parses. With file id F1 and part number 3
        /// the result is F1&lt;#[|]#&gt;3, and it becomes
        /// F1&lt;#[|]#&gt;3&lt;#[|]#&gt;url&lt;#[|]#&gt;token when both the part URL and token are
        /// held. It returns an empty string when no multipart upload is in progress.
        /// </summary>
        public string i()
        {
            if (uploadPartNumber <= 0 || multipartFileId.l() == 0)
                return "";

            S.TG(multipartFileId);
            S.T("<#[|]#>");
            S.C(uploadPartNumber);

            if (uploadPartUrl.l() > 0 && uploadPartToken.l() > 0)
            {
                S.T("<#[|]#>");
                S.T(uploadPartUrl.R());
                S.T("<#[|]#>");
                S.T(uploadPartToken.R());
            }

            return S.R();
        }

        /// <summary>
        /// Only 2 or 4 pieces are accepted. The first piece becomes multipartFileId and the second
        /// becomes uploadPartNumber, which must be positive. A 4-piece value also restores the part
        /// URL and token, so UploadLargeFile can skip GetUploadUrl. Because multipartFileId is then
        /// filled, UploadLargeFile resumes the stored file instead of starting a new one.
        /// </summary>
        public void T(string state)
        {
            IIk parts = new IIk();

            U(state, "<#[|]#>", parts);

            if (parts.x() != 2 && parts.x() != 4)
                throw new WIk(202, "Invalid ResumableUploadState value.");

            multipartFileId.J(parts.Y(0));

            uploadPartNumber = parts.J(1);

            if (uploadPartNumber <= 0)
                throw new WIk(202, "Invalid ResumableUploadState value.");

            if (parts.x() == 4)
            {
                uploadPartUrl.J(parts.Y(2));
                uploadPartToken.J(parts.Y(3));
            }
        }

        public long m()
        {
            return emh;
        }

        /// <summary>
        /// -1 disables the large-file switch in v, and 0 or more sets the byte threshold; for
        /// example, -2 throws.
        /// </summary>
        public void s(long limit)
        {
            if (limit < -1)
                throw new WIk(202, "Invalid SimpleUploadLimit value.");

            emh = limit;
        }

        public string P()
        {
            return versionMarker.R();
        }
        #endregion

        /// <summary>
        /// Runs the base reset first, then brings this handler's fields back to their defaults.
        /// </summary>
        public override void yI()
        {
            base.yI();

            ResetState();
        }

        /// <summary>
        /// Handles named configuration values. For each known name, the a() test picks between
        /// returning the current value and storing the new one; stores return an empty string.
        /// Names not handled here go to base.Gc.
        /// </summary>
        protected internal override string Gc(IWP property)
        {
            if (property.F("APIURL") || property.F("URL"))
            {
                if (property.a())
                    return apiUrl.R();

                apiUrl.J(property.d());
            }
            else if (property.F("APIVersion") && property.a())
            {
                // APIVersion can only be read here. A request to set it fails the a() test,
                // matches no later branch and reaches base.Gc.
                return "v2";
            }
            else if (property.F("ClientModifiedTime"))
            {
                if (property.a())
                    return this.clientModifiedTime.R();

                this.clientModifiedTime.J(property.d());
            }
            else if (property.F("DownloadAuthToken"))
            {
                if (property.a())
                    return downloadAuthToken.R();

                downloadAuthToken.J(property.d());
            }
            else if (property.F("DownloadURL"))
            {
                if (property.a())
                    return downloadUrl.R();

                downloadUrl.J(property.d());
            }
            else if (property.F("FragmentSize"))
            {
                if (property.a())
                    return string.Concat(fK());

                // Goes through VX, so an out-of-range FragmentSize raises the same 202 error as a
                // direct call.
                this.VX(property.s());
            }
            else if (property.F("IfRevision"))
            {
                if (property.a())
                    return ifRevision.R();

                ifRevision.J(property.d());
            }
            else if (property.F("ListWithMetadata"))
            {
                if (property.a())
                    return listWithMetadata ? "True" : "False";

                listWithMetadata = property.R();
            }
            else if (property.F("MaxAppKeyResults"))
            {
                if (property.a())
                    return string.Concat(GetMaxAppKeyResults());

                SetMaxAppKeyResults(property.s());
            }
            else if (property.F("MaxPartResults"))
            {
                if (property.a())
                    return string.Concat(GetMaxPartResults());

                SetMaxPartResults(property.s());
            }
            else if (property.F("MaxResults"))
            {
                if (property.a())
                    return string.Concat(GetMaxResults());

                this.SetMaxResults(property.s());
            }
            else if (property.F("ResumableUploadState"))
            {
                if (property.a())
                    return i();

                // Passes the text through T, which checks its shape and can resume a multipart
                // upload.
                T(property.d());
            }
            else if (property.F("SendMetadataOnCopy"))
            {
                if (property.a())
                    return sendMetadataOnCopy ? "True" : "False";

                sendMetadataOnCopy = property.R();
            }
            else if (property.F("SimpleUploadLimit"))
            {
                if (property.a())
                    return string.Concat(m());

                s(property.Q());
            }
            else
            {
                return base.Gc(property);
            }

            return "";
        }

        /// <summary>
        /// Cancels a large file by sending its fileId to b2_cancel_large_file; this request takes
        /// no JSON body.
        /// </summary>
        public void w(string fileId)
        {
            EnsureAuthorized();

            h(fileId, "MultipartFileId must be specified when calling this method.", true);

            WLk url = new WLk();
            BuildApiUrl("b2_cancel_large_file", url);

            Y("fileId", fileId);

            m(url.R(), 1, "");
        }

        /// <summary>
        /// Both credentials must be present first. The authorize URL is fixed rather than built
        /// from apiUrl, because apiUrl only becomes known from this reply.
        /// </summary>
        public void o()
        {
            this.n(applicationKeyId.R(), "The ApplicationKeyId property must be set before calling this method.");
            this.n(applicationKey.R(), "The ApplicationKey property must be set before calling this method.");

            kE(0);
            base.yz(applicationKeyId.R());
            base.VH(applicationKey.R());

            // Keeps a token error during authorization out of VL's case 0, so authToken is not
            // touched and the error code stays 700.
            requestKind = -1;

            m("https://api.backblazeb2.com/b2api/v2/b2_authorize_account", 1, "");

            ReadAuthorizeResponse();
        }

        /// <summary>
        /// Finishes a large file in two phases. It first lists every uploaded part in pages of
        /// 1000, then sends b2_finish_large_file with the SHA-1 of each part in the order listed.
        /// base.A stays set across all of these requests, and the finally block releases it and
        /// calls fr() even if listing or finishing fails.
        /// </summary>
        public void Z(string fileId)
        {
            EnsureAuthorized();

            h(fileId, "MultipartFileId must be specified when calling this method.", true);

            try
            {
                base.A = true;

                xC();

                dRs parts = new dRs();

                // S is the page cursor for ListParts. Passing it through h() first lets the first
                // call clear parts, and later pages add to the same list until the reply gives no
                // next part number.
                S.h();

                do
                {
                    ListParts(fileId, 1000, false, parts, S);
                }
                while (S.l() > 0);

                WLk url = new WLk();
                BuildApiUrl("b2_finish_large_file", url);

                this.a();

                base.j.xt();
                base.v("fileId", fileId);
                base.j.v("partSha1Array");
                base.j.xf();

                dtC part = null;

                // Each value written here is the one ReadParts stored from that part's
                // contentSha1, in the order the parts were listed.
                for (int index = 0; index < parts.Count; index++)
                {
                    part = (dtC)parts[index];
                    base.j.i(part.h(), 2);
                }

                base.j.xl();

                base.j.xh();

                m(url.R(), 2, base.j.x());
            }
            finally
            {
                base.A = false;
                fr();
            }
        }

        /// <summary>
        /// Copies a file and returns the new file id read from /json/fileId.
        /// </summary>
        public string F(string sourceFileId, string bucketId, string destFileName)
        {
            EnsureAuthorized();

            h(sourceFileId, "SrcFileId must be specified when calling this method.", true);
            h(destFileName, "DestFileName must be specified when calling this method.", true);

            WLk url = new WLk();
            BuildApiUrl("b2_copy_file", url);

            this.a();

            base.j.xt();
            base.v("sourceFileId", sourceFileId);
            this.C("destinationBucketId", bucketId, 2);
            base.v("fileName", destFileName);
            this.C("range", eey.R(), 2);

            // New metadata is sent only when sendMetadataOnCopy is set and there is something to
            // send: a content type, a modified time or metadata entries. Otherwise the source
            // file's metadata is kept with COPY.
            if (sendMetadataOnCopy && (contentType.l() > 0 || this.clientModifiedTime.l() > 0 || metadata.Count > 0))
            {
                base.v("metadataDirective", "REPLACE");
                // b2/x-auto is the fallback content type here, in C() and in the simple upload.
                base.v("contentType", (contentType.l() > 0 ? contentType.R() : "b2/x-auto"));

                WriteFileInfo("fileInfo", false);
            }
            else
            {
                base.v("metadataDirective", "COPY");
            }

            base.j.xh();

            m(url.R(), 2, base.j.x());

            v("/json/fileId");

            return J();
        }

        /// <summary>
        /// Creates a bucket under the account id from the last authorization and returns the
        /// bucketId from the reply.
        /// </summary>
        public string F(string bucketName, string bucketType)
        {
            EnsureAuthorized();

            h(bucketName, "BucketName must be specified when calling this method.", true);

            // Falls back to allPrivate when the U check on bucketType yields 0.
            if (((Ozk)this).U(bucketType) == 0)
                bucketType = "allPrivate";

            WLk url = new WLk();
            BuildApiUrl("b2_create_bucket", url);

            this.a();

            base.j.xt();
            base.v("accountId", account.w());
            base.v("bucketName", bucketName);
            base.v("bucketType", bucketType);

            // With the name bucketInfo, WriteFileInfo never adds src_last_modified_millis, so only
            // metadata entries can appear here.
            WriteFileInfo("bucketInfo", false);

            base.j.xh();

            m(url.R(), 2, base.j.x());

            v("/json/bucketId");

            return J();
        }

        public void KU(string bucketId)
        {
            EnsureAuthorized();

            h(bucketId, "BucketId must be specified when calling this method.", true);

            WLk url = new WLk();
            BuildApiUrl("b2_delete_bucket", url);

            Y("accountId", account.w());
            Y("bucketId", bucketId);

            m(url.R(), 1, "");
        }

        /// <summary>
        /// Deletes every version of one file name in a bucket. All version ids are collected before
        /// any delete request is sent.
        /// </summary>
        public void h(string bucketId, string fileName)
        {
            EnsureAuthorized();

            h(bucketId, "BucketId must be specified when calling this method.", true);
            h(fileName, "FileName must be specified when calling this method.", true);

            try
            {
                base.A = true;

                xC();

                IIk fileIds = new IIk();
                WLk url = new WLk();

                CollectFileVersionIds(bucketId, fileName, fileIds);

                BuildApiUrl("b2_delete_file_version", url);

                // Goes from the last collected id back to the first, sending one
                // b2_delete_file_version request for each id.
                for (int index = (fileIds.x() - 1); index >= 0; index--)
                {
                    Y("fileName", fileName);
                    Y("fileId", fileIds.Y(index));

                    m(url.R(), 1, "");
                }
            }
            finally
            {
                base.A = false;
                fr();
            }
        }

        /// <summary>
        /// b2_delete_file_version needs the file name as well as the id, so the name is read first
        /// with b2_get_file_info.
        /// </summary>
        public void Ka(string fileId)
        {
            EnsureAuthorized();

            h(fileId, "FileId must be specified when calling this method.", true);

            try
            {
                base.A = true;

                xC();

                dtk info = new dtk();
                WLk url = new WLk();

                GetFileInfo(fileId, info);

                BuildApiUrl("b2_delete_file_version", url);

                Y("fileName", info.w());
                Y("fileId", fileId);

                m(url.R(), 1, "");
            }
            finally
            {
                base.A = false;
                fr();
            }
        }

        /// <summary>
        /// Downloads bucketName/fileName from downloadUrl. Without authToken, a DownloadAuthToken
        /// set alone throws, and a DownloadURL set alone needs credentials and triggers o(). When
        /// neither is set, o() supplies both authToken and downloadUrl. When both are set, no
        /// authorization happens and downloadAuthToken is used.
        /// </summary>
        public void P(string bucketName, string fileName)
        {
            if (authToken.l() == 0)
            {
                if (downloadAuthToken.l() > 0 && downloadUrl.l() == 0)
                {
                    throw new WIk(202, "The DownloadURL config must be set if the DownloadAuthToken config is set.");
                }
                else if (downloadAuthToken.l() == 0 && downloadUrl.l() > 0)
                {
                    if (applicationKeyId.l() == 0 && applicationKey.l() == 0)
                        throw new WIk(202, "The DownloadAuthToken config must be set if the DownloadURL config is set.");

                    o();
                }

                if (downloadAuthToken.l() == 0 && downloadUrl.l() == 0)
                    o();
            }
            else if (downloadUrl.l() == 0)
            {
                // With authToken present, downloadUrl must also be present, since it comes from
                // the same authorize reply or is set by hand.
                throw new WIk(202, "The DownloadURL config cannot be empty; call Authorize() or set it manually.");
            }

            h(bucketName, "BucketName must be specified when calling this method.", true);
            h(fileName, "FileName must be specified when calling this method.", true);

            WLk url = new WLk();
            url.J(downloadUrl.R());
            url.T("/file/");
            url.To(bucketName);
            url.o('/');
            url.To(fileName);

            // requestKind 1 makes VL report token errors on this download as code 701 rather than
            // 700.
            if (downloadAuthToken.l() > 0)
                requestKind = 1;

            SendDownloadRequest(url.R(), (downloadAuthToken.l() > 0 ? downloadAuthToken.R() : authToken.R()));
        }

        /// <summary>
        /// Lists buckets for the account, restricted to account.s() under bucketId. The list is
        /// emptied only after the request returns, so a failed request keeps the previous results.
        /// </summary>
        public void B()
        {
            EnsureAuthorized();

            WLk url = new WLk();
            BuildApiUrl("b2_list_buckets", url);

            Y("accountId", account.w());
            E("bucketId", account.s());

            m(url.R(), 1, "");

            buckets.Clear();

            ReadBuckets(listWithMetadata, false);
        }

        /// <summary>
        /// Lists file names with kind 0; calling it again after a reply that gave nextFileName
        /// continues from that marker.
        /// </summary>
        public void KF(string bucketId)
        {
            EnsureAuthorized();

            h(bucketId, "BucketId must be specified when calling this method.", true);

            this.ListFileEntries(0, bucketId);
        }

        /// <summary>
        /// Lists file versions with kind 2, paging with versionMarker.
        /// </summary>
        public void KP(string bucketId)
        {
            EnsureAuthorized();

            h(bucketId, "BucketId must be specified when calling this method.", true);

            this.ListFileEntries(2, bucketId);
        }

        /// <summary>
        /// Starts a large file and returns its fileId. UploadLargeFile calls it when no
        /// multipartFileId is held.
        /// </summary>
        public string C(string bucketId, string fileName)
        {
            EnsureAuthorized();

            h(bucketId, "BucketId must be specified when calling this method.", true);
            h(fileName, "FileName must be specified when calling this method.", true);

            WLk url = new WLk();
            BuildApiUrl("b2_start_large_file", url);

            this.a();

            base.j.xt();
            base.v("bucketId", bucketId);
            base.v("fileName", fileName);
            base.v("contentType", (contentType.l() > 0 ? contentType.R() : "b2/x-auto"));

            WriteFileInfo("fileInfo", false);

            base.j.xh();

            m(url.R(), 2, base.j.x());

            v("/json/fileId");

            return J();
        }

        /// <summary>
        /// Uploads the data as one file and returns the fileId from the reply. When emh is not -1
        /// and the data is larger than emh, the work goes to UploadLargeFile instead. For example,
        /// with emh 200000000, 300000000 bytes use the large-file path and 150000000 bytes are sent
        /// in one request.
        /// </summary>
        public string v(string bucketId, string fileName)
        {
            EnsureAuthorized();

            h(bucketId, "BucketId must be specified when calling this method.", true);
            h(fileName, "FileName must be specified when calling this method.", true);

            // Do a large-file upload if SimpleUploadLimit is not -1 and the data exceeds it.
            if (emh != -1)
            {
                // Check the size of the input stream.
                xy();
                long size = this.PH(uploadData);

                if (size > emh)
                    return this.UploadLargeFile(bucketId, fileName, size);
            }

            try
            {
                base.A = true;

                xC();

                WLk uploadUrl = new WLk();
                WLk uploadToken = new WLk();
                WLk encoded = new WLk();

                // This upload URL and token are fetched fresh for each call and are not stored in
                // fields.
                this.GetUploadUrl(bucketId, false, uploadUrl, uploadToken);

                // The file name and each metadata value go through To before they are placed in
                // headers; the metadata header names are X-Bz-Info- followed by the entry name.
                encoded.To(fileName);
                this.k("X-Bz-File-Name", encoded.R());
                base.yI((contentType.l() > 0 ? contentType.R() : "b2/x-auto"));

                m("X-Bz-Info-src_last_modified_millis", this.clientModifiedTime.R());

                for (int index = 0; index < metadata.Count; index++)
                {
                    dtF entry = (dtF)metadata[index];
                    S.J("X-Bz-Info-");
                    S.T(entry.Y());

                    encoded.h();
                    encoded.To(entry.d());

                    this.k(S.R(), encoded.R());
                }

                // Makes an expired or bad upload token surface from VL as code 702.
                requestKind = 2;

                this.SendUpload(uploadUrl.R(), uploadToken.R(), true);
            }
            finally
            {
                base.A = false;
                fr();
            }

            // The fileId is read after the finally block has run fr(); the parsed reply is still
            // read here.
            v("/json/fileId");

            return J();
        }

        /// <summary>
        /// Writes a JSON object called name from the metadata entries, plus
        /// src_last_modified_millis when the name is fileInfo and a modified time is set. When
        /// always is false and there is nothing to write, the key is left out entirely.
        /// </summary>
        private void WriteFileInfo(string name, bool always)
        {
            bool addModifiedTime = (((Ozk)this).n("fileInfo", name) == 0 && this.clientModifiedTime.l() > 0);

            if (!always && metadata.Count == 0 && !addModifiedTime)
                return;

            base.j.v(name);

            base.j.xt();

            if (addModifiedTime)
                base.v("src_last_modified_millis", this.clientModifiedTime.R());

            for (int index = 0; index < metadata.Count; index++)
            {
                dtF entry = (dtF)metadata[index];
                base.v(entry.Y(), entry.d());
            }

            base.j.xh();
        }

        /// <summary>
        /// Authorizes lazily: only when authToken is empty, which is the case at start, after
        /// ResetState, and after VL's case 0.
        /// </summary>
        private void EnsureAuthorized()
        {
            if (authToken.l() == 0)
            {
                o();
            }
        }

        /// <summary>
        /// Example: operation b2_list_buckets becomes apiUrl followed by /b2api/v2/b2_list_buckets.
        /// </summary>
        private void BuildApiUrl(string operation, WLk url)
        {
            url.J(apiUrl.R());
            url.T("/b2api/");
            url.T("v2");
            url.o('/');
            url.T(operation);
        }

        /// <summary>
        /// The Range value comes from Pn. xV runs in the finally block even when the request
        /// throws, and the downloaded data is handled with U only after a successful request.
        /// </summary>
        private void SendDownloadRequest(string url, string token)
        {
            this.Pn(S);
            m("Range", S.R());

            try
            {
                this.Ps(true);

                this.Pg(true);

                base.Vp(token);

                this.d(url, 1, "", false);
            }
            finally
            {
                xV();
            }

            U(uploadData, true);
        }

        /// <summary>
        /// Builds the same download URL as P, but returns false instead of throwing when the
        /// request raises WIk. It does not check or obtain authorization itself.
        /// </summary>
        protected internal bool x(string bucketName, string fileName)
        {
            WLk url = new WLk();
            url.J(downloadUrl.R());
            url.T("/file/");
            url.To(bucketName);
            url.o('/');
            url.To(fileName);

            try
            {
                m(url.R(), 3, "");
                return true;
            }
            catch (WIk)
            {
                return false;
            }
        }

        /// <summary>
        /// An empty path with data hashes that part of the data (as jI does), and a temp-file path
        /// hashes the copied file (as SendUpload does).
        /// </summary>
        private void ComputeSha1(string path, IIW data, WLk hash)
        {
            this.j("sha1", path, data, uploadData, false, false, hash);
        }

        /// <summary>
        /// Fills info from the reply's top-level JSON object with the same reader used for listed
        /// files.
        /// </summary>
        private void GetFileInfo(string fileId, dtk info)
        {
            WLk url = new WLk();
            BuildApiUrl("b2_get_file_info", url);

            Y("fileId", fileId);

            m(url.R(), 1, "");

            ReadFileEntry("/json", info);
        }

        /// <summary>
        /// Shared by the file listing methods. kind 0 uses b2_list_file_names, 1
        /// b2_list_unfinished_large_files and 2 b2_list_file_versions. It sends the cursor saved by
        /// the previous call of the same kind and saves the new one afterwards.
        /// </summary>
        private void ListFileEntries(int kind, string bucketId)
        {
            WLk url = new WLk();
            // Continues only when the previous listing had the same kind and left a non-empty
            // cursor. For example, KF after KP starts over even if marker holds a value.
            bool continuing = (lastListKind == kind && (kind == 2 ? versionMarker.l() > 0 : marker.l() > 0));

            // When the U check on the account's stored value is positive and no prefix is set,
            // that stored value fills prefix. The filled prefix persists for later listings.
            if (((Ozk)this).U(account.m()) > 0 && this.prefix.l() == 0)
                this.prefix.J(account.m());

            Y("bucketId", bucketId);
            // The unfinished large files call takes the parameter namePrefix, while the other two
            // calls take prefix.
            E((kind == 1 ? "namePrefix" : "prefix"), this.prefix.R());

            switch (kind)
            {
                case 0://b2_list_file_names
                    {
                        BuildApiUrl("b2_list_file_names", url);

                        E("delimiter", delimiter.R());
                        Q((maxResults != -1), "maxFileCount", maxResults);

                        if (continuing)
                            Y("startFileName", marker.R());
                    }
                    break;
                case 1://b2_list_unfinished_large_files
                    {
                        BuildApiUrl("b2_list_unfinished_large_files", url);

                        if (continuing)
                            Y("startFileId", marker.R());
                    }
                    break;
                case 2://b2_list_file_versions
                    {
                        BuildApiUrl("b2_list_file_versions", url);

                        E("delimiter", delimiter.R());
                        Q((maxResults != -1), "maxFileCount", maxResults);

                        if (continuing)
                        {
                            IIk parts = new IIk();
                            U(versionMarker.R(), "<#[|]#>", parts);

                            Y("startFileName", parts.Y(0));
                            g((parts.x() == 2), "startFileId", parts.Y(1));
                        }
                    }
                    break;
            }

            m(url.R(), 1, "");

            // The files list is kept and extended only when eer is set and this call continues the
            // same kind; every other case starts a new list.
            if (!(eer && lastListKind == kind && continuing))
                files.Clear();

            ReadFiles();

            switch (kind)
            {
                case 0://b2_list_file_names
                    {
                        if (!P("/json/nextFileName", true, marker))
                            marker.h();
                    }
                    break;
                case 1://b2_list_unfinished_large_files
                    {
                        if (!P("/json/nextFileId", true, marker))
                            marker.h();
                    }
                    break;
                case 2://b2_list_file_versions
                    {
                        // The version cursor needs both parts. The name is stored first, and the
                        // id is appended after the separator when the reply's nextFileId is
                        // present and not null by the Z check.
                        if (P("/json/nextFileName", true, versionMarker))
                        {
                            if (base.F("/json/nextFileId") && !base.Z())
                            {
                                versionMarker.T("<#[|]#>");
                                versionMarker.T(J());
                            }
                        }
                        else
                        {
                            versionMarker.h();
                        }
                    }
                    break;
            }

            lastListKind = kind;
        }

        /// <summary>
        /// Pages through b2_list_file_versions with prefix fileName, up to 10000 entries per
        /// request. It stops only when the reply gives neither nextFileName nor nextFileId.
        /// </summary>
        private void CollectFileVersionIds(string bucketId, string fileName, IIk fileIds)
        {
            WLk url = new WLk();
            WLk nextFileName = new WLk();
            WLk nextFileId = new WLk();
            BuildApiUrl("b2_list_file_versions", url);

            do
            {
                Y("bucketId", bucketId);
                Q("maxFileCount", 10000);
                Y("prefix", fileName);
                E("startFileName", nextFileName.R());
                E("startFileId", nextFileId.R());

                m(url.R(), 1, "");
                v("/json/files");

                int count = Q();

                for (int index = 1; index <= count; ++index)
                {
                    s("/json/files", index, "/fileName");
                    // A prefix query also returns longer names that begin with fileName. Entries
                    // whose fileName fails the n comparison with fileName are skipped, so only
                    // versions of this exact name are collected.
                    if (((Ozk)this).n(fileName, J()) != 0)
                        continue;

                    s("/json/files", index, "/fileId");
                    fileIds.v(J());
                }

                if (!P("/json/nextFileName", true, nextFileName))
                    nextFileName.h();
                if (!P("/json/nextFileId", true, nextFileId))
                    nextFileId.h();
            }
            while (nextFileName.l() > 0 || nextFileId.l() > 0);
        }

        /// <summary>
        /// Lists one page of parts for fileId and stores the reply's nextPartNumber in nextPart, or
        /// passes nextPart through h() when there is none. Callers loop until nextPart is empty.
        /// </summary>
        private void ListParts(string fileId, int maxCount, bool notify, dRs parts, WLk nextPart)
        {
            WLk url = new WLk();
            BuildApiUrl("b2_list_parts", url);

            Y("fileId", fileId);
            Q((nextPart.l() > 0), "startPartNumber", nextPart.v());
            Q((maxCount != -1), "maxPartCount", maxCount);

            m(url.R(), 1, "");

            // parts is cleared on the first page (empty cursor). With notify set, it is also
            // cleared unless eer is set. With notify false, as in Z, later pages add to the list.
            if ((notify && !eer) || nextPart.l() == 0)
                parts.Clear();

            ReadParts(notify, parts);

            if (!P("/json/nextPartNumber", true, nextPart))
                nextPart.h();
        }

        private void ReadAuthorizeResponse()
        {
            // apiUrl and downloadUrl are both required; without either one, the method throws code
            // 600 before any other value is stored.
            if (!(x("/json/apiUrl", apiUrl) && x("/json/downloadUrl", downloadUrl)))
                throw new WIk(600, "The server's response did not include the required information.");

            if (base.F("/json/accountId"))
                account.F(J());

            if (base.F("/json/allowed/bucketId") && !base.Z())
                account.h(J());

            if (base.F("/json/allowed/bucketName") && !base.Z())
                account.v(J());

            if (base.F("/json/allowed/namePrefix") && !base.Z())
                account.Q(J());

            // The same authorizationToken is kept on the account and in authToken, which
            // EnsureAuthorized and pp read.
            if (base.F("/json/authorizationToken"))
            {
                account.E(J());
                authToken.J(J());
            }

            // The capabilities array is joined into one comma-separated string before it is
            // stored.
            if (base.F("/json/allowed/capabilities"))
            {
                IIk capabilities = new IIk();
                x(capabilities);
                w(capabilities, ",", S);
                account.k(S.R());
            }

            if (base.F("/json/absoluteMinimumPartSize"))
                account.Y(this.R());

            if (base.F("/json/recommendedPartSize"))
            {
                long partSize = this.R();
                account.d(partSize);

                // Derive FragmentSize and SimpleUploadLimit only when FragmentSize is unset or the credentials changed.
                if (c == -1 || credentialsChanged)
                {
                    // Example: recommendedPartSize 100000000 gives c 100000000 and emh 200000000.
                    // 3000000000 clamps c to 2147483647 while emh becomes 6000000000. A
                    // FragmentSize set by hand survives later authorizations unless the
                    // credentials changed.
                    c = (partSize > Int32.MaxValue ? Int32.MaxValue : (int)partSize);
                    emh = (partSize * 2);
                    credentialsChanged = false;
                }
            }
        }

        /// <summary>
        /// Adds each bucket to the buckets list and reports it through tf. The bucketInfo entries
        /// are read only when withInfo is set and the object is not empty.
        /// </summary>
        private void ReadBuckets(bool withInfo, bool keepInfo)
        {
            v("/json/buckets");

            WLk entry = new WLk();

            for (int count = Q(), index = 1; index <= count; ++index)
            {
                U("/json/buckets", index);

                // Read the current entry.
                entry.J(base.B());

                // Read values into bucket object.
                dtI bucket = new dtI();

                if (J(entry.R(), "/bucketId"))
                    bucket.g(J());

                if (J(entry.R(), "/bucketType"))
                    bucket.s(J());

                if (J(entry.R(), "/bucketName"))
                    bucket.T(J());

                if (J(entry.R(), "/revision"))
                    bucket.k(this.R());

                // Add to output list and table.
                buckets.Add(bucket);
                tf(bucket.d(), bucket.w(), bucket.T(), bucket.k());

                // Check for optional arrays.
                if (withInfo && J(entry.R(), "/bucketInfo") && Q() > 0)
                {
                    entry.J(base.B());
                    // With keepInfo set, the bucketInfo entries are also copied into metadata;
                    // otherwise they are only reported.
                    ReadInfoEntries(entry.R(), bucket.d(), "", keepInfo ? metadata : null);
                }
            }
        }

        /// <summary>
        /// Builds a dtk for each entry in /json/files, adds it to files and reports it through p.
        /// When listWithMetadata is set, the fileInfo pairs of each file are also reported.
        /// </summary>
        private void ReadFiles()
        {
            v("/json/files");

            WLk entry = new WLk();

            for (int count = Q(), index = 1; index <= count; ++index)
            {
                U("/json/files", index);

                // Read the current entry.
                entry.J(base.B());

                // Read values into object.
                dtk file = new dtk();
                ReadFileEntry(entry.R(), file);

                // Add to output list and table.
                files.Add(file);
                p(file.n(), file.w(), file.B(), file.R(), file.Y(), file.U(), file.l(), file.i(), file.F());

                // Check for optional arrays.
                if (listWithMetadata && J(entry.R(), "/fileInfo") && Q() > 0)
                {
                    entry.J(base.B());
                    ReadInfoEntries(entry.R(), file.B(), file.n(), null);
                }
            }
        }

        /// <summary>
        /// Fields absent from the entry stay at their dtk defaults. Several of them are also
        /// skipped when the Z check flags a null value.
        /// </summary>
        private void ReadFileEntry(string entry, dtk file)
        {
            if (J(entry, "/bucketId"))
                file.R(J());

            if (J(entry, "/contentType") && !base.Z())
                file.E(J());

            if (J(entry, "/uploadTimestamp"))
                file.g(this.R());
            if (J(entry, "/fileId") && !base.Z())
                file.P(J());

            if (J(entry, "/action"))
                file.B(J());

            if (J(entry, "/contentMd5") && !base.Z())
                file.n(J());

            if (J(entry, "/fileInfo/src_last_modified_millis") && !base.Z())
                file.a(this.R());

            if (J(entry, "/fileName"))
                file.k(J());

            // A contentSha1 is stored only when the B check against the literal none is non-zero.
            if (J(entry, "/contentSha1") && !base.Z() && this.B("none", J()) != 0)
                file.C(J());

            if (J(entry, "/contentLength"))
                file.w(this.R());
        }

        /// <summary>
        /// Walks the name/value pairs at path. Each pair is added to target when target is not
        /// null, and reported through tI only when the U check on ownerId is positive.
        /// </summary>
        private void ReadInfoEntries(string path, string ownerId, string fileName, dRs target)
        {
            bool notify = ((Ozk)this).U(ownerId) > 0;

            v(path);

            for (int count = Q(), index = 1; index <= count; ++index)
            {
                U(path, index);

                if (target != null)
                {
                    dtF item = new dtF();
                    item.P(this.F());
                    item.Q(J());
                    target.Add(item);
                }

                if (notify)
                    tI(ownerId, fileName, this.F(), J());
            }
        }

        /// <summary>
        /// Builds a dtC for each part in /json/parts and appends it to parts. It raises pO for each
        /// part only when notify is set.
        /// </summary>
        private void ReadParts(bool notify, dRs parts)
        {
            v("/json/parts");

            WLk entry = new WLk();

            for (int count = Q(), index = 1; index <= count; ++index)
            {
                U("/json/parts", index);

                // Read the current entry.
                entry.J(base.B());

                // Read values into object.
                dtC part = new dtC();

                if (J(entry.R(), "/uploadTimestamp"))
                    part.n(this.R());

                if (J(entry.R(), "/contentMd5") && !base.Z())
                    part.i(J());

                if (J(entry.R(), "/partNumber"))
                    part.T(this.k());

                if (J(entry.R(), "/contentSha1"))
                    part.h(J());

                if (J(entry.R(), "/contentLength"))
                    part.n(this.R());

                parts.Add(part);

                if (notify)
                    pO(part.k(), part.T(), part.P(), part.x(), part.h());
            }
        }

        /// <summary>
        /// forPart picks b2_get_upload_part_url keyed by fileId, or b2_get_upload_url keyed by
        /// bucketId. The url argument first holds the endpoint and is then overwritten with the
        /// returned uploadUrl, and token receives the reply's authorizationToken.
        /// </summary>
        private void GetUploadUrl(string id, bool forPart, WLk url, WLk token)
        {
            BuildApiUrl(forPart ? "b2_get_upload_part_url" : "b2_get_upload_url", url);

            Y((forPart ? "fileId" : "bucketId"), id);

            m(url.R(), 1, "");

            v("/json/uploadUrl");

            url.J(J());

            v("/json/authorizationToken");

            token.J(J());
        }

        /// <summary>
        /// Starts a large file or resumes the one held in multipartFileId. It sends the data that
        /// has not been uploaded yet, finishes the file with Z, and returns its fileId. Once the
        /// upload finishes, all multipart state is cleared, so the next large upload starts fresh.
        /// </summary>
        private string UploadLargeFile(string bucketId, string fileName, long size)
        {
            WLk tempFile = new WLk();
            bool usedTempFile = false;
            string result;

            try
            {
                base.A = true;

                xC();

                // When T restored a state, the id is already held, so the upload resumes at the
                // stored part number instead of starting a new file.
                if (multipartFileId.l() == 0)
                {
                    multipartFileId.J(this.C(bucketId, fileName));
                    uploadPartNumber = 1;
                }

                // efb counts the bytes already sent as parts. Once it reaches size, no more part
                // data is sent and only the finish step runs.
                if (efb < size)
                {
                    if ((size > 0 || eff != null) && this.xQ())
                    {
                        // Copy the data to a temporary file to determine its length.
                        this.Px(tempFile);
                        g(tempFile.R(), true, uploadData, eff);
                        usedTempFile = true;
                        size = this.Pk(tempFile.R());
                    }

                    // A part URL and token kept from T or from an earlier attempt are reused, and
                    // new ones are fetched only when either is missing.
                    if (uploadPartUrl.l() == 0 || uploadPartToken.l() == 0)
                        this.GetUploadUrl(multipartFileId.R(), true, uploadPartUrl, uploadPartToken);

                    this.Y(size, uploadData, tempFile.R());
                }

                // The file id is copied into S before the multipart fields are passed through h(),
                // because S.R() then becomes the return value.
                this.Z(multipartFileId.R());

                S.J(multipartFileId.R());

                efb = 0;
                uploadPartNumber = 0;
                uploadPartUrl.h();
                uploadPartToken.h();
                multipartFileId.h();

                result = S.R();
            }
            finally
            {
                base.A = false;

                // Pm receives the temporary copy's path in the finally block, so it runs on
                // failure too.
                if (usedTempFile)
                    this.Pm(tempFile.R());

                fr();
            }

            return result;
        }

        /// <summary>
        /// Sends the upload data to the upload URL. The data may first be copied to a temporary
        /// file so its size is known. PA receives the size, and the X-Bz-Content-Sha1 header is set
        /// before the request.
        /// </summary>
        private void SendUpload(string url, string token, bool allowTempFile)
        {
            xy();

            WLk tempFile = new WLk();
            bool usedTempFile = false;

            long size = this.PH(uploadData);

            if (allowTempFile && (size > 0 || eff != null) && this.xQ())
            {
                // Copy the data to a temporary file to determine its length.
                this.Px(tempFile);
                g(tempFile.R(), true, uploadData, eff);
                usedTempFile = true;
                size = this.Pk(tempFile.R());
            }

            try
            {
                this.PA(size);

                ComputeSha1(tempFile.R(), null, S);
                this.k("X-Bz-Content-Sha1", S.R());

                base.Vp(token);

                // Depending on the PI check on the temp path, the bytes of uploadData go through
                // pp, or m is called with an empty body.
                if (PI(tempFile.R()))
                {
                    pp(url, 2, uploadData.Y(), uploadData.J(), true);
                }
                else
                {
                    m(url, 2, "");
                }
            }
            finally
            {
                // xU and the temp-file cleanup run in the finally block, whether or not the
                // request succeeded.
                xU();

                if (usedTempFile)
                    this.Pm(tempFile.R());
            }
        }

        /// <summary>
        /// Hashes and sends one part. On error 702 it asks for a new part URL and token once, then
        /// resends the same data with the same hash. Because uploadPartNumber rises only after a
        /// successful send, the retry reuses the same part number. Any other error, or a second
        /// failure, is passed to the caller.
        /// </summary>
        protected internal override void jI(IIW data, long offset)
        {
            WLk hash = new WLk();

            try
            {
                ComputeSha1("", data, hash);

                UploadPart(data, hash.R());
            }
            catch (WIk ex)
            {
                // VL raises 702 for token errors on uploads and parts, and also for
                // service_unavailable and busy. For part uploads (requestKind 3), VL also passes
                // the part token and URL through h() before raising it.
                if (ex.E() == 702)
                {
                    retryingUploadPart = true;
                    // With retryingUploadPart set, this fr() clears efg and extraQueryParams but
                    // skips base.fr().
                    fr();

                    this.GetUploadUrl(multipartFileId.R(), true, uploadPartUrl, uploadPartToken);

                    UploadPart(data, hash.R());
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                retryingUploadPart = false;
                fr();
            }
        }

        /// <summary>
        /// requestKind 3 is set first, so a token error on this request clears the part URL and
        /// token in VL.
        /// </summary>
        private void UploadPart(IIW data, string sha1)
        {
            requestKind = 3;

            base.Vp(uploadPartToken.R());

            s("X-Bz-Part-Number", uploadPartNumber);
            this.k("X-Bz-Content-Sha1", sha1);

            pp(uploadPartUrl.R(), 2, data.Y(), data.J(), true);

            // efb grows by the same count that pp just received as its length. For example, three
            // parts of 5242880 give efb 15728640 and leave uploadPartNumber at 4 when it started
            // at 1.
            efb += data.J();
            uploadPartNumber++;
        }

        /// <summary>
        /// Rebuilds url in result. Each entry of extraQueryParams and each pair already in the
        /// query string is passed to Y, and the query is then written again from efh.
        /// </summary>
        private void BuildRequestUrl(string url, WLk result)
        {
            result.J(url);
            result.C();

            for (int index = 0; index < extraQueryParams.Count; ++index)
            {
                dOd extra = (dOd)extraQueryParams[index];
                Y(extra.g(), extra.s());
            }

            int queryStart = result.TY('?');

            if (queryStart > -1)
            {
                IIk pairs = new IIk();
                U(result.TJ(queryStart + 1), "&", pairs);
                result.s(0, queryStart);

                WLk name = new WLk();
                WLk value = new WLk();

                for (int index = 0; index < pairs.x(); ++index)
                {
                    name.J(pairs.Y(index));

                    int equalsAt = name.TY('=');

                    // a=1 splits into the name a and the value 1. A pair with no '=' keeps its
                    // whole text as the name with an empty value. A pair starting with '=' is
                    // dropped.
                    if (equalsAt < 0 || equalsAt >= (name.l() - 1))
                    {
                        value.h();
                    }
                    else if (equalsAt > 0)
                    {
                        value.J(name.TJ(equalsAt + 1));
                        name.s(0, equalsAt);
                    }
                    else
                    {
                        continue;
                    }

                    Y(name.R(), value.R());
                }
            }

            for (int index = 0; index < efh.Count; ++index)
            {
                dOd query = (dOd)efh[index];
                // The first parameter opens with '?' and the rest are joined with '&'; for
                // example, two entries give ?x=1&y=2.
                result.o((index > 0) ? '&' : '?');
                result.To(query.g());
                result.o('=');
                result.To(query.s());
            }
        }

        /// <summary>
        /// Splits otherHeaders on CRLF into header entries on efg at the first colon. A line
        /// without a colon is appended, after a space, to the previous header's value. Lines
        /// without a colon before the first header are ignored.
        /// </summary>
        protected internal void KC()
        {
            WLk line = new WLk();
            IIH reader = new IIH();
            dOW header = null;

            reader.P(otherHeaders.R(), "\r\n");
            reader.P(true);

            while (reader.m())
            {
                line.J(reader.a());

                int colonAt = line.TY(':');

                if (colonAt >= 0)
                {
                    header = new dOW();
                    header.n(line.R(), colonAt);
                    line.TP(colonAt + 1);
                    line.m();
                    header.i(line.R());
                    efg.Add(header);
                }
                else if (header != null)
                {
                    line.m();
                    header.d(" ");
                    header.d(line.R());
                }
            }
        }

        /// <summary>
        /// Joins every efg entry as name, colon and value, each ending in CRLF, and passes the text
        /// to Vt.
        /// </summary>
        private void WriteRequestHeaders()
        {
            WLk text = new WLk();

            dOd header = null;

            for (int index = 0; index < efg.Count; ++index)
            {
                header = (dOd)efg[index];
                text.T(header.g());
                text.T(": ");
                text.T(header.s());
                text.T("\r\n");
            }

            base.Vt(text.R());
        }

        /// <summary>
        /// A negative length means the whole data array is sent.
        /// </summary>
        protected internal override void pp(string url, int method, byte[] data, int length, bool flag)
        {
            if (length < 0)
                length = data.Length;

            WLk requestUrl = new WLk();

            try
            {
                // Only general requests carry authToken here. Uploads and downloads pass their own
                // tokens to Vp before calling pp.
                if (requestKind == 0)
                    Vp(authToken.R());

                BuildRequestUrl(url, requestUrl);
                KC();
                WriteRequestHeaders();

                this.yC(requestUrl.R());

                Y(data, 0, length);

                J(method, flag);
            }
            finally
            {
                // Operations that send several requests keep base.A set so that xC is not run
                // after each inner request; they call it once at their start.
                if (!base.A)
                    xC();

                xI();
                fr();
            }
        }

        /// <summary>
        /// After every request it puts requestKind back to 0 and passes empty values to the base
        /// setters. This clears the credentials set by o(), the token, the content type and the
        /// extra headers, so none of them leak into the next request.
        /// </summary>
        protected internal override void fr()
        {
            requestKind = 0;

            if (retryingUploadPart)
            {
                efg.Clear();
                extraQueryParams.Clear();
            }
            else
            {
                base.fr();
            }

            // These run in both branches, so a retried part also starts from empty credentials and
            // token.
            base.yz("");
            base.VH("");
            base.Vp("");
            base.yI("");
            base.Vt("");
            base.yq("");
        }

        /// <summary>
        /// Builds "Server Error [code]: message" from the JSON error reply and throws WIk with a
        /// code chosen by matching that text. Token errors give 700, 701 or 702 according to
        /// requestKind. service_unavailable and busy give 702, unauthorized and unsupported give
        /// 603, and anything else gives 600.
        /// </summary>
        protected internal override void VL(WLk response)
        {
            WLk message = new WLk();

            base.Y();
            try
            {
                base.E.i(response.R());
                base.E.xK();

                base.E.m("/json/code");

                message.P("Server Error [%s]", J());

                if (base.F("/json/message") && !base.Z())
                {
                    message.T(": %s", J());
                }
            }
            catch (System.Exception)
            {
                // If the reply cannot be parsed, this fixed message is used, and it matches none
                // of the checks below, so the error becomes 600.
                message.J("Unable to parse the response error from the received data.");
            }

            if (message.TF("bad_auth_token") || message.TF("expired_auth_token"))
            {
                int code = 700;

                switch (requestKind)
                {
                    // Passes authToken through h(), so the next public call goes back through
                    // EnsureAuthorized to o().
                    case 0://General (i.e., authorize).
                        {
                            authToken.h();
                        }
                        break;
                    case 1://Download with DownloadAuthToken.
                        {
                            code = 701;
                        }
                        break;
                    case 2://Upload.
                        code = 702;
                        break;
                    case 3://UploadPart.
                        {
                            uploadPartToken.h();
                            uploadPartUrl.h();
                        }
                        code = 702;
                        break;
                }

                throw new WIk(code, message.R());
            }
            else if (message.TF("service_unavailable") || message.TF("busy"))
            {
                throw new WIk(702, message.R());
            }
            else if (message.TF("unauthorized") || message.TF("unsupported"))
            {
                throw new WIk(603, message.R());
            }

            throw new WIk(600, message.R());
        }
        /// <summary>
        /// This and the other forwarding methods below hand each event to the owner's dtH and do
        /// nothing when the owner was not one.
        /// </summary>
        public void u(string first, string second, string third, string fourth, string fifth, long value)
        {
            if (events != null)
                events.u(first, second, third, fourth, fifth, value);
        }

        public void tf(string first, string second, string third, long value)
        {
            if (events != null)
                events.tf(first, second, third, value);
        }

        public void p(string first, string second, string third, long value, string fourth, long secondValue, long thirdValue, string fifth, string sixth)
        {
            if (events != null)
                events.p(first, second, third, value, fourth, secondValue, thirdValue, fifth, sixth);
        }

        public override void LK(int first, int second, bool[] flags)
        {
            if (events != null)
                events.LK(first, second, flags);
        }

        public void tI(string ownerId, string fileName, string name, string value)
        {
            if (events != null)
                events.tI(ownerId, fileName, name, value);
        }

        public void pO(int number, string text, long value, long secondValue, string hash)
        {
            if (events != null)
                events.pO(number, text, value, secondValue, hash);
        }
    }
}
