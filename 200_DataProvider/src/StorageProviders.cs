/*
 * Implements storage back ends behind the IPool interface for listing, reading, copying and moving
 * remote items. The back ends are a local or UNC file reader that streams bytes to a connection
 * handler, a Microsoft Graph drive client that pages JSON listings into RemoteItem lists, and an
 * S3 connection plus an uploader that splits a stream into parts sent by worker threads. Listings
 * pass through FilteredNodeList, which keeps every folder but drops files that fail the include
 * and exclude FilterRule sets. ReflectiveStorageProxy forwards each interface call by reflection
 * to the wrapped provider, and RetryingStorageProxy overrides that single call point to retry
 * failures. Providers keep the stream or request of their latest operation in fields, so Flush and
 * ClearValue act on whatever that call opened.
 */
namespace DataProvider {

/// <summary>
/// Reads local or UNC paths; it can list and download files and copy them, but Move and Upload
/// throw ParseException.
/// </summary>
internal class LocalFileStorage : IPool, IResettable {
  ConnectionHandler2 handler = null;
  ConnectionSettings4 settings = null;
  IStreamSink stream = null;
  /// <summary>
  /// Set by Flush and checked by CopyToHandler between chunks, so an abort takes effect at the next
  /// chunk boundary rather than mid-read.
  /// </summary>
  bool stopped = false;

  public LocalFileStorage( ConnectionSettings4 settings, ConnectionHandler2 handler) {
    this.settings = settings;
    this.handler = handler;
  }

  public FilteredNodeList List( RemoteItem node) {
    // This DiskIo check runs before the try, so its rejection propagates as thrown instead of
    // going through ErrorMapper.
    this.settings.p().CheckConstraintAllowed(ScriptingOptions.DiskIo, "ListFilesFromLocalFolder");
    try {
      string folder = node.GetFullPath();
      // Adds the PathSeparators.B() value unless folder already ends with it, so folder + entry
      // below forms a child path.
      if (!folder.EndsWith(PathSeparators.B())) {
        folder += PathSeparators.B();
      }
      FilteredNodeList result = StorageHelper.U(this.settings);
      string[] entries = ListDirectory(this.settings.p(), folder);
      // A null array from ListDirectory returns the list with nothing added.
      if (entries == null) {
        return result;
      }
      string localFolder = StringUtil.x(folder);
      foreach (string entry in entries) {
        PathSeparators info = new PathSeparators(localFolder,entry);
        string path = folder + entry;
        // Entries for which info.C() is true get the separator appended to path as well.
        if (info.C()) {
          path += PathSeparators.B();
        }
        result.Add(new RemoteItem(this.settings.I(),path, entry,info.z(),info.F()));
      }
      return result;
    }
    catch (System.Exception ex) {
      // Any failure after the DiskIo check reaches callers as the exception built by
      // ErrorMapper.ToWebException.
      throw ErrorMapper.ToWebException(ex);
    }
  }

  /// <summary>
  /// Never throws for a listing failure: an exception, or a null result without one, is wrapped in
  /// a DetailedException and logged through the connection's event log, and the entries go through
  /// StringUtil.Iu before returning.
  /// </summary>
  static string[] ListDirectory(ConnectionContext connection,string folder) {
    string[] entries = null;
    string localFolder = StringUtil.x(folder);
    DetailedException error = null;
    try {
      entries = new PathSeparators(localFolder).RE();
    }
    catch (System.Exception ex) {
      error = new DetailedException("",StringUtil.xB(ex),ex);
    }
    // Covers the case where RE returned null without throwing, so a failed listing is still logged
    // with the folder name.
    if ((entries == null) && (error == null)) {
      error = new DetailedException("",StringUtil.ro("An error occurred while attempting to list the files and folders in the specified directory \'{0}\'.",folder));
    }
    if (error != null) {
      connection.GetEventLog().bV(1,LogEntry.StorageLog,error);
    }
    entries = StringUtil.Iu(entries);
    return entries;
  }

  /// <summary>
  /// Takes its stream from settings.r() when that is set, otherwise opens the file itself; the
  /// bytes are then pushed to the handler by CopyToHandler.
  /// </summary>
  public void Download( RemoteItem node) {
    try {
      // A supplied stream skips both the DiskIo check and the file open; ClearValue uses the same
      // test to leave that stream open.
      if (settings.r() != null) {
        this.stream = settings.r();
      }
      else {
        settings.p().CheckConstraintAllowed(ScriptingOptions.DiskIo, "ReadFromLocalFile");
        StorageHelper.r(node.GetFullPath());
        // The buffer size scales with RowScanDepth; with 1000 passed as the fallback to tk and
        // returned, it is 1000 * 2048 = 2,048,000 bytes.
        int scanDepth = StringUtil.tk(this.settings.I("RowScanDepth"), 1000);
        this.stream = StreamFactory.OpenFileWithBuffer(node.GetFullPath(),false,scanDepth * 2048);
      }
      // When Pc() reports true, aJ is called with offset 0 and SeekMode.Begin before copying, so a
      // reused supplied stream is not read from wherever it was left.
      if (this.stream.Pc()) {
        this.stream.aJ(0L,SeekMode.Begin);
      }
      CopyToHandler();
    }
    catch (System.Exception ex) {
      throw ErrorMapper.ToWebException(ex);
    }
  }

  /// <summary>
  /// Can be called while Download is running: the flag ends the copy loop and the handler session
  /// is aborted.
  /// </summary>
  public void Flush() {
    stopped = true;
    if (this.handler != null) {
      this.handler.AbortSession();
    }
  }

  public bool Exists( RemoteItem node) {
    this.settings.p().CheckConstraintAllowed(ScriptingOptions.DiskIo, "DeleteLocalFile");
    if (StringUtil.SR(node.GetFullPath())) {
      return StringUtil.SE(node.GetFullPath());
    }
    else {
      return StringUtil.SH(node.GetFullPath());
    }
  }

  public void Copy( RemoteItem source,RemoteItem target) {
    StringUtil.g(source.GetFullPath(),target.GetFullPath(),true);
  }

  public void Move( RemoteItem source,RemoteItem target) {
    throw new ParseException("The \'MOVE\' operation is not supported for this storage.");
  }

  public void Upload( RemoteItem node,DataStream data) {
    throw new ParseException("The \'UPLOAD\' operation is not supported for this storage.");
  }

