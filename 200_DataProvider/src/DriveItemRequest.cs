/*
 * Builds and sends Microsoft Graph drive-item requests. Option strings from ProcessOption fill
 * text fields. BuildDriveRoot and BuildUrl turn those fields into a request path, and request
 * bodies are written through ElementWriter before SendRequest. Listing, download, upload,
 * rename/move/copy, patch and folder creation select a resource by remote id or path, send one or
 * more requests, and read results from the /json tree through ReadItem into DriveItem records held
 * in resourceItems. SendRequestWithData, the override that carries request data, attaches the
 * token and builds the final URL; CleanupAfterTransfer then resets the per-request flags. Paged
 * listings keep continuation links so the next call resumes, and Restart returns every field to
 * its default through ResetState.
 */
using System;
namespace DataProvider {
/// <summary>
/// When the first constructor argument also implements IRecordLog, the request, progress and item
/// callbacks at the end of the class are forwarded to it; otherwise they are dropped.
/// </summary>
internal class DriveItemRequest : JsonElementWriter, IRecordLog, IBoxApiSession, IChunkSink {
    /// <summary>
    /// listDrivesScope is kept in 0..2 by SetListDrivesScope. listSharedResources makes ListItems
    /// use mode 3 and makes ReadResourceItems read each entry from its remoteItem object.
    /// </summary>
    private int listDrivesScope; private bool listSharedResources;
    /// <summary>
    /// -1 means no $top parameter is sent. SetMaxResults allows only -1 or 1..1000.
    /// </summary>
    private int maxResults;
    private bool renameIfExists;
    /// <summary>
    /// isUploadRequest switches on the extra processing of query pairs in BuildRequestUrl, and is
    /// set only for upload-URL sends.
    /// </summary>
    private OAuthClient oauth; private bool isUploadRequest;
    /// <summary>
    /// skipAuthorization makes SendRequestWithData hold back the token for one request;
    /// CleanupAfterTransfer resets it.
    /// </summary>
    private bool skipAuthorization;
    /// <summary>
    /// isAbsoluteUrl sends the path without the endpoint prefix, and skipQueryParams sends it
    /// without rebuilding the query string. Both are set for stored continuation links and upload
    /// URLs, and both are reset after each transfer.
    /// </summary>
    private bool isAbsoluteUrl; private bool skipQueryParams;
    /// <summary>
    /// lastListMode is the mode of the previous ListResources call. It starts at -1 so the first
    /// listing never matches it and always clears old results.
    /// </summary>
    private int lastListMode;
    /// <summary>
    /// fileItems holds the ReadState entries added through AddFileItem; HasEncryptionData returns
    /// this list.
    /// </summary>
    private ItemList fileItems=new ItemList();
    /// <summary>
    /// queryParams entries are copied into ExtraHeaders by BuildRequestUrl unless skipQueryParams
    /// is set.
    /// </summary>
    private ItemList queryParams=new ItemList();
    /// <summary>
    /// resourceItems holds the DriveItem results of the last listing. UpdateItem searches it and
    /// the ResourceClient* options index into it.
    /// </summary>
    private ItemList resourceItems=new ItemList();
    private TextBuilder accessToken=new TextBuilder();
    /// <summary>
    /// nextLink and deltaLink are kept from both being set at once: each setter calls the other
    /// with an empty value when both hold text.
    /// </summary>
    private TextBuilder nextLink=new TextBuilder();
    private TextBuilder auxText=new TextBuilder();
    private TextBuilder versionText=new TextBuilder();
    private TextBuilder stateText=new TextBuilder();
    /// <summary>
    /// copyStatusUrl receives the Location header returned by a copy request.
    /// </summary>
    private TextBuilder copyStatusUrl=new TextBuilder();
    /// <summary>
    /// copyToDrive is the target drive for copies. MoveOrCopyItem swaps it into driveId while it
    /// resolves the parent id.
    /// </summary>
    private TextBuilder copyToDrive=new TextBuilder();
    private TextBuilder createLinkScope=new TextBuilder();
    /// <summary>
    /// driveId is the first id BuildDriveRoot checks, ahead of the group, site and user ids.
    /// </summary>
    private TextBuilder driveId=new TextBuilder();
    private TextBuilder extraText=new TextBuilder();
    /// <summary>
    /// endpoint is the service root; BuildRequestUrl appends "/v1.0" and the path to it.
    /// </summary>
    private TextBuilder endpoint=new TextBuilder();
    private TextBuilder groupId=new TextBuilder();
    private TextBuilder deltaLink=new TextBuilder();
    /// <summary>
    /// relativePath is appended after the selected item id or special folder by BuildUrl.
    /// </summary>
    private TextBuilder relativePath=new TextBuilder();
    private TextBuilder remoteId=new TextBuilder();
    private TextBuilder remotePath=new TextBuilder();
    private TextBuffer contentBuffer=new TextBuffer();
    /// <summary>
    /// folderLink is the continuation link for children and shared listings (modes 1 and 3).
    /// </summary>
    private TextBuilder folderLink=new TextBuilder();
    /// <summary>
    /// uploadUrl is filled by CreateUploadSession, then used verbatim for every chunk and single
    /// upload.
    /// </summary>
    private TextBuilder uploadUrl=new TextBuilder();
    private TextBuilder searchLink=new TextBuilder();
    private TextBuilder siteId=new TextBuilder();
    private TextBuilder clientCreatedTime=new TextBuilder();
    private TextBuilder clientModifiedTime=new TextBuilder();
    private TextBuilder uploadExpDate=new TextBuilder();
    private TextBuilder userId=new TextBuilder();
    /// <summary>
    /// specialFolder is used by BuildUrl as /special/&lt;name&gt; only when neither a remote id nor
    /// a remote path is selected.
    /// </summary>
    private TextBuilder specialFolder=new TextBuilder();
    private IRecordLog recordLog=null;
    /// <summary>
    /// conflictBehavior is recomputed by UpdateConflictBehavior before each body that sends it.
    /// </summary>
    private TextBuilder conflictBehavior=new TextBuilder();
    /// <summary>
    /// ResetState runs last so that every field starts from its defaults once the OAuth client
    /// exists.
    /// </summary>
    public DriveItemRequest(object aa,object ab): base(aa,ab) {
        bool ac=!(aa is IRecordLog); if(!ac) {recordLog=(IRecordLog)aa;}
        oauth=new OAuthClient(null,ab,this);
        // ResetState passes the same authorize and token URLs again, so Restart restores them too.
        oauth.SetAuthParams("https://login.microsoftonline.com/common/oauth2/v2.0/authorize","https://login.microsoftonline.com/common/oauth2/v2.0/token","");
        ResetState();
    }
    /// <summary>
    /// Shared by the constructor and Restart. It returns all fields and lists to defaults,
    /// including lastListMode -1, maxResults -1, an 'anonymous' link scope and the Graph root as
    /// endpoint.
    /// </summary>
    private void ResetState() {
        isUploadRequest=false;skipAuthorization=false;isAbsoluteUrl=false;skipQueryParams=false;lastListMode=-1;
        listDrivesScope=0;listSharedResources=false;maxResults=-1;
        renameIfExists=false;
        fZ("application/json");
        this.pC(1);
        nextLink.s();conflictBehavior.s();
        auxText.s();versionText.C("0.0");stateText.s();copyStatusUrl.s();
        copyToDrive.s();createLinkScope.C("anonymous");driveId.s();
        // The default endpoint has no trailing slash, matching the form SetInitializationVector
        // stores.
        fileItems.Clear();extraText.s();endpoint.C("https://graph.microsoft.com");
        groupId.s();ExtraHeaders.Clear();
        deltaLink.s();relativePath.s();
        remoteId.s();remotePath.s();
        resourceItems.Clear();
        contentBuffer.Clear();
        folderLink.s();
        uploadUrl.s();
        searchLink.s();
        siteId.s();
        userId.s();
        specialFolder.s();
        clientCreatedTime.s();
        clientModifiedTime.s();
        uploadExpDate.s();
        accessToken.s();
        oauth.SetAuthParams("https://login.microsoftonline.com/common/oauth2/v2.0/authorize","https://login.microsoftonline.com/common/oauth2/v2.0/token","");
    }
    /// <summary>
    /// A copy of the token is kept locally so that SendRequestWithData can restore it into the base
    /// class if the base copy is empty.
    /// </summary>
    public override void SetAccessToken(string aa) {accessToken.C(aa);base.SetAccessToken(aa);}
    public override string GetAccessToken() {string aa=accessToken.E();return aa;}
    /// <summary>
    /// Returns the stored next-page link, which ListResources resumes from.
    /// </summary>
    public string GetCount() {string aa=nextLink.E();return aa;}
    /// <summary>
    /// A non-empty next link set while a delta link is held clears the delta link first.
    /// </summary>
    public void SetNextLink(string aa) {if(m(aa)>0&&m(GetParentName())>0) {SetDeltaLink("");}nextLink.C(aa);}
    public string GetCreateLinkScope() {string aa=createLinkScope.E();return aa;}
    /// <summary>
    /// Only "anonymous" or "organization" pass; the check runs on a processed copy of the input.
    /// Any other value throws ArchiveException 202 and leaves the stored scope unchanged.
    /// </summary>
    public void SetCreateLinkScope(string aa) {TextBuilder ab=new TextBuilder();ab.C(aa);ab.A();
        bool ac=!(ab.Ns("anonymous")||ab.Ns("organization")); if(ac) { throw new ArchiveException(202,"CreateLinkScope must be set to \"anonymous\" or \"organization\".");}
        createLinkScope.C(ab.E());}
    /// <summary>
    /// Stores its argument into driveId, so later URLs are rooted at /drives/&lt;value&gt;.
    /// </summary>
    public void SetLocalFile(string aa) {driveId.C(aa);}
    public virtual ItemList HasEncryptionData() {ItemList aa=fileItems;return aa;}
    public string GetEndpoint() {string aa=endpoint.E();return aa;}
    public void SetInitializationVector(string aa) {endpoint.C(aa);endpoint.B();
        bool ab=!(endpoint.x()==0); if(!ab) {endpoint.C("https://graph.microsoft.com");} else {ab=!endpoint.Nl("/");
        if(!ab) {endpoint.d(0,endpoint.x()-1);}}}
    /// <summary>
    /// Returns listDrivesScope; ProcessOption uses it to read the option back.
    /// </summary>
    public int InitElementWriter() {int aa=listDrivesScope;return aa;}
    public void SetListDrivesScope(int aa) {
        // Values outside 0..2 throw 202 and leave the old scope in place.
        bool ab=(aa>=0&&aa<=2); if(!ab) { throw new ArchiveException(202,"ListDrivesScope must be set to 0, 1, or 2.");}
        listDrivesScope=aa;}
    public int ReadInt() {int aa=maxResults;return aa;}
    public void SetMaxResults(int aa) {
        // -1 and 1..1000 pass. For example, 0 and 1001 throw 202, while 1000 is stored.
        bool ab=((aa==-1||aa>=1)&&aa<=1000); if(!ab) { throw new ArchiveException(202,"Valid values for MaxResults are -1 or 1-1000 (inclusive).");}
        maxResults=aa;}
    /// <summary>
    /// Returns the stored delta link.
    /// </summary>
    public string GetParentName() {string aa=deltaLink.E();return aa;}
    /// <summary>
    /// Mirror of SetNextLink: a non-empty delta link clears a held next link.
    /// </summary>
    public void SetDeltaLink(string aa) {if(m(aa)>0&&m(GetCount())>0) {SetNextLink("");} deltaLink.C(aa);}
    public string GetRemoteId() {string aa=remoteId.E();return aa;}
    public void SetRemoteId(string aa) {remoteId.C(aa);}
    /// <summary>
    /// GetNodes and SetEncryptionKey read and write remotePath, which BuildItemUrl and
    /// RequireSelectedResource use.
    /// </summary>
    public string GetNodes() {string aa=remotePath.E();return aa;}
    public void SetEncryptionKey(string aa) {remotePath.C(aa);}
    public bool GetRenameIfExists() {bool aa=renameIfExists;return aa;}
    public void SetRenameIfExists(bool aa) {renameIfExists=aa;}
    public string GetFolderLink() {string aa=folderLink.E();return aa;}
    public void SetFolderLink(string aa) {folderLink.C(aa);}
    public virtual ItemList GetResourceItems() {ItemList aa=resourceItems;return aa;}
    public void SetSearchLink(string aa) {searchLink.C(aa);}
    public bool GetListSharedResources() {bool aa=listSharedResources;return aa;}
    /// <summary>
    /// The base class resets first, then this class's fields through ResetState.
    /// </summary>
    public override void Restart() {base.Restart();ResetState();}
    /// <summary>
    /// For each key, a bare key returns the current value and a key with a value stores it; after a
    /// store, the method falls through to return an empty string. Keys not matched here go to the
    /// OAuth client if it claims them, otherwise to the base class.
    /// </summary>
    protected internal override string ProcessOption(ConfigEntry aa) {
        if(aa.KeyIs("ClientCreatedTime")) {
            if(aa.IsBareKey()) {return clientCreatedTime.E();}
            clientCreatedTime.C(aa.GetValue());
        } else if(aa.KeyIs("ClientModifiedTime")) {
            if(aa.IsBareKey()) {return clientModifiedTime.E();}
            clientModifiedTime.C(aa.GetValue());
        } else if(aa.KeyIs("CopyStatusUrl")) {
            if(aa.IsBareKey()) {return copyStatusUrl.E();}
            copyStatusUrl.C(aa.GetValue());
        } else if(aa.KeyIs("CopyToDrive")||aa.KeyIs("CopyToDocumentLibrary")) {
            if(aa.IsBareKey()) {return copyToDrive.E();}
            copyToDrive.C(aa.GetValue());
        } else if(aa.KeyIs("CreateLinkScope")) {
            if(aa.IsBareKey()) {return GetCreateLinkScope();}
            SetCreateLinkScope(aa.GetValue());
        } else if(aa.KeyIs("Endpoint")||aa.KeyIs("URL")) {
            if(aa.IsBareKey()) {return GetEndpoint();}
            SetInitializationVector(aa.GetValue());
        } else if(aa.KeyIs("GroupId")) {
            if(aa.IsBareKey()) {return groupId.E();}
            groupId.C(aa.GetValue());
        } else if(aa.KeyIs("ListDrivesScope")) {
            if(aa.IsBareKey()) {return InitElementWriter().ToString();}
            SetListDrivesScope(aa.GetInt());
        } else if(aa.KeyIs("ListSharedResources")) {
            if(aa.IsBareKey()) {return listSharedResources?"True":"False";}
            listSharedResources=aa.GetBoolean();
        } else if(aa.KeyIs("MaxResults")) {
            if(aa.IsBareKey()) {return ReadInt().ToString();}
            SetMaxResults(aa.GetInt());
        } else if(aa.KeyIs("RelativePath")) {
            if(aa.IsBareKey()) {return relativePath.E();}
            relativePath.C(aa.GetValue());
        } else if(aa.KeyIs("RenameIfExists")) {
            if(aa.IsBareKey()) {return GetRenameIfExists()?"True":"False";}
            SetRenameIfExists(aa.GetBoolean());
        } else if(aa.KeyIs("ResourceClientCreatedTime")&&aa.IsBareKey()) {
            int ab=aa.ParseIndex();
            // Valid indexes are 0 to the resource count minus one; with an empty list every index
            // throws 605.
            if(ab<0||ab>=GetResourceCount()) { throw new ArchiveException(605,"Invalid index.");}
            return GetResourceItem(ab).x();
        } else if(aa.KeyIs("ResourceClientModifiedTime")&&aa.IsBareKey()) {
            int ab=aa.ParseIndex();
            if(ab<0||ab>=GetResourceCount()) { throw new ArchiveException(605,"Invalid index.");}
            return GetResourceItem(ab).K();
        } else if(aa.KeyIs("SiteId")) {
            if(aa.IsBareKey()) {return siteId.E();}
            siteId.C(aa.GetValue());
        } else if(aa.KeyIs("SubSites")&&aa.IsBareKey()) {
            TextBuilder ac=new TextBuilder();
            ListSubSites(ac);
            return ac.E();
        } else if(aa.KeyIs("UploadExpDate")) {
            if(aa.IsBareKey()) {return uploadExpDate.E();}
            uploadExpDate.C(aa.GetValue());
        } else if(aa.KeyIs("UsersGroups")&&aa.IsBareKey()) {
            TextBuilder ac=new TextBuilder();
            ListUserGroups(ac);
            return ac.E();
        } else if(aa.KeyIs("Range")) {
            if(aa.IsBareKey()) {return base.RangeBuffer.E();}
            // Range, UserId and SpecialFolders take GetRawValue rather than GetValue.
            base.RangeBuffer.C(aa.GetRawValue());
        } else if(aa.KeyIs("UserId")) {
            if(aa.IsBareKey()) {return userId.E();}
            userId.C(aa.GetRawValue());
        } else if(aa.KeyIs("SpecialFolders")) {
            if(aa.IsBareKey()) {return specialFolder.E();}
            specialFolder.C(aa.GetRawValue());
        } else if(oauth!=null&&oauth.IsUnsupportedParam(aa)) {
            return oauth.ApplyParam(aa);
        } else if(aa.KeyIs("LogLevel")) {
            // A LogLevel value goes both to the OAuth client and to the base class.
            if(!aa.IsBareKey()) {oauth.ApplyParam(aa);}
            return base.ProcessOption(aa);
        } else {
            return base.ProcessOption(aa);
        }
        return "";
    }
    /// <summary>
    /// The first argument becomes the parent reference and the second the name. Error 604 is raised
    /// only when both are null or empty. MoveOrCopyItem is called with true, which selects its copy
    /// path.
    /// </summary>
    public void RenameOrMove(string aa,string ab) {RequireSelectedResource();
        bool ac=!((ab!=null&&m(ab)!=0)||(aa!=null&&m(aa)!=0)); if(!ac) {} else { throw new ArchiveException(604,"At least one of NewName or ParentId must be specified when calling this method.");}
        MoveOrCopyItem(aa,ab,true);}
    /// <summary>
    /// The conflict value is "rename" or "fail" straight from renameIfExists, so Overwrite has no
    /// effect here, unlike UpdateConflictBehavior. The id of the new folder is read from /json/id
    /// of the response.
    /// </summary>
    public string CreateFolder(string aa) {RequireValue(aa,"FolderName must be specified when calling this method.");
        TextBuilder ab=new TextBuilder();
        BuildItemUrl("children","",ab);
        UpdateConflictBehavior();base.InitElementWriter();ElementWriter.Wb();ElementWriter.T("@microsoft.graph.conflictBehavior",renameIfExists?"rename":"fail",2);
        ElementWriter.T("name",aa,2);
        string ac;
        // The fileSystemInfo object is written only when at least one client time option is set,
        // and WriteAttributeIfAny adds each time separately.
        bool ae=(clientCreatedTime.x()<=0&&clientModifiedTime.x()<=0); if(!ae) {ElementWriter.z("fileSystemInfo");ElementWriter.Wb();WriteAttributeIfAny("createdDateTime",clientCreatedTime.E(),2);WriteAttributeIfAny("lastModifiedDateTime",clientModifiedTime.E(),2);ElementWriter.WS();}
        ElementWriter.T("folder","{}",0);ElementWriter.WS();SendRequest(ab.E(),2,ElementWriter.q());SetPassword("/json/id");ac=GetText();return ac;
    }
    public void Delete() {RequireSelectedResource();TextBuilder aa=new TextBuilder();BuildItemUrl("","",aa);SendRequest(aa.E(),6,"");}
    /// <summary>
    /// The item's metadata is loaded first, and its kind check rejects a folder with error 607
    /// before any content request.
    /// </summary>
    public void Download() {RequireSelectedResource();
        DriveItem aa=new DriveItem();
        LoadItem(GetRemoteId(),GetNodes(),relativePath.E(),aa);
        bool ab=(aa.xK()==0); if(!ab) { throw new ArchiveException(607,"The currently selected resource is a folder and cannot be downloaded.");}
        DownloadContent(aa.xx());}
    /// <summary>
    /// Mode 3 lists the shared-with-me view and mode 1 lists the children of the selected resource.
    /// </summary>
    public void ListItems() {ListResources((listSharedResources?3:1),"");}
    /// <summary>
    /// The selected resource must already be in resourceItems from a listing. After PatchItem, an
    /// item whose kind value is 0 has its response re-read and its content uploaded as an existing
    /// item.
    /// </summary>
    public void UpdateItem() {RequireSelectedResource();
        DriveItem aa=FindResourceItem(remoteId.E(),remotePath.E());
        if(aa==null) {TextBuilder ab=new TextBuilder();
            ab.C("Could not find an item in the Resource");ab.q("s collection property");ab.U(" with the specified resource %s.",(remoteId.x()>0?"id":"path"));
            throw new ArchiveException(604,ab.E());}
        PatchItem(aa);
        if(aa.xK()==0) {DriveItem ac=new DriveItem();
            ReadItem("/json",ac);
            Upload(ac,false);}
    }
    /// <summary>
    /// The name is placed on a fresh DriveItem through the same setter ReadItem uses for /name.
    /// Upload is called with true (new item), and the new item's id is returned from /json/id.
    /// </summary>
    public string UploadFile(string aa) {string ab;
        RequireValue(aa,"FileName must be specified when calling this method.");
        DriveItem ac=new DriveItem();
        ac.uu(aa);Upload(ac,true);SetPassword("/json/id");ab=GetText();return ab;}
    protected internal virtual void AddFileItem(ReadState aa) {fileItems.Add(aa);}
    protected internal virtual void ClearFileItems() {fileItems.Clear();}
    protected internal virtual void AddResourceItem(DriveItem aa) {resourceItems.Add(aa);}
    protected internal virtual void ClearResourceItems() {resourceItems.Clear();}
    protected internal virtual int GetResourceCount() {int aa=resourceItems.Count;return aa;}
    protected internal virtual DriveItem GetResourceItem(int aa) {DriveItem ab=(DriveItem)resourceItems[aa];return ab;}
    protected internal virtual void NotifyRequest(string aa,string ab,string ac,int ae,string ag,string ah) {
        ForwardRequest(aa,ab,ac,ae,ag,ah);
    }

