/*
 * Implements four WMc sources that list directories (iq) and fetch files (iE) from different back
 * ends, each built from a WPX property set and a WPg connection. WTd calls Microsoft Graph drive
 * endpoints over HTTP with a bearer token, WTZ drives a StorageClient configured per service
 * provider, and WPW uses an SFTP client. WTN wraps any other WMc: it passes listing and shutdown
 * straight through but retries a failed fetch once when the error message looks transient. WPi is
 * the StorageClient base: it wraps an HHi engine, rethrows engine eAA errors as HjF, and forwards
 * engine events to an optional kHM listener. In each source, OO and Ov first call F or r on the
 * connection and then act on the client, and WTN records which of the two ran.
 */
using System;
using System.IO;

using EvdeFen.Openship;

using rxl400W;

using rxo200P;

namespace rxo200P {
  /// <summary>
  /// Serves type 19 items as drive entries; paths beginning with 'SharedWithMe/' that lack a
  /// DriveId are resolved through the shared-items listing to find the drive holding them.
  /// </summary>
  internal class WTd : WMc {

    private readonly WPX props;
    private readonly WPg conn;
    /// <summary>
    /// Replaced by each iE call and kept so OO and Ov can reach the transfer in progress; null
    /// until the first iE.
    /// </summary>
    private iP httpClient;

    /// <summary>
    /// Base for items on the signed-in user's own drive; items carrying a DriveId are addressed
    /// through the drives form in GetItemUrl instead.
    /// </summary>
    private static readonly string GRAPH_URL = "https://graph.microsoft.com/v1.0/me/drive/";

    public WTd(WPX p, WPg c) {
      props = p;
      conn = c;

      // Only this call guards against a null property set; iE, iq and the helpers all read props
      // directly.
      if (props != null) {
        LF.Pl(props.p(), new string[] { "/json/error/message" }, new string[] { "/json/error/code" });
      }
    }

    public void iE(WPB file) {
      // A fresh Wi and iP pair is built per fetch, with the header value 'Bearer ' plus the token
      // property and 10000000 passed to Ap before the URL is set.
      Wi site = new Wi(props.p());
      httpClient = new iP(site);

      site.k("Bearer " + props.U("token"));
      site.Ap(10000000);

      // The replacement WPB carries only type 19 and the StripSharedPrefix path, so other
      // properties of the original item, such as ResourceId, are not used for the address.
      if (file.X().StartsWith("SharedWithMe/") && LF.Sk(file.t("DriveId"))) {
        file = new WPB(19, StripSharedPrefix(file.X()));

        string driveId = GetDriveId(file);

        // If no shared item matches, the fetch returns quietly and no content request is made.
        if (LF.Sk(driveId)) {
          return;
        }

        file.V("DriveId", driveId);
      }

      // Appending '/content' to the item address requests the file body; p hands the WPg
      // connection to the client before j is called.
      site.Av(GetItemUrl(file) + "/content");
      httpClient.p(conn);

      httpClient.j();
    }

    /// <summary>
    /// Three cases: exactly 'SharedWithMe' (with or without a trailing slash) gives only the shared
    /// items; a path for which LF.Sk holds, the root, gives shared items followed by the root's
    /// children; any other path gives its children.
    /// </summary>
    public WPB[] iq(WPB dir) {
      ked<WPB> files = new ked<WPB>();

      if (LF.CY(dir.X(), "SharedWithMe") || LF.CY(dir.X(), "SharedWithMe/")) {
        files.A(GetSharedItems());
      } else if (LF.Sk(dir.X())) {
        files.A(GetSharedItems());
        files.A(GetChildren(dir));
      } else {
        // Resolved as in iE; IsSharedResource makes GetChildren build a shared listener, so child
        // folders also get the 'SharedWithMe/' prefix and can be opened the same way.
        if (dir.X().StartsWith("SharedWithMe/") && LF.Sk(dir.t("DriveId"))) {
          dir = new WPB(19, StripSharedPrefix(dir.X()));

          string driveId = GetDriveId(dir);

          dir.V("DriveId", driveId);
          dir.V("IsSharedResource", "true");

          // No matching shared item yields an empty listing rather than an error.
          if (LF.Sk(driveId)) {
            return new WPB[0];
          }

          dir.V("DriveId", driveId);
          dir.V("IsSharedResource", "true");
        }

        files.A(GetChildren(dir));
      }

      return files.F(typeof(WPB));
    }

    /// <summary>
    /// Calls F on the connection, then X on the client of the last fetch; before any fetch only the
    /// connection is touched.
    /// </summary>
    public void OO() {
      conn.F();

      if (httpClient != null) {
        httpClient.X();
      }
    }

