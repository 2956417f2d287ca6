/*
 * Builds and sends REST requests to a blob storage service and turns the replies into blob
 * records, status fields and listener events. Every operation takes its settings from fields that
 * persist between calls: account, key, endpoint, container, lease, metadata and flags. Most
 * operations check their input, build an address with BuildUrl, add headers and query values, and
 * send. The sP override merges query values, adds headers, signs the request and sends the body.
 * Listing parses the XML reply in ParseBlobList, while property reads go through
 * ReadBlobProperties; both pass each result to the optional owner listener.
 */
namespace rxo220u {
    /// <summary>
    /// Keeps every request setting and the results of the last call as instance state, so calls
    /// depend on what earlier calls and property sets left behind. Each SMh callback is passed on
    /// to the owner when the owner implements SMh.
    /// </summary>
    internal sealed class AdO : AdM, SMh, SMX, JO {
        /// <summary>
        /// Set to -1 by Reset and reported as text by the read-only AppendedBlockCount property.
        /// </summary>
        private long appendedBlockCount;
        private bool autoAddBlocks;
        private bool encodeBlockIds;
        private bool includeSnapshots;
        private bool includeSoftDeleted;
        private bool includeUncommittedBlobs;
        /// <summary>
        /// Holds the x-ms-lease-time value returned by a break lease action (4), and -1 after any
        /// other lease action or a Reset.
        /// </summary>
        private int leaseBreakPeriod;
        private bool listWithMetadata;
        /// <summary>
        /// -1 means the listing request carries no maxresults value; SetMaxResults accepts only -1
        /// or 1 through 5000.
        /// </summary>
        private int maxResults;
        private bool sendMetadata;
        private bool sendMetadataOnCopy;
        private bool sendMetadataOnPutBlockList;
        private bool sendMetadataOnSnapshot;
        /// <summary>
        /// A block blob whose data is larger than this, in bytes, is uploaded in blocks rather than
        /// as a single request; -1 turns block splitting off.
        /// </summary>
        private long simpleUploadLimit;
        /// <summary>
        /// When true, listing keeps the BlobPrefix names in prefixes so the Prefix and PrefixCount
        /// properties can return them.
        /// </summary>
        private bool storePrefixList;
        private bool useSsl;
        /// <summary>
        /// Built from the same context as the base class; it signs requests in SetAuthorization and
        /// supplies the LastStringToSign property.
        /// </summary>
        private Alc authorizer;
        private Wkh containers = new Wkh();
        private Wkh blobs = new Wkh();
        /// <summary>
        /// Adu entries (id and type 0, 1 or 2) that G(blob, string) writes into the BlockList XML
        /// body; U(id, type), PutBlock and ParseBlockListString add entries to it.
        /// </summary>
        private Wkh blockList = new Wkh();
        private Wkh auxiliaryItems = new Wkh();
        private Wkh metadata = new Wkh();
        private Wkh pageRanges = new Wkh();
        /// <summary>
        /// AlB name and value pairs that AddExtraQueryParams copies into the query of every request
        /// sent through sP.
        /// </summary>
        private Wkh extraQueryParams = new Wkh();
        private AWY accessKey = new AWY();
        private AWY account = new AWY();
        private AWY apiVersion = new AWY();
        private AtY uploadData = new AtY();
        private AWY delimiter = new AWY();
        private AWY marker = new AWY();
        private AWY blockListSeparator = new AWY();
        private AWY container = new AWY();
        private AWY auxiliaryText = new AWY();
        private AWY copyId = new AWY();
        private AWY copyProgress = new AWY();
        private AWY copySourceUrl = new AWY();
        private AWY copyStatus = new AWY();
        private AWY copyStatusDescription = new AWY();
        private AWY endpoint = new AWY();
        private AWY ifMatch = new AWY();
        private AWY leaseId = new AWY();
        private AWY dateFormat = new AWY();
        private AWY prefix = new AWY();
        /// <summary>
        /// Prefix names gathered from BlobPrefix elements. A listing that continues from a marker
        /// appends to them only when storePrefixList is set.
        /// </summary>
        private AtJ prefixes = new AtJ();
        private AWY previousSnapshot = new AWY();
        private AWY sharedAccessSignature = new AWY();
        private AWY snapshot = new AWY();
        private AWY authorization = new AWY();
        private AWY otherHeaders = new AWY();
        /// <summary>
        /// Null when the owner does not implement SMh; every forwarding method at the end of the
        /// class checks for this.
        /// </summary>
        private SMh listener = null;
        /// <summary>
        /// Holds the target blob name only while UploadInBlocks runs; rF reads it to name the blob
        /// each block goes to.
        /// </summary>
        private AWY uploadBlobName = new AWY();

        /// <summary>
        /// The owner is used as the event listener when it implements SMh, and the context is
        /// shared with the request signer.
        /// </summary>
        public AdO(object owner, object context) : base(owner, context) {
            listener = owner as SMh;
            authorizer = new Alc(context);
            // Reset must run after the fields above are built, because it calls methods on every
            // one of them.
            Reset();
        }

        /// <summary>
        /// Restores every setting to its default. It runs once from the constructor and again from
        /// gv, so a reset object acts like a new one.
        /// </summary>
        private void Reset() {
            appendedBlockCount = -1;
            autoAddBlocks = true;
            encodeBlockIds = true;
            ((Adn)this).W = 104857600;
            includeSnapshots = false;
            includeSoftDeleted = false;
            includeUncommittedBlobs = false;
            leaseBreakPeriod = -1;
            listWithMetadata = false;
            maxResults = -1;
            prefixes.m();
            base.L = true;
            sendMetadata = false;
            sendMetadataOnCopy = false;
            sendMetadataOnPutBlockList = false;
            sendMetadataOnSnapshot = false;
            // 268435456 is 256 × 1024 × 1024, the 256 MB limit also used in the direct upload
            // check in S(blob, type, size).
            simpleUploadLimit = 268435456;
            storePrefixList = false;
            // HTTPS is the default scheme; the copy source address in f is always built with HTTPS
            // whatever this flag holds.
            useSsl = true;
            accessKey.C();
            containers.Clear();
            account.C();
            apiVersion.j("2019-02-02");
            blobs.Clear();
            uploadData.A();
            delimiter.C();
            marker.C();
            blockList.Clear();
            // With the default "," a block list string looks like "C:a,U:b"; ParseBlockListString
            // splits on this value.
            blockListSeparator.j(",");
            container.C();
            auxiliaryItems.Clear();
            auxiliaryText.C();
            copyId.C();
            copyProgress.C();
            copySourceUrl.C();
            copyStatus.C();
            copyStatusDescription.C();
            dateFormat.C();
            endpoint.j(".core.windows.net");
            ifMatch.C();
            leaseId.C();
            metadata.Clear();
            uploadBlobName.C();
            prefix.C();
            previousSnapshot.C();
            pageRanges.Clear();
            extraQueryParams.Clear();
            sharedAccessSignature.C();
            snapshot.C();
            authorization.C();
            otherHeaders.C();
        }

        public void Y(string value) {
            accessKey.j(value);
        }

        public void j(string value) {
            account.j(value);
        }

        public string h() {
            return apiVersion.R();
        }

        public void O(string value) {
            apiVersion.j(value);
        }

        public void C(string value) {
            authorization.j(value);
        }

        public Wkh K() {
            return blobs;
        }

        public void q(byte[] value) {
            uploadData.C(value);
        }

        public void T(string value) {
            delimiter.j(value);
        }

        public string E() {
            return marker.R();
        }

        /// <summary>
        /// Stores the container name with slashes stripped, so "/photos/" is kept as "photos" and
        /// cannot add extra path segments in BuildUrl.
        /// </summary>
        public void U(string value) {
            container.j(value);
            container.p("/", "");
            container.U();
        }

