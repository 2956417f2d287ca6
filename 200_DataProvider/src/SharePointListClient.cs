/*
 * Sends document-library operations to a remote site over two channels: form-encoded RPC posts
 * (upload, check in and out, delete, move, copy, create folder, metadata) and SOAP list and
 * version calls. Most public operations first run EnsureLibrary, which checks that a library name
 * is set and resolves and caches its path. Every operation puts the resolved path in front of the
 * remote name. RPC operations build their text in the shared rpcBuilder, send it through
 * SendRpcRequest and pass the reply to CheckRpcResponse, which throws on an error message.
 * GetListItems and GetVersions report each row to the optional listener. GetListItems can also
 * keep the rows in parallel lists, which ReadConfigValue exposes by index.
 */
using System;

namespace DataProvider {
	/// <summary>
	/// Inherits connection state (site URLs, credentials, results, pendingResult, parseResponse)
	/// from SharePointClient. Settings reach it by key through ReadConfigValue.
	/// </summary>
	internal class SharePointListClient : SharePointClient {
		/// <summary>
		/// Passed as the checkoutToLocal argument of the SOAP check-out. It has no effect on the
		/// RPC path.
		/// </summary>
		private bool checkOutToLocal;
		/// <summary>
		/// Selects SOAP instead of RPC for check-in and check-out only. Every other operation
		/// always uses its own fixed channel.
		/// </summary>
		private bool useSoap;
		/// <summary>
		/// When no Query is set, GetListItems sends an ORDER BY ID query while this is true and an
		/// empty query while it is false.
		/// </summary>
		private bool includeOrderById;
		/// <summary>
		/// When true, GetListItems sends the view fields even if a ViewId is set. Otherwise a
		/// ViewId suppresses them.
		/// </summary>
		private bool includeFieldsWithViewId;
		/// <summary>
		/// Lets DownloadFile proceed without a local file name or an output stream.
		/// </summary>
		private bool allowTransferEventOnly;
		/// <summary>
		/// Sent as CheckinType on the SOAP check-in. The value -1, set by the constructor, leaves
		/// the parameter out.
		/// </summary>
		private int checkInType;
		/// <summary>
		/// Selects which stored row the DocumentField* keys read. Any negative value, including the
		/// -1 set by Initialize and GetListItems, selects currentFields instead.
		/// </summary>
		private int documentIndex;
		/// <summary>
		/// Set only by UploadFile so that the next SendRpcRequest attaches the file or body.
		/// SendRpcRequest clears it again after reading the response.
		/// </summary>
		private bool uploadPending;
		/// <summary>
		/// When true, library names are looked up through the list collection. When false,
		/// ResolveLibraryPath only strips characters and MoveDocument uses the target library as
		/// given.
		/// </summary>
		private bool resolveLibraryNames;
		/// <summary>
		/// When true, GetListItems uses the IncludedFields names without EscapeSpecialChars, both
		/// for view fields and for field lookups.
		/// </summary>
		private bool rawFieldNames;
		/// <summary>
		/// When true, each GetListItems call replaces the doc* lists and documentFields with its
		/// own rows.
		/// </summary>
		private bool storeDocumentList;
		/// <summary>
		/// Status number parsed from the last RPC reply, or 0 when the reply had no status line.
		/// </summary>
		private int lastStatus;
		/// <summary>
		/// Byte offset for a resumed download. Any value above zero adds a Range header to
		/// DownloadFile.
		/// </summary>
		private long rangeStart;
		/// <summary>
		/// True while EnsureLibrary is running its checks and path lookup.
		/// </summary>
		public bool resolvingLibrary;

		/// <summary>
		/// A null owner is passed on to the two-argument constructor, which does the setup.
		/// </summary>
		public SharePointListClient(object sink) : this(sink, null) {
		}

		/// <summary>
		/// Field initializers run before either constructor body, so all these builders exist when
		/// Initialize runs.
		/// </summary>
		private ILineWriter listener = null;
		private TextBuilder3 libraryName = new TextBuilder3();
		private TextBuilder3 rawEntry = new TextBuilder3();
		private TextBuilder3 subfolder = new TextBuilder3();
		private TextBuilder3 pagingId = new TextBuilder3();
		private TextBuilder3 viewScope = new TextBuilder3();
		private TextBuilder3 docMetaInfo = new TextBuilder3();
		private TextBuilder3 docComment = new TextBuilder3();
		private TextBuilder3 rowLimit = new TextBuilder3();
		private TextBuilder3 libraryPath = new TextBuilder3();
		private TextBuilder3 viewId = new TextBuilder3();
		private TextBuilder3 lastModified = new TextBuilder3();
		private TextBuilder3 listQuery = new TextBuilder3();
		private TextBuilder3 pagingPosition = new TextBuilder3();
		/// <summary>
		/// Holds one ListInfo per version returned by the last GetVersions call. GetVersions clears
		/// it first.
		/// </summary>
		private TypeMappingList versions = new TypeMappingList();
		/// <summary>
		/// Holds one ColumnPair per row of the last stored GetListItems call, in the same order as
		/// the doc* lists.
		/// </summary>
		private TypeMappingList documentFields = new TypeMappingList();
		private TextBuilder3 rpcResponse = new TextBuilder3();
		private TextBuilder3 rpcRequest = new TextBuilder3();
		private TextBuilder3 rpcBuilder = new TextBuilder3();
		private TextBuilder3 spareText = new TextBuilder3();
		private TextBuilder3 localFile = new TextBuilder3();
		private TextBuilder3 versionUrl = new TextBuilder3();
		private TextBuilder3 fileName = new TextBuilder3();
		/// <summary>
		/// The doc* lists are parallel. Entry i in each belongs to row i of the last stored
		/// GetListItems call.
		/// </summary>
		private ValueList docFileNames = new ValueList();
		private ValueList docFileRefs = new ValueList();
		private ValueList docCreated = new ValueList();
		private ValueList docModified = new ValueList();
		private ValueList docAuthors = new ValueList();
		private ValueList docCheckedOutBy = new ValueList();
		private ValueList docVersions = new ValueList();
		private ValueList docIsFolder = new ValueList();
		/// <summary>
		/// Name and value pairs for the last row GetListItems processed. Fields with empty values
		/// are left out, so positions here are not IncludedFields positions.
		/// </summary>
		private ColumnPair currentFields = new ColumnPair();

		/// <summary>
		/// Only a sink that implements ILineWriter becomes the listener. Any other object is
		/// ignored without error. Initialize runs first, so the assignments after it override its
		/// defaults.
		/// </summary>
		public SharePointListClient(object sink, object owner) : base(owner) {
			if (sink is ILineWriter) {
				listener = (ILineWriter)sink;
			}
			Initialize();
			resolveLibraryNames = true;
			checkOutToLocal = false;
			useSoap = false;
			checkInType = -1;
			storeDocumentList = false;
		}

		public void SetListener(ILineWriter value) {
			listener = value;
		}

		public int GetAuthScheme() {
			return versions.U();
		}

		/// <summary>
		/// The ListInfo entries read by these getters are the ones GetVersions adds. Which SOAP
		/// field each getter returns follows from the setter GetVersions used for it, so GetName
		/// holds "comments" and GetTitle holds "createdBy".
		/// </summary>
		public string GetVersionComments(int index) {
			return ((ListInfo)versions.U(index)).GetName();
		}

		public string GetVersionCreatedBy(int index) {
			return ((ListInfo)versions.U(index)).GetTitle();
		}

		public string GetVersionUrl(int index) {
			return ((ListInfo)versions.U(index)).GetSummary();
		}

		public int GetVersionSize(int index) {
			return ((ListInfo)versions.U(index)).GetVersion();
		}

