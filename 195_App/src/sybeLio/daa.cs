/*
 * A TCP client (sDh) wraps the lT backend socket, which receives this object and its event methods
 * for connect, certificate, data, status, disconnect, error and SSL events; those methods log
 * through an optional PT logger and route received bytes to the handler that was set, keeping
 * handler failures in lastError instead of rethrowing. Setup calls for host, port, certificates,
 * handlers and connection id must come before the traffic they affect, since the event methods
 * read those fields when they fire. sDG produces SASL PLAIN responses, stepping through an sDV
 * byte state, and sDa turns integer and boolean strings into values or Na errors. sDK and sDU
 * extend SymmetricAlgorithm with two extra modes and hand out transforms, and sDC is the abstract
 * transform base that trims input to whole blocks and dispatches by cipher mode.
 */
using System;
using System.Text;
using System.Threading;
using System.Security.Cryptography;
namespace sybeLio
{
    /// <summary>
    /// This represents a TCP connection (General Client).
    /// Supports IPv6 and TLS, and logs the socket events.
    /// </summary>
	internal sealed class sDh : lV, sWZ
	{
		/// <summary>
		/// Kept as given by ng so the certificate event can pass it, through YK.no, to sl.O.
		/// </summary>
		private string serverCert;
		/// <summary>
		/// Passed unchanged to sl.O during server certificate checks; set by ns.
		/// </summary>
		private string serverAuthentication;
		private int readBufferSize;
		private int readBufferOffset;
		/// <summary>
		/// Only one of the two handlers receives data: p uses dataHandler when it is set and
		/// otherwise falls back to clientHandler.
		/// </summary>
		private sDl dataHandler;
		private sqr clientHandler;
		/// <summary>
		/// Starts as "ClientPort" and becomes "[Connection: id]" once nm gets a non-null id; every
		/// log line carries it.
		/// </summary>
		private string logPrefix;
		/// <summary>
		/// Identifies this connection to sl.O when the server certificate is judged.
		/// </summary>
		private string connectionId;
		private lV disconnectListener;

		/// <summary>
		/// The backend one.
		/// </summary>
		private readonly lT socket;
		/// <summary>
		/// Holds the last exception thrown by a data handler inside p, wrapped in Na if needed;
		/// read through pR and never cleared here.
		/// </summary>
		private Na lastError;
		/// <summary>
		/// Optional; every log call checks it for null, so leaving it unset turns off all logging.
		/// </summary>
		private PT logger = null;

		/// <summary>
		/// Creates a client TCP connection for the given remote host and port.
		/// </summary>
		public sDh(string remoteHost, int remotePort)
        {
            // The backend socket receives this object, which carries the event methods defined
            // below.
            socket = new lT(this);
            socket.K("MaxLineLength=65536");
            socket.K("InBufferSize=0x40000");

            // A colon marks an IPv6 literal: "fe80::1" selects UseIPv6=true, while "example.com"
            // or a null host keeps UseIPv6=false.
            bool useIPv4 = remoteHost == null || remoteHost.IndexOf(":") <= -1;
            if (useIPv4)
            {
                socket.K("UseIPv6=false");
            }
            else
            {
                socket.K("UseIPv6=true");
            }
            socket.K("SSLIncludeCertChain=1");
            // Starts as false; nT can pass a different value later.
            socket.c(false);

            socket.a(remoteHost);
            socket.J(remotePort);
            socket.y("NONE");
            readBufferSize = 40960;
            readBufferOffset = 0;
            logPrefix = "ClientPort";
        }

		public string nc(string config)
		{
			string result = socket.K(config);
			return result;
		}

		public void nT(bool enableServerAuth)
		{
			socket.c(enableServerAuth);
		}

		public void nn(int tlsFlags)
		{
			// Zero returns early and is never forwarded to socket.i.
			if (tlsFlags == 0)
				return;

			socket.i(tlsFlags);
		}

		public void QQ(int sslAuthMode, string certPath, string certPassword, string certSubject)
		{
			socket.j(sslAuthMode, certPath, certPassword, certSubject);
		}

