/*
 * Runs an OFTP server on top of ServerBase: it keeps server-wide settings (identity codes, one
 * certificate slot per certificate type, a trust list and behaviour flags) and gives each accepted
 * socket its own AuditLogTarget. NW seeds each new connection from those settings. Per-connection
 * actions such as SendFile or Logoff cast D(connectionId) to AuditLogTarget and call it. ddB is
 * the string configuration entry point: it reads or writes either a server field or, when the item
 * carries a connection key, that connection's value. The trust checks need ImportTrustedCerts to
 * fill trustedCerts first, and every Fire/event method forwards to the VPN owner and does nothing
 * when there is none.
 */
using System;
using System.Collections;
using System.Net.Sockets;

namespace Archiving {
	internal sealed class OftpServer: ServerBase {
		/// <summary>
		/// Set only when the constructor's owner is a VPN. It stays null otherwise, and every
		/// forwarding method then returns without doing anything.
		/// </summary>
		private VPN owner = null;
		private string serverSfid = "";
		private string serverSsid = "";
		private string serverPassword = "";
		private string tempPath = "";
		/// <summary>
		/// Default trust-list source. Both Is*Trusted methods throw 692 while this still equals
		/// that default, even if trustedCerts has entries.
		/// </summary>
		private string trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";
		private bool friendlyLogFormat = true;
		private bool deleteOnError = true;
		/// <summary>
		/// When true, CheckCertificateTrusted throws 690 for an untrusted certificate. When false,
		/// it only reports the failure through l and returns normally.
		/// </summary>
		private bool failOnUntrustedCert = true;
		private bool signNerpCreator = true;
		private bool fireEndResponseOnSend = true;
		private bool disconnectAfterEndSession = true;
		private bool allowRouting = true;
		private bool simplifyTransferEvent = false;
		private bool sendCdAfterEfpa = false;
		private string virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";
		/// <summary>
		/// SendCertificate uses this store type and the subject below to write the certificate file
		/// it sends. Both can be changed through ddB.
		/// </summary>
		private int exchangeCertStoreType = 8;
		private string exchangeCertSubject = "*";
		/// <summary>
		/// Copied into each new connection by NW. A connection-keyed ReceivedFileNameFormat item
		/// changes a single connection instead.
		/// </summary>
		private string receivedFileNameFormat = "%VirtualFileName%";
		/// <summary>
		/// ddB rejects values outside 0..2, so this stays within that range.
		/// </summary>
		private int defaultReceiptHashAlgorithm = 0;
		private int secureAuthentication = 2;
		/// <summary>
		/// Chooses which slot the parameterless GetCertificate and SetCertificate use.
		/// </summary>
		private int certificateType = 0;
		private int recipientCertificateType = 0;
		private int followRedirects = 0;
		/// <summary>
		/// One certificate per type. Types 0 and 1 share certificateForType1 when read.
		/// </summary>
		private KeyMaterial certificateForType2 = null;
		private KeyMaterial certificateForType10 = null;
		private KeyMaterial certificateForType4 = null;
		private KeyMaterial certificateForType3 = null;
		private KeyMaterial certificateForType1 = null;
		/// <summary>
		/// Filled by ImportTrustedCerts. GetTrustedCerts hands out this same instance, so changes
		/// made by callers affect the trust checks.
		/// </summary>
		private ObjectList trustedCerts = new ObjectList();

		public OftpServer(object owner, object settings): base(owner, settings) {
			// Any owner that is not a VPN leaves the owner field null, which turns event
			// forwarding off.
			bool notOwner = !(owner is VPN);

			if (!notOwner) {
				this.owner = (VPN)owner;
			}

			// Runs only after the base constructor has finished.
			pR();
		}

		/// <summary>
		/// Passes the fixed values 60 and 3305 to the base's dhW and ddz.
		/// </summary>
		public override void pR()
		{
			dhW(60);
			ddz(3305);
		}
		
		public KeyMaterial GetCertificate()
		{
			// The result depends on the current certificateType, so call SetCertificateType first
			// when the type matters.
			KeyMaterial certificate = GetCertificate(certificateType);
			return certificate;
		}
		
