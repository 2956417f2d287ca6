/*
 * Drives the Dropbox HTTP file API: per-request options are held in fields, checked by setter
 * pairs and by the name-keyed Ap dispatcher, and turned into JSON-argument requests for copy,
 * move, folder creation, delete, download, listing and upload. Each resource string first goes
 * through NormalizeResource, which accepts plain paths, "id:" forms or "rev:" forms depending on
 * the operation. Listing responses are parsed into Yru entries, kept in resources and forwarded to
 * the owner through r; GetResourceInfo reuses those entries before asking for metadata. rQ is the
 * shared send path: it takes authorization from the oauth helper when none is set, builds the URL
 * and restores the saved authorization and content type afterwards. Reset, run by the constructor
 * and by ZG, returns the options to their defaults.
 */
using System;
using System.Data.Common;
using System.IO.Compression;


namespace frp240r
{
	#region YCc
	internal class Ycc : YKG, YMq, OPV, JP
	{
		/// <summary>
		/// Only read, piecewise, through the AccountHome/AccountRoot settings in Ap; cleared by
		/// Reset.
		/// </summary>
		private YrY accountInfo = new YrY();
		/// <summary>
		/// Each entry is handed to bI as a name/value pair in BuildUrl, unless skipRequestParams is
		/// set for that request.
		/// </summary>
		private YSV requestHeaders = new YSV();
		/// <summary>
		/// Filled by ParseResources, kept across continuation pages of the same list mode when ehv
		/// holds, and searched by FindCachedResource.
		/// </summary>
		private YSV resources = new YSV();
		private YSV queryParameters = new YSV();
		private uMP authorization = new uMP();
		
		private bool allowCopySharedFolders = false;
		private bool allowFolderDownloads = false;
		private bool allowOwnershipTransfers = false;
		/// <summary>
		/// Held apart from changesToken: storing a non-empty value in either through a or g clears
		/// the other.
		/// </summary>
		private uMP listChangesMarker = new uMP();
		/// <summary>
		/// Kept in 0..2 by B.
		/// </summary>
		private int createLinkVisibility = 0;
		
		private uMP createLinkExpiration = new uMP();
		private uMP createLinkPassword = new uMP();
		private uMP dateFormat = new uMP();
		/// <summary>
		/// Either empty or starting with "rev:" (M enforces this). Sq switches to update mode when
		/// it is set, and Sa and BuildUploadArg send it without its four-character prefix.
		/// </summary>
		private uMP ifRevision = new uMP();
		/// <summary>
		/// Selects the request in SB for files: 0 plain download or export, 1 thumbnail, 2 preview.
		/// </summary>
		private int downloadType = 0;
		private uMP changesToken = new uMP();
		private bool includeDeleted = false;
		/// <summary>
		/// Its default of true is set in Reset, not here.
		/// </summary>
		private bool includeMounted;
		/// <summary>
		/// 0 lets ListResources choose "id" or "path" from the form of the path; 1 and 2 force one
		/// of them.
		/// </summary>
		private int listRevisionsMode = 0;
		/// <summary>
		/// For this and the next two limits, -1 means no limit is sent; the request fields are
		/// written only for positive values.
		/// </summary>
		private int maxResults;
		private int maxRevisionResults;
		private int maxSearchResults;
		private bool muteFileUploads = false;
		private bool permanentlyDelete = false;
		/// <summary>
		/// Upload measures it with hq and sends it; Download hands it to j once the request is
		/// done.
		/// </summary>
		private VXq transferData = new VXq();
		private uMP resourceMarker = new uMP();
		private bool recurseSubfolders = false;
		private uMP searchFileCategories = new uMP();
		private uMP searchFileExtensions = new uMP();
		private bool renameIfExists = false;
		private int searchFileStatus = 0;
		private uMP searchMarker = new uMP();
		private bool searchFilenameOnly = false;
		private uMP extraValue = new uMP();
		private uMP clientModifiedTime = new uMP();
		/// <summary>
		/// Set from the session_id in the upload_session/start response (bH), required for commits,
		/// and cleared after upload_session/finish.
		/// </summary>
		private uMP uploadSessionId = new uMP();
		private int thumbnailFormat = 0;
		private int thumbnailMode = 0;
		/// <summary>
		/// Reset sets 1, which has no case of its own in GetThumbnailSizeName and so maps to
		/// "w64h64".
		/// </summary>
		private int thumbnailSize;
		
		/// <summary>
		/// Configured with the Dropbox OAuth2 authorize and token endpoints, both here and again in
		/// Reset.
		/// </summary>
		private YrT oauth;
		/// <summary>
		/// This flag and the next two last for one request: rKm sets all three back to false.
		/// </summary>
		private bool noAuthorization = false;
		private bool isDownload = false;
		private bool skipRequestParams = false;
		/// <summary>
		/// -1 until the first listing. Compared with the current mode in ListResources to decide
		/// whether earlier entries stay.
		/// </summary>
		private int lastListMode;
		
		/// <summary>
		/// Set only when the owner implements YMq. The FX, r and y callbacks forward to it and do
		/// nothing when it is null.
		/// </summary>
		private YMq eventSink = null;
		
