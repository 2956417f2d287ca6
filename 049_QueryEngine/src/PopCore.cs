/*
 * Carries out POP3 requests by reading inputs from a RequestContext2, configuring a
 * StreamRequestChannel, and writing one output record per message; the requests are connection
 * test, paged or date-filtered listing, part retrieval and deletion. Most public operations call
 * Logon first and DisconnectInternal in a finally block, so a request ends with the channel
 * released. When m_bReleaseConnection is set, channels live in the static s_POP3s table under keys
 * built by GetHash, guarded by s_Lock. The channel reports back through OnUidResolved and
 * LogMessage, which is how UID lookups and protocol logging get their data.
 */
using System;

namespace QueryEngine
{
	class PopCore : SslCertificateChecker, IPopEventListener, IMailOperations
	{
		/// <summary>
		/// Guards s_POP3s; in this class every read or change of that table happens inside
		/// lock(s_Lock).
		/// </summary>
		static Object s_Lock = new Object();

		/// <summary>
		/// Shared channel table keyed by the GetHash string; further channels for the same key get
		/// numbered suffixes.
		/// </summary>
		static HeaderCollection s_POP3s = new HeaderCollection();

		StreamRequestChannel m_Pop;
		bool m_bReleaseConnection;
		/// <summary>
		/// Page number reported as nextpageindex; FetchMessages sets it to -1 on the last page so
		/// that WriteNextPageIndex writes nothing.
		/// </summary>
		int nextpageindex = 0;
		bool m_SendHTMLandTEXTWithAttachmentAsHTML = false;
		bool m_bSaveToFile = false;
		String m_LocalFile = "";
		String m_PartFileName = "";
		String m_PartId = "";

		/// <summary>
		/// uidlookup, id and LookingUpUid carry a UID search from ResolveUid to the OnUidResolved
		/// callback. id holds the matching message number and stays 0 while nothing has matched.
		/// </summary>
		bool uidlookup = false;
		int id = 0;
		String LookingUpUid = "";

		public PopCore(RequestContext2 cb)
		{
			settings = cb;
		}

		/// <summary>
		/// Takes a pooled channel when m_bReleaseConnection is set, and creates a fresh one
		/// otherwise. It connects only if the channel is not yet connected, so an already-connected
		/// pooled channel keeps the settings it had.
		/// </summary>
		void Logon()
		{
			if (m_bReleaseConnection)
			{
				String strHash = GetHash();

				lock(s_Lock)
				{
					LogonNoHash(strHash);
				}
			}
			else
			{
				m_Pop = new StreamRequestChannel(this);
			}

			if (!m_Pop.IsConnected())
			{
				SetPOPProperties();
				try
				{
					// Connection failures are rethrown as a catalog exception that carries the
					// original exception text.
					m_Pop.Connect();
				}
				catch (Exception e)
				{
					throw PopErrorCatalog.CreateException("POP Core", "Error while connecting to the POP server {0}", StringUtil.ExceptionToString(e));
				}
			}
		}

		public void Report()
		{
			Logon();
		}

		/// <summary>
		/// Probes the same key sequence as LogonNoHash: the key, then key+"1", key+"2" and so on.
		/// Each open channel found is disconnected, removed, and added to the status text. The walk
		/// stops at the first key missing from the table, so channels stored beyond a gap are not
		/// reached.
		/// </summary>
		public String DisconnectAllSessions()
		{
			String hash = GetHash();
			String strStatus = "";
			lock (s_Lock)
			{
				int x = 1;
				StreamRequestChannel client;
				while(s_POP3s.ContainsKey(hash))
				{
					client = (StreamRequestChannel)(s_POP3s.Get(hash));
					if (client.IsOpen())
					{
						client.SetEventSink(this);
						client.Disconnect();
						s_POP3s.Remove(hash);
						strStatus = strStatus + "Disconnected: " + client.GetMailServer()+" for user: "+client.GetUser()+ " " ;
					}

					hash = GetHash() + x;
					x++;
				}
			}
			return strStatus;
		}

		/// <summary>
		/// Walks the keys hash, hash+"1", hash+"2" and so on until one is missing. Open channels
		/// met on the way are disconnected and removed, and if m_Pop is still null, a new channel
		/// is registered under that first missing key. Example: with open entries K and K1, both
		/// are removed, the walk ends at K2, and the new channel is stored as K2.
		/// </summary>
		void LogonNoHash(String hash)
		{
			String h = hash;
			int i = 1;
			while(s_POP3s.ContainsKey(h))
			{				
				StreamRequestChannel client = (StreamRequestChannel)(s_POP3s.Get(h));
				if (client.IsOpen())
				{
					if (client == null)
					{
						m_Pop = client;
						m_Pop.SetEventSink(this);
					}
					else
					{
						if (client.IsConnected())
						{
							client.Disconnect();
						}
						s_POP3s.Remove(h);
					}
				}
				h = hash + i;
				i++;
			}		

			if (m_Pop == null)
			{
				InitializePOP(h);
			}
		}

