/*
 * Runs IMAP mailbox and message operations for one request object C, each public operation
 * following the same shape: get a pq client, make a fixed sequence of calls on it, hand results to
 * C.EA, and release the client in a finally block. With keepalive on, clients are pooled in a
 * static cache shared by all instances under connectionLock, keyed by server, port, email,
 * password and token; otherwise each operation creates a fresh client. The class also provides the
 * pt handler methods (o, T, d, GT, Gh, Gk) that fill the messages, messageParts, mailboxes and
 * headers lists. The operations clear these lists before their client calls and read them
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace dlo150T {
	//////////////////////////////////////////////////////
	// Imap table driver.
	//////////////////////////////////////////////////////
	internal class GSZ : SLy, pt {

		// Address types of message recipients
		private const int AddressTypeTo = 0;
		private const int AddressTypeCc = 1;
		private const int AddressTypeBcc = 2;

		// SSL start modes
		private const int SslAutomatic = 0;
		private const int SslImplicit = 1;
		private const int SslExplicit = 2;
		private const int SslNone = 3;

		// Encodings of MIME parts
		private const int EncodingQuotedPrintable = 1;
		private const int EncodingBinary = 4;

		// Instance variables ///////////////////////////////////////////////


		// cache of reusable connections
		private static SJC connectionCache = new SJC();
		/// <summary>
		/// Cached clients currently held by some instance; ReuseOrCreateClient skips any client in
		/// this set, so two instances never share one client at once.
		/// </summary>
		private static HashSet<pq> clientsInUse = new HashSet<pq>();
		/// <summary>
		/// Guards connectionCache and clientsInUse; every read or change of either in the shown
		/// code happens inside lock on this object.
		/// </summary>
		private static object connectionLock = new Object();

		/// <summary>
		/// When fetchingFullMessage and collectingParts are both false, T records only parts whose
		/// id equals partId or whose filename equals partFilename. T then overwrites partId with
		/// the id it matched, so y later fetches by id even when only a filename was given.
		/// </summary>
		private string partId = null;
		private string partFilename = null;
		/// <summary>
		/// Set by T to the id of a text/plain or text/html part without a filename; l and j fetch
		/// that part as the body when it is non-empty.
		/// </summary>
		private string textPartId = "";
		private string logFile = "";
		private string messagesToList = "";
		/// <summary>
		/// While true, T records parts only when collectingParts is also set, so part-by-id
		/// matching for y is turned off.
		/// </summary>
		private bool fetchingFullMessage = false;
		/// <summary>
		/// Set by l; while true, o adds nothing to messages.
		/// </summary>
		private bool singleMessageMode = false;
		/// <summary>
		/// Counts named parts seen by T on this instance; l outputs it as "attachments".
		/// </summary>
		private int attachmentCount = 0;
		/// <summary>
		/// Filenames joined with "; " by T; o copies them into the message it builds and then
		/// resets this to empty, so each message gets only the names reported since the previous
		/// one.
		/// </summary>
		private string attachmentNames = "";
		/// <summary>
		/// Highest message number in v's countdown; messages startId, startId-1, … down to 1 are
		/// listed.
		/// </summary>
		private int startId = 0;
		/// <summary>
		/// Upper bound on listed messages. It is also read by o, which stops adding once
		/// receivedCount reaches it, and it keeps its value across calls on the same instance.
		/// </summary>
		private int maxItems = 0;
		private int receivedCount = 0;
		/// <summary>
		/// Index of the page after the one being output; -1 means the last page was reached.
		/// OutputMessage emits it only when it is positive.
		/// </summary>
		private int nextPageIndex = 0;
		private bool showLog = false;
		/// <summary>
		/// True only while mf runs; makes OutputMessage add the selected mailbox as "location".
		/// </summary>
		private bool includeLocation = false;
		
		/// <summary>
		/// While true, T records every reported part regardless of partId or partFilename.
		/// </summary>
		private bool collectingParts = false;
		/// <summary>
		/// Filled by GT with mailbox names and read by x() after listing.
		/// </summary>
		private SJx mailboxes = new SJx();
		private bool keepAlive = false;
		private bool gmailExtensions = false;
		
		private bool showLabels = false;
		private bool showThreadId = false;
		private bool showMsgId = false;
		private string currentMailbox = "";

		/// <summary>
		/// Filled by Gh with one GGF per header field; no operation shown reads it.
		/// </summary>
		private SJx headers = new SJx();
		/// <summary>
		/// GGS entries added by o, one per reported message; cleared by l, y, j and
		/// ListMailboxMessages before their fetches.
		/// </summary>
		private SJx messages = new SJx();
		/// <summary>
		/// Parts recorded by T for the message whose o call comes next; o copies and clears them,
		/// while l and y read them directly.
		/// </summary>
		private SJx messageParts = new SJx();

		/// <summary>
		/// Read from "pagewisepush" in j: true outputs messages in the order collected, false
		/// outputs them from last to first.
		/// </summary>
		private bool pageWisePush = false;
		/// <summary>
		/// Client for the operation in progress; set by AcquireClient and reset to null by
		/// ReleaseClient, which ReuseOrCreateClient relies on to pick a cached client.
		/// </summary>
		private pq client = null;
		/// <summary>
		/// -1 means s(int) was never called; AcquireClient then keeps the mode ConfigureClient
		/// derived from the request.
		/// </summary>
		private int sslStartMode = -1;
		/// <summary>
		/// Set by g(string); empty means no override. The same holds for port at -1 with q(int).
		/// </summary>
		private string server = "";
		private int port = -1;

		// Construction /////////////////////////////////////////////

		// <summary>
		// Constructs the driver for the given request.
		// </summary>
		// <param name="request">The request.</param>
		public GSZ(SaO request) {
			// Both flags start false and change only when the request carries a value for them;
			// keepalive decides whether AcquireClient pools clients.
			C = request;
			
			// setup logging
			bool isEmpty = SKh.KO(request.ph("showlog"));
			
			if (!isEmpty) {
				showLog = GBa.U(request.ph("showlog"));
			}
			isEmpty = SKh.KO(request.ph("keepalive"));
			if (!isEmpty) {
				keepAlive = GBa.U(request.ph("keepalive"));
			}
		}

		// this function gets the current client or creates a new one to reuse
		private void AcquireClient() {
			string clientKey;
			// With keepalive the pool is searched under the lock, so another instance cannot take
			// the same cached client between the lookup and the clientsInUse insert.
			if (keepAlive) {
				clientKey = GetClientKey();
				lock (connectionLock) {
					ReuseOrCreateClient(clientKey);
				}
			}
			else {
				client = new pq(this);
			}
			// uidmode is applied to every acquired client, pooled or new, whenever the request has
			// a value for it.
			if (C.ph("uidmode") != null) {
				client.PW(GBa.U(C.ph("uidmode")));
			}
			
			if (!gmailExtensions) {
				client.Ph("CheckGmailExtensions=false");
			}
			// Configuration runs only when client.m() is false, so a pooled client for which m()
			// is true keeps the settings it already had. The overrides from s, g and q are applied
			// after ConfigureClient and only when the request also carries sslmode, server or
			// port. client.Ne() is the last call.
			if (!client.m()) {
				ConfigureClient(C, client);
				if (SKh.KO(C.ph("sslmode")) == false && sslStartMode != -1) {
					client.Pi(sslStartMode);
				}
				if (SKh.KO(C.ph("server")) == false && SKh.KO(server) == false) {
					client.t(server);
				}
				if (SKh.KO(C.ph("port")) == false && port != -1) {
					client.D(port);
				}
				client.Ne();
			}
		}

		// close any open connections
		public string m() {
			// Walks the keys clientKey, clientKey + "1", clientKey + "2", … and stops at the first
			// key not in the cache. Each cached client whose "Idle" setting equals "true" and that
			// no instance holds is given this instance, has Nf called, is removed, added to the
			// returned text and disposed. Busy clients are left in place. With nothing removed the
			// result is "".
			string clientKey = GetClientKey();
			String result = "";
			string key = clientKey;
			int index = 1;
			lock (connectionLock) {
				while (connectionCache.ContainsKey(key)) {
					pq cached = ((pq)connectionCache.i(key));
					string idle = cached.Ph("Idle");
					if (SIR.c(idle, "true") && !clientsInUse.Contains(cached)) {
						cached.U(this);
						cached.Nf();
						connectionCache.g(key);
						result += "Disconnected: " + cached.e() + " for user: " + cached.NS() + " ";
						cached.Dispose();
					}
					key = clientKey + index;
					index++;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Caller must hold connectionLock. Scans the same key sequence as m(): the first idle,
		/// unheld client becomes this.client and is marked in use. Later idle, unheld clients are
		/// closed when m() is true, disposed and removed from the cache. If no client was taken, a
		/// new one is stored under the first missing key; for example, with K and K1 both busy it
		/// goes under K2.
		/// </summary>
		private void ReuseOrCreateClient(string clientKey) {
			string key = clientKey;
			int index = 1;
			while (connectionCache.ContainsKey(key)) {
				pq cached = ((pq)connectionCache.i(key));
				string idle = cached.Ph("Idle");
				if (SIR.c(idle, "true") && !clientsInUse.Contains(cached)) {
					if (client == null) {
						client = cached;
						clientsInUse.Add(client);
						client.U(this);
					}
					else {
						if (cached.m()) {
							cached.Nf();
						}
						cached.Dispose();
						connectionCache.g(key);
					}
				}
				key = clientKey + index;
				index++;
			}
			if (client == null) {
				this.CreateCachedClient(key);
			}
		}
		
		/// <summary>
		/// The new client is marked in use at once so a concurrent ReuseOrCreateClient, which runs
		/// under the same lock, skips it.
		/// </summary>
		private void CreateCachedClient(string key) {
			client = new pq(this);
			connectionCache.e(key, client);
			clientsInUse.Add(client);
		}

		// release open connection
		private void ReleaseClient() {
			// Non-pooled clients get Nf only when m() is true. Pooled clients stay in the cache
			// and are only removed from clientsInUse, so a later operation with the same key can
			// reuse them.
			if (client != null && !keepAlive && client.m()) {
				client.Nf();
			}
			if (client != null && keepAlive) {
				lock (connectionLock) {
					clientsInUse.Remove(client);
				}
			}
			client = null;
		}

		// this function gets the client key for the current user
		private string GetClientKey() {
			// Builds "server&port&email&password&token|", using "*" for each missing part. Server
			// and port fall back to the g(string) and q(int) overrides before "*"; for example,
			// server "host1" with no port, no override and only an email "u1" gives
			// "host1&*&u1&*&*|". Because credentials are part of the key, cached clients are
			// shared only by requests with identical settings.
			SID builder = new SID();
			if (!SKh.KO(C.ph("server"))) {
				builder.Xp(C.ph("server"));
			}
			else {
				if (!SKh.KO(server)) {
					builder.Xp(server);
				}
				else {
					builder.Xp("*");
				}
			}
			builder.Xp("&");
			if (!SKh.KO(C.ph("port"))) {
				builder.Xp(C.ph("port"));
			}
			else {
				if (port != -1) {
					builder.Xp(port);
				}
				else {
					builder.Xp("*");
				}
			}
			builder.Xp("&");
			if (!SKh.KO(C.ph("email"))) {
				builder.Xp(C.ph("email"));
			}
			else {
				builder.Xp("*");
			}
			builder.Xp("&");
			if (!SKh.KO(C.ph("password"))) {
				builder.Xp(C.ph("password"));
			}
			else {
				builder.Xp("*");
			}
			builder.Xp("&");
			if (!SKh.KO(C.ph("OAuthAccessToken"))) {
				builder.Xp(C.ph("OAuthAccessToken"));
			}
			else {
				builder.Xp("*");
			}
			builder.Xp("|");

			string key = builder.ToString();
			return key;
		}

		// Cleans header to show just the sender name
		private string GetSenderName(string header) {
			// Only headers containing "<" are changed; a header without it, such as a bare
			// address, is returned as is.
			if (header.IndexOf("<") >= 0) {
				string name = SIR.R(header, 0, header.IndexOf("<"));
				name = SKh.xa(name);
				
				return name;
			}
			else {
				return header;
			}
		}

		// Log transactions between client and server if such functionality
		// is requested
		private void LogTransaction(SaO request, int direction, string message) {
			// Direction 0, 1 and 2 map to the Client, Server and Status prefixes; any other value
			// logs with no prefix.
			string prefix;
			SMM logWriter;

			if (showLog) {
				prefix = "";
				if (direction == 0) {
					prefix = "Client: ";
				}
				else if (direction == 1) {
					prefix = "Server: ";
				}
				else if (direction == 2) {
					prefix = "Status: ";
				}

				// "logfile" is read again on every call. Without it, entries go to "log#" on the
				// request. Any exception while logging is swallowed, so logging cannot make an
				// IMAP operation fail.
				try {
					if (request != null) {
						logFile = request.ph("logfile");
						if (!SKh.KO(logFile)) {
							logWriter = SMM.m(logFile);
							if (logWriter != null) {
								logWriter.B(-1, "{0}{1}", prefix, message);
							}
						}
						else {
							request.EA("log#", prefix + message);
						}
					}
				}
				catch (Exception) {}
			}
		}

		// Cleans FROM address to show just email address
		public string R(string address) {
			// Only addresses containing "<" are changed; others are returned unchanged.
			if (address.IndexOf("<") >= 0) {
				address = SIR.t(address, address.IndexOf("<") + 1);
				address = SIR.R(address, 0, address.Length - 1);
			}

			return address;
		}

		/// <summary>
		/// Same pattern as most operations: any exception is wrapped in SKO, the client is released
		/// in finally, and this.O runs only after success. The id from the request goes to
		/// client.Pa after the mailbox (quoted) and client.NG.
		/// </summary>
		public void t() {
			try {
				AcquireClient();
				client.N("\"" + C.ph("mailbox") + "\"");
				client.NG();
				client.Pa(C.ph("id"));
				client.Nj();
				client.Pe(C.ph("flags"));
				C.EA("success", "true");
			}
			catch (Exception ex) {
				throw new SKO(ex);
			}
			finally {
				ReleaseClient();
			}

			this.O("Message flags set correctly.", null);
		}

		/// <summary>
		/// Differs from K() only by the client.NO() call before client.PN(labels).
		/// </summary>
		public void w() {
			try {
				AcquireClient();
				client.N("\"" + C.ph("mailbox") + "\"");
				client.NG();
				client.Pa(C.ph("id"));
				client.NO();
				client.PN(C.ph("labels"));
				C.EA("success", "true");
			}
			catch (Exception ex) {
				throw new SKO(ex);
			}
			finally {
				ReleaseClient();
			}
			
			this.O("Message labels set correctly.", null );
		}

		public void K() {
			try {
				AcquireClient();
				client.N("\"" + C.ph("mailbox") + "\"");
				client.NG();
				client.Pa(C.ph("id"));
				client.PN(C.ph("labels"));
				C.EA("success", "true");
			}
			catch (Exception ex) {
				throw new SKO(ex);
			}
			finally {
				ReleaseClient();
			}
			
			this.O("Message labels set correctly.", null );
		}

		/// <summary>
		/// Passes labels to client.PP and then calls client.Nz, unlike w() and K(), which use PN.
		/// </summary>
		public void U() {
			try {
				AcquireClient();
				client.N("\"" + C.ph("mailbox") + "\"");
				client.NG();
				client.Pa(C.ph("id"));
				client.PP(C.ph("labels"));
				client.Nz();

				C.EA("success", "true");
			}
			catch (Exception ex) {
				throw new SKO(ex);
			}
			finally {
				ReleaseClient();
			}

			this.O("Message labels delete correctly.", null);
		}

		// Sets whether the gmail extensions are on or off
		public void x(bool enabled) {
			// Must be set before an operation runs, because AcquireClient reads it to decide
			// whether to send "CheckGmailExtensions=false".
			gmailExtensions = enabled;
		}

		// Create a new mailbox on the mail server
		public void O() {
			try {
				AcquireClient();
				client.N("\"" + C.ph("mailbox") + "\"");
				client.NL();
				C.EA("success", "true");
			}
			catch (Exception ex) {
				throw new SKO(ex);
			}
			finally {
				ReleaseClient();
			}

			this.O("Mailbox created successfully.", null);
		}

		// Deletes a message or list of messages on the mail server
		public void R() {
			try {
				AcquireClient();
				client.N("\"" + C.ph("mailbox") + "\"");
				client.NG();
				client.Pa(C.ph("id"));
				client.ND();
				if (GBa.U(C.ph("purge"))) {
					client.Nh();
				}
				C.EA("success", "true");
			}
			catch (Exception ex) {
				throw new SKO(ex);
			}
			finally {
				ReleaseClient();
			}

			this.O("Message Successfully Deleted", null);
		}

		// Deletes a mailbox on the mail server
		public void g() {
			try {
				AcquireClient();
				client.N("\"" + C.ph("mailbox") + "\"");
				client.Na();
				C.EA("success", "true");
			}
			catch (Exception ex) {
				throw new SKO(ex);
			}
			finally {
				ReleaseClient();
			}

			this.O("Mailbox deleted successfully.", null);
		}

		// Select a mailbox from the mail server
		public void N() {
			// Unlike the other operations, this passes the mailbox name to client.N without adding
			// double quotes.
			try {
				AcquireClient();
				client.N(C.ph("mailbox"));
				client.NG();
				C.EA("mailbox", client.w());
				C.EA("messagecount", "" + client.a());
				C.EA("unreadmessagecount", "" + client.NK());
				C.EA("mailboxflags", client.R());
			}
			catch (Exception ex) {
				throw new SKO(ex);
			}
			finally {
				ReleaseClient();
			}

			this.O(C.ph("mailbox"), null);
		}

		// Select a message from the specified mailbox on the mail server
		public void l() {
			// Flags are set before any fetch: fetchingFullMessage turns off part-by-id matching in
			// T, and singleMessageMode stops o from collecting. When the gmailExtensions flag is
			// set, labels and thread id are fetched by separate Nv calls before "FetchOption=FULL"
			// is restored. The final Nv runs with collectingParts true so every part is recorded.
			string subject = "";
			try {
				AcquireClient();
				client.a(true);
				client.N("\"" + C.ph("mailbox") + "\"");
				fetchingFullMessage = true;
				singleMessageMode = true;
				client.NC();
				client.Pa(C.ph("id"));
				if (this.gmailExtensions) {
					showLabels = SKh.P(C.ph("showlabels"), false);
					showThreadId = SKh.P(C.ph("showthreadid"), false);
					if (showLabels) {
						currentMailbox = client.w();
						client.Ph("FetchOption=(X-GM-LABELS)");
						client.Nv();
					}
					if (showThreadId) {
						client.Ph("FetchOption=(X-GM-THRID)");
						client.Nv();
					}

					client.Ph("FetchOption=FULL");
				}
				collectingParts = true;
				client.Nv();
				collectingParts = false;

				// With the gmailExtensions flag set, client.O() returning 0 after the fetch is
				// reported as an unknown id.
				if (this.gmailExtensions && client.O() == 0) {
					throw new SKO("No mail found. Please specify a valid id and try again.");
				}

				client.NT();
				client.NI();
				C.EA("id", C.ph("id"));
				C.EA("headers", client.j());
				C.EA("fromname", GetSenderName(client.q()));
				C.EA("fromemail", this.R(client.q()));
				// First pass collects comma-joined To and Cc emails and names for the toemail,
				// toname, ccemail and ccname fields; Bcc entries are left out here.
				string toEmails = "", toNames = "", ccEmails = "", ccNames = "";
				for (int index = 0; index < client.NN(); index++) {
					int addressType = client.PF(index);
					switch (addressType) {
					case AddressTypeTo:
						toEmails += client.Pg(index) + ",";
						toNames += client.PY(index) + ",";
						break;
					case AddressTypeCc:
						ccEmails += client.Pg(index) + ",";
						ccNames += client.PY(index) + ",";
						break;
					}
				}

				string toList = "";
				string ccList = "";
				string bccList = "";
				
				// Second pass builds display lists joined by "; ": an entry with a name becomes
				// "Name" <email> and one without becomes the bare email. For example, ("Ann", e1)
				// then ("", e2) gives "\"Ann\" <e1>; e2".
				for (int index = 0; index < client.NN(); index++) {
					int addressType = client.PF(index);
					switch (addressType) {
					case AddressTypeTo:
						if (toList.Length > 0) {
							toList += "; ";
						}

						if (client.PY(index).Length > 0) {
							string prefix = toList; 
							string[] pieces = { prefix, "\"", client.PY(index), "\" <", client.Pg(index), ">" };
							toList = string.Concat(pieces);
						}
						else {
							toList += client.Pg(index);
						}
						break;
					case AddressTypeCc:
						if (ccList.Length > 0) {
							ccList += "; ";
						}
						if (client.PY(index).Length > 0) {
							string prefix = ccList; 
							string[] pieces = { prefix, "\"", client.PY(index), "\" <", client.Pg(index), ">" }; 
							ccList = string.Concat(pieces);
						}
						else {
							ccList += client.Pg(index);
						}
						break;
					case AddressTypeBcc:
						if (bccList.Length > 0) {
							bccList += "; ";
						}
						if (client.PY(index).Length > 0) {
							string prefix = bccList; 
							string[] pieces = { prefix, "\"", client.PY(index), "\" <", client.Pg(index), ">" }; 
							bccList = string.Concat(pieces);
						}
						else {
							bccList += client.Pg(index);
						}
						break;
					}
				}
							
				if (!SKh.KO(client.q())) {
					C.EA("from", client.q());
				}
				if (!SKh.KO(toList)) {
					C.EA("to", toList);
				}
				if (!SKh.KO(ccList)) {
					C.EA("cc", ccList);
				}
				if (!SKh.KO(bccList)) {
					C.EA("bcc", bccList);
				}
				if (toEmails.Length > 0) {
					toEmails = SIR.R(toEmails, 0, toEmails.Length - 1);
				}

				if (toNames.Length > 0) {
					toNames = SIR.R(toNames, 0, toNames.Length - 1);
				}

				C.EA("toemail", toEmails);
				C.EA("toname", toNames);

				if (ccEmails.Length > 0) {
					ccEmails = SIR.R(ccEmails, 0, ccEmails.Length - 1);
				}

				if (ccNames.Length > 0) {
					ccNames = SIR.R(ccNames, 0, ccNames.Length - 1);
				}

				C.EA("ccemail", ccEmails);
				C.EA("ccname", ccNames);
				C.EA("date", client.f());
				C.EA("size", "" + client.Nw());
				C.EA("subject", client.Np());
				subject = client.Np();
				C.EA("flags", client.v());
				
				// When T found a text part, its content replaces the full body, unless fetching it
				// yields an empty string; then the full body is kept.
				if (textPartId.Equals("")) {
					C.EA("body", client.NY());
				}
				else {
					string fullBody = client.NY();
					fetchingFullMessage = true;
					client.Po(textPartId);
					if (!client.NY().Equals("")) {
						C.EA("body", client.NY());
					}
					else {
						C.EA("body", fullBody);
					}
				}
				C.EA("attachments", "" + attachmentCount);

				if (this.gmailExtensions) {
					if (showLabels) {
						C.EA("labels", client.Nm());
					}
					if (showThreadId) {
						C.EA("threadid", client.NR());
					}
					if (showThreadId) {
						C.EA("msgid", client.x());
					}
				}
				
				// Outputs every part T recorded during the fetch, attachments and text parts
				// alike.
				for (int index = 0; index < messageParts.P(); index++) {
					GGG part = (GGG)messageParts.K(index);
					C.EA("part:contenttype#", part.w);
					C.EA("part:filename#", part.R);
					C.EA("part:id#", part.A);
					C.EA("part:size#", "" + part.a);
				}
			}
			catch (Exception ex) {
				throw new SKO(ex);
			}
			finally {
				ReleaseClient();
			}

			this.O(subject, "Message id " + C.ph("id") + " (" + subject + ").");
		}

		/// <summary>
		/// fetchingFullMessage is false so T can match the requested part by id or filename.
		/// OutputMessage runs only when exactly one message was collected. With localfile set,
		/// client.e gets the path before client.Po and the path is output as content; otherwise
		/// client.NY() is output.
		/// </summary>
		public void y() {
			try {
				AcquireClient();
				partId = C.ph("partid");
				partFilename = C.ph("partfilename");
				
				if (SKh.KO(partId) && SKh.KO(partFilename)) {
					throw new SKO("Either partid or partfilename must be defined.");
				}

				fetchingFullMessage = false;
				client.a(true);
				client.PW(GBa.U(C.ph("uidmode")));
				client.N("\"" + C.ph("mailbox") + "\"");
				client.NG();
				client.Pa(C.ph("id"));
				messages.Clear();
				client.Nv();
				if (messages.P() == 1) {
					OutputMessage((GGS)messages.K(0));
				}

				if (!SKh.KO(C.ph("localfile"))) {
					client.e(C.ph("localfile"));
				}
				client.Po(partId);
				if (!SKh.KO(C.ph("localfile"))) {
					C.EA("content", C.ph("localfile"));
				}
				else {
					C.EA("content", client.NY());
				}
			}
			catch (Exception ex) {
				throw new SKO(ex);
			}
			finally {
				ReleaseClient();
			}

			this.O("Message Part " + C.ph("partid"), "Message part " + C.ph("partid"));
		}

		/// <summary>
		/// The inner catch wraps only listing failures. Per-mailbox counts are fetched one mailbox
		/// at a time, and a failure there is ignored, so the rest of the list is still output. With
		/// outputMailboxOnly true, only names are emitted.
		/// </summary>
		public void x() {
			try {
				try {
					AcquireClient();
					mailboxes = new SJx();
					client.N(C.ph(""));
					if (GBa.U(C.ph("subscribedonly"))) {
						client.Nx();
					}
					else {
						client.Nq();
					}
				}
				catch (Exception ex) {
					throw new SKO(ex);
				}

				for (int index = 0; index < mailboxes.P(); index++) {
					string mailbox = (string)mailboxes.K(index);
					C.EA("mailbox", mailbox);

					bool mailboxOnly = SKh.P(C.ph("outputMailboxOnly"), false);
					if (!mailboxOnly) {
						try {
							client.N(mailbox);
							client.NG();
							C.EA("messages", "" + client.a());
							C.EA("recent", "" + client.NK());
							C.EA("flags", client.R());
						}
						catch (Exception) {
						}
					}
					this.O(mailbox, null);
				}
			}
			finally {
				ReleaseClient();
			}
		}

		// output a list of the messages in the current mailbox
		public void v() {
			// Builds a descending list of message numbers and hands it to j. Example: client.a()
			// 50, no maxitems, itemsperpage 10, startpageindex 2: maxItems becomes 50, offset 20,
			// startId 30, nextPageIndex 3, and 20+10 < 50 gives count 10, so "30,29,…,21". With
			// startpageindex 4, offset 40 and 40+10 >= 50 give count 10 and nextPageIndex -1.
			// Without itemsperpage, all maxItems messages from the newest down are listed.
			try {
				AcquireClient();
				bool uidMode = GBa.U(C.ph("uidmode"));
				int count, offset;
				string messageSet, separator;
				int messageNumber, listed;

				if (SKh.KO(C.ph("startid")) == false) {
					startId = SKh.m(C, "startid", "_imap:listmessages");
				}

				if (SKh.KO(C.ph("maxitems")) == false) {
					maxItems = SKh.m(C, "maxitems", "_imap:listmessages");
				}

				client.PW(uidMode);
				client.Pq(C.ph("sortcriteria"));
				client.N("\"" + C.ph("mailbox") + "\"");
				client.NG();

				// compute start and end indices if paging is used
				offset = 0;
				if (maxItems <= 0) {
					maxItems = client.a();
				}
				else {
					if (maxItems > client.a()) {
						maxItems = client.a();
					}
				}

				if (!(SKh.KO(C.ph("itemsperpage")) || SKh.KC(C.ph("itemsperpage")) <= 0)) {
					if (!SKh.KO(C.ph("startpageindex"))) {
						offset = SKh.KC(C.ph("startpageindex")) * SKh.KC(C.ph("itemsperpage"));
						startId = client.a() - offset;
						nextPageIndex = SKh.KC(C.ph("startpageindex")) + 1;
					}
					else {
						startId = client.a();
						nextPageIndex = 1;
					}

					if (offset + SKh.KC(C.ph("itemsperpage")) >= maxItems) {
						count = maxItems - offset;
						nextPageIndex = -1;
					}
					else {
						count = SKh.KC(C.ph("itemsperpage"));
					}
				}
				else {
					startId = client.a();
					nextPageIndex = -1;
					count = maxItems;
				}

				messageSet = "";
				separator = "";
				messageNumber = startId;

				// The loop stops at message 1 even when count is larger, so a short mailbox yields
				// fewer numbers.
				for (listed = 0; (messageNumber > 0) && (listed < count); messageNumber--, listed++) {
					messageSet += separator;
					messageSet += messageNumber;
					separator = ",";
				}

				j(messageSet);
			}
			catch (Exception ex) {
				throw new SKO(ex);
			}
			finally {
				ReleaseClient();
			}
		}

		/// <summary>
		/// client.N is called twice, first with the source mailbox before selecting the ids and
		/// then with the destination just before client.Nu.
		/// </summary>
		public void mH() {
			try {
				AcquireClient();
				client.N("\"" + C.ph("mailbox") + "\"");
				client.NG();
				client.Pa(C.ph("id"));
				client.N("\"" + C.ph("destination") + "\"");
				client.Nu();
				C.EA("success", "true");
			}
			catch (Exception ex) {
				throw new SKO(ex);
			}
			finally {
				ReleaseClient();
			}

			this.O("Message(s) moved successfully.", null);
		}

		/// <summary>
		/// With "data" set, that text is passed to client.Pk unchanged. Otherwise a message is
		/// composed: importance, priority and sensitivity names map to codes 0–3, and unrecognized
		/// names leave the yO defaults. Bcc is appended to the headers after yO builds them.
		/// Finally the headers, a blank line and the body are passed to client.Pk.
		/// </summary>
		public void mm() {
			try {
				AcquireClient();
				client.N("\"" + C.ph("mailbox") + "\"");
				client.NG();
				client.PU(C.ph("flags"));
				
				if (!SKh.KO(C.ph("data"))) {
					client.Pk(C.ph("data"));
				}
				else {
					string headerText = "";
					string bodyText = "";
					yO message = new yO();
					string importance = C.ph("importance").ToLower();
					if (importance.Equals("unspecified")) {
						message.c(0);
					}
					else if (importance.Equals("high")) {
						message.c(1);
					}
					else if (importance.Equals("normal")) {
						message.c(2);
					}
					else if (importance.Equals("low")) {
						message.c(3);
					}

					string priority = C.ph("priority").ToLower();
					if (priority.Equals("unspecified")) {
						message.K(0);
					}
					else if (priority.Equals("normal")) {
						message.K(1);
					}
					else if (priority.Equals("urgent")) {
						message.K(2);
					}
					else if (priority.Equals("nonurgent")) {
						message.K(3);
					}

					string sensitivity = C.ph("sensitivity").ToLower();
					if (sensitivity.Equals("unspecified")) {
						message.q(0);
					}
					else if (sensitivity.Equals("personal")) {
						message.q(1);
					}
					else if (sensitivity.Equals("private")) {
						message.q(2);
					}
					else if (sensitivity.Equals("companyconfidential")) {
						message.q(3);
					}

					string cc = C.ph("cc");
					if (!SKh.KO(cc)) {
						message.y(cc);
					}

					if (!SKh.KO(C.ph("from"))) {
						message.U(C.ph("from"));
					}

					if (!SKh.KO(C.ph("to"))) {
						message.g(C.ph("to"));
					}

					if (!SKh.KO(C.ph("subject"))) {
						message.v(C.ph("subject"));
					}

					headerText = message.O();

					if (!SKh.KO(C.ph("bcc"))) {
						headerText = headerText + "Bcc: " + C.ph("bcc") + "\r\n";
					}

					string text = C.ph("text"), html = C.ph("html");
					int attachmentTotal = C.pW("attachment");
					GBF[] parts = null;

					// HTML yields a multipart/alternative body of a plain text version made by pN
					// and the HTML itself. With attachments it becomes part 0 of the outer set;
					// without, its headers join headerText and its body follows the MIME preamble
					// line.
					if (!SKh.KO(html)) {
						GBF[] alternatives = new GBF[2];
						pN converter = new pN();

						converter.uc(html);

						GBF plainPart = alternatives[0] = new GBF();
						plainPart.D(SKh.FT(converter.H(), "utf-8"));
						plainPart.R("text/plain");
						plainPart.K(EncodingQuotedPrintable);
						plainPart.a("charset=\"UTF-8\"");

						GBF htmlPart = alternatives[1] = new GBF();
						htmlPart.D(SKh.FT(html, "utf-8"));
						htmlPart.R("text/html");
						htmlPart.K(EncodingQuotedPrintable);
						htmlPart.a("charset=\"UTF-8\"");

						GGZ encoded = GGL.B(alternatives, "multipart/alternative");
						parts = new GBF[attachmentTotal + 1];
						GBF bodyPart = parts[0] = new GBF();
						if (attachmentTotal > 0) {
							bodyPart.D(encoded.m());
							bodyPart.K(EncodingBinary);
							bodyPart.f(encoded.N());
						}
						else {
							headerText += encoded.N();
							bodyText = "This is a message encoded in MIME format.\r\n\r\n" + SKh.FW(encoded.m(), "utf-8");
						}
					}
					else if (attachmentTotal > 0 && !SKh.KO(text)) {
						parts = new GBF[attachmentTotal + 1];
						GBF bodyPart = parts[0] = new GBF();
						bodyPart.D(SKh.FT(text, "utf-8"));
						bodyPart.R("text/plain");
						bodyPart.K(EncodingQuotedPrintable);
						bodyPart.a("charset=\"UTF-8\"");
					}
					else {
						bodyText = text;
					}

					// parts already holds a body in slot 0 when HTML or text was combined with
					// attachments, so attachments start at index 1. For example, HTML plus two
					// attachments gives three slots, with attachments 0 and 1 in slots 1 and 2.
					// The GGL.U result then replaces both the header tail and bodyText.
					if (attachmentTotal > 0) {
						int partIndex = 0;
						if (parts == null) {
							parts = new GBF[attachmentTotal];
						}
						else {
							partIndex = 1;
						}

						for (int attachmentIndex = 0; partIndex < parts.Length; partIndex++, attachmentIndex++) {
							GBF attachmentPart = parts[partIndex] = new GBF();
							attachmentPart.e(C.EI("attachment", attachmentIndex));
							attachmentPart.N(SKh.a(C, C.EI("attachment", attachmentIndex)));
							attachmentPart.m(SKh.a(C, C.EI("attachment", attachmentIndex)));
							attachmentPart.w("attachment");
						}

						GGZ encoded = GGL.U(parts);
						headerText += encoded.N();
						bodyText = SKh.FW(encoded.m(), "utf-8");
					}

					client.Pk(headerText + "\r\n\r\n" + bodyText);
				}
				client.Nb();
				C.EA("success", "true");
			}
			catch (Exception ex) {
				throw new SKO(ex);
			}
			finally {
				ReleaseClient();
			}

			this.O("Message successfully put to " + C.ph("mailbox"), null);
		}

		public void mJ() {
			try {
				AcquireClient();
				client.N("\"" + C.ph("mailbox") + "\"");
				client.PJ(C.ph("newname"));
				C.EA("success", "true");
			}
			catch (Exception ex) {
				throw new SKO(ex);
			}
			finally {
				ReleaseClient();
			}

			this.O("Mailbox renamed successfully.", null);
		}

		/// <summary>
		/// includeLocation is on for the whole call and reset in finally, so only messages output
		/// here carry "location". A mailbox ending in ".*" or equal to "*" is treated as a pattern;
		/// any other name lists just the selected mailbox.
		/// </summary>
		public void mf() {
			string mailbox = C.ph("mailbox");
			
			try {
				try {
					AcquireClient();
					includeLocation = true;
					client.N(mailbox);
					client.NG();
					client.Pq(C.ph("sortcriteria"));
				}
				catch (Exception ex) {
					throw new SKO(ex);
				}
				
				if (mailbox.EndsWith(".*") || SIR.c(mailbox, "*")) {
					this.ListMatchingMailboxes(client, mailbox);
				}
				else {
					ListMailboxMessages(client.w());
				}
			}
			finally {
				includeLocation = false;
				ReleaseClient();
			}
		}

		/// <summary>
		/// For a pattern ending in ".*", the parent mailbox named by the text before ".*" is listed
		/// first, then each mailbox that client.K() and client.B(index) report after client.Nq().
		/// </summary>
		private void ListMatchingMailboxes(pq imap, string pattern) {
			imap.N("\"" + pattern + "\"");
			imap.Nq();

			if (pattern.EndsWith(".*")) {
				ListMailboxMessages(SIR.R(pattern, 0, pattern.Length - 2));
			}

			for (int index = 0; index < imap.K(); index++) {
				ListMailboxMessages(imap.B(index));
			}
		}
		/// <summary>
		/// If the request gives messagestolist, that id list is reused and no search runs.
		/// Otherwise the search results in messages are taken from last to first, up to maxItems
		/// ids, and the joined list is kept so OutputMessage can return it for later pages.
		/// </summary>
		private void ListMailboxMessages(string mailbox) {
			try {
				client.N("\"" + mailbox + "\"");

				// messages to list
				string messageList = "";
				messagesToList = C.ph("messagestolist");

				// if we don't have a list of current messages pull one to work off of
				if (SKh.KO(messagesToList)) {
					client.Ph("FetchAfterSearch=False");
					collectingParts = true;
					messages.Clear();
					client.NC();
					client.PX(C.ph(""));
					collectingParts = false;

					//create limited list
					if (SKh.KO(C.ph("maxitems")) == false) {
						maxItems = SKh.m(C, "maxitems", "imap:listmessages");
					}

					if (maxItems <= 0) {
						maxItems = client.a();
					}

					string separator = "";
					for (int index = messages.P() - 1, count = 0; index >= 0 && (count < maxItems || maxItems <= 0); index--, count++) {
						messageList += separator;
						messageList += ((GGS)messages.K(index)).T;
						separator = ",";
					}
					messagesToList = messageList;
				}
				else {
					messageList = messagesToList;
				}

				// work through page index
				string pageList = "";
				// Pages over the id list. Example: 25 ids, itemsperpage 10, startpageindex 2:
				// first 20, last 30, clamped to 25 with nextPageIndex -1, giving ids 20 to 24. A
				// first index past the end yields an empty page, and j then skips the fetch.
				if (!SKh.KO(C.ph("itemsperpage"))) {
					int first;
					if (!SKh.KO(C.ph("startpageindex"))) {
						first = SKh.KC(C.ph("startpageindex")) * SKh.KC(C.ph("itemsperpage"));
						nextPageIndex = SKh.KC(C.ph("startpageindex")) + 1;
					}
					else {
						first = 0;
						nextPageIndex = 1;
					}

					int last = first + SKh.KC(C.ph("itemsperpage"));
					string[] ids = messageList.Split(',');
					if (last >= ids.Length) {
						last = ids.Length;
						nextPageIndex = -1;
					}
					string separator = "";
					for (int index = first; index < last && index < ids.Length; index++) {
						pageList += separator;
						pageList += ids[index];
						separator = ",";
					}
				}
				else {
					pageList = messageList;
				}

				j(pageList);
			}
			catch (Exception ex) {
				throw new SKO(ex);
			}
		}
		/// <summary>
		/// Fetches and outputs the given message set. With the gmailExtensions flag set, the FULL
		/// option is replaced by an explicit item list with optional label, thread and message-id
		/// items. The fetch is skipped for an empty set, and client.O() returning 0 in extension
		/// mode returns with nothing output.
		/// </summary>
		public void j(string messageSet) {
			bool includeMessage = SKh.P(C.ph("IncludeMessage"), false);
			bool downloadAttachments = SKh.P(C.ph("DownloadAttachments"), false);
			bool overwrite = SKh.P(C.ph("Overwrite"), false);
			
			client.Ph("FetchOption=FULL");
			client.Pa(messageSet);

			if (this.gmailExtensions) {
				showLabels = SKh.P(C.ph("showlabels"), false);
				showThreadId = SKh.P(C.ph("showthreadid"), false);
				showMsgId = SKh.P(C.ph("showmsgid"), false);
				//we only need header data for this step
				string fetchItems = "FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE";
				if (showLabels) {
					fetchItems += " X-GM-LABELS";
				}
				if (showThreadId) {
					fetchItems += " X-GM-THRID";
				}
				if (showMsgId) {
					fetchItems += " X-GM-MSGID";
				}
				client.Ph("FetchOption=(" + fetchItems + ")");
			}
			collectingParts = true;
			messages.Clear();
			receivedCount = 0;
			if (!messageSet.Equals("")) {
				client.Nv();
			}
			collectingParts = false;

			if (this.gmailExtensions && client.O() == 0) {
				return;
			}
			
			// download mail itself if specified
			if (includeMessage) {
				// prepare the options
				client.a(true);
				fetchingFullMessage = true;

				// Per message: the message is saved as an .eml file under EMLFolder when a folder
				// and name exist, unless the file is already there and Overwrite is false. With
				// several messages, each gets its own subfolder named after its id. Its headers
				// and chosen body are then stored back on the GGS for OutputMessage.
				for (int index = 0; index < messages.P(); index++) {
					GGS info = (GGS)messages.K(index);

					string attachmentFolder = SKh.Fq(C.ph("AttachmentFolder"), "");
					string emlFolder = SKh.Fq(C.ph("EMLFolder"), "");
					string subFolder = "";

					if (attachmentFolder.Contains("\\")) {
						attachmentFolder = attachmentFolder.Replace("\\\\", "/");
					}

					if (!SKh.KO(attachmentFolder) && !attachmentFolder.EndsWith("/")) {
						attachmentFolder += "/";
					}

					if (emlFolder.Contains("\\")) {
						emlFolder = emlFolder.Replace("\\\\", "/");
					}

					if (!SKh.KO(emlFolder) && !emlFolder.EndsWith("/")) {
						emlFolder += "/";
					}
					if (messages.P() > 1) {
						if (this.gmailExtensions) {
							subFolder = info.W + "/";
						}
						else {
							subFolder = info.T + "/";
						}
					}

					// make an eml containing the message
					string fileName = "";
					if (this.gmailExtensions) {
						fileName = info.W;
					}
					else {
						fileName = info.T;
					}
					client.Pv(overwrite);
					client.Pa(info.T);
					client.NT();
					client.NI();
					if (!SKh.KO(emlFolder + subFolder) && !SKh.KO(fileName)) {
						SKh.t(emlFolder + subFolder);
						if (overwrite || !SKh.q(emlFolder + subFolder + fileName + ".eml")) {
							SKh.D(C, client.j(), emlFolder + subFolder + fileName + ".eml");
							SKh.x(C, client.NY(), emlFolder + subFolder + fileName + ".eml", true);
						}
					}

					C.EA("headers", client.j());
					string fullBody = client.NY(), body;

					if (textPartId.Equals("")) {
						body = fullBody;
					}
					else {
						client.Po(textPartId);
						if (!client.NY().Equals("")) {
							body = client.NY();
						}
						else {
							body = fullBody;
						}
					}

					// Named parts are saved under AttachmentFolder when both the folder and a
					// usable file name exist; otherwise the part content is fetched and kept on
					// the part as attachmentData. After saving, client.e("") is called.
					if (downloadAttachments) {
						int partCount = info.cvm.P();
						for (int partIndex = 0; partIndex < partCount; partIndex++) {
							GGG part = (GGG)info.cvm.K(partIndex);
							if (!SKh.KO(part.R)) {
								// save attachment to file if needed
								string attachmentData;
								string attachmentFileName = GetAttachmentFileName(part.R);
								if (SKh.KO(attachmentFolder) || SKh.KO(attachmentFileName)) {
									client.Po(part.A);
									attachmentData = SKh.xx(client.D());
								}
								else {
									SKh.t(attachmentFolder + subFolder);
									client.e(attachmentFolder + subFolder + attachmentFileName);
									attachmentData = "Saved to: " + attachmentFolder;
									client.Po(part.A);
									client.e("");
								}
								if (!SKh.KO(attachmentData)) {
									part.m(attachmentData);
								}
							}
						}
					}

					if (messages.x()) {
						throw new Sah("Error in IMAP.", "Id specified is not valid.");
					}

					GGS current = (GGS)messages.K(index);
					current.f(new GGB(body, client.j()));
				}
			}
			pageWisePush = SKh.P(C.ph("pagewisepush"), false);
			// Both branches output every collected message; only the order differs, and every
			// message is followed by its own this.O call.
			if (pageWisePush) {
				for (int index = 0; index < messages.P(); index++) {
					GGS current = (GGS)messages.K(index);
					OutputMessage(current);
					this.O(current.c, "Message id " + current.T + " (" + current.c + ")");
				}
			}
			else {
				for (int index = messages.P() - 1; index >= 0; index--) {
					GGS current = (GGS)messages.K(index);
					OutputMessage(current);
					this.O(current.c, "Message id " + current.T + " (" + current.c + ")");
				}
			}
		}

		// Reduces an attachment name to its last path segment
		private static string GetAttachmentFileName(string name) {
			// Keeps the text after the last '/' or '\\', so "dir/sub\\a.txt" gives "a.txt". Names
			// that are empty, spaces or dots after that, such as "..", "a/" or " . ", return "",
			// and j then keeps the data inline instead of writing a file.
			int index = Math.Max(name.LastIndexOf('/'), name.LastIndexOf('\\'));
			string fileName = index >= 0 ? name.Substring(index + 1) : name;
			if (fileName.Trim().Trim('.').Length == 0) {
				return "";
			}
			return fileName;
		}

		/// <summary>
		/// A null entry is ignored. Fields from the GGS go out one per key; from, to, cc, bcc,
		/// headers and body are skipped when SKh.KO reports them, while name, email and attachment
		/// fields are always written.
		/// </summary>
		private void OutputMessage(GGS info) {
			if (info == null) {
				return;
			}

			C.EA("id", info.T);
			C.EA("fromname", GetSenderName(info.n));
			C.EA("fromemail", this.R(info.n));
			C.EA("subject", info.c);
			C.EA("date", info.A);
			C.EA("size", "" + info.g);
			C.EA("flags", info.d);
			C.EA("toname", info.cvo);
			C.EA("toemail", info.L);
			C.EA("ccname", info.o);
			C.EA("ccemail", info.F);
			C.EA("attachments", info.r);

			if (!SKh.KO(info.n)) {
				C.EA("from", info.n);
			}

			if (!SKh.KO(info.s)) {
				C.EA("to", info.s);
			}

			if (!SKh.KO(info.k)) {
				C.EA("cc", info.k);
			}

			if (!SKh.KO(info.m)) {
				C.EA("bcc", info.m);
			}

			// The location comes from the client at output time and, when wrapped in double
			// quotes, is shortened before output; values under two characters go out unchanged.
			if (includeLocation) {
				string location = client.w();
				if (location != null && location.Length >= 2) {
					if (location.StartsWith("\"") && location.EndsWith("\"")) {
						location = SIR.R(location, 1, location.Length - 1);
					}
				}
				C.EA("location", location);
			}
			if (this.gmailExtensions) {
				if (showLabels) {
					C.EA("labels", info.U);
				}
				if (showThreadId) {
					C.EA("threadid", info.P);
				}
				if (showMsgId) {
					C.EA("msgid", info.W);
				}
			}
			SJx parts = info.cvm;
			for (int index = 0; index < parts.P(); index++) {
				GGG part = (GGG)parts.K(index);
				C.EA("part:contenttype#", part.w);
				C.EA("part:filename#", part.R);
				C.EA("part:id#", part.A);
				C.EA("part:size#", "" + part.a);
				C.EA("attachmentData#", part.N);
			}

			if (!SKh.KO(info.cvn.t)) {
				C.EA("headers", info.cvn.t);
			}

			if (!SKh.KO(info.cvn.Y)) {
				C.EA("body", info.cvn.Y);
			}

			// messagestolist and nextpageindex are repeated with every message so a caller can ask
			// for the next page without a new search.
			if (!SKh.KO(messagesToList)) {
				C.EA("messagestolist", messagesToList);
			}

			if (nextPageIndex > 0) {
				C.EA("nextpageindex", SKh.Ks(nextPageIndex));
			}
		}

		/// <summary>
		/// s, g(string) and q store overrides that AcquireClient applies after ConfigureClient and
		/// that GetClientKey uses when the request lacks server or port.
		/// </summary>
		public void s(int mode) {
			sslStartMode = mode;
		}
		public void g(string serverName) {
			server = serverName;
		}
		public void q(int portNumber) {
			port = portNumber;
		}

		public void Gh(string source, string field, string value) {
			GGF header = new GGF(field, value);
			headers.Add(header);
		}

		/// <summary>
		/// Only the mailbox name is kept; separator and flags are ignored.
		/// </summary>
		public void GT(string mailbox, string separator, string flags) {
			mailboxes.Add(mailbox);
		}

		/// <summary>
		/// Adds nothing in single-message mode or once maxItems messages were received.
		/// messageParts is copied into a new list because it is cleared right after, and
		/// attachmentNames is consumed the same way. To and Cc names and emails are joined with ",
		/// ", while the display lists use the same "; " format as l. extraInfo1 to extraInfo3 reach
		/// GGS in reverse order.
		/// </summary>
		public void o(string messageId, string subject, string messageDate, string from, string flags, long size, string extraInfo1, string extraInfo2, string extraInfo3) {
			if (!singleMessageMode && !(maxItems > 0 && receivedCount >= maxItems)) {
				SJx parts = new SJx();
				for (int index = 0; index < messageParts.P(); index++) {
					parts.Add(messageParts.K(index));
				}

				string toNames = "", toEmails = "", ccNames = "", ccEmails = "", toList = "", ccList = "", bccList = "";
				for (int index = 0; index < client.NN(); index++) {
					if (!toNames.Equals("") && client.PF(index) == AddressTypeTo) {
						toNames += ", ";
					}

					if (!toEmails.Equals("") && client.PF(index) == AddressTypeTo) {
						toEmails += ", ";
					}

					if (!ccNames.Equals("") && client.PF(index) == AddressTypeCc) {
						ccNames += ", ";
					}

					if (!ccEmails.Equals("") && client.PF(index) == AddressTypeCc) {
						ccEmails += ", ";
					}

					if (client.PF(index) == AddressTypeTo) {
						toNames += client.PY(index);
						toEmails += client.Pg(index);
					}
					else if (client.PF(index) == AddressTypeCc) {
						ccNames += client.PY(index);
						ccEmails += client.Pg(index);
					}

					switch (client.PF(index)) {
					case AddressTypeTo:
						if (toList.Length > 0) {
							toList += "; ";
						}

						if (client.PY(index).Length > 0) {
							string prefix = toList;
							string[] pieces = { prefix, "\"", client.PY(index), "\" <", client.Pg(index), ">" };
							toList = string.Concat(pieces);
						}
						else {
							toList += client.Pg(index);
						}
						break;
					case AddressTypeCc:
						if (ccList.Length > 0) {
							ccList += "; ";
						}
						if (client.PY(index).Length > 0) {
							string prefix = ccList;
							string[] pieces = { prefix, "\"", client.PY(index), "\" <", client.Pg(index), ">" };
							ccList = string.Concat(pieces);
						}
						else {
							ccList += client.Pg(index);
						}
						break;
					case AddressTypeBcc:
						if (bccList.Length > 0) {
							bccList += "; ";
						}
						if (client.PY(index).Length > 0) {
							string prefix = bccList;
							string[] pieces = { prefix, "\"", client.PY(index), "\" <", client.Pg(index), ">" };
							bccList = string.Concat(pieces);
						}
						else {
							bccList += client.Pg(index);
						}
						break;
					}
				}

				GGS info = new GGS(messageId, subject, messageDate, from, flags, size, this.attachmentNames, parts, toNames, toEmails, ccNames, ccEmails, toList, ccList, bccList, extraInfo3, extraInfo2, extraInfo1);
				messages.Add(info);
				this.attachmentNames = "";
				messageParts.Clear();
				receivedCount++;
			}
		}

		/// <summary>
		/// Forwards to T and drops contentId and contentDisposition.
		/// </summary>
		public void d(string partId, long size, string contentType, string filename, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition) {
			T(partId, size, contentType, filename, contentEncoding, parameters, multipartMode);
		}

		/// <summary>
		/// A part is recorded when collectingParts is set, or when not fetching a full message and
		/// its id or filename matches the target. A matched part with an empty filename and a
		/// text/plain or text/html type becomes textPartId, so the last such part wins. A named
		/// part counts as an attachment and its name joins attachmentNames.
		/// </summary>
		public void T(string partId, long size, string contentType, string filename, string contentEncoding, string parameters, string multipartMode) {
			// find message parts if specified
			if (collectingParts || (!fetchingFullMessage && (SIR.c(partId, this.partId) || SIR.c(filename, partFilename)))) {
				this.partId = partId;
				GGG part = new GGG(partId, size, contentType, filename);
				messageParts.Add(part);
				if (filename.Equals("")) {
					if (contentType.ToLower().Equals("text/plain") || contentType.ToLower().Equals("text/html")) {
						textPartId = partId;
					}
				}
				else {
					if (!attachmentNames.Equals("")) {
						attachmentNames += "; ";
					}
					attachmentNames += filename;
					attachmentCount++;
				}
			}
		}

		/// <summary>
		/// timeout goes through Int32.Parse, so a missing or non-numeric value throws and aborts
		/// configuration. An OAuth token is sent with a "Bearer " prefix along with P(7). Firewall
		/// types none, tunnel, socks4 and socks5 map to 0–3, and other names leave the type unset.
		/// Each internalconfig entry is passed to Ph before the fixed settings at the end.
		/// </summary>
		static private void ConfigureClient(SaO request, pq imap) {
			imap.Pi(GetSslStartMode(request));
			imap.t(request.ph("server"));
			imap.D((int)GBa.B(request.ph("port")));
			imap.a(true);

			if (!SKh.KO(request.ph("email"))) {
				imap.PR(request.ph("email"));
			}
			if (!SKh.KO(request.ph("password"))) {
				imap.PM(request.ph("password"));
			}
			if (!SKh.KO(request.ph("OAuthAccessToken"))) {
				imap.g("Bearer " + request.ph("OAuthAccessToken"));
				imap.P(7);
			}

			int timeout = Int32.Parse(request.ph("timeout"));
			imap.Pc(timeout);

			if (!SKh.KO(request.ph("firewall_server"))) {
				imap.N();
				imap.q(request.ph("firewall_server"));

				if (SKh.Fq(request.ph("firewall_type"), "").ToLower().Equals("none")) {
					imap.v(0);
				}
				else if (SKh.Fq(request.ph("firewall_type"), "").ToLower().Equals("tunnel")) {
					imap.v(1);
				}
				else if (SKh.Fq(request.ph("firewall_type"), "").ToLower().Equals("socks4")) {
					imap.v(2);
				}
				else if (SKh.Fq(request.ph("firewall_type"), "").ToLower().Equals("socks5")) {
					imap.v(3);
				}

				if (!SKh.KO(request.ph("firewall_port"))) {
					imap.c((int)GBa.B(request.ph("firewall_port")));
				}

				if (!SKh.KO(request.ph("firewall_user"))) {
					imap.R(request.ph("firewall_user"));
				}

				if (!SKh.KO(request.ph("firewall_password"))) {
					imap.i(request.ph("firewall_password"));
				}
			}

			string recordFile = request.ph("recordtofile");
			if (!SKh.KO(recordFile)) {
				imap.Ph("RecordToFile=\"" + recordFile + "\"");
			}

			if (request.pW("internalconfig") > 0) {
				int configCount = request.dL().GetAttrCount("internalconfig");
				for (int index = 0; index < configCount; index++) {
					imap.Ph(request.EI("internalconfig", index));
				}
			}

			imap.Ph("SynchronizeEvents=false");
			imap.Ph("SSLIncludeCertChain=true");
			if (SKh.P(request.ph("UseManagedSecurityAPI"), false)) {
				imap.Ph("UseManagedSecurityAPI=true");
			}
			else {
				imap.Ph("UseManagedSecurityAPI=false");
			}
		}

		/// <summary>
		/// Port "993" forces SslImplicit whatever sslmode says. Otherwise sslmode is matched
		/// ignoring case: "Explicit" gives SslExplicit (2), any unrecognized text gives
		/// SslAutomatic, and a null sslmode gives SslNone.
		/// </summary>
		static private int GetSslStartMode(SaO request) {
			string sslMode = request.ph("sslmode");
			string portText = request.ph("port");
			if (portText != null && portText.Equals("") == false && portText.Equals("993")) {
				return SslImplicit;
			}
			else if (sslMode != null) {
				if (sslMode.ToLower().Equals("explicit")) {
					return SslExplicit;
				}
				else if (sslMode.ToLower().Equals("implicit")) {
					return SslImplicit;
				}
				else if (sslMode.ToLower().Equals("none")) {
					return SslNone;
				}
				else {
					return SslAutomatic;
				}
			}
			else {
				return SslNone;
			}
		}
		/// <summary>
		/// These handlers ignore their events; only Gk does work, passing traffic to LogTransaction
		/// with this driver's request.
		/// </summary>
		public void GW(string value, int code, string description) {}
		public void on(int code) {}
		public void GC(int errorCode, string description) {}
		public void GQ(string name, string value) {}
		public void Gk(int direction, string message) {
			LogTransaction(C, direction, message);
		}
		public void oW(int code) {}
		public void F(int direction, long bytesTransferred, int percentDone, string text) {}
	}
}