        public string A() {
            return endpoint.R();
        }

        /// <summary>
        /// Sets the endpoint suffix. An empty result falls back to the default ".core.windows.net",
        /// and one trailing slash is dropped so BuildUrl does not write a double slash before the
        /// container.
        /// </summary>
        public void R(string value) {
            endpoint.j(value);
            endpoint.p();
            if (endpoint.V() == 0) {
                endpoint.j(".core.windows.net");
            } else if (endpoint.d("/")) {
                endpoint.O(0, endpoint.V() - 1);
            }
        }

        private int GetMaxResults() {
            return maxResults;
        }

        /// <summary>
        /// Accepts -1 or any value from 1 to 5000; 0, -5 and 5001 all throw error 202 and leave
        /// maxResults unchanged.
        /// </summary>
        private void SetMaxResults(int value) {
            if (!((value == -1 || value >= 1) && value <= 5000)) {
                throw new Adl(202, "Valid values for MaxResults are -1 or 1-5000 (inclusive).");
            }
            maxResults = value;
        }

        public void E(string value) {
            prefix.j(value);
        }

        public string q() {
            return sharedAccessSignature.R();
        }

        public long b() {
            return simpleUploadLimit;
        }

        /// <summary>
        /// Accepts -1 through 268435456. For example, 300000000 throws error 202, while 0 makes
        /// every non-empty block blob upload go through blocks.
        /// </summary>
        public void V(long value) {
            if (!(value >= -1 && value <= 268435456)) {
                throw new Adl(202, "Invalid SimpleUploadLimit value.");
            }
            simpleUploadLimit = value;
        }

        public bool m() {
            return storePrefixList;
        }

        public void h(bool value) {
            storePrefixList = value;
        }

        /// <summary>
        /// Lets the base class clear its own state first, then restores this class's defaults.
        /// </summary>
        public override void gv() {
            base.gv();
            Reset();
        }

        /// <summary>
        /// Handles named properties one by one. A read/write branch returns the value as text when
        /// property.K() is true and otherwise stores property.A() and returns "". Read-only names
        /// are tested together with property.K(), so a set on one of them matches no branch here
        /// and goes on to base.PP.
        /// </summary>
        protected internal override string PP(AMR property) {
            if (property.h("APIVersion")) {
                if (property.K()) {
                    return h();
                }
                O(property.A());
                return "";
            }
            // Read-only: a set on AppendedBlockCount skips this branch and reaches base.PP at the
            // end.
            if (property.h("AppendedBlockCount") && property.K()) {
                return appendedBlockCount + "";
            }
            if (property.h("AutoAddBlocks")) {
                if (property.K()) {
                    return autoAddBlocks ? "True" : "False";
                }
                autoAddBlocks = property.q();
                return "";
            }
            // The Blob* properties index into the last listing's blobs; any index outside 0 to
            // count-1 throws error 605, so with 3 listed blobs only 0, 1 and 2 are valid.
            if (property.h("BlobAccessTier") && property.K()) {
                int index = property.G();
                if (index < 0 || index >= blobs.p()) {
                    throw new Adl(605, "Invalid index.");
                }
                return ((AdG)blobs.A(index)).O();
            }
            if (property.h("BlobAccessTierChanged") && property.K()) {
                int index = property.G();
                if (index < 0 || index >= blobs.p()) {
                    throw new Adl(605, "Invalid index.");
                }
                return ((AdG)blobs.A(index)).U();
            }
            if (property.h("BlobAccessTierInferred") && property.K()) {
                int index = property.G();
                if (index < 0 || index >= blobs.p()) {
                    throw new Adl(605, "Invalid index.");
                }
                return ((AdG)blobs.A(index)).R() ? "True" : "False";
            }
            if (property.h("BlobArchiveStatus") && property.K()) {
                int index = property.G();
                if (index < 0 || index >= blobs.p()) {
                    throw new Adl(605, "Invalid index.");
                }
                return ((AdG)blobs.A(index)).f();
            }
            // The index is checked before the read/write split, so a set with an invalid index
            // also throws 605. A valid set changes only the stored AdG record and sends nothing to
            // the server.
            if (property.h("BlobCacheControl")) {
                int index = property.G();
                if (index < 0 || index >= blobs.p()) {
                    throw new Adl(605, "Invalid index.");
                }
                AdG blob = (AdG)blobs.A(index);
                if (property.K()) {
                    return blob.q();
                }
                blob.h(property.A());
                return "";
            }
            if (property.h("BlobContentLanguage")) {
                int index = property.G();
                if (index < 0 || index >= blobs.p()) {
                    throw new Adl(605, "Invalid index.");
                }
                AdG blob = (AdG)blobs.A(index);
                if (property.K()) {
                    return blob.G();
                }
                blob.l(property.A());
                return "";
            }
            if (property.h("BlobRetentionDaysLeft") && property.K()) {
                int index = property.G();
                if (index < 0 || index >= blobs.p()) {
                    throw new Adl(605, "Invalid index.");
                }
                return ((AdG)blobs.A(index)).we() + "";
            }
            if (property.h("BlobSoftDeleteTime") && property.K()) {
                int index = property.G();
                if (index < 0 || index >= blobs.p()) {
                    throw new Adl(605, "Invalid index.");
                }
                return ((AdG)blobs.A(index)).wc();
            }
            // Changing the separator affects how a later block list string is split; for example,
            // with ";" the string "C:a;U:b" gives two entries.
            if (property.h("BlockListStringSeparator")) {
                if (property.K()) {
                    return blockListSeparator.R();
                }
                blockListSeparator.j(property.A());
                return "";
            }
            if (property.h("CopyId") && property.K()) {
                return copyId.R();
            }
            if (property.h("CopyProgress") && property.K()) {
                return copyProgress.R();
            }
            if (property.h("CopyStatus") && property.K()) {
                return copyStatus.R();
            }
            if (property.h("CopySourceURL")) {
                if (property.K()) {
                    return copySourceUrl.R();
                }
                copySourceUrl.j(property.A());
                return "";
            }
            if (property.h("CopyStatusDesc") && property.K()) {
                return copyStatusDescription.R();
            }
            if (property.h("EncodeBlockIds")) {
                if (property.K()) {
                    return encodeBlockIds ? "True" : "False";
                }
                encodeBlockIds = property.q();
                return "";
            }
            if (property.h("Endpoint")) {
                if (property.K()) {
                    return A();
                }
                R(property.A());
                return "";
            }
            if (property.h("IfMatch")) {
                if (property.K()) {
                    return ifMatch.R();
                }
                ifMatch.j(property.A());
                return "";
            }
            if (property.h("IncludeSnapshots")) {
                if (property.K()) {
                    return includeSnapshots ? "True" : "False";
                }
                includeSnapshots = property.q();
                return "";
            }
            if (property.h("IncludeSoftDeleted")) {
                if (property.K()) {
                    return includeSoftDeleted ? "True" : "False";
                }
                includeSoftDeleted = property.q();
                return "";
            }
            if (property.h("IncludeUncommittedBlobs")) {
                if (property.K()) {
                    return includeUncommittedBlobs ? "True" : "False";
                }
                includeUncommittedBlobs = property.q();
                return "";
            }
            // Returns the string the signer built for the most recent request signed through
            // SetAuthorization.
            if (property.h("LastStringToSign") && property.K()) {
                return authorizer.n();
            }
            if (property.h("LeaseBreakPeriod") && property.K()) {
                return leaseBreakPeriod + "";
            }
            if (property.h("ListWithMetadata")) {
                if (property.K()) {
                    return listWithMetadata ? "True" : "False";
                }
                listWithMetadata = property.q();
                return "";
            }
            // Writes go through SetMaxResults, so an out-of-range value throws 202 and the old
            // value stays.
            if (property.h("MaxResults")) {
                if (property.K()) {
                    return GetMaxResults() + "";
                }
                SetMaxResults(property.b());
                return "";
            }
            // Indexes pageRanges, which Reset empties; an index outside its current count throws
            // 605.
            if (property.h("PageRangeCleared") && property.K()) {
                int index = property.G();
                if (index < 0 || index >= pageRanges.p()) {
                    throw new Adl(605, "Invalid index.");
                }
                return ((AlJ)pageRanges.A(index)).w() ? "True" : "False";
            }
            // Valid only for indexes below PrefixCount; prefixes holds names only when
            // StorePrefixList was set during the listing.
            if (property.h("Prefix") && property.K()) {
                int index = property.G();
                if (index < 0 || index >= prefixes.E()) {
                    throw new Adl(605, "Invalid index.");
                }
                return prefixes.K(index);
            }
            if (property.h("PrefixCount") && property.K()) {
                return prefixes.E() + "";
            }
            if (property.h("PreviousSnapshot")) {
                if (property.K()) {
                    return previousSnapshot.R();
                }
                previousSnapshot.j(property.A());
                return "";
            }
            if (property.h("SendMetadata")) {
                if (property.K()) {
                    return sendMetadata ? "True" : "False";
                }
                sendMetadata = property.q();
                return "";
            }
            if (property.h("SendMetadataOnCopy")) {
                if (property.K()) {
                    return sendMetadataOnCopy ? "True" : "False";
                }
                sendMetadataOnCopy = property.q();
                return "";
            }
            if (property.h("SendMetadataOnPutBlockList")) {
                if (property.K()) {
                    return sendMetadataOnPutBlockList ? "True" : "False";
                }
                sendMetadataOnPutBlockList = property.q();
                return "";
            }
            if (property.h("SendMetadataOnSnapshot")) {
                if (property.K()) {
                    return sendMetadataOnSnapshot ? "True" : "False";
                }
                sendMetadataOnSnapshot = property.q();
                return "";
            }
            if (property.h("SharedAccessSignature")) {
                if (property.K()) {
                    return sharedAccessSignature.R();
                }
                sharedAccessSignature.j(property.A());
                return "";
            }
            // Writes go through V, so a value outside -1 to 268435456 throws 202.
            if (property.h("SimpleUploadLimit")) {
                if (property.K()) {
                    return b() + "";
                }
                V(property.m());
                return "";
            }
            if (property.h("StorePrefixList")) {
                if (property.K()) {
                    return m() ? "True" : "False";
                }
                h(property.q());
                return "";
            }
            // An empty DateFormat makes FormatDate return Last-Modified values exactly as the
            // server sent them.
            if (property.h("DateFormat")) {
                if (property.K()) {
                    return dateFormat.R();
                }
                dateFormat.j(property.A());
                return "";
            }
            return base.PP(property);
        }