		/// <summary>
		/// Sets the trusted server certificate, given as a file path or as encoded text.
		/// </summary>
		public void ng(string cert)
		{
			// Stored before anything can fail, so the certificate event still sees this value even
			// if the socket calls below throw.
			serverCert = cert;
			bool success = false;
			string encCert = null;

			// When YK.e accepts the argument it is first handed to socket.w; success there skips
			// the encoded load below, and any failure is logged and rethrown wrapped.
			if (YK.e(cert))
			{
				try
				{
					socket.w(cert);
					success = true;
				}
				catch (Exception e)
				{
					if (logger != null)
						logger.D(4, "SSLServerCert File", YK.vB(e), "TCP", "");
					throw new Exception("Set SSL server certificate failed: " + e);
				}
			}

			try
			{
				// The argument is converted even after socket.w succeeded, because the CA setting
				// at the end uses encCert.
				encCert = YK.PP(cert, false);
			}
			catch (Exception)
			{
				throw;
			}

			// Text containing "-----BEGIN" with no later "-----END" is rejected; the search for
			// the trailer starts five characters past the header.
			if (!YK.ng(encCert))
			{
				int ei = encCert.IndexOf("-----BEGIN");
				if ((ei != -1))
				{
					int ei2 = encCert.IndexOf("-----END", ei + 5);
					if ((ei2 == -1))
					{
						throw new Exception("Invalid certificate, could not find trailer after -----BEGIN");
					}
				}
			}

			// Only tried when socket.w did not already take the certificate.
			if (!success && encCert != null && encCert.Length > 0)
			{
				try
				{
					socket.h(9, encCert, "", "*");
				}
				catch (Exception e)
				{
					if (logger != null)
						logger.D(4, "SSLServerCert Encoded", YK.vB(e), "TCP", "");
					throw new Exception("Set SSL server certificate failed: " + e);
				}
			}
			// Unlike the two steps above, a failure here is only logged, so the method still
			// returns normally.
			try
			{
				if (encCert != null && encCert.Length > 0)
				{
					socket.K("SSLServerCACerts=" + encCert);
				}
			}
			catch (Exception e)
			{
				if (logger != null)
					logger.D(4, "SSLServerCACert", YK.vB(e), "TCP", "");
			}
		}

		public void np(PT log)
		{
			logger = log;
		}

		public void ns(string authentication)
		{
			serverAuthentication = authentication;
		}

		public void nm(string id)
		{
			// A null id is ignored and leaves the previous prefix in place; "42" gives the prefix
			// "[Connection: 42]".
			if (id != null)
			{
				connectionId = id;
				logPrefix = "[Connection: " + id + "]";
			}
		}

		public void no(sDl handler)
		{
			dataHandler = handler;
		}

		public void no(sqr handler)
		{
			clientHandler = handler;
		}

		/// <summary>
		/// Sends the whole buffer.
		/// </summary>
		public void nk(byte[] data)
		{
			// Delegates to Hl with offset 0 and the full length.
			Hl(data, 0, data.Length);
		}

		public void nv(string value)
		{
			socket.y(value);
		}

		public void nz(string value)
		{
			socket.s(value);
		}

		public void gu(int value)
		{
			socket.g(value);
		}

		public void gF(string value)
		{
			socket.V(value);
		}

		public void gQ(string value)
		{
			socket.R(value);
		}

		public void gl(int value)
		{
			socket.P(value);
		}

		public bool pF()
		{
			bool result = socket.h();
			return result;
		}

		public void gH(bool value)
		{
			socket.o(value);
		}

		public void pQ()
		{
			socket.Y();
		}

		public int pl()
		{
			int result = socket.V();
			return result;
		}

		public void pH()
		{
			socket.G();
		}

		public void pE()
		{
			// Monitor.PulseAll must be called while holding the lock on the same object; it wakes
			// every thread blocked in Monitor.Wait on the socket instance.
			lock (socket)
			{
				Monitor.PulseAll(socket);
			}
		}

