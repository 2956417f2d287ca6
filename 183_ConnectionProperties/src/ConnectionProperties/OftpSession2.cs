/*
 * Runs one side of an OFTP-style file-transfer session over the connection that HttpClientBase
 * manages. It builds and sends command packets, sends files as data packets packed into
 * subrecords, writes received files to disk or to a stream, undoes the signing, compression and
 * encryption stages, and reports each step through a SessionEventSink. Public calls go through
 * RunStateMachine, and RunAction holds SyncRoot for the whole action. Incoming bytes arrive
 * through ReceiveData, which assembles each packet into the shared packet field and clears
 * waitingForResponse so that a blocked WaitForResponse returns. Every handler reads that single
 * packet buffer, so it must take what it needs before the next wait replaces it.
 */
using System;
using System.IO;
using System.Threading;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;

namespace ConnectionProperties {
    /// <summary>
    /// The role of speaker, the negotiated protocol version and the per-file header fields all live
    /// in instance fields. Every send and parse step reads them, so one instance serves one session
    /// at a time.
    /// </summary>
    internal sealed class OftpSession2 : HttpClientBase {
        /// <summary>
        /// Holds the body of the most recently completed incoming packet, without its 4-byte
        /// header, so packet[0] is the command byte. ReceiveData replaces it with a new array for
        /// each packet, and HandlePacket and every Handle* method read from it.
        /// </summary>
        private byte[] packet = ConfigurableBase.EmptyBytes;
        /// <summary>
        /// Collects the 4 header bytes of the incoming packet. The value taken from bytes 1 to 3 is
        /// used as the packet's full length with the header included, and TracePacket copies these
        /// bytes back in front of incoming packets for logging.
        /// </summary>
        private byte[] headerBytes = new byte[4];
        private int packetOffset = 0;
        private int headerOffset = 0;
        /// <summary>
        /// 0 while header bytes are being collected and 1 while the body is being collected.
        /// ReceiveData switches on it.
        /// </summary>
        private int readState = 0;
        /// <summary>
        /// RunAction saves this value and restores it in a finally block, so a nested
        /// RunStateMachine call does not leave the outer action's value changed.
        /// </summary>
        private int currentAction = 0;
        private int certificateType = 0;
        private int cipherSuite = 0;
        private int receiptHashAlgorithm = 0;
        private int recipientCertificateType = 0;
        /// <summary>
        /// Taken from the received file header. IsSigned treats 2 and 3 as signed, IsEncrypted
        /// treats 1 and 3 as encrypted, and every value is ignored while protocolVersion is below
        /// 3.
        /// </summary>
        private int securityLevel = 0;
        /// <summary>
        /// The negotiated version. A value of 3 turns on the longer header and reason fields and
        /// allows security and compression. Below 2, SendCommand refuses to send a code 78 packet.
        /// </summary>
        private int protocolVersion = 3;
        private int followRedirects = 0;
        private bool compressionEnabled = false;
        private bool overwriteFile = false;
        /// <summary>
        /// Set while a file is being received. ReceiveFiles spins on it until HandleEndFile,
        /// HandleEndFileNegative, HandleEndSession or action 20 clears it.
        /// </summary>
        private bool receiving = false;
        private bool fileReceived = false;
        private bool signedReceiptRequested = false;
        /// <summary>
        /// Set by WaitForResponse and cleared by ReceiveData after every complete packet. This
        /// handshake is how a sending thread learns that a reply has arrived.
        /// </summary>
        private bool waitingForResponse = false;
        private bool sessionActive = false;
        /// <summary>
        /// True while this side may send commands. TracePacket flips it each time a code 82 packet
        /// passes in either direction.
        /// </summary>
        private bool isSpeaker = true;
        private bool friendlyLogFormat = true;
        private bool deleteOnError = true;
        private bool sendCdAfterEfpa = false;
        private bool failOnUntrustedCert = true;
        /// <summary>
        /// HandleEndFile resets it to true before each file-progress event, the sink can clear it
        /// through the array, and it decides whether the end-of-file reply is positive and whether
        /// a receipt follows.
        /// </summary>
        private bool fileAccepted = true;
        private bool fireEndResponseOnSend = true;
        private bool disconnectAfterEndSession = true;
        private bool enforceProtocolVersion = false;
        private bool allowRouting = true;
        private bool acceptAnySfidCode = false;
        private string virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";
        private string localSfid = "";
        private string encodedFileName = "";
        private string processedFilePath = "";
        private string partnerSfid = "";
        private string tempPath = "";
        private string trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";
        private string baseDirectory = ".";
        /// <summary>
        /// A one-element array, so that the event sink can replace the target file name by
        /// reference during NotifyFileOffer.
        /// </summary>
        private string[] receivedFileNames = new string[1];
        private string tempFilePath = "";
        private string fileDescription = "";
        private string sendFileName = "";
        private string virtualFileName = "";
        /// <summary>
        /// Counts the data packets received since the last credit packet was sent. HandleDataPacket
        /// compares it with the credit count.
        /// </summary>
        private int dataPacketCount = 0;
        private int maxRecordSize = 0;
        private int recordCount = 0;
        private int restartPosition = 0;
        private int recordFormat = 0;
        private long bytesSent = 0;
        private long bytesReceived = 0;
        private BodyStream outputStream = null;
        private Certificate decryptionCertificate = null;
        private Certificate privateKeyCertificate = null;
        private Certificate receiptSigningCertificate = null;
        private Certificate signingCertificate = null;
        private Certificate authenticationCertificate = null;
        private Certificate encryptionCertificate = null;
        private Certificate verificationCertificate = null;
        private Certificate receiptVerificationCertificate = null;
        private Certificate partnerAuthenticationCertificate = null;
        private Certificate secondEncryptionCertificate = null;
        private Certificate secondVerificationCertificate = null;
        /// <summary>
        /// Parsed from the string given to SetFileDateFormat. GetVirtualFileDate and
        /// PrepareSendHeader read it, and a null value yields an empty date.
        /// </summary>
        private DateFormatter fileDate = null;
        private string sendingFileDateTime = "";
        private FileHeader sendHeader = new FileHeader();
        private FileHeader receiveHeader = new FileHeader();
        private DataExchangeHeader localExchange = new DataExchangeHeader();
        private DataExchangeHeader remoteExchange = new DataExchangeHeader();
        private MessageRecord outgoingReceipt = new MessageRecord();
        private MessageRecord incomingReceipt = new MessageRecord();
        private ReasonRecord endSessionRecord = new ReasonRecord();
        private ObjectList objectList = new ObjectList();
        private string expectedSsid = "";
        private string expectedPassword = "";
        /// <summary>
        /// Updated by TracePacket from each traced command code. ToggleSpeaker and a refused code
        /// 52 reply move it back to 2.
        /// </summary>
        private int sessionState = 0;
        private int exchangeCertStoreType = 8;
        private string exchangeCertSubject = "*";
        private string receivedFileNameFormat = "%VirtualFileName%";
        private bool retry = false;
        private string answerReasonCode = "";
        private string answerReasonText = "";
        private bool allowRetry = false;
        private int fileHashAlgorithm = 1;
        /// <summary>
        /// Stays null unless the host object passed to the constructor or to BindEventSink
        /// implements SessionEventSink. Every Notify method checks it for null before calling it.
        /// </summary>
        private SessionEventSink eventSink = null;

        /// <summary>
        /// The host object becomes the event sink only when it implements SessionEventSink.
        /// ResetSession then sets every protocol field to its starting value, so nothing set before
        /// construction remains.
        /// </summary>
        public OftpSession2( object ah, object ao ) : base( ah, ao ) {
          Object obj = ah;
          if( obj is SessionEventSink )
            eventSink = (SessionEventSink) obj;
          ResetSession();
        }

        /// <summary>
        /// Rebinds the sink when the new host implements SessionEventSink. A host that does not
        /// implement it leaves the earlier sink in place, and base binding always runs.
        /// </summary>
        public override void BindEventSink( object ah ) {
          Object obj = ah;
          if( obj is SessionEventSink )
            eventSink = (SessionEventSink) obj;
          base.BindEventSink( ah );
        }

        public int GetCertificateType() {
          int ah = certificateType;
          return ah;
        }

        public void SetCertificateType( int ah ) {
          certificateType = ah;
        }

        /// <summary>
        /// The value is stored in localExchange, so the next start-session packet (code 88) built
        /// by SendCommand carries it.
        /// </summary>
        public void SetSessionSsid( string ah ) {
          localExchange.SetRemotePassword( ah );
        }

        public string GetLocalSfid() {
          string ah = localSfid;
          return ah;
        }

        public void SetLocalSfid( string ah ) {
          localSfid = ah;
        }

        /// <summary>
        /// IsRouted compares this value with localSfid, and HandleStartFile accepts it as an
        /// alternative destination for incoming files.
        /// </summary>
        public string GetLocalSsid() {
          string ah = localExchange.GetRemoteSsid();
          return ah;
        }

        public void SetSessionPassword( string ah ) {
          localExchange.SetRemoteSsid( ah );
        }

        /// <summary>
        /// Null is stored as an empty string. With an empty base directory, HandleStartFile
        /// produces an empty target name, so received data only reaches a stream set in esw or the
        /// sink's data events.
        /// </summary>
        public void SetBaseDirectory( string ah ) {
          if( !(ah == null) )
            ;
          else
            ah = "";
          baseDirectory = ah;
        }

        public int GetReceiptHashAlgorithm() {
          int ah = receiptHashAlgorithm;
          return ah;
        }

        /// <summary>
        /// Only 0, 1 and 2 are accepted, and anything else throws before the field changes.
        /// PrepareSendHeader combines this value with cipherSuite to choose the cipher-suite code
        /// it advertises.
        /// </summary>
        public void SetReceiptHashAlgorithm( int ah ) {
          if( ah >= 0 && !(ah > 2) )
            ;
          else
            throw new PgpException( 682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512)." );
          receiptHashAlgorithm = ah;
        }

        public int GetFileHashAlgorithm() {
          int ah = fileHashAlgorithm;
          return ah;
        }

        /// <summary>
        /// Same 0 to 2 range as the receipt algorithm. EncodeStream turns the value into a hash
        /// name through GetHashName when it signs outgoing files.
        /// </summary>
        public void SetFileHashAlgorithm( int ah ) {
          if( ah >= 0 && !(ah > 2) )
            ;
          else
            throw new PgpException( 682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512)." );
          fileHashAlgorithm = ah;
        }

        /// <summary>
        /// Maps 0, 1 and 2 to "SHA1", "SHA256" and "SHA512". Any other value gives an empty string,
        /// which the validating setters keep out of fileHashAlgorithm.
        /// </summary>
        private string GetHashName( int ah ) {
          string ao;
          if( !(ah == 0) )
            if( !(ah == 1) )
              if( !(ah == 2) )
                ao = "";
              else
                ao = "SHA512";
            else
              ao = "SHA256";
          else
            ao = "SHA1";
          return ao;
        }

        /// <summary>
        /// Passed together with recordFormat to CodeLookup.a by PrepareSendHeader and SendFileData,
        /// so it shapes both the header and the size of the read buffer.
        /// </summary>
        public void SetMaxRecordSize( int ah ) {
          maxRecordSize = ah;
        }

        public void SetOverwriteFile( bool ah ) {
          overwriteFile = ah;
        }

        public int GetRecipientCertificateType() {
          int ah = recipientCertificateType;
          return ah;
        }

        public void SetRecipientCertificateType( int ah ) {
          recipientCertificateType = ah;
        }

        /// <summary>
        /// Reflects the signed flag of localExchange. UsesSecureAuthentication also requires
        /// protocol version 3 before the session starts the code 74 exchange.
        /// </summary>
        public bool HasSecureAuthorization() {
          bool ah = localExchange.IsSigned();
          return ah;
        }

        public void SetExpectedPassword( string ah ) {
          expectedPassword = ah;
        }

        /// <summary>
        /// Despite the name, this sets partnerSfid, which becomes the destination of outgoing file
        /// headers and must match the originator of incoming ones unless acceptAnySfidCode is set.
        /// </summary>
        public void SetLocalSfidCode( string ah ) {
          partnerSfid = ah;
        }

        public void SetExpectedSsid(string ah) {
          expectedSsid = ah;
        }

        /// <summary>
        /// The number of data packets one side sends before it must wait for a credit packet.
        /// HandleStartSession lowers the local value to what the partner announces.
        /// </summary>
        public int GetCreditCount() {
          int ah = localExchange.GetCredit();
          return ah;
        }

        public void SetCreditCount( int ah ) {
          localExchange.SetCredit( ah );
        }

        /// <summary>
        /// True whenever Gv() returns anything other than 3. DropConnection uses it to decide
        /// whether WT() runs before the base disconnect.
        /// </summary>
        public bool IsProtocolVersionLegacy() {
          bool ah = Gv() != 3;
          return ah;
        }

