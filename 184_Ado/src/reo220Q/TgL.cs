using reo220Q;
using System;

namespace reo220Q {
	/// <summary>
	/// A class that encapsulates the interaction of the IMAP protocol. Includes the methods for connecting, authenticating, deleting and adding messages.
	/// </summary>
	internal class TgL : Tx, Tgm {
		/// <summary>
		/// The pool in which to keep imap connections
		/// </summary>
		private static NKP<string, TKN> pool = new NKP<string, TKN>();
		// Object to lock on when accessing the pool
		private static object poolLock = new Object();
		/// <summary>
		/// The query object of the request
		/// </summary>
		private UPY queryObject;
		/// <summary>
		/// The partid requested, or the id of the last part recorded
		/// </summary>
		private string partId = null;
		/// <summary>
		/// The partfilename requested, or null
		/// </summary>
		private string partFileName = null;
		/// <summary>
		/// The id of the last text/plain or text/html part
		/// </summary>
		private string textPartId = "";
		/// <summary>
		/// The log file to write to
		/// </summary>
		private string logFile = "";
		/// <summary>
		/// The list of message ids found by the search
		/// </summary>
		private string messagesToList = "";
		/// <summary>
		/// Whether to ignore the parts reported outside of a fetch
		/// </summary>
		private bool skipParts = false;
		/// <summary>
		/// Whether to ignore the message info reported by the component
		/// </summary>
		private bool skipMessageInfo = false;
		/// <summary>
		/// The number of parts with a file name
		/// </summary>
		private int attachmentCount = 0;
		/// <summary>
		/// The attachment names of the current message
		/// </summary>
		private string attachmentNames = "";
		/// <summary>
		/// The id of the first message to list
		/// </summary>
		private int startId = 0;
		/// <summary>
		/// The total number of messages to return
		/// </summary>
		private int maxItems = 0;
		/// <summary>
		/// The number of messages reported so far
		/// </summary>
		private int messageCount = 0;
		/// <summary>
		/// The index of the next page (or -1)
		/// </summary>
		private int nextPageIndex = 0;
		/// <summary>
		/// Whether debugging output is enabled
		/// </summary>
		private bool showLog = false;
		/// <summary>
		/// Set to True to enable location= output for GetMessage operation
		/// </summary>
		private bool includeLocation = false;
		/// <summary>
		/// Set to True while fetching or searching messages
		/// </summary>
		private bool fetchingParts = false;
		/// <summary>
		/// Vector used for recording mailbox names
		/// </summary>
		private NdP mailboxNames = new NdP();
		/// <summary>
		/// Whether to keep the connection open
		/// </summary>
		private bool keepAlive = false;
		/// <summary>
		/// Whether to use gmail-specific settings on the imap component
		/// </summary>
		private bool isGmail = false;
		/// <summary>
		/// Whether to show the gmail labels of the messages
		/// </summary>
		private bool showLabels = false;
		/// <summary>
		/// Whether to show the gmail thread id of the messages
		/// </summary>
		private bool showThreadId = false;
		/// <summary>
		/// Whether to include the X-GM-MSGID in the results of GetMessage and ListMessages (if enabled)
		/// </summary>
		private bool showMsgId = false;
		/// <summary>
		/// Whether to include message ids when not connected to gmail
		/// </summary>
		private bool includeMessageId = false;
		/// <summary>
		/// All of the content-ids of the message (separated by; )
		/// </summary>
		private string contentIds = "";
		/// <summary>
		/// The parts reported by the component
		/// </summary>
		private NdP mimeParts = new NdP();
		/// <summary>
		/// The messages reported by the component
		/// </summary>
		private NdP messages = new NdP();
		/// <summary>
		/// A vector containing all of the parts of the current message
		/// </summary>
		private NdP currentParts = new NdP();
		/// <summary>
		/// A vector of ids that were reported but not recorded
		/// </summary>
		private UOf<string> skippedIds = new UOf<string>();
		/// <summary>
		/// Keeps track of the valuelist of created values in core
		/// </summary>
		private Ndd valueList = null;
		/// <summary>
		/// Whether to push results of listmessages one by one, pagewise
		/// </summary>
		private bool pageWisePush = false;
		/// <summary>
		/// True during imap login
		/// </summary>
		private bool inLogin = false;
		/// <summary>
		/// Sets whether data should be inserted and retrieved as vectors, rather than as strings
		/// </summary>
		private bool useVectorItems = false;
		/// <summary>
		/// The imap component being used
		/// </summary>
		private SER imap = null;
		/// <summary>
		/// The connection id of the connection being used
		/// </summary>
		private string connectionId = null;
		/// <summary>
		/// The SSL Mode to use
		/// </summary>
		private int sslMode = -1;
		/// <summary>
		/// The server to use.  Defaults to the server connected to
		/// </summary>
		private string server = "";
		/// <summary>
		/// The SSL port to use if SSL implicit is enabled.  This is a port set after connection.  The actual connection should be specified in 'port'
		/// </summary>
		private int sslPort = -1;
		/// <summary>
		/// The part content types listed
		/// </summary>
		private NRO contentTypeList = new NRO();
		/// <summary>
		/// The part filenames listed
		/// </summary>
		private NRO fileNameList = new NRO();
		/// <summary>
		/// The part ids listed
		/// </summary>
		private NRO partIdList = new NRO();
		/// <summary>
		/// The part sizes listed
		/// </summary>
		private NRO partSizeList = new NRO();
		/// <summary>
		/// The part contents listed
		/// </summary>
		private NRO attachmentDataList = new NRO();
		/// <summary>
		/// Constructor of the class
		/// </summary>
		public TgL(NYN query) {
			j = query;
			bool skip = gS.Wp(query.dq("showlog"));
			if (!skip) {
				showLog = TKP.P(query.dq("showlog"));
			}
			skip = gS.Wp(query.dq("keepalive"));
			if (!skip) {
				keepAlive = TKP.P(query.dq("keepalive"));
			}
			skip = !gS.sb(query.dq("usevectoritems"), false);
			if (!skip) {
				useVectorItems = true;
				j.UW().dW(true);
			}
			queryObject = (UPY)j.dr("query");
		}
		
		/// <summary>
		/// Connects to the server and logs in
		/// </summary>
		private void Connect() {
			string key;
			string charset;
			bool skip = !keepAlive;
			if (!skip) {
				key = this.GetConnectionKey();
				lock (poolLock) {
					this.AcquirePooledInstance(key);
				}
			}
			else {
				imap = new SER(this);
			}
			skip = j.dq("uidmode") == null;
			if (!skip) {
				imap.Rw(TKP.P(j.dq("uidmode")));
			}
			skip = j.dq("PeekMode") == null;
			if (!skip) {
				imap.Ri(TKP.P(j.dq("PeekMode")));
			}
			skip = !isGmail;
			if (!skip) {
				imap.RF("Profile=gmail");
			}
			skip = imap.g();
			if (!skip) {
				ConfigureImap(j, imap);
				skip = !gS.Wp(j.dq("sslmode")) || sslMode == -1;
				if (!skip) {
					imap.RS(sslMode);
				}
				skip = !gS.Wp(j.dq("server")) || gS.Wp(server);
				if (!skip) {
					imap.RB(server);
				}
				skip = !gS.Wp(j.dq("port")) || sslPort == -1;
				if (!skip) {
					imap.RR(sslPort);
				}
				inLogin = true;
				try {
					imap.kM();
					charset = j.dq("MessageCharset");
					skip = gS.sr(charset, "None");
					if (!skip) {
						skip = !gS.sr(charset, "UTF-8");
						if (!skip) {
							imap.RF("Charset=" + gS.sx(j.dq("charset"), "UTF-8"));
						}
						else {
							imap.RF("Charset=" + gS.sx(charset, "UTF-8"));
						}
					}
					skip = !isGmail;
					if (!skip) {
						imap.RF("UTF7MailboxNames=False");
						imap.L("ENABLE UTF8=ACCEPT");
					}
				} finally {
					inLogin = false;
				}
			}
		}

		/**
		 * Connects and authenticates to the server.
		 * @exception Av If there is an error while trying to connect/authenticate to the server.
		 */
		public void o() {
			this.Connect();
		}
		