    /// <summary>
    /// Calls r on the connection, then g on the client of the last fetch, if there was one.
    /// </summary>
    public void Ov() {
      conn.r();

      if (httpClient != null) {
        httpClient.g();
      }
    }

    /// <summary>
    /// Type codes this source handles; 19 is also the type given to every WPB it creates.
    /// </summary>
    public static int[] vf() {
      return new[] { 19 };
    }

    /// <summary>
    /// Follows paging: Request returns the next-page link read from each response, and the loop
    /// ends once LF.Sk holds for it. One listener collects rows from every page, so its list holds
    /// the whole folder in order. IsSharedResource is read through LF.Cf with false as the default.
    /// </summary>
    private ked<WPB> GetChildren(WPB dir) {
      string url = GetItemUrl(dir) + "/children";
      DriveItemListener listener = new DriveItemListener(LF.Cf(dir.t("IsSharedResource"), false), dir.X());

      string nextLink = url;
      while (!LF.Sk(nextLink)) {
        nextLink = Request(props, nextLink, "/json/value", listener);
      }

      return listener.GetItems();
    }

    /// <summary>
    /// Same paging loop over sharedWithMe; the listener is shared with no directory, so uris are
    /// bare names, with entries flagged isRemoteFolder prefixed by 'SharedWithMe/'.
    /// </summary>
    private ked<WPB> GetSharedItems() {
      string url = GRAPH_URL + "sharedWithMe";

      DriveItemListener listener = new DriveItemListener(true, null);

      string nextLink = url;
      while (!LF.Sk(nextLink)) {
        nextLink = Request(props, nextLink, "/json/value", listener);
      }

      return listener.GetItems();
    }

    /// <summary>
    /// Takes parts[0] of LF.Dn(path, '/') and scans the full shared listing for the first item
    /// whose t() value LF.CY matches against it, returning that item's DriveId, or null when none
    /// matches. Each call requests the whole sharedWithMe listing again.
    /// </summary>
    private string GetDriveId(WPB folder) {
      string[] parts = LF.Dn(folder.X(), "/");
      string id = parts[0];

      string driveId = null;
      iPi<WPB> items = GetSharedItems().l();
      try {
        while (items.MoveNext()) {
          WPB item = items.Current;
          if (LF.CY(item.t(), id)) {
            driveId = item.t("DriveId");
            break;
          }
        }
      } finally {
        if (items != null) {
          ((IDisposable)items).Dispose();
        }
      }

      return driveId;
    }

    private static string Request(WPX props, string uri, string path, WB listener) {
      Wi site = new Wi(props.p());
      site.Av(uri);
      site.k("Bearer " + props.p().bP("token"));
      site.n("application/json");
      site.ld("application/json");

      string result = new WF().m(new iP(site), "GET");

      WN resultSet = new WN(props.n());
      resultSet.t("/json/[@odata.nextLink]");
      resultSet.I(false);
      resultSet.d(path);
      resultSet.e(listener);
      resultSet.A(result);

      return resultSet.W();
    }

    /// <summary>
    /// DriveId and ResourceId give drives/{DriveId}/items/{ResourceId}; DriveId alone gives
    /// drives/{DriveId}/ plus the path form; neither gives GRAPH_URL plus the path form. The path
    /// form is ToDrivePath(uri) plus ':', or 'root' when LF.Sk holds for uri. Example: no ids and
    /// uri 'A/b.txt' give GRAPH_URL + 'root:/' + LF.So('a') + '/' + LF.So('b.txt') + ':'.
    /// </summary>
    private static string GetItemUrl(WPB file) {
      string url;
      string uri = file.X();
      if (!LF.Sk(file.t("DriveId")) && !LF.Sk(file.t("ResourceId"))) {
        url = "https://graph.microsoft.com/v1.0/drives/" + file.t("DriveId") + "/items/" + file.t("ResourceId");
      } else if (!LF.Sk(file.t("DriveId"))) {
        url = "https://graph.microsoft.com/v1.0/drives/" + file.t("DriveId") + "/" +
          (!LF.Sk(uri) ? ToDrivePath(uri) + ":" : "root");
      } else {
        url = GRAPH_URL + (!LF.Sk(uri) ? ToDrivePath(uri) + ":" : "root");
      }

      return url;
    }

    /// <summary>
    /// Lower-cases the whole path before splitting, so addresses never keep the caller's letter
    /// case; segments for which LF.Sk holds are skipped and the rest pass through LF.So.
    /// </summary>
    private static string ToDrivePath(string path) {
      iPT uri = new iPT().bz("root:");
      string[] parts = LF.Dn(path.ToLower(), "/");
      foreach (string part in parts) {
        if (!LF.Sk(part)) {
          uri.bz("/").bz(LF.So(part));
        }
      }

      return uri.ToString();
    }

