/*
 * Runs an SSL/TLS channel over an IBufferStream using native security-context calls through
 * SSLSockFilter, WinSSL, CertLib and CertMgrLib. Open acquires or reuses credentials and, for a
 * client, sends the first handshake token. Feed appends network bytes to receiveBuffer, and
 * ProcessIncoming loops through ContinueHandshake until the session is up, then through
 * DecryptRecords, handing plaintext to the stream. receiveBuffer keeps ready plaintext in its
 * first decryptedCount bytes, followed by still-encrypted bytes up to bufferedCount. Write
 * encrypts chunks into sendBuffer once sessionOpen is set and passes data through unchanged
 * otherwise. Certificate checks, connection details and handshake results go to the logger object.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace SapConnector
{
    internal sealed class SecureChannelStream : IMessagePump, ISecureStream
    {
      /// <summary>
      /// Set once by the static constructor for OS version 5.1. DecryptRecords uses it to turn on
      /// its extra check for a closing alert.
      /// </summary>
      private static bool isWindowsXp = false;
      /// <summary>
      /// When true, turns on the same close-alert check in DecryptRecords as isWindowsXp.
      /// </summary>
      private static bool checkCloseAlert = false;
      /// <summary>
      /// Runs once per type before first use, so the OS test is done only once per process.
      /// </summary>
      static SecureChannelStream(){
        System.Version os = System.Environment.OSVersion.Version;
        isWindowsXp = (os.Major == 5 && os.Minor == 1);
      }
       /// <summary>
       /// True from a successful handshake until the peer signals end of session. It decides
       /// whether reads count against decryptedCount or against the raw bufferedCount.
       /// </summary>
       private bool isConnected = false;
       /// <summary>
       /// True from a successful handshake until a close notify is built. Write encrypts only while
       /// it is set, and SendCloseNotify acts only while it is set.
       /// </summary>
       private bool sessionOpen = false;
       /// <summary>
       /// Set when the peer's end-of-session record is decrypted. Once the buffer drains, the
       /// stream is marked flushed.
       /// </summary>
       private bool remoteClosed = false;
       /// <summary>
       /// While true, incoming bytes go to ContinueHandshake, Write refuses data, and nothing is
       /// delivered to the stream.
       /// </summary>
       private bool handshaking = false;
       private bool isClient = true;
       /// <summary>
       /// Set by DecryptRecords when the peer asks for a new handshake. ProcessIncoming consumes it
       /// and switches back to handshaking.
       /// </summary>
       private bool renegotiationPending = false;
       private bool reuseSession = false;
       private bool verifyPeer = true;
       private bool credentialOption = false;
       private bool includeChain = false;
       private bool allowRenegotiation = true;
       private int protocolFlags = 0;
       private int credentialFlags = 0;
       private int policyFlags = 0;
       /// <summary>
       /// Number of plaintext bytes at the start of receiveBuffer. It is only meaningful while
       /// isConnected is true.
       /// </summary>
       private int decryptedCount = 0;
       /// <summary>
       /// Total bytes held in receiveBuffer: the plaintext prefix plus any encrypted bytes not yet
       /// processed.
       /// </summary>
       private int bufferedCount = 0;
       /// <summary>
       /// headerSize, maxMessageSize and trailerSize come from ReadStreamSizes after the handshake.
       /// Write relies on them to lay out each record in sendBuffer.
       /// </summary>
       private int headerSize = 0;
       private int maxMessageSize = 0;
       private int trailerSize = 0;
       private int chainFlags = 0;
       private string targetHost = "";
       private string targetName = "";
       private string algorithmList = "";
       /// <summary>
       /// Allocated with 65536 bytes in Open. Feed copies each chunk in at offset bufferedCount, so
       /// the total held must stay within that size.
       /// </summary>
       private byte[] receiveBuffer = null;
       private byte[] sendBuffer = null;
       /// <summary>
       /// Separate locks let Write and Feed run on different threads without blocking each other.
       /// Neither lock guards the fields the two paths share.
       /// </summary>
       private object writeLock = new object();
       private object feedLock = new object();
       /// <summary>
       /// Can be handed between instances through GetContext and SetContext, so a later Open with
       /// reuseSession set can keep it.
       /// </summary>
       private CredentialContext credentials = null;
       private SecHandle securityHandle = null;
       private Certificate certificate = null;
       private IBufferStream stream = null;
       /// <summary>
       /// Besides logging, this object is checked for EmptyBuffers, to receive errors, and for
       /// ProxyClientSocket, to receive handshake completion and Connect calls.
       /// </summary>
       private IFileReader logger = null;

       /// <summary>
       /// Only stores settings. No native credentials or context exist until Open runs.
       /// </summary>
       public SecureChannelStream(bool isClient, bool credentialOption, int protocolFlags, string algorithmList, int policyFlags, bool reuseSession, int chainFlags, bool includeChain)
          : base()
       {
          this.isClient = isClient;
          this.credentialOption = credentialOption;
          this.protocolFlags = protocolFlags;
          this.algorithmList = algorithmList;
          this.policyFlags = policyFlags;
          this.reuseSession = reuseSession;
          this.chainFlags = chainFlags;
          this.includeChain = includeChain;
       }

       /// <summary>
       /// Releases the native security context if Dispose-like cleanup never happened. Exceptions
       /// are swallowed because one escaping a finalizer would terminate the process.
       /// </summary>
       ~SecureChannelStream()
       {
          try
          {
             this.DeleteContext();
          }
          catch (Exception)
          {
          }
       }

       public void SetTargetHost(string host)
       {
          this.targetHost = host;
       }

       public void SetTargetName(string name)
       {
          this.targetName = name;
       }

       public void SetVerifyPeer(bool verify)
       {
          this.verifyPeer = verify;
       }

       public void SetCertificateSource(Certificate certificate)
       {
          this.certificate = certificate;
       }

       public object GetContext()
       {
          object context = this.credentials;
          return context;
       }

       /// <summary>
       /// The cast throws InvalidCastException for any object that is not a CredentialContext; null
       /// clears the stored credentials.
       /// </summary>
       public void SetContext(object context)
       {
          this.credentials = (CredentialContext)context;
       }

       public void SetCredentialFlags(int flags)
       {
          this.credentialFlags = flags;
       }

       public void SetCertificateSelector(CertificateSelector selector)
       {
       }

       public void SetLogger(IFileReader logger)
       {
          this.logger = logger;
       }

       public void SetReuseSession(bool reuse)
       {
          this.reuseSession = reuse;
       }

       /// <summary>
       /// Controls includeChain, which makes VerifyCertificate encode every certificate of the
       /// built chain instead of only the peer's own certificate.
       /// </summary>
       public void SetCheckChain(bool check)
       {
          this.includeChain = check;
       }

       public void SetAllowRenegotiation(bool allow)
       {
          this.allowRenegotiation = allow;
       }

       public object GetSecurityHandle()
       {
          object handle = this.securityHandle;
          return handle;
       }

       /// <summary>
       /// Must be called before Feed, Read or Write, since it allocates receiveBuffer and sets up
       /// the credentials. It resets all session state, so a single instance can be opened again
       /// for a new connection.
       /// </summary>
       public void Open(IBufferStream stream)
       {
          this.stream = stream;
          this.receiveBuffer = new byte[65536];
          this.bufferedCount = 0;
          this.remoteClosed = false;
          this.isConnected = this.sessionOpen = false;
          // Set for servers too: a server sends nothing here and waits for the client's first
          // handshake bytes, which ProcessIncoming then routes to ContinueHandshake.
          this.handshaking = true;

          try
          {
             IntPtr certHandle;
             if (this.certificate == null)
             {
                certHandle = IntPtr.Zero;
             }
             else
             {
                certHandle = this.certificate.de();
             }

             // With reuse on, existing credentials survive only if the call on them with the
             // current settings returns true. Otherwise they are disposed, and the next block
             // acquires fresh ones.
             if (this.reuseSession && this.credentials != null)
             {
                if (!this.credentials.d(this.credentialFlags, this.isClient, this.verifyPeer, this.credentialOption, this.protocolFlags, this.targetHost, this.algorithmList, certHandle))
                {
                   this.credentials.Dispose();
                   this.credentials = null;
                }
             }

             // Runs when reuse is off, or when reuse left no credentials. Any old credentials are
             // disposed first so their native handle is not leaked.
             if (!this.reuseSession || this.credentials == null)
             {
                try
                {
                   SecHandle credentialHandle = null;
                   if (this.credentials != null)
                   {
                      this.credentials.Dispose();
                      this.credentials = null;
                   }

                   credentialHandle = CertLib.AcquireCredentials(this.credentialFlags, this.isClient, this.verifyPeer, this.credentialOption, this.protocolFlags, this.targetHost, this.algorithmList, certHandle, null);
                   this.credentials = new CredentialContext(credentialHandle);
                   this.credentials.g(this.credentialFlags, this.isClient, this.verifyPeer, this.credentialOption, this.protocolFlags, this.targetHost, this.algorithmList, certHandle);
                }
                catch (NSSystemException ex)
                {
                   // Acquisition failures carry code 273. The outer catch then wraps this
                   // exception once more.
                   throw new RfcException2(ex, 273, ex.Message);
                }
             }

             // Only the client speaks first; a server's handshake starts when the peer's data
             // arrives through Feed.
             if (this.isClient)
             {
                this.logger.ReadText("Starting secure channel handshake.");

                this.StartHandshake();
             }

             // bufferedCount is 0 at this point, so this clears any decryptedCount left over from
             // a previous session.
             this.decryptedCount = this.bufferedCount;
          }
          catch (Exception ex)
          {
             // Every failure in Open, including the 273 wrap above, leaves as an RfcException2
             // wrapping the original exception.
             throw new RfcException2(ex);
          }
       }

       /// <summary>
       /// Counts plaintext while connected. During the handshake it always answers false. Outside
       /// both states, any buffered raw bytes count as data because they pass through unencrypted.
       /// </summary>
       public bool HasDecryptedData()
       {
          bool hasData;
          if (this.isConnected)
          {
             hasData = this.decryptedCount > 0;
          }
          else
          {
             if (this.handshaking)
             {
                hasData = false;
             }
             else
             {
                hasData = this.bufferedCount > 0;
             }
          }

          return hasData;
       }

       /// <summary>
       /// Takes bytes from the front of receiveBuffer and shifts the rest down. For example, with
       /// bufferedCount 100, decryptedCount 40 and count 64, it copies 40 bytes, moves the other 60
       /// to index 0, and leaves bufferedCount 60 and decryptedCount 0.
       /// </summary>
       public int Read(byte[] buffer, int offset, int count)
       {
          // Never copies past the end of the caller's buffer. A negative offset or count makes
          // Array.Copy throw.
          count = Math.Min(buffer.Length - offset, count);
          if (this.isConnected)
          {
             count = Math.Min(this.decryptedCount, count);
          }
          else
          {
             count = Math.Min(this.bufferedCount, count);
          }

          Array.Copy(this.receiveBuffer, 0, buffer, offset, count);
          // Shifting keeps the rule that unread data always starts at index 0. Feed and
          // DecryptRecords depend on that rule.
          Array.Copy(this.receiveBuffer, count, this.receiveBuffer, 0, this.bufferedCount - count);
          this.bufferedCount -= count;
          if (this.isConnected)
          {
             this.decryptedCount -= count;
          }

          // After the peer has closed and every byte has been consumed, the close notify is
          // returned and the stream is told it is flushed.
          if (this.remoteClosed && this.bufferedCount == 0)
          {
             this.SendCloseNotify();
             this.stream.SetFlushed(true);
          }

          int read = count;
          return read;
       }

       /// <summary>
       /// Entry point for network bytes. The lock serialises concurrent feeds so two copies cannot
       /// land at the same bufferedCount offset.
       /// </summary>
       public void Feed(byte[] data, int offset, int count)
       {
          object lockObject = this.feedLock;
          lock (lockObject)
          {
             Array.Copy(data, offset, this.receiveBuffer, this.bufferedCount, count);
             this.ProcessIncoming(count);
          }
       }

       /// <summary>
       /// A count of 0 means the peer disconnected. Otherwise the new bytes are processed as
       /// handshake or record data until no progress is possible, and then the plaintext prefix is
       /// offered to the stream.
       /// </summary>
       private void ProcessIncoming(int count)
       {
          if (count == 0)
          {
             if (this.handshaking)
             {
                string message = "Remote end disconnected during SSL handshake.";
                this.logger.ReadText(message);

                this.handshaking = false;
                // Drops any partial handshake bytes, keeping only already-decrypted data, before
                // CompleteHandshake reports failure with code 276.
                this.bufferedCount = this.decryptedCount;
                this.CompleteHandshake(new RfcException2(276, message));
             }
          }
          else
          {
             this.bufferedCount += count;
             if (this.handshaking)
             {
                this.logger.ReadText("Receiving " + count + " bytes of handshake data.");
             }

             // Each pass either advances the handshake or decrypts records. The loop ends when the
             // called method reports that no more complete work is buffered.
             bool more = this.isConnected || this.handshaking;

             while (more)
             {
                // On a server, a renegotiation request switches back to handshaking inside the
                // loop. The bytes still buffered are then fed to ContinueHandshake on the next
                // pass.
                if (this.renegotiationPending && !this.isClient)
                {
                   this.handshaking = true;
                   this.renegotiationPending = false;
                }

                if (this.handshaking)
                {
                   more = this.ContinueHandshake();
                }
                else if (this.isConnected)
                {
                   more = this.DecryptRecords();
                }
                else
                {
                   more = false;
                }
             }
          }

          // Reached for a client, or for a server whose loop did not run. A client must start the
          // new handshake itself by sending a fresh token.
          if (this.renegotiationPending)
          {
             if (this.isClient)
             {
                this.StartHandshake();
             }

             this.handshaking = true;
             this.renegotiationPending = false;
          }

          // Only outside the handshake is data handed on. While connected, only the decrypted
          // prefix is offered; otherwise every buffered raw byte passes through.
          if (!this.handshaking)
          {
             int delivered = this.isConnected ? this.decryptedCount : this.bufferedCount;
             // ReadBuffer returns how many bytes it accepted, and the rest stays queued. For
             // example, with decryptedCount 30, bufferedCount 50 and 20 accepted, the counts
             // become 10 and 30, and 30 bytes shift to the front.
             delivered = this.stream.ReadBuffer(this.receiveBuffer, 0, delivered);
             if (this.isConnected)
             {
                this.decryptedCount -= delivered;
             }

             this.bufferedCount -= delivered;
             Array.Copy(this.receiveBuffer, delivered, this.receiveBuffer, 0, this.bufferedCount);
          }

          if (this.remoteClosed && this.bufferedCount == 0)
          {
             this.stream.SetFlushed(true);
          }
       }

       /// <summary>
       /// The mode value is passed on to the stream. Modes 2 and 3 also trigger a WriteBuffer call
       /// for each encrypted chunk.
       /// </summary>
       public void Write(byte[] data, int offset, int count, int mode)
       {
          object lockObject = this.writeLock;
          lock (lockObject)
          {
             if (this.remoteClosed)
             {
                this.SendCloseNotify();
             }

             if (this.handshaking)
             {
                // Writes are refused with a SocketException while the handshake is in progress.
                throw new SocketException(10035);
             }
             else
             {
                if (this.sessionOpen)
                {
                   // Splits the data into records of at most maxMessageSize bytes. For example,
                   // with a maximum of 16384, 40000 bytes go out as 16384, 16384 and 7232.
                   while (count > 0)
                   {
                      int chunk = Math.Min(count, this.maxMessageSize);
                      // The plaintext is placed after headerSize bytes, so Encrypt can fill the
                      // header and trailer around it in the same buffer.
                      Array.Copy(data, offset, this.sendBuffer, this.headerSize, chunk);
                      int encrypted = 0;

                      try
                      {
                         encrypted = SSLSockFilter.Encrypt(this.sendBuffer, this.headerSize, this.trailerSize, chunk, this.securityHandle);
                      }
                      catch (NSSystemException ex)
                      {
                         throw new RfcException2(ex, 283, ex.Message);
                      }

                      // Sends the encrypted length of sendBuffer in mode 1, passing the plaintext
                      // chunk length alongside it.
                      this.stream.CopyBuffer(this.sendBuffer, 0, encrypted, 1, chunk);
                      if (mode == 2)
                      {
                         // In mode 2 the stream also receives a separate copy of this chunk's
                         // plaintext; in mode 3 it receives null.
                         byte[] plain = new byte[chunk];
                         Array.Copy(data, offset, plain, 0, chunk);
                         this.stream.WriteBuffer(plain);
                      }
                      else if (mode == 3)
                      {
                         this.stream.WriteBuffer(null);
                      }

                      count -= chunk;
                      offset += chunk;
                   }
                }
                else
                {
                   // Before the session opens, or after the close notify, data goes to the stream
                   // unencrypted, with the caller's mode.
                   this.stream.CopyBuffer(data, offset, count, mode, count);
                }
             }
          }
       }

       /// <summary>
       /// Builds the client's first handshake token. It sends the token and sets handshaking only
       /// when the call returns 590610 with a non-empty output buffer; any other status is silently
       /// ignored here.
       /// </summary>
       private void StartHandshake()
       {
          SecBuffer token = default(SecBuffer);
          uint attributes = 0u;
          ulong expiry = 0uL;
          uint requestFlags = 49436u;
          int status = SSLSockFilter.InitalizeSecurityContext(this.credentials.H(), this.targetName, requestFlags, ref attributes, ref expiry, ref this.securityHandle, ref token);
          if (status == 590610L && token.cbBuffer != 0 && SSLSockFilter.GetPVBuffer(token) != IntPtr.Zero)
          {
             try
             {
                if (this.logger != null)
                {
                   this.logger.ReadText("Sending " + token.cbBuffer + " bytes of handshake data.");
                }

                this.SendToken(token);
                this.handshaking = true;
            } finally {
                 // The native output buffer is freed in finally, so it is released even if
                 // SendToken throws.
                 SSLSockFilter.FreeContextBuffer(token);
             }
          }
       }

       /// <summary>
       /// Feeds the pending bytes [decryptedCount, bufferedCount) to the security context and sends
       /// any reply token. The return value tells ProcessIncoming whether to call again. It
       /// finishes the session setup when the status is 0.
       /// </summary>
       private bool ContinueHandshake()
       {
          SecBuffer[] buffers = new SecBuffer[2];
          SecBuffer output = default(SecBuffer);
          uint attributes = 0u;
          ulong expiry = 0uL;
          int status = 0;
          uint requestFlags = 49436u;
          bool isServer = !this.isClient;
          string peer = isServer ? "client" : "server";
          string message;
          // A server that must verify its client adds 2 to the request flags; a client always uses
          // the base set.
          if (isServer && this.verifyPeer)
          {
             requestFlags |= 2u;
          }

          status = SSLSockFilter.GetSecurityContext(this.receiveBuffer, buffers, requestFlags, this.credentials.H(), isServer, this.bufferedCount, this.decryptedCount, ref output, ref this.securityHandle, ref attributes, ref expiry);
          // A reply token is sent for status 0, for 590610, or for a negative status when
          // attribute bit 16384 is set. That last case lets a token go out even when the handshake
          // fails.
          if (status == 0L || status == 590610L || (status < 0 && (attributes & 16384u) != 0u))
          {
             if (output.cbBuffer != 0 && SSLSockFilter.GetPVBuffer(output) != IntPtr.Zero)
             {
                try
                {
                   this.logger.ReadText("Sending " + output.cbBuffer + " bytes of handshake data.");
                   this.SendToken(output);
                }
                finally
                {
                   SSLSockFilter.FreeContextBuffer(output);
                }
             }
          }

          // This status leaves the buffered bytes untouched and stops the loop until Feed supplies
          // more data.
          if (status == -2146893032)
          {
             return false;
          }
          else
          {
             // Any other negative status ends the handshake: it is reported with code 276, the
             // connection is aborted, and the undecrypted bytes are dropped.
             if (status < 0)
             {
                message = String.Format("Error during handshake: {0}", NSSystem.FormatMessage(status));
                this.handshaking = false;
                this.CompleteHandshake(new RfcException2(276, message));
                this.Abort();
                this.bufferedCount = this.decryptedCount;
                return false;
             }

             // bufferedCount is first cut back to the decrypted prefix. SaveExtra then receives it
             // by reference together with the returned buffers, so any bytes left over after the
             // handshake message stay queued.
             this.bufferedCount = this.decryptedCount;
             SSLSockFilter.SaveExtra(this.receiveBuffer, buffers, ref this.bufferedCount);
             if (status == 0L)
             {
                // A client always checks the server certificate; a server checks the client
                // certificate only when verifyPeer is set.
                if (!isServer || this.verifyPeer)
                {
                   IntPtr remoteCertificate = IntPtr.Zero;
                   string statusText = null;
                   string subject = null;
                   string issuer = null;
                   string chainText = null;

                   try
                   {
                      int result = SSLSockFilter.QueryContextAttributes(this.securityHandle, ref remoteCertificate);
                      if (result != 0L)
                      {
                         message = "Can't find " + peer + " certificate. Error " + result.ToString("X8");
                         this.logger.ReadText(message);

                         this.ReportError(new RfcException2(280, message));
                      }
                      else
                      {
                         // A server passes an empty name and policy value 1. A client passes
                         // targetName and value 2, so the client's policy check can compare the
                         // name.
                         result = this.VerifyCertificate(remoteCertificate, isServer ? "" : this.targetName, isServer ? 1u : 2u, ref statusText, ref subject, ref issuer, ref chainText);
                         if (result != 0L)
                         {
                            message = "Error verifying " + peer + " certificate: "
                            + result.ToString("X8");
                            this.logger.ReadText(message);

                            this.ReportError(new RfcException2(280, message));
                         }
                      }

                      // Passed as a one-element array so that ReadFlags can change the decision.
                      // Only the value read back after the call decides whether the connection
                      // proceeds.
                      bool[] accept = new bool[] { result == 0L };
                      this.logger.ReadFlags(CertificateEncoder.vP(chainText), subject, issuer, statusText, accept);
                      if (!accept[0])
                      {
                         this.logger.ReadText(peer + " certificate verification failed. Aborting connection...");

                         SystemException failure = new System.SystemException(peer + " certificate verification failed. Connection aborted.");
                         this.CompleteHandshake(failure);
                         return false;
                      }
                   }
                   finally
                   {
                      // The peer certificate context is freed on every path, including the early
                      // return after a rejection.
                      if (remoteCertificate != IntPtr.Zero)
                      {
                         WinSSL.CertFreeCertificateContext(remoteCertificate);
                      }
                   }
                }

                // ReadStreamSizes must run before any encrypted Write, because it allocates
                // sendBuffer and sets the record sizes.
                this.handshaking = false;
                this.isConnected = this.sessionOpen = true;
                this.logger.ReadText(this.DescribeConnection());
                this.ReadStreamSizes();
                this.CompleteHandshake(null);
             }

             // For this status the loop runs again even if no bytes are pending.
             if (status == 590624L)
             {
                this.logger.ReadText("Client certificate requested from server.");

                return true;
             }
             else
             {
                // Otherwise another pass is worthwhile only while encrypted bytes remain after the
                // decrypted prefix.
                return this.bufferedCount > this.decryptedCount;
             }
          }
       }

       /// <summary>
       /// Turns a certificate context into text: the DER bytes from CertLib pass through
       /// CertificateEncoder with the label "CERTIFICATE". Missing or empty DER throws a plain
       /// Exception.
       /// </summary>
       private string EncodeCertificate(IntPtr certContext)
       {
          byte[] encoded = CertLib.GetDEREncoded(certContext);
          if (encoded == null || encoded.Length == 0)
          {
             throw new System.Exception();
          }
          else
          {
             byte[] pem = CertificateEncoder.o(CertificateEncoder.w(encoded), "CERTIFICATE");
             string text = CertificateEncoder.vC(pem);
             return text;
          }
       }

       /// <summary>
       /// Decrypts the records waiting after the plaintext prefix and handles end-of-session and
       /// renegotiation statuses. It returns true while connected and encrypted bytes remain, so
       /// ProcessIncoming loops again.
       /// </summary>
       private bool DecryptRecords()
       {
          SecBuffer[] buffers = new SecBuffer[4];
          int status = SSLSockFilter.DecryptData(buffers, this.securityHandle, this.receiveBuffer, this.decryptedCount, this.bufferedCount);
          // The record is incomplete, so nothing changes and the method waits for more input from
          // Feed.
          if (status == -2146893032)
          {
             return false;
          }
          else if ((isWindowsXp || checkCloseAlert) && status == 0L)
          {
             for (int i = 1; i < buffers.Length; ++i)
             {
                SecBuffer buffer = buffers[i];
                if (buffer.BufferType == 1u && buffer.cbBuffer == 0)
                {
                   if (this.receiveBuffer[this.decryptedCount] == 21)
                   {
                      status = 590615;
                   }

                   break;
                }
             }
          }

          // The peer ended the session, so isConnected drops and a close notify is sent back if
          // one has not gone out yet.
          if (status == 590615L)
          {
             this.remoteClosed = true;
             this.isConnected = false;
             this.logger.ReadText("Remote end signaled end of session.");

             if (this.sessionOpen)
             {
                this.SendCloseNotify();
             }
          }
          else if (status == 590625L)
          {
             if (this.allowRenegotiation)
             {
                this.renegotiationPending = true;
             }
             else
             {
                this.logger.ReadText("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");

                this.SendAlert(false, 100);
             }
          }
          else if (status != 0L)
          {
             if (!this.allowRenegotiation)
             {
                this.Abort();
             }

             string message = "Error decrypting data: " + NSSystem.FormatMessage(status);
             throw new RfcException2(284, message);
          }

          // LocateData updates decryptedCount and bufferedCount by reference from the decrypted
          // buffers. Even after an end-of-session or renegotiation status, the counts still go
          // through it.
          SSLSockFilter.LocateData(this.receiveBuffer, buffers, ref this.decryptedCount, ref this.bufferedCount);
          return this.isConnected && this.bufferedCount > this.decryptedCount;
       }

       /// <summary>
       /// Builds and checks the peer's chain and fills the out texts for the logger. It returns the
       /// policy error code, where 0 means the chain passed. Chain-building and policy-call
       /// failures are thrown through Fail as RfcException2 with codes 274 and 275.
       /// </summary>
       private int VerifyCertificate(IntPtr certContext, string serverName, uint policy, ref string statusText, ref string subject, ref string issuer, ref string chainText)
       {
          IntPtr chain = IntPtr.Zero;
          chainText = "";
          int result = 0;
          subject = CertLib.GetSubject(certContext);
          issuer = CertLib.GetIssuer(certContext);

          try
          {
             try
             {
                chain = CertMgrLib.GetChainContext(certContext, this.chainFlags);
             }
             catch (NSSystemException ex)
             {
                result = 274;
                this.Fail(new RfcException2(ex));
                return result;
             }

             CERT_CHAIN_POLICY_STATUS policyStatus = default(CERT_CHAIN_POLICY_STATUS);
             if (!SSLSockFilter.VerifyCertificateChainPolicy(serverName, chain, policy, this.policyFlags, ref policyStatus))
             {
                result = 275;
                string message = "Cannot verify certificate chain: " + NSSystem.FormatLastError();
                this.Fail(new RfcException2(275, message));
                return result;
             }

             result = (int)policyStatus.dwError;
             // Status texts start with the name and the hex code. For example, a name of "host"
             // with code 2148204815 gives "host [800B010F] The certificate's CN name does not
             // match the passed value."
             statusText = serverName + " [" + policyStatus.dwError.ToString("X8") + "] ";
             switch (policyStatus.dwError)
             {
                // Success replaces the whole prefix with just "OK".
                case 0u:
                   statusText = "OK";
                   break;
                case 2148081680u:
                   statusText += "The certificate or signature has been revoked.";
                   break;
                case 2148081683u:
                   statusText += "Since the revocation server was offline, the called function was not able to complete the revocation check.";
                   break;
                case 2148098052u:
                   statusText += "The signature of the certificate cannot be verified.";
                   break;
                case 2148098073u:
                   statusText += "The certificate's basic constraints are invalid or missing.";
                   break;
                case 2148204801u:
                   statusText += "A required certificate is not within its validity period.";
                   break;
                case 2148204802u:
                   statusText += "The validity periods of the certification chain do not nest correctly.";
                   break;
                case 2148204803u:
                   statusText += "A certificate that can only be used as an end-entity is being used as a CA or visa versa.";
                   break;
                case 2148204806u:
                   statusText += "A certificate is being used for a non permitted purpose.";
                   break;
                case 2148204809u:
                   statusText += "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
                   break;
                case 2148204810u:
                   statusText += "A chain of certificates was not correctly created.";
                   break;
                case 2148204812u:
                   statusText += "A certificate in the chain has been explicitly revoked by its issuer.";
                   break;
                case 2148204813u:
                   statusText += "The root certificate is a testing certificate and policy settings disallow test certificates.";
                   break;
                case 2148204814u:
                   statusText += "The revocation process could not continue. The certificates could not be checked.";
                   break;
                case 2148204815u:
                   statusText += "The certificate's CN name does not match the passed value.";
                   break;
                case 2148204816u:
                   statusText += "The certificate is not valid for the requested usage.";
                   break;
                default:
                   statusText += "(unknown status code)";
                   break;
             }

             // With includeChain set, every certificate of every simple chain is PEM-encoded and
             // joined with CRLF; otherwise only the peer's own certificate is encoded.
             if (this.includeChain && chain != IntPtr.Zero)
             {
                IntPtr simpleChain = CertMgrLib.GetChain(chain);
                int chainCount = CertMgrLib.GetChainCount(chain);

                for (int i = 0; i < chainCount; ++i)
                {
                   IntPtr element = CertMgrLib.GetChainElem(simpleChain);
                   int elementCount = CertMgrLib.GetChainElemCount(simpleChain);

                   // The inner walk stops early at an element with no certificate context, even if
                   // elementCount has not been reached.
                   for (int j = 0; j < elementCount && CertMgrLib.GetCertContext(element) != IntPtr.Zero; ++j)
                   {
                      IntPtr elementCert = CertMgrLib.GetCertContext(element);
                      if (chainText.Length > 0)
                      {
                         chainText += "\r\n";
                      }

                      chainText = chainText + this.EncodeCertificate(elementCert);
                      element = CertMgrLib.GetNextChainElem(element);
                   }

                   simpleChain = CertMgrLib.GetNextChain(simpleChain);
                }
             }
             else
             {
                chainText = this.EncodeCertificate(certContext);
             }
          }
          finally
          {
             // The chain is freed in finally, so it is released on the Fail paths as well as on a
             // normal return.
             if (chain != IntPtr.Zero)
             {
                WinSSL.CertFreeCertificateChain(chain);
             }
          }

          return result;
       }

       /// <summary>
       /// Reads the record header, maximum body and trailer sizes and allocates sendBuffer to hold
       /// one full record. For example, sizes 5, 16384 and 36 give a 16425-byte buffer. Any failure
       /// is thrown through Fail.
       /// </summary>
       private void ReadStreamSizes()
       {
          SecPkgContext_StreamSizes sizes = default(SecPkgContext_StreamSizes);
          int status = SSLSockFilter.QueryContextAttributes(this.securityHandle, ref sizes);
          if (status != 0L)
          {
             string message = "Could not retrieve needed SSL parameters from the system: 0x" + status.ToString("x");
             this.Fail(new System.SystemException(message));
          }
          else
          {
             this.headerSize = sizes.cbHeader;
             this.maxMessageSize = sizes.cbMaximumMessage;
             this.trailerSize = sizes.cbTrailer;

             try
             {
                this.sendBuffer = new byte[this.headerSize + this.maxMessageSize + this.trailerSize];
             }
             catch (SystemException ex)
             {
                this.Fail(ex);
             }
          }
       }

       /// <summary>
       /// Passes an error to the stream and to an EmptyBuffers logger without throwing.
       /// ContinueHandshake can therefore still reach its accept decision after a failed
       /// certificate check.
       /// </summary>
       private void ReportError(Exception error)
       {
          RfcException2 wrapped;
          if (error is RfcException2)
          {
             wrapped = (RfcException2)error;
          }
          else
          {
             wrapped = new RfcException2(error);
          }

          if (this.stream != null)
          {
             this.stream.WriteError(wrapped);
          }

          if (this.logger != null)
          {
             EmptyBuffers errorSink = this.logger as EmptyBuffers;
             if (errorSink != null)
             {
                errorSink.h(wrapped.N(), error.Message);
             }
          }
       }

       /// <summary>
       /// Handshake and alert tokens are written in mode 1 with their own length and are never
       /// encrypted by Write. Without a stream the token is dropped.
       /// </summary>
       private void SendToken(SecBuffer token)
       {
          byte[] data = SSLSockFilter.GetBuffer(token);
          if (this.stream != null)
          {
             this.stream.CopyBuffer(data, 0, data.Length, 1, data.Length);
          }
       }

       /// <summary>
       /// The handle is cleared after deletion, so a second call, such as from the finalizer, does
       /// nothing.
       /// </summary>
       private void DeleteContext()
       {
          if (this.securityHandle != null)
          {
             WinSSL.DeleteSecurityContext(this.securityHandle);
             this.securityHandle = null;
          }
       }

       /// <summary>
       /// Builds the close-notify token by applying a control token and then running another
       /// context step. sessionOpen is cleared once the control token is accepted, even if the
       /// second step fails, so the token is sent at most once.
       /// </summary>
       private void SendCloseNotify()
       {
          if (this.sessionOpen)
          {
             SecBuffer token = default(SecBuffer);
             uint attributes = 0u;
             ulong expiry = 0uL;
             int status = SSLSockFilter.ApplyControlToken(ref token, ref this.securityHandle);
             if (status >= 0)
             {
                uint requestFlags = 49436u;
                status = SSLSockFilter.InitalizeSecurityContext(this.credentials.H(), this.targetName, requestFlags, ref attributes, ref expiry, ref this.securityHandle, ref token);
                if (status >= 0)
                {
                   if (SSLSockFilter.GetPVBuffer(token) != IntPtr.Zero && token.cbBuffer != 0)
                   {
                      try
                      {
                         this.SendToken(token);
                      }
                      finally
                      {
                         SSLSockFilter.FreeContextBuffer(token);
                      }
                   }
                }

                this.sessionOpen = false;
             }
          }
       }

       /// <summary>
       /// Exceptions from the close notify are caught and passed to l instead of being rethrown.
       /// </summary>
       public void TryApplyControl()
       {
          try
          {
             this.SendCloseNotify();
          }
          catch (Exception ex)
          {
             this.l(ex);
          }
       }

       /// <summary>
       /// Tries the close notify first, then calls Connect on the logger object when it is a
       /// ProxyClientSocket.
       /// </summary>
       private void Abort()
       {
          this.TryApplyControl();
          if (this.logger != null)
          {
             ProxyClientSocket socket = this.logger as ProxyClientSocket;
             if (socket != null)
             {
                socket.Connect();
             }
          }
       }

       /// <summary>
       /// A negative build status throws. Otherwise a non-empty alert token is sent like a
       /// handshake token, and the native buffer is freed afterwards.
       /// </summary>
       private void SendAlert(bool fatal, int alertCode)
       {
          SecBuffer token = default(SecBuffer);
          uint requestFlags = 49436u;
          int status = SSLSockFilter.BuildAlertMessage(ref token, this.credentials.H(), this.securityHandle, requestFlags, !this.isClient, fatal, (uint)alertCode);
          if (status < 0)
          {
             throw new RfcException2("Error during build alert message: " + NSSystem.FormatMessage(status));
          }
          else
          {
             if (SSLSockFilter.GetPVBuffer(token) != IntPtr.Zero && token.cbBuffer != 0)
             {
                try
                {
                   this.SendToken(token);
                }
                finally
                {
                   SSLSockFilter.FreeContextBuffer(token);
                }
             }
          }
       }

       /// <summary>
       /// Returns one line for the log. Each protocol name is matched by two values. Protocols not
       /// listed are printed as 8-digit hex, and unknown cipher, hash and exchange ids as 4-digit
       /// hex.
       /// </summary>
       private string DescribeConnection()
       {
        SecPkgContext_ConnectionInfo info = default(SecPkgContext_ConnectionInfo);
        if (SSLSockFilter.QueryContextAttributes(this.securityHandle, ref info) != 0L)
          {
             return "Connection info not available.";
          }
          else
          {
             string text = "Negotiated SSL parameters:";
             text += " Protocol: ";
             switch (info.dwProtocol)
             {
                case 1u:
                case 2u:
                   text += "PCT1";
                   break;
                case 4u:
                case 8u:
                   text += "SSL2";
                   break;
                case 16u:
                case 32u:
                   text += "SSL3";
                   break;
                case 64u:
                case 128u:
                   text += "TLS1";
                   break;
                case 256u:
                case 512u:
                   text += "TLS1.1";
                   break;
                case 1024u:
                case 2048u:
                   text += "TLS1.2";
                   break;
                default:
                   text += info.dwProtocol.ToString("X8");
                   break;
             }

             text += " Cipher: ";
            ushort algorithm = info.aiCipher;
             switch (algorithm)
             {
                case 26625:
                   text += "RC4";
                   break;
                case 26115:
                   text += "Triple DES";
                   break;
                case 26114:
                   text += "RC2";
                   break;
                case 26113:
                case 26124:
                   text += "DES";
                   break;
                case 26122:
                   text += "Skipjack";
                   break;
                case 26126:
                case 26127:
                case 26128:
                case 26129:
                   text += "AES";
                   break;
                default:
                   text += info.aiCipher.ToString("X4");
                   break;
             }

             text = text + " Cipher strength: " + info.dwCipherStrength;
             text += " Hash: ";
             algorithm = info.aiHash;
             switch (algorithm)
             {
                case 32771:
                   text += "MD5";
                   break;
                case 32772:
                   text += "SHA";
                   break;
                case 32780:
                   text += "SHA256";
                   break;
                case 32781:
                   text += "SHA384";
                   break;
                case 32782:
                   text += "SHA512";
                   break;
                default:
                   text += info.aiHash.ToString("X4");
                   break;
             }

             text = text + " Hash strength: " + info.dwHashStrength;
             text += " Key exchange: ";
             algorithm = info.aiExch;
             switch (algorithm)
             {
                case 9216:
                case 41984:
                   text += "RSA";
                   break;
                case 43524:
                   text += "KEA";
                   break;
                case 43522:
                   text += "DH Ephemeral";
                   break;
                case 44550:
                   text += "ECDH Ephemeral RSA";
                   break;
                default:
                   text += info.aiExch.ToString("X4");
                   break;
             }

             return text + " Key exchange strength: " + info.dwExchStrength;
          }
       }

       /// <summary>
       /// Always throws, so no code after a call to Fail runs.
       /// </summary>
       private void Fail(Exception error)
       {
          throw error;
       }

       /// <summary>
       /// Reports the end of the handshake. A failure is wrapped as RfcException2 and passed to l;
       /// a ProxyClientSocket logger is notified with null on success. The stream is flushed in
       /// both cases.
       /// </summary>
       private void CompleteHandshake(Exception error)
       {
          RfcException2 wrapped = null;
          if (error != null)
          {
             if (error is RfcException2)
             {
                wrapped = (RfcException2)error;
             }
             else
             {
                wrapped = new RfcException2(error);
             }

             this.l(wrapped);
          }

          if (this.logger != null)
          {
             ProxyClientSocket socket = this.logger as ProxyClientSocket;
             if (socket != null)
             {
                socket.OnSslHandshakeComplete(wrapped);
             }
          }

          if (this.stream != null)
          {
             this.stream.Flush();
          }
       }
    }
}
