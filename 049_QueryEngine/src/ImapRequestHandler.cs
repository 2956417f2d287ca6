/*
 * Serves mailbox requests over an IMAP connection. Each public operation calls Connect, makes a
 * fixed sequence of calls on imap using request values such as mailbox, id and flags, releases the
 * connection in a finally block, and only then calls ReportTo. With keepalive set, connections
 * live in a static table shared by all handler instances, keyed by BuildConnectionKey and guarded
 * by syncRoot. Message data arrives through the callbacks r and h, which fill messages and parts
 * as the fetching, fetchAllParts and idsOnly flags allow. SendResult and PushMessage turn the
 * collected messages into output, and failures are rethrown as TimeParseException.
 */
using System;
using System.Data;

namespace QueryEngine
{
    /// <summary>
    /// Fields such as messages, parts, attachmentNames and partId are written by the callbacks and
    /// read afterwards by the method that started the fetch. Calls on one instance therefore depend
    /// on running one at a time.
    /// </summary>
    internal class ImapRequestHandler : SslCertificateChecker, IImapCallback
    {
        private SqlText query;
        /// <summary>
        /// Part number wanted by GetMessagePart. h tests each reported part against it, and
        /// whenever h stores a part it overwrites this with that part's number.
        /// </summary>
        private string partId = null;
        private string partFileName = null;
        /// <summary>
        /// Set by h to the number of the last stored part that has no file name and is text/plain
        /// or text/html. When non-empty, GetMessage passes it to ji to choose the body text.
        /// </summary>
        private string bodyPartId = "";
        private string logFile = "";
        /// <summary>
        /// Comma-separated ids that ListMailboxMessages collects when the request has no
        /// messagestolist value. PushMessage echoes it, on the last vector row or whenever it is
        /// non-empty in keyed output.
        /// </summary>
        private string messagesToList = "";
        /// <summary>
        /// When true and fetching is false, h stores nothing. When false and fetching is false, h
        /// stores only the part matched through partId or partFileName.
        /// </summary>
        private bool fetchAllParts = false;
        /// <summary>
        /// While true, r builds no RequestMessage and only adds the id to skippedIds. This stops
        /// the per-message re-fetches in GetMessage and SendResult from adding entries to messages.
        /// </summary>
        private bool idsOnly = false;
        /// <summary>
        /// Incremented by h for each stored part that has a file name. It is never reset, so it
        /// sums over every message this instance sees; GetMessage outputs it as attachments.
        /// </summary>
        private int attachmentCount = 0;

        /// <summary>
        /// Built by h from part file names joined with '; ', or from bare part numbers for unnamed
        /// attachment parts. r copies it into each RequestMessage and then empties it.
        /// </summary>
        private string attachmentNames = "";

        /// <summary>
        /// Sequence number from which ListMessages counts down when it builds its id list.
        /// </summary>
        private int startId = 0;
        /// <summary>
        /// Cap on listed messages. r also stops building messages once messageIndex reaches it, and
        /// a value of zero or less means no cap inside r.
        /// </summary>
        private int maxItems = 0;
        /// <summary>
        /// Position of the current message within one fetch. SendResult resets it, and r advances
        /// it for stored and skipped messages alike. It indexes the GmailId, GmailLabels and
        /// GmailThreadId lookups.
        /// </summary>
        private int messageIndex = 0;
        /// <summary>
        /// Page index for the next request, or -1 after the last page. Vector rows emit it when it
        /// is above -1; keyed output emits it only when it is above 0.
        /// </summary>
        private int nextPageIndex = 0;
        private bool showLog = false;
        /// <summary>
        /// True only while ListMailboxTree runs, so that PushMessage adds the current mailbox name
        /// as location.
        /// </summary>
        private bool includeLocation = false;
        /// <summary>
        /// Set around fetch and search calls. While it is true, h stores every reported part
        /// regardless of fetchAllParts or the part filters.
        /// </summary>
        private bool fetching = false;
        /// <summary>
        /// Tm adds one mailbox name per callback. ListMailboxes replaces the list before listing,
        /// so only names from that call are reported.
        /// </summary>
        private CellBatch mailboxes = new CellBatch();
        private bool keepAlive = false;
        private bool gmailMode = false;
        private bool showLabels = false;
        private bool showThreadId = false;
        private bool showMsgId = false;
        private bool showMsgIdOnly = false;
        private string selectedMailbox = "";
        /// <summary>
        /// User and rights pairs added by To. ListAcl clears the list right before Mu and reads it
        /// after the connection is released.
        /// </summary>
        private CellBatch aclEntries = new CellBatch();
        /// <summary>
        /// Only r adds to this list. Callers clear it before a fetch and cast its entries back to
        /// RequestMessage afterwards.
        /// </summary>
        private CellBatch messages = new CellBatch();
        /// <summary>
        /// Parts stored by h since the last r call. r copies them into the message it builds and
        /// then clears the list, so each message gets the parts reported before its own r call.
        /// </summary>
        private CellBatch parts = new CellBatch();
        /// <summary>
        /// Ids that r skipped because idsOnly was set or the maxItems cap had been reached.
        /// </summary>
        private TypedList<string> skippedIds = new TypedList<string>();
        /// <summary>
        /// Map from column name to index. It is created with the first vector row PushMessage
        /// writes and reused for later rows, so every row keeps the same column order.
        /// </summary>
        private HeaderCollection columns = null;
        private bool pageWisePush = false;
        /// <summary>
        /// True only during the login sequence in Connect. WriteLog uses it to mask client lines
        /// that contain LOGIN.
        /// </summary>
        private bool loggingIn = false;
        private bool useVectorItems = false;
        /// <summary>
        /// Shared by every handler instance. Keys are BuildConnectionKey output plus an optional
        /// numeric suffix, and every access in this class happens inside lock(syncRoot).
        /// </summary>
        private static SynchronizedTable<string, HandlerContext> connections = new SynchronizedTable<string, HandlerContext>();
        private ImapConnection imap = null;
        /// <summary>
        /// Table key of the pooled entry this handler took or created.
        /// </summary>
        private string connectionKey = null;
        private int sslStartMode = -1;
        private string serverName = "";
        private int serverPort = -1;
        private static object syncRoot = new object();

        /// <summary>
        /// Reused builders for the per-part columns of a vector row. PushMessage calls f(0) on each
        /// before appending the parts of the next message.
        /// </summary>
        private TextBuilder partTypes = new TextBuilder();
        private TextBuilder partNames = new TextBuilder();
        private TextBuilder partIds = new TextBuilder();
        private TextBuilder partSizes = new TextBuilder();
        private TextBuilder attachmentData = new TextBuilder();

        /// <summary>
        /// showlog and keepalive are parsed only when yv is false for them, so otherwise they stay
        /// false. query comes from the "query" entry and may be null; SendResult checks for null
        /// before using it.
        /// </summary>
        public ImapRequestHandler(RequestContext2 context)
        {
            settings = context;
            if (!StringUtil.yv(context.Qz("showlog")))
            {
                showLog = NumberParser.X(context.Qz("showlog"));
            }
            if (!StringUtil.yv(context.Qz("keepalive")))
            {
                keepAlive = NumberParser.X(context.Qz("keepalive"));
            }
            // usevectoritems switches both this handler and the Ns() object into vector output.
            // PushMessage and GetMessage branch on useVectorItems.
            if (StringUtil.QX(context.Qz("usevectoritems"), false))
            {
                useVectorItems = true;
                settings.Ns().eb(true);
            }
            // Cast once here. SendResult reads options such as IncludeMessage and showlabels from
            // it before falling back to settings.
            query = (SqlText)settings.eG("query");
        }

        /// <summary>
        /// Gets imap, pooled when keepAlive is set and new otherwise, and then applies uidmode,
        /// PeekMode and the gmail profile. Only when M() returns false does it configure the
        /// connection and run If() to log in. A pooled connection for which M() is already true
        /// therefore skips configuration and login.
        /// </summary>
        private void Connect()
        {
            if (keepAlive)
            {
                string key = BuildConnectionKey();
                // The lock covers the whole search plus any creation, so two handlers in this
                // class can't pick or add the same table entry at once.
                lock (syncRoot)
                {
                    AcquireConnection(key);
                }
            }
            else
            {
                imap = new ImapConnection(this);
            }
            // uidmode and PeekMode are applied on every call, pooled or not, before the M() check.
            if (settings.Qz("uidmode") != null)
            {
                imap.cP(NumberParser.X(settings.Qz("uidmode")));
            }
            if (settings.Qz("PeekMode") != null)
            {
                imap.cd(NumberParser.X(settings.Qz("PeekMode")));
            }
            if (gmailMode)
            {
                imap.cH("Profile=gmail");
            }
            // The sslmode, server and port overrides run after ConfigureConnection, so they
            // replace the values it set, and only for requests that lack those keys.
            if (!imap.M())
            {
                ConfigureConnection(settings, imap);
                if (StringUtil.yv(settings.Qz("sslmode")) && sslStartMode != -1)
                {
                    imap.cm(sslStartMode);
                }
                if (StringUtil.yv(settings.Qz("server")) && !StringUtil.yv(serverName))
                {
                    imap.cT(serverName);
                }
                if (StringUtil.yv(settings.Qz("port")) && serverPort != -1)
                {
                    imap.cg(serverPort);
                }
                // loggingIn is cleared in finally, so a failed If() doesn't leave LOGIN masking on
                // for later log lines.
                loggingIn = true;
                try
                {
                    imap.If();
                    string charset = settings.Qz("MessageCharset");
                    // MessageCharset "None" sends no charset. "UTF-8" sends the separate charset
                    // value, with "UTF-8" as Qs's second argument. Any other value is sent itself
                    // through Qs.
                    if (!StringUtil.Qn(charset, "None"))
                    {
                        if (StringUtil.Qn(charset, "UTF-8"))
                        {
                            imap.cH("Charset=" + StringUtil.Qs(settings.Qz("charset"), "UTF-8"));
                        }
                        else
                        {
                            imap.cH("Charset=" + StringUtil.Qs(charset, "UTF-8"));
                        }
                    }
                    // In gmail mode, after login, mailbox names are configured as non-UTF7 and
                    // "ENABLE UTF8=ACCEPT" is passed to a.
                    if (gmailMode)
                    {
                        imap.cH("UTF7MailboxNames=False");
                        imap.a("ENABLE UTF8=ACCEPT");
                    }
                }
                finally
                {
                    loggingIn = false;
                }
            }
        }

        /// <summary>
        /// Runs Connect alone, without ReleaseConnection, so imap stays set after it returns.
        /// </summary>
        public void Report()
        {
            Connect();
        }

        /// <summary>
        /// Walks the keys baseKey, baseKey1, baseKey2 and so on until one is missing. It removes
        /// and disposes each entry for which u() is true and returns one "Disconnected: ... for
        /// user: ..." phrase per entry. Example: with entries at K, K1 and K3, it visits K and K1,
        /// stops at the missing K2, and never reaches K3.
        /// </summary>
        public string DisconnectAll()
        {
            string baseKey = BuildConnectionKey();
            string result = "";
            lock (syncRoot)
            {
                // baseKey ends with '|', so the numbered keys look like "...|1" and "...|2".
                string key = baseKey;
                int suffix = 1;
                while (connections.ContainsKey(key))
                {
                    ImapConnection connection = connections.GetItem(key).Request;
                    if (connection.u())
                    {
                        connection.i(this);
                        connection.Mb();
                        connections.RemoveItem(key);
                        // S() and IC() are read before Dispose so that the returned text can name
                        // the connection.
                        result = result + "Disconnected: " + connection.S() + " for user: " + connection.IC() + " ";
                        connection.Dispose();
                    }
                    key = baseKey + suffix;
                    suffix++;
                }
            }
            return result;
        }