		/// <summary>
		/// Maps a type to its slot. Types 0 and 1 both give certificateForType1, and any unlisted
		/// type, such as 5, gives null.
		/// </summary>
		public KeyMaterial GetCertificate(int type)
		{
			KeyMaterial certificate;
			int selected = type;

			switch(selected) {
				case 0:
					certificate = certificateForType1;
					break;
				case 1:
					certificate = certificateForType1;
					break;
				case 2:
					certificate = certificateForType2;
					break;
				case 3:
					certificate = certificateForType3;
					break;
				case 4:
					certificate = certificateForType4;
					break;
				case 10:
					certificate = certificateForType10;
					break;
				default:
					certificate = null;
					break;
			}

			return certificate;
		}

		/// <summary>
		/// Writes into the slot chosen by certificateType. Type 0 puts the same certificate into
		/// slots 1 to 4 and clears slot 10, so GetCertificate(10) is null afterwards. An unlisted
		/// type stores nothing.
		/// </summary>
		public void SetCertificate(KeyMaterial certificate)
		{
			int selected = certificateType;

			switch(selected) {
				case 0:
					certificateForType1 = certificateForType2 = certificateForType3 = certificateForType4 = certificate;
					certificateForType10 = null;
					break;
				case 1:
					certificateForType1 = certificate;
					break;
				case 2:
					certificateForType2 = certificate;
					break;
				case 3:
					certificateForType3 = certificate;
					break;
				case 4:
					certificateForType4 = certificate;
					break;
				case 10:
					certificateForType10 = certificate;
					break;
			}
		}

		public bool IsCertificateTrusted()
		{
			KeyMaterial certificate;
			bool trusted;
			// Both conditions must hold: trustedCertsData has been changed from its default and at
			// least one trusted certificate was imported.
			bool check = !(this.trustedCertsData == "http://www.odette.org/TSL/TSL_OFTP2.XML") && trustedCerts.Count != 0;

			if (!check) {
				throw new EdiException(692, "No trusted certs are present. Call ImportTrustedCerts before calling this method.");
			}

			// This certificate comes from the slot for the current certificateType. For example,
			// with type 10 and nothing set, it is null and error 689 follows.
			certificate = GetCertificate();
			check = !(certificate == null);

			if (!check) {
				throw new EdiException(689, "No certificate specified. A valid certificate must be specified before calling this method.");
			}

			// CheckCertificateTrusted does all the validation. Reaching the next line means it
			// either passed or only logged the failure.
			try {
				this.CheckCertificateTrusted(certificate);
				trusted = true;
			}
			catch (EdiException ex) {
				check = !failOnUntrustedCert;

				if (!check) {
					throw ex;
				}

				trusted = false;
			}

			return trusted;
		}

		/// <summary>
		/// Same flow as IsCertificateTrusted, except the certificate comes from the connection's
		/// xr() instead of a local slot.
		/// </summary>
		public bool IsRecipientCertificateTrusted(string connectionId)
		{
			KeyMaterial certificate;
			bool trusted;
			bool check = !(this.trustedCertsData == "http://www.odette.org/TSL/TSL_OFTP2.XML") && trustedCerts.Count != 0;

			if (!check) {
				throw new EdiException(692, "No trusted certs are present. Call ImportTrustedCerts before calling this method.");
			}

			certificate = ((AuditLogTarget)(D(connectionId))).xr();
			check = !(certificate == null);

			if (!check) {
				throw new EdiException(689, "No recipient certificate specified. A valid certificate must be specified before calling this method.");
			}

			try {
				this.CheckCertificateTrusted(certificate);
				trusted = true;
			}
			catch (EdiException ex) {
				check = !failOnUntrustedCert;

				if (!check) {
					throw ex;
				}

				trusted = false;
			}

			return trusted;
		}

		public string GetServerSfid()
		{
			string value = serverSfid;
			return value;
		}

		public void SetServerSfid(string value)
		{
			serverSfid = value;
		}

		public string GetServerSsid()
		{
			string value = serverSsid;
			return value;
		}

		public void SetServerSsid(string value)
		{
			serverSsid = value;
		}

		public string GetServerPassword()
		{
			string value = serverPassword;
			return value;
		}

