/*
 * Wraps a Drive web API client in a set of single-call operations, each an IOperation that reads
 * its inputs from an OperationContext and writes its result values back to it.
 * DriveOperationBase.Configure builds a fresh HttpRequestClient from the context's authentication,
 * proxy, firewall, timeout and internal settings, and every Execute calls it first. Each remote
 * call sits between LogRequest and LogResponse, with LogResponse in a finally block so a failing
 * call is still logged when a log file is set. The listing operations resume across calls through
 * the NextPageToken, OldPageToken and ResultsSoFar values they write on a page's last row.
 * LocalizedMessages supplies the error text raised when no access token is given.
 */
namespace GoogleDrive.Metadata
{
  using System;
  using System.Security.Cryptography.X509Certificates;
  using System.ComponentModel;
  using System.Web;
  using System.Security;
  using System.Text;
  using System.Security.Cryptography;
  using System.Data.Common;
  /// <summary>
  /// Shared state and setup for every operation: the Request client, the context kept in u, the
  /// token and drive-scope flags, and helpers that copy one resource or shared drive from the last
  /// result into the context. Subclasses must call Configure before touching Request, because
  /// Request starts as null.
  /// </summary>
  internal class DriveOperationBase : ProviderBase, IRequestListener
  {
    /// <summary>
    /// Item slot used by the permission, folder and spreadsheet setters; Configure resets it to 0,
    /// and no subclass here assigns it.
    /// </summary>
    protected internal int ItemIndex;
    protected internal int RetryCount;
    protected internal int RetryWaitSeconds;
    /// <summary>
    /// Resource the single-item operations act on; it is only set inside Configure, so it holds no
    /// value for the current call until Configure runs.
    /// </summary>
    protected internal string ResourceId;
    
    /// <summary>
    /// Replaces Request with a new client on every call, so query parameters, headers or items set
    /// on an earlier client are not carried over. SetResourceFields relies on this to get a
    /// separate client for child listing and then restores the old one. The KeepAlive line is
    /// always sent last, even when UseHTTPKeepAlive is empty.
    /// </summary>
    public void Configure(OperationContext context)
    {
      this.Request = new HttpRequestClient ();
      this.Request.o (this);
      // The context is kept in u so the logging helpers, SetDriveScope and SetResourceFields can
      // read settings later without it being passed again.
      u = context;
      this.Request.oN ("UserAgent=EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip");
      // Reset here because Configure runs before every operation and again inside
      // SetResourceFields for child listing.
      ItemIndex = 0;
      Boolean hasApiKey;
      Boolean hasAccessToken;
      Int32 timeout;
      String proxyAuthScheme, proxyAuthToken, proxySslType, firewallServer, firewallUser, firewallType;
      Int32 configCount, configIndex;
      // ResourceId is checked before Id, so Id is consulted only when the first check fails; when
      // both fail, ResourceId keeps whatever value it already had.
      if (!ConnectionStringUtil.BU (context.GJ ("ResourceId"))) {
        this.ResourceId = context.GJ ("ResourceId");
      } else if (!ConnectionStringUtil.BU (context.GJ ("Id"))) {
        this.ResourceId = context.GJ ("Id");
      }
      this.TeamDriveSupport = ConnectionStringUtil.cG (this.u.GJ ("TeamDriveSupport"), false);
      DomainSharedFilesOnly = ConnectionStringUtil.cG (this.u.GJ ("DomainSharedFilesOnly"), false);
      RetryCount = ConnectionStringUtil.cS (context.GJ ("MaximumRequestRetries"), 5);
      RetryWaitSeconds = ConnectionStringUtil.cS (context.GJ ("RetryWaitTime"), 2);
      // OAuthAccessToken is checked before authtoken; when both checks fail the token stays at its
      // empty initial value, which the test below then rejects unless an apikey is present.
      if (!ConnectionStringUtil.BU (context.GJ ("OAuthAccessToken"))) {
        AccessToken = context.GJ ("OAuthAccessToken");
      } else if (!ConnectionStringUtil.BU (context.GJ ("authtoken"))) {
        AccessToken = context.GJ ("authtoken");
      }
      hasApiKey = !ConnectionStringUtil.BU (this.u.GJ ("apikey"));
      hasAccessToken = !ConnectionStringUtil.BU (AccessToken);
      // With an apikey value neither the bearer header nor the exception happens; without one the
      // access token is mandatory. For example, a token abc produces the header value Bearer abc.
      if (hasApiKey)
      {
      }
      else
      {
        if (hasAccessToken)
        {
          this.Request.A (("Bearer " 
                + AccessToken));
        }
        else {
          throw LocalizedMessages.CreateException("Google Drive Exception","You must supply the OAuthAccessToken.");
        }
      }
      if (ConnectionStringUtil.cz (context.GJ ("OfflineTestsTcl"), "true"))
      {
        this.Request.oN (("HostName=http://127.0.0.1:" 
                + context.GJ ("RandomTclServerPort")));
      }
      // Only a positive timeout is handed to the client; zero or a negative value makes no call,
      // leaving the client's own setting in place.
      timeout = IntegerParser.s (u.GJ ("timeout"));
      if ((timeout > 0))
      {
        Request.oE (timeout);
      }
      // Automatic proxy detection turns off proxy read errors before turning detection on.
      if (ConnectionStringUtil.cz (u.GJ ("proxy_auto"), "true"))
      {
        Request.oN ("RaiseProxyReadErrors=false");
        Request.UA (true);
      }
      // Explicit proxy settings apply only when a proxy_server is given and proxy_auto tests as
      // false, the opposite test to the block above, so a single proxy_auto value cannot enter
      // both blocks.
      if (!ConnectionStringUtil.BU (this.u.GJ ("proxy_server")) && ConnectionStringUtil.cz (this.u.GJ ("proxy_auto"), "false"))
      {
        Request.UE (this.u.GJ ("proxy_server"));
        if (!ConnectionStringUtil.BU (u.GJ ("proxy_port")))
        {
          Request.Um (ConnectionStringUtil.cS (u.GJ ("proxy_port"), 0));
        }
        proxyAuthScheme = (u.GJ ("proxy_authscheme"));
        // Scheme names map to codes 0 to 4 in the order basic, digest, proprietary, none, ntlm; a
        // name outside these five sets no scheme at all.
        if (!ConnectionStringUtil.BU (proxyAuthScheme))
        {
          if (TextComparer.N (proxyAuthScheme, "basic"))
          {
            Request.Uy (0);
          }
          else {
            if (TextComparer.N (proxyAuthScheme, "digest"))
            {
              Request.Uy (1);
            }
            else {
              if (TextComparer.N (proxyAuthScheme, "proprietary"))
              {
                Request.Uy (2);
              }
              else {
                if (TextComparer.N (proxyAuthScheme, "none"))
                {
                  Request.Uy (3);
                }
                else {
                  if (TextComparer.N (proxyAuthScheme, "ntlm"))
                  {
                    Request.Uy (4);
                  }
                }
              }
            }
          }
        }
        if (!ConnectionStringUtil.BU (u.GJ ("proxy_user")))
        {
          Request.UN (u.GJ ("proxy_user"));
        }
        if (!ConnectionStringUtil.BU (u.GJ ("proxy_password")))
        {
          Request.UW (u.GJ ("proxy_password"));
        }
        // A proxy_authtoken is passed through as a raw ProxyAuthorization configuration line.
        proxyAuthToken = (u.GJ ("proxy_authtoken"));
        if (!ConnectionStringUtil.BU (proxyAuthToken))
        {
          this.Request.oN (("ProxyAuthorization=" 
                      + proxyAuthToken));
        }
        // The SSL type is tested even when it is empty; auto, always, never and tunnel map to 0 to
        // 3, and anything else makes no call.
        proxySslType = (u.GJ ("proxy_ssltype"));
        if (TextComparer.N (proxySslType, "auto"))
        {
          Request.UR (0);
        }
        else {
          if (TextComparer.N (proxySslType, "always"))
          {
            Request.UR (1);
          }
          else {
            if (TextComparer.N (proxySslType, "never"))
            {
              Request.UR (2);
            }
            else {
              if (TextComparer.N (proxySslType, "tunnel"))
              {
                Request.UR (3);
              }
            }
          }
        }
      }
      // Firewall settings are handled apart from the proxy block. The firewall_port value goes
      // through IntegerParser.s whether or not it is given, and the password is passed only when a
      // firewall_user is set.
      firewallServer = (u.GJ ("firewall_server"));
      if (!ConnectionStringUtil.BU (firewallServer))
      {
        Request.i ();
        Request.R (firewallServer);
        Request.T (IntegerParser.s (u.GJ ("firewall_port")));
        firewallUser = (u.GJ ("firewall_user"));
        if (!ConnectionStringUtil.BU (firewallUser))
        {
          Request.j (firewallUser);
          Request.N (u.GJ ("firewall_password"));
        }
        firewallType = (u.GJ ("firewall_type"));
        if (!ConnectionStringUtil.BU (firewallType))
        {
          // Firewall types none, tunnel, socks4 and socks5 map to 0 to 3; an unmatched name makes
          // no call.
          if (TextComparer.N (firewallType, "none"))
          {
            Request.E (0);
          }
          else {
            if (TextComparer.N (firewallType, "tunnel"))
            {
              Request.E (1);
            }
            else {
              if (TextComparer.N (firewallType, "socks4"))
              {
                Request.E (2);
              }
              else {
                if (TextComparer.N (firewallType, "socks5"))
                {
                  Request.E (3);
                }
              }
            }
          }
        }
      }
      // Each indexed internalconfig entry is passed as a configuration line, in index order, after
      // all the named settings above.
      if ((u.GL ("internalconfig") > 0))
      {
        configCount = (u.Pr ().dv ("internalconfig"));
        configIndex = 0;
        for (; (configIndex < configCount); configIndex = (configIndex + 1))
        {
          this.Request.oN (u.ha ("internalconfig", configIndex));
        }
      }
      this.Request.oN (("KeepAlive=" 
                  + u.GJ ("UseHTTPKeepAlive")));
    }
    