		void InitializePOP(String Hash)
		{
			m_Pop = new StreamRequestChannel(this);
			s_POP3s.Add(Hash, m_Pop);
		}

		/// <summary>
		/// Disconnects only unpooled channels; a pooled channel stays connected in s_POP3s. m_Pop
		/// is cleared in both cases, so the next Logon starts again from the table or from a new
		/// channel.
		/// </summary>
		void DisconnectInternal()
		{
            if (m_Pop != null)
            {
                if (m_Pop.IsConnected() == true && m_bReleaseConnection == false)
                {
					try
					{
						m_Pop.Disconnect();
					}
					catch (Exception e)
					{
						throw PopErrorCatalog.CreateException("POP Core", "Error while disconnecting from the POP server {0}", StringUtil.ExceptionToString(e));
					}
                }
            }
            m_Pop = null;
        }

		/// <summary>
		/// Builds the pool key from connectionid, server, port, email (or user) and password,
		/// joined by &amp; and ending with |. Each empty part becomes *, and port falls back to
		/// 110. Example: no connectionid, server srv, no port, email a and password p give
		/// *&amp;srv&amp;110&amp;a&amp;p|.
		/// </summary>
		String GetHash()
		{
			TextBuilder str = new TextBuilder();
			if (StringUtil.IsNullOrEmpty(settings.GetInput("connectionid")) == false)
			{
				str.Append(settings.GetInput("connectionid"));
			}
			else
			{
				str.Append("*");
			}
			str.Append("&");			
			if (StringUtil.IsNullOrEmpty(settings.GetInput("server")) == false)
			{
				str.Append(settings.GetInput("server"));
			}
			else
			{
				str.Append("*");
			}			
			str.Append("&");
			str.Append(StringUtil.IsNull(settings.GetInput("port"),"110"));
			str.Append("&");
			if (StringUtil.IsNullOrEmpty(settings.GetInput("email")) == false)
			{
				str.Append(settings.GetInput("email"));
			}
			else
			{
				if (StringUtil.IsNullOrEmpty(settings.GetInput("user")) == false)
				{
					str.Append(settings.GetInput("user"));
				}
				else
				{
					str.Append("*");
				}
			}
			str.Append("&");
			if (StringUtil.IsNullOrEmpty(settings.GetInput("password")) == false)
			{
				str.Append(settings.GetInput("password"));
			}
			else
			{
				str.Append("*");
			}
			str.Append("|");

			String thisHash = str.ToString();

			return thisHash;
		}

		/// <summary>
		/// Copies the request inputs onto the channel before Connect; Logon calls this only for a
		/// channel that is not yet connected.
		/// </summary>
		void SetPOPProperties()
		{            			
			m_Pop.SetSSLMode(GetSSLMode());
			m_Pop.SetMailServer(settings.GetInput("server"));
            // 110 is the fallback passed to ConvertToInt, the same port default that GetHash uses.
            m_Pop.SetMailPort(StringUtil.ConvertToInt(settings.GetInput("port"), 110));

			if (StringUtil.IsNullOrEmpty(settings.GetInput("email")) == false)
            {
                m_Pop.SetUser(settings.GetInput("email"));
            }
            else
            {
                if (StringUtil.IsNullOrEmpty(settings.GetInput("user")) == false)
                {
                    m_Pop.SetUser(settings.GetInput("user"));
                }
            }
			
			if (StringUtil.IsNullOrEmpty(settings.GetInput("password")) == false)
            {
                m_Pop.SetPassword(settings.GetInput("password"));
            }
			
			int Timeout = StringUtil.ConvertToInt(settings.GetInput("timeout"), 60);
			m_Pop.SetTimeout(Timeout);

			// Firewall settings apply only when firewall_server is given, and ResetFirewall runs
			// first. After lowercasing, the type maps none to 0, tunnel to 1, socks4 to 2 and
			// socks5 to 3; any other value leaves the type unset.
			if (StringUtil.IsNullOrEmpty(settings.GetInput("firewall_server")) == false)
			{
				m_Pop.ResetFirewall();
				m_Pop.SetFirewallHost(settings.GetInput("firewall_server"));
				String sFirewallType = StringUtil.IsNull(settings.GetInput("firewall_type"), "none").ToLower();
				
				if (sFirewallType.Equals("none"))
					m_Pop.SetFirewallType(0);
				else if (sFirewallType.Equals("tunnel"))
					m_Pop.SetFirewallType(1);
				else if (sFirewallType.ToLower().Equals("socks4"))
					m_Pop.SetFirewallType(2);
				else if (sFirewallType.Equals("socks5"))
					m_Pop.SetFirewallType(3);
			
				if (StringUtil.IsNullOrEmpty(settings.GetInput("firewall_port")) == false)
				{
					m_Pop.SetFirewallPort((int)NumberParser.Parse(settings.GetInput("firewall_port")));
				}

				if (StringUtil.IsNullOrEmpty(settings.GetInput("firewall_user")) == false)
				{
					m_Pop.SetFirewallUser(settings.GetInput("firewall_user"));
				}
				
				if (StringUtil.IsNullOrEmpty(settings.GetInput("firewall_password")) == false)
				{
					m_Pop.SetFirewallPassword(settings.GetInput("firewall_password"));
				}
			}			

			// These configuration strings are sent before every connect. UseManagedSecurityAPI is
			// always set explicitly, and is true only when that input converts to true.
			m_Pop.SetConfigProc("SynchronizeEvents=false");
			m_Pop.SetConfigProc("SSLIncludeCertChain=true");

			if (StringUtil.ConvertToBool(settings.GetInput("UseManagedSecurityAPI"), false) == true)
			{
				m_Pop.SetConfigProc("UseManagedSecurityAPI=true");
			}
			else
			{
				m_Pop.SetConfigProc("UseManagedSecurityAPI=false");
			}

			String recordToFile = settings.GetInput("recordtofile");
			if (StringUtil.IsNullOrEmpty(recordToFile) == false)
			{
				// The path is wrapped in double quotes inside the RecordToFile setting.
				m_Pop.SetConfigProc("RecordToFile=\""+recordToFile+"\"");
			}
		}