		public string GetVersionCreatedDate(int index) {
			return ((ListInfo)versions.U(index)).GetValue();
		}

		public string GetVersionRawDate(int index) {
			return ((ListInfo)versions.U(index)).GetLabel();
		}

		/// <summary>
		/// Returns the local file path stored by LoadSetting, not the library path. GetLibraryPath2
		/// returns the same value.
		/// </summary>
		public string GetLibraryPath() {
			return localFile.GetText();
		}

		public string GetLibraryPath2() {
			return localFile.GetText();
		}

		/// <summary>
		/// Returns the library name as set, not the resolved path cached in libraryPath.
		/// </summary>
		protected internal string GetLibraryName() {
			return libraryName.GetText();
		}

		/// <summary>
		/// Resolves the path lazily and caches it in libraryPath. When the lookup finds nothing,
		/// the library name itself is used, so the path is empty only when the name is empty.
		/// </summary>
		private string GetResolvedLibraryPath() {
			if (libraryPath.GetLength() == 0) {
				ResolveLibraryPath(libraryName.GetText(), libraryPath);
				if (libraryPath.GetLength() == 0) {
					libraryPath.SetText(libraryName.GetText());
				}
			}
			return libraryPath.GetText();
		}

		/// <summary>
		/// An empty value means no local file. UploadFile then needs a request body, and
		/// CheckInDocument skips its upload.
		/// </summary>
		public void LoadSetting(string value) {
			localFile.SetText(value);
		}

		/// <summary>
		/// DownloadFile compares this value with "DownloadDocument" (ignoring case) to decide
		/// whether a missing local target is acceptable.
		/// </summary>
		public void AddFileName(string value) {
			fileName.SetText(value);
		}

		/// <summary>
		/// Sets the paging id and keeps the "p_ID=" value in pagingPosition in step with it. An
		/// empty value drops paging. Without a current position it builds "Paged=TRUE&amp;p_ID="
		/// plus the id. Otherwise it replaces only the p_ID value and keeps any parameters after
		/// it.
		/// </summary>
		public void StringLength(string value) {
			pagingId.SetText(value);
			if (pagingId.GetLength() == 0) {
				pagingPosition.Clear();
			} else if (pagingPosition.GetLength() > 0) {
				TextBuilder3 rest = new TextBuilder3();
				// The 5 skips "p_ID=". For example, in "Paged=TRUE&p_ID=5&x=1" the tag sits at 11,
				// so start is 16.
				int start = pagingPosition.IndexOfText("p_ID=") + 5;
				rest.SetText(pagingPosition.GetText());
				pagingPosition.SetSubstring(0, start);
				pagingPosition.Append(value);
				// Continuing the example with value "9": the position is cut to 16 characters and
				// "9" is added. The next "&" in the old text is at 17, so "&x=1" is appended,
				// giving "Paged=TRUE&p_ID=9&x=1".
				int end = rest.IndexOfFrom("&", start);
				if (end > 0) {
					rest.KeepFirst(end);
					pagingPosition.Append(rest.GetText());
				}
			} else {
				pagingPosition.Append("Paged=TRUE&p_ID=");
				pagingPosition.Append(value);
			}
		}

		/// <summary>
		/// Resets per-session state after the base reset. It does not clear libraryPath, rowLimit,
		/// docMetaInfo, docComment, versionUrl, lastModified or fileName, and it does not reset
		/// resolveLibraryNames, useSoap, checkInType or storeDocumentList.
		/// </summary>
		public override void Initialize() {
			base.Initialize();
			localFile.Clear();
			spareText.SetText("");
			libraryName.SetText("");
			rawEntry.SetText("");
			subfolder.SetText("");
			pagingId.SetText("");
			viewScope.SetText("");
			versions.Clear();
			documentFields.Clear();
			currentFields.ClearAll();
			rpcResponse.SetText("");
			rpcRequest.SetText("");
			rpcBuilder.SetText("");
			viewId.SetText("");
			listQuery.SetText("");
			pagingPosition.Clear();
			docFileNames.ClearItems();
			docFileRefs.ClearItems();
			docCreated.ClearItems();
			docModified.ClearItems();
			docAuthors.ClearItems();
			docCheckedOutBy.ClearItems();
			docVersions.ClearItems();
			docIsFolder.ClearItems();
			uploadPending = false;
			includeOrderById = true;
			rawFieldNames = false;
			includeFieldsWithViewId = false;
			allowTransferEventOnly = false;
			resolvingLibrary = false;
			lastStatus = 0;
			rangeStart = 0L;
			documentIndex = -1;
			// These names drive both the view fields and the per-row reads in GetListItems. The
			// fixed fields GetListItems reports to the listener are among them.
			base.IncludedFields.SetText("LinkFilename,Created Date,Last Modified,Editor,CheckoutUser,owshiddenversion,FSObjType");
		}

		/// <summary>
		/// Throws code 909 on an empty reply. Otherwise it records lastStatus and throws 909 with
		/// the message text when the reply contains "msg=". A reply that carries only a status is
		/// accepted.
		/// </summary>
		private void CheckRpcResponse(string responseText) {
			if (base.StringLength(responseText) == 0) {
				throw new CodedException(909, "Request error, empty http response.");
			}
			string decoded = StringUtil.vc(responseText);
			TextBuilder3 message = new TextBuilder3();
			message.SetText(decoded);
			TextBuilder3 status = new TextBuilder3();
			status.SetText(decoded);
			// Parsing runs on the text StringUtil.vc returns. The 11 skips "<li>status=", and the
			// value runs to the next newline.
			int statusPos = status.IndexOfText("<li>status=");
			if (statusPos > 0) {
				status.SetSubstring(statusPos + 11, status.IndexOfCharFrom('\n', statusPos));
				lastStatus = status.GetIntValue();
			} else {
				lastStatus = 0;
			}
			// The 4 skips "msg=". Everything up to the next newline becomes the exception message.
			int messagePos = message.IndexOfText("msg=");
			if (messagePos > 0) {
				message.SetSubstring(messagePos + 4, message.IndexOfCharFrom('\n', messagePos));
				throw new CodedException(909, message.GetText());
			}
		}

		/// <summary>
		/// Posts the request text as a form-encoded RPC and stores the reply text in response.
		/// Authentication, headers and cookies are set up again for every call because ResetRequest
		/// clears them first.
		/// </summary>
		private void SendRpcRequest(TextBuilder3 request, TextBuilder3 response) {
			ResetRequest();
			SetBufferSize(1);
			base.LoadSetting(GetUserName());
			ApplyPassword(GetPassword());
			SetContentType("application/x-vermeer-urlencoded");
			base.SetHttpHeader("X-Vermeer-Content-Type", "application/x-vermeer-urlencoded");
			SetTimeout(0);
			EnsureFormCookies();
			EnsureOnlineCookies();
			// Only a pending upload attaches content: the local file path if one is set, otherwise
			// the request body stream. Keep-alive is turned off in both cases.
			if (uploadPending) {
				if (localFile.GetLength() > 0) {
					SetBaseUrl(GetLibraryPath());
					SetKeepAlive(false);
				} else if (GetRequestBody() != null) {
					SetRequestStream(GetRequestBody());
					SetKeepAlive(false);
				}
			}
			WriteRequestBytes(request.GetBytes());
			// An explicit SiteUrl takes priority. Otherwise the RPC endpoint is built from
			// SiteUrlBase, which is expected to end with "/".
			if (SiteUrl.GetLength() > 0) {
				ApplyEndpoint(SiteUrl.GetText());
				SetHttpMethod(2);
			} else {
				TextBuilder3 endpoint = new TextBuilder3();
				endpoint.SetText(base.SiteUrlBase.GetText());
				endpoint.Append("_vti_bin/_vti_aut/author.dll");
				ApplyEndpoint(endpoint.GetText());
				SetHttpMethod(2);
			}
			response.SetText(ReadBufferedText());
			// Cleared here so that a later RPC on the same client does not send the file again.
			uploadPending = false;
		}

