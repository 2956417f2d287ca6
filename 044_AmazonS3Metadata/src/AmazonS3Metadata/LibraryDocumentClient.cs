/*
 * Runs document-library operations against a remote site over two channels. Form-encoded RPC
 * bodies are posted either to hub's value or to hua's value plus _vti_bin/_vti_aut/author.dll;
 * they cover upload, check-in/out, undo, delete, move, folder and metadata requests. SOAP calls
 * handle list lookup, versions, document IDs and optional check-in/out. Every public operation
 * except GetDocumentId first runs EnsureLibrary, which needs a library name from SetLibraryName
 * and caches the resolved path in libraryPath. Most RPC replies go through CheckResponse, which
 * records status and turns a msg= line into a ClientException. Settings and per-document results
 * are read and written by name through ReadRequestParameter.
 */
using System;
using System.Windows.Forms;
using AmazonS3Metadata;

namespace AmazonS3Metadata
{
	internal class LibraryDocumentClient : DirectoryServiceBase
	{
		/// <summary>
		/// Set only when the owner passed to the constructor implements IDocumentListener;
		/// otherwise it stays null and NotifyListener does nothing.
		/// </summary>
		private IDocumentListener listener = null;
		private TextBuffer libraryName = new TextBuffer();
		private TextBuffer rawEntry = new TextBuffer();
		private TextBuffer subfolder = new TextBuffer();
		private TextBuffer pagingId = new TextBuffer();
		private TextBuffer scope = new TextBuffer();
		private TextBuffer docMetaInfo = new TextBuffer();
		private TextBuffer docComment = new TextBuffer();
		private TextBuffer rowLimit = new TextBuffer();
		/// <summary>
		/// Cached resolved path for libraryName. SetLibraryName empties it when the name changes,
		/// and EnsureLibrary or GetLibraryPath fill it on demand. The LibraryName parameter can
		/// also write it directly.
		/// </summary>
		private TextBuffer libraryPath = new TextBuffer();
		private TextBuffer viewId = new TextBuffer();
		private TextBuffer lastModified = new TextBuffer();
		private TextBuffer query = new TextBuffer();
		/// <summary>
		/// Built only by ApplyPagingId, and emitted by BuildQueryOptions as the Paging element's
		/// ListItemCollectionPositionNext attribute.
		/// </summary>
		private TextBuffer pagingQuery = new TextBuffer();
		/// <summary>
		/// One ListItemInfo per result row of the latest LoadVersions, read back by index through
		/// the GetVersion getters.
		/// </summary>
		private ObjectList versions = new ObjectList();
		/// <summary>
		/// StringListPair entries selected by documentIndex in the DocumentField* parameters; a
		/// negative index uses the top-level fields pair instead.
		/// </summary>
		private ObjectList documentFields = new ObjectList();
		private TextBuffer response = new TextBuffer();
		/// <summary>
		/// requestBody and buffer are reused by every request builder below rather than allocated
		/// per call.
		/// </summary>
		private TextBuffer requestBody = new TextBuffer();
		private TextBuffer buffer = new TextBuffer();
		private TextBuffer documentId = new TextBuffer();
		private TextBuffer remoteFile = new TextBuffer();
		/// <summary>
		/// When set, DownloadDocument fetches this URL instead of building one from the library
		/// path.
		/// </summary>
		private TextBuffer versionUrl = new TextBuffer();
		private TextBuffer localFile = new TextBuffer();
		/// <summary>
		/// These eight lists are read with the same index through the Document* parameters; each is
		/// bounds-checked on its own and yields "" when out of range.
		/// </summary>
		private StringList documentFileNames = new StringList();
		private StringList documentFileReferences = new StringList();
		private StringList documentCreated = new StringList();
		private StringList documentModified = new StringList();
		private StringList documentAuthors = new StringList();
		private StringList documentCheckedOutBy = new StringList();
		private StringList documentVersions = new StringList();
		private StringList documentIsFolder = new StringList();
		private StringListPair fields = new StringListPair();
		private bool checkOutToLocal;
		private bool useSoap;
		private bool includeOrderById;
		private bool includeFieldsWithViewId;
		private bool allowTransferEventOnly;
		/// <summary>
		/// -1 means CheckInViaSoap sends no CheckinType element.
		/// </summary>
		private int checkInType;
		private int documentIndex;
		/// <summary>
		/// Consumed by the next SendRpcRequest, which attaches a file only while this is true and
		/// then resets it.
		/// </summary>
		private bool sendFile;
		private bool resolveLibraryNames;
		private bool isListing;
		private bool storeDocumentList;
		private int status;
		/// <summary>
		/// A positive value makes DownloadDocument send a Range header starting at that byte.
		/// </summary>
		private long resumeOffset;
		/// <summary>
		/// True while EnsureLibrary is resolving the library.
		/// </summary>
		public bool isResolvingLibrary;
		public LibraryDocumentClient(object owner) : this(owner, null)
		{
		}

		/// <summary>
		/// ResetState runs first. The five settings assigned after it are not touched by
		/// ResetState, so they are set once here and survive later resets. docMetaInfo, docComment,
		/// rowLimit, lastModified, localFile, versionUrl and libraryPath are also left alone by
		/// ResetState.
		/// </summary>
		public LibraryDocumentClient(object owner, object config) : base(config)
		{
			if (owner is IDocumentListener)
			{
				listener = (IDocumentListener)owner;
			}
			ResetState();
			resolveLibraryNames = true;
			checkOutToLocal = false;
			useSoap = false;
			checkInType = -1;
			storeDocumentList = false;
		}

		public int GetVersionCount()
		{
			int count = versions.e();
			return count;
		}