		public void gE(string host)
		{
			socket.a(host);
		}

		public void gj(int port)
		{
			socket.J(port);
		}

		public void pj()
		{
			socket.q();
		}

		public void pb()
		{
		}

		public int pD()
		{
			int result = socket.T();
			return result;
		}

		public void pA()
		{
			socket.Dispose();
		}

		public string px()
		{
			string result = socket.N();
			return result;
		}

		public Na pR()
		{
			return lastError;
		}

		public void Hl(byte[] data, int offset, int len)
		{
			// A null buffer or zero length returns at once, with no log lines and no call to the
			// socket.
			if (data == null || len == 0)
			{
				return;
			}
			// Logging brackets the send: a level 3 start line with the length, a level 5 dump of
			// the bytes from offset to offset+len, then a level 3 end line after socket.L returns.
			if (logger != null)
			{
				logger.D(3, logPrefix, "Send Begin - Length: " + len, "TCP", "SENT");
				logger.F(5, logPrefix, data, offset, len, "TCP", "SENT");
			}
			socket.L(data, offset, len);
			if (logger != null)
				logger.D(3, logPrefix, "Send End.", "TCP", "SENT");
		}

		/// <summary>
		/// Connected event.
		/// </summary>
		public void g(int id, string message)
		{
			if (logger != null)
				logger.D(2, logPrefix, "Connected (" + id + " - " + message + ")", "TCP", "RECEIVE");
		}

		/// <summary>
		/// Server certificate authentication event.
		/// </summary>
		public void Q(byte[] certEncoded, string subject, string issuer, string status, bool[] accept)
		{
			// accept is a one-element array that carries the verdict back to the caller; sl.O is
			// consulted only when accept[0] is still false, and if it throws the exception is
			// logged and accept keeps its current value.
			if (!accept[0])
			{
				try
				{
					accept[0] = sl.O(connectionId, YK.no(serverCert), serverAuthentication, certEncoded, accept[0]);
				}
				catch (Exception ex)
				{
					if (logger != null)
						logger.D(0, logPrefix, lZh.B(ex), "TCP", "");
				}
			}
			// Certificate details are logged after the decision, so the logged Accept value
			// reflects any answer from sl.O.
			if (logger != null)
			{
				logger.D(2, logPrefix, "SSLServerAuthentication", "TCP", "");
				logger.D(3, logPrefix, "CertEncoded: ", "TCP", "");
				logger.D(3, logPrefix, certEncoded, "TCP", "");
				logger.D(3, logPrefix, "Subject: " + subject, "TCP", "");
				logger.D(3, logPrefix, "Issuer: " + issuer, "TCP", "");
				logger.D(3, logPrefix, "Status: " + status, "TCP", "");
				logger.D(3, logPrefix, "Accept: " + (accept[0] ? "true" : "false"), "TCP", "");
			}
		}

		/// <summary>
		/// Data received event.
		/// </summary>
		public void p(byte[] data, bool eol)
		{
			// A null array is ignored silently.
			if (data == null) return;
			int len = data.Length;
			// With clientHandler set, the logged length comes from socket.s() rather than the
			// array length, matching the count handed to clientHandler below.
			if (clientHandler != null) len = socket.s();

			if (logger != null)
			{
				logger.D(3, logPrefix, "DataIn, Length: " + len, "TCP", "RECEIVE");
				logger.F(5, logPrefix, data, 0, len, "TCP", "RECEIVE");
			}

			// dataHandler wins when both handlers are set; exceptions from either handler are
			// logged and kept in lastError instead of propagating to the caller of p.
			if (dataHandler != null)
			{
				try
				{
					dataHandler.J(data);
				}
				catch (Exception ex)
				{
					if (logger != null) logger.D(0, logPrefix, sYO.V(ex), "TCP", "RECEIVE");

					// An Na is stored as is; any other exception is wrapped in a new Na built from
					// YK.vB(ex) and the exception itself.
					if (ex is Na) lastError = (Na)ex;
					else lastError = new Na(null, YK.vB(ex), ex);
				}
			}
			else if (clientHandler != null)
			{
				try
				{
					clientHandler.HQ(data, 0, socket.s());
				}
				catch (Exception ex)
				{
					if (logger != null) logger.D(0, logPrefix, sYO.V(ex), "TCP", "RECEIVE");

					if (ex is Na) lastError = (Na)ex;
					else lastError = new Na(null, YK.vB(ex), ex);
				}
			}
		}

