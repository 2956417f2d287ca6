/*
 * Serves SharePoint through Microsoft Graph REST calls, using a bearer token from settings. Each
 * operation first resolves a base drive URL with GetBaseUrl, which caches it in shared settings
 * state and may look up a site id and a named drive. BuildItemPath then turns item paths into
 * "root:" segments. Listings follow odata.nextLink pages, feeding rows to small St readers that
 * collect items, the site id or a drive id. Fr and Fu keep their last ct request, so Bk and yI can
 * act on it.
 */
namespace rxo220u {
  internal class SIu:SMQ, IX {
    private readonly Seh settings;
    private readonly SeV progress;
    private ct request;
    private bool useCustomDrive;
    public SIu(Seh settings,SeV progress):base() {
      this.settings=settings;
      this.progress=progress;
      bool check=this.settings==null;
      if (!check) {
        cOA options=this.settings.j();
        // Graph errors are read from /json/error/message and /json/error/code.
        string[] messagePaths=new string[]{"/json/error/message"};
        string[] codePaths=new string[]{"/json/error/code"};
        pO.fX(options,messagePaths,codePaths);
        // The custom-drive flag comes from the shared cache, so a value stored there by GetBaseUrl
        // makes later instances split the first path segment off as a drive name.
        useCustomDrive=pO.QH((string)IV.mV(this.settings.K().ON(),"SharepointBaseUrlPointsToCustomDrive"),false);
      }
    }
    public void Fr(SeS file) {
      SB http=new SB(settings.j());
      this.request=new ct(http);
      http.dI("Bearer "+settings.K("token"));
      http.ly(10000000);
      http.dW("application/");
      // The base URL is resolved before the item path because GetBaseUrl may set useCustomDrive,
      // which changes how PathParts splits the path.
      string baseUrl=this.GetBaseUrl(file.S());
      string itemPath=new SIu.PathParts(file.S(),useCustomDrive).Split().ItemPath();
      http.lx(baseUrl+this.BuildItemPath(itemPath)+":/content");
      this.request.d((cl)progress);
      this.request.q();
    }
    public SIl Fv(SeS folder) {
      SIl files=this.R(folder.S());
      return files;
    }
    public void Bk() {
      bool check=progress==null;
      if (!check) {
        progress.w();
      }
      // Bk and yI only touch a request once Fr or Fu has created one.
      check=this.request==null;
      if (!check) {
        this.request.l();
      }
    }
    public bool Fu(SeS file) {
      try {
        SB http=new SB(settings.j());
        http.dI("Bearer "+settings.K("token"));
        string baseUrl=this.GetBaseUrl(file.S());
        string itemPath=new SIu.PathParts(file.S(),useCustomDrive).Split().ItemPath();
        http.lx(baseUrl+this.BuildItemPath(itemPath));
        this.request=new ct(http);
        this.request.w();
        // Existence is decided by Sen.j on the request's C() value. Any exception is logged and
        // gives false.
        return Sen.j(this.request.C());
      }
      catch(System.Exception ex) {
        Sen.E(settings.R(),ex);
        return false;
      }
    }
    public void NP(SeS source,SeS target) {
      throw new pS("The 'COPY' operation is not supported for this storage.");
    }
    public void NQ(SeS source,SeS target) {
      throw new pS("The 'MOVE' operation is not supported for this storage.");
    }
    public void Ng(SeS file,cIZ data) {
      throw new pS("The 'UPLOAD' operation is not supported for this storage.");
    }
    public void yI() {
      bool check=progress==null;
      if (!check) {
        progress.O();
      }
      check=this.request==null;
      if (!check) {
        this.request.j();
      }
    }
    public SIl R(string path) {
      ckS url=new ckS().Mg(this.GetBaseUrl(path));
      SIu.PathParts parts=new SIu.PathParts(path,useCustomDrive).Split();
      // With an empty item path, such as a bare drive name in custom-drive mode, the listing
      // starts at "root/children".
      bool check=pO.YF(parts.ItemPath());
      if (!check) {
        url.Mg(this.BuildItemPath(parts.ItemPath()));
        url.Mg(":/children");
      }
      else {
        url.Mg("root/children");
      }
      SIu.ItemReader reader=new SIu.ItemReader(path,settings);
      string nextUrl=url.ToString();
      // Pages are fetched while a next link comes back, and every page feeds the same reader.
      while (!pO.YF(nextUrl)) {
        nextUrl=this.FetchPage(nextUrl,"/json/value",reader);
      }
      SIl files=reader.Items();
      return files;
    }
    private string BuildItemPath(string path) {
      ckS result=new ckS().Mg("root:");
      // Segments come from the lowercased path. Empty segments are skipped, and a first segment
      // equal to "documents" is omitted, so "Documents/x" and "x" build the same path.
      string[] segments=pO.bE(path.ToLower(),"/");
      for(int index=0;index<segments.Length;index++) {
        bool skip=pO.YF(segments[index]);
        if (!skip) {
          skip=((index==0) && segments[0].Equals("documents"));
          if (!skip) {
            result.Mg("/").Mg(pO.Yj(segments[index]));
          }
        }
      }
      string itemPath=result.ToString();
      return itemPath;
    }
    private string GetBaseUrl(string path) {
      JJu cache=settings.K().ON();
      // The cached URL is read without locking first. Under the lock it is checked again through
      // settings.x(), so concurrent callers normally resolve the URL only once.
      string baseUrl=(string)(SVd.O(cache,"base_sp_resource_url"));
      bool check=pO.YF(baseUrl);
      if (!check) {
        return baseUrl;
      }
      lock(cache) {
        baseUrl=(string)(SVd.w(settings.x(),"base_sp_resource_url"));
        check=pO.YF(baseUrl);
        if (!check) {
          return baseUrl;
        }
        string storageUrl=this.settings.K("StorageBaseURL");
        check=pO.YF(storageUrl);
        // With no StorageBaseURL, the user's default drive endpoint is used and no site lookup
        // happens.
        if (check) {
          baseUrl="https://graph.microsoft.com/v1.0/drive/";
        }
        else {
          string siteTemplate="https://graph.microsoft.com/v1.0/sites/{0}:/{1}";
          string host=pO.br(storageUrl,false);
          // The host and the text after it are taken from StorageBaseURL, a leading slash is
          // dropped, and both fill the sites/{0}:/{1} template.
          string sitePath=cuZ.l(storageUrl,storageUrl.IndexOf(host)+host.Length);
          check=sitePath.StartsWith("/");
          if (check) {
            sitePath=cuZ.l(sitePath,1);
          }
          string siteUrl=pO.rr(siteTemplate,new string[]{host,sitePath});
          SIu.SiteReader site=new SIu.SiteReader();
          this.FetchPage(siteUrl,"/json/",site);
          check=pO.YF(site.SiteId());
          if (!check) {
            baseUrl="https://graph.microsoft.com/v1.0/sites/"+site.SiteId()+"/drives/";
          }
          else {
            throw new Af("500","Internal error. Unable to find Site Id");
          }
          // The first path segment is treated as a drive name. If a drive with that name exists,
          // its id is appended and custom-drive mode is switched on, both here and in the shared
          // cache. Otherwise the site's default drive is used.
          SIu.DriveFinder drive=new SIu.DriveFinder(new SIu.PathParts(path,true).Split().DriveName());
          this.FetchPage(baseUrl,"/json/value",drive);
          check=pO.YF(drive.DriveId());
          if (!check) {
            this.useCustomDrive=true;
            IV.R(this.settings.K().ON(),"SharepointBaseUrlPointsToCustomDrive","true");
            baseUrl=baseUrl+drive.DriveId()+"/";
          }
          else {
            baseUrl="https://graph.microsoft.com/v1.0/sites/"+site.SiteId()+"/drive/";
          }
        }
        // The resolved URL is stored so later calls sharing this settings state skip the lookups.
        SVd.R(settings.x(),"base_sp_resource_url",(object)baseUrl);
        return baseUrl;
      }
    }
    private string FetchPage(string url,string rowPath,St reader) {
      SB http=new SB(settings.j());
      http.lx(url);
      http.dI("Bearer "+settings.j().MH("token"));
      http.x("application/json");
      http.dW("application/json");
      string response=new SW().E(new ct(http),"GET");
      Wc parser=new Wc(settings.x());
      // The nextLink value is returned through parser.w() as the next URL. Rows found under
      // rowPath are passed to reader.
      parser.C("/json/[@odata.nextLink]");
      parser.b(false);
      parser.h(rowPath);
      parser.i(reader);
      parser.d(response);
      string nextUrl=parser.w();
      return nextUrl;
    }
    public static Sec[] q() {
      Sec[] kinds=new Sec[]{Sec.SharePointREST};
      return kinds;
    }
    private sealed class PathParts {
      private readonly string path;
      private readonly bool splitDrive;
      private string driveName="";
      private string itemPath="";
      private char separator='/';
      public string DriveName() {
        string value=driveName;
        return value;
      }
      public string ItemPath() {
        string value=itemPath;
        return value;
      }
      public PathParts(string path,bool splitDrive):base() {
        this.path=path;
        this.splitDrive=splitDrive;
      }
      public SIu.PathParts Split() {
        SIu.PathParts result;
        // With splitDrive, the text before the first separator becomes the drive name and the rest
        // the item path. A path without a separator is all drive name, with an empty item path.
        // Without splitDrive, the whole path is the item path.
        bool check=!splitDrive;
        if (!check) {
          check=path.IndexOf(separator)==-1;
          if (!check) {
            driveName=cuZ.m(path,0,path.IndexOf(separator));
            itemPath=cuZ.l(path,path.IndexOf(separator)+1);
          }
          else {
            driveName=path;
          }
        }
        else {
          itemPath=path;
        }
        result=this;
        return result;
      }
    }
    private sealed class ItemReader:St {
      private string prefix="";
      private readonly SIl items;
      public SIl Items() {
        SIl value=items;
        return value;
      }
      public ItemReader(string folder,Seh settings):base() {
        items=Sen.K(settings);
        bool check=pO.YF(folder);
        if (!check) {
          this.prefix=folder;
          check=this.prefix.EndsWith("/");
          if (!check) {
            this.prefix+="/";
          }
        }
      }
      public void sL(cef row) {
        cOA values=row.Jg();
        string name=values.MH("name");
        string path=this.prefix+name;
        // An item counts as a file when folder.childCount is empty. A missing date becomes -1.
        bool isFile=pO.YF(values.MH("folder.childCount"));
        long modified=!pO.YF(values.MH("lastmodifieddatetime"))?AG.w(values.MH("lastmodifieddatetime")).nb():-1L;
        long created=!pO.YF(values.MH("createdDateTime"))?AG.w(values.MH("createdDateTime")).nb():-1L;
        items.Add(new SeS(Sec.SharePointREST,path,name,isFile,modified,created));
      }
    }
    private sealed class SiteReader:St {
      private string siteId;
      public string SiteId() {
        string value=siteId;
        return value;
      }
      public void sL(cef row) {
        // Each row overwrites siteId; with the "/json/" row path, the site object supplies it.
        siteId=row.Jg().MH("id");
      }
    }
    private sealed class DriveFinder:St {
      private string driveId;
      private readonly string driveName;
      public DriveFinder(string driveName):base() {
        this.driveName=driveName;
      }
      public string DriveId() {
        string value=driveId;
        return value;
      }
      public void sL(cef row) {
        // Names are compared with pO.QN; if several drives match, the last one read wins.
        bool check=!pO.QN(row.Jg().MH("name"),this.driveName);
        if (!check) {
          driveId=row.Jg().MH("id");
        }
      }
    }
    public sealed class eS:SdV {
      public override void HQ(cef context) {
        cOA options=context.JZ();
        pO.KK(context.JQ(),options,false);
        // eS and eD both merge context values into options with pO.KK and pass a
        // GraphOAuthSettings built from them; eS hands it to E and eD to K.
        this.E(context,new SIu.GraphOAuthSettings(options));
      }
    }
    public sealed class eD:BravaNia {
      public override void HQ(cef context) {
        cOA options=context.JZ();
        pO.KK(context.JQ(),options,false);
        this.K(context,new SIu.GraphOAuthSettings(options));
      }
    }
    private sealed class GraphOAuthSettings:SdX {
      private readonly cOA options;
      public GraphOAuthSettings(cOA options):base() {
        this.options=options;
      }
      public override cOA Jt(cef context) {
        cOA result=this.l(context,this.options);
        // Each options object returned here is marked to use the callback flag.
        result.NI("UseEvdeFenCallback","true");
        cOA value=result;
        return value;
      }
      public override string cJ() {
        // The requested scope is the Graph resource root.
        string scope="https://graph.microsoft.com/";
        return scope;
      }
      public override string cF() {
        string value="APP_CREDENTIAL_PLACEHOLDER_1";
        return value;
      }
      public override string cc() {
        string value="APP_CREDENTIAL_PLACEHOLDER_2";
        return value;
      }
    }
  }
}