		/**
		 * Disconnects the pooled connections of this connection key from the server
		 * @exception Av If there is an error while trying to disconnect from the server.
		 * @return A description of the closed connections
		 */
		public string h() {
			string key = this.GetConnectionKey();
			string poolKey = key;
			string result = "";
			int index = 1;
			SER instance;
			bool skip;
			lock (poolLock) {
				while (pool.ContainsKey(poolKey)) {
					instance = pool.T(poolKey).N;
					skip = !instance.b();
					if (!skip) {
						instance.o(this);
						instance.kx();
						pool.R(poolKey);
						result = result + "Disconnected: " + instance.c() + " for user: " + instance.kg() + " ";
						instance.Dispose();
					}
					poolKey = key + index;
					index++;
				}
			}
			return result;
		}

		/**
		 * Picks an available pooled SER for the given connection key, disconnecting the other available ones, or creates a new one
		 * @param key The connection key
		 * @exception Av on error
		 */
		private void AcquirePooledInstance(string key) {
			string poolKey = key;
			int index = 1;
			bool available;
			while (pool.ContainsKey(poolKey)) {
				SER instance = pool.T(poolKey).N;
				available = instance.b();
				if (available) {
					available = !( imap == null );
					if (!available) {
						imap = instance;
						connectionId = poolKey;
						imap.o(this);
					}
					else {
						available = instance.g();
						if (available) {
							instance.kx();
						}
						instance.Dispose();
						pool.R(poolKey);
					}
				}
				poolKey = key + index;
				index++;
			}
			available = ( imap == null );
			if (available) {
				this.CreatePooledInstance(poolKey);
			}
		}

		/**
		 * Create a new SER instance, adds it to the pool, and assigns it to the variable
		 * @param key The connection id to save the new SER to
		 * @exception Av on error
		 */
		private void CreatePooledInstance(string key) {
			imap = (new SER(this));
			pool.w(key, new TKN(imap));
			connectionId = key;
		}

		/**
		 * Cleanup specific to this connection, disconnecting if not using keepalive - called in a finally clause
		 * @exception Av on error
		 */
		private void Cleanup() {
			bool skip = imap == null || keepAlive == true || (!imap.g());
			if (!skip) {
				imap.kx();
			}
			imap = null;
		}

		/**
		 * Gets the connection id of the current connection
		 * @exception Av on error
		 * @return The connection id
		 */
		private string GetConnectionKey() {
			NRO key = new NRO();
			string result;
			bool skip = gS.Wp(j.dq("connectionid"));
			if (!skip) {
				key.UH(j.dq("connectionid"));
			}
			else {
				key.UH("*");
			}
			key.UH("&");
			skip = gS.Wp(j.dq("server"));
			if (!skip) {
				key.UH(j.dq("server"));
			}
			else {
				skip = gS.Wp(server);
				if (!skip) {
					key.UH(server);
				}
				else {
					key.UH("*");
				}
			}
			key.UH("&");
			skip = gS.Wp(j.dq("port"));
			if (!skip) {
				key.UH(j.dq("port"));
			}
			else {
				skip = sslPort == -1;
				if (!skip) {
					key.UH(sslPort);
				}
				else {
					key.UH("*");
				}
			}
			key.UH("&");
			skip = gS.Wp(j.dq("email"));
			if (!skip) {
				key.UH(j.dq("email"));
			}
			else {
				key.UH("*");
			}
			key.UH("&");
			skip = gS.Wp(j.dq("password"));
			if (!skip) {
				key.UH(j.dq("password"));
			}
			else {
				key.UH("*");
			}
			key.UH("&");
			skip = gS.Wp(j.dq("OAuthAccessToken"));
			if (!skip) {
				key.UH(j.dq("OAuthAccessToken"));
			}
			else {
				key.UH("*");
			}
			key.UH("|");
			result = key.ToString();
			return result;
		}
		/**
		 * Reduces a list of addresses separated by ; to their email addresses
		 * @param addresses The address text
		 * @exception Av 
		 * @return The email addresses, separated by "; "
		 */
		private string GetEmailAddresses(string addresses) {
			string[] parts = gS.UF(addresses, ";");
			NRO result = new NRO();
			foreach (string address in parts) {
				bool separate = result.T() > 0;
				if (separate) {
					result.UH("; ");
				}
				result.UH(c(address));
			}
			return result.ToString();
		}
		
		/**
		 * Removes the email address from the "from" header
		 * @param from The From text
		 * @exception Av 
		 * @return The name part
		 */
		private string GetDisplayName(string from) {
			string name, result;
			bool skip = from.IndexOf("<") < 0;
			if (!skip) {
				name = NRJ.n(from, 0, from.IndexOf("<"));
				name = gS.bu(name);
				result = name;
			} else {
				result = from;
			}
			return result;
		}
		
		/**
		 * Prints out debugging messages to screen/memory.
		 * @param query The query.
		 * @param source From which output source is the log coming from (0 = Client, 1 = Server, 2 = Status).
		 * @param message The message being printed.
		 * @exception Av If there is an error during debugging output.
		 */
		private void Log(NYN query, int source, string message) {
			string prefix;
			int verbosity;
			string connection;
			bd logger;

			bool skip = !showLog;
			if (!skip) {
				prefix = "";
				skip = !( source == 0);
				if (!skip) {
					prefix = "IMAP Client: ";
				} else {
					skip = !( source == 1);
					if (!skip) {
						prefix = "IMAP Server: ";
					} else {
						skip = !( source == 2);
						if (!skip) {
							prefix = "IMAP Status: ";
						}
					}
				}
				try {
					skip = query == null;
					if (!skip) {
						logFile = query.dq("logfile");
						verbosity = gS.sF(query.dq("verbosity"), 0);
						connection = j.dq("connectionid");
						skip = gS.Wp(connection);
						if (!skip) {
							prefix = gS.UK("[Connection: {0}]\t{1}", new String[]{connection, prefix});
						}
						skip = !( inLogin && ( source == 0 && message != null && message.Contains("LOGIN")));
						if (!skip) {
							message = "LOGIN *****";
						}
						skip = gS.Wp(logFile);
						if (!skip) {
							logger = bd.v(logFile);
							skip = logger == null || ((verbosity != 2 || source != 2) && verbosity <= 2);
							if (!skip) {
								logger.m(source == 2 ? 2 : 3, "{0}{1}", new String[] {prefix, message});
							}
						} else {
							query.li("log#", prefix + message);
						}
					}
				} catch (Exception) {}
			}
		}
		
		/**
		 * Extracts the email address from an address
		 * @param address The address text
		 * @exception Av 
		 * @return The email address
		 */
		public string c(string address) {
			string result;
			bool skip = address.IndexOf("<") < 0;
			if (!skip) {
				address = NRJ.g(address, address.IndexOf("<") + 1);
				address = NRJ.n(address, 0, address.Length - 1);
			}
			result = address;
			return result;
		}
		
		/**
		 * Adds a flag or flags to a message
		 * @exception Av If there is an error during the operation.
		 */
		public void e() {
			try {
				this.Connect();
				imap.e("\"" + j.dq("mailbox") + "\"");
				imap.kJ();
				imap.Rp(j.dq("id"));
				imap.RU(j.dq("flags"));
				j.li("success", "true");
			} catch(Exception ex) {
				throw new Av(ex);
			} finally {
				this.Cleanup();
			}
			this.L("Message flags added correctly.", null);
		}
		
		/**
		 * Sets a flag or flags
		 * @exception Av If there is an error during the operation.
		 */
		public void I() {
			try {
				this.Connect();
				imap.e("\"" + j.dq("mailbox") + "\"");
				imap.kJ();
				imap.Rp(j.dq("id"));
				imap.kv();
				imap.RU(j.dq("flags"));
				j.li("success", "true");
			} catch(Exception ex) {
				throw new Av(ex);
			} finally {
				this.Cleanup();
			}
			this.L("Message flags set correctly.", null);
		}
		
		/**
		 * Sets (completely replaces) gmail labels for a message
		 * @exception Av If there is an error during the operation.
		 */
		public void c() {
			try {
				this.Connect();
				imap.e("\"" + j.dq("mailbox") + "\"");
				imap.kJ();
				imap.Rp(j.dq("id"));
				imap.RF("GmailMessageLabels=()");
				imap.RF("GmailResetMessageLabels");
				imap.RF("GmailAddMessageLabels=" + j.dq("labels"));
				j.li("success", "true");
			} catch(Exception ex) {
				throw new Av(ex);
			} finally {
				this.Cleanup();
			}
			this.L("Message labels set correctly.", null);
		}
		