		public void SetServerPassword(string value)
		{
			serverPassword = value;
		}

		public bool UsesSsl()
		{
			// Any value of py() other than 3 counts as SSL. SetUseSsl writes only 1 or 3.
			bool value = !(py() == 3);
			return value;
		}

		public ObjectList GetTrustedCerts()
		{
			ObjectList value = trustedCerts;
			return value;
		}

		public void SetUseSsl(bool value)
		{
			// true stores 1 and false stores 3, so UsesSsl reads back the value that was set.
			sD(value ? 1: 3);
		}

		public int GetCertificateType()
		{
			int value = certificateType;
			return value;
		}

		public string GetVirtualFileDateFormat()
		{
			string value = virtualFileDateFormat;
			return value;
		}

		public void SetCertificateType(int value)
		{
			certificateType = value;
		}

		public int GetRecipientCertificateType()
		{
			int value = recipientCertificateType;
			return value;
		}

		public void SetRecipientCertificateType(int value)
		{
			recipientCertificateType = value;
		}

		public bool GetSignNerpCreator()
		{
			bool value = this.signNerpCreator;
			return value;
		}

		public bool GetFireEndResponseOnSend()
		{
			bool value = fireEndResponseOnSend;
			return value;
		}

		public bool GetDisconnectAfterEndSession()
		{
			bool value = disconnectAfterEndSession;
			return value;
		}

		public bool GetAllowRouting()
		{
			bool value = this.allowRouting;
			return value;
		}

		public bool GetSimplifyTransferEvent()
		{
			bool value = simplifyTransferEvent;
			return value;
		}

		public bool GetSendCdAfterEfpa()
		{
			bool value = sendCdAfterEfpa;
			return value;
		}

		/// <summary>
		/// Stores the flag and also pushes it to every existing connection listed in fty, because
		/// NW copies it only when a connection is created.
		/// </summary>
		public void SetSignNerpCreator(bool value)
		{
			this.signNerpCreator = value;
			IEnumerator keys = CollectionUtil.H(fty);
			
			while (keys.MoveNext()) {
				object key = keys.Current;
				AuditLogTarget connection = (AuditLogTarget)(D(key));
				connection.Up(value);
			}
		}

		public bool GetFriendlyLogFormat()
		{
			bool value = friendlyLogFormat;
			return value;
		}

		public bool GetDeleteOnError()
		{
			bool value = deleteOnError;
			return value;
		}

		public void SendFile(string connectionId, string destination, string localFile, string virtualFileName)
		{
			((AuditLogTarget)(D(connectionId))).n(destination, localFile, virtualFileName);
		}

		/// <summary>
		/// Unlike SendFile or Logoff, this returns silently when D(connectionId) gives null.
		/// </summary>
		public void ChangeDirection(string connectionId)
		{
			AuditLogTarget connection = (AuditLogTarget)(D(connectionId));

			if (connection != null) {
				connection.xK();
			}
		}

		/// <summary>
		/// Writes the chosen certificate to a file under tempPath and sends it under the virtual
		/// name given by OdetteHelpers.CertificateRequestName(requestType). certStore is reassigned
		/// to the path of the written file.
		/// </summary>
		public void SendCertificate(string connectionId, string destination, string certStore, int requestType)
		{
			bool fileWritten = false;

			try {
				certStore = TrustListImporter.WriteCertificateFile(certStore, exchangeCertStoreType, this.exchangeCertSubject, this.tempPath, eeo);
				fileWritten = true;
				SendFile(connectionId, destination, certStore, OdetteHelpers.CertificateRequestName(requestType));
			}
			finally {
				// The cleanup runs only after the write succeeded, so a failed write never touches
				// the store path the caller passed in.
				if (fileWritten) {
					new FileHelper(certStore).e();
				}
			}
		}

		public void Logoff(string connectionId)
		{
			((AuditLogTarget)(D(connectionId))).GN();
		}

		public void SendEndResponse(string connectionId, string virtualFileName, string dateTime, string destination, string originator, string creator, int reasonCode, string reasonText, string fileHash, string signature)
		{
			((AuditLogTarget)(D(connectionId))).P(virtualFileName, dateTime, destination, originator, creator, reasonCode, reasonText, fileHash, signature);
		}