		/// <summary>
		/// Reads the versions entry at index as loaded by LoadVersions; the other GetVersion
		/// getters work the same way on other ListItemInfo properties.
		/// </summary>
		public string GetVersionLabel(int index)
		{
			string s = ((ListItemInfo)versions.f(index)).GetName();
			return s;
		}

		public string GetVersionUrl(int index)
		{
			string s = ((ListItemInfo)versions.f(index)).GetTitle();
			return s;
		}

		public string GetVersionCreatedBy(int index)
		{
			string s = ((ListItemInfo)versions.f(index)).GetDescription();
			return s;
		}

		public int GetVersionSize(int index)
		{
			int size = ((ListItemInfo)versions.f(index)).GetIndex();
			return size;
		}

		public string GetVersionCreated(int index)
		{
			string s = ((ListItemInfo)versions.f(index)).GetValue();
			return s;
		}

		public string GetVersionComments(int index)
		{
			string s = ((ListItemInfo)versions.f(index)).GetExtra();
			return s;
		}

		public string GetRemoteFileName()
		{
			string s = remoteFile.x();
			return s;
		}

		/// <summary>
		/// Returns the same remoteFile value as GetRemoteFileName. PutDocument passes it to
		/// ValidateFileNames and uses it as the source of a default remote name.
		/// </summary>
		public string GetRemoteFilePath()
		{
			string s = remoteFile.x();
			return s;
		}

		private string GetLibraryName()
		{
			string s = libraryName.x();
			return s;
		}

		/// <summary>
		/// Resolves lazily with the same steps as EnsureLibrary. If ResolveLibraryPath leaves
		/// libraryPath with V() of 0, for example when no list matches, the library name itself is
		/// used as the path.
		/// </summary>
		private string GetLibraryPath()
		{
			string s;
			if (libraryPath.V() == 0)
			{
				ResolveLibraryPath(libraryName.x(), libraryPath);
				if (libraryPath.V() == 0)
				{
					libraryPath.f(libraryName.x());
				}
			}
			s = libraryPath.x();
			return s;
		}

		public void SetRemoteFileName(string file)
		{
			remoteFile.f(file);
		}

		public void SetLocalFileName(string url)
		{
			localFile.f(url);
		}

		/// <summary>
		/// Has three cases. An id with V() of 0 empties the paging query. With an existing query,
		/// the value after "p_ID=" is replaced by the new id; the +5 is that key's length.
		/// Otherwise a fresh "Paged=TRUE&amp;p_ID=" plus id is built.
		/// </summary>
		public void ApplyPagingId(string id)
		{
			pagingId.f(id);
			if (pagingId.V() == 0)
			{
				pagingQuery.B();
			}
			else if (pagingQuery.V() > 0)
			{
				TextBuffer rest = new TextBuffer();
				int start = pagingQuery.Cf("p_ID=") + 5;
				rest.f(pagingQuery.x());
				pagingQuery.j(0, start);
				pagingQuery.u(id);
				// Any text from the next "&" after the id position, such as further query keys, is
				// appended back after the new id.
				int end = rest.H("&", start);
				if (end > 0)
				{
					rest.M(end);
					pagingQuery.u(rest.x());
				}
			}
			else
			{
				pagingQuery.u("Paged=TRUE&p_ID=");
				pagingQuery.u(id);
			}
		}

		/// <summary>
		/// Resets per-request state after the base reset. libraryName is emptied, so EnsureLibrary
		/// throws 904 until a library is set again.
		/// </summary>
		public override void ResetState()
		{
			base.ResetState();
			remoteFile.B();
			documentId.f("");
			libraryName.f("");
			rawEntry.f("");
			subfolder.f("");
			pagingId.f("");
			scope.f("");
			versions.Clear();
			documentFields.Clear();
			fields.ClearLists();
			response.f("");
			requestBody.f("");
			buffer.f("");
			viewId.f("");
			query.f("");
			pagingQuery.B();
			documentFileNames.G();
			documentFileReferences.G();
			documentCreated.G();
			documentModified.G();
			documentAuthors.G();
			documentCheckedOutBy.G();
			documentVersions.G();
			documentIsFolder.G();
			sendFile = false;
			includeOrderById = true;
			isListing = false;
			includeFieldsWithViewId = false;
			allowTransferEventOnly = false;
			isResolvingLibrary = false;
			status = 0;
			resumeOffset = 0L;
			documentIndex = -1;
			// htt gets the default comma-separated list of seven field names.
			htt.f("LinkFilename,Created Date,Last Modified,Editor,CheckoutUser,owshiddenversion,FSObjType");
		}

		/// <summary>
		/// Rejects a response for which H returns 0 with error 909. Otherwise it scans the decoded
		/// text twice.
		/// </summary>
		private void CheckResponse(string resp)
		{
			if (H(resp) == 0)
			{
				throw new ClientException(909, "Request error, empty http response.");
			}
			else
			{
				string decoded = ResponseDecoder.Jl(resp);
				TextBuffer message = new TextBuffer();
				message.f(decoded);
				TextBuffer statusText = new TextBuffer();
				statusText.f(decoded);
				// The +11 skips the length of "<li>status=". Because the test is > 0, a marker at
				// position 0 is not picked up and status becomes 0.
				int statusPos = statusText.Cf("<li>status=");
				if (statusPos > 0)
				{
					statusText.j(statusPos + 11, statusText.B('\n', statusPos));
					this.status = statusText.G();
				}
				else
				{
					this.status = 0;
				}

				// Status is recorded before this check, so it also holds the value from a response
				// that then throws here. The +4 skips "msg=".
				int msgPos = message.Cf("msg=");
				if (msgPos > 0)
				{
					message.j(msgPos + 4, message.B('\n', msgPos));
					throw new ClientException(909, message.x());
				}
			}
		}