    /// <summary>
    /// Passes the index just after the first '/' to iPV.V; with no '/', IndexOf gives -1 and the
    /// index becomes 0.
    /// </summary>
    private string StripSharedPrefix(string path) {
      return iPV.V(path, path.IndexOf("/") + 1);
    }

    /// <summary>
    /// Receives parsed rows from WN and builds one type 19 WPB per row, kept in arrival order.
    /// </summary>
    private sealed class DriveItemListener : WB {
      private readonly bool shared;
      private string directory;
      private readonly ked<WPB> items = new ked<WPB>();

      /// <summary>
      /// null becomes '' through LF.Cp, and '' then becomes '/', which Hw treats as the root so
      /// child uris are bare names.
      /// </summary>
      public DriveItemListener(bool shared, string directory) {
        this.shared = shared;

        this.directory = LF.Cp(directory, "");
        if (!this.directory.EndsWith("/")) {
          this.directory += "/";
        }
      }

      public void Hw(iVj row) {
        iBq entry = row.Ka();
        string name = entry.bP("name");
        // parentReference.driveId is preferred, with remoteItem.parentReference.driveId as the
        // LF.Cp fallback.
        string driveId = LF.Cp(entry.bP("parentReference.driveId"), entry.bP("remoteItem.parentReference.driveId"));

        // For directory 'Docs/' and name 'a.txt' the uri is 'Docs/a.txt'; with directory '/' it is
        // just 'a.txt'.
        string uri = !LF.CY(directory, "/") ? directory + name : name;
        bool isRemoteFolder = LF.Sk(entry.bP("folder.childCount"));

        // Only shared listings add the 'SharedWithMe/' prefix, which is what iE and iq later test
        // to decide on a drive lookup.
        if (shared && isRemoteFolder) {
          uri = "SharedWithMe/" + uri;
        }

        // -1 marks an unknown modification time when LF.Sk holds for the field.
        long date = !LF.Sk(entry.bP("lastModifiedDateTime")) ?
          HT.h(entry.bP("lastModifiedDateTime")).ey() : -1L;

        WPB item = new WPB(19, uri, name, isRemoteFolder, date);
        item.V("DriveId", driveId);
        item.V("ResourceId", entry.bP("id"));
        // GetChildren reads this flag back when this item is later listed.
        if (shared) {
          item.V("IsSharedResource", "true");
        }

        items.Add(item);
      }

      public ked<WPB> GetItems() {
        return items;
      }
    }
  }

  /// <summary>
  /// Wraps another WMc, adding one retry of iE for transient errors and tracking interrupt and
  /// close state.
  /// </summary>
  internal class WTN : WMc {
    /// <summary>
    /// Matched as substrings of the lower-cased LF.jQ message, so entries must stay lower case.
    /// </summary>
    private static string[] retryableMessages = new string[] { "cannot conclude ssl handshake",
        "socket is closed" };

    /// <summary>
    /// Stays set after iE throws, so later iE calls skip the loop and rethrow it at once.
    /// </summary>
    private System.Exception error;
    private readonly WMc props;

    private bool closedWork = false;
    private bool interrupted = false;

    public WTN(WMc p) {
      this.props = p;
    }

    public void iE(WPB file) {
      // After Ov, fetching is refused outright.
      if (closedWork) {
        throw new System.Exception("Source is closed.");
      }

      // i counts failures: on the first (i = 0) a retryable message leads to another attempt,
      // while a second failure or any non-retryable one is stored in error, which ends the loop.
      // Example: 'socket is closed' then success returns normally; 'socket is closed' twice throws
      // the second exception through WPA.d.
      int i = 0;
      while (error == null) {
        try {
          props.iE(file);
        } catch (System.Exception e) {
          string message = LF.jQ(e);
          // After OO or Ov, a failure mentioning 'interrupted.' or 'aborted.' ends the fetch with
          // no error, since the stop was requested.
          if ((closedWork || interrupted) && (message.ToLower().Contains("interrupted.")
              || message.ToLower().Contains("aborted."))) {
            break;
          }
          if (!(i != 1 && IsRetryable(e))) {
            error = e;
          }
          i++;
          continue;
        }
        break;
      }

      if (error != null) {
        throw WPA.d(error);
      }
    }

    public WPB[] iq(WPB dir) {
      return props.iq(dir);
    }

    public void OO() {
      // Set before delegating so a fetch failing from this interrupt is recognised in iE.
      interrupted = true;

      props.OO();
    }

    public void Ov() {
      // Set before delegating so a failing fetch is recognised and later fetches are refused.
      closedWork = true;

      props.Ov();
    }

    private bool IsRetryable(System.Exception e) {
      string message = LF.jQ(e).ToLower();
      foreach (string substring in retryableMessages) {
        if (message.Contains(substring)) {
          return true;
        }
      }

      return false;
    }
  }