  /// <summary>
  /// Closes the handler session, then closes the stream only when this class opened it, which is
  /// when settings.r() is null; any exception from wS is discarded so cleanup continues.
  /// </summary>
  public void ClearValue() {
    if (handler != null) {
      this.handler.CloseSession();
    }
    if (settings.r() == null && this.stream != null) {
      try {
        this.stream.wS();
      }
      catch (System.Exception) {
      }
    }
  }

  /// <summary>
  /// These are the entry kinds this provider serves.
  /// </summary>
  public static EntryKind[] GetSupportedStorageTypes() {
    EntryKind[] kinds = {EntryKind.FILESYSTEM, EntryKind.UNC};
    return kinds;
  }

  /// <summary>
  /// Copies in 10240-byte chunks, passing the running total with each chunk; if VG returned 10240,
  /// 10240 and 4520 bytes, the totals sent would be 10240, 20480 and 25000.
  /// </summary>
  void CopyToHandler() {
    int read = 0;
    int size = 10240;
    byte[] buffer = new byte[size];
    long total = 0;
    // The loop stops when VG returns zero or less, or once Flush has set stopped.
    while (!stopped && (read = stream.VG(buffer,0,size)) > 0) {
      total += read;
      handler.ProcessData(1,total,0,buffer,0,read);
    }
    // OnStep(1) runs even when the loop ended because of Flush.
    handler.OnStep(1);
  }
}
/// <summary>
/// Passes every call except Move straight to the wrapped provider.
/// </summary>
internal class DelegatingStorageProvider : IPool, IResettable {
  IPool inner = null;

  public DelegatingStorageProvider( IPool inner) {
    this.inner = inner;
  }

  public void Download( RemoteItem node) {
    this.inner.Download(node);
  }

  public FilteredNodeList List( RemoteItem node) {
    FilteredNodeList items = this.inner.List(node);
    return items;
  }

  public void Flush() {
    this.inner.Flush();
  }

  public bool Exists( RemoteItem node) {
    bool result = this.inner.Exists(node);
    return result;
  }

  public void Copy( RemoteItem source,RemoteItem target) {
    this.inner.Copy(source,target);
  }

  public void Move( RemoteItem source,RemoteItem target) {
    Copy(source,target);
    _ = Exists(source);
  }

  public void Upload( RemoteItem node,DataStream data) {
    this.inner.Upload(node,data);
  }

  public void ClearValue() {
    this.inner.ClearValue();
  }
}
/// <summary>
/// Talks to the Microsoft Graph drive API with a bearer token from the settings. Items shared with
/// the user are listed under the virtual "SharedWithMe/" prefix, which is mapped back to a drive id
/// before use.
/// </summary>
internal class OneDriveStorage : IPool, IResettable {
  ConnectionSettings4 settings = null;
  ConnectionHandler2 handler = null;
  HttpRequest request = null;

  public OneDriveStorage( ConnectionSettings4 settings,ConnectionHandler2 handler) {
    this.settings = settings;
    this.handler = handler;
    // Passes the Graph JSON error message path and code path to StringUtil.tV along with the
    // settings' attribute collection.
    if (settings != null) {
      AttributeCollection2 attributes = settings.bC();
      string[] messagePaths = {"/json/error/message"};
      string[] codePaths = {"/json/error/code"};
      StringUtil.tV(attributes,messagePaths,codePaths);
    }
  }

  public void Download( RemoteItem node) {
    // A path under "SharedWithMe/" that has no DriveId is rewritten first; if no drive id can be
    // found, ResolveSharedNode throws instead of sending a request.
    node = ResolveSharedNode(node);
    HttpRequest2 http = new HttpRequest2(this.settings.bC(), this.settings.bU());
    request = new HttpRequest(http);
    http.SetAuthorization("Bearer " + settings.I("token"));
    // Caps the transfer at 10,000,000, the value passed to SetTransferDataLimit.
    http.SetTransferDataLimit(10000000);
    http.SetUrl(GetItemUrl(node) + "/content");
    // The response goes to the handler, which must implement IResponseListener for this cast to
    // succeed; the request is kept in a field so Flush and ClearValue can reach it.
    request.SetHandler((IResponseListener)handler);
    request.Get();
  }

  public FilteredNodeList List( RemoteItem node) {
    FilteredNodeList items = StorageHelper.U(settings);
    // The "SharedWithMe" folder itself, with or without a trailing slash, lists the shared items
    // rather than a drive folder.
    if (StringUtil.tA(node.GetFullPath(),"SharedWithMe") || StringUtil.tA(node.GetFullPath(),"SharedWithMe/")) {
      items.AddAll(ListSharedWithMe());
    }
    else {
      // When StringUtil.vO holds for the path, the shared items are listed as well.
      if (StringUtil.vO(node.GetFullPath())) {
        items.AddAll(ListSharedWithMe());
      }
      else if (node.GetFullPath().StartsWith("SharedWithMe/") && StringUtil.vO(node.GetAttribute("DriveId"))) {
        node = new RemoteItem(EntryKind.ONEDRIVE,StripFirstSegment(node.GetFullPath()));
        string driveId = FindSharedDriveId(node);
        node.AddAttribute("DriveId", driveId);
        node.AddAttribute("IsSharedResource", "true");
        if (StringUtil.vO(driveId)) {
          return StorageHelper.U(settings);
        }
        node.AddAttribute("DriveId", driveId);
        node.AddAttribute("IsSharedResource", "true");
      }
      // Every other path, rewritten or not, is listed through its /children endpoint.
      items.AddAll(ListChildren(node));
    }
    return items;
  }

  /// <summary>
  /// Aborts the handler session and releases the request left by the most recent operation, if any.
  /// </summary>
  public void Flush() {
    if (handler != null) {
      this.handler.AbortSession();
    }
    if (request != null) {
      this.request.Release();
    }
  }

  public bool Exists( RemoteItem node) {
    try {
      node = ResolveSharedNode(node);
      HttpRequest2 http = new HttpRequest2(settings.bC(), settings.bU());
      http.SetAuthorization("Bearer " + settings.I("token"));
      http.SetUrl(GetItemUrl(node));
      request = new HttpRequest(http);
      request.Delete();
      return StorageHelper.d(this.request.GetStatusCode());
    }
    catch (System.Exception ex) {
      StorageHelper.o(this.settings.bU(), ex);
      return false;
    }
  }

