/*
 * Implements the storage interface for OneDrive through Microsoft Graph requests, each authorised
 * with the token setting. A path starting with "SharedWithMe/" names an item shared with the user:
 * its first segment after that prefix is matched against the sharedWithMe listing to find a drive
 * ID, which GetItemURL then uses. Listings follow paged results, and EntryProcessor turns every
 * JSON item into an Ion carrying DriveId and ResourceId. The http field keeps the latest request
 * so ivE and Ya can act on it. Upload is refused.
 */
using System;

namespace EvdeFen.CSV {
  internal class IuW : Ita, Soe {

    private static readonly string meurl = "https://graph.microsoft.com/v1.0/me/drive/";

    private readonly Iod config;
    private readonly Ioh observer;
    private SaW http;

    public IuW(Iod config, Ioh observer) {
      this.config = config;
      this.observer = observer;
      if (this.config != null) {
        IlW jconfig = this.config.V();
        // Hands ShP.DF the JSON paths of the error message and code on config.V(). A null config
        // skips this step.
        ShP.DF(jconfig, new String[]{"/json/error/message"}, new String[] {"/json/error/code"});
      }
    }

    public void ivv(Ion entry) {
      // A shared path is resolved first, so the URL targets the drive that owns the item.
      entry = ResolveEntry(entry);
      Sbv ipr = new Sbv(this.config.V());
      this.http = new SaW(ipr);
      ipr.wj("Bearer " + this.config.l("token"));
      ipr.oL(10000000);
      // "/content" on the item URL addresses the file body, for example
      // .../me/drive/root:/docs/a.csv:/content.
      ipr.og(IuW.GetItemURL(entry) + "/content");
      // The observer is attached before A() starts the request.
      this.http.F(this.observer);
      this.http.A();
    }

    public IuZ ivi(Ion entry) {
      IuZ result = IoK.x(this.config);
      // Exactly "SharedWithMe" or "SharedWithMe/" returns only the shared listing.
      if (ShP.yW(entry.J(), "SharedWithMe") || ShP.yW(entry.J(), "SharedWithMe/")) {
        result.e(this.GetSharedEntries());
        return result;
      }
      // An empty path lists the shared items and then the drive root as well, so the top level
      // shows both.
      if (ShP.wL(entry.J())) {
        result.e(this.GetSharedEntries());
      }
      // A shared path without a DriveId is rewritten to the text after its first slash and given
      // the drive ID of its top folder. If no drive ID is found, an empty list is returned instead
      // of an error, unlike ResolveEntry.
      if (entry.J().StartsWith("SharedWithMe/") && ShP.wL(entry.e("DriveId"))) {
        entry = new Ion(IoF.ONEDRIVE, this.GetSharedResourceName(entry.J()));
        String driveId = this.GetDriveId(entry);
        entry.J("DriveId", driveId);
        entry.J("IsSharedResource", "true");
        if (ShP.wL(driveId)) {
          return IoK.x(this.config);
        }
        entry.J("DriveId", driveId);
        entry.J("IsSharedResource", "true");
      }
      result.e(this.GetEntries(entry));
      return result;
    }

    public void ivE() {
      if (this.observer != null) {
        this.observer.P();
      }
      // http stays null until a request method has run, so both teardown calls check it.
      if (this.http != null) {
        this.http.u();
      }
    }

    /// <summary>
    /// The result is IoK.W applied to m() after P() is sent on the item URL. Any exception,
    /// including an unknown shared drive from ResolveEntry, is logged and yields false.
    /// </summary>
    public bool ivL(Ion entry) {
      try {
        entry = this.ResolveEntry(entry);
        Sbv ipr = new Sbv(this.config.V());
        ipr.wj("Bearer " + this.config.l("token"));
        ipr.og(IuW.GetItemURL(entry));
        this.http = new SaW(ipr);
        this.http.P();
        return IoK.W(this.http.m());
      }
      catch (Exception e) {
        IoK.n(this.config.m(), e);
        return false;
      }
    }

    /// <summary>
    /// The body names the destination folder path, or "/" when the destination is empty, and keeps
    /// the source name from S(). It is sent to the item's /copy URL with o().
    /// </summary>
    public void hf(Ion source, Ion dest) {
      Sbv ipr = new Sbv(this.config.V());
      ipr.wj("Bearer " + this.config.l("token"));
      ipr.og(IuW.GetItemURL(source) + "/copy");
      ipr.wQ("application/json");
      SjY json = new SjY();
      json.J("/json/parentReference/path", ShP.wL(dest.J()) ? "/" : dest.J(), SjP<Sja>.dkh);
      json.J("/json/name", source.S(), SjP<Sja>.dkh);
      this.http = new SaW(ipr);
      this.http.T(json.ToString());
      this.http.o();
    }

