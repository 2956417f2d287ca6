using System;
using System.Data.Common;
namespace Ado.Email
{
	/// <summary>
	/// Passes itself to each ImapClient it creates, so the client can report listings, parts and
	/// log lines back through the IImapCallback members below.
	/// </summary>
	internal class ImapCommandHandler : ConnectorBase2, IImapCallback
	{
		/// <summary>
		/// Query data from the context; when it carries a configuration, FetchMessages reads
		/// IncludeMessage, AttachmentFolder, EMLFolder and the Gmail show flags from it before
		/// falling back to context values.
		/// </summary>
		private QueryData query;
		/// <summary>
		/// Map read from the connection state; CreateMock builds a client from the runtime type of
		/// the object stored under the ImapClient type.
		/// </summary>
		private ParameterMap mockClasses;
		/// <summary>
		/// Map on the connection state that receives each client built from mockClasses; when null,
		/// nothing is recorded.
		/// </summary>
		private ParameterMap createdMocks;
		/// <summary>
		/// Part id asked for by GetMessagePart; AddPartInfo overwrites it with the id of the part
		/// that matched, so a request by file name ends up holding a part id.
		/// </summary>
		private string requestedPartId = null;
		private string requestedFileName = null;
		private string textPartId = "";
		private string logFile = "";
		/// <summary>
		/// Comma-separated message ids gathered by SearchMailbox, newest first; it is emitted with
		/// the last pushed message so a later call can page through the same list.
		/// </summary>
		private string messagesToList = "";
		/// <summary>
		/// When true, AddPartInfo records parts only while collectingMessages is set; when false,
		/// it also records parts that match the requested id or file name.
		/// </summary>
		private bool skipPartMatching = false;
		/// <summary>
		/// True while FetchMessages fetches content message by message; AddMessageEntry then
		/// ignores incoming entries so the list built by the first fetch is not extended.
		/// </summary>
		private bool fetchingContent = false;
		private int attachmentCount = 0;
		/// <summary>
		/// Attachment names of the message being assembled; AddPartInfo appends to it and
		/// AddMessageEntry copies it into the entry and clears it.
		/// </summary>
		private string attachmentNames = "";
		private int startId = 0;
		/// <summary>
		/// Upper bound on entries kept by AddMessageEntry; zero or less means no bound.
		/// ListMessages and SearchMailbox replace non-positive values with client.b().
		/// </summary>
		private int maxItems = 0;
		/// <summary>
		/// Position of the next entry in the current fetch; it counts skipped entries too, so the
		/// Gmail lookups indexed by it stay in step with the response.
		/// </summary>
		private int messageIndex = 0;
		/// <summary>
		/// Index of the page after the one being returned; -1 means the last page was reached and
		/// no page index is emitted.
		/// </summary>
		private int nextPageIndex = 0;
		private bool showLog = false;
		private bool includeLocation = false;
		/// <summary>
		/// True while a listing or search fetch runs, so AddPartInfo records every part it
		/// receives.
		/// </summary>
		private bool collectingMessages = false;
		private ObjectList mailboxes = new ObjectList();
		private bool keepAlive = false;
		private bool gmailMode = false;
		private bool showLabels = false;
		private bool showThreadId = false;
		private bool showMsgId = false;
		private bool includeMsgId = false;
		private string pendingText = "";
		private ObjectList folders = new ObjectList();
		private ObjectList messages = new ObjectList();
		/// <summary>
		/// Parts reported for the message being assembled; AddMessageEntry copies them into its
		/// entry and then clears the list for the next message.
		/// </summary>
		private ObjectList currentParts = new ObjectList();
		/// <summary>
		/// Ids of entries that AddMessageEntry did not keep because content was being fetched or
		/// maxItems was reached.
		/// </summary>
		private ItemList<string> skippedIds = new ItemList<string>();
		/// <summary>
		/// Column name to index map for vector rows; it is created on the first row only, so every
		/// later row must add columns in the same order.
		/// </summary>
		private ParameterMap columnIndexes = null;
		private bool pageWisePush = false;
		/// <summary>
		/// True while the setup calls in Connect run; Log then replaces any outgoing line
		/// containing LOGIN with a masked text.
		/// </summary>
		private bool loggingIn = false;
		private bool useVectorItems = false;
		private ImapClient client = null;
		/// <summary>
		/// Cache key under which the current pooled client is stored.
		/// </summary>
		private string clientKey = null;
		/// <summary>
		/// Override values that only take effect when the context gives no sslmode, server or port;
		/// -1 and the empty string mean no override.
		/// </summary>
		private int sslMode = -1;
		private string serverOverride = "";
		private int portOverride = -1;
		/// <summary>
		/// Builders reused for every vector row in PushMessage to join the per-part values with
		/// semicolons.
		/// </summary>
		private TextBuilder partContentTypes = new TextBuilder();
		private TextBuilder partFileNames = new TextBuilder();
		private TextBuilder partIds = new TextBuilder();
		private TextBuilder partSizes = new TextBuilder();
		private TextBuilder attachmentData = new TextBuilder();
		/// <summary>
		/// Pool shared by all handler instances; entries for one connection sit under the base key
		/// and then the base key with 1, 2, 3 and so on appended.
		/// </summary>
		private static ClientCache<string, ImapClientHolder> clientCache = new ClientCache<string, ImapClientHolder>();
		/// <summary>
		/// Lock taken around every read and change of clientCache in Connect and DisconnectAll.
		/// </summary>
		private static object syncRoot = new object();
		/// <summary>
		/// Reads the connection and its mock maps, the showlog, keepalive and usevectoritems
		/// options and the query data, all before any client exists.
		/// </summary>
		public ImapCommandHandler(CommandContext context)
		{
			afg = context;
			ConnectionInfo connection = (ConnectionInfo)afg.aR("connection");
			if (connection != null)
			{
				mockClasses = (ParameterMap)((ConnectionState2)(object)connection).L("MockClasses");
				createdMocks = (ParameterMap)((ConnectionState2)(object)connection).L("CreatedMocks");
			}
			// showlog and keepalive are parsed only when set, so both stay false by default.
			if (!StringUtil.DZ(context.aW("showlog")))
			{
				showLog = ParseHelper.q(context.aW("showlog"));
			}
			if (!StringUtil.DZ(context.aW("keepalive")))
			{
				keepAlive = ParseHelper.q(context.aW("keepalive"));
			}
			// Vector items switch PushMessage from per-key output to whole rows with a fixed
			// column set.
			if (StringUtil.Da(context.aW("usevectoritems"), false))
			{
				useVectorItems = true;
				afg.QD().Rf(true);
			}
			query = (QueryData)afg.aR("query");
		}
		/// <summary>
		/// Obtains the client for the current operation; the pooled path must run under syncRoot
		/// because AcquireCachedClient changes the shared cache. uidmode and PeekMode are applied
		/// on every call, even to a reused client, while the configuration and login block runs
		/// only when client.P() returns false.
		/// </summary>
		private void Connect()
		{
			if (keepAlive)
			{
				string key = BuildConnectionKey();
				bool lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
					AcquireCachedClient(key);
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(syncRoot);
					}
				}
			}
			else
			{
				client = CreateClient(this);
			}
			// Applied before the P() check so a pooled client for which P() is true still gets
			// this command's uidmode and PeekMode.
			if (afg.aW("uidmode") != null)
			{
				client.IX(ParseHelper.q(afg.aW("uidmode")));
			}
			if (afg.aW("PeekMode") != null)
			{
				client.Ik(ParseHelper.q(afg.aW("PeekMode")));
			}
			if (gmailMode)
			{
				client.IN("Profile=gmail");
			}
			if (!client.P())
			{
				// Configuration comes first so the override steps below can replace the empty
				// context values it applied.
				ConfigureClient(afg, client);
				ConnectionState2 connection = (ConnectionState2)afg.aR("connection");
				ConnectionHelper.q(client, connection);
				afk = ConnectionHelper.J(connection);
				base.B = client;
				// Each override is used only when the context leaves the setting empty, so an
				// explicit context value always wins.
				if (StringUtil.DZ(afg.aW("sslmode")) && sslMode != -1)
				{
					client.Is(sslMode);
				}
				if (StringUtil.DZ(afg.aW("server")) && !StringUtil.DZ(serverOverride))
				{
					client.z(serverOverride);
				}
				if (StringUtil.DZ(afg.aW("port")) && portOverride != -1)
				{
					client.J(portOverride);
				}
				loggingIn = true;
				try
				{
					try
					{
						client.DX();
						// Any MessageCharset other than None sets the client charset: UTF-8 takes
						// the separate charset setting, defaulting to UTF-8, and any other value
						// is passed on as given.
						string charset = afg.aW("MessageCharset");
						if (!StringUtil.Dy(charset, "None"))
						{
							if (StringUtil.Dy(charset, "UTF-8"))
							{
								client.IN("Charset=" + StringUtil.Dn(afg.aW("charset"), "UTF-8"));
							}
							else
							{
								client.IN("Charset=" + StringUtil.Dn(charset, "UTF-8"));
							}
						}
						// In Gmail mode mailbox names are not sent as UTF-7 and the server is
						// asked to accept UTF-8 through the IMAP ENABLE command.
						if (gmailMode)
						{
							client.IN("UTF7MailboxNames=False");
							client.g("ENABLE UTF8=ACCEPT");
						}
					}
					catch (System.Exception ex)
					{
						int code = 503;
						if (ex is ImapStatusException)
						{
							code = ((ImapStatusException)ex).y();
						}
						DisconnectAll();
						throw new ImapException(StringUtil.DI(code), StringUtil.UE(ex));
					}
				}
				finally
				{
					loggingIn = false;
				}
			}
		}
		/// <summary>
		/// Tries the mock path first; any exception there, including the null reference thrown when
		/// mockClasses is null, falls back to a real ImapClient bound to the handler.
		/// </summary>
		private ImapClient CreateClient(ImapCommandHandler handler)
		{
			ImapClient result;
			try
			{
				result = (ImapClient)CreateMock(typeof(ImapClient));
				RegisterMock(typeof(ImapClient), result);
			}
			catch (System.Exception)
			{
				result = new ImapClient(handler);
			}
			return result;
		}
		/// <summary>
		/// For ImapClient it instantiates the runtime type of the registered object, passing this
		/// handler as the only constructor argument; a type without such a constructor throws,
		/// which CreateClient catches.
		/// </summary>
		private object CreateMock(System.Type type)
		{
			object result = null;
			if (type == typeof(ImapClient))
			{
				result = (ImapClient)System.Activator.CreateInstance(mockClasses.y(type).GetType(), new object[] { this });
			}
			else
			{
				result = StringUtil.gn(type);
			}
			return result;
		}
		/// <summary>
		/// Only records the instance when the connection supplied a CreatedMocks map.
		/// </summary>
		private void RegisterMock(System.Type type, object instance)
		{
			if (createdMocks != null)
			{
				createdMocks.w(type, instance);
			}
		}
		public void EnsureConnected()
		{
			Connect();
		}
		/// <summary>
		/// Walks the pooled entries for this connection's key and, for each whose U() returns true,
		/// unbinds it with H(this), calls DE, removes it from the cache and disposes it, collecting
		/// a summary line per client. The walk stops at the first key that is not in the cache.
		/// </summary>
		public string DisconnectAll()
		{
			string baseKey = BuildConnectionKey();
			string result = "";
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
				string key = baseKey;
				// Keys are probed in the order base, base1, base2 and so on, matching how
				// AcquireCachedClient places new entries.
				for (int index = 1; clientCache.ContainsKey(key); ++index)
				{
					ImapClient cached = clientCache.y(key).H;
					if (cached.U())
					{
						cached.H(this);
						cached.DE();
						clientCache.F(key);
						result = result + "Disconnected: " + cached.o() + " for user: " + cached.Dg() + " ";
						cached.Dispose();
					}
					key = baseKey + index;
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
			return result;
		}
		/// <summary>
		/// Precondition: the caller holds syncRoot. The first entry whose U() returns true becomes
		/// the current client and is rebound to this handler; every later entry with U() true is
		/// closed if P() holds, disposed and removed. When none is taken, a new client goes in at
		/// the first free key, e.g. with entries under base and base1 and neither taken, the new
		/// one is stored under base2.
		/// </summary>
		private void AcquireCachedClient(string baseKey)
		{
			string key = baseKey;
			for (int index = 1; clientCache.ContainsKey(key); ++index)
			{
				ImapClient cached = clientCache.y(key).H;
				if (cached.U())
				{
					if (client == null)
					{
						client = cached;
						clientKey = key;
						client.H(this);
					}
					else
					{
						if (cached.P())
						{
							cached.DE();
						}
						cached.Dispose();
						clientCache.F(key);
					}
				}
				// The key is advanced after each probe, so when the loop ends it names the first
				// free slot used by CreateCachedClient.
				key = baseKey + index;
			}
			if (client == null)
			{
				CreateCachedClient(key);
			}
		}
		/// <summary>
		/// Stores the new client under the given key and remembers that key as clientKey.
		/// </summary>
		private void CreateCachedClient(string key)
		{
			client = CreateClient(this);
			clientCache.S(key, new ImapClientHolder(client));
			clientKey = key;
		}
		/// <summary>
		/// Pooled clients are left as they are for the next command; non-pooled ones get DE when
		/// P() is true. The field is cleared in both cases so every operation must call Connect
		/// again.
		/// </summary>
		private void ReleaseClient()
		{
			if (client != null && !keepAlive && client.P())
			{
				client.DE();
			}
			client = null;
		}
		/// <summary>
		/// Joins six settings with &amp; and ends the key with |, writing * for any that is empty:
		/// connection id, server (or serverOverride), port (or portOverride), email, password and
		/// OAuth token. For example, with only server srv, port 993 and email user set, the key is
		/// *&amp;srv&amp;993&amp;user&amp;*&amp;*|. Because credentials are part of the key,
		/// different credentials never share a pooled client.
		/// </summary>
		private string BuildConnectionKey()
		{
			TextBuilder key = new TextBuilder();
			if (!StringUtil.DZ(afg.aW("connectionid")))
			{
				key.Ra(afg.aW("connectionid"));
			}
			else
			{
				key.Ra("*");
			}
			key.Ra("&");
			// The override fallbacks mirror the rule in Connect, so the key names the server and
			// port the client actually uses.
			if (!StringUtil.DZ(afg.aW("server")))
			{
				key.Ra(afg.aW("server"));
			}
			else
			{
				if (!StringUtil.DZ(serverOverride))
				{
					key.Ra(serverOverride);
				}
				else
				{
					key.Ra("*");
				}
			}
			key.Ra("&");
			if (!StringUtil.DZ(afg.aW("port")))
			{
				key.Ra(afg.aW("port"));
			}
			else
			{
				if (portOverride != -1)
				{
					key.Ra(portOverride);
				}
				else
				{
					key.Ra("*");
				}
			}
			key.Ra("&");
			if (!StringUtil.DZ(afg.aW("email")))
			{
				key.Ra(afg.aW("email"));
			}
			else
			{
				key.Ra("*");
			}
			key.Ra("&");
			if (!StringUtil.DZ(afg.aW("password")))
			{
				key.Ra(afg.aW("password"));
			}
			else
			{
				key.Ra("*");
			}
			key.Ra("&");
			if (!StringUtil.DZ(afg.aW("OAuthAccessToken")))
			{
				key.Ra(afg.aW("OAuthAccessToken"));
			}
			else
			{
				key.Ra("*");
			}
			key.Ra("|");
			string result = key.ToString();
			return result;
		}
		/// <summary>
		/// Splits the list on semicolons, reduces each item with GetEmailAddress and joins the
		/// results with a semicolon and a space; an item without angle brackets passes through
		/// unchanged.
		/// </summary>
		private string ExtractEmailAddresses(string addresses)
		{
			string[] items = StringUtil.tl(addresses, ";");
			TextBuilder builder = new TextBuilder();
			foreach (string item in items)
			{
				if (builder.C() > 0)
				{
					builder.Ra("; ");
				}
				builder.Ra(GetEmailAddress(item));
			}
			string result = builder.ToString();
			return result;
		}
		/// <summary>
		/// Returns the text before the first &lt; passed through StringUtil.tZ, or the whole value
		/// when there is no &lt;; for Ann &lt;x&gt; the text before the bracket is Ann followed by
		/// a space.
		/// </summary>
		private string GetDisplayName(string address)
		{
			string result;
			if (address.IndexOf("<") >= 0)
			{
				result = TextHelper.v(address, 0, address.IndexOf("<"));
				result = StringUtil.tZ(result);
			}
			else
			{
				result = address;
			}
			return result;
		}
		/// <summary>
		/// Adds a prefix by kind, 0 for client, 1 for server and 2 for status; any other kind gets
		/// no prefix. With a logfile the line goes to the context logger at level 2 for status and
		/// 3 otherwise; without one it is added to the repeated log# output. Nothing happens unless
		/// showlog is set or when context is null.
		/// </summary>
		private void Log(CommandContext context, int kind, string line)
		{
			if (showLog)
			{
				string prefix = "";
				if (kind == 0)
				{
					prefix = "IMAP Client: ";
				}
				else
				{
					if (kind == 1)
					{
						prefix = "IMAP Server: ";
					}
					else
					{
						if (kind == 2)
						{
							prefix = "IMAP Status: ";
						}
					}
				}
				try
				{
					if (context != null)
					{
						logFile = context.aW("logfile");
						string connectionId = afg.aW("connectionid");
						// The default category is replaced by one named after the connection id
						// when that id is set.
						LogCategory category = LogCategories.tE;
						if (!StringUtil.DZ(connectionId))
						{
							category = LogCategories.D.lR(connectionId);
						}
						// Only client lines during setup are masked, so server replies are logged
						// unchanged.
						if (loggingIn && kind == 0 && line.Contains("LOGIN"))
						{
							line = "LOGIN *****";
						}
						if (!StringUtil.DZ(logFile))
						{
							ILogger logger = (ILogger)afg.aR("logger");
							logger.x((kind == 2 ? 2 : 3), category, prefix + line, new object[0]);
						}
						else
						{
							context.Vl("log#", prefix + line);
						}
					}
				}
				catch (System.Exception)
				{
				}
			}
		}
		/// <summary>
		/// Takes the text after the first &lt; and drops its last character, which expects the
		/// value to end with &gt;; for Ann &lt;x@y&gt; the result is x@y, and a value without &lt;
		/// is returned unchanged.
		/// </summary>
		public string GetEmailAddress(string address)
		{
			if (address.IndexOf("<") >= 0)
			{
				address = TextHelper.g(address, address.IndexOf("<") + 1);
				address = TextHelper.v(address, 0, address.Length - 1);
			}
			string result = address;
			return result;
		}
		/// <summary>
		/// Every simple operation follows this shape: Connect, pass the quoted mailbox to E, call
		/// tl, give the id set to IM, issue the specific call, then set success. Any exception is
		/// wrapped in ImapCommandException, the finally block releases the client, and the closing
		/// y call runs only when no exception was thrown.
		/// </summary>
		public void AddMessageFlags()
		{
			try
			{
				Connect();
				client.E("\"" + afg.aW("mailbox") + "\"");
				client.tl();
				client.IM(afg.aW("id"));
				// Flags arrive comma-separated and are turned into a space-separated list with
				// backslash prefixes by FormatFlags.
				client.Id(FormatFlags(afg.aW("flags")));
				afg.Vl("success", "true");
			}
			catch (System.Exception ex)
			{
				throw new ImapCommandException(ex);
			}
			finally
			{
				ReleaseClient();
			}
			this.y("Message flags added correctly.", null);
		}
		public void SetMessageFlags()
		{
			try
			{
				Connect();
				client.E("\"" + afg.aW("mailbox") + "\"");
				client.tl();
				client.IM(afg.aW("id"));
				// Differs from AddMessageFlags only by the tg call placed before the flags are
				// passed to Id.
				client.tg();
				client.Id(FormatFlags(afg.aW("flags")));
				afg.Vl("success", "true");
			}
			catch (System.Exception ex)
			{
				throw new ImapCommandException(ex);
			}
			finally
			{
				ReleaseClient();
			}
			this.y("Message flags set correctly.", null);
		}
		public void SetMessageLabels()
		{
			try
			{
				Connect();
				client.E("\"" + afg.aW("mailbox") + "\"");
				client.tl();
				client.IM(afg.aW("id"));
				// Three settings are sent in order: the labels are first emptied and reset, and
				// only then are the requested labels added.
				client.IN("GmailMessageLabels=()");
				client.IN("GmailResetMessageLabels");
				client.IN("GmailAddMessageLabels=" + afg.aW("labels"));
				afg.Vl("success", "true");
			}
			catch (System.Exception ex)
			{
				throw new ImapCommandException(ex);
			}
			finally
			{
				ReleaseClient();
			}
			this.y("Message labels set correctly.", null);
		}
		public void AddMessageLabels()
		{
			try
			{
				Connect();
				client.E("\"" + afg.aW("mailbox") + "\"");
				client.tl();
				client.IM(afg.aW("id"));
				client.IN("GmailAddMessageLabels=" + afg.aW("labels"));
				afg.Vl("success", "true");
			}
			catch (System.Exception ex)
			{
				throw new ImapCommandException(ex);
			}
			finally
			{
				ReleaseClient();
			}
			this.y("Message labels set correctly.", null);
		}
		public void RemoveMessageLabels()
		{
			try
			{
				Connect();
				client.E("\"" + afg.aW("mailbox") + "\"");
				client.tl();
				client.IM(afg.aW("id"));
				// The labels are supplied through the same GmailAddMessageLabels setting as when
				// adding; the GmailUnsetMessageLabels command that follows is what differs.
				client.IN("GmailAddMessageLabels=" + afg.aW("labels"));
				client.IN("GmailUnsetMessageLabels");
				afg.Vl("success", "true");
			}
			catch (System.Exception ex)
			{
				throw new ImapCommandException(ex);
			}
			finally
			{
				ReleaseClient();
			}
			this.y("Message labels delete correctly.", null);
		}
		public void SetGmailMode(bool enabled)
		{
			gmailMode = enabled;
		}
		public void SetIncludeMsgId(bool enabled)
		{
			includeMsgId = enabled;
		}
		public void CreateMailbox()
		{
			try
			{
				Connect();
				client.E("\"" + afg.aW("mailbox") + "\"");
				client.Do();
				afg.Vl("success", "true");
			}
			catch (System.Exception ex)
			{
				throw new ImapCommandException(ex);
			}
			finally
			{
				ReleaseClient();
			}
			this.y("Mailbox created successfully.", null);
		}
		public void DeleteMessage()
		{
			try
			{
				Connect();
				client.E("\"" + afg.aW("mailbox") + "\"");
				client.tl();
				client.IM(afg.aW("id"));
				// Dy and then DH run on the id set just given to IM.
				client.Dy();
				client.DH();
				afg.Vl("success", "true");
			}
			catch (System.Exception ex)
			{
				throw new ImapCommandException(ex);
			}
			finally
			{
				ReleaseClient();
			}
			this.y("Message Successfully Deleted", null);
		}
		public void DeleteMailbox()
		{
			try
			{
				Connect();
				client.E("\"" + afg.aW("mailbox") + "\"");
				client.Db();
				afg.Vl("success", "true");
			}
			catch (System.Exception ex)
			{
				throw new ImapCommandException(ex);
			}
			finally
			{
				ReleaseClient();
			}
			this.y("Mailbox deleted successfully.", null);
		}
		public void GetMailboxInfo()
		{
			try
			{
				Connect();
				// Unlike the other operations the mailbox name is passed without surrounding
				// quotes; the result keys come from client.g, b, DU and n.
				client.E(afg.aW("mailbox"));
				client.tl();
				afg.Vl("mailbox", client.g());
				afg.Vl("messagecount", client.b() + "");
				afg.Vl("unreadmessagecount", client.DU() + "");
				afg.Vl("mailboxflags", client.n());
			}
			catch (System.Exception ex)
			{
				throw new ImapCommandException(ex);
			}
			finally
			{
				ReleaseClient();
			}
			this.y(afg.aW("mailbox"), null);
		}
		/// <summary>
		/// Needs partid or partfilename. With skipPartMatching false and collectingMessages false,
		/// AddPartInfo keeps only the part matching the request and rewrites requestedPartId to
		/// that part's id, so a request by file name still reaches IE with a part id.
		/// </summary>
		public void GetMessagePart()
		{
			try
			{
				Connect();
				requestedPartId = afg.aW("partid");
				requestedFileName = afg.aW("partfilename");
				if (StringUtil.DZ(requestedPartId) && StringUtil.DZ(requestedFileName))
				{
					throw new ImapCommandException("Either partid or partfilename must be defined.");
				}
				skipPartMatching = false;
				client.L(true);
				client.IX(ParseHelper.q(afg.aW("uidmode")));
				client.E("\"" + afg.aW("mailbox") + "\"");
				client.tl();
				client.IM(afg.aW("id"));
				// The list is cleared before DC so only the entry produced by this fetch can be in
				// it; client.I() of zero is reported as an unknown id.
				messages.Clear();
				client.DC();
				if (client.I() == 0)
				{
					throw new ImapCommandException("Email Id was not found.");
				}
				client.IO(StringUtil.Df(afg.aW("overwrite"), false));
				// The message metadata is pushed only when exactly one entry was collected.
				if (messages.n() == 1)
				{
					PushMessage((MailMessage)messages.X(0), true);
				}
				// With localfile set, its path is given to d before IE, and the path itself is
				// returned as content.
				if (!StringUtil.DZ(afg.aW("localfile")))
				{
					client.d(afg.aW("localfile"));
				}
				client.IE(requestedPartId);
				if (!StringUtil.DZ(afg.aW("localfile")))
				{
					afg.Vl("content", afg.aW("localfile"));
				}
				else
				{
					// The imapgetpart operation returns the part bytes passed through
					// StringUtil.tH; other operations return client.Dt text.
					if (afg.QD().aZ("operation").ToLower().Equals("imapgetpart"))
					{
						afg.Vl("content", StringUtil.tH(client.y()));
					}
					else
					{
						afg.Vl("content", client.Dt());
					}
				}
			}
			catch (System.Exception ex)
			{
				throw new ImapCommandException(ex);
			}
			finally
			{
				ReleaseClient();
			}
			this.y("Message Part " + afg.aW("partid"), "Message part " + afg.aW("partid"));
		}
		/// <summary>
		/// mailboxes is replaced before listing so AddMailboxName fills a fresh list;
		/// subscribedonly picks tt over tD. Per-mailbox statistics are gathered afterwards, and an
		/// error for one mailbox is swallowed so the rest are still listed.
		/// </summary>
		public void ListMailboxes()
		{
			try
			{
				try
				{
					Connect();
					mailboxes = new ObjectList();
					client.E(afg.aW(""));
					if (ParseHelper.q(afg.aW("subscribedonly")))
					{
						client.tt();
					}
					else
					{
						client.tD();
					}
				}
				catch (System.Exception ex)
				{
					throw new ImapCommandException(ex);
				}
				for (int index = 0; index < mailboxes.n(); index++)
				{
					string mailbox = (string)mailboxes.X(index);
					afg.Vl("mailbox", mailbox);
					// With outputMailboxOnly the second client pass per mailbox is skipped and
					// only names are emitted.
					bool mailboxOnly = StringUtil.Da(afg.aW("outputMailboxOnly"), false);
					if (!mailboxOnly)
					{
						try
						{
							client.E(mailbox);
							client.tl();
							afg.Vl("messages", client.b() + "");
							afg.Vl("recent", client.DU() + "");
							afg.Vl("flags", client.n());
						}
						catch (System.Exception)
						{
						}
					}
					y(mailbox, null);
				}
			}
			finally
			{
				ReleaseClient();
			}
		}
		/// <summary>
		/// Builds a descending id list from the mailbox count and paging settings, then hands it to
		/// FetchMessages; maxItems is capped at client.b() and also limits how many entries
		/// AddMessageEntry keeps.
		/// </summary>
		public void ListMessages(bool preferHtml)
		{
			try
			{
				Connect();
				bool uidMode = ParseHelper.q(afg.aW("uidmode"));
				if (!StringUtil.DZ(afg.aW("startid")))
				{
					startId = StringUtil.y(afg, "startid", "_imap:listmessages");
				}
				if (!StringUtil.DZ(afg.aW("maxitems")))
				{
					maxItems = StringUtil.y(afg, "maxitems", "_imap:listmessages");
				}
				int count;
				// A pooled client continuing with rows@next keeps its earlier mailbox state, so
				// uid mode, sort and mailbox setup are sent only for a fresh or non-pooled
				// request.
				if (!keepAlive || StringUtil.DZ(afg.aW("rows@next")))
				{
					client.IX(uidMode);
					client.Iy(afg.aW("sortcriteria"));
					client.E("\"" + afg.aW("mailbox") + "\"");
					client.tl();
				}
				int offset = 0;
				if (maxItems <= 0)
				{
					maxItems = client.b();
				}
				else
				{
					if (maxItems > client.b())
					{
						maxItems = client.b();
					}
				}
				// Without a positive itemsperpage the list starts at the newest message, covers
				// maxItems ids and sets no next page.
				if (StringUtil.DZ(afg.aW("itemsperpage")) || !(StringUtil.Dy(afg.aW("itemsperpage")) > 0))
				{
					startId = client.b();
					nextPageIndex = -1;
					count = maxItems;
				}
				else
				{
					int pageSize = StringUtil.Dy(afg.aW("itemsperpage"));
					if (!StringUtil.DZ(afg.aW("startpageindex")))
					{
						// Example with 100 messages, page size 10 and startpageindex 2: offset 20,
						// startId 80, nextPageIndex 3, and since 20 + 10 < 100 the count is 10,
						// giving ids 80 down to 71.
						offset = StringUtil.Dy(afg.aW("startpageindex")) * pageSize;
						startId = client.b() - offset;
						nextPageIndex = StringUtil.Dy(afg.aW("startpageindex")) + 1;
					}
					else
					{
						startId = client.b();
						nextPageIndex = 1;
					}
					// When this page reaches maxItems the count shrinks to what remains and
					// nextPageIndex becomes -1; with page 9 of the same 100 messages, offset 90
					// gives count 10 and no next page.
					if (offset + StringUtil.Dy(afg.aW("itemsperpage")) >= maxItems)
					{
						count = maxItems - offset;
						nextPageIndex = -1;
					}
					else
					{
						count = StringUtil.Dy(afg.aW("itemsperpage"));
					}
				}
				TextBuilder ids = new TextBuilder();
				int id;
				int added;
				// The loop also stops at id 1, so a start below the count never produces ids of
				// zero or less.
				for (id = startId, added = 0; id > 0 && added < count; --id, ++added)
				{
					if (added > 0)
					{
						ids.Ra(",");
					}
					ids.Ra(id);
				}
				FetchMessages(ids.ToString(), preferHtml);
			}
			catch (System.Exception ex)
			{
				throw new ImapCommandException(ex);
			}
			finally
			{
				ReleaseClient();
			}
		}
		/// <summary>
		/// The id set is given to IM with the source mailbox set; the destination is passed to E
		/// before tU and the source again before DH, so DH runs against the source mailbox.
		/// </summary>
		public void MoveMessages()
		{
			try
			{
				Connect();
				client.E("\"" + afg.aW("mailbox") + "\"");
				client.tl();
				client.IM(afg.aW("id"));
				client.E("\"" + afg.aW("destination") + "\"");
				client.tU();
				client.E("\"" + afg.aW("mailbox") + "\"");
				client.DH();
				afg.Vl("success", "true");
			}
			catch (System.Exception ex)
			{
				throw new ImapCommandException(ex);
			}
			finally
			{
				ReleaseClient();
			}
			this.y("Message(s) moved successfully.", null);
		}
		/// <summary>
		/// Sets flags with IH, then stores either the raw data value or a message composed here
		/// from the context's header, body and attachment settings, and finally calls Dn.
		/// </summary>
		public void PutMessage()
		{
			try
			{
				Connect();
				client.E("\"" + afg.aW("mailbox") + "\"");
				client.tl();
				client.IH(FormatFlags(afg.aW("flags")));
				if (!StringUtil.DZ(afg.aW("data")))
				{
					client.IV(afg.aW("data"));
				}
				else
				{
					string headers = "";
					string body = "";
					OutgoingMessageBuilder builder = new OutgoingMessageBuilder();
					ConnectionState2 connection = (ConnectionState2)afg.aR("connection");
					ConnectionHelper.q(builder, connection);
					afk = ConnectionHelper.J(connection);
					builder.u("SSLIncludeCertChain=true");
					base.B = builder;
					// Importance, priority and sensitivity are mapped to codes 0 to 3 in the order
					// shown; an unrecognized value leaves the builder untouched.
					string importance = StringUtil.Dn(afg.aW("importance"), "UNSPECIFIED").ToLower();
					if (importance.Equals("unspecified"))
					{
						builder.t(0);
					}
					else
					{
						if (importance.Equals("high"))
						{
							builder.t(1);
						}
						else
						{
							if (importance.Equals("normal"))
							{
								builder.t(2);
							}
							else
							{
								if (importance.Equals("low"))
								{
									builder.t(3);
								}
							}
						}
					}
					string priority = StringUtil.Dn(afg.aW("priority"), "UNSPECIFIED").ToLower();
					if (priority.Equals("unspecified"))
					{
						builder.S(0);
					}
					else
					{
						if (priority.Equals("normal"))
						{
							builder.S(1);
						}
						else
						{
							if (priority.Equals("urgent"))
							{
								builder.S(2);
							}
							else
							{
								if (priority.Equals("nonurgent"))
								{
									builder.S(3);
								}
							}
						}
					}
					string sensitivity = StringUtil.Dn(afg.aW("sensitivity"), "UNSPECIFIED").ToLower();
					if (sensitivity.Equals("unspecified"))
					{
						builder.w(0);
					}
					else
					{
						if (sensitivity.Equals("personal"))
						{
							builder.w(1);
						}
						else
						{
							if (sensitivity.Equals("private"))
							{
								builder.w(2);
							}
							else
							{
								if (sensitivity.Equals("companyconfidential"))
								{
									builder.w(3);
								}
							}
						}
					}
					string cc = afg.aW("cc");
					if (!StringUtil.DZ(cc))
					{
						builder.J(cc);
					}
					if (!StringUtil.DZ(afg.aW("from")))
					{
						builder.F(afg.aW("from"));
					}
					if (!StringUtil.DZ(afg.aW("to")))
					{
						builder.y(afg.aW("to"));
					}
					// Headers come from the builder; Bcc and Subject are appended by hand with
					// CRLF endings, and an empty subject still produces a bare Subject header.
					headers = builder.P();
					if (!StringUtil.DZ(afg.aW("bcc")))
					{
						headers = headers + "Bcc: " + afg.aW("bcc") + "\r\n";
					}
					string subject = afg.aW("subject");
					if (!StringUtil.DZ(subject))
					{
						headers = headers + "Subject: " + subject + "\r\n";
					}
					else
					{
						headers += "Subject:\r\n";
					}
					string text = afg.aW("text");
					string html = afg.aW("html");
					int attachments = afg.ax("attachment");
					MimePart[] parts = null;
					// With HTML the body is multipart/alternative with a plain part from
					// htmlConverter.B() and the HTML part, both UTF-8. With attachments it becomes
					// the first part of the outer message; without them its headers join the
					// message headers and its content becomes the body after a MIME preamble.
					if (!StringUtil.DZ(html))
					{
						MimePart[] alternatives = new MimePart[2];
						SmtpClientSession htmlConverter = new SmtpClientSession();
						htmlConverter.j(html);
						MimePart plainPart = alternatives[0] = new MimePart();
						plainPart.U(StringUtil.tC(htmlConverter.B(), "utf-8"));
						plainPart.r("text/plain");
						plainPart.X(1);
						plainPart.b("charset=\"UTF-8\"");
						MimePart htmlPart = alternatives[1] = new MimePart();
						htmlPart.U(StringUtil.tC(html, "utf-8"));
						htmlPart.r("text/html");
						htmlPart.X(1);
						htmlPart.b("charset=\"UTF-8\"");
						MimeResult mime = MimeBuilder.H(alternatives, "multipart/alternative");
						parts = new MimePart[attachments + 1];
						MimePart firstPart = parts[0] = new MimePart();
						if (attachments > 0)
						{
							firstPart.U(mime.g());
							firstPart.X(4);
							firstPart.q(mime.U());
						}
						else
						{
							headers += mime.U();
							body = "This is a message encoded in MIME format.\r\n\r\n" + StringUtil.UP(mime.g(), "utf-8");
						}
					}
					else
					{
						// Plain text gets its own first part only when attachments follow;
						// otherwise the text is used as the whole body as given.
						if (attachments > 0 && !StringUtil.DZ(text))
						{
							parts = new MimePart[attachments + 1];
							MimePart firstPart = parts[0] = new MimePart();
							firstPart.U(StringUtil.tC(text, "utf-8"));
							firstPart.r("text/plain");
							firstPart.X(1);
							firstPart.b("charset=\"UTF-8\"");
						}
						else
						{
							body = text;
						}
					}
					// Attachment parts start after the body part when one exists. Example: HTML
					// plus two attachments gives an array of three, slot starts at 1 and fills
					// slots 1 and 2; two attachments with no text give an array of two filled from
					// slot 0.
					if (attachments > 0)
					{
						int slot = 0;
						if (parts == null)
						{
							parts = new MimePart[attachments];
						}
						else
						{
							slot = 1;
						}
						for (int index = 0; index < attachments; ++index, ++slot)
						{
							MimePart attachmentPart = parts[slot] = new MimePart();
							attachmentPart.w(afg.Vk("attachment", index));
							attachmentPart.m(StringUtil.P(afg, afg.Vk("attachment", index)));
							attachmentPart.S(StringUtil.P(afg, afg.Vk("attachment", index)));
							attachmentPart.F("attachment");
						}
						MimeResult mime = MimeBuilder.I(parts);
						headers += mime.U();
						body = StringUtil.UP(mime.g(), "utf-8");
					}
					// Headers and body are joined by a CRLF pair before being stored.
					client.IV(headers + "\r\n\r\n" + body);
				}
				client.Dn();
				afg.Vl("success", "true");
			}
			catch (System.Exception ex)
			{
				throw new ImapCommandException(ex);
			}
			finally
			{
				ReleaseClient();
			}
			this.y("Message successfully put to " + afg.aW("mailbox"), null);
		}
		public void RemoveMessageFlags()
		{
			try
			{
				Connect();
				client.E("\"" + afg.aW("mailbox") + "\"");
				client.tl();
				client.IM(afg.aW("id"));
				// Flags are set with IH before tf, the same step order PutMessage uses.
				client.IH(FormatFlags(afg.aW("flags")));
				client.tf();
				afg.Vl("success", "true");
			}
			catch (System.Exception ex)
			{
				throw new ImapCommandException(ex);
			}
			finally
			{
				ReleaseClient();
			}
			this.y("Message flags removed correctly.", null);
		}
		/// <summary>
		/// Splits on commas, passes each item through StringUtil.DW, prefixes it with a backslash
		/// and separates items with spaces; for example Seen,Deleted yields \Seen \Deleted when DW
		/// leaves the items unchanged.
		/// </summary>
		private string FormatFlags(string flags)
		{
			string[] items = StringUtil.tl(flags, ",");
			TextBuilder builder = new TextBuilder();
			for (int index = 0; index < items.Length; ++index)
			{
				builder.Ra("\\").Ra(StringUtil.DW(items[index]));
				if (index < items.Length - 1)
				{
					builder.Ra(" ");
				}
			}
			string result = builder.ToString();
			return result;
		}
		public void RenameMailbox()
		{
			try
			{
				Connect();
				client.E("\"" + afg.aW("mailbox") + "\"");
				// The new name is passed without quotes, unlike the current mailbox name.
				client.Iu(afg.aW("newname"));
				afg.Vl("success", "true");
			}
			catch (System.Exception ex)
			{
				throw new ImapCommandException(ex);
			}
			finally
			{
				ReleaseClient();
			}
			this.y("Mailbox renamed successfully.", null);
		}
		/// <summary>
		/// includeLocation makes PushMessage report the mailbox of each result, and it is reset in
		/// finally so later operations on this handler do not emit it.
		/// </summary>
		public void SearchMailboxes()
		{
			string mailbox = afg.aW("mailbox");
			try
			{
				try
				{
					Connect();
					includeLocation = true;
					client.E(mailbox);
					client.tl();
					client.Iy(afg.aW("sortcriteria"));
				}
				catch (System.Exception ex)
				{
					throw new ImapCommandException(ex);
				}
				// A name ending in .* or containing * is treated as a pattern and searched across
				// every listed mailbox; any other name searches the single mailbox reported by
				// client.g.
				if (mailbox.EndsWith(".*") || TextHelper.C(mailbox, "*"))
				{
					SearchMailboxTree(client, mailbox);
				}
				else
				{
					SearchMailbox(client.g());
				}
			}
			finally
			{
				includeLocation = false;
				ReleaseClient();
			}
		}
		/// <summary>
		/// Lists the mailboxes matching the pattern; for a pattern ending in .* the parent named by
		/// the text before those two characters is searched first, e.g. INBOX.* searches INBOX and
		/// then every listed mailbox.
		/// </summary>
		private void SearchMailboxTree(ImapClient imapClient, string pattern)
		{
			imapClient.E("\"" + pattern + "\"");
			imapClient.tD();
			if (pattern.EndsWith(".*"))
			{
				SearchMailbox(TextHelper.v(pattern, 0, pattern.Length - 2));
			}
			for (int index = 0; index < imapClient.X(); ++index)
			{
				SearchMailbox(imapClient.t(index));
			}
		}
		/// <summary>
		/// Without messagestolist it runs a search with fetching turned off while
		/// collectingMessages is set, so the callbacks record the matches, and keeps their ids
		/// newest first, up to maxItems, in messagesToList. A supplied messagestolist is used as
		/// given, so later pages skip the search.
		/// </summary>
		private void SearchMailbox(string mailbox)
		{
			try
			{
				TextBuilder pageIds = new TextBuilder();
				TextBuilder allIds = new TextBuilder();
				client.E("\"" + mailbox + "\"");
				if (StringUtil.DZ(afg.aW("messagestolist")))
				{
					client.IN("FetchAfterSearch=False");
					collectingMessages = true;
					messages.Clear();
					client.DJ();
					client.It(afg.aW(""));
					collectingMessages = false;
					if (!StringUtil.DZ(afg.aW("maxitems")))
					{
						maxItems = StringUtil.y(afg, "maxitems", "imap:listmessages");
					}
					if (maxItems <= 0)
					{
						maxItems = client.b();
					}
					int added = 0;
					// messages holds the matches in arrival order, so walking it backwards puts
					// the newest first; the bound check stops once maxItems ids are taken.
					for (int index = messages.n() - 1; index >= 0; --index, ++added)
					{
						if (added >= maxItems && maxItems > 0)
						{
							break;
						}
						allIds.Ra(allIds.C() == 0 ? "" : ",").Ra(((MailMessage)messages.X(index)).O);
					}
					messagesToList = allIds.ToString();
				}
				else
				{
					allIds.Ra(afg.aW("messagestolist"));
				}
				int start;
				if (!StringUtil.DZ(afg.aW("itemsperpage")) && StringUtil.Dy(afg.aW("itemsperpage")) > 0)
				{
					int pageSize = StringUtil.Dy(afg.aW("itemsperpage"));
					if (!StringUtil.DZ(afg.aW("startpageindex")))
					{
						// Example with 25 ids, page size 10 and startpageindex 2: start 20, end 30
						// is cut to 25, nextPageIndex becomes -1 and ids 20 to 24 are fetched.
						start = StringUtil.Dy(afg.aW("startpageindex")) * pageSize;
						nextPageIndex = StringUtil.Dy(afg.aW("startpageindex")) + 1;
					}
					else
					{
						start = 0;
						nextPageIndex = 1;
					}
					int end = start + pageSize;
					string[] idList = StringUtil.tf(allIds.ToString(), ',');
					if (end >= idList.Length)
					{
						end = idList.Length;
						nextPageIndex = -1;
					}
					int index;
					for (index = start; index < end && index < idList.Length; ++index)
					{
						pageIds.Ra(pageIds.C() == 0 ? "" : ",").Ra(idList[index]);
					}
				}
				else
				{
					pageIds = allIds;
				}
				FetchMessages(pageIds.ToString(), StringUtil.Da(afg.aW(""), true));
			}
			catch (System.Exception ex)
			{
				throw new ImapCommandException(ex);
			}
		}
		/// <summary>
		/// Sets the fetch items, then fetches the ids with collectingMessages set so
		/// AddMessageEntry and AddPartInfo build the message list; an empty id list skips the
		/// fetch. When body content or attachments are requested, each message is fetched again one
		/// by one to fill its body data, and finally every message is pushed.
		/// </summary>
		public void FetchMessages(string ids, bool html)
		{
			bool downloadAttachments = StringUtil.Da(afg.aW("DownloadAttachments"), false);
			bool overwrite = StringUtil.Da(afg.aW("Overwrite"), false);
			bool includeMessage;
			// A setting present in the query configuration wins over the context value; the Gmail
			// show flags below follow the same precedence and default to true.
			if (query != null && query.b() != null && ConfigLookup.PE(query.b().WV(), "IncludeMessage") != null)
			{
				includeMessage = StringUtil.Da(ConfigLookup.PE(query.b().WV(), "IncludeMessage"), false);
			}
			else
			{
				includeMessage = StringUtil.Da(afg.aW("IncludeMessage"), false);
			}
			client.IN("FetchOption=(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)");
			client.IM(ids);
			if (gmailMode)
			{
				if (query != null && query.b() != null && ConfigLookup.PE(query.b().WV(), "showlabels") != null)
				{
					showLabels = StringUtil.Da(ConfigLookup.PE(query.b().WV(), "showlabels"), true);
				}
				else
				{
					showLabels = StringUtil.Da(afg.aW("showlabels"), true);
				}
				if (query != null && query.b() != null && ConfigLookup.PE(query.b().WV(), "showthreadid") != null)
				{
					showThreadId = StringUtil.Da(ConfigLookup.PE(query.b().WV(), "showthreadid"), true);
				}
				else
				{
					showThreadId = StringUtil.Da(afg.aW("showthreadid"), true);
				}
				if (query != null && query.b() != null && ConfigLookup.PE(query.b().WV(), "showmsgid") != null)
				{
					showMsgId = StringUtil.Da(ConfigLookup.PE(query.b().WV(), "showmsgid"), true);
				}
				else
				{
					showMsgId = StringUtil.Da(afg.aW("showmsgid"), true);
				}
				// Gmail mode adds the X-GM-LABELS, X-GM-THRID and X-GM-MSGID fetch items only for
				// the fields that will be shown.
				string fetchOption = "FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE";
				if (showLabels)
				{
					fetchOption += " X-GM-LABELS";
				}
				if (showThreadId)
				{
					fetchOption += " X-GM-THRID";
				}
				if (showMsgId)
				{
					fetchOption += " X-GM-MSGID";
				}
				client.IN("FetchOption=(" + fetchOption + ")");
			}
			collectingMessages = true;
			messages.Clear();
			// messages and messageIndex are reset together so the Gmail lookups indexed by
			// messageIndex line up with this fetch.
			messageIndex = 0;
			if (!ids.Equals(""))
			{
				try
				{
					client.E();
					client.DC();
				}
				catch (System.Exception ex)
				{
					// Only this exact protocol error text is logged as a status line and
					// tolerated; every other failure propagates.
					if (!StringUtil.Dg(StringUtil.UE(ex), "IMAP protocol error. 6 BAD Could not parse command.", true))
					{
						throw;
					}
					Log(afg, 2, StringUtil.UE(ex));
				}
			}
			collectingMessages = false;
			// In Gmail mode an I() count of zero ends the method without pushing anything.
			if (!gmailMode || client.I() != 0)
			{
				if (includeMessage || downloadAttachments)
				{
					string attachmentFolder = StringUtil.Dn(afg.aW("AttachmentFolder"), "");
					if (StringUtil.DZ(attachmentFolder) && query != null && query.b() != null)
					{
						attachmentFolder = StringUtil.Dn(ConfigLookup.PE(query.b().WV(), "AttachmentFolder"), "");
					}
					string emlFolder = StringUtil.Dn(afg.aW("EMLFolder"), "");
					if (StringUtil.DZ(emlFolder) && query != null && query.b() != null)
					{
						emlFolder = StringUtil.Dn(ConfigLookup.PE(query.b().WV(), "EMLFolder"), "");
					}
					// Folder values containing a backslash have each double backslash replaced by
					// a forward slash, and a trailing slash is added so subfolder and file names
					// can be appended directly.
					if (attachmentFolder.Contains("\\"))
					{
						attachmentFolder = attachmentFolder.Replace("\\\\", "/");
					}
					if (!StringUtil.DZ(attachmentFolder) && !attachmentFolder.EndsWith("/"))
					{
						attachmentFolder += "/";
					}
					if (emlFolder.Contains("\\"))
					{
						emlFolder = emlFolder.Replace("\\\\", "/");
					}
					if (!StringUtil.DZ(emlFolder) && !emlFolder.EndsWith("/"))
					{
						emlFolder += "/";
					}
					// Header decoding is turned off when EML files are written or when
					// AutoDecodeHeaders is false.
					if (!StringUtil.DZ(emlFolder) || !StringUtil.Da(afg.aW("AutoDecodeHeaders"), true))
					{
						client.IN("AutoDecodeHeaders=False");
					}
					if (StringUtil.DZ(attachmentFolder) && !downloadAttachments)
					{
						client.IN("FetchTextAndHeaders=true");
					}
					client.L(true);
					client.IN("AutoDecodeText=False");
					// skipPartMatching and fetchingContent make the callbacks ignore data from the
					// per-message fetches, so the entries and parts built by the first fetch are
					// neither duplicated nor extended.
					skipPartMatching = true;
					fetchingContent = true;
					for (int index = 0; index < messages.n(); ++index)
					{
						MailMessage message = (MailMessage)messages.X(index);
						string subfolder = "";
						// Subfolders are on by default and named after the Gmail message id when
						// one exists, otherwise after the message id; the same name is used for
						// the EML file.
						bool organize = StringUtil.Da(afg.aW("OrganizeAttachmentsInSubfolders"), true);
						if (organize)
						{
							if (messages.n() > 0)
							{
								if (gmailMode && !StringUtil.DZ(message.m))
								{
									subfolder = message.m + "/";
								}
								else
								{
									subfolder = message.O + "/";
								}
							}
						}
						string messageName;
						if (gmailMode && !StringUtil.DZ(message.m))
						{
							messageName = message.m;
						}
						else
						{
							messageName = message.O;
						}
						client.IO(overwrite);
						client.IM(message.O);
						client.tP();
						client.DI();
						if (!StringUtil.DZ(emlFolder))
						{
							SaveEml(emlFolder, subfolder, messageName, overwrite);
						}
						string headers = client.H();
						string text = client.Dt();
						string bodyText = null;
						// With no text part of the wanted type, BodyInfo decides: W clears the
						// text, and g makes the text go through StringUtil.tV, with decoding
						// errors ignored. With a text part, that part is fetched separately and
						// kept as bodyText.
						string bodyPartId = FindTextPartId(message, html);
						BodyInfo bodyInfo = null;
						if (bodyPartId.Equals(""))
						{
							bodyInfo = BodyInfo.J(client);
							if (bodyInfo.W)
							{
								text = "";
							}
							else
							{
								if (bodyInfo.g)
								{
									try
									{
										text = StringUtil.tV(text);
									}
									catch (ImapCommandException)
									{
									}
								}
							}
						}
						else
						{
							client.IE(bodyPartId);
							bodyText = client.Dt();
						}
						if (StringUtil.Da(afg.aW("_decodebase64email"), false) && client.H().Contains("Content-Transfer-Encoding: base64"))
						{
							try
							{
								text = StringUtil.tV(text);
							}
							catch (ImapCommandException)
							{
							}
						}
						TextBuilder attachmentHeaders = new TextBuilder();
						if (downloadAttachments)
						{
							int partCount = message.p.n();
							// A message with no parts whose body BodyInfo marks with W is treated
							// as a single attachment: a part with id 0, the message size and the
							// computed name is created to carry its content or saved location.
							if (partCount == 0 && bodyInfo != null && bodyInfo.W)
							{
								string fileName = GetAttachmentName(message, bodyInfo);
								string content;
								if (StringUtil.DZ(attachmentFolder))
								{
									content = bodyInfo.g ? client.Dt() : StringUtil.tH(client.y());
								}
								else
								{
									string filePath = GetAttachmentPath(attachmentFolder, subfolder, fileName, overwrite);
									byte[] data = bodyInfo.g ? StringUtil.tM(client.y()) : client.y();
									StringUtil.t(afg, data, filePath);
									content = "Saved to: " + attachmentFolder;
								}
								if (!StringUtil.DZ(content))
								{
									message.p.Add(new MessagePart("0", message.g, bodyInfo.B, "attachment", fileName));
									((MessagePart)message.p.X(0)).U(content);
									message.e = fileName;
								}
							}
							for (int partIndex = 0; partIndex < partCount; ++partIndex)
							{
								MessagePart part = (MessagePart)message.p.X(partIndex);
								// Only parts whose disposition is attachment are downloaded;
								// saving to a file sets the target path on d before IE and clears
								// it afterwards, so later fetches are not written to that file.
								if (!StringUtil.DZ(part.w) && part.w.Equals("attachment"))
								{
									string content;
									if (StringUtil.DZ(attachmentFolder))
									{
										client.IE(part.i);
										content = StringUtil.tH(client.y());
									}
									else
									{
										string filePath = GetAttachmentPath(attachmentFolder, subfolder, part.A, overwrite);
										client.d(filePath);
										content = "Saved to: " + attachmentFolder;
										client.IE(part.i);
										client.d("");
									}
									if (!StringUtil.DZ(content))
									{
										part.U(content);
									}
									// The part headers are appended with a blank line after each,
									// so the Content-ID scan below can tell the blocks apart.
									client.Ip(part.i);
									attachmentHeaders.Ra(client.H()).Ra("\n\n");
								}
							}
						}
						else
						{
							if (StringUtil.DZ(bodyPartId) && bodyInfo != null && bodyInfo.W)
							{
								message.e = GetAttachmentName(message, bodyInfo);
							}
						}
						string contentIds = "";
						string[] headerLines = StringUtil.Dy(StringUtil.Db(attachmentHeaders), false, "\n");
						bool inBlock = false;
						bool blockDone = false;
						// Blank lines separate header blocks; within each block only the first
						// Content-ID is used, taking the text between < and >. Ids are joined with
						// a semicolon and space, except one found on the last line, which gets no
						// separator.
						for (int lineIndex = 0; lineIndex < headerLines.Length; ++lineIndex)
						{
							string line = headerLines[lineIndex];
							if (StringUtil.DZ(line))
							{
								inBlock = false;
								blockDone = false;
							}
							else
							{
								if (!inBlock)
								{
									inBlock = true;
								}
							}
							if (!inBlock || blockDone)
							{
								continue;
							}
							string[] fields = StringUtil.Dy(line, false, ":");
							string fieldName = fields[0];
							string fieldValue = fields.Length > 1 ? fields[1] : "";
							string contentId = "";
							if (fieldName.Equals("Content-ID"))
							{
								contentId = TextHelper.v(fieldValue, fieldValue.IndexOf("<") + 1, fieldValue.IndexOf(">"));
								if (lineIndex != headerLines.Length - 1)
								{
									contentIds = contentIds + contentId + "; ";
								}
								else
								{
									contentIds += contentId;
								}
								blockDone = true;
							}
						}
						if (messages.q())
						{
							throw new ImapException("Error in IMAP.", "Id specified is not valid.");
						}
						MailMessage current = (MailMessage)messages.X(index);
						// The body text falls back to the full text when no separate text part was
						// fetched.
						current.w(new MessageBodyData(text, bodyText != null ? bodyText : text, headers, attachmentHeaders.ToString(), contentIds));
					}
					fetchingContent = false;
				}
				else
				{
					// Without content fetching only single-part attachment names are filled in,
					// using the same BodyInfo test.
					for (int index = 0; index < messages.n(); ++index)
					{
						MailMessage message = (MailMessage)messages.X(index);
						string bodyPartId = FindTextPartId(message, html);
						if (StringUtil.DZ(bodyPartId))
						{
							BodyInfo bodyInfo = BodyInfo.J(client);
							if (bodyInfo.W)
							{
								message.e = GetAttachmentName(message, bodyInfo);
							}
						}
					}
				}
				pageWisePush = StringUtil.Da(afg.aW("pagewisepush"), false);
				// Page-wise push keeps arrival order and marks the last message as final; the
				// default pushes in reverse and marks index 0 as final, and only the final message
				// carries messagesToList and the next page index in vector rows.
				if (pageWisePush)
				{
					for (int index = 0; index < messages.n(); ++index)
					{
						MailMessage current = (MailMessage)messages.X(index);
						PushMessage(current, index == messages.n() - 1);
						string[] description = new string[] { "Message id ", current.O, " (", current.P, ")" };
						this.y(current.P, string.Concat(description));
					}
				}
				else
				{
					for (int index = messages.n() - 1; index >= 0; --index)
					{
						MailMessage current = (MailMessage)messages.X(index);
						PushMessage(current, index == 0);
						string[] description = new string[] { "Message id ", current.O, " (", current.P, ")" };
						this.y(current.P, string.Concat(description));
					}
				}
			}
		}
		/// <summary>
		/// Writes the EML only when the folder and name are set; the target is checked to stay
		/// inside the folder before the directory is created, and an existing file is kept unless
		/// overwrite is set. The file holds the headers, a CRLF and then the bytes from client.y.
		/// </summary>
		private void SaveEml(string folder, string subfolder, string name, bool overwrite)
		{
			if (!(StringUtil.DZ(folder + subfolder) || StringUtil.DZ(name) || StringUtil.DZ(folder)))
			{
				EnsureInsideFolder(folder, folder + subfolder + name + ".eml");
				StringUtil.C(folder + subfolder);
				if (overwrite || !StringUtil.H(folder + subfolder + name + ".eml"))
				{
					ByteWriter writer = new ByteWriter();
					writer.F(StringUtil.tC(client.H() + "\r\n", "UTF-8"));
					writer.F(client.y());
					StringUtil.t(afg, writer.X(), folder + subfolder + name + ".eml");
				}
			}
		}
		/// <summary>
		/// Returns the id of the first part whose type matches the requested HTML or plain text, or
		/// an empty string when none matches.
		/// </summary>
		private static string FindTextPartId(MailMessage message, bool html)
		{
			string result = "";
			foreach (object item in message.p)
			{
				MessagePart part = (MessagePart)item;
				if ((html && StringUtil.Dy(part.M, "text/html")) || (!html && StringUtil.Dy(part.M, "text/plain")))
				{
					result = part.i;
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// bodyInfo.U is the preferred name; otherwise Gmail mode falls back to the Gmail message
		/// id with _1 appended and other modes to StringUtil.n().
		/// </summary>
		private string GetAttachmentName(MailMessage message, BodyInfo bodyInfo)
		{
			string name;
			if (gmailMode && !StringUtil.DZ(message.m))
			{
				name = StringUtil.Dn(bodyInfo.U, message.m + "_1");
			}
			else
			{
				name = StringUtil.Dn(bodyInfo.U, StringUtil.n());
			}
			return name;
		}
		/// <summary>
		/// Replaces forward and back slashes in the file name with underscores, so a name like
		/// a/b.pdf becomes a_b.pdf and stays in the target directory. Containment is checked before
		/// the directory is created and again after StringUtil.y picks the path when overwriting is
		/// off.
		/// </summary>
		private static string GetAttachmentPath(string folder, string subfolder, string fileName, bool overwrite)
		{
			string directory = folder + subfolder;
			string safeName = StringUtil.DQ(StringUtil.DQ(fileName, "/", "_"), "\\", "_");
			EnsureInsideFolder(folder, directory + safeName);
			StringUtil.C(directory);
			string path = directory + safeName;
			if (!overwrite)
			{
				try
				{
					path = StringUtil.y(safeName, directory);
				}
				catch (System.IO.IOException ex)
				{
					throw new ImapException("IOException", StringUtil.UE(ex));
				}
				EnsureInsideFolder(folder, path);
			}
			return path;
		}
		/// <summary>
		/// Both paths are made absolute and the base gets a trailing separator, so for a base of
		/// C:\out a path under C:\output fails the check instead of matching by prefix; the
		/// comparison ignores case.
		/// </summary>
		private static void EnsureInsideFolder(string folder, string path)
		{
			string basePath = System.IO.Path.GetFullPath(folder);
			if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
			{
				basePath += System.IO.Path.DirectorySeparatorChar;
			}
			string fullPath = System.IO.Path.GetFullPath(path);
			if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
			{
				throw new ImapException("IOException", "Path is outside of the target folder: " + path);
			}
		}
		/// <summary>
		/// Empty strings are stored as null. The first row records each column's index, and later
		/// rows rely on the same order of calls.
		/// </summary>
		private void AddColumn(bool firstRow, ObjectList row, string name, object value)
		{
			if (value is string && value.Equals(""))
			{
				value = null;
			}
			if (firstRow)
			{
				columnIndexes.w(name, row.n());
			}
			row.Add(value);
		}
		/// <summary>
		/// Emits one message either as a vector row with a fixed column list or as named context
		/// values; isLast decides whether the vector row carries messagesToList and nextpageindex.
		/// </summary>
		private void PushMessage(MailMessage message, bool isLast)
		{
			if (message != null)
			{
				string location = "";
				if (includeLocation)
				{
					location = client.g();
					// Surrounding quotes are removed from the mailbox name reported as the
					// location.
					if (location != null && location.Length >= 2 && location.StartsWith("\"") && location.EndsWith("\""))
					{
						location = TextHelper.v(location, 1, location.Length - 1);
					}
				}
				ObjectList parts = message.p;
				if (useVectorItems)
				{
					bool firstRow = false;
					if (columnIndexes == null)
					{
						firstRow = true;
						columnIndexes = new ParameterMap();
					}
					ObjectList row = new ObjectList();
					this.AddColumn(firstRow, row, "id", message.O);
					this.AddColumn(firstRow, row, "from", this.ExtractEmailAddresses(message.q));
					this.AddColumn(firstRow, row, "fullfrom", message.q);
					this.AddColumn(firstRow, row, "to", this.ExtractEmailAddresses(message.G));
					this.AddColumn(firstRow, row, "fullto", message.G);
					this.AddColumn(firstRow, row, "cc", this.ExtractEmailAddresses(message.l));
					this.AddColumn(firstRow, row, "fullcc", message.l);
					this.AddColumn(firstRow, row, "bcc", this.ExtractEmailAddresses(message.dmu));
					this.AddColumn(firstRow, row, "fullbcc", message.dmu);
					this.AddColumn(firstRow, row, "location", location);
					this.AddColumn(firstRow, row, "subject", message.P);
					this.AddColumn(firstRow, row, "date", message.b);
					this.AddColumn(firstRow, row, "size", message.g + "");
					this.AddColumn(firstRow, row, "flags", message.C);
					this.AddColumn(firstRow, row, "attachments", message.e);
					this.AddColumn(firstRow, row, "labels", message.x);
					this.AddColumn(firstRow, row, "threadid", message.f);
					this.AddColumn(firstRow, row, "msgid", message.m);
					this.AddColumn(firstRow, row, "headers", message.i.Y);
					this.AddColumn(firstRow, row, "attachmentheaders", message.i.X);
					this.AddColumn(firstRow, row, "contentids", message.i.r);
					this.AddColumn(firstRow, row, "messagebody", message.i.u);
					partContentTypes.J(0);
					partFileNames.J(0);
					partIds.J(0);
					partSizes.J(0);
					attachmentData.J(0);
					// Per-part values are joined with semicolons, so the five part columns list
					// their values in the same order.
					for (int index = 0; index < parts.n(); ++index)
					{
						MessagePart part = (MessagePart)parts.X(index);
						if (index > 0)
						{
							partContentTypes.Ra(";");
							partFileNames.Ra(";");
							partIds.Ra(";");
							partSizes.Ra(";");
							attachmentData.Ra(";");
						}
						partContentTypes.Ra(part.M);
						partFileNames.Ra(part.A);
						partIds.Ra(part.i);
						partSizes.Ra(part.g + "");
						attachmentData.Ra(part.n);
					}
					this.AddColumn(firstRow, row, "partcontenttypes", partContentTypes.ToString());
					this.AddColumn(firstRow, row, "partfilenames", partFileNames.ToString());
					this.AddColumn(firstRow, row, "partids", partIds.ToString());
					this.AddColumn(firstRow, row, "partsizes", partSizes.ToString());
					this.AddColumn(firstRow, row, "attachmentdata", attachmentData.ToString());
					this.AddColumn(firstRow, row, "messagestolist", isLast ? messagesToList : null);
					// nextpageindex is null on every row but the last, and on the last too when no
					// next page exists.
					this.AddColumn(firstRow, row, "nextpageindex", isLast ? nextPageIndex > -1 ? StringUtil.DI(nextPageIndex) : null : null);
					this.AddColumn(firstRow, row, "rss:title", "");
					afg.QD().RG(row);
					afg.QD().Rc(columnIndexes);
				}
				else
				{
					afg.Vl("id", message.O);
					afg.Vl("fromname", GetDisplayName(message.q));
					afg.Vl("fromemail", GetEmailAddress(message.q));
					afg.Vl("subject", message.P);
					afg.Vl("date", message.b);
					afg.Vl("size", message.g + "");
					afg.Vl("flags", message.C);
					afg.Vl("toname", message.Y);
					afg.Vl("toemail", message.W);
					afg.Vl("ccname", message.t);
					afg.Vl("ccemail", message.D);
					afg.Vl("attachments", message.e);
					if (!StringUtil.DZ(message.q))
					{
						afg.Vl("from", this.ExtractEmailAddresses(message.q));
						afg.Vl("fullfrom", message.q);
					}
					if (!StringUtil.DZ(message.G))
					{
						afg.Vl("to", this.ExtractEmailAddresses(message.G));
						afg.Vl("fullto", message.G);
					}
					if (!StringUtil.DZ(message.l))
					{
						afg.Vl("cc", this.ExtractEmailAddresses(message.l));
						afg.Vl("fullcc", message.l);
					}
					if (!StringUtil.DZ(message.dmu))
					{
						afg.Vl("bcc", this.ExtractEmailAddresses(message.dmu));
						afg.Vl("fullbcc", message.dmu);
					}
					if (includeLocation)
					{
						afg.Vl("location", location);
					}
					if (gmailMode)
					{
						if (showLabels)
						{
							afg.Vl("labels", message.x);
						}
						if (showThreadId)
						{
							afg.Vl("threadid", message.f);
						}
						if (showMsgId)
						{
							afg.Vl("msgid", message.m);
						}
					}
					else
					{
						if (includeMsgId)
						{
							afg.Vl("msgid", message.m);
						}
					}
					if (!StringUtil.DZ(message.i.Y))
					{
						afg.Vl("headers", message.i.Y);
					}
					if (!StringUtil.DZ(message.i.X))
					{
						afg.Vl("attachmentheaders", message.i.X);
					}
					if (!StringUtil.DZ(message.i.r))
					{
						afg.Vl("contentids", message.i.r);
					}
					if (!StringUtil.DZ(message.i.u))
					{
						afg.Vl("body", message.i.u);
					}
					if (!StringUtil.DZ(message.i.S))
					{
						afg.Vl("messagedisplaytext", message.i.S);
					}
					if (!StringUtil.DZ(messagesToList))
					{
						afg.Vl("messagestolist", messagesToList);
					}
					if (nextPageIndex > 0)
					{
						afg.Vl("nextpageindex", StringUtil.DI(nextPageIndex));
					}
					// Keys ending in # are written once per part, so each part adds one value to
					// every such output.
					for (int index = 0; index < parts.n(); ++index)
					{
						MessagePart part = (MessagePart)parts.X(index);
						afg.Vl("part:contenttype#", part.M);
						afg.Vl("part:filename#", part.A);
						afg.Vl("part:id#", part.i);
						afg.Vl("part:size#", part.g + "");
						afg.Vl("attachmentData#", part.n);
					}
				}
			}
		}
		/// <summary>
		/// Stores the name and value as a FolderEntry; the mailbox argument is not kept.
		/// </summary>
		public void AddFolderEntry(string mailbox, string name, string value)
		{
			FolderEntry entry = new FolderEntry(name, value);
			folders.Add(entry);
		}
		/// <summary>
		/// Collects mailbox names for ListMailboxes; the flags and delimiter arguments are dropped.
		/// </summary>
		public void AddMailboxName(string mailbox, string flags, string delimiter)
		{
			mailboxes.Add(mailbox);
		}
		/// <summary>
		/// Keeps an entry only outside content fetching and while messageIndex is below a positive
		/// maxItems; otherwise the id goes to skippedIds. messageIndex grows in both cases so it
		/// keeps matching the position in the fetch response.
		/// </summary>
		public void AddMessageEntry(string messageId, string subject, string messageDate, string from, string flags, long size)
		{
			if (!fetchingContent && (maxItems <= 0 || messageIndex < maxItems))
			{
				// The parts are copied because currentParts is cleared once the entry is built.
				ObjectList parts = new ObjectList();
				for (int index = 0; index < currentParts.n(); ++index)
				{
					parts.Add(currentParts.X(index));
				}
				string toNames = "";
				string toEmails = "";
				string ccNames = "";
				string ccEmails = "";
				string fullTo = "";
				string fullCc = "";
				string fullBcc = "";
				// Recipients with IC kind 0 feed the to strings, kind 1 the cc strings and kind 2
				// only fullBcc. Names and addresses are joined with commas, while full forms use
				// semicolons and quote the name when there is one, e.g. name Ann and address x
				// give "Ann" <x>.
				for (int index = 0; index < client.DP(); ++index)
				{
					if (!toNames.Equals("") && client.IC(index) == 0)
					{
						toNames += ", ";
					}
					if (!toEmails.Equals("") && client.IC(index) == 0)
					{
						toEmails += ", ";
					}
					if (!ccNames.Equals("") && client.IC(index) == 1)
					{
						ccNames += ", ";
					}
					if (!ccEmails.Equals("") && client.IC(index) == 1)
					{
						ccEmails += ", ";
					}
					if (client.IC(index) == 0)
					{
						toNames += client.Ir(index);
						toEmails += client.Ig(index);
					}
					else
					{
						if (client.IC(index) == 1)
						{
							ccNames += client.Ir(index);
							ccEmails += client.Ig(index);
						}
					}
					switch (client.IC(index))
					{
					case 0:
						if (fullTo.Length > 0)
						{
							fullTo += "; ";
						}
						if (client.Ir(index).Length > 0)
						{
							string previous = fullTo;
							string[] pieces = new string[] { previous, "\"", client.Ir(index), "\" <", client.Ig(index), ">" };
							fullTo = string.Concat(pieces);
						}
						else
						{
							fullTo += client.Ig(index);
						}
						break;
					case 1:
						if (fullCc.Length > 0)
						{
							fullCc += "; ";
						}
						if (client.Ir(index).Length > 0)
						{
							string previous = fullCc;
							string[] pieces = new string[] { previous, "\"", client.Ir(index), "\" <", client.Ig(index), ">" };
							fullCc = string.Concat(pieces);
						}
						else
						{
							fullCc += client.Ig(index);
						}
						break;
					case 2:
						if (fullBcc.Length > 0)
						{
							fullBcc += "; ";
						}
						if (client.Ir(index).Length > 0)
						{
							string previous = fullBcc;
							string[] pieces = new string[] { previous, "\"", client.Ir(index), "\" <", client.Ig(index), ">" };
							fullBcc = string.Concat(pieces);
						}
						else
						{
							fullBcc += client.Ig(index);
						}
						break;
					}
				}
				MailMessage entry = new MailMessage(messageId, subject, messageDate, from, flags, size, attachmentNames, parts, toNames, toEmails, ccNames, ccEmails, fullTo, fullCc, fullBcc);
				// showMsgId takes the id from GmailId at this message's index; without it,
				// includeMsgId takes client.C().
				if (showMsgId)
				{
					entry.r(client.IN("GmailId[" + messageIndex + "]"));
				}
				else
				{
					if (includeMsgId)
					{
						entry.r(client.C());
					}
				}
				if (showLabels)
				{
					entry.S(client.IN("GmailLabels[" + messageIndex + "]"));
				}
				if (showThreadId)
				{
					entry.X(client.IN("GmailThreadId[" + messageIndex + "]"));
				}
				messages.Add(entry);
				attachmentNames = "";
				currentParts.Clear();
				messageIndex++;
			}
			else
			{
				skippedIds.Add(messageId);
				messageIndex++;
			}
		}
		/// <summary>
		/// Moves the disposition ahead of the file name to fit AddPartInfo and drops the content
		/// id.
		/// </summary>
		public void AddMessagePart(string partId, long size, string contentType, string fileName, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition)
		{
			this.AddPartInfo(partId, size, contentType, contentDisposition, fileName, contentEncoding, parameters, multipartMode);
		}
		/// <summary>
		/// Records a part during a listing, or, when part matching is on, a part whose id or file
		/// name matches the request. File-named parts add their name to attachmentNames with
		/// semicolon separators, and unnamed parts with attachment disposition add their part id.
		/// </summary>
		public void AddPartInfo(string partId, long size, string contentType, string contentDisposition, string fileName, string contentEncoding, string parameters, string multipartMode)
		{
			if (collectingMessages || (!skipPartMatching && (TextHelper.C(partId, requestedPartId) || TextHelper.C(fileName, requestedFileName))))
			{
				requestedPartId = partId;
				// When splitting on the double-quote character yields more than one piece, the
				// second piece, lowercased, becomes the disposition.
				string[] dispositionParts = StringUtil.Db(contentDisposition, false, '"');
				if (dispositionParts.Length > 1)
				{
					contentDisposition = dispositionParts[1].ToLower();
				}
				MessagePart part = new MessagePart(partId, size, contentType, contentDisposition, fileName);
				currentParts.Add(part);
				if (fileName.Equals(""))
				{
					if (contentType.ToLower().Equals("text/plain") || contentType.ToLower().Equals("text/html"))
					{
						textPartId = partId;
					}
					if (contentDisposition.Equals("attachment"))
					{
						attachmentNames += partId;
					}
				}
				else
				{
					if (!attachmentNames.Equals(""))
					{
						attachmentNames += "; ";
					}
					attachmentNames += fileName;
					attachmentCount++;
				}
			}
		}
		/// <summary>
		/// Applies context settings to a new client: SSL mode, server, port, credentials, OAuth
		/// bearer token, a timeout defaulting to 60, firewall settings and raw internalconfig
		/// lines. SynchronizeEvents and SSLIncludeCertChain are set after the internalconfig lines.
		/// </summary>
		private static void ConfigureClient(CommandContext context, ImapClient imapClient)
		{
			imapClient.Is(GetSslStartMode(context));
			imapClient.z(context.aW("server"));
			imapClient.J((int)ParseHelper.b(context.aW("port")));
			imapClient.L(true);
			if (!StringUtil.DZ(context.aW("email")))
			{
				imapClient.Iw(context.aW("email"));
			}
			if (!StringUtil.DZ(context.aW("password")))
			{
				imapClient.Ia(context.aW("password"));
			}
			if (!StringUtil.DZ(context.aW("OAuthAccessToken")))
			{
				imapClient.IN("AuthorizationIdentity=Bearer " + context.aW("OAuthAccessToken"));
				imapClient.I(7);
			}
			imapClient.IB(StringUtil.DU(context.aW("timeout"), 60));
			if (!StringUtil.DZ(context.aW("firewall_server")))
			{
				imapClient.t();
				imapClient.C(context.aW("firewall_server"));
				// Firewall types none, tunnel, socks4 and socks5 map to codes 0 to 3; any other
				// value leaves the type unset.
				if (StringUtil.Dn(context.aW("firewall_type"), "").ToLower().Equals("none"))
				{
					imapClient.r(0);
				}
				else
				{
					if (StringUtil.Dn(context.aW("firewall_type"), "").ToLower().Equals("tunnel"))
					{
						imapClient.r(1);
					}
					else
					{
						if (StringUtil.Dn(context.aW("firewall_type"), "").ToLower().Equals("socks4"))
						{
							imapClient.r(2);
						}
						else
						{
							if (StringUtil.Dn(context.aW("firewall_type"), "").ToLower().Equals("socks5"))
							{
								imapClient.r(3);
							}
						}
					}
				}
				if (!StringUtil.DZ(context.aW("firewall_port")))
				{
					imapClient.X((int)ParseHelper.b(context.aW("firewall_port")));
				}
				if (!StringUtil.DZ(context.aW("firewall_user")))
				{
					imapClient.w(context.aW("firewall_user"));
				}
				if (!StringUtil.DZ(context.aW("firewall_password")))
				{
					imapClient.y(context.aW("firewall_password"));
				}
			}
			string recordFile = context.aW("recordtofile");
			if (!StringUtil.DZ(recordFile))
			{
				imapClient.IN("RecordToFile=\"" + recordFile + "\"");
			}
			if (context.ax("internalconfig") > 0)
			{
				int count = context.Ql().RY("internalconfig");
				for (int index = 0; index < count; ++index)
				{
					imapClient.IN(context.Vk("internalconfig", index));
				}
			}
			imapClient.IN("SynchronizeEvents=false");
			imapClient.IN("SSLIncludeCertChain=true");
			if (StringUtil.Da(context.aW("UseManagedSecurityAPI"), false))
			{
				imapClient.IN("UseManagedSecurityAPI=true");
			}
		}
		/// <summary>
		/// Port 993 forces code 1 whatever sslmode says. Otherwise explicit gives 2, implicit 1 and
		/// none 3, any other value 0, and a missing mode 3; for example port 143 with Explicit
		/// gives 2.
		/// </summary>
		private static int GetSslStartMode(CommandContext context)
		{
			string mode = context.aW("sslmode");
			string port = context.aW("port");
			int result;
			if (port != null && !port.Equals("") && port.Equals("993"))
			{
				result = 1;
			}
			else
			{
				if (mode != null)
				{
					if (mode.ToLower().Equals("explicit"))
					{
						result = 2;
					}
					else
					{
						if (mode.ToLower().Equals("implicit"))
						{
							result = 1;
						}
						else
						{
							if (mode.ToLower().Equals("none"))
							{
								result = 3;
							}
							else
							{
								result = 0;
							}
						}
					}
				}
				else
				{
					result = 3;
				}
			}
			return result;
		}
		/// <summary>
		/// This and the other empty IImapCallback members below do nothing, so those notifications
		/// are dropped.
		/// </summary>
		public void OnFetchResponse(string text, int index, string value)
		{
		}
		public void OnCount(int count)
		{
		}
		public void OnResponseCode(int code, string description)
		{
		}
		public void OnFlagsChanged(string name, string value)
		{
		}
		public void OnPermanentFlags(string flags, bool[] values)
		{
		}
		/// <summary>
		/// The direction is passed as the Log kind, so 0, 1 and 2 get the client, server and status
		/// prefixes.
		/// </summary>
		public void OnLogLine(int direction, string line)
		{
			Log(afg, direction, line);
		}
		public void OnResponseCode(int code)
		{
		}
		public void OnSearchResult(int index, long id, int count, string text)
		{
		}
	}
}
