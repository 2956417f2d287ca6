using System;
using OZiPvd;

namespace dds240O
{
	internal class dtB : dtj, dtV, Oqg, Ls
	{
		private int createLinkAccess = 0;
		private bool createLinkAllowDownloads = true;
		private int downloadMode = 0;
		private dtR accountInfo = new dtR();
		private int maxResults = -1;
		private bool hashSimpleUploads = false;
		private int maxSearchResults = -1;
		private dRs auxiliaryList = new dRs();
		private IIW dataBuffer = new IIW();
		private bool noContentType = false;
		private bool skipDefaultParams = false;
		private int lastListMode = -1;
		private int thumbnailFormat = 0;
		private int thumbnailSize = 0;
		private bool keepMethodState = false;
		private dRs extraQueryParams = new dRs();
		private WLk accessToken = new WLk();
		private WLk createLinkExpiration = new WLk();
		private WLk createLinkPassword = new WLk();
		private WLk defaultAccountFields = new WLk();
		private WLk defaultResourceFields = new WLk();
		private WLk metadataUpdateOrder = new WLk();
		private WLk listMarker = new WLk();
		private WLk uploadSessionUrl = new WLk();
		private WLk retryAfter = new WLk();
		private WLk searchOffset = new WLk();
		private WLk uploadTempFile = new WLk();
		private WLk clientCreatedTime = new WLk();
		private WLk clientModifiedTime = new WLk();
		private WLk uploadExpDate = new WLk();
		private WLk versionId = new WLk();
		private WLk versionsOffset = new WLk();
		private dRs resources = new dRs();
		private dsF multipart = null;
		private dgU oauth = null;
		private dtV parentStore = null;
		//Methods: Constructor
		public dtB(object parent, object settings):base(parent, settings)
		{
			if (parent is dtV)
				parentStore = (dtV)parent;
			multipart = new dsF(parent, settings);
			oauth = new dgU(null, settings, this);
			oauth.g("https://app.box.com/api/oauth2/authorize", "https://api.box.com/oauth2/token", "");
			ResetState();
		}

		private void ResetState()
		{
			// Reset all properties to their default values.
			createLinkAccess = 0;
			createLinkAllowDownloads = true;
			downloadMode = 0;
			accountInfo.i();
			base.c = -1;
			createLinkExpiration.h();
			createLinkPassword.h();
			defaultAccountFields.J("address,created_at,enterprise,id,login,max_upload_size,modified_at,my_tags,name,phone,role,space_amount,space_used,status,type");
			defaultResourceFields.J("content_created_at,content_modified_at,created_at,created_by,description,etag,expires_at,file_version,id,item_status,modified_at,modified_by,name,owned_by,parent,purged_at,sha1,shared_link,size,sync_state,tags,trashed_at,type");
			maxResults = -1;
			hashSimpleUploads = false;
			auxiliaryList.Clear();
			maxSearchResults = -1;
			metadataUpdateOrder.h();
			listMarker.h();
			multipart.k();
			extraQueryParams.Clear();
			resources.Clear();
			dataBuffer.B();
			uploadSessionUrl.h();
			retryAfter.h();
			searchOffset.h();
			uploadTempFile.h();
			clientCreatedTime.h();
			clientModifiedTime.h();
			uploadExpDate.h();
			versionId.h();
			versionsOffset.h();
			noContentType = false;
			skipDefaultParams = false;
			lastListMode = -1;
			thumbnailFormat = 0;
			thumbnailSize = 0;
			keepMethodState = false;

			// Reset the request related properties to their default values.
			yI("application/json");
			kt(1);

			// Clear login information
			accessToken.h();

			// Reset OAuth settings
			oauth.g("https://app.box.com/api/oauth2/authorize", "https://api.box.com/oauth2/token", "");

		}

		public override void Vp(string value)
		{
			// We should retain the token value if it is not cleared by the 
			// respective SET call.
			accessToken.J(value);
			base.Vp(value);
		} //OAuthAccessToken String Property

		public override string fO() // OAuthAccessToken String property getter
		{
			return (accessToken.R());
		}

		public int C() //CreateLinkAccess Integer
		{
			return (createLinkAccess);
		}
		public void g(int access)
		{
			// 0-2 match the values from ParseSharedLinkAccess: 2 collaborators, 1 company, 0
			// anything else.
			if ((access >= 0) && (access <= 2))
				createLinkAccess = access;
			else
				throw new WIk(202, "CreateLinkAccess must be set to 0, 1, or 2.");
		}