    /// <summary>
    /// Same body as the copy, but it goes to the item URL itself and is sent with r().
    /// </summary>
    public void ht(Ion source, Ion dest) {
      Sbv ipr = new Sbv(this.config.V());
      ipr.wj("Bearer " + this.config.l("token"));
      ipr.og(IuW.GetItemURL(source));
      ipr.wQ("application/json");
      SjY json = new SjY();
      json.J("/json/parentReference/path", ShP.wL(dest.J()) ? "/" : dest.J(), SjP<Sja>.dkh);
      json.J("/json/name", source.S(), SjP<Sja>.dkh);
      this.http = new SaW(ipr);
      this.http.T(json.ToString());
      this.http.r();
    }

    public void hk(Ion entry, CoY data) {
      throw new Snh("The 'UPLOAD' operation is not supported for this storage.");
    }

    public void Ya() {
      if (this.observer != null) {
        this.observer.A();
      }
      if (this.http != null) {
        this.http.K();
      }
    }

    public static IoF[] P() {
      return (new IoF[]{IoF.ONEDRIVE});
    }

    /// <summary>
    /// A shared path whose drive ID can't be found throws Snh here. The rewritten entry gets no
    /// IsSharedResource mark, which only listing reads.
    /// </summary>
    private Ion ResolveEntry(Ion entry) {
      if (entry.J().StartsWith("SharedWithMe/") && ShP.wL(entry.e("DriveId"))) {
        entry = new Ion(IoF.ONEDRIVE, this.GetSharedResourceName(entry.J()));
        String driveId = this.GetDriveId(entry);
        if (ShP.wL(driveId)) {
          throw new Snh("Unable to find the drive ID of the shared resource: " + entry.J());
        }
        entry.J("DriveId", driveId);
      }
      return entry;
    }

    private eKe<Ion> GetEntries(Ion parent) {
      // Starts at the /children URL and keeps requesting while GetNextPage returns a next link.
      // The one processor collects the items from every page.
      String children = IuW.GetItemURL(parent) + "/children";
      IuW.EntryProcessor processor = new IuW.EntryProcessor(ShP.yO(parent.e("IsSharedResource"), false), parent.J());
      String nextPageURL = children;
      while (!ShP.wL(nextPageURL)) {
        nextPageURL = 
          IuW.GetNextPage(this.config, nextPageURL, "/json/value", (Sbo)processor);
      }
      return processor.u();
    }

    private eKe<Ion> GetSharedEntries() {
      // The parent is null, so shared items are named at the top level, with SharedWithMe/ added
      // only for items without a folder child count.
      String getSharedEntriesURL = IuW.meurl + "sharedWithMe";
      IuW.EntryProcessor processor = new IuW.EntryProcessor(true, null);
      String nextPageURL = getSharedEntriesURL;
      while (!ShP.wL(nextPageURL))
      {
        nextPageURL = 
          IuW.GetNextPage(this.config, nextPageURL, "/json/value", (Sbo)processor);
      }
      return processor.u();
    }

    /// <summary>
    /// Only the first path segment is matched, against the names in a freshly fetched shared
    /// listing. The first match wins, and no match returns null.
    /// </summary>
    private String GetDriveId(Ion entry) {
      String[] pathElements = ShP.uv(entry.J(), "/");
      String topFolderName = pathElements[0];
      eKe<Ion> entries = this.GetSharedEntries();
      String driveId = null;

      ICM<Ion> enumer = entries.l();
      try {
        while (enumer.MoveNext()) {
          Ion child = enumer.get_Current();
          if (ShP.yW(child.S(), topFolderName)) {
            driveId = child.e("DriveId");
            break;
          }
        }
      }
      finally {
        if (enumer != null) {
          ((IDisposable)enumer).Dispose();
        }
      }
      return driveId;
    }

    private static String GetNextPage(Iod config, String url, String erp, Sbo processor) {
      Sbv ipr = new Sbv(config.V());
      ipr.og(url);
      ipr.wj("Bearer " + config.V().jE("token"));
      ipr.x("application/json");
      ipr.wQ("application/json");
      String json = (new Sbn().e(new SaW(ipr), "GET"));
      SjM jspath = new SjM(config.F());
      jspath.I("/json/[@odata.nextLink]");
      jspath.l(false);
      jspath.g(erp);
      jspath.S(processor);
      jspath.J(json);
      String nextPageURL = jspath.o();
      return nextPageURL;
    }

