/*
 * Works with Dropbox's file and folder endpoints: copy, move, delete, create folder, download,
 * upload, listing, revision listing and search. Public operations first run each user value
 * through NormalizeResourcePath, then build a JSON request body from the option fields, send it to
 * an endpoint URL and read fields from the JSON reply. ListEntries keeps the continuation cursors
 * and the entries list; LoadMetadata later reads that list as a cache, and each parsed entry is
 * also forwarded to the owner's sink. Uploads either go out in one request or through
 * AppendUploadChunk and a session finish, with uploadSessionId and B carried between calls.
 * SendRequest applies the one-shot omit flags for a single request and clears them afterwards.
 */
namespace QueryRewriting
{
	using System;

	internal class DropboxFileClient : ApiClientBase, IChannelSink, IAuthProvider, IB2Session	{
		/// <summary>
		/// The option fields below get their defaults only in ResetState, which the constructor and
		/// ResetAll both call.
		/// </summary>
		private bool allowCopySharedFolders;
		private bool allowFolderDownloads;
		private bool allowOwnershipTransfers;
		private int createLinkVisibility;
		private int downloadMode;
		private bool includeDeleted;
		private bool includeMounted;
		private int listRevisionsMode;
		/// <summary>
		/// The value -1 means no limit: ListEntries sends a limit only when the value is above
		/// zero, and the same holds for the other two Max fields.
		/// </summary>
		private int maxResults;
		private int maxRevisionResults;
		private int maxSearchResults;
		private bool muteFileUploads;
		private bool permanentlyDelete;
		private bool recurseSubfolders;
		private bool renameIfExists;
		private int searchFileStatus;
		private bool filenameOnly;
		private int thumbnailFormat;
		private int thumbnailMode;
		private int thumbnailSize;
		private DiagnosticsLogger oauthHelper;
		private bool omitAuthorization;
		private bool omitContentType;
		private bool useRawUrl;
		/// <summary>
		/// Set to -1 by ResetState so that the first listing never matches the previous operation
		/// and always clears entries.
		/// </summary>
		private int lastListOperation;
		private AccountInfoCache accountInfo = new AccountInfoCache();
		private ObjectList extraParams = new ObjectList();
		/// <summary>
		/// Holds parsed ChildList metadata from the last listing or search; FindCachedMetadata also
		/// reads it as a lookup cache.
		/// </summary>
		private ObjectList entries = new ObjectList();
		private ObjectList extraItems = new ObjectList();
		private TextBuffer accessToken = new TextBuffer();
		private TextBuffer listCursor = new TextBuffer();
		private TextBuffer createLinkExpiration = new TextBuffer();
		private TextBuffer createLinkPassword = new TextBuffer();
		private TextBuffer dateFormat = new TextBuffer();
		private TextBuffer revision = new TextBuffer();
		private TextBuffer changesCursor = new TextBuffer();
		private UploadStream uploadStream = new UploadStream();
		private TextBuffer folderCursor = new TextBuffer();
		private TextBuffer fileCategories = new TextBuffer();
		private TextBuffer fileExtensions = new TextBuffer();
		private TextBuffer searchCursor = new TextBuffer();
		private TextBuffer extraText = new TextBuffer();
		private TextBuffer clientModifiedTime = new TextBuffer();
		private TextBuffer uploadSessionId = new TextBuffer();
		/// <summary>
		/// Stays null unless the owner passed to the constructor implements IChannelSink, so every
		/// Notify method then does nothing.
		/// </summary>
		private IChannelSink sink = null;