    /// <summary>
    /// Sends TransferredRequest=On even without a logfile, so that LogResponse can read
    /// TransferredRequest back later. The one-line level 2 entry is written only when a logfile is
    /// set.
    /// </summary>
    protected internal void LogRequest(String operation)
    {
      Request.oN ("TransferredRequest=On");
      String logFile = (ConnectionStringUtil.cP (u.GJ ("logfile"), ""));
      if (!ConnectionStringUtil.BU (logFile))
      {
        TransferLogger2.u (logFile).b (2, "[Request] {0}", operation);
      }
    }
    
    /// <summary>
    /// Does nothing without a logfile. Otherwise it writes the status line at level 2, then at
    /// level 3 one block with the sent headers and request body, followed by a second block with
    /// the status line, response headers and response data. One buffer is reused for both blocks.
    /// </summary>
    protected internal void LogResponse()
    {
      String logFile = (ConnectionStringUtil.cP (u.GJ ("logfile"), ""));
      CharBuffer buffer;
      if (!ConnectionStringUtil.BU (logFile))
      {
        TransferLogger2.u (logFile).b (2, "[Response] {0}", Request.oN ("StatusLine"));
        buffer = (new CharBuffer());
        buffer.da ("[Request]\r\n[HTTP Headers]\r\n");
        buffer.da (ConnectionStringUtil.wd (new ChangeList<String>(), Request.oN ("SentHeaders"), null, false));
        buffer.da (Request.oN ("TransferredRequest"));
        TransferLogger2.u (logFile).x (3, buffer.ToString ());
        buffer.K (0);
        buffer.da ("[Response]\r\n[HTTP Headers]\r\n").da (Request.oN ("StatusLine")).da ("\r\n");
        buffer.da (Request.oN ("TransferredHeaders"));
        buffer.da (Request.oN ("TransferredData"));
        TransferLogger2.u (logFile).x (3, buffer.ToString ());
      }
    }
    