    /// <summary>
    /// With both DriveId and ResourceId, the item is addressed by ID under its drive. With only a
    /// DriveId, it is addressed by path under that drive; otherwise, by path under /me/drive. An
    /// empty path means root, and "Docs/A.csv" on the user's drive gives
    /// .../me/drive/root:/docs/a.csv: once each segment passes through ShP.wU.
    /// </summary>
    private static String GetItemURL(Ion entry) {
      String url;
      String path = entry.J();
      if (ShP.wL(entry.e("DriveId")) || ShP.wL(entry.e("ResourceId"))) {
        if (ShP.wL(entry.e("DriveId"))) {
          url = meurl + (!ShP.wL(path) ? IuW.BuildRootPath(path) + ":" : "root");
        } else {
          url = 
            "https://graph.microsoft.com/v1.0/drives/" + entry.e("DriveId") + "/" + (!ShP.wL(path) ? IuW.BuildRootPath(path) + ":" : "root");
        }
      } else {
        url = 
          "https://graph.microsoft.com/v1.0/drives/" + entry.e("DriveId") + "/items/" + entry.e("ResourceId");
      }
      return url;
    }

    /// <summary>
    /// The whole path is lower-cased and empty segments are dropped, so "/Docs//Q1/" yields
    /// "root:/docs/q1" before encoding.
    /// </summary>
    private static String BuildRootPath(String path) {
      ICu sb = 
        (new ICu()).sw("root:");
      String[] names = ShP.uv(path.ToLower(), "/");
      foreach (String name in names) {
        if (!ShP.wL(name)) {
          sb.sw("/").sw(ShP.wU(name));
        }
      }
      String rootPath = sb.ToString();
      return rootPath;
    }

    /// <summary>
    /// Everything up to and including the first slash is dropped, so "SharedWithMe/Team/a.csv"
    /// gives "Team/a.csv". With no slash the index is -1 and the whole path is kept.
    /// </summary>
    private String GetSharedResourceName(String path) {
      String sharedresourcename = 
        ICY.J(path, ((path.IndexOf("/") + 1)));
      return sharedresourcename;
    }
    /// <summary>
    /// NG is called once per JSON item and appends one Ion in arrival order. parentPath always ends
    /// in "/"; null or empty becomes "/", which NG treats as the root and does not prefix.
    /// </summary>
    private sealed class EntryProcessor : Sbo {
      private readonly bool sharedEntries;
      private String parentPath;
      private readonly eKe<Ion> entries = new eKe<Ion>();
      public EntryProcessor(bool sharedEntries, String parentPath) {
        this.sharedEntries = sharedEntries;
        this.parentPath = ShP.yP(parentPath, "");
        if (!this.parentPath.EndsWith("/"))
          this.parentPath = this.parentPath + "/";
      }
      public void NG(CWh node) {
        IlW jentry = node.sU();
        String name = jentry.jE("name");
        // parentReference comes first, with remoteItem's parent reference as the fallback.
        String driveId = 
          ShP.yP(jentry.jE("parentReference.driveId"), jentry.jE("remoteItem.parentReference.driveId"));
        String path = 
          !ShP.yW(this.parentPath, "/") ? (this.parentPath + name): name;
        // Items without folder.childCount count as files. In shared listings only they get the
        // SharedWithMe/ prefix, which later sends them through drive-ID lookup.
        bool noChildCount = ShP.wL(jentry.jE("folder.childCount"));
        if (this.sharedEntries && noChildCount)
          path = "SharedWithMe/" + path;
        // Missing timestamps become -1.
        long modificationTime = 
          !ShP.wL(jentry.jE("lastModifiedDateTime")) ? SFP.r(jentry.jE("lastModifiedDateTime")).Xi() : -1L;
        long creationTime = 
          !ShP.wL(jentry.jE("createdDateTime")) ? SFP.r(jentry.jE("createdDateTime")).Xi() : -1L;
        Ion entry = new Ion(IoF.ONEDRIVE, path, name, noChildCount, modificationTime, creationTime);
        entry.J("DriveId", driveId);
        entry.J("ResourceId", jentry.jE("id"));
        if (this.sharedEntries)
          entry.J("IsSharedResource", "true");
        this.entries.Add(entry);
      }
      public eKe<Ion> u() {
        eKe<Ion> result = this.entries;
        return result;
      }
    }
  }
}