  /// <summary>
  /// Sends a POST to the item's /copy endpoint with a JSON body naming the new parent path and the
  /// source's file name.
  /// </summary>
  public void Copy( RemoteItem source,RemoteItem target) {
    HttpRequest2 http = new HttpRequest2(this.settings.bC(), this.settings.bU());
    http.SetAuthorization("Bearer " + settings.I("token"));
    http.SetUrl(GetItemUrl(source) + "/copy");
    http.SetContentType("application/json");
    JsonBody body = new JsonBody();
    // When vO holds for the target path, "/" is sent as the parent path instead.
    body.U("/json/parentReference/path",StringUtil.vO(target.GetFullPath()) ? "/" : target.GetFullPath(),JsonFieldNames<JsonNode>.ags);
    body.U("/json/name",source.GetFileName(),JsonFieldNames<JsonNode>.ags);
    request = new HttpRequest(http);
    request.SetBody(body.ToString());
    request.Post();
  }

  /// <summary>
  /// Uses the same body as Copy but sends it as a PATCH to the item itself, so the item is moved
  /// and keeps its name.
  /// </summary>
  public void Move( RemoteItem source,RemoteItem target) {
    HttpRequest2 http = new HttpRequest2(this.settings.bC(), this.settings.bU());
    http.SetAuthorization("Bearer " + settings.I("token"));
    http.SetUrl(GetItemUrl(source));
    http.SetContentType("application/json");
    JsonBody body = new JsonBody();
    body.U("/json/parentReference/path",StringUtil.vO(target.GetFullPath()) ? "/" : target.GetFullPath(),JsonFieldNames<JsonNode>.ags);
    body.U("/json/name",source.GetFileName(),JsonFieldNames<JsonNode>.ags);
    request = new HttpRequest(http);
    request.SetBody(body.ToString());
    request.Patch();
  }

  public void Upload( RemoteItem node,DataStream data) {
    throw new ParseException("The \'UPLOAD\' operation is not supported for this storage.");
  }

  public void ClearValue() {
    if (handler != null) {
      this.handler.CloseSession();
    }
    if (request != null) {
      this.request.Reset();
    }
  }

  public static EntryKind[] GetSupportedStorageTypes() {
    EntryKind[] kinds = {EntryKind.ONEDRIVE};
    return kinds;
  }

  /// <summary>
  /// Example: for "SharedWithMe/Reports/Q1" without a DriveId, the node becomes the remainder of
  /// the path and gets the DriveId of the shared item whose name matches the first remaining
  /// segment.
  /// </summary>
  RemoteItem ResolveSharedNode( RemoteItem node) {
    if (node.GetFullPath().StartsWith("SharedWithMe/") && StringUtil.vO(node.GetAttribute("DriveId"))) {
      node = new RemoteItem(EntryKind.ONEDRIVE,StripFirstSegment(node.GetFullPath()));
      string driveId = FindSharedDriveId(node);
      if (StringUtil.vO(driveId)) {
        throw new ParseException("Unable to find the drive ID of the shared resource: " + node.GetFullPath());
      }
      node.AddAttribute("DriveId", driveId);
    }
    return node;
  }

  /// <summary>
  /// Follows paging: each FetchPage call adds one page of items to the collector and returns the
  /// next link, and the loop ends when vO holds for that link.
  /// </summary>
  RecordList2<RemoteItem> ListChildren( RemoteItem node) {
    string url = GetItemUrl(node) + "/children";
    // Items inherit the shared flag from the node's IsSharedResource attribute, with false passed
    // as the fallback to tX.
    ItemCollector collector = new ItemCollector(StringUtil.tX(node.GetAttribute("IsSharedResource"),false),node.GetFullPath());
    while (!StringUtil.vO(url)) {
      url = FetchPage(settings,url,"/json/value",collector);
    }
    return collector.GetItems();
  }

  RecordList2<RemoteItem> ListSharedWithMe() {
    string url = MeDriveUrl + "sharedWithMe";
    // Shared items have no parent path, so their paths are built from their names alone.
    ItemCollector collector = new ItemCollector(true,null);
    while (!StringUtil.vO(url)) {
      url = FetchPage(settings,url,"/json/value",collector);
    }
    return collector.GetItems();
  }

  /// <summary>
  /// Fetches the full shared listing on every call and takes the DriveId of the first item whose
  /// name matches the first path segment, compared through StringUtil.tA; null is returned when
  /// nothing matches.
  /// </summary>
  string FindSharedDriveId( RemoteItem node) {
    string[] segments = StringUtil.UX(node.GetFullPath(),"/");
    string sharedName = segments[0];
    string driveId = null;
    ItemEnumerator<RemoteItem> enumerator = ListSharedWithMe().CreateEnumerator();
    try {
      while (enumerator.MoveNext()) {
        RemoteItem item = enumerator.Current;
        if (StringUtil.tA(item.GetFileName(),sharedName)) {
          driveId = item.GetAttribute("DriveId");
          break;
        }
      }
    }
    finally {
      if (enumerator != null) {
        ((System.IDisposable)enumerator).Dispose();
      }
    }
    return driveId;
  }

  static string FetchPage( ConnectionSettings4 settings,string url,string valuePath,IOutputSink sink) {
    HttpRequest2 http = new HttpRequest2(settings.bC(), settings.bU());
    http.SetUrl(url);
    // The token here is read from the attribute collection rather than through
    // settings.I("token").
    http.SetAuthorization("Bearer " + settings.bC().Lf("token"));
    http.SetAccept("application/json");
    http.SetContentType("application/json");
    string response = new ReplayListener().A(new HttpRequest(http),"GET");
    JsonStream parser = new JsonStream(settings.bq());
    parser.SetFragment("/json/[@odata.nextLink]");
    parser.SetPageEnabled(false);
    parser.WritePath(valuePath);
    parser.SetSink(sink);
    parser.ParseMarkup(response);
    string nextLink = parser.GetLastValue();
    return nextLink;
  }