    /// <summary>
    /// Copies the resource at the given index of the last list result into the current output row.
    /// Child listing issues extra requests on a separate client, and all fields of the parent are
    /// read before that loop starts.
    /// </summary>
    protected internal void SetResourceFields(Int32 index)
    {
      // Both buffers stay empty for non-folders and when skipChildren is true, so ChildIds and
      // ChildLinks come out as null at the end.
      CharBuffer childIds = (new CharBuffer());
      CharBuffer childLinks = (new CharBuffer());
      String id = (Request.UF (index));
      // A type value of 1 marks a folder; the same flag decides below whether children are listed.
      Boolean isFolder = (Request.ov (index) == 1);
      String mimeType = (Request.Uq (index));
      u.hz ("Id", id);
      u.hz ("Name", 
              Request.UP (index));
      u.hz ("Description", Request.Ux (index));
      u.hz ("Extension", Request.Ul (index));
      u.hz ("MIMEType", Request.Uq (index));
      u.hz ("CreatedTime", Request.US (index));
      u.hz ("ModifiedTime", 
              Request.Ub (index));
      u.hz ("Size", (ConnectionStringUtil.BM (Request.oo (index))));
      u.hz ("OwnerName", Request.Ui (index));
      u.hz ("OwnerEmail", Request.Uz (index));
      u.hz ("Folder", (isFolder ? "TRUE" : "FALSE"));
      u.hz ("Starred", 
              ConnectionStringUtil.Be (Request.ok (index)));
      u.hz ("Trashed", 
              ConnectionStringUtil.Be (Request.oG (index)));
      u.hz ("Viewed", 
              ConnectionStringUtil.Be (Request.oy (index)));
      u.hz ("ParentIds", 
              ConnectionStringUtil.cP (Request.od (index), null));
      u.hz ("TeamDriveId", Request.oU (index));
      // Folders have their children listed unless skipChildren is true; the loop repeats while the
      // client returns a non-empty page token.
      if ((isFolder && !ConnectionStringUtil.cG (u.GJ ("skipChildren"), false)))
      {
        String pageToken = null;
        // The parent client is saved because Configure replaces Request. The finally block puts it
        // back, even when a child request throws, so the caller's loop can keep reading later
        // indexes from the parent's results.
        HttpRequestClient parentRequest = this.Request;
        try
        {
        // Rebuilds the client from the same stored settings and also resets ItemIndex to 0; with
        // no usable token and no apikey it throws the same exception as the first call.
        Configure(u);
        do
        {
          // Resets the query parameters left by the previous page before the filter and scope are
          // added again.
          this.Request.q ();
          this.Request.Io ("q", ("mimeType=\'" 
                              + (mimeType + "\'")));
          // Child requests get the same drive-scope parameters as the top-level listing.
          SetDriveScope();
          if (!ConnectionStringUtil.BU (pageToken))
          {
            this.Request.Io ("pageToken", pageToken);
          }
          try
          {
            this.LogRequest ("ListChildrenResources");
            Request.ox (id);
          }
          finally
          {
            LogResponse();
          }
          {
            Int32 childIndex = 0;
            for (; (childIndex < Request.V ()); childIndex = (childIndex + 1))
            {
              // Entries are joined with semicolons and nothing before the first, across all pages.
              // Child ids a and b give a;b, and links are joined the same way.
              childIds.da (((childIds.T () > 0) 
                          ? (";" + Request.W (childIndex)) : 
                          Request.W (childIndex)));
              childLinks.da (((childLinks.T () > 0) 
                          ? (";" + Request.m (childIndex)) : 
                          Request.m (childIndex)));
            }
          }
          // The next page token is read after the page's rows have been copied; an empty token
          // ends the loop.
          pageToken = Request.A ();
        }
        while (!ConnectionStringUtil.BU (pageToken));
        }
        finally
        {
          this.Request = parentRequest;
        }
      }
      // An empty buffer yields null rather than an empty string.
      u.hz ("ChildIds", 
              (ConnectionStringUtil.BU (childIds.ToString ()) ? null : childIds.ToString ()));
      u.hz ("ChildLinks", 
              (ConnectionStringUtil.BU (childLinks.ToString ()) ? null : childLinks.ToString ()));
    }
    
    /// <summary>
    /// Turns a capability bit mask into text: a set bit n selects descriptions[n], and the selected
    /// lines are joined with CRLF. A mask of 5 (binary 101) selects bits 0 and 2, giving the
    /// add-children line, CRLF, then the domainUsersOnly line. Only the 18 lowest bits are
    /// examined, and reordering the array changes which text each bit produces.
    /// </summary>
    internal void SetDriveCapabilities(Int32 index)
    {
      Int32 bit = 0;
      String[] descriptions = 
              new String[] {
                      "User can add children to the shared drive\'s folders.",
                      "User can change the shared drive\'s copyRequiresWriterPermission restriction.",
                      "User can change the shared drive\'s domainUsersOnly restriction.",
                      "User can change the shared drive\'s background image.",
                      "User can change the shared drive\'s driveMembersOnly restriction.",
                      "User can comment on the shared drive\'s files.",
                      "User can copy files in the shared drive.",
                      "User can permanently delete children from the shared drive\'s folders.",
                      "User can delete the shared drive.",
                      "User can download the shared drive\'s files.",
                      "User can edit the shared drive\'s files.",
                      "User can list children of folders in the shared drive.",
                      "User can add, remove, and update shared drive members.",
                      "User can read revisions of the shared drive\'s files.",
                      "User can rename the shared drive\'s files and folders.",
                      "User can rename the shared drive.",
                      "User can share the shared drive\'s files and folders.",
                      "User can trash children from the shared drive\'s folders."};
      Int32 capabilities = (Request.oA (index));
      CharBuffer buffer = (new CharBuffer());
      for (; (bit < descriptions.Length); bit = (bit + 1))
      {
        if ((((capabilities >> bit) 
                    & 1) > 0))
        {
          if ((buffer.T () > 0))
          {
            buffer.da ("\r\n");
          }
          buffer.da (descriptions[bit]);
        }
      }
      u.hz ("Id", Request.om (index));
      u.hz ("Name", Request.oh (index));
      u.hz ("Capabilities", buffer.ToString ());
      u.hz ("CreatedTime", Request.oW (index));
    }
    
    /// <summary>
    /// Adds drive-scope query parameters to the current Request, so it must run after any parameter
    /// reset and before the list call. With TeamDriveSupport on, a TeamDriveId narrows corpora to
    /// that drive, and without one corpora is allDrives. DomainSharedFilesOnly adds corpora=domain
    /// last, after whichever value was set above.
    /// </summary>
    protected internal void SetDriveScope()
    {
      if (TeamDriveSupport)
      {
        Request.Io ("includeItemsFromAllDrives", "true");
        if (!ConnectionStringUtil.BU (u.GJ ("TeamDriveId")))
        {
          Request.Io ("corpora", "drive");
          Request.Io ("driveId", u.GJ ("TeamDriveId"));
        }
        else
        {
          Request.Io ("corpora", "allDrives");
        }
      }
      else
      {
        Request.Io ("includeItemsFromAllDrives", "false");
      }
      if (DomainSharedFilesOnly)
      {
        Request.Io ("corpora", "domain");
      }
    }
    