		/// <summary>
		/// Prepares the connection, sends the request text, and copies the reply into result. When
		/// sendFile is set, the upload source is remoteFile when it has content, otherwise f().
		/// </summary>
		private void SendRpcRequest(TextBuffer request, TextBuffer result)
		{
			V();
			Rw(1);
			f(x());
			B(l());
			T("application/x-vermeer-urlencoded");
			// The vermeer content type is sent both as the content type and as the
			// X-Vermeer-Content-Type header.
			e("X-Vermeer-Content-Type", "application/x-vermeer-urlencoded");
			x(0);
			ma();
			mN();
			if (sendFile)
			{
				if (remoteFile.V() > 0)
				{
					Ry(GetRemoteFileName());
					RG(false);
				}
				else if (f() != null)
				{
					RH(f());
					RG(false);
				}
			}

			B(request.T());
			if (hub.V() > 0)
			{
				y(hub.x());
				Z(2);
			}
			else
			{
				TextBuffer url = new TextBuffer();
				url.f(hua.x());
				url.u("_vti_bin/_vti_aut/author.dll");
				y(url.x());
				Z(2);
			}

			result.f(x());
			// Reset after each send so a file goes only with the PutDocument request that asked
			// for it.
			sendFile = false;
		}

		/// <summary>
		/// Brackets delimit lists in the RPC bodies, such as document=[...;meta_info=[...]], so
		/// each '[' or ']' in a name gets a backslash unless the input character before it is
		/// already one. For example, "a[1]" becomes "a\[1\]".
		/// </summary>
		private void EscapeBrackets(string s, TextBuffer escaped)
		{
			int length = H(s);
			for (int i = 0; i < length; i++)
			{
				char c = s[i];
				if (c == '[' || c == ']')
				{
					char lastC = i > 0 ? s[i - 1] : '\0';
					if (lastC != '\\')
					{
						escaped.W('\\');
					}
				}

				escaped.W(c);
			}
		}

		/// <summary>
		/// Uploads with put_option=overwrite. The body carries the library path, the
		/// bracket-escaped name, meta_info from docMetaInfo and the comment from docComment.
		/// </summary>
		public void PutDocument(string filename)
		{
			TextBuffer name = new TextBuffer();
			name.f(filename);
			EnsureLibrary();
			ValidateFileNames(GetRemoteFilePath(), filename);
			if (name.V() == 0)
			{
				name.f(GetRemoteFilePath());
				// The later of the last '\\' and the last '/' decides where the default name
				// starts.
				int backslash = name.Cx('\\');
				int slash = name.Cx('/');
				if (backslash != -1 && backslash > slash)
				{
					name.Cg(backslash + 1);
				}
				else if (slash != -1)
				{
					name.Cg(slash + 1);
				}
			}

			// Tells SendRpcRequest to attach the file for this request only.
			sendFile = true;
			TextBuffer escaped = new TextBuffer();
			EscapeBrackets(name.x(), escaped);
			buffer.f("method=put+document%3a5%2e0%2e2%2e6738&service_name=&document=[document_name=");
			buffer.Cd(GetLibraryPath());
			buffer.u("/");
			buffer.Cd(escaped.x());
			buffer.u(";meta_info=[");
			buffer.Cd(docMetaInfo.x());
			buffer.u("]]&put_option=overwrite&comment=");
			buffer.Cd(docComment.x());
			buffer.u("&keep_checked_out=false\n");
			requestBody.f(buffer.x());
			SendRpcRequest(requestBody, response);
			CheckResponse(response.x());
		}

		/// <summary>
		/// Creates one folder under the library and marks it browsable and scriptable. No
		/// CheckResponse follows, so a msg= line in the reply does not throw, and status is not
		/// updated.
		/// </summary>
		public void CreateFolder(string folder)
		{
			EnsureLibrary();
			if (H(folder) <= 0)
			{
				throw new ClientException(903, "The folder name you provided was invalid.");
			}
			else
			{
				TextBuffer escaped = new TextBuffer();
				EscapeBrackets(folder, escaped);
				buffer.B();
				buffer.u("method=create+url-directories%3a5%2e0%2e2%2e6738&urldirs=[[url=");
				buffer.Cd(GetLibraryPath());
				buffer.u("/");
				buffer.Cd(escaped.x());
				buffer.u(";meta_info=[vti_isbrowsable;BR|true;");
				buffer.u("vti_isscriptable;BR|true]]]");
				requestBody.f(buffer.x());
				SendRpcRequest(requestBody, response);
			}
		}

		/// <summary>
		/// If remoteFile has content, the file is uploaded through PutDocument before the check-in.
		/// The check-in then goes through SOAP or RPC according to useSoap, which is set by the
		/// UseSOAP parameter.
		/// </summary>
		public void CheckInDocument(string filename, string comment)
		{
			EnsureLibrary();
			if (filename == null || filename.Length == 0)
			{
				throw new ClientException(908, "The remote filename you provided is invalid.");
			}
			else
			{
				if (remoteFile.V() != 0)
				{
					PutDocument(filename);
				}

				if (useSoap)
				{
					CheckInViaSoap(filename, comment, checkInType);
				}
				else
				{
					TextBuffer escaped = new TextBuffer();
					EscapeBrackets(filename, escaped);
					buffer.f("method=checkin+document%3a5%2e0%2e2%2e6738&document_name=");
					buffer.Cd(GetLibraryPath());
					buffer.u("/");
					buffer.Cd(escaped.x());
					buffer.u("&comment=");
					buffer.Cd(comment);
					buffer.u("&keep_checked_out=false\n");
					hsx = false;
					SendRpcRequest(buffer, response);
					CheckResponse(response.x());
				}
			}
		}