		/// <summary>
		/// Adds a backslash before each '[' or ']' that does not already have one, as the RPC
		/// bracket syntax needs. For example, "a[b]" becomes "a\[b\]", while "a\[b" is left as it
		/// is. The check looks at the input, not at the output.
		/// </summary>
		private void EscapeBrackets(string name, TextBuilder3 result) {
			int length = base.StringLength(name);
			for (int index = 0; index < length; index++) {
				char current = name[index];
				if (current == '[' || current == ']') {
					char previous = index > 0 ? name[index - 1] : '\0';
					if (previous != '\\') {
						result.AppendChar('\\');
					}
				}
				result.AppendChar(current);
			}
		}

		/// <summary>
		/// Clears IsEnabled, checks that a local file or body and a remote name exist, and then
		/// puts the document into the library root with overwrite and without keeping it checked
		/// out. The DocMetaInfo and DocComment settings are sent with it.
		/// </summary>
		public void UploadFile(string remoteName) {
			SetIsEnabled(false);
			TextBuilder3 name = new TextBuilder3();
			name.SetText(remoteName);
			EnsureLibrary();
			ValidateFileNames(GetLibraryPath2(), remoteName);
			// Must be set before SendRpcRequest, which uses it to attach the content.
			uploadPending = true;
			TextBuilder3 escaped = new TextBuilder3();
			EscapeBrackets(name.GetText(), escaped);
			rpcBuilder.SetText("method=put+document%3a5%2e0%2e2%2e6738&service_name=&document=[document_name=");
			rpcBuilder.AppendQuoted(GetResolvedLibraryPath());
			rpcBuilder.AppendQuoted("/");
			rpcBuilder.AppendQuoted(escaped.GetText());
			rpcBuilder.Append(";meta_info=[");
			rpcBuilder.AppendEscaped(docMetaInfo.GetText());
			rpcBuilder.Append("]]&put_option=overwrite&comment=");
			rpcBuilder.AppendEscaped(docComment.GetText());
			rpcBuilder.Append("&keep_checked_out=false\n");
			rpcRequest.SetText(rpcBuilder.GetText());
			SendRpcRequest(rpcRequest, rpcResponse);
			CheckRpcResponse(rpcResponse.GetText());
		}

		public void CreateFolder(string folderName) {
			EnsureLibrary();
			// Also rejects an empty name. Throws code 903, where the file-name checks use 908.
			if (base.StringLength(folderName) <= 0) {
				throw new CodedException(903, "The folder name you provided was invalid.");
			}
			TextBuilder3 escaped = new TextBuilder3();
			EscapeBrackets(folderName, escaped);
			rpcBuilder.Clear();
			rpcBuilder.Append("method=create+url-directories%3a5%2e0%2e2%2e6738&urldirs=[[url=");
			rpcBuilder.AppendQuoted(GetResolvedLibraryPath());
			rpcBuilder.AppendQuoted("/");
			rpcBuilder.AppendQuoted(escaped.GetText());
			// Marks the new folder as browsable and scriptable through its meta_info.
			rpcBuilder.Append(";meta_info=[vti_isbrowsable;BR|true;");
			rpcBuilder.Append("vti_isscriptable;BR|true]]]");
			rpcRequest.SetText(rpcBuilder.GetText());
			SendRpcRequest(rpcRequest, rpcResponse);
			CheckRpcResponse(rpcResponse.GetText());
		}

		/// <summary>
		/// When a local file is set, the file is uploaded first, so one call both replaces the
		/// content and checks it in.
		/// </summary>
		public void CheckInDocument(string remoteName, string comment) {
			EnsureLibrary();
			if (remoteName == null || remoteName.Length == 0) {
				throw new CodedException(908, "The remote filename you provided is invalid.");
			}
			if (localFile.GetLength() != 0) {
				UploadFile(remoteName);
			}
			// The upload above always uses RPC. Only the check-in itself follows useSoap.
			if (useSoap) {
				CheckInWithSoap(remoteName, comment, checkInType);
			} else {
				TextBuilder3 escaped = new TextBuilder3();
				EscapeBrackets(remoteName, escaped);
				rpcBuilder.SetText("method=checkin+document%3a5%2e0%2e2%2e6738&document_name=");
				rpcBuilder.AppendQuoted(GetResolvedLibraryPath());
				rpcBuilder.AppendQuoted("/");
				rpcBuilder.AppendQuoted(escaped.GetText());
				rpcBuilder.Append("&comment=");
				rpcBuilder.AppendQuoted(comment);
				rpcBuilder.Append("&keep_checked_out=false\n");
				// parseResponse is cleared so the base class does not try to parse the RPC reply.
				// CheckRpcResponse reads the raw text instead.
				parseResponse = false;
				SendRpcRequest(rpcBuilder, rpcResponse);
				CheckRpcResponse(rpcResponse.GetText());
			}
		}

		/// <summary>
		/// Builds the CheckInFile SOAP call with a full page URL: the site base plus the escaped
		/// library path and remote name.
		/// </summary>
		private void CheckInWithSoap(string remoteName, string comment, int type) {
			TextBuilder3 request = new TextBuilder3();
			TextBuilder3 pageUrl = new TextBuilder3();
			TextBuilder3 typeText = new TextBuilder3();
			typeText.AppendInt(type);
			pageUrl.SetText(base.SiteUrlBase.GetText());
			pageUrl.AppendEscaped(GetResolvedLibraryPath());
			pageUrl.Append("/");
			pageUrl.AppendEscaped(remoteName);
			ReloadCredentials();
			BuildSoapRequest("CheckInFile", request);
			SendNormalized("pageUrl", pageUrl.GetText());
			SendNormalized("comment", comment);
			// An int field cannot be null, so -1 is the value that leaves the optional CheckinType
			// out.
			if (type != -1) {
				SendNormalized("CheckinType", typeText.GetText());
			}
			SendRequestWithHeaders(base.ListsServicePath.GetText(), request.GetText());
		}

		public void CheckOutDocument(string remoteName) {
			EnsureLibrary();
			if (useSoap) {
				// The SOAP variant also passes the CheckOutToLocal flag and the LastModified
				// setting, which the RPC variant does not send.
				CheckOutWithSoap(remoteName, checkOutToLocal, lastModified.GetText());
			} else {
				TextBuilder3 escaped = new TextBuilder3();
				EscapeBrackets(remoteName, escaped);
				rpcBuilder.SetText("method=checkout+document%3a5%2e0%2e2%2e6738&document_name=");
				rpcBuilder.AppendQuoted(GetResolvedLibraryPath());
				rpcBuilder.AppendQuoted("/");
				rpcBuilder.AppendQuoted(escaped.GetText());
				parseResponse = false;
				SendRpcRequest(rpcBuilder, rpcResponse);
				CheckRpcResponse(rpcResponse.GetText());
			}
		}

		private void CheckOutWithSoap(string remoteName, bool toLocal, string modified) {
			TextBuilder3 request = new TextBuilder3();
			TextBuilder3 pageUrl = new TextBuilder3();
			pageUrl.SetText(base.SiteUrlBase.GetText());
			pageUrl.AppendEscaped(GetResolvedLibraryPath());
			pageUrl.Append("/");
			pageUrl.AppendEscaped(remoteName);
			ReloadCredentials();
			BuildSoapRequest("CheckOutFile", request);
			SendNormalized("pageUrl", pageUrl.GetText());
			SendNormalized("checkoutToLocal", toLocal ? "true" : "false");
			SendNormalized("lastmodified", modified);
			SendRequestWithHeaders(base.ListsServicePath.GetText(), request.GetText());
		}

