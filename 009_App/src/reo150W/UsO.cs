/*
 * Runs mail operations for one settings object. Most public methods open a connection through
 * Connect, pass values from cpf.At to the object held in imap, write results through cpf.eV,
 * release the connection in a finally block and then call c with a summary. When keepalive is on,
 * connections live in a static pool keyed by server, port and credentials, guarded by poolLock,
 * and tracked in connectionsInUse so that an instance skips connections another instance already
 * holds. The public callbacks X, o, t, Yt and YK gather messages, parts, ACL entries and mailbox
 * names into instance lists that the operations read back after their calls on imap return. Fetch
 * state such as fetching, ignoreParts, textPartId and the paging fields is shared between these
 * methods, so the order in which they set it matters.
 */
using System;
using System.Collections.Generic;
using reo150W;

namespace reo150W
{
    internal class UsO : Ujz, FU
{
		/// <summary>
		/// Part wanted by L, taken from the "partid" setting; o overwrites it with the id of each
		/// part it records, so a part found by file name replaces it before L passes it to imap.gh.
		/// </summary>
		private String partId = null;
		/// <summary>
		/// Second filter o accepts outside a fetch; set from "partfilename" in L.
		/// </summary>
		private String partFileName = null;
		/// <summary>
		/// Id of the last recorded part that has no file name and a text/plain or text/html type;
		/// when not empty, G and D request it through imap.gh and prefer that content over the full
		/// body.
		/// </summary>
		private String textPartId = "";
		private String logFile = "";
		/// <summary>
		/// Comma-separated ids for the listing; ListMailboxMessages either takes it from the
		/// "messagestolist" setting or rebuilds it, and OutputMessage writes it back when not
		/// empty.
		/// </summary>
		private String messagesToList = "";
		/// <summary>
		/// ignoreParts stops o from recording parts outside a fetch; ignoreMessages makes X drop
		/// every message.
		/// </summary>
		private bool ignoreParts = false;
		private bool ignoreMessages = false;
		/// <summary>
		/// Counts every named part o records on this instance; G reports it under "attachments".
		/// </summary>
		private int attachmentCount = 0;
		/// <summary>
		/// Names of attachments seen since the last stored message, joined with "; "; X copies them
		/// onto the message and then empties the string.
		/// </summary>
		private String attachmentNames = "";
		private int startId = 0;
		/// <summary>
		/// maxItems caps how many messages X stores, counted by messageCount, which D resets; tp
		/// and ListMailboxMessages also use it as the listing limit, and a value of 0 or less means
		/// no cap.
		/// </summary>
		private int maxItems = 0;
		private int messageCount = 0;
		/// <summary>
		/// Shared by every instance; the pool and connectionsInUse are read and changed only inside
		/// lock (poolLock).
		/// </summary>
		private static UVj connectionPool = new UVj();
		/// <summary>
		/// Next page to request; -1 marks the last page, and OutputMessage writes it only when
		/// greater than zero.
		/// </summary>
		private int nextPageIndex = 0;
		private bool showLog = false;
		/// <summary>
		/// Set by tW for its duration so OutputMessage adds a "location" output.
		/// </summary>
		private bool includeLocation = false;
		/// <summary>
		/// True only around the main fetch calls; while it is set, o records every reported part
		/// regardless of ignoreParts or the part filters.
		/// </summary>
		private bool fetching = false;
		private UVW mailboxes = new UVW();
		private bool keepAlive = false;
		private bool gmailExtensions = false;
		private bool showLabels = false;
		private bool showThreadId = false;
		private bool showMsgId = false;
		private String currentMailbox = "";
		private UVW aclEntries = new UVW();
		private UVW messages = new UVW();
		private UVW parts = new UVW();
		private bool pageWisePush = false;
		private static object poolLock = new Object();
		/// <summary>
		/// Pooled connections currently held by some instance; AcquirePooledConnection skips these
		/// and ReleaseConnection removes its own entry when keepAlive is on.
		/// </summary>
		private static HashSet<Fq> connectionsInUse = new HashSet<Fq>();
		/// <summary>
		/// Connection for the running operation; set by Connect and cleared by ReleaseConnection.
		/// </summary>
		private Fq imap = null;
		/// <summary>
		/// sslStartMode, defaultServer and defaultPort are fallbacks that Connect and GetPoolKey
		/// use only when the matching setting is empty and the field differs from its initial
		/// value.
		/// </summary>
		private int sslStartMode = -1;
		private String defaultServer = "";
		private int defaultPort = -1;

		public UsO(UpG settings)
			: base()
		{
			cpf = settings;

			// showlog and keepalive are read once here, and only when UWT.Ph does not return true
			// for them; otherwise both stay false, and later changes to these settings do not
			// affect this instance.
			bool skip = UWT.Ph(settings.At("showlog"));
			if (!skip) {
				showLog = UBq.H(settings.At("showlog"));
			}

			skip = UWT.Ph(settings.At("keepalive"));
			if (!skip) {
				keepAlive = UBq.H(settings.At("keepalive"));
			}
		}

		/// <summary>
		/// Obtains imap, either from the pool under poolLock when keepAlive is on or as a new Fq
		/// built with this instance, then applies uidmode and the Gmail extension switch on every
		/// call. Configure and the server, port and SSL overrides run only when imap.N() returns
		/// false, so a pooled object for which it returns true is reused without being
		/// reconfigured. The operations below pair this with ReleaseConnection in a finally block;
		/// p does not.
		/// </summary>
		private void Connect()
		{
			String key;
			bool skip = !keepAlive;
			if (!skip) {
				key = GetPoolKey();
				lock (poolLock) {
					AcquirePooledConnection(key);
				}
			} else {
				imap = new Fq(this);
			}

			// uidmode is applied only when the setting is present; L and tp apply it again without
			// that check.
			skip = cpf.At("uidmode") == null;
			if (!skip) {
				imap.gD(UBq.H(cpf.At("uidmode")));
			}

			// "CheckGmailExtensions=false" is sent only while gmailExtensions is false, so a() has
			// to be called before the operation for the flag to count.
			skip = gmailExtensions;
			if (!skip) {
				imap.gn("CheckGmailExtensions=false");
			}

			skip = imap.N();
			if (!skip) {
				Configure(cpf, imap);

				// Each override runs only when the setting itself is empty, so an explicit
				// sslmode, server or port applied by Configure is kept.
				skip = !UWT.Ph(cpf.At("sslmode")) || sslStartMode == -1;
				if (!skip) {
					imap.gt(sslStartMode);
				}

				skip = !UWT.Ph(cpf.At("server")) || UWT.Ph(defaultServer);
				if (!skip) {
					imap.gg(defaultServer);
				}

				skip = !UWT.Ph(cpf.At("port")) || defaultPort == -1;
				if (!skip) {
					imap.gc(defaultPort);
				}

				// Vd runs last, after every property above has been applied.
				imap.Vd();
			}
		}

		/// <summary>
		/// Opens imap through Connect and leaves it held; there is no ReleaseConnection here, so
		/// with keepAlive the connection stays in connectionsInUse.
		/// </summary>
		public void p()
		{
			Connect();
		}

		/// <summary>
		/// Walks this instance's pool keys under poolLock and, for each entry whose "Idle" value
		/// passes UGd.y against "true" and that no instance holds, calls c(this), Ve,
		/// connectionPool.p and Dispose on it. Returns one "Disconnected: &lt;J()&gt; for user:
		/// &lt;VB()&gt; " piece per such entry, or an empty string when none qualified.
		/// </summary>
		public string c()
		{
			String key = GetPoolKey();
			String result = "";

			lock (poolLock) {
				String poolKey = key;
				int index = 1;
				while (connectionPool.ContainsKey(poolKey)) {
					Fq connection = (Fq)connectionPool.a(poolKey);
					String idle = connection.gn("Idle");
					bool busy = !UGd.y(idle, "true") || connectionsInUse.Contains(connection);
					if (!busy) {
						connection.c(this);
						connection.Ve();
						connectionPool.p(poolKey);
						String previous = result;
						String[] pieces = new String[6];
						pieces[0] = previous;
						pieces[1] = "Disconnected: ";
						pieces[2] = connection.J();
						pieces[3] = " for user: ";
						pieces[4] = connection.VB();
						pieces[5] = " ";
						result = String.Concat(pieces);
						connection.Dispose();
					}
					// Suffixes follow the key with no separator: for key K the probes are K, K1,
					// K2 and so on, stopping at the first one ContainsKey rejects.
					poolKey = key + index;
					index++;
				}
			}

			return result;
		}