  /// <summary>
  /// Chooses the address form by which attributes vO rejects: with both DriveId and ResourceId the
  /// item is addressed by id; with only DriveId it is addressed by path within that drive;
  /// otherwise the message is passed to ConnectionSettings4.m and the current user's drive is used.
  /// </summary>
  static string GetItemUrl( RemoteItem node) {
    string url;
    string path = node.GetFullPath();
    if (!StringUtil.vO(node.GetAttribute("DriveId")) && !StringUtil.vO(node.GetAttribute("ResourceId"))) {
      url = "https://graph.microsoft.com/v1.0/drives/" + node.GetAttribute("DriveId") + "/items/" + node.GetAttribute("ResourceId");
    }
    else if (!StringUtil.vO(node.GetAttribute("DriveId"))) {
      // When vO holds for the path, "root" is addressed; otherwise the root path is followed by a
      // colon, as Graph path addressing requires.
      url = "https://graph.microsoft.com/v1.0/drives/" + node.GetAttribute("DriveId") + "/" + (!StringUtil.vO(path) ? BuildRootPath(path) + ":" : "root");
    }
    else {
      ConnectionSettings4.m("OneDriveStorageSource.DRIVE_ID_EXTRA_INFO or/and OneDriveStorageSource.RESOURCE_ID_EXTRA_INFO is missing. Ensure that you are using StorageNode(Storage storageSourceType, String absolutePath, Hashtable extraInfo) as the StorageNode\'s constructor");
      url = MeDriveUrl + (!StringUtil.vO(path) ? BuildRootPath(path) + ":" : "root");
    }
    return url;
  }

  /// <summary>
  /// The path is lowercased first; segments for which vO holds are skipped, so repeated slashes add
  /// nothing. "Docs/A.txt" gives "root:" then "/" plus vB("docs") and "/" plus vB("a.txt").
  /// </summary>
  static string BuildRootPath(string path) {
    SqlBuilder builder = new SqlBuilder().NM("root:");
    foreach (string segment in StringUtil.UX(path.ToLower(),"/")) {
      if (!StringUtil.vO(segment)) {
        builder.NM("/").NM(StringUtil.vB(segment));
      }
    }
    string result = builder.ToString();
    return result;
  }

  string StripFirstSegment( string path) {
    // The index passed to j is the one just past the first '/'; for "SharedWithMe/Reports" that is
    // 12 + 1 = 13.
    string rest = StringSlicer.j(path,path.IndexOf("/") + 1);
    return rest;
  }

  static readonly string MeDriveUrl = "https://graph.microsoft.com/v1.0/me/drive/";
/// <summary>
/// Receives one callback per JSON item in a page and builds the matching RemoteItem; it is shared
/// across all pages of one listing.
/// </summary>
private sealed class ItemCollector : IOutputSink {
    readonly bool sharedItems;
    string parentPath;
    readonly RecordList2<RemoteItem> items = new RecordList2<RemoteItem>();

    public ItemCollector( bool sharedItems,string parentPath) {
      this.sharedItems = sharedItems;
      // The parent path ends up with a trailing slash, so names can be appended to it directly.
      this.parentPath = StringUtil.tQ(parentPath,"");
      if (!this.parentPath.EndsWith("/")) {
        this.parentPath += "/";
      }
    }

    public void AddItem( RequestContext context) {
      AttributeCollection2 attributes = context.OV();
      string name = attributes.Lf("name");
      // Gives tQ the item's own parentReference.driveId first and the remoteItem form second; the
      // resulting value is stored on the item as DriveId.
      string driveId = StringUtil.tQ(attributes.Lf("parentReference.driveId"),attributes.Lf("remoteItem.parentReference.driveId"));
      // A parent path equal to "/" makes the path the bare name, avoiding a leading slash.
      string path = (!StringUtil.tA(parentPath,"/")) ? parentPath + name : name;
      // An item counts as a file when vO holds for folder.childCount.
      bool isFile = StringUtil.vO(attributes.Lf("folder.childCount"));
      // Only shared files get the "SharedWithMe/" prefix; shared folders keep the plain path built
      // above.
      if (sharedItems && isFile) {
        path = "SharedWithMe/" + path;
      }
      // A date that vO rejects is parsed, and -1 marks a missing date.
      long modified = !StringUtil.vO(attributes.Lf("lastModifiedDateTime")) ? DateTimeParser.q(attributes.Lf("lastModifiedDateTime")).Er() : -1L;
      long created = !StringUtil.vO(attributes.Lf("createdDateTime")) ? DateTimeParser.q(attributes.Lf("createdDateTime")).Er() : -1L;
      RemoteItem item = new RemoteItem(EntryKind.ONEDRIVE,path,name,isFile,modified,created);
      item.AddAttribute("DriveId", driveId);
      item.AddAttribute("ResourceId", attributes.Lf("id"));
      if (sharedItems) {
        item.AddAttribute("IsSharedResource", "true");
      }
      this.items.Add(item);
    }

    public RecordList2<RemoteItem> GetItems() {
      RecordList2<RemoteItem> result = items;
      return result;
    }
  }
}
/// <summary>
/// Routes each interface method to a method of the same name and parameter types on the wrapped
/// object's runtime type. Subclasses hook every call by overriding InvokeTarget alone.
/// </summary>
internal abstract class ReflectiveStorageProxy : IPool, IResettable {
  IPool target = null;

  public ReflectiveStorageProxy( IPool target) {
    this.target = target;
  }

  public static IPool AsProvider( ReflectiveStorageProxy proxy) {
    IPool provider = proxy;
    return provider;
  }

  /// <summary>
  /// Reflection wraps the target's exceptions in TargetInvocationException; the inner exception is
  /// rethrown so callers and subclasses see the target's own exception type.
  /// </summary>
  public virtual object InvokeTarget( object method,params object[] args) {
    try {
      return ((System.Reflection.MethodInfo)method).Invoke(target, args);
    }
    catch (System.Reflection.TargetInvocationException ex) {
      System.Exception inner = ex.InnerException;
      if (inner != null) {
        throw inner;
      }
      throw;
    }
  }

  /// <summary>
  /// GetCurrentMethod returns this interface method, so FindTargetMethod looks up the same
  /// signature on the target.
  /// </summary>
  public void Download( RemoteItem node) {
    InvokeTarget(FindTargetMethod(System.Reflection.MethodBase.GetCurrentMethod()), new object[] {node});
  }

  public FilteredNodeList List( RemoteItem node) {
    FilteredNodeList items = (FilteredNodeList)InvokeTarget(FindTargetMethod(System.Reflection.MethodBase.GetCurrentMethod()),new object[] {node});
    return items;
  }