		/// <summary>
		/// Builds pageUrl from hua's value, the library path and the name, without bracket
		/// escaping, because this is not an RPC list body.
		/// </summary>
		private void CheckInViaSoap(string name, string comment, int type)
		{
			TextBuffer soapPath = new TextBuffer();
			TextBuffer pageUrl = new TextBuffer();
			TextBuffer typeText = new TextBuffer();
			typeText.l(type);
			pageUrl.f(hua.x());
			pageUrl.Cd(GetLibraryPath());
			pageUrl.u("/");
			pageUrl.Cd(name);
			N();
			D("CheckInFile", soapPath);
			B("pageUrl", pageUrl.x());
			B("comment", comment);
			if (type != -1)
			{
				B("CheckinType", typeText.x());
			}

			V(b.x(), soapPath.x());
		}

		/// <summary>
		/// The SOAP path sends checkOutToLocal and lastModified as set through the CheckOutToLocal
		/// and LastModified parameters; the RPC path uses neither.
		/// </summary>
		public void CheckOutDocument(string filename)
		{
			EnsureLibrary();
			if (useSoap)
			{
				CheckOutViaSoap(filename, checkOutToLocal, lastModified.x());
			}
			else
			{
				TextBuffer escaped = new TextBuffer();
				EscapeBrackets(filename, escaped);
				buffer.f("method=checkout+document%3a5%2e0%2e2%2e6738&document_name=");
				buffer.Cd(GetLibraryPath());
				buffer.u("/");
				buffer.Cd(escaped.x());
				hsx = false;
				SendRpcRequest(buffer, response);
				CheckResponse(response.x());
			}
		}

		private void CheckOutViaSoap(string filename, bool toLocal, string modified)
		{
			TextBuffer soapPath = new TextBuffer();
			TextBuffer pageUrl = new TextBuffer();
			pageUrl.f(hua.x());
			pageUrl.Cd(GetLibraryPath());
			pageUrl.u("/");
			pageUrl.Cd(filename);
			N();
			D("CheckOutFile", soapPath);
			B("pageUrl", pageUrl.x());
			B("checkoutToLocal", toLocal ? "true" : "false");
			B("lastmodified", modified);
			V(b.x(), soapPath.x());
		}

		public void UndoCheckOut(string filename)
		{
			EnsureLibrary();
			// A null filename reaches Length here and throws NullReferenceException; the same
			// holds in DeleteDocument and DownloadDocument.
			if (filename.Length == 0)
			{
				throw new ClientException(908, "The remote filename you provided is invalid.");
			}
			else
			{
				TextBuffer escaped = new TextBuffer();
				EscapeBrackets(filename, escaped);
				buffer.f("method=uncheckout+document%3a5%2e0%2e2%2e6738&rlsshortterm=false&document_name=");
				buffer.Cd(GetLibraryPath());
				buffer.u("/");
				buffer.Cd(escaped.x());
				hsx = false;
				SendRpcRequest(buffer, response);
				CheckResponse(response.x());
			}
		}

		public void DeleteDocument(string filename)
		{
			EnsureLibrary();
			if (filename.Length == 0)
			{
				throw new ClientException(908, "The remote filename you provided is invalid.");
			}
			else
			{
				TextBuffer escaped = new TextBuffer();
				EscapeBrackets(filename, escaped);
				// url_list holds this single escaped document path.
				buffer.f("method=remove+documents%3a5%2e0%2e2%2e6738&url_list=[");
				buffer.Cd(GetLibraryPath());
				buffer.u("/");
				buffer.Cd(escaped.x());
				buffer.u("]");
				hsx = false;
				SendRpcRequest(buffer, response);
				CheckResponse(response.x());
			}
		}

		/// <summary>
		/// Downloads a library file, or the file at versionUrl, to the stream from hT() or to the
		/// remoteFile name.
		/// </summary>
		public void DownloadDocument(string filename)
		{
			EnsureLibrary();
			// Throws only when all four hold: localFile fails Z, transfer-only mode is off,
			// remoteFile.V() is 0 and hT() is null. Any one of them lets the download proceed.
			if (!localFile.Z("DownloadDocument") && !allowTransferEventOnly && remoteFile.V() == 0 && hT() == null)
			{
				throw new ClientException(908, "The local filename you provided is invalid.");
			}
			if (filename.Length == 0)
			{
				throw new ClientException(908, "The remote filename you provided is invalid.");
			}
			V();
			Rw(1);
			f(x());
			B(l());
			ma();
			mN();
			bool rangeSet = false;
			// A positive resume offset asks the server for the rest of the file from that byte,
			// e.g. offset 1024 sends "bytes=1024-".
			if (resumeOffset > 0L)
			{
				e("Range", "bytes=" + resumeOffset + "-");
				rangeSet = true;
			}

			if (hT() != null)
			{
				Rm(hT());
			}
			else
			{
				Rk(GetRemoteFileName());
			}

			if (versionUrl.V() == 0)
			{
				buffer.f(hua.x());
				// When u() returns 7, the file is requested through _layouts/download.aspx with
				// the path as SourceUrl instead of by its direct URL.
				if (u() == 7)
				{
					buffer.u("_layouts/download.aspx?SourceUrl=");
					buffer.Cd(GetLibraryPath() + "/" + filename);
				}
				else
				{
					buffer.Cd(GetLibraryPath());
					buffer.u("/");
					buffer.Cd(filename);
				}
			}
			else
			{
				buffer.x(versionUrl);
			}

			y(buffer.x());
			try
			{
				Z(1);
			} finally
			{
				// Runs in finally, so the Range header from this call is cleared whether or not
				// Z(1) throws.
				if (rangeSet)
				{
					e("Range", null);
				}
			}

			// versionUrl applies to one completed download. If Z(1) throws, this line is not
			// reached and the URL stays set.
			if (versionUrl.V() > 0)
			{
				versionUrl.B();
			}
		}