		public Ycc(Object owner, Object context)
			: base(owner, context)
		{
			// A non-YMq owner leaves eventSink null, so events are dropped.
			if(owner is YMq) {
				eventSink = (YMq) owner;
			}
			
			// The helper gets this object as its third argument; its endpoints are set right away
			// and set again by Reset.
			oauth = new YrT(null, context, this);
			oauth.f("https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "");
			
			// Applies the defaults that the field initializers do not cover, such as
			// includeMounted = true and the -1 limits.
			Reset();
		}
		
		
		private void Reset()
		{
			allowCopySharedFolders = false;
			allowFolderDownloads = false;
			allowOwnershipTransfers = false;
			createLinkVisibility = 0;
			downloadType = 0;
			noAuthorization = false;
			isDownload = false;
			skipRequestParams = false;
			includeDeleted = false;
			includeMounted = true;
			lastListMode = -1;
			listRevisionsMode = 0;
			maxResults = -1;
			maxRevisionResults = -1;
			maxSearchResults = -1;
			muteFileUploads = false;
			permanentlyDelete = false;
			recurseSubfolders = false;
			renameIfExists = false;
			searchFileStatus = 0;
			searchFilenameOnly = false;
			thumbnailFormat = 0;
			thumbnailMode = 0;
			thumbnailSize = 1;
			
		  	// JSON is the default content type. Upload switches to octet-stream and Download
		  	// blanks it, and both restore the saved value afterwards.
		  	pX("application/json");
		  	accountInfo.rKA();
		  	
		  	listChangesMarker.x();
		  	createLinkExpiration.x();
		  	createLinkPassword.x();
		  	dateFormat.x();
		  	ifRevision.x();
		  	changesToken.x();
			requestHeaders.Clear();
			resources.Clear();
			transferData.t();
			resourceMarker.x();
			searchFileCategories.x();
			searchFileExtensions.x();
			searchMarker.x();
			queryParameters.Clear();
			extraValue.x();
			clientModifiedTime.x();
		  	uploadSessionId.x();
		  	authorization.x();
		  	
		  	oauth.f("https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "");
		}
		
		
		/// <summary>
		/// Keeps its own copy and also passes the value to the base. rQ writes an OAuth token
		/// straight to base.pC, so after that this copy can still be empty and rKy returns only
		/// what was set here.
		/// </summary>
		public override void pC(string value)
		{
			authorization.rlX(value);
			base.pC(value);
		}
		
		
		public override string rKy()
		{
			string value = authorization.t();
			return value;
		}
		
		
		public string V()
		{
			string value = listChangesMarker.t();
			return value;
		}
		
		
		/// <summary>
		/// Sets the list-changes cursor. If changesToken is "t1" and a("m1") runs, g("") clears the
		/// token first; g's own check sees an empty value, so it does not call back into a. Then
		/// "m1" is stored. a("") never clears the token.
		/// </summary>
		public void a(string value)
		{
			bool clearToken = (R(value) > 0) && (R(E()) > 0);
			if(clearToken)
			{
			  	g("");
			}
			
			listChangesMarker.rlX(value);
		}
		
		
		public int I()
		{
			int value = createLinkVisibility;
			return value;
		}
		
		
		public void B(int value)
		{
			// Values outside 0..2 throw code 202 and leave the old value.
			bool valid = ((value >= 0) && (value <= 2));
			if(!valid)
			{
				throw new uXP(202, "CreateLinkVisibility must be set to 0, 1, or 2.");
			}
			
			createLinkVisibility = value;
		}
		
		
		public string q()
		{
			string value = ifRevision.t();
			return value;
		}
		
		
		public void M(string value)
		{
			// Empty is accepted. Anything else must pass IsRevision: more than four characters
			// with a "rev:" prefix, so "rev:" on its own is rejected.
			bool valid = (R(value) <= 0) || IsRevision(value);
			if(!valid)
			{
				throw new uXP(202, "Invalid revision Id, must start with \"rev:\".");
			}
			
			ifRevision.rlX(value);
		}
		
		
		public int d()
		{
			int value = listRevisionsMode;
			return value;
		}
		
		
		public void q(int value)
		{
		  	// 0 = automatic, 1 = path, 2 = id (see ListResources and GetRevisionsModeName).
		  	bool valid = ((value >= 0) && (value <= 2));
		  	if(!valid)
		  	{
		  		throw new uXP(202, "ListRevisionsMode must be set to 0, 1, or 2.");
		  	}
		  	
		  	listRevisionsMode = value;
		}
		
		
		public int W()
		{
			int value = maxResults;
			return value;
		}
		
		
		public void x(int value)
		{
		  	// -1 disables the limit. For example, 0 and 2001 both throw 202, while 1 and 2000 are
		  	// stored.
		  	bool valid = ((value == -1) || ((value >= 1) && (value <= 2000)));
		  	if(!valid)
		  	{
		  		throw new uXP(202, "Valid values for MaxResults are -1 or 1-2000 (inclusive).");
		  	}
		  	
		  	maxResults = value;
		}
		
		
		public int c()
		{
			int value = maxRevisionResults;
			return value;
		}
		
		
		public void k(int value)
		{
		  	bool valid = ((value == -1) || ((value >= 1) && (value <= 100)));
		  	if(!valid)
		  	{
		  		throw new uXP(202, "Valid values for MaxRevisionResults are -1 or 1-100 (inclusive).");
		  	}
		  	
		  	maxRevisionResults = value;
		}
		
		
		public int O()
		{
			int value = maxSearchResults;
		  	return value;
		}
		
		
		public void f(int value)
		{
		  	bool valid = ((value == -1) || ((value >= 1) && (value <= 1000)));
		  	if(!valid)
		  	{
		  		throw new uXP(202, "Valid values for MaxSearchResults are -1 or 1-1000 (inclusive).");
		  	}
		  	
		  	maxSearchResults = value;
		}
		
		
		public string E()
		{
		  	string value = changesToken.t();
		  	return value;
		}
		
		
		/// <summary>
		/// Mirror of a(): a non-empty token clears a non-empty listChangesMarker before it is
		/// stored.
		/// </summary>
		public void g(string value)
		{
			bool clearMarker = (R(value) > 0) && (R(V()) > 0);
			if(clearMarker)
			{
			  	a("");
			}
			
			changesToken.rlX(value);
		}
		
		
		public bool f()
		{
			bool value = renameIfExists;
			return value;
		}
		
		
		public void E(bool value)
		{
			renameIfExists = value;
		}
		
		
		public string k()
		{
			string value = resourceMarker.t();
			return value;
		}
		
		
		public void u(string value)
		{
			resourceMarker.rlX(value);
		}
		
		
		/// <summary>
		/// Returns the live list, so callers see, and can change, the entries ListResources adds or
		/// clears.
		/// </summary>
		public YSV pn()
		{
			YSV value = resources;
			return value;
		}
		
		
		/// <summary>
		/// No validation. ListResources continues a search whenever this marker holds a value.
		/// </summary>
		public void I(string value)
		{
			searchMarker.rlX(value);
		}
		
		
		public int pV()
		{
			int value = thumbnailFormat;
			return value;
		}
		
		
		public void Y(int value)
		{
			// 0 maps to "jpeg" and 1 to "png".
			bool valid = ((value >= 0) && (value <= 1));
			if(!valid)
			{
				throw new uXP(202, "ThumbnailFormat must be set to 0 or 1");
			}
			
			thumbnailFormat = value;
		}
		
		
		public int pI()
		{
			int value = thumbnailMode;
			return value;
		}
		
		
		public void j(int value)
		{
			// 0 "strict", 1 "bestfit", 2 "fitone_bestfit".
			bool valid = ((value >= 0) && (value <= 2));
			if(!valid)
			{
				throw new uXP(202, "ThumbnailMode must be set to 0, 1, or 2.");
			}
			
			thumbnailMode = value;
		}
		
		
		public int pq()
		{
			int value = thumbnailSize;
			return value;
		}
		
		
		public void n(int value)
		{
			// 0..8 covers every size name in GetThumbnailSizeName.
			bool valid = ((value >= 0) && (value <= 8));
			if(!valid)
			{
				throw new uXP(202, "ThumbnailSize must be set to a value in the range 0-8 (inclusive).");
			}
			
			thumbnailSize = value;
		}
		
		
		public override void ZG()
		{
			// Base state is reset first, then this object's options and the oauth endpoints.
			base.ZG();
			Reset();
		}
		
		
		/// <summary>
		/// Each named setting has a read branch that returns the current value as text
		/// ("True"/"False" for flags) and a write branch that stores the new value and returns "".
		/// The account settings only answer reads; a write to those names falls through to the
		/// later branches.
		/// </summary>
		protected internal override string Ap(VXM setting)
		{
			string result;
			
			if(setting.Y("AccountHomeNamespace") && setting.Y())
			{
				result = accountInfo.rKe();
			}
			else if(setting.Y("AccountHomePath") && setting.Y())
			{
				result = accountInfo.rKp();
			}
			else if(setting.Y("AccountRootNamespace") && setting.Y())
			{
				result = accountInfo.rKZ();
			}
			else if(setting.Y("AllowCopySharedFolders"))
			{
				if(setting.Y())
				{
				    result = allowCopySharedFolders ? "True" : "False";
				}
				else
				{
				  	allowCopySharedFolders = setting.c();
				  	result = "";
				}
			}
			else if(setting.Y("AllowFolderDownloads"))
			{
				if(setting.Y())
				{
				    result = allowFolderDownloads ? "True" : "False";
				}
				else
				{
				  	allowFolderDownloads = setting.c();
				  	result = "";
				}
			}
			else if(setting.Y("AllowOwnershipTransfers"))
			{
				if(setting.Y())
				{
				    result = allowOwnershipTransfers ? "True" : "False";
				}
				else
				{
				  	allowOwnershipTransfers = setting.c();
				  	result = "";
				}
			}
			else if(setting.Y("ClientModifiedTime"))
			{
				if(setting.Y())
				{
				    result = clientModifiedTime.t();
				}
				else
				{
					clientModifiedTime.rlX(setting.V());
					result = "";
				}
			}
			else if(setting.Y("CreateLinkExpiration"))
			{
				if(setting.Y())
				{
				    result = createLinkExpiration.t();
				}
				else
				{
					createLinkExpiration.rlX(setting.V());
					result = "";
				}
			}
			else if(setting.Y("CreateLinkPassword"))
			{
				if(setting.Y())
				{
				    result = createLinkPassword.t();
				}
				else
				{
					createLinkPassword.rlX(setting.V());
					result = "";
				}
			}
			else if(setting.Y("CreateLinkVisibility"))
			{
				// Numeric writes go through the validating setters, so writing an out-of-range
				// value throws the same 202 error as calling the setter.
				if(setting.Y())
				{
				    result = I().ToString();
				}
				else
				{
					B(setting.E());
					result = "";
				}
			}
			else if(setting.Y("DateFormat"))
			{
				if(setting.Y())
				{
				    result = dateFormat.t();
				}
				else
				{
				  	dateFormat.rlX(setting.V());
				  	result = "";
				}
			}
			else if(setting.Y("IfRevision"))
			{
				if(setting.Y())
				{
				    result = q();
				}
				else
				{
				  	M(setting.V());
				  	result = "";
				}
			}
			else if(setting.Y("IncludeDeleted"))
			{
				if(setting.Y())
				{
				    result = includeDeleted ? "True" : "False";
				}
				else
				{
					includeDeleted = setting.c();
					result = "";
				}
			}
			else if(setting.Y("IncludeMounted"))
			{
				if(setting.Y())
				{
				    result = includeMounted ? "True" : "False";
				}
				else
				{
				  	includeMounted = setting.c();
				  	result = "";
				}
			}
			else if(setting.Y("ListRevisionsMode"))
			{
				if(setting.Y())
				{
				    result = d().ToString();
				}
				else
				{
					q(setting.E());
					result = "";
				}
			}
			else if(setting.Y("MaxResults"))
			{
				if(setting.Y())
				{
				    result = W().ToString();
				}
				else
				{
				  	x(setting.E());
				  	result = "";
				}
			}
			else if(setting.Y("MaxRevisionResults"))
			{
				if(setting.Y())
				{
				    result = c().ToString();
				}
				else
				{
					k(setting.E());
					result = "";
				}
			}
			else if(setting.Y("MaxSearchResults"))
			{
				if(setting.Y())
				{
				    result = O().ToString();
				}
				else
				{
					f(setting.E());
					result = "";
				}
			}
			else if(setting.Y("MuteFileUploads"))
			{
				if(setting.Y())
				{
				    result = muteFileUploads ? "True" : "False";
				}
				else
				{
					muteFileUploads = setting.c();
					result = "";
				}
			}
			else if(setting.Y("PermanentlyDelete"))
			{
				if(setting.Y())
				{
				    result = permanentlyDelete ? "True" : "False";
				}
				else
				{
					permanentlyDelete = setting.c();
					result = "";
				}
			}
			else if(setting.Y("RecurseSubfolders"))
			{
				if(setting.Y())
				{
				    result = recurseSubfolders ? "True" : "False";
				}
				else
				{
				  	recurseSubfolders = setting.c();
				  	result = "";
				}
			}
			else if(setting.Y("RenameIfExists"))
			{
				if(setting.Y())
				{
				    result = f() ? "True" : "False";
				}
				else
				{
					E(setting.c());
					result = "";
				}
			}
			else if(setting.Y("ThumbnailFormat"))
			{
				if(setting.Y())
				{
				    result = pV().ToString();
				}
				else
				{
					Y(setting.E());
					result = "";
				}
			}
			else if(setting.Y("ThumbnailMode"))
			{
				if(setting.Y())
				{
				    result = pI().ToString();
				}
				else
				{
					j(setting.E());
					result = "";
				}
			}
			else if(setting.Y("ThumbnailSize"))
			{
				if(setting.Y())
				{
				    result = pq().ToString();
				}
				else
				{
					n(setting.E());
					result = "";
				}
			}
			else if((oauth != null) && (oauth.pA(setting) == true))
			{
				result = oauth.pe(setting);
			}
			else if(setting.Y("LogLevel"))
			{
			  	if(setting.Y())
			  	{
			  		result = base.Ap(setting);
			  	}
			  	else
			  	{
					oauth.pe(setting);
					result = base.Ap(setting);
			  	}
			}
			else
			{
			  	result = base.Ap(setting);
			}
		  	
			return result;
		}
		
		
		/// <summary>
		/// Copies a resource and returns the new entry's id from /json/metadata/id. The source may
		/// be a path or a bare id, but not an id-path. The destination may be a path or an id-path,
		/// and a bare id only when renameIfExists is true.
		/// </summary>
		public string R(string fromResource, string toResourcePath)
		{
		  	uMP fromPath = new uMP();
		  	uMP toPath = new uMP();
		  	
			NormalizeResource("FromResource", fromResource, true, false, true, false, false, fromPath);
			NormalizeResource("ToResourcePath", toResourcePath, true, true, renameIfExists, false, false, toPath);
			
			CopyOrMove(fromPath.t(), toPath.t(), true);
			pH("/json/metadata/id");
			string id = g();
			return id;
		}

		
		public string V(string newFolderPath)
		{
			uMP path = new uMP();
			NormalizeResource("NewFolderPath", newFolderPath, true, true, false, false, false, path);
			// An "id:xxx/sub" path is rewritten into a real path with a metadata lookup before the
			// request is built.
			ResolveIdPath(path);
			
			L();
			K.Nc();
			j("path", path.t());
			u("autorename", renameIfExists);
			K.NM();
			((YHF) this).q("https://api.dropboxapi.com/2/files/create_folder_v2", 2, K.j());
			
			pH("/json/metadata/id");
			string id = g();
			return id;
		}
		
		
		/// <summary>
		/// Deletes a path, id-path or id; permanentlyDelete picks the endpoint.
		/// </summary>
		public void Sa(string resource)
		{
			uMP path = new uMP();
			NormalizeResource("Resource", resource, true, true, true, false, false, path);
			
			L();
			K.Nc();
			j("path", path.t());
			// parent_rev gets the revision without its "rev:" prefix, e.g. "rev:a1b2" becomes
			// "a1b2". With no revision an empty value is passed.
			V("parent_rev", ifRevision.g() > 4 ? ifRevision.t().Substring(4) : "", 2);
			K.NM();
			
			((YHF) this).q(permanentlyDelete ? "https://api.dropboxapi.com/2/files/permanently_delete" : "https://api.dropboxapi.com/2/files/delete_v2", 2, K.j());
		}
		
		
		/// <summary>
		/// Downloads a file, export, thumbnail, preview or zipped folder. It also accepts "rev:"
		/// values, and it needs the resource's type (cached or from a metadata request) to choose
		/// the endpoint.
		/// </summary>
		public void SB(string resource)
		{
			uMP path = new uMP();
			NormalizeResource("Resource", resource, true, true, true, true, false, path);
			
			Yru info = new Yru();
			GetResourceInfo(path.t(), info);
			
			bool isFolder = (info.rd() == 1);
			if(isFolder && !allowFolderDownloads)
			{
				// Folders are refused with code 607 unless allowFolderDownloads has been set.
				throw new uXP(607, "The AllowDownloadFolders configuration setting must be enabled before attempting to download a folder resource.");
			}

			// A non-empty export_as format (info.f()) marks the file as one that must be exported
			// rather than downloaded.
			bool export = (!isFolder && (R(info.f()) > 0));

			L();
			K.Nc();
			j("path", path.t());

			if(!isFolder && (downloadType == 1))
			{
				// The path buffer has already been passed under "path", so it is reused here to
				// carry each thumbnail option name.
				GetThumbnailFormatName(thumbnailFormat, path);
				j("format", path.t());
				GetThumbnailModeName(thumbnailMode, path);
				j("mode", path.t());
				GetThumbnailSizeName(thumbnailSize, path);
				j("size", path.t());
			}

			K.NM();
			
			bI("arg", K.j());
			
			if(isFolder)
			{
				Download("https://content.dropboxapi.com/2/files/download_zip", false);
			}
			else
			{
				// When saving to the eid target, the export extension is appended unless the name
				// already ends with it per rlw. For example, export_as "docx" turns target
				// "report" into "report.docx" and leaves "report.docx" unchanged.
				if(export && (eid.E() > 0) && (base.w == null))
				{
					uMP extension = new uMP();
					uMP fileName = new uMP();
					
					extension.rlX(".");
					extension.rlG(info.f());
					extension.h();
					
					fileName.rlX(eid.W());
					fileName.h();
					
					if(fileName.rlw(extension.t()) == false)
					{
						eid.q(".");
						eid.q(info.f());
						po(eid);
					}
				}
				
				switch(downloadType)
				{
					case 0:
						// Only a plain download is resumable; exports restart from the beginning.
						Download(export ? "https://content.dropboxapi.com/2/files/export" : "https://content.dropboxapi.com/2/files/download", !export);
						break;
					case 1:
						Download("https://content.dropboxapi.com/2/files/get_thumbnail", false);
						break;
					case 2:
						Download("https://content.dropboxapi.com/2/files/get_preview", false);
						break;
				}
			}
		}
		
		
		public void SM(string folderResource)
		{
			uMP path = new uMP();
			// An empty value is accepted here, unlike for the other operations.
			NormalizeResource("FolderResource", folderResource, true, true, true, false, true, path);
			
		  	ListResources(1, path.t(), "");
		}
		
		
		/// <summary>
		/// Moves a resource with the same argument rules as the copy in R; the move call does not
		/// read an id from the response.
		/// </summary>
		public void t(string fromResource, string toResourcePath)
		{
		  	uMP fromPath = new uMP();
		  	uMP toPath = new uMP();
		  	
			NormalizeResource("FromResource", fromResource, true, false, true, false, false, fromPath);
			NormalizeResource("ToResourcePath", toResourcePath, true, true, renameIfExists, false, false, toPath);
			
		  	CopyOrMove(fromPath.t(), toPath.t(), false);
		}
		
		
		/// <summary>
		/// Chooses the upload mode. A set IfRevision always gives "update". Otherwise, with
		/// renameIfExists off and eie true, it is "overwrite", else "add". A bare id is accepted as
		/// the target only when the mode is not "add". Returns /json/id.
		/// </summary>
		public string Sq(string newFileResource)
		{
			uMP mode = new uMP();
			if(ifRevision.g() > 0)
			{
				mode.rlX("update");
			}
			else if(!renameIfExists && eie)
			{
				mode.rlX("overwrite");
			}
			else
			{
				mode.rlX("add");
			}

			uMP path = new uMP();
			NormalizeResource("NewFileResource", newFileResource, true, true, !mode.rlo("add"), false, false, path);
			
			Upload(path.t(), mode.t());
			
			pH("/json/id");
			string id = g();
			return id;
		}
		
		
		/// <summary>
		/// Builds the upload argument. For a resumable commit (offset &gt; 0 and eij) the fields go
		/// inside {"cursor":{session_id, offset}, "commit":{...}}, and the second closing call at
		/// the end matches that outer object.
		/// </summary>
		private void BuildUploadArg(string path, string mode, long offset, uMP result)
		{
			L();
			K.Nc();
			
			if((offset > 0) && eij)
			{
				if(uploadSessionId.g() == 0)
				{
					// Throws 508 rather than committing without a session.
					throw new uXP(508, "UploadSessionId must be set before attempting to commit a resumable upload.");
				}
				
				K.Ok("cursor");
				K.Nc();
				
				j("session_id", uploadSessionId.t());
				d("offset", offset);
				
				K.NM();
				
				K.Ok("commit");
				K.Nc();
			}
			
			j("path", path);
			
			// Update mode becomes a nested object of .tag plus the revision without its "rev:"
			// prefix. Other modes are sent as a plain string.
			if(I(mode, "update") == 0)
			{
				K.Ok("mode");
				K.Nc();
				
				j(".tag", mode);
				j("update", ifRevision.t().Substring(4));
				
				K.NM();
			}
			else
			{
				j("mode", mode);
			}
			
		  	u("autorename", renameIfExists);
		  	// The client time is converted from the user's DateFormat to the ISO form; ConvertDate
		  	// returns the input unchanged when either format is empty.
		  	V("client_modified", ConvertDate(clientModifiedTime.t(), dateFormat.t(), "yyyy-MM-ddTHH:mm:ssZ"), 2);
		  	u("mute", muteFileUploads);
			
		  	K.NM();
		  	
			if((offset > 0) && eij)
			{
				K.NM();
			}
			
			result.rlX(K.j());
		}
		
		
		/// <summary>
		/// Accepts a value only in one of the allowed forms and writes the normalized text to
		/// result, else throws 604. One trailing '/' is stripped first: "Docs/" becomes "Docs" and
		/// then "/Docs". "/" becomes empty, so it passes only with allowEmpty.
		/// </summary>
		private void NormalizeResource(string parameterName, string value, bool allowPath, bool allowIdPath, bool allowId, bool allowRevision, bool allowEmpty, uMP result)
		{
			uMP resource = new uMP();
		  	resource.rlX(value);
		  	
		  	if((resource.g() > 0) && (resource.rJi(resource.g() - 1) == '/'))
		  	{
		  		resource.x(0, resource.g() - 1);
		  	}
		  	
			// The special forms are tested before path handling, so an accepted "id:" or "rev:"
			// value never receives a leading slash.
			if(((allowEmpty && (resource.g() == 0)) || (allowIdPath && IsIdPath(resource.t())) || (allowId && IsId(resource.t())) || (allowRevision && IsRevision(resource.t()))))
			{
		  		result.rlX(resource.t());
		  		return;
			}
		  	else if(allowPath && resource.g() > 0)
		  	{
		  		if(resource.rJi(0) != '/')
		  		{
		  			result.rlX("/");
		  		}
		  		
		  		result.rlG(resource.t());
		  		
				// The slash-prefixed result must also pass IsValidPath, which rejects any text
				// containing "id:", e.g. "/a/id:b".
				if(IsValidPath(result.t()))
				{
					return;
				}
				
		  		result.x();
		  	}
		  	
			resource.O("Invalid value \"%s\" provided for the '%s' parameter.", value, parameterName);
		  	throw new uXP(604, resource.t());
		}
		
		
		/// <summary>
		/// Copy sends allow_shared_folder and move sends allow_ownership_transfer; both send
		/// autorename.
		/// </summary>
		private void CopyOrMove(string fromPath, string toPath, bool copy)
		{
		  	L();
		  	K.Nc();
		  	
		  	j("from_path", fromPath);
		  	j("to_path", toPath);
		  	u("autorename", renameIfExists);
		  	u(copy ? "allow_shared_folder" : "allow_ownership_transfer", copy ? allowCopySharedFolders : allowOwnershipTransfers);
		  	
		  	K.NM();
		  	
			((YHF) this).q(copy ? "https://api.dropboxapi.com/2/files/copy_v2" : "https://api.dropboxapi.com/2/files/move_v2", 2, K.j());
		}
		
		
		/// <summary>
		/// Sends a download request with a Range header when eih holds a resume offset. The saved
		/// header block is restored, and Dh called, in finally even if the request throws.
		/// </summary>
		private void Download(string url, bool resumable)
		{
		  	uMP headers = new uMP();
		  	uMP savedHeaders = new uMP();
		  	try
		  	{
		  		
				hN(resumable);
				
				savedHeaders.rlX(rKb());
				if(eih > 0)
				{
				  	headers.rlX(rKb());
				  	
					// Ends the existing header block with CRLF so the Range line starts on its own
					// line. With eih = 1000 the added line is "Range: bytes=1000-".
					if((headers.g() > 0) && !headers.rlw("\r\n"))
					{
						headers.rlG("\r\n");
					}
					
					headers.rlG("Range: bytes=");
					headers.rly(eih);
					headers.rlG("-\r\n");
					
					pm(headers.t());
				}
			
				// rQ reads this to blank the content type for the download request; rKm clears it
				// afterwards.
				isDownload = true;
				hj(resumable);
				
				lC(url, 2, "", false);
		  	}
		  	finally
		  	{
				pm(savedHeaders.t());
				Dh();
		  	}
		  	
		  	j(transferData, resumable);
		}

		
		/// <summary>
		/// Returns the first cached entry whose E(), h() or L() value matches the resource under
		/// I/O comparison; returns null for an R length of zero or when nothing matches.
		/// </summary>
		private Yru FindCachedResource(string resource)
		{
			Yru found;
			if(R(resource) == 0)
			{
				found = null;
				return found;
			}
		  	
		  	for(int index = 0; index < resources.Count; index++)
		  	{
		  		found = (Yru) resources[index];
		  		if((I(resource, found.E()) == 0) || (O(resource, found.h()) == 0) || (I(resource, found.L()) == 0))
		  		{
					return found;
		  		}
		  	}
		  	
		  	found = null;
			return found;
		}
		
		
		/// <summary>
		/// Avoids a metadata request when the last listing already returned the resource.
		/// </summary>
		private void GetResourceInfo(string path, Yru info)
		{
			Yru cached = FindCachedResource(path);
			if(cached != null)
			{
				info.qt(cached);
			}
			else
			{
				g(path, info);
			}
		}
		
		
		private string ConvertDate(string value, string fromFormat, string toFormat)
		{
		  	string result;
			if((R(value) == 0) || (R(fromFormat) == 0) || (R(toFormat) == 0))
			{
			  	result = value;
			  	return result;
			}
		  	
		  	YSc converter = new YSc(value, fromFormat);
		  	result = converter.q(toFormat);
		  	return result;
		}
		
		
		/// <summary>
		/// Mode 0 is not handled here; ListResources turns it into 1 or 2 before the call.
		/// </summary>
		private void GetRevisionsModeName(int mode, uMP result)
		{
		  	if(mode == 1)
		  	{
				result.rlX("path");
		  	}
		  	else if(mode == 2)
		  	{
				result.rlX("id");
		  	}
		  	else
		  	{
		  		throw new uXP(508, "Invalid list revisions mode.");
		  	}
		}
		
		
		/// <summary>
		/// Any status other than 1, including the default 0, maps to "active".
		/// </summary>
		private void GetFileStatusName(int status, uMP result)
		{
		  	if(status == 1)
		  	{
				result.rlX("deleted");
		  	}
		  	else
		  	{
				result.rlX("active");
		  	}
		}
		
		
		/// <summary>
		/// Fetches metadata for one path, honouring includeDeleted, and parses the response root
		/// into info.
		/// </summary>
		protected internal void g(string path, Yru info)
		{
		  	L();
		  	K.Nc();
		  	
		  	j("path", path);
		  	u("include_deleted", includeDeleted);
		  	
		  	K.NM();
		  	
			((YHF) this).q("https://api.dropboxapi.com/2/files/get_metadata", 2, K.j());
			ParseResource("/json", info);
		}
		
		
		private void GetThumbnailFormatName(int format, uMP result)
		{
		  	if(format == 1)
		  	{
				result.rlX("png");
		  	}
		  	else
		  	{
				result.rlX("jpeg");
		  	}
		}
		
		
		private void GetThumbnailModeName(int mode, uMP result)
		{
		  	switch(mode)
		  	{
		  		case 1:
					result.rlX("bestfit");
		  			break;
		  		case 2:
					result.rlX("fitone_bestfit");
		  			break;
		  		default:
					result.rlX("strict");
		  			break;
		  	}
		}
		
		
		private void GetThumbnailSizeName(int size, uMP result)
		{
		  	switch(size)
		  	{
		  		case 0:
					result.rlX("w32h32");
		  			break;
		  		case 2:
					result.rlX("w128h128");
		  			break;
		  		case 3:
					result.rlX("w256h256");
		  			break;
		  		case 4:
					result.rlX("w480h320");
		  			break;
		  		case 5:
					result.rlX("w640h480");
		  			break;
		  		case 6:
					result.rlX("w960h640");
		  			break;
		  		case 7:
					result.rlX("w1024h768");
		  			break;
		  		case 8:
					result.rlX("w2048h1536");
		  			break;
		  		default:
					result.rlX("w64h64");
		  			break;
		  	}
		}
		
		
		/// <summary>
		/// Empty counts as valid, but NormalizeResource calls this only with a result that starts
		/// with the '/' it adds.
		/// </summary>
		private bool IsValidPath(string value)
		{
			int length = R(value);
			bool valid = ((length == 0) || ((length > 1) && (W("/", value, 1) == 0) && (value.Contains("id:") == false)));
			return valid;
		}
		
		
		private bool IsIdPath(string value)
		{
			// "id:abc/x" passes: it is longer than six characters, has the id prefix and has a '/'
			// at index 4 or later. "id:/x" is only five characters and fails.
			bool valid = ((R(value) > 6) && (W("id:", value, 3) == 0) && (value.IndexOf('/', 4) >= 4));
			return valid;
		}
		
		
		private bool IsId(string value)
		{
			// An id with no '/' at all, e.g. "id:abc".
			bool valid = ((R(value) > 3) && (W("id:", value, 3) == 0) && (value.IndexOf('/') == -1));
			return valid;
		}
		
		
		private bool IsRevision(string value)
		{
			bool valid = ((R(value) > 4) && (W("rev:", value, 4) == 0));
			return valid;
		}
		
		
		/// <summary>
		/// Mode 0 lists changes, 1 a folder, 2 revisions and 3 a search. Each mode continues from
		/// its stored cursor when one exists and stores the next cursor from the response.
		/// </summary>
		private void ListResources(int mode, string path, string query)
		{
		  	uMP url = new uMP();
		  	uMP name = new uMP();
		  	bool continuing = false;
		  	
		  	L();
		  	K.Nc();
		  	
		  	switch(mode)
		  	{
		  		case 1:
			  	case 0:
			  		uMP cursor = new uMP();
			  		if(mode == 1)
			  		{
			  			// For a folder listing only the stored marker means continuing. For
			  			// changes, a stored changesToken is still sent as a cursor but does not
			  			// count as continuing, so the cached entries are replaced.
			  			continuing = (resourceMarker.g() > 0);
			  			cursor.rlZ(resourceMarker);
			  		}
			  		else
			  		{
			  			continuing = (listChangesMarker.g() > 0);
			  			cursor.rlZ(continuing ? listChangesMarker : changesToken);
			  		}
			  		
			  		url.rlX("https://api.dropboxapi.com/2/files/list_folder");
				  	if(cursor.g() > 0)
				  	{
				  		url.rlG("/continue");
				  		j("cursor", cursor.t());
				  	}
				  	else
				  	{
						j("path", path);
						u("recursive", recurseSubfolders);
						u("include_deleted", includeDeleted);
						u("include_mounted_folders", includeMounted);

						if(maxResults > 0)
						{
							s("limit", maxResults);
						}
					}
			  		
			  		break;
			  	case 2:
			  		// Automatic mode picks "id" for a bare id and "path" otherwise.
			  		int revisionsMode = (listRevisionsMode == 0) ? (IsId(path) ? 2 : 1) : listRevisionsMode;
			  		
			  		url.rlX("https://api.dropboxapi.com/2/files/list_revisions");
			  		GetRevisionsModeName(revisionsMode, name);
			  		
			  		j("path", path);
			  		j("mode", name.t());
			  		
			  		if(maxRevisionResults > 0)
					{
						s("limit", maxRevisionResults);
					}
					
					break;
			  	case 3:
			  		if(searchMarker.g() > 0)
			  		{
			  			continuing = true;
			  			
			  			url.rlX("https://api.dropboxapi.com/2/files/search/continue_v2");
			  			j("cursor", searchMarker.t());
			  		}
			  		else
			  		{
			  			VXP values = new VXP();
			  			
				  		url.rlX("https://api.dropboxapi.com/2/files/search_v2");
				  		j("query", query);
				  		
				  		K.Ok("options");
				  		K.Nc();
				  		
				  		V("path", path, 2);
				  		GetFileStatusName(searchFileStatus, name);
				  		j("file_status", name.t());
				  		u("filename_only", searchFilenameOnly);
				  		// Categories and extensions are comma-separated lists sent as arrays.
				  		M(searchFileCategories.t(), ",", values);
				  		M("file_categories", values, 2);
				  		M(searchFileExtensions.t(), ",", values);
				  		M("file_extensions", values, 2);
				  		
				  		if(maxSearchResults > 0)
						{
							s("max_results", maxSearchResults);
						}
						
					  	K.NM();
					}
					
			  		break;
		  	}
		  	
		  	K.NM();
		  	
			((YHF) this).q(url.t(), 2, K.j());
			
			// Entries from the previous page stay only when ehv holds, the mode is the same as
			// last time and this call used a cursor.
			if(!(ehv && (lastListMode == mode) && continuing))
			{
				resources.Clear();
			}
			
			ParseResources();
			
			if(mode != 2)
			{
				// Mode 0 routes the cursor by has_more. With has_more true and cursor "c1",
				// a("c1") stores the marker and g("") leaves it alone. With has_more false, a("")
				// empties the marker and g("c1") keeps "c1" as the changes token.
				bool hasMore = (pA("/json/has_more") && base.c());
				switch(mode)
				{
					case 0:
						a(hasMore && pA("/json/cursor") ? g() : "");
						g(!hasMore && pA("/json/cursor") ? g() : "");
						break;
					case 1:
						u(hasMore && pA("/json/cursor") ? g() : "");
						break;
					case 3:
						I(hasMore && pA("/json/cursor") ? g() : "");
						break;
				}
			}
			
			lastListMode = mode;
		}
		
		
		private void ParseResources()
		{
		  	uMP entryPath = new uMP();
		  	// A top-level is_deleted marks every parsed entry as deleted.
		  	bool deleted = (pA("/json/is_deleted") && base.c());
		  	bool isSearch = pA("/json/matches");
		  	if(isSearch == false)
		  	{
		  		pH("/json/entries");
		  	}
		  	// Entries are addressed from 1 to the count. Search results nest their metadata under
		  	// matches/[i]/metadata/metadata.
		  	int count = M();
		  	
		  	for(int index = 1; index <= count; index++)
		  	{
		  		Yru resource = new Yru();
		  		entryPath.O(isSearch ? "/json/matches/[%d]/metadata/metadata" : "/json/entries/[%d]", index);
			  	ParseResource(entryPath.t(), resource);
			  	
			  	if(deleted)
			  	{
			  		resource.x(true);
			  	}
			  	
				resources.Add(resource);
				// Each entry is reported to the owner through r as soon as it is added.
				r(resource.E(), resource.V(), resource.h(), resource.rd(), resource.B(), resource.rO(), resource.d(), resource.L(), resource.c(), resource.q());
		  	}
		}
		
		
		/// <summary>
		/// Fills one Yru from the JSON at basePath. The tag "deleted" marks it deleted, and any tag
		/// other than "folder" counts as a file (type 0; folders are 1).
		/// </summary>
		private void ParseResource(string basePath, Yru resource)
		{
		  	uMP value = new uMP();
		  	bool isFile = true;
		  	
			if(Y(basePath, "/.tag"))
			{
				value.rlX(g());
				resource.x(value.rlo("deleted"));
				isFile = (value.rlo("folder") == false);
			}
			
			resource.u(isFile ? 0 : 1);
			
		  	if(Y(basePath, "/name"))
		  	{
		  		resource.P(g());
		  	}
		  	
		  	if(Y(basePath, "/path_lower"))
		  	{
		  		resource.c(g());
		  	}
		  	
		  	// Deleted entries keep only the name and lower-case path.
		  	if(resource.q())
		  	{
		  		return;
		  	}
		  	
		  	if(Y(basePath, "/id"))
		  	{
		  		resource.Y(g());
		  	}
		  	
		  	// Sharing access defaults to 0 (full). The first matching flag sets 2 for
		  	// traverse-only or 3 for no-access (folders only), or 1 for read-only.
		  	resource.t(0);
		  	
			if(Y(basePath, "/sharing_info"))
			{
				if(!isFile && Y(basePath, "/sharing_info/traverse_only") && base.c())
				{
					resource.t(2);
				}
				else if(!isFile && Y(basePath, "/sharing_info/no_access") && base.c())
				{
					resource.t(3);
				}
				else if(Y(basePath, "/sharing_info/read_only") && base.c())
				{
					resource.t(1);
				}
				
				if(!isFile && Y(basePath, "/sharing_info/shared_folder_id"))
				{
					resource.B(g());
				}
				
				if(Y(basePath, "/sharing_info/parent_shared_folder_id"))
				{
					resource.n(g());
				}
			}
			
			if(isFile)
			{
			  	if(Y(basePath, "/client_modified"))
			  	{
			  		// Server times are in ISO form and are converted into the user's DateFormat.
			  		resource.q(ConvertDate(g(), "yyyy-MM-ddTHH:mm:ssZ", dateFormat.t()));
			  	}
			  	
			  	if(Y(basePath, "/export_info/export_as"))
			  	{
			  		resource.g(g());
			  	}
			  	
			  	if(Y(basePath, "/content_hash"))
			  	{
			  		resource.I(g());
			  	}
			  	
			  	if(Y(basePath, "/server_modified"))
			  	{
			  		resource.h(ConvertDate(g(), "yyyy-MM-ddTHH:mm:ssZ", dateFormat.t()));
			  	}
			  	
			  	if(Y(basePath, "/rev"))
			  	{
			  		value.rlX("rev:");
			  		value.rlG(g());
			  		
			  		// Stored with the same "rev:" prefix IfRevision expects, and only when the
			  		// response holds a non-empty revision.
			  		if(value.g() > 4)
			  		{
			  			resource.R(value.t());
			  		}
			  	}
			  	
			  	if(Y(basePath, "/size"))
			  	{
			  		resource.d(s());
			  	}
			}
		}
		
		
		/// <summary>
		/// Turns an id-path into a real path. The id part before the '/' (as located by rlv) is
		/// looked up with a metadata request, and path.z is given that id and the looked-up
		/// info.h() value.
		/// </summary>
		private void ResolveIdPath(uMP path)
		{
			if(IsIdPath(path.t()) == false)
			{
				return;
			}
		  	
			uMP id = new uMP();		  	
			Yru info = new Yru();
			
			id.rlX(path.t());
			id.x(0, id.rlv('/'));

			g(id.t(), info);
			path.z(id.t(), info.h());
		}
		
		
		private void Upload(string path, string mode)
		{
			// Resuming (eij with a positive eih offset) without a session id fails with 609 before
			// any state changes.
			if(eij && (eih > 0) && (uploadSessionId.g() == 0))
			{
		  		throw new uXP(609, "UploadSessionId must be set before attempting to resume an upload.");
			}
		  	
			Dc();
		  	uMP tempFile = new uMP();
		  	bool usesTempFile = false;
		  	
		  	long length = hq(transferData);
		  	// When z() holds, the data is first written to a temporary file, and the upload length
		  	// comes from that file; finally deletes the file.
		  	if(((length > 0) || (eil != null)) && z())
		  	{
		  		hF(tempFile);
		  		
		  		lb(tempFile.t(), true, transferData, eil);
		  		usesTempFile = true;
		  		length = hB(tempFile.t());
		  	}
		  	
			uMP savedContentType = new uMP();
			uMP savedHeaders = new uMP();
			
			int savedTimeout = jd();
			
			try
			{
				savedContentType.rlX(rKi());
				savedHeaders.rlX(rKb());

				Dx();
				pX("application/octet-stream");

				// While eio is set, rQ skips its own Dx call; this method calls Dx itself and
				// restores the content type, headers and timeout in finally.
				eio = true;

				uMP arg = new uMP();
				// In resumable mode, d sends the data in chunks through bH, then a finish request
				// commits at offset = length, and the session id is cleared for the next upload.
				if((length > 0) && eij)
				{
					hl(0);
					d(length, transferData, tempFile.t());
					BuildUploadArg(path, mode, length, arg);
					
					bI("arg", arg.t());
					((YHF) this).q("https://content.dropboxapi.com/2/files/upload_session/finish", 2, "");
					
					uploadSessionId.x();
				}
				else
				{
					BuildUploadArg(path, mode, length, arg);
					
					bI("arg", arg.t());
					SendUpload(length, tempFile.t());
				}
			}
			finally
			{
				if(usesTempFile)
				{
					hD(tempFile.t());
				}
				
				pX(savedContentType.t());
				pm(savedHeaders.t());

				hl(savedTimeout);

				eio = false;
			  	rKm();
			}
		}
		
		
		private void SendUpload(long length, string file)
		{
			try
			{
				hY(length);
				
				// The data is sent from memory when hX reports it is in memory; otherwise the
				// plain request path is used. Dn runs in either case.
				bool inMemory = this.hX(file);
				if(inMemory)
				{
					rQ("https://content.dropboxapi.com/2/files/upload", 2, transferData.R(), transferData.a(), true);
				}
				else
				{
					((YHF) this).q("https://content.dropboxapi.com/2/files/upload", 2, "");
				}
			}
			finally
			{
				Dn();
			}
		}
		
		
		/// <summary>
		/// Sends one chunk. The first call (no session id) uses upload_session/start and stores the
		/// returned session_id, throwing 600 if none comes back. Later calls use append_v2 with a
		/// cursor at offset eih. With 100-byte chunks, eih goes 0, 100, 200.
		/// </summary>
		protected internal override void bH(VXq data, long offset)
		{
			if(uploadSessionId.g() > 0)
			{
				uMP arg = new uMP();
				
				arg.O("{\"cursor\":{\"session_id\":\"%s\",\"offset\":%lld}}", uploadSessionId.t(), eih);
				bI("arg", arg.t());
			}
			
			bool start = (uploadSessionId.g() == 0);
			rQ(start ? "https://content.dropboxapi.com/2/files/upload_session/start" : "https://content.dropboxapi.com/2/files/upload_session/append_v2", 2, data.R(), data.a(), start);
			
			if(start)
			{
				if(pA("/json/session_id") == false)
				{
					throw new uXP(600, "Failed to create upload session.");
				}
				
				uploadSessionId.rlX(g());
			}

			eih += data.a();
		}
		
		
		/// <summary>
		/// Builds the request URL. Stored headers and the URL's own query pairs are handed to bI,
		/// then the ein parameters are appended after '?' and '&amp;'. With skipRequestParams set,
		/// only the URL itself is used.
		/// </summary>
		private void BuildUrl(string url, uMP result)
		{
		  	result.rlX(url);
		  	result.Y();
		  	
			if(skipRequestParams)
			{
				return;
			}
			
		  	for(int index = 0; index < requestHeaders.Count; index++)
		  	{
		  		Yri header = (Yri) requestHeaders[index];
		  		bI(header.rKe(), header.rKp());
		  	}
		  	
		  	int queryStart = result.rlv('?');
			if(queryStart > -1)
			{
				VXP pairs = new VXP();
				// The query is split at '&' and cut from the URL. A pair whose '=' is the first
				// character is skipped.
				M(result.rJF(queryStart + 1), "&", pairs);
				result.x(0, queryStart);
				
				uMP name = new uMP();
				uMP value = new uMP();
				
				for(int index = 0; index < pairs.O(); index++)
				{
					name.rlX(pairs.R(index));
					
					int separator = name.rlv('=');
					if((separator < 0) || (separator >= (name.g() - 1)))
					{
						value.x();
					}
					else
					{
						if(separator > 0)
						{
			  				value.rlX(name.rJF(separator + 1));
			  				name.x(0, separator);
						}
						else
						{
							continue;
						}
					}
					
			  		bI(name.t(), value.t());
				}
			}
			
			for(int index = 0; index < ein.Count; index++)
			{
				Yri parameter = (Yri) ein[index];
				result.rlC(index > 0 ? '&' : '?');
				result.rJT(parameter.rKe());
				result.rlC('=');
				result.rJT(parameter.rKp());
			}
		}
		
		
		/// <summary>
		/// The common send path; a negative count sends the whole array. Authorization comes from
		/// the OAuth helper only when it is enabled (oauth.a()), this request does not skip
		/// authorization and no value was set through pC; pv(false) runs first when oauth.g()
		/// holds.
		/// </summary>
		protected internal override void rQ(string url, int method, byte[] data, int count, bool parse)
		{
		  	if(count < 0)
		  	{
		  		count = data.Length;
		  	}
		  	
			if(oauth.a() && (noAuthorization == false) && (authorization.g() == 0))
			{
				if(oauth.g())
				{
					oauth.pv(false);
				}
				
				base.pC(oauth.I());
			}
		  	
			uMP fullUrl = new uMP();
			uMP savedAuthorization = new uMP();
			uMP savedContentType = new uMP();
			
			try
			{
				// For requests without authorization, the base value is blanked and then restored
				// in finally.
				if(noAuthorization)
				{
					savedAuthorization.rlX(base.rKy());
					base.pC("");
				}
				
				if(isDownload)
				{
					savedContentType.rlX(rKi());
					pX("");
				}
				
			  	BuildUrl(url, fullUrl);
				@if(fullUrl.t());
				q(data, 0, count);
				
			  	this.d(method, parse);
			}
			finally
			{
				// Only non-empty saved values are restored, so an originally empty authorization
				// or content type is left as the request set it.
				if(savedAuthorization.g() > 0)
				{
					base.pC(savedAuthorization.t());
				}
				
				if(savedContentType.g() > 0)
				{
					pX(savedContentType.t());
				}
				
				if(eio == false)
				{
					Dx();
				}
				
				// rKm ends every request by clearing noAuthorization, isDownload and
				// skipRequestParams.
				Ds();
				rKm();
			}
		}

		
		protected internal override void rKm()
		{
			noAuthorization = false;
			isDownload = false;
			skipRequestParams = false;

		  	base.rKm();
		}
		
		
		/// <summary>
		/// Turns an error response into an exception, e.g. "Server Error [tag]: user_message", or
		/// the error_summary when there is no user message. A failure while parsing is replaced by
		/// a fixed message.
		/// </summary>
		protected internal override void pS(uMP response) 
		{
			uMP message = new uMP();
			
		  	base.I();
		  	
		  	try
		  	{
		  		eok.O(response.t());

		  		eok.NB();
		  		eok.B("/json/error/.tag");
				
				message.O("Server Error [%s]", g());
				
				if(pA("/json/user_message"))
				{
					message.c(": %s", g());
				}
				else if(pA("/json/error_summary"))
		  		{
					message.c(": %s", g());
		  			message.rJr('.');
		  		}
		  	}
		  	catch(System.Exception)
		  	{
				message.rlX("Unable to parse the response error from the received data.");
		  	}

			// Access-token errors throw 603 so callers can tell them from other server errors
			// (600). For example, the tag "expired_access_token" gives 603.
			if(message.rJK("invalid_access_token") || message.rJK("expired_access_token"))
			{
				throw new uXP(603, message.t());
			}
			
			throw new uXP(600, message.t());
		}
		
		
		/// <summary>
		/// The event forwarders below do nothing when the owner did not implement YMq.
		/// </summary>
		public override void FX(int ak, int an, bool[] ap)
		{
			if(eventSink != null)
			{
				eventSink.FX(ak, an, ap);
			}
		}
		
		
		public void r(string ak, string an, string ap, int aq, string ar, long au, int be, string bv, string by, bool ca)
		{
			if(eventSink != null)
			{
				eventSink.r(ak, an, ap, aq, ar, au, be, bv, by, ca);
			}
		}
		
		
		public void y(string ak, string an, string ap, string aq, int ar, int au, string be)
		{
			if(eventSink != null)
			{
				eventSink.y(ak, an, ap, aq, ar, au, be);
			}
		}
	}
	#endregion
}
