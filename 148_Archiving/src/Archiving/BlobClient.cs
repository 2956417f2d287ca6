/*
 * Acts as a client for a blob storage REST service. Connection settings, listing cursors,
 * metadata, and the block, page-range and access-policy lists are kept as fields. Each public
 * operation validates its arguments, builds the target URL with BuildUrl, adds its query values
 * and headers, and then sends the request. SendRequest is the shared send path: it merges queued
 * query values into the URI, parses the RawHeaders text, works out authorization and writes
 * headers and body, and it always resets per-request state in its finally block. The Parse* and
 * Read*Headers helpers turn replies into SessionState, RequestOptions, RangeState, TextCursor and
 * ClientItem entries and pass each one to the optional event sink. Large block-blob uploads go
 * from CreateBlob through UploadInBlocks, UploadChunk and PutBlock, and end in CommitBlockList.
 */
using System;
using System.Text;
using System.Web;
using System.Security.Cryptography;
using Archiving;
namespace Archiving
{
	/// <summary>
	/// Serves as the base class's request target, its secure client and its own event sink; the
	/// Notify* members at the end forward to an outer sink when one exists.
	/// </summary>
	internal class BlobClient: Archiving.BlobClientBase, Archiving.IBlobEventSink, Archiving.IBlobRequestTarget, Archiving.ISecureClient
	{
		/// <summary>
		/// Starts at -1. GetBlobProperties sets it from the x-ms-blob-committed-block-count entry,
		/// and ResolveProperty exposes it read-only as AppendedBlockCount.
		/// </summary>
		private long appendedBlockCount;
		/// <summary>
		/// When true, PutBlock records each staged id in blocks as an uncommitted (type 1) entry,
		/// so a later CommitBlockList(blob, "") commits what was staged.
		/// </summary>
		private bool autoAddBlocks;
		/// <summary>
		/// Chooses between two paths for block ids in PutBlock (Jm or plain text), ParseBlocks (T.V
		/// or plain text) and CommitBlockList (AppendTo or plain text). UploadChunk forces it on
		/// for its own blocks.
		/// </summary>
		private bool encodeBlockIds;
		private bool includeSnapshots;
		private bool includeSoftDeleted;
		private bool includeUncommittedBlobs;
		/// <summary>
		/// Stays -1 except after a lease break (LeaseAction 4). In that case ManageLease takes the
		/// value from the x-ms-lease-time entry.
		/// </summary>
		private int leaseBreakPeriod;
		private bool listWithMetadata;
		/// <summary>
		/// The value -1 keeps the maxresults query value off the list calls. SetMaxResults accepts
		/// only -1 or 1 to 5000.
		/// </summary>
		private int maxResults;
		private bool sendMetadata;
		private bool sendMetadataOnCopy;
		private bool sendMetadataOnPutBlockList;
		private bool sendMetadataOnSnapshot;
		/// <summary>
		/// The largest block-blob body, in bytes, that CreateBlob sends in one request, or -1 for
		/// no limit. The default is 268435456 (256 MiB) and the setter's ceiling is 5368709120 (5
		/// GiB).
		/// </summary>
		private long simpleUploadLimit;
		/// <summary>
		/// When true, the BlobPrefix names that ParseBlobList finds are kept in prefixes and can be
		/// read through the Prefix and PrefixCount properties; they are reported to the sink either
		/// way.
		/// </summary>
		private bool storePrefixList;
		private bool useHttps;
		private Archiving.SharedKeySigner signer;
		private Archiving.AuthSession authSession;
		/// <summary>
		/// Holds ClientItem access policies. GetContainerAcl refills it from the reply, and
		/// SetContainerAcl writes it out as the request body.
		/// </summary>
		private Archiving.ObjectList signedIdentifiers = new Archiving.ObjectList();
		/// <summary>
		/// Holds the SessionState entries from ListBlobs or GetBlobProperties. The indexed Blob*
		/// properties in ResolveProperty read from it, and SetBlobProperties looks up its entry
		/// here.
		/// </summary>
		private Archiving.ObjectList blobs = new Archiving.ObjectList();
		/// <summary>
		/// Holds TextCursor entries. The length slot carries the block list type (0 committed, 1
		/// uncommitted, 2 latest), not a length. When the entries come from ParseBlocks, the
		/// position slot carries the size.
		/// </summary>
		private Archiving.ObjectList blocks = new Archiving.ObjectList();
		private Archiving.ObjectList containers = new Archiving.ObjectList();
		private Archiving.ObjectList metadata = new Archiving.ObjectList();
		private Archiving.ObjectList pageRanges = new Archiving.ObjectList();
		/// <summary>
		/// Holds extra query values added by AddQueryParameter. AddQueryParams queues them on every
		/// SendRequest, and GenerateSasToken also puts them into the signed token.
		/// </summary>
		private Archiving.ObjectList queryParams = new Archiving.ObjectList();
		private Archiving.TextBuffer accessKey = new Archiving.TextBuffer();
		private Archiving.TextBuffer account = new Archiving.TextBuffer();
		private Archiving.TextBuffer apiVersion = new Archiving.TextBuffer();
		private Archiving.ByteBuffer requestBody = new Archiving.ByteBuffer();
		private Archiving.TextBuffer delimiter = new Archiving.TextBuffer();
		private Archiving.TextBuffer marker = new Archiving.TextBuffer();
		/// <summary>
		/// Splits the items of the block list string that CommitBlockList passes to
		/// ParseBlockListString; the default is a comma.
		/// </summary>
		private Archiving.TextBuffer blockListSeparator = new Archiving.TextBuffer();
		private Archiving.TextBuffer container = new Archiving.TextBuffer();
		private Archiving.TextBuffer containerMarker = new Archiving.TextBuffer();
		private Archiving.TextBuffer copyId = new Archiving.TextBuffer();
		private Archiving.TextBuffer copyProgress = new Archiving.TextBuffer();
		private Archiving.TextBuffer copySourceUrl = new Archiving.TextBuffer();
		private Archiving.TextBuffer copyStatus = new Archiving.TextBuffer();
		private Archiving.TextBuffer copyStatusDescription = new Archiving.TextBuffer();
		/// <summary>
		/// The host suffix that BuildUrl writes after "&lt;account&gt;.blob". SetEndpoint
		/// normalises it.
		/// </summary>
		private Archiving.TextBuffer endpoint = new Archiving.TextBuffer();
		private Archiving.TextBuffer ifMatch = new Archiving.TextBuffer();
		private Archiving.TextBuffer leaseId = new Archiving.TextBuffer();
		private Archiving.TextBuffer dateFormat = new Archiving.TextBuffer();
		private Archiving.TextBuffer prefix = new Archiving.TextBuffer();
		private Archiving.StringList prefixes = new Archiving.StringList();
		private Archiving.TextBuffer previousSnapshot = new Archiving.TextBuffer();
		private Archiving.TextBuffer sharedAccessSignature = new Archiving.TextBuffer();
		private Archiving.TextBuffer snapshot = new Archiving.TextBuffer();
		/// <summary>
		/// When this is non-empty, SetAuthorization hands the text to base.dWz in place of the
		/// auth-session or signer value, and SendRequest skips its auth-session refresh.
		/// </summary>
		private Archiving.TextBuffer rawRequestUri = new Archiving.TextBuffer();
		/// <summary>
		/// Extra header lines that PrepareHeaders turns into entries on every request.
		/// CommitBlockList sets them aside while it looks up blob properties.
		/// </summary>
		private Archiving.TextBuffer rawHeaders = new Archiving.TextBuffer();
		/// <summary>
		/// Set only when the constructor's first argument implements IBlobEventSink. While it is
		/// null, every Notify* method does nothing.
		/// </summary>
		private Archiving.IBlobEventSink eventSink = null;
		/// <summary>
		/// The blob name that UploadChunk stages blocks under. UploadInBlocks sets it and clears it
		/// again in its finally block.
		/// </summary>
		private Archiving.TextBuffer uploadBlobName = new Archiving.TextBuffer();
		/// <summary>
		/// The auth session receives this client as its third argument. Its e method is called with
		/// three empty strings here and again at the end of InitializeDefaults, so construction and
		/// ResetState leave it in the same state.
		/// </summary>
		public BlobClient(object ac, object ae) : base(ac, ae)
		{
			bool ag = !(ac is Archiving.IBlobEventSink);
			if (!ag) {
				this.eventSink = (Archiving.IBlobEventSink) ac;
			}
			this.signer = new Archiving.SharedKeySigner(ae);
			this.authSession = new Archiving.AuthSession(null, ae, this);
			this.authSession.e("", "", "");
			this.InitializeDefaults();
		}
		/// <summary>
		/// Puts the settings and collections back to their starting values and is called by both
		/// the constructor and ResetState. The sentinels are -1 for appendedBlockCount,
		/// leaseBreakPeriod and maxResults. The separator becomes a comma and the endpoint the
		/// default suffix; signer and eventSink are left as they are.
		/// </summary>
		private void InitializeDefaults()
		{
			this.appendedBlockCount = -1L;
			this.autoAddBlocks = true;
			this.encodeBlockIds = true;
			this.ekv = 104857600;
			this.includeSnapshots = false;
			this.includeSoftDeleted = false;
			this.includeUncommittedBlobs = false;
			this.leaseBreakPeriod = -1;
			this.listWithMetadata = false;
			this.maxResults = -1;
			this.prefixes.y();
			this.eln = true;
			this.sendMetadata = false;
			this.sendMetadataOnCopy = false;
			this.sendMetadataOnPutBlockList = false;
			this.sendMetadataOnSnapshot = false;
			this.simpleUploadLimit = 268435456L;
			this.storePrefixList = false;
			this.useHttps = true;
			this.accessKey.D();
			this.signedIdentifiers.Clear();
			this.account.D();
			this.apiVersion.dRo("2019-12-12");
			this.blobs.Clear();
			this.requestBody.dSm();
			this.delimiter.D();
			this.marker.D();
			this.blocks.Clear();
			this.blockListSeparator.dRo(",");
			this.container.D();
			this.containers.Clear();
			this.containerMarker.D();
			this.copyId.D();
			this.copyProgress.D();
			this.copySourceUrl.D();
			this.copyStatus.D();
			this.copyStatusDescription.D();
			this.dateFormat.D();
			this.endpoint.dRo(".core.windows.net");
			this.ifMatch.D();
			this.leaseId.D();
			this.metadata.Clear();
			this.uploadBlobName.D();
			this.prefix.D();
			this.previousSnapshot.D();
			this.pageRanges.Clear();
			this.queryParams.Clear();
			this.sharedAccessSignature.D();
			this.snapshot.D();
			this.rawRequestUri.D();
			this.rawHeaders.D();
			this.authSession.e("", "", "");
		}
		public string GetAccessKey()
		{
			string ac = this.accessKey.y();
			return ac;
		}
		public void SetAccessKey(string ac)
		{
			this.accessKey.dRo(ac);
		}
		public Archiving.ObjectList GetSignedIdentifiers()
		{
			Archiving.ObjectList ac = this.signedIdentifiers;
			return ac;
		}
		public string GetAccount()
		{
			string ac = this.account.y();
			return ac;
		}
		public void SetAccount(string ac)
		{
			this.account.dRo(ac);
		}
		public string GetApiVersion()
		{
			string ac = this.apiVersion.y();
			return ac;
		}
		public void SetApiVersion(string ac)
		{
			this.apiVersion.dRo(ac);
		}
		public string GetRawRequestUri()
		{
			string ac = this.rawRequestUri.y();
			return ac;
		}
		public void SetRawRequestUri(string ac)
		{
			this.rawRequestUri.dRo(ac);
		}
		public Archiving.ObjectList GetBlobItems()
		{
			Archiving.ObjectList ac = this.blobs;
			return ac;
		}
		public byte[] GetRequestBody()
		{
			byte[] ac = this.requestBody.dlv();
			return ac;
		}
		public void SetRequestBody(byte[] ac)
		{
			this.requestBody.dCl(ac);
		}
		public string GetDelimiter()
		{
			string ac = this.delimiter.y();
			return ac;
		}
		public void SetDelimiter(string ac)
		{
			this.delimiter.dRo(ac);
		}
		public string GetMarker()
		{
			string ac = this.marker.y();
			return ac;
		}
		public void SetMarker(string ac)
		{
			this.marker.dRo(ac);
		}
		public Archiving.ObjectList GetBlockList()
		{
			Archiving.ObjectList ac = this.blocks;
			return ac;
		}
		public string GetContainer()
		{
			string ac = this.container.y();
			return ac;
		}
		public void SetContainer(string ac)
		{
			this.container.dRo(ac);
			this.container.JA("/", "");
			this.container.q();
		}
		public Archiving.ObjectList GetContainerItems()
		{
			Archiving.ObjectList ac = this.containers;
			return ac;
		}
		public string GetContainerMarker()
		{
			string ac = this.containerMarker.y();
			return ac;
		}
		public void SetContainerMarker(string ac)
		{
			this.containerMarker.dRo(ac);
		}
		public string GetEndpoint()
		{
			string ac = this.endpoint.y();
			return ac;
		}
		/// <summary>
		/// The j() == 0 branch restores the default suffix. Otherwise a value ending in "/" loses
		/// its last character, so that BuildUrl, which adds its own '/', gives for example
		/// ".example.net/" → ".example.net" followed by "/container".
		/// </summary>
		public void SetEndpoint(string ac)
		{
			this.endpoint.dRo(ac);
			this.endpoint.K();
			bool ae = !(this.endpoint.j() == 0);
			if (!ae) {
				this.endpoint.dRo(".core.windows.net");
			} else {
				ae = !this.endpoint.dTg("/");
				if (!ae) {
					this.endpoint.e(0, this.endpoint.j() - 1);
				}
			}
		}
		public string GetLeaseId()
		{
			string ac = this.leaseId.y();
			return ac;
		}
		public void SetLeaseId(string ac)
		{
			this.leaseId.dRo(ac);
		}
		private int GetMaxResults()
		{
			int ac = this.maxResults;
			return ac;
		}
		/// <summary>
		/// Only -1 or 1 to 5000 pass. The value 0 fails the first test and 5001 fails the second,
		/// while 250 is stored and later sent as maxresults by ListBlobs and ListContainers.
		/// </summary>
		private void SetMaxResults(int ac)
		{
			bool ae = (ac == -1 || ac >= 1) && !(ac > 5000);
			if (!ae) {
				throw new Archiving.EdiException(202, "Valid values for MaxResults are -1 or 1-5000 (inclusive).");
			}
			this.maxResults = ac;
		}
		public Archiving.ObjectList GetMetadataHeaders()
		{
			Archiving.ObjectList ac = this.metadata;
			return ac;
		}
		public string GetRawResponseHeaders()
		{
			string ac = this.rawHeaders.y();
			return ac;
		}
		public void SetRawResponseHeaders(string ac)
		{
			this.rawHeaders.dRo(ac);
		}
		public Archiving.ObjectList GetPageRanges()
		{
			Archiving.ObjectList ac = this.pageRanges;
			return ac;
		}
		public string GetPrefix()
		{
			string ac = this.prefix.y();
			return ac;
		}
		public void SetPrefix(string ac)
		{
			this.prefix.dRo(ac);
		}
		public Archiving.ObjectList GetQueryParams()
		{
			Archiving.ObjectList ac = this.queryParams;
			return ac;
		}
		public string GetRange()
		{
			string ac = this.ela.y();
			return ac;
		}
		public void SetRange(string ac)
		{
			this.ela.dRo(ac);
		}
		public string GetSharedAccessSignature()
		{
			string ac = this.sharedAccessSignature.y();
			return ac;
		}
		public long GetSimpleUploadLimit()
		{
			long ac = this.simpleUploadLimit;
			return ac;
		}
		/// <summary>
		/// The accepted range is -1 to 5368709120 inclusive. The value 0 is allowed, while -2 and
		/// 5368709121 throw.
		/// </summary>
		public void SetSimpleUploadLimit(long ac)
		{
			bool ae = ac >= -1L && !(ac > 5368709120L);
			if (!ae) {
				throw new Archiving.EdiException(202, "Invalid SimpleUploadLimit value.");
			}
			this.simpleUploadLimit = ac;
		}
		public string GetSnapshot()
		{
			string ac = this.snapshot.y();
			return ac;
		}
		public void SetSnapshot(string ac)
		{
			this.snapshot.dRo(ac);
		}
		public bool GetStorePrefixList()
		{
			bool ac = this.storePrefixList;
			return ac;
		}
		public void SetStorePrefixList(bool ac)
		{
			this.storePrefixList = ac;
		}
		public bool GetUseHttps()
		{
			bool ac = this.useHttps;
			return ac;
		}
		public void SetUseHttps(bool ac)
		{
			this.useHttps = ac;
		}
		public Archiving.AuthResult GetLastResult()
		{
			Archiving.AuthResult ac = this.authSession.c();
			return ac;
		}
		/// <summary>
		/// The base state is cleared first and this class's defaults are applied afterwards, so
		/// InitializeDefaults has the last word on the fields both touch.
		/// </summary>
		public override void ResetState()
		{
			base.ResetState();
			this.InitializeDefaults();
		}
		/// <summary>
		/// Matches a setting name with dCh. When dlz() is true the value is returned as text;
		/// otherwise dSd(), dSi(), dSg() or dSh() supplies a value to store, and "" is returned.
		/// Read-only names are tested together with dlz(), so a write to them falls through to the
		/// auth-session check and then to the base class.
		/// </summary>
		protected internal override string ResolveProperty(Archiving.ConfigItem ac)
		{
			int ae;
			Archiving.SessionState ag;
			if (ac.dCh("APIVersion")) {
				if (ac.dlz()) {
					return this.GetApiVersion();
				}
				this.SetApiVersion(ac.dSd());
				return "";
			}
			if (ac.dCh("AppendedBlockCount") && ac.dlz()) {
				return this.appendedBlockCount.ToString();
			}
			if (ac.dCh("AutoAddBlocks")) {
				if (ac.dlz()) {
					return this.autoAddBlocks ? "True" : "False";
				}
				this.autoAddBlocks = ac.dSi();
				return "";
			}
			// Each indexed Blob* name takes its index from dlp() and throws 605 unless 0 <= index
			// < blobs.Count. With three entries, index 2 works and index 3 throws.
			if (ac.dCh("BlobAccessTier") && ac.dlz()) {
				ae = ac.dlp();
				if (ae < 0 || ae >= this.blobs.Count) {
					throw new Archiving.EdiException(605, "Invalid index.");
				}
				return ((Archiving.SessionState) this.blobs[ae]).GetPrimaryText();
			}
			if (ac.dCh("BlobAccessTierChanged") && ac.dlz()) {
				ae = ac.dlp();
				if (ae < 0 || ae >= this.blobs.Count) {
					throw new Archiving.EdiException(605, "Invalid index.");
				}
				return ((Archiving.SessionState) this.blobs[ae]).GetSecondaryText();
			}
			if (ac.dCh("BlobAccessTierInferred") && ac.dlz()) {
				ae = ac.dlp();
				if (ae < 0 || ae >= this.blobs.Count) {
					throw new Archiving.EdiException(605, "Invalid index.");
				}
				return ((Archiving.SessionState) this.blobs[ae]).GetIsReady() ? "True" : "False";
			}
			if (ac.dCh("BlobArchiveStatus") && ac.dlz()) {
				ae = ac.dlp();
				if (ae < 0 || ae >= this.blobs.Count) {
					throw new Archiving.EdiException(605, "Invalid index.");
				}
				return ((Archiving.SessionState) this.blobs[ae]).GetFooterText();
			}
			// Cache control and content language can be written back into the cached entry.
			// SetBlobProperties later sends those fields as x-ms-blob-cache-control and
			// x-ms-blob-content-language.
			if (ac.dCh("BlobCacheControl")) {
				ae = ac.dlp();
				if (ae < 0 || ae >= this.blobs.Count) {
					throw new Archiving.EdiException(605, "Invalid index.");
				}
				ag = (Archiving.SessionState) this.blobs[ae];
				if (ac.dlz()) {
					return ag.GetHeaderText();
				}
				ag.SetHeaderText(ac.dSd());
				return "";
			}
			if (ac.dCh("BlobContentLanguage")) {
				ae = ac.dlp();
				if (ae < 0 || ae >= this.blobs.Count) {
					throw new Archiving.EdiException(605, "Invalid index.");
				}
				ag = (Archiving.SessionState) this.blobs[ae];
				if (ac.dlz()) {
					return ag.GetPathText();
				}
				ag.SetPathText(ac.dSd());
				return "";
			}
			// The remaining retention days live in the SelectedIndex slot, which ParseBlobList
			// fills from Properties/RemainingRetentionDays.
			if (ac.dCh("BlobRetentionDaysLeft") && ac.dlz()) {
				ae = ac.dlp();
				if (ae < 0 || ae >= this.blobs.Count) {
					throw new Archiving.EdiException(605, "Invalid index.");
				}
				return ((Archiving.SessionState) this.blobs[ae]).GetSelectedIndex().ToString();
			}
			if (ac.dCh("BlobSoftDeleteTime") && ac.dlz()) {
				ae = ac.dlp();
				if (ae < 0 || ae >= this.blobs.Count) {
					throw new Archiving.EdiException(605, "Invalid index.");
				}
				return ((Archiving.SessionState) this.blobs[ae]).GetCommentText();
			}
			if (ac.dCh("BlobResourceType") && ac.dlz()) {
				ae = ac.dlp();
				if (ae < 0 || ae >= this.blobs.Count) {
					throw new Archiving.EdiException(605, "Invalid index.");
				}
				return ((Archiving.SessionState) this.blobs[ae]).GetExtraText();
			}
			if (ac.dCh("BlockListStringSeparator")) {
				if (ac.dlz()) {
					return this.blockListSeparator.y();
				}
				this.blockListSeparator.dRo(ac.dSd());
				return "";
			}
			if (ac.dCh("CopyId") && ac.dlz()) {
				return this.copyId.y();
			}
			if (ac.dCh("CopyProgress") && ac.dlz()) {
				return this.copyProgress.y();
			}
			if (ac.dCh("CopyStatus") && ac.dlz()) {
				return this.copyStatus.y();
			}
			if (ac.dCh("CopySourceURL")) {
				if (ac.dlz()) {
					return this.copySourceUrl.y();
				}
				this.copySourceUrl.dRo(ac.dSd());
				return "";
			}
			if (ac.dCh("CopyStatusDesc") && ac.dlz()) {
				return this.copyStatusDescription.y();
			}
			if (ac.dCh("EncodeBlockIds")) {
				if (ac.dlz()) {
					return this.encodeBlockIds ? "True" : "False";
				}
				this.encodeBlockIds = ac.dSi();
				return "";
			}
			if (ac.dCh("Endpoint")) {
				if (ac.dlz()) {
					return this.GetEndpoint();
				}
				this.SetEndpoint(ac.dSd());
				return "";
			}
			if (ac.dCh("IfMatch")) {
				if (ac.dlz()) {
					return this.ifMatch.y();
				}
				this.ifMatch.dRo(ac.dSd());
				return "";
			}
			if (ac.dCh("IncludeSnapshots")) {
				if (ac.dlz()) {
					return this.includeSnapshots ? "True" : "False";
				}
				this.includeSnapshots = ac.dSi();
				return "";
			}
			if (ac.dCh("IncludeSoftDeleted")) {
				if (ac.dlz()) {
					return this.includeSoftDeleted ? "True" : "False";
				}
				this.includeSoftDeleted = ac.dSi();
				return "";
			}
			if (ac.dCh("IncludeUncommittedBlobs")) {
				if (ac.dlz()) {
					return this.includeUncommittedBlobs ? "True" : "False";
				}
				this.includeUncommittedBlobs = ac.dSi();
				return "";
			}
			if (ac.dCh("LastStringToSign") && ac.dlz()) {
				return this.signer.n();
			}
			if (ac.dCh("LeaseBreakPeriod") && ac.dlz()) {
				return this.leaseBreakPeriod.ToString();
			}
			if (ac.dCh("ListWithMetadata")) {
				if (ac.dlz()) {
					return this.listWithMetadata ? "True" : "False";
				}
				this.listWithMetadata = ac.dSi();
				return "";
			}
			if (ac.dCh("MaxResults")) {
				if (ac.dlz()) {
					return this.GetMaxResults().ToString();
				}
				this.SetMaxResults(ac.dSg());
				return "";
			}
			// Reports the RangeState active flag, which ParsePageRanges sets only for ClearRange
			// elements.
			if (ac.dCh("PageRangeCleared") && ac.dlz()) {
				ae = ac.dlp();
				if (ae < 0 || ae >= this.pageRanges.Count) {
					throw new Archiving.EdiException(605, "Invalid index.");
				}
				return ((Archiving.RangeState) this.pageRanges[ae]).IsActive() ? "True" : "False";
			}
			// The index is checked against prefixes, which ParseBlobList fills only while
			// StorePrefixList is true.
			if (ac.dCh("Prefix") && ac.dlz()) {
				ae = ac.dlp();
				if (ae < 0 || ae >= this.prefixes.r()) {
					throw new Archiving.EdiException(605, "Invalid index.");
				}
				return this.prefixes.dCh(ae);
			}
			if (ac.dCh("PrefixCount") && ac.dlz()) {
				return this.prefixes.r().ToString();
			}
			if (ac.dCh("PreviousSnapshot")) {
				if (ac.dlz()) {
					return this.previousSnapshot.y();
				}
				this.previousSnapshot.dRo(ac.dSd());
				return "";
			}
			if (ac.dCh("SendMetadata")) {
				if (ac.dlz()) {
					return this.sendMetadata ? "True" : "False";
				}
				this.sendMetadata = ac.dSi();
				return "";
			}
			if (ac.dCh("SendMetadataOnCopy")) {
				if (ac.dlz()) {
					return this.sendMetadataOnCopy ? "True" : "False";
				}
				this.sendMetadataOnCopy = ac.dSi();
				return "";
			}
			if (ac.dCh("SendMetadataOnPutBlockList")) {
				if (ac.dlz()) {
					return this.sendMetadataOnPutBlockList ? "True" : "False";
				}
				this.sendMetadataOnPutBlockList = ac.dSi();
				return "";
			}
			if (ac.dCh("SendMetadataOnSnapshot")) {
				if (ac.dlz()) {
					return this.sendMetadataOnSnapshot ? "True" : "False";
				}
				this.sendMetadataOnSnapshot = ac.dSi();
				return "";
			}
			if (ac.dCh("SharedAccessSignature")) {
				if (ac.dlz()) {
					return this.sharedAccessSignature.y();
				}
				this.sharedAccessSignature.dRo(ac.dSd());
				return "";
			}
			if (ac.dCh("SimpleUploadLimit")) {
				if (ac.dlz()) {
					return this.GetSimpleUploadLimit().ToString();
				}
				this.SetSimpleUploadLimit(ac.dSh());
				return "";
			}
			if (ac.dCh("StorePrefixList")) {
				if (ac.dlz()) {
					return this.GetStorePrefixList() ? "True" : "False";
				}
				this.SetStorePrefixList(ac.dSi());
				return "";
			}
			if (ac.dCh("DateFormat")) {
				if (ac.dlz()) {
					return this.dateFormat.y();
				}
				this.dateFormat.dRo(ac.dSd());
				return "";
			}
			// Names that the auth session recognises through b() are handled there and never reach
			// the base class.
			if (this.authSession != null && this.authSession.b(ac)) {
				return this.authSession.K(ac);
			}
			// A LogLevel write goes to the auth session here and then also on to
			// base.ResolveProperty below.
			if (ac.dCh("LogLevel") && !ac.dlz()) {
				this.authSession.K(ac);
			}
			return base.ResolveProperty(ac);
		}
		/// <summary>
		/// Needs a container, DestBlob and the copy id that StartCopyFromUrl returned. The request
		/// carries comp=copy, copyid and an x-ms-copy-action of abort, plus LeaseId.
		/// </summary>
		public void AbortCopyBlob(string ac, string ae)
		{
			this.CheckContainer();
			this.t(ac, "DestBlob must be specified when calling this method.", true);
			this.yT(ae, "CopyId must be specified when calling this method.");
			Archiving.TextBuffer ag = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), ac, ag);
			this.yn("comp", "copy");
			this.yn("copyid", ae);
			this.yr("x-ms-copy-action", "abort");
			this.yx("x-ms-lease-id", this.leaseId.y());
			this.b(ag.y(), 5, "");
		}
		/// <summary>
		/// The type must be 0, 1 or 2, matching FormatBlockListType (Committed, Uncommitted,
		/// Latest). It is stored in the cursor's length slot, so the cursor's length means type
		/// throughout this class.
		/// </summary>
		public void AddBlockListEntry(string ac, int ae)
		{
			this.yT(ac, "Id must be specified when calling this method.");
			bool aj = ae >= 0 && ae <= 2;
			if (!aj) {
				throw new Archiving.EdiException(202, "BlockListType must be 0, 1, or 2.");
			}
			Archiving.TextCursor ag = new Archiving.TextCursor();
			ag.SetText(ac);
			ag.SetLength(ae);
			this.blocks.Add(ag);
		}
		/// <summary>
		/// The name may be given with or without the x-ms-meta- prefix, because AddMetadataHeaders
		/// adds the prefix only when it is absent. Repeated names stay as separate entries.
		/// </summary>
		public void AddMetadataHeader(string ac, string ae)
		{
			Archiving.TextPair ag = new Archiving.TextPair();
			ag.SetLeftText(ac);
			ag.SetRightText(ae);
			this.metadata.Add(ag);
		}
		public void AddQueryParameter(string ac, string ae)
		{
			this.r(this.queryParams, ac, ae, false);
		}
		/// <summary>
		/// Sends the request body as one block with comp=appendblock and honours LeaseId and
		/// IfMatch. Passing false to UploadBody skips its ja/P preparation branch.
		/// </summary>
		public void AppendBlock(string ac)
		{
			this.CheckContainer();
			this.t(ac, "AppendBlob must be specified when calling this method.", true);
			Archiving.TextBuffer ae = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), ac, ae);
			this.yn("comp", "appendblock");
			this.yx("x-ms-lease-id", this.leaseId.y());
			this.yx("If-Match", this.ifMatch.y());
			this.UploadBody(ae.y(), false);
		}
		/// <summary>
		/// Runs authSession.f(true) and passes the session's I() value to base.dWz, the same slot
		/// that SetAuthorization fills.
		/// </summary>
		public void FinishRequest()
		{
			this.authSession.f(true);
			base.dWz(this.authSession.I());
		}
		/// <summary>
		/// The offset must be 512-aligned and PageCount must be at least 1. The inclusive end byte
		/// is offset + count × 512 − 1, so offset 1024 with 2 pages sends x-ms-range
		/// bytes=1024-2047.
		/// </summary>
		public void ClearPages(string ac, long ae, long ag)
		{
			this.CheckContainer();
			this.t(ac, "PageBlob must be specified when calling this method.", true);
			bool aj = ae >= 0 && (ae % 512L == 0L);
			if (!aj) {
				throw new Archiving.EdiException(202, "ByteOffset must be greater than or equal to 0, and a multiple of 512.");
			}
			aj = ag >= 1L;
			if (!aj) {
				throw new Archiving.EdiException(202, "PageCount must be greater than or equal to 1.");
			}
			Archiving.TextBuffer am = new Archiving.TextBuffer();
			long an = ae + ag * 512L - 1L;
			this.BuildUrl(this.container.y(), ac, am);
			this.yn("comp", "page");
			this.yr("x-ms-page-write", "clear");
			((Archiving.BlobClientCore) this).T.t("bytes=%lld-%lld", new object[]
			{
				ae,
				an
			});
			this.yr("x-ms-range", ((Archiving.BlobClientCore) this).T.y());
			this.yx("x-ms-lease-id", this.leaseId.y());
			this.yx("If-Match", this.ifMatch.y());
			this.b(am.y(), 5, "");
		}
		/// <summary>
		/// Has two source modes. With CopySourceURL empty, the source is SrcBlob in Container.
		/// Otherwise CopySourceURL is sent as it stands, SrcBlob is not checked, and Container or
		/// DestContainer must still name the destination container. The copy id is returned only
		/// while CopyStatus reads pending, so a copy that completes at once returns "".
		/// </summary>
		public string StartCopyFromUrl(string ac, string ae, string ag)
		{
			string aj = "";
			bool am = !(this.copySourceUrl.j() == 0);
			if (!am) {
				this.CheckContainer();
				this.t(ac, "SrcBlob must be specified when calling this method.", true);
			}
			else {
				am = !(this.container.j() == 0) || !(base.b(ag) == 0);
				if (!am) {
					throw new Archiving.EdiException(202, "The destination container must be specified using the Container property or DestContainer when CopySourceURL is set.");
				}
			}
			this.t(ae, "DestBlob must be specified when calling this method.", true);
			Archiving.TextBuffer an = new Archiving.TextBuffer();
			am = this.copySourceUrl.j() > 0;
			if (!am) {
				// The source URL is always built with https. useHttps is forced on for this one
				// call and restored in finally, so an exception from BuildUrl cannot leave it
				// changed.
				bool ao = this.useHttps;
				this.useHttps = true;
				try {
					this.BuildUrl(this.container.y(), ac, an);
				}
				finally {
					this.useHttps = ao;
				}
				// A set Snapshot is added to the source URL with '?' or '&', depending on whether
				// BuildUrl already produced a query (for example from SharedAccessSignature).
				am = this.snapshot.j() <= 0;
				if (!am) {
					an.dRu((an.dTT('?') == -1) ? "?snapshot=" : "&snapshot=");
					an.dTp(this.snapshot.y());
				}
				this.yr("x-ms-copy-source", an.y());
			}
			else {
				this.yr("x-ms-copy-source", this.copySourceUrl.y());
			}
			((Archiving.BlobClientCore) this).T.dRo(base.b(ag) > 0 ? ag : this.container.y());
			((Archiving.BlobClientCore) this).T.q();
			// T holds DestContainer when that is given and Container otherwise. The destination
			// URL is then built into an, over the source URL already placed in x-ms-copy-source.
			this.BuildUrl(((Archiving.BlobClientCore) this).T.y(), ae, an);
			this.yx("x-ms-lease-id", this.leaseId.y());
			am = !(this.sendMetadataOnCopy);
			if (!am) {
				this.AddMetadataHeaders(this.metadata);
			}
			// When ekx is false, If-None-Match: * is sent, so under HTTP rules the copy is refused
			// if the destination already exists. When ekx is true, IfMatch is sent instead.
			am = this.ekx;
			if (!am) {
				this.yr("If-None-Match", "*");
			}
			else {
				this.yx("If-Match", this.ifMatch.y());
			}
			this.b(an.y(), 5, "");
			this.ReadCopyHeaders();
			aj = this.copyStatus.dTW("pending") ? this.copyId.y() : "";
			return aj;
		}
		/// <summary>
		/// BlobType 0 is a block blob, 1 a page blob and 2 an append blob, as FormatBlobType maps
		/// them. A page blob needs a PageBlobSize that is a non-negative multiple of 512: 1536
		/// passes and 1000 throws. The other types ignore PageBlobSize.
		/// </summary>
		public void CreateBlob(string ac, int ae, long ag)
		{
			this.CheckContainer();
			this.t(ac, "Blob must be specified when calling this method.", true);
			bool aj = ae >= 0 && ae <= 2;
			if (!aj) {
				throw new Archiving.EdiException(202, "BlobType must be 0, 1, or 2.");
			}
			aj = ae != 1 || ag >= 0L && ag % 512L == 0L;
			if (!aj) {
				throw new Archiving.EdiException(202, "When creating a page blob, PageBlobSize must be greater than or equal to 0, and a multiple of 512.");
			}
			long am = 0L;
			aj = ae != 0;
			if (!aj) {
				base.zY();
				am = this.jk(this.requestBody);
				// With SimpleUploadLimit at -1, the whole body goes in a single request, so a body
				// over 5368709120 bytes is refused here instead.
				aj = this.simpleUploadLimit != -1L || !(am > 5368709120L);
				if (!aj) {
					Archiving.TextBuffer an = new Archiving.TextBuffer();
					an.dRo("When performing a direct upload,  upload data size cannot be greater than ");
					an.dRY(5L);
					an.dRu(" GB.");
					throw new Archiving.EdiException(202, an.y());
				}
				// elc counts the bytes already staged by UploadChunk. Any nonzero count sends the
				// call straight to UploadInBlocks, which resets elc to 0 after a successful
				// commit.
				aj = this.elc <= 0L;
				if (!aj) {
					this.UploadInBlocks(ac, am);
					return;
				}
			}
			Archiving.TextBuffer ao = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), ac, ao);
			this.FormatBlobType(ae, ((Archiving.BlobClientCore) this).T);
			this.yr("x-ms-blob-type", ((Archiving.BlobClientCore) this).T.y());
			this.yx("x-ms-lease-id", this.leaseId.y());
			aj = ae != 1;
			if (!aj) {
				this.yA("x-ms-blob-content-length", ag);
			}
			aj = !(this.sendMetadata);
			if (!aj) {
				this.AddMetadataHeaders(this.metadata);
			}
			aj = this.ekx;
			if (!aj) {
				this.yr("If-None-Match", "*");
			}
			else {
				this.yx("If-Match", this.ifMatch.y());
			}
			// A block-blob body up to SimpleUploadLimit goes out in one UploadBody call. A larger
			// body first sends the create request with an empty body and is then staged and
			// committed in blocks; with the default limit, a 300 MiB body takes this second path.
			aj = ae != 0;
			if (!aj) {
				aj = am <= this.simpleUploadLimit || this.simpleUploadLimit == -1L;
				if (!aj) {
					this.b(ao.y(), 5, "");
					this.UploadInBlocks(ac, am);
				}
				else {
					this.UploadBody(ao.y(), true);
				}
			}
			else {
				// Page and append blobs are created empty; their content is written afterwards
				// with UpdatePageRange or AppendBlock.
				this.b(ao.y(), 5, "");
			}
		}
		/// <summary>
		/// Passes an empty blob name so that BuildUrl stops after the container segment, and
		/// restype=container marks the target. Metadata is sent only when SendMetadata is on.
		/// </summary>
		public void CreateContainer()
		{
			this.CheckContainer();
			Archiving.TextBuffer ac = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), "", ac);
			this.yn("restype", "container");
			bool ae = !(this.sendMetadata);
			if (!ae) {
				this.AddMetadataHeaders(this.metadata);
			}
			this.b(ac.y(), 5, "");
		}
		/// <summary>
		/// Returns the x-ms-snapshot value of the reply. Setting that value as Snapshot addresses
		/// the new snapshot in later calls such as DownloadBlob or DeleteBlob.
		/// </summary>
		public string CreateSnapshot(string ac)
		{
			this.CheckContainer();
			this.t(ac, "Blob must be specified when calling this method.", true);
			Archiving.TextBuffer ae = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), ac, ae);
			this.yn("comp", "snapshot");
			this.yx("x-ms-lease-id", this.leaseId.y());
			this.yx("If-Match", this.ifMatch.y());
			bool ag = !(this.sendMetadataOnSnapshot);
			if (!ag) {
				this.AddMetadataHeaders(this.metadata);
			}
			this.b(ae.y(), 5, "");
			string aj = this.jn("x-ms-snapshot");
			return aj;
		}
		/// <summary>
		/// DeleteAction is checked and used only while Snapshot is empty: 1 sends
		/// x-ms-delete-snapshots only, 2 sends include and 0 sends neither. When Snapshot is set,
		/// that snapshot is the target and any DeleteAction value is accepted.
		/// </summary>
		public void DeleteBlob(string ac, int ae)
		{
			this.CheckContainer();
			this.t(ac, "Blob must be specified when calling this method.", true);
			bool ag = this.snapshot.j() != 0 || (ae >= 0 && ae <= 2);
			if (!ag) {
				throw new Archiving.EdiException(202, "DeleteAction must be 0, 1, or 2.");
			}
			Archiving.TextBuffer aj = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), ac, aj);
			this.yx("x-ms-lease-id", this.leaseId.y());
			this.yx("If-Match", this.ifMatch.y());
			ag = this.snapshot.j() <= 0;
			if (!ag) {
				this.yn("snapshot", this.snapshot.y());
			}
			else {
				ag = ae < 1;
				if (!ag) {
					this.yr("x-ms-delete-snapshots", ae == 1 ? "only" : "include");
				}
			}
			this.b(aj.y(), 6, "");
		}
		public void DeleteContainer()
		{
			this.CheckContainer();
			Archiving.TextBuffer ac = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), "", ac);
			this.yn("restype", "container");
			this.yx("x-ms-lease-id", this.leaseId.y());
			this.yx("If-Match", this.ifMatch.y());
			this.b(ac.y(), 6, "");
		}
		/// <summary>
		/// The range text comes from jm(ag), and Snapshot is added only by way of yC. base.zF runs
		/// in finally even when the request throws, and I(requestBody, true) runs only after a
		/// request that did not throw.
		/// </summary>
		public void DownloadBlob(string ac)
		{
			this.CheckContainer();
			this.t(ac, "Blob must be specified when calling this method.", true);
			Archiving.TextBuffer ae = new Archiving.TextBuffer();
			Archiving.TextBuffer ag = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), ac, ae);
			this.yC("snapshot", this.snapshot.y());
			this.yx("x-ms-lease-id", this.leaseId.y());
			this.yx("If-Match", this.ifMatch.y());
			this.jm(ag);
			this.yx("x-ms-range", ag.y());
			try {
				this.jF(true);
				this.jw(true);
				this.q(ae.y(), 1, "", false);
			}
			finally {
				base.zF();
			}
			this.I(this.requestBody, true);
		}
		/// <summary>
		/// Leaves exactly one entry in blobs and rebuilds metadata from the reply's x-ms-meta-
		/// entries. It then notifies the sink once for the blob and once per metadata pair. LeaseId
		/// is sent only for the base blob, not when Snapshot is set.
		/// </summary>
		public void GetBlobProperties(string ac)
		{
			this.CheckContainer();
			this.t(ac, "Blob must be specified when calling this method.", true);
			this.yx("If-Match", this.ifMatch.y());
			bool ae = !(this.snapshot.j() == 0);
			if (!ae) {
				this.yx("x-ms-lease-id", this.leaseId.y());
			}
			Archiving.SessionState ag = new Archiving.SessionState();
			this.FetchBlobProperties(ac, this.snapshot.y(), ag);
			this.ReadCopyHeaders();
			this.appendedBlockCount = this.M(this.jn("x-ms-blob-committed-block-count"));
			this.blobs.Clear();
			this.blobs.Add(ag);
			this.metadata.Clear();
			this.CollectMetadataHeaders(this.metadata);
			this.NotifyBlob(ag.GetTypeText(), ag.GetSummaryText(), ag.GetLevel(), ag.GetLabelText(), ag.GetLastTick(), ag.GetKeyText(), ag.GetValueText(), ag.GetCodeText(), ag.GetNameText(), ag.GetIsEnabled(), ag.GetIsLocked(), ag.GetRetryCount());
			for (int am = 0; am < this.metadata.Count; am++)
			{
				Archiving.TextPair aj = (Archiving.TextPair) this.metadata[am];
				this.NotifyMetadata(this.container.y(), ag.GetTypeText(), ag.GetLabelText(), aj.GetLeftText(), aj.GetRightText());
			}
		}
		/// <summary>
		/// Returns ParsePublicAccess of x-ms-blob-public-access: 2 for container, 1 for blob and 0
		/// for any other text. signedIdentifiers is cleared first and then refilled from the XML
		/// body.
		/// </summary>
		public int GetContainerAcl()
		{
			this.CheckContainer();
			Archiving.TextBuffer ac = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), "", ac);
			this.yn("restype", "container");
			this.yn("comp", "acl");
			this.yx("x-ms-lease-id", this.leaseId.y());
			this.b(ac.y(), 1, "");
			this.signedIdentifiers.Clear();
			this.ParseSignedIdentifiers();
			int ae = this.ParsePublicAccess(this.jn("x-ms-blob-public-access"));
			return ae;
		}
		/// <summary>
		/// Replaces containers with a single RequestOptions entry and metadata with the container's
		/// x-ms-meta- pairs, then notifies the sink in the same shape as ListContainers does.
		/// </summary>
		public void GetContainerProperties()
		{
			this.CheckContainer();
			Archiving.TextBuffer ac = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), "", ac);
			this.yn("restype", "container");
			this.yx("x-ms-lease-id", this.leaseId.y());
			this.b(ac.y(), 3, "");
			Archiving.RequestOptions ae = new Archiving.RequestOptions();
			this.ReadContainerHeaders(this.container.y(), ae);
			this.containers.Clear();
			this.metadata.Clear();
			this.containers.Add(ae);
			this.CollectMetadataHeaders(this.metadata);
			this.NotifyContainer(ae.GetTokenText(), ae.GetRouteText(), ae.GetHostText(), ae.GetIsCompressed(), ae.GetMaxRetries());
			for (int aj = 0; aj < this.metadata.Count; aj++)
			{
				Archiving.TextPair ag = (Archiving.TextPair) this.metadata[aj];
				this.NotifyMetadata(ae.GetTokenText(), "", "", ag.GetLeftText(), ag.GetRightText());
			}
		}
		/// <summary>
		/// Produces a SAS URI without sending a request. Account and AccessKey are required, and so
		/// are Permissions and ExpiryTime unless a non-empty si query parameter is present. sr
		/// becomes c for a container, b for a blob and bs for a blob with Snapshot set. signer.H
		/// signs over the resource "&lt;container&gt;[/&lt;blob&gt;]", the result is added as sig,
		/// and the full URI is returned from T.
		/// </summary>
		public string GenerateSasToken(string ac, string ae, string ag, string aj)
		{
			this.CheckContainer();
			this.yT(this.account.y(), "The Account property must be set before calling this method.");
			this.yT(this.accessKey.y(), "The AccessKey property must be set before calling this method.");
			int am = base.yp(this.queryParams, "si");
			bool an = am >= 0 && base.b(((Archiving.QueryParameter) this.queryParams[am]).b()) != 0;
			if (!an) {
				this.yT(ae, "Permissions must be specified when calling this method unless a non-empty \"si\" query parameter is present.");
				this.yT(aj, "ExpiryTime must be specified when calling this method unless a non-empty \"si\" query parameter is present.");
			}
			((Archiving.BlobClientCore) this).T.D();
			string ao;
			try {
				Archiving.TextBuffer ap = new Archiving.TextBuffer();
				this.yn("sv", this.apiVersion.y());
				this.yC("sp", ae);
				this.yC("st", ag);
				this.yC("se", aj);
				an = base.b(ac) <= 0;
				if (!an) {
					an = this.snapshot.j() <= 0;
					if (!an) {
						this.yn("snapshot", this.snapshot.y());
						this.yn("sr", "bs");
					}
					else {
						this.yn("sr", "b");
					}
				}
				else {
					this.yn("sr", "c");
				}
				ap.dRo(this.container.y());
				an = base.b(ac) <= 0;
				if (!an) {
					ap.dRz('/');
					ap.dRu(ac);
				}
				// User query parameters are queued before signing so that the signature covers
				// them. Passing true makes AddQueryParams skip names for which yG(elj, name)
				// holds.
				this.AddQueryParams(true);
				this.signer.e(this.account.y(), this.accessKey.y());
				this.signer.H("blob", ap.y(), this.elj, ((Archiving.BlobClientCore) this).T);
				this.yn("sig", ((Archiving.BlobClientCore) this).T.y());
				this.BuildUrl(this.container.y(), ac, ap);
				this.BuildRequestUri(ap.y(), ((Archiving.BlobClientCore) this).T);
			}
			finally {
				this.ResetRequestState();
			}
			ao = ((Archiving.BlobClientCore) this).T.y();
			return ao;
		}
		public void ReservedForFutureUse(string ac, string ae)
		{
			throw new Archiving.EdiException(601, "This method is not implemented; it is reserved for future use.");
		}
		/// <summary>
		/// LeaseAction 0 is acquire, 1 renew, 2 change, 3 release and 4 break. Actions 1 to 3 need
		/// LeaseId, and 2 needs NewLeaseId. Acquire takes a Duration of -1 or 15 to 60, and break
		/// takes -1 or 0 to 60, so acquire with 10 throws while break with 0 passes. An empty blob
		/// name makes the container the lease target.
		/// </summary>
		public void ManageLease(string ac, int ae, string ag, int aj)
		{
			bool am = ae >= 0 && ae <= 4;
			if (!am) {
				throw new Archiving.EdiException(202, "LeaseAction must be 0, 1, 2, 3, or 4.");
			}
			am = ae < 1 || ae > 3 || this.leaseId.j() != 0;
			if (!am) {
				throw new Archiving.EdiException(202, "The LeaseId property must be set before calling this method with a LeaseAction of 1, 2, or 3.");
			}
			am = ! (ae == 2 && base.b(ag) == 0);
			if (!am) {
				throw new Archiving.EdiException(202, "When LeaseAction is 2, NewLeaseId must be specified.");
			}
			am = ! (ae == 0 && !(aj == -1) && (aj < 15 || aj > 60));
			if (!am) {
				throw new Archiving.EdiException(202, "When LeaseAction is 0, Duration must be -1 (infinite), or a number of seconds in the range 15 to 60.");
			}
			am = ! (ae == 4 && !(aj == -1) && (aj < 0 || aj > 60));
			if (!am) {
				throw new Archiving.EdiException(202, "When LeaseAction is 4, Duration must be -1 (unspecified), or a number of seconds in the range 0 to 60.");
			}
			Archiving.TextBuffer an = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), ac, an);
			this.yn("comp", "lease");
			this.FormatLeaseAction(ae, ((Archiving.BlobClientCore) this).T);
			this.yr("x-ms-lease-action", ((Archiving.BlobClientCore) this).T.y());
			am = ! (base.b(ac) == 0);
			if (!am) {
				this.yn("restype", "container");
			}
			else {
				this.yx("If-Match", this.ifMatch.y());
			}
			am = ! (ae >= 1 && ae <= 3);
			if (!am) {
				this.yr("x-ms-lease-id", this.leaseId.y());
			}
			// Acquire and change send NewLeaseId as x-ms-proposed-lease-id. For acquire it is
			// optional, because only action 2 checks it above.
			am = ! (ae == 0 || ae == 2);
			if (!am) {
				this.yx("x-ms-proposed-lease-id", ag);
			}
			am = ae != 0;
			if (!am) {
				this.yy("x-ms-lease-duration", aj);
			}
			am = ! (ae == 4 && !(aj == -1));
			if (!am) {
				this.yy("x-ms-lease-break-period", aj);
			}
			this.b(an.y(), 5, "");
			// After the request, LeaseId follows the lease: acquire and renew take x-ms-lease-id
			// from the reply, change stores NewLeaseId, release clears it and break leaves it
			// unchanged. LeaseBreakPeriod is set from x-ms-lease-time only for a break and is -1
			// otherwise.
			am = ae > 1;
			if (!am) {
				this.leaseId.dRo(this.jn("x-ms-lease-id"));
			}
			else {
				am = ae != 2;
				if (!am) {
					this.leaseId.dRo(ag);
				}
				else {
					am = ae != 3;
					if (!am) {
						this.leaseId.D();
					}
				}
			}
			this.leaseBreakPeriod = ae == 4 ? base.w(this.jn("x-ms-lease-time")) : -1;
		}
		/// <summary>
		/// Lists one page of a container. Marker, Prefix and Delimiter are passed through, and
		/// afterwards Marker is replaced from /EnumerationResults/NextMarker or cleared when M
		/// finds none. Calling this again until Marker is empty walks every page.
		/// </summary>
		public void ListBlobs()
		{
			this.CheckContainer();
			Archiving.TextBuffer ac = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), "", ac);
			this.yn("restype", "container");
			this.yn("comp", "list");
			this.yC("marker", this.marker.y());
			this.yC("prefix", this.prefix.y());
			this.yC("delimiter", this.delimiter.y());
			this.L(this.maxResults > 0, "maxresults", this.maxResults);
			// The include value joins the four flags in this fixed order with commas; for example,
			// IncludeSoftDeleted plus IncludeSnapshots gives include=deleted,snapshots.
			Archiving.StringList ae = new Archiving.StringList();
			bool ag = !(this.includeSoftDeleted);
			if (!ag) {
				ae.dCR("deleted");
			}
			ag = !(this.listWithMetadata);
			if (!ag) {
				ae.dCR("metadata");
			}
			ag = !(this.includeSnapshots);
			if (!ag) {
				ae.dCR("snapshots");
			}
			ag = !(this.includeUncommittedBlobs);
			if (!ag) {
				ae.dCR("uncommittedblobs");
			}
			base.w(ae, ",", ((Archiving.BlobClientCore) this).T);
			this.yC("include", ((Archiving.BlobClientCore) this).T.y());
			this.b(ac.y(), 1, "");
			// Earlier entries in blobs are kept, so the list accumulates across pages, only when
			// base.p is true and a marker was sent; otherwise the previous listing is cleared.
			// prefixes follows StorePrefixList in the same way.
			ag = base.p && this.marker.j() != 0;
			if (!ag) {
				this.blobs.Clear();
			}
			ag = this.storePrefixList && this.marker.j() != 0;
			if (!ag) {
				this.prefixes.y();
			}
			this.ParseBlobList();
			ag = this.M("/EnumerationResults/NextMarker", this.marker);
			if (!ag) {
				this.marker.D();
			}
		}
		/// <summary>
		/// Despite its name, this method reads the block list: it requests comp=blocklist with a
		/// blocklisttype of committed, uncommitted or all. blocks is then rebuilt from the reply
		/// with committed entries as type 0 and uncommitted ones as type 1. When Snapshot is set,
		/// the snapshot is sent in place of the type, and the type is not validated.
		/// </summary>
		public void PutBlockList(string ac, int ae)
		{
			this.CheckContainer();
			this.t(ac, "BlockBlob must be specified when calling this method.", true);
			bool ag = this.snapshot.j() != 0 || (ae >= 0 && ae <= 2);
			if (!ag) {
				throw new Archiving.EdiException(202, "BlockListType must be 0, 1, or 2.");
			}
			Archiving.TextBuffer aj = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), ac, aj);
			this.yn("comp", "blocklist");
			this.yx("x-ms-lease-id", this.leaseId.y());
			ag = this.snapshot.j() <= 0;
			if (!ag) {
				this.yn("snapshot", this.snapshot.y());
			}
			else {
				this.FormatBlockListType(ae, true, ((Archiving.BlobClientCore) this).T);
				this.yn("blocklisttype", ((Archiving.BlobClientCore) this).T.y());
			}
			this.b(aj.y(), 1, "");
			this.ParseBlockList();
		}
		/// <summary>
		/// An account-level listing, so BuildUrl gets no container. Paging through ContainerMarker
		/// works the same way as Marker in ListBlobs, and ListWithMetadata decides whether
		/// include=metadata is added.
		/// </summary>
		public void ListContainers()
		{
			Archiving.TextBuffer ac = new Archiving.TextBuffer();
			this.BuildUrl("", "", ac);
			this.yn("comp", "list");
			this.yC("marker", this.containerMarker.y());
			this.yC("prefix", this.prefix.y());
			this.L(this.maxResults > 0, "maxresults", this.maxResults);
			this.K(this.listWithMetadata, "include", "metadata");
			this.b(ac.y(), 1, "");
			bool ae = base.p && this.containerMarker.j() != 0;
			if (!ae) {
				this.containers.Clear();
			}
			this.ParseContainerList();
			ae = this.M("/EnumerationResults/NextMarker", this.containerMarker);
			if (!ae) {
				this.containerMarker.D();
			}
		}
		/// <summary>
		/// A non-empty Range gets the "bytes=" prefix, so a Range of 0-1023 is sent as
		/// bytes=0-1023. Snapshot and PreviousSnapshot are passed through, and ParsePageRanges
		/// rebuilds pageRanges from the reply.
		/// </summary>
		public void ListPageRanges(string ac)
		{
			this.CheckContainer();
			this.t(ac, "PageBlob must be specified when calling this method.", true);
			Archiving.TextBuffer ae = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), ac, ae);
			this.yn("comp", "pagelist");
			this.yC("snapshot", this.snapshot.y());
			this.yC("prevsnapshot", this.previousSnapshot.y());
			this.yx("x-ms-lease-id", this.leaseId.y());
			this.yx("If-Match", this.ifMatch.y());
			bool ag = !(this.ela.j() > 0);
			if (!ag) {
				((Archiving.BlobClientCore) this).T.dRo("bytes=");
				((Archiving.BlobClientCore) this).T.dRu(this.ela.y());
				this.yx("x-ms-range", ((Archiving.BlobClientCore) this).T.y());
			}
			this.b(ae.y(), 1, "");
			this.ParsePageRanges();
		}
		/// <summary>
		/// Stages the request body as one block and returns the id as it was sent. PutBlock leaves
		/// that id in T, put through Jm when EncodeBlockIds is on.
		/// </summary>
		public string StageBlock(string ac, string ae)
		{
			this.CheckContainer();
			this.t(ac, "BlockBlob must be specified when calling this method.", true);
			this.yT(ae, "BlockId must be specified when calling this method.");
			this.PutBlock(ac, ae, ((Archiving.BlobClientCore) this).T, null);
			string ag = ((Archiving.BlobClientCore) this).T.y();
			return ag;
		}
		/// <summary>
		/// Commits blocks as the blob's content. First it reads the blob's current properties and
		/// metadata, ignoring any failure such as a blob that does not exist yet. A non-empty block
		/// list string replaces blocks; otherwise the entries already collected by
		/// AddBlockListEntry, by PutBlock with AutoAddBlocks, or by PutBlockList are sent.
		/// </summary>
		public void CommitBlockList(string ac, string ae)
		{
			this.CheckContainer();
			this.t(ac, "BlockBlob must be specified when calling this method.", true);
			try {
				// elk marks a block upload in progress. When this call is the one that sets it,
				// base.zz runs here, and SendRequest skips its own zz call while elk stays true.
				// The finally block clears elk again.
				bool ag = this.elk;
				if (!ag) {
					this.elk = true;
					base.zz();
				}
				Archiving.TextBuffer aj = new Archiving.TextBuffer();
				Archiving.SessionState am = new Archiving.SessionState();
				Archiving.ObjectList an = new Archiving.ObjectList();
				this.yx("If-Match", this.ifMatch.y());
				// The RawHeaders text is copied into aj and reset for the property lookup, so the
				// lookup runs without the user's header lines. It is copied back before the commit
				// request is built.
				aj.dTN(this.rawHeaders);
				this.rawHeaders.D();
				try {
					this.FetchBlobProperties(ac, "", am);
					this.CollectMetadataHeaders(an);
				}
				catch (System.Exception) {
				}
				this.rawHeaders.dTN(aj);
				// The lookup sets a blob name only when it succeeds. The 604 error is therefore
				// raised only for an existing blob whose level is not 0 (block), and a failed
				// lookup passes.
				ag = base.b(am.GetTypeText()) <= 0 || am.GetLevel() == 0;
				if (!ag) {
					throw new Archiving.EdiException(604, "The specified blob is not a block blob.");
				}
				this.ParseBlockListString(ae);
				Archiving.TextBuffer ao = new Archiving.TextBuffer();
				this.BuildUrl(this.container.y(), ac, ao);
				this.yn("comp", "blocklist");
				// When the lookup produced an ETag it becomes If-Match, so under HTTP rules a
				// change made since then makes the commit fail; otherwise the IfMatch property is
				// used.
				this.yx("If-Match", base.b(am.GetNameText()) > 0 ? am.GetNameText() : this.ifMatch.y());
				// With SendMetadataOnPutBlockList the client's metadata list is sent; otherwise
				// the metadata just read from the blob is sent back with the commit.
				this.AddMetadataHeaders(this.sendMetadataOnPutBlockList ? this.metadata : an);
				ag = !(am.GetIsLocked());
				if (!ag) {
					this.yx("x-ms-lease-id", this.leaseId.y());
				}
				// Unless RawHeaders already contains x-ms-blob-, the content headers read from the
				// existing blob are repeated on the commit request.
				ag = this.rawHeaders.dTQ("x-ms-blob-");
				if (!ag) {
					this.yx("x-ms-blob-cache-control", am.GetHeaderText());
					this.yx("x-ms-blob-content-disposition", am.GetNotesText());
					this.yx("x-ms-blob-content-encoding", am.GetUrlText());
					this.yx("x-ms-blob-content-language", am.GetPathText());
					this.yx("x-ms-blob-content-md5", am.GetTagText());
					this.yx("x-ms-blob-content-type", am.GetKeyText());
				}
				base.zl();
				this.elv.U("BlockList", "");
				Archiving.TextBuffer ap = new Archiving.TextBuffer();
				// Each block becomes an element named Committed, Uncommitted or Latest according
				// to its stored type. With EncodeBlockIds on, the id goes through AppendTo into T;
				// with it off, the stored text is written as it stands.
				for (int at = 0; at < this.blocks.Count; at++)
				{
					Archiving.TextCursor au = (Archiving.TextCursor) this.blocks[at];
					this.FormatBlockListType(au.GetLength(), false, ap);
					ag = !(this.encodeBlockIds);
					if (!ag) {
						au.AppendTo(((Archiving.BlobClientCore) this).T);
						this.A(ap.y(), ((Archiving.BlobClientCore) this).T.y());
					}
					else {
						this.A(ap.y(), au.GetText());
					}
				}
				this.elv.Be();
				this.elv.Bj();
				this.b(ao.y(), 5, this.elv.V());
			}
			finally {
				this.elk = false;
				this.ResetRequestState();
			}
		}
		/// <summary>
		/// Writes the request body at WriteOffset. The inclusive range end is offset + size − 1, so
		/// 4096 bytes at offset 512 send bytes=512-4607. Only the offset is checked for 512
		/// alignment here.
		/// </summary>
		public void UpdatePageRange(string ac, long ae)
		{
			this.CheckContainer();
			this.t(ac, "PageBlob must be specified when calling this method.", true);
			bool ag = ae >= 0L && (ae % 512L == 0L);
			if (!ag) {
				throw new Archiving.EdiException(202, "WriteOffset must be greater than or equal to 0, and a multiple of 512.");
			}
			base.zY();
			long aj = this.jk(this.requestBody);
			Archiving.TextBuffer am = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), ac, am);
			this.yn("comp", "page");
			this.yr("x-ms-page-write", "update");
			((Archiving.BlobClientCore) this).T.t("bytes=%lld-%lld", new object[]
			{
				ae,
				ae + aj - 1L
			});
			this.yr("x-ms-range", ((Archiving.BlobClientCore) this).T.y());
			this.yx("x-ms-lease-id", this.leaseId.y());
			this.yx("If-Match", this.ifMatch.y());
			this.UploadBody(am.y(), false);
		}
		/// <summary>
		/// Sends a free-form request to the account, container or blob URL, with ag as the body
		/// text. A non-empty blob name requires Container, and Snapshot is added only for blob
		/// URLs. Only the codes 1, 2, 3, 5 and 6 from r(ac, 1) are accepted.
		/// </summary>
		public void ExecuteRequest(string ac, string ae, string ag)
		{
			bool aj = !(this.container.j() == 0) || !(base.b(ae) > 0);
			if (!aj) {
				throw new Archiving.EdiException(202, "The Container property must be set if Blob is non-empty.");
			}
			int am = this.r(ac, 1);
			aj = am == 1 || am == 2 || am == 3 || am == 5 || am == 6;
			if (!aj) {
				throw new Archiving.EdiException(202, "HttpMethod must be GET, HEAD, POST, PUT, or DELETE.");
			}
			Archiving.TextBuffer an = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), ae, an);
			aj = base.b(ae) <= 0;
			if (!aj) {
				this.yC("snapshot", this.snapshot.y());
			}
			this.yx("x-ms-lease-id", this.leaseId.y());
			this.yx("If-Match", this.ifMatch.y());
			base.n(false, -1L, false);
			this.q(an.y(), am, ag, false);
			this.I(this.requestBody, false);
			aj = !(base.zT());
			if (!aj) {
				Archiving.TextBuffer ao = new Archiving.TextBuffer();
				base.jH(ao);
				this.dig(ao);
			}
		}
		/// <summary>
		/// PublicAccess 0 sends no x-ms-blob-public-access value, 1 sends blob and 2 sends
		/// container. Each signedIdentifiers entry adds a SignedIdentifier with Id and an
		/// AccessPolicy of Start, Expiry and Permission, closed by the two Be calls. An empty list
		/// still sends the SignedIdentifiers root.
		/// </summary>
		public void SetContainerAcl(int ac)
		{
			this.CheckContainer();
			bool ae = ac >= 0 && ac <= 2;
			if (!ae) {
				throw new Archiving.EdiException(202, "PublicAccess must be 0, 1, or 2.");
			}
			Archiving.TextBuffer ag = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), "", ag);
			this.yn("restype", "container");
			this.yn("comp", "acl");
			this.yx("x-ms-lease-id", this.leaseId.y());
			ae = ac <= 0;
			if (!ae) {
				this.yr("x-ms-blob-public-access", ac == 1 ? "blob" : "container");
			}
			base.zl();
			this.elv.U("SignedIdentifiers", "");
			for (int aj = 0; aj < this.signedIdentifiers.Count; aj++)
			{
				Archiving.ClientItem am = (Archiving.ClientItem) this.signedIdentifiers[aj];
				this.elv.U("SignedIdentifier", "");
				this.A("Id", am.q());
				this.elv.U("AccessPolicy", "");
				this.A("Start", am.A());
				this.A("Expiry", am.b());
				this.A("Permission", am.M());
				this.elv.Be();
				this.elv.Be();
			}
			this.elv.Be();
			this.elv.Bj();
			this.b(ag.y(), 5, this.elv.V());
		}
		public void UndeleteBlob(string ac)
		{
			this.CheckContainer();
			this.t(ac, "Blob must be specified when calling this method.", true);
			Archiving.TextBuffer ae = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), ac, ae);
			this.yn("comp", "undelete");
			this.b(ae.y(), 5, "");
		}
		/// <summary>
		/// Sends the six content headers from the cached blobs entry for this name, so the entry
		/// must first come from GetBlobProperties or ListBlobs. Entries carrying a snapshot label
		/// are not matched, and edits made through BlobCacheControl or BlobContentLanguage are what
		/// get sent.
		/// </summary>
		public void SetBlobProperties(string ac)
		{
			this.CheckContainer();
			this.t(ac, "Blob must be specified when calling this method.", true);
			Archiving.SessionState ae = this.FindBlob(ac);
			bool ag = ae != null;
			if (!ag) {
				Archiving.TextBuffer aj = new Archiving.TextBuffer();
				aj.dRo("Could not find an item in the Blob");
				aj.dRu("s collection property");
				aj.dRu(" with the specified blob name.");
				throw new Archiving.EdiException(604, aj.y());
			}
			Archiving.TextBuffer am = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), ac, am);
			this.yn("comp", "properties");
			this.yx("x-ms-lease-id", this.leaseId.y());
			this.yx("If-Match", this.ifMatch.y());
			this.yx("x-ms-blob-cache-control", ae.GetHeaderText());
			this.yx("x-ms-blob-content-disposition", ae.GetNotesText());
			this.yx("x-ms-blob-content-encoding", ae.GetUrlText());
			this.yx("x-ms-blob-content-language", ae.GetPathText());
			this.yx("x-ms-blob-content-md5", ae.GetTagText());
			this.yx("x-ms-blob-content-type", ae.GetKeyText());
			this.b(am.y(), 5, "");
		}
		/// <summary>
		/// Targets the blob, or the container when the name is empty, in which case
		/// restype=container is added. The whole metadata list is sent whatever SendMetadata says.
		/// </summary>
		public void SetMetadata(string ac)
		{
			this.CheckContainer();
			Archiving.TextBuffer ae = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), ac, ae);
			this.K(base.b(ac) == 0, "restype", "container");
			this.yn("comp", "metadata");
			this.yx("x-ms-lease-id", this.leaseId.y());
			this.AddMetadataHeaders(this.metadata);
			this.b(ae.y(), 5, "");
		}
		/// <summary>
		/// A NewSize of -1 leaves the size unchanged; any other value must be 512-aligned.
		/// SequenceNumAction 0 sends nothing, 1 increment, 2 update and 3 max. Only actions 2 and 3
		/// need NewSequenceNum &gt;= 0 and send it, so action 1 with -5 passes and the number is
		/// ignored.
		/// </summary>
		public void ResizePageBlob(string ac, long ae, int ag, long aj)
		{
			this.CheckContainer();
			this.t(ac, "PageBlob must be specified when calling this method.", true);
			bool am = ae == -1L || ae >= 0L && ae % 512L == 0L;
			if (!am) {
				throw new Archiving.EdiException(202, "NewSize must be -1, or a value that is greater than or equal to 0 and a multiple of 512.");
			}
			am = ag >= 0 && ag <= 3;
			if (!am) {
				throw new Archiving.EdiException(202, "SequenceNumAction must be 0, 1, 2, or 3.");
			}
			am = ag < 2 || aj >= 0L;
			if (!am) {
				throw new Archiving.EdiException(202, "When SequenceNumAction is 2 or 3, NewSequenceNum must be a value in the range 0 to 2^63 - 1.");
			}
			Archiving.TextBuffer an = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), ac, an);
			this.yn("comp", "properties");
			this.yx("x-ms-lease-id", this.leaseId.y());
			this.yx("If-Match", this.ifMatch.y());
			am = ae == -1L;
			if (!am) {
				this.yA("x-ms-blob-content-length", ae);
			}
			am = ag == 0;
			if (!am) {
				this.FormatSequenceAction(ag, ((Archiving.BlobClientCore) this).T);
				this.yr("x-ms-sequence-number-action", ((Archiving.BlobClientCore) this).T.y());
				am = ag < 2;
				if (!am) {
					this.yA("x-ms-blob-sequence-number", aj);
				}
			}
			this.b(an.y(), 5, "");
		}
		/// <summary>
		/// Turns each pair into a header. A name such as "owner" goes out as x-ms-meta-owner, while
		/// a name that already starts with the prefix is sent unchanged.
		/// </summary>
		private void AddMetadataHeaders(Archiving.ObjectList ac)
		{
			Archiving.TextPair ae;
			Archiving.TextBuffer ag = new Archiving.TextBuffer();
			for (int aj = 0; aj < ac.Count; aj++)
			{
				ae = (Archiving.TextPair) ac[aj];
				ag.dRo(ae.GetLeftText());
				bool am = ag.dTh("x-ms-meta-");
				if (!am) {
					ag.dRo("x-ms-meta-");
					ag.dRu(ae.GetLeftText());
				}
				this.yr(ag.y(), ae.GetRightText());
			}
		}
		private void BuildUrl(string ac, string ae, Archiving.TextBuffer ag)
		{
			bool aj = !(this.account.j() == 0);
			if (!aj) {
				throw new Archiving.EdiException(603, "Account must be set.");
			}
			ag.dRo(this.useHttps ? "https://" : "http://");
			ag.dRu(this.account.y());
			ag.dRu(".blob");
			ag.dRu(this.endpoint.y());
			ag.dRz('/');
			aj = base.b(ac) <= 0;
			if (!aj) {
				ag.dRu(ac);
				aj = base.b(ae) <= 0;
				if (!aj) {
					ag.dRz('/');
					Archiving.SharedKeySigner.K(ae, ag);
				}
			}
			this.AppendSharedAccessSignature(ag);
		}
		/// <summary>
		/// Each item starts with C:, U: or L: (type 0, 1 or 2) followed by the id. With the default
		/// comma, "C:aa,U:bb" yields (aa, 0) and (bb, 1). Empty input leaves blocks untouched.
		/// Otherwise blocks is cleared before the loop, so a bad item throws after the list is
		/// already partly rebuilt.
		/// </summary>
		private void ParseBlockListString(string ac)
		{
			bool ae = ! (base.b(ac) == 0);
			if (!ae) {
				return;
			}
			Archiving.StringList ag = new Archiving.StringList();
			this.C(ac, this.blockListSeparator.y(), ag, false, false, true);
			ae = ! (ag.r() == 0);
			if (!ae) {
				throw new Archiving.EdiException(202, "Malformed block list string.");
			}
			this.blocks.Clear();
			for (int aj = 0; aj < ag.r(); aj++)
			{
				string am = ag.dCh(aj);
				int an;
				ae = ! (this.O("C:", am, 2) == 0);
				if (!ae) {
					an = 0;
				}
				else {
					ae = ! (this.O("U:", am, 2) == 0);
					if (!ae) {
						an = 1;
					}
					else {
						ae = ! (this.O("L:", am, 2) == 0);
						if (!ae) {
							an = 2;
						}
						else {
							throw new Archiving.EdiException(202, "Malformed block list string; each item must begin with \"C:\", \"U:\", or \"L:\".");
						}
					}
				}
				// An item must be longer than its two-character marker, so "C:" on its own throws.
				ae = base.b(am) > 2;
				if (!ae) {
					throw new Archiving.EdiException(202, "Malformed block string; each item must include a block Id.");
				}
				this.AddBlockListEntry(Archiving.ByteConverter.ap(am, 2), an);
			}
		}
		/// <summary>
		/// Returns the first cached entry with no snapshot label whose name matches under base.Ba,
		/// or null. SetBlobProperties turns null into error 604.
		/// </summary>
		private Archiving.SessionState FindBlob(string ac)
		{
			for (int ae = 0; ae < this.blobs.Count; ae++)
			{
				Archiving.SessionState ag = (Archiving.SessionState) this.blobs[ae];
				bool aj = base.b(ag.GetLabelText()) != 0 || base.Ba(ac, ag.GetTypeText()) != 0;
				if (!aj) {
					return ag;
				}
			}
			return null;
		}
		/// <summary>
		/// Reformats only when both the DateFormat text and the value are non-empty. A
		/// DateFormatter is built from the value and the HTTP-date pattern, and n is applied to the
		/// DateFormat text. Otherwise the value is returned unchanged.
		/// </summary>
		private string FormatDate(string ac, string ae, Archiving.TextBuffer ag)
		{
			bool aj = ! (ag.j() != 0 && ac.Length != 0);
			if (!aj) {
				Archiving.DateFormatter am = new Archiving.DateFormatter(ac, ae);
				ac = am.n(ag.y());
			}
			return ac;
		}
		/// <summary>
		/// Shared by GetBlobProperties and CommitBlockList. It sends the properties request for the
		/// blob, with the snapshot value when one is given, and then fills ag through
		/// ReadBlobHeaders.
		/// </summary>
		protected internal void FetchBlobProperties(string ac, string ae, Archiving.SessionState ag)
		{
			Archiving.TextBuffer aj = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), ac, aj);
			this.yC("snapshot", ae);
			this.b(aj.y(), 3, "");
			this.ReadBlobHeaders(ac, ae, ag);
		}
		/// <summary>
		/// The inverse of FormatBlobType: AppendBlob gives 2, PageBlob gives 1 and any other text,
		/// including empty, gives 0.
		/// </summary>
		private int ParseBlobType(string ac)
		{
			bool ae = ! (base.Ba(ac, "AppendBlob") == 0);
			if (!ae) {
				return 2;
			}
			ae = ! (base.Ba(ac, "PageBlob") == 0);
			if (!ae) {
				return 1;
			}
			return 0;
		}
		private void FormatBlobType(int ac, Archiving.TextBuffer ae)
		{
			int ag = ac;
			switch (ag) {
			case 2:
				ae.dRo("AppendBlob");
				break;
			case 1:
				ae.dRo("PageBlob");
				break;
			default:
				ae.dRo("BlockBlob");
				break;
			}
		}
		/// <summary>
		/// With ae true it gives the query values committed, uncommitted and all, as PutBlockList
		/// uses them. With ae false it gives the element names Committed, Uncommitted and Latest
		/// for CommitBlockList. Type 2 is therefore all in one case and Latest in the other.
		/// </summary>
		private void FormatBlockListType(int ac, bool ae, Archiving.TextBuffer ag)
		{
			int aj = ac;
			switch (aj) {
			case 2:
				ag.dRo(ae ? "all" : "Latest");
				break;
			case 1:
				ag.dRo(ae ? "uncommitted" : "Uncommitted");
				break;
			default:
				ag.dRo(ae ? "committed" : "Committed");
				break;
			}
		}
		private void FormatLeaseAction(int ac, Archiving.TextBuffer ae)
		{
			int ag = ac;
			switch (ag) {
			case 4:
				ae.dRo("break");
				break;
			case 3:
				ae.dRo("release");
				break;
			case 2:
				ae.dRo("change");
				break;
			case 1:
				ae.dRo("renew");
				break;
			default:
				ae.dRo("acquire");
				break;
			}
		}
		/// <summary>
		/// broken gives 4, breaking 3, expired 2 and leased 1; any other text gives 0. The result
		/// is stored in SessionState.RetryCount or RequestOptions.MaxRetries.
		/// </summary>
		private int ParseLeaseState(string ac)
		{
			bool ae = ! (base.Ba(ac, "broken") == 0);
			if (!ae) {
				return 4;
			}
			ae = ! (base.Ba(ac, "breaking") == 0);
			if (!ae) {
				return 3;
			}
			ae = ! (base.Ba(ac, "expired") == 0);
			if (!ae) {
				return 2;
			}
			ae = ! (base.Ba(ac, "leased") == 0);
			if (!ae) {
				return 1;
			}
			return 0;
		}
		private int ParsePublicAccess(string ac)
		{
			bool ae = ! (base.Ba(ac, "container") == 0);
			if (!ae) {
				return 2;
			}
			ae = ! (base.Ba(ac, "blob") == 0);
			if (!ae) {
				return 1;
			}
			return 0;
		}
		/// <summary>
		/// Action 0 falls to the default, which calls D() on the buffer; ResizePageBlob calls this
		/// only for actions 1 to 3.
		/// </summary>
		private void FormatSequenceAction(int ac, Archiving.TextBuffer ae)
		{
			int ag = ac;
			switch (ag) {
			case 3:
				ae.dRo("max");
				break;
			case 2:
				ae.dRo("update");
				break;
			case 1:
				ae.dRo("increment");
				break;
			default:
				ae.D();
				break;
			}
		}
		/// <summary>
		/// Walks the /SignedIdentifiers children by 1-based index. Id is read for every entry,
		/// while Expiry, Permission and Start are read only when s(...) reports them, so any that
		/// are absent keep the ClientItem's initial values.
		/// </summary>
		private void ParseSignedIdentifiers()
		{
			bool ac = ! base.D("/SignedIdentifiers");
			if (!ac) {
				int ae = base.zW();
				for (int ag = 1; ag <= ae; ag++)
				{
					Archiving.ClientItem aj = new Archiving.ClientItem();
					this.P("/SignedIdentifiers", ag, "/Id");
					aj.w(base.zR());
					ac = ! this.s("/SignedIdentifiers", ag, "/AccessPolicy/Expiry");
					if (!ac) {
						aj.s(base.zR());
					}
					ac = ! this.s("/SignedIdentifiers", ag, "/AccessPolicy/Permission");
					if (!ac) {
						aj.c(base.zR());
					}
					ac = ! this.s("/SignedIdentifiers", ag, "/AccessPolicy/Start");
					if (!ac) {
						aj.L(base.zR());
					}
					this.signedIdentifiers.Add(aj);
				}
			}
		}
		/// <summary>
		/// Resets ag and fills it from the reply entries. The name and snapshot come from the
		/// arguments and the container from Container. The sequence number is read only for page
		/// blobs (level 1), and Last-Modified goes through FormatDate.
		/// </summary>
		private void ReadBlobHeaders(string ac, string ae, Archiving.SessionState ag)
		{
			ag.Reset();
			ag.SetPrimaryText(this.jn("x-ms-access-tier"));
			ag.SetSecondaryText(this.jn("x-ms-access-tier-change-time"));
			ag.SetIsReady(this.BF("true", this.jn("x-ms-access-tier-inferred")) == 0);
			ag.SetFooterText(this.jn("x-ms-archive-status"));
			ag.SetHeaderText(this.jn("Cache-Control"));
			ag.SetSummaryText(this.container.y());
			ag.SetNotesText(this.jn("Content-Disposition"));
			ag.SetUrlText(this.jn("Content-Encoding"));
			ag.SetPathText(this.jn("Content-Language"));
			ag.SetLastTick(this.M(this.jn("Content-Length")));
			ag.SetTagText(this.jn("Content-MD5"));
			ag.SetKeyText(this.jn("Content-Type"));
			ag.SetValueText(this.jn("x-ms-creation-time"));
			ag.SetNameText(this.jn("ETag"));
			ag.SetIsLocked(this.BF("locked", this.jn("x-ms-lease-status")) == 0);
			ag.SetIsHidden(this.BF("infinite", this.jn("x-ms-lease-duration")) == 0);
			ag.SetRetryCount(this.ParseLeaseState(this.jn("x-ms-lease-state")));
			ag.SetCodeText(this.FormatDate(this.jn("Last-Modified"), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", this.dateFormat));
			ag.SetTypeText(ac);
			ag.SetLabelText(ae);
			ag.SetLevel(this.ParseBlobType(this.jn("x-ms-blob-type")));
			bool aj = ! (ag.GetLevel() == 1);
			if (!aj) {
				ag.SetDeadline(this.M(this.jn("x-ms-blob-sequence-number")));
			}
		}
		/// <summary>
		/// Walks the children of /EnumerationResults/Blobs by 1-based index. Blob elements become
		/// SessionState entries that are appended to blobs and reported. BlobPrefix elements go to
		/// NotifyBlobPrefix and, with StorePrefixList, to prefixes. ContainerName falls back to the
		/// Container property when the reply lacks it.
		/// </summary>
		private void ParseBlobList()
		{
			Archiving.TextBuffer ac = new Archiving.TextBuffer();
			bool ae = base.e("/EnumerationResults", "ContainerName", ac);
			if (!ae) {
				ac.dTN(this.container);
			}
			this.H("/EnumerationResults/Blobs");
			int ag = base.zW();
			Archiving.TextBuffer aj = new Archiving.TextBuffer();
			for (int am = 1; am <= ag; am++)
			{
				this.b("/EnumerationResults/Blobs", am);
				ae = !(base.Ba("Blob", base.zi()) == 0);
				if (!ae) {
					aj.dRo(base.zh());
					Archiving.SessionState an = new Archiving.SessionState();
					an.SetSummaryText(ac.y());
					ae = ! this.H(aj.y(), "/Properties/AccessTier");
					if (!ae) {
						an.SetPrimaryText(base.zR());
					}
					ae = ! this.H(aj.y(), "/Properties/AccessTierChangeTime");
					if (!ae) {
						an.SetSecondaryText(base.zR());
					}
					ae = ! this.H(aj.y(), "/Properties/AccessTierInferred");
					if (!ae) {
						an.SetIsReady(base.zB());
					}
					ae = ! this.H(aj.y(), "/Properties/ArchiveStatus");
					if (!ae) {
						an.SetFooterText(base.zR());
					}
					ae = ! this.H(aj.y(), "/Properties/Cache-Control");
					if (!ae) {
						an.SetHeaderText(base.zR());
					}
					ae = ! this.H(aj.y(), "/Properties/Content-Disposition");
					if (!ae) {
						an.SetNotesText(base.zR());
					}
					ae = ! this.H(aj.y(), "/Properties/Content-Encoding");
					if (!ae) {
						an.SetUrlText(base.zR());
					}
					ae = ! this.H(aj.y(), "/Properties/Content-Language");
					if (!ae) {
						an.SetPathText(base.zR());
					}
					ae = ! this.H(aj.y(), "/Properties/Content-Length");
					if (!ae) {
						an.SetLastTick(base.zQ());
					}
					ae = ! this.H(aj.y(), "/Properties/Content-MD5");
					if (!ae) {
						an.SetTagText(base.zR());
					}
					ae = ! this.H(aj.y(), "/Properties/Content-Type");
					if (!ae) {
						an.SetKeyText(base.zR());
					}
					ae = ! this.H(aj.y(), "/Properties/Creation-Time");
					if (!ae) {
						an.SetValueText(base.zR());
					}
					ae = ! this.H(aj.y(), "/Properties/Etag");
					if (!ae) {
						an.SetNameText(base.zR());
					}
					ae = ! this.H(aj.y(), "/Properties/LeaseStatus");
					if (!ae) {
						an.SetIsLocked(base.Ba("locked", base.zR()) == 0);
					}
					ae = ! this.H(aj.y(), "/Properties/LeaseDuration");
					if (!ae) {
						an.SetIsHidden(base.Ba("infinite", base.zR()) == 0);
					}
					ae = ! this.H(aj.y(), "/Properties/LeaseState");
					if (!ae) {
						an.SetRetryCount(this.ParseLeaseState(base.zR()));
					}
					ae = ! this.H(aj.y(), "/Properties/RemainingRetentionDays");
					if (!ae) {
						an.SetSelectedIndex(base.zN());
					}
					ae = ! this.H(aj.y(), "/Properties/Last-Modified");
					if (!ae) {
						an.SetCodeText(this.FormatDate(base.zR(), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", this.dateFormat));
					}
					ae = ! this.H(aj.y(), "/Name");
					if (!ae) {
						an.SetTypeText(base.zR());
					}
					ae = ! this.H(aj.y(), "/Properties/x-ms-blob-sequence-number");
					if (!ae) {
						an.SetDeadline(base.zQ());
					}
					ae = ! this.H(aj.y(), "/Snapshot");
					if (!ae) {
						an.SetLabelText(base.zR());
					}
					ae = ! this.H(aj.y(), "/Deleted");
					if (!ae) {
						an.SetIsEnabled(base.zB());
					}
					ae = ! this.H(aj.y(), "/Properties/DeletedTime");
					if (!ae) {
						an.SetCommentText(base.zR());
					}
					ae = ! this.H(aj.y(), "/Properties/BlobType");
					if (!ae) {
						an.SetLevel(this.ParseBlobType(base.zR()));
					}
					ae = ! this.H(aj.y(), "/Properties/ResourceType");
					if (!ae) {
						an.SetExtraText(base.zR());
					}
					this.blobs.Add(an);
					this.NotifyBlob(an.GetTypeText(), an.GetSummaryText(), an.GetLevel(), an.GetLabelText(), an.GetLastTick(), an.GetKeyText(), an.GetValueText(), an.GetCodeText(), an.GetNameText(), an.GetIsEnabled(), an.GetIsLocked(), an.GetRetryCount());
					// Metadata children are reported only when ListWithMetadata is on and the
					// Metadata element has children. Entries named x-ms-invalid-name are skipped,
					// and reported pairs are not stored in the metadata list.
					ae = ! this.listWithMetadata || !this.H(aj.y(), "/Metadata") || !(base.zW() > 0);
					if (!ae) {
						aj.dRo(base.zh());
						int ao = base.zW();
						for (int ap = 1; ap <= ao; ap++)
						{
							this.b(aj.y(), ap);
							ae = !(base.Ba("x-ms-invalid-name", base.zi()) == 0);
							if (!ae) {
								continue;
							}
							this.NotifyMetadata(an.GetSummaryText(), an.GetTypeText(), an.GetLabelText(), base.zi(), base.zR());
						}
					}
				}
				else {
					ae = !(base.Ba("BlobPrefix", base.zi()) == 0);
					if (!ae) {
						this.P("/EnumerationResults/Blobs", am, "/Name");
						ae = ! this.storePrefixList;
						if (!ae) {
							this.prefixes.dCR(base.zR());
						}
						this.NotifyBlobPrefix(base.zR());
					}
				}
			}
		}
		/// <summary>
		/// Clears blocks, then adds committed entries with type 0 followed by uncommitted entries
		/// with type 1.
		/// </summary>
		private void ParseBlockList()
		{
			this.blocks.Clear();
			this.ParseBlocks("/BlockList/CommittedBlocks", 0);
			this.ParseBlocks("/BlockList/UncommittedBlocks", 1);
		}
		/// <summary>
		/// With EncodeBlockIds on, the Name text goes through T.V() before it is stored. The Size
		/// value goes into the cursor's position slot, and ae into its length slot as the type.
		/// </summary>
		private void ParseBlocks(string ac, int ae)
		{
			bool ag = ! base.D(ac);
			if (!ag) {
				int aj = base.zW();
				for (int am = 1; am <= aj; am++)
				{
					Archiving.TextCursor an = new Archiving.TextCursor();
					this.P(ac, am, "/Name");
					ag = !(this.encodeBlockIds);
					if (!ag) {
						((Archiving.BlobClientCore) this).T.dRo(base.zR());
						((Archiving.BlobClientCore) this).T.V();
						an.SetText(((Archiving.BlobClientCore) this).T.y());
					}
					else {
						an.SetText(base.zR());
					}
					this.P(ac, am, "/Size");
					an.SetPosition(base.zN());
					an.SetLength(ae);
					this.blocks.Add(an);
					this.NotifyBlockEntry(an.GetText(), an.GetLength(), an.GetPosition());
				}
			}
		}
		/// <summary>
		/// The container counterpart of ReadBlobHeaders. The lease status, duration and state flags
		/// go into IsCompressed, IsCached and MaxRetries, and the public access level goes into
		/// TimeoutSeconds.
		/// </summary>
		private void ReadContainerHeaders(string ac, Archiving.RequestOptions ae)
		{
			ae.Reset();
			ae.SetHostText(this.jn("ETag"));
			ae.SetIsOpen(this.BF("true", this.jn("x-ms-has-immutability-policy")) == 0);
			ae.SetIsSecure(this.BF("true", this.jn("x-ms-has-legal-hold")) == 0);
			ae.SetIsCompressed(this.BF("locked", this.jn("x-ms-lease-status")) == 0);
			ae.SetIsCached(this.BF("infinite", this.jn("x-ms-lease-duration")) == 0);
			ae.SetMaxRetries(this.ParseLeaseState(this.jn("x-ms-lease-state")));
			ae.SetRouteText(this.FormatDate(this.jn("Last-Modified"), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", this.dateFormat));
			ae.SetTokenText(ac);
			ae.SetTimeoutSeconds(this.ParsePublicAccess(this.jn("x-ms-blob-public-access")));
		}
		/// <summary>
		/// Mirrors ParseBlobList for /EnumerationResults/Containers. Entries are appended without
		/// clearing, because ListContainers decides beforehand whether to clear, and metadata is
		/// reported under the same ListWithMetadata rule.
		/// </summary>
		private void ParseContainerList()
		{
			this.H("/EnumerationResults/Containers");
			int ac = base.zW();
			Archiving.TextBuffer ae = new Archiving.TextBuffer();
			for (int ag = 1; ag <= ac; ag++)
			{
				this.b("/EnumerationResults/Containers", ag);
				ae.dRo(base.zh());
				Archiving.RequestOptions aj = new Archiving.RequestOptions();
				bool am = ! this.H(ae.y(), "/Properties/Etag");
				if (!am) {
					aj.SetHostText(base.zR());
				}
				am = ! this.H(ae.y(), "/Properties/HasImmutabilityPolicy");
				if (!am) {
					aj.SetIsOpen(base.zB());
				}
				am = ! this.H(ae.y(), "/Properties/HasLegalHold");
				if (!am) {
					aj.SetIsSecure(base.zB());
				}
				am = ! this.H(ae.y(), "/Properties/LeaseStatus");
				if (!am) {
					aj.SetIsCompressed(base.Ba("locked", base.zR()) == 0);
				}
				am = ! this.H(ae.y(), "/Properties/LeaseDuration");
				if (!am) {
					aj.SetIsCached(base.Ba("infinite", base.zR()) == 0);
				}
				am = ! this.H(ae.y(), "/Properties/LeaseState");
				if (!am) {
					aj.SetMaxRetries(this.ParseLeaseState(base.zR()));
				}
				am = ! this.H(ae.y(), "/Properties/Last-Modified");
				if (!am) {
					aj.SetRouteText(this.FormatDate(base.zR(), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", this.dateFormat));
				}
				am = ! this.H(ae.y(), "/Name");
				if (!am) {
					aj.SetTokenText(base.zR());
				}
				am = ! this.H(ae.y(), "/Properties/PublicAccess");
				if (!am) {
					aj.SetTimeoutSeconds(this.ParsePublicAccess(base.zR()));
				}
				this.containers.Add(aj);
				this.NotifyContainer(aj.GetTokenText(), aj.GetRouteText(), aj.GetHostText(), aj.GetIsCompressed(), aj.GetMaxRetries());
				am = ! this.listWithMetadata || !this.H(ae.y(), "/Metadata") || !(base.zW() > 0);
				if (!am) {
					ae.dRo(base.zh());
					int an = base.zW();
					for (int ao = 1; ao <= an; ao++)
					{
						this.b(ae.y(), ao);
						am = !(base.Ba("x-ms-invalid-name", base.zi()) == 0);
						if (!am) {
							continue;
						}
						this.NotifyMetadata(aj.GetTokenText(), "", "", base.zi(), base.zR());
					}
				}
			}
		}
		/// <summary>
		/// Runs after StartCopyFromUrl and GetBlobProperties, so CopyId, CopyProgress, CopyStatus
		/// and CopyStatusDesc reflect the latest reply. StartCopyFromUrl reads CopyStatus right
		/// after this call.
		/// </summary>
		private void ReadCopyHeaders()
		{
			this.copyId.dRo(this.jn("x-ms-copy-id"));
			this.copyProgress.dRo(this.jn("x-ms-copy-progress"));
			this.copyStatus.dRo(this.jn("x-ms-copy-status"));
			this.copyStatusDescription.dRo(this.jn("x-ms-copy-status-description"));
		}
		/// <summary>
		/// Takes each RG() entry whose name starts with x-ms-meta- and drops the 10-character
		/// prefix, so x-ms-meta-owner becomes owner. The pairs are appended to ac, which is not
		/// cleared here.
		/// </summary>
		private void CollectMetadataHeaders(Archiving.ObjectList ac)
		{
			Archiving.TextBuffer ae = new Archiving.TextBuffer();
			Archiving.ObjectList ag = this.RG();
			for (int aj = 0; aj < ag.Count; aj++)
			{
				Archiving.AttachmentItem am = (Archiving.AttachmentItem) ag[aj];
				ae.dRo(am.G());
				bool an = !ae.dTh("x-ms-meta-");
				if (!an) {
					ae.dTd(10);
					Archiving.TextPair ao = new Archiving.TextPair();
					ao.SetLeftText(ae.y());
					ao.SetRightText(am.r());
					ac.Add(ao);
				}
			}
		}
		/// <summary>
		/// Rebuilds pageRanges from the /PageList children, each with Start and End. ClearRange
		/// children are flagged active and all others are not.
		/// </summary>
		private void ParsePageRanges()
		{
			this.pageRanges.Clear();
			this.H("/PageList");
			int ac = base.zW();
			for (int ae = 1; ae <= ac; ae++)
			{
				Archiving.RangeState ag = new Archiving.RangeState();
				this.b("/PageList", ae);
				ag.SetActive(base.Ba("ClearRange", base.zi()) == 0);
				this.P("/PageList", ae, "/Start");
				ag.SetStart(base.zQ());
				this.P("/PageList", ae, "/End");
				ag.SetEnd(base.zQ());
				this.pageRanges.Add(ag);
			}
		}
		/// <summary>
		/// Shared by StageBlock, where aj is null and the body is sent through UploadBody, and
		/// UploadChunk, where aj holds the chunk and is sent directly with SendRequest. ag receives
		/// the id as sent. With AutoAddBlocks, the untransformed id ae is recorded as an
		/// uncommitted entry, and CommitBlockList transforms it again when EncodeBlockIds is on.
		/// </summary>
		private void PutBlock(string ac, string ae, Archiving.TextBuffer ag, Archiving.ByteBuffer aj)
		{
			Archiving.TextBuffer am = new Archiving.TextBuffer();
			this.BuildUrl(this.container.y(), ac, am);
			this.yn("comp", "block");
			ag.D();
			bool an = !(this.encodeBlockIds);
			if (!an) {
				ag.Jm(ae, base.b(ae));
			}
			else {
				ag.dRo(ae);
			}
			this.yn("blockid", ag.y());
			this.yx("x-ms-lease-id", this.leaseId.y());
			an = aj == null;
			if (!an) {
				this.SendRequest(am.y(), 5, aj.dlv(), aj.dSd(), false);
			}
			else {
				this.UploadBody(am.y(), false);
			}
			an = !(this.autoAddBlocks);
			if (!an) {
				this.AddBlockListEntry(ae, 1);
			}
		}
		/// <summary>
		/// When ae is true, base.zC() holds, and there is data (size &gt; 0 or elh set), the body
		/// is prepared under the name in ag by ja and P, its size is read back with jr, and jc(ag)
		/// runs in finally. ju(ag) then decides between sending the requestBody bytes through
		/// SendRequest and recording the size with signer.j before calling b.
		/// </summary>
		private void UploadBody(string ac, bool ae)
		{
			base.zY();
			Archiving.TextBuffer ag = new Archiving.TextBuffer();
			bool aj = false;
			long am = this.jk(this.requestBody);
			bool an = !ae || am <= 0L && this.elh == null || !base.zC();
			if (!an) {
				this.ja(ag);
				this.P(ag.y(), true, this.requestBody, this.elh);
				aj = true;
				am = this.jr(ag.y());
			}
			bool ao = this.ju(ag.y());
			try {
				base.jS(am);
				an = !ao;
				if (!an) {
					this.SendRequest(ac, 5, this.requestBody.dlv(), this.requestBody.dSd(), false);
				}
				else {
					this.signer.j(am);
					this.b(ac, 5, "");
				}
			}
			finally {
				base.zp();
				an = !aj;
				if (!an) {
					this.jc(ag.y());
				}
			}
		}
		/// <summary>
		/// Stages the body as blocks unless elc already covers the full size ae, then commits with
		/// an empty list string so that the collected blocks are used. A fresh start (elc 0) clears
		/// blocks so older ids are not committed; a nonzero elc keeps the blocks staged so far.
		/// </summary>
		private void UploadInBlocks(string ac, long ae)
		{
			Archiving.TextBuffer ag = new Archiving.TextBuffer();
			bool aj = false;
			bool am = this.sendMetadataOnPutBlockList;
			bool an;
			try {
				this.elk = true;
				base.zz();
				an = this.elc >= ae;
				if (!an) {
					an = ! (this.elc == 0L);
					if (!an) {
						this.blocks.Clear();
					}
					an = ae <= 0L && this.elh == null || !base.zC();
					if (!an) {
						this.ja(ag);
						this.P(ag.y(), true, this.requestBody, this.elh);
						aj = true;
						ae = this.jr(ag.y());
					}
					this.uploadBlobName.dRo(ac);
					this.c(ae, this.requestBody, ag.y());
				}
				// For the commit, SendMetadataOnPutBlockList takes the value of SendMetadata; the
				// original is restored in finally along with elk and uploadBlobName.
				this.sendMetadataOnPutBlockList = this.sendMetadata;
				this.CommitBlockList(ac, "");
				// elc returns to 0 only after a commit that did not throw; when the commit fails,
				// the staged byte count is kept.
				this.elc = 0L;
			}
			finally {
				this.sendMetadataOnPutBlockList = am;
				this.elk = false;
				this.uploadBlobName.D();
				an = !aj;
				if (!an) {
					this.jc(ag.y());
				}
				this.ResetRequestState();
			}
		}
		private void CheckContainer()
		{
			bool ac = ! (this.container.j() == 0);
			if (!ac) {
				throw new Archiving.EdiException(604, "The Container property must be set before calling this method.");
			}
		}
		/// <summary>
		/// Stages one chunk under uploadBlobName with an id from jT. AutoAddBlocks and
		/// EncodeBlockIds are forced on so that each chunk becomes an uncommitted entry for the
		/// final commit, and both flags are restored in finally. elc grows by the chunk's dSd()
		/// size only when PutBlock returns normally.
		/// </summary>
		protected internal override void UploadChunk(Archiving.ByteBuffer ac, long ae)
		{
			bool ag = this.autoAddBlocks;
			bool aj = this.encodeBlockIds;
			this.autoAddBlocks = this.encodeBlockIds = true;
			try {
				Archiving.TextBuffer an = new Archiving.TextBuffer();
				this.jT(an);
				this.PutBlock(this.uploadBlobName.y(), an.y(), ((Archiving.BlobClientCore) this).T, ac);
				this.elc += ac.dSd();
			}
			finally {
				this.autoAddBlocks = ag;
				this.encodeBlockIds = aj;
			}
		}
		/// <summary>
		/// Queues every user query parameter; with ac true, names for which yG(elj, name) holds are
		/// skipped. SendRequest passes false and GenerateSasToken passes true.
		/// </summary>
		private void AddQueryParams(bool ac)
		{
			for (int ae = 0; ae < this.queryParams.Count; ae++)
			{
				Archiving.QueryParameter ag = (Archiving.QueryParameter) this.queryParams[ae];
				bool aj = ! ac || !this.yG(this.elj, ag.f());
				if (!aj) {
					continue;
				}
				this.yn(ag.f(), ag.b());
			}
		}
		/// <summary>
		/// Drops any leading text up to and including a '?' in the SAS, then joins with '?' or
		/// '&amp;' as the URL requires. For example, "?a=1&amp;b=2" on ".../docs" gives
		/// ".../docs?a=1&amp;b=2", and on ".../docs?x=1" it gives ".../docs?x=1&amp;a=1&amp;b=2".
		/// </summary>
		private void AppendSharedAccessSignature(Archiving.TextBuffer ac)
		{
			bool ae = ! (base.b(this.GetSharedAccessSignature()) <= 0);
			if (!ae) {
				return;
			}
			Archiving.TextBuffer ag = new Archiving.TextBuffer();
			ag.dRo(this.GetSharedAccessSignature());
			int aj = ag.dTT('?');
			bool am = aj <= -1;
			if (!am) {
				ag.dTd(aj + 1);
			}
			aj = ac.dTT('?');
			ae = ! (aj == -1);
			if (!ae) {
				ac.dRu("?");
			}
			else {
				ac.dRu("&");
			}
			ac.dRu(ag.y());
		}
		/// <summary>
		/// Splits any query already in ac into pairs and queues them, cuts the query off ae, then
		/// writes every elj entry in order: the first after '?', the rest after '&amp;', each
		/// through dTp. A pair with no '=' or ending in '=' is queued whole with an empty value,
		/// and a pair starting with '=' is dropped.
		/// </summary>
		private void BuildRequestUri(string ac, Archiving.TextBuffer ae)
		{
			ae.dRo(ac);
			ae.e();
			int ag = ae.dTT('?');
			bool aj = ag <= -1;
			if (!aj) {
				Archiving.StringList am = new Archiving.StringList();
				this.e(ae.dTx(ag + 1), "&", am);
				ae.e(0, ag);
				Archiving.TextBuffer an = new Archiving.TextBuffer();
				Archiving.TextBuffer ao = new Archiving.TextBuffer();
				for (int ap = 0; ap < am.r(); ap++)
				{
					an.dRo(am.dCh(ap));
					int at = an.dTT('=');
					aj = at >= 0 && at < an.j() - 1;
					if (!aj) {
						ao.D();
					}
					else {
						aj = ! (at > 0);
						if (!aj) {
							ao.dRo(an.dTx(at + 1));
							ao.M();
							an.e(0, at);
						}
						else {
							continue;
						}
					}
					this.yn(an.y(), ao.y());
				}
			}
			for (int aw = 0; aw < this.elj.Count; aw++)
			{
				Archiving.QueryParameter au = (Archiving.QueryParameter) this.elj[aw];
				ae.dRz(aw > 0 ? '&' : '?');
				ae.dTp(au.f());
				ae.dRz('=');
				ae.dTp(au.b());
			}
		}
		/// <summary>
		/// Adds x-ms-version first and then reads RawHeaders line by line. A line with a colon
		/// starts a new HeaderEntry split at that colon. A line without one is added, after a
		/// space, to the previous entry, and it is ignored if no entry exists yet.
		/// </summary>
		private void PrepareHeaders()
		{
			Archiving.TextBuffer ac = new Archiving.TextBuffer();
			this.yr("x-ms-version", this.apiVersion.y());
			Archiving.EdiPathParser ae = new Archiving.EdiPathParser();
			Archiving.HeaderEntry ag = null;
			ae.e(this.rawHeaders.y(), "\r\n");
			ae.H(true);
			int aj;
			while (ae.M())
			{
				ac.dRo(ae.b());
				aj = ac.dTT(':');
				bool am = aj < 0;
				if (!am) {
					ag = new Archiving.HeaderEntry();
					ag.K(ac.y(), aj);
					ac.dTo(aj + 1);
					ac.K();
					ag.n(ac.y());
					this.eli.Add(ag);
				}
				else {
					am = ag == null;
					if (!am) {
						ac.K();
						ag.X(" ");
						ag.X(ac.y());
					}
				}
			}
		}
		/// <summary>
		/// Precedence runs as follows: the RawRequestUri text, then the auth session's I() value
		/// when non-empty, then a shared-key signature from signer.O over the method text, the URI,
		/// elj and eli. Each result goes to base.dWz.
		/// </summary>
		private void SetAuthorization(int ac, string ae)
		{
			bool ag = ! (this.rawRequestUri.j() == 0);
			if (!ag) {
				ag = base.b(this.authSession.I()) <= 0;
				if (!ag) {
					base.dWz(this.authSession.I());
				}
				else {
					Archiving.TextBuffer aj = new Archiving.TextBuffer();
					Archiving.TextBuffer am = new Archiving.TextBuffer();
					this.y(ac, aj);
					this.signer.e(this.account.y(), this.accessKey.y());
					this.signer.O(aj.y(), ae, this.elj, this.eli, am);
					base.dWz(am.y());
				}
			}
			else {
				base.dWz(this.rawRequestUri.y());
			}
		}
		/// <summary>
		/// Writes each eli entry as "name: value" followed by CRLF and hands the whole block to
		/// base.dim.
		/// </summary>
		private void WriteRequestHeaders()
		{
			Archiving.TextBuffer ac = new Archiving.TextBuffer();
			for (int ae = 0; ae < this.eli.Count; ae++)
			{
				Archiving.QueryParameter ag = (Archiving.QueryParameter) this.eli[ae];
				ac.dRu(ag.f());
				ac.dRu(": ");
				ac.dRu(ag.b());
				ac.dRu("\r\n");
			}
			base.dim(ac.y());
		}
		/// <summary>
		/// A negative aj means the whole array is sent. The auth session is refreshed with f(false)
		/// only when j() and O() both hold and neither RawRequestUri nor AccessKey is set. The
		/// order matters: queries are queued before the URI is built, and headers are parsed and
		/// the body length recorded before SetAuthorization signs over elj and eli.
		/// </summary>
		protected internal override void SendRequest(string ac, int ae, byte[] ag, int aj, bool am)
		{
			bool an = ! (aj < 0);
			if (!an) {
				aj = ag.Length;
			}
			an = ! (this.authSession.j() && this.authSession.O() && this.rawRequestUri.j() == 0 && this.accessKey.j() == 0);
			if (!an) {
				this.authSession.f(false);
				base.dWz(this.authSession.I());
			}
			try {
				Archiving.TextBuffer ao = new Archiving.TextBuffer();
				this.AddQueryParams(false);
				this.BuildRequestUri(ac, ao);
				this.PrepareHeaders();
				an = aj <= 0;
				if (!an) {
					this.signer.j(aj);
				}
				this.SetAuthorization(ae, ao.y());
				this.WriteRequestHeaders();
				base.jS(ao.y());
				this.b(ag, 0, aj);
				this.Z(ae, am);
			}
			finally {
				// base.zz runs here only when no block upload (elk) is active, and request state
				// is reset on every exit, so queued headers and queries never reach the next
				// request.
				an = this.elk;
				if (!an) {
					base.zz();
				}
				base.zv();
				this.ResetRequestState();
			}
		}
		/// <summary>
		/// After the base reset, the four base slots written through dWz, dWo, dim and dWu are set
		/// to empty strings; SetAuthorization writes into dWz and WriteRequestHeaders into dim.
		/// </summary>
		protected internal override void ResetRequestState()
		{
			base.ResetRequestState();
			base.dWz("");
			base.dWo("");
			base.dim("");
			base.dWu("");
		}
		/// <summary>
		/// Does nothing when x-ms-error-code is empty. Otherwise it builds "Server Error [code]: "
		/// plus the body text and throws 603 when the text contains AuthenticationFailed, and 600
		/// in every other case. Failures while building the text are swallowed, and a text that
		/// ends up empty throws nothing.
		/// </summary>
		protected internal override void ThrowOnErrorCode()
		{
			string ac = this.jn("x-ms-error-code");
			bool ae = base.b(ac) > 0;
			if (!ae) {
				return;
			}
			Archiving.TextBuffer ag = new Archiving.TextBuffer();
			try {
				Archiving.TextBuffer am = ag;
				string an = "Server Error [%s]: ";
				object[] aj = new object[1];
				aj [0] = ac;
				am.t(an, aj);
				ag.dRu(this.jk(this.bz()));
			}
			catch (System.Exception) {
			}
			ae = ag.j() <= 0;
			if (!ae) {
				ae = !ag.dTQ("AuthenticationFailed");
				if (!ae) {
					throw new Archiving.EdiException(603, ag.y());
				}
				throw new Archiving.EdiException(600, ag.y());
			}
		}
		/// <summary>
		/// Parses the XML error body. Code is read first, and Message, Reason, HeaderName and
		/// QueryParameterName are appended when present, for example "Server Error [SomeCode]: text
		/// (Reason: r)". Any exception during parsing returns without throwing; otherwise the
		/// result is 603 for AuthenticationFailed and 600 for anything else.
		/// </summary>
		protected internal override void ThrowOnServiceError(Archiving.TextBuffer ac)
		{
			Archiving.TextBuffer ae = new Archiving.TextBuffer();
			base.zS();
			bool aj;
			try {
				base.T.M(ac.y());
				base.T.FZ();
				this.H("/Error/Code");
				Archiving.TextBuffer am = ae;
				string an = "Server Error [%s]";
				object[] ag = new object[1];
				ag [0] = base.zR();
				am.t(an, ag);
				aj = ! base.D("/Error/Message");
				if (!aj) {
					ae.dRu(": ");
					ae.dRu(base.zR());
				}
				aj = ! base.D("/Error/Reason");
				if (!aj) {
					ae.dRu(" (Reason: ");
					ae.dRu(base.zR());
					ae.dRz(')');
				}
				aj = ! base.D("/Error/HeaderName");
				if (!aj) {
					ae.dRu(" (HeaderName: ");
					ae.dRu(base.zR());
					ae.dRz(')');
				}
				aj = ! base.D("/Error/QueryParameterName");
				if (!aj) {
					ae.dRu(" (QueryParameterName: ");
					ae.dRu(base.zR());
					ae.dRz(')');
				}
			}
			catch (System.Exception) {
				return;
			}
			aj = !ae.dTQ("AuthenticationFailed");
			if (!aj) {
				throw new Archiving.EdiException(603, ae.y());
			}
			throw new Archiving.EdiException(600, ae.y());
		}
		/// <summary>
		/// Each Notify* method forwards to the sink captured in the constructor and is a no-op
		/// without one, so the parsing code calls them unconditionally.
		/// </summary>
		public void NotifyBlob(string ac, string ae, int ag, string aj, long am, string an, string ao, string ap, string at, bool au, bool av, int aw)
		{
			bool be = this.eventSink == null;
			if (!be) {
				this.eventSink.NotifyBlob(ac, ae, ag, aj, am, an, ao, ap, at, au, av, aw);
			}
		}
		public void NotifyBlockEntry(string ac, int ae, int ag)
		{
			bool aj = this.eventSink == null;
			if (!aj) {
				this.eventSink.NotifyBlockEntry(ac, ae, ag);
			}
		}
		public void NotifyContainer(string ac, string ae, string ag, bool aj, int am)
		{
			bool an = this.eventSink == null;
			if (!an) {
				this.eventSink.NotifyContainer(ac, ae, ag, aj, am);
			}
		}
		public override void NotifyFlags(int ac, int ae, bool[] ag)
		{
			bool aj = this.eventSink == null;
			if (!aj) {
				this.eventSink.NotifyFlags(ac, ae, ag);
			}
		}
		public void NotifyMetadata(string ac, string ae, string ag, string aj, string am)
		{
			bool an = this.eventSink == null;
			if (!an) {
				this.eventSink.NotifyMetadata(ac, ae, ag, aj, am);
			}
		}
		public void NotifyBlobPrefix(string ac)
		{
			bool ae = this.eventSink == null;
			if (!ae) {
				this.eventSink.NotifyBlobPrefix(ac);
			}
		}
	}
}