  public void Flush() {
    InvokeTarget(FindTargetMethod(System.Reflection.MethodBase.GetCurrentMethod()), new object[0]);
  }

  public bool Exists( RemoteItem node) {
    bool result = (bool)InvokeTarget(FindTargetMethod(System.Reflection.MethodBase.GetCurrentMethod()),new object[] {node});
    return result;
  }

  public void Copy( RemoteItem source,RemoteItem destination) {
    InvokeTarget(FindTargetMethod(System.Reflection.MethodBase.GetCurrentMethod()),new object[] {source,destination});
  }

  public void Move( RemoteItem source,RemoteItem destination) {
    InvokeTarget(FindTargetMethod(System.Reflection.MethodBase.GetCurrentMethod()),new object[] {source,destination});
  }

  public void Upload( RemoteItem node,DataStream data) {
    InvokeTarget(FindTargetMethod(System.Reflection.MethodBase.GetCurrentMethod()),new object[] {node,data});
  }

  public void ClearValue() {
    InvokeTarget(FindTargetMethod(System.Reflection.MethodBase.GetCurrentMethod()), new object[0]);
  }

  /// <summary>
  /// Matching needs exact parameter types, so a target method with the same name but different
  /// parameters is not found.
  /// </summary>
  System.Reflection.MethodInfo FindTargetMethod( System.Reflection.MethodBase method) {
    System.Reflection.ParameterInfo[] parameters = method.GetParameters();
    System.Type[] types = new System.Type[parameters.Length];
    for (int i = 0; i < parameters.Length; i++) {
      types[i] = parameters[i].ParameterType;
    }
    return target.GetType().GetMethod(method.Name,types);
  }
}
/// <summary>
/// A list that filters files as they are added when filterFiles is set; folders, and every item
/// when the flag is false, are added without checks.
/// </summary>
internal class FilteredNodeList : RecordList2<RemoteItem> {
  readonly RecordList2<FilterRule> includeRules;
  readonly RecordList2<FilterRule> excludeRules;
  readonly bool filterFiles;

  public FilteredNodeList( RecordList2<FilterRule> includeRules,RecordList2<FilterRule> excludeRules,bool filterFiles) {
    this.includeRules = includeRules;
    this.excludeRules = excludeRules;
    this.filterFiles = filterFiles;
  }

  public override void Add( RemoteItem item) {
    if (filterFiles && item.IsFile()) {
      // A file is kept only when it matches no exclude rule and at least one include rule. With
      // filtering on and no include rules, Matches returns false and every file is dropped.
      if (!Matches(item,excludeRules) && Matches(item,includeRules)) {
        base.Add(item);
      }
    }
    else {
      base.Add(item);
    }
  }

  /// <summary>
  /// Nothing is done for an empty list; each item goes through the filtering Add.
  /// </summary>
  public void AddAll( RecordList2<RemoteItem> items) {
    if (items.Length() > 0) {
      ItemEnumerator<RemoteItem> enumerator = items.CreateEnumerator();
      try {
        while (enumerator.MoveNext()) {
          Add(enumerator.Current);
        }
      }
      finally {
        if (enumerator != null) {
          ((System.IDisposable)enumerator).Dispose();
        }
      }
    }
  }

  /// <summary>
  /// Rules with isNameRule set are date rules here: each one must pass, and the first failure
  /// returns false. The other rules are name patterns, where any single match is enough. Missing
  /// dates skip the date test.
  /// </summary>
  bool Matches( RemoteItem item,RecordList2<FilterRule> rules) {
    if (rules == null || rules.Length() == 0) {
      return false;
    }
    // dateMatched stays true when an item has no date for a rule, so such rules pass.
    bool dateMatched = true;
    bool nameMatched = false;
    bool hasNameRule = false;
    ItemEnumerator<FilterRule> enumerator = rules.CreateEnumerator();
    try {
      while (enumerator.MoveNext()) {
        FilterRule rule = enumerator.Current;
        // The date comes from GetTimestamp for CreatedDate fields and from GetSize for
        // ModifiedDate fields, and -1 means the value is absent.
        if (rule.isNameRule) {
          DateTimeParser itemDate = null;
          if (rule.fieldName.StartsWith("CreatedDate") && item.GetTimestamp() != -1) {
            itemDate = DateTimeParser.d(item.GetTimestamp(),true);
          }
          else if (rule.fieldName.StartsWith("ModifiedDate") && item.GetSize() != -1) {
            itemDate = DateTimeParser.d(item.GetSize(),true);
          }
          if (itemDate != null) {
            ComparisonKind op = rule.filterOperator;
            DateTimeParser limit = (DateTimeParser)rule.filterValue;
            // Each operator becomes a test on the result of x: >= 0, == 1, < 0 and <= 0 for the
            // four operators.
            if (op == ComparisonKind.EQUAL_TO_OR_GREATER_THAN) {
              dateMatched = itemDate.x(limit) >= 0;
            }
            else if (op == ComparisonKind.GREATER_THAN) {
              dateMatched = itemDate.x(limit) == 1;
            }
            else if (op == ComparisonKind.LESS_THAN) {
              dateMatched = itemDate.x(limit) < 0;
            }
            else if (op == ComparisonKind.EQUAL_TO_OR_LESS_THAN) {
              dateMatched = itemDate.x(limit) <= 0;
            }
          }
          if (!dateMatched) {
            return false;
          }
          continue;
        }
        hasNameRule = true;
        string pattern = (string)rule.filterValue;
        // Once one pattern matched, the remaining pattern rules are skipped, but date rules after
        // it are still checked.
        if (nameMatched) {
          continue;
        }
        // NOEXT, compared through StringUtil.tA, matches names containing no dot.
        if (StringUtil.tA(pattern,"NOEXT")) {
          nameMatched = item.GetFileName().IndexOf('.') == -1;
        }
        // Each pattern is tried as given and then in a widened form: "txt" and ".txt" both become
        // "*.txt", while a pattern starting with '*' is unchanged.
        nameMatched |= StringUtil.rJ(pattern,item.GetFileName());
        string wildcard = pattern;
        if ((wildcard != null) && (wildcard.Length > 0)) {
          char first = wildcard[0];
          if (first == '.') {
            wildcard = "*" + wildcard;
          }
          else if (first != '*') {
            wildcard = "*." + wildcard;
          }
        }
        nameMatched |= StringUtil.rJ(wildcard,item.GetFileName());
      }
    }
    finally {
      if (enumerator != null) {
        ((System.IDisposable)enumerator).Dispose();
      }
    }
    // When the only rules were date rules that all passed, the item matches.
    return hasNameRule ? nameMatched : true;
  }
}
/// <summary>
/// One include or exclude condition; for a date rule, filterValue must hold a DateTimeParser, and
/// for a pattern rule, a string.
/// </summary>
internal class FilterRule {
  public bool isNameRule = false;
  public object filterValue = null;
  public ComparisonKind filterOperator;
  public string fieldName = null;
}
/// <summary>
/// Retries a wrapped provider's calls that fail with ParseErrorDetails, waiting between attempts.
/// Fatal errors, and failures after data already reached the handler, are not retried.
/// </summary>
internal class RetryingStorageProxy : ReflectiveStorageProxy {
  ConnectionSettings4 settings = null;
  ConnectionContext connection = null;
  ConnectionHandler2 handler = null;
  int attempt = 0;
  int waitTime = 0;
  int maxRetries = 0;
  bool skipSleep = false;
  /// <summary>
  /// The first failure since the last success, kept across calls and used for the final error
  /// message.
  /// </summary>
  System.Exception firstError = null;