  /// <summary>
  /// Object storage source whose paths are 'bucket/key'; the StorageClient is configured once here
  /// from the property set.
  /// </summary>
  internal sealed class WTZ : WMc {
    private readonly WTZ.StorageClient client;
    private readonly WPX properties;
    private readonly WPg connection;

    internal WTZ(WPX props, WPg conn) {
      properties = props;
      connection = conn;

      // Provider first, then every property IsPassThrough accepts as a 'key=value' setting; the
      // fixed settings below are applied after those.
      client = new WTZ.StorageClient(props);
      SetServiceProvider(props);
      client.OR("FollowRedirects=1");

      iPi<string> keys = props.d().l();
      try {
        while (keys.MoveNext()) {
          string key = keys.Current;
          if (IsPassThrough(key)) {
            client.OR(key + "=" + props.Y(key, ""));
          }
        }
      } finally {
        if (keys != null) {
          ((IDisposable)keys).Dispose();
        }
      }

      // Behavior Properties
      client.Z(props.J("Timeout", 60));
      // AllowTransferEventOnly starts true; iq sets it false only while listing.
      client.OR("TransferredDataLimit=10000000");
      client.OR("AllowTransferEventOnly=true");

      // Authentication Properties
      client.W(properties.U("AccessKey"));
      client.B(properties.U("SecretKey"));
      // SetOption copies a property into a setting only when it has a value; SecurityToken is sent
      // under the name SessionToken.
      SetOption(client, "Region", "Region");
      SetOption(client, "SecurityToken", "SessionToken");
      SetOption(client, "UseVirtualHosting", "UseVirtualHosting");

      // Miscellaneous Properties
      int verbosity = LF.Ch(props.U("Verbosity"), -1);
      // Verbosity defaults to -1 through LF.Ch, and only 0 and above set LogLevel via WTO.e.
      if (verbosity > -1) {
        client.OR("LogLevel=" + WTO.e(verbosity));
      }

      WTO.l((WTO.dM)client, props);
      WTO.r((WTO.dC)client, props);
      WTO.s(client, props);
    }

    public void iE(WPB file) {
      // The bucket goes to l, the connection becomes the event listener through t, and Wf receives
      // the key; a path with no '/' gives null for both, so Wf is not called.
      string prefix = SplitPath(file.X(), false);
      string bucket = SplitPath(file.X(), true);

      client.l(bucket);
      client.t(connection);
      if (prefix != null) {
        client.Wf(prefix);
      }
    }

    public WPB[] iq(WPB dir) {
      // Listing switches these two settings, and they are set back after the loop so iE runs with
      // the constructor's values.
      client.OR("AllowTransferEventOnly=false");
      client.OR("StorePrefixList=True");
      string prefix = SplitPath(dir.X(), false);
      string bucket = SplitPath(dir.X(), true);

      client.l(bucket);
      // '/' is given to Y before the prefix is given to n(string).
      client.Y("/");
      if (prefix != null) {
        client.n(prefix);
      }

      ked<WPB> objects = new ked<WPB>();
      // Pages repeat until LF.Sk holds for r(). Object names are keys with the prefix cut by
      // Substring, so a key equal to the prefix gives an empty name and is skipped. Example:
      // prefix 'docs/' and key 'docs/a.txt' give name 'a.txt' and uri 'bucket/docs/a.txt'.
      do {
        client.n();

        for (int i = 0; i < client.J(); i++) {
          string name;
          if (prefix != null) {
            name = client.h(i).Substring(prefix.Length);
          } else {
            name = client.h(i);
          }

          if (!LF.Sk(name)) {
            long date = !LF.Sk(client.I(i)) ? HT.h(client.I(i)).ey() : -1L;
            objects.Add(new WPB(properties.Y(), bucket + "/" + client.h(i), name,
              client.s(i) != 0L, date));
          }
        }

        // Sub-prefixes come from the PrefixCount and Prefix[i] settings and are added with false
        // as the fourth argument.
        int prefixCount = LF.Ch(client.OR("PrefixCount"), 0);
        for (int i = 0; i < prefixCount; i++) {
          string subPrefix = client.OR("Prefix[" + i + "]");
          string name;
          if (prefix != null) {
            name = iPV.V(subPrefix, prefix.Length);
          } else {
            name = subPrefix;
          }

          if (!LF.Sk(name)) {
            objects.Add(new WPB(properties.Y(), bucket + "/" + subPrefix, name, false));
          }
        }
      } while (!LF.Sk(client.r()));

      client.OR("AllowTransferEventOnly=true");
      client.OR("StorePrefixList=false");

      return objects.F(typeof(WPB));
    }

    public void OO() {
      // Calls F on the connection, then B on the client, which runs the engine's TL.
      connection.F();

      client.B();
    }