        /// <summary>
        /// Passes one pair of fixed values to wX and qT when true and another pair when false.
        /// ResetSession calls it with false.
        /// </summary>
        public void SetSecureChannel( bool ah ) {
          wX( ah ? 6619 : 3305 );
          qT( ah ? 1 : 3 );
        }

        public int GetProtocolVersion() {
          int ah = protocolVersion;
          return ah;
        }

        /// <summary>
        /// Also copies the version into localExchange's security-level code, so the next
        /// start-session packet announces it. HandleStartSession calls this with the partner's
        /// value, so the session adopts whatever the partner announced.
        /// </summary>
        public void SetProtocolVersion( int ah ) {
          protocolVersion = ah;
          localExchange.SetSecurityLevelCode( ah );
        }

        /// <summary>
        /// From version 2 on, the stored date is formatted straight into virtualFileDateFormat.
        /// Older versions first format it with the fixed "MM/dd/yyyy HH:mm:ss" pattern, then parse
        /// that text again and reformat it. A null fileDate returns an empty string.
        /// </summary>
        public string GetVirtualFileDate() {
          string ah;
          string ao;
          if( !(fileDate == null) )
            if( protocolVersion >= 2 )
              ao = fileDate.Q( virtualFileDateFormat );
            else {
              ah = fileDate.Q( "MM/dd/yyyy HH:mm:ss" );
              ao = new DateFormatter( DateFormatter.a( ah, false ) ).Q( virtualFileDateFormat );
            }
          else
            ao = "";
          return ao;
        }

        /// <summary>
        /// An empty string clears fileDate, so headers and notifications then carry no date. Any
        /// other text goes through DateFormatter.a and is wrapped in a new DateFormatter, and a
        /// null argument throws on Length.
        /// </summary>
        public void SetFileDateFormat( string ah ) {
          fileDate = ah.Length == 0 ? null : new DateFormatter( DateFormatter.a( ah, false ) );
        }

        /// <summary>
        /// Values outside 0 to 3 are silently changed to 0 rather than rejected, unlike the
        /// hash-algorithm setters.
        /// </summary>
        public void SetRecordFormat( int ah ) {
          if( ah >= 0 && !(ah > 3) )
            ;
          else
            ah = 0;
          recordFormat = ah;
        }

        public bool IsErpSigned() {
          bool ah = outgoingReceipt.IsCreatorIncluded();
          return ah;
        }

        /// <summary>
        /// Applies the same flag to both the receipt this side sends and the receipt it parses, so
        /// they always agree.
        /// </summary>
        public void SetErpSigned( bool ah ) {
          outgoingReceipt.SetCreatorIncluded( ah );
          incomingReceipt.SetCreatorIncluded( ah );
        }

        /// <summary>
        /// Sends code 82 without waiting for a reply. The change of speaker happens in TracePacket
        /// when the packet is logged as sent.
        /// </summary>
        public void SendTurnaround() {
          SendCommand( 82, false );
        }

        /// <summary>
        /// Does nothing unless BY() holds. Only the speaker sends the end-session packet (code 70).
        /// After that it either drops at once or, with disconnectAfterEndSession off, waits until
        /// BY() no longer holds. A non-speaker only drops, and only when disconnectAfterEndSession
        /// is on.
        /// </summary>
        public void CloseSessionGracefully() {
          if( BY() ) {
            if( isSpeaker ) {
              SendCommand( 70, false );
              if( disconnectAfterEndSession )
                DropConnection();
              else
                while( BY() )
                  WaitUntilDeadline();
            }
            else if( disconnectAfterEndSession )
              DropConnection();
          }
        }

        /// <summary>
        /// Restores per-session state to the constructor's defaults. Options such as
        /// followRedirects, allowRouting, acceptAnySfidCode, fileHashAlgorithm,
        /// receivedFileNameFormat, disconnectAfterEndSession and enforceProtocolVersion are left as
        /// they are, as are tempFilePath and endSessionRecord.
        /// </summary>
        public override void ResetSession() {
          wK( 4 );
          wX( 3305 );
          SetSecureChannel( false );
          packet = ConfigurableBase.EmptyBytes;
          headerBytes = new byte[4];
          packetOffset = 0;
          headerOffset = 0;
          readState = 0;
          currentAction = 0;
          certificateType = 0;
          cipherSuite = 0;
          receiptHashAlgorithm = 0;
          recipientCertificateType = 0;
          securityLevel = 0;
          protocolVersion = 3;
          compressionEnabled = false;
          overwriteFile = false;
          receiving = false;
          fileReceived = false;
          signedReceiptRequested = false;
          waitingForResponse = false;
          sessionActive = false;
          isSpeaker = true;
          friendlyLogFormat = true;
          deleteOnError = true;
          failOnUntrustedCert = true;
          fileAccepted = true;
          virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";
          localSfid = "";
          encodedFileName = "";
          processedFilePath = "";
          partnerSfid = "";
          tempPath = "";
          trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";
          baseDirectory = ".";
          receivedFileNames = new string[1];
          esw = null;
          fileDescription = "";
          sendFileName = "";
          virtualFileName = "";
          dataPacketCount = 0;
          maxRecordSize = 0;
          recordCount = 0;
          restartPosition = 0;
          recordFormat = 0;
          bytesSent = 0;
          bytesReceived = 0;
          outputStream = null;
          decryptionCertificate = null;
          privateKeyCertificate = null;
          receiptSigningCertificate = null;
          signingCertificate = null;
          authenticationCertificate = null;
          encryptionCertificate = null;
          verificationCertificate = null;
          receiptVerificationCertificate = null;
          partnerAuthenticationCertificate = null;
          secondVerificationCertificate = null;
          secondEncryptionCertificate = null;
          fileDate = null;
          sendingFileDateTime = "";
          sendHeader = new FileHeader();
          receiveHeader = new FileHeader();
          localExchange = new DataExchangeHeader();
          remoteExchange = new DataExchangeHeader();
          outgoingReceipt = new MessageRecord();
          incomingReceipt = new MessageRecord();
          objectList = new ObjectList();
          expectedSsid = "";
          expectedPassword = "";
          sessionState = 0;
        }

        /// <summary>
        /// Action 0 makes RunAction call InterruptInternal while holding SyncRoot and return before
        /// currentAction or any pending error is touched.
        /// </summary>
        public override void Interrupt() {
          RunStateMachine( 0 );
        }

        /// <summary>
        /// A name-only entry reads a setting and returns its value as text. An entry with a value
        /// writes the setting and returns an empty string, except EncodeFile and DecodeFile, which
        /// return the resulting file name. Keys not handled here go to base.ApplyConfig.
        /// </summary>
        protected internal override string ApplyConfig( SettingEntry ah ) {
          string ao;
          string aq;
          BodyStream at;
          Exception az;
          string ba = "";
          if( ah.MatchesKey( "SFIDFormat" ) ) {
            // Reading maps recordFormat 0 to 3 onto the letters U, T, F and V. Writing maps them
            // back, so "V" gives 3 and "F" gives 2. Any other letter is ignored and the format
            // does not change.
            if( ah.IsNameOnly() && recordFormat >= 0 && recordFormat <= 3 ) {
              if( recordFormat == 0 )
                ba = "U";
              else if( recordFormat == 1 )
                ba = "T";
              else if( recordFormat == 2 )
                ba = "F";
              else
                ba = "V";
            }
            else {
              ao = ah.GetValue();
              if( ao.Equals( "U" ) )
                SetRecordFormat( 0 );
              else if( ao.Equals( "T" ) )
                SetRecordFormat( 1 );
              else if( ao.Equals( "V" ) )
                SetRecordFormat( 3 );
              else if( ao.Equals( "F" ) )
                SetRecordFormat( 2 );
            }
          }
          else if( ah.MatchesKey( "RestartSupported" ) ) {
            if( ah.IsNameOnly() ) {
              ba = localExchange.GetCompressionFlag();
            }
            else
              localExchange.SetCompressionFlag( ah.GetValue() );
          }
          else if( ah.MatchesKey( "RestartPosition" ) ) {
            if( ah.IsNameOnly() ) {
              ba = restartPosition + "";
            }
            else {
              restartPosition = ah.GetInteger();
            }
          }
          else if( ah.MatchesKey( "MaxRecordSize" ) ) {
            if( ah.IsNameOnly() ) {
              ba = maxRecordSize + "";
            }
            else
              maxRecordSize = ah.GetInteger();
          }
          else if( ah.MatchesKey( "RecordCount" ) ) {
            if( ah.IsNameOnly() ) {
              ba = recordCount + "";
            }
            else
              recordCount = ah.GetInteger();
          }
          else if( ah.MatchesKey( "CreditCount" ) ) {
            if( ah.IsNameOnly() ) {
              ba = GetCreditCount() + "";
            }
            else
              SetCreditCount( ah.GetInteger() );
          }
          else if( ah.MatchesKey( "FileDescription" ) ) {
            if( ah.IsNameOnly() ) {
              ba = fileDescription;
            }
            else
              fileDescription = ah.GetValueAsString();
          }
          else if( ah.MatchesKey( "TempPath" ) ) {
            if( ah.IsNameOnly() ) {
              ba = tempPath;
            }
            else
              tempPath = ah.GetValueAsString();
          }
          else if( ah.MatchesKey( "TrustedCertsData" ) ) {
            if( ah.IsNameOnly() ) {
              ba = trustedCertsData;
            }
            else
              trustedCertsData = ah.GetValueAsString();
          }
          else if( ah.MatchesKey( "EncodeFile" ) ) {
            // The value is a source path. EncodeStream runs with its rename flag set, so the
            // result gets a ".processed" name and the returned text is encodedFileName. Any error
            // becomes code 679, and an error while closing the source is ignored.
            if( !(ah.IsNameOnly()) ) {
              aq = ah.GetValueAsString();
              at = null;
              try {
                at = new FileByteSource( aq );
                EncodeStream( at, aq, true );
              }
              catch( Exception be ) {
                az = be;
                throw new PgpException( 679, "Error encoding file: " + PgpException.c( az ) );
              }
              finally {
                if( at != null ) {
                  try {
                    at.Close();
                  }
                  catch( Exception bf ) {
                    az = bf;
                  }
                  at = null;
                }
              }
              ba = encodedFileName;
            }
          }
          else if( ah.MatchesKey( "DecodeFile" ) ) {
            if( !(ah.IsNameOnly()) ) {
              aq = ah.GetValueAsString();
              // The same path is passed as both the final name and the input, so DecodeFile's
              // result ends up under the name it was read from.
              ba = DecodeFile( aq, aq );
            }
          }
          else if( ah.MatchesKey( "ConnectionType" ) ) {
            if( ah.IsNameOnly() ) {
              ba = localExchange.GetSendReceiveCode() + "";
            }
            else
              localExchange.SetSendReceiveCode( ah.GetInteger() );
          }
          else if( ah.MatchesKey( "ReceivedConnectionType" ) ) {
            if( ah.IsNameOnly() ) {
              ba = remoteExchange.GetSendReceiveCode() + "";
            }
            else
              remoteExchange.SetSendReceiveCode( ah.GetInteger() );
          }
          else if( ah.MatchesKey( "FriendlyLogFormat" ) ) {
            if( ah.IsNameOnly() ) {
              ba = friendlyLogFormat ? "True" : "False";
            }
            else
              friendlyLogFormat = ah.GetBool();
          }
          else if( ah.MatchesKey( "DeleteOnError" ) ) {
            if( ah.IsNameOnly() ) {
              ba = deleteOnError ? "True" : "False";
            }
            else
              deleteOnError = ah.GetBool();
          }
          else if( ah.MatchesKey( "FollowRedirects" ) ) {
            if( ah.IsNameOnly() ) {
              ba = followRedirects + "";
            }
            else
              followRedirects = ah.GetInteger();
          }
          else if( ah.MatchesKey( "CertificateType" ) ) {
            if( ah.IsNameOnly() ) {
              ba = GetCertificateType() + "";
            }
            else
              SetCertificateType( ah.GetInteger() );
          }
          else if( ah.MatchesKey( "RecipientCertificateType" ) ) {
            if( ah.IsNameOnly() ) {
              ba = GetRecipientCertificateType() + "";
            }
            else
              SetRecipientCertificateType( ah.GetInteger() );
          }
          else if( ah.MatchesKey( "FailOnUntrustedCert" ) ) {
            if( ah.IsNameOnly() ) {
              ba = failOnUntrustedCert ? "True" : "False";
            }
            else
              failOnUntrustedCert = ah.GetBool();
          }
          else if( ah.MatchesKey( "AllowRouting" ) ) {
            if( ah.IsNameOnly() ) {
              ba = allowRouting ? "True" : "False";
            }
            else
              allowRouting = ah.GetBool();
          }
          else if( ah.MatchesKey( "AcceptAnySFIDCode" ) ) {
            if( ah.IsNameOnly() ) {
              ba = acceptAnySfidCode ? "True" : "False";
            }
            else
              acceptAnySfidCode = ah.GetBool();
          }
          else if( ah.MatchesKey( "VirtualFileDateFormat" ) ) {
            if( ah.IsNameOnly() ) {
              ba = virtualFileDateFormat;
            }
            else
              virtualFileDateFormat = ah.GetValue();
          }
          else if( ah.MatchesKey( "ChangeDirection" ) && ah.IsNameOnly() )
            SendTurnaround();
          else if( ah.MatchesKey( "SignNERPCreator" ) ) {
            if( ah.IsNameOnly() ) {
              ba = IsErpSigned() ? "True" : "False";
            } else
              SetErpSigned( ah.GetBool() );
          }
          else if( ah.MatchesKey( "FireEndResponseOnSend" ) ) {
            if( ah.IsNameOnly() ) {
              ba = fireEndResponseOnSend ? "True" : "False";
            }
            else
              fireEndResponseOnSend = ah.GetBool();
          }
          else if( ah.MatchesKey( "DisconnectAfterEndSession" ) ) {
            if( ah.IsNameOnly() ) {
              ba = disconnectAfterEndSession ? "True" : "False";
            }
            else
              disconnectAfterEndSession = ah.GetBool();
          }
          else if( ah.MatchesKey( "EnforceProtocolVersion" ) ) {
            if( ah.IsNameOnly() ) {
              ba = enforceProtocolVersion ? "True" : "False";
            }
            else
              enforceProtocolVersion = ah.GetBool();
          }
          else if( ah.MatchesKey( "ExchangeBufferSize" ) ) {
            if( ah.IsNameOnly() ) {
              ba = localExchange.GetBufferSize() + "";
            }
            else
              localExchange.SetBufferSize( ah.GetInteger() );
          }
          else if( ah.MatchesKey( "ExchangeCertStoreType" ) ) {
            if( ah.IsNameOnly() ) {
              ba = exchangeCertStoreType + "";
            }
            else
              exchangeCertStoreType = ah.GetInteger();
          }
          else if( ah.MatchesKey( "ExchangeCertSubject" ) ) {
            if( ah.IsNameOnly() ) {
              ba = exchangeCertSubject;
            }
            else
              exchangeCertSubject = ah.GetValue();
          }
          else if( ah.MatchesKey( "ReceivedFileDescription" ) && ah.IsNameOnly() )
            ba = receiveHeader.GetVirtualFileDescription();
          else if( ah.MatchesKey( "ReceivedFileEncryptionAlg" ) && ah.IsNameOnly() )
            ba = receiveHeader.GetCipherSuite() + "";
          else if( ah.MatchesKey( "ReceivedFileNameFormat" ) ) {
            if( ah.IsNameOnly() ) {
              ba = receivedFileNameFormat;
            }
            else
              receivedFileNameFormat = ah.GetValue();
          }
          else if( ah.MatchesKey( "ReceivedFileName" ) && ah.IsNameOnly() )
            ba = receivedFileNames.Length > 0 ? receivedFileNames[0] : "";
          else if( ah.MatchesKey( "SendingFileDateTime" ) ) {
            if( ah.IsNameOnly() ) {
              ba = sendingFileDateTime;
            }
            else
              sendingFileDateTime = ah.GetValue();
          }
          else if( ah.MatchesKey( "ReceivedFileDateTime" ) && ah.IsNameOnly() )
            ba = receiveHeader.GetFileDate() + receiveHeader.GetFileTime();
          else if( ah.MatchesKey( "SendCDAfterEFPA" ) ) {
            if( ah.IsNameOnly() ) {
              ba = sendCdAfterEfpa + "";
            }
            else
              sendCdAfterEfpa = ah.GetBool();
          }
          else if( ah.MatchesKey( "Retry" ) ) {
            if( ah.IsNameOnly() ) {
              ba = retry + "";
            }
            else
              retry = ah.GetBool();
          }
          else if( ah.MatchesKey( "AllowRetry" ) ) {
            if( ah.IsNameOnly() ) {
              ba = allowRetry + "";
            }
            else
              allowRetry = ah.GetBool();
          }
          else if( ah.MatchesKey( "OutgoingERPReasonCode" ) ) {
            if( ah.IsNameOnly() ) {
              ba = outgoingReceipt.GetReasonCode() + "";
            }
            else {
              if( outgoingReceipt != null )
                outgoingReceipt.SetReasonCode( ah.GetInteger() );
            }
          }
          else if( ah.MatchesKey( "OutgoingERPReasonText" ) ) {
            if( ah.IsNameOnly() ) {
              ba = outgoingReceipt.GetReasonText();
            }
            else {
              if( outgoingReceipt != null )
                outgoingReceipt.SetReasonText( ah.GetValue() );
            }
          }
          else if( ah.MatchesKey( "ReceiptHashAlgorithm" ) ) {
            if( ah.IsNameOnly() ) {
              ba = GetReceiptHashAlgorithm() + "";
            }
            else
              SetReceiptHashAlgorithm( ah.GetInteger() );
          }
          else if( ah.MatchesKey( "FileHashAlgorithm" ) ) {
            if( ah.IsNameOnly() ) {
              ba = GetFileHashAlgorithm() + "";
            }
            else
              SetFileHashAlgorithm( ah.GetInteger() );
          }
          else
            ba = base.ApplyConfig( ah );
          // Every branch leaves ba set, so an unmatched key returns whatever the base class
          // returns.
          return ba;
        }

