/*
 * Collects usage counters and descriptive fields for the running process and sends them as an
 * encrypted query string to a reporting server. The constructor fills a ReportData template,
 * ApplyConfigField edits it under _monitorLockTelemetry, and RecordCount adds to four Interlocked
 * counters before asking Send to consider a report. Send takes a copy with CreateSnapshot, which
 * also swaps the counters back to zero, and hands it to a ReportSender. The sender serialises the
 * fields, encrypts them with XteaCipher, prefixes a version byte and issues the request, either on
 * the calling thread or on a low-priority thread. Send, RecordCount and ApplyConfigField catch
 * exceptions and log them rather than throw.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Ado.Email {
	internal sealed class UsageReporter {
		/// <summary>
		/// Serialises the rate-limited send modes 3 and 4 so that only one caller per wait period
		/// can pass the WasSentRecently check and start a report.
		/// </summary>
		private static readonly object _monitorLock = new object();
		/// <summary>
		/// Guards writes to the shared _mCfg template made by ApplyConfigField.
		/// </summary>
		private static readonly object _monitorLockTelemetry = new object();
		/// <summary>
		/// Written as the first byte of every payload, ahead of the ciphertext.
		/// </summary>
		private static readonly Byte _BCAT_VERSION = 4;
		private static readonly String _BCAT_URL = "https://usage.example";
		private static readonly String _BCAT_KEY = "<encryption-key>";

		private static readonly String _ENV_NODE_ID = "EVDEFEN_NODE_ID";
		private static readonly String _ENV_ASSEMBLY_INFO = "EVDEFEN_ASSEMBLY_INFO";

		private static readonly int _MAXCONN = 10;
		/// <summary>
		/// 300000 (5*60*1000), compared against differences between Clock.n() values in
		/// WasSentRecently.
		/// </summary>
		private static readonly int _WAITTIME = 5 * 60 * 1000;

		/// <summary>
		/// Set to false by SetEnabled(false), which makes IsReportingAllowed reject every call.
		/// </summary>
		private bool _sendable;

		/// <summary>
		/// -1 means no report has been started yet, so WasSentRecently returns false.
		/// </summary>
		private long _lastsend;
		private UsageReporter.ReportData _mCfg;
		private ILogger _logger;
		private long _connCount = 0;
		private long _idleCount = 0;
		private long _usedCount = 0;
		/// <summary>
		/// The four counters hold deltas added by RecordCount since the last snapshot, and
		/// CreateSnapshot resets each of them to zero.
		/// </summary>
		private long _failCount = 0;

		/// <summary>
		/// Gathers an HTTP response body into a byte array and keeps only the first error reported;
		/// every other callback is ignored.
		/// </summary>
		internal sealed class ResponseCollector : ResponseBase, IResponseHandler {
			public Exception Error;
			public byte[] Result;
			private ByteBuffer _Listener;

			public void BeginBody(int status) {
				// A new buffer for each body; chunks that arrive before BeginBody are dropped
				// because _Listener is still null.
				_Listener = new ByteBuffer();
			}
			public void WriteChunk(int status, long offset, int length, byte[] data) {
				if (_Listener != null) {
					try {
						_Listener.aG(data);
					}
					catch (IOException ioe) {
						// Only the first failure is kept, so a later error cannot overwrite the
						// original cause.
						if (Error == null) {
							Error = ioe;
						}
					}
				}
			}
			public void EndBody(int status) {
				Result = _Listener.v();
				try {
					_Listener.QY();
				}
				catch (IOException) { }
				// Clearing the buffer makes any chunk after EndBody a no-op.
				_Listener = null;
			}
			public void SetError(int code, String message) {
				if (Error == null) {
					Error = new Exception(message);
				}
			}
			public void OnNotice(int code, String message) { }
			public void OnRedirect(String location, int status, String text) { }
			public void OnHeader(int code, String text) { }
			public void AddHeader(String name, String value) { }
			public void OnEvent(int code, String name, String value) { }
			public void OnFlags(String name, bool[] flags) { }
			public void OnRecord(String first, String second, String third, String fourth, String fifth, bool flag) { }
			public void ProcessPayload(byte[] data, String first, String second, String third, bool[] flags) { }
			public void OnStatusLine(String line) { }
			public void OnItem(String name, int index, String value) { }
		}

		/// <summary>
		/// Turns key/value events into a case-insensitive map; values are recorded only once Reset
		/// has created Values.
		/// </summary>
		internal sealed class KeyValueParser : IKeyValueSink {
			public Exception Error;
			public ClientCache<String, String> Values;
			private String _currentKey;

			public void Reset() {
				Values = new ClientCache<String, String>();
			}
			public void SetCurrentKey(String key) {
				if (Values != null) {
					// Keys are stored lowercased, so lookups must also use lowercase names.
					_currentKey = key.ToLower();
				}
			}
			public void StoreValue(String value) {
				if (Values != null) {
					if (_currentKey != null) {
						Values.S(_currentKey, value);
					}
				}
			}
			public void ClearKey(String key) {
				// Dropping the current key stops a later StoreValue from attaching a value to the
				// previous key.
				_currentKey = null;
			}
			public void SetError(int code, String message) {
				if (Error == null) {
					Error = new Exception(message);
				}
			}
			public void OnDocumentEnd() { }
			public void OnElementStart(String name) { }
			public void OnElementEnd(String name) { }
		}

		/// <summary>
		/// One report: descriptive strings copied from the template plus four counter snapshots
		/// that BuildQuery sends in a fixed order.
		/// </summary>
		internal sealed class ReportData {
			public String Timestamp;
			public String NodeId;
			public String ProductId;
			public String ReportToken;
			public String OemKey;
			public String ApplicationName;
			public String HasFlag;
			public String ProcessorCountText;
			public String RuntimeInfo;
			public String Product;
			public String ProcessName;
			public String Tags;
			public int ProcessorCount;
			public long QueryCountSnapshot;
			public long ErrorCountSnapshot;
			public long RetryCountSnapshot;
			public long TimeoutCountSnapshot;
			public ReportData() { }
			/// <summary>
			/// Field-by-field copy; because strings are immutable, later edits to the template do
			/// not change a snapshot already handed to a sender.
			/// </summary>
			public ReportData Clone() {
				ReportData r = new ReportData();
				r.Timestamp = Timestamp;
				r.NodeId = NodeId;
				r.ProductId = ProductId;
				r.ReportToken = ReportToken;
				r.OemKey = OemKey;
				r.ApplicationName = ApplicationName;
				r.HasFlag = HasFlag;
				r.ProcessorCountText = ProcessorCountText;
				r.RuntimeInfo = RuntimeInfo;
				r.Product = Product;
				r.ProcessName = ProcessName;
				r.Tags = Tags;
				r.ProcessorCount = ProcessorCount;
				r.QueryCountSnapshot = QueryCountSnapshot;
				r.ErrorCountSnapshot = ErrorCountSnapshot;
				r.RetryCountSnapshot = RetryCountSnapshot;
				r.TimeoutCountSnapshot = TimeoutCountSnapshot;
				return r;
			}
		}

		/// <summary>
		/// Sends one ReportData snapshot using proxy and firewall settings read from the connection
		/// it was given.
		/// </summary>
		internal sealed class ReportSender {
			private ConnectionInfo _parent;
			private UsageReporter.ReportData _data;
			private ILogger _logger;

			public ReportSender(ConnectionInfo connection, UsageReporter.ReportData data) {
				_parent = connection;
				_data = data;
			}
			public void SetLogger(ILogger logger) {
				_logger = logger;
			}
			/// <summary>
			/// Any exception is logged with the "SD" tag and not rethrown; no response handler is
			/// attached, so the reply is not examined.
			/// </summary>
			public void SendReport() {
				try {
					HttpRequest request = new HttpRequest();
					UsageReporter.ProxyConfig config = GetProxyConfig();
					request.Dn(config.TimeoutSeconds);
					request.b(config.Attempts);
					bool autoDetect = StringUtil2.Dy(config.ProxyAutoDetect, "true");
					// Auto-detection takes precedence, so an explicit ProxyServer is ignored
					// whenever ProxyAutoDetect is "true".
					if (autoDetect) {
						request.Dk("RaiseProxyReadErrors=false");
						request.DU(true);
					} else if (!StringUtil2.DZ(config.ProxyServer)) {
						request.t(config.ProxyServer, config.ProxyPort);
						// Scheme names map to codes basic=0, digest=1, proprietary=2, none=3,
						// ntlm=4, negotiate=5; an unrecognised name sends no code.
						if (!StringUtil2.DZ(config.ProxyAuthScheme)) {
							if (StringUtil2.Dy(config.ProxyAuthScheme, "basic")) {
								request.DD(0);
							} else if (StringUtil2.Dy(config.ProxyAuthScheme, "digest")) {
								request.DD(1);
							} else if (StringUtil2.Dy(config.ProxyAuthScheme, "proprietary")) {
								request.DD(2);
							} else if (StringUtil2.Dy(config.ProxyAuthScheme, "none")) {
								request.DD(3);
							} else if (StringUtil2.Dy(config.ProxyAuthScheme, "ntlm")) {
								request.DD(4);
							} else if (StringUtil2.Dy(config.ProxyAuthScheme, "negotiate")) {
								request.DD(5);
							}
						}
						if (!StringUtil2.DZ(config.ProxyUser)) {
							request.Dt(config.ProxyUser);
						}
						if (!StringUtil2.DZ(config.ProxyPassword)) {
							request.Dt(config.ProxyPassword);
						}
						if (!StringUtil2.DZ(config.ProxySslType)) {
							// SSL types map to auto=0, always=1, never=2, tunnel=3; other values
							// are ignored.
							if (StringUtil2.Dy(config.ProxySslType, "auto")) {
								request.Dl(0);
							} else if (StringUtil2.Dy(config.ProxySslType, "always")) {
								request.Dl(1);
							} else if (StringUtil2.Dy(config.ProxySslType, "never")) {
								request.Dl(2);
							} else if (StringUtil2.Dy(config.ProxySslType, "tunnel")) {
								request.Dl(3);
							}
						}
						if (!StringUtil2.DZ(config.ProxyExceptions)) {
							request.Dk("ProxyExceptionsList=" + config.ProxyExceptions);
						}
					}
					// Firewall settings apply independently of the proxy branch, so both may be
					// set on one request.
					if (!StringUtil2.DZ(config.FirewallServer)) {
						request.R();
						request.s(config.FirewallServer);
						request.o(config.FirewallPort);
						if (!StringUtil2.DZ(config.FirewallUser)) {
							request.y(config.FirewallUser);
						}
						if (!StringUtil2.DZ(config.FirewallPassword)) {
							request.X(config.FirewallPassword);
						}

						// Firewall types map to none=0, tunnel=1, socks4=2, socks5=3; an unknown
						// type sends no code.
						if (StringUtil2.Dy(config.FirewallType, "none")) {
							request.n(0);
						} else if (StringUtil2.Dy(config.FirewallType, "tunnel")) {
							request.n(1);
						} else if (StringUtil2.Dy(config.FirewallType, "socks4")) {
							request.n(2);
						} else if (StringUtil2.Dy(config.FirewallType, "socks5")) {
							request.n(3);
						}
					}
					// The encrypted report travels as the sid query parameter; if BuildQuery
					// failed at any stage, the parameter is empty.
					request.DJ(config.ServerUrl + "/check?sid=" + BuildQuery());
				}
				catch (Exception ex) {
					if (_logger != null) {
						_logger.x(5, LogLevel.tl, "Warning: Perform SD fail, " + StringUtil2.UE(ex), new object[0]);
					}
				}
			}
			public void SendInBackground() {
				try {
					// Runs SendReport on a lowest-priority thread so the caller does not wait for
					// the network; failure to start the thread is logged with the "SA" tag.
					Thread worker = new Thread(new ThreadStart(SendReport));
					worker.Priority = ThreadPriority.Lowest;
					worker.Start();
				}
				catch (Exception ex) {
					if (_logger != null) {
						_logger.x(5, LogLevel.tl, "Warning: Perform SA fail, " + StringUtil2.UE(ex), new object[0]);
					}
				}
			}

			/// <summary>
			/// Each setting is read in its own try so that one missing or failing key leaves only
			/// that field at its default (null, or 0 for the ports) while the others still load.
			/// </summary>
			private UsageReporter.ProxyConfig GetProxyConfig() {
				UsageReporter.ProxyConfig r = new UsageReporter.ProxyConfig();
				r.ServerUrl = UsageReporter._BCAT_URL;
				r.TimeoutSeconds = 30;
				r.Attempts = 1;
				try {
					r.ProxyAutoDetect = _parent.cc("ProxyAutoDetect");
				}
				catch (Exception) { }
				try {
					r.ProxyServer = _parent.cc("ProxyServer");
				}
				catch (Exception) { }
				try {
					r.ProxyPort = StringUtil2.DU(_parent.cc("ProxyPort"), -1);
				}
				catch (Exception) { }
				try {
					r.ProxyAuthScheme = _parent.cc("ProxyAuthScheme");
				}
				catch (Exception) { }
				try {
					r.ProxyUser = _parent.cc("ProxyUser");
				}
				catch (Exception) { }
				try {
					r.ProxyPassword = _parent.cc("ProxyPassword");
				}
				catch (Exception) { }
				try {
					r.ProxySslType = _parent.cc("ProxySSLType");
				}
				catch (Exception) { }
				try {
					r.ProxyExceptions = _parent.cc("ProxyExceptions");
				}
				catch (Exception) { }
				try {
					r.FirewallServer = _parent.cc("FirewallServer");
				}
				catch (Exception) { }
				try {
					r.FirewallPort = StringUtil2.DU(_parent.cc("FirewallPort"), -1);
				}
				catch (Exception) { }
				try {
					r.FirewallUser = _parent.cc("FirewallUser");
				}
				catch (Exception) { }
				try {
					r.FirewallPassword = _parent.cc("FirewallPassword");
				}
				catch (Exception) { }
				try {
					r.FirewallType = _parent.cc("FirewallType");
				}
				catch (Exception) { }
				return r;
			}

			/// <summary>
			/// Builds the sid value: 17 fields in a fixed order, then serialised, encrypted,
			/// prefixed with _BCAT_VERSION and converted to text by StringUtil2.tJ; a failure at
			/// any stage yields "".
			/// </summary>
			private String BuildQuery() {
				ItemList<String> values = new ItemList<String>();
				values.Add(_data.Timestamp);
				values.Add(_data.NodeId);
				values.Add(_data.ProductId);
				values.Add(_data.ReportToken);
				values.Add(_data.OemKey);
				values.Add(_data.ApplicationName);
				values.Add(_data.HasFlag);
				values.Add(_data.ProcessorCountText);
				values.Add(_data.RuntimeInfo);
				values.Add(_data.Product);
				values.Add(_data.ProcessName);
				values.Add(_data.Tags);
				// The numeric fields are always non-null text, so SerializeValues always emits
				// them, while null string fields are skipped.
				values.Add("" + _data.ProcessorCount);
				values.Add("" + _data.QueryCountSnapshot);
				values.Add("" + _data.ErrorCountSnapshot);
				values.Add("" + _data.RetryCountSnapshot);
				values.Add("" + _data.TimeoutCountSnapshot);
				byte[] serialized = null;
				try {
					serialized = SerializeValues(values);
				}
				catch (Exception) { }
				byte[] encrypted = null;
				if (serialized != null) {
					try {
						encrypted = new XteaCipher(UsageReporter._BCAT_KEY).Encrypt(serialized);
					}
					catch (Exception) { }
				}
				byte[] payload = null;
				if (encrypted != null) {
					try {
						payload = new byte[1 + encrypted.Length];
						payload[0] = UsageReporter._BCAT_VERSION;
						Clock.m(encrypted, 0, payload, 1, encrypted.Length);
					}
					catch (Exception) { }
				}
				String result = "";
				if (payload != null) {
					try {
						result = StringUtil2.tJ(payload);
					}
					catch (Exception) { }
				}
				return result;
			}
			/// <summary>
			/// For each non-null value it writes a one-byte field index, a length prefix from
			/// EncodeLength and the UTF-8 bytes. The index is what lets a reader tell which fields
			/// were skipped; for example, a null NodeId leaves no record with index 1.
			/// </summary>
			public byte[] SerializeValues(ItemList<String> values) {
				ByteWriter writer = new ByteWriter();
				int index = 0;
				int count = values.hG();
				while (index < count) {
					String value = values.VB(index);
					if (value != null) {
						byte[] bytes = StringUtil2.tC(value, "utf-8");
						writer.b((Byte)index);
						writer.F(EncodeLength(bytes.Length));
						writer.F(bytes);
					}
					index++;
				}
				return writer.X();
			}
			/// <summary>
			/// Variable-length little-endian length: below 251 it is one byte; otherwise a marker
			/// (252, 253 or 254) is followed by 2, 3 or 8 bytes. For example, 300 becomes 252, 44,
			/// 1 because 300 = 1*256 + 44. The comparisons are strict, so 65535 uses the 4-byte
			/// form.
			/// </summary>
			public byte[] EncodeLength(long a) {
				byte[] b = new byte[1];
				if (a < 251L) {
					b = new byte[1];
					b[0] = (byte) (255L & a);
				}
				else if (a < 65535L) {
					b = new byte[3];
					b[0] = (byte)252;
					b[1] = (byte) (255L & a);
					b[2] = (byte) (255L & (a >> 8));
				}
				else if (a < 16777215L) {
					b = new byte[4];
					b[0] = (byte)253;
					b[1] = (byte) (255L & a);
					b[2] = (byte) (255L & (a >> 8));
					b[3] = (byte) (255L & (a >> 16));
				}
				else {
					b = new byte[9];
					b[0] = (byte)254;
					b[1] = (byte) (255L & a);
					b[2] = (byte) (255L & (a >> 8));
					b[3] = (byte) (255L & (a >> 16));
					b[4] = (byte) (255L & (a >> 24));
					b[5] = (byte) (255L & (a >> 32));
					b[6] = (byte) (255L & (a >> 40));
					b[7] = (byte) (255L & (a >> 48));
					b[8] = (byte) (255L & (a >> 56));
				}
				return b;
			}
		}

		/// <summary>
		/// Block cipher over pairs of 32-bit words with a 128-bit key built from the key string.
		/// </summary>
		internal sealed class XteaCipher {
			private UInt32[] _key;
			public XteaCipher(String key) {
				byte[] b = new byte[16];
				try {
					byte[] c = StringUtil2.tC(key, "utf-8");
					// The first 16 UTF-8 bytes of the key are used; a shorter key is zero-padded,
					// and if conversion fails the key stays all zeros.
					Clock.m(c, 0, b, 0, c.Length < 16 ? c.Length : 16);
				}
				catch (Exception) { }
				this._key = new UInt32[4];

				int d = 0;
				for (int e = 0; e < 4; e++) {
					// Each key word is read little-endian: bytes b0..b3 become b0 | b1<<8 | b2<<16
					// | b3<<24.
					this._key[e] = (UInt32)((((b[d++] & 255) | ((b[d++] & 255) << 8)) | ((b[d++] & 255) << 16)) | ((b[d++] & 255) << 24));
				}
			}
			public byte[] Encrypt(byte[] a) {
				byte[] b;
				if (a == null || a.Length < 1) {
					b = new byte[0];
				}
				else {
					// Rounds up to whole 8-byte blocks, then counts words. For example, 10 bytes
					// give 2 blocks, so c=4 words, d holds 5 words and the output is 20 bytes.
					int c = (a.Length / 8) + ((a.Length % 8 == 0) ? 0 : 1);
					c *= 2;
					UInt32[] d = new UInt32[c + 1];
					// Word 0 stores the plaintext length unencrypted so that padding can be
					// removed after decryption; only words from index 1 on are encrypted.
					d[0] = (UInt32) a.Length;
					byte[] e = new byte[(c + 1) * 4];
					PackBytes(a, 0, d, 1);
					EncryptBlocks(d, 1, this._key);
					UnpackWords(d, 0, e, 0);
					b = e;
				}
				return b;
			}
			/// <summary>
			/// Encrypts each pair of words on its own with 32 rounds, adding 2654435769 to the
			/// round sum before each round; blocks are not chained, so equal plaintext blocks give
			/// equal ciphertext.
			/// </summary>
			private void EncryptBlocks(UInt32[] a, int b, UInt32[] c) {
				UInt32 r = 2654435769u;
				for (int e = b; e < a.Length; e += 2) {
					UInt32 a5 = a[e];
					UInt32 a6 = a[e + 1];
					UInt32 a7 = 0;
					int a8 = 32;
					while (a8-- > 0) {
						a7 += r;
						a5 += (((a6 << 4) + c[0]) ^ a6) + (a7 ^ (a6 >> 5)) + c[1];
						a6 += (((a5 << 4) + c[2]) ^ a5) + (a7 ^ (a5 >> 5)) + c[3];
					}
					a[e] = a5;
					a[e + 1] = a6;
				}
			}
			/// <summary>
			/// Packs bytes big-endian into words starting at index d; the remaining bytes of a
			/// partial last word stay zero as padding.
			/// </summary>
			private void PackBytes(byte[] a, int b, UInt32[] c, int d) {
				int e = 24;
				c[d] = 0;
				for (int f = b; f < a.Length; f++) {
					c[d] |= (uint) ((uint)a[f] & 0xFF) << e;
					if (e == 0) {
						d++;
						e = 24;
						// When the input ends exactly on a word boundary, d can reach c.Length,
						// and this guard prevents an out-of-range write.
						if (d < c.Length) {
							c[d] = 0;
						}
					}
					else {
						e -= 8;
					}
				}
			}
			/// <summary>
			/// Writes every word big-endian until the output array is full, so the output length
			/// decides how many words are emitted.
			/// </summary>
			private void UnpackWords(UInt32[] a, int b, byte[] c, int d) {
				int e = 0;
				for (int f = b; d < c.Length; ) {
					c[d] = (byte)((a[f] >> (24 - (8 * e))) & 255);
					if (++e == 4) {
						e = 0;
						f++;
					}
					d++;
				}
			}
		}

		internal sealed class ProxyConfig {
			public String ServerUrl;
			public int Attempts;
			public int TimeoutSeconds;
			public String ProxyAutoDetect;
			public String ProxyServer;
			public int ProxyPort;
			public String ProxyAuthScheme;
			public String ProxyUser;
			public String ProxyPassword;
			public String ProxySslType;
			public String ProxyExceptions;
			public String FirewallServer;
			public int FirewallPort;
			public String FirewallUser;
			public String FirewallPassword;
			public String FirewallType;
			public ProxyConfig() { }
		}

		/// <summary>
		/// Builds the template. NodeId may be replaced by an environment variable,
		/// ProcessorCountText is the caller's count as text, while ProcessorCount is the machine's
		/// own value (-1 if it cannot be read).
		/// </summary>
		public UsageReporter(String nodeId, String productId, bool flag, int count, String appName, String product) {
			_sendable = true;
			_lastsend = -1;
			_mCfg = new UsageReporter.ReportData();
			_mCfg.NodeId = ResolveNodeId(nodeId);
			_mCfg.ProductId = productId;
			_mCfg.ApplicationName = appName;
			_mCfg.HasFlag = flag ? "TRUE" : "FALSE";
			_mCfg.ProcessorCountText = "" + count;
			_mCfg.ProcessorCount = GetProcessorCount();
			_mCfg.RuntimeInfo = GetRuntimeInfo();
			_mCfg.Product = product;
			_mCfg.ProcessName = GetProcessName();
		}
		public void SetEnabled(bool enabled) {
			_sendable = enabled;
		}

		public void ApplyConfigField(int field, Object value) {
			// Passes null, so only the SetEnabled switch can block configuration changes here.
			if (!IsReportingAllowed(null)) {
				return;
			}
			try {
				// A value of the wrong type throws InvalidCastException, which the catch below
				// logs.
				switch (field) {
				case 1:
					lock (_monitorLockTelemetry) {
						_mCfg.OemKey = (String)value;
					}
					break;
				case 2:
					lock (_monitorLockTelemetry) {
						if (StringUtil2.DZ(_mCfg.Tags)) {
							// Tags accumulate as a comma-separated list: adding "a" and then "b"
							// gives "a,b".
							_mCfg.Tags = (String)value;
						}
						else {
							_mCfg.Tags = _mCfg.Tags + "," + (String)value;
						}
					}
					break;
				case 3:
					// The metadata request runs outside the lock; NodeId is replaced only when an
					// account id was found.
					if ((bool) value) {
						var autoId = GetCloudAccountId();
						if (autoId != null) {
							lock (_monitorLockTelemetry) {
								_mCfg.NodeId = autoId;
							}
						}
					}
					break;
				default:
					if (_logger != null) {
						_logger.x(5, LogLevel.tl, "Warning: Perform CF fail, Unknown config field [" + field + "]", new object[0]);
					}
					break;
				}
			}
			catch (Exception ex) {
				if (_logger != null) {
					_logger.x(5, LogLevel.tl, "Warning: Perform CF fail, " + StringUtil2.UE(ex), new object[0]);
				}
			}
		}
		/// <summary>
		/// Adds v to one of four counters selected by type a (1 to 4), then asks Send in mode 4
		/// whether enough activity has built up to report.
		/// </summary>
		public void RecordCount(ConnectionInfo c, int a, int v) {
			if (!IsReportingAllowed(c)) {
				return;
			}
			try {
				switch (a) {
				case 1:
					Interlocked.Add(ref _connCount, v);
					break;
				case 2:
					Interlocked.Add(ref _idleCount, v);
					break;
				case 3:
					Interlocked.Add(ref _usedCount, v);
					break;
				case 4:
					Interlocked.Add(ref _failCount, v);
					break;
				default:
					if (_logger != null) {
						_logger.x(5, LogLevel.tl, "Warning: Perform TK fail, Unknown type [" + a + "]", new object[0]);
					}
					break;
				}
				Send(c, 4);
			}
			catch (Exception ex) {
				if (_logger != null) {
					_logger.x(5, LogLevel.tl, "Warning: Perform TK fail, " + StringUtil2.UE(ex), new object[0]);
				}
			}
		}
		/// <summary>
		/// Modes: 1 sends on the calling thread and 2 in the background, both without rate
		/// limiting; 3 sends in the background at most once per _WAITTIME; 4 does the same but also
		/// requires the counter threshold. Modes 3 and 4 check before and again inside
		/// _monitorLock, so concurrent callers cannot both start a report.
		/// </summary>
		public void Send(ConnectionInfo a, int b) {
			if (!IsReportingAllowed(a)) {
				return;
			}
			try {
				UsageReporter.ReportData r;
				UsageReporter.ReportSender sender;
				switch (b) {
				case 1:
					// _lastsend is updated before the snapshot, even when HasActivity later
					// suppresses the send.
					_lastsend = Clock.n();
					r = CreateSnapshot(a);
					if (HasActivity(r)) {
						sender = new UsageReporter.ReportSender(a, r);
						sender.SetLogger(_logger);
						sender.SendReport();
					}
					break;
				case 2:
					_lastsend = Clock.n();
					r = CreateSnapshot(a);
					if (HasActivity(r)) {
						sender = new UsageReporter.ReportSender(a, r);
						sender.SetLogger(_logger);
						sender.SendInBackground();
					}
					break;
				case 3:
					if (WasSentRecently()) {
						return;
					}
					lock (_monitorLock) {
						if (WasSentRecently()) {
							return;
						}
						_lastsend = Clock.n();
						r = CreateSnapshot(a);
						if (HasActivity(r)) {
							sender = new UsageReporter.ReportSender(a, r);
							sender.SetLogger(_logger);
							sender.SendInBackground();
						}
					}
					break;
				case 4:
					if (IsBelowThreshold() || WasSentRecently()) {
						return;
					}
					lock (_monitorLock) {
						if (IsBelowThreshold() || WasSentRecently()) {
							return;
						}
						_lastsend = Clock.n();
						r = CreateSnapshot(a);
						if (HasActivity(r)) {
							sender = new UsageReporter.ReportSender(a, r);
							sender.SetLogger(_logger);
							sender.SendInBackground();
						}
					}
					break;
				default:
					if (_logger != null) {
						_logger.x(5, LogLevel.tl, "Warning: Perform SD fail, Unknown send mode [" + b + "]", new object[0]);
					}
					break;
				}
			}
			catch (Exception ex) {
				if (_logger != null) {
					_logger.x(5, LogLevel.tl, "Warning: Perform SD fail, " + StringUtil2.UE(ex), new object[0]);
				}
			}
		}
		/// <summary>
		/// Reporting is blocked when it is disabled globally, or when the connection is a
		/// CommandHost whose nullable flag read via SJ().F is true; null or other connection types
		/// are allowed.
		/// </summary>
		private bool IsReportingAllowed(ConnectionInfo a) {
			if (!_sendable) {
				return false;
			}
			object target = a;
			if (target is CommandHost) {
				bool? optOut = ((CommandHost) target).SJ().F;
				if (optOut.HasValue && optOut.Value) {
					return false;
				}
			}
			return true;
		}
		private bool IsBelowThreshold() {
			// True while _connCount + _idleCount is under 10; for example, 6 + 3 = 9 blocks a
			// mode-4 send and 6 + 4 = 10 allows it.
			return _mCfg != null && Interlocked.Read(ref _connCount) + Interlocked.Read(ref _idleCount) < _MAXCONN;
		}

		private bool WasSentRecently() {
			if (_lastsend > -1 && Clock.n() - _lastsend < _WAITTIME) {
				return true;
			}
			return false;
		}
		private bool HasActivity(UsageReporter.ReportData r) {
			if (r == null) {
				return false;
			}
			// Only the first two snapshots decide whether a report is worth sending;
			// RetryCountSnapshot and TimeoutCountSnapshot are not considered.
			if (r.QueryCountSnapshot + r.ErrorCountSnapshot == 0) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// The counters are zeroed here whether or not the snapshot is sent, so counts in a
		/// snapshot that HasActivity rejects are not carried over.
		/// </summary>
		private UsageReporter.ReportData CreateSnapshot(ConnectionInfo a) {
			UsageReporter.ReportData r = _mCfg.Clone();
			r.QueryCountSnapshot = Interlocked.Exchange(ref _connCount, 0);
			r.ErrorCountSnapshot = Interlocked.Exchange(ref _idleCount, 0);
			r.RetryCountSnapshot = Interlocked.Exchange(ref _usedCount, 0);
			r.TimeoutCountSnapshot = Interlocked.Exchange(ref _failCount, 0);
			String u = "";
			String k = r.OemKey;
			if (a != null) {
				try {
					u = a.cc("rtk");
				} catch (Exception) { }

				try {
					// An OemKey set through ApplyConfigField takes precedence over the
					// connection's "OEMKey" value; an empty result becomes null so that
					// SerializeValues omits it.
					if (StringUtil2.DZ(r.OemKey)) {
						k = a.cc("OEMKey");
					}
					if (StringUtil2.DZ(k)) {
						k = null;
					}
				} catch (Exception) { }
			}
			// The DateTimeValue reading is divided by 10,000,000 and sent as decimal text.
			r.Timestamp = (DateTimeValue.H().q() / 10000000L).ToString();
			r.ReportToken = u;
			r.OemKey = k;
			return r;
		}
		private int GetProcessorCount() {
			int r = -1;
			try {
				r = Environment.ProcessorCount;
			} catch (Exception) {}
			return r;
		}
		/// <summary>
		/// A non-empty EVDEFEN_NODE_ID environment variable overrides the id passed to the
		/// constructor.
		/// </summary>
		private String ResolveNodeId(String a) {
			try {
				String u = Environment.GetEnvironmentVariable(_ENV_NODE_ID);
				if (!StringUtil2.DZ(u)) {
					a = u;
				}
			}
			catch (Exception) { }
			return a;
		}
		/// <summary>
		/// Requests the instance identity document from the link-local metadata address, parses it
		/// into lowercased keys, and returns the accountId value with double quotes removed. Any
		/// error, missing value or exception returns null.
		/// </summary>
		private String GetCloudAccountId() {
			try
			{
				ResponseCollector collector = new ResponseCollector();
				HttpRequest request = new HttpRequest();
				request.P(collector);
				request.DJ("http://169.254.169.254/latest/dynamic/instance-identity/document");
				if (collector.Error == null) {
					String document = StringUtil2.Ub(collector.Result);
					KeyValueParser parser = new KeyValueParser();
					HttpExchange exchange = new HttpExchange();
					exchange.w(parser);
					exchange.n(document);
					exchange.o();
					if (parser.Error == null)
					{
						String accountId = parser.Values.y("accountId".ToLower());
						if (!StringUtil2.DZ(accountId))
						{
							return StringUtil2.DQ(accountId, "\"", "");
						}
					}
				}
			}
			catch (Exception) { }
			return null;
		}
		/// <summary>
		/// A non-empty EVDEFEN_ASSEMBLY_INFO value is returned as is; otherwise the result is ".net
		/// 4.0;" followed by Environment.Version, or "unknown" if reading the variable throws.
		/// </summary>
		private String GetRuntimeInfo() {
			String r = "unknown";
			try {
				r = Environment.GetEnvironmentVariable(_ENV_ASSEMBLY_INFO);
				if (!StringUtil2.DZ(r)) {
					return r;
				}
				r = ".net 4.0";
				r = r + ";" + Environment.Version;
			} catch (Exception) {}
			return r;
		}
		private String GetProcessName() {
			String a = "";
			a = Process.GetCurrentProcess().ProcessName;
			return a;
		}
	}
}