    /// <summary>
    /// The IRequestListener callbacks have empty bodies, so any event passed to this object is
    /// ignored.
    /// </summary>
    public void OnMessage(String name, String text, Boolean flag, String detail, Int32 code)
    {}
    public void OnColumns(Int32 index, Int32 count, System.Boolean[] flags)
    {}
    
    public void OnRow(String name, Int32 index, Int32 count, String key, String value, Boolean flag)
    {}
    
    public void OnWideRow(String name, String key, String value, String type, Int32 index, String label, String description, String text, Int64 size, Boolean flag)
    {}
    
    public void OnBinaryRow(Int32 index, Int64 offset, Int32 length, Byte[] data)
    {}
    
    public void OnNumericRow(Int32 index, Int64 first, Int64 second, Int32 count)
    {}
    
    public void OnValue(Int32 index, String key, String value)
    {}
    
    public void OnHeader(String name, String key, String value, Boolean flag, Int32 index, Int32 count)
    {}
    
    /// <summary>
    /// Null until Configure runs; replaced by each Configure call, and temporarily by
    /// SetResourceFields while it lists a folder's children.
    /// </summary>
    protected internal HttpRequestClient Request = null;
    
    /// <summary>
    /// Stays empty unless Configure finds OAuthAccessToken or authtoken.
    /// </summary>
    protected internal System.String AccessToken = "";
    
    protected internal String ExtraText = null;
    
    /// <summary>
    /// Both flags are read by Configure from the TeamDriveSupport and DomainSharedFilesOnly
    /// settings and consumed by SetDriveScope.
    /// </summary>
    protected internal Boolean TeamDriveSupport = false;
    
    protected internal Boolean DomainSharedFilesOnly = false;
    
    /// <summary>
    /// Built from ConfigNamespaces followed by the input descriptions. ConfigNamespaces is static,
    /// so it is already set when this instance field is initialised, even though it is declared
    /// later.
    /// </summary>
    protected internal String ConfigInputDefinitions = (ConfigNamespaces 
                + "<input name=OAuthAccessToken desc=\'The OAuth access token obtained by completing the GetOAuthAcce" +
                "ssToken stored procedure.\' " +
                "/><input name=\'timeout\'           desc=\'The timeout, in seconds, for the" +
                " operation to complete. Zero (0) means no timeout.\' default=\'60\' /><input " +
                "name=\'proxy_server\'      desc=\'The IP address or host name of the prox" +
                "y server used for the request.\' source=\'proxy_server\' /><input name=\'pro" +
                "xy_auto\'        desc=\'Whether or not the proxy should be detected fro" +
                "m Windows system settings. This takes precedence over other proxy settings" +
                " and is not available in Java.\' source=\'proxy_auto\' value=\'TRUE,FALSE\' defa" +
                "ult=\'FALSE\' /><input name=\'proxy_port\'        desc=\'The port number of the" +
                " proxy server.\' source=\'proxy_port\' /><input name=\'proxy_user\'        desc=" +
                "\'The user Id used to authenticate with the proxy server.\' source=\'proxy_user\'" +
                " /><input name=\'proxy_password\'    desc=\'The password used to authentica" +
                "te with the proxy server.\' source=\'proxy_password\' /><input name=\'proxy_aut" +
                "hscheme\'  desc=\'The authentication scheme of the proxy server.\'  values=\'BA" +
                "SIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE\' def=\'BASIC\' /><input name=\'proxy_" +
                "authtoken\'   desc=\'The proxy authentication token.\' /><input name=\'proxy_ss" +
                "ltype\'     desc=\'The SSL type of the proxy server.\'  values=\'AUTO, ALWAYS" +
                ", NEVER, TUNNEL\' def=\'AUTO\'/><input name=\'firewall_server\'   desc=\'The IP add" +
                "ress or host name of the firewall.\' source=\'firewall_host\' /><input name=\'f" +
                "irewall_port\'     desc=\'The port number of the firewall.\' source=\'fir" +
                "ewall_port\' /><input name=\'firewall_user\'     desc=\'The user Id used to auth" +
                "enticate with the firewall.\' source=\'firewall_user\' /><input name=\'firewal" +
                "l_password\' desc=\'The password used to authenticate with the firewall.\' s" +
                "ource=\'firewall_password\' /><input name=\'firewall_type\'     desc=\'The type " +
                "of the firewall.\' values=\'NONE,TUNNEL,SOCKS4,SOCKS5\' source=\'firewall_type" +
                "\' default=\'NONE\'/><input name=sslcert             desc=\'The SSL certificate " +
                "to be accepted from the server. Any other certificate will be rejected. Th" +
                "is can take the form of a full PEM certificate, the path to a file contain" +
                "ing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thum" +
                "bprint. If not specified any valid certificate will be accepted.\' def=\'TRUST" +
                "ED\'/><input name=internalconfig#     desc=\'Sets an internal configuration se" +
                "tting.\'/><input name=\'logfile\'           desc=\'The file where exchanged/tran" +
                "sferred data is logged.\'/><input name=\'verbosity\'         desc=\'The detail lev" +
                "el to use when logging the exchanged/transferred data to the file specifie" +
                "d by the logfile input.\'/>");
    
    public DriveOperationBase()
    {}
    public static System.String ConfigNamespaces = ("<ns name=\'http://www.melmetro.com/ns?GoogleDriveOps/v1/\' />");
  }
  
  /// <summary>
  /// Adds a permission to ResourceId from the Role, Type, EmailAddress, Domain and
  /// AllowFileDiscovery inputs and reports the new permission id.
  /// </summary>
  internal class CreatePermissionOperation : DriveOperationBase, IOperation
  {
    /// <summary>
    /// Returns null, as every operation here does; the list operations carry their paging through
    /// NextPageToken, OldPageToken and ResultsSoFar values instead.
    /// </summary>
    public System.String GetPageToken()
    {
      System.String pageToken = null;
      return pageToken;
    }
    