    /// <summary>
    /// Does nothing for an empty path. Backslashes become forward slashes. A ':' is added only if
    /// the URL has none yet, so a path-addressed URL gets one separator. The slash between URL and
    /// path is kept to exactly one.
    /// </summary>
    private void AppendRelativePath(string aa,TextBuilder ab) {if(m(aa)==0) {
        return;}
        TextBuilder ac=new TextBuilder();ac.C(aa);ac.B();ac.v(@"\\","/");ac.v(@"\","/");
        bool ae=ab.Gl(":"); if(!ae) {ab.Np(':');}
        ae=!(ab.Nl("/")&&ac.NC("/")); if(!ae) {ac.NA(1);} else {ae=(ab.Nl("/")||ac.NC("/"));
            if(!ae) {ab.Np('/');}}
        ab.pA(ac.E());
    }
    /// <summary>
    /// Picks the drive root in fixed priority: driveId, then groupId, then siteId, then userId, and
    /// /me/drive when none of them is set.
    /// </summary>
    private void BuildDriveRoot(TextBuilder aa) {bool ab=(driveId.x()<=0); if(!ab) {aa.C("/drives/");aa.pA(driveId.E());} else {ab=(groupId.x()<=0); if(!ab) {aa.C("/groups/");aa.pA(groupId.E());aa.q("/drive");} else {ab=(siteId.x()<=0); if(!ab) {aa.C("/sites/");aa.pA(siteId.E());aa.q("/drive");} else {ab=(userId.x()<=0); if(!ab) {aa.A("/users/%s/drive",userId.E());} else {aa.C("/me/drive");}}}}}
    /// <summary>
    /// BuildItemUrl targets the selected resource; BuildItemUrlFor takes an explicit id or path and
    /// ignores relativePath and the extra path.
    /// </summary>
    private void BuildItemUrl(string aa,string ab,TextBuilder ac) {BuildUrl(aa,GetRemoteId(),GetNodes(),relativePath.E(),ab,ac);}
    private void BuildItemUrlFor(string aa,string ab,string ac,TextBuilder ae) {BuildUrl(aa,ab,ac,"","",ae);}
    /// <summary>
    /// An id gives /items/&lt;id&gt;, then relativePath. A path gives /root, then the path.
    /// Otherwise a special folder gives /special/&lt;name&gt;, then relativePath. With none of
    /// these the URL ends at /root. The extra path comes next. An action is joined with ":/" after
    /// a path-addressed URL and with "/" otherwise, so "content" gives root:/docs/a.txt:/content or
    /// items/ID/content.
    /// </summary>
    private void BuildUrl(string aa,string ab,string ac,string ae,string ag,TextBuilder ah) {
        BuildDriveRoot(ah);
        bool ai=(m(ab)<=0); if(!ai) {ah.q("/items/");
        ah.pA(ab);AppendRelativePath(ae,ah);} else {ai=(m(ac)<=0); if(!ai) {ah.q("/root");AppendRelativePath(ac,ah);} else {ai=(specialFolder.x()<=0); if(!ai) {ah.U("/special/%s",specialFolder.E());AppendRelativePath(ae,ah);} else {ah.q("/root");}}}
        AppendRelativePath(ag,ah);ai=(m(aa)<=0); if(!ai) {ai=!ah.Gl(":"); if(!ai) {ai=!ah.Nl("/");
        if(!ai) {ah.d(0,ah.x()-1);}ah.Np(':');}ai=ah.Nl("/"); if(!ai) {ah.Np('/');}
        ah.q(aa);}
    }
    /// <summary>
    /// The first argument is the parent id, the second the new name, and the third selects copy.
    /// For a copy, the URL gets the "copy" action, a "Prefer: respond-async" line is appended to
    /// the value saved from SP, the name is written, and the Location header is kept as
    /// copyStatusUrl.
    /// </summary>
    private void MoveOrCopyItem(string aa,string ab,bool ac) {TextBuilder ae=new TextBuilder();
        TextBuilder ag=new TextBuilder();
        TextBuilder ah=new TextBuilder();
        ah.C(SP());
        ag.C(SP());bool ai=!ac; if(!ai) {ai=(ag.x()<=0||ag.Nl("\r\n")); if(!ai) {ag.q("\r\n");}ag.q("Prefer: respond-async\r\n");}
        BuildItemUrl((ac?"copy":""),"",ae);
        UpdateConflictBehavior();base.InitElementWriter();ElementWriter.Wb();ElementWriter.T("@microsoft.graph.conflictBehavior",conflictBehavior.E(),2);
        ai=!ac; if(!ai) {WriteAttributeIfAny("name",ab,2);}
        ai=(m(aa)<=0); if(!ai) {TextBuilder aj=new TextBuilder();
        TextBuilder ak=new TextBuilder();ak.C(aa);
        ElementWriter.z("parentReference");ElementWriter.Wb();ai=!(ac&&copyToDrive.x()>0); if(!ai) {ElementWriter.T("driveId",copyToDrive.E(),2);
        aj.C(driveId.E());driveId.C(copyToDrive.E());}
        // The finally block restores driveId even when resolving the id throws, so the copy target
        // never outlives this call.
        try {ResolveRootId(ak);} finally {ai=!(ac&&copyToDrive.x()>0); if(!ai) {driveId.C(aj.E());}}
        ElementWriter.T("id",ak.E(),2);ElementWriter.WS();}
        ElementWriter.WS();
        // The original SP value, saved beforehand, is passed back to SD after the request whether
        // or not it succeeds.
        try {SD(ag.E());
            SendRequest(ae.E(),(ac?2:7),ElementWriter.q());} finally {
            SD(ah.E());
        }
        ai=!ac; if(!ai) {copyStatusUrl.C(GetHeaderValue("Location"));
        // A copy response without a Location value throws 600.
        ai=!(copyStatusUrl.x()==0); if(!ai) { throw new ArchiveException(600,"Server did not return copy status monitor URL.");}}
    }
    /// <summary>
    /// When a start byte or the Range option is set, a "Range: " line built by BuildRangeHeader is
    /// added before the request. The finally block restores the earlier value and cancels the
    /// transfer state, and FinishEncryption runs only after a successful send.
    /// </summary>
    private void DownloadContent(long aa) {
        TextBuilder ab=new TextBuilder();
        TextBuilder ac=new TextBuilder();
        TextBuilder ae=new TextBuilder();
        TextBuilder ag=new TextBuilder();
        ae.C(SP());
        try {
            BuildItemUrl("content","",ab);PrepareResume(true);bool ai=(StartByte<=0&&base.RangeBuffer.x()<=0); if(!ai) {ac.C(SP());
            ai=(ac.x()<=0||ac.Nl("\r\n")); if(!ai) {ac.q("\r\n");}BuildRangeHeader(ag);
            ac.q("Range: ");ac.p(ag.l());ac.q("\r\n");SD(ac.E());}
            StartDownloadFrom(true,aa);
            SendRequestWithBody(ab.E(),1,"",false);
        } finally {
            SD(ae.E());
            CancelTransfer();
        }
        FinishEncryption(contentBuffer,true);
    }
    /// <summary>
    /// A linear scan that returns the first match, or null when no item matches.
    /// </summary>
    private DriveItem FindResourceItem(string aa,string ab) {bool ac=m(aa)>0;
        int ae=GetResourceCount();
        for(int ag=0;ag<ae;ag++) {DriveItem ah=GetResourceItem(ag);
            // An id match is used when an id is given. With an empty id, only the path
            // comparison is used.
            if(ac&&d(aa,ah.s())==0) {return ah;}
            if(!ac&&d(ab,ah.xj())==0) {return ah;}
        }
        return null;
    }
    /// <summary>
    /// Builds the URL from explicit id, path and relative path, sends it, and parses the /json
    /// response into the given DriveItem.
    /// </summary>
    protected internal void LoadItem(string aa,string ab,string ac,DriveItem ae) {TextBuilder ag=new TextBuilder();
        BuildUrl("",aa,ab,ac,"",ag);
        SendRequest(ag.E(),1,"");
        ReadItem("/json",ae);
    }
    private void ListSubSites(TextBuilder aa) {TextBuilder ab=new TextBuilder();
        StringList ac=new StringList();
        ab.C("/sites");
        bool ae=(siteId.x()<=0); if(!ae) {ab.U("/%s/sites",siteId.E());} else {AddExtraHeader("search","");}
        AddExtraHeader("$select","id");
        SendRequest(ab.E(),1,"");
        SetPassword("/json/value");
        int ag=base.GetCount();
        while(ag>0) {
        // JSON array indexes are 1-based here, so a page of 3 entries reads [1], [2] and [3].
        for(int ah=1;ah<=ag;ah=ah+1) {AppendIndexed("/json/value",ah,"/id");
        ac.Add(GetText());}
        ae=!base.TryRead("/json/@odata.nextLink",ab); if(!ae) {isAbsoluteUrl=skipQueryParams=true;
        SendRequest(ab.E(),1,"");ag=base.GetCount();} else {ag=0;}
        }
        JoinStrings(ac,";",aa);
    }
    private void ListUserGroups(TextBuilder aa) {TextBuilder ab=new TextBuilder();
        StringList ac=new StringList();
        bool ae=(userId.x()<=0); if(!ae) {ab.A("/users/%s/memberOf",userId.E());} else {ab.C("/me/memberOf");}
        AddExtraHeader("$select","id");
        SendRequest(ab.E(),1,"");
        SetPassword("/json/value");
        int ag=base.GetCount();
        while(ag>0) {
        for(int ah=1;ah<=ag;ah=ah+1) {AppendIndexed("/json/value",ah,"/@odata.type");
        ae=!(d("#microsoft.graph.group",GetText())==0); if(!ae) {AppendIndexed("/json/value",ah,"/id");
        ac.Add(GetText());}}
        ae=!base.TryRead("/json/@odata.nextLink",ab); if(!ae) {isAbsoluteUrl=skipQueryParams=true;
        SendRequest(ab.E(),1,"");ag=base.GetCount();} else {ag=0;}
        }
        JoinStrings(ac,";",aa);
    }
    /// <summary>
    /// Modes: 0 is delta, 1 is children, 2 is search (the second argument is the query text), and 3
    /// is shared-with-me. The local flag stays true when a stored continuation link is reused; the
    /// link is then sent as-is without $top.
    /// </summary>
    private void ListResources(int aa,string ab) {TextBuilder ac=new TextBuilder();
        bool ae=true;
        switch(aa) {
        case 0:
            // A next link matching "latest" is turned into a token=latest parameter and cleared,
            // so a fresh delta URL is built.
            if(nextLink.NK("latest")) {AddExtraHeader("token","latest");nextLink.s();}
            if(nextLink.x()>0) {ac.C(nextLink.E());}
                else if(deltaLink.x()>0) {ac.C(deltaLink.E());}
                else {BuildItemUrlFor("delta","","",ac);
                ae=false;}break;
        case 1:
            if(folderLink.x()>0) {ac.C(folderLink.E());}
                else {BuildItemUrl("children","",ac);ae=false;}break;
        case 3:
            if(folderLink.x()>0) {ac.C(folderLink.E());}
                else {if(userId.x()>0) {ac.A("/users/%s/drive/sharedWithMe",userId.E());}
                    else {ac.C("/me/drive/sharedWithMe");}ae=false;}break;
        case 2:
            if(searchLink.x()>0) {ac.C(searchLink.E());}
                else {BuildItemUrl("search","",ac);ac.q("(q='");ac.pA(ab);ac.q("')");ae=false;}break;
        }
        bool ag=(ae||maxResults<=0); if(!ag) {AddExtraIntHeader("$top",maxResults);}
        isAbsoluteUrl=skipQueryParams=ae;SendRequest(ac.E(),1,"");
        // Earlier results are kept only when AccumulatePages is on, the mode repeats, and the
        // request continued from a stored link; any other call starts a new list.
        ag=(AccumulatePages&&lastListMode==aa&&ae); if(!ag) {ClearResourceItems();}
        ReadResourceItems();
    switch(aa) {
    // In delta mode both links are stored. Whichever non-empty link is set last clears the other
    // through the setters.
    case 0:SetNextLink((base.SetLocalFile("/json/@odata.nextLink")?GetText():""));SetDeltaLink((base.SetLocalFile("/json/@odata.deltaLink")?GetText():""));
        break;
    case 1:case 3:SetFolderLink((base.SetLocalFile("/json/@odata.nextLink")?GetText():""));break;
    case 2:SetSearchLink((base.SetLocalFile("/json/@odata.nextLink")?GetText():""));break;
         }lastListMode=aa;
    }
    /// <summary>
    /// Each entry is added to resourceItems and passed to ForwardItemData. With shared resources
    /// on, the fields come from the entry's remoteItem object.
    /// </summary>
    private void ReadResourceItems() {TextBuilder aa=new TextBuilder();
        SetPassword("/json/value");
        int ab=base.GetCount();
        for(int ac=1;ac<=ab;ac++) {DriveItem ae=new DriveItem();
            aa.A((listSharedResources?"/json/value/[%d]/remoteItem":"/json/value/[%d]"),ac);ReadItem(aa.E(),ae);AddResourceItem(ae);
            ForwardItemData(ae.s(),ae.T(),ae.xj(),ae.g(),ae.xK(),ae.U(),ae.H(),ae.xx(),ae.n(),ae.q());
        }
    }
    /// <summary>
    /// Each field is set only when its JSON value exists, so absent fields keep what the DriveItem
    /// already had. The deleted flag is set from the mere presence of /deleted.
    /// </summary>
    private void ReadItem(string aa,DriveItem ab) {TextBuilder ac=new TextBuilder();
        bool ae=!HasValueAt(aa,"/folder/childCount"); if(!ae) {ab.B(base.ReadInt());}
        ae=!HasValueAt(aa,"/fileSystemInfo/createdDateTime"); if(!ae) {ab.H(GetText());}
        ae=!HasValueAt(aa,"/fileSystemInfo/lastModifiedDateTime"); if(!ae) {ab.F(GetText());}
        ae=!HasValueAt(aa,"/file/hashes/crc32Hash"); if(!ae) {ab.Y(GetText());}
        ae=!HasValueAt(aa,"/createdDateTime"); if(!ae) {ab.T(GetText());}
        ab.C(HasValueAt(aa,"/deleted"));
        ae=!HasValueAt(aa,"/description"); if(!ae) {ab.q(GetText());}
        ae=!HasValueAt(aa,"/parentReference/driveId"); if(!ae) {ab.v(GetText());}
        ae=!HasValueAt(aa,"/eTag"); if(!ae) {ab.j(GetText());}
        ae=!HasValueAt(aa,"/id"); if(!ae) {ab.E(GetText());}
        ae=!HasValueAt(aa,"/file/mimeType"); if(!ae) {ab.s(GetText());}
        ae=!HasValueAt(aa,"/lastModifiedDateTime"); if(!ae) {ab.uB(GetText());}
        ae=!HasValueAt(aa,"/name"); if(!ae) {ab.uu(GetText());}
        ae=!HasValueAt(aa,"/parentReference/id"); if(!ae) {ab.ua(GetText());}ab.ui("");
        ae=!HasValueAt(aa,"/parentReference/path"); if(!ae) {
            ac.C(GetText());
            // The part of parentReference/path after its first ':' is stored as the parent path;
            // when non-empty, a combined parent/name path is also stored.
            ab.uH(ac.pG(ac.Gp(':')+1));
            ae=!(ac.x()>0); if(!ae) {ac.A("%s/%s",ab.o(),ab.T());ab.ui(ac.E());}}
        ae=!HasValueAt(aa,"/file/hashes/quickXorHash"); if(!ae) {ab.uF(GetText());}
        ae=!HasValueAt(aa,"/file/hashes/sha1Hash"); if(!ae) {ab.uY(GetText());}
        ae=!HasValueAt(aa,"/size"); if(!ae) {ab.uw(ReadLong());}
        // Records 0 when a /file object exists and 1 otherwise. Download and Upload treat 0 as a
        // file.
        ab.uT((HasValueAt(aa,"/file")?0:1));
        ae=!HasValueAt(aa,"/webUrl"); if(!ae) {ab.uC(GetText());}
        // Tries indexes 2, 1 and 0 in turn and stops at the first that leaves a non-empty value.
        for(int ag=2;ag>=0;ag--) {ab.g(ag);
        ae=!(m(ab.Y())>0); if(!ae) {break;}}}
    /// <summary>
    /// The first nextExpectedRanges entry is split at its dash, and the leading number becomes
    /// StartByte for the next chunk. No dash, or a dash in first position, throws 600.
    /// </summary>
    private void ParseUploadResponse() {TextBuilder aa=new TextBuilder();
        ContentWriter.H("/json/expirationDateTime");
        uploadExpDate.C(ContentWriter.E());
        ContentWriter.H("/json/nextExpectedRanges/[1]");
        aa.C(ContentWriter.E());
        int ab=aa.Gp('-');
        bool ac=(ab<=0); if(!ac) {aa.d(0,ab);
        StartByte=aa.v();}
        else {
        throw new ArchiveException(600,"Could not parse upload response.");}
    }
    /// <summary>
    /// Priority is rename when renameIfExists is set, then replace when Overwrite is set, then
    /// fail.
    /// </summary>
    private void UpdateConflictBehavior() {conflictBehavior.C((renameIfExists?"rename":(base.Overwrite?"replace":"fail")));}
    /// <summary>
    /// A new item uses the selected resource URL with its name appended as path, the configured
    /// conflict behavior, and the name and client times in the body. An existing item is addressed
    /// by its own path with "replace" and an If-Match line when it carries a value for it. The
    /// session fails with 600 unless both expirationDateTime and uploadUrl are read back.
    /// </summary>
    private void CreateUploadSession(DriveItem aa,bool ab) {TextBuilder ac=new TextBuilder();
        TextBuilder ae=new TextBuilder();TextBuilder ag=new TextBuilder();
        ag.C(SP());ae.C(SP());
        bool ah=(ae.x()<=0||ae.Nl("\r\n")); if(!ah) {ae.q("\r\n");}
        ah=ab||m(aa.n())<=0; if(!ah) {ae.U("If-Match: %s\r\n",aa.n());}
        ah=!ab; if(!ah) {BuildItemUrl("createUploadSession",aa.T(),ac);
        } else {BuildItemUrlFor("createUploadSession","",aa.xj(),ac);
        }UpdateConflictBehavior();base.InitElementWriter();ElementWriter.Wb();ElementWriter.z("item");ElementWriter.Wb();ElementWriter.T("@microsoft.graph.conflictBehavior",(ab?conflictBehavior.E():"replace"),2);
        ah=!ab; if(!ah) {ElementWriter.T("name",aa.T(),2);ah=(clientCreatedTime.x()<=0&&clientModifiedTime.x()<=0); if(!ah) {ElementWriter.z("fileSystemInfo");
                ElementWriter.Wb();WriteAttributeIfAny("createdDateTime",clientCreatedTime.E(),2);WriteAttributeIfAny("lastModifiedDateTime",clientModifiedTime.E(),2);ElementWriter.WS();}}
        ElementWriter.WS();
        ElementWriter.WS();
        try {SD(ae.E());
            SendRequest(ac.E(),2,ElementWriter.q());
        } finally {SD(ag.E());}
        ah=!(base.TryRead("/json/expirationDateTime",uploadExpDate)&&base.TryRead("/json/uploadUrl",uploadUrl)); if(!ah) {
            return;}
        throw new ArchiveException(600,"Failed to create upload session.");
    }
    /// <summary>
    /// Does nothing unless the text matches "root". Otherwise it is replaced with the drive root's
    /// real id, fetched with $select=id.
    /// </summary>
    private void ResolveRootId(TextBuilder aa) {TextBuilder ab;
        bool ac=aa.NK("root"); if(!ac) {return;}
        ab=new TextBuilder();
        BuildDriveRoot(ab);
        ab.q("/root");AddExtraHeader("$select","id");SendRequest(ab.E(),1,"");SetPassword("/json/id");
        aa.C(GetText());
    }
    private void Upload(DriveItem aa,bool ab) {TextBuilder ac;
        // A resumed upload (ResumeEnabled with StartByte above zero) needs a stored uploadUrl,
        // otherwise 609.
        bool ae=(!ResumeEnabled||StartByte<=0||uploadUrl.x()!=0); if(!ae) { throw new ArchiveException(609,"ResumeURL must be set before attempting to resume an upload.");}
        CheckLocalFileReadable();
        ac=new TextBuilder();
        bool ag=false;
        long ah=GetRemainingLength(contentBuffer);
        // Only items whose kind value is 0 are sent, and an existing item with nothing remaining
        // is skipped entirely.
        ae=(aa.xK()==0&&(ah!=0||ab)); if(!ae) {return;}
        // With encryption data present and content to send, the data is written to a temporary
        // file first; its size replaces the length, and the finally block deletes it.
        ae=(ah<=0&&base.InputStream==null)||!base.HasEncryptionData(); if(!ae) {
            GetFullTempPath(ac);
            EncryptOrDecryptFile(ac.E(),true,contentBuffer,base.InputStream);
            ag=true;
            ah=GetFileSize(ac.E());}
        TextBuilder ai=new TextBuilder();
        TextBuilder aj=new TextBuilder();
        int ak=mc();
        try {
            ai.C(SL());
            aj.C(SP());ClearLogs();
            base.TraceDisabled=true;
            // Zero-length content skips the upload session and goes in one request to the content
            // URL, with the conflict behavior as a parameter.
            ae=!(ah==0); if(!ae) {
                TextBuilder aq=new TextBuilder();
                BuildItemUrl("content",aa.T(),aq);
                UpdateConflictBehavior();AddExtraHeader("@microsoft.graph.conflictBehavior",conflictBehavior.E());fZ("application/octet-stream");
                try {EnterProgressScope(0);
                    SendRequest(aq.E(),5,"");} finally {
                    ExitProgress();}} else {
            // When resuming from a StartByte above zero, the stored session is reused instead of
            // creating a new one.
            ae=(ResumeEnabled&&StartByte>0);
            if(!ae) {CreateUploadSession(aa,ab);}fZ("application/octet-stream");
            // Resume mode sends chunks through ProcessUpload; otherwise UploadSingle sends
            // everything at once.
            ae=!ResumeEnabled; if(!ae) {pC(0);
                ProcessUpload(ah,contentBuffer,ac.E());} else {UploadSingle(ah,ac.E());}}
        } finally {
            // The finally block restores the values saved from SL, SP and mc and clears the trace
            // flag, so a failed upload leaves no upload settings behind.
            ae=!ag; if(!ae) {TryDeleteFile(ac.E());
            }fZ(ai.E());
            SD(aj.E());
            pC(ak);
            base.TraceDisabled=false;
            CleanupAfterTransfer();
        }
    }
    /// <summary>
    /// Either a remote id or a remote path must be set; otherwise 604.
    /// </summary>
    private void RequireSelectedResource() {
        bool aa=(remoteId.x()!=0||remotePath.x()!=0); if(!aa) { throw new ArchiveException(604,"A resource must be selected using RemoteId or RemotePath before attempting this operation.");
        }
    }
    /// <summary>
    /// The item is addressed by its id or path. A parent id (with "root" resolved first) is
    /// preferred; otherwise a parent path is sent as "/drive/root:" plus the item's path. After a
    /// successful request the client times are copied onto the local item.
    /// </summary>
    private void PatchItem(DriveItem aa) {TextBuilder ab=new TextBuilder();
        TextBuilder ac=new TextBuilder();TextBuilder ae=new TextBuilder();
        TextBuilder ag=new TextBuilder();
        ae.C(SP());ac.C(SP());
        bool ah=(ac.x()<=0||ac.Nl("\r\n")); if(!ah) {ac.q("\r\n");}
        ah=(m(aa.n())<=0); if(!ah) {ac.U("If-Match: %s\r\n",aa.n());}
        BuildItemUrlFor("",aa.s(),aa.xj(),ab);
        UpdateConflictBehavior();base.InitElementWriter();ElementWriter.Wb();ElementWriter.T("@microsoft.graph.conflictBehavior",conflictBehavior.E(),2);
        ElementWriter.T("name",aa.T(),2);
        WriteAttributeIfAny("description",aa.g(),2);ag.C(aa.F());ResolveRootId(ag);
        ah=(ag.x()<=0); if(!ah) {ElementWriter.z("parentReference");ElementWriter.Wb();ElementWriter.T("id",ag.E(),2);ElementWriter.WS();} else {ah=(m(aa.o())<=0);
        if(!ah) {ag.C("/drive/root:");ag.q(aa.o());ElementWriter.z("parentReference");ElementWriter.Wb();
            ElementWriter.T("path",ag.E(),2);ElementWriter.WS();}}
        ah=(clientCreatedTime.x()<=0&&clientModifiedTime.x()<=0); if(!ah) {ElementWriter.z("fileSystemInfo");ElementWriter.Wb();WriteAttributeIfAny("createdDateTime",clientCreatedTime.E(),2);
            WriteAttributeIfAny("lastModifiedDateTime",clientModifiedTime.E(),2);ElementWriter.WS();}
        ElementWriter.WS();
        try {SD(ac.E());
            SendRequest(ab.E(),7,ElementWriter.q());}
        finally {SD(ae.E());}
        ah=(clientCreatedTime.x()<=0); if(!ah) {aa.H(clientCreatedTime.E());}ah=(clientModifiedTime.x()<=0); if(!ah) {aa.F(clientModifiedTime.E());}
    }
    /// <summary>
    /// The whole content is one range: 0 to size-1 out of size, so a 10-byte file gives "bytes
    /// 0-9/10". When CanOpenSource reports true, the buffer is sent only if it is non-empty. The
    /// flags route the send to uploadUrl verbatim with no token.
    /// </summary>
    private void UploadSingle(long aa,string ab) {
        SetContentRange(0,aa-1,aa);
        bool ac=CanOpenSource(ab);
        bool ae=!ac||contentBuffer.Length()!=0; if(!ae) {
            return;}
        try {EnterProgressScope(aa);
            skipAuthorization=isAbsoluteUrl=isUploadRequest=true;
            ae=!ac; if(!ae) {
            SendRequestWithData(uploadUrl.E(),5,contentBuffer.GetBytes(),contentBuffer.Length(),true);
            } else {
            SendRequest(uploadUrl.E(),5,"");}} finally {ExitProgress();}
    }
    /// <summary>
    /// Each chunk goes to uploadUrl covering StartByte to StartByte plus its length minus one. When
    /// the text checked afterwards contains "202", ParseUploadResponse sets StartByte from the
    /// server's next expected range.
    /// </summary>
    protected internal override void OnChunkReady(TextBuffer aa,long ab) {skipAuthorization=isAbsoluteUrl=isUploadRequest=true;
        SetContentRange(StartByte,StartByte+aa.Length()-1,ab);
        SendRequestWithData(uploadUrl.E(),5,aa.GetBytes(),aa.Length(),true);StartByte=ab;TextBuilder ac=new TextBuilder();ac.C(ms());
        bool ag=!ac.Gl("202");
        if(!ag) {ParseUploadResponse();}
    }
    /// <summary>
    /// Produces one "Content-Range: bytes start-end/total" line from the three arguments and hands
    /// it to SD.
    /// </summary>
    private void SetContentRange(long aa,long ab,long ac) {TextBuilder ae=new TextBuilder();
        ae.q("Content-Range: bytes ");ae.l(aa);ae.Np('-');ae.l(ab);ae.Np('/');ae.l(ac);ae.q("\r\n");
        SD(ae.E());
    }
    /// <summary>
    /// Relative paths get the endpoint plus "/v1.0" in front. With skipQueryParams the method
    /// returns right after the path, so a continuation link keeps its own query. Otherwise the
    /// queryParams and any pairs already in the path are merged into ExtraHeaders, which are then
    /// written back as ?k=v&amp;k2=v2.
    /// </summary>
    private void BuildRequestUrl(string aa,TextBuilder ab) {int ac;
        QueryParameter ae;
        int ag;
        StringList ah;
        TextBuilder ai;TextBuilder aj;
        int ak;
        bool aq=isAbsoluteUrl;
        if(!aq) {ab.C(endpoint.E());ab.q("/v1.0");}ab.q(aa);ab.F();
        aq=!skipQueryParams;
        if(!aq) {return;} for(ac=0;ac<queryParams.Count;ac=ac+1) {ae=(QueryParameter)queryParams[ac];AddExtraHeader(ae.s(),ae.j());}
        ag=ab.Gp('?');
        aq=!(ag>-1); if(!aq) {ah=new StringList();
        SplitIntoList(ab.pG(ag+1),"&",ah);ab.d(0,ag);ai=new TextBuilder();aj=new TextBuilder();
        for(ac=0;ac<ah.Count();ac=ac+1) {ai.C(ah.GetItem(ac));
        ak=ai.Gp('=');
        // A pair with text on both sides of its first '=' is split into key and value. A pair
        // starting with '=' is dropped. Any other pair is kept whole as the key with an empty
        // value.
        aq=ak>=0&&ak<ai.x()-1;
        if(!aq) {aj.s();} else {aq=ak>0;
        if(!aq) {continue;}aj.C(ai.pG(ak+1));ai.d(0,ak);}
        // Only for upload URLs, both parts are processed further, and a value flagged by
        // StringHelper.yA is replaced with a processed form of itself.
        aq=!isUploadRequest; if(!aq) {ai.ll();aj.ll();aq=!StringHelper.yA(aj.l()); if(!aq) {aj.Nq(aj.l());}}
        AddExtraHeader(ai.E(),aj.E());}}
        for(ac=0;ac<ExtraHeaders.Count;ac=ac+1) {
        ae=(QueryParameter)ExtraHeaders[ac];
        ab.Np((ac>0?'&':'?'));ab.pA(ae.s());ab.Np('=');ab.pA(ae.j());}
    }
    private bool HasQueryParameter(string aa,string ab) {TextBuilder ac=new TextBuilder();
        TextBuilder ae=new TextBuilder();
        ae.C(aa);
        int ag=ae.Gq("?");
        if(ag<0) {return false;}
        ae.NA(ag+1);
        while(ae.x()>0) {ag=ae.Gq("=");
            if(ag<=0) {break;}
            ac.F(ae.E(),ag);ac.F();
            if(ac.Ns(ab)) {return true;}
            ag=ae.Gq("&");
            if(ag<0) {ae.s();} else {ae.NA(ag+1);}
        }
        return false;
    }
    protected internal override void SendRequestWithData(string aa,int ab,byte[] ac,int ae,bool ag) {TextBuilder ah;
        TextBuilder ai;
        // A negative length means the whole array is sent.
        if(ae<0) {ae=ac.Length;}
        // The locally kept token refills the base token when the base copy is empty. With no local
        // token, the OAuth client supplies one when HasValidToken reports true, fetching first if
        // it is enabled.
        bool aj=!(!skipAuthorization&&accessToken.x()>0&&base.GetAccessToken().Length==0); if(!aj) {base.SetAccessToken(accessToken.E());}
        aj=!(oauth.HasValidToken()&&!skipAuthorization&&accessToken.x()==0); if(!aj) {
            aj=!oauth.IsEnabled(); if(!aj) { oauth.FetchAccessToken(false);}
            base.SetAccessToken(oauth.GetAccessToken());
        }
        ah=new TextBuilder();
        ai=new TextBuilder();
        try {
            // When authorization is skipped, the base token is moved aside for this request and
            // put back in the finally block.
            aj=!skipAuthorization; if(!aj) {ai.C(base.GetAccessToken());base.SetAccessToken("");}BuildRequestUrl(aa,ah);pq(ah.E());
            E(ac,0,ae);
            ExecuteRequest(ab,ag);
        } finally {
            // Logs are cleared unless tracing is disabled. CleanupAfterTransfer always runs, so
            // the per-request flags never leak into the next request.
            aj=!(ai.x()>0); if(!aj) {base.SetAccessToken(ai.E());} aj=base.TraceDisabled;
            if(!aj) {ClearLogs();}
            LogTransfer();
            CleanupAfterTransfer();
        }
    }
    /// <summary>
    /// Resets the four per-request flags before the base cleanup.
    /// </summary>
    protected internal override void CleanupAfterTransfer() {isUploadRequest=false;skipAuthorization=false;isAbsoluteUrl=false;skipQueryParams=false;
        base.CleanupAfterTransfer();
    }
    /// <summary>
    /// Builds "Server Error [code]: message" from the JSON error body, or ": message" when no code
    /// is present; a body that fails to parse gives a fixed message. Messages containing
    /// accessDenied, unauthenticated or Unauthorized throw 603, and all others throw 600.
    /// </summary>
    protected internal override void RaiseFailedResponse(TextBuilder aa) {TextBuilder ab=new TextBuilder();
        InitContentWriter();
        bool ae;
        try {ContentWriter.A(aa.E());ContentWriter.WM();ab.C("Server Error");
        ae=!(base.SetLocalFile("/json/error/code")); if(!ae) {ab.U(" [%s]: ",GetText());} else {ab.q(": ");}
        ContentWriter.H("/json/error/message");
        ab.q(ContentWriter.E());}catch(Exception) {ab.C("Unable to parse the response error from the received data.");}
        ae=!(ab.Gl("accessDenied")||ab.Gl("unauthenticated")||ab.Gl("Unauthorized")); if(!ae) { throw new ArchiveException(603,ab.E());}
        throw new ArchiveException(600,ab.E());
    }
    public override void ApplyAuthentication(string aa,bool[] ab) {
        // URLs carrying a tempauth parameter are sent with the bearer token removed from the base
        // class.
        bool ac=!HasQueryParameter(aa,"tempauth"); if(!ac) {base.SetAccessToken("");}
        base.ApplyAuthentication(aa,ab);}
    public void ForwardRequest(string aa, string ab, string ac, int ae, string ag, string ah) {
        // The next three methods forward to recordLog when the constructor received one, and do
        // nothing otherwise.
        bool ai=(recordLog==null); if(!ai) {recordLog.ForwardRequest(aa,ab,ac,ae,ag,ah);}
    }
    public override void OnChunkProgress(int aa, int ab, bool[] ac) {
        bool ae=(recordLog==null); if(!ae) {recordLog.OnChunkProgress(aa,ab,ac);}
    }
    public virtual void ForwardItemData(string aa, string ab, string ac, string ae, int ag, string ah, string ai, long aj, string ak, bool aq) {
        bool ar=(recordLog==null); if(!ar) {recordLog.ForwardItemData(aa,ab,ac,ae,ag,ah,ai,aj,ak,aq);}
    }
}
}
