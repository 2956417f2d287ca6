/*
 * Runs a TLS session over a Transport through security-context calls wrapped by SSLSockFilter,
 * acting as client or server. Setters configure the channel, then Connect acquires or reuses a
 * credential handle and, as client, sends the first handshake token. Incoming bytes enter through
 * ReceiveData, are appended to readbuffer, and go through process_handshake_data until the session
 * is established, then through decrypt_and_verify_data. The resulting plaintext is pushed to the
 * transport or pulled by Read. Write encrypts outgoing data in record-sized chunks once
 * established and passes it through unchanged otherwise.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace App.Channels {
	internal sealed class TlsChannel : ChannelBase, ISecureChannel {
		
		/// <summary>
		/// Request flags passed unchanged to every initialize/accept, close-notify and alert call;
		/// process_handshake_data adds mutual authentication only for a server that verifies
		/// certificates.
		/// </summary>
		private const uint REQ_FLAGS = 0xC11C;
		private const uint ASC_REQ_MUTUAL_AUTH = 0x2;
		private const uint ISC_RET_EXTENDED_ERROR = 0x4000;
		private const uint SECBUFFER_DATA = 1;
		private const byte TLS_ALERT_RECORD = 21;
		private const int SEC_I_CONTINUE_NEEDED = 0x00090312;
		private const int SEC_I_CONTEXT_EXPIRED = 0x00090317;
		private const int SEC_I_INCOMPLETE_CREDENTIALS = 0x00090320;
		private const int SEC_I_RENEGOTIATE = 0x00090321;
		private const int SEC_E_INCOMPLETE_MESSAGE = unchecked((int)0x80090318);
		
		/// <summary>
		/// Either flag turns on the zero-length-data alert check in decrypt_and_verify_data.
		/// </summary>
		static private bool malfunction_detected = false;//used only under xp
		static private bool workaround_forced = false;
				
		/// <summary>
		/// Runs once per type, so an OS version of 5.1 enables the check for every instance.
		/// </summary>
		static TlsChannel() {
			//special setup for XP		
			System.Version v = System.Environment.OSVersion.Version;
			malfunction_detected = (v.Major == 5 && v.Minor == 1);			
		}
		
		//algorithm vars
		private bool encrypting_data=false;
		/// <summary>
		/// handshaking and encrypting_data choose which routine ActuallyBuffer runs.
		/// session_established decides whether Write encrypts and whether a close notify is sent.
		/// nodata_reported, set when the peer ends the session, makes the reader be notified once
		/// the buffer drains. renegotiating defers a new handshake until the current receive pass
		/// ends.
		/// </summary>
		private bool session_established=false;
		private bool nodata_reported=false;
		private bool handshaking=false;
		private bool client_mode=true;
		private bool renegotiating=false;
		private bool reuse_credentials=false;
		private bool verify_cert=true;
		private bool use_strong_crypto=false;
		private bool include_chain=false;
		private bool allow_renegotiation=true;
		
		//input/output properties
		private int protocols=0;
		private int credential_usage=0;
		private int verify_flags=0;
		/// <summary>
		/// Layout of readbuffer: bytes [0, buff_read_data_size) are decrypted plaintext not yet
		/// delivered, and bytes [buff_read_data_size, has_read_data_encrypted) are received but not
		/// yet processed. Outside encrypting mode, has_read_data_encrypted alone counts bytes
		/// forwarded unchanged.
		/// </summary>
		private int buff_read_data_size=0;
		private int has_read_data_encrypted=0;
		/// <summary>
		/// Filled by LoadStreamSizes after the handshake; Write places each plaintext chunk at
		/// offset header_size and never makes a chunk larger than max_message_size.
		/// </summary>
		private int header_size=0;
		private int max_message_size=0;
		private int trailer_size=0;
		private int chain_flags=0;
		
		private string cert_subject = "";
		private string target_name = "";
		private string cert_store = "";
		private byte[] readbuffer = null;
		/// <summary>
		/// readbuffer is a fresh 64 KB array per Connect; writebuffer is sized by LoadStreamSizes
		/// to hold one whole record.
		/// </summary>
		private byte[] writebuffer = null;
		
		//synchronization stuff
		private object mlrlock = new object();
		/// <summary>
		/// mlrlock serializes Write; msslock serializes ReceiveData and therefore all buffering,
		/// handshake and decryption driven by incoming bytes.
		/// </summary>
		private object msslock = new object();
		
		//other members
		private CredentialHandle credentials = null;
		/// <summary>
		/// Null until the first initialize or accept call fills it through ref; DeleteContext frees
		/// it and sets it back to null.
		/// </summary>
		private SecHandle p_ctxt = null;
		private CertBlob cert_blob = null;
		private Transport m_ActiveConnection = null;
		/// <summary>
		/// Also tested as ProxiedSocket and ErrorReporter. Connect in client mode and handshake
		/// processing call SendString on it without a null check, so it must be set before Connect.
		/// </summary>
		private TraceSink Log = null;
		
		/// <summary>
		/// Only stores settings; no credential or context is acquired until Connect.
		/// </summary>
		public TlsChannel(bool pClientMode, bool pUseStrongCrypto, int pProtocols, string pCertStore, int pVerifyFlags, bool pReuseCredentials, int pChainFlags, bool pIncludeChain) : base(new object()) {

			client_mode = pClientMode;
			use_strong_crypto = pUseStrongCrypto;
			protocols = pProtocols;
			cert_store = pCertStore;
			verify_flags = pVerifyFlags;
			reuse_credentials = pReuseCredentials;
			chain_flags = pChainFlags;
			include_chain = pIncludeChain;
		}
		
		/// <summary>
		/// Exceptions are swallowed because one escaping a finalizer would end the process.
		/// </summary>
		~TlsChannel() {
			//destructor
			try {
				this.DeleteContext();
				
			} catch {}
		}
		
		public void SetCertificateSubject(string pCertSubject) {
			cert_subject = pCertSubject;
		}
		
		public void SetTargetName(string pTargetName) {
			target_name = pTargetName;
		}
		
		public void SetVerifyCertificate(bool pVerifyCert) {
			verify_cert = pVerifyCert;
		}
		
		/// <summary>
		/// Connect hands this blob's certificate context to credential matching and acquisition, or
		/// IntPtr.Zero when it is null.
		/// </summary>
		public void SetTransportSocket(CertBlob pCertBlob) {
			cert_blob = pCertBlob;
		}
		
		public object GetCredentials() {
			object v = credentials;
			return v;
		}
		
		/// <summary>
		/// Accepts null; any object that is not a CredentialHandle throws InvalidCastException.
		/// Together with GetCredentials this lets one handle be reused across channels when
		/// reuse_credentials is set.
		/// </summary>
		public void SetCredentials(object pCredentials) {
			
			credentials = (CredentialHandle)pCredentials;
		}
		
		public void SetCredentialUsage(int pCredentialUsage) {
			credential_usage = pCredentialUsage;
		}
		
		public void SetNotificationArgs(NotificationArgs pArgs) {
		}
		
		public void SetTraceSink(TraceSink pLog) {
			Log = pLog;
		}
		
		public void SetReuseCredentials(bool pReuseCredentials) {
			reuse_credentials = pReuseCredentials;
		}
		
		public void SetIncludeChain(bool pIncludeChain) {
			include_chain = pIncludeChain;
		}
		
		public void SetAllowRenegotiation(bool pAllowRenegotiation) {
			allow_renegotiation = pAllowRenegotiation;
		}
		
		/// <summary>
		/// Returns null until a handshake has started.
		/// </summary>
		public object GetSecurityHandle() {
			object v = p_ctxt;
			return v;
		}
		
		public void Connect(Transport pActiveConnection) {
			
			m_ActiveConnection = pActiveConnection;
			
			// Each Connect drops whatever an earlier session left buffered.
			readbuffer = new byte[65536];
			has_read_data_encrypted=0;
			
			nodata_reported=false;
			encrypting_data=session_established=false;
			handshaking=true;
			
			IntPtr p_cert_ctxt;
			SecHandle tmp_cred_handle;
			
			try {
				p_cert_ctxt = cert_blob == null?IntPtr.Zero:cert_blob.getP_cert_context();
				
				// A cached handle survives only if it was acquired with the same usage, mode,
				// verification, crypto, protocols, subject, store and certificate context;
				// otherwise it is disposed and a new one is acquired below.
				if (reuse_credentials && credentials != null) {
					if (!credentials.matches(credential_usage, client_mode, verify_cert, use_strong_crypto, protocols, cert_subject, cert_store, p_cert_ctxt)) {
						credentials.Dispose();
						credentials = null;
					}
				}
				
				if (reuse_credentials && credentials != null) {
					//previously retrieved credentials are still valid
				}
				else {

					try {
						tmp_cred_handle = null;
						if (credentials != null) {
							credentials.Dispose();
							credentials = null;
						}

						tmp_cred_handle = CertLib.AcquireCredentials(
						    credential_usage,
						    client_mode,
						    verify_cert,
						    use_strong_crypto,
						    protocols,
						    cert_subject,
						    cert_store,
						    p_cert_ctxt,
						    null);
						
						// load_credentials receives the same settings that matches compares on a
						// later Connect.
						credentials = new CredentialHandle(tmp_cred_handle);

						credentials.load_credentials(
						    credential_usage,
						    client_mode,
						    verify_cert,
						    use_strong_crypto,
						    protocols,
						    cert_subject,
						    cert_store,
						    p_cert_ctxt);
					}
					catch (NSSystemException ex)
					{
						// This exception, like every other one escaping the try, is wrapped once
						// more by the outer catch.
						throw new SecureChannelException(ex, 273, ex.Message);
					}
				}
				// Only the client speaks first; a server waits for the client's first token, which
				// arrives through ReceiveData.
				if (client_mode)
				{
					Log.SendString("Starting secure channel handshake.");
					StartHandshake();
				}
				
				// Both counters are equal here, so the plaintext region starts empty.
				buff_read_data_size = has_read_data_encrypted;
			}
			catch (Exception ex2)
			{
				throw new SecureChannelException(ex2);
			}
		}
		
		/// <summary>
		/// Nothing is readable during the handshake; while encrypting only decrypted plaintext
		/// counts; after the session ends, any buffered pass-through bytes count.
		/// </summary>
		public bool HasPendingData()
		{
			bool v;
			if (encrypting_data)
			{
				v = (this.buff_read_data_size > 0);
			}
			else if (!handshaking)
			{
				v = (has_read_data_encrypted > 0);
			}
			else
			{
				v = false;
			}
			return v;
		}

		/// <summary>
		/// Gets data that has been unencrypted by the filter.
		/// </summary>
		public int Read(byte[] buffer,int buffer_offset, int bytes_requested) {
			int v;

			// Clamps to the room left in the caller's array: length 100, offset 90 and a request
			// of 50 yield 10.
			bytes_requested = Math.Min(buffer.Length-buffer_offset, bytes_requested);

			if (encrypting_data)
			{
				bytes_requested = Math.Min(buff_read_data_size, bytes_requested);
			}
			else
			{
				bytes_requested = Math.Min(has_read_data_encrypted, bytes_requested);
			}
			
			Array.Copy(readbuffer,0,buffer,buffer_offset,bytes_requested);
			// Moves everything still buffered, undecrypted bytes included, to the front so the
			// region layout starts at index 0 again. For example, with 30 plaintext bytes of 50
			// buffered and 10 read, 40 bytes shift down, and the counters become 20 and 40.
			Array.Copy(readbuffer, bytes_requested, readbuffer, 0, has_read_data_encrypted - bytes_requested);
			has_read_data_encrypted-=bytes_requested;
			if (encrypting_data) {
				buff_read_data_size-=bytes_requested;
			}
			
			// Once the peer has ended the session and the buffer is empty, a close notify is
			// returned and the reader is told the stream is finished.
			if (nodata_reported && has_read_data_encrypted == 0) {
				SendCloseNotify();
				
				m_ActiveConnection.notifyReader(true);
			}
			
			v = bytes_requested;
			return v;
		}
		
		public void ReceiveData(byte[] in_buffer, int offset, int bytes_read) {
			lock (msslock) {
				// New bytes go after everything already buffered; Array.Copy throws if they would
				// run past the 64 KB buffer.
				Array.Copy(in_buffer, offset, readbuffer, has_read_data_encrypted, bytes_read);
				ActuallyBuffer(bytes_read);
			}
		}
		
		private void ActuallyBuffer(int bytes_read) {
			
			// A read of zero bytes means the peer closed. During a handshake this fails it with
			// error 276 and discards the partial handshake bytes; otherwise only the forwarding
			// steps below run.
			if (bytes_read == 0)
			{
				if (handshaking)
				{
					String msg = "Remote end disconnected during SSL handshake.";
					Log.SendString(msg);
					handshaking = false;
					has_read_data_encrypted = buff_read_data_size;
					OnHandshakeComplete(new SecureChannelException(276, msg));
				}
			}
			else
			{
				has_read_data_encrypted+=bytes_read;
				
				if (handshaking)
				{
					Log.SendString("Receiving " + bytes_read + " bytes of handshake data.");
				}
				// Each pass consumes one handshake token or one record. The routines return true
				// while unprocessed bytes remain, so several records received together are all
				// handled in one call.
				bool canprocess = encrypting_data || handshaking;
				while (canprocess)
				{
					// A server switches into handshake mode inside the loop so that the client's
					// renegotiation hello, already buffered, is processed in the same pass.
					if (renegotiating && !client_mode)
					{
						handshaking = true;
						renegotiating = false;
					}
					
					
					if (handshaking)
					{
						canprocess = process_handshake_data();
					}
					else if (encrypting_data)
					{
						canprocess = decrypt_and_verify_data();
					}
					else
					{
						canprocess = false;
					}
				}
			}
				
			// A client begins renegotiation only after the loop by sending a new first token, then
			// waits for the server's reply.
			if (renegotiating)
			{
				if (client_mode)
				{
					StartHandshake();
				}
				handshaking = true;
				renegotiating = false;
			}
			
			// When not handshaking, plaintext (or, after the session ends, raw bytes) is pushed to
			// the transport, which returns how many it took. For example, if 300 plaintext bytes
			// are offered and 200 are taken, 100 stay and shift to the front ahead of any
			// undecrypted tail.
			if (!handshaking)
			{
				
				int to_unencrypt;
				if (encrypting_data)
				{
					to_unencrypt = buff_read_data_size;
				}
				else
				{
					to_unencrypt = has_read_data_encrypted;
				}
				
				to_unencrypt = m_ActiveConnection.sendToClient(readbuffer, 0, to_unencrypt);
				
				if (encrypting_data)
				{
					buff_read_data_size-=to_unencrypt;
				}
				has_read_data_encrypted-=to_unencrypt;
				
				Array.Copy(readbuffer, to_unencrypt, readbuffer, 0, has_read_data_encrypted);
				
			}

			if (nodata_reported && has_read_data_encrypted == 0)
			{
				m_ActiveConnection.notifyReader(true);
			}
		}

		/// <summary>
		/// Writes unencrypted data (which will be encrypted by the filter)
		/// </summary>
		public void Write(byte[] outbound_data, int data_offset, int bytes_requested, int write_delegate_id)
		{
			lock (mlrlock)
			{
				ThrowPendingError();
				
				// Writes during the handshake are refused with a SocketException instead of being
				// queued.
				if (handshaking)
				{
					throw new SocketException(10035);
				}
				
				if (session_established)
				{
					// Data is split into chunks of at most max_message_size: 40000 bytes with a
					// maximum of 16384 go out as 16384, 16384 and 7232. Encrypt frames each chunk
					// in writebuffer and returns the full record length, which is sent along with
					// the plaintext length.
					while (bytes_requested > 0)
					{
						int chunk = Math.Min(bytes_requested, max_message_size);
						Array.Copy(outbound_data, data_offset, writebuffer, header_size, chunk);
						
						int num = 0;
						try
						{
							num = SSLSockFilter.Encrypt(writebuffer, header_size, trailer_size, chunk, p_ctxt);
						}
						catch (NSSystemException ex)
						{
							throw new SecureChannelException(ex, 283, ex.Message);
						}
						
						m_ActiveConnection.send(writebuffer, 0, num, 1, chunk);
						
						if (write_delegate_id == 2)
						{
							byte[] cached_data = new byte[bytes_requested];
							Array.Copy(outbound_data, data_offset, cached_data, 0, chunk);
							m_ActiveConnection.setCachedData(cached_data);
						}
						else if (write_delegate_id == 3)
						{
							m_ActiveConnection.setCachedData(null);
						}
						
						bytes_requested -= chunk;
						data_offset += chunk;
					}
				}
				else
				{
					// Before the session is established or after close notify, data passes through
					// unencrypted with the caller's id.
					m_ActiveConnection.send(outbound_data, data_offset, bytes_requested, write_delegate_id, bytes_requested);
				}
			}
		}
		
		/// <summary>
		/// Also used to restart the handshake on client renegotiation. A token is sent and
		/// handshaking is set only for a continue-needed status with a non-empty output; any other
		/// status leaves the state as it was. The system-allocated output buffer is freed even if
		/// sending throws.
		/// </summary>
		private void StartHandshake()
		{
			SecBuffer output = default(SecBuffer);
			uint context_req = REQ_FLAGS;
			uint context_attr = 0;
			ulong expiry = 0;
			
			int status = SSLSockFilter.InitalizeSecurityContext(credentials.getHandle(), target_name, context_req, ref context_attr, ref expiry, ref p_ctxt, ref output);
			
			if (status == SEC_I_CONTINUE_NEEDED && output.cbBuffer != 0 && SSLSockFilter.GetPVBuffer(output) != IntPtr.Zero)
			{
				try
				{
					if (Log != null)
					{
						Log.SendString("Sending " + output.cbBuffer + " bytes of handshake data.");
					}
					send_token(output);
					handshaking = true;
				}
				finally
				{
					SSLSockFilter.FreeContextBuffer(output);
				}
			}
		}
		
		private bool process_handshake_data()
		{
			SecBuffer[] input = new SecBuffer[2];
			SecBuffer output = default(SecBuffer);
			uint context_req = REQ_FLAGS;
			uint context_attr = 0;
			ulong expiry = 0;
			int status = 0;
			bool server_mode = !client_mode;
			// Names the peer whose certificate is checked: a server checks the client's and a
			// client checks the server's.
			string side = server_mode ? "client" : "server";
			string msg;
			
			if (server_mode && verify_cert)
			{
				context_req |= ASC_REQ_MUTUAL_AUTH;
			}
			
			// Feeds the unprocessed region [buff_read_data_size, has_read_data_encrypted) to the
			// initialize or accept call, chosen by server_mode.
			status = SSLSockFilter.GetSecurityContext(readbuffer, input, context_req, credentials.getHandle(), server_mode, has_read_data_encrypted, buff_read_data_size, ref output, ref p_ctxt, ref context_attr, ref expiry);
			
			// Output tokens are sent on success, on continue-needed, and on failure when the
			// extended-error flag is set, so that the peer can receive a failure token before the
			// abort below.
			if (status == 0 || status == SEC_I_CONTINUE_NEEDED || (status < 0 && (context_attr & ISC_RET_EXTENDED_ERROR) != 0))
			{
				if (output.cbBuffer != 0 && SSLSockFilter.GetPVBuffer(output) != IntPtr.Zero)
				{
					try
					{
						Log.SendString("Sending " + output.cbBuffer + " bytes of handshake data.");
						send_token(output);
					}
					finally
					{
						SSLSockFilter.FreeContextBuffer(output);
					}
				}
			}
			
			// A partial message is kept untouched and processing waits for more bytes.
			if (status == SEC_E_INCOMPLETE_MESSAGE)
			{
				return false;
			}
			
			if (status < 0)
			{
				msg = string.Format("Error during handshake: {0}", NSSystem.FormatMessage(status));
				handshaking = false;
				OnHandshakeComplete(new SecureChannelException(276, msg));
				Abort();
				has_read_data_encrypted = buff_read_data_size;
				return false;
			}
			
			// The consumed handshake bytes are dropped by resetting to the plaintext boundary, and
			// SaveExtra keeps any bytes that follow the token, such as the next message or the
			// first application record.
			has_read_data_encrypted = buff_read_data_size;
			SSLSockFilter.SaveExtra(readbuffer, input, ref has_read_data_encrypted);
			
			if (status == 0)
			{
				// Clients always check the server certificate here; servers check the client's
				// only when verify_cert is set.
				if (!(server_mode && !verify_cert))
				{
					IntPtr cert_ctxt = IntPtr.Zero;
					string status_text = null;
					string subject = null;
					string issuer = null;
					string chain = null;
					int result;
					
					try
					{
						result = SSLSockFilter.QueryContextAttributes(p_ctxt, ref cert_ctxt);
						if (result != 0)
						{
							msg = "Can't find " + side + " certificate. Error " + result.ToString("X8");
							Log.SendString(msg);
							LogError(new SecureChannelException(280, msg));
						}
						else
						{
							// Clients match against target_name; servers pass an empty name.
							result = VerifyCertificate(cert_ctxt, server_mode ? "" : target_name, server_mode ? 1u : 2u, ref status_text, ref subject, ref issuer, ref chain);
							if (result != 0)
							{
								msg = "Error verifying " + side + " certificate: " + result.ToString("X8");
								Log.SendString(msg);
								LogError(new SecureChannelException(280, msg));
							}
						}
						
						// The verdict goes as a one-element array so SendSecureDataCore can
						// overturn it; the handshake continues only if accept[0] is still true
						// afterward.
						bool[] accept = new bool[] { result == 0 };
						Log.SendSecureDataCore(PemEncoder.ToBytes(chain), subject, issuer, status_text, accept);
						
						if (!accept[0])
						{
							Log.SendString(side + " certificate verification failed. Aborting connection...");
							OnHandshakeComplete(new SystemException(side + " certificate verification failed. Connection aborted."));
							return false;
						}
					}
					finally
					{
						// Frees the peer certificate context on every path, including exceptions.
						if (cert_ctxt != IntPtr.Zero)
						{
							WinSSL.CertFreeCertificateContext(cert_ctxt);
						}
					}
				}
				
				// Stream sizes are loaded before OnHandshakeComplete so that Write can frame
				// records as soon as the transport is told the handshake succeeded.
				handshaking = false;
				encrypting_data = session_established = true;
				Log.SendString(GetConnectionInfo());
				LoadStreamSizes();
				OnHandshakeComplete(null);
			}
			
			// Returning true makes ActuallyBuffer call the handshake again at once instead of
			// waiting for more bytes.
			if (status == SEC_I_INCOMPLETE_CREDENTIALS)
			{
				Log.SendString("Client certificate requested from server.");
				return true;
			}
			
			// Continues looping only while bytes remain beyond the plaintext boundary.
			return has_read_data_encrypted > buff_read_data_size;
		}
		
		/// <summary>
		/// Converts the certificate to DER, Base64-encodes it with a CERTIFICATE header and returns
		/// it as text; an empty encoding throws.
		/// </summary>
		private string GetPem(IntPtr cert_ctxt)
		{
			byte[] der = CertLib.GetDEREncoded(cert_ctxt);
			
			if (der == null || der.Length == 0)
			{
				throw new Exception();
			}
			
			byte[] pem = PemEncoder.AddHeader(PemEncoder.Encode(der), "CERTIFICATE");
			return PemEncoder.ToText(pem);
		}
		
		private bool decrypt_and_verify_data()
		{
			SecBuffer[] buffers = new SecBuffer[4];
			// Decrypts the record that starts at the plaintext boundary, inside readbuffer.
			int status = SSLSockFilter.DecryptData(buffers, p_ctxt, readbuffer, buff_read_data_size, has_read_data_encrypted);
			
			if (status == SEC_E_INCOMPLETE_MESSAGE)
			{
				return false;
			}
			
			// A successful decrypt that yields an empty data buffer, where the record's first byte
			// is the alert content type, is treated as the peer ending the session.
			if (malfunction_detected || workaround_forced)
			{//workaround for limitation of windows xp
				if (status == 0)
				{
					for (int i = 1; i < buffers.Length; i++)
					{
						if (buffers[i].BufferType == SECBUFFER_DATA && buffers[i].cbBuffer == 0)
						{
							if (readbuffer[buff_read_data_size] == TLS_ALERT_RECORD)
							{
								status = SEC_I_CONTEXT_EXPIRED;
							}
							break;
						}
					}
				}
			}
			
			// Decryption stops and one close notify is returned; later bytes are forwarded
			// unchanged by ActuallyBuffer.
			if (status == SEC_I_CONTEXT_EXPIRED)
			{
				nodata_reported = true;
				encrypting_data = false;
				Log.SendString("Remote end signaled end of session.");
				if (session_established)
				{
					SendCloseNotify();
				}
			}
			else if (status == SEC_I_RENEGOTIATE)
			{
				// Renegotiation itself starts in ActuallyBuffer after the loop; refusing it sends
				// a non-fatal alert and keeps the session.
				if (allow_renegotiation)
				{
					renegotiating = true;
				}
				else
				{
					Log.SendString("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
					SendAlert(false, 100);
				}
			}
			else if (status != 0)
			{
				// Any other failure throws; the connection is aborted first only when
				// renegotiation is disallowed.
				if (!allow_renegotiation)
				{
					Abort();
				}
				string msg = "Error decrypting data: " + NSSystem.FormatMessage(status);
				throw new SecureChannelException(284, msg);
			}
			
			// LocateData updates both region counters from the decrypted buffers; the loop stops
			// once the session has ended or no bytes remain past the plaintext.
			SSLSockFilter.LocateData(readbuffer, buffers, ref buff_read_data_size, ref has_read_data_encrypted);
			return encrypting_data && has_read_data_encrypted > buff_read_data_size;
		}
		
		private int VerifyCertificate(IntPtr cert_ctxt, string server_name, uint auth_type, ref string status_text, ref string subject, ref string issuer, ref string chain)
		{
			IntPtr chain_ctxt = IntPtr.Zero;
			chain = "";
			int result = 0;
			subject = CertLib.GetSubject(cert_ctxt);
			issuer = CertLib.GetIssuer(cert_ctxt);
			
			try
			{
				try
				{
					// Fail throws, so a chain or policy failure leaves this method as an
					// exception; the finally block still frees any chain.
					chain_ctxt = CertMgrLib.GetChainContext(cert_ctxt, chain_flags);
				}
				catch (NSSystemException ex)
				{
					result = 274;
					Fail(new SecureChannelException(ex));
					return result;
				}
				
				CERT_CHAIN_POLICY_STATUS policy_status = default(CERT_CHAIN_POLICY_STATUS);
				if (!SSLSockFilter.VerifyCertificateChainPolicy(server_name, chain_ctxt, auth_type, verify_flags, ref policy_status))
				{
					result = 275;
					string msg = "Cannot verify certificate chain: " + NSSystem.FormatLastError();
					Fail(new SecureChannelException(275, msg));
					return result;
				}
				
				// Zero means the chain passed policy. status_text gets the name and hex code as a
				// prefix, for example a client with target "host" and code 0x800B010F yields "host
				// [800B010F] The certificate's CN name does not match the passed value."; zero
				// replaces it with "OK".
				result = (int)policy_status.dwError;
				status_text = server_name + " [" + policy_status.dwError.ToString("X8") + "] ";
				
				switch (policy_status.dwError)
				{
					case 0x00000000:
						status_text = "OK";
						break;
					case 0x80096004:
						status_text += "The signature of the certificate cannot be verified.";
						break;
					case 0x80096019:
						status_text += "The certificate's basic constraints are invalid or missing.";
						break;
					case 0x80092010:
						status_text += "The certificate or signature has been revoked.";
						break;
					case 0x80092013:
						status_text += "Since the revocation server was offline, the called function was not able to complete the revocation check.";
						break;
					case 0x800B0101:
						status_text += "A required certificate is not within its validity period.";
						break;
					case 0x800B0102:
						status_text += "The validity periods of the certification chain do not nest correctly.";
						break;
					case 0x800B0103:
						status_text += "A certificate that can only be used as an end-entity is being used as a CA or visa versa.";
						break;
					case 0x800B0106:
						status_text += "A certificate is being used for a non permitted purpose.";
						break;
					case 0x800B0109:
						status_text += "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
						break;
					case 0x800B010A:
						status_text += "A chain of certificates was not correctly created.";
						break;
					case 0x800B010C:
						status_text += "A certificate in the chain has been explicitly revoked by its issuer.";
						break;
					case 0x800B010D:
						status_text += "The root certificate is a testing certificate and policy settings disallow test certificates.";
						break;
					case 0x800B010E:
						status_text += "The revocation process could not continue. The certificates could not be checked.";
						break;
					case 0x800B010F:
						status_text += "The certificate's CN name does not match the passed value.";
						break;
					case 0x800B0110:
						status_text += "The certificate is not valid for the requested usage.";
						break;
					default:
						status_text += "(unknown status code)";
						break;
				}
				
				// With include_chain set, every certificate of every simple chain is PEM-encoded
				// and joined with CRLF; otherwise only the peer certificate is returned.
				if (include_chain && chain_ctxt != IntPtr.Zero)
				{
					IntPtr simple_chain = CertMgrLib.GetChain(chain_ctxt);
					int chain_count = CertMgrLib.GetChainCount(chain_ctxt);
					for (int i = 0; i < chain_count; i++)
					{
						IntPtr elem = CertMgrLib.GetChainElem(simple_chain);
						int elem_count = CertMgrLib.GetChainElemCount(simple_chain);
						// The inner walk also stops at the first element without a certificate
						// context.
						for (int j = 0; j < elem_count && CertMgrLib.GetCertContext(elem) != IntPtr.Zero; j++)
						{
							IntPtr elem_cert = CertMgrLib.GetCertContext(elem);
							if (chain.Length > 0)
							{
								chain += "\r\n";
							}
							chain += GetPem(elem_cert);
							elem = CertMgrLib.GetNextChainElem(elem);
						}
						simple_chain = CertMgrLib.GetNextChain(simple_chain);
					}
				}
				else
				{
					chain = GetPem(cert_ctxt);
				}
			}
			finally
			{
				if (chain_ctxt != IntPtr.Zero)
				{
					WinSSL.CertFreeCertificateChain(chain_ctxt);
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Called once per completed handshake; the write buffer holds header plus maximum message
		/// plus trailer, for example 5 + 16384 + 36 = 16425 bytes.
		/// </summary>
		private void LoadStreamSizes()
		{
			SecPkgContext_StreamSizes sizes = default(SecPkgContext_StreamSizes);
			int status = SSLSockFilter.QueryContextAttributes(p_ctxt, ref sizes);
			
			if (status != 0)
			{
				Fail(new SystemException("Could not retrieve needed SSL parameters from the system: 0x" + status.ToString("x")));
			}
			else
			{
				header_size = sizes.cbHeader;
				max_message_size = sizes.cbMaximumMessage;
				trailer_size = sizes.cbTrailer;
				try
				{
					writebuffer = new byte[header_size + max_message_size + trailer_size];
				}
				catch (SystemException ex)
				{
					Fail(ex);
				}
			}
		}
		
		/// <summary>
		/// Records the error on the transport and reports its code to the log sink when that is an
		/// ErrorReporter; it does not throw, so the handshake goes on to the accept decision.
		/// </summary>
		private void LogError(Exception ex)
		{
			SecureChannelException error = ex as SecureChannelException;
			if (error == null)
			{
				error = new SecureChannelException(ex);
			}
			if (m_ActiveConnection != null)
			{
				m_ActiveConnection.setError(error);
			}
			if (Log != null)
			{
				ErrorReporter reporter = Log as ErrorReporter;
				if (reporter != null)
				{
					reporter.OnError(error.getCode(), ex.Message);
				}
			}
		}

		/// <summary>
		/// Copies the system buffer into a managed array and sends it as one unit; with no
		/// transport the token is dropped.
		/// </summary>
		private void send_token(SecBuffer outputSecBuffer)
		{
			byte[] pbMessage = SSLSockFilter.GetBuffer(outputSecBuffer);
			if (m_ActiveConnection != null)
			{
				m_ActiveConnection.send(pbMessage, 0, pbMessage.Length, 1, pbMessage.Length);
			}
		}

		/// <summary>
		/// Clearing the field makes a second call do nothing.
		/// </summary>
		private void DeleteContext()
		{
			if (p_ctxt != null)
			{
				WinSSL.DeleteSecurityContext(p_ctxt);
				p_ctxt = null;
			}
		}
		
		/// <summary>
		/// Applies a shutdown control token and calls initialize again to produce the close notify.
		/// An ApplyControlToken failure returns with the session still marked established;
		/// otherwise the session is marked closed whether or not the token was produced.
		/// </summary>
		private void SendCloseNotify()
		{
			if (session_established)
			{
				SecBuffer token = default(SecBuffer);
				uint context_attr = 0;
				ulong expiry = 0;
				
				if (SSLSockFilter.ApplyControlToken(ref token, ref p_ctxt) < 0)
				{
					return;
				}
				
				int status = SSLSockFilter.InitalizeSecurityContext(credentials.getHandle(), target_name, REQ_FLAGS, ref context_attr, ref expiry, ref p_ctxt, ref token);
				if (status >= 0)
				{
					if (SSLSockFilter.GetPVBuffer(token) != IntPtr.Zero && token.cbBuffer != 0)
					{
						try
						{
							send_token(token);
						}
						finally
						{
							SSLSockFilter.FreeContextBuffer(token);
						}
					}
				}
				session_established = false;
			}
		}
		
		/// <summary>
		/// Errors are stored as pending instead of thrown, so they surface on the next Write.
		/// </summary>
		public void Shutdown()
		{
			try
			{
				SendCloseNotify();
			}
			catch (Exception ex)
			{
				SetPendingError(ex);
			}
		}
		
		/// <summary>
		/// Sends close notify, then drops the connection when the log sink is a ProxiedSocket.
		/// </summary>
		private void Abort()
		{
			Shutdown();
			ProxiedSocket socket = Log as ProxiedSocket;
			if (socket != null)
			{
				socket.Disconnect();
			}
		}
		
		private void SendAlert(bool fatal, uint alert_description)
		{
			SecBuffer alert = default(SecBuffer);
			// The server flag is the inverse of client_mode; a failed build throws before anything
			// is sent.
			int status = SSLSockFilter.BuildAlertMessage(ref alert, credentials.getHandle(), p_ctxt, REQ_FLAGS, !client_mode, fatal, alert_description);
			
			if (status < 0)
			{
				throw new SecureChannelException(string.Format("Error during build alert message: {0}", NSSystem.FormatMessage(status)));
			}
			
			if (SSLSockFilter.GetPVBuffer(alert) != IntPtr.Zero && alert.cbBuffer != 0)
			{
				try
				{
					send_token(alert);
				}
				finally
				{
					SSLSockFilter.FreeContextBuffer(alert);
				}
			}
		}
		
		/// <summary>
		/// Returns a fallback string if the query fails. Each protocol name covers two values, and
		/// any protocol, cipher, hash or exchange value not listed is printed in hex.
		/// </summary>
		private string GetConnectionInfo()
		{
			SecPkgContext_ConnectionInfo info = default(SecPkgContext_ConnectionInfo);
			
			if (SSLSockFilter.QueryContextAttributes(p_ctxt, ref info) != 0)
			{
				return "Connection info not available.";
			}
			
			string s = "Negotiated SSL parameters:";
			s += " Protocol: ";
			switch (info.dwProtocol)
			{
				case 0x1:
				case 0x2:
					s += "PCT1";
					break;
				case 0x4:
				case 0x8:
					s += "SSL2";
					break;
				case 0x10:
				case 0x20:
					s += "SSL3";
					break;
				case 0x40:
				case 0x80:
					s += "TLS1";
					break;
				case 0x100:
				case 0x200:
					s += "TLS1.1";
					break;
				case 0x400:
				case 0x800:
					s += "TLS1.2";
					break;
				default:
					s += info.dwProtocol.ToString("X8");
					break;
			}
			
			s += " Cipher: ";
			switch (info.aiCipher)
			{
				case 0x6801:
					s += "RC4";
					break;
				case 0x6603:
					s += "Triple DES";
					break;
				case 0x6602:
					s += "RC2";
					break;
				case 0x6601:
				case 0x660C:
					s += "DES";
					break;
				case 0x660A:
					s += "Skipjack";
					break;
				case 0x660E:
				case 0x660F:
				case 0x6610:
				case 0x6611:
					s += "AES";
					break;
				default:
					s += info.aiCipher.ToString("X4");
					break;
			}
			s += " Cipher strength: " + info.dwCipherStrength;
			
			s += " Hash: ";
			switch (info.aiHash)
			{
				case 0x8003:
					s += "MD5";
					break;
				case 0x8004:
					s += "SHA";
					break;
				case 0x800C:
					s += "SHA256";
					break;
				case 0x800D:
					s += "SHA384";
					break;
				case 0x800E:
					s += "SHA512";
					break;
				default:
					s += info.aiHash.ToString("X4");
					break;
			}
			s += " Hash strength: " + info.dwHashStrength;
			
			s += " Key exchange: ";
			switch (info.aiExch)
			{
				case 0x2400:
				case 0xA400:
					s += "RSA";
					break;
				case 0xAA04:
					s += "KEA";
					break;
				case 0xAA02:
					s += "DH Ephemeral";
					break;
				case 0xAE06:
					s += "ECDH Ephemeral RSA";
					break;
				default:
					s += info.aiExch.ToString("X4");
					break;
			}
			s += " Key exchange strength: " + info.dwExchStrength;
			
			return s;
		}
		
		/// <summary>
		/// Always throws the given exception.
		/// </summary>
		private void Fail(Exception ex)
		{
			throw ex;
		}
		
		/// <summary>
		/// A null argument means success. An error is wrapped if needed and stored as pending; the
		/// ProxiedSocket, if any, receives the error or null, and the reader is woken either way.
		/// </summary>
		private void OnHandshakeComplete(Exception ex)
		{
			SecureChannelException error = null;
			
			if (ex != null)
			{
				error = ex as SecureChannelException;
				if (error == null)
				{
					error = new SecureChannelException(ex);
				}
				SetPendingError(error);
			}
			
			ProxiedSocket socket = Log as ProxiedSocket;
			if (socket != null)
			{
				socket.OnSslHandshakeComplete(error);
			}
			
			if (m_ActiveConnection != null)
			{
				m_ActiveConnection.notifyReader();
			}
		}
	}

}
