using System;
namespace fi240Q
{
	internal sealed class OGM
	{
		/// <summary>
		/// Static, so it serializes baseline edits across every OGM instance in the process, even
		/// though baseInfo itself belongs to each instance.
		/// </summary>
		private static readonly object ConfigLock = new object();
		/// <summary>
		/// Static like ConfigLock, so the throttled modes 3 and 4 of all instances queue on this
		/// one lock.
		/// </summary>
		private static readonly object SendLock = new object();
		/// <summary>
		/// Written as the first byte of the payload, ahead of the encrypted bytes, in
		/// BuildSessionId.
		/// </summary>
		private static readonly byte PayloadVersion = 4;
		private static readonly string CheckUrl = "https://usage-check.example";
		private static readonly string CipherKey = "<cipher-key>";
		private static readonly string NodeIdVariable = "EVDEFEN_NODE_ID";
		private static readonly string AssemblyInfoVariable = "EVDEFEN_ASSEMBLY_INFO";
		/// <summary>
		/// Mode 4 sends only once counter1 + counter2 reach this value: a total of 9 is skipped and
		/// a total of 10 may be sent.
		/// </summary>
		private static readonly int MinimumCount = 10;
		/// <summary>
		/// Compared against differences of htM.T() values, so it is in whatever unit htM.T()
		/// returns; modes 3 and 4 skip while less than this has passed since lastSend.
		/// </summary>
		private static readonly int SendInterval = 300000;
		private bool enabled;
		/// <summary>
		/// -1 means nothing has been sent yet, which makes SentRecently return false.
		/// </summary>
		private long lastSend;
		private tj logger;
		private OGM.UsageInfo baseInfo;
		/// <summary>
		/// All four counters are changed only through Interlocked; counter1 and counter2 alone
		/// decide TooFewCounts and HasUsage, while counter3 and counter4 only travel along in the
		/// snapshot.
		/// </summary>
		private long counter1 = 0L;
		private long counter2 = 0L;
		private long counter3 = 0L;
		private long counter4 = 0L;
		/// <summary>
		/// Sends one snapshot, and each instance is built for a single send; the logger is optional
		/// and is used only to report failures.
		/// </summary>
		internal sealed class UsageSender
		{
			private RI connection;
			private OGM.UsageInfo usage;
			private tj logger;
			public UsageSender(RI connection, OGM.UsageInfo usage)
			{
				this.connection = connection;
				this.usage = usage;
			}
			public void SetLogger(tj logger)
			{
				this.logger = logger;
			}
			/// <summary>
			/// Every exception is caught and logged at level 5 and never reaches the caller; the
			/// response of the request is not inspected here.
			/// </summary>
			public void Send()
			{
				try
				{
					FO client = new FO();
					OGM.SenderSettings settings = this.ReadSettings();
					client.eD(settings.Timeout);
					client.n(settings.HttpOption);
					// Auto-detect takes priority: when it matches "true", the explicit proxy
					// server, auth, credential, SSL and exception settings are not applied at all.
					if (jF.on(settings.ProxyAutoDetect, "true"))
					{
						client.ex("RaiseProxyReadErrors=false");
						client.el(true);
					}
					else if (!jF.oI(settings.ProxyServer))
					{
						client.t(settings.ProxyServer, settings.ProxyPort);
						if (!jF.oI(settings.ProxyAuthScheme))
						{
							// Scheme names map to the codes 0 to 5 in the order basic, digest,
							// proprietary, none, ntlm, negotiate; an unrecognized name leaves the
							// client's default untouched.
							if (jF.on(settings.ProxyAuthScheme, "basic"))
							{
								client.o(0);
							}
							else if (jF.on(settings.ProxyAuthScheme, "digest"))
							{
								client.o(1);
							}
							else if (jF.on(settings.ProxyAuthScheme, "proprietary"))
							{
								client.o(2);
							}
							else if (jF.on(settings.ProxyAuthScheme, "none"))
							{
								client.o(3);
							}
							else if (jF.on(settings.ProxyAuthScheme, "ntlm"))
							{
								client.o(4);
							}
							else if (jF.on(settings.ProxyAuthScheme, "negotiate"))
							{
								client.o(5);
							}
						}
						if (!jF.oI(settings.ProxyUser))
						{
							client.z(settings.ProxyUser);
						}
						if (!jF.oI(settings.ProxyPassword))
						{
							client.z(settings.ProxyPassword);
						}
						if (!jF.oI(settings.ProxySslType))
						{
							// SSL type names map to 0 to 3 in the order auto, always, never,
							// tunnel; any other text is ignored.
							if (jF.on(settings.ProxySslType, "auto"))
							{
								client.eR(0);
							}
							else if (jF.on(settings.ProxySslType, "always"))
							{
								client.eR(1);
							}
							else if (jF.on(settings.ProxySslType, "never"))
							{
								client.eR(2);
							}
							else if (jF.on(settings.ProxySslType, "tunnel"))
							{
								client.eR(3);
							}
						}
						if (!jF.oI(settings.ProxyExceptions))
						{
							client.ex("ProxyExceptionsList=" + settings.ProxyExceptions);
						}
					}
					// Firewall settings are applied independently of the proxy branch, so a
					// request can have both a proxy and a firewall configured.
					if (!jF.oI(settings.FirewallServer))
					{
						client.G();
						client.s(settings.FirewallServer);
						client.a(settings.FirewallPort);
						if (!jF.oI(settings.FirewallUser))
						{
							client.x(settings.FirewallUser);
						}
						if (!jF.oI(settings.FirewallPassword))
						{
							client.K(settings.FirewallPassword);
						}
						// Firewall types map to 0 to 3 in the order none, tunnel, socks4, socks5;
						// an unrecognized type leaves the type unset.
						if (jF.on(settings.FirewallType, "none"))
						{
							client.G(0);
						}
						else if (jF.on(settings.FirewallType, "tunnel"))
						{
							client.G(1);
						}
						else if (jF.on(settings.FirewallType, "socks4"))
						{
							client.G(2);
						}
						else if (jF.on(settings.FirewallType, "socks5"))
						{
							client.G(3);
						}
					}
					// BuildSessionId returns "" if any of its stages failed, and the request is
					// still made, with an empty sid.
					client.eB(settings.Url + "/check?sid=" + this.BuildSessionId());
				}
				catch (System.Exception ex)
				{
					if (this.logger != null)
					{
						this.logger.f(5, fi240Q.dW.Wq, "Warning: Perform SD fail, " + jF.na(ex), new object[0]);
					}
				}
			}
			/// <summary>
			/// The caller does not wait: Send runs on a new thread at the lowest priority. Only a
			/// failure to create or start that thread is logged here, and Send logs its own
			/// failures.
			/// </summary>
			public void SendAsync()
			{
				try
				{
					System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(this.Send));
					thread.Priority = System.Threading.ThreadPriority.Lowest;
					thread.Start();
				}
				catch (System.Exception ex)
				{
					if (this.logger != null)
					{
						this.logger.f(5, fi240Q.dW.Wq, "Warning: Perform SA fail, " + jF.na(ex), new object[0]);
					}
				}
			}
			/// <summary>
			/// Each key is read in its own try block, so a key that throws leaves only that field
			/// at its field default (null for strings, 0 for ints) and the remaining keys are still
			/// read.
			/// </summary>
			private OGM.SenderSettings ReadSettings()
			{
				OGM.SenderSettings settings = new OGM.SenderSettings();
				// The URL, the timeout of 30 and HttpOption 1 are fixed here and are not read from
				// the connection.
				settings.Url = OGM.CheckUrl;
				settings.Timeout = 30;
				settings.HttpOption = 1;
				try
				{
					settings.ProxyAutoDetect = this.connection.dJ("ProxyAutoDetect");
				}
				catch (System.Exception)
				{
				}
				try
				{
					settings.ProxyServer = this.connection.dJ("ProxyServer");
				}
				catch (System.Exception)
				{
				}
				try
				{
					// The raw text is passed through jF.oX with -1 as the second argument; if dJ
					// throws, the port stays 0 rather than -1.
					settings.ProxyPort = jF.oX(this.connection.dJ("ProxyPort"), -1);
				}
				catch (System.Exception)
				{
				}
				try
				{
					settings.ProxyAuthScheme = this.connection.dJ("ProxyAuthScheme");
				}
				catch (System.Exception)
				{
				}
				try
				{
					settings.ProxyUser = this.connection.dJ("ProxyUser");
				}
				catch (System.Exception)
				{
				}
				try
				{
					settings.ProxyPassword = this.connection.dJ("ProxyPassword");
				}
				catch (System.Exception)
				{
				}
				try
				{
					settings.ProxySslType = this.connection.dJ("ProxySSLType");
				}
				catch (System.Exception)
				{
				}
				try
				{
					settings.ProxyExceptions = this.connection.dJ("ProxyExceptions");
				}
				catch (System.Exception)
				{
				}
				try
				{
					settings.FirewallServer = this.connection.dJ("FirewallServer");
				}
				catch (System.Exception)
				{
				}
				try
				{
					settings.FirewallPort = jF.oX(this.connection.dJ("FirewallPort"), -1);
				}
				catch (System.Exception)
				{
				}
				try
				{
					settings.FirewallUser = this.connection.dJ("FirewallUser");
				}
				catch (System.Exception)
				{
				}
				try
				{
					settings.FirewallPassword = this.connection.dJ("FirewallPassword");
				}
				catch (System.Exception)
				{
				}
				try
				{
					settings.FirewallType = this.connection.dJ("FirewallType");
				}
				catch (System.Exception)
				{
				}
				return settings;
			}
			/// <summary>
			/// The order of these Add calls fixes the tag numbers 0 to 16 that Encode writes, so
			/// reordering them changes the encoded format. A failure at any later stage leaves its
			/// output null and makes the result "".
			/// </summary>
			private string BuildSessionId()
			{
				OGI<string> values = new OGI<string>();
				values.Add(this.usage.Timestamp);
				values.Add(this.usage.NodeId);
				values.Add(this.usage.Product);
				values.Add(this.usage.Rtk);
				values.Add(this.usage.OemKey);
				values.Add(this.usage.Version);
				values.Add(this.usage.Option);
				values.Add(this.usage.Edition);
				values.Add(this.usage.RuntimeInfo);
				values.Add(this.usage.Details);
				values.Add(this.usage.ProcessName);
				values.Add(this.usage.Features);
				// Numeric fields are converted with string.Concat, so they are never null and are
				// always encoded; null string fields are skipped by Encode but still keep their
				// tag number.
				values.Add(string.Concat(this.usage.ProcessorCount));
				values.Add(string.Concat(this.usage.Count1));
				values.Add(string.Concat(this.usage.Count2));
				values.Add(string.Concat(this.usage.Count3));
				values.Add(string.Concat(this.usage.Count4));
				byte[] encoded = null;
				try
				{
					encoded = this.Encode(values);
				}
				catch (System.Exception)
				{
				}
				byte[] encrypted = null;
				if (encoded != null)
				{
					try
					{
						encrypted = new OGM.UsageCipher(OGM.CipherKey).Encrypt(encoded);
					}
					catch (System.Exception)
					{
					}
				}
				byte[] payload = null;
				if (encrypted != null)
				{
					try
					{
						// Payload layout is [version byte][encrypted bytes]; for example 20
						// encrypted bytes give a 21-byte payload.
						payload = new byte[1 + encrypted.Length];
						payload[0] = OGM.PayloadVersion;
						htM.F(encrypted, 0, payload, 1, encrypted.Length);
					}
					catch (System.Exception)
					{
					}
				}
				string text = "";
				if (payload != null)
				{
					try
					{
						text = jF.os(payload);
					}
					catch (System.Exception)
					{
					}
				}
				return text;
			}
			/// <summary>
			/// For each non-null value at position i it writes tag byte i, then a length prefix,
			/// then the UTF-8 bytes. For example "ab" at position 2 becomes 02 02 61 62. The tag is
			/// (byte)i, so positions past 255 would wrap around.
			/// </summary>
			public byte[] Encode(OGI<string> values)
			{
				GO output = new GO();
				int i = 0;
				int count = values.fU();
				while (i < count)
				{
					string text = values.US(i);
					if (text != null)
					{
						byte[] bytes = jF.dd(text, "utf-8");
						output.C((byte)i);
						output.w(this.EncodeLength((long)bytes.Length));
						output.w(bytes);
					}
					i++;
				}
				return output.e();
			}
			/// <summary>
			/// Lengths below 251 take a single byte; larger lengths take a marker byte followed by
			/// little-endian bytes: 252 with 2 bytes below 65535, 253 with 3 bytes below 16777215,
			/// and 254 with 8 bytes otherwise. For example 300 gives 252, 44, 1 (300 = 1*256 + 44),
			/// and exactly 65535 already uses the 253 form.
			/// </summary>
			public byte[] EncodeLength(long length)
			{
				byte[] result;
				if (length < 251L)
				{
					result = new byte[]
					{
						(byte)(255L & length)
					};
				}
				else if (length < 65535L)
				{
					result = new byte[]
					{
						252,
						(byte)(255L & length),
						(byte)(255L & length >> 8)
					};
				}
				else if (length < 16777215L)
				{
					result = new byte[]
					{
						253,
						(byte)(255L & length),
						(byte)(255L & length >> 8),
						(byte)(255L & length >> 16)
					};
				}
				else
				{
					result = new byte[]
					{
						254,
						(byte)(255L & length),
						(byte)(255L & length >> 8),
						(byte)(255L & length >> 16),
						(byte)(255L & length >> 24),
						(byte)(255L & length >> 32),
						(byte)(255L & length >> 40),
						(byte)(255L & length >> 48),
						(byte)(255L & length >> 56)
					};
				}
				return result;
			}
		}
		/// <summary>
		/// Plain holder that ReadSettings fills and Send reads.
		/// </summary>
		internal sealed class SenderSettings
		{
			public string Url;
			public int HttpOption;
			public int Timeout;
			public string ProxyAutoDetect;
			public string ProxyServer;
			public int ProxyPort;
			public string ProxyAuthScheme;
			public string ProxyUser;
			public string ProxyPassword;
			public string ProxySslType;
			public string ProxyExceptions;
			public string FirewallServer;
			public int FirewallPort;
			public string FirewallUser;
			public string FirewallPassword;
			public string FirewallType;
		}
		internal sealed class UsageInfo
		{
			public string Timestamp;
			public string NodeId;
			public string Product;
			public string Rtk;
			public string OemKey;
			public string Version;
			public string Option;
			public string Edition;
			public string RuntimeInfo;
			public string Details;
			public string ProcessName;
			public string Features;
			public int ProcessorCount;
			public long Count1;
			public long Count2;
			public long Count3;
			public long Count4;
			/// <summary>
			/// Copies each field, and strings are immutable, so a snapshot does not change when dq
			/// later edits the baseline.
			/// </summary>
			public OGM.UsageInfo Clone()
			{
				return new OGM.UsageInfo
				{
					Timestamp = this.Timestamp,
					NodeId = this.NodeId,
					Product = this.Product,
					Rtk = this.Rtk,
					OemKey = this.OemKey,
					Version = this.Version,
					Option = this.Option,
					Edition = this.Edition,
					RuntimeInfo = this.RuntimeInfo,
					Details = this.Details,
					ProcessName = this.ProcessName,
					Features = this.Features,
					ProcessorCount = this.ProcessorCount,
					Count1 = this.Count1,
					Count2 = this.Count2,
					Count3 = this.Count3,
					Count4 = this.Count4
				};
			}
		}
		/// <summary>
		/// Derives a 128-bit key from the first 16 UTF-8 bytes of the key text; shorter text is
		/// padded with zero bytes, and bytes beyond 16 are ignored.
		/// </summary>
		internal sealed class UsageCipher
		{
			private uint[] key;
			public UsageCipher(string keyText)
			{
				byte[] keyBytes = new byte[16];
				try
				{
					byte[] source = jF.dd(keyText, "utf-8");
					htM.F(source, 0, keyBytes, 0, (source.Length < 16) ? source.Length : 16);
				}
				catch (System.Exception)
				{
				}
				this.key = new uint[4];
				int i = 0;
				int offset = 0;
				while (i < 4)
				{
					// Each key word is built little-endian from four bytes: byte 0 is the lowest
					// byte of key[0] and byte 3 the highest.
					this.key[i] = (uint)((int)(keyBytes[offset++] & 255) | (int)(keyBytes[offset++] & 255) << 8 | (int)(keyBytes[offset++] & 255) << 16) | (keyBytes[offset++] & 255u) << 24;
					i++;
				}
			}
			/// <summary>
			/// Output layout is one word holding the original byte length, which is not encrypted,
			/// followed by the data padded with zeros to a multiple of 8 bytes and encrypted. For
			/// example 10 input bytes give wordCount (1 + 1) * 2 = 4, a 5-word array and 20 output
			/// bytes.
			/// </summary>
			public byte[] Encrypt(byte[] data)
			{
				byte[] result;
				if (data == null || data.Length < 1)
				{
					result = new byte[0];
				}
				else
				{
					// Rounds the length up to whole 8-byte blocks and counts two 32-bit words for
					// each block.
					int wordCount = (data.Length / 8 + ((data.Length % 8 == 0) ? 0 : 1)) * 2;
					uint[] words = new uint[wordCount + 1];
					words[0] = (uint)data.Length;
					byte[] output = new byte[(wordCount + 1) * 4];
					// Data words are packed big-endian (first byte in the top bits), unlike the
					// little-endian key words, and ToBytes reads them back in the same big-endian
					// order.
					this.ToWords(data, 0, words, 1);
					this.EncryptBlocks(words, 1, this.key);
					this.ToBytes(words, 0, output, 0);
					result = output;
				}
				return result;
			}
			/// <summary>
			/// Encrypts each pair of words in place with 32 rounds, adding delta to sum at the
			/// start of every round. The words after start must be even in number, which Encrypt
			/// guarantees with its odd-sized array and start 1, otherwise words[index + 1] runs
			/// past the end.
			/// </summary>
			private void EncryptBlocks(uint[] words, int start, uint[] key)
			{
				uint delta = 2654435769u;
				int index = start;
				int length = words.Length;
				while (index < length)
				{
					uint left = words[index];
					uint right = words[index + 1];
					uint sum = 0u;
					int rounds = 32;
					while (rounds-- > 0)
					{
						sum += delta;
						left += ((right << 4) + key[0] ^ right) + (sum ^ right >> 5) + key[1];
						right += ((left << 4) + key[2] ^ left) + (sum ^ left >> 5) + key[3];
					}
					words[index] = left;
					words[index + 1] = right;
					index += 2;
				}
			}
			/// <summary>
			/// Fills words from wordStart onward, four bytes to a word; unused low bytes of the
			/// last word stay zero. The bounds check before clearing the next word stops a write
			/// past the end when the source fills the array exactly.
			/// </summary>
			private void ToWords(byte[] source, int start, uint[] words, int wordStart)
			{
				int shift = 24;
				words[wordStart] = 0u;
				int index = start;
				int wordIndex = wordStart;
				while (index < source.Length)
				{
					words[wordIndex] |= (source[index] & 255u) << shift;
					if (shift == 0)
					{
						wordIndex++;
						shift = 24;
						if (wordIndex < words.Length)
						{
							words[wordIndex] = 0u;
						}
					}
					else
					{
						shift -= 8;
					}
					index++;
				}
			}
			/// <summary>
			/// Writes big-endian bytes until output is full, so output must not be longer than four
			/// bytes for each word from wordStart.
			/// </summary>
			private void ToBytes(uint[] words, int wordStart, byte[] output, int start)
			{
				int position = 0;
				int length = output.Length;
				int wordIndex = wordStart;
				int index = start;
				while (index < length)
				{
					output[index] = (byte)(words[wordIndex] >> 24 - 8 * position & 255u);
					position++;
					if (position == 4)
					{
						position = 0;
						wordIndex++;
					}
					index++;
				}
			}
		}
		/// <summary>
		/// Receives events from an FO client. The Mc(int) overload starts a new buffer, W with a
		/// byte array appends each chunk, and N moves the bytes into Data and drops the buffer. The
		/// first error, whether an I/O failure or an error event, is kept in Error; all other
		/// callbacks are ignored.
		/// </summary>
		internal sealed class ResponseCollector : Fs, Fe
		{
			public System.Exception Error;
			public byte[] Data;
			private hdM buffer;
			public void Mc(int a)
			{
				this.buffer = new hdM();
			}
			public void W(int a, long b, int d, byte[] e)
			{
				if (this.buffer != null)
				{
					try
					{
						this.buffer.RS(e);
					}
					catch (System.IO.IOException ex)
					{
						// Keeps only the first failure, so later errors do not hide the original
						// cause.
						if (this.Error == null)
						{
							this.Error = ex;
						}
					}
				}
			}
			public void N(int a)
			{
				this.Data = this.buffer.j();
				try
				{
					this.buffer.GE();
				}
				catch (System.IO.IOException)
				{
				}
				this.buffer = null;
			}
			public void MJ(int a, string b)
			{
				if (this.Error == null)
				{
					this.Error = new System.Exception(b);
				}
			}
			public void Mc(int a, string b)
			{
			}
			public void V(string a, int b, string d)
			{
			}
			public void MM(int a, string b)
			{
			}
			public void Mq(string a, string b)
			{
			}
			public void S(int a, string b, string d)
			{
			}
			public void MW(string a, bool[] b)
			{
			}
			public void J(string a, string b, string d, string e, string f, bool g)
			{
			}
			public void W(byte[] a, string b, string d, string e, bool[] f)
			{
			}
			public void Z(string a)
			{
			}
			public void R(string a, int b, string d)
			{
			}
		}
		/// <summary>
		/// Collects JSON values as flat key/value pairs. K creates the map, ME remembers the
		/// lowercased key name, MJ stores the value under that key, and Mq clears the key so that
		/// values outside a named member are not stored. Keys are lowercased, so lookups must
		/// lowercase too.
		/// </summary>
		internal sealed class JsonCollector : FL
		{
			public System.Exception Error;
			public FMP<string, string> Values;
			private string currentKey;
			public void K()
			{
				this.Values = new FMP<string, string>();
			}
			public void ME(string a)
			{
				if (this.Values != null)
				{
					this.currentKey = a.ToLower();
				}
			}
			public void MJ(string a)
			{
				if (this.Values != null)
				{
					if (this.currentKey != null)
					{
						this.Values.T(this.currentKey, a);
					}
				}
			}
			public void Mq(string a)
			{
				this.currentKey = null;
			}
			public void MU(int a, string b)
			{
				if (this.Error == null)
				{
					this.Error = new System.Exception(b);
				}
			}
			public void H()
			{
			}
			public void MW(string a)
			{
			}
			public void Md(string a)
			{
			}
		}
		/// <summary>
		/// Fills the baseline once; Timestamp, Rtk, the counts and, unless dq sets it, OemKey are
		/// left for Snapshot. Option is stored as "TRUE" or "FALSE" and edition as decimal text.
		/// </summary>
		public OGM(string nodeId, string product, bool option, int edition, string version, string details)
		{
			this.enabled = true;
			this.lastSend = -1L;
			this.baseInfo = new OGM.UsageInfo();
			this.baseInfo.NodeId = this.ResolveNodeId(nodeId);
			this.baseInfo.Product = product;
			this.baseInfo.Version = version;
			this.baseInfo.Option = (option ? "TRUE" : "FALSE");
			this.baseInfo.Edition = string.Concat(edition);
			this.baseInfo.ProcessorCount = this.GetProcessorCount();
			this.baseInfo.RuntimeInfo = this.GetRuntimeInfo();
			this.baseInfo.Details = details;
			this.baseInfo.ProcessName = this.GetProcessName();
		}
		public void D(bool enabled)
		{
			this.enabled = enabled;
		}
		/// <summary>
		/// Field 1 sets OemKey; field 2 appends to Features as a comma-separated list (adding "a"
		/// and then "b" gives "a,b"); field 3 with true replaces NodeId with the cloud account id
		/// when one is found. A value of the wrong type throws on the cast and is logged. A null
		/// connection is passed, so only the enabled flag is checked.
		/// </summary>
		public void dq(int field, object value)
		{
			if (!this.IsEnabled(null))
			{
				return;
			}
			try
			{
				bool lockTaken;
				object lockObject = null;
				switch (field)
				{
				case 1:
					lockTaken = false;
					try
					{
						System.Threading.Monitor.Enter(lockObject = OGM.ConfigLock, ref lockTaken);
						this.baseInfo.OemKey = (string)value;
					}
					finally
					{
						if (lockTaken)
						{
							System.Threading.Monitor.Exit(lockObject);
						}
					}
					break;
				case 2:
					lockTaken = false;
					try
					{
						System.Threading.Monitor.Enter(lockObject = OGM.ConfigLock, ref lockTaken);
						if (jF.oI(this.baseInfo.Features))
						{
							this.baseInfo.Features = (string)value;
						}
						else
						{
							OGM.UsageInfo info = this.baseInfo;
							info.Features = info.Features + "," + (string)value;
						}
					}
					finally
					{
						if (lockTaken)
						{
							System.Threading.Monitor.Exit(lockObject);
						}
					}
					break;
				case 3:
				{
					if ((bool)value)
					{
						// The network lookup happens before ConfigLock is taken, so the lock is
						// never held during the request.
						string text = this.GetCloudAccountId();
						if (text != null)
						{
							lockTaken = false;
							try
							{
								System.Threading.Monitor.Enter(lockObject = OGM.ConfigLock, ref lockTaken);
								this.baseInfo.NodeId = text;
							}
							finally
							{
								if (lockTaken)
								{
									System.Threading.Monitor.Exit(lockObject);
								}
							}
						}
					}
					break;
				}
				default:
				{
					if (this.logger != null)
					{
						this.logger.f(5, fi240Q.dW.Wq, "Warning: Perform CF fail, Unknown config field [" + field + "]", new object[0]);
					}
					break;
				}
				}
			}
			catch (System.Exception ex)
			{
				if (this.logger != null)
				{
					this.logger.f(5, fi240Q.dW.Wq, "Warning: Perform CF fail, " + jF.na(ex), new object[0]);
				}
			}
		}
		/// <summary>
		/// Adds amount to the counter chosen by type, and a negative amount subtracts. An unknown
		/// type is logged but still falls through to the mode-4 send check.
		/// </summary>
		public void I(RI connection, int type, int amount)
		{
			if (!this.IsEnabled(connection))
			{
				return;
			}
			try
			{
				switch (type)
				{
				case 1:
					System.Threading.Interlocked.Add(ref this.counter1, (long)amount);
					break;
				case 2:
					System.Threading.Interlocked.Add(ref this.counter2, (long)amount);
					break;
				case 3:
					System.Threading.Interlocked.Add(ref this.counter3, (long)amount);
					break;
				case 4:
					System.Threading.Interlocked.Add(ref this.counter4, (long)amount);
					break;
				default:
					if (this.logger != null)
					{
						this.logger.f(5, fi240Q.dW.Wq, "Warning: Perform TK fail, Unknown type [" + type + "]", new object[0]);
					}
					break;
				}
				// Every call attempts a mode-4 send, which goes out only after enough counts and
				// enough time since the last send.
				this.dW(connection, 4);
			}
			catch (System.Exception ex)
			{
				if (this.logger != null)
				{
					this.logger.f(5, fi240Q.dW.Wq, "Warning: Perform TK fail, " + jF.na(ex), new object[0]);
				}
			}
		}
		/// <summary>
		/// Mode 1 sends at once on the calling thread; mode 2 sends at once on a new thread; mode 3
		/// sends asynchronously unless a send was recent; mode 4 also needs at least MinimumCount
		/// counts. Modes 1 and 2 ignore the interval and set lastSend without SendLock.
		/// </summary>
		public void dW(RI connection, int mode)
		{
			if (!this.IsEnabled(connection))
			{
				return;
			}
			try
			{
				OGM.UsageInfo usage;
				OGM.UsageSender sender;
				bool lockTaken;
				object lockObject = null;
				switch (mode)
				{
				case 1:
					this.lastSend = htM.T();
					usage = this.Snapshot(connection);
					if (this.HasUsage(usage))
					{
						sender = new OGM.UsageSender(connection, usage);
						sender.SetLogger(this.logger);
						sender.Send();
					}
					break;
				case 2:
					this.lastSend = htM.T();
					usage = this.Snapshot(connection);
					if (this.HasUsage(usage))
					{
						sender = new OGM.UsageSender(connection, usage);
						sender.SetLogger(this.logger);
						sender.SendAsync();
					}
					break;
				case 3:
					// The check is made once outside the lock to skip cheaply and again inside it,
					// so threads that race past the first check still produce only one send.
					if (this.SentRecently())
					{
						return;
					}
					lockTaken = false;
					try
					{
						System.Threading.Monitor.Enter(lockObject = OGM.SendLock, ref lockTaken);
						if (this.SentRecently())
						{
							return;
						}
						// lastSend is updated before the snapshot, so even a snapshot that
						// HasUsage rejects starts a new interval; counts reset by such a snapshot
						// are not restored.
						this.lastSend = htM.T();
						usage = this.Snapshot(connection);
						if (this.HasUsage(usage))
						{
							sender = new OGM.UsageSender(connection, usage);
							sender.SetLogger(this.logger);
							sender.SendAsync();
						}
					}
					finally
					{
						if (lockTaken)
						{
							System.Threading.Monitor.Exit(lockObject);
						}
					}
					break;
				case 4:
					if (this.TooFewCounts() || this.SentRecently())
					{
						return;
					}
					lockTaken = false;
					try
					{
						System.Threading.Monitor.Enter(lockObject = OGM.SendLock, ref lockTaken);
						if (this.TooFewCounts() || this.SentRecently())
						{
							return;
						}
						this.lastSend = htM.T();
						usage = this.Snapshot(connection);
						if (this.HasUsage(usage))
						{
							sender = new OGM.UsageSender(connection, usage);
							sender.SetLogger(this.logger);
							sender.SendAsync();
						}
					}
					finally
					{
						if (lockTaken)
						{
							System.Threading.Monitor.Exit(lockObject);
						}
					}
					break;
				default:
					if (this.logger != null)
					{
						this.logger.f(5, fi240Q.dW.Wq, "Warning: Perform SD fail, Unknown send mode [" + mode + "]", new object[0]);
					}
					break;
				}
			}
			catch (System.Exception ex)
			{
				if (this.logger != null)
				{
					this.logger.f(5, fi240Q.dW.Wq, "Warning: Perform SD fail, " + jF.na(ex), new object[0]);
				}
			}
		}
		/// <summary>
		/// A null connection, or one that is not an sV, is judged by the instance flag alone; for
		/// an sV, a Rk().i value of true also disables sending.
		/// </summary>
		private bool IsEnabled(RI connection)
		{
			if (!this.enabled)
			{
				return false;
			}
			if (connection is sV)
			{
				bool? disabled = ((sV)connection).Rk().i;
				if (disabled.HasValue && disabled.Value)
				{
					return false;
				}
			}
			return true;
		}
		private bool TooFewCounts()
		{
			// If baseInfo is null this returns false. Example: counter1 4 and counter2 5 give 9 <
			// 10, so mode 4 waits.
			return this.baseInfo != null && System.Threading.Interlocked.Read(ref this.counter1) + System.Threading.Interlocked.Read(ref this.counter2) < OGM.MinimumCount;
		}
		private bool SentRecently()
		{
			// Example: lastSend 1000 and htM.T() 200000 give 199000 < 300000, so the send is
			// treated as recent.
			return this.lastSend > -1L && htM.T() - this.lastSend < OGM.SendInterval;
		}
		private bool HasUsage(OGM.UsageInfo usage)
		{
			// A snapshot with only counter3 or counter4 activity does not count as usage.
			return usage != null && usage.Count1 + usage.Count2 != 0L;
		}
		private OGM.UsageInfo Snapshot(RI connection)
		{
			// Each counter is swapped for zero atomically, so every count goes into exactly one
			// snapshot; counts added between two exchanges go into the next snapshot.
			OGM.UsageInfo usage = this.baseInfo.Clone();
			usage.Count1 = System.Threading.Interlocked.Exchange(ref this.counter1, 0L);
			usage.Count2 = System.Threading.Interlocked.Exchange(ref this.counter2, 0L);
			usage.Count3 = System.Threading.Interlocked.Exchange(ref this.counter3, 0L);
			usage.Count4 = System.Threading.Interlocked.Exchange(ref this.counter4, 0L);
			string rtk = "";
			string oemKey = usage.OemKey;
			if (connection != null)
			{
				try
				{
					rtk = connection.dJ("rtk");
				}
				catch (System.Exception)
				{
				}
				try
				{
					// The connection's OEMKey is used only when the baseline has none; an empty
					// result is set to null so that Encode omits the field.
					if (jF.oI(usage.OemKey))
					{
						oemKey = connection.dJ("OEMKey");
					}
					if (jF.oI(oemKey))
					{
						oemKey = null;
					}
				}
				catch (System.Exception)
				{
				}
			}
			// The value from tQ.F().x() is divided by 10000000 and stored as decimal text.
			usage.Timestamp = string.Concat(tQ.F().x() / 10000000L);
			usage.Rtk = rtk;
			usage.OemKey = oemKey;
			return usage;
		}
		private int GetProcessorCount()
		{
			// Stays -1 if reading the processor count throws.
			int processorCount = -1;
			try
			{
				processorCount = System.Environment.ProcessorCount;
			}
			catch (System.Exception)
			{
			}
			return processorCount;
		}
		private string ResolveNodeId(string nodeId)
		{
			try
			{
				// A non-empty value in the environment variable overrides the nodeId argument; if
				// it is empty, unset, or reading it throws, the argument is kept.
				string environmentVariable = System.Environment.GetEnvironmentVariable(OGM.NodeIdVariable);
				if (!jF.oI(environmentVariable))
				{
					nodeId = environmentVariable;
				}
			}
			catch (System.Exception)
			{
			}
			return nodeId;
		}
		/// <summary>
		/// Fetches the instance identity document from the link-local metadata address, parses it
		/// with JsonCollector and returns accountId with its double quotes removed. Any error
		/// event, parse error or exception gives null, and dq then leaves NodeId unchanged.
		/// </summary>
		private string GetCloudAccountId()
		{
			try
			{
				OGM.ResponseCollector response = new OGM.ResponseCollector();
				FO client = new FO();
				client.e(response);
				client.eB("http://169.254.169.254/latest/dynamic/instance-identity/document");
				if (response.Error != null)
				{
					return null;
				}
				string document = jF.ng(response.Data);
				OGM.JsonCollector json = new OGM.JsonCollector();
				Fd parser = new Fd();
				parser.e((FL)json);
				parser.u(document);
				parser.e();
				if (json.Error != null)
				{
					return null;
				}
				// The key is lowercased because JsonCollector stores every key in lowercase.
				string accountId = json.Values.u("accountId".ToLower());
				if (!jF.oI(accountId))
				{
					return jF.bm(accountId, "\"", "");
				}
			}
			catch (System.Exception)
			{
			}
			return null;
		}
		private string GetRuntimeInfo()
		{
			string text = "unknown";
			try
			{
				// A non-empty value in the environment variable is returned unchanged; otherwise
				// the text is built from the runtime version, and "unknown" remains only if
				// reading the variable throws.
				text = System.Environment.GetEnvironmentVariable(OGM.AssemblyInfoVariable);
				if (!jF.oI(text))
				{
					return text;
				}
				text = ".net 4.0";
				text = text + ";" + System.Environment.Version;
			}
			catch (System.Exception)
			{
			}
			return text;
		}
		private string GetProcessName()
		{
			string text = "";
			// This call has no try block, unlike the other environment probes, so an exception
			// here reaches the constructor.
			text = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
			return text;
		}
	}
}