        public void RunStateMachine(int ah) {
          RunAction( ah );
        }

        /// <summary>
        /// Runs one high-level action under SyncRoot. Action 0 interrupts, 2 opens the session, 19
        /// sends the prepared file, 20 turns to receiving, and 21 sends the receipt. Errors from
        /// the action are stored as the pending error and then rethrown through ThrowPendingErrors
        /// after cleanup.
        /// </summary>
        private void RunAction( int ah ) {
          object ba = null;
          bool az = false;
          try {
            // The overload with a ref flag sets az only when the lock was taken, so the outer
            // finally releases SyncRoot only if this call holds it.
            Monitor.Enter( ba = SyncRoot, ref az );
            if( ah == 0 ) {
              InterruptInternal();
              return;
            }
            // The previous action is restored in the inner finally, because actions nest: action 2
            // can start from inside another action, and ReceiveFiles runs actions 20 and 21 while
            // an outer action is still running.
            int ao = currentAction;
            ResetState();
            // Any action other than 2 first opens the session when BY() is false. That nested call
            // sets its own currentAction and restores it, so the requested action's value is not
            // stored in that case.
            if( ah != 2 && !(BY()) )
              RunStateMachine( 2 );
            else
              currentAction = ah;
            try {
              int bd = ah;
              switch(bd) {
                // When BY() is false, Bh() runs and this side becomes speaker. The session then
                // waits for the partner's first packet, sends the start-session packet (code 88)
                // and handles the reply. With secure authentication on version 3, it then sends
                // code 74 and handles that reply too.
                case 2:
                  if( !(BY()) ) {
                    Bh();
                    isSpeaker = true;
                  }
                  WaitForResponse();
                  SendAndHandle(88);
                  if( UsesSecureAuthentication() )
                    SendAndHandle(74);
                  break;
                // Builds the file header, sends it as code 72 and waits. A reply of 50 proceeds to
                // SendFileData. A reply of 51 goes to HandleStartFileNegative, which throws, so
                // the error reaches the catch below. Any other command goes to the general
                // dispatcher.
                case 19:
                  sessionActive = true;
                  PrepareSendHeader();
                  SendCommand(72, false);
                  WaitForResponse();
                  switch(packet[0]) {
                    case  50 :
                      HandleStartFilePositive();
                      SendFileData();
                      break;
                    case  51 :
                      HandleStartFileNegative();
                      RunStateMachine(19);
                      break;
                    default:
                      HandlePacket();
                      break;
                    }
                  break;
                // When speaker, this side hands the turn over with code 82 and handles the reply.
                // Receiving ends if the connection is gone or the last packet was another 82.
                case 20:
                  sessionActive = true;
                  if( isSpeaker )
                    SendAndHandle(82);
                  if( !BY() || packet[0] == 82 )
                    receiving = false;
                  break;
                // A receipt can only be sent by the speaker, so this spins until the turn arrives.
                // A nonzero reason code in outgoingReceipt selects the negative form (78) over the
                // positive one (69).
                case 21:
                  while( !isSpeaker )
                    WaitUntilDeadline();
                  if( outgoingReceipt.GetReasonCode() != 0 )
                    SendCommand(78, false);
                  else
                    SendCommand(69, false);
                  // The final argument 1 marks this receipt event as one this side sent.
                  // HandleEndToEndResponse and HandleNegativeEndResponse pass 0 for receipts they
                  // receive.
                  if( fireEndResponseOnSend )
                    NotifyIncomingFile(outgoingReceipt.GetVirtualFileName(), outgoingReceipt.GetFormattedDate(virtualFileDateFormat), outgoingReceipt.GetDestination(), outgoingReceipt.GetOriginator(), outgoingReceipt.GetCreator(), outgoingReceipt.GetReasonCode(), outgoingReceipt.GetReasonText(), new string[] { outgoingReceipt.GetFileDataString() }, outgoingReceipt.GetDescriptionString(), 1);
                  break;
              }
            } catch (PgpException aq) {
              sessionActive = false;
              SetError( aq );
            }
            try {
              if( PendingError != null ) {
                // HandleEndSession raises code 201 for end-session reason 9. For that case
                // N(false, true) is tried first and its own PgpException is discarded, so the
                // original error is the one thrown.
                if( PendingError.w() == 201 ) {
                  try {
                    N( false, true );
                  } catch (PgpException ) {}
                }
                ThrowPendingErrors();
              }
            } finally {
              currentAction = ao;
              RestoreMasterThread();
            }
          } finally {
            if (az) {
              Monitor.Exit(ba);
            }
          }
        }

        /// <summary>
        /// Blocks the calling thread until ReceiveData completes a packet and clears
        /// waitingForResponse. If BY() turns false first, code 1120 is thrown. The finally block
        /// clears the flag and wakes the other waiters, so an exception cannot leave a later wait
        /// returning early or other threads blocked.
        /// </summary>
        protected internal void WaitForResponse() {
          object ao = null;
          waitingForResponse = true;
          eh( true );
          WaitMilliseconds( 0 );
          bool ah = false;
          try {
            Monitor.Enter( ao = SyncRoot, ref ah );
            try {
              while( waitingForResponse ) {
                if( !(BY()) )
                  throw new PgpException( 1120, "Connection dropped by remote host." );
                WaitUntilDeadline();
              }
            } finally {
              waitingForResponse = false;
              SystemUtil.PulseAll( SyncRoot );
            }
          } finally {
            if (ah) {
              Monitor.Exit(ao);
            }
          }
        }

        /// <summary>
        /// Outgoing data packets, authentication packets and credit packets go through U and are
        /// then traced. Command packets built in SendCommand use wc instead.
        /// </summary>
        private void SendPacket( byte[] ah ) {
          U( ah );
          TracePacket( 0, ah );
        }