		//1=implicit,2=explicit,3=none
		int GetSSLMode()
		{
			// Port 995 forces implicit mode (1) whatever sslmode says. Otherwise explicit gives 2,
			// implicit gives 1 and none gives 3, while any other value, such as auto, gives 0.
			// Example: port 995 with sslmode=NONE yields 1.
			String SSLMode = StringUtil.IsNull(settings.GetInput("sslmode"), "NONE");
			String PortNumber = StringUtil.IsNull(settings.GetInput("port"), "110");
			int popSSLMode;
			if (PortNumber != null && PortNumber.Equals("995"))
			{
				popSSLMode = 1;
			}
			else 
			{
				if(SSLMode != null)
				{
					if(SSLMode.ToLower().Equals("explicit"))
					{
						popSSLMode = 2;
					}
					else if(SSLMode.ToLower().Equals("implicit"))
					{
						popSSLMode = 1;
					}
					else if(SSLMode.ToLower().Equals("none"))
					{
						popSSLMode = 3;
					}
					else
					{
						popSSLMode = 0;
					}
				}
				else
				{
					popSSLMode = 3;
				}
			}
			return popSSLMode;
		}

		/// <summary>
		/// Lists messages newer than dateAfter, walking from the highest message number down; it
		/// does nothing when dateAfter is empty.
		/// </summary>
		public void FetchByDate()
		{
			String strDateAfter = settings.GetInput("dateAfter");

			if (StringUtil.IsNullOrEmpty(strDateAfter) == false)
			{
				// Date filtering excludes paging. maxitems and startid must be absent or 0, and
				// itemsperpage and startpageindex must be empty; otherwise a SinkException is
				// thrown before connecting.
				if (!(StringUtil.AreEqual(StringUtil.IsNull(settings.GetInput("maxitems"), "0"), "0") && StringUtil.IsNullOrEmpty(settings.GetInput("itemsperpage")) && StringUtil.IsNullOrEmpty(settings.GetInput("startpageindex")) && StringUtil.AreEqual(StringUtil.IsNull(settings.GetInput("startid"), "0"), "0")))
				{
					throw new SinkException("PopCore", "the maxitems, itemsperpage and startpageindex attributes must be empty when dateafter was been set");
				}
				DateTimeValue uData = null;
				try
				{
					// An all-digit value is read as a Unix timestamp, and 0 or less maps to
					// DateTimeValue(0L). Any other text goes through DateTimeValue.FromString, and
					// any parse failure becomes one SinkException.
					if (StringUtil.IsDigitsOnly(strDateAfter))
					{
						int nDate = StringUtil.ConvertToInt(strDateAfter, 0);
						if (nDate <= 0)
						{
							uData = new DateTimeValue(0L);
						}
						else
						{
							uData = DateTimeValue.FromTimestamp(StringUtil.ConvertToLong(strDateAfter, 0L), true);
						}
					}
					else
					{
						uData = DateTimeValue.FromString(strDateAfter);
					}
				}
				catch (Exception)
				{
					throw new SinkException("PopCore", "parse dateAfter error, please check whether dateAfter is set to a legal unix timeStamp or date format");
				}

				try
				{
					Logon();

					m_SendHTMLandTEXTWithAttachmentAsHTML = StringUtil.ConvertToBool(settings.GetInput("IncludeMessage"), false);
					m_bSaveToFile = StringUtil.ConvertToBool(settings.GetInput("DownloadAttachments"), false);
					int i;
					// Each message newer than dateAfter produces a saved record. Once Difference
					// between dateAfter and a message date reaches 1, the loop breaks, which skips
					// every lower-numbered message.
					for (i = m_Pop.GetMessageCount(); i > 0; i--)
					{
						m_Pop.SetCurrentMessage(i);
						m_Pop.GetMessageHeaders();
						DateTimeValue msgDate = DateTimeValue.FromString(m_Pop.GetDate());
						if (msgDate.CompareTo(uData) > 0)
						{
							// With IncludeMessage, the full message is fetched and its parts are
							// written before the header columns; otherwise only the headers are
							// fetched.
							if (m_SendHTMLandTEXTWithAttachmentAsHTML == true)
							{
								m_Pop.GetMessage();
								WriteMessageParts(settings.GetCurrentOutputRecord(), i, m_Pop.GetHeaders(), m_Pop.GetMessageBody(), "");
								WriteMessageHeaders(settings.GetCurrentOutputRecord(), i);
							}
							else
							{
								m_Pop.GetMessageHeaders();
								WriteMessageHeaders(settings.GetCurrentOutputRecord(), i);
							}
							settings.SaveAfterExecute();
						}
						else if (uData.Difference(msgDate, 1) >= 1)
						{
							break;
						}
					}
				}
				finally
				{
					DisconnectInternal();
				}
			}
		}