		/// <summary>
		/// Releases a check-out through RPC.
		/// </summary>
		public void UndoCheckOut(string remoteName) {
			EnsureLibrary();
			if (remoteName.Length == 0) {
				throw new CodedException(908, "The remote filename you provided is invalid.");
			}
			TextBuilder3 escaped = new TextBuilder3();
			EscapeBrackets(remoteName, escaped);
			rpcBuilder.SetText("method=uncheckout+document%3a5%2e0%2e2%2e6738&rlsshortterm=false&document_name=");
			rpcBuilder.AppendQuoted(GetResolvedLibraryPath());
			rpcBuilder.AppendQuoted("/");
			rpcBuilder.AppendQuoted(escaped.GetText());
			parseResponse = false;
			SendRpcRequest(rpcBuilder, rpcResponse);
			CheckRpcResponse(rpcResponse.GetText());
		}

		/// <summary>
		/// Removes one document through RPC. The url_list holds a single path in brackets.
		/// </summary>
		public void DeleteDocument(string remoteName) {
			EnsureLibrary();
			if (remoteName.Length == 0) {
				throw new CodedException(908, "The remote filename you provided is invalid.");
			}
			TextBuilder3 escaped = new TextBuilder3();
			EscapeBrackets(remoteName, escaped);
			rpcBuilder.SetText("method=remove+documents%3a5%2e0%2e2%2e6738&url_list=[");
			rpcBuilder.AppendQuoted(GetResolvedLibraryPath());
			rpcBuilder.AppendQuoted("/");
			rpcBuilder.AppendQuoted(escaped.GetText());
			rpcBuilder.Append("]");
			parseResponse = false;
			SendRpcRequest(rpcBuilder, rpcResponse);
			CheckRpcResponse(rpcResponse.GetText());
		}

		/// <summary>
		/// Downloads a document to the local file, to the response body stream or to transfer
		/// events only. The URL comes from VersionURL when that is set, otherwise from the library
		/// path and remote name.
		/// </summary>
		public void DownloadFile(string remoteName) {
			EnsureLibrary();
			bool rangeSet;
			// At least one target must exist: the "DownloadDocument" file name,
			// transfer-events-only mode, a local file or a response stream.
			bool hasTarget = fileName.MatchesIgnoreCase("DownloadDocument") || allowTransferEventOnly || localFile.GetLength() != 0 || GetResponseBodyStream() != null;
			if (!hasTarget) {
				throw new CodedException(908, "The local filename you provided is invalid.");
			}
			if (remoteName.Length == 0) {
				throw new CodedException(908, "The remote filename you provided is invalid.");
			}
			ResetRequest();
			SetBufferSize(1);
			base.LoadSetting(GetUserName());
			ApplyPassword(GetPassword());
			EnsureFormCookies();
			EnsureOnlineCookies();
			rangeSet = false;
			// For example, a rangeStart of 1024 sends "bytes=1024-", which resumes from that
			// offset to the end.
			if (rangeStart > 0L) {
				base.SetHttpHeader("Range", "bytes=" + rangeStart + "-");
				rangeSet = true;
			}
			// A response stream takes priority over the local file path.
			if (GetResponseBodyStream() != null) {
				SetOutputStream(GetResponseBodyStream());
			} else {
				SetEndpointUrl(GetLibraryPath());
			}
			if (versionUrl.GetLength() == 0) {
				rpcBuilder.SetText(base.SiteUrlBase.GetText());
				// When the base scheme is 7, the file is fetched through download.aspx with the
				// whole path escaped as SourceUrl. Otherwise the path is appended directly to the
				// site base.
				if (base.GetAuthScheme() == 7) {
					rpcBuilder.Append("_layouts/download.aspx?SourceUrl=");
					rpcBuilder.AppendEscaped(GetResolvedLibraryPath() + "/" + remoteName);
				} else {
					rpcBuilder.AppendQuoted(GetResolvedLibraryPath());
					rpcBuilder.Append("/");
					rpcBuilder.AppendQuoted(remoteName);
				}
			} else {
				// A version URL replaces the built URL completely, including the site base.
				rpcBuilder.CopyFrom(versionUrl);
			}
			parseResponse = false;
			ApplyEndpoint(rpcBuilder.GetText());
			SetOuterSink(listener);
			// The finally block removes the Range header even when the transfer throws, so a
			// failed resume does not carry into later requests.
			try {
				SetHttpMethod(1);
			} finally {
				if (rangeSet) {
					base.SetHttpHeader("Range", null);
				}
			}
			// VersionURL applies to one download only. It is cleared after a download that did not
			// throw.
			if (versionUrl.GetLength() > 0) {
				versionUrl.Clear();
			}
			// Clears the endpoint file target so a later request does not write to the same local
			// path.
			SetEndpointUrl(null);
		}