		/// <summary>
		/// The first argument is checked first. It fails only when it is empty and f() is null as
		/// well; the second fails whenever it is empty.
		/// </summary>
		private void ValidateFileNames(string localName, string name)
		{
			if (localName.Length == 0 && f() == null)
			{
				throw new ClientException(908, "The local filename you provided is invalid.");
			}
			else if (name.Length == 0)
			{
				throw new ClientException(908, "The remote filename you provided is invalid.");
			}
		}

		/// <summary>
		/// Error 904 is raised only after Z() has run. A cached libraryPath skips resolution, so
		/// repeated operations cost no extra list lookup.
		/// </summary>
		private void EnsureLibrary()
		{
			isResolvingLibrary = true;
			Z();
			if (libraryName.V() == 0)
			{
				throw new ClientException(904, "No Library has been specified.");
			}

			if (libraryPath.V() == 0)
			{
				ResolveLibraryPath(libraryName.x(), libraryPath);
				if (libraryPath.V() == 0)
				{
					libraryPath.f(libraryName.x());
				}
			}

			isResolvingLibrary = false;
		}

		/// <summary>
		/// When S returns nonzero for the new and current names, the cached path is emptied so the
		/// next EnsureLibrary resolves the new name. Otherwise the cached path is kept.
		/// </summary>
		public void SetLibraryName(string library)
		{
			if (S(library, libraryName.x()) != 0)
			{
				libraryPath.B();
				libraryName.f(library);
			}
		}

		public void MoveDocument(string oldName, string folder, string newName)
		{
			MoveOrCopyDocument(oldName, folder, newName, true);
		}

		/// <summary>
		/// Queries the list named by GetLibraryName for rows whose LinkFilename equals fileName.
		/// SecurityElement.Escape keeps names such as "a&amp;b.docx" from breaking the query XML.
		/// </summary>
		public string GetDocumentId(string fileName)
		{
			TextBuffer path = new TextBuffer();
			TextBuffer camlQuery = new TextBuffer();
			TextBuffer value = new TextBuffer();
			TextBuffer token = new TextBuffer();
			TextBuffer options = new TextBuffer();
			documentId.f("");
			camlQuery.f("<Query><Where><Eq><FieldRef Name='LinkFilename'/><Value Type='Text'>");
			camlQuery.u(System.Security.SecurityElement.Escape(fileName));
			camlQuery.u("</Value></Eq></Where></Query>");
			N();
			D("GetListItems", path);
			BuildQueryOptions(options);
			B("listName", GetLibraryName());
			u("queryOptions", options.x());
			u("query", camlQuery.x());
			RL(true);
			V(b.x(), "/soap:Envelope/soap:Body/GetListItemsResponse/GetListItemsResult/listitems/rs:data/z:row/*/");
			path.u("/listitems/rs:data");
			ListItemEnumerator<IPropertyBag> items = htd.N();

			try
			{
				while (items.MoveNext())
				{
					IPropertyBag item = items.Current;
					// Rows with ows_MetaInfo are scanned line by line for a "_dlc_DocId" line; the
					// break leaves only that line loop, not the row loop. Without one,
					// ows_UniqueId is used.
					value.f(item.pz("ows_MetaInfo"));
					if (value.V() > 0)
					{
						StringTokenizer lines = new StringTokenizer(value.x(), "\r\n");
						while (lines.M())
						{
							token.f(lines.j());
							if (token.N("_dlc_DocId"))
							{
								token.M(14);
								documentId.x(token);
								break;
							}
						}

						if (documentId.V() == 0)
						{
							documentId.f(item.pz("ows_UniqueId"));
						}
					}
					else
					{
						value.f(item.pz("ows__dlc_DocIdUrl"));
						if (value.V() > 0)
						{
							// The second comma-separated part is taken. For "url,ID-7", part index
							// 1 gives "ID-7".
							StringTokenizer parts = new StringTokenizer(value.x(), ",");
							int partIndex = 0;
							while (parts.M())
							{
								token.f(parts.j());
								if (partIndex > 0)
								{
									token.H();
									documentId.x(token);
									break;
								}

								partIndex++;
							}
						}
					}
				}
			} finally
			{
				if (items != null)
				{
					((IDisposable)items).Dispose();
				}
			}

			// An empty result after all rows raises 909.
			if (documentId.V() == 0)
			{
				throw new ClientException(909, "Cannot retrieve the Document ID. Please make sure the Document ID Service has been properly configured.");
			}

			string s = documentId.x();
			return s;
		}