        /// <summary>
        /// Dispatches on the command byte of the last received packet. Codes that need no action
        /// here, such as 73, 82 and 80, fall through without effect.
        /// </summary>
        private void HandlePacket() {
          int ah = packet[0];
          switch(ah) {
            case 73:
              break;
            case 88:
              HandleStartSession();
              break;
            case 72:
              // A start-file packet while this side is neither speaker nor already receiving opens
              // the ReceiveFiles loop, and that loop handles this same packet on its first pass.
              if( !(isSpeaker || receiving) )
                ReceiveFiles();
              else
                HandleStartFile();
              break;
            case 50:
              HandleStartFilePositive();
              break;
            case 51:
              HandleStartFileNegative();
              break;
            case 52:
              HandleEndFilePositive();
              break;
            case 53:
              // A negative end-file reply ends the session from this side, with the end-session
              // packet sent only by the speaker, before HandleEndFileNegative throws its reason.
              if( BY() ) {
                if( isSpeaker )
                  SendCommand( 70, false );
                DropConnection();
              }
              HandleEndFileNegative();
              break;
            case 65:
              HandleAuthChallenge();
              break;
            case 67:
              break;
            case 69:
              HandleEndToEndResponse();
              SendReadyAndContinue();
              break;
            // Challenges the partner. A 20-byte buffer filled by BlobHelper.Iv is passed through
            // Pc to a CertificateSigner that holds the partner's authentication certificate and a
            // cipher name: "3DES" for cipherSuite 0 and "AESCBC256" for 1. The bytes from Qj() are
            // then sent in an "A" packet.
            case 74:
            {
                byte[] ao = new byte[ 20 ];
                BlobHelper.Iv( ao );
                CertificateSigner aq = new CertificateSigner( new SmimeLogAdapter( this ), new object() );
                aq.hE( false );
                aq.XX( "IncludeHeaders=false" );
                aq.XX( "IncludeInternalHeaders=false" );
                aq.Pc( ao );
                aq.tQ().Add( partnerAuthenticationCertificate );
                switch(cipherSuite) {
                 case 0:
                  aq.Z( "3DES" );
                  break;
                 case 1:
                  aq.Z( "AESCBC256" );
                  break;
                }
                aq.Q();
                byte[] at = aq.Qj();
                PacketBuffer az = new PacketBuffer( true );
                az.WriteString( "A" );
                // The length goes out as two bytes, high byte first. For example, a 300-byte blob
                // is written as 1 and then 44, because 1 × 256 + 44 = 300.
                az.WriteByteInt( at.Length >> 8 & 255 );
                az.WriteByteInt( at.Length & 255 );
                az.WriteRaw( at );
                az.WriteHeaderLength();
                SendPacket( az.GetBuffer() );
                WaitForResponse();
                // A code 70 reply means the partner ended the session. Otherwise the reply must be
                // code 83, and the 20 bytes that StringUtil.w takes from offset 1 must equal the
                // challenge buffer. Any mismatch throws code 671.
                if( packet[0] == 70 )
                  HandleEndSession();
                else {
                  if( packet[0] != 83 )
                    throw new PgpException( 671, "Authentication failed: Incorrect response packet type (" + CodeLookup.YWS( packet[0] ) + ")." );
                  byte[] ba = StringUtil.w( packet, 1, 20 );
                  if( !(ByteBuffer.ContentEquals( ba, ao )) )
                    throw new PgpException( 671, "Authentication failed: Incorrect response data, possible incorrect session authentication certificate." );
                }
              }
              break;
            case 78:
              HandleNegativeEndResponse();
              SendReadyAndContinue();
              break;
            case 82:
              break;
            case 80:
              break;
            // The connection drops before HandleEndSession runs, because that method throws for
            // every known reason code.
            case 70:
              DropConnection();
              HandleEndSession();
              break;
            case 66:
              break;
            case 68:
              break;
            case 71:
              break;
            case 75:
              break;
            case 76:
              break;
            case 77:
              break;
            case 79:
              break;
            case 81:
              break;
            }
         }

        /// <summary>
        /// Sends code 80 and waits. If the partner then starts a file (code 72), this side enters
        /// the receive loop; otherwise the reply goes to the general dispatcher.
        /// </summary>
        private void SendReadyAndContinue() {
          SendCommand( 80, false );
          WaitForResponse();
          if( packet[0] == 72 )
            ReceiveFiles();
          else
            HandlePacket();
        }

        /// <summary>
        /// Receives files one after another. The first pass handles the start-file packet already
        /// in packet; later passes run action 20. After each file, the end-file reply and the
        /// receipt are sent. The loop continues while the partner keeps sending something other
        /// than a change of direction (82).
        /// </summary>
        private void ReceiveFiles() {
          bool ah = true;
          for( ; ; ) {
            receiving = true;
            fileReceived = false;
            if( ah ) {
              HandlePacket();
              ah = false;
            }
            else
              RunStateMachine( 20 );
            // HandleEndFile, or the error paths that clear receiving, end this spin. The wait
            // relies on ReceiveData being driven on another thread.
            while( receiving )
              WaitUntilDeadline();
            // If no file arrived, for example because the start was refused or the partner ended
            // the session, the loop exits without sending an end-file reply.
            if( fileReceived ) {
              SendAndHandle( 52 );
              // An accepted file gets a receipt: its fields are copied from the received header
              // and action 21 sends it. A rejected file gets only the negative end-file reply, and
              // the loop stops when the partner then changes direction or ends the session.
              if( this.fileAccepted ) {
                outgoingReceipt.CopyFromFileHeader( receiveHeader );
                RunStateMachine( 21 );
                WaitForResponse();
                if( !(packet[0] == 82) )
                  continue;
                break;
              }
              else if( packet[0] != 82 && packet[0] != 70 )
                continue;
              break;
            }
            break;
          }
        }

        /// <summary>
        /// Called from TracePacket for every code 82 in either direction. A session that was in the
        /// receipt state (7) returns to state 2.
        /// </summary>
        private void ToggleSpeaker() {
          isSpeaker = !isSpeaker;
          if( sessionState == 7 )
            sessionState = 2;
        }

        /// <summary>
        /// This method and the five checks below all return false while protocolVersion is below 3,
        /// so older sessions never sign, encrypt, compress or authenticate securely, whatever the
        /// other fields say.
        /// </summary>
        private bool IsCompressed() {
          bool ah = compressionEnabled && !(protocolVersion < 3);
          return ah;
        }

        private bool UsesSecureAuthentication() {
          bool ah = HasSecureAuthorization() && !(protocolVersion < 3);
          return ah;
        }

        private bool IsSignedReceiptRequested() {
          bool ah = signedReceiptRequested && !(protocolVersion < 3);
          return ah;
        }

        private bool IsSigned() {
          bool ah = (securityLevel == 2 || securityLevel == 3) && !(protocolVersion < 3);
          return ah;
        }

        private bool IsEncrypted() {
          bool ah = (securityLevel == 1 || securityLevel == 3) && !(protocolVersion < 3);
          return ah;
        }

        /// <summary>
        /// A file counts as routed when the local SSID differs from the local SFID. Routed files
        /// skip the local encode and decode stages and the receipt-hash checks. With allowRouting
        /// off, nothing is routed.
        /// </summary>
        private bool IsRouted() {
          bool ah;
          if( allowRouting )
            ah = !GetLocalSsid().Equals( GetLocalSfid() );
          else
            ah = false;
          return ah;
        }

        private bool IsSecured() {
          bool ah = securityLevel != 0 && !(protocolVersion < 3);
          return ah;
        }

        /// <summary>
        /// Size in whole 1024-byte units, rounded down, for example 5000 bytes gives 4. Callers add
        /// 1 to this. It reads esu when that is set and otherwise the file at sendFileName. An
        /// error is reported as status 688 and counts as 0.
        /// </summary>
        private int GetFileSizeKb() {
          long ah;
          Exception ao;
          int aq;
          if( esu != null )
            try {
              ah = esu.AvailableBytes();
              aq = (int) (ah / 1024L);
            } catch (Exception at) {
              ao = at;
              NotifyStatus( 688, "Failed to get the size of upload stream.(" + PgpException.c( at ) + ")" );
              aq = 0;
            }
          else
            try {
              ah = new FilePath( sendFileName ).T();
              aq = (int) (ah / 1024L);
            } catch (Exception az) {
              ao = az;
              NotifyStatus( 688, "Failed to get the size of sending file.(" + PgpException.c( az ) + ")" );
              aq = 0;
            }
          return aq;
        }

        /// <summary>
        /// Fills sendHeader for the next start-file packet from the current settings. A secured or
        /// compressed file is announced with format code 0, whatever recordFormat is, because the
        /// enveloped stream no longer follows the original record layout.
        /// </summary>
        private void PrepareSendHeader() {
          sendHeader.Reset();
          sendHeader.SetVirtualFileName( virtualFileName );
          sendHeader.SetDateFromFormatter( fileDate, protocolVersion );
          sendHeader.SetOriginator( localSfid );
          sendHeader.SetDestination( partnerSfid );
          sendHeader.SetFileFormatCode( IsSecured() || IsCompressed() ? 0 : recordFormat );
          sendHeader.SetMaxRecordSize( CodeLookup.a( recordFormat, IsCompressed() || IsSecured(), maxRecordSize ) );
          // Applied after the date from fileDate, so a non-empty sendingFileDateTime replaces it.
          if( sendingFileDateTime.Length > 0 )
            sendHeader.SetDateFromString( sendingFileDateTime, protocolVersion );
          // Before version 3 only the size in blocks and the restart position are set. Version 3
          // adds the original size, security level, cipher suite, compression, enveloping format,
          // the signed-receipt flag and the description.
          if( protocolVersion != 3 ) {
            sendHeader.SetFileSizeBlocks( GetFileSizeKb() + 1 );
            sendHeader.SetRestartPosition( restartPosition );
          }
          else {
            sendHeader.SetFileSizeBlocks( GetFileSizeKb() + 1 );
            sendHeader.SetOriginalFileSize( GetFileSizeKb() + 1 );
            sendHeader.SetRestartPosition( restartPosition );
            sendHeader.SetSecurityLevel( securityLevel );
            if( IsSecured() || IsSignedReceiptRequested() ) {
              // The cipher-suite code combines cipher and hash. cipherSuite 0 with hash 0, 1 or 2
              // gives 1, 3 or 5, and cipherSuite 1 gives 2, 4 or 6. For example, cipherSuite 1
              // with receiptHashAlgorithm 1 announces 4. Any other cipherSuite leaves the value
              // that Reset set.
              switch(cipherSuite) {
               case 0:
                if( receiptHashAlgorithm == 0 )
                  sendHeader.SetCipherSuite( 1 );
                else if( receiptHashAlgorithm == 1 )
                  sendHeader.SetCipherSuite( 3 );
                else if( receiptHashAlgorithm == 2 )
                  sendHeader.SetCipherSuite( 5 );
                else
                  throw new PgpException( 682, "Invalid receipt hash algorithm." );
                break;
               case 1:
                if( receiptHashAlgorithm == 0 )
                  sendHeader.SetCipherSuite( 2 );
                else if( receiptHashAlgorithm == 1 )
                  sendHeader.SetCipherSuite( 4 );
                else if( receiptHashAlgorithm == 2 )
                  sendHeader.SetCipherSuite( 6 );
                else
                  throw new PgpException( 682, "Invalid receipt hash algorithm." );
                break;
              }
            }
            else
              sendHeader.SetCipherSuite( 0 );
            sendHeader.SetCompressionAlgorithm( IsCompressed() ? 1 : 0 );
            if( !(IsSecured() || IsCompressed()) )
              sendHeader.SetEnvelopingFormat( 0 );
            else
              sendHeader.SetEnvelopingFormat( 1 );
            sendHeader.SetSignedEerpFlag( IsSignedReceiptRequested() ? "Y" : "N" );
            sendHeader.SetVirtualFileDescription( fileDescription );
          }
        }

        /// <summary>
        /// Routed files pass through untouched. All others go through EncodeStream without the
        /// rename, which records the final intermediate file in processedFilePath so SendFileData
        /// can handle it after sending.
        /// </summary>
        private BodyStream PrepareOutgoingStream( BodyStream ah ) {
          BodyStream ao;
          if( IsRouted() )
            ao = ah;
          else
            ao = EncodeStream( ah, "", false );
          return ao;
        }

        /// <summary>
        /// Applies sign, then compress, then encrypt, each stage only when its check holds. Each
        /// stage writes to a file named from CodeLookup.L's result plus a stage suffix, closes its
        /// input, calls FilePath.a() on the previous stage's file and opens its own output as the
        /// next input. A plain file passes through unchanged.
        /// </summary>
        private BodyStream EncodeStream( BodyStream ah, string ao, bool aq ) {
          string at = "";
          string az = "";
          if( IsSecured() || IsCompressed() )
            at = CodeLookup.L( tempPath, ao, SyncRoot );
          if( IsSigned() ) {
            if( signingCertificate == null )
              throw new PgpException( 686, "No certificate was specified." );
            FileOutputSink ba = new FileOutputSink( at + ".signed" );
            CertificateSigner bb = new CertificateSigner( new SmimeLogAdapter( this ), new object() );
            bb.hv( GetHashName( fileHashAlgorithm ) );
            bb.hE( false );
            bb.XX( "IncludeHeaders=false" );
            bb.XX( "IncludeInternalHeaders=false" );
            bb.v( false );
            bb.b( signingCertificate );
            bb.i( ah );
            bb.T( ba );
            bb.x();
            ah.Close();
            ba.Close();
            // az starts empty, so the first stage leaves the caller's source alone, and only
            // intermediate files produced here are passed to FilePath.a().
            if( az.Length > 0 )
              new FilePath( az ).a();
            az = at + ".signed";
            ah = new FileByteSource( az );
          }
          if( IsCompressed() ) {
            BodyStream bd = new FileOutputSink( at + ".compressed" );
            ah = new CompressedContentStream( ah, "", null );
            int be;
            byte[] bf = new byte[ 65536 ];
            while( (be = ah.ReadRange( bf, 0, bf.Length )) > 0 )
              bd.Write( bf, 0, be );
            ah.Close();
            bd.Close();
            if( az.Length > 0 )
              new FilePath( az ).a();
            az = at + ".compressed";
            ah = new FileByteSource( az );
          }
          if( IsEncrypted() ) {
            // Either certificate is enough, and every one that is present is added, so two
            // recipients can share one file.
            if( encryptionCertificate == null && secondEncryptionCertificate == null )
              throw new PgpException( 685, "No certificate was specified." );
            FileOutputSink bi = new FileOutputSink( at + ".encrypted" );
            CertificateSigner bg = new CertificateSigner( new SmimeLogAdapter( this ), new object() );
            bg.hE(false);
            bg.XX(   "IncludeHeaders=false" );
            bg.XX( "IncludeInternalHeaders=false" );
            bg.i(ah);
            bg.T(bi);
            if( encryptionCertificate != null )
              bg.tQ().Add( encryptionCertificate );
            if( secondEncryptionCertificate != null )
              bg.tQ().Add( secondEncryptionCertificate );
            switch(cipherSuite) {
             case 0:
              bg.Z( "3DES" );
              break;
             case 1:
              bg.Z( "AESCBC256" );
              break;
            }
            bg.Q();
            ah.Close();
            bi.Close();
            if( az.Length > 0 )
              new FilePath( az ).a();
            az = at + ".encrypted";
            ah = new FileByteSource( az );
          }
          // With the rename flag set (the EncodeFile setting), the last output is closed and moved
          // to a ".processed" name built from bj.K() and ao. encodedFileName receives its GK()
          // form and nothing is returned. Otherwise the last output stays open and is returned.
          if( aq ) {
            ah.Close();
            FilePath bj = new FilePath( az );
            SystemUtil.MovePath( az, System.IO.Path.Combine( bj.K(), ao + ".processed" ) );
            encodedFileName = new FilePath( System.IO.Path.Combine( bj.K(), ao + ".processed" ) ).GK();
            ah = null;
          }
          else
            processedFilePath = az;
          return ah;
        }