		/// <summary>
		/// Queries the library through SOAP GetListItems, updates the paging state, reports each
		/// row through NotifyListItem and, when storeDocumentList is set, keeps each row for access
		/// by index.
		/// </summary>
		public void GetListItems() {
			TextBuilder3 request = new TextBuilder3();
			TextBuilder3 options = new TextBuilder3();
			EnsureLibrary();
			ReloadCredentials();
			BuildSoapRequest("GetListItems", request);
			SendNormalized("listName", GetLibraryName());
			SendNormalized("viewName", viewId.GetText());
			// A custom Query replaces the default ordering query completely.
			if (listQuery.GetLength() > 0) {
				Execute("query", listQuery.GetText());
			} else {
				Execute("query", includeOrderById ? "<Query><OrderBy><FieldRef Name=\"ID\" /></OrderBy></Query>" : "");
			}
			TextBuilder3 viewFields = new TextBuilder3();
			AppendViewFields(viewFields, rawFieldNames);
			// A ViewId selects the view's own columns, so the field list is sent only when
			// IncludeFieldsWithViewId asks for it.
			Execute("viewFields", includeFieldsWithViewId ? viewFields.GetText() : viewId.GetLength() > 0 ? "" : viewFields.GetText());
			SendNormalized("rowLimit", rowLimit.GetText());
			BuildQueryOptions(options);
			Execute("queryOptions", options.GetText());
			SendNormalized("webID", "");
			SetDeferred(true);
			// The extra path tells the base class which nodes to collect into results for the loop
			// below.
			SendRequestWithHeaders(base.ListsServicePath.GetText(), request.GetText() + "/listitems/rs:data/*/");

			TextBuilder3 position = new TextBuilder3();
			pagingId.Clear();
			// The next-page token is read before any rows are processed. For example,
			// "Paged=TRUE&p_ID=42" gives start 16, no later "&", and pagingId "42". A reply
			// without "Paged=TRUE" leaves pagingId empty.
			pagingPosition.SetText(base.SetUsername("ListItemCollectionPositionNext"));
			position.SetText(pagingPosition.GetText());
			if (position.IndexOfText("Paged=TRUE") > -1) {
				int start = position.IndexOfText("p_ID=") + 5;
				int end = position.IndexOfFrom("&", start);
				position.SetSubstring(start, end > 0 ? end : position.GetLength());
				pagingId.SetText(position.GetText());
			}
			// Stored rows are replaced only when storing is on. With it off, the lists keep
			// whatever an earlier stored call left.
			if (storeDocumentList) {
				docFileNames.ClearItems();
				docFileRefs.ClearItems();
				docCreated.ClearItems();
				docModified.ClearItems();
				docAuthors.ClearItems();
				docCheckedOutBy.ClearItems();
				docVersions.ClearItems();
				docIsFolder.ClearItems();
				documentFields.Clear();
			}
			// Resets the row selection so the DocumentField* keys read currentFields until
			// DocumentIndex is set again.
			documentIndex = -1;

			// columnNames keeps the names as configured for the caller. fieldNames holds the form
			// used to look up values in the reply.
			LineTokenizer names = new LineTokenizer(base.IncludedFields.GetText(), ",");
			ValueList fieldNames = new ValueList();
			ValueList columnNames = new ValueList();
			while (names.C()) {
				string name = names.T();
				TextBuilder3 escaped = new TextBuilder3();
				columnNames.AddItem(name);
				// When names are not raw, EscapeSpecialChars turns each name into the form used
				// for the lookup.
				if (!rawFieldNames) {
					TextBuilder3 source = new TextBuilder3();
					source.SetText(name);
					EscapeSpecialChars(source, escaped);
					fieldNames.AddItem(escaped.GetText());
				} else {
					fieldNames.AddItem(name);
				}
			}

			// The same pendingResult is read by ReadFieldValue through SetUsername, so it must be
			// set before any field is read for the row.
			for (int row = 0; row < results.aw(); row++) {
				pendingResult = results.Xy(row);
				ColumnPair rowFields = new ColumnPair();
				// Reset for each row, so after the loop it holds only the last row.
				currentFields.ClearAll();
				for (int column = 0; column < fieldNames.GetCount(); column++) {
					TextBuilder3 value = new TextBuilder3();
					TextBuilder3 key = new TextBuilder3();
					key.SetText("ows_");
					key.Append(fieldNames.GetItem(column));
					// The prefixed "ows_" attribute is tried first. The bare name is the fallback
					// when the prefixed one is empty.
					ReadFieldValue(key.GetText(), value);
					if (value.GetLength() == 0) {
						ReadFieldValue(fieldNames.GetItem(column), value);
					}
					// Empty values are skipped. Two rows can therefore have different field
					// counts, and the same index can name different fields.
					if (value.GetLength() > 0) {
						currentFields.AddPair(columnNames.GetItem(column), value.GetText());
						if (storeDocumentList) {
							rowFields.AddPair(columnNames.GetItem(column), value.GetText());
						}
					}
				}
				TextBuilder3 fileNameValue = new TextBuilder3();
				TextBuilder3 fileRef = new TextBuilder3();
				TextBuilder3 created = new TextBuilder3();
				TextBuilder3 modified = new TextBuilder3();
				TextBuilder3 editor = new TextBuilder3();
				TextBuilder3 checkoutUser = new TextBuilder3();
				TextBuilder3 version = new TextBuilder3();
				TextBuilder3 objectType = new TextBuilder3();
				// These fixed attributes are read directly, whatever IncludedFields contains.
				// NameOrTitle is the fallback file name.
				ReadFieldValue("ows_LinkFilename", fileNameValue);
				if (fileNameValue.GetLength() == 0) {
					ReadFieldValue("ows_NameOrTitle", fileNameValue);
				}
				ReadFieldValue("ows_FileRef", fileRef);
				ReadFieldValue("ows_Created_x0020_Date", created);
				ReadFieldValue("ows_Last_x0020_Modified", modified);
				ReadFieldValue("ows_Editor", editor);
				ReadFieldValue("ows_CheckoutUser", checkoutUser);
				ReadFieldValue("ows_owshiddenversion", version);
				ReadFieldValue("ows_FSObjType", objectType);
				// The row counts as a folder when FSObjType is "1", compared without regard to
				// case.
				NotifyListItem(fileNameValue.GetText(), fileRef.GetText(), created.GetText(), modified.GetText(), editor.GetText(), checkoutUser.GetText(), version.GetText(), CompareIgnoreCase(objectType.GetText(), "1") == 0);
				rawEntry.Clear();
				// Every stored list gets one entry for every row, empty or not, so all the lists
				// stay the same length and share indexes.
				if (storeDocumentList) {
					docFileNames.AddItem(fileNameValue.GetText());
					docFileRefs.AddItem(fileRef.GetText());
					docCreated.AddItem(created.GetText());
					docModified.AddItem(modified.GetText());
					docAuthors.AddItem(editor.GetText());
					docCheckedOutBy.AddItem(checkoutUser.GetText());
					docVersions.AddItem(version.GetText());
					docIsFolder.AddItem(CompareIgnoreCase(objectType.GetText(), "1") == 0 ? "True" : "False");
					documentFields.Add(rowFields);
				}
			}
		}

		/// <summary>
		/// Reads an attribute of pendingResult and drops any lookup prefix that ends with the first
		/// ";#". For example, "3;#Report.docx" becomes "Report.docx". A value that ends with that
		/// first ";#", such as "5;#", becomes empty.
		/// </summary>
		private void ReadFieldValue(string field, TextBuilder3 result) {
			TextBuilder3 separator = new TextBuilder3();
			result.SetText(base.SetUsername(field));
			separator.SetText(";#");
			int pos = result.IndexOfText(separator.GetText());
			// Only the first separator is considered. Text after a later ";#" is kept as it is.
			if (pos >= 0) {
				if (pos + separator.GetLength() == result.GetLength()) {
					result.Clear();
				} else {
					result.KeepFirst(pos + separator.GetLength());
				}
			}
		}

		/// <summary>
		/// A missing local name is accepted when a request body stream will supply the content.
		/// </summary>
		private void ValidateFileNames(string localName, string remoteName) {
			if (localName.Length == 0 && GetRequestBody() == null) {
				throw new CodedException(908, "The local filename you provided is invalid.");
			}
			if (remoteName.Length == 0) {
				throw new CodedException(908, "The remote filename you provided is invalid.");
			}
		}

		/// <summary>
		/// Must run before any operation that uses the resolved path. It throws 904 when no library
		/// is set and resolves the path at most once until SetLibrary changes the name.
		/// </summary>
		private void EnsureLibrary() {
			resolvingLibrary = true;
			base.EnsureSiteUrl();
			// EnsureSiteUrl runs first, so a missing site is reported before a missing library.
			if (libraryName.GetLength() == 0) {
				throw new CodedException(904, "No Library has been specified.");
			}
			// Same caching as GetResolvedLibraryPath. A lookup that finds nothing leaves the plain
			// library name as the path.
			if (libraryPath.GetLength() == 0) {
				ResolveLibraryPath(libraryName.GetText(), libraryPath);
				if (libraryPath.GetLength() == 0) {
					libraryPath.SetText(libraryName.GetText());
				}
			}
			resolvingLibrary = false;
		}

		/// <summary>
		/// The cached path is dropped only when the name really changes (ordinal compare), so
		/// setting the same name again keeps it and avoids a new lookup.
		/// </summary>
		public void SetLibrary(string name) {
			if (CompareOrdinal(name, libraryName.GetText()) != 0) {
				libraryPath.Clear();
				libraryName.SetText(name);
			}
		}

		/// <summary>
		/// Replaces the name without clearing libraryPath, so a path already cached for an earlier
		/// name stays in use.
		/// </summary>
		public void SetDefaultLibrary(string name) {
			libraryName.SetText(name);
		}

		/// <summary>
		/// Uses the move RPC with docopy=true, so the source stays in place.
		/// </summary>
		public void CopyDocument(string sourceName, string targetLibrary, string targetName) {
			MoveDocument(sourceName, targetLibrary, targetName, true);
		}