		/// <summary>
		/// Clears versions before the request, so a failed call leaves no stale entries. A trailing
		/// "/" is added to the library path when missing, then the name is appended.
		/// </summary>
		public void LoadVersions(string name)
		{
			TextBuffer path = new TextBuffer();
			TextBuffer fileName = new TextBuffer();
			EnsureLibrary();
			versions.Clear();
			N();
			D("GetVersions", path);
			fileName.f(GetLibraryPath());
			if (!fileName.T("/"))
			{
				fileName.u("/");
			}

			fileName.Cd(name);
			B("fileName", fileName.x());
			RL(true);
			V(htx.x(), path.x() + "/results;" + path.x() + "/results/result");
			// Each result row becomes one ListItemInfo, appended in server order and reported to
			// the listener right away. Size goes through o().
			for (int i = 0; i < htd.hO(); i++)
			{
				ListItemInfo version = new ListItemInfo();
				hte = htd.hI(i);
				version.SetExtra(x("version"));
				version.SetValue(x("url"));
				version.SetTitle(x("createdBy"));
				version.SetName(x("comments"));
				version.SetDescription(x("created"));
				version.SetIndex(o(x("size")));
				versions.Add(version);
				NotifyListener(version.GetName(), version.GetTitle(), version.GetDescription(), version.GetIndex(), version.GetValue(), version.GetExtra());
			}
		}

		public void RequestDocsMetaInfo(string name)
		{
			EnsureLibrary();
			TextBuffer escaped = new TextBuffer();
			if (H(name) == 0)
			{
				throw new ClientException(908, "The document name you provided is invalid.");
			}

			// The escaped name goes into url_list as given, without the library path prefix the
			// other requests add. Hidden documents and link info are requested too.
			EscapeBrackets(name, escaped);
			buffer.f("method=getDocsMetaInfo:");
			buffer.u("&url_list=[");
			buffer.u(escaped.x());
			buffer.u("]");
			buffer.u("&listHiddenDocs=true&listLinkInfo=true");
			buffer.u("\n");
			requestBody.f(buffer.x());
			hsx = false;
			SendRpcRequest(requestBody, response);
			CheckResponse(response.x());
		}

		/// <summary>
		/// Uses get_option=none and skips CheckResponse, so the raw reply is left in response.
		/// </summary>
		public void RequestDocument(string name)
		{
			EnsureLibrary();
			TextBuffer escaped = new TextBuffer();
			if (H(name) == 0)
			{
				throw new ClientException(908, "The document name you provided is invalid.");
			}

			EscapeBrackets(name, escaped);
			buffer.f("method=get document:");
			buffer.u("&service_name=/");
			buffer.u("&document_name=");
			buffer.Cd(GetLibraryPath());
			buffer.u("/");
			buffer.Cd(escaped.x());
			buffer.u("&get_option=none");
			buffer.u("\n");
			requestBody.f(buffer.x());
			SendRpcRequest(requestBody, response);
		}

		/// <summary>
		/// Builds oldUrl from the library path. For the destination, an empty or null folder means
		/// the current library, a folder used as-is when resolveLibraryNames is off, or a folder
		/// resolved like a library name otherwise. The copy flag becomes docopy.
		/// </summary>
		private void MoveOrCopyDocument(string old_filename, string folder, string new_filename, bool copy)
		{
			EnsureLibrary();
			TextBuffer old_ref = new TextBuffer();
			TextBuffer new_ref = new TextBuffer();
			TextBuffer old_docname = new TextBuffer();
			TextBuffer new_docname = new TextBuffer();
			if (H(old_filename) == 0)
			{
				throw new ClientException(908, "The document name you provided is invalid.");
			}

			if (H(new_filename) == 0)
			{
				throw new ClientException(908, "The new document name you provided is invalid.");
			}

			EscapeBrackets(old_filename, old_docname);
			old_ref.f(GetLibraryPath());
			old_ref.u("/");
			old_ref.Cd(old_docname.x());
			if (folder == null || folder.Length == 0)
			{
				new_ref.f(GetLibraryPath());
			}
			else if (!resolveLibraryNames)
			{
				new_ref.f(folder);
			}
			else
			{
				TextBuffer resolved = new TextBuffer();
				ResolveLibraryPath(folder, resolved);
				new_ref.f(resolved.x());
			}

			EscapeBrackets(new_filename, new_docname);
			new_ref.u("/");
			new_ref.Cd(new_docname.x());
			buffer.f("method=move+document%3a5%2e0%2e2%2e6738&service_name=&oldUrl=");
			buffer.u(old_ref.x());
			buffer.u("&newUrl=");
			buffer.u(new_ref.x());
			buffer.u("&url_list=[]&rename_option=findbacklinks&docopy=");
			buffer.u(copy ? "true" : "false");
			buffer.u("\n");
			requestBody.f(buffer.x());
			hsx = false;
			SendRpcRequest(requestBody, response);
			CheckResponse(response.x());
		}

		/// <summary>
		/// Has two modes. With resolution on, it asks for the site's list collection and writes the
		/// first list whose title or trimmed default-view URL matches into result. If nothing
		/// matches, result is left untouched and callers fall back to the raw name.
		/// </summary>
		private void ResolveLibraryPath(string name, TextBuffer result)
		{
			if (resolveLibraryNames)
			{
				TextBuffer soapPath = new TextBuffer();
				TextBuffer title = new TextBuffer();
				TextBuffer viewUrl = new TextBuffer();
				TextBuffer listName = new TextBuffer();
				TextBuffer subPath = new TextBuffer();
				listName.f(name);
				// When the name contains '/', listName and subPath are both derived at that slash.
				// listName is matched against each list, and subPath is appended to a found
				// result.
				int slash = listName.Cf("/");
				if (slash != -1)
				{
					subPath.f(name);
					listName.j(0, slash);
					subPath.M(slash);
				}

				N();
				D("GetListCollection", soapPath);
				RL(true);
				V(b.x(), soapPath.x() + "/Lists/*/");
				for (int i = 0; i < htd.hO(); i++)
				{
					hte = htd.hI(i);
					viewUrl.f(x("DefaultViewUrl"));
					title.f(x("Title"));
					// Only default-view URLs with "/Forms/" after their start produce a candidate.
					// Others go through viewUrl.B() and fail the V() > 0 test below.
					if (viewUrl.Cf("/Forms/") > 0)
					{
						viewUrl.j(0, viewUrl.CC("/Forms/"));
						viewUrl.M(viewUrl.CC("/") + 1);
					}
					else
					{
						viewUrl.B();
					}

					if (viewUrl.V() > 0 && (title.R(listName.x()) || viewUrl.R(listName.x())))
					{
						result.f(viewUrl.x());
						break;
					}
				}

				if (subPath.V() > 0 && result.V() > 0)
				{
					result.u(subPath.x());
				}

				x((int)a());
			}
			else
			{
				TextBuffer source = new TextBuffer();
				result.B();
				source.f(name);
				// Without resolution, only characters from U+0001 to U+0080 are kept. For example,
				// "Docs é" keeps "Docs " because é is U+00E9.
				for (int i = 0; i < source.V(); i++)
				{
					char c = source.q(i);
					if (c > '\0' && c <= '\u0080')
					{
						result.W(c);
					}
				}
			}
		}