  public RetryingStorageProxy( IPool inner,ConnectionSettings4 settings,ConnectionHandler2 handler) : base(inner) {
    this.settings = settings;
    connection = settings.p();
    this.handler = handler;
    // With test file settings present, the waits between retries are skipped.
    skipSleep = ConnectionHelper.HasTestFileSettings(settings.bq());
  }

  void ResetRetryState() {
    attempt = 0;
    if (connection != null) {
      waitTime = RetryingExecutor.GetRetryWaitTime(connection);
      maxRetries = RetryingExecutor.GetMaxRetries(connection);
    }
    else {
      // Without a connection, the defaults are a 2000 ms wait and 4 attempts.
      waitTime = 2000;
      maxRetries = 4;
    }
  }

  /// <summary>
  /// Example with the defaults and errors whose GetLength is negative: the call runs 4 times,
  /// sleeping 2000, 4000 and 8000 ms between runs, then throws. A positive GetLength replaces the
  /// wait, and zero keeps it unchanged.
  /// </summary>
  public override object InvokeTarget( object method,params object[] args) {
    ResetRetryState();
    do {
      // The handler's byte count is sampled before each attempt so progress made by a failed
      // attempt can be detected.
      long bytesBefore = handler.TakeTotalBytes();
      ParseErrorDetails error;
      try {
        object result = base.InvokeTarget(method,args);
        firstError = null;
        return result;
      }
      catch (System.Exception ex) {
        // A FatalException found in ex by StringUtil.Ct stops retrying at once, as does an
        // exception with no ParseErrorDetails found in it.
        System.Exception inner = StringUtil.Ct(ex,typeof(FatalException));
        if (inner != null) {
          throw ErrorMapper.ToWebException(ex);
        }
        inner = StringUtil.Ct(ex,typeof(ParseErrorDetails));
        if (inner == null) {
          throw ErrorMapper.ToWebException(ex);
        }
        error = (ParseErrorDetails)inner;
        if (firstError == null) {
          firstError = error;
        }
        // CheckRetryable throws when a retry would resend data the handler already received.
        CheckRetryable(error);
        if (handler.closing) {
          throw error;
        }
        long bytesAfter = handler.TakeTotalBytes();
        if (bytesAfter > bytesBefore) {
          // When the failed attempt still delivered bytes, the whole call restarts through a fresh
          // InvokeTarget, which resets the attempt count and wait time; firstError is kept.
          return InvokeTarget(method,args);
        }
      }
      // The limit is checked before sleeping, so no wait follows the last attempt.
      attempt++;
      if (RetriesExhausted()) {
        break;
      }
      if (error.GetLength() > 0) {
        waitTime = error.GetLength();
      }
      if (!skipSleep) {
        System.Threading.Thread.Sleep(waitTime);
      }
      // The wait doubles only after it was used, and only when the error gives a negative length.
      if (error.GetLength() < 0) {
        waitTime *= 2;
      }
      if (connection != null) {
        string format = "Retrying the request attempt number [{0}] after finding error: {1}";
        object[] values = {attempt,StringUtil.xB(error)};
        string message = LocalizedMessages2.Format(format,values);
        connection.WriteLog(2,LogEntry.InfoConnectionLog,message,new object[0]);
      }
    }
    while (RetriesExhausted() == false);
    // Reached once the attempts run out; the "500" error carries the first failure rather than the
    // last one.
    throw new DetailedException("500",StringUtil.xB(firstError));
  }

  bool RetriesExhausted() {
    return attempt >= maxRetries;
  }

  /// <summary>
  /// For CSV, XML or JSON providers, partial data on anything other than a Salesforce report turns
  /// the error into a "500" DetailedException. Otherwise partial data with an open response stream
  /// rethrows the original error.
  /// </summary>
  void CheckRetryable( ParseErrorDetails error) {
    string provider = DriverConfig.ProviderName;
    EntryKind kind = settings.I();
    bool isTextFormat = StringUtil.tg(new string[] {"CSV","XML","JSON"},provider,true);
    bool isReport = kind == EntryKind.SALESFORCE_REPORT;
    bool hasData = handler.TakeTotalBytes() != 0;
    if (isTextFormat && !isReport && hasData) {
      throw new DetailedException("500",StringUtil.xB(error));
    }
    if (!isReport && hasData && handler.GetResponseStream() != null) {
      throw error;
    }
  }
}
/// <summary>
/// Configures an S3 client connection from connection settings: the endpoint, encryption, forwarded
/// properties, credentials, and then proxy, firewall and SSL settings. Request logging and
/// certificate checks are routed to attached sinks.
/// </summary>
internal class S3Connection : LegacyStorageClient, ConnectionConfigurator.IFirewallSettings, ConnectionConfigurator.IProxySettings, ConnectionConfigurator.ISslSettings, ConnectionConfigurator.ISettingsSink {
  Logger logger = null;
  CertificateVerifier certificateVerifier = null;
  ConnectionSettings4 settings = null;
  RecordList2<string> sensitiveParams = null;

