namespace Archiving
{
	#pragma warning disable 109, 114, 219, 429, 168, 162

	/// <summary>
	/// Client for the Azure Files REST API.
	/// </summary>
	internal class FileClient: BlobClientBase, IFileEventSink, IBlobRequestTarget, ISecureClient
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="owner">Object that owns this object.</param>
		/// <param name="socket">Socket object to use for connectivity.</param>
		public FileClient(System.Object owner, System.Object socket) : base(owner, socket)
		{
			// The owner receives the event callbacks only if it implements IFileEventSink;
			// otherwise no event is raised.
			if (owner is IFileEventSink)
			{
				eventSink = (IFileEventSink)owner;
			}
			signer = new SharedKeySigner(socket);
			ResetState();
		}
		
		/// <summary>
		/// Resets all object members and prepare the object for another operation.
		/// </summary>
		private void ResetState()
		{
			createShareQuota = 0;
			deleteShareSnapshots = false;
			// Default chunk size for transfers is 4 MiB (4194304 bytes).
			ekv = (4 * 1024 * 1024);
			maxResults = -1;
			sendMetadata = false;
			sendMetadataOnCopy = false;
			useHttps = true;
			accessKey.D();
			account.D();
			signer.e();
			copyId.D();
			copyProgress.D();
			copyStatus.D();
			copyStatusDesc.D();
			endpoint.dRo(".core.windows.net");
			metadata.Clear();
			prefix.D();
			sasParams.Clear();
			ranges.Clear();
			files.Clear();
			content.dSm();
			marker.D();
			shareName.D();
			sasToken.D();
			shares.Clear();
			shareMarker.D();
			uploadUrl.D();
			headerText.D();
		}

		public string AccessKey()
		{
			string returnValue = accessKey.y();
			return returnValue;
		}
		
		public void AccessKey(string value)
		{
			accessKey.dRo(value);
		}

		public string Account()
		{
			string returnValue = account.y();
			return returnValue;
		}
		
		public void Account(string value)
		{
			account.dRo(value);
		}

		public string EndpointSuffix()
		{
			string returnValue = endpoint.y();
			return returnValue;
		}
		
		public void EndpointSuffix(string value)
		{
			endpoint.dRo(value);
			endpoint.K();
			// An empty or all-whitespace suffix falls back to the public endpoint; one trailing
			// '/' is removed so the URL does not get a doubled slash.
			if (endpoint.j() == 0)
			{
				endpoint.dRo(".core.windows.net");
			}
			else if (endpoint.dTg("/"))
			{
				endpoint.e(0, endpoint.j() - 1);
			}
		}

		private int GetMaxResults()
		{
			int returnValue = maxResults;
			return returnValue;
		}

		private void SetMaxResults(int value)
		{
			// -1 means no maxresults parameter is sent; otherwise 1 to 5000 inclusive.
			bool isValid = (value == -1 || value >= 1) && (value <= 5000);
			if (!isValid){
				throw new EdiException(202, "Valid values for MaxResults are -1 or 1-5000 (inclusive).");
			}

			maxResults = value;
		}

		public ObjectList Metadata()
		{
			ObjectList returnValue = metadata;
			return returnValue;
		}

		public string HeaderText()
		{
			string returnValue = headerText.y();
			return returnValue;
		}
		
		public void HeaderText(string value)
		{
			headerText.dRo(value);
		}

		public string Prefix()
		{
			string returnValue = prefix.y();
			return returnValue;
		}
		
		public void Prefix(string value)
		{
			prefix.dRo(value);
		}

		public ObjectList SasParams()
		{
			ObjectList returnValue = sasParams;
			return returnValue;
		}

		public override string StatusText()
		{
			string returnValue = ela.y();
			return returnValue;
		}
		
		public override void StatusText(string value)
		{
			ela.dRo(value);
		}

		public ObjectList Ranges()
		{
			ObjectList returnValue = ranges;
			return returnValue;
		}

		public byte[] Content()
		{
			byte[] returnValue = content.dlv();
			return returnValue;
		}
		
		public void Content(byte[] value)
		{
			content.dCl(value);
		}

		public string Marker()
		{
			string returnValue = marker.y();
			return returnValue;
		}
		
		public void Marker(string value)
		{
			marker.dRo(value);
		}

		public ObjectList Files()
		{
			ObjectList returnValue = files;
			return returnValue;
		}

		public string ShareName()
		{
			string returnValue = shareName.y();
			return returnValue;
		}
		
		public void ShareName(string value)
		{
			shareName.dRo(value);
			// Slashes are removed because a share name is a single path segment in every URL built
			// here.
			shareName.JA("/", "");
			shareName.q();
		}

		public string SasQuery()
		{
			string returnValue = sasToken.y();
			return returnValue;
		}
		
		public string ShareMarker()
		{
			string returnValue = shareMarker.y();
			return returnValue;
		}
		
		public void ShareMarker(string value)
		{
			shareMarker.dRo(value);
		}

		public ObjectList Shares()
		{
			ObjectList returnValue = shares;
			return returnValue;
		}

		public bool UseHttps()
		{
			bool returnValue = useHttps;
			return returnValue;
		}

		public void UseHttps(bool value)
		{
			useHttps = value;
		}