		/// <summary>
		/// Wraps optional Folder, Paging and ViewAttributes elements in QueryOptions. An element
		/// appears only when its source field has content.
		/// </summary>
		private void BuildQueryOptions(TextBuffer options)
		{
			options.f("<QueryOptions>");
			if (subfolder.V() > 0)
			{
				TextBuffer folder = new TextBuffer();
				// When subfolder starts with the library name and resolution is on, that prefix is
				// replaced by the resolved path. With library "Reports" resolved to "RptLib",
				// "Reports/Q1" becomes "RptLib/Q1".
				if (subfolder.N(GetLibraryName()) && resolveLibraryNames)
				{
					TextBuffer relative = new TextBuffer();
					relative.u(subfolder.x());
					relative.M(GetLibraryName().Length);
					folder.u(GetLibraryPath());
					folder.u(relative.x());
				}
				else
				{
					folder.f(subfolder.x());
				}

				options.u("<Folder>");
				V(folder);
				options.u(folder.x());
				options.u("</Folder>");
			}

			if (pagingQuery.V() > 0)
			{
				options.u("<Paging ListItemCollectionPositionNext=\"");
				options.CT(pagingQuery.x());
				options.u("\" />");
			}

			if (scope.V() > 0)
			{
				options.u("<ViewAttributes Scope=\"");
				options.u(scope.x());
				options.u("\" />");
			}

			options.u("</QueryOptions>");
		}