		/// <summary>
		/// Called only under poolLock. Scans the same key sequence as c(); the first free entry
		/// (its "Idle" value passes UGd.y against "true" and it is not in connectionsInUse) becomes
		/// imap and is marked in use. Further free entries with the same key get Ve when N()
		/// returns true, then Dispose and connectionPool.p. If nothing free was found, a new
		/// connection goes under the first key ContainsKey rejected, for example K2 when K and K1
		/// both exist.
		/// </summary>
		private void AcquirePooledConnection(String key)
		{
			String poolKey = key;
			int index = 1;
			bool skip;
			while (connectionPool.ContainsKey(poolKey)) {
				Fq connection = (Fq)connectionPool.a(poolKey);
				String idle = connection.gn("Idle");
				skip = !UGd.y(idle, "true") || connectionsInUse.Contains(connection);
				if (!skip) {
					skip = !(imap == null);
					if (!skip) {
						imap = connection;
						connectionsInUse.Add(imap);
						imap.c(this);
					} else {
						skip = !connection.N();
						if (!skip) {
							connection.Ve();
						}
						connection.Dispose();
						connectionPool.p(poolKey);
					}
				}
				poolKey = key + index;
				index++;
			}
			skip = !(imap == null);
			if (!skip) {
				AddPooledConnection(poolKey);
			}
		}

		/// <summary>
		/// Builds the connection with this instance and registers it both in the pool and as in
		/// use; relies on the caller already holding poolLock.
		/// </summary>
		private void AddPooledConnection(String key)
		{
			imap = new Fq(this);
			connectionPool.D(key, imap);
			connectionsInUse.Add(imap);
		}

		/// <summary>
		/// Without keepAlive, calls Ve when imap.N() returns true; with keepAlive, only drops the
		/// in-use mark under poolLock so another instance can take the pooled entry. imap is
		/// cleared in both cases, so the next operation has to go through Connect again.
		/// </summary>
		private void ReleaseConnection()
		{
			bool skip = imap == null || keepAlive || !imap.N();
			if (!skip) {
				imap.Ve();
			}
			if (imap != null && keepAlive) {
				lock (poolLock) {
					connectionsInUse.Remove(imap);
				}
			}

			imap = null;
		}

		/// <summary>
		/// Builds the pool key from server, port, email, password and OAuth token, each replaced by
		/// "*" when empty; server and port first fall back to defaultServer and defaultPort. For
		/// server hostA, port 993, email u1, password pw and no token, builder.Qn receives hostA,
		/// &amp;, 993, &amp;, u1, &amp;, pw, &amp;, *, | in that order. Instances whose pieces
		/// agree get the same key and draw on the same pool entries.
		/// </summary>
		private String GetPoolKey()
		{
			UGi builder = new UGi();
			bool skip = UWT.Ph(cpf.At("server"));
			if (!skip) {
				builder.Qn(cpf.At("server"));
			} else {
				skip = UWT.Ph(defaultServer);
				if (!skip) {
					builder.Qn(defaultServer);
				} else {
					builder.Qn("*");
				}
			}

			builder.Qn("&");
			skip = UWT.Ph(cpf.At("port"));
			if (!skip) {
				builder.Qn(cpf.At("port"));
			} else {
				skip = defaultPort == -1;
				if (!skip) {
					builder.Qn(defaultPort);
				} else {
					builder.Qn("*");
				}
			}

			builder.Qn("&");
			skip = UWT.Ph(cpf.At("email"));
			if (!skip) {
				builder.Qn(cpf.At("email"));
			} else {
				builder.Qn("*");
			}

			builder.Qn("&");
			skip = UWT.Ph(cpf.At("password"));
			if (!skip) {
				builder.Qn(cpf.At("password"));
			} else {
				builder.Qn("*");
			}

			builder.Qn("&");
			skip = UWT.Ph(cpf.At("OAuthAccessToken"));
			if (!skip) {
				builder.Qn(cpf.At("OAuthAccessToken"));
			} else {
				builder.Qn("*");
			}

			builder.Qn("|");
			String key = builder.ToString();

			return key;
		}