		/**
		 * Adds gmail labels to a message
		 * @exception Av If there is an error during the operation.
		 */
		public void b() {
			try {
				this.Connect();
				imap.e("\"" + j.dq("mailbox") + "\"");
				imap.kJ();
				imap.Rp(j.dq("id"));
				imap.RF("GmailAddMessageLabels=" + j.dq("labels"));
				j.li("success", "true");
			} catch(Exception ex) {
				throw new Av(ex);
			} finally {
				this.Cleanup();
			}
			this.L("Message labels set correctly.", null);
		}
		
		/**
		 * Removes gmail labels from a message
		 * @exception Av If there is an error during the operation.
		 */
		public void D() {
			try {
				this.Connect();
				imap.e("\"" + j.dq("mailbox") + "\"");
				imap.kJ();
				imap.Rp(j.dq("id"));
				imap.RF("GmailAddMessageLabels=" + j.dq("labels"));
				imap.RF("GmailUnsetMessageLabels");
				j.li("success", "true");
			} catch(Exception ex) {
				throw new Av(ex);
			} finally {
				this.Cleanup();
			}
			this.L("Message labels delete correctly.", null);
		}
		
		/**
		 * Sets whether this if the connection is to Gmail or not
		 * @param gmail If this is a gmail connection
		 */
		public void f(bool gmail) {
			isGmail = gmail;
		}
		
		/**
		 * Sets whether message ids are included when not connected to gmail
		 * @param include Whether to include the message ids
		 */
		public void m(bool include) {
			includeMessageId = include;
		}

		/**
		 * Creates a mailbox
		 * @exception Av If there is an error while creating the mailbox.
		 */
		public void v() {
			try {
				this.Connect();
				imap.e("\"" + j.dq("mailbox") + "\"");
				imap.kb();
				j.li("success", "true");
			} catch(Exception ex) {
				throw new Av(ex);
			} finally {
				this.Cleanup();
			}
			this.L("Mailbox created successfully.", null);
		}
		
		/**
		 * Deletes a message from a mailbox.
		 * @exception Av If there is an error while deleting the message.
		 */
		public void w() {
			try {
				this.Connect();
				imap.e("\"" + j.dq("mailbox") + "\"");
				imap.kJ();
				imap.Rp(j.dq("id"));
				imap.kw();
				imap.kH();
				j.li("success", "true");
			} catch(Exception ex) {
				throw new Av(ex);
			} finally {
				this.Cleanup();
			}
			this.L("Message Successfully Deleted", null);
		}
		
		/**
		 * Deletes a mailbox.
		 * @exception Av If there is an error while deleting the mailbox.
		 */
		public void s() {
			try {
				this.Connect();
				imap.e("\"" + j.dq("mailbox") + "\"");
				imap.kD();
				j.li("success", "true");
			} catch(Exception ex) {
				throw new Av(ex);
			} finally {
				this.Cleanup();
			}
			this.L("Mailbox deleted successfully.", null);
		}
		
		/**
		 * Gets the statistics of a mailbox.
		 * @exception Av If there is any error while checking the mailbox.
		 */
		public void u() {
			try {
				this.Connect();
				imap.e(j.dq("mailbox"));
				imap.kJ();
				j.li("mailbox", imap.w());
				j.li("messagecount", Convert.ToString(imap.u()));
				j.li("unreadmessagecount", Convert.ToString(imap.Q()));
				j.li("mailboxflags", imap.D());
			} catch(Exception ex) {
				throw new Av(ex);
			} finally {
				this.Cleanup();
			}
			this.L(j.dq("mailbox"), null);
		}
		
		/**
		 * Gets the contents of a message part
		 * @exception Av If there is an error while retrieving the message part
		 */
		public void P() {
			try {
				this.Connect();
				partId = j.dq("partid");
				partFileName = j.dq("partfilename");
				bool skip = !gS.Wp(partId) || !gS.Wp(partFileName);
				if (!skip) {
					throw new Av("Either partid or partfilename must be defined.");
				}
				skipParts = false;
				imap.g(true);
				imap.Rw(TKP.P(j.dq("uidmode")));
				imap.e("\"" + j.dq("mailbox") + "\"");
				imap.kJ();
				imap.Rp(j.dq("id"));
				messages.Clear();
				imap.kS();
				imap.Ra(gS.sy(j.dq("overwrite"), false));
				skip = !(messages.y() == 1);
				if (!skip) {
					OutputMessage((TgR)messages.h(0), true);
				}
				skip = gS.Wp(j.dq("localfile"));
				if (!skip) {
					imap.y(j.dq("localfile"));
				}
				imap.RN(partId);
				skip = gS.Wp(j.dq("localfile"));
				if (!skip) {
					j.li("content", j.dq("localfile"));
				}
				else {
					skip = !j.UW().dU("operation").ToLower().Equals("imapgetpart");
					if (!skip) {
						j.li("content", gS.bk(imap.f()));
					}
					else {
						j.li("content", imap.n());
					}
				}
			} catch(Exception ex) {
				throw new Av(ex);
			} finally {
				this.Cleanup();
			}
			this.L("Message Part " + j.dq("partid"), "Message part " + j.dq("partid"));
		}
		
		/**
		 * Lists all of the mailboxes and subfolders.
		 * @exception Av If there is an error while listing the mailboxes.
		 */
		public void y() {
			try {
				try {
					this.Connect();
					mailboxNames = new NdP();
					imap.e(j.dq(""));
					bool skip = !TKP.P(j.dq("subscribedonly"));
					if (!skip) {
						imap.kf();
					} else {
						imap.kl();
					}
				} catch (Exception ex) {
					throw new Av(ex);
				}
				for (int index = 0; index < mailboxNames.y(); index++) {
					string mailbox = (string)mailboxNames.h(index);
					j.li("mailbox", mailbox);
					bool mailboxOnly = gS.sb(j.dq("outputMailboxOnly"), false);
					bool skip = mailboxOnly;
					if (!skip) {
						try {
							imap.e(mailbox);
							imap.kJ();
							j.li("messages", Convert.ToString(imap.u()));
							j.li("recent", Convert.ToString(imap.Q()));
							j.li("flags", imap.D());
						} catch (Exception) {
						}
					}
					this.L(mailbox, null);
				}
			} finally {
				this.Cleanup();
			}
		}
		
		/**
		 * Lists all messages in a selected mailbox.
		 * @param preferHtml Whether to return the text/html body rather than the text/plain one
		 * @exception Av If there is an error while listing the messages.
		 */
		public void h(bool preferHtml) {
			try {
				this.Connect();
				bool uidMode = TKP.P(j.dq("uidmode"));
				int count, offset, itemsPerPage;
				NRO ids;
				int id, listed;
				// Update start id or max items wanted from the query if it's explicitly listed
				bool skip = gS.Wp(j.dq("startid"));
				if (!skip) {
					startId = gS.e(j, "startid", "_imap:listmessages");
				}
				skip = gS.Wp(j.dq("maxitems"));
				if (!skip) {
					maxItems = gS.e(j, "maxitems", "_imap:listmessages");
				}
				// Only skip selecting the mailbox when using keepalive and there is a rows.next present
				skip = keepAlive && (!gS.Wp(j.dq("rows@next")));
				if (!skip) {
					imap.Rw(uidMode);
					imap.RX(j.dq("sortcriteria"));
					imap.e("\"" + j.dq("mailbox") + "\"");
					imap.kJ();
				}
				offset = 0;
				skip = !(maxItems > 0);
				if (!skip) {
					skip = maxItems <= imap.u();
					if (!skip) {
						maxItems = imap.u();
					}
				} else {
					maxItems = imap.u();
				}
				skip = gS.Wp(j.dq("itemsperpage")) || gS.WA(j.dq("itemsperpage")) <= 0;
				if (!skip) {
					itemsPerPage = gS.WA(j.dq("itemsperpage"));
					skip = gS.Wp(j.dq("startpageindex"));
					if (!skip) {
						offset = gS.WA(j.dq("startpageindex")) * itemsPerPage;
						startId = imap.u() - offset;
						nextPageIndex = gS.WA(j.dq("startpageindex")) + 1;
					} else {
						startId = imap.u();
						nextPageIndex = 1;
					}
					skip = (offset + gS.WA(j.dq("itemsperpage"))) < maxItems;
					if (!skip) {
						count = maxItems - offset;
						nextPageIndex = -1;
					} else {
						count = gS.WA(j.dq("itemsperpage"));
					}
				} else {
					startId = imap.u();
					nextPageIndex = -1;
					count = maxItems;
				}
				ids = new NRO();
				for (id = startId, listed = 0; id > 0 && listed < count; id--, listed++) {
					bool separate = listed > 0;
					if (separate) {
						ids.UH(",");
					}
					ids.UH(id);
				}
				this.R(ids.ToString(), preferHtml);
			} catch (Exception ex) {
				throw new Av(ex);
			} finally {
				this.Cleanup();
			}
		}
			