		/// <summary>
		/// Looks up one document by its file name through SOAP GetListItems and returns its Id and
		/// FileRef, and its document id and id URL when the reply has them. When nothing matches,
		/// it returns an empty collection.
		/// </summary>
		public ConnectionProperties<string, string> GetDocumentProperties(string remoteName) {
			TextBuilder3 request = new TextBuilder3();
			TextBuilder3 query = new TextBuilder3();
			TextBuilder3 metaInfo = new TextBuilder3();
			TextBuilder3 line = new TextBuilder3();
			TextBuilder3 options = new TextBuilder3();
			ConnectionProperties<string, string> properties = new ConnectionProperties<string, string>();
			ReloadCredentials();
			// The folder part is everything before the last '/'. Any folder found replaces
			// the subfolder setting, so it also affects later list queries.
			string folder = StringSlicer.g(remoteName, 0, remoteName.LastIndexOf("/") < 0 ? 0 : remoteName.LastIndexOf("/"));
			if (!StringUtil.vO(folder)) {
				subfolder.SetText(base.SiteUrlBase.GetText());
				subfolder.Append(GetResolvedLibraryPath());
				subfolder.Append("/");
				subfolder.Append(folder);
			}
			// Built after subfolder may have changed, so the folder found above is sent in this
			// query.
			BuildQueryOptions(options);
			query.SetText("<Query><Where><Eq><FieldRef Name='LinkFilename'/><Value Type='Text'>");
			query.Append(System.Security.SecurityElement.Escape(StringSlicer.j(remoteName, remoteName.LastIndexOf("/") + 1)));
			query.Append("</Value></Eq></Where></Query>");
			BuildSoapRequest("GetListItems", request);
			SendNormalized("listName", GetLibraryName());
			Execute("queryOptions", options.GetText());
			Execute("query", query.GetText());
			SetDeferred(true);
			// Only the data rows are collected, and only the first match is used below.
			SendRequestWithHeaders(base.ListsServicePath.GetText(), "/soap:Envelope/soap:Body/GetListItemsResponse/GetListItemsResult/listitems/rs:data/*/");
			if (results.aw() <= 0) {
				return properties;
			}
			AttributeCollection2 item = results.Xy(0);
			properties.I("Id", item.Lf("ows_ID"));
			string fileRef = item.Lf("ows_FileRef");
			if (StringUtil.tC(fileRef, ";#", false)) {
				fileRef = StringSlicer.j(fileRef, fileRef.IndexOf(";#") + 2);
			}
			properties.I("FileRef", fileRef);
			metaInfo.SetText(item.Lf("ows_MetaInfo"));
			// When MetaInfo is present it is read line by line. The document id fields are looked
			// for there instead of in their own attributes.
			if (metaInfo.GetLength() > 0) {
				LineTokenizer lines = new LineTokenizer(metaInfo.GetText(), "\r\n");
				while (lines.C()) {
					line.SetText(lines.T());
					// "_dlc_DocId:" is 11 characters long, so dropping 14 also drops the three
					// characters that follow it.
					if (line.StartsWith("_dlc_DocId:")) {
						line.KeepFirst(14);
						properties.I("DocumentId", line.GetText());
					} else if (line.StartsWith("_dlc_DocIdUrl:")) {
						line.SetSubstring(17, line.IndexOfText(", "));
						properties.I("DocumentIdUrl", line.GetText());
					}
				}
			} else {
				// Without MetaInfo, the combined attribute is split at ", ". The first part
				// becomes the URL and the second part the id.
				string docIdUrl = item.Lf("ows__dlc_DocIdUrl");
				if (!StringUtil.vO(docIdUrl) && StringUtil.tC(docIdUrl, ", ", false)) {
					string[] parts = StringUtil.UX(docIdUrl, ", ");
					properties.I("DocumentIdUrl", parts[0]);
					properties.I("DocumentId", parts[1]);
				}
			}
			return properties;
		}

		/// <summary>
		/// Replaces versions with the document's version history from the versions service and
		/// reports each entry through NotifyVersion in reply order.
		/// </summary>
		public void GetVersions(string remoteName) {
			TextBuilder3 request = new TextBuilder3();
			TextBuilder3 path = new TextBuilder3();
			EnsureLibrary();
			versions.Clear();
			ReloadCredentials();
			BuildSoapRequest("GetVersions", request);
			// A "/" is added only when the resolved path lacks one, so "Docs" and "Docs/" both
			// give "Docs/" plus the name.
			path.SetText(GetResolvedLibraryPath());
			if (!path.EndsWith("/")) {
				path.Append("/");
			}
			path.AppendQuoted(remoteName);
			SendNormalized("fileName", path.GetText());
			SetDeferred(true);
			// Two result paths are separated by ";" and passed together to the base class.
			SendRequestWithHeaders(VersionsServicePath.GetText(), request.GetText() + "/results;" + request.GetText() + "/results/result");
			for (int index = 0; index < results.aw(); index++) {
				ListInfo info = new ListInfo();
				pendingResult = results.Xy(index);
				info.SetLabel(base.SetUsername("version"));
				info.SetValue(base.SetUsername("url"));
				info.SetTitle(base.SetUsername("createdBy"));
				info.SetName(base.SetUsername("comments"));
				info.SetSummary(base.SetUsername("createdRaw"));
				info.SetVersion(((SoapRequestHandler)this).GetFirstCharCode(base.SetUsername("size")));
				versions.Add(info);
				NotifyVersion(info.GetName(), info.GetTitle(), info.GetSummary(), info.GetVersion(), info.GetValue(), info.GetLabel());
			}
		}

		/// <summary>
		/// The name goes into url_list bracket-escaped but without the library path, unlike the
		/// other RPC calls. Hidden documents and link information are requested.
		/// </summary>
		public void GetDocsMetaInfo(string documentName) {
			EnsureLibrary();
			TextBuilder3 escaped = new TextBuilder3();
			if (base.StringLength(documentName) == 0) {
				throw new CodedException(908, "The document name you provided is invalid.");
			}
			EscapeBrackets(documentName, escaped);
			rpcBuilder.SetText("method=getDocsMetaInfo:");
			rpcBuilder.Append("&url_list=[");
			rpcBuilder.Append(escaped.GetText());
			rpcBuilder.Append("]");
			rpcBuilder.Append("&listHiddenDocs=true&listLinkInfo=true");
			rpcBuilder.Append("\n");
			rpcRequest.SetText(rpcBuilder.GetText());
			parseResponse = false;
			SendRpcRequest(rpcRequest, rpcResponse);
			CheckRpcResponse(rpcResponse.GetText());
		}

		/// <summary>
		/// The reply stays in rpcResponse. It is not passed to CheckRpcResponse and parseResponse
		/// is not cleared here.
		/// </summary>
		public void GetDocument(string documentName) {
			EnsureLibrary();
			TextBuilder3 escaped = new TextBuilder3();
			if (base.StringLength(documentName) == 0) {
				throw new CodedException(908, "The document name you provided is invalid.");
			}
			EscapeBrackets(documentName, escaped);
			rpcBuilder.SetText("method=get document:");
			rpcBuilder.Append("&service_name=/");
			rpcBuilder.Append("&document_name=");
			rpcBuilder.AppendEscaped(GetResolvedLibraryPath());
			rpcBuilder.Append("/");
			rpcBuilder.AppendEscaped(escaped.GetText());
			rpcBuilder.Append("&get_option=none");
			rpcBuilder.Append("\n");
			rpcRequest.SetText(rpcBuilder.GetText());
			SendRpcRequest(rpcRequest, rpcResponse);
		}