        /// <summary>
        /// Scans the same numbered key chain. The first entry with u() true becomes imap. Any later
        /// entry with u() true gets Mb (when M() is true), Dispose and removal. If no entry
        /// qualifies, a new connection goes in at the first missing key. Example: K has u() false
        /// and K1 has u() true, so K1 is taken; if both are false, a new entry is created at K2.
        /// </summary>
        private void AcquireConnection(string baseKey)
        {
            string key = baseKey;
            int suffix = 1;
            while (connections.ContainsKey(key))
            {
                ImapConnection connection = connections.GetItem(key).Request;
                if (connection.u())
                {
                    // Only the first qualifying entry is claimed, and i(this) attaches this
                    // handler to it.
                    if (imap == null)
                    {
                        imap = connection;
                        connectionKey = key;
                        imap.i(this);
                    }
                    else
                    {
                        // A second qualifying entry in the chain is shut down, so at most one
                        // entry with u() true stays for this key after the scan.
                        if (connection.M())
                        {
                            connection.Mb();
                        }
                        connection.Dispose();
                        connections.RemoveItem(key);
                    }
                }
                key = baseKey + suffix;
                suffix++;
            }
            // After the loop, key holds the first unused slot in the chain, so creation never
            // overwrites an existing entry.
            if (imap == null)
            {
                CreateConnection(key);
            }
        }

        /// <summary>
        /// Puts the new connection into the table before Connect configures it and logs in.
        /// </summary>
        private void CreateConnection(string key)
        {
            imap = new ImapConnection(this);
            connections.Swap(key, new HandlerContext(imap));
            connectionKey = key;
        }

        /// <summary>
        /// Calls Mb only for non-keepalive connections for which M() is true; pooled connections
        /// stay in the table. imap is cleared either way, so any later operation must call Connect
        /// again.
        /// </summary>
        private void ReleaseConnection()
        {
            if (imap != null && !keepAlive && imap.M())
            {
                imap.Mb();
            }
            imap = null;
        }

        /// <summary>
        /// Joins connectionid, server, port, email, password and OAuthAccessToken with '&amp;' and
        /// ends with '|'. '*' replaces any value for which yv holds, and server and port first fall
        /// back to serverName and serverPort. Example: server "srv", port "993" and email "u" with
        /// nothing else gives "*&amp;srv&amp;993&amp;u&amp;*&amp;*|". Different credentials
        /// therefore map to different pool entries.
        /// </summary>
        private string BuildConnectionKey()
        {
            TextBuilder key = new TextBuilder();
            if (!StringUtil.yv(settings.Qz("connectionid")))
            {
                key.NV(settings.Qz("connectionid"));
            }
            else
            {
                key.NV("*");
            }
            // The separators stay in place even when a value is '*', so every field keeps its own
            // position in the key.
            key.NV("&");
            if (!StringUtil.yv(settings.Qz("server")))
            {
                key.NV(settings.Qz("server"));
            }
            else if (!StringUtil.yv(serverName))
            {
                key.NV(serverName);
            }
            else
            {
                key.NV("*");
            }
            key.NV("&");
            if (!StringUtil.yv(settings.Qz("port")))
            {
                key.NV(settings.Qz("port"));
            }
            else if (serverPort != -1)
            {
                key.NV(serverPort);
            }
            else
            {
                key.NV("*");
            }
            key.NV("&");
            if (!StringUtil.yv(settings.Qz("email")))
            {
                key.NV(settings.Qz("email"));
            }
            else
            {
                key.NV("*");
            }
            key.NV("&");
            if (!StringUtil.yv(settings.Qz("password")))
            {
                key.NV(settings.Qz("password"));
            }
            else
            {
                key.NV("*");
            }
            key.NV("&");
            if (!StringUtil.yv(settings.Qz("OAuthAccessToken")))
            {
                key.NV(settings.Qz("OAuthAccessToken"));
            }
            else
            {
                key.NV("*");
            }
            key.NV("|");
            return key.ToString();
        }

        /// <summary>
        /// Passes each piece that Af returns for ';' through ExtractAddress and joins the results
        /// with '; '. The separator goes in only after the builder's k() is above zero.
        /// </summary>
        private string FormatAddresses(string addresses)
        {
            string[] list = StringUtil.Af(addresses, ";");
            TextBuilder result = new TextBuilder();
            for (int index = 0; index < list.Length; index++)
            {
                if (result.k() > 0)
                {
                    result.NV("; ");
                }
                result.NV(ExtractAddress(list[index]));
            }
            return result.ToString();
        }

        /// <summary>
        /// When a '&lt;' is present, the text from index 0 up to that '&lt;' is passed through Gn
        /// and returned. Without one, the input comes back unchanged.
        /// </summary>
        private string ExtractName(string address)
        {
            if (address.IndexOf("<") >= 0)
            {
                string name = StringUtil2.C(address, 0, address.IndexOf("<"));
                name = StringUtil.Gn(name);
                return name;
            }
            return address;
        }

