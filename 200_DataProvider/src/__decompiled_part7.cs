/*
 * Parses ClientHello and ServerHello bodies into fields plus a list of HelloExtension objects,
 * then answers version, cipher-suite name and ALPN queries from those extensions or the legacy
 * fields. RecordCipherState pairs a cipher object with a content type and a record counter.
 * SessionEntry holds a session id, master secret, ticket and host name with expiry rules, and
 * SessionCache stores entries keyed by their hex id under a lock, evicting once it holds too many.
 * ObjectStack is a list-backed stack. CertificateProvider loads a key and certificate store once
 * through Load, and later lookups, PEM exports and issuer-chain building read the state that load
 * left behind.
 */
using System;

namespace DataProvider
{
	internal sealed class ClientHello
	{
		public int LegacyVersion;

		public byte[] Random = ByteConstants.DefaultKey;

		public byte[] SessionId = ByteConstants.DefaultKey;

		public int[] CipherSuites = new int[0];

		public byte[] CompressionMethods = new byte[0];

		public ItemList Extensions = new ItemList();

		/// <summary>
		/// offset is a one-element array used as an in/out cursor. Reading starts at offset[0], and
		/// the bytes consumed are added back so the caller can continue after this message. Fields
		/// are read in wire order: a 2-byte version, a 32-byte random, then a session id with a
		/// 1-byte length.
		/// </summary>
		public void Parse(byte[] data, int[] offset)
		{
			PacketBuffer buffer = new PacketBuffer(data, offset[0], data.Length - offset[0]);
			LegacyVersion = buffer.ReadUInt16();
			Random = buffer.ReadBytes(32);
			SessionId = buffer.ReadBytes(buffer.ReadByte());
			// The 2-byte prefix counts bytes at two per suite, so a prefix of 6 yields three
			// suites.
			CipherSuites = new int[buffer.ReadUInt16() / 2];
			for (int j = 0; j < CipherSuites.Length; j++)
			{
				CipherSuites[j] = buffer.ReadUInt16();
			}
			CompressionMethods = new byte[buffer.ReadByte()];
			for (int j = 0; j < CompressionMethods.Length; j++)
			{
				CompressionMethods[j] = buffer.ReadByte();
			}
			// Extensions are optional, and with fewer than two bytes left the list stays empty.
			if (buffer.RemainingCount() >= 2)
			{
				int num = buffer.ReadUInt16();
				while (num > 0)
				{
					HelloExtension extension = new HelloExtension();
					extension.ExtensionType = buffer.ReadUInt16();
					extension.Data = buffer.ReadBytes(buffer.ReadUInt16());
					Extensions.Add(extension);
					// Each extension spends 2 type bytes, 2 length bytes and its data. A block of
					// 10 holding one extension with 6 data bytes goes from 10 to 0 and ends the
					// loop.
					num = num - 2 - 2 - extension.Data.Length;
				}
			}
			offset[0] += buffer.GetPosition();
		}

		/// <summary>
		/// Returns the first extension of the given type in list order, or null. ServerHello reuses
		/// it on its own list.
		/// </summary>
		public static HelloExtension FindExtension(ItemList list, int type)
		{
			for (int i = 0; i < list.Count; i++)
			{
				HelloExtension extension = (HelloExtension)list[i];
				if (extension.ExtensionType == type)
				{
					return extension;
				}
			}
			return null;
		}

		/// <summary>
		/// A type 43 extension wins outright, even when its list is empty. Otherwise the list
		/// counts down from LegacyVersion to 768, so 770 gives {770, 769, 768}. Any value from 771
		/// up gives four entries, and anything below 768 gives none.
		/// </summary>
		public int[] GetSupportedVersions()
		{
			HelloExtension extension = FindExtension(Extensions, 43);
			if (extension != null)
			{
				return extension.ReadUInt16Values();
			}
			if (LegacyVersion >= 771)
			{
				return new int[4] { 771, 770, 769, 768 };
			}
			if (LegacyVersion == 770)
			{
				return new int[3] { 770, 769, 768 };
			}
			if (LegacyVersion == 769)
			{
				return new int[2] { 769, 768 };
			}
			if (LegacyVersion == 768)
			{
				return new int[1] { 768 };
			}
			return new int[0];
		}
	}

	internal sealed class ServerHello
	{
		public int LegacyVersion;

		public byte[] Random = ByteConstants.DefaultKey;

		public byte[] SessionId = ByteConstants.DefaultKey;

		public int CipherSuite;

		public byte CompressionMethod;

		public ItemList Extensions = new ItemList();

		/// <summary>
		/// Uses the same in/out offset contract as ClientHello.Parse, but reads a single cipher
		/// suite and a single compression byte in place of lists.
		/// </summary>
		public void Parse(byte[] data, int[] offset)
		{
			PacketBuffer buffer = new PacketBuffer(data, offset[0], data.Length - offset[0]);
			LegacyVersion = buffer.ReadUInt16();
			Random = buffer.ReadBytes(32);
			SessionId = buffer.ReadBytes(buffer.ReadByte());
			CipherSuite = buffer.ReadUInt16();
			CompressionMethod = buffer.ReadByte();
			if (buffer.RemainingCount() >= 2)
			{
				int num = buffer.ReadUInt16();
				while (num > 0)
				{
					HelloExtension extension = new HelloExtension();
					extension.ExtensionType = buffer.ReadUInt16();
					extension.Data = buffer.ReadBytes(buffer.ReadUInt16());
					Extensions.Add(extension);
					num = num - 2 - 2 - extension.Data.Length;
				}
			}
			offset[0] += buffer.GetPosition();
		}

