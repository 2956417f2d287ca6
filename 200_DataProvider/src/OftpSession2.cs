/*
 * Runs one side of an OFTP session over a byte connection, sending and receiving files packet by
 * packet. OnDataArrived rebuilds length-prefixed frames into receivedPacket and handles data and
 * end-of-file packets as soon as they arrive. It then clears waitingForReply, which releases
 * WaitForReply, a loop that calls fy under lock P. RunState drives the session through numbered
 * states: 2 opens it, 19 sends a file, 20 receives and 21 answers a received file, while
 * HandleIncomingCommand dispatches each reply on its first byte and often recurses back into sends
 * and waits. EncodeStream signs, compresses and encrypts outgoing data, and DecodeReceivedFile or
 * a streaming decoder undoes this on receipt, while GetSessionProperty exposes the settings as
 * key/value entries and the Notify methods forward events to an EventListener owner.
 */
using System;
using System.IO;

namespace DataProvider {
	/// <summary>
	/// Keeps all per-session state in the fields at the end of the class. ResetState3 returns each
	/// field to its default, and the helper methods read and write these fields in place rather
	/// than passing values between them.
	/// </summary>
	internal sealed class OftpSession2 : TransferSession3 {
		/// <summary>
		/// The owner becomes the event listener only when it is an EventListener. Otherwise every
		/// Notify method and Log finds a null listener and does nothing. ResetState3 then sets
		/// every field to its default.
		/// </summary>
		public OftpSession2(object owner, object context) : base(owner, context) {
			if (owner is EventListener) {
				this.listener = (EventListener)owner;
			}
			this.ResetState3();
		}

		/// <summary>
		/// Rebinds the listener when a new owner is given. An owner that is not an EventListener
		/// leaves the earlier listener in place rather than clearing it.
		/// </summary>
		public override void ci(object owner) {
			if (owner is EventListener) {
				this.listener = (EventListener)owner;
			}
			base.ci(owner);
		}

		/// <summary>
		/// Returns certificateType; the CertificateType key of GetSessionProperty reads it through
		/// this method.
		/// </summary>
		public int GetLocalStream() {
			return this.certificateType;
		}

		public void SetCertificateType(int value) {
			this.certificateType = value;
		}

		/// <summary>
		/// Stored as the remote password in localParameters, the record that SendCommand writes for
		/// the start-session command 88.
		/// </summary>
		public void SetExchangeIdentity(string value) {
			this.localParameters.SetRemotePassword(value);
		}

		/// <summary>
		/// Returns destinationSfid, which IsRoutedTransfer compares with the SSID held in
		/// localParameters.
		/// </summary>
		public string HasPendingOutput() {
			return this.destinationSfid;
		}

		public void SetDestinationSfid(string value) {
			this.destinationSfid = value;
		}

		/// <summary>
		/// Returns the SSID in localParameters. ProcessStartFile also accepts this SSID as a valid
		/// destination, and ProcessEndFile uses it to decide whether to call NotifyFileComplete.
		/// </summary>
		public string GetRemainingLength() {
			return this.localParameters.GetRemoteSsid();
		}

		/// <summary>
		/// The value goes into the SSID slot of localParameters, the same slot that
		/// GetRemainingLength returns.
		/// </summary>
		public void SetExchangePassword(string value) {
			this.localParameters.SetRemoteSsid(value);
		}

		/// <summary>
		/// Null becomes an empty string and is stored in receivePath. An empty receivePath makes
		/// ProcessStartFile leave receivedFileNames[0] empty, so WriteReceivedData opens no file
		/// and incoming data reaches only LocalStream, if one is set.
		/// </summary>
		public void SetSendPath(string value) {
			bool flag = value == null;
			if (flag) {
				value = "";
			}
			this.receivePath = value;
		}

		/// <summary>
		/// Returns receiptHashAlgorithm, which its setter keeps in the range 0 to 2.
		/// </summary>
		public int CloseOutputs() {
			return this.receiptHashAlgorithm;
		}