  public S3Connection( ConnectionSettings4 settings) : this(settings,false) {}

  /// <summary>
  /// The order matters: the endpoint and fixed options are sent first, the forwarded properties
  /// after them, and security, proxy, firewall and SSL settings last. With forUpload set, the
  /// server-side encryption options for uploads are applied.
  /// </summary>
  public S3Connection( ConnectionSettings4 settings,bool forUpload) {
    this.headerSink = null;
    this.settings = settings;
    logger = settings.bU();
    certificateVerifier = new CertificateVerifier(this,settings);
    sensitiveParams = ConnectionConfigurator.BuildSensitiveParams(settings);
    ConfigureEndpoint(settings);
    string encryption = settings.n("ServerSideEncryption","");
    // Sends a fixed user agent, redirect following, the keep-alive flag (true is passed as the
    // fallback to tX) and SimpleUploadLimit=-1.
    SendCommand("UserAgent=EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip");
    SendCommand("FollowRedirects=1");
    SendCommand("KeepAlive=" + StringUtil.vI(StringUtil.tX(settings.x("UseHTTPKeepAlive"),true)));
    SendCommand("SimpleUploadLimit=-1");
    if (forUpload) {
      // The encryption choice is matched through StringUtil.tA: S3-managed keys need one option,
      // while KMS keys add four request headers.
      if (StringUtil.tA(encryption,"S3-Managed Keys")) {
        SendCommand("UseServerSideEncryption=true");
      }
      else if (StringUtil.tA(encryption,"Key Management Service Keys")) {
        AddHeader("x-amz-server-side-encryption","aws:kms");
        AddHeader("x-amz-server-side-encryption-aws-kms-key-id",settings.x("SSEKey"));
        AddHeader("x-amz-server-side-encryption-aws-bucket-key-enabled",settings.x("SSEEnableS3BucketKeys"));
        AddHeader("x-amz-server-side-encryption-context",settings.x("SSEContext"));
      }
    }
    ItemEnumerator<string> properties = settings.C().CreateEnumerator();
    try {
      while (properties.MoveNext()) {
        string property = properties.Current;
        // Every setting name not in the excluded list goes out as "Name=value"; credential, path
        // and URL settings are left out of this loop.
        if (IsForwardedProperty(property)) {
          SendCommand(property + "=" + settings.d(property,""));
        }
      }
    }
    finally {
      if (properties != null) {
        ((System.IDisposable)properties).Dispose();
      }
    }
    // The timeout setting uses 60 as its fallback.
    SetIdleTimeout(settings.m("Timeout",60));
    SetAccessKey(settings.I("AccessKey"));
    SetServiceName(settings.I("SecretKey"));
    SetSecretKey(settings.j("BucketName"));
    CopySetting("Region","Region");
    CopySetting("SecurityToken","SessionToken");
    CopySetting("UseVirtualHosting","UseVirtualHosting");
    if (StringUtil.g()) {
      StringUtil.rA(settings.bq(),null);
      SendCommand("UsePlatformHTTPClient=true");
    }
    if (!StringUtil.vO(settings.I("EncryptionPassword"))) {
      SetSessionToken(settings.I("EncryptionPassword"));
    }
    ClientOptionsBuilder.ApplyAccessPolicy(settings.bq(),this);
    ConnectionConfigurator.ConfigureInternalSecurity(this,settings);
    ConnectionConfigurator.ConfigureProxy(this,settings);
    ConnectionConfigurator.ConfigureFirewall(this,settings);
    ConnectionConfigurator.ConfigureSsl(this,settings);
  }

  IHeaderSink headerSink = null;

  public void AttachLogSink( object sink) {
    this.headerSink = (IHeaderSink)sink;
    SetCallbacks((IJournalWriter)this.headerSink);
  }

  /// <summary>
  /// Request log lines go to the attached header sink when one exists; otherwise they go to
  /// ConnectionConfigurator.LogRequest together with sensitiveParams.
  /// </summary>
  public override void NotifyTriple( int code,string name,string value) {
    if (headerSink != null) {
      this.headerSink.k(code,name,value);
    }
    else {
      ConnectionConfigurator.LogRequest(settings,sensitiveParams,logger,code,name,value);
    }
  }

  /// <summary>
  /// The certificate decision is delegated to the CertificateVerifier, which receives the accept
  /// array to fill.
  /// </summary>
  public override void OnEnvelope( byte[] certEncoded,string certSubject,string certIssuer,string status,bool[] accept) {
    this.certificateVerifier.Verify(certEncoded,certSubject,certIssuer,status,accept);
  }

  /// <summary>
  /// The URL comes from StorageBaseURL, with CustomURL passed as the second argument to tQ.
  /// S3-compatible storage sends it only when vO rejects it, AWS sends it always, and redirects are
  /// followed only for https URLs.
  /// </summary>
  void ConfigureEndpoint( ConnectionSettings4 settings) {
    string url = StringUtil.tQ(settings.I("StorageBaseURL"),settings.I("CustomURL"));
    if (settings.I() == EntryKind.S3_COMPAT_STORAGE) {
      SetProviderType(0);
      if (!StringUtil.vO(url)) {
        SendCommand("URL=" + url);
        SetFollowRedirects(url.StartsWith("https://"));
      }
    }
    else if (settings.I() == EntryKind.S3_AWS) {
      SetProviderType(255);
      SendCommand("URL=" + url);
      SetFollowRedirects(url.StartsWith("https://"));
      // Sends the vO result for the region setting as the AutoDetectSigningRegion value.
      SendCommand("AutoDetectSigningRegion=" + StringUtil.vO(settings.x("region")));
    }
    else if (settings.I() == EntryKind.S3_STORAGEGRID) {
      SetProviderType(3);
    }
    else if (settings.I() == EntryKind.S3_COMPAT_ORACLE) {
      SetProviderType(8);
      SendCommand("OracleNamespace=" + settings.I("OracleNamespace"));
    }
    else if (settings.I() == EntryKind.S3_COMPAT_BACKBLAZE) {
      SetProviderType(7);
    }
  }

  /// <summary>
  /// Sends "option=value" only when vO rejects the setting's value.
  /// </summary>
  void CopySetting( string property,string option) {
    string value = settings.I(property);
    if (!StringUtil.vO(value)) {
      SendCommand(option + "=" + value);
    }
  }