		/// <summary>
		/// Connection status event.
		/// </summary>
		public void b(string statusCode, int id, string description)
		{
			if (logger != null)
				logger.D(2, logPrefix, "ConnectionStatus: " + statusCode + " (" + id + " - " + description + ")", "TCP", "");
		}

		/// <summary>
		/// Disconnected event.
		/// </summary>
		public void s(int id, string message)
		{
			// Listener failures are caught and logged so the disconnect log line below is still
			// written.
			try
			{
				if (disconnectListener != null)
				{
					disconnectListener.s(id, message);
				}
			}
			catch (Exception ex)
			{
				if (logger != null) logger.D(0, logPrefix, sYO.V(ex), "TCP", "");
			}
			if (logger != null)
				logger.D(2, logPrefix, "Disconnected (" + id + " - " + message + ")", "TCP", "");
		}

		/// <summary>
		/// Socket error event.
		/// </summary>
		public void m(int errorCode, string errorDescription)
		{
			if (logger != null)
				logger.D(0, logPrefix, "Socket Error (" + errorCode + " - " + errorDescription + ")", "TCP", "");
		}

		public void I()
		{
		}

		public void W(string statusDescription)
		{
			if (logger != null)
				logger.D(3, logPrefix, "SSLStatus: " + statusDescription, "TCP", "");
		}
	}

	internal class sDV
	{
		/// <summary>
		/// Set only by the constructor; L returns it and e builds a new instance the same way the
		/// constructor does.
		/// </summary>
		private byte value;

		public sDV(byte value)
        {
			this.value = value;
		}

		public byte L() {
			return value;
		}

		public static sDV e(byte b)
        {
			sDV result = new sDV(b);
			return result;
		}
	}

    /// <summary>
    /// Implements the client side of PLAIN authentication in SASL (RFC 2595).
    /// </summary>
	internal class sDG : sDY
	{
		private string userName;
		private string password;
		/// <summary>
		/// 1 until the first challenge, then 5.
		/// </summary>
		private sDV state;
		private byte[] response;

        public sDG(string userName, string password)
        {
			this.userName = userName;
			this.password = password;
			// Before any challenge, pW returns the UTF-8 bytes of the mechanism name, "PLAIN"
			// unless py is overridden.
			this.response = Encoding.UTF8.GetBytes(py());
			state = sDV.e(1);
		}

		public virtual string py() {
			return "PLAIN";
		}

		public virtual void gb(byte[] challenge) {
			// The first challenge builds the credentials response and moves to state 5; any later
			// challenge replaces the response with an empty array, which is what pI waits for.
			switch (state.L()) {
				case 1: 
					this.response = CreateResponse(challenge);
					state = sDV.e(5);
					break;
				case 5: 
					this.response = new byte[0];
					break;
			}
		}

		public virtual bool pI() {
			// Completion needs two gb calls: the first yields the credentials, the next empties
			// the response.
			return state.L() == 5 && this.response.Length == 0;
		}

		public virtual byte[] pW() {
			return this.response;
		}

		public virtual void gD(bool enabled) {
		}

		public byte[] HH(byte[] buffer, int offset, int length) {
			// Always throws, so PLAIN cannot wrap or unwrap data after authentication.
			throw new Na("SASL", "PLAIN supports neither integrity nor privacy");
		}

		public byte[] HE(byte[] buffer, int offset, int length) {
			throw new Na("SASL", "PLAIN supports neither integrity nor privacy");
		}
		