		/// <summary>
		/// Moves or copies a document within the current library or into another one.
		/// rename_option=findbacklinks is sent with it.
		/// </summary>
		private void MoveDocument(string sourceName, string targetLibrary, string targetName, bool copy) {
			EnsureLibrary();
			TextBuilder3 oldUrl = new TextBuilder3();
			TextBuilder3 newUrl = new TextBuilder3();
			TextBuilder3 escapedSource = new TextBuilder3();
			TextBuilder3 escapedTarget = new TextBuilder3();
			if (base.StringLength(sourceName) == 0) {
				throw new CodedException(908, "The document name you provided is invalid.");
			}
			if (base.StringLength(targetName) == 0) {
				throw new CodedException(908, "The new document name you provided is invalid.");
			}
			EscapeBrackets(sourceName, escapedSource);
			oldUrl.SetText(GetResolvedLibraryPath());
			oldUrl.Append("/");
			oldUrl.Append(escapedSource.GetText());
			// A null or empty target keeps the current library. Otherwise the target is either
			// used as given or resolved like a library name, depending on resolveLibraryNames.
			if (targetLibrary == null || targetLibrary.Length == 0) {
				newUrl.SetText(GetResolvedLibraryPath());
			} else if (!resolveLibraryNames) {
				newUrl.SetText(targetLibrary);
			} else {
				// A target that does not resolve is used as given, the same fallback EnsureLibrary
				// uses.
				TextBuilder3 resolved = new TextBuilder3();
				ResolveLibraryPath(targetLibrary, resolved);
				if (resolved.GetLength() == 0) {
					resolved.SetText(targetLibrary);
				}
				newUrl.SetText(resolved.GetText());
			}
			EscapeBrackets(targetName, escapedTarget);
			newUrl.Append("/");
			newUrl.Append(escapedTarget.GetText());
			rpcBuilder.SetText("method=move+document%3a5%2e0%2e2%2e6738");
			rpcBuilder.Append("&service_name=/");
			rpcBuilder.Append("&oldUrl=");
			rpcBuilder.AppendQuoted(oldUrl.GetText());
			rpcBuilder.Append("&newUrl=");
			rpcBuilder.AppendQuoted(newUrl.GetText());
			rpcBuilder.Append("&url_list=[]");
			rpcBuilder.Append("&rename_option=findbacklinks");
			rpcBuilder.Append("&docopy=");
			rpcBuilder.Append(copy ? "true" : "false");
			rpcRequest.SetText(rpcBuilder.GetText());
			parseResponse = false;
			SendRpcRequest(rpcRequest, rpcResponse);
			CheckRpcResponse(rpcResponse.GetText());
		}

		/// <summary>
		/// Writes the folder path of the named library into result. Lookup mode asks the list
		/// collection for it, while the other mode copies the name with some characters removed.
		/// </summary>
		private void ResolveLibraryPath(string name, TextBuilder3 result) {
			if (resolveLibraryNames) {
				TextBuilder3 request = new TextBuilder3();
				TextBuilder3 title = new TextBuilder3();
				TextBuilder3 viewUrl = new TextBuilder3();
				TextBuilder3 library = new TextBuilder3();
				TextBuilder3 remainder = new TextBuilder3();
				library.SetText(name);
				// A name with a slash is split so that only the part before it is looked up. For
				// example, "Docs/Sub" resolves "Docs", and "/Sub" is appended to the path found.
				int slash = library.IndexOfText("/");
				if (slash != -1) {
					remainder.SetText(name);
					library.SetSubstring(0, slash);
					remainder.KeepFirst(slash);
				}
				ReloadCredentials();
				BuildSoapRequest("GetListCollection", request);
				SetDeferred(true);
				SendRequestWithHeaders(base.ListsServicePath.GetText(), request.GetText() + "/Lists/*/");
				// Only lists whose default view URL contains "/Forms/" can match. The first list
				// whose title or folder name equals the library name wins.
				for (int index = 0; index < results.aw(); index++) {
					pendingResult = results.Xy(index);
					viewUrl.SetText(base.SetUsername("DefaultViewUrl"));
					title.SetText(base.SetUsername("Title"));
					// Cuts the URL before the last "/Forms/" and keeps what follows the last "/".
					// For example, "/sites/a/Shared Documents/Forms/AllItems.aspx" gives "Shared
					// Documents".
					if (viewUrl.IndexOfText("/Forms/") > 0) {
						viewUrl.SetSubstring(0, viewUrl.LastIndexOfText("/Forms/"));
						viewUrl.KeepFirst(viewUrl.LastIndexOfText("/") + 1);
					} else {
						viewUrl.Clear();
					}
					if (viewUrl.GetLength() > 0 && (title.Matches(library.GetText()) || viewUrl.Matches(library.GetText()))) {
						result.SetText(viewUrl.GetText());
						break;
					}
				}
				// The remainder is appended only when a list matched, so an unmatched name leaves
				// the result as the caller left it.
				if (remainder.GetLength() > 0 && result.GetLength() > 0) {
					result.Append(remainder.GetText());
				}
				// Sets the timeout again from GetTimeoutTicks after the lookup request.
				SetTimeout((int)GetTimeoutTicks());
			} else {
				// Without lookup, only characters from 1 through 128 are kept. For example,
				// "Berichte ü" loses the ü (code 252) and keeps the trailing space.
				TextBuilder3 source = new TextBuilder3();
				result.Clear();
				source.SetText(name);
				for (int index = 0; index < source.GetLength(); index++) {
					char current = source.CharAt(index);
					if (current > '\0' && current <= 128) {
						result.AppendChar(current);
					}
				}
			}
		}

		/// <summary>
		/// Builds the queryOptions XML from the Subfolder, paging and Scope settings. Any setting
		/// that is empty adds no element.
		/// </summary>
		private void BuildQueryOptions(TextBuilder3 options) {
			options.SetText("<QueryOptions>");
			if (subfolder.GetLength() > 0) {
				TextBuilder3 folder = new TextBuilder3();
				// A subfolder that begins with the library name has that prefix replaced by the
				// resolved path. For example, "Docs/Reports" with "Docs" resolved to "Shared
				// Documents" gives "Shared Documents/Reports".
				if (subfolder.StartsWith(GetLibraryName()) && resolveLibraryNames) {
					TextBuilder3 rest = new TextBuilder3();
					rest.Append(subfolder.GetText());
					rest.KeepFirst(GetLibraryName().Length);
					folder.Append(GetResolvedLibraryPath());
					folder.Append(rest.GetText());
				} else {
					folder.SetText(subfolder.GetText());
				}
				options.Append("<Folder>");
				NormalizeValue(folder);
				options.Append(folder.GetText());
				options.Append("</Folder>");
			}
			// The raw position token is sent, so a page set through PagingId or left by the last
			// GetListItems continues from there.
			if (pagingPosition.GetLength() > 0) {
				options.Append("<Paging ListItemCollectionPositionNext=\"");
				options.AppendUnquoted(pagingPosition.GetText());
				options.Append("\" />");
			}
			if (viewScope.GetLength() > 0) {
				options.Append("<ViewAttributes Scope=\"");
				options.Append(viewScope.GetText());
				options.Append("\" />");
			}
			options.Append("</QueryOptions>");
		}

		/// <summary>
		/// An index out of range, including a negative one, gives an empty string instead of an
		/// exception.
		/// </summary>
		private string GetIndexedItem(ValueList list, KeyValueSetting setting) {
			int index = setting.GetIndex();
			if (index >= 0 && index < list.GetCount()) {
				return list.GetItem(index);
			}
			return "";
		}