        /// <summary>
        /// Does nothing unless showlog was set. Kinds 0, 1 and 2 get client, server and status
        /// prefixes, and other kinds get no prefix. With a logfile, the sink receives only status
        /// lines at verbosity 2 and every line above verbosity 2. Without a logfile, each line goes
        /// to HA under "log#". Exceptions are swallowed, so a logging failure doesn't reach the
        /// IMAP call that logged.
        /// </summary>
        private void WriteLog(RequestContext2 context, int kind, string message)
        {
            if (showLog)
            {
                string prefix = "";
                if (kind == 0)
                {
                    prefix = "IMAP Client: ";
                }
                else if (kind == 1)
                {
                    prefix = "IMAP Server: ";
                }
                else if (kind == 2)
                {
                    prefix = "IMAP Status: ";
                }
                try
                {
                    if (context != null)
                    {
                        // logFile is read again on every call, so a change to the logfile value
                        // takes effect on the next line.
                        logFile = context.Qz("logfile");
                        int verbosity = StringUtil.Qj(context.Qz("verbosity"), 0);
                        string connectionId = settings.Qz("connectionid");
                        if (!StringUtil.yv(connectionId))
                        {
                            prefix = StringUtil.mw("[Connection: {0}]\t{1}", new string[] { connectionId, prefix });
                        }
                        // Only client lines sent during login are masked. For example, a client
                        // line containing "LOGIN" while loggingIn is true is written as "LOGIN
                        // *****".
                        if (loggingIn && kind == 0 && message.Contains("LOGIN"))
                        {
                            message = "LOGIN *****";
                        }
                        if (!StringUtil.yv(logFile))
                        {
                            LogSink sink = LogSink.Find(logFile);
                            // Verbosity 0 or 1 writes nothing to the file, 2 writes status lines
                            // only, and 3 or more writes every kind. Status lines are written at
                            // level 2 and all other kinds at level 3.
                            if (sink != null && ((verbosity == 2 && kind == 2) || verbosity > 2))
                            {
                                sink.WriteFormatted(kind == 2 ? 2 : 3, "{0}{1}", new string[] { prefix, message });
                            }
                        }
                        else
                        {
                            // With no log file, every line at any verbosity goes into the "log#"
                            // entries.
                            context.HA("log#", prefix + message);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// When the input contains '&lt;', it is cut twice: once starting just after the first
        /// '&lt;', and once at Length - 1, which drops the last character of what remains. Without
        /// '&lt;', the input is returned unchanged.
        /// </summary>
        public string ExtractAddress(string address)
        {
            if (address.IndexOf("<") >= 0)
            {
                address = StringUtil2.S(address, address.IndexOf("<") + 1);
                address = StringUtil2.C(address, 0, address.Length - 1);
            }
            return address;
        }

        /// <summary>
        /// Runs the same sequence as SetFlags except that MS() isn't called between cN(id) and
        /// cV(flags). Its ReportTo text speaks of flags being added.
        /// </summary>
        public void ReportSslDetails()
        {
            try
            {
                Connect();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.Ml();
                imap.cN(settings.Qz("id"));
                imap.cV(settings.Qz("flags"));
                settings.HA("success", "true");
            }
            catch (Exception ex)
            {
                // Any failure, including one from Connect, is rethrown as TimeParseException.
                // finally still releases the connection, and ReportTo after the block is skipped.
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo("Message flags added correctly.", null);
        }

        /// <summary>
        /// The MS() call between cN(id) and cV(flags) is the only step that separates this from
        /// ReportSslDetails.
        /// </summary>
        public void SetFlags()
        {
            try
            {
                Connect();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.Ml();
                imap.cN(settings.Qz("id"));
                imap.MS();
                imap.cV(settings.Qz("flags"));
                settings.HA("success", "true");
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo("Message flags set correctly.", null);
        }

        /// <summary>
        /// Sends three configuration strings in order: an empty GmailMessageLabels list,
        /// GmailResetMessageLabels, and then GmailAddMessageLabels with the labels value.
        /// </summary>
        public void SetLabels()
        {
            try
            {
                Connect();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.Ml();
                imap.cN(settings.Qz("id"));
                imap.cH("GmailMessageLabels=()");
                imap.cH("GmailResetMessageLabels");
                imap.cH("GmailAddMessageLabels=" + settings.Qz("labels"));
                settings.HA("success", "true");
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo("Message labels set correctly.", null);
        }

        /// <summary>
        /// Sends only the GmailAddMessageLabels step, without the clearing steps that SetLabels
        /// sends first.
        /// </summary>
        public void AddLabels()
        {
            try
            {
                Connect();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.Ml();
                imap.cN(settings.Qz("id"));
                imap.cH("GmailAddMessageLabels=" + settings.Qz("labels"));
                settings.HA("success", "true");
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo("Message labels set correctly.", null);
        }

        /// <summary>
        /// Gives the labels through GmailAddMessageLabels and then sends GmailUnsetMessageLabels.
        /// The label list is the same one AddLabels uses; only the command that follows differs.
        /// </summary>
        public void RemoveLabels()
        {
            try
            {
                Connect();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.Ml();
                imap.cN(settings.Qz("id"));
                imap.cH("GmailAddMessageLabels=" + settings.Qz("labels"));
                imap.cH("GmailUnsetMessageLabels");
                settings.HA("success", "true");
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo("Message labels delete correctly.", null);
        }

        public void SetGmailMode(bool enabled)
        {
            gmailMode = enabled;
        }

        public void SetShowMsgIdOnly(bool enabled)
        {
            showMsgIdOnly = enabled;
        }

        /// <summary>
        /// My() runs right after cB, with no Ml step, because no message is addressed.
        /// </summary>
        public void CreateMailbox()
        {
            try
            {
                Connect();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.My();
                settings.HA("success", "true");
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo("Mailbox created successfully.", null);
        }

        /// <summary>
        /// Calls MI and then MD on the given id. success is recorded only when both return without
        /// throwing.
        /// </summary>
        public void DeleteMessage()
        {
            try
            {
                Connect();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.Ml();
                imap.cN(settings.Qz("id"));
                imap.MI();
                imap.MD();
                settings.HA("success", "true");
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo("Message Successfully Deleted", null);
        }

        /// <summary>
        /// Like CreateMailbox, calls MM directly after cB with no Ml step.
        /// </summary>
        public void DeleteMailbox()
        {
            try
            {
                Connect();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.MM();
                settings.HA("success", "true");
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo("Mailbox deleted successfully.", null);
        }

        /// <summary>
        /// Uses MJ rather than Ml, then passes user to cZ. SetMailboxAcl takes the same MJ step but
        /// gives both user and rights to g.
        /// </summary>
        public void ChangeAcl()
        {
            try
            {
                Connect();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.MJ();
                imap.cZ(settings.Qz("user"));
                settings.HA("success", "true");
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo("Mailbox ACL changed.", null);
        }

        /// <summary>
        /// Mu is expected to report entries through To. The loop after release reports each entry
        /// once, with user and rights handed to HA first.
        /// </summary>
        public void ListAcl()
        {
            try
            {
                Connect();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.MJ();
                // Cleared right before Mu, so only entries added during this call are reported.
                aclEntries.Clear();
                imap.Mu();
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            // Runs after the connection is released, so ReportTo here makes no further IMAP calls.
            for (int index = 0; index < aclEntries.u(); index++)
            {
                NameValue entry = (NameValue)aclEntries.k(index);
                settings.HA("user", entry.Name);
                settings.HA("rights", entry.Value);
                ReportTo("The listing of access rights for user " + entry.Name + ".", null);
            }
        }

        /// <summary>
        /// Passes the mailbox value to cB unquoted, unlike the other operations, then hands R(),
        /// q(), Iq() and X() to HA as mailbox, messagecount, unreadmessagecount and mailboxflags.
        /// </summary>
        public void ReportErrors()
        {
            try
            {
                Connect();
                // Unquoted here; ReportTo later uses the raw request value, not R().
                imap.cB(settings.Qz("mailbox"));
                imap.Ml();
                settings.HA("mailbox", imap.R());
                settings.HA("messagecount", "" + imap.q());
                settings.HA("unreadmessagecount", "" + imap.Iq());
                settings.HA("mailboxflags", imap.X());
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo(settings.Qz("mailbox"), null);
        }

        /// <summary>
        /// Fetches one message by id and hands its headers, addresses, date, size, subject, flags,
        /// body and parts to HA, or as vector lists. Parts are stored by h during the main MG call
        /// because fetching is set around it. idsOnly keeps r from adding messages. In gmail mode,
        /// an Iu() of 0 after the fetch raises TimeParseException.
        /// </summary>
        public void GetMessage()
        {
            string subject = "";
            try
            {
                Connect();
                imap.g(true);
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                // With fetchAllParts true, h stores parts only while fetching is set, so the later
                // MT and ji calls add nothing to parts.
                fetchAllParts = true;
                idsOnly = true;
                imap.MJ();
                imap.cN(settings.Qz("id"));
                if (gmailMode)
                {
                    showLabels = StringUtil.QX(settings.Qz("showlabels"), false);
                    showThreadId = StringUtil.QX(settings.Qz("showthreadid"), false);
                    // The label and thread-id MG calls run with fetching false, so with
                    // fetchAllParts set h stores no parts during them.
                    if (showLabels)
                    {
                        selectedMailbox = imap.R();
                        imap.cH("FetchOption=(X-GM-LABELS)");
                        imap.MG();
                    }
                    if (showThreadId)
                    {
                        imap.cH("FetchOption=(X-GM-THRID)");
                        imap.MG();
                    }
                    imap.cH("FetchOption=FULL");
                }
                // The fetch that fills parts. fetching is reset right after it so that later calls
                // don't add parts.
                fetching = true;
                imap.MG();
                fetching = false;
                // The check comes after the fetch, so in gmail mode an id that returned nothing
                // fails before any output.
                if (gmailMode && imap.Iu() == 0)
                {
                    throw new TimeParseException("No mail found. Please specify a valid id and try again.");
                }
                imap.cH("FetchTextAndHeaders=true");
                imap.MT();
                settings.HA("id", settings.Qz("id"));
                settings.HA("headers", imap.IJ());
                settings.HA("fromname", ExtractName(imap.f()));
                settings.HA("fromemail", ExtractAddress(imap.f()));
                // First pass: cy value 0 feeds the to lists and 1 the cc lists, each entry
                // followed by a comma. Kind 2 is not collected here.
                string toEmails = "";
                string toNames = "";
                string ccEmails = "";
                string ccNames = "";
                for (int index = 0; index < imap.IX(); index++)
                {
                    switch (imap.cy(index))
                    {
                        case 0:
                            toEmails = toEmails + imap.cq(index) + ",";
                            toNames = toNames + imap.cw(index) + ",";
                            break;
                        case 1:
                            ccEmails = ccEmails + imap.cq(index) + ",";
                            ccNames = ccNames + imap.cw(index) + ",";
                            break;
                    }
                }
                // Second pass builds display strings for kinds 0, 1 and 2, using "\"Name\"
                // <email>" when cw gives a name and the bare cq value otherwise, joined with "; ".
                // Example: kind-0 entries (Ann, a1) and ("", b2) give "\"Ann\" <a1>; b2".
                string to = "";
                string cc = "";
                string bcc = "";
                for (int index = 0; index < imap.IX(); index++)
                {
                    switch (imap.cy(index))
                    {
                        case 0:
                            if (to.Length > 0)
                            {
                                to += "; ";
                            }
                            if (imap.cw(index).Length > 0)
                            {
                                to = to + "\"" + imap.cw(index) + "\" <" + imap.cq(index) + ">";
                            }
                            else
                            {
                                to += imap.cq(index);
                            }
                            break;
                        case 1:
                            if (cc.Length > 0)
                            {
                                cc += "; ";
                            }
                            if (imap.cw(index).Length > 0)
                            {
                                cc = cc + "\"" + imap.cw(index) + "\" <" + imap.cq(index) + ">";
                            }
                            else
                            {
                                cc += imap.cq(index);
                            }
                            break;
                        case 2:
                            if (bcc.Length > 0)
                            {
                                bcc += "; ";
                            }
                            if (imap.cw(index).Length > 0)
                            {
                                bcc = bcc + "\"" + imap.cw(index) + "\" <" + imap.cq(index) + ">";
                            }
                            else
                            {
                                bcc += imap.cq(index);
                            }
                            break;
                    }
                }
                if (!StringUtil.yv(imap.f()))
                {
                    settings.HA("from", imap.f());
                }
                if (!StringUtil.yv(to))
                {
                    settings.HA("to", to);
                }
                if (!StringUtil.yv(cc))
                {
                    settings.HA("cc", cc);
                }
                if (!StringUtil.yv(bcc))
                {
                    settings.HA("bcc", bcc);
                }
                // The first pass leaves a comma after the last entry, which is why each non-empty
                // list is cut at Length - 1; for example, "a1,b2," becomes "a1,b2".
                if (toEmails.Length > 0)
                {
                    toEmails = StringUtil2.C(toEmails, 0, toEmails.Length - 1);
                }
                if (toNames.Length > 0)
                {
                    toNames = StringUtil2.C(toNames, 0, toNames.Length - 1);
                }
                settings.HA("toemail", toEmails);
                settings.HA("toname", toNames);
                if (ccEmails.Length > 0)
                {
                    ccEmails = StringUtil2.C(ccEmails, 0, ccEmails.Length - 1);
                }
                if (ccNames.Length > 0)
                {
                    ccNames = StringUtil2.C(ccNames, 0, ccNames.Length - 1);
                }
                settings.HA("ccemail", ccEmails);
                settings.HA("ccname", ccNames);
                settings.HA("date", imap.C());
                settings.HA("size", "" + imap.IO());
                settings.HA("subject", imap.IS());
                subject = imap.IS();
                settings.HA("flags", imap.v());
                // With no bodyPartId, the text IW() gives for the whole message is used. Otherwise
                // ji(bodyPartId) is tried, and the full text serves as the fallback when IW() then
                // returns empty.
                if (bodyPartId.Equals(""))
                {
                    settings.HA("body", imap.IW());
                }
                else
                {
                    string fullText = imap.IW();
                    fetchAllParts = true;
                    imap.ji(bodyPartId);
                    if (!imap.IW().Equals(""))
                    {
                        settings.HA("body", imap.IW());
                    }
                    else
                    {
                        settings.HA("body", fullText);
                    }
                }
                // attachmentCount is cumulative for this handler, not reset per message.
                settings.HA("attachments", "" + attachmentCount);
                if (gmailMode)
                {
                    if (showLabels)
                    {
                        settings.HA("labels", ((RequestMessage)messages.k(0)).Description);
                    }
                    if (showThreadId)
                    {
                        settings.HA("threadid", ((RequestMessage)messages.k(0)).Category);
                    }
                    if (showMsgId)
                    {
                        settings.HA("msgid", ((RequestMessage)messages.k(0)).Tag);
                    }
                }
                // Vector mode sends the four part attributes through Kj as parallel lists, one
                // entry per part in the same order. Otherwise each part adds numbered part:* keys.
                if (useVectorItems)
                {
                    CellBatch contentTypes = new CellBatch();
                    CellBatch fileNames = new CellBatch();
                    CellBatch partIdList = new CellBatch();
                    CellBatch sizes = new CellBatch();
                    for (int index = 0; index < parts.u(); index++)
                    {
                        DataRecord part = (DataRecord)parts.k(index);
                        contentTypes.Add(part.Text);
                        fileNames.Add(part.Format);
                        partIdList.Add(part.Key);
                        sizes.Add("" + part.Count);
                    }
                    settings.Ns().Kj("part:contenttype", contentTypes);
                    settings.Ns().Kj("part:filename", fileNames);
                    settings.Ns().Kj("part:id", partIdList);
                    settings.Ns().Kj("part:size", sizes);
                }
                else
                {
                    for (int index = 0; index < parts.u(); index++)
                    {
                        DataRecord part = (DataRecord)parts.k(index);
                        settings.HA("part:contenttype#", part.Text);
                        settings.HA("part:filename#", part.Format);
                        settings.HA("part:id#", part.Key);
                        settings.HA("part:size#", "" + part.Count);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            // subject was captured inside try so that it is still available here for the ReportTo
            // text, after the connection is released.
            ReportTo(subject, "Message id " + settings.Qz("id") + " (" + subject + ").");
        }

        /// <summary>
        /// Requires partid or partfilename. With fetchAllParts and fetching both false, h stores
        /// only the part that matches partId or partFileName. If exactly one message came back, it
        /// is pushed before the part content. The content is the localfile path when one is given,
        /// GO(W()) for the imapgetpart operation, and IW() otherwise.
        /// </summary>
        public void GetMessagePart()
        {
            try
            {
                Connect();
                partId = settings.Qz("partid");
                partFileName = settings.Qz("partfilename");
                // Checked after Connect, so the connection is already open when this throws, and
                // finally releases it.
                if (StringUtil.yv(partId) && StringUtil.yv(partFileName))
                {
                    throw new TimeParseException("Either partid or partfilename must be defined.");
                }
                // Leaves the part filter active for the MG call below, because fetching stays
                // false in this method.
                fetchAllParts = false;
                imap.g(true);
                imap.cP(NumberParser.X(settings.Qz("uidmode")));
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.Ml();
                imap.cN(settings.Qz("id"));
                messages.Clear();
                imap.MG();
                imap.cx(StringUtil.QO(settings.Qz("overwrite"), false));
                // Only a single returned message is pushed. Zero or several messages produce no
                // message row, only the part content.
                if (messages.u() == 1)
                {
                    PushMessage((RequestMessage)messages.k(0), true);
                }
                // cj gets localfile before ji(partId), and the same check then picks the path as
                // the reported content.
                if (!StringUtil.yv(settings.Qz("localfile")))
                {
                    imap.cj(settings.Qz("localfile"));
                }
                imap.ji(partId);
                if (!StringUtil.yv(settings.Qz("localfile")))
                {
                    settings.HA("content", settings.Qz("localfile"));
                }
                else
                {
                    // The operation name is compared in lower case, so "ImapGetPart" and
                    // "imapgetpart" both take the W() branch.
                    if (settings.Ns().eo("operation").ToLower().Equals("imapgetpart"))
                    {
                        settings.HA("content", StringUtil.GO(imap.W()));
                    }
                    else
                    {
                        settings.HA("content", imap.IW());
                    }
                }
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo("Message Part " + settings.Qz("partid"), "Message part " + settings.Qz("partid"));
        }

        /// <summary>
        /// The inner try covers only connecting and listing, so only those errors are rewrapped.
        /// Errors from the per-mailbox status calls are swallowed, and every listed mailbox still
        /// reaches ReportTo. The outer finally releases the connection after the loop, because the
        /// loop keeps using imap.
        /// </summary>
        public void ListMailboxes()
        {
            try
            {
                try
                {
                    Connect();
                    mailboxes = new CellBatch();
                    imap.cB(settings.Qz("searchcriteria"));
                    // subscribedonly picks MX over MR. Either call fills mailboxes through Tm.
                    if (NumberParser.X(settings.Qz("subscribedonly")))
                    {
                        imap.MX();
                    }
                    else
                    {
                        imap.MR();
                    }
                }
                catch (Exception ex)
                {
                    throw new TimeParseException(ex);
                }
                for (int index = 0; index < mailboxes.u(); index++)
                {
                    string mailbox = (string)mailboxes.k(index);
                    settings.HA("mailbox", mailbox);
                    // With outputMailboxOnly true, the cB, Ml and status calls are skipped, and
                    // only the mailbox name is reported.
                    bool outputMailboxOnly = StringUtil.QX(settings.Qz("outputMailboxOnly"), false);
                    if (!outputMailboxOnly)
                    {
                        try
                        {
                            imap.cB(mailbox);
                            imap.Ml();
                            settings.HA("messages", "" + imap.q());
                            settings.HA("recent", "" + imap.Iq());
                            settings.HA("flags", imap.X());
                        }
                        catch (Exception)
                        {
                            // Ignore exceptions while getting mailbox information.
                        }
                    }
                    ReportTo(mailbox, null);
                }
            }
            finally
            {
                ReleaseConnection();
            }
        }

        /// <summary>
        /// Lists sequence numbers downward from the top of the selected mailbox and passes them to
        /// SendResult. Example: q() is 50, itemsperpage 10, startpageindex 2, no maxitems, so
        /// maxItems is 50, offset 20, startId 30 and count 10, giving ids "30,...,21" and
        /// nextPageIndex 3. With startpageindex 4, offset 40 plus 10 is not below 50, so count is
        /// 10, ids run "10,...,1", and nextPageIndex becomes -1.
        /// </summary>
        public void ListMessages(bool isHtml)
        {
            try
            {
                Connect();
                bool uidMode = NumberParser.X(settings.Qz("uidmode"));
                int count;
                int offset;
                if (!StringUtil.yv(settings.Qz("startid")))
                {
                    startId = StringUtil.O(settings, "startid", "_imap:listmessages");
                }
                if (!StringUtil.yv(settings.Qz("maxitems")))
                {
                    maxItems = StringUtil.O(settings, "maxitems", "_imap:listmessages");
                }
                // With keepalive and a rows@next value, the select steps are skipped, and q()
                // below comes from the state the pooled connection already holds.
                if (!(keepAlive && !StringUtil.yv(settings.Qz("rows@next"))))
                {
                    imap.cP(uidMode);
                    imap.cs(settings.Qz("sortcriteria"));
                    imap.cB("\"" + settings.Qz("mailbox") + "\"");
                    imap.Ml();
                }
                offset = 0;
                // Zero, negative or too-large maxitems is clamped to q(), the number of messages
                // reported for the mailbox.
                if (maxItems <= 0 || maxItems > imap.q())
                {
                    maxItems = imap.q();
                }
                // Paging applies only when cu gives a positive itemsperpage. Otherwise the whole
                // range from q() down is taken in a single page.
                if (!StringUtil.yv(settings.Qz("itemsperpage")) && StringUtil.cu(settings.Qz("itemsperpage")) > 0)
                {
                    int pageSize = StringUtil.cu(settings.Qz("itemsperpage"));
                    if (!StringUtil.yv(settings.Qz("startpageindex")))
                    {
                        offset = StringUtil.cu(settings.Qz("startpageindex")) * pageSize;
                        startId = imap.q() - offset;
                        nextPageIndex = StringUtil.cu(settings.Qz("startpageindex")) + 1;
                    }
                    else
                    {
                        startId = imap.q();
                        nextPageIndex = 1;
                    }
                    // count shrinks on the last page. For example, q() 25 with pages of 10 and
                    // startpageindex 2 gives offset 20 and count 5.
                    if (offset + StringUtil.cu(settings.Qz("itemsperpage")) < maxItems)
                    {
                        count = StringUtil.cu(settings.Qz("itemsperpage"));
                    }
                    else
                    {
                        count = maxItems - offset;
                        nextPageIndex = -1;
                    }
                }
                else
                {
                    startId = imap.q();
                    nextPageIndex = -1;
                    count = maxItems;
                }
                // Ids run from startId down, and id > 0 stops the list at 1 even when count is
                // larger. Example: startId 3 with count 5 gives "3,2,1".
                TextBuilder ids = new TextBuilder();
                int id = startId;
                int listed = 0;
                while (id > 0 && listed < count)
                {
                    if (listed > 0)
                    {
                        ids.NV(",");
                    }
                    ids.NV(id);
                    id--;
                    listed++;
                }
                SendResult(ids.ToString(), isHtml);
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
        }

        /// <summary>
        /// cB is called three times: the source mailbox before Ml and cN, the destination before
        /// MO, and the source again before MD, so MD runs with the source name set.
        /// </summary>
        public void MoveMessages()
        {
            try
            {
                Connect();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.Ml();
                imap.cN(settings.Qz("id"));
                // The id chosen by cN on the source is kept while the destination name is set for
                // MO.
                imap.cB("\"" + settings.Qz("destination") + "\"");
                imap.MO();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.MD();
                settings.HA("success", "true");
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo("Message(s) moved successfully.", null);
        }

        /// <summary>
        /// No id is given here: MD follows Ml on the whole mailbox.
        /// </summary>
        public void PurgeMailbox()
        {
            try
            {
                Connect();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.Ml();
                imap.MD();
                settings.HA("success", "true");
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo("Successfully purged mailbox " + settings.Qz("mailbox"), null);
        }

        /// <summary>
        /// A non-empty data value goes to cl unchanged. Otherwise a message is composed: header
        /// text from FileRequestChannel (importance, priority, sensitivity, cc, from, to, subject),
        /// an optional Bcc line, and a body chosen from html, text and attachments. Iv() then runs
        /// in both cases.
        /// </summary>
        public void PutMessage()
        {
            try
            {
                Connect();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.Ml();
                // Flags go through cr before the message text, the same call RemoveFlags uses
                // before MW.
                imap.cr(settings.Qz("flags"));
                if (!StringUtil.yv(settings.Qz("data")))
                {
                    imap.cl(settings.Qz("data"));
                }
                else
                {
                    string headers = "";
                    string body = "";
                    FileRequestChannel composer = new FileRequestChannel();
                    // Importance, priority and sensitivity each map a fixed set of lower-cased
                    // words to codes 0 to 3. Any other word leaves B, Y or q uncalled.
                    string importance = settings.Qz("importance").ToLower();
                    if (importance.Equals("unspecified"))
                    {
                        composer.B(0);
                    }
                    else if (importance.Equals("high"))
                    {
                        composer.B(1);
                    }
                    else if (importance.Equals("normal"))
                    {
                        composer.B(2);
                    }
                    else if (importance.Equals("low"))
                    {
                        composer.B(3);
                    }
                    string priority = settings.Qz("priority").ToLower();
                    if (priority.Equals("unspecified"))
                    {
                        composer.Y(0);
                    }
                    else if (priority.Equals("normal"))
                    {
                        composer.Y(1);
                    }
                    else if (priority.Equals("urgent"))
                    {
                        composer.Y(2);
                    }
                    else if (priority.Equals("nonurgent"))
                    {
                        composer.Y(3);
                    }
                    string sensitivity = settings.Qz("sensitivity").ToLower();
                    if (sensitivity.Equals("unspecified"))
                    {
                        composer.q(0);
                    }
                    else if (sensitivity.Equals("personal"))
                    {
                        composer.q(1);
                    }
                    else if (sensitivity.Equals("private"))
                    {
                        composer.q(2);
                    }
                    else if (sensitivity.Equals("companyconfidential"))
                    {
                        composer.q(3);
                    }
                    string cc = settings.Qz("cc");
                    if (!StringUtil.yv(cc))
                    {
                        composer.L(cc);
                    }
                    if (!StringUtil.yv(settings.Qz("from")))
                    {
                        composer.M(settings.Qz("from"));
                    }
                    if (!StringUtil.yv(settings.Qz("to")))
                    {
                        composer.v(settings.Qz("to"));
                    }
                    if (!StringUtil.yv(settings.Qz("subject")))
                    {
                        composer.g(settings.Qz("subject"));
                    }
                    // The header text is taken from the composer's v() result. Bcc is appended
                    // afterwards as its own CRLF-terminated line.
                    headers = composer.v();
                    if (!StringUtil.yv(settings.Qz("bcc")))
                    {
                        headers = headers + "Bcc: " + settings.Qz("bcc") + "\r\n";
                    }
                    string text = settings.Qz("text");
                    string html = settings.Qz("html");
                    // Number of "attachment" entries. Each one is read back by index with Hj
                    // below.
                    int attachmentTotal = settings.QU("attachment");
                    SourceItem[] items = null;
                    // With html: a text/plain part built from the RequestChannel result for the
                    // html, and the html itself, both UTF-8, are wrapped as multipart/alternative.
                    // With attachments, that wrapper becomes items[0]. Without attachments, its
                    // header text joins headers, and the body is a MIME preamble followed by the
                    // alternative bytes.
                    if (!StringUtil.yv(html))
                    {
                        SourceItem[] alternatives = new SourceItem[2];
                        RequestChannel converter = new RequestChannel();
                        converter.Z(html);
                        SourceItem plainPart = alternatives[0] = new SourceItem();
                        plainPart.SetContent(StringUtil.mn(converter.k(), "utf-8"));
                        plainPart.SetTarget("text/plain");
                        plainPart.SetPriority(1);
                        plainPart.SetAlias("charset=\"UTF-8\"");
                        SourceItem htmlPart = alternatives[1] = new SourceItem();
                        htmlPart.SetContent(StringUtil.mn(html, "utf-8"));
                        htmlPart.SetTarget("text/html");
                        htmlPart.SetPriority(1);
                        htmlPart.SetAlias("charset=\"UTF-8\"");
                        Payload alternative = RequestBuilder.BuildWithTag(alternatives, "multipart/alternative");
                        // One extra slot, items[0], holds the body so that the attachment parts
                        // follow it.
                        items = new SourceItem[attachmentTotal + 1];
                        SourceItem first = items[0] = new SourceItem();
                        if (attachmentTotal > 0)
                        {
                            first.SetContent(alternative.GetBytes());
                            first.SetPriority(4);
                            first.SetOwner(alternative.GetText());
                        }
                        else
                        {
                            headers = headers + alternative.GetText();
                            body = "This is a message encoded in MIME format.\r\n\r\n" + StringUtil.me(alternative.GetBytes(), "utf-8");
                        }
                    }
                    else if (attachmentTotal > 0 && !StringUtil.yv(text))
                    {
                        // Text with attachments: the text becomes items[0] as a UTF-8 text/plain
                        // part.
                        items = new SourceItem[attachmentTotal + 1];
                        SourceItem first = items[0] = new SourceItem();
                        first.SetContent(StringUtil.mn(text, "utf-8"));
                        first.SetTarget("text/plain");
                        first.SetPriority(1);
                        first.SetAlias("charset=\"UTF-8\"");
                    }
                    else
                    {
                        // No html, and either no attachments or no text. When attachments exist
                        // without text, this body is replaced below by the multipart bytes.
                        body = text;
                    }
                    // position starts at 1 when slot 0 already holds the body, while
                    // attachmentIndex counts separately from 0. Example: text with 2 attachments
                    // gives items of length 3, with attachments 0 and 1 in slots 1 and 2.
                    if (attachmentTotal > 0)
                    {
                        int position = 0;
                        if (items == null)
                        {
                            items = new SourceItem[attachmentTotal];
                        }
                        else
                        {
                            position = 1;
                        }
                        int attachmentIndex = 0;
                        while (position < items.Length)
                        {
                            SourceItem item = items[position] = new SourceItem();
                            item.SetFilePath(settings.Hj("attachment", attachmentIndex));
                            item.SetPrefix(StringUtil.u(settings, settings.Hj("attachment", attachmentIndex)));
                            item.SetCategory(StringUtil.u(settings, settings.Hj("attachment", attachmentIndex)));
                            item.SetSubject("attachment");
                            position++;
                            attachmentIndex++;
                        }
                        // The multipart header text is appended after the other headers, and its
                        // bytes, turned into a string through me, become the body.
                        Payload multipart = RequestBuilder.Build(items);
                        headers = headers + multipart.GetText();
                        body = StringUtil.me(multipart.GetBytes(), "utf-8");
                    }
                    // A blank line separates the header block from the body in the text given to
                    // cl.
                    imap.cl(headers + "\r\n\r\n" + body);
                }
                imap.Iv();
                settings.HA("success", "true");
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo("Message successfully put to " + settings.Qz("mailbox"), null);
        }

        /// <summary>
        /// Selects the message, passes flags to cr and then calls MW; the ReportTo text speaks of
        /// flags being removed.
        /// </summary>
        public void RemoveFlags()
        {
            try
            {
                Connect();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.Ml();
                imap.cN(settings.Qz("id"));
                imap.cr(settings.Qz("flags"));
                imap.MW();
                settings.HA("success", "true");
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo("Message flags removed correctly.", null);
        }

        /// <summary>
        /// jj gets newname right after cB, with no Ml step.
        /// </summary>
        public void RenameMailbox()
        {
            try
            {
                Connect();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.jj(settings.Qz("newname"));
                settings.HA("success", "true");
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo("Mailbox renamed successfully.", null);
        }

        /// <summary>
        /// Selects the mailbox value and sortcriteria with includeLocation set, then lists messages
        /// either from every mailbox matching a wildcard or from the selected one only. A name
        /// ending in ".*", or one for which k(mailbox, "*") holds, takes the recursive path.
        /// includeLocation is reset in finally, so later PushMessage calls leave location out.
        /// </summary>
        public void ListMailboxTree()
        {
            string mailbox = settings.Qz("mailbox");
            try
            {
                try
                {
                    Connect();
                    includeLocation = true;
                    imap.cB(mailbox);
                    imap.Ml();
                    imap.cs(settings.Qz("sortcriteria"));
                }
                catch (Exception ex)
                {
                    throw new TimeParseException(ex);
                }
                // Non-wildcard names list only the mailbox R() reports after selection.
                if (mailbox.EndsWith(".*") || StringUtil2.k(mailbox, "*"))
                {
                    ListMailboxesRecursive(imap, mailbox);
                }
                else
                {
                    ListMailboxMessages(imap.R());
                }
            }
            finally
            {
                // Reset before release so that a failure can't leave location output switched on
                // for this handler.
                includeLocation = false;
                ReleaseConnection();
            }
        }

        /// <summary>
        /// Passes the quoted pattern to cB and calls MR, then lists messages in the parent when the
        /// pattern ends in ".*", followed by each name cK returns for indexes below O(). Example:
        /// "Inbox.*" lists "Inbox" first, then each returned child.
        /// </summary>
        private void ListMailboxesRecursive(ImapConnection connection, string pattern)
        {
            connection.cB("\"" + pattern + "\"");
            connection.MR();
            // Length - 2 drops the ".*" suffix, so "A.*" yields "A".
            if (pattern.EndsWith(".*"))
            {
                ListMailboxMessages(StringUtil2.C(pattern, 0, pattern.Length - 2));
            }
            for (int index = 0; index < connection.O(); index++)
            {
                ListMailboxMessages(connection.cK(index));
            }
        }

        /// <summary>
        /// Builds the id list for one mailbox and passes one page of it to SendResult. Without
        /// messagestolist, the search runs with fetching set and FetchAfterSearch off, messages are
        /// walked from the end, and up to maxItems ids are kept in messagesToList for paging by the
        /// caller. With messagestolist, that list is used as given.
        /// </summary>
        private void ListMailboxMessages(string mailbox)
        {
            try
            {
                TextBuilder page = new TextBuilder();
                TextBuilder allIds = new TextBuilder();
                imap.cB("\"" + mailbox + "\"");
                // messages is cleared before jB and read after it, so only entries r adds during
                // this search are listed.
                if (StringUtil.yv(settings.Qz("messagestolist")))
                {
                    imap.cH("FetchAfterSearch=False");
                    fetching = true;
                    messages.Clear();
                    imap.MJ();
                    imap.jB(settings.Qz("searchcriteria"));
                    fetching = false;
                    if (!StringUtil.yv(settings.Qz("maxitems")))
                    {
                        maxItems = StringUtil.O(settings, "maxitems", "imap:listmessages");
                    }
                    // maxItems of zero or less falls back to q().
                    if (maxItems <= 0)
                    {
                        maxItems = imap.q();
                    }
                    int listed = 0;
                    // Walks messages from the last entry backwards. Example: 5 entries with
                    // maxItems 3 keeps the ids of entries 4, 3 and 2, in that order.
                    for (int index = messages.u() - 1; index >= 0; index--)
                    {
                        if (!(listed < maxItems || maxItems <= 0))
                        {
                            break;
                        }
                        allIds.NV(allIds.k() == 0 ? "" : ",").NV(((RequestMessage)messages.k(index)).Id);
                        listed++;
                    }
                    messagesToList = allIds.ToString();
                }
                else
                {
                    allIds.NV(settings.Qz("messagestolist"));
                }
                // Pages the comma-separated list. Example: "9,8,7,6,5" with itemsperpage 2 and
                // startpageindex 1 gives first 2, last 4, page "7,6" and nextPageIndex 2.
                // startpageindex 2 gives last 6, which is clamped to 5, so the page is "5" and
                // nextPageIndex is -1.
                if (!StringUtil.yv(settings.Qz("itemsperpage")) && StringUtil.cu(settings.Qz("itemsperpage")) > 0)
                {
                    int pageSize = StringUtil.cu(settings.Qz("itemsperpage"));
                    int first;
                    if (!StringUtil.yv(settings.Qz("startpageindex")))
                    {
                        first = StringUtil.cu(settings.Qz("startpageindex")) * pageSize;
                        nextPageIndex = StringUtil.cu(settings.Qz("startpageindex")) + 1;
                    }
                    else
                    {
                        first = 0;
                        nextPageIndex = 1;
                    }
                    int last = first + pageSize;
                    string[] ids = StringUtil.Ag(allIds.ToString(), ',');
                    // Reaching the end of the list marks this page as the last one for the caller.
                    if (!(last < ids.Length))
                    {
                        last = ids.Length;
                        nextPageIndex = -1;
                    }
                    for (int index = first; index < last && index < ids.Length; index++)
                    {
                        page.NV(page.k() == 0 ? "" : ",").NV(ids[index]);
                    }
                }
                else
                {
                    page = allIds;
                }
                // IsHtml defaults to true here, so the text/html part is preferred as the body
                // unless the request says otherwise.
                SendResult(page.ToString(), StringUtil.QX(settings.Qz("IsHtml"), true));
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
        }

        /// <summary>
        /// Fetches the given ids with fixed fetch items, plus X-GM-* items in gmail mode,
        /// collecting messages through r and parts through h. With IncludeMessage or
        /// DownloadAttachments set, each message is fetched again for its body, attachments and EML
        /// copy. Every message is then passed to PushMessage and ReportTo. Options come from the
        /// query's bx() expression when ColumnBinder finds them there, and from settings otherwise.
        /// </summary>
        public void SendResult(string ids, bool isHtml)
        {
            bool downloadAttachments = StringUtil.QX(settings.Qz("DownloadAttachments"), false);
            bool overwrite = StringUtil.QX(settings.Qz("Overwrite"), false);
            bool includeMessage;
            // The query's expression takes precedence; settings are consulted only when xb returns
            // null for the name.
            if (query != null && query.B() != null && ColumnBinder.xb((ExpressionBase)query.B().bx(), "IncludeMessage") != null)
            {
                includeMessage = StringUtil.QX(ColumnBinder.xb((ExpressionBase)query.B().bx(), "IncludeMessage"), false);
            }
            else
            {
                includeMessage = StringUtil.QX(settings.Qz("IncludeMessage"), false);
            }
            imap.cH("FetchOption=(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)");
            imap.cN(ids);
            if (gmailMode)
            {
                // In gmail mode, the three show flags default to true when neither source supplies
                // them, and each one adds its fetch item below.
                if (query != null && query.B() != null && ColumnBinder.xb((ExpressionBase)query.B().bx(), "showlabels") != null)
                {
                    showLabels = StringUtil.QX(ColumnBinder.xb((ExpressionBase)query.B().bx(), "showlabels"), true);
                }
                else
                {
                    showLabels = StringUtil.QX(settings.Qz("showlabels"), true);
                }
                if (query != null && query.B() != null && ColumnBinder.xb((ExpressionBase)query.B().bx(), "showthreadid") != null)
                {
                    showThreadId = StringUtil.QX(ColumnBinder.xb((ExpressionBase)query.B().bx(), "showthreadid"), true);
                }
                else
                {
                    showThreadId = StringUtil.QX(settings.Qz("showthreadid"), true);
                }
                if (query != null && query.B() != null && ColumnBinder.xb((ExpressionBase)query.B().bx(), "showmsgid") != null)
                {
                    showMsgId = StringUtil.QX(ColumnBinder.xb((ExpressionBase)query.B().bx(), "showmsgid"), true);
                }
                else
                {
                    showMsgId = StringUtil.QX(settings.Qz("showmsgid"), true);
                }
                string fetchItems = "FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE";
                if (showLabels)
                {
                    fetchItems += " X-GM-LABELS";
                }
                if (showThreadId)
                {
                    fetchItems += " X-GM-THRID";
                }
                if (showMsgId)
                {
                    fetchItems += " X-GM-MSGID";
                }
                imap.cH("FetchOption=(" + fetchItems + ")");
            }
            // fetching makes h store every part. messages and messageIndex are reset so that r
            // builds a fresh list and indexes the Gmail lookups from 0.
            fetching = true;
            messages.Clear();
            messageIndex = 0;
            // An empty id list skips MG entirely, leaving messages empty so that nothing is
            // pushed.
            if (!ids.Equals(""))
            {
                imap.MG();
            }
            fetching = false;
            // In gmail mode, an Iu() of 0 skips everything below, so no rows are produced.
            if (!gmailMode || imap.Iu() != 0)
            {
                if (includeMessage || downloadAttachments)
                {
                    // Folder settings come from the request first and from the query only when yv
                    // holds for the request value.
                    string attachmentFolder = StringUtil.Qs(settings.Qz("AttachmentFolder"), "");
                    if (StringUtil.yv(attachmentFolder))
                    {
                        if (query != null && query.B() != null)
                        {
                            attachmentFolder = StringUtil.Qs(ColumnBinder.xb((ExpressionBase)query.B().bx(), "AttachmentFolder"), "");
                        }
                    }
                    string emlFolder = StringUtil.Qs(settings.Qz("EMLFolder"), "");
                    if (StringUtil.yv(emlFolder))
                    {
                        if (query != null && query.B() != null)
                        {
                            emlFolder = StringUtil.Qs(ColumnBinder.xb((ExpressionBase)query.B().bx(), "EMLFolder"), "");
                        }
                    }
                    if (attachmentFolder.Contains("\\"))
                    {
                        attachmentFolder = attachmentFolder.Replace("\\\\", "/");
                    }
                    // A trailing '/' is added so that folder + subfolder + name forms a path. For
                    // example, "out" with subfolder "12/" and name "12" gives "out/12/12.eml" in
                    // SaveEml.
                    if (!StringUtil.yv(attachmentFolder) && !attachmentFolder.EndsWith("/"))
                    {
                        attachmentFolder += "/";
                    }
                    if (emlFolder.Contains("\\"))
                    {
                        emlFolder = emlFolder.Replace("\\\\", "/");
                    }
                    if (!StringUtil.yv(emlFolder) && !emlFolder.EndsWith("/"))
                    {
                        emlFolder += "/";
                    }
                    // AutoDecodeHeaders=False is sent unless the EML folder is blank (per yv) and
                    // AutoDecodeHeaders is true.
                    if (!(StringUtil.yv(emlFolder) && StringUtil.QX(settings.Qz("AutoDecodeHeaders"), true)))
                    {
                        imap.cH("AutoDecodeHeaders=False");
                    }
                    // Headers and text are requested together only when attachments aren't written
                    // to a folder.
                    if (StringUtil.yv(attachmentFolder))
                    {
                        imap.cH("FetchTextAndHeaders=true");
                    }
                    imap.g(true);
                    imap.cH("AutoDecodeText=False");
                    // With fetchAllParts and idsOnly set, and fetching now false, the per-message
                    // fetches below add no messages through r and no parts through h.
                    fetchAllParts = true;
                    idsOnly = true;
                    for (int index = 0; index < messages.u(); index++)
                    {
                        RequestMessage message = (RequestMessage)messages.k(index);
                        string subfolder = "";
                        // Each message gets a subfolder named by its Tag in gmail mode when a Tag
                        // exists, and by its Id otherwise.
                        bool organizeInSubfolders = StringUtil.QX(settings.Qz("OrganizeAttachmentsInSubfolders"), true);
                        if (organizeInSubfolders)
                        {
                            if (messages.u() > 0)
                            {
                                if (gmailMode && !StringUtil.yv(message.Tag))
                                {
                                    subfolder = message.Tag + "/";
                                }
                                else
                                {
                                    subfolder = message.Id + "/";
                                }
                            }
                        }
                        string emlName;
                        if (gmailMode && !StringUtil.yv(message.Tag))
                        {
                            emlName = message.Tag;
                        }
                        else
                        {
                            emlName = message.Id;
                        }
                        imap.cx(overwrite);
                        imap.cN(message.Id);
                        imap.MT();
                        string body = null;
                        // SaveEml reads IJ() and W() right after MT has run for this message's id.
                        if (!StringUtil.yv(emlFolder))
                        {
                            SaveEml(emlFolder, subfolder, emlName, overwrite);
                        }
                        string headers = imap.IJ();
                        string text = imap.IW();
                        string bodyPart = "";
                        // The first part whose content type is text/html (when isHtml) or
                        // text/plain (otherwise) supplies the body part id.
                        foreach (object item in message.Options)
                        {
                            DataRecord record = (DataRecord)item;
                            if ((isHtml && record.Text.ToLower().Equals("text/html")) || (!isHtml && record.Text.ToLower().Equals("text/plain")))
                            {
                                bodyPart = record.Key;
                                break;
                            }
                        }
                        MimeAttachment attachment = null;
                        // No matching part: the body is the whole text. It is emptied when
                        // MimeAttachment.Parse marks the message as an attachment, and passed
                        // through Gk when it is base64; a TimeParseException from Gk leaves the
                        // raw text.
                        if (bodyPart.Equals(""))
                        {
                            body = text;
                            attachment = MimeAttachment.Parse(imap);
                            if (attachment.IsAttachment)
                            {
                                body = "";
                            }
                            else if (attachment.IsBase64Encoded)
                            {
                                try
                                {
                                    body = StringUtil.Gk(text);
                                }
                                catch (TimeParseException)
                                {
                                }
                            }
                        }
                        else
                        {
                            imap.ji(bodyPart);
                            if (!imap.IW().Equals(""))
                            {
                                body = imap.IW();
                            }
                            else
                            {
                                body = text;
                            }
                        }
                        // _decodebase64email applies Gk once more when the headers name base64
                        // transfer encoding, keeping the previous body if Gk throws.
                        if (StringUtil.QX(settings.Qz("_decodebase64email"), false) && imap.IJ().Contains("Content-Transfer-Encoding: base64"))
                        {
                            try
                            {
                                body = StringUtil.Gk(body);
                            }
                            catch (TimeParseException)
                            {
                            }
                        }
                        // Collects IJ() after jc for each attachment part, each block followed by
                        // a blank line so that the Content-ID scan below can tell blocks apart.
                        TextBuilder attachmentHeaders = new TextBuilder();
                        if (downloadAttachments)
                        {
                            // Taken before the single-part case may add a record, so the loop
                            // below doesn't visit that added record.
                            int partCount = message.Options.u();
                            // A message with no parts that is itself an attachment: its content is
                            // kept inline, or written to the attachment path. A part record with
                            // id "0" then gets that value as label, and Payload gets the file
                            // name.
                            if (partCount == 0 && attachment != null && attachment.IsAttachment)
                            {
                                string fileName = attachment.FileName == null ? StringUtil.p() : attachment.FileName;
                                string attachmentValue;
                                if (StringUtil.yv(attachmentFolder))
                                {
                                    attachmentValue = attachment.IsBase64Encoded ? imap.IW() : StringUtil.GO(imap.W());
                                }
                                else
                                {
                                    string path = GetAttachmentPath(attachmentFolder, subfolder, fileName, overwrite);
                                    byte[] content = attachment.IsBase64Encoded ? StringUtil.Gd(imap.W()) : imap.W();
                                    StringUtil.S(settings, content, path);
                                    attachmentValue = "Saved to: " + attachmentFolder;
                                }
                                if (!StringUtil.yv(attachmentValue))
                                {
                                    message.Options.Add(new DataRecord("0", message.Timeout, attachment.ContentType, "attachment", fileName));
                                    ((DataRecord)message.Options.k(0)).SetLabel(attachmentValue);
                                    message.Payload = fileName;
                                }
                            }
                            // Only parts whose Kind is "attachment" are fetched; other parts keep
                            // their records without a label.
                            for (int partIndex = 0; partIndex < partCount; partIndex++)
                            {
                                DataRecord part = (DataRecord)message.Options.k(partIndex);
                                if (!StringUtil.yv(part.Kind) && part.Kind.Equals("attachment"))
                                {
                                    string attachmentValue;
                                    // Without a folder, the part's W() bytes become the label
                                    // through GO. With a folder, cj gets the path before ji and an
                                    // empty string after, bracketing this part's fetch.
                                    if (StringUtil.yv(attachmentFolder))
                                    {
                                        imap.ji(part.Key);
                                        attachmentValue = StringUtil.GO(imap.W());
                                    }
                                    else
                                    {
                                        string path = GetAttachmentPath(attachmentFolder, subfolder, part.Format, overwrite);
                                        imap.cj(path);
                                        attachmentValue = "Saved to: " + attachmentFolder;
                                        imap.ji(part.Key);
                                        imap.cj("");
                                    }
                                    if (!StringUtil.yv(attachmentValue))
                                    {
                                        part.SetLabel(attachmentValue);
                                    }
                                    imap.jc(part.Key);
                                    attachmentHeaders.NV(imap.IJ()).NV("\n\n");
                                }
                            }
                        }
                        // Scans the attachment headers line by line. A blank line ends a block,
                        // and only the first Content-ID in each block counts. The value between
                        // '<' and '>' is appended followed by "; ", except when the match is on
                        // the final line.
                        string contentIds = "";
                        string[] lines = StringUtil.FV(StringUtil.cm(attachmentHeaders), false, "\n");
                        bool inHeader = false;
                        bool found = false;
                        for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
                        {
                            string line = lines[lineIndex];
                            if (StringUtil.yv(line))
                            {
                                inHeader = false;
                                found = false;
                            }
                            else if (!inHeader)
                            {
                                inHeader = true;
                            }
                            if (inHeader && !found)
                            {
                                string[] pair = StringUtil.FV(line, false, ":");
                                string name = pair[0];
                                string value = pair.Length > 1 ? pair[1] : "";
                                // The header name is compared case-sensitively, so a "Content-Id"
                                // spelling isn't picked up.
                                if (name.Equals("Content-ID"))
                                {
                                    string contentId = StringUtil2.C(value, value.IndexOf("<") + 1, value.IndexOf(">"));
                                    if (lineIndex == lines.Length - 1)
                                    {
                                        contentIds = contentIds + contentId;
                                    }
                                    else
                                    {
                                        contentIds = contentIds + contentId + "; ";
                                    }
                                    found = true;
                                }
                            }
                        }
                        if (messages.J())
                        {
                            throw new SinkException("Error in IMAP.", "Id specified is not valid.");
                        }
                        RequestMessage current = (RequestMessage)messages.k(index);
                        // PushMessage reads these back from Settings as PortNumber (headers),
                        // UserName (attachment headers), Password (content ids) and Host (body).
                        current.SetSettings(new ConnectionOptions3(body, headers, attachmentHeaders.ToString(), contentIds));
                    }
                    idsOnly = false;
                }
                // With pagewisepush, messages are pushed in fetch order and the final one is
                // marked last. Otherwise the order is reversed, and entry 0 is last. isLast
                // decides whether messagestolist and nextpageindex appear on a vector row.
                pageWisePush = StringUtil.QX(settings.Qz("pagewisepush"), false);
                if (pageWisePush)
                {
                    for (int index = 0; index < messages.u(); index++)
                    {
                        RequestMessage current = (RequestMessage)messages.k(index);
                        PushMessage(current, index == messages.u() - 1);
                        ReportTo(current.Title, "Message id " + current.Id + " (" + current.Title + ")");
                    }
                }
                else
                {
                    for (int index = messages.u() - 1; index >= 0; index--)
                    {
                        RequestMessage current = (RequestMessage)messages.k(index);
                        PushMessage(current, index == 0);
                        ReportTo(current.Title, "Message id " + current.Id + " (" + current.Title + ")");
                    }
                }
            }
        }

        /// <summary>
        /// Writes the header text plus CRLF, followed by the W() bytes, to folder + subfolder +
        /// name + ".eml". Nothing is written when the folder or name is blank, or when overwrite is
        /// false and cc reports the path. cT is called with the directory before writing.
        /// </summary>
        private void SaveEml(string folder, string subfolder, string name, bool overwrite)
        {
            if (!(StringUtil.yv(folder + subfolder) || StringUtil.yv(name) || StringUtil.yv(folder)))
            {
                StringUtil.cT(folder + subfolder);
                if (overwrite || !StringUtil.cc(folder + subfolder + name + ".eml"))
                {
                    FeedBuffer buffer = new FeedBuffer();
                    buffer.rN(StringUtil.mn(imap.IJ() + "\r\n", "UTF-8"));
                    buffer.rN(imap.W());
                    StringUtil.S(settings, buffer.a(), folder + subfolder + name + ".eml");
                }
            }
        }

        /// <summary>
        /// Applies Fd to the file name with '/' and '_', then with '\' and '_', and creates the
        /// directory with cT. With overwrite, the path is directory + name. Otherwise f(safeName,
        /// directory) supplies it, and an IOException there becomes SinkException.
        /// </summary>
        private static string GetAttachmentPath(string folder, string subfolder, string fileName, bool overwrite)
        {
            string directory = folder + subfolder;
            string safeName = StringUtil.Fd(StringUtil.Fd(fileName, "/", "_"), "\\", "_");
            // "." becomes "_" and ".." becomes "__", so the final name is never a bare dot entry.
            if (safeName.Equals(".") || safeName.Equals(".."))
            {
                safeName = safeName.Replace(".", "_");
            }
            StringUtil.cT(directory);
            string path = directory + safeName;
            // Only the non-overwrite path goes through f; with overwrite, an existing file at
            // directory + name is reused.
            if (!overwrite)
            {
                try
                {
                    path = StringUtil.f(safeName, directory);
                }
                catch (System.IO.IOException ex)
                {
                    throw new SinkException("IOException", StringUtil.vb(ex));
                }
            }
            return path;
        }

        /// <summary>
        /// After MJ, user and rights are both passed to g; ChangeAcl passes only user, to cZ.
        /// </summary>
        public void SetMailboxAcl()
        {
            try
            {
                Connect();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.MJ();
                imap.g(settings.Qz("user"), settings.Qz("rights"));
                settings.HA("success", "true");
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo("Mailbox ACL changed.", null);
        }

        /// <summary>
        /// MA right after cB, with no Ml step, because no message is addressed.
        /// </summary>
        public void SubscribeMailbox()
        {
            try
            {
                Connect();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.MA();
                settings.HA("success", "true");
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo("Successfully subscribed to mailbox " + settings.Qz("mailbox"), null);
        }

        /// <summary>
        /// Mq is the counterpart step to MA in SubscribeMailbox, again with no Ml step.
        /// </summary>
        public void UnsubscribeMailbox()
        {
            try
            {
                Connect();
                imap.cB("\"" + settings.Qz("mailbox") + "\"");
                imap.Mq();
                settings.HA("success", "true");
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                ReleaseConnection();
            }
            ReportTo("Successfully unsubscribed from mailbox " + settings.Qz("mailbox"), null);
        }

        /// <summary>
        /// Turns empty strings into null. On the first row, each name is registered through
        /// columns.C with row.u() taken before the value is added, so column order follows the
        /// order of AddColumn calls.
        /// </summary>
        private void AddColumn(bool firstRow, CellBatch row, string name, object value)
        {
            if (value is string && value.Equals(""))
            {
                value = null;
            }
            if (firstRow)
            {
                columns.C(name, row.u());
            }
            row.Add(value);
        }

        /// <summary>
        /// Ignores a null message. In vector mode it builds one row in a fixed column order and
        /// hands the row and columns to Ns(). Otherwise each field goes to HA, and address,
        /// location, gmail and Settings fields are added only when present or enabled.
        /// </summary>
        private void PushMessage(RequestMessage message, bool isLast)
        {
            if (message == null)
            {
                return;
            }
            string location = "";
            if (includeLocation)
            {
                location = imap.R();
                // Quotes are stripped only when location has at least two characters and starts
                // and ends with '"'. For example, "\"Inbox\"" becomes "Inbox".
                if (!(location == null || location.Length < 2 || !location.StartsWith("\"") || !location.EndsWith("\"")))
                {
                    location = StringUtil2.C(location, 1, location.Length - 1);
                }
            }
            CellBatch messageParts = message.Options;
            if (useVectorItems)
            {
                // columns is built once per handler, so every later row must add the same columns
                // in the same order.
                bool firstRow = false;
                if (columns == null)
                {
                    firstRow = true;
                    columns = new HeaderCollection();
                }
                CellBatch row = new CellBatch();
                AddColumn(firstRow, row, "id", message.Id);
                AddColumn(firstRow, row, "from", FormatAddresses(message.Address));
                AddColumn(firstRow, row, "fullfrom", message.Address);
                AddColumn(firstRow, row, "to", FormatAddresses(message.Region));
                AddColumn(firstRow, row, "fullto", message.Region);
                AddColumn(firstRow, row, "cc", FormatAddresses(message.Scope));
                AddColumn(firstRow, row, "fullcc", message.Scope);
                AddColumn(firstRow, row, "bcc", FormatAddresses(message.Zone));
                AddColumn(firstRow, row, "fullbcc", message.Zone);
                AddColumn(firstRow, row, "location", location);
                AddColumn(firstRow, row, "subject", message.Title);
                AddColumn(firstRow, row, "date", message.Owner);
                AddColumn(firstRow, row, "size", "" + message.Timeout);
                AddColumn(firstRow, row, "flags", message.Port);
                AddColumn(firstRow, row, "attachments", message.Payload);
                AddColumn(firstRow, row, "labels", message.Description);
                AddColumn(firstRow, row, "threadid", message.Category);
                AddColumn(firstRow, row, "msgid", message.Tag);
                AddColumn(firstRow, row, "headers", message.Settings.PortNumber);
                AddColumn(firstRow, row, "attachmentheaders", message.Settings.UserName);
                AddColumn(firstRow, row, "contentids", message.Settings.Password);
                AddColumn(firstRow, row, "messagebody", message.Settings.Host);
                // Each builder holds one ';'-separated entry per part. Example: two parts give
                // partids like "1;2".
                partTypes.f(0);
                partNames.f(0);
                partIds.f(0);
                partSizes.f(0);
                attachmentData.f(0);
                for (int index = 0; index < messageParts.u(); index++)
                {
                    DataRecord part = (DataRecord)messageParts.k(index);
                    if (index > 0)
                    {
                        partTypes.NV(";");
                        partNames.NV(";");
                        partIds.NV(";");
                        partSizes.NV(";");
                        attachmentData.NV(";");
                    }
                    partTypes.NV(part.Text);
                    partNames.NV(part.Format);
                    partIds.NV(part.Key);
                    partSizes.NV(part.Count);
                    attachmentData.NV(part.Label);
                }
                AddColumn(firstRow, row, "partcontenttypes", partTypes.ToString());
                AddColumn(firstRow, row, "partfilenames", partNames.ToString());
                AddColumn(firstRow, row, "partids", partIds.ToString());
                AddColumn(firstRow, row, "partsizes", partSizes.ToString());
                AddColumn(firstRow, row, "attachmentdata", attachmentData.ToString());
                // messagestolist appears only on the last row, and nextpageindex only on the last
                // row when it is above -1; elsewhere both columns are null.
                AddColumn(firstRow, row, "messagestolist", isLast ? messagesToList : null);
                AddColumn(firstRow, row, "nextpageindex", isLast ? (nextPageIndex > -1 ? StringUtil.cd(nextPageIndex) : null) : null);
                // The empty string here becomes null through AddColumn, so the column exists with
                // no value.
                AddColumn(firstRow, row, "rss:title", "");
                settings.Ns().eD(row);
                settings.Ns().ew(columns);
            }
            else
            {
                // Keyed output. Fixed fields are always handed to HA, while address and Settings
                // fields are added only when yv doesn't hold for them.
                settings.HA("id", message.Id);
                settings.HA("fromname", ExtractName(message.Address));
                settings.HA("fromemail", ExtractAddress(message.Address));
                settings.HA("subject", message.Title);
                settings.HA("date", message.Owner);
                settings.HA("size", "" + message.Timeout);
                settings.HA("flags", message.Port);
                settings.HA("toname", message.Source);
                settings.HA("toemail", message.Target);
                settings.HA("ccname", message.Mode);
                settings.HA("ccemail", message.Label);
                settings.HA("attachments", message.Payload);
                if (!StringUtil.yv(message.Address))
                {
                    settings.HA("from", FormatAddresses(message.Address));
                    settings.HA("fullfrom", message.Address);
                }
                if (!StringUtil.yv(message.Region))
                {
                    settings.HA("to", FormatAddresses(message.Region));
                    settings.HA("fullto", message.Region);
                }
                if (!StringUtil.yv(message.Scope))
                {
                    settings.HA("cc", FormatAddresses(message.Scope));
                    settings.HA("fullcc", message.Scope);
                }
                if (!StringUtil.yv(message.Zone))
                {
                    settings.HA("bcc", FormatAddresses(message.Zone));
                    settings.HA("fullbcc", message.Zone);
                }
                if (includeLocation)
                {
                    settings.HA("location", location);
                }
                // Outside gmail mode, msgid is added only with showMsgIdOnly; r fills Tag from
                // IR() in that case.
                if (gmailMode)
                {
                    if (showLabels)
                    {
                        settings.HA("labels", message.Description);
                    }
                    if (showThreadId)
                    {
                        settings.HA("threadid", message.Category);
                    }
                    if (showMsgId)
                    {
                        settings.HA("msgid", message.Tag);
                    }
                }
                else
                {
                    if (showMsgIdOnly)
                    {
                        settings.HA("msgid", message.Tag);
                    }
                }
                // These four come from the ConnectionOptions3 set in SendResult. Messages that
                // weren't re-fetched there don't get these keys.
                if (!StringUtil.yv(message.Settings.PortNumber))
                {
                    settings.HA("headers", message.Settings.PortNumber);
                }
                if (!StringUtil.yv(message.Settings.UserName))
                {
                    settings.HA("attachmentheaders", message.Settings.UserName);
                }
                if (!StringUtil.yv(message.Settings.Password))
                {
                    settings.HA("contentids", message.Settings.Password);
                }
                if (!StringUtil.yv(message.Settings.Host))
                {
                    settings.HA("body", message.Settings.Host);
                }
                if (!StringUtil.yv(messagesToList))
                {
                    settings.HA("messagestolist", messagesToList);
                }
                // Zero is skipped here, unlike vector rows, which emit any value above -1.
                if (nextPageIndex > 0)
                {
                    settings.HA("nextpageindex", StringUtil.cd(nextPageIndex));
                }
                for (int index = 0; index < messageParts.u(); index++)
                {
                    DataRecord part = (DataRecord)messageParts.k(index);
                    settings.HA("part:contenttype#", part.Text);
                    settings.HA("part:filename#", part.Format);
                    settings.HA("part:id#", part.Key);
                    settings.HA("part:size#", "" + part.Count);
                    settings.HA("attachmentData#", part.Label);
                }
            }
        }

        /// <summary>
        /// Callback collecting ACL entries for ListAcl; the mailbox argument is ignored.
        /// </summary>
        public void To(string mailbox, string user, string rights)
        {
            NameValue entry = new NameValue(user, rights);
            aclEntries.Add(entry);
        }

        /// <summary>
        /// Callback collecting mailbox names for ListMailboxes; separator and flags are ignored.
        /// </summary>
        public void Tm(string mailbox, string separator, string flags)
        {
            mailboxes.Add(mailbox);
        }

        /// <summary>
        /// Builds a RequestMessage when idsOnly is false and the maxItems cap allows. It copies the
        /// parts h stored since the previous call and builds to, cc and bcc strings from the imap
        /// address list as GetMessage does, but joins the names and emails with ", ". Gmail values
        /// are looked up by messageIndex. Example: with maxItems 2, the third and later calls are
        /// skipped.
        /// </summary>
        public void r(string messageId, string from, string subject, string date, string flags, long size)
        {
            if (!idsOnly && (maxItems <= 0 || messageIndex < maxItems))
            {
                // A copy is taken because parts is cleared at the end of this call and reused for
                // the next message.
                CellBatch messageParts = new CellBatch();
                for (int index = 0; index < parts.u(); index++)
                {
                    messageParts.Add(parts.k(index));
                }
                string toNames = "";
                string toEmails = "";
                string ccNames = "";
                string ccEmails = "";
                string to = "";
                string cc = "";
                string bcc = "";
                for (int index = 0; index < imap.IX(); index++)
                {
                    if (imap.cy(index) == 0)
                    {
                        if (!toNames.Equals(""))
                        {
                            toNames += ", ";
                        }
                        if (!toEmails.Equals(""))
                        {
                            toEmails += ", ";
                        }
                        toNames += imap.cw(index);
                        toEmails += imap.cq(index);
                    }
                    else if (imap.cy(index) == 1)
                    {
                        if (!ccNames.Equals(""))
                        {
                            ccNames += ", ";
                        }
                        if (!ccEmails.Equals(""))
                        {
                            ccEmails += ", ";
                        }
                        ccNames += imap.cw(index);
                        ccEmails += imap.cq(index);
                    }
                    switch (imap.cy(index))
                    {
                        case 0:
                            if (to.Length > 0)
                            {
                                to += "; ";
                            }
                            if (imap.cw(index).Length > 0)
                            {
                                to = to + "\"" + imap.cw(index) + "\" <" + imap.cq(index) + ">";
                            }
                            else
                            {
                                to += imap.cq(index);
                            }
                            break;
                        case 1:
                            if (cc.Length > 0)
                            {
                                cc += "; ";
                            }
                            if (imap.cw(index).Length > 0)
                            {
                                cc = cc + "\"" + imap.cw(index) + "\" <" + imap.cq(index) + ">";
                            }
                            else
                            {
                                cc += imap.cq(index);
                            }
                            break;
                        case 2:
                            if (bcc.Length > 0)
                            {
                                bcc += "; ";
                            }
                            if (imap.cw(index).Length > 0)
                            {
                                bcc = bcc + "\"" + imap.cw(index) + "\" <" + imap.cq(index) + ">";
                            }
                            else
                            {
                                bcc += imap.cq(index);
                            }
                            break;
                    }
                }
                RequestMessage message = new RequestMessage(messageId, from, subject, date, flags, size, attachmentNames, messageParts, toNames, toEmails, ccNames, ccEmails, to, cc, bcc);
                // showMsgId reads GmailId at this message's index; otherwise showMsgIdOnly takes
                // IR().
                if (showMsgId)
                {
                    message.SetTag(imap.cH("GmailId[" + messageIndex + "]"));
                }
                else if (showMsgIdOnly)
                {
                    message.SetTag(imap.IR());
                }
                if (showLabels)
                {
                    message.SetDescription(imap.cH("GmailLabels[" + messageIndex + "]"));
                }
                if (showThreadId)
                {
                    message.SetCategory(imap.cH("GmailThreadId[" + messageIndex + "]"));
                }
                messages.Add(message);
                // Reset so that the next message starts with no attachment names or parts.
                attachmentNames = "";
                parts.Clear();
                messageIndex++;
            }
            else
            {
                // Skipped messages still advance messageIndex, so the Gmail lookups for later
                // messages keep their positions.
                skippedIds.Add(messageId);
                messageIndex++;
            }
        }

        /// <summary>
        /// Forwards to h with disposition moved ahead of fileName and parameters dropped.
        /// </summary>
        public void T(string partNumber, long size, string contentType, string fileName, string encoding, string contentId, string description, string parameters, string disposition)
        {
            h(partNumber, size, contentType, disposition, fileName, encoding, contentId, description);
        }

        /// <summary>
        /// Stores a part when fetching is set, or when fetchAllParts is false and k matches
        /// partNumber to partId or fileName to partFileName. A stored part's number overwrites
        /// partId. Unnamed text parts set bodyPartId, and named parts extend attachmentNames and
        /// attachmentCount.
        /// </summary>
        public void h(string partNumber, long size, string contentType, string disposition, string fileName, string encoding, string contentId, string description)
        {
            // The double negation means a part is dropped only when fetching is false and either
            // fetchAllParts is set or neither k check passes.
            if (!(!fetching && (fetchAllParts || !StringUtil2.k(partNumber, partId) && !StringUtil2.k(fileName, partFileName))))
            {
                partId = partNumber;
                // When FN returns more than one piece for '"', the second piece, lower-cased,
                // replaces disposition.
                string[] dispositionParts = StringUtil.FN(disposition, false, '"');
                if (dispositionParts.Length > 1)
                {
                    disposition = dispositionParts[1].ToLower();
                }
                DataRecord part = new DataRecord(partNumber, size, contentType, disposition, fileName);
                parts.Add(part);
                // Unnamed attachment parts add their number to attachmentNames without a "; "
                // separator, and they don't count toward attachmentCount.
                if (fileName.Equals(""))
                {
                    if (contentType.ToLower().Equals("text/plain") || contentType.ToLower().Equals("text/html"))
                    {
                        bodyPartId = partNumber;
                    }
                    if (disposition.Equals("attachment"))
                    {
                        attachmentNames = attachmentNames + partNumber;
                    }
                }
                else
                {
                    if (!attachmentNames.Equals(""))
                    {
                        attachmentNames += "; ";
                    }
                    attachmentNames = attachmentNames + fileName;
                    attachmentCount++;
                }
            }
        }

        /// <summary>
        /// Applies request options to a new connection: SSL start mode, server, port, email,
        /// password, token, timeout (default 60), firewall settings, recording and internalconfig
        /// lines, then fixed configuration strings.
        /// </summary>
        private static void ConfigureConnection(RequestContext2 context, ImapConnection connection)
        {
            connection.cm(GetSslStartMode(context));
            connection.cT(context.Qz("server"));
            connection.cg((int)NumberParser.J(context.Qz("port")));
            connection.g(true);
            if (!StringUtil.yv(context.Qz("email")))
            {
                connection.cF(context.Qz("email"));
            }
            if (!StringUtil.yv(context.Qz("password")))
            {
                connection.cU(context.Qz("password"));
            }
            // With OAuthAccessToken, a Bearer AuthorizationIdentity string is sent and B(7) is
            // called after it.
            if (!StringUtil.yv(context.Qz("OAuthAccessToken")))
            {
                connection.cH("AuthorizationIdentity=Bearer " + context.Qz("OAuthAccessToken"));
                connection.B(7);
            }
            connection.ce(StringUtil.Qj(context.Qz("timeout"), 60));
            if (!StringUtil.yv(context.Qz("firewall_server")))
            {
                connection.J();
                connection.d(context.Qz("firewall_server"));
                // firewall_type "none", "tunnel", "socks4" and "socks5" map to 0 to 3,
                // case-insensitively; any other value leaves q uncalled.
                if (StringUtil.Qs(context.Qz("firewall_type"), "").ToLower().Equals("none"))
                {
                    connection.q(0);
                }
                else if (StringUtil.Qs(context.Qz("firewall_type"), "").ToLower().Equals("tunnel"))
                {
                    connection.q(1);
                }
                else if (StringUtil.Qs(context.Qz("firewall_type"), "").ToLower().Equals("socks4"))
                {
                    connection.q(2);
                }
                else if (StringUtil.Qs(context.Qz("firewall_type"), "").ToLower().Equals("socks5"))
                {
                    connection.q(3);
                }
                if (!StringUtil.yv(context.Qz("firewall_port")))
                {
                    connection.ci((int)NumberParser.J(context.Qz("firewall_port")));
                }
                if (!StringUtil.yv(context.Qz("firewall_user")))
                {
                    connection.cc(context.Qz("firewall_user"));
                }
                if (!StringUtil.yv(context.Qz("firewall_password")))
                {
                    connection.Z(context.Qz("firewall_password"));
                }
            }
            string recordFile = context.Qz("recordtofile");
            if (!StringUtil.yv(recordFile))
            {
                connection.cH("RecordToFile=\"" + recordFile + "\"");
            }
            // Each internalconfig entry is passed to cH as given, in index order, before the fixed
            // strings below.
            if (context.QU("internalconfig") > 0)
            {
                int configCount = context.Nm().em("internalconfig");
                for (int index = 0; index < configCount; index++)
                {
                    connection.cH(context.Hj("internalconfig", index));
                }
            }
            // These fixed strings are sent after the internalconfig lines.
            connection.cH("SynchronizeEvents=false");
            connection.cH("SSLIncludeCertChain=true");
            if (StringUtil.QX(context.Qz("UseManagedSecurityAPI"), false))
            {
                connection.cH("UseManagedSecurityAPI=true");
            }
            else
            {
                connection.cH("UseManagedSecurityAPI=false");
            }
        }

        /// <summary>
        /// Port "993" yields 1 whatever sslmode says. Otherwise a null sslmode gives 3, and
        /// "explicit", "implicit" and "none" give 2, 1 and 3, case-insensitively; any other word
        /// gives 0. Example: port 143 with "Implicit" gives 1, and port 993 with "none" also gives
        /// 1.
        /// </summary>
        private static int GetSslStartMode(RequestContext2 context)
        {
            string sslMode = context.Qz("sslmode");
            string port = context.Qz("port");
            int mode;
            // True only when port equals "993", since a null or empty port makes the negated
            // expression false.
            if (!(port == null || port.Equals("") || !port.Equals("993")))
            {
                mode = 1;
            }
            else if (sslMode == null)
            {
                mode = 3;
            }
            else if (sslMode.ToLower().Equals("explicit"))
            {
                mode = 2;
            }
            else if (sslMode.ToLower().Equals("implicit"))
            {
                mode = 1;
            }
            else if (sslMode.ToLower().Equals("none"))
            {
                mode = 3;
            }
            else
            {
                mode = 0;
            }
            return mode;
        }

        /// <summary>
        /// The connection callbacks below, apart from LogMessage, take no action in this handler.
        /// </summary>
        public void OnWarningMessage(string source, int code, string message)
        {
            // does nothing
        }

        public void OnCompleted(int status)
        {
            // does nothing
        }

        public void RecordError(int code, string message)
        {
            // does nothing
        }

        public void yF(string name, string value)
        {
            // does nothing
        }

        public void yx(string name, bool[] options)
        {
            // does nothing
        }

        /// <summary>
        /// Routes connection log lines into WriteLog with this request's settings, so showlog,
        /// logfile and verbosity decide what is kept.
        /// </summary>
        public void LogMessage(int kind, string message)
        {
            WriteLog(settings, kind, message);
        }

        public void OnStatus(int status)
        {
            // does nothing
        }

        public void AP(int direction, long bytes, int percent, string text)
        {
            // does nothing
        }
    }
}
