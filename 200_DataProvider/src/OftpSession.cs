/*
 * Runs one side of an Odette file-transfer session over a socket. Incoming bytes enter through
 * ReceiveData, which assembles length-prefixed packets and hands each one to
 * HandleIncomingCommand. Host-driven work enters through DoAction and runs while holding the
 * monitor on base.P. Outgoing files come from an upload stream, a byte array or a path;
 * EncodeStream optionally signs, compresses and encrypts them through temporary files, and
 * SendFileData cuts the result into "D" packets of subrecords. Incoming data flows through
 * WriteReceivedData into a file or download stream, and DecodeFile undoes the envelope in reverse
 * order. Every packet sent or received passes TracePacket, which advances protocolState and flips
 * the speaking side whenever command 82 appears.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace DataProvider {

	internal sealed class OftpSession : ConnectionHandler {
		#region Constant and Field Declarations

		/// <summary>
		/// Same object the base receives as owner; every host callback, date format and logging
		/// switch goes through it, and many methods call it without a null check.
		/// </summary>
		private OftpSessionSettings settings = null;
		/// <summary>
		/// Holds the whole packet currently being assembled or handled, 4-byte header included, so
		/// its command byte is always at index 4. ReceiveData replaces it with a new array sized
		/// from the header length.
		/// </summary>
		private byte[] packet = ByteConstants.DefaultKey;
		/// <summary>
		/// Collects the 4 header bytes of the next packet; ReceiveData reads the packet length from
		/// bytes 1 to 3 once all four are present.
		/// </summary>
		private byte[] header = new byte[0x4];
		/// <summary>
		/// Nonce sent, encrypted, in the "A" reply to command 0x4A; a later 0x53 packet must carry
		/// these same 20 bytes or authentication fails.
		/// </summary>
		private byte[] challenge = ByteConstants.DefaultKey;
		private int packetOffset = 0;
		private int headerOffset = 0;
		/// <summary>
		/// 0 while header bytes are being collected, 1 while the body of packet is being filled.
		/// </summary>
		private int readState = 0;
		/// <summary>
		/// Saved and restored by DoActionLocked, so a nested DoAction call leaves the outer
		/// action's value in place when it returns.
		/// </summary>
		private int currentAction = 0;
		private int encryptionAlgorithm = 0;
		private int receiptHashAlgorithm = 0;
		/// <summary>
		/// 1 or 3 turns on encryption, 2 or 3 turns on signing, and any nonzero value enables the
		/// envelope; all of this applies only when protocolVersion is at least 3.
		/// </summary>
		private int securityLevel = 0;
		/// <summary>
		/// Most branches compare this value with 3 (full feature set) or with 2 (older date
		/// handling and no NERP packets).
		/// </summary>
		private int protocolVersion = 3;

		private bool compress = false;
		private bool overwrite = false;
		private bool transferActive = false;
		private bool receiptPending = false;
		private bool signedReceipt = false;
		/// <summary>
		/// Flipped by ChangeDirection each time a command 82 packet passes TracePacket, in either
		/// direction; several sends happen only on the speaking side.
		/// </summary>
		private bool isSpeaker = false;
		/// <summary>
		/// Set by ProcessStartFile; action 6 clears it after sending end-session 99, and
		/// ProcessData stops writing once it is false.
		/// </summary>
		private bool receivingFile = false;
		/// <summary>
		/// Set by action 7 for the length of a send; action 6 clears it, and SendFileData checks it
		/// before every subrecord.
		/// </summary>
		private bool sendActive = false;
		/// <summary>
		/// Starts true; CompleteReceivedFile resets it to true and lets the host overwrite it
		/// through a one-element array before the answer is sent.
		/// </summary>
		private bool fileAccepted = true;
		private bool receiptRequested = true;
		private bool transferCompleted = false;

		/// <summary>
		/// encodedFilePath receives the ".processed" path from store-and-forward encoding;
		/// preparedFilePath names the last intermediate file of a live send, and SendFileData
		/// deletes it afterward.
		/// </summary>
		private string encodedFilePath = "";
		private string preparedFilePath = "";
		private string originatorId = "";
		private string remoteIdentity = "";
		private string tempPath = "";
		private string downloadDirectory = ".";

		/// <summary>
		/// Created with exactly one element and never replaced in this class, so index 0 always
		/// exists; the host may change that element through RequestHostFileCheck.
		/// </summary>
		private string[] localFiles = new string[0x1];
		/// <summary>
		/// Non-empty only while an enveloped, non-routed file is received into a temporary path
		/// that CompleteReceivedFile later decodes into localFiles[0].
		/// </summary>
		private string tempReceivePath = "";
		private string fileDescription = "";
		private string sendFilePath = "";
		private string virtualFileName = "";

		/// <summary>
		/// Counts data packets received since the last credit packet; ProcessData resets it once it
		/// reaches the credit count.
		/// </summary>
		private int receivedCreditCount = 0;
		private int maxRecordSize = 0;
		/// <summary>
		/// Outgoing, it counts finished records in SendFileData; incoming, it counts subrecords for
		/// record formats 2 and 3. It is written into the 84 packet.
		/// </summary>
		private int recordCount = 0;
		private int restartPosition = 0;
		private int recordFormat = 0x0;

		private long bytesSent = 0;
		private long bytesReceived = 0;

		private StreamWrapper outputStream = null;
		private CertStoreSettings recipientCertificate = null;
		private CertStoreSettings signerCertificate = null;
		private CertStoreSettings receiptCertificate = null;
		private CertStoreSettings authenticationCertificate = null;
		private CertStoreSettings secondRecipientCertificate = null;
		private CertStoreSettings secondSignerCertificate = null;

		/// <summary>
		/// Per-slot certificate parts filled through SetEndpointSlot and the SetSlot methods. A
		/// null tag marks a slot as unset, which makes CreateEndpoint fall back to settings for
		/// that index.
		/// </summary>
		private string certTag2 = null;
		private int certCode2 = 0;
		private string certData2 = null;
		private string certMeta2 = null;
		private string certTag10 = null;
		private int certCode10 = 0;
		private string certData10 = null;
		private string certMeta10 = null;
		private string certTag4 = null;
		private int certCode4 = 0;
		private string certData4 = null;
		private string certMeta4 = null;
		private string certTag3 = null;
		private int certCode3 = 0;
		private string certData3 = null;
		private string certMeta3 = null;
		private string certTag1 = null;
		private int certCode1 = 0;
		private string certData1 = null;
		private string certMeta1 = null;
		/// <summary>
		/// Selects which slot fields the SetSlot methods write; 0 writes slots 1 to 4 at once and
		/// clears slot 10.
		/// </summary>
		private int endpointSlot = 0;
		private FlexibleDate sendingDateTime = null;

		private string sendingFileDateTime = "";

		private FileHeader outgoingHeader = new FileHeader();
		private FileHeader incomingHeader = new FileHeader();

		private SessionParameters localParams = new SessionParameters();
		private SessionParameters remoteParams = new SessionParameters();

		private TransferRecord outgoingRecord = new TransferRecord();
		private TransferRecord incomingRecord = new TransferRecord();

		private ReasonRecord reasonRecord = new ReasonRecord();

		/// <summary>
		/// Copied from the peer's start-session record and handed to the host in
		/// RequestHostAuthentication.
		/// </summary>
		string remoteSsid = "";
		string remotePassword = "";
		/// <summary>
		/// Filled while a start-file request is being decided; a non-empty code makes
		/// ProcessStartFile answer with command 51 instead of 50.
		/// </summary>
		string answerReasonCode = "";
		string answerReasonText = "";

		private bool answerAccepted = false;
		private bool deliveryFailed = false;

		/// <summary>
		/// 0, 1 or 2 select SHA1, SHA256 or SHA512 for the signature that EncodeStream creates; the
		/// setter rejects any other value.
		/// </summary>
		private int fileHashAlgorithm = 0x1;
		/// <summary>
		/// Set by TracePacket from each packet's command and reset to 2 by ChangeDirection and by
		/// some answers; a value of 2 on the speaking side is what IsSessionReady checks.
		/// </summary>
		private int protocolState = 0x0;

		/// <summary>
		/// SendFileData reads from uploadStream first, then from uploadData, and only then opens
		/// sendFilePath.
		/// </summary>
		private StreamWrapper uploadStream = null;

		private byte[] uploadData = null;

		/// <summary>
		/// When set, incoming data is decoded straight into this stream instead of a local file.
		/// </summary>
		private StreamWrapper downloadStream = null;

		private byte[] downloadData = ByteConstants.DefaultKey;

		private string reservedText1 = "";
		private string reservedText2 = "";

		private int reservedValue = 0;

		private string virtualFileId = null;

		#endregion

		/// <summary>
		/// The settings owner goes to the base and is also kept typed here; ResetSessionState then
		/// clears the send-side file fields.
		/// </summary>
		internal OftpSession(OftpSessionSettings owner, Socket socket, object context, string id) :
				base(owner, socket, context, id) {

			settings = owner;

			vp(4);
			vf(3305);

			this.ResetSessionState();
		}

		/// <summary>
		/// The stream stored here becomes the first choice of input for SendFileData, and
		/// GetSendSizeInKilobytes sizes it through RemainingLength.
		/// </summary>
		public override void DispatchRequest(StreamWrapper stream) {
			uploadStream = stream;
		}

		public FileHeader GetIncomingHeader() {

			FileHeader result = incomingHeader;

			return result;
		}

		public SessionParameters GetConnectionInfo() {

			SessionParameters result = localParams;

			return result;
		}

		public SessionParameters GetPeerConnectionInfo() {

			SessionParameters result = remoteParams;

			return result;
		}

		public int GetEndpointSlot() {
			int result = endpointSlot;
			return result;
		}

		public void SetEndpointSlot(int slot) {
			endpointSlot = slot;
		}

		/// <summary>
		/// Builds a certificate from this session's slot fields when that slot's tag is set;
		/// indexes 0 and 1 both read slot 1. Any other index, for example 5, builds nothing.
		/// </summary>
		public CertStoreSettings CreateEndpoint(int index) {

			CertStoreSettings certificate = null;

			switch (index) {
				case 0:
					if (certTag1 != null) {
						certificate = new CertStoreSettings(certCode1, certTag1,
							certData1, certMeta1);
					}
					break;
				case 1:
					if (certTag1 != null) {
						certificate = new CertStoreSettings(certCode1, certTag1,
							certData1, certMeta1);
					}
					break;
				case 2:
					if (certTag2 != null) {
						certificate = new CertStoreSettings(certCode2, certTag2,
							certData2, certMeta2);
					}
					break;
				case 3:
					if (certTag3 != null) {
						certificate = new CertStoreSettings(certCode3, certTag3,
							certData3, certMeta3);
					}
					break;
				case 4:
					if (certTag4 != null) {
						certificate = new CertStoreSettings(certCode4, certTag4,
							certData4, certMeta4);
					}
					break;
				case 10:
					if (certTag10 != null) {
						certificate = new CertStoreSettings(certCode10, certTag10,
							certData10, certMeta10);
					}
					break;
			}

			// A certificate built locally is passed to settings.VerifyCertificate; an unset slot
			// falls back to settings.GetCertificateByIndex. With no settings, the result is
			// whatever the switch built, possibly null.
			if (settings != null) {

				if (certificate == null) {
					certificate = settings.GetCertificateByIndex(index);
				}
				else {
					settings.VerifyCertificate(certificate);
				}
			}

			return certificate;
		}

		/// <summary>
		/// Example: after SetEndpointSlot(0), SetSlotTag("x") gives slots 1 to 4 the tag "x" and
		/// nulls slot 10, so CreateEndpoint(10) then falls back to settings. A slot number outside
		/// the switch writes nothing.
		/// </summary>
		public void SetSlotTag(string value) {

			switch (endpointSlot) {
				case 0:
					certTag1 =
						 certTag2 =
						  certTag3 =
						   certTag4 = value;
					certTag10 = null;
					break;
				case 1:
					certTag1 = value;
					break;
				case 2:
					certTag2 = value;
					break;
				case 3:
					certTag3 = value;
					break;
				case 4:
					certTag4 = value;
					break;
				case 10:
					certTag10 = value;
					break;
			}
		}

		/// <summary>
		/// Same slot rules as SetSlotTag; slot 0 resets slot 10's code to 0.
		/// </summary>
		public void SetSlotCode(int value) {

			switch (endpointSlot) {
				case 0:
					certCode1 =
						 certCode2 =
						  certCode3 =
						   certCode4 = value;
					certCode10 = 0;
					break;
				case 1:
					certCode1 = value;
					break;
				case 2:
					certCode2 = value;
					break;
				case 3:
					certCode3 = value;
					break;
				case 4:
					certCode4 = value;
					break;
				case 10:
					certCode10 = value;
					break;
			}
		}

		/// <summary>
		/// Same slot rules as SetSlotTag; slot 0 nulls slot 10's data.
		/// </summary>
		public void SetSlotData(string value) {

			switch (endpointSlot) {
				case 0:
					certData1 =
						 certData2 =
						  certData3 =
						   certData4 = value;
					certData10 = null;
					break;
				case 1:
					certData1 = value;
					break;
				case 2:
					certData2 = value;
					break;
				case 3:
					certData3 = value;
					break;
				case 4:
					certData4 = value;
					break;
				case 10:
					certData10 = value;
					break;
			}
		}

		/// <summary>
		/// Same slot rules as SetSlotTag; slot 0 nulls slot 10's meta value.
		/// </summary>
		public void SetSlotMeta(string value) {

			switch (endpointSlot) {
				case 0:
					certMeta1 =
						 certMeta2 =
						  certMeta3 =
						   certMeta4 = value;
					certMeta10 = null;
					break;
				case 1:
					certMeta1 = value;
					break;
				case 2:
					certMeta2 = value;
					break;
				case 3:
					certMeta3 = value;
					break;
				case 4:
					certMeta4 = value;
					break;
				case 10:
					certMeta10 = value;
					break;
			}
		}

		/// <summary>
		/// Accepts 0 to 2 only; PrepareOutgoingHeader combines this value with encryptionAlgorithm
		/// to choose the cipher suite.
		/// </summary>
		public void SetReceiptHashAlgorithm(int algorithm) {

			if (algorithm < 0 || algorithm > 2) {
				throw new ArchiveException(682,
					"Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
			}
			else {
				receiptHashAlgorithm = algorithm;
			}
		}

		public int GetFileHashAlgorithm() {
			int result = fileHashAlgorithm;
			return result;
		}

		public void SetFileHashAlgorithm(int algorithm) {

			if (algorithm < 0 || algorithm > 2) {
				throw new ArchiveException(682,
					"Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
			}
			else {
				fileHashAlgorithm = algorithm;
			}
		}

		/// <summary>
		/// Any value outside 0 to 2 yields an empty name; SetFileHashAlgorithm keeps
		/// fileHashAlgorithm inside that range.
		/// </summary>
		private string GetHashAlgorithmName(int algorithm) {

			string name;

			if (algorithm == 0) {
				name = "SHA1";
			}
			else if (algorithm == 1) {
				name = "SHA256";
			}
			else if (algorithm == 2) {
				name = "SHA512";
			}
			else {
				name = "";
			}

			return name;
		}

		public string GetName() {
			string result = fileDescription;
			return result;
		}

		public void SetFileDescription(string description) {
			fileDescription = description;
		}

		/// <summary>
		/// True only on the speaking side with protocolState 2. TracePacket sets 2 after an
		/// outgoing 0x58, and ChangeDirection or an answer resets it to 2 after a file exchange
		/// ends.
		/// </summary>
		public override bool IsSessionReady() {

			bool result =
				( isSpeaker && protocolState == 2 );
			return result;
		}

		public bool IsReceiptRequested() {

			bool result = receiptRequested;
			return result;
		}

		public void SetReceiptRequested(bool requested) {

			receiptRequested = requested;
		}

		public bool IsAnswerAccepted() {

			bool result = answerAccepted;
			return result;
		}

		public void SetAnswerAccepted(bool accepted) {

			answerAccepted = accepted;
		}

		public bool IsDeliveryFailed() {

			bool result = deliveryFailed;
			return result;
		}

		public void SetDeliveryFailed(bool failed) {

			deliveryFailed = failed;
		}

		public void SendReadyPacket() {

			SendCommand(82);
		}

		public bool IsSecureConnection() {

			bool result = localParams.HasExtendedFlag();
			return result;
		}

		public void SetConnectionSecure(bool secure) {

			localParams.SetExtendedFlag(secure);
		}

		public string GetConnectionSsid() {

			string result = localParams.GetRemotePassword();
			return result;
		}

		public void SetConnectionSsid(string ssid) {

			localParams.SetRemotePassword(ssid);
		}

		public string GetRemoteIdentity() {

			string result = remoteIdentity;
			return result;
		}

		public void SetRemoteIdentity(string identity) {

			remoteIdentity = identity;
		}

		public string GetConnectionPassword() {

			string result = localParams.GetRemoteSsid();
			return result;
		}

		public void SetConnectionPassword(string password) {

			localParams.SetRemoteSsid(password);
		}

		public string GetTempPath() {

			string result = tempPath;
			return result;
		}

		public void SetTempPath(string path) {
			tempPath = path;
		}

		public void SetOriginatorId(string id) {
			originatorId = id;
		}

		public int GetCreditCount() {

			int result = localParams.GetCredit();
			return result;
		}

		public void SetCreditCount(int count) {

			localParams.SetCredit(count);
		}

		/// <summary>
		/// Depends only on whether mO() returns something other than 3; FinishSession uses it to
		/// decide whether to call mc().
		/// </summary>
		public bool IsNotProtocolVersion3() {

			bool result =
				( mO() != 3 );

			return result;
		}

		public int GetProtocolVersion() {

			int result = protocolVersion;
			return result;
		}

		/// <summary>
		/// Keeps the field and localParams in step, so the next 88 start-session record carries the
		/// same level.
		/// </summary>
		public void SetProtocolVersion(int version) {

			protocolVersion = version;
			localParams.SetProtocolLevel(version);
		}

		/// <summary>
		/// Returns an empty string when no sending date is set. The output format is whatever
		/// settings.Stop() returns.
		/// </summary>
		public string FormatSendingDateTime() {

			string text, result;

			if (sendingDateTime == null) {

				result = "";
			}
			else if (protocolVersion < 2) {

				// Below version 2 the date is first written as "MM/dd/yyyy HH:mm:ss" and parsed
				// back leniently, so any part finer than whole seconds is dropped before
				// formatting.
				text = sendingDateTime.Format(
					"MM/dd/yyyy HH:mm:ss");

				result =
					new FlexibleDate(FlexibleDate.ParseDateLenient(text, false)).Format(
						settings.Stop());
			}
			else {
				result =
					sendingDateTime.Format(
						settings.Stop());
			}

			return result;
		}

		/// <summary>
		/// Values outside 0 to 3 become 0; for example, 7 is stored as 0 and later reported as "U".
		/// </summary>
		public void SetRecordFormat(int format) {

			if (format < 0 || format > 3) {
				format = 0;
			}

			recordFormat = format;
		}

		public void SetFileOverwrite(bool include) {

			outgoingRecord.SetIncludeCreator(include);
			incomingRecord.SetIncludeCreator(include);
		}

		/// <summary>
		/// localFiles always has one element, so this returns the path chosen for the last incoming
		/// file, or "" if none was set.
		/// </summary>
		public string GetFirstFileName() {

			string result =
				( localFiles.Length > 0 ) ?
				localFiles[0] : "";

			return result;
		}

		public string GetVirtualFileId() {

			string result =
				virtualFileId;

			return result;
		}

		public void SetVirtualFileId(string id) {

			virtualFileId =
				id;
		}

		/// <summary>
		/// A nonzero value here makes action 4 send a 78 (negative) record instead of 69.
		/// </summary>
		public int GetOutgoingRecordNumber() {

			int result =
				outgoingRecord.GetReasonCode();

			return result;
		}

		public void SetOutgoingRecordNumber(int number) {

			if( outgoingRecord != null ) {

				outgoingRecord.SetReasonCode(number);
			}
		}

		public string GetOutgoingFileName() {

			string result =
				outgoingRecord.GetReasonText();

			return result;
		}

		public void SetOutgoingFileName(string fileName) {

			if( outgoingRecord != null ) {

				outgoingRecord.SetReasonText(fileName);
			}
		}

		/// <summary>
		/// Clears only the send-side file identity and dates; transfer flags, counters and
		/// certificates stay as they are.
		/// </summary>
		public override void ResetSessionState() {

			sendFilePath = virtualFileName = "";
			sendingDateTime = null;
			sendingFileDateTime = "";
		}

		/// <summary>
		/// Routes an abort through action 6, which interrupts whichever transfer is active.
		/// </summary>
		internal override void HandleProtocolAbort() {
			DoAction(6);
		}

		/// <summary>
		/// A bare key reads a setting as a string, and a key with a value writes it; any key not
		/// listed here goes to the base. Example: "RestartPosition=12" stores 12, and a bare
		/// "RestartPosition" then returns "12".
		/// </summary>
		protected internal override string ProcessHeaderField(ConfigEntry entry) {

			string result = "";
			string value;
			StreamWrapper stream;

			if (entry.KeyIs("SFIDFormat")) {

				if (entry.IsBareKey()) {

					// Record format 0 to 3 reads back as U, T, F or V; the default case is
					// unreachable while SetRecordFormat keeps the range.
					switch (recordFormat) {
						case 0 :
							result = "U";
							break;
						case 1 :
							result = "T";
							break;
						case 2 :
							result = "F";
							break;
						case 3 :
							result = "V";
							break;
						default :
							result = "";
							break;
					}
				}
				else {

					value =
						entry.GetValue();

					// An unknown letter leaves recordFormat unchanged.
					if (value.Equals("U")) {
						SetRecordFormat(0);
					}
					else if (value.Equals("T")) {
						SetRecordFormat(1);
					}
					else if (value.Equals("V")) {
						SetRecordFormat(3);
					}
					else if (value.Equals("F")) {
						SetRecordFormat(2);
					}
				}
			}
			else if (entry.KeyIs("RestartSupported")) {

				if (entry.IsBareKey()) {
					result =
						localParams.GetFlagOne();
				}
				else {

					localParams.SetFlagOne(
						entry.GetValue());
				}
			}
			else if (entry.KeyIs("RestartPosition")) {

				if (entry.IsBareKey()) {

					result =
						restartPosition + "";
				}
				else {

					restartPosition =
						entry.GetInt();
				}
			}
			else if (entry.KeyIs("MaxRecordSize")) {

				if (entry.IsBareKey()) {
					result =
						maxRecordSize + "";
				}
				else {

					maxRecordSize =
						entry.GetInt();
				}
			}
			else if (entry.KeyIs("RecordCount")) {

				if (entry.IsBareKey()) {
					result =
						recordCount + "";
				}
				else {

					recordCount =
						entry.GetInt();
				}
			}
			else if (entry.KeyIs("CreditCount")) {

				if (entry.IsBareKey()) {

					result =
						GetCreditCount() + "";
				}
				else {

					SetCreditCount(
						entry.GetInt());
				}
			}
			else if (entry.KeyIs("FileDescription")) {

				if (entry.IsBareKey()) {

					result =
						fileDescription;
				}
				else {

					fileDescription =
						entry.GetRawValue();
				}
			}
			else if (entry.KeyIs("TempPath")) {

				if (entry.IsBareKey()) {

					result =
						tempPath;
				}
				else {

					tempPath =
						entry.GetRawValue();
				}
			}
			else if (entry.KeyIs("EncodeFile")) {

				// Encodes the named file in store-and-forward mode and returns the ".processed"
				// path that EncodeStream leaves in encodedFilePath. Any failure is rethrown as
				// error 679.
				if (!entry.IsBareKey()) {

					value =
						entry.GetRawValue();

					stream = null;

					try {
						stream = new FileReadStream(value);

						EncodeStream(
							stream, value, true);
					}
					catch (Exception ex) {

						throw new ArchiveException (679,
							"Error encoding file: " + ArchiveException.A(ex));
					}
					finally {
						// Close errors are ignored here so that the encoding error, if any, is the
						// one that propagates.
						if (stream != null) {
							try {
								stream.CloseStream();
							}
							catch (Exception) {
							}
							stream = null;
						}
					}

					result = encodedFilePath;
				}
			}
			else if (entry.KeyIs("DecodeFile")) {

				if (!entry.IsBareKey()) {

					value =
						entry.GetRawValue();

					// Decodes the file in place, using the same path as both source and target.
					result = DecodeFile(value, value);
				}
			}
			else if (entry.KeyIs("ConnectionType")) {

				if (entry.IsBareKey()) {

					result =
						localParams.GetCapabilityCode() + "";
				}
				else {
					localParams.SetCapabilityCode(entry.GetInt());
				}
			}
			else if (entry.KeyIs("SendingFileDateTime")) {

				if (entry.IsBareKey()) {
					result =
						sendingFileDateTime;
				}
				else {

					sendingFileDateTime =
						entry.GetValue();
				}
			}
			else if (entry.KeyIs("ReceivedFileDateTime")
				&& entry.IsBareKey()) {

				// Read-only: the date and time of the last incoming header, joined with no
				// separator. A value given for this key falls through to the base.
				result =
					incomingHeader.GetVirtualFileDate() +
						incomingHeader.GetVirtualFileTime();
			}
			else {

				result = base.ProcessHeaderField(entry);
			}

			return result;
		}

		public void DoAction(int action) { DoActionLocked(action); }

		/// <summary>
		/// Runs a host action while holding the monitor on base.P; Monitor.Enter is reentrant, so
		/// the nested DoAction calls in cases 2 and 4 run on the same thread without blocking.
		/// </summary>
		private void DoActionLocked(int action) {

			object lockObject = null;
			int previousAction = currentAction;
			bool locked = false;

			try	{

				System.Threading.Monitor.Enter
					(lockObject = base.P, ref locked);

				// Action 0 goes straight to HandleProtocolAbort, which re-enters with action 6
				// under the same lock.
				if (action == 0) {

					HandleProtocolAbort();

					return;
				}

				fQ();

				// Once fQ() has run, a false Sb() ends the action without changing currentAction.
				if (!Sb()) {
					return;
				}

				currentAction = action;

				try {

					switch (action) {
						// Action 5 sends the 22 greeting packet.
						case 5:
							SendCommand(22);
							break;
						// Action 2 sends the start-file header and then branches on the command
						// byte of the packet currently held in packet, because SendCommand never
						// changes that array.
						case 2:
							PrepareOutgoingHeader();
							SendCommand(72);

							switch (packet[4]) {
								case 0x32:
									ProcessStartFileAccepted();
									SendFileData();
									break;
								case 0x33:
									ProcessStartFileRejected();
									DoAction(2);
									break;
								default:
									HandleIncomingCommand();
									break;
							}
							break;
						// Action 3: the speaking side hands over with 82. transferActive stays set
						// only when Sb() is true and the held packet is not an 82.
						case 3:
							if (isSpeaker) {
								SendCommand(82);
							}

							if (!( Sb() && packet[4] != 82 )) {

								transferActive = false;
							}
							break;
						// Action 4 waits, calling fy(), until this side speaks; it then sends 78
						// when a reason code is set in outgoingRecord and 69 otherwise.
						case 4:
							while (!isSpeaker) {
								fy();
							}

							if (outgoingRecord.GetReasonCode() != 0) {
								SendCommand(78);
							} else {
								SendCommand(69);
							}

							// When settings.GetKeyData() is set, the sent receipt is reported to
							// the host with direction 1 (outgoing).
							if (settings != null
								&& settings.GetKeyData()) {

								string[] payloads = new string[]
									{outgoingRecord.GetPayloadText()};

								NotifyFileStatus(
									outgoingRecord.GetVirtualFileName(),
									outgoingRecord.FormatDateTime(settings.Stop()),
									outgoingRecord.GetDestination(),
									outgoingRecord.GetOriginator(),
									outgoingRecord.GetCreator(),
									outgoingRecord.GetReasonCode(),
									outgoingRecord.GetReasonText(),
									payloads,
									outgoingRecord.GetAuxiliaryPayloadText(), 1);
							}
							break;
						// Action 6: a receiving session sends end-session reason 99 "Server
						// interrupt."; a sending session only clears sendActive, which
						// SendFileData and action 7 then notice.
						case 6:
							if (receivingFile) {
								SendEndSession(99, "Server interrupt.");
								receivingFile = false;
							}
							else if (sendActive) {
								sendActive = false;
							}
							break;

						case 7:

							// Action 7 marks the send as active before the header goes out, so an
							// interrupt arriving while the code waits below can clear it.
							sendActive = true;

							PrepareOutgoingHeader();
							SendCommand(72);

							try	{
								// Calls fy() until this side speaks with protocolState 2. If
								// action 6 cleared sendActive in the meantime, the send ends with
								// error 671; the finally block always clears the flag.
								while (!IsSessionReady()) {
									fy();
								}

								if (!sendActive) {
									throw new ArchiveException(671,
										"Unspecified OFTP protocol error. " +
											"(Server interrupt.)");
								}
							}
							finally	{
								sendActive = false;
							}
							break;

						// Action 8: the speaking side sends a 70 end-session record and may
						// disconnect, depending on settings.GetDisconnectAfterEndSession(); the
						// other side sends 82 to hand over.
						case 8:
							if (isSpeaker) {
								SendCommand(70);

								if ( settings != null
									&& settings.GetDisconnectAfterEndSession() ) {
									FinishSession();
								}
							}
							else {
								SendCommand(82);
							}

							break;
					}
				}
				catch (ArchiveException error) {

					// Protocol errors raised by the action are passed to ct instead of
					// propagating, so the steps that follow still run.
					ct(error);
				}

				// After every action, ekk is checked. When its U() is 201, yZ(false, true) runs
				// with its error ignored, and base.H() then runs whenever ekk is set.
				try {
					if (ekk != null) {

						if (ekk.U() == 201) {
							try {
								yZ(false, true);
							}
							catch (ArchiveException) {}
						}

						base.H();
					}
				}
				finally {

					// Restores the action that was current on entry, so nested actions unwind
					// correctly, and calls fV() even if the steps above throw.
					currentAction = previousAction;
					fV();
				}
			}
			finally	{

				if (locked) {
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		/// <summary>
		/// Dispatches one complete incoming packet by its command byte at index 4; a byte not
		/// listed in the switch is ignored.
		/// </summary>
		private void HandleIncomingCommand() {

			int command = packet[4];

			switch (command) {

				case 0x32:
					ProcessStartFileAccepted();
					SendFileData();
					break;

				case 0x33:
					ProcessStartFileRejected();
					break;

				case 0x34:
					ProcessEndFileAccepted();
					break;

				// When Sb() holds, the speaking side sends 70 and the session finishes before
				// ProcessEndFileRejected reports the reason.
				case 0x35:

					transferActive = false;

					if (Sb()) {
						if (isSpeaker) {
							SendCommand(70);
						}
						FinishSession();
					}
					ProcessEndFileRejected();
					break;

				case 0x41:
					ProcessChallenge();
					break;

				case 0x44:
					ProcessData();
					break;

				case 0x45:
					ProcessEndToEndResponse();
					SendCommand(80);
					break;

				case 0x46:
					transferActive = false;
					FinishSession();
					ProcessEndSession();
					break;

				case 0x48:
					ProcessStartFile();
					break;

				// Authentication challenge: a fresh 20-byte nonce is filled by ArrayUtil.bC and
				// encrypted to the session authentication certificate; the request fails with
				// error 671 if that certificate is not set.
				case 0x4A:

					if (authenticationCertificate == null) {
						throw new ArchiveException(671,
							"Authentication failed: " +
								"session authentication certificate is not set.");
					}

					byte[] nonce = new byte[20];
					ArrayUtil.bC(nonce);

					SmimeProcessor2 encryptor = new SmimeProcessor2(new SmimeLogForwarder(this), new object());

					encryptor.SetApplyBase64(false);
					encryptor.cJ("IncludeHeaders=false");
					encryptor.cJ("IncludeInternalHeaders=false");
					encryptor.SetInputBytes(nonce);
					encryptor.GetEncryptionCertificates().Add(authenticationCertificate);

					// 0 selects 3DES and 1 selects AES-CBC-256; any other value keeps the
					// processor's own cipher.
					switch (encryptionAlgorithm) {
						case 0:
							encryptor.SetCipherAlgorithm("3DES");
							break;
						case 1:
							encryptor.SetCipherAlgorithm("AESCBC256");
							break;
					}
					encryptor.Encrypt();

					byte[] encrypted = encryptor.GetOutputBytes();

					// The reply is "A", then the ciphertext length as two bytes, high byte first,
					// then the ciphertext. Example: 300 bytes are written as 1 and 44 (300 >> 8 =
					// 1, 300 & 0xFF = 44).
					PacketBuffer2 reply = new PacketBuffer2(true);
					reply.WriteString("A");
					reply.WriteLowByte(
						(encrypted.Length >> 8) & 0xFF);
					reply.WriteLowByte(
						encrypted.Length & 0xFF);
					reply.WriteBytes(encrypted);

					SendPacket(reply);

					// Stored only after the reply is sent; the 0x53 case compares the peer's
					// answer with these bytes.
					challenge = nonce;
					break;

				case 0x4E:
					ProcessNegativeResponse();
					SendCommand(80);
					break;

				// When the speaking side still wants a receipt, it hands over with 82 so the peer
				// can send one; the transfer is marked completed either way.
				case 0x50:

					if (isSpeaker && receiptRequested) {
						SendCommand(82);
					}

					transferCompleted = true;
					break;

				// After a file is received, the next 82 triggers the receipt: if the host accepted
				// the file, the incoming header is copied into outgoingRecord and action 4 sends
				// 69 or 78.
				case 0x52:

					if (receiptPending) {

						if (fileAccepted) {
							outgoingRecord.CopyFromHeader(incomingHeader);
							DoAction(4);
						}

						receiptPending = false;
					}
					break;

				// The 20 bytes from offset 5 must equal the stored nonce; on a match the 74 ("J")
				// packet is sent, otherwise error 671 is thrown.
				case 0x53:

					byte[] response = StringHelper.yV(packet, 5, 20);

					if (!ByteBuffer.ContentEquals(response, challenge)) {
						throw new ArchiveException(671, "Authentication failed: " +
							"Incorrect response data, " +
								"possible incorrect session authentication certificate.");
					}

					SendCommand(74);
					break;

				// Closes and decodes the received file, then answers with 52, whose Y or N comes
				// from fileAccepted.
				case 0x54:
					CompleteReceivedFile();
					SendCommand(52);
					break;

				case 0x58:

					ProcessStartSession();

					bool compatible;

					// In version 3, unless settings.GetSecureAuthentication() returns 2, the
					// peer's secure flag (1 or 0) must equal that setting. Example: setting 1 with
					// the flag false gives 0 != 1, so end-session 12 is sent.
					if (protocolVersion == 3 && settings.GetSecureAuthentication() != 2) {

						int secure = IsSecureConnection() ? 1 : 0;

						compatible = secure == settings.GetSecureAuthentication();
					}
					else {
						compatible = true;
					}

					if (!compatible) {
						SendEndSession(12, "Secure authentication requirements incompatible");
						break;
					}

					// One-element arrays let the host change the version and the accept decision;
					// the version it returns is adopted before the answer goes out.
					int[] version = new int[] { GetProtocolVersion() };
					bool[] accepted = new bool[] { true };
					int[] reasonCodes = new int[1];
					string[] reasonTexts = new string[] { "" };

					RequestHostAuthentication( remoteSsid, remotePassword, GetProtocolVersion(),
						version, accepted, reasonCodes, reasonTexts );

					SetProtocolVersion(version[0]);

					if (!accepted[0]) {

						SendEndSession( reasonCodes[0], reasonTexts[0] );
					}
					else {

						SendCommand(88);
					}
					break;
			}
		}

		/// <summary>
		/// Called for every 82 packet. After a receipt (state 7), a refused start (9) or a refused
		/// end of file (6 with fileAccepted false), the state returns to 2.
		/// </summary>
		private void ChangeDirection() {

			isSpeaker = !isSpeaker;

			if ( protocolState == 7 ) {

				protocolState = 2;
			}

			// && binds tighter than ||, so state 9 resets on its own, while state 6 resets only
			// when the file was refused.
			if ( protocolState == 6 && !fileAccepted
				|| protocolState == 9 ) {

				protocolState = 2;
			}

			// Tells the host through NotifyHostReady each time this side becomes able to start a
			// new exchange.
			if ( IsSessionReady() ) {

				NotifyHostReady();
			}
		}

		/// <summary>
		/// Compression, signed receipts and all security levels apply only at protocol version 3 or
		/// higher; a lower version turns them off whatever the stored flags say.
		/// </summary>
		private bool IsCompressionEnabled() {

			bool result = (
				compress && protocolVersion >= 3 );

			return result;
		}

		private bool IsSignedReceiptEnabled() {

			bool result = (
				signedReceipt && protocolVersion >= 3 );

			return result;
		}

		/// <summary>
		/// Levels 2 and 3 sign, and levels 1 and 3 encrypt, so level 3 does both.
		/// </summary>
		private bool IsSigningEnabled() {

			bool result =
				( ( securityLevel == 2
					|| securityLevel == 3 )
					&& protocolVersion >= 3 );

			return result;
		}

		private bool IsEncryptionEnabled() {

			bool result =
				( ( securityLevel == 1
					|| securityLevel == 3 )
					&& protocolVersion >= 3 );

			return result;
		}

		private bool IsSecurityEnabled() {

			bool result =
				( securityLevel != 0
					&& protocolVersion >= 3 );

			return result;
		}

		/// <summary>
		/// When routing is allowed, a transfer counts as routed when GetConnectionPassword()
		/// differs from remoteIdentity. Routed transfers skip envelope encoding, decoding and
		/// receipt hashing.
		/// </summary>
		private bool IsRoutedTransfer() {

			bool result;

			if (settings != null
					&& settings.GetAllowRouting()) {
				result =
					!(
						GetConnectionPassword()
						.Equals(GetRemoteIdentity())
					);
			} else {
				result = false;
			}

			return result;
		}

		private bool IsSimplifiedTransferEvent() {

			bool result =
				( settings != null )
					&& settings.GetSimplifyTransferEvent();

			return result;
		}

		/// <summary>
		/// Integer division rounds down, so 1023 bytes give 0; callers add 1. A failure to get the
		/// size is reported with code 688 and gives 0.
		/// </summary>
		private int GetSendSizeInKilobytes() {
			int result;

			if ( uploadStream != null ) {
				try{
					result =
						uploadStream.RemainingLength() / 1024;
				}
				catch (Exception ex) {

					SendMessage(688,
						"Failed to get the size of upload stream." +
							"(" + ArchiveException.A(ex) + ")");

					result = 0;
				}
			}
			else {
				try{
					result =
						(int)
							( new FileHandle(sendFilePath).
								s() / 1024 );
				}
				catch (Exception ex) {

					SendMessage(688,
						"Failed to get the size of sending file." +
							"(" + ArchiveException.A(ex) + ")");

					result = 0;
				}
			}

			return result;
		}

		/// <summary>
		/// Rebuilds the outgoing start-file header from scratch. It puts remoteIdentity in the
		/// originator field and originatorId in the destination field, the reverse of how
		/// ProcessStartFile fills them.
		/// </summary>
		private void PrepareOutgoingHeader() {

			outgoingHeader.Reset();
			outgoingHeader.SetVirtualFileName(virtualFileName);
			outgoingHeader.ReadDateParts(
				sendingDateTime, protocolVersion);
			outgoingHeader.SetOriginator(
				remoteIdentity);
			outgoingHeader.SetDestination(
				originatorId);

			// An enveloped file (secure or compressed) is announced with format code 0; for
			// example, record format 2 with compression goes out as 0.
			outgoingHeader.SetFileFormatCode(
				( IsSecurityEnabled() || IsCompressionEnabled() ) ? 0 : recordFormat);

			outgoingHeader.SetMaximumRecordSize(
				OdetteTextFormatter.ResolveBufferSize(
					recordFormat, IsCompressionEnabled() || IsSecurityEnabled(),
					maxRecordSize));

			// An explicit sending-file date string overrides the date parts taken from
			// sendingDateTime.
			if ( sendingFileDateTime.Length > 0 )
				outgoingHeader.SetDateParts(
					sendingFileDateTime, protocolVersion);

			// Before version 3 only the size and restart position are added; the security,
			// compression, envelope and description fields are written only in version 3.
			if (protocolVersion != 3) {
				outgoingHeader.SetFileSize(
					GetSendSizeInKilobytes() + 1);
				outgoingHeader.SetRestartPosition(
					restartPosition);
			}
			else {
				outgoingHeader.SetFileSize(
					GetSendSizeInKilobytes() + 1);
				outgoingHeader.SetOriginalFileSize(
					GetSendSizeInKilobytes() + 1);
				outgoingHeader.SetRestartPosition(
					restartPosition);
				outgoingHeader.SetSecurityLevel(
					securityLevel);

				if ( IsSecurityEnabled() || IsSignedReceiptEnabled() ) {

					// Cipher suite from algorithm and receipt hash: 3DES with hash 0, 1 or 2 gives
					// 1, 3 or 5; AES gives 2, 4 or 6. Any other algorithm leaves the suite as
					// Reset left it.
					switch (encryptionAlgorithm) {
						case 0 :
							if ( receiptHashAlgorithm == 0 ) {
								outgoingHeader.SetCipherSuite(
									0x1);
							} else if ( receiptHashAlgorithm == 1 ) {
								outgoingHeader.SetCipherSuite(
									0x3);
							} else if ( receiptHashAlgorithm == 2 ) {
								outgoingHeader.SetCipherSuite(
									0x5);
							} else {
								throw new ArchiveException(682,
									"Invalid receipt hash algorithm.");
							}
							break;
						case 1 :
							if ( receiptHashAlgorithm == 0 ) {
								outgoingHeader.SetCipherSuite(
									0x2);
							} else if ( receiptHashAlgorithm == 1 ) {
								outgoingHeader.SetCipherSuite(
									0x4);
							} else if ( receiptHashAlgorithm == 2 ) {
								outgoingHeader.SetCipherSuite(
									0x6);
							} else {
								throw new ArchiveException(682,
									"Invalid receipt hash algorithm.");
							}
							break;
					}
				}
				else {

					outgoingHeader.SetCipherSuite(
						0x0);
				}

				outgoingHeader.SetCompressionAlgorithm(
					IsCompressionEnabled()
						? 0x1 : 0x0);

				// Format 1 is set whenever the data is wrapped for security or compression,
				// matching what EncodeStream produces.
				if ( IsSecurityEnabled() || IsCompressionEnabled() )
				{
					outgoingHeader.SetEnvelopingFormat(
						0x1);
				}
				else
				{
					outgoingHeader.SetEnvelopingFormat(
						0x0);
				}

				outgoingHeader.SetSignedFlag(
					IsSignedReceiptEnabled() ? "Y" : "N");

				outgoingHeader.SetVirtualFileDescription(
					fileDescription);
			}
		}

		/// <summary>
		/// The length header is written first, so both yt and TracePacket receive the final bytes
		/// with the command at index 4.
		/// </summary>
		private void SendPacket(PacketBuffer2 outgoing) {

			outgoing.WriteLengthHeader();
			this.yt(outgoing.GetBuffer(), 1);
			this.TracePacket(1, outgoing.GetBuffer());
		}

		/// <summary>
		/// Routed transfers pass the input through unchanged; all others go through EncodeStream.
		/// </summary>
		private StreamWrapper PrepareSendStream(StreamWrapper input) {

			StreamWrapper result;

			if (IsRoutedTransfer()) {
				result =
					input;
			}
			else {
				result =
					EncodeStream(input, "", false);
			}
			return result;
		}

		/// <summary>
		/// Runs sign, compress, encrypt in that order. Each stage writes basePath plus its suffix,
		/// closes its input, deletes the previous intermediate file and reopens its own output as
		/// the next input. Example: with signing and encryption, ".signed" is deleted once
		/// ".encrypted" exists.
		/// </summary>
		private StreamWrapper EncodeStream(StreamWrapper input, string fileName, bool storeAndForward) {

			string basePath = "";
			string currentPath = "";

			// basePath is set only when an envelope applies; if nothing is enabled, the input
			// comes back as it was.
			if ( IsSecurityEnabled() || IsCompressionEnabled() ) {

				basePath =
					OdetteTextFormatter.CreateTempFilePath(tempPath, fileName, base.P);
			}

			// Signing needs a certificate at index 3, from the slots or from settings, or error
			// 686 is thrown.
			if ( IsSigningEnabled() ) {

				if (CreateEndpoint(3) == null) {
					throw new ArchiveException(686,
						"No certificate was specified.");
				}

				FileWriteStream writer = new FileWriteStream(
					basePath + ".signed");

				SmimeProcessor2 signer = new SmimeProcessor2(new SmimeLogForwarder(this), new object());
				signer.SetHashAlgorithm(GetHashAlgorithmName(fileHashAlgorithm));
				signer.SetApplyBase64(false);
				signer.cJ("IncludeHeaders=false");
				signer.cJ("IncludeInternalHeaders=false");
				signer.SetUseTransferEncoding(false);
				signer.SetSigningCertificate(CreateEndpoint(3));
				signer.SetInputStream(input);
				signer.SetOutputStream(writer);
				signer.Sign();

				// The original input is closed here even when it came from the caller.
				input.CloseStream();
				writer.CloseStream();

				if ( currentPath.Length > 0 ) {
					new FileHandle(currentPath).j();
				}

				currentPath =
					basePath + ".signed";

				input =
					new FileReadStream(currentPath);
			}

			// Copies the data through CompressedDataStream with a 64 KiB buffer into the
			// ".compressed" file.
			if ( IsCompressionEnabled() ) {

				StreamWrapper writer = new FileWriteStream(
					basePath + ".compressed");

				input = new CompressedDataStream(
					input, "", null);

				int read = 0;
				byte[] buffer =
					new byte[64 * 1024];

				while ( ( read = input.ReadInto(
					buffer, 0, buffer.Length ) ) > 0 ) {

					writer.WriteRange( buffer, 0, read );
				}

				input.CloseStream();
				writer.CloseStream();

				if ( currentPath.Length > 0 )
					new FileHandle(currentPath).j();

				currentPath =
					basePath + ".compressed";

				input =
					new FileReadStream(currentPath);
			}

			// At least one of the two recipient certificates must be set, or error 685 is thrown;
			// each certificate that is set is added.
			if ( IsEncryptionEnabled() ) {

				if ( recipientCertificate == null && secondRecipientCertificate == null ) {
					throw new ArchiveException(685,
						"No certificate was specified.");
				}

				FileWriteStream writer = new FileWriteStream(
					basePath + ".encrypted");

				SmimeProcessor2 encryptor = new SmimeProcessor2(new SmimeLogForwarder(this), new object());

				encryptor.SetApplyBase64(false);
				encryptor.cJ("IncludeHeaders=false");
				encryptor.cJ("IncludeInternalHeaders=false");
				encryptor.SetInputStream(input);
				encryptor.SetOutputStream(writer);

				if (recipientCertificate != null) {
					encryptor.GetEncryptionCertificates().Add(recipientCertificate);
				}
				if (secondRecipientCertificate != null) {
					encryptor.GetEncryptionCertificates().Add(secondRecipientCertificate);
				}

				switch (encryptionAlgorithm) {
					case 0:
						encryptor.SetCipherAlgorithm("3DES");
						break;
					case 1:
						encryptor.SetCipherAlgorithm("AESCBC256");
						break;
				}
				encryptor.Encrypt();

				input.CloseStream();
				writer.CloseStream();

				if ( currentPath.Length > 0 ) {
					new FileHandle(currentPath).j();
				}

				currentPath =
					basePath + ".encrypted";

				input =
					new FileReadStream(currentPath);
			}

			// for store-and-forward mode
			if (storeAndForward) {

				input.CloseStream();

				// The final intermediate file is moved beside itself as fileName plus
				// ".processed"; its path is recorded in encodedFilePath, and null is returned
				// because the caller needs only the file.
				FileHandle file = new FileHandle(currentPath);

				SystemUtils.MoveEntry(currentPath,
					Path.Combine(
						file.x(), fileName + ".processed"));

				encodedFilePath = new FileHandle(Path.Combine(file.x(), fileName + ".processed")).rP();

				input =
					null;
			}
			else {
				// A live send records the last intermediate path so SendFileData can report it and
				// delete it afterward.
				preparedFilePath =
					currentPath;
			}

			StreamWrapper result =
				input;

			return result;
		}

		/// <summary>
		/// Streams one file to the peer as "D" packets after the start-file header has been
		/// accepted, reports progress, then sends 84 with the record and byte counts.
		/// </summary>
		private void SendFileData() {

			object lockObject = null;

			bytesSent = 0;

			string dateTime = FormatSendingDateTime();

			NotifyTransferStarted(
				1,
				new string[] { sendFilePath },
				virtualFileName,
				dateTime,
				outgoingHeader.GetDestination(),
				outgoingHeader.GetOriginator());

			StreamWrapper input = uploadStream;

			try	{

				try	{

					// An upload stream set by DispatchRequest comes first, then uploadData, then
					// the file at sendFilePath.
					if ( input == null && uploadData != null) {

						input = new BufferStream(uploadData);
					}
					else if ( input == null && uploadData == null) {

						input = new FileReadStream(sendFilePath);
					}

					// For signed receipts the header cipher is started before encoding and is fed
					// every outgoing chunk below.
					if (IsSignedReceiptEnabled() && !IsRoutedTransfer() ) {

						outgoingHeader.CreateCipher();
					}

					// Cleared so that a routed send, which never sets it, does not delete an
					// intermediate file left from an earlier send.
					preparedFilePath = "";
					input = PrepareSendStream(input);

					string fileName =
						( preparedFilePath.Length > 0 )
							? preparedFilePath
							: sendFilePath;

					int credit = 1;
					int read = 0;
					bytesSent = recordCount = 0;

					// A record size of 0 means stream mode; the buffer is then 4096 bytes and
					// record ends are found from the stream position instead.
					int recordSize =
						OdetteTextFormatter.ResolveBufferSize(
							recordFormat, IsCompressionEnabled() || IsSecurityEnabled(),
							maxRecordSize);

					byte[] buffer =
						new byte[
							( recordSize > 0 )
								? recordSize
								: 4096];

					input = new BufferedStreamWrapper(input);

					PacketBuffer2 dataPacket =
						new PacketBuffer2(true);

					dataPacket.WriteString("D");

					// Each pass reads one record (or one buffer in stream mode) and continues
					// until ReadBuffer returns a negative value.
					while ( ( read = input.ReadBuffer(
						buffer) ) >= 0 ) {

						int offset = 0;

						int maxSize = localParams.GetBufferSize();

						bytesSent +=
							read;

						while ( offset < read ) {

							// An interrupt from action 6 ends the send with an 84 summary of what
							// was sent so far; the finally block still runs.
							if ( !sendActive ) {
								SendCommand(84);
								return;
							}

							// A chunk is at most 63 bytes, because the subrecord header keeps only
							// 6 length bits, and no longer than the space left in the packet after
							// its one header byte. Example: maxSize 256 with 200 bytes written
							// allows 55.
							int chunk = System.Math.Min(
								63, read - offset );

							chunk = System.Math.Min(
								chunk,
									( maxSize - ( dataPacket.GetPayloadLength() + 1 ) ) );

							// With fixed records, the chunk that reaches the end of the buffer
							// ends the record. Example: 100 bytes split as 63 and 37, and only the
							// 37-byte chunk is flagged and counted.
							bool endOfRecord =
								recordSize != 0
									&& offset + chunk >= read;

							if ( endOfRecord ) {
								recordCount++;
							}

							// In stream mode the end flag is set only on the last chunk, and only
							// when GetPosition() on the buffered wrapper is false.
							if ( recordSize == 0 ) {

								endOfRecord =
									offset + chunk >= read
										&& !((BufferedStreamWrapper)input).GetPosition();
							}

							dataPacket.WriteByte(
								MakeSubrecordHeader(endOfRecord, false, chunk));

							if ( IsSignedReceiptEnabled() && !IsRoutedTransfer() ) {

								outgoingHeader.FeedCipher(
									StringHelper.yV(buffer, offset, chunk));
							}

							dataPacket.WriteRange(buffer, offset, chunk);

							offset += chunk;

							// A full packet is sent under the base.P monitor, then a new "D"
							// packet is started.
							if ( dataPacket.GetPayloadLength() >= maxSize ) {

								bool locked = false;

								try	{

									System.Threading.Monitor.Enter
										(lockObject = base.P, ref locked);

									SendPacket(dataPacket);
								}
								finally	{

									if (locked) {
										System.Threading.Monitor.Exit(lockObject);
									}
								}

								// Reported progress leaves out the part of the current buffer not
								// yet packed, so it counts only bytes handed to SendPacket.
								int remaining =
									read - offset;

								NotifyTransferProgress(
									1, fileName, virtualFileName, dateTime,
									outgoingHeader.GetDestination(),
									outgoingHeader.GetOriginator(),
									bytesSent - remaining, ByteConstants.DefaultKey );

								if ( credit == GetCreditCount() ) {
									credit =
										1;
								}
								else {
									credit++;
								}

								dataPacket =
									new PacketBuffer2(true);

								dataPacket.WriteString("D");
							}
						}
					}

					// A payload longer than 1 byte means at least one subrecord follows the "D",
					// so the last partial packet is sent.
					if ( dataPacket.GetPayloadLength() > 1 ) {

						SendPacket(dataPacket);

						NotifyTransferProgress(
							1, fileName, virtualFileName, dateTime,
							outgoingHeader.GetDestination(),
							outgoingHeader.GetOriginator(),
							bytesSent, ByteConstants.DefaultKey );

						if ( credit == GetCreditCount() ) {
							credit =
								1;
						}
						else {
							credit++;
						}
					}
				}
				catch ( Exception ex ) {

					throw new ArchiveException (679,
						"Error sending files specified: " +
							ArchiveException.A(ex));
				}
			}
			finally	{

				// The input is closed and the intermediate file deleted only when settings.fL()
				// returns true; an IOException during this cleanup is ignored.
				if (input != null
					&& settings.fL()) {

					try	{

						input.CloseStream();

						if ( m(preparedFilePath) > 0 ) {

							new FileHandle(preparedFilePath).j();
						}
					}
					catch (IOException) {
					}

					input =
						null;
				}

				if ( IsSignedReceiptEnabled() && !IsRoutedTransfer() ) {

					outgoingHeader.FinishCipher();
				}
			}

			// Completion is reported with reason 0 before the 84 packet goes out.
			NotifyTransferCompleted(
				1, sendFilePath, virtualFileName, dateTime,
				outgoingHeader.GetDestination(),
				outgoingHeader.GetOriginator(),
				0, "",
				bytesSent,
				outgoingHeader.GetSecurityDataText(),
				new bool[] {true});

			SendCommand(84);
		}

		/// <summary>
		/// Bit 7 marks end of record, bit 6 marks compressed, and the low 6 bits hold the length.
		/// Example: an end-of-record chunk of 37 bytes gives 128 + 37 = 165. A length of 64 would
		/// be masked to 0.
		/// </summary>
		private byte MakeSubrecordHeader(bool endOfRecord, bool compressed, int length) {

			int value = 0;
			value +=
				( endOfRecord ? 128 : 0 );
			value +=
				( compressed ? 64 : 0 );
			value +=
				( length & 0x3F );

			byte result =
				(byte) value;

			return result;
		}

		/// <summary>
		/// The reason record is reset after sending, so a later 70 packet does not repeat this
		/// reason.
		/// </summary>
		private void SendEndSession(int reasonCode, string reasonText) {

			PacketBuffer2 outgoing =
				new PacketBuffer2(true);

			reasonRecord.SetReasonCode(reasonCode);
			reasonRecord.SetReasonText(reasonText);
			reasonRecord.WriteRecord(outgoing, protocolVersion);

			SendPacket(outgoing);

			reasonRecord.Reset();
		}

		/// <summary>
		/// Builds and sends one outgoing packet by command code; any failure while building or
		/// sending is rethrown as error 678.
		/// </summary>
		private void SendCommand(int command) {

			PacketBuffer2 outgoing;
			CertStoreSettings envelopeCertificate, notificationCertificate;

			// Rejected before anything is built, so a version below 2 never sends a 78 record.
			if ( command == 78 && protocolVersion < 2 ) {
				throw new ArchiveException( 688,
					"NERPs are unsupported in protocol version 1.2 and 1.3.");
			}

			outgoing =
				new PacketBuffer2(true);

			try	{

				switch (command) {

					case 22:

						outgoing.WriteString( "IODETTE FTP READY " );
						outgoing.WriteBytes( ByteConstants.f );
						outgoing.WriteLengthHeader();

						break;

					case 88:

						localParams.WriteRecord(outgoing);

						break;

					case 72:

						outgoingHeader.WriteRecord(outgoing, protocolVersion);
						break;

					case 82:

						outgoing.WriteString("R");

						break;

					case 67:

						outgoing.WriteString("C");
						outgoing.WriteFixedString("", 2, "Reserved");

						break;

					// "2" followed by a zero numeric field, 17 digits wide in version 3 and 9
					// digits otherwise.
					case 50:

					   if (protocolVersion == 3) {

						   outgoing.WriteString("2");
						   outgoing.WriteNumericField(0L,
							   17, "");
					   }
					   else {

						   outgoing.WriteString("2");
						   outgoing.WriteNumericField(0L,
							   9, "");
					   }

					   break;

					// "3", the reason code, Y or N, and in version 3 a 3-digit text length
					// followed by the text.
					case 51:

						outgoing.WriteString("3");
						outgoing.WriteString( answerReasonCode );

						outgoing.WriteString(
							answerAccepted ? "Y" : "N");

						if ( protocolVersion == 3 ) {

							outgoing.WriteNumericField(
								answerReasonText.Length,
								3, "Answer Reason Length");

							outgoing.WriteString( answerReasonText );
						}

						break;

					case 53:

						outgoing.WriteString("5");
						outgoing.WriteNumericField(
							99, 2, "");

						break;

					// Refusing the file here also returns protocolState to 2.
					case 52:

						outgoing.WriteString("4");
						outgoing.WriteString( fileAccepted ? "Y" : "N" );

						if ( !fileAccepted ) {

							protocolState = 2;
						}

						break;

					// "T" with recordCount and bytesSent, using widths of 17 and 17 digits in
					// version 3 and 9 and 12 otherwise.
					case 84:

						if ( protocolVersion == 3 ) {

						   outgoing.WriteString("T");
						   outgoing.WriteNumericField(
							   recordCount, 17, "");
						   outgoing.WriteNumericField(
							   bytesSent, 17, "Total Sent");
						}
						else {

						   outgoing.WriteString("T");
						   outgoing.WriteNumericField(
							   recordCount, 9, "");
						   outgoing.WriteNumericField(
							   bytesSent, 12, "Total Sent");
						}
						break;

					case 80:

						outgoing.WriteString( "P" );

						break;

					// Uses whatever reason a caller stored in reasonRecord, then clears it.
					case 70:

						reasonRecord.WriteRecord(outgoing, protocolVersion);
						reasonRecord.Reset();

						break;

					// With signed receipts enabled, the certificate at index 4 is passed in to
					// sign the 69 or 78 record.
					case 69:

						envelopeCertificate =
							( IsSignedReceiptEnabled() )
								? CreateEndpoint(4)
								: null;

						outgoingRecord.WriteEnvelope(outgoing, protocolVersion, envelopeCertificate, base.P, IsRoutedTransfer());

						break;

					case 78:

						notificationCertificate =
							( IsSignedReceiptEnabled() )
								? CreateEndpoint(4)
								: null;

						outgoingRecord.WriteNotification(outgoing, protocolVersion, notificationCertificate, base.P, IsRoutedTransfer());

						break;

					case 74:

						outgoing.WriteString( "J" );

						break;
				}

				SendPacket(outgoing);
			}

			catch ( Exception ex ) {
				throw new ArchiveException(678,
					"Error building packet to send: " +
						ArchiveException.A(ex));
			}
		}

		/// <summary>
		/// Calls mc() only below protocol version 3; base.ff() always runs.
		/// </summary>
		private void FinishSession() {

			if ( IsNotProtocolVersion3() ) {

				mc();
			}

			base.ff();
		}

		/// <summary>
		/// Reads the peer's start-session record from offset 4 and adopts its protocol level,
		/// buffer size, first flag and credit for this session.
		/// </summary>
		private void ProcessStartSession() {

			remoteParams.ReadFromBytes(
				packet, 4 );

			SetProtocolVersion(
				remoteParams.GetProtocolLevelCode());

			remoteSsid =
				remoteParams.GetRemoteSsid();

			this.remotePassword =
				remoteParams.GetRemotePassword();

			localParams.SetBufferSize(
				remoteParams.GetBufferSize());
			localParams.SetFlagOne(
				remoteParams.GetFlagOne());

			// A credit above 999, for example 1000, ends the exchange with error 671 before any
			// credit is stored.
			if ( remoteParams.GetCredit() > 999) {
				throw new ArchiveException(671,
					"OFTP protocol error.");
			}

			SetCreditCount(
				remoteParams.GetCredit());

			// The secure-authentication flag is copied only in version 3; the 0x58 handler then
			// checks it against the settings.
			if ( protocolVersion == 3 ) {

				SetConnectionSecure(
					remoteParams.HasExtendedFlag());
			}
		}

		/// <summary>
		/// Reads a length word from bytes 5 and 6 and the encrypted challenge from byte 7, decrypts
		/// it with certificates 1 and 10, and answers "S" with the plain bytes.
		/// </summary>
		private void ProcessChallenge() {

			int length = PacketBuffer2.MakeWord( packet[5], packet[6] );

			byte[] data =
				StringHelper.yV( packet, 7, length );

			SmimeProcessor2 decryptor = new SmimeProcessor2(new SmimeLogForwarder(this), new object());

			try	{
				decryptor.SetInputBytes( data );
				decryptor.SetSigningCertificate( CreateEndpoint(1) );
				decryptor.SetVerificationCertificate( CreateEndpoint(10) );
				decryptor.cJ("parseInternalHeaders=false");

				decryptor.Decrypt();
			}
			catch (Exception ex) {

				// A failed decryption sends end-session 12 and reports error 671 but does not
				// throw, so no "S" reply is sent.
				string message =
					"Authentication failed: " + ArchiveException.A(ex);

				SendEndSession(12, message);
				SendMessage(671, message );

				return;
			}

			PacketBuffer2 reply = new PacketBuffer2(true);
			reply.WriteString("S");
			reply.WriteBytes(decryptor.GetOutputBytes());

			SendPacket(reply);
		}

		/// <summary>
		/// Handles an incoming start-file request: reads the header, picks a local path, asks the
		/// host, then answers with 50 (accept) or 51 (refuse).
		/// </summary>
		private void ProcessStartFile() {

			receivingFile = true;
			receiptPending = false;

			incomingHeader.ReadFromBytes(
				packet, 4, protocolVersion );

			// The sender's originator becomes originatorId and its destination becomes
			// remoteIdentity, so a later receipt header sends these back in reverse.
			originatorId =
				incomingHeader.GetOriginator();
			remoteIdentity =
				incomingHeader.GetDestination();
			recordFormat =
				incomingHeader.GetFileFormatCode();

			// Formats 2 and 3 count records per subrecord in ProcessData, so the counter starts
			// from 0 here.
			if ( recordFormat == 2 || recordFormat == 3 ) {
				recordCount = 0;
			}

			maxRecordSize =
				incomingHeader.GetMaximumRecordSize();

			// In version 3 the envelope settings come from the peer's header; otherwise only the
			// restart position is taken.
			if ( protocolVersion == 3 ) {

				restartPosition =
					incomingHeader.GetRestartPosition();
				securityLevel =
					incomingHeader.GetSecurityLevel();
				compress =
					incomingHeader.GetCompressionAlgorithm() == 1;
				signedReceipt =
					StringHelper.sj(incomingHeader.GetSignedFlag(), "Y");
				fileDescription =
					incomingHeader.GetVirtualFileDescription();
			}
			else {
				restartPosition =
					incomingHeader.GetRestartPosition();
			}

			string localPath = "";

			// A rooted expanded name makes Path.Combine return it as is, so the result is always
			// checked against the directory. Example: "in" with "../x" resolves outside it and
			// throws 671.
			if ( downloadDirectory.Length > 0 ) {

				localPath = Path.Combine(downloadDirectory,
					incomingHeader.ExpandTemplate(virtualFileId));

				if ( !IsInsideDirectory(downloadDirectory, localPath) ) {
					throw new ArchiveException(671,
						"Invalid virtual file name: the local file path is outside the download directory.");
				}
			}

			localFiles[0] = localPath;

			// One-element arrays carry the host's decisions back: accept, local path, overwrite,
			// reason code and reason text.
			bool[] accept = new bool[] {true};
			bool[] overwriteFlag = new bool[] {overwrite};
			int[] reasonCode = new int[1];
			string[] reasonText = new string[] {""};

			RequestHostFileCheck(
				incomingHeader.GetVirtualFileName(),
				incomingHeader.FormatVirtualFileDate(settings.Stop()),
				incomingHeader.GetDestination(),
				incomingHeader.GetOriginator(),
				accept, localFiles, overwriteFlag, reasonCode, reasonText);

			// The receive-side hash is started before any data arrives; ProcessData feeds it every
			// subrecord.
			if ( IsSignedReceiptEnabled() && !IsRoutedTransfer() ) {

				incomingHeader.CreateCipher();
			}

			overwrite = overwriteFlag[0];

			answerReasonCode = "";

			// Checked in order: host refusal (formatted reason, with default text if empty), then
			// a download stream (clears the local path), then an existing file without overwrite
			// (reason 13).
			if (!accept[0]) {

				answerReasonCode =
					OdetteTextFormatter.FormatSequence(reasonCode[0]);
				answerReasonText =
					reasonText[0];

				if ( answerReasonText == null || answerReasonText.Length == 0 ) {

					answerReasonText =
						OdetteTextFormatter.ParseFileErrorCode(answerReasonCode);
				}
			}
			else if ( downloadStream != null ) {

				localFiles[0] = "";
			}
			else if ( !overwriteFlag[0] && new FileHandle(localFiles[0]).H() ) {

				answerReasonCode = 13 + "";
				answerReasonText = "File exists and overwrite is set to false.";
			}

			// Any reason code refuses the file with 51; otherwise the start is reported and 50
			// accepts it, with the credit counter reset.
			if ( answerReasonCode.Length > 0 ) {

				SendCommand(51);
			}
			else {

				NotifyTransferStarted(0, localFiles,
					incomingHeader.GetVirtualFileName(),
					incomingHeader.FormatVirtualFileDate(settings.Stop()),
					incomingHeader.GetDestination(),
					incomingHeader.GetOriginator());

				receivedCreditCount = 0;

				SendCommand(50);
			}
		}

		/// <summary>
		/// Both paths are made absolute, so ".." parts are resolved before comparing.
		/// </summary>
		private static bool IsInsideDirectory(string baseDirectory, string path) {

			string root = Path.GetFullPath(baseDirectory);
			// The trailing separator keeps "/data/in" from matching "/data/inbox/x"; it also means
			// the directory itself does not count as inside.
			if ( !root.EndsWith(Path.DirectorySeparatorChar.ToString()) ) {
				root += Path.DirectorySeparatorChar;
			}

			string full = Path.GetFullPath(path);

			// Case matters only where unixPaths is true; elsewhere paths compare ignoring case.
			return full.StartsWith(root,
				unixPaths ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
		}

		private void ProcessStartFileAccepted() {

			string answer = StringHelper.yi(packet, 5, packet.Length - 5);
		}

		/// <summary>
		/// Parses a refusal: a two-digit reason at 5 and a retry flag at 7 (which sets
		/// deliveryFailed), plus in version 3 a 3-digit length at 8 and text at 11. Every path ends
		/// by throwing error 671.
		/// </summary>
		private void ProcessStartFileRejected() {

			int reason = int.Parse(StringHelper.yi(packet, 5, 2));
			string retry = StringHelper.yi(packet, 7, 1);

			if ( StringHelper.sj(retry, "y") ) {

				deliveryFailed = true;
			}

			// Peer text, when present, replaces the table message, giving for example "13: text".
			if ( protocolVersion == 3 ) {

				int length = int.Parse(StringHelper.yi(packet, 8, 3));

				if ( length > 0 ) {

					string text = ( length > 0 )
						? StringHelper.yi(packet, 11, length)
						: "";

					throw new ArchiveException(671, reason + ": " + text);
				}
			}

			string message = OdetteTextFormatter.GetFileErrorText(reason);

			if ( reason == 13 ) {

				message = "File exists and overwrite is set to false.";
			}

			throw new ArchiveException(671, message);
		}

		/// <summary>
		/// The peer's Y at byte 5, or settings.GetSendCdAfterEfpa(), makes this side hand over with
		/// 82; otherwise it stays ready in state 2.
		/// </summary>
		private void ProcessEndFileAccepted() {

			string changeDirection = StringHelper.yi(packet, 5, 1);

			bool forceChange =
				settings != null && settings.GetSendCdAfterEfpa();

			if ( changeDirection.Equals("Y") || forceChange ) {

				SendCommand(82);
			}
			else {

				protocolState = 2;
			}
		}

		/// <summary>
		/// Parses the receipt envelope from offset 4, adopts its identities and reports it to the
		/// host with direction 0 (incoming).
		/// </summary>
		private void ProcessEndToEndResponse() {

			incomingRecord.ParseEnvelope(packet, 4, protocolVersion);

			SetRemoteIdentity(incomingRecord.GetDestination());
			SetOriginatorId(incomingRecord.GetOriginator());

			string[] payloads = new string[] { incomingRecord.GetPayloadText() };

			NotifyFileStatus(
				incomingRecord.GetVirtualFileName(),
				incomingRecord.FormatDateTime(settings.Stop()),
				incomingRecord.GetDestination(),
				incomingRecord.GetOriginator(),
				incomingRecord.GetCreator(),
				incomingRecord.GetReasonCode(),
				incomingRecord.GetReasonText(),
				payloads,
				incomingRecord.GetAuxiliaryPayloadText(), 0);

			// The payload text gives the expected hash; an empty value skips both checks.
			byte[] expectedHash = StringHelper.A(payloads[0]);
			byte[] signature = incomingRecord.GetAuxiliaryPayload();

			// A hash mismatch and a failed signature check are reported as messages 682 and 683
			// only, so processing continues and the caller still answers with 80.
			if ( expectedHash.Length > 0 && !IsRoutedTransfer() ) {

				if ( !ByteBuffer.ContentEquals(expectedHash, incomingRecord.GetPayload()) ) {

					SendMessage(682, "Invalid hash.");
				}

				try {
					SmimeProcessor2 verifier = new SmimeProcessor2(new SmimeLogForwarder(this), new object());
					verifier.SetApplyBase64(false);
					verifier.SetInputBytes(signature);
					verifier.SetSignerCertificate(receiptCertificate);
					verifier.cJ("parseInternalHeaders=false");
					verifier.Verify();
				}
				catch (Exception ex) {

					SendMessage(683, ArchiveException.A(ex));
				}
			}
		}

		/// <summary>
		/// Same parse, report and checks as ProcessEndToEndResponse, for a negative notification
		/// record.
		/// </summary>
		private void ProcessNegativeResponse() {

			incomingRecord.ParseNotification(packet, 4, protocolVersion);

			SetRemoteIdentity(incomingRecord.GetDestination());
			SetOriginatorId(incomingRecord.GetOriginator());

			string[] payloads = new string[] { incomingRecord.GetPayloadText() };

			NotifyFileStatus(
				incomingRecord.GetVirtualFileName(),
				incomingRecord.FormatDateTime(settings.Stop()),
				incomingRecord.GetDestination(),
				incomingRecord.GetOriginator(),
				incomingRecord.GetCreator(),
				incomingRecord.GetReasonCode(),
				incomingRecord.GetReasonText(),
				payloads,
				incomingRecord.GetAuxiliaryPayloadText(), 0);

			byte[] expectedHash = StringHelper.A(payloads[0]);
			byte[] signature = incomingRecord.GetAuxiliaryPayload();

			if ( expectedHash.Length > 0 && !IsRoutedTransfer() ) {

				if ( !ByteBuffer.ContentEquals(expectedHash, incomingRecord.GetPayload()) ) {

					SendMessage(682, "Invalid hash.");
				}

				try {
					SmimeProcessor2 verifier = new SmimeProcessor2(new SmimeLogForwarder(this), new object());
					verifier.SetApplyBase64(false);
					verifier.SetInputBytes(signature);
					verifier.SetSignerCertificate(receiptCertificate);
					verifier.cJ("parseInternalHeaders=false");
					verifier.Verify();
				}
				catch (Exception ex) {

					SendMessage(683, ArchiveException.A(ex));
				}
			}

			// Outside routing, the notification's reason text is also reported as error 671.
			if ( !IsRoutedTransfer() ) {

				string message = OdetteTextFormatter.GetNotificationText(incomingRecord.GetReasonCode());

				SendMessage(671, message);
			}
		}

		/// <summary>
		/// Turns the two-digit reason at byte 5 into text and reports it with a code chosen by
		/// reason.
		/// </summary>
		private void ProcessEndSession() {

			int reason = int.Parse(StringHelper.yi(packet, 5, 2));
			string message = "";

			switch (reason) {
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

			// Version 3 adds a 3-digit text length at byte 7 and the text from byte 10; the text
			// is appended in parentheses.
			if ( protocolVersion == 3 && packet.Length > 10 ) {

				int length = int.Parse(StringHelper.yi(packet, 7, 3));
				string text = StringHelper.yi(packet, 10, length);

				if ( text.Length > 0 ) {
					message = message + " (" + text + ")";
				}
			}

			// Reasons 3, 4 and 9 get their own codes (675, 677, 201); the other listed reasons use
			// 671, and an unlisted reason is not reported.
			switch (reason) {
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
					SendMessage(671, message);
					break;
				case 3:
					SendMessage(675, message);
					break;
				case 4:
					SendMessage(677, message);
					break;
				case 9:
					SendMessage(201, message);
					break;
			}

			transferActive = false;
		}

		/// <summary>
		/// Example: reason 5 gives "[EFNA:5] " followed by that reason's extended text.
		/// </summary>
		private void ProcessEndFileRejected() {

			int reason = int.Parse(StringHelper.yi(packet, 5, 2));
			string message = "[EFNA:" + reason + "] ";

			message += OdetteTextFormatter.GetExtendedFileErrorText(reason);

			if ( protocolVersion == 3 && packet.Length > 10 ) {

				int length = int.Parse(StringHelper.yi(packet, 7, 3));
				string text = StringHelper.yi(packet, 10, length);

				if ( text.Length > 0 ) {
					message = message + " (" + text + ")";
				}
			}

			SendMessage(671, message);

			transferActive = false;
		}

		/// <summary>
		/// Takes the low 6 bits of the subrecord header byte; for example, 0xA5 (165) gives 37.
		/// </summary>
		private static int GetSubrecordLength(byte[] data) {

			int length = data[0] & 0x3F;

			return length;
		}

		/// <summary>
		/// Writes one "D" packet to the receiving file: subrecords start after the command byte at
		/// index 4, each being one header byte followed by that many data bytes.
		/// </summary>
		private void ProcessData() {

			int offset, length;

			// Data arriving after the file ended completes it once, unless a receipt is already
			// pending.
			if ( !receivingFile ) {

				if ( !receiptPending ) {
					CompleteReceivedFile();
				}
				return;
			}

			// The overwrite check applies only before the first write, while no output stream
			// exists yet.
			if ( outputStream == null && downloadStream == null
				&& !overwrite
				&& localFiles[0].Length > 0
				&& new FileHandle(localFiles[0]).H() ) {

				throw new ArchiveException(681, "Local file exists and overwrite is set to false.");
			}

			// Counts packets, not bytes, against the credit the peer announced.
			receivedCreditCount++;

			offset = 5;

			// receivingFile is checked again per subrecord, because an interrupt can clear it
			// while data is still arriving.
			while ( offset < packet.Length ) {

				if ( !receivingFile ) {

					if ( !receiptPending ) {
						CompleteReceivedFile();
					}
					return;
				}

				length = GetSubrecordLength(StringHelper.yV(packet, offset, 1));
				offset++;

				if ( IsSignedReceiptEnabled() && !IsRoutedTransfer() ) {

					incomingHeader.FeedCipher(StringHelper.yV(packet, offset, length));
				}

				WriteReceivedData(packet, offset, length);

				offset += length;

				// Records are counted only for unenveloped formats 2 and 3, one per subrecord.
				if ( !IsSecurityEnabled() && !IsCompressionEnabled()
					&& ( recordFormat == 2 || recordFormat == 3 ) ) {

					recordCount++;
				}
			}

			// In simplified mode, progress is reported once per packet instead of once per
			// subrecord in WriteReceivedData.
			if ( IsSimplifiedTransferEvent() ) {

				NotifyTransferProgress(0, localFiles[0],
					incomingHeader.GetVirtualFileName(),
					incomingHeader.FormatVirtualFileDate(settings.Stop()),
					incomingHeader.GetDestination(),
					incomingHeader.GetOriginator(),
					bytesReceived, ByteConstants.DefaultKey);
			}

			// Example: with a credit of 5, a "C" credit packet goes out after every fifth data
			// packet and the count starts over.
			if ( receivedCreditCount >= GetCreditCount() ) {

				try {
					PacketBuffer2 credit = new PacketBuffer2(true);
					credit.WriteString("C");
					credit.WriteFixedString("", 2, "Reserved");

					SendPacket(credit);

					receivedCreditCount = 0;
				}
				catch (Exception ex) {

					throw new ArchiveException(678, "Error sending packet: " + ArchiveException.A(ex));
				}
			}
		}

		/// <summary>
		/// Finishes an incoming file: closes the hash and output, decodes any enveloped temporary
		/// file, lets the host accept or refuse it, then marks a receipt as pending.
		/// </summary>
		private void CompleteReceivedFile() {

			if ( IsSignedReceiptEnabled() && !IsRoutedTransfer() ) {

				incomingHeader.FinishCipher();
			}

			try {

				// A download stream is closed here only when emc is true.
				if ( outputStream != null ) {

					outputStream.CloseStream();
				}
				else if ( downloadStream != null && emc ) {

					downloadStream.CloseStream();
				}

				outputStream = null;

				// A temporary receive path means the data is still enveloped; it is decoded into
				// localFiles[0].
				if ( tempReceivePath.Length > 0 ) {

					DecodeFile(localFiles[0], tempReceivePath);
				}
			}
			catch (Exception ex) {

				SendMessage(679,
					"Error closing file: " + ArchiveException.A(ex));

				throw new ArchiveException (679,
					"Error closing file: " + ArchiveException.A(ex));
			}

			// Reset to true before each report, so an earlier refusal does not carry over; the
			// host's value comes back through the array.
			fileAccepted = true;

			bool[] accepted = new bool[] { fileAccepted };

			NotifyTransferCompleted(0, localFiles[0],
				incomingHeader.GetVirtualFileName(),
				incomingHeader.FormatVirtualFileDate(settings.Stop()),
				incomingHeader.GetDestination(),
				incomingHeader.GetOriginator(),
				outgoingRecord.GetReasonCode(),
				outgoingRecord.GetReasonText(),
				bytesReceived,
				incomingHeader.GetSecurityDataText(),
				accepted);

			fileAccepted = accepted[0];

			// A known file name addressed to this side's own SSID also triggers NotifyFileEvent
			// with the header's file-name code.
			if ( incomingHeader.IsKnownFileName()
				&& incomingHeader.GetDestination().Equals(localParams.GetRemoteSsid()) ) {

				NotifyFileEvent(localFiles[0], incomingHeader.GetFileNameCode());
			}

			// The next incoming 82 then produces the receipt, and waiters on base.P are woken.
			receiptPending = true;
			transferActive = false;

			SystemUtils.PulseAll( base.P );
		}

		/// <summary>
		/// Undoes the envelope in reverse of EncodeStream: decrypt, decompress, verify. Each step
		/// writes a temporary file derived from target, deletes its source on success and becomes
		/// the next source; returns target.
		/// </summary>
		private string DecodeFile(string target,
		string source) {

			FileReadStream reader = null;
			FileWriteStream writer = null;
			bool failed = false;

			string decryptedPath = "";
			string decompressedPath = "";
			string verifiedPath = "";

			try {

				object[] parts;

				// Decryption uses certificates 2 and 10.
				if ( IsEncryptionEnabled() ) {

					try {

						decryptedPath = OdetteTextFormatter.CreateTempFilePath(tempPath, target + ".decrypted", base.P);

						SmimeProcessor2 decryptor = new SmimeProcessor2(new SmimeLogForwarder(this), new object());
						decryptor.SetSigningCertificate( CreateEndpoint(2) );
						decryptor.SetVerificationCertificate( CreateEndpoint(10) );
						decryptor.cJ("parseInternalHeaders=false");
						decryptor.SetInputFile(source);
						decryptor.SetOutputFile(decryptedPath);
						decryptor.Decrypt();

						new FileHandle(source).j();

						source =
							decryptedPath;
					}
					catch (Exception ex) {

						// A failing step records its reason (33 here, 32 for decompression, 31 for
						// verification) only if no reason is set yet; it reports the error, and
						// later steps are skipped.
						outgoingRecord.SetReasonCodeIfUnset(33);
						outgoingRecord.SetReasonTextIfEmpty(OdetteTextFormatter.GetNotificationText(
							33));

						parts = new object[] {
							33, ":",
							OdetteTextFormatter.GetNotificationText(33),
							" (", ArchiveException.A(ex), ")"};

						SendMessage(671,
							System.String.Concat(parts));

						failed = true;
					}
					finally {

						// A failed step deletes its own partial output; after success, source
						// already equals that path and it is kept.
						if ( !source.Equals( decryptedPath ) ) {

							OdetteTextFormatter.DeleteFile(decryptedPath);
						}
					}
				}

				if ( !failed && IsCompressionEnabled() ) {

					try {

						decompressedPath =
							OdetteTextFormatter.CreateTempFilePath(tempPath, target + ".decompressed",
								base.P);

						reader =
							new FileReadStream(source);

						writer = new FileWriteStream(decompressedPath);

						// Decompression runs the stored data through SecureMimeDecoder with a
						// compressed-data content type, writing into the decompressed file.
						SecureMimeDecoder decoder = new SecureMimeDecoder((LogSinkBase)null, base.P, writer);
						decoder.cy(fe());
						decoder.SetDecryptionStarted(false);
						decoder.SetVerificationStarted(false);
						decoder.SetAllowPartialRead(false);
						decoder.ProcessMimeStream("Content-Type: application/pkcs7-mime; smime-type=compressed-data;",
							reader);

						reader.CloseStream();
						reader = null;

						writer.CloseStream();
						writer = null;

						new FileHandle(source).j();

						source =
							decompressedPath;
					}
					catch (Exception ex) {

						outgoingRecord.SetReasonCodeIfUnset(32);
						outgoingRecord.SetReasonTextIfEmpty(OdetteTextFormatter.GetNotificationText(
							32));

						parts = new object[] {
							32, ":",
							OdetteTextFormatter.GetNotificationText(32),
							" (", ArchiveException.A(ex), ")"};

						SendMessage(671,
							System.String.Concat(parts));

						failed = true;
					}
					finally {

						if (null != reader) {

							try {
								reader.CloseStream();
								reader =
									null;
							}
							catch (IOException) {
							}
						}

						if (null != writer) {

							try {
								writer.CloseStream();
								writer =
									null;
							}
							catch (IOException) {
							}
						}

						if ( !source.Equals( decompressedPath ) )
						{
							OdetteTextFormatter.DeleteFile(decompressedPath);
						}
					}
				}

				// Verification writes the signed content to ".verified", checking it against
				// either signer certificate that is set.
				if ( !failed && IsSigningEnabled() ) {

					try	{

						verifiedPath =
							OdetteTextFormatter.CreateTempFilePath(tempPath, target + ".verified", base.P);

						reader =
							new FileReadStream(source);

						writer = new FileWriteStream(verifiedPath);

						SmimeProcessor2 verifier = new SmimeProcessor2(new SmimeLogForwarder(this), new object());
						if ( secondSignerCertificate != null ) {
							verifier.GetRecipients().Add(secondSignerCertificate);
						}
						if ( signerCertificate != null ) {
							verifier.GetRecipients().Add(signerCertificate);
						}

						verifier.SetInputStream( reader );
						verifier.SetOutputStream( writer );
						verifier.cJ("parseInternalHeaders=false");
						verifier.Verify();

						reader.CloseStream();
						reader = null;

						writer.CloseStream();
						writer = null;

						new FileHandle(source).j();

						source =
							verifiedPath;
					}
					catch (Exception ex) {

						outgoingRecord.SetReasonCodeIfUnset(31);
						outgoingRecord.SetReasonTextIfEmpty(OdetteTextFormatter.GetNotificationText(
							31));

						parts = new object[] {
							31, ":",
							OdetteTextFormatter.GetNotificationText(31),
							" (", ArchiveException.A(ex), ")"};

						SendMessage(671,
							System.String.Concat(parts));

						failed = true;
					}
					finally {

						if (null != reader) {

							try {
								reader.CloseStream();
								reader =
									null;
							}
							catch (IOException) {
							}
						}

						if (null != writer) {

							try {
								writer.CloseStream();
								writer =
									null;
							}
							catch (IOException) {
							}
						}

						if ( !source.Equals(verifiedPath) )
						{
							OdetteTextFormatter.DeleteFile(verifiedPath);
						}
					}
				}

				// When any envelope was used, a failed result is deleted only if
				// settings.GetConnections() is true; a successful one replaces target, which is
				// deleted first when overwrite is set.
				if ( IsSecurityEnabled() || IsCompressionEnabled() ) {

					if ( failed ) {

						if ( settings.GetConnections() ) {
							new FileHandle(source).j();
						}
					}
					else {

						if ( overwrite ) {
							new FileHandle(target).j();
						}

						if ( !SystemUtils.MoveEntry(source, target) ) {
							SendMessage(679,
								"Error processing file: Failed to " +
									"move the result file from '" + source +
										"' to '" + target + "'.");

							throw new ArchiveException (679,
								"Error processing file: Failed to " +
									"move the result file from '" + source +
										"' to '" + target + "'.");
						}
					}
				}
			}
			catch (Exception ex) {
				SendMessage(679,
					"Error processing file: " + ArchiveException.A(ex));

				throw new ArchiveException (679,
					"Error processing file: " + ArchiveException.A(ex));
			}

			string result = target;

			return result;
		}

		/// <summary>
		/// On the first call it opens the output, then counts and reports the bytes and writes
		/// them. A failure is reported and rethrown as error 679.
		/// </summary>
		private void WriteReceivedData(byte[] data, int offset, int length) {
			try	{

				// With a download stream, data is decoded on the fly; each decode option is on
				// only for non-routed transfers with that feature enabled.
				if ( outputStream == null && downloadStream != null) {

					SecureMimeDecoder decoder =
						new SecureMimeDecoder(new SmimeLogForwarder(this), base.P, downloadStream);
					decoder.cy(fe());
					decoder.SetDecryptionStarted(!IsRoutedTransfer() && IsEncryptionEnabled());
					decoder.SetAllowEmptyHeaders(!IsRoutedTransfer() && IsCompressionEnabled());
					decoder.SetVerificationStarted(!IsRoutedTransfer() && IsSigningEnabled());
					decoder.SetRecipientCert(CreateEndpoint(2));
					decoder.SetRolloverCert(CreateEndpoint(10));

					if ( secondSignerCertificate != null) {
						decoder.AddSignerCertificate( secondSignerCertificate );
					}
					if ( signerCertificate != null) {
						decoder.AddSignerCertificate( signerCertificate );
					}

					decoder.SetAllowPartialRead(false);

					outputStream =
						new WrapperStream(
							decoder, emc);
				}

				// Otherwise the file at localFiles[0] is opened once; bytesReceived starts over
				// from 0 only on this path.
				if ( outputStream == null && localFiles[0].Length > 0 ) {

					bytesReceived = 0;

					string path =
						localFiles[0];

					// Enveloped, non-routed data goes to a ".tmp" path in tempPath first, which
					// CompleteReceivedFile later decodes into the real path.
					if ( ( IsSecurityEnabled() || IsCompressionEnabled() ) && !IsRoutedTransfer() ) {

						path =
							OdetteTextFormatter.CreateTempFilePath(tempPath,
								path + ".tmp", base.P);

						tempReceivePath =
							path;
					}
					else {

						tempReceivePath =
							"";
					}

					outputStream =
						new FileWriteStream(
							path);
				}

				bytesReceived +=
					length;

				string fileName =
					( tempReceivePath.Length > 0 )
						? tempReceivePath
						: localFiles[0];

				// When neither stream nor path exists, data is still counted and reported but
				// written nowhere.
				if ( !IsSimplifiedTransferEvent() ) {

					NotifyTransferProgress(
						0, fileName,
						incomingHeader.GetVirtualFileName(),
						incomingHeader.FormatVirtualFileDate(settings.Stop()),
						incomingHeader.GetDestination(),
						incomingHeader.GetOriginator(),
						bytesReceived,
						StringHelper.yV(data, offset, length));
				}

				if ( outputStream != null ) {

					outputStream.WriteRange( data, offset, length );
				}
			}

			catch (Exception ex) {

				SendMessage(679,
					"Error writing data to file: " +
						ArchiveException.A(ex));

				throw new ArchiveException (679,
					"Error writing data to file: " +
						ArchiveException.A(ex));
			}
		}

		/// <summary>
		/// Two-state reader. Example: header length 120 creates a 120-byte packet holding the
		/// header, passes 116 to vp, and moves to state 1; once all 120 bytes arrive, the packet is
		/// traced and dispatched.
		/// </summary>
		public override void ReceiveData(byte[] data, bool last) {

			try	{

				switch (readState)	{

					case 0:

						IoUtil.CopyRange( data, 0, header, headerOffset, data.Length );
						headerOffset += data.Length;

						if (headerOffset < header.Length ) {
							vp(header.Length - headerOffset);
						}
						else {
							// The length read from bytes 1 to 3 includes the 4 header bytes.
							int length =
								StringHelper.ya( header,
									1, 3);

							// A header-only packet (length 4) is dropped and the reader waits for
							// the next header.
							if (( length - headerOffset ) == 0) {

								vp(4);

								headerOffset = 0;
							}
							else {

								packet =
									new byte[
										length];

								IoUtil.CopyRange(
								   header, 0, packet,
										   0, header.Length);

								vp(
									( length - headerOffset ));

								packetOffset =
									4;
								readState =
									1;
							}
						}

						break;

					case 1:

						IoUtil.CopyRange( data, 0, packet, packetOffset, data.Length );
						packetOffset += data.Length;

						if (packetOffset < packet.Length) {

							vp((packet.Length - packetOffset));
						}
						else {

							// The state is reset before dispatch, so a handler that throws still
							// leaves the reader ready for the next header.
							this.TracePacket(0, packet);

							vp(4);

							readState =
								0;
							headerOffset =
								0;

							HandleIncomingCommand();
						}
						break;
				}
			}
			catch (Exception ex) {

				// Any failure goes to ct, and the session sends end-session 99 with the message;
				// errors from that send are ignored.
				ArchiveException error =
					( ex is ArchiveException )
						? (ArchiveException)ex
						: new ArchiveException(ex);

				ct(error);

				string message =
					ex.Message;
				try {
					SendEndSession( 99,
						message);
				}
				catch (Exception) {
				}
			}

			// Waiters on base.P are woken after every chunk, whether or not a packet completed.
			SystemUtils.PulseAll(base.P);

			base.ReceiveData( data, last );
		}

		/// <summary>
		/// Closes receive output and deletes any temporary receive file; a close error is rethrown
		/// only when code is 0, and base.SendReply runs in every case.
		/// </summary>
		public override void SendReply(int code,
		string text) {

			try {

				if ( outputStream != null ) {

					outputStream.CloseStream();
				}
				else if ( downloadStream != null && emc ) {

					downloadStream.CloseStream();
				}

				outputStream =
					null;

				if ( tempReceivePath.Length > 0 ) {

					new FileHandle(tempReceivePath).j();
				}
			}
			catch (Exception ex) {

				if ( code == 0 ) {

					SendMessage(679,
						"Error closing file: " + ArchiveException.A(ex));

					throw new ArchiveException (679,
						"Error closing file: " + ArchiveException.A(ex));
				}
			}

		    finally {
				base.SendReply(code, text);
			}
		}

		/// <summary>
		/// Updates protocolState from the command byte, logs and reports the packet, then hands
		/// over on 82. direction 0 means incoming.
		/// </summary>
		private void TracePacket(int direction, byte[] data) {

			int command = data[4];

		    bool incoming = ( direction == 0 );

			switch (command)
			{
				case 0x49:
					protocolState =
						1;
					break;

				// Only an outgoing 0x58 sets state 2; an incoming one leaves the state unchanged.
				case 0x58:
					if ( !incoming ) {
						protocolState = 2;
					}
					break;

				case 0x48:
					protocolState =
						3;
					break;

				case 0x32:
					protocolState =
						4;
					break;

				case 0x33:
					protocolState =
						9;
					SendMessage(687,
						"File was not accepted by the destination.");
					break;

				case 0x54:
					protocolState = 5;
					break;

				case 0x34:
					protocolState =
						6;
					break;

				case 0x35:
					protocolState =
						6;
					SendMessage(687,
						"File was not successfully received " +
							"by the destination.");
					break;

				case 0x46:
					protocolState =
						8;
					break;

				case 0x45:
					protocolState = 7;
					break;

				case 0x4E:
					protocolState = 7;
					if ( incoming ) {
						SendMessage(687,
							"The file was not processed " +
								"successfully by the destination.");
					}
					break;
			}

			// The padded or converted copy is used only for reporting and logging below.
			if ( settings.fk() && command == 0x58 ) {

				data =
					OftpSession2.AppendPadding(
						data);
			}

			if ( settings != null && settings.GetFriendlyLogFormat() ) {

				data =
					OftpSession2.CompressData(data);
			}

			string commandName =
				OdetteTextFormatter.GetCommandName(command);

			ReportIncomingPacket(
				direction, data,
				command, commandName);

			// settings.fR() of 1 or more logs the command name; 3 or more also logs a dump of the
			// bytes.
			if ( settings != null && settings.fR() >= 1 ) {

				LogMessage(1,
					( incoming ? "Incoming [" : "Outgoing [" ) + command +
						"] " + commandName, "OFTP");
			}

			if ( settings != null && settings.fR() >= 3 ) {

				string dump = ( settings != null && settings.GetFriendlyLogFormat() ) ?
					StringHelper.rG(data) :
						StringHelper.rG(
							OftpSession2.CompressData(data));

				LogMessage(1,
					dump, "OFTP");
			}

			// Handing over happens after logging, for both sent and received 82 packets.
			if ( command == 82 )
			{
				ChangeDirection();
			}
		}

		/// <summary>
		/// Passes 4 to vp, then sends the 22 "IODETTE FTP READY " greeting.
		/// </summary>
		public override void ReleaseClient() {

			vp(4);
			SendCommand(22);
		}

		/// <summary>
		/// Called from ChangeDirection each time the session becomes ready; forwards only the
		/// session name.
		/// </summary>
		public void NotifyHostReady() { settings.OnClosed(name); }

		/// <summary>
		/// The array arguments act as outputs; the host overwrites element 0 to change the version,
		/// accept or refuse, and give a reason.
		/// </summary>
		public void RequestHostAuthentication(string ssid, string password,
		int version, int[] versions, bool[] accepted, int[] reasonCodes,
		string[] reasonTexts) {
						settings.RelayRecordUpdate(name, ssid, password,
							version, versions, accepted, reasonCodes,
							reasonTexts);
		}

		/// <summary>
		/// The host may set files[0] to redirect the local path, and may change the overwrite flag
		/// or refuse with a reason.
		/// </summary>
		public void RequestHostFileCheck(string virtualFile, string dateTime,
		string destination, string originator, bool[] accept, string[] files,
		bool[] overwriteFlags, int[] reasonCodes, string[] reasonTexts) {

			settings.RelayFileEvent(name, virtualFile, dateTime,
				destination, originator, accept, files, overwriteFlags, reasonCodes, reasonTexts);
		}

		public void ReportIncomingPacket(int direction, byte[] data,
				int command, string commandName) {
						settings.ForwardFileData(name, direction, data,
							command, commandName);
		}

		public override void LogMessage(int level,
				string message, string category) {
						settings.RelayPartnerEvent(name, level,
							message, category);
		}

		public void NotifyTransferStarted(int direction,
		string[] files,
		string virtualFile, string dateTime, string destination, string originator) {
						settings.RelayPartnerNotice(name, direction,
							files, virtualFile, dateTime, destination,
							originator);
		}

		public void NotifyTransferProgress(int direction,
		string fileName,
		string virtualFile, string dateTime, string destination, string originator,
		long bytes, byte[] data) {
						settings.RelayFileChunk(name, direction,
							fileName, virtualFile, dateTime, destination,
							originator, bytes, data);
		}

		public void NotifyTransferCompleted(int direction,
		string fileName,
		string virtualFile, string dateTime, string destination, string originator,
		int reasonCode, string reasonText, long bytes,
		string securityData,
		bool[] accepted) {
						settings.RelayDeliveryEvent(name, direction,
							fileName, virtualFile, dateTime, destination,
							originator, reasonCode, reasonText, bytes,
							securityData, accepted);
		}

		public void NotifyFileStatus(string virtualFile,
		string dateTime,
		string destination, string originator, string creator, int reasonCode,
		string reasonText, string[] payloads, string auxiliaryPayload,
		int direction) {
			settings.RelayDeliveryDetail(name, virtualFile, dateTime,
				destination, originator, creator, reasonCode,
				reasonText, payloads, auxiliaryPayload, direction);
		}

		public void NotifyFileEvent(string fileName, int code) {
			settings.RelayCountEvent(name, fileName, code);
		}

		/// <summary>
		/// True when FileHandle.ri() returns '/'; it makes IsInsideDirectory compare paths
		/// case-sensitively.
		/// </summary>
		private static bool unixPaths = '/'==FileHandle.ri();
	}
}