        /// <summary>
        /// Streams the prepared file to the partner after the start-file reply was positive. It
        /// fills data packets with subrecords, honours the buffer size and the credit count, keeps
        /// the receipt hash, and ends with the end-of-file packet (code 84) and its reply.
        /// </summary>
        private void SendFileData() {
          object bt = null;
          bytesSent = 0;
          string ah = GetVirtualFileDate();
          NotifyFileList( 0, new string[] { sendFileName }, virtualFileName, ah, sendHeader.GetDestination(), sendHeader.GetOriginator() );
          BodyStream ao = esu;
          try {
            try {
              if( ao == null )
                ao = new FileByteSource( sendFileName );
              // The receipt hash covers the bytes after encoding, since UpdateCrypto below sees
              // the same bytes that go into the packets.
              if( IsSignedReceiptRequested() && !(IsRouted()) )
                sendHeader.InitCrypto();
              processedFilePath = "";
              ao = PrepareOutgoingStream( ao );
              // Progress events name the encoded intermediate file when there is one, and
              // otherwise the original file.
              string bv = processedFilePath.Length > 0 ? processedFilePath : sendFileName;
              int bu;
              int at = bu = 1;
              int az = 0;
              bytesSent = recordCount = 0;
              // The record size from CodeLookup.a sets the read size, so each read is one record.
              // A result of 0 falls back to reads of 4096 bytes with no record boundaries.
              int ba = CodeLookup.a( recordFormat, IsCompressed() || IsSecured(), maxRecordSize );
              byte[] bb = ba > 0 ? new byte[ ba ] : new byte[ 4096 ];
              int bd = IsSecured() || IsCompressed() ? 0 : recordFormat;
              ao = new ReadStream( ao );
              PacketBuffer be = new PacketBuffer( true );
              be.WriteString( "D" );
              // The loop continues while Read returns 0 or more and stops only on a negative
              // result. A zero-length read adds nothing and goes round again.
              while( (az = ao.Read( bb )) >= 0 ) {
                int bf = 0;
                int bg = localExchange.GetBufferSize();
                bytesSent += az;
                while( bf < az ) {
                  // Each subrecord holds at most 63 bytes and must also fit in the exchange buffer
                  // along with its own header byte. With a buffer of 128, the "D" byte and a
                  // 63-byte subrecord make 65, the next subrecord takes 62 and reaches 128, and
                  // the packet is sent.
                  int bh = Math.Min( 63, az - bf );
                  bh = Math.Min( bh, bg - (be.GetPayloadLength() + 1) );
                  // With fixed records, the subrecord that finishes the current read closes a
                  // record and is counted. Without a record size, the end flag goes only on the
                  // last piece of a read after which b() on the ReadStream returns false.
                  bool bi = ba != 0 && !(bf + bh < az);
                  if( bi )
                    recordCount++;
                  if( ba == 0 )
                    bi = bf + bh >= az && !(((ReadStream) ao).b());
                  be.WriteByte( this.BuildSubrecordHeader( bi, false, bh ) );
                  if( IsSignedReceiptRequested() && !(IsRouted()) )
                    sendHeader.UpdateCrypto( StringUtil.w( bb, bf, bh ) );
                  be.WriteBuffer( bb, bf, bh );
                  bf += bh;
                  // A full packet is sent under SyncRoot so that it cannot interleave with a
                  // command sent from another thread. The progress count excludes the part of the
                  // current read not yet sent.
                  if( be.GetPayloadLength() >= bg ) {
                    be.WriteHeaderLength();
                    bool bk = false;
                    try {
                      Monitor.Enter( bt = SyncRoot, ref bk );
                      SendPacket( be.GetBuffer() );
                    } finally {
                      if (bk) {
                        Monitor.Exit(bt);
                      }
                    }
                    int bj = az - bf;
                    NotifyFileData( 0, bv, virtualFileName, ah, sendHeader.GetDestination(), sendHeader.GetOriginator(), bytesSent - (long) bj, ConfigurableBase.EmptyBytes );
                    // After as many packets as the credit count allows, the sender waits for the
                    // partner's reply before sending more. For example, with credit 3, packets 1
                    // and 2 go straight out and the wait follows packet 3.
                    if( at == GetCreditCount() ) {
                      WaitForResponse();
                      at = 1;
                    }
                    else
                      at++;
                    be = new PacketBuffer( true );
                    be.WriteString( "D" );
                  }
                }
              }
              // Sends the last partly filled packet, unless it holds only the "D" byte, and
              // applies the same credit rule.
              if( be.GetPayloadLength() > 1 ) {
                be.WriteHeaderLength();
                SendPacket( be.GetBuffer() );
                NotifyFileData( 0, bv, virtualFileName, ah, sendHeader.GetDestination(), sendHeader.GetOriginator(), bytesSent, ConfigurableBase.EmptyBytes );
                if( at == GetCreditCount() ) {
                  WaitForResponse();
                  at = bu;
                }
                else
                  at++;
              }
              WaitUntilDeadline();
            }
            catch (Exception bl) {
              throw new PgpException( 679, "Error sending files specified: " + PgpException.c( bl ) );
            }
          }
          finally {
              // The stream is closed only when eqq is set. FilePath.a() is then called on the
              // encoded intermediate file, and close errors are ignored.
              if( ao != null && eqq ) {
                  try {
                      ao.Close();
                      if( MeasureLength( processedFilePath ) > 0 )
                          new FilePath( processedFilePath ).a();
                  } catch( System.IO.IOException ) {}
                  ao = null;
              }
              // Runs even when sending failed, so the hash state is always finished once it was
              // started.
              if( IsSignedReceiptRequested() && !(IsRouted()) )
                  sendHeader.FinishCrypto();
          }
          NotifyFileProgress( 0, sendFileName, virtualFileName, ah, sendHeader.GetDestination(), sendHeader.GetOriginator(), 0, "", bytesSent,
          sendHeader.GetFileDataString(), new bool[] { true } );
          // The end-of-file packet carries recordCount and bytesSent, so both must be final before
          // it is built. The partner's end-file reply is handled at once.
          SendAndHandle( 84 );
        }

        /// <summary>
        /// Packs a subrecord header byte: bit 7 is the first flag, bit 6 the second and the low 6
        /// bits the length. For example, true, false and 63 give 128 + 63 = 191. Lengths above 63
        /// wrap, because only the low 6 bits are kept.
        /// </summary>
        private byte BuildSubrecordHeader( bool ah, bool ao, int aq ) {
          int at = 0;
          at += ah ? 128 : 0;
          at += ao ? 64 : 0;
          at += aq & 63;
          byte az = (byte) at;
          return az;
        }

        private void SendAndHandle( int ah ) {
          SendCommand( ah, true );
        }

        /// <summary>
        /// Builds and sends one command packet from the current state. With ao set, it then waits
        /// for the reply and dispatches it. Failures while building or sending become code 678.
        /// Errors from the wait or the dispatch pass through unwrapped, because those calls sit
        /// outside the try block.
        /// </summary>
        private void SendCommand( int ah, bool ao ) {
          // Evaluates to true only for code 78 when protocolVersion is below 2, which is the
          // single combination refused here.
          if( !(ah != 78 || !(protocolVersion < 2)) )
            throw new PgpException( 688, "NERPs are unsupported in protocol version 1.2 and 1.3." );
          PacketBuffer aq = new PacketBuffer( true );
          try {
            int ba = ah;
            switch(ba) {
              case 88:
                localExchange.WriteRecord( aq );
                break;
              case 72:
                sendHeader.WriteRecord( aq, protocolVersion );
                break;
              case 82:
                aq.WriteString( "R" );
                break;
              case 67:
                aq.WriteString( "C" );
                aq.WritePaddedString( "", 2, "Reserved" );
                break;
              // A positive start-file reply with a zero answer count, 17 digits wide on version 3
              // and 9 digits wide before it.
              case 50:
                if( protocolVersion == 3 ) {
                  aq.WriteString( "2" );
                  aq.WritePaddedNumber( 0L, 17, "" );
                }
                else {
                  aq.WriteString( "2" );
                  aq.WritePaddedNumber( 0L, 9, "" );
                }
                break;
              // Sends answerReasonCode and answerReasonText as HandleStartFile set them, plus the
              // retry flag. Only version 3 adds the 3-digit text length and the text.
              case 51:
                aq.WriteString( "3" );
                aq.WriteString( answerReasonCode );
                aq.WriteString( allowRetry ? "Y" : "N" );
                if( protocolVersion == 3 ) {
                  aq.WritePaddedNumber( (long) answerReasonText.Length, 3, "Answer Reason Length" );
                  aq.WriteString( answerReasonText );
                }
                break;
              case 53:
                aq.WriteString( "5" );
                aq.WritePaddedNumber( 99L, 2, "" );
                break;
              // A refusal also moves sessionState back to 2, so the session is counted as idle
              // rather than awaiting a receipt.
              case 52:
                aq.WriteString( "4" );
                aq.WriteString( fileAccepted ? "Y" : "N" );
                if( !(fileAccepted) )
                  sessionState = 2;
                break;
              case 84:
                // The record count and byte total use 17 digits each on version 3, and 9 and 12
                // digits before it. A total too large for the narrower fields depends on how
                // WritePaddedNumber treats the overflow.
                if( protocolVersion == 3 ) {
                  aq.WriteString( "T" );
                  aq.WritePaddedNumber( (long) recordCount, 17, "" );
                  aq.WritePaddedNumber( bytesSent, 17, "Total Sent" );
                }
                else {
                  aq.WriteString( "T" );
                  aq.WritePaddedNumber( (long) recordCount, 9, "" );
                  aq.WritePaddedNumber( bytesSent, 12, "Total Sent" );
                }
                break;
              case 80:
                aq.WriteString( "P" );
                break;
              case 70:
                // endSessionRecord is reset right after it is written, so a reason code set for
                // one end-session packet never carries into a later one.
                endSessionRecord.WriteRecord( aq, protocolVersion );
                endSessionRecord.Reset();
                break;
              case 69:
                outgoingReceipt.WriteRecord( aq, protocolVersion, IsSignedReceiptRequested() ? receiptSigningCertificate : null, SyncRoot, IsRouted() );
                break;
              case 78:
                outgoingReceipt.WriteReasonRecord( aq, protocolVersion, IsSignedReceiptRequested() ? receiptSigningCertificate : null, SyncRoot, IsRouted() );
                break;
              case 74:
                aq.WriteString( "J" );
                break;
            }
            // The header length is written only after all content, and the packet is traced after
            // wc, so the log shows what was actually handed over.
            aq.WriteHeaderLength();
            wc( aq.GetBuffer() );
            TracePacket( 0, aq.GetBuffer() );
          } catch (Exception at) {
            throw new PgpException( 678, "Error building packet to send: " + PgpException.c( at ) );
          }
          if( ao ) {
            WaitForResponse();
            HandlePacket();
          }
        }

        /// <summary>
        /// Only sessions on a version other than 3 (by Gv()) run WT() before the base disconnect in
        /// JB().
        /// </summary>
        private void DropConnection() {
          if( IsProtocolVersionLegacy() )
            WT();
          base.JB();
        }