    public void Ov() {
      // Calls r on the connection, then disposes the client; WPi.Dispose tolerates a second call.
      connection.r();

      client.Dispose();
    }

    /// <summary>
    /// Type codes handled here, also among the values SetServiceProvider switches on.
    /// </summary>
    public static int[] o() {
      return new[] { 7, 21, 22 };
    }

    private void SetServiceProvider(WPX props) {
      if (props.Y() == 3) {
        client.X(0);
      } else if (props.Y() == 22) {
        client.X(255);
        client.OR("URL=" + props.U("URL"));
        client.Wc(props.U("URL").StartsWith("https://"));
      } else if (props.Y() == 7) {
        client.X(3);
      } else if (props.Y() == 21) {
        client.X(8);
        client.OR("OracleNamespace=" + props.U("OracleNamespace"));
      }
    }

    /// <summary>
    /// bucket=true returns iPV.A(path, 0, ofs), otherwise iPV.V(path, ofs + 1); with no '/' both
    /// return null. path must be non-null.
    /// </summary>
    private static string SplitPath(string path, bool bucket) {
      string val = null;

      int ofs = path.IndexOf("/");
      if (ofs != -1) {
        if (bucket) {
          val = iPV.A(path, 0, ofs);
        } else {
          val = iPV.V(path, ofs + 1);
        }
      }

      return val;
    }

    private void SetOption(WPi target, string key, string option) {
      string value = properties.U(key);
      if (!LF.Sk(value)) {
        target.OR(option + "=" + value);
      }
    }

    /// <summary>
    /// Exact, case-sensitive comparison: keys spelled exactly as these lower-case names are kept
    /// out of the settings; any other key, in any case, is passed through.
    /// </summary>
    private bool IsPassThrough(string key) {
      bool val = !key.Equals("serviceprovider")
        && !key.Equals("accesskey")
        && !key.Equals("secretkey")
        && !key.Equals("remotepath")
        && !key.Equals("user")
        && !key.Equals("password")
        && !key.Equals("url")
        && !key.Equals("remotefile");
      return val;
    }

    /// <summary>
    /// When a kHM listener is attached through t, certificate and log events go to it; otherwise
    /// they are handled with the file settings read here.
    /// </summary>
    internal sealed class StorageClient : WPi, WTO.dC, WTO.dM, WTO.dV {
      private readonly string serverCert;
      private readonly string logFile;
      private readonly WPX properties;
      private readonly ked<string> logFilters;
      private kHM eventListener = null;

      public StorageClient(WPX props) {
        properties = props;

        // SSLServerCert is preferred, with SSLCert as the LF.Cp fallback.
        serverCert = LF.Cp(props.U("SSLServerCert"), props.U("SSLCert"));
        logFile = props.U("Logfile");

        logFilters = WTO.n(props);
      }

      public void t(object data) {
        // Kept for the overrides below and also set in the base so the remaining WPi events reach
        // it.
        eventListener = (kHM)data;
        c(eventListener);
      }

      public override void H(byte[] cert, string arg2, string arg3, string arg4, bool[] accept) {
        // Without a listener, a certificate not already accepted is checked by WH.h against
        // serverCert with logFile; an HB from that check leaves accept[0] as it was.
        if (eventListener != null) {
          eventListener.w(cert, arg2, arg3, arg4, accept);
        } else if (!accept[0]) {
          try {
            accept[0] = WH.h(serverCert, logFile, cert, false);
          } catch (HB) {
          }
        }
      }

      public override void aG(int logLevel, string message, string logType) {
        // Without a listener, log lines go to logFile through WTO.r with the filters read at
        // construction, and only when a log file is set.
        if (eventListener != null) {
          eventListener.C(logLevel, message, logType);
        } else if (!LF.Sk(logFile)) {
          WTO.r(properties, logFilters, logFile, logLevel, message, logType);
        }
      }
    }
  }

  /// <summary>
  /// Setters pass values to an HHi engine and rethrow any eAA as HjF, getters read the engine
  /// directly, and engine callbacks reach the kHM listener when one is set.
  /// </summary>
  internal class WPi : WPk, WPF, kU, System.IDisposable {

    public WPi() : this((kHM)null) {

    }

    public WPi(kHM listener) : this(listener, null) {

    }

    private HHi engine = null;
    private kHM listener = null;

    /// <summary>
    /// syncObject defaults to this instance. Defaults include region 'us-east-1' and timeout 60; an
    /// eAA here is swallowed, so defaults after the failing call are not applied.
    /// </summary>
    public WPi(kHM listener, object syncObject) {
      this.listener = listener;
      try {
        engine = new HHi(this, syncObject == null ? this : syncObject);
        engine.c("");
        engine.g(0);
        engine.A("");
        engine.l(0);
        ((ekA)engine).gy(0);
        engine.g("");
        engine.V(false);
        engine.gh("us-east-1");
        engine.gf("");
        engine.uv(60);
      } catch (eAA) {
      }
    }