		/**
		 * Moves messages to another mailbox
		 * @exception Av If there is an error while moving the messages.
		 */
		public void n() {
			try {
				this.Connect();
				imap.e("\"" + j.dq("mailbox") + "\"");
				imap.kJ();
				imap.Rp(j.dq("id"));
				imap.e("\"" + j.dq("destination") + "\"");
				imap.ku();
				imap.e("\"" + j.dq("mailbox") + "\"");
				imap.kH();
				j.li("success", "true");
			} catch(Exception ex) {
				throw new Av(ex);
			} finally {
				this.Cleanup();
			}
			this.L("Message(s) moved successfully.", null);
		}
		
		/**
		 * Adds a new message to a mailbox
		 * @exception Av If there is an error during the operation.
		 */
		public void Z() {
			try {
				this.Connect();
				imap.e("\"" + j.dq("mailbox") + "\"");
				imap.kJ();
				imap.Rg(j.dq("flags"));
				bool skip = gS.Wp(j.dq("data"));
				if (!skip) {
					imap.RT(j.dq("data"));
				} else {
					string headers = "", body = "";
					NI message = new NI();
					string importance = j.dq("importance").ToLower();
					skip = !(importance.Equals("unspecified"));
					if (!skip) {
						message.J(0);
					} else {
						skip = !(importance.Equals("high"));
						if (!skip) {
							message.J(1);
						} else {
							skip = !(importance.Equals("normal"));
							if (!skip) {
								message.J(2);
							} else {
								skip = !(importance.Equals("low"));
								if (!skip) {
									message.J(3);
								}
							}
						}
					}
					string priority = j.dq("priority").ToLower();
					skip = !(priority.Equals("unspecified"));
					if (!skip) {
						message.w(0);
					} else {
						skip = !(priority.Equals("normal"));
						if (!skip) {
							message.w(1);
						} else {
							skip = !(priority.Equals("urgent"));
							if (!skip) {
								message.w(2);
							} else {
								skip = !(priority.Equals("nonurgent"));
								if (!skip) {
									message.w(3);
								}
							}
						}
					}
					string sensitivity = j.dq("sensitivity").ToLower();
					skip = !(sensitivity.Equals("unspecified"));
					if (!skip) {
						message.h(0);
					} else {
						skip = !(sensitivity.Equals("personal"));
						if (!skip) {
							message.h(1);
						} else {
							skip = !(sensitivity.Equals("private"));
							if (!skip) {
								message.h(2);
							} else {
								skip = !(sensitivity.Equals("companyconfidential"));
								if (!skip) {
									message.h(3);
								}
							}
						}
					}
					string cc = j.dq("cc");
					skip = gS.Wp(cc);
					if (!skip) {
						message.X(cc);
					}
					skip = gS.Wp(j.dq("from"));
					if (!skip) {
						message.c(j.dq("from"));
					}
					skip = gS.Wp(j.dq("to"));
					if (!skip) {
						message.b(j.dq("to"));
					}
					skip = gS.Wp(j.dq("subject"));
					if (!skip) {
						message.e(j.dq("subject"));
					}
					headers = message.A();
					skip = gS.Wp(j.dq("bcc"));
					if (!skip) {
						headers += "Bcc: " + j.dq("bcc") + "\r\n";
					}
					string text = j.dq("text");
					string html = j.dq("html");
					int attachments = j.da("attachment");
					bY[] parts = null;
					skip = gS.Wp(html);
					if (!skip) {
						bY[] alternatives = new bY[2];
						Um converter = new Um();
						converter.K(html);
						bY plainPart;
						alternatives[0] = plainPart = new bY();
						plainPart.j(gS.Uw(converter.c(), "utf-8"));
						plainPart.m("text/plain");
						plainPart.g(1);
						plainPart.v("charset=\"UTF-8\"");
						bY htmlPart;
						alternatives[1] = htmlPart = new bY();
						htmlPart.j(gS.Uw(html, "utf-8"));
						htmlPart.m("text/html");
						htmlPart.g(1);
						htmlPart.v("charset=\"UTF-8\"");
						bx alternative = bq.e(alternatives, "multipart/alternative");
						parts = new bY[attachments + 1];
						bY bodyPart;
						parts[0] = bodyPart = new bY();
						skip = attachments <= 0;
						if (!skip) {
							bodyPart.j(alternative.X());
							bodyPart.g(4);
							bodyPart.D(alternative.h());
						} else {
							headers = headers + alternative.h();
							body = "This is a message encoded in MIME format.\r\n\r\n" + gS.UG(alternative.X(), "utf-8");
						}
					} else {
						skip = attachments <= 0 || gS.Wp(text);
						if (!skip) {
							parts = new bY[attachments + 1];
							bY bodyPart;
							parts[0] = bodyPart = new bY();
							bodyPart.j(gS.Uw(text, "utf-8"));
							bodyPart.m("text/plain");
							bodyPart.g(1);
							bodyPart.v("charset=\"UTF-8\"");
						} else {
							body = text;
						}
					}
					skip = attachments <= 0;
					if (!skip) {
						int index = 0;
						skip = !(parts == null);
						if (!skip) {
							parts = new bY[attachments];
						} else {
							index = 1;
						}
						for (int attachment = 0; index < parts.Length; index++, attachment++) {
							bY attachmentPart;
							parts[index] = attachmentPart = new bY();
							attachmentPart.s(j.lp("attachment", attachment));
							attachmentPart.f(gS.T(j, j.lp("attachment", attachment)));
							attachmentPart.Q(gS.T(j, j.lp("attachment", attachment)));
							attachmentPart.R("attachment");
						}
						bx mixed = bq.D(parts);
						headers = headers + mixed.h();
						body = gS.UG(mixed.X(), "utf-8");
					}
					imap.RT(headers + "\r\n\r\n" + body);
				}
				imap.kk();
				j.li("success", "true");
			} catch(Exception ex) {
				throw new Av(ex);
			} finally {
				this.Cleanup();
			}
			this.L("Message successfully put to " + j.dq("mailbox"), null);
		}
		
		/**
		 * Removes a flag or flags from a message
		 * @exception Av If there is an error during the operation.
		 */
		public void JL() {
			try {
				this.Connect();
				imap.e("\"" + j.dq("mailbox") + "\"");
				imap.kJ();
				imap.Rp(j.dq("id"));
				imap.Rg(j.dq("flags"));
				imap.ko();
				j.li("success", "true");
			} catch(Exception ex) {
				throw new Av(ex);
			} finally {
				this.Cleanup();
			}
			this.L("Message flags removed correctly.", null);
		}
		
		/**
		 * Renames a mailbox.
		 * @exception Av If there is an error while renaming the mailbox.
		 */
		public void JJ() {
			try {
				this.Connect();
				imap.e("\"" + j.dq("mailbox") + "\"");
				imap.RH(j.dq("newname"));
				j.li("success", "true");
			} catch(Exception ex) {
				throw new Av(ex);
			} finally {
				this.Cleanup();
			}
			this.L("Mailbox renamed successfully.", null);
		}
		