		/// <summary>
		/// A bare setting, which has no value, reads the current value. A setting with a value
		/// assigns it and returns "". Keys this class does not handle go to the base class.
		/// </summary>
		protected internal override string ReadConfigValue(KeyValueSetting setting) {
			if (setting.KeyEquals("RowLimit")) {
				if (setting.IsBare()) {
					return rowLimit.GetText();
				}
				rowLimit.SetText(setting.GetRawValue());
			} else if (setting.KeyEquals("RawEntry")) {
				if (setting.IsBare()) {
					return rawEntry.GetText();
				}
				rawEntry.SetText(setting.GetRawValue());
			} else if (setting.KeyEquals("Subfolder")) {
				if (setting.IsBare()) {
					return subfolder.GetText();
				}
				subfolder.SetText(setting.GetRawValue());
			} else if (setting.KeyEquals("DocMetaInfo")) {
				if (setting.IsBare()) {
					return docMetaInfo.GetText();
				}
				docMetaInfo.SetText(setting.GetRawValue());
			} else if (setting.KeyEquals("DocComment")) {
				if (setting.IsBare()) {
					return docComment.GetText();
				}
				docComment.SetText(setting.GetRawValue());
			} else if (setting.KeyEquals("PagingId")) {
				if (setting.IsBare()) {
					return pagingId.GetText();
				}
				// Goes through StringLength so that pagingPosition is rebuilt to match the new id.
				StringLength(setting.GetRawValue());
			} else if (setting.KeyEquals("Scope")) {
				if (setting.IsBare()) {
					return viewScope.GetText();
				}
				viewScope.SetText(setting.GetRawValue());
			} else if (setting.KeyEquals("VersionURL")) {
				if (setting.IsBare()) {
					return versionUrl.GetText();
				}
				versionUrl.SetText(setting.GetValue());
			} else if (setting.KeyEquals("ResolveLibraryNames")) {
				if (setting.IsBare()) {
					return "" + resolveLibraryNames;
				}
				resolveLibraryNames = setting.ValueAsBool();
			} else if (setting.KeyEquals("LibraryName")) {
				// Reading resolves the library first and returns the path. Assigning writes
				// libraryPath directly and leaves the library name as it is.
				if (setting.IsBare()) {
					EnsureLibrary();
					return libraryPath.GetText();
				}
				libraryPath.SetText(setting.GetValue());
			} else if (setting.KeyEquals("ViewId")) {
				if (setting.IsBare()) {
					return viewId.GetText();
				}
				viewId.SetText(setting.GetRawValue());
			} else if (setting.KeyEquals("UseSOAP")) {
				if (setting.IsBare()) {
					return "" + useSoap;
				}
				useSoap = setting.ValueAsBool();
			} else if (setting.KeyEquals("CheckInType")) {
				if (setting.IsBare()) {
					return "" + checkInType;
				}
				checkInType = setting.ValueAsInt();
			} else if (setting.KeyEquals("CheckOutToLocal")) {
				if (setting.IsBare()) {
					return "" + checkOutToLocal;
				}
				checkOutToLocal = setting.ValueAsBool();
			} else if (setting.KeyEquals("LastModified")) {
				if (setting.IsBare()) {
					return lastModified.GetText() ?? "";
				}
				lastModified.SetText(setting.GetValue());
			} else if (setting.KeyEquals("StoreDocumentList")) {
				if (setting.IsBare()) {
					return "" + storeDocumentList;
				}
				storeDocumentList = setting.ValueAsBool();
			} else if (setting.KeyEquals("DocumentCount")) {
				if (setting.IsBare()) {
					return "" + docFileNames.GetCount();
				}
			} else if (setting.KeyEquals("DocumentIndex")) {
				if (setting.IsBare()) {
					return "" + documentIndex;
				}
				documentIndex = setting.ValueAsInt();
			} else if (setting.KeyEquals("DocumentFileName")) {
				if (setting.IsBare()) {
					return GetIndexedItem(docFileNames, setting);
				}
			} else if (setting.KeyEquals("DocumentFileReference")) {
				if (setting.IsBare()) {
					return GetIndexedItem(docFileRefs, setting);
				}
			} else if (setting.KeyEquals("DocumentCreated")) {
				if (setting.IsBare()) {
					return GetIndexedItem(docCreated, setting);
				}
			} else if (setting.KeyEquals("DocumentModified")) {
				if (setting.IsBare()) {
					return GetIndexedItem(docModified, setting);
				}
			} else if (setting.KeyEquals("DocumentAuthor")) {
				if (setting.IsBare()) {
					return GetIndexedItem(docAuthors, setting);
				}
			} else if (setting.KeyEquals("DocumentCheckedOutBy")) {
				if (setting.IsBare()) {
					return GetIndexedItem(docCheckedOutBy, setting);
				}
			} else if (setting.KeyEquals("DocumentSourceControlVersion")) {
				if (setting.IsBare()) {
					return GetIndexedItem(docVersions, setting);
				}
			} else if (setting.KeyEquals("DocumentIsFolder")) {
				if (setting.IsBare()) {
					return GetIndexedItem(docIsFolder, setting);
				}
			} else if (setting.KeyEquals("IncludeOrderById")) {
				if (setting.IsBare()) {
					return "" + includeOrderById;
				}
				includeOrderById = setting.ValueAsBool();
			} else if (setting.KeyEquals("DocumentFieldCount")) {
				// The three DocumentField* keys read from the current row while DocumentIndex is
				// negative, and otherwise from the stored row at that index. An index past the
				// stored rows gives "0" or "".
				if (setting.IsBare()) {
					if (documentIndex < 0) {
						return "" + currentFields.GetCount();
					}
					if (documentFields.U() > documentIndex) {
						return "" + ((ColumnPair)documentFields.q(documentIndex)).GetCount();
					}
					return "0";
				}
			} else if (setting.KeyEquals("DocumentFieldName")) {
				if (setting.IsBare()) {
					if (documentIndex < 0) {
						return currentFields.GetLeftValue(setting.GetIndex());
					}
					if (documentFields.U() > documentIndex) {
						ColumnPair fields = (ColumnPair)documentFields.q(documentIndex);
						return fields.GetLeftValue(setting.GetIndex());
					}
					return "";
				}
			} else if (setting.KeyEquals("DocumentFieldValue")) {
				// This key has no IsBare check, so it returns a value whether or not a value was
				// given.
				if (documentIndex < 0) {
					return currentFields.GetRightValue(setting.GetIndex());
				}
				if (documentFields.U() > documentIndex) {
					ColumnPair fields = (ColumnPair)documentFields.q(documentIndex);
					return fields.GetRightValue(setting.GetIndex());
				}
				return "";
			} else if (setting.KeyEquals("Query")) {
				if (setting.IsBare()) {
					return listQuery.GetText();
				}
				listQuery.SetText(setting.GetValue());
			} else if (setting.KeyEquals("GetDocsMetaInfo")) {
				if (!setting.IsBare()) {
					GetDocsMetaInfo(setting.GetValue());
				}
			} else if (setting.KeyEquals("GetDocument")) {
				if (!setting.IsBare()) {
					GetDocument(setting.GetValue());
				}
			} else if (setting.KeyEquals("IncludeFieldsWithViewId")) {
				if (setting.IsBare()) {
					return "" + includeFieldsWithViewId;
				}
				includeFieldsWithViewId = setting.ValueAsBool();
			} else if (setting.KeyEquals("AllowTransferEventOnly")) {
				if (setting.IsBare()) {
					return "" + allowTransferEventOnly;
				}
				allowTransferEventOnly = setting.ValueAsBool();
			} else {
				return base.ReadConfigValue(setting);
			}
			return "";
		}

		/// <summary>
		/// Forwards a list row to the listener. Without a listener the row is dropped.
		/// </summary>
		public void NotifyListItem(string name, string fileRef, string created, string modified, string editor, string checkoutUser, string version, bool isFolder) {
			if (listener != null) {
				listener.OnDocumentBegin(name, fileRef, created, modified, editor, checkoutUser, version, isFolder);
			}
		}

		/// <summary>
		/// Forwards one version entry to the listener. Without a listener the entry is dropped.
		/// </summary>
		public void NotifyVersion(string comments, string createdBy, string url, long size, string created, string rawCreated) {
			if (listener != null) {
				listener.OnDocumentProgress(comments, createdBy, url, size, created, rawCreated);
			}
		}
	}
}
