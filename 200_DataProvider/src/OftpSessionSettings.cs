/*
 * Keeps server-wide defaults for an OFTP listener and reads or writes named settings, either on
 * the server itself or on one open OftpSession picked by the entry's index text. CreateConnection
 * copies the identity codes, temp path, overwrite flag, file name format and receipt hash
 * algorithm into each new session. After that, only changes to the temp path and the
 * SignNERPCreator flag reach open sessions, through ApplyTempPath and SetSignNerpCreator. Session
 * events come back through the Relay and On methods and are passed to the owning SessionHost, or
 * dropped when the owner is not one.
 */
using System;
using System.Net.Sockets;

namespace DataProvider
{
	/// <summary>
	/// Extends ServerHost so that each accepted socket becomes an OftpSession that starts from the
	/// defaults kept here.
	/// </summary>
	internal sealed class OftpSessionSettings : ServerHost
	{
		/// <summary>
		/// Stays null when the constructor's owner is not a SessionHost; every forwarding method
		/// checks it and does nothing in that case.
		/// </summary>
		private SessionHost sessionHost = null;

		/// <summary>
		/// These three codes are only copied into sessions created after they are set; their
		/// setters do not update sessions that are already open.
		/// </summary>
		private string serverSfidCode = "";

		private string serverSsidCode = "";

		private string serverPassword = "";

		/// <summary>
		/// Writing the server-wide TempPath setting stores it here and then pushes it to every open
		/// session; new sessions get it in CreateConnection.
		/// </summary>
		private string tempPath = "";

		private string trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";

		private bool friendlyLogFormat = true;

		private bool deleteOnError = true;

		private bool failOnUntrustedCert = true;

		/// <summary>
		/// Passed to each session's SetFileOverwrite, both when the session is created and whenever
		/// SetSignNerpCreator changes it.
		/// </summary>
		private bool signNerpCreator = true;

		private bool fireEndResponseOnSend = true;

		private bool disconnectAfterEndSession = true;

		private bool allowRouting = true;

		private bool simplifyTransferEvent = false;

		private bool sendCdAfterEfpa = false;

		private string virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";

		private int exchangeCertStoreType = 8;

		private string exchangeCertSubject = "*";

		private string receivedFileNameFormat = "%VirtualFileName%";

		/// <summary>
		/// GetSetting only accepts 0 to 2 here, and CreateConnection hands the value to each new
		/// session as its receipt hash algorithm.
		/// </summary>
		private int defaultReceiptHashAlgorithm = 0;

		private int secureAuthentication = 2;

		private int certificateType = 0;

		private int recipientCertificateType = 0;

		private int followRedirects = 0;

		private CertStoreSettings certificateSlot2 = null;

		private CertStoreSettings certificateSlot10 = null;

		private CertStoreSettings certificateSlot4 = null;

		private CertStoreSettings certificateSlot3 = null;

		private CertStoreSettings defaultCertificate = null;

		/// <summary>
		/// Passed as the trust list to CertificateChainValidator.ValidateChain in
		/// VerifyCertificate.
		/// </summary>
		private ItemList trustedCertificates = new ItemList();

		public OftpSessionSettings(object owner, object context)
			: base(owner, context)
		{
			// A non-SessionHost owner is still passed to the base class but leaves sessionHost
			// null.
			if (owner is SessionHost)
			{
				sessionHost = (SessionHost)owner;
			}
			// Runs after the base constructor and after sessionHost is captured; field
			// initializers have already set the defaults above.
			Reinitialize();
		}

		public override void Reinitialize()
		{
			SetMode(60);
			fe(3305);
		}

		/// <summary>
		/// Indexes 0 and 1 both return defaultCertificate, and 2, 3, 4 and 10 return their own
		/// slots; any other index, such as 5 or -1, returns null.
		/// </summary>
		public CertStoreSettings GetCertificateByIndex(int index)
		{
			switch (index)
			{
				case 0:
					return defaultCertificate;
				case 1:
					return defaultCertificate;
				case 2:
					return certificateSlot2;
				case 3:
					return certificateSlot3;
				case 4:
					return certificateSlot4;
				case 10:
					return certificateSlot10;
				default:
					return null;
			}
		}

		public void SetServerSfidCode(string value)
		{
			serverSfidCode = value;
		}

		/// <summary>
		/// Returns the server SSID code; ActivateListener calls it to refuse listening while that
		/// code is blank.
		/// </summary>
		public string GetMode()
		{
			return serverSsidCode;
		}