    public void Execute(OperationContext context)
    {
      Configure(context);
      Request.W ();
      String role = (ConnectionStringUtil.cP (context.GJ ("Role"), ""));
      // Role codes 0 to 5 are READER, COMMENTER, WRITER, OWNER, FILE_ORGANIZER and ORGANIZER, the
      // same numbering ListPermissionsOperation decodes. OWNER also sends transferOwnership=true,
      // and an unmatched role sets no role.
      if (TextComparer.N (role, "READER"))
      {
        Request.F (ItemIndex, 0);
      }
      else {
        if (TextComparer.N (role, "COMMENTER"))
        {
          Request.F (ItemIndex, 1);
        }
        else {
          if (TextComparer.N (role, "WRITER"))
          {
            Request.F (ItemIndex, 2);
          }
          else {
            if (TextComparer.N (role, "OWNER"))
            {
              Request.F (ItemIndex, 3);
              Request.Io ("transferOwnership", "true");
            }
            else {
              if (TextComparer.N (role, "FILE_ORGANIZER"))
              {
                Request.F (ItemIndex, 4);
              }
              else {
                if (TextComparer.N (role, "ORGANIZER"))
                {
                  Request.F (ItemIndex, 5);
                }
              }
            }
          }
        }
      }
      // Discovery stays false unless AllowFileDiscovery is given and tests as true, and it is
      // applied only for the DOMAIN and ANYONE types.
      Boolean allowDiscovery = false;
      if (!ConnectionStringUtil.BU (context.GJ ("AllowFileDiscovery")))
      {
        allowDiscovery = ConnectionStringUtil.cz (context.GJ ("AllowFileDiscovery"), "true");
      }
      String type = (ConnectionStringUtil.cP (context.GJ ("Type"), ""));
      // Type codes 0 to 3 are USER, GROUP, DOMAIN and ANYONE, matching the decoding in
      // ListPermissionsOperation.
      if (TextComparer.N (type, "USER"))
      {
        Request.Y (ItemIndex, 0);
      }
      else {
        if (TextComparer.N (type, "GROUP"))
        {
          Request.Y (ItemIndex, 1);
        }
        else {
          if (TextComparer.N (type, "DOMAIN"))
          {
            Request.Y (ItemIndex, 2);
            Request.o (ItemIndex, allowDiscovery);
          }
          else {
            if (TextComparer.N (type, "ANYONE"))
            {
              Request.Y (ItemIndex, 3);
              Request.o (ItemIndex, allowDiscovery);
            }
          }
        }
      }
      if (!ConnectionStringUtil.BU (context.GJ ("EmailAddress")))
      {
        Request.K (ItemIndex, context.GJ ("EmailAddress"));
      }
      if (!ConnectionStringUtil.BU (context.GJ ("Domain")))
      {
        Request.E (ItemIndex, context.GJ ("Domain"));
      }
      String permissionId = ("");
      try
      {
        LogRequest ("AddPermission");
        Request.g (ItemIndex, 1);
        Request.ob (ResourceId);
      }
      finally
      {
        LogResponse();
      }
      // Success depends only on a non-empty permission id at index 0 of the response; a call that
      // throws never reaches this point.
      permissionId = Request.Ud (0);
      if (!ConnectionStringUtil.BU (permissionId))
      {
        context.hz ("Success", "TRUE");
        context.hz ("PermissionId", permissionId);
        context.hz ("ResourceId", ResourceId);
      }
      else
      {
        context.hz ("Success", "FALSE");
      }
      context.PB ();
    }
  }
  
  /// <summary>
  /// Creates a shared drive named by the Name input and writes the returned id; no Success value is
  /// set.
  /// </summary>
  internal class AddTeamDriveOperation : DriveOperationBase, IOperation
  {
    public System.String GetPageToken()
    {
      System.String pageToken = null;
      return pageToken;
    }
    
    public void Execute(OperationContext context)
    {
      Configure(context);
      String driveId;
      try
      {
        LogRequest ("AddTeamDrive");
        driveId = Request.IM (context.GJ ("Name"), ConnectionStringUtil.vS ());
      }
      finally
      {
        LogResponse();
      }
      context.hz ("Id", driveId);
      context.PB ();
    }
  }
  
  /// <summary>
  /// Creates a folder from the Name, Description, Starred and ParentIds inputs and reports its id.
  /// </summary>
  internal class CreateFolderOperation : DriveOperationBase, IOperation
  {
    public System.String GetPageToken()
    {
      System.String pageToken = null;
      return pageToken;
    }
    
    public void Execute(OperationContext context)
    {
      Configure(context);
      Request.b ();
      Request.oN ("IncludeFolderProperties=true");
      if (!ConnectionStringUtil.BU (context.GJ ("Description")))
      {
        Request.l (ItemIndex, context.GJ ("Description"));
      }
      Request.Z (ItemIndex, ConnectionStringUtil.cG (context.GJ ("Starred"), false));
      // ParentIds is passed as an empty string, not null, when it is not supplied.
      String parentIds = "";
      if (!ConnectionStringUtil.BU (context.GJ ("ParentIds")))
      {
        parentIds = context.GJ ("ParentIds");
      }
      String folderId = ("");
      try
      {
        LogRequest ("CreateFolder");
        folderId = Request.II (context.GJ ("Name"), parentIds);
      }
      finally
      {
        LogResponse();
      }
      // Success is TRUE only when a non-empty folder id comes back.
      if (!ConnectionStringUtil.BU (folderId))
      {
        context.hz ("Success", "TRUE");
        context.hz ("Id", folderId);
      }
      else
      {
        context.hz ("Success", "FALSE");
      }
      context.PB ();
    }
  }
  
  /// <summary>
  /// Creates a spreadsheet-typed file titled by the Title input. Description, Starred, Restricted
  /// and Parents are applied to item ItemIndex before the call.
  /// </summary>
  internal class CreateSpreadsheetOperation : DriveOperationBase, IOperation
  {
    public System.String GetPageToken()
    {
      System.String pageToken = null;
      return pageToken;
    }
    