        /// <summary>
        /// Adds one block entry: type 0, 1 or 2 is written later as Committed, Uncommitted or
        /// Latest in the BlockList body. An id that uQ rejects, or a type such as 3, adds nothing.
        /// </summary>
        public void U(string id, int type) {
            uQ(id, "Id must be specified when calling this method.");
            if (type < 0 || type > 2) {
                throw new Adl(202, "BlockListType must be 0, 1, or 2.");
            }
            Adu block = new Adu();
            block.G(id);
            block.i(type);
            blockList.Add(block);
        }

        /// <summary>
        /// Starts a server-side copy and returns the copy id when the reply status is "pending", or
        /// "" when the copy finished at once.
        /// </summary>
        public string f(string srcBlob, string destBlob, string destContainer) {
            // Without CopySourceURL the source is srcBlob in the Container property, so both must
            // be set. With CopySourceURL only a destination container is required, from Container
            // or destContainer.
            if (copySourceUrl.V() == 0) {
                CheckContainer();
                z(srcBlob, "SrcBlob must be specified when calling this method.", true);
            } else if (container.V() == 0 && base.Y(destContainer) == 0) {
                throw new Adl(202, "The destination container must be specified using the Container property or DestContainer when CopySourceURL is set.");
            }
            z(destBlob, "DestBlob must be specified when calling this method.", true);
            AWY url = new AWY();
            if (copySourceUrl.V() > 0) {
                un("x-ms-copy-source", copySourceUrl.R());
            } else {
                // The source address is always built with HTTPS. The finally block restores the
                // caller's useSsl even if BuildUrl throws for a missing account.
                bool oldUseSsl = useSsl;
                useSsl = true;
                try {
                    BuildUrl(container.R(), srcBlob, url);
                } finally {
                    useSsl = oldUseSsl;
                }
                // A snapshot id adds a snapshot query value, joined with "&" when the address
                // already has a query (for example from a shared access signature) and with "?"
                // otherwise.
                if (snapshot.V() > 0) {
                    url.l((url.qq('?') == -1) ? "?snapshot=" : "&snapshot=");
                    url.qS(snapshot.R());
                }
                un("x-ms-copy-source", url.R());
            }
            // A non-empty destContainer argument takes precedence over the Container property, so
            // the copy can target another container without changing Container.
            fve.j(base.Y(destContainer) > 0 ? destContainer : container.R());
            fve.U();
            BuildUrl(fve.R(), destBlob, url);
            ui("x-ms-lease-id", leaseId.R());
            if (sendMetadataOnCopy) {
                AddMetadataHeaders(metadata);
            }
            // When fuq is false, the If-None-Match: * header makes the copy fail if the
            // destination already exists; otherwise the IfMatch property is offered as If-Match.
            if (!fuq) {
                un("If-None-Match", "*");
            } else {
                ui("If-Match", ifMatch.R());
            }
            p(url.R(), 5, "");
            // Copy state comes only from the reply headers; on a later call the values are
            // replaced, not merged.
            ReadCopyStatus();
            return copyStatus.S("pending") ? copyId.R() : "";
        }

        /// <summary>
        /// Creates a blob: type 0 is BlockBlob, 1 is PageBlob and 2 is AppendBlob, matching
        /// GetBlobTypeName. Only block blobs send the upload data.
        /// </summary>
        public void S(string blob, int blobType, long pageBlobSize) {
            CheckContainer();
            z(blob, "Blob must be specified when calling this method.", true);
            if (blobType < 0 || blobType > 2) {
                throw new Adl(202, "BlobType must be 0, 1, or 2.");
            }
            // A page blob needs a non-negative size that is a multiple of 512; 1024 passes, 1000
            // and -512 throw 202. The size is not checked for the other types.
            if (blobType == 1 && !(pageBlobSize >= 0 && pageBlobSize % 512 == 0)) {
                throw new Adl(202, "When creating a page blob, PageBlobSize must be greater than or equal to 0, and a multiple of 512.");
            }
            long dataSize = 0;
            if (blobType == 0) {
                ((Adn)this).p();
                dataSize = rj(uploadData);
                // With splitting turned off (-1), data over 256 MB cannot be sent in one request.
                // For example, 300000000 bytes throws here before any request is built.
                if (simpleUploadLimit == -1 && dataSize > 268435456) {
                    AWY message = new AWY();
                    message.j("When performing a direct upload,  upload data size cannot be greater than ");
                    message.f(256);
                    message.l(" MB.");
                    throw new Adl(202, message.R());
                }
                // When fus is already above zero, an earlier block upload is partway done, so the
                // call goes straight to UploadInBlocks to continue it and returns.
                if (fus > 0) {
                    UploadInBlocks(blob, dataSize);
                    return;
                }
            }
            AWY url = new AWY();
            BuildUrl(container.R(), blob, url);
            GetBlobTypeName(blobType, fve);
            un("x-ms-blob-type", fve.R());
            ui("x-ms-lease-id", leaseId.R());
            if (blobType == 1) {
                uD("x-ms-blob-content-length", pageBlobSize);
            }
            if (sendMetadata) {
                AddMetadataHeaders(metadata);
            }
            if (!fuq) {
                un("If-None-Match", "*");
            } else {
                ui("If-Match", ifMatch.R());
            }
            // Example: with the default 256 MB limit, 300000000 bytes first sends a create request
            // without data and then uploads in blocks, while 1000 bytes goes out in one UploadData
            // call that may use a temp file.
            if (blobType == 0) {
                if (dataSize > simpleUploadLimit && simpleUploadLimit != -1) {
                    p(url.R(), 5, "");
                    UploadInBlocks(blob, dataSize);
                } else {
                    UploadData(url.R(), true);
                }
            } else {
                p(url.R(), 5, "");
            }
        }