		public void SetServerSsidCode(string value)
		{
			serverSsidCode = value;
		}

		public void SetServerPassword(string value)
		{
			serverPassword = value;
		}

		public int GetCertificateType()
		{
			return certificateType;
		}

		/// <summary>
		/// Only returns the virtual file date format and has no other effect.
		/// </summary>
		public string Stop()
		{
			return virtualFileDateFormat;
		}

		public void SetCertificateType(int value)
		{
			certificateType = value;
		}

		public int GetRecipientCertificateType()
		{
			return recipientCertificateType;
		}

		public void SetRecipientCertificateType(int value)
		{
			recipientCertificateType = value;
		}

		public bool GetAllowedClients()
		{
			return signNerpCreator;
		}

		public bool GetKeyData()
		{
			return fireEndResponseOnSend;
		}

		public bool GetDisconnectAfterEndSession()
		{
			return disconnectAfterEndSession;
		}

		public bool GetAllowRouting()
		{
			return allowRouting;
		}

		public bool GetSimplifyTransferEvent()
		{
			return simplifyTransferEvent;
		}

		public bool GetSendCdAfterEfpa()
		{
			return sendCdAfterEfpa;
		}

		/// <summary>
		/// Stores the flag, then walks the current connections so that open sessions get the same
		/// SetFileOverwrite value that CreateConnection gives new ones.
		/// </summary>
		public void SetSignNerpCreator(bool value)
		{
			signNerpCreator = value;
			System.Collections.IEnumerator keys = SystemUtils.GetSafeKeyEnumerator(connections);

			while (keys.MoveNext())
			{
				var key = keys.Current;
				OftpSession session = (OftpSession)GetConnection(key);
				session.SetFileOverwrite(value);
			}
		}

		public bool GetFriendlyLogFormat()
		{
			return friendlyLogFormat;
		}

		public bool GetConnections()
		{
			return deleteOnError;
		}

		/// <summary>
		/// Looks up the session by id and, if found, has it send its ready packet; an unknown id
		/// does nothing.
		/// </summary>
		public void ApplyChangeDirection(string connectionId)
		{
			OftpSession session = (OftpSession)GetConnection(connectionId);
			if (session != null)
			{
				session.SendReadyPacket();
			}
		}

		/// <summary>
		/// When validation fails, the message built by ArchiveException.A becomes an
		/// ArchiveException 690 if failOnUntrustedCert is set; otherwise it is passed to
		/// ReportError and the method returns normally.
		/// </summary>
		public void VerifyCertificate(CertStoreSettings certificate)
		{
			try
			{
				CertificateChainValidator.ValidateChain(certificate, trustedCertificates);
			}
			catch (System.Exception ex)
			{
				string message = ArchiveException.A(ex);

				if (failOnUntrustedCert)
				{
					throw new ArchiveException(690, message);
				}
				ReportError(690, message);
			}
		}

		public override void ActivateListener(bool value)
		{
			// Only turning listening on is checked, and a whitespace-only SSID counts as unset;
			// turning it off always reaches the base.
			if (value && GetMode().Trim().Length == 0)
			{
				throw new ArchiveException(672, "ServerSSID must be set before Listening is set to true.");
			}
			base.ActivateListener(value);
		}