		/// <summary>
		/// Here the type 43 data is one bare big-endian value rather than a length-prefixed list.
		/// Data {0x03, 0x04} gives 772, which GetVersionName reports as TLS1.3.
		/// </summary>
		public int GetVersion()
		{
			HelloExtension extension = ClientHello.FindExtension(Extensions, 43);
			return (extension != null) ? extension.ReadUInt16() : LegacyVersion;
		}

		public string GetVersionName()
		{
			switch (GetVersion())
			{
			case 772:
				return "TLS1.3";
			case 771:
				return "TLS1.2";
			case 770:
				return "TLS1.1";
			case 769:
				return "TLS1.0";
			case 768:
				return "SSL3.0";
			default:
				// GetVersion is evaluated a second time to build the fallback text with the raw
				// number.
				return "Unknown (" + GetVersion() + ")";
			}
		}

		public string GetCipherSuiteName()
		{
			return global::CipherSuite.GetName(CipherSuite);
		}

		/// <summary>
		/// Returns the received names joined by commas, or empty text when no type 16 extension is
		/// present.
		/// </summary>
		public string GetAlpnProtocol()
		{
			HelloExtension extension = ClientHello.FindExtension(Extensions, 16);
			return (extension != null) ? extension.ReadNameList() : "";
		}
	}

	internal sealed class RecordCipherState
	{
		private bool sequenceActive = false;

		private long sequenceNumber = 0L;

		public CipherSuite Cipher;

		private int contentType;

		/// <summary>
		/// The flag is read only when a cipher is created or copied, so changing it later leaves an
		/// existing Cipher unchanged.
		/// </summary>
		private bool encryptEnabled = true;

		public void SetEncryptEnabled(bool a)
		{
			encryptEnabled = a;
		}

		/// <summary>
		/// Call SetEncryptEnabled first, because the flag is captured at creation.
		/// </summary>
		public void CreateCipher(int a)
		{
			Cipher = CipherSuite.Create(a, encryptEnabled);
		}

		public void AssignCipher(CipherSuite a)
		{
			Cipher = a.Copy(encryptEnabled);
		}

		public int GetContentType()
		{
			return contentType;
		}

		public void SetContentType(int a)
		{
			contentType = a;
		}

		/// <summary>
		/// Restarts numbering, so the following NextSequenceNumber calls return 0, then 1, and so
		/// on.
		/// </summary>
		public void ActivateSequence()
		{
			sequenceActive = true;
			sequenceNumber = 0L;
		}

		public bool IsSequenceActive()
		{
			return sequenceActive;
		}

		public long NextSequenceNumber()
		{
			return sequenceNumber++;
		}

		/// <summary>
		/// These methods forward to Cipher and need CreateCipher or AssignCipher to have run first.
		/// </summary>
		public void EncryptRecord(byte[] a)
		{
			Cipher.Encrypt(a);
		}

		public void DecryptRecord(byte[] a, byte[] c)
		{
			Cipher.Decrypt(a, c);
		}

		public void SetKeyMaterial(byte[] a)
		{
			Cipher.SetKeyMaterial(a);
		}

		public byte[] GetKeyMaterial()
		{
			return Cipher.GetKeyMaterial();
		}
	}

	internal sealed class SessionEntry
	{
		private byte[] sessionId;

		private byte[] masterSecret;

		private long created;

		private string hostName;

		private long lifetime = 0L;

		private long ageOffset = 0L;

		private byte[] extensions = ByteConstants.DefaultKey;

		private byte[] ticket = ByteConstants.DefaultKey;

		private int flags = 0;

		/// <summary>
		/// Stamps the creation time in UTC milliseconds, which IsValid and GetAge measure from.
		/// </summary>
		public SessionEntry(byte[] a, byte[] c)
		{
			sessionId = a;
			masterSecret = c;
			created = IoUtil.UtcNowMillis();
		}

		/// <summary>
		/// Shorthand for SetAll with zero age offset and flags and the default extension bytes.
		/// Argument d becomes the ticket and f its lifetime in seconds.
		/// </summary>
		public void Initialize(byte[] a, byte[] c, byte[] d, long f, string g)
		{
			SetAll(a, c, d, f, 0L, ByteConstants.DefaultKey, g, 0);
		}

		/// <summary>
		/// This also resets the creation time, so validity and age restart from this call.
		/// </summary>
		public void SetAll(byte[] a, byte[] c, byte[] d, long f, long g, byte[] i, string j, int o)
		{
			sessionId = a;
			masterSecret = c;
			created = IoUtil.UtcNowMillis();
			hostName = j;
			lifetime = f;
			ageOffset = g;
			extensions = i;
			ticket = d;
			flags = o;
		}

		public byte[] GetSessionId()
		{
			return sessionId;
		}

		public byte[] GetMasterSecret()
		{
			return masterSecret;
		}

		public bool HasExtensions()
		{
			return ageOffset > 0 || extensions.Length > 0;
		}

		public byte[] GetTicket()
		{
			return ticket;
		}

		public byte[] GetExtensions()
		{
			return extensions;
		}

		/// <summary>
		/// Milliseconds since creation plus the stored offset.
		/// </summary>
		public long GetAge()
		{
			return IoUtil.UtcNowMillis() - created + ageOffset;
		}

		public int GetFlags()
		{
			return flags;
		}