		private byte[] CreateResponse(byte[] challenge) {
			hWa<byte> bos = new hWa<byte>();
			try {
				// An empty challenge yields NUL, user name, NUL, password in UTF-8: user "a" and
				// password "b" give {0, 0x61, 0, 0x62}; a non-empty challenge is copied back byte
				// for byte.
				if (challenge.Length == 0) {
					bos.Add(0);
					byte[] tmp = Encoding.UTF8.GetBytes(userName);
					foreach (byte x in tmp) 
						bos.Add(x);
					bos.Add(0);
					byte[] pass = Encoding.UTF8.GetBytes(this.password);
					foreach (byte x in pass) 
						bos.Add(x);
				} else {
					foreach (byte x in challenge) 
						bos.Add(x);
				}
			}
			catch (Exception e) {
				throw new lZh(e);
			}
			// The collected bytes are copied out through bos.K() into an array sized by bos.xs(),
			// and the enumerator is disposed even if the copy throws.
			int i = 0;
			byte[] result = new byte[bos.xs()];
			lOX<byte> items = bos.K();
			try {
				while (items.MoveNext())
					result[i++] = items.Current;
			}
			finally {
				if (items != null)
					((IDisposable)items).Dispose();
			}
			return result;
		}
	}

	internal class sDq
	{
		/// <summary>
		/// volatile so a true written by L on one thread is seen by readers on other threads
		/// without a lock.
		/// </summary>
		private volatile bool signaled = false;

		public void L()
        {
			this.signaled = true;
		}
	}

	internal class sDa
	{
		public static int q(string value)
		{
			// Null yields 0 rather than an error; surrounding whitespace is trimmed, so " 42 "
			// gives 42, while "4x2" or a value beyond int range becomes an Na with code
			// rsb:StrFormat.
			if (value == null) return 0;
			try
			{
				return int.Parse(value.Trim());
			}
			catch (Exception)
			{
				throw new Na("rsb:StrFormat", "Error parsing integer value [" + value + "]");
			}
		}

		public static bool L(string value)
        {
			// Null yields false; after trimming, "1", "yes" and "true" in any letter case give
			// true, "0", "no" and "false" give false, and anything else such as "2" throws Na.
			if (value == null) return false;
			value = value.Trim();
			if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true"))
				return true;
			if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false"))
				return false;
			throw new Na("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
		}
	}

	internal abstract class sDK : SymmetricAlgorithm
    {
		/// <summary>
		/// Values 6 and 7 are not named by the CipherMode enumeration, giving two extra modes
		/// alongside the standard ones.
		/// </summary>
		internal const CipherMode CounterMode = (CipherMode) 6;
		internal const CipherMode ExternalMode = (CipherMode) 7;

		public virtual int C() {
			return base.KeySize;
		}
		
		public virtual void a(int value) {
			base.KeySize = value;
		}
		
		public virtual int r() {
			return base.BlockSize;
		}
		
		public virtual void O(int value) {
			base.BlockSize = value;
		}
		
		public virtual int S() {
			return base.FeedbackSize;
		}
		
		public virtual void r(int value) {
			base.FeedbackSize = value;
		}
		
		public virtual byte[] pc() {
			return base.IV;
		}
		
		public virtual void gA(byte[] value) {
			// Key and IV setters store a clone, so later changes to the caller's array do not
			// reach the algorithm.
			base.IV = (byte[]) value.Clone();
		}
		
		public virtual byte[] N() {
			return base.Key;
		}
		
		public virtual void gx(byte[] value) {
			base.Key = (byte[]) value.Clone();
		}
		
		public override CipherMode Mode {
			get {
				return base.Mode;
			}
			set {
				// CTS, the counter and external modes, and CBC through CFB skip the base setter;
				// any other value goes through it first. ModeValue is written in every case, so
				// the transforms see the extra modes.
				if (value != CipherMode.CTS && value != CounterMode && (value < CipherMode.CBC || CipherMode.CFB < value) && value != ExternalMode) {
					base.Mode = value;
				}
				base.ModeValue = value;
			}
		}
	}