		/// <summary>
		/// A bare key reads the setting and returns its text, while a key with a value writes it
		/// and returns "". Boolean settings read back as "True" or "False". Per-connection keys
		/// find their session by the index text, and keys not listed here go to base.GetSetting.
		/// </summary>
		protected internal override string GetSetting(ConfigEntry entry)
		{
			if (entry.KeyIs("TempPath"))
			{
				// The branch depends on StringHelper.yC applied to the index text: one side
				// handles the server-wide path, the other treats the index text as a connection
				// id.
				if (StringHelper.yC(entry.GetIndexText()))
				{
					if (entry.IsBareKey())
					{
						return tempPath;
					}
					// The value is stored before ApplyTempPath runs, because that method copies
					// the stored field into each session.
					tempPath = entry.GetRawValue();
					ApplyTempPath();
				}
				else
				{
					OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
					if (entry.IsBareKey())
					{
						return session.GetTempPath();
					}
					session.SetTempPath(entry.GetRawValue());
				}
			}
			else if (entry.KeyIs("TrustedCertsData"))
			{
				if (entry.IsBareKey())
				{
					return trustedCertsData;
				}
				trustedCertsData = entry.GetRawValue();
			}
			else if (entry.KeyIs("FriendlyLogFormat"))
			{
				if (entry.IsBareKey())
				{
					return friendlyLogFormat ? "True" : "False";
				}
				friendlyLogFormat = entry.GetBoolean();
			}
			else if (entry.KeyIs("DeleteOnError"))
			{
				if (entry.IsBareKey())
				{
					return deleteOnError ? "True" : "False";
				}
				deleteOnError = entry.GetBoolean();
			}
			else if (entry.KeyIs("FollowRedirects"))
			{
				if (entry.IsBareKey())
				{
					return followRedirects.ToString();
				}
				followRedirects = entry.GetInt();
			}
			else if (entry.KeyIs("CertificateType"))
			{
				// With an index text, the value is the session's endpoint slot; if no session has
				// that id, a read falls through to the final return and gives "", and a write is
				// ignored.
				if (entry.GetIndexText().Length > 0)
				{
					OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
					if (session != null)
					{
						if (entry.IsBareKey())
						{
							return session.GetEndpointSlot().ToString();
						}
						session.SetEndpointSlot(entry.GetInt());
					}
				}
				else
				{
					if (entry.IsBareKey())
					{
						return GetCertificateType().ToString();
					}
					SetCertificateType(entry.GetInt());
				}
			}
			else if (entry.KeyIs("CertificateStore") && !entry.IsBareKey())
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (session != null)
				{
					session.SetSlotTag(entry.GetValue());
				}
			}
			else if (entry.KeyIs("CertificateStoreType") && !entry.IsBareKey())
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (session != null)
				{
					session.SetSlotCode(entry.GetInt());
				}
			}
			else if (entry.KeyIs("CertificatePassword") && !entry.IsBareKey())
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (session != null)
				{
					session.SetSlotData(entry.GetValue());
				}
			}
			else if (entry.KeyIs("CertificateSubject") && !entry.IsBareKey())
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (session != null)
				{
					session.SetSlotMeta(entry.GetValue());
				}
			}
			else if (entry.KeyIs("RecipientCertificateType"))
			{
				if (entry.IsBareKey())
				{
					return GetRecipientCertificateType().ToString();
				}
				SetRecipientCertificateType(entry.GetInt());
			}
			else if (entry.KeyIs("FailOnUntrustedCert"))
			{
				if (entry.IsBareKey())
				{
					return failOnUntrustedCert ? "True" : "False";
				}
				failOnUntrustedCert = entry.GetBoolean();
			}
			else if (entry.KeyIs("AllowRouting"))
			{
				if (entry.IsBareKey())
				{
					return allowRouting ? "True" : "False";
				}
				allowRouting = entry.GetBoolean();
			}
			else if (entry.KeyIs("SimplifyTransferEvent"))
			{
				if (entry.IsBareKey())
				{
					return simplifyTransferEvent ? "True" : "False";
				}
				simplifyTransferEvent = entry.GetBoolean();
			}
			else if (entry.KeyIs("VirtualFileDateFormat"))
			{
				if (entry.IsBareKey())
				{
					return virtualFileDateFormat;
				}
				virtualFileDateFormat = entry.GetValue();
			}
			else if (entry.KeyIs("ReceivedFileDescription") && entry.IsBareKey())
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				return session == null ? "" : session.GetIncomingHeader().s();
			}
			else if (entry.KeyIs("ReceivedFileEncryptionAlg") && entry.IsBareKey())
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				// Returns "0" rather than "" when no session has that id.
				return session == null ? "0" : session.GetIncomingHeader().HH().ToString();
			}
			else if (entry.KeyIs("SignNERPCreator"))
			{
				if (entry.IsBareKey())
				{
					return GetAllowedClients() ? "True" : "False";
				}
				// Goes through SetSignNerpCreator so that open sessions are updated as well as the
				// field.
				SetSignNerpCreator(entry.GetBoolean());
			}
			else if (entry.KeyIs("FireEndResponseOnSend"))
			{
				if (entry.IsBareKey())
				{
					return fireEndResponseOnSend ? "True" : "False";
				}
				fireEndResponseOnSend = entry.GetBoolean();
			}
			else if (entry.KeyIs("DisconnectAfterEndSession"))
			{
				if (entry.IsBareKey())
				{
					return disconnectAfterEndSession ? "True" : "False";
				}
				disconnectAfterEndSession = entry.GetBoolean();
			}
			else if (entry.KeyIs("ExchangeBufferSize"))
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (session != null)
				{
					if (entry.IsBareKey())
					{
						return session.GetConnectionInfo().A().ToString();
					}
					session.GetConnectionInfo().s(entry.GetInt());
				}
			}
			else if (entry.KeyIs("CreditCount"))
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (session != null)
				{
					if (entry.IsBareKey())
					{
						return session.GetCreditCount().ToString();
					}
					session.SetCreditCount(entry.GetInt());
				}
			}
			else if (entry.KeyIs("ConnectionType"))
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (session != null)
				{
					if (entry.IsBareKey())
					{
						return session.GetConnectionInfo().r().ToString();
					}
					session.GetConnectionInfo().A(entry.GetInt());
				}
			}
			else if (entry.KeyIs("ReceivedConnectionType"))
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (session != null)
				{
					if (entry.IsBareKey())
					{
						return session.GetPeerConnectionInfo().r().ToString();
					}
					session.GetPeerConnectionInfo().A(entry.GetInt());
				}
			}
			else if (entry.KeyIs("FileDescription"))
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (session != null)
				{
					if (entry.IsBareKey())
					{
						return session.GetName();
					}
					session.SetFileDescription(entry.GetValue());
				}
			}
			else if (entry.KeyIs("ServerSFIDCode"))
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (session != null)
				{
					if (entry.IsBareKey())
					{
						return session.GetRemoteIdentity();
					}
					session.SetRemoteIdentity(entry.GetValue());
				}
			}
			else if (entry.KeyIs("ServerSSIDCode"))
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (session != null)
				{
					if (entry.IsBareKey())
					{
						return session.GetConnectionPassword();
					}
					session.SetConnectionPassword(entry.GetValue());
				}
			}
			else if (entry.KeyIs("ServerPassword"))
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (session != null)
				{
					if (entry.IsBareKey())
					{
						return session.GetConnectionSsid();
					}
					session.SetConnectionSsid(entry.GetValue());
				}
			}
			else if (entry.KeyIs("SendingFileDateTime"))
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (session != null)
				{
					if (entry.IsBareKey())
					{
						// A read passes the bare key name to cJ, and a write passes "name=value",
						// so writing 2024 sends "SendingFileDateTime=2024".
						return session.cJ("SendingFileDateTime");
					}
					session.cJ("SendingFileDateTime=" + entry.GetValue());
				}
			}
			else if (entry.KeyIs("ReceivedFileDateTime") && entry.IsBareKey())
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (session != null)
				{
					return session.cJ("ReceivedFileDateTime");
				}
			}
			else if (entry.KeyIs("CheckCertTrusted") && !entry.IsBareKey())
			{
				try
				{
					// Builds a certificate with store type 8 from the entry value, an empty
					// password and subject "*", then checks its chain against trustedCertificates.
					CertStoreSettings certificate = new CertStoreSettings(8, entry.GetValue(), "", "*");
					VerifyCertificate(certificate);
				}
				catch (System.Exception ex)
				{
					// Only reached when VerifyCertificate throws, which means failOnUntrustedCert
					// is set; with it cleared, an untrusted certificate is reported but this
					// branch still returns "".
					return ArchiveException.A(ex);
				}
				return "";
			}
			else if (entry.KeyIs("CDAfterSendEndResponse"))
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (session != null)
				{
					if (entry.IsBareKey())
					{
						return session.IsReceiptRequested().ToString();
					}
					session.SetReceiptRequested(entry.GetBoolean());
				}
			}
			else if (entry.KeyIs("ChangeDirection") && entry.IsBareKey())
			{
				// A bare read is used as a trigger: it sends the ready packet for that connection
				// and returns "".
				ApplyChangeDirection(entry.GetIndexText());
			}
			else if (entry.KeyIs("AllowRetry"))
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (session != null)
				{
					if (entry.IsBareKey())
					{
						return session.IsAnswerAccepted().ToString();
					}
					session.SetAnswerAccepted(entry.GetBoolean());
				}
			}
			else if (entry.KeyIs("Retry"))
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (session != null)
				{
					if (entry.IsBareKey())
					{
						return session.IsDeliveryFailed().ToString();
					}
					session.SetDeliveryFailed(entry.GetBoolean());
				}
			}
			else if (entry.KeyIs("ExchangeCertStoreType"))
			{
				if (entry.IsBareKey())
				{
					return exchangeCertStoreType.ToString();
				}
				exchangeCertStoreType = entry.GetInt();
			}
			else if (entry.KeyIs("ExchangeCertSubject"))
			{
				if (entry.IsBareKey())
				{
					return exchangeCertSubject;
				}
				exchangeCertSubject = entry.GetValue();
			}
			else if (entry.KeyIs("ReceivedFileNameFormat"))
			{
				// Without a connection the server-wide format is used; with one, the session's
				// virtual file id is read or set, and a null id reads as "".
				if (StringHelper.yC(entry.GetIndexText()))
				{
					if (entry.IsBareKey())
					{
						return receivedFileNameFormat;
					}
					receivedFileNameFormat = entry.GetValue();
				}
				else
				{
					OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
					if (session != null)
					{
						if (entry.IsBareKey())
						{
							return session.GetVirtualFileId() ?? "";
						}
						session.SetVirtualFileId(entry.GetValue());
					}
				}
			}
			else if (entry.KeyIs("ReceivedFileName") && entry.IsBareKey())
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				return session == null ? "" : session.GetFirstFileName();
			}
			else if (entry.KeyIs("SendCDAfterEFPA"))
			{
				if (entry.IsBareKey())
				{
					// bool.ToString also gives "True" or "False", so the output matches the other
					// boolean settings.
					return sendCdAfterEfpa.ToString();
				}
				sendCdAfterEfpa = entry.GetBoolean();
			}
			else if (entry.KeyIs("OutgoingERPReasonCode"))
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				// The session is looked up before the read or write check; a read with no session
				// gives "", and a write with no session is ignored.
				if (entry.IsBareKey())
				{
					return session == null ? "" : session.GetOutgoingRecordNumber().ToString();
				}
				if (session != null)
				{
					session.SetOutgoingRecordNumber(entry.GetInt());
				}
			}
			else if (entry.KeyIs("OutgoingERPReasonText"))
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (entry.IsBareKey())
				{
					return session == null ? "" : session.GetOutgoingFileName();
				}
				if (session != null)
				{
					session.SetOutgoingFileName(entry.GetValue());
				}
			}
			else if (entry.KeyIs("SecureAuthentication"))
			{
				if (entry.IsBareKey())
				{
					return secureAuthentication.ToString();
				}
				secureAuthentication = entry.GetInt();
			}
			else if (entry.KeyIs("DefaultReceiptHashAlgorithm"))
			{
				if (entry.IsBareKey())
				{
					return defaultReceiptHashAlgorithm.ToString();
				}
				int num = entry.GetInt();
				// Rejects anything outside 0 to 2 before assigning, so a value of 3 throws
				// ArchiveException 682 and the field keeps its old value.
				if (num < 0 || num > 2)
				{
					throw new ArchiveException(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
				}
				defaultReceiptHashAlgorithm = num;
			}
			else if (entry.KeyIs("FileHashAlgorithm"))
			{
				OftpSession session = (OftpSession)GetConnection(entry.GetIndexText());
				if (entry.IsBareKey())
				{
					return session == null ? "" : session.GetFileHashAlgorithm().ToString();
				}
				// The range check runs before the session null check, so an invalid value throws
				// even when no session has that id.
				int num = entry.GetInt();
				if (num < 0 || num > 2)
				{
					throw new ArchiveException(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
				}
				if (session != null)
				{
					session.SetFileHashAlgorithm(num);
				}
			}
			else
			{
				return base.GetSetting(entry);
			}
			// Shared result for every write and for per-connection reads whose connection was not
			// found.
			return "";
		}

		public int GetSecureAuthentication()
		{
			return secureAuthentication;
		}

		protected internal override ChannelInfo CreateConnection(Socket socket, string connectionId)
		{
			// The new session gets the server defaults before it is returned; later changes to
			// most server fields do not reach it.
			OftpSession session = new OftpSession(this, socket, P, connectionId);
			session.SetRemoteIdentity(serverSfidCode);
			session.SetConnectionPassword(serverSsidCode);
			session.SetConnectionSsid(serverPassword);
			session.SetTempPath(tempPath);
			session.SetFileOverwrite(signNerpCreator);
			session.SetVirtualFileId(receivedFileNameFormat);
			session.SetReceiptHashAlgorithm(defaultReceiptHashAlgorithm);
			return session;
		}

		private void ApplyTempPath()
		{
			// Holds the lock on P while walking the connections.
			lock (P)
			{
				System.Collections.IEnumerator keys = SystemUtils.GetSafeKeyEnumerator(base.GetConnections());
				try
				{
					// Any exception inside the loop is swallowed, so sessions after a failing one
					// keep their old temp path and the caller is not told.
					while (keys.MoveNext())
					{
						string key = (string)keys.Current;
						// Each session is fetched again by key through SystemUtils.SyncGet before
						// its temp path is set.
						OftpSession session = (OftpSession)SystemUtils.SyncGet(base.GetConnections(), key);
						session.SetTempPath(tempPath);
					}
				}
				catch (System.Exception)
				{
				}
			}
		}

		/// <summary>
		/// This and the Relay and On methods below pass their arguments unchanged to the matching
		/// SessionHost member, and drop the event when no SessionHost owns this object.
		/// </summary>
		public void RelayRecordUpdate(string connectionId, string firstText, string secondText, int code, int[] numbers, bool[] flags, int[] sizes, string[] texts)
		{
			if (sessionHost != null)
			{
				sessionHost.Q(connectionId, firstText, secondText, code, numbers, flags, sizes, texts);
			}
		}

		public void RelayFileEvent(string connectionId, string firstText, string secondText, string thirdText, string fourthText, bool[] flags, string[] texts, bool[] options, int[] numbers, string[] results)
		{
			if (sessionHost != null)
			{
				sessionHost.G(connectionId, firstText, secondText, thirdText, fourthText, flags, texts, options, numbers, results);
			}
		}

		protected internal override void OnAccepting(string address, int port, bool[] accept)
		{
			if (sessionHost != null)
			{
				sessionHost.Xk(address, port, accept);
			}
		}

		protected internal override void OnDisconnecting(string connectionId, int statusCode, string description)
		{
			if (sessionHost != null)
			{
				sessionHost.XM(connectionId, statusCode, description);
			}
		}

		protected internal override void OnDisconnected(string connectionId, int statusCode, string description)
		{
			if (sessionHost != null)
			{
				sessionHost.XL(connectionId, statusCode, description);
			}
		}

		protected internal override void OnLog(string connectionId, int logLevel, string message)
		{
			if (sessionHost != null)
			{
				sessionHost.XN(connectionId, logLevel, message);
			}
		}

		public void RelayDeliveryEvent(string connectionId, int direction, string firstText, string secondText, string thirdText, string fourthText, string fifthText, int code, string reason, long size, string sixthText, bool[] flags)
		{
			if (sessionHost != null)
			{
				sessionHost.D(connectionId, direction, firstText, secondText, thirdText, fourthText, fifthText, code, reason, size, sixthText, flags);
			}
		}

		public void ForwardFileData(string connectionId, int direction, byte[] data, int length, string text)
		{
			if (sessionHost != null)
			{
				sessionHost.eZ(connectionId, direction, data, length, text);
			}
		}

		public void RelayPartnerEvent(string connectionId, int code, string firstText, string secondText)
		{
			if (sessionHost != null)
			{
				sessionHost.ww(connectionId, code, firstText, secondText);
			}
		}

		public override void OnClosed(string connectionId)
		{
			if (sessionHost != null)
			{
				sessionHost.bQt(connectionId);
			}
		}

		public void RelayPartnerNotice(string connectionId, int code, string[] texts, string firstText, string secondText, string thirdText, string fourthText)
		{
			if (sessionHost != null)
			{
				sessionHost.c(connectionId, code, texts, firstText, secondText, thirdText, fourthText);
			}
		}

		public void RelayFileChunk(string connectionId, int direction, string firstText, string secondText, string thirdText, string fourthText, string fifthText, long position, byte[] data)
		{
			if (sessionHost != null)
			{
				sessionHost.w(connectionId, direction, firstText, secondText, thirdText, fourthText, fifthText, position, data);
			}
		}

		public void RelayCountEvent(string connectionId, string text, int count)
		{
			if (sessionHost != null)
			{
				sessionHost.XO(connectionId, text, count);
			}
		}

		public void RelayDeliveryDetail(string connectionId, string firstText, string secondText, string thirdText, string fourthText, string fifthText, int code, string reason, string[] texts, string sixthText, int count)
		{
			// Unlike the other forwarders, this one also requires ekk to be null; otherwise the
			// call is dropped.
			if (ekk == null && sessionHost != null)
			{
				sessionHost.w(connectionId, firstText, secondText, thirdText, fourthText, fifthText, code, reason, texts, sixthText, count);
			}
		}
	}
}