		/**
		 * Gets the contents of a specific message or messages.
		 * @exception Av If there is an error while retrieving the message
		 */
		public void Ja() {
			string mailbox = j.dq("mailbox");
			try {
				try {
					this.Connect();
					includeLocation = true;
					imap.e(mailbox);
					imap.kJ();
					imap.RX(j.dq("sortcriteria"));
				} catch (Exception ex) {
					throw new Av(ex);
				}
				bool skip = !mailbox.EndsWith(".*") && !NRJ.e(mailbox, "*");
				if (!skip) {
					this.ListWildcardMailboxes(imap, mailbox);
				} else {
					this.ListMailbox(imap.w());
				}
			} finally {
				includeLocation = false;
				this.Cleanup();
			}
		}
		
		/**
		 * Lists a given mailboxes's messages based on a mailbox name with a wildcard - i.e. "inbox.*"
		 * @param component The IMAP server component variable
		 * @param filter The filter passed to the query
		 * @exception Av On error
		 */
		private void ListWildcardMailboxes(SER component, string filter) {
			component.e("\"" + filter + "\"");
			component.kl();
			int index;
			bool listParent = filter.EndsWith(".*");
			if (listParent) {
				this.ListMailbox(NRJ.n(filter, 0, filter.Length - 2));
			}
			for (index = 0; index < component.T(); index++) {
				this.ListMailbox(component.Ro(index));
			}
		}

		/**
		 * Lists a given mailbox
		 * @param mailbox The mailbox to list
		 * @exception Av on error
		 */
		private void ListMailbox(string mailbox) {
			try {
				NRO pageIds = new NRO();
				NRO allIds = new NRO();
				imap.e("\"" + mailbox + "\"");
				int index, listed, first, last, itemsPerPage;
				string[] ids;
				bool skip = !gS.Wp(j.dq("messagestolist"));
				if (!skip) {
					imap.RF("FetchAfterSearch=False");
					fetchingParts = true;
					messages.Clear();
					imap.kT();
					imap.Re(j.dq(""));
					fetchingParts = false;
					skip = gS.Wp(j.dq("maxitems"));
					if (!skip) {
						maxItems = gS.e(j, "maxitems", "imap:listmessages");
					}
					skip = maxItems > 0;
					if (!skip) {
						maxItems = imap.u();
					}
					for (index = messages.y() - 1, listed = 0; index >= 0; index--, listed++) {
						skip = listed >= maxItems && maxItems > 0;
						if (skip) {
							break;
						}
						allIds.UH(allIds.T() == 0 ? "" : ",").UH(((TgR)messages.h(index)).T);
					}
					messagesToList = allIds.ToString();
				} else {
					allIds.UH(j.dq("messagestolist"));
				}

				skip = gS.Wp(j.dq("itemsperpage")) || gS.WA(j.dq("itemsperpage")) <= 0;
				if (!skip) {
					itemsPerPage = gS.WA(j.dq("itemsperpage"));
					skip = gS.Wp(j.dq("startpageindex"));
					if (!skip) {
						first = gS.WA(j.dq("startpageindex")) * itemsPerPage;
						nextPageIndex = gS.WA(j.dq("startpageindex")) + 1;
					} else {
						first = 0;
						nextPageIndex = 1;
					}
					last = first + itemsPerPage;
					ids = gS.Ue(allIds.ToString(), ',');
					skip = last < ids.Length;
					if (!skip) {
						last = ids.Length;
						nextPageIndex = -1;
					}
					for (index = first; index < last && index < ids.Length; index++) {
						pageIds.UH(pageIds.T() == 0 ? "" : ",").UH(ids[index]);
					}
				} else {
					pageIds = allIds;
				}
				this.R(pageIds.ToString(), gS.sb(j.dq(""), true));

			} catch (Exception ex) {
				throw new Av(ex);
			}
		}