		/// <summary>
		/// Computes a descending range of message numbers from startid, maxitems, itemsperpage and
		/// startpageindex, then hands it to FetchMessageRange. Any failure is rethrown as a
		/// TimeParseException.
		/// </summary>
		public void FetchMessages()
		{
			try
			{
				try
				{
					Logon();
					// This local id hides the field id; ResolveUid still returns the field, which
					// OnUidResolved sets.
					int id = 0;
					try
					{
						// startid is looked up as a UID only when it fails to convert and uidmode
						// is true.
						id = StringUtil.ConvertToInt(settings.GetInput("startid"), 0);
					}
					catch (Exception)
					{
						if (StringUtil.ConvertToBool(settings.GetInput("uidmode"), false) == true)
						{
							id = ResolveUid(StringUtil.IsNull(settings.GetInput("startid"), "0"));
						}
					}
					int nMaxItems = StringUtil.ConvertToInt(settings.GetInput("maxitems"), 0);
					int pageindex = 0;
					int toshow;
					// nMaxItems is capped first by startid and then by the mailbox count, and a
					// value of 0 or less means the whole mailbox. Example: startid 5 with maxitems
					// 10 gives 5.
					if (id > 0 && nMaxItems > id)
					{
						nMaxItems = id;
					}

					if (nMaxItems <= 0)
					{
						nMaxItems = m_Pop.GetMessageCount();
					}
					else
					{
						if (nMaxItems > m_Pop.GetMessageCount())
						{
							nMaxItems = m_Pop.GetMessageCount();
						}
					}

					// Paging example with 50 messages, startid 0, itemsperpage 10 and
					// startpageindex 2: pageindex is 20, id is 50-20=30, nextpageindex is 3 and
					// toshow is 10, so messages 30 down to 21 are fetched. With startpageindex 4,
					// id becomes 10 and 40+10 reaches 50, so toshow is 10 and nextpageindex -1
					// marks the last page.
					if (StringUtil.IsNullOrEmpty(settings.GetInput("itemsperpage")) == false && StringUtil.ConvertStringToInt(settings.GetInput("itemsperpage")) > 0)
					{
						if (StringUtil.IsNullOrEmpty(settings.GetInput("startpageindex")) == false)
						{
							pageindex = StringUtil.ConvertStringToInt(settings.GetInput("startpageindex")) * StringUtil.ConvertStringToInt(settings.GetInput("itemsperpage"));
							if (id == 0)
							{
								id = nMaxItems;
							}
							id = id - (pageindex);
							nextpageindex = StringUtil.ConvertStringToInt(settings.GetInput("startpageindex")) + 1;
						}
						else
						{
							if (id == 0)
							{
								id = nMaxItems;
							}

							nextpageindex = 1;
						}

						if ((pageindex + StringUtil.ConvertStringToInt(settings.GetInput("itemsperpage"))) >= nMaxItems)
						{
							toshow = nMaxItems - pageindex;
							nextpageindex = -1;
						}
						else
						{
							toshow = StringUtil.ConvertStringToInt(settings.GetInput("itemsperpage"));
						}
					}
					else
					{
						if (id == 0)
						{
							id = nMaxItems;
						}
						nextpageindex = -1;
						toshow = nMaxItems;
					}
					// toenditem is exclusive, because FetchMessageRange stops before it.
					int toenditem = id - toshow;
					FetchMessageRange(id, toenditem);
				}
				catch (Exception e)
				{
					throw new TimeParseException(e);
				}
			}
			finally
			{
				DisconnectInternal();
			}
		}