        /// <summary>
        /// Deletes a blob or one of its snapshots. With a snapshot set, deleteAction is neither
        /// checked nor sent, because the snapshot query value selects what is deleted.
        /// </summary>
        public void n(string blob, int deleteAction) {
            CheckContainer();
            z(blob, "Blob must be specified when calling this method.", true);
            if (snapshot.V() == 0 && !(deleteAction >= 0 && deleteAction <= 2)) {
                throw new Adl(202, "DeleteAction must be 0, 1, or 2.");
            }
            AWY url = new AWY();
            BuildUrl(container.R(), blob, url);
            ui("x-ms-lease-id", leaseId.R());
            ui("If-Match", ifMatch.R());
            if (snapshot.V() > 0) {
                uR("snapshot", snapshot.R());
            } else if (deleteAction >= 1) {
                un("x-ms-delete-snapshots", deleteAction == 1 ? "only" : "include");
            }
            p(url.R(), 6, "");
        }

        /// <summary>
        /// Downloads a blob, or the snapshot named by the Snapshot setting, optionally limited to
        /// the range that rS builds, and reads the reply into uploadData.
        /// </summary>
        public void S(string blob) {
            CheckContainer();
            z(blob, "Blob must be specified when calling this method.", true);
            AWY url = new AWY();
            AWY range = new AWY();
            BuildUrl(container.R(), blob, url);
            uC("snapshot", snapshot.R());
            ui("x-ms-lease-id", leaseId.R());
            ui("If-Match", ifMatch.R());
            rS(range);
            ui("x-ms-range", range.R());
            // The base.z() call in finally runs even when the request throws, so the settings
            // changed by rz(true) and yU(true) do not carry over to the next call.
            try {
                rz(true);
                yU(true);
                m(url.R(), 1, "", false);
            } finally {
                base.z();
            }
            l(uploadData, true);
        }

        /// <summary>
        /// Runs a lease action on a blob, or on the container when blob is empty: 0 acquire, 1
        /// renew, 2 change, 3 release, 4 break (see GetLeaseActionName).
        /// </summary>
        public void G(string blob, int leaseAction, string newLeaseId, int duration) {
            if (leaseAction < 0 || leaseAction > 4) {
                throw new Adl(202, "LeaseAction must be 0, 1, 2, 3, or 4.");
            }
            // Renew, change and release act on an existing lease, so they need the LeaseId
            // property; acquire and break do not.
            if (leaseAction >= 1 && leaseAction <= 3 && leaseId.V() == 0) {
                throw new Adl(202, "The LeaseId property must be set before calling this method with a LeaseAction of 1, 2, or 3.");
            }
            if (leaseAction == 2 && base.Y(newLeaseId) == 0) {
                throw new Adl(202, "When LeaseAction is 2, NewLeaseId must be specified.");
            }
            // Acquire takes -1 for an infinite lease or 15 to 60 seconds, so 10 and 61 throw.
            // Break takes -1 or 0 to 60, and -1 sends no break period.
            if (leaseAction == 0 && duration != -1 && !(duration >= 15 && duration <= 60)) {
                throw new Adl(202, "When LeaseAction is 0, Duration must be -1 (infinite), or a number of seconds in the range 15 to 60.");
            }
            if (leaseAction == 4 && duration != -1 && !(duration >= 0 && duration <= 60)) {
                throw new Adl(202, "When LeaseAction is 4, Duration must be -1 (unspecified), or a number of seconds in the range 0 to 60.");
            }
            AWY url = new AWY();
            BuildUrl(container.R(), blob, url);
            uR("comp", "lease");
            GetLeaseActionName(leaseAction, fve);
            un("x-ms-lease-action", fve.R());
            // An empty blob name turns this into a container lease through restype=container.
            // If-Match is sent only for a blob lease.
            if (base.Y(blob) == 0) {
                uR("restype", "container");
            } else {
                ui("If-Match", ifMatch.R());
            }
            if (leaseAction >= 1 && leaseAction <= 3) {
                un("x-ms-lease-id", leaseId.R());
            }
            if (leaseAction == 0 || leaseAction == 2) {
                ui("x-ms-proposed-lease-id", newLeaseId);
            }
            if (leaseAction == 0) {
                uu("x-ms-lease-duration", duration);
            }
            if (leaseAction == 4 && duration != -1) {
                uu("x-ms-lease-break-period", duration);
            }
            p(url.R(), 5, "");
            // After success, LeaseId tracks the current lease: acquire (0) and renew (1) store the
            // id from the reply, change stores newLeaseId, release clears it, and break leaves it
            // as it was.
            if (leaseAction <= 1) {
                leaseId.j(UW("x-ms-lease-id"));
            } else if (leaseAction == 2) {
                leaseId.j(newLeaseId);
            } else if (leaseAction == 3) {
                leaseId.C();
            }
            // Only a break reports the time left on the lease; every other action sets the value
            // back to -1.
            leaseBreakPeriod = leaseAction == 4 ? un(UW("x-ms-lease-time")) : -1;
        }

        /// <summary>
        /// Lists one page of blobs in the container. It uses marker, prefix, delimiter and
        /// maxResults as query values, and after parsing leaves the next-page marker in marker.
        /// </summary>
        public void R() {
            CheckContainer();
            AWY url = new AWY();
            BuildUrl(container.R(), "", url);
            uR("restype", "container");
            uR("comp", "list");
            uC("marker", marker.R());
            uC("prefix", prefix.R());
            uC("delimiter", delimiter.R());
            U(maxResults > 0, "maxresults", maxResults);
            // The include value joins the chosen options with ","; for example, soft-deleted plus
            // metadata gives "deleted,metadata". With no option chosen the joined text is empty.
            AtJ include = new AtJ();
            if (includeSoftDeleted) {
                include.G("deleted");
            }
            if (listWithMetadata) {
                include.G("metadata");
            }
            if (includeSnapshots) {
                include.G("snapshots");
            }
            if (includeUncommittedBlobs) {
                include.G("uncommittedblobs");
            }
            l(include, ",", fve);
            uC("include", fve.R());
            p(url.R(), 1, "");
            // Results from an earlier page are kept only when N is true and this request continued
            // from a marker; a first-page request always starts with empty lists.
            if (!(N && marker.V() != 0)) {
                blobs.Clear();
            }
            if (!(storePrefixList && marker.V() != 0)) {
                prefixes.m();
            }
            ParseBlobList();
            // When the reply has no NextMarker the marker is cleared, so an empty marker after
            // this call means the last page was read.
            if (!Y("/EnumerationResults/NextMarker", marker)) {
                marker.C();
            }
        }

        /// <summary>
        /// Uploads uploadData as one uncommitted block and returns the block id as it was sent,
        /// Base64 encoded when EncodeBlockIds is set.
        /// </summary>
        public string O(string blob, string blockId) {
            CheckContainer();
            z(blob, "BlockBlob must be specified when calling this method.", true);
            uQ(blockId, "BlockId must be specified when calling this method.");
            PutBlock(blob, blockId, fve, null);
            return fve.R();
        }