    public void Execute(OperationContext context)
    {
      Configure(context);
      Request.oN ("IncludeFolderProperties=true");
      Request.b ();
      if (!ConnectionStringUtil.BU (context.GJ ("Description")))
      {
        Request.l (ItemIndex, context.GJ ("Description"));
      }
      Request.Z (ItemIndex, ConnectionStringUtil.cG (context.GJ ("Starred"), false));
      Request.H (ItemIndex, ConnectionStringUtil.cG (context.GJ ("Restricted"), false));
      if (!ConnectionStringUtil.BU (context.GJ ("Parents")))
      {
        Request.D (ItemIndex, context.GJ ("Parents"));
      }
      String spreadsheetId = ("");
      try
      {
        LogRequest ("CreateSpreadsheet");
        // The fixed MIME type decides the file kind; Success follows the same non-empty id rule as
        // CreateFolderOperation.
        spreadsheetId = Request.IP (context.GJ ("Title"), "application/vnd.google-apps.spreadsheet");
      }
      finally
      {
        LogResponse();
      }
      if (!ConnectionStringUtil.BU (spreadsheetId))
      {
        context.hz ("Success", "TRUE");
        context.hz ("Id", spreadsheetId);
      }
      else
      {
        context.hz ("Success", "FALSE");
      }
      context.PB ();
    }
  }
  
  /// <summary>
  /// Removes the permission named by PermissionId from ResourceId. Success is set to TRUE once the
  /// call returns, and any exception skips it.
  /// </summary>
  internal class DeletePermissionOperation : DriveOperationBase, IOperation
  {
    public System.String GetPageToken()
    {
      System.String pageToken = null;
      return pageToken;
    }
    
    public void Execute(OperationContext context)
    {
      Configure(context);
      Request.W ();
      Request.R (ItemIndex, context.GJ ("PermissionId"));
      try
      {
        LogRequest ("DeletePermission");
        Request.g (ItemIndex, 3);
        Request.ob (ResourceId);
      }
      finally
      {
        LogResponse();
      }
      context.hz ("Success", "TRUE");
      context.PB ();
    }
  }
  
  /// <summary>
  /// Deletes ResourceId; Success is written only when the call returns without throwing.
  /// </summary>
  internal class DeleteResourceOperation : DriveOperationBase, IOperation
  {
    public System.String GetPageToken()
    {
      System.String pageToken = null;
      return pageToken;
    }
    
    public void Execute(OperationContext context)
    {
      Configure(context);
      try
      {
        LogRequest ("DeleteResource");
        Request.oT (ResourceId);
      }
      finally
      {
        LogResponse();
      }
      context.hz ("Success", "TRUE");
      context.PB ();
    }
  }
  
  /// <summary>
  /// Deletes the shared drive given by the Id input directly, not through ResourceId, although
  /// Configure also copies Id into ResourceId when the ResourceId check fails.
  /// </summary>
  internal class DeleteTeamDriveOperation : DriveOperationBase, IOperation
  {
    public System.String GetPageToken()
    {
      System.String pageToken = null;
      return pageToken;
    }
    
    public void Execute(OperationContext context)
    {
      Configure(context);
      try
      {
        LogRequest ("DeleteTeamDrive");
        Request.oj (context.GJ ("Id"));
      }
      finally
      {
        LogResponse();
      }
      context.hz ("Success", "TRUE");
      context.PB ();
    }
  }
  
  /// <summary>
  /// Downloads ResourceId either to the localfile path or into memory, and returns the in-memory
  /// bytes as FileData.
  /// </summary>
  internal class DownloadFileOperation : DriveOperationBase, IOperation
  {
    internal static byte[] CachedData = null;
    public System.String GetPageToken()
    {
      System.String pageToken = null;
      return pageToken;
    }
    
    public void Execute(OperationContext context)
    {
      Configure(context);
      String localFile = context.GJ ("localfile");
      // With a localfile, the object stored under connection must be a FileConnection; the cast
      // throws for any other type.
      if (!ConnectionStringUtil.BU (localFile))
      {
        FileConnection connection = (FileConnection)context.Gz ("connection");
        connection.K (ConnectionKind.m, "DownloadFile");
      }
      Request.x (ConnectionStringUtil.cP (localFile, null));
      // Overwrite is passed as a flag, and FileFormat is passed as an empty string when it is not
      // given.
      Request.l (ConnectionStringUtil.cG (context.GJ ("Overwrite"), false));
      try
      {
        LogRequest ("DownloadFile");
        Request.IE (ResourceId, ConnectionStringUtil.cP (context.GJ ("FileFormat"), ""));
      }
      finally
      {
        LogResponse();
      }
      // FileData is only filled when bytes were kept in memory. An absent Encoding counts as its
      // declared default BASE64; an Encoding other than NONE or BASE64 leaves FileData unset, and
      // Success is still TRUE.
      if ((Request.D ().Length > 0))
      {
        String encoding = (ConnectionStringUtil.cP (context.GJ ("Encoding"), "BASE64"));
        if (TextComparer.N (encoding, "NONE"))
        {
          context.hz ("FileData", (ConnectionStringUtil.nS (Request.D ())));
        }
        else {
          if (TextComparer.N (encoding, "BASE64"))
          {
            context.hz ("FileData", (ConnectionStringUtil.ne (Request.D ())));
          }
        }
      }
      context.hz ("Success", "TRUE");
      context.PB ();
    }
  }
  
  /// <summary>
  /// Maps English error texts to Japanese ones. Localize returns the translation only for a culture
  /// equal to Localization.A and a non-empty lookup result, and otherwise returns the message
  /// unchanged.
  /// </summary>
  internal class LocalizedMessages : ErrorMessageBase
  {
    private NameValueMap<System.String, System.String> messages = null;
    protected internal LocalizedMessages()
    {
      this.messages = (new NameValueMap<String, String>());
      // Keys must equal the English messages exactly as they are passed to CreateException, or no
      // translation is found.
      this.messages.D ("You must supply the OAuthAccessToken.", "OAuthAccessTokenを提供する必要があります。");
      this.messages.D ("You must specify either the LocalFile path or FileData.", "LocalFileパス" +
                  "またはFileDataのいずれかを指定する必要があります。");
    }
    
    public System.String Localize(System.String culture, System.String message)
    {
      System.String result = message;
      if (culture.Equals (Localization.A))
      {
        System.String translated = this.messages.u (message);
        if (!ConnectionStringUtil.BU (translated))
        {
          result = translated;
        }
      }
      System.String localized = result;
      return localized;
    }
    