	internal class sDU : sDK
    {
		public sDU()
        {
			// Keys of 128, 192 or 256 bits and a single 128-bit block size are legal; defaults are
			// a 256-bit key, CBC and no padding.
			LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
			LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
            this.BlockSizeValue = 128;
			this.FeedbackSizeValue = 128;
			this.KeySizeValue = 256;
			this.ModeValue = CipherMode.CBC;
			this.PaddingValue = PaddingMode.None;
		}
		
		public override void GenerateKey()
        {
			// Sizes are in bits, so the default 256-bit key asks sEb.Fq for 32 bytes and the
			// 128-bit block gives a 16-byte IV.
			gx(sEb.Fq(this.KeySizeValue / 8));
		}
		
		public override void GenerateIV()
        {
			gA(sEb.Fq(this.BlockSizeValue / 8));
		}
		
		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			// External mode ignores the IV and other settings and builds sEl from the key alone;
			// the flag is false here and true in CreateEncryptor.
			if (ModeValue == ExternalMode)
			{
				return new sEl(key, false);
			}
			// Every other mode, counter and CTS included, goes to sDJ with the current mode,
			// padding and feedback size.
			return new sDJ(key, iv, base.ModeValue, PaddingValue, base.FeedbackSizeValue);
		}
		
		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			if (ModeValue == ExternalMode)
			{
				return new sEl(key, true);
			}
			return new sDb(key, iv, base.ModeValue, PaddingValue, base.FeedbackSizeValue);
		}
	}

	internal abstract class sDC : ICryptoTransform, IDisposable
	{
		public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);
		protected abstract void s(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);
		protected abstract void m(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);
		protected abstract void o(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);
		protected abstract void k(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);
		protected abstract void v(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);
		protected abstract void z(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);
		protected abstract void Fu(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);
		protected abstract byte[] Hj(byte[] input, int inputOffset, int inputCount);
		protected abstract void FF(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);

		/// <summary>
		/// cxn and cxo back CanReuseTransform and CanTransformMultipleBlocks and stay false unless
		/// a subclass changes them.
		/// </summary>
		protected bool cxn = false;
		protected bool cxo = false;
		/// <summary>
		/// cxp and cxq are the input and output block sizes; cxr is the feedback size that picks
		/// the OFB and CFB variants in e.
		/// </summary>
		protected int cxp = 0;
		protected int cxq = 0;
		protected int cxr = 0;
		/// <summary>
		/// cxs holds one block, cxt a private copy of the key.
		/// </summary>
		protected byte[] cxs = null;
		protected byte[] cxt = null;
		/// <summary>
		/// cxw marks a stream transform that bypasses block handling in TransformBlock.
		/// </summary>
		protected CipherMode cxu = CipherMode.ECB; protected PaddingMode cxv = PaddingMode.None; protected bool cxw = false;
		/// <summary>
		/// p holds up to two blocks of input that CTS mode keeps back, and cxx counts the bytes
		/// held there.
		/// </summary>
		protected byte[] p = null; protected int cxx = 0; protected int cxy = 0;
		private bool disposed = false;

        protected sDC(byte[] key, int inputBlockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize) {
			cxp = inputBlockSize;
			cxq = outputBlockSize;
			cxr = feedbackSize;
			cxu = mode;
			cxv = padding;
			cxt = ((key != null) ? (((byte[])key.Clone())) : (null));
			cxs = new byte[cxp];
			p = new byte[cxp * 2];
			cxx = 0;
			cxy = 0;
		}
		
		public virtual bool V() {
			return cxn;
		}
		
		public virtual bool M() {
			return cxo;
		}
		
		public virtual int h() {
			return cxp;
		}
		
		public virtual int q() {
			return cxq;
		}
		
		public virtual bool CanReuseTransform {
			get {
				return V();
			}
		}
		
		public virtual bool CanTransformMultipleBlocks {
			get {
				return M();
			}
		}
		
		public virtual int InputBlockSize {
			get {
				return h();
			}
		}
		
		public virtual int OutputBlockSize {
			get {
				return q();
			}
		}

		protected virtual void a(bool disposing)
        {
			// Only sets the flag; both the finalizer and Dispose land here.
			if (!this.disposed)
			{
				this.disposed = true;
			}
		}
		
		~sDC()
        {
			this.a(false);
		}
		
		public void Dispose()
        {
			this.a(true);
		}
		
		// ICryptoTransform
		public int TransformBlock(byte[] inputBuffer,
			         int inputOffset,
			         int inputCount,
			         byte[] outputBuffer,
			         int outputOffset)
        {
			// The output check uses inputCount, so the output range must be at least as long as
			// the input range.
			if (inputOffset + inputCount > inputBuffer.Length)
				throw new Exception("Input offset and length combination goes beyond bounds of array.");
			if (outputOffset + inputCount > outputBuffer.Length)
				throw new Exception("Output offset and length combination goes beyond bounds of array.");
			// for stream mode, treat the whole thing as a single block
			if (cxw) {
				// Stream transforms hand the whole range to Fu and report all of it as consumed.
				Fu(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				return inputCount;
			}
			// if we don't have a full block, skip extra processing
			if ((cxu != CipherMode.CFB) && (cxu != CipherMode.OFB) && ((cxu != sDK.CounterMode) || (cxv != PaddingMode.None))) {
				// Block modes drop a trailing partial block: with 16-byte blocks and 40 input
				// bytes only 32 are transformed and returned; CFB, OFB and unpadded counter mode
				// keep every byte.
				inputCount = (inputCount / cxp) * cxp;
			}
			return e(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
		}
		
		public int e(byte[] inputBuffer,
			         int inputOffset,
			         int inputCount,
			         byte[] outputBuffer,
			         int outputOffset)
		{
			// OFB and CFB use k or z when cxr is 8 and o or v otherwise; a mode matching no branch
			// writes nothing yet still reports inputCount.
			if (cxu == CipherMode.ECB) s(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			else if (cxu == CipherMode.CBC) m(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			else if (cxu == CipherMode.OFB)
			{
				if (cxr == 8)
                    k(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				else o(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			else if (cxu == CipherMode.CFB)
			{
				if (cxr == 8)
                     z(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset); 
				else v(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			else if (cxu == CipherMode.CTS)
			{
				// CTS returns how many bytes it actually processed, which can be less than the
				// input because M holds data back.
				return this.M(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			else if (cxu == sDK.CounterMode)
			{
				this.FF(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			return inputCount;
		}
		
		/* This method transforms message text data by encrypting
		* or decrypting the data. The mode is a ciphertext-stealing mode and
		* stores extra text temporarily.
		*/
		protected int M(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset) {
			// i advances in whole blocks until at most two blocks of held plus new data remain:
			// with 16-byte blocks, nothing held and 50 new bytes, i stops at 32, those 32 bytes go
			// through m and 18 stay in p.
			int i = 0;
			while (this.cxx + inputCount - i > 2 * this.cxp) i += this.cxp;

			// With i at 0 everything fits in the two-block buffer p, so the input is only appended
			// and 0 is returned.
			if (i > 0) {
				byte[] tempBuf = new byte[cxx + inputCount];
				Array.Copy(p, 0, tempBuf, 0, cxx);
				Array.Copy(input, inputOffset, tempBuf, cxx, inputCount);
				m(tempBuf, 0, i, output, outputOffset);
				this.cxx = tempBuf.Length-i;
				Array.Copy(tempBuf, i, p, 0, this.cxx);
			}
			else {
				Array.Copy(input, inputOffset, p, cxx, inputCount);
				cxx += inputCount;
			}
			return i;
		}
		
		/// <summary>
		/// Increments the big-endian counter held in the buffer.
		/// </summary>
		protected void C(byte[] counter) {
            // Adds one at the last byte and carries leftward while a byte wraps to 0: {0x00, 0xFF}
            // becomes {0x01, 0x00}, and all 0xFF bytes wrap to all zeros.
            for (int c = counter.Length - 1; c >= 0; c--)
            {
                counter[c] = (byte)((counter[c] + 1) & 255);
				if (counter[c] != 0) break;
			}
		}
	}
}