		/**
		 * Fetches the given messages and outputs them
		 * @param ids The message ids
		 * @param preferHtml Whether to return the text/html body rather than the text/plain one
		 */
		public void R(string ids, bool preferHtml) {
			bool downloadAttachments = gS.sb(j.dq("DownloadAttachments"), false);
			bool overwrite = gS.sb(j.dq("Overwrite"), false);
			bool includeMessage = (queryObject == null || queryObject.f() == null || (fm.gk(queryObject.f().xB(), "IncludeMessage")) == null) ? gS.sb(j.dq("IncludeMessage"), false) : gS.sb(fm.gk(queryObject.f().xB(), "IncludeMessage"), false);
			imap.RF("FetchOption=(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)");
			imap.Rp(ids);
			bool skip;
			if (isGmail) {
				showLabels = ((queryObject == null || queryObject.f() == null || (fm.gk(queryObject.f().xB(), "showlabels")) == null) ? gS.sb(j.dq("showlabels"), true) : gS.sb(fm.gk(queryObject.f().xB(), "showlabels"), true));
				showThreadId = ((queryObject == null || queryObject.f() == null || (fm.gk(queryObject.f().xB(), "showthreadid")) == null) ? gS.sb(j.dq("showthreadid"), true) : gS.sb(fm.gk(queryObject.f().xB(), "showthreadid"), true));
				showMsgId = ((queryObject == null || queryObject.f() == null || (fm.gk(queryObject.f().xB(), "showmsgid")) == null) ? gS.sb(j.dq("showmsgid"), true) : gS.sb(fm.gk(queryObject.f().xB(), "showmsgid"), true));
				string fetchOption = "FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE";
				if (showLabels) {
					fetchOption = fetchOption + " X-GM-LABELS";
				}
				if (showThreadId) {
					fetchOption = fetchOption + " X-GM-THRID";
				}
				if (showMsgId) {
					fetchOption = fetchOption + " X-GM-MSGID";
				}
				imap.RF("FetchOption=(" + fetchOption + ")");
			}
			fetchingParts = true;
			messages.Clear();
			messageCount = 0;
			if (!( ids.Equals(""))) {
				imap.kS();
			}
			fetchingParts = false;
			if (!(isGmail && imap.A() == 0)) {
				if (includeMessage || downloadAttachments) {
					string attachmentFolder = gS.sx(j.dq("AttachmentFolder"), "");
					skip = !gS.Wp(attachmentFolder);
					if (!skip) {
						skip = ( queryObject == null || queryObject.f() == null);
						if (!skip) {
							attachmentFolder = gS.sx(fm.gk(queryObject.f().xB(), "AttachmentFolder"), "");
						}
					}
					string emlFolder = gS.sx(j.dq("EMLFolder"), "");
					skip = !gS.Wp(emlFolder);
					if (!skip) {
						skip = ( queryObject == null || queryObject.f() == null);
						if (!skip) {
							emlFolder = gS.sx(fm.gk(queryObject.f().xB(), "EMLFolder"), "");
						}
					}
					skip = !attachmentFolder.Contains("\\");
					if (!skip) {
						attachmentFolder = attachmentFolder.Replace("\\\\", "/");
					}
					skip = gS.Wp(attachmentFolder) || (attachmentFolder.EndsWith("/"));
					if (!skip) {
						attachmentFolder += "/";
					}
					skip = !emlFolder.Contains("\\");
					if (!skip) {
						emlFolder = emlFolder.Replace("\\\\", "/");
					}
					skip = gS.Wp(emlFolder) || (emlFolder.EndsWith("/"));
					if (!skip) {
						emlFolder += "/";
					}
					skip = gS.Wp(emlFolder) && gS.sb(j.dq("AutoDecodeHeaders"), true);
					if (!skip) {
						imap.RF("AutoDecodeHeaders=False");
					}
					skip = !gS.Wp(attachmentFolder);
					if (!skip) {
						imap.RF("FetchTextAndHeaders=true");
					}
					imap.g(true);
					imap.RF("AutoDecodeText=False");
					skipParts = true;
					skipMessageInfo = true;
					for (int index = 0; index < messages.y(); index++) {
						TgR message = (TgR)messages.h(index);
						string subfolder = "";
						bool organize = gS.sb(j.dq("OrganizeAttachmentsInSubfolders"), true);
						skip = !organize;
						if (!skip) {
							skip = messages.y() <= 0;
							if (!skip) {
								skip = !( isGmail && !gS.Wp(message.i));
								if (!skip) {
									subfolder = message.i + "/";
								} else {
									subfolder = message.T + "/";
								}
							}
						}
						skip = !( isGmail && !gS.Wp(message.i));
						string name;
						if (!skip) {
							name = message.i;
						} else {
							name = message.T;
						}
						imap.Ra(overwrite);
						imap.Rp(message.T);
						imap.kc();
						string body = null;
						skip = gS.Wp(emlFolder);
						if (!skip) {
							this.SaveEml(emlFolder, subfolder, name, overwrite);
						}
						string headers = imap.o();
						string text = imap.n();
						string bodyPartId = "";
						foreach (TKC candidate in message.D) {
							if (preferHtml && candidate.K.ToLower().Equals("text/html") || !preferHtml && candidate.K.ToLower().Equals("text/plain")) {
								bodyPartId = candidate.G;
								break;
							}
						}
						Tgz info = null;
						skip = !bodyPartId.Equals("");
						if (!skip) {
							body = text;
							info = Tgz.e(imap);
							skip = !info.J;
							if (!skip) {
								body = "";
							} else {
								skip = !info.L;
								if (!skip) {
									try {
										body = gS.bs(text);
									} catch (Av) { }
								}
							}
						} else {
							imap.RN(bodyPartId);
							skip = imap.n().Equals("");
							if (!skip) {
								body = imap.n();
							} else {
								body = text;
							}
						}
						skip = !( gS.sb(j.dq("_decodebase64email"), false) && imap.o().Contains("Content-Transfer-Encoding: base64"));
						if (!skip) {
							try {
								body = gS.bs(body);
							} catch (Av) { }
						}
						NRO attachmentHeaders = new NRO();
						skip = !downloadAttachments;
						string partContent;
						if (!skip) {
							int partCount = message.D.y();
							skip = !( partCount == 0 && info != null && info.J);
							if (!skip) {
								string fileName = info.T == null ? gS.m() : info.T;
								skip = !gS.Wp(attachmentFolder);
								if (!skip) {
									partContent = info.L ? imap.n() : gS.bk(imap.f());
								} else {
									string path = GetAttachmentPath(attachmentFolder, subfolder, fileName, overwrite);
									byte[] data = info.L ? gS.bq(imap.f()) : imap.f();
									gS.J(j, data, path);
									partContent = "Saved to: " + attachmentFolder;
								}
								skip = gS.Wp(partContent);
								if (!skip) {
									message.D.Add(new TKC("0", message.coo, info.j, "attachment", fileName));
									((TKC)message.D.h(0)).pE(partContent);
									message.e = fileName;
								}
							}
							for (int partIndex = 0; partIndex < partCount; partIndex++) {
								TKC part = (TKC)message.D.h(partIndex);
								skip = gS.Wp(part.M);
								if (!skip) {
									skip = !( part.M.Equals("attachment"));
									if (!skip) {
										skip = !gS.Wp(attachmentFolder);
										if (!skip) {
											imap.RN(part.G);
											partContent = gS.bk(imap.f());
										} else {
											string path = GetAttachmentPath(attachmentFolder, subfolder, part.S, overwrite);
											imap.y(path);
											partContent = "Saved to: " + attachmentFolder;
											imap.RN(part.G);
											imap.y("");
										}
										skip = gS.Wp(partContent);
										if (!skip) {
											part.pE(partContent);
										}
										imap.Ry(part.G);
										attachmentHeaders.UH(imap.o()).UH("\n\n");
									}
								}
							}
						}
						string contentIdList = "";
						string[] lines = gS.Jh(gS.WV(attachmentHeaders), false, "\n");
						bool inHeader = false, found = false;
						int line;
						for (line = 0; line < lines.Length; line++) {
							string headerLine = lines[line];
							skip = !gS.Wp(headerLine);
							if (!skip) {
								inHeader = false;
								found = false;
							} else {
								skip = inHeader;
								if (!skip) {
									inHeader = true;
								}
							}
							skip = !( inHeader && !found);
							if (!skip) {
								string[] header = gS.Jh(headerLine, false, ":");
								string headerName = header[0], headerValue = header.Length > 1 ? header[1] : "", contentId = "";
								skip = !( headerName.Equals("Content-ID"));
								if (!skip) {
									contentId = NRJ.n(headerValue, headerValue.IndexOf("<") + 1, headerValue.IndexOf(">"));
									skip = line == (lines.Length - 1);
									if (!skip) {
										contentIdList = contentIdList + contentId + "; ";
									} else {
										contentIdList += contentId;
									}
									found = true;
								}
							}
						}
						skip = !messages.h();
						if (!skip) {
							throw new JT("Error in IMAP.", "Id specified is not valid.");
						}
						TgR fetched = (TgR)messages.h(index);
						fetched.n(new TKU(body, headers, attachmentHeaders.ToString(), contentIdList));
					}
					skipMessageInfo = false;
				}
				pageWisePush = ( gS.sb(j.dq("pagewisepush"), false));
				if (pageWisePush) {
					for (int index = 0; index < messages.y(); index++) {
						TgR message = (TgR)messages.h(index);
						OutputMessage(message, index == (messages.y() - 1));
						this.L(message.con, "Message id " + message.T + " (" + message.con + ")");
					}
				} else {
					for (int index = (messages.y() - 1); index >= 0; index--) {
						TgR message = (TgR)messages.h(index);
						OutputMessage(message, index == 0);
						this.L(message.con, "Message id " + message.T + " (" + message.con + ")");
					}
				}
			}
		}

		/**
		 * Saves the fetched message as an .eml file, unless it exists and overwrite is off
		 * @param folder The folder to output to
		 * @param subfolder The subfolder of the message
		 * @param name The file name
		 * @param overwrite Whether to overwrite
		 * @exception Av On error
		 */
		private void SaveEml(string folder, string subfolder, string name, bool overwrite)
		{
			AA buffer;
			bool skip = gS.Wp(folder + subfolder) || gS.Wp(name) || gS.Wp(folder);
			if (!skip)
			{
				gS.WJ(folder + subfolder);
				skip = !overwrite && gS.D(folder + subfolder + name + ".eml");
				if (!skip)
				{
					buffer = new AA();
					buffer.e(gS.Uw(imap.o() + "\r\n", "UTF-8"));
					buffer.e(imap.f());
					gS.J(j, buffer.e(), folder + subfolder + name + ".eml");
				}
			}
		}

		/**
		 * Gets the path to save an attachment to, creating the folder and choosing a free name unless overwriting
		 * @param folder The folder to output to
		 * @param subfolder The subfolder of the message
		 * @param name The file name
		 * @param overwrite Whether to overwrite
		 * @exception Av On error
		 * @return The path of the file
		 */
		private static string GetAttachmentPath(string folder, string subfolder, string name, bool overwrite)
		{
			string directory = folder + subfolder;
			string fileName = gS.Jb(gS.Jb(name, "/", "_"), "\\", "_");
			if (fileName.Equals(".") || fileName.Equals(".."))
			{
				fileName = "_";
			}
			gS.WJ(directory);
			string path = directory + fileName;
			bool skip = overwrite;
			string result;
			if (!skip)
			{
				try
				{
					path = gS.v(fileName, directory);
				}
				catch (System.IO.IOException ex)
				{
					throw new JT("IOException", gS.NE(ex));
				}
			}
			result = path;
			return result;
		}
		/**
		 * Adds a KVP into the core
		 * @param createValues Whether this function will create a vector
		 * @param values The output vector
		 * @param key The key
		 * @param value The object value
		 */
		private void AddValue(bool createValues, NdP values, string key, object value) {
			bool skip = !( value is string && ((string)value).Equals(""));
			if (!skip) {
				value = null;
			}
			if (createValues) {
				valueList.I(key, values.y());
			}
			values.Add(value);
		}