    /// <summary>
    /// Passes the shared Instance together with the title, message and args to Localization.T.
    /// </summary>
    public static NotImplementedFeatureException CreateException(System.String title, System.String message, params Object[] args)
    {
      NotImplementedFeatureException exception = Localization.T (Instance, title, message, args);
      return exception;
    }
    
    /// <summary>
    /// Created at type initialisation, so the constructor has filled the map before any
    /// CreateException call.
    /// </summary>
    public static LocalizedMessages Instance = (new LocalizedMessages());
  }
  
  /// <summary>
  /// Lists the permissions on ResourceId, one result per permission, resuming from NextPageToken
  /// and continuing the ResultsSoFar count across calls.
  /// </summary>
  internal class ListPermissionsOperation : DriveOperationBase, IOperation
  {
    public System.String GetPageToken()
    {
      System.String pageToken = null;
      return pageToken;
    }
    
    public void Execute(OperationContext context)
    {
      Configure(context);
      if (!ConnectionStringUtil.BU (context.GJ ("NextPageToken")))
      {
        Request.F (context.GJ ("NextPageToken"));
      }
      // Limit -1 means no limit. The page size is the limit when it lies from 1 to 99 and 100
      // otherwise: Limit 25 asks for 25, while Limit 250 or -1 asks for 100.
      Int32 limit = ConnectionStringUtil.cS (context.GJ ("Limit"), -1);
      Int32 resultsSoFar = ConnectionStringUtil.cS (context.GJ ("ResultsSoFar"), 0);
      Request.Io ("pageSize", (""
                  + (((0 < limit) 
                              && (limit < 100)) ? limit : 
                  100)));
      try
      {
        try
        {
          LogRequest ("ListPermissions");
          Request.ol (ResourceId);
        }
        catch (ProviderException ex)
        {
          // A ProviderException whose text from nL contains not found is not rethrown, so
          // execution continues into the loop below over whatever the client holds.
          Boolean notFound = (ConnectionStringUtil.nL (ex).Contains ("not found"));
          if (!notFound)
          {
            throw ex;
          }
        }
      }
      finally
      {
        LogResponse();
      }
      String nextPageToken = Request.s ();
      {
        Int32 index = 0;
        for (; (index < Request.o ()); index = (index + 1))
        {
          // The stop test counts rows across calls: with Limit 150 and ResultsSoFar 100 from a
          // previous call, at most 50 more rows are written. A Limit of 0 writes no rows.
          if (((resultsSoFar >= limit) 
                      && !(limit == -1)))
          {
            break;
          }
          resultsSoFar = (resultsSoFar + 1);
          String role = ("");
          // Decodes the same role and type codes CreatePermissionOperation sends; an unknown code
          // leaves the text empty.
          if ((Request.Uo (index) == 0))
          {
            role = "READER";
          }
          else {
            if ((Request.Uo (index) == 2))
            {
              role = "WRITER";
            }
            else {
              if ((Request.Uo (index) == 3))
              {
                role = "OWNER";
              }
              else {
                if ((Request.Uo (index) == 1))
                {
                  role = "COMMENTER";
                }
                else {
                  if ((Request.Uo (index) == 5))
                  {
                    role = "ORGANIZER";
                  }
                  else {
                    if ((Request.Uo (index) == 4))
                    {
                      role = "FILE_ORGANIZER";
                    }
                  }
                }
              }
            }
          }
          String type = ("");
          if ((Request.UG (index) == 0))
          {
            type = "USER";
          }
          else {
            if ((Request.UG (index) == 1))
            {
              type = "GROUP";
            }
            else {
              if ((Request.UG (index) == 2))
              {
                type = "DOMAIN";
              }
              else {
                if ((Request.UG (index) == 3))
                {
                  type = "ANYONE";
                }
              }
            }
          }
          // AllowFileDiscovery stays null for USER and GROUP and is the text true or false for
          // DOMAIN and ANYONE.
          String allowDiscovery = null;
          if ((type.Equals ("ANYONE") 
                      || type.Equals ("DOMAIN")))
          {
            allowDiscovery = ((Request.q (index) ? "true" : "false"));
          }
          context.hz ("PermissionId", Request.Ud (index));
          context.hz ("ResourceId", ResourceId);
          context.hz ("Role", role);
          context.hz ("Type", type);
          context.hz ("EmailAddress", 
                  Request.i (index));
          context.hz ("Domain", Request.b (index));
          context.hz ("AllowFileDiscovery", allowDiscovery);
          // Paging values go only on the page's last row, when a token exists and differs from
          // OldPageToken; the OldPageToken check keeps the same token from being handed out twice.
          if ((((index + 1) 
                      == Request.o ()) 
                      && !ConnectionStringUtil.BU (nextPageToken) 
                      && !ConnectionStringUtil.cz (nextPageToken, context.GJ ("OldPageToken"))))
          {
            context.hz ("NextPageToken", nextPageToken);
            context.hz ("ResultsSoFar", (""+resultsSoFar));
            context.hz ("OldPageToken", nextPageToken);
          }
          context.PB ();
        }
      }
    }
  }
  
  /// <summary>
  /// Lists files and folders, optionally under Id, using the Query, OrderBy, IncludeFiles and
  /// paging inputs, and writes one result per resource through SetResourceFields.
  /// </summary>
  internal class ListResourcesOperation : DriveOperationBase, IOperation
  {
    public System.String GetPageToken()
    {
      System.String pageToken = null;
      return pageToken;
    }
    