		/// <summary>
		/// Resets this component back to its original state.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			ResetState();
		}

		/// <summary>
		/// Gets the value of a property.
		/// </summary>
		/// <param name="configurationData">Object that holds the property value.</param>
		/// <returns>Value of the property passed in.</returns>
		protected internal override string ResolveProperty(ConfigItem configurationData)
		{
			// The API version is read-only and must match the version header and the signed "sv"
			// value.
			if (configurationData.dCh("APIVersion") && configurationData.dlz())
			{
				return "2018-03-28";
			}
			if (configurationData.dCh("CopyId") && configurationData.dlz())
			{
				return copyId.y();
			}
			if (configurationData.dCh("CopyProgress") && configurationData.dlz())
			{
				return copyProgress.y();
			}
			if (configurationData.dCh("CopyStatus") && configurationData.dlz())
			{
				return copyStatus.y();
			}
			if (configurationData.dCh("CopyStatusDesc") && configurationData.dlz())
			{
				return copyStatusDesc.y();
			}
			if (configurationData.dCh("CreateShareQuota"))
			{
				if (configurationData.dlz())
				{
					return string.Concat(createShareQuota);
				}

				createShareQuota = configurationData.dSg();
				return "";
			}
			if (configurationData.dCh("DeleteShareSnapshots"))
			{
				if (configurationData.dlz())
				{
					return deleteShareSnapshots ? "True" : "False";
				}

				deleteShareSnapshots = configurationData.dSi();
				return "";
			}
			if (configurationData.dCh("Endpoint"))
			{
				if (configurationData.dlz())
				{
					return EndpointSuffix();
				}

				EndpointSuffix(configurationData.dSd());
				return "";
			}
			if (configurationData.dCh("FragmentSize") && !configurationData.dlz())
			{
				return "";
			}
			if (configurationData.dCh("LastStringToSign") && configurationData.dlz())
			{
				return signer.n();
			}
			if (configurationData.dCh("MaxResults"))
			{
				if (configurationData.dlz())
				{
					return string.Concat(GetMaxResults());
				}

				SetMaxResults(configurationData.dSg());
				return "";
			}
			if (configurationData.dCh("SendMetadata"))
			{
				if (configurationData.dlz())
				{
					return sendMetadata ? "True" : "False";
				}

				sendMetadata = configurationData.dSi();
				return "";
			}
			if (configurationData.dCh("SendMetadataOnCopy"))
			{
				if (configurationData.dlz())
				{
					return sendMetadataOnCopy ? "True" : "False";
				}

				sendMetadataOnCopy = configurationData.dSi();
				return "";
			}
			if (configurationData.dCh("SharedAccessSignature"))
			{
				if (configurationData.dlz())
				{
					return sasToken.y();
				}

				sasToken.dRo(configurationData.dSd());
				return "";
			}
			return base.ResolveProperty(configurationData);
		}

		/// <summary>
		/// Performs the AbortFileCopy API operation as described in the Microsoft 
		/// documentation.
		/// </summary>
		/// <param name="destFilePath">Path relative to the root of the share identifying the 
		/// destination file for the copy operation.</param>
		/// <param name="copyId">Copy identifier from a previously started copy 
		/// operation.</param>
		public void AbortCopy(string destFilePath, string copyId)
		{
			CheckShare();
			t(destFilePath, "DestFilePath must be specified when calling this method.", true);
			yT(copyId, "CopyId must be specified when calling this method.");

			TextBuffer url = new TextBuffer();
			
			this.BuildUrl(shareName.y(), destFilePath, url);
			this.yn("comp", "copy");
			this.yn("copyid", copyId);
			this.yr("x-ms-copy-action", "abort");
			
			b(url.y(), 5, "");
		}

		/// <summary>
		/// Appends the name and value of a metadata header to a collection that will be 
		/// written to the server during the next operation.
		/// </summary>
		/// <param name="name">Name property of the metadata header.</param>
		/// <param name="value">Value property of the metadata header.</param>
		public void AddMetadata(string name, string value)
		{
			TextPair namevalue = new TextPair();

			namevalue.SetLeftText(name);
			namevalue.SetRightText(value);

			this.metadata.Add(namevalue);
		}

		public void AddSasParam(string name, string value)
		{
			r(sasParams, name, value, false);
		}

		/// <summary>
		/// Performs the ClearRange API operation as described in the Microsoft 
		/// documentation.
		/// </summary>
		/// <param name="destFilePath">Path relative to the root of the share identifying the 
		/// file to clear bytes from.</param>
		/// <param name="first">Lower end of the range (inclusive) of bytes to 
		/// clear.</param>
		/// <param name="last">Upper end of the range (inclusive) of bytes to 
		/// clear.</param>
		public void ClearRange(string destFilePath, long first, long last)
		{
			CheckShare();
			t(destFilePath, "DestFilePath must be specified when calling this method.", true);

			if (first < 0)
			{
				throw new EdiException(202, "First must be greater than or equal to 0.");
			}
			if (last < 0)
			{
				throw new EdiException(202, "Last must be greater than or equal to 0.");
			}
			if (last < first)
			{
				throw new EdiException(202, "Last must be greater than or equal to First.");
			}

			var url = new TextBuffer();
			
			BuildUrl(shareName.y(), destFilePath, url);
			yn("comp", "range");
			yr("x-ms-write", "clear");
			((BlobClientCore)this).T.t("bytes=%lld-%lld", first, last);
			yr("x-ms-range", ((BlobClientCore)this).T.y());
			
			b(url.y(), 5, "");
		}

		/// <summary>
		/// Performs the CopyFile API operation as described in the Microsoft 
		/// documentation.
		/// </summary>
		/// <param name="sourceURLFilePath">Path relative to the root of the share identifying the 
		/// file to copy from.</param>
		/// <param name="destFilePath">Path relative to the root of the destination share identifying the 
		/// file to copy to.</param>
		/// <param name="destShareName">Share holding the destination file. If not provided the 
		/// current share is used.</param>
		/// <returns>Copy identifier when the copy is still pending; otherwise an empty 
		/// string.</returns>
		public string CopyFile(string sourceURLFilePath, string destFilePath, string destShareName)
		{
			string returnValue;

			CheckShare();
			t(sourceURLFilePath, "FromFilePath must be specified when calling this method.", true);
			t(destFilePath, "ToFilePath must be specified when calling this method.", true);

			var url = new TextBuffer();
			
			// The destination share falls back to the current share when no name is given; q then
			// processes it the same way the ShareName setter does.
			url.dRo(b(destShareName) > 0 ? destShareName : shareName.y());
			url.q();
			
			var destURL = new TextBuffer();
			
			BuildUrl(url.y(), destFilePath, destURL);
			// The copy source is a full URL of a file in the current share, including the SAS
			// token if one is set.
			BuildUrl(shareName.y(), sourceURLFilePath, ((BlobClientCore)this).T);
			yr("x-ms-copy-source", ((BlobClientCore)this).T.y());
			
			if (sendMetadataOnCopy)
			{
				AddMetadataHeaders();
			}
			
			b(destURL.y(), 5, "");
			ReadCopyHeaders();
			// Only a copy the service reports as "pending" returns its id for AbortCopy; a copy
			// that completed synchronously returns "".
			returnValue = copyStatus.dTW("pending") ? copyId.y() : "";
			return returnValue;
		}

		/// <summary>
		/// Performs the CreateFile API operation as described in the Microsoft 
		/// documentation.
		/// </summary>
		/// <param name="newFilePath">Path relative to the root of the share identifying the 
		/// file to be created.</param>
		/// <param name="fileLength">Maximum size, in bytes, of the file.</param>
		/// <returns>Object containing the path relative to the root of the share if the 
		/// return value of the operation is success.</returns>
		public string CreateFile(string newFilePath, long fileLength)
		{
			string returnValue;

			CheckShare();
			t(newFilePath, "NewFilePath must be specified when calling this method.", true);

			if (fileLength < 0)
			{
				throw new EdiException(202, "FileLength must be greater than or equal to 0.");
			}

			NormalizePath(newFilePath, ((BlobClientCore)this).T);
			
			var url = new TextBuffer();

			BuildUrl(shareName.y(), ((BlobClientCore)this).T.y(), url);
			yr("x-ms-type", "file");
			yA("x-ms-content-length", fileLength);
			
			if (sendMetadata)
			{
				this.AddMetadataHeaders();
			}
			
			b(url.y(), 5, "");
			returnValue = ((BlobClientCore)this).T.y();
			return returnValue;
		}

		/// <summary>
		/// Performs the CreateFolder API operation as described in the Microsoft 
		/// documentation.
		/// </summary>
		/// <param name="newFolderPath">Path relative to the root of the share identifying the 
		/// folder to be created.</param>
		/// <returns>Object containing the path relative to the root of the share if the 
		/// return value of the operation is success.</returns>
		public string CreateDirectory(string newFolderPath)
		{
			string returnValue;

			CheckShare();
			t(newFolderPath, "NewFolderPath must be specified when calling this method.", true);

			NormalizePath(newFolderPath, ((BlobClientCore)this).T);
			
			var url = new TextBuffer();

			BuildUrl(shareName.y(), ((BlobClientCore)this).T.y(), url);
			yn("restype", "directory");
			
			if (sendMetadata)
			{
				this.AddMetadataHeaders();
			}
			
			b(url.y(), 5, "");
			returnValue = ((BlobClientCore)this).T.y();
			return returnValue;
		}

		/// <summary>
		/// Performs the CreateShare API operation as described in the Microsoft 
		/// documentation.
		/// </summary>
		public void CreateShare()
		{
			CheckShare();

			var url = new TextBuffer();
			
			BuildUrl(shareName.y(), "", url);
			yn("restype", "share");
			
			// A quota of 0 or less sends no quota header, leaving the service default.
			if (createShareQuota > 0)
			{
				yy("x-ms-share-quota", createShareQuota);
			}
			
			if (sendMetadata)
			{
				AddMetadataHeaders();
			}
			
			b(url.y(), 5, "");
		}

		/// <summary>
		/// Performs the DeleteFile API operation as described in the Microsoft 
		/// documentation.
		/// </summary>
		/// <param name="filePath">Path relative to the root of the share identifying the 
		/// file to be deleted.</param>
		public void DeleteFile(string filePath)
		{
			CheckShare();
			t(filePath, "FilePath must be specified when calling this method.", true);

			var url = new TextBuffer();
			
			BuildUrl(shareName.y(), filePath, url);
			b(url.y(), 6, "");
		}

		/// <summary>
		/// Performs the DeleteFolder API operation as described in the Microsoft 
		/// documentation.
		/// </summary>
		/// <param name="filePath">Path relative to the root of the share identifying the 
		/// folder to be deleted.</param>
		public void DeleteDirectory(string filePath)
		{
			CheckShare();
			t(filePath, "FilePath must be specified when calling this method.", true);

			var url = new TextBuffer();
			
			BuildUrl(shareName.y(), filePath, url);
			yn("restype", "directory");
			b(url.y(), 6, "");
		}

		/// <summary>
		/// Performs the DeleteShare API operation as described in the Microsoft 
		/// documentation.
		/// </summary>
		public void DeleteShare()
		{
			CheckShare();
			
			var url = new TextBuffer();
			
			BuildUrl(shareName.y(), "", url);
			yn("restype", "share");
			
			if (deleteShareSnapshots)
			{
				yr("x-ms-delete-snapshots", "include");
			}
			
			b(url.y(), 6, "");
		}

		/// <summary>
		/// Performs the DownloadFile API operation as described in the Microsoft 
		/// documentation.
		/// </summary>
		/// <param name="filePath">Path relative to the root of the share identifying the 
		/// file to be downloaded.</param>
		public void DownloadFile(string filePath)
		{
			CheckShare();
			t(filePath, "FilePath must be specified when calling this method.", true);

			var url = new TextBuffer();
			
			BuildUrl(shareName.y(), filePath, url);
			try
			{
				jF(true);
				// A ranged read from elc is used only when there is no local output target (ela
				// empty) and part of the file has already been received, so the download resumes
				// there.
				if (ela.j() == 0 && elc > 0)
				{
					var range = new TextBuffer();
					range.dRo("bytes=");
					range.dRF(elc);
					range.dRz('-');
					yr("x-ms-range", range.y());
				}
				
				jw(true);
				
				q(url.y(), 1, "", false);
			}
			finally
			{
				// zF runs even when the request fails, pairing with the jF(true) set before it.
				zF();
			}
			I(content, true);
		}

		/// <summary>
		/// Gets Azure File Storage properties of a file as described in the Microsoft 
		/// documentation (the GetFileProperties operation).
		/// </summary>
		/// <param name="filePath">Path relative to the root of the share identifying the 
		/// file to query.</param>
		public void GetFileProperties(string filePath)
		{
			CheckShare();
			t(filePath, "FilePath must be specified when calling this method.", true);
			GetEntryProperties(filePath, 0);
		}

		/// <summary>
		/// Gets Azure File Storage properties of a folder as described in the Microsoft 
		/// documentation (the GetDirectoryProperties operation).
		/// </summary>
		/// <param name="filePath">Path relative to the root of the share identifying the 
		/// folder to query.</param>
		public void GetDirectoryProperties(string filePath)
		{
			CheckShare();
			t(filePath, "FilePath must be specified when calling this method.", true);
			GetEntryProperties(filePath, 1);
		}

		/// <summary>
		/// Generates a shared access signature token which can be used in a request 
		/// instead of a shared key to authenticate the operation being requested.
		/// </summary>
		/// <param name="path">Path relative to the root of the share to 
		/// include as the resource in the generated SAS token.</param>
		/// <param name="permissions">Permissions to apply to the operation signed in the 
		/// generated SAS token.</param>
		/// <param name="startTime">Signs the start of the validity interval for the generated 
		/// SAS token, and may be used to alternatively scope its validity to an arbitrary 
		/// range.</param>
		/// <param name="expiryTime">For the operation being signed into the generated SAS 
		/// token, signs the end of the validity interval for the token.</param>
		/// <returns>URL of the resource including the generated SAS token.</returns>
		public string GetSharedAccessSignature(string path, string permissions, string startTime, string expiryTime)
		{
			string returnValue;

			CheckShare();
			yT(account.y(), "The Account property must be set before calling this method.");
			yT(accessKey.y(), "The AccessKey property must be set before calling this method.");

			int idx = yp(sasParams, "si");

			// A non-empty "si" parameter refers to a stored access policy, so permissions and
			// expiry may be left out; otherwise both are required.
			if (!(idx >= 0 && b(((QueryParameter)sasParams[idx]).b()) != 0))
			{
				yT(permissions, "Permissions must be specified when calling this method unless a non-empty \"si\" query parameter is present.");
				yT(expiryTime, "ExpiryTime must be specified when calling this method unless a non-empty \"si\" query parameter is present.");
			}

			var pathConv = new TextBuffer();
			
			NormalizePath(path, pathConv);
			
			// A path that normalizes to just "/" means the share itself, so it is emptied; sr then
			// becomes "s" instead of "f".
			if (pathConv.dTW("/"))
			{
				pathConv.D();
			}

			((BlobClientCore)this).T.D();

			try
			{
				var url = new TextBuffer();

				// The signed version must match the "x-ms-version" header sent on requests, or the
				// service rejects the signature.
				yn("sv", "2018-03-28");
				yC("sp", permissions);
				yC("st", startTime);
				yC("se", expiryTime);
				yn("sr", pathConv.j() > 0 ? "f" : "s");
				
				url.dRo(shareName.y());
				
				if (pathConv.j() > 0)
				{
					url.dRu(pathConv.y());
				}
				
				// Passing true skips any SAS parameter whose name is already in the query, so user
				// parameters cannot override sv, sp, st, se or sr.
				AddQueryParams(true);

				signer.e(account.y(), accessKey.y());
				// The canonical resource is share plus path, with no scheme or host, and it is
				// signed with the account key.
				signer.H("file", url.y(), elj, ((BlobClientCore)this).T);
				
				this.yn("sig", ((BlobClientCore)this).T.y());

				// The absolute URL is built only after signing, so the resource that was signed
				// does not include the host or any stored SAS token.
				this.BuildUrl(shareName.y(), pathConv.y(), url);
				this.BuildRequestUrl(url.y(), ((BlobClientCore)this).T);
			}
			finally
			{
				// The SAS query parameters queued here are cleared in every case so they never
				// reach a later request.
				ClearState();
			}
			returnValue = ((BlobClientCore)this).T.y();
			return returnValue;
		}

		/// <summary>
		/// Performs the GetRanges API operation as described in the Microsoft 
		/// documentation.
		/// </summary>
		/// <param name="filePath">Path relative to the root of the share identifying the 
		/// file to be enumerated.</param>
		public void ListFileRanges(string filePath)
		{
			CheckShare();
			t(filePath, "FilePath must be specified when calling this method.", true);

			var url = new TextBuffer();
			
			BuildUrl(shareName.y(), filePath, url);
			yn("comp", "rangelist");
			b(url.y(), 1, "");
			H("/Ranges");
			ranges.Clear();

			// Range entries are numbered from 1 when read from the parsed XML.
			int count = zW();
			if (count > 0)
			{
				for (int i = 1; i <= count; i++)
				{
					var entry = new RangeState();

					P("/Ranges", i, "/Start");
					entry.SetStart(zQ());
					
					P("/Ranges", i, "/End");
					entry.SetEnd(zQ());

					ranges.Add(entry);
				}
			}
		}

		/// <summary>
		/// Gets Azure File Storage properties and usage statistics of a share as described in the Microsoft 
		/// documentation (the GetShareProperties and GetShareStats operations).
		/// </summary>
		public void GetShareStats()
		{
			CheckShare();

			var item = new ElementState();

			try
			{
				// elk keeps SendRequest from calling zz between the two requests; it is reset in
				// finally so later single requests behave normally.
				elk = true;
				zz();

				var url = new TextBuffer();
				
				BuildUrl(shareName.y(), "", url);
				yn("restype", "share");
				
				b(url.y(), 3, "");
				FillShareEntry(shareName.y(), item);
				
				ReadMetadataHeaders();
				
				// The first request's query parameters were used up when it was sent, so restype
				// is added again for the stats request.
				yn("restype", "share");
				yn("comp", "stats");
				
				b(url.y(), 1, "");
				H("/ShareStats/ShareUsage");

				item.SetPosition(zN());

				shares.Clear();
				shares.Add(item);
			}
			finally
			{
				elk = false;
			}
			NotifyShareEntry(item.GetTagText(), item.GetValueText(), item.GetKeyText(), item.GetIndex());
		}

		/// <summary>
		/// Performs the ListDirsAndFiles API operation as described in the Microsoft 
		/// documentation.
		/// </summary>
		/// <param name="directoryPath">Path relative to the root of the share identifying the 
		/// directory to be enumerated.</param>
		public void ListDirectory(string directoryPath)
		{
			CheckShare();

			var conv = new TextBuffer();
			var url = new TextBuffer();
			
			NormalizePath(directoryPath, conv);
			this.BuildUrl(shareName.y(), conv.y(), url);

			yn("restype", "directory");
			yn("comp", "list");
			yC("marker", marker.y());
			yC("prefix", prefix.y());
			
			if (maxResults > 0)
			{
				yE("maxresults", maxResults);
			}
			
			b(url.y(), 1, "");
			
			// When a continuation marker is set and p is set, results are added to the earlier
			// page instead of replacing it.
			if (!p || marker.j() == 0)
			{
				files.Clear();
			}

			ParseDirectoryEntries(shareName.y(), conv.y());
			
			// When the response has no NextMarker, the marker is cleared, which marks the listing
			// as complete.
			if (!M("/EnumerationResults/NextMarker", marker))
			{
				marker.D();
			}
		}

		/// <summary>
		/// Performs the ListShares API operation as described in the Microsoft 
		/// documentation.
		/// </summary>
		public void ListShares()
		{
			var url = new TextBuffer();

			BuildUrl("", "", url);
			yn("comp", "list");
			yC("marker", shareMarker.y());
			yC("prefix", prefix.y());

			if (maxResults > 0)
			{
				yE("maxresults", maxResults);
			}

			b(url.y(), 1, "");

			if (!p || shareMarker.j() == 0)
			{
				shares.Clear();
			}

			ParseShares();

			// With no NextMarker the share marker is cleared, so the next call starts again from
			// the first page.
			if (!M("/EnumerationResults/NextMarker", shareMarker))
			{
				shareMarker.D();
			}
		}

		/// <summary>
		/// Performs the PutRange API operation as described in the Microsoft 
		/// documentation.
		/// </summary>
		/// <param name="destFilePath">Path relative to the root of the share identifying the 
		/// file to write.</param>
		/// <param name="writeOffset">Byte to start writing at.</param>
		public void WriteRangeAtOffset(string destFilePath, long writeOffset)
		{
			CheckShare();
			t(destFilePath, "FilePath must be specified when calling this method.", true);

			if (writeOffset < 0)
			{
				throw new EdiException(202, "WriteOffset must be greater than or equal to 0.");
			}

			TextBuffer url = new TextBuffer();
			
			BuildUrl(shareName.y(), destFilePath, url);
			PutRange(url.y(), writeOffset, null);
		}

		/// <summary>
		/// Performs the ResizeFile API operation as described in the Microsoft 
		/// documentation.
		/// </summary>
		/// <param name="destFilePath">Path relative to the root of the share identifying the 
		/// file to resize.</param>
		/// <param name="newSize">The new maximum size, in bytes, of the file.</param>
		public void ResizeFile(string destFilePath, long newSize)
		{
			CheckShare();
			t(destFilePath, "FilePath must be specified when calling this method.", true);

			if (newSize < 0)
			{
				throw new EdiException(202, "NewSize must be greater than or equal to 0.");
			}

			TextBuffer url = new TextBuffer();
			
			BuildUrl(shareName.y(), destFilePath, url);
			yn("comp", "properties");
			yA("x-ms-content-length", newSize);
			
			b(url.y(), 5, "");
		}

		/// <summary>
		/// Performs the SetShareProperties API operation as described in the Microsoft 
		/// documentation.
		/// </summary>
		/// <param name="quota">Specifies the maximum size in gigabytes, of the 
		/// share.</param>
		public void SetShareQuota(int quota)
		{
			CheckShare();

			if (quota < 1)
			{
				throw new EdiException(202, "Quota must be greater than or equal to 1.");
			}

			TextBuffer url = new TextBuffer();
			
			BuildUrl(shareName.y(), "", url);
			yn("restype", "share");
			yn("comp", "properties");
			yy("x-ms-share-quota", quota);
			
			b(url.y(), 5, "");
		}

		/// <summary>
		/// Sets the metadata of a file, directory or share.
		/// </summary>
		/// <param name="path">Path relative to the root of the share identifying the 
		/// directory or file the operation will be performed against. Unless the share is 
		/// targeted this value must not be empty.</param>
		/// <param name="resourceType">Value specifying whether the operation is executed 
		/// against a file, folder, or share. Set this property to 0 for file, or 1 for 
		/// folder or 2 for share.</param>
		public void SetMetadata(string path, int resourceType)
		{
			CheckShare();

			if (!(resourceType >= 0 && resourceType <= 2))
			{
				throw new EdiException(202, "ResourceType must be 0, 1, or 2.");
			}

			// Files and directories need a path; a share (type 2) ignores the path and targets the
			// share root.
			if (resourceType < 2 && (path == null || b(path) == 0))
			{
				var buf = new TextBuffer();
				buf.t("Path must be specified when calling this method with a ResourceType of %d.", resourceType);
				throw new EdiException(604, buf.y());
			}

			var url = new TextBuffer();

			BuildUrl(shareName.y(), resourceType < 2 ? path : "", url);
			AddMetadataHeaders();
			yn("comp", "metadata");
			
			if (resourceType == 1)
			{
				yn("restype", "directory");
			}
			else if (resourceType == 2)
			{
				yn("restype", "share");
			}
			
			b(url.y(), 5, "");
		}

		/// <summary>
		/// Uploads the current content to the file at the given path.
		/// </summary>
		/// <param name="destFilePath">Path relative to the root of the share identifying the 
		/// file to write to.</param>
		/// <returns>Path of the file relative to the root of the share.</returns>
		public string GetFileUri(string destFilePath)
		{
			CheckShare();
			t(destFilePath, "NewFilePath must be specified when calling this method.", true);

			TextBuffer url = new TextBuffer();
			
			NormalizePath(destFilePath, url);
			UploadFile(url.y());
			((BlobClientCore)this).T.dTN(url);
			
			string returnValue = ((BlobClientCore)this).T.y();
			return returnValue;
		}

		/// <summary>
		/// Adds the collected metadata as request headers, prefixing names with "x-ms-meta-" where needed.
		/// </summary>
		private void AddMetadataHeaders()
		{
			var headerName = new TextBuffer();

			for (int index = 0; index < metadata.Count; index++)
			{
				var pair = (TextPair)metadata[index];

				headerName.dRo(pair.GetLeftText());

				// A name that already has the "x-ms-meta-" prefix is sent unchanged; "color"
				// becomes "x-ms-meta-color".
				if (!headerName.dTh("x-ms-meta-"))
				{
					headerName.dRo("x-ms-meta-");
					headerName.dRu(pair.GetLeftText());
				}

				yr(headerName.y(), pair.GetRightText());
			}
		}

		/// <summary>
		/// Builds the absolute URL of a share or of a path within a share.
		/// </summary>
		private void BuildUrl(string share, string path, TextBuffer url)
		{
			url.dRo(useHttps ? "https://" : "http://");
			url.dRu(account.y());
			url.dRu(".file");
			url.dRu(endpoint.y());
			url.dRz('/');

			if (b(share) > 0)
			{
				url.dRu(share);

				if (b(path) > 0)
				{
					// A slash is inserted only when the path does not already start with one, so
					// "a/b" and "/a/b" give the same URL.
					if (O("/", path, 1) != 0)
					{
						url.dRz('/');
					}

					SharedKeySigner.K(path, url);

					// A trailing slash is dropped so that directory and file URLs end the same
					// way.
					if (url.dTg("/"))
					{
						url.e(0, url.j() - 1);
					}
				}
			}

			AppendSasToken(url);
		}

		/// <summary>
		/// Makes the path start with a slash and removes a trailing slash.
		/// </summary>
		private void NormalizePath(string path, TextBuffer result)
		{
			result.D();

			if (O("/", path, 1) != 0)
			{
				result.dRz('/');
			}

			result.dRu(path);

			// A lone "/" is kept; "/dir/" becomes "/dir", and "" becomes "/".
			if (result.j() > 1 && result.dTg("/"))
			{
				result.e(0, result.j() - 1);
			}
		}

		private void GetEntryProperties(string path, int resourceType)
		{
			var url = new TextBuffer();

			NormalizePath(path, ((BlobClientCore)this).T);
			BuildUrl(shareName.y(), ((BlobClientCore)this).T.y(), url);

			if (resourceType == 1)
			{
				yn("restype", "directory");
			}

			var entry = new ExportState();

			b(url.y(), 3, "");
			FillFileEntry(shareName.y(), ((BlobClientCore)this).T.y(), resourceType, entry);
			ReadMetadataHeaders();

			if (resourceType == 0)
			{
				ReadCopyHeaders();
			}

			files.Clear();
			files.Add(entry);
			NotifyFileEntry(entry.GetNamespaceText(), entry.GetLocalText(), entry.GetBaseUriText(), entry.GetDepth(), entry.GetPrefixText(), entry.GetRevision(), entry.GetTypeText());
		}

		private void ReadCopyHeaders()
		{
			copyId.dRo(jn("x-ms-copy-id"));
			copyProgress.dRo(jn("x-ms-copy-progress"));
			copyStatus.dRo(jn("x-ms-copy-status"));
			copyStatusDesc.dRo(jn("x-ms-copy-status-description"));
		}

		private void ReadMetadataHeaders()
		{
			// Metadata is replaced, not merged, with what the server returned, so names added
			// earlier for sending are lost.
			metadata.Clear();

			var headerName = new TextBuffer();
			ObjectList headers = RG();

			for (int index = 0; index < headers.Count; index++)
			{
				var header = (AttachmentItem)headers[index];

				headerName.dRo(header.G());

				if (headerName.dTh("x-ms-meta-"))
				{
					// 10 is the length of "x-ms-meta-", so only the bare metadata name is stored.
					headerName.dTd(10);
					AddMetadata(headerName.y(), header.r());
				}
			}
		}

		private void FillFileEntry(string share, string path, int resourceType, ExportState entry)
		{
			var buffer = new TextBuffer();

			entry.SetNameText(jn("Content-MD5"));
			entry.SetValueText(jn("Content-Type"));
			entry.SetTypeText(jn("ETag"));
			entry.SetPrefixText(jn("Last-Modified"));

			buffer.dRo(path);
			// The entry name is the part after the last '/'; "/dir/a.txt" gives "a.txt".
			buffer.dTd(buffer.dTS('/') + 1);

			entry.SetNamespaceText(buffer.y());
			entry.SetLocalText(path);
			entry.SetBaseUriText(share);

			buffer.dRo(jn("Content-Length"));
			// A missing Content-Length header gives a size of 0, as it does for directories.
			entry.SetRevision(buffer.j() > 0 ? buffer.O() : 0L);
			entry.SetDepth(resourceType);
		}

		private void ParseDirectoryEntries(string share, string directory)
		{
			H("/EnumerationResults/Entries");

			int count = zW();
			int resourceType;
			var path = new TextBuffer();

			for (int index = 1; index <= count; index++)
			{
				b("/EnumerationResults/Entries", index);
				// Any entry element other than "File" is treated as a directory (resource type 1).
				resourceType = ((AuthenticatorBase)this).Ba("File", zi()) == 0 ? 0 : 1;

				path.dRo(directory);
				if (!path.dTg("/"))
				{
					path.dRz('/');
				}
				P("/EnumerationResults/Entries", index, "/Name");
				path.dRu(zR());

				var entry = new ExportState();

				entry.SetNamespaceText(zR());
				entry.SetLocalText(path.y());
				entry.SetBaseUriText(share);
				entry.SetDepth(resourceType);

				if (resourceType == 0)
				{
					P("/EnumerationResults/Entries", index, "/Properties/Content-Length");
					entry.SetRevision(zQ());
				}

				files.Add(entry);
				NotifyFileEntry(entry.GetNamespaceText(), entry.GetLocalText(), entry.GetBaseUriText(), entry.GetDepth(), entry.GetPrefixText(), entry.GetRevision(), entry.GetTypeText());
			}
		}

		private void FillShareEntry(string share, ElementState entry)
		{
			var quota = new TextBuffer();

			entry.SetKeyText(jn("ETag"));
			entry.SetValueText(jn("Last-Modified"));
			entry.SetTagText(share);

			quota.dRo(jn("x-ms-share-quota"));
			entry.SetIndex(quota.f());
		}

		private void ParseShares()
		{
			H("/EnumerationResults/Shares");

			int count = zW();

			for (int index = 1; index <= count; index++)
			{
				var entry = new ElementState();

				P("/EnumerationResults/Shares", index, "/Properties/Etag");
				entry.SetKeyText(zR());

				P("/EnumerationResults/Shares", index, "/Properties/Last-Modified");
				entry.SetValueText(zR());

				P("/EnumerationResults/Shares", index, "/Name");
				entry.SetTagText(zR());

				P("/EnumerationResults/Shares", index, "/Properties/Quota");
				entry.SetIndex(zN());

				shares.Add(entry);
				NotifyShareEntry(entry.GetTagText(), entry.GetValueText(), entry.GetKeyText(), entry.GetIndex());
			}
		}

		/// <summary>
		/// Writes the given data, or the current content, to the file starting at the given offset.
		/// </summary>
		private void PutRange(string url, long offset, ByteBuffer data)
		{
			var range = new TextBuffer();

			// The range end is inclusive, so last is offset plus length minus one; offset 100 with
			// 50 bytes gives "bytes=100-149". A zero length gives "bytes=offset-offset".
			long length = data != null ? data.dSd() : jk(content);
			long last = length;

			if (last > 0)
			{
				last--;
			}

			last += offset;

			yn("comp", "range");
			yr("x-ms-write", "update");

			range.dRo("bytes=");
			range.dRF(offset);
			range.dRz('-');
			range.dRF(last);
			yr("x-ms-range", range.y());

			try
			{
				jS(length);

				if (data != null)
				{
					SendRequest(url, 5, data.dlv(), data.dSd(), false);
				}
				else if (ju(""))
				{
					SendRequest(url, 5, content.dlv(), content.dSd(), false);
				}
				else
				{
					// When there is no in-memory payload, only the length is handed to the signer
					// before the request is sent.
					signer.j(length);
					b(url, 5, "");
				}
			}
			finally
			{
				// zp runs even when the write fails, so the state set up by jS(length) never
				// outlives this call.
				zp();
			}
		}

		/// <summary>
		/// Uploads the current content to the given file.
		/// </summary>
		/// <param name="destFilePath">Path relative to the root of the share identifying the 
		/// file to write bytes to.</param>
		private void UploadFile(string destFilePath)
		{
			zY();

			TextBuffer tempURL = new TextBuffer();
			bool uploadedChunk = false;
			long len = jk(content);
			
			if ((len > 0 || elh != null) && zC())
			{
				ja(tempURL);
				P(tempURL.y(), true, content, elh);
				uploadedChunk = true;
				// Once content has been staged at tempURL, the upload length is re-read from that
				// location, not taken from content.
				len = jr(tempURL.y());
			}

			try
			{
				elk = true;
				zz();

				// The file is only created when elc is 0, at the start of a transfer; when elc is
				// above 0 the upload continues at that offset in the existing file.
				if (elc == 0)
				{
					CreateFile(destFilePath, len);
				}
				
				BuildUrl(shareName.y(), destFilePath, uploadUrl);
				c(len, content, tempURL.y());
			}
			finally
			{
				elk = false;

				// The staged copy is removed only if this call made it.
				if (uploadedChunk)
				{
					jc(tempURL.y());
				}
				
				// ClearState runs last, so nothing from this upload, even a failed one, carries
				// into the next request.
				ClearState();
			}
		}

		private void CheckShare()
		{
			if (shareName.j() == 0)
			{
				throw new EdiException(604, "Share must be set before calling this method.");
			}
		}

		protected internal override void WriteChunk(ByteBuffer _in, long offset)
		{
			// Each chunk is written at elc, the running byte offset, and elc then advances by the
			// chunk size; with 4 MiB chunks the second chunk starts at 4194304.
			PutRange(uploadUrl.y(), elc, _in);
			elc += _in.dSd();
		}

		/// <summary>
		/// Handles appending the SAS token for an absolute URL built by this class.
		/// This method is used to specify the resource being accessed in cases where the 
		/// request URL doesn't include the SAS.
		/// </summary>
		/// <param name="url">Absolute URL of the resource being accessed.</param>
		private void AppendSasToken(TextBuffer url)
		{
			if (b(SasQuery()) > 0)
			{
				TextBuffer sasTokenBuf = new TextBuffer();

				sasTokenBuf.dRo(SasQuery());

				// Anything up to and including a leading '?' in the stored token is stripped, so
				// "?sv=..." and "sv=..." are appended the same way.
				int idx = sasTokenBuf.dTT('?');

				if (idx > -1)
				{
					sasTokenBuf.dTd(idx + 1);
				}

				idx = url.dTT('?');

				if (idx == -1)
				{
					url.dRu("?");
				}
				else
				{
					url.dRu("&");
				}

				url.dRu(sasTokenBuf.y());
			}
		}

		private void AddQueryParams(bool removeDup)
		{
			for (int i = 0; i < this.sasParams.Count; i++)
			{
				var param = (QueryParameter)this.sasParams[i];

				if (removeDup && yG(elj, param.f()))
				{
					continue;
				}

				yn(param.f(), param.b());
			}
		}

		private void BuildRequestUrl(string url, TextBuffer conv)
		{
			conv.dRo(url);
			conv.e();

			for (int i = 0; i < this.sasParams.Count; i++)
			{
				var param = (QueryParameter)this.sasParams[i];
				if (yG(elj, param.f()))
				{
					continue;
				}
				yn(param.f(), param.b());
			}

			int idx = conv.dTT('?');

			if (idx > -1)
			{
				StringList queryParamArray = new StringList();

				e(conv.dTx(idx + 1), "&", queryParamArray);
				
				// The original query is cut off here and rebuilt from elj below, so every query
				// parameter ends up in one list and gets the same encoding.
				conv.e(0, idx);

				TextBuffer name = new TextBuffer();
				TextBuffer value = new TextBuffer();

				for (int i = 0; i < queryParamArray.r(); i++)
				{
					name.dRo(queryParamArray.dCh(i));

					idx = name.dTT('=');

					// Only a "name=value" pair with a non-empty name and value is split and
					// decoded; an entry with an empty name ("=x") is dropped, and an entry with no
					// value is kept with an empty value.
					if (idx >= 0 && idx < name.j() - 1)
					{
						if (idx > 0)
						{
							value.dRo(name.dTx(idx + 1));
							value.M();
							name.e(0, idx);
						}
						else
						{
							continue;
						}
					}
					else
					{
						value.D();
					}

					yn(name.y(), value.y());
				}
			}

			for (int i = 0; i < elj.Count; i++)
			{
				var param = (QueryParameter)elj[i];
				// The first parameter is joined with '?' and every later one with '&'.
				conv.dRz(i > 0 ? '&' : '?');
				conv.dTp(param.f());
				conv.dRz('=');
				conv.dTp(param.b());
			}
		}

		private void AddRequestHeaders()
		{
			var reqStr = new TextBuffer();

			yr("x-ms-version", "2018-03-28");

			var lineBuf = new EdiPathParser();

			HeaderEntry msHeader = null;

			// Each "Name: value" line becomes a header; a line with no colon is appended, after a
			// space, to the header above it.
			lineBuf.e(headerText.y(), "\r\n");
			lineBuf.H(true);

			while (lineBuf.M())
			{
				reqStr.dRo(lineBuf.b());

				int idx = reqStr.dTT(':');

				if (idx >= 0)
				{
					msHeader = new HeaderEntry();

					msHeader.K(reqStr.y(), idx);
					// The text after the colon, trimmed, becomes the header value.
					reqStr.dTo(idx + 1);
					reqStr.K();
					msHeader.n(reqStr.y());

					eli.Add(msHeader);
				}
				else if (msHeader != null)
				{
					reqStr.K();
					msHeader.X(" ");
					msHeader.X(reqStr.y());
				}
			}
		}

		private void SignRequest(int resType, string dateStr)
		{
			var resource = new TextBuffer();
			var canonResource = new TextBuffer();

			y(resType, resource);
			signer.e(account.y(), accessKey.y());
			
			signer.O(resource.y(), dateStr, elj, eli, canonResource);
			dWz(canonResource.y());
		}

		private void WriteRequestHeaders()
		{
			var reqStr = new TextBuffer();
			
			for (int i = 0; i < eli.Count; i++)
			{
				var pair = (QueryParameter)eli[i];
				reqStr.dRu(pair.f());
				reqStr.dRu(": ");
				reqStr.dRu(pair.b());
				reqStr.dRu("\r\n");
			}

			base.dim(reqStr.y());
		}

		
		/// <summary>
		/// Prepares, signs and sends the HTTP request to the server.
		/// </summary>
		/// <param name="url">URL of the request.</param>
		/// <param name="treeServerMethod">Code of the HTTP method of the request.</param>
		/// <param name="data">Array containing content payload of bytes to upload in a PUT 
		/// or PATCH request.</param>
		/// <param name="byteCount">Number of bytes to send; a negative value sends the whole array.</param>
		/// <param name="updateLength">Flag passed on when the request is sent.</param>
		protected internal override void SendRequest(string url, int treeServerMethod, byte[] data, int byteCount, bool updateLength)
		{
			// A negative byteCount means send the whole array, so data must not be null in that
			// case or Length throws.
			if (byteCount < 0)
			{
				byteCount = data.Length;
			}

			try
			{
				var dateStr = new TextBuffer();
				
				// Queued SAS parameters go into the query first so BuildRequestUrl and the signer
				// see them with the rest of the query.
				AddQueryParams(false);
				BuildRequestUrl(url, dateStr);
				AddRequestHeaders();
				
				if (byteCount > 0)
				{
					signer.j(byteCount);
				}
				
				// Signing has to follow AddRequestHeaders and the content length, because the
				// headers collected so far are passed to the signer and become part of the string
				// it signs.
				SignRequest(treeServerMethod, dateStr.y());
				WriteRequestHeaders();
				jS(dateStr.y());

				b(data, 0, byteCount);
				
				Z(treeServerMethod, updateLength);
			}
			finally
			{
				// While elk is set, an outer operation is running several requests in one
				// sequence, so the per-request call here is skipped and left to that caller.
				if (!elk)
				{
					zz();
				}
				
				zv();
				// Per-request state is cleared even when sending throws, so a failed request never
				// leaks headers or query parameters into the next one.
				ClearState();
			}
		}

		/// <summary>
		/// Clears the state kept for a single request.
		/// </summary>
		protected internal override void ClearState()
		{
			base.ClearState();
			base.dWz("");
			base.dWo("");
			base.dim("");
			base.StatusText("");
		}

		/// <summary>
		/// Checks the response headers for an error code reported by the server.
		/// </summary>
		protected internal override void CheckResponseError()
		{
			string errorCode = jn("x-ms-error-code");

			if (b(errorCode) > 0)
			{
				var buffer = new TextBuffer();

				try
				{
					buffer.t("Server Error [%s]: ", errorCode);
					buffer.dRu(jk(bz()));
				}
				catch (System.Exception) { }

				// If the message could not be built, nothing is thrown and the response is left to
				// other handling.
				if (buffer.j() == 0)
				{
					return;
				}

				// Authentication failures get their own error code (603) so callers can tell them
				// apart from other server errors (600).
				if (buffer.dTQ("AuthenticationFailed"))
				{
					throw new EdiException(603, buffer.y());
				}
				
				throw new EdiException(600, buffer.y());
			}
		}

		/// <summary>
		/// Parses the error response received from the server and throws it.
		/// </summary>
		protected internal override void ParseErrorResponse(TextBuffer response)
		{
			var buffer = new TextBuffer();

			zS();

			try
			{
				base.T.M(response.y());
				base.T.FZ();

				H("/Error/Code");
				buffer.t("Server Error [%s]", zR());
				
				if (base.D("/Error/Message"))
				{
					buffer.dRu(": ");
					buffer.dRu(zR());
				}

				if (base.D("/Error/Reason"))
				{
					buffer.dRu(" (Reason: ");
					buffer.dRu(zR());
					buffer.dRz(')');
				}

				if (base.D("/Error/HeaderName"))
				{
					buffer.dRu(" (HeaderName: ");
					buffer.dRu(zR());
					buffer.dRz(')');
				}
			}
			catch (System.Exception)
			{
				// An unparseable error body still ends in an exception, just with a generic
				// message.
				buffer.dRo("Unable to parse the response error from the received data.");
			}

			if (buffer.dTQ("AuthenticationFailed"))
			{
				throw new EdiException(603, buffer.y());
			}
			
			throw new EdiException(600, buffer.y());
		}

		/// <summary>
		/// Fires the FileProgress event.
		/// </summary>
		/// <param name="pathFileIndex">Index of the path file.</param>
		/// <param name="percentComplete">Percentage of file completed in the transfer.</param>
		/// <param name="useCancel">Flag indicating whether to cancel the transfer.</param>
		public override void NotifyProgress(int pathFileIndex, int percentComplete, bool[] useCancel)
		{
			if (eventSink != null)
			{
				eventSink.NotifyProgress(pathFileIndex, percentComplete, useCancel);
			}
		}

		/// <summary>
		/// Fires the file entry event.
		/// </summary>
		/// <param name="name">Name of the file or directory.</param>
		/// <param name="path">Path of the entry relative to the root of the share.</param>
		/// <param name="share">Share holding the entry.</param>
		/// <param name="resourceType">0 for a file, 1 for a directory.</param>
		/// <param name="lastModified">Date and time of the last modification.</param>
		/// <param name="size">Size of the file in bytes.</param>
		/// <param name="etag">ETag of the entry.</param>
		public void NotifyFileEntry(string name, string path, string share, int resourceType, string lastModified, long size, string etag)
		{
			if (eventSink != null)
			{
				eventSink.NotifyFileEntry(name, path, share, resourceType, lastModified, size, etag);
			}
		}

		/// <summary>
		/// Fires the share entry event.
		/// </summary>
		/// <param name="name">Name of the share.</param>
		/// <param name="lastModified">Date and time of the last share modification.</param>
		/// <param name="etag">ETag of the share.</param>
		/// <param name="quota">Size in gigabytes of the share.</param>
		public void NotifyShareEntry(string name, string lastModified, string etag, int quota)
		{
			if (eventSink != null)
			{
				eventSink.NotifyShareEntry(name, lastModified, etag, quota);
			}
		}


		private int createShareQuota;
		private bool deleteShareSnapshots;
		private int maxResults;
		private bool sendMetadata;
		private bool sendMetadataOnCopy;
		private bool useHttps;
		private SharedKeySigner signer;
		private ObjectList metadata = new ObjectList();
		private ObjectList sasParams = new ObjectList();
		private ObjectList ranges = new ObjectList();
		private ObjectList files = new ObjectList();
		private ObjectList shares = new ObjectList();
		private TextBuffer accessKey = new TextBuffer();
		private TextBuffer account = new TextBuffer();
		private TextBuffer copyId = new TextBuffer();
		private TextBuffer copyProgress = new TextBuffer();
		private TextBuffer copyStatus = new TextBuffer();
		private TextBuffer copyStatusDesc = new TextBuffer();
		private TextBuffer endpoint = new TextBuffer();
		private TextBuffer prefix = new TextBuffer();
		private ByteBuffer content = new ByteBuffer();
		private TextBuffer marker = new TextBuffer();
		private TextBuffer shareName = new TextBuffer();
		private TextBuffer sasToken = new TextBuffer();
		private TextBuffer shareMarker = new TextBuffer();
		private TextBuffer headerText = new TextBuffer();
		private IFileEventSink eventSink = null;
		private TextBuffer uploadUrl = new TextBuffer();
	}

	#pragma warning restore 109, 114, 219, 429, 168, 162
}