		/// <summary>
		/// Relies on ListUids raising OnUidResolved, which records the number of the first matching
		/// UID in id. If id is still 0 afterwards, the UID is reported as not found.
		/// </summary>
		public int ResolveUid(String uid)
		{
			uidlookup = true;
			LookingUpUid = uid;
			m_Pop.ListUids();
			if (id == 0)
			{
				throw new TimeParseException("MessageUID (" + uid + ") not found.");
			}
			return id;
		}

		/// <summary>
		/// Fetches messages from start down to end+1, writing and saving one output record per
		/// message; each record also carries nextpageindex when it is positive.
		/// </summary>
		public void FetchMessageRange(int start, int end)
		{
			m_SendHTMLandTEXTWithAttachmentAsHTML = StringUtil.ConvertToBool(settings.GetInput("IncludeMessage"), false);
			m_bSaveToFile = StringUtil.ConvertToBool(settings.GetInput("DownloadAttachments"), false);
			for (int i = start; i > end; i--)
			{
				m_Pop.SetCurrentMessage(i);
				if (m_SendHTMLandTEXTWithAttachmentAsHTML == true)
				{
					m_Pop.GetMessage();
					WriteMessageParts(settings.GetCurrentOutputRecord(), i, m_Pop.GetHeaders(), m_Pop.GetMessageBody(), "");
					WriteMessageHeaders(settings.GetCurrentOutputRecord(), i);
				}
				else
				{
					m_Pop.GetMessageHeaders();
					WriteMessageHeaders(settings.GetCurrentOutputRecord(), i);
				}
				WriteNextPageIndex(settings.GetCurrentOutputRecord());
				settings.SaveAfterExecute();
			}
		}

		/// <summary>
		/// Id is the server UIDL in uidmode and the message number otherwise; Headers is written
		/// only when IncludeMessage set the flag.
		/// </summary>
		public void WriteMessageHeaders(ColumnSpec2 o, int messageIndex)
		{
			if (StringUtil.ConvertToBool(settings.GetInput("uidmode"), false) == true)
            {
				o.SetValue("Id", m_Pop.GetMessageUIDL());
            }
			else
            {
				o.SetValue("Id", StringUtil.ConvertIntToString(messageIndex));
            }

            o.SetValue("Size", StringUtil.ConvertIntToString(m_Pop.GetMessageSize()));
			o.SetValue("Subject", m_Pop.GetSubject());
			o.SetValue("Date", m_Pop.GetDate());
			o.SetValue("From", m_Pop.GetFrom());
			o.SetValue("To", m_Pop.GetTo());
			o.SetValue("CC", m_Pop.GetCc());

			if (m_SendHTMLandTEXTWithAttachmentAsHTML == true)
			{
				o.SetValue("Headers", m_Pop.GetHeaders());
			}
		}