		public void SetHostName(string a)
		{
			hostName = a;
		}

		/// <summary>
		/// Comparison is exact and case-sensitive, and null never matches.
		/// </summary>
		public bool MatchesHostName(string a)
		{
			if (a == null)
			{
				return false;
			}
			return a.Equals(hostName);
		}

		public string GetSessionIdText()
		{
			return ToIdentifier(sessionId);
		}

		/// <summary>
		/// A session with a ticket expires lifetime seconds after creation, so 7200 gives two
		/// hours. Without a ticket, a non-empty id stays valid for 36,000,000 ms, which is ten
		/// hours.
		/// </summary>
		public bool IsValid()
		{
			if (ticket.Length > 0)
			{
				return IoUtil.UtcNowMillis() < created + lifetime * 1000;
			}
			if (sessionId == null || sessionId.Length == 0)
			{
				return false;
			}
			return IoUtil.UtcNowMillis() < created + 36000000;
		}

		/// <summary>
		/// A null argument counts as newer, so the first entry Evict sees becomes its initial
		/// oldest candidate.
		/// </summary>
		public bool IsOlderThan(SessionEntry a)
		{
			if (a == null)
			{
				return true;
			}
			return created < a.created;
		}

		/// <summary>
		/// Hex text of the bytes, which SessionCache uses as its key.
		/// </summary>
		public static string ToIdentifier(byte[] a)
		{
			return StringHelper.DecodeString(BerBuffer.ToHex(a, true));
		}