        /// <summary>
        /// Commits blockList (optionally replaced from blockListString) as the blob's content,
        /// keeping the existing blob's content headers and, unless told otherwise, its metadata.
        /// </summary>
        public void G(string blob, string blockListString) {
            CheckContainer();
            z(blob, "BlockBlob must be specified when calling this method.", true);
            try {
                // The fva flag is raised here so that the nested property request does not run Vx
                // when it finishes. It is cleared again in the finally block below.
                if (!fva) {
                    fva = true;
                    Vx();
                }
                AWY savedHeaders = new AWY();
                AdG properties = new AdG();
                Wkh existingMetadata = new Wkh();
                ui("If-Match", ifMatch.R());
                // Custom headers are held back while the existing properties are fetched, then
                // restored. A failed fetch, such as for a blob that does not exist yet, is ignored
                // and leaves properties empty.
                savedHeaders.qy(otherHeaders);
                otherHeaders.C();
                try {
                    p(blob, "", properties);
                    ReadResponseMetadata(existingMetadata);
                } catch (System.Exception) {
                }
                otherHeaders.qy(savedHeaders);
                // An existing blob (one with a name) whose type is not block (0) cannot take a
                // block list, so error 604 is thrown before anything is committed.
                if (base.Y(properties.wt()) > 0 && properties.wf() != 0) {
                    throw new Adl(604, "The specified blob is not a block blob.");
                }
                ParseBlockListString(blockListString);
                AWY url = new AWY();
                BuildUrl(container.R(), blob, url);
                uR("comp", "blocklist");
                // The ETag just fetched is sent as If-Match, so the commit fails if another writer
                // changed the blob in between. With no ETag, for example for a new blob, the
                // IfMatch property is used.
                ui("If-Match", base.Y(properties.ww()) > 0 ? properties.ww() : ifMatch.R());
                // Unless SendMetadataOnPutBlockList is set, the metadata read from the existing
                // blob is sent again, so committing blocks does not wipe it.
                AddMetadataHeaders(sendMetadataOnPutBlockList ? metadata : existingMetadata);
                if (properties.wO()) {
                    ui("x-ms-lease-id", leaseId.R());
                }
                // The existing blob's content headers are copied to the commit unless otherHeaders
                // passes the x-ms-blob- check, in which case the caller's own headers are used
                // instead.
                if (!otherHeaders.qR("x-ms-blob-")) {
                    ui("x-ms-blob-cache-control", properties.q());
                    ui("x-ms-blob-content-disposition", properties.h());
                    ui("x-ms-blob-content-encoding", properties.A());
                    ui("x-ms-blob-content-language", properties.G());
                    ui("x-ms-blob-content-md5", properties.Y());
                    ui("x-ms-blob-content-type", properties.z());
                }
                l();
                base.W.m("BlockList", "");
                AWY elementName = new AWY();
                // Writes one element per entry in list order, named Committed, Uncommitted or
                // Latest by type; with encodeBlockIds the id is written in its encoded form,
                // matching what PutBlock sent.
                for (int index = 0; index < blockList.p(); index++) {
                    Adu block = (Adu)blockList.A(index);
                    GetBlockListTypeName(block.T(), false, elementName);
                    if (encodeBlockIds) {
                        block.K(fve);
                        base.G(elementName.R(), fve.R());
                    } else {
                        base.G(elementName.R(), block.f());
                    }
                }
                base.W.x();
                base.W.T();
                p(url.R(), 5, base.W.n());
            } finally {
                fva = false;
                sLQ();
            }
        }

        /// <summary>
        /// Sends each metadata item as a header, adding the x-ms-meta- prefix when it is missing:
        /// "color" becomes x-ms-meta-color, and "x-ms-meta-color" is sent unchanged.
        /// </summary>
        private void AddMetadataHeaders(Wkh items) {
            AWY name = new AWY();
            for (int index = 0; index < items.p(); index++) {
                AlY item = (AlY)items.A(index);
                name.j(item.n());
                if (!name.b("x-ms-meta-")) {
                    name.j("x-ms-meta-");
                    name.l(item.n());
                }
                un(name.R(), item.w());
            }
        }

        private void BuildUrl(string containerName, string blob, AWY url) {
            if (account.V() == 0) {
                throw new Adl(603, "Account must be set.");
            }
            url.j(useSsl ? "https://" : "http://");
            url.l(account.R());
            url.l(".blob");
            url.l(endpoint.R());
            url.h('/');
            if (base.Y(containerName) > 0) {
                url.l(containerName);
                if (base.Y(blob) > 0) {
                    url.h('/');
                    Alc.Y(blob, url);
                }
            }
            // The shared access signature is added last, so it follows the path and comes before
            // any query values sP adds later.
            AppendSharedAccessSignature(url);
        }

        /// <summary>
        /// Replaces blockList from text such as "C:a,U:b,L:c", which gives (a, 0), (b, 1), (c, 2).
        /// Empty or null text leaves the current list untouched, and a string that yields no items
        /// throws 202.
        /// </summary>
        private void ParseBlockListString(string text) {
            if (base.Y(text) == 0) {
                return;
            }
            AtJ items = new AtJ();
            f(text, blockListSeparator.R(), items, false, false, true);
            if (items.E() == 0) {
                throw new Adl(202, "Malformed block list string.");
            }
            blockList.Clear();
            for (int index = 0; index < items.E(); index++) {
                string item = items.K(index);
                int type;
                if (V("C:", item, 2) == 0) {
                    type = 0;
                } else if (V("U:", item, 2) == 0) {
                    type = 1;
                } else if (V("L:", item, 2) == 0) {
                    type = 2;
                } else {
                    throw new Adl(202, "Malformed block list string; each item must begin with \"C:\", \"U:\", or \"L:\".");
                }
                // An item with a valid prefix but no id, such as "C:", throws 202. Because the
                // list was already cleared, entries parsed before the bad item stay in blockList.
                if (base.Y(item) <= 2) {
                    throw new Adl(202, "Malformed block string; each item must include a block Id.");
                }
                U(item.Substring(2), type);
            }
        }

        /// <summary>
        /// Returns value unchanged when no output format is set or the value is empty. Otherwise it
        /// reads value with inputFormat, for example the RFC 1123 pattern used for Last-Modified,
        /// and writes it in the caller's format.
        /// </summary>
        private string FormatDate(string value, string inputFormat, AWY outputFormat) {
            if (outputFormat.V() == 0 || value.Length == 0) {
                return value;
            }
            Wkn converter = new Wkn(value, inputFormat);
            return converter.R(outputFormat.R());
        }

        /// <summary>
        /// Fetches a blob's (or snapshot's) properties with a request of kind 3 and fills the given
        /// AdG from the reply headers; G(blob, string) uses it to read the existing blob before a
        /// commit.
        /// </summary>
        protected internal void p(string blob, string snapshotId, AdG properties) {
            AWY url = new AWY();
            BuildUrl(container.R(), blob, url);
            uC("snapshot", snapshotId);
            p(url.R(), 3, "");
            ReadBlobProperties(blob, snapshotId, properties);
        }

        /// <summary>
        /// The reverse of GetBlobTypeName: "AppendBlob" gives 2 and "PageBlob" gives 1, and
        /// anything else, including an empty or missing value, gives 0 (block).
        /// </summary>
        private int ParseBlobType(string value) {
            if (((WfG)this).p(value, "AppendBlob") == 0) {
                return 2;
            }
            if (((WfG)this).p(value, "PageBlob") == 0) {
                return 1;
            }
            return 0;
        }

        private void GetBlobTypeName(int type, AWY result) {
            switch (type) {
                case 2:
                    result.j("AppendBlob");
                    break;
                case 1:
                    result.j("PageBlob");
                    break;
                default:
                    result.j("BlockBlob");
                    break;
            }
        }