		/// <summary>
		/// Decodes one MIME message, or a nested part, into output columns. The top-level call has
		/// an empty prefix; each multipart child recurses with the prefix plus its 1-based position
		/// and a dot, so part 1 of part 2 gets id 2.1. Only the top level may save an EML file or
		/// fall back to the raw body.
		/// </summary>
		public void WriteMessageParts(ColumnSpec2 o, int msgIndex, String headers, String strBody, String prefix)
		{
			MimeMessageParser mimeMsg = new MimeMessageParser();
			mimeMsg.SetHeaders(headers);
			mimeMsg.SetMessageBody(strBody);

			String strAttachFolder = StringUtil.IsNull(settings.GetInput("AttachmentFolder"), "");
			String strEMLFolder = StringUtil.IsNull(settings.GetInput("EMLFolder"), "");
			String fileString = "";

			// Corrects mailbox folder for save attachment
			if (strAttachFolder.Contains("\\") == true)
			{
				// Each doubled backslash becomes a forward slash, and a non-empty folder gets a
				// trailing slash so that file names append directly.
				strAttachFolder = strAttachFolder.Replace("\\\\", "/");
			}
			if (!(StringUtil.IsNullOrEmpty(strAttachFolder) || strAttachFolder.EndsWith("/")))
			{
			  strAttachFolder += "/";
			}

			// Corrects mailbox folder for saving EML messages
			if (strEMLFolder.Contains("\\") == true)
			{
				strEMLFolder = strEMLFolder.Replace("\\\\", "/");
			}
			if (!(StringUtil.IsNullOrEmpty(strEMLFolder) || strEMLFolder.EndsWith("/")))
			{
			  strEMLFolder += "/";				
			}

			// Subfolder needed when more than one message is retrieved
			if (m_Pop.GetMessageCount() > 1)
			{
				fileString = "" + msgIndex + "/";
			}

			bool overwrite = StringUtil.ConvertToBool(settings.GetInput("Overwrite"), false);
			// The EML copy holds the headers followed by the body in one file named by message
			// number. It is skipped when the file exists, unless Overwrite is true.
			if (m_bSaveToFile == true && !(StringUtil.IsNullOrEmpty(strEMLFolder)) && StringUtil.IsNullOrEmpty(prefix))
			{
				if (overwrite == true || StringUtil.FileExists(strEMLFolder + fileString + msgIndex + ".eml") == false)
				{
					// Saves the message as EML
					StringUtil.WriteLocalFile(settings, headers, strEMLFolder + fileString + msgIndex + ".eml");
					StringUtil.AppendLocalFile(settings, strBody, strEMLFolder + fileString + msgIndex + ".eml", true);
				}
			}

			try
			{
				// Retrieves message body and MIME attachments
				mimeMsg.CreateMessage();
			}
			catch (ConnectionRefusedException mdfe)
			{
				// For flag 282, the raw body is returned with empty part columns instead of
				// failing; any other parse error becomes a catalog exception.
				if (mdfe.GetFlags() == 282)
				{
					o.SetValue("part:contenttype#", "");
					o.SetValue("part:filename#", "");
					o.SetValue("part:id#", "");
					o.SetValue("part:size#", "");
					o.SetValue("body", strBody);
					return;
				}
				throw PopErrorCatalog.CreateException("POP Core", "Could not decode MimeMessage for index id: {0} {1}", msgIndex, StringUtil.ExceptionToString(mdfe));
			}
			catch (Exception e)
			{
				throw PopErrorCatalog.CreateException("POP Core", "Could not decode MimeMessage for index id: {0} {1}", msgIndex, StringUtil.ExceptionToString(e));
			}

			bool setBodyIfNoTextPlainOrAttachmentExists = false;

			for (int i = 0; i < mimeMsg.GetMimeAttachmentCount(); i++)
			{
                // Render content of recursive MIME parts
				if (mimeMsg.GetContentType(i).ToLower().StartsWith("multipart"))
				{
					WriteMessageParts(o, msgIndex, mimeMsg.GetHeaders(i),
						StringUtil.DecodeQuotedPrintable(mimeMsg.GetMessageBody(i)), prefix + (i + 1) + ".");
					continue;
				}

				// Return body if available
				String strGetPartContentType = mimeMsg.GetContentType(i);
				// Only the first unnamed text/plain or text/html part becomes body, and only if no
				// body is set yet. The flag records this, so later parts and the final fallback
				// skip it.
				if (o.GetValueCount("body") == 0 && mimeMsg.GetFilename(i).Equals("") && (StringUtil2.IsContentType(strGetPartContentType, "text/plain") || StringUtil2.IsContentType(strGetPartContentType, "text/html")) && setBodyIfNoTextPlainOrAttachmentExists == false)
				{
					setBodyIfNoTextPlainOrAttachmentExists = true;

					String contentType = mimeMsg.GetContentTypeHeader(i).ToLower();
					int charsetIdx = contentType.IndexOf("charset=");
					if (charsetIdx == -1)
					{
						o.SetValue("body", StringUtil.DecodeQuotedPrintable(mimeMsg.GetMessageBody(i)));
					}
					else
					{
						// Example: text/plain; charset="utf-8"; format=flowed yields utf-8 after
						// cutting at the semicolon, dropping the quotes and trimming.
						charsetIdx += "charset=".Length;
						// The charset value may or may not be followed by a semicolon
						// and may or may not be marked with double quotes. So the algorithm
						// is:
						// 1)  Cut the part up to the charset=
						// 2)  Cut starting from this index till a semicolon is met
						// 3)  Remove all double quotes
						// 4)  Remove all the left and right whitespace

						String forward = StringUtil2.SubstringFrom(contentType, charsetIdx);

						int semicolonIdx = forward.IndexOf(';');
						if (semicolonIdx != -1)
						{
							forward = StringUtil2.SubstringRange(forward, 0, semicolonIdx);
						}

						forward = forward.Replace("\"", "").Trim();
						o.SetValue("body", StringUtil.DecodeCharset(mimeMsg.GetMessageBody(i), forward));
					}
				}
				// Render message attachment
				else if (m_bSaveToFile == true && !(StringUtil.IsNullOrEmpty(mimeMsg.GetFilename(i))))
                {
					String fileName = mimeMsg.GetFilename(i);

					if (!(StringUtil.IsNullOrEmpty(strAttachFolder)))
                    {
						StringUtil.EnsureDirectory(strAttachFolder + fileString);
						// GetAttachmentFileName drops any directory portion of the name. Without
						// Overwrite, GetUniqueFilePath picks a free path and its file name is
						// reported. With Overwrite, the path is reused and the part's original
						// name is reported.
						String attachmentName = GetAttachmentFileName(fileName);
						fileName = attachmentName;
						String filePath = strAttachFolder + fileString + attachmentName;
                        // Save file and existing local path or create path in download and save it 
                        if (overwrite == true)
                        {
							fileName = mimeMsg.GetFilename(i);
						}
						else
                        {
							try
							{
								filePath = StringUtil.GetUniqueFilePath(attachmentName, strAttachFolder + fileString);
								fileName = StringUtil.GetFileName(filePath);
							}
							catch (System.IO.IOException e)
							{
								throw new SinkException("IOException", StringUtil.ExceptionToString(e));
							}
						}

						// Write file
						StringUtil.SaveContentToFile(settings, mimeMsg.GetMessageBody(i), filePath);
						
						o.SetValue("AttachmentData#", "Saved to: " + strAttachFolder);
					}
					else
					{
						// Returns attachment as base64-encoded text
						if (StringUtil.IsNullOrEmpty(strAttachFolder))
						{
							o.SetValue("AttachmentData#", StringUtil.ToBase64String(mimeMsg.GetMessageBody(i)));
						}
					}
					o.SetValue("Attachments#", fileName);
                }

				// Returns part contents if requested
				if (!(StringUtil.IsNullOrEmpty(m_PartId)))
				{
                    if (!m_PartId.Equals(prefix + (i + 1)))
                    {
						continue;
					}

					if (!(StringUtil.IsNullOrEmpty(m_LocalFile)))
					{
						StringUtil.SaveContentToFile(settings, mimeMsg.GetMessageBody(i), m_LocalFile);
						o.SetValue("content", m_LocalFile);
					}
					else
					{
						// For the popgetpart operation, content is passed through DecodePart
						// before quoted-printable decoding.
						if (!(StringUtil.IsNullOrEmpty(o.GetValue("operation"))) && o.GetValue("operation").ToLower().Equals("popgetpart"))
						{
							o.SetValue("content", StringUtil.DecodeQuotedPrintable(StringUtil.DecodePart(mimeMsg.GetMessageBody(i))));
						}
						else
						{
							o.SetValue("content", StringUtil.DecodeQuotedPrintable(mimeMsg.GetMessageBody(i)));
						}
					}
				}
				else if (!(StringUtil.IsNullOrEmpty(m_PartFileName)))
				{
					if (!m_PartFileName.Equals(StringUtil.IsNull(mimeMsg.GetFilename(i), "")))
					{
						continue;
					}

					if (!StringUtil.IsNullOrEmpty(m_LocalFile))
					{
						StringUtil.SaveContentToFile(settings, mimeMsg.GetMessageBody(i), m_LocalFile);
						o.SetValue("content", m_LocalFile);
					}
					else
					{
						if (!(StringUtil.IsNullOrEmpty(o.GetValue("operation"))) && o.GetValue("operation").ToLower().Equals("popgetpart"))
						{
							o.SetValue("content", StringUtil.DecodeQuotedPrintable(StringUtil.DecodePart(mimeMsg.GetMessageBody(i))));
						}
						else
						{
							o.SetValue("content", StringUtil.DecodeQuotedPrintable(mimeMsg.GetMessageBody(i)));
						}
					}
				}

				// For popgetpart, the header columns are also written, with Id 0 outside uidmode.
				if (!(StringUtil.IsNullOrEmpty(o.GetValue("operation"))) && o.GetValue("operation").ToLower().Equals("popgetpart"))
				{
					WriteMessageHeaders(o, 0);
				}

				// Each part that reaches this point writes its content type, file name, dotted id
				// and decoded size.
				o.SetValue("part:contenttype#", StringUtil.IsNull(mimeMsg.GetContentType(i), ""));
				o.SetValue("part:filename#", StringUtil.IsNull(mimeMsg.GetFilename(i), ""));
				o.SetValue("part:id#", prefix + (i + 1));
				o.SetValue("part:size#", StringUtil.ConvertIntToString(mimeMsg.GetDecodedAttachmentLength(i)));
			}

			// Top-level fallback: when no text part was chosen and body is still unset, the
			// undecoded body is used.
			if (setBodyIfNoTextPlainOrAttachmentExists == false && StringUtil.IsNullOrEmpty(prefix)
				&& o.GetValueCount("body") == 0)
			{
				o.SetValue("body", strBody);
			}
		}