        /// <summary>
        /// Checks the partner's start-session packet. When versions differ and
        /// enforceProtocolVersion is set, it sends end-session reason 10 and throws. Otherwise the
        /// session takes the partner's version. The partner's SSID and password must equal the
        /// expected values exactly, or codes 672 and 674 are thrown.
        /// </summary>
        private void HandleStartSession() {
          remoteExchange.ParseRecord( packet, 0 );
          if( remoteExchange.GetSecurityLevelCode() != GetProtocolVersion() && enforceProtocolVersion ) {
            endSessionRecord.SetReasonCode( 10 );
            SendCommand( 70, false );
            throw new PgpException( 671, "Server does not support current OFTP version." );
          }
          SetProtocolVersion( remoteExchange.GetSecurityLevelCode() );
          if( !(remoteExchange.GetRemoteSsid().Equals( expectedSsid )) )
            throw new PgpException( 672, "Server supplied an invalid SSID code." );
          if( !(remoteExchange.GetRemotePassword().Equals( expectedPassword )) )
            throw new PgpException( 674, "Server supplied an invalid password." );
          // The partner may not announce a larger credit than this side offered. The session then
          // adopts the partner's value, and the buffer size drops to the smaller of the two. For
          // example, 4096 offered and 2048 announced gives 2048.
          if( GetCreditCount() < remoteExchange.GetCredit() )
            throw new PgpException( 671, "OFTP protocol error." );
          SetCreditCount( remoteExchange.GetCredit() );
          if( remoteExchange.GetBufferSize() < localExchange.GetBufferSize() )
            localExchange.SetBufferSize( remoteExchange.GetBufferSize() );
          if( protocolVersion == 3 ) {
            // On version 3 both sides must agree on secure authentication. The error text depends
            // on which side asked for it.
            if( HasSecureAuthorization() != remoteExchange.IsSigned() ) {
              if( UsesSecureAuthentication() )
                throw new PgpException( 671, "Server does not support secure authorization." );
              throw new PgpException( 671, "Server requires secure authorization." );
            }
          }
        }

        /// <summary>
        /// Answers the partner's challenge. Bytes 1 and 2 give the blob length through
        /// PacketBuffer.CombineBytes, and the blob starts at byte 3. It is handed to a
        /// CertificateSigner with the authentication and private-key certificates, and the Qj()
        /// output goes back in an "S" packet.
        /// </summary>
        private void HandleAuthChallenge() {
          int ah = PacketBuffer.CombineBytes( packet[1], packet[2] );
          byte[] ao = StringUtil.w( packet, 3, ah );
          CertificateSigner aq = new CertificateSigner( new SmimeLogAdapter( this ), new object() );
          string az;
          try {
            aq.Pc( ao );
            aq.b( authenticationCertificate );
            aq.c( privateKeyCertificate );
            aq.O();
          } catch (Exception at) {
            az = "Authentication failed: " + PgpException.c( at );
            endSessionRecord.SetReasonCode( 12 );
            endSessionRecord.SetReasonText( az );
            SendCommand( 70, false );
            throw new PgpException( 671, az );
          }
          PacketBuffer ba = new PacketBuffer( true );
          ba.WriteString( "S" );
          ba.WriteRaw( aq.Qj() );
          ba.WriteHeaderLength();
          SendPacket( ba.GetBuffer() );
          WaitForResponse();
          HandlePacket();
        }

        /// <summary>
        /// Decides whether to accept a file the partner offers. It checks the receive capability
        /// and the addresses, adopts the file's format and security settings, builds and checks the
        /// target path, asks the sink, and then sends a positive reply (50) or a refusal (51).
        /// </summary>
        private void HandleStartFile() {
          receiveHeader.ParseRecord( packet,  0 , protocolVersion );
          answerReasonCode = "";
          answerReasonText = "";
          // When localExchange shows no send-or-receive capability, the file is refused with
          // reason 14 and receiving ends, so ReceiveFiles stops waiting.
          if( !(localExchange.HasSendOrReceive()) ) {
            answerReasonCode = 14 + "";
            answerReasonText = "The client cannot receive files (SSIDSR=S).";
            SendCommand( 51,  true );
            receiving = false;
          } else {
            // With acceptAnySfidCode set, the file's own addresses become this session's local and
            // partner SFIDs instead of being checked.
            if( acceptAnySfidCode ) {
              localSfid = receiveHeader.GetDestination();
              partnerSfid = receiveHeader.GetOriginator();
            }
            else {
              // The destination must match either the local SFID or the local SSID. Otherwise the
              // file is refused with reason "02", the session is closed and the exception is
              // thrown. A wrong originator throws without a refusal being sent.
              if( !(localSfid.Equals( receiveHeader.GetDestination() )) && !(localExchange.GetRemoteSsid().Equals( receiveHeader.GetDestination() )) ) {
                answerReasonCode = "0" + 2;
                answerReasonText = "Unexpected destination.";
                SendCommand( 51,  true );
                CloseSessionGracefully();
                throw new PgpException( 676, "Server returned an invalid client SFID code." );
              }
              if( !(partnerSfid.Equals( receiveHeader.GetOriginator() )) )
                throw new PgpException( 673, "Server supplied an invalid SFID code." );
            }
            // The received format code is taken as it stands, without the 0 to 3 clamp in
            // SetRecordFormat. recordCount restarts only for formats 2 and 3, the only ones
            // HandleDataPacket counts.
            recordFormat = receiveHeader.GetFileFormatCode();
            if( recordFormat == 2 || recordFormat == 3 )
              recordCount = 0;
            maxRecordSize = receiveHeader.GetMaxRecordSize();
            if( protocolVersion == 3 ) {
              restartPosition = receiveHeader.GetRestartPosition();
              securityLevel = receiveHeader.GetSecurityLevel();
              compressionEnabled = receiveHeader.GetCompressionAlgorithm() == 1;
              signedReceiptRequested = StringUtil.DP( receiveHeader.GetSignedEerpFlag(), "Y" );
              fileDescription = receiveHeader.GetVirtualFileDescription();
            }
            else
              restartPosition = receiveHeader.GetRestartPosition();
            // The target name is the expanded receivedFileNameFormat combined with baseDirectory.
            // It must resolve inside that directory. For example, with base "in", an expanded name
            // of "../x" resolves outside it and is rejected with code 671.
            receivedFileNames[0] = baseDirectory.Length == 0 ? "" : System.IO.Path.Combine( baseDirectory,receiveHeader.ExpandTemplate( receivedFileNameFormat ) );
            if( receivedFileNames[0].Length > 0 && !(IsInsideDirectory( baseDirectory, receivedFileNames[0] )) ) {
              receivedFileNames[0] = "";
              throw new PgpException( 671, "Server supplied an invalid virtual file name." );
            }
            // One-element arrays let the sink change, by reference, whether to accept, the target
            // name, the overwrite choice, the reason code and the reason text.
            bool[] ah = new bool[] { true };
            bool[] ao = new bool[] { overwriteFile };
            int[] aq = new int[1];
            string[] at = new string[] { "" };
            NotifyFileOffer( receiveHeader.GetVirtualFileName(), receiveHeader.FormatFileDate( virtualFileDateFormat ), receiveHeader.GetDestination(), receiveHeader.GetOriginator(), ah, receivedFileNames, ao, aq, at );
            // The hash state starts before the reply is sent, so the first data packet already
            // finds it ready.
            if( IsSignedReceiptRequested() && !(IsRouted()) )
              receiveHeader.InitCrypto();
            answerReasonCode = "";
            // A refusal from the sink turns its numeric reason into a code through CodeLookup.YWu.
            // When the sink gave no text, the text comes from CodeLookup.YWd.
            if( !(ah[0]) ) {
              answerReasonCode = CodeLookup.YWu( aq[0] );
              answerReasonText = at[0];
              if( answerReasonText == null || answerReasonText.Length == 0 )
                answerReasonText = CodeLookup.YWd( answerReasonCode );
            }
            else {
              // When esw is set the data goes to that stream and no file name is used. Otherwise,
              // if FilePath.L() holds for the target, overwrite off refuses with reason 13 and
              // overwrite on calls a() on it now.
              if( esw != null )
                receivedFileNames[0] = "";
              else {
                if( !(ao[0]) && new FilePath( receivedFileNames[0] ).L() ) {
                  answerReasonCode = "" + 13;
                  answerReasonText = "File exists and overwrite is set to false.";
                }
                else if( ao[0] && new FilePath( receivedFileNames[0] ).L() )
                  new FilePath( receivedFileNames[0] ).a();
              }
            }
            // A refusal sends code 51 and handles the reply. Acceptance resets the credit counter
            // and sends code 50 without waiting, because data packets come next.
            if( answerReasonCode.Length > 0 )
              SendAndHandle( 51 );
            else {
              NotifyFileList( 1, receivedFileNames, receiveHeader.GetVirtualFileName(), receiveHeader.FormatFileDate( virtualFileDateFormat ), receiveHeader.GetDestination(), receiveHeader.GetOriginator() );
              dataPacketCount = 0;
              SendCommand( 50, false );
            }
          }
        }

        /// <summary>
        /// Compares full paths without regard to case. The trailing separator stops a sibling such
        /// as "C:\inbox\f" from matching the root "C:\in". Any failure to resolve either path
        /// counts as outside.
        /// </summary>
        private static bool IsInsideDirectory( string dir, string path ) {
          try {
            string root = System.IO.Path.GetFullPath( dir );
            if( !(root.EndsWith( System.IO.Path.DirectorySeparatorChar.ToString() )) )
              root += System.IO.Path.DirectorySeparatorChar;
            string full = System.IO.Path.GetFullPath( path );
            return full.StartsWith( root, StringComparison.OrdinalIgnoreCase );
          } catch (Exception) {
            return false;
          }
        }

        private void HandleStartFilePositive() {
          string ah = StringUtil.wM( packet, 1, packet.Length - 2 );
        }

        /// <summary>
        /// Always throws. The reason code comes from bytes 1 and 2 and the retry flag from byte 3.
        /// On version 3, a 3-digit text length at byte 4 and the partner's text from byte 7 give a
        /// message such as "13: text". Without text, the message comes from CodeLookup.YWq, or from
        /// fixed text for reason 13.
        /// </summary>
        private void HandleStartFileNegative() {
          int ah = int.Parse( StringUtil.wM( packet, 1, 2 ) );
          string ao = StringUtil.wM( packet, 3, 1 );
          if( StringUtil.DP( ao, "y" ) )
            retry = true;
          if( protocolVersion == 3 ) {
            int aq = int.Parse( StringUtil.wM( packet, 4, 3 ) );
            if( aq > 0 ) {
              string at = aq > 0 ? StringUtil.wM( packet, 7, aq ) : "";
              throw new PgpException( 671, ah + ": " + at );
            }
          }
          string az = CodeLookup.YWq( ah );
          if( ah == 13 )
              az = "File exists and overwrite is set to false.";
          throw new PgpException( 671, az );
        }

        /// <summary>
        /// Byte 1 of the positive end-file reply, or the sendCdAfterEfpa option, makes this side
        /// hand over the turn with code 82 and handle the reply.
        /// </summary>
        private void HandleEndFilePositive() {
          string ah = StringUtil.wM( packet, 1, 1 );
          if( ah.Equals( "Y" ) || sendCdAfterEfpa )
            SendAndHandle( 82 );
        }

        /// <summary>
        /// Handles a positive receipt for a file this side sent. The receipt's destination and
        /// originator are stored back as localSfid and partnerSfid, and the sink is told with
        /// direction 0.
        /// </summary>
        private void HandleEndToEndResponse() {
          incomingReceipt.ParseRecord( packet, 0, protocolVersion );
          SetLocalSfid( incomingReceipt.GetDestination() );
          SetLocalSfidCode( incomingReceipt.GetOriginator() );
          string[] ah = new string[ 1 ];
          ah[ 0 ] = incomingReceipt.GetFileDataString();
          NotifyIncomingFile( incomingReceipt.GetVirtualFileName(), incomingReceipt.GetFormattedDate( virtualFileDateFormat ), incomingReceipt.GetDestination(), incomingReceipt.GetOriginator(), incomingReceipt.GetCreator(), incomingReceipt.GetReasonCode(), incomingReceipt.GetReasonText(), ah, incomingReceipt.GetDescriptionString(), 0 );
          byte[] ao = StringUtil.x( ah[ 0 ] );
          byte[] aq = incomingReceipt.GetDescriptionData();
          // Only a receipt that carries hash data and is not routed is checked. The converted
          // string must equal GetFileData(), or code 682 is thrown. The description data then goes
          // to a CertificateSigner with receiptVerificationCertificate through Pc, s and i.
          if( ao.Length > 0 && !(IsRouted()) ) {
            if( !(ByteBuffer.ContentEquals( ao, incomingReceipt.GetFileData() )) )
              throw new PgpException( 682, "Received hash did not match original hash." );
            CertificateSigner at = new CertificateSigner( new SmimeLogAdapter( this ), new object() );
            at.hE( false );
            at.Pc( aq );
            at.s( receiptVerificationCertificate );
            at.i();
          }
        }