        /// <summary>
        /// forQuery chooses between lower-case query names and the capitalized XML element names
        /// used in the BlockList body; type 2 is "all" in a query but "Latest" in XML.
        /// </summary>
        private void GetBlockListTypeName(int type, bool forQuery, AWY result) {
            switch (type) {
                case 2:
                    result.j(forQuery ? "all" : "Latest");
                    break;
                case 1:
                    result.j(forQuery ? "uncommitted" : "Uncommitted");
                    break;
                default:
                    result.j(forQuery ? "committed" : "Committed");
                    break;
            }
        }

        /// <summary>
        /// Maps lease action codes 0 to 4 to the x-ms-lease-action values; any code outside that
        /// range would become "acquire", but G rejects such codes first.
        /// </summary>
        private void GetLeaseActionName(int action, AWY result) {
            switch (action) {
                case 4:
                    result.j("break");
                    break;
                case 3:
                    result.j("release");
                    break;
                case 2:
                    result.j("change");
                    break;
                case 1:
                    result.j("renew");
                    break;
                default:
                    result.j("acquire");
                    break;
            }
        }

        /// <summary>
        /// Maps lease state text to codes: broken 4, breaking 3, expired 2, leased 1, and anything
        /// else, including "available" or an empty value, 0.
        /// </summary>
        private int ParseLeaseState(string value) {
            if (((WfG)this).p(value, "broken") == 0) {
                return 4;
            }
            if (((WfG)this).p(value, "breaking") == 0) {
                return 3;
            }
            if (((WfG)this).p(value, "expired") == 0) {
                return 2;
            }
            if (((WfG)this).p(value, "leased") == 0) {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Clears the record, then fills it from the headers of the last reply. The sequence number
        /// is read only for page blobs (type 1), so the type must be parsed before that check.
        /// </summary>
        private void ReadBlobProperties(string blob, string snapshotId, AdG properties) {
            properties.w();
            properties.n(UW("x-ms-access-tier"));
            properties.E(UW("x-ms-access-tier-change-time"));
            properties.x(C("true", UW("x-ms-access-tier-inferred")) == 0);
            properties.G(UW("x-ms-archive-status"));
            properties.h(UW("Cache-Control"));
            properties.m(container.R());
            properties.d(UW("Content-Disposition"));
            properties.T(UW("Content-Encoding"));
            properties.l(UW("Content-Language"));
            properties.w(ui(UW("Content-Length")));
            properties.b(UW("Content-MD5"));
            properties.i(UW("Content-Type"));
            properties.j(UW("x-ms-creation-time"));
            properties.C(UW("ETag"));
            properties.R(C("locked", UW("x-ms-lease-status")) == 0);
            properties.z(C("infinite", UW("x-ms-lease-duration")) == 0);
            properties.yn(ParseLeaseState(UW("x-ms-lease-state")));
            // Last-Modified arrives in RFC 1123 form, such as "Mon, 01 Jan ... GMT", and is
            // rewritten only when DateFormat is set.
            properties.yx(FormatDate(UW("Last-Modified"), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", dateFormat));
            properties.yG(blob);
            properties.ym(snapshotId);
            properties.yl(ParseBlobType(UW("x-ms-blob-type")));
            if (properties.wf() == 1) {
                properties.yh(ui(UW("x-ms-blob-sequence-number")));
            }
        }

        /// <summary>
        /// Walks the children of /EnumerationResults/Blobs with 1-based positions. Blob elements
        /// become AdG records in blobs and raise the L event, and BlobPrefix elements raise FJ.
        /// </summary>
        private void ParseBlobList() {
            AWY containerName = new AWY();
            // Uses the ContainerName reported in the reply, and falls back to the Container
            // property when the reply does not carry one.
            if (!K("/EnumerationResults", "ContainerName", containerName)) {
                containerName.qy(container);
            }
            base.T("/EnumerationResults/Blobs");
            int count = U();
            AWY path = new AWY();
            // Each child is tested optionally, field by field, so a missing element leaves that
            // field at the AdG default rather than failing the whole listing.
            for (int index = 1; index <= count; index++) {
                O("/EnumerationResults/Blobs", index);
                if (((WfG)this).p("Blob", i()) == 0) {
                    path.j(base.T());
                    AdG blob = new AdG();
                    blob.m(containerName.R());
                    if (p(path.R(), "/Properties/AccessTier")) {
                        blob.n(O());
                    }
                    if (p(path.R(), "/Properties/AccessTierChangeTime")) {
                        blob.E(O());
                    }
                    if (p(path.R(), "/Properties/AccessTierInferred")) {
                        blob.x(n());
                    }
                    if (p(path.R(), "/Properties/ArchiveStatus")) {
                        blob.G(O());
                    }
                    if (p(path.R(), "/Properties/Cache-Control")) {
                        blob.h(O());
                    }
                    if (p(path.R(), "/Properties/Content-Disposition")) {
                        blob.d(O());
                    }
                    if (p(path.R(), "/Properties/Content-Encoding")) {
                        blob.T(O());
                    }
                    if (p(path.R(), "/Properties/Content-Language")) {
                        blob.l(O());
                    }
                    if (p(path.R(), "/Properties/Content-Length")) {
                        blob.w(base.C());
                    }
                    if (p(path.R(), "/Properties/Content-MD5")) {
                        blob.b(O());
                    }
                    if (p(path.R(), "/Properties/Content-Type")) {
                        blob.i(O());
                    }
                    if (p(path.R(), "/Properties/Creation-Time")) {
                        blob.j(O());
                    }
                    if (p(path.R(), "/Properties/Etag")) {
                        blob.C(O());
                    }
                    if (p(path.R(), "/Properties/LeaseStatus")) {
                        blob.R(((WfG)this).p("locked", O()) == 0);
                    }
                    if (p(path.R(), "/Properties/LeaseDuration")) {
                        blob.z(((WfG)this).p("infinite", O()) == 0);
                    }
                    if (p(path.R(), "/Properties/LeaseState")) {
                        blob.yn(ParseLeaseState(O()));
                    }
                    if (p(path.R(), "/Properties/RemainingRetentionDays")) {
                        blob.yE(w());
                    }
                    if (p(path.R(), "/Properties/Last-Modified")) {
                        blob.yx(FormatDate(O(), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", dateFormat));
                    }
                    if (p(path.R(), "/Name")) {
                        blob.yG(O());
                    }
                    if (p(path.R(), "/Properties/x-ms-blob-sequence-number")) {
                        blob.yh(base.C());
                    }
                    if (p(path.R(), "/Snapshot")) {
                        blob.ym(O());
                    }
                    if (p(path.R(), "/Deleted")) {
                        blob.yd(n());
                    }
                    if (p(path.R(), "/Properties/DeletedTime")) {
                        blob.yT(O());
                    }
                    if (p(path.R(), "/Properties/BlobType")) {
                        blob.yl(ParseBlobType(O()));
                    }
                    // The record is added and announced before its metadata is read, so listeners
                    // get the L event for a blob before its B events.
                    blobs.Add(blob);
                    L(blob.wt(), blob.m(), blob.wf(), blob.wR(), blob.i(), blob.z(), blob.wN(), blob.wU(), blob.ww(), blob.wL(), blob.wO(), blob.ws());
                    // Metadata is read only when ListWithMetadata was set and the blob's Metadata
                    // element has children. Entries named x-ms-invalid-name are skipped, and each
                    // other entry raises B with the container, blob, snapshot, name and value.
                    if (listWithMetadata && p(path.R(), "/Metadata") && U() > 0) {
                        path.j(base.T());
                        int metadataCount = U();
                        for (int item = 1; item <= metadataCount; item++) {
                            O(path.R(), item);
                            if (((WfG)this).p("x-ms-invalid-name", i()) != 0) {
                                B(blob.m(), blob.wt(), blob.wR(), i(), O());
                            }
                        }
                    }
                } else if (((WfG)this).p("BlobPrefix", i()) == 0) {
                    // For a prefix entry, the Name is stored only when StorePrefixList is set, but
                    // FJ is raised either way.
                    G("/EnumerationResults/Blobs", index, "/Name");
                    if (storePrefixList) {
                        prefixes.G(O());
                    }
                    FJ(O());
                }
            }
        }

        /// <summary>
        /// Replaces all four copy fields from the last reply's headers; f decides its return value
        /// from the status read here.
        /// </summary>
        private void ReadCopyStatus() {
            copyId.j(UW("x-ms-copy-id"));
            copyProgress.j(UW("x-ms-copy-progress"));
            copyStatus.j(UW("x-ms-copy-status"));
            copyStatusDescription.j(UW("x-ms-copy-status-description"));
        }

        /// <summary>
        /// Collects every x-ms-meta- reply header as an AlY item, named without its prefix (10 is
        /// the length of "x-ms-meta-"), so x-ms-meta-color becomes an item named color; other
        /// headers are ignored.
        /// </summary>
        private void ReadResponseMetadata(Wkh items) {
            AWY name = new AWY();
            Wkh headers = wg();
            for (int index = 0; index < headers.p(); index++) {
                AYB header = (AYB)headers.A(index);
                name.j(header.w());
                if (name.b("x-ms-meta-")) {
                    name.A(10);
                    AlY item = new AlY();
                    item.d(name.R());
                    item.h(header.C());
                    items.Add(item);
                }
            }
        }

        /// <summary>
        /// Sends one block. encodedId receives the id as sent, encoded when encodeBlockIds is set.
        /// Data given by rF goes out directly, while null data sends uploadData without a temp
        /// file.
        /// </summary>
        private void PutBlock(string blob, string blockId, AWY encodedId, AtY data) {
            AWY url = new AWY();
            BuildUrl(container.R(), blob, url);
            uR("comp", "block");
            encodedId.C();
            if (encodeBlockIds) {
                encodedId.BB(blockId, base.Y(blockId));
            } else {
                encodedId.j(blockId);
            }
            uR("blockid", encodedId.R());
            ui("x-ms-lease-id", leaseId.R());
            if (data != null) {
                sP(url.R(), 5, data.Y(), data.m(), false);
            } else {
                UploadData(url.R(), false);
            }
            // With autoAddBlocks the raw (unencoded) id is recorded as an uncommitted entry, so a
            // later commit writes it through the same encoding rule.
            if (autoAddBlocks) {
                U(blockId, 1);
            }
        }

        /// <summary>
        /// Sends uploadData as the body. When allowTempFile is set, there is data or fuy is set,
        /// and the base check passes, the data is first written to a temp file whose size replaces
        /// the computed one.
        /// </summary>
        private void UploadData(string url, bool allowTempFile) {
            ((Adn)this).p();
            AWY tempFile = new AWY();
            bool usedTempFile = false;
            long size = rj(uploadData);
            if (allowTempFile && !(size <= 0 && fuy == null) && ((Adn)this).b()) {
                rd(tempFile);
                E(tempFile.R(), true, uploadData, fuy);
                usedTempFile = true;
                size = rA(tempFile.R());
            }
            // Whether the body is streamed depends on the temp file path. Only the non-streamed
            // branch reports the size to the signer here, since sP reports the length itself for
            // the streamed branch.
            bool streamed = yn(tempFile.R());
            try {
                yG(size);
                if (streamed) {
                    sP(url, 5, uploadData.Y(), uploadData.m(), false);
                } else {
                    authorizer.K(size);
                    p(url, 5, "");
                }
            } finally {
                VV();
                if (usedTempFile) {
                    rm(tempFile.R());
                }
            }
        }

        /// <summary>
        /// Uploads a block blob in chunks and then commits them. fus counts bytes already sent, so
        /// a call with fus above zero continues an earlier upload instead of starting over.
        /// </summary>
        private void UploadInBlocks(string blob, long size) {
            AWY tempFile = new AWY();
            bool usedTempFile = false;
            bool oldSendMetadataOnPutBlockList = sendMetadataOnPutBlockList;
            try {
                fva = true;
                Vx();
                // Nothing more is sent when fus already covers size. A zero fus means a fresh
                // start, so stale block entries are cleared first.
                if (fus < size) {
                    if (fus == 0) {
                        blockList.Clear();
                    }
                    if (!(size <= 0 && fuy == null) && ((Adn)this).b()) {
                        rd(tempFile);
                        E(tempFile.R(), true, uploadData, fuy);
                        usedTempFile = true;
                        size = rA(tempFile.R());
                    }
                    uploadBlobName.j(blob);
                    V(size, uploadData, tempFile.R());
                }
                // For the commit, metadata follows SendMetadata, as it does for a single-request
                // upload; the caller's SendMetadataOnPutBlockList is restored in finally.
                sendMetadataOnPutBlockList = sendMetadata;
                G(blob, "");
                // Resetting fus after a successful commit makes the next upload start fresh; after
                // a failure fus keeps its count so a retry through S continues where it stopped.
                fus = 0;
            } finally {
                sendMetadataOnPutBlockList = oldSendMetadataOnPutBlockList;
                fva = false;
                uploadBlobName.C();
                if (usedTempFile) {
                    rm(tempFile.R());
                }
                sLQ();
            }
        }

        private void CheckContainer() {
            if (container.V() == 0) {
                throw new Adl(604, "The Container property must be set before calling this method.");
            }
        }

        /// <summary>
        /// Handles one chunk of a block upload. It forces automatic block listing and id encoding
        /// for this block only, gets a new id from Ur, sends the chunk to uploadBlobName and adds
        /// its length to fus.
        /// </summary>
        protected internal override void rF(AtY data, long position) {
            bool oldAutoAddBlocks = autoAddBlocks;
            bool oldEncodeBlockIds = encodeBlockIds;
            autoAddBlocks = encodeBlockIds = true;
            try {
                AWY blockId = new AWY();
                Ur(blockId);
                PutBlock(uploadBlobName.R(), blockId.R(), fve, data);
                fus += data.m();
            } finally {
                autoAddBlocks = oldAutoAddBlocks;
                encodeBlockIds = oldEncodeBlockIds;
            }
        }

        /// <summary>
        /// With skipExisting set, a parameter whose name is already in base.q is not added again;
        /// sP calls this with false, so every extra parameter is always added.
        /// </summary>
        private void AddExtraQueryParams(bool skipExisting) {
            for (int index = 0; index < extraQueryParams.p(); index++) {
                AlB param = (AlB)extraQueryParams.A(index);
                if (!skipExisting || !uk(base.q, param.E())) {
                    uR(param.E(), param.R());
                }
            }
        }

        /// <summary>
        /// Adds the SharedAccessSignature value to the address; a value given with a leading part
        /// ending in '?' has that part dropped. The joiner is "&amp;" when the address already has
        /// a query and "?" otherwise.
        /// </summary>
        private void AppendSharedAccessSignature(AWY url) {
            if (base.Y(q()) <= 0) {
                return;
            }
            AWY signature = new AWY();
            signature.j(q());
            int position = signature.qq('?');
            if (position > -1) {
                signature.A(position + 1);
            }
            position = url.qq('?');
            if (position == -1) {
                url.l("?");
            } else {
                url.l("&");
            }
            url.l(signature.R());
        }

        /// <summary>
        /// Moves any query values in url into base.q and then writes every entry of base.q back
        /// after the path, so values from the address, extra parameters and added values all end up
        /// in one query.
        /// </summary>
        private void BuildRequestUrl(string url, AWY result) {
            result.j(url);
            result.f();
            int position = result.qq('?');
            if (position > -1) {
                AtJ pairs = new AtJ();
                C(result.qP(position + 1), "&", pairs);
                result.O(0, position);
                AWY name = new AWY();
                AWY value = new AWY();
                for (int index = 0; index < pairs.E(); index++) {
                    name.j(pairs.K(index));
                    int separator = name.qq('=');
                    // "a=1" gives name a and value 1. A pair starting with "=" such as "=1" is
                    // skipped, and a pair without "=" such as "a" is added with an empty value.
                    if (separator >= 0 && separator < name.V() - 1) {
                        if (separator <= 0) {
                            continue;
                        }
                        value.j(name.qP(separator + 1));
                        value.G();
                        name.O(0, separator);
                    } else {
                        value.C();
                    }
                    uR(name.R(), value.R());
                }
            }
            // The first parameter is joined with '?' and the rest with '&'; an empty base.q leaves
            // result without a query part.
            for (int index = 0; index < base.q.p(); index++) {
                AlB param = (AlB)base.q.A(index);
                result.h(index > 0 ? '&' : '?');
                result.qS(param.E());
                result.h('=');
                result.qS(param.R());
            }
        }

        /// <summary>
        /// Adds x-ms-version from the API version, then turns each "Name: value" line of
        /// otherHeaders into a header. A line without ':' continues the previous header after a
        /// space; one that comes before any header is dropped.
        /// </summary>
        private void AddRequestHeaders() {
            AWY line = new AWY();
            un("x-ms-version", apiVersion.R());
            AtA reader = new AtA();
            AlB header = null;
            reader.G(otherHeaders.R(), "\r\n");
            reader.U(true);
            while (reader.w()) {
                line.j(reader.G());
                int separator = line.qq(':');
                if (separator >= 0) {
                    header = new AlB();
                    header.q(line.R(), separator);
                    line.qI(separator + 1);
                    line.p();
                    header.h(line.R());
                    fuz.Add(header);
                } else if (header != null) {
                    line.p();
                    header.n(" ");
                    header.n(line.R());
                }
            }
        }

        /// <summary>
        /// An Authorization property given by the caller is sent as is. Otherwise the signer builds
        /// a value from the account, key, method name, signed address, query values and headers, so
        /// all of these must be final before this runs.
        /// </summary>
        private void SetAuthorization(int method, string url) {
            if (authorization.V() == 0) {
                AWY methodName = new AWY();
                AWY value = new AWY();
                n(method, methodName);
                authorizer.S(account.R(), accessKey.R());
                authorizer.q(methodName.R(), url, base.q, fuz, value);
                qs(value.R());
            } else {
                qs(authorization.R());
            }
        }

        /// <summary>
        /// Writes every collected header as "Name: value" followed by CRLF, in the order they were
        /// added.
        /// </summary>
        private void SetRequestHeaders() {
            AWY headers = new AWY();
            for (int index = 0; index < fuz.p(); index++) {
                AlB header = (AlB)fuz.A(index);
                headers.l(header.E());
                headers.l(": ");
                headers.l(header.R());
                headers.l("\r\n");
            }
            base.qj(headers.R());
        }

        /// <summary>
        /// Sends one request. Order matters: the query and headers must be complete before
        /// SetAuthorization signs them, and the signed address is the one sent. A negative length
        /// means the whole data array.
        /// </summary>
        protected internal override void sP(string url, int method, byte[] data, int length, bool flag) {
            if (length < 0) {
                length = data.Length;
            }
            try {
                AWY requestUrl = new AWY();
                AddExtraQueryParams(false);
                BuildRequestUrl(url, requestUrl);
                AddRequestHeaders();
                // A zero length is not reported to the signer, which then signs with whatever
                // length it already holds.
                if (length > 0) {
                    authorizer.K(length);
                }
                SetAuthorization(method, requestUrl.R());
                SetRequestHeaders();
                base.dn(requestUrl.R());
                U(data, 0, length);
                Y(method, flag);
            } finally {
                // Vx runs here only when no block or commit operation (fva) is in progress, so a
                // multi-request operation finishes with a single Vx. Request state is always
                // cleared.
                if (!fva) {
                    Vx();
                }
                Vj();
                sLQ();
            }
        }

        /// <summary>
        /// Clears the signature, header and address state after the base cleanup so no value
        /// carries into the next request.
        /// </summary>
        protected internal override void sLQ() {
            base.sLQ();
            qs("");
            base.dX("");
            base.qj("");
            V("");
        }

        /// <summary>
        /// Checks for an x-ms-error-code header. When present, it throws 603 if the message names
        /// AuthenticationFailed and 600 otherwise; with no such header nothing is thrown.
        /// </summary>
        protected internal override void sLg() {
            string errorCode = UW("x-ms-error-code");
            if (base.Y(errorCode) > 0) {
                AWY message = new AWY();
                try {
                    // Any failure while building the message is swallowed, so an error body that
                    // cannot be read still leaves a message with the error code.
                    message.V("Server Error [%s]: ", new object[] { errorCode });
                    message.l(dw(wJ()));
                } catch (System.Exception) {
                }
                if (message.V() > 0) {
                    if (message.qR("AuthenticationFailed")) {
                        throw new Adl(603, message.R());
                    }
                    throw new Adl(600, message.R());
                }
            }
        }

        /// <summary>
        /// Turns an XML error body into a message such as "Server Error [Code]: text (Reason:
        /// ...)". If parsing fails, the raw response is used instead. This method always throws:
        /// 603 for AuthenticationFailed, 600 otherwise.
        /// </summary>
        protected internal override void sLu(AWY response) {
            AWY message = new AWY();
            base.b();
            try {
                fvl.x(response.R());
                fvl.S();
                base.T("/Error/Code");
                message.V("Server Error [%s]", new object[] { O() });
                if (base.S("/Error/Message")) {
                    message.l(": ");
                    message.l(O());
                }
                if (base.S("/Error/Reason")) {
                    message.l(" (Reason: ");
                    message.l(O());
                    message.h(')');
                }
                if (base.S("/Error/HeaderName")) {
                    message.l(" (HeaderName: ");
                    message.l(O());
                    message.h(')');
                }
                if (base.S("/Error/QueryParameterName")) {
                    message.l(" (QueryParameterName: ");
                    message.l(O());
                    message.h(')');
                }
            } catch (System.Exception) {
                message.K(response.O());
            }
            if (message.qR("AuthenticationFailed")) {
                throw new Adl(603, message.R());
            }
            throw new Adl(600, message.R());
        }

        /// <summary>
        /// Each forwarding method below passes its arguments unchanged to the owner, and does
        /// nothing when the owner does not implement SMh.
        /// </summary>
        public void L(string name, string containerName, int blobType, string snapshotId, long contentLength, string contentType, string created, string lastModified, string etag, bool leaseLocked, bool leased, int leaseState) {
            if (listener != null) {
                listener.L(name, containerName, blobType, snapshotId, contentLength, contentType, created, lastModified, etag, leaseLocked, leased, leaseState);
            }
        }

        public void Ic(string text, int first, int second) {
            if (listener != null) {
                listener.Ic(text, first, second);
            }
        }

        public void c(string first, string second, string third, bool flag, int value) {
            if (listener != null) {
                listener.c(first, second, third, flag, value);
            }
        }

        public override void IF(int first, int second, bool[] flags) {
            if (listener != null) {
                listener.IF(first, second, flags);
            }
        }

        public void B(string containerName, string blob, string snapshotId, string name, string value) {
            if (listener != null) {
                listener.B(containerName, blob, snapshotId, name, value);
            }
        }

        public void FJ(string blobPrefix) {
            if (listener != null) {
                listener.FJ(blobPrefix);
            }
        }
    }
}