		/// <summary>
		/// Only 0, 1 and 2 are kept; any other value throws 682 and leaves the old value in place.
		/// This way BuildFileHeader's cipher-suite table always finds a match for a value set here.
		/// </summary>
		public void SetReceiptHashAlgorithm(int value) {
			bool flag = value < 0 || value > 2;
			if (flag) {
				throw new ArchiveException(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
			}
			this.receiptHashAlgorithm = value;
		}

		/// <summary>
		/// Returns fileHashAlgorithm, the hash that EncodeStream signs with.
		/// </summary>
		public int TryFillBuffer() {
			return this.fileHashAlgorithm;
		}

		/// <summary>
		/// Same 0 to 2 rule as the receipt hash. The default of 1 makes EncodeStream sign with
		/// SHA256 through GetHashAlgorithmName.
		/// </summary>
		public void SetFileHashAlgorithm(int value) {
			bool flag = value < 0 || value > 2;
			if (flag) {
				throw new ArchiveException(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
			}
			this.fileHashAlgorithm = value;
		}

		/// <summary>
		/// Maps 0, 1 and 2 to the names passed to the signing processor. Any other number yields an
		/// empty string, which the setters prevent for fileHashAlgorithm.
		/// </summary>
		private string GetHashAlgorithmName(int num) {
			string result;
			if (num == 0) {
				result = "SHA1";
			} else if (num == 1) {
				result = "SHA256";
			} else if (num == 2) {
				result = "SHA512";
			} else {
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Stored without a range check. The value reaches OdetteTextFormatter.ResolveBufferSize in
		/// BuildFileHeader and SendFileData, and ProcessStartFile overwrites it with the incoming
		/// header's maximum record size.
		/// </summary>
		public void SetMaxRecordSize(int value) {
			this.maxRecordSize = value;
		}

		/// <summary>
		/// In ProcessStartFile, overwrite decides whether an existing target file is deleted or the
		/// file is refused with reason 13. ProcessDataPacket checks it again before the first
		/// write.
		/// </summary>
		public void SetOverwrite(bool value) {
			this.overwrite = value;
		}

		/// <summary>
		/// Returns recipientCertificateType.
		/// </summary>
		public int ReceiveLocked() {
			return this.recipientCertificateType;
		}

		public void SetRecipientCertificateType(int value) {
			this.recipientCertificateType = value;
		}

		/// <summary>
		/// True when localParameters carry the extended flag. UseSecureAuthentication also requires
		/// protocol version 3 or higher, and at version 3 ProcessStartSession rejects a peer whose
		/// flag differs.
		/// </summary>
		public bool IsSecureAuthEnabled() {
			return this.localParameters.HasExtendedFlag();
		}

		/// <summary>
		/// ProcessStartSession compares the peer's password with this value and throws 674 on any
		/// difference, so the empty default matches only an empty password.
		/// </summary>
		public void SetPassword(string value) {
			this.expectedPassword = value;
		}

		/// <summary>
		/// Stored as originatorSfid. BuildFileHeader writes it as the header's destination, and
		/// ProcessStartFile checks it against the incoming originator.
		/// </summary>
		public void SetRemoteSfid(string value) {
			this.originatorSfid = value;
		}

		/// <summary>
		/// ProcessStartSession requires the peer's SSID to equal this value exactly and throws 672
		/// otherwise.
		/// </summary>
		public void SetSsid(string value) {
			this.expectedSsid = value;
		}

		/// <summary>
		/// The credit count is how many data packets a sender may send before waiting for a reply.
		/// SendFileData waits after that many packets, and ProcessDataPacket answers after
		/// receiving that many.
		/// </summary>
		public int GetCreditCount() {
			return this.localParameters.GetCredit();
		}

		public void SetCreditCount(int value) {
			this.localParameters.SetCredit(value);
		}

		/// <summary>
		/// CloseConnection calls mc() only while this returns true.
		/// </summary>
		public bool IsNotCompleted() {
			return this.mO() != 3;
		}

		/// <summary>
		/// true and false select different pairs of values for vf and SA. ResetState3 calls this
		/// with false right after calling vf(3305) itself.
		/// </summary>
		public void SetSessionMode(bool value) {
			this.vf((!value) ? 3305 : 6619);
			this.SA(value ? 1 : 3);
		}

		public int GetProtocolVersion() {
			return this.protocolVersion;
		}

		/// <summary>
		/// Also copies the level into localParameters so the next start-session record advertises
		/// it. ProcessStartSession calls this with the peer's level.
		/// </summary>
		public void SetProtocolVersionValue(int value) {
			this.protocolVersion = value;
			this.localParameters.SetProtocolLevel(value);
		}

		/// <summary>
		/// Returns an empty string when no sending date is set. Below protocol version 2, the date
		/// is first printed in the fixed MM/dd/yyyy HH:mm:ss pattern, parsed again leniently, and
		/// then printed in virtualFileDateFormat. At version 2 or 3 it is printed in that format
		/// directly.
		/// </summary>
		public string FormatSendingDateTime() {
			string result;
			if (this.sendingDate == null) {
				result = "";
			} else if (this.protocolVersion < 2) {
				string date = this.sendingDate.Format("MM/dd/yyyy HH:mm:ss");
				result = new FlexibleDate(FlexibleDate.ParseDateLenient(date, false)).Format(this.virtualFileDateFormat);
			} else {
				result = this.sendingDate.Format(this.virtualFileDateFormat);
			}
			return result;
		}

		/// <summary>
		/// An empty string clears the sending date, so FormatSendingDateTime returns an empty
		/// string. A null value throws, because Length is read first.
		/// </summary>
		public void SetDateFormat(string value) {
			this.sendingDate = ((value.Length == 0) ? null : new FlexibleDate(FlexibleDate.ParseDateLenient(value, false)));
		}

		/// <summary>
		/// Values outside 0 to 3 are silently replaced by 0 instead of throwing as the hash setters
		/// do. GetSessionProperty maps 0 to 3 to the letters U, T, F and V.
		/// </summary>
		public void SetFileRecordFormat(int value) {
			bool flag = value < 0 || value > 3;
			if (flag) {
				value = 0;
			}
			this.recordFormat = value;
		}

		/// <summary>
		/// Reports only the outgoing receipt's flag; the setter keeps both receipts in step.
		/// </summary>
		public bool IsSignNerp() {
			return this.outgoingReceipt.GetIncludeCreator();
		}

		public void SetSignNerp(bool value) {
			this.outgoingReceipt.SetIncludeCreator(value);
			this.incomingReceipt.SetIncludeCreator(value);
		}

		/// <summary>
		/// Sends command 82, written as "R", without waiting. TracePacket sees the packet go out
		/// and flips isSpeaker.
		/// </summary>
		public void RequestChangeDirection() {
			this.SendCommand(82, false);
		}

		/// <summary>
		/// Does nothing once the connection is gone. As speaker it sends command 70 with the
		/// current endSessionReason. It then closes at once, or, when disconnectAfterEndSession is
		/// false, keeps calling fy until the connection drops. As listener it closes only when that
		/// option is set.
		/// </summary>
		public void ProcessEndSession() {
			bool flag = this.Sb();
			if (flag) {
				bool flag2 = this.isSpeaker;
				if (flag2) {
					this.SendCommand(70, false);
					if (this.disconnectAfterEndSession) {
						this.CloseConnection();
					} else {
						while (this.Sb()) {
							this.fy();
						}
					}
				} else if (this.disconnectAfterEndSession) {
					this.CloseConnection();
				}
			}
		}

		/// <summary>
		/// Puts the session back to its defaults. Several option fields are not touched here and
		/// keep their values across a reset, including followRedirects, allowRouting,
		/// acceptAnySfidCode, disconnectAfterEndSession, enforceProtocolVersion, fileHashAlgorithm,
		/// allowRetry and endSessionReason.
		/// </summary>
		public override void ResetState3() {
			// The 4 matches the size of lengthHeader, the first thing OnDataArrived collects.
			this.vp(4);
			this.vf(3305);
			this.SetSessionMode(false);
			this.receivedPacket = ByteConstants.DefaultKey;
			this.lengthHeader = new byte[4];
			this.bodyOffset = 0;
			this.headerOffset = 0;
			this.readState = 0;
			this.currentState = 0;
			this.certificateType = 0;
			this.cipherType = 0;
			this.receiptHashAlgorithm = 0;
			this.recipientCertificateType = 0;
			this.securityLevel = 0;
			// Protocol version 3 is the default. It is the only level at which the security,
			// compression and signed-receipt checks can return true.
			this.protocolVersion = 3;
			this.compressionEnabled = false;
			this.overwrite = false;
			this.receiving = false;
			this.fileReceived = false;
			this.signedReceipt = false;
			this.waitingForReply = false;
			this.sessionActive = false;
			// A new session starts as the speaker. Apart from state 2, only an 82 packet passing
			// through TracePacket changes this.
			this.isSpeaker = true;
			this.friendlyLogFormat = true;
			this.deleteOnError = true;
			this.failOnUntrustedCert = true;
			this.fileAccepted = true;
			this.virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";
			this.destinationSfid = "";
			this.encodedFileName = "";
			this.processedFilePath = "";
			this.originatorSfid = "";
			this.tempPath = "";
			this.trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";
			this.receivePath = ".";
			// A one-element array so that NotifyFileOpen can pass the listener a slot it may
			// overwrite with a different local file name.
			this.receivedFileNames = new string[1];
			this.LocalStream = null;
			this.fileDescription = "";
			this.sendFileName = "";
			this.virtualFileName = "";
			this.dataPacketCount = 0;
			this.maxRecordSize = 0;
			this.recordCount = 0;
			this.restartPosition = 0;
			this.recordFormat = 0;
			this.bytesSent = 0L;
			this.bytesReceived = 0L;
			this.outputStream = null;
			this.recipientCertificate = null;
			this.rolloverCertificate = null;
			this.receiptCertificate = null;
			this.signingCertificate = null;
			this.authenticationCertificate = null;
			this.encryptionCertificate = null;
			this.signerCertificate = null;
			this.receiptVerificationCertificate = null;
			this.partnerAuthCertificate = null;
			this.secondSignerCertificate = null;
			this.secondEncryptionCertificate = null;
			this.sendingDate = null;
			this.sendingFileDateTime = "";
			this.outgoingHeader = new FileHeader();
			this.incomingHeader = new FileHeader();
			this.localParameters = new SessionParameters();
			this.remoteParameters = new SessionParameters();
			this.outgoingReceipt = new TransferRecord();
			this.incomingReceipt = new TransferRecord();
			this.extraItems = new ItemList();
			this.expectedSsid = "";
			this.expectedPassword = "";
			this.transferState = 0;
		}

		/// <summary>
		/// Runs state 0, which RunState handles by calling fX and returning before any other state
		/// work.
		/// </summary>
		public override void StartSession() {
			this.ProcessState(0);
		}

		/// <summary>
		/// Each key reads or writes one setting. A bare key returns the current value as text, and
		/// a key with a value stores it and returns an empty string. Keys tested together with
		/// IsBareKey are read-only or are actions, so giving them a value falls through to the base
		/// class, as all unknown keys do.
		/// </summary>
		protected internal override string GetSessionProperty(ConfigEntry value) {
			string result;
			if (value.KeyIs("SFIDFormat")) {
				string format = null;
				// For recordFormat 0 to 3, the bare key returns U, T, F or V.
				if (value.IsBareKey()) {
					switch (this.recordFormat) {
						case 0:
							format = "U";
							break;
						case 1:
							format = "T";
							break;
						case 2:
							format = "F";
							break;
						case 3:
							format = "V";
							break;
					}
				}
				if (format != null) {
					result = format;
				} else {
					// Setting maps each letter back through SetFileRecordFormat. Any other text
					// changes nothing but still returns an empty string.
					string text = value.GetValue();
					if (text.Equals("U")) {
						this.SetFileRecordFormat(0);
					} else if (text.Equals("T")) {
						this.SetFileRecordFormat(1);
					} else if (text.Equals("V")) {
						this.SetFileRecordFormat(3);
					} else if (text.Equals("F")) {
						this.SetFileRecordFormat(2);
					}
					result = "";
				}
			} else if (value.KeyIs("RestartSupported")) {
				if (value.IsBareKey()) {
					result = this.localParameters.GetFlagOne();
				} else {
					this.localParameters.SetFlagOne(value.GetValue());
					result = "";
				}
			} else if (value.KeyIs("RestartPosition")) {
				if (value.IsBareKey()) {
					// Concatenating with "" turns the int into its decimal text; the other numeric
					// keys do the same.
					result = "" + this.restartPosition;
				} else {
					this.restartPosition = value.GetInt();
					result = "";
				}
			} else if (value.KeyIs("MaxRecordSize")) {
				if (value.IsBareKey()) {
					result = "" + this.maxRecordSize;
				} else {
					this.maxRecordSize = value.GetInt();
					result = "";
				}
			} else if (value.KeyIs("RecordCount")) {
				if (value.IsBareKey()) {
					result = "" + this.recordCount;
				} else {
					this.recordCount = value.GetInt();
					result = "";
				}
			} else if (value.KeyIs("CreditCount")) {
				if (value.IsBareKey()) {
					result = "" + this.GetCreditCount();
				} else {
					this.SetCreditCount(value.GetInt());
					result = "";
				}
			} else if (value.KeyIs("FileDescription")) {
				if (value.IsBareKey()) {
					result = this.fileDescription;
				} else {
					this.fileDescription = value.GetRawValue();
					result = "";
				}
			} else if (value.KeyIs("TempPath")) {
				if (value.IsBareKey()) {
					result = this.tempPath;
				} else {
					this.tempPath = value.GetRawValue();
					result = "";
				}
			} else if (value.KeyIs("TrustedCertsData")) {
				if (value.IsBareKey()) {
					result = this.trustedCertsData;
				} else {
					this.trustedCertsData = value.GetRawValue();
					result = "";
				}
			} else if (value.KeyIs("EncodeFile")) {
				if (!value.IsBareKey()) {
					string fileName = value.GetRawValue();
					StreamWrapper stream = null;
					try {
						try {
							stream = new FileReadStream(fileName);
							this.EncodeStream(stream, fileName, true);
						} catch (Exception ex) {
							throw new ArchiveException(679, "Error encoding file: " + ArchiveException.A(ex));
						}
					} finally {
						if (stream != null) {
							try {
								stream.CloseStream();
							} catch (Exception) {
							}
							stream = null;
						}
					}
					result = this.encodedFileName;
				} else {
					result = "";
				}
			} else if (value.KeyIs("DecodeFile")) {
				if (!value.IsBareKey()) {
					string fileName = value.GetRawValue();
					result = this.DecodeReceivedFile(fileName, fileName);
				} else {
					result = "";
				}
			} else if (value.KeyIs("ConnectionType")) {
				if (value.IsBareKey()) {
					result = "" + this.localParameters.GetCapabilityCode();
				} else {
					this.localParameters.SetCapabilityCode(value.GetInt());
					result = "";
				}
			} else if (value.KeyIs("ReceivedConnectionType")) {
				if (value.IsBareKey()) {
					result = "" + this.remoteParameters.GetCapabilityCode();
				} else {
					this.remoteParameters.SetCapabilityCode(value.GetInt());
					result = "";
				}
			} else if (value.KeyIs("FriendlyLogFormat")) {
				if (value.IsBareKey()) {
					// Booleans are returned as the text "True" or "False".
					result = (this.friendlyLogFormat ? "True" : "False");
				} else {
					this.friendlyLogFormat = value.GetBoolean();
					result = "";
				}
			} else if (value.KeyIs("DeleteOnError")) {
				if (value.IsBareKey()) {
					result = (this.deleteOnError ? "True" : "False");
				} else {
					this.deleteOnError = value.GetBoolean();
					result = "";
				}
			} else if (value.KeyIs("FollowRedirects")) {
				if (value.IsBareKey()) {
					result = "" + this.followRedirects;
				} else {
					this.followRedirects = value.GetInt();
					result = "";
				}
			} else if (value.KeyIs("CertificateType")) {
				if (value.IsBareKey()) {
					result = "" + this.GetLocalStream();
				} else {
					this.SetCertificateType(value.GetInt());
					result = "";
				}
			} else if (value.KeyIs("RecipientCertificateType")) {
				if (value.IsBareKey()) {
					result = "" + this.ReceiveLocked();
				} else {
					this.SetRecipientCertificateType(value.GetInt());
					result = "";
				}
			} else if (value.KeyIs("FailOnUntrustedCert")) {
				if (value.IsBareKey()) {
					result = (this.failOnUntrustedCert ? "True" : "False");
				} else {
					this.failOnUntrustedCert = value.GetBoolean();
					result = "";
				}
			} else if (value.KeyIs("AllowRouting")) {
				if (value.IsBareKey()) {
					result = (this.allowRouting ? "True" : "False");
				} else {
					this.allowRouting = value.GetBoolean();
					result = "";
				}
			} else if (value.KeyIs("AcceptAnySFIDCode")) {
				if (value.IsBareKey()) {
					result = (this.acceptAnySfidCode ? "True" : "False");
				} else {
					this.acceptAnySfidCode = value.GetBoolean();
					result = "";
				}
			} else if (value.KeyIs("VirtualFileDateFormat")) {
				if (value.IsBareKey()) {
					result = this.virtualFileDateFormat;
				} else {
					this.virtualFileDateFormat = value.GetValue();
					result = "";
				}
			} else if (value.KeyIs("ChangeDirection") && value.IsBareKey()) {
				this.RequestChangeDirection();
				result = "";
			} else if (value.KeyIs("SignNERPCreator")) {
				if (value.IsBareKey()) {
					result = (this.IsSignNerp() ? "True" : "False");
				} else {
					this.SetSignNerp(value.GetBoolean());
					result = "";
				}
			} else if (value.KeyIs("FireEndResponseOnSend")) {
				if (value.IsBareKey()) {
					result = (this.fireEndResponseOnSend ? "True" : "False");
				} else {
					this.fireEndResponseOnSend = value.GetBoolean();
					result = "";
				}
			} else if (value.KeyIs("DisconnectAfterEndSession")) {
				if (value.IsBareKey()) {
					result = (this.disconnectAfterEndSession ? "True" : "False");
				} else {
					this.disconnectAfterEndSession = value.GetBoolean();
					result = "";
				}
			} else if (value.KeyIs("EnforceProtocolVersion")) {
				if (value.IsBareKey()) {
					result = (this.enforceProtocolVersion ? "True" : "False");
				} else {
					this.enforceProtocolVersion = value.GetBoolean();
					result = "";
				}
			} else if (value.KeyIs("ExchangeBufferSize")) {
				if (value.IsBareKey()) {
					result = "" + this.localParameters.GetBufferSize();
				} else {
					this.localParameters.SetBufferSize(value.GetInt());
					result = "";
				}
			} else if (value.KeyIs("ExchangeCertStoreType")) {
				if (value.IsBareKey()) {
					result = "" + this.exchangeCertStoreType;
				} else {
					this.exchangeCertStoreType = value.GetInt();
					result = "";
				}
			} else if (value.KeyIs("ExchangeCertSubject")) {
				if (value.IsBareKey()) {
					result = this.exchangeCertSubject;
				} else {
					this.exchangeCertSubject = value.GetValue();
					result = "";
				}
			} else if (value.KeyIs("ReceivedFileDescription") && value.IsBareKey()) {
				result = this.incomingHeader.GetVirtualFileDescription();
			} else if (value.KeyIs("ReceivedFileEncryptionAlg") && value.IsBareKey()) {
				result = "" + this.incomingHeader.GetCipherSuite();
			} else if (value.KeyIs("ReceivedFileNameFormat")) {
				if (value.IsBareKey()) {
					result = this.receivedFileNameFormat;
				} else {
					this.receivedFileNameFormat = value.GetValue();
					result = "";
				}
			} else if (value.KeyIs("ReceivedFileName") && value.IsBareKey()) {
				// Returns the first slot of receivedFileNames, filled by ProcessStartFile. It is
				// empty when no receive path was set or when a LocalStream took the data.
				result = ((this.receivedFileNames.Length > 0) ? this.receivedFileNames[0] : "");
			} else if (value.KeyIs("SendingFileDateTime")) {
				if (value.IsBareKey()) {
					result = this.sendingFileDateTime;
				} else {
					this.sendingFileDateTime = value.GetValue();
					result = "";
				}
			} else if (value.KeyIs("ReceivedFileDateTime") && value.IsBareKey()) {
				// The date and time from the incoming header are joined with no separator.
				result = this.incomingHeader.GetVirtualFileDate() + this.incomingHeader.GetVirtualFileTime();
			} else if (value.KeyIs("SendCDAfterEFPA")) {
				if (value.IsBareKey()) {
					result = "" + this.sendCdAfterEfpa;
				} else {
					this.sendCdAfterEfpa = value.GetBoolean();
					result = "";
				}
			} else if (value.KeyIs("Retry")) {
				if (value.IsBareKey()) {
					result = "" + this.retryRequested;
				} else {
					this.retryRequested = value.GetBoolean();
					result = "";
				}
			} else if (value.KeyIs("AllowRetry")) {
				if (value.IsBareKey()) {
					result = "" + this.allowRetry;
				} else {
					this.allowRetry = value.GetBoolean();
					result = "";
				}
			} else if (value.KeyIs("OutgoingERPReasonCode")) {
				// The reason code and text set here go into the next 69 or 78 command. RunState
				// state 21 chooses 78 whenever the code is not 0.
				if (value.IsBareKey()) {
					result = "" + this.outgoingReceipt.GetReasonCode();
				} else {
					if (this.outgoingReceipt != null) {
						this.outgoingReceipt.SetReasonCode(value.GetInt());
					}
					result = "";
				}
			} else if (value.KeyIs("OutgoingERPReasonText")) {
				if (value.IsBareKey()) {
					result = this.outgoingReceipt.GetReasonText();
				} else {
					if (this.outgoingReceipt != null) {
						this.outgoingReceipt.SetReasonText(value.GetValue());
					}
					result = "";
				}
			} else if (value.KeyIs("ReceiptHashAlgorithm")) {
				if (value.IsBareKey()) {
					result = "" + this.CloseOutputs();
				} else {
					this.SetReceiptHashAlgorithm(value.GetInt());
					result = "";
				}
			} else if (value.KeyIs("FileHashAlgorithm")) {
				if (value.IsBareKey()) {
					result = "" + this.TryFillBuffer();
				} else {
					this.SetFileHashAlgorithm(value.GetInt());
					result = "";
				}
			} else {
				// Keys not matched above are passed to the base class.
				result = base.GetSessionProperty(value);
			}
			return result;
		}

		/// <summary>
		/// Public entry to the state machine; every state runs through RunState under lock P.
		/// </summary>
		public void ProcessState(int value) {
			this.RunState(value);
		}

		/// <summary>
		/// Runs one state of the session under lock P, which WaitForReply also takes. C# locks are
		/// reentrant, so nested ProcessState calls from HandleIncomingCommand and ReceiveFiles can
		/// run on the same thread. currentState is restored to its entry value in finally, so after
		/// a nested state the outer state sees its own value again. ArchiveExceptions from the
		/// state body are passed to ct instead of being rethrown.
		/// </summary>
		private void RunState(int value) {
			int previousState = this.currentState;
			lock (this.P) {
				// State 0 returns here, inside the lock but before the finally that restores
				// currentState and calls fV.
				if (value == 0) {
					this.fX();
					return;
				}
				this.ResetState();
				// Any state other than 2 on a closed connection first runs state 2 to open the
				// session. In that case currentState stays as the nested call restored it, and the
				// requested state still runs below.
				if (value != 2 && !this.Sb()) {
					this.ProcessState(2);
				} else {
					this.currentState = value;
				}
				try {
					switch (value) {
						// A fresh connection always starts as speaker. The first WaitForReply
						// waits for a packet from the peer before this side sends its own 88. The
						// reply to that 88 then reaches ProcessStartSession through
						// HandleIncomingCommand. Secure authentication follows only at version 3
						// with the flag set.
						case 2:
							if (!this.Sb()) {
								this.DisconnectLocked();
								this.isSpeaker = true;
							}
							this.WaitForReply();
							this.SendCommandAndWait(88);
							if (this.UseSecureAuthentication()) {
								this.SendCommandAndWait(74);
							}
							break;
						// Sends one file. The header goes out as 72, and the reply decides the
						// rest: 50 starts the data, 51 goes to ProcessStartFileRejected, which
						// always throws, and anything else is handled as an incoming command.
						case 19:
							this.sessionActive = true;
							this.BuildFileHeader();
							this.SendCommand(72, false);
							this.WaitForReply();
							switch (this.receivedPacket[0]) {
								case 50:
									this.ProcessStartFileAccepted();
									this.SendFileData();
									break;
								case 51:
									this.ProcessStartFileRejected();
									this.ProcessState(19);
									break;
								default:
									this.HandleIncomingCommand();
									break;
							}
							break;
						// Passes the speaking role to the peer by sending 82 when this side holds
						// it. A dropped connection, or an 82 as the last packet, clears receiving,
						// so ReceiveFiles' wait loop ends at once.
						case 20:
							this.sessionActive = true;
							if (this.isSpeaker) {
								this.SendCommandAndWait(82);
							}
							if (!this.Sb() || this.receivedPacket[0] == 82) {
								this.receiving = false;
							}
							break;
						// Waits until this side may speak, then answers the received file. It
						// sends 78 when outgoingReceipt holds a non-zero reason code, such as 33
						// after a failed decryption, and 69 otherwise. With fireEndResponseOnSend
						// set, the listener receives the same receipt with direction 1.
						case 21:
							while (!this.isSpeaker) {
								this.fy();
							}
							if (this.outgoingReceipt.GetReasonCode() != 0) {
								this.SendCommand(78, false);
							} else {
								this.SendCommand(69, false);
							}
							if (this.fireEndResponseOnSend) {
								this.NotifyFileReceived(this.outgoingReceipt.GetVirtualFileName(), this.outgoingReceipt.FormatDateTime(this.virtualFileDateFormat), this.outgoingReceipt.GetDestination(), this.outgoingReceipt.GetOriginator(), this.outgoingReceipt.GetCreator(), this.outgoingReceipt.GetReasonCode(), this.outgoingReceipt.GetReasonText(), new string[] { this.outgoingReceipt.GetPayloadText() }, this.outgoingReceipt.GetAuxiliaryPayloadText(), 1);
							}
							break;
					}
				} catch (ArchiveException ex) {
					this.sessionActive = false;
					this.ct(ex);
				}
				try {
					if (this.ekk != null) {
						// 201 is also the code ProcessEndSessionCommand throws for end-session
						// reason 9. Exceptions from yZ here are swallowed so that the finally
						// block still runs.
						if (this.ekk.U() == 201) {
							try {
								this.yZ(false, true);
							} catch (ArchiveException) {
							}
						}
						base.H();
					}
				} finally {
					this.currentState = previousState;
					this.fV();
				}
			}
		}

		/// <summary>
		/// Blocks until OnDataArrived completes the next packet and clears waitingForReply; the
		/// reply is then in receivedPacket. A dropped connection throws 1120. The flag is cleared
		/// and waiters on P are pulsed in finally, so the flag is reset even when an exception
		/// leaves the loop.
		/// </summary>
		protected internal void WaitForReply() {
			this.waitingForReply = true;
			this.fV(true);
			this.cO(0);
			lock (this.P) {
				try {
					while (this.waitingForReply) {
						if (!this.Sb()) {
							throw new ArchiveException(1120, "Connection dropped by remote host.");
						}
						this.fy();
					}
				} finally {
					this.waitingForReply = false;
					SystemUtils.PulseAll(this.P);
				}
			}
		}

		/// <summary>
		/// data must already include its 4-byte length header, because TracePacket reads the
		/// command of an outgoing packet from index 4.
		/// </summary>
		private void SendRawPacket(byte[] data) {
			this.SendData(data);
			this.TracePacket(0, data);
		}

		/// <summary>
		/// Dispatches on the first byte of the last received packet; unknown codes are ignored.
		/// Many branches send and wait again, so one call can recurse through SendCommand and back
		/// here several times per file.
		/// </summary>
		private void HandleIncomingCommand() {
			int command = (int)this.receivedPacket[0];
			switch (command) {
				case 88:
					this.ProcessStartSession();
					break;
				// When this side is listening and not yet receiving, ReceiveFiles takes over. Its
				// first pass sets receiving and calls back here, and this time the branch reaches
				// ProcessStartFile.
				case 72:
					if (this.isSpeaker || this.receiving) {
						this.ProcessStartFile();
					} else {
						this.ReceiveFiles();
					}
					break;
				case 50:
					this.ProcessStartFileAccepted();
					break;
				case 51:
					this.ProcessStartFileRejected();
					break;
				case 52:
					this.ProcessEndFileAccepted();
					break;
				// On a negative end-of-file answer, the speaker sends end session and the
				// connection is closed before ProcessEndFileRejected throws with the reason.
				case 53:
					if (this.Sb()) {
						if (this.isSpeaker) {
							this.SendCommand(70, false);
						}
						this.CloseConnection();
					}
					this.ProcessEndFileRejected();
					break;
				case 65:
					this.ProcessAuthenticationChallenge();
					break;
				// After a positive or negative end-to-end response, this side answers with 80 and
				// goes on handling whatever follows.
				case 69:
					this.ProcessEndToEndResponse();
					this.SendReadyToReceive();
					break;
				// Command 74 asks this side to challenge the peer. Twenty bytes filled by
				// ArrayUtil.bC are encrypted to partnerAuthCertificate, and the peer must send
				// them back decrypted.
				case 74: {
					byte[] challenge = new byte[20];
					ArrayUtil.bC(challenge);
					SmimeProcessor2 smime = new SmimeProcessor2(new SmimeLogForwarder(this), new object());
					smime.SetApplyBase64(false);
					smime.cJ("IncludeHeaders=false");
					smime.cJ("IncludeInternalHeaders=false");
					smime.SetInputBytes(challenge);
					smime.GetEncryptionCertificates().Add(this.partnerAuthCertificate);
					// cipherType 0 selects 3DES and 1 selects AES-256-CBC; any other value leaves
					// the processor's own default.
					switch (this.cipherType) {
						case 0:
							smime.SetCipherAlgorithm("3DES");
							break;
						case 1:
							smime.SetCipherAlgorithm("AESCBC256");
							break;
					}
					smime.Encrypt();
					byte[] array = smime.GetOutputBytes();
					PacketBuffer2 packet = new PacketBuffer2(true);
					packet.WriteString("A");
					// A two-byte big-endian length precedes the ciphertext; for example, a
					// 300-byte result is written as the bytes 1 and 44.
					packet.WriteLowByte(array.Length >> 8 & 255);
					packet.WriteLowByte(array.Length & 255);
					packet.WriteBytes(array);
					packet.WriteLengthHeader();
					this.SendRawPacket(packet.GetBuffer());
					this.WaitForReply();
					// An end-session reply goes to ProcessEndSessionCommand, which throws for most
					// reasons. Any other reply except 83 fails, and bytes 1 to 20 of the 83 packet
					// must equal the challenge exactly.
					if (this.receivedPacket[0] == 70) {
						this.ProcessEndSessionCommand();
					} else {
						if (this.receivedPacket[0] != 83) {
							throw new ArchiveException(671, "Authentication failed: Incorrect response packet type (" + OdetteTextFormatter.GetCommandName(this.receivedPacket[0]) + ").");
						}
						byte[] array2 = StringHelper.yV(this.receivedPacket, 1, 20);
						if (!ByteBuffer.ContentEquals(array2, challenge)) {
							throw new ArchiveException(671, "Authentication failed: Incorrect response data, possible incorrect session authentication certificate.");
						}
					}
					break;
				}
				case 78:
					this.ProcessNegativeEndResponse();
					this.SendReadyToReceive();
					break;
				case 70:
					this.CloseConnection();
					this.ProcessEndSessionCommand();
					break;
			}
		}

		/// <summary>
		/// Sends 80 and waits. A 72 reply starts the receive loop, and anything else is dispatched
		/// again.
		/// </summary>
		private void SendReadyToReceive() {
			this.SendCommand(80, false);
			this.WaitForReply();
			if (this.receivedPacket[0] == 72) {
				this.ReceiveFiles();
			} else {
				this.HandleIncomingCommand();
			}
		}

		/// <summary>
		/// Receives files one after another until the peer changes direction or ends the session.
		/// The first pass handles the 72 already in receivedPacket, and later passes run state 20.
		/// Each pass calls fy repeatedly until ProcessEndFile or a rejection clears receiving; if
		/// no file was completed, the method returns.
		/// </summary>
		private void ReceiveFiles() {
			bool first = true;
			while (true) {
				this.receiving = true;
				this.fileReceived = false;
				if (first) {
					this.HandleIncomingCommand();
					first = false;
				} else {
					this.ProcessState(20);
				}
				while (this.receiving) {
					this.fy();
				}
				if (!this.fileReceived) {
					return;
				}
				// Answers end-of-file with 52 and waits. For an accepted file, the incoming header
				// is copied into outgoingReceipt and state 21 sends the end-to-end response; a
				// following 82 ends the loop. For a refused file, an 82 or a 70 ends it.
				this.SendCommandAndWait(52);
				if (this.fileAccepted) {
					this.outgoingReceipt.CopyFromHeader(this.incomingHeader);
					this.ProcessState(21);
					this.WaitForReply();
					if (this.receivedPacket[0] == 82) {
						return;
					}
				} else if (this.receivedPacket[0] == 82 || this.receivedPacket[0] == 70) {
					return;
				}
			}
		}

		/// <summary>
		/// Called only from TracePacket on command 82. A transferState of 7, set after an
		/// end-to-end response, drops back to 2.
		/// </summary>
		private void ToggleDirection() {
			this.isSpeaker = !this.isSpeaker;
			bool flag = this.transferState == 7;
			if (flag) {
				this.transferState = 2;
			}
		}

		/// <summary>
		/// The checks below all require protocol version 3 or higher. At lower levels, files are
		/// sent and received without security, compression or signed receipts, whatever the other
		/// settings say.
		/// </summary>
		private bool UseCompression() {
			return this.compressionEnabled && this.protocolVersion >= 3;
		}

		private bool UseSecureAuthentication() {
			return this.IsSecureAuthEnabled() && this.protocolVersion >= 3;
		}

		private bool UseSignedReceipt() {
			return this.signedReceipt && this.protocolVersion >= 3;
		}

		/// <summary>
		/// securityLevel works as two bits: 1 means encrypt, 2 means sign, and 3 means both. For
		/// example, level 3 at version 3 makes UseSigning and UseEncryption both true, while at
		/// version 2 both are false.
		/// </summary>
		private bool UseSigning() {
			return (this.securityLevel == 2 || this.securityLevel == 3) && this.protocolVersion >= 3;
		}

		private bool UseEncryption() {
			return (this.securityLevel == 1 || this.securityLevel == 3) && this.protocolVersion >= 3;
		}

		/// <summary>
		/// With allowRouting set (the default), a transfer counts as routed whenever the local SSID
		/// differs from destinationSfid, for example SSID "A" with destinationSfid "B". Routed
		/// transfers skip encoding, receipt hashing and receipt verification.
		/// </summary>
		private bool IsRoutedTransfer() {
			bool result;
			if (this.allowRouting) {
				result = !this.GetRemainingLength().Equals(this.HasPendingOutput());
			} else {
				result = false;
			}
			return result;
		}

		private bool UseSecurity() {
			return this.securityLevel != 0 && this.protocolVersion >= 3;
		}

		/// <summary>
		/// Returns the size of the data to send in whole kilobytes, truncated, so 1500 bytes give
		/// 1. Errors are reported through OnMessage with 688 and yield 0 instead of failing the
		/// send. The size is measured before EncodeStream runs.
		/// </summary>
		private int GetSendSizeInKilobytes() {
			int result;
			if (base.ContentStream != null) {
				try {
					result = base.ContentStream.RemainingLength() / 1024;
				} catch (Exception ex) {
					this.OnMessage(688, "Failed to get the size of upload stream.(" + ArchiveException.A(ex) + ")");
					result = 0;
				}
			} else {
				try {
					result = (int)(new FileHandle(this.sendFileName).s() / 1024L);
				} catch (Exception ex) {
					this.OnMessage(688, "Failed to get the size of sending file.(" + ArchiveException.A(ex) + ")");
					result = 0;
				}
			}
			return result;
		}

		/// <summary>
		/// Fills outgoingHeader for command 72 from the session fields. The header's originator
		/// comes from destinationSfid and its destination from originatorSfid. Secured or
		/// compressed files are declared with format code 0, whatever recordFormat holds.
		/// </summary>
		private void BuildFileHeader() {
			this.outgoingHeader.Reset();
			this.outgoingHeader.SetVirtualFileName(this.virtualFileName);
			this.outgoingHeader.ReadDateParts(this.sendingDate, this.protocolVersion);
			this.outgoingHeader.SetOriginator(this.destinationSfid);
			this.outgoingHeader.SetDestination(this.originatorSfid);
			this.outgoingHeader.SetFileFormatCode((this.UseSecurity() || this.UseCompression()) ? 0 : this.recordFormat);
			this.outgoingHeader.SetMaximumRecordSize(OdetteTextFormatter.ResolveBufferSize(this.recordFormat, this.UseCompression() || this.UseSecurity(), this.maxRecordSize));
			// A non-empty sendingFileDateTime replaces the date parts read from sendingDate just
			// above.
			if (this.sendingFileDateTime.Length > 0) {
				this.outgoingHeader.SetDateParts(this.sendingFileDateTime, this.protocolVersion);
			}
			// Below version 3, only the size and restart position are set. The file size adds 1 to
			// the truncated kilobytes, so an empty file is declared as 1 and a 1500-byte file as
			// 2.
			if (this.protocolVersion != 3) {
				this.outgoingHeader.SetFileSize(this.GetSendSizeInKilobytes() + 1);
				this.outgoingHeader.SetRestartPosition(this.restartPosition);
			} else {
				this.outgoingHeader.SetFileSize(this.GetSendSizeInKilobytes() + 1);
				this.outgoingHeader.SetOriginalFileSize(this.GetSendSizeInKilobytes() + 1);
				this.outgoingHeader.SetRestartPosition(this.restartPosition);
				this.outgoingHeader.SetSecurityLevel(this.securityLevel);
				// The cipher suite comes from cipherType and receiptHashAlgorithm. Type 0 gives 1,
				// 3 or 5 for hashes 0, 1 or 2, and type 1 gives 2, 4 or 6; for example, AES with
				// SHA256 (1 and 1) gives 4. Other cipher types leave the value that Reset chose.
				if (this.UseSecurity() || this.UseSignedReceipt()) {
					switch (this.cipherType) {
						case 0:
							if (this.receiptHashAlgorithm == 0) {
								this.outgoingHeader.SetCipherSuite(1);
							} else if (this.receiptHashAlgorithm == 1) {
								this.outgoingHeader.SetCipherSuite(3);
							} else {
								if (this.receiptHashAlgorithm != 2) {
									throw new ArchiveException(682, "Invalid receipt hash algorithm.");
								}
								this.outgoingHeader.SetCipherSuite(5);
							}
							break;
						case 1:
							if (this.receiptHashAlgorithm == 0) {
								this.outgoingHeader.SetCipherSuite(2);
							} else if (this.receiptHashAlgorithm == 1) {
								this.outgoingHeader.SetCipherSuite(4);
							} else {
								if (this.receiptHashAlgorithm != 2) {
									throw new ArchiveException(682, "Invalid receipt hash algorithm.");
								}
								this.outgoingHeader.SetCipherSuite(6);
							}
							break;
					}
				} else {
					this.outgoingHeader.SetCipherSuite(0);
				}
				this.outgoingHeader.SetCompressionAlgorithm(this.UseCompression() ? 1 : 0);
				if (this.UseSecurity() || this.UseCompression()) {
					this.outgoingHeader.SetEnvelopingFormat(1);
				} else {
					this.outgoingHeader.SetEnvelopingFormat(0);
				}
				this.outgoingHeader.SetSignedFlag(this.UseSignedReceipt() ? "Y" : "N");
				this.outgoingHeader.SetVirtualFileDescription(this.fileDescription);
			}
		}

		/// <summary>
		/// Routed transfers pass through unchanged. Otherwise the stream is encoded, and
		/// processedFilePath names the temporary result.
		/// </summary>
		private StreamWrapper PrepareOutgoingStream(StreamWrapper value) {
			StreamWrapper result;
			if (this.IsRoutedTransfer()) {
				result = value;
			} else {
				result = this.EncodeStream(value, "", false);
			}
			return result;
		}

		/// <summary>
		/// Applies signing, compression and encryption in that order, each only when its Use check
		/// allows it. Each stage reads the current stream, writes a temp file named from one base
		/// path plus a suffix, closes both, deletes the previous stage's file and reopens its own
		/// output as the new input. With hash false, the final path goes into processedFilePath.
		/// With hash true, the stream is closed, the file is moved to a ".processed" name recorded
		/// in encodedFileName, and null is returned.
		/// </summary>
		private StreamWrapper EncodeStream(StreamWrapper value, string ext, bool hash) {
			string text = "";
			string text2 = "";
			// The base temp path is created only when security or compression is on; every stage
			// below requires one of them.
			if (this.UseSecurity() || this.UseCompression()) {
				text = OdetteTextFormatter.CreateTempFilePath(this.tempPath, ext, this.P);
			}
			if (this.UseSigning()) {
				if (this.signingCertificate == null) {
					throw new ArchiveException(686, "No certificate was specified.");
				}
				FileWriteStream writer = new FileWriteStream(text + ".signed");
				SmimeProcessor2 smime = new SmimeProcessor2(new SmimeLogForwarder(this), new object());
				smime.SetHashAlgorithm(this.GetHashAlgorithmName(this.fileHashAlgorithm));
				smime.SetApplyBase64(false);
				smime.cJ("IncludeHeaders=false");
				smime.cJ("IncludeInternalHeaders=false");
				smime.SetUseTransferEncoding(false);
				smime.SetSigningCertificate(this.signingCertificate);
				smime.SetInputStream(value);
				smime.SetOutputStream((StreamWrapper)writer);
				smime.Sign();
				value.CloseStream();
				writer.CloseStream();
				// text2 is still empty at the signing stage, so nothing is deleted here; the later
				// stages delete the file this stage wrote.
				if (text2.Length > 0) {
					new FileHandle(text2).j();
				}
				text2 = text + ".signed";
				value = new FileReadStream(text2);
			}
			if (this.UseCompression()) {
				StreamWrapper writer = new FileWriteStream(text + ".compressed");
				value = new CompressedDataStream(value, "", null);
				int num;
				// Copies the compressed stream in 64 KiB blocks until ReadInto returns zero or
				// less.
				byte[] array = new byte[65536];
				while ((num = value.ReadInto(array, 0, array.Length)) > 0) {
					writer.WriteRange(array, 0, num);
				}
				value.CloseStream();
				writer.CloseStream();
				if (text2.Length > 0) {
					new FileHandle(text2).j();
				}
				text2 = text + ".compressed";
				value = new FileReadStream(text2);
			}
			if (this.UseEncryption()) {
				// At least one of the two encryption certificates is required; when both are set,
				// the data is encrypted to both.
				if (this.encryptionCertificate == null && this.secondEncryptionCertificate == null) {
					throw new ArchiveException(685, "No certificate was specified.");
				}
				FileWriteStream writer = new FileWriteStream(text + ".encrypted");
				SmimeProcessor2 smime = new SmimeProcessor2(new SmimeLogForwarder(this), new object());
				smime.SetApplyBase64(false);
				smime.cJ("IncludeHeaders=false");
				smime.cJ("IncludeInternalHeaders=false");
				smime.SetInputStream(value);
				smime.SetOutputStream((StreamWrapper)writer);
				if (this.encryptionCertificate != null) {
					smime.GetEncryptionCertificates().Add(this.encryptionCertificate);
				}
				if (this.secondEncryptionCertificate != null) {
					smime.GetEncryptionCertificates().Add(this.secondEncryptionCertificate);
				}
				switch (this.cipherType) {
					case 0:
						smime.SetCipherAlgorithm("3DES");
						break;
					case 1:
						smime.SetCipherAlgorithm("AESCBC256");
						break;
				}
				smime.Encrypt();
				value.CloseStream();
				writer.CloseStream();
				if (text2.Length > 0) {
					new FileHandle(text2).j();
				}
				text2 = text + ".encrypted";
				value = new FileReadStream(text2);
			}
			if (hash) {
				value.CloseStream();
				FileHandle file = new FileHandle(text2);
				SystemUtils.MoveEntry(text2, Path.Combine(file.x(), ext + ".processed"));
				this.encodedFileName = new FileHandle(Path.Combine(file.x(), ext + ".processed")).rP();
				value = null;
			} else {
				this.processedFilePath = text2;
			}
			return value;
		}

		/// <summary>
		/// Sends the data of the file whose header was accepted. Input comes from ContentStream or
		/// from sendFileName, is encoded, and is split into data packets that start with "D". Each
		/// packet holds subrecords made of one header byte and at most 63 data bytes. Progress is
		/// reported per packet, the sender waits for credit every GetCreditCount packets, and the
		/// end-of-file command 84 closes the transfer.
		/// </summary>
		private void SendFileData() {
			this.bytesSent = 0L;
			string text = this.FormatSendingDateTime();
			this.NotifyFileTransfer(0, new string[] { this.sendFileName }, this.virtualFileName, text, this.outgoingHeader.GetDestination(), this.outgoingHeader.GetOriginator());
			StreamWrapper input = base.ContentStream;
			try {
				try {
					if (input == null) {
						input = new FileReadStream(this.sendFileName);
					}
					// For signed receipts, the hash covers the encoded bytes actually sent. They
					// are fed chunk by chunk below, and the hash is finished in finally.
					if (this.UseSignedReceipt() && !this.IsRoutedTransfer()) {
						this.outgoingHeader.CreateCipher();
					}
					this.processedFilePath = "";
					input = this.PrepareOutgoingStream(input);
					// Progress events name the temporary encoded file when one exists, and the
					// original file otherwise.
					string text2 = (this.processedFilePath.Length > 0) ? this.processedFilePath : this.sendFileName;
					int credit = 1;
					int readCount = 0;
					this.bytesSent = (long)(this.recordCount = 0);
					int recordSize = OdetteTextFormatter.ResolveBufferSize(this.recordFormat, this.UseCompression() || this.UseSecurity(), this.maxRecordSize);
					// Without a record size, 4096 bytes are read at a time.
					byte[] array = (recordSize > 0) ? new byte[recordSize] : new byte[4096];
					BufferedStreamWrapper buffered = new BufferedStreamWrapper(input);
					input = buffered;
					PacketBuffer2 packet = new PacketBuffer2(true);
					packet.WriteString("D");
					while (true) {
						readCount = input.ReadBuffer(array);
						// A negative count marks the end of the input; a read of zero bytes only
						// goes round the loop again.
						if (readCount < 0) {
							break;
						}
						int offset = 0;
						int bufferSize = this.localParameters.GetBufferSize();
						this.bytesSent += (long)readCount;
						while (offset < readCount) {
							// A chunk is limited to 63 bytes, the most a subrecord header can
							// state. It is also limited to the room left in the packet after one
							// more header byte. A 200-byte read with enough room becomes chunks of
							// 63, 63, 63 and 11.
							int chunk = Math.Min(63, readCount - offset);
							chunk = Math.Min(chunk, bufferSize - (packet.GetPayloadLength() + 1));
							// With a fixed record size, the last chunk of each read ends a record
							// and is counted. Without one, the flag is set only on the last chunk
							// of a read, and only when buffered.GetPosition() is false.
							bool endOfRecord = recordSize != 0 && offset + chunk >= readCount;
							if (endOfRecord) {
								this.recordCount++;
							}
							if (recordSize == 0) {
								endOfRecord = (offset + chunk >= readCount && !buffered.GetPosition());
							}
							packet.WriteByte(this.BuildSubrecordHeader(endOfRecord, false, chunk));
							if (this.UseSignedReceipt() && !this.IsRoutedTransfer()) {
								this.outgoingHeader.FeedCipher(StringHelper.yV(array, offset, chunk));
							}
							packet.WriteRange(array, offset, chunk);
							offset += chunk;
							// A full packet is sent under lock P, the same lock RunState and
							// WaitForReply use. The reported byte count subtracts whatever of this
							// read has not yet been sent.
							if (packet.GetPayloadLength() >= bufferSize) {
								packet.WriteLengthHeader();
								lock (this.P) {
									this.SendRawPacket(packet.GetBuffer());
								}
								int remaining = readCount - offset;
								this.NotifyRecordSent(0, text2, this.virtualFileName, text, this.outgoingHeader.GetDestination(), this.outgoingHeader.GetOriginator(), this.bytesSent - (long)remaining, ByteConstants.DefaultKey);
								// credit counts packets since the last wait. With a credit count
								// of 3, the sender waits after packets 3, 6 and 9 for the next
								// packet, which a receiver's ProcessDataPacket sends as "C" after
								// that many packets.
								if (credit == this.GetCreditCount()) {
									this.WaitForReply();
									credit = 1;
								} else {
									credit++;
								}
								packet = new PacketBuffer2(true);
								packet.WriteString("D");
							}
						}
					}
					// A payload holding only the "D" byte means nothing is pending.
					if (packet.GetPayloadLength() > 1) {
						packet.WriteLengthHeader();
						this.SendRawPacket(packet.GetBuffer());
						this.NotifyRecordSent(0, text2, this.virtualFileName, text, this.outgoingHeader.GetDestination(), this.outgoingHeader.GetOriginator(), this.bytesSent, ByteConstants.DefaultKey);
						if (credit == this.GetCreditCount()) {
							this.WaitForReply();
							credit = 1;
						} else {
							credit++;
						}
					}
					this.fy();
				} catch (Exception ex) {
					throw new ArchiveException(679, "Error sending files specified: " + ArchiveException.A(ex));
				}
			} finally {
				// The input is closed only when emc is set, and processedFilePath's temp file is
				// then deleted. IO errors during this cleanup are ignored.
				if (input != null && this.emc) {
					try {
						input.CloseStream();
						if (this.m(this.processedFilePath) > 0) {
							new FileHandle(this.processedFilePath).j();
						}
					} catch (IOException) {
					}
					input = null;
				}
				if (this.UseSignedReceipt() && !this.IsRoutedTransfer()) {
					this.outgoingHeader.FinishCipher();
				}
			}
			bool[] array3 = new bool[]
			{
				true
			};
			this.NotifyFileSend(0, this.sendFileName, this.virtualFileName, text, this.outgoingHeader.GetDestination(), this.outgoingHeader.GetOriginator(), 0, "", this.bytesSent, this.outgoingHeader.GetSecurityDataText(), array3);
			// The end-of-file command 84 carries recordCount and bytesSent; the wait then
			// dispatches the peer's 52 or 53.
			this.SendCommandAndWait(84);
		}

		/// <summary>
		/// Bit 7 (128) marks the end of a record, bit 6 (64) is set by the second argument, and the
		/// low six bits hold the length. For example, true, false and 63 give 191. Lengths above 63
		/// would be masked, so callers keep each chunk at 63 bytes or less.
		/// </summary>
		private byte BuildSubrecordHeader(bool continued, bool cutoff, int length) {
			int num = 0;
			num += (continued ? 128 : 0);
			num += (cutoff ? 64 : 0);
			num += (length & 63);
			return (byte)num;
		}

		private void SendCommandAndWait(int v) {
			this.SendCommand(v, true);
		}

		/// <summary>
		/// Builds and sends one command packet; 78 is refused below protocol version 2. Numeric
		/// field widths depend on the version: at version 3 the 50 answer uses 17 digits and 84
		/// uses 17 and 17, otherwise 9, and 9 and 12. Codes without a case send a packet holding
		/// only the length header. With wait set, the reply is awaited and dispatched, so reply
		/// handlers run inside this call.
		/// </summary>
		private void SendCommand(int v, bool wait) {
			if (v == 78 && this.protocolVersion < 2) {
				throw new ArchiveException(688, "NERPs are unsupported in protocol version 1.2 and 1.3.");
			}
			PacketBuffer2 packet = new PacketBuffer2(true);
			try {
				switch (v) {
					case 88:
						this.localParameters.WriteRecord(packet);
						break;
					case 72:
						this.outgoingHeader.WriteRecord(packet, this.protocolVersion);
						break;
					case 82:
						packet.WriteString("R");
						break;
					case 67:
						packet.WriteString("C");
						packet.WriteFixedString("", 2, "Reserved");
						break;
					case 50:
						if (this.protocolVersion == 3) {
							packet.WriteString("2");
							packet.WriteNumericField(0L, 17, "");
						} else {
							packet.WriteString("2");
							packet.WriteNumericField(0L, 9, "");
						}
						break;
					case 51:
						packet.WriteString("3");
						packet.WriteString(this.answerReasonCode);
						packet.WriteString(this.allowRetry ? "Y" : "N");
						// The reject answer carries the reason code and the retry flag. At version
						// 3 it adds a 3-digit text length followed by the text.
						if (this.protocolVersion == 3) {
							packet.WriteNumericField((long)this.answerReasonText.Length, 3, "Answer Reason Length");
							packet.WriteString(this.answerReasonText);
						}
						break;
					case 53:
						packet.WriteString("5");
						packet.WriteNumericField(99L, 2, "");
						break;
					case 52:
						packet.WriteString("4");
						packet.WriteString(this.fileAccepted ? "Y" : "N");
						// A refused file sets transferState back to 2.
						if (!this.fileAccepted) {
							this.transferState = 2;
						}
						break;
					case 84:
						if (this.protocolVersion == 3) {
							packet.WriteString("T");
							packet.WriteNumericField((long)this.recordCount, 17, "");
							packet.WriteNumericField(this.bytesSent, 17, "Total Sent");
						} else {
							packet.WriteString("T");
							packet.WriteNumericField((long)this.recordCount, 9, "");
							packet.WriteNumericField(this.bytesSent, 12, "Total Sent");
						}
						break;
					case 80:
						packet.WriteString("P");
						break;
					case 70:
						this.endSessionReason.WriteRecord(packet, this.protocolVersion);
						// The reason is cleared once written, so a later end session does not
						// repeat it.
						this.endSessionReason.Reset();
						break;
					case 69:
						this.outgoingReceipt.WriteEnvelope(packet, this.protocolVersion, this.UseSignedReceipt() ? this.receiptCertificate : null, this.P, this.IsRoutedTransfer());
						break;
					case 78:
						this.outgoingReceipt.WriteNotification(packet, this.protocolVersion, this.UseSignedReceipt() ? this.receiptCertificate : null, this.P, this.IsRoutedTransfer());
						break;
					case 74:
						packet.WriteString("J");
						break;
				}
				packet.WriteLengthHeader();
				this.vw(packet.GetBuffer());
				this.TracePacket(0, packet.GetBuffer());
			} catch (Exception ex) {
				throw new ArchiveException(678, "Error building packet to send: " + ArchiveException.A(ex));
			}
			if (wait) {
				this.WaitForReply();
				this.HandleIncomingCommand();
			}
		}

		/// <summary>
		/// base.ff always runs; mc runs only while IsNotCompleted is true.
		/// </summary>
		private void CloseConnection() {
			if (this.IsNotCompleted()) {
				this.mc();
			}
			base.ff();
		}

		/// <summary>
		/// Checks the peer's start-session record and adopts its settings. A different protocol
		/// level is refused with end-session reason 10 only when enforceProtocolVersion is set.
		/// Otherwise this side switches to the peer's level, which changes every version-dependent
		/// format that follows.
		/// </summary>
		private void ProcessStartSession() {
			this.remoteParameters.ReadFromBytes(this.receivedPacket, 0);
			if (this.remoteParameters.GetProtocolLevelCode() != this.GetProtocolVersion() && this.enforceProtocolVersion) {
				this.endSessionReason.SetReasonCode(10);
				this.SendCommand(70, false);
				throw new ArchiveException(671, "Server does not support current OFTP version.");
			}
			this.SetProtocolVersionValue(this.remoteParameters.GetProtocolLevelCode());
			if (!this.remoteParameters.GetRemoteSsid().Equals(this.expectedSsid)) {
				throw new ArchiveException(672, "Server supplied an invalid SSID code.");
			}
			if (!this.remoteParameters.GetRemotePassword().Equals(this.expectedPassword)) {
				throw new ArchiveException(674, "Server supplied an invalid password.");
			}
			// The peer may not request more credit than this side offered; otherwise the peer's
			// smaller value is taken.
			if (this.GetCreditCount() < this.remoteParameters.GetCredit()) {
				throw new ArchiveException(671, "OFTP protocol error.");
			}
			this.SetCreditCount(this.remoteParameters.GetCredit());
			// The smaller buffer size wins. For example, local 4096 and remote 2048 leave 2048 as
			// SendFileData's packet limit.
			if (this.remoteParameters.GetBufferSize() < this.localParameters.GetBufferSize()) {
				this.localParameters.SetBufferSize(this.remoteParameters.GetBufferSize());
			}
			// At version 3 both sides must agree on secure authentication; the message says which
			// side lacks it.
			if (this.protocolVersion == 3 && this.IsSecureAuthEnabled() != this.remoteParameters.HasExtendedFlag()) {
				if (this.IsSecureAuthEnabled()) {
					throw new ArchiveException(671, "Server does not support secure authorization.");
				}
				throw new ArchiveException(671, "Server requires secure authorization.");
			}
		}

		/// <summary>
		/// Answers a challenge packet. Bytes 1 and 2 give the length of the encrypted data starting
		/// at byte 3, which is decrypted with authenticationCertificate and rolloverCertificate. On
		/// failure it sends end session with reason 12 and the error text, then throws 671. On
		/// success the plain bytes go back in an "S" packet and the next reply is dispatched.
		/// </summary>
		private void ProcessAuthenticationChallenge() {
			int num = PacketBuffer2.MakeWord(this.receivedPacket[1], this.receivedPacket[2]);
			byte[] data = StringHelper.yV(this.receivedPacket, 3, num);
			SmimeProcessor2 smime = new SmimeProcessor2(new SmimeLogForwarder(this), new object());
			try {
				smime.SetInputBytes(data);
				smime.SetSigningCertificate(this.authenticationCertificate);
				smime.SetVerificationCertificate(this.rolloverCertificate);
				smime.Decrypt();
			} catch (Exception ex) {
				string text = "Authentication failed: " + ArchiveException.A(ex);
				this.endSessionReason.SetReasonCode(12);
				this.endSessionReason.SetReasonText(text);
				this.SendCommand(70, false);
				throw new ArchiveException(671, text);
			}
			PacketBuffer2 packet = new PacketBuffer2(true);
			packet.WriteString("S");
			packet.WriteBytes(smime.GetOutputBytes());
			packet.WriteLengthHeader();
			this.SendRawPacket(packet.GetBuffer());
			this.WaitForReply();
			this.HandleIncomingCommand();
		}

		/// <summary>
		/// Handles an incoming file header and answers with 50 or 51. It checks that this side may
		/// receive and, unless acceptAnySfidCode is set, that the SFIDs match. It then adopts the
		/// sender's format and sizes, plus the security settings at version 3. Finally it resolves
		/// the local file name and lets the listener accept or refuse through one-element arrays.
		/// </summary>
		private void ProcessStartFile() {
			this.incomingHeader.ReadFromBytes(this.receivedPacket, 0, this.protocolVersion);
			this.answerReasonCode = "";
			this.answerReasonText = "";
			if (!this.localParameters.CanReceive()) {
				this.answerReasonCode = "" + 14.ToString();
				this.answerReasonText = "The client cannot receive files (SSIDSR=S).";
				this.SendCommand(51, true);
				this.receiving = false;
			} else {
				// acceptAnySfidCode copies the header's SFIDs into the session instead of checking
				// them.
				if (this.acceptAnySfidCode) {
					this.destinationSfid = this.incomingHeader.GetDestination();
					this.originatorSfid = this.incomingHeader.GetOriginator();
				} else {
					// A destination that matches neither destinationSfid nor the local SSID is
					// refused with 02, the session is ended and 676 is thrown. A wrong originator
					// throws 673 without sending an answer.
					if (!this.destinationSfid.Equals(this.incomingHeader.GetDestination()) && !this.localParameters.GetRemoteSsid().Equals(this.incomingHeader.GetDestination())) {
						this.answerReasonCode = "02";
						this.answerReasonText = "Unexpected destination.";
						this.SendCommand(51, true);
						this.ProcessEndSession();
						throw new ArchiveException(676, "Server returned an invalid client SFID code.");
					}
					if (!this.originatorSfid.Equals(this.incomingHeader.GetOriginator())) {
						throw new ArchiveException(673, "Server supplied an invalid SFID code.");
					}
				}
				// recordFormat is taken directly from the header, without SetFileRecordFormat's
				// range check.
				this.recordFormat = this.incomingHeader.GetFileFormatCode();
				if (this.recordFormat == 2 || this.recordFormat == 3) {
					this.recordCount = 0;
				}
				this.maxRecordSize = this.incomingHeader.GetMaximumRecordSize();
				if (this.protocolVersion == 3) {
					this.restartPosition = this.incomingHeader.GetRestartPosition();
					this.securityLevel = this.incomingHeader.GetSecurityLevel();
					this.compressionEnabled = (this.incomingHeader.GetCompressionAlgorithm() == 1);
					this.signedReceipt = StringHelper.sj(this.incomingHeader.GetSignedFlag(), "Y");
					this.fileDescription = this.incomingHeader.GetVirtualFileDescription();
				} else {
					this.restartPosition = this.incomingHeader.GetRestartPosition();
				}
				// The name comes from receivedFileNameFormat, default %VirtualFileName%, expanded
				// with header values. It must stay inside receivePath.
				this.receivedFileNames[0] = ((this.receivePath.Length <= 0) ? "" : this.ResolveReceivedFilePath(this.incomingHeader.ExpandTemplate(this.receivedFileNameFormat)));
				bool[] array = new bool[]
				{
					true
				};
				bool[] array2 = new bool[]
				{
					this.overwrite
				};
				int[] array3 = new int[1];
				string[] array4 = new string[]
				{
					""
				};
				this.NotifyFileOpen(this.incomingHeader.GetVirtualFileName(), this.incomingHeader.FormatVirtualFileDate(this.virtualFileDateFormat), this.incomingHeader.GetDestination(), this.incomingHeader.GetOriginator(), array, this.receivedFileNames, array2, array3, array4);
				if (this.UseSignedReceipt() && !this.IsRoutedTransfer()) {
					this.incomingHeader.CreateCipher();
				}
				this.answerReasonCode = "";
				// Decisions run in this order. A listener refusal uses its code and text, or the
				// library's text for that code. A LocalStream clears the file name so data goes to
				// the stream. An existing file without overwrite is refused with 13. With
				// overwrite, an existing file is deleted now.
				if (!array[0]) {
					this.answerReasonCode = OdetteTextFormatter.FormatSequence(array3[0]);
					this.answerReasonText = array4[0];
					if (this.answerReasonText == null || this.answerReasonText.Length == 0) {
						this.answerReasonText = OdetteTextFormatter.ParseFileErrorCode(this.answerReasonCode);
					}
				} else if (this.LocalStream != null) {
					this.receivedFileNames[0] = "";
				} else if (!array2[0] && new FileHandle(this.receivedFileNames[0]).H()) {
					this.answerReasonCode = "" + 13.ToString();
					this.answerReasonText = "File exists and overwrite is set to false.";
				} else if (array2[0] && new FileHandle(this.receivedFileNames[0]).H()) {
					new FileHandle(this.receivedFileNames[0]).j();
				}
				// A refusal waits for the peer's next command. An acceptance sends 50 without
				// waiting, because data packets follow and arrive through OnDataArrived.
				if (this.answerReasonCode.Length > 0) {
					this.SendCommandAndWait(51);
				} else {
					this.NotifyFileTransfer(1, this.receivedFileNames, this.incomingHeader.GetVirtualFileName(), this.incomingHeader.FormatVirtualFileDate(this.virtualFileDateFormat), this.incomingHeader.GetDestination(), this.incomingHeader.GetOriginator());
					this.dataPacketCount = 0;
					this.SendCommand(50, false);
				}
			}
		}

		/// <summary>
		/// Keeps received files inside receivePath. Both paths are made absolute and the base gets
		/// a trailing separator, so "/in" does not admit "/inbox/x". A name such as "../x" resolves
		/// outside the base and throws 679. The comparison is case-sensitive only where the
		/// separator is '/'. The combined path is returned, not the absolute one.
		/// </summary>
		private string ResolveReceivedFilePath(string name) {
			string combined = Path.Combine(this.receivePath, name);
			string basePath = Path.GetFullPath(this.receivePath);
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString())) {
				basePath += Path.DirectorySeparatorChar;
			}
			string fullPath = Path.GetFullPath(combined);
			StringComparison comparison = OftpSession2.isUnixPathSeparator ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			if (!fullPath.StartsWith(basePath, comparison)) {
				throw new ArchiveException(679, "Received file name resolves outside of the receive path.");
			}
			return combined;
		}

		private void ProcessStartFileAccepted() {
			string message = StringHelper.yi(this.receivedPacket, 1, this.receivedPacket.Length - 2);
		}

		/// <summary>
		/// Always throws. Bytes 1 and 2 hold the reason code, and byte 3 holds the retry flag,
		/// which sets retryRequested when StringHelper.sj matches it against "y". At version 3,
		/// bytes 4 to 6 give a text length and the text starts at byte 7; reason 13 with text "x"
		/// throws "13: x". Without text, the library text for the code is used, and 13 gets its own
		/// wording.
		/// </summary>
		private void ProcessStartFileRejected() {
			int num = int.Parse(StringHelper.yi(this.receivedPacket, 1, 2));
			string text = StringHelper.yi(this.receivedPacket, 3, 1);
			bool flag = StringHelper.sj(text, "y");
			if (flag) {
				this.retryRequested = true;
			}
			if (this.protocolVersion == 3) {
				int num2 = int.Parse(StringHelper.yi(this.receivedPacket, 4, 3));
				if (num2 > 0) {
					string str = (num2 > 0) ? StringHelper.yi(this.receivedPacket, 7, num2) : "";
					throw new ArchiveException(671, num.ToString() + ": " + str);
				}
			}
			string message = OdetteTextFormatter.GetFileErrorText(num);
			if (num == 13) {
				message = "File exists and overwrite is set to false.";
			}
			throw new ArchiveException(671, message);
		}

		/// <summary>
		/// A "Y" in byte 1, or the SendCDAfterEFPA option, makes this side send 82 and wait,
		/// passing on the speaking role.
		/// </summary>
		private void ProcessEndFileAccepted() {
			string text = StringHelper.yi(this.receivedPacket, 1, 1);
			bool flag = text.Equals("Y") || this.sendCdAfterEfpa;
			if (flag) {
				this.SendCommandAndWait(82);
			}
		}

		/// <summary>
		/// Reads a positive end-to-end response, takes its SFIDs into the session and reports it
		/// with direction 0. When the payload text yields bytes through StringHelper.A and the
		/// transfer is not routed, those bytes must equal the receipt's payload, or 682 is thrown.
		/// The auxiliary payload is then verified with receiptVerificationCertificate.
		/// </summary>
		private void ProcessEndToEndResponse() {
			this.incomingReceipt.ParseEnvelope(this.receivedPacket, 0, this.protocolVersion);
			this.SetDestinationSfid(this.incomingReceipt.GetDestination());
			this.SetRemoteSfid(this.incomingReceipt.GetOriginator());
			string[] names = new string[]
			{
				this.incomingReceipt.GetPayloadText()
			};
			this.NotifyFileReceived(this.incomingReceipt.GetVirtualFileName(), this.incomingReceipt.FormatDateTime(this.virtualFileDateFormat), this.incomingReceipt.GetDestination(), this.incomingReceipt.GetOriginator(), this.incomingReceipt.GetCreator(), this.incomingReceipt.GetReasonCode(), this.incomingReceipt.GetReasonText(), names, this.incomingReceipt.GetAuxiliaryPayloadText(), 0);
			byte[] array = StringHelper.A(names[0]);
			byte[] content = this.incomingReceipt.GetAuxiliaryPayload();
			if (array.Length > 0 && !this.IsRoutedTransfer()) {
				if (!ByteBuffer.ContentEquals(array, this.incomingReceipt.GetPayload())) {
					throw new ArchiveException(682, "Received hash did not match original hash.");
				}
				SmimeProcessor2 smime = new SmimeProcessor2(new SmimeLogForwarder(this), new object());
				smime.SetApplyBase64(false);
				smime.SetInputBytes(content);
				smime.SetSignerCertificate(this.receiptVerificationCertificate);
				smime.Verify();
			}
		}

		/// <summary>
		/// Performs the same checks as ProcessEndToEndResponse for a negative response. For
		/// transfers that are not routed, it also raises the reason's text through OnMessage with
		/// 671.
		/// </summary>
		private void ProcessNegativeEndResponse() {
			this.incomingReceipt.ParseNotification(this.receivedPacket, 0, this.protocolVersion);
			this.SetDestinationSfid(this.incomingReceipt.GetDestination());
			this.SetRemoteSfid(this.incomingReceipt.GetOriginator());
			string[] names = new string[]
			{
				this.incomingReceipt.GetPayloadText()
			};
			this.NotifyFileReceived(this.incomingReceipt.GetVirtualFileName(), this.incomingReceipt.FormatDateTime(this.virtualFileDateFormat), this.incomingReceipt.GetDestination(), this.incomingReceipt.GetOriginator(), this.incomingReceipt.GetCreator(), this.incomingReceipt.GetReasonCode(), this.incomingReceipt.GetReasonText(), names, this.incomingReceipt.GetAuxiliaryPayloadText(), 0);
			byte[] array = StringHelper.A(names[0]);
			byte[] content = this.incomingReceipt.GetAuxiliaryPayload();
			if (array.Length > 0 && !this.IsRoutedTransfer()) {
				if (!ByteBuffer.ContentEquals(array, this.incomingReceipt.GetPayload())) {
					throw new ArchiveException(682, "Received hash did not match original hash.");
				}
				SmimeProcessor2 smime = new SmimeProcessor2(new SmimeLogForwarder(this), new object());
				smime.SetApplyBase64(false);
				smime.SetInputBytes(content);
				smime.SetSignerCertificate(this.receiptVerificationCertificate);
				smime.Verify();
			}
			if (!this.IsRoutedTransfer()) {
				string descr = OdetteTextFormatter.GetNotificationText(this.incomingReceipt.GetReasonCode());
				this.OnMessage(671, descr);
			}
		}

		/// <summary>
		/// Turns an end-session packet into an exception. Bytes 1 and 2 hold the reason. At version
		/// 3, when the packet is longer than 6 bytes, bytes 3 to 5 give a text length and the text
		/// from byte 6 is appended in brackets. Reason 3 throws 675, 4 throws 677, 9 throws 201,
		/// and the other listed reasons throw 671; an unlisted reason only clears receiving. For
		/// example, reason 04 throws 677 with "Invalid client password.".
		/// </summary>
		private void ProcessEndSessionCommand() {
			int num = int.Parse(StringHelper.yi(this.receivedPacket, 1, 2));
			string message = "";
			switch (num) {
				case 1:
					message += "Command not recognized.";
					break;
				case 2:
					message += "Protocol violation.";
					break;
				case 3:
					message += "Invalid client SSID code.";
					break;
				case 4:
					message += "Invalid client password.";
					break;
				case 5:
					message += "Local site emergency close down.";
					break;
				case 6:
					message += "Command contained invalid data.";
					break;
				case 7:
					message += "Exchange Buffer size error.";
					break;
				case 8:
					message += "Resources not available.";
					break;
				case 9:
					message += "Timeout.";
					break;
				case 10:
					message += "Mode or capabilities incompatible.";
					break;
				case 11:
					message += "Invalid challenge response.";
					break;
				case 12:
					message += "Secure authentication requirements incompatible";
					break;
				case 99:
					message += "Unspecified OFTP protocol error.";
					break;
			}
			if (this.protocolVersion == 3 && this.receivedPacket.Length > 6) {
				int num3 = int.Parse(StringHelper.yi(this.receivedPacket, 3, 3));
				string text = StringHelper.yi(this.receivedPacket, 6, num3);
				if (text.Length > 0) {
					message = message + " (" + text + ")";
				}
			}
			switch (num) {
				case 1:
				case 2:
				case 5:
				case 6:
				case 7:
				case 8:
				case 10:
				case 11:
				case 12:
				case 99:
					throw new ArchiveException(671, message);
				case 3:
					throw new ArchiveException(675, message);
				case 4:
					throw new ArchiveException(677, message);
				case 9:
					throw new ArchiveException(201, message);
				default:
					this.receiving = false;
					break;
			}
		}

		/// <summary>
		/// Always throws 671 with "[EFNA:n] " and the library text for n, plus any version 3 text.
		/// It clears receiving first so ReceiveFiles stops waiting.
		/// </summary>
		private void ProcessEndFileRejected() {
			int num = int.Parse(StringHelper.yi(this.receivedPacket, 1, 2));
			string message = "[EFNA:" + num.ToString() + "] ";
			message += OdetteTextFormatter.GetExtendedFileErrorText(num);
			if (this.protocolVersion == 3 && this.receivedPacket.Length > 6) {
				int num2 = int.Parse(StringHelper.yi(this.receivedPacket, 3, 3));
				string text = StringHelper.yi(this.receivedPacket, 6, num2);
				if (text.Length > 0) {
					message = message + " (" + text + ")";
				}
			}
			this.receiving = false;
			throw new ArchiveException(671, message);
		}

		/// <summary>
		/// Returns the low six bits of the header byte, so 191 gives 63.
		/// </summary>
		private static int GetSubrecordLength(byte[] bytes) {
			short num = (short)((int)bytes[0] & 255);
			return (int)num & 63;
		}

		/// <summary>
		/// Handles one "D" packet. Before the first write, it refuses to overwrite an existing file
		/// when overwrite is false. It then walks the subrecords from byte 1, each a header byte
		/// followed by that many data bytes, feeding the receipt hash and writing the data. Plain
		/// files in formats 2 and 3 count one record per subrecord.
		/// </summary>
		private void ProcessDataPacket() {
			if (this.outputStream == null && this.LocalStream == null) {
				if (!this.overwrite && this.receivedFileNames[0].Length > 0 && new FileHandle(this.receivedFileNames[0]).H()) {
					throw new ArchiveException(681, "Local file exists and overwrite is set to false.");
				}
			}
			this.dataPacketCount++;
			int i = 1;
			while (i < this.receivedPacket.Length) {
				int num = OftpSession2.GetSubrecordLength(StringHelper.yV(this.receivedPacket, i, 1));
				i++;
				if (this.UseSignedReceipt() && !this.IsRoutedTransfer()) {
					this.incomingHeader.FeedCipher(StringHelper.yV(this.receivedPacket, i, num));
				}
				this.WriteReceivedData(this.receivedPacket, i, num);
				i += num;
				if (!this.UseSecurity() && !this.UseCompression() && (this.recordFormat == 2 || this.recordFormat == 3)) {
					this.recordCount++;
				}
			}
			// After GetCreditCount packets, a "C" packet is sent directly, without SendCommand's
			// wait. With credit 3 it follows packets 3, 6 and 9, matching the sender's waits in
			// SendFileData.
			if (this.dataPacketCount >= this.GetCreditCount()) {
				try {
					PacketBuffer2 packet = new PacketBuffer2(true);
					packet.WriteString("C");
					packet.WriteFixedString("", 2, "Reserved");
					packet.WriteLengthHeader();
					this.SendRawPacket(packet.GetBuffer());
					this.dataPacketCount = 0;
				} catch (Exception ex) {
					throw new ArchiveException(678, "Error sending packet: " + ArchiveException.A(ex));
				}
			}
		}

		/// <summary>
		/// Runs when the 84 end-of-file packet arrives. It finishes the receipt hash, closes the
		/// output and decodes a secured temp file into the target. The listener then confirms
		/// acceptance, which SendCommand writes as Y or N in the 52 answer. Setting fileReceived,
		/// clearing receiving and pulsing P release ReceiveFiles' wait loop.
		/// </summary>
		private void ProcessEndFile() {
			if (this.UseSignedReceipt() && !this.IsRoutedTransfer()) {
				this.incomingHeader.FinishCipher();
			}
			try {
				if (this.outputStream != null) {
					this.outputStream.CloseStream();
				} else if (this.LocalStream != null && this.emc) {
					this.LocalStream.CloseStream();
				}
				// Cleared so that WriteReceivedData opens a new target for the next file.
				this.outputStream = null;
				if (this.tempReceiveFile.Length > 0) {
					this.DecodeReceivedFile(this.receivedFileNames[0], this.tempReceiveFile);
				}
			} catch (Exception ex) {
				this.OnMessage(679, "Error closing file: " + ArchiveException.A(ex));
				throw new ArchiveException(679, "Error closing file: " + ArchiveException.A(ex));
			}
			this.fileAccepted = true;
			bool[] array = new bool[]
			{
				this.fileAccepted
			};
			this.NotifyFileSend(1, this.receivedFileNames[0], this.incomingHeader.GetVirtualFileName(), this.incomingHeader.FormatVirtualFileDate(this.virtualFileDateFormat), this.incomingHeader.GetDestination(), this.incomingHeader.GetOriginator(), this.outgoingReceipt.GetReasonCode(), this.outgoingReceipt.GetReasonText(), this.bytesReceived, this.incomingHeader.GetSecurityDataText(), array);
			this.fileAccepted = array[0];
			if (this.incomingHeader.IsKnownFileName() && this.incomingHeader.GetDestination().Equals(this.localParameters.GetRemoteSsid())) {
				this.NotifyFileComplete(this.receivedFileNames[0], this.incomingHeader.GetFileNameCode());
			}
			this.fileReceived = true;
			this.receiving = false;
			SystemUtils.PulseAll(this.P);
		}

		/// <summary>
		/// Undoes encryption, compression and signing in that order, each from the current file
		/// into a temp file that then becomes current; each stage's input is deleted on success. A
		/// failing stage sets reason 33, 32 or 31 on outgoingReceipt if none is set yet and skips
		/// the later stages without throwing, so the file receives a negative response. A temp file
		/// that was not taken over is deleted in finally. Only file moves and unexpected errors
		/// throw 679.
		/// </summary>
		private string DecodeReceivedFile(string fileName, string tempFileName) {
			FileReadStream reader = null;
			FileWriteStream writer = null;
			bool failed = false;
			string text = "";
			string text2 = "";
			string text3 = "";
			try {
				if (this.UseEncryption()) {
					try {
						try {
							text = OdetteTextFormatter.CreateTempFilePath(this.tempPath, fileName + ".decrypted", this.P);
							SmimeProcessor2 smime = new SmimeProcessor2(new SmimeLogForwarder(this), new object());
							smime.SetSigningCertificate(this.recipientCertificate);
							smime.SetVerificationCertificate(this.rolloverCertificate);
							smime.SetInputFile(tempFileName);
							smime.SetOutputFile(text);
							smime.Decrypt();
							new FileHandle(tempFileName).j();
							tempFileName = text;
						} catch (Exception ex) {
							this.outgoingReceipt.SetReasonCodeIfUnset(33);
							this.outgoingReceipt.SetReasonTextIfEmpty(OdetteTextFormatter.GetNotificationText(33));
							this.OnMessage(671, "33:" + OdetteTextFormatter.GetNotificationText(33) + " (" + ArchiveException.A(ex) + ")");
							failed = true;
						}
					} finally {
						if (!tempFileName.Equals(text)) {
							OdetteTextFormatter.DeleteFile(text);
						}
					}
				}
				if (!failed && this.UseCompression()) {
					try {
						try {
							text2 = OdetteTextFormatter.CreateTempFilePath(this.tempPath, fileName + ".decompressed", this.P);
							reader = new FileReadStream(tempFileName);
							writer = new FileWriteStream(text2);
							SecureMimeDecoder decoder = new SecureMimeDecoder((LogSinkBase)null, this.P, (StreamWrapper)writer, true);
							decoder.cy(this.fe());
							decoder.SetDecryptionStarted(false);
							decoder.SetVerificationStarted(false);
							decoder.ProcessMimeStream("Content-Type: application/pkcs7-mime; smime-type=compressed-data;", reader);
							reader.CloseStream();
							reader = null;
							writer.CloseStream();
							writer = null;
							new FileHandle(tempFileName).j();
							tempFileName = text2;
						} catch (Exception ex) {
							this.outgoingReceipt.SetReasonCodeIfUnset(32);
							this.outgoingReceipt.SetReasonTextIfEmpty(OdetteTextFormatter.GetNotificationText(32));
							this.OnMessage(671, "32:" + OdetteTextFormatter.GetNotificationText(32) + " (" + ArchiveException.A(ex) + ")");
							failed = true;
						}
					} finally {
						if (reader != null) {
							try {
								reader.CloseStream();
								reader = null;
							} catch (IOException) {
							}
						}
						if (writer != null) {
							try {
								writer.CloseStream();
								writer = null;
							} catch (IOException) {
							}
						}
						if (!tempFileName.Equals(text2)) {
							OdetteTextFormatter.DeleteFile(text2);
						}
					}
				}
				if (!failed && this.UseSigning()) {
					try {
						try {
							text3 = OdetteTextFormatter.CreateTempFilePath(this.tempPath, fileName + ".verified", this.P);
							reader = new FileReadStream(tempFileName);
							writer = new FileWriteStream(text3);
							SmimeProcessor2 smime = new SmimeProcessor2(new SmimeLogForwarder(this), new object());
							if (this.secondSignerCertificate != null) {
								smime.GetRecipients().Add(this.secondSignerCertificate);
							}
							if (this.signerCertificate != null) {
								smime.GetRecipients().Add(this.signerCertificate);
							}
							smime.SetInputStream(reader);
							smime.SetOutputStream((StreamWrapper)writer);
							smime.Verify();
							reader.CloseStream();
							reader = null;
							writer.CloseStream();
							writer = null;
							new FileHandle(tempFileName).j();
							tempFileName = text3;
						} catch (Exception ex) {
							this.outgoingReceipt.SetReasonCodeIfUnset(31);
							this.outgoingReceipt.SetReasonTextIfEmpty(OdetteTextFormatter.GetNotificationText(31));
							this.OnMessage(671, "31:" + OdetteTextFormatter.GetNotificationText(31) + " (" + ArchiveException.A(ex) + ")");
							failed = true;
						}
					} finally {
						if (reader != null) {
							try {
								reader.CloseStream();
								reader = null;
							} catch (IOException) {
							}
						}
						if (writer != null) {
							try {
								writer.CloseStream();
								writer = null;
							} catch (IOException) {
							}
						}
						if (!tempFileName.Equals(text3)) {
							OdetteTextFormatter.DeleteFile(text3);
						}
					}
				}
				// Without security or compression, nothing was written to a temp file, so nothing
				// is moved. On failure, the last temp file is deleted when deleteOnError is set.
				// On success it replaces the target, after an existing target is deleted when
				// overwrite is set.
				if (this.UseSecurity() || this.UseCompression()) {
					if (failed) {
						if (this.deleteOnError) {
							new FileHandle(tempFileName).j();
						}
					} else {
						if (this.overwrite) {
							new FileHandle(fileName).j();
						}
						if (!SystemUtils.MoveEntry(tempFileName, fileName)) {
							this.OnMessage(679, "Error processing file: Failed to move the result file from '" + tempFileName + "' to '" + fileName + "'.");
							throw new ArchiveException(679, "Error processing file: Failed to move the result file from '" + tempFileName + "' to '" + fileName + "'.");
						}
					}
				}
			} catch (Exception ex) {
				this.OnMessage(679, "Error processing file: " + ArchiveException.A(ex));
				throw new ArchiveException(679, "Error processing file: " + ArchiveException.A(ex));
			}
			return fileName;
		}

		/// <summary>
		/// Writes one subrecord and opens the target on the first call. With a LocalStream, the
		/// target is a SecureMimeDecoder that undoes encryption, compression and signing as data
		/// streams in, unless the transfer is routed. Otherwise it is the local file, or a ".tmp"
		/// temp file for secured or compressed data that is not routed, which ProcessEndFile
		/// decodes later. If neither exists, the bytes are only counted and reported.
		/// </summary>
		private void WriteReceivedData(byte[] data, int index, int length) {
			try {
				if (this.outputStream == null && this.LocalStream != null) {
					SecureMimeDecoder decoder = new SecureMimeDecoder((LogSinkBase)new SmimeLogForwarder(this), this.P, this.LocalStream);
					decoder.cy(this.fe());
					decoder.SetDecryptionStarted(!this.IsRoutedTransfer() && this.UseEncryption());
					decoder.SetAllowEmptyHeaders(!this.IsRoutedTransfer() && this.UseCompression());
					decoder.SetVerificationStarted(!this.IsRoutedTransfer() && this.UseSigning());
					decoder.SetRecipientCert(this.recipientCertificate);
					decoder.SetRolloverCert(this.rolloverCertificate);
					if (this.secondSignerCertificate != null) {
						decoder.AddSignerCertificate(this.secondSignerCertificate);
					}
					if (this.signerCertificate != null) {
						decoder.AddSignerCertificate(this.signerCertificate);
					}
					decoder.SetAllowPartialRead(false);
					this.outputStream = new WrapperStream(decoder, this.emc);
				}
				if (this.outputStream == null && this.receivedFileNames[0].Length > 0) {
					// bytesReceived restarts at 0 only when a file target is opened.
					this.bytesReceived = 0L;
					string text = this.receivedFileNames[0];
					if ((this.UseSecurity() || this.UseCompression()) && !this.IsRoutedTransfer()) {
						text = OdetteTextFormatter.CreateTempFilePath(this.tempPath, text + ".tmp", this.P);
						this.tempReceiveFile = text;
					} else {
						this.tempReceiveFile = "";
					}
					this.outputStream = new FileWriteStream(text);
				}
				this.bytesReceived += (long)length;
				string text2 = (this.tempReceiveFile.Length > 0) ? this.tempReceiveFile : this.receivedFileNames[0];
				this.NotifyRecordSent(1, text2, this.incomingHeader.GetVirtualFileName(), this.incomingHeader.FormatVirtualFileDate(this.virtualFileDateFormat), this.incomingHeader.GetDestination(), this.incomingHeader.GetOriginator(), this.bytesReceived, StringHelper.yV(data, index, length));
				if (this.outputStream != null) {
					this.outputStream.WriteRange(data, index, length);
				}
			} catch (Exception ex) {
				this.OnMessage(679, "Error writing data to file: " + ArchiveException.A(ex));
				throw new ArchiveException(679, "Error writing data to file: " + ArchiveException.A(ex));
			}
		}

		/// <summary>
		/// Rebuilds packets from the connection. In state 0 it collects the 4-byte header, whose
		/// bytes 1 to 3 give the total length including the header, so a length of 10 leaves a
		/// 6-byte body. In state 1 it collects the body into receivedPacket. Each call to vp is
		/// given the number of bytes still missing. A length equal to the header alone is skipped,
		/// and the next header is awaited.
		/// </summary>
		public override void OnDataArrived(byte[] data, bool useCodePage) {
			try {
				switch (this.readState) {
					case 0:
						Array.Copy(data, 0, this.lengthHeader, this.headerOffset, data.Length);
						this.headerOffset += data.Length;
						if (this.headerOffset < this.lengthHeader.Length) {
							this.vp(this.lengthHeader.Length - this.headerOffset);
						} else {
							int num = StringHelper.ya(this.lengthHeader, 1, 3);
							if (num - this.headerOffset == 0) {
								this.vp(4);
								this.headerOffset = 0;
							} else {
								this.receivedPacket = new byte[num - this.headerOffset];
								this.vp(num - this.headerOffset);
								this.bodyOffset = 0;
								this.readState = 1;
							}
						}
						break;
					case 1:
						Array.Copy(data, 0, this.receivedPacket, this.bodyOffset, data.Length);
						this.bodyOffset += data.Length;
						if (this.bodyOffset < this.receivedPacket.Length) {
							this.vp(this.receivedPacket.Length - this.bodyOffset);
						} else {
							// Data and end-of-file packets are handled here, on arrival, before
							// the waiter is released.
							if (this.receivedPacket[0] == 68) {
								this.ProcessDataPacket();
							}
							this.vp(4);
							this.readState = 0;
							this.TracePacket(1, this.receivedPacket);
							if (this.receivedPacket[0] == 84) {
								this.ProcessEndFile();
							}
							this.headerOffset = 0;
							// Clearing this ends WaitForReply's loop; every complete packet does
							// so, data packets included.
							this.waitingForReply = false;
							// During an active transfer, an end-session packet closes the
							// connection at once. ProcessEndSessionCommand then throws for most
							// reasons, and the catch below passes the error to ct.
							if (this.sessionActive) {
								if (this.receivedPacket[0] == 70) {
									this.CloseConnection();
									this.ProcessEndSessionCommand();
								}
							}
						}
						break;
				}
			} catch (Exception ex) {
				this.ct((ex is ArchiveException) ? ((ArchiveException)ex) : new ArchiveException(ex));
			}
			// Runs after every chunk so that threads waiting on P check their conditions again.
			SystemUtils.PulseAll(this.P);
		}

		/// <summary>
		/// Closes the open receive target and ignores errors; LocalStream is closed only when emc
		/// is set.
		/// </summary>
		public override void OnClosing(int errorCode, string errorDesc) {
			if (this.outputStream != null) {
				try {
					this.outputStream.CloseStream();
				} catch (Exception) {
				}
				this.outputStream = null;
			} else if (this.LocalStream != null && this.emc) {
				try {
					this.LocalStream.CloseStream();
				} catch (Exception) {
				}
			}
			base.OnClosing(errorCode, errorDesc);
		}

		/// <summary>
		/// Updates transferState from the command code, reports the packet to the listener and logs
		/// it. Outgoing packets include the 4-byte length header, so the code is at index 4.
		/// Incoming bodies have it at index 0 and get lengthHeader put back in front for reporting.
		/// Unknown codes return without reporting. An 82 in either direction flips isSpeaker.
		/// </summary>
		private void TracePacket(int direction, byte[] packetData) {
			int num = (direction == 0) ? ((int)packetData[4]) : ((int)packetData[0]);
			bool incoming = direction == 1;
			switch (num) {
				// Resulting states: 73 gives 1, incoming 88 gives 2, 72 gives 3, 50 gives 4, 51
				// gives 9, 84 gives 5, 52 and 53 give 6, 69 and 78 give 7, and 70 gives 8.
				case 73:
					this.transferState = 1;
					break;
				case 88:
					if (incoming) {
						this.transferState = 2;
					}
					break;
				case 72:
					this.transferState = 3;
					break;
				case 50:
					this.transferState = 4;
					break;
				case 51:
					this.transferState = 9;
					this.OnMessage(687, "File was not accepted by the destination.");
					break;
				case 68:
				case 67:
					break;
				case 84:
					this.transferState = 5;
					break;
				case 52:
					this.transferState = 6;
					break;
				case 53:
					this.transferState = 6;
					this.OnMessage(687, "File was not successfully received by the destination.");
					break;
				case 70:
					this.transferState = 8;
					break;
				case 82:
					break;
				case 69:
					this.transferState = 7;
					break;
				case 78:
					this.transferState = 7;
					if (incoming) {
						this.OnMessage(687, "The file was not processed successfully by the destination.");
					}
					break;
				case 80:
				case 74:
				case 65:
				case 83:
					break;
				default:
					return;
			}
			byte[] array = packetData;
			if (direction == 1) {
				array = new byte[packetData.Length + this.lengthHeader.Length];
				Array.Copy(this.lengthHeader, 0, array, 0, this.lengthHeader.Length);
				Array.Copy(packetData, 0, array, this.lengthHeader.Length, packetData.Length);
			}
			// When fk() is true, the start-session packet reported to the listener has bytes 31 to
			// 38 replaced by AppendPadding; the bytes actually sent are a separate array and stay
			// unchanged.
			if (this.fk() && num == 88) {
				array = OftpSession2.AppendPadding(array);
			}
			if (this.friendlyLogFormat) {
				array = OftpSession2.CompressData(array);
			}
			string text = OdetteTextFormatter.GetCommandName(num);
			this.NotifyPacket(direction, array, num, text);
			// An fR() of 1 or more logs the direction and command name; 3 or more also logs the
			// packet bytes in friendly format.
			if (this.fR() >= 1) {
				this.Log(1, (direction == 1) ? ("Incoming [" + num.ToString() + "] " + text) : ("Outgoing [" + num.ToString() + "] " + text), "OFTP");
			}
			if (this.fR() >= 3) {
				string d = this.friendlyLogFormat ? StringHelper.rG(array) : StringHelper.rG(OftpSession2.CompressData(array));
				this.Log(1, d, "OFTP");
			}
			if (num == 82) {
				this.ToggleDirection();
			}
		}

		/// <summary>
		/// The Notify methods, OnMessage and Log only forward to the listener. The ones that check
		/// ekk stay silent while ekk is set; the rest forward whenever a listener exists.
		/// </summary>
		public void NotifyFileReceived(string virtualFile, string fileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string[] hashes, string signature, int direction) {
			if (this.ekk == null && this.listener != null) {
				this.listener.y(virtualFile, fileDate, destination, originator, creator, reasonCode, reasonText, hashes, signature, direction);
			}
		}

		public override void OnMessage(int errorCode, string errorDesc) {
			if (this.ekk == null && this.listener != null) {
				this.listener.kc(errorCode, errorDesc);
			}
		}

		public void NotifyFileSend(int direction, string localFile, string virtualFile, string fileDate, string destination, string originator, int reasonCode, string reasonText, long bytesTransferred, string securityData, bool[] accept) {
			if (this.ekk == null && this.listener != null) {
				this.listener.V(direction, localFile, virtualFile, fileDate, destination, originator, reasonCode, reasonText, bytesTransferred, securityData, accept);
			}
		}

		public void NotifyFileTransfer(int direction, string[] localFiles, string virtualFile, string fileDate, string destination, string originator) {
			if (this.ekk == null && this.listener != null) {
				this.listener.bt(direction, localFiles, virtualFile, fileDate, destination, originator);
			}
		}

		public void NotifyRecordSent(int direction, string localFile, string virtualFile, string fileDate, string destination, string originator, long bytesTransferred, byte[] data) {
			if (this.ekk == null && this.listener != null) {
				this.listener.w(direction, localFile, virtualFile, fileDate, destination, originator, bytesTransferred, data);
			}
		}

		public void NotifyFileComplete(string fileName, int fileNameCode) {
			if (this.listener != null) {
				this.listener.kf(fileName, fileNameCode);
			}
		}

		public void NotifyFileOpen(string virtualFile, string fileDate, string destination, string originator, bool[] accept, string[] localFiles, bool[] overwriteFlags, int[] errorCodes, string[] errorTexts) {
			if (this.listener != null) {
				this.listener.V(virtualFile, fileDate, destination, originator, accept, localFiles, overwriteFlags, errorCodes, errorTexts);
			}
		}

		public void NotifyPacket(int dir, byte[] data, int packetType, string s) {
			if (this.listener != null) {
				this.listener.wV(dir, data, packetType, s);
			}
		}

		public override void Log(int level, string message, string category) {
			if (this.listener != null) {
				this.listener.XJ(level, message, category);
			}
		}

		/// <summary>
		/// Despite the name, the length stays the same: a copy is made and bytes 31 to 38 are set
		/// to 42. Input shorter than 39 bytes throws IndexOutOfRangeException.
		/// </summary>
		public static byte[] AppendPadding(byte[] data) {
			byte[] array = new byte[data.Length];
			Array.Copy(data, 0, array, 0, array.Length);
			int num = 0;
			while (num < 8) {
				array[31 + num] = 42;
				num++;
			}
			return array;
		}

		public static byte[] CompressData(byte[] data) {
			TextBuilder builder = new TextBuilder();
			builder.ps(data);
			return builder.l();
		}

		/// <summary>
		/// Body of the last complete incoming packet, without its length header. Index 0 holds the
		/// command code that every dispatcher switches on.
		/// </summary>
		private byte[] receivedPacket = ByteConstants.DefaultKey;

		/// <summary>
		/// Header of the packet currently being read; TracePacket puts it back in front of incoming
		/// bodies.
		/// </summary>
		private byte[] lengthHeader = new byte[4];

		private int bodyOffset = 0;

		private int headerOffset = 0;

		/// <summary>
		/// 0 while reading the length header, 1 while reading the body.
		/// </summary>
		private int readState = 0;

		/// <summary>
		/// The state RunState is running, restored when RunState exits.
		/// </summary>
		private int currentState = 0;

		private int certificateType = 0;

		/// <summary>
		/// 0 selects 3DES and 1 selects AES-256-CBC, both for encryption and for the cipher suite.
		/// </summary>
		private int cipherType = 0;

		private int receiptHashAlgorithm = 0;

		private int recipientCertificateType = 0;

		/// <summary>
		/// Bit field: 1 means encrypt, 2 sign, 3 both and 0 none. At version 3 it is taken from the
		/// incoming header.
		/// </summary>
		private int securityLevel = 0;

		private int protocolVersion = 3;

		private int followRedirects = 0;

		private bool compressionEnabled = false;

		private bool overwrite = false;

		/// <summary>
		/// receiving and fileReceived form the handshake between ProcessEndFile and ReceiveFiles'
		/// wait loop.
		/// </summary>
		private bool receiving = false;

		private bool fileReceived = false;

		private bool signedReceipt = false;

		/// <summary>
		/// Set by WaitForReply and cleared by OnDataArrived once a packet is complete.
		/// </summary>
		private bool waitingForReply = false;

		/// <summary>
		/// While set, an incoming end-session packet is acted on directly in OnDataArrived.
		/// </summary>
		private bool sessionActive = false;

		/// <summary>
		/// True while this side may send commands; flipped by every 82 that TracePacket sees.
		/// </summary>
		private bool isSpeaker = true;

		private bool friendlyLogFormat = true;

		private bool deleteOnError = true;

		private bool sendCdAfterEfpa = false;

		private bool failOnUntrustedCert = true;

		/// <summary>
		/// Written as Y or N in the 52 answer; the listener can clear it in ProcessEndFile.
		/// </summary>
		private bool fileAccepted = true;

		private bool fireEndResponseOnSend = true;

		private bool disconnectAfterEndSession = true;

		private bool enforceProtocolVersion = false;

		private bool allowRouting = true;

		private bool acceptAnySfidCode = false;

		private string virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";

		private string destinationSfid = "";

		private string encodedFileName = "";

		/// <summary>
		/// Temp file left by PrepareOutgoingStream, or empty when no encoding took place.
		/// </summary>
		private string processedFilePath = "";

		private string originatorSfid = "";

		private string tempPath = "";

		private string trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";

		private string receivePath = ".";

		/// <summary>
		/// Always has one element; slot 0 holds the local path of the file being received, or an
		/// empty string.
		/// </summary>
		private string[] receivedFileNames = new string[1];

		/// <summary>
		/// Temp file holding secured data until ProcessEndFile decodes it; empty when data is
		/// written directly.
		/// </summary>
		private string tempReceiveFile = "";

		private string fileDescription = "";

		private string sendFileName = "";

		private string virtualFileName = "";

		/// <summary>
		/// Number of data packets received since the last credit packet.
		/// </summary>
		private int dataPacketCount = 0;

		private int maxRecordSize = 0;

		private int recordCount = 0;

		private int restartPosition = 0;

		private int recordFormat = 0;

		private long bytesSent = 0L;

		private long bytesReceived = 0L;

		private StreamWrapper outputStream = null;

		private CertStoreSettings recipientCertificate = null;

		private CertStoreSettings rolloverCertificate = null;

		private CertStoreSettings receiptCertificate = null;

		private CertStoreSettings signingCertificate = null;

		private CertStoreSettings authenticationCertificate = null;

		private CertStoreSettings encryptionCertificate = null;

		private CertStoreSettings signerCertificate = null;

		private CertStoreSettings receiptVerificationCertificate = null;

		private CertStoreSettings partnerAuthCertificate = null;

		private CertStoreSettings secondEncryptionCertificate = null;

		private CertStoreSettings secondSignerCertificate = null;

		private FlexibleDate sendingDate = null;

		private string sendingFileDateTime = "";

		private FileHeader outgoingHeader = new FileHeader();

		private FileHeader incomingHeader = new FileHeader();

		private SessionParameters localParameters = new SessionParameters();

		private SessionParameters remoteParameters = new SessionParameters();

		private TransferRecord outgoingReceipt = new TransferRecord();

		private TransferRecord incomingReceipt = new TransferRecord();

		private ReasonRecord endSessionReason = new ReasonRecord();

		private ItemList extraItems = new ItemList();

		private string expectedSsid = "";

		private string expectedPassword = "";

		/// <summary>
		/// Progress code set by TracePacket, ToggleDirection and refusals; 0 after reset.
		/// </summary>
		private int transferState = 0;

		private int exchangeCertStoreType = 8;

		private string exchangeCertSubject = "*";

		private string receivedFileNameFormat = "%VirtualFileName%";

		private bool retryRequested = false;

		private string answerReasonCode = "";

		private string answerReasonText = "";

		private bool allowRetry = false;

		private int fileHashAlgorithm = 1;

		private EventListener listener = null;

		/// <summary>
		/// Set once when the type loads, and true when FileHandle.ri() returns '/'. It selects
		/// case-sensitive path comparison in ResolveReceivedFilePath.
		/// </summary>
		private static bool isUnixPathSeparator = '/' == FileHandle.ri();
	}
}