        /// <summary>
        /// Handles a negative receipt. It parses the other record layout, runs the same address
        /// update, event and hash check as the positive receipt, and then reports the reason
        /// through CodeLookup.YWr unless the file was routed.
        /// </summary>
        private void HandleNegativeEndResponse() {
          incomingReceipt.ParseAlternateRecord( packet, 0, protocolVersion );
          SetLocalSfid( incomingReceipt.GetDestination() );
          SetLocalSfidCode( incomingReceipt.GetOriginator() );
          string[] ah = new string[ 1 ];
          ah[ 0 ] = incomingReceipt.GetFileDataString();
          NotifyIncomingFile( incomingReceipt.GetVirtualFileName(), incomingReceipt.GetFormattedDate( virtualFileDateFormat ), incomingReceipt.GetDestination(), incomingReceipt.GetOriginator(), incomingReceipt.GetCreator(), incomingReceipt.GetReasonCode(), incomingReceipt.GetReasonText(), ah, incomingReceipt.GetDescriptionString(), 0 );
          byte[] ao = StringUtil.x( ah[ 0 ] );
          byte[] aq = incomingReceipt.GetDescriptionData();
          if( ao.Length > 0 && !(IsRouted()) ) {
            if( !(ByteBuffer.ContentEquals( ao, incomingReceipt.GetFileData() )) )
              throw new PgpException( 682, "Received hash did not match original hash." );
            CertificateSigner at = new CertificateSigner( new SmimeLogAdapter( this ), new object() );
            at.hE( false );
            at.Pc( aq );
            at.s( receiptVerificationCertificate );
            at.i();
          }
          if( !(IsRouted()) ) {
            string az = CodeLookup.YWr( incomingReceipt.GetReasonCode() );
            NotifyStatus( 671, az );
          }
        }

        /// <summary>
        /// Turns an end-session packet into an exception. Bytes 1 and 2 hold the reason. On version
        /// 3, a packet longer than 6 bytes adds the partner's text through a 3-digit length at byte
        /// 3. For example, "F09003abc" gives "Timeout. (abc)".
        /// </summary>
        private void HandleEndSession() {
          int ah = int.Parse( StringUtil.wM( packet, 1, 2 ) );
          string ao = "";
          switch(ah) {
            case 1:
              ao += "Command not recognized.";
              break;
            case 2:
              ao += "Protocol violation.";
              break;
            case 3:
              ao += "Invalid client SSID code.";
              break;
            case 4:
              ao += "Invalid client password.";
              break;
            case 5:
              ao += "Local site emergency close down.";
              break;
            case 6:
              ao += "Command contained invalid data.";
              break;
            case 7:
              ao += "Exchange Buffer size error.";
              break;
            case 8:
              ao += "Resources not available.";
              break;
            case 9:
              ao += "Timeout.";
              break;
            case 10:
              ao += "Mode or capabilities incompatible.";
              break;
            case 11:
              ao += "Invalid challenge response.";
              break;
            case 12:
              ao += "Secure authentication requirements incompatible";
              break;
            case 99:
              ao += "Unspecified OFTP protocol error.";
              break;
            }
          if( protocolVersion == 3 && packet.Length > 6 ) {
            int aq = int.Parse( StringUtil.wM( packet, 3, 3 ) );
            string at = StringUtil.wM( packet, 6, aq );
            if( at.Length > 0 )
              ao = ao + " (" + at + ")";
          }
          // Reason 9 uses code 201, which RunAction handles specially, and reasons 3 and 4 get
          // codes of their own. An unknown reason does not throw; it only ends receiving.
          switch(ah) {
            case 1:
              throw new PgpException( 671, ao );
            case 2:
              throw new PgpException( 671, ao );
            case 3:
              throw new PgpException( 675, ao );
            case 4:
              throw new PgpException( 677, ao );
            case 5:
              throw new PgpException( 671, ao );
            case 6:
              throw new PgpException( 671, ao );
            case 7:
              throw new PgpException( 671, ao );
            case 8:
              throw new PgpException( 671, ao );
            case 9:
              throw new PgpException( 201, ao );
            case 10:
              throw new PgpException( 671, ao );
            case 11:
              throw new PgpException( 671, ao );
            case 12:
              throw new PgpException( 671, ao );
            case 99:
              throw new PgpException( 671, ao );
            default:
              receiving = false;
              break;
          }
        }

        /// <summary>
        /// Always throws, after receiving is cleared so that ReceiveFiles' wait loop can end. The
        /// message starts with "[EFNA:n]" and the reason text from CodeLookup.YWk, with the
        /// partner's text added on version 3 as in HandleEndSession.
        /// </summary>
        private void HandleEndFileNegative() {
          int ah = int.Parse( StringUtil.wM( packet, 1, 2 ) );
          string ao = "[EFNA:" + ah + "] ";
          ao += CodeLookup.YWk( ah );
          if( protocolVersion == 3 && packet.Length > 6 ) {
            int aq = int.Parse( StringUtil.wM( packet, 3, 3 ) );
            string at = StringUtil.wM( packet, 6, aq );
            if( at.Length > 0 )
              ao = ao + " (" + at + ")";
          }
          receiving = false;
          throw new PgpException( 671, ao );
        }

        /// <summary>
        /// Keeps only the low 6 bits of the header byte. For example, 191 gives 63, so the two flag
        /// bits never affect the length.
        /// </summary>
        private static int GetSubrecordLength( byte[] ah ) {
          short ao = (short) (ah[ 0 ] & 255);
          int aq = (byte) (ao & 63);
          return aq;
        }

        /// <summary>
        /// Processes one received data packet. It walks the subrecords from byte 1: each header
        /// byte gives the length of the data after it, which is hashed when a signed receipt is
        /// due, written out, and counted as a record for formats 2 and 3 when the file is neither
        /// secured nor compressed.
        /// </summary>
        private void HandleDataPacket() {
          // Before anything is opened, a target for which FilePath.L() holds throws code 681 when
          // overwrite is off. This covers data arriving without a start-file check.
          if( outputStream == null && esw == null ) {
            if( outputStream == null && !(overwriteFile) && receivedFileNames[ 0 ].Length > 0 && new FilePath( receivedFileNames[ 0 ] ).L() )
              throw new PgpException( 681, "Local file exists and overwrite is set to false." );
          }
          dataPacketCount++;
          for( int ah = 1; ah < packet.Length; ) {
            int ao = GetSubrecordLength( StringUtil.w( packet, ah, 1 ) );
            ah++;
            if( IsSignedReceiptRequested() && !(IsRouted()) )
              receiveHeader.UpdateCrypto( StringUtil.w( packet, ah, ao ) );
            WriteReceivedData( packet, ah, ao );
            ah += ao;
            if( !(IsSecured() || IsCompressed() || recordFormat != 2 && recordFormat != 3) )
              recordCount++;
          }
          // Once as many data packets as the credit count allows have arrived, a credit packet
          // ("C" plus two reserved characters) is sent and the counter restarts. For example, with
          // credit 7 it goes after the 7th packet.
          if( dataPacketCount >= GetCreditCount() ) {
            try {
              PacketBuffer aq = new PacketBuffer( true );
              aq.WriteString( "C" );
              aq.WritePaddedString( "", 2, "Reserved" );
              aq.WriteHeaderLength();
              SendPacket( aq.GetBuffer() );
              dataPacketCount = 0;
            } catch (Exception at) {
              throw new PgpException( 678, "Error sending packet: " + PgpException.c( at ) );
            }
          }
        }

        /// <summary>
        /// Runs when ReceiveData finishes an end-of-file packet. It finishes the hash, closes the
        /// output, decodes an intermediate file into the target, lets the sink accept or reject the
        /// file, and then wakes ReceiveFiles.
        /// </summary>
        private void HandleEndFile() {
          if( IsSignedReceiptRequested() && !(IsRouted()) )
            receiveHeader.FinishCrypto();
          try {
            // The output is released before decoding because DecodeFile reopens the finished file
            // by name. A stream set in esw is closed only when eqq is set.
            if( outputStream != null ) {
              outputStream.Close();
            }
            else if( esw != null && eqq ) {
              esw.Close();
            }
            outputStream = null;
            if( tempFilePath.Length > 0 )
              DecodeFile( receivedFileNames[ 0 ], tempFilePath );
          } catch (Exception ah) {
            NotifyStatus( 679, "Error closing file: " + PgpException.c( ah ) );
            throw new PgpException( 679, "Error closing file: " + PgpException.c( ah ) );
          }
          fileAccepted = true;
          bool[] ao = new bool[] { fileAccepted };
          NotifyFileProgress( 1, receivedFileNames[ 0 ], receiveHeader.GetVirtualFileName(), receiveHeader.FormatFileDate( virtualFileDateFormat ), receiveHeader.GetDestination(), receiveHeader.GetOriginator(), outgoingReceipt.GetReasonCode(), outgoingReceipt.GetReasonText(), bytesReceived, receiveHeader.GetFileDataString(), ao );
          fileAccepted = ao[ 0 ];
          // Receipt status is reported only for a coded file name addressed to the local SSID.
          if( receiveHeader.IsFileNameCoded() && receiveHeader.GetDestination().Equals( localExchange.GetRemoteSsid() ) )
            NotifyReceiptStatus( receivedFileNames[ 0 ], receiveHeader.GetFileNameCode() );
          // Both flags must be set before the pulse, because ReceiveFiles checks receiving and
          // then fileReceived after it wakes.
          fileReceived = true;
          receiving = false;
          SystemUtil.PulseAll( SyncRoot );
        }

        /// <summary>
        /// Undoes the sender's stages in reverse: decrypt, then decompress, then check the
        /// signature. Each stage writes to a file named from CodeLookup.L plus a suffix, calls a()
        /// on its input when it succeeds and moves on. A failed stage sets its reason (33, 32 or
        /// 31) on the outgoing receipt unless one is already set, reports it and skips the later
        /// stages.
        /// </summary>
        private string DecodeFile( string ah, string ao ) {
          BodyStream aq = null;
          BodyStream at = null;
          bool az = false;
          string ba = "";
          string bb = "";
          string bd = "";
          try {
            if( IsEncrypted() ) {
              try {
                ba = CodeLookup.L( tempPath, ah + ".decrypted", SyncRoot );
                CertificateSigner be = new CertificateSigner( new SmimeLogAdapter( this ), new object() );
                be.b( decryptionCertificate );
                be.c( privateKeyCertificate );
                be.Pu( ao );
                be.Pd( ba );
                be.O();
                new FilePath( ao ).a();
                ao = ba;
              } catch (Exception bf) {
                outgoingReceipt.SetReasonCodeIfEmpty( 33 );
                outgoingReceipt.SetReasonTextIfEmpty( CodeLookup.YWr( 33 ) );
                NotifyStatus( 671, 33 + ":" + CodeLookup.YWr( 33 ) + " (" + PgpException.c( bf ) + ")" );
                az = true;
              }
              finally {
              // When the stage did not succeed, its output was never adopted, so that name is
              // passed to CodeLookup.YWo.
              if( !(ao.Equals( ba )) )
                  CodeLookup.YWo( ba );
              }
            }
            if( !(az) && IsCompressed() ) {
              try {
                bb = CodeLookup.L( tempPath, ah + ".decompressed", SyncRoot );
                aq = new FileByteSource( ao );
                at = new FileOutputSink( bb );
                SmimeProcessor bg = new SmimeProcessor( null, SyncRoot, at, true );
                bg.SetGuiAvailable( IsGuiAvailable() );
                bg.SetUseMasterThread( false );
                bg.SetVerificationStarted( false );
                bg.ProcessMessage( "Content-Type: application/pkcs7-mime; smime-type=compressed-data;", aq );
                aq.Close();
                aq = null;
                at.Close();
                at = null;
                new FilePath( ao ).a();
                ao = bb;
              } catch (Exception bu) {
                outgoingReceipt.SetReasonCodeIfEmpty( 32 );
                outgoingReceipt.SetReasonTextIfEmpty( CodeLookup.YWr( 32 ) );
                NotifyStatus( 671, 32 + ":" + CodeLookup.YWr( 32 ) + " (" + PgpException.c( bu ) + ")" );
                az = true;
              }
              finally {
              if( aq != null ) {
                  try {
                        aq.Close();
                        aq = null;
                  } catch (System.IO.IOException) {}
              }
              if( at != null ) {
                  try {
                    at.Close();
                    at = null;
                  } catch (System.IO.IOException)
                  {}
              }
              if( !(ao.Equals( bb )) )
                CodeLookup.YWo( bb );
              }
            }
            if( !(az) && IsSigned() ) {
              try {
                bd = CodeLookup.L( tempPath, ah + ".verified", SyncRoot );
                aq = new FileByteSource( ao );
                at = new FileOutputSink( bd );
                CertificateSigner be = new CertificateSigner( new SmimeLogAdapter( this ), new object() );
                if( secondVerificationCertificate != null )
                  be.j().Add( secondVerificationCertificate );
                if( verificationCertificate != null )
                  be.j().Add( verificationCertificate );
                be.i( aq );
                be.T( at );
                be.i();
                aq.Close();
                aq = null;
                at.Close();
                at = null;
                new FilePath( ao ).a();
                ao = bd;
              } catch (Exception cc) {
                outgoingReceipt.SetReasonCodeIfEmpty( 31 );
                outgoingReceipt.SetReasonTextIfEmpty( CodeLookup.YWr( 31 ) );
                NotifyStatus( 671, 31 + ":" + CodeLookup.YWr( 31 ) + " (" + PgpException.c( cc ) + ")" );
                az = true;
              }
              finally {
              if( aq != null ) {
                  try {
                    aq.Close();
                    aq = null;
                  } catch (System.IO.IOException) {}
              }
              if( at != null ) {
                  try {
                    at.Close();
                    at = null;
                  } catch (System.IO.IOException) {}
              }
              if( !(ao.Equals( bd )) )
                CodeLookup.YWo( bd );
              }
            }
            // Only secured or compressed files were written to an intermediate name. On error the
            // last file goes through a() when deleteOnError is set. On success the target, when
            // overwrite is on, goes through a(), and the result is moved to the target name; a
            // failed move throws code 679.
            if( IsSecured() || IsCompressed() ) {
              if( az ) {
                if( deleteOnError )
                  new FilePath( ao ).a();
              }
              else {
                if( overwriteFile )
                  new FilePath( ah ).a();
                if( !(SystemUtil.MovePath( ao, ah )) ) {
                  NotifyStatus( 679, "Error processing file: Failed to move the result file from '" + ao + "' to '" + ah + "'." );
                  throw new PgpException( 679, "Error processing file: Failed to move the result file from '" + ao + "' to '" + ah + "'." );
                }
              }
            }
          } catch (Exception bi) {
            NotifyStatus( 679, "Error processing file: " + PgpException.c( bi ) );
            throw new PgpException( 679, "Error processing file: " + PgpException.c( bi ) );
          }
          string bj = ah;
          return bj;
        }