  /// <summary>
  /// When vO holds for the value, no header line is added; otherwise the line is joined to the
  /// existing text with "\r\n" when that text is not empty.
  /// </summary>
  void AddHeader( string name,string value) {
    if (!StringUtil.vO(value)) {
      SqlBuilder headers = new SqlBuilder(this.GetResponseText());
      if (headers.I() > 0) {
        headers.NM("\r\n");
      }
      _ = headers.NM(name).NM(": ").NM(value);
      SetBucketName(headers.ToString());
    }
  }

  bool IsForwardedProperty( string property) {
    string[] excluded = {"AccessKey","SecretKey","RemotePath","User","Password","URL","BucketName","StorageBaseURL","RemoteFile"};
    return !StringUtil.tg(excluded,property,true);
  }
}
/// <summary>
/// Splits a source stream into parts and uploads them concurrently on a WorkerPool, then waits for
/// every part before the finishing call.
/// </summary>
internal sealed class S3ConcurrentUploadManager {
  private ConnectionSettings4 settings = null;

  public S3ConcurrentUploadManager( ConnectionSettings4 settings) {
    this.settings = settings;
  }

  public void Upload( string remotePath,DataStream source) {
    // The size in MB comes from the settings, with 10 as the innermost fallback; 10 MB gives 10 *
    // 1024 * 1024 = 10,485,760 bytes per part, and values below 5 throw.
    int chunkSizeMb = StringUtil.tk(settings.I("ChunkSize"),StringUtil.tk(settings.x("ChunkSize"),10));
    if (chunkSizeMb < 5) {
      throw new DetailedException("S3ConcurrentUploadManager","The ChunkSize should be at least 5 MB.");
    }
    int chunkSize = chunkSizeMb * 1024 * 1024;
    S3Connection connection = new S3Connection(settings,true);
    // The value returned for remotePath serves as the upload id for every part and for the
    // finishing call.
    string uploadId = connection.GetLabel(remotePath);
    int partNumber = 0;
    UploadPartCounter counter = new UploadPartCounter();
    WorkerPool pool = new WorkerPool(counter,StringUtil.tk(settings.x("MaxThreads"),5));
    try {
      while (true) {
        // A new buffer is used for each part because queued jobs keep their array until they run.
        byte[] buffer = new byte[chunkSize];
        int read = StringUtil.E(source,buffer);
        if (read > 0) {
          // A short read is copied into an array of exactly that length, so the last part carries
          // no trailing zero bytes.
          if (read != chunkSize) {
            ByteBuilder part = new ByteBuilder();
            part.AppendBytes(buffer,0,read);
            buffer = part.ToArray();
          }
          // Part numbers start at 1 and increase with each enqueued part.
          pool.Enqueue(new S3UploadPartJob(++partNumber,remotePath,uploadId,buffer,settings));
        }
        else {
          // After the last part is queued, this polls until the completed count reaches the number
          // of parts; each pass calls rX on syncRoot with 20 while holding its lock. For an empty
          // source it runs once with zero parts.
          do {
            lock (syncRoot) {
              StringUtil.rX(syncRoot,20);
            }
          }
          while (counter.GetCompletedCount() < partNumber);
          // Only the most recent failure is reported, and the finishing call is skipped.
          if (counter.GetLastException() != null) {
            throw new DetailedException("S3ConcurrentUploadManager",StringUtil.xB(counter.GetLastException()));
          }
          connection = new S3Connection(settings);
          connection.SetParameter(remotePath,uploadId);
          break;
        }
      }
    }
    finally {
      // The pool is shut down on both success and error.
      pool.Shutdown();
    }
  }
  /// <summary>
  /// Static, so every manager in the process locks the same object.
  /// </summary>
  static object syncRoot = new object();
}
/// <summary>
/// Uploads one part on its own connection built without the upload flag, then disposes that
/// connection even when the upload throws.
/// </summary>
internal sealed class S3UploadPartJob : IErrorSink {
    int partNumber = 0;
    readonly byte[] data = null;
    readonly string remotePath = null;
    readonly string uploadId = null;
    ConnectionSettings4 settings = null;

    public S3UploadPartJob(int partNumber,string remotePath,string uploadId,byte[] data,ConnectionSettings4 settings) {
      this.partNumber = partNumber;
      this.data = data;
      this.remotePath = remotePath;
      this.uploadId = uploadId;
      this.settings = settings;
    }

    public void Run( IValueHolder state) {
      S3Connection connection = new S3Connection(settings);
      try {
        connection.SetPayload(data);
        connection.SetServiceUrl(ClientOptionsBuilder.GetContentType(remotePath,settings.I("ExtensionMap")));
        connection.SetEntry(remotePath,partNumber,uploadId);
      }
      finally {
        if (connection != null) {
          ((System.IDisposable)connection).Dispose();
        }
      }
    }

    /// <summary>
    /// Names the job after its part number, for example "S3UploadPartJob-3".
    /// </summary>
    public string GetJobName() {
      string name = "S3UploadPartJob-" + partNumber;
      return name;
    }
  }
/// <summary>
/// Counts finished jobs for the upload manager's wait loop. Failures count as finished too, so the
/// wait ends even when parts fail.
/// </summary>
internal sealed class UploadPartCounter : ISessionLog {
  int completedCount = 0;
  System.Exception lastException = null;

  public void OnQueued( IValueHolder job) {}

  public void OnStarted( IValueHolder job) {}

  public void OnFinished( IValueHolder job) {}

  public void OnStarted( IValueHolder job,IErrorSink task) {}

  /// <summary>
  /// The increment is atomic because jobs finish on pool threads.
  /// </summary>
  public void OnFinished( IValueHolder job,IErrorSink task) {
    System.Threading.Interlocked.Increment(ref completedCount);
  }

  /// <summary>
  /// Each failure overwrites lastException, so only the latest one is kept.
  /// </summary>
  public void OnFailed( IValueHolder job,IErrorSink task,System.Exception error) {
    System.Threading.Interlocked.Increment(ref completedCount);
    lastException = error;
  }

  public System.Exception GetLastException() {
    System.Exception error = lastException;
    return error;
  }

  public int GetCompletedCount() {
    int count = completedCount;
    return count;
  }
}
}