		/// <summary>
		/// A length mismatch fails at once; otherwise the bytes are compared one by one.
		/// </summary>
		public bool SessionIdEquals(byte[] a)
		{
			if (a.Length != sessionId.Length)
			{
				return false;
			}
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i] != sessionId[i])
				{
					return false;
				}
			}
			return true;
		}
	}

	internal sealed class SessionCache
	{
		private System.Collections.Hashtable sessions = new System.Collections.Hashtable();

		private object syncRoot = new object();

		private int maxEntries = 200;

		public void Store(SessionEntry a)
		{
			bool flag = false;
			object obj = default(object);
			try
			{
				// The ref-flag pattern makes the finally block call Exit only when the lock was
				// actually taken.
				System.Threading.Monitor.Enter(obj = syncRoot, ref flag);
				SystemUtils.SyncSet(sessions, a.GetSessionIdText(), a);
				// Eviction runs only once the count passes maxEntries (200), and it runs inside
				// this lock because Evict takes no lock itself.
				if (SystemUtils.GetCount(sessions) > maxEntries)
				{
					Evict();
				}
			}
			finally
			{
				if (flag)
				{
					System.Threading.Monitor.Exit(obj);
				}
			}
		}

		public SessionEntry Retrieve(byte[] a)
		{
			bool flag = false;
			object obj = default(object);
			try
			{
				System.Threading.Monitor.Enter(obj = syncRoot, ref flag);
				string text = SessionEntry.ToIdentifier(a);
				SessionEntry entry = (SessionEntry)SystemUtils.SyncGet(sessions, text);
				// An expired entry is cleared on lookup, so callers get either a valid session or
				// null.
				if (entry != null && !entry.IsValid())
				{
					SystemUtils.SyncSet(sessions, text, null);
					entry = null;
				}
				return entry;
			}
			finally
			{
				if (flag)
				{
					System.Threading.Monitor.Exit(obj);
				}
			}
		}

		/// <summary>
		/// One pass finds the entry with the earliest creation time and collects every expired key.
		/// The oldest entry is cleared even if it is still valid, and then all expired keys are
		/// cleared after the loop.
		/// </summary>
		private void Evict()
		{
			SessionEntry oldest = null;
			System.Collections.IEnumerator enumerator = SystemUtils.GetSafeKeyEnumerator(sessions);
			ItemList expired = new ItemList();
			while (enumerator.MoveNext())
			{
				string text = (string)enumerator.Current;
				SessionEntry entry = (SessionEntry)SystemUtils.SyncGet(sessions, text);
				// Skips keys whose value was already cleared to null.
				if (entry == null)
				{
					continue;
				}
				if (!entry.IsValid())
				{
					expired.Add(text);
				}
				if (entry.IsOlderThan(oldest))
				{
					oldest = entry;
				}
			}
			if (oldest != null)
			{
				SystemUtils.SyncSet(sessions, oldest.GetSessionIdText(), null);
			}
			for (int i = 0; i < expired.Count; i++)
			{
				SystemUtils.SyncSet(sessions, (string)expired[i], null);
			}
		}
	}

	/// <summary>
	/// Last-in first-out stack over ItemList, with the top at the last list index.
	/// </summary>
	internal sealed class ObjectStack
	{
		private ItemList items = new ItemList();

		public void Push(object a)
		{
			items.Add(a);
		}

		public object Pop()
		{
			if (IsEmpty())
			{
				// Pop and Peek both throw error 3501 on an empty stack.
				throw new ArchiveException(3501, "Stack is empty.");
			}
			object obj = items[GetCount() - 1];
			items.RemoveAt(GetCount() - 1);
			return obj;
		}

		public object Peek()
		{
			if (IsEmpty())
			{
				throw new ArchiveException(3501, "Stack is empty.");
			}
			return items[GetCount() - 1];
		}

		public int GetCount()
		{
			return items.Count;
		}

		public bool IsEmpty()
		{
			return GetCount() == 0;
		}

		public void Clear()
		{
			items.Clear();
		}

		/// <summary>
		/// Counts down from the top, so depth 0 is the top element and 1 the one below it.
		/// </summary>
		public object PeekAt(int a)
		{
			return items[GetCount() - a - 1];
		}
	}

	internal class CertificateProvider : ByteConstants, ICertificateSource, IDisposable
	{
		protected internal KeyContainer Key = null;

		protected internal string KeyPassword = "";

		protected internal ItemList Certificates = new ItemList();

		protected internal string Subject = "";

		protected internal int KeyType = 0;

		protected internal byte[] EncodedData = ByteConstants.DefaultKey;

		protected internal string Password = "";

		protected internal byte[] PublicKeyData = ByteConstants.DefaultKey;

		protected internal byte[] ResultData = ByteConstants.DefaultKey;

		protected internal System.Collections.Hashtable Attributes = new System.Collections.Hashtable();

		private Pkcs12Collection store = null;

		protected internal CertificateProvider()
			: base(new object())
		{
		}

		/// <summary>
		/// EncodedData keeps a copy of the bytes while ParseStore works on the caller's array.
		/// Password must be set before ParseStore, which reads it.
		/// </summary>
		public virtual void Load(int i, byte[] v, string w)
		{
			Password = w;
			KeyType = i;
			EncodedData = StringHelper.CopyBytes(v);
			ParseStore(i, v);
		}

		public virtual void ResetState()
		{
		}

		private void ParseStore(int i, byte[] v)
		{
			string w = StringHelper.GetString(v);
			// For these store types the bytes hold a file path as text, and they are replaced by
			// that file's contents.
			switch (i)
			{
			case 6:
			case 8:
			case 13:
			case 14:
			case 16:
			case 18:
			case 21:
				v = CertificateChainValidator2.ReadStoreFile(w);
				break;
			}
			// Empty data returns early, leaving the provider with no key and no certificates.
			if (v == null || v.Length == 0)
			{
				return;
			}
			if (StringHelper.IsText(v))
			{
				w = StringHelper.DecodeString(v);
				// A PEM block squeezed onto a single line is normalized before parsing.
				if (w.Contains("----BEGIN ") && w.Contains("----END ") && !w.Contains("\n"))
				{
					w = CertificateChainValidator2.NormalizePem(w);
					v = System.Text.Encoding.UTF8.GetBytes(w);
				}
			}
			string aa = "";
			try
			{
				store = new Pkcs12Collection();
				store.LoadFromBytes(v, CertificateChainValidator2.IsTextStore(i), Password);
				// With no resolvable key, the display name is saved in aa and the throw is caught
				// just below, where that name picks the error code.
				if (store.ResolveKey() == null)
				{
					aa = store.GetDisplayName();
					throw new ArchiveException("Invalid certificate data");
				}
				ItemList certificates = store.GetCertificates();
				for (int num = 0; num < certificates.Count; num++)
				{
					CertificateHandle handle = (CertificateHandle)certificates[num];
					CertificateEntry entry = new CertificateEntry();
					entry.Certificate = handle.Certificate;
					entry.Subject = GetParentSubject(handle.Certificate);
					Certificates.Add(entry);
				}
				if (store.ResolveKey() != null)
				{
					Key = CertificateChainValidator2.ToKeyContainer(store.ResolveKey(), KeyPassword);
					Attributes = store.ResolveKey().properties;
					// PublicKeyData is filled only when the key has key data or the store reports
					// no key. If the key yields no PEM bytes, an exported PEM is stripped of its
					// CRLF-terminated header and footer lines and base64-decoded.
					if (store.ResolveKey().HasKeyData() || !store.HasKey())
					{
						PublicKeyData = store.ResolveKey().GetPublicKeyPem();
						if (PublicKeyData.Length == 0)
						{
							string text = CertificateChainValidator2.ExportPublicKeyPem(store.ResolveKey());
							text = text.Replace("-----BEGIN PUBLIC KEY-----\r\n", "").Replace("-----END PUBLIC KEY-----\r\n", "");
							PublicKeyData = StringHelper.FromBase64(text);
						}
					}
				}
			}
			catch (ArchiveException ex)
			{
				// Errors are mapped in this order: a format message becomes 280, a password
				// message becomes 4001, an existing 4001 is rethrown unchanged, and anything else
				// becomes 271 with the original message appended.
				if (aa.Contains(CertificateChainValidator2.InvalidFormatMessage))
				{
					throw new ArchiveException(280, CertificateChainValidator2.InvalidFormatMessage);
				}
				if (aa.Contains(CertificateChainValidator2.Password))
				{
					throw new ArchiveException(4001, CertificateChainValidator2.Password);
				}
				if (ex.GetCode() == 4001)
				{
					throw ex;
				}
				string text2 = "The certificate store could not be opened: " + ArchiveException.GetMessage(ex);
				throw new ArchiveException(271, text2);
			}
			// A private key with no certificates gets a generated self-signed certificate. It is
			// flagged IsGenerated so that subject searches take it unconditionally.
			if (Certificates.Count == 0 && Key != null && Key.GetPrivateKey() != null)
			{
				CertificateEntry generated = new CertificateEntry();
				generated.Certificate = CreateSelfSignedCertificate(Key);
				generated.Subject = GetParentSubject(generated.Certificate);
				generated.IsGenerated = true;
				Certificates.Add(generated);
			}
		}

		/// <summary>
		/// Issues a certificate for the key with subject CN=pem_key_ plus an instance id, signed
		/// with SHA1. Cryptographic failures are rethrown as ArchiveException.
		/// </summary>
		private static ExtendedCertificateOrCertificate CreateSelfSignedCertificate(KeyContainer i)
		{
			ExtendedCertificateOrCertificate cert = new ExtendedCertificateOrCertificate();
			KeyStore keyStore = new KeyStore();
			CertificateChainValidator2.LoadKey(keyStore, i);
			try
			{
				cert.Certificate = CertificateChainValidator2.CreateCertificate(keyStore, "CN=pem_key_" + StringHelper.GetInstanceId(), 1, 0, 365, null, null, "SHA1");
				return cert;
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new ArchiveException(ex);
			}
		}

		public System.Collections.Hashtable GetAttributes()
		{
			return Attributes;
		}

		/// <summary>
		/// The three finders fill different Search arguments, and those select its matching mode:
		/// thumbprint, issuer plus serial, or subject plus key hash.
		/// </summary>
		public virtual CertificateDescriptor FindByThumbprint(string i)
		{
			return Search("", "", "", null, i);
		}

		public virtual CertificateDescriptor FindByIssuerAndSerial(string i, string v)
		{
			return Search(i, v, "", null, null);
		}

		public virtual CertificateDescriptor FindByKeyHash(string i, byte[] v)
		{
			return Search("", "", i, v, null);
		}

		/// <summary>
		/// Each entry is tested in one mode: a non-empty thumbprint first, then issuer plus serial,
		/// else subject. When PublicKeyData is set, the descriptor describes the loaded public key
		/// whether or not anything matched. Otherwise a match is required and the certificate
		/// itself is described. The serialized descriptor is also kept in ResultData.
		/// </summary>
		protected internal virtual CertificateDescriptor Search(string issuer, string serialNumber, string subject, byte[] keyHash, string thumbprint)
		{
			CertificateEntry found = null;
			if (thumbprint != null)
			{
				thumbprint = thumbprint.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			}
			for (int index = 0; index < Certificates.Count; index++)
			{
				CertificateEntry entry = (CertificateEntry)Certificates[index];
				if (thumbprint != null && thumbprint.Length > 0)
				{
					string text = "";
					// The lowercased thumbprint's length picks the hash: 32 hex characters for
					// MD5, 40 for SHA1, 64 for SHA256. Any other length throws 272.
					if (thumbprint.Length == 32)
					{
						text = entry.GetMd5Thumbprint();
					}
					else if (thumbprint.Length == 40)
					{
						text = entry.GetSha1Thumbprint();
					}
					else
					{
						if (thumbprint.Length != 64)
						{
							throw new ArchiveException(272, "Unsupported thumbprint hash algorithm.");
						}
						text = entry.GetSha256Thumbprint();
					}
					if (text.Equals(thumbprint))
					{
						found = entry;
						break;
					}
				}
				else if (issuer.Length > 0 && serialNumber.Length > 0)
				{
					// GetSubjectName renders the issuer field and GetThumbprint the serial, so
					// these compare issuer and serial. The serial comparison ignores case, and a
					// match does not stop the loop, so the last matching entry wins.
					string text2 = GetSubjectName(entry.Certificate);
					string text3 = GetThumbprint(entry.Certificate);
					if (text2.Equals(issuer) && text3.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals(serialNumber.ToUpper(System.Globalization.CultureInfo.InvariantCulture)))
					{
						found = entry;
					}
				}
				else
				{
					string text4 = GetParentSubject(entry.Certificate);
					// A subject of "*" or a generated certificate is taken at once.
					if (subject.Equals("*") || entry.IsGenerated)
					{
						found = entry;
						break;
					}
					if (StringHelper.EqualsIgnoreCase(text4, subject) || StringHelper.EqualsIgnoreCase(CertificateChainValidator2.NormalizeDn(text4), CertificateChainValidator2.NormalizeDn(subject)))
					{
						found = entry;
						break;
					}
					// A substring match, plain or after NormalizeDn, is only a fallback. It
					// applies while nothing has been found, and a later exact match still replaces
					// it.
					if (found == null && (text4.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(subject.ToLower(System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.Ordinal) > -1 || CertificateChainValidator2.NormalizeDn(text4).ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(CertificateChainValidator2.NormalizeDn(subject.ToLower(System.Globalization.CultureInfo.InvariantCulture)), System.StringComparison.Ordinal) > -1))
					{
						found = entry;
					}
					// A key-hash match against the certificate bytes overrides any earlier choice
					// but does not stop the loop.
					if (StringHelper.BytesEqual(CertificateChainValidator2.DecodeCertificate(keyHash), GetCertificateBytes(entry.Certificate)))
					{
						found = entry;
					}
				}
			}
			CertificateDescriptor descriptor = new CertificateDescriptor();
			// In the key branch, the algorithm name follows Key.GetAlgorithm values 1 to 4, and
			// the thumbprints are hashed over the decoded public key.
			if (PublicKeyData != null && PublicKeyData.Length > 0)
			{
				descriptor.SetEncoded(PublicKeyData);
				if (Key.GetAlgorithm() == 1)
				{
					descriptor.SetPublicKeyAlgorithm("RSA_RSA");
				}
				else if (Key.GetAlgorithm() == 2)
				{
					descriptor.SetPublicKeyAlgorithm("X957_DSA");
				}
				else if (Key.GetAlgorithm() == 3)
				{
					descriptor.SetPublicKeyAlgorithm("IdEcPublicKey");
				}
				else if (Key.GetAlgorithm() == 4)
				{
					descriptor.SetPublicKeyAlgorithm("EdDSA");
				}
				byte[] data = CertificateChainValidator2.DecodePublicKey(PublicKeyData);
				descriptor.SetMd5Thumbprint(CertificateChainValidator2.ComputeHash("MD5", data));
				descriptor.SetSha1Thumbprint(CertificateChainValidator2.ComputeHash("SHA1", data));
				descriptor.SetSha256Thumbprint(CertificateChainValidator2.ComputeHash("SHA256", data));
				if (Key != null)
				{
					descriptor.SetKeySize(Key.GetKeySize());
				}
			}
			else
			{
				if (found == null)
				{
					throw new ArchiveException(272, "Cannot find specified certificate.");
				}
				Subject = GetParentSubject(found.Certificate);
				// Re-resolves the store key for the chosen subject so that Key and Attributes
				// follow the match.
				if (store != null)
				{
					store.FindBySubject(Subject);
					Key = CertificateChainValidator2.ToKeyContainer(store.ResolveKey(), KeyPassword);
					Attributes = store.ResolveKey().properties;
				}
				byte[] array = GetCertificateBytes(found.Certificate);
				descriptor.SetEncoded(array);
				descriptor.SetNotBefore(GetNotBefore(found.Certificate));
				descriptor.SetNotAfter(GetNotAfter(found.Certificate));
				descriptor.SetKeyUsages(GetKeyUsages(found.Certificate));
				descriptor.SetSubjectName(GetSubjectName(found.Certificate));
				descriptor.SetIssuerName(GetIssuerName(found.Certificate));
				descriptor.SetSubject(found.Subject);
				descriptor.SetPublicKeyAlgorithm(GetPublicKeyAlgorithm(found.Certificate));
				descriptor.SetKeySize(GetKeySize(found.Certificate));
				descriptor.SetSerialNumber(GetThumbprint(found.Certificate));
				descriptor.SetSignatureAlgorithm(GetSignatureAlgorithm(found.Certificate));
				descriptor.SetStoreSubject(Subject);
				descriptor.SetParentIssuer(GetParentIssuer(found.Certificate));
				// In the certificate branch, the thumbprints are hashed over the encoded
				// certificate bytes.
				descriptor.SetMd5Thumbprint(CertificateChainValidator2.ComputeHash("MD5", array));
				descriptor.SetSha1Thumbprint(CertificateChainValidator2.ComputeHash("SHA1", array));
				descriptor.SetSha256Thumbprint(CertificateChainValidator2.ComputeHash("SHA256", array));
				descriptor.SetVersion(GetVersionString(found.Certificate));
				descriptor.SetTag(found.Tag);
				descriptor.SetGenerated(found.IsGenerated);
			}
			ResultData = descriptor.ToBytes();
			return descriptor;
		}

		public virtual void SetFriendlyName(string i)
		{
			throw new ArchiveException(702, "Not implemented.");
		}

		protected internal byte[] GetCertificateBytes(ExtendedCertificateOrCertificate cert)
		{
			return StringHelper.CopyBytes(cert.GetEncoded());
		}

		/// <summary>
		/// Both validity dates are formatted as dd-MMM-yyyy HH:mm:ss.
		/// </summary>
		protected internal string GetNotBefore(ExtendedCertificateOrCertificate cert)
		{
			DateTime dateTime = CertificateChainValidator2.ParseTime(cert.Certificate.Tbs.Validity.NotBefore.Value, cert.Certificate.Tbs.Validity.NotBefore.Kind);
			return FlexibleDate.FormatDate(dateTime, "dd-MMM-yyyy HH:mm:ss");
		}

		protected internal string GetNotAfter(ExtendedCertificateOrCertificate cert)
		{
			DateTime dateTime = CertificateChainValidator2.ParseTime(cert.Certificate.Tbs.Validity.NotAfter.Value, cert.Certificate.Tbs.Validity.NotAfter.Kind);
			return FlexibleDate.FormatDate(dateTime, "dd-MMM-yyyy HH:mm:ss");
		}

		protected internal ItemList GetKeyUsages(ExtendedCertificateOrCertificate cert)
		{
			// A certificate without an extensions block yields an empty usage list.
			if (cert.Certificate.Tbs.ExtensionData.IsPresent)
			{
				Extensions extensions = new Extensions();
				extensions.Decode(cert.Certificate.Tbs.ExtensionData.Value);
				return CertificateChainValidator2.GetKeyUsages(extensions);
			}
			return new ItemList();
		}

		/// <summary>
		/// Renders the certificate's issuer name, and GetIssuerName gives the full form of the same
		/// field.
		/// </summary>
		protected internal string GetSubjectName(ExtendedCertificateOrCertificate cert)
		{
			return CertificateChainValidator2.NameToString(cert.Certificate.Tbs.Issuer.Name);
		}

		protected internal string GetIssuerName(ExtendedCertificateOrCertificate cert)
		{
			return CertificateChainValidator2.NameToFullString(cert.Certificate.Tbs.Issuer.Name, true);
		}

		protected internal static string GetPublicKeyOid(ExtendedCertificateOrCertificate cert)
		{
			return CertificateChainValidator2.GetPublicKeyOid(cert.Certificate.Tbs.SubjectPublicKeyInfo);
		}

		protected internal string GetPublicKeyAlgorithm(ExtendedCertificateOrCertificate cert)
		{
			return CertificateChainValidator2.GetPublicKeyAlgorithm(cert.Certificate.Tbs.SubjectPublicKeyInfo);
		}

		protected internal int GetKeySize(ExtendedCertificateOrCertificate cert)
		{
			return CertificateChainValidator2.GetKeySize(cert.Certificate.Tbs.SubjectPublicKeyInfo);
		}

		/// <summary>
		/// Returns the serial number as upper-case hex, left-padded to two characters per serial
		/// byte. For example, bytes {0x00, 0x1A} give "1A" from BigNumber2, padded to "001A".
		/// </summary>
		protected internal string GetThumbprint(ExtendedCertificateOrCertificate cert)
		{
			byte[] serial = cert.Certificate.Tbs.SerialNumber.Value;
			string text = new BigNumber2(1, serial).ToRadixString(16).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			for (int num = text.Length; num < serial.Length * 2; num++)
			{
				text = "0" + text;
			}
			return text;
		}

		protected internal string GetSignatureAlgorithm(ExtendedCertificateOrCertificate cert)
		{
			string oid = cert.Certificate.SignatureAlgorithm.Algorithm.Id;
			return CertificateChainValidator2.SignatureAlgorithmName(oid);
		}

		/// <summary>
		/// Renders the certificate's subject name, and GetParentIssuer gives the full form of the
		/// same field.
		/// </summary>
		protected internal static string GetParentSubject(ExtendedCertificateOrCertificate cert)
		{
			return CertificateChainValidator2.NameToString(cert.Certificate.Tbs.Subject.Name);
		}

		protected internal static string GetParentIssuer(ExtendedCertificateOrCertificate cert)
		{
			return CertificateChainValidator2.NameToFullString(cert.Certificate.Tbs.Subject.Name, true);
		}

		protected internal string GetVersionString(ExtendedCertificateOrCertificate cert)
		{
			// The encoded version is zero-based, so 0 gives V1 and 2 gives V3, and any other value
			// gives empty text.
			switch (((VersionInteger)(object)cert.Certificate.Tbs.Version.Number).Value)
			{
			case 0:
				return "V1";
			case 1:
				return "V2";
			case 2:
				return "V3";
			default:
				return "";
			}
		}

		public virtual PrivateKey GetPrivateKey(string i)
		{
			if (Key != null)
			{
				return Key.GetPrivateKey();
			}
			return null;
		}

		public virtual KeyIdentity GetPublicKey(string i, byte[] v)
		{
			if (Key != null)
			{
				return Key.GetPublicKey();
			}
			// Certificates are searched only when no key was loaded; with no match
			// null is returned.
			CertificateEntry found = null;
			for (int num = 0; num < Certificates.Count; num++)
			{
				CertificateEntry entry = (CertificateEntry)Certificates[num];
				// "*" takes every entry in turn, so the last one wins. An exact subject match also
				// replaces the choice, a substring match applies only while nothing is found, and
				// a certificate-bytes match overrides all of them.
				if (i.Equals("*"))
				{
					found = entry;
				}
				else if (GetParentSubject(entry.Certificate).Equals(i))
				{
					found = entry;
				}
				else if (found == null && GetParentSubject(entry.Certificate).IndexOf(i, System.StringComparison.Ordinal) > -1)
				{
					found = entry;
				}
				if (StringHelper.BytesEqual(CertificateChainValidator2.DecodeCertificate(v), GetCertificateBytes(entry.Certificate)))
				{
					found = entry;
				}
			}
			return (found != null) ? GetPublicKeyFromCert(found.Certificate) : null;
		}

		protected internal KeyIdentity GetPublicKeyFromCert(ExtendedCertificateOrCertificate cert)
		{
			if (cert == null)
			{
				return null;
			}
			return CertificateChainValidator2.GetPublicKey(cert.Certificate.Tbs.SubjectPublicKeyInfo);
		}

		/// <summary>
		/// Matching is the same as in GetPublicKey, but here a matched certificate takes precedence
		/// over the loaded Key. With neither, the DefaultKey bytes are PEM-encoded.
		/// </summary>
		public virtual string GetPublicKeyPem(string i, byte[] v)
		{
			CertificateEntry found = null;
			for (int num = 0; num < Certificates.Count; num++)
			{
				CertificateEntry entry = (CertificateEntry)Certificates[num];
				if (i.Equals("*"))
				{
					found = entry;
				}
				else if (GetParentSubject(entry.Certificate).Equals(i))
				{
					found = entry;
				}
				else if (found == null && GetParentSubject(entry.Certificate).IndexOf(i, System.StringComparison.Ordinal) > -1)
				{
					found = entry;
				}
				if (StringHelper.BytesEqual(CertificateChainValidator2.DecodeCertificate(v), GetCertificateBytes(entry.Certificate)))
				{
					found = entry;
				}
			}
			byte[] array = ByteConstants.DefaultKey;
			KeyIdentity publicKey = null;
			if (found != null && found.Certificate != null)
			{
				publicKey = GetPublicKeyFromCert(found.Certificate);
			}
			else if (Key != null)
			{
				publicKey = Key.GetPublicKey();
			}
			if (publicKey != null)
			{
				array = publicKey.GetEncoded();
			}
			return StringHelper.ToText(StringHelper.EncodePem(array, "PUBLIC KEY"));
		}

		public virtual string GetPrivateKeyPem(string i)
		{
			// For KeyType 20 or 23, export is refused with error 288 before any key is read.
			if (KeyType == 20 || KeyType == 23)
			{
				throw new ArchiveException(288, "PKCS#11 private key cannot be exported");
			}
			// Returns null when no Key is loaded or when any exception occurs while encoding.
			try
			{
				if (Key != null)
				{
					PrivateKey privateKey = Key.GetPrivateKey();
					byte[] array = ByteConstants.DefaultKey;
					if (privateKey != null)
					{
						array = privateKey.GetEncoded();
					}
					return StringHelper.ToText(StringHelper.EncodePem(array, "PRIVATE KEY"));
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		public virtual bool HasPrivateKey(string i)
		{
			try
			{
				// For these key types, the answer is whether the stored handle attribute is
				// non-zero. Any exception yields false.
				if (KeyType == 20 || KeyType == 23)
				{
					return (ulong)SystemUtils.SyncGet(Attributes, "PKCS11_PRIVATE_KEY_HANDLE") != 0L;
				}
				return Key != null && Key.GetPrivateKey() != null;
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Returns empty text for any argument.
		/// </summary>
		public virtual string GetKeyPassphrase(string i)
		{
			string result = "";
			return result;
		}

		/// <summary>
		/// Returns 0 when nothing is loaded and -1 for certificates without a key; otherwise it
		/// returns the key's algorithm id.
		/// </summary>
		public virtual int GetKeyAlgorithmId()
		{
			if (Key == null)
			{
				if (Certificates.Count <= 0)
				{
					return 0;
				}
				return -1;
			}
			return Key.GetAlgorithm();
		}

		/// <summary>
		/// Picks the last certificate whose stored subject equals i, else the first certificate,
		/// and returns it as PEM followed by its issuers. With no certificates, the array is empty.
		/// </summary>
		public virtual CertStoreSettings[] GetCertificateChain(string i)
		{
			ItemList chain = new ItemList();
			ExtendedCertificateOrCertificate cert = null;
			for (int num = 0; num < Certificates.Count; num++)
			{
				CertificateEntry entry = (CertificateEntry)Certificates[num];
				if (entry.Subject.Equals(i))
				{
					cert = entry.Certificate;
				}
			}
			if (cert == null && Certificates.Count > 0)
			{
				cert = ((CertificateEntry)Certificates[0]).Certificate;
			}
			if (cert != null)
			{
				chain.Add(new CertStoreSettings(StringHelper.EncodePem(GetCertificateBytes(cert), "CERTIFICATE")));
				AddIssuerChain(cert, chain);
			}
			return (CertStoreSettings[])chain.ToArray(typeof(CertStoreSettings));
		}

		/// <summary>
		/// Stops at a certificate whose subject equals its issuer. Otherwise it takes the first
		/// certificate whose subject equals this issuer and whose signature check passes, appends
		/// it and recurses. Candidates that throw CryptographicException are skipped.
		/// </summary>
		private void AddIssuerChain(ExtendedCertificateOrCertificate i, ItemList v)
		{
			string text = GetParentSubject(i);
			string text2 = GetSubjectName(i);
			if (text.Equals(text2))
			{
				return;
			}
			for (int j = 0; j < Certificates.Count; j++)
			{
				CertificateEntry entry = (CertificateEntry)Certificates[j];
				string text3 = GetParentSubject(entry.Certificate);
				if (text2.Equals(text3))
				{
					CertStoreSettings issuerCert = new CertStoreSettings(StringHelper.EncodePem(GetCertificateBytes(entry.Certificate), "CERTIFICATE"));
					try
					{
						if (CertificateChainValidator2.VerifyCertificateSignature(i.Certificate, issuerCert))
						{
							v.Add(issuerCert);
							AddIssuerChain(entry.Certificate, v);
							break;
						}
					}
					catch (System.Security.Cryptography.CryptographicException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Passes each certificate's PEM, subject, issuer and serial to the callback in list order,
		/// with false as the last argument every time.
		/// </summary>
		public virtual void EnumerateCertificates(ICertificateCallback i)
		{
			for (int num = 0; num < Certificates.Count; num++)
			{
				ExtendedCertificateOrCertificate cert = ((CertificateEntry)Certificates[num]).Certificate;
				i.OnCertificate(StringHelper.EncodePem(GetCertificateBytes(cert), "CERTIFICATE"), GetParentSubject(cert), GetSubjectName(cert), GetThumbprint(cert), false);
			}
		}

		/// <summary>
		/// This method and the remaining ones below throw error 702 unconditionally.
		/// </summary>
		public virtual void GenerateCertificate(string i, int v, int w, int aa, CertStoreSettings ab, CertificateDescriptor ac, ItemList ae, string af, int ag, string ah, string ai)
		{
			throw new ArchiveException(702, "Functionality not available");
		}

		public virtual byte[] ExportKeyBytes(string i)
		{
			throw new ArchiveException(702, "Functionality not available");
		}

		public virtual void ImportKey(byte[] i, string v, string w, int aa)
		{
			throw new ArchiveException(702, "Functionality not available");
		}

		public virtual void StoreCertificate(string i, int v, int w, int aa, CertStoreSettings ab, CertificateDescriptor ac, ItemList ae, string af, int ag, string ah)
		{
			throw new ArchiveException(702, "Functionality not available");
		}

		public virtual string SignData(byte[] i, int v, int w, int aa, string ab)
		{
			throw new ArchiveException(702, "Functionality not available");
		}

		public virtual IntPtr GetHandle()
		{
			throw new ArchiveException(702, "Functionality not available");
		}

		public virtual void SetHandle(IntPtr i)
		{
			throw new ArchiveException(702, "Functionality not available");
		}
	}
}