		/**
		 * Prints out the headers of the message
		 * @param message The message object
		 * @param isLast If it is the last message
		 * @exception Av on Error
		 */
		private void OutputMessage(TgR message, bool isLast) {
			string location;
			bool skip = message == null;
			if (!skip) {
				location = "";
				skip = !includeLocation;
				if (!skip) {
					location = imap.w();
					skip = ( location == null || location.Length < 2 || !(location.StartsWith("\"")) || !(location.EndsWith("\"")));
					if (!skip) {
						location = NRJ.n(location, 1, location.Length - 1);
					}
				}
				NdP parts = message.D;
				skip = !useVectorItems;
				if (!skip) {
					bool createValues = false;
					skip = !( valueList == null);
					if (!skip) {
						createValues = true;
						valueList = new Ndd();
					}
					NdP values = new NdP();
					AddValue(createValues, values, "id", message.T);
					AddValue(createValues, values, "from", GetEmailAddresses(message.M));
					AddValue(createValues, values, "fullfrom", message.M);
					AddValue(createValues, values, "to", GetEmailAddresses(message.c));
					AddValue(createValues, values, "fullto", message.c);
					AddValue(createValues, values, "cc", GetEmailAddresses(message.H));
					AddValue(createValues, values, "fullcc", message.H);
					AddValue(createValues, values, "bcc", GetEmailAddresses(message.J));
					AddValue(createValues, values, "fullbcc", message.J);
					AddValue(createValues, values, "location", location);
					AddValue(createValues, values, "subject", message.con);
					AddValue(createValues, values, "date", message.U);
					AddValue(createValues, values, "size", Convert.ToString(message.coo));
					AddValue(createValues, values, "flags", message.F);
					AddValue(createValues, values, "attachments", message.e);
					AddValue(createValues, values, "labels", message.r);
					AddValue(createValues, values, "threadid", message.P);
					AddValue(createValues, values, "msgid", message.i);
					AddValue(createValues, values, "headers", message.I.B);
					AddValue(createValues, values, "attachmentheaders", message.I.h);
					AddValue(createValues, values, "contentids", message.I.i);
					AddValue(createValues, values, "messagebody", message.I.X);
					contentTypeList.g(0);
					fileNameList.g(0);
					partIdList.g(0);
					partSizeList.g(0);
					attachmentDataList.g(0);
					int index;
					for (index = 0; index < parts.y(); index++) {
						TKC part = (TKC)parts.h(index);
						skip = index > 0;
						if (skip) {
							contentTypeList.UH(";");
							fileNameList.UH(";");
							partIdList.UH(";");
							partSizeList.UH(";");
							attachmentDataList.UH(";");
						}
						contentTypeList.UH(part.K);
						fileNameList.UH(part.S);
						partIdList.UH(part.G);
						partSizeList.UH(part.H);
						attachmentDataList.UH(part.X);
					}
					AddValue(createValues, values, "partcontenttypes", contentTypeList.ToString());
					AddValue(createValues, values, "partfilenames", fileNameList.ToString());
					AddValue(createValues, values, "partids", partIdList.ToString());
					AddValue(createValues, values, "partsizes", partSizeList.ToString());
					AddValue(createValues, values, "attachmentdata", attachmentDataList.ToString());
					AddValue(createValues, values, "messagestolist", (isLast ? messagesToList : null));
					AddValue(createValues, values, "nextpageindex", (isLast ? (nextPageIndex > -1 ? gS.WR(nextPageIndex) : null) : null));
					AddValue(createValues, values, "rss:title", "");
					j.UW().dB(values);
					j.UW().dV(valueList);
				} else {
					j.li("id", message.T);
					j.li("fromname", GetDisplayName(message.M));
					j.li("fromemail", c(message.M));
					j.li("subject", message.con);
					j.li("date", message.U);
					j.li("size", Convert.ToString(message.coo));
					j.li("flags", message.F);
					j.li("toname", message.y);
					j.li("toemail", message.b);
					j.li("ccname", message.d);
					j.li("ccemail", message.x);
					j.li("attachments", message.e);
					skip = gS.Wp(message.M);
					if (!skip) {
						j.li("from", GetEmailAddresses(message.M));
						j.li("fullfrom", message.M);
					}
					skip = gS.Wp(message.c);
					if (!skip) {
						j.li("to", GetEmailAddresses(message.c));
						j.li("fullto", message.c);
					}
					skip = gS.Wp(message.H);
					if (!skip) {
						j.li("cc", GetEmailAddresses(message.H));
						j.li("fullcc", message.H);
					}
					skip = gS.Wp(message.J);
					if (!skip) {
						j.li("bcc", GetEmailAddresses(message.J));
						j.li("fullbcc", message.J);
					}
					skip = !( includeLocation);
					if (!skip) {
						j.li("location", location);
					}
					skip = !( isGmail);
					if (!skip) {
						skip = !( showLabels);
						if (!skip) {
							j.li("labels", message.r);
						}
						skip = !( showThreadId);
						if (!skip) {
							j.li("threadid", message.P);
						}
						skip = !( showMsgId);
						if (!skip) {
							j.li("msgid", message.i);
						}
					} else {
						skip = !( includeMessageId);
						if (!skip) {
							j.li("msgid", message.i);
						}
					}
					skip = gS.Wp(message.I.B);
					if (!skip) {
						j.li("headers", message.I.B);
					}
					skip = gS.Wp(message.I.h);
					if (!skip) {
						j.li("attachmentheaders", message.I.h);
					}
					skip = gS.Wp(message.I.i);
					if (!skip) {
						j.li("contentids", message.I.i);
					}
					skip = gS.Wp(message.I.X);
					if (!skip) {
						j.li("body", message.I.X);
					}
					skip = gS.Wp(messagesToList);
					if (!skip) {
						j.li("messagestolist", messagesToList);
					}
					skip = !( nextPageIndex > 0);
					if (!skip) {
						j.li("nextpageindex", gS.WR(nextPageIndex));
					}
					int index;
					for (index = 0; index < parts.y(); index++) {
						TKC part = (TKC)parts.h(index);
						j.li("part:contenttype#", part.K);
						j.li("part:filename#", part.S);
						j.li("part:id#", part.G);
						j.li("part:size#", Convert.ToString(part.H));
						j.li("attachmentData#", part.X);
					}
				}
			}
		}
		
		/**
		 * Stores the parts (that we need to find attachments) so that we can decode them later on
		 * @param name The mime type
		 * @param encoding The encoding type
		 * @param id The id of the mime part
		 * @exception Av
		 */
		public void EN(string name, string encoding, string id) {
			Tgd part = new Tgd(encoding, id);
			mimeParts.Add(part);
		}
		
		/**
		 * Stores the mailbox listed for the listMailboxes operation
		 * @param mailbox The name of the mailbox
		 * @param delimiter The delimiter of the mailbox
		 * @param flags The flags of the mailbox
		 * @exception Av
		 */
		public void EM(string mailbox, string delimiter, string flags) {
			mailboxNames.Add(mailbox);
		}
		
		/**
		 * Stores the information of a listed message
		 * @param messageId The id of the message
		 * @param subject The subject of the message
		 * @param date The date of the message
		 * @param from The sender of the message
		 * @param flags The flags of the message
		 * @param size The size of the message, in bytes
		 * @exception Av If there is an error in parsing the list
		 */
		public void r(string messageId, string subject, string date, string from, string flags, long size) {
			bool skip = skipMessageInfo || (maxItems > 0 && messageCount >= maxItems);
			if (!skip) {
				NdP parts = new NdP();
				int index;
				for (index = 0; index < currentParts.y(); index++) {
					parts.Add(currentParts.h(index));
				}
				string toNames = "", toEmails = "", ccNames = "", ccEmails = "", fullTo = "", fullCc = "", fullBcc = "";
				for (index = 0; index < imap.R(); index++) {
					skip = !(imap.Rq(index) == 0);
					if (!skip) {
						skip = toNames.Equals("");
						if (!skip) {
							toNames += ", ";
						}
						skip = toEmails.Equals("");
						if (!skip) {
							toEmails += ", ";
						}
						toNames += imap.Rv(index);
						toEmails += imap.RK(index);
					} else {
						skip = !(imap.Rq(index) == 1);
						if (!skip) {
							skip = ccNames.Equals("");
							if (!skip) {
								ccNames += ", ";
							}
							skip = ccEmails.Equals("");
							if (!skip) {
								ccEmails += ", ";
							}
							ccNames += imap.Rv(index);
							ccEmails += imap.RK(index);
						}
					}
					switch(imap.Rq(index)) {
						case 0:
							skip = fullTo.Length <= 0;
							if (!skip) {
								fullTo += "; ";
							}
							skip = imap.Rv(index).Length <= 0;
							if (!skip) {
								fullTo += "\"" + imap.Rv(index) + "\" <" + imap.RK(index) + ">";
							} else {
								fullTo += imap.RK(index);
							}
							break;
						case 1:
							skip = fullCc.Length <= 0;
							if (!skip) {
								fullCc += "; ";
							}
							skip = imap.Rv(index).Length <= 0;
							if (!skip) {
								fullCc += "\"" + imap.Rv(index) + "\" <" + imap.RK(index) + ">";
							} else {
								fullCc += imap.RK(index);
							}
							break;
						case 2:
							skip = fullBcc.Length <= 0;
							if (!skip) {
								fullBcc += "; ";
							}
							skip = imap.Rv(index).Length <= 0;
							if (!skip) {
								fullBcc += "\"" + imap.Rv(index) + "\" <" + imap.RK(index) + ">";
							} else {
								fullBcc += imap.RK(index);
							}
							break;
					}
				}
				TgR message = new TgR(messageId, subject, date, from, flags, size, attachmentNames, parts, toNames, toEmails, ccNames, ccEmails, fullTo, fullCc, fullBcc);
				skip = !showMsgId;
				if (!skip) {
					message.m(imap.RF("GmailId[" + messageCount + "]"));
				} else {
					skip = !includeMessageId;
					if (!skip) {
						message.m(imap.I());
					}
				}
				skip = !showLabels;
				if (!skip) {
					message.L(imap.RF("GmailLabels[" + messageCount + "]"));
				}
				skip = !showThreadId;
				if (!skip) {
					message.s(imap.RF("GmailThreadId[" + messageCount + "]"));
				}
				messages.Add(message);
				attachmentNames = "";
				currentParts.Clear();
				messageCount++;
			} else {
				// Not fetched, but still counted as messages
				skippedIds.Add(messageId);
				messageCount++;
			}
		}

