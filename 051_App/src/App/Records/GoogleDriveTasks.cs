/*
 * Implements Google Drive commands as handler classes: each Execute reads named inputs from an
 * ICommandContext, drives one HttpConnection, writes output fields and calls PushResult once per
 * row. DriveOperationBase builds that connection from the inputs (authorization header, timeout,
 * proxy, firewall and internal settings). It also supplies request and response logging, query
 * filters for listing across shared drives, and helpers that copy a resource's or a shared drive's
 * fields into outputs. Every Execute calls Configure first, because Configure creates Connection
 * and sets ResourceId; each request is preceded by LogRequest and followed, in a finally block, by
 * LogResponse. The listing handlers page through results by taking NextPageToken, ResultsSoFar and
 * OldPageToken inputs and emitting them again on the last row they push, while ErrorMessages turns
 * English error text into a CommandException that can be shown in Japanese.
 */
using System;
using System.Collections.Generic;
namespace App.Records
{
    /// <summary>
    /// Shared setup and helpers for every Drive handler; it registers itself as the connection's
    /// response sink, but its sink callbacks all have empty bodies, so results are read through
    /// Connection getters after each call.
    /// </summary>
    internal class DriveOperationBase : CommandBase, IResponseSink2
    {
        /// <summary>
        /// Slot index used when setting permission or resource fields on the connection; Configure
        /// resets it to 0, so each handler writes a single entry at slot 0.
        /// </summary>
        protected internal int RowIndex;
        /// <summary>
        /// Retry settings read in Configure from MaximumRequestRetries and RetryWaitTime,
        /// defaulting to 5 and 2 when those inputs are absent.
        /// </summary>
        protected internal int MaxRetries;
        protected internal int RetryWaitTime;
        /// <summary>
        /// Target resource, taken from the ResourceId input or, when that is empty, from Id; stays
        /// null if both are empty.
        /// </summary>
        protected internal string ResourceId;
        /// <summary>
        /// Creates a new HttpConnection for this call and applies every connection-level input to
        /// it, so it must run before any other member touches Connection. Throws a CommandException
        /// when neither an apikey input nor an access token is supplied.
        /// </summary>
        public void Configure(ICommandContext context)
        {
            // A new connection on each call, so settings applied by an earlier Execute on the same
            // object are not carried into this one.
            Connection = new HttpConnection();
            // Routes the connection's parse events to this object's IResponseSink2 callbacks.
            Connection.SetResponseSink(this);
            Context = context;
            Connection.Config("UserAgent=EvdeFen Data Provider Engine - www.provider.example - Accepts: gzip");
            RowIndex = 0;
            bool hasApiKey, hasToken;
            int timeout;
            string authScheme, proxyToken, proxySslType, firewallServer, firewallUser, firewallType;
            int configCount;
            // ResourceId takes precedence over Id; for example, ResourceId empty and Id 'abc'
            // leaves ResourceId as 'abc'.
            bool skip = StringUtil.IsEmpty(context.GetInput("ResourceId"));
            if (!skip)
            {
                ResourceId = context.GetInput("ResourceId");
            }
            else
            {
                skip = StringUtil.IsEmpty(context.GetInput("Id"));
                if (!skip)
                {
                    ResourceId = context.GetInput("Id");
                }
            }
            // Both flags default to false and are read later by ApplyListFilters, so they must be
            // set before any listing query is built.
            TeamDriveSupport = StringUtil.ToBool(Context.GetInput("TeamDriveSupport"), false);
            DomainSharedFilesOnly = StringUtil.ToBool(Context.GetInput("DomainSharedFilesOnly"), false);
            MaxRetries = StringUtil.ToInt(context.GetInput("MaximumRequestRetries"), 5);
            RetryWaitTime = StringUtil.ToInt(context.GetInput("RetryWaitTime"), 2);
            // OAuthAccessToken takes precedence over authtoken; when both are empty AccessToken
            // keeps its initial empty string.
            skip = StringUtil.IsEmpty(context.GetInput("OAuthAccessToken"));
            if (!skip)
            {
                AccessToken = context.GetInput("OAuthAccessToken");
            }
            else
            {
                skip = StringUtil.IsEmpty(context.GetInput("authtoken"));
                if (!skip)
                {
                    AccessToken = context.GetInput("authtoken");
                }
            }
            // With an apikey input present, this step sets no header and requires no token.
            // Otherwise a non-empty token becomes a Bearer Authorization header, and a missing
            // token raises the localizable 'You must supply the OAuthAccessToken.' error.
            hasApiKey = !StringUtil.IsEmpty(Context.GetInput("apikey"));
            hasToken = !StringUtil.IsEmpty(AccessToken);
            skip = !hasApiKey;
            if (!skip)
            {
            }
            else
            {
                skip = !hasToken;
                if (!skip)
                {
                    Connection.SetAuthorization("Bearer " + AccessToken);
                }
                else
                {
                    // The English message is also the lookup key in ErrorMessages, so changing the
                    // text here drops the Japanese translation unless the dictionary key changes
                    // with it.
                    throw ErrorMessages.CreateError("Google Drive Exception", "You must supply the OAuthAccessToken.", new object[0]);
                }
            }
            // When OfflineTestsTcl is 'true' in any case, requests go to a local host on the port
            // named by RandomTclServerPort instead of the normal host.
            skip = !StringUtil.EqualsIgnoreCase(context.GetInput("OfflineTestsTcl"), "true");
            if (!skip)
            {
                Connection.Config("HostName=http://127.0.0.1:" + context.GetInput("RandomTclServerPort"));
            }
            // A timeout is applied only when it is positive; zero or a negative value leaves the
            // connection's own default in place.
            timeout = IntParser.Parse(Context.GetInput("timeout"));
            skip = timeout <= 0;
            if (!skip)
            {
                Connection.SetTimeout(timeout);
            }
            // proxy_auto equal to 'true' in any case turns on system proxy detection and
            // configures the connection not to raise proxy read errors.
            skip = !StringUtil.EqualsIgnoreCase(Context.GetInput("proxy_auto"), "true");
            if (!skip)
            {
                Connection.Config("RaiseProxyReadErrors=false");
                Connection.SetProxyAutoDetect(true);
            }
            // Manual proxy settings apply only when proxy_server is non-empty and proxy_auto is
            // 'false' ignoring case, so an empty proxy_auto input skips this whole block even with
            // a server given.
            skip = StringUtil.IsEmpty(Context.GetInput("proxy_server")) || !StringUtil.EqualsIgnoreCase(Context.GetInput("proxy_auto"), "false");
            if (!skip)
            {
                Connection.SetProxyServer(Context.GetInput("proxy_server"));
                skip = StringUtil.IsEmpty(Context.GetInput("proxy_port"));
                if (!skip)
                {
                    // A proxy_port that ToInt cannot convert is sent as port 0.
                    Connection.SetProxyPort(StringUtil.ToInt(Context.GetInput("proxy_port"), 0));
                }
                authScheme = Context.GetInput("");
                skip = StringUtil.IsEmpty(authScheme);
                if (!skip)
                {
                    // Scheme names map to codes basic=0, digest=1, proprietary=2, none=3 and
                    // ntlm=4, compared without case; any other value leaves the scheme unchanged.
                    skip = !TextHelper.EqualsIgnoreCase(authScheme, "basic");
                    if (!skip)
                    {
                        Connection.SetProxyAuthScheme(0);
                    }
                    else
                    {
                        skip = !TextHelper.EqualsIgnoreCase(authScheme, "digest");
                        if (!skip)
                        {
                            Connection.SetProxyAuthScheme(1);
                        }
                        else
                        {
                            skip = !TextHelper.EqualsIgnoreCase(authScheme, "proprietary");
                            if (!skip)
                            {
                                Connection.SetProxyAuthScheme(2);
                            }
                            else
                            {
                                skip = !TextHelper.EqualsIgnoreCase(authScheme, "none");
                                if (!skip)
                                {
                                    Connection.SetProxyAuthScheme(3);
                                }
                                else
                                {
                                    skip = !TextHelper.EqualsIgnoreCase(authScheme, "ntlm");
                                    if (!skip)
                                    {
                                        Connection.SetProxyAuthScheme(4);
                                    }
                                }
                            }
                        }
                    }
                }
                // User and password are set independently, each only when its input is non-empty.
                skip = StringUtil.IsEmpty(Context.GetInput("proxy_user"));
                if (!skip)
                {
                    Connection.SetProxyUser(Context.GetInput("proxy_user"));
                }
                skip = StringUtil.IsEmpty(Context.GetInput("proxy_password"));
                if (!skip)
                {
                    Connection.SetProxyPassword(Context.GetInput("proxy_password"));
                }
                proxyToken = Context.GetInput("proxy_authtoken");
                skip = StringUtil.IsEmpty(proxyToken);
                if (!skip)
                {
                    // proxy_authtoken is passed through unchanged as the ProxyAuthorization
                    // setting.
                    Connection.Config("ProxyAuthorization=" + proxyToken);
                }
                proxySslType = Context.GetInput("proxy_ssltype");
                // Proxy SSL types map auto=0, always=1, never=2 and tunnel=3; any other value,
                // including empty, leaves the default.
                skip = !TextHelper.EqualsIgnoreCase(proxySslType, "auto");
                if (!skip)
                {
                    Connection.SetProxySsl(0);
                }
                else
                {
                    skip = !TextHelper.EqualsIgnoreCase(proxySslType, "always");
                    if (!skip)
                    {
                        Connection.SetProxySsl(1);
                    }
                    else
                    {
                        skip = !TextHelper.EqualsIgnoreCase(proxySslType, "never");
                        if (!skip)
                        {
                            Connection.SetProxySsl(2);
                        }
                        else
                        {
                            skip = !TextHelper.EqualsIgnoreCase(proxySslType, "tunnel");
                            if (!skip)
                            {
                                Connection.SetProxySsl(3);
                            }
                        }
                    }
                }
            }
            // Firewall settings apply only when firewall_server is non-empty; the port is parsed
            // with IntParser from firewall_port.
            firewallServer = Context.GetInput("firewall_server");
            skip = StringUtil.IsEmpty(firewallServer);
            if (!skip)
            {
                Connection.InitFirewall();
                Connection.SetFirewallHost(firewallServer);
                Connection.SetFirewallPort(IntParser.Parse(Context.GetInput("firewall_port")));
                firewallUser = Context.GetInput("firewall_user");
                skip = StringUtil.IsEmpty(firewallUser);
                // The firewall password is set only together with a non-empty firewall user.
                if (!skip)
                {
                    Connection.SetFirewallUser(firewallUser);
                    Connection.SetFirewallPassword(Context.GetInput("firewall_password"));
                }
                firewallType = Context.GetInput("firewall_type");
                skip = StringUtil.IsEmpty(firewallType);
                if (!skip)
                {
                    // Firewall types map none=0, tunnel=1, socks4=2 and socks5=3; other values are
                    // ignored.
                    skip = !TextHelper.EqualsIgnoreCase(firewallType, "none");
                    if (!skip)
                    {
                        Connection.SetFirewallType(0);
                    }
                    else
                    {
                        skip = !TextHelper.EqualsIgnoreCase(firewallType, "tunnel");
                        if (!skip)
                        {
                            Connection.SetFirewallType(1);
                        }
                        else
                        {
                            skip = !TextHelper.EqualsIgnoreCase(firewallType, "socks4");
                            if (!skip)
                            {
                                Connection.SetFirewallType(2);
                            }
                            else
                            {
                                skip = !TextHelper.EqualsIgnoreCase(firewallType, "socks5");
                                if (!skip)
                                {
                                    Connection.SetFirewallType(3);
                                }
                            }
                        }
                    }
                }
            }
            // Each indexed internalconfig input is passed to Config in index order, so callers can
            // apply arbitrary connection settings after the named ones above.
            skip = Context.CountInputs("internalconfig") <= 0;
            if (!skip)
            {
                configCount = Context.GetInputs().Count("internalconfig");
                for (int i = 0; i < configCount; i++)
                {
                    Connection.Config(Context.GetIndexedInput("internalconfig", i));
                }
            }
            // KeepAlive is always configured last, with whatever UseHTTPKeepAlive holds, even when
            // that input is empty.
            Connection.Config("KeepAlive=" + Context.GetInput("UseHTTPKeepAlive"));
        }
        /// <summary>
        /// Must be called before the request is sent: it turns on TransferredRequest capture so
        /// that LogResponse can later write the request body. When a logfile input is given it also
        /// writes a level-2 '[Request] name' line.
        /// </summary>
        protected internal void LogRequest(string operation)
        {
            Connection.Config("TransferredRequest=On");
            string logFile = StringUtil.ValueOrDefault(Context.GetInput("logfile"), "");
            bool skip = StringUtil.IsEmpty(logFile);
            if (!skip)
            {
                FileLogger logger = FileLogger.Get(logFile);
                int level = 2;
                string format = "[Request] {0}";
                string[] args = new string[1];
                args[0] = operation;
                logger.Log(level, format, args);
            }
        }
        /// <summary>
        /// Writes a level-2 status line and then two level-3 blocks to the logfile: first the sent
        /// headers plus the captured request body, then the response status line, headers and data.
        /// Callers run it in finally blocks so a failed request is still logged; with no logfile
        /// input it does nothing.
        /// </summary>
        protected internal void LogResponse()
        {
            string logFile = StringUtil.ValueOrDefault(Context.GetInput("logfile"), "");
            TextBuffer2 text;
            bool skip = StringUtil.IsEmpty(logFile);
            if (!skip)
            {
                FileLogger logger = FileLogger.Get(logFile);
                int level = 2;
                string format = "[Response] {0}";
                string[] args = new string[1];
                args[0] = Connection.Config("StatusLine");
                logger.Log(level, format, args);
                text = new TextBuffer2();
                text.Append("[Request]\r\n[HTTP Headers]\r\n");
                text.Append(StringUtil.Transform<string>(new IRowSink<string>(), Connection.Config("SentHeaders"), null, false));
                text.Append(Connection.Config("TransferredRequest"));
                FileLogger.Get(logFile).Write(3, text.ToString());
                // The buffer is emptied and reused for the response block, so the request text is
                // not written twice.
                text.SetLength(0);
                text.Append("[Response]\r\n[HTTP Headers]\r\n").Append(Connection.Config("StatusLine")).Append("\r\n");
                text.Append(Connection.Config("TransferredHeaders"));
                text.Append(Connection.Config("TransferredData"));
                FileLogger.Get(logFile).Write(3, text.ToString());
            }
        }
        /// <summary>
        /// Copies resource index from the connection's latest result into outputs. For folders it
        /// also collects child ids and links across every page of a ListChildren request, issuing
        /// those extra requests on the same Connection.
        /// </summary>
        protected internal void FillResourceFields(int index)
        {
            TextBuffer2 childIds = new TextBuffer2();
            TextBuffer2 childLinks = new TextBuffer2();
            string id = Connection.GetResourceId(index);
            // Type code 1 marks a folder; only folders output Folder as TRUE and get their
            // children looked up.
            bool isFolder = Connection.GetResourceType(index) == 1;
            Context.SetOutput("Id", id);
            Context.SetOutput("Name", Connection.GetResourceName(index));
            Context.SetOutput("Description", Connection.GetResourceDescription(index));
            Context.SetOutput("Extension", Connection.GetResourceExtension(index));
            Context.SetOutput("MIMEType", Connection.GetResourceMimeType(index));
            Context.SetOutput("CreatedTime", Connection.GetResourceCreatedTime(index));
            Context.SetOutput("ModifiedTime", Connection.GetResourceModifiedTime(index));
            Context.SetOutput("Size", StringUtil.FormatLong(Connection.GetResourceSize(index)));
            Context.SetOutput("OwnerName", Connection.GetResourceOwnerName(index));
            Context.SetOutput("OwnerEmail", Connection.GetResourceOwnerEmail(index));
            Context.SetOutput("Folder", isFolder ? "TRUE" : "FALSE");
            Context.SetOutput("Starred", StringUtil.FormatBool(Connection.GetResourceStarred(index)));
            Context.SetOutput("Trashed", StringUtil.FormatBool(Connection.GetResourceTrashed(index)));
            Context.SetOutput("Viewed", StringUtil.FormatBool(Connection.GetResourceViewed(index)));
            Context.SetOutput("ParentIds", StringUtil.ValueOrDefault(Connection.GetResourceParentIds(index), null));
            Context.SetOutput("TeamDriveId", Connection.GetResourceTeamDriveId(index));
            string mimeType, nextPageToken;
            // Children are skipped for non-folders, when skipChildren is true, or when the id is
            // empty; ChildIds and ChildLinks are then output as null.
            bool skip = !isFolder || StringUtil.ToBool(Context.GetInput("skipChildren"), false) || StringUtil.IsEmpty(id);
            if (!skip)
            {
                mimeType = Connection.GetResourceMimeType(index);
                nextPageToken = null;
                do
                {
                    // Each page starts from a cleared query so parameters from the previous
                    // request are not sent again.
                    Connection.ResetQuery();
                    // The child query filters on the folder's own MIME type, so only children with
                    // that same type are listed.
                    Connection.AddQueryParam("q", "mimeType='" + mimeType + "'");
                    // Shared-drive and domain filters are added again on every page because the
                    // query was cleared just above.
                    ApplyListFilters();
                    if (!StringUtil.IsEmpty(nextPageToken))
                    {
                        // The previous page's token continues the listing; the first page is
                        // requested without one.
                        Connection.AddQueryParam("pageToken", nextPageToken);
                    }
                    try
                    {
                        LogRequest("ListChildrenResources");
                        Connection.ListChildren(id);
                    }
                    finally
                    {
                        LogResponse();
                    }
                    for (int i = 0; i < Connection.ChildCount(); i++)
                    {
                        // Values are joined with ';' and no leading separator: children 'a', 'b'
                        // and 'c' give 'a;b;c', and the same holds for links.
                        childIds.Append(childIds.Length() > 0 ? ";" + Connection.GetChildId(i) : Connection.GetChildId(i));
                        childLinks.Append(childLinks.Length() > 0 ? ";" + Connection.GetChildLink(i) : Connection.GetChildLink(i));
                    }
                    // The loop repeats until the connection reports an empty next page token.
                    nextPageToken = Connection.ChildrenNextPageToken();
                }
                while (!StringUtil.IsEmpty(nextPageToken));
            }
            // An empty buffer is output as null rather than as an empty string.
            Context.SetOutput("ChildIds", StringUtil.IsEmpty(childIds.ToString()) ? null : childIds.ToString());
            Context.SetOutput("ChildLinks", StringUtil.IsEmpty(childLinks.ToString()) ? null : childLinks.ToString());
        }
        /// <summary>
        /// Outputs a shared drive's id, name and created time, plus capability text built from a
        /// bit mask in which bit i set means descriptions[i] applies. For example, a mask of 5
        /// (binary 101) gives descriptions 0 and 2 joined by CRLF, and a mask of 0 gives an empty
        /// string.
        /// </summary>
        internal void FillCapabilities(int index)
        {
            // The order of these entries matters: index i must match bit i of the mask returned by
            // GetTeamDriveCapabilities.
            string[] descriptions = new string[18];
            descriptions[0] = "User can add children to the shared drive's folders.";
            descriptions[1] = "User can change the shared drive's copyRequiresWriterPermission restriction.";
            descriptions[2] = "User can change the shared drive's domainUsersOnly restriction.";
            descriptions[3] = "User can change the shared drive's background image.";
            descriptions[4] = "User can change the shared drive's driveMembersOnly restriction.";
            descriptions[5] = "User can comment on the shared drive's files.";
            descriptions[6] = "User can copy files in the shared drive.";
            descriptions[7] = "User can permanently delete children from the shared drive's folders.";
            descriptions[8] = "User can delete the shared drive.";
            descriptions[9] = "User can download the shared drive's files.";
            descriptions[10] = "User can edit the shared drive's files.";
            descriptions[11] = "User can list children of folders in the shared drive.";
            descriptions[12] = "User can add, remove, and update shared drive members.";
            descriptions[13] = "User can read revisions of the shared drive's files.";
            descriptions[14] = "User can rename the shared drive's files and folders.";
            descriptions[15] = "User can rename the shared drive.";
            descriptions[16] = "User can share the shared drive's files and folders.";
            descriptions[17] = "User can trash children from the shared drive's folders.";
            int capabilities = Connection.GetTeamDriveCapabilities(index);
            TextBuffer2 text = new TextBuffer2();
            for (int i = 0; i < descriptions.Length; i++)
            {
                // Shifting right by i and masking with 1 yields 0 or 1 for bit i; bits at 18 and
                // above are never read.
                bool skip = (capabilities >> i & 1) <= 0;
                if (!skip)
                {
                    // CRLF is added only between entries, never before the first one.
                    skip = text.Length() <= 0;
                    if (!skip)
                    {
                        text.Append("\r\n");
                    }
                    text.Append(descriptions[i]);
                }
            }
            Context.SetOutput("Id", Connection.GetTeamDriveId(index));
            Context.SetOutput("Name", Connection.GetTeamDriveName(index));
            Context.SetOutput("Capabilities", text.ToString());
            Context.SetOutput("CreatedTime", Connection.GetTeamDriveCreatedTime(index));
        }
        /// <summary>
        /// Adds listing parameters. With TeamDriveSupport, items from all drives are included,
        /// narrowed to one drive by corpora=drive and driveId when TeamDriveId is given, and
        /// otherwise corpora=allDrives; without it includeItemsFromAllDrives is false.
        /// DomainSharedFilesOnly then adds corpora=domain after any corpora value added above.
        /// </summary>
        protected internal void ApplyListFilters()
        {
            bool skip = !TeamDriveSupport;
            if (!skip)
            {
                Connection.AddQueryParam("includeItemsFromAllDrives", "true");
                skip = StringUtil.IsEmpty(Context.GetInput("TeamDriveId"));
                if (!skip)
                {
                    Connection.AddQueryParam("corpora", "drive");
                    Connection.AddQueryParam("driveId", Context.GetInput("TeamDriveId"));
                }
                else
                {
                    Connection.AddQueryParam("corpora", "allDrives");
                }
            }
            else
            {
                Connection.AddQueryParam("includeItemsFromAllDrives", "false");
            }
            skip = !DomainSharedFilesOnly;
            if (!skip)
            {
                Connection.AddQueryParam("corpora", "domain");
            }
        }
        /// <summary>
        /// Response sink callbacks; every one here has an empty body, so parse events are ignored
        /// and data is read from Connection after the request returns.
        /// </summary>
        public void OnResponseHeader(string name, string value, bool isLast, string text, int status)
        {
        }
        public void OnRecordBatch(int index, int count, bool[] flags)
        {
        }
        public void OnRowBegin(string name, int index, int count, string path, string type, bool isArray)
        {
        }
        public void OnRowData(string name, string value, string path, string type, int index, string xpath, string parent, string text, long offset, bool isLast)
        {
        }
        public void OnBinaryChunk(int index, long offset, int length, byte[] data)
        {
        }
        public void OnLongValue(int index, long value, long total, int flags)
        {
        }
        public void OnTextValue(int index, string name, string value)
        {
        }
        public void OnRowEnd(string name, string path, string type, bool isArray, int index, int count)
        {
        }
        /// <summary>
        /// Created by Configure; null until Configure has run.
        /// </summary>
        protected internal HttpConnection Connection = null;
        /// <summary>
        /// Token used for the Bearer header; stays empty when neither token input is supplied.
        /// </summary>
        protected internal string AccessToken = "";
        protected internal string CachedToken = null;
        /// <summary>
        /// Set from the inputs in Configure and read by ApplyListFilters.
        /// </summary>
        protected internal bool TeamDriveSupport = false;
        protected internal bool DomainSharedFilesOnly = false;
        /// <summary>
        /// Markup describing the accepted inputs, prefixed with ConfigSchemaNamespace; the static
        /// namespace field is initialized before any instance exists, so the concatenation always
        /// sees its value.
        /// </summary>
        protected internal string ConfigSchema = DriveOperationBase.ConfigSchemaNamespace + "<input name=OAuthAccessToken desc='The OAuth access token obtained by completing the GetOAuthAccessToken stored procedure.' /><input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=internalconfig#     desc='Sets an internal configuration setting.'/><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/><input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>";
        public static string ConfigSchemaNamespace = "<ns name='http://www.schemas.example/ns?GoogleDriveOps/v1/' />";
    }
    /// <summary>
    /// Adds one permission to ResourceId by filling slot RowIndex with role, type, email and
    /// domain, then sending it with action code 1. It outputs Success and, when an id comes back,
    /// PermissionId and ResourceId.
    /// </summary>
    internal class AddPermissionOperation : DriveOperationBase, ICommandHandler
    {
        /// <summary>
        /// Returns null, so no display name is supplied; the other handlers below do the same.
        /// </summary>
        public string GetDisplayName()
        {
            string name = null;
            return name;
        }
        public void Execute(ICommandContext context)
        {
            Configure(context);
            // Runs before the slot is filled, so the request is built only from this call's
            // inputs.
            Connection.ResetPermissions();
            string role = StringUtil.ValueOrDefault(context.GetInput("Role"), "");
            bool allowFileDiscovery;
            string type, permissionId;
            // Roles map READER=0, COMMENTER=1, WRITER=2, OWNER=3, FILE_ORGANIZER=4 and
            // ORGANIZER=5, the reverse of the mapping in ListPermissionsOperation; an unknown or
            // empty role sets no role.
            bool skip = !TextHelper.EqualsIgnoreCase(role, "READER");
            if (!skip)
            {
                Connection.SetPermissionRole(RowIndex, 0);
            }
            else
            {
                skip = !TextHelper.EqualsIgnoreCase(role, "COMMENTER");
                if (!skip)
                {
                    Connection.SetPermissionRole(RowIndex, 1);
                }
                else
                {
                    skip = !TextHelper.EqualsIgnoreCase(role, "WRITER");
                    if (!skip)
                    {
                        Connection.SetPermissionRole(RowIndex, 2);
                    }
                    else
                    {
                        skip = !TextHelper.EqualsIgnoreCase(role, "OWNER");
                        if (!skip)
                        {
                            Connection.SetPermissionRole(RowIndex, 3);
                            // Granting OWNER also adds transferOwnership=true to the request.
                            Connection.AddQueryParam("transferOwnership", "true");
                        }
                        else
                        {
                            skip = !TextHelper.EqualsIgnoreCase(role, "FILE_ORGANIZER");
                            if (!skip)
                            {
                                Connection.SetPermissionRole(RowIndex, 4);
                            }
                            else
                            {
                                skip = !TextHelper.EqualsIgnoreCase(role, "ORGANIZER");
                                if (!skip)
                                {
                                    Connection.SetPermissionRole(RowIndex, 5);
                                }
                            }
                        }
                    }
                }
            }
            // AllowFileDiscovery becomes true only for 'true' in any case, and it is applied only
            // for the DOMAIN and ANYONE types below.
            allowFileDiscovery = false;
            skip = StringUtil.IsEmpty(context.GetInput("AllowFileDiscovery"));
            if (!skip)
            {
                allowFileDiscovery = StringUtil.EqualsIgnoreCase(context.GetInput("AllowFileDiscovery"), "true");
            }
            type = StringUtil.ValueOrDefault(context.GetInput("Type"), "");
            // Types map USER=0, GROUP=1, DOMAIN=2 and ANYONE=3; an unknown type sets no type.
            skip = !TextHelper.EqualsIgnoreCase(type, "USER");
            if (!skip)
            {
                Connection.SetPermissionType(RowIndex, 0);
            }
            else
            {
                skip = !TextHelper.EqualsIgnoreCase(type, "GROUP");
                if (!skip)
                {
                    Connection.SetPermissionType(RowIndex, 1);
                }
                else
                {
                    skip = !TextHelper.EqualsIgnoreCase(type, "DOMAIN");
                    if (!skip)
                    {
                        Connection.SetPermissionType(RowIndex, 2);
                        Connection.SetPermissionAllowFileDiscovery(RowIndex, allowFileDiscovery);
                    }
                    else
                    {
                        skip = !TextHelper.EqualsIgnoreCase(type, "ANYONE");
                        if (!skip)
                        {
                            Connection.SetPermissionType(RowIndex, 3);
                            Connection.SetPermissionAllowFileDiscovery(RowIndex, allowFileDiscovery);
                        }
                    }
                }
            }
            skip = StringUtil.IsEmpty(context.GetInput("EmailAddress"));
            if (!skip)
            {
                Connection.SetPermissionEmail(RowIndex, context.GetInput("EmailAddress"));
            }
            skip = StringUtil.IsEmpty(context.GetInput("Domain"));
            if (!skip)
            {
                Connection.SetPermissionDomain(RowIndex, context.GetInput("Domain"));
            }
            permissionId = "";
            try
            {
                LogRequest("AddPermission");
                // Action code 1 marks the slot as an addition, while DeletePermissionOperation
                // uses 3 for removal.
                Connection.SetPermissionAction(RowIndex, 1);
                Connection.UpdatePermissions(ResourceId);
            }
            finally
            {
                LogResponse();
            }
            // The new id is read from slot 0, which equals RowIndex after Configure; an empty id
            // reports Success FALSE and no other outputs.
            permissionId = Connection.GetPermissionId(0);
            skip = StringUtil.IsEmpty(permissionId);
            if (!skip)
            {
                context.SetOutput("Success", "TRUE");
                context.SetOutput("PermissionId", permissionId);
                context.SetOutput("ResourceId", ResourceId);
            }
            else
            {
                context.SetOutput("Success", "FALSE");
            }
            context.PushResult();
        }
    }
    /// <summary>
    /// Creates a shared drive named by the Name input and outputs its id.
    /// </summary>
    internal class CreateTeamDriveOperation : DriveOperationBase, ICommandHandler
    {
        public string GetDisplayName()
        {
            string name = null;
            return name;
        }
        public void Execute(ICommandContext context)
        {
            Configure(context);
            string id;
            try
            {
                LogRequest("AddTeamDrive");
                // A newly generated id from StringUtil.NewId is passed along with the name on each
                // call.
                id = Connection.CreateTeamDrive(context.GetInput("Name"), StringUtil.NewId());
            }
            finally
            {
                LogResponse();
            }
            // Only Id is output here, with no Success field.
            context.SetOutput("Id", id);
            context.PushResult();
        }
    }
    /// <summary>
    /// Copies ResourceId under a new name, adding optional query flags, and outputs the copy's id.
    /// </summary>
    internal class CopyFileOperation : DriveOperationBase, ICommandHandler
    {
        /// <summary>
        /// Id returned by the latest copy; an empty value yields Success FALSE.
        /// </summary>
        internal string CopiedFileId;
        public string GetDisplayName()
        {
            string name = null;
            return name;
        }
        public void Execute(ICommandContext context)
        {
            Configure(context);
            string newName = context.GetInput("NewName");
            string parentIds;
            // NewName is required: an empty value throws before any request is made.
            bool skip = !StringUtil.IsEmpty(newName);
            if (!skip)
            {
                throw new CommandException("500", "A newName must be specified before calling this operation!");
            }
            parentIds = context.GetInput("ParentIDs");
            skip = StringUtil.IsEmpty(context.GetInput("IgnoreDefaultVisibility"));
            if (!skip)
            {
                // Boolean inputs are normalized by ToBoolString and lowercased, while
                // IncludeLabels, IncludePermissionsForView and OCRLanguage are passed through
                // unchanged.
                Connection.AddQueryParam("ignoreDefaultVisibility", StringUtil.ToBoolString(context.GetInput("IgnoreDefaultVisibility")).ToLower());
            }
            skip = StringUtil.IsEmpty(context.GetInput("IncludeLabels"));
            if (!skip)
            {
                Connection.AddQueryParam("includeLabels", context.GetInput("IncludeLabels"));
            }
            skip = StringUtil.IsEmpty(context.GetInput("IncludePermissionsForView"));
            if (!skip)
            {
                Connection.AddQueryParam("includePermissionsForView", context.GetInput("IncludePermissionsForView"));
            }
            skip = StringUtil.IsEmpty(context.GetInput("KeepRevisionForever"));
            if (!skip)
            {
                Connection.AddQueryParam("keepRevisionForever", StringUtil.ToBoolString(context.GetInput("KeepRevisionForever")).ToLower());
            }
            skip = StringUtil.IsEmpty(context.GetInput("OCRLanguage"));
            if (!skip)
            {
                Connection.AddQueryParam("ocrLanguage", context.GetInput("OCRLanguage"));
            }
            skip = StringUtil.IsEmpty(context.GetInput("SupportsAllDrives"));
            if (!skip)
            {
                Connection.AddQueryParam("supportsAllDrives", StringUtil.ToBoolString(context.GetInput("SupportsAllDrives")).ToLower());
            }
            try
            {
                LogRequest("CopyFile");
                // A null ParentIDs input is sent as an empty string.
                CopiedFileId = Connection.CopyResource(ResourceId, newName, parentIds != null ? parentIds : "");
            }
            finally
            {
                LogResponse();
            }
            skip = StringUtil.IsEmpty(CopiedFileId);
            if (!skip)
            {
                context.SetOutput("CopiedFileID", CopiedFileId);
                context.SetOutput("Success", "TRUE");
            }
            else
            {
                context.SetOutput("Success", "FALSE");
            }
            context.PushResult();
        }
    }
    /// <summary>
    /// Creates a folder from the Name, Description, Starred and ParentIds inputs and outputs its
    /// id.
    /// </summary>
    internal class CreateFolderOperation : DriveOperationBase, ICommandHandler
    {
        public string GetDisplayName()
        {
            string name = null;
            return name;
        }
        public void Execute(ICommandContext context)
        {
            Configure(context);
            Connection.ResetResources();
            Connection.Config("IncludeFolderProperties=true");
            string parentIds, id;
            bool skip = StringUtil.IsEmpty(context.GetInput("Description"));
            if (!skip)
            {
                Connection.SetResourceDescription(RowIndex, context.GetInput("Description"));
            }
            // Starred defaults to false when the input is absent.
            Connection.SetResourceStarred(RowIndex, StringUtil.ToBool(context.GetInput("Starred"), false));
            // ParentIds defaults to an empty string rather than null.
            parentIds = "";
            skip = StringUtil.IsEmpty(context.GetInput("ParentIds"));
            if (!skip)
            {
                parentIds = context.GetInput("ParentIds");
            }
            id = "";
            try
            {
                LogRequest("CreateFolder");
                id = Connection.CreateFolder(context.GetInput("Name"), parentIds);
            }
            finally
            {
                LogResponse();
            }
            // Success depends only on whether an id came back from CreateFolder.
            skip = StringUtil.IsEmpty(id);
            if (!skip)
            {
                context.SetOutput("Success", "TRUE");
                context.SetOutput("Id", id);
            }
            else
            {
                context.SetOutput("Success", "FALSE");
            }
            context.PushResult();
        }
    }
    /// <summary>
    /// Creates a Google Sheets file by calling CreateFile with the spreadsheet MIME type, titled by
    /// the Title input.
    /// </summary>
    internal class CreateSpreadsheetOperation : DriveOperationBase, ICommandHandler
    {
        public string GetDisplayName()
        {
            string name = null;
            return name;
        }
        public void Execute(ICommandContext context)
        {
            Configure(context);
            Connection.Config("IncludeFolderProperties=true");
            Connection.ResetResources();
            string id;
            bool skip = StringUtil.IsEmpty(context.GetInput("Description"));
            if (!skip)
            {
                Connection.SetResourceDescription(RowIndex, context.GetInput("Description"));
            }
            Connection.SetResourceStarred(RowIndex, StringUtil.ToBool(context.GetInput("Starred"), false));
            // Restricted, like Starred, defaults to false.
            Connection.SetResourceRestricted(RowIndex, StringUtil.ToBool(context.GetInput("Restricted"), false));
            skip = StringUtil.IsEmpty(context.GetInput("Parents"));
            if (!skip)
            {
                // Parents is set on the resource slot only when the input is non-empty.
                Connection.SetResourceParents(RowIndex, context.GetInput("Parents"));
            }
            id = "";
            try
            {
                LogRequest("CreateSpreadsheet");
                id = Connection.CreateFile(context.GetInput("Title"), "application/vnd.google-apps.spreadsheet");
            }
            finally
            {
                LogResponse();
            }
            skip = StringUtil.IsEmpty(id);
            if (!skip)
            {
                context.SetOutput("Success", "TRUE");
                context.SetOutput("Id", id);
            }
            else
            {
                context.SetOutput("Success", "FALSE");
            }
            context.PushResult();
        }
    }
    /// <summary>
    /// Removes the permission named by PermissionId from ResourceId using action code 3.
    /// </summary>
    internal class DeletePermissionOperation : DriveOperationBase, ICommandHandler
    {
        public string GetDisplayName()
        {
            string name = null;
            return name;
        }
        public void Execute(ICommandContext context)
        {
            Configure(context);
            Connection.ResetPermissions();
            Connection.SetPermissionId(RowIndex, context.GetInput("PermissionId"));
            try
            {
                LogRequest("DeletePermission");
                Connection.SetPermissionAction(RowIndex, 3);
                Connection.UpdatePermissions(ResourceId);
            }
            finally
            {
                LogResponse();
            }
            // Success is TRUE whenever UpdatePermissions returns; the response is not inspected.
            context.SetOutput("Success", "TRUE");
            context.PushResult();
        }
    }
    /// <summary>
    /// Deletes ResourceId and reports Success TRUE once the call returns.
    /// </summary>
    internal class DeleteResourceOperation : DriveOperationBase, ICommandHandler
    {
        public string GetDisplayName()
        {
            string name = null;
            return name;
        }
        public void Execute(ICommandContext context)
        {
            Configure(context);
            try
            {
                LogRequest("DeleteResource");
                Connection.DeleteResource(ResourceId);
            }
            finally
            {
                LogResponse();
            }
            context.SetOutput("Success", "TRUE");
            context.PushResult();
        }
    }
    /// <summary>
    /// Deletes the shared drive named by the Id input rather than by ResourceId.
    /// </summary>
    internal class DeleteTeamDriveOperation : DriveOperationBase, ICommandHandler
    {
        public string GetDisplayName()
        {
            string name = null;
            return name;
        }
        public void Execute(ICommandContext context)
        {
            Configure(context);
            try
            {
                LogRequest("DeleteTeamDrive");
                Connection.DeleteTeamDrive(context.GetInput("Id"));
            }
            finally
            {
                LogResponse();
            }
            context.SetOutput("Success", "TRUE");
            context.PushResult();
        }
    }
    /// <summary>
    /// Downloads ResourceId to a local file, to a supplied stream, or into memory, and can return
    /// the downloaded bytes as FileData.
    /// </summary>
    internal class DownloadFileOperation : DriveOperationBase, ICommandHandler
    {
        public string GetDisplayName()
        {
            string name = null;
            return name;
        }
        public void Execute(ICommandContext context)
        {
            Configure(context);
            string localFile = context.GetInput("localfile");
            // The 'stream:FileStream' object is used only when no localfile is given.
            ContentStream stream = (ContentStream)context.GetObject("stream:FileStream");
            ServiceConnection connection;
            bool skip = StringUtil.IsEmpty(localFile);
            if (!skip)
            {
                // Writing to a local path first requires Write authorization for DownloadFile from
                // the service connection.
                connection = (ServiceConnection)context.GetObject("connection");
                connection.Authorize(CommandKind.Write, "DownloadFile");
                Connection.SetLocalFile(StringUtil.ValueOrDefault(localFile, null));
                // Overwrite defaults to false.
                Connection.SetOverwrite(StringUtil.ToBool(context.GetInput("Overwrite"), false));
            }
            else
            {
                skip = stream == null;
                if (!skip)
                {
                    Connection.SetDownloadStream(stream);
                }
            }
            try
            {
                LogRequest("DownloadFile");
                // An empty FileFormat is sent when that input is absent.
                Connection.DownloadFile(ResourceId, StringUtil.ValueOrDefault(context.GetInput("FileFormat"), ""));
            }
            finally
            {
                LogResponse();
            }
            // FileData is output only when the connection holds downloaded bytes; encoding NONE
            // emits them as a string, BASE64 emits Base64 text, and any other value emits nothing.
            skip = Connection.ResourceData().Length <= 0;
            if (!skip)
            {
                // An absent Encoding counts as its declared default BASE64; case is ignored.
                string encoding = context.GetInput("Encoding") ?? "BASE64";
                skip = !string.Equals(encoding, "NONE", StringComparison.OrdinalIgnoreCase);
                if (!skip)
                {
                    context.SetOutput("FileData", StringUtil.BytesToString(Connection.ResourceData()));
                }
                else
                {
                    skip = !string.Equals(encoding, "BASE64", StringComparison.OrdinalIgnoreCase);
                    if (!skip)
                    {
                        context.SetOutput("FileData", StringUtil.ToBase64(Connection.ResourceData()));
                    }
                }
            }
            // Success is TRUE whenever the download call returns, whether or not FileData was set.
            context.SetOutput("Success", "TRUE");
            context.PushResult();
        }
    }
    /// <summary>
    /// Localizes error messages from a table of English-to-Japanese translations keyed by the exact
    /// English text.
    /// </summary>
    internal class ErrorMessages : ResourceManagerBase
    {
        private Dictionary<string, string> messages = null;
        protected internal ErrorMessages()
        {
            this.messages = new Dictionary<string, string>();
            // Keys must match the English text passed to CreateError character for character.
            this.messages.Add("You must supply the OAuthAccessToken.", "OAuthAccessTokenを提供する必要があります。");
            this.messages.Add("You must specify one of the following: LocalFile path, Content or FileData.", "LocalFileパスまたはFileDataのいずれかを指定する必要があります。");
        }
        /// <summary>
        /// Returns the Japanese translation when language equals ResourceStrings.JapaneseLanguage
        /// and a non-empty entry exists, and otherwise returns message unchanged; language must not
        /// be null because Equals is called on it.
        /// </summary>
        public string Localize(string language, string message)
        {
            string text = message;
            string translated, result;
            bool skip = !language.Equals(ResourceStrings.JapaneseLanguage);
            if (!skip)
            {
                // On a miss TryGetValue sets translated to null.
                this.messages.TryGetValue(message, out translated);
                skip = StringUtil.IsEmpty(translated);
                if (!skip)
                {
                    text = translated;
                }
            }
            result = text;
            return result;
        }
        /// <summary>
        /// Builds the exception through ResourceStrings.CreateException with the shared Instance,
        /// which supplies the translation table.
        /// </summary>
        public static CommandException CreateError(string title, string message, params object[] args)
        {
            CommandException error = ResourceStrings.CreateException(ErrorMessages.Instance, title, message, args);
            return error;
        }
        /// <summary>
        /// Single shared instance created when the type is initialized.
        /// </summary>
        public static ErrorMessages Instance = new ErrorMessages();
    }
    /// <summary>
    /// Lists permissions on ResourceId with one pushed row per permission. It honors Limit across
    /// pages through ResultsSoFar and emits paging outputs on the page's last row.
    /// </summary>
    internal class ListPermissionsOperation : DriveOperationBase, ICommandHandler
    {
        public string GetDisplayName()
        {
            string name = null;
            return name;
        }
        public void Execute(ICommandContext context)
        {
            Configure(context);
            int limit, resultsSoFar;
            bool notFound;
            string nextPageToken;
            string role, type, allowFileDiscovery;
            bool skip = StringUtil.IsEmpty(context.GetInput("NextPageToken"));
            if (!skip)
            {
                Connection.SetPermissionsPageToken(context.GetInput("NextPageToken"));
            }
            // Limit -1 means no limit; ResultsSoFar counts rows already returned by earlier pages.
            limit = StringUtil.ToInt(context.GetInput("Limit"), -1);
            resultsSoFar = StringUtil.ToInt(context.GetInput("ResultsSoFar"), 0);
            // Page size is Limit when it is 1 to 99 and 100 otherwise: Limit 40 gives 40, while
            // Limit 250 or -1 gives 100.
            Connection.AddQueryParam("pageSize", string.Concat(0 < limit && limit < 100 ? limit : 100));
            try
            {
                try
                {
                    LogRequest("ListPermissions");
                    Connection.ListPermissions(ResourceId);
                }
                catch (ApiException ex)
                {
                    // An error whose message contains 'not found' is swallowed, so the command
                    // goes on with whatever permissions the connection holds; every other
                    // ApiException is rethrown.
                    notFound = StringUtil.GetMessage(ex).Contains("not found");
                    skip = notFound;
                    if (!skip)
                    {
                        throw ex;
                    }
                }
            }
            finally
            {
                LogResponse();
            }
            // Token for the next page, empty when this is the last page.
            nextPageToken = Connection.PermissionsNextPageToken();
            for (int i = 0; i < Connection.PermissionCount(); i++)
            {
                // Stops once the combined count reaches Limit: Limit 5 with ResultsSoFar 3 pushes
                // two rows and then breaks.
                skip = resultsSoFar >= limit && limit != -1;
                if (!skip)
                {
                    resultsSoFar++;
                    role = "";
                    // Role codes reverse AddPermission's mapping; an unknown code leaves role
                    // empty.
                    skip = !(Connection.GetPermissionRole(i) == 0);
                    if (!skip)
                    {
                        role = "READER";
                    }
                    else
                    {
                        skip = !(Connection.GetPermissionRole(i) == 2);
                        if (!skip)
                        {
                            role = "WRITER";
                        }
                        else
                        {
                            skip = !(Connection.GetPermissionRole(i) == 3);
                            if (!skip)
                            {
                                role = "OWNER";
                            }
                            else
                            {
                                skip = !(Connection.GetPermissionRole(i) == 1);
                                if (!skip)
                                {
                                    role = "COMMENTER";
                                }
                                else
                                {
                                    skip = !(Connection.GetPermissionRole(i) == 5);
                                    if (!skip)
                                    {
                                        role = "ORGANIZER";
                                    }
                                    else
                                    {
                                        skip = !(Connection.GetPermissionRole(i) == 4);
                                        if (!skip)
                                        {
                                            role = "FILE_ORGANIZER";
                                        }
                                    }
                                }
                            }
                        }
                    }
                    type = "";
                    skip = !(Connection.GetPermissionType(i) == 0);
                    if (!skip)
                    {
                        type = "USER";
                    }
                    else
                    {
                        skip = !(Connection.GetPermissionType(i) == 1);
                        if (!skip)
                        {
                            type = "GROUP";
                        }
                        else
                        {
                            skip = !(Connection.GetPermissionType(i) == 2);
                            if (!skip)
                            {
                                type = "DOMAIN";
                            }
                            else
                            {
                                skip = !(Connection.GetPermissionType(i) == 3);
                                if (!skip)
                                {
                                    type = "ANYONE";
                                }
                            }
                        }
                    }
                    allowFileDiscovery = null;
                    // AllowFileDiscovery is reported only for ANYONE and DOMAIN permissions and is
                    // null for every other type.
                    skip = !type.Equals("ANYONE") && !type.Equals("DOMAIN");
                    if (!skip)
                    {
                        allowFileDiscovery = Connection.GetPermissionAllowFileDiscovery(i) ? "true" : "false";
                    }
                    context.SetOutput("PermissionId", Connection.GetPermissionId(i));
                    context.SetOutput("ResourceId", ResourceId);
                    context.SetOutput("Role", role);
                    context.SetOutput("Type", type);
                    context.SetOutput("EmailAddress", Connection.GetPermissionEmail(i));
                    context.SetOutput("Domain", Connection.GetPermissionDomain(i));
                    context.SetOutput("AllowFileDiscovery", allowFileDiscovery);
                    // Paging outputs go only on the page's last permission, and only when a next
                    // token exists and differs from OldPageToken; they are not emitted when the
                    // token equals OldPageToken.
                    skip = i + 1 != Connection.PermissionCount() || StringUtil.IsEmpty(nextPageToken) || StringUtil.EqualsIgnoreCase(nextPageToken, context.GetInput("OldPageToken"));
                    if (!skip)
                    {
                        context.SetOutput("NextPageToken", nextPageToken);
                        context.SetOutput("ResultsSoFar", string.Concat(resultsSoFar));
                        context.SetOutput("OldPageToken", nextPageToken);
                    }
                    context.PushResult();
                }
                else
                {
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Lists files and folders, or fetches a single resource when Id is given, emitting one row per
    /// resource through FillResourceFields.
    /// </summary>
    internal class ListResourcesOperation : DriveOperationBase, ICommandHandler
    {
        public string GetDisplayName()
        {
            string name = null;
            return name;
        }
        public void Execute(ICommandContext context)
        {
            Configure(context);
            int limit, resultsSoFar;
            bool notFound;
            string nextPageToken;
            bool skip = StringUtil.IsEmpty(context.GetInput("IncludeFiles"));
            if (!skip)
            {
                // IncludeFiles is forwarded as a connection setting only when present.
                Connection.Config("IncludeFiles=" + context.GetInput("IncludeFiles"));
            }
            // A columnFilters value of '*' adds no fields parameter, and an empty value requests
            // all fields. Any other value turns off IncludeAllFields and requests those fields:
            // for a list, 'id,name' becomes 'nextPageToken, files(id,name )', while for a single
            // Id it is sent as is.
            skip = StringUtil.EqualsIgnoreCase(context.GetInput("columnFilters"), "*");
            if (!skip)
            {
                skip = !StringUtil.IsEmpty(context.GetInput("columnFilters"));
                if (!skip)
                {
                    Connection.AddQueryParam("fields", "*");
                }
                else
                {
                    Connection.Config("IncludeAllFields=False");
                    Connection.AddQueryParam("fields", StringUtil.IsEmpty(context.GetInput("Id")) ? "nextPageToken, files(" + context.GetInput("columnFilters") + " )" : context.GetInput("columnFilters"));
                }
            }
            skip = StringUtil.IsEmpty(context.GetInput("NextPageToken"));
            if (!skip)
            {
                // A caller-supplied NextPageToken continues a listing started by an earlier call.
                Connection.SetResourcesPageToken(context.GetInput("NextPageToken"));
            }
            skip = StringUtil.IsEmpty(context.GetInput("Query"));
            if (!skip)
            {
                Connection.AddQueryParam("q", context.GetInput("Query"));
            }
            skip = StringUtil.IsEmpty(context.GetInput("OrderBy"));
            if (!skip)
            {
                Connection.AddQueryParam("orderBy", context.GetInput("OrderBy"));
            }
            limit = StringUtil.ToInt(context.GetInput("Limit"), -1);
            resultsSoFar = StringUtil.ToInt(context.GetInput("ResultsSoFar"), 0);
            // Page size caps at 1000: Limit 1 to 999 is used as given, and anything else,
            // including -1, gives 1000.
            Connection.AddQueryParam("pageSize", string.Concat(0 < limit && limit < 1000 ? limit : 1000));
            // Drive filters are added for both the single-resource and the list request.
            ApplyListFilters();
            try
            {
                try
                {
                    LogRequest("ListResources");
                    skip = StringUtil.IsEmpty(context.GetInput("Id"));
                    if (!skip)
                    {
                        Connection.GetResource(context.GetInput("Id"));
                    }
                    else
                    {
                        Connection.ListResources();
                    }
                }
                catch (ApiException ex)
                {
                    // A 'not found' message is swallowed and the loop below runs over whatever the
                    // connection reports; other errors are rethrown.
                    notFound = StringUtil.GetMessage(ex).Contains("not found");
                    skip = notFound;
                    if (!skip)
                    {
                        throw ex;
                    }
                }
            }
            finally
            {
                LogResponse();
            }
            // Token for the page after this one, empty when no further page exists.
            nextPageToken = Connection.ResourcesNextPageToken();
            for (int i = 0; i < Connection.ResourceCount(); i++)
            {
                skip = resultsSoFar >= limit && limit != -1;
                if (!skip)
                {
                    resultsSoFar++;
                    FillResourceFields(i);
                    // Paging outputs are also withheld once Limit has been reached: for a page of
                    // two rows, Limit 10 and ResultsSoFar 8, both rows are pushed and the second
                    // carries no NextPageToken.
                    skip = i + 1 != Connection.ResourceCount() || resultsSoFar >= limit && limit != -1 || StringUtil.IsEmpty(nextPageToken) || StringUtil.EqualsIgnoreCase(nextPageToken, context.GetInput("OldPageToken"));
                    if (!skip)
                    {
                        context.SetOutput("NextPageToken", nextPageToken);
                        context.SetOutput("ResultsSoFar", string.Concat(resultsSoFar));
                        context.SetOutput("OldPageToken", nextPageToken);
                    }
                    context.PushResult();
                }
                else
                {
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Lists shared drives with an optional query, ordering and domain admin access, producing one
    /// row per drive through FillCapabilities.
    /// </summary>
    internal class ListTeamDrivesOperation : DriveOperationBase, ICommandHandler
    {
        public string GetDisplayName()
        {
            string name = null;
            return name;
        }
        public void Execute(ICommandContext context)
        {
            Configure(context);
            int limit, resultsSoFar;
            string nextPageToken;
            bool skip = StringUtil.IsEmpty(context.GetInput("NextPageToken"));
            if (!skip)
            {
                // A caller-supplied NextPageToken continues a listing started by an earlier call.
                Connection.SetTeamDrivesPageToken(context.GetInput("NextPageToken"));
            }
            skip = StringUtil.IsEmpty(context.GetInput("Query"));
            if (!skip)
            {
                Connection.AddQueryParam("q", context.GetInput("Query"));
            }
            skip = StringUtil.IsEmpty(context.GetInput("OrderBy"));
            if (!skip)
            {
                Connection.AddQueryParam("orderBy", context.GetInput("OrderBy"));
            }
            skip = StringUtil.IsEmpty(context.GetInput("DomainAdminAccess"));
            if (!skip)
            {
                // DomainAdminAccess is passed through unchanged as useDomainAdminAccess.
                Connection.AddQueryParam("useDomainAdminAccess", context.GetInput("DomainAdminAccess"));
            }
            limit = StringUtil.ToInt(context.GetInput("Limit"), -1);
            resultsSoFar = StringUtil.ToInt(context.GetInput("ResultsSoFar"), 0);
            // Same page-size rule as permissions: Limit 1 to 99 is used as given, and anything
            // else gives 100.
            Connection.AddQueryParam("pageSize", string.Concat(0 < limit && limit < 100 ? limit : 100));
            try
            {
                LogRequest("ListTeamDrives");
                Connection.ListTeamDrives();
            }
            finally
            {
                LogResponse();
            }
            nextPageToken = Connection.TeamDrivesNextPageToken();
            for (int i = 0; i < Connection.TeamDriveCount(); i++)
            {
                skip = resultsSoFar >= limit && limit != -1;
                if (!skip)
                {
                    resultsSoFar++;
                    this.FillCapabilities(i);
                    // Same paging rule as the resource listing, including withholding the token
                    // once Limit is met.
                    skip = i + 1 != Connection.TeamDriveCount() || resultsSoFar >= limit && limit != -1 || StringUtil.IsEmpty(nextPageToken) || StringUtil.EqualsIgnoreCase(nextPageToken, context.GetInput("OldPageToken"));
                    if (!skip)
                    {
                        context.SetOutput("NextPageToken", nextPageToken);
                        context.SetOutput("ResultsSoFar", string.Concat(resultsSoFar));
                        context.SetOutput("OldPageToken", nextPageToken);
                    }
                    context.PushResult();
                }
                else
                {
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Moves ResourceId under the parent ids given by the parentids input and reports Success TRUE
    /// once the call returns.
    /// </summary>
    internal class MoveResourceOperation : DriveOperationBase, ICommandHandler
    {
        public void Execute(ICommandContext context)
        {
            Configure(context);
            string parentIds = context.GetInput("parentids");
            try
            {
                LogRequest("MoveResource");
                Connection.MoveResource(ResourceId, parentIds);
            }
            finally
            {
                LogResponse();
            }
            context.SetOutput("Success", "TRUE");
            context.PushResult();
        }
        public string GetDisplayName()
        {
            string name = null;
            return name;
        }
    }
}