		public void ImportTrustedCerts()
		{
			// Adds certificates from trustedCertsData into the existing trustedCerts list, passing
			// followRedirects along.
			TrustListImporter.ImportTrustedCertificates(this.trustedCertsData, trustedCerts, ov(), followRedirects);
		}

		/// <summary>
		/// Turns any exception from validation into a message through EdiException.j. It then
		/// either throws 690 or logs 690 through l, depending on failOnUntrustedCert.
		/// </summary>
		public void CheckCertificateTrusted(KeyMaterial certificate)
		{
			try {
				TrustListImporter.ValidateCertificate(certificate, trustedCerts);
			}
			catch (Exception ex) {
				string message = EdiException.j(ex);

				if (failOnUntrustedCert) {
					throw new EdiException(690, message);
				}

				l(690, message);
			}
		}

		public override void dhm(bool listening)
		{
			// Turning listening off is always allowed. Turning it on needs a ServerSSID that is
			// not blank after trimming.
			bool valid = !listening || GetServerSsid().Trim().Length != 0;

			if (!valid) {
				throw new EdiException(672, "ServerSSID must be set before Listening is set to true.");
			}

			base.dhm(listening);
		}

		/// <summary>
		/// Checks item names in order. For each match, dlz() true returns the current value as a
		/// string. Otherwise the value from dSW/dSd/dSi/dSg is stored and "" is returned. Booleans
		/// read back as "True"/"False". Names that match nothing here go to base.ddB.
		/// </summary>
		protected internal override string ddB(ConfigItem item)
		{
			AuditLogTarget connection;
			KeyMaterial certificate;
			int algorithm;
			string result;
			bool matched = item.dCh("TempPath");

			if (matched) {
				// A key that wM accepts means a server-wide TempPath. Any other key addresses a
				// single connection.
				matched = ByteConverter.wM(item.dlv());

				if (matched) {
					matched = item.dlz();

					if (matched) {
						result = this.tempPath;
						return result;
					}

					this.tempPath = item.dSW();
					// Existing connections keep the old path unless it is pushed to them here. New
					// ones get it from NW.
					UpdateConnectionTempPaths();
					return "";
				}

				// This branch, unlike most others below, does not check the connection for null
				// before using it.
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = item.dlz();

				if (matched) {
					result = connection.GM();
					return result;
				}

				connection.pq(item.dSW());
				return "";
			}

			matched = item.dCh("TrustedCertsData");
			
			if (matched) {
				matched = item.dlz();

				if (matched) {
					result = this.trustedCertsData;
					return result;
				}

				this.trustedCertsData = item.dSW();
				return "";
			}

			matched = item.dCh("FriendlyLogFormat");
			
			if (matched) {
				matched = item.dlz();

				if (matched) {
					result = friendlyLogFormat ? "True": "False";
					return result;
				}

				friendlyLogFormat = item.dSi();
				return "";
			}

			matched = item.dCh("DeleteOnError");
			
			if (matched) {
				matched = item.dlz();

				if (matched) {
					result = deleteOnError ? "True": "False";
					return result;
				}

				deleteOnError = item.dSi();
				return "";
			}

			matched = item.dCh("FollowRedirects");
			
			if (matched) {
				matched = item.dlz();

				if (matched) {
					result = followRedirects + "";
					return result;
				}

				followRedirects = item.dSg();
				return "";
			}

			matched = item.dCh("CertificateType");
			
			if (matched) {
				// A non-empty key addresses a connection. An unknown connection gives "" for both
				// reads and writes.
				matched = item.dlv().Length > 0;

				if (matched) {
					connection = (AuditLogTarget)(D(item.dlv()));
					matched = connection == null;

					if (!matched) {
						matched = item.dlz();

						if (matched) {
							result = connection.O() + "";
							return result;
						}

						connection.U(item.dSg());
					}

					return "";
				}
				
				matched = item.dlz();
				
				if (matched) {
					result = this.GetCertificateType() + "";
					return result;
				}
				
				this.SetCertificateType(item.dSg());
				return "";
			}
			
			// Write-only names. A read is not matched here and continues down the chain. A write
			// to an unknown connection is ignored and returns "".
			matched = item.dCh("CertificateStore") && !item.dlz();
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = connection == null;

				if (!matched) {
					connection.K(item.dSd());
				}

				return "";
			}