		/**
		 * Stores a mime part
		 * @param partId The id of the mime part
		 * @param size The size of the mime part
		 * @param contentType The content-type of the mime part
		 * @param fileName The name of the part, if applicable
		 * @param contentEncoding The encoding of the part, if applicable
		 * @param parameters The parameters of the part, if applicable
		 * @param multipartMode The multipart mode of the part, if applicable
		 * @param contentId The content-id of the part, if applicable
		 * @param disposition The disposition of the part
		 * @exception Av If there is an error parsing the mime part
		 */
		public void t(string partId, long size, string contentType, string fileName, string contentEncoding, string parameters, string multipartMode, string contentId, string disposition) {
			g(partId, size, contentType, disposition, fileName, contentEncoding, parameters, multipartMode);
		}
		
		/**
		 * Stores a mime part
		 * @param partId The id of the mime part
		 * @param size The size of the mime part
		 * @param contentType The content-type of the mime part
		 * @param disposition The disposition of the mime part
		 * @param fileName The name of the part, if applicable
		 * @param contentEncoding The encoding of the part, if applicable
		 * @param parameters The parameters of the part, if applicable
		 * @param multipartMode The multipart mode of the part, if applicable
		 * @exception Av If there is an error parsing the mime part
		 */
		public void g(string partId, long size, string contentType, string disposition, string fileName, string contentEncoding, string parameters, string multipartMode) {
			bool skip = !fetchingParts && (skipParts || !NRJ.e(partId, this.partId) && !NRJ.e(fileName, partFileName));
			if (!skip) {
				this.partId = partId;
				string[] dispositionParts = gS.Jg(disposition, false, '"');
				skip = dispositionParts.Length <= 1;
				if (!skip) {
					disposition = dispositionParts[1].ToLower();
				}
				TKC part = new TKC(partId, size, contentType, disposition, fileName);
				currentParts.Add(part);
				skip = !(fileName.Equals(""));
				if (!skip) {
					skip = !contentType.ToLower().Equals("text/plain") && !contentType.ToLower().Equals("text/html");
					if (!skip) {
						textPartId = partId;
					}
					skip = !disposition.Equals("attachment");
					if (!skip) {
						attachmentNames += partId;
					}
				} else {
					skip = attachmentNames.Equals("");
					if (!skip) {
						attachmentNames += "; ";
					}
					attachmentNames += fileName;
					attachmentCount += 1;
				}
			}
		}
		
		/**
		 * Sets the appropriate expected parameters on the component
		 * @param query The query
		 * @param component The imap component
		 */
		private static void ConfigureImap(NYN query, SER component) {
			component.RS(GetSslMode(query));
			component.RB(query.dq("server"));
			component.RR((int)TKP.e(query.dq("port")));
			component.g(true);
			bool skip = gS.Wp(query.dq("email"));
			if (!skip) {
				component.Rc(query.dq("email"));
			}
			skip = gS.Wp(query.dq("password"));
			if (!skip) {
				component.RM(query.dq("password"));
			}
			skip = gS.Wp(query.dq("OAuthAccessToken"));
			if (!skip) {
				component.RF("AuthorizationIdentity=Bearer " + query.dq("OAuthAccessToken"));
				component.R(7);
			}
			component.RJ(gS.sF(query.dq("timeout"), 60));
			skip = gS.Wp(query.dq("firewall_server"));
			if (!skip) {
				component.k();
				component.T(query.dq("firewall_server"));
				skip = !( gS.sx(query.dq("firewall_type"), "").ToLower().Equals("none"));
				if (!skip) {
					component.v(0);
				} else {
					skip = !( gS.sx(query.dq("firewall_type"), "").ToLower().Equals("tunnel"));
					if (!skip) {
						component.v(1);
					} else {
						skip = !( gS.sx(query.dq("firewall_type"), "").ToLower().Equals("socks4"));
						if (!skip) {
							component.v(2);
						} else {
							skip = !( gS.sx(query.dq("firewall_type"), "").ToLower().Equals("socks5"));
							if (!skip) {
								component.v(3);
							}
						}
					}
				}
				skip = gS.Wp(query.dq("firewall_port"));
				if (!skip) {
					component.w((int)TKP.e(query.dq("firewall_port")));
				}
				skip = gS.Wp(query.dq("firewall_user"));
				if (!skip) {
					component.c(query.dq("firewall_user"));
				}
				skip = gS.Wp(query.dq("firewall_password"));
				if (!skip) {
					component.X(query.dq("firewall_password"));
				}
			}
			string recordFile = query.dq("recordtofile");
			skip = gS.Wp(recordFile);
			if (!skip) {
				component.RF("RecordToFile=\"" + recordFile + "\"");
			}
			skip = !( query.da("internalconfig") > 0);
			if (!skip) {
				int count = query.US().dp("internalconfig"), index;
				for (index = 0; index < count; index++) {
					component.RF(query.lp("internalconfig", index));
				}
			}
			component.RF("SynchronizeEvents=false");

			component.RF("SSLIncludeCertChain=true");
			skip = !gS.sb(query.dq("UseManagedSecurityAPI"), false);
			if (!skip) {
				component.RF("UseManagedSecurityAPI=true");
			} else {
				component.RF("UseManagedSecurityAPI=false");
			}
		}
		/**
		 * Translates the SSLMODE from a DSN input into the value used by the component
		 * @param query The query to retrieve the input from
		 * @return 1 for implicit (or port 993), 2 for explicit, 3 for none, 0 otherwise
		 */
		private static int GetSslMode(NYN query) {
			string mode = query.dq("sslmode");
			string port = query.dq("port");
			int result;
			bool skip = port == null || port.Equals("") || !(port.Equals("993"));
			if (!skip) {
				result = 1;
			} else {
				skip = mode == null;
				if (!skip) {
					skip = !( mode.ToLower().Equals("explicit"));
					if (!skip) {
						result = 2;
					} else {
						skip = !( mode.ToLower().Equals("implicit"));
						if (!skip) {
							result = 1;
						} else {
							skip = !( mode.ToLower().Equals("none"));
							if (!skip) {
								result = 3;
							} else {
								result = 0;
							}
						}
					}
				} else {
					result = 3;
				}
			}
			return result;
		}

		/**
		 * Unused
		 */
		public void x(string name, int code, string text) {}
		
		/**
		 * Unused
		 */
		public void i(int code) {}
		
		/**
		 * Unused
		 */
		public void S(int code, string text) {}
		
		/**
		 * Unused
		 */
		public void rt(string name, string value) {}
		
		/**
		 * Unused
		 */
		public void rY(string name, bool[] values) {}
		
		/**
		 * Logs
		 */
		public void ra(int source, string message) {
			this.Log(j, source, message);
		}
		
		/**
		 * Unused
		 */
		public void S(int code) {}
		
		/**
		 * Unused
		 */
		public void aa(int code, long count, int percent, string text) {}
	}
}