    public void Execute(OperationContext context)
    {
      Configure(context);
      if (!ConnectionStringUtil.BU (context.GJ ("IncludeFiles")))
      {
        Request.oN (("IncludeFiles=" 
                    + context.GJ ("IncludeFiles")));
      }
      if (!ConnectionStringUtil.BU (context.GJ ("NextPageToken")))
      {
        Request.Uj (context.GJ ("NextPageToken"));
      }
      if (!ConnectionStringUtil.BU (context.GJ ("Query")))
      {
        Request.Io ("q", context.GJ ("Query"));
      }
      if (!ConnectionStringUtil.BU (context.GJ ("OrderBy")))
      {
        Request.Io ("orderBy", context.GJ ("OrderBy"));
      }
      Int32 limit = ConnectionStringUtil.cS (context.GJ ("Limit"), -1);
      Int32 resultsSoFar = ConnectionStringUtil.cS (context.GJ ("ResultsSoFar"), 0);
      // Page size is capped at 1000 here: Limit 300 asks for 300, while Limit 5000 or -1 asks for
      // 1000.
      Request.Io ("pageSize", (""
                  + (((0 < limit) 
                              && (limit < 1000)) ? limit : 
                  1000)));
      // Scope parameters are added after q and orderBy and before the list call.
      SetDriveScope();
      try
      {
        try
        {
          LogRequest ("ListResources");
          // The Id input chooses between two different request calls.
          if (!ConnectionStringUtil.BU (context.GJ ("Id")))
          {
            Request.oS (context.GJ ("Id"));
          }
          else
          {
            Request.nn ();
          }
        }
        catch (ProviderException ex)
        {
          Boolean notFound = (ConnectionStringUtil.nL (ex).Contains ("not found"));
          if (!notFound)
          {
            throw ex;
          }
        }
      }
      finally
      {
        LogResponse();
      }
      String nextPageToken = Request.g ();
      {
        Int32 index = 0;
        for (; (index < Request.l ()); index = (index + 1))
        {
          if (((resultsSoFar >= limit) 
                      && !(limit == -1)))
          {
            break;
          }
          resultsSoFar = (resultsSoFar + 1);
          // SetResourceFields may swap Request while it lists a folder's children, but it restores
          // it, so Request.l() and later indexes still refer to this page.
          SetResourceFields(index);
          // The token is also withheld when the limit has just been reached. With Limit 1000 and a
          // full page of 1000, ResultsSoFar reaches 1000 on the last row, so no NextPageToken is
          // written.
          if ((((index + 1) 
                      == Request.l ()) 
                      && !((resultsSoFar >= limit) && (limit != -1)) 
                      && !ConnectionStringUtil.BU (nextPageToken) 
                      && !ConnectionStringUtil.cz (nextPageToken, context.GJ ("OldPageToken"))))
          {
            context.hz ("NextPageToken", nextPageToken);
            context.hz ("ResultsSoFar", (""+resultsSoFar));
            context.hz ("OldPageToken", nextPageToken);
          }
          context.PB ();
        }
      }
    }
  }
  
  /// <summary>
  /// Lists shared drives, passing Query, OrderBy and DomainAdminAccess as query parameters, and
  /// writes Id, Name, Capabilities and CreatedTime for each drive through SetDriveCapabilities.
  /// </summary>
  internal class ListTeamDrivesOperation : DriveOperationBase, IOperation
  {
    public System.String GetPageToken()
    {
      System.String pageToken = null;
      return pageToken;
    }
    
    public void Execute(OperationContext context)
    {
      Configure(context);
      if (!ConnectionStringUtil.BU (context.GJ ("NextPageToken")))
      {
        Request.oc (context.GJ ("NextPageToken"));
      }
      if (!ConnectionStringUtil.BU (context.GJ ("Query")))
      {
        Request.Io ("q", context.GJ ("Query"));
      }
      if (!ConnectionStringUtil.BU (context.GJ ("OrderBy")))
      {
        Request.Io ("orderBy", context.GJ ("OrderBy"));
      }
      if (!ConnectionStringUtil.BU (context.GJ ("DomainAdminAccess")))
      {
        Request.Io ("useDomainAdminAccess", context.GJ ("DomainAdminAccess"));
      }
      Int32 limit = ConnectionStringUtil.cS (context.GJ ("Limit"), -1);
      Int32 resultsSoFar = ConnectionStringUtil.cS (context.GJ ("ResultsSoFar"), 0);
      // Page size follows the same rule as ListPermissionsOperation, capped at 100.
      Request.Io ("pageSize", (""
                  + (((0 < limit) 
                              && (limit < 100)) ? limit : 
                  100)));
      try
      {
        LogRequest ("ListTeamDrives");
        Request.nV ();
      }
      finally
      {
        LogResponse();
      }
      String nextPageToken = Request.Z ();
      {
        Int32 index = 0;
        for (; (index < Request.nA ()); index = (index + 1))
        {
          if (((resultsSoFar >= limit) 
                      && !(limit == -1)))
          {
            break;
          }
          resultsSoFar = (resultsSoFar + 1);
          SetDriveCapabilities(index);
          // Uses the same last-row rule as ListResourcesOperation. Limit 250 over pages of 100
          // writes the token after rows 100 and 200, and the third call stops at row 250 without
          // one.
          if ((((index + 1) 
                      == Request.nA ()) 
                      && !((resultsSoFar >= limit) && (limit != -1)) 
                      && !ConnectionStringUtil.BU (nextPageToken) 
                      && !ConnectionStringUtil.cz (nextPageToken, context.GJ ("OldPageToken"))))
          {
            context.hz ("NextPageToken", nextPageToken);
            context.hz ("ResultsSoFar", (""+resultsSoFar));
            context.hz ("OldPageToken", nextPageToken);
          }
          context.PB ();
        }
      }
    }
  }
  
  /// <summary>
  /// Moves ResourceId to the trash; Success is written only when the call returns without throwing.
  /// </summary>
  internal class MoveToTrashOperation : DriveOperationBase, IOperation
  {
    public System.String GetPageToken()
    {
      System.String pageToken = null;
      return pageToken;
    }
    
    public void Execute(OperationContext context)
    {
      Configure(context);
      try
      {
        LogRequest ("MovetoTrash");
        Request.oq (ResourceId);
      }
      finally
      {
        LogResponse();
      }
      context.hz ("Success", "TRUE");
      context.PB ();
    }
  }
  
  /// <summary>
  /// Restores ResourceId from the trash, with the same Success rule as MoveToTrashOperation.
  /// </summary>
  internal class RestoreFromTrashOperation : DriveOperationBase, IOperation
  {
    public System.String GetPageToken()
    {
      System.String pageToken = null;
      return pageToken;
    }
    
    public void Execute(OperationContext context)
    {
      Configure(context);
      try
      {
        LogRequest ("RestoreFromTrash");
        Request.oF (ResourceId);
      }
      finally
      {
        LogResponse();
      }
      context.hz ("Success", "TRUE");
      context.PB ();
    }
  }
}
