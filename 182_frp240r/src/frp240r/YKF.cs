/*
 * Talks to the Backblaze B2 v2 HTTP API through the base request machinery: it authorizes with an
 * application key pair, manages buckets, lists and deletes files, copies, downloads, and uploads
 * either in one request or as a multi-part large file whose progress can be saved and resumed.
 * Most public operations call EnsureAuthorized first, build an endpoint URL with BuildApiUrl, and
 * read the reply through JSON paths in the Parse helpers, which also forward each parsed item to
 * the listener. Shared state includes the tokens and URLs taken from authorization, requestKind
 * (which pS uses to map auth errors to codes 700-702), the eio flag that groups several requests
 * into one batch, and the large-file fields largeFileId, partNumber and the part upload URL and
 * token. Settings arrive as named strings through Ap.
 */
using System;
namespace frp240r {
	/// <summary>
	/// Forwards every callback it receives to the owner when the owner also implements YKb; with
	/// any other owner the callbacks are dropped.
	/// </summary>
	internal class YKF : YKG,
	YKb,
	OPV,
	JP {
		private bool listWithMetadata;
		private int maxAppKeyResults;
		private int maxPartResults;
		private int maxResults;
		private bool sendMetadataOnCopy;
		/// <summary>
		/// SimpleUploadLimit in bytes. The value -1 turns off the size check in u; any other value
		/// sends larger uploads through UploadLarge.
		/// </summary>
		protected internal long K;
		private int partNumber;
		/// <summary>
		/// Classifies the request in progress for pS: -1 is authorization, 0 is an ordinary API
		/// call carrying authToken, 1 is a download with DownloadAuthToken, 2 is a simple upload
		/// and 3 is a part upload. rKm sets it back to 0 after each request.
		/// </summary>
		private int requestKind;
		/// <summary>
		/// Raised when the key or key id is replaced by a different value, so that the next
		/// authorization derives FragmentSize and SimpleUploadLimit again from the server's
		/// recommendation.
		/// </summary>
		private bool accountChanged;
		/// <summary>
		/// True only while bH retries a failed part, which makes rKm take its reduced cleanup
		/// branch.
		/// </summary>
		private bool retryingPart;
		/// <summary>
		/// Kind of the last ListFileEntries call (0, 1 or 2), or -1 when nothing has been listed; a
		/// marker is used to resume only if the kind matches.
		/// </summary>
		private int lastListType;
		private YKq account = new YKq();
		private YSV appKeys = new YSV();
		private YSV buckets = new YSV();
		private YSV files = new YSV();
		private YSV metadata = new YSV();
		private YSV auxList = new YSV();
		private YSV queryParams = new YSV();
		private uMP apiUrl = new uMP();
		private uMP reserved1 = new uMP();
		private uMP applicationKey = new uMP();
		private uMP applicationKeyId = new uMP();
		private uMP clientModifiedTime = new uMP();
		private uMP contentType = new uMP();
		private uMP delimiter = new uMP();
		private uMP downloadAuthToken = new uMP();
		private uMP downloadUrl = new uMP();
		private VXq transferData = new VXq();
		private uMP nextMarker = new uMP();
		private uMP ifRevision = new uMP();
		private uMP reserved2 = new uMP();
		private uMP prefix = new uMP();
		private uMP otherHeaders = new uMP();
		/// <summary>
		/// Holds the next file name, and when the server returns one, the next file id joined to it
		/// by "&lt;#[|]#&gt;", for resuming a version listing.
		/// </summary>
		private uMP versionMarker = new uMP();
		private uMP partUploadToken = new uMP();
		private uMP largeFileId = new uMP();
		private uMP partUploadUrl = new uMP();
		private YKb listener = null;
		private uMP authToken = new uMP();
		public YKF(object owner, object context)
			: base(owner, context)
{
			if (owner is YKb) {
				listener = (YKb) owner;
			}
			// The constructor runs Reset so that fresh objects and objects reset through ZG()
			// start from the same defaults.
			Reset();
		}
		/// <summary>
		/// The -1 values mean "not set". An eic of -1 lets ParseAuthorization fill in FragmentSize,
		/// and a K of -1 turns off large uploads until authorization or ZG(long) supplies a limit.
		/// </summary>
		private void Reset() {
			this.accountChanged = false;
			requestKind = 0;
			eic = -1;
			lastListType = -1;
			listWithMetadata = false;
			maxAppKeyResults = -1;
			maxPartResults = -1;
			maxResults = -1;
			partNumber = 0;
			eir = true;
			sendMetadataOnCopy = false;
			K = -1L;
			retryingPart = false;
			this.account.B();
			apiUrl.x();
			this.reserved1.x();
			appKeys.Clear();
			applicationKey.x();
			applicationKeyId.x();
			this.authToken.x();
			this.partUploadToken.x();
			this.largeFileId.x();
			partUploadUrl.x();
			buckets.Clear();
			clientModifiedTime.x();
			contentType.x();
			delimiter.x();
			this.downloadAuthToken.x();
			downloadUrl.x();
			transferData.t();
			nextMarker.x();
			files.Clear();
			ifRevision.x();
			this.metadata.Clear();
			reserved2.x();
			auxList.Clear();
			prefix.x();
			this.queryParams.Clear();
			otherHeaders.x();
			versionMarker.x();
		}
		/// <summary>
		/// Replacing a key that is already set with a different value raises accountChanged.
		/// Setting the first key, or setting the same value again, leaves it alone.
		/// </summary>
		public void pH(string value) {
			if (applicationKey.g() > 0 && !applicationKey.rlo(value)) {
				this.accountChanged = true;
			}
			applicationKey.rlX(value);
		}
		public void pD(string value) {
			if (applicationKeyId.g() > 0 && !applicationKeyId.rlo(value)) {
				this.accountChanged = true;
			}
			applicationKeyId.rlX(value);
		}
		public YSV O() {
			return buckets;
		}
		public void pv(string value) {
			delimiter.rlX(value);
		}
		public string I() {
			return nextMarker.t();
		}
		public void pA(string value) {
			nextMarker.rlX(value);
		}
		public YSV L() {
			return files;
		}
		public override int rKC() {
			return eic;
		}
		/// <summary>
		/// The lower bound 5242880 is 5 × 1024 × 1024 bytes. The upper bound in the message is
		/// int.MaxValue, which the parameter type already enforces.
		/// </summary>
		public override void pU(int value) {
			if (value < 5242880) {
				throw new uXP(202, "Valid values for FragmentSize are 5242880 to 2147483647, inclusive.");
			}
			eic = value;
		}
		private int GetMaxAppKeyResults() {
			return maxAppKeyResults;
		}
		private void SetMaxAppKeyResults(int value) {
			// Accepts -1 (no maxKeyCount sent) or 1..10000. For example 0 and 10001 throw error
			// 202, while 1 and 10000 pass.
			if (!((value == -1 || value >= 1) && value <= 10000)) {
				throw new uXP(202, "Valid values for MaxAppKeyResults are -1 or 1-10000 (inclusive).");
			}
			maxAppKeyResults = value;
		}
		private int GetMaxPartResults() {
			return maxPartResults;
		}
		private void SetMaxPartResults(int value) {
			// The same rule as MaxAppKeyResults, but with a ceiling of 1000.
			if (!((value == -1 || value >= 1) && value <= 1000)) {
				throw new uXP(202, "Valid values for MaxPartResults are -1 or 1-1000 (inclusive).");
			}
			maxPartResults = value;
		}
		private int GetMaxResults() {
			return maxResults;
		}
		private void SetMaxResults(int value) {
			if (!((value == -1 || value >= 1) && value <= 10000)) {
				throw new uXP(202, "Valid values for MaxResults are -1 or 1-10000 (inclusive).");
			}
			maxResults = value;
		}
		public string d() {
			return prefix.t();
		}
		public void ZK(string value) {
			prefix.rlX(value);
		}
		/// <summary>
		/// Builds the state string from the fields, for example largeFileId "F", partNumber 3, URL
		/// "U" and token "T" give "F&lt;#[|]#&gt;3&lt;#[|]#&gt;U&lt;#[|]#&gt;T". URL and token are
		/// added only when both are set. With no part number or no large file id the result is "".
		/// </summary>
		public string M() {
			if (partNumber <= 0 || this.largeFileId.g() == 0) {
				return "";
			}
			eis.rlZ(this.largeFileId);
			eis.rlG("<#[|]#>");
			eis.rlJ(partNumber);
			if (partUploadUrl.g() > 0 && this.partUploadToken.g() > 0) {
				eis.rlG("<#[|]#>");
				eis.rlG(partUploadUrl.t());
				eis.rlG("<#[|]#>");
				eis.rlG(this.partUploadToken.t());
			}
			return eis.t();
		}
		/// <summary>
		/// Accepts exactly 2 or 4 fields in the layout M produces. The part number must be above 0.
		/// A 2-field state keeps any part URL and token already held, and UploadLarge fetches new
		/// ones when they are missing.
		/// </summary>
		public void Zr(string state) {
			VXP parts = new VXP();
			M(state, "<#[|]#>", parts);
			if (parts.O() != 2 && parts.O() != 4) {
				throw new uXP(202, "Invalid ResumableUploadState value.");
			}
			this.largeFileId.rlX(parts.R(0));
			partNumber = parts.u(1);
			if (partNumber <= 0) {
				throw new uXP(202, "Invalid ResumableUploadState value.");
			}
			if (parts.O() == 4) {
				partUploadUrl.rlX(parts.R(2));
				this.partUploadToken.rlX(parts.R(3));
			}
		}
		public long f() {
			return K;
		}
		/// <summary>
		/// -1 is allowed and turns the limit off; values below -1 throw error 202.
		/// </summary>
		public void ZG(long value) {
			if (value < -1L) {
				throw new uXP(202, "Invalid SimpleUploadLimit value.");
			}
			K = value;
		}
		public string t() {
			return versionMarker.t();
		}
		/// <summary>
		/// Runs the base reset, then puts every field of this class back to its default, including
		/// the resumable upload state.
		/// </summary>
		public override void ZG() {
			base.ZG();
			Reset();
		}
		/// <summary>
		/// In each branch, config.Y() with no argument picks the read path, which returns the
		/// current value. Otherwise the value is stored and "" is returned. APIVersion is
		/// read-only: a write to it matches no branch and goes on to base.Ap.
		/// </summary>
		protected internal override string Ap(VXM config) {
			if (config.Y("APIURL") || config.Y("URL")) {
				if (config.Y()) {
					return apiUrl.t();
				}
				apiUrl.rlX(config.V());
			} else if (config.Y("APIVersion") && config.Y()) {
				return "v2";
			} else if (config.Y("ClientModifiedTime")) {
				if (config.Y()) {
					return clientModifiedTime.t();
				}
				clientModifiedTime.rlX(config.V());
			} else if (config.Y("DownloadAuthToken")) {
				if (config.Y()) {
					return this.downloadAuthToken.t();
				}
				this.downloadAuthToken.rlX(config.V());
			} else if (config.Y("DownloadURL")) {
				if (config.Y()) {
					return downloadUrl.t();
				}
				downloadUrl.rlX(config.V());
			} else if (config.Y("FragmentSize")) {
				if (config.Y()) {
					return rKC().ToString();
				}
				pU(config.E());
			} else if (config.Y("IfRevision")) {
				if (config.Y()) {
					return ifRevision.t();
				}
				ifRevision.rlX(config.V());
			} else if (config.Y("ListWithMetadata")) {
				if (config.Y()) {
					return listWithMetadata ? "True" : "False";
				}
				listWithMetadata = config.c();
			} else if (config.Y("MaxAppKeyResults")) {
				if (config.Y()) {
					return GetMaxAppKeyResults().ToString();
				}
				SetMaxAppKeyResults(config.E());
			} else if (config.Y("MaxPartResults")) {
				if (config.Y()) {
					return GetMaxPartResults().ToString();
				}
				SetMaxPartResults(config.E());
			} else if (config.Y("MaxResults")) {
				if (config.Y()) {
					return GetMaxResults().ToString();
				}
				SetMaxResults(config.E());
			} else if (config.Y("ResumableUploadState")) {
				if (config.Y()) {
					return M();
				}
				Zr(config.V());
			} else if (config.Y("SendMetadataOnCopy")) {
				if (config.Y()) {
					return sendMetadataOnCopy ? "True" : "False";
				}
				sendMetadataOnCopy = config.c();
			} else if (config.Y("SimpleUploadLimit")) {
				if (config.Y()) {
					return f().ToString();
				}
				ZG(config.q());
			} else {
				return base.Ap(config);
			}
			return "";
		}
		/// <summary>
		/// Sends b2_cancel_large_file for the given large file id and passes the id as a fileId
		/// parameter.
		/// </summary>
		public void Zl(string fileId) {
			this.EnsureAuthorized();
			O(fileId, "MultipartFileId must be specified when calling this method.", true);
			uMP url = new uMP();
			this.BuildApiUrl("b2_cancel_large_file", url);
			bI("fileId", fileId);
			((YHF)this).q(url.t(), 1, "");
		}
		/// <summary>
		/// Both key fields must be set. requestKind is -1, so rQ does not attach the old authToken,
		/// and an auth error from this call keeps code 700 without clearing any token.
		/// ParseAuthorization then stores the new token and the URLs.
		/// </summary>
		public void j() {
			this.bP(applicationKeyId.t(), "The ApplicationKeyId property must be set before calling this method.");
			this.bP(applicationKey.t(), "The ApplicationKey property must be set before calling this method.");
			hR(0);
			base.pT(applicationKeyId.t());
			base.pb(applicationKey.t());
			requestKind = -1;
			((YHF)this).q("https://api.backblazeb2.com/b2api/v2/b2_authorize_account", 1, "");
			ParseAuthorization();
		}
		/// <summary>
		/// Completes a large file. The parts are listed page by page, 1000 per request, with eis
		/// used as the next-part marker until it comes back empty. A JSON body is then written with
		/// partSha1Array holding each part's SHA-1 in listed order. eio stays true across all these
		/// requests so they form one batch.
		/// </summary>
		public void ZJ(string fileId) {
			this.EnsureAuthorized();
			O(fileId, "MultipartFileId must be specified when calling this method.", true);
			try{
				eio = true;
				Dx();
				YSV parts = new YSV();
				eis.x();
				do {
					ListParts(fileId, 1000, false, parts, eis);
				} while (eis.g() > 0);
				uMP url = new uMP();
				this.BuildApiUrl("b2_finish_large_file", url);
				base.L();
				base.K.Nc();
				base.j("fileId", fileId);
				base.K.Ok("partSha1Array");
				base.K.Nz();
				for (int i = 0; i < parts.Count; i++) {
					YKl part = (YKl) parts[i];
					base.K.s(part.f(), 2);
				}
				base.K.xK();
				base.K.NM();
				((YHF)this).q(url.t(), 2, base.K.j());
			}
 finally {
				eio = false;
				rKm();
			}
		}
		/// <summary>
		/// metadataDirective is REPLACE only when SendMetadataOnCopy is on and there is a content
		/// type, a client modified time or at least one metadata item. Otherwise the source's
		/// metadata is copied. A missing content type falls back to "b2/x-auto". Returns the new
		/// file's fileId from the reply.
		/// </summary>
		public string c(string srcFileId, string destBucketId, string destFileName) {
			this.EnsureAuthorized();
			O(srcFileId, "SrcFileId must be specified when calling this method.", true);
			O(destFileName, "DestFileName must be specified when calling this method.", true);
			uMP url = new uMP();
			this.BuildApiUrl("b2_copy_file", url);
			base.L();
			base.K.Nc();
			base.j("sourceFileId", srcFileId);
			V("destinationBucketId", destBucketId, 2);
			base.j("fileName", destFileName);
			V("range", base.J.t(), 2);
			if (sendMetadataOnCopy && (contentType.g() > 0 || clientModifiedTime.g() > 0 || this.metadata.Count > 0)) {
				base.j("metadataDirective", "REPLACE");
				base.j("contentType", contentType.g() > 0 ? contentType.t() : "b2/x-auto");
				WriteFileInfo("fileInfo", false);
			} else {
				base.j("metadataDirective", "COPY");
			}
			base.K.NM();
			((YHF)this).q(url.t(), 2, base.K.j());
			base.pH("/json/fileId");
			return base.g();
		}
		/// <summary>
		/// When R returns 0 for bucketType, the type becomes allPrivate. Metadata items, if
		/// present, are sent as bucketInfo, and the new bucketId is returned.
		/// </summary>
		public string s(string bucketName, string bucketType) {
			this.EnsureAuthorized();
			O(bucketName, "BucketName must be specified when calling this method.", true);
			if (R(bucketType) == 0) {
				bucketType = "allPrivate";
			}
			uMP url = new uMP();
			this.BuildApiUrl("b2_create_bucket", url);
			base.L();
			base.K.Nc();
			base.j("accountId", this.account.q());
			base.j("bucketName", bucketName);
			base.j("bucketType", bucketType);
			WriteFileInfo("bucketInfo", false);
			base.K.NM();
			((YHF)this).q(url.t(), 2, base.K.j());
			base.pH("/json/bucketId");
			return base.g();
		}
		public void ZF(string bucketId) {
			this.EnsureAuthorized();
			O(bucketId, "BucketId must be specified when calling this method.", true);
			uMP url = new uMP();
			this.BuildApiUrl("b2_delete_bucket", url);
			bI("accountId", this.account.q());
			bI("bucketId", bucketId);
			((YHF)this).q(url.t(), 1, "");
		}
		/// <summary>
		/// Removes every version of the named file. FindFileVersions first collects all matching
		/// ids, and then one b2_delete_file_version request is sent per id, starting from the last
		/// one collected.
		/// </summary>
		public void W(string bucketId, string fileName) {
			this.EnsureAuthorized();
			O(bucketId, "BucketId must be specified when calling this method.", true);
			O(fileName, "FileName must be specified when calling this method.", true);
			try{
				eio = true;
				Dx();
				VXP fileIds = new VXP();
				uMP url = new uMP();
				FindFileVersions(bucketId, fileName, fileIds);
				this.BuildApiUrl("b2_delete_file_version", url);
				for (int i = fileIds.O() - 1; i >= 0; i--) {
					bI("fileName", fileName);
					bI("fileId", fileIds.R(i));
					((YHF)this).q(url.t(), 1, "");
				}
			} finally {
				eio = false;
				rKm();
			}
		}
		/// <summary>
		/// The delete call needs both a file name and an id, so the name is first read with
		/// GetFileInfo. Both requests run as one batch through eio.
		/// </summary>
		public void ZQ(string fileId) {
			this.EnsureAuthorized();
			O(fileId, "FileId must be specified when calling this method.", true);
			try{
				eio = true;
				Dx();
				YKP file = new YKP();
				uMP url = new uMP();
				GetFileInfo(fileId, file);
				this.BuildApiUrl("b2_delete_file_version", url);
				bI("fileName", file.W());
				bI("fileId", fileId);
				((YHF)this).q(url.t(), 1, "");
			}
 finally {
				eio = false;
				rKm();
			}
		}
		/// <summary>
		/// Without an account token there are three cases. DownloadAuthToken set without
		/// DownloadURL throws. DownloadURL set without a download token authorizes if a key or key
		/// id is present, and throws if both are empty. Neither set authorizes. When both are set,
		/// they are used as they are. With an account token, DownloadURL must already be set.
		/// </summary>
		public void Y(string bucketName, string fileName) {
			if (this.authToken.g() == 0) {
				if (this.downloadAuthToken.g() > 0 && downloadUrl.g() == 0) {
					throw new uXP(202, "The DownloadURL config must be set if the DownloadAuthToken config is set.");
				}
				if (this.downloadAuthToken.g() == 0 && downloadUrl.g() > 0) {
					if (applicationKeyId.g() == 0 && applicationKey.g() == 0) {
						throw new uXP(202, "The DownloadAuthToken config must be set if the DownloadURL config is set.");
					}
					j();
				}
				if (this.downloadAuthToken.g() == 0 && downloadUrl.g() == 0) {
					j();
				}
			} else if (downloadUrl.g() == 0) {
				throw new uXP(202, "The DownloadURL config cannot be empty; call Authorize() or set it manually.");
			}
			O(bucketName, "BucketName must be specified when calling this method.", true);
			O(fileName, "FileName must be specified when calling this method.", true);
			uMP url = new uMP();
			url.rlX(downloadUrl.t());
			url.rlG("/file/");
			url.rJT(bucketName);
			url.rlC('/');
			url.rJT(fileName);
			// requestKind 1 makes an expired download token fail with code 701 instead of clearing
			// the account token.
			if (this.downloadAuthToken.g() > 0) {
				requestKind = 1;
			}
			Download(url.t(), this.downloadAuthToken.g() > 0 ? this.downloadAuthToken.t() : this.authToken.t());
		}
		/// <summary>
		/// bucketId is taken from the account's restriction, if any, so a key limited to one bucket
		/// lists only that bucket. The buckets collection is cleared before the reply is parsed.
		/// </summary>
		public void x() {
			this.EnsureAuthorized();
			uMP url = new uMP();
			this.BuildApiUrl("b2_list_buckets", url);
			bI("accountId", this.account.q());
			bx("bucketId", this.account.x());
			((YHF)this).q(url.t(), 1, "");
			buckets.Clear();
			ParseBuckets(listWithMetadata, false);
		}
		public void Zi(string bucketId) {
			this.EnsureAuthorized();
			O(bucketId, "BucketId must be specified when calling this method.", true);
			ListFileEntries(0, bucketId);
		}
		public void Zy(string bucketId) {
			this.EnsureAuthorized();
			O(bucketId, "BucketId must be specified when calling this method.", true);
			ListFileEntries(2, bucketId);
		}
		/// <summary>
		/// Starts a large file and returns its fileId. The content type defaults to "b2/x-auto",
		/// and fileInfo is sent only when there is metadata or a modified time.
		/// </summary>
		public string R(string bucketId, string fileName) {
			this.EnsureAuthorized();
			O(bucketId, "BucketId must be specified when calling this method.", true);
			O(fileName, "FileName must be specified when calling this method.", true);
			uMP url = new uMP();
			this.BuildApiUrl("b2_start_large_file", url);
			base.L();
			base.K.Nc();
			base.j("bucketId", bucketId);
			base.j("fileName", fileName);
			base.j("contentType", contentType.g() > 0 ? contentType.t() : "b2/x-auto");
			WriteFileInfo("fileInfo", false);
			base.K.NM();
			((YHF)this).q(url.t(), 2, base.K.j());
			base.pH("/json/fileId");
			string fileId = base.g();
			return fileId;
		}
		/// <summary>
		/// With a limit set, the size is measured first. For example, K = 200000000 and a
		/// 300000000-byte source go to UploadLarge, while 150000000 bytes stay on the simple path.
		/// Sizes up to K, or K = -1, do one upload with X-Bz-Info-* headers for the modified time
		/// and each metadata item.
		/// </summary>
		public string u(string bucketId, string fileName) {
			this.EnsureAuthorized();
			O(bucketId, "BucketId must be specified when calling this method.", true);
			O(fileName, "FileName must be specified when calling this method.", true);
			if (K != -1L) {
				Dc();
				long size = hq(transferData);
				if (size > K) {
					return UploadLarge(bucketId, fileName, size);
				}
			}
			try{
				eio = true;
				Dx();
				uMP uploadUrl = new uMP();
				uMP uploadToken = new uMP();
				uMP value = new uMP();
				this.GetUploadUrl(bucketId, false, uploadUrl, uploadToken);
				value.rJT(fileName);
				base.h("X-Bz-File-Name", value.t());
				base.pX(contentType.g() > 0 ? contentType.t() : "b2/x-auto");
				z("X-Bz-Info-src_last_modified_millis", clientModifiedTime.t());
				for (int i = 0; i < this.metadata.Count; i++) {
					YKW item = (YKW) this.metadata[i];
					// eis is shared scratch space. Here it builds each header name before the
					// value is added with h.
					eis.rlX("X-Bz-Info-");
					eis.rlG(item.a());
					value.x();
					value.rJT(item.g());
					base.h(eis.t(), value.t());
				}
				requestKind = 2;
				this.UploadSimple(uploadUrl.t(), uploadToken.t(), true);
			} finally {
				eio = false;
				rKm();
			}
			base.pH("/json/fileId");
			return base.g();
		}
		/// <summary>
		/// src_last_modified_millis is written only when name compares equal to "fileInfo", so
		/// bucketInfo never carries it. The object is left out entirely unless always is true,
		/// there is metadata, or a modified time is written.
		/// </summary>
		private void WriteFileInfo(string name, bool always) {
			bool writeModified = I("fileInfo", name) == 0 && clientModifiedTime.g() > 0;
			if (always || this.metadata.Count != 0 || writeModified) {
				base.K.Ok(name);
				base.K.Nc();
				if (writeModified) {
					base.j("src_last_modified_millis", clientModifiedTime.t());
				}
				for (int i = 0; i < this.metadata.Count; i++) {
					YKW item = (YKW) this.metadata[i];
					base.j(item.a(), item.g());
				}
				base.K.NM();
			}
		}
		/// <summary>
		/// Authorizes on demand the first time an API call needs the account token.
		/// </summary>
		private void EnsureAuthorized() {
			if (this.authToken.g() == 0) {
				j();
			}
		}
		/// <summary>
		/// For example an apiUrl of "A" and operation "b2_list_buckets" give
		/// "A/b2api/v2/b2_list_buckets". apiUrl comes from ParseAuthorization or from the APIURL
		/// config.
		/// </summary>
		private void BuildApiUrl(string operation, uMP url) {
			url.rlX(apiUrl.t());
			url.rlG("/b2api/");
			url.rlG("v2");
			url.rlC('/');
			url.rlG(operation);
		}
		/// <summary>
		/// The Range value is produced by hv into eis before the request. Dh runs even when the
		/// download fails, and only after that is transferData handed on to j.
		/// </summary>
		private void Download(string url, string token) {
			hv(eis);
			z("Range", eis.t());
			try{
				hN(true);
				hj(true);
				base.pC(token);
				lC(url, 1, "", false);
			} finally{
				Dh();
			}
			j(transferData, true);
		}
		/// <summary>
		/// Uses the same /file/bucket/name URL layout as Y, but returns false instead of throwing
		/// when the request raises uXP.
		/// </summary>
		protected internal bool j(string bucketName, string fileName) {
			uMP url = new uMP();
			url.rlX(downloadUrl.t());
			url.rlG("/file/");
			url.rJT(bucketName);
			url.rlC('/');
			url.rJT(fileName);
			try{
				((YHF)this).q(url.t(), 3, "");
				return true;
			} catch(uXP){
				return false;
			}
		}
		/// <summary>
		/// The SHA-1 is taken either from the file at fileName or from data; callers pass "" or
		/// null for the source they are not using.
		/// </summary>
		private void ComputeSha1(string fileName, VXq data, uMP result) {
			t("sha1", fileName, data, transferData, false, false, result);
		}
		private void GetFileInfo(string fileId, YKP file) {
			uMP url = new uMP();
			this.BuildApiUrl("b2_get_file_info", url);
			bI("fileId", fileId);
			((YHF)this).q(url.t(), 1, "");
			ParseFile("/json", file);
		}
		/// <summary>
		/// kind 0 is file names, 1 is unfinished large files and 2 is file versions. resume is true
		/// only when the previous listing had the same kind and left a marker. An account
		/// restricted to a name prefix fills in prefix when none is set. Results are appended only
		/// when ehv is set and the listing resumes; otherwise files is cleared first.
		/// </summary>
		private void ListFileEntries(int kind, string bucketId) {
			uMP url = new uMP();
			bool resume = lastListType == kind && (kind == 2 ? versionMarker.g() > 0 : nextMarker.g() > 0);
			if (R(this.account.c()) > 0 && prefix.g() == 0) {
				prefix.rlX(this.account.c());
			}
			bI("bucketId", bucketId);
			bx(kind == 1 ? "namePrefix" : "prefix", prefix.t());
			switch(kind){
			case 0:
				this.BuildApiUrl("b2_list_file_names", url);
				bx("delimiter", delimiter.t());
				f(maxResults != -1, "maxFileCount", maxResults);
				if (resume) {
					bI("startFileName", nextMarker.t());
				}
				break;
			case 1:
				this.BuildApiUrl("b2_list_unfinished_large_files", url);
				if (resume) {
					bI("startFileId", nextMarker.t());
				}
				break;
			case 2:
				this.BuildApiUrl("b2_list_file_versions", url);
				bx("delimiter", delimiter.t());
				f(maxResults != -1, "maxFileCount", maxResults);
				if (resume) {
					VXP markers = new VXP();
					M(versionMarker.t(), "<#[|]#>", markers);
					bI("startFileName", markers.R(0));
					// The marker holds two fields only when the previous page returned a
					// nextFileId. Otherwise only startFileName is sent.
					V(markers.O() == 2, "startFileId", markers.R(1));
				}
				break;
			}
			((YHF)this).q(url.t(), 1, "");
			if (!(ehv && lastListType == kind && resume)) {
				files.Clear();
			}
			ParseFiles();
			switch(kind){
			case 0:
				if (!h("/json/nextFileName", true, nextMarker)) {
					nextMarker.x();
				}
				break;
			case 1:
				if (!h("/json/nextFileId", true, nextMarker)) {
					nextMarker.x();
				}
				break;
			case 2:
				// The next marker is stored in the same layout the resume code splits: the name,
				// then "<#[|]#>" and the id when the id is present and not null.
				if (h("/json/nextFileName", true, versionMarker)) {
					if (base.pA("/json/nextFileId") && !base.f()) {
						versionMarker.rlG("<#[|]#>");
						versionMarker.rlG(base.g());
					}
				} else {
					versionMarker.x();
				}
				break;
			}
			lastListType = kind;
		}
		/// <summary>
		/// A prefix query also returns names that only start with fileName, so only entries whose
		/// fileName compares equal are kept. Pages of up to 10000 are read until neither
		/// nextFileName nor nextFileId comes back.
		/// </summary>
		private void FindFileVersions(string bucketId, string fileName, VXP fileIds) {
			uMP url = new uMP();
			uMP nextName = new uMP();
			uMP nextId = new uMP();
			this.BuildApiUrl("b2_list_file_versions", url);
			do {
				bI("bucketId", bucketId);
				ba("maxFileCount", 10000);
				bI("prefix", fileName);
				bx("startFileName", nextName.t());
				bx("startFileId", nextId.t());
				((YHF)this).q(url.t(), 1, "");
				base.pH("/json/files");
				int count = base.M();
				for (int i = 1; i <= count; i++) {
					q("/json/files", i, "/fileName");
					if (I(fileName, base.g()) == 0) {
						q("/json/files", i, "/fileId");
						fileIds.Y(base.g());
					}
				}
				if (!h("/json/nextFileName", true, nextName)) {
					nextName.x();
				}
				if (!h("/json/nextFileId", true, nextId)) {
					nextId.x();
				}
			} while (nextName.g() > 0 || nextId.g() > 0);
		}
		/// <summary>
		/// nextPart is both the starting part number for this page and the output marker for the
		/// next one. parts is kept and added to only on a later page (nextPart set) and when notify
		/// is off or ehv is set; in every other case it is cleared first.
		/// </summary>
		private void ListParts(string fileId, int maxParts, bool notify, YSV parts, uMP nextPart) {
			uMP url = new uMP();
			this.BuildApiUrl("b2_list_parts", url);
			bI("fileId", fileId);
			f((nextPart.g() > 0), "startPartNumber", nextPart.n());
			f(maxParts != -1, "maxPartCount", maxParts);
			((YHF)this).q(url.t(), 1, "");
			if (!((!notify || ehv) && nextPart.g() != 0)) {
				parts.Clear();
			}
			ParseParts(notify, parts);
			if (!h("/json/nextPartNumber", true, nextPart)) {
				nextPart.x();
			}
		}
		/// <summary>
		/// apiUrl and downloadUrl are required, and a reply without them throws error 600. For
		/// example, a recommendedPartSize of 100000000 sets FragmentSize to 100000000 and
		/// SimpleUploadLimit to 200000000. This happens only when FragmentSize was never set or the
		/// key pair changed. Sizes above int.MaxValue are capped at int.MaxValue.
		/// </summary>
		private void ParseAuthorization() {
			if (!(k("/json/apiUrl", apiUrl) && k("/json/downloadUrl", downloadUrl))) {
				throw new uXP(600, "The server's response did not include the required information.");
			}
			if (base.pA("/json/accountId")) {
				this.account.E(base.g());
			}
			if (base.pA("/json/allowed/bucketId") && !base.f()) {
				this.account.a(base.g());
			}
			if (base.pA("/json/allowed/bucketName") && !base.f()) {
				this.account.j(base.g());
			}
			if (base.pA("/json/allowed/namePrefix") && !base.f()) {
				this.account.c(base.g());
			}
			if (base.pA("/json/authorizationToken")) {
				this.account.g(base.g());
				this.authToken.rlX(base.g());
			}
			if (base.pA("/json/allowed/capabilities")) {
				VXP capabilities = new VXP();
				pD(capabilities);
				k(capabilities, ",", eis);
				this.account.u(eis.t());
			}
			if (base.pA("/json/absoluteMinimumPartSize")) {
				this.account.x(s());
			}
			if (base.pA("/json/recommendedPartSize")) {
				long partSize = s();
				this.account.d(partSize);
				if (eic == -1 || this.accountChanged) {
					eic = partSize > 2147483647L ? int.MaxValue : (int) partSize;
					K = 2L * partSize;
					this.accountChanged = false;
				}
			}
		}
		/// <summary>
		/// Each bucket is added to buckets and reported to the listener. Its bucketInfo entries are
		/// read only when withMetadata is on and the object has members, and are collected into
		/// metadata only when collectMetadata is on.
		/// </summary>
		private void ParseBuckets(bool withMetadata, bool collectMetadata) {
			base.pH("/json/buckets");
			uMP path = new uMP();
			int count = base.M();
			for (int i = 1; i <= count; i++) {
				c("/json/buckets", i);
				path.rlX(V());
				YKN bucket = new YKN();
				if (base.Y(path.t(), "/bucketId")) {
					bucket.pH(base.g());
				}
				if (base.Y(path.t(), "/bucketType")) {
					bucket.pD(base.g());
				}
				if (base.Y(path.t(), "/bucketName")) {
					bucket.pv(base.g());
				}
				if (base.Y(path.t(), "/revision")) {
					bucket.pA(s());
				}
				buckets.Add(bucket);
				this.lX(bucket.rKA(), bucket.rKp(), bucket.rKe(), bucket.rKZ());
				if (withMetadata && base.Y(path.t(), "/bucketInfo") && base.M() > 0) {
					path.rlX(V());
					ParseMetadata(path.t(), bucket.rKA(), "", collectMetadata ? this.metadata : null);
				}
			}
		}
		/// <summary>
		/// Each file is parsed, stored and reported. Its fileInfo entries are reported only when
		/// ListWithMetadata is on and are never collected.
		/// </summary>
		private void ParseFiles() {
			base.pH("/json/files");
			uMP path = new uMP();
			int count = base.M();
			for (int i = 1; i <= count; i++) {
				c("/json/files", i);
				path.rlX(V());
				YKP file = new YKP();
				ParseFile(path.t(), file);
				files.Add(file);
				r(file.R(), file.W(), file.u(), file.k(), file.s(), file.h(), file.x(), file.t(), file.M());
				if (listWithMetadata && base.Y(path.t(), "/fileInfo") && base.M() > 0) {
					path.rlX(V());
					ParseMetadata(path.t(), file.u(), file.R(), null);
				}
			}
		}
		/// <summary>
		/// Fields that are absent or null are left at the YKP defaults. A contentSha1 of "none" is
		/// also not stored.
		/// </summary>
		private void ParseFile(string path, YKP file) {
			if (base.Y(path, "/bucketId")) {
				file.x(base.g());
			}
			if (base.Y(path, "/contentType") && !base.f()) {
				file.P(base.g());
			}
			if (base.Y(path, "/uploadTimestamp")) {
				file.k(s());
			}
			if (base.Y(path, "/fileId") && !base.f()) {
				file.Y(base.g());
			}
			if (base.Y(path, "/action")) {
				file.R(base.g());
			}
			if (base.Y(path, "/contentMd5") && !base.f()) {
				file.W(base.g());
			}
			if (base.Y(path, "/fileInfo/src_last_modified_millis") && !base.f()) {
				file.n(s());
			}
			if (base.Y(path, "/fileName")) {
				file.M(base.g());
			}
			if (base.Y(path, "/contentSha1") && !base.f() && O("none", base.g()) != 0) {
				file.B(base.g());
			}
			if (base.Y(path, "/contentLength")) {
				file.O(s());
			}
		}
		/// <summary>
		/// Listener events are raised only when R reports a non-zero result for ownerId. target may
		/// be null, in which case nothing is collected.
		/// </summary>
		private void ParseMetadata(string path, string ownerId, string fileId, YSV target) {
			bool notify = R(ownerId) > 0;
			base.pH(path);
			int count = base.M();
			for (int i = 1; i <= count; i++) {
				c(path, i);
				if (target != null) {
					YKW item = new YKW();
					item.a(B());
					item.g(base.g());
					target.Add(item);
				}
				if (notify) {
					this.lT(ownerId, fileId, B(), base.g());
				}
			}
		}
		/// <summary>
		/// uploadTimestamp and contentLength both go through part.t, and contentLength is read
		/// second.
		/// </summary>
		private void ParseParts(bool notify, YSV parts) {
			base.pH("/json/parts");
			uMP path = new uMP();
			int count = base.M();
			for (int i = 1; i <= count; i++) {
				c("/json/parts", i);
				path.rlX(V());
				YKl part = new YKl();
				if (base.Y(path.t(), "/uploadTimestamp")) {
					part.t(s());
				}
				if (base.Y(path.t(), "/contentMd5") && !base.f()) {
					part.q(base.g());
				}
				if (base.Y(path.t(), "/partNumber")) {
					part.x(base.q());
				}
				if (base.Y(path.t(), "/contentSha1")) {
					part.g(base.g());
				}
				if (base.Y(path.t(), "/contentLength")) {
					part.t(s());
				}
				parts.Add(part);
				if (notify) {
					this.rX(part.q(), part.I(), part.c(), part.d(), part.f());
				}
			}
		}
		/// <summary>
		/// partUpload chooses between the bucket endpoint keyed by bucketId and the part endpoint
		/// keyed by fileId. url is first used to build the request and is then overwritten with the
		/// uploadUrl from the reply.
		/// </summary>
		private void GetUploadUrl(string id, bool partUpload, uMP url, uMP token) {
			this.BuildApiUrl(partUpload ? "b2_get_upload_part_url" : "b2_get_upload_url", url);
			bI(partUpload ? "fileId" : "bucketId", id);
			((YHF)this).q(url.t(), 1, "");
			base.pH("/json/uploadUrl");
			url.rlX(base.g());
			base.pH("/json/authorizationToken");
			token.rlX(base.g());
		}
		/// <summary>
		/// Starts a new large file only when none is held, so a state restored through Zr resumes
		/// at its saved part number. Parts are sent only while eih, the bytes already uploaded, is
		/// below size. After ZJ the file id is copied to eis before the resume fields are cleared,
		/// and eis is returned.
		/// </summary>
		private string UploadLarge(string bucketId, string fileName, long size) {
			uMP tempPath = new uMP();
			bool tempCreated = false;
			string fileId;
			try{
				eio = true;
				Dx();
				if (this.largeFileId.g() <= 0) {
					this.largeFileId.rlX(R(bucketId, fileName));
					partNumber = 1;
				}
				if (eih < size) {
					// When z allows it, the source is first spooled to a temporary file whose size
					// replaces the measured one; the finally block deletes it.
					if (!(size <= 0L && eil == null) && base.z()) {
						hF(tempPath);
						this.lb(tempPath.t(), true, transferData, eil);
						tempCreated = true;
						size = hB(tempPath.t());
					}
					if (partUploadUrl.g() == 0 || this.partUploadToken.g() == 0) {
						this.GetUploadUrl(this.largeFileId.t(), true, partUploadUrl, this.partUploadToken);
					}
					this.d(size, transferData, tempPath.t());
				}
				ZJ(this.largeFileId.t());
				eis.rlX(this.largeFileId.t());
				eih = 0L;
				partNumber = 0;
				partUploadUrl.x();
				this.partUploadToken.x();
				this.largeFileId.x();
				fileId = eis.t();
			} finally{
				eio = false;
				if (tempCreated) {
					hD(tempPath.t());
				}
				rKm();
			}
			return fileId;
		}
		/// <summary>
		/// The temporary file path is used, when created, both for the SHA-1 header and for
		/// choosing between rQ with the buffered bytes and the plain q call.
		/// </summary>
		private void UploadSimple(string url, string token, bool useTempFile) {
			Dc();
			uMP tempPath = new uMP();
			bool tempCreated = false;
			long size = hq(transferData);
			if (useTempFile && !(size <= 0L && eil == null) && base.z()) {
				hF(tempPath);
				this.lb(tempPath.t(), true, transferData, eil);
				tempCreated = true;
				size = hB(tempPath.t());
			}
			try{
				hY(size);
				ComputeSha1(tempPath.t(), null, eis);
				base.h("X-Bz-Content-Sha1", eis.t());
				base.pC(token);
				if (hX(tempPath.t())) {
					rQ(url, 2, transferData.R(), transferData.a(), true);
				} else {
					((YHF)this).q(url, 2, "");
				}
			} finally{
				Dn();
				if (tempCreated) {
					hD(tempPath.t());
				}
			}
		}
		/// <summary>
		/// Called for each part. An error with code 702 (expired token, or busy service) fetches a
		/// new part upload URL and token and retries the part once with the same SHA-1. Any other
		/// error, or a second failure, is thrown.
		/// </summary>
		protected internal override void bH(VXq data, long offset) {
			uMP sha1 = new uMP();
			try{
				try{
					ComputeSha1("", data, sha1);
					UploadPart(data, sha1.t());
				} catch(uXP ex){
					if (ex.I() == 702) {
						retryingPart = true;
						rKm();
						this.GetUploadUrl(this.largeFileId.t(), true, partUploadUrl, this.partUploadToken);
						UploadPart(data, sha1.t());
					} else {
						throw;
					}
				}
			} finally{
				retryingPart = false;
				rKm();
			}
		}
		/// <summary>
		/// partNumber and eih advance only after rQ returns, so a failed part keeps its number for
		/// the retry or for the saved resume state.
		/// </summary>
		private void UploadPart(VXq data, string sha1) {
			requestKind = 3;
			base.pC(this.partUploadToken.t());
			f("X-Bz-Part-Number", partNumber);
			base.h("X-Bz-Content-Sha1", sha1);
			rQ(partUploadUrl.t(), 2, data.R(), data.a(), true);
			eih += data.a();
			partNumber++;
		}
		/// <summary>
		/// Query text already in url is split on "&amp;" into parameters. A pair with nothing
		/// before "=" is skipped, and a pair with no "=" keeps the whole text as its name. The
		/// first parameter is then joined with "?" and each one after it with "&amp;".
		/// </summary>
		private void BuildRequestUrl(string url, uMP result) {
			result.rlX(url);
			result.Y();
			for (int i = 0; i < this.queryParams.Count; i++) {
				Yri param = (Yri) this.queryParams[i];
				bI(param.rKe(), param.rKp());
			}
			int queryStart = result.rlv('?');
			if (queryStart > -1) {
				VXP pairs = new VXP();
				M(result.rJF(queryStart + 1), "&", pairs);
				result.x(0, queryStart);
				uMP name = new uMP();
				uMP value = new uMP();
				for (int i = 0; i < pairs.O(); i++) {
					name.rlX(pairs.R(i));
					int separator = name.rlv('=');
					if (separator >= 0 && separator < name.g() - 1) {
						if (separator <= 0) {
							continue;
						}
						value.rlX(name.rJF(separator + 1));
						name.x(0, separator);
					} else {
						value.x();
					}
					bI(name.t(), value.t());
				}
			}
			for (int i = 0; i < ein.Count; i++) {
				Yri param = (Yri) ein[i];
				result.rlC(i > 0 ? '&' : '?');
				result.rJT(param.rKe());
				result.rlC('=');
				result.rJT(param.rKp());
			}
		}
		/// <summary>
		/// Reads OtherHeaders line by line as "Name: value". A line without a colon continues the
		/// previous header, joined with a space. A line without a colon before any header is
		/// ignored.
		/// </summary>
		protected internal void eO() {
			uMP line = new uMP();
			VXb reader = new VXb();
			Yrq header = null;
			reader.a(otherHeaders.t(), "\r\n");
			reader.a(true);
			while (reader.rbN()) {
				line.rlX(reader.rbS());
				int colon = line.rlv(':');
				if (colon >= 0) {
					header = new Yrq();
					header.t(line.t(), colon);
					line.rJX(colon + 1);
					line.I();
					header.P(line.t());
					eim.Add(header);
				} else if (header != null) {
					line.I();
					header.s(" ");
					header.s(line.t());
				}
			}
		}
		private void WriteHeaders() {
			uMP headers = new uMP();
			for (int i = 0; i < eim.Count; i++) {
				Yri header = (Yri) eim[i];
				headers.rlG(header.rKe());
				headers.rlG(": ");
				headers.rlG(header.rKp());
				headers.rlG("\r\n");
			}
			base.pm(headers.t());
		}
		/// <summary>
		/// A negative length means the whole data array. Only ordinary API calls (requestKind 0)
		/// get the account token here; other kinds set their token before calling. Dx runs only
		/// outside a batch marked by eio, and cleanup runs even when the request fails.
		/// </summary>
		protected internal override void rQ(string url, int method, byte[] data, int length, bool flag) {
			if (length < 0) {
				length = data.Length;
			}
			uMP requestUrl = new uMP();
			try{
				if (requestKind == 0) {
					pC(this.authToken.t());
				}
				BuildRequestUrl(url, requestUrl);
				eO();
				WriteHeaders();
				@if(requestUrl.t());
				q(data, 0, length);
				this.d(method, flag);
			} finally{
				if (!eio) {
					Dx();
				}
				Ds();
				rKm();
			}
		}
		/// <summary>
		/// During a part retry only eim and queryParams are cleared instead of running the base
		/// cleanup. The credential and header settings are cleared in every case.
		/// </summary>
		protected internal override void rKm() {
			requestKind = 0;
			if (retryingPart) {
				eim.Clear();
				this.queryParams.Clear();
			} else {
				base.rKm();
			}
			base.pT("");
			base.pb("");
			base.pC("");
			base.pX("");
			base.pm("");
			base.pG("");
		}
		/// <summary>
		/// Builds "Server Error [code]: message" from the JSON error. Auth-token errors become 700
		/// (and clear authToken for ordinary calls), 701 for downloads, or 702 for uploads, where
		/// part uploads also drop the part URL and token. A busy service_unavailable becomes 702,
		/// unauthorized or unsupported becomes 603, and anything else becomes 600.
		/// </summary>
		protected internal override void pS(uMP response) {
			uMP message = new uMP();
			base.I();
			try{
				eok.O(response.t());
				eok.NB();
				eok.B("/json/code");
				message.O("Server Error [%s]", new object[] { base.g() });
				if (base.pA("/json/message") && !base.f()) {
					message.c(": %s", new object[] { base.g() });
				}
			} catch(Exception) {
				message.rlX("Unable to parse the response error from the received data.");
			}
			if (message.rJK("bad_auth_token") || message.rJK("expired_auth_token")) {
				int code = 700;
				switch(requestKind){
				case 0:
					this.authToken.x();
					break;
				case 1:
					code = 701;
					break;
				case 3:
					this.partUploadToken.x();
					partUploadUrl.x();
					code = 702;
					break;
				case 2:
					code = 702;
					break;
				}
				throw new uXP(code, message.t());
			}
			if (message.rJK("service_unavailable") && message.rJK("busy")) {
				throw new uXP(702, message.t());
			}
			if (message.rJK("unauthorized") || message.rJK("unsupported")) {
				throw new uXP(603, message.t());
			}
			throw new uXP(600, message.t());
		}
		/// <summary>
		/// This method and the ones below only pass events on to listener, and do nothing when the
		/// owner was not a YKb.
		/// </summary>
		public void b(string text1, string text2, string text3, string text4, string text5, long value) {
			if (listener != null) {
				listener.b(text1, text2, text3, text4, text5, value);
			}
		}
		public void lX(string bucketId, string bucketType, string bucketName, long revision) {
			if (listener != null) {
				listener.lX(bucketId, bucketType, bucketName, revision);
			}
		}
		public void r(string fileId, string fileName, string bucketId, long value1, string text1, long value2, long value3, string text2, string text3) {
			if (listener != null) {
				listener.r(fileId, fileName, bucketId, value1, text1, value2, value3, text2, text3);
			}
		}
		public override void FX(int value1, int value2, bool[] flags) {
			if (listener != null) {
				listener.FX(value1, value2, flags);
			}
		}
		public void lT(string ownerId, string fileId, string key, string value) {
			if (listener != null) {
				listener.lT(ownerId, fileId, key, value);
			}
		}
		public void rX(int partNumber, string text, long value1, long value2, string sha1) {
			if (listener != null) {
				listener.rX(partNumber, text, value1, value2, sha1);
			}
		}
	}
}