		/// <summary>
		/// Most branches have a read form, taken when parameter.y() is true, which returns the
		/// current value. Otherwise the supplied value is stored and the method returns "".
		/// Unrecognized names go to the base class.
		/// </summary>
		protected internal override string ReadRequestParameter(ConfigSource parameter)
		{
			if (parameter.j("RowLimit"))
			{
				if (parameter.y())
				{
					return rowLimit.x();
				}

				rowLimit.f(parameter.j());
			}
			else if (parameter.j("RawEntry"))
			{
				if (parameter.y())
				{
					return rawEntry.x();
				}

				rawEntry.f(parameter.j());
			}
			else if (parameter.j("Subfolder"))
			{
				if (parameter.y())
				{
					return subfolder.x();
				}

				subfolder.f(parameter.j());
			}
			else if (parameter.j("DocMetaInfo"))
			{
				if (parameter.y())
				{
					return docMetaInfo.x();
				}

				docMetaInfo.f(parameter.j());
			}
			else if (parameter.j("DocComment"))
			{
				if (parameter.y())
				{
					return docComment.x();
				}

				docComment.f(parameter.j());
			}
			else if (parameter.j("PagingId"))
			{
				if (parameter.y())
				{
					return pagingId.x();
				}

				// Goes through ApplyPagingId so pagingQuery is rebuilt alongside pagingId.
				ApplyPagingId(parameter.j());
			}
			else if (parameter.j("Scope"))
			{
				if (parameter.y())
				{
					return scope.x();
				}

				scope.f(parameter.j());
			}
			else if (parameter.j("VersionURL"))
			{
				if (parameter.y())
				{
					return versionUrl.x();
				}

				versionUrl.f(parameter.f());
			}
			else if (parameter.j("ResolveLibraryNames"))
			{
				if (parameter.y())
				{
					// Concatenating a bool gives "True" or "False".
					return "" + resolveLibraryNames;
				}

				resolveLibraryNames = parameter.R();
			}
			else if (parameter.j("LibraryName"))
			{
				if (parameter.y())
				{
					// The read form resolves first and returns libraryPath, not the name. The
					// write form sets libraryPath directly, bypassing resolution and leaving
					// libraryName unchanged.
					EnsureLibrary();
					return libraryPath.x();
				}

				libraryPath.f(parameter.f());
			}
			else if (parameter.j("ViewId"))
			{
				if (parameter.y())
				{
					return viewId.x();
				}

				viewId.f(parameter.j());
			}
			else if (parameter.j("UseSOAP"))
			{
				if (parameter.y())
				{
					return "" + useSoap;
				}

				useSoap = parameter.R();
			}
			else if (parameter.j("CheckInType"))
			{
				if (parameter.y())
				{
					return "" + checkInType;
				}

				checkInType = parameter.i();
			}
			else if (parameter.j("CheckOutToLocal"))
			{
				if (parameter.y())
				{
					return "" + checkOutToLocal;
				}

				checkOutToLocal = parameter.R();
			}
			else if (parameter.j("LastModified"))
			{
				if (parameter.y())
				{
					return lastModified.x() ?? "";
				}

				lastModified.f(parameter.f());
			}
			else if (parameter.j("StoreDocumentList"))
			{
				if (parameter.y())
				{
					return "" + storeDocumentList;
				}

				storeDocumentList = parameter.R();
			}
			else if (parameter.j("DocumentCount"))
			{
				// Counts documentFileNames only; the DocumentCount write form stores nothing.
				if (parameter.y())
				{
					return "" + documentFileNames.q();
				}
			}
			else if (parameter.j("DocumentIndex"))
			{
				if (parameter.y())
				{
					return "" + documentIndex;
				}

				int index = parameter.i();
				documentIndex = index;
			}
			else if (parameter.j("DocumentFileName"))
			{
				if (parameter.y())
				{
					int index = parameter.u();
					if (index < 0 || index >= documentFileNames.q())
					{
						return "";
					}
					else
					{
						return documentFileNames.a(index);
					}
				}
			}
			else if (parameter.j("DocumentFileReference"))
			{
				if (parameter.y())
				{
					int index = parameter.u();
					if (index < 0 || index >= documentFileReferences.q())
					{
						return "";
					}
					else
					{
						return documentFileReferences.a(index);
					}
				}
			}
			else if (parameter.j("DocumentCreated"))
			{
				if (parameter.y())
				{
					int index = parameter.u();
					if (index < 0 || index >= documentCreated.q())
					{
						return "";
					}
					else
					{
						return documentCreated.a(index);
					}
				}
			}
			else if (parameter.j("DocumentModified"))
			{
				if (parameter.y())
				{
					int index = parameter.u();
					if (index < 0 || index >= documentModified.q())
					{
						return "";
					}
					else
					{
						return documentModified.a(index);
					}
				}
			}
			else if (parameter.j("DocumentAuthor"))
			{
				if (parameter.y())
				{
					int index = parameter.u();
					if (index < 0 || index >= documentAuthors.q())
					{
						return "";
					}
					else
					{
						return documentAuthors.a(index);
					}
				}
			}
			else if (parameter.j("DocumentCheckedOutBy"))
			{
				if (parameter.y())
				{
					int index = parameter.u();
					if (index < 0 || index >= documentCheckedOutBy.q())
					{
						return "";
					}
					else
					{
						return documentCheckedOutBy.a(index);
					}
				}
			}
			else if (parameter.j("DocumentSourceControlVersion"))
			{
				if (parameter.y())
				{
					int index = parameter.u();
					if (index < 0 || index >= documentVersions.q())
					{
						return "";
					}
					else
					{
						return documentVersions.a(index);
					}
				}
			}
			else if (parameter.j("DocumentIsFolder"))
			{
				if (parameter.y())
				{
					int index = parameter.u();
					if (index < 0 || index >= documentIsFolder.q())
					{
						return "";
					}
					else
					{
						return documentIsFolder.a(index);
					}
				}
			}
			else if (parameter.j("IncludeOrderById"))
			{
				if (parameter.y())
				{
					return "" + includeOrderById;
				}

				includeOrderById = parameter.R();
			}
			else if (parameter.j("DocumentFieldCount"))
			{
				if (parameter.y())
				{
					// A negative documentIndex, the value after ResetState, selects the top-level
					// fields pair. An index past documentFields gives "0".
					if (documentIndex < 0)
					{
						return "" + fields.GetFirstCount();
					}
					else
					{
						if (documentFields.e() > documentIndex)
						{
							return "" + ((StringListPair)documentFields.D(documentIndex)).GetFirstCount();
						}
						else
						{
							return "0";
						}
					}
				}
			}
			else if (parameter.j("DocumentFieldName"))
			{
				if (parameter.y())
				{
					if (documentIndex < 0)
					{
						return fields.GetFirstItem(parameter.u());
					}
					else
					{
						if (documentFields.e() > documentIndex)
						{
							StringListPair pair = (StringListPair)documentFields.D(documentIndex);
							return pair.GetFirstItem(parameter.u());
						}
						else
						{
							return "";
						}
					}
				}
			}
			else if (parameter.j("DocumentFieldValue"))
			{
				if (documentIndex < 0)
				{
					return fields.GetSecondItem(parameter.u());
				}
				else
				{
					if (documentFields.e() > documentIndex)
					{
						StringListPair pair = (StringListPair)documentFields.D(documentIndex);
						return pair.GetSecondItem(parameter.u());
					}
					else
					{
						return "";
					}
				}
			}
			else if (parameter.j("Query"))
			{
				if (parameter.y())
				{
					return query.x();
				}

				query.f(parameter.f());
			}
			else if (parameter.j("GetDocsMetaInfo"))
			{
				// The write form sends the getDocsMetaInfo request; the read form returns "".
				if (!parameter.y())
				{
					RequestDocsMetaInfo(parameter.f());
				}
			}
			else if (parameter.j("GetDocument"))
			{
				if (!parameter.y())
				{
					RequestDocument(parameter.f());
				}
			}
			else if (parameter.j("IncludeFieldsWithViewId"))
			{
				if (parameter.y())
				{
					return "" + includeFieldsWithViewId;
				}

				includeFieldsWithViewId = parameter.R();
			}
			else if (parameter.j("AllowTransferEventOnly"))
			{
				if (parameter.y())
				{
					return "" + allowTransferEventOnly;
				}

				allowTransferEventOnly = parameter.R();
			}
			else
			{
				return base.ReadRequestParameter(parameter);
			}
			return "";
		}

		/// <summary>
		/// Passes one version row's values to the owner's listener, in the order LoadVersions
		/// supplies them.
		/// </summary>
		public void NotifyListener(string label, string url, string author, long size, string created, string comments)
		{
			if (listener != null)
			{
				listener.E(label, url, author, size, created, comments);
			}
		}
	}
}