		/// <summary>
		/// Keeps the text after the last / or \; when neither occurs LastIndexOfAny gives -1, so
		/// the whole name is kept. dir/sub\a.pdf gives a.pdf.
		/// </summary>
		private static String GetAttachmentFileName(String fileName)
		{
			String name = fileName.Substring(fileName.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
			return name;
		}

		/// <summary>
		/// An address without "&lt;" comes back unchanged; otherwise the text before the first
		/// "&lt;" goes through UGd.RX and then UWT.hX.
		/// </summary>
		private String GetDisplayName(String address)
		{
			String name, result;
			bool skip = address.IndexOf("<") < 0;
			if (!skip) {
				name = UGd.RX(address, 0, address.IndexOf("<"));
				name = UWT.hX(name);
				result = name;
			} else {
				result = address;
			}

			return result;
		}

		/// <summary>
		/// Does nothing unless showLog is on and settings is not null. Direction 0, 1 and 2 get the
		/// prefixes "Client: ", "Server: " and "Status: "; any other value gets none. With a
		/// "logfile" setting the line goes to the logger from UiF.f, skipped when that returns
		/// null; without one it goes to settings.eV under "log#". Exceptions while logging are
		/// swallowed so a logging failure does not end the operation.
		/// </summary>
		private void WriteLog(UpG settings, int direction, String text)
		{
			String prefix;
			UiF logger;
			bool skip = !showLog;
			if (!skip) {
				prefix = "";
				skip = !(direction == 0);
				if (!skip) {
					prefix = "Client: ";
				} else {
					skip = !(direction == 1);
					if (!skip) {
						prefix = "Server: ";
					} else {
						skip = !(direction == 2);
						if (!skip) {
							prefix = "Status: ";
						}
					}
				}

				try {
					skip = settings == null;
					if (!skip) {
						// logFile is reread on each call, so a changed setting takes effect on the
						// next line logged.
						logFile = settings.At("logfile");

						skip = UWT.Ph(logFile);
						if (!skip) {
							logger = UiF.f(logFile);
							skip = logger == null;
							if (!skip) {
								UiF target = logger;
								int level = -1;
								String format = "{0}{1}";
								String[] values = new String[2];
								values[0] = prefix;
								values[1] = text;
								target.U(level, format, values);
							}
						} else {
							settings.eV("log#", prefix + text);
						}
					}
				} catch (System.Exception) {
				}
			}

			return;
		}

		/// <summary>
		/// Returns the address unchanged when it has no "&lt;"; otherwise the text after the first
		/// "&lt;" goes through UGd.r and then UGd.RX with its length minus one. G and OutputMessage
		/// use the result for "fromemail".
		/// </summary>
		public String i(String address)
		{
			String result;
			bool skip = address.IndexOf("<") < 0;
			if (!skip) {
				address = UGd.r(address, address.IndexOf("<") + 1);
				address = UGd.RX(address, 0, address.Length - 1);
			}

			result = address;
			return result;
		}

		/// <summary>
		/// Passes the quoted mailbox to imap.W, then calls QN, ga with the id setting and gl with
		/// the flags setting. Any failure is rethrown as UWG, ReleaseConnection runs either way,
		/// and "success" and the c summary are produced only when every call returned.
		/// </summary>
		public void S()
		{
			try {
				try {
					Connect();

					imap.W("\"" + cpf.At("mailbox") + "\"");
					imap.QN();
					imap.ga(cpf.At("id"));
					imap.gl(cpf.At("flags"));

					cpf.eV("success", "true");
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			c("Message flags added correctly.", null);

			return;
		}

		/// <summary>
		/// Same sequence as S with QV called between ga and gl.
		/// </summary>
		public void v()
		{
			try {
				try {
					Connect();

					imap.W("\"" + cpf.At("mailbox") + "\"");
					imap.QN();
					imap.ga(cpf.At("id"));
					imap.QV();
					imap.gl(cpf.At("flags"));

					cpf.eV("success", "true");
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			c("Message flags set correctly.", null);

			return;
		}

		/// <summary>
		/// Same as v but calls QQ and passes the labels setting to gJ.
		/// </summary>
		public void W()
		{
			try {
				try {
					Connect();

					imap.W("\"" + cpf.At("mailbox") + "\"");
					imap.QN();
					imap.ga(cpf.At("id"));
					imap.QQ();
					imap.gJ(cpf.At("labels"));

					cpf.eV("success", "true");
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			c("Message labels set correctly.", null);

			return;
		}

		/// <summary>
		/// Sets gmailExtensions, which Connect, G, D and OutputMessage read, so it takes effect
		/// only for operations started afterwards.
		/// </summary>
		public void a(bool enabled)
		{
			gmailExtensions = enabled;
			return;
		}

		/// <summary>
		/// Passes the quoted mailbox to imap.W and calls VX.
		/// </summary>
		public void f()
		{
			try {
				try {
					Connect();

					imap.W("\"" + cpf.At("mailbox") + "\"");
					imap.VX();

					cpf.eV("success", "true");
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			c("Mailbox created successfully.", null);

			return;
		}

		/// <summary>
		/// After ga with the ids, calls VU; Vo follows only when the purge setting converts to true
		/// through UBq.H.
		/// </summary>
		public void J()
		{
			try {
				try {
					Connect();

					imap.W("\"" + cpf.At("mailbox") + "\"");
					imap.QN();
					imap.ga(cpf.At("id"));
					imap.VU();
					bool skip = !UBq.H(cpf.At("purge"));
					if (!skip) {
						imap.Vo();
					}

					cpf.eV("success", "true");
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			c("Message Successfully Deleted", null);

			return;
		}

		/// <summary>
		/// Passes the quoted mailbox to imap.W and calls Vy.
		/// </summary>
		public void q()
		{
			try {
				try {
					Connect();

					imap.W("\"" + cpf.At("mailbox") + "\"");
					imap.Vy();

					cpf.eV("success", "true");
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			c("Mailbox deleted successfully.", null);

			return;
		}

		/// <summary>
		/// Calls Vp and then gM with the user setting.
		/// </summary>
		public void M()
		{
			try {
				try {
					Connect();

					imap.W("\"" + cpf.At("mailbox") + "\"");
					imap.Vp();
					imap.gM(cpf.At("user"));

					cpf.eV("success", "true");
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			c("Mailbox ACL changed.", null);

			return;
		}

		/// <summary>
		/// Clears aclEntries before imap.Vf, so only entries Yt adds after that point are reported.
		/// The output loop runs after the finally block, once per entry: user and rights go to
		/// cpf.eV and c is called with a per-user line. No entries means no output and no c call.
		/// </summary>
		public void r()
		{
			try {
				try {
					Connect();

					imap.W("\"" + cpf.At("mailbox") + "\"");
					imap.Vp();

					aclEntries.Clear();
					imap.Vf();
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			int index = 0;
			while (index < aclEntries.v()) {
				UsU entry = (UsU)aclEntries.S(index);
				cpf.eV("user", entry.q);
				cpf.eV("rights", entry.p);
				c("The listing of access rights for user " + entry.q + ".", null);
				index++;
			}

			return;
		}

		/// <summary>
		/// Unlike most operations, the mailbox goes to imap.W without added quotes. The "mailbox"
		/// output is imap.S(), while c is given the setting itself.
		/// </summary>
		public void E()
		{
			try {
				try {
					Connect();

					imap.W(cpf.At("mailbox"));
					imap.QN();

					cpf.eV("mailbox", imap.S());
					cpf.eV("messagecount", "" + imap.y());
					cpf.eV("unreadmessagecount", "" + imap.VK());
					cpf.eV("mailboxflags", imap.M());
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			c(cpf.At("mailbox"), null);

			return;
		}

		/// <summary>
		/// Fetches one message by id and writes its headers, sender, recipients, date, size,
		/// subject, flags, body, attachment count and parts. ignoreMessages makes X store nothing
		/// here, and ignoreParts limits o to recording parts while fetching is set.
		/// </summary>
		public void G()
		{
			String subject = "";
			try {
				try {
					Connect();

					imap.r(true);

					imap.W("\"" + cpf.At("mailbox") + "\"");
					ignoreParts = true;
					ignoreMessages = true;

					imap.Vp();
					imap.ga(cpf.At("id"));

					// With extensions on, labels and thread id each get their own FetchOption
					// string and VI call, and FetchOption=FULL is set again before the main fetch;
					// currentMailbox keeps imap.S() when labels are requested.
					bool skip = !gmailExtensions;
					if (!skip) {
						showLabels = UWT.L(cpf.At("showlabels"), false);
						showThreadId = UWT.L(cpf.At("showthreadid"), false);

						skip = !showLabels;
						if (!skip) {
							currentMailbox = imap.S();

							imap.gn("FetchOption=(X-GM-LABELS)");
							imap.VI();
						}

						skip = !showThreadId;
						if (!skip) {
							imap.gn("FetchOption=(X-GM-THRID)");
							imap.VI();
						}

						imap.gn("FetchOption=FULL");
					}

					// fetching brackets the main VI call so that o records every part reported
					// during it.
					fetching = true;
					imap.VI();
					fetching = false;

					// Only with extensions on does a VN() of 0 count as no message found.
					skip = !gmailExtensions || imap.VN() != 0;
					if (!skip) {
						throw new UWG("No mail found. Please specify a valid id and try again.");
					}

					imap.Vt();
					imap.VA();
					cpf.eV("id", cpf.At("id"));
					cpf.eV("headers", imap.VQ());
					cpf.eV("fromname", GetDisplayName(imap.Vw()));
					cpf.eV("fromemail", i(imap.Vw()));

					// First pass: comma-terminated lists of addresses and names for kind 0 and
					// kind 1 entries; kind 2 and other kinds are skipped here, and the final comma
					// is trimmed further down.
					String toEmails = "";
					String toNames = "";
					String ccEmails = "";
					String ccNames = "";
					int index = 0;
					while (index < imap.VC()) {
						int kind = imap.gq(index);
						switch (kind) {
							case 0:
								toEmails = toEmails + imap.gs(index) + ",";
								toNames = toNames + imap.ge(index) + ",";
								break;
							case 1:
								ccEmails = ccEmails + imap.gs(index) + ",";
								ccNames = ccNames + imap.ge(index) + ",";
								break;
							default:
								break;
						}

						index++;
					}

					// Second pass builds display lists joined by "; ": an entry with a name
					// becomes "Name" <address>, one without a name is just the address. For
					// entries (kind 0, Ann, ann1) and (kind 0, no name, bob2), toList ends as
					// "Ann" <ann1>; bob2. Kind 2 entries go only into bccList.
					String toList = "";
					String ccList = "";
					String bccList = "";
					index = 0;
					while (index < imap.VC()) {
						int kind = imap.gq(index);
						switch (kind) {
							case 0:
								skip = toList.Length <= 0;
								if (!skip) {
									toList += "; ";
								}

								skip = imap.ge(index).Length <= 0;
								if (!skip) {
									String previous = toList;
									String[] pieces = new String[6];
									pieces[0] = previous;
									pieces[1] = "\"";
									pieces[2] = imap.ge(index);
									pieces[3] = "\" <";
									pieces[4] = imap.gs(index);
									pieces[5] = ">";
									toList = String.Concat(pieces);
								} else {
									toList += imap.gs(index);
								}

								break;
							case 1:
								skip = ccList.Length <= 0;
								if (!skip) {
									ccList += "; ";
								}

								skip = imap.ge(index).Length <= 0;
								if (!skip) {
									String previous = ccList;
									String[] pieces = new String[6];
									pieces[0] = previous;
									pieces[1] = "\"";
									pieces[2] = imap.ge(index);
									pieces[3] = "\" <";
									pieces[4] = imap.gs(index);
									pieces[5] = ">";
									ccList = String.Concat(pieces);
								} else {
									ccList += imap.gs(index);
								}

								break;
							case 2:
								skip = bccList.Length <= 0;
								if (!skip) {
									bccList += "; ";
								}

								skip = imap.ge(index).Length <= 0;
								if (!skip) {
									String previous = bccList;
									String[] pieces = new String[6];
									pieces[0] = previous;
									pieces[1] = "\"";
									pieces[2] = imap.ge(index);
									pieces[3] = "\" <";
									pieces[4] = imap.gs(index);
									pieces[5] = ">";
									bccList = String.Concat(pieces);
								} else {
									bccList += imap.gs(index);
								}

								break;
							default:
								break;
						}

						index++;
					}

					skip = UWT.Ph(imap.Vw());
					if (!skip) {
						cpf.eV("from", imap.Vw());
					}

					skip = UWT.Ph(toList);
					if (!skip) {
						cpf.eV("to", toList);
					}

					skip = UWT.Ph(ccList);
					if (!skip) {
						cpf.eV("cc", ccList);
					}

					skip = UWT.Ph(bccList);
					if (!skip) {
						cpf.eV("bcc", bccList);
					}

					// Trimming runs only on non-empty strings, so a message with no to or cc
					// entries writes empty toemail, toname, ccemail and ccname values.
					skip = toEmails.Length <= 0;
					if (!skip) {
						toEmails = UGd.RX(toEmails, 0, toEmails.Length - 1);
					}

					skip = toNames.Length <= 0;
					if (!skip) {
						toNames = UGd.RX(toNames, 0, toNames.Length - 1);
					}

					cpf.eV("toemail", toEmails);
					cpf.eV("toname", toNames);

					skip = ccEmails.Length <= 0;
					if (!skip) {
						ccEmails = UGd.RX(ccEmails, 0, ccEmails.Length - 1);
					}

					skip = ccNames.Length <= 0;
					if (!skip) {
						ccNames = UGd.RX(ccNames, 0, ccNames.Length - 1);
					}

					cpf.eV("ccemail", ccEmails);
					cpf.eV("ccname", ccNames);
					cpf.eV("date", imap.p());
					cpf.eV("size", "" + imap.VL());
					cpf.eV("subject", imap.VS());
					subject = imap.VS();
					cpf.eV("flags", imap.f());
					// With no textPartId the whole VM() value is the body; otherwise the text part
					// is requested through gh and used unless VM() then returns empty, in which
					// case the full body saved before gh is kept.
					skip = !textPartId.Equals("");
					if (!skip) {
						cpf.eV("body", imap.VM());
					} else {
						String fullBody = imap.VM();
						ignoreParts = true;
						imap.gh(textPartId);

						skip = imap.VM().Equals("");
						if (!skip) {
							cpf.eV("body", imap.VM());
						} else {
							cpf.eV("body", fullBody);
						}
					}

					// attachmentCount is not reset here, so it includes every named part o has
					// recorded since this instance was built.
					cpf.eV("attachments", "" + attachmentCount);

					skip = !gmailExtensions;
					if (!skip) {
						skip = !showLabels;
						if (!skip) {
							cpf.eV("labels", imap.Vg());
						}

						skip = !showThreadId;
						if (!skip) {
							cpf.eV("threadid", imap.Vh());
						}

						skip = !showThreadId;
						if (!skip) {
							cpf.eV("msgid", imap.VV());
						}
					}

					// Each recorded part is written under the four part:...# keys, one set per
					// part.
					index = 0;
					while (index < parts.v()) {
						UsL part = (UsL)parts.S(index);
						cpf.eV("part:contenttype#", part.u);
						cpf.eV("part:filename#", part.v);
						cpf.eV("part:id#", part.x);
						cpf.eV("part:size#", "" + part.cqh);
						index++;
					}
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			// The title is the subject; for id 7 and subject Hi the description reads Message id 7
			// (Hi).
			String title = subject;
			String[] titlePieces = new String[5];
			titlePieces[0] = "Message id ";
			titlePieces[1] = cpf.At("id");
			titlePieces[2] = " (";
			titlePieces[3] = subject;
			titlePieces[4] = ").";
			String description = String.Concat(titlePieces);

			c(title, description);

			return;
		}

		/// <summary>
		/// Fetches one part named by partid or partfilename, at least one of which must be
		/// non-empty. ignoreParts = false lets o record a part outside the fetch window when UGd.y
		/// matches its id against partId or its file name against partFileName, and o then copies
		/// the matched id into partId, so a match by file name decides which id reaches imap.gh.
		/// </summary>
		public void L()
		{
			try {
				try {
					Connect();

					partId = cpf.At("partid");
					partFileName = cpf.At("partfilename");

					bool skip = !UWT.Ph(partId) || !UWT.Ph(partFileName);
					if (!skip) {
						throw new UWG("Either partid or partfilename must be defined.");
					}

					ignoreParts = false;

					imap.r(true);

					imap.gD(UBq.H(cpf.At("uidmode")));

					imap.W("\"" + cpf.At("mailbox") + "\"");
					imap.QN();
					imap.ga(cpf.At("id"));

					// messages is cleared before VI so the exactly-one check counts only this
					// fetch; when X stores a single message its summary is written before the part
					// content.
					messages.Clear();
					imap.VI();
					skip = !(messages.v() == 1);
					if (!skip) {
						OutputMessage((Usq)messages.S(0));
					}

					// With a localfile setting, imap.f gets the path before gh is called, and
					// "content" reports the path itself instead of VM().
					skip = UWT.Ph(cpf.At("localfile"));
					if (!skip) {
						imap.f(cpf.At("localfile"));
					}

					imap.gh(partId);

					skip = UWT.Ph(cpf.At("localfile"));
					if (!skip) {
						cpf.eV("content", cpf.At("localfile"));
					} else {
						cpf.eV("content", imap.VM());
					}
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			c("Message Part " + cpf.At("partid"), "Message part " + cpf.At("partid"));

			return;
		}

		/// <summary>
		/// Lists mailboxes: mailboxes is replaced with a fresh list before VZ (subscribedonly true)
		/// or VR, and YK appends each reported name. For each name, unless outputMailboxOnly is
		/// true, it is passed to imap.W with QN and its counts and flags are written; a failure
		/// there is swallowed, so c is still called for that mailbox. The loop sits outside the UWG
		/// wrapper, so exceptions from c pass through unwrapped while ReleaseConnection still runs.
		/// </summary>
		public void tU()
		{
			bool skip;
			try {
				try {
					Connect();

					mailboxes = new UVW();
					imap.W(cpf.At(""));

					skip = !UBq.H(cpf.At("subscribedonly"));
					if (!skip) {
						imap.VZ();
					} else {
						imap.VR();
					}
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}

				int index = 0;
				while (index < mailboxes.v()) {
					String mailbox = (String)mailboxes.S(index);
					cpf.eV("mailbox", mailbox);

					bool mailboxOnly = UWT.L(cpf.At("outputMailboxOnly"), false);
					skip = mailboxOnly;
					if (!skip) {
						try {
							imap.W(mailbox);
							imap.QN();
							cpf.eV("messages", "" + imap.y());
							cpf.eV("recent", "" + imap.VK());
							cpf.eV("flags", imap.M());
						} catch (System.Exception) {
						}
					}

					c(mailbox, null);
					index++;
				}
			} finally {
				ReleaseConnection();
			}

			return;
		}

		/// <summary>
		/// Lists the newest messages as a descending id range and passes it to D. maxItems becomes
		/// imap.y() when it is 0 or less or larger than y(). With itemsperpage p above zero and
		/// startpageindex s, the range starts at y() minus s times p and holds p ids, or maxItems
		/// minus s times p on the last page, where nextPageIndex becomes -1.
		/// </summary>
		public void tp()
		{
			try {
				try {
					Connect();

					bool uidMode = UBq.H(cpf.At("uidmode"));

					bool skip = UWT.Ph(cpf.At("startid"));
					if (!skip) {
						startId = UWT.v(cpf, "startid", "_imap:listmessages");
					}

					skip = UWT.Ph(cpf.At("maxitems"));
					if (!skip) {
						maxItems = UWT.v(cpf, "maxitems", "_imap:listmessages");
					}

					imap.gD(uidMode);
					imap.gb(cpf.At("sortcriteria"));
					imap.W("\"" + cpf.At("mailbox") + "\"");
					imap.QN();

					int offset = 0;
					int count;
					skip = maxItems > 0;
					if (!skip) {
						maxItems = imap.y();
					} else {
						skip = maxItems <= imap.y();
						if (!skip) {
							maxItems = imap.y();
						}
					}

					// Example with y() 25, no maxitems and p 10: s 1 gives offset 10, startId 15,
					// ten ids 15 down to 6 and nextPageIndex 2; s 2 gives offset 20, startId 5 and
					// count 5, since 20 + 10 is not below 25, with nextPageIndex -1. Page s 3
					// gives startId -5 and an empty list.
					skip = UWT.Ph(cpf.At("itemsperpage")) || !(UWT.PX(cpf.At("itemsperpage")) > 0);
					if (!skip) {
						skip = UWT.Ph(cpf.At("startpageindex"));
						if (!skip) {
							offset = UWT.PX(cpf.At("startpageindex")) * UWT.PX(cpf.At("itemsperpage"));
							startId = imap.y() - offset;
							nextPageIndex = UWT.PX(cpf.At("startpageindex")) + 1;
						} else {
							startId = imap.y();
							nextPageIndex = 1;
						}

						skip = offset + UWT.PX(cpf.At("itemsperpage")) < maxItems;
						if (!skip) {
							count = maxItems - offset;
							nextPageIndex = -1;
						} else {
							count = UWT.PX(cpf.At("itemsperpage"));
						}
					} else {
						// Without paging the range starts at y() and covers maxItems ids, with no
						// next page.
						startId = imap.y();
						nextPageIndex = -1;
						count = maxItems;
					}

					String list = "";
					String separator = "";
					int id = startId;
					int added = 0;
					// Ids count down from startId and stop at 1, so no id below 1 is listed; an
					// empty list reaches D, which then skips the fetch.
					while ((id > 0 && added < count)) {
						list += separator;
						list += id;
						separator = ",";
						id--;
						added++;
					}

					D(list);
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			return;
		}

		/// <summary>
		/// ga takes the ids in the source mailbox, then the quoted destination is passed to imap.W
		/// just before Qw.
		/// </summary>
		public void tc()
		{
			try {
				try {
					Connect();

					imap.W("\"" + cpf.At("mailbox") + "\"");
					imap.QN();
					imap.ga(cpf.At("id"));
					imap.W("\"" + cpf.At("destination") + "\"");
					imap.Qw();

					cpf.eV("success", "true");
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			c("Message(s) moved successfully.", null);

			return;
		}

		/// <summary>
		/// Calls Vo after QN without passing any ids through ga.
		/// </summary>
		public void tx()
		{
			try {
				try {
					Connect();

					imap.W("\"" + cpf.At("mailbox") + "\"");
					imap.QN();
					imap.Vo();

					cpf.eV("success", "true");
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			c("Successfully purged mailbox " + cpf.At("mailbox"), null);

			return;
		}

		/// <summary>
		/// Stores a message: flags go to imap.go, then either the raw "data" setting is passed to
		/// gr as it is, or a message is built from the importance, priority, sensitivity, address,
		/// subject, text, html and attachment settings; VJ runs in both cases.
		/// </summary>
		public void tN()
		{
			try {
				try {
					Connect();

					imap.W("\"" + cpf.At("mailbox") + "\"");
					imap.QN();
					imap.go(cpf.At("flags"));

					String headers, body;
					FT message;
					String importance, priority, sensitivity, cc, text, html;
					int attachmentTotal;
					URs[] mimeParts, alternatives;
					Fd htmlConverter;
					URs plainPart, htmlPart;
					URj encoded;
					URs bodyPart;
					int partIndex, attachmentIndex;
					URs attachmentPart;
					bool skip = UWT.Ph(cpf.At("data"));
					if (!skip) {
						imap.gr(cpf.At("data"));
					} else {
						headers = "";
						body = "";
						message = new FT();

						// Importance, priority and sensitivity each map four lowercase names to 0
						// to 3; any other value leaves that property unset on message.
						importance = cpf.At("importance").ToLower();
						skip = !importance.Equals("unspecified");
						if (!skip) {
							message.N(0);
						} else {
							skip = !importance.Equals("high");
							if (!skip) {
								message.N(1);
							} else {
								skip = !importance.Equals("normal");
								if (!skip) {
									message.N(2);
								} else {
									skip = !importance.Equals("low");
									if (!skip) {
										message.N(3);
									}
								}
							}
						}

						priority = cpf.At("priority").ToLower();
						skip = !priority.Equals("unspecified");
						if (!skip) {
							message.f(0);
						} else {
							skip = !priority.Equals("normal");
							if (!skip) {
								message.f(1);
							} else {
								skip = !priority.Equals("urgent");
								if (!skip) {
									message.f(2);
								} else {
									skip = !priority.Equals("nonurgent");
									if (!skip) {
										message.f(3);
									}
								}
							}
						}

						sensitivity = cpf.At("sensitivity").ToLower();
						skip = !sensitivity.Equals("unspecified");
						if (!skip) {
							message.O(0);
						} else {
							skip = !sensitivity.Equals("personal");
							if (!skip) {
								message.O(1);
							} else {
								skip = !sensitivity.Equals("private");
								if (!skip) {
									message.O(2);
								} else {
									skip = !sensitivity.Equals("companyconfidential");
									if (!skip) {
										message.O(3);
									}
								}
							}
						}

						cc = cpf.At("cc");
						skip = UWT.Ph(cc);
						if (!skip) {
							message.q(cc);
						}

						skip = UWT.Ph(cpf.At("from"));
						if (!skip) {
							message.p(cpf.At("from"));
						}

						skip = UWT.Ph(cpf.At("to"));
						if (!skip) {
							message.B(cpf.At("to"));
						}

						skip = UWT.Ph(cpf.At("subject"));
						if (!skip) {
							message.H(cpf.At("subject"));
						}

						headers = message.k();

						// Bcc is appended as an extra header line after the message.k() output.
						skip = UWT.Ph(cpf.At("bcc"));
						if (!skip) {
							headers = headers + "Bcc: " + cpf.At("bcc") + "\r\n";
						}

						text = cpf.At("text");
						html = cpf.At("html");
						attachmentTotal = cpf.AX("attachment");
						mimeParts = null;
						// Three body layouts: with html, a multipart/alternative of a plain
						// version made by Fd plus the html; without html but with attachments and
						// text, a text/plain first part; otherwise the text is the body as it is.
						// With html and no attachments, the alternative's headers join the message
						// headers and the body gets a MIME preamble.
						skip = UWT.Ph(html);
						if (!skip) {
							alternatives = new URs[2];

							htmlConverter = new Fd();
							htmlConverter.T(html);
							plainPart = alternatives[0] = new URs();
							plainPart.W(UWT.dX(htmlConverter.q(), "utf-8"));
							plainPart.G("text/plain");
							plainPart.H(1);
							plainPart.E("charset=\"UTF-8\"");

							htmlPart = alternatives[1] = new URs();
							htmlPart.W(UWT.dX(html, "utf-8"));
							htmlPart.G("text/html");
							htmlPart.H(1);
							htmlPart.E("charset=\"UTF-8\"");

							encoded = URF.S(alternatives, "multipart/alternative");
							// Slot 0 holds the body and the remaining slots the attachments; with
							// 2 attachments the array has 3 entries.
							mimeParts = new URs[attachmentTotal + 1];
							bodyPart = mimeParts[0] = new URs();

							skip = attachmentTotal <= 0;
							if (!skip) {
								bodyPart.W(encoded.L());
								bodyPart.H(4);
								bodyPart.k(encoded.M());
							} else {
								headers = headers + encoded.M();
								body = "This is a message encoded in MIME format.\r\n\r\n" + UWT.da(encoded.L(), "utf-8");
							}
						} else {
							// With attachments but empty text no body part is made, so mimeParts
							// stays null and every slot goes to an attachment.
							skip = attachmentTotal <= 0 || UWT.Ph(text);
							if (!skip) {
								mimeParts = new URs[attachmentTotal + 1];
								bodyPart = mimeParts[0] = new URs();

								bodyPart.W(UWT.dX(text, "utf-8"));
								bodyPart.G("text/plain");
								bodyPart.H(1);
								bodyPart.E("charset=\"UTF-8\"");
							} else {
								body = text;
							}
						}

						skip = attachmentTotal <= 0;
						if (!skip) {
							partIndex = 0;
							// Attachment slots start at 1 when a body part took slot 0, else at 0;
							// attachmentIndex still counts from 0, so attachment k lands in slot k
							// or k + 1.
							skip = !(mimeParts == null);
							if (!skip) {
								mimeParts = new URs[attachmentTotal];
							} else {
								partIndex = 1;
							}

							attachmentIndex = 0;
							while (partIndex < mimeParts.Length) {
								attachmentPart = mimeParts[partIndex] = new URs();

								attachmentPart.a(cpf.eI("attachment", attachmentIndex));
								attachmentPart.O(UWT.O(cpf, cpf.eI("attachment", attachmentIndex)));
								attachmentPart.J(UWT.O(cpf, cpf.eI("attachment", attachmentIndex)));
								attachmentPart.S("attachment");

								partIndex++;
								attachmentIndex++;
							}

							encoded = URF.U(mimeParts);
							headers = headers + encoded.M();
							body = UWT.da(encoded.L(), "utf-8");
						}

						// Headers and body are joined with "\r\n\r\n" for every built message.
						imap.gr(headers + "\r\n\r\n" + body);
					}

					imap.VJ();

					cpf.eV("success", "true");
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			c("Message successfully put to " + cpf.At("mailbox"), null);

			return;
		}

		/// <summary>
		/// Like S, but the flags go to go and QC runs after them.
		/// </summary>
		public void tS()
		{
			try {
				try {
					Connect();

					imap.W("\"" + cpf.At("mailbox") + "\"");
					imap.QN();
					imap.ga(cpf.At("id"));
					imap.go(cpf.At("flags"));
					imap.QC();

					cpf.eV("success", "true");
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			c("Message flags removed correctly.", null);

			return;
		}

		/// <summary>
		/// Passes the quoted mailbox to imap.W and the newname setting to gf.
		/// </summary>
		public void tv()
		{
			try {
				try {
					Connect();

					imap.W("\"" + cpf.At("mailbox") + "\"");
					imap.gf(cpf.At("newname"));

					cpf.eV("success", "true");
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			c("Mailbox renamed successfully.", null);

			return;
		}

		/// <summary>
		/// Searches one mailbox or, when the setting ends in ".*" or UGd.y matches it against "*",
		/// every mailbox the pattern lists. includeLocation is on for the whole call so each output
		/// row carries a location, and finally switches it off even when listing throws. The
		/// listing runs outside the inner catch, so its exceptions are not wrapped a second time.
		/// </summary>
		public void tW()
		{
			String mailbox = cpf.At("mailbox");
			try {
				try {
					Connect();

					includeLocation = true;

					imap.W(mailbox);
					imap.QN();
					imap.gb(cpf.At("sortcriteria"));
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}

				bool single = !mailbox.EndsWith(".*") && !UGd.y(mailbox, "*");
				if (!single) {
					ListMatchingMailboxes(imap, mailbox);
				} else {
					ListMailboxMessages(imap.S());
				}
			} finally {
				includeLocation = false;
				ReleaseConnection();
			}

			return;
		}

		/// <summary>
		/// Passes the quoted pattern to W and calls VR; for a pattern ending in ".*" it first lists
		/// UGd.RX(pattern, 0, Length - 2), then lists connection.U(index) for each index below
		/// connection.B().
		/// </summary>
		private void ListMatchingMailboxes(Fq connection, String pattern)
		{
			connection.W("\"" + pattern + "\"");
			connection.VR();

			int index;
			bool skip = !pattern.EndsWith(".*");
			if (!skip) {
				ListMailboxMessages(UGd.RX(pattern, 0, pattern.Length - 2));
			}

			index = 0;
			while (index < connection.B()) {
				ListMailboxMessages(connection.U(index));
				index++;
			}
		}

		/// <summary>
		/// Builds the id list for one mailbox and passes one page of it to D. Without a
		/// messagestolist setting it runs a search through Vp and gW with fetching set, so X fills
		/// messages, then collects ids from the last stored message back to the first, at most
		/// maxItems of them; the result replaces messagesToList so OutputMessage reports it. A
		/// given messagestolist is used as it is.
		/// </summary>
		private void ListMailboxMessages(String mailbox)
		{
			try {
				imap.W("\"" + mailbox + "\"");

				String messageList = "";
				messagesToList = cpf.At("messagestolist");
				String separator;
				int index, count;
				String pageList;
				int first, last;
				String[] ids;
				bool skip = !UWT.Ph(messagesToList);
				if (!skip) {
					// FetchAfterSearch=False is set before the search, and messages is cleared so
					// the list reflects only this search.
					imap.gn("FetchAfterSearch=False");
					fetching = true;
					messages.Clear();
					imap.Vp();
					imap.gW(cpf.At(""));
					fetching = false;

					skip = UWT.Ph(cpf.At("maxitems"));
					if (!skip) {
						maxItems = UWT.v(cpf, "maxitems", "imap:listmessages");
					}

					skip = maxItems > 0;
					if (!skip) {
						maxItems = imap.y();
					}

					separator = "";
					index = messages.v() - 1;
					count = 0;
					// The loop stops once count reaches a positive maxItems. With five stored
					// messages whose ids are c1 to c5 in order and maxItems 3, messageList becomes
					// c5,c4,c3.
					while (index >= 0) {
						skip = count < maxItems || !(maxItems > 0);
						if (!skip) {
							break;
						}

						messageList += separator;
						messageList += ((Usq)messages.S(index)).c;
						separator = ",";

						index--;
						count++;
					}

					messagesToList = messageList;
				} else {
					messageList = messagesToList;
				}

				// Paging slices the comma list: with ids 9,8,7,6,5, itemsperpage 2 and
				// startpageindex 1, first is 2 and last 4, giving 7,6 and nextPageIndex 2;
				// startpageindex 2 gives first 4, last clamped to 5, the single id 5 and
				// nextPageIndex -1. An empty list splits into one empty id.
				pageList = "";
				skip = UWT.Ph(cpf.At("itemsperpage"));
				if (!skip) {
					skip = UWT.Ph(cpf.At("startpageindex"));
					if (!skip) {
						first = UWT.PX(cpf.At("startpageindex")) * UWT.PX(cpf.At("itemsperpage"));
						nextPageIndex = UWT.PX(cpf.At("startpageindex")) + 1;
					} else {
						first = 0;
						nextPageIndex = 1;
					}

					last = first + UWT.PX(cpf.At("itemsperpage"));
					ids = messageList.Split(new char[] { ',' });
					skip = last < ids.Length;
					if (!skip) {
						last = ids.Length;
						nextPageIndex = -1;
					}

					separator = "";
					index = first;
					while ((index < last && index < ids.Length)) {
						pageList += separator;
						pageList += ids[index];
						separator = ",";
						index++;
					}
				} else {
					pageList = messageList;
				}

				D(pageList);
			} catch (System.Exception ex) {
				throw new UWG(ex);
			}
		}

		/// <summary>
		/// Fetches the given id set with FetchOption=FULL or, with extensions on, an explicit list
		/// of IMAP fetch items plus X-GM-LABELS, X-GM-THRID and X-GM-MSGID as requested, then
		/// writes each stored message through OutputMessage and c. An empty set skips VI, leaving
		/// messages empty. messages and messageCount are reset first so the maxItems cap in X
		/// counts from zero.
		/// </summary>
		public void D(String messageSet)
		{
			bool includeMessage = UWT.L(cpf.At("IncludeMessage"), false);
			bool downloadAttachments = UWT.L(cpf.At("DownloadAttachments"), false);
			bool overwrite = UWT.L(cpf.At("Overwrite"), false);

			imap.gn("FetchOption=FULL");
			imap.ga(messageSet);

			String fetchItems;
			int index;
			Usq message;
			String attachmentFolder, emlFolder, subFolder, fileName, fullBody, body, saved;
			int partCount, partIndex;
			UsL part;
			Usq current;
			bool skip = !gmailExtensions;
			if (!skip) {
				showLabels = UWT.L(cpf.At("showlabels"), false);
				showThreadId = UWT.L(cpf.At("showthreadid"), false);
				showMsgId = UWT.L(cpf.At("showmsgid"), false);

				fetchItems = "FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE";
				skip = !showLabels;
				if (!skip) {
					fetchItems += " X-GM-LABELS";
				}

				skip = !showThreadId;
				if (!skip) {
					fetchItems += " X-GM-THRID";
				}

				skip = !showMsgId;
				if (!skip) {
					fetchItems += " X-GM-MSGID";
				}

				imap.gn("FetchOption=(" + fetchItems + ")");
			}

			fetching = true;
			messages.Clear();
			messageCount = 0;
			skip = messageSet.Equals("");
			if (!skip) {
				imap.VI();
			}

			fetching = false;

			// With extensions on, a VN() of 0 ends the call with no output at all.
			skip = !gmailExtensions || imap.VN() != 0;
			if (!skip) {
				return;
			}

			// IncludeMessage adds work per message: optional .eml saving, body selection and
			// optional attachment download, each after ga with that message's id c.
			skip = !includeMessage;
			if (!skip) {
				imap.r(true);
				ignoreParts = true;

				index = 0;
				while (index < messages.v()) {
					message = (Usq)messages.S(index);
					attachmentFolder = UWT.B(cpf.At("AttachmentFolder"), "");
					emlFolder = UWT.B(cpf.At("EMLFolder"), "");
					subFolder = "";

					// Pairs of backslashes become slashes, and a trailing slash is added to a
					// non-empty folder; emlFolder gets the same treatment.
					skip = !attachmentFolder.Contains("\\");
					if (!skip) {
						attachmentFolder = attachmentFolder.Replace("\\\\", "/");
					}

					skip = UWT.Ph(attachmentFolder) || attachmentFolder.EndsWith("/");
					if (!skip) {
						attachmentFolder += "/";
					}

					skip = !emlFolder.Contains("\\");
					if (!skip) {
						emlFolder = emlFolder.Replace("\\\\", "/");
					}

					skip = UWT.Ph(emlFolder) || emlFolder.EndsWith("/");
					if (!skip) {
						emlFolder += "/";
					}

					// A per-message subfolder is used only when more than one message was stored;
					// it and fileName use message.l with extensions on and message.c otherwise.
					// With emlFolder out, two messages and c 12, the file is out/12/12.eml; a
					// single message gives out/12.eml.
					skip = messages.v() <= 1;
					if (!skip) {
						skip = !gmailExtensions;
						if (!skip) {
							subFolder = message.l + "/";
						} else {
							subFolder = message.c + "/";
						}
					}

					fileName = "";
					skip = !gmailExtensions;
					if (!skip) {
						fileName = message.l;
					} else {
						fileName = message.c;
					}

					imap.gP(overwrite);
					imap.ga(message.c);
					imap.Vt();
					imap.VA();

					skip = UWT.Ph(emlFolder + subFolder) || UWT.Ph(fileName);
					if (!skip) {
						UWT.Qj(emlFolder + subFolder);
						// The file is written only when Overwrite is true or UWT.Qw returns false
						// for the path; UWT.H gets the headers and UWT.s the body for the same
						// path.
						skip = !overwrite && UWT.Qw(emlFolder + subFolder + fileName + ".eml");
						if (!skip) {
							UWT.H(cpf, imap.VQ(), emlFolder + subFolder + fileName + ".eml");
							UWT.s(cpf, imap.VM(), emlFolder + subFolder + fileName + ".eml", true);
						}
					}

					cpf.eV("headers", imap.VQ());
					fullBody = imap.VM();
					skip = !textPartId.Equals("");
					if (!skip) {
						body = fullBody;
					} else {
						imap.gh(textPartId);

						skip = imap.VM().Equals("");
						if (!skip) {
							body = imap.VM();
						} else {
							body = fullBody;
						}
					}

					// Only parts with a file name are handled. Without an attachment folder, the
					// part requested through gh yields UWT.PZ(imap.U()); with one, imap.f gets
					// folder + subfolder + the bare file name before gh and an empty string
					// afterwards, and the note is "Saved to: " plus the folder. A non-empty result
					// is stored on the part through q.
					skip = !downloadAttachments;
					if (!skip) {
						partCount = message.cqf.v();
						partIndex = 0;
						while (partIndex < partCount) {
							part = (UsL)message.cqf.S(partIndex);
							skip = UWT.Ph(part.v);
							if (!skip) {
								skip = !UWT.Ph(attachmentFolder);
								if (!skip) {
									imap.gh(part.x);
									saved = UWT.PZ(imap.U());
								} else {
									UWT.Qj(attachmentFolder + subFolder);
									imap.f(attachmentFolder + subFolder + GetAttachmentFileName(part.v));
									saved = "Saved to: " + attachmentFolder;
									imap.gh(part.x);
									imap.f("");
								}

								skip = UWT.Ph(saved);
								if (!skip) {
									part.q(saved);
								}
							}

							partIndex++;
						}
					}

					skip = !messages.J();
					if (!skip) {
						throw new UpT("Error in IMAP.", "Id specified is not valid.");
					}

					// Body and headers go onto the same entry that index points at in messages.
					current = (Usq)messages.S(index);
					current.q(new UsN(body, imap.VQ()));
					index++;
				}
			}

			// pagewisepush true writes messages in the order they were stored; otherwise from the
			// last stored to the first.
			pageWisePush = UWT.L(cpf.At("pagewisepush"), false);
			skip = !pageWisePush;
			if (!skip) {
				index = 0;
				while (index < messages.v()) {
					current = (Usq)messages.S(index);
					OutputMessage(current);
					c(current.g, "Message id " + current.c + " (" + current.g + ")");
					index++;
				}
			} else {
				index = messages.v() - 1;
				while (index >= 0) {
					current = (Usq)messages.S(index);
					OutputMessage(current);
					c(current.g, "Message id " + current.c + " (" + current.g + ")");
					index--;
				}
			}
		}

		/// <summary>
		/// Passes the user and rights settings to imap.k after Vp.
		/// </summary>
		public void tf()
		{
			try {
				try {
					Connect();

					imap.W("\"" + cpf.At("mailbox") + "\"");
					imap.Vp();
					imap.k(cpf.At("user"), cpf.At("rights"));

					cpf.eV("success", "true");
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			c("Mailbox ACL changed.", null);

			return;
		}

		/// <summary>
		/// Passes the quoted mailbox to imap.W and calls Qg.
		/// </summary>
		public void tJ()
		{
			try {
				try {
					Connect();

					imap.W("\"" + cpf.At("mailbox") + "\"");
					imap.Qg();

					cpf.eV("success", "true");
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			c("Successfully subscribed to mailbox " + cpf.At("mailbox"), null);

			return;
		}

		/// <summary>
		/// Passes the quoted mailbox to imap.W and calls QL.
		/// </summary>
		public void tq()
		{
			try {
				try {
					Connect();

					imap.W("\"" + cpf.At("mailbox") + "\"");
					imap.QL();

					cpf.eV("success", "true");
				} catch (System.Exception ex) {
					throw new UWG(ex);
				}
			} finally {
				ReleaseConnection();
			}

			c("Successfully unsubscribed from mailbox " + cpf.At("mailbox"), null);

			return;
		}

		/// <summary>
		/// Writes one stored message; a null message writes nothing. The fixed fields always go
		/// out; from, to, cc and bcc only when non-empty; location only during tW; labels, thread
		/// id and message id only with extensions on and the matching show flag; headers and body
		/// from cqg only when non-empty. messagesToList and nextPageIndex come from the last
		/// listing on this instance, the latter only when above zero.
		/// </summary>
		private void OutputMessage(Usq message)
		{
			String location;
			UVW messageParts;
			int index;
			UsL part;
			bool skip = !(message == null);
			if (!skip) {
				return;
			}

			cpf.eV("id", message.c);
			cpf.eV("fromname", GetDisplayName(message.s));
			cpf.eV("fromemail", i(message.s));
			cpf.eV("subject", message.g);
			cpf.eV("date", message.o);
			cpf.eV("size", "" + message.cqd);
			cpf.eV("flags", message.e);
			cpf.eV("toname", message.a);
			cpf.eV("toemail", message.r);
			cpf.eV("ccname", message.P);
			cpf.eV("ccemail", message.k);
			cpf.eV("attachments", message.cqe);
			skip = UWT.Ph(message.s);
			if (!skip) {
				cpf.eV("from", message.s);
			}

			skip = UWT.Ph(message.b);
			if (!skip) {
				cpf.eV("to", message.b);
			}

			skip = UWT.Ph(message.t);
			if (!skip) {
				cpf.eV("cc", message.t);
			}

			skip = UWT.Ph(message.Y);
			if (!skip) {
				cpf.eV("bcc", message.Y);
			}

			skip = !includeLocation;
			if (!skip) {
				location = imap.S();
				// UGd.RX(location, 1, Length - 1) is applied only when location has at least two
				// characters and starts and ends with a double quote; otherwise it is written as
				// returned, null included.
				skip = location == null || location.Length < 2 || !location.StartsWith("\"") || !location.EndsWith("\"");
				if (!skip) {
					location = UGd.RX(location, 1, location.Length - 1);
				}

				cpf.eV("location", location);
			}

			skip = !gmailExtensions;
			if (!skip) {
				skip = !showLabels;
				if (!skip) {
					cpf.eV("labels", message.D);
				}

				skip = !showThreadId;
				if (!skip) {
					cpf.eV("threadid", message.v);
				}

				skip = !showMsgId;
				if (!skip) {
					cpf.eV("msgid", message.l);
				}
			}

			messageParts = message.cqf;
			index = 0;
			while (index < messageParts.v()) {
				part = (UsL)messageParts.S(index);
				cpf.eV("part:contenttype#", part.u);
				cpf.eV("part:filename#", part.v);
				cpf.eV("part:id#", part.x);
				cpf.eV("part:size#", "" + part.cqh);
				cpf.eV("attachmentData#", part.S);
				index++;
			}

			skip = UWT.Ph(message.cqg.g);
			if (!skip) {
				cpf.eV("headers", message.cqg.g);
			}

			skip = UWT.Ph(message.cqg.c);
			if (!skip) {
				cpf.eV("body", message.cqg.c);
			}

			skip = UWT.Ph(messagesToList);
			if (!skip) {
				cpf.eV("messagestolist", messagesToList);
			}

			skip = nextPageIndex <= 0;
			if (!skip) {
				cpf.eV("nextpageindex", UWT.PA(nextPageIndex));
			}

			return;
		}

		public void Yt(String mailbox, String user, String rights)
		{
			UsU entry = new UsU(user, rights);
			aclEntries.Add(entry);

			return;
		}

		/// <summary>
		/// Appends each reported mailbox name to mailboxes, which tU then iterates.
		/// </summary>
		public void YK(String mailbox, String separator, String flags)
		{
			mailboxes.Add(mailbox);
			return;
		}

		/// <summary>
		/// Stores one message unless ignoreMessages is on or messageCount has reached a positive
		/// maxItems; a skipped call leaves parts and attachmentNames untouched. A stored message
		/// gets a copy of the parts and attachment names collected since the previous stored
		/// message, so o calls for a message have to come before its X call. extra1 to extra3 reach
		/// Usq in reverse order.
		/// </summary>
		public void X(String messageId, String subject, String messageDate, String from, String flags, long size, String extra1, String extra2, String extra3)
		{
			UVW partsCopy;
			int index;
			String toNames, toEmails, ccNames, ccEmails, toList, ccList, bccList;
			Usq info;
			bool skip = ignoreMessages || (maxItems > 0 && !(messageCount < maxItems));
			if (!skip) {
				partsCopy = new UVW();
				index = 0;

				while (index < parts.v()) {
					partsCopy.Add(parts.S(index));
					index++;
				}

				toNames = "";
				toEmails = "";
				ccNames = "";
				ccEmails = "";
				toList = "";
				ccList = "";
				bccList = "";
				index = 0;
				// Names and addresses are joined with ", " and display lists with "; ". For (kind
				// 0, Ann, ann1), (kind 0, no name, bob2), (kind 1, Cy, cy3): toNames is "Ann, ",
				// toEmails "ann1, bob2", ccNames "Cy", toList "Ann" <ann1>; bob2 and ccList "Cy"
				// <cy3>.
				while (index < imap.VC()) {
					skip = toNames.Equals("") || !(imap.gq(index) == 0);
					if (!skip) {
						toNames += ", ";
					}

					skip = toEmails.Equals("") || !(imap.gq(index) == 0);
					if (!skip) {
						toEmails += ", ";
					}

					skip = ccNames.Equals("") || !(imap.gq(index) == 1);
					if (!skip) {
						ccNames += ", ";
					}

					skip = ccEmails.Equals("") || !(imap.gq(index) == 1);
					if (!skip) {
						ccEmails += ", ";
					}

					skip = !(imap.gq(index) == 0);
					if (!skip) {
						toNames += imap.ge(index);
						toEmails += imap.gs(index);
					} else {
						skip = !(imap.gq(index) == 1);
						if (!skip) {
							ccNames += imap.ge(index);
							ccEmails += imap.gs(index);
						}
					}

					int kind = imap.gq(index);
					switch (kind) {
						case 0:
							skip = toList.Length <= 0;
							if (!skip) {
								toList += "; ";
							}

							skip = imap.ge(index).Length <= 0;
							if (!skip) {
								String previous = toList;
								String[] pieces = new String[6];
								pieces[0] = previous;
								pieces[1] = "\"";
								pieces[2] = imap.ge(index);
								pieces[3] = "\" <";
								pieces[4] = imap.gs(index);
								pieces[5] = ">";
								toList = String.Concat(pieces);
							} else {
								toList += imap.gs(index);
							}

							break;
						case 1:
							skip = ccList.Length <= 0;
							if (!skip) {
								ccList += "; ";
							}

							skip = imap.ge(index).Length <= 0;
							if (!skip) {
								String previous = ccList;
								String[] pieces = new String[6];
								pieces[0] = previous;
								pieces[1] = "\"";
								pieces[2] = imap.ge(index);
								pieces[3] = "\" <";
								pieces[4] = imap.gs(index);
								pieces[5] = ">";
								ccList = String.Concat(pieces);
							} else {
								ccList += imap.gs(index);
							}

							break;
						case 2:
							skip = bccList.Length <= 0;
							if (!skip) {
								bccList += "; ";
							}

							skip = imap.ge(index).Length <= 0;
							if (!skip) {
								String previous = bccList;
								String[] pieces = new String[6];
								pieces[0] = previous;
								pieces[1] = "\"";
								pieces[2] = imap.ge(index);
								pieces[3] = "\" <";
								pieces[4] = imap.gs(index);
								pieces[5] = ">";
								bccList = String.Concat(pieces);
							} else {
								bccList += imap.gs(index);
							}

							break;
						default:
							break;
					}

					index++;
				}

				info = new Usq(messageId, subject, messageDate, from, flags, size, attachmentNames, partsCopy, toNames, toEmails, ccNames, ccEmails, toList, ccList, bccList, extra3, extra2, extra1);

				messages.Add(info);
				attachmentNames = "";
				// Clearing parts and attachmentNames after storing keeps the next message's parts
				// separate, while partsCopy keeps this message's list.
				parts.Clear();
				messageCount++;
			}

			return;
		}

		/// <summary>
		/// Forwards to o, dropping extra4 and extra5.
		/// </summary>
		public void t(String id, long size, String contentType, String fileName, String extra1, String extra2, String extra3, String extra4, String extra5)
		{
			o(id, size, contentType, fileName, extra1, extra2, extra3);
			return;
		}

		/// <summary>
		/// Records a part when fetching is set or, outside a fetch, when ignoreParts is off and
		/// UGd.y matches id against partId or fileName against partFileName. A recorded part
		/// updates partId and joins parts, then either sets textPartId (no file name and text/plain
		/// or text/html in any case) or adds its name to attachmentNames and attachmentCount. For
		/// parts (1, no name, text/plain) then (2, a.pdf), textPartId ends as 1 and attachmentNames
		/// as a.pdf.
		/// </summary>
		public void o(String id, long size, String contentType, String fileName, String extra1, String extra2, String extra3)
		{
			UsL part;
			bool skip = !fetching && (ignoreParts || !UGd.y(id, partId) && !UGd.y(fileName, partFileName));
			if (!skip) {
				partId = id;
				part = new UsL(id, size, contentType, fileName);
				parts.Add(part);
				skip = !fileName.Equals("");
				if (!skip) {
					skip = !contentType.ToLower().Equals("text/plain") && !contentType.ToLower().Equals("text/html");
					if (!skip) {
						textPartId = id;
					}
				} else {
					skip = attachmentNames.Equals("");
					if (!skip) {
						attachmentNames += "; ";
					}

					attachmentNames += fileName;
					attachmentCount++;
				}
			}

			return;
		}

		/// <summary>
		/// Applies SSL start mode, server, port, credentials, OAuth token, timeout, optional
		/// firewall, record file, each internalconfig entry and fixed switches to the connection. A
		/// token is sent with a "Bearer " prefix together with q(7). Int32.Parse throws when
		/// timeout is missing or not an integer, and that exception reaches whoever called Connect.
		/// </summary>
		private static void Configure(UpG settings, Fq connection)
		{
			connection.gt(GetSslStartMode(settings));
			connection.gg(settings.At("server"));
			connection.gc((int)UBq.G(settings.At("port")));

			connection.r(true);

			bool skip = UWT.Ph(settings.At("email"));
			if (!skip) {
				connection.gv(settings.At("email"));
			}

			skip = UWT.Ph(settings.At("password"));
			if (!skip) {
				connection.gk(settings.At("password"));
			}

			skip = UWT.Ph(settings.At("OAuthAccessToken"));
			if (!skip) {
				connection.a("Bearer " + settings.At("OAuthAccessToken"));
				connection.q(7);
			}

			int timeout = Int32.Parse(settings.At("timeout"));
			connection.gY(timeout);

			// Firewall values are read only when firewall_server is set; type none, tunnel, socks4
			// and socks5 map to 0 to 3 ignoring case, and any other type leaves k uncalled.
			skip = UWT.Ph(settings.At("firewall_server"));
			if (!skip) {
				connection.L();
				connection.D(settings.At("firewall_server"));
				skip = !UWT.B(settings.At("firewall_type"), "").ToLower().Equals("none");
				if (!skip) {
					connection.k(0);
				} else {
					skip = !UWT.B(settings.At("firewall_type"), "").ToLower().Equals("tunnel");
					if (!skip) {
						connection.k(1);
					} else {
						skip = !UWT.B(settings.At("firewall_type"), "").ToLower().Equals("socks4");
						if (!skip) {
							connection.k(2);
						} else {
							skip = !UWT.B(settings.At("firewall_type"), "").ToLower().Equals("socks5");
							if (!skip) {
								connection.k(3);
							}
						}
					}
				}

				skip = UWT.Ph(settings.At("firewall_port"));
				if (!skip) {
					connection.J((int)UBq.G(settings.At("firewall_port")));
				}

				skip = UWT.Ph(settings.At("firewall_user"));
				if (!skip) {
					connection.M(settings.At("firewall_user"));
				}

				skip = UWT.Ph(settings.At("firewall_password"));
				if (!skip) {
					connection.v(settings.At("firewall_password"));
				}
			}

			String recordFile = settings.At("recordtofile");
			skip = UWT.Ph(recordFile);
			if (!skip) {
				connection.gn("RecordToFile=\"" + recordFile + "\"");
			}

			// internalconfig entries go to gn after the settings above and before the fixed
			// strings below; the loop count comes from Kt().AV, not from the AX value tested here.
			skip = settings.AX("internalconfig") <= 0;
			if (!skip) {
				int configCount = settings.Kt().AV("internalconfig");

				int index = 0;
				while (index < configCount) {
					connection.gn(settings.eI("internalconfig", index));
					index++;
				}
			}

			connection.gn("SynchronizeEvents=false");
			connection.gn("SSLIncludeCertChain=true");

			skip = !UWT.L(settings.At("UseManagedSecurityAPI"), false);
			if (!skip) {
				connection.gn("UseManagedSecurityAPI=true");
			} else {
				connection.gn("UseManagedSecurityAPI=false");
			}

			return;
		}

		/// <summary>
		/// Port exactly "993" gives 1 whatever sslmode says. Otherwise a null sslmode or "none"
		/// gives 3, "explicit" 2 and "implicit" 1, ignoring case, and any other text 0. Port 143
		/// with sslmode Explicit gives 2.
		/// </summary>
		private static int GetSslStartMode(UpG settings)
		{
			String sslMode = settings.At("sslmode");
			String port = settings.At("port");
			int mode;
			bool skip = port == null || port.Equals("") || !port.Equals("993");
			if (!skip) {
				mode = 1;
			} else {
				skip = sslMode != null;
				if (!skip) {
					mode = 3;
				} else {
					skip = !sslMode.ToLower().Equals("explicit");
					if (!skip) {
						mode = 2;
					} else {
						skip = !sslMode.ToLower().Equals("implicit");
						if (!skip) {
							mode = 1;
						} else {
							skip = !sslMode.ToLower().Equals("none");
							if (!skip) {
								mode = 3;
							} else {
								mode = 0;
							}
						}
					}
				}
			}

			return mode;
		}

		/// <summary>
		/// Callbacks this class takes no action on; their arguments are ignored.
		/// </summary>
		public void YX(String name, int code, String text) { }
		public void tY(int code) { }
		public void Yj(int code, String description) { }
		public void Yw(String name, String value) { }
		/// <summary>
		/// Passes log text to WriteLog with this instance's settings, so it is written only when
		/// showlog was on at construction.
		/// </summary>
		public void Ym(int direction, String text) { WriteLog(cpf, direction, text); }
		public void te(int code) { }
		public void b(int direction, long bytes, int percent, String text) { }
}
}