		public DropboxFileClient( object owner, object settings ) : base( owner, settings ){
			if ( owner is IChannelSink ){
				sink = (IChannelSink) owner;
			}
			// oauthHelper receives this instance and is given the authorization and token
			// endpoints here; ResetState gives it the same endpoints again after a reset.
			oauthHelper = new DiagnosticsLogger( null, settings, this );
			
			oauthHelper.D( "https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "" );
			
			ResetState();
		}

		/// <summary>
		/// Restores every option, cursor and buffer to its default. Note thumbnailSize starts at 1,
		/// which GetThumbnailSizeName maps through its default branch to w64h64, and includeMounted
		/// starts true.
		/// </summary>
		private void ResetState(){
			allowCopySharedFolders = false;
			allowFolderDownloads = false;
			allowOwnershipTransfers = false;
			createLinkVisibility = 0;
			downloadMode = 0;
			omitAuthorization = false;
			omitContentType = false;
			useRawUrl = false;
			includeDeleted = false;
			includeMounted = true;
			lastListOperation = -1;
			listRevisionsMode = 0;
			maxResults = -1;
			maxRevisionResults = -1;
			maxSearchResults = -1;
			muteFileUploads = false;
			permanentlyDelete = false;
			recurseSubfolders = false;
			renameIfExists = false;
			searchFileStatus = 0;
			filenameOnly = false;
			thumbnailFormat = 0;
			thumbnailMode = 0;
			thumbnailSize = 1;
			HV( "application/json" );

			accountInfo.b();
			listCursor.i();
			createLinkExpiration.i();
			createLinkPassword.i();
			dateFormat.i();
			revision.i();
			changesCursor.i();
			extraParams.Clear();
			entries.Clear();
			uploadStream.v();
			folderCursor.i();
			fileCategories.i();
			fileExtensions.i();
			searchCursor.i();
			extraItems.Clear();
			extraText.i();
			clientModifiedTime.i();
			uploadSessionId.i();
			accessToken.i();
			
			oauthHelper.D( "https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "" );
		}

		/// <summary>
		/// The value is kept in the local buffer as well as passed to the base class; SendRequest
		/// checks the local copy to decide whether oauthHelper should supply a token.
		/// </summary>
		public override void SetAccessToken( string value ){
			accessToken.U( value );
			base.SetAccessToken( value );
		}

		public override string GetAccessToken(){
			string _s;
			_s = accessToken.L();
			return _s;
		}

		public string GetListCursor(){
			string _s;
			_s = listCursor.L();
			return _s;
		}

		/// <summary>
		/// The list cursor and the search path exclude each other: a non-empty value here clears
		/// the search path, and SetSearchPath does the reverse. ListEntries depends on this to know
		/// which of the two cursors to resume from.
		/// </summary>
		public void SetListCursor( string value ){
			if ( T( value ) > 0 && T( GetSearchPath() ) > 0 ) {
				SetSearchPath( "" );
			}

			listCursor.U( value );
		}

		public int GetCreateLinkVisibility(){
			int _s;
			_s = createLinkVisibility;
			return _s;
		}

		public void SetCreateLinkVisibility( int value ){
			// Values outside 0 to 2 fail with code 202, and the field keeps its previous value.
			if ( value < 0 || value > 2 ) {
				throw new InteropException( 202, "CreateLinkVisibility must be set to 0, 1, or 2." );
			}


			createLinkVisibility = value;
		}

		public string GetRevision(){
			string _s;
			_s = revision.L();
			return _s;
		}

		public void SetRevision( string value ){
			// Empty clears the revision. Otherwise the value must start with "rev:" and have more
			// characters after it, so "rev:" alone is rejected.
			if ( T( value ) > 0 && !IsRevision( value ) ) {
				throw new InteropException( 202, "Invalid revision Id, must start with \"rev:\"." );
			}

			revision.U( value );
		}

		public int GetListRevisionsMode(){
			int _s;
			_s = listRevisionsMode;
			return _s;
		}

		public void SetListRevisionsMode( int value ){
			if ( value < 0 || value > 2 ) {
				throw new InteropException( 202, "ListRevisionsMode must be set to 0, 1, or 2." );
			}


			listRevisionsMode = value;
		}

		public int GetMaxResults(){
			int _s;
			_s = maxResults;
			return _s;
		}

		public void SetMaxResults( int value ){
			// For example 0 and 2001 both throw, while -1, 1 and 2000 are accepted.
			if ( value != -1 && ( value < 1 ||value > 2000 ) ) {
				throw new InteropException( 202, "Valid values for MaxResults are -1 or 1-2000 (inclusive)." );
			}


			maxResults = value;
		}

		public int GetMaxRevisionResults(){
			int _s;
			_s = maxRevisionResults;
			return _s;
		}

		public void SetMaxRevisionResults( int value ){
			if ( value != -1 && ( value < 1 ||value > 100 ) ) {
				throw new InteropException( 202, "Valid values for MaxRevisionResults are -1 or 1-100 (inclusive)." );
			}


			maxRevisionResults = value;
		}

		public int GetMaxSearchResults(){
			int _s;
			_s = maxSearchResults;
			return _s;
		}

		public void SetMaxSearchResults( int value ){
			if ( value != -1 && ( value < 1 ||value > 1000 ) ) {
				throw new InteropException( 202, "Valid values for MaxSearchResults are -1 or 1-1000 (inclusive)." );
			}


			maxSearchResults = value;
		}

		public string GetSearchPath(){
			// The search path is stored in changesCursor; ListEntries reads that buffer as the
			// cursor to resume from once a listing is complete.
			string _s;
			_s = changesCursor.L();
			return _s;
		}

		public void SetSearchPath( string value ){
			if ( T( value ) > 0 && T( GetListCursor() ) > 0 ) {
				SetListCursor( "" );
			}

			changesCursor.U( value );
		}

		public bool GetRenameIfExists(){
			bool _s;
			_s = renameIfExists;
			return _s;
		}

		public void SetRenameIfExists( bool value ){
			renameIfExists = value;
		}

		public string GetContinueCursor(){
			string _s;
			_s = folderCursor.L();
			return _s;
		}

		public void SetContinueCursor( string value ){
			folderCursor.U( value );
		}

		public ObjectList GetSearchResults(){
			ObjectList _s;
			_s = entries;
			return _s;
		}

		public void SetSearchContinueCursor( string value ){
			searchCursor.U( value );
		}

		public int GetThumbnailFormat(){
			int _s;
			_s = thumbnailFormat;
			return _s;
		}

		public void SetThumbnailFormat( int value ){
			if ( value < 0 || value > 1 ) {
				throw new InteropException( 202, "ThumbnailFormat must be set to 0 or 1" );
			}

			thumbnailFormat = value;
		}

		public int GetThumbnailMode(){
			int _s;
			_s = thumbnailMode;
			return _s;
		}

		public void SetThumbnailMode( int value ){
			if ( value < 0 || value > 2 ) {
				throw new InteropException( 202, "ThumbnailMode must be set to 0, 1, or 2." );
			}


			thumbnailMode = value;
		}

		public int GetThumbnailSize(){
			int _s;
			_s = thumbnailSize;
			return _s;
		}

		public void SetThumbnailSize( int value ){
			// 0 to 8 index the size names in GetThumbnailSizeName.
			if ( value < 0 || value > 8 ) {
				throw new InteropException( 202, "ThumbnailSize must be set to a value in the range 0-8 (inclusive)." );
			}


			thumbnailSize = value;
		}

		public override void ResetAll(){
			base.ResetAll();
			ResetState();
		}

		/// <summary>
		/// For each known setting name, the T() branch returns the current value as text and the
		/// other branch stores the incoming value. Numeric settings go through their setters, so
		/// the same range checks and 202 errors apply. The Account entries return a value only when
		/// option.T() is true. Names not matched here go to oauthHelper when it claims them, and
		/// otherwise to the base class.
		/// </summary>
		protected internal override string ResolveSetting( OptionReader option ){
			string _s = "";

			if ( option.D( "AccountHomeNamespace" ) && option.T() ){
				_s = accountInfo.e();
			} else if ( option.D( "AccountHomePath" ) && option.T() ){
				_s = accountInfo.w();
			} else if ( option.D( "AccountRootNamespace" ) && option.T() ){
				_s = accountInfo.g();
			} else if ( option.D( "AllowCopySharedFolders" ) ){
				if ( option.T() )
				{
					_s = allowCopySharedFolders ? "True" : "False";
				}
				else
				{
					allowCopySharedFolders = option.L();
				}
			} else if ( option.D( "AllowFolderDownloads" ) ){
				if ( option.T() )
				{
					_s = allowFolderDownloads ? "True" : "False";
				}
				else
				{
					allowFolderDownloads = option.L();
				}
			} else if ( option.D( "AllowOwnershipTransfers" ) ){
				if ( option.T() )
				{
					_s = allowOwnershipTransfers ? "True" : "False";
				}
				else
				{
					allowOwnershipTransfers = option.L();
				}
			} else if ( option.D( "ClientModifiedTime" ) ){
				if ( option.T() )
				{
					_s = clientModifiedTime.L();
				}
				else
				{
					clientModifiedTime.U( option.h() );
				}
			} else if ( option.D( "CreateLinkExpiration" ) ){
				if ( option.T() )
				{
					_s = createLinkExpiration.L();
				}
				else
				{
					createLinkExpiration.U( option.h() );
				}
			} else if ( option.D( "CreateLinkPassword" ) ){
				if ( option.T() )
				{
					_s = createLinkPassword.L();
				}
				else
				{
					createLinkPassword.U( option.h() );
				}
			} else if ( option.D( "CreateLinkVisibility" ) ){
				if ( option.T() )
				{
					_s = "" + GetCreateLinkVisibility();
				}
				else
				{
					SetCreateLinkVisibility( option.S() );
				}
			} else if ( option.D( "DateFormat" ) ){
				if ( option.T() )
				{
					_s = dateFormat.L();
				}
				else
				{
					dateFormat.U( option.h() );
				}
			} else if ( option.D( "IfRevision" ) ){
				if ( option.T() )
				{
					_s = GetRevision();
				}
				else
				{
					SetRevision( option.h() );
				}
			} else if ( option.D( "IncludeDeleted" ) ){
				if ( option.T() )
				{
					_s = includeDeleted ? "True" : "False";
				}
				else
				{
					includeDeleted = option.L();
				}
			} else if ( option.D( "IncludeMounted" ) ){
				if ( option.T() )
				{
					_s = includeMounted ? "True" : "False";
				}
				else
				{
					includeMounted = option.L();
				}
			} else if ( option.D( "ListRevisionsMode" ) ){
				if ( option.T() )
				{
					_s = "" + GetListRevisionsMode();
				}
				else
				{
					SetListRevisionsMode( option.S() );
				}
			} else if ( option.D( "MaxResults" ) ){
				if ( option.T() )
				{
					_s = "" + GetMaxResults();
				}
				else
				{
					SetMaxResults( option.S() );
				}
			} else if ( option.D( "MaxRevisionResults" ) ){
				if ( option.T() )
				{
					_s = "" + GetMaxRevisionResults();
				}
				else
				{
					SetMaxRevisionResults( option.S() );
				}
			} else if ( option.D( "MaxSearchResults" ) ){
				if ( option.T() )
				{
					_s = "" + GetMaxSearchResults();
				}
				else
				{
					SetMaxSearchResults( option.S() );
				}
			} else if ( option.D( "MuteFileUploads" ) ){
				if ( option.T() )
				{
					_s = muteFileUploads ? "True" : "False";
				}
				else
				{
					muteFileUploads = option.L();
				}
			} else if ( option.D( "PermanentlyDelete" ) ){
				if ( option.T() )
				{
					_s = permanentlyDelete ? "True" : "False";
				}
				else
				{
					permanentlyDelete = option.L();
				}
			} else if ( option.D( "RecurseSubfolders" ) ){
				if ( option.T() )
				{
					_s = recurseSubfolders ? "True" : "False";
				}
				else
				{
					recurseSubfolders = option.L();
				}
			} else if ( option.D( "RenameIfExists" ) ){
				if ( option.T() )
				{
					_s = GetRenameIfExists() ? "True" : "False";
				}
				else
				{
					SetRenameIfExists( option.L() );
				}
			} else if ( option.D( "ThumbnailFormat" ) ){
				if ( option.T() )
				{
					_s = "" + GetThumbnailFormat();
				}
				else
				{
					SetThumbnailFormat( option.S() );
				}
			} else if ( option.D( "ThumbnailMode" ) ){
				if ( option.T() )
				{
					_s = "" + GetThumbnailMode();
				}
				else
				{
					SetThumbnailMode( option.S() );
				}
			} else if ( option.D( "ThumbnailSize" ) ){
				if ( option.T() )
				{
					_s = "" + GetThumbnailSize();
				}
				else
				{
					SetThumbnailSize( option.S() );
				}
			} else if ( oauthHelper != null && oauthHelper.j( option ) ){
				_s = oauthHelper.i( option );
			} else if ( option.D( "LogLevel" ) ){
				if ( !option.T() )
				{
					oauthHelper.i( option );
				}
				_s = base.ResolveSetting( option );
			} else {
				_s = base.ResolveSetting( option );
			}
			return _s;
		}

		/// <summary>
		/// Returns the new item's id from /json/metadata/id. An id with a trailing path is allowed
		/// only for the target, and a bare id is allowed there only when renameIfExists is set.
		/// </summary>
		public string CopyFile( string fromResource, string toResourcePath ){
			TextBuffer fromPath = new TextBuffer();
			TextBuffer toPath = new TextBuffer();
			
			NormalizeResourcePath( "FromResource", fromResource, true, false, true, false, false, fromPath );
			NormalizeResourcePath( "ToResourcePath", toResourcePath, true, true, renameIfExists, false, false, toPath );
			
			CopyOrMove( fromPath.L(), toPath.L(), true);
			O( "/json/metadata/id" );
			string _s = O();
			return _s;
		}

		public string CreateFolder( string newFolderPath ){
			TextBuffer path = new TextBuffer();
			
			NormalizeResourcePath( "NewFolderPath", newFolderPath, true, true, false, false, false, path );
			// A value of the form id:xxx/sub is rewritten before the request; see ResolveIdPath.
			ResolveIdPath( path );
			
			K();
			
			E.HT();
			
			m( "path", path.L() );
			j( "autorename", renameIfExists );
			
			E.HR();
			
			X( "https://api.dropboxapi.com/2/files/create_folder_v2", 2, E.S() );
			O( "/json/metadata/id" );
			string _s = O();
			return _s;
		}

		public void DeleteResource( string resource ){
			TextBuffer path = new TextBuffer();
			
			NormalizeResourcePath( "Resource", resource, true, true, true, false, false, path );
			
			K();
			
			E.HT();
			
			m( "path", path.L() );
			// The stored revision is sent without its "rev:" prefix, for example "rev:015a"
			// becomes "015a". With no revision an empty string is passed with the extra argument
			// 2.
			i( "parent_rev", revision.K() > 4 ? revision.L().Substring( 4 ) : "", 2 );
			
			E.HR();
			
			// permanentlyDelete decides which endpoint receives the same body.
			X( permanentlyDelete ? "https://api.dropboxapi.com/2/files/permanently_delete" : "https://api.dropboxapi.com/2/files/delete_v2", 2, E.S() );
		}

		/// <summary>
		/// Loads metadata first, from the cache or by request, to choose between a folder zip, an
		/// export and a plain download. Folders need allowFolderDownloads or fail with 607.
		/// </summary>
		public void DownloadResource( string resource ){
			TextBuffer path = new TextBuffer();
			
			NormalizeResourcePath( "Resource", resource, true, true, true, true, false, path );
			
			ChildList metadata = new ChildList();
			LoadMetadata( path.L(), metadata );
			bool isDir = metadata.ri() == 1;
			if ( isDir && !allowFolderDownloads ){
				throw new InteropException( 607, "The AllowDownloadFolders configuration setting must be enabled before attempting to download a folder resource." );
			}
			// An export is used for files whose metadata carries a non-empty value from e();
			// ParseMetadata fills export info from export_info/export_as.
			bool useExport = !isDir && T( metadata.e() ) > 0;
			
			K();
			
			E.HT();
			
			m( "path", path.L() );
			if ( !isDir && downloadMode == 1 ){
				// path is reused as scratch space here, so after this block it holds the size name
				// and no longer the resource path; the path argument was already written above.
				GetThumbnailFormatName( thumbnailFormat, path );
				m( "format", path.L() );
				
				GetThumbnailModeName( thumbnailMode, path );
				m( "mode", path.L() );
				
				GetThumbnailSizeName( thumbnailSize, path );
				m( "size", path.L() );
			}
			
			E.HR();
			
			ri( "arg", E.S() );
			
			if ( isDir ){
				DownloadContent( "https://content.dropboxapi.com/2/files/download_zip", false );
			} else {
				// When a target is named by V and erg is null, "." plus the export value is
				// appended to that name unless it already ends with it. For example, with export
				// value "docx", a target of "report" becomes "report.docx".
				if (useExport && V.b() > 0 && erg==null) {
					TextBuffer extension = new TextBuffer();
					TextBuffer localFile = new TextBuffer();
					
					extension.U( "." );
					extension.L( metadata.e() );
					extension.O();
					
					localFile.U( V.e() );
					localFile.O();
					
					if ( !localFile.rK( extension.L() ) ){
						V.P( "." );
						V.P( metadata.e() );
						Hp( V );
					}
				}
				
				switch ( downloadMode ){
					case 0:
						// Only a plain download in mode 0 is passed as resumable; exports,
						// thumbnails, previews and folder zips never are.
						DownloadContent( useExport ? "https://content.dropboxapi.com/2/files/export" : "https://content.dropboxapi.com/2/files/download", !useExport );
						break;
					case 1:
						DownloadContent( "https://content.dropboxapi.com/2/files/get_thumbnail", false );
						break;
					case 2:
						DownloadContent( "https://content.dropboxapi.com/2/files/get_preview", false );
						break;
					default: break;
				}
			}
		}

		/// <summary>
		/// Uses operation 1, which resumes from the continue cursor when one is set. An empty
		/// folder value is accepted here.
		/// </summary>
		public void ListFolder( string folderResource ){
			TextBuffer path = new TextBuffer();
			
			NormalizeResourcePath( "FolderResource", folderResource, true, true, true, false, true, path );
			ListEntries( 1, path.L(), "" );
		}

		public void MoveFile( string fromResource, string toResourcePath ){
			TextBuffer fromPath = new TextBuffer();
			TextBuffer toPath = new TextBuffer();
			
			NormalizeResourcePath( "FromResource", fromResource, true, false, true, false, false, fromPath );
			NormalizeResourcePath( "ToResourcePath", toResourcePath, true, true, renameIfExists, false, false, toPath );
			
			CopyOrMove( fromPath.L(), toPath.L(), false);
		}

		/// <summary>
		/// Picks the write mode in this order: a set revision gives "update"; otherwise, when
		/// renameIfExists is off and eqz is set, "overwrite"; otherwise "add". A bare id is
		/// accepted as the target only when the mode is not "add". Returns the id from /json/id.
		/// </summary>
		public string UploadFile( string newFileResource ){
			TextBuffer mode = new TextBuffer();
			
			if ( revision.K() > 0 ){
				mode.U( "update" );
			} else if ( !renameIfExists && eqz ){
				mode.U( "overwrite" );
			} else {
				mode.U( "add" );
			}
			
			TextBuffer path = new TextBuffer();
			NormalizeResourcePath( "NewFileResource", newFileResource, true, true, !mode.rm( "add" ), false, false, path );
			UploadContent( path.L(), mode.L() );
			
			O( "/json/id" );
			string _s = O();
			
			return _s;
		}

		/// <summary>
		/// With a positive offset and ere set, the commit fields are nested inside a "commit"
		/// object next to a "cursor" object that holds the session id and offset. That case needs a
		/// session id (error 508) and an extra closing call at the end.
		/// </summary>
		private void BuildCommitArgs( string path, string mode, long offset, TextBuffer args ){
			K();
			
			E.HT();
			
			if ( offset > 0 && ere ){
				if ( uploadSessionId.K() == 0 ) {
					throw new InteropException( 508, "UploadSessionId must be set before attempting to commit a resumable upload." );
				}
				
				E.CP( "cursor" );
				E.HT();
				m( "session_id", uploadSessionId.L() );
				P( "offset", offset );
				E.HR();
				E.CP( "commit" );
				E.HT();
			}
			
			m( "path", path );
			// Update mode needs a revision of at least four characters, because the "rev:" prefix
			// is cut off with Substring(4).
			if ( b( mode, "update" ) == 0 ) {
				E.CP( "mode" );
				E.HT();
				m( ".tag", mode );
				m( "update", revision.L().Substring( 4 ) );
				E.HR();
			} else {
				m( "mode", mode );
			}
			
			j( "autorename", renameIfExists );
			// client_modified is converted from dateFormat to the ISO form; if either text is
			// empty, ConvertDate returns it unchanged.
			i( "client_modified", ConvertDate( clientModifiedTime.L(), dateFormat.L(), "yyyy-MM-ddTHH:mm:ssZ" ), 2 );
			j( "mute", muteFileUploads );
				
			E.HR();
				
			if ( offset > 0 && ere ){
				E.HR();
			}
				
			args.U( E.S() );
		}

		/// <summary>
		/// Accepts a value as-is when it is empty and allowEmpty is set, or when it matches one of
		/// the allowed id, id-with-path or revision forms. Otherwise it is treated as a path. For
		/// example "docs/" loses its trailing slash, gains a leading one and becomes "/docs".
		/// Anything else fails with 604 and names paramName.
		/// </summary>
		private void NormalizeResourcePath( string paramName, string value, bool allowPath, bool allowIdWithPath, bool allowId, bool allowRevision, bool allowEmpty, TextBuffer result ){
			TextBuffer input = new TextBuffer();
			input.U( value );
			
			if ( input.K() > 0 && input.fU( input.K() - 1 ) == '/' ){
				input.m( 0, input.K()-1 );
			}
			if ( ( allowEmpty && input.K() == 0 ) || ( allowIdWithPath && IsIdWithPath( input.L() ) ) || ( allowId && IsId( input.L() ) ) || ( allowRevision && IsRevision( input.L() ) ) ) {
				result.U( input.L() );
				return;
			} else if ( allowPath && input.K() > 0 ) {
				if ( input.fU( 0 ) != '/' ){
					result.U( "/" );
				}
				result.L( input.L() );
				        
				if ( IsValidPath( result.L() ) ) {
					return;
				}
				// A path that fails IsValidPath is cleared before the exception so result does not
				// keep a partial value.
				result.i();
			}
		
			throw new InteropException( 604, "Invalid value \"" + value + "\" provided for the '" + paramName + "' parameter." );
		}

		private void CopyOrMove( string fromPath, string toPath, bool isCopy ){
			K();
			
			E.HT();
			
			m( "from_path", fromPath );
			m( "to_path", toPath );
			
			j( "autorename", renameIfExists );
			
			// Copy sends allow_shared_folder and move sends allow_ownership_transfer, each taken
			// from its own option.
			j( isCopy ? "allow_shared_folder" : "allow_ownership_transfer", isCopy ? allowCopySharedFolders : allowOwnershipTransfers );
			
			E.HR();
			
			X( isCopy ?
				"https://api.dropboxapi.com/2/files/copy_v2" :
				"https://api.dropboxapi.com/2/files/move_v2", 2, E.S() );
		}

		/// <summary>
		/// The headers are saved before any change and restored in the finally block, so a Range
		/// header added for one download does not carry over to later requests.
		/// </summary>
		private void DownloadContent( string url, bool resumable ){
			TextBuffer headers = new TextBuffer();
			TextBuffer originalHeaders=new TextBuffer();
			try{
				 Kf(resumable);
				

				originalHeaders.U( Jd() );
				// When B is positive an open-ended range starting at B is requested, for example
				// B=1024 gives "Range: bytes=1024-". A line break is added first if the existing
				// headers do not end with one.
				if ( B > 0 ){
					headers.U( Jd() );
					if ( headers.K() > 0 && !headers.rK( "\r\n" ) ) {
						headers.L( "\r\n" );
					}
					headers.L( "Range: bytes=" );
					headers.O( B );
					headers.L( "-\r\n" );
					Hk( headers.L() );
				}
				// omitContentType makes SendRequest send this request with an empty content type
				// and put the old one back afterwards.
				omitContentType = true;
				

				KX( resumable );
				m( url, 2, "", false );
			}
			finally{Hk (originalHeaders.L());ii();}	
			
			
			w( uploadStream, resumable );
		}

		/// <summary>
		/// Returns the first cached entry where any of three fields matches path, or null for an
		/// empty path or no match.
		/// </summary>
		private ChildList FindCachedMetadata( string path ){
			if ( T( path ) == 0 ){
				return null;
			}
			
			for ( int i = 0; i < entries.Count; i++ ) {
				ChildList curMd = (ChildList) entries[i];
				if ( b( path, curMd.O() ) != 0 && e( path, curMd.S() ) != 0 && b( path, curMd.D() ) != 0 ) {
					continue;
				}

				return curMd;
			}
			return null;
		}

		/// <summary>
		/// Lets DownloadResource skip a metadata request when the item appeared in the last listing
		/// or search.
		/// </summary>
		private void LoadMetadata( string path, ChildList metadata ){
			ChildList md = FindCachedMetadata( path );	
			if ( md != null ){
				metadata.re( md );
			} else {
				GetMetadata( path, metadata );
			}
		}

		private string ConvertDate( string value, string fromFormat, string toFormat ){

			if ( T( value ) == 0 || T( fromFormat ) == 0 || T( toFormat ) == 0 ){
				return value;
			}
		
			DateFormatter formatter = new DateFormatter( value, fromFormat );
		
			return formatter.L( toFormat );
		}

		/// <summary>
		/// Mode 0 is never passed here because ListEntries first replaces it with 1 or 2; any other
		/// value fails with 508.
		/// </summary>
		private void GetRevisionsModeName( int mode, TextBuffer result ){
			if ( mode == 1) {
				result.U( "path" );
			} else if ( mode == 2 ) {
				result.U( "id" );
			} else {
				throw new InteropException( 508, "Invalid list revisions mode." );
			}
		}

		private void GetFileStatusName( int status, TextBuffer result ){
			if ( status == 1 ) {
				result.U( "deleted" );
			} else {
				result.U( "active" );
			}
		}

		/// <summary>
		/// The reply root "/json" is parsed as one entry; whether deleted items are found depends
		/// on includeDeleted.
		/// </summary>
		protected internal void GetMetadata( string path, ChildList metadata ){
			K();
			
			E.HT();
			
			m( "path", path );
			j( "include_deleted", includeDeleted );
			
			E.HR();
			
			X( "https://api.dropboxapi.com/2/files/get_metadata", 2, E.S() );
			ParseMetadata( "/json", metadata );
		}

		private void GetThumbnailFormatName( int format, TextBuffer result ){
			if ( format == 1 ) {
				result.U( "png" );
			} else {
				result.U( "jpeg" );
			}
		}

		private void GetThumbnailModeName( int mode, TextBuffer result ){
			switch ( mode ) {
			case 1:
				result.U( "bestfit" );
				break;
			case 2:
				result.U( "fitone_bestfit" );
				break;
			default:
				result.U( "strict" );
				break;
			}
		}

		private void GetThumbnailSizeName( int size, TextBuffer result ){
			switch ( size ) {
			case 0:
				result.U( "w32h32" );
				break;
			case 2:
				result.U( "w128h128" );
				break;
			case 3:
				result.U( "w256h256" );
				break;
			case 4:
				result.U( "w480h320" );
				break;
			case 5:
				result.U( "w640h480" );
				break;
			case 6:
				result.U( "w960h640" );
				break;
			case 7:
				result.U( "w1024h768" );
				break;
			case 8:
				result.U( "w2048h1536" );
				break;
			default:
				result.U( "w64h64" );
				break;
			}
		}

		/// <summary>
		/// Accepts an empty string or a path longer than one character that starts with "/" and
		/// contains no "id:". For example "/" alone fails, while "/a" passes.
		/// </summary>
		private bool IsValidPath( string path ){
		
			int size = T( path );
			return size == 0 || ( size > 1 && b( "/", path, 1 ) == 0 && !path.Contains( "id:" ) );
		}

		private bool IsIdWithPath( string path ){
			// For example "id:abc/doc.txt" matches, since it has more than six characters, starts
			// with "id:" and has a '/' at index 6.
			return T( path ) > 6 && b( "id:", path, 3 ) == 0 && path.IndexOf( '/', 4 ) >= 4;
		}

		private bool IsId( string path ){
			// A bare id such as "id:abc" must have more than three characters and no '/' anywhere.
			return T( path ) > 3 && b( "id:", path, 3 ) == 0 && path.IndexOf( '/' ) == -1;
		}

		private bool IsRevision( string value )
		{
			return T( value ) > 4 && b( "rev:", value, 4 ) == 0;
		}

		/// <summary>
		/// Operation 0 is the generic listing, 1 the folder listing, 2 revisions and 3 search. Each
		/// builds its own body, and all of them send it to the chosen URL and then read the reply
		/// through ReadEntries.
		/// </summary>
		private void ListEntries( int operation, string path, string query ){
			TextBuffer url = new TextBuffer();
			TextBuffer modeName = new TextBuffer();
			
			bool isContinuation = false;
			K();
			
			E.HT();
			
			switch ( operation ) {
			case 0:
			case 1: {
				TextBuffer cur = new TextBuffer();
				if ( operation == 1 ){
					isContinuation = folderCursor.K() > 0;
					cur.rD( folderCursor );
				} else {
					isContinuation = listCursor.K() > 0;
					// For operation 0, a pending list cursor wins; otherwise the search-path
					// buffer is used. If that buffer holds a cursor from an earlier completed
					// listing, the call goes to the continue endpoint.
					cur.rD( isContinuation ? listCursor : changesCursor );
				}
				
				url.U( "https://api.dropboxapi.com/2/files/list_folder" );
				
				if ( cur.K() > 0 ) {
					url.L( "/continue" );
					m( "cursor", cur.L() );
				}
				else {
					m( "path", path );
					j( "recursive", recurseSubfolders );
					j( "include_deleted", includeDeleted );
					j( "include_mounted_folders", includeMounted );
					if (maxResults > 0){
						i( "limit", maxResults );
					}
				}
				break;
			}
			case 2: {
				// With mode 0, the path form decides: "id:abc" lists by "id" and "/a.txt" by
				// "path".
				int mode = listRevisionsMode != 0 ? listRevisionsMode : ( IsId( path ) ? 2 : 1 );
				url.U( "https://api.dropboxapi.com/2/files/list_revisions" );
				GetRevisionsModeName( mode, modeName );
				m( "path", path );
				m( "mode", modeName.L() );
				if (maxRevisionResults > 0) {
					i( "limit", maxRevisionResults );
				}
				break;
			}
			case 3: {
				if ( searchCursor.K() > 0 ) {
					isContinuation = true;
					url.U( "https://api.dropboxapi.com/2/files/search/continue_v2" );
					m( "cursor", searchCursor.L() );
				}
				else {
					StringList options = new StringList();
					
					url.U( "https://api.dropboxapi.com/2/files/search_v2" );
					m( "query", query);
				
					E.CP( "options" );
					E.HT();
					i( "path", path, 2 );
					GetFileStatusName( searchFileStatus, modeName );
					m( "file_status", modeName.L() );
					
					j( "filename_only", filenameOnly );
					// The options list is refilled from the comma-separated extensions text before
					// it is sent under file_extensions.
					Yw( fileCategories.L(), ",", options );
					m( "file_categories", options, 2 );
					Yw( fileExtensions.L(), ",", options );
					m( "file_extensions", options, 2 );
					if ( maxSearchResults > 0 ){
						i( "max_results", maxSearchResults );
					}
					
					E.HR();
				}
				break;
			}
			default: break;
			}
			
			E.HR();
			X( url.L(), 2, E.S() );
			// Earlier entries are kept only when eqs is set and this is a continuation page of the
			// same operation as the last call. Every other case starts from an empty list.
			if ( !( eqs && lastListOperation == operation && isContinuation ) ){
				entries.Clear();
			}
		
			ReadEntries();
			if ( operation != 2 ) {
				// Operation 0 keeps the cursor in the list cursor while has_more is true, and in
				// the search-path buffer once it is false. Because of the mutual clearing in the
				// two setters, only one of them holds a value afterwards.
				bool has_more = b( "/json/has_more" ) && T();
				switch ( operation ){
					case 0: {
						SetListCursor(has_more && b("/json/cursor") ? O() : "");
						SetSearchPath(!has_more && b("/json/cursor") ? O() : "");
						break;
					}
					case 1: {
						SetContinueCursor(has_more && b("/json/cursor")? O() : "");
						break;
					}
					case 3: {
						SetSearchContinueCursor((has_more && b("/json/cursor") ? O() : ""));
						break;
					}
				}
			}
			lastListOperation = operation;
		}

		/// <summary>
		/// Search replies are indexed under matches/[i]/metadata/metadata and other replies under
		/// entries/[i], with i counting from 1. A top-level is_deleted flag marks every entry in
		/// the reply as deleted.
		/// </summary>
		private void ReadEntries(){
			TextBuffer entryPath = new TextBuffer();
			bool isDeleted = b( "/json/is_deleted" ) && T();
			bool isSearch = b( "/json/matches" ) ;
			if ( !isSearch ){
				O( "/json/entries" );
			}
			int count = n();
			for ( int i = 1; i <= count; i++ ){
				ChildList metadata = new ChildList();
				entryPath.S( isSearch ? "/json/matches/[%d]/metadata/metadata" : "/json/entries/[%d]", new object[] { i } );
				ParseMetadata( entryPath.L(), metadata );
				if ( isDeleted ) {
					metadata.e( true );
				}
				entries.Add( metadata );
				// Each entry is reported to the sink as soon as it has been parsed and added to
				// the list.
				NotifyRequestSent( metadata.O(), metadata.A(), metadata.S(), metadata.ri(), metadata.U(), metadata.rm(), metadata.m(), metadata.D(), metadata.w(), metadata.K() );
			}
		}

		private void ParseMetadata( string path, ChildList metadata ){
			TextBuffer text = new TextBuffer();
			bool isFile = true;
			// A missing .tag is treated as a file. "deleted" sets the deleted flag and "folder"
			// sets the type to 1.
			if ( X( path, "/.tag" ) ) {
				text.U( O() );
				metadata.e( text.rm( "deleted" ) );
				isFile = !text.rm( "folder" );
			} 
			metadata.rQ( isFile ? 0 : 1 );
			
			if ( X( path, "/name" ) ) {
				metadata.O( O() );
			}
			if ( X( path, "/path_lower" ) ) {
				metadata.A( O() );
			}
			// Entries flagged as deleted keep only their name and lower-case path.
			if ( metadata.K() ) {
				return;
			}
			if ( X( path, "/id" ) ) {
				metadata.S( O() );
			}
			metadata.D( 0 );
			if ( X( path, "/sharing_info" ) ) {
				// traverse_only (2) and no_access (3) are checked only for folders and win over
				// read_only (1), which applies to both files and folders. The default is 0.
				if ( !isFile &&X(path, "/sharing_info/traverse_only" )&& T()){
					metadata.D(2);
				} else if (!isFile && X(path, "/sharing_info/no_access") && T()){
					metadata.D(3);
				} else if ( X(path, "/sharing_info/read_only") && T()){
					metadata.D(1);
				}
				if ( !isFile &&X(path, "/sharing_info/shared_folder_id") ){
					metadata.h(O());
				}
				if ( X(path, "/sharing_info/parent_shared_folder_id")){
					metadata.m(O());
				}
			}
			if ( isFile ){
				if (X(path, "/client_modified") ){
					metadata.Q(ConvertDate(O(),"yyyy-MM-ddTHH:mm:ssZ",dateFormat.L()));
				}
				if (X(path, "/export_info/export_as") ){
					metadata.y(O());
				}
				if (X(path, "/content_hash") ){
					metadata.v(O());
				}
				if (X(path, "/server_modified") ){
					metadata.P(ConvertDate(O(),"yyyy-MM-ddTHH:mm:ssZ",dateFormat.L()));
				}
				if (X(path, "/rev") ){
					// The "rev:" prefix is added so the stored value has the same form SetRevision
					// requires; it is stored only if something followed the prefix.
					text.U("rev:");
					text.L(O());
					if (text.K() > 4) {
						metadata.w(text.L());
					}
				}
				if (X(path, "/size") ) {
					metadata.rD(Z());
				}
			}
		}

		/// <summary>
		/// Only values of the id-with-path form are changed: the part before the slash is looked up
		/// with GetMetadata, and path is rewritten with the looked-up value.
		/// </summary>
		private void ResolveIdPath( TextBuffer path ){
			bool isIdPath = IsIdWithPath( path.L() );
			if ( !isIdPath ) {
				return;
			}
			TextBuffer resPath = new TextBuffer();
			ChildList md = new ChildList();
			resPath.U( path.L() );
			resPath.m( 0, resPath.rU( '/' ) );
			GetMetadata( resPath.L(), md );
			path.h( resPath.L(), md.S() );
		}

		private void UploadContent( string path, string mode )
		{
			// Resuming with a positive B and ere set needs an existing session id, otherwise it
			// fails with 609.
			if ( ere && B > 0 && uploadSessionId.K() == 0) {
				throw new InteropException( 609, "UploadSessionId must be set before attempting to resume an upload." );	
			}

			Z();
			TextBuffer tempFile = new TextBuffer();
			bool createdTempFile = false;
			long size = KM( uploadStream );
			
			// When there is content and D() is true, the data is first written to a temporary file
			// whose size replaces the measured one; the finally block deletes that file.
			if ( ( size > 0 || erh != null ) && D() ){
				KO( tempFile );
				L( tempFile.L(), true, uploadStream, erh );
				createdTempFile = true;
				size = Kv( tempFile.L() );
			}
			TextBuffer originalContentType = new TextBuffer();
			TextBuffer originalHeaders = new TextBuffer();
			int originalChunkSetting = SN();
			try {
				originalContentType.U( Ju() );
				originalHeaders.U( Jd() );
				
				iA();
				
				HV( "application/octet-stream" );
				                
				// base.l stays true for the whole upload so that SendRequest's finally block skips
				// iA() between the requests of one upload.
				base.l = true;
				
				TextBuffer args = new TextBuffer();
				if ( size > 0 && ere ){
					gt( 0 );
					R( size, uploadStream, tempFile.L() );
					BuildCommitArgs( path, mode, size, args );
					ri( "arg", args.L() );
					X( "https://content.dropboxapi.com/2/files/upload_session/finish", 2, "" );
					// The session id is cleared after finish, so the next chunked upload starts a
					// new session in AppendUploadChunk.
					uploadSessionId.i();
				}
				else {
					BuildCommitArgs( path, mode, size, args );
					ri( "arg", args.L() );
					UploadSingle( size, tempFile.L() );
				}
			}
			finally {
				// Content type, headers and the chunk setting are restored even when the upload
				// throws, and the one-shot request flags are cleared.
				if (createdTempFile) {
					KB ( tempFile.L() );
				}
				HV( originalContentType.L() );
				Hk( originalHeaders.L() );
				gt( originalChunkSetting );
				
				base.l = false;
				ResetRequestFlags();
				
			}
		}

		/// <summary>
		/// Ki(file) chooses between sending the bytes in uploadStream directly and a call with an
		/// empty body; ib() runs in either case.
		/// </summary>
		private void UploadSingle( long size, string file ){
			try {
				KE( size );
				
				bool suc = Ki( file );
				if ( suc ){
					SendRequest( "https://content.dropboxapi.com/2/files/upload", 2, uploadStream.U(), uploadStream.c(), true );
				
				} else {
					X( "https://content.dropboxapi.com/2/files/upload", 2, "" );
				}

			}
			finally {
				ib();
			}
		}

		/// <summary>
		/// The first chunk, with no session id yet, goes to the session start endpoint, and the
		/// session_id from its reply is stored, failing with 600 if it is missing. Later chunks
		/// send a cursor with that id and the current offset B. B grows by each chunk's c(), so two
		/// chunks of 100 leave B at 200.
		/// </summary>
		protected internal override void AppendUploadChunk( UploadStream chunk, long offset ){
			bool isStart = uploadSessionId.K() == 0;
			if ( !isStart ) {
				TextBuffer args = new TextBuffer();
				args.S( "{\"cursor\":{\"session_id\":\"%s\",\"offset\":%lld}}", new object[] { uploadSessionId.L(), B } );
				ri( "arg", args.L() );
			}
			
			SendRequest( isStart ?
				"https://content.dropboxapi.com/2/files/upload_session/start" :
				"https://content.dropboxapi.com/2/files/upload_session/append_v2", 2, chunk.U(), chunk.c(), isStart);
			
			if ( isStart ){
				if ( !b( "/json/session_id") ) {
					throw new InteropException( 600, "Failed to create upload session." );
				}
				
				uploadSessionId.U( O() );
			}
			
			B += chunk.c();
		}

		/// <summary>
		/// With useRawUrl the URL is left as given. Otherwise extraParams and the URL's own query
		/// pairs are handed to ri(), and the query string is rebuilt from G.
		/// </summary>
		private void BuildUrl( string url, TextBuffer result ){
			result.U( url );
			result.w();
			
			if ( useRawUrl ) {
				return;
			}

			for ( int i = 0; i < extraParams.Count; i++ ) {
				HttpHeader item = (HttpHeader) extraParams[i];
				ri( item.L(), item.m() );
			}

			//Add query params
			int indexOfQuestionMark = result.rU( '?' );
			if ( indexOfQuestionMark > -1 ) {				
				StringList queryParams = new StringList();
				Yw( result.fw( indexOfQuestionMark + 1 ), "&", queryParams );

		 		result.m( 0, indexOfQuestionMark );

				TextBuffer key = new TextBuffer();
				TextBuffer value = new TextBuffer();

				for ( int i = 0; i < queryParams.L(); i++ ) {
		 			key.U( queryParams.D( i ) );

					int index = key.rU( '=' );					
					// For "a=1&b=&c" this gives a="1", b="" and c=""; a pair such as "=x", with
					// its '=' at index 0, is skipped.
					if ( index < 0 || index >= key.K() - 1 ) {
						value.i();
						if ( index > 0 ) {
							key.m( 0, index );
						}
					} else if ( index > 0 ) {
						value.U( key.fw( index + 1 ) );
						key.m( 0, index );
					}
					else continue;
					
					ri( key.L(), value.L() );
				}
			}

			for ( int i = 0; i < G.Count; i++ ) {
					HttpHeader item = (HttpHeader) G[i];
					// The first item is joined with '?' and each later one with '&'.
					result.S( i > 0 ? '&' : '?' );
					result.fS( item.L() );
					result.S( '=' );
					result.fS( item.m() );
			}
		}

		protected internal override void SendRequest( string url, int method, byte[] data, int length, bool flag) {
			if ( length < 0 ) {
				length = data.Length;
			}

			// When oauthHelper.b() is true, authorization is not being omitted and no token was
			// stored through SetAccessToken, a token is taken from oauthHelper. It is passed only
			// to the base class, so the local buffer stays empty and this check runs again on the
			// next request.
			if ( oauthHelper.b() && !omitAuthorization && accessToken.K() == 0 ) {
				if ( oauthHelper.A() ) {
					oauthHelper.m( false );
				}
				base.SetAccessToken( oauthHelper.h() );
			}

			TextBuffer fullUrl = new TextBuffer();
			//! Store original value
			TextBuffer origAuth = new TextBuffer();
			TextBuffer origContentType = new TextBuffer();
			try{
				if ( omitAuthorization ){
					origAuth.U( base.GetAccessToken() );
					base.SetAccessToken( "" );
				}
				
				if ( omitContentType ){
					origContentType.U( Ju() );
					HV( "" );
				}
			
				BuildUrl( url, fullUrl );
				tK( fullUrl.L() );
				
				i( data, 0, length );

				U( method, flag );

			}
			finally {
				// Restore the auth & content-type values
				if ( origAuth.K() > 0 ){
					base.SetAccessToken( origAuth.L() );
				}
				if ( origContentType.K() > 0 ){
					HV( origContentType.L() );
				}
				if ( !base.l ){
					iA();
				}
				@if();
				ResetRequestFlags();
			}
		}

		protected internal override void ResetRequestFlags(){
			omitAuthorization=false;
			omitContentType=false;
			useRawUrl=false;

			base.ResetRequestFlags();
		}

		/// <summary>
		/// Builds "Server Error [tag]" from error/.tag and appends user_message, or else
		/// error_summary. An unparsable reply gives a fixed message instead. Token errors are
		/// reported with 603 and all others with 600.
		/// </summary>
		protected internal override void ThrowServerError( TextBuffer response )
		{
			TextBuffer message = new TextBuffer();
			y();
			try{
				JsonReader.P( response.L() );
				JsonReader.HA();
				JsonReader.D( "/json/error/.tag" );
				
				message.S( "Server Error [%s]", new object[] { O() } );
				
				if ( b( "/json/user_message" ) ) {
					message.e( ": %s", new object[] { O() } );
				}
				else if ( b( "/json/error_summary" ) ) {
					message.e( ": %s", new object[] { O() } );
					message.fm( '.' );
				}
			}
			catch (Exception ) {
				message.U( "Unable to parse the response error from the received data." );
			}
			if ( message.fL( "invalid_access_token" ) || message.fL( "expired_access_token" ) ) {
				throw new InteropException( 603, message.L() );
			}
			else {
				throw new InteropException( 600, message.L() );
			}
		}

		public override void NotifyProgress( int current, int total, bool[] cancel )
		{
			if ( sink != null ) {
				sink.NotifyProgress( current, total, cancel );
			}
		}	

		public void NotifyRequestSent(string name, string path, string id, int type, string modifiedTime, long size, int sharing, string sharedFolderId, string revisionId, bool deleted) {
			if ( sink != null ) {
				sink.NotifyRequestSent( name, path, id, type, modifiedTime, size, sharing, sharedFolderId, revisionId, deleted );
			}
		}

		public void NotifyResponseReceived( string par0, string par1, string par2, string par3, int par4, int par5, string par6 ) {
			if ( sink != null ) {
				sink.NotifyResponseReceived( par0, par1, par2, par3, par4, par5, par6 );
			}
		}
	}
}