		/// <summary>
		/// Keeps the text after the last / or \ and maps an empty name, . or .. to _. Example:
		/// ../x/report.pdf gives report.pdf.
		/// </summary>
		private static String GetAttachmentFileName(String name)
		{
			int idx = Math.Max(name.LastIndexOf('/'), name.LastIndexOf('\\'));
			String baseName = name.Substring(idx + 1);
			if (baseName.Length == 0 || baseName.Equals(".") || baseName.Equals(".."))
			{
				return "_";
			}
			return baseName;
		}

		/// <summary>
		/// partid takes precedence over partfilename, and DownloadAttachments has no effect because
		/// m_bSaveToFile is forced to false. The id is a message number, and the call fails if
		/// WriteMessageParts set no content.
		/// </summary>
		public void FetchAttachmentPart()
		{
			try
			{
			Logon();
			if (StringUtil.IsNullOrEmpty(settings.GetInput("id")))
			{
				throw PopErrorCatalog.CreateException("POP Core", "Id must be specified.");
			}
			if (StringUtil.IsNullOrEmpty(settings.GetInput("partid")) && StringUtil.IsNullOrEmpty(settings.GetInput("partfilename")))
			{
				throw PopErrorCatalog.CreateException("POP Core", "PartId or PartFileName must be specified.");
			}

			if (!(StringUtil.IsNullOrEmpty(settings.GetInput("partid"))))
			{
				m_PartId = settings.GetInput("partid");
			}
			else
			{
				if (!(StringUtil.IsNullOrEmpty(settings.GetInput("partfilename"))))
				{
					m_PartFileName = settings.GetInput("partfilename");
				}
			}
			
			if (!(StringUtil.IsNullOrEmpty(settings.GetInput("localfile"))))
			{
				m_LocalFile = settings.GetInput("localfile");
			}
			
			m_bSaveToFile = false;
			int msgIndex = StringUtil.ConvertStringToInt(settings.GetInput("id"));
			m_Pop.SetCurrentMessage(msgIndex);
			m_Pop.GetMessage();
			WriteMessageParts(settings.GetCurrentOutputRecord(), msgIndex, m_Pop.GetHeaders(), m_Pop.GetMessageBody(), "");

			ColumnSpec2 o = settings.GetCurrentOutputRecord();
			if (o.GetValue("content") == null)
			{
				throw PopErrorCatalog.CreateException("POP Core", "The requested attachment part or file could not be found.");
			}
			settings.SaveAfterExecute();
			}
			finally
			{
				DisconnectInternal();
			}
		}