			matched = item.dCh("CertificateStoreType") && !item.dlz();
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = connection == null;

				if (!matched) {
					connection.s(item.dSg());
				}

				return "";
			}
			
			matched = item.dCh("CertificatePassword") && !item.dlz();
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = connection == null;

				if (!matched) {
					connection.H(item.dSd());
				}

				return "";
			}
			
			matched = item.dCh("CertificateSubject") && !item.dlz();
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = connection == null;

				if (!matched) {
					connection.M(item.dSd());
				}

				return "";
			}
			
			matched = item.dCh("RecipientCertificateType");
			
			if (matched) {
				matched = item.dlz();

				if (matched) {
					result = this.GetRecipientCertificateType() + "";
					return result;
				}

				SetRecipientCertificateType(item.dSg());
				return "";
			}
			
			matched = item.dCh("FailOnUntrustedCert");
			
			if (matched) {
				matched = item.dlz();

				if (matched) {
					result = failOnUntrustedCert ? "True": "False";
					return result;
				}

				failOnUntrustedCert = item.dSi();
				return "";
			}
			
			matched = item.dCh("AllowRouting");
			
			if (matched) {
				matched = item.dlz();

				if (matched) {
					result = this.allowRouting ? "True": "False";
					return result;
				}

				this.allowRouting = item.dSi();
				return "";
			}
			
			matched = item.dCh("SimplifyTransferEvent");
			
			if (matched) {
				matched = item.dlz();

				if (matched) {
					result = simplifyTransferEvent ? "True": "False";
					return result;
				}

				simplifyTransferEvent = item.dSi();
				return "";
			}
			
			matched = item.dCh("VirtualFileDateFormat");
			
			if (matched) {
				matched = item.dlz();

				if (matched) {
					result = virtualFileDateFormat;
					return result;
				}

				virtualFileDateFormat = item.dSd();
				return "";
			}
			
			// Read-only. It gives "" when the connection is unknown.
			matched = item.dCh("ReceivedFileDescription") && item.dlz();
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				result = connection == null? "": connection.M().dkN();
				return result;
			}
			
			matched = item.dCh("ReceivedFileEncryptionAlg") && item.dlz();
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				// Gives "0" rather than "" when the connection is unknown.
				result = connection == null? "0": connection.M().dka() + "";
				return result;
			}
			
			matched = item.dCh("SignNERPCreator");
			
			if (matched) {
				matched = item.dlz();

				if (matched) {
					result = GetSignNerpCreator() ? "True": "False";
					return result;
				}

				this.SetSignNerpCreator(item.dSi());
				return "";
			}
			
			matched = item.dCh("FireEndResponseOnSend");
			
			if (matched) {
				matched = item.dlz();

				if (matched) {
					result = fireEndResponseOnSend ? "True": "False";
					return result;
				}

				fireEndResponseOnSend = item.dSi();
				return "";
			}
			
			matched = item.dCh("DisconnectAfterEndSession");
			
			if (matched) {
				matched = item.dlz();

				if (matched) {
					result = disconnectAfterEndSession ? "True": "False";
					return result;
				}

				disconnectAfterEndSession = item.dSi();
				return "";
			}
			
			matched = item.dCh("ExchangeBufferSize");
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = connection == null;

				if (!matched) {
					matched = item.dlz();

					if (matched) {
						result = connection.D().H() + "";
						return result;
					}

					connection.D().dBk(item.dSg());
				}

				return "";
			}
			
			matched = item.dCh("CreditCount");
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = connection == null;

				if (!matched) {
					matched = item.dlz();

					if (matched) {
						result = connection.GO() + "";
						return result;
					}

					connection.pX(item.dSg());
				}

				return "";
			}
			
			matched = item.dCh("ConnectionType");
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = connection == null;

				if (!matched) {
					matched = item.dlz();

					if (matched) {
						result = connection.D().s() + "";
						return result;
					}

					connection.D().dBh(item.dSg());
				}

				return "";
			}
			
			matched = item.dCh("ReceivedConnectionType");
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = connection == null;

				if (!matched) {
					matched = item.dlz();

					if (matched) {
						result = connection.V().s() + "";
						return result;
					}

					connection.V().dBh(item.dSg());
				}

				return "";
			}
			
			matched = item.dCh("FileDescription");
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = connection == null;

				if (!matched) {
					matched = item.dlz();

					if (matched) {
						result = connection.xG();
						return result;
					}

					connection.X(item.dSd());
				}

				return "";
			}
			
			matched = item.dCh("ServerSFIDCode");
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = connection == null;

				if (!matched) {
					matched = item.dlz();

					if (matched) {
						result = connection.Gx();
						return result;
					}

					connection.pb(item.dSd());
				}

				return "";
			}
			
			matched = item.dCh("ServerSSIDCode");
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = connection == null;

				if (!matched) {
					matched = item.dlz();

					if (matched) {
						result = connection.GG();
						return result;
					}

					connection.pV(item.dSd());
				}

				return "";
			}
			
			matched = item.dCh("ServerPassword");
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = connection == null;

				if (!matched) {
					matched = item.dlz();

					if (matched) {
						result = connection.Gp();
						return result;
					}

					connection.pM(item.dSd());
				}

				return "";
			}
			
			matched = item.dCh("SendingFileDateTime");
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = connection == null;

				if (!matched) {
					matched = item.dlz();

					if (matched) {
						result = connection.ddB("SendingFileDateTime");
						return result;
					}

					// Forwarded as a single "name=value" string to the connection's own ddB. Reads
					// pass the bare name.
					connection.ddB("SendingFileDateTime=" + item.dSd());
				}

				return "";
			}
			
			matched = item.dCh("ReceivedFileDateTime") && item.dlz();
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = connection == null;

				if (!matched) {
					result = connection.ddB("ReceivedFileDateTime");
					return result;
				}

				return "";
			}
			
			// Builds a KeyMaterial from the item value with store type 8 and checks it. It returns
			// "" on success and the error text on failure. With failOnUntrustedCert false, an
			// untrusted certificate also gives "" because the check only logs.
			matched = item.dCh("CheckCertTrusted") && !item.dlz();
			
			if (matched) {
				try {
					certificate = new KeyMaterial(8, item.dSd(), "", "*");
					this.CheckCertificateTrusted(certificate);
				}
				catch (Exception ex) {
					result = EdiException.j(ex);
					return result;
				}

				result = "";
				return result;
			}
			
			matched = item.dCh("CDAfterSendEndResponse");
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = connection == null;

				if (!matched) {
					matched = item.dlz();

					if (matched) {
						result = connection.xf() + "";
						return result;
					}

					connection.pw(item.dSi());
				}

				return "";
			}
			
			// Reading this name performs the direction change and returns "".
			matched = item.dCh("ChangeDirection") && item.dlz();
			
			if (matched) {
				ChangeDirection(item.dlv());
				return "";
			}
			
			matched = item.dCh("AllowRetry");
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = connection == null;

				if (!matched) {
					matched = item.dlz();

					if (matched) {
						result = connection.xt() + "";
						return result;
					}

					connection.pK(item.dSi());
				}

				return "";
			}
			
			matched = item.dCh("Retry");
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = connection == null;

				if (!matched) {
					matched = item.dlz();

					if (matched) {
						result = connection.xH() + "";
						return result;
					}

					connection.ps(item.dSi());
				}

				return "";
			}
			
			matched = item.dCh("ExchangeCertStoreType");
			
			if (matched) {
				matched = item.dlz();

				if (matched) {
					result = exchangeCertStoreType + "";
					return result;
				}

				exchangeCertStoreType = item.dSg();
				return "";
			}
			
			matched = item.dCh("ExchangeCertSubject");
			
			if (matched) {
				matched = item.dlz();

				if (matched) {
					result = this.exchangeCertSubject;
					return result;
				}

				this.exchangeCertSubject = item.dSd();
				return "";
			}
			
			matched = item.dCh("ReceivedFileNameFormat");
			
			if (matched) {
				// Same key split as TempPath. A server-wide write reaches only connections created
				// afterwards, because nothing pushes it to existing ones.
				matched = ByteConverter.wM(item.dlv());

				if (matched) {
					matched = item.dlz();

					if (matched) {
						result = receivedFileNameFormat;
						return result;
					}

					receivedFileNameFormat = item.dSd();
					return "";
				}
				
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = connection == null;

				if (!matched) {
					matched = item.dlz();

					if (matched) {
						// A null format on the connection is returned as "".
						result = connection.Gl() ?? "";
						return result;
					}

					connection.UU(item.dSd());
				}
				
				return "";
			}
			
			matched = item.dCh("ReceivedFileName") && item.dlz();
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				result = connection == null? "": connection.GW();
				return result;
			}
			
			matched = item.dCh("SendCDAfterEFPA");
			
			if (matched) {
				matched = item.dlz();

				if (matched) {
					result = sendCdAfterEfpa + "";
					return result;
				}

				sendCdAfterEfpa = item.dSi();
				return "";
			}
			
			// A read gives "" for an unknown connection, and a write to an unknown connection is
			// ignored.
			matched = item.dCh("OutgoingERPReasonCode");
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = item.dlz();

				if (matched) {
					result = connection == null? "": connection.GB() + "";
					return result;
				}

				if (connection != null) {
					connection.UJ(item.dSg());
				}

				return "";
			}
			
			matched = item.dCh("OutgoingERPReasonText");
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = item.dlz();
				
				if (matched) {
					result = connection == null? "": connection.Gt();
					return result;
				}

				if (connection != null) {
					connection.Uw(item.dSd());
				}

				return "";
			}
			
			matched = item.dCh("SecureAuthentication");
			
			if (matched) {
				matched = item.dlz();

				if (matched) {
					result = secureAuthentication + "";
					return result;
				}

				secureAuthentication = item.dSg();
				return "";
			}
			
			matched = item.dCh("DefaultReceiptHashAlgorithm");
			
			if (matched) {
				matched = item.dlz();

				if (matched) {
					result = defaultReceiptHashAlgorithm + "";
					return result;
				}

				algorithm = item.dSg();
				// Example: 3 fails the range test, throws 682 and leaves the previous value in
				// place.
				matched = algorithm >= 0 && algorithm <= 2;

				if (!matched) {
					throw new EdiException(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
				}

				defaultReceiptHashAlgorithm = algorithm;
				return "";
			}
			
			matched = item.dCh("FileHashAlgorithm");
			
			if (matched) {
				connection = (AuditLogTarget)(D(item.dlv()));
				matched = item.dlz();

				if (matched) {
					result = connection == null? "": connection.K() + "";
					return result;
				}

				// The range is checked before the connection is, so an out-of-range value throws
				// even when the connection is unknown.
				algorithm = item.dSg();
				matched = algorithm >= 0 && algorithm <= 2;

				if (!matched) {
					throw new EdiException(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
				}

				matched = connection != null;

				if (matched) {
					connection.y(algorithm);
				}
				
				return "";
			}
			
			// Names not handled above go to the base class.
			result = base.ddB(item);
			return result;
		}

		public int GetSecureAuthentication()
		{
			int value = secureAuthentication;
			return value;
		}

		/// <summary>
		/// Creates the connection for an accepted socket and copies the current server settings
		/// into it. Later changes to SFID, SSID, password or hash algorithm do not reach
		/// connections that already exist.
		/// </summary>
		protected internal override ChannelCore NW(Socket socket, string connectionId)
		{
			AuditLogTarget connection = new AuditLogTarget(this, socket, eeo, connectionId);
			connection.pb(serverSfid);
			connection.pV(serverSsid);
			connection.pM(serverPassword);
			connection.pq(this.tempPath);
			connection.Up(this.signNerpCreator);
			connection.UU(receivedFileNameFormat);
			connection.q(defaultReceiptHashAlgorithm);
			ChannelCore channel = connection;
			return channel;
		}

		private void UpdateConnectionTempPaths()
		{
			// Holds eeo while walking the connections in Sj(). Any exception ends the loop
			// quietly, so connections later in the order keep the old path.
			lock (eeo) {
				IEnumerator keys = CollectionUtil.H(Sj());

				try {
					while (keys.MoveNext()) {
						string connectionId = (string)keys.Current;
						AuditLogTarget connection = (AuditLogTarget)CollectionUtil.s(Sj(), connectionId);
						connection.pq(this.tempPath);
					}
				}
				catch (Exception) {
				}
			}
		}

		/// <summary>
		/// The arrays are passed through as references, so values the owner writes into them reach
		/// the caller.
		/// </summary>
		public void FireAcceptConnection(string connectionId, string clientSsid, string clientPassword, int version, int[] versionOut, bool[] accept, int[] errorCode, string[] errorDescription)
		{
			if (owner != null) {
				owner.h(connectionId, clientSsid, clientPassword, version, versionOut, accept, errorCode, errorDescription);
			}
		}

		public void FireAcceptFile(string connectionId, string virtualFileName, string destination, string originator, string dateTime, bool[] accept, string[] fileName, bool[] overwrite, int[] errorCode, string[] errorDescription)
		{
			if (owner != null) {
				owner.B(connectionId, virtualFileName, destination, originator, dateTime, accept, fileName, overwrite, errorCode, errorDescription);
			}
		}

		/// <summary>
		/// kx, kY, kF and ko only forward their arguments to the owner's matching methods.
		/// </summary>
		protected internal override void kx(string connectionId, int code, bool[] flags)
		{
			if (owner != null) {
				owner.lY(connectionId, code, flags);
			}
		}

		protected internal override void kY(string connectionId, int code, string text)
		{
			if (owner != null) {
				owner.lx(connectionId, code, text);
			}
		}

		protected internal override void kF(string connectionId, int code, string text)
		{
			if (owner != null) {
				owner.la(connectionId, code, text);
			}
		}

		protected internal override void ko(string connectionId, int code, string text)
		{
			if (owner != null) {
				owner.lF(connectionId, code, text);
			}
		}

		public void FireStartTransfer(string connectionId, int direction, string localFile, string virtualFileName, string dateTime, string destination, string originator, int format, string description, long size, string userData, bool[] proceed)
		{
			if (owner != null) {
				owner.W(connectionId, direction, localFile, virtualFileName, dateTime, destination, originator, format, description, size, userData, proceed);
			}
		}

		public void FireTransfer(string connectionId, int direction, byte[] data, int count, string localFile)
		{
			if (owner != null) {
				owner.iS(connectionId, direction, data, count, localFile);
			}
		}

		public void FireEndTransfer(string connectionId, int direction, string localFile, string virtualFileName)
		{
			if (owner != null) {
				owner.ka(connectionId, direction, localFile, virtualFileName);
			}
		}

		/// <summary>
		/// Forwards the message to the owner's dNB when there is an owner.
		/// </summary>
		public override void dhg(string message)
		{
			if (owner != null) {
				owner.dNB(message);
			}
		}

		public void FireEndResponse(string connectionId, int reasonCode, string[] details, string virtualFileName, string dateTime, string destination, string originator)
		{
			if (owner != null) {
				owner.x(connectionId, reasonCode, details, virtualFileName, dateTime, destination, originator);
			}
		}

		public void FireCertificateReceived(string connectionId, int certificateType, string virtualFileName, string dateTime, string destination, string originator, string subject, long size, byte[] certificateData)
		{
			if (owner != null) {
				owner.h(connectionId, certificateType, virtualFileName, dateTime, destination, originator, subject, size, certificateData);
			}
		}

		public void FireStatus(string connectionId, string message, int level)
		{
			if (owner != null) {
				owner.lo(connectionId, message, level);
			}
		}

		public void FireReadyToSend(string connectionId, string virtualFileName, string dateTime, string destination, string originator, string description, int format, string localFile, string[] files, string userData, int count)
		{
			// Raised only when eel is null as well as when an owner is present.
			if (eel == null && owner != null) {
				owner.k(connectionId, virtualFileName, dateTime, destination, originator, description, format, localFile, files, userData, count);
			}
		}
	}
}