        /// <summary>
        /// Writes one subrecord's data. The output is chosen lazily on the first write of each
        /// file. A stream in esw is wrapped in an SmimeProcessor set up from the routing and
        /// security checks. Otherwise a file is opened, under a ".tmp" name from CodeLookup.L when
        /// the data must be decoded later.
        /// </summary>
        private void WriteReceivedData( byte[] ah, int ao, int aq ) {
          try {
            if( outputStream == null && esw != null ) {
              SmimeProcessor at;
              at = new SmimeProcessor( new SmimeLogAdapter( this ), SyncRoot, esw );
              at.SetGuiAvailable( IsGuiAvailable() );
              at.SetUseMasterThread( !(IsRouted()) && IsEncrypted() );
              at.ApplySecurityApiMode( !(IsRouted()) && IsCompressed() );
              at.SetVerificationStarted( !(IsRouted()) && IsSigned() );
              at.SetRecipientCertificate( decryptionCertificate );
              at.SetRolloverCertificate( privateKeyCertificate );
              if( secondVerificationCertificate != null )
                at.AddCertificate( secondVerificationCertificate );
              if( verificationCertificate != null )
                at.AddCertificate( verificationCertificate );
              at.SetStateFlag( false );
              outputStream = new StreamWrapper2( at, eqq );
            }
            // With neither esw nor a target name, no output is opened. The bytes are still counted
            // and passed to the sink's data event but not written.
            if( outputStream == null && receivedFileNames[ 0 ].Length > 0 ) {
              bytesReceived = 0L;
              string az = receivedFileNames[ 0 ];
              if( (IsSecured() || IsCompressed()) && !(IsRouted()) ) {
                az = CodeLookup.L( tempPath, az + ".tmp", SyncRoot );
                tempFilePath = az;
              }
              else
                tempFilePath = "";
              outputStream = new FileOutputSink( az );
            }
            bytesReceived += (long) aq;
            string ba = tempFilePath.Length > 0 ? tempFilePath : receivedFileNames[ 0 ];
            NotifyFileData( 1, ba, receiveHeader.GetVirtualFileName(), receiveHeader.FormatFileDate( virtualFileDateFormat ), receiveHeader.GetDestination(), receiveHeader.GetOriginator(), bytesReceived, StringUtil.w( ah, ao, aq ) );
            if( outputStream != null )
              outputStream.Write( ah, ao, aq );
          } catch (Exception bb) {
            NotifyStatus( 679, "Error writing data to file: " + PgpException.c( bb ) );
            throw new PgpException( 679, "Error writing data to file: " + PgpException.c( bb ) );
          }
        }

        /// <summary>
        /// Called with each incoming chunk. It gathers the 4 header bytes, allocates the body from
        /// the length in them, gathers the body, and then processes the completed packet. For
        /// example, a header length of 132 requests a body of 128 bytes. A length of exactly 4 is
        /// an empty packet and goes straight back to header reading.
        /// </summary>
        public override void ReceiveData( byte[] ah, bool ao ) {
          try {
            switch(readState) {
             case 0:
              IoUtil.CopyArray( ah, 0, headerBytes, headerOffset, ah.Length );
              headerOffset += ah.Length;
              if( headerOffset < headerBytes.Length )
                wK( headerBytes.Length - headerOffset );
              else {
                int aq = StringUtil.a( headerBytes, 1, 3 );
                if( aq - headerOffset == 0 ) {
                  wK( 4 );
                  headerOffset = 0;
                }
                else {
                  packet = new byte[ aq - headerOffset ];
                  wK( aq - headerOffset );
                  packetOffset = 0;
                  readState = 1;
                }
              }
              break;
             case 1:
              IoUtil.CopyArray( ah, 0, packet, packetOffset, ah.Length );
              packetOffset += ah.Length;
              if( packetOffset < packet.Length )
                wK( packet.Length - packetOffset );
              else {
                // Data packets are written before the trace, while end-of-file is handled after
                // it, so the log shows the end-of-file packet before the file is closed and its
                // receipt is prepared.
                if( packet[ 0 ] == 68 )
                  HandleDataPacket();
                wK( 4 );
                readState = 0;
                TracePacket( 1, packet );
                if( packet[ 0 ] == 84 )
                  HandleEndFile();
                headerOffset = 0;
                // Clearing the flag here, for every packet, releases any thread blocked in
                // WaitForResponse.
                waitingForResponse = false;
                // An end-session packet that arrives during an active transfer drops the
                // connection and raises at once, because no WaitForResponse may be waiting to
                // dispatch it.
                if( sessionActive && packet[ 0 ] == 70 ) {
                  DropConnection();
                  HandleEndSession();
                }
              }
              break;
            }
          } catch (Exception at) {
            SetError( at is PgpException ? (PgpException) at : new PgpException( at ) );
          }
          SystemUtil.PulseAll( SyncRoot );
        }

        /// <summary>
        /// Closes the current output before the base handling. Close errors are caught and not
        /// rethrown. A stream in esw is closed only when eqq is set.
        /// </summary>
        public override void HandleFileAbort( int ah, string ao ) {
          Exception aq = null;
          if( outputStream != null ) {
            try {
              outputStream.Close();
            } catch (Exception az) {
              aq = az;
            }
            outputStream = null;
          }
          else if( esw != null && eqq ) {
            try {
              esw.Close();
            } catch (Exception bb) {
              aq = bb;
            }
          }
          base.HandleFileAbort( ah, ao );
        }

        /// <summary>
        /// Logs a packet and updates sessionState from its command byte. Outgoing buffers still
        /// start with the 4-byte header, so their command is at index 4; incoming packets do not,
        /// so theirs is at index 0. Unknown codes return before any logging or speaker change.
        /// </summary>
        private void TracePacket( int ah, byte[] ao ) {
          int aq = ah == 0 ? ao[ 4 ] : ao[ 0 ];
          bool at = ah == 1;
          switch(aq) {
            case 73:
              sessionState = 1;
              break;
            case 88:
              // Only an incoming start-session packet moves the state to 2.
              if( at )
                sessionState = 2;
              break;
            case 72:
              sessionState = 3;
              break;
            case 50:
              sessionState = 4;
              break;
            case 51:
              sessionState = 9;
              NotifyStatus( 687, "File was not accepted by the destination." );
              break;
            case 68:
              break;
            case 67:
              break;
            case 84:
              sessionState = 5;
              break;
            case 52:
              sessionState = 6;
              break;
            case 53:
              sessionState = 6;
              NotifyStatus( 687, "File was not successfully received by the destination." );
              break;
            case 70:
              sessionState = 8;
              break;
            case 82:
              break;
            case 69:
              sessionState = 7;
              break;
            case 78:
              sessionState = 7;
              if( at )
                NotifyStatus( 687, "The file was not processed successfully by the destination." );
              break;
            case 80:
              break;
            case 74:
              break;
            case 65:
              break;
            case 83:
              break;
            default:
              return;
          }
          byte[] az = ao;
          // Incoming packets get their header copied back in front, so both directions are logged
          // in the same full layout.
          if( ah == 1 ) {
            az = new byte[ ao.Length + headerBytes.Length ];
            IoUtil.CopyArray( headerBytes, 0 , az, 0 , headerBytes.Length );
            IoUtil.CopyArray( ao, 0 , az, headerBytes.Length , ao.Length );
          }
          // When Jr() holds, the logged copy of a start-session packet has bytes 31 to 38 replaced
          // with '*'. ApplyAsteriskPadding works on a copy, so the packet buffer itself does not
          // change.
          if( Jr() && aq == 88 )
            az = ApplyAsteriskPadding( az );
          if( friendlyLogFormat )
            az = DeflatePayload( az );
          string ba = CodeLookup.YWS( aq );
          NotifyPacket( ah, az, aq, ba );
          if( GetLogLevel() >= 1 ) {
            string bi = (ah == 1 ? "Incoming [" : "Outgoing [") + aq + "] " + ba;
            LogMessage( 1, bi, "OFTP" );
          }
          if( GetLogLevel() >= 3 ) {
            string bb = friendlyLogFormat ? StringUtil.nM( az ) : StringUtil.nM( DeflatePayload( az ) );
            LogMessage( 1, bb, "OFTP" );
          }
          // Toggling here, in the one place both directions pass through, keeps the speaker role
          // in step whether this side sent the code 82 packet or received it.
          if( aq == 82 )
            ToggleSpeaker();
        }

        /// <summary>
        /// This event and the other progress events are suppressed once a pending error exists, so
        /// the sink hears no success-style events after a failure. Receipt status, file offers,
        /// packets and log lines are still delivered.
        /// </summary>
        public void NotifyIncomingFile( string ah, string ao, string aq, string at, string az, int ba, string bb, string[] bd, string be, int bf ) {
          if( PendingError == null && eventSink != null )
            eventSink.A( ah, ao, aq, at, az, ba, bb, bd, be, bf );
        }

        public override void NotifyStatus( int ah, string ao ) {
          if( PendingError == null && eventSink != null )
            eventSink.rm( ah, ao );
        }

        public void NotifyFileProgress( int ah, string ao, string aq, string at, string az, string ba, int bb, string bd, long be, string bf, bool[] bg ) {
          if( PendingError == null && eventSink != null )
            eventSink.l( ah, ao, aq, at, az, ba, bb, bd, be, bf, bg );
        }

        public void NotifyFileList( int ah, string[] ao, string aq, string at, string az, string ba ) {
          if( PendingError == null && eventSink != null )
            eventSink.YG( ah, ao, aq, at, az, ba );
        }

        public void NotifyFileData( int ah, string ao, string aq, string at, string az, string ba, long bb, byte[] bd ) {
          if( PendingError == null && eventSink != null )
            eventSink.W( ah, ao, aq, at, az, ba, bb, bd );
        }

        public void NotifyReceiptStatus( string ah, int ao ) {
          if( eventSink != null )
            eventSink.rY( ah, ao );
        }

        public void NotifyFileOffer( string ah, string ao, string aq, string at, bool[] az, string[] ba, bool[] bb, int[] bd, string[] be ) {
          if( eventSink != null )
            eventSink.W( ah, ao, aq, at, az, ba, bb, bd, be );
        }

        public void NotifyPacket( int ah, byte[] ao, int aq, string at ) {
          if( eventSink != null )
            eventSink.le( ah, ao, aq, at );
        }

        public override void LogMessage( int ah, string ao, string aq ) {
          if( eventSink != null )
            eventSink.IW( ah, ao, aq );
        }

        /// <summary>
        /// Requires at least 39 bytes; a shorter buffer throws when index 38 is written.
        /// </summary>
        public static byte[] ApplyAsteriskPadding( byte[] ah ) {
          byte[] ao = new byte[ ah.Length ];
          IoUtil.CopyArray( ah, 0 , ao, 0 , ao.Length );
          for( int aq = 0; aq < 8; aq++ )
            ao[ 31 + aq ] = 42;
          byte[] at = ao;
          return at;
        }

        public static byte[] DeflatePayload( byte[] ah ) {
          ByteBuffer2 ao = new ByteBuffer2();
          ao.DI( ah );
          byte[] aq = ao.O();
          return aq;
        }

        private static bool isForwardSlashSeparator = '/' == FilePath.GH();
    }
}