		public void WriteNextPageIndex(ColumnSpec2 o)
		{
			if (nextpageindex > 0)
			{
				o.SetValue("nextpageindex", StringUtil.ConvertIntToString(nextpageindex));
			}
		}

		/// <summary>
		/// The Id input is a message number; errors from logon or from deletion are wrapped in one
		/// catalog exception.
		/// </summary>
		public void DeleteMessage()
		{
			try
			{
				Logon();
				m_Pop.SetCurrentMessage(StringUtil.ConvertStringToInt(settings.GetInput("Id")));
				m_Pop.DeleteMessage();
			}
			catch (Exception e)
			{
				throw PopErrorCatalog.CreateException("POP Core", "Error deleting POP message. {0}", StringUtil.ExceptionToString(e));
			}
			finally
			{
				DisconnectInternal();
			}
		}

		/// <summary>
		/// Only the first match during a lookup is kept, because uidlookup is cleared once the UID
		/// is found.
		/// </summary>
		public void OnUidResolved(int p_nNumber, String p_strUid, int p_nFlags)
		{
			if (uidlookup == true)
			{
				if (LookingUpUid.Equals(p_strUid))
				{
					id = p_nNumber;
					uidlookup = false;
				}
			}
		}

		public void OnBlockReceived(int nMsgNumber, long nBytesReceived, int nLinesReceived, byte[] mailData, bool bEndOfMessage)
		{
		}

		public void OnServerResponse(String p_strMsg, String p_strText)
		{
		}

		/// <summary>
		/// Directions 0, 1 and 2 label client, server and status lines. Verbosity 2 logs only
		/// status lines and anything above 2 logs everything; status lines go at level 2 and all
		/// others at level 3. A client line containing PASS is replaced before it is written, and
		/// any error while logging is swallowed.
		/// </summary>
		public void LogMessage(int direction, String message)
		{
            String prefix = "";

            if (direction == 0)
            {
                prefix = "POP Client: ";
            }
            else if (direction == 1)
            {
                prefix = "POP Server: ";
            }
            else if (direction == 2)
            {
                prefix = "POP Status: ";
            }

            try
            {
                if (settings != null)
                {
                    String logpath = settings.GetInput("logfile");
                    int nVerbosity = StringUtil.ConvertToInt(settings.GetInput("verbosity"), 0);

                    String connectionid = settings.GetInput("connectionid");
                    if (StringUtil.IsNullOrEmpty(connectionid) == false)
                    {
                        // When connectionid is set, it is placed ahead of the direction label.
                        prefix = StringUtil.FormatMessage("[Connection: {0}]\t{1}", new String[] { connectionid, prefix });
                    }
 
                    LogSink log = LogSink.Find(logpath);
                    if (direction == 0 && message.Contains("PASS"))
                    {
                        message = "PASS *****";
                    }

                    if (log != null && ((nVerbosity == 2 && direction == 2) || nVerbosity > 2))
                    {
                        log.WriteFormatted((direction == 2) ? 2 : 3, "{0}{1}", new String[] { prefix, message });
                    }
                }
            }
            catch (Exception)
            {
            }
        }
	}
}