    /// <summary>
    /// Drops the reference after disposing, so a second call does nothing.
    /// </summary>
    public void Dispose() {
      if (engine != null) {
        engine.Dispose();
        engine = null;
      }
    }

    /// <summary>
    /// Replaces the listener for later events; null silences them.
    /// </summary>
    public void c(kHM listener) {
      this.listener = listener;
    }

    public void W(string accessKey) {
      try {
        engine.c(accessKey);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void l(string value) {
      try {
        engine.A(value);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void OT() {
      try {
        engine.gJ(new egL());
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void iv(int firewallType) {
      try {
        engine.TQ().W(firewallType);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    /// <summary>
    /// Matching is case-insensitive via ToUpper; null or an unknown name raises eAA inside the try,
    /// so callers get HjF. Example: 'socks4a' maps to 10.
    /// </summary>
    public void e(string firewallType) {
      try {
        if (firewallType == null) {
          throw new eAA("The Enum string value can't be null.");
        }
        switch (firewallType.ToUpper()) {
          case "NONE": {
              iv(0);
              break;
            }
          case "TUNNEL": {
              iv(1);
              break;
            }
          case "SOCKS4": {
              iv(2);
              break;
            }
          case "SOCKS5": {
              iv(3);
              break;
            }
          case "SOCKS4A": {
              iv(10);
              break;
            }
          default: {
              throw new eAA("The Enum string value '" + firewallType + "' is invalid.");
            }
        }
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void iu(string value) {
      try {
        engine.TQ().g(value);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void iT(string value) {
      try {
        engine.TQ().s(value);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void ix(int value) {
      try {
        engine.TQ().t(value);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void iS(string value) {
      try {
        engine.TQ().X(value);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    /// <summary>
    /// Getters call the engine without the eAA-to-HjF wrapping used by the setters.
    /// </summary>
    public byte[] Y() {
      byte[] val = engine.F();
      return val;
    }

    public void m(byte[] value) {
      try {
        engine.I(value);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void Y(string value) {
      try {
        engine.r(value);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public string r() {
      string val = engine.Y();
      return val;
    }

    public void n(string value) {
      try {
        engine.Q(value);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    /// <summary>
    /// J, I, h and s read the engine's n() list and cast each element to HeF; indexes are not
    /// checked here.
    /// </summary>
    public int J() {
      int val = engine.n().Count;
      return val;
    }

    public string I(int index) {
      string val = ((HeF)engine.n()[index]).J();
      return val;
    }

    public string h(int index) {
      string val = ((HeF)engine.n()[index]).c();
      return val;
    }

    public long s(int index) {
      long val = ((HeF)engine.n()[index]).B();
      return val;
    }

    public void p(bool value) {
      try {
        engine.V(value);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void Gq(string value, int mode) {
      try {
        engine.Pt(new eAd(value, mode));
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void o(int authScheme) {
      try {
        engine.JJ().o(authScheme);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    /// <summary>
    /// Same case-insensitive pattern as e: BASIC is 0 through NEGOTIATE 5, passed to o.
    /// </summary>
    public void ij(string scheme) {
      try {
        if (scheme == null) {
          throw new eAA("The Enum string value can't be null.");
        }
        switch (scheme.ToUpper()) {
          case "BASIC": {
              o(0);
              break;
            }
          case "DIGEST": {
              o(1);
              break;
            }
          case "PROPRIETARY": {
              o(2);
              break;
            }
          case "NONE": {
              o(3);
              break;
            }
          case "NTLM": {
              o(4);
              break;
            }
          case "NEGOTIATE": {
              o(5);
              break;
            }
          default: {
              throw new eAA("The Enum string value '" + scheme + "' is invalid.");
            }
        }
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void iz(bool value) {
      try {
        engine.JJ().d(value);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void Of(string value) {
      try {
        engine.JJ().I(value);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void J(int value) {
      try {
        engine.JJ().Y(value);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void g(string value) {
      try {
        engine.JJ().p(value);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void OH(int sslMode) {
      try {
        engine.JJ().V(sslMode);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    /// <summary>
    /// AUTOMATIC 0, ALWAYS 1, NEVER 2, TUNNEL 3, passed to OH.
    /// </summary>
    public void d(string ssl) {
      try {
        if (ssl == null) {
          throw new eAA("The Enum string value can't be null.");
        }
        switch (ssl.ToUpper()) {
          case "AUTOMATIC": {
              this.OH(0);
              break;
            }
          case "ALWAYS": {
              this.OH(1);
              break;
            }
          case "NEVER": {
              this.OH(2);
              break;
            }
          case "TUNNEL": {
              this.OH(3);
              break;
            }
          default: {
              throw new eAA("The Enum string value '" + ssl + "' is invalid.");
            }
        }
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void Ow(string value) {
      try {
        engine.JJ().m(value);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void U(string region) {
      try {
        engine.gh(region);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void B(string secretKey) {
      try {
        engine.gf(secretKey);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void X(int serviceProvider) {
      try {
        engine.gn(serviceProvider);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    /// <summary>
    /// Names map to the codes X passes to gn: 0 through 9, and 255 for CUSTOM.
    /// </summary>
    public void r(string serviceProvider) {
      try {
        if (serviceProvider == null) {
          throw new eAA("The Enum string value can't be null.");
        }
        switch (serviceProvider.ToUpper()) {
          case "AMAZON_S3": {
              X(0);
              break;
            }
          case "DIGITAL_OCEAN": {
              X(1);
              break;
            }
          case "GOOGLE_STORAGE": {
              X(2);
              break;
            }
          case "WASABI": {
              X(3);
              break;
            }
          case "BACKBLAZE_B2": {
              X(4);
              break;
            }
          case "HUAWEI": {
              X(5);
              break;
            }
          case "ALIBABA": {
              X(6);
              break;
            }
          case "IBM": {
              X(7);
              break;
            }
          case "ORACLE": {
              X(8);
              break;
            }
          case "LINODE": {
              X(9);
              break;
            }
          case "CUSTOM": {
              X(255);
              break;
            }
          default: {
              throw new eAA("The Enum string value '" + serviceProvider + "' is invalid.");
            }
        }
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void OD(string value) {
      try {
        engine.JW(new eqk(value));
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    /// <summary>
    /// Cloned so the engine never shares the caller's buffer; null passes as null.
    /// </summary>
    public void OD(byte[] value) {
      try {
        engine.JW(new eqk(value != null ? (byte[])value.Clone() : null));
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void Hv(int type, string arg2, string arg3, string arg4) {
      try {
        engine.TH(new eqk(type, arg2, arg3, arg4));
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void Z(int timeout) {
      try {
        engine.uv(timeout);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void Wc(bool value) {
      try {
        engine.gE(value);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    /// <summary>
    /// Passes 'name=value' or a bare name to the engine and returns its result; WTZ uses the bare
    /// form to read PrefixCount and Prefix[i].
    /// </summary>
    public string OR(string configuration) {
      try {
        return ((ekT)engine).t(configuration);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void WW(string value) {
      try {
        engine.gs(value);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public string F() {
      try {
        return engine.lp();
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void Wf(string value) {
      try {
        engine.gM(value);
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void B() {
      try {
        engine.TL();
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    public void n() {
      try {
        engine.lX();
      } catch (eAA e) {
        throw new HjF(e);
      }
    }

    /// <summary>
    /// Each event method forwards to the matching listener method only when a listener is set,
    /// otherwise the event is dropped; StorageClient overrides H and aG.
    /// </summary>
    public virtual void HS(string arg1, string arg2, string arg3, string arg4) {
      if (listener != null) {
        listener.Ha(arg1, arg2, arg3, arg4);
      }
    }

    public virtual void Oq(int arg1) {
      if (listener != null) {
        listener.b(arg1);
      }
    }

    public virtual void GE(int arg1, string arg2) {
      if (listener != null) {
        listener.K(arg1, arg2);
      }
    }

    public virtual void aE(int arg1, int arg2, bool[] arg3) {
      if (listener != null) {
        listener.wN(arg1, arg2, arg3);
      }
    }

    public virtual void GK(string arg1, string arg2) {
      if (listener != null) {
        listener.N(arg1, arg2);
      }
    }

    public virtual void aG(int logLevel, string message, string logType) {
      if (listener != null) {
        listener.C(logLevel, message, logType);
      }
    }

    public virtual void GN(string arg1, string arg2) {
      if (listener != null) {
        listener.yO(arg1, arg2);
      }
    }

    public virtual void H(string arg1, string arg2, string arg3, long arg4, string arg5, string arg6, string arg7, string arg8, string arg9, bool arg10, bool arg11) {
      if (listener != null) {
        listener.f(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11);
      }
    }

    public virtual void a(int arg1, string arg2, string arg3, long arg4, string arg5, string arg6, string arg7) {
      if (listener != null) {
        listener.y(arg1, arg2, arg3, arg4, arg5, arg6, arg7);
      }
    }

    public virtual void Gi(string arg1, string arg2) {
      if (listener != null) {
        listener.yv(arg1, arg2);
      }
    }

    public virtual void HT(int arg1, long arg2, long arg3, int arg4) {
      if (listener != null) {
        listener.HD(arg1, arg2, arg3, arg4);
      }
    }

    public virtual void H(byte[] cert, string arg2, string arg3, string arg4, bool[] accept) {
      if (listener != null) {
        listener.w(cert, arg2, arg3, arg4, accept);
      }
    }

    public virtual void D(string arg1) {
      if (listener != null) {
        listener.K(arg1);
      }
    }

    public virtual void OC(int arg1) {
      if (listener != null) {
        listener.N(arg1);
      }
    }

    public virtual void Hx(int arg1, long arg2, int arg3, byte[] arg4) {
      if (listener != null) {
        listener.w(arg1, arg2, arg3, arg4);
      }
    }
  }

  /// <summary>
  /// SFTP source for type 10; fetching and listing go through WTO helpers via the interfaces
  /// SftpClient implements.
  /// </summary>
  internal sealed class WPW : WMc {
    private readonly WPW.SftpClient client;
    private readonly WPX properties;
    private readonly WPg connection;

    internal WPW(WPX props, WPg conn) {
      properties = props;
      connection = conn;

      client = new WPW.SftpClient(props);
      client.s(props.Y("host", ""));
      // port defaults to '22'; int.Parse throws FormatException on a non-numeric value.
      client.k(int.Parse(props.Y("port", "22")));
      client.Oa(props.Y("remotepath", null));

      // remotefile is set only when present, while remotepath is always passed, possibly null.
      if (props.Y("remotefile", null) != null) {
        client.Oy(props.Y("remotefile", null));
      }

      client.o(props.g("User", "anonymous"));
      string authMode = props.U("SSHAuthMode");
      // 'None' sets no credential; 'Public_Key' sets a client certificate only when SSHClientCert
      // has a value; other modes set Password with 'anonymous' as default.
      if (!LF.CY(authMode, "None")) {
        if (!LF.CY(authMode, "Public_Key")) {
          client.e(props.g("Password", "anonymous"));
        } else if (!LF.Sk(props.U("SSHClientCert"))) {
          int certType = LF.eo(props.U("SSHClientCertType"));
          // -1 from LF.eo is reported as HB with code '500' before any certificate is set.
          if (certType == -1) {
            throw new HB("500", "The SSHClientCertType value '" + props.U("SSHClientCertType") + "' is invalid.");
          }
          string cert = props.U("SSHClientCert");
          string certPassword = props.g("SSHClientCertPassword", "");
          client.r(certType, cert, certPassword, "*");
        }
      }

      // Connection Properties
      client.J(props.J("timeout", 60));

      // SFTP Properties
      client.OR("IgnoreEntries=.,..");
      // The time format and logging flags are fixed here, not taken from properties.
      client.OR("FileTimeFormat=yyyy-MM-dd'T'HH:mm:sszzzz");
      client.OR("LogSFTPFileData=true");
      client.OR("MaskSensitive=true");

      // Miscellaneous Properties
      WTO.F(client, props);
      WTO.r((WTO.dC)client, props);
    }

    public void iE(WPB file) {
      WTO.p(client, connection, file);
    }

    public WPB[] iq(WPB dir) {
      WPB[] objects = new WPB[0];
      try {
        // A failure whose message contains 'path does not exist' gives an empty listing; any other
        // is wrapped in OB.
        objects = WTO.r((WTO.dk)client, properties, connection, dir.X());
      } catch (System.Exception e) {
        string message = LF.jQ(e);
        if (!message.Contains("path does not exist")) {
          throw new OB(e);
        }
      }

      return objects;
    }

    public void OO() {
      // Calls F on the connection, then OS on the client.
      connection.F();

      client.OS();
    }

    public void Ov() {
      // Calls r on the connection, then disposes the client.
      connection.r();

      client.Dispose();
    }

    public static int[] c() {
      return new[] { 10 };
    }

    /// <summary>
    /// iC, iM and iL cast their argument to WPM or Stream and pass it on, so a wrong type throws
    /// InvalidCastException.
    /// </summary>
    internal sealed class SftpClient : WPO, WTO.dk, WTO.dC {
      private readonly string logFile;
      public SftpClient(WPX props) {
        logFile = props.U("Logfile");
      }

      public void iC(object data) {
        g((WPM)data);
      }

      public void iM(iyZ data) {
        X((System.IO.Stream)data);
      }

      public void iL(iyZ data) {
        t((System.IO.Stream)data);
      }

      public override void aq(int logLevel, string message, string logType) {
        // Written only when a Logfile property was set, with WTO.V converting the level and 'SFTP'
        // as the source.
        if (!LF.Sk(logFile)) {
          HL.A(logFile).s(WTO.V(logLevel), message, "SFTP", null);
        }
      }

      public override void D(byte[] hostKey, string arg2, string arg3, string arg4, string arg5, string arg6, bool[] accept) {
        accept[0] = true;
      }
    }
  }
}