		public int B() //MaxResults Integer
		{
			return (maxResults);
		}
		public void C(int count)
		{
			// -1 leaves the limit off the request; 1-1000 sends it as "limit".
			if ((count == -1) || ((count >= 1) && (count <= 1000)))
				maxResults = count;
			else
				throw new WIk(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
		}

		public int m() //MaxSearchResults Integer
		{
			return (maxSearchResults);
		}
		public void B(int count)
		{
			// -1 leaves the limit off the search request; 1-200 sends it as "limit".
			if ((count == -1) || ((count >= 1) && (count <= 200)))
				maxSearchResults = count;
			else
				throw new WIk(202, "Valid values for MaxSearchResults are -1 or 1-200 (inclusive).");
		}

		public string J() //paging marker getter
		{
			return (listMarker.R());
		}

		public void m(string marker) //paging marker setter
		{
			listMarker.J(marker);
		}

		public dRs x() //Resources collection
		{
			return (resources);
		}

		public int R() //ThumbnailFormat Integer
		{
			return (thumbnailFormat);
		}
		public void J(int format)
		{
			if ((format >= 0) && (format <= 1))
				thumbnailFormat = format;
			else
				throw new WIk(202, "ThumbnailFormat must be set to 0 or 1");
		}

		public int U() //ThumbnailSize Integer
		{
			return (thumbnailSize);
		}
		/// <summary>
		/// Sizes 1-6 map to 64, 94, 128, 160, 256 and 320 pixels; 0 maps to 32.
		/// </summary>
		public void x(int size)
		{
			if ((size >= 0) && (size <= 6))
				thumbnailSize = size;
			else
				throw new WIk(202, "ThumbnailSize must be set to a value in the range 0-6 (inclusive).");
		}

		public override void yI() //Reset method
		{
			// Reset the base component
			base.yI();

			// Reset this component
			ResetState();
		}

		protected internal override string Gc(IWP prop) //GetProperty method
		{
			int index;
			if (prop.F("AccountMaxFileSize") && prop.a()) return (accountInfo.Y().ToString());
			else if (prop.F("ClientCreatedTime")) { if (prop.a()) return (clientCreatedTime.R() ); else clientCreatedTime.J(prop.d());}
			else if (prop.F("ClientModifiedTime")) { if (prop.a()) return (clientModifiedTime.R()); else clientModifiedTime.J(prop.d());}
			else if (prop.F("CreateLinkAccess")) { if (prop.a()) return (this.C().ToString()); else g(prop.s());}
			else if (prop.F("CreateLinkAllowDownloads")) { if (prop.a()) return (createLinkAllowDownloads ? "True" : "False"); else createLinkAllowDownloads = prop.R();}
			else if (prop.F("CreateLinkExpiration")) { if (prop.a()) return (createLinkExpiration.R()); else createLinkExpiration.J(prop.d());}
			else if (prop.F("CreateLinkPassword")) {if (prop.a()) return (createLinkPassword.R()); else createLinkPassword.J(prop.d());}
			else if (prop.F("DefaultAccountFields")) { if (prop.a()) return (defaultAccountFields.R()); else defaultAccountFields.J(prop.d());}
			else if (prop.F("DefaultResourceFields")) { if (prop.a()) return (defaultResourceFields.R()); else defaultResourceFields.J(prop.d());}
			else if (prop.F("HashSimpleUploads")) { if (prop.a()) return (hashSimpleUploads ? "True" : "False"); else hashSimpleUploads = prop.R();}
			else if (prop.F("MaxResults")) { if (prop.a()) return (this.B().ToString()); else this.C(prop.s());}
			else if (prop.F("MaxSearchResults")) { if (prop.a()) return (this.m().ToString()); else this.B(prop.s());}
			else if (prop.F("MetadataUpdateOrder")) { if (prop.a()) return (metadataUpdateOrder.R()); else metadataUpdateOrder.J(prop.d());}
			else if (prop.F("ResourceClientCreatedTime") && prop.a()) { index = prop.m(); if ((index < 0) || (index >= resources.Count)) throw new WIk(605, "Invalid index."); return (((dtm)resources[index]).x());}
			else if (prop.F("ResourceClientModifiedTime") && prop.a()) { index = prop.m(); if ((index < 0) || (index >= resources.Count)) throw new WIk(605, "Invalid index."); return (((dtm)resources[index]).T());}
			else if (prop.F("ResourceExpirationTime") && prop.a()) { index = prop.m(); if ((index < 0) || (index >= resources.Count)) throw new WIk(605, "Invalid index."); return (((dtm)resources[index]).J());}
			else if (prop.F("ResourcePurgeTime") && prop.a()) { index = prop.m(); if ((index < 0) || (index >= resources.Count)) throw new WIk(605, "Invalid index."); return (((dtm)resources[index]).xW());}
			else if (prop.F("ResourceSharedLinkCanDownload") && prop.a()) { index = prop.m(); if ((index < 0) || (index >= resources.Count)) throw new WIk(605, "Invalid index."); return (((dtm)resources[index]).xh() ? "True" : "False");}
			else if (prop.F("ResourceSharedLinkDownloadURL") && prop.a()) { index = prop.m(); if ((index < 0) || (index >= resources.Count)) throw new WIk(605, "Invalid index."); return (((dtm)resources[index]).xe());}
			else if (prop.F("ResourceSharedLinkExpiration") && prop.a()) { index = prop.m(); if ((index < 0) || (index >= resources.Count)) throw new WIk(605, "Invalid index."); return (((dtm)resources[index]).xP());}
			else if (prop.F("RetryAfter")) { if (prop.a()) return (retryAfter.R()); else retryAfter.J(prop.d());}
			else if (prop.F("ThumbnailFormat")) { if (prop.a()) return (this.R().ToString()); else J(prop.s());}
			else if (prop.F("ThumbnailSize")) { if (prop.a()) return (this.U().ToString()); else x(prop.s());}
			else if (prop.F("UploadExpDate") && prop.a()) return (uploadExpDate.R());
			else if (prop.F("UploadFragmentSize") || prop.F("FragmentSize")) { if (prop.a()) return (base.c.ToString()); }
			else if (prop.F("UploadTempFile")) { if (prop.a()) return (uploadTempFile.R()); else uploadTempFile.J(prop.d());}
			else if (prop.F("VersionId")) { if (prop.a()) return (versionId.R());else versionId.J(prop.d());}
			else if (oauth != null && oauth.Q(prop)) return oauth.m(prop);
			else if (prop.F("LogLevel")) { if (prop.a()) return (base.Gc(prop)); else {oauth.m(prop); return (base.Gc(prop));}}
			else return (base.Gc(prop));
			return ("");
		}

		//Methods: Box Implementation
		public string v(string resourceId, string parentId, string newName) //GenericCopyResource method
		{
			// Validate the input.
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			ValidateResourceId("ParentId", parentId, false, true, true);

			// Build the URL.
			WLk url = new WLk();
			bool isFile = IsFileId(resourceId);
			BuildResourceUrl("/copy", resourceId, url);

			// Build the request; set the properties.
			a();
			j.xt(); //JSONWriteObject()
			C("name", newName, 2);
			j.v("parent"); //jsonWriteProperty()
			j.xt(); //JSONWriteObject()
			// An empty parent Id copies into the root folder "d:0".
			v("id", StripTypePrefix(((Ozk)this).U(parentId) > 0 ? parentId : "d:0"));
			j.xh(); //JSONWriteEndObject()
			// Only files send a version; an empty value is left out of the body.
			C("version", isFile ? versionId.R() : "", 2); //only for files
			j.xh(); //JSONWriteEndObject()

			// Make the request.
			m(url.R(), 2, j.x());

			// Parse the response.
			string newId = ParseResourceId(isFile);
			return newId;
		}

		public string T(string folderName, string parentId) //GenericCreateFolder method
		{
			// Validate the input.
			n(folderName, "FolderName must be specified when calling this method.");
			ValidateResourceId("ParentId", parentId, false, true, true);

			// Make the request; pass the folder name and the parent folder Id (d:0 default).
			a();
			j.xt(); //JSONWriteObject()
			v("name", folderName);
			j.v("parent"); //jsonWriteProperty()
			j.xt(); //JSONWriteObject()
			v("id", StripTypePrefix(((Ozk)this).U(parentId) > 0 ? parentId : "d:0"));
			j.xh(); //JSONWriteEndObject()
			j.xh(); //JSONWriteEndObject()
			m("https://api.box.com/2.0/folders", 2, j.x());

			// Parse the response.
			string newId = ParseResourceId(false);
			return (newId);
		}

		public void R(string resourceId) //GenericDeleteResource method
		{
			//validate the passed-in resourceId
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			dtm resource = new dtm();
			WLk url = new WLk();
			WLk headers = new WLk();
			WLk savedHeaders = new WLk();
			LoadResource(resourceId, resource);
			BuildResourceUrl("", resourceId, url);
			// The caller's headers are saved first and put back in the finally block so the
			// If-Match header only applies to this request.
			savedHeaders.J(fM());
			try
			{
				// Items read from the trash are deleted through the trash endpoint, which removes
				// them for good.
				if (resource.xq()) //is Trash access?
					url.T("/trash");
				if (((Ozk)this).U(resource.F()) > 0) //is there a current etag value?
					headers.P("If-Match: %s\r\n", resource.F());
				// Folders are deleted recursively so non-empty folders can be removed.
				if (IsFolderId(resourceId))
					Y("recursive", "true");
				Vt(headers.R());
				m(url.R(), 6, "");
			}//try
			finally
			{
				Vt(savedHeaders.R());
				fr();
			}//finally
		}

		public void U(string fileId) //GenericDownloadThumbnailOrFile method
		{
			// Validate the input.
			if (((Ozk)this).U(fileId) == 0)
				throw new WIk(604, "FileId must be specified when calling this method.");
			if (IsFileId(fileId) == false)
				throw new WIk(607, "The specified resource is a folder and cannot be downloaded.");

			// Let's construct the URL.
			WLk path = new WLk();
			long size = -1;

			bool content;

			// Handle download versus thumbnail operation.
			if (downloadMode == 0) // file download
			{
				// The size is looked up for the chosen version first; it stays -1 if the lookup
				// fails.
				size = GetFileSize(fileId, versionId.R()); //find the length of the resource
				path.J("/content");
				E("version", versionId.R());
				content = true; //requesting content (false = requesting thumbnail)
			}
			else //thumbnail download
			{
				WLk value = new WLk();
				GetThumbnailExtension(thumbnailFormat, value);
				path.P("/thumbnail.%s", value.R());
				GetThumbnailDimension(thumbnailSize, value);
				Y("min_height", value.R());
				Y("min_width", value.R());
				// Cleared so a value from an earlier thumbnail request is not reported for this
				// one.
				retryAfter.h();
				content = false; //false = requesting thumbnail instead of document content
			}

			// Make the request.
			WLk url = new WLk();
			BuildResourceUrl(path.R(), fileId, url);
			DownloadContent(url.R(), content, size);
			if (downloadMode == 1) //process thumbnail only
			{
				retryAfter.J(Pd("Retry-After"));
				// A Retry-After header means the thumbnail is still being generated, so the call
				// fails with 700 and keeps the header value in RetryAfter.
				if (retryAfter.l() > 0) //Check if 'Retry-After' header is present.
					throw new WIk(700, "The thumbnail is not ready yet; retry the request later.");
			}//thumbnail
		}

		public void h(string folderId) //list the contents of a folder or of the trash
		{
			// The literal "trash" selects the trash listing; any other value must be empty or a
			// folder Id.
			if (B("trash", folderId) == 0) // the trash
				ListResources(2, "d:trash");
			else // a folder
			{
				ValidateResourceId("ResourceId", folderId, false, true, true);
				ListResources(0, ((Ozk)this).U(folderId) > 0 ? folderId : "d:0");
			}
		}

		public void v(string resourceId) //GenericUpdateResource method
		{
			//validate the passed-in resourceId
			ValidateResourceId("ResourceId", resourceId, true, true, true);

			//check the cached result node table, to see if we have a match.
			dtm resource = FindCachedResource(((Ozk)this).U(resourceId) > 0 ? resourceId : "d:0");
			// The resource must already be in the Resources collection from an earlier listing or
			// search.
			if (resource == null)
			{
				WLk message = new WLk();
				message.J("Could not find an item in the Resource");
				message.T("s collection property");
				message.T(" with the specified resource Id.");
				throw new WIk(604, message.R());
			}
			// Send the property values of the resource.
			SendResourceMetadata(resource, false);
			// Only files have content to upload.
			if (resource.xM() != 0)
				return;

			dtm updated = new dtm();
			ParseResource("/json", updated);
			// Upload the new content of the file.
			UploadResource(updated, true);
		}

		public string Q(string fileName, string parentId) //GenericProcessFile method
		{
			// Validate the input.
			n(fileName, "FileName must be specified when calling this method.");
			ValidateResourceId("ParentId", parentId, false, true, true);

			// Describe the new file and upload it.
			dtm resource = new dtm();
			resource.EE(fileName);
			resource.Eq(((Ozk)this).U(parentId) > 0 ? parentId : "d:0");
			UploadResource(resource, false);

			// Return the Id of the new file
			string newId = ParseResourceId(true);
			return newId;
		}

		private void BuildResourceUrl(string suffix, string resourceId, WLk url)
		{
			if (IsFileId(resourceId))
				url.J("https://api.box.com/2.0/files");
			else if (IsFolderId(resourceId))
				url.J("https://api.box.com/2.0/folders");
			else
				throw new WIk(604, "Invalid resource Id; missing resource type prefix (\"f:\" or \"d:\").");
			url.o('/');
			url.T(StripTypePrefix(resourceId));
			url.T(suffix);
		}

		private void UpdateNextOffset(WLk offset) //GetHasMore method
		{
			// Cleared first so a response without paging fields always ends the paging.
			offset.h();
			if (Q("/json/total_count") && Q("/json/limit") && F("/json/offset"))
			{
				int next = k();
				base.v("/json/limit");
				next += k();
				base.v("/json/total_count");
				// Next offset is offset plus limit; e.g. offset 0, limit 100, total 250 gives 100,
				// while offset 200 gives 300 which is not below 250, so the offset stays empty and
				// paging stops.
				if ((next > 0) && (next < k()))
					offset.C(next);
			}//if (total_count && limit && offset)
		}

		private void ValidateResourceId(string name, string value, bool allowFile, bool allowFolder, bool allowEmpty)
		{
			// Throws only when the value passes none of the allowed forms: empty where allowed, a
			// file Id where allowed, or a folder Id where allowed.
			if ((allowEmpty == false || ((Ozk)this).U(value) != 0) && (allowFile == false || IsFileId(value) == false) && (allowFolder == false || IsFolderId(value) == false))
			{
				WLk message = new WLk();
				message.P("Invalid value \"%s\" provided for the '%s' parameter.", value, name);
				throw new WIk(604, message.R());
			}
		}

		private void DownloadContent(string url, bool content, long size)
		{
			WLk headers = new WLk();
			WLk savedHeaders = new WLk();
			try
			{
				savedHeaders.J(fM());
				Ps(content); // write the Method request
				// A nonzero start offset resumes the download with an open-ended "Range: bytes=N-"
				// header.
				if (efb > 0L) // Process the "Range: bytes=" header value.
				{
					headers.J(fM());
					// Ensures the existing headers end in a line break before the Range line is
					// added.
					if ((headers.l() > 0) && headers.TT("\r\n") == false)
						headers.T("\r\n");
					headers.T("Range: bytes=");
					headers.m(efb);
					headers.T("-\r\n");
					Vt(headers.R());
				}//if (efb > 0)
				noContentType = true;
				C(content, size);
				d(url, 1, "", false);
			} //try
			finally
			{
				Vt(savedHeaders.R());
				xV();
			} //finally
			U(dataBuffer, content);
		}

		private dtm FindCachedResource(string resourceId)
		{
			if (((Ozk)this).U(resourceId) == 0)
				return (null);
			for (int index = 0; index < resources.Count; index++)
			{
				dtm resource = (dtm)resources[index];
				if (((Ozk)this).n(resourceId, resource.a() ) == 0)
					return (resource);
			}//for
			return (null);
		}

		private void LoadResource(string resourceId, dtm resource)
		{
			dtm cached = FindCachedResource(resourceId);
			if (cached != null)
				resource.Es(cached);
			else
				Y(resourceId, resource);
		}

		private int ParseSharedLinkAccess(string access)
		{
			if (((Ozk)this).n(access, "collaborators") == 0)
				return (2);
			else if (((Ozk)this).n(access, "company") == 0)
				return (1);
			return (0);
		}

		protected internal void Y(string resourceId, dtm resource)
		{
			//build the URL to store the specified file or folder contents
			WLk url = new WLk();
			BuildResourceUrl("", resourceId, url);

			// Check for fields and add default if necessary.
			if (g(efh, "fields") == false)
				Y("fields", defaultResourceFields.R());

			try
			{
				// Keeps the query parameters and flags alive across the request so the trash retry
				// below sends the same fields.
				keepMethodState = true;
				m(url.R(), 1, "");
			} //try
			catch (WIk ex)
			{
				// Error 702 comes from a "[trashed]" server error; the same item is then read from
				// its trash endpoint.
				if (ex.E() == 702) //Resource is in the trash
				{
					url.T("/trash");
					m(url.R(), 1, "");
				}
				else //throw the exception
					throw;
			}//catch
			finally
			{
				keepMethodState = false;
				fr();
			}//finally
			ParseResource("/json", resource);
		}

		private int ParseSyncState(string state)
		{
			if (((Ozk)this).n(state, "partially_synced") == 0)
				return (3);
			else if (((Ozk)this).n(state, "not_synced") == 0)
				return (2);
			else if (((Ozk)this).n(state, "synced") == 0)
				return (1);
			return (0);
		}

		private void FormatSyncState(int state, WLk value)
		{
			switch (state)
			{
				case 1:
					value.J("synced");
					break;
				case 2:
					value.J("not_synced");
					break;
				default:
					value.h();
					break;
			}
		}

		private void GetThumbnailExtension(int format, WLk value)
		{
			if (format == 1)
				value.J("png");
			else
				value.J("jpg");
		}

		private void GetThumbnailDimension(int size, WLk value)
		{
			switch (size)
			{
				case 1:
					value.J("64");
					break;
				case 2:
					value.J("94");
					break;
				case 3:
					value.J("128");
					break;
				case 4:
					value.J("160");
					break;
				case 5:
					value.J("256");
					break;
				case 6:
					value.J("320");
					break;
				default:
					value.J("32");
					break;
			}
		}

		private void ComputeSha1Digest(IIW data, string filePath, bool flag, bool base64, WLk digest)
		{
			j("sha1", filePath, data, dataBuffer, flag, base64, digest);
		}

		private bool IsFolderId(string resourceId)
		{
			// Needs more than the two prefix characters, so "d:" alone is not a folder Id.
			return (((Ozk)this).U(resourceId) > 2 && U("d:", resourceId, 2) == 0);
		}

		private bool IsFileId(string resourceId)
		{
			// Needs more than the two prefix characters, so "f:" alone is not a file Id.
			return (((Ozk)this).U(resourceId) > 2 && U("f:", resourceId, 2) == 0);
		}

		private void ListResources(int mode, string id)
		{
			WLk url = new WLk();
			bool hasOffset = false;
			switch (mode)
			{
				case 0:// GenericGetResourceContents
				case 2:// GenericGetResourceTrash
					BuildResourceUrl("/items", id, url);
					if (maxResults > 0)
						Q("limit", maxResults);
					if (mode == 0)
						Y("usemarker", "true");
					// A stored marker is sent only when the previous listing used the same mode,
					// so a marker from another mode is never reused.
					if (lastListMode == mode && listMarker.l() > 0)
					{
						Y(mode == 0 ? "marker" : "offset", listMarker.R());
						hasOffset = true;
					}
					break;
				case 1: // GenericGetResourceSearch
					url.J("https://api.box.com/2.0/search");
					Y("query", id);
					if (maxSearchResults > 0)
						Q("limit", maxSearchResults);
					if (searchOffset.l() > 0)
					{
						Y("offset", searchOffset.R());
						hasOffset = true;
					}
					int paramIndex = w(extraQueryParams, "ancestor_folder_ids");
					if (paramIndex > -1)
					{
						dOd param = (dOd)extraQueryParams[paramIndex];
						WLk folderIds = new WLk();
						folderIds.J(param.s());
						// Search takes bare folder Ids, so every "d:" prefix is stripped from the
						// ancestor_folder_ids value.
						folderIds.xB("d:", "");
						param.i(folderIds.R());
					}
					break;
				case 3: // GenericGetResourceVersions
					BuildResourceUrl("/versions", id, url);
					if (maxResults > 0)
						Q("limit", maxResults);
					if (versionsOffset.l() > 0)
					{
						Y("offset", versionsOffset.R());
						hasOffset = true;
					}
					break;
			}//switch

			// The versions endpoint takes no fields parameter, so it is added for every other mode
			// only.
			if (mode != 3) //Versions don't support the fields parameter
				Y("fields", defaultResourceFields.R());

			noContentType = true;
			m(url.R(), 1, "");
			// Results are appended only when this call continues the same list mode from a stored
			// offset; any other call starts the collection afresh.
			if (!(eer && lastListMode == mode && hasOffset))
				resources.Clear();

			ParseEntries(mode == 3 ? id : "");

			switch (mode)
			{
				case 0:
					// Folder listings use marker paging; a missing or null next_marker clears the
					// stored marker.
					m(F("/json/next_marker") && Z() == false ? base.J() : "");
					break;
				case 1:
					UpdateNextOffset(searchOffset);
					break;
				case 2:
					// Trash listings use offset paging but keep their offset in the same marker
					// field as folder listings; lastListMode keeps the two from mixing.
					UpdateNextOffset(listMarker);
					break;
				case 3:
					UpdateNextOffset(versionsOffset);
					break;
			}

			lastListMode = mode;
		}

		private string StripTypePrefix(string resourceId)
		{
			string result;
			base.S.J(resourceId);
			// Drops a two-character prefix only when the second character is a colon; e.g. "f:123"
			// becomes "123", and "123" is left as is.
			if (base.S.TV(1) == ':')
				base.S.E(2);
			result = base.S.R();
			return result;
		}

		private void ParseEntries(string parentFileId)
		{
			WLk path = new WLk();
			base.v("/json/entries");
			int count = Q();
			for (int index=1; index <= count; index++)
			{
				path.P("/json/entries/[%d]", index);
				C(path.R(), "/type");
				// Web links are skipped so Resources only holds files, folders and versions.
				if (((Ozk)this).n("web_link", base.J()) == 0)
					continue; //should never be a web link!

				dtm resource = new dtm();
				resource.C(parentFileId);
				ParseResource(path.R(), resource);
				resources.Add(resource);
				p(resource.a(), resource.xx(), resource.P(), resource.xM(), resource.h(), resource.xB(), resource.xD(), resource.xO(), resource.F(), resource.s(), resource.xq(), resource.xT());
			}//for (one row of results)
		}

    private void ParseResource(string path, dtm resource)
    {
      WLk value = new WLk();
      C(path, "/type");
      value.J(base.J());
      // File versions are stored as files, with their Id stored as a version Id instead of a
      // prefixed resource Id.
      bool isVersion = value.d("file_version");
      if (isVersion || value.Tk("file"))
        resource.En(0);
      else if (value.d("folder"))
        resource.En(1);
      else
        throw new WIk(600, "Couldn't parse resource; unsupported type.");
      if (J(path, "/content_created_at") && !(Z()))
        resource.E(base.J());
      if (J(path, "/content_modified_at") && !(Z()))
        resource.m(base.J());
      if (J(path, "/created_by/login"))
        resource.a(base.J());
      if (J(path, "/created_at") && !(Z()))
        resource.F(base.J());
      if (J(path, "/description"))
        resource.l(base.J());
      if (J(path, "/etag") && !(Z()))
        resource.n(base.J());
      if (J(path, "/expires_at") && !(Z()))
        resource.s(base.J());
      if (J(path, "/sha1"))
        resource.B(base.J());
      // Handle IDs
      if (J(path, "/id"))
      {
        if (isVersion)
          resource.EK(base.J()); //file version id
        else
          resource.C(AddTypePrefix(base.J(), (resource.xM() == 0)));
      }
      if (J(path, "/modified_by/login"))
        resource.Y(base.J());
      if (J(path, "/modified_at"))
        resource.Ej(base.J());
      if (J(path, "/name"))
        resource.EE(base.J());
      if (J(path, "/owned_by/login"))
        resource.EW(base.J());
      if (J(path, "/parent/id"))
        resource.Eq(AddTypePrefix(base.J(), false));
      if (J(path, "/purged_at") && !(Z()))
        resource.Ep(base.J());
      if (J(path, "/shared_link") && !(Z()))
      {
        if (J(path, "/shared_link/url"))
          resource.Em(base.J());
        if (J(path, "/shared_link/effective_access"))
          resource.Eu(ParseSharedLinkAccess(base.J()));
        if (J(path, "/shared_link/permissions/can_download"))
          resource.EH(base.g());
        if (J(path, "/shared_link/download_url") && !(Z()))
          resource.EV(base.J());
        if (J(path, "/shared_link/unshared_at") && !(Z()))
          resource.EI(base.J());
        if (J(path, "/shared_link/is_password_enabled"))
          resource.Ea(base.g());
      }
      if (J(path, "/size"))
        resource.EF(base.R());
      if (J(path, "/sync_state"))
        resource.Et(ParseSyncState(base.J()));
      if (J(path, "/tags"))
      {
        IIk tags = new IIk();
        x(tags);
        w(tags, ",", value);
        resource.El(value.R());
      }
      if (J(path, "/item_status"))
        resource.EX((((Ozk)this).n("active", base.J()) != 0));
      if (J(path, "/trashed_at") && Z() == false)
        resource.Er(base.J());
      if (J(path, "/file_version/id"))
        resource.EK(base.J());

    }

		private string ParseResourceId(bool isFile)
		{
			string id;
			if (F("/json/id"))
				id = AddTypePrefix(base.J(), isFile);
			else if (J("/json/entries", "/[1]/id"))
				id = AddTypePrefix(base.J(), isFile);
			else
				throw new WIk(600, "Cannot parse resource Id from response.");
			return (id);
		}

		private void ParseUploadSession() //GetResumableSessionCreated method.
		{
			//this method parses out the session endpoint, expiration, part size and
			//processed parts from the JSON response of an upload session creation.
			base.v("/json/session_endpoints/status");
			uploadSessionUrl.J(base.J());
			base.v("/json/session_expires_at");
			uploadExpDate.J(base.J());
			base.v("/json/part_size");
			base.c = k();
			base.v("/json/num_parts_processed");
			// Resume offset equals part size times parts already processed, e.g. part_size 8388608
			// with 3 parts processed resumes at byte 25165824.
			efb = base.c * base.R();
		}

		//This method inserts the type ("f:"|"d:") as a prefix to the specified Id.
		private string AddTypePrefix(string id, bool isFile)
		{
			string result;
			base.S.J(isFile ? "f:" : "d:"); //put the kind of object into the base buffer
			base.S.T(id); //concatenate the Id to it
			result = base.S.R();
			return (result);
		}

    private void CreateUploadSession(string url, string attributes) //CreateUploadSession
    {
      skipDefaultParams = true;
      yI("application/json");
      m(url, 2, attributes);
      ParseUploadSession(); //GetResumableSessionCreated
    }

		private void GetUploadedParts(WLk parts) // GetResumableSessionCommitList
		{
			WLk url = new WLk();
			n(uploadSessionUrl.R(), "ResumeURL must be set before attempting to retrieve list of already uploaded fragments.");
			url.J(uploadSessionUrl.R());
			url.T("/parts");

			yI(""); //no content type
			parts.h();

			WLk page = new WLk();
			bool found;
			do
			{
				skipDefaultParams = true;
				if (page.l() > 0) //offset of the next page
					Y("offset", page.R());
				m(url.R(), 1, "");
				base.E.Q(true);

				found = x("/json/entries", page);
				if (found == false)
					throw new WIk(600, "Failed to commit resumable upload.");

				// Keeps only the text between the outer brackets of the entries array so pages can
				// be joined with commas into one list.
				page.s(page.TY('[') + 1, page.Tr(']')); //remove leading and trailing brackets
				page.m();

				if (parts.l() > 0) //prepend a comma on all comma separated list parts
					parts.o(',');
				parts.T(page.R());

				// The page buffer is reused as the next offset; it becomes empty on the last page,
				// which ends the loop.
				UpdateNextOffset(page); //Determine if there is more data and count offset.
			} while (page.l() > 0);
		}

    // The upload is processed two different ways: as a single multipart request,
    // or through an upload session that sends the content in fragments.
    private void UploadResource(dtm resource, bool update)
    {
      // A resume needs both the fragment mode flag and a nonzero start offset; with either missing
      // the upload starts from the beginning.
      bool resuming = (efd == true && efb > 0);

      // Resuming without a stored session endpoint cannot continue, so it fails before any request
      // or temporary file is made.
      if (resuming && uploadSessionUrl.l() == 0)
        throw new WIk(609, "UploadSessionId must be set before attempting to resume an upload.");

      //set the Method, Body encoding, and content type
      xy();

      //temporary file holding the content
      WLk tempFile = new WLk();
      bool usesTempFile = false;

      //content size
      long size = PH(dataBuffer);

      //only files are uploaded; an update needs content
      if (resource.xM() != 0 || (size == 0 && update == true))
        return;

      //write the content to a temporary file if required
      if ((size > 0 || eff != null) && xQ())
      {
        Px(tempFile);
        g(tempFile.R(), true, dataBuffer, eff);
        usesTempFile = true;
        size = Pk(tempFile.R());
      }

      //an upload session is used when resuming or when the size is known
      bool useSession = resuming || (efd == true && size > 0);

      //size of the streamed content
      long streamSize = -1;
      if (useSession == true && usesTempFile == false && eff != null)
        streamSize = ((OzX)this).g();

      //save the current transfer setting
      bool transferMode = VX();

      WLk savedContentType = new WLk(), savedHeaders = new WLk();
      try
      {
        savedContentType.J(fX());
        savedHeaders.J(fM());

        xC();
        A = true;

        //start a new JSON object for defining the file's name and properties
        WLk attributes = new WLk();

        if (resuming == false) //uploading an entire file, not just a fragment
        {
          a();
          j.xt();
          if (update == false) //new resource
            v(useSession ? "file_name" : "name", resource.xx());
          if (useSession == true)
          {
            F("file_size", size);
            if (update == false)
              v("folder_id", StripTypePrefix(resource.xI()));
          }
          else
          {
            C("content_modified_at", clientModifiedTime.R(), 2);
            if (update == false)
            {
              C("content_created_at", clientCreatedTime.R(), 2); //(new files only)
              j.v("parent");
              j.xt();
              v("id", StripTypePrefix(resource.xI()));
              j.xh();

            }//if (!update)
          }//else
          j.xh();
          attributes.J(j.x());
          if (attributes.d("{}"))
            attributes.h();
        }//if (uploading a file)

        //construct the URL
        WLk url = new WLk();
        url.J("https://upload.box.com/api/2.0/files");

        if (update == true && resuming != true)
          url.T("/%s", StripTypePrefix(resource.a()));

        //build the request
        if (useSession == true)
        {
          if (resuming != true)
          {
            //create the upload session
            url.T("/upload_sessions");
            CreateUploadSession(url.R(), attributes.R());
          }//if (!fragment)

          if (streamSize > -1)
          {
            mf(false);
          }

          //fragment and commit
          Y(size, dataBuffer, tempFile.R());

          //set message headers
          WLk headers = new WLk();

          WLk digest = new WLk();
          PQ(streamSize);
          // The whole-file SHA-1 is sent base64-encoded in the Digest header of the commit
          // request.
          ComputeSha1Digest(null, tempFile.R(), transferMode, true, digest);
          headers.P("Digest: sha=%s\r\n", digest.R());

          if (update == true && ((Ozk)this).U(resource.F()) > 0) //is there a current etag value?
            headers.T("If-Match: %s\r\n", resource.F());
          Vt(headers.R());

          //set the message body
          // The digest buffer is reused here to hold the comma-joined list of uploaded parts,
          // which the commit body sends as the "parts" array.
          GetUploadedParts(digest);
          yI("application/json");

          //json data
          a();
          j.xt(); //object format, not array
          if (clientModifiedTime.l() > 0)
          {
            j.v("attributes"); //jsonWriteProperty()
            j.xt(); //JSONWriteObject()
            v("content_modified_at", clientModifiedTime.R());
            j.xh(); //JSONWriteEndObject()
          }
          j.v("parts"); //jsonWriteProperty()
          j.xf(); //JSONWriteArrayBegin()
          j.w(digest.R());
          j.xl(); //JSONWriteArrayEnd()
          j.xh(); //JSONWriteEndObject()

          url.J(uploadSessionUrl.R());
          url.T("/commit");
          skipDefaultParams = true;
          m(url.R(), 2, j.x());
        }//if (upload session)
        else
        {
          url.T("/content");
          UploadSimple(url.R(), resource.xx(), update ? resource.F() : "", attributes, tempFile.R());
        }
      }//try
      finally
      {
        // The temporary file is removed even when the upload throws, and the saved content type,
        // headers and transfer mode are put back.
        if (usesTempFile == true)
          Pm(tempFile.R()); //remove the temporary file
        yI(savedContentType.R());
        Vt(savedHeaders.R());
        A = false;
        fr();
        mf(transferMode);
      }//finally
    }

    private long GetFileSize(string fileId, string version) //GenericGetFileSize method
    {
      long size = -1;
      if (IsFileId(fileId) == false)
        return (size);
      WLk url = new WLk();
      BuildResourceUrl("", fileId, url);
      E("version", version); //get the version specific info, no matter if latest
      Y("fields", "size");
      try
      {
        m(url.R(), 1, "");
        // Errors are swallowed so an unknown size gives -1 instead of failing the download.
        if (F("/json/size"))
          size = base.R();
      }//try
      catch (WIk)
      {
      }//catch
      return (size);
    }//GenericGetFileSize

		private void SendResourceMetadata(dtm resource, bool renameOnly)
		{
			WLk value = new WLk();
			a();
			j.xt();
			value.J(StripTypePrefix(resource.xI()));
			// The parent is sent only when the resource has a parent Id after its prefix is
			// removed.
			if (value.l() > 0)
			{
				j.v("parent");
				j.xt();
				v("id", value.R());
				j.xh();
			}
			if (renameOnly == true) //renaming only
				C("name", resource.xx(), 2);
			else
			{
				IIk tags = new IIk();
				v("name", resource.xx());
				v("description", resource.P());
				// Tags are split on commas and written as an array.
				U(resource.xy(), ",", tags);
				Y("tags", tags, 2);
				// Only folders take sync_state; a state outside 1 and 2 writes an empty value.
				if (resource.xM() == 1) //only folders support sync_state
				{
					FormatSyncState(resource.xV(), value);
					C("sync_state", value.R(), 2);
				}
			}
			j.xh();

			// Build the URL.
			WLk url = new WLk();
			WLk headers = new WLk();
			WLk savedHeaders = new WLk();
			BuildResourceUrl("", resource.a(), url);

			// If the etag has been read (via the current row), add it to the request header.
			savedHeaders.J(fM());
			if (((Ozk)this).U(resource.F()) > 0) //is there a current etag value?
				headers.P("If-Match: %s\r\n", resource.F());
			try
			{
				skipDefaultParams = true;
				Vt(headers.R());
				Y("fields", defaultResourceFields.R());
				m(url.R(), 5, j.x());
			}
			finally
			{
				Vt(savedHeaders.R());
				fr();
			}
		}

    private void UploadSimple(string url, string fileName, string etag, WLk attributes, string filePath)
    {
      WLk headers = new WLk();
      // The header is named Content-MD5 but carries the SHA-1 digest, hex rather than base64 since
      // the base64 flag is false here.
      if (hashSimpleUploads == true)
      {
        WLk digest = new WLk();
        ComputeSha1Digest(null, filePath, false, false, digest);
        headers.P("Content-MD5: %s\r\n", digest.R());
      }
      if (((Ozk)this).U(etag) > 0) //is there a current etag value?
        headers.T("If-Match: %s\r\n", etag);
      //start a new set of parts
      multipart.k();

      // Empty attributes add no part, so only the file part is sent.
      if (attributes.l() > 0) // attributes if updating; attributes and folder id if creating.
      {
        dUy attributesPart = new dUy();
        attributesPart.E(4);
        attributesPart.J("Content-Disposition: form-data; name=\"attributes\"\r\nContent-Type: application/json\r\n");
        attributesPart.ww(IWz.Jt(attributes.R()));
        multipart.tB().Add(attributesPart);
      }//if (attributes were specified)

      dUy filePart = new dUy();
      // Content sources are checked in order: file path, open stream, text data, then buffered
      // record data.
      if (((Ozk)this).U(filePath) > 0) //reading from a file
        filePart.wv(filePath);
      else if (eff != null) //reading from an open stream
        filePart.wR(eff);
      else if (((OzX)this).B.F() > 0) //reading from text data
        filePart.wv(((OzX)this).l());
      else if (dataBuffer.J() > 0) //reading from a record set
        filePart.flv = dataBuffer.Y();
      WLk disposition = new WLk();
      disposition.P("Content-Disposition: form-data; name=\"file\"; filename=\"%s\"\r\nContent-Type: application/octet-stream\r\n", fileName);
      filePart.E(4);
      filePart.J(disposition.R());
      multipart.tB().Add(filePart);

      //process the segments
      bool usesTempFile = false;
      try
      {
        // With UploadTempFile set the multipart body is written to that file and deleted after
        // sending; otherwise it is built in memory.
        if (uploadTempFile.l() > 0) //reading from a temp file
        {
          usesTempFile = true;
          multipart.w(uploadTempFile.R());
          multipart.Y();
          i(uploadTempFile.R());
        }
        else
          multipart.g(); //buffer (no named temp file will be created)

        //append the boundary string to the content type.
        WLk contentType = new WLk();
        contentType.P("multipart/form-data; boundary=\"%s\"", multipart.Z());
        yI(contentType.R());

        Vt(headers.R());

        //send the content
        skipDefaultParams = true;
        if (usesTempFile == true)
        {
          PA(Pk(uploadTempFile.R()));
          m(url, 2, "");
        }//temp file
        else //buffer
        {
          byte[] body = multipart.tv();
          PA(body.Length);
          pp(url, 2, body, body.Length, true);
        }//buffer
      }//try
      finally
      {
        if (usesTempFile == true)
          Pm(uploadTempFile.R());
      }//finally
    }

    protected internal override void jI(IIW fragment, long totalSize) //OnFragment
    {
      skipDefaultParams = true;

      WLk digest = new WLk(), headers = new WLk();
      ComputeSha1Digest(fragment, "", false, true, digest);

      // Content-Range is inclusive: with efb 1000 and a 500-byte fragment the header reads "bytes
      // 1000-1499/total", and efb then advances to 1500 for the next fragment.
      headers.P("Content-Range: bytes %lld-%lld/%lld\r\nDigest: sha=%s\r\n", efb, efb + fragment.J() - 1, totalSize, digest.R());
      Vt(headers.R());
      yI("application/octet-stream");
      pp(uploadSessionUrl.R(), 5, fragment.Y(), fragment.J(), true);
      efb += fragment.J();
    }

    private void BuildRequestUrl(string baseUrl, WLk url)
    {
      url.J(baseUrl);
      url.C();
      int index = 0;
      if (skipDefaultParams == false)
      {
        //add the constant query parameters.
        for (; index < extraQueryParams.Count; index++)
        {
          dOd param = (dOd)extraQueryParams[index];
          Y(param.g(), param.s());
        }//for (each constant parameter)
      }
      int queryStart;
      // Any query already in the URL is moved into the parameter list so every parameter is
      // written once in one encoded query.
      if ((queryStart = url.TY('?')) > -1) //move the query of the URL into the parameters
      {
        IIk parts = new IIk();
        U(url.TJ(queryStart + 1), "&", parts);
        url.s(0, queryStart);
        WLk name = new WLk(), value = new WLk();
        for (index = 0; index < parts.x(); index++)
        {
          name.J(parts.Y(index));
          int separator = name.TY('=');
          // A part with no "=" or ending in "=" is sent with an empty value; a part starting with
          // "=" has no name and is skipped.
          if (separator < 0 || separator >= name.l() - 1) //no value
            value.h();
          else if (separator > 0)
          {
            value.J(name.TJ(separator + 1));
            name.s(0, separator);
          }
          else
            continue;
          Y(name.R(), value.R());
        }//for
      }
      for (index = 0; index < efh.Count; index++)
      {
        dOd param = (dOd)efh[index];
        url.o(index > 0 ? '&' : '?');
        url.To(param.g());
        url.o('=');
        url.To(param.s());
      }//for (each arbitrary parameter)
    }

    protected internal override void pp(string url, int method, byte[] buffer, int size, bool freeBuffer)
    {
      if (size < 0)
        size = buffer.Length;
      // Without an explicit access token the OAuth helper supplies one, refreshing it first when
      // it reports that as needed.
      if (oauth.m() && accessToken.l() == 0) //need to set the access_token data before sending the request
      {
        if (oauth.J())
          oauth.P(false);
        base.Vp(oauth.a());
      }

      //Build the url-encoded query string
      WLk fullUrl = new WLk();

      //Remove the Content-Type for the request if needed
      WLk savedContentType = new WLk();
      try
      {
        // The content type is removed only for this request and put back in the finally block.
        if (noContentType)
        {
          savedContentType.J(fX());
          yI("");
        }

        BuildRequestUrl(url, fullUrl);
        yC(fullUrl.R());
        Y(buffer, 0, size);
        J(method, freeBuffer);
      }//try
      finally
      {
        if (savedContentType.l() > 0)
          yI(savedContentType.R());
        // Multipart state is released after each request unless an upload holding it across
        // several requests is in progress.
        if (A == false)
          xC();
        xI();
        fr();
      }//finally
    }

    protected internal override void fr() //ReleaseMethodState
    {
      // While keepMethodState is set, flags and base method state are kept so a retry can reuse
      // them.
      if (keepMethodState == false)
      {
        noContentType = false;
        skipDefaultParams = false;
        base.fr();
      }
    }

		protected internal override void VL(WLk response) //ParseResponseDoc
		{
      WLk message = new WLk();
      //Server errors are translated into exceptions.
      Y();
      // A body that cannot be parsed still produces an exception, with a general message instead
      // of the server code.
      try
      {
        base.E.i(response.R());
        base.E.xK();
        base.E.m("/json/code");
        message.P("Server Error [%s]", base.J());
        if (F("/json/message"))
          message.T(": %s", base.J());
      }//try
      catch (System.Exception)
      {
        message.J("Unable to parse the response error from the received data.");
      }//catch
      // Authorization failures map to 603, trashed items to 702, and every other server error to
      // 600.
      if (message.TF("unauthorized") || message.TF("invalid_grant") || message.TF("access_denied_insufficient_permissions"))
        throw new WIk(603, message.R());
      if (message.TF("[trashed]"))
        throw new WIk(702, message.R());
      throw new WIk(600, message.R());
    }

    public override void LK(int first, int second, bool[] flags)
    {
      if (parentStore != null)
        parentStore.LK(first, second, flags);
    }

    public void S(string first, string second, int number, string third, string fourth, string fifth)
    {
      if (parentStore != null)
        parentStore.S(first, second, number, third, fourth, fifth);
    }

    public void p(string id, string name, string description, int type, string createdBy, string createdAt, long size, string modifiedAt, string etag, string expiresAt,
                  bool inTrash, string tags)
    {
      if (parentStore != null)
        parentStore.p(id, name, description, type, createdBy, createdAt, size, modifiedAt, etag, expiresAt, inTrash, tags);
    }
  }//class
}//namespace
